/*
 * Builds the URL the browser should open for a VMS web request by appending a path and query
 * template to the request's cloud URL head and filling the placeholders with request fields
 * through string.Format. Both methods copy the request's goto step into the caller's ref argument
 * before building the URL. The V2 method always uses a single endpoint, while the old method
 * chooses an endpoint and template for each step. Each method returns false only when an exception
 * is thrown; the exception is logged.
 */
using System;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CyvaRia.Protocol.Defines;

namespace VMSWebBrowser.Model
{
    internal class WebGotoStepHelper
    {
        /// <summary>
        ///  V2版本的URL跳转解析
        /// </summary>
        public static bool AnalysisWebUrlFromVMSV2(ref IVYWebGotoStep nLatestWebStep, ref IVYWebCommonReq objWebReq, out string sUrl)
        {
            bool bIsOK = false;
            sUrl = string.Empty;
            try
            {
                string sUrlHead = objWebReq.szCloudUrlHead;
                // The step is copied before formatting, so the caller sees the new step even if
                // formatting fails.
                nLatestWebStep = objWebReq.nWebGotoStep;

                // The placeholder order {0}..{7} must match the order of the argument array below;
                // language comes first here, unlike the templates in the old method.
                sUrlHead = sUrlHead + "/cloud_service/v2/index?" + "language={0}&openId={1}&accessToken={2}&clientId={3}&oemCode={4}&country={5}&ipcMac={6}&ipcName={7}&os=vmsWin&appName=vmsWin&packageName=com.norvenix.VMS";
                sUrl = string.Format(sUrlHead, new object[]
                {
                        objWebReq.szLanguage,
                        objWebReq.szOpenId,
                        objWebReq.szAccessToken,
                        objWebReq.GetClientId(),
                        objWebReq.szOEMCode,
                        objWebReq.szCountry,
                        (objWebReq.szDevMacId ?? ""),
                        (objWebReq.szDevName ?? ""),
                });
                bIsOK = true;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }

        /// <summary>
        ///  原VMS云10.0版本URL跳转解析
        /// </summary>
        public static bool AnalysisWebUrlFromVMSOld(ref IVYWebGotoStep nLatestWebStep, ref IVYWebCommonReq objWebReq, out string sUrl)
        {
            bool bIsOK = false;
            sUrl = string.Empty;
            try
            {
                string sUrlHead = objWebReq.szCloudUrlHead;
                nLatestWebStep = objWebReq.nWebGotoStep;
                // Steps not handled here leave sUrl empty, but the method still returns true.
                switch (objWebReq.nWebGotoStep)
                {
                    case IVYWebGotoStep.GotoCoupon:
                        {
                            sUrlHead = sUrlHead + "/mobile/coupon_list?" + "clientId={0}&openId={1}&accessToken={2}&language={3}&oemCode={4}&country={5}&hideTit=1&os=vmsWin&appName=vmsWin";
                            sUrl = string.Format(sUrlHead, new object[]
                            {
                            objWebReq.GetClientId(),
                            objWebReq.szOpenId,
                            objWebReq.szAccessToken,
                            objWebReq.szLanguage,
                            objWebReq.szOEMCode,
                            objWebReq.szCountry,
                            });
                        }
                        break;
                    case IVYWebGotoStep.GotoBuyIntroduce:
                        {
                            // This template uses the key "lang" instead of "language" and has no
                            // country placeholder, so the argument array has only five entries.
                            sUrlHead = sUrlHead + "/mobile/store_introduce?" + "clientId={0}&openId={1}&accessToken={2}&lang={3}&oemCode={4}&hideTit=1&os=vmsWin&appName=vmsWin";
                            sUrl = string.Format(sUrlHead, new object[]
                            {
                            objWebReq.GetClientId(),
                            objWebReq.szOpenId,
                            objWebReq.szAccessToken,
                            objWebReq.szLanguage,
                            objWebReq.szOEMCode,
                            });
                        }
                        break;
                    case IVYWebGotoStep.GotoBuyNow:
                        {
                            // The foreign-URL flag chooses the smart_service page; otherwise the
                            // store_device page is used.
                            if (objWebReq._bIsForeignUrl)
                            {
                                // With no device MAC the query has no goto parameter; with a MAC
                                // it starts with goto=mine.
                                if (StringHelper.IsEmpty(ref objWebReq.szDevMacId))
                                {// 跳转url增加goto参数，rental进入是跳到他的服务界面，其他方式进入跳到购买服务界面
                                    sUrlHead += "/mobile/smart_service?" + "clientId={0}&openId={1}&accessToken={2}&language={3}&country={4}&oemCode={5}&supportCvrMacs={6}&ipcMac={7}&ipcName={8}&hideTit=1&os=vmsWin&appName=vmsWin&packageName=com.norvenix.VMS";
                                }
                                else
                                {
                                    sUrlHead += "/mobile/smart_service?" + "goto=mine&clientId={0}&openId={1}&accessToken={2}&language={3}&country={4}&oemCode={5}&supportCvrMacs={6}&ipcMac={7}&ipcName={8}&hideTit=1&os=vmsWin&appName=vmsWin&packageName=com.norvenix.VMS";
                                }
                            }
                            else
                            {
                                sUrlHead += "/mobile/store_device?" + "clientId={0}&openId={1}&accessToken={2}&language={3}&country={4}&oemCode={5}&supportCvrMacs={6}&ipcMac={7}&ipcName={8}&hideTit=1&os=vmsWin&appName=vmsWin";
                            }

                            // One argument array serves all three templates above. In these
                            // templates {4} is country and {5} is OEM code, which is the reverse
                            // of the coupon and free-trial templates.
                            sUrl = string.Format(sUrlHead, new object[]
                            {
                            objWebReq.GetClientId(),
                            objWebReq.szOpenId,
                            objWebReq.szAccessToken,
                            objWebReq.szLanguage,
                            objWebReq.szCountry,
                            objWebReq.szOEMCode,
                            objWebReq._bUserSupport24HStore ? objWebReq.szSupport24HStoreDevMacs : "",
                            (objWebReq.szDevMacId ?? ""),
                            (objWebReq.szDevName ?? ""),
                            });
                        }
                        break;
                    case IVYWebGotoStep.GotoFree:
                        {
                            sUrlHead = sUrlHead + "/mobile/smart_service/free_trial?" + "clientId={0}&openId={1}&accessToken={2}&language={3}&oemCode={4}&country={5}&ipcMac={6}&ipcName={7}&hideTit=1&os=vmsWin&appName=vmsWin&packageName=com.norvenix.VMS";
                            sUrl = string.Format(sUrlHead, new object[]
                            {
                                objWebReq.GetClientId(),
                                objWebReq.szOpenId,
                                objWebReq.szAccessToken,
                                objWebReq.szLanguage,
                                objWebReq.szOEMCode,
                                objWebReq.szCountry,
                                (objWebReq.szDevMacId ?? ""),
                                (objWebReq.szDevName ?? ""),
                            });

                        }
                        break;
                    case IVYWebGotoStep.GotoUrlOnly:
                        {
                            // The cloud URL head is used as the full URL, with nothing appended.
                            sUrl = objWebReq.szCloudUrlHead;
                        }
                        break;
                }
                bIsOK = true;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }
    }
}

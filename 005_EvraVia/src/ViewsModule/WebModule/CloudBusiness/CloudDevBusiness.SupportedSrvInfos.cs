/*
 * Asks a cloud gateway for the service-package state of one device, identified by MAC address, and
 * turns the response's data section into a service-info object returned through an out parameter.
 * Both methods follow the same path: check the MAC, take the device's cloud-flags object when the
 * device info passes its check, confirm the account may use service packs, then build a GET
 * request through CloudHostUrlHelper with credentials, MAC and OEM code sent as headers.
 * AnalysisErrorCode then derives nResult and sErrorMsg from the JSON reply. The multi-service
 * variant also sends a language and folds the statuses of several services into one overall
 * status. In both, a finally block copies the outcome into the flags object whenever one was
 * obtained, including after early returns and exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Http;
using VMSDatabase.Model.Database;
using CynoNia.Model.Wins;
using CynoNia.Model.Log;
using CynoNia.SDK;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    internal partial class CloudDevBusiness
    {
        //获取设备的服务信息
        public static Boolean GetDevSupportedSrvInfos(String sMac, ref DeviceInfo objDeviceInfo, out Int32 nResult, out String sErrorMsg, out DevCloudServiceInfo objDevCloudSrvInfo)
        {
            // bIsOk becomes true only at the very end with nResult 0; the finally block reads it,
            // so any earlier return or exception is recorded in the flags as a request error.
            Boolean bIsOk = false;
            nResult = 0;
            sErrorMsg = String.Empty;
            objDevCloudSrvInfo = null;

            // Stays null when the device info fails its check, and the finally block then leaves
            // the flags untouched.
            DevFlagsFromCloud refDevFlagsFromCloud = null;

            try
            {
                if (StringHelper.IsEmpty(ref sMac))
                {
                    return false;
                }
                // Flags are fetched only for device info that passes this check; the object handed
                // back here is the one the finally block updates.
                if (DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo, false))
                {
                    //标记从设备列表获取的标志
                    objDeviceInfo.GetDevFlagsFromCloud(ref refDevFlagsFromCloud);
                }

                AccountInfoInDb refAccount;
                // Without access the method returns false before any request is sent; refAccount
                // supplies the openId and access token used in the headers.
                Boolean bCanAccess = CloudBusinessModule.IsCanAccess(CloudUsageType.FUNCTION_SRV_PACKS, out refAccount);
                if (!bCanAccess)
                {
                    return false;
                }

                // bIsReqBySSL is passed by ref, so GetCloudApiHost may change it, and the possibly
                // changed value is what the request uses.
                Boolean bIsReqBySSL = true;
                Boolean bIsUseGetApiNotPostApi = true;
                String httpNamePart = "/gateway?service=fcmall.get_current_service";

                HttpRequestType refHttpRT;
                String sPostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsReqBySSL, bIsUseGetApiNotPostApi, httpNamePart, out refHttpRT);

                // The form body stays empty; every parameter travels as a header.
                Dictionary<String, String> DataDic = new Dictionary<String, String>();
                Dictionary<String, String> HeadDic = new Dictionary<string, string>() { 
                    {"clientId","YOUR_CLIENT_ID"},
                    {"clientSecret","YOUR_CLIENT_SECRET"},
                    {"openId",refAccount.UniqueKey},
                    {"accessToken",refAccount.AccessToken},
                    {"macAddr",sMac},
                    {"oemCode",IVYPublishDefines._sVMSOEMCodeForCloud}
                };

                Exception ex;
                String sHttpRsp = HttpWebSockHelper.HttpRequestContent(bIsReqBySSL, refHttpRT,
                    sPostUrl, DataDic, HeadDic, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out ex, out sErrorMsg);

                // An empty reply returns false with nResult still 0, which the finally block
                // records as a request error.
                if (StringHelper.IsEmpty(ref  sHttpRsp))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetDevSupportedSrvInfos none response");
                    return false;
                }

                dynamic jsonObj = JsonConvert.DeserializeObject(sHttpRsp);
                // AnalysisErrorCode reads the error fields of the reply into nResult and
                // sErrorMsg; 0 means the call succeeded.
                CloudBusinessModule.AnalysisErrorCode(httpNamePart, ref jsonObj, ref nResult, ref sErrorMsg);

                Boolean bIsReqSuccess = (nResult == 0);
                // A success code without a data section is still treated as a failure.
                if (bIsReqSuccess && (jsonObj.data != null))
                {
                    objDevCloudSrvInfo = JsonConvert.DeserializeObject<DevCloudServiceInfo>(jsonObj.data.ToString());
                    // A no-cloud-storage status zeroes the remaining storage days but does not
                    // fail the call, since nResult is still 0.
                    if (objDevCloudSrvInfo.status == (Int64)(ERROR_CODE.ERROR_CODE_NO_CLOUD_STORAGE))
                    {
                        if (refDevFlagsFromCloud != null)
                        {
                            refDevFlagsFromCloud._nCloudStoreLeftDays = 0;
                        }
                    }
                }
                else
                {
                    return false;
                }

                if (nResult == 0)
                {
                    bIsOk = true;
                }
                return bIsOk;
            }
            catch (Exception ex)
            {
                // The exception is logged and false returned; objDevCloudSrvInfo may already hold
                // parsed data if the throw came after deserialization.
                ExceptionHelper.ExceptionParser(false, ref  ex, true);
                return bIsOk;
            }
            finally
            {
                try
                {
                    // For example, a status equal to the free-service code sets the free-offer
                    // flag and copies the activity code, description and validity; with no parsed
                    // info, the flag is false and the three strings become empty.
                    if (refDevFlagsFromCloud != null)
                    {
                        refDevFlagsFromCloud._bIsCloudReqStorageErr = !bIsOk;
                        refDevFlagsFromCloud._bHasFreeStorageSrvOffer = (objDevCloudSrvInfo != null && objDevCloudSrvInfo.status == (Int64)ERROR_CODE.ERROR_CODE_CAN_ACTIVITE_FREE_SRV);
                        refDevFlagsFromCloud._sFreeActivateCode = objDevCloudSrvInfo == null ? String.Empty : objDevCloudSrvInfo.activityCode;
                        refDevFlagsFromCloud._sDescription = objDevCloudSrvInfo == null ? String.Empty : objDevCloudSrvInfo.description;
                        refDevFlagsFromCloud._sLimitTimeNotice = objDevCloudSrvInfo == null ? String.Empty : objDevCloudSrvInfo.validity;
                    }
                }
                catch (Exception ex)
                {
                    // A failure while writing the flags is only logged, so it cannot replace the
                    // method's return value.
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        //获取设备的多服务信息
        public static Boolean GetDevMultiSupportedSrvInfos(String sMac, ref DeviceInfo objDeviceInfo, out Int32 nResult, out String sErrorMsg, out DevCloudMultiServiceInfo objDevCloudMultiServiceInfo)
        {
            // As in the single-service call, only reaching the end with nResult 0 makes this true.
            Boolean bIsOk = false;
            nResult = 0;
            sErrorMsg = String.Empty;

            objDevCloudMultiServiceInfo = null;

            // Stays null when the device info fails its check, so no flags are written.
            DevFlagsFromCloud refDevFlagsFromCloud = null;

            try
            {
                if (StringHelper.IsEmpty(ref sMac))
                {
                    return false;
                }
                if (DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo, false))
                {
                    //标记从设备列表获取的标志
                    objDeviceInfo.GetDevFlagsFromCloud(ref refDevFlagsFromCloud);
                }

                AccountInfoInDb refAccount;
                Boolean bCanAccess = CloudBusinessModule.IsCanAccess(CloudUsageType.FUNCTION_SRV_PACKS, out refAccount);
                if (!bCanAccess)
                {
                    return false;
                }

                String refServLanguage = String.Empty;
                // A language that cannot be mapped to the cloud's form stops the call before any
                // request is made.
                if (!CloudBusinessModule.TranslateToCloudLanguage(ref refServLanguage))
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nWebDebugLog, "GetDevMultiSupportedSrvInfos, Error CloudLanguage");
                    return false;
                }

                Boolean bIsReqBySSL = true;
                Boolean bIsUseGetApiNotPostApi = true;
                String httpNamePart = "/gateway?service=fcmall.get_multi_current_service";
                HttpRequestType refHttpRT;
                String sPostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsReqBySSL, bIsUseGetApiNotPostApi, httpNamePart, out refHttpRT);

                Dictionary<String, String> DataDic = new Dictionary<String, String>();
                // Unlike the single-service request, this header set carries no clientSecret and
                // adds the language.
                Dictionary<String, String> HeadDic = new Dictionary<string, string>() { 
                    {"clientId","YOUR_CLIENT_ID"},
                    {"openId",refAccount.UniqueKey},
                    {"accessToken",refAccount.AccessToken},
                    {"macAddr",sMac},
                    {"oemCode",IVYPublishDefines._sVMSOEMCodeForCloud},
                    {"language",refServLanguage}
                };

                Exception ex;
                String sHttpRsp = HttpWebSockHelper.HttpRequestContent(bIsReqBySSL, refHttpRT,
                    sPostUrl, DataDic, HeadDic, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out ex, out sErrorMsg);

                if (StringHelper.IsEmpty(ref  sHttpRsp))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetDevSupportedSrvInfos none response");
                    return false;
                }

                dynamic jsonObj = JsonConvert.DeserializeObject(sHttpRsp);
                CloudBusinessModule.AnalysisErrorCode(httpNamePart, ref jsonObj, ref nResult, ref sErrorMsg);

                Boolean bIsReqSuccess = (nResult == 0);
                // Same rule as the single call: success needs both nResult 0 and a data section.
                if (bIsReqSuccess && (jsonObj.data != null))
                {
                    Boolean bHasFreeOfferEntry = false;
                    objDevCloudMultiServiceInfo = JsonConvert.DeserializeObject<DevCloudMultiServiceInfo>(jsonObj.data.ToString());
                    // Each item with a nonzero status overwrites the overall status, so the last
                    // nonzero one wins. Items with status 0 leave the status the server returned.
                    // For items with statuses 0, A, free-offer, B, the loop ends with status B,
                    // and the description and validity come from the free-offer item.
                    if (objDevCloudMultiServiceInfo.currentServices != null && objDevCloudMultiServiceInfo.currentServices.Count > 0)
                    {
                        foreach (var oneItem in objDevCloudMultiServiceInfo.currentServices)
                        {
                            try
                            {
                                if (oneItem.status != 0)
                                {
                                    objDevCloudMultiServiceInfo.status = oneItem.status;
                                }

                                if (oneItem.status == (Int64)(ERROR_CODE.ERROR_CODE_CAN_ACTIVITE_FREE_SRV))
                                {
                                    bHasFreeOfferEntry = true;
                                    objDevCloudMultiServiceInfo.status = (Int64)(ERROR_CODE.ERROR_CODE_CAN_ACTIVITE_FREE_SRV);
                                    objDevCloudMultiServiceInfo.description = oneItem.description;
                                    objDevCloudMultiServiceInfo.validity = oneItem.validity;
                                }
                            }
                            catch (Exception mx)
                            {
                                ExceptionHelper.ExceptionParser(false, ref mx, true);
                            }
                        }
                    }
                    else if (objDevCloudMultiServiceInfo.status == (Int64)(ERROR_CODE.ERROR_CODE_CAN_ACTIVITE_FREE_SRV))
                    {
                        String sValidPeriod = objDevCloudMultiServiceInfo.validPeriod;
                        if (sValidPeriod == null
                            || StringHelper.IsEmpty(ref sValidPeriod))
                        {
                            objDevCloudMultiServiceInfo.validPeriod = objDevCloudMultiServiceInfo.validity;
                        }
                    }

                    // A free-offer item takes precedence over any later nonzero status, so in the
                    // example above B is replaced by the free-offer code.
                    if (bHasFreeOfferEntry)
                    {
                        objDevCloudMultiServiceInfo.status = (Int64)(ERROR_CODE.ERROR_CODE_CAN_ACTIVITE_FREE_SRV);
                    }

                    // Checked after folding, so a no-storage status from the last nonzero item
                    // also zeroes the remaining storage days.
                    if (objDevCloudMultiServiceInfo.status == (Int64)(ERROR_CODE.ERROR_CODE_NO_CLOUD_STORAGE))
                    {
                        if (refDevFlagsFromCloud != null)
                        {
                            refDevFlagsFromCloud._nCloudStoreLeftDays = 0;
                        }
                    }
                }
                else
                {
                    return false;
                }

                if (nResult == 0)
                {
                    bIsOk = true;
                }
                return bIsOk;
            }
            catch (Exception ex)
            {
                // Logged and returned as false; the flags are still written in the finally block
                // from whatever was parsed.
                ExceptionHelper.ExceptionParser(false, ref  ex, true);
                return bIsOk;
            }
            finally
            {
                try
                {
                    // The activity code comes from the top-level object, while the description and
                    // validity may have been copied from a free-offer item during folding.
                    if (refDevFlagsFromCloud != null)
                    {
                        refDevFlagsFromCloud._bIsCloudReqStorageErr = !bIsOk ;
                        refDevFlagsFromCloud._bHasFreeStorageSrvOffer = (objDevCloudMultiServiceInfo != null && objDevCloudMultiServiceInfo.status == (Int64)ERROR_CODE.ERROR_CODE_CAN_ACTIVITE_FREE_SRV);
                        refDevFlagsFromCloud._sFreeActivateCode = objDevCloudMultiServiceInfo == null ? String.Empty : objDevCloudMultiServiceInfo.activityCode;
                        refDevFlagsFromCloud._sDescription = objDevCloudMultiServiceInfo == null ? String.Empty : objDevCloudMultiServiceInfo.description;
                        refDevFlagsFromCloud._sLimitTimeNotice = objDevCloudMultiServiceInfo == null ? String.Empty : objDevCloudMultiServiceInfo.validity;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception here is caught and logged so it cannot escape the finally
                    // block.
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
    }
}

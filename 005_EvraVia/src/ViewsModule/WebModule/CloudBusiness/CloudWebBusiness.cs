using System;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CyvaRia.Protocol.Defines;
using EvraVia.Model.WebJobs;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    /// <summary>
    /// Fills a web page request for VMSWebBrowser: the step, the cloud web host and the signed-in
    /// cloud account's session (the web child builds the page URL from them).
    /// </summary>
    public static class CloudWebBusiness
    {
        #region Goto Url
        /// <summary>
        /// Fills objReq for nGotoStep; false when the step opens no page. The host test step keeps
        /// the host the caller gave (szCloudUrlHead) and needs no account; the cloud pages need a
        /// signed-in cloud account and get the cloud's web host.
        /// </summary>
        public static bool GetGotoCloudBusinessUrl(IVYWebGotoStep nGotoStep, ref IVYWebCommonReq objReq)
        {
            try
            {
                objReq.nWebGotoStep = nGotoStep;
                bool bIsTestHost = (nGotoStep == IVYWebGotoStep._IVYWebGotoStep_TestDNS);
                switch (nGotoStep)
                {
                    case IVYWebGotoStep.GotoCoupon:
                    case IVYWebGotoStep.GotoBuyIntroduce:
                    case IVYWebGotoStep.GotoBuyNow:
                    case IVYWebGotoStep.GotoFree:
                    case IVYWebGotoStep.GotoActivate:
                    case IVYWebGotoStep.WGT_Portal:
                    case IVYWebGotoStep._IVYWebGotoStep_TestDNS:
                        break;
                    default:
                        return false;
                }

                AccountInfoInDb objAccountInfo = null;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMSCommService, out objAccountInfo) && !bIsTestHost)
                {
                    return false;
                }
                if (!bIsTestHost)
                {
                    objReq.szCloudUrlHead = CloudHostUrlHelper.GetCloudBaseUrlHostForWebBrowser(out bool bIsUseForeignUrl);
                    objReq._bIsForeignUrl = bIsUseForeignUrl;
                }
                if (StringHelper.IsEmpty(ref objReq.szCloudUrlHead))
                {
                    return false;
                }
                string sCloudLanguage = string.Empty;
                CloudBusinessModule.TranslateToCloudLanguage(ref sCloudLanguage);

                objReq.szLanguage = sCloudLanguage;
                objReq.szOEMCode = IVYPublishDefines._sVMSOEMCodeForCloud;
                objReq.SetClientId("YOUR_CLIENT_ID");
                if (objAccountInfo != null)
                {
                    objReq.szCountry = objAccountInfo.Country ?? string.Empty;
                    objReq.szOpenId = objAccountInfo.UniqueKey;
                    objReq.szAccessToken = objAccountInfo.AccessToken;
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        #endregion
    }
}

/*
 * GetRichMediaSrvInfo checks access for push messages and takes the logged-in account. It then
 * asks the cloud with the account's openId and token plus the given key. The reply is read twice:
 * first as a loose object for the error code, then as CloudDefines.RichMediaSrvInfo, which
 * replaces the shared value in CloudHostUrlHelper. It returns true only when a zero error code is
 * followed by a non-null stored value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule.DataBaseModule;
using VMSDatabase.Model.Database;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    /// <summary>
    /// Rich-media (alarm picture) server of the cloud: asked for once per login, kept in
    /// CloudHostUrlHelper._objRichMediaSrvInfo (IsNeedGetRichMediaSrvInfo says when to ask again).
    /// </summary>
    internal class CloudRichMediaBusiness
    {
        /// <summary>
        /// Asks the cloud for the rich-media server domain (CloudHostUrlHelper._sGetRichMediaDomain)
        /// for the device or message descriptor sRichMediaKey and stores the answer.
        /// </summary>
        public static bool GetRichMediaSrvInfo(string sRichMediaKey, out int nResult, out string sErrorMsg)
        {
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushMessage))
                {
                    return bRet;
                }
                AccountInfoInDb objLoginedAccount = null;
                // A failed lookup and a null account both stop the call with false and nResult 0.
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objLoginedAccount, out _) || objLoginedAccount == null)
                {
                    return bRet;
                }

                bool bUseHttps = true;
                string sApiPath = CloudHostUrlHelper._sGetRichMediaDomain;
                // The request type and the final scheme come back from GetCloudApiHost, and the
                // request below uses both.
                string sUrl = CloudHostUrlHelper.GetCloudApiHost(ref bUseHttps, true, sApiPath, out HttpRequestType nRequestType);
                Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
                Dictionary<string, string> dicParams = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "openId", objLoginedAccount.UniqueKey },
                    { "accessToken", objLoginedAccount.AccessToken },
                    { "ipcMac", sRichMediaKey ?? string.Empty },
                };
                string sContent = HttpWebSockHelper.HttpRequestContent(bUseHttps, nRequestType, sUrl, dicHeaders, dicParams, Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8", out Exception objHttpException, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sContent))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetRichMediaSrvInfo none response");
                    return bRet;
                }

                object objReply = JsonConvert.DeserializeObject<object>(sContent);
                // The error code is read for the API path; a non-zero code returns false and
                // leaves the stored server info as it was.
                CloudBusinessModule.AnalysisErrorCode(sApiPath, ref objReply, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    return bRet;
                }
                // The same reply text is parsed again, this time into the typed struct, and stored
                // where every reader of CloudHostUrlHelper sees it.
                CloudHostUrlHelper._objRichMediaSrvInfo = JsonConvert.DeserializeObject<CloudDefines.RichMediaSrvInfo>(sContent);
                bRet = CloudHostUrlHelper._objRichMediaSrvInfo != null;
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-GetRichMediaSrvInfo end");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
    }
}

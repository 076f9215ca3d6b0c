/*
 * Asks the cloud gateway whether an account exists in the China or foreign network zone, and
 * switches the login mode to that zone when it does. The one static method checks access
 * permission, builds the gateway URL and form parameters, sends the request, runs the shared
 * error-code analysis over the parsed JSON, then reads data.exists. Failures return false, with
 * nResult and sErrorMsg describing the cause where one is known, and exceptions go to the
 * exception parser.
 */
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.WebJobs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
        #region ----------query zone----------

        public static bool _bUserSupport24HStore = false;

        /// <summary>
        /// Returns true only when the gateway answers without an error code and data.exists reads
        /// as true; nResult 3 means the account was not found in the queried zone.
        /// </summary>
        private static bool QueryCloudZoneOfAccount(bool bIsUseForeignNet, string sAccountUser, out int nResult, out string sErrorMsg)
        {
            bool result = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                // Without access the method returns false while nResult stays 0 and sErrorMsg
                // stays empty.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness))
                {
                    return result;
                }

                // The helper picks the real HTTP method from this preference and hands it back in
                // eHttpMethod, which the request then uses.
                bool bIsUseGetApiNotPostApi = false;
                var eCloudType = bIsUseForeignNet
                    ? CloudDefines.LoginCloudType.ForeignNet
                    : CloudDefines.LoginCloudType.ChinaNet;
                var sBizUriPath = "/gateway?service=user.get_user_zone_info";
                var sBizFullUrl = CloudHostUrlHelper.GetCloudApiHostAtSwitchCloudZone(
                    false,
                    bIsUseGetApiNotPostApi,
                    eCloudType,
                    sBizUriPath,
                    out var eHttpMethod);

                Dictionary<string, string> headerDict = new Dictionary<string, string>();
                //必要的Query参数
                Dictionary<string, string> PUBLIC_PARAMETERS_QUERY = new Dictionary<string, string>()
                        {
                            //应用标识
                            { "clientId", "<client-id>" },
                            //账号
                            { "username", sAccountUser },
                            { "oemCode", IVYPublishDefines._sVMSOEMCodeForCloud },
                        };
                // Parameters are sent form-encoded in UTF-8, and the helper may fill sErrorMsg on
                // transport failure.
                string sResponseData = HttpWebSockHelper.HttpRequestContent(
                    false,
                    eHttpMethod,
                    sBizFullUrl,
                    headerDict,
                    PUBLIC_PARAMETERS_QUERY,
                    Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8",
                    out Exception exException,
                    out sErrorMsg);
                if (StringHelper.IsEmpty(ref sResponseData))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryCloudZone none response");
                    return result;
                }

                object jsonObj = JsonConvert.DeserializeObject<dynamic>(sResponseData);
                // The error analysis may set nResult and sErrorMsg from the response body, so any
                // nonzero code or a missing data object counts as failure.
                CloudBusinessModule.AnalysisErrorCode(sBizUriPath, ref jsonObj, ref nResult, ref sErrorMsg);
                bool bIsRequestFailed = (nResult != 0);
                if (bIsRequestFailed || (null == ((dynamic)jsonObj).data))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-QueryCloudZone error");
                    return result;
                }

                dynamic responseData = ((dynamic)jsonObj).data;
                var sCloudZone = string.Empty;
                // A response with no exists field returns false with nResult still 0.
                if (responseData.exists != null)
                {
                    sCloudZone = responseData.exists;
                }
                else
                {
                    return result;
                }

                // The field is tested as a string, so any value IsValueTrue accepts counts as
                // found.
                if (StringHelper.IsValueTrue(sCloudZone))
                {
                    result = true;
                    // Records the zone in shared login state, which later cloud host lookups
                    // depend on.
                    CloudHostUrlHelper.SetLoginMode(true, bIsUseForeignNet);
                }
                else
                {
                    nResult = 3;
                    if (StringHelper.IsEmpty(ref sErrorMsg))
                    {
                        sErrorMsg = LanguageDefines._objAccountErr.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. If it happens after result was set true,
                // the method still returns true.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            //query zone SUCCESS
            return result;
        }

        #endregion
    }
}

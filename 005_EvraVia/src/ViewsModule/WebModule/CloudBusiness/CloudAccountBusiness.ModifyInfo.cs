/*
 * Sends the signed-in user's edited profile fields to the cloud user-modification gateway and
 * reports whether the server accepted them. The method first requires that cloud access for the
 * video platform is allowed and that a logged-in account exists. It then builds a form-encoded
 * POST body from that account's identity and token plus the caller's new values. The raw reply is
 * parsed as JSON and passed to the shared error-code analyser, whose result code decides success,
 * while any exception yields false.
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

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
        /// <summary>
        /// Returns true only when the gateway replied and the analysed error code is zero;
        /// otherwise nResult and sErrorMsg hold whatever code and message were set before the
        /// failing step. Both outs start at 0 and empty, so an early return before the request
        /// leaves them at those values.
        /// </summary>
        public static bool ModifyAccountInfo(ref AccountInfoInCloud objAccountInfoInCloud, out int nResult, out string sErrorMsg)
        {
            bool aOutVal = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                if (!CloudBusinessModule.IsCanAccess(
                    CloudUsageType.VMSVideoPlatform
                    ))
                {
                    return aOutVal;
                }

                #region S:the conditions must be satisfied
                VMSDatabase.Model.Database.AccountInfoInDb accountInfoInDb = null;
                bool bHasAccountFromDb;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref accountInfoInDb, out bHasAccountFromDb))
                {
                    return aOutVal;
                }
                #endregion E:the conditions must be satisfied

                #region S:the host url info
                // isUseHttps is passed by ref, so the URL helper may change it, and the value it
                // leaves is what the request below uses.
                bool isUseHttps = true;
                // False selects the POST form of the API, which matches the form-encoded body
                // built below.
                bool bIsUseGetApiNotPostApi = false;
                string servicePoint = "/gateway?service=user.modify_user_info";

                HttpRequestType httpRequestType;
                string url = CloudHostUrlHelper.GetCloudApiHost(
                   ref isUseHttps,
                    bIsUseGetApiNotPostApi,
                    servicePoint,
                    out httpRequestType
                    );
                #endregion E:the host url info

                #region S:http header info
                Dictionary<string, string> postHeaders = new Dictionary<string, string>();
                #endregion E:http header info

                #region S:http post body info
                Dictionary<string, string> postBodys = new Dictionary<string, string>();
                postBodys.Add("clientId", "YOUR_CLIENT_ID");
                // openId and accessToken come from the stored login record and identify whose info
                // is being changed.
                postBodys.Add("openId", accountInfoInDb.UniqueKey);
                postBodys.Add("accessToken", accountInfoInDb.AccessToken);
                postBodys.Add("name", objAccountInfoInCloud.Name);
                postBodys.Add("nickname", objAccountInfoInCloud.NickName);
                // Gender is sent as its ToString text.
                postBodys.Add("gender", objAccountInfoInCloud.Gender.ToString());
                postBodys.Add("phoneNo", objAccountInfoInCloud.PhoneNo);
                #endregion E:http post body info

                #region S:super node response
                Exception exception;
                string httpContent = HttpWebSockHelper.HttpRequestContent(
                                        isUseHttps,
                                        httpRequestType,
                                        url,
                                        postHeaders,
                                        postBodys,
                                        Encoding.UTF8,
                                        "application/x-www-form-urlencoded;charset=utf-8",
                                         out exception,
                                         out sErrorMsg
                                         );
                // An empty reply is logged and treated as failure with nResult still 0, so callers
                // must check the returned bool rather than nResult alone.
                if (StringHelper.IsEmpty(ref httpContent))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-AccountInfoM none response");
                    return aOutVal;
                }
                #endregion E:super node response

                #region S:analysis the http response data
                Object resultObj = JsonConvert.DeserializeObject<Object>(httpContent);
                // servicePoint is passed along with the parsed reply, and the analyser fills
                // nResult and sErrorMsg in place; any non-zero code means the server rejected the
                // change.
                CloudBusinessModule.AnalysisErrorCode(servicePoint, ref resultObj, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-AccountInfoM error");
                    return aOutVal;
                }
                #endregion E:analysis the http response data

                aOutVal = true;

                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-AccountInfoM end");
            }
            catch (Exception ex)
            {
                // The exception is handled here and not rethrown, so control falls through to
                // return false.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return aOutVal;
        }
    }
}

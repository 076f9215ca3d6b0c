/*
 * Logs a user into the cloud account service and fills an account record with the identifiers and
 * tokens the server returns. The method first resolves the account's cloud zone. It then posts a
 * form-encoded oauth.authorize request to the host chosen by CloudHostUrlHelper. It reads the JSON
 * reply as a dynamic object after CloudBusinessModule has turned it into an error code. On every
 * exit, a finally block either queries 24-hour store support or resets the login mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.WebJobs;
using VMSDatabase.Model.Database;
using Newtonsoft.Json;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
        public static bool LoginCertification(bool bIsAutoLogin, bool bIsRemeberLogin, string sAccountUser, string sAccountPwd, ref AccountInfoInDb objDstAccountInfo,
            out int nResult, out string sErrorMsg)
        {
            bool bResult = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                // When access is refused the method returns false with nResult 0 and an empty
                // message, but the finally block still resets the login mode.
                if(!CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness))
                    return bResult;
                // The zone lookup tries true first and false only on failure, so nResult and
                // sErrorMsg come from the last attempt.
                if(!QueryCloudZoneOfAccount(true, sAccountUser, out nResult, out sErrorMsg))
                {
                    if(!QueryCloudZoneOfAccount(false, sAccountUser, out nResult, out sErrorMsg))
                        return bResult;
                }
                //账户信息
                if(objDstAccountInfo == null)
                {
                    // A null ref argument is replaced by a new record, so callers may pass null
                    // and still get the filled object back.
                    objDstAccountInfo = new AccountInfoInDb();
                }
                objDstAccountInfo.OperateKey = sAccountUser;
                objDstAccountInfo.Password = sAccountPwd;
                //======开始登录云账号======
                //-----设置POST参数-----
                bool bIsUseHttps = false;
                bool bIsUseGetApiNotPostApi = false;
                string sRouteURI = "/gateway?service=oauth.authorize";
                // The helper can change bIsUseHttps through ref and also picks the request type,
                // so both must come from this call.
                string sReqApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sRouteURI, out HttpRequestType objHttpReqType);
                Dictionary<string, string> dicRequestHeaders = new Dictionary<string, string>();
                // The password is sent as its MD5 digest, while the record's Password field keeps
                // the value the caller passed in.
                Dictionary<string, string> dicDstParas = new Dictionary<string, string>
                    {
                        { "username", sAccountUser },
                        { "password", StringHelper.GenerateMD5(sAccountPwd) },
                        { "grantType", "password" },
                        { "clientId", "YOUR_CLIENT_ID" },
                        { "clientSecret", "YOUR_CLIENT_SECRET" },
                        { "consideringTheReusability", "true" },
                        { "accessType", "2" },
                        { "lockAccountFlag", "1" },

                        { "oemCode", IVYPublishDefines._sVMSOEMCodeForCloud }
                    };
                string sRespContent = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, objHttpReqType, sReqApiHost, dicRequestHeaders,
                    dicDstParas, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out _, out sErrorMsg);
                // An empty body ends the login as failed, and nResult keeps the value left by the
                // zone lookup.
                if(StringHelper.IsEmpty(ref sRespContent))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-CloudLogin none response");
                    return bResult;
                }
                dynamic dynamicContent = JsonConvert.DeserializeObject<dynamic>(sRespContent);
                // AnalysisErrorCode may rewrite nResult and sErrorMsg from the reply, and a zero
                // code with no data object still counts as failure.
                CloudBusinessModule.AnalysisErrorCode(sRouteURI, ref dynamicContent, ref nResult, ref sErrorMsg);
                if(nResult != 0 || dynamicContent.data == null)
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-CloudLogin error");
                    return bResult;
                }
                dynamic objDynamicData = dynamicContent.data;
                //获取登录成功后返回的信息
                if(objDynamicData.openId != null)
                {
                    objDstAccountInfo.UniqueKey = objDynamicData.openId;
                }
                if(objDynamicData.accessToken != null)
                {
                    objDstAccountInfo.AccessToken = objDynamicData.accessToken;
                }
                if(objDynamicData.refreshToken != null)
                {
                    objDstAccountInfo.RefreshToken = objDynamicData.refreshToken;
                }
                if(objDynamicData.userId != null)
                {
                    objDstAccountInfo.UserId = objDynamicData.userId;
                }
                if(objDynamicData.country != null)
                {
                    objDstAccountInfo.Country = objDynamicData.country;
                }
                if(objDynamicData.betaStatus != null)
                {
                    objDstAccountInfo.BetaStatus = objDynamicData.betaStatus;
                }
                if(objDynamicData.needBind != null)
                {
                    objDstAccountInfo.NeedBind = objDynamicData.needBind;
                }
                bResult = true;
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-CloudLogin end");
            }
            catch(Exception ex)
            {
                // Exceptions are logged and swallowed, and the method returns whatever bResult
                // held at that point.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // The outcome and message of the 24-hour store query are thrown away, and its
                    // exceptions are caught here so they cannot change the return value.
                    if(bResult)
                    {
                        QueryIfUserSupport24HStore(ref objDstAccountInfo, out _, out _);
                    }
                    else
                    {
                        CloudHostUrlHelper.SetLoginMode(false, true);
                    }
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            return bResult;
        }
    }
}

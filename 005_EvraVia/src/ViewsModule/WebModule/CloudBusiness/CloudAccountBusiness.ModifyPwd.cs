/*
 * Changes the password of the logged-in cloud account. ModifyAccountPwd checks cloud access and
 * loads the logged-in account. It then posts a form with the account's token and openId and the
 * MD5 of the old and the new password, and reads the error code from the JSON reply. Only when
 * that code is 0 are the returned account fields copied onto the account and written to the
 * database through UpdateDbAfterCloudModifyPwd. Any stop on the way returns false, and nResult and
 * sErrorMsg hold whatever is known at that point.
 */
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using EvraVia.Model;
using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule.DataBaseModule;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using VMSDatabase.Model.Database;
using CynoNia.Model.WinApi;
using VMSDatabase.Model;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {

        #region 账户密码修改

        /// <summary>
        /// 账户密码修改
        /// </summary>
        public static bool ModifyAccountPwd(string sCurrentPwdInput, string sNewPwd, out int nResult, out string sErrorMsg)
        {
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {

                // Without access the method returns false, with nResult 0 and an empty message.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness))
                {
                    return bRet;
                }
                AccountInfoInDb currentAccount = null;
                bool bHasAccountFromDb;
                // No logged-in account means no token to send, so the call stops here with false.
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref currentAccount, out bHasAccountFromDb))
                {
                    return bRet;
                }
                bool bHttps = true;
                bool bIsUseGetApiNotPostApi = false;
                string url = "/gateway?service=user.modify_password";
                HttpRequestType urlRequestType;
                // GetCloudApiHost builds the full address for the gateway path and picks the
                // request type; through ref it may also change bHttps, which the request then
                // uses.
                string sRequestServerUrl = CloudHostUrlHelper.GetCloudApiHost(ref bHttps, bIsUseGetApiNotPostApi, url, out urlRequestType);

                Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
                Dictionary<string, string> dicParams = new Dictionary<string, string>()
                {
                    {"clientId", "<client-id>" },
                    { "accessToken", currentAccount.AccessToken},
                    { "openId", currentAccount.UniqueKey},
                    { "oldPassword", StringHelper.GenerateMD5(sCurrentPwdInput)},
                    { "newPassword", StringHelper.GenerateMD5(sNewPwd)},
                };
                Exception exHttp;
                // sErrorMsg is overwritten here with the HTTP helper's message, even when the
                // request succeeds.
                string sHttpResult = HttpWebSockHelper.HttpRequestContent(bHttps,
                    urlRequestType, sRequestServerUrl, dicHeaders, dicParams, Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8", out exHttp, out sErrorMsg);
                // An empty reply returns false with nResult still 0, so a caller can't tell it
                // from a lack of access by the code alone.
                if (StringHelper.IsEmpty(ref sHttpResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog,
                        new object[] { "Cloud-call VMS-PAccount none response" });
                    return bRet;
                }
                object jsonRetObj = JsonConvert.DeserializeObject<object>(sHttpResult);
                // AnalysisErrorCode sets nResult and sErrorMsg from the reply; any non-zero code
                // stops before the account is touched.
                CloudBusinessModule.AnalysisErrorCode(url, ref jsonRetObj, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog,
                           new object[] { "VMS-PAccount error" });
                    return bRet;
                }
                var jsonData = ((dynamic)jsonRetObj).data;
                // Each field is copied only when the reply has it, so absent fields keep their
                // stored values.
                if (jsonData.openId != null) currentAccount.UniqueKey = (string)jsonData.openId;
                if (jsonData.accessToken != null) currentAccount.AccessToken = (string)jsonData.accessToken;
                if (jsonData.refreshToken != null) currentAccount.RefreshToken = (string)jsonData.refreshToken;
                if (jsonData.userId != null) currentAccount.UserId = (int)jsonData.userId;
                if (jsonData.country != null) currentAccount.Country = (string)jsonData.country;
                if (jsonData.betaStatus != null) currentAccount.BetaStatus = (int)jsonData.betaStatus;
                if (jsonData.needBind != null) currentAccount.NeedBind = (bool)jsonData.needBind;
                // The new password is kept as the user typed it; only the request carried its MD5.
                currentAccount.Password = sNewPwd;
                // This runs only after every field is set, so the database gets the whole updated
                // account in one write.
                UserAccessUniqueModule.UpdateDbAfterCloudModifyPwd(ref currentAccount);
                bRet = true;
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog,
                    new object[] { "VMS-PAccount end" });
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }
        #endregion
    }
}

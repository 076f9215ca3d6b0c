/*
 * Fetches the profile of the account that is already logged in from a cloud gateway and copies it
 * into an AccountInfoInCloud. The method checks that cloud access is allowed, loads the logged-in
 * account, and resolves the host URL and request type for the gateway path. It then sends the
 * account's key and access token as form fields, parses the reply as dynamic JSON, and runs the
 * shared error-code analysis on it. Only when that reports success and a data object exists does
 * it map the fields across. Any failed step, including a caught exception, returns false.
 */
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule.DataBaseModule;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
        /// <summary>
        /// 查询账户信息
        /// </summary>
        /// <param name="objAccountInfoInCloud"></param>
        /// <param name="nResult">返回结果</param>
        /// <param name="sErrorMsg">返回的错误信息</param>
        /// <returns></returns>
        public static bool QueryAccountInfo(out AccountInfoInCloud objAccountInfoInCloud, out int nResult, out string sErrorMsg)
        {
            // Stays false until every field has been copied, so each early return below reports
            // failure.
            bool bRtnValue = false;
            // Early returns before the error-code analysis leave nResult at 0 even though the call
            // failed, so callers must check the returned bool rather than nResult.
            nResult = 0; sErrorMsg = String.Empty;
            objAccountInfoInCloud = null;
            try
            {
                // If cloud access is not allowed, this returns false without any request and
                // leaves sErrorMsg empty.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness))
                { return bRtnValue; }

                //是否是正常登录账号
                AccountInfoInDb objAccountInfoInDb = null;
                bool bHasAccountFromDb = false;
                // objAccountInfoInDb is filled by reference with the current login; its UniqueKey
                // and AccessToken become the openId and accessToken fields of the request.
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objAccountInfoInDb, out bHasAccountFromDb))
                { return bRtnValue; }

                //请求头设置为是否可以调测试环境
                bool bIsUseHttps = true;
                //获取账户的云服务地址（主服务器）
                bool bIsUseGetApiNotPostApi = true;
                // The same path is passed to AnalysisErrorCode, so errors are interpreted against
                // this service.
                string sGatewayPath = @"/gateway?service=user.get_user_info";
                // The request type is not chosen here; it comes back from the host lookup together
                // with the URL.
                HttpRequestType objManualCloudHttpRequestType;
                // bIsUseHttps is passed by ref and may be changed by the host lookup; the updated
                // value is the one the request below uses.
                string sApiHostUrl = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sGatewayPath, out objManualCloudHttpRequestType);  //多域名访问---获取访问的Url地址

                //构造请求头
                Dictionary<string, string> dicHttpHeader = new Dictionary<string, string>();
                //构造请求正文
                Dictionary<string, string> dicHttpContent = new Dictionary<string, string>()
                {
                    { "clientId", "YOUR_CLIENT_ID"},
                    { "openId", objAccountInfoInDb.UniqueKey},
                    { "accessToken", objAccountInfoInDb.AccessToken},
                };
                // The HTTP helper reports failures through these out values rather than by
                // throwing, and it writes the caller's sErrorMsg directly.
                Exception objHandleException = null;
                // The dictionary is sent as a UTF-8 form-urlencoded body.
                string sResponseMsg = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, objManualCloudHttpRequestType, sApiHostUrl, dicHttpHeader, dicHttpContent, Encoding.UTF8, @"application/x-www-form-urlencoded;charset=utf-8", out objHandleException, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sResponseMsg))
                {
                    // nResult is still 0 here, so the log entry carries no error code.
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-AccountInfo none response");
                    return bRtnValue;
                }

                //转换为Json
                dynamic objResponseMsg = JsonConvert.DeserializeObject(sResponseMsg);

                // Decodes the server's error code into nResult and sErrorMsg, which reach the
                // caller unchanged.
                CloudBusinessModule.AnalysisErrorCode(sGatewayPath, ref objResponseMsg, ref nResult, ref sErrorMsg);  //解析云端返回的错误码

                //检查http命令行是否执行成功
                if (nResult != 0 || objResponseMsg.data == null)
                {
                    // Either a nonzero code or a reply without a data object counts as failure.
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-AccountInfo error");
                    return bRtnValue;
                }

                // The out value was set to null at the top, so a new instance is always created
                // here.
                if (objAccountInfoInCloud == null)
                { objAccountInfoInCloud = new AccountInfoInCloud(); }

                //data-成功的时候返回数据
                if (objResponseMsg.data.id != null)
                { objAccountInfoInCloud.AccountId = objResponseMsg.data.id; }
                // Text fields follow this pattern: copy the value when the JSON has it, otherwise
                // fall back to "". For example, a reply without "nickname" yields NickName ""
                // rather than null.
                if (objAccountInfoInCloud.AccountId == null)
                { objAccountInfoInCloud.AccountId = ""; }

                if (objResponseMsg.data.username != null)
                { objAccountInfoInCloud.OperateKey = objResponseMsg.data.username; }
                if (objAccountInfoInCloud.OperateKey == null)
                { objAccountInfoInCloud.OperateKey = ""; }

                if (objResponseMsg.data.name != null)
                { objAccountInfoInCloud.Name = objResponseMsg.data.name; }
                if (objAccountInfoInCloud.Name == null)
                { objAccountInfoInCloud.Name = ""; }

                if (objResponseMsg.data.nickname != null)
                { objAccountInfoInCloud.NickName = objResponseMsg.data.nickname; }
                if (objAccountInfoInCloud.NickName == null)
                { objAccountInfoInCloud.NickName = ""; }

                // Gender, like the time, status, type, usage, access, beta and subscription
                // fields, has no fallback and keeps the instance default when the key is absent.
                if (objResponseMsg.data.gender != null)
                { objAccountInfoInCloud.Gender = objResponseMsg.data.gender; }

                if (objResponseMsg.data.birthday != null)
                { objAccountInfoInCloud.Birthday = objResponseMsg.data.birthday; }
                if (objAccountInfoInCloud.Birthday == null)
                { objAccountInfoInCloud.Birthday = ""; }

                if (objResponseMsg.data.phoneNo != null)
                { objAccountInfoInCloud.PhoneNo = objResponseMsg.data.phoneNo; }
                if (objAccountInfoInCloud.PhoneNo == null)
                { objAccountInfoInCloud.PhoneNo = ""; }

                if (objResponseMsg.data.mobilePhoneNo != null)
                { objAccountInfoInCloud.MobilePhoneNo = objResponseMsg.data.mobilePhoneNo; }
                if (objAccountInfoInCloud.MobilePhoneNo == null)
                { objAccountInfoInCloud.MobilePhoneNo = ""; }

                if (objResponseMsg.data.country != null)
                { objAccountInfoInCloud.Country = objResponseMsg.data.country; }
                if (objAccountInfoInCloud.Country == null)
                { objAccountInfoInCloud.Country = ""; }

                if (objResponseMsg.data.ipCountry != null)
                { objAccountInfoInCloud.IpCountry = objResponseMsg.data.ipCountry; }
                if (objAccountInfoInCloud.IpCountry == null)
                { objAccountInfoInCloud.IpCountry = ""; }

                if (objResponseMsg.data.area != null)
                { objAccountInfoInCloud.Area = objResponseMsg.data.area; }
                if (objAccountInfoInCloud.Area == null)
                { objAccountInfoInCloud.Area = ""; }

                // Dynamic assignment converts the JSON value to the property's type at run time; a
                // mismatch throws and ends in the catch below.
                if (objResponseMsg.data.ctime != null)
                { objAccountInfoInCloud.CTime = objResponseMsg.data.ctime; }

                if (objResponseMsg.data.updateTime != null)
                { objAccountInfoInCloud.UpdateTime = objResponseMsg.data.updateTime; }

                if (objResponseMsg.data.status != null)
                { objAccountInfoInCloud.Status = objResponseMsg.data.status; }

                if (objResponseMsg.data.type != null)
                { objAccountInfoInCloud.Type = objResponseMsg.data.type; }

                // The JSON key is spelled "generalUserage" while the property is GeneralUsage; the
                // key must match the reply as sent.
                if (objResponseMsg.data.generalUserage != null)
                { objAccountInfoInCloud.GeneralUsage = objResponseMsg.data.generalUserage; }

                if (objResponseMsg.data.otherUserage != null)
                { objAccountInfoInCloud.OtherUserage = objResponseMsg.data.otherUserage; }

                if (objResponseMsg.data.accessType != null)
                { objAccountInfoInCloud.AccessType = objResponseMsg.data.accessType; }

                if (objResponseMsg.data.betaStatus != null)
                { objAccountInfoInCloud.BetaStatus = objResponseMsg.data.betaStatus; }

                // The reply key "subscribeEdm" is stored in the SubscribeScm property.
                if (objResponseMsg.data.subscribeEdm != null)
                { objAccountInfoInCloud.SubscribeScm = objResponseMsg.data.subscribeEdm; }

                // Reached only after every field has been mapped without an exception.
                bRtnValue = true;
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-AccountInfo end");
            }
            catch (Exception ex)
            {
                // Parsing or binding errors land here. The method then returns false, but
                // objAccountInfoInCloud may already hold a partly filled instance.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRtnValue;
        }

    }
}

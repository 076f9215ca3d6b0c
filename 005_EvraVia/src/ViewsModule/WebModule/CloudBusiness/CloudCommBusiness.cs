/*
 * Fetches push-server and secure-server settings and the repeated-login device UID list from the
 * cloud gateway. Each method follows the same path: check that cloud access is allowed, usually
 * require a logged-in account, build the URL through CloudHostUrlHelper.GetCloudApiHost, send a
 * form-encoded request through HttpWebSockHelper, then parse the JSON reply. The push and secure
 * results are not returned to the caller but stored in shared static state on CloudHostUrlHelper,
 * so later readers see whatever the most recent successful call wrote. Every method catches its
 * own exceptions, hands them to ExceptionHelper and reports failure through its bool return.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule.DataBaseModule;
using Newtonsoft.Json;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    /// <summary>
    /// Stateless holder of static cloud calls; all persistent results go into CloudHostUrlHelper
    /// fields rather than into this class.
    /// </summary>
    class CloudCommBusiness
    {
        #region PUSH相关

        /// <summary>
        /// 从CLOUD获取“PUSH”服务器信息
        /// </summary>
        public static bool GetPushSrvInfo(
            out int nResult,
            out string sErrorMsg)
        {
            // bRet stays false on every early exit and in the catch path, so callers can rely on
            // false meaning nothing was stored.
            var bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                // Without cloud permission for this usage the method returns false with nResult 0
                // and an empty sErrorMsg, the same as a missing login, so callers cannot tell
                // those two cases apart from the outputs.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushServer))
                {
                    return bRet;
                }

                var loginedAccount = (VMSDatabase.Model.Database.AccountInfoInDb)null;

                // The account's UniqueKey and AccessToken are the only user credentials sent
                // below, so the call is abandoned when nobody is logged in.
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref loginedAccount, out var _))
                {
                    return bRet;
                }

                var bUseHttps = true;
                var bIsUseGetApiNotPostApi = true;
                var sApiPath = "/gateway?service=push.getPushServerInfo";
                var requestType = new HttpRequestType();
                // bUseHttps is passed by ref because the helper may change it; the value it leaves
                // is what the request below uses, along with the request type it returns.
                var sUrl = CloudHostUrlHelper.GetCloudApiHost(ref bUseHttps, bIsUseGetApiNotPostApi, sApiPath, out requestType);

                var headers = new Dictionary<string, string>();

                var requestParams = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "openId", loginedAccount.UniqueKey },
                    { "accessToken", loginedAccount.AccessToken }
                };

                // sErrorMsg is filled by the transport here, so a network failure leaves its
                // message for the caller even though nResult stays 0.
                var content = HttpWebSockHelper.HttpRequestContent(
                    bUseHttps,
                    requestType,
                    sUrl,
                    headers,
                    requestParams,
                    Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8",
                    out var ex,
                    out sErrorMsg);

                // An empty reply is treated as failure before any JSON parsing, which would
                // otherwise fail or produce a null object.
                if (StringHelper.IsEmpty(ref content))
                {
                    LogHelper.WriteDebugLog(
                        nResult,
                        LogWriteFilter._nWebDebugLog,
                        "Cloud-call VMS-GetPushSrvInfo none response");
                    return bRet;
                }

                dynamic cloudData = JsonConvert.DeserializeObject<dynamic>(content);
                // The error code in the reply is translated into nResult and sErrorMsg; a nonzero
                // code stops processing before any shared state is touched.
                CloudBusinessModule.AnalysisErrorCode(sApiPath, ref cloudData, ref nResult, ref sErrorMsg);

                if (nResult != 0
                    || cloudData.data == null)
                {
                    LogHelper.WriteDebugLog(
                        nResult,
                        LogWriteFilter._nWebDebugLog,
                        "VMS-GetPushSrvInfo error");
                    return bRet;
                }

                // Each field is optional: a missing url, sendMsgUrl or tag stays an empty string
                // and a missing channelCount stays 0, so the stored info may be partial.
                dynamic dataObj = cloudData.data;
                int nChannelCount = 0;
                var sNumUrl = string.Empty;
                var sSendMsgUrl = string.Empty;
                var sPushTag = string.Empty;

                if (dataObj.url != null)
                {
                    sNumUrl = dataObj.url;
                }

                if (dataObj.sendMsgUrl != null)
                {
                    sSendMsgUrl = dataObj.sendMsgUrl;
                }

                if (dataObj.tag != null)
                {
                    sPushTag = dataObj.tag;
                }

                if (dataObj.channelCount != null)
                {
                    // The dynamic JSON value is converted to int at runtime; a value that cannot
                    // be converted throws and ends in the catch, leaving bRet false.
                    nChannelCount = dataObj.channelCount;
                }

                // All four values are written together, replacing whatever push info an earlier
                // call stored.
                CloudHostUrlHelper.SetPushServerInfo(
                    nChannelCount,
                    sNumUrl,
                    sSendMsgUrl,
                    sPushTag);

                // True only after the push info has been stored.
                bRet = true;
                LogHelper.WriteDebugLog(
                    nResult,
                    LogWriteFilter._nWebDebugLog,
                    "VMS-GetPushSrvInfo end");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
        #endregion

        #region SECURE相关

        /// <summary>
        /// 从CLOUD获取SECURE服务器签名信息
        /// </summary>
        public static bool GetSecureSrvSignInfo(
            out int nResult,
            out string sErrorMsg)
        {
            var bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                // Access is checked against the PushServer usage type, the same gate as the push
                // lookup above.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushServer))
                {
                    return bRet;
                }

                var loginedAccount = (VMSDatabase.Model.Database.AccountInfoInDb)null;

                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref loginedAccount, out var _))
                {
                    return bRet;
                }

                var bUseHttps = true;
                var bIsUseGetApiNotPostApi = true;
                var sApiPath = "/gateway?service=center.getSign";
                var requestType = new HttpRequestType();
                var sUrl = CloudHostUrlHelper.GetCloudApiHost(ref bUseHttps, bIsUseGetApiNotPostApi, sApiPath, out requestType);

                var headers = new Dictionary<string, string>();

                var requestParams = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "openId", loginedAccount.UniqueKey },
                    { "accessToken", loginedAccount.AccessToken },
                    { "oemCode", IVYPublishDefines._sVMSOEMCodeForCloud }
                };

                var content = HttpWebSockHelper.HttpRequestContent(
                    bUseHttps,
                    requestType,
                    sUrl,
                    headers,
                    requestParams,
                    Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8",
                    out var ex,
                    out sErrorMsg);

                if (StringHelper.IsEmpty(ref content))
                {
                    LogHelper.WriteDebugLog(
                        nResult,
                        LogWriteFilter._nWebDebugLog,
                        "Cloud-call VMS-GetSecureSrvSignInfo none response");
                    return bRet;
                }

                // The parsed reply goes straight into shared static state, so it replaces the
                // previous sign info even when the reply carries an error code.
                CloudHostUrlHelper._objCloudSrvSignInfo = JsonConvert.DeserializeObject<CloudDefines.CloudSrvSignInfo>(content);

                // An empty error code means success and is normalised to "0" so the integer
                // conversion below does not throw on it.
                if (CloudHostUrlHelper._objCloudSrvSignInfo.errorCode == "")
                {
                    CloudHostUrlHelper._objCloudSrvSignInfo.errorCode = "0";
                }

                // A non-numeric error code throws a FormatException that lands in the catch,
                // leaving bRet false. A null deserialization result fails the same way at the line
                // above.
                nResult = Convert.ToInt32(CloudHostUrlHelper._objCloudSrvSignInfo.errorCode);
                // True means a reply was parsed and stored, not that the cloud accepted the
                // request; callers must also check nResult, for example "0" gives nResult 0 and
                // "1001" gives 1001 while bRet is true in both cases.
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 从CLOUD获取SECURE服务器信息
        /// </summary>
        public static bool GetSecureSrvInfo(
            out int nResult,
            out string sErrorMsg)
        {
            var bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushServer))
                {
                    return bRet;
                }
                var loginedAccount = (VMSDatabase.Model.Database.AccountInfoInDb)null;

                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref loginedAccount, out var _))
                {
                    return bRet;
                }

                var bUseHttps = true;
                var bIsUseGetApiNotPostApi = true;
                var sApiPath = "/gateway?service=center.get_secure_serverInfo";
                var requestType = new HttpRequestType();
                var sUrl = CloudHostUrlHelper.GetCloudApiHost(ref bUseHttps, bIsUseGetApiNotPostApi, sApiPath, out requestType);

                var headers = new Dictionary<string, string>();

                var requestParams = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "openId", loginedAccount.UniqueKey },
                    { "accessToken", loginedAccount.AccessToken },
                    { "oemCode", IVYPublishDefines._sVMSOEMCodeForCloud }
                };

                var content = HttpWebSockHelper.HttpRequestContent(
                    bUseHttps,
                    requestType,
                    sUrl,
                    headers,
                    requestParams,
                    Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8",
                    out var ex,
                    out sErrorMsg);

                if (StringHelper.IsEmpty(ref content))
                {
                    LogHelper.WriteDebugLog(
                        nResult,
                        LogWriteFilter._nWebDebugLog,
                        "Cloud-call VMS-GetSecureSrvInfo none response");
                    return bRet;
                }

                // Same pattern as the sign lookup: the reply overwrites the shared secure-server
                // info before its error code is examined.
                CloudHostUrlHelper._objCloudSecureSrvInfo = JsonConvert.DeserializeObject<CloudDefines.CloudSecureSrvInfo>(content);

                if (CloudHostUrlHelper._objCloudSecureSrvInfo.errorCode == "")
                {
                    CloudHostUrlHelper._objCloudSecureSrvInfo.errorCode = "0";
                }

                // As with the sign info, bRet becomes true whenever a reply was parsed, so nResult
                // carries the cloud's verdict.
                nResult = Convert.ToInt32(CloudHostUrlHelper._objCloudSecureSrvInfo.errorCode);
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 从CLOUD获取登录重复的设备UID列表
        /// </summary>
        public static bool GetRepeatedUidInfos(
            int nLocalRecordNums,
            ulong nLocalRecordsTime,
            out int nResult,
            out string sErrorMsg,
            out CloudDefines.CloudRepeatUidInfo objCloudRepeatUidInfo)
        {
            var bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            // The out object is null on every path that returns before parsing, including empty
            // replies and exceptions.
            objCloudRepeatUidInfo = null;

            try
            {
                var bLoggedIn = false;
                VMSDatabase.Model.Database.AccountInfoInDb loginedAccount = null;

                // Unlike the other calls, a missing login or missing permission does not abort; it
                // only switches the request to the signed anonymous form below.
                if (CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness)
                    && UserAccessUniqueModule.GetAlreadyLoginedAccount(ref loginedAccount, out var _))
                {
                    bLoggedIn = true;
                }

                var bUseHttps = true;
                var bIsUseGetApiNotPostApi = true;
                var sApiPath = "/repeatUID/records";
                var requestType = new HttpRequestType();

                var sUrl = CloudHostUrlHelper.GetCloudApiHost(ref bUseHttps, bIsUseGetApiNotPostApi, sApiPath, out requestType);

                // The request signature is the MD5 of the current Unix-seconds timestamp followed
                // by the client secret; for timestamp T the hashed text is T immediately followed
                // by the secret, and T itself is sent alongside it.
                var sTimeStamp = TimeHelper.TransformTimeTo1970Secs(DateTime.UtcNow);
                var sStampBeforeMD5 = string.Concat(sTimeStamp.ToString(), "YOUR_CLIENT_SECRET");
                sStampBeforeMD5 = StringHelper.GenerateMD5(sStampBeforeMD5);

                var headers = new Dictionary<string, string>();

                var requestParams = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" }
                };

                // Token authentication is used only when both credentials are present; an account
                // with a null key or token falls back to the timestamp signature even though it is
                // logged in.
                if (bLoggedIn
                    && loginedAccount != null
                    && loginedAccount.UniqueKey != null
                    && loginedAccount.AccessToken != null)
                {
                    requestParams.Add("openId", loginedAccount.UniqueKey);
                    requestParams.Add("accessToken", loginedAccount.AccessToken);
                }
                else
                {
                    requestParams.Add("sign", sStampBeforeMD5);
                    requestParams.Add("timestamp", sTimeStamp.ToString());
                }

                // The caller's local record count and record time are sent as decimal strings, and
                // alwaysNeedAll is always requested as true.
                requestParams.Add("localRecords", nLocalRecordNums.ToString());
                requestParams.Add("localRecordsTime", nLocalRecordsTime.ToString());
                requestParams.Add("alwaysNeedAll", "true");

                var content = HttpWebSockHelper.HttpRequestContent(
                    bUseHttps,
                    requestType,
                    sUrl,
                    headers,
                    requestParams,
                    Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8",
                    out var ex,
                    out sErrorMsg);

                if (StringHelper.IsEmpty(ref content))
                {
                    LogHelper.WriteDebugLog(
                        nResult,
                        LogWriteFilter._nWebDebugLog,
                        "Cloud-call VMS-GetSecureSrvInfo none response");
                    return bRet;
                }

                objCloudRepeatUidInfo = JsonConvert.DeserializeObject<CloudDefines.CloudRepeatUidInfo>(content);

                // A missing or empty error code counts as 0, for example an empty errorCode gives
                // nResult 0; a non-numeric one throws and the method returns false.
                nResult = objCloudRepeatUidInfo != null
                    && objCloudRepeatUidInfo.errorCode != null
                    && objCloudRepeatUidInfo.errorCode.Length > 0
                        ? Convert.ToInt32(objCloudRepeatUidInfo.errorCode) : 0;
                // Here success requires a zero error code, unlike the secure lookups. If the reply
                // deserializes to null, nResult is 0 and the method returns true while
                // objCloudRepeatUidInfo is null.
                bRet = nResult == 0;
            }
            catch (Exception ex)
            {
                // Exceptions are reported through ExceptionHelper and not rethrown;
                // objCloudRepeatUidInfo keeps whatever was assigned before the failure.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        #endregion
    }
}

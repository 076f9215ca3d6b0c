/*
 * Asks the cloud how long a device's cloud storage service has left and writes the answer into the
 * passed DeviceInfo. The method checks cloud access, which also supplies the account's openId and
 * token, and resolves the cloud language. It then posts a form to the query_store_expire_time
 * gateway service and parses the JSON reply. The shared error-code analysis sets nResult and
 * sErrorMsg. It stores an absolute expiry time plus a rounded-up count of days left, and returns
 * true whenever it reaches the end with nResult at 0, even if the reply holds neither time field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using CynoNia.Model.Log;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    partial class CloudDevBusiness
    {
        public static bool GetDevStoreSrvExpireTime(string sMac, ref CynoNia.SDK.DeviceInfo objDeviceInfo, out int nResult, out string sErrorMsg)
        {
            bool bIsSuccess = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                // A null device returns false with nResult 0 and an empty error message.
                if (objDeviceInfo is null) return bIsSuccess;
                #region 检证可否访问 + 语言校验

                // objAccountInDb is the source of the openId and accessToken sent in the form
                // below.
                if (!CloudBusinessModule.IsCanAccess(CynoNia.Defines.CloudUsageType.DeviceInfo,
                    out VMSDatabase.Model.Database.AccountInfoInDb objAccountInDb))
                    return bIsSuccess;

                string sLanguage = string.Empty;
                if (!CloudBusinessModule.TranslateToCloudLanguage(ref sLanguage))
                {
                    CynoNia.Model.Log.LogHelper.WriteDebugLog(0, LogWriteFilter._nWebDebugLog, new object[]{ "GetDevStoreSrvExpireTime, Error CloudLanguage" });
                    return bIsSuccess;
                }
                #endregion

                #region [云 | 请求(查询设备云存储服务到期时间)        ]

                bool bClusterIsHttps = true;
                bool bIsUseGetApiNotPostApi = true;
                string sPostfixService = "/gateway?service=permission.query_store_expire_time";
                // bClusterIsHttps goes in by ref, so the host helper may change it, and the
                // request uses whatever requestType the helper picks.
                string sClusterUrl = EvraVia.Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bClusterIsHttps, bIsUseGetApiNotPostApi, sPostfixService, out CynoNia.Defines.HttpRequestType requestType);

                // 表头
                var objRequestHeader = new Dictionary<string, string>{};
                // 表单
                var objRequestForm = new Dictionary<string, string>{
                    {"clientId", "YOUR_CLIENT_ID" },
                    {"openId", objAccountInDb.UniqueKey},
                    {"accessToken", objAccountInDb.AccessToken},
                    {"macAddr", sMac },
                    {"language", sLanguage},
                };
                string sRequestResult = CynoNia.Model.Http.HttpWebSockHelper.HttpRequestContent(bClusterIsHttps, requestType, sClusterUrl, objRequestHeader, objRequestForm, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out Exception exceptRequest, out sErrorMsg);
                // An empty reply counts as failure, but any sErrorMsg filled in by the request is
                // kept.
                if(CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sRequestResult))
                {
                    CynoNia.Model.Log.LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, new object[] { "Cloud-call VMS-GetDevStoreSrvExpireTime none response" });
                    return bIsSuccess;
                }

                var cwr = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(sRequestResult);
                // AnalysisErrorCode may set nResult from the reply; a nonzero code or missing data
                // stops here with false.
                CloudBusinessModule.AnalysisErrorCode(sPostfixService, ref cwr, ref nResult, ref sErrorMsg);
                if ((nResult != 0) || cwr.data == null) return bIsSuccess;

                // leftSeconds wins over expireTime and is counted from local now; 90000 seconds
                // gives an expiry 25 hours ahead.
                if (cwr.data.leftSeconds != null)
                {
                    ulong ulCloudExpireTime = Convert.ToUInt64(cwr.data.leftSeconds.ToString());
                    objDeviceInfo._objBaseInfos._objDevFlagsFromCloud._objCloudStoreExpireTime = DateTime.Now.AddSeconds(ulCloudExpireTime);
                }
                else if (cwr.data.expireTime != null)
                {
                    // expireTime is read as milliseconds since 1970 UTC and divided by 1000, so
                    // 1000000000000 becomes 1000000000 seconds before local-time conversion.
                    ulong ulCloudExpireTime = Convert.ToUInt64(cwr.data.expireTime.ToString()) / 1000;
                    objDeviceInfo._objBaseInfos._objDevFlagsFromCloud._objCloudStoreExpireTime =
                        CynoNia.Model.WinApi.TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset(ulCloudExpireTime);
                }

                if (cwr.data.expireTime != null || cwr.data.leftSeconds != null)
                {
                    TimeSpan timeLeft = objDeviceInfo._objBaseInfos._objDevFlagsFromCloud._objCloudStoreExpireTime - DateTime.Now;
                    // Partial days round up, ignoring seconds: 2 days 3 hours gives 3, while
                    // exactly 2 days gives 2.
                    objDeviceInfo._objBaseInfos._objDevFlagsFromCloud._nCloudStoreLeftDays = timeLeft.Days + ((timeLeft.Hours > 0 || timeLeft.Minutes > 0) ? 1 : 0);
                }

                if (nResult == 0) bIsSuccess = true;
                return bIsSuccess;

                #endregion

            }
            catch (Exception exc)
            {
                // Exceptions are passed to the helper and the method returns false.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsSuccess;
        }
    }
}

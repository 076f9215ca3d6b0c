/*
 * Asks the cloud gateway's device-config service whether a device UID is bound as an MQTT IoT
 * device. On success it returns the device's IVID and stores the MQTT server type, host and port
 * in static fields of CloudBusinessModule. The method checks the UID and cloud account access
 * first, builds the URL through CloudHostUrlHelper, and posts form-encoded parameters carrying the
 * account's access token and unique key. It then parses the JSON reply, sending error codes
 * through AnalysisErrorCode. Any exception is handed to ExceptionHelper and the method returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Newtonsoft.Json;

using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.Http;

using VMSDatabase.Model.Database;
using EvraVia.Model.WebJobs;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    internal partial class CloudDevBusiness

    {
        #region 查询设备是否为物联设备

        /// <summary>
        /// 查询设备是否为物联设备
        /// </summary>
        /// <param name="sDevUid">设备UID</param>
        /// <param name="sDevIvid">返回设备IVID</param>
        /// <returns></returns>
        private static bool QueryIfIsIOTDev(string sDevUid, ref string sDevIvid, out string sOpenId, out int nResult, out string sErrorMsg)
        {
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            sOpenId = string.Empty;
            try
            {
                // An empty UID returns false with nResult 0 and an empty message, the same outputs
                // as other early exits.
                if (StringHelper.IsEmpty(ref sDevUid))
                {
                    return bRet;
                }

                //判断当前云业务模块信息是否可用
                AccountInfoInDb accountInfoModel;
                // If ForestDev cloud access is unavailable, no request is sent; otherwise
                // accountInfoModel supplies the token and open ID used below.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.ForestDev, out accountInfoModel))
                {
                    return bRet;
                }

                bool isHttps = true;
                bool bIsUseGetApiNotPostApi = true;
                string sApiComponent = "/gateway?service=iot_app.device_config"; 
                HttpRequestType requestType;
                // isHttps and requestType as set by the helper decide the scheme and request
                // method used for the call below.
                string sUrlBody = CloudHostUrlHelper.GetCloudApiHost(ref isHttps, bIsUseGetApiNotPostApi, sApiComponent, out requestType);

                Dictionary<string, string> headersD = new Dictionary<string, string>();
                Dictionary<string, string> parametersD = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", accountInfoModel.AccessToken },
                    { "openId", accountInfoModel.UniqueKey },
                    { "idValue", sDevUid.ToString() },
                    { "devServerType", "mqtt" },
                };

                // The open ID is returned even if the request or parsing later fails.
                sOpenId = accountInfoModel.UniqueKey;

                Exception ex;
                string resultJson = HttpWebSockHelper.HttpRequestContent(isHttps, requestType, sUrlBody, headersD, parametersD, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out ex, out sErrorMsg);
                // An empty reply means no usable response; sErrorMsg keeps whatever the HTTP
                // helper reported.
                if (StringHelper.IsEmpty(ref resultJson))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-BoundedDevs none response");
                    return bRet;
                }

                //报文返回解析
                dynamic jsonResult = JsonConvert.DeserializeObject<dynamic>(resultJson);
                CloudBusinessModule.AnalysisErrorCode(sApiComponent, ref jsonResult, ref nResult, ref sErrorMsg);
                // Besides a nonzero code from AnalysisErrorCode, a reply without data or
                // devServerInfo also counts as failure.
                if (nResult != 0 || jsonResult.data == null || jsonResult.data.devServerInfo == null)
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-BoundedDevs error");
                    return bRet;
                }

                // sDevIvid is passed by ref, so it keeps the caller's value when the reply has no
                // ivid.
                if (jsonResult.data.ivid != null)
                {
                    sDevIvid = jsonResult.data.ivid;
                }

                if (jsonResult.data.devServerInfo != null && jsonResult.data.devServerInfo.serverType != null)
                {
                    // These statics are shared module state, so each successful query overwrites
                    // the previous server settings.
                    CloudBusinessModule._sIOTMqttServerType = jsonResult.data.devServerInfo.serverType;
                }

                if (jsonResult.data.devServerInfo != null && jsonResult.data.devServerInfo.ipOrHost != null)
                {
                    CloudBusinessModule._sIOTMqttServerIPOrHost = jsonResult.data.devServerInfo.ipOrHost;
                }

                if (jsonResult.data.devServerInfo != null && jsonResult.data.devServerInfo.port != null)
                {
                    // Converting through a string accepts the port as either a JSON number or a
                    // string, e.g. 1883 or "1883" both give 1883. Non-numeric text throws, which
                    // is caught below, after type and host were already updated.
                    CloudBusinessModule._nIOTMqttServerPort = Convert.ToInt32(Convert.ToString(jsonResult.data.devServerInfo.port));
                }

                //响应设备Ivid时设备已绑定云账号
                bRet = true;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller sees only false and any nResult or
                // sErrorMsg set earlier.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        #endregion
    }
}

/*
 * Calls the cloud gateway for device services: the AI pedestrian detection license status, issuing
 * and switching, whether an IoT device is recorded in the cloud, and firmware upgrade checks for
 * NVR and IPC devices. Each of the six request methods follows one path: reject empty input, get
 * the cloud account through CloudBusinessModule.IsCanAccess, resolve the gateway URL for its
 * service flag, send form-encoded parameters carrying the account's token and open id, parse the
 * JSON reply, and let AnalysisErrorCode fill nResult and sErrorMsg. The shown methods keep no
 * fields of their own, so they need no call order. Exceptions are logged through ExceptionHelper
 * and end in a false return instead of propagating.
 */
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    /// <summary>
    /// 设备相关的云对接的业务处理类
    /// </summary>
    internal partial class CloudDevBusiness
    {
        #region AI行人检测设备

        /// <summary>
        /// 拉取设备的AI行人检测设备状态
        /// </summary>
        /// <param name="sDevMac"></param>
        /// <param name="nDevPedestrianStatus"></param>
        /// <param name="nResult"></param>
        /// <param name="sErrorMsg"></param>
        /// <returns></returns>
        public static bool QueryDevPedestrianStatus(string sDevMac, out int nDevPedestrianStatus, out int nResult, out string sErrorMsg)
        {
            // Returns true only when the cloud answers with a zero result code.
            // nDevPedestrianStatus starts at 3, which the inline note marks as the activated
            // default, and it keeps that value whenever the reply has no Data or the call fails.
            bool bRet = false;
            nDevPedestrianStatus = 3;   // 默认激活
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                // An empty MAC ends the call with false while nResult stays 0, so callers cannot
                // tell this case apart from success by nResult alone.
                if (StringHelper.IsEmpty(ref sDevMac))
                {
                    return bRet;
                }

                // IsCanAccess supplies the stored account whose AccessToken and UniqueKey are sent
                // as accessToken and openId. Without an account, no request is made.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS, out AccountInfoInDb objAccountInfoInDb))
                {
                    return bRet;
                }

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = true;
                string sServiceReqFlag = "/gateway?service=pedestrian_detect.getLicenseStatus";
                // The https flag is passed by reference so the helper can change it, and the out
                // request type decides how HttpRequestContent sends the parameters. This query
                // passes true for bIsUseGetApiNotPostApi, while the license and update calls pass
                // false.
                string sCloudHostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sServiceReqFlag, out HttpRequestType enCurrCloudHttpRequestType);

                Dictionary<string, string> objHeaderParamters = new Dictionary<string, string>();
                // "type" is fixed at "2" here, unlike the license request, which forwards whatever
                // type the caller gives.
                Dictionary<string, string> objBodyParamters = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", objAccountInfoInDb.AccessToken },
                    { "openId", objAccountInfoInDb.UniqueKey },
                    { "mac", sDevMac },
                    { "type", "2" },
                };
                // The parameters go as a UTF-8 form-urlencoded body. The out exception is not
                // inspected; only the returned text and sErrorMsg are used.
                string sLatestRequestResult = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, enCurrCloudHttpRequestType, sCloudHostUrl, objHeaderParamters, objBodyParamters, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out Exception ex, out sErrorMsg);
                // An empty reply is logged with the current nResult, still 0 at this point, and
                // returns false.
                if (StringHelper.IsEmpty(ref sLatestRequestResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryDevPedestrianStatus none response");
                    return bRet;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sLatestRequestResult);
                // AnalysisErrorCode reads the cloud's error fields from the parsed reply and
                // writes them into nResult and sErrorMsg. Any nonzero code ends the call with
                // false before Data is read.
                CloudBusinessModule.AnalysisErrorCode(sServiceReqFlag, ref objReturnResult, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    return bRet;
                }

                if (objReturnResult.Data != null)
                {
                    // Data is converted through its string form, so a reply Data of "2" yields
                    // status 2. A non-numeric Data throws; the catch logs it, and the method
                    // returns false with the status left at 3.
                    nDevPedestrianStatus = Convert.ToInt32(objReturnResult.Data.ToString());
                }

                bRet = true;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed JSON parse, is logged here and leaves bRet
                // false.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 拉取设备的AI行人检测设备的License
        /// </summary>
        /// <param name="sDevPedType">EnumPedSport:0标运动;EnumPedSafe:1武装;EnumPedAll:2武装,运动;EnumPedCnt:3流量</param>
        /// <param name="sDevMac"></param>
        /// <param name="sDevInfo"></param>
        /// <param name="nResult"></param>
        /// <param name="sErrorMsg"></param>
        /// <returns></returns>
        public static bool QueryDevPedestrianLicense(string sDevPedType, string sDevMac, string sDevInfo, out int nResult, out string sErrorMsg)
        {
            // Asks the cloud to issue a pedestrian-detection license for the device. It returns
            // true whenever a reply was received and parsed, even when the cloud reported an
            // error, so callers must read nResult for the outcome.
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                if (StringHelper.IsEmpty(ref sDevMac))
                {
                    return bRet;
                }

                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS, out AccountInfoInDb objAccountInfoInDb))
                {
                    return bRet;
                }

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = false;
                string sServiceReqFlag = "/gateway?service=pedestrian_detect.license";
                string sCloudHostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sServiceReqFlag, out HttpRequestType enCurrCloudHttpRequestType);

                string sPedType = sDevPedType;
                // The sign is the MD5 of the MAC, then the type, then the client secret, joined in
                // that order with no separator. It is lowercased before sending, so changing the
                // order or the case changes the signature. An empty hash stops the call.
                string sSignStr = StringHelper.GenerateMD5(sDevMac + sPedType + "YOUR_CLIENT_SECRET");
                if (StringHelper.IsEmpty(ref sSignStr))
                {
                    return bRet;
                }

                sSignStr = sSignStr.ToLower();
                Dictionary<string, string> objHeaderParamters = new Dictionary<string, string>();
                Dictionary<string, string> objBodyParamters = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", objAccountInfoInDb.AccessToken },
                    { "openId", objAccountInfoInDb.UniqueKey },
                    { "deviceInfo", sDevInfo },
                    { "mac", sDevMac },
                    { "forceGetFromAW", false.ToString().ToLower() },
                    { "sign", sSignStr },
                    { "type", sDevPedType },
                };
                string sLatestRequestResult = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, enCurrCloudHttpRequestType, sCloudHostUrl, objHeaderParamters, objBodyParamters, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out Exception ex, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sLatestRequestResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryDevPedestrianStatus none response");
                    return bRet;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sLatestRequestResult);
                // No check of nResult follows, so bRet becomes true both for success and for an
                // error code returned by the cloud.
                CloudBusinessModule.AnalysisErrorCode(sServiceReqFlag, ref objReturnResult, ref nResult, ref sErrorMsg);

                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 更新AI行人检测设备的License状态(激活/去激活)
        /// </summary>
        /// <param name="bIsActivate"></param>
        /// <param name="sDevMac"></param>
        /// <param name="nResult"></param>
        /// <param name="sErrorMsg"></param>
        /// <returns></returns>
        public static bool UpdateDevPedestrianLicense(bool bIsActivate, string sDevMac, out int nResult, out string sErrorMsg)
        {
            // Switches the device's pedestrian license on or off in the cloud. Activation sends
            // status "3" and deactivation sends "2"; 3 is the same value that
            // QueryDevPedestrianStatus treats as activated. As with the license request, true
            // means only that a reply was parsed, and nResult holds the cloud's verdict.
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                if (StringHelper.IsEmpty(ref sDevMac))
                {
                    return bRet;
                }

                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS, out AccountInfoInDb objAccountInfoInDb))
                {
                    return bRet;
                }

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = false;
                string sServiceReqFlag = "/gateway?service=pedestrian_detect.updateLicenseStatus";
                string sCloudHostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sServiceReqFlag, out HttpRequestType enCurrCloudHttpRequestType);

                Dictionary<string, string> objHeaderParamters = new Dictionary<string, string>();
                Dictionary<string, string> objBodyParamters = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", objAccountInfoInDb.AccessToken },
                    { "openId", objAccountInfoInDb.UniqueKey },
                    { "mac", sDevMac },
                    { "status", bIsActivate ? "3" : "2" },
                };
                string sLatestRequestResult = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, enCurrCloudHttpRequestType, sCloudHostUrl, objHeaderParamters, objBodyParamters, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out Exception ex, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sLatestRequestResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-UpdateDevPedestrianLicense none response");
                    return bRet;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sLatestRequestResult);
                // The cloud's code is left in nResult for the caller; bRet is set true whatever
                // that code is.
                CloudBusinessModule.AnalysisErrorCode(sServiceReqFlag, ref objReturnResult, ref nResult, ref sErrorMsg);

                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
        #endregion

        #region 智能家居服务

        /// <summary>
        /// 查询端设备是否已经添加到云端，成功与否都可用来判断是否云端存储成功
        /// 对接文档：【4.8.32智能家居服务端查询云端是否记录该设备已经添加】
        /// </summary>
        /// <param name="sDevIvid"></param>
        /// <param name="nResult"></param>
        /// <param name="sErrorMsg"></param>
        /// <returns></returns>
        private static bool QueryIfIOTDevIsAddedToCloud(string sDevIvid, out int nResult, out string sErrorMsg)
        {
            // Asks the cloud whether the device with this ivid is recorded as added. Only the code
            // in nResult carries the answer; the return value says a reply was received and
            // parsed. An empty ivid or a missing account returns false with nResult still 0.
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                if (StringHelper.IsEmpty(ref sDevIvid))
                {
                    return bRet;
                }

                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS, out AccountInfoInDb objAccountInfoInDb))
                {
                    return bRet;
                }

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = true;
                string sServiceReqFlag = "/gateway?service=iot_app.query_add_iot_device_info";
                string sCloudHostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sServiceReqFlag, out HttpRequestType enCurrCloudHttpRequestType);

                Dictionary<string, string> objHeaderParamters = new Dictionary<string, string>();
                Dictionary<string, string> objBodyParamters = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", objAccountInfoInDb.AccessToken },
                    { "openId", objAccountInfoInDb.UniqueKey },
                    { "ivid", sDevIvid },
                };
                string sLatestRequestResult = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, enCurrCloudHttpRequestType, sCloudHostUrl, objHeaderParamters, objBodyParamters, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out Exception ex, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sLatestRequestResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryIfIOTDevIsAddedToCloud none response");
                    return bRet;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sLatestRequestResult);
                CloudBusinessModule.AnalysisErrorCode(sServiceReqFlag, ref objReturnResult, ref nResult, ref sErrorMsg);

                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
        #endregion

        #region 设备的在途升级

        #region 1.通过云端接口接入

        #region NVR

        /// <summary>
        /// 查询NVR是否有新版本
        /// </summary>
        /// <param name="sProductName"></param>
        /// <param name="sHardwareVersion"></param>
        /// <param name="sFirmwareVersion"></param>
        /// <param name="nResult"></param>
        /// <param name="sErrorMsg"></param>
        /// <param name="sOnlineUpgradeDetails"></param>
        /// <param name="bHasDetectNewVersion"></param>
        /// <param name="bIsForceUpgradeFlag"></param>
        /// <returns></returns>
        internal static bool QueryIfNVRHasNewUpgradeVersion(string sProductName, string sHardwareVersion, string sFirmwareVersion, out int nResult, out string sErrorMsg, out string sOnlineUpgradeDetails, out bool bHasDetectNewVersion, out bool bIsForceUpgradeFlag)
        {
            // nResult starts at 1 here, not 0, so every early return reports a nonzero result to
            // the caller. This covers an empty product name or firmware version, no account, or an
            // empty reply. The hardware version may be empty and is still joined into the request.
            bool bRet = false;
            nResult = 1;
            sErrorMsg = string.Empty;
            sOnlineUpgradeDetails = string.Empty;
            bHasDetectNewVersion = false;
            bIsForceUpgradeFlag = false;
            try
            {
                if (StringHelper.IsEmpty(ref sProductName) || StringHelper.IsEmpty(ref sFirmwareVersion))
                {
                    return bRet;
                }

                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS, out AccountInfoInDb objAccountInfoInDb))
                {
                    return bRet;
                }

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = true;
                string sServiceReqFlag = "/gateway?service=firmware.nvr-upgrade";
                string sCloudHostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sServiceReqFlag, out HttpRequestType enCurrCloudHttpRequestType);

                Dictionary<string, string> objHeaderParamters = new Dictionary<string, string>();
                // "version" joins the hardware and firmware versions with an underscore; for
                // example, hardware "2.1" and firmware "3.0.4" give "2.1_3.0.4".
                // DetectIfIsNewNVRVersion splits the cloud's version on the same character.
                Dictionary<string, string> objBodyParamters = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", objAccountInfoInDb.AccessToken },
                    { "openId", objAccountInfoInDb.UniqueKey },
                    { "machineTypeName", sProductName },
                    { "version", $"{sHardwareVersion}_{sFirmwareVersion}" },
                    { "oemCode", CynoNia.Defines.IVYPublishDefines._sVMSOEMCodeForCloud }
                };
                string sLatestRequestResult = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, enCurrCloudHttpRequestType, sCloudHostUrl, objHeaderParamters, objBodyParamters, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out Exception ex, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sLatestRequestResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryIfNVRHasNewUpgradeVersion none response");
                    return bRet;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sLatestRequestResult);
                CloudBusinessModule.AnalysisErrorCode(sServiceReqFlag, ref objReturnResult, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    return bRet;
                }

                // The raw reply text is handed back unchanged, so the caller can read upgrade
                // details beyond the fields parsed here.
                sOnlineUpgradeDetails = sLatestRequestResult;

                // The same reply is parsed a second time into the typed model; the dynamic parse
                // above serves only the error-code check.
                IVYNVROnlineUpgradeCloudInfos objIVYNVROnlineUpgradeCloudInfos =
                    (IVYNVROnlineUpgradeCloudInfos)JsonConvert.DeserializeObject(sLatestRequestResult, typeof(IVYNVROnlineUpgradeCloudInfos));

                DetectIfIsNewNVRVersion(sHardwareVersion, sFirmwareVersion, in objIVYNVROnlineUpgradeCloudInfos, ref bHasDetectNewVersion);
                // The NVR path never marks an upgrade as forced.
                bIsForceUpgradeFlag = false;
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
        /// <summary>
        /// Decides whether the cloud's NVR firmware record is newer than the local versions. An
        /// explicit active flag wins: true sets bHasDetectNewVersion, and false leaves it as it
        /// was. Version strings are compared only when active is unset. The method can only set the
        /// flag to true, never clear it, so the caller must reset it first, as
        /// QueryIfNVRHasNewUpgradeVersion does.
        /// </summary>
        internal static void DetectIfIsNewNVRVersion(string sHardwareVersion, string sFirmwareVersion, in IVYNVROnlineUpgradeCloudInfos objIVYNVROnlineUpgradeCloudInfos, ref bool bHasDetectNewVersion)
        {
            try
            {
                // A missing model or firmware record gives no decision and leaves the flag
                // untouched.
                if (objIVYNVROnlineUpgradeCloudInfos == null || objIVYNVROnlineUpgradeCloudInfos.firmware == null)
                {
                    return;
                }

                if (objIVYNVROnlineUpgradeCloudInfos?.firmware?.active == true)
                {
                    bHasDetectNewVersion = true;
                    return;
                }

                if (objIVYNVROnlineUpgradeCloudInfos?.firmware?.active == false)
                {
                    return;
                }

                string hardwareVersion;
                string firmwareVersion;
                string FullFirmware = objIVYNVROnlineUpgradeCloudInfos?.firmware?.version;

                // A cloud version without an underscore cannot be split into its hardware and
                // firmware parts, so no comparison is made.
                if (!FullFirmware.Contains("_"))
                    return;

                // The split happens at the first underscore only: "2.1_3.0.4" gives hardware "2.1"
                // and firmware "3.0.4", and any later underscores stay in the firmware part.
                int index = FullFirmware.IndexOf("_");
                hardwareVersion = FullFirmware.Substring(0, index);
                firmwareVersion = FullFirmware.Substring(index + 1);

                // Each part is compared on its own with '.' as the separator. A positive
                // CompareVersion result for either the hardware or the firmware part sets the
                // flag, so both parts need not be higher.
                if (StringHelper.CompareVersion(hardwareVersion, sHardwareVersion, '.') > 0)
                {
                    bHasDetectNewVersion = true;
                }
                if (StringHelper.CompareVersion(firmwareVersion, sFirmwareVersion, '.') > 0)
                {
                    bHasDetectNewVersion = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region IPC
        /// <summary>
        /// 查询IPC端设备是否有新版本
        /// 文档描述："22.查询指定设备是否有最新固件" 
        /// </summary>
        /// <param name="sDeviceMac"></param>
        /// <param name="sProductName"></param>
        /// <param name="sHardwareVersion"></param>
        /// <param name="sFirmwareVersion"></param>
        /// <param name="nResult"></param>
        /// <param name="sErrorMsg"></param>
        /// <param name="sOnlineUpgradeDetails"></param>
        /// <param name="bHasDetectNewVersion"></param>
        /// <param name="bIsForceUpgradeFlag"></param>
        /// <returns></returns>
        internal static bool QueryIfDevHasNewUpgradeVersion(string sDeviceMac, string sProductName, string sHardwareVersion, string sFirmwareVersion, out int nResult, out string sErrorMsg, out string sOnlineUpgradeDetails, out bool bHasDetectNewVersion, out bool bIsForceUpgradeFlag)
        {
            // Asks for the latest firmware of one IPC by MAC, model and split version numbers.
            // nResult starts at 1, so the early returns report a nonzero code. A true return with
            // bHasDetectNewVersion false means the cloud listed firmware but none of it marked
            // active.
            bool bRet = false;
            nResult = 1;
            sErrorMsg = string.Empty;
            sOnlineUpgradeDetails = string.Empty;
            bHasDetectNewVersion = false;
            bIsForceUpgradeFlag = false;
            try 
            {
                // All four inputs are required, including the hardware version that the NVR check
                // allows to be empty.
                if (StringHelper.IsEmpty(ref sDeviceMac) || StringHelper.IsEmpty(ref sProductName) || StringHelper.IsEmpty(ref sHardwareVersion) || StringHelper.IsEmpty(ref sFirmwareVersion)) 
                {
                    nResult = 1; // 参数无效
                    return bRet;
                }

                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS, out AccountInfoInDb objAccountInfoInDb)) 
                {
                    return bRet;
                }

                bool bIsUseHttps = true;
                bool bIsUseGetApiNotPostApi = true;
                string sServiceReqFlag = "/gateway?service=firmware.latest";
                string sCloudHostUrl = Model.WebJobs.CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sServiceReqFlag, out HttpRequestType enCurrCloudHttpRequestType);

                string[] asOnlineVersionFirmware = sFirmwareVersion?.Split('.');
                string[] asOnlineVersionHard = sHardwareVersion?.Split('.');
                Dictionary<string, string> objHeaderParamters = new Dictionary<string, string>();
                Dictionary<string, string> objBodyParamters = new Dictionary<string, string>
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", objAccountInfoInDb.AccessToken },
                    { "openId", objAccountInfoInDb.UniqueKey },
                    { "macAddr", sDeviceMac },
                    { "machineTypeName", sProductName },
                    { "appVersion1", asOnlineVersionFirmware[0] },
                    { "appVersion3", asOnlineVersionFirmware[2] },
                    { "appVersion4", asOnlineVersionFirmware[3] },
                    { "sysVersion1", asOnlineVersionHard[0] },
                    { "sysVersion3", asOnlineVersionHard[2] },
                    { "sysVersion4", asOnlineVersionHard[3] },
                    { "oemCode", CynoNia.Defines.IVYPublishDefines._sVMSOEMCodeForCloud }
                };

                string sLatestRequestResult = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, enCurrCloudHttpRequestType, sCloudHostUrl, objHeaderParamters, objBodyParamters, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out Exception ex, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sLatestRequestResult)) 
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryIfIOTDevIsAddedToCloud none response");
                    return bRet;
                }

                dynamic objReturnResult = JsonConvert.DeserializeObject(sLatestRequestResult);
                CloudBusinessModule.AnalysisErrorCode(sServiceReqFlag, ref objReturnResult, ref nResult, ref sErrorMsg);
                if (nResult != 0) 
                {
                    return bRet;
                }

                // The raw reply is returned as-is, so the caller keeps the full firmware list.
                sOnlineUpgradeDetails = sLatestRequestResult;
                IVYOnlineUpgradeCloudInfos objIVYOnlineUpgradeCloudInfos = (IVYOnlineUpgradeCloudInfos)JsonConvert.DeserializeObject(sLatestRequestResult, typeof(IVYOnlineUpgradeCloudInfos));
                // A missing or empty firmwareList returns false even though the cloud's code was
                // zero.
                bRet = objIVYOnlineUpgradeCloudInfos != null && objIVYOnlineUpgradeCloudInfos.firmwareList != null && objIVYOnlineUpgradeCloudInfos.firmwareList.Count > 0;
                if (!bRet)
                {
                    // 返回失败
                    return bRet;
                }

                // The first entry whose active is true decides the outcome and stops the loop.
                // Null or inactive entries are skipped, and entries with active unset are passed
                // over without ending the loop.
                foreach (IVYOnlineUpgradeCloudInfo objUpgradeCloudInfos in objIVYOnlineUpgradeCloudInfos.firmwareList)
                {
                    // A fault in one entry is logged, and the loop moves on to the next entry
                    // instead of failing the whole check.
                    try
                    {
                        if (objUpgradeCloudInfos == null || objUpgradeCloudInfos?.active== false) 
                        {
                            continue;
                        }

                        if (objUpgradeCloudInfos?.active == true)
                        {
                            bHasDetectNewVersion = true;
                            // The upgrade counts as forced only when that entry's remind value
                            // equals 2.
                            bIsForceUpgradeFlag = objUpgradeCloudInfos.remind == 2;
                            break;
                        }
                    }
                    catch (Exception exItem) 
                    {
                        ExceptionHelper.ExceptionParser(false, ref exItem, true);
                    }
                }

                // This line is reached whether or not an active entry was found, so true here
                // means the list was present and walked.
                bRet = true;
            }
            catch (Exception ex) 
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
        #endregion

        #endregion

        #endregion
    }
}

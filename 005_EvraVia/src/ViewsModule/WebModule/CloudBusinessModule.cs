using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using CynoNia.Model.Http;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.Model.WebJobs;
using Newtonsoft.Json;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Defines.DeviceDefines;
using CyvaRia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule
{
    /// <summary>
    /// Shared steps of the cloud business classes: whether a cloud function may be used now, how a
    /// cloud reply's error code is read, the cloud's language code, the IOT MQTT server the
    /// cloud gave (CloudDevBusiness fills it), and the account's push/storage grants per device.
    /// </summary>
    public static class CloudBusinessModule
    {
        #region Properties
        public static string _sIOTMqttServerType = string.Empty;
        public static string _sIOTMqttServerIPOrHost = string.Empty;
        public static int _nIOTMqttServerPort = 0;

        /// <summary>
        /// Grants of the signed-in account: upper-case MAC to its auth keys, and auth key to its
        /// record (filled by QueryAllCloudStorageNPushAuthRecords).
        /// </summary>
        private static ConcurrentDictionary<string, PushNStorageAuthKeyNInfos> _dicUpperMacToUpperAuthKeys = new ConcurrentDictionary<string, PushNStorageAuthKeyNInfos>();
        private static ConcurrentDictionary<string, DevCloudAuthRecords> _dicCloudUserAuthRecords = new ConcurrentDictionary<string, DevCloudAuthRecords>();
        #endregion

        #region Access
        /// <summary>
        /// True when this build offers the cloud function (IVYPublishDefines._nCloudUsageAbility)
        /// in cloud login mode; the cloud login itself passes here before any account is signed in.
        /// </summary>
        public static bool IsCanAccess(CloudUsageType nCloudUsageType)
        {
            return IsCanShowCloudServiceLoginEntrance(nCloudUsageType) && VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_CLOUD;
        }

        /// <summary>
        /// As above; objAccountInfoInDb is the signed-in cloud account (null when false).
        /// </summary>
        public static bool IsCanAccess(CloudUsageType nCloudUsageType, out AccountInfoInDb objAccountInfoInDb)
        {
            objAccountInfoInDb = null;
            try
            {
                if (!IsCanShowCloudServiceLoginEntrance(nCloudUsageType))
                {
                    return false;
                }
                if (VMSDbManager._nDbLoginMode != DbLoginType.LOGIN_TYPE_CLOUD)
                {
                    return false;
                }
                AccountInfoInDb objLoginedAccountInfo = null;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objLoginedAccountInfo, out _) || objLoginedAccountInfo == null)
                {
                    return false;
                }
                objAccountInfoInDb = objLoginedAccountInfo;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// True when this build offers the cloud function, signed in or not (the cloud login
        /// entrance is shown for it).
        /// </summary>
        public static bool IsCanShowCloudServiceLoginEntrance(CloudUsageType nCloudUsageType)
        {
            try
            {
                CloudUsageType nWanted = nCloudUsageType & ~CloudUsageType.ShowNoAccess;
                return nWanted == CloudUsageType.None || (IVYPublishDefines._nCloudUsageAbility & nWanted) == nWanted;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        #endregion

        #region Grants
        /// <summary>
        /// Reads the account's push and storage grants again from the cloud.
        /// </summary>
        public static bool QueryAllCloudStorageNPushAuthRecords(out int nResult, out string sErrorMsg)
        {
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                ConcurrentDictionary<string, PushNStorageAuthKeyNInfos> dicUpperMacToUpperAuthKeys = new ConcurrentDictionary<string, PushNStorageAuthKeyNInfos>();
                ConcurrentDictionary<string, DevCloudAuthRecords> dicCloudUserAuthRecords = new ConcurrentDictionary<string, DevCloudAuthRecords>();
                if (!CloudDevBusiness.QueryAllCloudStorageNPushAuthRecords(ref dicUpperMacToUpperAuthKeys, ref dicCloudUserAuthRecords, out nResult, out sErrorMsg))
                {
                    return false;
                }
                _dicUpperMacToUpperAuthKeys = dicUpperMacToUpperAuthKeys;
                _dicCloudUserAuthRecords = dicCloudUserAuthRecords;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// True when the device has a grant not activated yet; sAuthKeyWant is the first such key.
        /// </summary>
        public static bool IsCloudUpperAuthKeysContainsDevice(ref DevBaseInfos objDevBaseInfos, out string sAuthKeyWant)
        {
            sAuthKeyWant = string.Empty;
            try
            {
                string sUpperMac = objDevBaseInfos?._objInfoInDb?.Mac?.ToUpper();
                if (StringHelper.IsEmpty(ref sUpperMac) || !_dicUpperMacToUpperAuthKeys.TryGetValue(sUpperMac, out PushNStorageAuthKeyNInfos objInfos))
                {
                    return false;
                }
                if (objInfos == null || !objInfos._bHasNotActivateGrandID || objInfos.listNotActivateAuthKeys == null || objInfos.listNotActivateAuthKeys.Count <= 0)
                {
                    return false;
                }
                sAuthKeyWant = objInfos.listNotActivateAuthKeys[0];
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// The grant record of an auth key; false when the account has none.
        /// </summary>
        public static bool IsCloudAuthKeyToRecordsContainsKey(string sAuthKey, out DevCloudAuthRecords objDevCloudAuthRecords)
        {
            objDevCloudAuthRecords = null;
            try
            {
                if (StringHelper.IsEmpty(ref sAuthKey))
                {
                    return false;
                }
                return _dicCloudUserAuthRecords.TryGetValue(sAuthKey.ToUpper(), out objDevCloudAuthRecords) && objDevCloudAuthRecords != null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Activates every grant of the device not activated yet; a grant activated is marked so.
        /// </summary>
        public static void ActivateCloudStorageNPush(ref DevBaseInfos objDevBaseInfos)
        {
            try
            {
                string sUpperMac = objDevBaseInfos?._objInfoInDb?.Mac?.ToUpper();
                if (StringHelper.IsEmpty(ref sUpperMac) || !_dicUpperMacToUpperAuthKeys.TryGetValue(sUpperMac, out PushNStorageAuthKeyNInfos objInfos) || objInfos?.listNotActivateAuthKeys == null)
                {
                    return;
                }
                foreach (string sAuthKey in objInfos.listNotActivateAuthKeys.ToArray())
                {
                    if (!IsCloudAuthKeyToRecordsContainsKey(sAuthKey, out DevCloudAuthRecords objRecord) || !long.TryParse(objRecord.grantId, out long nGrantId))
                    {
                        continue;
                    }
                    if (CloudDevBusiness.ActivateDevCloudBusiness(nGrantId, ref objDevBaseInfos))
                    {
                        objRecord.grantStatus = 0;
                        objInfos.listNotActivateAuthKeys.Remove(sAuthKey);
                    }
                }
                objInfos._bHasNotActivateGrandID = objInfos.listNotActivateAuthKeys.Count > 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The device's storage grant: the first of its auth keys whose record carries a stream id
        /// (sMapInfo); false when the grants read last hold none for it.
        /// </summary>
        public static bool QueryDevStorageServices(ref DevBaseInfos objDevBaseInfos, out string sMapInfo)
        {
            sMapInfo = string.Empty;
            try
            {
                string sUpperMac = objDevBaseInfos?._objInfoInDb?.Mac?.ToUpper();
                if (StringHelper.IsEmpty(ref sUpperMac) || !_dicUpperMacToUpperAuthKeys.TryGetValue(sUpperMac, out PushNStorageAuthKeyNInfos objInfos) || objInfos?.listAllAuthKeys == null)
                {
                    return false;
                }
                foreach (string sAuthKey in objInfos.listAllAuthKeys.ToArray())
                {
                    if (IsCloudAuthKeyToRecordsContainsKey(sAuthKey, out DevCloudAuthRecords objRecord) && !string.IsNullOrEmpty(objRecord.streamId))
                    {
                        sMapInfo = sAuthKey;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Activates the device's free storage offer with its activation code
        /// (CloudHostUrlHelper._sActivateFree); on success the offer flag is cleared.
        /// </summary>
        public static bool ActivateFreeService(ref DeviceInfo objDevInfo, out int nResult, out string sErrorMsg)
        {
            nResult = -1;
            sErrorMsg = string.Empty;
            try
            {
                if (objDevInfo?._objBaseInfos?._objInfoInDb == null || !IsCanAccess(CloudUsageType.VMSCommService, out AccountInfoInDb objAccountInfo))
                {
                    return false;
                }
                DevFlagsFromCloud objDevFlagsFromCloud = objDevInfo._objBaseInfos._objDevFlagsFromCloud;
                bool bIsHttps = true;
                string sApiHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsHttps, false, CloudHostUrlHelper._sActivateFree, out HttpRequestType eRequestType);
                Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
                Dictionary<string, string> dicPostDatas = new Dictionary<string, string>
                {
                    {"clientId", "YOUR_CLIENT_ID"},
                    {"accessToken", objAccountInfo.AccessToken},
                    {"openId", objAccountInfo.UniqueKey},
                    {"ipcMac", objDevInfo._objBaseInfos._objInfoInDb.Mac},
                    {"activityCode", objDevFlagsFromCloud?._sFreeActivateCode ?? string.Empty}
                };
                string sReply = HttpWebSockHelper.HttpRequestContent(bIsHttps, eRequestType, sApiHost, dicHeaders, dicPostDatas, Encoding.UTF8,
                    "application/x-www-form-urlencoded;charset=utf-8", out Exception _, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sReply))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-ActivateFreeService none response");
                    return false;
                }
                object objReply = JsonConvert.DeserializeObject<dynamic>(sReply);
                AnalysisErrorCode(CloudHostUrlHelper._sActivateFree, ref objReply, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    return false;
                }
                if (objDevFlagsFromCloud != null)
                {
                    objDevFlagsFromCloud._bHasFreeStorageSrvOffer = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Task of the delayed cloud dispatcher (after a cloud page step): reads again the cloud
        /// service state of every device of the account.
        /// </summary>
        public static void RecheckDevCloudSrvInfoUseUniqueThread(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (!IsCanAccess(CloudUsageType.VMSCommService))
                {
                    return;
                }
                foreach (string sDevUniqueKey in DeviceInfosModule.GetOwnedDevUniqueKeys())
                {
                    DeviceInfo objDevInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                    string sDevMac = objDevInfo?._objBaseInfos?._objInfoInDb?.Mac;
                    if (StringHelper.IsEmpty(ref sDevMac))
                    {
                        continue;
                    }
                    CloudDevBusiness.GetDevMultiSupportedSrvInfos(sDevMac, ref objDevInfo, out int nResult, out string sErrorMsg, out DevCloudMultiServiceInfo _);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Online upgrade
        /// <summary>
        /// Asks the cloud whether the device has newer firmware (a recorder: firmware.nvr-upgrade;
        /// a camera: firmware.latest), and for a recorder also for its channels' cameras when their
        /// lowest versions are known. nCloudErrCode is the cloud's code (1 = not asked).
        /// </summary>
        public static void QueryIfDevHasNewUpgradeVersion(in SetupViewDevParams objDevParams, in DevFlagsFromVMS objDevFlagsFromVMS, in DevInfoInDb objDevInfoInDb,
            out int nCloudErrCode, out string sDevNewUpgradeVersion, out string sDevOnlineUpgradeDetails, out string sNVRChanOnlineUpgradeDetails,
            out bool bIsDetectNewUpgradeVersion, out bool bIsNVRChanRefreshUIFlag, out bool bIsForceUpgradeFlag)
        {
            nCloudErrCode = 1;
            sDevNewUpgradeVersion = string.Empty;
            sDevOnlineUpgradeDetails = string.Empty;
            sNVRChanOnlineUpgradeDetails = string.Empty;
            bIsDetectNewUpgradeVersion = false;
            bIsNVRChanRefreshUIFlag = false;
            bIsForceUpgradeFlag = false;
            try
            {
                if (objDevFlagsFromVMS == null || objDevInfoInDb == null)
                {
                    return;
                }
                string sErrorMsg;
                if (objDevFlagsFromVMS._nVMSDevType != VMSDevType.VMS_DEV_NVR)
                {
                    if (CloudDevBusiness.QueryIfDevHasNewUpgradeVersion(objDevInfoInDb.Mac, objDevInfoInDb.ProductName, objDevInfoInDb.HardwareVersion, objDevInfoInDb.FirmwareVersion,
                        out nCloudErrCode, out sErrorMsg, out sDevOnlineUpgradeDetails, out bIsDetectNewUpgradeVersion, out bIsForceUpgradeFlag) && bIsDetectNewUpgradeVersion)
                    {
                        sDevNewUpgradeVersion = GetActiveFirmwareVersion(sDevOnlineUpgradeDetails);
                    }
                    return;
                }

                if (CloudDevBusiness.QueryIfNVRHasNewUpgradeVersion(objDevInfoInDb.ProductName, objDevInfoInDb.HardwareVersion, objDevInfoInDb.FirmwareVersion,
                    out nCloudErrCode, out sErrorMsg, out sDevOnlineUpgradeDetails, out bIsDetectNewUpgradeVersion, out bIsForceUpgradeFlag) && bIsDetectNewUpgradeVersion)
                {
                    IVYNVROnlineUpgradeCloudInfos objNVRInfos = JsonConvert.DeserializeObject<IVYNVROnlineUpgradeCloudInfos>(sDevOnlineUpgradeDetails);
                    sDevNewUpgradeVersion = objNVRInfos?.firmware?.version ?? string.Empty;
                }

                // The recorder's lowest channel versions, and the mask of the channels below the newest.
                int nChanResult = 0;
                string sChanNotification = string.Empty;
                if (DevSetNVRChannelBusiness.HandleGetNVRCombineUpgradeInfos(ref nChanResult, ref sChanNotification, in objDevParams,
                    out _, out _, out int nLowerFirmwareVerCombinedChan, out _, out _, out _, out _, out _, out _,
                    out string sLowSysFirmwareVer, out string sLowAppFirmwareVer, out _) == 0)
                {
                    objDevFlagsFromVMS._sNVRChanLowestHardwareVersion = sLowSysFirmwareVer;
                    objDevFlagsFromVMS._sNVRChanLowestFirmwareVersion = sLowAppFirmwareVer;
                    objDevFlagsFromVMS._nNVRChanUpgradeCombinedChanValue = nLowerFirmwareVerCombinedChan;
                }

                // The recorder's channels: the cloud answers in the camera format.
                string sChanHardwareVersion = objDevFlagsFromVMS._sNVRChanLowestHardwareVersion;
                string sChanFirmwareVersion = objDevFlagsFromVMS._sNVRChanLowestFirmwareVersion;
                if (!StringHelper.IsEmpty(ref sChanHardwareVersion) && !StringHelper.IsEmpty(ref sChanFirmwareVersion))
                {
                    CloudDevBusiness.QueryIfDevHasNewUpgradeVersion(objDevInfoInDb.Mac, objDevInfoInDb.ProductName, sChanHardwareVersion, sChanFirmwareVersion,
                        out int nChanErrCode, out sErrorMsg, out sNVRChanOnlineUpgradeDetails, out bIsNVRChanRefreshUIFlag, out bool _);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// "v1.v2.v3.v4" of the first active entry of a camera firmware list reply; empty when none.
        /// </summary>
        private static string GetActiveFirmwareVersion(string sOnlineUpgradeDetails)
        {
            try
            {
                IVYOnlineUpgradeCloudInfos objInfos = JsonConvert.DeserializeObject<IVYOnlineUpgradeCloudInfos>(sOnlineUpgradeDetails);
                if (objInfos?.firmwareList == null)
                {
                    return string.Empty;
                }
                foreach (IVYOnlineUpgradeCloudInfo objInfo in objInfos.firmwareList)
                {
                    if (objInfo != null && objInfo.active)
                    {
                        return $"{objInfo.version1}.{objInfo.version2}.{objInfo.version3}.{objInfo.version4}";
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return string.Empty;
        }
        #endregion

        #region Replies
        /// <summary>
        /// Reads the error code and message of a cloud reply (JSON "errorCode", "errorMsg"): an empty
        /// code is success (0); no reply or no code is a failure (nResult stays non-zero).
        /// </summary>
        public static void AnalysisErrorCode(string sCloudApi, ref object objCloudReply, ref int nResult, ref string sErrorMsg)
        {
            try
            {
                dynamic objReply = objCloudReply;
                if (objReply == null)
                {
                    nResult = -1;
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud reply empty:", sCloudApi);
                    return;
                }
                if (objReply.errorCode == null)
                {
                    nResult = (nResult == 0) ? -1 : nResult;
                }
                else
                {
                    string sErrorCode = Convert.ToString(objReply.errorCode);
                    if (!int.TryParse(StringHelper.IsEmpty(ref sErrorCode) ? "0" : sErrorCode, out nResult))
                    {
                        nResult = -1;
                    }
                }
                if (objReply.errorMsg != null)
                {
                    sErrorMsg = Convert.ToString(objReply.errorMsg);
                }
                if (nResult != 0)
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud reply error:", sCloudApi, sErrorMsg);
                }
            }
            catch (Exception ex)
            {
                nResult = -1;
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The cloud's code of the language the program shows (LocalConfigHelper._SavedLanguage);
        /// false when it has none.
        /// </summary>
        public static bool TranslateToCloudLanguage(ref string sCloudLanguage)
        {
            try
            {
                LocalizationHelper.TranslateLanFileTypeToLanType(LocalConfigHelper._SavedLanguage, out LocalLanguage nLanType);
                return LanguageDefines.TranslateToCloudLanguage(nLanType, ref sCloudLanguage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        #endregion
    }
}

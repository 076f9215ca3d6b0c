using System;
using System.Collections.Concurrent;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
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
        /// and a cloud account is signed in.
        /// </summary>
        public static bool IsCanAccess(CloudUsageType nCloudUsageType)
        {
            return IsCanAccess(nCloudUsageType, out _);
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
                    DordaNix.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud reply empty:", sCloudApi);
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
                    DordaNix.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud reply error:", sCloudApi, sErrorMsg);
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

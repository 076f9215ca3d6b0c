/*
 * Maps named application settings onto string entries in ConfigHelper's shortcut configuration,
 * and mirrors many of them in static fields of GlobalDefines, VMSViewDefines, VMSPathHelper and
 * IVYPublishDefines. Keys are built by joining fragments with dots, such as
 * Record.Schedule.Enable. Booleans are written as "true" or "false", and enums and numbers as
 * their integer text. A few saved passwords pass through AES and Base64 before storage. Some
 * accessors act beyond the store: startup and server switches call SystemHelper or
 * VMSServerHelper, a version change resets the remembered quit mode, and disabling local recording
 * clears schedule and alarm recording. RefreshRecordLocalRules reads the recording properties and
 * writes the resulting flags into one device's DevFlagsFromVMS.
 */
using System;
using System.Text;
using CynoNia.Defines;
using System.Windows;
using CynoNia.Model.WinApi;
using CynoNia.Model.VMSHelper;
using System.Windows.Interop;
using CynoNia.SDK;

namespace CynoNia.Model.Wins
{
    /// <summary>
    /// Static facade over ConfigHelper's shortcut store. Each property keeps a static in-memory
    /// copy, usually in GlobalDefines or VMSViewDefines, in step with one string key. Getters
    /// reload from the store on every call, and a missing key generally keeps the in-memory value.
    /// Setters update the cache and then write the key. Every accessor catches and logs its own
    /// exceptions, so a bad or missing entry never propagates to the caller.
    /// </summary>
    public class LocalConfigHelper
    {
        // 本地配置开始
        public const string _sPath = "Path";
        /// <summary>
        /// Name fragments that are joined below into full dotted keys. Entries are looked up by the
        /// resulting strings, so editing a fragment renames every key built from it, and values
        /// already saved under the old text are no longer read.
        /// </summary>
        public const string _sTime = "Time";
        public const string _sStreamType = "StreamType";
        public const string _sAlarm = "Alarm";
        public const string _sEnable = "Enable";
        public const string _sOther = "Other";
        public const string _sDisable = "Disable";
        public const string _sUserName = "UserName";
        public const string _sSchedule = "Schedule";
        public const string _sVersion = "Version";
        public const string _sLocal = "Local";
        public const string _sCloud = "Cloud";
        public const string _sServer = "Server";
        public const string _sRemember = "Remember";
        public const string _sPublish = "Publish";
        public const string _sTestTool = "TestTool";
        public const string _sIPAddress = "IPAddress";
        public const string _sAuto = "Auto";
        public const string _sRefreshPublishStatus = "RefreshPublishStatus";
        public const string _sHidePublishedDevice = "HidePublishedDevice";
        public const string _sLDS = "LDS";
        public const string _sMac = "Mac";
        public const string _sUid = "Uid";
        public const string _sSecurity = "Security";
        // 本地配置结束

        #region 本地配置，包括快捷方式路径和配置缓存,以下确保不导致配置文件的任何异常
        public const string _sP2PDispatchSrvKey = "P2PSrv";
        /// <summary>
        /// The public constants name sections and the private static readonly fields append an
        /// entry name, so this field resolves to "P2PSrv.Path".
        /// </summary>
        private static readonly string _sP2PDispatchSrvPathKey = _sP2PDispatchSrvKey + "." + _sPath;
        public const string _sLiveStyleLocalCfgKey = "LiveStyle";
        public const string _sPlayerWndStyleKey = "PlayerWndStyle";
        public const string _sSnapShotLocalCfgKey = "SnapShot";
        public const string _sLiveCruiseKey = "LiveCruise";
        public const string _sAutoStartupCfgKey = "AutoStartup";
        public const string _sSavedLanguageCfgKey = "SavedLanguage";
        public const string _sUseSecurityCloudCfgKey = "CloudSecurity";
        public const string _sUseTestCloudCfgKey = "CloudTest";
        public const string _sDatabaseCfgKey = "Data";
        public const string _sDebugLogCfgKey = "DebugLog";
        public const string _sExceptionCfgKey = "ExceptionTrigger";
        public const string _sSoundKey = "Sound";
        /// <summary>
        /// Several static readonly keys here use constants declared further down, such as
        /// _sAIFaceAlertTimeKey and _sRecordLocalCfgKey. That works because constants are
        /// compile-time values. If one of them became static readonly, textual initialization order
        /// would give these fields a null fragment, and string concatenation would turn
        /// "AIAlert.Start" into ".Start".
        /// </summary>
        private static readonly string _sAIFaceFullAlertStartHourKey = _sAIFaceAlertTimeKey + ".Start";
        private static readonly string _sAIFaceFullAlertEndHourKey = _sAIFaceAlertTimeKey + ".End";
        /// <summary>
        /// Resolves to "AlarmSound.Enable": Alarm and Sound are joined without a dot, and only the
        /// entry name is dotted.
        /// </summary>
        private static readonly string _sAlarmSoundKey = _sAlarm + _sSoundKey + "." + _sEnable;
        private static readonly string _sRecordPathKey = _sRecordLocalCfgKey + "." + _sPath;
        /// <summary>
        /// "RememberA.Path" and "RememberB.Path" are two independent free-form path slots, exposed
        /// as _RememberAPath and _RememberBPath.
        /// </summary>
        private static readonly string _sRememberPathAKey = _sRemember + "A." + _sPath;
        private static readonly string _sRememberPathBKey = _sRemember + "B." + _sPath;
        /// <summary>
        /// These are single-entry sections that all use the Path entry name. "HighCPU.Path" and
        /// "HW.Path" hold booleans, and "SW.Path" holds the integer read by _SoftwareType.
        /// </summary>
        private static readonly string _sHighCPUReminderKey = "HighCPU." + _sPath;
        private static readonly string _sHardwareDecodeKey = "HW." + _sPath;
        private static readonly string _sSoftwareDecodeKey = "SW." + _sPath;
        /// <summary>
        /// The Record.* keys: UnifiedSetting chooses between global and per-device recording in
        /// RefreshRecordLocalRules. Alarm, Alarm.SnapShot, Enable, Schedule and Schedule.Enable
        /// feed the flags copied there.
        /// </summary>
        private static readonly string _sUnifiedRecordKey = _sRecordLocalCfgKey + ".UnifiedSetting";
        private static readonly string _sAlarmRecordKey = _sRecordLocalCfgKey + "." + _sAlarm;
        private static readonly string _sAlarmCaptureKey = _sRecordLocalCfgKey + "." + _sAlarm + "." + _sSnapShotLocalCfgKey;
        private static readonly string _sRecordEnableKey = _sRecordLocalCfgKey + "." + _sEnable;
        private static readonly string _sRecordScheduleKey = _sRecordLocalCfgKey + "." + _sSchedule;
        private static readonly string _sEnableScheduleKey = _sRecordLocalCfgKey + "." + _sSchedule + "." + _sEnable;
        /// <summary>
        /// _sTimeKey repeats the text of _sTime, and both produce the entry name "Time".
        /// </summary>
        public const string _sTimeKey = "Time";
        public const string _sRecordLocalCfgKey = "Record";
        private static readonly string _sUseAccountToLoginKey = _sUseAccountLoginLocalCfgKey + "." + _sEnable;
        /// <summary>
        /// Resolves to "AccountToLogin.LocalUserName", and the next key to
        /// "AccountToLogin.CloudUserName"; the account kind and UserName are joined without a dot.
        /// </summary>
        private static readonly string _sLatestLocalLoginUserKey = _sUseAccountLoginLocalCfgKey + "." + _sLocal + _sUserName;
        private static readonly string _sLatestCloudLoginUserKey = _sUseAccountLoginLocalCfgKey + "." + _sCloud + _sUserName;
        public const string _sUseAccountLoginLocalCfgKey = "AccountToLogin";       
        private static readonly string _sPreviewStreamKey = _sLiveStyleLocalCfgKey + "." + _sStreamType;
        private static readonly string _sLiveStylePathKey = _sLiveStyleLocalCfgKey + "." + _sPath;
        private static readonly string _sPlayerWndStylePathKey = _sPlayerWndStyleKey + "." + _sPath;
        private static readonly string _sOtherLiveStyleKey = _sLiveStyleLocalCfgKey + "." + _sOther + "." + _sEnable;
        private static readonly string _sSnapShotPathKey = _sSnapShotLocalCfgKey + "." + _sPath;
        private static readonly string _sLiveCruiseTimeKey = _sLiveCruiseKey + "." + _sTimeKey;
        private static readonly string _sAutoStartupKey = _sAutoStartupCfgKey + "." + _sEnable;
        private static readonly string _sAutoStartSrvKey = _sServer + "." + _sEnable;
        private static readonly string _sSavedLanguageKey = _sSavedLanguageCfgKey + "." + _sPath;
        private static readonly string _sUseSeucrityCloudKey = _sUseSecurityCloudCfgKey + "." + _sPath;
        private static readonly string _sUseTestCloudKey = _sUseTestCloudCfgKey + "." + _sPath;
        /// <summary>
        /// "Data.Disable" and "Data.Cloud.Disable" are distinct strings, so the two bad-database
        /// flags are stored independently.
        /// </summary>
        private static readonly string _sIsBadDatabaseKey = _sDatabaseCfgKey + "." + _sDisable;
        private static readonly string _sIsBadCloudDatabaseKey = _sDatabaseCfgKey + ".Cloud." + _sDisable;
        /// <summary>
        /// The only cache field declared in this class. It backs _IsBadCloudDatabase and starts
        /// false, which is the value seeded into the store the first time that key is read and
        /// found missing.
        /// </summary>
        private static bool _bIsErrorCloudDatabase = false;
        /// <summary>
        /// Data.Version holds a version string. Data.LastPath and Data.Path hold VMSLoginMode
        /// values as integer text.
        /// </summary>
        private static readonly string _sVMSVersionKey = _sDatabaseCfgKey + "." + _sVersion;
        private static readonly string _sVMSLastLoginModeKey = _sDatabaseCfgKey + ".Last" + _sPath;
        private static readonly string _sVMSLoginModeKey = _sDatabaseCfgKey + "." + _sPath;
        private static readonly string _sIsEnableDebugLogKey = _sDebugLogCfgKey + "." + _sEnable;
        private static readonly string _sIsShowDebugLogKey = _sDebugLogCfgKey + "." + _sPath;
        private static readonly string _sIsDebugLogOffSetKey = _sDebugLogCfgKey + "." + _sOther;
        /// <summary>
        /// ExceptionTrigger.Path holds an integer and ExceptionTrigger.Time a date string; see
        /// _HasTriggerException and _ExceptionTime.
        /// </summary>
        private static readonly string _sHasNoExceptionKey = _sExceptionCfgKey + "." + _sPath;
        private static readonly string _sExceptionTimeKey = _sExceptionCfgKey + "." + _sTimeKey;
        public const string _sAIFaceAlertTimeKey = "AIAlert";
        public const string _sQuitVMSCfgKey = "QuitAction";
        /// <summary>
        /// QuitAction.Path stores the VMSCloseMode integer. QuitAction.Remember stores an integer
        /// that the _VMSVersion setter resets to 0.
        /// </summary>
        private static readonly string _sQuitVMSKey = _sQuitVMSCfgKey + "." + _sPath;
        private static readonly string _sRememberQuitVMSKey = _sQuitVMSCfgKey + "." + _sRemember;
        
        /// <summary>
        /// Device and WiFi credential keys under the Local and Cloud sections. The WiFi password
        /// and Cloud.Security are stored encrypted and Base64 encoded, while Local.UserName,
        /// Local.WiFi.UserName and Local.Security are stored as plain text.
        /// </summary>
        private static readonly string _sLocalSavedDevUserName = _sLocal + "." + _sUserName;
        private static readonly string _sWiFiName = _sLocal + ".WiFi." + _sUserName;
        private static readonly string _sWiFiPassword = _sLocal + ".WiFi." + _sSecurity;
        private static readonly string _sLocalSavedDevPwd = _sLocal + "." + _sSecurity;
        private static readonly string _sCloudSavedPwd = _sCloud + "." + _sSecurity;
        private static readonly string _sLDSPathKey = _sLDS + "." + _sPath;
        /// <summary>
        /// Publish.* keys hold the publish tool switches. Most are read straight from the store
        /// with no cached copy.
        /// </summary>
        private static readonly string _sPublishToolKey = _sPublish + ".Tool";
        private static readonly string _sPublishToolRFixerKey = _sPublish + ".RFixer";
        private static readonly string _sLDSSavedDevPwdKey = _sLDS + "." + _sSecurity;
        private static readonly string _sPublishLDSFlagKey = _sLDS + "." + _sEnable;
        /// <summary>
        /// Resolves to "Publish.MacAuto", with Mac and Auto joined. It is distinct from
        /// "Publish.Mac", used by _IsPublishMac.
        /// </summary>
        private static readonly string _sPublishUploadMacKey = _sPublish + "." + _sMac + _sAuto;
        private static readonly string _sPublishPrinterMachineKey = _sPublish + ".Machine";
        private static readonly string _sRememberedIV001Key = _sPublish + ".IV001";
        private static readonly string _sPublishPrinterModalKey = _sPublish + ".PrinterModal";
        private static readonly string _sPublishSNKey = _sPublish + ".SN";
        private static readonly string _sPublishNorvenixModeFlagKey = _sPublish + ".NorvenixMode";
        private static readonly string _sPublishMacFlagKey = _sPublish + "." + _sMac;
        private static readonly string _sPublishUidFlagKey = _sPublish + "." + _sUid;
        private static readonly string _sPublishDevConfigKey = _sPublish + ".DevConfig";
        private static readonly string _sPublishDevTypeKey = _sPublish + ".DevType";
        /// <summary>
        /// Resolves to "Publish.DevConfigPath" and holds the configuration name string.
        /// "Publish.DevConfig" holds the boolean read by _PublishDevConfigEnable.
        /// </summary>
        private static readonly string _sPublishDevConfigNameKey = _sPublish + ".DevConfig" + _sPath;
        private static readonly string _sPublishBlueToothMacKey = _sPublish + ".BlueToothMac";
        /// <summary>
        /// Resolves to "Publish.AutoRefreshPublishStatus"; the next key is
        /// "Publish.AutoHidePublishedDevice".
        /// </summary>
        private static readonly string _sAutoRefreshPublishStatusKey = _sPublish + "." + _sAuto + _sRefreshPublishStatus;
        private static readonly string _sAutoHidePublishOKDeviceKey = _sPublish + "." + _sAuto + _sHidePublishedDevice;
        private static readonly string _sPublishIPAddressKey = _sPublish + "." + _sIPAddress;
        /// <summary>
        /// These resolve to "Publish.AutoLogin" and "Publish.AutoRemeber". The spelling is part of
        /// the stored key and must stay as written for saved values to be read.
        /// </summary>
        private static readonly string _sPublishAutoLoginKey = _sPublish + "." + _sAuto + "Login";
        private static readonly string _sPublishRemeberLoginKey = _sPublish + "." + _sAuto + "Remeber";
        /// <summary>
        /// Resolves to "PlayerWndStyle.Publish". The four IP slots follow as
        /// "PlayerWndStyle.1IPAddress" through "PlayerWndStyle.4IPAddress", with the digit placed
        /// before IPAddress.
        /// </summary>
        private static readonly string _sPublishPlayerWndModeKey =_sPlayerWndStyleKey+ "." + _sPublish;
        private static readonly string _sPlayerWndIP1Key = _sPlayerWndStyleKey + ".1" + _sIPAddress;
        private static readonly string _sPlayerWndIP2Key = _sPlayerWndStyleKey + ".2" + _sIPAddress;
        private static readonly string _sPlayerWndIP3Key = _sPlayerWndStyleKey + ".3" + _sIPAddress;
        private static readonly string _sPlayerWndIP4Key = _sPlayerWndStyleKey + ".4" + _sIPAddress;
        /// <summary>
        /// Resolves to "PublishTestTool.Path", where the FactoryLoginType integer is stored.
        /// </summary>
        private static readonly string _sFactoryLoginKey = _sPublish + _sTestTool + "." + _sPath;
        /// <summary>
        /// The TestTool.* keys back the factory test switches, durations and thresholds further
        /// down. Each is read straight from the store on every access.
        /// </summary>
        private static readonly string _sIsUseOfflineTestMode = _sTestTool + ".OfflineTest";
        private static readonly string _sTestResetFactoryKey = _sTestTool + ".ResetFactory";
        private static readonly string _sTestWiFiThroughputKey = _sTestTool + ".WiFiThroughput";
        private static readonly string _sIsWiFiDBMKey = _sTestTool + ".IsWiFiDBM";
        private static readonly string _sIsFillLightKey = _sTestTool + ".IsFillLight";
        private static readonly string _sIsFullColorNightModeKey = _sTestTool + ".IsFullColor";
        private static readonly string _sTestPCTimeKey = _sTestTool + ".PC" + _sTime;
        private static readonly string _sTestAutoPrintKey = _sTestTool + "." + _sAuto + "Print";
        private static readonly string _sTestPTZUpKey = _sTestTool + ".PTZUp";
        private static readonly string _sTestPTZDownKey = _sTestTool + ".PTZDown";
        private static readonly string _sTestPTZLeftKey = _sTestTool + ".PTZLeft";
        private static readonly string _sTestPTZRightKey = _sTestTool + ".PTZRight";
        private static readonly string _sTestPTZResetKey = _sTestTool + ".PTZReset";
        private static readonly string _sTestHorizontalKey = _sTestTool + ".Horizontal";
        private static readonly string _sTestVerticalKey = _sTestTool + ".Vertical";
        private static readonly string _sTestLEDOnKey = _sTestTool + ".LEDOn";
        private static readonly string _sTestLEDAutoKey = _sTestTool + ".LEDAuto";
        private static readonly string _sTestDeviceInfoKey = _sTestTool + ".DeviceInfo";
        private static readonly string _sTestAudioKey = _sTestTool + ".Audio";
        private static readonly string _sTestShortAudioKey = _sTestTool + ".ShortAudio";
        private static readonly string _sTestTalkKey = _sTestTool + ".Talk";
        private static readonly string _sTestDevConfigKey = _sTestTool + ".DevConfig";
        private static readonly string _sTestMusicKey = _sTestTool + ".Music";
        private static readonly string _sTestMusicTimeKey = _sTestTool + ".MusicTime";
        private static readonly string _sThroughputTimeKey = _sTestTool + ".ThroughputTime";
        private static readonly string _sTestHardFirmwareKey = _sTestTool + ".HardFirmware";
        private static readonly string _sTestSoftFirmwareKey = _sTestTool + ".SoftFirmware";
        private static readonly string _sTestHorizontalTimeKey = _sTestTool + ".HorizontalTime";
        private static readonly string _sTestVerticalTimeKey = _sTestTool + ".VerticalTime";
        private static readonly string _sTestWiFiDBMKey = _sTestTool + ".WiFiDBM";
        private static readonly string _sWiFiThroughputKey = _sTestTool + ".WiFiThroughput";
        /// <summary>
        /// The MainWnd.* geometry entries are read and written directly with no cache. When an
        /// entry is missing, the positions default to 0 and the width and height to -1.
        /// </summary>
        private static readonly string _sMainWndAlwaysCenterKey = "MainWnd.AlwaysCenter";
        private static readonly string _sMainWndLeftPositionKey = "MainWnd.LeftPos";
        private static readonly string _sMainWndTopPositionKey = "MainWnd.TopPos";
        private static readonly string _sMainWndWidthKey = "MainWnd.Width";
        private static readonly string _sMainWndHeightKey = "MainWnd.Height";
        /// <summary>
        /// NVRSpeed.Skip stores a version string that _NVRSpeedNoticeSkipVersion returns unchanged.
        /// </summary>
        private static readonly string _sNVRSpeedNoticeSkipKey = "NVRSpeed.Skip";
        /// <summary>
        /// Resolves to "Tool.StreamType" and holds a boolean, unlike LiveStyle.StreamType, which
        /// holds a VMSVideoStreamType integer.
        /// </summary>
        private static readonly string _sFactoryToolStreamTypeKey = "Tool." + _sStreamType;
        /// <summary>
        /// The snapshot folder, cached in VMSPathHelper._sSnapPath under SnapShot.Path. A missing
        /// or empty entry keeps the current cached path.
        /// </summary>
        public static string _ScreenShotPath
        {
            get
            {
                try
                {
                    string sWorkDic = ConfigHelper.GetShortcutConfig(_sSnapShotPathKey);
                    // The stored text is made to end in a backslash before caching, so callers can
                    // append a file name directly: "D:\Snap" is cached as "D:\Snap\".
                    LocalConfigHelper.SetLocalPathEndSymbol(ref sWorkDic);
                    if (sWorkDic != null && sWorkDic.Length > 0)
                    {
                        VMSPathHelper._sSnapPath = sWorkDic;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSPathHelper._sSnapPath;
            }
            set
            {
                try
                {
                    string sWorkDic = value;
                    LocalConfigHelper.SetLocalPathEndSymbol(ref sWorkDic);
                    // Null or empty input is ignored, and neither the cache nor the store changes.
                    if (value != null && value.Length > 0)
                    {
                        VMSPathHelper._sSnapPath = value;
                        ConfigHelper.UpdateShortcutConfig(_sSnapShotPathKey, value);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// An integer kept in GlobalDefines._nLiveCruiseTimeOut under LiveCruise.Time. A
        /// non-numeric entry makes Convert.ToInt32 throw; the exception is logged and the previous
        /// cached number is returned.
        /// </summary>
        public static int _LiveCruiseTime
        {
            get
            {
                try
                {
                    string sTime = ConfigHelper.GetShortcutConfig(_sLiveCruiseTimeKey);
                    if (sTime != null && sTime.Length > 0)
                    {
                        GlobalDefines._nLiveCruiseTimeOut = Convert.ToInt32(sTime);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._nLiveCruiseTimeOut;
            }
            set
            {
                try
                {
                    // The cache is updated before the write. If the store update throws, readers
                    // of GlobalDefines see the new number until the next get reloads the old one
                    // from the store.
                    GlobalDefines._nLiveCruiseTimeOut = value;
                    ConfigHelper.UpdateShortcutConfig(_sLiveCruiseTimeKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// An integer switch in GlobalDefines._nIsEnableDebugLog, stored as DebugLog.Enable. A
        /// missing, empty or non-numeric entry leaves the cache as it was.
        /// </summary>
        public static int _IsEnableDebugLog
        {
            get
            {
                try
                {
                    string sIsEnableLog = ConfigHelper.GetShortcutConfig(_sIsEnableDebugLogKey);
                    if (sIsEnableLog != null && sIsEnableLog.Length > 0)
                    {
                        GlobalDefines._nIsEnableDebugLog = Convert.ToInt32(sIsEnableLog);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._nIsEnableDebugLog;
            }
            set
            {
                try
                {
                    GlobalDefines._nIsEnableDebugLog = value;
                    ConfigHelper.UpdateShortcutConfig(_sIsEnableDebugLogKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static int _ShowDebugLog
        {
            // Reads DebugLog.Path into GlobalDefines._nDebugLogWriteFilter. The cached filter is
            // returned when the entry is missing or cannot be parsed.
            get
            {
                try
                {
                    string sIsShowLog = ConfigHelper.GetShortcutConfig(_sIsShowDebugLogKey);
                    if (sIsShowLog != null && sIsShowLog.Length > 0)
                    {
                        GlobalDefines._nDebugLogWriteFilter = Convert.ToInt32(sIsShowLog);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._nDebugLogWriteFilter;
            }
            set
            {
                try
                {
                    // The setter is gated by the marker entry DebugLog.Other. Unless that entry
                    // already equals the integer of LogWriteFilter.OffSet, the requested value is
                    // replaced by 0, and the marker is then written. Example: with no marker,
                    // setting 5 stores 0 and writes the marker; setting 5 again stores 5.
                    string sDebugLogOffset = ConfigHelper.GetShortcutConfig(_sIsDebugLogOffSetKey);
                    if (StringHelper.IsEmpty(sDebugLogOffset))
                    {
                        value = 0;
                    }
                    else if (Convert.ToInt32(sDebugLogOffset) != (int)CynoNia.Model.Log.LogWriteFilter.OffSet)
                    {
                        value = 0;
                    }
                    GlobalDefines._nDebugLogWriteFilter = value;
                    ConfigHelper.UpdateShortcutConfig(_sIsShowDebugLogKey, value.ToString());
                    // The marker is rewritten on every successful set, so once any value has been
                    // stored, later sets keep the value the caller passes.
                    ConfigHelper.UpdateShortcutConfig(_sIsDebugLogOffSetKey, ((int)CynoNia.Model.Log.LogWriteFilter.OffSet).ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Appends a backslash unless the last character already is one. LastIndexOf returns -1
        /// when there is none, which is below Length - 1, so "Rec" becomes "Rec\". For "D:\Rec" the
        /// last backslash is at 2 and Length - 1 is 5, so it becomes "D:\Rec\". "D:\Rec\" is left
        /// as is. Null and empty strings come back unchanged through the ref parameter.
        /// </summary>
        public static void SetLocalPathEndSymbol(ref string sLocalPath)
        {
            try
            {
                if (sLocalPath != null && sLocalPath.Length > 0 && sLocalPath.LastIndexOf('\\') < sLocalPath.Length - 1)
                {
                    sLocalPath = sLocalPath + "\\";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }

        /// <summary>
        /// The record folder, cached in VMSPathHelper._sRecordPath under Record.Path.
        /// </summary>
        public static string _RecordPath
        {
            get
            {
                try
                {
                    string sWorkDic = ConfigHelper.GetShortcutConfig(_sRecordPathKey);
                    LocalConfigHelper.SetLocalPathEndSymbol(ref sWorkDic);
                    // Unlike the snapshot getter, only a null entry keeps the cache. An empty
                    // stored string differs from a non-empty cache and replaces it. The Equals
                    // test skips reassigning an identical path.
                    if (sWorkDic != null && !VMSPathHelper._sRecordPath.Equals(sWorkDic))
                    {
                        VMSPathHelper._sRecordPath = sWorkDic;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSPathHelper._sRecordPath;
            }
            set
            {
                try
                {
                    string sWorkDic = value;
                    LocalConfigHelper.SetLocalPathEndSymbol(ref sWorkDic);
                    // The setter ignores null or empty input; otherwise it updates the cache and
                    // then the store.
                    if (value != null && value.Length > 0)
                    {
                        VMSPathHelper._sRecordPath = value;
                        ConfigHelper.UpdateShortcutConfig(_sRecordPathKey, value);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Stored as the enum's integer under LiveStyle.StreamType. A C# enum cast does not check
        /// that the number is a defined VMSVideoStreamType member, so any integer round-trips.
        /// </summary>
        public static VMSVideoStreamType _PreviewStreamType
        {
            get
            {
                try
                {
                    string sStreamType = ConfigHelper.GetShortcutConfig(_sPreviewStreamKey);
                    if (sStreamType != null && sStreamType.Length > 0)
                    {
                        GlobalDefines._nVMSVideoSavedStreamType = (VMSVideoStreamType)Convert.ToInt32(sStreamType);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._nVMSVideoSavedStreamType;
            }
            set
            {
                try
                {
                    GlobalDefines._nVMSVideoSavedStreamType = value;
                    ConfigHelper.UpdateShortcutConfig(_sPreviewStreamKey, ((int)value).ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// A boolean under HighCPU.Path. True is passed as the missing-entry default, so a first
        /// run with no entry reads true. The result overwrites GlobalDefines._bIsHighCPUReminder on
        /// each successful read.
        /// </summary>
        public static bool _IsHighCPUReminder
        {
            get
            {
                try
                {
                    GlobalDefines._bIsHighCPUReminder=ConfigHelper.GetBooleanShortcutConfig(_sHighCPUReminderKey, true);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsHighCPUReminder;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsHighCPUReminder = value;
                    ConfigHelper.UpdateShortcutConfig(_sHighCPUReminderKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Reloads HW.Path into both GlobalDefines._bIsHardwareDecode and the _IsHardwareDecode
        /// property. The parameter is inverted to give the default for a missing entry: true, the
        /// default argument, yields false, and false yields true. Because the chained assignment
        /// passes through the property setter, each refresh writes the resolved value back, so a
        /// missing entry is created on the first call.
        /// </summary>
        public static void RefreshHardwareDecodeAbility(bool bIsDefaultUseSoftwareDecodeAtFactoryToolMode=true)
        {
            try
            {
                _IsHardwareDecode = GlobalDefines._bIsHardwareDecode =ConfigHelper.GetBooleanShortcutConfig(_sHardwareDecodeKey, !bIsDefaultUseSoftwareDecodeAtFactoryToolMode);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }

        /// <summary>
        /// Every read calls RefreshHardwareDecodeAbility(false), so a missing entry becomes true
        /// and is written by the read itself. A caller that needs the false default must call
        /// RefreshHardwareDecodeAbility with true before any read of this property.
        /// </summary>
        public static bool _IsHardwareDecode
        {
            get
            {
                try
                {
                    RefreshHardwareDecodeAbility(false);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsHardwareDecode;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsHardwareDecode = value;
                    ConfigHelper.UpdateShortcutConfig(_sHardwareDecodeKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// An integer under SW.Path, cached in GlobalDefines._nSoftwareType. A missing, empty or
        /// non-numeric entry leaves the cache unchanged.
        /// </summary>
        public static int _SoftwareType
        {
            get
            {
                try
                {
                    string sIsSoftwareDecode = ConfigHelper.GetShortcutConfig(_sSoftwareDecodeKey);
                    if (sIsSoftwareDecode != null && sIsSoftwareDecode.Length > 0)
                    {
                        GlobalDefines._nSoftwareType =Convert.ToInt32(sIsSoftwareDecode);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._nSoftwareType;
            }
            set
            {
                try
                {
                    GlobalDefines._nSoftwareType = value;
                    ConfigHelper.UpdateShortcutConfig(_sSoftwareDecodeKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// A boolean under Record.UnifiedSetting. It uses the GetBooleanShortcutConfig overload
        /// without a default, and its result always replaces the cache. RefreshRecordLocalRules
        /// reads it to choose global settings over per-device abilities.
        /// </summary>
        public static bool _IsUnifiedRecord
        {
            get
            {
                try
                {
                    GlobalDefines._bIsUnifiedRecord=ConfigHelper.GetBooleanShortcutConfig(_sUnifiedRecordKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsUnifiedRecord;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsUnifiedRecord = value;
                    ConfigHelper.UpdateShortcutConfig(_sUnifiedRecordKey, value?"true":"false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static bool _IsAutoStartupAtBoot
        {
            get
            {
                try
                {
                    // A present entry is parsed with StringHelper.IsValueTrue. A missing or empty
                    // entry makes the getter apply the cached default through
                    // SystemHelper.SystemAutoRun and then persist it, so the first read both sets
                    // the system autorun state and creates the key. SystemAutoRun's result is not
                    // checked on this path.
                    string sIsAutoStart = ConfigHelper.GetShortcutConfig(_sAutoStartupKey);
                    if (sIsAutoStart != null && sIsAutoStart.Length > 0)
                    {
                        VMSViewDefines._bIsAutoStartup = StringHelper.IsValueTrue(sIsAutoStart);
                    }
                    else
                    {
                        SystemHelper.SystemAutoRun(VMSViewDefines._bIsAutoStartup);
                        ConfigHelper.UpdateShortcutConfig(_sAutoStartupKey, VMSViewDefines._bIsAutoStartup?"true":"false");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._bIsAutoStartup;
            }
            set
            {
                try
                {
                    // If SystemAutoRun reports failure, both the cache and the store receive
                    // false. A failed enable therefore ends as false, and a failed disable also
                    // stores false, matching the request.
                    if (!SystemHelper.SystemAutoRun(value))
                    {
                        value = false;
                    }
                    VMSViewDefines._bIsAutoStartup = value;
                    ConfigHelper.UpdateShortcutConfig(_sAutoStartupKey, value ?"true":"false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        public static bool _IsStartServerAtBoot
        {
            get
            {
                try
                { 
                    // A present entry is parsed. When the entry is missing and the cached default
                    // is true, the getter installs and starts the service through VMSServerHelper
                    // and writes true only if that succeeds. On failure the entry stays missing,
                    // so the next read tries again. A false default writes nothing.
                    string sIsAutoStartServer = ConfigHelper.GetShortcutConfig(_sAutoStartSrvKey);
                    if (sIsAutoStartServer != null && sIsAutoStartServer.Length > 0)
                    {
                        VMSViewDefines._bIsAutoStartServer = StringHelper.IsValueTrue(sIsAutoStartServer);
                    }
                    else if (VMSViewDefines._bIsAutoStartServer && VMSServerHelper.InstallNStartSrv())
                    {
                        ConfigHelper.UpdateShortcutConfig(_sAutoStartSrvKey, VMSViewDefines._bIsAutoStartServer ? "true" : "false"); 
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._bIsAutoStartServer;
            }
            set
            {
                try
                {
                    bool bOprSucc = false;
                    // Enabling counts as success only if InstallNStartSrv returns true. Disabling
                    // calls StopNUninstallSrv and is treated as successful without checking a
                    // result.
                    if(value)
                    {
                        bOprSucc = VMSServerHelper.InstallNStartSrv();
                    }
                    else
                    {
                        bOprSucc = true;
                        VMSServerHelper.StopNUninstallSrv();
                    }
                    // The cache always takes the requested value, but the store is written only on
                    // success. After a failed enable the cache holds true while the store keeps
                    // its previous entry until the next get reloads it.
                    VMSViewDefines._bIsAutoStartServer = value;
                    if (bOprSucc)
                    {
                        ConfigHelper.UpdateShortcutConfig(_sAutoStartSrvKey, value ? "true" : "false");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// IVYPublishDefines._bIsUseOtherLiveStyle under LiveStyle.Other.Enable; when the entry is
        /// missing, the getter seeds it from the cache. _LiveVideoListStyle reads the cached field
        /// directly rather than this property, so that check sees the stored value only after this
        /// getter or setter has run.
        /// </summary>
        public static bool _IsUseOtherLiveStyle
        {
            get
            {
                try
                {
                    string sIsAutoStart = ConfigHelper.GetShortcutConfig(_sOtherLiveStyleKey);
                    if (sIsAutoStart != null && sIsAutoStart.Length > 0)
                    {
                        IVYPublishDefines._bIsUseOtherLiveStyle = StringHelper.IsValueTrue(sIsAutoStart);
                    }
                    else
                    {
                        ConfigHelper.UpdateShortcutConfig(_sOtherLiveStyleKey, IVYPublishDefines._bIsUseOtherLiveStyle ? "true" : "false");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return IVYPublishDefines._bIsUseOtherLiveStyle;
            }
            set
            {
                try
                {
                    IVYPublishDefines._bIsUseOtherLiveStyle = value;
                    ConfigHelper.UpdateShortcutConfig(_sOtherLiveStyleKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static string _SavedLanguage
        {
            get
            {
                try
                {
                    string sLanguage = ConfigHelper.GetShortcutConfig(_sSavedLanguageKey);
                    // Falls back to CultureInfo.CurrentCulture.Name, such as "en-US", when the
                    // entry is missing or empty. Unlike most getters here, the fallback replaces
                    // the cache, and it is not written to the store.
                    VMSViewDefines._sSavedLanguage = (sLanguage != null && sLanguage.Length > 0) ?sLanguage:System.Globalization.CultureInfo.CurrentCulture.Name;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._sSavedLanguage;
            }
            set
            {
                try
                {
                    // The value is stored as given. An empty value makes the next get fall back to
                    // the current culture again.
                    VMSViewDefines._sSavedLanguage = value;
                    ConfigHelper.UpdateShortcutConfig(_sSavedLanguageKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static string _ExceptionTime
        {
            get
            {
                try
                {
                    string sTime = ConfigHelper.GetShortcutConfig(_sExceptionTimeKey);
                    // When the entry is missing, the getter caches, without storing, the current
                    // local date formatted with "yyyyMMdd" as an eight-digit string. A day with no
                    // stored value therefore reports that day's date.
                    VMSViewDefines._sExceptionTime = (sTime != null && sTime.Length > 0)?sTime:DateTime.Now.ToString("yyyyMMdd");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._sExceptionTime;
            }
            set
            {
                try
                {
                    VMSViewDefines._sExceptionTime = value;
                    ConfigHelper.UpdateShortcutConfig(_sExceptionTimeKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// An integer under ExceptionTrigger.Path, cached in
        /// VMSViewDefines._nNewDayOccouredExceptionNum. A missing or non-numeric entry leaves the
        /// cache as it was.
        /// </summary>
        public static int _HasTriggerException
        {
            get
            {
                try
                {
                    string sNoException = ConfigHelper.GetShortcutConfig(_sHasNoExceptionKey);
                    if (sNoException != null && sNoException.Length > 0)
                    {
                        VMSViewDefines._nNewDayOccouredExceptionNum = Convert.ToInt32(sNoException);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._nNewDayOccouredExceptionNum;
            }
            set
            {
                try
                {
                    VMSViewDefines._nNewDayOccouredExceptionNum = value;
                    ConfigHelper.UpdateShortcutConfig(_sHasNoExceptionKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static Boolean _UseTestCloud
        {
            get
            {
                try
                {
                    string sUsetestCloud = ConfigHelper.GetShortcutConfig(_sUseTestCloudKey);
                    // A missing or empty entry resolves to false and overwrites the cache, so a
                    // removed entry reads as false rather than as the previous cached value.
                    GlobalDefines._bIsTestUrl  = (sUsetestCloud != null && sUsetestCloud.Length > 0) ?StringHelper.IsValueTrue(sUsetestCloud):false;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsTestUrl;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsTestUrl = value;
                    ConfigHelper.UpdateShortcutConfig(_sUseTestCloudKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        

        /// <summary>
        /// A FactoryLoginType integer under PublishTestTool.Path, cached in
        /// GlobalDefines._nFactoryLoginType. The enum cast accepts any integer.
        /// </summary>
        public static CynoNia.Defines.FactoryLoginType _FactoryLoginType
        {
            get
            {
                try
                {
                    string sLoginMode = ConfigHelper.GetShortcutConfig(_sFactoryLoginKey);
                    if (sLoginMode != null && sLoginMode.Length > 0)
                    {
                        GlobalDefines._nFactoryLoginType = (CynoNia.Defines.FactoryLoginType)Convert.ToInt32(sLoginMode);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._nFactoryLoginType;
            }
            set
            {
                try
                {
                    GlobalDefines._nFactoryLoginType = value;
                    ConfigHelper.UpdateShortcutConfig(_sFactoryLoginKey, ((int)value).ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Read-only: this class has no setter for CloudSecurity.Path. The getter refreshes
        /// GlobalDefines._bIsUseSecurityUrl only when the entry exists.
        /// </summary>
        public static Boolean _UseSecurityCloud
        {
            get
            {
                try
                {
                    string sUseSecuirtyCloud = ConfigHelper.GetShortcutConfig(_sUseSeucrityCloudKey);
                    if (sUseSecuirtyCloud != null && sUseSecuirtyCloud.Length > 0)
                    {
                        GlobalDefines._bIsUseSecurityUrl = StringHelper.IsValueTrue(sUseSecuirtyCloud);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsUseSecurityUrl;
            }
        }

        /// <summary>
        /// The Data.Disable flag, cached in VMSViewDefines._bIsErrorDatabase. A missing entry is
        /// created from the cached value, so the key exists after the first read.
        /// </summary>
        public static bool _IsBadDatabase
        {
            get
            {
                try
                {
                    string sBadDatabase = ConfigHelper.GetShortcutConfig(_sIsBadDatabaseKey);
                    if (sBadDatabase != null && sBadDatabase.Length > 0)
                    {
                        VMSViewDefines._bIsErrorDatabase = StringHelper.IsValueTrue(sBadDatabase);
                    }
                    else
                    {
                        ConfigHelper.UpdateShortcutConfig(_sIsBadDatabaseKey, VMSViewDefines._bIsErrorDatabase?"true":"false");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._bIsErrorDatabase;
            }
            set
            {
                try
                {
                    VMSViewDefines._bIsErrorDatabase = value;
                    ConfigHelper.UpdateShortcutConfig(_sIsBadDatabaseKey, value ? "true": "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The cloud store's own bad-database flag, kept like _IsBadDatabase under its own key, so
        /// each store is rebuilt only for its own damage.
        /// </summary>
        public static bool _IsBadCloudDatabase
        {
            get
            {
                try
                {
                    string sBadDatabase = ConfigHelper.GetShortcutConfig(_sIsBadCloudDatabaseKey);
                    if (sBadDatabase != null && sBadDatabase.Length > 0)
                    {
                        _bIsErrorCloudDatabase = StringHelper.IsValueTrue(sBadDatabase);
                    }
                    else
                    {
                        ConfigHelper.UpdateShortcutConfig(_sIsBadCloudDatabaseKey, _bIsErrorCloudDatabase ? "true" : "false");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return _bIsErrorCloudDatabase;
            }
            set
            {
                try
                {
                    _bIsErrorCloudDatabase = value;
                    ConfigHelper.UpdateShortcutConfig(_sIsBadCloudDatabaseKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static string _VMSVersion
        {
            get
            {
                try
                {
                    // Reads the Data.Version string; a missing or empty entry keeps the cached
                    // version.
                    string sVersion = ConfigHelper.GetShortcutConfig (_sVMSVersionKey);
                    if (sVersion != null && sVersion.Length > 0)
                    {
                        VMSViewDefines._sVMSVersion =sVersion;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._sVMSVersion;
            }
            set
            {
                try
                {
                    // A version that differs from the cached one resets _RememberVMSQuitMode to 0,
                    // which writes QuitAction.Remember, before the new version is stored. The
                    // comparison uses the cache, so read _VMSVersion first to compare against the
                    // stored text. Setting the same version twice resets nothing.
                    if (VMSViewDefines._sVMSVersion != value)
                    {
                        _RememberVMSQuitMode = 0;
                    }
                    VMSViewDefines._sVMSVersion = value;
                    ConfigHelper.UpdateShortcutConfig(_sVMSVersionKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static VMSLoginMode _VMSAutoLoginMode
        {
            get
            {
                try
                {
                    // Loads Data.Path as a VMSLoginMode. LocalLogin is then forced whenever
                    // IVYPublishDefines._bIsShowCloudUI is false, overriding both the stored and
                    // the cached value.
                    string sAutoLoginMode = ConfigHelper.GetShortcutConfig(_sVMSLoginModeKey);
                    if (sAutoLoginMode != null && sAutoLoginMode.Length > 0)
                    {
                        VMSViewDefines._nVMSLoginMode = (VMSLoginMode)Convert.ToInt32(sAutoLoginMode);
                    }

                    if (!IVYPublishDefines._bIsShowCloudUI)
                    {
                        VMSViewDefines._nVMSLoginMode = VMSLoginMode.LocalLogin;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._nVMSLoginMode;
            }
            set
            {
                try
                {
                    // The cache gets LocalLogin while the cloud UI is hidden, but the store
                    // receives the requested value. The getter reapplies the override on every
                    // read, so a stored cloud mode comes back only once the cloud UI is shown.
                    VMSViewDefines._nVMSLoginMode = IVYPublishDefines._bIsShowCloudUI?value:VMSLoginMode.LocalLogin;
                    ConfigHelper.UpdateShortcutConfig(_sVMSLoginModeKey, ((int)value).ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Uses the same cloud UI override as _VMSAutoLoginMode, under Data.LastPath. Presence is
        /// tested with StringHelper.IsEmptyOrSpace rather than the null-and-length check used
        /// elsewhere.
        /// </summary>
        public static VMSLoginMode _VMSLastLoginMode
        {
            get
            {
                try
                {
                    string sLoginMode = ConfigHelper.GetShortcutConfig(_sVMSLastLoginModeKey);
                    if (!StringHelper.IsEmptyOrSpace(sLoginMode))
                    {
                        VMSViewDefines._nVMSLastLoginMode = (VMSLoginMode)Convert.ToInt32(sLoginMode);
                    }
                    if (!IVYPublishDefines._bIsShowCloudUI)
                    {
                        VMSViewDefines._nVMSLastLoginMode = VMSLoginMode.LocalLogin;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._nVMSLastLoginMode;
            }
            set
            {
                try
                {
                    VMSViewDefines._nVMSLastLoginMode = IVYPublishDefines._bIsShowCloudUI? value: VMSLoginMode.LocalLogin;
                    ConfigHelper.UpdateShortcutConfig(_sVMSLastLoginModeKey, ((int)value).ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// A VMSCloseMode integer under QuitAction.Path. Whether that choice is remembered is the
        /// separate _RememberVMSQuitMode entry.
        /// </summary>
        public static VMSCloseMode _VMSQuitMode
        {
            get
            {
                try
                {
                    string sCloseMode = ConfigHelper.GetShortcutConfig(_sQuitVMSKey);
                    if (sCloseMode != null && sCloseMode.Length > 0)
                    {
                        VMSViewDefines._nVMSCloseMode = (VMSCloseMode)Convert.ToInt32(sCloseMode);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._nVMSCloseMode;
            }
            set
            {
                try
                {
                    VMSViewDefines._nVMSCloseMode = value;
                    ConfigHelper.UpdateShortcutConfig(_sQuitVMSKey, ((int)value).ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// An integer under AIAlert.Start. No range check is made here, and a non-numeric entry
        /// keeps the cached value.
        /// </summary>
        public static int _AIFaceFullAlertStartHour
        {
            get
            {
                try
                {
                    string sStartHour = ConfigHelper.GetShortcutConfig(_sAIFaceFullAlertStartHourKey);
                    if (sStartHour != null && sStartHour.Length > 0)
                    {
                        VMSViewDefines._nAIFaceFullAlertStartHour = Convert.ToInt32(sStartHour);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._nAIFaceFullAlertStartHour;
            }
            set
            {
                try
                {
                    VMSViewDefines._nAIFaceFullAlertStartHour = value;
                    ConfigHelper.UpdateShortcutConfig(_sAIFaceFullAlertStartHourKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// AIAlert.End, handled like the start hour. Nothing in this class compares the two values.
        /// </summary>
        public static int _AIFaceFullAlertEndHour
        {
            get
            {
                try
                {
                    string sEndHour = ConfigHelper.GetShortcutConfig(_sAIFaceFullAlertEndHourKey);
                    if (sEndHour != null && sEndHour.Length > 0)
                    {
                        VMSViewDefines._nAIFaceFullAlertEndHour = Convert.ToInt32(sEndHour);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._nAIFaceFullAlertEndHour;
            }
            set
            {
                try
                {
                    VMSViewDefines._nAIFaceFullAlertEndHour = value;
                    ConfigHelper.UpdateShortcutConfig(_sAIFaceFullAlertEndHourKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// An integer under QuitAction.Remember, cached in VMSViewDefines._nIsRememberQuitVMSMode.
        /// The _VMSVersion setter writes 0 here whenever the version changes.
        /// </summary>
        public static int _RememberVMSQuitMode
        {
            get
            {
                try
                {
                    string sCloseMode = ConfigHelper.GetShortcutConfig(_sRememberQuitVMSKey);
                    if (sCloseMode != null && sCloseMode.Length > 0)
                    {
                        VMSViewDefines._nIsRememberQuitVMSMode = Convert.ToInt32(sCloseMode);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._nIsRememberQuitVMSMode;
            }
            set
            {
                try
                {
                    VMSViewDefines._nIsRememberQuitVMSMode= value;
                    ConfigHelper.UpdateShortcutConfig(_sRememberQuitVMSKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Record.Alarm is cached in GlobalDefines._bIsManualRecord. The _IsEnableLocalRecord
        /// setter checks that same field before clearing this property.
        /// </summary>
        public static Boolean _IsAlarmRecord
        {
            get
            {
                try
                {
                    GlobalDefines._bIsManualRecord = ConfigHelper.GetBooleanShortcutConfig(_sAlarmRecordKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsManualRecord;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsManualRecord = value;
                    ConfigHelper.UpdateShortcutConfig(_sAlarmRecordKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Tool.StreamType, with false as the default for a missing entry.
        /// </summary>
        public static Boolean _IsFactoryToolMainStreamType
        {
            get
            {
                try
                {
                    GlobalDefines._bIsFactoryToolMainStreamType = ConfigHelper.GetBooleanShortcutConfig(_sFactoryToolStreamTypeKey, false);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsFactoryToolMainStreamType;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsFactoryToolMainStreamType = value;
                    ConfigHelper.UpdateShortcutConfig(_sFactoryToolStreamTypeKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Record.Alarm.SnapShot, cached in GlobalDefines._bIsAlarmCapture. Turning local recording
        /// off does not clear this entry, but RefreshRecordLocalRules clears the device's capture
        /// flag while local recording is off.
        /// </summary>
        public static Boolean _IsAlarmCapture
        {
            get
            {
                try
                {
                    GlobalDefines._bIsAlarmCapture = ConfigHelper.GetBooleanShortcutConfig(_sAlarmCaptureKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsAlarmCapture;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsAlarmCapture = value;
                    ConfigHelper.UpdateShortcutConfig(_sAlarmCaptureKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static long[] _RecordSchedules
        {
            get
            {
                try
                {
                    // Parses Record.Schedule with
                    // IVYCommonFunction.TranslateRecordSchedulesToArray into
                    // GlobalDefines._szRecordScheduleTime. The getter returns that field's array
                    // object, so element changes by a caller also change the cache.
                    string sValue = ConfigHelper.GetShortcutConfig(_sRecordScheduleKey);
                    if (sValue != null && sValue.Length > 0)
                    {
                        GlobalDefines._szRecordScheduleTime = IVYCommonFunction.TranslateRecordSchedulesToArray(sValue);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._szRecordScheduleTime;
            }
            // The schedule setter only writes the store. The cached array in GlobalDefines is
            // refreshed on the next get.
            set
            {
                try
                {
                    // A null or empty array, or one that translates to an empty string, leaves the
                    // store untouched, so this setter never writes an empty schedule.
                    if (value != null && value.Length > 0)
                    {
                        string sValue = StringHelper.TranslateRecordSchedulesToStr(value);
                        if (sValue != null && sValue.Length > 0)
                        {
                            ConfigHelper.UpdateShortcutConfig(_sRecordScheduleKey, sValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// 获取或设置预览样式
        /// </summary>
        public static VideoListStyle _LiveVideoListStyle
        {
            get
            {
                try
                {
                    // While IVYPublishDefines._bIsUseOtherLiveStyle is false, a stored _L_10Style,
                    // _L_12Style or _M_13Style is cached and returned as _2x2Style. The store
                    // keeps the original number, so enabling the flag restores it on the next
                    // read.
                    string sLiveStyle = ConfigHelper.GetShortcutConfig(_sLiveStylePathKey);
                    if (sLiveStyle != null && sLiveStyle.Length > 0)
                    {
                        VideoListStyle savedLiveStyle = (VideoListStyle)Convert.ToInt32(sLiveStyle);
                        if (!IVYPublishDefines._bIsUseOtherLiveStyle
                            &&(savedLiveStyle==VideoListStyle._L_10Style
                            || savedLiveStyle ==VideoListStyle._L_12Style
                            || savedLiveStyle ==VideoListStyle._M_13Style))
                        {
                            savedLiveStyle = VideoListStyle._2x2Style;
                        }
                        IVYPublishDefines._nLiveVideoListStyle = savedLiveStyle;
                    }
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return IVYPublishDefines._nLiveVideoListStyle;
            }
            set
            {
                try
                {
                    // Negative enum values are ignored. Any non-negative value is stored,
                    // including the three styles the getter may remap.
                    if ((int)value >= 0)
                    { 
                        IVYPublishDefines._nLiveVideoListStyle = value;
                        ConfigHelper.UpdateShortcutConfig(_sLiveStylePathKey, ((int)value).ToString());
                    }
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static PlayerWndStyle _PlayerWndStyle
        {
            get
            {
                try
                {
                    // PlayerWndStyle.Path as an integer cast to PlayerWndStyle, with no remapping.
                    // A missing entry keeps the cache.
                    string sPlayerWndStyle = ConfigHelper.GetShortcutConfig(_sPlayerWndStylePathKey);
                    if (sPlayerWndStyle != null && sPlayerWndStyle.Length > 0)
                    { 
                        IVYPublishDefines._nPlayerWndStyle = (PlayerWndStyle)Convert.ToInt32(sPlayerWndStyle);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return IVYPublishDefines._nPlayerWndStyle;
            }
            set
            {
                try
                {
                    // Negative values are ignored, as in _LiveVideoListStyle.
                    if ((int)value >= 0)
                    {
                        IVYPublishDefines._nPlayerWndStyle = value;
                        ConfigHelper.UpdateShortcutConfig(_sPlayerWndStylePathKey, ((int)value).ToString());
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Record.Schedule.Enable, cached in GlobalDefines._bIsEnableScheduleRecord. The
        /// _IsEnableLocalRecord setter clears it through this property when local recording is
        /// turned off.
        /// </summary>
        public static Boolean _IsEnableScheduleRecord
        {
            get
            {
                try
                { 
                    GlobalDefines._bIsEnableScheduleRecord = ConfigHelper.GetBooleanShortcutConfig(_sEnableScheduleKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsEnableScheduleRecord;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsEnableScheduleRecord = value;
                    ConfigHelper.UpdateShortcutConfig(_sEnableScheduleKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// AlarmSound.Enable, cached in GlobalDefines._bIsEnableAlarmSound.
        /// </summary>
        public static Boolean _IsEnableCloudAlarmSound
        {
            get
            {
                try
                {
                    GlobalDefines._bIsEnableAlarmSound = ConfigHelper.GetBooleanShortcutConfig(_sAlarmSoundKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsEnableAlarmSound;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsEnableAlarmSound = value;
                    ConfigHelper.UpdateShortcutConfig(_sAlarmSoundKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The master switch under Record.Enable. RefreshRecordLocalRules returns early, with all
        /// device recording flags cleared, while it reads false.
        /// </summary>
        public static Boolean _IsEnableLocalRecord
        {
            get
            {
                try
                {
                    GlobalDefines._bIsEnableLocalRecord = ConfigHelper.GetBooleanShortcutConfig(_sRecordEnableKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsEnableLocalRecord;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsEnableLocalRecord = value;
                    // Turning local recording off cascades: schedule recording and alarm recording
                    // are cleared through their own setters, which write their keys, when the
                    // cached flags show them on. The checks use the cache, so a flag that is true
                    // in the store but not yet loaded is not cleared. Turning local recording on
                    // re-enables neither.
                    if (!value)
                    {
                        if (GlobalDefines._bIsEnableScheduleRecord)
                        {
                            _IsEnableScheduleRecord = false;
                        }
                        if(GlobalDefines._bIsManualRecord)
                        {
                            _IsAlarmRecord = false;
                        }
                    }
                    // Record.Enable is written last, after any dependent keys have been cleared.
                    ConfigHelper.UpdateShortcutConfig(_sRecordEnableKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        

        /// <summary>
        /// AccountToLogin.Enable, cached in GlobalDefines._bIsUseAccountToLoginVMS.
        /// </summary>
        public static Boolean _IsUseAccountToAccessVMS
        {
            get
            {
                try
                {
                    GlobalDefines._bIsUseAccountToLoginVMS = ConfigHelper.GetBooleanShortcutConfig(_sUseAccountToLoginKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return GlobalDefines._bIsUseAccountToLoginVMS;
            }
            set
            {
                try
                {
                    GlobalDefines._bIsUseAccountToLoginVMS = value;
                    ConfigHelper.UpdateShortcutConfig(_sUseAccountToLoginKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        /// <summary>
        /// AccountToLogin.CloudUserName. An empty entry keeps the last cached name, while the
        /// setter writes whatever it is given.
        /// </summary>
        public static string _LatestCloudLoginedAccount
        {
            get
            {
                try
                {
                    string sName = ConfigHelper.GetShortcutConfig(_sLatestCloudLoginUserKey);
                    if (sName != null && sName.Length > 0)
                    {
                        VMSViewDefines._sLatestCloudLoginedAccount = sName;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._sLatestCloudLoginedAccount;
            }
            set
            {
                try
                {
                    VMSViewDefines._sLatestCloudLoginedAccount = value;
                    ConfigHelper.UpdateShortcutConfig(_sLatestCloudLoginUserKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }


        /// <summary>
        /// P2PSrv.Path. A missing or empty entry returns the cached server string in
        /// VMSViewDefines._sP2PDispatchSrv.
        /// </summary>
        public static string _P2PDispatchSrv
        {
            get
            {
                try
                {
                    string sP2PSrv = ConfigHelper.GetShortcutConfig(_sP2PDispatchSrvPathKey);
                    if (sP2PSrv != null && sP2PSrv.Length > 0)
                    {
                        VMSViewDefines._sP2PDispatchSrv = sP2PSrv;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._sP2PDispatchSrv;
            }
            set
            {
                try
                {
                    VMSViewDefines._sP2PDispatchSrv = value;
                    ConfigHelper.UpdateShortcutConfig(_sP2PDispatchSrvPathKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// AccountToLogin.LocalUserName, with the same keep-on-empty rule as the cloud account.
        /// </summary>
        public static string _LatestLocalLoginedAccount
        {
            get
            {
                try
                {
                    string sName = ConfigHelper.GetShortcutConfig(_sLatestLocalLoginUserKey);
                    if (sName != null && sName.Length > 0)
                    {
                        VMSViewDefines._sLatestLocalLoginedAccount = sName;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._sLatestLocalLoginedAccount;
            }
            set
            {
                try
                {
                    VMSViewDefines._sLatestLocalLoginedAccount = value;
                    ConfigHelper.UpdateShortcutConfig(_sLatestLocalLoginUserKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// MainWnd.AlwaysCenter, cached in VMSViewDefines._bIsAlwaysCenterScreen.
        /// </summary>
        public static Boolean _IsMainWndAlwaysCenter
        {
            get
            {
                try
                {
                    VMSViewDefines._bIsAlwaysCenterScreen = ConfigHelper.GetBooleanShortcutConfig(_sMainWndAlwaysCenterKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return VMSViewDefines._bIsAlwaysCenterScreen;
            }
            set
            {
                try
                {
                    VMSViewDefines._bIsAlwaysCenterScreen = value;
                    ConfigHelper.UpdateShortcutConfig(_sMainWndAlwaysCenterKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// From here on, most accessors skip the cache. The getter returns the store's result
        /// directly, and the trailing false is reached only when an exception is caught.
        /// </summary>
        public static Boolean _IsFactoryAutoLogin
        {
            get
            {
                try
                { 
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishAutoLoginKey);                 
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return false;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishAutoLoginKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Publish.AutoRemeber, read straight from the store using the overload without a default.
        /// </summary>
        public static Boolean _IsFactoryRemeberLogin
        {
            get
            {
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishRemeberLoginKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return false;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishRemeberLoginKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }


        /// <summary>
        /// A missing entry reads as 0. An empty or non-numeric entry makes Convert.ToInt32 throw;
        /// the exception is logged and 0 is returned.
        /// </summary>
        public static int _MainWndLeftPosition
        {
            get
            {
                int nPosition = 0;
                try
                {
                    string sValue = ConfigHelper.GetShortcutConfig(_sMainWndLeftPositionKey);
                    if(sValue == null)
                    {
                        sValue = "0";
                    }
                    nPosition = Convert.ToInt32(sValue);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nPosition;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sMainWndLeftPositionKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// MainWnd.TopPos, with the same missing-is-0 handling as the left position.
        /// </summary>
        public static int _MainWndTopPosition
        {
            get
            {
                int nPosition = 0;
                try
                {
                    string sValue = ConfigHelper.GetShortcutConfig(_sMainWndTopPositionKey);
                    if(sValue == null)
                    {
                        sValue = "0";
                    }
                    nPosition = Convert.ToInt32(sValue);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nPosition;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sMainWndTopPositionKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// A missing entry maps to -1, which separates no saved width from a real one. An
        /// unparsable entry still returns 0, because nSize starts at 0 and the assignment never
        /// runs.
        /// </summary>
        public static int _MainWndWidth
        {
            get
            {
                int nSize = 0;
                try
                {
                    string sValue = ConfigHelper.GetShortcutConfig(_sMainWndWidthKey);
                    if(sValue == null)
                    {
                        sValue = "-1";
                    }
                    nSize = Convert.ToInt32(sValue);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nSize;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sMainWndWidthKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// MainWnd.Height, with the same -1 for missing and 0 for unparsable as the width.
        /// </summary>
        public static int _MainWndHeight
        {
            get
            {
                int nSize = 0;
                try
                {
                    string sValue = ConfigHelper.GetShortcutConfig(_sMainWndHeightKey);
                    if(sValue == null)
                    {
                        sValue = "-1";
                    }
                    nSize = Convert.ToInt32(sValue);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nSize;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sMainWndHeightKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static string _FactoryToolCloudAuth 
        {
            get
            {
                string sAccount = string.Empty;
                try
                {
                    // Cloud.Security holds text made by the setter: AESHelper.Encrypt, then
                    // StringHelper.ToBase64String. The getter reverses the steps in the opposite
                    // order, decoding Base64 first and then decrypting. An empty entry returns ""
                    // without decoding.
                    sAccount = ConfigHelper.GetShortcutConfig(_sCloudSavedPwd);
                    if (StringHelper.IsEmpty(sAccount))
                    {
                        sAccount = "";
                        return sAccount;
                    }
                    sAccount = StringHelper.FromBase64StringEx(sAccount);
                    sAccount = AESHelper.Decrypt(sAccount);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sAccount;
            }
            set
            {
                try
                {
                    string sAccount = "";
                    // Null or empty input writes an empty string, which the getter treats as no
                    // saved value.
                    if (value != null && value.Length > 0)
                    {
                        sAccount = AESHelper.Encrypt(value);
                        sAccount = StringHelper.ToBase64String(sAccount);
                    }
                    ConfigHelper.UpdateShortcutConfig(_sCloudSavedPwd, sAccount);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Local.Security is stored and returned as plain text, unlike the encrypted entries. Null
        /// from the store becomes "".
        /// </summary>
        public static string _DevDefaultPassword
        {
            get
            {
                string sAccount = string.Empty;
                try
                {
                    sAccount = ConfigHelper.GetShortcutConfig(_sLocalSavedDevPwd);
                    if (sAccount == null)
                    {
                        sAccount = "";
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sAccount;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sLocalSavedDevPwd, value);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Converts the text with Encoding.Default, encrypts it with AESHelper.EncryptAsCloudRule
        /// using a fixed literal, and Base64 encodes the bytes. It returns false when the result is
        /// null or empty or any step throws. The catch does not log, so callers see only the false
        /// return. Encoding.Default differs between .NET Framework and .NET Core, and
        /// GenDecryptedLocalPwd must use the same one to recover the text.
        /// </summary>
        private static bool GenEncryptedLocalPwd(string sOriginalPwd, out string sPwdEncrypted)
        {
            bool bIsGenOK = false;
            sPwdEncrypted = string.Empty;
            try
            {
                byte[] pwdSrcData = Encoding.Default.GetBytes(sOriginalPwd);
                byte[] encryPwd = null;
                // The same literal is passed to DecryptAsCloudRule in GenDecryptedLocalPwd.
                // Changing it in only one place would leave previously stored values unreadable.
                encryPwd = AESHelper.EncryptAsCloudRule(ref pwdSrcData, "0123Zabcdefg8899");
                if (encryPwd != null && encryPwd.Length > 0)
                {
                    sPwdEncrypted = Convert.ToBase64String(encryPwd);
                    bIsGenOK = true;
                }
            }
            catch(Exception )
            {

            }
            return bIsGenOK;
        }

        /// <summary>
        /// Reverses GenEncryptedLocalPwd: Base64 decode, then DecryptAsCloudRule, then
        /// Encoding.Default. The return value is DecryptAsCloudRule's own result, while
        /// sOriginalPwd is "" whenever no bytes come back. Invalid Base64 throws FormatException,
        /// which is swallowed, leaving false and "".
        /// </summary>
        private static bool GenDecryptedLocalPwd(string sPwdEncrypted,out string sOriginalPwd)
        {
            bool bIsGenOK = false;
            sOriginalPwd = string.Empty;
            try
            {
                byte[] pwdSrcData = System.Convert.FromBase64String(sPwdEncrypted);
                byte[] decodePwd=null;
                bIsGenOK=AESHelper.DecryptAsCloudRule(ref pwdSrcData, "0123Zabcdefg8899",out decodePwd);
                sOriginalPwd = (decodePwd != null && decodePwd.Length > 0) ? Encoding.Default.GetString(decodePwd) : "";
            }
            catch (Exception )
            {
            }
            return bIsGenOK;
        }

        public static string _LDSSavedDevPwd
        {
            get
            {
                string sAccount = string.Empty;
                string sDevPwdOriginal = string.Empty;
                try
                {
                    // LDS.Security uses the cloud-rule format. A missing entry seeds a fixed
                    // default password, which is encrypted and written. The plain default is
                    // returned even if encryption fails and nothing is written. A present entry is
                    // decrypted, and a failed decryption returns "" without logging.
                    sAccount = ConfigHelper.GetShortcutConfig(_sLDSSavedDevPwdKey);
                    if (StringHelper.IsEmpty(sAccount))
                    {
                        sDevPwdOriginal = "123456789";
                        if (LocalConfigHelper.GenEncryptedLocalPwd(sDevPwdOriginal, out sAccount))
                        {
                            ConfigHelper.UpdateShortcutConfig(_sLDSSavedDevPwdKey, sAccount);
                        }
                    }
                    else
                    {
                        LocalConfigHelper.GenDecryptedLocalPwd(sAccount, out sDevPwdOriginal);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sDevPwdOriginal;
            }
            set
            {
                try
                {
                    string sDevPwdOriginal = value;
                    // Empty input is encrypted as an empty string. If encryption reports failure,
                    // nothing is written and the previous entry stays.
                    if (StringHelper.IsEmpty(sDevPwdOriginal))
                    {
                        sDevPwdOriginal = "";
                    }
                    string sAccount = string.Empty;
                    if (LocalConfigHelper.GenEncryptedLocalPwd(sDevPwdOriginal, out sAccount))
                    {
                        ConfigHelper.UpdateShortcutConfig(_sLDSSavedDevPwdKey, sAccount);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Publish.IV001, read and written as raw text without encryption or caching.
        /// </summary>
        public static string _RememberedIV001
        {
            get
            {
                string sPwd = string.Empty;
                try
                {
                    sPwd=ConfigHelper.GetShortcutConfig(_sRememberedIV001Key);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sPwd;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sRememberedIV001Key,value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// LDS.Path. The getter returns the store's result unchanged, so a null the other getters
        /// guard against can reach the caller.
        /// </summary>
        public static string _LDSPath
        {
            get
            {
                string sPath = string.Empty;
                try
                {
                    sPath = ConfigHelper.GetShortcutConfig(_sLDSPathKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sPath;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sLDSPathKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        

        /// <summary>
        /// The RememberA.Path slot, with no backslash normalization, unlike the snapshot and record
        /// paths.
        /// </summary>
        public static string _RememberAPath
        {
            get
            {
                string sPath = string.Empty;
                try
                {
                    sPath = ConfigHelper.GetShortcutConfig(_sRememberPathAKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sPath;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sRememberPathAKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The RememberB.Path slot, handled the same way as slot A.
        /// </summary>
        public static string _RememberBPath
        {
            get
            {
                string sPath = string.Empty;
                try
                {
                    sPath = ConfigHelper.GetShortcutConfig(_sRememberPathBKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sPath;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sRememberPathBKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Publish.Tool. The local variable is returned only when an exception is caught, so it is
        /// the failure value, not a default for a missing entry.
        /// </summary>
        public static Boolean _IsPublishTool
        {
            get
            {
                Boolean bIsPublishTool = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishToolKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishTool;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishToolKey, value?"true":"false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        /// <summary>
        /// The Publish.RFixer flag, read from the store with false on failure.
        /// </summary>
        public static Boolean _IsPublishToolUseRFixPrivilege
        {
            get
            {
                Boolean bIsPublishToolRFixPrivilege = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishToolRFixerKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishToolRFixPrivilege;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishToolRFixerKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        
        /// <summary>
        /// The LDS.Enable flag, read straight from the store.
        /// </summary>
        public static Boolean _PublishLDSEnable
        {
            get
            {
                Boolean bIsPublishLDS = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishLDSFlagKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishLDS;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishLDSFlagKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.SN flag. The local bIsPublishLDS serves only as the false value on failure.
        /// </summary>
        public static Boolean _PublishSNEnable
        {
            get
            {
                Boolean bIsPublishLDS = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishSNKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishLDS;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishSNKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.BlueToothMac flag, read straight from the store.
        /// </summary>
        public static Boolean _PublishBlueToothMacEnable
        {
            get
            {
                Boolean bIsPublishLDS = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishBlueToothMacKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishLDS;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishBlueToothMacKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.DevConfig flag. The configuration name itself is _DevModalConfigName under
        /// Publish.DevConfigPath.
        /// </summary>
        public static Boolean _PublishDevConfigEnable
        {
            get
            {
                Boolean bIsPublishLDS = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishDevConfigKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishLDS;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishDevConfigKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.MacAuto flag, separate from the Publish.Mac flag of _IsPublishMac.
        /// </summary>
        public static Boolean _PublishUploadMacOnly
        {
            get
            {
                Boolean bIsPublishMac = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishUploadMacKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishMac;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishUploadMacKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Publish.Uid, with true as the default for a missing entry, so a new configuration reads
        /// true. A caught exception still returns false.
        /// </summary>
        public static Boolean _IsPublishUid
        {
            get
            {
                Boolean bIsPublishUid = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishUidFlagKey,true);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishUid;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishUidFlagKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
      

        /// <summary>
        /// The Publish.AutoRefreshPublishStatus flag, read through with no default argument.
        /// </summary>
        public static Boolean _AutoRefreshPublish
        {
            get
            {
                Boolean bIsAutoRefresh = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sAutoRefreshPublishStatusKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsAutoRefresh;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sAutoRefreshPublishStatusKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.AutoHidePublishedDevice flag, read through with no default argument.
        /// </summary>
        public static Boolean _AutoHidePublishOKDevice
        {
            get
            {
                Boolean bIsAutoHide = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sAutoHidePublishOKDeviceKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsAutoHide;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sAutoHidePublishOKDeviceKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        /// <summary>
        /// The Publish.Mac flag, read through with no default argument.
        /// </summary>
        public static Boolean _IsPublishMac
        {
            get
            {
                Boolean bIsPublishMac = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishMacFlagKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishMac;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishMacFlagKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.NorvenixMode flag, read through with no default argument.
        /// </summary>
        public static Boolean _IsNorvenixToolNNorvenixDevice
        {
            get
            {
                Boolean bIsPublishNorvenixMode = false;
                try
                {
                    return ConfigHelper.GetBooleanShortcutConfig(_sPublishNorvenixModeFlagKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsPublishNorvenixMode;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishNorvenixModeFlagKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.OfflineTest, with false as the explicit missing-entry default.
        /// </summary>
        public static Boolean _IsPublisherTestModeUI
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultUseOffineTest = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sIsUseOfflineTestMode, bDefaultUseOffineTest);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sIsUseOfflineTestMode, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.ResetFactory, with false as the missing-entry default.
        /// </summary>
        public static Boolean _IsResetFactory
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestResetFactoryKey,bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestResetFactoryKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.WiFiThroughput as a boolean, with false as the missing-entry default.
        /// </summary>
        public static Boolean _IsWiFiThroughput
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestWiFiThroughputKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestWiFiThroughputKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.IsWiFiDBM defaults to true when missing. The threshold it relates to is read by
        /// _WiFiMinDBM.
        /// </summary>
        public static Boolean _IsWiFiDBM
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sIsWiFiDBMKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sIsWiFiDBMKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Backed by TestTool.IsFillLight, with false when missing.
        /// </summary>
        public static Boolean _IsWhiteLight
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sIsFillLightKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sIsFillLightKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.IsFullColor, with true when missing.
        /// </summary>
        public static Boolean _IsFullColorNightMode
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sIsFullColorNightModeKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sIsFullColorNightModeKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.PCTime, with true when missing.
        /// </summary>
        public static Boolean _IsSyncPCTime
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestPCTimeKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestPCTimeKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.AutoPrint, with true when missing.
        /// </summary>
        public static Boolean _IsAutoPrint
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestAutoPrintKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestAutoPrintKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.PTZUp defaults to true. The Down, Left, Right and Reset flags below also
        /// default to true, while Horizontal and Vertical default to false. Each returns false on a
        /// caught exception, whatever its missing-entry default.
        /// </summary>
        public static Boolean _IsPTZUp
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestPTZUpKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestPTZUpKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.PTZDown, with true when missing.
        /// </summary>
        public static Boolean _IsPTZDown
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestPTZDownKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestPTZDownKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.PTZLeft, with true when missing.
        /// </summary>
        public static Boolean _IsPTZLeft
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestPTZLeftKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestPTZLeftKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.PTZRight, with true when missing.
        /// </summary>
        public static Boolean _IsPTZRight
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestPTZRightKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestPTZRightKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.PTZReset, with true when missing.
        /// </summary>
        public static Boolean _IsPTZReset
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestPTZResetKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestPTZResetKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.Horizontal, with false when missing. Its duration is _PTZHorizontalTime.
        /// </summary>
        public static Boolean _IsPTZHorizontal
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestHorizontalKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestHorizontalKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.Vertical, with false when missing. Its duration is _PTZVerticalTime.
        /// </summary>
        public static Boolean _IsPTZVertical
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestVerticalKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestVerticalKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.LEDOn, with false when missing.
        /// </summary>
        public static Boolean _IsLEDOn
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestLEDOnKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestLEDOnKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.LEDAuto, with false when missing.
        /// </summary>
        public static Boolean _IsLEDAuto
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestLEDAutoKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestLEDAutoKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.DeviceInfo, with true when missing.
        /// </summary>
        public static Boolean _IsDeviceInfo
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestDeviceInfoKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestDeviceInfoKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.Audio, with true when missing.
        /// </summary>
        public static Boolean _IsAudio
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestAudioKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestAudioKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.ShortAudio, with false when missing.
        /// </summary>
        public static Boolean _IsShortcutAudioMode
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = false;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestShortAudioKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestShortAudioKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.Talk, with true when missing.
        /// </summary>
        public static Boolean _IsTalk
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestTalkKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestTalkKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// TestTool.DevConfig, with true when missing. It is a separate key from Publish.DevConfig.
        /// </summary>
        public static Boolean _IsDevModalConfig
        {
            get
            {
                Boolean bIsNeedPublishTest = false;
                try
                {
                    Boolean bDefaultNeedPublish = true;
                    return ConfigHelper.GetBooleanShortcutConfig(_sTestDevConfigKey, bDefaultNeedPublish);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return bIsNeedPublishTest;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestDevConfigKey, value ? "true" : "false");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.DevConfigPath string, returned as the store gives it.
        /// </summary>
        public static string _DevModalConfigName
        {
            get
            {
                string sModalConfigName = string.Empty;
                try
                {
                    sModalConfigName = ConfigHelper.GetShortcutConfig(_sPublishDevConfigNameKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sModalConfigName;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishDevConfigNameKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The Publish.DevType string, read and written raw.
        /// </summary>
        public static string _DevType
        {
            get
            {
                string sType = string.Empty;
                try
                {
                    sType = ConfigHelper.GetShortcutConfig(_sPublishDevTypeKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sType;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishDevTypeKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static int _MusicTime
        {
            get
            {
                // TestTool.MusicTime yields 5 when the entry is missing, empty or non-numeric,
                // because the parse is either skipped or throws before the assignment.
                int nMusicTime = 5;
                try
                {
                    string sMusicTime = ConfigHelper.GetShortcutConfig(_sTestMusicTimeKey);
                    if (sMusicTime != null && sMusicTime.Length > 0)
                    {
                        nMusicTime = Convert.ToInt32(sMusicTime);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nMusicTime;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestMusicTimeKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static int _ThroughputTime
        {
            get
            {
                // TestTool.ThroughputTime, with the same fallback rule and 10 as the value.
                int nTime = 10;
                try
                {
                    string sValue = ConfigHelper.GetShortcutConfig(_sThroughputTimeKey);
                    if (sValue != null && sValue.Length > 0)
                    {
                        nTime = Convert.ToInt32(sValue);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nTime;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sThroughputTimeKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The TestTool.Music string, read and written raw.
        /// </summary>
        public static string _MusicName
        {
            get
            {
                string sMusicName = string.Empty;
                try
                {
                    sMusicName = ConfigHelper.GetShortcutConfig(_sTestMusicKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sMusicName;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestMusicKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Returns nDefaultValue unless the entry holds text Convert.ToInt32 accepts. Example: with
        /// 2000 as the default, a missing, empty or "abc" entry gives 2000 and "1500" gives 1500.
        /// "99999999999" throws OverflowException, which is logged, and 2000 is returned.
        /// </summary>
        private static int GetDefaultIntegerValue(int nDefaultValue,string sLocalConfigKey)
        {
            int nValue = nDefaultValue;
            try
            {
                string sValue = string.Empty;
                sValue = ConfigHelper.GetShortcutConfig(sLocalConfigKey);
                if (sValue != null && sValue.Length > 0)
                {
                    nValue = Convert.ToInt32(sValue);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return nValue;
        }

        public static int _PTZHorizontalTime
        {
            get
            {
                int nTime = 0;
                try
                {
                    // TestTool.HorizontalTime, with 2000 when unset. GetDefaultIntegerValue
                    // already catches parse failures itself.
                    nTime = GetDefaultIntegerValue(2000, _sTestHorizontalTimeKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nTime;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestHorizontalTimeKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static int _PTZVerticalTime
        {
            get
            {
                int nTime = 0;
                try
                {
                    // TestTool.VerticalTime, with 2000 when unset.
                    nTime = GetDefaultIntegerValue(2000, _sTestVerticalTimeKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nTime;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestVerticalTimeKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static int _WiFiMinDBM
        {
            get
            {
                int nValue = 0;
                try
                {
                    // TestTool.WiFiDBM, with 60 when unset. The setter stores the integer as
                    // given.
                    nValue = GetDefaultIntegerValue(60,_sTestWiFiDBMKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nValue;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestWiFiDBMKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static int _WiFiMinThroughput
        {
            get
            {
                int nValue = 0;
                try
                {
                    // Reads _sWiFiThroughputKey, with 234 when unset.
                    nValue=GetDefaultIntegerValue(234, _sWiFiThroughputKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return nValue;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sWiFiThroughputKey, value.ToString());
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The TestTool.HardFirmware string, read and written raw.
        /// </summary>
        public static string _HardFirmware
        {
            get
            {
                string sValue = string.Empty;
                try
                {
                    sValue = ConfigHelper.GetShortcutConfig(_sTestHardFirmwareKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sValue;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestHardFirmwareKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The TestTool.SoftFirmware string, read and written raw.
        /// </summary>
        public static string _SoftFirmware
        {
            get
            {
                string sValue = string.Empty;
                try
                {
                    sValue = ConfigHelper.GetShortcutConfig(_sTestSoftFirmwareKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sValue;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sTestSoftFirmwareKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        public static string _WiFiPassword
        {
            get
            {
                string sAccount = string.Empty;
                try
                {
                    // Local.WiFi.Security uses the same AES-plus-Base64 scheme as
                    // _FactoryToolCloudAuth, not the cloud-rule scheme of _LDSSavedDevPwd, so
                    // entries written by one cannot be read by the other.
                    sAccount = ConfigHelper.GetShortcutConfig(_sWiFiPassword);
                    if (StringHelper.IsEmpty(sAccount))
                    {
                        sAccount = "";
                        return sAccount;
                    }
                    sAccount = StringHelper.FromBase64StringEx(sAccount);
                    sAccount = AESHelper.Decrypt(sAccount);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sAccount;
            }
            set
            {
                try
                {
                    string sAccount = "";
                    // Null or empty input stores "", which the getter returns without decoding.
                    if (value != null && value.Length > 0)
                    {
                        sAccount = AESHelper.Encrypt(value);
                        sAccount = StringHelper.ToBase64String(sAccount);
                    }
                    ConfigHelper.UpdateShortcutConfig(_sWiFiPassword, sAccount);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Local.WiFi.UserName as plain text. Input that StringHelper.IsEmpty reports as empty is
        /// written as "".
        /// </summary>
        public static string _WiFiName
        {
            get
            {
                string sAccount = string.Empty;
                try
                {
                    sAccount = ConfigHelper.GetShortcutConfig(_sWiFiName);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sAccount;
            }
            set
            {
                try
                {
                    string sAccount = value;
                    if (StringHelper.IsEmpty(sAccount))
                    {
                        sAccount = "";
                    }
                    ConfigHelper.UpdateShortcutConfig(_sWiFiName, sAccount);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Local.UserName as plain text, paired with the _DevDefaultPassword entry.
        /// </summary>
        public static string _DevDefaultUserName
        {
            get
            {
                string sAccount = string.Empty;
                try
                {
                    sAccount = ConfigHelper.GetShortcutConfig(_sLocalSavedDevUserName);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sAccount;
            }
            set
            {
                try
                {
                    string sAccount = value;
                    if (StringHelper.IsEmpty(sAccount))
                    {
                        sAccount = "";
                    }                
                    ConfigHelper.UpdateShortcutConfig(_sLocalSavedDevUserName, sAccount);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Publish.IPAddress as raw text. Empty input is normalized to "" before writing.
        /// </summary>
        public static string _PublishIPAddress
        {
            get
            {
                string sIPAddress = string.Empty;
                try
                {
                    sIPAddress = ConfigHelper.GetShortcutConfig(_sPublishIPAddressKey);
                    
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sIPAddress;
            }
            set
            {
                try
                {
                    string sIPAddress = value;
                    if (StringHelper.IsEmpty(sIPAddress))
                    {
                        sIPAddress = "";
                    }
                    ConfigHelper.UpdateShortcutConfig(_sPublishIPAddressKey, sIPAddress);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// PlayerWndStyle.Publish as raw text, separate from the integer _PlayerWndStyle under
        /// PlayerWndStyle.Path.
        /// </summary>
        public static string _PublishPlayerWndMode
        {
            get
            {
                string sPlayerWndMode = string.Empty;
                try
                {
                    sPlayerWndMode = ConfigHelper.GetShortcutConfig(_sPublishPlayerWndModeKey);
                    
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sPlayerWndMode;
            }
            set
            {
                try
                {
                    string sPlayerWndMode = value;
                    if (StringHelper.IsEmpty(sPlayerWndMode))
                    {
                        sPlayerWndMode = "";
                    }
                    ConfigHelper.UpdateShortcutConfig(_sPublishPlayerWndModeKey, sPlayerWndMode);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        /// <summary>
        /// PlayerWndStyle.1IPAddress. Slots 2 to 4 below differ only in that digit.
        /// </summary>
        public static string _PlayerWndIP1
        {
            get
            {
                string sIPAddress = string.Empty;
                try
                {
                    sIPAddress = ConfigHelper.GetShortcutConfig(_sPlayerWndIP1Key);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sIPAddress;
            }
            set
            {
                try
                {
                    string sIPAddress = value;
                    if (StringHelper.IsEmpty(sIPAddress))
                    {
                        sIPAddress = "";
                    }
                    ConfigHelper.UpdateShortcutConfig(_sPlayerWndIP1Key, sIPAddress);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The second slot, PlayerWndStyle.2IPAddress.
        /// </summary>
        public static string _PlayerWndIP2
        {
            get
            {
                string sIPAddress = string.Empty;
                try
                {
                    sIPAddress = ConfigHelper.GetShortcutConfig(_sPlayerWndIP2Key);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sIPAddress;
            }
            set
            {
                try
                {
                    string sIPAddress = value;
                    if (StringHelper.IsEmpty(sIPAddress))
                    {
                        sIPAddress = "";
                    }
                    ConfigHelper.UpdateShortcutConfig(_sPlayerWndIP2Key, sIPAddress);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The third slot, PlayerWndStyle.3IPAddress.
        /// </summary>
        public static string _PlayerWndIP3
        {
            get
            {
                string sIPAddress = string.Empty;
                try
                {
                    sIPAddress = ConfigHelper.GetShortcutConfig(_sPlayerWndIP3Key);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sIPAddress;
            }
            set
            {
                try
                {
                    string sIPAddress = value;
                    if (StringHelper.IsEmpty(sIPAddress))
                    {
                        sIPAddress = "";
                    }
                    ConfigHelper.UpdateShortcutConfig(_sPlayerWndIP3Key, sIPAddress);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// The fourth slot, PlayerWndStyle.4IPAddress.
        /// </summary>
        public static string _PlayerWndIP4
        {
            get
            {
                string sIPAddress = string.Empty;
                try
                {
                    sIPAddress = ConfigHelper.GetShortcutConfig(_sPlayerWndIP4Key);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sIPAddress;
            }
            set
            {
                try
                {
                    string sIPAddress = value;
                    if (StringHelper.IsEmpty(sIPAddress))
                    {
                        sIPAddress = "";
                    }
                    ConfigHelper.UpdateShortcutConfig(_sPlayerWndIP4Key, sIPAddress);
                }
                catch (Exception ex
                    )
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Publish.PrinterModal, read and written raw.
        /// </summary>
        public static string _PrinterModalName
        {
            get
            {
                string sModalName = string.Empty;
                try
                {
                    sModalName = ConfigHelper.GetShortcutConfig(_sPublishPrinterModalKey);

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sModalName;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishPrinterModalKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// NVRSpeed.Skip, a version string stored unchanged.
        /// </summary>
        public static string _NVRSpeedNoticeSkipVersion
        {
            get
            {
                string sSkipVersion = string.Empty;
                try
                {
                    sSkipVersion = ConfigHelper.GetShortcutConfig(_sNVRSpeedNoticeSkipKey);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sSkipVersion;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sNVRSpeedNoticeSkipKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Publish.Machine, read and written raw.
        /// </summary>
        public static string _PrinterMachine
        {
            get
            {
                string sMachineSN = string.Empty;
                try
                {
                    sMachineSN = ConfigHelper.GetShortcutConfig(_sPublishPrinterMachineKey);

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                return sMachineSN;
            }
            set
            {
                try
                {
                    ConfigHelper.UpdateShortcutConfig(_sPublishPrinterMachineKey, value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }

        /// <summary>
        /// Compares two schedule arrays element by element and returns true at the first
        /// difference, e.g. {1,2} against {1,3} returns true at index 1. One null and one non-null
        /// array count as different, and equal arrays return false. When both are null, neither
        /// early check matches and reading Length throws NullReferenceException, which is logged,
        /// and false is returned.
        /// </summary>
        private static Boolean CheckIfIsDifferentTimeArray(long[] szOriginalTimes,ref long[] szNeedCheckTimes)
        {
            Boolean bIsDiffTime = false;
            try
            {
                if (szOriginalTimes == null 
                    && szNeedCheckTimes != null)
                {
                    return true;
                }

                if(szOriginalTimes != null 
                    && szNeedCheckTimes == null)
                {
                    return true;
                }

                if (szOriginalTimes.Length != szNeedCheckTimes.Length)
                {
                    return true;
                }

                for(int nIndex=0;nIndex<szOriginalTimes.Length;nIndex++)
                {
                    if(szOriginalTimes[nIndex] != szNeedCheckTimes[nIndex])
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return bIsDiffTime;
        }

        /// <summary>
        /// 刷新录像设置
        /// </summary>
        public static void RefreshRecordLocalRules(ref DevBaseInfos objRefDevBaseInfos
            , out Boolean bIsUnifiedRecord)
        {
            // Assigned first because it is an out parameter; the null early return then leaves it
            // false.
            bIsUnifiedRecord = false;
            try
            {
                if (objRefDevBaseInfos == null)
                {
                    return;
                }
                // Starts true, so any exit before the final step, including the early return when
                // local recording is off, runs the reset in finally.
                Boolean bIsNeedReset=true;
                // A ref local bound to the device's _objDevFlagsFromVMS field. Every assignment
                // below writes straight into that field, including the resets in finally.
                ref DevFlagsFromVMS devFlags = ref objRefDevBaseInfos._objDevFlagsFromVMS;
                try
                {
                    // Returning here still runs finally, which clears the device's recording flags
                    // and schedule array.
                    if (!_IsEnableLocalRecord)
                    {
                        return;
                    }

                    // Each property used below rereads the store, so the device picks up the
                    // current saved global settings.
                    bIsUnifiedRecord = _IsUnifiedRecord;
                    if(bIsUnifiedRecord)
                    {
                        devFlags._bIsEnableScheduleRecord = _IsEnableScheduleRecord;
                        devFlags._bIsEnableAlarmRecord = _IsAlarmRecord;
                        devFlags._bIsEnableAlarmCapture = _IsAlarmCapture;                       
                        
                        // In unified mode, the device receives the array
                        // GlobalDefines._szRecordScheduleTime holds after this read.
                        devFlags._szRecordScheduleTimes = _RecordSchedules;
                    }
                    else
                    {
                        // In per-device mode, the three switches come from the device's local
                        // abilities, and the schedule is parsed from the device's database record.
                        devFlags._bIsEnableScheduleRecord = objRefDevBaseInfos.GetLocalAbility(LocalAbilityType.ScheduleRecordAbility);
                        devFlags._bIsEnableAlarmRecord = objRefDevBaseInfos.GetLocalAbility(LocalAbilityType.AlarmRecordAbility);
                        devFlags._bIsEnableAlarmCapture = objRefDevBaseInfos.GetLocalAbility(LocalAbilityType.AlarmSnapShotAbility);                        


                        devFlags._szRecordScheduleTimes = IVYCommonFunction.TranslateRecordSchedulesToArray(objRefDevBaseInfos._objInfoInDb.RecordSchedule);
                    }
                    // The in-task-time flag is recomputed only when alarm or schedule recording is
                    // on. Otherwise it keeps its previous value, because only the reset path
                    // clears it.
                    if (devFlags._bIsEnableAlarmRecord || devFlags._bIsEnableScheduleRecord)
                    {
                        long[] szSchedules = devFlags._szRecordScheduleTimes;
                        // The array reference is copied into szSchedules before being passed by
                        // ref. If CheckIfTimeRulesCanRecord replaces the array, only the local
                        // changes, not devFlags._szRecordScheduleTimes.
                        devFlags._bIsInRecordTaskTime = IVYCommonFunction.CheckIfTimeRulesCanRecord(true,ref szSchedules);
                    }
                    // Reached only after every step has succeeded, so finally leaves the computed
                    // flags in place.
                    bIsNeedReset = false;
                }
                catch(Exception ex)
                {
                    // An exception leaves bIsNeedReset true, so the device ends with recording
                    // disabled rather than with partly updated flags.
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
                finally
                {
                    if (bIsNeedReset)
                    {
                        devFlags._bIsEnableScheduleRecord = false;
                        devFlags._bIsEnableAlarmRecord = false;
                        devFlags._bIsEnableAlarmCapture = false;
                        devFlags._bIsInRecordTaskTime = false;
                        devFlags._szRecordScheduleTimes = null;
                    }
                }                
                
            }
            catch (Exception ex)
            {
                // The outer catch logs failures raised outside the inner try block.
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        #endregion

    }

}

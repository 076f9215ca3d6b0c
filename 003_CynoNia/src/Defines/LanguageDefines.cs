/*
 * Turns resource keys into display texts for the WPF UI, and maps the local language choice to the
 * cloud's language code. Each text property asks GetLanguageResource on every read, and it
 * searches the running application's resources, so nothing is cached: after the merged language
 * dictionary is swapped, the next read gives the new language. A read made before any language
 * dictionary is merged, or with no WPF application at all, gets the property's default instead.
 * The class holds no state of its own; the only shared state is the application's resource tree.
 * TranslateToCloudLanguage stands apart from the texts and only turns a LocalLanguage value into
 * the matching LanguageString code.
 */
using System;
using System.Windows;

namespace CynoNia.Defines
{
    /// <summary>
    /// UI texts. Each _objX reads the string resource with key X from the merged language
    /// dictionary (StringResources.&lt;lang&gt;.xaml); without one (no WPF application) the key itself is
    /// the text. The _sX texts are read the same way from key X, with an English default.
    /// </summary>
    public static class LanguageDefines
    {
        #region lookup
        /// <summary>
        /// Reads one string resource of the running application.
        /// </summary>
        public static object GetLanguageResource(string sKey, string sDefault)
        {
            // Any exception from the lookup is caught and dropped without logging, so a text
            // property never throws because of the resource system. The caller then gets sDefault,
            // the same result as a key that was not found.
            try
            {
                // With no running WPF application, Application.Current is null and the
                // null-conditional makes objValue null without any call. TryFindResource returns
                // null for a missing key instead of throwing, so both cases fall through to the
                // default. The search covers the application's resources, which include every
                // merged dictionary, so whichever StringResources file is merged answers the key.
                object objValue = Application.Current?.TryFindResource(sKey);
                // Only null counts as not found. A resource that exists is returned as stored even
                // if it is not a string, so the _s properties' ToString call gives that object's
                // ToString text. An empty-string resource is also returned as is, and the default
                // is not used.
                if (objValue != null)
                {
                    // The result is typed object, so callers get the resource itself and must
                    // convert it when they need a string; the _obj properties pass it on
                    // unconverted.
                    return objValue;
                }
            }
            catch (Exception)
            {
            }
            // Reached on a missing key, with no application, or after a swallowed exception. A
            // null sDefault would come back as null here, and the _s properties call ToString on
            // the result, so they need a non-null default; every _s property below passes a
            // literal.
            return sDefault;
        }

        /// <summary>
        /// Gives the cloud's language key for a local language (the same codes as the language
        /// files, which the cloud's multi-language texts are keyed by); false for no language.
        /// </summary>
        public static bool TranslateToCloudLanguage(LocalLanguage nLanType, ref string sCloudLanguage)
        {
            // An exception in the mapping ends up in the catch below and the method returns false,
            // the same answer as an unknown language.
            try
            {
                // sCloudLanguage is written only in a matched case, right before true is returned.
                // On false it keeps whatever the caller put in, so a caller should check the
                // return value before using it. Example: Language_Ar sets it to
                // LanguageString.Language_Ar, the same code IsSupportAlabicLan puts between
                // "StringResources." and ".xaml" when it searches the merged dictionaries.
                switch (nLanType)
                {
                    // Each case maps one enum value to the LanguageString constant of the same
                    // name. Ten languages are mapped here; a language added to LocalLanguage needs
                    // its own case, or it falls to default and reports no cloud language.
                    case LocalLanguage.Language_En: sCloudLanguage = LanguageString.Language_En; return true;
                    case LocalLanguage.Language_Zh: sCloudLanguage = LanguageString.Language_Zh; return true;
                    case LocalLanguage.Language_ZhCHS: sCloudLanguage = LanguageString.Language_ZhCHS; return true;
                    case LocalLanguage.Language_It: sCloudLanguage = LanguageString.Language_It; return true;
                    case LocalLanguage.Language_Nl: sCloudLanguage = LanguageString.Language_Nl; return true;
                    case LocalLanguage.Language_Pl: sCloudLanguage = LanguageString.Language_Pl; return true;
                    case LocalLanguage.Language_De: sCloudLanguage = LanguageString.Language_De; return true;
                    case LocalLanguage.Language_Fr: sCloudLanguage = LanguageString.Language_Fr; return true;
                    case LocalLanguage.Language_Es: sCloudLanguage = LanguageString.Language_Es; return true;
                    // Arabic is mapped like the others. Whether the Arabic dictionary is actually
                    // merged is a separate question, which IVYCommonFunction.IsSupportAlabicLan
                    // answers.
                    case LocalLanguage.Language_Ar: sCloudLanguage = LanguageString.Language_Ar; return true;
                    // Any other value, including an integer cast to LocalLanguage that names no
                    // member, gives false and leaves sCloudLanguage untouched.
                    default: return false;
                }
            }
            catch (Exception ex)
            {
                // The exception goes to the shared ExceptionHelper handler with false as its first
                // argument, the same call the helpers in IVYCommonFunction use. Control then
                // reaches the final return false.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // Reached only after the catch, because every path through the switch returns.
            return false;
        }
        #endregion

        #region texts
        /// <summary>
        /// The _s properties return string, not object: the looked-up object is converted with
        /// ToString on every read. When no dictionary defines "AppErrBitVer", the English sentence
        /// given here is the text. Unlike the _obj defaults, these defaults read as real messages
        /// rather than as keys.
        /// </summary>
        public static string _sAppErrBitVer => GetLanguageResource("AppErrBitVer", "The program does not match the system bit version.").ToString();
        /// <summary>
        /// The same pattern: the key "AppFindD3DMissing" is looked up, and the English sentence is
        /// used when it is absent or when no application is running.
        /// </summary>
        public static string _sAppFindD3DMissing => GetLanguageResource("AppFindD3DMissing", "Direct3D components are missing.").ToString();
        public static string _sAppFindDLLMissing => GetLanguageResource("AppFindDLLMissing", "A required library is missing.").ToString();
        /// <summary>
        /// Every read does a new lookup, so a message built on a timer shows the language merged at
        /// that moment.
        /// </summary>
        public static string _sAppHighCPU => GetLanguageResource("AppHighCPU", "CPU usage is high.").ToString();
        /// <summary>
        /// The key and the English default are the same word here, so a missing resource and an
        /// English dictionary give identical text.
        /// </summary>
        public static string _sCustomized => GetLanguageResource("Customized", "Customized").ToString();
        /// <summary>
        /// The returned text follows the current language and can change when the language
        /// dictionary is swapped; code that keeps this string gets the text from the moment it was
        /// read.
        /// </summary>
        public static string _sDefaultGroupName => GetLanguageResource("DefaultGroupName", "Default Group").ToString();
        /// <summary>
        /// Hour, Max, Min, Minutes and Secs are unit and limit words, each a separate key with its
        /// English word as default.
        /// </summary>
        public static string _sHour => GetLanguageResource("Hour", "Hour").ToString();
        public static string _sMax => GetLanguageResource("Max", "Max").ToString();
        public static string _sMin => GetLanguageResource("Min", "Min").ToString();
        public static string _sMinutes => GetLanguageResource("Minutes", "Minutes").ToString();
        public static string _sSecs => GetLanguageResource("Secs", "Secs").ToString();
        /// <summary>
        /// The separator itself comes from the dictionary, so a language can supply its own colon
        /// character; ":" is used when none does.
        /// </summary>
        public static string _sSplitColon => GetLanguageResource("SplitColon", ":").ToString();

        /// <summary>
        /// From here on, the _obj properties return the resource object without conversion. Each
        /// passes its key again as the default, so a key missing from the merged dictionary shows
        /// up as the key's own text, for example _objDiskState0 gives "DiskState0".
        /// </summary>
        public static object _objDiskState0 => GetLanguageResource("DiskState0", "DiskState0");
        public static object _objDiskState1 => GetLanguageResource("DiskState1", "DiskState1");
        public static object _objDiskState2 => GetLanguageResource("DiskState2", "DiskState2");
        /// <summary>
        /// The numbered keys DiskType0 to DiskType2, like DiskState0 to DiskState2 above, are
        /// separate resources. Nothing here builds a key from a number, so a new state or type
        /// needs both a new property and a new dictionary entry.
        /// </summary>
        public static object _objDiskType0 => GetLanguageResource("DiskType0", "DiskType0");
        public static object _objDiskType1 => GetLanguageResource("DiskType1", "DiskType1");
        public static object _objDiskType2 => GetLanguageResource("DiskType2", "DiskType2");
        /// <summary>
        /// Tooltip texts are read like any other key; whether a string or another object comes back
        /// depends only on what the dictionary stores under that key.
        /// </summary>
        public static object _objAllChildConnFailToolTip => GetLanguageResource("AllChildConnFailToolTip", "AllChildConnFailToolTip");
        public static object _objEmptyNameNotice => GetLanguageResource("EmptyNameNotice", "EmptyNameNotice");
        public static object _objNotOnline => GetLanguageResource("NotOnline", "NotOnline");
        public static object _objNVROfflineToolTip => GetLanguageResource("NVROfflineToolTip", "NVROfflineToolTip");
        public static object _objNoNVRChildToolTip => GetLanguageResource("NoNVRChildToolTip", "NoNVRChildToolTip");
        /// <summary>
        /// Result and error words such as APIError, AccountErr and AccountLock are plain lookups.
        /// Nothing here ties them to the codes in ErrorHead; matching a code to a text happens
        /// elsewhere.
        /// </summary>
        public static object _objAPIError => GetLanguageResource("APIError", "APIError");
        public static object _objAccount => GetLanguageResource("Account", "Account");
        public static object _objAccountDeny => GetLanguageResource("AccountDeny", "AccountDeny");
        public static object _objAccountErr => GetLanguageResource("AccountErr", "AccountErr");
        public static object _objAccountLock => GetLanguageResource("AccountLock", "AccountLock");
        public static object _objAccountMax => GetLanguageResource("AccountMax", "AccountMax");
        public static object _objAccountUnLock => GetLanguageResource("AccountUnLock", "AccountUnLock");
        /// <summary>
        /// Numbered notices such as ActivityDetectOffNotice1 are single keys; the trailing digit is
        /// part of the key string.
        /// </summary>
        public static object _objActivityDetectOffNotice1 => GetLanguageResource("ActivityDetectOffNotice1", "ActivityDetectOffNotice1");
        public static object _objAddDevNotice => GetLanguageResource("AddDevNotice", "AddDevNotice");
        public static object _objAddLowPowerDeviceNotice => GetLanguageResource("AddLowPowerDeviceNotice", "AddLowPowerDeviceNotice");
        /// <summary>
        /// Resource keys are matched exactly as written, so the key string here and the x:Key in
        /// every language file must agree letter for letter and in case.
        /// </summary>
        public static object _objAddPresetPoint => GetLanguageResource("AddPresetPoint", "AddPresetPoint");
        public static object _objAdmin => GetLanguageResource("Admin", "Admin");
        public static object _objAlarmRecord => GetLanguageResource("AlarmRecord", "AlarmRecord");
        public static object _objAll => GetLanguageResource("All", "All");
        public static object _objAllChannel => GetLanguageResource("AllChannel", "AllChannel");
        public static object _objAllDev => GetLanguageResource("AllDev", "AllDev");
        public static object _objAlreadyExists => GetLanguageResource("AlreadyExists", "AlreadyExists");
        public static object _objAnd => GetLanguageResource("And", "And");
        public static object _objAppBkgMode => GetLanguageResource("AppBkgMode", "AppBkgMode");
        public static object _objAppDetectNewVMS => GetLanguageResource("AppDetectNewVMS", "AppDetectNewVMS");
        public static object _objAppUpgrade => GetLanguageResource("AppUpgrade", "AppUpgrade");
        public static object _objAudioAcquisitionIsOffNotice => GetLanguageResource("AudioAcquisitionIsOffNotice", "AudioAcquisitionIsOffNotice");
        public static object _objAudioAcquisitionOffNotice => GetLanguageResource("AudioAcquisitionOffNotice", "AudioAcquisitionOffNotice");
        /// <summary>
        /// Name labels such as BPIName, IPCName and NVRName are looked up like the other labels;
        /// each is its own key.
        /// </summary>
        public static object _objBPIName => GetLanguageResource("BPIName", "BPIName");
        public static object _objBottomMost => GetLanguageResource("BottomMost", "BottomMost");
        public static object _objCBR => GetLanguageResource("CBR", "CBR");
        public static object _objCancelImportNotice => GetLanguageResource("CancelImportNotice", "CancelImportNotice");
        public static object _objCancelPbDlNotice => GetLanguageResource("CancelPbDlNotice", "CancelPbDlNotice");
        /// <summary>
        /// Validation messages such as CannotBeOverlapped and CannotBeTheSame only supply text; the
        /// checks that show them are not in this class.
        /// </summary>
        public static object _objCannotBeOverlapped => GetLanguageResource("CannotBeOverlapped", "CannotBeOverlapped");
        public static object _objCannotBeTheSame => GetLanguageResource("CannotBeTheSame", "CannotBeTheSame");
        public static object _objCarDetectionNWord => GetLanguageResource("CarDetectionNWord", "CarDetectionNWord");
        public static object _objChgPwdSuccess => GetLanguageResource("ChgPwdSuccess", "ChgPwdSuccess");
        public static object _objChooseFile => GetLanguageResource("ChooseFile", "ChooseFile");
        /// <summary>
        /// CloudDevDeleteFail starts the cloud texts. The CloudMsgType keys that follow give one
        /// label per cloud message kind, each read separately.
        /// </summary>
        public static object _objCloudDevDeleteFail => GetLanguageResource("CloudDevDeleteFail", "CloudDevDeleteFail");
        public static object _objCloudMsgTypeAIPush => GetLanguageResource("CloudMsgTypeAIPush", "CloudMsgTypeAIPush");
        public static object _objCloudMsgTypeAll => GetLanguageResource("CloudMsgTypeAll", "CloudMsgTypeAll");
        public static object _objCloudMsgTypeAnimal => GetLanguageResource("CloudMsgTypeAnimal", "CloudMsgTypeAnimal");
        public static object _objCloudMsgTypeDevFace => GetLanguageResource("CloudMsgTypeDevFace", "CloudMsgTypeDevFace");
        public static object _objCloudMsgTypeFace => GetLanguageResource("CloudMsgTypeFace", "CloudMsgTypeFace");
        public static object _objCloudMsgTypeHuman => GetLanguageResource("CloudMsgTypeHuman", "CloudMsgTypeHuman");
        public static object _objCloudMsgTypeHumidity => GetLanguageResource("CloudMsgTypeHumidity", "CloudMsgTypeHumidity");
        public static object _objCloudMsgTypeIO => GetLanguageResource("CloudMsgTypeIO", "CloudMsgTypeIO");
        public static object _objCloudMsgTypeLinkage => GetLanguageResource("CloudMsgTypeLinkage", "CloudMsgTypeLinkage");
        /// <summary>
        /// Each CloudMsgType label is its own key, so adding a message kind needs a new property
        /// here and an entry in every language file; until then, reading the new key yields its key
        /// name.
        /// </summary>
        public static object _objCloudMsgTypeLowBattery => GetLanguageResource("CloudMsgTypeLowBattery", "CloudMsgTypeLowBattery");
        public static object _objCloudMsgTypeMotion => GetLanguageResource("CloudMsgTypeMotion", "CloudMsgTypeMotion");
        public static object _objCloudMsgTypeOther => GetLanguageResource("CloudMsgTypeOther", "CloudMsgTypeOther");
        public static object _objCloudMsgTypePackage => GetLanguageResource("CloudMsgTypePackage", "CloudMsgTypePackage");
        public static object _objCloudMsgTypeSound => GetLanguageResource("CloudMsgTypeSound", "CloudMsgTypeSound");
        public static object _objCloudMsgTypeTemperature => GetLanguageResource("CloudMsgTypeTemperature", "CloudMsgTypeTemperature");
        public static object _objCloudMsgTypeVehicle => GetLanguageResource("CloudMsgTypeVehicle", "CloudMsgTypeVehicle");
        public static object _objCloudMsgTypeVideoCall => GetLanguageResource("CloudMsgTypeVideoCall", "CloudMsgTypeVideoCall");
        public static object _objCloudMsgTypeVideoMsg => GetLanguageResource("CloudMsgTypeVideoMsg", "CloudMsgTypeVideoMsg");
        public static object _objCloudPlaying => GetLanguageResource("CloudPlaying", "CloudPlaying");
        /// <summary>
        /// The two CloudPwdRegx keys, like the other keys ending in Regx, are read as ordinary
        /// text; this class neither builds nor applies any pattern.
        /// </summary>
        public static object _objCloudPwdRegxA => GetLanguageResource("CloudPwdRegxA", "CloudPwdRegxA");
        public static object _objCloudPwdRegxB => GetLanguageResource("CloudPwdRegxB", "CloudPwdRegxB");
        /// <summary>
        /// Notices read at the moment they are shown pick up the current language, because the
        /// value is fetched on each read.
        /// </summary>
        public static object _objCloudSrvExpireNotice => GetLanguageResource("CloudSrvExpireNotice", "CloudSrvExpireNotice");
        public static object _objConfirmFactory => GetLanguageResource("ConfirmFactory", "ConfirmFactory");
        public static object _objConfirmNVRSwitch => GetLanguageResource("ConfirmNVRSwitch", "ConfirmNVRSwitch");
        public static object _objConfirmReboot => GetLanguageResource("ConfirmReboot", "ConfirmReboot");
        public static object _objConnected => GetLanguageResource("Connected", "Connected");
        public static object _objCreateAccount => GetLanguageResource("CreateAccount", "CreateAccount");
        public static object _objCruiseDelNotice => GetLanguageResource("CruiseDelNotice", "CruiseDelNotice");
        public static object _objCruiseLoops => GetLanguageResource("CruiseLoops", "CruiseLoops");
        public static object _objCruiseTime => GetLanguageResource("CruiseTime", "CruiseTime");
        /// <summary>
        /// The trailing 1 is part of the key; there is no property that picks among numbered
        /// variants.
        /// </summary>
        public static object _objCruiseTrackMapCountNotice1 => GetLanguageResource("CruiseTrackMapCountNotice1", "CruiseTrackMapCountNotice1");
        public static object _objDDNS => GetLanguageResource("DDNS", "DDNS");
        public static object _objDNS => GetLanguageResource("DNS", "DNS");
        /// <summary>
        /// Another validation message; its key keeps the DST prefix in capitals, and the dictionary
        /// must use the same spelling.
        /// </summary>
        public static object _objDSTMonthCannotBeSame => GetLanguageResource("DSTMonthCannotBeSame", "DSTMonthCannotBeSame");
        public static object _objDelPairDevNotice1 => GetLanguageResource("DelPairDevNotice1", "DelPairDevNotice1");
        public static object _objDelPairDevNotice2 => GetLanguageResource("DelPairDevNotice2", "DelPairDevNotice2");
        public static object _objDelete => GetLanguageResource("Delete", "Delete");
        public static object _objDeleteAccount => GetLanguageResource("DeleteAccount", "DeleteAccount");
        public static object _objDetectTimeNotSet => GetLanguageResource("DetectTimeNotSet", "DetectTimeNotSet");
        public static object _objDetectionAreaWord => GetLanguageResource("DetectionAreaWord", "DetectionAreaWord");
        public static object _objDevFunctionNotSupport => GetLanguageResource("DevFunctionNotSupport", "DevFunctionNotSupport");
        /// <summary>
        /// DevPasswordRegx, and HHDevPasswordRegx and LowPowerDevPasswordRegx further down, are
        /// separate keys, so each kind of device can have its own password rule text.
        /// </summary>
        public static object _objDevPasswordRegx => GetLanguageResource("DevPasswordRegx", "DevPasswordRegx");
        public static object _objDevSearchResult1 => GetLanguageResource("DevSearchResult1", "DevSearchResult1");
        public static object _objDevSearchResult2 => GetLanguageResource("DevSearchResult2", "DevSearchResult2");
        public static object _objDevice => GetLanguageResource("Device", "Device");
        public static object _objDeviceDelete => GetLanguageResource("DeviceDelete", "DeviceDelete");
        public static object _objDeviceDeleteConfirm => GetLanguageResource("DeviceDeleteConfirm", "DeviceDeleteConfirm");
        public static object _objDeviceHasAdded => GetLanguageResource("DeviceHasAdded", "DeviceHasAdded");
        public static object _objDeviceModifyFail => GetLanguageResource("DeviceModifyFail", "DeviceModifyFail");
        public static object _objDeviceModifySuc => GetLanguageResource("DeviceModifySuc", "DeviceModifySuc");
        public static object _objDeviceNameRegx => GetLanguageResource("DeviceNameRegx", "DeviceNameRegx");
        public static object _objDeviceNotFind => GetLanguageResource("DeviceNotFind", "DeviceNotFind");
        public static object _objDeviceOffline => GetLanguageResource("DeviceOffline", "DeviceOffline");
        public static object _objDeviceReset => GetLanguageResource("DeviceReset", "DeviceReset");
        public static object _objDeviceSelect => GetLanguageResource("DeviceSelect", "DeviceSelect");
        public static object _objDisable => GetLanguageResource("Disable", "Disable");
        public static object _objDiskFormatNotice => GetLanguageResource("DiskFormatNotice", "DiskFormatNotice");
        public static object _objDiskNoFormat => GetLanguageResource("DiskNoFormat", "DiskNoFormat");
        public static object _objDomain => GetLanguageResource("Domain", "Domain");
        /// <summary>
        /// Playback download notices such as DownlPbNoFileNotice use the abbreviation as it appears
        /// in the key; the dictionary entry must use the same spelling.
        /// </summary>
        public static object _objDownlPbNoFileNotice => GetLanguageResource("DownlPbNoFileNotice", "DownlPbNoFileNotice");
        public static object _objDownlPbSelectFileNotice => GetLanguageResource("DownlPbSelectFileNotice", "DownlPbSelectFileNotice");
        public static object _objEmptyPassw => GetLanguageResource("EmptyPassw", "EmptyPassw");
        public static object _objEmptyUser => GetLanguageResource("EmptyUser", "EmptyUser");
        public static object _objEnable => GetLanguageResource("Enable", "Enable");
        public static object _objFaceDetectionNWord => GetLanguageResource("FaceDetectionNWord", "FaceDetectionNWord");
        public static object _objFail => GetLanguageResource("Fail", "Fail");
        /// <summary>
        /// Success and failure words for several features are separate keys rather than one shared
        /// pattern, so each can be translated independently.
        /// </summary>
        public static object _objFirmwareDownFail => GetLanguageResource("FirmwareDownFail", "FirmwareDownFail");
        public static object _objFormatError => GetLanguageResource("FormatError", "FormatError");
        public static object _objFreeOfferNotice => GetLanguageResource("FreeOfferNotice", "FreeOfferNotice");
        public static object _objFtpMode => GetLanguageResource("FtpMode", "FtpMode");
        public static object _objFtpNetSrv => GetLanguageResource("FtpNetSrv", "FtpNetSrv");
        /// <summary>
        /// FtpNotice1 to FtpNotice4 are four independent keys.
        /// </summary>
        public static object _objFtpNotice1 => GetLanguageResource("FtpNotice1", "FtpNotice1");
        public static object _objFtpNotice2 => GetLanguageResource("FtpNotice2", "FtpNotice2");
        public static object _objFtpNotice3 => GetLanguageResource("FtpNotice3", "FtpNotice3");
        public static object _objFtpNotice4 => GetLanguageResource("FtpNotice4", "FtpNotice4");
        public static object _objFtpPasswRegx => GetLanguageResource("FtpPasswRegx", "FtpPasswRegx");
        /// <summary>
        /// The key is used exactly as spelled; renaming it here without renaming every dictionary
        /// entry would make this property show the key name instead of the translation.
        /// </summary>
        public static object _objFtpPathNotExits => GetLanguageResource("FtpPathNotExits", "FtpPathNotExits");
        public static object _objFtpPort => GetLanguageResource("FtpPort", "FtpPort");
        public static object _objFtpUserNameRegx => GetLanguageResource("FtpUserNameRegx", "FtpUserNameRegx");
        public static object _objGateWay => GetLanguageResource("GateWay", "GateWay");
        public static object _objGroupExists => GetLanguageResource("GroupExists", "GroupExists");
        public static object _objGroupLimitSize => GetLanguageResource("GroupLimitSize", "GroupLimitSize");
        public static object _objGroupTitle => GetLanguageResource("GroupTitle", "GroupTitle");
        /// <summary>
        /// This text lives under its own key, next to DevPasswordRegx, so changing one does not
        /// change the other.
        /// </summary>
        public static object _objHHDevPasswordRegx => GetLanguageResource("HHDevPasswordRegx", "HHDevPasswordRegx");
        public static object _objHandleErr => GetLanguageResource("HandleErr", "HandleErr");
        public static object _objHasSd => GetLanguageResource("HasSd", "HasSd");
        public static object _objHelp => GetLanguageResource("Help", "Help");
        public static object _objHorizontal => GetLanguageResource("Horizontal", "Horizontal");
        public static object _objHttpPort => GetLanguageResource("HttpPort", "HttpPort");
        public static object _objHttpsPort => GetLanguageResource("HttpsPort", "HttpsPort");
        public static object _objHumanDetectionNWord => GetLanguageResource("HumanDetectionNWord", "HumanDetectionNWord");
        public static object _objIP => GetLanguageResource("IP", "IP");
        /// <summary>
        /// Import results have separate success and failure keys; code that chooses between them
        /// does so outside this class.
        /// </summary>
        public static object _objIPCCfgImportFail => GetLanguageResource("IPCCfgImportFail", "IPCCfgImportFail");
        public static object _objIPCCfgImportOK => GetLanguageResource("IPCCfgImportOK", "IPCCfgImportOK");
        public static object _objIPCName => GetLanguageResource("IPCName", "IPCName");
        public static object _objInputGroupNameFirst => GetLanguageResource("InputGroupNameFirst", "InputGroupNameFirst");
        public static object _objInputNewPwdFirst => GetLanguageResource("InputNewPwdFirst", "InputNewPwdFirst");
        public static object _objInputPwdFirst => GetLanguageResource("InputPwdFirst", "InputPwdFirst");
        public static object _objInputUpgradeUrl => GetLanguageResource("InputUpgradeUrl", "InputUpgradeUrl");
        public static object _objIsOff => GetLanguageResource("IsOff", "IsOff");
        public static object _objIsOn => GetLanguageResource("IsOn", "IsOn");
        public static object _objIsRecording => GetLanguageResource("IsRecording", "IsRecording");
        public static object _objLBR => GetLanguageResource("LBR", "LBR");
        /// <summary>
        /// Only the number 3 of the LastExceptionNote keys has a property here.
        /// </summary>
        public static object _objLastExceptionNote3 => GetLanguageResource("LastExceptionNote3", "LastExceptionNote3");
        public static object _objLeftMost => GetLanguageResource("LeftMost", "LeftMost");
        public static object _objLocalDevice => GetLanguageResource("LocalDevice", "LocalDevice");
        public static object _objLocalPlaying => GetLanguageResource("LocalPlaying", "LocalPlaying");
        public static object _objLock => GetLanguageResource("Lock", "Lock");
        public static object _objLockByAccessFail => GetLanguageResource("LockByAccessFail", "LockByAccessFail");
        /// <summary>
        /// The LogContent keys with properties here are 0 and 3 to 8; reading any other number
        /// takes a new property.
        /// </summary>
        public static object _objLogContent0 => GetLanguageResource("LogContent0", "LogContent0");
        public static object _objLogContent3 => GetLanguageResource("LogContent3", "LogContent3");
        public static object _objLogContent4 => GetLanguageResource("LogContent4", "LogContent4");
        public static object _objLogContent5 => GetLanguageResource("LogContent5", "LogContent5");
        public static object _objLogContent6 => GetLanguageResource("LogContent6", "LogContent6");
        public static object _objLogContent7 => GetLanguageResource("LogContent7", "LogContent7");
        public static object _objLogContent8 => GetLanguageResource("LogContent8", "LogContent8");
        public static object _objLogQuery => GetLanguageResource("LogQuery", "LogQuery");
        /// <summary>
        /// Login, Logout and the login results are short UI words; like all _obj texts they are
        /// returned as objects, ready to be assigned where the UI accepts object content.
        /// </summary>
        public static object _objLogin => GetLanguageResource("Login", "Login");
        public static object _objLoginDevNoPermit => GetLanguageResource("LoginDevNoPermit", "LoginDevNoPermit");
        public static object _objLoginFail => GetLanguageResource("LoginFail", "LoginFail");
        public static object _objLoginOK => GetLanguageResource("LoginOK", "LoginOK");
        public static object _objLogout => GetLanguageResource("Logout", "Logout");
        /// <summary>
        /// A password-rule text for low-power devices, read from its own key and independent of the
        /// other password texts.
        /// </summary>
        public static object _objLowPowerDevPasswordRegx => GetLanguageResource("LowPowerDevPasswordRegx", "LowPowerDevPasswordRegx");
        public static object _objMailAccountRegx => GetLanguageResource("MailAccountRegx", "MailAccountRegx");
        public static object _objMailName => GetLanguageResource("MailName", "MailName");
        public static object _objMailPasswordRegx => GetLanguageResource("MailPasswordRegx", "MailPasswordRegx");
        public static object _objMailPort => GetLanguageResource("MailPort", "MailPort");
        /// <summary>
        /// MailReceiver1 to MailReceiver4 are four independent keys, one for each receiver slot
        /// label.
        /// </summary>
        public static object _objMailReceiver1 => GetLanguageResource("MailReceiver1", "MailReceiver1");
        public static object _objMailReceiver2 => GetLanguageResource("MailReceiver2", "MailReceiver2");
        public static object _objMailReceiver3 => GetLanguageResource("MailReceiver3", "MailReceiver3");
        public static object _objMailReceiver4 => GetLanguageResource("MailReceiver4", "MailReceiver4");
        public static object _objMailSender => GetLanguageResource("MailSender", "MailSender");
        public static object _objMailServerRegx => GetLanguageResource("MailServerRegx", "MailServerRegx");
        /// <summary>
        /// The MailTestResult keys with properties here are 2 to 9 and 64 to 78. The text for a
        /// result number comes only from a property declared for that number; nothing here turns a
        /// number into a key.
        /// </summary>
        public static object _objMailTestResult2 => GetLanguageResource("MailTestResult2", "MailTestResult2");
        public static object _objMailTestResult3 => GetLanguageResource("MailTestResult3", "MailTestResult3");
        public static object _objMailTestResult4 => GetLanguageResource("MailTestResult4", "MailTestResult4");
        public static object _objMailTestResult5 => GetLanguageResource("MailTestResult5", "MailTestResult5");
        public static object _objMailTestResult6 => GetLanguageResource("MailTestResult6", "MailTestResult6");
        /// <summary>
        /// The high-numbered MailTestResult keys follow the same pattern; a result number with no
        /// property here has no text in this class.
        /// </summary>
        public static object _objMailTestResult64 => GetLanguageResource("MailTestResult64", "MailTestResult64");
        public static object _objMailTestResult65 => GetLanguageResource("MailTestResult65", "MailTestResult65");
        public static object _objMailTestResult66 => GetLanguageResource("MailTestResult66", "MailTestResult66");
        public static object _objMailTestResult67 => GetLanguageResource("MailTestResult67", "MailTestResult67");
        public static object _objMailTestResult68 => GetLanguageResource("MailTestResult68", "MailTestResult68");
        public static object _objMailTestResult69 => GetLanguageResource("MailTestResult69", "MailTestResult69");
        public static object _objMailTestResult7 => GetLanguageResource("MailTestResult7", "MailTestResult7");
        public static object _objMailTestResult70 => GetLanguageResource("MailTestResult70", "MailTestResult70");
        public static object _objMailTestResult71 => GetLanguageResource("MailTestResult71", "MailTestResult71");
        public static object _objMailTestResult72 => GetLanguageResource("MailTestResult72", "MailTestResult72");
        public static object _objMailTestResult73 => GetLanguageResource("MailTestResult73", "MailTestResult73");
        public static object _objMailTestResult74 => GetLanguageResource("MailTestResult74", "MailTestResult74");
        public static object _objMailTestResult75 => GetLanguageResource("MailTestResult75", "MailTestResult75");
        public static object _objMailTestResult76 => GetLanguageResource("MailTestResult76", "MailTestResult76");
        public static object _objMailTestResult77 => GetLanguageResource("MailTestResult77", "MailTestResult77");
        public static object _objMailTestResult78 => GetLanguageResource("MailTestResult78", "MailTestResult78");
        public static object _objMailTestResult8 => GetLanguageResource("MailTestResult8", "MailTestResult8");
        public static object _objMailTestResult9 => GetLanguageResource("MailTestResult9", "MailTestResult9");
        public static object _objManualRecord => GetLanguageResource("ManualRecord", "ManualRecord");
        public static object _objMask => GetLanguageResource("Mask", "Mask");
        /// <summary>
        /// A limit notice; the number it refers to is not supplied here, so any count shown comes
        /// from the dictionary text or from the caller.
        /// </summary>
        public static object _objMaxPresetNum => GetLanguageResource("MaxPresetNum", "MaxPresetNum");
        public static object _objModifyAccount => GetLanguageResource("ModifyAccount", "ModifyAccount");
        public static object _objMotionDetectionNWord => GetLanguageResource("MotionDetectionNWord", "MotionDetectionNWord");
        public static object _objMoveTo => GetLanguageResource("MoveTo", "MoveTo");
        public static object _objMyCloudService => GetLanguageResource("MyCloudService", "MyCloudService");
        public static object _objNVRChanNoIPC => GetLanguageResource("NVRChanNoIPC", "NVRChanNoIPC");
        /// <summary>
        /// NVR disk labels ESATA, SATA and U are separate keys, next to the disk state and type
        /// keys near the top.
        /// </summary>
        public static object _objNVRDiskESATA => GetLanguageResource("NVRDiskESATA", "NVRDiskESATA");
        public static object _objNVRDiskSATA => GetLanguageResource("NVRDiskSATA", "NVRDiskSATA");
        public static object _objNVRDiskU => GetLanguageResource("NVRDiskU", "NVRDiskU");
        /// <summary>
        /// NVREmailTestErr1 to NVREmailTestErr3 are independent of the MailTestResult keys above,
        /// with their own numbering.
        /// </summary>
        public static object _objNVREmailTestErr1 => GetLanguageResource("NVREmailTestErr1", "NVREmailTestErr1");
        public static object _objNVREmailTestErr2 => GetLanguageResource("NVREmailTestErr2", "NVREmailTestErr2");
        public static object _objNVREmailTestErr3 => GetLanguageResource("NVREmailTestErr3", "NVREmailTestErr3");
        public static object _objNVRMainStream => GetLanguageResource("NVRMainStream", "NVRMainStream");
        public static object _objNVRName => GetLanguageResource("NVRName", "NVRName");
        public static object _objNVRNoIPC => GetLanguageResource("NVRNoIPC", "NVRNoIPC");
        public static object _objNVRPlaying => GetLanguageResource("NVRPlaying", "NVRPlaying");
        public static object _objNVRStatusBackupDisk => GetLanguageResource("NVRStatusBackupDisk", "NVRStatusBackupDisk");
        public static object _objNVRStatusRecordDisk => GetLanguageResource("NVRStatusRecordDisk", "NVRStatusRecordDisk");
        public static object _objNVRStatusUnformatted => GetLanguageResource("NVRStatusUnformatted", "NVRStatusUnformatted");
        public static object _objNVRSubStream => GetLanguageResource("NVRSubStream", "NVRSubStream");
        public static object _objNVRUnsupportPrivacy => GetLanguageResource("NVRUnsupportPrivacy", "NVRUnsupportPrivacy");
        /// <summary>
        /// A format error for a network port, read like any other message.
        /// </summary>
        public static object _objNetPortErrorFormat => GetLanguageResource("NetPortErrorFormat", "NetPortErrorFormat");
        public static object _objNoFreeSpace => GetLanguageResource("NoFreeSpace", "NoFreeSpace");
        public static object _objNoRecordTypeSelected => GetLanguageResource("NoRecordTypeSelected", "NoRecordTypeSelected");
        public static object _objNoSd => GetLanguageResource("NoSd", "NoSd");
        public static object _objNone => GetLanguageResource("None", "None");
        public static object _objNoneSD => GetLanguageResource("NoneSD", "NoneSD");
        public static object _objNopermittion => GetLanguageResource("Nopermittion", "Nopermittion");
        public static object _objNormalUserRegx => GetLanguageResource("NormalUserRegx", "NormalUserRegx");
        public static object _objNotConnected => GetLanguageResource("NotConnected", "NotConnected");
        public static object _objNotRecording => GetLanguageResource("NotRecording", "NotRecording");
        public static object _objNotice => GetLanguageResource("Notice", "Notice");
        public static object _objOnlineUpgrading => GetLanguageResource("OnlineUpgrading", "OnlineUpgrading");
        public static object _objOnvifPort => GetLanguageResource("OnvifPort", "OnvifPort");
        /// <summary>
        /// OnvifPortErr1 to OnvifPortErr6 are six independent keys; nothing here maps one port
        /// problem to one key.
        /// </summary>
        public static object _objOnvifPortErr1 => GetLanguageResource("OnvifPortErr1", "OnvifPortErr1");
        public static object _objOnvifPortErr2 => GetLanguageResource("OnvifPortErr2", "OnvifPortErr2");
        public static object _objOnvifPortErr3 => GetLanguageResource("OnvifPortErr3", "OnvifPortErr3");
        public static object _objOnvifPortErr4 => GetLanguageResource("OnvifPortErr4", "OnvifPortErr4");
        public static object _objOnvifPortErr5 => GetLanguageResource("OnvifPortErr5", "OnvifPortErr5");
        public static object _objOnvifPortErr6 => GetLanguageResource("OnvifPortErr6", "OnvifPortErr6");
        /// <summary>
        /// Generic operation messages: OperateInputError, OperateIsEmpty and OperatePathError are
        /// separate keys.
        /// </summary>
        public static object _objOperateInputError => GetLanguageResource("OperateInputError", "OperateInputError");
        public static object _objOperateIsEmpty => GetLanguageResource("OperateIsEmpty", "OperateIsEmpty");
        public static object _objOperatePathError => GetLanguageResource("OperatePathError", "OperatePathError");
        public static object _objOperator => GetLanguageResource("Operator", "Operator");
        public static object _objOtherDevName => GetLanguageResource("OtherDevName", "OtherDevName");
        public static object _objOutlookReceiver1CannotEmpty => GetLanguageResource("OutlookReceiver1CannotEmpty", "OutlookReceiver1CannotEmpty");
        /// <summary>
        /// A P2P notice, read from its own key like all the others.
        /// </summary>
        public static object _objP2POffNotice => GetLanguageResource("P2POffNotice", "P2POffNotice");
        public static object _objP2PPort => GetLanguageResource("P2PPort", "P2PPort");
        public static object _objP2PSetOkNReboot => GetLanguageResource("P2PSetOkNReboot", "P2PSetOkNReboot");
        public static object _objPTZ => GetLanguageResource("PTZ", "PTZ");
        public static object _objPairDevNotice => GetLanguageResource("PairDevNotice", "PairDevNotice");
        public static object _objParamsErr => GetLanguageResource("ParamsErr", "ParamsErr");
        public static object _objPasswordRegx => GetLanguageResource("PasswordRegx", "PasswordRegx");
        /// <summary>
        /// A playback permission notice; the permission check itself is not in this class.
        /// </summary>
        public static object _objPbNeedsDevAdminPri => GetLanguageResource("PbNeedsDevAdminPri", "PbNeedsDevAdminPri");
        public static object _objPetDetection => GetLanguageResource("PetDetection", "PetDetection");
        public static object _objPicture => GetLanguageResource("Picture", "Picture");
        public static object _objPlayback => GetLanguageResource("Playback", "Playback");
        public static object _objPlaybackSwitchNotice => GetLanguageResource("PlaybackSwitchNotice", "PlaybackSwitchNotice");
        public static object _objPort => GetLanguageResource("Port", "Port");
        public static object _objPresetDelNotice => GetLanguageResource("PresetDelNotice", "PresetDelNotice");
        /// <summary>
        /// PresetDeleteError1 to PresetDeleteError3 are three independent keys, read separately.
        /// </summary>
        public static object _objPresetDeleteError1 => GetLanguageResource("PresetDeleteError1", "PresetDeleteError1");
        public static object _objPresetDeleteError2 => GetLanguageResource("PresetDeleteError2", "PresetDeleteError2");
        public static object _objPresetDeleteError3 => GetLanguageResource("PresetDeleteError3", "PresetDeleteError3");
        /// <summary>
        /// The three privilege names are separate from the Admin, Operator and Visitor words
        /// elsewhere, so both sets need entries in every language file.
        /// </summary>
        public static object _objPrivAdministrator => GetLanguageResource("PrivAdministrator", "PrivAdministrator");
        public static object _objPrivOperator => GetLanguageResource("PrivOperator", "PrivOperator");
        public static object _objPrivVisitor => GetLanguageResource("PrivVisitor", "PrivVisitor");
        /// <summary>
        /// The RTMP keys mix "Rtmp" and "RTMP" casing, and each property passes its own spelling.
        /// Keys are compared exactly, so the dictionary entries must use the same casing, for
        /// example RtmpCodeMaxLenNotice but RTMPLiveStreamingNotice.
        /// </summary>
        public static object _objRtmpCodeMaxLenNotice => GetLanguageResource("RtmpCodeMaxLenNotice", "RtmpCodeMaxLenNotice");
        public static object _objRTMPLiveStreamingNotice => GetLanguageResource("RTMPLiveStreamingNotice", "RTMPLiveStreamingNotice");
        public static object _objRtmpNameMaxLenNotice => GetLanguageResource("RtmpNameMaxLenNotice", "RtmpNameMaxLenNotice");
        public static object _objRTMPRegexFailNotice => GetLanguageResource("RTMPRegexFailNotice", "RTMPRegexFailNotice");
        public static object _objRTMPServerBlockNotice => GetLanguageResource("RTMPServerBlockNotice", "RTMPServerBlockNotice");
        public static object _objRTMPSolutionFHDNotice => GetLanguageResource("RTMPSolutionFHDNotice", "RTMPSolutionFHDNotice");
        public static object _objRTMPSolutionHDNotice => GetLanguageResource("RTMPSolutionHDNotice", "RTMPSolutionHDNotice");
        public static object _objRTMPSolutionQHDNotice => GetLanguageResource("RTMPSolutionQHDNotice", "RTMPSolutionQHDNotice");
        public static object _objRTMPSolutionUHDNotice => GetLanguageResource("RTMPSolutionUHDNotice", "RTMPSolutionUHDNotice");
        public static object _objRTMPStopLiveNotice => GetLanguageResource("RTMPStopLiveNotice", "RTMPStopLiveNotice");
        public static object _objRTMPUrlEmptyNotice => GetLanguageResource("RTMPUrlEmptyNotice", "RTMPUrlEmptyNotice");
        public static object _objRtmpUrlMaxLenNotice => GetLanguageResource("RtmpUrlMaxLenNotice", "RtmpUrlMaxLenNotice");
        public static object _objRTMPUrlRepeatedNotice => GetLanguageResource("RTMPUrlRepeatedNotice", "RTMPUrlRepeatedNotice");
        /// <summary>
        /// RUIDF notices for adding, connecting and uploading are three separate keys.
        /// </summary>
        public static object _objRUIDFAddNotice => GetLanguageResource("RUIDFAddNotice", "RUIDFAddNotice");
        public static object _objRUIDFConnectNotice => GetLanguageResource("RUIDFConnectNotice", "RUIDFConnectNotice");
        public static object _objRUIDFUploadNotice => GetLanguageResource("RUIDFUploadNotice", "RUIDFUploadNotice");
        public static object _objReInputNewPwdFirst => GetLanguageResource("ReInputNewPwdFirst", "ReInputNewPwdFirst");
        public static object _objReachMaxNumberNotice => GetLanguageResource("ReachMaxNumberNotice", "ReachMaxNumberNotice");
        public static object _objReboot => GetLanguageResource("Reboot", "Reboot");
        public static object _objRecord => GetLanguageResource("Record", "Record");
        /// <summary>
        /// The Record notices here cover no device, no date, no path and no type, one key each.
        /// </summary>
        public static object _objRecordNoDeviceSelected => GetLanguageResource("RecordNoDeviceSelected", "RecordNoDeviceSelected");
        public static object _objRecordSetWithNoDate => GetLanguageResource("RecordSetWithNoDate", "RecordSetWithNoDate");
        public static object _objRecordSetWithNoPath => GetLanguageResource("RecordSetWithNoPath", "RecordSetWithNoPath");
        public static object _objRecordSetWithNoType => GetLanguageResource("RecordSetWithNoType", "RecordSetWithNoType");
        public static object _objRepeatedNameNotice => GetLanguageResource("RepeatedNameNotice", "RepeatedNameNotice");
        public static object _objReputPasswordNotOK => GetLanguageResource("ReputPasswordNotOK", "ReputPasswordNotOK");
        public static object _objReset => GetLanguageResource("Reset", "Reset");
        public static object _objRestore => GetLanguageResource("Restore", "Restore");
        public static object _objRightMost => GetLanguageResource("RightMost", "RightMost");
        /// <summary>
        /// SD-card words appear under several keys (SD, SDNotExits, SdPlaying, HasSd, NoSd,
        /// NoneSD); each is looked up on its own and the casing must match the dictionary.
        /// </summary>
        public static object _objSD => GetLanguageResource("SD", "SD");
        public static object _objSDNotExits => GetLanguageResource("SDNotExits", "SDNotExits");
        public static object _objSaveCruiseFirst => GetLanguageResource("SaveCruiseFirst", "SaveCruiseFirst");
        public static object _objSchedule => GetLanguageResource("Schedule", "Schedule");
        public static object _objScheduleRecord => GetLanguageResource("ScheduleRecord", "ScheduleRecord");
        public static object _objSdPlaying => GetLanguageResource("SdPlaying", "SdPlaying");
        public static object _objSelDevFirst => GetLanguageResource("SelDevFirst", "SelDevFirst");
        public static object _objSelectAFile => GetLanguageResource("SelectAFile", "SelectAFile");
        public static object _objSelectRTMPNotice => GetLanguageResource("SelectRTMPNotice", "SelectRTMPNotice");
        public static object _objSelectUpdateFile => GetLanguageResource("SelectUpdateFile", "SelectUpdateFile");
        public static object _objSetup => GetLanguageResource("Setup", "Setup");
        public static object _objShareDevNotSupportPb => GetLanguageResource("ShareDevNotSupportPb", "ShareDevNotSupportPb");
        /// <summary>
        /// Snapshot labels and the SnapTimeNotSet notice are separate keys.
        /// </summary>
        public static object _objSnapInterval => GetLanguageResource("SnapInterval", "SnapInterval");
        public static object _objSnapShot => GetLanguageResource("SnapShot", "SnapShot");
        public static object _objSnapTimeNotSet => GetLanguageResource("SnapTimeNotSet", "SnapTimeNotSet");
        public static object _objSound => GetLanguageResource("Sound", "Sound");
        public static object _objSoundDetectionNWord => GetLanguageResource("SoundDetectionNWord", "SoundDetectionNWord");
        public static object _objStreamBalance => GetLanguageResource("StreamBalance", "StreamBalance");
        /// <summary>
        /// Stream-quality words StreamBalance to StreamUserDefine are one key each; the
        /// RTMPSolution notices above are a different set.
        /// </summary>
        public static object _objStreamFHD => GetLanguageResource("StreamFHD", "StreamFHD");
        public static object _objStreamHD => GetLanguageResource("StreamHD", "StreamHD");
        public static object _objStreamQHD => GetLanguageResource("StreamQHD", "StreamQHD");
        public static object _objStreamSmooth => GetLanguageResource("StreamSmooth", "StreamSmooth");
        public static object _objStreamUserDefine => GetLanguageResource("StreamUserDefine", "StreamUserDefine");
        public static object _objSuccess => GetLanguageResource("Success", "Success");
        public static object _objTalk => GetLanguageResource("Talk", "Talk");
        public static object _objTalkOpendByOthers => GetLanguageResource("TalkOpendByOthers", "TalkOpendByOthers");
        public static object _objTime => GetLanguageResource("Time", "Time");
        /// <summary>
        /// Time-related notices; TimeMaxUnSelectInterval is one key, with no number filled in by
        /// this class.
        /// </summary>
        public static object _objTimeMaxUnSelectInterval => GetLanguageResource("TimeMaxUnSelectInterval", "TimeMaxUnSelectInterval");
        public static object _objTimeout => GetLanguageResource("Timeout", "Timeout");
        public static object _objTopMost => GetLanguageResource("TopMost", "TopMost");
        public static object _objTourist => GetLanguageResource("Tourist", "Tourist");
        /// <summary>
        /// The UID and user-name rule texts, like the other Regx texts, are read as plain
        /// resources.
        /// </summary>
        public static object _objUIDRegx => GetLanguageResource("UIDRegx", "UIDRegx");
        public static object _objUnlock => GetLanguageResource("Unlock", "Unlock");
        public static object _objUnsupport => GetLanguageResource("Unsupport", "Unsupport");
        public static object _objUpgrade => GetLanguageResource("Upgrade", "Upgrade");
        public static object _objUserCancel => GetLanguageResource("UserCancel", "UserCancel");
        public static object _objUserName => GetLanguageResource("UserName", "UserName");
        public static object _objUserNameRegx => GetLanguageResource("UserNameRegx", "UserNameRegx");
        /// <summary>
        /// VBR, CBR and LBR are three separate keys for the bitrate-mode words.
        /// </summary>
        public static object _objVBR => GetLanguageResource("VBR", "VBR");
        public static object _objVMSRuning => GetLanguageResource("VMSRuning", "VMSRuning");
        public static object _objVMSTitle => GetLanguageResource("VMSTitle", "VMSTitle");
        public static object _objVertical => GetLanguageResource("Vertical", "Vertical");
        public static object _objVideo => GetLanguageResource("Video", "Video");
        public static object _objVideoChannel => GetLanguageResource("VideoChannel", "VideoChannel");
        public static object _objVisitor => GetLanguageResource("Visitor", "Visitor");
        /// <summary>
        /// The Wi-Fi security names WEP, WPA, WPA2 and WPAEx are resource texts too, so a language
        /// file can relabel them; when no entry exists, each shows its key name.
        /// </summary>
        public static object _objWEP => GetLanguageResource("WEP", "WEP");
        public static object _objWPA => GetLanguageResource("WPA", "WPA");
        public static object _objWPA2 => GetLanguageResource("WPA2", "WPA2");
        public static object _objWPAEx => GetLanguageResource("WPAEx", "WPAEx");
        /// <summary>
        /// Wi-Fi and generic wait texts close the list; each is one independent lookup.
        /// </summary>
        public static object _objWaitAWhile => GetLanguageResource("WaitAWhile", "WaitAWhile");
        public static object _objWiFiConnErr => GetLanguageResource("WiFiConnErr", "WiFiConnErr");
        public static object _objWiFiName => GetLanguageResource("WiFiName", "WiFiName");
        public static object _objWiFiPasswordRegx => GetLanguageResource("WiFiPasswordRegx", "WiFiPasswordRegx");
        /// <summary>
        /// The last property follows the same rule as every _obj text: a fresh lookup on each read,
        /// with the key name shown when no merged dictionary defines it.
        /// </summary>
        public static object _objWiFiTestSucc => GetLanguageResource("WiFiTestSucc", "WiFiTestSucc");
        #endregion
    }
}

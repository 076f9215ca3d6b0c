#pragma warning disable CS1591

namespace CynoNia.Defines {
    public enum DevConnectStatus
    {
        NoneSet = 0,
        IsOnline = 1,
        IsConnecting = 2,
        IsOffline = 3
    }

    /// <summary>
    /// Values run from 0 as the default, through 1 once a refresh is required, to 2 after it has
    /// been done.
    /// </summary>
    public enum DevPrivilegeUIStatus
    {
        IniteStatus = 0,
        NeedRefreshStatus = 1,
        HasRefreshedStatus = 2
    }

    /// <summary>
    /// Only Published has an explicit value, so Owned is 1 and Released is 2. Inserting a member
    /// before Released renumbers it.
    /// </summary>
    public enum DevPublishStatus
    {
        Published = 0,
        Owned,
        Released
    }

    /// <summary>
    /// Each settings area is bracketed by a header entry and an "_End" entry, and every menu item
    /// lies strictly between them. A group can therefore be tested as header &lt; value &lt;
    /// header_End. A new item must go inside its pair, and since the values are consecutive, adding
    /// one means renumbering every later entry.
    /// </summary>
    public enum DeviceSetupMenu
    {
        // Basic Setting
        None = 0,
        BasicSetting = 1,
        CameraName = 2,
        DeviceTime = 3,
        DeviceAutoTimer = 4,
        UserAccounts = 5,
        StatusLight = 6,
        VoicePrompt = 7,
        AudioAcquisition = 8,
        BasicSetting_End = 9,


        // Status Setting
        StatusSetting = 10,
        DevInformation = 11,
        DevStatus = 12,
        UserAccess = 13,
        IPCLogs = 14,
        StatusSetting_End = 15,


        //Network Setting
        NetworkSetting = 16,
        DevIP = 17,
        DevWiFi = 18,
        DevDDNS = 19,
        DevUPnp = 20,
        DevPort = 21,
        DevMail = 22,
        DevFtp = 23,
        DevP2P = 24,
        DevOnvif = 25,
        DevWiFiExtend = 26,
        DevWiFiTestExtend = 27,
        
        /// <summary>
        /// Placed after the extended WiFi entries but still before NetworkSetting_End, so it falls
        /// within the network range.
        /// </summary>
        IntelligentSpeaker = 28,
        NetworkSetting_End = 29,


        //Video Setting
        VideoSetting = 30,
        VideoEncode = 31,
        ScreenDisplay = 32, // OSD.
        PrivacyZone = 33, 
        SnapShot = 34,
        IRLED = 35,
        WDR = 36,
        HDR = 37,
        NAASet = 38,
        RTMPSet = 39,
        NVRSwitch = 40,
        ColorAdjustment = 41,
        MirrorFlip = 42,
        PowerMode = 43,
        ColorAdjustmentEx = 44,
        VideoSetting_End = 45,


        //Detector Setting
        DetectorSetting = 46,
        SmartDetect = 47,
        RadarDetect = 48,
        MotionDetect = 49,
        SoundDetect = 50,
        AlarmPush = 51,
        IODetect = 52,
        IODetectEx = 53,
        PIRArea = 54,
        AlarmLinkage = 55,
        HumanTrack = 56,
        LowPowerDevMac = 57,
        AutoTrack = 58,
        DetectorSetting_End = 59,

        //PTZ Setting
        PTZSetting = 60,
        PTZParams = 61, //PTZ basic settings, auto patrol, clean, horizontal and linear flip, PTZ initial position
        CruiseSet = 62,
        CruiseGetExtend = 63,
        CruiseSetExtend = 64,
        CruiseDelExtend = 65,
        ResetFocus = 66,

        PTZSetting_End = 67,

        //RecordSetting
        RecordSetting = 68,
        StorageManage = 69,
        AlarmRecord = 70,
        DevCloudSrv = 71,
        ScheduleRecord = 72,
        FormatSDCardExtend = 73,
        SDCardManageExtend = 74,
        RecordSetting_End = 75,

        //SystemSetting
        SystemSetting = 76,
        BackupAndRestore = 77,
        SystemUpgrade = 78,
        SystemOnlineUpgrade = 79,
        PatchInstall = 80,
        FactoryReset = 81,
        RebootDevice = 82,
        SystemSetting_End = 83,

        //IPC Manage
        NVRBasicSetting = 84,
        NVRInformation = 85,
        NVRTime = 86,
        NVRIP = 87,
        NVRPort = 88,
        NVRMail = 89,
        NVRFtp = 90,
        NVRBasicSetting_End = 91,
        NVRManager = 92,
        NVRAccount = 93,
        NVRIPCamera = 94,
        NVRHardDisk = 95,
        NVRLogs = 96,
        NVRManager_End = 97,
        //NVRSettings
        NVRApplication = 98,
        NVRDetection = 99,
        NVRSchedule = 100,
        NVRChannelSelection = 101,
        NVROtherAlarm = 102,
        NVRHDDAlarm = 103,
        NVRVideoAlarm = 104,
        NVROSD = 105,
        NVRVideoEncode = 106,
        NVRRecord = 107,
        NVRChanColorAdjust = 108,
        NVRIRLED = 109,
        NVRApplication_End = 110,
        //NVROtherSettings
        NVRSystemSet = 111,
        NVRFactorySet = 112,
        NVRBackupRestore = 113,
        NVRPatch = 114,
        NVRUpgrade = 115,
        NVROnlineUpgrade = 116,
        NVRChanLocalUpgrade = 117,
        NVRChannelOnlineUpgrade = 118,
        NVRReboot = 119,
        NVRAutoRestore = 120,
        NVRSystemSet_End = 121,
    }

    /// <summary>
    /// Numbers in the member names follow the values only where an explicit assignment sets them.
    /// Gaps such as 9, 148, 149, 312, 334 and 337 are never assigned, so a name that skips a number
    /// needs its own assignment.
    /// </summary>
    public enum DevBatchExcuteCmdType
    {
        None,
        TRItem1OutLook,
        TRItem2Electric,
        TRItem3SelectTest,
        TRItem4Search,
        TRItem5Image,
        TRItem6SetNorvenixPwd,
        TRItem7Reboot,
        TRItem8Reset,

        /// <summary>
        /// Explicit, because after TRItem8Reset the implicit count would otherwise continue at 9.
        /// </summary>
        TRItem10NightVision = 10,

        TRItem102Mac = 102,
        TRItem103Uid,
        TRItem104DDNS,
        TRItem105AppFirmware,
        TRItem106SysFirmware,
        TRItem107PTZLeftUp,
        TRItem108PTZLeftDown,
        TRItem109PTZRightDown,
        TRItem110PTZRightUp,
        TRItem111PTZLeft,
        TRItem112PTZRight,
        TRItem113PTZUp,
        TRItem114PTZDown,
        TRItem115PTZReset,
        TRItem116PTZHorizontalCruise,
        TRItem117PTZVerticalCruise,
        TRItem118PTZSelfCruise,
        TRItem119PTZStop,
        TRItem120SyncTime,
        TRItem121AudioOn,
        TRItem122AudioOff,
        TRItem123TalkOn,
        TRItem124TalkOff,
        TRItem125OpenIRLed,
        TRItem126CloseIRLed,
        TRItem127AutoIRLed,
        TRItem128SetSD,
        TRItem129MotionDtectOn,
        TRItem130AlarmState,
        TRItem131DetectSD,
        TRItem132MotionDetectOff,
        TRItem133MirrorOn,
        TRItem134FlipOn,
        TRItem135MirrorOff,
        TRItem136FlipOff,
        TRItem137PirOn,
        TRItem138PirOff,
        TRItem139IODetectOn,
        TRItem140IODetectOff,
        TRItem141ActiveDetectOn,
        TRItem142ActiveDetectOff,
        TRItem143LicenseOn,
        TRItem144CloseAllLights,
        TRItem145FullColorOn,
        TRItem146FullColorOff,
        TRItem147AutoFullColorOrIRLed,

        /// <summary>
        /// 150 is assigned on purpose. Without it, the value would follow
        /// TRItem147AutoFullColorOrIRLed as 148.
        /// </summary>
        TRItem150SetWiFi = 150,

        //IPC configuration parameter setting.
        TRItem153Set50HZ = 153,
        TRItem154Set60HZ,
        TRItem155OutdoorMode,
        TRItem156Set960P,
        TRItem157Set720P,
        TRItem158Set1080P,
        TRItem159Reset1080P,
        /// <summary>
        /// Both the implicit count and this assignment land on 160, so TRItemSetResolution keeps
        /// 160 even if a member is inserted above it.
        /// </summary>
        TRItemSetResolution = 160,

        TRItem301ZoomIn = 301,
        TRItem302ZoomOut,
        TRItem303AudioDetectOn,
        TRItem304AudioDetectOff,
        TRItem305TemperatureOn,
        TRItem306TemperatureOff,
        TRItem307GetTemperature,
        TRItem308PlayMusic,
        TRItem309StopMusic,
        TRItem310FocusMode,
        TRItem311NormalMode,
        /// <summary>
        /// 312 is skipped, so this value has to be assigned explicitly.
        /// </summary>
        TRItem313HumidityDetectOn = 313,
        TRItem314GetHumidity,
        TRItem315HumidityDetectOff,
        TRItem316LedOn,
        TRItem317LedOff,
        TRItem318IndicatorLightOn,
        TRItem319IndicatorLightOff,
        TRItem320HighDistort,
        TRItem321MidDistort,
        TRItem322LowDistort,
        TRItem323FocusNear,
        TRItem324FocusFar,
        TRItem325LensIndent,

        TRItem326TimeZone = 326,
        TRItem327Frequence,
        TRItem328WhiteLightOn,
        TRItem329WhiteLightOff,

        TRItem330KeyRing = 330,

        TRItem331TwoWayVoiceOn,
        TRItem332TwoWayVoiceOff,
        TRItem333Pir,
        /// <summary>
        /// 334 is skipped. The members before it continue implicitly from TRItem330KeyRing, giving
        /// 331, 332 and 333.
        /// </summary>
        TRItem335LedOn = 335,
        TRItem336LedOff,
        /// <summary>
        /// 337 is skipped, and TRItem339AlarmVoice then follows as 339.
        /// </summary>
        TRItem338BatteryLevel = 338,
        TRItem339AlarmVoice,

        TRItem401BPISImage = 401,
        TRItem402BPISPir,
        TRItem403BPISDisk,
        TRItem404BPISBeep,
        /// <summary>
        /// TRItem405HdrOff is 405, a different value from TRItem424HdrOff further down. Both names
        /// exist, and the two values are not interchangeable.
        /// </summary>
        TRItem405HdrOff,
        TRItem406BatteryDC,

        TRItem407ElectronicBellOn = 407,
        TRItem408ElectronicBellOff,

        TRItem417PirOff = 417,
        TRItem418PirOn,

        /// <summary>
        /// Every member from here on has no explicit value and counts upward from 423.
        /// TRItem424HdrOff is 424, FocusStop is 425, and so on up to AutoPublishNTest at 457.
        /// Inserting or reordering anything in this tail shifts the codes of all later members, so
        /// new commands belong at the end.
        /// </summary>
        TRItem423HdrOn = 423,
        TRItem424HdrOff,
        FocusStop,
        ZoomStop,
        StopCruise,
        LEDSchedule,
        WDROn,
        WDROff,
        VoiceVolume,
        SpeakerVolume,
        BatteryMode,
        FormatSDCard,
        WiFiCheckDBM,
        WiFiThroughput,
        SystemUpgrade,
        PopupDeviceInfo,
        ShowDeviceInfo,
        SetStorageToSDCard,
        SetFullCgiCmd,
        HideDeviceInfo,
        SetToDefaultAccount,
        SetDetection,
        ColorAdjustmentEx,
        Talk,
        DevSetModalConfig,
        DevModalConfig,
        SirenOn,
        SirenOff,
        DormaintImmediately,
        PTZFast,
        PTZNormal,
        PTZSlow,
        PublishAction,
        OneKeyTest,
        AutoPublishNTest
    };
}

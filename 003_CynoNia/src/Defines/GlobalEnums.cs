#pragma warning disable CS1591

namespace CynoNia.Defines {
    public enum DevConnectStatus
    {
        /// <summary>
        /// NoneSet is 0, so a field of this type holds it until something is assigned, because the
        /// default of any enum is its zero value.
        /// </summary>
        NoneSet = 0,
        IsOnline = 1,
        IsConnecting = 2,
        IsOffline = 3,
        /// <summary>
        /// The login was lost after having been up (a device window marks this before IsLogouted).
        /// </summary>
        IsDisconnected = 4,
        /// <summary>
        /// Still down at the next check after IsDisconnected: treated as logged out.
        /// </summary>
        IsLogouted = 5,
        /// <summary>
        /// The device window was closed; no state is shown for it any more.
        /// </summary>
        Closed = 6,
    }

    public enum DevPrivilegeUIStatus
    {
        /// <summary>
        /// IniteStatus is the zero member, so it is also the default for an unassigned field.
        /// </summary>
        IniteStatus = 0,
        NeedRefreshStatus = 1,
        HasRefreshedStatus = 2
    }

    public enum DevPublishStatus
    {
        /// <summary>
        /// Published is explicitly 0 and so is the default; Owned and Released count on to 1 and 2.
        /// </summary>
        Published = 0,
        Owned,
        Released
    }

    /// <summary>
    /// Every member has an explicit number. A section opens with a header value such as
    /// BasicSetting = 1 and closes with an _End value such as BasicSetting_End = 10, so its entries
    /// lie strictly between them (2 to 9). Each header is one more than the previous _End, which
    /// keeps the sections contiguous up to NVRSystemSet_End = 122. Adding an entry therefore means
    /// renumbering every later member.
    /// </summary>
    public enum DeviceSetupMenu
    {
        // Basic Setting
        None = 0,
        /// <summary>
        /// None = 0 sits ahead of the first header, outside any section.
        /// </summary>
        BasicSetting = 1,
        CameraName = 2,
        DeviceTime = 3,
        DeviceAutoTimer = 4,
        UserAccounts = 5,
        StatusLight = 6,
        VoicePrompt = 7,
        AudioAcquisition = 8,
        /// <summary>
        /// Second time menu of the basic settings; it opens the same device time view.
        /// </summary>
        MasterTimeSettings = 9,
        BasicSetting_End = 10,


        // Status Setting
        StatusSetting = 11,
        DevInformation = 12,
        DevStatus = 13,
        UserAccess = 14,
        IPCLogs = 15,
        StatusSetting_End = 16,


        //Network Setting
        NetworkSetting = 17,
        DevIP = 18,
        DevWiFi = 19,
        DevDDNS = 20,
        DevUPnp = 21,
        DevPort = 22,
        DevMail = 23,
        DevFtp = 24,
        DevP2P = 25,
        DevOnvif = 26,
        DevWiFiExtend = 27,
        DevWiFiTestExtend = 28,
        
        /// <summary>
        /// IntelligentSpeaker = 29 comes before NetworkSetting_End = 30, so it falls inside the
        /// network section's range.
        /// </summary>
        IntelligentSpeaker = 29,
        NetworkSetting_End = 30,


        //Video Setting
        VideoSetting = 31,
        VideoEncode = 32,
        ScreenDisplay = 33, // OSD.
        PrivacyZone = 34, 
        SnapShot = 35,
        IRLED = 36,
        WDR = 37,
        HDR = 38,
        NAASet = 39,
        RTMPSet = 40,
        NVRSwitch = 41,
        ColorAdjustment = 42,
        MirrorFlip = 43,
        PowerMode = 44,
        ColorAdjustmentEx = 45,
        VideoSetting_End = 46,


        //Detector Setting
        DetectorSetting = 47,
        SmartDetect = 48,
        RadarDetect = 49,
        MotionDetect = 50,
        SoundDetect = 51,
        AlarmPush = 52,
        IODetect = 53,
        IODetectEx = 54,
        PIRArea = 55,
        AlarmLinkage = 56,
        HumanTrack = 57,
        LowPowerDevMac = 58,
        AutoTrack = 59,
        DetectorSetting_End = 60,

        //PTZ Setting
        PTZSetting = 61,
        PTZParams = 62, //PTZ basic settings, auto patrol, clean, horizontal and linear flip, PTZ initial position
        CruiseSet = 63,
        CruiseGetExtend = 64,
        CruiseSetExtend = 65,
        CruiseDelExtend = 66,
        ResetFocus = 67,

        PTZSetting_End = 68,

        //RecordSetting
        RecordSetting = 69,
        StorageManage = 70,
        AlarmRecord = 71,
        DevCloudSrv = 72,
        ScheduleRecord = 73,
        FormatSDCardExtend = 74,
        SDCardManageExtend = 75,
        RecordSetting_End = 76,

        //SystemSetting
        SystemSetting = 77,
        BackupAndRestore = 78,
        SystemUpgrade = 79,
        SystemOnlineUpgrade = 80,
        PatchInstall = 81,
        FactoryReset = 82,
        RebootDevice = 83,
        SystemSetting_End = 84,

        //IPC Manage
        NVRBasicSetting = 85,
        /// <summary>
        /// NVRBasicSetting = 85 opens the first of four NVR sections that follow the same
        /// header/_End pattern: 85–92, 93–98, 99–111 and 112–122.
        /// </summary>
        NVRInformation = 86,
        NVRTime = 87,
        NVRIP = 88,
        NVRPort = 89,
        NVRMail = 90,
        NVRFtp = 91,
        NVRBasicSetting_End = 92,
        /// <summary>
        /// NVRManager has no heading comment of its own; it opens the section that starts right
        /// after NVRBasicSetting_End = 92.
        /// </summary>
        NVRManager = 93,
        NVRAccount = 94,
        NVRIPCamera = 95,
        NVRHardDisk = 96,
        NVRLogs = 97,
        NVRManager_End = 98,
        //NVRSettings
        NVRApplication = 99,
        NVRDetection = 100,
        NVRSchedule = 101,
        NVRChannelSelection = 102,
        NVROtherAlarm = 103,
        NVRHDDAlarm = 104,
        NVRVideoAlarm = 105,
        NVROSD = 106,
        NVRVideoEncode = 107,
        NVRRecord = 108,
        NVRChanColorAdjust = 109,
        NVRIRLED = 110,
        NVRApplication_End = 111,
        //NVROtherSettings
        NVRSystemSet = 112,
        NVRFactorySet = 113,
        NVRBackupRestore = 114,
        NVRPatch = 115,
        NVRUpgrade = 116,
        NVROnlineUpgrade = 117,
        NVRChanLocalUpgrade = 118,
        NVRChannelOnlineUpgrade = 119,
        NVRReboot = 120,
        NVRAutoRestore = 121,
        NVRSystemSet_End = 122,
    }

    /// <summary>
    /// A member without an explicit number takes the previous value plus one, so gaps appear only
    /// where a number is given. For example, 9 is unused because TRItem10NightVision is set to 10,
    /// and TRItem103Uid through TRItem147AutoFullColorOrIRLed count on from TRItem102Mac = 102 to
    /// 147.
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
        /// TRItemSetResolution is set to 160, which is also the value that counting on from
        /// TRItem159Reset1080P = 159 would give.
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
        /// 312 is unused: TRItem311NormalMode counts on to 311, and this member is set to 313.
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
        /// 334 is unused: TRItem333Pir counts on to 333, and this member is set to 335.
        /// </summary>
        TRItem335LedOn = 335,
        TRItem336LedOff,
        /// <summary>
        /// 337 is unused: TRItem336LedOff is 336, and this member is set to 338.
        /// </summary>
        TRItem338BatteryLevel = 338,
        TRItem339AlarmVoice,

        TRItem401BPISImage = 401,
        TRItem402BPISPir,
        TRItem403BPISDisk,
        TRItem404BPISBeep,
        /// <summary>
        /// TRItem405HdrOff (405) and TRItem424HdrOff (424) are separate members with different
        /// values.
        /// </summary>
        TRItem405HdrOff,
        TRItem406BatteryDC,

        TRItem407ElectronicBellOn = 407,
        TRItem408ElectronicBellOff,

        TRItem417PirOff = 417,
        TRItem418PirOn,

        TRItem423HdrOn = 423,
        TRItem424HdrOff,
        /// <summary>
        /// From here on no member has an explicit number, so FocusStop is 425 and each later member
        /// adds one, ending at AutoPublishNTest = 457. Inserting, removing or reordering any member
        /// in this run changes the numbers of all the members after it.
        /// </summary>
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
        /// <summary>
        /// SystemUpgrade here is 437 and is unrelated to DeviceSetupMenu.SystemUpgrade = 79; the
        /// two belong to different enum types and do not compare without a cast.
        /// </summary>
        SystemUpgrade,
        PopupDeviceInfo,
        ShowDeviceInfo,
        SetStorageToSDCard,
        SetFullCgiCmd,
        HideDeviceInfo,
        SetToDefaultAccount,
        SetDetection,
        /// <summary>
        /// ColorAdjustmentEx here is 445, while DeviceSetupMenu.ColorAdjustmentEx is 45; they share
        /// a name but not a type or a value.
        /// </summary>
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

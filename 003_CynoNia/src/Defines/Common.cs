/*
 * Shared code tables for the VMS client: OEM build codes, UI languages, record search flags, task
 * kinds, video layouts, setup and player operations, playback speeds and paths, input rule kinds
 * and more, plus a TCP keep-alive struct. Apart from the three fields of TcpKeepAlive, nothing
 * here holds state or runs code; the types only fix which number stands for which case. Members
 * with an explicit value keep a fixed code, while the others count up from the member before them,
 * so inserting a member in the middle renumbers every implicit member after it. Where 0 is a named
 * member, it is also what an unset field holds.
 */
using CynoNia.Model.Log;
using CynoNia.Model.Others;
using CynoNia.Model.TaskDispatcher;
using CynoNia.SDK;

namespace CynoNia.Defines
{
    /// <summary>
    /// Values are fixed numeric codes, not ordinals; new members must take an explicit number, and
    /// the list is not kept in numeric order (CYNOLIO sits last with 6540).
    /// </summary>
    public enum VMSOemCode
    {
        /// <summary>
        /// Zero is also what default(VMSOemCode) and an unset field hold, so data that was never
        /// assigned reads as Norvenix rather than as an unknown build.
        /// </summary>
        Norvenix = 0,
        Telralix = 1008,
        BusinessThree = 3000,
        forTest = 5555,
        Smarthome = 6001,
        Elnolor = 6005,
        Brarolor = 6009,
        Dalvomex = 6011,
        LP = 6046,
        Fensania = 6069,
        Pearl = 6071,
        Unit = 6075,
        Bullseye = 6077,

        ALRORIO = 6084,
        BRINETOR = 6086,
        Veldalin = 6102,
        RenroRel=6112,
        Obladex =6115,

        Peanut=6117,
        Evnenor=6129,
        VelroTec=6137,
        GarroTia=6157,
        LUPUS=6165,

        MELRONIA=6170,
        Daldatro = 6185,
        Galrerio = 6187,

        Jalvevex= 6198,
        Belrezo= 6202,
        ObnoDex= 6204,
        Welrevik= 6208,
        SAB= 6235,

        DormeRa = 6237,
        Geo = 6240,
        Drasazo = 6241,
        Viva = 6246,
        Galronex = 6255,

        Dalbenix = 6259,
        Velvelia = 6270,
        TordaVik = 6285,

        Garnenix=6286,
        Pelnerio=6288,
        BRABEZO=6298,
        HomeAlarm=6305,

        Weldator= 6307,
        DORDENOR= 6324,
        Taltanex = 6343,
        Selverel = 6348,

        Evvomex = 6370,
        ATA = 6388,

        Priledor = 6414,
        SOLVADEX = 6416,
        ALDEREX=6430,
        TaldeVan = 6432,
        AlvoTra=6449,
        ESP = 6459,
        Ralvanor=6468,
        CYSANIX = 6475,
        PriveNia=6498,

        Lantetor = 6506,
        UnitEx = 6510,

        Pririlia = 7128,
        WelbeTo = 7174,
        Elvivia= 7180,
        LorriTia= 7189,
        LorraVo = 7437,

        TaltazoIOT = 7448,
        Torvovo = 7574,
        Raldenex=7710,

        Tallero = 7804,
        MiriTra = 7936,
        LorravoCustomer1 = 7960,
        Dalnono = 7964,
        TopStudent = 7965,
        CYNOLIO = 6540,
        NorreLix = 8001,
        /// <summary>
        /// Each code should stay unique: a duplicate number still compiles, but a switch naming
        /// both members fails to compile and ToString may return either name.
        /// </summary>
        SolroRen = 8002,
        /// <summary>
        /// An edition that hides the cloud hint; its code is not known here, so no build is it.
        /// </summary>
        OEM_CODE_WINDY_CLOUD = -1,
        /// <summary>
        /// The public build that sends no OEM code to the cloud; its code is not known here, so no build is it.
        /// </summary>
        JalvirexPublic = -2,
    }

    /// <summary>
    /// LanguageKey可用语种
    /// </summary>
    public enum LocalLanguage
    {
        /// <summary>
        /// Members after this take implicit values counting up by one, so Language_En is 1,
        /// Language_Ru is 13 and kr_ko is 14; adding a language anywhere but the end shifts the
        /// numbers of all languages after it.
        /// </summary>
        Language_None = 0,
        Language_En,
        Language_Zh,
        Language_ZhCHS,
        Language_It,
        Language_Nl,
        Language_Pl,
        Language_De,
        Language_Fr,
        Language_Es,
        Language_Ar,
        Language_Tr,
        Language_Pt,
        Language_Ru,
        kr_ko,
    }

    public enum OemDesignedType
    {
        /// <summary>
        /// An unset OemDesignedType reads as NotOem.
        /// </summary>
        NotOem = 0,
        Torvevex = 1,
        Jalteto = 2,
    };

    public enum VMSCompany
    {
        /// <summary>
        /// Tied to VMSOemCode.Norvenix, so both stay 0; the other members are small indices
        /// unrelated to VMSOemCode numbers.
        /// </summary>
        Norvenix = VMSOemCode.Norvenix,
        /// <summary>
        /// Casting by number does not map same-named members: VMSOemCode.Brarolor is 6009 but
        /// VMSCompany.Brarolor is 2, so (VMSCompany)VMSOemCode.Brarolor gives an unnamed value, and
        /// going between the two needs a name-by-name mapping.
        /// </summary>
        TORROBEX = 1,
        Brarolor = 2,
        Oem = 3,
        Torvovo = 4,
        Lantetor = 5,
        Ambient = 6,
        TopStudent = 7,
        CYNOLIO = 8, 
        NorreLix = 9,
        PR = 10,
        VMSBegin = 11,
    }

    public enum RecordChanAbility
    {
        /// <summary>
        /// The values are single cases, not bits: HasRecord (1) and HasOperatePrivilege (2) cannot
        /// be joined with |, because 3 already means FirstOperateChan.
        /// </summary>
        NoRecord = 0,  /**< 没有录制功能*/
        HasRecord = 1,  /**< 有录制功能*/
        HasOperatePrivilege = 2, /**< 本地录制需要设置权限*/
        FirstOperateChan = 3,
        CHAN_ABILITY_IRRELEVANT = 4,
        Playback = 5,
    }

    /// <summary>
    /// 搜索类型-用于UI.
    /// </summary>
    public enum SearchUIRecordType
    {
        /// <summary>
        /// AllRecord has no bits set, so x.HasFlag(AllRecord) is true for every x and (x &amp;
        /// AllRecord) is always 0; test for it with == instead.
        /// </summary>
        AllRecord = 0,            // 所有录象.
        ScheduleRecord = (1 << 0),    // 定时录象.
        AlarmRecord = (1 << 1),       // 所有类型报警录像.
        ManualRecord = (1 << 2),      // 手动录象.
        /// <summary>
        /// The combined members are unions of the single bits: ScheduleAlarmRecord is 1|2 = 3,
        /// ScheduleManualRecord is 1|4 = 5 and ManualAlarmRecord is 4|2 = 6.
        /// </summary>
        ScheduleAlarmRecord = ScheduleRecord | AlarmRecord,     //定时+报警
        ScheduleManualRecord = ScheduleRecord | ManualRecord,   //定时+手动
        ManualAlarmRecord = ManualRecord | AlarmRecord,         //手动+报警
        /// <summary>
        /// Bits in use are 1, 2, 4, 8, 16 (RecordEGPackage, declared last) and 32; the combinations
        /// below give SEARCH_TYPE_SMARTNALARM 34, SEARCH_TYPE_SMARTNMOTION 40 and
        /// SEARCH_TYPE_ALARMNMOTION 10. A new single type needs a bit not yet taken, such as 64.
        /// </summary>
        SEARCH_TYPE_MOTION = (1 << 3),
        SEARCH_TYPE_SMART = (1 << 5),
        SEARCH_TYPE_SMARTNALARM = SEARCH_TYPE_SMART | AlarmRecord,
        SEARCH_TYPE_SMARTNMOTION = SEARCH_TYPE_SMART | SEARCH_TYPE_MOTION,
        SEARCH_TYPE_ALARMNMOTION = AlarmRecord | SEARCH_TYPE_MOTION,
        RecordEGPackage = (1 << 4),
    }

    public enum VMSLoginPrivilege
    {
        /// <summary>
        /// Admin is 0, so default(VMSLoginPrivilege) and any unset privilege field read as
        /// Privilege_Admin rather than as Privilege_Visitor or Privilege_Tourist.
        /// </summary>
        Privilege_Admin = 0,
        Privilege_Operator = 1,
        Privilege_Visitor = 2,
        Privilege_Tourist = 3,
    }

    /// <summary>
    /// 系统设置菜单
    /// </summary>
    public enum SystemSetupMenu
    {
        None = 0,
        BasicSetting = 1,
        RecordSetting = 2,
        AlarmSetting = 3,
        RecordSchedules = 4,
        AccountSetting = 5,
        GroupSetting = 6,
        ConfigSetting = 7
    }

    /// <summary>
    /// 任务类型列表
    /// </summary>
    public enum VMSTaskType
    {
        /// <summary>
        /// Task kinds are numbered by position from 0, so LoginTask is also the default value; only
        /// DoNothingTask has a fixed number, and any insertion renumbers the tasks below it.
        /// </summary>
        LoginTask,
        AccountTask,
        SetupTask,
        SoundTask,
        RefreshUITask,
        DefaultTask,
        GenerateDevListTask,
        ClearDevListTask,
        ChildProcTask,
        AutoTestTask,
        DevDefaultTask,
        DevConnNoticeTask,
        DevReconnectTask,
        DevAddNoticeTask,
        AccountErrTask,
        PushMsgTask,
        SnapShotTask,
        SnapShotPopupTask,
        SnapShotUITask,
        PlaybackTask,
        PlaybackSearchTask,
        PlaybackDownloadTask,
        RecordTask,
        TalkTask,
        CloseTalkTask,
        VideoTask,
        AudioTask,
        OpenVideoTask,
        PreCloseVideoTask,
        RemoveVideoTask,
        StopLiveThreadTask,
        PTZTask,
        AgeingLoopTask,
        AgeingLoopStopTask,
        AlarmTask,
        DevSearchTask,
        DevStatusTask,
        FocusNextPlayerTask,
        DevSDCardTask,//设备端检查SD卡
        StopAlarmRecordTask, //停止客户端的报警监听
        WhiteLightSetTask,
        WhiteLightGetTask,
        CruisePresetGetTask,
        CruisePresetSetTask,
        PTZGuardGetTask,
        VoiceGetTask,
        VoiceSetTask,
        SirenSetTask,
        VideoColorSetTask,
        HDRSetTask,
        WDRSetTask,

        NightVisionSetTask,
        NightVisionGetTask,
        DevDeleteTask,
        DevResetTask,
        DevRebootTask,
        DevCfgImportCancelTask,
        DevOfflineResearchRecTask,//查询设备端报警录象
        DetectLiveStreamTask,//检测实时流接收情况
        CPUNoticeTask,//中央处理器的通知
        WinBadPlatformTask,//Win10平台比win10低的过渡操作
        LiveCruiseTask, // 实况云台巡航任务-Live p/t cruise task

        VMSUpgradeTask,
        VMSOpenTask,
        VMSPublishNTestTask,
        VMSPublishTask, // 生产工具的独立发布操作
        VMSTestToolTask,
        VMSLogoutTask,
        VMSHideTask,
        VMSExitTask,
        VMSExceptionTask,
        VMSExceptionConfirmTask,
        VMSMissD3DDllTask,
        VMSMissOtherDllTask,
        VMSErrBitVersionTask,
        VMSWaitAWhileMaskTask,

        /// <summary>
        /// Operate_CloudBegin and Operate_CloudEnd bracket the cloud tasks listed between them;
        /// since values are positional, a new cloud task has to be placed between the two markers
        /// to fall inside a Begin &lt; x &lt; End range check.
        /// </summary>
        Operate_CloudBegin,
        CloudGetMsgTask,
        CloudGetMsgPicTask,
        CloudActivateFreeTask,
        CloudRfhAbilityNRecordsTask,
        CloudDownloadRecordsTask,
        CloudMsgTask,
        CloudMsgUITask,
        CloudPushMsgTask,
        CloudUploadDevTask,
        CloudUploadDevNoticeTask,
        CloudRefSrvInfosTask,
        CloudUploadVMSInfoTask,
        Operate_CloudEnd,

        UserConfirmTask,

        RefreshDataBaseToUITask,

        PlayDirectlyAfterIPCConnSuccess,
        VMS_TASK_INIT,
        DevUpdateNameTask,
        DevUpdateMobileCompanyTask,
        DevUpdateIPSetTask,
        UpdateNetParamTask,
        PlaybackDownloadStopTask,
        PlaybackDownloadBackTask,
        UpgradeForce,
        NotifyUpdateAvailable,
        Notify_Uprade_To_Previous_Available,
        PopupA20ExceptionNote,
        OperateA20Exception,
        NotifyDeviceOffline,
        NotifyDeviceOnline,
        NotifyStorageFull,
        WarnningMemoryOverload,
        WarnningKillTaskSelfForModuleStack,
        WarnningKillTaskSelfForCommomn,
        PopupPluginUpdateErr,
        PopupPluginInstallErr,
        TASKTYPE_RTMP_SERVERBLOCK,
        /// <summary>
        /// Fixed at 0x0FFFFFFF (268435455), far above the positional values, so adding tasks above
        /// never makes another member collide with it.
        /// </summary>
        DoNothingTask = 0x0FFFFFFF,
    }

    /// <summary>
    /// 视频布局
    /// </summary>
    public enum VideoListStyle
    {
        // Auto gen.
        _1x1Style ,
        /// <summary>
        /// Layout values are positional: _1x1Style is 0, _1x2Style 1 and so on to _12x12Style at
        /// 15, then the L and M templates at 16 to 20 and the cruise layouts at 21 to 25. The
        /// number therefore says nothing about grid size, and a member inserted mid-list renumbers
        /// all later ones.
        /// </summary>
        _1x2Style ,
        _2x2Style ,
        _2x3Style,
        _3x3Style ,
        _3x4Style,
        _4x4Style ,
        _4x5Style,
        _5x5Style ,
        _5x6Style,
        _6x6Style,
        _8x8Style, // 指定模块.
        _9x9Style,
        _10x10Style,
        _11x11Style,
        _12x12Style,
        // FreeStyle template.
        _L_6Style , // L型布局.
        _L_8Style ,
        _L_10Style ,
        _L_12Style ,
        _M_13Style ,
        CRUISE_SPLIT_1,
        CRUISE_SPLIT_2,
        CRUISE_SPLIT_3,
        CRUISE_WITH_HISTORY_1,
        CRUISE_JUSTONE_FULL,
    }
    public enum VideoListFormat
    {
        _AutoGenVideoList,
        _FreeGenVideoList,//自由模板
        _FreeStyleVideoList, // 自由布局 
    }

    public enum PlayerWndStyle
    {
        FullScreen ,
        UniformScreen,
    }
    /// <summary>
    /// 画面新位置的播放情况
    /// 播放 / 不播放，关闭UI，重置显示为“空画面”
    /// </summary>
    public enum NewestPlayFlag
    {
        /// <summary>
        /// Play is 0, so an unset NewestPlayFlag means the new position plays rather than closing
        /// or resetting.
        /// </summary>
        Play,
        CloseLiveUIOnly,
        ResetToEmpty
    }

    public enum LiveThreadType
    {
        LiveThread = 0,
        RecordThread,
        OtherThread
    }

    /// <summary>
    /// 配置操作类型
    /// </summary>
    public enum SetupOperateType
    {
        GetConfig,
        SaveConfig,
        AddDevAccount,
        ModifyDevAccount,
        DelDevAccount,
        TestMail,
        TestFtp,
        GetCloudAuthCode,
        SaveCloudSrv,
        AcceptCloudSrvAuth,
        ActivateSmartAI,
        PTZSelfTest,
        Reboot,
        FactoryReset,
        AutoReboot,
        PatchInstall,
        PatchUninstall,
        DownloadFirmware,
        UpdateFirmware,
        SetOnlineUpgrade,
        NVROnlineUpgradeWeb,
        NVRChanLocalUpgrade,
        NVRChanOnlineUpgradeWeb,
        BackupConfig,
        ImportConfig,
    }

    public enum TimeSliderColorStyle
    {
        ScheduleTimeColor,
        ManualTimeColor,
        AlarmTimeColor,
        CloudNormalTimeColor,
        CloudMotionTimeColor,
        CloudSoundTimeColor,
        CloudHumanTimeColor,
        CloudOtherTimeColor,
    }

    /// <summary>
    /// 动态生成的界面对象类型.
    /// </summary>
    public enum UIObjectType
    {
        ToggleButtonType, // 触发器按钮
        RadioButtonType,// 单选按钮
        ExpanderType // 伸展.
    }

    public enum ToolBarType
    {
        None,
        LiveBar,
        PlaybackBar,
        CloudIntroduce,
    }

    public enum PublisherMainLogicType
    {
        None=0,
        Publish,
        ManualTest,
        OneKeyTest,
        HistoryListRetryTest,
    }
    public enum PublishTestItemType
    {
        AutoTestBegin,
        ManualTestTalk,
        AutoTestFail,
        AutoTestOK,
        PublishBegin,
        PublishDevConfig,
        PublishUid,
        PublishCheckDevConfig,//配置后再核对
        PublishFail,
        PublishOK,
        TestPTZUp,
        TestPTZDown,
        TestPTZLeft,
        TestPTZRight,
        TestPTZCenter,
        TestDevInformation,
        TestDevTalk,
        TestDevTalkDoorBell,
        TestDevVoice,
        TestLedOn,
        TestLedOff,
        TestWhiteLightOn,
        TestWhiteLightOff,
        TestVerticalCruise,
        TestVoiceVolume,
        TestWDROff,
        TestWDROn,
        TestWiFiCheckDBM,//电量
        TestWiFiDBMThroughput,//吞吐量
        TestDevReset,
        TestSirenOff,
        TestSirenOn,
        TestSyncTime,
        TestSystemUpgrade,
        TestPTZLeftDown,
        TestPTZLeftUp,
        TestPTZRightDown,
        TestPTZRightUp,
        TestReboot,
        TestLEDAuto,
        TestMirrorOff,
        TestMirrorOn,
        TestMotionDetect,
        TestFullColorOff,
        TestFullColorOn,
        TestHDROff,
        TestHDROn,
        TestHorizontalCruise,
        TestFocusFar,
        TestFocusNear,
        TestFormatSDCard,
        TestFullColorAuto,
        TestBatteryMode,
        TestColorAdjustment,
        TestFlipOff,
        TestFlipOn,
        TestWiFi,
        TestResolution,
        TestDevConfigModal,
        TestDormaintImmediately,

    }

    //生产发布结果
    public enum PublishExcuteResult
    {
        /// <summary>
        /// OK is 0, so an unset PublishExcuteResult or default(PublishExcuteResult) reads as
        /// success; a failure has to be assigned explicitly.
        /// </summary>
        OK,
        Fail,
        ScanInputDataError,
        DatabaseConnectionError,
        DatabaseDataError,
        DevConnectionError,
        DevReturnError,
        DevRecheckError,
        DatabaseRewriteError,
    }

    public enum ScanInputType
    {
        SN = 0,
        UID = 1,
        QRCode = 2
    }

    public enum VMSCloseMode
    {
        QuitVMS,
        HideVMS,
        DoNothing
    }

    public enum RecordExtendType
    {
        /// <summary>
        /// H265Stream is 0, so default(RecordExtendType) is H265Stream, not DefaultStream, which
        /// the comment beside it ties to H264.
        /// </summary>
        H265Stream = 0,
        DefaultStream = 1,//默认就是H264
    }

    public enum VMSLoginMode
    {
        LoginSwitch = 0,
        LocalLogin = 1,
        CloudLogin = 2,
    }

    /// <summary>
    /// VMS界面的分类
    /// </summary>
    public enum VMSPageNames
    {
        Live=0,
        LocalPlayback,
        NVRPlayback,
        SdPlayback,
        Cloudlayback,
    };

    public enum IVYPlaybackSpeed
    {
        /// <summary>
        /// Values are positional and not sorted by speed: 0 to 5 are 1x to 32x, where value n plays
        /// at 2^n (IVY_RECORD_PLAY_SPEED_X8 is 3, and 2^3 = 8), and 6 to 8 are the slow rates 1/2,
        /// 1/4 and 1/8. Comparing two speeds by their numbers does not order them by rate once the
        /// slow members are involved.
        /// </summary>
        IVY_RECORD_PLAY_SPEED_X1,/***<1倍速正常回放*/
        IVY_RECORD_PLAY_SPEED_X2,/***<2倍速回放*/
        IVY_RECORD_PLAY_SPEED_X4,/***<4倍速回放*/
        IVY_RECORD_PLAY_SPEED_X8,/***<8倍速回放*/
        IVY_RECORD_PLAY_SPEED_X16,/***<16倍速回放*/
        IVY_RECORD_PLAY_SPEED_X32,/***<32倍速回放*/
        IVY_RECORD_PLAY_SPEED_HALF,/***<1/2倍速回放*/
        IVY_RECORD_PLAY_SPEED_QUARTER,/***<1/4倍速回放*/
        IVY_RECORD_PLAY_SPEED_EIGHTH,/***<1/8倍速回放*/
    };

    /// <summary>
    /// 设备控制请求方式
    /// </summary>
    public enum PlayerOperateType
    {
        /// <summary>
        /// Values run by position from VideoPlay at 0, which is also the default; RemoveDevice is
        /// 11 and the underscore members _Start to _SetIsPBKeyFrame take 12 to 20.
        /// </summary>
        VideoPlay,        //视频播放，
        VideoRefresh,     //首帧刷新、暂停回放、定位刷新
        AudioPlay,        //音频播放
        TalkTask,//对讲任务，必须是实况或音频播放开启状态下
        ScheduleRecord,   //软录像
        Snapshot,         //抓拍
        StopAll,            //关闭播放器内一切操作、释放资源
        IsHiddenBehindTheScenes, //转入后台播放
        IsShownBeforeTheScenes, //置镜前播放
        SwitchStreamMode,//切换主副码流
        SwitchCodecMode,//切换编码格式H264/H265

        RemoveDevice,
        _Start,
        _Stop,
        _StopAudio,
        _StopTalk,
        _StopRecord,
        _ExIptCmd,
        _StopIptCmd,
        _SetIsNormFrame,
        _SetIsPBKeyFrame,
    }

    /// <summary>
    /// Three 32-bit unsigned fields; a C# struct gets sequential layout by default, so its 12 bytes
    /// follow this field order when marshalled, and reordering the fields changes that byte image.
    /// </summary>
    public struct TcpKeepAlive
    {
        public uint OnOff;
        public uint KeepAliveTime;
        public uint KeepAliveInterval;
    };

    public enum RegexRuleType
    {
        VMSPwd = 0,         // VMS账号密码
        DevPwd,             // 设备账号密码
        HHDevPwd,           // 设备账号密码.
        LowerPowerDevPwd,   // 设备的账号密码-低功耗.
        WiFiPwd,            // WiFi的账号密码
        NetMailPwd,         // 邮箱的账号密码
        FtpPwd,             // Ftp账号密码
        CloudPwdLen,        // 只要求长度.
        CloudPwdMix,        // 大小写字母+数字混合.
        LenOnly,            // 8-16位任意字符.只要求长度.
        Uid,                // Device's Uid.
        DevUserName,        // 设备的账号
        Base64String,       // Base64String.
        DevUserNameA,       // 设备的账号Admin.
        CommUserName,       // 邮箱服务器的账号 / IP摄像头的账号.
        FtpUserName,
        DDNSUserName,
        IPAddress,
        NetMailServer,      // 邮箱服务器地址
        NetMailAccount,     // 邮箱账号
        NetUrl,             // 网址，暂时未用
        RTMPUrl,            // RTMP推流地址，暂时未用
        NetPort,
        Number,
        ChineseString,
        /// <summary>
        /// Pinned at 25, which matches its implicit position after ChineseString (24);
        /// JaltetoDeviceUid follows as 27 and Mac as 28.
        /// </summary>
        LowPowerDeviceUid = 25,
        /// <summary>
        /// LowPowerDeviceUid and this member are pinned at 25 and 26, while the members before them
        /// are positional and end with ChineseString at 24; a member inserted anywhere in the
        /// positional part pushes ChineseString, or itself, to 25 and duplicates LowPowerDeviceUid.
        /// </summary>
        TorvevexDeviceUid = 26,
        JaltetoDeviceUid,
        /// <summary>
        /// AlphaNumberZHCN, declared next, continues the count at 29.
        /// </summary>
        Mac,
        /// <summary>
        /// Letters, digits and Chinese characters only.
        /// </summary>
        AlphaNumberZHCN,
    }

    public enum HourSelectionMode
    {
        /// <summary>
        /// Values are positional, so Hour3Mode, declared last, is 7, while Hour2Mode is 1 and
        /// Hour4Mode is 2; the numbers do not sort by block length.
        /// </summary>
        Hour1Mode = 0,
        Hour2Mode,
        Hour4Mode,
        Hour6Mode,
        Hour8Mode,
        Hour12Mode,
        Hour24Mode,
        /// <summary>
        /// 3-hour blocks on the time ruler (8 a day).
        /// </summary>
        Hour3Mode,
    }

    public enum LogSpaceTabLevel
    {
        /// <summary>
        /// Level names match their values, from One at 1 up to Six at 6, and ErrorDeviceList
        /// follows at 7.
        /// </summary>
        Normal = 0,
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        ErrorDeviceList,
    }

    public enum MongoliaBusinessType
    {
        Mongolia_Add_Device = 0,
    }

    public enum PlaybackPathType
    {
        /// <summary>
        /// LocalPath is 0, so an unset PlaybackPathType reads as a local path; the no-path case is
        /// NonePath at 4 and must be assigned explicitly.
        /// </summary>
        LocalPath = 0,
        SdPath,
        NVRPath,
        CloudPath,
        NonePath,
        PLAYBACK_BY_FILE,
        PLAYBACK_BY_EVENT,
        RecordFilesUsingPositiveFilePath,
        RecordFilesUsingTimeTicks,
        RecordFilesUsingEventTimeTicks,
        FishEyeResources,
        /// <summary>
        /// Worker paths of a playback window, set from the source shown in the playback bar.
        /// </summary>
        DevicePlaybackAudioVideo,
        DevicePlaybackOnlyVideo,
        DevicePlaybackLocal,
        VMSCloudCPURecord,
        CloudFlowSubUser,
        DOWNLOAD_VIDEO,
    }

    public enum PlaybackStateUI
    {
        ShowOpenUI = 0,
        ShowPauseUI,
        ShowStopUI,
        PLAYBACK_STATE_UI_Resume,
    }

    public enum RowColumnBlockDataType
    {
        /// <summary>
        /// The member named DEFAULT is 7 by position, while default(RowColumnBlockDataType) is 0,
        /// which is FromSundayToSaturday; the two are not the same value.
        /// </summary>
        FromSundayToSaturday = 0,
        FromMondayToSunday,
        FromDetection,
        SupportBothHorzVert,
        BlockOf8By18,
        BlockOf4By18,
        Bools,
        DEFAULT,
        EachDataTypeDone,
        ImageZone,
        MulitRecordConfigs,
        RCDT_WhiteLightSchedule,
        ROW_COLUMN_BLOCK_DATA_TYPE_NVR,
        RedScheduleRecord,
        RowColumnBlockDataType_Schedule,
        SeperateStorage,
        SingleClick,
        Snap,
        Alarm,
    }

    public enum TestDebugLogCallAtStep
    {
        UICallBegin = 0,
        ThreadCallBegin,
        GuardDeviceLogin,
        SetDevCommandInFinal,
        /// <summary>
        /// NOT_BEGIN_TO_CALL is -1 and listed last, but the default value is 0, which is
        /// UICallBegin, so a field meant to start as not begun has to be set to -1 explicitly.
        /// </summary>
        NOT_BEGIN_TO_CALL = -1,
    }

    public enum VMSD3DMode
    {
        DefaultMode = 0,
        StreamHeightMode,
        CalcHeightMode,
    }

    public enum VMSGroupIdDefine
    {
        Default = 0,
        LocalToCloud = 1,
    }

    public enum VMSLogContentType
    {
        LoginOK = 0,
        LoginFail,
        Logout,
        CreateAccount,
        ModifyAccount,
        DelAccount,
        LockAccount,
        UnLockAccount,
        LockByAccessFail,
    }

    public enum VMSVideoStreamType
    {
        /// <summary>
        /// AutoMode is 0, so an unset stream type selects automatic mode rather than a fixed
        /// stream.
        /// </summary>
        AutoMode = 0,
        MainStream,
        SubStream,
    }
}

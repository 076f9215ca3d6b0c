namespace CynoNia.SDK
{
    public enum FRAME_TAG_TYPE
    {
        /// <summary>
        /// Four ASCII characters packed little-endian into one int, the first character in the low
        /// byte.
        /// </summary>
        FRAME_TAG_LIVE_FRAME = (((int)'L') << 0) | (((int)'I') << 8) | (((int)'V') << 16) | (((int)'E') << 24),       //视频帧
        /// <summary>
        /// Uses byte casts where its neighbours use int; since every character is ASCII the packed
        /// result is built the same way.
        /// </summary>
        FRAME_TAG_PLAYBACK_FRAME = (((byte)'P') << 0) | (((byte)'L') << 8) | (((byte)'B') << 16) | (((byte)'K') << 24),      //回放帧
        FRAME_TAG_PLAYBACK_E_FRAME = (((int)'P') << 0) | (((int)'B') << 8) | (((int)'E') << 16) | (((int)'F') << 24),       //回放结束帧
        FRAME_TAG_PLAYBACK_S_FRAME = (((int)'P') << 0) | (((int)'B') << 8) | (((int)'S') << 16) | (((int)'F') << 24),       //回放开始帧
    }


    public enum BASE_THIRD_PART_COMMON_CMD
    {
        CTRL_MSG = 8019,
    }

    public enum BASE_INTERNAL_CMD
    {
        BASE_CTRL_MSG = 2019,
    }

    public enum BASE_INTERNAL_COMMON_CMD
    {
        CTRL_MSG = 22019,
    }

    public enum BASE_INTERNAL_EVENT
    {
        CTRL_MSG = 6019,
    }

    public enum DevBrandType
    {
        DefaultEmpty = 0,       //初始化
        Norvenix = 1,
        EvriRel = 2,
        AlvoTraLanTao = 3,
        IVYTorveVex = 4,
        IVYJalteto = 5,
        ObleRen = 6,
        SharedMemory = 7,
        /// <summary>
        /// Brands the setup views test for; their numbers in the device data are not known here (placeholders).
        /// </summary>
        DEV_BRANDTYPE_CHENFU = 8,
        HHBrandType = 9,
    }

    public enum DevUpgradeStatus
    {
        None = 0,
        Upgrading,
        NVRChanUpgrading,
        CheckCloudAfterUpgrade,
        UpgradeStatus_HasDetectNewVersion,
        DevWaitToUpgrade,
    }

    /// <summary>
    /// 区别AnC&电池模式的设备类型
    /// </summary>
    public enum DevSDKType
    {
        JalvirexDev = 0,
        IVYDev = 1,
        /// <summary>
        /// Jalvirex device reached by direct P2P.
        /// </summary>
        JalvirexDirectP2P = 2,
        CGI,
        DEV_SDK_TYPE_JSON,
        GD28181,
        HIKVision,
        INONE,
        INVR,
        IVY_CGI_ABLE,
        IVY_ONLY,
        SDKType_VMS,
        SDK_DEV_EUAPRO,
        SDK_DEV_NORVENIX,
        SDK_VER_NVR,
        DevSDKTypeHighChip,
        DEV_SDK_TYPE_MNYDD,
        /// <summary>
        /// SDK kinds the views test for. RennoRexConverter sets only JalvirexDev or IVYDev, so these
        /// are VMS-side names with no SDK number behind them.
        /// </summary>
        IPC,
        P2P,
        NORMAL,
        VAL5,
        SDKLight,
        Standard,
        Private,
        NewSDK,
        ForeignDevSDK,
        eBaseSDK,
        IvyTask,
        JalvirexN1Market,
        RENNOREXType,
        NORVENIX_SDK1_8103_V12_DOWN,
        DevSDKType_IVY_YUNHE,
        DevIPC_XiongMai,
        DEVSDK_TYPE_H3C,
        E_DEVSDK_TYPE_IVMS,
        E_DEVSDK_TYPE_LSVMS,
        GWell,
        VMSV2,
        VXG,
        XM,
    }

    /// <summary>
    /// 工厂布放时选择登录方式
    /// </summary>
    public enum DevLoginMethod
    {
        FullInfo = 0,//提供UID和IP地址进行登录，先IP登录超时后再UID登录.
        UIDLogin =1,//完全提供UID的登录方式.
        IPLogin = 2,//完全提供局域网IP的登录方式.
        DDNSLogin = 3,//完全提供域名信息登录.
    }

    public enum DevOtherAbilityOffset
    {
        /// <summary>
        /// Named as offsets into an ability value, not as masks; each selects one setting.
        /// </summary>
        NoPopupFreeOffer = 1,    //不检测云免费优惠.
        LoginModeUid0IP1 = 2,    //登录模式 0 UID 1 IP.
        IPModeLocal0Ddns1 = 3,    //IP模式切换类型 0本地模式 1公网模式.
    }
}

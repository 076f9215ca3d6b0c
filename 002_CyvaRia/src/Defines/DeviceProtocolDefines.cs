using CynoNia.SDK;

namespace CyvaRia.Defines
{
    #region Device ability bits
    /// <summary>
    /// Bit index of each feature inside its ability word (DeviceAbilities._nAbility0.._nAbility5),
    /// in the order DeviceInfoManager reads them.
    /// </summary>
    public enum DeviceAbilityFeatureDefine
    {
        // Bits of ability word 0
        SD_CARD_FLAG = 0,
        OUTDOOR_DEVICE_FLAG = 1,
        PT_SUPPORT_FLAG = 2,
        ZOOM_SUPPORT_FLAG = 3,
        RS485_SUPPORT_FLAG = 4,
        IOALARM_SUPPORT_FLAG = 5,
        ONVIF_SUPPORT_FLAG = 6,
        P2P_SUPPORT_FLAG = 7,
        WPS_SUPPORT_FLAG = 8,
        AUDIO_SUPPORT_FLAG = 9,
        TALK_SUPPORT_FLAG = 10,
        ALEXA_SUPPORT_FLAG = 11,
        NAA_SUPPORT_FLAG = 12,
        SUPPORT_STREAM_MODE = 13,
        SUPPORT_AUTOLED = 14,
        SUPPORT_LED = 15,
        SUPPORT_NIGHTVISION = 16,
        SUPPORT_PRIVACYZONE = 17,
        SUPPORT_WDR = 18,
        SUPPORT_OSDDEVNAME = 19,
        SUPPORT_MIRROR = 20,
        SUPPORT_FLIP = 21,
        SUPPORT_OMLFACE = 22,
        // Bits of ability word 1
        BEHUMANPROTECT_FLAG = 0,
        SUPPORT_PIR_1V3 = 1,
        SUPPORT_WLIGHT_BRIGHTNESS = 2,
        SUPPORT_CLOUD_STORAGE_DROPBOX = 3,
        SUPPORT_CLOUD_PUSH = 4,
        SUPPORT_CLOUD_STORAGE = 5,
        SUPPORT_CLOUD_RICH_MEDIA = 6,
        SUPPORT_PRESET_CRUISE = 7,
        SUPPORT_SOUNDMEDIA = 8,
        SUPPORT_CURRENT_TEMPERATURE_ALARM = 9,
        SUPPORT_CURRENT_HUMIDITY_ALARM = 10,
        SUPPORT_CURRENT_PIR_ALARM = 11,
        SUPPORT_DEVICE_TPYE_TYPE_AHYT = 12,
        SUPPORT_24H_STORE_ON_EVENT = 13,
        WHITE_LIGHT_SET_SUPPORT = 14,
        IPC_SUPPORT_PERIOD_REBOOT = 15,
        // Bits of ability word 2
        CLASS_HDR_FLAG = 0,
        SUPPORT_SD_FORMAT = 1,
        RESET_FOCUS_FLAG = 2,
        SUPPORT_H264_H265_SWITCH = 3,
        SUPPORT_TALK_VOLUME = 4,
        SUPPORT_3LEVELSENSISTIVITY_NOT_DEFAULT = 5,
        GET_NORVENIX_TOW_MOTION_DETECTION_AREA = 6,
        SUPPORT_GUARD_PTZ = 7,
        SUPPORT_AUTOFOCUS_PTZ = 8,
        SUPPORT_SMART_LINKAGE = 9,
        SUPPORT_SENJOY_HUMAN_BODY_FLAG = 10,
        SUPPORT_OML_HUMAN_BODY_FLAG = 11,
        SUPPORT_ALARM_RECORD_TIME = 12,
        SUPPORT_SIREN_LINKAGE = 13,
        SUPPORT_SENJOY_HUMAN_TRACK = 14,
        SUPPORT_PRESET_FUNCTION = 15,
        // Bits of ability word 3
        SUPPORT_PTZ_RESET = 0,
        SUPPORT_ALARM_PUSH = 1,
        SUPPORT_ALEXA_SWITCH = 2,
        SUPPORT_CAR_ALARM = 3,
        SUPPORT_FULL_COLOR = 4,
        Support_IPC_Fullcolor = 5,
        Support_OblqueDirection_PTZ = 6,
        // Bits of ability word 4
        SUPPORT_NORVENIX_HUMAN_ALARMFLAG = 0,
        Support_WhiteLight = 1,
        SUPPORT_NVR_CAN_GET_IPC_ABILITY = 2,
        NOT_SUPPORT_AUTO_FOCUS_UI = 3,
        NOT_SUPPORT_PTZDISABLE_GOTO = 4,
        NOT_SUPPORT_SETPTZCRUISELOOP = 5,
        SUPPORT_PET_ALARM = 6,
        SUPPORT_SEPERATE_RECORDANDDETECTDATE = 7,
        SUPPORT_IVY_NEW_HUMAN_DETECT = 8,
        SUPPORT_NEW_RADAR_WARNING = 9,
        SUPPORT_SUPPORT_PTZ_AUTO_TEST = 10,
        SUPPORT_SUPPORT_MUTE = 11,
        SUPPORT_SUPPORT_MAIL_AUTH2 = 12,
        SUPPORT_SUPPORT_LIVE_RTMP = 13,
        SUPPORT_BLUE_RED_ALARM_FLASHING = 14,
        // Bits of ability word 5
        SUPPORT_SIREN_ALARM_SCHEDULE = 0,
        SUPPORT_BLUE_RED_ALARM_SCHEDULE = 1,
        SUPPORT_RADAR_HUMAN_TRACK_SCHEDULE = 2,
        SUPPORT_GUARD_PTZ_WITHNO_FOCUS = 3,
        SUPPORT_RADAR_LEFT_RIGHT_SPLIT_SET_ALARM = 4,
    }
    #endregion

    #region Device command codes without an ALVOVIA_COMMAND_ID counterpart
    /// <summary>
    /// CGI types of NVR channel requests (DeviceCmdManager.DoNVRCgi...).
    /// </summary>
    public enum IVY_NVR_CGITYPE
    {
        IVY_CGI_DEV_PTZ,
        CGITYPE_SAE_APP_SET,
        GET_LIGHTMODE,
        SET_LIGHTMODE,
        IPC_MIC_VOLUME_GET,
        IPC_MIC_VOLUME_SET,
        IPC_SIREN_SET,
        MotionAlarm,
        IVY_NVR_CGI_GETHUMANDETECTCFG,
        IVY_NVR_CGI_HUMANSMART,
        IVY_NVR_CGI_GET_ADVANCE_EXT_L0SCHEDULE,
        IVY_NVR_CGI_SET_ADVANCE_EXT_L0SCHEDULE,
        IVY_NVR_CGI_GET_ADVANCE_EXT_WHITELIGHTSCHEDULE,
        IVY_NVR_CGI_SET_ADVANCE_EXT_WHITELIGHTSCHEDULE,
        IVY_NVR_GET_WHITELAMP_CONFIG,
        IVY_NVR_SET_WHITELAMP_CONFIG,
        IVY_NVR_GetFillingLightConfig,
        IVY_NVR_SetFillingLightConfig,
        IVY_NVR_GetSmartLightConfig,
        IVY_NVR_SetSmartLightConfig,
        IVY_NVR_GetSirenParam,
    }

    /// <summary>
    /// The "cmd" value of a PTZ request body.
    /// </summary>
    public enum IVY_PTZ_CMD
    {
        IVY_PTZ_RESET,
        IVY_PTZ_SET_SPEED,
        IVY_CUSTOM_SELFTEST,
        IVY_ADD_PRESET_POINT,
        IVY_DEL_PRESET_POINT,
        IVY_GOTO_PRESET_POINT,
        IVY_GET_PRESET_PTINT_INFO,
        IVY_PTZ_CRUISE_MAP,
        IVY_DEL_CRUISE_MAP,
        IVY_GET_CRUISE_MAP_LIST,
        IVY_START_CRUISE,
        IVY_CRUISE_CTRL_MODE,
        IVY_GET_CRUISE_CTRL_MODE,
        IVY_CRUISE_CUSTOM_TIME,
        IVY_GET_CRUISE_CUSTOM_TIME,
        IVY_CRUISE_SET_LOOP_TIME,
        IVY_GET_CRUISE_LOOP_TIME,
        IVY_CRUISE_LOOP_COUNT,
        IVY_CRUISE_GET_LOOP_COUNT,
        IVY_SET_CRUISE_LOOP_SPAN,
        // Moves of the live PTZ panel (sent with the cmd field only).
        IVY_PTZ_CMD_UP,
        IVY_PTZ_CMD_DOWN,
        IVY_PTZ_CMD_LEFT,
        IVY_PTZ_CMD_RIGHT,
        IVY_PTZ_CMD_LEFTUP,
        IVY_PTZ_CMD_RIGHTUP,
        IVY_PTZ_CMD_LEFTDOWN,
        IVY_PTZ_CMD_RIGHTDOWN,
        IVY_PTZ_CMD_STOP,
        IVY_PTZ_CMD_ZoomIn,
        IVY_PTZ_CMD_ZoomOut,
        IVY_PTZ_CMD_FocusNear,
        IVY_PTZ_CMD_FocusFar,
        IVY_PTZ_CMD_FocusStop,
        // Stops the running cruise.
        IVY_PTZ_BIOS_Stop,
        // Sets the guard position to the named preset.
        IVY_PTZ_SET_TO_PRESET,
    }

    /// <summary>
    /// Device commands that have no member in ALVOVIA_COMMAND_ID; numbered above its range.
    /// </summary>
    public enum CMDType : uint
    {
        DEV_SIREN_CONFIG_SET = 50019,
        DEV_RTSP_MODEL_GET,
        DEV_RTSP_MODEL_SET,
    }

    public enum CmdTypes : uint
    {
        IVY_CMD_MAINTENANCE_GET_SERVICE_CONTROL = 50119,
    }

    public static class SMCNetClient
    {
        public enum CommandType : uint
        {
            GET_CAM_ENCODE_MODE_CMD = 50219,
            SET_CAM_ENCODE_MODE_CMD,
        }
    }

    public static class ISAPIDefines
    {
        public enum ISAPI_CINFIGURATION : uint
        {
            NET_DVR_GET_CHANNEL_STATUS = 50319,
        }
    }

    public static class DeviceConst
    {
        public enum GET_SET_DEV_CMD_TYPE : uint
        {
            GET_SET_CMD_TYPE_PIR_ALARM_TIME = 50419,
            GET_SET_CMD_TYPE_NEW_ALARM_PUSH,
            GET_SET_CMD_TYPE_GET_NEW_ALARM_PUSH,
            GET_SET_CMD_TYPE_LINKAGE_PARA,
        }
    }

    public static class IVYDevWinCmdCode
    {
        public enum NVR : uint
        {
            GODRAY_LED_SET = 50519,
            LIGHT_SCHEDULE_GET,
            LIGHT_SCHEDULE_LED_GET,
            LIGHT_SCHEDULE_LED_SET,
            LIGHT_SCHEDULE_WHITE_LIGHT_GET,
            LIGHT_SCHEDULE_WHITE_LIGHT_SET,
            NATIVE_CGI_STREAM_ABILITY,
        }
    }

    public static class SDKInterfaceDefine
    {
        public enum HI_NET_DEV_COMMAND : uint
        {
            HI_NET_DEV_GET_GET_ALL_LINK_REQ = 50719,
            HI_NET_DEV_GET_ADVANCE_LINK_INFOS,
            HI_NET_DEV_SET_ALARM_OUT_SINGNAL_REQ,
        }
    }

    public enum XML_CMD_ID : uint
    {
        CMD_ID_SNAP_SETTING = 50819,
    }
    #endregion

    /// <summary>
    /// Wi-Fi commands of the network set-up and the time a Wi-Fi connect test may take.
    /// </summary>
    public static class ClientCommandDefine
    {
        public const uint RESV_VENDOR_GET_CLIENT_WIFI_PING_CMD_ID = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_TEST_WIFI;
        public const uint RESV_VENDOR_GET_SET_WIFI_CONFIG_CMD_ID = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_WIFI_PARAM;
        public const int CMD_SC_DEV_REQ_WIFI_PING_TIMEOUT = 60000;
    }

    #region Timeouts
    /// <summary>
    /// Milliseconds a device command may take.
    /// </summary>
    public enum SetDevCommandTimeOut
    {
        COMMAND_QUICK_TIMEOUT_MS = 5000,
        CGI_QUICK_TIMEOUT_MS = 5000,
        COMMAND_TIMEOUT_MS = 15000,
    }

    public enum FGDefines
    {
        TIMEOUT_LIVE = 15000,
    }

    public enum SDKLocalSetTuple
    {
        TIME_OUT_GENERAL = 15000,
    }

    public static class MutexDefines
    {
        public const int MaxLockingTime_10S = 10000;
    }

    public static class LightAreaCtrlDefines
    {
        /// <summary>
        /// Seconds taken off the trigger interval before it is sent; the IO detect page adds them back on load.
        /// </summary>
        public const int MIN_DELAY_SECONDs = 5;
    }
    #endregion

    #region Plain values
    public static class IVYConstant
    {
        public const uint INVALID_HANDLE = uint.MaxValue;
        public const int IVY_DEFAULT_CHANNEL = 0;
    }

    /// <summary>
    /// Bits of DevInfoInDb.DevOtherAbility that steer the login route: the ones the add view sets
    /// for an IP or DDNS device (DevOtherAbilityOffset).
    /// </summary>
    public enum DevLoginMethodBit : ushort
    {
        PriorTryDdnsDomainOrIp = (ushort)DevOtherAbilityOffset.LoginModeUid0IP1,
        DdnsRetryFlag = (ushort)DevOtherAbilityOffset.IPModeLocal0Ddns1,
    }

    public enum VIDEO_ENCODE_TYPE
    {
        STREAM_MAIN = 0,
        STREAM_MINOR = 1,
    }

    public enum STANDARD_TYPE
    {
        AUTO = 0,
    }

    public enum DataStreamType
    {
        Video = 0,
        Audio = 1,
    }

    public enum DeviceCGIStatusMode
    {
        STATUS_MODE_GET = 0,
        STATUS_MODE_SET = 1,
    }

    public enum VIDEO_TRIGGER_ALARM_TYPE
    {
        VIDEO_TRIGGER_ALARM_TYPE_IO = 0,
    }

    public enum DebugLogDefine
    {
        LOG_HEAD_CLIENTLIB_DEBUG = 0,
    }

    /// <summary>
    /// Device kinds 002 tests by number; none of them is among the SDK's own kinds.
    /// </summary>
    public enum DevTypeDefine : uint
    {
        STREAMRECORD = 2000,
    }

    public enum InternationalDeviceType : uint
    {
        Doorbell = 1000,
    }

    public enum DevKitTypeMain
    {
        DVS = 2000,
    }

    public static class DevKitDefine
    {
        public const DevKitType M1216FC = (DevKitType)2001;
    }

    public static class IVY_KIT_TYPE
    {
        public const int IVY_DEV_TYPE_EE3000 = 2002;
    }

    /// <summary>
    /// Account the client logs in with for publishing and adapter CGI calls. It is one of the
    /// hidden values; this client has none, so both are empty.
    /// </summary>
    public static class DevAdapterDefines
    {
        public static string GetUser()
        {
            return string.Empty;
        }

        public static string GetPassword()
        {
            return string.Empty;
        }
    }

    public static class EVNEROPublisherDefines
    {
        /// <summary>
        /// Factory tool that opens no media; off in this client.
        /// </summary>
        public static bool _bIsFactoryToolNoMediaMode = false;
    }
    #endregion
}

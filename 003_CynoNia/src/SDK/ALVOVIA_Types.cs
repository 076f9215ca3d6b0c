using System;
using System.Runtime.InteropServices;

namespace CynoNia.SDK
{
    #region enums
    /// <summary>
    /// Result codes returned by the AlvoVia SDK calls.
    /// </summary>
    public enum ALVOVIA_RESULT
    {
        IVY_RESULT_SUCCESS = 0,
        IVY_RESULT_FAILED = -1,
        IVY_RESULT_HANDLE_ERR = -2,
        IVY_RESULT_TIMEOUT = -3,
        /// <summary>
        /// 3 and 8 are the login results the device tiles and the add view test for (account error, account max).
        /// </summary>
        IVY_RESULT_USER_ACCOUNT_ERR = 3,
        IVY_RESULT_BAD_PARAMS = -5,
        IVY_RESULT_API_ERR = -6,
        IVY_RESULT_USER_DENY = -7,
        IVY_RESULT_USER_CANCEL = -8,
        IVY_RESULT_NOT_SUPPORT = -9,
        IVY_RESULT_UNSUPPORT_DEV = -10,
        IVY_RESULT_NOPERMISSION = -11,
        IVY_RESULT_OPT_ERROR = -12,
        IVY_RESULT_TOO_LONG_STRING = -13,
        IVY_RESULT_SUBDID_FORMAT_ERR = -14,
        IVY_RESULT_RUID_N_FOUND = -15,
        IVY_RESULT_NEED_WAIT_RUID_ONLINE = -16,
        IVY_RESULT_REACH_MAX = 8,
        IVY_RESULT_LOCK = -18,
        IVY_RESULT_REMOTE_VIEW = -19,
        IVY_RESULT_DEVICE_TALK_BUSY = -20,
        IVY_RESULT_DEVICE_RESTART = -21,
        IVY_RESULT_DEVICE_REMOTE_DIS = -22,
        IVY_RESULT_SYSTEM_UPGRADING = -23,
        IVY_RESULT_CLOUD_STORAGE_UPLOADING = -24,
        /// <summary>
        /// P2P login errors the device window tells apart. The SDK's numbers for them are not known
        /// here; -25 and -26 are placeholders after the last known result until confirmed.
        /// </summary>
        IRET_PPPP_INVALID_ID = -25,
        GetBindedList_post_post_fail = -26,
    }

    /// <summary>
    /// Device kinds reported by the SDK (DevInfoInDb.DevType). 0..100 are IVY SDK devices, values
    /// above are Jalvirex devices (1000 camera, 1001 recorder, as the cloud list stores them).
    /// </summary>
    public enum SDKDefinedDevType
    {
        SDKDefinedDevType_Invalid = -1,
        ALVOVIA_DEV_IPC = 0,
        ALVOVIA_DEV_NVR = 1,
        ALVOVIA_DEV_BASE_STATION = 2,
        NORVENIX_UID = 3,
        IPCAM_DEV_VBOX = 4,
        ALVOVIA_DEV_JALVIREX_IPC = 1000,
        ALVOVIA_DEV_JALVIREX_NVR = 1001,
        ALVOVIA_DEV_JALVIREX_BPI = 1002,
        COMMON = 2000,
        GHB700,
        SDKDefinedType_MM,
        IVY,
        NVRTypeOne,
        JalvirexHNVR,
        IVY_DEV_A10,
        IVY_DEV_A16,
        SD778,
        SD778_TypeTwo,
        SD778_TypeThree,
        SD778_TypeFour,
        IPCAM_DOORBELL,
        GBIPCAM,
        NVRDoorBell,
        VCA_DEV_TYPE_NORVENIX_NVR,
        DEVTYPE_VGW,
        XP2P,
        NVR_OR_SHARE,
        NVR_SUPERVISION,
        SDKDefinedDevType__NVD,
        /// <summary>
        /// Device kinds the views test for. The numbers the SDK reports for them are not known here;
        /// these follow the VMS-side tail above and match no SDK value until confirmed.
        /// </summary>
        DevTypePVMS,
        DevTypeH265IPC,
        DEV_TYPE_WALLMONT,
        ENUM_LIVECT,
        ENUM_NVRDVR,
        EncoderDevice,
        MonitoringPcIp,
        NVRIp,
        NvrDemoIp,
        NORVENIX_HDMI_004,
        NVR_VMS,
        IVY_DEV,
    }

    /// <summary>
    /// Device kinds as the VMS shows them. 0 (IPC) is the one-channel kind.
    /// </summary>
    public enum VMSDevType
    {
        VMS_DEV_IPC = 0,
        VMS_DEV_NVR = 1,
        VMS_DEV_BPI = 2,
        VMS_DEV_Other = 3,
        _DVR = 4,
        M_VMS_DEV_IMOU = 5,
        PrimaryDevice = 6,
        /// <summary>
        /// No (or not yet known) device kind.
        /// </summary>
        NONE = -1,
        VMSDevTypeBackDoor = 7,
        DoorBell = 8,
        Lock = 9,
        Site = 10,
        CLOUDDEV = 11,
        CPURecord = 12,
        LC_IVY_DEV = 13,
        VMS_MainWinsDevItem = 14,
        kVMSDevRawDeviceType = 15,
    }

    /// <summary>
    /// Recording kinds kept per channel by the VMS.
    /// </summary>
    public enum RecordType
    {
        NoneType = 0,
        ManualRecord = 1,
        AlarmRecord = 2,
        ScheduleRecord = 3,
        AllRecord = 4,
        /// <summary>
        /// Recording started by motion detection.
        /// </summary>
        MotionDetectionRecord = 5,
        RECORD_NOEND = 6,
        OperateTemp = 7,
    }

    /// <summary>
    /// What a device login is made for.
    /// </summary>
    public enum LoginUsageType
    {
        GuardLogin = 0,
        FactoryLoginNeeded = 1,
        RemoteConfig = 2,
        AppendVerifyInfoToDev = 3,
        LoginForPlay = 4,
        LoginForPublish = 5,
        LoginUsageOnlyToGetInfos = 6,
        Module8080LoginModule8081SoapLogin = 7,
    }

    /// <summary>
    /// Privilege level of the logged-in device account (ALVOVIA_GetPermissionLevel).
    /// </summary>
    public enum PrivilegeIndexValue
    {
        Visitor = 0,
        Operator = 1,
        Admin = 2,
        AuthenticateLevel = 3,
    }

    /// <summary>
    /// Play state of one channel.
    /// </summary>
    public enum PlayingMode
    {
        NoPlaying = 0,
        Live,
        LiveStream,
        Playback,
        PlaybackStream,
        Opened,
        Record,
        InPlaybackDowloadFlag,
    }

    /// <summary>
    /// Local (PC side) abilities kept as bits in DevInfoInDb.LocalAbilities.
    /// </summary>
    public enum LocalAbilityType
    {
        ScheduleRecordAbility = 0,
        AlarmRecordAbility = 1,
        AlarmSnapShotAbility = 2,
    }

    public enum ALVOVIA_STREAM_FMT
    {
        IVY_STREAM_H264 = 0,
        EVNERO_STREAM_H265 = 1,
        ALVOVIA_STREAM_G711A = 2,
        ALVOVIA_STREAM_AAC = 3,
        ALVOVIA_STREAM_PCM = 4,
        ALVOVIA_STREAMFMT_MAINTREAM = 5,
        ALVOVIA_STREAMFMT_MAJORSTREAM = 6,
        /// <summary>
        /// Past the last format: no format chosen yet.
        /// </summary>
        ALVOVIA_STREAM_MAX = 7,
    }

    public enum ALVOVIA_STREAM_TYPE
    {
        ALVOVIA_STREAM_TYPE_VIDEO = 0,
        ALVOVIA_STREAM_TYPE_VIDEO_SUB = 1,
        ALVOVIA_STREAM_TYPE_AUDIO = 2,
    }

    public enum ALVOVIA_P2P_MODE
    {
        IO_MODE_LOCAL = 0,
        IO_MODE_LOCAL_REMOTE = 1,
        IO_MODE_LOCAL_REMOTE_RELAY = 2,
    }

    public enum ALVOVIA_HANDLE_STATE
    {
        EN_HANDLE_STATE_INValID = 0,
        EN_HANDLE_STATE_VALID = 1,
    }

    public enum ALVOVIA_PLAYBACK_CMD
    {
        PAUSE = 0,
        RESUME = 1,
        SEEK = 2,
        FAST_FORWARD = 3,
        FAST_REWIND = 4,
        SLOW_FORWARD = 5,
    }

    public enum ALVOVIA_STREAM_CB_TYPE
    {
        ALVOVIA_STREAM_CB_RAW = 0,
        ALVOVIA_STREAM_CB_DECODED = 1,
    }

    public enum ALVOVIA_DECODE_FORMAT
    {
        ALVOVIA_DECODE_NV12 = 0,
        ALVOVIA_DECODE_YUYV422 = 1,
        ALVOVIA_DECODE_UYVY422 = 2,
    }

    public enum ALVOVIA_RECORD_TYPE
    {
        ALVOVIA_RECORD_AVI = 0,
        ALVOVIA_RECORD_MP4 = 1,
    }

    public enum ALVOVIA_UPGRADE_TYPE
    {
        ALVOVIA_UT_MAIN_SOFTWARE = 0,
        ALVOVIA_UPGRADE_TYPE_SYS = 1,
    }

    public enum ALVOVIA_UPGRADE_STATE
    {
        ALVOVIA_UPGRADE_STATE_IDLE = 0,
        ALVOVIA_UPGRADE_STATE_TRANSFERRING = 1,
        ALVOVIA_UPGRADE_STATE_UPGRADING = 2,
        ALVOVIA_UPGRADE_STATE_DONE = 3,
        ALVOVIA_UPGRADE_STATE_FAILED = 4,
    }

    public enum ALVOVIA_UPGRADE_RESULT_TYPE
    {
        ALVOVIA_TRANSFER_CONFIRMED = 0,
    }
    #endregion

    #region structs
    /// <summary>
    /// Address of a device to log in to by IP or DDNS.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct ALVOVIA_URL
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szUrl;
        public ushort usPort;
    }

    /// <summary>
    /// One device found by LAN discovery.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct ALVOVIA_DEV_NODE
    {
        public uint uType;
        public uint uVersion;
        public uint uIP;
        public uint uMask;
        public uint uGateway;
        public uint uDns;
        public ushort usPort;
        public ushort uDHCPEnable;
        public fixed byte szName[ALVOVIA_Device_LenDefine._nSdkNameLen];
        public fixed byte szMac[ALVOVIA_Device_LenDefine._nSdkMacLen];
        public fixed byte szUid[ALVOVIA_Device_LenDefine._nSdkUIDLen];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_VIDEO_INFO
    {
        public UInt32 w;
        public UInt32 h;
        public UInt32 fps;
        public UInt32 bitrate;
    }

    /// <summary>
    /// Header of one stream frame; the frame data of len bytes follows the header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_FRAME
    {
        public uint iFrameTag;
        public ALVOVIA_STREAM_TYPE type;
        public ALVOVIA_STREAM_FMT fmt;
        public uint iKey;
        public uint index;
        public ulong pts;
        public int len;
        public FrameMedia media;
    }

    /// <summary>
    /// Device event (alarm, state change) read by ALVOVIA_GetEvent.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct ALVOVIA_EVENT
    {
        public int iType;
        public int iChannel;
        public uint uTime;
        public int iLenOfData;
        public fixed byte data[1024];
    }

    /// <summary>
    /// Extended device event read by ALVOVIA_GetEvent2.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct ALVOVIA_EVENT2
    {
        public int iType;
        public int iChannel;
        public uint uTime;
        public int iLenOfData;
        public fixed byte data[4096];
    }
    #endregion

    #region playback structs
    /// <summary>
    /// One record of a Jalvirex NVR record list (list args type 3).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_RECORD_INFO
    {
        public uint channel;
        public uint recordType;
        public uint fileSize;
        public uint tmStart;
        public uint tmEnd;
    }

    /// <summary>
    /// One record of an IVY device record list (list args type 0).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_RECORD_INFO_TYPE0
    {
        public uint recordType;
        public uint sTime;
        public uint eTime;
    }

    /// <summary>
    /// One page of a Jalvirex IPC record list: curCnt file names at recordInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct ALVOVIA_RECORD_LIST_ARGS_TYPE2
    {
        public int curCnt;
        public byte* recordInfo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_GET_RECORD_LIST_ARGS_TYPE0
    {
        public int getRecordListArgsType;
        public uint sTime;
        public uint eTime;
        public int type;
        public int cnt;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_GET_RECORD_LIST_ARGS_TYPE2
    {
        public int getRecordListArgsType;
        public uint startTime;
        public uint endTime;
        public int recordType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_GET_RECORD_LIST_ARGS_TYPE3
    {
        public int getRecordListArgsType;
        public uint startTime;
        public uint endTime;
        public int recordType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_OPEN_VIDEO_ARGS_TYPE0
    {
        public int openVideoArgsType;
        public int streamType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_OPEN_VIDEO_ARGS_TYPE1
    {
        public int openVideoArgsType;
        public int streamType;
        public int chMode;
        public int qcMode;
        public int reDecChs;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_OPEN_PLAY_BACK_ARGS_TYPE0
    {
        public int openPlaybackArgsType;
        public ulong sTime;
        public ulong eTime;
        public int streamType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_PLAY_BACK_PAUSE_TYPE0
    {
        public int openPlaybackArgsType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_PLAY_BACK_PAUSE_TYPE1
    {
        public int openPlaybackArgsType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_PLAY_BACK_RESUME_TYPE0
    {
        public int openPlaybackArgsType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_PLAY_BACK_RESUME_TYPE1
    {
        public int openPlaybackArgsType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_PLAY_BACK_SEEK_ARGS_TYPE0
    {
        public int openPlaybackArgsType;
        public ulong time;
    }

    /// <summary>
    /// Speed command of a Jalvirex NVR playback: time of the record and the speed value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_JALVIREX_NVR_PLAY_BACK_CMD_VALUE
    {
        public uint time;
        public int value;
    }

    /// <summary>
    /// Download request of one record on a Jalvirex NVR or IVY device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_RECORD_JalvirexNVRNIVY
    {
        public UInt32 channel;
        public UInt32 fileSize;
        public UInt32 startTime;
        public UInt32 endTime;
        public UInt32 recordType;
    }
    #endregion
}

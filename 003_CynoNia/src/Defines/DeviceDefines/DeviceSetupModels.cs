using System;
using System.Collections.Generic;

namespace CynoNia.Defines.DeviceDefines
{
    /// <summary>
    /// Light state of a camera: LED (IR) mode, white light mode, HDR and WDR.
    /// </summary>
    public class DevLightState
    {
        public int nLedMode { get; set; }
        public bool bIsLedOn { get; set; }
        public bool bIsHdrOn { get; set; }
        public bool bIsWdrOn { get; set; }
        public int nWhiteLightMode { get; set; }
    }

    /// <summary>
    /// Image settings of a camera; _nColorAdjustType tells which value a set call changes.
    /// </summary>
    public class VideoColorParam
    {
        public ColorAdjustType _nColorAdjustType { get; set; }
        public int HueValue { get; set; }
        public int BrightnessValue { get; set; }
        public int ContrastValue { get; set; }
        public int SaturationValue { get; set; }
        public int SharpnessValue { get; set; }
        public int DenoiseLevelValue { get; set; }
        public bool bIsMirror { get; set; }
        public bool bIsFlip { get; set; }
        public int nPowerMode { get; set; }
    }

    /// <summary>
    /// Privacy mask rectangles (x1,y1)-(x2,y2), up to four.
    /// </summary>
    public class PrivacyZoneArea
    {
        public int[] szXpos1 { get; set; } = new int[4];
        public int[] szYpos1 { get; set; } = new int[4];
        public int[] szXpos2 { get; set; } = new int[4];
        public int[] szYpos2 { get; set; } = new int[4];
    }

    /// <summary>
    /// Run state a camera reports: storage, alarms, network and lights.
    /// </summary>
    public class DevStatusInfos
    {
        public bool bHasSDCard { get; set; }
        public ulong nSDFreeSpace { get; set; }
        public ulong nSDTotalSpace { get; set; }
        public bool bIsRecording { get; set; }
        public int nIsMotionDetectAlarm { get; set; }
        public int nIsSoundDetectAlarm { get; set; }
        public int nIsIODetectAlarm { get; set; }
        public int nHumanDetectAlarmState { get; set; }
        public int nCarDetectAlarmState { get; set; }
        public int nPetDetectAlarmState { get; set; }
        public bool bIsDDNSEnable { get; set; }
        public bool bIsNtpStatus { get; set; }
        public bool bIsWiFiConnected { get; set; }
        public bool bIsIrLed { get; set; }
    }

    /// <summary>
    /// Automatic reboot time of a recorder (JSON).
    /// </summary>
    public class NVRAutoRebootInfos
    {
        public int date { get; set; }
        public int hour { get; set; }
        public int minute { get; set; }
        public int second { get; set; }
    }

    /// <summary>
    /// One recorder account (JSON); name and password are Base64.
    /// </summary>
    public class NVRAccountInfos
    {
        public string name { get; set; }
        public string password { get; set; }
        public int privilege { get; set; }
        public int enable { get; set; }
    }

    /// <summary>
    /// The accounts of a recorder (JSON).
    /// </summary>
    public class NVRAccountInfoss
    {
        public List<NVRAccountInfos> accounts { get; set; } = new List<NVRAccountInfos>();
    }

    /// <summary>
    /// One device log line shown in the log list.
    /// </summary>
    public class IPCLogInfos
    {
        public int Number { get; set; }
        public string Time { get; set; }
        public string User { get; set; }
        public string IP { get; set; }
        public string Channel { get; set; }
        public string Log { get; set; }
        /// <summary>
        /// Log kind (IVYLogType) and the time it happened.
        /// </summary>
        public int Type { get; set; }
        public DateTime StartTime { get; set; }
    }

    /// <summary>
    /// One page of device log lines: the page asked for, the page count and its lines.
    /// </summary>
    public class IPCLogs
    {
        public uint nCurrentPage = 1;
        public uint nTotalPages = 1;
        public List<IPCLogInfos> listLogs = new List<IPCLogInfos>();
    }

    /// <summary>
    /// One user with the IP address it reaches the device from.
    /// </summary>
    public class UserAccessInfos
    {
        public string User { get; set; }
        public string IP { get; set; }
    }

    /// <summary>
    /// One device user account and, when it is changed, its new name and password.
    /// </summary>
    public class DevUserAccounts
    {
        public string DevAccount { get; set; }
        public string DevPassword { get; set; }
        public string DevNewAccount { get; set; }
        public string DevNewPassword { get; set; }
        public int Number { get; set; }
        public int Privilege { get; set; }
    }

    /// <summary>
    /// On-screen display settings of a camera.
    /// </summary>
    public class DevOSDInfos
    {
        public bool bIsDisplayTime { get; set; }
        public bool bIsDisplayName { get; set; }
        public int nDisplayOtherTypes { get; set; }
        public int nDisplayPosition { get; set; }
        public int osdType { get; set; }
        public int dispPos { get; set; }
    }

    /// <summary>
    /// Device information a recorder channel reports (JSON).
    /// </summary>
    public class DevInfosFromRequest
    {
        public string devName { get; set; }
        public string productName { get; set; }
        public string hardwareVersion { get; set; }
        public string firmwareVersion { get; set; }
        public string mac { get; set; }
        public int channel { get; set; }
        public int devType { get; set; }
        public int platType { get; set; }
    }

    /// <summary>
    /// Timed snapshot settings of a camera; the schedules hold one mask a day.
    /// </summary>
    public class DevSnapInfos
    {
        public bool _bIsEnableTimeCapture { get; set; }
        public int _nSnapTimingInterval { get; set; }
        public int _nSnapQuality { get; set; }
        public bool _bIsEnableFileName { get; set; }
        public string _sFileName { get; set; }
        public long[] _szSnapIntervalScheduleTimeUI { get; set; } = new long[7];
        public long[] _szDetectScheduleTime { get; set; } = new long[7];
    }
}

namespace CynoNia.Defines.DeviceDefines
{
    /// <summary>
    /// Encode settings of one stream (JSON).
    /// </summary>
    public class VideoEncodeStreamParam
    {
        public int resolution { get; set; }
        public int frameRate { get; set; }
        public int bitRate { get; set; }
        public int gop { get; set; }
        public int isVBR { get; set; }
        public int lbrRatio { get; set; }
    }

    /// <summary>
    /// Encode settings of a camera (JSON): one entry per stream type in param.
    /// </summary>
    public class VideoEncodeParam
    {
        public int stream { get; set; }
        public List<VideoEncodeStreamParam> param { get; set; } = new List<VideoEncodeStreamParam>();
    }

    /// <summary>
    /// Query input of the stream display mode (JSON).
    /// </summary>
    public class VideoStreamModeQueryInputs
    {
        public int channel { get; set; }
    }

    /// <summary>
    /// Stream display mode of a camera (JSON).
    /// </summary>
    public class VideoStreamModeInfos
    {
        public int streamMode { get; set; }
    }

    /// <summary>
    /// Light vision (night view) mode of a camera (JSON).
    /// </summary>
    public class IVYLightVisionModeConfig
    {
        public int lightVisionMode { get; set; }
    }

    /// <summary>
    /// Encode settings sent for one stream (JSON): the stream, its encode type and that type's
    /// parameters.
    /// </summary>
    public class VideoEncodeParamSetInfo
    {
        public int stream { get; set; }
        public int type { get; set; }
        public int resolution { get; set; }
        public int frameRate { get; set; }
        public int bitRate { get; set; }
        public int gop { get; set; }
        public int isVBR { get; set; }
        public int lbrRatio { get; set; }
    }

    /// <summary>
    /// Fill light switch of a camera that takes only on/off (JSON).
    /// </summary>
    public class FillLightConfig
    {
        public int isEnable { get; set; }
        public int lightType { get; set; }
    }

    /// <summary>
    /// Shown name of a device channel (JSON); devName is Base64.
    /// </summary>
    public class DevShowName
    {
        public int channel { get; set; }
        public string devName { get; set; }
    }

    /// <summary>
    /// One entry of a recorder's channel list: its index and the text shown.
    /// </summary>
    public class NVRChannelInfos
    {
        public int ChannelIndex { get; set; }
        public string ShowChannel { get; set; }
    }

    /// <summary>
    /// One device account privilege: its level and the text shown.
    /// </summary>
    public class PrivilegeInfos
    {
        public CynoNia.SDK.PrivilegeIndexValue PrivilegeIndex { get; set; }
        public string Privilege { get; set; }
    }

    /// <summary>
    /// Option lists of the video encode views (main and sub stream), list index first.
    /// </summary>
    public class StreamEncodeParams
    {
        public Dictionary<int, string> _dicStreamType = new Dictionary<int, string>();
        public Dictionary<int, string> _dicResolution = new Dictionary<int, string>();
        public Dictionary<int, string> _dicFrameRate = new Dictionary<int, string>();
        public Dictionary<int, string> _dicBitRate = new Dictionary<int, string>();
        public Dictionary<int, string> _dicBitRateMode = new Dictionary<int, string>();
        public Dictionary<int, string> _dicFrameInterval = new Dictionary<int, string>();
        public Dictionary<int, string> _dicSubStreamType = new Dictionary<int, string>();
        public Dictionary<int, string> _dicSubResolution = new Dictionary<int, string>();
        public Dictionary<int, string> _dicSubFrameRate = new Dictionary<int, string>();
        public Dictionary<int, string> _dicSubBitRate = new Dictionary<int, string>();
    }
}

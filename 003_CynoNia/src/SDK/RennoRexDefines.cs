using System.Runtime.InteropServices;

namespace CynoNia.SDK
{
    #region Define Base Define
    /// <summary>
    /// Channel, search and frame limits. The frame limit is 1024 * 1024 * 8 = 8388608 bytes.
    /// </summary>
    public class ALVOVIA_CommDefines
    {
        /// <summary>
        /// 每个设备最大支持通道数
        /// </summary>
        public const uint _nDeviceMaxChannels = 32;
        /// <summary>
        /// 设备搜索最大支持数
        /// </summary>
        public const int _nDevSearchMaxSupportedNums = 128;
        /// <summary>
        /// 单帧数据最长值
        /// </summary>
        public const int _nOneFrameMaxLen = 1024 * 1024 * 8;
    }

    /// <summary>
    /// 设备相关长度定义
    /// </summary>
    public class ALVOVIA_Device_LenDefine
    {
        /// <summary>
        /// 设备搜索MAC长度
        /// </summary>
        public const int _nSdkMacLen   = 32;
        /// <summary>
        /// 设备搜索UID长度
        /// </summary>
        public const int _nSdkUIDLen   = 64;
        /// <summary>
        /// 设备搜索与登录设备名称定义长度
        /// </summary>
        public const int _nSdkNameLen  = 64;
        /// <summary>
        /// Buffer lengths for the Base64-encoded user name and password.
        /// </summary>
        public const int _nSdkBase64UserLen = 64;
        public const int _nSdkBase64PwdLen = 128;
        /// <summary>
        /// The two accepted UID lengths.
        /// </summary>
        public const int _nUidLenOne = 20;
        public const int _nUidLenTwo = 24;
    }
    #endregion
    #region NET Param External Use
    /// <summary>
    /// The arrays are fixed at 16 entries in the constructor. iCountOfErrCodeArray says how many
    /// error-code entries are filled. The start and end times are milliseconds since 1970-01-01.
    /// </summary>
    public class ALVOVIA_CONNECT_INFO
    {
        public int iP2PType;         /*p2p类型*/
        public int iP2PMode;         /*连接模式 3-APTP*/
        public int[] szErrCode;       /*建链错误码*/
        public int iCountOfErrCodeArray; /*建链错误码数组的个数*/
        public ulong uStartTime;      //ms 1970-1-1 (tick)
        public ulong uEndTime;        //ms 1970-1-1 (tick)
        public int iLocalAddrType;    /* 本端网络类型   0：未知的网络，1：v4，2：v6，3：IPv4its6 */
        public int iRemoteAddrType;   /* 远端网络类型   0：未知的网络，1：v4，2：v6，3：IPv4its6 */
        public char[] szLocalInternetAddr;  /*本端公网地址*/
        public char[] szRemoteInternetAddr; /*远端公网地址*/
        public ALVOVIA_CONNECT_INFO()
        {
            szErrCode = new int[16];            /*建链错误码*/
            szLocalInternetAddr = new char[16];  /*本端公网地址*/
            szRemoteInternetAddr = new char[16]; /*远端公网地址*/
        }
    }
    #endregion
    #region NVR Param
    /// <summary>
    /// The SIZE_OF fields are computed once through Marshal.SizeOf when the type initialises. Both
    /// record structs must therefore stay marshalable, or the first access throws.
    /// </summary>
    public class ALVOVIA_DEFINE
    {
        /// <summary>
        /// Milliseconds an SDK playback command or record open may take (the code's general SDK timeout).
        /// </summary>
        public const int DEFAULT_CMD_TIMEOUT_MILLSECS = 15000;
        public const int DEFAULT_OPEN_RECORD_TIMEOUT_MILLSECS = 15000;
        /// <summary>
        /// 最大录像长度
        /// </summary>
        public const int MAX_LENGTH_OF_RECORD_JALVIREX = 256;
        /// <summary>
        /// 最大录像个数
        /// </summary>
        public const int MAX_COUNT_OF_RECORD = 10;
        /// <summary>
        /// 最大录像个数(类型0)
        /// </summary>
        public const int MAX_COUNT_OF_RECORD_TYPE0 = 40;

        /// <summary>
        /// 录像信息类型3结构大小
        /// </summary>
        public static int SIZE_OF_RECORD_INFO_TYPE3 = Marshal.SizeOf(typeof(ALVOVIA_RECORD_INFO));
        /// <summary>
        /// 录像信息类型0结构大小
        /// </summary>
        public static int SIZE_OF_RECORD_INFO_TYPE0 = Marshal.SizeOf(typeof(ALVOVIA_RECORD_INFO_TYPE0));
    }
    /// <summary>
    /// 录放像时间类型2结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential,Pack=1)]
    public class ALVOVIA_OPEN_PLAY_BACK_ARGS_TYPE2
    {
        /// <summary>
        /// 类型2
        /// </summary>
        public int openPlaybackArgsType = 2;
        /// <summary>
        /// 开始时间
        /// </summary>
        public uint sTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public uint eTime;
        /// <summary>
        /// 偏移时间
        /// </summary>
        public uint offsetTime;
        /// <summary>
        /// 返回的录像流没带RIFF头的形式 0-正常 1-无头
        /// </summary>
        public int videoMode;
    }
    #endregion
}

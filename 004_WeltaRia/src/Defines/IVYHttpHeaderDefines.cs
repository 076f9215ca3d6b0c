/*
 * Constants for the request layer: client and batch limits, the '|' field separator, and the key
 * names and fixed flags used in HTTP fields and UDP messages.
 */
namespace WeltaRia.Defines
{
    /// <summary>
    /// HTTP部分定义
    /// </summary>
    public class IVYHttpHeaderDefines
    {
        public const int _nMaxClientNums = 2048; //最大请求数
        /// <summary>
        /// Upper bound of 10 cached batches. It pairs with the lower bound of 5 on the next line.
        /// </summary>
        public const int _nMaxReqCloudPublishDataNums = 10; //最大缓存10个批次
        public const int _nReqCloudPublishDataAtMinNum = 5; //最小5个批次
        public const char _cSplitValue = '|'; //分隔符

        public const string _sPCMacKey = "PCMAC"; //PCMAC字段
        public const string _sSqlQueryKey = "REQSQL"; //REQ字段
        public const string _sCmdKey = "REQCMD"; //REQ字段
        public const string _sCloudCmdKey = "REQCLOUDCMD"; //云端REQ字段
        public const string _sUdpConnectionKey = "IVYUdpConnectionKey"; //清空缓存记录消息
        /// <summary>
        /// The begin flag ends with the '|' separator, unlike the RECV and END flags, so fields can
        /// follow it directly.
        /// </summary>
        public const string _sUdpContentBeginFlag = "CMD=BGIN|"; //Udp连接传输格式的固定头
        public const string _sUdpContentRecvFlag = "CMD=RECV";
        public const string _sUdpContentEndFlag = "CMD=END";
    }
}

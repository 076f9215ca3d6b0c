/*
 * Pack-1 structs that give the byte layout of the private protocol head and of the request and
 * reply payloads sent after it. IniteReqHead and SendProtocolMsg fill the head fields; the payload
 * type is the generic content that SendProtocolMsg serializes right after the head. Field order
 * and field types fix the byte offsets on both sides, so reordering or retyping a field moves
 * every later value. Most request payloads begin with the login handle and the replies carry a
 * result code. ByValTStr strings occupy a fixed width including the terminating null.
 */
using CynoNia.SDK;
using System;
using System.Runtime.InteropServices;

namespace CyvaRia.Protocol.Defines
{

    //-------------------------------------------------
    //      传输数据包头
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IVYPrivProtocolHead
    {
        /// <summary>
        /// SendProtocolMsg sets this to the child process index it resolved from the process id.
        /// </summary>
        public int nChildProcSequence;                   //子进程的回传识别ID
        /// <summary>
        /// Taken from the process-wide counter in IniteReqHead, so each head gets a different
        /// value.
        /// </summary>
        public UInt64 nSequence;                         //父进程的识别ID
        public SDKDefinedDevType nDevType;               //设备类型
        /// <summary>
        /// IniteReqHead chooses this from the child type: SDKCallEx, PbWndCall or WebAppCall.
        /// </summary>
        public PrivProtocolCmd nCmd;                     //命令(进程通讯专用)
        public PrivProtocolSdkCmdEx nSdkCmdEx;           //SDKCallEx命令字
        /// <summary>
        /// SendProtocolMsg computes this from the command timeout through
        /// CalcChildProcExcuteBeforeSeconds.
        /// </summary>
        public UInt64 nExcuteBeforeSec;                  //当前指令的执行前置时间(超过此时间后可被丢弃)
        public UInt32 nLoginHandle;                    //IVY_Login后返回的句柄
        public Int32 nTimeout;                          //调用接口的超时间
        public Int32 nChannel;                          //设备对应通道
        /// <summary>
        /// 64 bytes on the wire, so at most 63 characters fit; IniteReqHead also cuts the key to
        /// _nOperateKeyLen before it stores it here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szOperateKey;           //客户端控制识别ID(注: 逻辑一定要保证调用是同一个设备同一个通道调用的串行化!!!)
    }


    //-------------------------------------------------
    //      Handle相关请求

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqSendCommand
    {
        public UInt32 nLoginHandle;
        public Int32 nTimeout;          //超时时间等登陆行为
        /// <summary>
        /// Unsigned here, while the other command fields, such as the one in
        /// RennoRexReqByHandleNTNCNCmd, are Int32.
        /// </summary>
        public UInt32 nCmd;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqGetStream
    {
        /// <summary>
        /// Unlike most requests, this struct also carries its own result field, nResult, at the end
        /// of the payload.
        /// </summary>
        public uint nLoginHandle;
        //参数输入
        public ALVOVIA_STREAM_TYPE nStreamType;
        public Int32 nDecodeFormat;
        public Int32 nSpeed;
        public Int32 nChannel;
        public Int32 nStreamLen;
        //返回结果
        public Int32 nResult;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IVYWebCommonResp
    {
        public int nResult;
    }

    /// <summary>
    /// The start and end times and the file size are unsigned 32-bit values; nTimeout is the only
    /// signed field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqDownloadPb
    {
        public UInt32 nLoginHandle;
        public uint nFileSize;
        public uint nStartTime;
        public uint nEndTime;
        public uint nRecordType;
        public uint nChannel;
        public Int32 nTimeout;
    }

    /// <summary>
    /// Channel comes last here, after the timeout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqOpenAudio
    {
        public UInt32 nLoginHandle;
        public Int32 nAudioType;
        public Int32 nTimeout;
        public Int32 nChannel;
    }

    /// <summary>
    /// iMaxSize is signed, while RennoRexReqDownloadPb keeps its size unsigned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqStartRecord
    {
        public UInt32 nLoginHandle;
        public ALVOVIA_RECORD_TYPE nRecordType;
        public Int32 iMaxSize;
        public Int32 nChannel;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqNetSnap
    {
        public uint nLoginHandle;
        public int nTimeout;
        /// <summary>
        /// 512 bytes on the wire, so the file name holds at most 511 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)] public string szFileName;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqJalvirexIPCDownloadPb
    {
        public uint nLoginHandle;
        public uint nRecordType;
        /// <summary>
        /// Same 512-byte fixed width as the other path strings, so the name holds at most 511
        /// characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)] public string szRecordNameInDev;
        public Int32 nTimeout;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqIVYUpgrade
    {
        public UInt32 nLoginHandle;
        /// <summary>
        /// The path sits between the handle and the upgrade type, so its fixed 512 bytes come
        /// before every later field's offset.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)] public string szFilePath;
        public ALVOVIA_UPGRADE_TYPE nUpgradeType;
        public int nChannel;
        public int nTimeout;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqFiremanCmd
    {
        public UInt32 nLoginHandle;
        public Int32 nTimeout;                         //超时时间
        /// <summary>
        /// Both string values take a fixed 64 bytes, with the Int32 nPValue between them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szIValue;
        public Int32 nPValue;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szNValue;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqPermissionLevel
    {
        public UInt32 nLoginHandle;
        public Int32 nPrivilege;                //特权等级
    }

    //SDKEx中常用的组合结构：
    //1.登陆句柄、超时时间
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqByHandleNT
    {
        /// <summary>
        /// Handle then timeout; this is the smallest of the request forms that carry a timeout.
        /// </summary>
        public UInt32 nLoginHandle;
        public Int32 nTimeout;                          //超时时间等登陆行为
    }
    //2.ALVOVIA_URL和P2P模式
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqCreateEx1
    {
        /// <summary>
        /// The URL struct is laid out inline, so its own size decides where nP2PMode and every
        /// later field begin.
        /// </summary>
        public ALVOVIA_URL objUrl;            //URL
        public ALVOVIA_P2P_MODE nP2PMode;     //P2PMode
        public int devType;                 //默认传SDK类型
        public int streamType;              //默认传0
        /// <summary>
        /// The four strings take 64, 32, 64 and 128 bytes, so each value holds one character less
        /// than its width.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szUid;//用户唯一ID
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szMac;//设备mac地址
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szUser;//设备登录账号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szPassword;//设备密码
    }

    //3.用于获取当前局域网搜索设备的数量
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqDiscovery
    {
        /// <summary>
        /// The only field in this request, so the payload is four bytes.
        /// </summary>
        public Int32 nSearchCount;    //搜索数量
    }

    //4.句柄
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqByHandle
    {
        /// <summary>
        /// The payload is just the four-byte handle.
        /// </summary>
        public UInt32 nLoginHandle;
    }

    //5.句柄+通道
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqByHandleNC
    {
        public UInt32 nLoginHandle;
        public Int32 nChannel;        //通道号
    }


    //6.打开视频流时使用的协议
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqOpenVideoType0
    {
        public UInt32 nLoginHandle;
        /// <summary>
        /// The open-video arguments are embedded inline between the handle and the timeout, so
        /// their size moves nTimeout and nChannel.
        /// </summary>
        public ALVOVIA_OPEN_VIDEO_ARGS_TYPE0 objOpenVideoArg0;
        public Int32 nTimeout;        //超时时间等登陆行为
        public Int32 nChannel;        //通道号
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqOpenVideoType1
    {
        public UInt32 nLoginHandle;
        /// <summary>
        /// Same layout as type 0, with the type 1 argument struct embedded in place of the type 0
        /// one.
        /// </summary>
        public ALVOVIA_OPEN_VIDEO_ARGS_TYPE1 objOpenVideoArg1;
        public Int32 nTimeout;        //超时时间等登陆行为
        public Int32 nChannel;        //通道号
    }

    //7.句柄+通道+超时
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqByHandleNTNC
    {
        public UInt32 nLoginHandle;
        /// <summary>
        /// Channel comes before timeout here, the reverse of RennoRexReqByHandleNTNCNCmd, so the
        /// two structs cannot be swapped even though their first fields match.
        /// </summary>
        public Int32 nChannel;          //通道号
        public Int32 nTimeout;          //超时时间等登陆行为
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqByHandleNTNCNCmd
    {
        public UInt32 nLoginHandle;
        /// <summary>
        /// Timeout comes before channel here, unlike RennoRexReqByHandleNTNC.
        /// </summary>
        public Int32 nTimeout;          //超时时间等登陆行为
        public Int32 nChannel;          //通道号
        public Int32 nCmd;              //命令字
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexReqByHandleNTNCNLen
    {
        public UInt32 nLoginHandle;
        public Int32 nChannel;
        public Int32 nTimeout;
        /// <summary>
        /// Follows the same handle, channel, timeout order as RennoRexReqByHandleNTNC, then adds a
        /// buffer length.
        /// </summary>
        public Int32 nDstBufferLen;
    }


    //------------------------------回包----------------------

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexRespIVYUpgrade
    {
        /// <summary>
        /// The result comes first, then the upgrade state.
        /// </summary>
        public Int32 nResult;
        public ALVOVIA_UPGRADE_STATE nUpgradeState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexRespPermissionLevel
    {
        /// <summary>
        /// Privilege comes before the result, the reverse of RennoRexRespModel's result-first
        /// order.
        /// </summary>
        public Int32 nPrivilege;                //特权等级
        public Int32 nResult;                       //结果
    }


    //创建句柄时返回句柄
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexRespCreate
    {
        /// <summary>
        /// Signed here while every request stores the handle as UInt32, so a handle above
        /// Int32.MaxValue reads back negative in this reply.
        /// </summary>
        public Int32 nLoginHandle;       //收到的句柄
    }

    //常用结构

    //------2.事件
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexRespEvent
    {
        /// <summary>
        /// The event comes before the result, unlike RennoRexRespModel, which puts the result first.
        /// </summary>
        public ALVOVIA_EVENT objEvent;//事件对象
        public Int32 nResult;       //接收结果
    }

    //------3.模式
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexRespModel
    {
        public Int32 nResult;           //结果
        /// <summary>
        /// The result comes first, then the model.
        /// </summary>
        public Int32 nModel;            //模式
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IVYPbCommandReqOnly
    {
        /// <summary>
        /// Channel is unsigned here, while most other requests use Int32 for it.
        /// </summary>
        public UInt32 nChannel;
        public Int32 nTimeout;
    }

    //------5.获取YUV大小
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexRespResultNYUVSize
    {
        /// <summary>
        /// The frame struct is embedded first, so its size sets the offset of the result and of the
        /// three plane sizes after it.
        /// </summary>
        public ALVOVIA_FRAME objALVOVIA_FRAME;//获取YUV大小对象
        public Int32 nResult;       //接收结果
        public Int32 nYSize;
        public Int32 nUSize;
        public Int32 nVSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RennoRexRespResultCodeOnly
    {
        /// <summary>
        /// The reply holds only the four-byte result code.
        /// </summary>
        public Int32 nResult;
    }
}

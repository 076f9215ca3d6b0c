/*
 * Process types, command codes and fixed-layout client id messages for the private protocol
 * between the host and its child processes. PrivChildProcType selects the head command in
 * IniteReqHead and the index lookup in SendProtocolMsg. All members take implicit ordinal values,
 * so inserting a member renumbers every member after it, and a message built with one numbering
 * can be misread under another. PrivProtocolSdkCmdEx groups commands in ranges between _Begin and
 * _End markers, and SendProtocolMsg tests membership with strict comparisons against those
 * markers.
 */
using CynoNia.SDK;
using System.Runtime.InteropServices;
using CynoNia.Defines;

namespace CyvaRia.Protocol.Defines
{
    /// <summary>
    /// Values run SDKProc 0, LocalPbProc 1, WebApp 2, DataAgent 3; DataAgent has no case in either
    /// switch in VMSProtocolCaller.
    /// </summary>
    public enum PrivChildProcType
    {
        SDKProc, //SDK进程 (顺序不可修改,修改后会导致渲染器进程找不到或无法创建SDK内核窗口)
        LocalPbProc,  //本地回放进程
        WebApp,      //Web进程
        DataAgent,    //数据代理进程
    }

    /// <summary>
    /// None is -1, so PbWnd1 gets 0 and the later members count up from there.
    /// </summary>
    public enum CommonChildProcType
    {
        None = -1,
        PbWnd1,
        PbWnd2,
        PbWnd3,
        PbWnd4,
        WebWnd,
        DataAgentWnd,
    }
    /// <summary>
    /// None is -1, so ReqClientID is 0, SDKCallEx 1, PbWndCall 2 and WebAppCall 3; IniteReqHead
    /// writes one of the middle three into the head.
    /// </summary>
    public enum PrivProtocolCmd
    {
        None = -1,
        //公共协议部分
        ReqClientID,   //	dev->Host	    获取客户端信息
        //SDK模块通讯专用
        SDKCallEx, //  dev->Host	    SDK内核功能调用
        //本地回放窗口专用(与SDK模块格式一致(不同窗体用订阅)，只是需要子进程先创建窗口)
        PbWndCall,     // dev->Host	    PlaybackWnd功能调用
        //WEB专用
        WebAppCall,     // dev->Host	    Web App功能调用
        WebSelfPush,    //  Host->dev	    Web自身向外部通知
        NotifyVMSClient,   // Host->dev    notice to the child (no answer)
        ReqHeartBeat,      // Host->dev    heart beat (no answer)
    }

    /// <summary>
    /// The marker members take values too, so a command inserted inside a range shifts both that
    /// range's end marker and every later range.
    /// </summary>
    public enum PrivProtocolSdkCmdEx
    {
        CmdRelated_Begin,
        Discovery,
        GetPermissionLevel,
        CheckHandle,
        Destroy,
        GetModel,
        Login,
        Logout,
        CreateEx1,
        CreateEx3,
        SetNorvenixDispatchServer,
        SendCommand,
        DoCGI,
        GetEvent,
        GetEvent2,
        NetSnap,
        IVYUpgrade,
        IVYUpgradeEx,
        Fireman,
        CmdRelated_End,


        LiveRelated_Begin,             //  多码流部分
        OpenVideoType0,
        OpenVideoType1,
        CloseVideo,
        ManualAllocLiveMemory,
        ManualFreeLiveMemory,
        OpenAudio,
        CloseAudio,
        OpenTalk,
        SendTalkDatas,
        CloseTalk,
        GetStream,
        GetRawStream,
        LiveRelated_End,


        /// <summary>
        /// A command belongs to this range only when its value is strictly greater than
        /// PlaybackRelated_Begin and strictly less than PlaybackRelated_End.
        /// </summary>
        PlaybackRelated_Begin,        //  录像回放部分
        GetPlaybackRecordList,
        GetPlaybackRecordList1,
        OpenPlayback,
        OpenPlaybackEx,
        ClosePlayback,
        DownloadPlayback,
        DownloadJalvirexNVRPlayback,
        DownloadJalvirexIPCPlayback,
        DownloadCancel,
        DownloadJalvirexNVRCancel,
        DownloadJalvirexIPCCancel,
        PlaybackCmd,
        GetPlaybackStream,
        GetPlaybackRawStream,
        StartRecord,
        StopRecord,
        PlaybackRelated_End,

        PlaybackWnd_Begin,           //  本地回放窗口部分(SDKExEnum)
        EnsurePbWnd,
        OpenPb,
        ResetPb,
        PlaybackWnd_End,

        WebAppWnd_Begin,      //Web窗口
        CommonCallGotoUrl,            //跳转之前,WEB需要先进行资源释放操作,这里作为给WEB提供参数的入口
        PushFromChild,     //子进程向父框体发送通知,让父框体执行对应的逻辑,如授权信息刷新.
        WebAppWnd_End,

        DataAgent_Begin,   //数据代理服务
        /// <summary>
        /// DataAgent_Begin and DataAgent_End are adjacent, so this range holds no command.
        /// </summary>
        DataAgent_End,
    }

    /// <summary>
    /// With Pack 1 and the default ANSI character set, the version string takes 32 bytes, which
    /// leaves room for 31 characters and a terminating null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ReqClientID
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szProtocolVersion;
    }

    /// <summary>
    /// Three 4-byte ints then four 32-byte strings give a 140-byte message; the field order fixes
    /// where each value sits in the bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RespClientID
    {
        public int nChildProcSequence;
        public int nProcType;
        public int nPbWndIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szProtocolVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szDevManufactory;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szClientID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szClientTime;
    }
}

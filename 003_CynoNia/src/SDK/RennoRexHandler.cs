/*
 * Declares the native entry points of a camera-device SDK and its helper libraries so the rest of
 * the program can reach them through static calls on this class. Most imports take a uint handle
 * plus timeout and channel arguments, and they pass strings, paths and output buffers as
 * caller-owned byte arrays. IniteSdk configures SDK logging and starts the core, and it only has
 * an effect on its first call. Two small wrappers call the Cdecl encrypt and decrypt exports,
 * passing the input array's length. Callbacks handed to native code are plain delegates, so the
 * managed side must keep them reachable for as long as they can be called.
 */
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace CynoNia.SDK
{
    /// <summary>
    /// Tells the .NET Framework runtime to skip the unmanaged-code permission stack walk on every
    /// native call declared in this class.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    public class RennoRexHandler
    {
        #region dll define
        /// <summary>
        /// 存放由SDK Core提供的核心封装Dll
        /// </summary>
        public const string _sTorroBexSdkName = "AlvoViaSdkDll.dll";
        /// <summary>
        /// Each library has an X86 and an X64 path. Every DllImport in this class names an X64
        /// path, so the process must run as 64-bit, or loading fails with BadImageFormatException.
        /// </summary>
        private const string _sTorroBexSdk32Dll = @".\SDK_X86\AlvoViaSdkDll.dll";
        private const string _sTorroBexSdk64Dll = @".\SDK_X64\AlvoViaSdkDll.dll";
        private const string _sICryptoApi32Dll = @".\SDK_X86\IvyCryptoRtl.dll";
        private const string _sICryptoApi64Dll = @".\SDK_X64\IvyCryptoRtl.dll";
        private const string _sIvyAESApi32Dll = @".\SDK_X86\libJalvirexDesRtl.dll";
        private const string _sIvyAESApi64Dll = @".\SDK_X64\libJalvirexDesRtl.dll";
        private const string _sIvyPushApi32Dll = @".\SDK_X86\MsgPushRtl.dll";
        private const string _sIvyPushApi64Dll = @".\SDK_X64\MsgPushRtl.dll";
        private const string _sTorroBexCommon32Dll = @".\SDK_X86\IVYCommonDll.dll";
        private const string _sTorroBexCommon64Dll = @".\SDK_X64\IVYCommonDll.dll";
        private const string _sTorroBexCommonTestDll = @".\SDK_TEST\IVYCommonDll.dll";
        /// <summary>
        /// Guards IniteSdk. It starts false and only IniteSdk sets it, and nothing shown sets it
        /// back to false.
        /// </summary>
        private static bool _bIsInited = false;
        #endregion

        #region define
        /// <summary>
        /// A shared instance created when the type is first used. Every member shown here is
        /// static, so the instance holds no state of its own.
        /// </summary>
        public static RennoRexHandler _objRennoRexHandler = new RennoRexHandler();
        /// <summary>
        /// A delegate given to native code, such as through MSGPUSH_Init, must stay reachable while
        /// native code can call it. A static field keeps its target alive for the life of the
        /// process.
        /// </summary>
        public static CallbackDelegateB ptrCloudPushMsgCallbackFun;
        #endregion

        #region ivy sdk
        /// <summary>
        /// 函数必须在所有回调函数被调用之前调用
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Init")]
        public static extern void ALVOVIA_Init();

        /// <summary>
        /// 获取SDK版本号字符串
        /// </summary>
        /// <param name="szVer"></param>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Version")]
        public static extern void ALVOVIA_Version(byte[] szVer);

        /// <summary>
        /// CharSet has no effect on byte[] arguments, so the path goes to native code as raw bytes
        /// in whatever encoding the caller chose. IniteSdk uses Encoding.Default.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Unicode, EntryPoint = "ALVOVIA_SetLog")]
        public static extern void ALVOVIA_SetLog(int iLevel, byte[] szPath, int iMaxSize);

        /// <summary>
        /// The callback type taken by MSGPUSH_Init. Its buffer arrives as a raw pointer, so any
        /// data must be copied out, for example with Marshal.Copy, during the call.
        /// </summary>
        public delegate int CallbackDelegateB(IntPtr pBuffer);

        /// <summary>
        /// API是同步的
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="iCountOfNode"></param>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Discovery")]
        public static extern unsafe void ALVOVIA_Discovery(ALVOVIA_DEV_NODE* nodes, ref int iCountOfNode);

        /// <summary>
        /// Takes no arguments and works on the SDK-wide discovery state reported by
        /// ALVOVIA_GetDiscoveryState, not on a device handle.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_RestartDiscovery")]
        public static extern void ALVOVIA_RestartDiscovery();

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_StopDiscovery")]
        public static extern void ALVOVIA_StopDiscovery();
        
        /// <summary>
        /// 枚举查看当前discovery状态
        /// </summary>
        /// <returns>
        /// 2: Discovery is stopped.
        /// 1: When the Discovery() API is called Discovery(), a new thread will be created internally which will complete the search in the background. The API is non-blocking. 
        /// When the status is 'Discovering', it means that there is a background Discovery thread is searching for nearby devices.
        /// 0: Initialized, "0" will only be returned when you close the host network interface immediately after call the init API.
        /// </returns>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetDiscoveryState")]
        public static extern int ALVOVIA_GetDiscoveryState();

        /// <summary>
        /// Returns int, while every call below that takes a device handle declares it as uint, so
        /// callers convert between the two. url is passed by ref, which gives native code a pointer
        /// into the caller's struct.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Create")]
        public static extern int ALVOVIA_Create(ref ALVOVIA_URL url,
            byte[] szUid, byte[] szUser, byte[] szPassword, ALVOVIA_P2P_MODE mode);

        /// <summary>
        /// Same as ALVOVIA_Create, with an added devType argument.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CreateEx")]
        public static extern int ALVOVIA_CreateEx(ref ALVOVIA_URL url, byte[] szUid, byte[] szUser,
            byte[] szPassword, ALVOVIA_P2P_MODE mode, int devType);

        /// <summary>
        /// Adds a MAC byte array and a streamType argument compared with ALVOVIA_CreateEx.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CreateEx_1")]
        public static extern int ALVOVIA_CreateEx_1(ref ALVOVIA_URL url, byte[] szUid, byte[] szMac, byte[] szUser,
           byte[] szPassword, ALVOVIA_P2P_MODE mode, int devType, int streamType);

        /// <summary>
        /// Takes two ALVOVIA_P2P_MODE values: the general mode and a separate doorbellMode.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CreateEx_3")]
        public static extern int ALVOVIA_CreateEx_3(ref ALVOVIA_URL url, byte[] szUid, byte[] szMac, byte[] szUser,
           byte[] szPassword, ALVOVIA_P2P_MODE mode, ALVOVIA_P2P_MODE doorbellMode, int devType, int streamType);

        /// <summary>
        /// The server string is a raw byte array, so the caller chooses its encoding and
        /// termination.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_SetNorvenixDispatchServer")]
        public static extern int ALVOVIA_SetNorvenixDispatchServer(uint handle, byte[] szServer);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Destroy")]
        public static extern void ALVOVIA_Destroy(uint handle);

        /// <summary>
        /// The enum return is marshaled as its underlying integer type.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CheckHandle")]
        public static extern ALVOVIA_HANDLE_STATE ALVOVIA_CheckHandle(uint handle);

        /// <summary>
        /// iTimeout is passed as given; the call returns an int status.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Login")]
        public static extern int ALVOVIA_Login(uint handle, int iTimeout);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Logout")]
        public static extern void ALVOVIA_Logout(uint handle);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Fireman")]
        public static extern int ALVOVIA_Fireman(byte[] i, int pt, byte[] n, int timeout);

        /// <summary>
        /// args is an untyped pointer, so the caller must lay out and fill the argument block in
        /// unmanaged memory before the call.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_OpenVideo")]
        public static extern int ALVOVIA_OpenVideo(uint handle, IntPtr args, int iTimeout, int iChannel);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CloseVideo")]
        public static extern int ALVOVIA_CloseVideo(uint handle, int iTimeout, int iChannel);

        /// <summary>
        /// These live-buffer calls are scoped to a handle and a channel, like the open and close
        /// calls around them.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CleanLiveBuffer")]
        public static extern int ALVOVIA_CleanLiveBuffer(uint handle, int iChannel);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_ManualAllocLiveMemory")]
        public static extern int ALVOVIA_ManualAllocLiveMemory(uint handle, int iChannel);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_ManualFreeLiveMemory")]
        public static extern int ALVOVIA_ManualFreeLiveMemory(uint handle, int iChannel);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_OpenAudio")]
        public static extern int ALVOVIA_OpenAudio(uint handle, int stream, int iTimeout, int iChannel);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CloseAudio")]
        public static extern int ALVOVIA_CloseAudio(uint handle, int iTimeout, int iChannel);

        /// <summary>
        /// Both this and ALVOVIA_GetPlaybackRecordList1 bind to the same native export. This one
        /// takes a void pointer for unsafe callers.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetPlaybackRecordList")]
        public static extern unsafe int ALVOVIA_GetPlaybackRecordList(uint handle, IntPtr args, void* list, int iTimeout, int iChannel);

        /// <summary>
        /// The IntPtr form of the same export, for callers that hold the list in Marshal-allocated
        /// memory instead of a fixed pointer.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetPlaybackRecordList")]
        public static extern int ALVOVIA_GetPlaybackRecordList1(uint handle, IntPtr args, IntPtr list, int iTimeout, int iChannel);
        
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_OpenPlayback")]
        public static extern int ALVOVIA_OpenPlayback(uint handle, IntPtr args, int iTimeout, int iChannel);

        /// <summary>
        /// szOutPbDetails is written by native code, but no size is passed, so the caller must
        /// allocate enough room.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_OpenPlaybackEx")]
        public static extern int ALVOVIA_OpenPlaybackEx(uint handle, IntPtr args, byte[] szOutPbDetails, int iTimeout,
            int iChannel);
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_PlaybackFastForward")]
        public static extern int ALVOVIA_PlaybackFastForward(uint handle, int nSpeed, int iTimeout);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_ClosePlayback")]
        public static extern int ALVOVIA_ClosePlayback(uint handle, IntPtr args, int iTimeout, int iChannel);

        /// <summary>
        /// cmdData is passed without a length, so its size is implied by cmd.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_PlaybackCmd")]
        public static extern int ALVOVIA_PlaybackCmd(uint handle, ALVOVIA_PLAYBACK_CMD cmd, byte[] cmdData, int iTimeout,
            int iChannel);

        /// <summary>
        /// records points to unmanaged memory the caller prepares. dstPath is a raw byte path.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DownLoadRecord")]
        public static extern int ALVOVIA_DownLoadRecord(uint handle, IntPtr records, byte[] dstPath, int timeout);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DownLoadCancel")]
        public static extern int ALVOVIA_DownLoadCancel(uint handle);

        /// <summary>
        /// Takes a record count, nCount, where the other download calls take a timeout.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DownLoadJalvirexNVRRecord")]
       public static extern int ALVOVIA_DownLoadJalvirexNVRRecord(uint handle, IntPtr records, byte[] dstPath, int nCount);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DownloadJalvirexNVRCancel")]
        public static extern int ALVOVIA_DownloadJalvirexNVRCancel(uint handle);

        /// <summary>
        /// ALVOVIA_DownLoadJalvirexIPCRecordEx has no native export of its own. It binds to
        /// ALVOVIA_DownLoadJalvirexIPCRecord with the records passed as an IntPtr.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DownLoadJalvirexIPCRecord")]
        public static extern int ALVOVIA_DownLoadJalvirexIPCRecordEx(uint handle, IntPtr records, byte[] dstPath, int timeout);

        /// <summary>
        /// The byte[] form of the same export. The array is pinned for the call, so native code
        /// sees the caller's bytes directly.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DownLoadJalvirexIPCRecord")]
        public static extern int ALVOVIA_DownLoadJalvirexIPCRecord(uint handle, byte[] records, byte[] dstPath, int timeout);
        

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DownLoadJalvirexIPCRecordCancel")]
        public static extern int ALVOVIA_DownLoadJalvirexIPCRecordCancel(uint handle, int timeout);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_OpenTalk")]
        public static extern int ALVOVIA_OpenTalk(uint handle, int iTimeout, int iChannel);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_CloseTalk")]
        public static extern int ALVOVIA_CloseTalk(uint handle, int iTimeout, int iChannel);

        /// <summary>
        /// iSizeOfData is passed separately from the array, so a caller can send only the first
        /// part of a larger buffer.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_SendTalkData")]
        public static extern int ALVOVIA_SendTalkData(uint handle, byte[] data, int iSizeOfData, int iChannel);

        /// <summary>
        /// The ALVOVIA_FUN_STREAM_CB passed here is called from native code after registration. The
        /// caller must keep a reference to it for as long as the handle can deliver frames.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_SetStreamCallback")]
        public static extern int ALVOVIA_SetStreamCallback(uint handle, ALVOVIA_FUN_STREAM_CB cb, ALVOVIA_STREAM_CB_TYPE type,
            int iDecodeFmt, IntPtr userData);

        /// <summary>
        /// Native code calls this with a reference to a frame struct and the userData pointer given
        /// at registration.
        /// </summary>
        public delegate void ALVOVIA_FUN_STREAM_CB(ref ALVOVIA_FRAME pFrame, IntPtr pOutPtr);

        /// <summary>
        /// The event counterpart of the stream callback. It is registered through
        /// ALVOVIA_SetEventCallback and, like it, must stay referenced while the handle can raise
        /// events.
        /// </summary>
        unsafe public delegate int ALVOVIA_FUN_EVENT_CB(ref ALVOVIA_EVENT pEvent, IntPtr pOutPtr);
        
        /// <summary>
        /// data receives a pointer written by native code, and iOutLen its length. Because it is
        /// typed char*, indexing steps two bytes per element, so byte-wise reads need a cast to
        /// byte*.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetStreamData")]
        public static extern unsafe int ALVOVIA_GetStreamData(uint handle, ALVOVIA_STREAM_TYPE stream, char** data, ref int iOutLen,
            ref int iSpeed, int iDecodeFmt, int iChannel);
        
        /// <summary>
        /// iLenOfOut is passed by reference so native code can write back the output length.
        /// bH265Src is a 4-byte integer flag, not a marshaled bool.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_SnapshotH264RawVideoData")]
        public static extern int ALVOVIA_SnapshotH264RawVideoData(uint handle, byte[] inData, int iLenOfInData,
            byte[] outData, ref int iLenOfOut, int bH265Src);

        /// <summary>
        /// Returns its picture the same way as ALVOVIA_GetStreamData: a native pointer through data
        /// and a length through iOutLen.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_KeyFrame2Picture")]
        public static extern unsafe int ALVOVIA_KeyFrame2Picture(uint handle, byte[] inData, int iLenOfInData, char** data,
            ref int iOutLen, int channel);

        /// <summary>
        /// Same out-pointer pattern as ALVOVIA_GetStreamData, without the iDecodeFmt argument.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetRawStreamData")]
        public static extern unsafe int ALVOVIA_GetRawStreamData(uint handle, ALVOVIA_STREAM_TYPE stream, char** data, ref int iOutLen,
            ref int iSpeed, int iChannel);

        /// <summary>
        /// The playback twin of ALVOVIA_SetStreamCallback. The delegate passed here has the same
        /// lifetime requirement while playback frames can arrive.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_SetPlaybackStreamCallback")]
        public static extern int ALVOVIA_SetPlaybackStreamCallback(uint handle, ALVOVIA_FUN_STREAM_CB cb,
            ALVOVIA_STREAM_CB_TYPE type, int iDecodeFmt, IntPtr userData);

        /// <summary>
        /// The playback twin of ALVOVIA_GetStreamData, with the same out-pointer and two-byte char
        /// indexing.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetPlaybackStreamData")]
        public static extern unsafe int ALVOVIA_GetPlaybackStreamData(uint handle, ALVOVIA_STREAM_TYPE stream, char** data,
            ref int iOutLen, ref int iSpeed, int iDecodeFmt, int iChannel);

        /// <summary>
        /// The playback twin of ALVOVIA_GetRawStreamData.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetPlaybackRawStreamData")]
        public static extern unsafe int ALVOVIA_GetPlaybackRawStreamData(uint handle, ALVOVIA_STREAM_TYPE stream, char** data, ref int iOutLen,
            ref int iSpeed, int iChannel);
        
        /// <summary>
        /// The file name is a raw byte array, so its encoding is chosen by the caller.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_NetSnapPicture")]
        public static extern int ALVOVIA_NetSnapPicture(uint handle, byte[] szFileName, int timeout);

        /// <summary>
        /// iMaxSize and iChannel go to native code unchanged.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_StartRecord")]
        public static extern int ALVOVIA_StartRecord(uint handle, ALVOVIA_RECORD_TYPE type, byte[] szFileName,
            int iMaxSize, int iChannel);

        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_StopRecord")]
        public static extern int ALVOVIA_StopRecord(uint handle, int iChannel);

        /// <summary>
        /// iSizeOfResp is passed by reference: the caller passes a value in and native code can
        /// overwrite it.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_DoCGI")]
        public static extern int ALVOVIA_DoCGI(uint handle, byte[] szCGI, byte[] szXmlResp, ref int iSizeOfResp,
            int iTimeout);

        /// <summary>
        /// Both cmdData and response are paired with explicit sizes. The response size is passed by
        /// reference so native code can report back.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_SendCommand")]
        public static extern int ALVOVIA_SendCommand(uint handle, uint cmd, byte[] cmdData, int iSizeOfCmdData,
            byte[] response, ref int iSizeOfResponse, int iTimeout);

        /// <summary>
        /// pEvent is passed by ref, so native code fills the caller's struct in place.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetEvent")]
        public static extern int ALVOVIA_GetEvent(uint handle, ref ALVOVIA_EVENT pEvent);

        /// <summary>
        /// The same pattern as ALVOVIA_GetEvent, with the ALVOVIA_EVENT2 layout.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetEvent2")]
        public static extern int ALVOVIA_GetEvent2(uint handle, ref ALVOVIA_EVENT2 pEvent);

        /// <summary>
        /// The delegate passed here must stay referenced for as long as the handle can raise
        /// events, or the collected delegate's pointer is left dangling.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_SetEventCallback")]
        public static extern int ALVOVIA_SetEventCallback(uint handle, ALVOVIA_FUN_EVENT_CB cb, IntPtr userData);

        /// <summary>
        /// aacSize goes in by value and pcmSize by reference, so only the output size can be
        /// written back.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_AAC2PCM")]
        public static extern int ALVOVIA_AAC2PCM(uint handle, byte[] aac, uint aacSize, byte[] pcm, ref uint pcmSize, int channels, int bitsPerSample, int channelLayout);

        /// <summary>
        /// The privilege value comes back through the ref argument; the return value is a separate
        /// int.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetPermissionLevel")]
        public static extern int ALVOVIA_GetPermissionLevel(uint handle, ref int iPrivilege);

        /// <summary>
        /// nUpgradeState is passed by reference so native code can report the upgrade state into
        /// the caller's variable.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_Upgrade")]
        public static extern int ALVOVIA_Upgrade(uint handle, byte[] byteUpdateFileFullName, ALVOVIA_UPGRADE_TYPE nUpdateType, int nChannel, ref ALVOVIA_UPGRADE_STATE nUpgradeState, int iTimeout);

        /// <summary>
        /// Same as ALVOVIA_Upgrade, with a trailing sleepMs argument.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_UpgradeEx")]
        public static extern int ALVOVIA_UpgradeEx(uint handle, byte[] byteUpdateFileFullName, ALVOVIA_UPGRADE_TYPE nUpdateType, int nChannel, ref ALVOVIA_UPGRADE_STATE nUpgradeState, int iTimeout,int sleepMs);

        /// <summary>
        /// These imports use Cdecl. The AlvoViaSdkDll imports above use the platform default,
        /// StdCall. Each data argument is passed by ref to its first byte, so the caller must pass
        /// the first element of an array of at least nLen bytes.
        /// </summary>
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CheckFVStatus")]
        public static extern bool CheckFVStatus(ref byte data, int nLen);
        /// <summary>
        /// Like CheckFVStatus, each of these returns bool, which P/Invoke marshals by default as a
        /// 4-byte Win32 BOOL, so any nonzero native result reads as true.
        /// </summary>
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringA")]
        public static extern bool GetFVStringA(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringB")]
        public static extern bool GetFVStringB(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringC")]
        public static extern bool GetFVStringC(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringD")]
        public static extern bool GetFVStringD(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringE")]
        public static extern bool GetFVStringE(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringF")]
        public static extern bool GetFVStringF(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringG")]
        public static extern bool GetFVStringG(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringH")]
        public static extern bool GetFVStringH(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringI")]
        public static extern bool GetFVStringI(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringJ")]
        public static extern bool GetFVStringJ(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringK")]
        public static extern bool GetFVStringK(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringL")]
        public static extern bool GetFVStringL(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringM")]
        public static extern bool GetFVStringM(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringN")]
        public static extern bool GetFVStringN(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringO")]
        public static extern bool GetFVStringO(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringP")]
        public static extern bool GetFVStringP(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringQ")]
        public static extern bool GetFVStringQ(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringR")]
        public static extern bool GetFVStringR(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringS")]
        public static extern bool GetFVStringS(ref byte data, int nLen);
        [DllImport(_sTorroBexCommon64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFVStringT")]
        public static extern bool GetFVStringT(ref byte data, int nLen);

        /// <summary>
        /// The model value is returned through iModel; the int return is separate.
        /// </summary>
        [DllImport(_sTorroBexSdk64Dll, CharSet = CharSet.Auto, EntryPoint = "ALVOVIA_GetModel")]
        public static extern int ALVOVIA_GetModel(uint handle, ref int iModel, int iTimeout);

        /// <summary>
        /// The managed name adds a prefix; the native export is GeneratePassword. It uses the
        /// default calling convention, and no output length is passed, so byteComputedPwd must be
        /// large enough for what native code writes.
        /// </summary>
        [DllImport(_sICryptoApi64Dll, CharSet = CharSet.Auto, EntryPoint = "GeneratePassword")]
        public static extern int IVYCrypto_GeneratePassword(byte[] byteUid, byte[] byteComputedPwd);

        /// <summary>
        /// These two use Cdecl, unlike the AlvoViaSdkDll imports, and take the length as a 16-bit
        /// value.
        /// </summary>
        [DllImport(_sIvyAESApi64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "JalvirexCrypt_DesEn")]
        public static extern int JalvirexCrypt_DesEn(Byte[] bytePwd, Byte[] byteEncodedPwd, UInt16 nLen);

        /// <summary>
        /// Reached through JalvirexCrypt_DesDe_VMS, which passes the input array's length.
        /// </summary>
        [DllImport(_sIvyAESApi64Dll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "JalvirexCrypt_DesDe")]
        public static extern int JalvirexCrypt_DesDe(Byte[] bytePwd, Byte[] byteDecodedPwd, UInt16 nLen);

        #endregion ivy sdk

        #region ivy msg push

        /// <summary>
        /// 如果不设置Log目录，则默认从ROOT目录写
        /// </summary>
        [DllImport(_sIvyPushApi64Dll, CharSet = CharSet.Auto, EntryPoint = "MSGPUSH_SetLog")]
        public static extern int MSGPUSH_SetLog(byte[] sPath, int nLevel);

        /// <summary>
        /// Native code keeps the pointer made from ptrFun, so the delegate must stay reachable, for
        /// example through ptrCloudPushMsgCallbackFun.
        /// </summary>
        [DllImport(_sIvyPushApi64Dll, CharSet = CharSet.Auto, EntryPoint = "MSGPUSH_Init")]
        public static extern int MSGPUSH_Init(CallbackDelegateB ptrFun);

        /// <summary>
        /// Takes no arguments and returns the push library's state as an int.
        /// </summary>
        [DllImport(_sIvyPushApi64Dll, CharSet = CharSet.Auto, EntryPoint = "MSGPUSH_GetCurrentState")]
        public static extern int MSGPUSH_GetCurrentState();
        
        /// <summary>
        /// 开始接受推送
        /// </summary>
        /// <param name="sIp"></param>
        /// <param name="nPort"></param>
        /// <param name="sUidOfCaller"></param>
        /// <param name="sOpenId"></param>
        /// <returns></returns>
        [DllImport(_sIvyPushApi64Dll, CharSet = CharSet.Auto, EntryPoint = "MSGPUSH_Start")]
        public static extern int MSGPUSH_Start(byte[] sIp, int nPort, byte[] sUidOfCaller, byte[] sOpenId);

        /// <summary>
        /// Takes no arguments and returns an int status.
        /// </summary>
        [DllImport(_sIvyPushApi64Dll, CharSet = CharSet.Auto, EntryPoint = "MSGPUSH_Stop")]
        public static extern int MSGPUSH_Stop();
        #endregion ivy msg push

        #region api
        /// <summary>
        /// Sets SDK logging and then starts the SDK core. Any exception, including
        /// DllNotFoundException or EntryPointNotFoundException from the first native call, is
        /// passed to ExceptionHelper.ExceptionParser, and the method then returns normally.
        /// </summary>
        public static void IniteSdk(bool bIsEnableLog)
        {
            try
            {
                // Calling this more than once returns early, so the log level from the first call
                // wins. The flag is set before ALVOVIA_Init runs, so if initialization throws, later
                // calls still return early. The check-and-set is not synchronized across threads.
                if (!_bIsInited)
                {
                    _bIsInited = true;
                }
                else
                    return;
                // The log path and the log call go to the SDK before ALVOVIA_Init, so logging is
                // configured before the core starts. Level 3 is used when logging is enabled, and
                // 0 when it is disabled. In both cases the size limit is 500.
                string sLogPath = Path.Combine(GlobalDefines._sAppPath, "Log");
                // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on
                // .NET Core, so the bytes of a non-ASCII path depend on the runtime.
                byte[] bSzPath = Encoding.Default.GetBytes(sLogPath);
                if (bIsEnableLog)
                    ALVOVIA_SetLog(3, bSzPath, 500);
                else
                    ALVOVIA_SetLog(0, bSzPath, 500);
                // Runs only on the first call, after logging is set.
                ALVOVIA_Init();
                // Records whether SDK logging was enabled and the folder it was pointed at.
                LogHelper.WriteLog(LogLevel.IVY_INFO, "SDK Log Level", bIsEnableLog, sLogPath);
            }
            catch (Exception e)
            {
                // Reached only when something in the try block throws. The exception goes to
                // ExceptionHelper.ExceptionParser with the flags given here.
                ExceptionHelper.ExceptionParser(false, in e, true);
            }
        }

        /// <summary>
        /// Encrypts bytePwd into byteDecodedPwd through the native export. The caller must size
        /// byteDecodedPwd, because only the input length is passed. Returns 0 if an exception is
        /// caught, and that value cannot be told apart from a native return of 0.
        /// </summary>
        public static int JalvirexCrypt_DesEn_VMS(ref byte[] bytePwd, ref byte[] byteDecodedPwd)
        {
            int iRetCode = 0;
            try
            {
                // The length is cast to ushort without a check, so it wraps above 65535: an input
                // of 65536 bytes passes 0, and 65537 passes 1. A null bytePwd throws
                // NullReferenceException here, which is caught below.
                iRetCode = JalvirexCrypt_DesEn(bytePwd, byteDecodedPwd, (ushort)bytePwd.Length);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, in e, true);
            }
            // Holds the native result, or the initial 0 when the call threw.
            return iRetCode;
        }

        /// <summary>
        /// The decrypting counterpart of JalvirexCrypt_DesEn_VMS, with the same output sizing,
        /// 0-on-exception return and ushort length rules.
        /// </summary>
        public static int JalvirexCrypt_DesDe_VMS(ref byte[] bytePwd, ref byte[] byteDecodedPwd)
        {
            int iRetCode = 0;
            try
            {
                // The same unchecked ushort cast, so inputs longer than 65535 bytes pass a wrapped
                // length.
                iRetCode = JalvirexCrypt_DesDe(bytePwd, byteDecodedPwd, (ushort)bytePwd.Length);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, in e, true);
            }
            return iRetCode;
        }
        #endregion
    }
}

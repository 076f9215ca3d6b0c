/*
 * Builds the header of a request to a child process and sends the request. IniteReqHead fills the
 * head: it picks the command from the child type, builds the operate key from the channel and the
 * device key, sets the device type and takes a new sequence number from a counter that the whole
 * process shares. SendProtocolMsg then sets the deadline, finds the child process by its id,
 * serializes the head together with the content and passes the bytes to
 * ChildProcessManager.SendPrivProtocolMsg. Every exception goes to ExceptionHelper.ExceptionParser
 * and is swallowed, so results come back as return values, never as exceptions.
 */
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Runtime.InteropServices;

namespace CyvaRia.ChildProc
{
    /// <summary>
    /// Holds one VMSProtocolCaller for the whole process; Instance goes through Lazy in its default
    /// thread-safe mode, so the factory runs once even when several threads read Instance together.
    /// </summary>
    public sealed class VMSProtocolCallerSingleton
    {
        private static readonly Lazy<VMSProtocolCallerSingleton> lazyVMSProtocolCallerSingleton = new Lazy<VMSProtocolCallerSingleton>(() => new VMSProtocolCallerSingleton());
        public static VMSProtocolCallerSingleton Instance
        {
            get
            {
                try
                {
                    // If building the value throws, the exception goes to ExceptionParser and the
                    // getter falls through to return null, so callers must check Instance for null
                    // before reading _objVMSProtocolCaller.
                    return (lazyVMSProtocolCallerSingleton != null && lazyVMSProtocolCallerSingleton.Value != null) ? lazyVMSProtocolCallerSingleton.Value : null;
                }
                catch (Exception ex){ ExceptionHelper.ExceptionParser(false,ref ex, true); }
                return null;
            }
        }
        /// <summary>
        /// Created by the field initializer when the private constructor runs, so it exists as soon
        /// as the Lazy value does; it is public and not readonly, so outside code can replace it.
        /// </summary>
        public VMSProtocolCaller _objVMSProtocolCaller = new VMSProtocolCaller();
        private VMSProtocolCallerSingleton() { }
    }

    public class VMSProtocolCaller
    {
        public VMSProtocolCaller()
        {
            try
            {
                var objPrivChildProcessSingleton = ChildProcessManagerSingleton.Instance;
            }
            catch (Exception ex){ ExceptionHelper.ExceptionParser(false,ref ex, true); }
        }

        #region -- Local Property --

        private static readonly VMSProtocolCallerSingleton _objProtocolCallerInstance = VMSProtocolCallerSingleton.Instance;
        /// <summary>
        /// Counter shared by every request head in the process; it only advances inside the lock
        /// below, and since it starts at 0 the first head gets sequence 1.
        /// </summary>
        private static UInt64 _nDispatchCmdSequence = 0;
        private static readonly object _objSequenceLocker = new object();

        #endregion -- Local Property --

        #region -- Send Cmd --

        /// <summary>
        /// Fills a request head before SendProtocolMsg sends it. SendProtocolMsg reads szOperateKey
        /// and nSequence from this head, so this method must run first for every request.
        /// </summary>
        static public void IniteReqHead(PrivChildProcType nChildType,uint nDevType, int nChannel, ref string sDevUniqueKey,ref IVYPrivProtocolHead objReqHead)
        {
            try
            {
                // Child types with no case here, such as DataAgent, leave nCmd as the caller set
                // it.
                switch (nChildType)
                {
                    case PrivChildProcType.SDKProc: objReqHead.nCmd = PrivProtocolCmd.SDKCallEx; break;
                    case PrivChildProcType.LocalPbProc: objReqHead.nCmd = PrivProtocolCmd.PbWndCall; break;
                    case PrivChildProcType.WebApp: objReqHead.nCmd = PrivProtocolCmd.WebAppCall; break;
                }
                // For channel 2 and key "ABC" this gives "2_ABC"; a key longer than
                // _nOperateKeyLen loses its tail, so two long keys that share the same leading
                // characters give the same operate key.
                var strOperateKey = nChannel + "_" + sDevUniqueKey;
                if (strOperateKey.Length > IVYProtocolDefines._nOperateKeyLen) strOperateKey = strOperateKey.Substring(0, IVYProtocolDefines._nOperateKeyLen);
                // The uint is cast to the enum with no range check, so a number with no named
                // member passes through unchanged.
                objReqHead.nDevType =(SDKDefinedDevType)nDevType;
                objReqHead.szOperateKey = strOperateKey;
            }
            catch (Exception ex){ ExceptionHelper.ExceptionParser(false,ref ex, true); }

            // Kept in its own try, so the head still gets a sequence number when the block above
            // threw.
            try
            {
                // The increment and the read happen together under the lock, so two threads
                // building heads at once never get the same number.
                lock (_objSequenceLocker) { objReqHead.nSequence = ++_nDispatchCmdSequence; }
            }
            catch (Exception ex){ExceptionHelper.ExceptionParser(false,ref ex, true); }
        }


        /// <summary>
        /// Returns the boxed int 1 when no child process matches the id or serialization gives no
        /// buffer, null after a caught exception, and otherwise the objRetInfo that
        /// SendPrivProtocolMsg gives back. nDevToProcSequence reports the resolved process index.
        /// </summary>
        static public object SendProtocolMsg<TProtocolContent>(PrivChildProcType nChildType,PrivProtocolSdkCmdEx nCmdType, SDKDefinedDevType nDevType, string sChildProcId, int nCmdTimeOut, ref IVYPrivProtocolHead objReqHead, in TProtocolContent objReqParams, ref byte[] byteReqParamEx, out int nDevToProcSequence)
        {
            // Preset so that the out value is the error index on every early return, including
            // when an exception is caught.
            nDevToProcSequence = ChildProcessManager._nErrorProcIndex;

            try
            {
                // The deadline is taken from the command timeout before serialization, so it
                // travels inside the same message.
                objReqHead.nExcuteBeforeSec = IVYProtocolDefines.CalcChildProcExcuteBeforeSeconds(nCmdTimeOut);

                // DataAgent has no case, so its lookup keeps the error index and the method
                // returns 1.
                switch (nChildType)
                {
                    case PrivChildProcType.SDKProc: nDevToProcSequence = SdkChildProcessManager.GetChildProcessIndex(sChildProcId); break;
                    case PrivChildProcType.LocalPbProc:
                    case PrivChildProcType.WebApp: nDevToProcSequence = CommChildProcessManager.GetChildProcessIndex(sChildProcId); break;
                }

                //当找不到对应进程实例时,直接返回错误
                if (nDevToProcSequence == ChildProcessManager._nErrorProcIndex) return 1;
                // Written only after the lookup succeeded, so no sent head carries the error
                // index.
                objReqHead.nChildProcSequence = nDevToProcSequence;

                //将头部信息和业务内容共同转化为通讯模块使用的数组
                IVYTranslateProtocol.TransPrivProtocolToArray<IVYPrivProtocolHead, TProtocolContent>(in objReqHead, in objReqParams, ref byteReqParamEx, out byte[] byteProtocolBuffer, out int _);

                // A null buffer gives the same 1 as a missing process, so the return value alone
                // does not tell the two cases apart.
                if (byteProtocolBuffer == null) return 1;

                // The operate key and the sequence travel inside the serialized head and are also
                // passed as separate arguments.
                ChildProcessManager.SendPrivProtocolMsg(nCmdType, nDevType, nDevToProcSequence, sChildProcId, objReqHead.szOperateKey, objReqHead.nSequence, ref byteProtocolBuffer, nCmdTimeOut,out var objRetInfo);

                // Logs only SDK commands that lie strictly between the two playback range markers
                // and are not one of the two playback stream fetches; for example OpenPlayback is
                // logged and GetPlaybackStream is not.
                if (nChildType == PrivChildProcType.SDKProc && nCmdType > PrivProtocolSdkCmdEx.PlaybackRelated_Begin && nCmdType< PrivProtocolSdkCmdEx.PlaybackRelated_End && nCmdType != PrivProtocolSdkCmdEx.GetPlaybackStream  && nCmdType != PrivProtocolSdkCmdEx.GetPlaybackRawStream  )
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog, nCmdType, "@@@[Called]@@@");
                }
                return objRetInfo;
            }
            catch (Exception ex){ExceptionHelper.ExceptionParser(false,ref ex, true);}

            // Reached only after an exception was caught above.
            return null;
        }

        #endregion -- Send Cmd --
    }
}

/*
 * Forwards VMS SDK operations from this process to the SDK child process as request/reply
 * messages, with one static method per device operation. Each call fills a request object with the
 * login handle and its arguments, builds an IVYPrivProtocolHead through
 * VMSProtocolCaller.IniteReqHead for the SDKProc child type, stamps a PrivProtocolSdkCmdEx command
 * into that header, and sends both through VMSProtocolCaller.SendProtocolMsg, sometimes with a
 * byte payload. The reply arrives as a plain object whose runtime type is tested, and only the
 * expected response type is read, usually for its nResult. A missing or differently typed reply is
 * logged as a NoResp line with the received length, and the method returns its default value; a
 * caught exception goes to ExceptionHelper and also ends with the default. The class keeps no
 * state of its own, so calls are tied together only by the handle and device key the caller passes
 * in.
 */
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CyvaRia.ChildProc
{
    /// <summary>
    /// SdkProc是VMS SDK的物理隔离进程
    /// 仅负责IO传输部分　　1) node发现，设置，元信息，登录，心跳等等　　2) 实时码流，回放码流等等　　3) 录像回放控制
    /// 本部分与业务逻辑剥离，与视频结构化，视频转码等功能均不相关部分，均不在该部分对应进程处理．
    /// </summary>
    public class SdkProtocolCaller
    {       
        /// <summary>
        /// Sends a firmware or file upgrade request. The command is not fixed here but taken from
        /// nPrivProtocolSdkCmdEx, so one method serves whichever upgrade command the caller
        /// chooses. iTimeout is used twice: inside the request as nTimeout and as the wait given to
        /// SendProtocolMsg. Only a RennoRexRespIVYUpgrade reply is read; any other reply type, a
        /// plain result-code reply included, falls through to the log line and the default return.
        /// </summary>
        public static int ALVOVIA_Upgrade(string sDevUniqueKey, uint nDevType, uint handle, PrivProtocolSdkCmdEx nPrivProtocolSdkCmdEx, ALVOVIA_UPGRADE_TYPE nUpgradeType, string sFilePath, int iTimeout, int nChannel)
        {
            // iRet is replaced only by a reply's nResult, so 1 is what the caller sees for no
            // reply, an unexpected reply type, or a caught exception.
            int iRet = 1;
            try
            {
                RennoRexReqIVYUpgrade objReq = new RennoRexReqIVYUpgrade();
                objReq.nLoginHandle = handle;
                objReq.szFilePath = sFilePath;
                objReq.nUpgradeType = nUpgradeType;
                objReq.nChannel = nChannel;
                objReq.nTimeout = iTimeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                // sDevUniqueKey is passed by ref into IniteReqHead before it reaches
                // SendProtocolMsg, so any change IniteReqHead makes to the key is carried into the
                // send.
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                // This assignment must follow IniteReqHead, because IniteReqHead writes its own
                // command into the header and would otherwise overwrite the caller's choice.
                objPrivHead.nSdkCmdEx = nPrivProtocolSdkCmdEx;

                // A null payload means nothing beyond the request object is sent.
                byte[] szResponsePackData = null;
                int iRecvLen;
                // The command is passed twice, once as an argument and once inside the header.
                // Both come from objPrivHead.nSdkCmdEx, so they always agree. The header goes by
                // ref and may be updated by the send.
                object objResultResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqIVYUpgrade>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);

                // The pattern test decides between success and no reply. A reply of any other
                // response class is treated exactly as if nothing came back.
                if (objResultResp is RennoRexRespIVYUpgrade respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                // Level 1 and the received byte count go to the SDK debug log. Together they let a
                // zero-length receive be told apart from a reply that arrived with the wrong type.
                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "ALVOVIA_Upgrade-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                // Exceptions do not propagate. After parsing, control falls to the return of the
                // default value 1.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Requests a playback download by time range. File size, record type, start and end time
        /// are copied out of objDownloadParams, and the struct is not written back even though it
        /// is passed by ref. szDownloadPath goes as the byte payload of the message, not as a
        /// request field. The wait and the request's nTimeout both use iTimeout.
        /// </summary>
        public static int ALVOVIA_DownloadPlayback(string sDevUniqueKey, uint nDevType, uint handle, ref ALVOVIA_RECORD_JalvirexNVRNIVY objDownloadParams, ref byte[] szDownloadPath, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                RennoRexReqDownloadPb objReq = new RennoRexReqDownloadPb();
                objReq.nLoginHandle = handle;
                objReq.nFileSize = objDownloadParams.fileSize;
                objReq.nRecordType = objDownloadParams.recordType;
                objReq.nStartTime = objDownloadParams.startTime;
                objReq.nEndTime = objDownloadParams.endTime;
                // The request field takes an unsigned channel, so nChannel is cast here, while the
                // header below still receives the signed value.
                objReq.nChannel = (uint)nChannel;
                objReq.nTimeout = iTimeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                // Norvenix and IPC devices use the generic download. Every other type, including
                // any later additions, falls through to the NVR download.
                switch ((SDKDefinedDevType)nDevType)
                {
                    case SDKDefinedDevType.NORVENIX_UID:
                    case SDKDefinedDevType.ALVOVIA_DEV_IPC:
                        objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.DownloadPlayback;
                        break;
                    default:
                        objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.DownloadJalvirexNVRPlayback;
                        break;
                }

                int iRecvLen;
                // szDownloadPath is passed by ref as the payload, so SendProtocolMsg can replace
                // the caller's array.
                object objResult = VMSProtocolCaller.SendProtocolMsg<RennoRexReqDownloadPb>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szDownloadPath, out iRecvLen);
                // The download replies with a result code only. The outcome of the transfer itself
                // is not reported through this call.
                if (objResult is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "DownloadPlayback-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }


        /// <summary>
        /// Downloads a Jalvirex IPC recording that is identified by its name on the device instead
        /// of by a time range. sRecordNameInDev is only read, despite the ref. There is no channel
        /// argument, and the header is built for channel 0.
        /// </summary>
        public static int ALVOVIA_DownloadJalvirexIPCPlayback(string sDevUniqueKey, uint nDevType, uint handle, ref string sRecordNameInDev, ref byte[] szDownloadPath, int iTimeout)
        {
            int iRet = 1;

            try
            {
                RennoRexReqJalvirexIPCDownloadPb objReq = new RennoRexReqJalvirexIPCDownloadPb();
                objReq.nLoginHandle = handle;
                objReq.nTimeout = iTimeout;
                objReq.szRecordNameInDev = sRecordNameInDev;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                // Channel 0 is fixed here because this download names a record rather than a
                // channel.
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.DownloadJalvirexIPCPlayback;

                int iRecvLen;
                // As in the other download, the target path bytes travel as the payload and the
                // reply carries only a result code.
                object objResult = VMSProtocolCaller.SendProtocolMsg<RennoRexReqJalvirexIPCDownloadPb>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szDownloadPath, out iRecvLen);
                if (objResult is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "DownloadJalvirexIPCPlayback-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Cancels a running download for a handle. The caller supplies no channel and no timeout,
        /// so the request uses channel 0 and the wait is fixed at 15000 ms. nSDKType, not nDevType
        /// alone, decides which cancel command is sent.
        /// </summary>
        public static int ALVOVIA_CancelDownload(string sDevUniqueKey, uint nDevType, DevSDKType nSDKType, uint handle)
        {
            int iRet = 1;
            try
            {
                // The handle-and-channel request shape is reused for cancel, with the channel
                // fixed at 0.
                RennoRexReqByHandleNC objReq = new RennoRexReqByHandleNC();
                objReq.nLoginHandle = handle;
                objReq.nChannel = 0;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                // The cancel command depends on both the SDK family and, for Jalvirex, the device type.
                // NVR and MM use the NVR cancel and every other Jalvirex type uses the IPC cancel.
                // Other SDK types leave the command as IniteReqHead set it.
                switch (nSDKType)
                {
                    case DevSDKType.JalvirexDev:
                        switch ((SDKDefinedDevType)nDevType)
                        {
                            case SDKDefinedDevType.ALVOVIA_DEV_NVR:
                            case SDKDefinedDevType.SDKDefinedType_MM:
                                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.DownloadJalvirexNVRCancel;
                                break;
                            default:
                                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.DownloadJalvirexIPCCancel;
                                break;
                        }
                        break;
                    case DevSDKType.IVYDev:
                        objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.DownloadCancel;
                        break;
                }
                
                byte[] szResponsePackData = null;
                int iRecvLen;
                // The 15000 here is the wait for the reply, with no request-level timeout field in
                // this request type.
                object objResult = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNC>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResult is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "DownloadCancel-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Stops local recording on a channel. It has no timeout argument, so the wait is fixed at
        /// 15000 ms, and only a result-code reply is read.
        /// </summary>
        public static int ALVOVIA_StopRecord(string sDevUniqueKey, uint nDevType, uint handle, int nChannel)
        {
            int iRet = 1;
            try
            {
                // The same handle-and-channel request shape as the cancel call, but here the
                // caller's channel is used.
                RennoRexReqByHandleNC objReq = new RennoRexReqByHandleNC();
                objReq.nLoginHandle = handle;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.StopRecord;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResult = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNC>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResult is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "StopRecord-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Starts recording on a channel. The record type and maximum size travel in the request,
        /// while the target file name bytes go as the message payload by ref. The wait is fixed at
        /// 15000 ms.
        /// </summary>
        public static int ALVOVIA_StartRecord(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_RECORD_TYPE type, ref byte[] szFileName, int nMaxSize, int nChannel)
        {
            int iRet = 1;
            try
            {
                RennoRexReqStartRecord objReq = new RennoRexReqStartRecord();
                objReq.nLoginHandle = handle;
                objReq.nRecordType = type;
                // nMaxSize is passed through unchanged. No range or sign is checked here.
                objReq.iMaxSize =  nMaxSize;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();

                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.StartRecord;

                int iRecvLen;
                // szFileName is the payload here, so the caller's array may be replaced through
                // the ref.
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqStartRecord>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szFileName, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "StartRecord-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Queries the device's playback record list. byteCmdDatas carries the query as payload,
        /// and the list comes back as a fresh byte array in byteRecordList. The return value is the
        /// reply's nResult, and a closing debug log line is written on every path.
        /// </summary>
        public static int ALVOVIA_GetPlaybackRecordList(string sDevUniqueKey, uint nDevType, uint handle, ref byte[] byteCmdDatas, int nListBufferMaxLen, int iTimeout, int nChannel, out byte[] byteRecordList)
        {
            // The out value is set first so that every exit, an exception included, leaves
            // byteRecordList null unless a non-empty list arrived. The finally block below also
            // reads it.
            byteRecordList = null;
            int iRet = 1;

            try
            {
                RennoRexReqByHandleNTNCNLen objReq = new RennoRexReqByHandleNTNCNLen();
                objReq.nLoginHandle = handle;
                objReq.nTimeout =  iTimeout;
                objReq.nChannel = nChannel;
                // nListBufferMaxLen reaches the helper as nDstBufferLen. The returned array is
                // taken whole and is not compared with this limit here.
                objReq.nDstBufferLen = nListBufferMaxLen;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.GetPlaybackRecordList;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNTNCNLen>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref byteCmdDatas, out iRecvLen);

                if (objResp is RennoRexRespRetNDatas respObj)
                {
                    iRet = respObj.nResult;
                    byte[] szResult = respObj.byteResponseDatas;
                    // An empty array is handled the same as null, and byteRecordList stays null.
                    // For example, a zero-length reply logs a received size of 0.
                    if (szResult != null && szResult.Length > 0)
                    {
                        byteRecordList = szResult;
                    }
                    // Clearing the field drops the reply object's reference to the array.
                    // byteRecordList still holds it, so the data handed to the caller is not
                    // affected.
                    respObj.byteResponseDatas = null;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "GetPlaybackRecordList-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                // The finally block runs after the early return as well, so exactly one end line
                // is logged per call. Its level is iRet and its count is the list length, or 0
                // when there is no list. The inner try keeps a logging failure from escaping the
                // finally.
                try
                {
                    LogHelper.WriteDebugLog(iRet, LogWriteFilter._nSdkDebugLog, "Get-Pb-Record-List called end, recv:", byteRecordList == null ? 0 : byteRecordList.Length);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Closes a playback session on a channel. byteCmdDatas goes as the payload, and iTimeout
        /// serves as both the request's nTimeout and the wait.
        /// </summary>
        public static int ALVOVIA_ClosePlayback(string sDevUniqueKey, uint nDevType, uint handle, ref byte[] byteCmdDatas, int iTimeout, int nChannel)
        {
            int iRet = 1;
            try
            {
                RennoRexReqByHandleNTNC objReq = new RennoRexReqByHandleNTNC();
                objReq.nLoginHandle = handle;
                objReq.nTimeout =  iTimeout;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.ClosePlayback;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNTNC>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref byteCmdDatas, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "ClosePlayback-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Opens a playback session with the same request shape and payload handling as
        /// ALVOVIA_ClosePlayback. Only the command differs, and only a result code comes back.
        /// </summary>
        public static int ALVOVIA_OpenPlayback(string sDevUniqueKey, uint nDevType, uint handle, ref byte[] byteCmdDatas, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                RennoRexReqByHandleNTNC objReq = new RennoRexReqByHandleNTNC();
                objReq.nLoginHandle = handle;
                objReq.nTimeout =  iTimeout;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.OpenPlayback;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNTNC>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref byteCmdDatas, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "OpenPlayback-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Opens playback and returns data as well as a code. iSizeOfResponse is both input and
        /// output: on entry it is sent as nDstBufferLen, and on a reply it becomes the received
        /// length. For example, a caller passing 4096 whose reply holds 512 bytes gets
        /// iSizeOfResponse 512 and a new 512-byte array. With no matching reply, both ref values
        /// are left as the caller passed them.
        /// </summary>
        public static int ALVOVIA_OpenPlaybackEx(string sDevUniqueKey, uint nDevType, uint handle, ref byte[] byteCmdDatas, ref byte[] byteRespDatas, ref int iSizeOfResponse, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                RennoRexReqByHandleNTNCNLen objReq = new RennoRexReqByHandleNTNCNLen();
                objReq.nLoginHandle = handle;
                objReq.nTimeout = iTimeout;
                objReq.nChannel = nChannel;
                // The caller's size is forwarded here before it is overwritten by the reply length
                // further down.
                objReq.nDstBufferLen = iSizeOfResponse;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.OpenPlaybackEx;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNTNCNLen>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref byteCmdDatas, out iRecvLen);

                if (objResp is RennoRexRespRetNDatas respObj)
                {
                    iRet = respObj.nResult;
                    byte[] szResult = respObj.byteResponseDatas;
                    // A null or empty reply clears both outputs. byteRespDatas becomes null and
                    // iSizeOfResponse becomes 0, so a caller must not reuse the old buffer.
                    if (szResult != null && szResult.Length > 0)
                    {
                        iSizeOfResponse = szResult.Length;
                        byteRespDatas = szResult;
                    }
                    else
                    {
                        byteRespDatas = null;
                        iSizeOfResponse = 0;
                    }
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "OpenPlaybackEx-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Sends a playback control command. The enum value is converted to int in nCmd, and any
        /// arguments for it travel in byteCmdDatas as the payload. Only a result code is returned.
        /// </summary>
        public static int ALVOVIA_PlaybackCmd(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_PLAYBACK_CMD cmd, ref byte[] byteCmdDatas, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                RennoRexReqByHandleNTNCNCmd objReq = new RennoRexReqByHandleNTNCNCmd();
                objReq.nLoginHandle = handle;
                objReq.nTimeout = iTimeout;
                objReq.nChannel = nChannel;
                // The enum's numeric value is sent as is, so the helper must interpret nCmd using
                // the same ALVOVIA_PLAYBACK_CMD numbering.
                objReq.nCmd = (int)cmd;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.PlaybackCmd;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNTNCNCmd>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref byteCmdDatas, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "PlaybackCmd-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Fills caller-owned unmanaged memory with discovered nodes. pDevNodes must point to at
        /// least nSearchCount nodes of sizeof(ALVOVIA_DEV_NODE) bytes each. There is no return code;
        /// the result is the updated nSearchCount.
        /// </summary>
        public static unsafe void ALVOVIA_Discovery(ref ALVOVIA_DEV_NODE* pDevNodes, ref int nSearchCount)
        {
            try
            {
                string sDevUniqueKey = "SearchDevProc-No-Need-DevKey";
                int nMaxNodes = nSearchCount;
                RennoRexReqDiscovery objReq = new RennoRexReqDiscovery();
                objReq.nSearchCount = nSearchCount;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();

                // Discovery always goes out under the Norvenix device type with channel 0,
                // whatever devices the search finds.
                SDKDefinedDevType nDevType = SDKDefinedDevType.NORVENIX_UID;
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, (uint)nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.Discovery;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResultResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqDiscovery>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResultResp is RennoRexRespRetNDatas respObj)
                {
                    nSearchCount = respObj.nResult;
                    byte[] szResult = respObj.byteResponseDatas;
                    if (szResult != null && szResult.Length > 0)
                    {
                        int iNodeSize = sizeof(ALVOVIA_DEV_NODE);
                        long lCapacity = (pDevNodes == null || nMaxNodes <= 0) ? 0 : (long)nMaxNodes * iNodeSize;
                        int iSizeOfAllSearchData = (int)Math.Min((long)szResult.Length, lCapacity);
                        if (iSizeOfAllSearchData > 0)
                        {
                            Marshal.Copy(szResult, 0, (IntPtr)pDevNodes, iSizeOfAllSearchData);
                        }

                        int nCopiedNodes = iSizeOfAllSearchData / iNodeSize;
                        if (nSearchCount > nCopiedNodes)
                        {
                            nSearchCount = nCopiedNodes;
                        }
                    }
                    else
                    {
                        nSearchCount = 0;
                    }

                    return;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "Discovery-NoResp:", nSearchCount, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Pushes one block of talk audio to a channel. The bytes go as payload by ref, the request
        /// carries only the handle and channel, and the wait is fixed at 15000 ms.
        /// </summary>
        public static int ALVOVIA_SendTalkData(string sDevUniqueKey, uint nDevType, uint handle, ref byte[] byteTalkDatas, int nChannel)
        {
            int iRet = 1;

            try
            {
                RennoRexReqByHandleNC objReq = new RennoRexReqByHandleNC();
                objReq.nLoginHandle = handle;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.SendTalkDatas;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNC>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref byteTalkDatas, out iRecvLen);

                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "SendTalkDatas-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Closes two-way talk through the shared handle, timeout and channel request. The return
        /// value is exactly what ALVOVIA_ReqCmdByHandleNTNC returns, including its default 1.
        /// </summary>
        public static int ALVOVIA_CloseTalk(string sDevUniqueKey, uint nDevType, uint handle, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = ALVOVIA_ReqCmdByHandleNTNC(sDevUniqueKey, nDevType, PrivProtocolSdkCmdEx.CloseTalk, handle, iTimeout, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Opens two-way talk through the same shared request, differing from ALVOVIA_CloseTalk
        /// only in the command.
        /// </summary>
        public static int ALVOVIA_OpenTalk(string sDevUniqueKey, uint nDevType, uint handle, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = ALVOVIA_ReqCmdByHandleNTNC(sDevUniqueKey, nDevType, PrivProtocolSdkCmdEx.OpenTalk, handle, iTimeout, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }


        /// <summary>
        /// Closes audio through the shared handle, timeout and channel request, and returns its
        /// code.
        /// </summary>
        public static int ALVOVIA_CloseAudio(string sDevUniqueKey, uint nDevType, uint handle, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = ALVOVIA_ReqCmdByHandleNTNC(sDevUniqueKey, nDevType, PrivProtocolSdkCmdEx.CloseAudio, handle, iTimeout, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Fetches one stream frame for the four public stream getters, which differ only in
        /// nSdkGetStreamCmd and the decode format. The frame bytes are handed to objPreAssignedMem,
        /// and iOutLen reports how many of them to use. The return value is the reply's nResult, or
        /// 1 when no data came back.
        /// </summary>
        private static int SwitchNGetStreamData(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_STREAM_TYPE nStreamType, int nFrameMaxLen, ref PreAssignedMem objPreAssignedMem, ref int iOutLen, ref int iSpeed, int iDecodeFmt, int nChannel, PrivProtocolSdkCmdEx nSdkGetStreamCmd)
        {
            int iRet = 1;

            try
            {
                // Without a memory holder there is nowhere to put a frame, so it returns 1 before
                // any message is sent.
                if (objPreAssignedMem == null)
                {
                    return iRet;
                }
                RennoRexReqGetStream objReq = new RennoRexReqGetStream();
                objReq.nLoginHandle = handle;
                objReq.nStreamType = nStreamType;
                // iSpeed is sent to the helper but never written back, despite being passed by
                // ref.
                objReq.nSpeed = iSpeed;
                objReq.nChannel = nChannel;
                // On entry, iOutLen is sent as the requested stream length. On a successful reply
                // it is overwritten with the frame length.
                objReq.nStreamLen = iOutLen;
                objReq.nDecodeFormat = iDecodeFmt;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = nSdkGetStreamCmd;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqGetStream>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);

                // The extra non-null test means a reply without data is treated like no reply at
                // all: it is logged and iRet stays 1, even though the helper answered.
                if (objResp is RennoRexRespRetNDatas respObj && respObj.byteResponseDatas != null)
                {
                    iRet = respObj.nResult;
                    byte[] byteRecvData = respObj.byteResponseDatas;
                    // Given the test above, only the empty-array case can reach the else branch.
                    // There iOutLen becomes 0 while iRet keeps the reply's code.
                    if (byteRecvData != null && byteRecvData.Length > 0)
                    {
                        int iRecvLenOfFrame = byteRecvData.Length;
                        // The reported length is capped at nFrameMaxLen. For example, a
                        // 300000-byte frame with nFrameMaxLen 262144 reports iOutLen 262144.
                        if (iRecvLenOfFrame > nFrameMaxLen)
                        {
                            iRecvLenOfFrame = nFrameMaxLen;
                        }

                        // The whole received array is passed on, not a trimmed copy. Only iOutLen
                        // carries the cap, so readers must stop at iOutLen bytes.
                        objPreAssignedMem.LockUnsafeAddrOfPinnedArrayElement(ref byteRecvData);
                        iOutLen = iRecvLenOfFrame;
                    }
                    else
                    {
                        iOutLen = 0;
                    }
                }
                else
                {
                    LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "GetStreamData-NoResp:", sDevUniqueKey, iRecvLen);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Raw playback stream, sent with decode format 0 because the raw variants take no format
        /// argument.
        /// </summary>
        public static int ALVOVIA_GetPlaybackRawStreamData(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_STREAM_TYPE nStreamType, int nFrameMaxLen, ref PreAssignedMem objPreAssignedMem, ref int iOutLen, ref int iSpeed, int nChannel)
        {
            int iRet = 1;

            try
            {
                // The decode format 0 is fixed here, and iSpeed and iOutLen pass through by ref to
                // the shared fetch.
                iRet = SwitchNGetStreamData(sDevUniqueKey, nDevType, handle, nStreamType, nFrameMaxLen, ref objPreAssignedMem, ref iOutLen, ref iSpeed, 0, nChannel, PrivProtocolSdkCmdEx.GetPlaybackRawStream);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Playback stream with the caller's decode format forwarded unchanged.
        /// </summary>
        public static int ALVOVIA_GetPlaybackStreamData(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_STREAM_TYPE nStreamType, int nFrameMaxLen, ref PreAssignedMem objPreAssignedMem, ref int iOutLen, ref int iSpeed, int iDecodeFmt, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = SwitchNGetStreamData(sDevUniqueKey, nDevType, handle, nStreamType, nFrameMaxLen, ref objPreAssignedMem, ref iOutLen, ref iSpeed, iDecodeFmt, nChannel, PrivProtocolSdkCmdEx.GetPlaybackStream);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Live raw stream with decode format 0. Note the parameter order: objPreAssignedMem comes
        /// before nFrameMaxLen here, unlike the other three getters, so callers must not reorder
        /// arguments by analogy.
        /// </summary>
        public static int ALVOVIA_GetRawStreamData(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_STREAM_TYPE nStreamType, ref PreAssignedMem objPreAssignedMem, int nFrameMaxLen, ref int iOutLen, ref int iSpeed, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = SwitchNGetStreamData(sDevUniqueKey, nDevType, handle, nStreamType, nFrameMaxLen, ref objPreAssignedMem, ref iOutLen, ref iSpeed, 0, nChannel, PrivProtocolSdkCmdEx.GetRawStream);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Live stream with the caller's decode format. It has the same argument order as
        /// ALVOVIA_GetPlaybackStreamData.
        /// </summary>
        public static int ALVOVIA_GetStreamData(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_STREAM_TYPE nStreamType, int nFrameMaxLen, ref PreAssignedMem objPreAssignedMem, ref int iOutLen, ref int iSpeed, int iDecodeFmt, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = SwitchNGetStreamData(sDevUniqueKey, nDevType, handle, nStreamType, nFrameMaxLen, ref objPreAssignedMem, ref iOutLen, ref iSpeed, iDecodeFmt, nChannel, PrivProtocolSdkCmdEx.GetStream);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Opens audio on a channel. The int nStreamType is stored as the request's nAudioType, and
        /// iTimeout is both the request's nTimeout and the wait.
        /// </summary>
        public static int ALVOVIA_OpenAudio(string sDevUniqueKey, uint nDevType, uint handle, int nStreamType, int iTimeout, int nChannel)
        {
            int iRet = 1;
            try
            {
                RennoRexReqOpenAudio objReq = new RennoRexReqOpenAudio();
                objReq.nLoginHandle = handle;
                objReq.nAudioType = nStreamType;
                objReq.nTimeout =  iTimeout;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.OpenAudio;

                byte[] szResponsePackData = null;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqOpenAudio>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "OpenAudio-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Opens video using the type-0 argument struct. The overload below takes the type-1
        /// struct, and the compiler picks between them by argument type; each sends its own command
        /// and request class.
        /// </summary>
        public static int ALVOVIA_OpenVideo(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_OPEN_VIDEO_ARGS_TYPE0 objVideoAgr0, int iTimeout, int nChannel)
        {
            int iRet = 1;
            try
            {
                RennoRexReqOpenVideoType0 objReq = new RennoRexReqOpenVideoType0();
                objReq.nLoginHandle = handle;
                // The argument struct is stored whole in the request, and no field of it is
                // checked here.
                objReq.objOpenVideoArg0 = objVideoAgr0;
                objReq.nTimeout = iTimeout;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.OpenVideoType0;

                byte[] szResponsePackData = null;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqOpenVideoType0>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "OpenVideoType0-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Type-1 overload of ALVOVIA_OpenVideo, sending OpenVideoType1 with
        /// RennoRexReqOpenVideoType1. Reply handling is the same as for type 0.
        /// </summary>
        public static int ALVOVIA_OpenVideo(string sDevUniqueKey, uint nDevType, uint handle, ALVOVIA_OPEN_VIDEO_ARGS_TYPE1 objVideoAgr1, int iTimeout, int nChannel)
        {
            int iRet = 1;
            try
            {
                RennoRexReqOpenVideoType1 objReq = new RennoRexReqOpenVideoType1();
                objReq.nLoginHandle = handle;
                objReq.objOpenVideoArg1 = objVideoAgr1;
                objReq.nTimeout =  iTimeout;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.OpenVideoType1;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqOpenVideoType1>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }
                
                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "OpenVideoType1-NoResp:", sDevUniqueKey, iRecvLen);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Closes live video through the shared handle, timeout and channel request, and returns
        /// its code.
        /// </summary>
        public static int ALVOVIA_CloseVideo(string sDevUniqueKey, uint nDevType, uint handle, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = ALVOVIA_ReqCmdByHandleNTNC(sDevUniqueKey, nDevType, PrivProtocolSdkCmdEx.CloseVideo, handle, iTimeout, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Asks the helper to allocate live-stream memory for a channel, using the shared request.
        /// Only a result code comes back.
        /// </summary>
        public static int ALVOVIA_ManualAllocLiveMemory(string sDevUniqueKey, uint nDevType, uint handle, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = ALVOVIA_ReqCmdByHandleNTNC(sDevUniqueKey, nDevType, PrivProtocolSdkCmdEx.ManualAllocLiveMemory, handle, iTimeout, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// The counterpart to ALVOVIA_ManualAllocLiveMemory: it sends the free command through the
        /// same shared request.
        /// </summary>
        public static int ALVOVIA_ManualFreeLiveMemory(string sDevUniqueKey, uint nDevType, uint handle, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                iRet = ALVOVIA_ReqCmdByHandleNTNC(sDevUniqueKey, nDevType, PrivProtocolSdkCmdEx.ManualFreeLiveMemory, handle, iTimeout, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Takes a snapshot to a file. The file name arrives as bytes and is decoded into the
        /// request as text. The channel reaches only the header, since the request has no channel
        /// field set, and timeout is both the request's nTimeout and the wait.
        /// </summary>
        public static int ALVOVIA_NetSnapPicture(string sDevUniqueKey, uint nDevType, uint handle, byte[] szFileName, int nChannel, int timeout)
        {
            int iRet = 1;
            try
            {
                RennoRexReqNetSnap objReq = new RennoRexReqNetSnap();
                objReq.nLoginHandle = handle;
                // Encoding.Default decodes the name. Any zero padding in the array stays in the
                // string as '\0' characters, and a null array throws, which is caught and returns
                // 1.
                objReq.szFileName = Encoding.Default.GetString(szFileName);
                objReq.nTimeout = timeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.NetSnap;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqNetSnap>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, timeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "NetSnap-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Polls one event for a handle. The header uses channel 0 and the wait is fixed at 15000
        /// ms. pEvent is overwritten only when a RennoRexRespEvent reply arrives; otherwise it
        /// keeps the caller's value.
        /// </summary>
        public static int ALVOVIA_GetEvent(string sDevUniqueKey, uint nDevType, uint handle, ref ALVOVIA_EVENT pEvent)
        {
            int iRet = 1;
            try
            {
                RennoRexReqByHandle objReq = new RennoRexReqByHandle();
                objReq.nLoginHandle = handle;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.GetEvent;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandle>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
               
                if (objResp is RennoRexRespEvent respObj)
                {
                    iRet = respObj.nResult;
                    pEvent = respObj.objEvent;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "GetEvent-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Polls an event as an id plus raw bytes. Unlike ALVOVIA_GetEvent, the reply's nResult is
        /// not a status here but the event id.
        /// </summary>
        public static int ALVOVIA_GetEvent2(string sDevUniqueKey, uint nDevType, uint handle, ref int nEventId, ref byte[] byteEventDatas)
        {
            int iRet = 1;
            try
            {
                RennoRexReqByHandle objReq = new RennoRexReqByHandle();
                objReq.nLoginHandle = handle;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.GetEvent2;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandle>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);

                if (objResp is RennoRexRespRetNDatas respObj)
                {
                    // Any RetNDatas reply counts as success, so the return value is 0 whatever id
                    // came back.
                    iRet = 0;
                    // For example, a reply with nResult 7 gives nEventId 7 and a return value of
                    // 0.
                    nEventId = respObj.nResult;
                    // The reply array is assigned as is, and it may be null or empty. Callers
                    // should check it before reading.
                    byteEventDatas = respObj.byteResponseDatas;

                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "GetEvent-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Reads the device model through a handle-and-timeout request on channel 0. iModel is set
        /// only from a RennoRexRespModel reply and otherwise keeps the caller's value.
        /// </summary>
        public static int ALVOVIA_GetModel(string sDevUniqueKey, uint nDevType, uint handle, ref int iModel, int iTimeout)
        {
            int iRet = 1;
            try
            {
                RennoRexReqByHandleNT objReq = new RennoRexReqByHandleNT();
                objReq.nLoginHandle = handle;
                objReq.nTimeout =  iTimeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.GetModel;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNT>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespModel respObj)
                {
                    // The model is written before the result code is read. A reply with a non-zero
                    // nResult therefore still changes iModel.
                    iModel = respObj.nModel;

                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "GetModel-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Tells the helper to destroy the handle. The reply is discarded and nothing is logged
        /// when none arrives, so the caller gets no sign of the outcome.
        /// </summary>
        public static void ALVOVIA_Destroy(string sDevUniqueKey, uint nDevType, uint handle)
        {
            try
            {
                RennoRexReqByHandle objReq = new RennoRexReqByHandle();
                objReq.nLoginHandle = handle;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.Destroy;

                byte[] szResponsePackData = null;
                int iRecvLen;
                // The return value is ignored, and the wait is fixed at 15000 ms.
                VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandle>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Logs out the handle. Like ALVOVIA_Destroy, it sends and ignores the reply, with a fixed
        /// 15000 ms wait.
        /// </summary>
        public static void ALVOVIA_Logout(string sDevUniqueKey, uint nDevType, uint handle)
        {
            try
            {
                RennoRexReqByHandle objReq = new RennoRexReqByHandle();
                objReq.nLoginHandle = handle;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.Logout;

                byte[] szResponsePackData = null;
                int iRecvLen;
                VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandle>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Asks the helper for the state of a handle. EN_HANDLE_STATE_INValID is returned whenever
        /// no result-code reply arrives or an exception is caught.
        /// </summary>
        public static ALVOVIA_HANDLE_STATE ALVOVIA_CheckHandle(string sDevUniqueKey, uint nDevType, uint handle)
        {
            ALVOVIA_HANDLE_STATE Ret = ALVOVIA_HANDLE_STATE.EN_HANDLE_STATE_INValID;
            try
            {
                RennoRexReqByHandle objReq = new RennoRexReqByHandle();
                objReq.nLoginHandle = handle;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.CheckHandle;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objRet = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandle>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);

                if (objRet is RennoRexRespResultCodeOnly respObj)
                {
                    // The result code is read directly as a handle state, so the helper must send
                    // ALVOVIA_HANDLE_STATE values in nResult.
                    Ret = (ALVOVIA_HANDLE_STATE)respObj.nResult;
                    return Ret;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "CheckHandle-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return Ret;
        }

        /// <summary>
        /// Reads the permission level for a handle. iPrivilege is both sent, as the request's
        /// nPrivilege, and overwritten from the reply. With no matching reply it keeps the value
        /// passed in.
        /// </summary>
        public static int ALVOVIA_GetPermissionLevel(string sDevUniqueKey, uint nDevType, uint handle, ref int iPrivilege)
        {
            int iRet = 1;
            try
            {
                RennoRexReqPermissionLevel objReq = new RennoRexReqPermissionLevel();
                objReq.nLoginHandle = handle;
                objReq.nPrivilege = iPrivilege;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.GetPermissionLevel;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqPermissionLevel>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespPermissionLevel respObj)
                {
                    iRet = respObj.nResult;
                    iPrivilege = respObj.nPrivilege;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "GetPermissionLevel-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Sends a raw numbered command with a data block and collects the reply data. cmd goes in
        /// nCmd, and byteCmdData is the payload. The wait and request timeout both use iTimeout,
        /// and the reply bytes and length are handled as in ALVOVIA_OpenPlaybackEx.
        /// </summary>
        public static int ALVOVIA_SendCommand(string sDevUniqueKey, uint nDevType, uint handle, uint cmd, byte[] byteCmdData, int iSizeOfCmdData, ref byte[] byteRespDatas, ref int iSizeOfResponse, int iTimeout)
        {
            int iRet = 1;
            try
            {
                RennoRexReqSendCommand objReq = new RennoRexReqSendCommand();
                objReq.nLoginHandle = handle;
                objReq.nCmd = cmd;
                objReq.nTimeout = iTimeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.SendCommand;

                int iRecvLen;
                // byteCmdData is a plain parameter passed on by ref, so any array SendProtocolMsg
                // assigns back replaces only this local copy, never the caller's variable.
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqSendCommand>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref byteCmdData, out iRecvLen);
                if (objResp is RennoRexRespRetNDatas respObj)
                {
                    iRet = respObj.nResult;

                    byte[] szResult = respObj.byteResponseDatas;
                    // On a reply, a null or empty array sets byteRespDatas to null and
                    // iSizeOfResponse to 0. With no reply at all, both stay as passed.
                    if (szResult != null && szResult.Length > 0)
                    {
                        iSizeOfResponse = szResult.Length;
                        byteRespDatas = szResult;
                    }
                    else
                    {
                        byteRespDatas = null;
                        iSizeOfResponse = 0;
                    }

                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "SendCommand-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Sends a CGI request whose text travels entirely in byteCmdData as payload. It reuses the
        /// SendCommand request with nCmd fixed at 0, and the DoCGI command in the header tells the
        /// two apart.
        /// </summary>
        public static int ALVOVIA_DoCGI(string sDevUniqueKey, uint nDevType, uint handle, byte[] byteCmdData, ref byte[] byteResponse, ref int iSizeOfResponse, int iTimeout)
        {
            int iRet = 1;
            try
            {
                RennoRexReqSendCommand objReq = new RennoRexReqSendCommand();
                objReq.nLoginHandle = handle;
                // 0 is the fixed value for this request type; the header command, not nCmd, marks
                // this as a CGI call.
                objReq.nCmd = 0;
                objReq.nTimeout = iTimeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.DoCGI;

                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqSendCommand>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref byteCmdData, out iRecvLen);

                if (objResp is RennoRexRespRetNDatas respObj)
                {
                    iRet = respObj.nResult;

                    // The reply bytes are returned as received, or null with size 0 when the reply
                    // holds no data.
                    byte[] szResult = respObj.byteResponseDatas;
                    if (szResult != null && szResult.Length > 0)
                    {
                        iSizeOfResponse = szResult.Length;
                        byteResponse = szResult;
                    }
                    else
                    {
                        byteResponse = null;
                        iSizeOfResponse = 0;
                    }

                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "DoCGI-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Logs in on a handle from ALVOVIA_CreateEx. It returns the helper's code, or 1 with no
        /// reply.
        /// </summary>
        public static int ALVOVIA_Login(string sDevUniqueKey, uint nDevType, uint handle, int iTimeout)
        {
            int iRet = 1;
            try
            {
                RennoRexReqByHandleNT objReq = new RennoRexReqByHandleNT();
                objReq.nLoginHandle = handle;
                objReq.nTimeout = iTimeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.Login;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNT>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "Login-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Sets the dispatch server for a handle. The request holds only the handle, and the server
        /// string is sent as payload bytes.
        /// </summary>
        public static int ALVOVIA_SetNorvenixDispatchServer(string sDevUniqueKey, uint nDevType, uint handle, string sNorvenixDispatchServer, int iTimeout)
        {
            int iRet = 1;
            try
            {
                RennoRexReqByHandle objReq = new RennoRexReqByHandle();
                objReq.nLoginHandle = handle;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.SetNorvenixDispatchServer;

                // Encoding.Default turns the string into the payload bytes. A null string makes
                // GetBytes throw, which is caught and returns 1.
                byte[] szSendData = System.Text.Encoding.Default.GetBytes(sNorvenixDispatchServer);
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandle>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szSendData, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "Login-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }

        /// <summary>
        /// Creates a device handle from connection details and returns it. No handle is passed in,
        /// and the command comes from the caller. uint.MaxValue is returned whenever no
        /// RennoRexRespCreate reply arrives or an exception is caught, so callers compare against
        /// that value.
        /// </summary>
        public static uint ALVOVIA_CreateEx(string sDevUniqueKey, ref ALVOVIA_URL url, byte[] szUid, byte[] szMac, byte[] szUser, byte[] szPassword, ALVOVIA_P2P_MODE mode, int devType, int streamType, PrivProtocolSdkCmdEx nPrivProtocolSdkCmdEx)
        {
            uint hDev = uint.MaxValue;
            try
            {
                RennoRexReqCreateEx1 objReq = new RennoRexReqCreateEx1();
                objReq.objUrl = url;
                // Each identity byte array is decoded with Encoding.Default. Zero padding is kept
                // as '\0' characters, and a null array throws, which is caught and returns
                // uint.MaxValue.
                objReq.szUid = Encoding.Default.GetString(szUid);
                objReq.szMac = Encoding.Default.GetString(szMac);
                objReq.nP2PMode = mode;
                objReq.devType = devType;
                objReq.streamType = streamType;
                // Credentials are transformed in two steps: AESHelper.Encrypt is applied to the
                // decoded text, then the encrypted string's Encoding.Default bytes are
                // Base64-encoded. The helper side must reverse both steps in the opposite order.
                objReq.szUser = AESHelper.Encrypt(Encoding.Default.GetString(szUser));
                objReq.szUser = StringHelper.ToBase64String(Encoding.Default.GetBytes(objReq.szUser));
                objReq.szPassword = AESHelper.Encrypt(Encoding.Default.GetString(szPassword));
                objReq.szPassword = StringHelper.ToBase64String(Encoding.Default.GetBytes(objReq.szPassword));

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                // The signed devType is cast to uint for the header and, below, to
                // SDKDefinedDevType for the send.
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, (uint)devType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = nPrivProtocolSdkCmdEx;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqCreateEx1>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)devType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespCreate respObj)
                {
                    // The reply's handle is cast to uint. This is the value later calls pass back
                    // as handle.
                    hDev = (uint)respObj.nLoginHandle;
                    // Creation results go through WriteLog instead of the SDK debug log, and are
                    // logged on success as well as on no reply.
                    LogHelper.WriteLog(0, "EnsureDev-Ret:", sDevUniqueKey, hDev, iRecvLen);
                    return hDev;
                }
                
                LogHelper.WriteLog(1, "EnsureDev-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return hDev;
        }

        /// <summary>
        /// Sends a command without any handle, built from two byte strings and an int. nTimeout
        /// travels in the request, but the wait for the reply is fixed at 15000 ms.
        /// </summary>
        public static int ALVOVIA_FiremanCmd(string sDevUniqueKey, byte[] szIValue, int nPValue, byte[] szNValue, int devType, int nTimeout)
        {
            int iRet = 1;
            try
            {
                RennoRexReqFiremanCmd objReq = new RennoRexReqFiremanCmd();
                // Both byte arrays are decoded with Encoding.Default, so a null array throws,
                // which is caught and returns 1.
                objReq.szIValue = Encoding.Default.GetString(szIValue);
                objReq.szNValue = Encoding.Default.GetString(szNValue);
                objReq.nPValue = nPValue;
                objReq.nTimeout = nTimeout;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, (uint)devType, 0, ref sDevUniqueKey, ref objPrivHead);
                objPrivHead.nSdkCmdEx = PrivProtocolSdkCmdEx.Fireman;

                byte[] szResponsePackData = null;
                int iRecvLen;
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqFiremanCmd>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                    (SDKDefinedDevType)devType, sDevUniqueKey, 15000, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if(objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }
                
                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "ReqCmd-NoResp:", sDevUniqueKey, iRecvLen);
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return iRet;
        }

        /// <summary>
        /// Shared sender for the six commands that need only handle, timeout and channel: talk and
        /// audio close, talk open, video close, and live memory allocate and free. It returns the
        /// reply's nResult or 1, and it catches its own exceptions, so the wrappers' own catch
        /// blocks see none from here.
        /// </summary>
        private static int ALVOVIA_ReqCmdByHandleNTNC(string sDevUniqueKey, uint nDevType, PrivProtocolSdkCmdEx nSdkCmd, uint handle, int iTimeout, int nChannel)
        {
            int iRet = 1;

            try
            {
                RennoRexReqByHandleNTNC objReq = new RennoRexReqByHandleNTNC();
                objReq.nLoginHandle = handle;
                objReq.nTimeout = iTimeout;
                objReq.nChannel = nChannel;

                IVYPrivProtocolHead objPrivHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.SDKProc, nDevType, nChannel, ref sDevUniqueKey, ref objPrivHead);
                // The caller's command is set after IniteReqHead for the same reason as in the
                // other methods, so the header's default command is replaced.
                objPrivHead.nSdkCmdEx = nSdkCmd;

                byte[] szResponsePackData = null;
                int iRecvLen;
                // iTimeout is used both as the request's nTimeout and as the wait for the reply.
                object objResp = VMSProtocolCaller.SendProtocolMsg<RennoRexReqByHandleNTNC>(PrivChildProcType.SDKProc, objPrivHead.nSdkCmdEx,
                            (SDKDefinedDevType)nDevType, sDevUniqueKey, iTimeout, ref objPrivHead, objReq, ref szResponsePackData, out iRecvLen);
                if (objResp is RennoRexRespResultCodeOnly respObj)
                {
                    iRet = respObj.nResult;
                    return iRet;
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nSdkDebugLog, "ReqCmd-NoResp:", sDevUniqueKey, iRecvLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return iRet;
        }
    }
}

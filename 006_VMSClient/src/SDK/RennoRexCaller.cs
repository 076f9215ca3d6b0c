/*
 * Serves the child side of the parent's SDK call protocol. ExcuteCmd takes a parsed request head,
 * an inner request struct and optional trailing bytes, calls the matching RennoRexHandler
 * function, and turns the outcome into one reply array through IVYTranslateProtocol. Each case
 * first holds a failure reply and replaces it once the inner request has the expected type and the
 * SDK returns, so a type mismatch or a throw still gets an answer. Stream pulls differ:
 * GetStreamFrame builds the whole reply around the frame, and ExcuteCmd returns it as it is. The
 * private helpers turn strings and byte arrays into zero-ended SDK text, trim output buffers and
 * marshal structs.
 */
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VMSClient.SDK
{
    /// <summary>
    /// Runs one SDK call asked by the parent (PrivProtocolCmd.SDKCallEx) through RennoRexHandler and
    /// packs the answer as the parent's IVYTranslateSDKProtocol reads it: the request head echoed, the
    /// result struct, then any data of variable length.
    /// </summary>
    internal class RennoRexCaller
    {
        #region "Member Fields"
        /// <summary>
        /// Result sent when the SDK call could not be made; the parent uses the same value when no
        /// answer comes.
        /// </summary>
        private const int _nSdkCallFailed = 1;

        /// <summary>
        /// Login handle sent when creating failed (uint.MaxValue at the parent).
        /// </summary>
        private const int _nInvalidLoginHandle = -1;
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Dispatches the request by nSdkCmdEx. Every request gets an answer; when the SDK call throws,
        /// the answer carries the failure values set before the call.
        /// </summary>
        public static unsafe void ExcuteCmd(ref IVYPrivProtocolHead objReqHead, ref object objReqInnerHead, ref byte[] byteReqDataEx, out byte[] byteRetDataEx, out int nProtocolLen)
        {
            // Cleared first so the out values are set on every path; the packing at the end
            // overwrites them unless it throws.
            byteRetDataEx = null;
            nProtocolLen = 0;

            // Default reply for cases that set no failure struct of their own and for unknown
            // commands: a result only, with the value _nSdkCallFailed.
            object objResp = new RennoRexRespResultCodeOnly { nResult = _nSdkCallFailed };
            // Trailing data of the reply; it stays null for commands that return none, and the
            // packer gets it by ref.
            byte[] byteRespDataEx = null;

            try
            {
                // Starts the SDK core once, before the first call reaches it.
                RennoRexHandler.IniteSdk(false);

                // Each case tests objReqInnerHead with a type pattern; when the inner struct has
                // another type, the case keeps the failure reply set above or in its own first
                // line.
                switch (objReqHead.nSdkCmdEx)
                {
                    #region Cmd
                    case PrivProtocolSdkCmdEx.Discovery:
                        if (objReqInnerHead is RennoRexReqDiscovery objDiscoveryReq)
                        {
                            objResp = new RennoRexRespResultCodeOnly { nResult = 0 };
                            // A negative search count becomes 0. nFoundNodes goes in as the array
                            // capacity and comes back as the count the SDK reports.
                            int nMaxNodes = Math.Max(0, objDiscoveryReq.nSearchCount);
                            int nFoundNodes = nMaxNodes;
                            ALVOVIA_DEV_NODE[] szNodes = new ALVOVIA_DEV_NODE[nMaxNodes];
                            fixed (ALVOVIA_DEV_NODE* pNodes = szNodes)
                            {
                                RennoRexHandler.ALVOVIA_Discovery(pNodes, ref nFoundNodes);
                                // nResult carries the node count; the nodes follow as data.
                                nFoundNodes = Math.Max(0, Math.Min(nFoundNodes, nMaxNodes));
                                // Clamping keeps the copy inside the array: with nSearchCount 8
                                // and 3 nodes reported, 3 nodes are copied; a report of 12 is cut
                                // to 8, and a negative report to 0.
                                byteRespDataEx = new byte[nFoundNodes * sizeof(ALVOVIA_DEV_NODE)];
                                if (byteRespDataEx.Length > 0)
                                {
                                    // The nodes are copied while the array is still pinned; with
                                    // no nodes nothing is copied and the data is an empty array.
                                    Marshal.Copy((IntPtr)pNodes, byteRespDataEx, 0, byteRespDataEx.Length);
                                }
                            }
                            objResp = new RennoRexRespResultCodeOnly { nResult = nFoundNodes };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.GetPermissionLevel:
                        // A failure struct of the permission type, so the reply keeps its shape
                        // even when the inner request does not match.
                        objResp = new RennoRexRespPermissionLevel { nResult = _nSdkCallFailed };
                        if (objReqInnerHead is RennoRexReqPermissionLevel objPermissionReq)
                        {
                            // The requested level goes in, and the value the SDK leaves there goes
                            // back with its result.
                            int nPrivilege = objPermissionReq.nPrivilege;
                            int nRet = RennoRexHandler.ALVOVIA_GetPermissionLevel(objPermissionReq.nLoginHandle, ref nPrivilege);
                            objResp = new RennoRexRespPermissionLevel { nPrivilege = nPrivilege, nResult = nRet };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.CheckHandle:
                        // A request of the wrong type reports the invalid handle state in place of
                        // a result code.
                        objResp = new RennoRexRespResultCodeOnly { nResult = (int)ALVOVIA_HANDLE_STATE.EN_HANDLE_STATE_INValID };
                        if (objReqInnerHead is RennoRexReqByHandle objCheckReq)
                        {
                            objResp = new RennoRexRespResultCodeOnly { nResult = (int)RennoRexHandler.ALVOVIA_CheckHandle(objCheckReq.nLoginHandle) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.Destroy:
                    case PrivProtocolSdkCmdEx.Logout:
                        if (objReqInnerHead is RennoRexReqByHandle objCloseReq)
                        {
                            // Destroy and Logout share one request type; the command in the head
                            // picks the SDK call.
                            if (PrivProtocolSdkCmdEx.Destroy == objReqHead.nSdkCmdEx)
                            {
                                RennoRexHandler.ALVOVIA_Destroy(objCloseReq.nLoginHandle);
                            }
                            else
                            {
                                RennoRexHandler.ALVOVIA_Logout(objCloseReq.nLoginHandle);
                            }

                            // The session has ended: its decoders and frame buffers go with it.
                            IVYStreamDecodeHelper.EraseStreamDataModule((int)objCloseReq.nLoginHandle);
                            // The return value of either SDK call is not read; the reply reports 0
                            // whenever the calls return.
                            objResp = new RennoRexRespResultCodeOnly { nResult = 0 };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.GetModel:
                        objResp = new RennoRexRespModel { nResult = _nSdkCallFailed };
                        if (objReqInnerHead is RennoRexReqByHandleNT objModelReq)
                        {
                            int nModel = 0;
                            int nRet = RennoRexHandler.ALVOVIA_GetModel(objModelReq.nLoginHandle, ref nModel, objModelReq.nTimeout);
                            objResp = new RennoRexRespModel { nResult = nRet, nModel = nModel };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.Login:
                        if (objReqInnerHead is RennoRexReqByHandleNT objLoginReq)
                        {
                            // Login takes the handle that CreateEx1 or CreateEx3 returned and
                            // sends the SDK result back unchanged.
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_Login(objLoginReq.nLoginHandle, objLoginReq.nTimeout) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.CreateEx1:
                    case PrivProtocolSdkCmdEx.CreateEx3:
                        // Failure reply for both create commands: a handle of -1 and no result
                        // code.
                        objResp = new RennoRexRespCreate { nLoginHandle = _nInvalidLoginHandle };
                        if (objReqInnerHead is RennoRexReqCreateEx1 objCreateReq)
                        {
                            ALVOVIA_URL objUrl = objCreateReq.objUrl;
                            // Both credentials are decoded before the call and sent as zero-ended
                            // text; an empty field becomes a single zero byte.
                            byte[] byteUser = GetSdkBytes(DecodeCredential(objCreateReq.szUser));
                            byte[] bytePassword = GetSdkBytes(DecodeCredential(objCreateReq.szPassword));
                            int nLoginHandle;
                            // Both commands read RennoRexReqCreateEx1; only the SDK entry point
                            // differs.
                            if (PrivProtocolSdkCmdEx.CreateEx1 == objReqHead.nSdkCmdEx)
                            {
                                nLoginHandle = RennoRexHandler.ALVOVIA_CreateEx_1(ref objUrl, GetSdkBytes(objCreateReq.szUid), GetSdkBytes(objCreateReq.szMac),
                                    byteUser, bytePassword, objCreateReq.nP2PMode, objCreateReq.devType, objCreateReq.streamType);
                            }
                            else
                            {
                                // The request carries one P2P mode; it serves the door bell mode too.
                                nLoginHandle = RennoRexHandler.ALVOVIA_CreateEx_3(ref objUrl, GetSdkBytes(objCreateReq.szUid), GetSdkBytes(objCreateReq.szMac),
                                    byteUser, bytePassword, objCreateReq.nP2PMode, objCreateReq.nP2PMode, objCreateReq.devType, objCreateReq.streamType);
                            }
                            // The handle the SDK returns goes back as it is, whatever its value.
                            objResp = new RennoRexRespCreate { nLoginHandle = nLoginHandle };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.SetNorvenixDispatchServer:
                        if (objReqInnerHead is RennoRexReqByHandle objDispatchReq)
                        {
                            // The server address comes as the trailing bytes; a missing or empty
                            // one is sent as a single zero byte.
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_SetNorvenixDispatchServer(objDispatchReq.nLoginHandle, GetSdkBytes(byteReqDataEx)) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.SendCommand:
                    case PrivProtocolSdkCmdEx.DoCGI:
                        if (objReqInnerHead is RennoRexReqSendCommand objCommandReq)
                        {
                            // An output buffer of the largest command reply; nResponseLen goes in
                            // as its capacity and comes back as the length the SDK filled.
                            byte[] byteResponse = new byte[IVYProtocolDefines._nMMaxSdkCmdLength];
                            int nResponseLen = byteResponse.Length;
                            int nRet;
                            if (PrivProtocolSdkCmdEx.SendCommand == objReqHead.nSdkCmdEx)
                            {
                                // SendCommand passes its data with an explicit length, so no zero
                                // is added; a missing payload is sent as an empty array of length
                                // 0.
                                byte[] byteCmdData = byteReqDataEx ?? new byte[0];
                                nRet = RennoRexHandler.ALVOVIA_SendCommand(objCommandReq.nLoginHandle, objCommandReq.nCmd, byteCmdData, byteCmdData.Length,
                                    byteResponse, ref nResponseLen, objCommandReq.nTimeout);
                            }
                            else
                            {
                                // The CGI text, unlike command data, goes through GetSdkBytes so
                                // that it ends with a zero.
                                nRet = RennoRexHandler.ALVOVIA_DoCGI(objCommandReq.nLoginHandle, GetSdkBytes(byteReqDataEx), byteResponse, ref nResponseLen, objCommandReq.nTimeout);
                            }
                            // Only the filled part goes back, even when the SDK result is an
                            // error.
                            byteRespDataEx = GetFilledBytes(byteResponse, nResponseLen);
                            objResp = new RennoRexRespResultCodeOnly { nResult = nRet };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.GetEvent:
                        // An event failure struct, kept when the request does not match.
                        objResp = new RennoRexRespEvent { nResult = _nSdkCallFailed };
                        if (objReqInnerHead is RennoRexReqByHandle objEventReq)
                        {
                            ALVOVIA_EVENT objEvent = new ALVOVIA_EVENT();
                            int nRet = RennoRexHandler.ALVOVIA_GetEvent(objEventReq.nLoginHandle, ref objEvent);
                            objResp = new RennoRexRespEvent { objEvent = objEvent, nResult = nRet };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.GetEvent2:
                        if (objReqInnerHead is RennoRexReqByHandle objEvent2Req)
                        {
                            ALVOVIA_EVENT2 objEvent2 = new ALVOVIA_EVENT2();
                            int nRet = RennoRexHandler.ALVOVIA_GetEvent2(objEvent2Req.nLoginHandle, ref objEvent2);
                            // The parent reads nResult as the event id and the data as the event body.
                            if (0 == nRet)
                            {
                                byteRespDataEx = GetEventDatas(ref objEvent2, out int nEventId);
                                objResp = new RennoRexRespResultCodeOnly { nResult = nEventId };
                            }
                            else
                            {
                                // On failure the SDK code is sent in nResult and no data follows.
                                objResp = new RennoRexRespResultCodeOnly { nResult = nRet };
                            }
                        }
                        break;

                    case PrivProtocolSdkCmdEx.NetSnap:
                        if (objReqInnerHead is RennoRexReqNetSnap objSnapReq)
                        {
                            // The snapshot file name goes in as zero-ended text in the default
                            // code page.
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_NetSnapPicture(objSnapReq.nLoginHandle, GetSdkBytes(objSnapReq.szFileName), objSnapReq.nTimeout) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.IVYUpgrade:
                    case PrivProtocolSdkCmdEx.IVYUpgradeEx:
                        objResp = new RennoRexRespIVYUpgrade { nResult = _nSdkCallFailed };
                        if (objReqInnerHead is RennoRexReqIVYUpgrade objUpgradeReq)
                        {
                            // Starts at the default state; the SDK writes the state it reached,
                            // and that state is sent with the result.
                            ALVOVIA_UPGRADE_STATE nUpgradeState = default(ALVOVIA_UPGRADE_STATE);
                            int nRet;
                            if (PrivProtocolSdkCmdEx.IVYUpgrade == objReqHead.nSdkCmdEx)
                            {
                                nRet = RennoRexHandler.ALVOVIA_Upgrade(objUpgradeReq.nLoginHandle, GetSdkBytes(objUpgradeReq.szFilePath), objUpgradeReq.nUpgradeType,
                                    objUpgradeReq.nChannel, ref nUpgradeState, objUpgradeReq.nTimeout);
                            }
                            else
                            {
                                // The request has no pause value, so the SDK's own pacing is kept (0).
                                nRet = RennoRexHandler.ALVOVIA_UpgradeEx(objUpgradeReq.nLoginHandle, GetSdkBytes(objUpgradeReq.szFilePath), objUpgradeReq.nUpgradeType,
                                    objUpgradeReq.nChannel, ref nUpgradeState, objUpgradeReq.nTimeout, 0);
                            }
                            objResp = new RennoRexRespIVYUpgrade { nResult = nRet, nUpgradeState = nUpgradeState };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.Fireman:
                        if (objReqInnerHead is RennoRexReqFiremanCmd objFiremanReq)
                        {
                            // All three Fireman values go straight to the SDK; this call takes no
                            // login handle.
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_Fireman(GetSdkBytes(objFiremanReq.szIValue), objFiremanReq.nPValue, GetSdkBytes(objFiremanReq.szNValue), objFiremanReq.nTimeout) };
                        }
                        break;
                    #endregion

                    #region Live
                    case PrivProtocolSdkCmdEx.OpenVideoType0:
                        if (objReqInnerHead is RennoRexReqOpenVideoType0 objVideo0Req)
                        {
                            // The open argument struct is copied to unmanaged memory and freed in
                            // the finally block right after the call, so it lives only for that
                            // call.
                            IntPtr pArgs = AllocStructPtr(objVideo0Req.objOpenVideoArg0);
                            try
                            {
                                objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_OpenVideo(objVideo0Req.nLoginHandle, pArgs, objVideo0Req.nTimeout, objVideo0Req.nChannel) };
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(pArgs);
                            }
                        }
                        break;

                    case PrivProtocolSdkCmdEx.OpenVideoType1:
                        if (objReqInnerHead is RennoRexReqOpenVideoType1 objVideo1Req)
                        {
                            // Works as OpenVideoType0 does, but with the second argument struct;
                            // both reach ALVOVIA_OpenVideo as a pointer.
                            IntPtr pArgs = AllocStructPtr(objVideo1Req.objOpenVideoArg1);
                            try
                            {
                                objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_OpenVideo(objVideo1Req.nLoginHandle, pArgs, objVideo1Req.nTimeout, objVideo1Req.nChannel) };
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(pArgs);
                            }
                        }
                        break;

                    case PrivProtocolSdkCmdEx.CloseVideo:
                    case PrivProtocolSdkCmdEx.ManualAllocLiveMemory:
                    case PrivProtocolSdkCmdEx.ManualFreeLiveMemory:
                    case PrivProtocolSdkCmdEx.CloseAudio:
                    case PrivProtocolSdkCmdEx.OpenTalk:
                    case PrivProtocolSdkCmdEx.CloseTalk:
                        if (objReqInnerHead is RennoRexReqByHandleNTNC objChanReq)
                        {
                            // CallByHandleNTNC picks the SDK function for these six commands,
                            // which share one request layout.
                            objResp = new RennoRexRespResultCodeOnly { nResult = CallByHandleNTNC(objReqHead.nSdkCmdEx, ref objChanReq) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.OpenAudio:
                        if (objReqInnerHead is RennoRexReqOpenAudio objAudioReq)
                        {
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_OpenAudio(objAudioReq.nLoginHandle, objAudioReq.nAudioType, objAudioReq.nTimeout, objAudioReq.nChannel) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.SendTalkDatas:
                        if (objReqInnerHead is RennoRexReqByHandleNC objTalkReq)
                        {
                            // Talk data is sent with its own length; missing data is sent as an
                            // empty array.
                            byte[] byteTalkDatas = byteReqDataEx ?? new byte[0];
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_SendTalkData(objTalkReq.nLoginHandle, byteTalkDatas, byteTalkDatas.Length, objTalkReq.nChannel) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.GetStream:
                    case PrivProtocolSdkCmdEx.GetRawStream:
                    case PrivProtocolSdkCmdEx.GetPlaybackStream:
                    case PrivProtocolSdkCmdEx.GetPlaybackRawStream:
                        if (objReqInnerHead is RennoRexReqGetStream objStreamReq)
                        {
                            // A frame goes back in a buffer of its own; only a failed pull is packed below.
                            if (GetStreamFrame(ref objReqHead, ref objStreamReq, out byteRetDataEx, out nProtocolLen))
                            {
                                // GetStreamFrame has already set the out values to the full reply,
                                // so the final packing is skipped.
                                return;
                            }
                            // objStreamReq.nResult was filled through ref by GetStreamFrame:
                            // either the SDK code, or 0 when a frame was read but not packed.
                            objResp = new RennoRexRespResultCodeOnly { nResult = objStreamReq.nResult };
                        }
                        break;
                    #endregion

                    #region Playback
                    case PrivProtocolSdkCmdEx.GetPlaybackRecordList:
                    case PrivProtocolSdkCmdEx.OpenPlaybackEx:
                        if (objReqInnerHead is RennoRexReqByHandleNTNCNLen objListReq)
                        {
                            // The output room is the length the parent asked for; a negative
                            // length gives an empty buffer.
                            byte[] byteOut = new byte[Math.Max(0, objListReq.nDstBufferLen)];
                            int nRet;
                            // Pinning a null or empty array yields a null pointer, so a request
                            // without data passes IntPtr.Zero as its argument block.
                            fixed (byte* pArgs = byteReqDataEx)
                            fixed (byte* pOut = byteOut)
                            {
                                if (PrivProtocolSdkCmdEx.GetPlaybackRecordList == objReqHead.nSdkCmdEx)
                                {
                                    nRet = RennoRexHandler.ALVOVIA_GetPlaybackRecordList1(objListReq.nLoginHandle, (IntPtr)pArgs, (IntPtr)pOut, objListReq.nTimeout, objListReq.nChannel);
                                }
                                else
                                {
                                    // OpenPlaybackEx takes the managed array itself; only the
                                    // record list call uses the pinned output pointer.
                                    nRet = RennoRexHandler.ALVOVIA_OpenPlaybackEx(objListReq.nLoginHandle, (IntPtr)pArgs, byteOut, objListReq.nTimeout, objListReq.nChannel);
                                }
                            }
                            // The whole buffer goes back at the size asked for; no filled length
                            // is reported, so its tail may be unused zeros.
                            byteRespDataEx = byteOut;
                            objResp = new RennoRexRespResultCodeOnly { nResult = nRet };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.OpenPlayback:
                    case PrivProtocolSdkCmdEx.ClosePlayback:
                        if (objReqInnerHead is RennoRexReqByHandleNTNC objPbReq)
                        {
                            fixed (byte* pArgs = byteReqDataEx)
                            {
                                // Open and close share the request layout and take the raw
                                // argument block from the trailing data.
                                int nRet = PrivProtocolSdkCmdEx.OpenPlayback == objReqHead.nSdkCmdEx
                                    ? RennoRexHandler.ALVOVIA_OpenPlayback(objPbReq.nLoginHandle, (IntPtr)pArgs, objPbReq.nTimeout, objPbReq.nChannel)
                                    : RennoRexHandler.ALVOVIA_ClosePlayback(objPbReq.nLoginHandle, (IntPtr)pArgs, objPbReq.nTimeout, objPbReq.nChannel);
                                objResp = new RennoRexRespResultCodeOnly { nResult = nRet };
                            }
                        }
                        break;

                    case PrivProtocolSdkCmdEx.PlaybackCmd:
                        if (objReqInnerHead is RennoRexReqByHandleNTNCNCmd objPbCmdReq)
                        {
                            // The command number is cast to ALVOVIA_PLAYBACK_CMD as it was sent;
                            // the data block is empty when none came.
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_PlaybackCmd(objPbCmdReq.nLoginHandle, (ALVOVIA_PLAYBACK_CMD)objPbCmdReq.nCmd,
                                byteReqDataEx ?? new byte[0], objPbCmdReq.nTimeout, objPbCmdReq.nChannel) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.DownloadPlayback:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexNVRPlayback:
                        if (objReqInnerHead is RennoRexReqDownloadPb objDownloadReq)
                        {
                            // The record descriptor is rebuilt from the request fields and copied
                            // to unmanaged memory for both download kinds; the memory is freed
                            // once the call returns.
                            ALVOVIA_RECORD_JalvirexNVRNIVY objRecord = new ALVOVIA_RECORD_JalvirexNVRNIVY();
                            objRecord.fileSize = objDownloadReq.nFileSize;
                            objRecord.recordType = objDownloadReq.nRecordType;
                            objRecord.startTime = objDownloadReq.nStartTime;
                            objRecord.endTime = objDownloadReq.nEndTime;
                            IntPtr pRecord = AllocStructPtr(objRecord);
                            try
                            {
                                // The target path comes as the data after the request.
                                int nRet = PrivProtocolSdkCmdEx.DownloadPlayback == objReqHead.nSdkCmdEx
                                    ? RennoRexHandler.ALVOVIA_DownLoadRecord(objDownloadReq.nLoginHandle, pRecord, GetSdkBytes(byteReqDataEx), objDownloadReq.nTimeout)
                                    : RennoRexHandler.ALVOVIA_DownLoadJalvirexNVRRecord(objDownloadReq.nLoginHandle, pRecord, GetSdkBytes(byteReqDataEx), 1);
                                objResp = new RennoRexRespResultCodeOnly { nResult = nRet };
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(pRecord);
                            }
                        }
                        break;

                    case PrivProtocolSdkCmdEx.DownloadJalvirexIPCPlayback:
                        if (objReqInnerHead is RennoRexReqJalvirexIPCDownloadPb objIPCDownloadReq)
                        {
                            // The record is named by its path on the device, and the local target
                            // path comes as the trailing data.
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_DownLoadJalvirexIPCRecord(objIPCDownloadReq.nLoginHandle,
                                GetSdkBytes(objIPCDownloadReq.szRecordNameInDev), GetSdkBytes(byteReqDataEx), objIPCDownloadReq.nTimeout) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.DownloadCancel:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexNVRCancel:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexIPCCancel:
                        if (objReqInnerHead is RennoRexReqByHandleNC objCancelReq)
                        {
                            int nRet;
                            // Three cancel commands share one request; only the IPC cancel takes a
                            // timeout, and it reads it from the outer head, not from the inner
                            // request.
                            switch (objReqHead.nSdkCmdEx)
                            {
                                case PrivProtocolSdkCmdEx.DownloadCancel:
                                    nRet = RennoRexHandler.ALVOVIA_DownLoadCancel(objCancelReq.nLoginHandle);
                                    break;
                                case PrivProtocolSdkCmdEx.DownloadJalvirexNVRCancel:
                                    nRet = RennoRexHandler.ALVOVIA_DownloadJalvirexNVRCancel(objCancelReq.nLoginHandle);
                                    break;
                                default:
                                    nRet = RennoRexHandler.ALVOVIA_DownLoadJalvirexIPCRecordCancel(objCancelReq.nLoginHandle, objReqHead.nTimeout);
                                    break;
                            }
                            objResp = new RennoRexRespResultCodeOnly { nResult = nRet };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.StartRecord:
                        if (objReqInnerHead is RennoRexReqStartRecord objRecordReq)
                        {
                            // The file name comes as the data after the request.
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_StartRecord(objRecordReq.nLoginHandle, objRecordReq.nRecordType,
                                GetSdkBytes(byteReqDataEx), objRecordReq.iMaxSize, objRecordReq.nChannel) };
                        }
                        break;

                    case PrivProtocolSdkCmdEx.StopRecord:
                        if (objReqInnerHead is RennoRexReqByHandleNC objStopReq)
                        {
                            objResp = new RennoRexRespResultCodeOnly { nResult = RennoRexHandler.ALVOVIA_StopRecord(objStopReq.nLoginHandle, objStopReq.nChannel) };
                        }
                        break;
                    #endregion

                    default:
                        // Unknown commands are logged and answered with the default failure reply.
                        LogHelper.WriteDebugLog(1, LogWriteFilter._nChildCommDebugLog, "Unknown SDK call", objReqHead.nSdkCmdEx);
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the command but not the reply: objResp and byteRespDataEx hold
                // whatever was set before the throw.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            try
            {
                // Packs the echoed head, the reply struct and any trailing data into
                // byteRetDataEx; nProtocolLen gives the length to send.
                IVYTranslateProtocol.TransPrivProtocolToArray(in objReqHead, in objResp, ref byteRespDataEx, out byteRetDataEx, out nProtocolLen);
            }
            catch (Exception ex)
            {
                // If packing throws, the out values stay null and 0, as set at the top.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Maps the six commands that share RennoRexReqByHandleNTNC to their SDK calls; any other
        /// command gets _nSdkCallFailed without a call to the SDK.
        /// </summary>
        private static int CallByHandleNTNC(PrivProtocolSdkCmdEx nSdkCmdEx, ref RennoRexReqByHandleNTNC objReq)
        {
            switch (nSdkCmdEx)
            {
                case PrivProtocolSdkCmdEx.CloseVideo:
                    return RennoRexHandler.ALVOVIA_CloseVideo(objReq.nLoginHandle, objReq.nTimeout, objReq.nChannel);
                case PrivProtocolSdkCmdEx.ManualAllocLiveMemory:
                    return RennoRexHandler.ALVOVIA_ManualAllocLiveMemory(objReq.nLoginHandle, objReq.nChannel);
                case PrivProtocolSdkCmdEx.ManualFreeLiveMemory:
                    return RennoRexHandler.ALVOVIA_ManualFreeLiveMemory(objReq.nLoginHandle, objReq.nChannel);
                case PrivProtocolSdkCmdEx.CloseAudio:
                    return RennoRexHandler.ALVOVIA_CloseAudio(objReq.nLoginHandle, objReq.nTimeout, objReq.nChannel);
                case PrivProtocolSdkCmdEx.OpenTalk:
                    return RennoRexHandler.ALVOVIA_OpenTalk(objReq.nLoginHandle, objReq.nTimeout, objReq.nChannel);
                case PrivProtocolSdkCmdEx.CloseTalk:
                    return RennoRexHandler.ALVOVIA_CloseTalk(objReq.nLoginHandle, objReq.nTimeout, objReq.nChannel);
            }
            return _nSdkCallFailed;
        }

        /// <summary>
        /// Pulls one frame from the SDK and packs it after room for the head and the result. Raw
        /// frames are copied as they are; the others go through IVYStreamDecodeHelper (video decoded,
        /// audio passed on). False when no frame was packed; objReq.nResult then holds the SDK result.
        /// </summary>
        private static unsafe bool GetStreamFrame(ref IVYPrivProtocolHead objReqHead, ref RennoRexReqGetStream objReq, out byte[] byteRetDataEx, out int nProtocolLen)
        {
            byteRetDataEx = null;
            nProtocolLen = 0;
            // Preset so that a throw before the SDK call leaves the failure value for the caller
            // to send.
            objReq.nResult = _nSdkCallFailed;

            try
            {
                // GetStream and GetRawStream are live and the other two are playback; the raw flag
                // picks a plain copy over decoding.
                bool bIsLive = PrivProtocolSdkCmdEx.GetStream == objReqHead.nSdkCmdEx || PrivProtocolSdkCmdEx.GetRawStream == objReqHead.nSdkCmdEx;
                bool bIsRaw = PrivProtocolSdkCmdEx.GetRawStream == objReqHead.nSdkCmdEx || PrivProtocolSdkCmdEx.GetPlaybackRawStream == objReqHead.nSdkCmdEx;
                // Every stream type except the audio type counts as video.
                bool bIsVideo = ALVOVIA_STREAM_TYPE.ALVOVIA_STREAM_TYPE_AUDIO != objReq.nStreamType;

                // The SDK returns a pointer to its own frame data and a length; the frame is
                // copied out before this method returns.
                char* pData = null;
                int nDataLen = 0;
                // nSpeed is a local copy, so the value the SDK writes back is not kept.
                int nSpeed = objReq.nSpeed;
                switch (objReqHead.nSdkCmdEx)
                {
                    case PrivProtocolSdkCmdEx.GetStream:
                        objReq.nResult = RennoRexHandler.ALVOVIA_GetStreamData(objReq.nLoginHandle, objReq.nStreamType, &pData, ref nDataLen, ref nSpeed, objReq.nDecodeFormat, objReq.nChannel);
                        break;
                    case PrivProtocolSdkCmdEx.GetRawStream:
                        objReq.nResult = RennoRexHandler.ALVOVIA_GetRawStreamData(objReq.nLoginHandle, objReq.nStreamType, &pData, ref nDataLen, ref nSpeed, objReq.nChannel);
                        break;
                    case PrivProtocolSdkCmdEx.GetPlaybackStream:
                        objReq.nResult = RennoRexHandler.ALVOVIA_GetPlaybackStreamData(objReq.nLoginHandle, objReq.nStreamType, &pData, ref nDataLen, ref nSpeed, objReq.nDecodeFormat, objReq.nChannel);
                        break;
                    default:
                        objReq.nResult = RennoRexHandler.ALVOVIA_GetPlaybackRawStreamData(objReq.nLoginHandle, objReq.nStreamType, &pData, ref nDataLen, ref nSpeed, objReq.nChannel);
                        break;
                }

                // Having no frame counts as failure even when the SDK result is 0; that 0 then
                // stays in nResult for the caller.
                if (0 != objReq.nResult || null == pData || nDataLen <= 0)
                {
                    return false;
                }

                // Bytes kept free in front of the frame for the echoed head and the result struct;
                // both helpers build their buffer with this room at the start.
                int nHeaderLen = Marshal.SizeOf(typeof(IVYPrivProtocolHead)) + Marshal.SizeOf(typeof(RennoRexRespResultCodeOnly));
                byte[] byteResponse;
                int nResponseLen;
                if (bIsRaw)
                {
                    // For raw frames the helper reports the length on its own, so nProtocolLen
                    // comes from nResponseLen and not from the array length.
                    if (!IVYStreamDecodeHelper.CopyFrameToMemberBuffer(bIsLive, bIsVideo, objReq.nLoginHandle, (uint)objReq.nChannel, nHeaderLen, in pData, nDataLen, out byteResponse, out nResponseLen))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!IVYStreamDecodeHelper.DecodeVideoInFFmpegOrCopyAudio(bIsLive, bIsVideo, objReq.nLoginHandle, objReq.nChannel, false, nHeaderLen, in pData, nDataLen, out _, out byteResponse))
                    {
                        return false;
                    }
                    // For decoded or passed-on data, the whole array is the reply.
                    nResponseLen = byteResponse.Length;
                }

                // The head and the result are written in front of the frame, in the room left for them.
                RennoRexRespResultCodeOnly objResp = new RennoRexRespResultCodeOnly { nResult = objReq.nResult };
                // Writes the head and the result into the bytes kept free, in place, leaving the
                // frame after them.
                IVYTranslateProtocol.TransPrivProtocolToArrayEx(in objReqHead, in objResp, ref byteResponse);
                byteRetDataEx = byteResponse;
                nProtocolLen = nResponseLen;
                return true;
            }
            catch (Exception ex)
            {
                // A throw leaves nResult as it was last set, which can be 0 after a successful SDK
                // call.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// Reverses the parent's packing of a user name or password: Base64 of the AES text.
        /// </summary>
        private static string DecodeCredential(string sEncoded)
        {
            if (StringHelper.IsEmpty(sEncoded))
            {
                return string.Empty;
            }

            // The Base64 text decodes to bytes, which are read in the default code page as the AES
            // text and then decrypted. Empty input skips both steps.
            return AESHelper.Decrypt(Encoding.Default.GetString(StringHelper.FromBase64String(sEncoded)));
        }

        /// <summary>
        /// Text for the SDK: bytes in the default code page ending with a zero.
        /// </summary>
        private static byte[] GetSdkBytes(string sText)
        {
            // A null string becomes one zero byte; "abc" becomes 4 bytes, the last of them 0.
            return Encoding.Default.GetBytes((sText ?? string.Empty) + "\0");
        }

        /// <summary>
        /// Bytes sent by the parent as text (paths, CGI): a zero is added when they do not end with one.
        /// </summary>
        private static byte[] GetSdkBytes(byte[] byteText)
        {
            // Null or empty input becomes a single zero byte.
            if (null == byteText || 0 == byteText.Length)
            {
                return new byte[1];
            }

            // When the input already ends with a zero, the caller's own array is returned, not a
            // copy.
            if (0 == byteText[byteText.Length - 1])
            {
                return byteText;
            }

            // The new array's last byte stays 0 from allocation, so [0x61, 0x62] becomes [0x61,
            // 0x62, 0].
            byte[] byteSdkText = new byte[byteText.Length + 1];
            Buffer.BlockCopy(byteText, 0, byteSdkText, 0, byteText.Length);
            return byteSdkText;
        }

        /// <summary>
        /// Copies the first nFilledLen bytes: with a 1024-byte buffer, 100 gives 100 bytes, 2000
        /// gives 1024, and -1 gives an empty array.
        /// </summary>
        private static byte[] GetFilledBytes(byte[] byteBuffer, int nFilledLen)
        {
            int nLen = Math.Max(0, Math.Min(nFilledLen, byteBuffer.Length));
            byte[] byteFilled = new byte[nLen];
            Buffer.BlockCopy(byteBuffer, 0, byteFilled, 0, nLen);
            return byteFilled;
        }

        /// <summary>
        /// Copies a struct to unmanaged memory for an SDK argument; the caller frees it with FreeHGlobal.
        /// </summary>
        private static IntPtr AllocStructPtr<TStruct>(TStruct objStruct)
        {
            // The size comes from the marshalled layout of TStruct; fDeleteOld is false because
            // the block is new and holds nothing to release.
            IntPtr pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TStruct)));
            Marshal.StructureToPtr(objStruct, pStruct, false);
            return pStruct;
        }

        /// <summary>
        /// The event data as bytes, and the event type the parent reads as the event id.
        /// </summary>
        private static unsafe byte[] GetEventDatas(ref ALVOVIA_EVENT2 objEvent2, out int nEventId)
        {
            // The event type goes out as the id, in the place of a result code.
            nEventId = objEvent2.iType;
            // Pinning keeps the struct in place while its data buffer is read through a pointer.
            fixed (ALVOVIA_EVENT2* pEvent = &objEvent2)
            {
                // The data length is held to 0..4096: an iLenOfData of 5000 copies 4096 bytes, and
                // -1 copies none.
                byte[] byteEvent = new byte[Math.Max(0, Math.Min(objEvent2.iLenOfData, 4096))];
                if (byteEvent.Length > 0)
                {
                    Marshal.Copy((IntPtr)pEvent->data, byteEvent, 0, byteEvent.Length);
                }
                return byteEvent;
            }
        }
        #endregion
    }
}

/*
 * Turns a raw SDK protocol buffer into a typed request or response object, choosing the marshaled
 * structure from the head's nSdkCmdEx. TransSDKReqIntPtrToProtocol reads the fixed structure at
 * pReqContentPtr and, for commands that carry trailing data, copies the remaining bytes into
 * byteReqDataEx. TransSDKRespIntPtrToProtocol reads either a fixed result structure or, for
 * variable-length commands, a leading int result plus the rest of the buffer wrapped in
 * RennoRexRespRetNDatas. Callers get a boxed object and must cast it to the type that matches the
 * command; commands without a case yield null.
 */
using CyvaRia.Protocol.Defines;

using System;
using System.Runtime.InteropServices;

namespace CyvaRia.Protocol.Translate
{
    public class IVYTranslateSDKProtocol
    {
        /// <summary>
        /// Expects pReqContentPtr to point at content that starts at offset nReqContentIndex in a
        /// buffer of nArrayLen bytes; the second switch relies on that to size the trailing data.
        /// </summary>
        public static object TransSDKReqIntPtrToProtocol(int nArrayLen, int nReqContentIndex, ref IVYPrivProtocolHead objReqHead, ref IntPtr pReqContentPtr, ref byte[] byteReqDataEx)
        {
            object sdkReqObject = null;
            try
            {
                // Each case reads one structure layout, and grouped cases share it; a command
                // without a case, or a failed read, leaves the result null.
                switch (objReqHead.nSdkCmdEx)
                {
                    case PrivProtocolSdkCmdEx.CreateEx1:
                    case PrivProtocolSdkCmdEx.CreateEx3:
                        sdkReqObject = (RennoRexReqCreateEx1)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqCreateEx1));
                        break;

                    case PrivProtocolSdkCmdEx.GetModel:
                    case PrivProtocolSdkCmdEx.Login:
                        sdkReqObject = (RennoRexReqByHandleNT)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqByHandleNT));
                        break;

                    case PrivProtocolSdkCmdEx.CheckHandle:
                    case PrivProtocolSdkCmdEx.Destroy:
                    case PrivProtocolSdkCmdEx.Logout:
                    case PrivProtocolSdkCmdEx.SetNorvenixDispatchServer:
                    case PrivProtocolSdkCmdEx.GetEvent:
                    case PrivProtocolSdkCmdEx.GetEvent2:
                        sdkReqObject = (RennoRexReqByHandle)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqByHandle));
                        break;

                    case PrivProtocolSdkCmdEx.CloseVideo:
                    case PrivProtocolSdkCmdEx.ManualAllocLiveMemory:
                    case PrivProtocolSdkCmdEx.ManualFreeLiveMemory:
                    case PrivProtocolSdkCmdEx.CloseAudio:
                    case PrivProtocolSdkCmdEx.OpenTalk:
                    case PrivProtocolSdkCmdEx.CloseTalk:
                    case PrivProtocolSdkCmdEx.OpenPlayback:
                    case PrivProtocolSdkCmdEx.ClosePlayback:
                        sdkReqObject = (RennoRexReqByHandleNTNC)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqByHandleNTNC));
                        break;

                    case PrivProtocolSdkCmdEx.Fireman:
                        sdkReqObject = (RennoRexReqFiremanCmd)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqFiremanCmd));
                        break;

                    case PrivProtocolSdkCmdEx.DownloadPlayback:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexNVRPlayback:
                        sdkReqObject = (RennoRexReqDownloadPb)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqDownloadPb));
                        break;
                    case PrivProtocolSdkCmdEx.IVYUpgrade:
                    case PrivProtocolSdkCmdEx.IVYUpgradeEx:
                        sdkReqObject = (RennoRexReqIVYUpgrade)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqIVYUpgrade));
                        break;

                    case PrivProtocolSdkCmdEx.DownloadJalvirexIPCPlayback:
                        sdkReqObject = (RennoRexReqJalvirexIPCDownloadPb)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqJalvirexIPCDownloadPb));
                        break;

                    case PrivProtocolSdkCmdEx.StartRecord:
                        sdkReqObject = (RennoRexReqStartRecord)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqStartRecord));
                        break;

                    case PrivProtocolSdkCmdEx.GetPlaybackRecordList:
                    case PrivProtocolSdkCmdEx.OpenPlaybackEx:
                        sdkReqObject = (RennoRexReqByHandleNTNCNLen)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqByHandleNTNCNLen));
                        break;

                    case PrivProtocolSdkCmdEx.PlaybackCmd:
                        sdkReqObject = (RennoRexReqByHandleNTNCNCmd)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqByHandleNTNCNCmd));
                        break;

                    case PrivProtocolSdkCmdEx.SendTalkDatas:
                    case PrivProtocolSdkCmdEx.DownloadCancel:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexNVRCancel:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexIPCCancel:
                    case PrivProtocolSdkCmdEx.StopRecord:
                        sdkReqObject = (RennoRexReqByHandleNC)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqByHandleNC));
                        break;
                    case PrivProtocolSdkCmdEx.OpenVideoType0:
                        sdkReqObject = (RennoRexReqOpenVideoType0)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqOpenVideoType0));
                        break;
                    case PrivProtocolSdkCmdEx.OpenVideoType1:
                        sdkReqObject = (RennoRexReqOpenVideoType1)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqOpenVideoType1));
                        break;
                    case PrivProtocolSdkCmdEx.OpenAudio:
                        sdkReqObject = (RennoRexReqOpenAudio)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqOpenAudio));
                        break;

                    case PrivProtocolSdkCmdEx.GetStream:
                    case PrivProtocolSdkCmdEx.GetRawStream:
                    case PrivProtocolSdkCmdEx.GetPlaybackStream:
                    case PrivProtocolSdkCmdEx.GetPlaybackRawStream:
                        sdkReqObject = (RennoRexReqGetStream)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqGetStream));
                        break;

                    case PrivProtocolSdkCmdEx.SendCommand:
                    case PrivProtocolSdkCmdEx.DoCGI:
                        sdkReqObject = (RennoRexReqSendCommand)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqSendCommand));
                        break;

                    case PrivProtocolSdkCmdEx.Discovery:
                        sdkReqObject = (RennoRexReqDiscovery)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqDiscovery));
                        break;

                    case PrivProtocolSdkCmdEx.GetPermissionLevel:
                        sdkReqObject = (RennoRexReqPermissionLevel)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqPermissionLevel));
                        break;

                    case PrivProtocolSdkCmdEx.NetSnap:
                        sdkReqObject = (RennoRexReqNetSnap)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexReqNetSnap));
                        break;

                }

                // Runs only after the first switch; each command listed here has a case above, so
                // sdkReqObject is a structure that Marshal.SizeOf can measure.
                switch (objReqHead.nSdkCmdEx)
                {
                    case PrivProtocolSdkCmdEx.SetNorvenixDispatchServer:
                    case PrivProtocolSdkCmdEx.SendCommand:
                    case PrivProtocolSdkCmdEx.DoCGI:
                    case PrivProtocolSdkCmdEx.SendTalkDatas:

                    case PrivProtocolSdkCmdEx.GetPlaybackRecordList:
                    case PrivProtocolSdkCmdEx.OpenPlayback:
                    case PrivProtocolSdkCmdEx.OpenPlaybackEx:
                    case PrivProtocolSdkCmdEx.ClosePlayback:

                    case PrivProtocolSdkCmdEx.DownloadPlayback:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexNVRPlayback:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexIPCPlayback:

                    case PrivProtocolSdkCmdEx.PlaybackCmd:
                    case PrivProtocolSdkCmdEx.StartRecord:
                        // Marshal.SizeOf gives the marshaled size, the same number of bytes
                        // PtrToStructure read, so the trailing data begins right after it.
                        int nReqStructLen = Marshal.SizeOf(sdkReqObject);
                        // Example: a 700-byte array with content at index 40 and a 512-byte
                        // structure leaves 700 - 40 - 512 = 148 trailing bytes.
                        int nExDataLen = nArrayLen - nReqContentIndex - nReqStructLen;
                        // With a zero or negative length, byteReqDataEx keeps whatever the caller
                        // passed in; it is not reset.
                        if (nExDataLen > 0)
                        {
                            // ToInt64 keeps the address arithmetic correct for 64-bit pointers.
                            IntPtr pExDataPtr = new IntPtr(pReqContentPtr.ToInt64() + nReqStructLen);
                            byteReqDataEx = new byte[nExDataLen];
                            Marshal.Copy(pExDataPtr, byteReqDataEx, 0, nExDataLen);
                        }
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sdkReqObject;
        }

        /// <summary>
        /// pParams is the start of the whole buffer and nBufferLen its length; for variable-length
        /// commands this method overwrites the caller's pReqContentPtr, because it is passed by
        /// ref.
        /// </summary>
        public static object TransSDKRespIntPtrToProtocol(int nBufferLen, ref IntPtr pParams, ref IVYPrivProtocolHead objReqHead, ref IntPtr pReqContentPtr)
        {
            object sdkRespObject = null;
            try
            {
                // Commands without a case here, such as Destroy and Logout, return null.
                switch (objReqHead.nSdkCmdEx)
                {
                    case PrivProtocolSdkCmdEx.CreateEx1:
                    case PrivProtocolSdkCmdEx.CreateEx3:
                        sdkRespObject = (RennoRexRespCreate)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexRespCreate));


                        break;

                    case PrivProtocolSdkCmdEx.GetModel:
                        sdkRespObject = (RennoRexRespModel)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexRespModel));
                        break;

                    // These commands answer with a result code alone.
                    case PrivProtocolSdkCmdEx.CheckHandle:
                    case PrivProtocolSdkCmdEx.Login:
                    case PrivProtocolSdkCmdEx.SetNorvenixDispatchServer:
                    case PrivProtocolSdkCmdEx.NetSnap:
                    case PrivProtocolSdkCmdEx.Fireman:
                    case PrivProtocolSdkCmdEx.OpenVideoType0:
                    case PrivProtocolSdkCmdEx.OpenVideoType1:
                    case PrivProtocolSdkCmdEx.CloseVideo:
                    case PrivProtocolSdkCmdEx.ManualAllocLiveMemory:
                    case PrivProtocolSdkCmdEx.ManualFreeLiveMemory:
                    case PrivProtocolSdkCmdEx.OpenAudio:
                    case PrivProtocolSdkCmdEx.CloseAudio:
                    case PrivProtocolSdkCmdEx.OpenTalk:
                    case PrivProtocolSdkCmdEx.SendTalkDatas:
                    case PrivProtocolSdkCmdEx.CloseTalk:
                    case PrivProtocolSdkCmdEx.OpenPlayback:
                    case PrivProtocolSdkCmdEx.ClosePlayback:
                    case PrivProtocolSdkCmdEx.DownloadPlayback:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexNVRPlayback:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexIPCPlayback:
                    case PrivProtocolSdkCmdEx.DownloadCancel:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexNVRCancel:
                    case PrivProtocolSdkCmdEx.DownloadJalvirexIPCCancel:
                    case PrivProtocolSdkCmdEx.PlaybackCmd:
                    case PrivProtocolSdkCmdEx.StartRecord:
                    case PrivProtocolSdkCmdEx.StopRecord:
                        sdkRespObject = (RennoRexRespResultCodeOnly)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexRespResultCodeOnly));
                        break;

                    case PrivProtocolSdkCmdEx.GetPermissionLevel:
                        sdkRespObject = (RennoRexRespPermissionLevel)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexRespPermissionLevel));
                        break;

                    case PrivProtocolSdkCmdEx.IVYUpgrade:
                    case PrivProtocolSdkCmdEx.IVYUpgradeEx:
                        sdkRespObject = (RennoRexRespIVYUpgrade)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexRespIVYUpgrade));
                        break;

                    // These commands return a result code followed by a variable amount of data,
                    // so no fixed structure can hold them.
                    case PrivProtocolSdkCmdEx.Discovery:
                    case PrivProtocolSdkCmdEx.SendCommand:
                    case PrivProtocolSdkCmdEx.DoCGI:
                    case PrivProtocolSdkCmdEx.GetEvent2:
                    case PrivProtocolSdkCmdEx.GetStream:
                    case PrivProtocolSdkCmdEx.GetRawStream:
                    case PrivProtocolSdkCmdEx.GetPlaybackRecordList:
                    case PrivProtocolSdkCmdEx.OpenPlaybackEx:
                    case PrivProtocolSdkCmdEx.GetPlaybackStream:
                    case PrivProtocolSdkCmdEx.GetPlaybackRawStream:
                        RennoRexRespRetNDatas objRennoRexRespRetNDatHeader = new RennoRexRespRetNDatas();
                        // The first int of the content is the result code; the data follows it.
                        objRennoRexRespRetNDatHeader.nResult = (int)Marshal.PtrToStructure(pReqContentPtr, typeof(int));

                        // Data length is the buffer length minus the head and the int: a 1000-byte
                        // buffer with a 64-byte head leaves 1000 - 64 - 4 = 932 bytes.
                        int nDataBufferLen = nBufferLen - Marshal.SizeOf(typeof(IVYPrivProtocolHead)) - Marshal.SizeOf(typeof(int));

                        if (nDataBufferLen > 0)
                        {
                            // Computed from pParams rather than advanced from pReqContentPtr, so
                            // the content must start directly after the head for the result int
                            // and data to line up.
                            pReqContentPtr = new IntPtr(pParams.ToInt64() + Marshal.SizeOf(typeof(IVYPrivProtocolHead)) + Marshal.SizeOf(typeof(int)));
                            objRennoRexRespRetNDatHeader.byteResponseDatas = new byte[nDataBufferLen];
                            Marshal.Copy(pReqContentPtr, objRennoRexRespRetNDatHeader.byteResponseDatas, 0, nDataBufferLen);
                        }
                        else
                        {
                            // No bytes after the result gives null, not an empty array, so callers
                            // must check for null.
                            objRennoRexRespRetNDatHeader.byteResponseDatas = null;
                        }

                        sdkRespObject = objRennoRexRespRetNDatHeader;
                        break;



                    // GetEvent decodes a fixed event structure, while GetEvent2 above comes back
                    // as raw bytes.
                    case PrivProtocolSdkCmdEx.GetEvent:
                        sdkRespObject = (RennoRexRespEvent)Marshal.PtrToStructure(pReqContentPtr, typeof(RennoRexRespEvent));
                        break;


                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sdkRespObject;
        }


    }
}

/*
 * Builds the string keys that identify child processes, pipe connections, device channels and
 * per-command operations, and converts private-protocol messages between managed values and byte
 * buffers. Outgoing messages are written into a pinned buffer as a head structure, then a content
 * structure or raw bytes, then optional extra bytes. Incoming requests and responses are read back
 * by marshalling an IVYPrivProtocolHead from the buffer start and passing the bytes after it to
 * the SDK, Pb or Web translator chosen by nCmd. ReadFromParentProc runs in a child process and
 * reads its startup lines from the parent over an anonymous pipe.
 */
using CyvaRia.Protocol.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;

namespace CyvaRia.Protocol.Translate
{
    public class IVYTranslateProtocol
    {
        /// <summary>
        /// Appends an underscore and the sequence number to the child-process key, e.g. key "K"
        /// with sequence 3 gives "K_3"; any exception leaves the empty string.
        /// </summary>
        public static string GetChildAccessKey(ref ChildProcessParams objCreateParams, int nChildProcSequence)
        {
            string sChildDevAccessKey = string.Empty;
            try
            {
                sChildDevAccessKey = objCreateParams.GetChildProcKey() + "_" + nChildProcSequence.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sChildDevAccessKey;
        }

        /// <summary>
        /// Builds the access key from a client-ID response as nProcType's text, an underscore and
        /// nChildProcSequence, so a key made by the other overload matches only when
        /// GetChildProcKey returns that same nProcType text.
        /// </summary>
        public static string GetChildAccessKey(ref RespClientID objChildResps)
        {
            string sChildDevAccessKey = string.Empty;
            try
            {
                sChildDevAccessKey = objChildResps.nProcType.ToString() + "_" + objChildResps.nChildProcSequence.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sChildDevAccessKey;
        }

        /// <summary>
        /// Sequence 7 gives "7CCK": the number comes first and there is no separator, unlike the
        /// access keys.
        /// </summary>
        public static string GetChildConnKey(int nChildProcSequence)
        {
            string sChildConnKey = string.Empty;
            try
            {
                sChildConnKey = nChildProcSequence.ToString() + "CCK";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sChildConnKey;
        }

        /// <summary>
        /// Channel 2 and device key "AB" give "2_AB"; GetDevUniqueKeyFromOperateKey splits this
        /// back apart for most device types.
        /// </summary>
        public static string GetDevOperateKey(int nChannel, string sDevUniqueKey)
        {
            string sDevOperateKey = string.Empty;
            try
            {
                sDevOperateKey = nChannel + "_" + sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sDevOperateKey;
        }

        public static string GetDevUniqueKeyFromOperateKey(SDKDefinedDevType nDevType, string sDevOperateKey)
        {
            string sDevUniqueKey = string.Empty;
            try
            {
                // A key without an underscore is returned unchanged for any device type; a null
                // key throws inside the try and the method returns the empty string.
                if (!sDevOperateKey.Contains("_")) return sDevOperateKey;

                // For these three types the whole operate key, underscore included, is the unique
                // key, so "2_AB" stays "2_AB".
                if (nDevType == SDKDefinedDevType.IPCAM_DOORBELL || nDevType == SDKDefinedDevType.GBIPCAM
                    || nDevType == SDKDefinedDevType.NVRDoorBell)
                {
                    sDevUniqueKey = sDevOperateKey;
                }
                else
                {
                    // Takes only the text between the first and second underscores, so "2_AB"
                    // gives "AB" and "2_AB_C" also gives "AB".
                    string[] arOperateKeys = sDevOperateKey.Split('_');
                    if (arOperateKeys.Length <= 1) return sDevOperateKey;

                    sDevUniqueKey = arOperateKeys[1];
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sDevUniqueKey;
        }

        /// <summary>
        /// Concatenates with no separator and the enum appends as its name, so pipe key "P",
        /// operate key "2_AB" and OpenPb give "P2_ABOpenPb".
        /// </summary>
        public static string GetCmdOperateKey(string sPipeConnKey, string sOperateKey, PrivProtocolSdkCmdEx nCmdType)
        {
            string sDevCmdKey = string.Empty;
            try
            {
                sDevCmdKey = sPipeConnKey + sOperateKey + nCmdType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sDevCmdKey;
        }

        /// <summary>
        /// Allocates a new buffer of head size plus content size plus extra length and writes the
        /// three parts back to back; nCmdResultLength reports that length, or 0 if an exception
        /// comes before allocation or the handle is not allocated.
        /// </summary>
        public static void TransPrivProtocolToArray<TProtocolHead, TProtocolContent>(in TProtocolHead objProtocolHead, in TProtocolContent objProtocolContent, ref byte[] byteProtocolContentEx, out byte[] byteResponseProtocol, out int nCmdResultLength)
        {
            nCmdResultLength = 0;
            byteResponseProtocol = null;

            try
            {
                GetPrivProtocolStructHeaderLen(in objProtocolHead, in objProtocolContent, out int nLenHead, out int nLenContent);
                int nLeftExtLen = byteProtocolContentEx == null ? 0 : byteProtocolContentEx.Length;
                // For example a head marshalling to 16 bytes, an 8-byte content and 4 extra bytes
                // give a 28-byte buffer, with content at offset 16 and extra bytes at 24.
                int nByteArrayLen = nLenHead + nLenContent + nLeftExtLen;

                byteResponseProtocol = new byte[nByteArrayLen];
                // Pinning keeps the array at a fixed address while StructureToPtr and Marshal.Copy
                // write through the raw pointer.
                GCHandle objBufferHandle = GCHandle.Alloc(byteResponseProtocol, GCHandleType.Pinned);
                if (!objBufferHandle.IsAllocated) return;
                try
                {
                    IntPtr pResponse = objBufferHandle.AddrOfPinnedObject();
                    // fDeleteOld is false because the new buffer holds no earlier structure whose
                    // references would need freeing.
                    Marshal.StructureToPtr(objProtocolHead, pResponse, false);
                    // A byte array is copied as is, because the structure marshalling calls cannot
                    // lay out an array value.
                    if (objProtocolContent is byte[] bProtocolContent)
                    {
                        Marshal.Copy(bProtocolContent, 0, pResponse + nLenHead, nLenContent);
                    }
                    else
                    {
                        Marshal.StructureToPtr(objProtocolContent, pResponse + nLenHead, false);
                    }
                    if (byteProtocolContentEx != null && nLeftExtLen >= byteProtocolContentEx.Length)
                    {
                        Marshal.Copy(byteProtocolContentEx, 0, pResponse + nLenHead + nLenContent, nLeftExtLen);
                    }

                    Marshal.Copy(pResponse, byteResponseProtocol, 0, nByteArrayLen);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                // Freed after the inner catch, so the pin is released even when one of the writes
                // throws.
                if (objBufferHandle.IsAllocated) objBufferHandle.Free();
                nCmdResultLength = byteResponseProtocol == null ? 0 : byteResponseProtocol.Length;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns head size plus content size, with each part in the out values; a null head or
        /// null content counts 0, and a byte-array content counts its length instead of a
        /// marshalled size.
        /// </summary>
        public static int GetPrivProtocolStructHeaderLen<TProtocolHead, TProtocolContent>(in TProtocolHead objProtocolHead, in TProtocolContent objProtocolContent, out int nLenHead, out int nLenContent)
        {
            int nByteArrayLen = 0;
            nLenHead = 0;
            nLenContent = 0;
            try
            {
                nLenHead = objProtocolHead == null ? 0 : Marshal.SizeOf<TProtocolHead>(objProtocolHead);
                if (objProtocolContent != null)
                {
                    nLenContent = objProtocolContent is byte[] bProtocolContent ? bProtocolContent.Length : Marshal.SizeOf<TProtocolContent>(objProtocolContent);
                }
                nByteArrayLen = nLenHead + nLenContent;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nByteArrayLen;
        }

        /// <summary>
        /// Writes head and content into a buffer the caller already owns; it must hold at least
        /// nLenHead + nLenContent bytes, bytes past that point keep their values, and a null buffer
        /// returns at once.
        /// </summary>
        public static void TransPrivProtocolToArrayEx<TProtocolHead, TProtocolContent>(in TProtocolHead objProtocolHead, in TProtocolContent objProtocolContent, ref byte[] byteResponseProtocol)
        {
            try
            {
                if (byteResponseProtocol == null) return;
                GetPrivProtocolStructHeaderLen(in objProtocolHead, in objProtocolContent, out int nLenHead, out int nLenContent);

                GCHandle objBufferHandle = GCHandle.Alloc(byteResponseProtocol, GCHandleType.Pinned);
                if (!objBufferHandle.IsAllocated) return;
                try
                {
                    IntPtr pResponse = objBufferHandle.AddrOfPinnedObject();
                    Marshal.StructureToPtr(objProtocolHead, pResponse, false);
                    if (objProtocolContent is byte[] bProtocolContent)
                    {
                        Marshal.Copy(bProtocolContent, 0, pResponse + nLenHead, nLenContent);
                    }
                    else
                    {
                        Marshal.StructureToPtr(objProtocolContent, pResponse + nLenHead, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                if (objBufferHandle.IsAllocated) objBufferHandle.Free();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Pins the received bytes and parses them through TransReqIntPtrToProtocol; a null array
        /// throws on Length, so the result and byteReqDataEx both stay null.
        /// </summary>
        public static object TransReqArrayToProtocol(in byte[] byteReqContents, ref IVYPrivProtocolHead objReqHead, out byte[] byteReqDataEx)
        {
            object objResult = null;
            byteReqDataEx = null;

            try
            {
                IntPtr pDevReqParams = IntPtr.Zero;
                int nLenBytes = byteReqContents.Length;

                GCHandle objBufferHandle = GCHandle.Alloc(byteReqContents, GCHandleType.Pinned);
                if (!objBufferHandle.IsAllocated) return objResult;
                pDevReqParams = objBufferHandle.AddrOfPinnedObject();
                try
                {
                    objResult = TransReqIntPtrToProtocol(nLenBytes, ref pDevReqParams, ref objReqHead, out byteReqDataEx);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }

                if (objBufferHandle.IsAllocated) objBufferHandle.Free();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objResult;
        }

        /// <summary>
        /// The buffer must start with a complete IVYPrivProtocolHead followed by the command's
        /// content structure.
        /// </summary>
        private static object TransReqIntPtrToProtocol(int nArrayLen, ref IntPtr pParams, ref IVYPrivProtocolHead objReqHead, out byte[] byteReqDataEx)
        {
            object objResult = null;
            byteReqDataEx = null;
            try
            {
                // From here on callers receive at least an empty extra-data array unless a
                // sub-translator assigns another one.
                byteReqDataEx = new byte[0];

                objReqHead = (IVYPrivProtocolHead)Marshal.PtrToStructure(pParams, typeof(IVYPrivProtocolHead));
                int nValueLen = Marshal.SizeOf(typeof(IVYPrivProtocolHead));
                // Content begins immediately after the marshalled header, so its offset equals
                // nValueLen, which is also passed on as the content index.
                IntPtr pReqContentPtr = new IntPtr(pParams.ToInt64() + nValueLen);

                // A None command yields null with the head already filled in, so the caller can
                // still inspect it.
                if (objReqHead.nCmd == PrivProtocolCmd.None) return null;
                if (objReqHead.nCmd == PrivProtocolCmd.SDKCallEx)
                {
                    objResult = IVYTranslateSDKProtocol.TransSDKReqIntPtrToProtocol(nArrayLen, nValueLen, ref objReqHead, ref pReqContentPtr, ref byteReqDataEx);
                }
                else if (objReqHead.nCmd == PrivProtocolCmd.PbWndCall)
                {
                    objResult = IVYTranslatePbProtocol.TransPbReqIntPtrToProtocol(nArrayLen, nValueLen, ref objReqHead, ref pReqContentPtr, ref byteReqDataEx);
                }
                else if (objReqHead.nCmd == PrivProtocolCmd.WebAppCall)
                {
                    objResult = IVYTranslateWebProtocol.TransWebReqIntPtrToProtocol(nArrayLen, nValueLen, ref objReqHead, ref pReqContentPtr, ref byteReqDataEx);
                }
                else if (objReqHead.nCmd == PrivProtocolCmd.ReqClientID)
                {
                    // ReqClientID content is a fixed structure and is decoded here without a
                    // sub-translator.
                    objResult = (ReqClientID)Marshal.PtrToStructure(pReqContentPtr, typeof(ReqClientID));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objResult;
        }

        /// <summary>
        /// Same pinning as TransReqArrayToProtocol but for responses; objReqHead is set to a
        /// default head first so it is assigned even when the array is null or the handle is not
        /// allocated.
        /// </summary>
        public static object TransRespArrayToProtocol(in byte[] byteResponses, out IVYPrivProtocolHead objReqHead)
        {
            object objResult = null;
            objReqHead = new IVYPrivProtocolHead();
            try
            {
                IntPtr pDevReqParams = IntPtr.Zero;
                int nLenBytes = byteResponses.Length;

                GCHandle objBufferHandle = GCHandle.Alloc(byteResponses, GCHandleType.Pinned);
                if (!objBufferHandle.IsAllocated) return objResult;
                pDevReqParams = objBufferHandle.AddrOfPinnedObject();
                try
                {
                    objResult = TransRespIntPtrToProtocol(byteResponses.Length, ref pDevReqParams, out objReqHead);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }

                if (objBufferHandle.IsAllocated) objBufferHandle.Free();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objResult;
        }

        private static object TransRespIntPtrToProtocol(int nBufferLen, ref IntPtr pParams, out IVYPrivProtocolHead objReqHead)
        {
            object objResult = null;
            objReqHead = new IVYPrivProtocolHead();

            try
            {
                if (pParams == IntPtr.Zero) return objResult;

                objReqHead = (IVYPrivProtocolHead)Marshal.PtrToStructure(pParams, typeof(IVYPrivProtocolHead));
                IntPtr pReqContentPtr = new IntPtr(pParams.ToInt64() + Marshal.SizeOf(typeof(IVYPrivProtocolHead)));
                if (objReqHead.nCmd == PrivProtocolCmd.ReqClientID)
                {
                    objResult = (RespClientID)Marshal.PtrToStructure(pReqContentPtr, typeof(RespClientID));
                }
                else if (objReqHead.nCmd == PrivProtocolCmd.SDKCallEx)
                {
                    // SDK responses also receive the buffer start, not only the content pointer.
                    objResult = IVYTranslateSDKProtocol.TransSDKRespIntPtrToProtocol(nBufferLen, ref pParams, ref objReqHead, ref pReqContentPtr);
                }
                else if (objReqHead.nCmd == PrivProtocolCmd.WebAppCall)
                {
                    objResult = IVYTranslateWebProtocol.TransWebRespIntPtrToProtocol(nBufferLen, ref pParams, ref objReqHead, ref pReqContentPtr);
                }
                else if (objReqHead.nCmd == PrivProtocolCmd.WebSelfPush)
                {
                    // WebSelfPush messages arrive on the response path but are decoded with the
                    // web request translator, using the header size as the content index.
                    byte[] byteReqDataEx = null;
                    int nValueLen = Marshal.SizeOf(typeof(IVYPrivProtocolHead)) + 0;
                    objResult = IVYTranslateWebProtocol.TransWebReqIntPtrToProtocol(nBufferLen, nValueLen, ref objReqHead, ref pReqContentPtr, ref byteReqDataEx);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objResult;
        }

        /// <summary>
        /// Opens the read end handed down by the parent. Mono closes inherited handles when it
        /// starts a process, so there the same pipe is opened again through the parent's /proc entry.
        /// </summary>
        private static Stream OpenParentPipe(string sServerHandle)
        {
            try
            {
                return new AnonymousPipeClientStream(PipeDirection.In, sServerHandle);
            }
            catch (Exception)
            {
                // Only on Unix is the /proc route tried; elsewhere the exception is rethrown to
                // ReadFromParentProc's handler.
                if (Environment.OSVersion.Platform != PlatformID.Unix) throw;
                string sStat = File.ReadAllText("/proc/self/stat");
                // /proc/self/stat reads "pid (comm) state ppid ...", and the name may hold spaces
                // or ')', so the text after the last ')' and its space is split: index 0 is the
                // state and index 1 the parent's process ID.
                string[] szStat = sStat.Substring(sStat.LastIndexOf(')') + 2).Split(' ');
                // For example "1234 (app) S 1200 ..." yields "/proc/1200/fd/" followed by the
                // handle number, the parent's descriptor opened read-only.
                return new FileStream("/proc/" + szStat[1] + "/fd/" + sServerHandle, FileMode.Open, FileAccess.Read);
            }
        }

        /// <summary>
        /// args[0] carries the encoded pipe handle and args[1], when present, the language text;
        /// with no arguments both outputs keep their defaults.
        /// </summary>
        public static void ReadFromParentProc(ref string[] byteArgs, out string sLanguageTypeFromVMS, out List<string> listSatrtupParamsFromParent)
        {
            listSatrtupParamsFromParent = null;
            sLanguageTypeFromVMS = string.Empty;
            try
            {
                if (byteArgs == null || byteArgs.Length == 0) return;

                // A non-numeric first argument throws here and the outputs keep their defaults.
                long nPublicKey = Convert.ToInt64(byteArgs[0]);
                if (byteArgs.Length > 1)
                {
                    sLanguageTypeFromVMS = byteArgs[1];
                }

                // The number from the command line is turned in place into the handle value that
                // the pipe client opens.
                IVYProtocolDefines.TransformClientToVMSAnonymousPipe(ref nPublicKey);
                string sServerHandle = nPublicKey.ToString();

                using (StreamReader objSR = new StreamReader(OpenParentPipe(sServerHandle)))
                {
                    try
                    {
                        string sIncomingDataLines = string.Empty;
                        // The deadline is checked only between reads; a ReadLine waiting on a
                        // silent parent blocks past it.
                        DateTime objReadDeadline = DateTime.Now.AddSeconds(CynoNia.Defines.ChildProcDefines._nWaitChildReadAnonymousPipeSec);
                        do
                        {
                            if (objReadDeadline.CompareTo(DateTime.Now) <= 0) break;
                            sIncomingDataLines = objSR.ReadLine();
                        }
                        while (!sIncomingDataLines.StartsWith("Params+"));

                        // An empty last line, as when the deadline has passed before the first
                        // read, ends here with the list still null.
                        if (StringHelper.IsEmpty(ref sIncomingDataLines)) return;
                        listSatrtupParamsFromParent = new List<string>();
                        // Each line after the marker, until end of stream or the deadline, becomes
                        // one parameter; the marker line itself is not stored.
                        while ((sIncomingDataLines = objSR.ReadLine()) != null)
                        {
                            if (objReadDeadline.CompareTo(DateTime.Now) <= 0) break;
                            listSatrtupParamsFromParent.Add(sIncomingDataLines);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

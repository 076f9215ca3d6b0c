/*
 * Decodes the content of a PbWndCall request into a typed object, chosen by the extended SDK
 * command in a header the caller has already read.
 */
using CyvaRia.Protocol.Defines;
using CynoNia.Model.Wins;
using System;
using System.Runtime.InteropServices;

namespace CyvaRia.Protocol.Translate
{
    public class IVYTranslatePbProtocol
    {
        public static object TransPbReqIntPtrToProtocol(int nArrayLen, int nReqContentIndex, ref IVYPrivProtocolHead objReqHead, ref IntPtr pReqContentPtr, ref byte[] byteReqDataEx)
        {
            object objResult = null;
            try
            {
                switch (objReqHead.nSdkCmdEx)
                {
                    // OpenPb sets nothing, so it returns null just as an unknown command does.
                    case PrivProtocolSdkCmdEx.OpenPb:
                        break;
                    case PrivProtocolSdkCmdEx.ResetPb:
                        // pReqContentPtr must already point just past the header.
                        objResult = (IVYPbCommandReqOnly)Marshal.PtrToStructure(pReqContentPtr, typeof(IVYPbCommandReqOnly));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objResult;
        }

    }
}

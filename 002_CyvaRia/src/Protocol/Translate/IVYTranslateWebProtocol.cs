/*
 * Decodes web-interaction messages from a raw buffer into typed request and response objects,
 * chosen by the head's nSdkCmdEx. Requests map to one of three structures, and responses always
 * map to IVYWebCommonResp.
 */
using CyvaRia.Protocol.Defines;
using System;
using System.Runtime.InteropServices;

namespace CyvaRia.Protocol.Translate
{
    internal class IVYTranslateWebProtocol
    {
        public static object TransWebReqIntPtrToProtocol(int nArrayLen, int nReqContentIndex, ref IVYPrivProtocolHead objReqHead, ref IntPtr pReqContentPtr, ref byte[] byteReqDataEx)
        {
            object webReqObject = null;

            try
            {
                // CommonCallGotoUrl and PushFromChild have their own layouts; every other command
                // falls to IVYWebCommonCmdReq, so the result is null only when marshaling throws.
                switch (objReqHead.nSdkCmdEx)
                {
                    // Web交互命令
                    case PrivProtocolSdkCmdEx.CommonCallGotoUrl:
                        webReqObject = (IVYWebCommonReq)Marshal.PtrToStructure(pReqContentPtr, typeof(IVYWebCommonReq));
                        break;
                    case PrivProtocolSdkCmdEx.PushFromChild:
                        webReqObject = (IVYWebClientPushMsgReq)Marshal.PtrToStructure(pReqContentPtr, typeof(IVYWebClientPushMsgReq));
                        break;
                    default:
                        webReqObject = (IVYWebCommonCmdReq)Marshal.PtrToStructure(pReqContentPtr, typeof(IVYWebCommonCmdReq));
                        break;

                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return webReqObject;
        }

        public static object TransWebRespIntPtrToProtocol(int nBufferLen, ref IntPtr pParams, ref IVYPrivProtocolHead objReqHead, ref IntPtr pReqContentPtr)
        {
            object webRespObject = null;

            try
            {
                // The switch has only a default case, so every command decodes as
                // IVYWebCommonResp.
                switch (objReqHead.nSdkCmdEx)
                {
                    default:
                        webRespObject = (IVYWebCommonResp)Marshal.PtrToStructure(pReqContentPtr, typeof(IVYWebCommonResp));
                        break;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return webRespObject;
        }
    }
}

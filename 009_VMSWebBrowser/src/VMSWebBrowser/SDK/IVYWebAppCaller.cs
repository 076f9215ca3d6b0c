/*
 * Handles WebAppCall sub-commands in the browser process. IniteSdk sets the log filters, and
 * ExcuteCmd builds the reply bytes and, for a goto-URL request, asks MainWindow to open the page.
 * Any other sub-command, and any exception during handling, produces a JSON error payload with ret
 * 1, wrapped in the same request head.
 */
using System;
using System.Text;
using System.Windows.Interop;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using VMSWebBrowser.Model;

namespace VMSWebBrowser.SDK
{
    // VMS子进程调用相关
    internal class IVYWebAppCaller
    {
        public static void IniteSdk(LogWriteFilter nLocalCfgDebugLogFilter)
        {
            try
            {
                // 父进程日志过滤消息=子进程日志过滤消息 + 15000
                LogWriteFilter nLocalParentDebugLogFilter = (LogWriteFilter)((int)nLocalCfgDebugLogFilter + (int)LogWriteFilter.OffSet);
                // The first argument is true only when the configured filter plus 15000 lands
                // exactly on the common debug filter.
                LogHelper.SetDebugFliterFromLocalCfg(nLocalParentDebugLogFilter == LogWriteFilter._nCommonDebugLog, nLocalCfgDebugLogFilter);
            }
            catch (Exception ex)                
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }            
        }

        public static bool ExcuteCmd(ref IVYPrivProtocolHead objReqHead, ref object objParams, ref byte[] byteReqDataEx, out byte[] byteCmdResult, out int nCmdResultLength)
        {
            byte[] byteReqEx = null;
            byteCmdResult = null;
            nCmdResultLength = 0;
            bool bIsOK = false;

            try
            {
                bool bIsForceResult = true;
                switch (objReqHead.nSdkCmdEx)
                {
                    case PrivProtocolSdkCmdEx.CommonCallGotoUrl:
                        {
                            // If objParams is not an IVYWebCommonReq, the cast throws and the
                            // error payload below becomes the reply.
                            IVYWebCommonReq objWebReq = (IVYWebCommonReq)objParams;
                            IVYWebCommonResp objWebResp = new IVYWebCommonResp { nResult = 0 };
                            // The success reply with result 0 is built before navigating. If
                            // GotoUrl throws, bIsOK stays false and the block below replaces this
                            // reply with the error payload.
                            IVYTranslateProtocol.TransPrivProtocolToArray(ref objReqHead, ref objWebResp, ref byteReqEx, out byteCmdResult, out nCmdResultLength);
                            MainWindow.GotoUrl(objWebReq.nWidth, objWebReq.nHeight, objWebReq.szWebTitle, objWebReq);
                        }
                        break;
                    default:
                        // Unhandled sub-commands are not treated as success, so they also receive
                        // the error payload.
                        bIsForceResult = false;                        
                        break;
                }

                if (bIsForceResult)
                {
                    bIsOK = true;
                }                    
            }
            catch (Exception)
            {
            }

            try
            {
                if (!bIsOK)
                {
                    string szWebAppResult = "{\"ret\":1, \"client-err\":\"ExcuteCmd exception\"}";
                    // Encoded with the system default code page, then wrapped with the request
                    // head like any other reply.
                    byte[] objByteDatas = Encoding.Default.GetBytes(szWebAppResult);
                    IVYTranslateProtocol.TransPrivProtocolToArray(ref objReqHead, ref objByteDatas, ref byteReqEx, out byteCmdResult, out nCmdResultLength);
                }
            }
            catch (Exception)
            {
            }

            return bIsOK;
        }
    }
}

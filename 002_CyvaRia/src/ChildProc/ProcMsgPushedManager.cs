/*
 * Turns messages pushed back by a child process into a UI step: only a WebSelfPush command with
 * extended command PushFromChild and report type 7 calls the static callback with
 * RefreshVMSCloudOrders.
 */
using System;





using CyvaRia.Protocol.Defines;

using CynoNia.Model.Wins;

namespace CyvaRia.ChildProc
{
    public class ProcMsgPushedManager
    {
        public delegate void HandleAnalysisChildPushedMsg(IVYWebGotoStep nWebGotoStep);
        /// <summary>
        /// Stays null until assigned, and until then matching messages are dropped.
        /// </summary>
        public static ProcMsgPushedManager.HandleAnalysisChildPushedMsg HandleAnalysisChildPushedMsgFun = null;
        public static void AnalysisMsgFromChildPushed(ref IVYPrivProtocolHead objRespHead, ref object objData)
        {
            try
            {

                //判定cmd
                if (objRespHead.nCmd != PrivProtocolCmd.WebSelfPush)
                {
                    return;
                }

                if (objRespHead.nSdkCmdEx == PrivProtocolSdkCmdEx.PushFromChild)
                {
                    // The payload is cast directly, so an object of another type throws and the
                    // catch passes it to ExceptionHelper.
                    if(((IVYWebClientPushMsgReq)objData).nReportType == 7)
                    {
                        HandleAnalysisChildPushedMsgFun?.Invoke(IVYWebGotoStep.RefreshVMSCloudOrders);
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

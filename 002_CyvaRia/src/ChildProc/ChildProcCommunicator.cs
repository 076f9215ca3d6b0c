/*
 * Keeps six named-pipe communicators to child processes alive and routes protocol commands to
 * them. The constructor derives a connection sequence value and six pipe names from one startup
 * time. It then starts a background task that checks every communicator each five seconds and
 * rebuilds any whose pipe server is not OK. SendPrivProtocolMsg picks a communicator by the
 * command's enum range, sends through it and blocks until the matching response arrives.
 * Communicators are built on that task, not in the constructor, so a send made before the first
 * rebuild pass fails because the chosen communicator is still null; HasCreateCommunicatorOnce
 * reports whether that pass has run.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.ChildProc
{
    public class ChildProcCommunicator
    {
        /// <summary>
        /// Set only after HandleEnsureProcCommunicator has made all six rebuild calls once; nothing
        /// resets it to false.
        /// </summary>
        private bool _bHasCreateCommunicatorOnce;

        // client and server will build communicator to identify by sequence nubmer
        private readonly ulong _nConnBuildRuleTimeToSeq;

        private readonly DateTime _objPipeStartupTime;

        /// <summary>
        /// The pipe names are static, so every instance shares them and the most recent
        /// constructor's names replace any earlier ones.
        /// </summary>
        private static string _sCmdPipeFullName = string.Empty;
        private static string _sLivePipeFullName = string.Empty;
        private static string _sPlaybackPipeFullName = string.Empty;
        private static string _sPbWndPipeFullName = String.Empty;
        private static string _sWebAppWndPipeFullName = String.Empty;
        private static string _sDataAgentPipeFullName = String.Empty;

        /// <summary>
        /// Holder for the background keep-alive task; together with the deadline below it stops
        /// EnsureProcCommunicator from starting a new task more than once per ten seconds.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objEnsureProcCommunicatorSync = null;
        private DateTime _objCommunicatiorKeepAliveCheckTime = DateTime.MinValue;

        private ProcCommunicator _objCmdCommunicator;
        private ProcCommunicator _objLiveCommunicator;
        private ProcCommunicator _objPlaybackCommunicator;
        private ProcCommunicator _objPbCmdCommunicator;
        private ProcCommunicator _objWebCmdCommunicator;
        private ProcCommunicator _objDataAgentCommunicator;

        /// <summary>
        /// Reflects only the most recently created communicator: it is cleared when a failing one
        /// is disposed and then set by the new one's constructor through its out parameter.
        /// </summary>
        public bool _bIsManagerLoadedOK = false;

        public ChildProcCommunicator(ref DateTime objPipeStartupTime)
        {
            try
            {
                this._objPipeStartupTime = objPipeStartupTime;
                // Ticks modulo 100 lies in 0..99, so with integer division the sequence is 1..166;
                // for example a remainder of 7 gives 35/3 = 11, plus 1 = 12, and a remainder of 99
                // gives 166.
                ulong nStartupTicksMod100 = (ulong) ((objPipeStartupTime.Ticks) % 100L);
                this._nConnBuildRuleTimeToSeq = ((nStartupTicksMod100 * 5)/3) + 1;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, new object[] { "ProcC, build time:", _nConnBuildRuleTimeToSeq == 0 ? "empty" : "value" });

                // pipe name
                string sStartupTimeToStr = objPipeStartupTime.ToString("yyyyMMdd_HHmmss");
                // Each name is a fixed prefix plus the startup time to the second, so all six
                // names share one suffix and change together with the startup time.
                _sCmdPipeFullName = "CMDPE" + sStartupTimeToStr;
                _sLivePipeFullName = "LIVEPE" + sStartupTimeToStr;
                _sPlaybackPipeFullName = "PBPE" + sStartupTimeToStr;
                _sPbWndPipeFullName = "PBWPE" + sStartupTimeToStr;
                _sWebAppWndPipeFullName = "WEBWPE" + sStartupTimeToStr;
                _sDataAgentPipeFullName = "DATAAGENTPE" + sStartupTimeToStr;

                // Only starts the background keep-alive task; the communicators themselves are
                // created later on that task.
                this.EnsureProcCommunicator();
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed, leaving the object with whatever fields were
                // set before the throw.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public bool HasCreateCommunicatorOnce()
        {
            return _bHasCreateCommunicatorOnce;
        }

        /// <summary>
        /// Returns the six names in the same order HandleEnsureProcCommunicator builds the pipes
        /// (command, live, playback, playback window, web window, data agent); a receiver that
        /// reads them by position depends on this order.
        /// </summary>
        public List<string> GetPassChildPipeNames()
        {
            List<string> lstPipeNames = new List<string>();
            try
            {
                lstPipeNames.Add(_sCmdPipeFullName);
                lstPipeNames.Add(_sLivePipeFullName);
                lstPipeNames.Add(_sPlaybackPipeFullName);
                lstPipeNames.Add(_sPbWndPipeFullName);
                lstPipeNames.Add(_sWebAppWndPipeFullName);
                lstPipeNames.Add(_sDataAgentPipeFullName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return lstPipeNames;
        }

        /// <summary>
        /// Returns false without sending when the device has no child process index, when the
        /// command falls outside every range, or when the chosen communicator is not built yet;
        /// objRespContent stays null in all those cases.
        /// </summary>
        public bool SendPrivProtocolMsg(PrivProtocolSdkCmdEx nCmdType, SDKDefinedDevType nDevType, int nDevToProcSequence, String sChildProcId,
            String sDevOperateKey, ulong nCmdSequence, ref byte[] byteIVYPrivReqDatas, int nTimeOutMillSecs, out Object objRespContent)
        {
            objRespContent = null;
            bool bIsSendOK = false;
            try
            {
                // not found dev to procId binary map
                if (nDevToProcSequence == ChildProcessManager._nErrorProcIndex)
                {
                    return bIsSendOK;
                }

                // Restarts the keep-alive task only if none exists or its ten-second deadline has
                // passed; it never builds communicators synchronously.
                this.EnsureProcCommunicator();
                ProcCommunicator objCommunicator = null;
                // Range bounds are exclusive: the Begin and End markers themselves match no range
                // and leave objCommunicator null.
                if (nCmdType > PrivProtocolSdkCmdEx.LiveRelated_Begin && nCmdType < PrivProtocolSdkCmdEx.LiveRelated_End)
                {
                    objCommunicator = _objLiveCommunicator;
                }
                else if (nCmdType > PrivProtocolSdkCmdEx.PlaybackRelated_Begin && nCmdType < PrivProtocolSdkCmdEx.PlaybackRelated_End)
                {
                    objCommunicator = _objPlaybackCommunicator;
                }
                else if (nCmdType > PrivProtocolSdkCmdEx.CmdRelated_Begin && nCmdType < PrivProtocolSdkCmdEx.CmdRelated_End)
                {
                    objCommunicator = _objCmdCommunicator;
                }
                else if (nCmdType > PrivProtocolSdkCmdEx.PlaybackWnd_Begin && nCmdType < PrivProtocolSdkCmdEx.PlaybackWnd_End)
                {
                    objCommunicator = _objPbCmdCommunicator;
                }
                else if (nCmdType > PrivProtocolSdkCmdEx.WebAppWnd_Begin && nCmdType < PrivProtocolSdkCmdEx.WebAppWnd_End)
                {
                    objCommunicator = _objWebCmdCommunicator;
                }
                else if (nCmdType > PrivProtocolSdkCmdEx.DataAgent_Begin && nCmdType < PrivProtocolSdkCmdEx.DataAgent_End)
                {
                    objCommunicator = _objDataAgentCommunicator;
                }

                bIsSendOK = this.SendProcMessage(nCmdType, nDevType, nDevToProcSequence, sChildProcId, sDevOperateKey, nCmdSequence,
                        ref byteIVYPrivReqDatas, ref objCommunicator, nTimeOutMillSecs, out objRespContent);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsSendOK;
        }

        /// <summary>
        /// Send and wait use the same command sequence so the response can be matched to this
        /// request; objRespContent is set only by the wait step.
        /// </summary>
        private bool SendProcMessage(PrivProtocolSdkCmdEx nCmdType, SDKDefinedDevType nDevType, int nChildProcSequence, string sChildProcId,
            string sDevOperateKey, ulong nCmdSequence, ref byte[] byteIVYPrivReqDatas, ref ProcCommunicator objProcCommunicator, int nTimeOutMillSecs, out object objRespContent)
        {
            objRespContent = null;
            bool bIsSendOK = false;

            try
            {
                if (objProcCommunicator == null)
                {
                    return bIsSendOK;
                }

                bIsSendOK = objProcCommunicator.SendProtocolMessage(nCmdType, nDevType, nChildProcSequence, sChildProcId,
                        sDevOperateKey, nCmdSequence, ref byteIVYPrivReqDatas);
                if (!bIsSendOK)
                {
                    return bIsSendOK;
                }

                // wait the response
                bIsSendOK = objProcCommunicator.WaitProtocolResponse(nCmdType, nDevType, nChildProcSequence,
                    sDevOperateKey, nCmdSequence, nTimeOutMillSecs, out objRespContent);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsSendOK;
        }

        /// <summary>
        /// A communicator whose pipe server is OK is kept; otherwise it is disposed and replaced.
        /// If the new constructor throws, the field stays null and the next five-second pass
        /// retries.
        /// </summary>
        private void EnsureProcCommunicator(PipeType nPipeType, string sPipeFullName, ref ProcCommunicator objProcCommunicator)
        {
            try
            {
                if (objProcCommunicator != null && objProcCommunicator.CheckIsPipeServerOK())
                {
                    return;
                }

                if (objProcCommunicator != null)
                {
                    _bIsManagerLoadedOK = false;
                    objProcCommunicator.Dispose();
                    objProcCommunicator = null;
                }

                objProcCommunicator = new ProcCommunicator(this._nConnBuildRuleTimeToSeq, nPipeType, sPipeFullName, out _bIsManagerLoadedOK);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns at once while a task holder exists and the deadline is still in the future;
        /// otherwise it moves the deadline ten seconds ahead and passes EnsureProcCommunicatorSync
        /// to ThreadQueueCommonLazyInstance.StartTask.
        /// </summary>
        private void EnsureProcCommunicator()
        {
            try
            {
                if (GlobalDefines._bIsMainProcessQuitFlag)
                {
                    return;
                }

                // already exists a thread
                if (_objEnsureProcCommunicatorSync != null && _objCommunicatiorKeepAliveCheckTime.CompareTo(DateTime.Now) > 0)
                {
                    return;
                }

                _objCommunicatiorKeepAliveCheckTime = DateTime.Now.AddSeconds(10);

                ThreadQueueCommonLazyInstance.StartTask(8, EnsureProcCommunicatorSync, ref _objEnsureProcCommunicatorSync);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs until the main process quit flag is set, waking every second and doing a rebuild
        /// pass at most every five seconds; the out flag is always false.
        /// </summary>
        private void EnsureProcCommunicatorSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                DateTime objCircleLogCheckTime = DateTime.Now;
                while (!GlobalDefines._bIsMainProcessQuitFlag)
                {
                    try
                    {
                        // check time is not passed
                        if(objCircleLogCheckTime.CompareTo(DateTime.Now) > 0)
                        {
                            // continue still runs the finally block, so this path also sleeps one
                            // second instead of spinning.
                            continue;
                        }
                        objCircleLogCheckTime = DateTime.Now.AddSeconds(5);
                        HandleEnsureProcCommunicator();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    finally {
                        Thread.Sleep(1000); // 1 seconds
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Each call catches its own exceptions, so one failed pipe does not stop the rest, and the
        /// flag below becomes true even if some communicators are still null.
        /// </summary>
        private void HandleEnsureProcCommunicator()
        {
            try
            {
                EnsureProcCommunicator(PipeType.CmdPipe, _sCmdPipeFullName, ref _objCmdCommunicator);
                EnsureProcCommunicator(PipeType.LivePipe, _sLivePipeFullName, ref _objLiveCommunicator);
                EnsureProcCommunicator(PipeType.PlaybackPipe, _sPlaybackPipeFullName, ref _objPlaybackCommunicator);
                EnsureProcCommunicator(PipeType.LocalPbPipe, _sPbWndPipeFullName, ref _objPbCmdCommunicator);
                EnsureProcCommunicator(PipeType.WebPipe, _sWebAppWndPipeFullName, ref _objWebCmdCommunicator);
                EnsureProcCommunicator(PipeType.DataAgentPipe, _sDataAgentPipeFullName, ref _objDataAgentCommunicator);

                _bHasCreateCommunicatorOnce = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

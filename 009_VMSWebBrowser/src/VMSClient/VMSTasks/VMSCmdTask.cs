/*
 * Runs one client end of a named pipe to the parent process and hands each command that arrives on
 * it to a pool of RennoRexTask workers. The constructor builds the pool first, then starts the
 * pipe client. Each received message records its connection as the reply target, is decoded into a
 * protocol head, and goes to the first worker whose recent device key matches; if none matches, a
 * new worker is added. When the pipe disconnects, a static close flag shared by all instances is
 * set and a one-slot semaphore is released. That release wakes the caller polling GetIsExitedTask.
 */
using CyvaRia.Protocol;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CynoNia.Model;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using NamedPipeWrapper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace VMSClient.VMSTasks
{
    /// <summary>
    /// Wraps one named pipe to the parent. It owns a pool of RennoRexTask workers keyed 0..Count-1
    /// and a semaphore that signals when this pipe wants the process to quit.
    /// </summary>
    class VMSCmdTask
    {
        /// <summary>
        /// The caller's ChildProcessParams is copied into an object this instance owns, and the
        /// same copy is passed to every worker. Failures are not thrown to the caller: exceptions
        /// are caught, and an empty or unstartable pipe leaves _bIsErrorParamsFromVMS true.
        /// </summary>
        public VMSCmdTask(         PrivChildProcType       nProcType,
                                        LogWriteFilter          nLogWriteFilter,
                                        string                  sClientID,
                                        int                     nClientSequence,
                                        string                  sClientTime,
                                        string                  sNamedPipe, 
                                   ref  ChildProcessParams      objChildProcessParams)
        {
            // Defaults are set before the try block, so every field has a value even if a later
            // step throws.
            _sPipeFullName                   = string.Empty;
            _objChildProcessParams           = new ChildProcessParams();
            _sVMSClientStartupID             = string.Empty;
            _sVMSClientStartupTime           = string.Empty;
            _sVMSClientStartupProcID         = string.Empty;
            _sVMSClientStartupProcName       = string.Empty;
            _sVMSClientStartupProcBitVersion = string.Empty;
            // Starts true and is cleared only after the pipe client has started. Any early return
            // or exception therefore leaves the instance marked as failed.
            _bIsErrorParamsFromVMS           = true;
            // The initial count is zero and the maximum is one. GetIsExitedTask waits on it, and
            // SetQuitFlag releases it.
            _objExitedSignal                 = new Semaphore(0, 1);

            try
            {
                _nLocalCfgDebugLogFilter = nLogWriteFilter;

                _nProcType               = nProcType;

                _nVMSClientSequence      = nClientSequence;
                _sVMSClientStartupID     = sClientID;
                _sVMSClientStartupTime   = sClientTime;
                _sPipeFullName           = sNamedPipe;

                // Copies the values instead of keeping the caller's reference. Later changes the
                // caller makes to its object do not reach these workers.
                _objChildProcessParams?.CopyFrom(ref objChildProcessParams);

                // The worker pool is built before the pipe starts. That way _dicTasksForParentJob
                // is not null when the first message is dispatched.
                InitTasks();

                if(!ConnectToNamedPipe())
                {
                    return;
                }

                _bIsErrorParamsFromVMS   = false;
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        private void InitTasks()
        {
            try
            {
                LogHelper.WriteLog("InitTasks");

                // ReDispatch
                if (_dicTasksForParentJob != null)
                {
                    // If the pool already exists, nothing is added, so calling this a second time
                    // does not create duplicate workers.
                    return;
                }

                // The pool starts with six workers under keys 0 through 5. DispatchRecvedDatas
                // adds more only when none of them accepts a command.
                int nMinThreadsStart    = 6;

                // Assign Tasks
                if (nMinThreadsStart <= 0) { nMinThreadsStart = 1; }

                for (int i = 0; i < nMinThreadsStart; i++)
                {
                    GenerateNewTask(i);
                }

                LogHelper.WriteLog("InitTasks:" + nMinThreadsStart.ToString());
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Returns true only when a pipe name was given, the client exists, and Start returned
        /// without throwing. It does not report whether a server actually accepted the connection.
        /// </summary>
        private bool ConnectToNamedPipe()
        {
            bool bRes = false;

            try
            {
                if(StringHelper.IsEmpty(ref _sPipeFullName))
                {
                    return bRes;
                }

                if(_objPipeClient == null)
                {
                    // The "." server name refers to the local machine, so the pipe is looked up by
                    // _sPipeFullName on this computer only.
                    _objPipeClient = new NamedPipeClient<byte[]>(_sPipeFullName, ".");
                }
                if(_objPipeClient == null)
                {
                    return bRes;
                }

                // Both handlers are attached before Start, so they are in place when the client
                // begins receiving messages or disconnect notices.
                _objPipeClient.ServerMsgFun += OnRecvCmdMessage;
                
                _objPipeClient.DisConnectFun+= OnCmdDisconnected;

                _objPipeClient.Start();

                bRes = true;
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return bRes;
        }

        /// <summary>
        /// Remembers the connection that delivered the latest message. DispatchToTask and
        /// NotifyParentMsg use it as the channel back to the parent. Passing the same connection
        /// again changes nothing.
        /// </summary>
        private void EnsureVMSCmdConnection(in NamedPipeConnection<byte[], byte[]> connection)
        {
            try
            {
                if(_objVMSCmdConnection == connection)
                {
                    return;
                }

                _objVMSCmdConnection = connection;
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Clears the stored connection, so NotifyParentMsg stops sending. It then sets the quit
        /// flag, which ends the wait in GetIsExitedTask.
        /// </summary>
        private void OnCmdDisconnected(in NamedPipeConnection<byte[], byte[]> connection) 
        {
            try
            {
               _objVMSCmdConnection = null;

                SetQuitFlag();
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Decodes one raw command, then scans the pool by key starting at 0 until a worker takes
        /// it. If every key is tried without a match, a new worker is created at the end of the
        /// pool and the scan starts over from 0.
        /// </summary>
        private void DispatchRecvedDatas(in byte[] byteRecvedCmd)
        {
            byte[] bytesReqDataEx                   = null;

            try
            {
                // Handle Recved Data
                IVYPrivProtocolHead objReqHead      = new IVYPrivProtocolHead();
                // Splits the byte array into the protocol head, an inner head object, and any
                // extra payload bytes. All three are forwarded unchanged to the chosen worker.
                object objReqInnerHead              = IVYTranslateProtocol.TransReqArrayToProtocol(in byteRecvedCmd, ref objReqHead, out bytesReqDataEx);

                bool bIsFindTask                    = false;
                int nCurrentDispatchIndex           = 0;
                string sLastOpKey                   = string.Empty;
                // Builds a per-device key from the head's device type and operate key. Matching on
                // this key sends commands for the same device to the worker that handled that
                // device recently.
                string sCurrentOpKey                = IVYTranslateProtocol.GetDevUniqueKeyFromOperateKey(objReqHead.nDevType, objReqHead.szOperateKey);
                // Exceptions inside one pass are caught without leaving the loop, so the scan goes
                // on with the current index.
                while (true)
                {
                    try
                    {
                        // Find Task Holder By Operate Key
                        if (_dicTasksForParentJob.ContainsKey(nCurrentDispatchIndex))
                        {
                            sLastOpKey = _dicTasksForParentJob[nCurrentDispatchIndex].GetLastMinuteOperateDev();
                            // A worker qualifies when either key is null or empty, or when both
                            // keys are equal. For example, if worker 0 last handled device "A" and
                            // the command is for "B", worker 0 is skipped. A worker with no recent
                            // device takes any command.
                            if ((sCurrentOpKey == null || sCurrentOpKey.Length <= 0)
                                || (sLastOpKey == null || sLastOpKey.Length <= 0)
                                || (sLastOpKey.Equals(sCurrentOpKey)))
                            {
                                DispatchToTask(nCurrentDispatchIndex, ref objReqHead, ref objReqInnerHead, ref bytesReqDataEx, out bIsFindTask);
                            }
                        }

                        if (bIsFindTask)
                        {
                            break;
                        }

                        // Go To First
                        if (++nCurrentDispatchIndex >= _dicTasksForParentJob.Count)
                        {
                            // The index has reached Count, for example 6 with keys 0 through 5, so
                            // no existing worker qualified. A new worker is added at key 6 and the
                            // command goes to it directly, without the key test.
                            GenerateNewTask(nCurrentDispatchIndex);

                            // Waits half a second before the first dispatch to the new worker.
                            Thread.Sleep(500);

                            DispatchToTask(nCurrentDispatchIndex, ref objReqHead, ref objReqInnerHead, ref bytesReqDataEx, out bIsFindTask);

                            // Restarts the scan from key 0 for the next pass of the loop.
                            nCurrentDispatchIndex = 0;
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, ref e);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Reports bIsFindTask as true as soon as the key exists, even if the hand-off afterwards
        /// throws. A missing key reports false and dispatches nothing.
        /// </summary>
        private void DispatchToTask(int                              nCurrentDispatchIndex,
                                    ref IVYPrivProtocolHead          objReqHead,
                                    ref object                       objReqInnerHead,
                                    ref byte[]                       byteReqDataEx,
                                        out bool                     bIsFindTask)
        {
           bIsFindTask = false;

            try
            {
                if (!_dicTasksForParentJob.ContainsKey(nCurrentDispatchIndex))
                {
                    return;
                }

                bIsFindTask = true;

                // The worker receives the stored parent connection by reference, together with the
                // decoded parts. Its own out result is discarded.
                _dicTasksForParentJob[nCurrentDispatchIndex].DispatchData(ref _objVMSCmdConnection, ref objReqHead, ref objReqInnerHead, ref byteReqDataEx, out _);

                // Wakes the worker after its data is queued, so it processes the command it was
                // just given.
                _dicTasksForParentJob[nCurrentDispatchIndex].WakeupCmdTask();
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Creates the dictionary on first use. Each new worker gets the same startup values and
        /// the shared parameter copy.
        /// </summary>
        private void GenerateNewTask(int nCurrentDispatchIndex)
        {
            try
            {
                if (_dicTasksForParentJob == null)
                {
                    _dicTasksForParentJob = new ConcurrentDictionary<int, RennoRexTask>();
                }
                if (_dicTasksForParentJob == null)
                {
                    return;
                }

                RennoRexTask objSdkTask = new RennoRexTask(_nProcType, _nLocalCfgDebugLogFilter, _sVMSClientStartupID, _nVMSClientSequence, _sVMSClientStartupTime, _sPipeFullName, ref _objChildProcessParams);

                // A requested key below Count is moved to Count. For example, with six workers a
                // request for key 3 is stored at key 6, so existing entries are not replaced. A
                // key already at or above Count is used as given.
                if (nCurrentDispatchIndex < _dicTasksForParentJob.Count)
                {
                    nCurrentDispatchIndex     = _dicTasksForParentJob.Count;
                }

                _dicTasksForParentJob.TryAdd(nCurrentDispatchIndex, objSdkTask);
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Pipe message handler. It records the sending connection before dispatching, so any reply
        /// from a worker goes back through that connection.
        /// </summary>
        private void OnRecvCmdMessage(in NamedPipeConnection<byte[], byte[]> connection, in byte[] message)
        {
            try
            {
                EnsureVMSCmdConnection(in connection);

                DispatchRecvedDatas(in message);

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Sends an unsolicited message to the parent through a dedicated worker that is separate
        /// from the dispatch pool.
        /// </summary>
        public void NotifyParentMsg(ref byte[] byteMsgToNotifyParent)
        {
            try
            {
                if(StringHelper.IsEmpty(ref byteMsgToNotifyParent))
                {
                    return;
                }

                // Until a message has arrived, or after a disconnect, no connection is stored and
                // the message is dropped.
                if(_objVMSCmdConnection == null)
                {
                    return;
                }

                // The notify worker is created on the first message and then reused for every
                // later notification.
                if(_objTaskForNotifyMsgToParent == null)
                {
                    _objTaskForNotifyMsgToParent = new RennoRexTask(_nProcType, _nLocalCfgDebugLogFilter, _sVMSClientStartupID, _nVMSClientSequence, _sVMSClientStartupTime, _sPipeFullName, ref _objChildProcessParams);
                }

                _objTaskForNotifyMsgToParent?.NotifyParentMsg(ref _objVMSCmdConnection, ref byteMsgToNotifyParent);
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Blocks for up to 10 seconds waiting for the quit signal, then reports whether to exit.
        /// The wait's result is ignored: the decision rests only on the failure flag and the shared
        /// close flag.
        /// </summary>
        public bool GetIsExitedTask()
        {
            try
            {
                // When signalled, the wait takes the semaphore's single count. Each release
                // therefore wakes one wait at most.
                _objExitedSignal.WaitOne(10000);

                if (_bIsErrorParamsFromVMS)
                {
                    return true;
                }

                // The flag is static and shared, so a disconnect on any pipe makes every instance
                // report exit.
                if(VMSCmdTasks._bIsCloseVMSClient)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return false;
        }

        /// <summary>
        /// Marks the whole client as closing and wakes one waiter in GetIsExitedTask.
        /// </summary>
        private void SetQuitFlag()
        {
            try
            {
                VMSCmdTasks._bIsCloseVMSClient  = true;

                // Takes the count if it is already one, so the Release that follows never goes
                // past the maximum of one. Releasing past the maximum throws
                // SemaphoreFullException.
                _objExitedSignal.WaitOne(1);
                _objExitedSignal.Release();

                
                LogHelper.WriteLog("Client Set Quit");
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Its only effect is for an instance whose setup failed: the quit flag is raised so the
        /// caller's next GetIsExitedTask returns true without waiting.
        /// </summary>
        public void RunTask()
        {
            try
            {
                if (_bIsErrorParamsFromVMS)
                {
                    SetQuitFlag();
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        } 

        // Param From Client
        private          string                          _sPipeFullName;
        private          NamedPipeClient<byte[]>         _objPipeClient;

        private          ChildProcessParams              _objChildProcessParams;
        private readonly string                          _sVMSClientStartupID;
        private readonly string                          _sVMSClientStartupTime;
        private readonly string                          _sVMSClientStartupProcID;
        private readonly string                          _sVMSClientStartupProcName;
        private readonly string                          _sVMSClientStartupProcBitVersion;

        private readonly bool                            _bIsErrorParamsFromVMS;

        // For VMSClientTask
        private          NamedPipeConnection<byte[], byte[]> _objVMSCmdConnection;
        private readonly PrivChildProcType               _nProcType;
        private readonly int                             _nVMSClientSequence;
        private readonly LogWriteFilter                  _nLocalCfgDebugLogFilter;

        /// <summary>
        /// Pool of dispatch workers keyed from 0 upward. GenerateNewTask adds entries; nothing in
        /// this class removes them.
        /// </summary>
        private ConcurrentDictionary<int, RennoRexTask>    _dicTasksForParentJob;
        /// <summary>
        /// Worker used only by NotifyParentMsg, created the first time a notification is sent.
        /// </summary>
        private RennoRexTask                               _objTaskForNotifyMsgToParent;

        /// <summary>
        /// One-slot signal from SetQuitFlag to GetIsExitedTask.
        /// </summary>
        private readonly Semaphore                       _objExitedSignal;
    }
}

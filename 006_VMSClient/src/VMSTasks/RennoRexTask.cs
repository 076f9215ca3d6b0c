/*
 * Serves one named-pipe connection with a producer–consumer loop. DispatchData records the
 * connection, queues each request and releases the semaphore once per item. A BackgroundWorker
 * running HandleVMSCmdsLogic waits on that semaphore, dequeues requests in FIFO order and answers
 * each through HandleVMSCmdReqs, which pushes the reply on the most recently recorded connection.
 * StartTaskThread and WakeupCmdTask restart the worker after its loop ends, using
 * _bIsOccouredExitWorker to tell whether it has ended. The time and device key of the last
 * dispatch let GetLastMinuteOperateDev report recent activity, and NotifyParentMsg pushes messages
 * outside the queue.
 */
using System;
using System.Collections.Generic;
using NamedPipeWrapper;

using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;

using CyvaRia.Protocol.Translate;
using CyvaRia.Protocol.Defines;
using VMSClient.SDK;
using System.ComponentModel;
using System.Runtime.Remoting.Lifetime;
using System.Collections.Concurrent;
using System.Threading;

namespace VMSClient.VMSTasks {
  class RennoRexTask {
    /// <summary>
    /// Stores the launch identity used in ReqClientID replies, copies the caller's child-process
    /// parameters into the owned instance, creates the semaphore, queue and device map, then starts
    /// the worker; an exception at any step is logged and the steps after it are skipped.
    /// </summary>
    public RennoRexTask(PrivChildProcType nProcType,
                      LogWriteFilter nLocalCfgDebugLogFilter,
                      string sClientID,
                      Int32 nClientSequence, 
                      string sClientTime, 
                      string sNamedPipe,
                      ref ChildProcessParams objChildProcessParams) {
      try {
        _nLocalCfgDebugLogFilter = nLocalCfgDebugLogFilter;
        _nProcType = nProcType;

        _sVMSClientStartupID = sClientID;
        _nVMSClientSequence = nClientSequence;
        _sVMSClientStartupTime = sClientTime;
        _sPipeFullName = sNamedPipe;
       
        if (_objChildProcessParams != null) {
          // The factory is kept as the enum's ToString text, which ReqClientID later returns as
          // szDevManufactory.
          _sVMSClientStartupDevFactory = objChildProcessParams.nSdkDevFactory.ToString();
          _objChildProcessParams.CopyFrom(ref objChildProcessParams);
        }

        if (_objCmdRecvSemaphore == null) {
          // Starts at zero so the worker blocks until the first Release; each Release in
          // DispatchData matches one queued request, up to 1048576 outstanding.
          _objCmdRecvSemaphore = new Semaphore(0, 1048576);
        }

        if (_objDispatchDatas == null) {
          _objDispatchDatas = new TaskDispatchDatas();
        }

        if (_dicDevKeyToHandleMap == null) {
          _dicDevKeyToHandleMap = new ConcurrentDictionary<string, Int32>();
        }
        
        // Runs last because the worker reads the semaphore and the queue as soon as it starts.
        StartTaskThread();
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    #region DataMembers
    /// <summary>
    /// Set true in the DoWork finally block when the loop ends and false after a new worker starts;
    /// StartTaskThread and WakeupCmdTask use it to decide whether to build a fresh worker.
    /// </summary>
    private bool _bIsOccouredExitWorker;
    /// <summary>
    /// Time of the latest DispatchData call, compared against a one-minute window by
    /// GetLastMinuteOperateDev.
    /// </summary>
    private DateTime _objLastSdkHandleTime = DateTime.Now;
    private readonly int _nVMSClientSequence;
    private readonly LogWriteFilter _nLocalCfgDebugLogFilter;
    private readonly ChildProcessParams _objChildProcessParams = new ChildProcessParams();
    private readonly PrivChildProcType _nProcType;
    private string _sCurrentOperateDevKey = string.Empty;
    private readonly string _sPipeFullName = string.Empty;
    private readonly string _sVMSClientStartupID = string.Empty;
    private readonly string _sVMSClientStartupTime = string.Empty;
    private readonly string _sVMSClientStartupDevFactory = string.Empty;

    /// <summary>
    /// Replies are written to this connection; each DispatchData and NotifyParentMsg call replaces
    /// it, so a reply goes to whichever connection was recorded last, not necessarily the one that
    /// sent the request.
    /// </summary>
    private NamedPipeConnection<byte[], byte[]> _objVMSCmdConnection;
    /// <summary>
    /// Per-connection status flags, created lazily; a connection is entered as true the first time
    /// it is seen.
    /// </summary>
    private ConcurrentDictionary<NamedPipeConnection<byte[], byte[]>, bool> _dicIsConnectionOK;
    private readonly Semaphore _objCmdRecvSemaphore;
    private BackgroundWorker _objVMSCmdBkgWorker;
    private readonly TaskDispatchDatas _objDispatchDatas;
    private readonly ConcurrentDictionary<string, Int32> _dicDevKeyToHandleMap;

    #endregion

    /// <summary>
    /// Reports false only when the current connection already has an entry whose flag is false; a
    /// newly seen connection is added as true, and an exception leaves the result true.
    /// </summary>
    private void EnsureConnectionReadWriteStatus(out bool bIsConnectioinOK) {
      bIsConnectioinOK = true;
      try {
        if (_dicIsConnectionOK == null) {
          _dicIsConnectionOK = new ConcurrentDictionary<NamedPipeConnection<byte[], byte[]>, bool>();
        }

        if (!_dicIsConnectionOK.ContainsKey(_objVMSCmdConnection)) {
          _dicIsConnectionOK.TryAdd(_objVMSCmdConnection, true);
        } else {
          if (!_dicIsConnectionOK[_objVMSCmdConnection]) { 
            bIsConnectioinOK = false;
          }
        }
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    #region DispatchData
    public void DispatchData(ref NamedPipeConnection<byte[], byte[]> objVMSCmdConnection, ref IVYPrivProtocolHead objReqHead, ref Object objReqInnerHead, ref byte[] byteReqDataEx, out bool bIsConnectioinOK) {
      bIsConnectioinOK = true;
      try {
        // The worker reads this field when it sends the reply, so it is set before the request is
        // queued.
        _objVMSCmdConnection = objVMSCmdConnection;

        EnsureConnectionReadWriteStatus(out bIsConnectioinOK);
        
        if (_objDispatchDatas == null)
          return;
        
        if (_objDispatchDatas._queueDatas == null)
          return;

        _objLastSdkHandleTime = DateTime.Now;
        // Stamped before queuing, so GetLastMinuteOperateDev treats this device as active while
        // the request is still waiting.
        _sCurrentOperateDevKey = IVYTranslateProtocol.GetDevUniqueKeyFromOperateKey(objReqHead.nDevType, objReqHead.szOperateKey);

        TaskDispatchDatas.ReqDatas objReqDatasTask = new TaskDispatchDatas.ReqDatas();
        {
          objReqDatasTask.objReqHead = objReqHead;
          objReqDatasTask.objReqInnerHead = objReqInnerHead;
          objReqDatasTask.byteInnerDetail = byteReqDataEx;
        }
        
        // Enqueue comes before Release: the worker dequeues only after a signal, so the item must
        // already be queued when the count rises.
        _objDispatchDatas._queueDatas.Enqueue(objReqDatasTask);
        _objCmdRecvSemaphore.Release();
      } catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }
    #endregion

    #region WorkerThread
    /// <summary>
    /// A worker that exists and has not finished its loop is only woken; otherwise a new
    /// BackgroundWorker is built with HandleVMSCmds as its DoWork handler and started.
    /// </summary>
    private void StartTaskThread() {
      try {
        if (_objVMSCmdBkgWorker != null && !_bIsOccouredExitWorker) {
          WakeupCmdTask();
          return;
        }

        _objVMSCmdBkgWorker = new BackgroundWorker();
        _objVMSCmdBkgWorker.DoWork += new DoWorkEventHandler(HandleVMSCmds);
        _objVMSCmdBkgWorker.WorkerSupportsCancellation = true;
        _objVMSCmdBkgWorker.RunWorkerAsync();

        _bIsOccouredExitWorker = false;
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    /// <summary>
    /// Returns while the worker is busy and no cancellation is pending, since RunWorkerAsync on a
    /// busy worker throws InvalidOperationException.
    /// </summary>
    public void WakeupCmdTask() {
      try {
        if (_objVMSCmdBkgWorker.CancellationPending == false) {
          if (_objVMSCmdBkgWorker.IsBusy == true) {
            return;
          }
        }

        // After the loop has ended, the old worker is disposed and replaced through
        // StartTaskThread.
        if (_bIsOccouredExitWorker) {
          _objVMSCmdBkgWorker.Dispose();
          _objVMSCmdBkgWorker = null;
          StartTaskThread();
        }

        _objVMSCmdBkgWorker.RunWorkerAsync();
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    /// <summary>
    /// Runs on the worker thread until cancellation is requested or the shared close flag is set;
    /// an exception from one request is logged inside the loop, so later requests still run.
    /// </summary>
    private void HandleVMSCmdsLogic() {
      try {
        while (_objVMSCmdBkgWorker.CancellationPending == false && VMSCmdTasks._bIsCloseVMSClient == false) {
          try {
            // The five-second timeout bounds how long a stop request goes unnoticed when no
            // requests arrive.
            bool isRecvedSignal = _objCmdRecvSemaphore.WaitOne(5000);
            if (isRecvedSignal == false) {
              continue;
            }

            TaskDispatchDatas.ReqDatas objReqDatas = null;
            // A signal that finds the queue empty is skipped rather than treated as an error.
            bool isExistReq = _objDispatchDatas._queueDatas.TryDequeue(out objReqDatas);
            if (isExistReq == false) {
              continue;
            }

            HandleVMSCmdReqs(ref objReqDatas);
          } catch (Exception ex) {
            ExceptionHelper.ExceptionParser(false, ref ex);
          }
        }
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    private void HandleVMSCmds(object sender, DoWorkEventArgs e) {
      try {
        if (_objVMSCmdBkgWorker == null) {
          return;
        }

        HandleVMSCmdsLogic();
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      } finally {
        try {
          // Set in finally so that every way out of the loop, including an exception, lets the
          // next wake-up build a new worker.
          _bIsOccouredExitWorker = true;
        }catch(Exception exSub) {
          ExceptionHelper.ExceptionParser(false, ref exSub);
        }
      }
    }
    #endregion

    #region TaskForWndPlayback
    /**
     * DevKey
     */
    public string GetLastMinuteOperateDev() {
      // Returns the key of the last dispatched device only if that dispatch was at most one minute
      // ago; a call 40 seconds after the dispatch gets the key, and a call 65 seconds after gets
      // an empty string.
      string szLastOperateDevKey = string.Empty;
      try {
        if (StringHelper.IsEmpty(ref _sCurrentOperateDevKey)) {
          return szLastOperateDevKey;
        }

        DateTime objOneMinuteAgo = DateTime.Now.AddMinutes(-1);
        if (_objLastSdkHandleTime.CompareTo(objOneMinuteAgo) < 0) {
          return szLastOperateDevKey;
        }

        return _sCurrentOperateDevKey;
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }

      return szLastOperateDevKey;
    }
    #endregion

    /// <summary>
    /// Sends a message to the parent on the calling thread, bypassing the request queue; a null or
    /// empty message and a null connection are ignored.
    /// </summary>
    public void NotifyParentMsg(ref NamedPipeConnection<byte[], byte[]> objVMSCmdConnection, ref byte[] byteMsgToNotifyParent) {
      int nLen = byteMsgToNotifyParent == null ? 0 : byteMsgToNotifyParent.Length;
      DateTime ckLastPurgeTime = default(DateTime), ckLastFlushTime = default(DateTime), ckLastTransactionTime = default(DateTime);
      bool bIsConnected = false;
      try {
        if (StringHelper.IsEmpty<byte>(ref byteMsgToNotifyParent)) {
          return;
        }

        if (objVMSCmdConnection == null) {
          LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, "NULL VMS-Cmd Connection");
          return;
        }

        // Recording the connection here also redirects later queued replies to it.
        _objVMSCmdConnection = objVMSCmdConnection;
        _objVMSCmdConnection.PushMessage(nLen, ref byteMsgToNotifyParent, ref bIsConnected, ref ckLastPurgeTime, ref ckLastFlushTime, ref ckLastTransactionTime);
      } catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    #region TaskTransRecvData
    /// <summary>
    /// Handles one dequeued request on the worker thread: drops it once its deadline has passed,
    /// builds the reply for its command, and pushes the result onto the recorded connection.
    /// </summary>
    private void HandleVMSCmdReqs(ref TaskDispatchDatas.ReqDatas objReqDatas) {
      bool bIsConnectioinOK = false;
      DateTime ckLastPurgeTime = default(DateTime), ckLastFlushTime = default(DateTime), ckLastTransactionTime = default(DateTime);
      try {
        if (_objVMSCmdConnection == null) {
          LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, "NULL VMS-Cmd Connection");
          return;
        }

        // These ref locals alias the fields of the queued item, so callees that write through them
        // change the item itself.
        ref IVYPrivProtocolHead objReqHead = ref objReqDatas.objReqHead;
        ref Object objReqInnerHead = ref objReqDatas.objReqInnerHead;
        ref byte[] byteReqDataEx = ref objReqDatas.byteInnerDetail;

        // Whole seconds counted from DateTime's tick origin; a request with nExcuteBeforeSec 1000
        // is still handled at second 1000 and dropped from second 1001 on.
        ulong nCurTaskTimeInSec = (ulong)(DateTime.Now.Ticks / TimeSpan.TicksPerSecond);
        if (objReqHead.nExcuteBeforeSec < nCurTaskTimeInSec) {
          return;
        }

        // These stay zero and null for commands that build no reply, and the push below still runs
        // with them.
        Int32 nProtocolLen = 0;
        byte[] byteRetDataEx = null;
        byte[] byteSizeHead = null;

        switch ((PrivProtocolCmd)(objReqHead.nCmd)) {
          case PrivProtocolCmd.ReqClientID:
          LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, "ReqClientID");
          {
            RespClientID objClientIDResp = new RespClientID();
            {
              objClientIDResp.nProcType = (Int32)(_nProcType);
              objClientIDResp.szProtocolVersion = "1.0.0.1";
              objClientIDResp.nChildProcSequence = _nVMSClientSequence;
              objClientIDResp.szClientID = _sVMSClientStartupID;
              objClientIDResp.szClientTime = _sVMSClientStartupTime;
              objClientIDResp.szDevManufactory = _sVMSClientStartupDevFactory;
            }
            // Serialises the response together with the request head into byteRetDataEx and writes
            // its length to nProtocolLen.
            IVYTranslateProtocol.TransPrivProtocolToArray(in objReqHead, in objClientIDResp, ref byteSizeHead, out byteRetDataEx, out nProtocolLen);
          }
          break;

          case PrivProtocolCmd.SDKCallEx:
          // SDK calls are forwarded whole, including the inner head and detail bytes, and the
          // caller fills in the reply bytes and length.
          RennoRexCaller.ExcuteCmd(ref objReqHead, ref objReqInnerHead, ref byteReqDataEx, out byteRetDataEx, out nProtocolLen);
          break;

          case PrivProtocolCmd.NotifyVMSClient:
          break;

          case PrivProtocolCmd.ReqHeartBeat:
          break;

          default:
          break;
        }

        try {
          // A push failure has its own handler, so it is logged separately from failures while
          // building the reply.
          _objVMSCmdConnection.PushMessage(nProtocolLen, ref byteRetDataEx, ref bIsConnectioinOK, ref ckLastPurgeTime, ref ckLastFlushTime, ref ckLastTransactionTime);
        } catch (Exception ex) {
          ExceptionHelper.ExceptionParser(false, ref ex);
        }
      } catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }
    #endregion
  }
}

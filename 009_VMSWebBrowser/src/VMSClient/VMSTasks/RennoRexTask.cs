/*
 * Queues VMS protocol requests that arrive over a named-pipe connection and handles them one at a
 * time on a BackgroundWorker thread, writing each reply back to the pipe. DispatchData stores the
 * connection, records the device key and time, enqueues a ReqDatas item and releases the semaphore
 * once. The worker loop waits on that semaphore, dequeues one item and passes it to
 * HandleVMSCmdReqs, which builds the response and pushes it to the stored connection. The
 * connection field, the queue, the semaphore and the last-handle time are shared between the
 * DispatchData caller and the worker thread. The constructor starts the worker, so requests can be
 * dispatched as soon as construction returns.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Collections.Concurrent;
using NamedPipeWrapper;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using VMSWebBrowser.SDK;

namespace VMSClient.VMSTasks
{
    // 词组Task
    public class TaskDispatchDatas
    {
        /// <summary>
        /// Filled by DispatchData and drained by the worker loop. Each Enqueue is paired with
        /// exactly one semaphore Release, so the semaphore count follows the number of queued
        /// items.
        /// </summary>
        public ConcurrentQueue<ReqDatas> _queueDatas = new ConcurrentQueue<ReqDatas>();

        // 词组批量请求资料
        public class ReqDatas
        {
            // 命令包头结构与二进制
            public IVYPrivProtocolHead objReqHead;

            // 命令信息体请求对象
            public object objReqInnerHead;

            // 命令扩展请求二进制
            public byte[] byteInnerDetail;
        };
    };

    //VMS工作任务 - 专用于background主线程接收VMS工作请求与反馈VMS处理结果
    internal class RennoRexTask
    {
        // 背景符工作执行器
        private BackgroundWorker _objVMSCmdBkgWorker;

        // 是否发生线程执行器退出回调
        private bool _bIsOccouredExitWorker = false;

        // 子进程序号
        private readonly int _nVMSClientSequence;

        // 本地配置的日志过滤级别
        private readonly LogWriteFilter _nLocalCfgDebugLogFilter;

        // 子进程类型
        private readonly PrivChildProcType _nProcType;

        // 最后收发SDK请求线程处理时间
        private DateTime _objLastSdkHandleTime = DateTime.Now;

        // 父进程上下文操作参数
        private readonly ChildProcessParams _objChildProcessParams = new ChildProcessParams();

        // 当前操作设备的Key
        private string _sCurrentOperateDevKey = string.Empty;

        // 命名管道的全称 "ChildP7654600"
        private readonly string _sPipeFullName = string.Empty;

        // VMSClient启动者通过IPC交互的PrivateData混合字符串   
        private readonly string _sVMSClientStartupID = string.Empty;
        /// <summary>
        /// Returned unchanged as szClientTime in the ReqClientID response.
        /// </summary>
        private readonly string _sVMSClientStartupTime = string.Empty;
        /// <summary>
        /// Set from nSdkDevFactory only when child-process params are passed in; otherwise it stays
        /// empty in the ReqClientID response.
        /// </summary>
        private readonly string _sVMSClientStartupDevFactory = string.Empty;

        // VMS的命令收发API通道
        private NamedPipeConnection<byte[], byte[]> _objVMSCmdConnection = null;

        // 判定连接可用性的字典
        private ConcurrentDictionary<NamedPipeConnection<byte[], byte[]>, bool> _dicIsConnectionOK = null;

        // 命令接收扳机
        private readonly Semaphore _objCmdRecvSemaphore = null;

        // 词组数据集
        private readonly TaskDispatchDatas _objDispatchDatas;

        // 设备互斥ID集合
        private readonly ConcurrentDictionary<string, int> _dicDevKeyToHandleMap = null;

        // VMS上下文操作相关构造函数
        public RennoRexTask(
            PrivChildProcType nProcType,
            LogWriteFilter nLocalCfgDebugLogFilter,
            string sClientID,
            int nClientSequence,
            string sClientTime,
            string sNamedPipe,
            ref ChildProcessParams objChildProcessParams)
        {
            try
            {
                _nLocalCfgDebugLogFilter = nLocalCfgDebugLogFilter;
                _nProcType = nProcType;

                _sVMSClientStartupID = sClientID;
                _nVMSClientSequence = nClientSequence;
                _sVMSClientStartupTime = sClientTime;
                _sPipeFullName = sNamedPipe;
                // With null params, the factory string stays empty and _objChildProcessParams
                // keeps the values of a freshly constructed object.
                if (null != objChildProcessParams)
                {
                    _sVMSClientStartupDevFactory = objChildProcessParams.nSdkDevFactory.ToString();
                    _objChildProcessParams.CopyFrom(ref objChildProcessParams);
                }

                // 初始化VMS的Cmd线程锁 - 命令收发
                if (null == _objCmdRecvSemaphore)
                {
                    // The initial count of 0 blocks the worker until the first DispatchData call.
                    // The maximum caps how many releases, and so queued requests, can be
                    // outstanding at once.
                    _objCmdRecvSemaphore = new Semaphore(0, 1048576);
                }

                // 初始化词组收集集合
                if (null == _objDispatchDatas)
                {
                    _objDispatchDatas = new TaskDispatchDatas();
                }

                // 初始化设备互斥ID集合
                if (null == _dicDevKeyToHandleMap)
                {
                    _dicDevKeyToHandleMap = new ConcurrentDictionary<string, int>();
                }

                // 启动线程
                StartTaskThread();
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed, so the object can exist with some fields
                // still unset.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // 确保连接具备读写能力
        private void EnsureConnectionReadWriteStatus(out bool bIsConnectioinOK)
        {
            // Starts as true, so an exception below leaves the connection reported as usable.
            bIsConnectioinOK = true;

            try
            {
                if (_dicIsConnectionOK == null)
                {
                    _dicIsConnectionOK = new ConcurrentDictionary<NamedPipeConnection<byte[], byte[]>, bool>();
                }

                // Entries are keyed by connection instance. A connection seen for the first time
                // is registered as usable, and false is returned only when the stored flag for
                // this exact connection is false.
                if (!_dicIsConnectionOK.ContainsKey(_objVMSCmdConnection))
                {
                    _dicIsConnectionOK.TryAdd(_objVMSCmdConnection, true);
                }
                else if (!_dicIsConnectionOK[_objVMSCmdConnection])
                {// 连接已经不可用，返回断开需求
                    bIsConnectioinOK = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // VMS主线程接收请求并派发
        public void DispatchData(
            ref NamedPipeConnection<byte[], byte[]> objVMSCmdConnection, ref IVYPrivProtocolHead objReqHead, ref object objReqInnerHead, ref byte[] byteReqDataEx,
            out bool bIsConnectioinOK)
        {
            bIsConnectioinOK = true;

            try
            {
                // 初始化VMS与Cmd进程直接相连的通道ID
                _objVMSCmdConnection = objVMSCmdConnection;
                // The connection is stored before the check, so the worker replies on the most
                // recently dispatched connection. The request is still queued whatever the check
                // returns; the result only goes back to the caller.
                EnsureConnectionReadWriteStatus(out bIsConnectioinOK);

                if (null == _objDispatchDatas)
                {//后置null判断 顾虑上方的多线程影响
                    return;
                }

                if (null == _objDispatchDatas._queueDatas)
                {
                    return;
                }

                // 最后收发SDK请求线程处理时间
                _objLastSdkHandleTime = DateTime.Now;

                // 记录当前正在操作的设备Key 依赖于设备类型和Operatekey
                _sCurrentOperateDevKey = IVYTranslateProtocol.GetDevUniqueKeyFromOperateKey(objReqHead.nDevType, objReqHead.szOperateKey);

                // 收集词组
                TaskDispatchDatas.ReqDatas objReqDatas = new TaskDispatchDatas.ReqDatas
                {
                    objReqHead = objReqHead,
                    objReqInnerHead = objReqInnerHead,
                    byteInnerDetail = byteReqDataEx,
                };
                // Enqueue comes before Release, so a worker woken by the semaphore finds the item
                // already in the queue.
                _objDispatchDatas._queueDatas.Enqueue(objReqDatas);
                _objCmdRecvSemaphore.Release();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // 启动线程
        private void StartTaskThread()
        {
            try
            {
                // If a worker exists and has not run its exit path, it is woken instead of a
                // second worker being created.
                if (_objVMSCmdBkgWorker != null && !_bIsOccouredExitWorker)
                {
                    WakeupCmdTask();
                    return;
                }
                // A fresh worker runs HandleVMSCmds; the exit flag is cleared only after
                // RunWorkerAsync has been called.
                _objVMSCmdBkgWorker = new BackgroundWorker();
                _objVMSCmdBkgWorker.DoWork += new DoWorkEventHandler(HandleVMSCmds);
                _objVMSCmdBkgWorker.WorkerSupportsCancellation = true;
                _objVMSCmdBkgWorker.RunWorkerAsync();

                // 是否发生线程执行器退出回调
                _bIsOccouredExitWorker = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // 线程唤醒
        public void WakeupCmdTask()
        {
            try
            {
                // A worker that is busy and not cancelling is already looping on the semaphore, so
                // nothing needs to be done.
                if (!_objVMSCmdBkgWorker.CancellationPending && _objVMSCmdBkgWorker.IsBusy)
                {// 如果主线程没有退出并且还处于Running状态 直接返回
                    return;
                }

                // After the exit path has run, the old worker is disposed and StartTaskThread
                // builds and starts a replacement.
                if (_bIsOccouredExitWorker)
                {// 如果已经发生过线程执行器退出回调，则智能重新创建线程执行器并启动任务
                    _objVMSCmdBkgWorker.Dispose();
                    _objVMSCmdBkgWorker = null;

                    StartTaskThread();
                }

                _objVMSCmdBkgWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // VMS工作线程逻辑
        private void HandleVMSCmdsLogic()
        {
            try
            {// VMS逻辑在此处轮转，若线程被取消，进入新轮回或跳出准备退出
                // The loop ends when cancellation is requested or the process-wide close flag is
                // set; both are checked once per pass.
                while (!_objVMSCmdBkgWorker.CancellationPending && !VMSCmdTasks._bIsCloseVMSClient)
                {// 如果没有收到关闭请求 且 没有被取消
                    try
                    {
                        // The 5-second timeout makes the loop recheck its exit conditions at least
                        // every 5 seconds, even when no requests arrive.
                        if (!_objCmdRecvSemaphore.WaitOne(5000))
                        {
                            continue;
                        }

                        // 获取一条单一词组信息并请求处理 
                        if (!_objDispatchDatas._queueDatas.TryDequeue(out TaskDispatchDatas.ReqDatas objReqDatas))
                        {// 没获取到单一词组信息 则继续
                            continue;
                        }
                        HandleVMSCmdReqs(ref objReqDatas);
                    }
                    catch (Exception ex)
                    {
                        // This inner catch logs a failure in one request and keeps the loop
                        // running for the next one.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // VMS工作线程
        private void HandleVMSCmds(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Guards against a call made after the worker field has been cleared.
                if (_objVMSCmdBkgWorker == null)
                {// 如果执行环境不存在 直接返回
                    return;
                }

                HandleVMSCmdsLogic();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Set in finally so that every way out of the loop marks the worker as exited.
                    // This makes StartTaskThread and WakeupCmdTask build a new worker afterwards.
                    _bIsOccouredExitWorker = true;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        // 获取进入VMS后的前一分钟操作的设备对象,如果过时，则返回空字符串
        public string GetLastMinuteOperateDev()
        {
            string sLastMinOperateDev = string.Empty;

            try
            {
                if (StringHelper.IsEmpty(ref _sCurrentOperateDevKey))
                {
                    return sLastMinOperateDev;
                }

                // Example: if the last dispatch was 90 seconds ago, it is earlier than the cutoff
                // of now minus 60 seconds, so an empty string is returned. If it was 30 seconds
                // ago, the device key is returned.
                if (_objLastSdkHandleTime.CompareTo(DateTime.Now.AddMinutes(-1)) < 0)
                {// 最大用时时间超过了1分钟
                    return sLastMinOperateDev;
                }

                return _sCurrentOperateDevKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return sLastMinOperateDev;
        }

        // 转发消息给Parent(简易消息,完整消息勿用)
        public void NotifyParentMsg(ref NamedPipeConnection<byte[], byte[]> objVMSCmdConnection, ref byte[] byteMsgToNotifyParent)
        {
            try
            {
                // The length is taken before the emptiness check; it is passed to PushMessage
                // together with the buffer.
                int nDataLength = byteMsgToNotifyParent == null ? 0 : byteMsgToNotifyParent.Length;
                if (StringHelper.IsEmpty(ref byteMsgToNotifyParent))
                {
                    return;
                }

                if (objVMSCmdConnection == null)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, "NULL VMS-Cmd Connection");
                    return;
                }

                // This overwrites the shared connection field, so later replies from the worker
                // also go to this connection.
                _objVMSCmdConnection = objVMSCmdConnection;
                _objVMSCmdConnection.PushMessage(nDataLength, ref byteMsgToNotifyParent);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // 处理并反馈VMS请求
        private void HandleVMSCmdReqs(ref TaskDispatchDatas.ReqDatas objReqDatas)
        {
            try
            {                
                if (_objVMSCmdConnection == null)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, "NULL VMS-Cmd Connection");
                    return;
                }

                // The ref locals alias fields of the dequeued item, so the callees below read and
                // modify that item in place.
                ref IVYPrivProtocolHead objReqHead = ref objReqDatas.objReqHead;
                ref object objReqInnerHead = ref objReqDatas.objReqInnerHead;
                ref byte[] byteReqDataEx = ref objReqDatas.byteInnerDetail;

                // The current time is converted to the protocol's second-based timestamp. A
                // request whose nExcuteBeforeSec is already earlier than this is dropped without
                // any reply.
                ulong nTimeStampCur = (ulong)(DateTime.Now.Ticks / IVYProtocolDefines._nDateTimeToSecondTicks);
                if (objReqHead.nExcuteBeforeSec < nTimeStampCur)
                {// 执行时间过了
                    return;
                }

                // 输出参数
                int nRespTcpDataSize = 0;
                byte[] byteWaitToResp = null;
                byte[] byteReqEx = null;

                // An nCmd value not listed here leaves the reply null with size 0, and that is
                // still passed to PushMessage.
                switch (objReqHead.nCmd)
                {
                    case PrivProtocolCmd.ReqClientID:// 客户端VMS标识ID字符串及数量
                        {
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, "ReqClientID");
                            var objRespClientID = new RespClientID
                            {
                                nProcType = (int)_nProcType,
                                szProtocolVersion = "1.0.0.1",
                                nChildProcSequence = _nVMSClientSequence,
                                szClientID = _sVMSClientStartupID,
                                szClientTime = _sVMSClientStartupTime,
                                szDevManufactory = _sVMSClientStartupDevFactory,
                            };
                            // The reply reports a fixed protocol version string along with the
                            // startup identity fields captured in the constructor.
                            IVYTranslateProtocol.TransPrivProtocolToArray(ref objReqHead, ref objRespClientID, ref byteReqEx, out byteWaitToResp, out nRespTcpDataSize);
                        }
                        break;
                    case PrivProtocolCmd.WebAppCall:
                        IVYWebAppCaller.ExcuteCmd(ref objReqHead, ref objReqInnerHead, ref byteReqDataEx, out byteWaitToResp, out nRespTcpDataSize);
                        break;
                }

                try
                {
                    // The inner try logs a failure to send separately from failures while building
                    // the reply.
                    _objVMSCmdConnection.PushMessage(nRespTcpDataSize, ref byteWaitToResp);

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

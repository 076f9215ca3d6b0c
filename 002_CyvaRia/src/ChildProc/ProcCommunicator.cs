/*
 * Runs the host side of a named-pipe channel to engine child processes. A NamedPipeServer accepts
 * connections, and each new client is sent a ClientID request. Only clients whose reply passes the
 * sequence, version, time, ID and access-key checks are registered under a connection key. Callers
 * use SendProtocolMessage to prepare a response slot and push a request, then WaitProtocolResponse
 * to block until OnChildProcMsg, running on pipe callback threads, fills that slot. Each instance
 * serves one pipe type (command, live or playback), and that type picks the response dictionary
 * used everywhere. A disconnect drops the connection and its slots, and repeated failure to find a
 * connection can mark the whole pipe unusable.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using NamedPipeWrapper;

namespace CyvaRia.ChildProc
{
    // 引擎通信
    internal class ProcCommunicator : IDisposable
    {
        /// <summary>
        /// 资源已经释放
        /// </summary>
        private bool _bIsDisposed;

        /// <summary>
        /// 管道阻塞或退出
        /// </summary>
        private bool _bIsPipeBlockOrExited;

        //--- 变量
        /// <summary>
        /// 根据协议序列规则，用于根据序列值，取序列头，用于区分创建独立引擎的通信管道
        /// </summary>
        private readonly ulong _nConnBuildRuleTimeToSeq;

        /// <summary>
        /// 管道类型
        /// </summary>
        private readonly PipeType _nPipeType;

        /// <summary>
        /// 引擎进程通信的管道服务端
        /// </summary>
        private readonly NamedPipeServer<byte[]> _objPipeSrv;

        /// <summary>
        /// 管道连接对象集合
        /// </summary>
        private readonly ConcurrentDictionary<string, NamedPipeConnection<byte[], byte[]>> _dicChildProcPipeConn;

        //--- 存放结果数据的集合
        /// <summary>
        /// 封包指令返回数据集合
        /// </summary>
        private readonly ConcurrentDictionary<string, PipeCmdRespDatas> _dicCommRespDatas;
        /// <summary>
        /// 实况指令返回数据集合
        /// </summary>
        private readonly ConcurrentDictionary<string, PipeLiveRespDatas> _dicLiveRespDatas;
        /// <summary>
        /// 回放指令返回数据集合
        /// </summary>
        private readonly ConcurrentDictionary<string, PipePlaybackRespDatas> _dicPlaybackRespDatas;

        /// <summary>
        /// 管道最大无连接超时字典
        /// </summary>
        private ConcurrentDictionary<string, DateTime> _dicPipeMaxNoConnTimeout;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="nConnBuildRuleTimeToSeq">连接构建规则时间序列</param>
        /// <param name="nPipeType">管道类型</param>
        /// <param name="sPipeName">管道名</param>
        /// <param name="bIsOpened">是否已经打开</param>
        public ProcCommunicator(ulong nConnBuildRuleTimeToSeq, PipeType nPipeType, string sPipeName,
            out bool bIsOpened)
        {
            // _sPipeName is readonly, so it can only be set in this constructor. It is given a
            // defined value first so that a failure before the assignment further down still
            // leaves it set.
            _sPipeName = string.Empty;
            // bIsOpened stays false unless the server gets through Start. Any exception is handed
            // to the catch below and not thrown out of the constructor, so callers must check this
            // flag rather than expect an exception.
            bIsOpened = false;
            try
            {
                // Inside the constructor this field has no value yet, so the table is created
                // here. It maps connection keys from IVYTranslateProtocol.GetChildConnKey to the
                // child connections that completed the ClientID handshake.
                if (_dicChildProcPipeConn == null)
                {
                    //实例化管道连接对象集合
                    _dicChildProcPipeConn = new ConcurrentDictionary<string, NamedPipeConnection<byte[], byte[]>>();
                }

                //根据协议序列规则，用于根据序列值，取序列头，用于区分创建独立引擎的通信管道
                _nConnBuildRuleTimeToSeq = nConnBuildRuleTimeToSeq;
                //已经存在服务端
                if (_objPipeSrv != null)
                {
                    return;
                }

                //根据管道类型查找对应的集合
                switch (nPipeType)
                {
                    // Only the response dictionary that matches this pipe type is created, and the
                    // other two stay null. That is why code outside the type-specific switches
                    // checks them for null before use.
                    case PipeType.LivePipe:
                        {
                            if (_dicLiveRespDatas == null)
                            {
                                //实时视频
                                _dicLiveRespDatas = new ConcurrentDictionary<string, PipeLiveRespDatas>();
                            }
                        }
                        break;
                    // The playback dictionary holds, per operate key, both per-sequence command
                    // slots and a queue of stream packets guarded by a semaphore.
                    case PipeType.PlaybackPipe:
                        {
                            if (_dicPlaybackRespDatas == null)
                            {
                                //回放视频
                                _dicPlaybackRespDatas = new ConcurrentDictionary<string, PipePlaybackRespDatas>();
                            }
                        }
                        break;
                    // Command pipes and any unrecognised type share the packet-command dictionary.
                    // SendProtocolMessage, WaitProtocolResponse and OnChildProcMsg apply the same
                    // default rule, so these switches must stay in step.
                    case PipeType.CmdPipe:
                    default:
                        {
                            if (_dicCommRespDatas == null)
                            {
                                //封包指令
                                _dicCommRespDatas = new ConcurrentDictionary<string, PipeCmdRespDatas>();
                            }
                        }
                        break;
                }

                // _nPipeType is fixed from here on and decides which dictionary every send, wait
                // and receive path touches for the life of the instance.
                _nPipeType = nPipeType;
                _sPipeName = sPipeName;

                //以管道名称，创建管道服
                _objPipeSrv = new NamedPipeServer<byte[]>(sPipeName);
                //绑定错误回调
                _objPipeSrv.ErrorFun += OnErrorFun;
                //绑定客户端连接回调
                _objPipeSrv.ClientConnectFun += OnChildProcConnected;
                //绑定客户端断开回调
                _objPipeSrv.ClientDisConnectFun += OnChildProcDisconnected;
                //绑定客户端发送过来的消息回调
                _objPipeSrv.ClientMessageFun += OnChildProcMsg;
                //开启服务端
                _objPipeSrv.Start();
                // Reached only after Start returns. The four callbacks were attached before Start,
                // so no connection or message can arrive before a handler is in place.
                bIsOpened = true;
                // The log records only whether the sequence divisor is zero, not its value. A zero
                // divisor makes CalcChildProSequence throw on every call, and the method then
                // returns 0.
                LogHelper.WriteDebugLog(0, LogWriteFilter._nChildCommDebugLog, "Proc, build time:",
                    _nConnBuildRuleTimeToSeq == 0 ? "empty" : "value");
            }
            catch (Exception ex)
            {
                // The exception goes to ExceptionHelper.ExceptionParser and this constructor does
                // not rethrow it. bIsOpened stays false if the failure happened before Start
                // finished.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 管道名字
        /// </summary>
        private readonly string _sPipeName;

        /// <summary>
        /// 错误回调
        /// </summary>
        /// <param name="exception"></param>
        private void OnErrorFun(Exception exception)
        {
            // Errors reported by the pipe server are only passed to the shared exception handler.
            // They do not set _bIsPipeBlockOrExited and do not remove any connection.
            try
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~ProcCommunicator()
        {
            try
            {
                // The finalizer passes false, so only the pipe server is stopped and the response
                // dictionaries are left alone.
                Dispose(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
                // Suppressing finalization after Dispose(true) keeps the finalizer from running
                // Dispose(false) again. If Dispose(true) throws, this line is skipped and the
                // finalizer still runs later.
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="bIsNotGCDispose">非GC方式</param>
        protected virtual void Dispose(bool bIsNotGCDispose)
        {
            try
            {
                // This flag makes disposal run once: a second call, including the finalizer's,
                // returns here. The flag is set only after Stop, so if Stop throws the object is
                // not marked disposed.
                if (_bIsDisposed)
                {
                    //资源已经释放
                    return;
                }

                // Clearing removes every device-key and operate-key entry, so later Set*Response
                // calls find no key and drop incoming replies. The connection table is not cleared
                // here.
                if (bIsNotGCDispose)
                {
                    //非GC方式
                    _dicCommRespDatas?.Clear();
                    _dicLiveRespDatas?.Clear();
                    _dicPlaybackRespDatas?.Clear();
                }

                //释放服务端
                _objPipeSrv?.Stop();
                _bIsDisposed = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 检查管道是否运行成功
        /// </summary>
        /// <returns></returns>
        public bool CheckIsPipeServerOK()
        {
            // Returns false once HandleCurrPipeNoChildConn has set _bIsPipeBlockOrExited. Nothing
            // in this class resets that flag, so after that point this check fails for the rest of
            // the object's life, even if a child reconnects.
            try
            {
                //不是阻塞退出的管道
                //管道对象不为空
                //管道对象正在运行
                return !_bIsPipeBlockOrExited && _objPipeSrv != null && _objPipeSrv.CheckIfIsRunning();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Reached only when evaluating the check threw.
            return false;
        }

        /// <summary>
        /// 在指定管道Key存在的时候，移除管道中的指定客户端连接对象
        /// </summary>
        /// <param name="objClientConnection">客户端连接对象</param>
        private void HandlePipeDisConnnected(in NamedPipeConnection<byte[], byte[]> objClientConnection)
        {
            // Works in two phases. First it removes every connection-table entry whose value is
            // this connection. Then it removes every response entry whose key contains that
            // connection key, so senders do not wait on slots that no child can answer.
            try
            {
                if (_dicChildProcPipeConn == null)
                {
                    //管道连接集合不存在
                    return;
                }

                //目标管道key
                string sTargetConnKey = string.Empty;
                // A ConcurrentDictionary may be changed while it is being enumerated, so removing
                // inside the loop is allowed. The loop continues after a match, and sTargetConnKey
                // ends up holding the last key matched.
                foreach (var kv in _dicChildProcPipeConn)
                {
                    if (kv.Value != objClientConnection)
                    {
                        //管道Value不是目标对象
                        continue;
                    }

                    //管道key
                    sTargetConnKey = kv.Key;
                    //移除管道
                    _dicChildProcPipeConn.TryRemove(kv.Key, out _);
                }

                // An empty key means the connection was never registered, for example because it
                // failed the ClientID handshake, so no response data is tied to it.
                if (StringHelper.IsEmpty(ref sTargetConnKey))
                {
                    //管道key为空串
                    return;
                }

                //因为子进程的管道小时，导致已经存储关联sdk_key连接子进程管道的数据，需要同步移除，以防关联的时候找不到管道，导致阻塞卡死
                if (_dicCommRespDatas != null && _dicCommRespDatas.Count > 0)
                {
                    // SendProtocolMessage builds device keys as the connection key followed by the
                    // child ID. Those keys contain the connection key, so this substring test
                    // removes them together with any other keys that contain it.
                    foreach (var kv in _dicCommRespDatas)
                    {
                        if (!kv.Key.Contains(sTargetConnKey))
                        {
                            //非目标key
                            continue;
                        }

                        //移除管道
                        _dicCommRespDatas.TryRemove(kv.Key, out _);
                    }
                }


                // The same removal is applied to live entries. A caller already blocked in
                // WaitLiveResp holds its own reference to the removed entry and keeps waiting
                // until its deadline.
                if (_dicLiveRespDatas != null && _dicLiveRespDatas.Count > 0)
                {
                    foreach (var kv in _dicLiveRespDatas)
                    {
                        if (!kv.Key.Contains(sTargetConnKey))
                        {
                            //非目标key
                            continue;
                        }

                        //移除管道
                        _dicLiveRespDatas.TryRemove(kv.Key, out _);
                    }
                }

                // The same removal is applied to playback entries, which covers both stream queues
                // and per-sequence command slots.
                if (_dicPlaybackRespDatas != null && _dicPlaybackRespDatas.Count > 0)
                {
                    foreach (var kv in _dicPlaybackRespDatas)
                    {
                        if (!kv.Key.Contains(sTargetConnKey))
                        {
                            //非目标key
                            continue;
                        }

                        //移除管道
                        _dicPlaybackRespDatas.TryRemove(kv.Key, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 确保管道连接存在
        /// </summary>
        /// <param name="byteMsgFromClient">客户端消息字节数组</param>
        /// <param name="objClientConnection">用于确保原始客户端连接对象，不推送页面指令的时候，主动释放</param>
        /// <param name="bIsResponseClientID">是否为返回客户端ID</param>
        private void EnsurePipeConnection(in byte[] byteMsgFromClient, in NamedPipeConnection<byte[], byte[]> objClientConnection,
            out bool bIsResponseClientID)
        {
            // bIsResponseClientID becomes true once a message of ClientID size decodes to
            // RespClientID and carries a matching header sequence. OnChildProcMsg then stops
            // processing that message, whether or not registration succeeds.
            bIsResponseClientID = false;
            try
            {
                if (_dicChildProcPipeConn == null)
                {
                    //管道连接不存在
                    return;
                }

                // An empty message, or the null one passed from OnChildProcConnected, cannot be a
                // ClientID reply. The connection is neither registered nor closed in that case.
                if (StringHelper.IsEmpty(in byteMsgFromClient))
                {
                    //消息字节流为空
                    return;
                }

                //反序列化大小，需要是返回ClientID的协议头和结果数据组合后的长度
                //不然就不是目标管道连接对象
                if ((Marshal.SizeOf(typeof(RespClientID)) + Marshal.SizeOf(typeof(IVYPrivProtocolHead))) !=
                    byteMsgFromClient.Length)
                {
                    // A message counts as a handshake reply only if its length equals the
                    // marshalled size of the protocol head plus RespClientID. Any other length
                    // returns here without closing the connection, so ordinary replies go on to
                    // routing.
                    return;
                }

                //序列化连接类型
                object objTransConn =
                    IVYTranslateProtocol.TransRespArrayToProtocol(in byteMsgFromClient, out IVYPrivProtocolHead stuRespHead);
                // Bytes of the right length that decode to some other protocol type are also left
                // alone, without closing the connection.
                if (objTransConn is not RespClientID stuRespClientId)
                {
                    return;
                }

                // From here on, the finally block closes the connection unless every check passes
                // and the connection is stored. Each early return below therefore rejects the
                // client, not just the message.
                try
                {
                    //是否成功
                    bool bIsOk = false;
                    try
                    {
                        //根据协议头中的时间和指令类型计算序列值，用来区分不同引擎的管道连接
                        ulong nChildProcSequence = CalcChildProSequence(stuRespHead.nExcuteBeforeSec,
                            (ulong)stuRespHead.nSdkCmdEx);

                        // The header must carry a sequence equal to (nExcuteBeforeSec + nSdkCmdEx)
                        // / _nConnBuildRuleTimeToSeq, the rule OnChildProcConnected used to stamp
                        // its request. For example, with a divisor of 1000, nExcuteBeforeSec 5000
                        // and nSdkCmdEx 250, the expected value is 5250 / 1000 = 5. A header
                        // claiming 6 is rejected and the connection is closed.
                        if (stuRespHead.nSequence != nChildProcSequence)
                        {
                            //非目标引擎返回的ClientID
                            return;
                        }

                        // This flag is set before the remaining checks. A reply that matched the
                        // sequence but then fails is still treated as a handshake and is not
                        // routed as a command response.
                        bIsResponseClientID = true;
                        // The version string must equal the one OnChildProcConnected sends. The
                        // client time must equal the pipe startup time from ChildProcessManager.
                        if (stuRespClientId.szProtocolVersion != "1.0.0.1" ||
                            stuRespClientId.szClientTime != ChildProcessManager.GetPipeStartupTime())
                        {
                            //协议头版本号非目标
                            //或者客户端时间非目标
                            return;
                        }

                        // A client passes if its ID equals the SDK child startup ID or if
                        // CommChildProcessManager accepts it. It is rejected only when both checks
                        // fail.
                        if (stuRespClientId.szClientID != SdkChildProcessManager.GetChildStartupID() &&
                            !CommChildProcessManager.IsLegalClientID(ref stuRespClientId.szClientID))
                        {
                            //非法CleintID
                            return;
                        }

                        //核对请求和返回的AccessKey是否一致
                        if (!ChildProcessManager.ConsumeAccessKey(IVYTranslateProtocol.GetChildAccessKey(ref stuRespClientId)))
                        {
                            // The access key derived from the reply must be accepted by
                            // ChildProcessManager.ConsumeAccessKey, or the connection is closed in
                            // the finally block. This check runs only after all the comparisons
                            // above have passed.
                            return;
                        }

                        //连接key
                        string sConnKey = IVYTranslateProtocol.GetChildConnKey(stuRespClientId.nChildProcSequence);
                        // The key comes from the nChildProcSequence in the child's reply. It is
                        // the same key SendProtocolMessage derives from its nChildProcSequence
                        // argument. A child that reconnects replaces its previous connection under
                        // that key.
                        if (!_dicChildProcPipeConn.ContainsKey(sConnKey))
                        {
                            //不存在管道
                            //保存管道连接对象
                            _dicChildProcPipeConn.TryAdd(sConnKey, objClientConnection);
                        }
                        else
                        {
                            //已经存在管道
                            //修改管道连接对象
                            _dicChildProcPipeConn[sConnKey] = objClientConnection;
                        }

                        //标记成功
                        bIsOk = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                    finally
                    {
                        try
                        {
                            // Runs on every exit from the inner try, including the early returns
                            // above and any exception. Only a fully registered connection stays
                            // open.
                            if (!bIsOk && objClientConnection != null)
                            {
                                //不是目标管道连接对象，同时对象不为空
                                objClientConnection.Close();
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
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 计算子进程序列值，目标序列值是为了区分客户端管道
        /// </summary>
        /// <param name="nExcuteBeforeSec">执行前秒差对应的UTC时间</param>
        /// <param name="nSdkCmdEx">协议指令类型</param>
        /// <returns></returns>
        private ulong CalcChildProSequence(ulong nExcuteBeforeSec, ulong nSdkCmdEx)
        {
            // Integer division groups values into buckets as wide as _nConnBuildRuleTimeToSeq, for
            // example (3999 + 1) / 1000 = 4 and (4998 + 1) / 1000 = 4. A zero divisor throws
            // DivideByZeroException, which is caught, and the method returns 0.
            ulong nChildProcSequence = 0;
            try
            {
                nChildProcSequence = (nExcuteBeforeSec + nSdkCmdEx) / _nConnBuildRuleTimeToSeq;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nChildProcSequence;
        }

        /// <summary>
        /// 子进程连接
        /// </summary>
        /// <param name="objClientConnection">客户端管道连接对象</param>
        private void OnChildProcConnected(in NamedPipeConnection<byte[], byte[]> objClientConnection)
        {
            // Runs when a client connects. It sends a ReqClientID request, and the reply arrives
            // later through OnChildProcMsg, which calls EnsurePipeConnection to register the
            // connection. Until then the connection is not in the table, and its other messages
            // are dropped.
            try
            {
                if (objClientConnection == null)
                {
                    //客户端管道连接对象为空
                    return;
                }

                //协议返回客户端
                byte[] byteRespClientMsg = null;
                //标记是否响应了ClientID
                EnsurePipeConnection(in byteRespClientMsg, in objClientConnection, out bool bIsResponseClientID);

                // The EnsurePipeConnection call above gets a null message, so it registers and
                // closes nothing. Random fills nSdkCmdEx, channel and login handle, so nSdkCmdEx
                // also shifts the sequence computed just below.
                Random stuRandom = new Random();
                //实例化协议请求头
                IVYPrivProtocolHead stuReqHead = new IVYPrivProtocolHead
                {
                    nCmd = PrivProtocolCmd.ReqClientID,
                    nExcuteBeforeSec = IVYProtocolDefines.CalcChildProcExcuteBeforeSeconds(15000),
                    nSdkCmdEx = (PrivProtocolSdkCmdEx)stuRandom.Next(),
                    nChannel = stuRandom.Next(),
                    nLoginHandle = (uint)stuRandom.Next(),
                    nTimeout = 15000
                };
                //计算序列
                stuReqHead.nSequence = CalcChildProSequence(stuReqHead.nExcuteBeforeSec, (ulong)stuReqHead.nSdkCmdEx);

                //实例化协议结构体
                ReqClientID stuReqClientId = new ReqClientID
                {
                    szProtocolVersion = "1.0.0.1"
                };

                //转换线程参数
                int nSendDatasLen = 0;
                // The serializer returns the bytes to send in byteLiveRespDatas and their length
                // in nSendDatasLen, and those are what get pushed.
                byte[] byteReqPipeMsg = null;
                byte[] byteLiveRespDatas = null;
                
                //序列化
                IVYTranslateProtocol.TransPrivProtocolToArray<IVYPrivProtocolHead, ReqClientID>(
                    in stuReqHead, in stuReqClientId, ref byteReqPipeMsg,
                    out byteLiveRespDatas, out nSendDatasLen);

                //推送消息
                bool bIsPushSuccess = false;
                // The push result and timings are not checked. If the request fails, no ClientID
                // reply arrives and the connection simply stays unregistered.
                DateTime nStartTime = default, nFinishTime = default;
                DateTime nRecvFinishTime = default;
                objClientConnection.PushMessage(nSendDatasLen, ref byteLiveRespDatas, ref bIsPushSuccess, ref nStartTime, ref nFinishTime, ref nRecvFinishTime);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 子进程断开连接
        /// </summary>
        /// <param name="objClientConnection">客户端管道连接对象</param>
        private void OnChildProcDisconnected(in NamedPipeConnection<byte[], byte[]> objClientConnection)
        {
            try
            {
                // HandlePipeDisConnnected drops the connection and every response entry whose key
                // contains its connection key.
                HandlePipeDisConnnected(in objClientConnection);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 等待子进程的管道连接存在
        /// </summary>
        /// <param name="nCmdType">协议指令类型</param>
        /// <param name="sConnKey">管道连接key</param>
        /// <returns></returns>
        private bool WaitChildProcPipeConn(PrivProtocolSdkCmdEx nCmdType, string sConnKey)
        {
            // Polls the connection table because a child may still be starting up and may not have
            // finished the ClientID handshake yet.
            bool bIsSuccess = false;
            try
            {
                if (_dicChildProcPipeConn != null && _dicChildProcPipeConn.ContainsKey(sConnKey))
                {
                    //管道连接对象集合已经存在，同时已经存在目标管道连接对象
                    return true;
                }

                //计算等待管道时间，默认1s，子进程启动和连接，最大5s
                int nTimeoutMillSecs = 1000;
                // Create and discovery commands may just have launched a child, so they wait up to
                // 5000 ms. Every other command waits 1000 ms.
                if (nCmdType is PrivProtocolSdkCmdEx.CreateEx1 or PrivProtocolSdkCmdEx.CreateEx3 or PrivProtocolSdkCmdEx.Discovery)
                {
                    nTimeoutMillSecs = 5000;
                }

                DateTime waitTime = DateTime.Now.AddMilliseconds(nTimeoutMillSecs);
                // Checks every 200 ms until the deadline, so a 5000 ms wait makes about 25 checks
                // and a 1000 ms wait about 5.
                while (waitTime.CompareTo(DateTime.Now) > 0)
                {
                    if (_dicChildProcPipeConn != null && _dicChildProcPipeConn.ContainsKey(sConnKey))
                    {
                        //存在目标管道连接对象
                        bIsSuccess = true;
                        return bIsSuccess;
                    }

                    Thread.Sleep(200);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // False when the deadline passes with no connection, or when an exception occurred.
            return bIsSuccess;
        }

        /// <summary>
        /// 确保客户端连接指令类型数据字典
        /// </summary>
        /// <param name="nCmdType">客户端连接指令类型</param>
        /// <param name="sDevDictionaryKey">设备连接数据字典key</param>
        /// <param name="sCmdKey">写入连接数据字典的key</param>
        /// <param name="nCmdSequence">响应通道的key，只有子进程返回的协议头顺序 和客户端保存的连接序列一致，才响应</param>
        /// <returns></returns>
        private bool EnsureCommMsgDictionary(PrivProtocolSdkCmdEx nCmdType, string sDevDictionaryKey, string sCmdKey,
            ulong nCmdSequence)
        {
            // Builds three levels before a command is sent: a device entry, an operate-key entry,
            // and inside the latter a PipeOneCmdRespData slot for nCmdSequence.
            // SetCmdRespBySequence later fills that slot and WaitCmdRespBySequence waits on it.
            bool bIsSuccess = false;
            try
            {
                if (_dicCommRespDatas == null)
                {
                    //封包数据集合不存在
                    return bIsSuccess;
                }

                // CreateEx1, CreateEx3, Discovery and CommonCallGotoUrl may start a new device
                // entry. Any other command needs one to exist already under connection key plus
                // child ID, so sending it before a create or discovery returns false.
                bool bIsDevKeyCmd = true;
                if (nCmdType is not (PrivProtocolSdkCmdEx.CreateEx1 or PrivProtocolSdkCmdEx.CreateEx3
                    or PrivProtocolSdkCmdEx.Discovery or PrivProtocolSdkCmdEx.CommonCallGotoUrl))
                {
                    bIsDevKeyCmd = false;
                }

                if (!bIsDevKeyCmd)
                {
                    if (_dicCommRespDatas.ContainsKey(sDevDictionaryKey))
                    {
                        //sdk file-c库
                        //非独立引擎创建sdkkey连接或设备发现
                        //存在设备key的连接字典
                    }
                    else
                    {
                        //sdk file-c库
                        //非独立引擎创建sdkkey连接或设备发现
                        //不存在设备key的连接字典
                        return bIsSuccess;
                    }
                }

                //不存在目标设备连接字典
                PipeCmdRespDatas stuPipeCmdRespDatas = new PipeCmdRespDatas();
                // TryAdd leaves an existing device entry untouched, and the new object is simply
                // discarded in that case.
                _dicCommRespDatas.TryAdd(sDevDictionaryKey, stuPipeCmdRespDatas);

                //不存在目标指令类型连接字典
                if (!_dicCommRespDatas.ContainsKey(sCmdKey))
                {
                    //不存在写入key的指令类型连接字典
                    PipeCmdRespDatas objPipeCmdRespData = new PipeCmdRespDatas();
                    // The entry is added only when missing, so repeated sends with the same
                    // operate key share one entry and its per-sequence table.
                    _dicCommRespDatas.TryAdd(sCmdKey, objPipeCmdRespData);
                }

                //存在目标指令类型连接字典
                if (!_dicCommRespDatas.ContainsKey(sCmdKey))
                {
                    //没有保存过写入key的指令类型连接字典
                    return bIsSuccess;
                }

                //引用目标命令连接字典
                ref ConcurrentDictionary<ulong, PipeOneCmdRespData> dicRespContents = ref _dicCommRespDatas[sCmdKey].dicRespContents;
                // Each command sequence gets its own slot, so replies to concurrent commands on
                // the same operate key do not overwrite each other. A slot that already exists for
                // this sequence is kept as is.
                if (!dicRespContents.ContainsKey(nCmdSequence))
                {
                    //不存在这个子指令序列响应通道
                    dicRespContents.TryAdd(nCmdSequence, new PipeOneCmdRespData());
                }

                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// 确保客户端连接指令类型数据字典
        /// </summary>
        /// <param name="nCmdType">客户端连接指令类型</param>
        /// <param name="sDevDictionaryKey">设备连接数据字典key</param>
        /// <param name="sCmdKey">写入连接数据字典的key</param>
        /// <param name="nCmdSequence">响应通道的key，只有子进程返回的协议头顺序 和客户端保存的连接序列一致，才响应</param>
        /// <returns></returns>
        private bool EnsureLiveDictionary(PrivProtocolSdkCmdEx nCmdType, string sDevDictionaryKey, string sCmdKey,
            ulong nCmdSequence)
        {
            // Sets up the device and operate-key entries for live pipes, but with no per-sequence
            // slot: live replies share one content field and one stream queue per operate key.
            // Only OpenVideoType0 and OpenVideoType1 may create the device entry.
            bool bIsSuccess = false;
            try
            {
                if (_dicLiveRespDatas == null)
                {
                    //实况数据集合不存在
                    return bIsSuccess;
                }

                if (nCmdType is not (PrivProtocolSdkCmdEx.OpenVideoType0 or PrivProtocolSdkCmdEx.OpenVideoType1))
                {
                    //不是创建连接或打开实况指令
                    if (_dicLiveRespDatas.ContainsKey(sDevDictionaryKey))
                    {
                        //存在设备key的连接字典
                    }
                    else
                    {
                        //不存在设备key的连接字典
                        return bIsSuccess;
                    }
                }

                //不存在目标设备连接字典
                PipeLiveRespDatas stuPipeLiveRespDatas = new PipeLiveRespDatas();
                // TryAdd leaves an existing device entry untouched.
                _dicLiveRespDatas.TryAdd(sDevDictionaryKey, stuPipeLiveRespDatas);

                //不存在目标指令类型连接字典
                if (!_dicLiveRespDatas.ContainsKey(sCmdKey))
                {
                    //不存在写入key的指令类型连接字典
                    PipeLiveRespDatas stuPipeCmdRespDatas = new PipeLiveRespDatas();
                    _dicLiveRespDatas.TryAdd(sCmdKey, stuPipeCmdRespDatas);
                }

                //存在目标指令类型连接字典
                if (!_dicLiveRespDatas.ContainsKey(sCmdKey))
                {
                    //没有保存过写入key的指令类型连接字典
                    return bIsSuccess;
                }

                //标记成功
                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// 确保客户端连接指令类型数据字典
        /// </summary>
        /// <param name="nCmdType">客户端连接指令类型</param>
        /// <param name="sDevDictionaryKey">设备连接数据字典key</param>
        /// <param name="sCmdKey">写入连接数据字典的key</param>
        /// <param name="nCmdSequence">响应通道的key，只有子进程返回的协议头顺序 和客户端保存的连接序列一致，才响应</param>
        /// <returns></returns>
        private bool EnsurePlaybackDictionary(PrivProtocolSdkCmdEx nCmdType, string sDevDictionaryKey, string sCmdKey, ulong nCmdSequence)
        {
            // Unlike the other two setups, any command may create the playback device entry. A
            // playback stream can therefore attach to a key first created by discovery.
            bool bIsSuccess = false;
            try
            {
                //没有保存回放的流数据字典
                if (_dicPlaybackRespDatas == null)
                {
                    return bIsSuccess;
                }

                //不存在目标设备操作数据字典
                if (!_dicPlaybackRespDatas.ContainsKey(sDevDictionaryKey))
                {
                    //针对设备发现需要连接服务器下载SD卡的情况下，会关联Key和回放视频流的情况
                    PipePlaybackRespDatas stuPipePlaybackRespDatas = new PipePlaybackRespDatas();
                    _dicPlaybackRespDatas.TryAdd(sDevDictionaryKey, stuPipePlaybackRespDatas);
                }

                //存在目标指令类型连接字典
                if (!_dicPlaybackRespDatas.ContainsKey(sDevDictionaryKey))
                {
                    //没有保存过sdkkey的操作字典
                    return bIsSuccess;
                }

                //不存在目标指令类型连接字典
                if (!_dicPlaybackRespDatas.ContainsKey(sCmdKey))
                {
                    //不存在写入key的指令类型连接字典
                    PipePlaybackRespDatas stuPipePlaybackRespDatas = new PipePlaybackRespDatas();
                    _dicPlaybackRespDatas.TryAdd(sCmdKey, stuPipePlaybackRespDatas);
                }

                //存在目标指令类型连接字典
                if (!_dicPlaybackRespDatas.ContainsKey(sCmdKey))
                {
                    //没有保存过写入key的指令类型连接字典
                    return bIsSuccess;
                }

                //回放的视频流，是推送到设备操作字典的，这里不需要指令操作字典
                if (nCmdType != PrivProtocolSdkCmdEx.GetPlaybackStream && nCmdType != PrivProtocolSdkCmdEx.GetPlaybackRawStream)
                {
                    //非回放取视频流
                    ref ConcurrentDictionary<ulong, PipeOneCmdRespData> dicRespContents = ref _dicPlaybackRespDatas[sCmdKey].dicRespContents;
                    // Stream commands are answered through the operate key's queue and semaphore,
                    // so only non-stream playback commands get a per-sequence slot.
                    if (!dicRespContents.ContainsKey(nCmdSequence))
                    {
                        //不存在这个子指令序列响应通道
                        dicRespContents.TryAdd(nCmdSequence, new PipeOneCmdRespData());
                    }
                }
                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// 处理当前管道无子进程连接对象
        /// </summary>
        /// <param name="sPipeConnKey">子进程管道连接key</param>
        private void HandleCurrPipeNoChildConn(string sPipeConnKey)
        {
            // On the first failed send it starts a deadline of
            // ChildProcDefines._nNoChildConnPipeMaxMins minutes for this key. A later failed send
            // after that deadline marks the whole pipe blocked. For example, with a 3-minute
            // limit, failures at 0 and 2 minutes only record and check the deadline, while a
            // failure at 4 minutes sets _bIsPipeBlockOrExited.
            try
            {
                // Created here on first use, because the constructor leaves this dictionary null.
                if (_dicPipeMaxNoConnTimeout == null)
                {
                    _dicPipeMaxNoConnTimeout = new ConcurrentDictionary<string, DateTime>();
                }

                if (_dicPipeMaxNoConnTimeout == null)
                {
                    //字典不存在
                    //阻塞或退出标记为真
                    _bIsPipeBlockOrExited = true;
                    return;
                }

                if (!_dicPipeMaxNoConnTimeout.ContainsKey(sPipeConnKey))
                {
                    //不存在管道key
                    //新增管道key的最大无连接超时时间
                    _dicPipeMaxNoConnTimeout.TryAdd(sPipeConnKey, DateTime.Now.AddMinutes(ChildProcDefines._nNoChildConnPipeMaxMins));
                }

                if (!_dicPipeMaxNoConnTimeout.ContainsKey(sPipeConnKey))
                {
                    //不存在目标key
                    return;
                }

                // While still inside the window nothing changes. Once it is passed, the pipe is
                // flagged and every deadline is cleared.
                if (_dicPipeMaxNoConnTimeout[sPipeConnKey].CompareTo(DateTime.Now) > 0)
                {
                    //当前时间小于最大无连接等待时间
                    return;
                }

                //阻塞或退出标记为真
                _bIsPipeBlockOrExited = true;
                //清空无连接超时字典
                _dicPipeMaxNoConnTimeout.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理当前管道存在子进程连接对象
        /// </summary>
        private void HandleCurrPipeHasChildConn()
        {
            // A successful connection lookup clears all pending deadlines for every key, so the
            // window starts again at the next failure.
            try
            {
                if (_dicPipeMaxNoConnTimeout == null)
                {
                    return;
                }

                if (_dicPipeMaxNoConnTimeout.Count <= 0)
                {
                    return;
                }

                //清空无连接超时字典
                _dicPipeMaxNoConnTimeout.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 发送协议消息
        /// </summary>
        /// <param name="nCmdType">指令类型</param>
        /// <param name="nDevType">设备类型</param>
        /// <param name="nChildProcSequence">子进程序列ID</param>
        /// <param name="sChildProcId">子进程CleintID</param>
        /// <param name="sOperateKey">操作键(例如设备IP+端口，设备唯一ID)</param>
        /// <param name="nCmdSequence">指令序列</param>
        /// <param name="byteIVYPrivReqDatas">序列化后协议</param>
        /// <returns></returns>
        public bool SendProtocolMessage(PrivProtocolSdkCmdEx nCmdType, SDKDefinedDevType nDevType, int nChildProcSequence, string sChildProcId, string sOperateKey,
            ulong nCmdSequence, ref byte[] byteIVYPrivReqDatas)
        {
            // The steps run in this order: wait for the connection, update the no-connection
            // tracking, build the keys, prepare the response slot, and only then push. A reply can
            // then never arrive before Set*Response has an entry to write into. Returns false when
            // no connection appears, the operate key is empty, or slot setup fails.
            bool bIsSuccess = false;
            try
            {
                //获取协议数据长度
                int nSendDatasLen = byteIVYPrivReqDatas == null ? 0 : byteIVYPrivReqDatas.Length;
                //管道连接key
                string sPipeConnKey = IVYTranslateProtocol.GetChildConnKey(nChildProcSequence);

                //等待子进程管道连接
                if (!WaitChildProcPipeConn(nCmdType, sPipeConnKey))
                {
                    //子进程管道连接不存在
                    HandleCurrPipeNoChildConn(sPipeConnKey);
                    return bIsSuccess;
                }

                // Reaching this line means the connection exists, which clears all no-connection
                // deadlines.
                HandleCurrPipeHasChildConn();

                //子进程命令操作key
                string sCmdOperateKey =
                    IVYTranslateProtocol.GetCmdOperateKey(sPipeConnKey, sOperateKey, nCmdType);
                // The device key is the connection key followed by the child process ID.
                // HandlePipeDisConnnected finds it by that contained connection key.
                string sDevDictionaryKey = sPipeConnKey + sChildProcId;

                // An empty operate key ends the send before any slot is created or any bytes are
                // pushed.
                if (StringHelper.IsEmpty(ref sCmdOperateKey))
                {
                    //指令操作key为空串
                    return bIsSuccess;
                }

                //确保连接对象存在
                switch (_nPipeType)
                {
                    case PipeType.LivePipe:
                    {
                        //实况连接指令操作
                        if (!EnsureLiveDictionary(nCmdType, sDevDictionaryKey, sCmdOperateKey, nCmdSequence))
                        {
                            //非子进程连接
                            //指令操作key不存在
                            return bIsSuccess;
                        }
                    }
                        break;
                    case PipeType.PlaybackPipe:
                        {
                            //回放连接指令操作
                            if (!EnsurePlaybackDictionary(nCmdType, sDevDictionaryKey, sCmdOperateKey, nCmdSequence))
                            {
                                //非子进程连接
                                //设备操作key不存在
                                return bIsSuccess;
                            }
                        }
                        break;
                    case PipeType.CmdPipe:
                    default:
                        {
                            //封包连接指令操作
                            if (!EnsureCommMsgDictionary(nCmdType, sDevDictionaryKey, sCmdOperateKey, nCmdSequence))
                            {
                                //非子进程连接
                                //指令操作key不存在
                                return bIsSuccess;
                            }
                        }
                        break;
                }

                //推送协议到子进程中
                bool bIsProtocolLivePushSuccess = false;
                DateTime nLiveStartTime = default, nLiveFinishTime = default;
                DateTime nLiveRecvFinishTime = default;
                // The connection is looked up again here. If a disconnect removed it after the
                // wait, the indexer throws KeyNotFoundException, the catch handles it, and false
                // is returned.
                _dicChildProcPipeConn[sPipeConnKey]
                    .PushMessage(nSendDatasLen, ref byteIVYPrivReqDatas, ref bIsProtocolLivePushSuccess,
                        ref nLiveStartTime, ref nLiveFinishTime, ref nLiveRecvFinishTime);
                // A failed push drops the connection, so the next send waits for the child to
                // reconnect. The method still returns true, and the caller learns of the failure
                // only when its WaitProtocolResponse runs out of time.
                if (!bIsProtocolLivePushSuccess)
                {
                    //管道读写出错
                    _dicChildProcPipeConn.TryRemove(sPipeConnKey, out _);
                    LogHelper.WriteDebugLog(1, LogWriteFilter._nChildCommDebugLog,
                        "## PushMsg ## error read or write tunnel", nChildProcSequence, _nPipeType,
                        nLiveStartTime.ToString("yyyyMMdd_HHmmss"),
                        nLiveFinishTime.ToString("yyyyMMdd_HHmmss"),
                        nLiveRecvFinishTime.ToString("yyyyMMdd_HHmmss"));
                }

                //标记成功
                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// 是否能够延期退出VMS的指令类型
        /// </summary>
        /// <param name="nCmdType">指令类型</param>
        private bool IsCanDelayQuitVMSCmdType(ref PrivProtocolSdkCmdEx nCmdType)
        {
            try
            {
                // These four commands close or end sessions. They may keep waiting for their reply
                // after the main-process quit flag is set, while any other command stops waiting
                // as soon as the flag is seen.
                if (nCmdType is PrivProtocolSdkCmdEx.ClosePlayback or PrivProtocolSdkCmdEx.StopRecord
                    or PrivProtocolSdkCmdEx.DownloadCancel or PrivProtocolSdkCmdEx.Logout)
                {
                    //可以延期退出VMS的指令类型
                    //关流回放,停止录像,取消SD卡下载,登出指令
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// 等待回放的流响应
        /// </summary>
        /// <param name="nCmdType">协议指令类型</param>
        /// <param name="objWaitTime">等待响应的时间差</param>
        /// <param name="objPipeLiveRespDatas">管道返回操作命令字典</param>
        /// <returns></returns>
        private bool WaitPlaybackStreamResp(PrivProtocolSdkCmdEx nCmdType, ref DateTime objWaitTime,
            ref PipePlaybackRespDatas objPipeLiveRespDatas)
        {
            // SetPlaybackResponse releases the semaphore once per packet it enqueues, so each
            // successful WaitOne lets the caller take exactly one packet. The wait runs in 500 ms
            // steps, checking the quit flag and the deadline between them. A 2000 ms deadline
            // gives about four steps before false.
            bool bSuccess = false;
            try
            {
                //等待获取结果
                while (!objPipeLiveRespDatas.objRespSemaphore.WaitOne(500))
                {
                    //启动多进程，实例化依赖exe进程（比如依赖exe是vms，这个过程是实时提供video来播放直播视频）
                    //等待直播画面连接vms的时候，如果vms挂了，就得退出sdk结束该方法，不然依赖进程会卡死
                    if (GlobalDefines._bIsMainProcessQuitFlag)
                    {
                        //停止录像 和下载SD的结束回放回话不退出
                        if (!IsCanDelayQuitVMSCmdType(ref nCmdType))
                        {
                            return bSuccess;
                        }
                    }

                    if (objWaitTime.CompareTo(DateTime.Now) <= 0)
                    {
                        //已经超时
                        return bSuccess;
                    }
                }

                bSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bSuccess;
        }

        /// <summary>
        /// 等待实况响应
        /// </summary>
        /// <param name="nCmdType">协议指令类型</param>
        /// <param name="objWaitTime">等待响应的时间差</param>
        /// <param name="objPipeLiveRespDatas">管道返回操作命令字典</param>
        /// <returns></returns>
        private bool WaitLiveResp(PrivProtocolSdkCmdEx nCmdType, ref DateTime objWaitTime,
            ref PipeLiveRespDatas objPipeLiveRespDatas)
        {
            // Stream commands wait on the semaphore that is released once per queued packet. All
            // other live commands wait on the single response event set by SetLiveResponse. Both
            // waits run in 1000 ms steps with the same quit-flag and deadline checks.
            bool bSuccess = false;
            try
            {
                if (nCmdType is PrivProtocolSdkCmdEx.GetStream or PrivProtocolSdkCmdEx.GetRawStream)
                {
                    //等待获取结果
                    while (!objPipeLiveRespDatas._objStreamsSemaphore.WaitOne(1000))
                    {
                        //启动多进程，实例化依赖exe进程（比如依赖exe是vms，这个过程是实时提供video来播放直播视频）
                        //等待直播画面连接vms的时候，如果vms挂了，就得退出sdk结束该方法，不然依赖进程会卡死
                        if (GlobalDefines._bIsMainProcessQuitFlag)
                        {
                            if (!IsCanDelayQuitVMSCmdType(ref nCmdType))
                            {
                                return bSuccess;
                            }
                        }

                        if (objWaitTime.CompareTo(DateTime.Now) <= 0)
                        {
                            //已经超时
                            return bSuccess;
                        }
                    }
                }
                else
                {
                    //等待获取结果
                    while (!objPipeLiveRespDatas._objRespLiveCmdEvent.WaitOne(1000))
                    {
                        //启动多进程，实例化依赖exe进程（比如依赖exe是vms，这个过程是实时提供video来播放直播视频）
                        //等待直播画面连接vms的时候，如果vms挂了，就得退出sdk结束该方法，不然依赖进程会卡死
                        if (GlobalDefines._bIsMainProcessQuitFlag)
                        {
                            if (!IsCanDelayQuitVMSCmdType(ref nCmdType))
                            {
                                return bSuccess;
                            }
                        }

                        if (objWaitTime.CompareTo(DateTime.Now) <= 0)
                        {
                            //已经超时
                            return bSuccess;
                        }
                    }
                }

                bSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bSuccess;
        }

        /// <summary>
        /// 根据子指令序列值，等待响应
        /// </summary>
        /// <param name="nPipeType">管道类型</param>
        /// <param name="nCmdSequence">指令序列</param>
        /// <param name="nCmdType">指令类型</param>
        /// <param name="objWaitTime">等待响应的时间差</param>
        /// <param name="dicPipeCmdRespDatas">管道命令返回数据字典</param>
        /// <param name="objRespContent">响应数据</param>
        /// <returns></returns>
        private bool WaitCmdRespBySequence(PipeType nPipeType, ulong nCmdSequence,
            PrivProtocolSdkCmdEx nCmdType, ref DateTime objWaitTime,
            ref ConcurrentDictionary<ulong, PipeOneCmdRespData> dicPipeCmdRespDatas,
            out object objRespContent)
        {
            // The slot must already exist, created during the send by EnsureCommMsgDictionary or
            // EnsurePlaybackDictionary. If it is missing, for example after a disconnect or after
            // pruning in SetCmdRespBySequence, the wait returns false.
            objRespContent = null;
            bool bSuccess = false;
            try
            {
                if (dicPipeCmdRespDatas == null || !dicPipeCmdRespDatas.ContainsKey(nCmdSequence))
                {
                    //不存在指令结果选项
                    return bSuccess;
                }

                // continue in a do-while jumps to the deadline test, so each missed 1000 ms wait
                // checks the deadline again. A 3000 ms timeout gives about three waits, and the
                // first wait happens even if the deadline has already passed.
                do
                {
                    if (!dicPipeCmdRespDatas.ContainsKey(nCmdSequence))
                    {
                        //不存在指令结果选项
                        return bSuccess;
                    }

                    //启动多进程，实例化依赖exe进程（比如依赖exe是vms，这个过程是实时提供video来播放直播视频）
                    //等待直播画面连接vms的时候，如果vms挂了，就得退出sdk结束该方法，不然依赖进程会卡死
                    if (GlobalDefines._bIsMainProcessQuitFlag)
                    {
                        //停止录像 和下载SD的结束回放回话不退出
                        if (!IsCanDelayQuitVMSCmdType(ref nCmdType))
                        {
                            return bSuccess;
                        }
                    }

                    // The slot is read by key on each pass. If it disappears between the existence
                    // check and this line, the indexer throws and the catch returns false.
                    if (!dicPipeCmdRespDatas[nCmdSequence]._objRespEvent.WaitOne(1000))
                    {
                        //未获取到结果，同时没到获取结果超时时间
                        continue;
                    }

                    // The slot is removed on success so that each reply is handed out once. The
                    // reply object is then read from the removed slot.
                    dicPipeCmdRespDatas.TryRemove(nCmdSequence, out PipeOneCmdRespData objPipeOneCmdRespData);

                    //实例化命令响应数据
                    objRespContent = objPipeOneCmdRespData._objRespContent;
                    bSuccess = true;
                    break;
                } while (objWaitTime.CompareTo(DateTime.Now) > 0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bSuccess;
        }

        /// <summary>
        /// 等待引擎协议响应
        /// </summary>
        /// <param name="nCmdType">协议指令类型</param>
        /// <param name="nDevType">设备类型</param>
        /// <param name="nChildProcSequence">引擎序列</param>
        /// <param name="sOperateKey">操作键(例如设备IP+端口，设备唯一ID)</param>
        /// <param name="nCmdSequence">指令序列</param>
        /// <param name="nTimeOutMillSecs">超时时间</param>
        /// <param name="objRespContent">响应数据</param>
        /// <returns></returns>
        public bool WaitProtocolResponse(PrivProtocolSdkCmdEx nCmdType, SDKDefinedDevType nDevType, int nChildProcSequence,
            string sOperateKey, ulong nCmdSequence, int nTimeOutMillSecs, out object objRespContent)
        {
            // Rebuilds the connection key and operate key the same way SendProtocolMessage did, so
            // callers must pass the same command type, child sequence and operate key. The
            // deadline is counted from this call, not from the send.
            bool bIsSuccess = false;
            objRespContent = null;
            try
            {
                //管道连接key
                string sPipeConnKey = IVYTranslateProtocol.GetChildConnKey(nChildProcSequence);
                //引擎命令操作key
                string sCmdOperateKey = IVYTranslateProtocol.GetCmdOperateKey(sPipeConnKey, sOperateKey, nCmdType);

                if (StringHelper.IsEmpty(ref sCmdOperateKey))
                {
                    //key是空值
                    return bIsSuccess;
                }

                //查找设备key的返回对象
                switch (_nPipeType)
                {
                    case PipeType.LivePipe:
                        {
                            // The live dictionary is not null-checked here. It exists because the
                            // constructor creates it for live pipes, and this case runs only for
                            // them.
                            if (!_dicLiveRespDatas.ContainsKey(sCmdOperateKey))
                            {
                                //不存在设备key操作的返回寄存句柄类
                                return bIsSuccess;
                            }

                            PipeLiveRespDatas objPipeLiveRespDatas = _dicLiveRespDatas[sCmdOperateKey];
                            if (objPipeLiveRespDatas == null)
                            {
                                //回话响应结果寄存器不存在
                                break;
                            }

                            // Even a zero or negative timeout still allows one wait step, because
                            // WaitLiveResp waits before it checks the deadline.
                            DateTime waitTime = DateTime.Now.AddMilliseconds(nTimeOutMillSecs);
                            if (!WaitLiveResp(nCmdType, ref waitTime, ref objPipeLiveRespDatas))
                            {
                                //等待实况响应超时
                                return bIsSuccess;
                            }

                            // Stream replies are taken off the queue one at a time. Other replies
                            // are read from the single slot, which is then cleared so the same
                            // reply is not handed out twice.
                            if (nCmdType is PrivProtocolSdkCmdEx.GetStream or PrivProtocolSdkCmdEx.GetRawStream)
                            {
                                //取流命令
                                objPipeLiveRespDatas._queueLiveStreamContents.TryDequeue(out objRespContent);
                            }
                            else
                            {
                                //实时取视频的结果
                                //取完数据后，释放结果指针
                                objRespContent = objPipeLiveRespDatas._objLiveContent;
                                objPipeLiveRespDatas._objLiveContent = null;
                            }
                        }
                        break;
                    case PipeType.PlaybackPipe:
                        {
                            //等待结果
                            DateTime waitTime = DateTime.Now.AddMilliseconds(nTimeOutMillSecs);

                            if (!_dicPlaybackRespDatas.ContainsKey(sCmdOperateKey))
                            {
                                //不存在设备key操作的返回寄存句柄类
                                return bIsSuccess;
                            }

                            if (nCmdType is PrivProtocolSdkCmdEx.GetPlaybackStream or PrivProtocolSdkCmdEx.GetPlaybackRawStream)
                            {
                                //取出来立刻销毁，取出来的时候没有对数据copy，就是取的原始内存中的数据
                                PipePlaybackRespDatas objPipeLiveRespDatas = _dicPlaybackRespDatas[sCmdOperateKey];
                                if (!WaitPlaybackStreamResp(nCmdType, ref waitTime, ref objPipeLiveRespDatas))
                                {
                                    //等待回放流响应超时
                                    return bIsSuccess;
                                }

                                // The entry is looked up again after the wait. If it was removed
                                // during the wait, the indexer throws and the method returns
                                // false.
                                PipePlaybackRespDatas objPipePlaybackRespDatas = _dicPlaybackRespDatas[sCmdOperateKey];
                                if (objPipePlaybackRespDatas != null)
                                {
                                    //释放结果key值
                                    objPipePlaybackRespDatas._queuePlaybackStreamContents.TryDequeue(out objRespContent);
                                }
                            }
                            else
                            {
                                //实例化命令数据结果
                                ref ConcurrentDictionary<ulong, PipeOneCmdRespData> dicPipeCmdRespDatas = ref _dicPlaybackRespDatas[sCmdOperateKey].dicRespContents;
                                // Non-stream playback commands wait on their per-sequence slot in
                                // the same way as packet commands.
                                if (!WaitCmdRespBySequence(_nPipeType, nCmdSequence,
                                        nCmdType, ref waitTime,
                                        ref dicPipeCmdRespDatas, out objRespContent))
                                {
                                    //等待指令响应超时
                                    return bIsSuccess;
                                }

                            }
                        }
                        break;
                    case PipeType.CmdPipe:
                    default:
                        {
                            //等待结果
                            DateTime waitTime = DateTime.Now.AddMilliseconds(nTimeOutMillSecs);

                            if (!_dicCommRespDatas.ContainsKey(sCmdOperateKey))
                            {
                                //不存在设备key操作的返回寄存句柄类
                                return bIsSuccess;
                            }

                            //实例化命令数据结果
                            ref ConcurrentDictionary<ulong, PipeOneCmdRespData> dicPipeCmdRespDatas = ref _dicCommRespDatas[sCmdOperateKey].dicRespContents;
                            // Packet commands always wait on the per-sequence slot that
                            // EnsureCommMsgDictionary created for nCmdSequence.
                            if (!WaitCmdRespBySequence(_nPipeType, nCmdSequence,
                                    nCmdType, ref waitTime,
                                    ref dicPipeCmdRespDatas, out objRespContent))
                            {
                                //等待指令响应超时
                                return bIsSuccess;
                            }
                        }
                        break;
                }

                //标记成功
                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// 子进程管道消息
        /// </summary>
        /// <param name="objClientConnection">客户端管道连接对象</param>
        /// <param name="byteMessage">消息字节数组</param>
        private void OnChildProcMsg(in NamedPipeConnection<byte[], byte[]> objClientConnection,
            in byte[] byteMessage)
        {
            // Runs on pipe callback threads for every incoming message. Each message first goes
            // through the handshake check. It is processed further only if it was not a ClientID
            // reply and came from a registered connection.
            try
            {
                //确保管道连接存在
                EnsurePipeConnection(in byteMessage, in objClientConnection, out bool bIsResponseClientID);
                if (bIsResponseClientID)
                {
                    //是响应消息
                    return;
                }

                //只处理已经登记的引擎管道连接发来的消息
                if (_dicChildProcPipeConn == null || !_dicChildProcPipeConn.Values.Contains(objClientConnection))
                {
                    // Messages from connections not in the table are dropped here, for example
                    // from a child that connected but has not finished the handshake.
                    return;
                }

                //序列化连接类型
                object objTransConn =
                    IVYTranslateProtocol.TransRespArrayToProtocol(in byteMessage, out IVYPrivProtocolHead stuPrivProtocolHead);

                //子进程主推回调
                if (stuPrivProtocolHead.nCmd == PrivProtocolCmd.WebSelfPush)
                {
                    // Messages the child pushes on its own are not replies to a pending wait. They
                    // go to ProcMsgPushedManager and never touch the response dictionaries.
                    ProcMsgPushedManager.AnalysisMsgFromChildPushed(ref stuPrivProtocolHead, ref objTransConn);
                    return;
                }

                //判断是否为协议指令错误
                if (stuPrivProtocolHead.nCmd is not (PrivProtocolCmd.SDKCallEx or PrivProtocolCmd.WebAppCall))
                {
                    // Only SDKCallEx and WebAppCall headers are treated as replies, and any other
                    // command type is ignored.
                    return;
                }

                //根据管道类型匹配字典
                switch (_nPipeType)
                {
                    case PipeType.LivePipe:
                        {
                            //设置实况命令返回的数据
                            SetLiveResponse(ref stuPrivProtocolHead, ref objTransConn);
                        }
                        break;
                    case PipeType.PlaybackPipe:
                        {
                            //设置回放命令返回的数据
                            SetPlaybackResponse(ref stuPrivProtocolHead, ref objTransConn);
                        }
                        break;
                    case PipeType.CmdPipe:
                    default:
                        {
                            //设置封包命令返回的数据
                            SetCmdResponse(ref stuPrivProtocolHead, ref objTransConn);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 根据子指令序列值，设置指令返回数据
        /// </summary>
        /// <param name="sCmdKey">写入连接数据字典的key</param>
        /// <param name="nCmdSequence">子指令序列值</param>
        /// <param name="objRespContent">响应数据</param>
        /// <param name="objRespDatas">子指令返回数据集合</param>
        private void SetCmdRespBySequence(string sCmdKey, ulong nCmdSequence,
            ref object objRespContent,
            ref ConcurrentDictionary<ulong, PipeOneCmdRespData> objRespDatas)
        {
            // Fills a slot only if a sender created it. A reply whose sequence has no slot,
            // because it was already consumed, timed out or pruned, is discarded.
            try
            {
                if (objRespDatas == null || !objRespDatas.ContainsKey(nCmdSequence))
                {
                    //不存在这个子指令序列响应通道
                    return;
                }

                //实例化命令数据结果
                objRespDatas[nCmdSequence]._objRespContent = objRespContent;
                //标记结果事件有结果
                objRespDatas[nCmdSequence]._objRespEvent.Set();

                // Once the table holds more than 15 slots, every slot whose sequence is more than
                // 10 away from the current one is removed. For example, with slots 85 to 100 and a
                // reply for 100, slots 85 to 89 go and 90 to 100 stay. The difference is taken as
                // unsigned, cast to long and made absolute, so 100 minus 101 counts as 1.
                if (objRespDatas.Count > 15)
                {
                    foreach (var kv in objRespDatas)
                    {
                        if (Math.Abs((long)(nCmdSequence - kv.Key)) <= 10)
                        {
                            //当前序列与字典序列的差值在保留范围内
                            continue;
                        }

                        objRespDatas.TryRemove(kv.Key, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置封包返回的数据
        /// </summary>
        /// <param name="objRespHead">返回消息协议头</param>
        /// <param name="objRespContent">返回消息协议结构体</param>
        private void SetCmdResponse(ref IVYPrivProtocolHead objRespHead, ref object objRespContent)
        {
            // The key is rebuilt from the reply header's child sequence, operate key and command
            // type. It matches only if the child echoes the values the sender used in
            // SendProtocolMessage, and the header's nSequence then picks the slot.
            try
            {
                //获取写入连接数据字典的key
                string sCmdKey = IVYTranslateProtocol.GetCmdOperateKey(
                    IVYTranslateProtocol.GetChildConnKey(objRespHead.nChildProcSequence), objRespHead.szOperateKey,
                    objRespHead.nSdkCmdEx);
                if (StringHelper.IsEmpty(ref sCmdKey))
                {
                    //key是空值
                    return;
                }

                //在没有该命令字典key的情况下
                if (_dicCommRespDatas == null || !_dicCommRespDatas.ContainsKey(sCmdKey))
                {
                    // A reply for a key with no entry, for example after a disconnect or Dispose
                    // cleared it, is dropped.
                    return;
                }

                //非实况数据，根据子指令序列值，设置指令返回数据
                ref ConcurrentDictionary<ulong, PipeOneCmdRespData> objRespDatas = ref _dicCommRespDatas[sCmdKey].dicRespContents;
                SetCmdRespBySequence(sCmdKey, objRespHead.nSequence, ref objRespContent, ref objRespDatas);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置实况返回的数据
        /// </summary>
        /// <param name="objRespHead">返回消息协议头</param>
        /// <param name="objRespContent">返回消息协议结构体</param>
        private void SetLiveResponse(ref IVYPrivProtocolHead objRespHead, ref object objRespContent)
        {
            try
            {
                //获取写入连接数据字典的key
                string sCmdKey = IVYTranslateProtocol.GetCmdOperateKey(
                    IVYTranslateProtocol.GetChildConnKey(objRespHead.nChildProcSequence), objRespHead.szOperateKey,
                    objRespHead.nSdkCmdEx);
                if (StringHelper.IsEmpty(ref sCmdKey))
                {
                    //key是空值
                    return;
                }
                
                //在没有该命令字典key的情况下
                if (_dicLiveRespDatas == null || !_dicLiveRespDatas.ContainsKey(sCmdKey))
                {
                    return;
                }

                // Stream packets are queued and the semaphore is released once per packet, so
                // waiters can take exactly as many packets as arrived. Other replies overwrite the
                // single slot, so if two arrive before the waiter reads, only the later one is
                // seen.
                if (objRespHead.nSdkCmdEx is PrivProtocolSdkCmdEx.GetStream or PrivProtocolSdkCmdEx.GetRawStream)
                {
                    //取流命令
                    _dicLiveRespDatas[sCmdKey]._queueLiveStreamContents.Enqueue(objRespContent);
                    _dicLiveRespDatas[sCmdKey]._objStreamsSemaphore.Release();
                }
                else
                {
                    //实时取视频的结果
                    _dicLiveRespDatas[sCmdKey]._objLiveContent = objRespContent;
                    //监听实况命令返回事件
                    _dicLiveRespDatas[sCmdKey]._objRespLiveCmdEvent.Set();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置回放返回的数据
        /// </summary>
        /// <param name="objRespHead">返回消息协议头</param>
        /// <param name="objRespContent">返回消息协议结构体</param>
        private void SetPlaybackResponse(ref IVYPrivProtocolHead objRespHead, ref object objRespContent)
        {
            try
            {
                //获取写入连接数据字典的key
                string sCmdKey = IVYTranslateProtocol.GetCmdOperateKey(
                    IVYTranslateProtocol.GetChildConnKey(objRespHead.nChildProcSequence), objRespHead.szOperateKey,
                    objRespHead.nSdkCmdEx);
                if (StringHelper.IsEmpty(ref sCmdKey))
                {
                    //key是空值
                    return;
                }

                //在没有该命令字典key的情况下
                if (_dicPlaybackRespDatas == null || !_dicPlaybackRespDatas.ContainsKey(sCmdKey))
                {
                    return;
                }

                //这是视频流消息
                if (objRespHead.nSdkCmdEx is PrivProtocolSdkCmdEx.GetPlaybackStream or PrivProtocolSdkCmdEx.GetPlaybackRawStream)
                {
                    // Stream packets are queued with one semaphore release each and return here.
                    // They never touch the per-sequence slots.
                    _dicPlaybackRespDatas[sCmdKey]._queuePlaybackStreamContents.Enqueue(objRespContent);
                    _dicPlaybackRespDatas[sCmdKey].objRespSemaphore.Release();
                    return;
                }

                //根据子指令序列值，设置指令返回数据
                ref ConcurrentDictionary<ulong, PipeOneCmdRespData> objRespDatas = ref _dicPlaybackRespDatas[sCmdKey].dicRespContents;
                // Non-stream playback replies use the same sequence slots and pruning as packet
                // commands.
                SetCmdRespBySequence(sCmdKey, objRespHead.nSequence, ref objRespContent, ref objRespDatas);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

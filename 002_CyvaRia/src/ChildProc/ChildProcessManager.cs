/*
 * Starts helper child processes, hands each one its start-up parameters over an anonymous pipe,
 * then watches them and relays protocol messages to them. A request comes in through
 * EnsureSDKChildProcess or EnsureCommonChildProcess. It waits in IsCanProceed until the singleton
 * manager is initialised and is then routed to the SDK or common manager.
 * CreateProcessInChildManager starts the executable under a mutex, queues its parameters for a
 * worker thread that writes them line by line, and waits until that worker reports the child read
 * them all. State lives in static fields shared by every instance: the sequence counter, pipe
 * stamp and names, read flags, creator queue, running-state table and expiring access keys. A
 * second worker re-checks tracked children about every five seconds.
 */
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

/// <summary>
/// 子程序-->SDK客户端，或者SDK协议解析
/// </summary>
namespace CyvaRia.ChildProc
{
    /// <summary>
    /// Instances only hold the communicator; the rest of the state and logic is static, and the
    /// instance used is the one reached through ChildProcessManagerSingleton.
    /// </summary>
    public class ChildProcessManager
    {
        /// <summary>
        /// Sequence value meaning no child. Creation outputs it until a sequence is drawn, and
        /// SendPrivProtocolMsg refuses it. Real sequences start at 1 from GetProcessSequence.
        /// </summary>
        public const int _nErrorProcIndex = -1;
        private const int _nCreateTaskBlockMaxTimeoutToRecoverMins = 2;


        #region Private Fields
        /// <summary>
        /// Static, so it is shared by every instance. Once the first IniteManager call succeeds it
        /// stays true, and later IniteManager calls return at once.
        /// </summary>
        private static bool _bHasInited = false;
        /// <summary>
        /// Only incremented in GetProcessSequence, which is reached while _objProcSequenceMutex is
        /// held, so each created child gets a distinct number.
        /// </summary>
        private static int _nChildProcessSequence = 0;  //子进程序列号.
        /// <summary>
        /// Serialises CreateProcessInChildManager, so only one child is started and handed its
        /// parameters at a time.
        /// </summary>
        private static Mutex _objProcSequenceMutex = new Mutex();
        /// <summary>
        /// 客户端对应连接子进程的PipeId
        /// </summary>
        private static string _sPipeStartupTime = string.Empty;
        /// <summary>
        /// Filled from the communicator. WritePipeToClientSync reads indices 0 to 5, so it needs at
        /// least six entries: the first three are joined with '+' for SDK children, and 3, 4 and 5
        /// go to LocalPbProc, WebApp and DataAgent children.
        /// </summary>
        private static List<string> _listPassChildProcPipeNames = null;
        // 创建进程输出参数至Client端，Wait时长
        private static ThreadQueueCommonLazyInstance _objWaitClientReadPipeSync = null;
        // 异步检测进程未知异常结束.
        private static ThreadQueueCommonLazyInstance _objEnsureProcRunAsync = null;
        /// <summary>
        /// Maps each process to its running flag. An entry is added as true when a child is
        /// created, set false by HandleEnsureProcRunning when the child is gone or unresponsive,
        /// and removed by CheckIfChildProcIsRunning once it reads false.
        /// </summary>
        private static ConcurrentDictionary<Process, bool> _dicIsProcRunningOK = null;
        //创建子进程等客户端-->等获取传输构建参数_另外检测参数传输时Client ReadPie已正确
        private static ConcurrentDictionary<int, bool> _dicChildReadPipeFlag = null;
        /// <summary>
        /// Key:访问VMS+数据的Key(为了安全，30秒过期); Value: 过期时间.
        /// </summary>
        private static ConcurrentDictionary<string, DateTime> _dicProcAccessVMSKeys = null;
        /// <summary>
        /// Hands work from the creating thread to the WritePipeToClientSync worker. Each creation
        /// enqueues one entry and starts one worker run, which dequeues one entry.
        /// </summary>
        private static ConcurrentQueue<ChildProcCreatorParam> _dicChildProcCreatorParams = null;
#endregion
        private ChildProcCommunicator _objChildCommunicator;
        /// <summary>
        /// Set to now by the constructor and again by IniteManager. It feeds the pipe stamp and is
        /// passed by reference to the communicator.
        /// </summary>
        DateTime _objPipeNameAddTime;
        /// <summary>
        /// Initialisation errors go to ExceptionHelper and leave _bHasInited false, so IsInited
        /// stays false and IsCanProceed eventually times out.
        /// </summary>
        public ChildProcessManager()
        {            
            _objPipeNameAddTime = DateTime.Now;
            try
            {
                if (IniteManager())
                {
                    _bHasInited = true;
                }
            }
            catch (Exception ex){ ExceptionHelper.ExceptionParser(false, ref ex, true);}
        }


        private bool IniteManager()
        {
            bool bResp = false;
            try
            {
                // 当前进程连接子进程有个计数清空时间节点
                if (_bHasInited == true) { return true; }
                _objPipeNameAddTime = DateTime.Now;
                // 每次启动SDK的PIPE名称是一样的.
                // [每次开启一个新页面进程，PIPE主程序连接时间需要保证一致]   
                _sPipeStartupTime = _objPipeNameAddTime.ToString("yyyyMMdd_HHmmss");
                LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog, "Client Process Build Time: ", _objPipeNameAddTime.Ticks <= 0 ? "Empty" : "Value");
                // The communicator gets the same time value by reference and then supplies the
                // pipe names that children are told to use.
                _objChildCommunicator = new ChildProcCommunicator(ref _objPipeNameAddTime);
                _listPassChildProcPipeNames = _objChildCommunicator.GetPassChildPipeNames();
                bResp = true;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

            return bResp;
        }

        /// <summary>
        /// 保证类的方法被调用的时候，准备好了
        /// </summary>
        /// <returns></returns>
        private bool IsInited()
        {
            try
            {
                // All three must hold: the static flag is set, this instance has a communicator,
                // and that communicator reports it has been created at least once.
                return _bHasInited && _objChildCommunicator != null && _objChildCommunicator.HasCreateCommunicatorOnce();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return false;
        }
        public static string GetPipeStartupTime()
        {
            return _sPipeStartupTime;
        }
        private static int GetProcessSequence()
        {
            int nLastId = 0;
            try
            {
                // Pre-increment returns the new value: a counter at 0 becomes 1, and 1 is
                // returned.
                nLastId = ++_nChildProcessSequence;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog, "New Client Process Sequence Generated", DateTime.Now.ToString(), nLastId);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return nLastId;
        }


        #region Called
        /// <summary>
        /// The CommonChildProcType passed on is fixed to PbWnd1; only the common branch of
        /// EnsureChildProcess uses it.
        /// </summary>
        public static void EnsureSDKChildProcess(
            SDKDefinedDevType nDevFactory,
            VMSDevType nDevType,
            bool bIsStopChildProcessCMD,
            string sDevUniqueKeyAsChildProcKey)
        {
            try
            { EnsureChildProcess(PrivChildProcType.SDKProc, nDevFactory, nDevType, CommonChildProcType.PbWnd1, bIsStopChildProcessCMD, sDevUniqueKeyAsChildProcKey, out _); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        public static void EnsureCommonChildProcess(PrivChildProcType nProcType, CommonChildProcType nChildProcFlag,
            bool bIsStopChildProcessCMD, out Process objPbChanProc)
        {
            // objPbChanProc stays null when the manager isn't ready, when the type has no branch,
            // or on error. Otherwise it is whatever CommChildProcessManager hands back.
            objPbChanProc = null;
            try
            {
                EnsureChildProcess(nProcType, SDKDefinedDevType.COMMON,
                    VMSDevType.NONE, nChildProcFlag, bIsStopChildProcessCMD, "", out objPbChanProc);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        #endregion

        #region Private



        private static ChildProcessManager GetChildProcessManager()
        {
            try
            {
                // The pre-decrement allows at most nine passes. A pass only repeats, after 100 ms,
                // when reading the singleton throws; a null instance returns null at once.
                int nLoopWaits = 10;
                while ((--nLoopWaits) > 0)
                {
                    try
                    {
                        if (ChildProcessManagerSingleton.Instance == null ||
                            ChildProcessManagerSingleton.Instance._objChildProcessManager == null)
                        {
                            return null;
                        }
                        return ChildProcessManagerSingleton.Instance._objChildProcessManager;
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

                    Thread.Sleep(100);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return null;
        }

        private static bool IsCanProceed()
        {
            try
            {
                // Nothing new is started once the main process is quitting.
                if (GlobalDefines._bIsMainProcessQuitFlag)
                    return false;

                bool bHasWait = false;
                bool bNotTimeout = true;
                // With nLoop at 15, the fifteenth failed check breaks out. A manager that never
                // initialises is therefore given 14 waits of 500 ms, about 7 seconds, before false
                // is returned.
                int nLoop = 15;
                while (true)
                {
                    if (GetChildProcessManager() == null ||
                        GetChildProcessManager().IsInited() == false)
                    {
                        if ((--nLoop) <= 0)
                        {
                            bNotTimeout = false;
                            break;
                        }
                        bHasWait = true;
                        Thread.Sleep(500);
                        continue;
                    }
                    break;
                }

                // After any wait, one more 500 ms pause follows before success is reported.
                if (bHasWait) Thread.Sleep(500);
                if (bNotTimeout == false)
                {
                    LogHelper.WriteDebugLog(1, LogWriteFilter._nChildInterfaceDebugLog, "Client Manager not inited, wait timeout"); return false;
                }
                return true;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

            return false;
        }

        public static bool DeleteDeviceFromChildProcess(
            SDKDefinedDevType nDevFactory,
            VMSDevType nDevType,
            String sDevUniqueKey)
        {
            // Returns false in every case; the outcome of the SdkChildProcessManager call is not
            // passed back to the caller.
            bool bResp = false;
            try
            {
                SdkChildProcessManager.DeleteDeviceFromChildProcess(nDevFactory, nDevType, sDevUniqueKey);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }


        private static void EnsureChildProcess(PrivChildProcType nChildProcType,
            SDKDefinedDevType nDevFactory,
            VMSDevType nDevType, CommonChildProcType nChildProcFlag,
            bool bIsStopChildProcessCMD,
            string sChildProcUniqueKey, out Process objChildProcess)
        {
            objChildProcess = null;
            try
            {
                // Blocks up to about 7 seconds in IsCanProceed. If the manager is still not ready,
                // the request is dropped without an error.
                if (!IsCanProceed())
                {
                    return;
                }

                // Types without a case do nothing. objChildProcess is only set by the common
                // branch.
                switch (nChildProcType)
                {
                    case PrivChildProcType.SDKProc:
                        SdkChildProcessManager.IntervalEnsureChildProcess(nDevFactory, nDevType, bIsStopChildProcessCMD, sChildProcUniqueKey);
                        break;
                    case PrivChildProcType.LocalPbProc:
                    case PrivChildProcType.WebApp:
                    case PrivChildProcType.DataAgent:
                        CommChildProcessManager.IntervalEnsureChildProcess(nChildProcFlag, bIsStopChildProcessCMD, out objChildProcess);
                        break;

                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        #endregion
        public static bool SendPrivProtocolMsg(PrivProtocolSdkCmdEx nCmdType,
            SDKDefinedDevType nDevType,
            int nDevToProcSequence,
            String sChildProcId,
            String sDevOperateKey,
            ulong nCmdSequence,
            ref byte[] byteIVYPrivReqDatas,
            int nTimeOutMillSecs, out object objRespContent)
        {
            objRespContent = null;
            bool bResp = false;
            try
            {
                if (GetChildProcessManager() == null) { return bResp; }
                // Rejects a device whose sequence is _nErrorProcIndex, meaning no child was
                // created for it, before the communicator is reached.
                if (nDevToProcSequence == ChildProcessManager._nErrorProcIndex) { return bResp; }
                // Goes through the singleton's instance, which is the same property
                // GetChildProcessManager read just above.
                bResp = ChildProcessManagerSingleton.Instance._objChildProcessManager.SendPrivteProtocolMsg(nCmdType,
                        nDevType, nDevToProcSequence, sChildProcId, sDevOperateKey, nCmdSequence, ref byteIVYPrivReqDatas,
                        nTimeOutMillSecs, out objRespContent);

            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }

        bool SendPrivteProtocolMsg(PrivProtocolSdkCmdEx nCmdType,
            SDKDefinedDevType nDevType,
            int nDevToProcSequence,
            String sChildProcId,
            String sDevOperateKey,
            ulong nCmdSequence,
            ref byte[] byteIVYPrivReqDatas,
            int nTimeOutMillSecs, out object objRespContent)
        {
            objRespContent = null;
            bool bResp = false;

            try
            {
                // Builds the communicator on first use through IniteManager, which only does so
                // while _bHasInited is false.
                if (_objChildCommunicator == null)
                {
                    //完成IsChildProcessInited()需要的内容. 
                    IniteManager();
                }
                bResp = _objChildCommunicator.SendPrivProtocolMsg(nCmdType, nDevType, nDevToProcSequence,
                    sChildProcId, sDevOperateKey, nCmdSequence, ref byteIVYPrivReqDatas,
                    nTimeOutMillSecs, out objRespContent);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }
        private static void RemoveChildProcInEnsureDic(ref Process objChildProcess)
        {
            try
            {
                // The Process object is the key, so the same object that was registered at
                // creation must be passed.
                if (_dicIsProcRunningOK == null) return;
                if (!_dicIsProcRunningOK.ContainsKey(objChildProcess)) return;
                _dicIsProcRunningOK.TryRemove(objChildProcess, out _);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }


        /// <summary>
        /// 检测子进程是否未知退出
        /// </summary>
        /// <param name="bIsSDKChild"></param>
        /// <param name="bIsFirstCreate"></param>
        /// <param name="objChildProcess"></param>
        /// <returns></returns>
        public static bool CheckIfChildProcIsRunning(
            bool bIsSDKChild,
            ref bool bIsFirstCreate,
            ref Process objChildProcess)
        {
            bool bResp = false;
            try
            {
                // Starts the background monitor through the lazy instance held in
                // _objEnsureProcRunAsync. The flag read below is the one that monitor last wrote,
                // refreshed about every five seconds.
                ThreadQueueCommonLazyInstance.StartTask(
                        ThreadCallBackThreadType.ALONE,
                        EnsureProcRunningAsync, ref _objEnsureProcRunAsync,
                        ThreadCallBackType.CallBackFun1);

                if (_dicIsProcRunningOK == null) return false;
                // An untracked process reports false; this includes one already removed after a
                // false read.
                if (!_dicIsProcRunningOK.ContainsKey(objChildProcess)) return false;
                // While the main process is quitting, a tracked child reports true without its
                // flag being read.
                if (GlobalDefines._bIsMainProcessQuitFlag) return true;

                bResp = _dicIsProcRunningOK[objChildProcess];
                // A false result is returned once and the entry is then removed, so later calls
                // for that process take the untracked path above.
                if (!bResp) RemoveChildProcInEnsureDic(ref objChildProcess);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }
        private static void EnsureProcRunningAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                DateTime timeNext = DateTime.Now;
                while (true)
                {
                    // The quit flag is the loop's only normal exit, so the worker otherwise runs
                    // for the life of the process.
                    if (GlobalDefines._bIsMainProcessQuitFlag) return;
                    try
                    {
                        try
                        {
                            // The finally sleeps one second even after continue, so the loop wakes
                            // every second but only checks once timeNext has passed. Checks
                            // therefore run about every five to six seconds.
                            if (timeNext.CompareTo(DateTime.Now) > 0)
                                continue;
                            timeNext = DateTime.Now.AddSeconds(5);
                            HandleEnsureProcRunning();
                        }
                        catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
                    }
                    finally { Thread.Sleep(1000); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }

        private static void HandleEnsureProcRunning()
        {
            try
            {
                if (_dicIsProcRunningOK == null || _dicIsProcRunningOK.Count <= 0) { return; }
                // Takes one snapshot of all processes per check, and each tracked child is matched
                // against it by process id.
                Process[] localAll = Process.GetProcesses();
                ConcurrentDictionary<Process, bool> dicTmpRunning = new ConcurrentDictionary<Process, bool>();
                foreach (Process item in localAll)
                {
                    // Entries named System or Idle are skipped before any matching.
                    if (StringHelper.Compare(item.ProcessName, "System", true) ||
                        StringHelper.Compare(item.ProcessName, "Idle", true)) { continue; }

                    foreach (KeyValuePair<Process, bool> focusItem in _dicIsProcRunningOK)
                    {
                        try
                        {
                            Process focusProc = focusItem.Key;
                            // A tracked child that has exited never reaches dicTmpRunning, so the
                            // second pass marks it false.
                            if (focusProc.HasExited) { continue; }
                            if (item.Id != focusProc.Id) { continue; }
                            //已经正常 (Mono always reports Responding false, so there it is not asked)
                            if ((item.Responding || Environment.OSVersion.Platform == PlatformID.Unix) && item.VirtualMemorySize64 > 0)
                            {
                                dicTmpRunning.TryAdd(focusItem.Key, true);
                                break;
                            }
                            //异常
                            item.Kill();
                            break;
                        }
                        catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
                    }
                }

                // Every tracked child not confirmed in this pass is set to false. Nothing here
                // sets an entry back to true.
                foreach (KeyValuePair<Process, bool> focusItem in _dicIsProcRunningOK)
                {
                    try
                    {
                        if (dicTmpRunning.ContainsKey(focusItem.Key)) { continue; }
                        _dicIsProcRunningOK[focusItem.Key] = false;
                        LogHelper.WriteDebugLog(1, LogWriteFilter._nChildInterfaceDebugLog, "Ensure Proc Fun Cannot Find:" + focusItem.Key.Id);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        private static void GenerateNewWaitPipeFlag(int nChildProcSequence)
        {
            try
            {
                if (_dicChildReadPipeFlag == null)
                {
                    _dicChildReadPipeFlag = new ConcurrentDictionary<int, bool>();
                }
                // Creates the flag as false, or resets an existing entry to false, so the wait for
                // this sequence starts afresh.
                if (!_dicChildReadPipeFlag.ContainsKey(nChildProcSequence))
                {
                    _dicChildReadPipeFlag.TryAdd(nChildProcSequence, false);
                }
                else
                {
                    _dicChildReadPipeFlag[nChildProcSequence] = false;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }

        private static void WritePipeToClientSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                // Each run handles a single queued entry; a run that finds nothing queued just
                // returns.
                if (_dicChildProcCreatorParams == null || _dicChildProcCreatorParams.Count <= 0)
                { return; }
                ChildProcCreatorParam focusItem;
                _dicChildProcCreatorParams.TryDequeue(out focusItem);
                // Disposing the writer also disposes the pipe stream it wraps, closing the write
                // end once all lines are sent.
                using (StreamWriter sr = new StreamWriter(focusItem._objNewPipeServer))
                {
                    try
                    {
                        string sAESB64Content = string.Empty;
                        string sContent = string.Empty;
                        sr.AutoFlush = true;
                        //开始：客户端及SDK的子进程不是同一个Pipe名称 及生成方式.
                        sr.WriteLine("Params+");
                        // Each WaitForPipeDrainEx blocks until the child has read the line, so
                        // this worker moves at the child's pace.
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        // The first encrypted line is the child type as its integer value.
                        sContent = ((int)focusItem._objNewProcParam.nChildProcType).ToString();
                        sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(sContent)), IVYProtocolDefines.GetFVStringA());
                        sr.WriteLine(sAESB64Content);
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        // Next come the child's name and then the shared pipe start-up stamp.
                        sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(focusItem._sNewSdkChildProcName)), IVYProtocolDefines.GetFVStringA());
                        sr.WriteLine(sAESB64Content);
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(_sPipeStartupTime)), IVYProtocolDefines.GetFVStringA());
                        sr.WriteLine(sAESB64Content);
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        // A type outside the four cases below is sent an empty pipe name.
                        string sPipeName = string.Empty;
                        //SDK,LocalPbProc,WebApp,DataAgent
                        switch (focusItem._objNewProcParam.nChildProcType)
                        {
                            case PrivChildProcType.SDKProc:
                                sPipeName = _listPassChildProcPipeNames[0] + "+" + _listPassChildProcPipeNames[1] + "+" + _listPassChildProcPipeNames[2];
                                break;
                            case PrivChildProcType.LocalPbProc: sPipeName = _listPassChildProcPipeNames[3]; break;
                            case PrivChildProcType.WebApp: sPipeName = _listPassChildProcPipeNames[4]; break;
                            case PrivChildProcType.DataAgent: sPipeName = _listPassChildProcPipeNames[5]; break;
                        }

                        sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(sPipeName)), IVYProtocolDefines.GetFVStringA());
                        sr.WriteLine(sAESB64Content);
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        // Next come the device factory as an integer, then the debug log filter,
                        // then the child's sequence number.
                        sContent = ((int)focusItem._objNewProcParam.nSdkDevFactory).ToString();
                        sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(sContent)), IVYProtocolDefines.GetFVStringA());
                        sr.WriteLine(sAESB64Content);
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        sContent = GlobalDefines._nDebugLogWriteFilter.ToString();
                        sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(sContent)), IVYProtocolDefines.GetFVStringA());
                        sr.WriteLine(sAESB64Content);
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        sContent = focusItem._nNewChildProcSequence.ToString();
                        sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(sContent)), IVYProtocolDefines.GetFVStringA());
                        sr.WriteLine(sAESB64Content);
                        WaitForPipeDrainEx(focusItem._objNewPipeServer);

                        // Only LocalPbProc children get a ninth line, their window index, so the
                        // child side must read it for that type alone.
                        if (focusItem._objNewProcParam.nChildProcType == PrivChildProcType.LocalPbProc)
                        {
                            sContent = focusItem._objNewProcParam.nPbWndIndex.ToString();
                            sAESB64Content = AESHelper.Encrypt(StringHelper.ToBase64String(Encoding.Default.GetBytes(sContent)), IVYProtocolDefines.GetFVStringA());
                            sr.WriteLine(sAESB64Content);
                            WaitForPipeDrainEx(focusItem._objNewPipeServer);
                        }

                        // Set only after every line has gone through. An exception on the way
                        // skips it, so WaitClientReadPipe times out and the creator kills the
                        // child.
                        if (_dicChildReadPipeFlag.ContainsKey(focusItem._nNewChildProcSequence))
                        {
                            _dicChildReadPipeFlag[focusItem._nNewChildProcSequence] = true;
                        }
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }


        private static void WaitClientReadPipe(int nChildProcSequence, out bool bClientHasReadPipe)
        {
            bClientHasReadPipe = true;
            try
            {
                // A sequence with no flag entry counts as not read straight away.
                if (_dicChildReadPipeFlag == null ||
                    !_dicChildReadPipeFlag.ContainsKey(nChildProcSequence))
                {
                    bClientHasReadPipe = false;
                    return;
                }
                // Polls the flag once a second against a deadline 30 seconds out. A child that
                // never finishes reading gets about 30 seconds before bClientHasReadPipe turns
                // false.
                DateTime timeReadDeadline = DateTime.Now.AddSeconds(30);
                while (!_dicChildReadPipeFlag[nChildProcSequence])
                {
                    if (timeReadDeadline.CompareTo(DateTime.Now) > 0)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    bClientHasReadPipe = false;
                    break;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            finally
            {
                try
                {
                    // The entry is removed whatever the outcome, so each sequence is waited on
                    // only once.
                    if (_dicChildReadPipeFlag != null && _dicChildReadPipeFlag.ContainsKey(nChildProcSequence))
                    {
                        _dicChildReadPipeFlag.TryRemove(nChildProcSequence, out _);
                    }
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            }
        }


        /// <summary>
        /// 创建子进程[可能是SDK，可能是PB显示]，通过匿名Pipe通道传递参数信息
        /// </summary>
        /// <returns></returns>
        public static bool CreateProcessInChildManager(
            ChildProcessParams objCreateParams,
            string sChildProcCreator,
            string sChildProcName,
            out int nChildProcSequence,
            out Process objChildProcess)
        {
            bool bResp = false;
            nChildProcSequence = ChildProcessManager._nErrorProcIndex;
            objChildProcess = null;
            try
            {
                using (MutexHelper mutexHelper = new MutexHelper(ref _objProcSequenceMutex))
                {
                    // Waits at most 1 second for the creation mutex. On timeout, false is returned
                    // with sequence -1 and no process.
                    if (!mutexHelper.WaitOne(1000))
                    {
                        return bResp;
                    }
                    bResp = CreateChildProcessInMutex(
                        ref objCreateParams,
                        ref sChildProcCreator,
                        ref sChildProcName,
                        out nChildProcSequence,
                        out objChildProcess);
                }

            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }
        private static bool CreateChildProcessInMutex(
            ref ChildProcessParams objCreateParams,
            ref string sChildProcCreator,
            ref string sChildProcName,
            out int nChildProcSequence,
            out Process objChildProcess)
        {
            bool bResp = false;
            string sFullPathName = string.Empty;
            nChildProcSequence = ChildProcessManager._nErrorProcIndex;
            objChildProcess = null;
            try
            {
                // Nothing is started before the first manager has initialised, because until then
                // the pipe stamp is empty and the pipe name list is null.
                if (!_bHasInited)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog, "Child-Create should wait for inited", sChildProcName);
                    return bResp;
                }
                // Plain concatenation: sChildProcName is appended to the application path as
                // given.
                sFullPathName = GlobalDefines._sAppPath + sChildProcName;
                if (File.Exists(sFullPathName) == false)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog,
                        "Child No-Exists-File: ", ((int)(objCreateParams.nSdkDevFactory)).ToString(), sFullPathName);
                    return bResp;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

            try
            {
                bResp = CreateChildProcessInMutexEx(ref objCreateParams,
                    ref sChildProcCreator, ref sChildProcName, ref sFullPathName,
                    out nChildProcSequence, out objChildProcess);
                // The running-state table is created on the first creation attempt, and only a
                // successful child is added to it, as running.
                if (_dicIsProcRunningOK == null) { _dicIsProcRunningOK = new ConcurrentDictionary<Process, bool>(); }
                //检测子进程是否正常运行
                if (bResp && !_dicIsProcRunningOK.ContainsKey(objChildProcess))
                {
                    _dicIsProcRunningOK.TryAdd(objChildProcess, true);
                }
                if (bResp)
                {
                    LogHelper.WriteLog(0, "New Child: ",
                        ((int)(objCreateParams.nSdkDevFactory)).ToString(),
                        nChildProcSequence, sChildProcCreator, sFullPathName, objChildProcess.Id);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }
        private static bool CreateChildProcessInMutexEx(
            ref ChildProcessParams objCreateParams,
            ref string sDevUniqueKey,
            ref string sChildProcName,
            ref string sChildProcFullName,
            out int nChildProcSequence,
            out Process objChildProcess)
        {
            bool bResp = false;
            objChildProcess = null;
            nChildProcSequence = ChildProcessManager._nErrorProcIndex;
            try
            {
                objChildProcess = new Process();
                objChildProcess.StartInfo.FileName = sChildProcFullName;
                // The sequence is drawn and its read flag reset before the pipe is built, so the
                // flag exists when WaitClientReadPipe looks it up.
                nChildProcSequence = GetProcessSequence();
                GenerateNewWaitPipeFlag(nChildProcSequence);

                // The access key depends on the creation parameters and the new sequence. It is
                // registered only after the child has started and not exited.
                string sChildProcKey = IVYTranslateProtocol.GetChildAccessKey(ref objCreateParams, nChildProcSequence);
                // The pipe is write-only from this side, and its client handle is inheritable so
                // the started child can open the read end from the number in its arguments.
                using (AnonymousPipeServerStream objOutPipeServer = new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.Inheritable))
                {
                    try
                    {
                        // The handle string is parsed as a number, transformed by
                        // IVYProtocolDefines, and passed as the first argument, followed by the
                        // saved language after a space.
                        long lPipeHandle = Convert.ToInt64(objOutPipeServer.GetClientHandleAsString());
                        IVYProtocolDefines.TransformVMSAnonymousPipeToClient(ref lPipeHandle);
                        objChildProcess.StartInfo.Arguments = lPipeHandle.ToString().Trim() + " " + LocalConfigHelper._SavedLanguage;
                        // UseShellExecute is false for every type, which the handle inheritance
                        // needs; LocalPbProc also asks for a minimised window.
                        switch (objCreateParams.nChildProcType)
                        {
                            case PrivChildProcType.LocalPbProc:
                                objChildProcess.StartInfo.UseShellExecute = false;
                                objChildProcess.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                                break;
                            case PrivChildProcType.WebApp:
                                objChildProcess.StartInfo.UseShellExecute = false;
                                break;
                            default:
                                objChildProcess.StartInfo.UseShellExecute = false;
                                break;
                        }
                        objChildProcess.StartInfo.Verb = "runas";
                        // The pipe keys are read before the start, so keys the SDK makes for this
                        // run are in the environment the child inherits.
                        IVYProtocolDefines.GetFVStringA();
                        objChildProcess.Start();
                        // The local copy of the client handle is dropped after Start. From then on
                        // only the child holds the read end, so the pipe breaks if the child
                        // exits. Mono does not hand handles down to the child, which then opens
                        // the parent's copy; there it is dropped once the child has read.
                        if (Environment.OSVersion.Platform != PlatformID.Unix) objOutPipeServer.DisposeLocalCopyOfClientHandle();
                        // A child that has already exited counts as a failure, although its
                        // sequence number is still output.
                        if (objChildProcess.HasExited)
                        {
                            return bResp;
                        }

                        GenerateNewAccessKey(sChildProcKey);

                        if (_dicChildProcCreatorParams == null)
                        {
                            _dicChildProcCreatorParams = new ConcurrentQueue<ChildProcCreatorParam>();
                        }
                        if (_dicChildProcCreatorParams != null)
                        {
                            _dicChildProcCreatorParams.Enqueue(new ChildProcCreatorParam()
                            {
                                _objNewProcParam = objCreateParams,
                                _nNewChildProcSequence = nChildProcSequence,
                                _sNewSdkChildProcName = sChildProcName,
                                _objNewPipeServer = objOutPipeServer
                            });

                            // The worker writes the queued parameters while this thread blocks in
                            // WaitClientReadPipe, still holding the creation mutex.
                            ThreadQueueCommonLazyInstance.StartTask(
                            ThreadCallBackThreadType.ALONE,
                            WritePipeToClientSync,
                            ref _objWaitClientReadPipeSync,
                            ThreadCallBackType.CallBackFun1);
                            WaitClientReadPipe(nChildProcSequence, out bool bClientHasReadPipe);
                            objOutPipeServer.DisposeLocalCopyOfClientHandle();


                            // Success needs the child to have read every line within the wait.
                            // Otherwise the child is killed and false is returned, though
                            // objChildProcess still refers to it.
                            if (bClientHasReadPipe)
                            {
                                bResp = true;
                                LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog, "Child OK: ",
                                   ((int)(objCreateParams.nSdkDevFactory)).ToString(), sChildProcName);
                            }
                            else
                            {
                                objChildProcess.Kill();
                                LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog, "Child No Resp After Create: ",
                                   ((int)(objCreateParams.nSdkDevFactory)).ToString(), sChildProcName);
                            }
                        }


                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }
        /// <summary>
        /// 生成新的访问VMS的Key
        /// </summary>
        /// <param name="sChildKeyToAccessVMS"></param>
        private static void GenerateNewAccessKey(string sChildKeyToAccessVMS)
        {
            try
            {
                if (_dicProcAccessVMSKeys == null)
                {
                    _dicProcAccessVMSKeys = new ConcurrentDictionary<string, DateTime>();
                }
                if (_dicProcAccessVMSKeys == null) return;
                DateTime timeExpire = DateTime.Now.AddSeconds(ChildProcDefines._nChildKeyValidTimeoutSec);
                // A key that is already present gets a new expiry instead of a second entry. The
                // expiry is now plus ChildProcDefines._nChildKeyValidTimeoutSec.
                if (_dicProcAccessVMSKeys.ContainsKey(sChildKeyToAccessVMS))
                {
                    _dicProcAccessVMSKeys[sChildKeyToAccessVMS] = timeExpire;
                    return;
                }
                _dicProcAccessVMSKeys.TryAdd(sChildKeyToAccessVMS, timeExpire);
                return;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int ioctl(int nFd, int nRequest, out int nUnreadBytes);

        /// <summary>
        /// WaitForPipeDrain; where it is not supported (Mono) waits until the child has read what
        /// is in the pipe (FIONREAD), at most 30 seconds.
        /// </summary>
        private static void WaitForPipeDrainEx(AnonymousPipeServerStream objPipeServer)
        {
            try
            {
                // Exceptions other than PlatformNotSupportedException are not caught here and
                // reach the caller's handler, which ends the parameter transfer.
                objPipeServer.WaitForPipeDrain();
                return;
            }
            catch (PlatformNotSupportedException)
            {
            }

            try
            {
                int nFd = (int)objPipeServer.SafePipeHandle.DangerousGetHandle();
                DateTime objDeadline = DateTime.Now.AddSeconds(30);
                // Polls the unread byte count of the pipe's descriptor every 10 ms. It stops when
                // the count reaches zero, when ioctl fails, or after 30 seconds, whichever comes
                // first.
                while (ioctl(nFd, 0x541B, out int nUnreadBytes) == 0 && nUnreadBytes > 0 && DateTime.Now < objDeadline)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }

        public static bool ConsumeAccessKey(string sChildKeyToAccessVMS)
        {
            bool bResp = false;
            try
            {
                if (_dicProcAccessVMSKeys == null) return bResp;
                if (!_dicProcAccessVMSKeys.ContainsKey(sChildKeyToAccessVMS)) return bResp;
                // True only while the key is registered and its expiry is later than now. The
                // check leaves the key in place, so it can pass again until it expires.
                if (_dicProcAccessVMSKeys[sChildKeyToAccessVMS].CompareTo(DateTime.Now) > 0)
                {
                    bResp = true;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
            return bResp;
        }
    }
}

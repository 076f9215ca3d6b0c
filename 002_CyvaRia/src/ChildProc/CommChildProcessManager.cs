/*
 * Keeps at most one child process per CommonChildProcType in a static concurrent map, together
 * with the channel sequence number returned when that process was created.
 * IntervalEnsureChildProcess takes a process-local mutex, waiting up to 1000 ms, and then hands
 * off to EnsureChildProcessInMutex. That method reuses the stored process if the running check
 * passes. Otherwise it drops the entry and launches a new process through
 * ChildProcessManager.CreateProcessInChildManager, then records it with UpdatePbWndChanNProcToMap.
 * GetChildProcessIndex later turns a type, given as a numeric string, back into that stored
 * sequence. IsLegalClientID stands apart and only matches a client id against two executable
 * names.
 */
#pragma warning disable JSON001
#pragma warning disable JSON002
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Diagnostics;
using CyvaRia.Protocol.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.ChildProc
{
    public class CommChildProcessManager
    {
        /// <summary>
        /// Captured once, when the type is first initialized, so it holds the start time of the
        /// hosting process's use of this class rather than the time of any call.
        /// </summary>
        static readonly DateTime _objPipeNameAddTime = DateTime.Now;

        /// <summary>
        /// Used both as the accepted client id in IsLegalClientID and as the executable launched
        /// for every PbWnd1–PbWnd4 request, so all four playback types start the same program.
        /// </summary>
        const string _sPbWndChildProcName = "VMSLocalPb.exe";

        const string _sDataAgentWndChildProcName = "IVYDataAgent.exe";

        /// <summary>
        /// An unnamed Mutex, so it only serializes threads inside this process; it guards the
        /// check-remove-create sequence so two callers cannot launch the same type twice.
        /// </summary>
        static Mutex _objProcessMutex = new Mutex();

        /// <summary>
        /// Stays null until the first recorded creation; every reader checks for null first and
        /// treats it as "nothing stored".
        /// </summary>
        static ConcurrentDictionary<CommonChildProcType, CommonChildProcInfo> _dicCommProcMap = null;

        /// <summary>
        /// 标识是否是第一次创建，目的是防止VMSClient闪退后，父进程却能读取到数据，虽然未遇到这样的情况，但以防万一吧
        /// </summary>
        static bool _bIsFirstCreate = true;

        /// <summary>
        /// The value stored per type; UpdatePbWndChanNProcToMap mutates an existing instance in
        /// place, so any holder of the reference sees the new sequence and process.
        /// </summary>
        public class CommonChildProcInfo
        {
            /// <summary>
            /// 管道通道编号
            /// </summary>
            public int nProcessSequence { get; set; }

            /// <summary>
            /// 子进程
            /// </summary>
            public Process objProcess { get; set; }
        }

        /// <summary>
        /// 判断传入的clientID是否合法
        /// </summary>
        /// <param name="sClientProcId"></param>
        /// <returns></returns>
        public static bool IsLegalClientID(ref string sClientProcId)
        {
            // Any empty input or exception leaves this false, so callers cannot tell an error from
            // a rejected id.
            bool bRet = false;

            try
            {
                // The constant is copied into locals because StringHelper.IsEmpty takes its
                // argument by ref, and a const cannot be passed by ref.
                string sPbWndChildProcName = _sPbWndChildProcName;
                string sWebWndChildProcName = "VMSWebBrowser.exe";

                if (StringHelper.IsEmpty(ref sClientProcId)
                    || StringHelper.IsEmpty(ref sPbWndChildProcName)
                    || StringHelper.IsEmpty(ref sWebWndChildProcName))
                {
                    return bRet;
                }

                // Exact, case-sensitive ordinal match: "VMSLocalPb.exe" passes, "vmslocalpb.exe"
                // does not, and the data agent executable is never accepted here.
                if (sClientProcId.Equals(_sPbWndChildProcName) || sClientProcId.Equals(sWebWndChildProcName))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 间歇性地 确认监控窗口子进程是否已经启动，同时确认监控窗口管道通道编号内存中是否存在并且可用；
        /// 如果不存在则调用创建进程接口;
        /// 如果存在则激活无边框窗体且放置于最前方；
        /// 【当前启动的是否是每一个窗口共用一个窗格的方式，也就是不允许创建新的窗口】
        /// </summary>
        /// <param name="bIsStopChildProcessCMD">是否是停止子进程的命令：如果不是此命令时，如果有子进程就会正常返回，如果是，不论是否有子进程都要重新创建（因为camnetclient.dll调用接口初始化子进程的时候，可能还没有启动子进程，SDK客户端调用停止子进程接口时却会调用此方法）</param>
        /// <returns></returns>
        public static bool IntervalEnsureChildProcess(CommonChildProcType nChildProcType, bool bIsStopChildProcessCMD, out Process objPbChanProc)
        {
            bool bRet = false;

            objPbChanProc = null;

            try
            {
                using (MutexHelper objHelper = new MutexHelper(ref _objProcessMutex))
                {
                    // On a timeout the method returns false with objPbChanProc still null, without
                    // touching the map.
                    if (!objHelper.WaitOne(1000))
                    {
                        return bRet;
                    }

                    bRet = EnsureChildProcessInMutex(nChildProcType, bIsStopChildProcessCMD, out objPbChanProc);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 确认监控窗口子进程是否已经启动，同时确认监控窗口管道通道编号内存中是否存在并且可用；
        /// 如果不存在则调用创建进程接口;
        /// 如果存在则激活无边框窗体且放置于最前方；
        /// 【当前启动的是否是每一个窗口共用一个窗格的方式，也就是不允许创建新的窗口】
        /// </summary>
        /// <param name="bIsStopChildProcessCMD">是否是停止子进程的命令：如果不是此命令时，如果有子进程就会正常返回，如果是，不论是否有子进程都要重新创建（因为camnetclient.dll调用接口初始化子进程的时候，可能还没有启动子进程，SDK客户端调用停止子进程接口时却会调用此方法）</param>
        /// <returns></returns>
        static bool EnsureChildProcessInMutex(CommonChildProcType nChildProcType, bool bIsStopChildProcessCMD, out Process objChildProcess)
        {
            bool bRet = false;

            objChildProcess = null;

            try
            {
                // Only entries already in the map reach the running check; a type never created,
                // or already removed, goes straight to creation.
                if (IsDevSharesProc(nChildProcType, out objChildProcess))
                {
                    // _bIsFirstCreate is passed by ref, so the helper can change the shared flag
                    // that every later check reads.
                    bRet = ChildProcessManager.CheckIfChildProcIsRunning(false, ref _bIsFirstCreate, ref objChildProcess);
                    // Reuse path: a running process is handed back unchanged unless this is a stop
                    // command.
                    if (bRet && !bIsStopChildProcessCMD)
                    {
                        return bRet;
                    }

                    // 如果子进程未执行或者执行了但有异常，就移除此进程
                    DeleteProcToMap(nChildProcType);

                    // 当前进程是停止子进程命令，上面已经判断了是否存在，所以此方法要返回给调用者一些信息给调用者
                    if (bIsStopChildProcessCMD)
                    {
                        // For a stop command the entry is dropped and true returned whether or not
                        // the process was running. Only a stored entry leads here; with no entry a
                        // stop command falls through and creates a process.
                        return true;
                    }
                }

                // 参数
                ChildProcessParams objGhbChildProcessParams = new ChildProcessParams
                {
                    nSdkDevFactory = SDKDefinedDevType.GHB700,
                    nPbWndIndex = 0
                };

                // 此变量接收创建子进程时传来的通道序列
                int nCreateCommChildProcSequence = -1;

                // 获取子进程名称
                string sChildName = string.Empty;

                // 获取子进程名称
                switch (nChildProcType)
                {
                    // PbWnd1–PbWnd4 share one branch, so the type only differs in the map key and
                    // the name string passed to the creator. A type outside these cases leaves
                    // sChildName empty and nChildProcType at its default.
                    case CommonChildProcType.PbWnd1:
                    case CommonChildProcType.PbWnd2:
                    case CommonChildProcType.PbWnd3:
                    case CommonChildProcType.PbWnd4:
                    {
                        objGhbChildProcessParams.nChildProcType = PrivChildProcType.LocalPbProc;
                        sChildName = _sPbWndChildProcName;
                    }
                        break;
                    case CommonChildProcType.WebWnd:
                    {
                        objGhbChildProcessParams.nChildProcType = PrivChildProcType.WebApp;
                        sChildName = "VMSWebBrowser.exe";
                    }
                    break;
                    case CommonChildProcType.DataAgentWnd:
                    {
                        objGhbChildProcessParams.nChildProcType = PrivChildProcType.DataAgent;
                        sChildName = _sDataAgentWndChildProcName;
                    }
                    break;
                }

                // 启动监控窗口的子进程
                bRet = ChildProcessManager.CreateProcessInChildManager(objGhbChildProcessParams, nChildProcType.ToString(),
                    sChildName, out nCreateCommChildProcSequence, out objChildProcess);
                // The map is only updated when creation succeeded and produced a sequence. If bRet
                // is true but the sequence is still -1, true is returned with the process out but
                // no entry stored, so the next call creates again.
                if (!bRet || nCreateCommChildProcSequence == -1)
                {
                    return bRet;
                }

                // 更新本次操作窗格的序列及对应的进程信息到全局内存中
                UpdatePbWndChanNProcToMap(nCreateCommChildProcSequence, nChildProcType, ref objChildProcess);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 根据传入子进程类型 判断是否已经存储对应的子进程，存储了则将子进程传出
        /// </summary>
        /// <param name="nChildProcType"></param>
        /// <param name="objDevSharesThisProc"></param>
        /// <returns></returns>
        static bool IsDevSharesProc(CommonChildProcType nChildProcType, out Process objDevSharesThisProc)
        {
            // True means only that a key exists; the process handed out can still be null or
            // exited, which the caller's running check must handle.
            bool bRet = false;

            objDevSharesThisProc = null;

            try
            {
                if (_dicCommProcMap == null)
                {
                    return bRet;
                }

                if (_dicCommProcMap.ContainsKey(nChildProcType))
                {
                    bRet = true;
                    // ContainsKey followed by the indexer is two separate lookups; callers reach
                    // this inside the mutex from EnsureChildProcessInMutex.
                    objDevSharesThisProc = _dicCommProcMap[nChildProcType].objProcess;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bRet;
        }

        /// <summary>
        /// 删除指定子进程的信息
        /// </summary>
        /// <param name="nChildProcType"></param>
        /// <returns></returns>
        static bool DeleteProcToMap(CommonChildProcType nChildProcType)
        {
            // bRet is never set to true, so every path returns false; the one shown caller ignores
            // the result.
            bool bRet = false;

            try
            {
                // 如果为空，直接返回
                if (_dicCommProcMap == null)
                {
                    return bRet;
                }

                // 如果不为空，但没找到会话，也直接返回
                if (!_dicCommProcMap.ContainsKey(nChildProcType))
                {
                    return bRet;
                }

                // Only forgets the entry; the Process object itself is not killed or disposed
                // here.
                _dicCommProcMap.TryRemove(nChildProcType, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 将通道编号和进程信息储存到内存中
        /// </summary>
        /// <param name="nChildSequence"></param>
        /// <param name="nChildProcType"></param>
        /// <param name="objDevSharesThisProc"></param>
        /// <returns></returns>
        static bool UpdatePbWndChanNProcToMap(int nChildSequence, CommonChildProcType nChildProcType,
            ref Process objDevSharesThisProc)
        {
            bool bRet = false;

            try
            {
                // Lazily created on the first successful creation; this is the only place the map
                // is allocated.
                if (_dicCommProcMap == null)
                {
                    _dicCommProcMap = new ConcurrentDictionary<CommonChildProcType, CommonChildProcInfo>();
                }

                if (_dicCommProcMap == null)
                {
                    return bRet;
                }

                // 如果已经存在，则更新
                if (_dicCommProcMap.ContainsKey(nChildProcType))
                {
                    // Writes into the existing info object rather than replacing it, so both
                    // properties change on the same instance.
                    _dicCommProcMap[nChildProcType].nProcessSequence = nChildSequence;
                    _dicCommProcMap[nChildProcType].objProcess = objDevSharesThisProc;
                }
                else
                {
                    // 如果不存在就添加
                    CommonChildProcInfo objInfo = new CommonChildProcInfo
                    {
                        nProcessSequence = nChildSequence,
                        objProcess = objDevSharesThisProc
                    };
                    // Runs under the caller's mutex, so no other ensure call can add the same key
                    // between the check and this add.
                    _dicCommProcMap.TryAdd(nChildProcType, objInfo);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Like DeleteProcToMap, the result is false on every path.
            return bRet;
        }

        /// <summary>
        /// 根据传入的子进程类型获取接收通道命令管道的通道号
        /// </summary>
        /// <param name="sChildProcId"></param>
        /// <returns></returns>
        public static int GetChildProcessIndex(string sChildProcId)
        {
            // Error value taken from ChildProcessManager; it is returned for empty input, an empty
            // map, a missing key or a parse failure.
            int nRet = ChildProcessManager._nErrorProcIndex;

            try
            {
                if (StringHelper.IsEmpty(ref sChildProcId) || _dicCommProcMap == null)
                {
                    return nRet;
                }

                // The id must be the enum's numeric value, for example "5" becomes
                // (CommonChildProcType)5. A name such as "WebWnd" makes Convert throw
                // FormatException, which is caught and yields the error index.
                var nChildProcType = (CommonChildProcType)Convert.ToInt32(sChildProcId);

                // 如果没找到
                if (!_dicCommProcMap.ContainsKey(nChildProcType))
                {
                    return nRet;
                }

                nRet = _dicCommProcMap[nChildProcType].nProcessSequence;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nRet;
        }
    }
}

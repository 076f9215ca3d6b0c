/*
 * Starts background jobs on the thread pool and tracks them so they can be cancelled. One slot
 * holds the current common job, which shares a single CancellationTokenSource. A separate map
 * keyed by DeviceSetupMenu holds one job and one token source per key, and starting a new job for
 * a key cancels the previous job's token. A Mutex serialises starting and clearing jobs. With the
 * guard option, a background guard thread is woken by each job start, waits for that job to
 * finish, then clears the slot and cancels the token; without it, callers clear the slot
 * themselves through SetThreadQuitHandling.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;


namespace CynoNia.Model.TaskDispatcher
{
    /// <summary>
    /// Per-key state for DealTaskPatcherInPool: the last started job and the token source it was
    /// given, both overwritten through ref locals on each start.
    /// </summary>
    public class TaskPoolParams
    {
        public CancellationTokenSource _objCancellationToken = new CancellationTokenSource();

        public Task<int> _taskThreadPoolThread;
    }

    /// <summary>
    /// _objCommThreadTask being non-null is what marks a common job as present. It stays set until
    /// SetThreadQuitHandling clears it, whether or not the job body has already returned.
    /// </summary>
    public class TaskBaseDispatcher
    {
        /// <summary>
        /// Used by TaskQueueDispatcher as its semaphore's maximum count, so at most 32 queue
        /// signals can be outstanding.
        /// </summary>
        public const int _nTaskQueueMaxNum = 32; // 任务最大队列数量

        //线程退出标记
        public bool _bIsTaskOwnerDisposed = false;

        //普通线程
        public Task<int> _objCommThreadTask;

        //线程退出标志
        public CancellationTokenSource _objCancellationToken;
 
        //互斥锁，防止任务抢占执行
        readonly Mutex _mutexOfTask = new Mutex();

        //守护线程，统一管理后续的线程退出等
        private readonly bool _bIsUseCommonThreadGuard = false;
        /// <summary>
        /// Auto-reset, so several Set calls made before the guard waits collapse into a single
        /// wake-up.
        /// </summary>
        private readonly AutoResetEvent _objGuardCommTaskEvent;
        /// <summary>
        /// Background thread, so it does not keep the process alive; it runs
        /// HandleGuardCommonThread until the owner is marked disposed or the global quit flag is
        /// set.
        /// </summary>
        private readonly Thread _objGuardCommThreadTask;
        
        //管理不同设备的线程池结合
        private ConcurrentDictionary<DeviceSetupMenu, TaskPoolParams> _dicDeviceSetupMenuTaskPool;


        /// <summary>
        /// The guard event and thread are created only when bIsNeedGuardCommThread is true;
        /// otherwise both stay null and SetThreadQuitHandling clears the slot directly for any
        /// caller.
        /// </summary>
        public TaskBaseDispatcher(bool bIsNeedGuardCommThread = false)
        {
            try
            {
                if (bIsNeedGuardCommThread)
                {
                    _bIsUseCommonThreadGuard = true;
                    _objGuardCommTaskEvent = new AutoResetEvent(false);
                    _objGuardCommThreadTask = new Thread(HandleGuardCommonThread){IsBackground = true};
                    _objGuardCommThreadTask.Start();  
                }   
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }


        //设置任务的创建者已经退出运行;防止Event等待无法释放线程
        public void SetTaskOwnerDisposed()
        {
            try
            {
                // Only the loops read this flag, so a wait already in progress runs to its signal
                // or timeout before the loop sees it.
                _bIsTaskOwnerDisposed = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }


        //守护线程，当任何一个通用线程要退出时候，自动激活
        private void HandleGuardCommonThread()
        {
            try
            {
                if (!_bIsUseCommonThreadGuard || _objGuardCommTaskEvent == null)
                {
                    return;
                }

                while (!_bIsTaskOwnerDisposed && !GlobalDefines._bIsMainProcessQuitFlag)
                {
                    try
                    {
                        // Each pass waits at most 10 s for a signal, so a set quit or disposed
                        // flag is noticed within about 10 s even when no job is ever started.
                        if (!_objGuardCommTaskEvent.WaitOne(10000))
                        {
                            continue;
                        }

                        // Runs inline on the guard thread, so the guard handles one job at a time
                        // and stays blocked for as long as that job runs.
                        GuardThreadWaitCommonTask();
                    }
                    catch (Exception ex)
                    {
                        // The inner catch keeps one failed pass from ending the guard loop.
                        ExceptionHelper.ExceptionParser(false, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }





        /// <summary>
        /// 管理PTT线程池分配工作任务
        /// </summary>
        /// <param name="nDeviceSetupMenu"></param>
        /// <param name="fTaskFunction"></param>
        /// <returns></returns>
        protected bool DealTaskPatcherInPool(DeviceSetupMenu nDeviceSetupMenu, Func<CancellationToken, DeviceSetupMenu, int> fTaskFunction)
        {
            // True only when a job was actually started for the key; it stays false if any step
            // below throws.
            bool bIsNeedReRunPTTThreadTaskPool = false;
            try
            {
                // Held across lookup, cancel and start, so two starts for the same key are
                // serialised and each one cancels the token of the start before it.
                WaitMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            try
            {
                // Created lazily on first use, while the mutex is held.
                if (_dicDeviceSetupMenuTaskPool == null)
                {
                    _dicDeviceSetupMenuTaskPool = new ConcurrentDictionary<DeviceSetupMenu, TaskPoolParams>();
                }

                if (_dicDeviceSetupMenuTaskPool != null)
                {
                    // A new key starts with a fresh token source and no job, so its first start
                    // cancels that unused source and replaces it.
                    if (!_dicDeviceSetupMenuTaskPool.ContainsKey(nDeviceSetupMenu))
                    {
                        _dicDeviceSetupMenuTaskPool.TryAdd(nDeviceSetupMenu, new TaskPoolParams
                        {
                            _objCancellationToken = new CancellationTokenSource(),
                            _taskThreadPoolThread = null
                        });

                    }

                    if (_dicDeviceSetupMenuTaskPool.ContainsKey(nDeviceSetupMenu) && _dicDeviceSetupMenuTaskPool[nDeviceSetupMenu] != null)
                    {
                        // These ref locals point into the pooled TaskPoolParams object, so the
                        // assignments below update the stored entry itself.
                        ref Task<int> objTaskThreadPoolThread = ref _dicDeviceSetupMenuTaskPool[nDeviceSetupMenu]._taskThreadPoolThread;
                        ref CancellationTokenSource objCancellationTokenSource = ref _dicDeviceSetupMenuTaskPool[nDeviceSetupMenu]._objCancellationToken;


                        if (objCancellationTokenSource != null)
                        {
                            // Cancellation is cooperative: the previous job for this key is
                            // neither awaited nor stopped and only sees the cancel if it checks
                            // its token.
                            if (!objCancellationTokenSource.IsCancellationRequested)
                            {
                                objCancellationTokenSource.Cancel();
                            }
                            objCancellationTokenSource = new CancellationTokenSource();
                        }

                        // The token is taken now, so a job that starts late still gets its own
                        // token and is cancelled by the next start.
                        CancellationToken objToken = objCancellationTokenSource.Token;
                        // The previous Task reference is overwritten without waiting, so the map
                        // keeps only the newest job per key.
                        objTaskThreadPoolThread = Task.Factory.StartNew(() => fTaskFunction(objToken, nDeviceSetupMenu));
                        bIsNeedReRunPTTThreadTaskPool = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            try
            {
                // Reached even when the body threw, because every failure above is caught first.
                ReleaseMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bIsNeedReRunPTTThreadTaskPool;
        }





        //确保CancellationToken存在
        protected void EnsureCancellation()
        {
            try
            {
                // A cancelled source stays cancelled, so it is replaced; this gives the next job
                // after SetThreadQuitHandling a live token. Callers run this before the mutex is
                // taken.
                if (_objCancellationToken == null || _objCancellationToken.IsCancellationRequested)
                {
                    _objCancellationToken = new CancellationTokenSource();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }




        /// <summary>
        /// 以整型参数启动通用任务
        /// </summary>
        public bool HandleTaskManagePatcher(int nParam, Func<CancellationToken, int, int> fTaskFunction)
        {
            // The sequence is: ensure a live token, take the mutex and wake the guard through
            // SetIsHandling, start and store the job, then release the mutex. The task is stored
            // while the mutex is held, and the guard takes the same mutex before comparing, so it
            // sees either the old task or the new one. Always returns true, even if starting the
            // job threw.
            try
            {
                //确保CancellationToken存在
                EnsureCancellation();

                //设置已经在执行标记
                SetIsHandling();
                try
                {
                    // Replaces _objCommThreadTask without waiting for the previous job; with the
                    // guard on, the guard's identity check then skips clearing for the superseded
                    // job.
                    _objCommThreadTask = Task.Factory.StartNew(() => fTaskFunction(_objCancellationToken.Token, nParam));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                // Pairs with the WaitMutex inside SetIsHandling; both run on this thread, which a
                // Mutex requires.
                ReleaseMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return true;
        }



        /// <summary>
        /// Same sequence as the int overload, with an object argument passed to the job.
        /// </summary>
        public bool HandleTaskManagePatcher(object objParam, Func<CancellationToken, object, int> fTaskFunction)
        {
            try
            {
                //确保CancellationToken存在
                EnsureCancellation();

                //设置已经在执行标记
                SetIsHandling();

                try
                {
                    _objCommThreadTask = Task.Factory.StartNew(() => fTaskFunction(_objCancellationToken.Token, objParam));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                ReleaseMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return true;
        }


        /// <summary>
        /// Same sequence as the int overload, with a string argument passed to the job.
        /// </summary>
        public bool HandleTaskManagePatcher(string sParam, Func<CancellationToken, string, int> fTaskFunction)
        {

            try
            {
                //确保CancellationToken存在
                EnsureCancellation();

                //设置已经在执行标记
                SetIsHandling();

                try
                {
                    _objCommThreadTask = Task.Factory.StartNew(() => fTaskFunction(_objCancellationToken.Token, sParam));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                ReleaseMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return true;
        }




        /// <summary>
        /// Same sequence as the int overload, for a job that takes only the token.
        /// </summary>
        public bool HandleTaskManagePatcher(Func<CancellationToken, int> fTaskFunction)
        {
            try
            {
                //确保CancellationToken存在
                EnsureCancellation();

                //设置已经在执行标记
                SetIsHandling();

                try
                {
                    _objCommThreadTask = Task.Factory.StartNew(() => fTaskFunction(_objCancellationToken.Token));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                ReleaseMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return true;
        }




        // 是否有任务正在处理
        public bool GetIfThreadHandling()
        {
            try
            {
                // Reports only whether the slot is set, not whether the job has finished: with the
                // guard the slot clears after the job ends, without it only when
                // SetThreadQuitHandling is called.
                return _objCommThreadTask != null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }


        //置任务为处理中
        protected void SetIsHandling()
        {
            try
            {
                // The mutex taken here is still held on return; every caller must call
                // ReleaseMutex afterwards on the same thread.
                WaitMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            try
            {
                //唤醒通用守护线程
                if (_bIsUseCommonThreadGuard && _objGuardCommTaskEvent != null)
                {
                    // Signalled before the caller stores the new task, which is why the guard
                    // polls for up to 5 s for _objCommThreadTask to appear.
                    _objGuardCommTaskEvent.Set();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }



        protected void WaitMutex()
        {
            try
            {
                // A Mutex is re-entrant for its owning thread, and each wait needs its own
                // release; GuardThreadWaitCommonTask relies on this when it calls
                // SetThreadQuitHandling while holding the mutex. An AbandonedMutexException still
                // grants ownership and is only logged here.
                _mutexOfTask?.WaitOne();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }



        protected void ReleaseMutex()
        {
            try
            {
                // Releasing from a thread that does not own the mutex throws ApplicationException,
                // which the catch logs.
                _mutexOfTask?.ReleaseMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }



        //守护线程运行工作任务
        private void GuardThreadWaitCommonTask()
        {
            try
            {
                //最多等待5s任务出现
                var nCountDown = DateTime.Now.AddMilliseconds(5000);
                // Polls every 500 ms for up to 5 s; a job stored 1.2 s after the signal is seen at
                // the check near 1.5 s. If no job appears, objGuardedTask is null, so Wait is
                // skipped, and because the slot is also null the clear still runs and cancels the
                // current token.
                while (_objCommThreadTask == null && !_bIsTaskOwnerDisposed && !GlobalDefines._bIsMainProcessQuitFlag)
                {
                    if (DateTime.Now.CompareTo(nCountDown)  >= 0)
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }
                // Blocks the guard thread until the job ends, then clears it and cancels its
                // token, unless a newer job took its place meanwhile: that start signalled the
                // guard again, so the next pass waits for the newer job.
                Task<int> objGuardedTask = _objCommThreadTask;
                // Wait rethrows a faulted or cancelled job as an AggregateException; the catch
                // logs it and the clearing below is skipped for that pass.
                objGuardedTask?.Wait();
                WaitMutex();
                if (objGuardedTask == _objCommThreadTask)
                {
                    //结束任务线程
                    var bIsCallByGuardThread = true;
                    // Passing true lets the call past SetThreadQuitHandling's early return for
                    // guard mode.
                    SetThreadQuitHandling(bIsCallByGuardThread);
                }
                ReleaseMutex();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }



        //线程退出
        public void SetThreadQuitHandling(bool bIsCallByGuardThread = false)
        {
            try
            {
                // With the guard enabled, calls from outside the guard are ignored, so only the
                // guard clears the slot; without the guard, any caller clears it.
                if (!bIsCallByGuardThread && _bIsUseCommonThreadGuard)
                {
                    return;
                }
                WaitMutex();
                try
                {
                    // The slot is cleared and the shared source cancelled together;
                    // EnsureCancellation replaces the cancelled source on the next start.
                    _objCommThreadTask = null;
                    _objCancellationToken?.Cancel();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                ReleaseMutex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Threading;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.TaskDispatcher
{
    /// <summary>
    /// A task queue with its worker thread(s), created by the owner or on the first StartTask for the owner's field.
    /// Tasks run one after another in the order queued; a callback that sets its out flag clears
    /// the tasks still waiting.
    /// </summary>
    public class ThreadQueueCommonLazyInstance
    {
        #region define
        private readonly ConcurrentQueue<ThreadQueueParams> _queueTasks = new ConcurrentQueue<ThreadQueueParams>();
        private readonly ConcurrentDictionary<int, bool> _dicPendingWorkTypes = new ConcurrentDictionary<int, bool>();
        private readonly AutoResetEvent _objTaskEvent = new AutoResetEvent(false);
        private readonly Thread[] _szWorkThreads;
        private readonly bool _bIsAllowDuplicateTask;
        private int _nIsThreadsStarted = 0;
        private volatile bool _bIsStopped = false;
        #endregion

        private ThreadQueueCommonLazyInstance() : this(1, true, false, true, false)
        {
        }

        /// <summary>
        /// A queue served by nThreadNums workers (background or not, STA when asked); with
        /// bIsAllowDuplicateTask a work type may wait more than once; without bIsStartAtOnce the
        /// workers start with the first task.
        /// </summary>
        public ThreadQueueCommonLazyInstance(int nThreadNums, bool bIsBackground, bool bIsAllowDuplicateTask, bool bIsStartAtOnce, bool bIsSTAThread)
        {
            _bIsAllowDuplicateTask = bIsAllowDuplicateTask;
            _szWorkThreads = new Thread[Math.Max(1, nThreadNums)];
            for (int i = 0; i < _szWorkThreads.Length; i++)
            {
                _szWorkThreads[i] = new Thread(HandleWorkThread) { IsBackground = bIsBackground, Name = "ThreadQueueCommonLazyInstance" };
                if (bIsSTAThread)
                {
                    _szWorkThreads[i].SetApartmentState(ApartmentState.STA);
                }
            }
            if (bIsStartAtOnce)
            {
                EnsureThreadsStarted();
            }
        }

        #region api
        /// <summary>
        /// Queues one task on objInstance, creating it when null. Without bIsAllowDuplicateTask a
        /// work type that is still waiting is not queued again (returns false).
        /// </summary>
        public static bool StartTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack1, ref ThreadQueueCommonLazyInstance objInstance,
            ThreadCallBackType nThreadCallBackType = ThreadCallBackType.CallBackFun1, ThreadCallBackFun2 funThreadCallBack2 = null,
            bool bIsAllowDuplicateTask = false)
        {
            try
            {
                if (objInstance == null || objInstance._bIsStopped)
                {
                    objInstance = new ThreadQueueCommonLazyInstance();
                }
                return objInstance.PushTask(new ThreadQueueParams
                {
                    _nThreadCallBackType = nThreadCallBackType,
                    _nWorkType = nWorkType,
                    _funThreadCallBack1 = funThreadCallBack1,
                    _funThreadCallBack2 = funThreadCallBack2,
                }, bIsAllowDuplicateTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// ResetTaskPool drops the waiting tasks; StopThread also ends the worker and releases the
        /// instance; ExecTask wakes the worker to run the waiting tasks.
        /// </summary>
        public static void ExecExternTask(ThreadExecType nThreadExecType, ref ThreadQueueCommonLazyInstance objInstance)
        {
            try
            {
                if (objInstance == null)
                {
                    return;
                }
                if (nThreadExecType == ThreadExecType.ExecTask)
                {
                    // The waiting tasks are run out now.
                    objInstance._objTaskEvent.Set();
                    return;
                }
                objInstance.ClearTasks();
                if (nThreadExecType == ThreadExecType.StopThread)
                {
                    objInstance._bIsStopped = true;
                    objInstance._objTaskEvent.Set();
                    objInstance = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region worker
        private bool PushTask(ThreadQueueParams objParams, bool bIsAllowDuplicateTask)
        {
            if (!bIsAllowDuplicateTask && !_bIsAllowDuplicateTask && !_dicPendingWorkTypes.TryAdd(objParams._nWorkType, true))
            {
                return false;
            }
            _queueTasks.Enqueue(objParams);
            EnsureThreadsStarted();
            _objTaskEvent.Set();
            return true;
        }

        private void EnsureThreadsStarted()
        {
            if (Interlocked.Exchange(ref _nIsThreadsStarted, 1) == 0)
            {
                foreach (Thread objThread in _szWorkThreads)
                {
                    objThread.Start();
                }
            }
        }

        private void ClearTasks()
        {
            while (_queueTasks.TryDequeue(out _))
            {
            }
            _dicPendingWorkTypes.Clear();
        }

        private void HandleWorkThread()
        {
            while (!_bIsStopped && !GlobalDefines._bIsMainProcessQuitFlag)
            {
                try
                {
                    if (!_queueTasks.TryDequeue(out ThreadQueueParams objParams))
                    {
                        _objTaskEvent.WaitOne(10000);
                        continue;
                    }
                    _dicPendingWorkTypes.TryRemove(objParams._nWorkType, out _);

                    bool bIsNeedClearCurrentThreadTasks = false;
                    if (objParams._funThreadCallBack1 != null)
                    {
                        objParams._funThreadCallBack1(out bIsNeedClearCurrentThreadTasks);
                    }
                    else if (objParams._funThreadCallBack2 != null)
                    {
                        objParams._funThreadCallBack2(CancellationToken.None, (DeviceSetupMenu)objParams._nWorkType);
                    }
                    if (bIsNeedClearCurrentThreadTasks)
                    {
                        ClearTasks();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
        #endregion
    }
}

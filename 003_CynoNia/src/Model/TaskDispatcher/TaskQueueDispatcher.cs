/*
 * Adds an optional FIFO work queue on top of the common-job slot. HandleTaskQueuePatcher pushes a
 * work type and a function into a ConcurrentQueue and releases a semaphore. A background consumer
 * thread waits on that semaphore, dequeues one item and starts it with the same ensure-token,
 * SetIsHandling, start, release sequence as the base class. Unless duplicates are allowed, a push
 * for a work type already waiting in the queue is refused. Queue mode is fixed at construction;
 * without it pushes return false and no consumer thread exists.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace CynoNia.Model.TaskDispatcher
{

    /// <summary>
    /// One queued item: the work type, which is also passed to the function as its int argument,
    /// and the function to run.
    /// </summary>
    public class TaskQueueParams
    {
        public int nWorkType { get; set; }
        public Func<CancellationToken, int, int> funTask { get; set; }
    }

    public class TaskQueueDispatcher: TaskBaseDispatcher
    {
        //结束标记的任务类型
        private const int _nThreadQuitHandlingFlag = 0x0FFFFFFF;

        private readonly bool _bIsUseTaskQueue = false;//是否以队列方式执行任务
        private readonly bool _bIsAllowDuplicateTask = false;//是否允许重复任务

        //任务队列信号量，有任务来临则加1，执行任务则减1
        private readonly Semaphore _objTaskQueueSemaphore;
        //处理任务队列消费线程
        private readonly Thread _objQueueTask;
        //队列中任务是否允许重复
        private ConcurrentDictionary<int, bool> _dicTypeMapIfNotAllowDuplicate;

        //队列对象
        private ConcurrentQueue<TaskQueueParams> _queueQueueTaskFuns;


        /// <summary>
        /// The semaphore starts at 0, so the consumer sleeps until the first push; its maximum of
        /// _nTaskQueueMaxNum caps outstanding signals at 32.
        /// </summary>
        public TaskQueueDispatcher(bool bIsNeedGuardCommThread = false, bool bIsUseTaskQueue = false, bool bIsAllowDuplicateTask = false) : base(bIsNeedGuardCommThread)
        {
            try
            {
                _bIsAllowDuplicateTask = bIsAllowDuplicateTask;
                _bIsUseTaskQueue = bIsUseTaskQueue;
                if (bIsUseTaskQueue)
                {
                    _objTaskQueueSemaphore = new Semaphore(0, _nTaskQueueMaxNum);
                    _objQueueTask = new Thread(HandleConsumeTasks) { IsBackground = true};
                    _objQueueTask.Start();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }


        //处理队列中任务
        private void HandleConsumeTasks()
        {
            try
            {
                if (!_bIsUseTaskQueue || _objTaskQueueSemaphore == null)
                {
                    return;
                }
                while (!_bIsTaskOwnerDisposed && !GlobalDefines._bIsMainProcessQuitFlag)
                {
                    try
                    {
                        // Each signal consumes at most one queue item; the 10 s timeout lets the
                        // loop recheck the quit and disposed flags.
                        if (!_objTaskQueueSemaphore.WaitOne(10000))
                        {
                            continue;
                        }
                        ConsumeOneTask();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }


        private bool ConsumeOneTask()
        {
            bool bResult = false;
            try
            {
                if (!_bIsUseTaskQueue)
                {
                    return bResult;

                }

                // A signal that finds an empty queue, such as the one from a refused duplicate
                // push, ends here with false; so does any signal before the first push creates the
                // queue.
                if (_queueQueueTaskFuns == null || _queueQueueTaskFuns.Count <= 0)
                {
                    return bResult;
                }

                _queueQueueTaskFuns.TryDequeue(out var taskQueueParams);
                if (taskQueueParams == null)
                {
                    return bResult;
                }
                var bIsSuccess = false;
                //结束标记
                if (taskQueueParams.nWorkType != _nThreadQuitHandlingFlag)
                {
                    // The pending mark is removed at dequeue rather than at completion, so the
                    // same type can be queued again while this run is still going.
                    _dicTypeMapIfNotAllowDuplicate.TryRemove(taskQueueParams.nWorkType, out bIsSuccess);
                }

                // An item with the end-marker type or with no function is consumed without
                // starting anything, and the method returns false.
                if (taskQueueParams.nWorkType == _nThreadQuitHandlingFlag || taskQueueParams.funTask == null)
                {
                    return bResult;
                }

                var nLoopTimeout = DateTime.Now.AddMilliseconds(40000);
                while(_objQueueTask != null)
                {
                    if(nLoopTimeout.CompareTo(DateTime.Now) > 0)
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }


                //执行工作线程
                HandleTaskQueuePatcherByConsumer(taskQueueParams.nWorkType, taskQueueParams.funTask); 
                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bResult;
        }


        /// <summary>
        /// Runs on the consumer thread, so SetIsHandling's mutex is taken and released by that
        /// thread; the work type doubles as the function's int argument.
        /// </summary>
        private bool HandleTaskQueuePatcherByConsumer(int nInputWorkType, Func<CancellationToken, int, int> funInputTask)
        {
            bool bIsSuccess= false;
            try
            {
                //确保CancellationToken存在
                EnsureCancellation();

                //设置已经在执行标记
                SetIsHandling();
                try
                {
                    _objCommThreadTask = Task.Factory.StartNew(() => funInputTask(_objCancellationToken.Token, nInputWorkType));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                //释放资源
                ReleaseMutex();
                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bIsSuccess;
        }


        public bool HandleTaskQueuePatcher(int nInputWorkType, Func<CancellationToken, int, int> funInputTask)
        {
            bool bIsSuccess = false;
            try
            {
                // Returns false at once when queue mode is off, as it is for the singleton in
                // TaskUniqueDispatcher.
                if (!_bIsUseTaskQueue)
                {
                    return false;
                }

                var objTaskQueueParams = new TaskQueueParams
                {
                    nWorkType = nInputWorkType,
                    funTask = funInputTask
                };

                bIsSuccess = PushQueueTaskPatcher(ref objTaskQueueParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bIsSuccess;
        }


        private bool PushQueueTaskPatcher(ref TaskQueueParams objTaskQueueParams)
        {
            bool bIsSuccess = false;
            try
            {
                if (!_bIsUseTaskQueue || _objTaskQueueSemaphore == null)
                {
                    return bIsSuccess;
                }
                // The queue and the map are created on first push; until then the consumer and
                // GetTaskQueueLength treat the queue as empty.
                if (_queueQueueTaskFuns == null)
                {
                    _queueQueueTaskFuns = new ConcurrentQueue<TaskQueueParams>();
                }
                
                if (_dicTypeMapIfNotAllowDuplicate == null)
                {
                    _dicTypeMapIfNotAllowDuplicate = new ConcurrentDictionary<int, bool>();
                }

                if (_dicTypeMapIfNotAllowDuplicate == null || _queueQueueTaskFuns == null)
                {
                    return bIsSuccess;
                }

                if (!_bIsAllowDuplicateTask)
                {
                    //如果任务队列未包含该任务，则添加，否则直接释放Semaphore
                    if (_dicTypeMapIfNotAllowDuplicate.ContainsKey(objTaskQueueParams.nWorkType))
                    {
                        // A refused duplicate still releases the semaphore, which gives the
                        // consumer one signal with no new item. Example: with type 3 waiting,
                        // pushing 3 again returns false and leaves the queue unchanged. The extra
                        // signal lets the consumer take the next item early or find the queue
                        // empty.
                        _objTaskQueueSemaphore.Release();
                        //任务不允许重复
                        return bIsSuccess;
                    }
                }

                // The type is marked pending before the item is visible, so a consumer woken by a
                // surplus signal cannot dequeue it and clear the type before the mark is set.
                _dicTypeMapIfNotAllowDuplicate.TryAdd(objTaskQueueParams.nWorkType, true);

                _queueQueueTaskFuns.Enqueue(objTaskQueueParams);

                // A Release past 32 outstanding signals throws SemaphoreFullException; the catch
                // logs it and the push returns false.
                _objTaskQueueSemaphore.Release();
                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bIsSuccess;
        }

        /// <summary>
        /// Counts only items still waiting, not the job currently running; it is 0 before the first
        /// push.
        /// </summary>
        public int GetTaskQueueLength()
        {
            int nTaskQueueLength = 0;
            try
            {
                if (_queueQueueTaskFuns != null)
                {
                    nTaskQueueLength = _queueQueueTaskFuns.Count;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return nTaskQueueLength;
        }
    }

}

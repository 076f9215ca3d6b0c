/*
 * Routes each kind of background work to its own lazily created queue, kept in a static field, and
 * sends device set-up work to TaskUniqueDispatcher instead. Each Push method calls Push. Push
 * takes the shared lock and passes the field by reference to
 * ThreadQueueCommonLazyInstance.StartTask, which creates a queue when the field is null or stopped
 * and writes it back. Each new queue starts one background worker at once, so tasks of one kind
 * run in order while different kinds run side by side.
 */
using System;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.TaskDispatcher
{
    /// <summary>
    /// One background queue per kind of task: tasks of a kind run one after another on that
    /// kind's worker; a work type still waiting is not queued twice. Device set-up tasks go to
    /// the per-menu pool instead, where a newer task for a menu cancels the older.
    /// </summary>
    public static class ThreadQueueDispatcher
    {
        #region define
        /// <summary>
        /// One lock covers all ten fields. It makes StartTask's null check, creation and write-back
        /// one step, so two threads pushing at once cannot each build a queue and lose one. Only
        /// the queuing runs under the lock, not the tasks.
        /// </summary>
        private static readonly object _objLock = new object();
        /// <summary>
        /// Each field stays null until the first push of its kind, then keeps that queue until it
        /// is stopped.
        /// </summary>
        private static ThreadQueueCommonLazyInstance _objCloudDelayBusinessTask;
        private static ThreadQueueCommonLazyInstance _objCloudMsgTask;
        private static ThreadQueueCommonLazyInstance _objCloudPushMsgNotifierTask;
        private static ThreadQueueCommonLazyInstance _objCloudAIFaceAlertTask;
        private static ThreadQueueCommonLazyInstance _objCloudRichMediaPicTask;
        private static ThreadQueueCommonLazyInstance _objDeleteDeviceTask;
        private static ThreadQueueCommonLazyInstance _objExpandBarDevListTask;
        private static ThreadQueueCommonLazyInstance _objLivePlayDelayBusinessTask;
        private static ThreadQueueCommonLazyInstance _objPlaybackSearchTask;
        private static ThreadQueueCommonLazyInstance _objPlayerWndUITask;
        #endregion

        #region api
        /// <summary>
        /// Runs a set-up task for menu nWorkType (a DeviceSetupMenu) on the per-menu pool.
        /// </summary>
        public static bool PushDevSetupBusinessTask(int nWorkType, ThreadCallBackFun2 funThreadCallBack)
        {
            try
            {
                // The cast only relabels the number, and the callback is passed on unchanged
                // inside a wrapper.
                return TaskUniqueDispatcher.HandleTaskPatcherInPool((DeviceSetupMenu)nWorkType,
                    (ct, nSetupMenu) => funThreadCallBack(ct, nSetupMenu));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        public static bool PushCloudDelayBusinessTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objCloudDelayBusinessTask);
        }

        public static bool PushCloudMsgTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objCloudMsgTask);
        }

        public static bool PushCloudPushMsgNotifierTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objCloudPushMsgNotifierTask);
        }

        public static bool PushCloudAIFaceAlertTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objCloudAIFaceAlertTask);
        }

        public static bool PushCloudRichMediaPicTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objCloudRichMediaPicTask);
        }

        public static bool PushDeleteDeviceTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objDeleteDeviceTask);
        }

        public static bool PushExpandBarDevListTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objExpandBarDevListTask);
        }

        public static bool PushLivePlayDelayBusinessTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objLivePlayDelayBusinessTask);
        }

        public static bool PushPlaybackSearchTask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objPlaybackSearchTask);
        }

        public static bool PushPlayerWndUITask(int nWorkType, ThreadCallBackFun1 funThreadCallBack)
        {
            return Push(nWorkType, funThreadCallBack, ref _objPlayerWndUITask);
        }

        /// <summary>
        /// Drops the rich-media picture tasks still waiting.
        /// </summary>
        public static void ResetCloudRichMediaPicTask()
        {
            lock (_objLock)
            {
                // ResetTaskPool empties the queue and its set of waiting work types but keeps the
                // worker. A task already running finishes, and with no queue yet nothing happens.
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.ResetTaskPool, ref _objCloudRichMediaPicTask);
            }
        }
        #endregion

        /// <summary>
        /// Example: pushing work type 5 twice before the worker takes the first returns true then
        /// false. Once the worker dequeues it, type 5 can be queued again even while it still runs.
        /// False also comes back when StartTask fails.
        /// </summary>
        private static bool Push(int nWorkType, ThreadCallBackFun1 funThreadCallBack, ref ThreadQueueCommonLazyInstance objQueue)
        {
            lock (_objLock)
            {
                return ThreadQueueCommonLazyInstance.StartTask(nWorkType, funThreadCallBack, ref objQueue);
            }
        }
    }
}

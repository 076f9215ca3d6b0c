/*
 * Provides one process-wide TaskUniqueDispatcher built with no guard thread, no queue and no
 * duplicate handling, plus a static entry point that routes per-DeviceSetupMenu job starts to it.
 * With that configuration, queue pushes return false and SetThreadQuitHandling clears the common
 * slot directly.
 */
using System;
using System.Threading;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.TaskDispatcher
{
    public sealed class TaskUniqueDispatcherSingleton
    {
        /// <summary>
        /// Lazy with thread safety on, so concurrent first calls still create only one instance.
        /// </summary>
        private static readonly Lazy<TaskUniqueDispatcher> lazyTaskUniqueDispatcher = new Lazy<TaskUniqueDispatcher>(() => new TaskUniqueDispatcher(false, false, false), true);

        private TaskUniqueDispatcherSingleton()
        {
        }

        public static TaskUniqueDispatcher Instance
        {
            get
            {
                try
                {
                    return lazyTaskUniqueDispatcher == null || lazyTaskUniqueDispatcher.Value == null ? null : (lazyTaskUniqueDispatcher.Value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                return null;
            }
        }
    }



    public class TaskUniqueDispatcher : TaskQueueDispatcher
    {
        public TaskUniqueDispatcher(bool bIsNeedGuardCommThread = false, bool bIsUseTaskQueue = false, bool bIsAllowDuplicateTask = false) : base(bIsNeedGuardCommThread, bIsUseTaskQueue, bIsAllowDuplicateTask)
        {
        }


        public static bool  HandleTaskPatcherInPool(DeviceSetupMenu nDeviceSetupMenu, Func<CancellationToken, DeviceSetupMenu, int> fTaskFunction)
        {
            try
            {
                // Instance returns null if building it threw; the call then returns false without
                // starting a job.
                if(TaskUniqueDispatcherSingleton.Instance != null)
                {
                    return TaskUniqueDispatcherSingleton.Instance.DealTaskPatcherInPool(nDeviceSetupMenu, fTaskFunction);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }


    }
}

/*
 * Callback shapes and selectors for thread-run work: one callback reports through an out flag
 * whether the current thread's queued tasks should be cleared, and the other takes a cancellation
 * token and a setup menu and returns an int.
 */
using CynoNia.Defines;
using System.Threading;

namespace CynoNia.Model.TaskDispatcher
{
    public delegate void ThreadCallBackFun1(out bool bIsNeedClearCurrentThreadTasks);

    public delegate int ThreadCallBackFun2(CancellationToken ct, DeviceSetupMenu nSetupMenuName);

    public enum ThreadCallBackType
    {
        CallBackFun1 = 0,
        CallBackFun2,
        CallBackFun3,
    }

    public enum ThreadExecType
    {
        ResetTaskPool = 0,
        StopThread,
        ExecTask,
    }

    /// <summary>
    /// Work types of tasks that run on their own queue (ThreadQueueCommonLazyInstance.StartTask).
    /// </summary>
    public static class ThreadCallBackThreadType
    {
        public const int ALONE = 0;
    }
}

using System;
using System.ComponentModel;
using CynoNia.Model.Wins;

namespace CynoNia.Model.TaskDispatcher
{
    /// <summary>
    /// Starts background workers for long-running jobs.
    /// </summary>
    public static class WorkerBaseDispatcher
    {
        /// <summary>
        /// Puts a new cancellable worker with the given handlers into objWorker and starts it; the
        /// caller has made sure a previous worker has left.
        /// </summary>
        public static void InitBackgroundWorker(DoWorkEventHandler fDoWork, RunWorkerCompletedEventHandler fCompleted,
            ProgressChangedEventHandler fProgressChanged, ref BackgroundWorker objWorker)
        {
            try
            {
                objWorker = new BackgroundWorker
                {
                    WorkerSupportsCancellation = true,
                    WorkerReportsProgress = fProgressChanged != null
                };
                objWorker.DoWork += fDoWork;
                if (fCompleted != null)
                {
                    objWorker.RunWorkerCompleted += fCompleted;
                }
                if (fProgressChanged != null)
                {
                    objWorker.ProgressChanged += fProgressChanged;
                }
                objWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Gives the tray menu one shared TaskBarViewModule, built lazily on the first Instance read so
 * every binding sees the same state.
 */
using System;
using CynoNia.Model.Wins;

namespace EvraVia.ViewsModule.TaskBarModule
{
    /// <summary>
    /// Process-wide holder for the one TaskBarViewModule.
    /// </summary>
    public sealed class TaskBarViewModuleSingleton
    {
        public static TaskBarViewModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazyTaskBarViewModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                return null;
            }
        }

        private static readonly Lazy<TaskBarViewModuleSingleton> lazyTaskBarViewModuleSingleton = new Lazy<TaskBarViewModuleSingleton>(() => new TaskBarViewModuleSingleton(), true);

        /// <summary>
        /// Built in the same step as the holder, so a non-null Instance comes with a module already
        /// created.
        /// </summary>
        public TaskBarViewModule _objTaskBarViewModule = new TaskBarViewModule();

        private TaskBarViewModuleSingleton()
        {
        }
    }
}

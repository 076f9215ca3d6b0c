/*
 * Gives the process one shared ChildProcessManager through a lazily created, thread-safe
 * singleton.
 */
using System;
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.ChildProc
{
    public sealed class ChildProcessManagerSingleton
    {
        // Define the lazy field
        private static readonly Lazy<ChildProcessManagerSingleton> lazyChildProcessManagerSingleton = new Lazy<ChildProcessManagerSingleton>(() => new ChildProcessManagerSingleton(), true);

        // Provide a static property to access the singleton
        public static ChildProcessManagerSingleton Instance
        {
            get
            {
                try
                {
                    // The Lazy field is readonly and always initialized; if creating the value
                    // throws, the exception is logged and the getter returns null.
                    return lazyChildProcessManagerSingleton == null || lazyChildProcessManagerSingleton.Value == null ? null : lazyChildProcessManagerSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                return null;
            }
        }

        /// <summary>
        /// Created once together with the singleton, so every caller of Instance reaches the same
        /// manager.
        /// </summary>
        public ChildProcessManager _objChildProcessManager = new ChildProcessManager();

        // Private constructor to prevent instantiation
        private ChildProcessManagerSingleton()
        {
        }
    }
}

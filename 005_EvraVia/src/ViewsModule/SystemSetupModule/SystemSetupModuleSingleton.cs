/*
 * Keeps the single SystemSetupModule that holds the preferences window state, made on the first
 * Instance read and reused afterwards.
 */
using System;
using CynoNia.Model.Wins;

namespace EvraVia.ViewsModule.SystemSetupModule
{
    /// <summary>
    /// Process-wide holder for the one SystemSetupModule.
    /// </summary>
    public sealed class SystemSetupModuleSingleton
    {
        public static SystemSetupModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazySystemSetupModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                // Null comes back only when building the instance failed; because Lazy keeps the
                // failure, later reads also give null, so callers need a null check.
                return null;
            }
        }

        private static readonly Lazy<SystemSetupModuleSingleton> lazySystemSetupModuleSingleton = new Lazy<SystemSetupModuleSingleton>(() => new SystemSetupModuleSingleton(), true);

        public SystemSetupModule _objSystemSetupModule = new SystemSetupModule();

        private SystemSetupModuleSingleton()
        {
        }
    }
}

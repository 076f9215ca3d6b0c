/*
 * Holds the one LoginUIModule used by the static SetLoginStep and GetLoginStep, created on the
 * first use of Instance.
 */
using System;
using CynoNia.Model.Wins;

namespace EvraVia.ViewsModule.UserLoginModule
{
    /// <summary>
    /// Process-wide holder for the one LoginUIModule.
    /// </summary>
    public sealed class LoginUIModuleSingleton
    {
        public static LoginUIModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazyLoginUIModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                // This null is why SetLoginStep and GetLoginStep read Instance with ?. and then
                // fall back to doing nothing or to the mode-choice page.
                return null;
            }
        }

        private static readonly Lazy<LoginUIModuleSingleton> lazyLoginUIModuleSingleton = new Lazy<LoginUIModuleSingleton>(() => new LoginUIModuleSingleton(), true);

        public LoginUIModule _objLoginUIModule = new LoginUIModule();

        private LoginUIModuleSingleton()
        {
        }
    }
}

using System;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.MVVM;

namespace EvraVia.ViewsModule.SystemSetupModule
{
    /// <summary>
    /// State of the preferences window (SystemSetupWindow): the page shown and the start-with-Windows
    /// choice, kept in the local settings.
    /// </summary>
    public class SystemSetupModule : IVYBaseMvvmModule
    {
        #region Properties
        private SystemSetupMenu _nSelectMenu = SystemSetupMenu.BasicSetting;
        /// <summary>
        /// Page of the preferences window on show.
        /// </summary>
        public SystemSetupMenu _SelectMenu
        {
            get { return _nSelectMenu; }
            set
            {
                _nSelectMenu = value;
                OnPropertyChanged("_SelectMenu");
            }
        }

        /// <summary>
        /// True when the program starts with Windows; setting it saves the choice and updates the
        /// system auto-run entry.
        /// </summary>
        public bool _IsAutoStartupAtBoot
        {
            get { return LocalConfigHelper._IsAutoStartupAtBoot; }
            set
            {
                try
                {
                    LocalConfigHelper._IsAutoStartupAtBoot = value;
                    SystemHelper.SystemAutoRun(value);
                    OnPropertyChanged("_IsAutoStartupAtBoot");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// At start: makes the system auto-run entry follow the saved choice.
        /// </summary>
        public static void InitAutoStartupCfgs()
        {
            try
            {
                SystemHelper.SystemAutoRun(LocalConfigHelper._IsAutoStartupAtBoot);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

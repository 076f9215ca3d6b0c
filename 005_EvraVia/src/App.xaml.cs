using System;
using System.Windows;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using EvraVia.Model;
using EvraVia.Model.VMSHelper;

namespace EvraVia
{
    /// <summary>
    /// Start of EvraVia: the libraries' callbacks are set and the database is made ready before
    /// MainWindow (StartupUri) is built;
    /// MainWindow then checks for a running copy and pops up the login window.
    /// </summary>
    public partial class App : Application
    {
        #region Startup
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                VMSSdkHelper.InitSDKDelegateFunctions();
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "VMS starting, checking the database.");
                VMSDbManager.CheckInit();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            base.OnStartup(e);
        }
        #endregion
    }
}

/*
 * Shows a modal wait notice while every device the current account owns is logged out, then closes
 * itself. PopupWaitAllDeviceLogoutUI blocks in ShowDialog. The Loaded handler starts the logout on
 * a worker task, and that task queues Close back onto the window's thread when it finishes, which
 * ends the dialog and returns control to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using IVYAppSkin.Controls.WndStyle;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace EvraVia.Views.DIYViews.DeviceRelated
{
    /// <summary>
    /// Modal notice shown on log out / account switch (MainWindowModule.SwitchUserAccount): logs every
    /// device of the leaving account out of the SDK and closes when all are done.
    /// </summary>
    public partial class WaitAllDeviceLogoutWnd : IVYSimpleWindow
    {
        public WaitAllDeviceLogoutWnd()
        {
            try
            {
                InitializeComponent();
                // The notice text is set in the constructor, before the window appears.
                WaitNoticeText.Text = LanguageDefines._objWaitAWhile.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows the notice until every device is logged out (blocks the caller, UI thread).
        /// </summary>
        public static void PopupWaitAllDeviceLogoutUI()
        {
            try
            {
                WaitAllDeviceLogoutWnd objWaitWnd = new WaitAllDeviceLogoutWnd();
                // ShowDialog returns only after Close runs, which the Loaded handler arranges once
                // the logout loop ends.
                objWaitWnd.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The logout runs on a worker task so the UI thread stays free to draw the notice
                // while the dialog waits.
                Task.Run(() =>
                {
                    LogoutAllDevices();
                    // Close must run on the window's thread, and BeginInvoke queues it there.
                    // LogoutAllDevices catches its own exceptions, so this line is reached after a
                    // failure as well.
                    Dispatcher.BeginInvoke(new Action(Close));
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
                // If the task cannot be started, the dialog closes at once so ShowDialog does not
                // keep blocking.
                Close();
            }
        }

        private static void LogoutAllDevices()
        {
            try
            {
                // The key list is read once; devices added after this point are not part of this
                // logout.
                List<string> listDevUniqueKeys = DeviceInfosModule.GetOwnedDevUniqueKeys();
                foreach (string sDevUniqueKey in listDevUniqueKeys)
                {
                    // A nonzero result is only logged and the loop goes on, but an exception ends
                    // the loop for the devices that remain.
                    int nResult = DeviceInfoManager.LogoutDevice(LoginMode.LoginForPlay, sDevUniqueKey, false, true);
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nMainWndDebugLog, "Logout at account switch:", sDevUniqueKey);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup.DIYUserControls;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// Window listing the device SDK calls of the setup pages (DevSetSystemBusiness test log). Shown
    /// only while the test log UI is on (GlobalDefines.IsUseTestLogUI); closing it only hides it.
    /// </summary>
    public partial class DebugSdkCallInfoWnd : IVYSimpleWindow
    {
        #region Properties
        private static DebugSdkCallInfoWnd _objDebugSdkCallInfoWnd = null;
        private static readonly DebugSdkCallInfoWndUIModule _objDebugInfoModule = new DebugSdkCallInfoWndUIModule();
        #endregion

        public DebugSdkCallInfoWnd()
        {
            try
            {
                InitializeComponent();
                DataContext = _objDebugInfoModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region Methods
        /// <summary>
        /// Shows the window when the test log UI is on; does nothing otherwise.
        /// </summary>
        public static void ShowDebugWnd()
        {
            try
            {
                if (!GlobalDefines.IsUseTestLogUI())
                {
                    return;
                }
                if (_objDebugSdkCallInfoWnd == null)
                {
                    _objDebugSdkCallInfoWnd = new DebugSdkCallInfoWnd();
                }
                _objDebugSdkCallInfoWnd.Show();
                _objDebugSdkCallInfoWnd.Activate();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Adds one log line (any thread); it is shown at the top.
        /// </summary>
        public static void AttachNewDebugInfo(string sDebugInfo)
        {
            try
            {
                if (Application.Current == null)
                {
                    _objDebugInfoModule._DebugInfos = sDebugInfo;
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(() => _objDebugInfoModule._DebugInfos = sDebugInfo));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleClosing(object sender, CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
                Hide();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

/*
 * Code-behind for the modal system setup window; a static field holds the most recently registered
 * instance. Constructing a window closes any tracked one and registers itself, so opening a new
 * setup dialog replaces the previous one. ShowPopUpWindow opens it only when an administrator is
 * logged in. On close, the window resets the setup module's selected menu to basic settings and
 * tells its content view to stop change-driven refreshes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;

namespace EvraVia.Views.SystemSetup
{
    /// <summary>
    /// SystemSetupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetupWindow : IVYSimpleWindow
    {
        #region Private Fields
        /// <summary>
        /// Most recently constructed setup window; CloseSetupWindow reads it and EnsureSetupWnd
        /// replaces it.
        /// </summary>
        private static SystemSetupWindow _objSystemSetupWindow = null;
        #endregion

        #region Constructor
        public SystemSetupWindow()
        {
            try
            {
                InitializeComponent();
                InitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitView()
        {
            try
            {
                DialogHelperEx.SetWndPopupStyle(this);
                EnsureSetupWnd();
                this.Closed += HandleClosed;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClosed(object sender, EventArgs e)
        {
            try
            {
                if (ViewsModule.SystemSetupModule.SystemSetupModuleSingleton.Instance != null)
                {
                    // Resets the shared module's selected menu to basic settings so the last
                    // chosen menu is not kept after this window closes.
                    ViewsModule.SystemSetupModule.SystemSetupModuleSingleton.Instance._objSystemSetupModule._SelectMenu = CynoNia.Defines.SystemSetupMenu.BasicSetting;
                }

                // Marks the hosted content view as closing so its change-driven refresh stops.
                SetupContentFrame.SetWindowClose();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Methods
        private void EnsureSetupWnd()
        {
            try
            {
                // A previously registered window is closed before this instance takes its place.
                if (_objSystemSetupWindow != null)
                {
                    CloseSetupWindow();
                }

                _objSystemSetupWindow = this;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public static void CloseSetupWindow()
        {
            try
            {
                if (_objSystemSetupWindow == null) { return; }

                // Invoke runs Close on the window's own dispatcher thread, so this method can be
                // called from other threads.
                _objSystemSetupWindow.Dispatcher.Invoke(
                    () =>
                    {
                        _objSystemSetupWindow.Close();
                    });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public static void ShowPopUpWindow()
        {
            try
            {
                // Without an administrator login the method returns and no window is created.
                if (!ViewsModule.DataBaseModule.UserAccessUniqueModule.GetIfAdminAlreadyLogined())
                {
                    return;
                }

                SystemSetupWindow objSys = new SystemSetupWindow();

                // ShowDialog blocks until the window is closed.
                objSys.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

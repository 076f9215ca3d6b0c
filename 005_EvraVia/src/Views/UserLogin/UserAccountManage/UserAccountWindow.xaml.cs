/*
 * A popup window for account management, kept to a single instance through a static field. The
 * constructor registers itself in the field and the Closed handler clears it. ShowPopUpWindow
 * therefore refuses to open a second window while one exists, and it also requires an
 * administrator to be logged in. CloseSetupWindow lets other code close the open window through
 * that window's dispatcher.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Model.Wins;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using VMSDatabase.Model.Database;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DataBaseModule;

namespace EvraVia.Views.UserLogin.UserAccountManage
{
    /// <summary>
    /// UserAccountWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserAccountWindow : IVYSimpleWindow
    {
        #region GlobalVariable
        /// <summary>
        /// Null means no window is open. The constructor sets it and HandleClosed clears it.
        /// </summary>
        private static UserAccountWindow _objUserAccountManage = null;
        #endregion

        #region ConstructFunctions
        public UserAccountWindow()
        {
            try
            {
                InitializeComponent();

                _objUserAccountManage = this;

                DialogHelperEx.SetWndPopupStyle(this, false, false, true);

                // Without clearing the field on close, ShowPopUpWindow would keep returning early
                // after the first window had closed.
                this.Closed += HandleClosed;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region EventFunction
        private void HandleClosed(object sender, EventArgs e)
        {
            try
            {
                _objUserAccountManage = null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region StaticMethodFunction
        public static void CloseSetupWindow()
        {
            try
            {
                if (_objUserAccountManage == null)
                    return;

                // Invoke runs Close on the window's own thread, so this can be called from another
                // thread.
                _objUserAccountManage.Dispatcher.Invoke(
                        (Action)(() =>_objUserAccountManage.Close()
                ));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static void ShowPopUpWindow( )
        {
            try
            {
                if (_objUserAccountManage != null)
                    return;

                if (!UserAccessUniqueModule.GetIfAdminAlreadyLogined())
                    return;

                UserAccountWindow winPopUp = new UserAccountWindow();
                // ShowDialog blocks the caller until the window closes.
                winPopUp.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

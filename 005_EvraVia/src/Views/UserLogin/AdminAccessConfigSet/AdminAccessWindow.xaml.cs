/*
 * Asks for administrator credentials in a modal dialog and reports the outcome through a static
 * flag. Loading resets the flag and prefills the administrator user name when one can be looked
 * up. Confirming, by button or submit command, authenticates the account and sets the flag before
 * closing. On failure the dialog shows either a lock notice with its end time or a general error,
 * and stays open.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Windows;
using System.Windows.Input;

namespace EvraVia.Views.UserLogin.AdminAccessConfigSet
{
    /// <summary>
    /// AdminAccessWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AdminAccessWindow : IVYAppSkin.Controls.WndStyle.IVYSimpleWindow
    {
        #region 内部变量
        /// <summary>
        /// Static, so callers read it after ShowPopUpWindow returns. It stays false unless a
        /// confirmation in the last loaded dialog succeeded.
        /// </summary>
        public static bool _bIsCheckAdminAccessOk;
        /// <summary>
        /// User name of the administrator account that must be entered.
        /// </summary>
        private string _sAdminAccountUser;
        #endregion

        #region 类构造函数
        public AdminAccessWindow()
        {
            _sAdminAccountUser = "";
            try
            {
                InitializeComponent();
                EvraVia.Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 显示此窗口
        /// </summary>
        public static void ShowPopUpWindow()
        {
            try
            {
                AdminAccessWindow _objAdminAccessWindow = new AdminAccessWindow();
                // ShowDialog blocks until the window closes, so the flag is final once this method
                // returns.
                _objAdminAccessWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 窗口加载器
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _bIsCheckAdminAccessOk = false;
                // If the lookup fails or yields an empty name, the name box is not filled or
                // focused.
                if (!UserAccessUniqueModule.GetAdminPrivilegeKey(ref _sAdminAccountUser))
                {
                    return;
                }
                if (StringHelper.IsEmpty(ref _sAdminAccountUser))
                {
                    return;
                }
                UserNameText.Text = _sAdminAccountUser;
                UserNameText.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void HandleConfirmAdminAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bIsFrozen;
                DateTime ExipryTime;
                // On failure, the out values tell a frozen account apart from wrong credentials.
                // ExipryTime is used only in the frozen case.
                if (!UserAccessUniqueModule.AuthenticateAccount(true, UserNameText.Text, UserPassword.Password, out bIsFrozen, out ExipryTime))
                {
                    if (bIsFrozen)
                    {
                        string sTips = LanguageDefines._objAccountLock.ToString() + " " + LanguageDefines._objAccountUnLock.ToString();
                        // Appends the time the lock ends, in 24-hour form, directly after the
                        // unlock text.
                        sTips += ExipryTime.ToString("yyyy-MM-dd HH:mm:ss");
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sTips);
                    }
                    else
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objAccountErr.ToString());
                    }
                    return;
                }

                // The flag is set before closing, so it is already true when ShowDialog returns to
                // the caller.
                _bIsCheckAdminAccessOk = true;
                Window.GetWindow(this).Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleCancelConfirmAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling closes without touching the flag, which Loaded left false.
                Window.GetWindow(this).Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void SubmitCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The submit command reuses the confirm path, so both inputs get the same
                // authentication and messages.
                HandleConfirmAdminAccount(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

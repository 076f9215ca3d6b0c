/*
 * Collects a device user name and password and hands them back through public fields. The caller
 * reads _bIsClickConfirm after the window closes. It is true only when the user name passed
 * validation, and then _sUserName and _sPassword hold the entered values. Cancelling or closing
 * leaves the flag false and both strings empty.
 */
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvraVia.Views.AddDevice.InputDeviceAccount
{
    /// <summary>
    /// DeviceAccountWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceAccountWindow
    {
        /// <summary>
        /// 是否点击确定
        /// </summary>
        public bool _bIsClickConfirm;

        /// <summary>
        /// User name entered in the dialog.
        /// </summary>
        public string _sUserName;

        /// <summary>
        /// Password entered in the dialog.
        /// </summary>
        public string _sPassword;

        /// <summary>
        /// The fields are assigned before the try block, so they are empty strings rather than null
        /// even if loading the XAML throws.
        /// </summary>
        public DeviceAccountWindow()
        {
            //设置账户名、密码
            _sUserName = "";
            _sPassword = "";

            try
            {
                InitializeComponent();
                DialogHelperEx.SetWndPopupStyle(this);
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        #region 事件
        /// <summary>
        /// 设备账号完成输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleInputDevAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name is checked with the arguments 20 and true. On failure the dialog stays
                // open and nothing is stored, and the password itself is never checked.
                if (UsernameValidationRule.CheckUserNameRegex(UserNameText.Text, 20, true) == false)
                {
                    return;
                }

                //保存账户名 密码
                _sUserName = UserNameText.Text;
                _sPassword = DevPassword.Password;

                // Set only after both values are stored, so a true flag always comes with the
                // entered name and password.
                _bIsClickConfirm = true;

                // Cancel and close reach the same Close call without setting the flag, which is
                // how the caller tells confirm apart from dismissal.
                HandleCloseView();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleCloseView();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        /// <summary>
        /// 关闭本界面
        /// </summary>
        private void HandleCloseView()
        {
            try
            {
                Close();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        /// <summary>
        /// 关闭view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCloseView(object sender, RoutedEventArgs e)
        {
            try
            {
                // Event-handler overload that forwards to the parameterless HandleCloseView, the
                // same path HandleCancelBtn takes.
                HandleCloseView();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        /// <summary>
        /// loading view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears Topmost when the dialog loads so it no longer stays above other windows,
                // then puts focus in the user name box.
                Topmost = false;

                //自动选择username输入
                UserNameText.Focus();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        #endregion

        #region 快捷键

        private void SubmitCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The submit shortcut goes through the same validation and storing as the confirm
                // button.
                HandleInputDevAccount(sender, e);
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        #endregion
    }
}

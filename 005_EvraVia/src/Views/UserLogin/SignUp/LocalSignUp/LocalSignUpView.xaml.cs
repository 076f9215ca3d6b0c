/*
 * Collects a user name and a twice-entered password to prepare a local account with administrator
 * privilege. Creation checks the name length, the password rule and the match in that order,
 * stopping at the first failure with an error line or notice. It then wraps the data in an account
 * shell, hands it to the login window and moves the login flow to the sign-up confirmation step.
 * Going back picks the local login step when accounts are already stored, and the login mode
 * switch otherwise. When the view becomes visible, focus returns to the name box after a short
 * delay.
 */
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.UserLoginModule;
using EvraVia.Views.UserLogin.UserLoginSplitDesign;
using System;
using System.CodeDom.Compiler;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.UserLogin.SignUp.LocalSignUp
{
    /// <summary>
    /// LocalSignUpView.xaml 的互動邏輯
    /// </summary>
    public partial class LocalSignUpView : UserControl
    {
        #region 类构造函数
        public LocalSignUpView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region 内部方法
        private void HandleCreateLocalAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                // A name that fails the length check, with 20 as its limit, stops creation before
                // any password check.
                if (!TextCommonValidationRule.CheckLengthOnlyRegex(true, UserNameText.Text, LanguageDefines._objUserName.ToString(), 20))
                {
                    return;
                }
                // The password must satisfy the VMSPwd rule with a length of 6 to 12. A failure
                // reveals the password error line, and focusing the field hides it again.
                if (!RegexValidationRule.DoRegex(true, string.Empty, RegexRuleType.VMSPwd, UserPassword.Password, 6, 12))
                {
                    DialogHelper.RefreshUIVisibility(ErrPwdNoticeLine, true);
                    return;
                }
                // Compared exactly, case included. A mismatch reveals the second error line and
                // also raises a notification.
                if (!UserPassword.Password.Equals(RecheckUserPassword.Password))
                {
                    DialogHelper.RefreshUIVisibility(ErrPwd2NoticeLine, true);
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objReputPasswordNotOK.ToString());
                    return;
                }
                // Every account prepared here gets administrator privilege and remembered login.
                AccountInfoInDb _objAccountInfo = new AccountInfoInDb()
                {
                    OperateKey = UserNameText.Text,
                    Password = UserPassword.Password,
                    Privilege = (int)VMSLoginPrivilege.Privilege_Admin,
                    IsRememberLogin = true
                };
                DbAccountInfoShell _objAccount = new DbAccountInfoShell();
                _objAccount.SetAccountInfoInDb(_objAccountInfo);
                // When the shell cannot generate its related values, the user sees the empty-input
                // notice and stays on this step.
                if (!_objAccount.GenerateRelatedInfos())
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objOperateIsEmpty.ToString());
                    return;
                }
                // The prepared account is handed to the login window rather than saved here, and
                // the flow then moves to the confirmation step.
                UserLoginWindow.StoreAboutToCreateAcount(ref _objAccount);
                LoginUIModule.SetLoginStep(LoginStep.LocalSignUpConfirm);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleGobackToLoginSwitch(object sender, RoutedEventArgs e)
        {
            try
            {
                // 访问数据库对应的账号记录信息是否为0，大于0则跳到：LoginStep.LocalLogin
                if (UserAccessUniqueModule.CheckIfVMSStoredAccount())
                {
                    LoginUIModule.SetLoginStep(LoginStep.LocalLogin);
                    return;
                }
                LoginUIModule.SetLoginStep(LoginStep.SwitchLoginMode);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleFocusInputPwd(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focusing the field clears the error line shown by a failed password check.
                DialogHelper.RefreshUIVisibility(ErrPwdNoticeLine, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleFocusInputPwd2(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogHelper.RefreshUIVisibility(ErrPwd2NoticeLine, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void SubmitGoToNextPassword(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // This command only moves focus to the confirmation field. Account creation runs
                // through SubmitCommandExecuted.
                RecheckUserPassword.Focus();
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
                HandleCreateLocalAccount(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                UserNameText.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool bIsVisible = false;
                // A NewValue that is not a bool counts as hidden, so nothing is scheduled.
                if (e.NewValue is bool)
                {
                    bIsVisible = (bool)e.NewValue;
                }
                if (!bIsVisible)
                {
                    return;
                }
                // The wait runs on a pool thread, so the half-second delay does not block the UI.
                Task.Factory.StartNew(() =>
                {
                    DelayShowFocusSync();
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void DelayShowFocusSync()
        {
            try
            {
                // Delays focus by 500 ms after the view becomes visible. The text box may only be
                // touched on its own thread, which is why the Dispatcher call below is needed.
                Thread.Sleep(500);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ShowFocusUI();
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 显示账号框的焦点
        /// </summary>
        private void ShowFocusUI()
        {
            try
            {
                UserNameText.Focus();
                // Selecting all lets typing replace any name left from an earlier visit.
                UserNameText.SelectAll();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

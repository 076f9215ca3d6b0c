/*
 * Local-account login view. It collects the user name, password and the remember and auto-login
 * choices, validates them, and passes them to UserLoginWindow.LoginUser while a wait mask covers
 * the form. The result comes back through SetLoginResultUI. On success it closes the hosting
 * window after a short delay; on failure it removes the mask and re-enables the form. When the
 * view becomes enabled, it prefills credentials from a remembered database login or from the last
 * local account, and it may start an automatic login. The credential fields are written by
 * HandleUserLogin or AutoLogin and read by LoginUser.
 */
#region NameSpaces

using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Model.Wins;
using EvraVia.Views.DIYViews;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.UserLoginModule;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using VMSDatabase.Model.Database;
#endregion

namespace EvraVia.Views.UserLogin.UserLoginSplitDesign.LocalLogin
{
    /// <summary>
    /// LocalLoginContentView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalLoginContentView : UserControl
    {

        public LocalLoginContentView()
        {
            // These defaults hold only until a manual login or AutoLogin overwrites all four
            // fields.
            _bIsAutoLogin    = true;
            _bIsRemeberLogin = true;
            _sUserName       = string.Empty;
            _sPassword       = string.Empty;

            // The mask is created here so that InitView can attach it to the visual tree before
            // any login tries to show it.
            _objOperateSyncMaskView = new OperateSyncMaskView();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Runs on a worker task. It sleeps 1.5 s so the success state stays visible, then closes
        /// the containing window on the UI thread. It returns 0 in every case.
        /// </summary>
        private int IntervalCloseWindow()
        {
            try
            {
                Thread.Sleep(1500);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    Window objWindow = Window.GetWindow(this);
                    objWindow.Close();
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return 0;
        }

        /// <summary>
        /// Passing true shows the mask and disables the form. Passing false removes the mask, sends
        /// the result with code 0 for success or 1 for failure, and re-enables the form.
        /// </summary>
        private void RefreshLoginUi(
            bool    bIsLogining,
            bool    bIsLoginsuccess)
        {
            try
            {
                if(bIsLogining)
                {
                    _objOperateSyncMaskView?.SetWaitAWhileMask();
                    this.UserLoginGrid.IsEnabled = false;
                }
                else
                {
                    _objOperateSyncMaskView?.RemoveWaitAWhileMask(bIsLoginsuccess, bIsLoginsuccess ? 0 : 1);
                    this.UserLoginGrid.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void InitView()
        {
            try
            {
                // Both HandleLoaded and HandleIfShowLogin call this method. Without the guard, the
                // same mask element would be added to OperateSyncStatusMask twice, which WPF
                // rejects because the element already has a parent.
                if (_bIsInited)
                {
                    return;
                }

                // The flag is set before the setup runs, so a setup that throws is not retried.
                _bIsInited = true;

                if (null != _objOperateSyncMaskView)
                {
                    DialogHelper.RefreshUIVisibility(
                        OperateSyncStatusMask,
                        true,
                        false);

                    this.OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);

                    Grid.SetRow(_objOperateSyncMaskView,    0);
                    Grid.SetColumn(_objOperateSyncMaskView, 0);
                }

                // Starts in the idle state: the form is enabled and the mask is cleared.
                RefreshLoginUi(
                    false,
                    false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Reads the four credential fields, so callers must set them first. The form stays
        /// disabled under the mask until SetLoginResultUI reports the outcome.
        /// </summary>
        private void LoginUser()
        {
            bool bIsLoginSuccess = false;

            try
            {             
                RefreshLoginUi(true, bIsLoginSuccess);

                UserLoginWindow.LoginUser(
                    _bIsRemeberLogin,
                    _bIsAutoLogin,
                    _sUserName,
                    _sPassword);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke lets the login code report from any thread.
        /// </summary>
        public void SetLoginResultUI(bool bIsAutoLogin, bool bIsLoginSuccess)
        {
            //切线程需要处理原线程回复事情
            try
            {
                //不能用try 上下文语言会紊乱。写条件句就行
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (bIsLoginSuccess)
                    {
                        // The delayed close runs on a task so its 1.5 s sleep does not block the
                        // dispatcher while the window is still shown.
                        Task.Factory.StartNew(() =>
                        {
                            IntervalCloseWindow();
                        });
                    }
                    else
                    {
                        RefreshLoginUi(false, bIsLoginSuccess);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void AutoLogin(
            bool   bIsCallByCreateAccount,
            string sUserName,
            string  sPassword
            )
        {
            try
            {
                // A call from account creation turns off both remember and auto-login. Any other
                // call turns both on.
                _bIsRemeberLogin = !bIsCallByCreateAccount;
                _bIsAutoLogin    = !bIsCallByCreateAccount;
                _sUserName = sUserName;
                _sPassword = sPassword;

                // The controls are updated on the UI thread only to mirror the values. LoginUser
                // uses the fields, not the controls.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        this.RemeberUserChecker.IsChecked = _bIsRemeberLogin;
                        this.AutoLoginChecker.IsChecked   = _bIsAutoLogin;

                        this.UserNameText.Text   = _sUserName;
                        this.UserPassword.Password = _sPassword;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }));

                // This runs after the synchronous Invoke returns, so the controls already show
                // what is being submitted.
                LoginUser();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleUserLogin(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetValueOrDefault treats an indeterminate checkbox (null) as unchecked.
                _bIsRemeberLogin = this.RemeberUserChecker.IsChecked.GetValueOrDefault();
                _bIsAutoLogin    = this.AutoLoginChecker.IsChecked.GetValueOrDefault();

                _sUserName = this.UserNameText.Text;
                _sPassword = this.UserPassword.Password;

                // A name that is empty or only whitespace, such as "  ", shows a translated notice
                // and stops before the password is checked.
                if (StringHelper.IsEmptyOrSpace(ref _sUserName))
                {
                    ViewsModule.NotificationViewModule.TranslateMsgToNotify(
                        VMSTaskType.DefaultTask,
                        LanguageDefines._objEmptyUser.ToString());
                    return;
                }
                if (StringHelper.IsEmptyOrSpace(ref _sPassword))
                {
                    ViewsModule.NotificationViewModule.TranslateMsgToNotify(
                        VMSTaskType.DefaultTask,
                        LanguageDefines._objEmptyPassw.ToString());
                    return;
                }
              
                LoginUser();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance
                    && null != ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance._objUserAccessModule)
                {
                    this.DataContext = ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance._objUserAccessModule;
                }

                // Focus is set first, then InitView attaches the mask; InitView does nothing on
                // later loads.
                ShowFocusUI();
                InitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleGobackToLoginSwitch(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewsModule.UserLoginModule.LoginUIModule.SetLoginStep(LoginStep.SwitchLoginMode);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSignUpLocal(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewsModule.UserLoginModule.LoginUIModule.SetLoginStep(LoginStep.LocalSignUp);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Continues only when DialogHelperEx.IsUIChgEnableAbilityToTrue accepts the change in
        /// event arguments.
        /// </summary>
        private void HandleIfShowLogin(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (false == DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e))
                {
                    return;
                }

                string sName = LocalConfigHelper._LatestLocalLoginedAccount;

                // A remembered database login takes priority and fills both fields, with remember
                // checked and auto-login cleared. Otherwise only the last local account name is
                // filled, and only if that account still exists.
                if(UserAccessUniqueModule.GetDbRemeberdLoginInfo(ref _objAccountInfoInDb)
                    && null != _objAccountInfoInDb)
                {
                    this.UserNameText.Text   = _objAccountInfoInDb.OperateKey;
                    this.UserPassword.Password = _objAccountInfoInDb.Password;

                    this.RemeberUserChecker.IsChecked = true;
                    this.AutoLoginChecker.IsChecked = false;
                }
                else if(sName != null 
                    && sName.Length > 0
                    && UserAccessUniqueModule.CheckIfLatestLoginedAccountExist(sName))
                {
                    this.UserNameText.Text = sName;
                }

                if(null != ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance
                    && null != ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance._objUserAccessModule
                    && ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance._objUserAccessModule._IsAutoLoginToUI)
                {
                    // The mask must be attached before AutoLogin calls LoginUser, which shows it.
                    InitView();
                    // Without a remembered login _objAccountInfoInDb stays null and there is
                    // nothing to log in with.
                    if (null != _objAccountInfoInDb)
                    {
                        // Passing false keeps remember and auto-login switched on for this login.
                        AutoLogin(false, _objAccountInfoInDb.OperateKey, _objAccountInfoInDb.Password);
                    }
                }

                if (e.NewValue is bool && true == (bool)e.NewValue)
                {
                    // Focus is moved after a 60 ms delay on a worker task and then applied on the
                    // UI thread, giving the newly shown view time to accept it.
                    Task.Factory.StartNew(() =>
                    {
                        DelayShowFocusSync();
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void DelayShowFocusSync()
        {
            try
            {
                Thread.Sleep(60);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    ShowFocusUI();
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ShowFocusUI()
        {
            try
            {
                // SelectAll lets typing replace a prefilled user name.
                this.UserNameText.Focus();
                this.UserNameText.SelectAll();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void SubmitCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The command follows the same validation and login path as the login button.
                HandleUserLogin(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        //Var List ==============================================================================================//
        private bool                                                _bIsInited;
        private AccountInfoInDb                                     _objAccountInfoInDb;
        /// <summary>
        /// What the user typed and chose, handed to the login.
        /// </summary>
        private bool _bIsAutoLogin;
        private bool _bIsRemeberLogin;
        private string _sUserName;
        private string _sPassword;
        /// <summary>
        /// Wait mask shown over the view while the login runs.
        /// </summary>
        private OperateSyncMaskView _objOperateSyncMaskView;
    }
}

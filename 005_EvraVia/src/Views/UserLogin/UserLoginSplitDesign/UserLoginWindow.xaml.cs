/*
 * Runs a modal login dialog where the user picks local or cloud login, runs the chosen
 * certification on a worker queue and reports the outcome. A static field holds the one open
 * window: the constructor sets it and the Closed handler clears it. ShowPopUpWindow, BringToTop,
 * StoreAboutToCreateAcount and LocalCallAutoLogin return early while it is null, and otherwise act
 * on the live window. HandleSwitchLoginMode changes mode by setting the database type and login
 * step on LoginUIModule. A login stores the credentials in fields and queues HandleLoginUserSync,
 * which certifies against the backend chosen by VMSDbManager and then calls HandleLoginResult on
 * the UI thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using EvraVia.Model;
using EvraVia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

using EvraVia.Views.UserLogin.UserLoginSplitDesign.CloudLogin;
using EvraVia.Views.UserLogin.UserLoginSplitDesign.LocalLogin;
using EvraVia.Views.UserLogin.SignUp.LocalSignUp;

using CynoNia.Defines;
using EvraVia.ViewsModule.UserLoginModule;
using System.Windows.Input;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule;
using TaskDispatcher = CynoNia.Model.TaskDispatcher;

namespace EvraVia.Views.UserLogin.UserLoginSplitDesign
{
    /// <summary>
    /// UserLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserLoginWindow
    {
        #region Public data

        /// <summary>
        /// Result of the latest certification. HandleLoginUserSync sets it to false before each
        /// attempt, and ShowPopUpWindow reads it after the dialog closes.
        /// </summary>
        public bool _bIsLogined;

        #endregion

        #region private

        /// <summary>
        /// Compared in InitView with the build's OEM code to decide whether the company-name grid
        /// is refreshed.
        /// </summary>
        private const int CompanyNameOemCode = 7965;

        /// <summary>
        /// Filled as out parameters by the certification call. When true after a failed login,
        /// HandleLoginResult shows the lock message with this timeout instead of a generic failure.
        /// </summary>
        private bool _bIsLimitedToAccess = false;
        /// <summary>
        /// Set only through the object initializer in ShowPopUpWindow. It makes InitView open on
        /// the cloud view, and it makes closing or failing revert the database type to local.
        /// </summary>
        private bool _bIsJumpToCloudLoginFromLocal = false;

        private DateTime _objLockTimeout = DateTime.Now;
        /// <summary>
        /// What the user typed and chose, handed to the login.
        /// </summary>
        private bool _bIsAutoLogin;
        /// <summary>
        /// The constructor defaults both flags to true. HandleClose resets them to false along with
        /// the credentials.
        /// </summary>
        private bool _bIsRemeberLogin;
        private string _sUserName;
        private string _sPassword;
        /// <summary>
        /// The single live window. It is non-null from construction until Closed fires, and it
        /// guards against opening a second dialog.
        /// </summary>
        private static UserLoginWindow _objUserLoginWindow = null;
        #endregion

        #region Task

        /// <summary>
        /// Created on the first login and then reused, so later attempts go to the same queue.
        /// </summary>
        private CynoNia.Model.TaskDispatcher.ThreadQueueCommonLazyInstance _objLoginRelatedTask = null;

        #endregion

        #region Window popup

        /// <summary>
        /// Opens the dialog only if none is open. ShowDialog blocks until the window closes. After
        /// that, a cloud attempt that started from local and did not log in puts the database type
        /// back to local.
        /// </summary>
        public static void ShowPopUpWindow(Window objParentWindow, bool bIsJumpToLoginCloudFromLocal)
        {
            try
            {
                if (_objUserLoginWindow != null)
                {
                    return;
                }
                UserLoginWindow objLocalSignInWindow = new UserLoginWindow(objParentWindow)
                {
                    _bIsJumpToCloudLoginFromLocal = bIsJumpToLoginCloudFromLocal,
                };
                objLocalSignInWindow.ShowDialog();
                if (bIsJumpToLoginCloudFromLocal && !objLocalSignInWindow._bIsLogined)//如果是login switch 操作
                {
                    LoginUIModule.SetDbTypeBeforeLoginSwitch(LoginStep.LocalLogin);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Raising Topmost and dropping it again brings the window to the front without leaving it
        /// pinned above other windows.
        /// </summary>
        public static void BringToTop()
        {
            try
            {
                if (_objUserLoginWindow == null)
                {
                    return;
                }
                _objUserLoginWindow.Show();
                _objUserLoginWindow.Topmost = true;
                _objUserLoginWindow.Topmost = false;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The auto-login mode is reset only for a plain switch, not for a jump from local to
        /// cloud. Either way the login step returns to the mode picker, because LoginSwitch falls
        /// into the default branch of HandleSwitchLoginMode.
        /// </summary>
        private static void ResetLoginMode(bool bIsLoginSwitch, bool bIsJumpToLoginCloudFromLocal)
        {
            try
            {
                if (bIsLoginSwitch && !bIsJumpToLoginCloudFromLocal)
                {
                    LocalConfigHelper._VMSAutoLoginMode = VMSLoginMode.LoginSwitch;
                }
                HandleSwitchLoginMode(VMSLoginMode.LoginSwitch);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The login flag defaults to false. It stays false if an exception occurs or if the
        /// user-access singleton is missing after the dialog closes; otherwise it reports the
        /// access module's logged-in state.
        /// </summary>
        public static void ShowPopUpWindow(bool bIsSwitchLogin, bool bIsJumpToLoginCloudFromLocal, Window objParentWindow, out bool bIsUserLogined)
        {
            bIsUserLogined = false;
            try
            {
                ResetLoginMode(bIsSwitchLogin, bIsJumpToLoginCloudFromLocal);
                ShowPopUpWindow(objParentWindow, bIsJumpToLoginCloudFromLocal);

                if (UserAccessModuleSingleton.Instance == null)
                {
                    return;
                }
                UserAccessUniqueModule objUserAccessModuleSingleton = UserAccessModuleSingleton.Instance._objUserAccessModule;
                bIsUserLogined = objUserAccessModuleSingleton._IsLogined;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private static void ResetAtSwitchLoginMode()
        {
            try
            {
                if (UserAccessModuleSingleton.Instance == null || UserAccessModuleSingleton.Instance._objUserAccessModule == null)
                {
                    return;
                }
                // Clearing this flag makes the next view start without an account taken from the
                // database.
                UserAccessModuleSingleton.Instance._objUserAccessModule._HasAccountFromDb = false;//local账号密码置为空
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Forwards the account about to be created to the confirm view of the open window, if any.
        /// </summary>
        public static void StoreAboutToCreateAcount(ref DbAccountInfoShell objDbAccountInfoShell)
        {
            try
            {
                if (_objUserLoginWindow == null)
                {
                    return;
                }
                _objUserLoginWindow.CreateConfirmView.StoreAboutToCreateAcount(ref objDbAccountInfoShell);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Lets other views start a local auto-login through the open window; does nothing when no
        /// window is open.
        /// </summary>
        public static void LocalCallAutoLogin(bool bIsCallByCreateAccount, string sUserName, string sPassword)
        {
            try
            {
                if (_objUserLoginWindow == null)
                {
                    return;
                }
                _objUserLoginWindow.LocalLoginView.AutoLogin(bIsCallByCreateAccount, sUserName, sPassword);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /*Handle login */
        public static void LoginUser(bool bIsRemeberLogin, bool bIsAutoLogin, string sAccount, string sPassword)
        {
            try
            {
                // An empty account name stops the login before any state changes or task is
                // queued.
                if (StringHelper.IsEmpty(ref sAccount))
                {
                    return;
                }

                // The bool returned by HandleLoginUser is discarded here. The outcome arrives
                // later through HandleLoginResult.
                _objUserLoginWindow.HandleLoginUser(bIsRemeberLogin, bIsAutoLogin, sAccount, sPassword);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// LocalLogin opens the sign-up step when no account is stored, and the login step
        /// otherwise. CloudLogin always opens the cloud step. Every other value only shows the mode
        /// picker and leaves the database type unchanged. In all cases the stored-account flag is
        /// cleared afterwards.
        /// </summary>
        public static void HandleSwitchLoginMode(VMSLoginMode nLoginMode)
        {
            try
            {
                switch (nLoginMode)
                {
                    case VMSLoginMode.LocalLogin:
                        {
                            LoginUIModule.SetDbTypeBeforeLoginSwitch(LoginStep.LocalLogin);
                            if (UserAccessUniqueModule.CheckIfVMSStoredAccount())
                            {
                                LoginUIModule.SetLoginStep(LoginStep.LocalLogin);
                            }
                            else
                            {
                                LoginUIModule.SetLoginStep(LoginStep.LocalSignUp);
                            }
                        }
                        break;
                    case VMSLoginMode.CloudLogin:
                        {
                            LoginUIModule.SetDbTypeBeforeLoginSwitch(LoginStep.CloudLogin);
                            LoginUIModule.SetLoginStep(LoginStep.CloudLogin);
                        }
                        break;
                    default:
                        LoginUIModule.SetLoginStep(LoginStep.SwitchLoginMode);
                        break;
                }
                ResetAtSwitchLoginMode();//local账号密码置为空
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Constructor and window event

        public UserLoginWindow(Window objParentWindow)
        {
            _bIsRemeberLogin = true;
            _bIsAutoLogin = true;
            _sUserName = string.Empty;
            _sPassword = string.Empty;

            try
            {
                InitializeComponent();
                // Registered after InitializeComponent, so the static helpers never see a window
                // whose named views have not been created.
                _objUserLoginWindow = this;

                bool bIsHasMinMaxButton = false;
                bool bIsLockLogin = true;
                bool bIsCenter = true;
                DialogHelperEx.SetWndPopupStyle(this,
                    bIsHasMinMaxButton,
                    bIsLockLogin,
                    bIsCenter,
                    objParentWindow,
                    true);

                // HandleClose clears the static reference, and that lets the next ShowPopUpWindow
                // create a fresh window.
                Closed += HandleClose;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClose(object sender, EventArgs e)
        {
            try
            {
                // Wipes the typed credentials and flags so they do not outlive the dialog.
                _bIsAutoLogin = false;
                _bIsRemeberLogin = false;
                _sUserName = string.Empty;
                _sPassword = string.Empty;
                _objUserLoginWindow = null;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitView();
                // Topmost is cleared after the view is initialised, so the dialog does not stay
                // above other windows.
                Topmost = false;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitView()
        {
            try
            {
                // Binds the whole window to the shared login UI module, when it exists, so the
                // step changes made through LoginUIModule drive which view is shown.
                if (LoginUIModuleSingleton.Instance != null && LoginUIModuleSingleton.Instance._objLoginUIModule != null)
                {
                    DataContext = LoginUIModuleSingleton.Instance._objLoginUIModule;
                }

                // A jump from local skips the saved modes and goes straight to cloud login.
                // Otherwise a saved auto-login mode of Local or Cloud opens that view, and the
                // last-used mode only sets keyboard focus on its button.
                if (_bIsJumpToCloudLoginFromLocal)
                {
                    CloudLoginView.SetJumpFromLocalUI();
                    HandleSwitchLoginMode(VMSLoginMode.CloudLogin);
                }
                else
                {
                    VMSLoginMode nAutoLoginMode = LocalConfigHelper._VMSAutoLoginMode;
                    VMSLoginMode nLastLoginMode = LocalConfigHelper._VMSLastLoginMode;

                    if (nAutoLoginMode == VMSLoginMode.CloudLogin || nAutoLoginMode == VMSLoginMode.LocalLogin)
                    {
                        HandleSwitchLoginMode(nAutoLoginMode);
                    }
                    switch (nLastLoginMode)
                    {
                        case VMSLoginMode.LoginSwitch:
                            {
                            }
                            break;
                        case VMSLoginMode.LocalLogin:
                            {
                                LocalLoginBtn.Focus();
                            }
                            break;
                        case VMSLoginMode.CloudLogin:
                            {
                                CloudLoginBtn.Focus();
                            }
                            break;
                    }
                }

                //显示下方公司名字
                if ((int)IVYPublishDefines._nVMSOemCode == CompanyNameOemCode)
                {
                    // Only the one OEM code refreshes this grid; every other code leaves it as the
                    // XAML sets it.
                    DialogHelper.RefreshUIVisibility(CompanyNameGrid, false, false, 0.4);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private bool HandleLoginUser(bool bIsRemeberLogin, bool bIsAutoLogin, string sAccount, string sPassword)
        {
            try
            {
                // The fields carry the input to HandleLoginUserSync, which runs on the task queue
                // and takes no parameters.
                _bIsRemeberLogin = bIsRemeberLogin;
                _bIsAutoLogin = bIsAutoLogin;
                _sUserName = sAccount;
                _sPassword = sPassword;

                if (_objLoginRelatedTask == null)
                {
                    _objLoginRelatedTask = new CynoNia.Model.TaskDispatcher.ThreadQueueCommonLazyInstance(1, true, false, true, true);
                }

                CynoNia.Model.TaskDispatcher.ThreadQueueCommonLazyInstance.StartTask(16,
               HandleLoginUserSync, ref _objLoginRelatedTask,
               CynoNia.Model.TaskDispatcher.ThreadCallBackType.CallBackFun1,
               null, false);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // Returns the field as it stands when StartTask returns, not necessarily the result of
            // the attempt just queued.
            return _bIsLogined;
        }

        private void HandleLoginUserSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            // Local login has no result code of its own, so it maps success to 0 and failure to 3.
            // Cloud login overwrites both the code and the message through its out parameters.
            int nResult = 1;
            _bIsLogined = false;
            string sErrorMsg = string.Empty;
            VMSLoginMode nVMSLoginMode = VMSLoginMode.LoginSwitch;
            try
            {
                // The backend follows the database mode that HandleSwitchLoginMode set through
                // LoginUIModule, not the mode that was passed in.
                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)//本地登录
                {
                    nVMSLoginMode = VMSLoginMode.LocalLogin;
                    _bIsLogined = UserAccessUniqueModule.LocalLoginCertification(_bIsAutoLogin, _bIsRemeberLogin, _sUserName, _sPassword, out _bIsLimitedToAccess, out _objLockTimeout);
                    nResult = _bIsLogined == true ? 0 : 3;
                }
                else//云登录
                {
                    nVMSLoginMode = VMSLoginMode.CloudLogin;
                    _bIsLogined = UserAccessUniqueModule.CloudLoginCertification(_bIsAutoLogin, _bIsRemeberLogin, _sUserName, _sPassword, out _bIsLimitedToAccess, out _objLockTimeout, out nResult, out sErrorMsg);
                }

                LoginUIModule.GetLoginStep();
                // Invoke marshals to the UI thread because HandleLoginResult updates views and
                // notifications. It runs synchronously, so the queued task finishes only after the
                // UI update.
                Dispatcher.Invoke(() =>
                {
                    HandleLoginResult(nVMSLoginMode, nResult, sErrorMsg);
                });
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleLoginResult(VMSLoginMode nVMSLoginMode, int nResult, string sErrorMsg)
        {
            try
            {
                // On failure, priority goes to the lock message, then to a non-empty backend error
                // with a non-zero code, then to the generic failure. For example, a failed local
                // login gives code 3 with an empty message, so it always falls through to the
                // generic failure text.
                if (!_bIsLogined)
                {
                    if (_bIsLimitedToAccess)//账号仍在锁定期
                    {
                        string sMsg = LanguageDefines._objAccountLock.ToString() + " " + LanguageDefines._objAccountUnLock.ToString();
                        sMsg += _objLockTimeout.ToString("yyyy-MM-dd HH:mm:ss");
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, sMsg, 0);
                    }
                    else
                    {
                        if (nResult != 0 && sErrorMsg != null && sErrorMsg.Length > 0)//根据返回的错误提示框架提示信息
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sErrorMsg, 0);
                        }
                        else
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objLoginFail.ToString(), 0);
                        }
                    }
                }
                else
                {
                    LocalConfigHelper._VMSLastLoginMode = nVMSLoginMode;
                    // Success records the mode used as the last mode. It becomes the auto-login
                    // mode only when auto-login was chosen; otherwise the next start shows the
                    // mode picker.
                    LocalConfigHelper._VMSAutoLoginMode = _bIsAutoLogin ? nVMSLoginMode : VMSLoginMode.LoginSwitch;
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objSuccess.ToString(), 0);
                }

                // Only the view matching the mode just used gets the result, so it can update its
                // own controls.
                if (nVMSLoginMode == VMSLoginMode.LocalLogin)
                {
                    LocalLoginView.SetLoginResultUI(_bIsAutoLogin, _bIsLogined);
                }
                else
                {
                    CloudLoginView.SetLoginResultUI(_bIsAutoLogin, _bIsLogined);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Click event
        private void HandleSwitchCloudLogin(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleSwitchLoginMode(VMSLoginMode.CloudLogin);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSwitchLocalLogin(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleSwitchLoginMode(VMSLoginMode.LocalLogin);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleCloseLoginWnd(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Closing a cloud attempt that started from local restores the local database
                // type, the same as ShowPopUpWindow does after an unsuccessful dialog.
                if (_bIsJumpToCloudLoginFromLocal)
                {
                    LoginUIModule.SetDbTypeBeforeLoginSwitch(LoginStep.LocalLogin);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Resource
        /// <summary>
        /// Sends the window back to the mode picker each time WPF queries whether the bound command
        /// can run.
        /// </summary>
        private void HandleHotKeyCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                LoginUIModule.SetLoginStep(LoginStep.SwitchLoginMode);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
    }
}

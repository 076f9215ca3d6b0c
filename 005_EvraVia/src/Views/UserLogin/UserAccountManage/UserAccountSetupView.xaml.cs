/*
 * Hosts the account settings panel, which switches between a local account list and cloud account
 * and cloud password pages, with a shared wait mask over them. On load it binds to the user access
 * module, checks the page that matches the current login type, shows the wait mask and starts a
 * refresh. The refresh is queued through ThreadQueueCommonLazyInstance; it reads the logged-in and
 * stored accounts, fills the local or cloud child grids and then removes the mask. The static
 * _objUserAccountSetupView is set on load so that the static RefreshAccountInfos can reach the
 * loaded instance. Saving works only on the two cloud pages and reports success or failure through
 * the same mask.
 */
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using EvraVia.Model;
using EvraVia.Views.DIYViews;
using EvraVia.Views.UserLogin.AdminAccessConfigSet;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.UserLogin.UserAccountManage
{
    public partial class UserAccountSetupView : UserControl
    {
        /// <summary>
        /// common param define
        /// </summary>
        public static UserAccountSetupView _objUserAccountSetupView = null;

        /// <summary>
        /// is login status
        /// </summary>
        bool _bIsLogined;

        /// <summary>
        /// wait a while wait or show save info results
        /// </summary>
        OperateSyncMaskView _objOperateSyncMaskView = null;

        /// <summary>
        /// last login info
        /// </summary>
        AccountInfoInDb _objLoginedAccountInfoInDb = null;
        /// <summary>
        /// Filled by GetLoginedCloudAccountInfo during a refresh in cloud mode and passed by ref to
        /// both cloud grids; a refresh in local mode leaves it unchanged.
        /// </summary>
        AccountInfoInCloud _objAccountInfoInCloud = null;

        /// <summary>
        /// ui refresh notify
        /// </summary>
        ThreadQueueCommonLazyInstance _objAccountSetupRelatedTask = null;

        /// <summary>
        /// Local accounts shown in the account list.
        /// </summary>
        ObservableCollection<AccountInfoInDb> _dicAccountInfoInDb;

        /// <summary>
        /// common view init
        /// </summary>
        public UserAccountSetupView()
        {
            // The collection is created before InitializeComponent so it exists before any
            // refresh; GetDbAllAcountInfos later receives it by ref.
            _dicAccountInfoInDb = new ObservableCollection<AccountInfoInDb>();
            try
            {
                // Failures while building the XAML are passed to ExceptionParser instead of
                // propagating, so the constructor still returns a control.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Creates the wait mask once and places it in cell 0,0 of OperateSyncStatusMask;
        /// SetWaitAWhileMask and RemoveWaitAWhileMaskUI do nothing while _objOperateSyncMaskView is
        /// null, so this must run before them.
        /// </summary>
        private void InitView()
        {
            try
            {
                if (null == _objOperateSyncMaskView)
                {
                    _objOperateSyncMaskView = new OperateSyncMaskView();
                }
                if (null == _objOperateSyncMaskView)
                {
                    return;
                }
                OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);
                Grid.SetRow(_objOperateSyncMaskView, 0);
                Grid.SetColumn(_objOperateSyncMaskView, 0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// when view is loaded will run this function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registering the instance first lets the static RefreshAccountInfos reach this
                // control; until this line runs, that method returns without doing anything.
                UserAccountSetupView._objUserAccountSetupView = this;
                if (UserAccessModuleSingleton.Instance != null && UserAccessModuleSingleton.Instance._objUserAccessModule != null)
                {
                    this.DataContext = UserAccessModuleSingleton.Instance._objUserAccessModule;
                    // Local login opens the account management page and hides the save and cancel
                    // buttons, since HandleSaveConfigs returns early on that page; any other login
                    // type opens the cloud account page with the buttons shown.
                    if (UserAccessUniqueModule.GetLoginType() == DbLoginType.LOGIN_TYPE_LOCAL)
                    {
                        AccountManagementSelector.IsChecked = true;
                        DialogHelper.RefreshUIVisibility(SaveOrCancelGrid, false, false, 0.4);
                    }
                    else
                    {
                        CloudAccountSetupSelector.IsChecked = true;
                        DialogHelper.RefreshUIVisibility(SaveOrCancelGrid, true, false, 0.4);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // This second block runs even if the binding step above failed; the order matters
            // because the mask must exist before it is shown, and the queued refresh removes it
            // when it finishes.
            try
            {
                InitView();
                SetWaitAWhileMask();
                RefreshAccountInfos();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// refresh accounts in db
        /// </summary>
        public void RefreshAllAccountInfos()
        {
            // Dispatcher.Invoke is synchronous, so the account list is reloaded on the UI thread
            // before the caller continues; ShowDbRelatedAccessInfoSync relies on this to pass the
            // fresh list to the local grid.
            this.Dispatcher.Invoke(new Action(() => {
            try
            {
                UserAccessUniqueModule.GetDbAllAcountInfos(ref _dicAccountInfoInDb);
            }
            catch (Exception ex1)
            {
                ExceptionHelper.ExceptionParser(false, ref ex1, true);
            }
            }));
        }

        /// <summary>
        /// refresh account info
        /// </summary>
        public static void RefreshAccountInfos()
        {
            try
            {
                if (_objUserAccountSetupView == null)
                {
                    return;
                }
                _objUserAccountSetupView.HandleRefreshAccountInfos();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleRefreshAccountInfos()
        {
            try
            {
                // The database is not read here; the work is queued as ShowDbRelatedAccessInfoSync
                // through StartTask, and _objAccountSetupRelatedTask is passed by ref so StartTask
                // can set or reuse the task holder kept in this field.
                ThreadQueueCommonLazyInstance.StartTask(1, new ThreadCallBackFun1(ShowDbRelatedAccessInfoSync),
                                                        ref _objAccountSetupRelatedTask, ThreadCallBackType.CallBackFun1, null, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs as the queued callback; the out flag is always set false, and every path, including
        /// the early return and any exception, removes the wait mask in finally with bIsSave false
        /// and result 0.
        /// </summary>
        private void ShowDbRelatedAccessInfoSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (UserAccessModuleSingleton.Instance == null || UserAccessModuleSingleton.Instance._objUserAccessModule == null)
                {
                    return;
                }
                bool bIsNeedLogin;
                // Records whether an account is logged in and loads that account's database record
                // into _objLoginedAccountInfoInDb.
                _bIsLogined = UserAccessUniqueModule.GetAlreadyLoginedAccount(ref _objLoginedAccountInfoInDb, out bIsNeedLogin);
                RefreshAllAccountInfos();
                // The mode is read from VMSDbManager._nDbLoginMode here, while HandleLoaded used
                // GetLoginType(); local mode only fills the local grid with the login state, the
                // logged-in record and the account list.
                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    LocalAccountSetupGrid.SetAccountsInDb(_bIsLogined, ref _objLoginedAccountInfoInDb, ref _dicAccountInfoInDb);
                }
                else
                {
                    string sErrorMsg;
                    int nCloudResult;
                    UserAccessUniqueModule.GetLoginedCloudAccountInfo(out _objAccountInfoInCloud, out nCloudResult, out sErrorMsg);
                    // A notification is raised only when the cloud call reports a nonzero result
                    // with a non-empty message, for example result 3 with a message; result 0, or
                    // a null or empty message, shows nothing, and the cloud grids are filled in
                    // either case.
                    if (nCloudResult != 0 && sErrorMsg != null && sErrorMsg.Length > 0)
                    {
                        try
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.CloudRefSrvInfosTask, sErrorMsg, 0);
                            }));
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                    // Both cloud pages get the cloud info; the password page also gets the local
                    // database record of the logged-in account.
                    CloudAccountSetupGrid.SetCloudLoginedInfo(ref _objAccountInfoInCloud);
                    CloudPwdSetupGrid.SetCloudLoginedInfo(ref _objLoginedAccountInfoInDb, ref _objAccountInfoInCloud);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    RemoveWaitAWhileMaskUI(false, 0);
                }
                catch (Exception exInner)
                {
                    ExceptionHelper.ExceptionParser(false, ref exInner, true);
                }
            }
        }
        /// <summary>
        /// change vms start admin access set
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleModifyVMSAccessMode(object sender, RoutedEventArgs e)
        {
            try
            {
                // The popup is shown first, and the need-login setting is turned on after that
                // call returns, whatever the user did in the popup.
                AdminAccessWindow.ShowPopUpWindow();
                UserAccessUniqueModule.SetIfVMSNeedLogin(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// if user account in cloud mode will login out
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleUserLogout(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the account switch to MainWindowModule with this control's window as the
                // owner; the flag meanings belong to SwitchUserAccount.
                MainWindowModule.SwitchUserAccount(true, true, Window.GetWindow(this), false, false);
            }
            catch (Exception exInner)
            {
                ExceptionHelper.ExceptionParser(false, ref exInner, true);
            }
        }

        /// <summary>
        /// close this wins
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClickCancleBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the whole hosting window, not just this control.
                Window.GetWindow(this).Close();
            }
            catch (Exception exInner)
            {
                ExceptionHelper.ExceptionParser(false, ref exInner, true);
            }
        }

        /// <summary>
        /// save current config infos for specified row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSaveConfigs(object sender, RoutedEventArgs e)
        {
            bool bIsSaveSucceed = false;
            try
            {
                // The local account page has nothing to save, so the method returns before showing
                // the mask; because the return leaves the method, the save block below is skipped
                // as well.
                if (AccountManagementSelector.IsChecked == true)
                {
                    return;
                }
                SetWaitAWhileMask();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            try
            {
                // Only the checked cloud page saves; if neither cloud selector is checked,
                // bIsSaveSucceed stays false.
                if (CloudAccountSetupSelector.IsChecked == true)
                {
                    bIsSaveSucceed = CloudAccountSetupGrid.HandleSaveAccountInfoToCloud();
                }
                else if (CloudPwdSetupSelector.IsChecked == true)
                {
                    bIsSaveSucceed = CloudPwdSetupGrid.HandleSavePwdInfosToCloud();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // The result code is 0 on success and 1 otherwise, so a failed save, a caught
                    // exception or no checked cloud page all show result 1 with bIsSave true.
                    RemoveWaitAWhileMaskUI(true, bIsSaveSucceed ? 0 : 1);
                }
                catch (Exception exInner)
                {
                    ExceptionHelper.ExceptionParser(false, ref exInner, true);
                }
            }
        }
        /// <summary>
        /// Shows the busy state: the details grid is updated through RefreshUIVisibility with its
        /// first flag false and the mask view is told to show its wait state, both on the mask's
        /// dispatcher so the method can be called from any thread.
        /// </summary>
        private void SetWaitAWhileMask()
        {
            try
            {
                if (null == _objOperateSyncMaskView)
                {
                    return;
                }
                OperateSyncStatusMask.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        DialogHelper.RefreshUIVisibility(AccountSetupDetailGrid, false, true, 0.4);
                        _objOperateSyncMaskView.SetWaitAWhileMask(0);
                    }
                    catch (Exception exInner)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exInner, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// close mask when process is done
        /// </summary>
        public void RemoveWaitAWhileMaskUI(bool bIsSave, int nResult)
        {
            // Reverses SetWaitAWhileMask by calling RefreshUIVisibility with the first flag true,
            // then passes bIsSave and nResult to the mask view so it can show the outcome; it does
            // nothing if InitView has not created the mask.
            try
            {
                if (null == _objOperateSyncMaskView)
                {
                    return;
                }
                OperateSyncStatusMask.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        DialogHelper.RefreshUIVisibility(AccountSetupDetailGrid, true, true, 0.4);
                        _objOperateSyncMaskView.RemoveWaitAWhileMask(bIsSave, nResult, 0);
                    }
                    catch (Exception exInner)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exInner, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

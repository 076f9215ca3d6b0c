/*
 * A user control that collects a device account name and password, tests a login against the
 * device stored under a unique key, and reports the outcome to its parent ModifyAccountView.
 * InitView must run first to store the key, the parent view and the root window. CheckCfgUI then
 * copies the input boxes into the public credential fields that HandleTestDevice(out bool) reads.
 * The button and submit command only forward to the parent's HandleTestDevice. The out-parameter
 * overload performs the login, marshals the result through Dispatcher.Invoke to
 * HandleTestResultUI, and calls the parent's ReleaseMask in a finally block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using CynoNia.Model.WinApi;
using VMSDatabase.Model.Database;
using EvraVia.ViewsModule.WebModule;
using CyvaRia.Model.Device;

namespace EvraVia.Views.DeviceRelatedSet.DevAccount
{
    /// <summary>
    /// Interaction logic for CheckLoginView.xaml
    /// </summary>
    public partial class CheckLoginView : UserControl
    {
        public CheckLoginView()
        {
            // The key starts empty so that HandleDeleteDevice returns early until InitView
            // supplies a real key.
            _sDevUniqueKey = string.Empty;
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region Auth

        /// <summary>
        /// Written only by HandleTestResultUI and passed to the parent through SetTestResult; it
        /// becomes true only when the login succeeded and, for a changed account, the change was
        /// also saved.
        /// </summary>
        public bool _bHasTestLoginSuccess;

        public string _sDeviceUser;

        public string _sDevicePassword;

        #endregion

        #region Event

        /// <summary>
        /// Key, parent and root window are stored before the null check, so they are kept even when
        /// objDevBaseInfo is null; in that case the name text is left unchanged and the user box
        /// does not receive focus.
        /// </summary>
        public void InitView(
            string sDevUniqueKey, 
            ref DevBaseInfos objDevBaseInfo, 
            ref ModifyAccountView objCheckLoginParentView, 
            ref Window objRootWnd)
        {
            try
            {
                _sDevUniqueKey = sDevUniqueKey;
                _objCheckLoginParentView = objCheckLoginParentView;
                _objRootWnd = objRootWnd;

                if (objDevBaseInfo == null)
                {
                    return;
                }
                if (objDevBaseInfo._objInfoInDb.Name != null)
                {
                    ModifyAccNameText.Text = objDevBaseInfo._objInfoInDb.Name;
                }
                ModifyAccUserText.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns false when the user name is empty or an exception occurs; an empty password is
        /// accepted here and is left for HandleTestDevice(out bool) to handle.
        /// </summary>
        public bool CheckCfgUI()
        {
            var bRes = false;
            try
            {
                _sDeviceUser = ModifyAccUserText.Text;
                _sDevicePassword = ModifyAccPasswordText.Password;

                if (StringHelper.IsEmpty(ref _sDeviceUser))
                {
                    return false;
                }

                bRes = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRes;
        }

        /// <summary>
        /// Does nothing until InitView has set the parent view, since the actual test is started by
        /// the parent.
        /// </summary>
        private void HandleTestDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objCheckLoginParentView == null)
                {
                    return;
                }

                _objCheckLoginParentView.HandleTestDevice(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// bIsNeedClearCurrentThreadTasks is always false on return. Notifications and result
        /// handling go through Dispatcher.Invoke, so the UI work runs on the control's dispatcher
        /// thread whichever thread calls this.
        /// </summary>
        public void HandleTestDevice(out bool bIsNeedClearCurrentThreadTasks)
        {
            var bIsNeedModifyAccount = false;
            var bIsDifferentAccount = false;
            bool bIsSaveToVMSDevDic;
            int nResult;

            bIsNeedClearCurrentThreadTasks = false;
            DevBaseInfos objDevBaseInfo;
            try
            {
                // This early return still reaches the finally block, so the parent's mask is
                // released.
                if (StringHelper.IsEmpty(ref _sDeviceUser))
                {
                    return;
                }
                // A null password becomes "" so the Equals calls on the stored password below
                // cannot throw.
                if (_sDevicePassword == null)
                {
                    _sDevicePassword = "";
                }

                _objRefCurrDevInfo = DeviceInfosModule.FindDevice(_sDevUniqueKey);
                if (_objRefCurrDevInfo == null)
                {
                    Dispatcher.Invoke(
                        new Action(() =>
                        {
                            try
                            {
                                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask,
                                    LanguageDefines._objDeviceNotFind.ToString(), 0);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.ExceptionParser(false, ref ex, true);
                            }

                            // This return only leaves the lambda; the method itself exits on the
                            // next line.
                            return;
                        }));
                    return;
                }

                // GenerateNewConnectionInfos fills a new DevBaseInfos from the stored device's
                // base info. The credentials set below are written into this new object, which is
                // what TestLoginDevice receives.
                objDevBaseInfo = new DevBaseInfos();
                var objDeviceAbilities = new DeviceAbilities();
                objDevBaseInfo.GenerateNewConnectionInfos(ref _objRefCurrDevInfo._objBaseInfos);
                // The account counts as different when the stored user, password or IP is null, or
                // when the entered user or password differs. Example: stored admin/abc, entered
                // admin/abc with an IP gives false; entered admin/abd gives true.
                if (objDevBaseInfo._objInfoInDb.User == null ||
                    objDevBaseInfo._objInfoInDb.Password == null ||
                    objDevBaseInfo._objInfoInDb.IP == null ||
                    ((!objDevBaseInfo._objInfoInDb.User.Equals(_sDeviceUser)) ||
                    (!objDevBaseInfo._objInfoInDb.Password.Equals(_sDevicePassword))))
                {
                    bIsDifferentAccount = true;
                }
                if (objDevBaseInfo._objInfoInDb.User == null || _sDeviceUser.Length > 0)
                {
                    objDevBaseInfo._objInfoInDb.User = _sDeviceUser;
                }
                objDevBaseInfo._objInfoInDb.Password = _sDevicePassword;
                
                string sPwd = "";
                // For admin with an empty password, a password is generated from the device Uid
                // and used instead. If generation fails, the password stays empty, and a
                // successful login then forces the account-modify path.
                if (objDevBaseInfo._objInfoInDb.User.Equals("admin") && objDevBaseInfo._objInfoInDb.Password.Equals(""))
                {
                    if (DeviceHelper.GeneratePwdFromComputingUID(objDevBaseInfo._objInfoInDb.Uid, ref sPwd))
                    {
                        objDevBaseInfo._objInfoInDb.Password = sPwd;
                        bIsDifferentAccount = true;
                    }
                }
                // Passed to TestLoginDevice as its UI-test-login flag.
                const bool bIsUiTestLogin = false;

                bIsNeedModifyAccount = false;
                // Try login
                bool bCanCreateDeviceByCloudAccess = CloudBusinessModule.IsCanAccess(
                    CloudUsageType.Device,
                    out AccountInfoInDb objAccInfoInDb);
                // The code treats a result of 0 as success. The call also reports whether the
                // device type needs refreshing, the new type, and whether the account was saved to
                // the device dictionary.
                nResult = DeviceInfoManager.TestLoginDevice(bCanCreateDeviceByCloudAccess, true,
                    bIsUiTestLogin, bIsDifferentAccount, ref objDevBaseInfo, ref objDeviceAbilities,
                    out var bIsNeedRefreshDevType, out bIsSaveToVMSDevDic, out var nDevType);
                // An account change is required when the SDK reports that access was already
                // modified, or when the login succeeded with admin and an empty password.
                if (nResult == (int)IVYClient_ErrorEx.IVYClient_DeviceAccessIsAreadyModify)
                {
                    bIsNeedModifyAccount = true;
                }
                else if (nResult == 0 && objDevBaseInfo._objInfoInDb.User.Equals("admin") && objDevBaseInfo._objInfoInDb.Password.Equals(""))
                {
                    bIsNeedModifyAccount = true;
                }

                if (nResult == 0)
                {
                    // The stored device's type is refreshed only after a successful login and only
                    // when TestLoginDevice asked for it.
                    if (bIsNeedRefreshDevType)
                    {
                        _objRefCurrDevInfo._objBaseInfos.RefreshDeviceType((uint)nDevType);
                    }
                }
                Dispatcher.Invoke(
                    new Action(() =>
                    {
                        try
                        {
                            HandleTestResultUI(bIsNeedModifyAccount, bIsDifferentAccount, bIsSaveToVMSDevDic, nResult, ref objDevBaseInfo);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Runs after every path, including early returns. A null parent throws here
                    // and is caught.
                    _objCheckLoginParentView.ReleaseMask();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Chooses between three outcomes: open a nested account-modify dialog, accept the
        /// successful login, or show the SDK error. In every case the finally block reports the
        /// result to the parent.
        /// </summary>
        private void HandleTestResultUI(bool bIsNeedModifyAccount, bool bIsDifferentAccount, bool bIsSaveToVMSDevDic, int nResult, 
            ref DevBaseInfos objDevBaseInfo)
        {
            var bIsNeedClose = false;
            try
            {
                if (bIsNeedModifyAccount)
                {
                    // The parent is hidden while a modal ModifyAccountView in
                    // HandleDeviceCreateAccount mode edits the new info. ShowDialog blocks until
                    // it closes; if creation fails, the parent is shown again and stays open.
                    _objCheckLoginParentView.Hide();

                    var objModifyView = new ModifyAccountView(objDevBaseInfo._objInfoInDb.DevMapUniqueKey,
                        objDevBaseInfo, AccountModifyType.HandleDeviceCreateAccount, _objRootWnd);
                    objModifyView.ShowDialog();

                    if (objModifyView.GetIfCreateSuccess())
                    {
                        _bHasTestLoginSuccess = true;
                        bIsNeedClose = true;
                    }
                    else
                    {
                        _bHasTestLoginSuccess = false;
                        _objCheckLoginParentView.Show();
                    }
                }
                else
                {
                    if (nResult == 0)
                    {
                        bIsNeedClose = true;
                        _bHasTestLoginSuccess = true;

                        // On a successful login the stored device is marked as test-login
                        // successful before any account-change check.
                        DeviceInfoManager.SetTestLoginSuccess(ref _objRefCurrDevInfo);
                        if (bIsDifferentAccount)
                        {
                            // For a changed account, success counts only if it was saved to the
                            // device dictionary. Otherwise a failure notice is shown and the flag
                            // is cleared, but bIsNeedClose stays true, so the parent still closes.
                            if (bIsSaveToVMSDevDic)
                            {
                                NotificationViewModule.TranslateMsgToNotify(
                                VMSTaskType.AccountTask,
                                LanguageDefines._objDeviceModifySuc.ToString(), 0);
                            }
                            else
                            {
                                NotificationViewModule.TranslateMsgToNotify(
                                VMSTaskType.AccountTask,
                                LanguageDefines._objDeviceModifyFail.ToString(), 0);
                                _bHasTestLoginSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        // A nonzero result is turned into an SDK error notification and the parent
                        // view stays open.
                        NotificationViewModule.TranslateSDKErrorToNotify(0, nResult, 0);
                    }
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
                    // The parent always receives the final flag and is closed with the entered
                    // credentials only when a success path set bIsNeedClose.
                    _objCheckLoginParentView.SetTestResult(_bHasTestLoginSuccess);
                    if (bIsNeedClose)
                    {
                        _objCheckLoginParentView.HandleCloseView(_sDeviceUser, _sDevicePassword);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Builds a message such as the confirm text, a blank line, then "Device  :  [ name ]",
        /// using the raw key when the device is not found.
        /// </summary>
        private void HandleDeleteDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                if (StringHelper.IsEmpty(ref _sDevUniqueKey))
                {
                    return;
                }

                var sMsg = LanguageDefines._objDeviceDeleteConfirm.ToString() + "\n\n";
                sMsg += LanguageDefines._objDevice.ToString();

                var refDeviceInfo =
                    DeviceInfosModule.FindDevice(_sDevUniqueKey);
                if (refDeviceInfo != null)
                {
                    sMsg += "  :  [ " + refDeviceInfo._objBaseInfos._objInfoInDb.Name + " ]";
                }
                else
                {
                    sMsg += "  :  [ " + _sDevUniqueKey + " ]";
                }

                DialogHelperEx.PopupOperateConfirmWnd(_sDevUniqueKey,
                    VMSTaskType.DevDeleteTask, sMsg, "", "", true);
                // The parent is closed as soon as PopupOperateConfirmWnd returns, passing the
                // current credentials.
                _objCheckLoginParentView.HandleCloseView(_sDeviceUser, _sDevicePassword);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        /// <summary>
        /// Set by HandleTestDevice(out bool) and used afterwards by HandleTestResultUI for
        /// SetTestLoginSuccess.
        /// </summary>
        private DeviceInfo _objRefCurrDevInfo;

        private string _sDevUniqueKey;

        /// <summary>
        /// Set by InitView. Only the click handler checks it for null; the other methods rely on
        /// InitView having run.
        /// </summary>
        private ModifyAccountView _objCheckLoginParentView;

        private Window _objRootWnd;
        #region Camera

        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancel closes the parent with empty credentials rather than the entered ones.
                _objCheckLoginParentView.HandleCloseView("", "");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        /// <summary>
        /// The submit command follows the same path as the test button.
        /// </summary>
        private void SubmitCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                HandleTestDevice(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

    }
}

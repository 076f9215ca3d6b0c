/*
 * Code-behind for a panel that lists a device's user accounts, lets the user pick one, and stages
 * add, modify and delete requests through a modal account editor. The button handlers do not talk
 * to the device themselves. Each one fills a staging object or the selected row, records the
 * operation type in the shared setup parameters and requests the UserAccounts setup task.
 * HandleSetting reads that operation type and the save flag, sends the matching command through
 * DeviceCmdManager, then re-reads the account list so the grid matches the device. InitView must
 * run first, because it stores the device and setup parameters that every later method reads.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CyvaRia;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.ViewsModule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CynoNia.Defines.DeviceDefines;
using EvraVia.Views.DeviceSetup.IpcNvrCommonViews;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.BasicChildViews
{
    public partial class DeviceAccount : UserControl
    {
        /// <summary>
        /// Guards InitView so the stored parameters and the privilege list are set up only once per
        /// control instance.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Device identity and info (unique key, device info, base infos) used by every command and
        /// by the login-account checks.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup state: SDK type, save flag, loaded flag and the pending operation type that
        /// HandleSetting dispatches on.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Row last picked in DevAccountList; it outlives list refreshes so the same row can be
        /// reselected after the device is re-read.
        /// </summary>
        private int _nSelectedAccountIndex;
        /// <summary>
        /// 是否显示管理员权限
        /// </summary>
        private bool _bIsShowAdminPrivilege = false;
        /// <summary>
        /// 是否显示操作员权限
        /// </summary>
        private bool _bIsShowOperatorPrivilege = false;
        /// <summary>
        /// 是否显示访客权限
        /// </summary>
        private bool _bIsShowVisitorPrivilege = false;
        /// <summary>
        /// 待添加的用户账号
        /// </summary>
        private DevUserAccounts _objAddDevUserAccount = null;
        /// <summary>
        /// 待删除的用户账号
        /// </summary>
        private DevUserAccounts _objDelDevUserAccount = null;
        /// <summary>
        /// 用户账号列表
        /// </summary>
        private ObservableCollection<DevUserAccounts> _dicUserAccounts = null;
        /// <summary>
        /// 权限列表
        /// </summary>
        private ObservableCollection<PrivilegeInfos> _dicPrivilegeInfos = null;

        public DeviceAccount()
        {
            // All three privilege flags are switched on, so the privilege list always holds Admin,
            // Operator and Visitor in that order, and index 0 is Admin.
            _bIsShowAdminPrivilege = true;
            _bIsShowOperatorPrivilege = true;
            _bIsShowVisitorPrivilege = true;
            // The add and delete staging objects are created once and reused; each request
            // overwrites their fields rather than replacing them.
            _objAddDevUserAccount = new DevUserAccounts();
            _objDelDevUserAccount = new DevUserAccounts();
            _dicUserAccounts = new ObservableCollection<DevUserAccounts>();
            _dicPrivilegeInfos = new ObservableCollection<PrivilegeInfos>();

            // InitializeComponent is wrapped so a XAML load failure is reported through
            // ExceptionHelper instead of escaping the constructor.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Stores the parameters and builds the lists on the first call only; any later call
        /// returns at once and keeps the first parameters.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // A repeat call does nothing, so new parameters passed later are ignored rather
                // than swapped in.
                if (_bIsInitedView == true)
                {
                    return;
                }

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitViewUI()
        {
            try
            {
                InitDicLanguage();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Binds the account grid to the shared collection and rebuilds the privilege combo box
        /// from the show flags.
        /// </summary>
        private void InitDicLanguage()
        {
            try
            {
                // The grid is bound to the same collection instance that HandleGetDevAccounts
                // clears and refills, so later refreshes appear without rebinding.
                if (_dicUserAccounts != null)
                {
                    this.DevAccountList.ItemsSource = _dicUserAccounts;
                }

                if (_dicPrivilegeInfos == null)
                {
                    return;
                }

                // Clearing first keeps the list free of duplicate entries if the build runs again.
                _dicPrivilegeInfos.Clear();

                // Entries are added in Admin, Operator, Visitor order, and HandleSelectAccount
                // relies on this order when it maps a privilege value back to a combo index.
                if (_bIsShowAdminPrivilege == true)
                {
                    PrivilegeInfos objPriv = new()
                    {
                        PrivilegeIndex = PrivilegeIndexValue.Admin,
                        Privilege = LanguageDefines._objPrivAdministrator.ToString()

                    };
                    _dicPrivilegeInfos.Add(objPriv);
                }

                if (_bIsShowOperatorPrivilege == true)
                {
                    PrivilegeInfos objPriv = new()
                    {
                        PrivilegeIndex = PrivilegeIndexValue.Operator,
                        Privilege = LanguageDefines._objPrivOperator.ToString()

                    };
                    _dicPrivilegeInfos.Add(objPriv);
                }

                if (_bIsShowVisitorPrivilege == true)
                {
                    PrivilegeInfos objPriv = new()
                    {
                        PrivilegeIndex = PrivilegeIndexValue.Visitor,
                        Privilege = LanguageDefines._objPrivVisitor.ToString()

                    };
                    _dicPrivilegeInfos.Add(objPriv);
                }

                // SelectedValuePath exposes the enum PrivilegeIndex as the selected value while
                // the localized Privilege text is shown; index 0 selects the first entry, which is
                // Admin here.
                this.PrivilegeList.ItemsSource = _dicPrivilegeInfos;
                this.PrivilegeList.SelectedValuePath = "PrivilegeIndex";
                this.PrivilegeList.DisplayMemberPath = "Privilege";
                this.PrivilegeList.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Entry point for the setup task. On a save it runs the staged add, modify or delete and
        /// then reloads the list; otherwise it only loads the list.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // When saving, the caller's nResult and sNotification carry the outcome of the
                // write command, not of the reload that follows.
                if (_objDevSetupParams._bIsSaveConfigs == true)
                {
                    if (_objDevSetupParams._nOperateType == SetupOperateType.AddDevAccount)
                    {
                        HandleAddDevAccount(ref nResult, ref sNotification);
                    }
                    else if (_objDevSetupParams._nOperateType == SetupOperateType.ModifyDevAccount)
                    {
                        HandleSetDevAccount(ref nResult, ref sNotification);
                    }
                    else if (_objDevSetupParams._nOperateType == SetupOperateType.DelDevAccount)
                    {
                        HandleDelDevAccount(ref nResult, ref sNotification);
                    }

                    // A short pause before the list is re-read after a write. This method blocks
                    // while it waits, so it is meant to run off the UI thread.
                    Thread.Sleep(300);

                    // The reload after a write uses throwaway result variables so its outcome
                    // cannot overwrite the write's result.
                    int nTmpResult = 0;
                    string sTmpNotification = "";
                    HandleGetDevAccounts(ref nTmpResult, ref sTmpNotification);
                }
                else
                {
                    // Without a pending save, only the account list is fetched and its result is
                    // returned to the caller.
                    HandleGetDevAccounts(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Checks the grid rows before a save and marks the operation as a modify. It returns false
        /// if the first non-empty account is not Admin or if an account name appears twice.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bResult = false;

            try
            {
                int nTmpNum = 0;
                // Holds names already seen, so a repeated name can be found in a single pass.
                Dictionary<string, bool> dicTmpUserAccount = new();
                if (_dicUserAccounts == null)
                {
                    return bResult;
                }

                bResult = true;
                foreach(DevUserAccounts objUserInfo in _dicUserAccounts)
                {
                    // The row's privilege is converted to the enum so it can be compared with
                    // Admin.
                    PrivilegeIndexValue nPrivilege = (PrivilegeIndexValue)Convert.ToInt32(objUserInfo.Privilege);

                    // nTmpNum counts only non-empty accounts, so this check covers the first row
                    // and every empty row before the first named one. For example, rows [""
                    // Visitor, "admin" Admin] fail on the empty Visitor row, while ["" Admin,
                    // "admin" Admin] pass it.
                    if (nTmpNum == 0 && nPrivilege != PrivilegeIndexValue.Admin)
                    {
                        bResult = false;
                        break;
                    }

                    // Rows with an empty account name are skipped and do not count toward nTmpNum.
                    string sTmpString = objUserInfo.DevAccount;
                    if (StringHelper.IsEmpty(ref sTmpString) == true)
                    {
                        continue;
                    }
                    
                    // Names are compared case-sensitively with the default Dictionary comparer, so
                    // "Admin" and "admin" count as different accounts.
                    if (dicTmpUserAccount.ContainsKey(objUserInfo.DevAccount) == false)
                    {
                        dicTmpUserAccount.Add(objUserInfo.DevAccount, true);
                    }
                    else
                    {
                        bResult = false;
                        break;
                    }

                    nTmpNum++;
                }

                // The operation type is set to modify even when the check fails; callers should
                // act on the returned bool.
                _objDevSetupParams._nOperateType = SetupOperateType.ModifyDevAccount;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bResult;
        }

        /// <summary>
        /// Reads the accounts from the device through the SDK-specific business call, then
        /// refreshes the grid, the add area, the selection and the detail area on the UI thread.
        /// </summary>
        private int HandleGetDevAccounts(ref int nResult, ref string sNotification)
        {           
            try
            {               
                // On a missing parameter this returns 267386882 straight away and leaves nResult
                // unchanged, so the caller's variable does not show the early exit.
                if(_objDevSetupParams == null)
                {
                    return 267386882;
                }

                if(StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey) == true || _objDevParams._objDeviceInfo == null)
                {
                    return 267386882;
                }

                List<DevUserAccounts> listDevAccounts = new();

                // Only DevSDKType.IPC uses the IPC fetch; every other SDK type goes through the
                // IVY IPC fetch.
                if(_objDevSetupParams._nDevSDKType == DevSDKType.IPC)
                {
                    DevSetSystemBusiness.HandleGetIPCAccounts(ref nResult, ref sNotification, ref _objDevParams, ref listDevAccounts);
                }
                else
                {
                    DevSetSystemBusiness.HandleGetIVYIPCAccounts(ref nResult, ref sNotification, ref _objDevParams, ref listDevAccounts);
                }

                // Dispatcher.Invoke runs the update synchronously on the UI thread, which the
                // collection bound to the grid needs; the fetched list is copied into the existing
                // collection instead of replacing it.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _dicUserAccounts.Clear();
                    foreach (DevUserAccounts objUserInfo in listDevAccounts)
                    {
                        _dicUserAccounts.Add(objUserInfo);
                    }

                    // show AddAccount Grid
                    if(_dicUserAccounts.Count >= 8)
                    {
                        // The add area is hidden once the device has 8 or more accounts. With 7 it
                        // stays visible, and after a refresh that brings it to 8 it is hidden.
                        DialogHelper.RefreshUIVisibility(this.AddAccountGrid, false);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(this.AddAccountGrid, true);
                    }

                    // Select
                    this.DevAccountList.SelectedIndex = (_nSelectedAccountIndex < _dicUserAccounts.Count)?_nSelectedAccountIndex:0;

                    // Lower privilege, not show 
                    if (_objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nLoginedPrivilege != PrivilegeIndexValue.Admin)
                    {
                        // When the logged-in privilege is not Admin, the detail area is hidden.
                        // The selection above falls back to row 0 when the remembered index is
                        // past the end, for example index 3 with 2 accounts.
                        DialogHelper.RefreshUIVisibility(this.AccountDetailSettingsGrid, false);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(this.AccountDetailSettingsGrid, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Sends the staged rename or password change for the selected row. If that row is the
        /// account stored for logging in to the device, the stored credentials are updated after
        /// the device accepts the change.
        /// </summary>
        private int HandleSetDevAccount(ref int nResult, ref string sNotification)
        {
            try
            {
                if(_objDevParams == null || _dicUserAccounts == null)
                {
                    return 267386882;
                }

                if(StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey) == true || _objDevParams._objDeviceInfo == null)
                {
                    return 267386882;
                }

                // The remembered index must still point into the current list, since the list may
                // have been reloaded since it was chosen.
                if(_nSelectedAccountIndex < 0 || _nSelectedAccountIndex >= _dicUserAccounts.Count)
                {
                    return 267386882;
                }

                DevBaseInfos objDevBaseInfos = null;
                // objDevBaseInfos can stay null. The null-conditional chain then passes null to
                // Equals, which returns false, so the login-account update is skipped.
                _objDevParams.GetDevBaseInfos(ref objDevBaseInfos);

                DevUserAccounts objUserInfo = _dicUserAccounts[_nSelectedAccountIndex];
                bool bIsModifyLoginUserAccount = false;
                // The match is made before the command is sent, using the old account name,
                // because the stored login record still carries that name.
                if(objUserInfo.DevAccount.Equals(objDevBaseInfos?._objInfoInDb?.User) == true)
                {
                    bIsModifyLoginUserAccount = true;
                }

                // The current name and password identify the account; DevNewAccount and
                // DevNewPassword, filled by HandleModifyAccount, are the values to set.
                nResult = DeviceCmdManager.ModifyDeviceAccount(_objDevParams._sDevUniqueKey, objUserInfo.DevAccount, objUserInfo.DevPassword, objUserInfo.DevNewAccount, objUserInfo.DevNewPassword);
                if(nResult == 0)
                {
                    // The stored login record is changed only when the command returned 0, so
                    // later connections do not use credentials the device rejected.
                    if (bIsModifyLoginUserAccount == true)
                    {
                        DeviceInfosModule.FindNModifyDevice(true, ref objDevBaseInfos, objUserInfo.DevNewAccount, objUserInfo.DevNewPassword);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Sends an add command for the account staged by HandleAddAccount. The privilege is passed
        /// as an int taken from the enum value.
        /// </summary>
        private int HandleAddDevAccount(ref int nResult, ref string sNotification)
        {
            try
            {
                if(_objDevParams == null || _objAddDevUserAccount == null)
                {
                    return 267386882;
                }

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey) == true || _objDevParams._objDeviceInfo == null)
                {
                    return 267386882;
                }

                if(_objAddDevUserAccount.DevAccount == null || _objAddDevUserAccount.DevPassword == null)
                {
                    return 267386882;
                }

                // A null name or password is rejected above, but an empty string is passed
                // through.
                nResult = DeviceCmdManager.AddDeviceAccount(ref _objDevParams, _objAddDevUserAccount.DevAccount, _objAddDevUserAccount.DevPassword, Convert.ToInt32(_objAddDevUserAccount.Privilege));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Sends a delete command for the account name staged by HandleDeleteAccount.
        /// </summary>
        private int HandleDelDevAccount(ref int nResult, ref string sNotification)
        {
            try
            {
                if(_objDevParams == null || _objDelDevUserAccount == null)
                {
                    return 267386882;
                }

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey) == true || _objDevParams._objDeviceInfo == null)
                {
                    return 267386882;
                }

                if (_objDelDevUserAccount.DevAccount == null)
                {
                    return 267386882;
                }

                nResult = DeviceCmdManager.DelDeviceAccount(ref _objDevParams, _objDelDevUserAccount.DevAccount);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Grid selection handler. It records the selected row, shows its name and password, hides
        /// Delete for the first row and selects the matching privilege entry.
        /// </summary>
        private void HandleSelectAccount(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                // Selection events raised before the shared parameters exist or the control is
                // loaded are ignored, so the remembered index is not reset during setup.
                if(_objDevSetupParams == null || _objDevSetupParams._bIsUserControlLoaded == false)
                {
                    return;
                }

                _nSelectedAccountIndex = this.DevAccountList.SelectedIndex;

                // A cleared selection (-1) is treated as row 0, so later lookups never see a
                // negative index.
                if (_nSelectedAccountIndex < 0)
                {
                    _nSelectedAccountIndex = 0;
                }

                if (_dicUserAccounts == null)
                {
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, 4);
                    return;
                }

                if (_dicUserAccounts.Count <= _nSelectedAccountIndex)
                {
                    return;
                }

                this.DevAccount.Text = _dicUserAccounts[_nSelectedAccountIndex].DevAccount;
                this.DevAccountPwd.Password = _dicUserAccounts[_nSelectedAccountIndex].DevPassword;

                // Row 0 cannot be deleted from this panel; the Delete button is hidden whenever it
                // is selected.
                if(_nSelectedAccountIndex == 0)
                {
                    DialogHelper.RefreshUIVisibility(this.DeleteAccountBtn, false);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(this.DeleteAccountBtn, true);
                }

                // nTmp is a 1-based position counter, so nTmp - 1 is the combo index. With the
                // full list, a Visitor row matches on the third pass and selects index 2. If
                // nothing matches, the combo keeps its previous selection.
                int nTmp = 0;
                foreach (PrivilegeInfos objPriv in _dicPrivilegeInfos)
                {
                    nTmp++;
                    if ((int)objPriv.PrivilegeIndex == _dicUserAccounts[_nSelectedAccountIndex].Privilege)
                    {
                        this.PrivilegeList.SelectedIndex = nTmp - 1;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Opens the account editor in add mode, defaulting to Operator with an empty name and
        /// password. The current account list is passed to the editor.
        /// </summary>
        private void HandleAddAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                AccountManagerView objAccountManagerView = new(_bIsShowAdminPrivilege, _bIsShowOperatorPrivilege, _bIsShowVisitorPrivilege);

                DevBaseInfos objDevBaseInfos = null;
                _objDevParams.GetDevBaseInfos(ref objDevBaseInfos);

                objAccountManagerView.SetIPCAccountParams(true, PrivilegeIndexValue.Operator, objDevBaseInfos?._objInfoInDb?.DevMapUniqueKey, "", "", _dicUserAccounts);
                objAccountManagerView.ShowDialog();
                // A cancel or an error reported by the dialog stops the handler before anything is
                // staged.
                if(objAccountManagerView._bIsErrorInfoOrCanceled == true)
                {
                    return;
                }

                // The staged values are read later by HandleAddDevAccount when HandleSetting runs
                // with the AddDevAccount operation.
                _objAddDevUserAccount.DevAccount = objAccountManagerView._sAccountName;
                _objAddDevUserAccount.DevPassword = objAccountManagerView._sAccountOriginalPwd;
                _objAddDevUserAccount.Privilege = (int)objAccountManagerView._nAccountPrivilage;

                // The operation type must be set before the task request, because HandleSetting
                // chooses the command from it.
                _objDevSetupParams._nOperateType = SetupOperateType.AddDevAccount;
                BasicSettings.DoTaskManagePatcher(DeviceSetupMenu.UserAccounts, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Opens the editor in modify mode for the selected row, then writes the edited values onto
        /// that row and requests a save as a modify.
        /// </summary>
        private void HandleModifyAccount(object sender, RoutedEventArgs e)
        {

            try
            {
                if(_dicUserAccounts == null)
                {
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, 4);
                    return;
                }

                if (_dicUserAccounts.Count <= _nSelectedAccountIndex)
                {
                    return;
                }

                // The row's stored privilege is passed to the editor as the starting value.
                PrivilegeIndexValue nAccountPrivilege = (PrivilegeIndexValue)_dicUserAccounts[_nSelectedAccountIndex].Privilege;

                AccountManagerView objAccountManagerView = new(_bIsShowAdminPrivilege, _bIsShowOperatorPrivilege, _bIsShowVisitorPrivilege);

                DevBaseInfos objDevBaseInfos = null;
                _objDevParams.GetDevBaseInfos(ref objDevBaseInfos);

                objAccountManagerView.SetIPCAccountParams(false, nAccountPrivilege, objDevBaseInfos?._objInfoInDb?.DevMapUniqueKey, _dicUserAccounts[_nSelectedAccountIndex].DevAccount, _dicUserAccounts[_nSelectedAccountIndex].DevPassword);
                objAccountManagerView.ShowDialog();
                if (objAccountManagerView._bIsErrorInfoOrCanceled == true)
                {
                    return;
                }

                // Only DevNewAccount changes, so DevAccount still holds the current name, which
                // HandleSetDevAccount uses to identify the account on the device.
                _dicUserAccounts[_nSelectedAccountIndex].DevNewAccount = objAccountManagerView._sAccountName;
                _dicUserAccounts[_nSelectedAccountIndex].DevPassword = objAccountManagerView._sAccountOriginalPwd;
                
                // If no new password was entered, the original password is reused, so the command
                // always receives a non-empty target password when the original is non-empty.
                _dicUserAccounts[_nSelectedAccountIndex].DevNewPassword = (objAccountManagerView._sAccountModifyNewPwd.Length > 0)? objAccountManagerView._sAccountModifyNewPwd:objAccountManagerView._sAccountOriginalPwd;

                _objDevSetupParams._nOperateType = SetupOperateType.ModifyDevAccount;
                BasicSettings.DoTaskManagePatcher(DeviceSetupMenu.UserAccounts, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Stages the selected account for deletion and requests the task. It returns quietly if
        /// the name is empty or is the account stored for logging in.
        /// </summary>
        private void HandleDeleteAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_dicUserAccounts == null)
                {
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, 4);
                    return;
                }

                if (_dicUserAccounts.Count <= _nSelectedAccountIndex)
                {
                    return;
                }

                _objDelDevUserAccount.DevAccount = _dicUserAccounts[_nSelectedAccountIndex].DevAccount;
                string sTmpAccount = _objDelDevUserAccount.DevAccount;
                // The name is copied to a local variable because StringHelper.IsEmpty takes it by
                // ref.
                if(StringHelper.IsEmpty(ref sTmpAccount) == true)
                {
                    return;
                }

                DevBaseInfos objDevBaseInfos = null;
                _objDevParams.GetDevBaseInfos(ref objDevBaseInfos);

                // The account stored for logging in to this device is never staged for deletion;
                // the handler returns without any notification.
                if(_objDelDevUserAccount.DevAccount.Equals(objDevBaseInfos?._objInfoInDb?.User) == true)
                {
                    return;
                }

                // The delete operation type is set last, so an early return above leaves the
                // previous operation type in place.
                _objDevSetupParams._nOperateType = SetupOperateType.DelDevAccount;
                BasicSettings.DoTaskManagePatcher(DeviceSetupMenu.UserAccounts, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

/*
 * Reads, edits and writes a device's account table, which is held as slots in
 * _objNVRAccounts.accounts where a blank name marks a free slot. HandleAccountInformation either
 * reads the table from the device or writes it back and then reads it again. Each read rebuilds
 * _dicNVRAccounts, the list bound to NVRAccountList, from the non-blank slots. The modify, delete,
 * add and enable handlers change slots in place and then call
 * DeviceManagerView.DoTaskManagePatcher to submit. GetNVRAccountCfgsUI checks the table before it
 * is saved. InitView must run first, because the handlers read the parameter objects it stores.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.Views.DeviceSetup.IpcNvrCommonViews;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.DevManagerChildViews
{
    /// <summary>
    /// Interaction logic for DevAccount.xaml
    /// </summary>
    public partial class DevAccount : UserControl
    {
        #region [Variable definition area]
        /// <summary>
        /// 设备参数
        /// </summary>
        private SetupViewDevParams _objDevParams;

        /// <summary>
        /// 设备通用参数
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// 账号列表项目
        /// </summary>
        private NVRAccountInfoss _objNVRAccounts = new NVRAccountInfoss();

        /// <summary>
        /// 当前Account是否修改
        /// </summary>
        private IsModifyCurrAccount _objIsModifyCurrAccount = new IsModifyCurrAccount();

        /// <summary>
        /// 当前登录账户权限
        /// </summary>
        private PrivilegeInfos _objLoginedPrivilege = new PrivilegeInfos();

        /// <summary>
        /// 设备账户列表
        /// </summary>
        private ObservableCollection<DevUserAccounts> _dicNVRAccounts = new ObservableCollection<DevUserAccounts>();

        /// <summary>
        /// Account安全列表
        /// </summary>
        private ObservableCollection<PrivilegeInfos> _dicPrivilegeInfos = new ObservableCollection<PrivilegeInfos>();
        #endregion

        #region [Construction]
        /// <summary>
        /// 构造函数
        /// </summary>
        public DevAccount()
        {
            // Exceptions from loading the XAML are logged here instead of reaching the code that
            // creates the control.
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
        #endregion

        #region [Public definition area]
        /// <summary>
        /// 初始化账号对象
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                //更新参数
                _objDevParams = objDevParams;
                // The saved-configs flag and the loaded flag read later by
                // HandleAccountInformation and HandleSelectAccount come from this stored value, so
                // InitView must run before either of them.
                _objDevSetupParams = objSetupViewCommonParams;

                //视图初始化
                InitViewUI();
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// 检验账号列表设置
        /// </summary>
        public int GetNVRAccountCfgsUI(ref int nResult)
        {
            // nResult starts as a nonzero failure code and keeps it unless every check passes; a
            // caught exception also leaves it as failure.
            nResult = 267386882;
            try
            {
                bool bIsSuccess = true;
                int nSerial = 0;
                Dictionary<string, bool> dicAccountRecord = new Dictionary<string, bool>();
                // Checks each slot in order. Every slot up to and including the first named one
                // must have privilege 2, and named slots must not repeat. Example:
                // [("admin",2),("op",1),("",0)] returns 0, while [("admin",2),("op",1),("op",1)]
                // fails on the repeated "op".
                foreach (var item in _objNVRAccounts.accounts)
                {
                    if (nSerial == 0)
                    {
                        // nSerial counts only named slots, so a blank slot before the first named
                        // one is also held to this privilege check.
                        if (2 != item.privilege)
                        {
                            bIsSuccess = false;
                            break;
                        }
                    }
                    string sName = item.name;
                    // Blank slots are skipped, so several free slots never count as duplicates.
                    // The Dictionary's default comparer makes the name check case-sensitive.
                    if (false == StringHelper.IsEmpty(ref sName))
                    {
                        if (false == dicAccountRecord.ContainsKey(item.name))
                        {
                            dicAccountRecord.Add(item.name, true);
                        }
                        else
                        {
                            bIsSuccess = false;
                            break;
                        }
                        ++nSerial;
                    }
                }

                if (bIsSuccess)
                {
                    nResult = 0;
                }
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return nResult;
        }

        /// <summary>
        /// 处理账号信息
        /// </summary>
        public void HandleAccountInformation(ref int nResult, ref string sNotification)
        {
            try
            {
                // When the saved-configs flag is false, this only refreshes from the device;
                // otherwise it writes first and then refreshes.
                if (false == _objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetAccountInformation(ref nResult, ref sNotification);
                }
                else
                {
                    HandleSetAccountInformation(ref nResult, ref sNotification);

                    //重新获取信息
                    int nTempResult = 0;
                    string sTempNotification = string.Empty;
                    // After a write, waits one second and reads the table back to refresh the
                    // view. The read's own result and notification go into temporaries, so the
                    // caller sees only the outcome of the write.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetAccountInformation(ref nTempResult, ref sTempNotification);
                }
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
        #endregion

        #region [Private definition area]
        /// <summary>
        /// 初始化账号视图
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // Runs on PrivilegeList's dispatcher. Each run appends three entries in the order
                // Admin, Operator, Visitor. HandleSelectAccount turns an entry's position in this
                // list into PrivilegeList.SelectedIndex.
                PrivilegeList.Dispatcher.Invoke(() =>
                {
                    //设置账户权限项
                    //管理员
                    PrivilegeInfos tempAdministrator = new PrivilegeInfos
                    {
                        PrivilegeIndex = PrivilegeIndexValue.Admin,
                        Privilege = LanguageDefines._objPrivAdministrator.ToString()
                    };
                    _dicPrivilegeInfos.Add(tempAdministrator);

                    //操作员
                    PrivilegeInfos tempOperator = new PrivilegeInfos
                    {
                        PrivilegeIndex = PrivilegeIndexValue.Operator,
                        Privilege = LanguageDefines._objPrivOperator.ToString()
                    };
                    _dicPrivilegeInfos.Add(tempOperator);

                    //访客
                    PrivilegeInfos tempVisitor = new PrivilegeInfos
                    {
                        PrivilegeIndex = PrivilegeIndexValue.Visitor,
                        Privilege = LanguageDefines._objPrivVisitor.ToString()
                    };
                    _dicPrivilegeInfos.Add(tempVisitor);

                    NVRAccountList.ItemsSource = _dicNVRAccounts;
                    PrivilegeList.ItemsSource = _dicPrivilegeInfos;
                    // With this path, PrivilegeList.SelectedValue yields the PrivilegeIndexValue
                    // of the entry rather than the PrivilegeInfos object.
                    PrivilegeList.SelectedValuePath = "PrivilegeIndex";
                    PrivilegeList.DisplayMemberPath = "Privilege";
                    PrivilegeList.SelectedIndex = 0;
                });
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// 获取账号列表
        /// </summary>
        private int HandleGetAccountInformation(ref int nResult, ref string sNotification)
        {
            try
            {
                #region [sdk]
                //sdk操作
                if (null != _objIsModifyCurrAccount)
                {
                    // A fresh read replaces any pending edits, so the re-login marker set by
                    // HandleModifyNVRAccount is cleared and a later write will not act on an index
                    // that no longer applies.
                    _objIsModifyCurrAccount._bIsModifyCurLoginedAccount = false;
                }

                // Fills _objNVRAccounts through the ref argument. On a nonzero result this returns
                // before touching the UI, so the list keeps its previous rows.
                DevSetSystemBusiness.HandleGetNVRAccounts(ref nResult, ref sNotification, ref _objDevParams, ref this._objNVRAccounts);
                if (0 != nResult)
                {
                    //sdk获取设备账号失败
                    return nResult;
                }
                #endregion

                //刷新界面
                this.Dispatcher.Invoke(() =>
                {
                    //设置账户信息
                    _dicNVRAccounts.Clear();
                    // Only named slots become rows. The slot whose name matches the user stored
                    // for this device sets the logged-in privilege; if no slot matches, the
                    // privilege from the previous read is kept.
                    foreach (var item in _objNVRAccounts.accounts)
                    {
                        string sName = item.name;
                        if (false == StringHelper.IsEmpty(ref sName))
                        {
                            string temUserName = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.User;
                            if (StringHelper.Compare(item.name, temUserName, true))
                            {
                                _objLoginedPrivilege.PrivilegeIndex = (PrivilegeIndexValue)item.privilege;
                            }

                            var tempAccount = new DevUserAccounts
                            {
                                DevAccount = item.name,
                                DevPassword = item.password,
                                Privilege = item.privilege
                            };
                            _dicNVRAccounts.Add(tempAccount);
                        }
                    }

                    //展示账号部件
                    if (_dicNVRAccounts.Count >= _objNVRAccounts.accounts.Count)
                    {
                        // The add area is shown only while a free slot exists. For example, with 8
                        // slots of which 7 are named, 7 < 8 and the add area stays visible; with
                        // all 8 named it is hidden.
                        DialogHelper.RefreshUIVisibility(AddAccountGrid, false, true, 0.4);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(AddAccountGrid, true, true, 0.4);
                    }

                    // The per-account detail settings are shown only when the logged-in account
                    // has Admin privilege.
                    if (_objLoginedPrivilege.PrivilegeIndex != PrivilegeIndexValue.Admin)
                    {
                        DialogHelper.RefreshUIVisibility(AccountDetailSettingsGrid, false, true, 0.4);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(AccountDetailSettingsGrid, true, true, 0.4);
                    }

                    // Selects the first row, which is slot 0 whenever slot 0 has a name.
                    NVRAccountList.SelectedIndex = 0;
                });
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return nResult;
        }

        /// <summary>
        /// 设置账号信息
        /// </summary>
        private int HandleSetAccountInformation(ref int nResult, ref string sNotification)
        {
            try
            {
                #region [sdk]
                // Sends the whole slot table to the device, including blank slots left by deletes.
                DevSetSystemBusiness.HandleSetAccounts(ref nResult, ref sNotification, ref _objDevParams, ref this._objNVRAccounts);
                if ((0 == nResult)
                    && null != _objIsModifyCurrAccount
                    && _objIsModifyCurrAccount._bIsModifyCurLoginedAccount)
                {
                    // After a successful write that changed the logged-in account, the stored
                    // device credentials are updated from the slot recorded by
                    // HandleModifyNVRAccount, and the marker is cleared so this happens only once.
                    _objIsModifyCurrAccount._bIsModifyCurLoginedAccount = false;
                    //当前登陆账户更改，需要重新登陆设备
                    DeviceInfosModule.FindNModifyDevice(true,
                        ref _objDevParams._objDeviceInfo._objBaseInfos,
                        _objNVRAccounts.accounts[_objIsModifyCurrAccount._nSelectedIndex].name,
                        _objNVRAccounts.accounts[_objIsModifyCurrAccount._nSelectedIndex].password);
                }
                #endregion
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return nResult;
        }

        /// <summary>
        /// 处理用户修改账户事件
        /// </summary>
        private void HandleModifyNVRAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                int nSelectedIndex = 0;
                // Looks up the slot index without clearing it. The flag returned is true whenever
                // a DevUserAccounts row is selected.
                bool bResult = FindDevUserAccountIndex(false, out nSelectedIndex);
                if (false == bResult)
                {
                    //传入账号错误
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR);
                    return;
                }

                if (_objNVRAccounts.accounts.Count <= nSelectedIndex)
                {
                    return;
                }

                //检查是否启用
                _objNVRAccounts.accounts[nSelectedIndex].enable = (IsEnableAccount.IsChecked.GetValueOrDefault()) ? 1 : 0;

                //是否已启用
                if (1 == _objNVRAccounts.accounts[nSelectedIndex].enable)
                {
                    //同已经选择账号是否一致
                    if (_objNVRAccounts.accounts[nSelectedIndex].name.Equals(_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.User))
                    {
                        // Marks that the logged-in account is being edited, so
                        // HandleSetAccountInformation can update the stored credentials after the
                        // write. This check uses case-sensitive Equals, while the read path
                        // matches names through StringHelper.Compare.
                        _objIsModifyCurrAccount._bIsModifyCurLoginedAccount = true;
                        _objIsModifyCurrAccount._nSelectedIndex = nSelectedIndex;
                    }

                    //调整账号
                    var accountMng = new AccountManagerView(true, true, true);
                    // The first argument is false for editing; HandleAddNVRAccount passes true and
                    // also passes the current rows, whereas this call passes null.
                    accountMng.SetNVRAccountParams(false,
                                             (PrivilegeIndexValue)_objNVRAccounts.accounts[nSelectedIndex].privilege,
                                             _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey,
                                             _objNVRAccounts.accounts[nSelectedIndex].name,
                                             _objNVRAccounts.accounts[nSelectedIndex].password,
                                             null);
                    accountMng.ShowDialog();
                    // On cancel or error the slot keeps its old name, password and privilege, and
                    // nothing is submitted.
                    if (accountMng._bIsErrorInfoOrCanceled)
                    {
                        return;
                    }
                    _objNVRAccounts.accounts[nSelectedIndex].name = accountMng._sAccountName;
                    // An empty new password leaves the stored password unchanged.
                    if (accountMng._sAccountModifyNewPwd.Length > 0)
                    {
                        _objNVRAccounts.accounts[nSelectedIndex].password = accountMng._sAccountModifyNewPwd;
                    }
                    _objNVRAccounts.accounts[nSelectedIndex].privilege = (int)accountMng._nAccountPrivilage;
                }

                //提交设置
                DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRAccount,
                    true);
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// 查找所选账户的索引
        /// </summary>
        private bool FindDevUserAccountIndex(bool bIsDeleteDev, out int nSelectedIndex)
        {
            // Counts slots up to the one whose name equals the selected row, then subtracts one to
            // get a zero-based index. Example: for slots ["admin","","bob"] with "bob" selected,
            // the count reaches 3 at "bob" and the result is 2.
            bool bIsFind = false;
            nSelectedIndex = 0;
            try
            {
                if ((null == _objNVRAccounts)
                    || false == (NVRAccountList.SelectedItem is DevUserAccounts))
                {
                    return bIsFind;
                }
                DevUserAccounts objSelectedDevUser = NVRAccountList.SelectedItem as DevUserAccounts;

                foreach (var item in _objNVRAccounts.accounts)
                {
                    //遍历账户名
                    ++nSelectedIndex;
                    string sName = item.name;
                    if (false == StringHelper.IsEmpty(ref sName) && item.name.Equals(objSelectedDevUser.DevAccount))
                    {
                        if (false == bIsDeleteDev)
                        {
                            break;
                        }

                        // A delete blanks the slot in place instead of removing it, so the slot
                        // count stays the same and HandleAddNVRAccount can reuse the slot; blank
                        // slots are skipped when listing and validating.
                        item.name = string.Empty;
                        item.password = string.Empty;
                        item.privilege = 0;
                        item.enable = 0;
                        break;
                    }
                }
                // Turns the one-based count from the loop into a zero-based slot index.
                --nSelectedIndex;
                bIsFind = true;
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return bIsFind;
        }

        /// <summary>
        /// 处理删除账户事件
        /// </summary>
        private void HandleDeleteNVRAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                int nSelectedIndex = 0;
                // Passing true makes the lookup clear the matching slot, so the only step left
                // here is submitting the table.
                bool bResult = FindDevUserAccountIndex(true, out nSelectedIndex);
                if (false == bResult)
                {
                    //传入账号错误
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR);
                    return;
                }

                //提交修改
                DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRAccount,
                    true);
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// 用户添加账户事件
        /// </summary>
        private void HandleAddNVRAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null == _objNVRAccounts)
                {
                    //传入账号错误
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR);
                    return;
                }

                // The displayed rows equal the named slots, so reaching the slot count means no
                // free slot is left. The add area visibility uses the same rule.
                int nIndex = _dicNVRAccounts.Count;
                if (nIndex >= _objNVRAccounts.accounts.Count)
                {
                    //账户列表已经满
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, (int)ALVOVIA_RESULT.IVY_RESULT_REACH_MAX);
                    return;
                }

                //用户添加新加账户
                var accountMng = new AccountManagerView(true, true, true);
                // Opens the editor in add mode with Operator as the starting privilege and empty
                // name and password.
                accountMng.SetNVRAccountParams(true,
                                         PrivilegeIndexValue.Operator,
                                         _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey,
                                         string.Empty, string.Empty, _dicNVRAccounts);
                accountMng.ShowDialog();
                if (accountMng._bIsErrorInfoOrCanceled)
                {
                    return;
                }

                // Writes into the first blank slot, so a blank left by a delete in the middle is
                // reused.
                nIndex = 0;
                foreach (var item in _objNVRAccounts.accounts)
                {
                    string sName = item.name;
                    if (StringHelper.IsEmpty(ref sName))
                    {
                        break;
                    }
                    ++nIndex;
                }
                // The count check above guarantees a blank slot here, provided _dicNVRAccounts
                // still mirrors the named slots of the table.
                _objNVRAccounts.accounts[nIndex].name = accountMng._sAccountName;
                // A new account takes the original-password field from the editor, while an edit
                // takes the modify-new-password field.
                _objNVRAccounts.accounts[nIndex].password = accountMng._sAccountOriginalPwd;
                _objNVRAccounts.accounts[nIndex].privilege = (int)accountMng._nAccountPrivilage;
                _objNVRAccounts.accounts[nIndex].enable = (IsEnableAccount.IsChecked.GetValueOrDefault()) ? 1 : 0;

                //提交设置
                DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRAccount,
                    true);
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);

            }
        }

        /// <summary>
        /// 选择已经设定账户
        /// </summary>
        private void HandleSelectAccount(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicks that arrive before the setup view reports the control as loaded are
                // ignored.
                if ((null == _objDevSetupParams) || (false == _objDevSetupParams._bIsUserControlLoaded))
                {
                    //控件未加载
                    return;
                }

                int nSelectedIndex = 0;
                bool bResult = FindDevUserAccountIndex(false, out nSelectedIndex);
                if (false == bResult)
                {
                    //传入账号错误
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR);
                    return;
                }


                //更新账户和密码
                NVRAccount.Text = _objNVRAccounts.accounts[nSelectedIndex].name;
                NVRAccountPwd.Password = _objNVRAccounts.accounts[nSelectedIndex].password;

                //账户是否可操作：admin不能被删，disable
                if (0 == nSelectedIndex)
                {
                    // Slot 0 cannot be deleted or disabled, which matches the check in
                    // GetNVRAccountCfgsUI that the first named slot keeps privilege 2.
                    DialogHelper.RefreshUIVisibility((UIElement)DeleteAccountBtn, false, true, 0.4);
                    DialogHelper.RefreshUIVisibility((UIElement)IsEnableAccount, false, true, 0.4);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility((UIElement)DeleteAccountBtn, true, true, 0.4);
                    DialogHelper.RefreshUIVisibility((UIElement)IsEnableAccount, true, true, 0.4);
                }
                IsEnableAccount.IsChecked = (_objNVRAccounts.accounts[nSelectedIndex].enable != 0);

                //安全权限
                int nSerialNumber = 0;
                // Finds the privilege entry whose value equals the slot's privilege and selects it
                // by position. For example, a match on the second entry (Operator) sets
                // SelectedIndex to 1. If nothing matches, the previous selection stays.
                foreach (var item in _dicPrivilegeInfos)
                {
                    ++nSerialNumber;
                    if ((int)item.PrivilegeIndex == _objNVRAccounts.accounts[nSelectedIndex].privilege)
                    {
                        PrivilegeList.SelectedIndex = nSerialNumber - 1;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// 处理手动启动账户功能
        /// </summary>
        private void HandleManualChgAccountEnable(object sender, RoutedEventArgs e)
        {
            try
            {
                int nSelectedIndex = 0;
                bool bResult = FindDevUserAccountIndex(false, out nSelectedIndex);
                if (false == bResult)
                {
                    //传入账号错误
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR);
                    return;
                }

                if (_objNVRAccounts.accounts.Count <= nSelectedIndex)
                {
                    return;
                }

                // Only updates the slot in memory; the change reaches the device when the table is
                // next written.
                _objNVRAccounts.accounts[nSelectedIndex].enable = (IsEnableAccount.IsChecked.GetValueOrDefault()) ? 1 : 0;
            }
            catch (Exception exception)
            {
                //写日志
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
        #endregion

        #region [Variables of inner class definition area]
        /// <summary>
        /// 内部结构体：当前登陆账户是否修改了
        /// </summary>
        public class IsModifyCurrAccount
        {
            /// <summary>
            /// 当前登陆账户是否修改标志
            /// </summary>
            public bool _bIsModifyCurLoginedAccount = false;

            /// <summary>
            /// 账号索引
            /// </summary>
            public int _nSelectedIndex = 0;
        }
        #endregion
    }
}

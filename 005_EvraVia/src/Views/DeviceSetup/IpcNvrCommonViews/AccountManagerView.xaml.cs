using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule;

namespace EvraVia.Views.DeviceSetup.IpcNvrCommonViews
{
    /// <summary>
    /// Dialog that adds or modifies one device account (IPC DeviceAccount, NVR DevAccount).
    /// Written from its callers: the results are read from the public fields after ShowDialog.
    /// </summary>
    public partial class AccountManagerView : Window
    {
        #region Members

        /// <summary>
        /// True unless the user confirmed valid input
        /// </summary>
        public bool _bIsErrorInfoOrCanceled = true;

        /// <summary>
        /// Account name entered
        /// </summary>
        public string _sAccountName = string.Empty;

        /// <summary>
        /// Password entered when adding; the account's current password when modifying
        /// </summary>
        public string _sAccountOriginalPwd = string.Empty;

        /// <summary>
        /// New password entered when modifying; empty keeps the current one
        /// </summary>
        public string _sAccountModifyNewPwd = string.Empty;

        /// <summary>
        /// Privilege chosen
        /// </summary>
        public PrivilegeIndexValue _nAccountPrivilage = PrivilegeIndexValue.Operator;

        /// <summary>
        /// True: add a new account; false: modify an existing one
        /// </summary>
        private bool _bIsAddAccount = true;

        /// <summary>
        /// Name of the account being modified (empty when adding)
        /// </summary>
        private string _sOriginalAccountName = string.Empty;

        /// <summary>
        /// Accounts already on the device, checked for a repeated name (may be null)
        /// </summary>
        private ObservableCollection<DevUserAccounts> _dicDevAccounts;

        #endregion

        /// <summary>
        /// constructor: lists only the privileges the caller allows
        /// </summary>
        public AccountManagerView(bool bIsShowAdminPrivilege, bool bIsShowOperatorPrivilege, bool bIsShowVisitorPrivilege)
        {
            try
            {
                InitializeComponent();
                if (bIsShowAdminPrivilege)
                {
                    AccountPrivilegeList.Items.Add(new ComboBoxItem { Content = "Admin", Tag = PrivilegeIndexValue.Admin });
                }
                if (bIsShowOperatorPrivilege)
                {
                    AccountPrivilegeList.Items.Add(new ComboBoxItem { Content = "Operator", Tag = PrivilegeIndexValue.Operator });
                }
                if (bIsShowVisitorPrivilege)
                {
                    AccountPrivilegeList.Items.Add(new ComboBoxItem { Content = "Visitor", Tag = PrivilegeIndexValue.Visitor });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region Actions

        /// <summary>
        /// Prepares the dialog for an IPC account.
        /// </summary>
        public void SetIPCAccountParams(bool bIsAddAccount, PrivilegeIndexValue nPrivilege, string sDevUniqueKey,
            string sAccountName, string sAccountPwd, ObservableCollection<DevUserAccounts> dicDevAccounts = null)
        {
            SetAccountParams(bIsAddAccount, nPrivilege, sAccountName, sAccountPwd, dicDevAccounts);
        }

        /// <summary>
        /// Prepares the dialog for an NVR account.
        /// </summary>
        public void SetNVRAccountParams(bool bIsAddAccount, PrivilegeIndexValue nPrivilege, string sDevUniqueKey,
            string sAccountName, string sAccountPwd, ObservableCollection<DevUserAccounts> dicDevAccounts = null)
        {
            SetAccountParams(bIsAddAccount, nPrivilege, sAccountName, sAccountPwd, dicDevAccounts);
        }

        /// <summary>
        /// Fills the fields; when modifying, the password boxes take a new password (empty keeps the current one).
        /// </summary>
        private void SetAccountParams(bool bIsAddAccount, PrivilegeIndexValue nPrivilege, string sAccountName, string sAccountPwd,
            ObservableCollection<DevUserAccounts> dicDevAccounts)
        {
            try
            {
                _bIsAddAccount = bIsAddAccount;
                _sOriginalAccountName = sAccountName ?? string.Empty;
                _sAccountOriginalPwd = sAccountPwd ?? string.Empty;
                _dicDevAccounts = dicDevAccounts;
                _nAccountPrivilage = nPrivilege;

                AccountNameText.Text = _sOriginalAccountName;
                AccountPwdTitle.Text = bIsAddAccount ? "Password" : "New password";
                Title = bIsAddAccount ? LanguageDefines._objCreateAccount?.ToString() : LanguageDefines._objModifyAccount?.ToString();

                AccountPrivilegeList.SelectedIndex = 0;
                foreach (ComboBoxItem objItem in AccountPrivilegeList.Items)
                {
                    if ((PrivilegeIndexValue)objItem.Tag == nPrivilege)
                    {
                        AccountPrivilegeList.SelectedItem = objItem;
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
        /// Checks the input; on success stores it in the public fields and closes the dialog.
        /// </summary>
        private void HandleConfirmAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                string sName = AccountNameText.Text;
                if (!UsernameValidationRule.CheckUserNameRegex(sName, 20, true))
                {
                    return;
                }

                // A name used by another account on the device is refused.
                if (_dicDevAccounts != null && !sName.Equals(_sOriginalAccountName))
                {
                    foreach (DevUserAccounts objAccount in _dicDevAccounts)
                    {
                        if (objAccount != null && sName.Equals(objAccount.DevAccount))
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objRepeatedNameNotice.ToString());
                            return;
                        }
                    }
                }

                string sPwd = AccountPwdText.Password;
                if (_bIsAddAccount && sPwd.Length == 0)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objInputPwdFirst.ToString());
                    return;
                }
                if (!sPwd.Equals(AccountPwdRecheckText.Password))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objReputPasswordNotOK.ToString());
                    return;
                }

                _sAccountName = sName;
                if (_bIsAddAccount)
                {
                    _sAccountOriginalPwd = sPwd;
                    _sAccountModifyNewPwd = string.Empty;
                }
                else
                {
                    _sAccountModifyNewPwd = sPwd;
                }
                if (AccountPrivilegeList.SelectedItem is ComboBoxItem objSelected)
                {
                    _nAccountPrivilage = (PrivilegeIndexValue)objSelected.Tag;
                }

                _bIsErrorInfoOrCanceled = false;
                Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Closes the dialog without a result.
        /// </summary>
        private void HandleCancelAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                _bIsErrorInfoOrCanceled = true;
                Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
    }
}

/*
 * Lists the local database accounts in a grid and offers add, edit and delete actions.
 * SetAccountsInDb stores the login state, the logged-in account and the account collection, then
 * ShowAccountInfosUI binds the collection and enables Add only for a logged-in administrator. Edit
 * and delete both go through GetIfAccountInfoCanBeEdit, which resolves the selected row, applies
 * the administrator rules and then requires the admin access popup to pass. After each add, edit
 * or delete action, the setup view is asked to reload the accounts.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VMSDatabase.Model.Database;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.Views.UserLogin.UserAccountEditor;
using EvraVia.Views.UserLogin.AdminAccessConfigSet;
using System.Linq;
namespace EvraVia.Views.UserLogin.UserAccountManage
{
    /// <summary>
    /// LocalAccountManagerUI.xaml 的交互逻辑
    /// </summary>
    public partial class LocalAccountManagerUI : UserControl
    {
        #region MemberVariable
        /// <summary>
        /// Privilege value that marks an administrator; it is compared against both the logged-in
        /// account and the selected row.
        /// </summary>
        private const int AdministratorPrivilege = 0;
        private bool _bIsLogined = false;//默认考虑是非登录状态
        private AccountInfoInDb _objLoginedAccountInfoInDb;
        /// <summary>
        /// Bound as the grid's ItemsSource, and indexed with the grid's SelectedIndex when a row is
        /// edited or deleted.
        /// </summary>
        private ObservableCollection<AccountInfoInDb> _dicAccountInfoInDb;
        #endregion

        #region ConstructFunctions
        public LocalAccountManagerUI()
        {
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
        /// Stores the references and refreshes the view at once, so calling this again with a new
        /// collection rebinds the grid.
        /// </summary>
        public void SetAccountsInDb(bool bIsLogined, ref AccountInfoInDb objLoginedAccountInfoInDb, ref ObservableCollection<AccountInfoInDb> dicAccountInfoInDb)
        {
            try
            {
                _bIsLogined = bIsLogined;
                _objLoginedAccountInfoInDb = objLoginedAccountInfoInDb;
                _dicAccountInfoInDb = dicAccountInfoInDb;

                ShowAccountInfosUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region EventFunction
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region MethodFunctions
        private void ShowAccountInfosUI()
        {
            try
            {
                this.Dispatcher.Invoke(
            (Action)(() =>
            {
                try
                {
                    // Add is disabled first, so it stays disabled when not logged in, when the
                    // logged-in account is null, or when its privilege is not the administrator
                    // value.
                    AddAccountBtn.IsEnabled = false;
                    AddAccountBtn.Opacity = 0.5;

                    if (_bIsLogined)
                    {
                        // Returning here also skips the grid binding below, so the list keeps
                        // whatever it showed before.
                        if (_objLoginedAccountInfoInDb == null)
                            return;

                        if (_objLoginedAccountInfoInDb.Privilege == AdministratorPrivilege)
                        {
                            AddAccountBtn.IsEnabled = true;
                            AddAccountBtn.Opacity = 1;
                        }

                        LoginedUserNameText.Text = _objLoginedAccountInfoInDb.OperateKey;
                    }

                    // A null collection leaves the current ItemsSource untouched.
                    if (_dicAccountInfoInDb != null)
                    {
                        DataBaseAccountInfoGrid.ItemsSource = _dicAccountInfoInDb;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        ));
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Returns true only if the row rules pass and the admin access popup then succeeds. No
        /// selection falls back to row 0; for example, SelectedIndex -1 with three accounts checks
        /// the first account. A null or empty collection, or an index past the end, gives false.
        /// Administrator rows can never be deleted and can be edited only by a logged-in
        /// administrator, while other rows need only the popup check.
        /// </summary>
        private bool GetIfAccountInfoCanBeEdit(ref int nIndex, bool bIsDeleteAccount = true)
        {
            try
            {
                nIndex = DataBaseAccountInfoGrid.SelectedIndex;
                if (nIndex < 0)
                    nIndex = 0;

                if ((_dicAccountInfoInDb == null) || (_dicAccountInfoInDb.Count <= 0) || (nIndex >= _dicAccountInfoInDb.Count))
                    return false;

                if (_dicAccountInfoInDb.ElementAt(nIndex).Privilege == AdministratorPrivilege)
                {
                    if (bIsDeleteAccount)
                        return false;
                    else
                    {
                        if (_objLoginedAccountInfoInDb == null)
                            return false;

                        if (_objLoginedAccountInfoInDb.Privilege != AdministratorPrivilege)
                            return false;
                    }
                }


                // The outcome is read from the static flag on AdminAccessWindow after the popup
                // call, not from a return value.
                AdminAccessWindow.ShowPopUpWindow();
                return AdminAccessWindow._bIsCheckAdminAccessOk;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        #endregion

        private void HandleEditAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                int nIndex = 0;
                if (!GetIfAccountInfoCanBeEdit(ref nIndex, false))
                    return;

                // The editor is opened with the row's UniqueKey, and the list is reloaded
                // afterwards whatever the editor did.
                UserAccountEditWindow.ShowPopUpWindow(_dicAccountInfoInDb.ElementAt(nIndex).UniqueKey);
                UserAccountSetupView.RefreshAccountInfos();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDeleteAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                int nIndex = 0;
                if (!GetIfAccountInfoCanBeEdit(ref nIndex))
                    return;

                // Called only after GetIfAccountInfoCanBeEdit has passed, which rules out
                // administrator rows for deletion.
                UserAccessUniqueModule.DelAccountInfoAfterAdminCertificated(_dicAccountInfoInDb.ElementAt(nIndex));
                UserAccountSetupView.RefreshAccountInfos();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleAddAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                // Adding needs only the admin access check, without any row rules.
                AdminAccessWindow.ShowPopUpWindow();
                if (!AdminAccessWindow._bIsCheckAdminAccessOk)
                    return;

                // An empty key is passed instead of a row's UniqueKey.
                UserAccountEditWindow.ShowPopUpWindow("");
                UserAccountSetupView.RefreshAccountInfos();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Provides a modal dialog for an admin to create a new account or edit an existing one.
 * ShowPopUpWindow builds the window with an account key: an empty key means create mode, and
 * otherwise HandleLoaded fetches that account and fills the form. HandleLoaded also installs the
 * wait mask, and it closes the window when it has neither a fetched account nor a logged-in admin.
 * HandleConfirmAccountInfo validates the name, password and remark, copies them into
 * _objAccountInfoInDb, adds generated fields for new accounts and submits through
 * UserAccessUniqueModule. The privilege radio handlers change that same object. Enter-key commands
 * chain the password boxes to submission.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Model.Others;
using EvraVia.Model.Wins;
using IVYAppSkin.Controls.WndStyle;
using EvraVia.Views.DIYViews;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.UserLogin.UserAccountEditor
{
    /// <summary>
    /// UserAccountEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserAccountEditWindow : IVYSimpleWindow
    {
        /// <summary>
        /// 是否为创建账户
        /// </summary>
        private readonly bool _bIsCreateAccount;

        /// <summary>
        /// 正在编辑的账户信息
        /// </summary>
        private AccountInfoInDb _objAccountInfoInDb;

        /// <summary>
        /// 账户唯一KEY
        /// </summary>
        private string _sAccountUniqueKey = "";

        /// <summary>
        /// 操作同步遮罩
        /// </summary>
        private OperateSyncMaskView _objOperateSyncMaskView = new OperateSyncMaskView();

        /// <summary>
        /// 构建交互逻辑句柄
        /// </summary>
        /// <param name="sAccountUniqueKey">用户账户唯一KEY</param>
        public UserAccountEditWindow(string sAccountUniqueKey)
        {
            try
            {
                InitializeComponent();

                // 窗体公共显示效果样式设定
                DialogHelperEx.SetWndPopupStyle(this, false, false, true);

                _sAccountUniqueKey = sAccountUniqueKey;
                // An empty key selects create mode. The flag is readonly and fixed here, so
                // clearing _sAccountUniqueKey later in HandleLoaded does not change the mode.
                _bIsCreateAccount = StringHelper.IsEmpty(ref _sAccountUniqueKey);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        #region 公开静态方法

        /// <summary>
        /// 呼叫弹窗
        /// </summary>
        /// <param name="sAccountUniqueKey">账户唯一KEY</param>
        public static void ShowPopUpWindow(string sAccountUniqueKey)
        {
            try
            {
                UserAccountEditWindow objWindow = new UserAccountEditWindow(sAccountUniqueKey);
                // ShowDialog blocks until the window closes, so the caller returns only after the
                // create or edit session ends.
                objWindow.ShowDialog();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        #endregion

        #region 私有成员方法

        /// <summary>
        /// 重置表单填写项
        /// </summary>
        private void ResetCreateAccountInfos()
        {
            try
            {
                // Clearing all four inputs readies the form for another account while the window
                // stays open in create mode.
                this.UserAccountText.Text = "";
                this.UserAccountPasswordText.Password = "";
                this.RecheckUserAccountPasswordText.Password = "";
                this.UserAccountMarkText.Text = "";

                // 管理员创建下一个账户
                if (_objAccountInfoInDb != null)
                {
                    // The saved account is wrapped in a local shell only to run
                    // PreJobAboutNextNewAccount on it; the shell is dropped afterwards.
                    DbAccountInfoShell objAccountInfoInDb = new DbAccountInfoShell();
                    objAccountInfoInDb.SetAccountInfoInDb(_objAccountInfoInDb);
                    objAccountInfoInDb.PreJobAboutNextNewAccount();
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        #endregion

        #region 控件句柄事件

        /// <summary>
        /// 确定修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleConfirmAccountInfo(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bModifyed = false;
                // The wait mask goes up before validation. The branches at the end of this method
                // either remove it or close the window.
                _objOperateSyncMaskView?.SetWaitAWhileMask(0);

                // Nothing is validated or saved when HandleLoaded prepared no account object or
                // when the user name fails CheckLengthOnlyRegex with a limit of 20. In both cases
                // only the mask handling at the end runs.
                if (_objAccountInfoInDb != null && TextCommonValidationRule.CheckLengthOnlyRegex(true, this.UserAccountText.Text,
                    LanguageDefines._objUserName.ToString(), 20))
                {
                    bool bHasAccountTrigger = false;

                    // 创建账户的分支，要预先检查账户是否已经存在了
                    if (_bIsCreateAccount && UserAccessUniqueModule.CheckAccountIfExist(this.UserAccountText.Text, true, out _))
                    {
                        // Only create mode checks for an existing name, so an edit can keep the
                        // account's current name.
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objAlreadyExists.ToString());
                    }
                    else if (RegexValidationRule.DoRegex(true, string.Empty,
                        RegexRuleType.VMSPwd, this.UserAccountPasswordText.Password, 6, 12))
                    {
                        // Stays true until a password mismatch or a failed GenerateRelatedInfos
                        // occurs. It gates both copying the fields and submitting them.
                        bool bInfosReady = true;

                        // The two password boxes must match when the stored password is null, when
                        // the typed password differs from the stored one, or when the recheck box
                        // has any text. For example, an edit that leaves the loaded password
                        // untouched and the recheck box empty skips the comparison and keeps the
                        // stored value.
                        if (_objAccountInfoInDb.Password == null || !_objAccountInfoInDb.Password.Equals(this.UserAccountPasswordText.Password) || this.RecheckUserAccountPasswordText.Password.Length > 0)
                        {
                            if (!this.UserAccountPasswordText.Password.Equals(this.RecheckUserAccountPasswordText.Password))
                            {
                                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objReputPasswordNotOK.ToString());
                                bInfosReady = false;
                            }
                            else
                            {
                                // 这个字段设计比较特殊，我们不实际储存，只要有赋值就是变更了，后台API会自动处理
                                this._objAccountInfoInDb.Password = this.UserAccountPasswordText.Password;
                            }
                        }

                        if (bInfosReady)
                        {
                            // Long remarks are shortened before being copied into the record.
                            if (this.UserAccountMarkText.Text.Length > 200)
                            {
                                UserAccountMarkText.Text = this.UserAccountMarkText.Text.Substring(0, 199);
                            }

                            // 账户登入的用户名
                            this._objAccountInfoInDb.OperateKey = this.UserAccountText.Text;

                            // 备注目前不做强制判空，这个没有数据库字段，我们将就使用 PcMac
                            this._objAccountInfoInDb.PcMac = this.UserAccountMarkText.Text;

                            // 确保额外自动填写一些账户信息，如果是创建永久账户的话
                            if (this._bIsCreateAccount)
                            {
                                // In create mode a shell fills in the generated fields. If it
                                // reports failure, a notice is shown and nothing is submitted.
                                DbAccountInfoShell objAccountInfoInDb = new DbAccountInfoShell();
                                objAccountInfoInDb.SetAccountInfoInDb(_objAccountInfoInDb);
                                if (!objAccountInfoInDb.GenerateRelatedInfos())
                                {
                                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objOperateIsEmpty.ToString());
                                    bInfosReady = false;
                                }
                                else
                                {
                                    // The shell's account becomes the working object, so the
                                    // submit below sends the record with the generated fields
                                    // included.
                                    _objAccountInfoInDb = objAccountInfoInDb._objAccountInfoInDb;
                                }
                            }
                        }

                        // 内容填写完整，提交给服务端处理
                        if (bInfosReady)
                        {
                            // Both modes pass false as the first argument here, while the sign-up
                            // confirm view passes true. bHasAccountTrigger from this call
                            // suppresses the generic failure notice.
                            if (UserAccessUniqueModule.CreateOrModifyAfterAdminCertificated(false, ref this._objAccountInfoInDb, out bHasAccountTrigger))
                            {
                                bModifyed = true;
                            }
                            else if (!bHasAccountTrigger)
                            {
                                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objFail.ToString());
                            }
                        }
                    }
                }

                // Create mode keeps the window open for the next account and refreshes the list
                // even after a failure. Edit mode closes only after a successful save.
                if (_bIsCreateAccount)
                {
                    // 完成之后要呼叫刷新列表
                    _objOperateSyncMaskView?.RemoveWaitAWhileMask(bModifyed, bModifyed ? 0 : 1);
                    // The form is reset only after a successful save, so a failed attempt leaves
                    // the typed values in place for correction.
                    if (bModifyed)
                    {
                        ResetCreateAccountInfos();
                    }
                    // The null-conditional call skips the refresh when no setup view instance is
                    // held in that static field.
                    UserLogin.UserAccountManage.UserAccountSetupView._objUserAccountSetupView?.RefreshAllAccountInfos();
                }
                else if (bModifyed)
                {
                    // 完成之后关闭窗体
                    Window.GetWindow(this).Close();
                }
                else
                {
                    // After any failure in edit mode, the mask is removed and the window stays
                    // open with its inputs for another try.
                    _objOperateSyncMaskView?.RemoveWaitAWhileMask(false, 1);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// 丟弃修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCancelEditAccountInfo(object sender, RoutedEventArgs e)
        {
            // Closing submits nothing, so any privilege already set on _objAccountInfoInDb by the
            // radio handlers is never saved.
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// 窗体正式呈现时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bContinueShow = false;

                // The mask view goes into the OperateSyncStatusMask grid at row 0, column 0 here,
                // because HandleConfirmAccountInfo calls it later.
                if (_objOperateSyncMaskView != null)
                {
                    DialogHelper.RefreshUIVisibility(this.OperateSyncStatusMask, true, false);
                    this.OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);
                    Grid.SetRow(_objOperateSyncMaskView, 0);
                    Grid.SetColumn(_objOperateSyncMaskView, 0);
                }

                // 如果是编辑的话，先做些准备工作
                if (_sAccountUniqueKey != null && _sAccountUniqueKey.Length > 0 && UserAccessUniqueModule.GetAccountInfoAfterAdminCertificated(_sAccountUniqueKey, ref _objAccountInfoInDb))
                {
                    // This branch runs only when a key was given and the fetch succeeded. It loads
                    // the stored password into the password box, which is the value the comparison
                    // in HandleConfirmAccountInfo checks against.
                    DialogHelper.RefreshUIVisibility(AccoutEditText, true, false);
                    this.UserAccountText.Text = this._objAccountInfoInDb.OperateKey;
                    this.UserAccountPasswordText.Password = this._objAccountInfoInDb.Password;
                    this.UserAccountMarkText.Text = this._objAccountInfoInDb.PcMac;

                    // 权限等级
                    if (this._objAccountInfoInDb.Privilege == (int)VMSLoginPrivilege.Privilege_Admin)
                    {
                        // An admin account shows only the admin option, so its privilege cannot be
                        // switched to operator or visitor from this window.
                        DialogHelper.RefreshUIVisibility(AdminPrivilege, true, false);
                        DialogHelper.RefreshUIVisibility(OperatorPrivilege, false, false);
                        DialogHelper.RefreshUIVisibility(VisitorPrivilege, false, false);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(AdminPrivilege, false, false);
                        DialogHelper.RefreshUIVisibility(OperatorPrivilege, true, false);
                        DialogHelper.RefreshUIVisibility(VisitorPrivilege, true, false);
                        // Any privilege other than admin or operator checks the visitor option.
                        if (this._objAccountInfoInDb.Privilege == (int)VMSLoginPrivilege.Privilege_Operator)
                        {
                            this.OperatorPrivilege.IsChecked = true;
                        }
                        else
                        {
                            this.VisitorPrivilege.IsChecked = true;
                        }
                    }

                    bContinueShow = true;
                }
                else
                {
                    // 至少需要个管控来填写相关信息
                    AccountInfoInDb objLoginedAccount = new AccountInfoInDb();
                    // Without a fetched record, the window continues only when the logged-in
                    // account is an admin; otherwise bContinueShow stays false and the window
                    // closes. This branch also runs when a nonempty key fails to fetch, and
                    // _bIsCreateAccount then keeps the value the constructor set.
                    if (UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objLoginedAccount, out _) &&
                        objLoginedAccount.Privilege == (int)VMSLoginPrivilege.Privilege_Admin)
                    {
                        // 再初始化一份空的，用来填充表单，创建根据唯一Key判断的
                        _objAccountInfoInDb = new AccountInfoInDb();
                        _sAccountUniqueKey = "";

                        DialogHelper.RefreshUIVisibility(AccoutEditText, false, false);

                        // A new account can be made an operator or a visitor; the admin option
                        // stays hidden.
                        DialogHelper.RefreshUIVisibility(AdminPrivilege, false, false);
                        DialogHelper.RefreshUIVisibility(OperatorPrivilege, true, false);
                        DialogHelper.RefreshUIVisibility(VisitorPrivilege, true, false);

                        bContinueShow = true;
                    }
                }

                if (bContinueShow)
                {
                    this.UserAccountText.Focus();
                }
                else
                {
                    // 关闭窗体
                    Window.GetWindow(this).Close();
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// 设定成是操作员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSetOperatorPrivilege(object sender, RoutedEventArgs e)
        {
            // Until HandleLoaded prepares an account, a radio change is ignored. After that, it
            // sets Privilege directly on the object that will be submitted.
            if (_objAccountInfoInDb != null)
            {
                _objAccountInfoInDb.Privilege = (int)VMSLoginPrivilege.Privilege_Operator;
            }
        }

        /// <summary>
        /// 设定成是访客
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSetVisitorPrivilege(object sender, RoutedEventArgs e)
        {
            if (_objAccountInfoInDb != null)
            {
                _objAccountInfoInDb.Privilege = (int)VMSLoginPrivilege.Privilege_Visitor;
            }
        }

        /// <summary>
        /// 在用户账户本地登入的 UI 中完成输入之后，响应按键“Enter”回车，执行跳转到下一个输入对象的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitGotoNextPassword(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Enter in the first password box moves focus to the recheck box instead of
                // submitting.
                this.RecheckUserAccountPasswordText.Focus();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// 在密码重复输入的 UI 中完成输入之后，响应按键“Enter”回车事件,执行提交过程 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Enter in the recheck box runs the same path as the confirm button, wait mask
                // included.
                this.HandleConfirmAccountInfo(sender, e);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        #endregion
    }
}

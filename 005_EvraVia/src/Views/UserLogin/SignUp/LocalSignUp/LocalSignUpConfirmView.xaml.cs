/*
 * Shows the last step of local sign-up. A caller hands over the pending account through
 * StoreAboutToCreateAcount. The confirm button writes that account through UserAccessUniqueModule,
 * switches the login flow to local login, and auto-logs in with the account's OperateKey and
 * Password. The back button returns the flow to the sign-up step, and the cloud button opens the
 * cloud registration page. When the view becomes visible, focus moves to the login button after a
 * short delay.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.UserLoginModule;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.UserLogin.SignUp.LocalSignUp
{
    /// <summary>
    /// LocalSignUpConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalSignUpConfirmView : UserControl
    {
        /// <summary>
        /// 即将创建的账户
        /// </summary>
        private DbAccountInfoShell _objAccountAboutToCreated;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LocalSignUpConfirmView()
        {
            // Starts with an empty shell so the confirm handler has an object before any caller
            // stores one; StoreAboutToCreateAcount replaces it.
            _objAccountAboutToCreated = new DbAccountInfoShell();
            try
            {
                InitializeComponent();
                // Only for the OEM code compared here is the cloud sign-up hint grid hidden; every
                // other build keeps its XAML default.
                if (IVYPublishDefines._nVMSOemCode == VMSOemCode.OEM_CODE_WINDY_CLOUD)
                {
                    // 视觉上的覆盖，第三方定制版不显示尝试登入云平台的提示和入口
                    DialogHelper.RefreshUIVisibility(this.JumpRegistGrid, false, false);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        #region 公开成员方法

        /// <summary>
        /// 暂存即将创建的账户
        /// </summary>
        /// <param name="objDbAccountInfoShell"></param>
        public void StoreAboutToCreateAcount(ref DbAccountInfoShell objDbAccountInfoShell)
        {
            try
            {
                // A null argument stored here makes HandleConfirmCreate return at once without
                // creating or logging in.
                _objAccountAboutToCreated = objDbAccountInfoShell;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        #endregion

        #region 控件句柄事件

        /// <summary>
        /// 确定创建账户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleConfirmCreate(object sender, RoutedEventArgs e)
        {
            try
            {
                // Guards against a null stored by StoreAboutToCreateAcount, since both the create
                // call and the auto-login read its inner account.
                if (_objAccountAboutToCreated == null)
                {
                    return;
                }

                // 调用账户创建
                if (!UserAccessUniqueModule.CreateOrModifyAfterAdminCertificated(true,
                    ref _objAccountAboutToCreated._objAccountInfoInDb, out bool bHasAccountTrigger) && !bHasAccountTrigger)
                {
                    // The failure notice appears only when the create call returns false and
                    // bHasAccountTrigger is also false.
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objFail.ToString());
                }

                // 创建成功后调用登入，后续的库表初始化的动作交由登入流程统一做
                LoginUIModule.SetLoginStep(LoginStep.LocalLogin);
                // The OperateKey and Password come from the stored shell after the create call,
                // which received the account by ref and so may have updated it.
                UserLoginSplitDesign.UserLoginWindow.LocalCallAutoLogin(true, _objAccountAboutToCreated._objAccountInfoInDb.OperateKey, _objAccountAboutToCreated._objAccountInfoInDb.Password);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// 返回到注册页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleGobackToLoginSwitch(object sender, RoutedEventArgs e)
        {
            try
            {
                // 默认回退到注册页
                LoginUIModule.SetLoginStep(LoginStep.LocalSignUp);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// 提示注册云端账户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRegisterCloudAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                // 注册页面只会在云平台环境下出现
                Process.Start(CloudHostUrlHelper.GetCloudUrlHostForWebBrowser("/user/register?from=vms"));
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// 必须在界面可见时设定登入按钮被选中（最近一次界面可见的遗留问题）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only a change to visible (NewValue true) schedules the focus; hiding the view or
                // a non-bool value returns without action.
                if (!(e.NewValue is bool newValue) || newValue == false)
                    return;

                // The wait runs on a pool task so the UI thread is not blocked. After 500 ms,
                // Dispatcher.Invoke returns to the UI thread, where the Focus call must run.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(500);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.LoginButton.Focus();
                    });
                });
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
        #endregion

    }
}

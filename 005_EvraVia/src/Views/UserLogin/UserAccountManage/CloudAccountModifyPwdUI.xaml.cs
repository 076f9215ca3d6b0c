/*
 * A user control that lets a user who is logged in to the cloud change their cloud password. A
 * host first passes in the logged-in database and cloud account records through
 * SetCloudLoginedInfo, which only stores them. HandleSavePwdInfosToCloud reads the three password
 * boxes on the UI thread and checks them in a fixed order. It stops at the first failure with a
 * notice or a visible error line, and only after every check passes does it call the cloud
 * business module, returning that call's success to the caller. The two focus handlers hide the
 * error lines that the save step can show.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VMSDatabase.Model.Database;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.Views.UserLogin.UserAccountManage;
using EvraVia.Views.UserLogin.UserAccountEditor;
using EvraVia.Views.UserLogin.AdminAccessConfigSet;
namespace EvraVia.Views.UserLogin.UserAccountManage
{
    /// <summary>
    /// CloudAccountModifyPwdUI.xaml 的交互逻辑
    /// </summary>
    public partial class CloudAccountModifyPwdUI : UserControl
    {
        private AccountInfoInCloud _objAccountInfoInCloud;

        private AccountInfoInDb _objLoginedAccountInfoInDb;
        #region ConstructFunctions
        public CloudAccountModifyPwdUI()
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
        /// Copies the two references into the fields and does nothing else; no UI is refreshed
        /// here.
        /// </summary>
        public void SetCloudLoginedInfo(ref AccountInfoInDb objAccountInfoInDb, ref AccountInfoInCloud objAccountInfoInCloud)
        {
            try
            {
                _objLoginedAccountInfoInDb = objAccountInfoInDb;
                _objAccountInfoInCloud = objAccountInfoInCloud;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region EventFunction
        /// <summary>
        /// Hides only the mismatch line, which the save step shows when the confirmation differs
        /// from the new password.
        /// </summary>
        private void HandleFocusInputPwd2(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogHelper.RefreshUIVisibility(ErrPwd2NoticeLine, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Hides both rule lines at once, because either of the two new-password checks in the save
        /// step may have shown one of them.
        /// </summary>
        private void HandleFocusInputPwd1(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogHelper.RefreshUIVisibility(ErrPwdANoticeLine, false);
                DialogHelper.RefreshUIVisibility(ErrPwdBNoticeLine, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when the cloud call reports success; an empty box, a failed rule, a
        /// mismatch or an exception leaves it false. Dispatcher.Invoke runs the lambda
        /// synchronously, so bIsOK is already set when the method returns.
        /// </summary>
        public bool HandleSavePwdInfosToCloud()
        {
            bool bIsOK = false;

            try
            {
                this.Dispatcher.Invoke(
            (Action)(() =>
            {
                try
                {
                    string sCurrentPwd = CurrentPwdText.Password;
                    // Empty checks run in order: current, then new, then confirmation. Each return
                    // leaves only the lambda, so the method still returns false.
                    if (StringHelper.IsEmpty(ref sCurrentPwd))
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objInputPwdFirst.ToString());
                        return;
                    }

                    string sNewPwd = NewPwdText.Password;
                    if (StringHelper.IsEmpty(ref sNewPwd))
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objInputNewPwdFirst.ToString());
                        return;
                    }

                    string sConfirmNewPwd = ConfirmNewPwdText.Password;
                    if (StringHelper.IsEmpty(ref sConfirmNewPwd))
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objReInputNewPwdFirst.ToString());
                        return;
                    }

                    // The same new password is checked twice with the third argument true, then
                    // false, and each failure shows its own error line. Only the first failing
                    // rule is reported.
                    if (!PasswordValidationRule.CheckCloudPwdRegex(true, sNewPwd, true))
                    {
                        DialogHelper.RefreshUIVisibility(ErrPwdANoticeLine, true);
                        return;
                    }

                    if (!PasswordValidationRule.CheckCloudPwdRegex(true, sNewPwd, false))
                    {
                        DialogHelper.RefreshUIVisibility(ErrPwdBNoticeLine, true);
                        return;
                    }

                    // string.Equals(string) is ordinal and case-sensitive, so "Abc123" and
                    // "abc123" count as a mismatch and show both the line and a notice.
                    if (!sNewPwd.Equals(sConfirmNewPwd))
                    {
                        DialogHelper.RefreshUIVisibility(ErrPwd2NoticeLine, true);
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objReputPasswordNotOK.ToString());
                        return;
                    }

                    int retCode;
                    string sErrMsg;
                    // The success flag comes from the return value, while retCode and sErrMsg are
                    // only used to choose which notice to show.
                    bIsOK = ViewsModule.WebModule.CloudBusiness.CloudAccountBusiness.ModifyAccountPwd(sCurrentPwd, sNewPwd, out retCode, out sErrMsg);
                    // An error text is shown only when both a nonzero code and a non-empty message
                    // come back; the success notice only when the cloud call succeeded.
                    if(retCode != 0 && sErrMsg != null && sErrMsg.Length > 0)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, sErrMsg);
                    }
                    else if (bIsOK)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objChgPwdSuccess.ToString());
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
                // Catches failures of the Invoke call itself, as opposed to failures inside the
                // lambda.
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return bIsOK;
        }
    }
}

/*
 * Lets the user create an account on a single device and hands the result back to the parent
 * ModifyAccountView. The parent first calls InitView with the device record and itself. InitView
 * stores both, fills the name label and picks which password-rule hint and user-name box to show.
 * CheckCfgUI then validates the typed user name and password and, only when every check passes,
 * copies them into _sDeviceUser and _sDevicePassword. HandleCreateDeviceAccount(out bool) sends
 * those values to the device SDK, reports the outcome, saves the new credentials and closes the
 * view through the parent. The parent's mask is released on every exit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvraVia.ViewsModule;
using System.Windows.Interop;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CyvaRia.SDKHelper;
using System.Linq.Expressions;


namespace EvraVia.Views.DeviceRelatedSet.DevAccount
{
    /// <summary>
    /// CreateAccountView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateAccountView : UserControl
    {
        /// <summary>
        /// Set to true only after the SDK call in HandleCreateDeviceAccount returns 0; no code here
        /// resets it to false.
        /// </summary>
        public bool _bHasCreateSuccess = false;
        /// <summary>
        /// Within this file only CheckCfgUI writes this and the password field, so they stay empty
        /// until a validation has passed.
        /// </summary>
        public string _sDeviceUser = "";
        public string _sDevicePassword = "";
        //只修改设备名或用户名密码
        public string _sDeviceName = "";
        private string _sOriginalDeviceUser = "";
        private string _sOriginalDevicePassword = "";
        /// <summary>
        /// Receives every button and close action; a null value turns the button handler into a
        /// no-op.
        /// </summary>
        private ModifyAccountView _objCreateAccountParentView = null;
        private DevBaseInfos _objOriginalDeviceInfo = null;

        public CreateAccountView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// When objDevBaseInfo is null, only the parent reference is stored, and
        /// HandleCreateDeviceAccount will later return without contacting the device.
        /// </summary>
        public void InitView(string sDevUniqueKey, ref DevBaseInfos objDevBaseInfo, ref ModifyAccountView objCreateAccountParentView)
        {
            try
            {
                _objCreateAccountParentView = objCreateAccountParentView;
                if(objDevBaseInfo == null)
                {
                    return;
                }

                _objOriginalDeviceInfo = objDevBaseInfo;
                _sOriginalDeviceUser = objDevBaseInfo._objInfoInDb.User;
                _sOriginalDevicePassword = objDevBaseInfo._objInfoInDb.Password;
                _sDeviceName = objDevBaseInfo._objInfoInDb.Name;

                // A null or empty stored name falls back to the device IP, so the label is never
                // left blank for a device that has no name.
                FirstUseDeviceName.Text = (objDevBaseInfo._objInfoInDb.Name != null && objDevBaseInfo._objInfoInDb.Name.Length > 0) ? objDevBaseInfo._objInfoInDb.Name : objDevBaseInfo._objInfoInDb.IP;
                // Called before the checks below, which branch on _objDevFlagsFromVMS.
                objDevBaseInfo.RefreshDeviceType();
                // Devices of this VMS type get a fixed "admin" user name. The hint chosen for them
                // depends only on the SDK type, while the other branch always shows the user-name
                // box.
                if (objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMSDevTypeBackDoor)
                {
                    CreateDevUserText.Text = "admin";

                    if (objDevBaseInfo._objDevFlagsFromVMS._nDevSDKType == DevSDKType.DevSDKTypeHighChip)
                    {
                        DialogHelper.RefreshUIVisibility(NorvenixPwdRuleText, false);
                        DialogHelper.RefreshUIVisibility(LowPowerPwdRuleText, false);
                        DialogHelper.RefreshUIVisibility(HHPwdRuleText, true);

                        DialogHelper.RefreshUIVisibility(CreateDevUserText, true);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(NorvenixPwdRuleText, true);
                        DialogHelper.RefreshUIVisibility(LowPowerPwdRuleText, false);
                        DialogHelper.RefreshUIVisibility(HHPwdRuleText, false);

                        DialogHelper.RefreshUIVisibility(CreateDevUserText, false, true);
                    }
                }
                else
                {
                    if (objDevBaseInfo._objDevFlagsFromVMS._nDevSDKType == DevSDKType.DevSDKTypeHighChip)
                    {
                        DialogHelper.RefreshUIVisibility(NorvenixPwdRuleText, false);
                        DialogHelper.RefreshUIVisibility(LowPowerPwdRuleText, true);
                        DialogHelper.RefreshUIVisibility(HHPwdRuleText, false);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(NorvenixPwdRuleText, true);
                        DialogHelper.RefreshUIVisibility(LowPowerPwdRuleText, false);
                        DialogHelper.RefreshUIVisibility(HHPwdRuleText, false);
                    }

                    DialogHelper.RefreshUIVisibility(CreateDevUserText, true, true);
                }

                // Puts the caret in the user-name box so the user can start typing at once.
                CreateDevUserText.Focus();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// Checks run in this order: user name (at most 20 characters), then password against the
        /// device-specific rule, then the confirmation. The first failure returns false, and the
        /// stored credentials are left unchanged.
        /// </summary>
        public bool CheckCfgUI()
        {
            bool bRet = false;
            try 
            {
                if(!UsernameValidationRule.CheckUserNameRegex(CreateDevUserText.Text, 20, true))
                {
                    return bRet;
                }

                // Common is the default rule. HighChip cameras use LowPower for the
                // DEV_KIT_HH_IPC_I01_HW_PIR kit. Other HighChip cameras use NorvenixNative when
                // their VMS type is not the default. Every other camera keeps Common.
                RegexRuleType nRuleType = RegexRuleType.DevPwd;
                if (_objOriginalDeviceInfo._objDevFlagsFromVMS._nDevSDKType == DevSDKType.DevSDKTypeHighChip)
                {
                    if (_objOriginalDeviceInfo._objDevFlagsFromVMS._nDevKitType == DevKitType.DEV_KIT_HH_IPC_I01_HW_PIR)
                    {
                        nRuleType = RegexRuleType.LowerPowerDevPwd;
                    }
                    else if (_objOriginalDeviceInfo._objDevFlagsFromVMS._nVMSDevType != default(VMSDevType))
                    {
                        nRuleType = RegexRuleType.HHDevPwd;
                    }
                }
                // The password must be 6 to 12 characters long and match nRuleType. The trailing
                // true argument is also passed to the user-name check above.
                if(!PasswordValidationRule.CheckCreateDevicePwdRegex(CreateDevPasswordText.Password, 6, 12, nRuleType, true))
                {
                    return bRet;
                }
                // The comparison is exact and case-sensitive. On a mismatch, a notification is
                // raised and nothing is stored.
                if (!CreateDevPasswordText.Password.Equals(CreateDevPasswRecheckText.Password))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objReputPasswordNotOK.ToString());

                    return bRet;
                }

                _sDeviceUser = CreateDevUserText.Text;
                _sDevicePassword = CreateDevPasswordText.Password;
                bRet = true;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }

        /// <summary>
        /// Button handler that hands the whole flow to the parent, which owns the mask and the
        /// sequence of calls.
        /// </summary>
        private void HandleCreateDeviceAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                if(_objCreateAccountParentView == null)
                {
                    return;
                }

                _objCreateAccountParentView.HandleCreateDeviceAccount(sender, e);
            }
            catch(Exception exp) 
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// The early returns for a missing device or empty credentials still run the finally block,
        /// so the parent's mask is released on those paths too.
        /// </summary>
        public void HandleCreateDeviceAccount(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_objOriginalDeviceInfo == null)
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref _sDeviceUser) || StringHelper.IsEmpty(ref _sDevicePassword))
                {
                    return;
                }

                // The SDK is tried at most twice. Suppose the first call returns a nonzero code
                // with bIsNeedRetry set: the call is repeated once, and the second result is kept
                // whatever its own retry flag says. A result of 0 on the first call skips the
                // retry.
                int nResult = CyvaRia.SDKHelper.DeviceInfoManager.TestCreateAccountAtReset(ref _objOriginalDeviceInfo, _sDeviceUser, _sDevicePassword, out bool bIsNeedRetry);
                if (bIsNeedRetry && nResult != 0)
                {
                    nResult = CyvaRia.SDKHelper.DeviceInfoManager.TestCreateAccountAtReset(ref _objOriginalDeviceInfo, _sDeviceUser, _sDevicePassword, out bIsNeedRetry);
                }

                // Dispatcher.Invoke runs the notification on the control's UI thread and waits for
                // it to finish. An exception inside is handled there and does not stop the rest of
                // this method.
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (nResult != 0)
                        {
                            // A nonzero result is passed on as an SDK error code. Zero gives the
                            // generic success message.
                            NotificationViewModule.TranslateSDKErrorToNotify((int)VMSTaskType.AccountTask, nResult);
                        }
                        else
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AccountTask, LanguageDefines._objDeviceModifySuc.ToString());
                        }
                    }
                    catch (Exception exp)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exp, true);
                    }
                }));

                if (nResult != 0)
                {
                    return;
                }

                _bHasCreateSuccess = true;
                // Updates the stored device record with the new user and password. It also passes
                // the name captured in InitView, so the name is written back unchanged.
                CyvaRia.SDKHelper.DeviceInfosModule.FindNModifyDevice(true, ref _objOriginalDeviceInfo, _sDeviceUser, _sDevicePassword, null, 0, _sDeviceName);
                // Passes the new credentials to the parent only after the SDK result is 0 and the
                // record has been updated.
                _objCreateAccountParentView.HandleCloseView (_sDeviceUser, _sDevicePassword);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            finally
            {
                // This has its own try block so that a failure while releasing the mask does not
                // escape the finally block.
                try
                {
                    _objCreateAccountParentView.ReleaseMask();
                }
                catch (Exception exp)
                {
                    ExceptionHelper.ExceptionParser(false, ref exp, true);
                }
            }

            return;
        }

        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty strings tell the parent that no account was created, unlike the success
                // path, which passes the new credentials.
                _objCreateAccountParentView.HandleCloseView("", "");
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// Command handler that moves focus from the password box to the confirmation box.
        /// </summary>
        private void SubmitGotoNextPassword(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                CreateDevPasswRecheckText.Focus();
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// Sends the submit command down the same parent path as the create button.
        /// </summary>
        private void SubmitCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                HandleCreateDeviceAccount(sender, e);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }
    }
}

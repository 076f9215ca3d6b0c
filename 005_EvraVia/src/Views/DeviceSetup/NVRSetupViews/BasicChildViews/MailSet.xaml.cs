/*
 * Edits an NVR's SMTP mail settings in a WPF user control. InitView stores the device and shared
 * setup parameters, and for NVR_VMS devices it trims the form. GetNCheckMailConfigsUI validates
 * the inputs and copies them into _objMailConfigs; the user, password, sender and receivers are
 * stored as Base64 of their UTF-8 bytes. HandleDeviceEmailSetting reads the settings, writes them
 * or sends a test mail through DevSetNetworkBusiness, depending on _bIsSaveConfigs and
 * _nOperateType in the shared parameters. After a save it waits one second and reads the settings
 * back, so the form shows what the device holds.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.BasicChildViews
{
    /// <summary>
    /// MailSet.xaml 的交互逻辑
    /// </summary>
    public partial class MailSet : UserControl
    {
        #region 类成员
        /// <summary>
        /// Holds the mail settings in the device's format. It is filled from the form or from the
        /// device, then passed by ref to the business calls.
        /// </summary>
        private DeviceDefines.NVREmailInfos _objMailConfigs;
        /// <summary>
        /// Device parameters from InitView, passed by ref to every DevSetNetworkBusiness call.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup state: device type, operate type, save flag and loaded flag. It is compared
        /// to null below, so it is a reference that other views can also change.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        #endregion
        #region 初始化视图
        /// <summary>
        /// 初始化类对象
        /// </summary>
        public MailSet()
        {
            // Created before anything else, so GetNCheckMailConfigsUI passes its null check even
            // if the device has never been read.
            _objMailConfigs = new DeviceDefines.NVREmailInfos();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // A failure while loading the XAML goes to ExceptionHelper, and the control is
                // still constructed.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                // Must follow the two assignments, because InitViewUI reads _objDevSetupParams.
                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 初始化UI布局
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // Other device types keep every row visible and unchanged.
                if (_objDevSetupParams._nSDKDefinedDevType != SDKDefinedDevType.NVR_VMS)
                {
                    return;
                }

                DialogHelper.RefreshUIVisibility(SecurityOptionGrid, false);
                DialogHelper.RefreshUIVisibility(NeedAuthOptionGrid, false);
                DialogHelper.RefreshUIVisibility(EnableMailGrid, false);
                DialogHelper.RefreshUIVisibility(TestMailGrid, false);
                DialogHelper.RefreshUIVisibility(MailReceiver2Grid, false);
                DialogHelper.RefreshUIVisibility(MailReceiver3Grid, false);
                DialogHelper.RefreshUIVisibility(MailReceiver4Grid, false);

                // The enable row is hidden, so the user cannot turn mail off. Forcing it on means
                // GetNCheckMailConfigsUI always validates the form for NVR_VMS devices.
                IsEnableMail.IsChecked = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
        #region 获取视图数据
        /// <summary>
        /// 获取最新视图数据
        /// </summary>
        public bool GetNCheckMailConfigsUI()
        {
            string sValue = string.Empty;

            try
            {
                if (_objMailConfigs == null)
                {
                    return false;
                }

                // IsChecked is nullable, and a null state counts as disabled.
                _objMailConfigs.isEnable = IsEnableMail.IsChecked == true ? 1 : 0;
                // When mail is disabled, no field is validated or copied. The other config fields
                // keep their earlier values, and the method reports success.
                if (_objMailConfigs.isEnable == 0)
                {
                    return true;
                }

                sValue = MailPortText.Text;
                // Checks run in order: port, user name, password, server, sender. The first
                // failure returns false, and nothing has been written to the config yet.
                if (!NumberValidationRule.CheckNetPortRegex(sValue, LanguageDefines._objMailPort.ToString(), true))
                {
                    return false;
                }

                sValue = MailUserNameText.Text;
                if (!NetworkSetValidationRule.CheckMailAccountRegex(sValue, LanguageDefines._objMailName.ToString(), true))
                {
                    return false;
                }

                sValue = MailPasswordText.Password;
                if (!PasswordValidationRule.CheckNetMailPwdRegex(sValue, 1, 16, true))
                {
                    return false;
                }

                sValue = MailServerText.Text;
                if (!NetworkSetValidationRule.CheckMailServerRegex(sValue, true))
                {
                    return false;
                }

                sValue = MailSenderText.Text;
                // The sender is checked only for length, against a limit of 63.
                if (!TextCommonValidationRule.CheckLengthOnlyRegex(true, sValue, LanguageDefines._objMailSender.ToString(), 63))
                {
                    return false;
                }

                _objMailConfigs.server = MailServerText.Text;
                _objMailConfigs.port = Convert.ToInt32(MailPortText.Text);
                // The combo index is stored as the tls value as-is, so the order of the
                // MailSecurity items must match the values the device expects.
                _objMailConfigs.tls = MailSecurity.SelectedIndex;
                // Index 0 maps to 0 and any other index maps to 1. The read path reverses this.
                _objMailConfigs.isNeedAuth = IsNeedMailAuth.SelectedIndex == 0 ? 0 : 1;

                // HandleGetDeviceEmailSetting decodes these with FromBase64String and
                // UTF8.GetString, so both sides must use the same encoding.
                byte[] byteTemp = Encoding.UTF8.GetBytes(MailUserNameText.Text);
                _objMailConfigs.user = StringHelper.ToBase64String(byteTemp);
                byteTemp = Encoding.UTF8.GetBytes(MailPasswordText.Password);
                _objMailConfigs.password = StringHelper.ToBase64String(byteTemp);
                byteTemp = Encoding.UTF8.GetBytes(MailSenderText.Text);
                _objMailConfigs.sender = StringHelper.ToBase64String(byteTemp);

                // A test mail uses only the account and server fields. The receiver list is left
                // as it was.
                if (_objDevSetupParams._nOperateType == SetupOperateType.TestMail)
                {
                    return true;
                }

                // ------------------------- Receiver ----------------
                _objMailConfigs.reciever.Clear();
                // ------------------------- reciever1 ----------------
                for (int nIndex = 0; nIndex < 4; nIndex++)
                {
                    // Each slot is validated only when it has text, so blank receivers are
                    // allowed. A successful pass adds exactly four entries in box order. An early
                    // return leaves the list partly filled, because it was cleared first.
                    if (nIndex == 0)
                    {
                        if (MailReceiver1Text.Text != null && MailReceiver1Text.Text.Length > 0
                            && !NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver1Text.Text, LanguageDefines._objMailReceiver1.ToString(), true))
                        {
                            return false;
                        }

                        if (MailReceiver1Text.Text != null)
                        {
                            byteTemp = Encoding.UTF8.GetBytes(MailReceiver1Text.Text);
                            _objMailConfigs.reciever.Add(StringHelper.ToBase64String(byteTemp));
                        }
                        else
                        {
                            // A null text still adds an entry, so list positions stay matched to
                            // the four boxes.
                            _objMailConfigs.reciever.Add("");
                        }
                    }
                    else if (nIndex == 1)
                    {
                        // ------------------------- reciever2 ----------------
                        if (MailReceiver2Text.Text != null && MailReceiver2Text.Text.Length > 0
                            && !NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver2Text.Text, LanguageDefines._objMailReceiver2.ToString(), true))
                        {
                            return false;
                        }

                        if (MailReceiver2Text.Text != null)
                        {
                            byteTemp = Encoding.UTF8.GetBytes(MailReceiver2Text.Text);
                            _objMailConfigs.reciever.Add(StringHelper.ToBase64String(byteTemp));
                        }
                        else
                        {
                            _objMailConfigs.reciever.Add("");
                        }
                    }
                    else if (nIndex == 2)
                    {
                        // ------------------------- reciever3 ----------------
                        if (MailReceiver3Text.Text != null && MailReceiver3Text.Text.Length > 0
                            && !NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver3Text.Text, LanguageDefines._objMailReceiver3.ToString(), true))
                        {
                            return false;
                        }

                        if (MailReceiver3Text.Text != null)
                        {
                            byteTemp = Encoding.UTF8.GetBytes(MailReceiver3Text.Text);
                            _objMailConfigs.reciever.Add(StringHelper.ToBase64String(byteTemp));
                        }
                        else
                        {
                            _objMailConfigs.reciever.Add("");
                        }
                    }
                    else if (nIndex == 3)
                    {
                        // ------------------------- reciever4 ----------------
                        if (MailReceiver4Text.Text != null && MailReceiver4Text.Text.Length > 0
                            && !NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver4Text.Text, LanguageDefines._objMailReceiver4.ToString(), true))
                        {
                            return false;
                        }

                        if (MailReceiver4Text.Text != null)
                        {
                            byteTemp = Encoding.UTF8.GetBytes(MailReceiver4Text.Text);
                            _objMailConfigs.reciever.Add(StringHelper.ToBase64String(byteTemp));
                        }
                        else
                        {
                            _objMailConfigs.reciever.Add("");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Reached after all four receivers are added, and also after a caught exception.
            return true;
        }
        #endregion
        #region 事件回调
        /// <summary>
        /// 测试邮箱按钮回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleTestMail(object sender, RoutedEventArgs e)
        {
            try
            {
                // This writes to the shared parameters object, so GetNCheckMailConfigsUI stops
                // after the sender, and any later reader of _nOperateType sees TestMail.
                _objDevSetupParams._nOperateType = SetupOperateType.TestMail;
                if (!GetNCheckMailConfigsUI())
                {
                    return;
                }

                // Runs only after validation passes. It hands the NVRMail task to
                // BasicSettingsView.
                BasicSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRMail, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
        #region 获取或设置数据
        /// <summary>
        /// 获取SMTP服务器设置 - 0: 成功 非0: 失败
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private int HandleGetDeviceEmailSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Fills _objMailConfigs by ref and sets nResult and sNotification. The form is
                // updated below whatever nResult is.
                DevSetNetworkBusiness.HandleGetMail(ref nResult, ref sNotification, ref _objDevParams, ref _objMailConfigs);
                // Invoke is synchronous and runs on the control's UI thread, so the form is
                // updated before this method returns, even when it is called from another thread.
                this.Dispatcher.Invoke(() =>
                {
                    TextBox[] arrTextBoxReceivers = { MailReceiver1Text, MailReceiver2Text, MailReceiver3Text, MailReceiver4Text };

                    IsEnableMail.IsChecked = _objMailConfigs.isEnable > 0 ? true : false;
                    // Both radio buttons are set explicitly, so neither keeps a stale state.
                    IsDisableMail.IsChecked = _objMailConfigs.isEnable <= 0 ? true : false;

                    MailServerText.Text = _objMailConfigs.server;
                    MailPortText.Text = _objMailConfigs.port.ToString();
                    MailSecurity.SelectedIndex = _objMailConfigs.tls;
                    // Any nonzero auth value selects index 1, mirroring how GetNCheckMailConfigsUI
                    // writes it.
                    IsNeedMailAuth.SelectedIndex = _objMailConfigs.isNeedAuth == 0 ? 0 : 1;

                    byte[] byteTemp = StringHelper.FromBase64String(_objMailConfigs.user);
                    MailUserNameText.Text = Encoding.UTF8.GetString(byteTemp);
                    byteTemp = StringHelper.FromBase64String(_objMailConfigs.password);
                    MailPasswordText.Password = Encoding.UTF8.GetString(byteTemp);
                    byteTemp = StringHelper.FromBase64String(_objMailConfigs.sender);
                    MailSenderText.Text = Encoding.UTF8.GetString(byteTemp);

                    // If the device returns fewer than four receivers, the boxes beyond Count keep
                    // their old text. Entries past the fourth are ignored.
                    for (int nIndex = 0; nIndex < _objMailConfigs.reciever.Count; nIndex++)
                    {
                        if (nIndex >= arrTextBoxReceivers.Length)
                        {
                            break;
                        }

                        byteTemp = StringHelper.FromBase64String(_objMailConfigs.reciever[nIndex]);
                        arrTextBoxReceivers[nIndex].Text = Encoding.UTF8.GetString(byteTemp);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Returns nResult as the business call left it. The callers in this class ignore the
            // return value.
            return nResult;
        }

        /// <summary>
        /// 处理设备Email设置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleDeviceEmailSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Without the save flag, the call only reads the device, whatever _nOperateType
                // holds.
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetDeviceEmailSetting(ref nResult, ref sNotification);

                    return;
                }

                if (_objDevSetupParams._nOperateType == SetupOperateType.TestMail)
                {
                    int nRetValue = 0;
                    // The test returns two codes. nRetValue, the mail outcome, replaces nResult,
                    // so the first code does not reach the caller.
                    DevSetNetworkBusiness.HandleTestMail(ref nResult, ref nRetValue, ref sNotification, ref _objDevParams, ref _objMailConfigs);
                    nResult = nRetValue;

                    // Codes 1 to 3 get a test-specific message. Any other nonzero code keeps the
                    // sNotification set by the business call.
                    switch (nResult)
                    {
                        case 1: // 01:邮件发送失败
                            sNotification = LanguageDefines._objNVREmailTestErr1.ToString();
                            break;
                        case 2: // 02:邮件发送超时
                            sNotification = LanguageDefines._objNVREmailTestErr2.ToString();
                            break;
                        case 3: // 03:设置参数错误
                            sNotification = LanguageDefines._objNVREmailTestErr3.ToString();
                            break;
                        case 0: // 00:邮件发送成功
                            break;
                    }

                    return;
                }

                HandleSetDeviceEmailSetting(ref nResult, ref sNotification);
                // A set result of 0xFFFF is treated as success. For example, 65535 from the device
                // becomes 0 for the caller.
                if (nResult == 0xFFFF)
                {
                    nResult = 0;
                }

                // The read-back uses its own result and message, so a failed read cannot change
                // the outcome reported for the save.
                int nGetResult = 0;
                string sGetNotification = string.Empty;

                // Blocks the calling thread for one second before reading back, so it should not
                // run on the UI thread. The read itself uses Dispatcher.Invoke.
                Thread.Sleep(1000);
                HandleGetDeviceEmailSetting(ref nGetResult, ref sGetNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置SMTP服务器设置 - 0: 成功 非0: 失败
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private int HandleSetDeviceEmailSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends _objMailConfigs as it stands, so GetNCheckMailConfigsUI must have filled
                // it first.
                DevSetNetworkBusiness.HandleSetMail(ref nResult, ref sNotification, ref _objDevParams, ref _objMailConfigs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        #endregion
        #region 交互事件
        /// <summary>
        /// 端口处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleInputNumber(object sender, KeyEventArgs e)
        {
            try
            {
                // Ignores keys until InitView has set the parameters and the control reports it is
                // loaded.
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                // The helper reports the key's code through nAsciiCode. A false result means the
                // key is not processed further.
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nAsciiCode))
                {
                    return;
                }

                if (!(sender is TextBox))
                {
                    return;
                }

                // Other numeric boxes are capped at 65533, and the port box at 65535. For example,
                // a key pressed in MailPortText is checked against 65535.
                int nMax = 65533;
                TextBox SelfTextBox = sender as TextBox;
                if (SelfTextBox.Name.Equals(MailPortText.Name))
                {
                    nMax = 65535;
                }

                // Passes the chosen cap by ref to the helper that appends the digit.
                DialogHelper.HandleAppendNumber(ref SelfTextBox, ref e, ref nAsciiCode, ref nMax);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

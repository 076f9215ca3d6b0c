/*
 * Edits a device's mail settings. It reads them from the device into one shared config object and
 * shows them, and before a save or a test it checks the form and copies it back into that object.
 * InitView stores the device and common setup parameters once. HandleSetting then either sends the
 * object to the device (save or test, chosen by the flag GetUICfgs last set) or reads it back and
 * refreshes the controls. GetUICfgs must run before a save or a test so that the object holds the
 * form's values. UI access goes through Dispatcher.Invoke, so these methods can run off the UI
 * thread, and each method passes its exceptions to ExceptionHelper instead of throwing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.ViewsModule;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// MailSet.xaml 的交互逻辑
    /// </summary>
    public partial class MailSet : UserControl
    {
        /// <summary>
        /// Authorization address that HandleGotoOutlookMailAuth hands to
        /// SystemHelper.RunProcessStartCommand when the user asks to authorize the mail account.
        /// </summary>
        private string _sGotoAuthUrl = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize?client_id=YOUR_CLIENT_ID&response_mode=query&redirect_uri=https://www.camcloud.example/cloud/vms&response_type=code&scope=https://graph.microsoft.com/.default&state=123&&prompt=consent";

        /// <summary>
        /// Set on the first InitView call, so later calls return at once and keep the parameters
        /// stored the first time.
        /// </summary>
        bool _bIsInitedView = false;

        /// <summary>
        /// Written only by GetUICfgs. HandleSetting reads it to choose whether to reread the device
        /// after a set call, and HandleSetOrTestMailInfos passes it on as the save/test selector. A
        /// test leaves it false until the next GetUICfgs call.
        /// </summary>
        bool _bTrueIsSaveMailFalseIsTest = false;

        /// <summary>
        /// 邮件配置
        /// </summary>
        MailAllConfigsInGetMethod _objMailConfigs = new MailAllConfigsInGetMethod();

        /// <summary>
        /// Device parameters stored by InitView and passed by ref to each DevSetNetworkBusiness
        /// call.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Common setup parameters stored by InitView. Their _bIsSaveConfigs flag decides what
        /// HandleSetting does, so InitView must have run before HandleSetting.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        public MailSet()
        {
            try
            {
                // A failure while building the XAML is passed to ExceptionHelper, so construction
                // does not throw.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                DeviceAbilities objDevAbilities = null;
                // The abilities may come back null; in that case the OAuth2 switcher keeps its
                // XAML visibility.
                _objDevParams.GetDeviceAbilities(ref objDevAbilities);
                if (objDevAbilities != null)
                {
                    // The OAuth2 switcher is shown or hidden by the device's _bMailAuth2Flag
                    // ability.
                    DialogHelper.RefreshUIVisibility(MailAuth2SwitcherGrid, objDevAbilities._bMailAuth2Flag);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// app控制设备动作入口
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // With the save flag set, the form values already held in _objMailConfigs go to
                // the device; without it, the device's current settings are read and shown.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetOrTestMailInfos(ref nResult, ref sNotification);
                    // A set result of 65535 is turned into 0 and also clears the save flag. Any
                    // other result is passed to the caller unchanged, and the flag stays set.
                    if (nResult == 65535)
                    {
                        nResult = 0;
                        _objDevSetupParams._bIsSaveConfigs = false;
                    }
                    // Only after a save, not a test, the settings are read back one second later
                    // and the form is refreshed. The reread uses its own result variables, so its
                    // outcome never replaces the set call's nResult or sNotification.
                    if (_bTrueIsSaveMailFalseIsTest == true)
                    {
                        int nRlt = 0;
                        string sNotify = string.Empty;
                        System.Threading.Thread.Sleep(1000);
                        HandleGetMailInfos(ref nRlt, ref sNotify);
                    }
                }
                else
                {
                    HandleGetMailInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// 获取当前邮件配置
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs(bool bIsClickSaveButton)
        {
            bool bIsOK = false;
            try
            {
                // The save/test flag is recorded before any check, so it changes even when this
                // method returns false.
                _bTrueIsSaveMailFalseIsTest = bIsClickSaveButton;
                string sTemp = "";
                Dispatcher.Invoke(() =>
                {
                    // With mail disabled, nothing is read from the form and the call counts as
                    // valid, so _objMailConfigs keeps its previous fields and only the isEnable
                    // value changes.
                    if (_objMailConfigs.isEnable == 0)
                    {
                        bIsOK = true;
                        return;
                    }
                    _objMailConfigs.isNeedOAuth2 = MailAuth2Switcher.SelectedIndex;
                    // The field checks below run only when the switcher index is not 1. Index 1
                    // (OAuth2) skips them and instead needs at least one receiver further down.
                    bool bNoNeedAuth2 = !(_objMailConfigs.isNeedOAuth2 == 1);
                    //点击保存配置
                    {
                        // The field checks below run on a save and on a test alike, when the mode
                        // is Other. Any Outlook entry copies the fields without checking them.
                        if (bNoNeedAuth2)
                        {//不需要认证(邮箱账号) 需要验证邮箱参数信息 邮箱验证
                         //校验 端口
                            sTemp = MailPortText.Text;
                            // Port "0" is accepted without a range check when the auth combo is at
                            // index 0; every other port must pass the numeric check (0 to 99999,
                            // at most 5 digits).
                            if ((IsNeedMailAuth.SelectedIndex == 0 && sTemp == "0"))//SMTP端口 值是0开启无参认证需要特殊处理配置 有时没上传无参认证
                            {
                            }
                            else
                            {
                                if (!NumberValidationRule.CheckNumberRegex(sTemp, 5, LanguageDefines._objMailPort.ToString(), true,
                                              Convert.ToInt32("0"), Convert.ToInt32("99999")))
                                {
                                    // Each failed check returns from the lambda with bIsOK still
                                    // false. The check helpers take a label text, which points to
                                    // them reporting the failing field, and nothing has been
                                    // copied into _objMailConfigs at that point.
                                    return;
                                }
                            }
                            //校验 用户名
                            sTemp = MailUserNameText.Text;
                            if (!NetworkSetValidationRule.CheckMailAccountRegex(sTemp, LanguageDefines._objMailName.ToString(), true, MailUserNameText.MaxLength))
                            {
                                return;
                            }
                            //校验 邮箱密码
                            sTemp = MailPasswordText.Password;
                            if (!PasswordValidationRule.CheckNetMailPwdRegex(sTemp, 1, MailPasswordText.MaxLength))
                            {
                                return;
                            }

                            //校验 服务器
                            sTemp = MailServerText.Text;
                            if (!NetworkSetValidationRule.CheckMailServerRegex(sTemp, true, 63))
                            {
                                return;
                            }

                            //校验 发送者
                            sTemp = MailSenderText.Text;
                            // 发送者如需求所说，不做强制校验，保持默认，不需要正则表达式验证，但是需要检查字符的长度
                            if (!TextCommonValidationRule.CheckLengthOnlyRegex(true, sTemp, LanguageDefines._objMailSender.ToString(), MailSenderText.MaxLength))
                            {
                                return;
                            }
                        }
                    }
                    _objMailConfigs.server = MailServerText.Text;
                    // In OAuth2 mode the port text is not checked, so a non-numeric or empty port
                    // makes Convert.ToInt32 throw. Dispatcher.Invoke rethrows it to the outer
                    // catch, and the method returns false.
                    _objMailConfigs.port = (Convert.ToInt32(MailPortText.Text));
                    _objMailConfigs.sender = MailSenderText.Text;
                    _objMailConfigs.Usercode = OutlookAuthCodeText.Text;
                    _objMailConfigs.user = MailUserNameText.Text;
                    _objMailConfigs.password = MailPasswordText.Password;
                    _objMailConfigs.tls = (MailSecurity.SelectedIndex);
                    // Auth combo index 0 is stored as 0 and any other index as 1.
                    // HandleGetMailInfos maps it back the same way.
                    _objMailConfigs.isNeedAuth = (IsNeedMailAuth.SelectedIndex == 0 ? 0 : (byte)1);
                    // A test without OAuth2 ends here, so the receiver list from the last read or
                    // save is sent unchanged. A save, or any OAuth2 entry, goes on to rebuild the
                    // receivers from the form.
                    if (!_bTrueIsSaveMailFalseIsTest)
                    {
                        if (bNoNeedAuth2)
                        {
                            bIsOK = true;
                            return;
                        }
                    }
                    bool bIsReciverNotNull = false;
                    // The list is rebuilt in form order and normally ends with exactly four
                    // entries, with empty strings kept for blank fields. For example, receivers
                    // "a@x", "", "", "" give four entries with only the first filled.
                    _objMailConfigs.reciever.Clear();
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == 0)
                        {
                            sTemp = MailReceiver1Text.Text;
                            // Blank receivers are skipped by the check but still added. Non-blank
                            // ones must pass the account check with a 63-character limit.
                            if (!StringHelper.IsEmpty(ref sTemp))
                            {
                                bIsReciverNotNull = true;
                                if (!NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver1Text.Text, LanguageDefines._objMailReceiver1.ToString(), true, 63))
                                {
                                    return;
                                }
                            }
                            _objMailConfigs.reciever.Add(MailReceiver1Text.Text ?? "");
                        }
                        else if (i == 1)
                        {
                            sTemp = MailReceiver2Text.Text;
                            if (!StringHelper.IsEmpty(ref sTemp))
                            {
                                bIsReciverNotNull = true;
                                if (!NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver2Text.Text, LanguageDefines._objMailReceiver2.ToString(), true, 63))
                                {
                                    return;
                                }
                            }
                            _objMailConfigs.reciever.Add(MailReceiver2Text.Text ?? "");
                        }
                        else if (i == 2)
                        {
                            sTemp = MailReceiver3Text.Text;
                            if (!StringHelper.IsEmpty(ref sTemp))
                            {
                                bIsReciverNotNull = true;
                                if (!NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver3Text.Text, LanguageDefines._objMailReceiver3.ToString(), true, 63))
                                {
                                    return;
                                }
                            }
                            _objMailConfigs.reciever.Add(MailReceiver3Text.Text ?? "");
                        }
                        else if (i == 3)
                        {
                            sTemp = MailReceiver4Text.Text;
                            if (!StringHelper.IsEmpty(ref sTemp))
                            {
                                bIsReciverNotNull = true;
                                if (!NetworkSetValidationRule.CheckMailAccountRegex(MailReceiver4Text.Text, LanguageDefines._objMailReceiver4.ToString(), true, 63))
                                {
                                    return;
                                }
                            }
                            _objMailConfigs.reciever.Add(MailReceiver4Text.Text ?? "");
                        }
                    }
                    // In OAuth2 mode all four receivers blank is rejected with a notification.
                    // Without OAuth2, blank receivers are allowed on a save.
                    if (!bNoNeedAuth2 && !bIsReciverNotNull)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objOutlookReceiver1CannotEmpty.ToString());
                        return;
                    }
                    bIsOK = true;
                    return;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // Returns false when a check failed or an exception was caught, and true otherwise,
            // including when mail is disabled.
            return bIsOK;
        }
        /// <summary>
        /// 获取设备邮件配置并刷新界面
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetMailInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The business call fills _objMailConfigs by ref. A non-zero result returns before
                // any control is touched, so the form keeps what it showed.
                DevSetNetworkBusiness.HandleGetMailInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objMailConfigs);
                if (nResult != 0)
                {
                    return nResult;
                }
                Dispatcher.Invoke(() =>
                {
                    IsEnableMail.IsChecked = (_objMailConfigs.isEnable == 1);
                    IsDisableMail.IsChecked = (_objMailConfigs.isEnable == 0);
                    IsNeedMailAuth.SelectedIndex = (_objMailConfigs.isNeedAuth == 0 ? 0 : 1);
                    MailPortText.Text = _objMailConfigs.port.ToString();//范围 0-65535
                    // A tls value outside 0 to 2 is shown as index 2. For example, tls 5 selects
                    // index 2, while tls 1 selects index 1.
                    MailSecurity.SelectedIndex = (_objMailConfigs.tls >= 0 && _objMailConfigs.tls <= 2 ? _objMailConfigs.tls : 2);
                    MailAuth2Switcher.SelectedIndex = _objMailConfigs.isNeedOAuth2;
                    MailServerText.Text = _objMailConfigs.server;
                    MailSenderText.Text = _objMailConfigs.sender;
                    MailUserNameText.Text = _objMailConfigs.user;
                    MailPasswordText.Password = _objMailConfigs.password;
                    OutlookAuthCodeText.Text = _objMailConfigs.Usercode;
                    for (int i = 0; i < 4; i++)
                    {
                        // Only as many receiver boxes as the list has entries are set. With two
                        // entries, receiver boxes 3 and 4 keep their earlier text, and a later
                        // GetUICfgs reads that text back.
                        if (_objMailConfigs.reciever != null && _objMailConfigs.reciever.Count > 0)
                        {
                            if (i == 0 && _objMailConfigs.reciever.Count >= 1)
                            {
                                MailReceiver1Text.Text = _objMailConfigs.reciever[i];
                            }
                            else if (i == 1 && _objMailConfigs.reciever.Count >= 2)
                            {
                                MailReceiver2Text.Text = _objMailConfigs.reciever[i];
                            }
                            else if (i == 2 && _objMailConfigs.reciever.Count >= 3)
                            {
                                MailReceiver3Text.Text = _objMailConfigs.reciever[i];
                            }
                            else if (i == 3 && _objMailConfigs.reciever.Count >= 4)
                            {
                                MailReceiver4Text.Text = _objMailConfigs.reciever[i];
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        /// <summary>
        /// 设置或测试邮件配置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetOrTestMailInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends _objMailConfigs to the device as a save when the flag is true and as a
                // test when it is false. The result and notification come back through the ref
                // parameters.
                DevSetNetworkBusiness.HandleSetOrTestMailInfos(_bTrueIsSaveMailFalseIsTest, ref nResult, ref sNotification, ref _objDevParams, ref _objMailConfigs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        private void HandleEnableMail(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objMailConfigs == null)
                {
                    return;
                }
                // The radio buttons only change isEnable. The other fields are read from the form
                // later, in GetUICfgs.
                _objMailConfigs.isEnable = (1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        private void HandleDisableMail(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objMailConfigs == null)
                {
                    return;
                }
                _objMailConfigs.isEnable = (0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleTestMail(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objMailConfigs == null)
                {
                    return;
                }
                // The form is checked and copied in test mode first, and a failed check stops the
                // test.
                if (!GetUICfgs(false))
                {
                    return;
                }
                // Asks the network settings view to run the mail task with the flag set to true.
                // HandleSetting reads the save flag and does a set rather than a read only when
                // that flag is set.
                NetworkSettingsView.DoTaskManagePatcher(DeviceSetupMenu.DevMail, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        private void HandleInputNumber(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                int nMaxLenOfTextBox;
                // DialogHelper decides whether the key is handled further and gives back the box's
                // maximum length.
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out nMaxLenOfTextBox))
                {
                    return;
                }
                if (!(sender is TextBox))
                {
                    return;
                }
                // Numeric boxes default to a maximum of 65533, and only the port box is allowed
                // 65535. DialogHelper.HandleAppendNumber applies the limit to the key being typed.
                int nMaxValue = 65533;
                TextBox tb = sender as TextBox;
                if (tb.Name.Equals(MailPortText.Name))
                {
                    nMaxValue = 65535;
                }
                DialogHelper.HandleAppendNumber(ref tb, ref e, ref nMaxLenOfTextBox, ref nMaxValue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        private void HandleGotoOutlookMailAuth(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure to start the process is caught and passed to ExceptionHelper, so the
                // click handler never throws.
                SystemHelper.RunProcessStartCommand(_sGotoAuthUrl);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

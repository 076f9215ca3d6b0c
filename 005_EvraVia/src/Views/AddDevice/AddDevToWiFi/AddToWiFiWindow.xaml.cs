/*
 * Drives a stepped dialog that sets a device up for a WiFi network by turning the network name and
 * password into a QR code. The current step lives in the shared add-device module reached through
 * AddDeviceModuleSingleton, which also serves as the window's data context. The handlers read that
 * step and move it forward or back through AddDeviceModule's static step methods. Only while the
 * step holds its default value does Next validate input and build the QR image; at any other step
 * it advances directly.
 */
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceInfoModule;
using System;
using System.Windows.Controls;

namespace EvraVia.Views.AddDevice.AddDevToWiFi
{
    /// <summary>
    /// AddToWiFiWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddToWiFiWindow
    {
        /// <summary>
        /// 当前的配置步骤
        /// </summary>
        AddDeviceStepWiFi nCurrentSetupStep;

        /// <summary>
        /// Applies the shared popup style after loading the XAML; exceptions go to ExceptionHelper
        /// with false instead of propagating, the same pattern every handler here follows.
        /// </summary>
        public AddToWiFiWindow()
        {
            try
            {
                InitializeComponent();
                DialogHelperEx.SetWndPopupStyle(this);
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        #region 界面响应
        /// <summary>
        /// loading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Resets the shared WiFi setup step before binding, so the dialog does not start
                // at a step left over from an earlier session.
                AddDeviceModule.ResetWiFiSetStep();
                if (AddDeviceModuleSingleton.Instance != null)
                {
                    // When the singleton has no instance, binding is skipped and the window has no
                    // data context.
                    this.DataContext = AddDeviceModuleSingleton.Instance._objAddDeviceModule;
                }
                //自动填写WiFi名称
                string sConnectedWiFi = WiFiHelper.GetCurrentConnectedWiFi();
                // Only a non-empty result overwrites the name box, so if no connected network is
                // found the box keeps whatever it already held.
                if (sConnectedWiFi != string.Empty)
                {
                    WiFiName.Text = sConnectedWiFi;
                }
                //自动选择WiFi名称输入
                WiFiName.Focus();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        /// <summary>
        /// 下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSwitchNextStep(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                //获取当前的设置步骤
                nCurrentSetupStep = AddDeviceModuleSingleton.Instance._objAddDeviceModule._WiFiSetStep;
                bool bSwitchNextStep = false;
                //如果是等待配置则不用响应各种控件
                if (nCurrentSetupStep != default(AddDeviceStepWiFi))
                {
                    bSwitchNextStep = true;
                }
                else
                {
                    //WiFi密码加密算法
                    int nPasswordEncryption = EncryptSelection.SelectedIndex;
                    string sInputPassword = WiFiPassword.Password;
                    // The encryption code comes from the combo box and the password. "None" or an
                    // empty password gives 0 and any other password gives 4.
                    if (NoneEncryptSelected.IsSelected || StringHelper.IsEmpty(ref sInputPassword))
                    { nPasswordEncryption = 0; }
                    else
                    { nPasswordEncryption = 4; }
                    //清空二维码图片
                    WiFiQrCodePic.Source = null;
                    // The old QR image is already cleared at this point, so rejected input leaves
                    // no code on screen.
                    string sInputWiFiName = WiFiName.Text;
                    // An empty network name posts a notification built from LanguageDefines
                    // entries joined by a colon, then returns without changing the step.
                    if (WiFiQrCodePic == null || StringHelper.IsEmpty(ref sInputWiFiName))
                    {
                        string sErrorMsg = LanguageDefines._objWiFiName + LanguageDefines._sSplitColon + LanguageDefines._objOperateInputError;
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sErrorMsg);
                        return;
                    }
                    // nSecType is 0 for an open network and 1 otherwise, and it is passed to the
                    // password check together with the length limit 63.
                    int nSecType = 0;
                    //获得WiFi账户和密码
                    string sWiFiName = WiFiName.Text;
                    string sPassword = WiFiPassword.Password;
                    // For an open network the typed password is dropped, so it never reaches the
                    // QR text.
                    if (nPasswordEncryption == 0)
                    {
                        sPassword = "";
                        nSecType = 0;
                    }
                    else
                    { nSecType = 1; }
                    //检查WiFi密码格式是否符合要求，不符合则不配置
                    if (PasswordValidationRule.CheckWiFiPasswordRegex(sPassword, nSecType, 63))
                    {
                        //密码输入正确则图片转换成二维码
                        string sQRContext = "<S>" + sWiFiName + "</S>" + "<P>" + sPassword + "</P>" + "<T>" + nPasswordEncryption + "</T>";
                        // Example: network Home with password abc12345 and an encryption option
                        // gives <S>Home</S><P>abc12345</P><T>4</T>, while an open network gives
                        // <S>Home</S><P></P><T>0</T>. If the password check fails, no image is
                        // made and the step stays unchanged.
                        System.Drawing.Bitmap objQrCodeBitmap = QRCodeHelper.CreateQRimg(sQRContext);
                        WiFiQrCodePic.Source = DialogHelper.GetBitmapImage(objQrCodeBitmap);
                        bSwitchNextStep = true;
                    }
                }
                // Both branches meet here, so the step moves forward only if it was already past
                // the default or the input passed every check.
                if (bSwitchNextStep)
                {
                    AddDeviceModule.SwitchWiFiSetStep(true);
                }
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        /// <summary>
        /// 上一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSwitchPreStep(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                //获取当前的设置步骤
                nCurrentSetupStep = AddDeviceModuleSingleton.Instance._objAddDeviceModule._WiFiSetStep;
                // Steps back through the shared module without checking input, and leaves the QR
                // image as it is.
                AddDeviceModule.SwitchWiFiSetStep(false);
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        /// <summary>
        /// 确认设置完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleConfirmSetup(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Only closes the window; the shared step is reset separately by HandleCloseView
                // and by the next load.
                Close();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        /// <summary>
        /// 关闭view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCloseView(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Makes the same ResetWiFiSetStep call as HandleLoaded, so the shared module does
                // not keep this dialog's progress.
                AddDeviceModule.ResetWiFiSetStep();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        /// <summary>
        /// WiFi加密方式改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleEncryptionChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Hides the password box when None is chosen and shows it for any other option. A
                // password typed earlier stays in the box, but Next ignores it while None is
                // selected.
                if (NoneEncryptSelected.IsSelected)
                {
                    DialogHelper.RefreshUIVisibility(WiFiPassword, false, true);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(WiFiPassword, true, true);
                }
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        #endregion

        #region 快捷键
        private void SubmitCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // The submit shortcut runs the same path as Next, including validation and QR
                // generation.
                HandleSwitchNextStep(sender, e);
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        #endregion
    }
}

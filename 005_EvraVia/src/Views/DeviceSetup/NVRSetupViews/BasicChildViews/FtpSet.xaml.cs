/*
 * Edits a device's FTP upload settings (server address, user name, password, port and PASV or PORT
 * mode) in a WPF panel. InitView must run first: it stores the device and shared setup parameters
 * that every later device call and the key handler use. The test button validates the form into
 * _objFtpConfigs and passes the FTP menu to BasicSettingsView.DoTaskManagePatcher.
 * HandleDeviceFtpSetting then either writes those settings and optionally tests them, or reads
 * them from the device and fills the controls. _objFtpConfigs is the single buffer shared by
 * validation, write, test and readback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;

using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.BasicChildViews
{
    /// <summary>
    /// FtpSet.xaml 的交互逻辑
    /// </summary>
    public partial class FtpSet : UserControl
    {
        /// <summary>
        /// Mode codes stored in _objFtpConfigs.mode: 0 selects passive (PASV) and 1 selects active
        /// (PORT).
        /// </summary>
        const int _ftpModePasv = 0;
        const int _ftpModePort = 1;

        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// FTP settings read from and sent to the device
        /// </summary>
        private DeviceDefines.NVRFtpInfos _objFtpConfigs;

        public FtpSet()
        {
            // Created before InitializeComponent so the buffer exists even if loading the XAML
            // throws.
            _objFtpConfigs = new DeviceDefines.NVRFtpInfos();

            try
            {
                InitializeComponent();
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return;
            }
        }

        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return;
            }
        }

        /// <summary>
        /// Reads each control in turn and copies it into _objFtpConfigs, returning false at the
        /// first value that fails its check. Fields already copied stay changed in the buffer.
        /// </summary>
        public bool GetNCheckFtpConfigsUI()
        {
            string ftpAddr = "";
            bool blEmpty = true;


            try
            {
                ftpAddr = this.FTPAddressText.Text.ToString();
                if ((ftpAddr != null) && (ftpAddr.Length > 0))
                {
                    // A non-empty address must pass the URL check; an empty address skips the
                    // check and is stored as an empty string.
                    if (false == NetworkSetValidationRule.CheckNetURLRegex(ftpAddr, LanguageDefines._objFtpNetSrv.ToString(), true))
                    {
                        return false;
                    }
                }
                else
                {
                    blEmpty = false;
                    ftpAddr = "";
                }
                // Text fields are stored as Base64 of their UTF-8 bytes, as the readback decodes
                // them.
                byte[] bytes = Encoding.UTF8.GetBytes(ftpAddr);
                _objFtpConfigs.ftpAddr = bytes.ToBase64String();

                ftpAddr = this.FTPUserNameText.Text.ToString();
                if ((ftpAddr != null) && (ftpAddr.Length > 0))
                {
                    // A non-empty user name is checked with 63 as the limit; an empty one is
                    // stored as empty.
                    if (false == UsernameValidationRule.CheckFtpUserNameRegex(ftpAddr, 63, true))
                    {
                        return false;
                    }
                }
                else
                {
                    blEmpty = false;
                    ftpAddr = "";
                }
                bytes = Encoding.UTF8.GetBytes(ftpAddr);
                _objFtpConfigs.userName = bytes.ToBase64String();

                ftpAddr = this.FTPPasswordText.Password.ToString();
                if ((ftpAddr != null) && (ftpAddr.Length > 0))
                {
                    // A non-empty password is checked against the range 1 to 63; an empty one is
                    // stored as empty.
                    if (false == PasswordValidationRule.CheckNetFtpPwdRegex(ftpAddr, 1, 63, true))
                    {
                        return false;
                    }
                }
                else
                {
                    blEmpty = false;
                    ftpAddr = "";
                }
                bytes = Encoding.UTF8.GetBytes(ftpAddr);
                _objFtpConfigs.password = bytes.ToBase64String();

                ftpAddr = this.FTPPortText.Text.ToString();
                // The port is required in every case: whatever blEmpty holds, a value that fails
                // the port check returns false.
                bool bCheckNetPort = NumberValidationRule.CheckNetPortRegex(ftpAddr, LanguageDefines._objFtpPort.ToString(), true);
                if (blEmpty && (!bCheckNetPort))
                {
                    return false;
                }
                else
                {
                    if (bCheckNetPort)
                    {
                        _objFtpConfigs.ftpPort = Convert.ToInt32(ftpAddr);
                    }
                    else
                    {
                        return false;
                    }
                }

                // The mode is taken from the PASV radio button, so a checked PASV button stores
                // "0" and an unchecked one stores "1", before both go through the number check.
                ftpAddr = this.IsEnablePASVFtp.IsChecked.GetValueOrDefault() ? _ftpModePasv.ToString() : _ftpModePort.ToString();
                bool bCheckNumber = NumberValidationRule.CheckNumberRegex(ftpAddr, 2, LanguageDefines._objFtpMode.ToString(), true);
                if (blEmpty && (!bCheckNumber))
                {
                    return false;
                }
                else
                {
                    if (bCheckNumber)
                    {
                        _objFtpConfigs.mode = Convert.ToInt32(ftpAddr);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception es)
            {
                // An exception is only handed to ExceptionParser, and execution then reaches the
                // final return true.
                ExceptionHelper.ExceptionParser(false, ref es, true);
            }

            return true;
        }

        /// <summary>
        /// Loads the device's FTP settings into _objFtpConfigs and shows them. The result code and
        /// message come back through the ref parameters.
        /// </summary>
        private int HandleGetDeviceFtpSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetNetworkBusiness.HandleGetFtp(ref nResult, ref sNotification, ref _objDevParams, ref _objFtpConfigs);
                // When the read fails, the controls keep their current values and the failure code
                // is returned.
                if (nResult != (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Dispatcher.Invoke runs the control updates on the UI thread and waits for them
                // to finish.
                this.Dispatcher.Invoke(() =>
                {
                    string ftpValue;
                    //ftp host or address
                    byte[] bytes = _objFtpConfigs.ftpAddr.FromBase64String();
                    ftpValue = Encoding.UTF8.GetString(bytes);
                    this.FTPAddressText.Text = ftpValue;
                    //ftp username
                    bytes = _objFtpConfigs.userName.FromBase64String();
                    ftpValue = Encoding.UTF8.GetString(bytes);
                    this.FTPUserNameText.Text = ftpValue;
                    //ftp password
                    bytes = _objFtpConfigs.password.FromBase64String();
                    ftpValue = Encoding.UTF8.GetString(bytes);
                    this.FTPPasswordText.Password = ftpValue;
                    //ftp port
                    ftpValue = _objFtpConfigs.ftpPort.ToString();
                    this.FTPPortText.Text = ftpValue;
                    //mode
                    if (_ftpModePasv == _objFtpConfigs.mode)
                    {
                        this.IsEnablePASVFtp.IsChecked = true;
                    }
                    else
                    {
                        this.IsDisablePORTFtp.IsChecked = true;
                    }
                });
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return nResult;
            }

            return nResult;
        }

        /// <summary>
        /// Click handler for the FTP test button. The operation type is set to TestFtp before
        /// validation, so it stays TestFtp even when validation fails and nothing is sent.
        /// </summary>
        void HandleTestFtp(object sender, RoutedEventArgs e)
        {
            try
            {
                _objDevSetupParams._nOperateType = SetupOperateType.TestFtp;

                if (!GetNCheckFtpConfigsUI())
                {
                    return;
                }

                BasicSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRFtp, true);
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return;
            }
        }

        /// <summary>
        /// Writes _objFtpConfigs to the device. In TestFtp mode it then checks that the server can
        /// be reached using the same settings.
        /// </summary>
        private int HandleSetDeviceFtpSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                //设置FTP参数
                DevSetNetworkBusiness.HandleSetFtp(ref nResult, ref sNotification, ref _objDevParams, ref _objFtpConfigs);

                //设置FTP参数后，如果操作类型为测试FTP，则测试FTP连通性
                if (_objDevSetupParams._nOperateType == SetupOperateType.TestFtp)
                {
                    // The test outcome is kept in its own variable so that a failed test can be
                    // told apart from the write result in nResult.
                    int tempResulut = (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                    DevSetNetworkBusiness.HandleTestFtp(ref nResult, ref tempResulut, ref sNotification, ref _objDevParams, ref _objFtpConfigs);
                    if (tempResulut != (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        sNotification = LanguageDefines._objFail.ToString();
                        nResult = tempResulut;
                        SetupWindowHelper.TranslateFtpTestError(ref nResult, ref sNotification);
                        // Clearing _bIsSaveConfigs marks the settings as not saved after a failed
                        // connection test.
                        _objDevSetupParams._bIsSaveConfigs = false;
                    }
                }
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return nResult;
            }

            return nResult;
        }

        /// <summary>
        /// Entry point for the save or refresh pass. With _bIsSaveConfigs set it writes the
        /// settings; otherwise it only reads them.
        /// </summary>
        public void HandleDeviceFtpSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetDeviceFtpSetting(ref nResult, ref sNotification);

                    //如果操作类型不为测试FTP，则进行读取FTP配置参数
                    if (_objDevSetupParams._nOperateType != SetupOperateType.TestFtp)
                    {
                        // The readback uses its own result and message, so the caller still sees
                        // the write or test outcome.
                        int getNResult = (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                        string getSNotification = String.Empty;
                        // Waits one second after the write before reading the settings back into
                        // the controls.
                        System.Threading.Thread.Sleep(1000);
                        HandleGetDeviceFtpSetting(ref getNResult, ref getSNotification);
                    }
                }
                else
                {
                    HandleGetDeviceFtpSetting(ref nResult, ref sNotification);
                }
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return;
            }
        }

        /// <summary>
        /// Key handler for the numeric text boxes. It does nothing until InitView has run and the
        /// shared parameters report the control as loaded.
        /// </summary>
        void HandleInputNumber(object sender, KeyEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null)
                {
                    return;
                }
                if (!_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }
                // Continues only when DialogHelper reports the key as a number, which is returned
                // in nNumber.
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nNumber))
                {
                    return;
                }
                if (false == (sender is TextBox))
                {
                    return;
                }
                int nLimit = 65533;    //代表当前项目支持的最大值 65533 / 65535
                TextBox sendTextBox = sender as TextBox;

                if (sendTextBox.Name.Equals(this.FTPPortText.Name))
                {
                    // The port box may go up to 65535; every other box uses the 65533 default.
                    nLimit = 65535;
                }
                //限制取值范围、附加按键数值、返回字符串长度
                DialogHelper.HandleAppendNumber(ref sendTextBox, ref e, ref nNumber, ref nLimit);
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return;
            }
        }
    }
}

/*
 * Edits, tests and applies one device's FTP settings, held in a single NetworkFtpConfigs object.
 * GetUICfgs reads the address, user, password, port and mode controls on the UI thread, validates
 * them and copies them into that object. It also records whether the request came from Save or
 * Test in _bIsSaveNotTestClick. HandleSetting sends the object to the device; a failed test has
 * its result translated and clears the shared save flag, while a save re-reads the device settings
 * after a one-second pause. The test button validates and then hands off to
 * NetworkSettingsView.DoTaskManagePatcher. HandleInputNumber limits numeric key input.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.Others;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// FtpSet.xaml 的交互逻辑
    /// </summary>
    public partial class FtpSet : UserControl
    {
        #region 成员变量区

        /// <summary>
        /// Makes InitView one-shot. Nothing resets it.
        /// </summary>
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup state. HandleSetting reads and may clear its _bIsSaveConfigs flag.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// FTP配置
        /// </summary>
        private NetworkFtpConfigs _objNetworkFtpConfigs = null;

        #endregion

        #region 构造函数区

        public FtpSet()
        {
            // A single config object, reused by every validate, set and get call for this control.
            _objNetworkFtpConfigs = new NetworkFtpConfigs();

            try
            {
                InitializeComponent();
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region 方法区

        #region 公共方法

        /// <summary>
        /// Unlike the DDNS view, this only stores references. The controls are filled later by
        /// HandleGetFtpInfos.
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
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// The path depends on the flag that the last GetUICfgs call stored. True means a Save
        /// click; false means a Test run.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetFtpInfos(ref nResult, ref sNotification);

                    // Test run with a nonzero result: the code is translated in place. The shared
                    // _bIsSaveConfigs is cleared, and later readers of the same parameters object
                    // will see that.
                    if (!_objNetworkFtpConfigs._bIsSaveNotTestClick
                        && 0 != nResult)
                    {
                        SetupWindowHelper.TranslateFtpTestError(ref nResult, ref sNotification);
                        _objDevSetupParams._bIsSaveConfigs = false;
                    }

                    // Only a Save run re-reads the device, into locals, so the save result stays
                    // in nResult. A Test run never refreshes the controls here.
                    if (_objNetworkFtpConfigs._bIsSaveNotTestClick)
                    {
                        var nGetResult = 0;
                        var sGetNotification = string.Empty;
                        Thread.Sleep(1000);
                        HandleGetFtpInfos(ref nGetResult, ref sGetNotification);
                    }
                }
                else
                {
                    HandleGetFtpInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// The Save-or-Test flag is stored before validation, so it is kept even when validation
        /// fails. Empty address, user and password fields are allowed and stored as "". Only
        /// non-empty values are checked. The port is always checked. Fields are copied in order, so
        /// a failure partway leaves earlier fields updated.
        /// </summary>
        public bool GetUICfgs(bool bIsClickSave)
        {
            var bIsOK = false;
            string sTemp;

            try
            {
                _objNetworkFtpConfigs._bIsSaveNotTestClick = bIsClickSave;

                sTemp = "";

                Dispatcher.Invoke(delegate
                {
                    do
                    {
                        sTemp = FTPAddressText.Text;
                        if (null != sTemp && sTemp.Length > 0)
                        {
                            if (!NetworkSetValidationRule.CheckNetURLRegex(sTemp, LanguageDefines._objFtpNetSrv.ToString(), true))
                            {
                                break;
                            }
                        }
                        else
                        {
                            sTemp = "";
                        }
                        _objNetworkFtpConfigs._sFTPAddress = sTemp;

                        sTemp = FTPUserNameText.Text;
                        if (null != sTemp && sTemp.Length > 0)
                        {
                            if (!UsernameValidationRule.CheckFtpUserNameRegex(sTemp, FTPUserNameText.MaxLength, true))
                            {
                                break;
                            }
                        }
                        else
                        {
                            sTemp = "";
                        }
                        _objNetworkFtpConfigs._sFTPUser = sTemp;

                        sTemp = FTPPasswordText.Password;
                        if (null != sTemp && sTemp.Length > 0)
                        {
                            if (!PasswordValidationRule.CheckNetFtpPwdRegex(sTemp, 1, FTPPasswordText.MaxLength, true))
                            {
                                break;
                            }
                        }
                        else
                        {
                            sTemp = "";
                        }
                        _objNetworkFtpConfigs._sFTPPassword = sTemp;

                        sTemp = FTPPortText.Text;
                        // The port is converted only after the validator accepts it. If a
                        // validated string still fails Convert.ToInt32, Dispatcher.Invoke rethrows
                        // the exception, it is caught below, and the method returns false.
                        var bIsOK1 = NumberValidationRule.CheckNetPortRegex(sTemp, LanguageDefines._objFtpPort.ToString(), true);
                        if (!bIsOK1)
                        {
                            break;
                        }
                        if (bIsOK1)
                        {
                            _objNetworkFtpConfigs._nFTPPort = Convert.ToInt32(sTemp);
                        }
                        else
                        {
                            break;
                        }

                        // A checked IsEnablePASVFtp gives mode "0"; anything else gives "1". This
                        // matches the read side, where mode 0 checks IsEnablePASVFtp.
                        sTemp = IsEnablePASVFtp.IsChecked.GetValueOrDefault() ? "0" : "1";
                        bIsOK1 = NumberValidationRule.CheckNumberRegex(sTemp, 2, LanguageDefines._objFtpMode.ToString(), true);
                        if (!bIsOK1)
                        {
                            break;
                        }
                        if (bIsOK1)
                        {
                            _objNetworkFtpConfigs._nFTPMode = Convert.ToInt32(sTemp);
                        } 
                        else
                        {
                            break;
                        }
                        bIsOK = true;
                    } while (false);
                });
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }

            return bIsOK;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 获取ftp配置信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetFtpInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // This get call also takes the shared setup parameters by ref. The controls are
                // filled only when nResult is 0.
                DevSetNetworkBusiness.HandleGetFtpInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objDevSetupParams, ref _objNetworkFtpConfigs);
                
                do
                {
                    if (0 != nResult)
                    {
                        break;
                    }

                    Dispatcher.Invoke(delegate
                    {
                        FTPPortText.Text = _objNetworkFtpConfigs._nFTPPort.ToString();
                        // Mode 0 checks the PASV box. Any other value, not just 1, checks
                        // IsDisablePORTFtp.
                        IsEnablePASVFtp.IsChecked = 0 == _objNetworkFtpConfigs._nFTPMode;
                        IsDisablePORTFtp.IsChecked = 0 != _objNetworkFtpConfigs._nFTPMode;
                        FTPAddressText.Text = _objNetworkFtpConfigs._sFTPAddress;
                        FTPUserNameText.Text = _objNetworkFtpConfigs._sFTPUser;
                        FTPPasswordText.Password = _objNetworkFtpConfigs._sFTPPassword; 
                    });
                } while (false);
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }

            return nResult;
        }

        /// <summary>
        /// 设置ftp配置信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetFtpInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends whatever GetUICfgs last stored. The outcome reaches the caller only
                // through nResult and sNotification.
                DevSetNetworkBusiness.HandleSetFtpInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objNetworkFtpConfigs);
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }

            return nResult;
        }

        /// <summary>
        /// 测试ftp服务器连通性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleTestFtp(object sender, RoutedEventArgs e)
        {
            try
            {
                do
                {
                    if (null == _objNetworkFtpConfigs)
                    {
                        break;
                    }

                    // Passing false marks this as a test run, so the next HandleSetting takes the
                    // test-error branch. Stored fields that fail validation stop the hand-off.
                    if (!GetUICfgs(false))
                    {
                        break;
                    }

                    // Hands the work to NetworkSettingsView with the DevFtp menu id. This control
                    // does not call HandleSetting itself.
                    NetworkSettingsView.DoTaskManagePatcher(DeviceSetupMenu.DevFtp, true);
                } while (false);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        private void HandleInputNumber(object sender, KeyEventArgs e)
        {
            try
            {
                int nKey;
                // Returns early when DialogHelper does not accept the key.
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out nKey))
                {
                    return;
                }

                do
                {
                    if (null == (sender as TextBox))
                    {
                        break;
                    }

                    // Any TextBox using this handler gets a cap of 65533, except FTPPortText,
                    // which gets 65535.
                    var nMaxRange = 65533;
                    var oTextBox = sender as TextBox;
                    if (oTextBox.Name.Equals(FTPPortText.Name))
                    {
                        nMaxRange = 65535;
                    }

                    DialogHelper.HandleAppendNumber(ref oTextBox, ref e, ref nKey, ref nMaxRange, -1);
                } while (false);
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }
        #endregion

        #endregion
    }
}

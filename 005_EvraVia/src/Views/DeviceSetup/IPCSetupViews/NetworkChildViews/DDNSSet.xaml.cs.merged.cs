/*
 * Shows, edits and applies one device's DDNS settings, held in a single NetworkDDNSConfig object.
 * InitView runs once; it stores the device and shared setup parameters and fills the server
 * drop-down. HandleSetting either pushes the object to the device through DevSetNetworkBusiness
 * and re-reads it after a one-second pause, or only reads it. A successful read copies the object
 * into the controls on the UI thread. The enable, disable and server-selection handlers write back
 * into the same object, but only after the shared parameters report the control as loaded. Before
 * a save, GetUICfgs copies the host name, user name and password into the object and validates
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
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
    /// DDNSSet.xaml 的交互逻辑
    /// </summary>
    public partial class DDNSSet : UserControl
    {
        #region 成员变量区

        /// <summary>
        /// Makes InitView one-shot. Nothing resets it, so a second InitView call cannot swap in
        /// other parameters.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Set in InitView and passed by ref to the business get and set calls, so those calls are
        /// able to reassign it.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup state. Its _bIsSaveConfigs flag picks the path in HandleSetting, and its
        /// _bIsUserControlLoaded flag gates the event handlers.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// DDNS配置
        /// </summary>
        private NetworkDDNSConfig _objNetworkDDNSConfig = null;
        /// <summary>
        /// DDNS服务器列表
        /// </summary>
        private Dictionary<int, string> _dicDDNSServerList = null;

        #endregion

        #region 构造函数区

        public DDNSSet()
        {
            // Created before InitializeComponent, so this object already exists before any control
            // code runs. Each handler still checks it for null before use.
            _objNetworkDDNSConfig = new NetworkDDNSConfig();
            _dicDDNSServerList = new Dictionary<int, string>();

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
        /// Sets the flag before it assigns anything. If InitViewUI throws, the exception is caught
        /// and the view still counts as initialised, so it is never retried.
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

                InitViewUI();
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// 初始化界面样式
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                if (null == _dicDDNSServerList)
                {
                    return;
                }

                // Keys 0 to 4 are added in order. The rest of the class treats SelectedIndex as
                // the server id. For example, picking "no-ip" gives SelectedIndex 3, which is
                // stored as _nDDNSServerIndex 3.
                _dicDDNSServerList.Clear();
                // Entry 0 means no server. CheckDDNSParams skips field validation for it, and
                // HandleSelectDDNSSrv gives the field rows their non-server visibility.
                _dicDDNSServerList.Add(0, LanguageDefines._objNone.ToString());
                _dicDDNSServerList.Add(1, "Oray");
                _dicDDNSServerList.Add(2, "3322");
                _dicDDNSServerList.Add(3, "no-ip");
                _dicDDNSServerList.Add(4, "DynDns");
                // The control shows each Value as text and exposes the matching Key as
                // SelectedValue.
                ThirdDDNSServerList.ItemsSource = _dicDDNSServerList;
                ThirdDDNSServerList.SelectedValuePath = "Key";
                ThirdDDNSServerList.DisplayMemberPath = "Value";
                ThirdDDNSServerList.SelectedIndex = 0;
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// When saving, only the set call writes into the caller's nResult and sNotification. The
        /// follow-up read uses locals, so a failed refresh cannot hide a successful save. Its only
        /// visible effect is refreshing the controls.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // InitView must have run first. Before that, _objDevSetupParams is null, and the
                // resulting exception is caught below.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetDDNSInfos(ref nResult, ref sNotification);
                    var nGetResult = 0;
                    var sGetNotification = string.Empty;
                    // Blocks whichever thread called HandleSetting for one second between the set
                    // and the read-back.
                    Thread.Sleep(1000);
                    HandleGetDDNSInfos(ref nGetResult, ref sGetNotification);
                }
                else
                {
                    HandleGetDDNSInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// Returns true without checking any field when _bIsEnable is false. That flag changes only
        /// through the enable and disable handlers after load, or through a device read. The
        /// controls are read inside Dispatcher.Invoke, and bIsOK is set through the closure. An
        /// exception leaves the result false.
        /// </summary>
        public bool GetUICfgs()
        {
            var bIsOK = false;

            try
            {
                Dispatcher.Invoke(delegate
                {
                    do
                    {
                        if (!_objNetworkDDNSConfig._bIsEnable)
                        {
                            bIsOK = true;
                            break;
                        }

                        bIsOK = CheckDDNSParams();
                    } while (false);
                });
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }

            return bIsOK;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// Passes at once when DisableDDNS is checked or server 0 is selected. Otherwise each field
        /// is copied into the config before it is checked, and checking stops at the first failure.
        /// A bad user name therefore leaves the new host name already stored in the config.
        /// </summary>
        private bool CheckDDNSParams()
        {
            var bIsOK = false;

            try
            {
                do
                {
                    if (null == _objNetworkDDNSConfig)
                    {
                        break;
                    }

                    if (DisableDDNS.IsChecked.GetValueOrDefault())
                    {
                        bIsOK = true;
                        break;
                    }

                    if (0 == ThirdDDNSServerList.SelectedIndex)
                    {
                        bIsOK = true;
                        break;
                    }

                    // Host name is checked first, then user name, then password. Each check gets
                    // the control's MaxLength as its limit.
                    _objNetworkDDNSConfig._sHostName = DDNSDomainText.Text;
                    if (!TextCommonValidationRule.CheckLengthOnlyRegex(true, _objNetworkDDNSConfig._sHostName, LanguageDefines._objDomain.ToString(), DDNSDomainText.MaxLength))
                    {
                        break;
                    }

                    _objNetworkDDNSConfig._sUserName = DDNSUserNameText.Text;
                    if (!UsernameValidationRule.CheckDDNSUserNameRegex(_objNetworkDDNSConfig._sUserName, DDNSUserNameText.MaxLength, true))
                    {
                        break;
                    }

                    _objNetworkDDNSConfig._sPassword = DDNSPassword.Password;
                    if (!PasswordValidationRule.CheckNetMailPwdRegex(_objNetworkDDNSConfig._sPassword, 0, DDNSPassword.MaxLength, true))
                    {
                        break;
                    }

                    bIsOK = true;
                } while (false);
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }

            return bIsOK;
        }

        /// <summary>
        /// 获取云服务器DDNS配置信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetDDNSInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The business call sets nResult and sNotification and may replace
                // _objNetworkDDNSConfig through ref. Controls are updated only when nResult is 0.
                DevSetNetworkBusiness.HandleGetDDNSInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objNetworkDDNSConfig);

                do
                {
                    if (0 != nResult)
                    {
                        break;
                    }
                    Dispatcher.Invoke(delegate
                    {
                        // Both check boxes are set from the one flag, so exactly one of them ends
                        // up checked.
                        EnableDDNS.IsChecked = _objNetworkDDNSConfig._bIsEnable;
                        DisableDDNS.IsChecked = !_objNetworkDDNSConfig._bIsEnable;
                        // Sets the selection before calling HandleSelectDDNSSrv. The field-row
                        // visibility then follows the device's server id, even though the
                        // selection handler may skip before load.
                        ThirdDDNSServerList.SelectedIndex = _objNetworkDDNSConfig._nDDNSServerIndex;
                        HandleSelectDDNSSrv();
                        DDNSDomainText.Text = _objNetworkDDNSConfig._sHostName;
                        DDNSUserNameText.Text = _objNetworkDDNSConfig._sUserName;
                        DDNSPassword.Password = _objNetworkDDNSConfig._sPassword;
                    }
                    );
                } while (false);
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }

            // Returns the same value that was already written to the caller's nResult.
            return nResult;
        }

        /// <summary>
        /// 设置云服务器DDNS配置信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetDDNSInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends the config as it stands after GetUICfgs and the handlers. Nothing here
                // touches the UI. The outcome reaches the caller only through nResult and
                // sNotification.
                DevSetNetworkBusiness.HandleSetDDNSInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objNetworkDDNSConfig);
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }

            return nResult;
        }

        /// <summary>
        /// 启用Ddns服务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleEnableDDNS(object sender, RoutedEventArgs e)
        {
            // Ignores check changes until the shared parameters mark the control as loaded. This
            // changes only _bIsEnable; field visibility is left as it is.
            try
            {
                do
                {
                    if (null == _objDevSetupParams)
                    {
                        break;
                    }

                    if (!_objDevSetupParams._bIsUserControlLoaded)
                    {
                        break;
                    }

                    if (null == _objNetworkDDNSConfig)
                    {
                        break;
                    }

                    _objNetworkDDNSConfig._bIsEnable = true;
                } while (false);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// 禁用Ddns服务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDisableDDNS(object sender, RoutedEventArgs e)
        {
            // Same gating as the enable handler. Clearing _bIsEnable also makes GetUICfgs skip all
            // field checks.
            try
            {
                do
                {
                    if (null == _objDevSetupParams)
                    {
                        break;
                    }

                    if (!_objDevSetupParams._bIsUserControlLoaded)
                    {
                        break;
                    }

                    if (null == _objNetworkDDNSConfig)
                    {
                        break;
                    }

                    _objNetworkDDNSConfig._bIsEnable = false;
                } while (false);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// Ids of 0 or below, meaning "none" or -1 for no selection, call RefreshUIVisibility with
        /// its default for the domain, user name and password rows. Any id from 1 up passes true,
        /// so the three rows always switch together.
        /// </summary>
        private void HandleSelectDDNSSrv()
        {
            try
            {
                var nDDNSSrvId = _objNetworkDDNSConfig._nDDNSServerIndex;
                if (0 >= nDDNSSrvId)
                {
                    DialogHelper.RefreshUIVisibility(DDNSDomainGrid);
                    DialogHelper.RefreshUIVisibility(DDNSUserNameGrid);
                    DialogHelper.RefreshUIVisibility(DDNSPwdGrid);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(DDNSDomainGrid, true);
                    DialogHelper.RefreshUIVisibility(DDNSUserNameGrid, true);
                    DialogHelper.RefreshUIVisibility(DDNSPwdGrid, true);
                }
            }
            catch(Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }
        /// <summary>
        /// 选择DDNS服务器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSelectDDNSSrv(object sender, SelectionChangedEventArgs e)
        {
            // Before load, a selection change updates neither the config nor the field visibility.
            try
            {
                do
                {
                    if (null == _objDevSetupParams)
                    {
                        break;
                    }

                    if (!_objDevSetupParams._bIsUserControlLoaded)
                    {
                        break;
                    }

                    if (null == _objNetworkDDNSConfig)
                    {
                        break;
                    }

                    // Stores the index as the server id. If the selection is cleared, this stores
                    // -1, which HandleSelectDDNSSrv treats like "none".
                    _objNetworkDDNSConfig._nDDNSServerIndex = ThirdDDNSServerList.SelectedIndex;

                    HandleSelectDDNSSrv();
                } while (false);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }
        #endregion

        #endregion
    }
}

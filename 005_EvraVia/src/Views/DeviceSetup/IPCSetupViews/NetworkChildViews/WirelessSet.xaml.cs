/*
 * A WPF user control that lets a device setup page read, edit, scan and test a device's wireless
 * network settings. The owner calls InitView once with the device and shared setup parameters,
 * then routes menu actions through HandleSetting. HandleSetting either loads or saves the Wi-Fi
 * parameters, fills the scanned network list, or runs a connection test through
 * DevSetNetworkBusiness. The config object carries the SSID, password and encryption code between
 * the UI handlers and those business calls. The switch-analysis object remembers the last saved
 * SSID so a later successful test can flag a different network. The refresh and test buttons hand
 * their work to NetworkSettingsView.DoTaskManagePatcher with the matching menu value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Defines;
using CynoNia.SDK;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Model.Others;
using EvraVia.ViewsModule;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// WirelessSet.xaml 的交互逻辑
    /// </summary>
    public partial class WirelessSet : UserControl
    {
        /// <summary>
        /// The Handle methods return this when the device parameters are missing, and nResult is
        /// left as the caller passed it. HandleSetting discards these return values, so callers
        /// only see nResult unchanged.
        /// </summary>
        private const int PARAM_ERR_RESULT = 267386882;

        /// <summary>
        /// Lets only the first InitView call store parameters and bind the list; later calls are
        /// ignored even if they pass different objects.
        /// </summary>
        private bool _bIsInitedView = false;
        private SetupViewDevParams _objDevParams = null;
        /// <summary>
        /// Holds the SDK type, the save-or-load flag and the loaded flag. Several methods read it
        /// without a null check, so InitView must run before HandleSetting; otherwise the exception
        /// is caught there and nothing is done.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;
        /// <summary>
        /// 无线网络配置
        /// </summary>
        private DeviceDefines.NetworkWiFiConfigs _objNetworkWiFiConfigs = null;
        /// <summary>
        /// 无线切换分析信息
        /// </summary>
        private DeviceDefines.WiFiSwitchAnalysisInfo _objWiFiSwitchAnalysisInfo = null;
        /// <summary>
        /// 无线网络列表
        /// </summary>
        private ObservableCollection<DeviceDefines.WirelessInfos> _dicWirelessList = null;
        /// <summary>
        /// Creates the config, analysis and list objects before the XAML loads, so later handlers
        /// never see them null. An exception from InitializeComponent goes to
        /// ExceptionHelper.ExceptionParser and is not rethrown.
        /// </summary>
        public WirelessSet()
        {
            _objNetworkWiFiConfigs = new DeviceDefines.NetworkWiFiConfigs();
            _objWiFiSwitchAnalysisInfo = new DeviceDefines.WiFiSwitchAnalysisInfo();
            _dicWirelessList = new ObservableCollection<DeviceDefines.WirelessInfos>();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        /// <summary>
        /// Keeps the passed objects in fields rather than copying their values, then binds the list
        /// and adjusts the encryption choices once.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                    return;
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitViewUI()
        {
            try
            {
                WiFiList.ItemsSource = _dicWirelessList;
                // On IVYDev devices the None and WEP items are hidden, and this happens only once,
                // during initialisation.
                if (_objDevSetupParams._nDevSDKType == DevSDKType.IVYDev)
                {
                    DialogHelper.RefreshUIVisibility(NoneEncryptItem, false);
                    DialogHelper.RefreshUIVisibility(WEPEncryptItem, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void HandleSetting(DeviceSetupMenu nSetupMenuName, ref int nResult, ref string sNotification)
        {
            try
            {
                // DevWiFi saves or reloads depending on _bIsSaveConfigs. Menu values not listed
                // here leave nResult and sNotification as passed.
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.DevWiFi:
                        {
                            if (_objDevSetupParams._bIsSaveConfigs)
                                HandleSetWirelessInfos(ref nResult, ref sNotification);
                            else
                                HandleGetWiFiParamInfos(ref nResult, ref sNotification);
                        }
                        break;
                    case DeviceSetupMenu.DevWiFiExtend:
                        HandleGetWirelessInfos(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevWiFiTestExtend:
                        HandleSetWirelessTestInfos(ref nResult, ref sNotification);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, so it can be called from a worker
        /// thread and returns only after the check finishes. An empty SSID returns false before
        /// anything is stored. The password is written into the config before it is validated, so a
        /// rejected password still replaces the stored one while the method returns false. The
        /// encryption code is not read here; the combo and list handlers keep it current.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                Dispatcher.Invoke(() =>
                {
                    string sIsEmpty = SSIDText.Text;
                    if (StringHelper.IsEmpty(ref sIsEmpty))
                        return;
                    _objNetworkWiFiConfigs._sWiFiSSID = SSIDText.Text;
                    _objNetworkWiFiConfigs._sWiFiWPAExPassword = NormamlEncryptPwdText.Password;
                    // The upper limit comes from the password box's MaxLength, while
                    // HandleTestWiFi uses a fixed 63.
                    if (!PasswordValidationRule.CheckWiFiPasswordRegex(_objNetworkWiFiConfigs._sWiFiWPAExPassword, 0, NormamlEncryptPwdText.MaxLength, true))
                        return;
                    bIsOK = true;
                });

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bIsOK;
        }

        private int HandleGetWirelessInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return PARAM_ERR_RESULT;

                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return PARAM_ERR_RESULT;

                int nTotalWiFiNumber = 0;
                List<DeviceDefines.WirelessInfos> listWiFiInfos = null;
                // The count is filled separately from the list, and the count text shows it as
                // reported instead of deriving it from the list.
                DevSetNetworkBusiness.HandleGetWirelessInfos(ref nResult, ref sNotification, ref _objDevParams, out nTotalWiFiNumber, out listWiFiInfos);

                // Invoke waits for the UI thread, because the ObservableCollection bound to
                // WiFiList must be changed on the thread that owns the control.
                Dispatcher.Invoke(() =>
                {
                    WirelessTotalCountText.Text = nTotalWiFiNumber.ToString();
                    _dicWirelessList.Clear();
                    foreach (var item in listWiFiInfos)
                    {
                        _dicWirelessList.Add(item);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        private int HandleGetWiFiParamInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return PARAM_ERR_RESULT;

                // Overwrites _objNetworkWiFiConfigs with what the device reports, including the
                // encryption code and _nMode.
                DevSetNetworkBusiness.HandleGetWirelessParams(ref nResult, ref sNotification, ref _objDevParams, ref _objNetworkWiFiConfigs);

                // Seeds the last saved SSID only once. For example, if the device reports
                // "HomeNet" and nothing was recorded, "HomeNet" is stored; later reloads keep
                // whatever HandleSetWirelessInfos last recorded.
                string sIsEmpty = _objWiFiSwitchAnalysisInfo._sLastSaveWiFiSSID;
                if (StringHelper.IsEmpty(ref sIsEmpty))
                    _objWiFiSwitchAnalysisInfo._sLastSaveWiFiSSID = _objNetworkWiFiConfigs._sWiFiSSID;

                // BeginInvoke at Background priority queues the update without waiting, so
                // HandleSetting can return before the fields show the loaded values. The test grid
                // is visible only when _nMode is 0.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SwitchIVYWiFiEncryptTypeUI(_objNetworkWiFiConfigs._nWiFiEncryptType);
                    SSIDText.Text = _objNetworkWiFiConfigs._sWiFiSSID;
                    NormamlEncryptPwdText.Password = _objNetworkWiFiConfigs._sWiFiWPAExPassword;

                    DialogHelper.RefreshUIVisibility(TestWiFiGrid, _objNetworkWiFiConfigs._nMode == 0);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        private void SwitchIVYWiFiEncryptTypeUI(int nWiFiEncryptType)
        {
            try
            {
                // Norvenix devices use the combo index as the encryption code directly. Reordering
                // the combo items changes which type is shown.
                if (_objDevSetupParams._nDevSDKType == DevSDKType.SDK_DEV_NORVENIX)
                {
                    EncryptionComboBox.SelectedIndex = nWiFiEncryptType;
                    return;
                }
                // For other SDKs, device code 2 selects WPA and 3 selects WPA2. Every other code,
                // including 0 and 1, shows WPAEx.
                switch (nWiFiEncryptType)
                {
                    case 2:
                        WPAEncryptItem.IsSelected = true;
                        break;
                    case 3:
                        WPA2EncryptItem.IsSelected = true;
                        break;
                    case 0:
                    case 4:
                    default:
                        WPAExEncryptItem.IsSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private int HandleSetWirelessInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return PARAM_ERR_RESULT;

                // After a successful save (nResult 0), the saved SSID becomes the reference for
                // later tests, and any pending new-network test flag is cleared.
                DevSetNetworkBusiness.HandleSetWirelessParams(ref nResult, ref sNotification, ref _objDevParams, ref _objNetworkWiFiConfigs);
                if (nResult == 0)
                {
                    if (_objWiFiSwitchAnalysisInfo != null)
                    {
                        _objWiFiSwitchAnalysisInfo._sLastSaveWiFiSSID = _objNetworkWiFiConfigs._sWiFiSSID;
                        _objWiFiSwitchAnalysisInfo._bNewWiFiTestResult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        private int HandleSetWirelessTestInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                    return PARAM_ERR_RESULT;

                // Cleared before the test runs, so a failed test leaves the flag false.
                _objWiFiSwitchAnalysisInfo._bNewWiFiTestResult = false;
                DevSetNetworkBusiness.HandleTestWireless(ref nResult, ref sNotification, ref _objDevParams, ref _objNetworkWiFiConfigs);
                if (nResult != 0)
                    return nResult;
                if (_objWiFiSwitchAnalysisInfo != null && _objWiFiSwitchAnalysisInfo._sLastSaveWiFiSSID != null)
                {
                    // The flag is set when no SSID has been saved yet or the tested SSID differs
                    // from the saved one, using a case-sensitive comparison. For example, with "A"
                    // saved, testing "B" stores "B" and sets the flag, while testing "A" leaves it
                    // false.
                    if (_objWiFiSwitchAnalysisInfo._sLastSaveWiFiSSID.Length == 0 ||
                        (_objWiFiSwitchAnalysisInfo._sLastSaveWiFiSSID.Length > 0 && !_objWiFiSwitchAnalysisInfo._sLastSaveWiFiSSID.Equals(_objNetworkWiFiConfigs._sWiFiSSID)))
                    {
                        _objWiFiSwitchAnalysisInfo._sNewTestWiFiSSID = _objNetworkWiFiConfigs._sWiFiSSID;
                        _objWiFiSwitchAnalysisInfo._bNewWiFiTestResult = true;
                    }
                }
                // The success notice is raised only after nResult was 0, since failures return
                // earlier.
                this.Dispatcher.Invoke(() =>
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objWiFiTestSucc.ToString());
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Ignored until _bIsUserControlLoaded is set, so list changes during setup do not
        /// overwrite the config.
        /// </summary>
        private void HandleWiFiListSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                    return;
                if (WiFiList == null || WiFiList.SelectedItem == null || WiFiList.SelectedIndex < 0)
                    return;

                DeviceDefines.WirelessInfos obj = (DeviceDefines.WirelessInfos)WiFiList.SelectedItem;
                if (obj == null)
                    return;

                // Writes the selected SSID into both the config and the text box in one step.
                _objNetworkWiFiConfigs._sWiFiSSID = SSIDText.Text = obj.SSID;
                // An open network gets code 0; otherwise the scanned EncryptionType is used. For
                // example, an encrypted entry with type 3 selects WPA2 and enables the password
                // box, while an open entry disables it.
                _objNetworkWiFiConfigs._nWiFiEncryptType = obj.IsEncryption == false ? 0 : obj.EncryptionType;
                SwitchIVYWiFiEncryptTypeUI(_objNetworkWiFiConfigs._nWiFiEncryptType);

                // The password is cleared because the old value belonged to a different network.
                NormamlEncryptPwdText.Password = string.Empty;
                NormamlEncryptPwdText.IsEnabled = (_objNetworkWiFiConfigs._nWiFiEncryptType != 0 && _objNetworkWiFiConfigs._nWiFiEncryptType != 1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Converts the combo selection back into the device code. For SDK_DEV_NORVENIX the index
        /// is stored as is. Otherwise index 0 gives 2, index 1 gives 3, and index 2, any other
        /// index or no selection (-1) gives 4.
        /// </summary>
        private void GetIVYWiFiEncryptTypeUI()
        {
            try
            {
                int nEncryptType = EncryptionComboBox.SelectedIndex;
                // For Norvenix the combo index is the device code itself, so the item order in the
                // XAML must match the device's encryption codes.
                if (_objDevSetupParams._nDevSDKType == DevSDKType.SDK_DEV_NORVENIX)
                {
                    _objNetworkWiFiConfigs._nWiFiEncryptType = nEncryptType;
                    return;
                }
                switch (nEncryptType)
                {
                    case 0:
                        _objNetworkWiFiConfigs._nWiFiEncryptType = 2;
                        break;
                    case 1:
                        _objNetworkWiFiConfigs._nWiFiEncryptType = 3;
                        break;
                    case 2:
                    default:
                        _objNetworkWiFiConfigs._nWiFiEncryptType = 4;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleWiFiEncryptSelChange(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                    return;
                GetIVYWiFiEncryptTypeUI();

                // Codes 0 and 1 disable the password box. With the mapping above, only
                // SDK_DEV_NORVENIX indices can produce them.
                if (_objNetworkWiFiConfigs._nWiFiEncryptType == 0 || _objNetworkWiFiConfigs._nWiFiEncryptType == 1)
                {
                    if (NormamlEncryptPwdText != null)
                        NormamlEncryptPwdText.IsEnabled = false;
                }
                else
                {
                    if (NormamlEncryptPwdText != null)
                        NormamlEncryptPwdText.IsEnabled = true;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        /// <summary>
        /// Clears the list at once so stale entries disappear before the scan request is queued
        /// with the DevWiFiExtend menu.
        /// </summary>
        private void HandleRefreshWiFi(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_dicWirelessList == null)
                    return;
                if (_dicWirelessList.Count > 0)
                    _dicWirelessList.Clear();
                NetworkSettingsView.DoTaskManagePatcher(DeviceSetupMenu.DevWiFiExtend, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Copies the SSID from the text box and checks that it is present and that the password
        /// passes a 0 to 63 character check. Only then is the password stored and the
        /// DevWiFiTestExtend menu requested. The encryption code used is whatever the combo or list
        /// handler last set.
        /// </summary>
        private void HandleTestWiFi(object sender, RoutedEventArgs e)
        {
            try
            {
                if (NormamlEncryptPwdText == null || _objNetworkWiFiConfigs == null)
                    return;
                _objNetworkWiFiConfigs._sWiFiSSID = SSIDText.Text;
                if (_objNetworkWiFiConfigs._sWiFiSSID == null)
                    return;
                string sIsEmpty = SSIDText.Text;
                if (StringHelper.IsEmpty(ref sIsEmpty))
                    return;

                // If the password fails this check, the earlier-copied SSID stays in the config
                // but no test is requested.
                if (!PasswordValidationRule.CheckWiFiPasswordRegex(NormamlEncryptPwdText.Password, 0, 63, true))
                    return;

                _objNetworkWiFiConfigs._sWiFiWPAExPassword = NormamlEncryptPwdText.Password;
                NetworkSettingsView.DoTaskManagePatcher(DeviceSetupMenu.DevWiFiTestExtend, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Edits a device's network settings: DHCP or a static IP address, subnet mask, gateway and two DNS
 * servers. InitView must run first to store the device and shared setup parameters.
 * GetNCheckNetworkParamsUI validates the form into _objNetParams. HandleDeviceIPSetting then
 * either sends that buffer and reads the values back, or only reads them and fills the controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Model.Others;
using System.Threading;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.BasicChildViews
{
    /// <summary>
    /// IPSet.xaml 的交互逻辑
    /// </summary>
    public partial class IPSet : UserControl
    {
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Network settings read from and sent to the device
        /// </summary>
        private DeviceDefines.DevIPSetParams _objNetParams;

        public IPSet()
        {
            // Created before InitializeComponent so the buffer exists even if loading the XAML
            // throws.
            _objNetParams = new DeviceDefines.DevIPSetParams();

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

        //获取并校验UI界面中的IP参数
        public bool GetNCheckNetworkParamsUI()
        {
            // Stays false until every required check passes, so an exception also makes the method
            // return false.
            bool blResult = false;

            try
            {
                if (_objNetParams == null)
                {
                    return blResult;
                }
                // The first DHCP radio button maps to dhcp = 1; any other selection stores 0.
                _objNetParams.dhcp = this.IsDHCP1.IsChecked.GetValueOrDefault() ? 1 : 0;

                // With DHCP on, none of the address boxes are read or checked, and the address
                // fields in _objNetParams keep their previous values.
                if (_objNetParams.dhcp != 1)
                {
                    // The address, mask and gateway are checked even when empty, so each must pass
                    // the IP address check.
                    _objNetParams.ip = this.IPAddressText.Text.ToString();
                    if (false == NetworkSetValidationRule.CheckIPAddressRegex(_objNetParams.ip, LanguageDefines._objIP.ToString(), true))
                    {
                        return false;
                    }
                    _objNetParams.mask = this.IPMaskText.Text.ToString();
                    if (false == NetworkSetValidationRule.CheckIPAddressRegex(_objNetParams.mask, LanguageDefines._objMask.ToString(), true))
                    {
                        return false;
                    }
                    _objNetParams.gate = this.GatewayText.Text.ToString();
                    if (false == NetworkSetValidationRule.CheckIPAddressRegex(_objNetParams.gate, LanguageDefines._objDDNS.ToString(), true))
                    {
                        return false;
                    }
                    _objNetParams.dns1 = this.PrimaryDDNSText.Text.ToString();
                    // DNS entries are optional: an empty box is stored as an empty string without
                    // a check.
                    if ((_objNetParams.dns1 != null) && (_objNetParams.dns1.Length > 0))
                    {
                        if (false == NetworkSetValidationRule.CheckIPAddressRegex(_objNetParams.dns1, LanguageDefines._objDDNS.ToString(), true))
                        {
                            return false;
                        }
                    }
                    _objNetParams.dns2 = this.SecondlyDDNSText.Text.ToString();
                    if ((_objNetParams.dns2 != null) && (_objNetParams.dns2.Length > 0))
                    {
                        if (false == NetworkSetValidationRule.CheckIPAddressRegex(_objNetParams.dns2, LanguageDefines._objDDNS.ToString(), true))
                        {
                            return false;
                        }
                    }
                }
                blResult = true;
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return blResult;
            }

            return blResult;
        }

        /// <summary>
        /// Reads the network settings into _objNetParams, then shows them on the UI thread through
        /// Dispatcher.Invoke.
        /// </summary>
        private int HandleGetIPParams(ref int nResult, ref string sNotification)
        {
            try
            {
                //获取IP参数
                DevSetNetworkBusiness.HandleGetDevNetParams(true, ref nResult, ref sNotification, ref _objDevParams, ref _objNetParams);
                // nResult is not checked here, so the controls are filled from whatever
                // _objNetParams holds after the call, even if the read failed.
                this.Dispatcher.Invoke(() =>
                {
                    //UI界面填入IP获取值
                    //DHCP
                    if (1 == _objNetParams.dhcp)
                    {
                        this.IsDHCP1.IsChecked = true;
                    }
                    else
                    {
                        this.IsDHCP2.IsChecked = true;
                    }
                    this.IPAddressText.Text = _objNetParams.ip;
                    this.IPMaskText.Text = _objNetParams.mask;
                    this.GatewayText.Text = _objNetParams.gate;
                    this.PrimaryDDNSText.Text = _objNetParams.dns1;
                    this.SecondlyDDNSText.Text = _objNetParams.dns2;
                });
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return nResult;
            }

            return nResult;
        }

        //设置业务
        private int HandleSetDevNetParams(ref int nResult, ref string sNotification)
        {
            try
            {
                //设置IP参数
                DevSetNetworkBusiness.HandleSetDevNetParams(ref nResult, ref sNotification, ref _objDevParams, ref _objNetParams);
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
        /// settings and always reads them back; otherwise it only reads them.
        /// </summary>
        public void HandleDeviceIPSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetDevNetParams(ref nResult, ref sNotification);

                    // The readback uses its own result and message, so the caller still sees the
                    // write outcome.
                    int getNResult = (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                    string getSNotification = String.Empty;
                    // Waits one second after the write before reading the values back.
                    Thread.Sleep(1000);
                    HandleGetIPParams(ref getNResult, ref getSNotification);
                }
                else
                {
                    HandleGetIPParams(ref nResult, ref sNotification);
                }
            }
            catch (Exception es)
            {
                ExceptionHelper.ExceptionParser(false, ref es, true);
                return;
            }
        }
    }
}

/*
 * Lets the user view and change a device's IP, mask, gateway, DNS and DHCP setting. InitView runs
 * once and must come before HandleSetting, because HandleSetting reads the stored common params to
 * choose between saving and loading. Loading copies the device values into the shared
 * _objDevIPSetParams and then onto the text boxes and radio buttons. Saving sends that same object
 * to the device and then reads it back for display. GetUICfgs fills the object from the UI, and
 * the DHCP radio handler keeps its dhcp flag current.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyvaRia.Defines;
using CynoNia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews {
    public partial class IPSet: UserControl {
        /// <summary>
        /// Set by the first InitView call, so any later call returns at once and keeps the
        /// parameters stored the first time.
        /// </summary>
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 设备IP设置参数
        /// </summary>
        private CynoNia.Defines.DeviceDefines.DevIPSetParams _objDevIPSetParams = null;

        public IPSet() {
            // Created before InitializeComponent, so the parameter object exists even if loading
            // the XAML throws and the exception is only handed to ExceptionHelper.
            _objDevIPSetParams = new CynoNia.Defines.DeviceDefines.DevIPSetParams();
            try {
                this.InitializeComponent();
            }
            catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
        }
        
        #region ---------------Overloading Methods In the Interface In Here----------------------
        /// <summary>
        /// Save the device's information from GUI.
        /// </summary>
        /// <param name="nResult">Result code.</param>
        /// <param name="sNotification">Notification.</param>
        public void HandleSetting(ref int nResult,ref string sNotification){
            try{
                // Relies on InitView having stored _objDevSetupParams first; the flag picks
                // save-then-reload over a plain load.
                if(_objDevSetupParams._bIsSaveConfigs){ //Press Save Configs.
                    HandleSetNetworkInfos(ref nResult,ref sNotification); //Save Operation.
                    // The reload writes into these separate locals, so nResult and sNotification
                    // still report the save and not the read-back.
                    int nGetReTestCode = 0;
                    string sGetReTestNotification = string.Empty;
                    // Blocks the calling thread for one second between the set and the read-back.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetNetworkInfos(ref nGetReTestCode,ref sGetReTestNotification); //Get IP from device again for display on UI for checking atfer saving.
                }else{ //Enter IPSettingView.
                    HandleGetNetworkInfos(ref nResult,ref sNotification); //Only Get Operation.
                }
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
        }
        #endregion

        #region ---------------Overloading Methods In the Interface Here----------------------
        /// <summary>
        /// Init the Content In the View.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams,ref SetupViewCommonParams objSetupViewCommonParams){
            try{
                if(_bIsInitedView){
                    return;
                }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                CynoNia.SDK.DevFlagsFromVMS objDevFlags = null;
                // With no device params the null-conditional skips the call, objDevFlags stays
                // null, and the kit is treated as not low power.
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlags);

                // Only kit type 1001 counts here. When the flags are missing, bIsLowPowerKit stays
                // false.
                var bIsLowPowerKit = (objDevFlags != null && (objDevFlags._nDevKitType == CynoNia.SDK.DevKitType.LowPower));
                // Passes the inverse of the kit check, so the grid state depends on whether the
                // kit is low power.
                DialogHelper.RefreshUIVisibility(IPSetGrid,!bIsLowPowerKit,false,0.4);
                if(bIsLowPowerKit){
                    // Low-power kits get the first radio button checked, which
                    // RefreshIfOrNotUseDHCP maps to dhcp = 1.
                    IsDHCP1.IsChecked = true;
                    IsDHCP2.IsChecked = false;
                }
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
        }
        #endregion "===============Overloading Methods in the Interface===================================="

        #region ======Specific Events==========
        public bool GetUICfgs(){
            bool bIsOK = false;
            try{
                // Runs synchronously on the UI thread so the text boxes can be read when called
                // from another thread; bIsOK is captured by the lambda.
                this.Dispatcher.Invoke(
                ()=>{
                    // Static addressing (dhcp == 0) is the only case that reads the fields. Any
                    // other dhcp value succeeds without touching them.
                    if(_objDevIPSetParams.dhcp == 0){
                        _objDevIPSetParams.ip = IPAddressText.Text;
                        // Fields are copied and checked in order, and the first failure returns
                        // with bIsOK still false. For example, a valid IP with a bad mask leaves
                        // both ip and mask holding the UI text while gate and the DNS fields keep
                        // their earlier values.
                        if(!CynoNia.Model.Others.NetworkSetValidationRule.CheckIPAddressRegex(_objDevIPSetParams.ip,CynoNia.Defines.LanguageDefines._objIP.ToString(),true)){
                            return;
                        }
                        _objDevIPSetParams.mask = IPMaskText.Text;
                        if(!CynoNia.Model.Others.NetworkSetValidationRule.CheckIPAddressRegex(_objDevIPSetParams.mask,CynoNia.Defines.LanguageDefines._objMask.ToString(),true)){
                            return;
                        }
                        _objDevIPSetParams.gate = GatewayText.Text;
                        if(!CynoNia.Model.Others.NetworkSetValidationRule.CheckIPAddressRegex(_objDevIPSetParams.gate,CynoNia.Defines.LanguageDefines._objGateWay.ToString(),true)){
                            return;
                        }
                        _objDevIPSetParams.dns1 = PrimaryDDNSText.Text;
                        if(!CynoNia.Model.Others.NetworkSetValidationRule.CheckIPAddressRegex(_objDevIPSetParams.dns1,CynoNia.Defines.LanguageDefines._objDNS.ToString(),true)){
                            return;
                        }
                        _objDevIPSetParams.dns2 = SecondlyDDNSText.Text;
                        // Both DNS fields are validated under the same DNS label.
                        if(!CynoNia.Model.Others.NetworkSetValidationRule.CheckIPAddressRegex(_objDevIPSetParams.dns2,CynoNia.Defines.LanguageDefines._objDNS.ToString(),true)){
                            return;
                        }
                    }
                    bIsOK = true;
                });
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
            return bIsOK;
        }
        private int HandleSetNetworkInfos(ref int nResult,ref string sNotification){
            try{
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetNetworkBusiness.HandleSetDevNetParams(ref nResult,ref sNotification,ref _objDevParams,ref _objDevIPSetParams);
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
            // Returns the same code the business call wrote through the ref parameter.
            return nResult;
        }
        private int HandleGetNetworkInfos(ref int nResult,ref string sNotification){
            try{
                // Fills _objDevIPSetParams in place. A nonzero result skips the UI refresh, so the
                // controls keep whatever they showed before.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetNetworkBusiness.HandleGetDevNetParams(true,ref nResult,ref sNotification,ref _objDevParams,ref _objDevIPSetParams);
                if(nResult != 0){
                    return nResult;
                }
                this.Dispatcher.Invoke(
                ()=>{
                    // A null field leaves its text box unchanged rather than clearing it.
                    if(_objDevIPSetParams.ip != null){
                        IPAddressText.Text = _objDevIPSetParams.ip;
                    }
                    if(_objDevIPSetParams.mask != null){
                        IPMaskText.Text = _objDevIPSetParams.mask;
                    }
                    if(_objDevIPSetParams.gate != null){ 
                        GatewayText.Text = _objDevIPSetParams.gate;
                    }
                    if(_objDevIPSetParams.dns1 != null){ 
                        PrimaryDDNSText.Text = _objDevIPSetParams.dns1; 
                    }
                    if(_objDevIPSetParams.dns2 != null){ 
                        SecondlyDDNSText.Text = _objDevIPSetParams.dns2; 
                    }
                    // Only 1 and 0 map to a radio button, so any other dhcp value leaves both
                    // unchecked.
                    IsDHCP1.IsChecked = (_objDevIPSetParams.dhcp == 1);
                    IsDHCP2.IsChecked = (_objDevIPSetParams.dhcp == 0);
                });
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
            return nResult;
        }
        private void RefreshIfOrNotUseDHCP(){
            try{
                // An indeterminate (null) IsChecked counts as false, giving dhcp = 0. Only the
                // first radio button is read, whichever control raised the event.
                _objDevIPSetParams.dhcp = IsDHCP1.IsChecked.GetValueOrDefault() ? (1) : (0);
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
        }
        #endregion

        #region ======Global Method Events Here ======
        /// <summary>
        /// Recomputes the dhcp flag from the radio buttons on each call, ignoring sender and event
        /// args.
        /// </summary>
        private void HandleDHCPChoice(object sender, RoutedEventArgs e) {
            try{
                RefreshIfOrNotUseDHCP();
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
        }
        private void HandleInputIPAddress(object sender,KeyEventArgs e){
            try{
                // Passes the key event to DialogHelper, which handles keystrokes in the address
                // boxes.
                DialogHelper.HandleInputIPAdress(sender,e);
            }catch(Exception ex){
                ExceptionHelper.ExceptionParser(false,ref ex,true);
            }
        }
        #endregion
    }
}

/*
 * Reads and sets a device's WDR on/off state, shown as a pair of radio buttons. The radio handlers
 * only change the local _objDevLightState. HandleSetting either writes that state to the device
 * and reads it back, or only reads it, depending on _bIsSaveConfigs. Reading also fetches the IR
 * LED state and day/night mode into the same state object, then updates the radios on the UI
 * thread.
 */
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.Model.Wins;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Defines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// Interaction logic for WDRSet.xaml
    /// </summary>
    public partial class WDRSet : UserControl
    {
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 设备灯光状态
        /// </summary>
        private CynoNia.Defines.DeviceDefines.DevLightState _objDevLightState;

        public WDRSet()
        {
            // Created before InitializeComponent, so the radio handlers and business calls have an
            // object even if loading the XAML throws.
            _objDevLightState = new CynoNia.Defines.DeviceDefines.DevLightState();
            try
            {
                this.InitializeComponent();
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true); // if exception, then call this.
            }
        }

        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Only the first call stores the parameters.
                if (_bIsInitedView) { return; }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true); // if exception, then call this.
            }
        }

        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Saving writes first, waits a second, then reads back. The read-back uses its own
                // result and message, so the caller sees the outcome of the set in nResult and
                // sNotification.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetWDRInfos(ref nResult, ref sNotification);

                    int nNewResult = 0;
                    string sNewNotification = System.String.Empty;
                    // Gives the device one second after the set before its state is read back into
                    // the radios.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetWDRInfos(ref nNewResult, ref sNewNotification);
                }
                else
                {
                    HandleGetWDRInfos(ref nResult, ref sNotification);
                }
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Returns true once the empty delegate has run on the UI thread; the radios already write
        /// into _objDevLightState as they change.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                this.Dispatcher.Invoke(delegate
                { 
                   bIsOK = true;   
                }
                );
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return bIsOK;
        }

        private int HandleSetWDRInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends the state chosen with the radios; _objDevLightState is passed by ref and
                // can be updated by the call.
                DevSetVideoBusiness.HandleSetWdrState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return nResult;
        }

        private int HandleGetWDRInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetVideoBusiness.HandleGetIRLedState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
                DevSetVideoBusiness.HandleGetDayNightMode(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
                // Only the result left after the day/night call is checked. A non-zero value stops
                // here, before the WDR state is read or the radios change.
                if (nResult != 0)
                {
                    return nResult;
                }
                DevSetVideoBusiness.HandleGetWDRState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
                // Dispatcher.Invoke lets this run from a non-UI thread. Setting both radios from
                // bIsWdrOn keeps exactly one of them selected.
                this.Dispatcher.Invoke(delegate
                {
                    WDROn.IsChecked = _objDevLightState.bIsWdrOn; 
                    WDROff.IsChecked = !_objDevLightState.bIsWdrOn; 
                }
                );
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return nResult;
        }

        private void HandleSelectWDROff(object sender, RoutedEventArgs e)
        {
            // Only records the choice locally; it reaches the device when HandleSetting runs with
            // _bIsSaveConfigs set.
            _objDevLightState.bIsWdrOn = false; 
        }

        private void HandleSelectWDROn(object sender, RoutedEventArgs e)
        {
            _objDevLightState.bIsWdrOn = true;
        }
    }
}

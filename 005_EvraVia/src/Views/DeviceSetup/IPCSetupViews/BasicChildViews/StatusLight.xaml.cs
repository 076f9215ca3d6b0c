/*
 * Shows a device's LED status light as a pair of on and off check controls, and reads or writes
 * that state through DevSetVideoBusiness. InitView stores the device parameters and the shared
 * setup parameters on its first call only. HandleSetting then either just reads the state back,
 * or, when the shared parameters ask for a save, writes the value GetUICfgs copied from the UI and
 * reads it back after a pause. _objDevLightState is the one buffer used by every step: GetUICfgs
 * fills it, the set call sends it and the get call refills it before the controls change on the UI
 * thread.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Model.Wins;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.BasicChildViews
{

    public partial class StatusLight : UserControl
    {
        /// <summary>
        /// Only the first InitView call stores its arguments; later calls return at once and keep
        /// the earlier ones.
        /// </summary>
        private bool _bIsInitedView = false;
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Set only by InitView, so InitView must run before HandleSetting, which reads
        /// _bIsSaveConfigs from it.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        ///  //表示命令透传中的IR灯状态命令设置
        /// </summary>
        private DevLightState _objDevLightState;

        public StatusLight()
        {
            // Created before InitializeComponent, so the buffer exists even if loading the XAML
            // throws and is caught below.
            _objDevLightState = new DevLightState();

            try
            {
                InitializeComponent();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }
        }

        /// <summary>
        /// init view data
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                    return;

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }
        }

        /// <summary>
        /// handle setup this view
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    // Read-only pass: the device's current state updates the controls, and the
                    // read result goes to the caller.
                    HandleGetIRLedState(ref nResult, ref sNotification);
                    return;
                }

                // Save pass: this sends whatever GetUICfgs last stored, so GetUICfgs must run
                // first for the user's choice to reach the device.
                HandleSetLEDState(ref nResult, ref sNotification);
                int nGetResult = 0;
                string sGetNotification = string.Empty;
                // Waits one second, then reads back into separate result variables, so a failed
                // read-back does not change the nResult or sNotification reported for the write.
                System.Threading.Thread.Sleep(1000);
                HandleGetIRLedState(ref nGetResult, ref sGetNotification);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }
        }

        /// <summary>
        /// get ui configs to save
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                //保存相关配置
                this.Dispatcher.Invoke(()=>
                {
                    // IsChecked is a nullable bool, so an indeterminate (null) state is stored as
                    // off.
                    _objDevLightState.bIsLedOn = IsEnableLEDStatusLight.IsChecked.GetValueOrDefault();
                    // Stays false if anything inside Invoke throws, because the exception skips
                    // this line and the outer catch handles it.
                    bIsOK = true;
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }

            return bIsOK;
        }

        /// <summary>
        /// handle get ir led state
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetIRLedState(ref int nResult, ref string sNotification)
        {
            try
            {
                // The call refills _objDevLightState through its ref argument; any nonzero nResult
                // counts as failure and leaves the controls unchanged.
                DevSetVideoBusiness.HandleGetIRLedState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);

                if (nResult != 0)
                    return nResult;

                this.Dispatcher.Invoke(()=>
                {
                    // Both controls are set from the one flag, so exactly one of the pair shows as
                    // checked.
                    IsEnableLEDStatusLight.IsChecked = _objDevLightState.bIsLedOn;
                    IsDisableLEDStatusLight.IsChecked = !_objDevLightState.bIsLedOn;
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }

            return nResult;
        }

        /// <summary>
        /// handle set led state
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetLEDState(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetVideoBusiness.HandleSetIRLedState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }

            return nResult;
        }

        /// <summary>
        /// set view UI
        /// </summary>
        private void View_Refresh()
        {
            // Same update as the read path but without Dispatcher.Invoke, so it has to run on the
            // UI thread.
            IsEnableLEDStatusLight.IsChecked = _objDevLightState.bIsLedOn;
            IsDisableLEDStatusLight.IsChecked = !_objDevLightState.bIsLedOn;
        }
    }
}

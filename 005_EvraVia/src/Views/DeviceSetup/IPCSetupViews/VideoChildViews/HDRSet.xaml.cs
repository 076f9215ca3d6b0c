/*
 * Shows a device's HDR on/off state in two check controls and writes a changed choice back to the
 * device. InitView stores the device and shared setup parameters once. HandleSetting then either
 * writes _objDevLightState and reads it back after a one-second pause, or only reads it. The HDROn
 * and HDROff handlers change only the in-memory flag, so nothing reaches the device until a saving
 * HandleSetting call. Reads update the controls through the Dispatcher, so HandleSetting can run
 * off the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using CynoNia.Model.Wins;

using CyvaRia.Defines;

using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    public partial class HDRSet : UserControl
    {
        /// <summary>
        /// _objDevLightState is created in the
        /// constructor, before InitializeComponent.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Device context handed by reference to every DevSetVideoBusiness call; assigned once by
        /// InitView.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup options; HandleSetting reads _bIsSaveConfigs from it, so InitView must run
        /// before HandleSetting.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;
        /// <summary>
        /// 设备灯光状态
        /// </summary>
        private DevLightState _objDevLightState;

        public HDRSet()
        {
            _objDevLightState = new DevLightState();

            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void InitView(in SetupViewDevParams objDevParams,
                            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Only the first call takes effect; later calls keep the parameters already
                // stored.
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // On save, the caller sees the write's result. The read-back runs one second later
                // into throwaway variables, so a read error cannot replace that result while the
                // controls still refresh.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    this.HandleSetHDRInfos(ref nResult, ref sNotification);

                    int nTemp = 0;
                    string sTemp = string.Empty;
                    Thread.Sleep(1000);
                    this.HandleGetHDRInfos(ref nTemp, ref sTemp);
                }
                else
                {
                    this.HandleGetHDRInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public int HandleGetHDRInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetVideoBusiness.HandleGetHDRState(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
                // A failed read leaves the controls as they were.
                if (nResult != 0)
                {
                    return nResult;
                }

                // Invoke runs the update on the UI thread and waits for it; one flag drives both
                // controls, so exactly one of them is checked.
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        this.HDROn.IsChecked = _objDevLightState.bIsHdrOn;
                        this.HDROff.IsChecked = ! _objDevLightState.bIsHdrOn;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        public int HandleSetHDRInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevFlagsFromVMS objRetFlags = null;
                // The SDK type from the device's flags is passed with the current state to the
                // write. If no flags come back, the null access throws and is reported by
                // ExceptionHelper.
                _objDevParams._objDeviceInfo.GetDevFlagsFromVMS(ref objRetFlags);

                DevSetVideoBusiness.HandleSetHDRState(objRetFlags._nDevSDKType, ref nResult, ref sNotification, ref _objDevParams, ref _objDevLightState);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        private void HandleSelectHDROn(object sender, RoutedEventArgs e)
        {
            try
            {
                // Records the choice only; the device is updated on the next saving HandleSetting
                // call.
                if (_objDevLightState == null)
                {
                    return;
                }
                _objDevLightState.bIsHdrOn = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSelectHDROff(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objDevLightState == null)
                {
                    return;
                }
                _objDevLightState.bIsHdrOn = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

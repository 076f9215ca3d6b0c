/*
 * Keeps the alarm push interval as a slider position and converts it to and from the minutes value
 * in a shared AlarmPushConfig object; positions 0 to 4 stand for 1, 3, 5, 10 and 30 minutes. The
 * slider handler keeps _nAlarmPushIntervalUI current while the user drags. HandleSetting checks
 * the save flag in the common parameters that InitView stores, so InitView has to run first. When
 * saving, it converts the index to minutes, sends it and reads the device back after one second;
 * otherwise it only reads.
 */
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// AlarmPush — push notification interval slider (0=1min, 1=3min, 2=5min, 3=10min, 4=30min)
    /// </summary>
    public partial class AlarmPush : UserControl
    {
        /// <summary>
        /// Initialized
        /// </summary>
        private bool _bIsInitedView;

        /// <summary>
        /// Dev params
        /// </summary>
        private CyvaRia.Defines.SetupViewDevParams _objDevParams;

        /// <summary>
        /// Dev setup params
        /// </summary>
        private CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Alarm push config
        /// </summary>
        private DeviceDefines.AlarmPushConfig _objAlarmPushConfig = new DeviceDefines.AlarmPushConfig();

        /// <summary>
        /// UI slider index (0=1min, 1=3min, 2=5min, 3=10min, 4=30min)
        /// </summary>
        private int _nAlarmPushIntervalUI;

        public AlarmPush()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Init view
        /// </summary>
        /// <param name="objDevParams">Dev params</param>
        /// <param name="objSetupViewCommonParams">Setup view common params</param>
        public void InitView(in CyvaRia.Defines.SetupViewDevParams objDevParams, ref CyvaRia.Defines.SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Only the first call stores the parameters; later calls are ignored. No UI setup
                // happens here, so the slider is first positioned when a device read succeeds.
                if (_bIsInitedView)
                {
                    return;
                }

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Get UI cfgs — always returns true (nothing to validate client-side)
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs()
        {
            // Can only become true inside the dispatched block, so it stays false only when
            // dispatching or the block throws.
            bool bIsOK = false;

            try
            {
                // Invoke blocks until the UI thread has run the block, so bIsOK is already set
                // when it is returned.
                this.Dispatcher.Invoke(() =>
                {
                    // Nothing to validate client-side: _nAlarmPushIntervalUI is already
                    // an integer index maintained directly by the Slider ValueChanged handler.
                    bIsOK = true;
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// Handle setting
        /// </summary>
        /// <param name="nResult">Result</param>
        /// <param name="sNotification">Notification</param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The save flag picks the path: true writes and then reads back; false only reads
                // and reports that read's result to the caller.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetAlarmPushInfos(ref nResult, ref sNotification);

                    // The read-back uses separate result variables, so the caller sees the set
                    // call's result and notification.
                    int nTempResult = 0;
                    string sTempNotification = string.Empty;
                    // Blocks the calling thread for one second between the write and the
                    // read-back; on the UI thread this freezes the window for that time.
                    Thread.Sleep(1000);
                    HandleGetAlarmPushInfos(ref nTempResult, ref sTempNotification);
                }
                else
                {
                    HandleGetAlarmPushInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Switch push interval to UI
        /// </summary>
        private void SwitchPushIntervalToUI()
        {
            try
            {
                if (_objAlarmPushConfig == null)
                {
                    return;
                }

                // Maps device minutes to a slider position, e.g. an interval of 10 gives index 3.
                switch (_objAlarmPushConfig.interval)
                {
                    case 1:
                    {
                        _nAlarmPushIntervalUI = 0;
                        break;
                    }

                    case 3:
                    {
                        _nAlarmPushIntervalUI = 1;
                        break;
                    }

                    case 5:
                    {
                        _nAlarmPushIntervalUI = 2;
                        break;
                    }

                    case 10:
                    {
                        _nAlarmPushIntervalUI = 3;
                        break;
                    }

                    case 30:
                    {
                        _nAlarmPushIntervalUI = 4;
                        break;
                    }

                    // Values 2, 4 and any other unlisted minutes leave _nAlarmPushIntervalUI
                    // unchanged, so the slider keeps its previous position (0 before any mapping).
                    case 2:
                    case 4:
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Switch push interval to SDK (UI index → SDK minutes value)
        /// </summary>
        private void SwitchPushIntervalToSDK()
        {
            try
            {
                if (_objAlarmPushConfig == null)
                {
                    return;
                }

                // The reverse of SwitchPushIntervalToUI, e.g. index 2 sends 5 minutes. An index
                // outside 0 to 4 leaves interval at the value last read from the device.
                switch (_nAlarmPushIntervalUI)
                {
                    case 0:
                    {
                        _objAlarmPushConfig.interval = 1;
                        break;
                    }
                    case 1:
                    {
                        _objAlarmPushConfig.interval = 3;
                        break;
                    }
                    case 2:
                    {
                        _objAlarmPushConfig.interval = 5;
                        break;
                    }
                    case 3:
                    {
                        _objAlarmPushConfig.interval = 10;
                        break;
                    }
                    case 4:
                    {
                        _objAlarmPushConfig.interval = 30;
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Handle set alarm push infos
        /// </summary>
        /// <param name="nResult">Result</param>
        /// <param name="sNotification">Notification</param>
        private void HandleSetAlarmPushInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The index is converted into the shared config first, so the business call sends
                // the minutes that match the slider.
                SwitchPushIntervalToSDK();
                DevSetDetectionBusiness.HandleSetAlarmPushInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objAlarmPushConfig);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Handle get alarm push infos
        /// </summary>
        /// <param name="nResult">Result</param>
        /// <param name="sNotification">Notification</param>
        private void HandleGetAlarmPushInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Overwrites _objAlarmPushConfig with the device values; on a non-zero nResult the
                // slider is left as it is.
                DevSetDetectionBusiness.HandleGetAlarmPushInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objAlarmPushConfig);

                if (nResult != 0)
                {
                    return;
                }

                SwitchPushIntervalToUI();

                // Refresh the cfgs from device to GUI
                this.Dispatcher.Invoke(() =>
                {
                    // Runs synchronously on the UI thread; the slider gets the index, not the
                    // minutes.
                    AlarmPushConfigSlider.Value = _nAlarmPushIntervalUI;
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Slider value changed — update _nAlarmPushIntervalUI
        /// </summary>
        private void HandleAlarmPushConfigChg(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // The slider value is truncated to an int, e.g. 2.7 becomes 2;
                // SwitchPushIntervalToSDK later converts this index to minutes.
                _nAlarmPushIntervalUI = (int)AlarmPushConfigSlider.Value;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }
    }
}

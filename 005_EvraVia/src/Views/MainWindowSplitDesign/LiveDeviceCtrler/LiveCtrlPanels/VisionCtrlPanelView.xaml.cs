/*
 * Shows and edits a device's vision settings (WDR, HDR, mirror, flip and night/LED mode) through
 * state held in static fields. The constructor stores the view in a static field, and loading
 * binds the DataContext to the shared LiveCtrlViewModule and creates the parameter objects. The
 * static HandleGetVisionInfos reads device state into those objects through DevSetVideoBusiness,
 * then copies them onto the buttons on the UI thread. Click handlers write button states back into
 * the same objects and hand them to LiveDevSdkModule, where codes 0, 1 and 2 select WDR, HDR and
 * light mode. Because the state is static, every instance shares it, and only the most recently
 * constructed view is refreshed.
 */
using EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static CynoNia.Model.Wins.ExceptionHelper;
using CynoNia.Model.Wins;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels
{
    /// <summary>
    /// 视频调节界面
    /// </summary>
    public partial class VisionCtrlPanelView : UserControl
    {
        /// <summary>
        /// Becomes true after HandleLoaded runs, even if InitView returned early. Until then,
        /// RefreshVisionUI skips the buttons while RefreshVisionStatus still fills the static
        /// objects.
        /// </summary>
        private bool _bIsLoaded = false;
        /// <summary>
        /// Target of the static HandleGetVisionInfos. It is overwritten by each new view, and while
        /// it is null that method does nothing.
        /// </summary>
        private static VisionCtrlPanelView _objVisionCtrlPanelView = null;
        /// <summary>
        /// Shared by all instances and kept across reloads, because InitView only creates these
        /// objects when they are null.
        /// </summary>
        private static SetupViewDevParams _objDevParams = null;
        private static DevLightState _objDevLightState = null;
        private static VideoColorParam _objVideoColorParam = null;
        /// <summary>
        /// Assigned only as the out result of HandleGetIVYLightVisionMode, so it stays null until a
        /// refresh runs on a full-color device.
        /// </summary>
        private static IVYLightVisionModeConfig _objIVYLightVisionModeConfig = null;

        public VisionCtrlPanelView()
        {
            try
            {
                InitializeComponent();
                // Assigned after InitializeComponent, so a view whose initialization throws never
                // becomes the refresh target.
                _objVisionCtrlPanelView = this;
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitView();
                _bIsLoaded = true;
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        private void InitView()
        {
            try
            {
                LiveCtrlViewModule objLiveCtrlViewModule;
                // Without the shared view model, the DataContext and the static objects are left
                // untouched. A later RefreshVisionStatus will then wait on _objDevLightState being
                // null.
                if (false == LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule)) return;

                DataContext = objLiveCtrlViewModule;

                if (null == _objDevParams)
                {
                    _objDevParams = new SetupViewDevParams();
                }

                if (null == _objDevLightState)
                {
                    _objDevLightState = new DevLightState();
                }

                if (null == _objVideoColorParam)
                {
                    _objVideoColorParam = new VideoColorParam();
                }
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// The out flag tells the caller to clear its pending tasks when the device info is not
        /// valid. This call can sleep the calling thread for several seconds, and Dispatcher.Invoke
        /// then blocks until the UI thread has applied the update.
        /// </summary>
        public static void HandleGetVisionInfos(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                // With no view constructed, the method returns and the flag stays false.
                if (null == _objVisionCtrlPanelView) return;

                _objVisionCtrlPanelView.RefreshVisionStatus(out bIsNeedClearCurrentThreadTasks);
                _objVisionCtrlPanelView.RefreshVisionUI();
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// nRefreshState starts at 1 and each getter receives it and the error message by ref, so
        /// later getters see what earlier ones left. HandleGetVisionInfos ignores the returned
        /// value.
        /// </summary>
        private int RefreshVisionStatus(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            int nRefreshState = 1;

            try
            {
                // Waits for InitView to create _objDevLightState, checking once a second. The
                // deadline is compared after each wake-up, so the worst case is about five
                // one-second sleeps plus a final check.
                DateTime dtTestEndTime = DateTime.Now.AddMilliseconds(5000);

                while (null == _objDevLightState)
                {
                    if (dtTestEndTime.CompareTo(DateTime.Now) < 0)
                        break;

                    System.Threading.Thread.Sleep(1000);
                }

                // If the objects still do not exist, it returns 1 without asking the caller to
                // clear tasks.
                if (null == _objDevLightState ||
                    null == _objVideoColorParam) return nRefreshState;

                DevSDKType nDevSDKType;
                VMSDevType nVMSDevType;
                if (false == MainWindowModule.IsDeviceInfoOK(ref _objDevParams, out nDevSDKType, out nVMSDevType))
                {
                    bIsNeedClearCurrentThreadTasks = true;
                    return nRefreshState;
                }

                LiveCtrlViewModule objLiveCtrlViewModule;
                if (false == LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule)) return nRefreshState;

                string strLastGetErrMsg = string.Empty;
                // Only features the view model marks as shown are queried, so a hidden feature
                // keeps whatever value it last had.
                if (true == objLiveCtrlViewModule._IsWdrUI)
                {
                    DevSetVideoBusiness.HandleGetWDRState(ref nRefreshState, ref strLastGetErrMsg, ref _objDevParams, ref _objDevLightState);
                }

                if (true == objLiveCtrlViewModule._IsHdrUI)
                {
                    DevSetVideoBusiness.HandleGetHDRState(ref nRefreshState, ref strLastGetErrMsg, ref _objDevParams, ref _objDevLightState);
                }

                if (true == objLiveCtrlViewModule._IsMirrorUI ||
                    true == objLiveCtrlViewModule._IsFlipUI)
                {
                    DevSetVideoBusiness.HandleGetFlipMirrorInfos(ref nRefreshState, ref strLastGetErrMsg, ref _objDevParams, ref _objVideoColorParam);
                }

                // Full-color devices report the IVY light mode instead of the day/night mode.
                // Copying lightVisionMode into nLedMode means nLedMode then holds the IVY codes 0,
                // 1, 2 or 4, not the normal 0, 1 or 2.
                if (false == MainWindowModule.IsSupportFullColorLEDMode())
                {
                    DevSetVideoBusiness.HandleGetDayNightMode(ref nRefreshState, ref strLastGetErrMsg, ref _objDevParams, ref _objDevLightState);
                }
                else
                {
                    DevSetVideoBusiness.HandleGetIVYLightVisionMode(ref nRefreshState, ref strLastGetErrMsg, ref _objDevParams, out _objIVYLightVisionModeConfig);
                    _objDevLightState.nLedMode = _objIVYLightVisionModeConfig.lightVisionMode;
                }
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }

            return nRefreshState;
        }

        private void RefreshVisionUI()
        {
            try
            {
                if (false == _bIsLoaded ||
                    null == _objDevParams) return;

                // Read on the calling thread before the work is marshalled to the UI thread.
                bool bIsSupportFullColorLEDMode = MainWindowModule.IsSupportFullColorLEDMode();
                this.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            WDRBtn.IsChecked = _objDevLightState.bIsWdrOn;
                            HDRBtn.IsChecked = _objDevLightState.bIsHdrOn;
                            MirrorBtn.IsChecked = _objVideoColorParam.bIsMirror;
                            FlipBtn.IsChecked = _objVideoColorParam.bIsFlip;

                            DeviceAbilities objDeviceAbilities = null;
                            // A directly operated IPC uses its root abilities; otherwise the NVR
                            // channel's abilities apply.
                            if (true == _objDevParams._IsOperatingIPC)
                            {
                                objDeviceAbilities = _objDevParams._objDeviceRootAbilities;
                            }
                            else
                            {
                                objDeviceAbilities = _objDevParams._objNVRChanAbilities;
                            }

                            // The all-close button is hidden for full-color devices, and nothing
                            // in this method shows it again.
                            if (null != objDeviceAbilities &&
                                true == objDeviceAbilities._bFullColorFlag)
                            {
                                DialogHelper.RefreshUIVisibility(AllCloseModeBtn, false);
                            }

                            // The ?. makes a missing abilities object compare as false. Auto-LED
                            // devices get both auto buttons checked and the manual choices hidden,
                            // and the return skips the mode-specific blocks below.
                            if (true == DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false) &&
                                true == objDeviceAbilities?._bAutoLedFlag)
                            {
                                IsAutoNightModeBtn.IsChecked = true;
                                IsAutoIVYNightModeBtn.IsChecked = true;

                                DialogHelper.RefreshUIVisibility(NotAutoLedModeGrid, false);

                                return;
                            }

                            // Normal mapping: nLedMode 0 is auto, 2 is schedule, and 1 is manual,
                            // split by bIsLedOn. For example, nLedMode 1 with bIsLedOn false
                            // checks only the manual-off button.
                            if (false == bIsSupportFullColorLEDMode)
                            {
                                DialogHelper.RefreshUIVisibility(NotAutoLedModeGrid, true);
                                DialogHelper.RefreshUIVisibility(NormalLEDModeGrid, true);

                                IsAutoNightModeBtn.IsChecked = (_objDevLightState.nLedMode == 0);
                                IsLedManualOnNightModeBtn.IsChecked = (_objDevLightState.nLedMode == 1) && _objDevLightState.bIsLedOn;
                                IsLedManualOffNightModeBtn.IsChecked = (_objDevLightState.nLedMode == 1) && (!_objDevLightState.bIsLedOn);
                                IsScheduleNightModeBtn.IsChecked = (_objDevLightState.nLedMode == 2);
                            }

                            // IVY mapping: 1 is auto, 2 is full color, 4 is infrared and 0 is all
                            // closed. If the config is null, all four buttons end up unchecked.
                            if (true == bIsSupportFullColorLEDMode)
                            {
                                DialogHelper.RefreshUIVisibility(NotAutoLedModeGrid, true);
                                DialogHelper.RefreshUIVisibility(NormalLEDModeGrid, false);

                                IsAutoIVYNightModeBtn.IsChecked = (_objIVYLightVisionModeConfig?.lightVisionMode == 1);
                                FullColorNightModeBtn.IsChecked = (_objIVYLightVisionModeConfig?.lightVisionMode == 2);
                                InfraredNightModeBtn.IsChecked = (_objIVYLightVisionModeConfig?.lightVisionMode == 4);
                                AllCloseModeBtn.IsChecked = (_objIVYLightVisionModeConfig?.lightVisionMode == 0);
                            }
                        }));
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        private void HandleSetWDRVision(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null == _objDevLightState) return;

                _objDevLightState.bIsWdrOn = WDRBtn.IsChecked.GetValueOrDefault();

                // Task code 0 marks a WDR change. The whole _objDevLightState object is passed,
                // not only the changed flag.
                LiveDevSdkModule.HandleVisionTask(ref _objDevLightState, 0);
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        private void HandleSetHDRVision(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null == _objDevLightState) return;

                _objDevLightState.bIsHdrOn = HDRBtn.IsChecked.GetValueOrDefault();

                // Task code 1 marks an HDR change, using the same shared state object as WDR.
                LiveDevSdkModule.HandleVisionTask(ref _objDevLightState, 1);
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// The radio buttons are checked in priority order. Anything that is neither auto nor
        /// schedule counts as manual mode 1, with the LED state taken from the manual-on button, so
        /// manual-off gives nLedMode 1 and bIsLedOn false.
        /// </summary>
        private void HandleSetVision(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null == _objDevLightState) return;

                if (false == MainWindowModule.IsSupportFullColorLEDMode())
                {
                    if (IsAutoNightModeBtn.IsChecked.GetValueOrDefault())
                    {
                        _objDevLightState.nLedMode = 0;
                    }
                    else if (IsScheduleNightModeBtn.IsChecked.GetValueOrDefault())
                    {
                        _objDevLightState.nLedMode = 2;
                    }
                    else
                    {
                        _objDevLightState.nLedMode = 1;
                        _objDevLightState.bIsLedOn = IsLedManualOnNightModeBtn.IsChecked.GetValueOrDefault();
                    }

                    LiveDevSdkModule.HandleVisionTask(ref _objDevLightState, 2);
                }
                else
                {
                    // The full-color path needs a config object from an earlier refresh; without
                    // one, nothing is sent.
                    if (null == _objIVYLightVisionModeConfig) return;

                    if (IsAutoIVYNightModeBtn.IsChecked.GetValueOrDefault())
                    {
                        _objIVYLightVisionModeConfig.lightVisionMode = 1;
                    }
                    else if (FullColorNightModeBtn.IsChecked.GetValueOrDefault())
                    {
                        _objIVYLightVisionModeConfig.lightVisionMode = 2;
                    }
                    else if (InfraredNightModeBtn.IsChecked.GetValueOrDefault())
                    {
                        _objIVYLightVisionModeConfig.lightVisionMode = 4;
                    }
                    else
                    {
                        // Any other selection, including none checked, maps to 0 (all closed).
                        _objIVYLightVisionModeConfig.lightVisionMode = 0;
                    }

                    // Copying the mode into nLedMode lets the same task code 2 carry either the
                    // normal or the IVY mode.
                    _objDevLightState.nLedMode = _objIVYLightVisionModeConfig.lightVisionMode;
                    LiveDevSdkModule.HandleVisionTask(ref _objDevLightState, 2);
                }
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }

        private void HandleSetVideoParam(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror and flip are written and sent together, so a click on either button sends
                // the current state of both.
                if (null == _objVideoColorParam) return;

                _objVideoColorParam.bIsMirror = MirrorBtn.IsChecked.GetValueOrDefault();
                _objVideoColorParam.bIsFlip = FlipBtn.IsChecked.GetValueOrDefault();

                LiveDevSdkModule.HandleVideoColorParamTask(ref _objVideoColorParam);
            }
            catch (Exception exc)
            {
                ExceptionParser(false, ref exc);
            }
        }
    }
}

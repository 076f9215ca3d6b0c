/*
 * WPF user control for the NVR motion-detection settings page, keeping one channel's detection
 * settings in memory and moving them between the device and the on-screen controls. InitView
 * stores the shared device and page objects and builds the initial UI. When the channel selection
 * changes, CheckNVRChanInfosBeforeGetConfigsUI resolves the channel, recomputes the channel flags
 * and rebuilds the week schedule selector, then ApplicationSettingsView runs the page task.
 * HandleMotionDetectSetting either saves or loads. Saving sends what GetMotionDetectionUICfgs
 * collected into _objVMSDetectUIParam and _objDevDetectAreaStyle, then reads back. Loading fills
 * the SDK-side structures and translates them into the controls, and the channel flags decide
 * which protocol calls run.
 */
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DIYViews.SetupRelated;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    public partial class MotionDetection : UserControl
    {
#region Define
        /// <summary>
        /// Offset between the trigger-interval control and the SDK value. A control value of 20 is
        /// stored as 15, and a stored 15 is shown as 20.
        /// </summary>
        public const int _TRIGGER_BASE_TIME = 5;

        /// <summary>
        /// Set only by HandleLoaded, and HandleRefreshNVRChanCfgs ignores selection changes until
        /// then.
        /// </summary>
        bool _bIsLoaded;
        /// <summary>
        /// Chosen in InitViewUI and passed back to SetSensitivity on every refresh, so values read
        /// from the device are shown on the same 3- or 5-level scale the control was set to.
        /// </summary>
        bool _bIsShow3LevelSenstivity;
        /// <summary>
        /// Recomputed per channel in RefreshNVRChanSpecialFlags. It picks which get/set protocol
        /// paths run, whether schedules need 4-by-18 translation, and whether the week selector
        /// uses half-hour or hour cells.
        /// </summary>
        bool _bNVRChanIsNorvenixIPCNHasAbilities;
        /// <summary>
        /// When true, the get and set paths also read or write pedestrian information, with
        /// separate result variables.
        /// </summary>
        bool _bPedestrianAlarmFlagInTotal;
        /// <summary>
        /// True only when the device supports separate record and detect dates and the channel is
        /// not the NorvenixIPCNHasAbilities kind. The schedule then travels through
        /// _objNVRScheduleRecordEx and the week grid is hidden.
        /// </summary>
        bool _bIsNewScheduleRecordAbilityAndNVRSelfIPC;

        /// <summary>
        /// Holds the zone-area dialog only while it is open, and is passed by ref to the enlarge
        /// helper for the week view.
        /// </summary>
        UriView _UriView;
        /// <summary>
        /// First supplied by InitView, then replaced with a new instance whenever the operated
        /// channel changes.
        /// </summary>
        private WeekDateSelect _objWeekDateSelect;
        private ImageZoneSelect _objImageZoneSelect;
        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Bound to NVRChannelListUI; the list's SelectedIndex is what GetChannelForDectionUI
        /// passes on as the channel.
        /// </summary>
        ObservableCollection<NVRChannelInfos> _dicNVRChannels;
        DevDetectAreaStyle _objDevDetectAreaStyle = new DevDetectAreaStyle();
        DetectionSensitivity _objDetectionSensitivity = new DetectionSensitivity();

        /// <summary>
        /// UI-side detection values, filled from the SDK structures on load and from the controls
        /// in GetMotionDetectionUICfgs, then translated back before a save.
        /// </summary>
        DetectionRelatedParam _objVMSDetectUIParam = new DetectionRelatedParam();
        /// <summary>
        /// This and the next two fields are the SDK-side structures for the three detection
        /// layouts. All three are passed to every get, set and translate call, which fill whichever
        /// applies.
        /// </summary>
        private JalvirexFreeBlockMDetectInfos _objJalvirexFreeBlockMDInfos = new JalvirexFreeBlockMDetectInfos();
        private JalvirexRowColumnMDetectInfos _objJalvirexRowColumnMDInfos = new JalvirexRowColumnMDetectInfos();
        private IVYNVRMDetectInfos _objIvyRowColumnMDInfos = new IVYNVRMDetectInfos();
        /// <summary>
        /// Only used when _bIsNewScheduleRecordAbilityAndNVRSelfIPC is true, with its channel set
        /// to the operated channel before each call.
        /// </summary>
        private NVRScheduleRecordEx _objNVRScheduleRecordEx = new NVRScheduleRecordEx();

        int _nSelectedChannel;
        /// <summary>
        /// Starts at -1, so the first channel check builds a fresh WeekDateSelect unless the
        /// operated channel is also -1.
        /// </summary>
        int _nLastOperateNVRChan = -1;
        /// <summary>
        /// Placeholder block layout until RefreshNVRChanSpecialFlags asks DeviceHelper for the real
        /// one.
        /// </summary>
        RowColumnBlockDataType _nRowColumnBlockDataType = RowColumnBlockDataType.BlockOf8By18;
#endregion

#region Init

        /// <summary>
        /// 初始化.
        /// </summary>
        public MotionDetection()
        {
            // Like every method here, failures go to ExceptionParser and are not rethrown, so
            // callers see no exception and fields keep whatever was set before the failure.
            try
            {
                InitializeComponent();
                // _objImageZoneSelect has no field initializer, so this is where the zone selector
                // is created, marking selections in red.
                _objImageZoneSelect ??= new ImageZoneSelect(DateOneGridSelectedType.SelectedAsRed, ImageZonePurposeType.Default);
                _objDetectionSensitivity ??= new DetectionSensitivity();
                _objVMSDetectUIParam ??= new DetectionRelatedParam();
                _objJalvirexFreeBlockMDInfos ??= new JalvirexFreeBlockMDetectInfos();
                _objJalvirexRowColumnMDInfos ??= new JalvirexRowColumnMDetectInfos();
                _objIvyRowColumnMDInfos ??= new IVYNVRMDetectInfos();
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 初始化.
        /// </summary>
        /// <param name="objWeekDateSelect"></param>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        /// <param name="dicNVRChannels"></param>
        public void InitView(ref WeekDateSelect objWeekDateSelect, in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams,
                             ref ObservableCollection<NVRChannelInfos> dicNVRChannels)
        {
            try
            {
                // These objects are kept by reference, not copied into new state, so later changes
                // made to them elsewhere are seen here.
                _objWeekDateSelect = objWeekDateSelect;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _dicNVRChannels = dicNVRChannels;

                // Runs after the assignments because it reads the device parameters and channel
                // collection just stored.
                InitViewUI();
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 刷新NVR通道特殊标识.
        /// </summary>
        private void RefreshNVRChanSpecialFlags()
        {
            try
            {
                // Block layout, channel kind and pedestrian flag are all derived from the current
                // device parameters, so this must run again whenever the selected channel changes.
                _nRowColumnBlockDataType = DeviceHelper.GetRowColumnBlockDataType(ref _objDevParams, ref _objDevSetupParams);
                _bNVRChanIsNorvenixIPCNHasAbilities = _objDevParams.IsNVRChanNorvenixIPCNHasAbilities();
                _bPedestrianAlarmFlagInTotal = _objDevParams.IsNVRChanHasPedestrianAlarmFlagInTotal();
                // For example, a device that supports separate dates (flag false) with a
                // non-Norvenix channel yields true; either condition failing yields false.
                _bIsNewScheduleRecordAbilityAndNVRSelfIPC = !_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate && !_bNVRChanIsNorvenixIPCNHasAbilities;
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 重置检测能力开关UI.
        /// </summary>
        private void ResetDetectAbilitySwitchUI()
        {
            try
            {
                // Hides every ability grid; RefreshMotionDetectUI re-shows the relevant ones on
                // the LSVMS path only.
                DialogHelper.RefreshUIVisibility(HumanDetectRelatedGrid, false);
                DialogHelper.RefreshUIVisibility(CarDetectRelatedGrid, false);
                DialogHelper.RefreshUIVisibility(PetDetectRelatedGrid, false);
                DialogHelper.RefreshUIVisibility(MotionLinkageGrid, false);
                DialogHelper.RefreshUIVisibility(BodyRectangleGrid, false);
                // The week grid is shown only when the schedule is not handled through the
                // extended schedule record.
                DialogHelper.RefreshUIVisibility(MotionDetectionWeekGrid, !_bIsNewScheduleRecordAbilityAndNVRSelfIPC);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 重置其他开关UI只于初始化.
        /// </summary>
        private void ResetOtherSwitchUIAtInitOnly()
        {
            try
            {
                // Shows the conflict notice only for devices that cannot keep record and detect
                // dates separate; called only from InitViewUI.
                DialogHelper.RefreshUIVisibility(IVYConflitNotice, _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 初始化UI.
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // Flags must be computed first because ResetDetectAbilitySwitchUI reads
                // _bIsNewScheduleRecordAbilityAndNVRSelfIPC.
                RefreshNVRChanSpecialFlags();
                // Dispatcher.Invoke runs the UI work synchronously on the control's UI thread, so
                // this method can be called from another thread.
                MDSensitivityView.Dispatcher.Invoke(() =>
                {
                    ResetDetectAbilitySwitchUI();
                    ResetOtherSwitchUIAtInitOnly();
                    _ = MDSensitivityView.Children.Add(_objDetectionSensitivity);
                    // For the IVY2 NVR, the trigger interval, record time, FTP and camera-buzzer
                    // controls are hidden and sensitivity uses the 3-level scale; every other
                    // device type gets 5 levels.
                    if (SDKDefinedDevType.ALVOVIA_DEV_NVR == _objDevSetupParams._nSDKDefinedDevType)//IVY2 NVR
                    {
                        DialogHelper.RefreshUIVisibility(MDTriggerIntervalGrid, false);
                        DialogHelper.RefreshUIVisibility(NorvenixNVRRecordTimeGrid, false);

                        DialogHelper.RefreshUIVisibility(ActionFtpBtn, false);
                        DialogHelper.RefreshUIVisibility(ActionIPCBuzzerBtn, false);

                        DevFlagsFromVMS objDevFlagsFromVMS = null;
                        _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                        _ = objDevFlagsFromVMS._nDevBrandType;
                        _ = objDevFlagsFromVMS._nDevKitType;

                        _objDetectionSensitivity.Set3LevelMode();
                        _bIsShow3LevelSenstivity = true;
                    }
                    else
                    {
                        _objDetectionSensitivity.Set5LevelMode();
                        _bIsShow3LevelSenstivity = false;
                    }

                    // Shows each channel's ShowChannel text and selects the first entry; only the
                    // index is read later.
                    NVRChannelListUI.ItemsSource = _dicNVRChannels;
                    NVRChannelListUI.SelectedValuePath = "ChannelIndex";
                    NVRChannelListUI.DisplayMemberPath = "ShowChannel";
                    NVRChannelListUI.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 清理周选择信息.
        /// </summary>
        public void ClearWeekDateContainer()
        {
            try
            {
                MotionDetectionWeekGrid.Dispatcher.Invoke(() =>
                {
                    // Empties the grid so the shared WeekDateSelect can be placed in another
                    // container, since a WPF element can have only one parent.
                    MotionDetectionWeekGrid.Children.Clear();
                });
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 重置周选择信息UI.
        /// </summary>
        /// <param name="nCurrentMenu"></param>
        private void ResetWeekSelectionRelated(DeviceSetupMenu nCurrentMenu)
        {
            try
            {
                // Detaches the selector from the application settings view's container first, so
                // the Add below does not fail on an element that already has a parent.
                ApplicationSettingsView.ClearWeekDateContainer();
                if (_objWeekDateSelect == null)
                {
                    return;
                }

                MotionDetectionWeekGrid.Dispatcher.Invoke(() =>
                {
                    // Resets the selector's mode for the current block layout and clears the
                    // previous channel's selected cells before the new schedule is applied.
                    _objWeekDateSelect.SetRowColumnBlockSelectMode(false, _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, _nRowColumnBlockDataType);
                    _objWeekDateSelect.ClearAllSelected();
                    MotionDetectionWeekGrid.Children.Clear();
                    // The selector is placed in this grid only for the detection page; for any
                    // other page the grid stays empty.
                    if (DeviceSetupMenu.NVRDetection == nCurrentMenu)
                    {
                        _ = MotionDetectionWeekGrid.Children.Add(_objWeekDateSelect);
                    }
                });
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

#endregion

#region Get and set Config

        /// <summary>
        /// Handle for motion set settings.
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleMotionDetectSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // _bIsSaveConfigs chooses the direction: true writes the UI values to the device,
                // false reads the device into the UI.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    _ = HandleSetMotionDetectSetting(ref nResult, ref sNotification);
                    if (_bIsNewScheduleRecordAbilityAndNVRSelfIPC == true)
                    {
                        // The extended schedule record is written separately from the detection
                        // settings, for the operated channel.
                        _objNVRScheduleRecordEx.channel = _objDevParams._nOperateChannel;
                        _ = CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetRecordBusiness.HandleSetScheduleRecordEx(ref nResult, ref sNotification, ref _objDevParams, ref _objNVRScheduleRecordEx);
                    }

                    // After a one-second wait the settings are read back to refresh the UI.
                    // Separate result variables keep the read-back from changing the save result
                    // returned to the caller.
                    int nResult2 = 0; string sNotification2 = string.Empty;
                    System.Threading.Thread.Sleep(1000);
                    _ = HandleGetMotionDetectSetting(ref nResult2, ref sNotification2);
                }
                else
                {
                    if (_bIsNewScheduleRecordAbilityAndNVRSelfIPC == true)
                    {
                        // On load, the extended schedule record is fetched before the detection
                        // settings are read and shown.
                        _objNVRScheduleRecordEx.channel = _objDevParams._nOperateChannel;
                        _ = CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetRecordBusiness.HandleGetNVRScheduleRecordEx(ref nResult, ref sNotification, ref _objDevParams, ref _objNVRScheduleRecordEx);
                    }

                    _ = HandleGetMotionDetectSetting(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle for enlarge week select view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnlargeMotionDetectWeekGrid(object sender, RoutedEventArgs e)
        {
            try
            {
                // The helper receives the grid, the dialog slot and the selector by ref, so it can
                // move the selector into an enlarged view.
                DialogHelperEx.HandleEnlargeWeekSelectView(MotionDetectionWeekGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle for refresh NVRChanCfgs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRefreshNVRChanCfgs(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selection changes before Loaded are ignored. A null _objDevSetupParams makes the
                // second test false, so only _bIsLoaded guards that case.
                if (!_bIsLoaded || _objDevSetupParams?._bIsUserControlLoaded == false)
                {
                    return;
                }

                // If the selected channel cannot be resolved, no fetch task is started.
                if (false == CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu.NVRDetection))
                {
                    return;
                }

                // The configuration fetch for the detection page is handed to
                // ApplicationSettingsView rather than run here.
                ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRDetection, false);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获取通道用于侦测界面.
        /// </summary>
        /// <param name="nShowPage"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private bool GetChannelForDectionUI(DeviceSetupMenu nShowPage, ref string sNotification)
        {
            bool bIsChannelOk = false;
            try
            {
                // The list index is passed on as the channel. GetSelectedNVRChan fills
                // _objDevParams._objNVRChannelInfo through its out parameter, and the details grid
                // is hidden when no valid channel is found.
                _nSelectedChannel = NVRChannelListUI.SelectedIndex;
                bIsChannelOk = ApplicationSettingsView.GetSelectedNVRChan(_nSelectedChannel, nShowPage, ref sNotification, out _objDevParams._objNVRChannelInfo);
                DialogHelper.RefreshUIVisibility(DetectionDetailSettingsGrid, bIsChannelOk);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Stays false if an exception occurred before the lookup finished.
            return bIsChannelOk;
        }

        /// <summary>
        /// 获取监控侦测设置值界面.
        /// </summary>
        public void GetMotionDetectionUICfgs(ref bool bIsEnableDetect)
        {
            try
            {
                // Collects the schedule cells currently marked in the week selector.
                _objVMSDetectUIParam._szDetectScheduleTimeUI = _objWeekDateSelect.GetClickedArea(false);

                // IVY2 NVR keeps the raw 3-level UI value; every other device type has it
                // converted in place to the SDK scale.
                _objVMSDetectUIParam._nSenstivity = _objDetectionSensitivity.GetSensitivity();
                if (_objDevSetupParams._nSDKDefinedDevType is not SDKDefinedDevType.ALVOVIA_DEV_NVR)//非IVY2 NVR
                {
                    SetupWindowHelper.TransUIToSDKSensitivity(ref _objVMSDetectUIParam._nSenstivity);
                }

                // The enabled state is returned through the ref parameter as well as stored for
                // the set path.
                _objVMSDetectUIParam._bIsEnableMotionDetect = IsEnableMotionDetect.IsChecked.GetValueOrDefault();
                bIsEnableDetect = _objVMSDetectUIParam._bIsEnableMotionDetect;
                // The human-detect flag is kept on the area style, which the finally block below
                // and the set path both read.
                _objDevDetectAreaStyle._bIsHumanDetectEnable = IsEnableHumanDetect.IsChecked.GetValueOrDefault();
                _objVMSDetectUIParam._bIsCarDetectEnable = IsEnableCarDetect.IsChecked.GetValueOrDefault();
                _objVMSDetectUIParam._bIsPetDetectEnable = IsEnablePetDetect.IsChecked.GetValueOrDefault();
                _objVMSDetectUIParam._bIsDrawBox = IsEnableBodyRectangle.IsChecked.GetValueOrDefault();
                _objVMSDetectUIParam._bIPCBuzzer = ActionIPCBuzzerBtn.IsChecked.GetValueOrDefault();
                // For example, a trigger control value of 20 becomes an SDK interval of 15.
                _objVMSDetectUIParam._nTriggerInterval = Convert.ToInt32(MotionDetectTrigger.Value) - _TRIGGER_BASE_TIME;
                // Bit 0 takes the Buzzer checkbox. Bit 4 takes the Camera Buzzer checkbox, which
                // also goes to _bIPCBuzzer.
                _objVMSDetectUIParam._nDetectLinkage = CynoNia.Model.WinApi.NumberHelper.SetBitValue(_objVMSDetectUIParam._nDetectLinkage, 0, ActionBuzzerBtn.IsChecked.GetValueOrDefault());
                _objVMSDetectUIParam._nDetectLinkage = CynoNia.Model.WinApi.NumberHelper.SetBitValue(_objVMSDetectUIParam._nDetectLinkage, 1, ActionEmailBtn.IsChecked.GetValueOrDefault());
                _objVMSDetectUIParam._nDetectLinkage = CynoNia.Model.WinApi.NumberHelper.SetBitValue(_objVMSDetectUIParam._nDetectLinkage, 2, ActionFtpBtn.IsChecked.GetValueOrDefault());
                _objVMSDetectUIParam._nDetectLinkage = CynoNia.Model.WinApi.NumberHelper.SetBitValue(_objVMSDetectUIParam._nDetectLinkage, 3, ActionRecordBtn.IsChecked.GetValueOrDefault());
                _objVMSDetectUIParam._nDetectLinkage = CynoNia.Model.WinApi.NumberHelper.SetBitValue(_objVMSDetectUIParam._nDetectLinkage, 4, ActionIPCBuzzerBtn.IsChecked.GetValueOrDefault());
                _objVMSDetectUIParam._nDetectLinkage = CynoNia.Model.WinApi.NumberHelper.SetBitValue(_objVMSDetectUIParam._nDetectLinkage, 8, FloodlightFlagCheckBox.IsChecked.GetValueOrDefault());
                // Bit 9 is set on every save, whatever the controls show. Starting from a linkage
                // of 0 with only Email and Record checked, bits 1, 3 and 9 give 2 + 8 + 512 = 522.
                _objVMSDetectUIParam._nDetectLinkage = CynoNia.Model.WinApi.NumberHelper.SetBitValue(_objVMSDetectUIParam._nDetectLinkage, 9, true);
                // Record time is taken as-is from the control, with no offset.
                _objVMSDetectUIParam._recordTime = Convert.ToInt32(NVRDetectRecordTime.Value);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // The finally block runs even if reading the controls threw, so the zone area
                    // is always captured. It goes to the IVY human area only when the new IVY
                    // human mode and human detection are both on; otherwise it becomes the motion
                    // area.
                    if ((_objDevDetectAreaStyle._bIsNewIVYHumanDetectMode is true) && (_objDevDetectAreaStyle._bIsHumanDetectEnable is true))
                    {
                        _objDevDetectAreaStyle._sIVYNewHumanDetectArea = _objImageZoneSelect.GetZoneArea();
                    }
                    else
                    {
                        _objDevDetectAreaStyle._sMotionDetectArea = _objImageZoneSelect.GetZoneArea();
                    }
                }
                catch (Exception ex)
                {
                    _ = ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// 获取设备侦测设置.
        /// </summary>
        /// <returns></returns>
        private int GetDevMotionDetectConfigsJudgingSeperateRecordNDetectDate(ref int nResult, ref string sNotification,
                                                                              out bool bIsNeedSetSensity, out bool bNeedToTranslateNVRScheduleFromIPC)
        {
            // Channel model substituted on IVMS devices when the channel reports model 0; the set
            // path uses the same value written as 5888.
            const int nJalvirexDetChsNVRChanModel = 0x1700;  //1700对应几个的都有的家族概念.

            // Out values default to false before the try, so an early return or exception leaves
            // both false.
            bIsNeedSetSensity = false; bNeedToTranslateNVRScheduleFromIPC = false;
            // Defaulted so the finally block has a value to pass even if reading the setup
            // parameters fails.
            DevSDKType nDevSDKType = DevSDKType.E_DEVSDK_TYPE_LSVMS;
            try
            {
                int nResult2 = 0;
                string sNotification2 = string.Empty;
                // Without UI parameters or channel info nothing is fetched and nResult comes back
                // unchanged; the finally block still runs.
                if ((_objVMSDetectUIParam == null) || (_objDevParams?._objNVRChannelInfo is null))
                {
                    return nResult;
                }

                // The two paths below are not exclusive. An unsupported-separate-dates device with
                // a Norvenix channel runs both, a non-Norvenix channel runs only the first, and a
                // supported device with a Norvenix channel runs only the second.
                bool bDetectionInfoGetFromAloneProtocol = _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate || !_bNVRChanIsNorvenixIPCNHasAbilities;
                // Schedule translation from the IPC layout is needed only for 4-by-18 blocks on a
                // Norvenix channel.
                bNeedToTranslateNVRScheduleFromIPC = _nRowColumnBlockDataType == RowColumnBlockDataType.BlockOf4By18 && _bNVRChanIsNorvenixIPCNHasAbilities;
                nDevSDKType = _objDevSetupParams._nDevSDKType;
                var x0ToX15ZoneArea = new X0ToX15ZoneArea();
                if (bDetectionInfoGetFromAloneProtocol)
                {
                    // LSVMS passes model 0. IVMS passes the channel model, or the fallback
                    // constant when that model is 0.
                    int nNVRChanModel = 0;
                    if (DevSDKType.E_DEVSDK_TYPE_IVMS == nDevSDKType)
                    {
                        nNVRChanModel = (0 == _objDevParams._objNVRChannelInfo.model) ? nJalvirexDetChsNVRChanModel : _objDevParams._objNVRChannelInfo.model;
                    }

                    _ = DevSetDetectionBusiness.HandleGetMotionDetectInfos(false, nNVRChanModel,
                                                                       ref nResult, ref sNotification,
                                                                       ref _objDevParams, ref _objDevDetectAreaStyle,
                                                                       ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos, out x0ToX15ZoneArea);
                    // On IVMS, a failed first read is retried with the channel's own model. For a
                    // model-0 channel, the first try uses 0x1700 and the retry uses 0.
                    if ((nResult != 0) && (DevSDKType.E_DEVSDK_TYPE_IVMS == nDevSDKType))//不支持时老protocol要用.
                    {
                        _ = DevSetDetectionBusiness.HandleGetMotionDetectInfos(false, _objDevParams._objNVRChannelInfo.model,
                                                                           ref nResult, ref sNotification,
                                                                           ref _objDevParams, ref _objDevDetectAreaStyle,
                                                                           ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos, out x0ToX15ZoneArea);
                    }

                    if (_bPedestrianAlarmFlagInTotal)
                    {
                        // Pedestrian reads use their own result variables, so their failure does
                        // not change nResult.
                        _ = DevSetDetectionBusiness.HandleGetPedestrianInfos(false, _objDevParams._objNVRChannelInfo.model, ref nResult2, ref sNotification2,
                                                                         ref _objDevParams, ref _objVMSDetectUIParam, ref _objDevDetectAreaStyle);
                    }
                }

                if (_bNVRChanIsNorvenixIPCNHasAbilities)
                {
                    // The Norvenix path passes true as the first argument, where the path above
                    // passes false.
                    _ = DevSetDetectionBusiness.HandleGetMotionDetectInfos(_bNVRChanIsNorvenixIPCNHasAbilities, _objDevParams._objNVRChannelInfo.model,
                                                                       ref nResult, ref sNotification,
                                                                       ref _objDevParams, ref _objDevDetectAreaStyle,
                                                                       ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos, out x0ToX15ZoneArea);

                    if (_bPedestrianAlarmFlagInTotal)
                    {
                        _ = DevSetDetectionBusiness.HandleGetPedestrianInfos(_bNVRChanIsNorvenixIPCNHasAbilities, _objDevParams._objNVRChannelInfo.model,
                                                                         ref nResult2, ref sNotification2,
                                                                         ref _objDevParams, ref _objVMSDetectUIParam, ref _objDevDetectAreaStyle);
                    }
                }

                // Sensitivity is shown for IVMS devices or Norvenix channels unless the detection
                // type is custom human detection; an LSVMS non-Norvenix channel always hides it.
                if ((nDevSDKType is DevSDKType.E_DEVSDK_TYPE_IVMS) || _bNVRChanIsNorvenixIPCNHasAbilities)
                {
                    if (DevDetectionType.CustomHumanDetection != _objDevDetectAreaStyle._nDevDetectionType)
                    {
                        bIsNeedSetSensity = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // Runs even after a failed or early-returned read, so the zone and week
                    // selectors always receive the current area style, channel kind and SDK type.
                    _objImageZoneSelect?.SetDetectionAreaStyle(ref _objDevDetectAreaStyle, _objDevParams._nOperateChannel);
                    _objWeekDateSelect?.SetNVRChannelPlatType(_bNVRChanIsNorvenixIPCNHasAbilities, nDevSDKType);
                }
                catch (Exception ex)
                {
                    _ = ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }

            return nResult;
        }

        /// <summary>
        /// VMS的Get配置值.
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetMotionDetectSetting(ref int nResult, ref string sNotification)
        {
            bool bIsNeedSetSensity = false;
            try
            {
                // Fills the SDK structures and returns whether the sensitivity grid should be
                // visible and whether schedules need translating.
                _ = GetDevMotionDetectConfigsJudgingSeperateRecordNDetectDate(ref nResult, ref sNotification, out bIsNeedSetSensity, out bool bNeedToTranslateNVRScheduleFromIPC);

                bool bIsKeepHumanDetectEnable = false;
                bool bIsHumanDetectEnable = false;
                // For a Norvenix channel reached through the NVR, not through the IPC directly,
                // whose abilities report the OML human-body flag, the human-detect value held
                // before translation is saved here.
                if (false == _objDevParams._IsOperatingIPC &&
                    true == _bNVRChanIsNorvenixIPCNHasAbilities &&
                    _objDevParams._objNVRChanAbilities is not null &&
                    _objDevParams._objNVRChanAbilities._bOMLHumanBodyFlag == true &&
                    _objVMSDetectUIParam is not null)
                {
                    bIsKeepHumanDetectEnable = true;
                    bIsHumanDetectEnable = _objDevDetectAreaStyle._bIsHumanDetectEnable;
                }

                // Converts the SDK-side structures into _objVMSDetectUIParam and the area style;
                // the schedule translation flag comes from the read step above.
                VMSDeviceUIHelper.TranslateSDKMDetectionToVMSUI(bNeedToTranslateNVRScheduleFromIPC, _bNVRChanIsNorvenixIPCNHasAbilities,
                                                                ref _objDevParams._objDeviceInfo, ref _objDevDetectAreaStyle,
                                                                ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos,
                                                                ref _objVMSDetectUIParam);

                // Puts back the saved human-detect value, replacing whatever the translation wrote
                // for this case.
                if (bIsKeepHumanDetectEnable)
                {
                    _objDevDetectAreaStyle._bIsHumanDetectEnable = bIsHumanDetectEnable;
                }

                // Control updates run on the UI thread, since this method can be reached from a
                // background fetch.
                Dispatcher.Invoke(() =>
                {
                    RefreshMotionDetectUI(bIsNeedSetSensity);
                });
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 刷新侦测界面.
        /// </summary>
        /// <param name="bIsNeedSetSensity"></param>
        private void RefreshMotionDetectUI(bool bIsNeedSetSensity)
        {
            try
            {
                // Any value other than true leaves the checkbox unchecked.
                IsEnableMotionDetect.IsChecked = false;
                if (true == _objVMSDetectUIParam._bIsEnableMotionDetect)
                {
                    IsEnableMotionDetect.IsChecked = true;
                }

                // Grids are hidden first, and only the LSVMS branch below turns any back on, so
                // other SDK types keep them hidden.
                ResetDetectAbilitySwitchUI();
                if (DevSDKType.E_DEVSDK_TYPE_LSVMS == _objDevSetupParams._nDevSDKType)
                {
                    if (_bNVRChanIsNorvenixIPCNHasAbilities)
                    {
                        DialogHelper.RefreshUIVisibility(MotionLinkageGrid, true);
                        // On this path each grid follows the channel's ability flags, so
                        // _objNVRChanAbilities is read without a null check.
                        DialogHelper.RefreshUIVisibility(HumanDetectRelatedGrid, _objDevParams._objNVRChanAbilities._bHumanBodyAlarmFlagInTotal);
                        DialogHelper.RefreshUIVisibility(CarDetectRelatedGrid, _objDevParams._objNVRChanAbilities._bCarAlarmFlag);
                        DialogHelper.RefreshUIVisibility(WhiteLightGrid, _objDevParams._objNVRChanAbilities._bWhiteLightUIFlag);
                        DialogHelper.RefreshUIVisibility(PetDetectRelatedGrid, _objDevParams._objNVRChanAbilities._bPetAlarmFlag);
                        // The floodlight checkbox is shown only for channel model 10003.
                        DialogHelper.RefreshUIVisibility(FloodlightFlagCheckBox, 10003 == _objDevParams._objNVRChannelInfo.model);
                    }
                    else
                    {
                        // A non-Norvenix LSVMS channel always shows the body rectangle and human
                        // detection options and hides white light.
                        DialogHelper.RefreshUIVisibility(BodyRectangleGrid, true);
                        DialogHelper.RefreshUIVisibility(HumanDetectRelatedGrid, true);
                        DialogHelper.RefreshUIVisibility(WhiteLightGrid, false);
                    }
                }

                DialogHelper.RefreshUIVisibility(MDSensitivityGrid, bIsNeedSetSensity);
                // Uses the same 3- or 5-level choice made in InitViewUI.
                _objDetectionSensitivity.SetSensitivity(_bIsShow3LevelSenstivity, _objVMSDetectUIParam._nSenstivity);
                // Reverses the offset used when saving: a stored interval of 15 shows as 20.
                MotionDetectTrigger.Value = _objVMSDetectUIParam._nTriggerInterval + _TRIGGER_BASE_TIME;
                ActionIPCBuzzerBtn.IsChecked = _objVMSDetectUIParam._bIPCBuzzer;
                NVRDetectRecordTime.Value = _objVMSDetectUIParam._recordTime;
                // The schedule is applied with the current block layout, so the week selector's
                // cells must match that layout.
                _objWeekDateSelect.SetClickedArea(_nRowColumnBlockDataType, _objVMSDetectUIParam._szDetectScheduleTime, true);
                _objImageZoneSelect.SetZoneArea(_objDevDetectAreaStyle._sDetectionAreaUsedInUI);
                IsEnableHumanDetect.IsChecked = _objDevDetectAreaStyle._bIsHumanDetectEnable;
                IsEnableCarDetect.IsChecked = _objVMSDetectUIParam._bIsCarDetectEnable;
                IsEnableBodyRectangle.IsChecked = _objVMSDetectUIParam._bIsDrawBox;
                IsEnablePetDetect.IsChecked = _objVMSDetectUIParam._bIsPetDetectEnable;
                // Each action checkbox shows one bit of the linkage; bit 9, forced on when saving,
                // has no checkbox.
                ActionBuzzerBtn.IsChecked = CynoNia.Model.WinApi.NumberHelper.GetBitValue(_objVMSDetectUIParam._nDetectLinkage, 0);
                ActionEmailBtn.IsChecked = CynoNia.Model.WinApi.NumberHelper.GetBitValue(_objVMSDetectUIParam._nDetectLinkage, 1);
                ActionFtpBtn.IsChecked = CynoNia.Model.WinApi.NumberHelper.GetBitValue(_objVMSDetectUIParam._nDetectLinkage, 2);
                ActionRecordBtn.IsChecked = CynoNia.Model.WinApi.NumberHelper.GetBitValue(_objVMSDetectUIParam._nDetectLinkage, 3);

                // Bit 4 is the camera buzzer, so the Buzzer checkbox above takes bit 0 only. This
                // overwrites the _bIPCBuzzer value assigned a few lines above, so the Camera
                // Buzzer checkbox ends up reflecting bit 4 of the linkage.
                ActionIPCBuzzerBtn.IsChecked = CynoNia.Model.WinApi.NumberHelper.GetBitValue(_objVMSDetectUIParam._nDetectLinkage, 4);
                FloodlightFlagCheckBox.IsChecked = CynoNia.Model.WinApi.NumberHelper.GetBitValue(_objVMSDetectUIParam._nDetectLinkage, 8);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
#endregion

#region SET
        /// <summary>
        /// Handle for set detect area settings.
        /// </summary>
        /// <returns></returns>
        private int HandleSetMotionDetectSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // With no UI parameters nothing is sent and nResult comes back unchanged.
                if (_objVMSDetectUIParam == null)
                {
                    return nResult;
                }

                int nResult2 = 0;
                string sNotification2 = string.Empty;

                // Fuzzy human capture comes from the shared device setup module, not from this
                // control.
                bool bHumanFuzzyCapture = EvraVia.ViewsModule.DeviceSetup.DeviceSetupModule._objDeviceSetupModule._IsShowHumanDetect;
                // Same path rule as the read side, so a device is written through the same
                // protocols it was read from.
                bool bDetectionInfoGetFromAloneProtocol = _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate || !_bNVRChanIsNorvenixIPCNHasAbilities;
                // The UI values are converted into the SDK structures before any device call. The
                // first argument matches the read side's 4-by-18 Norvenix translation condition.
                VMSDeviceUIHelper.TranslateVMSMDetectionUIToSDK(_nRowColumnBlockDataType == RowColumnBlockDataType.BlockOf4By18 && _bNVRChanIsNorvenixIPCNHasAbilities,
                                                                _bNVRChanIsNorvenixIPCNHasAbilities,
                                                                ref _objDevParams._objNVRChannelInfo, in _objDevParams,
                                                                ref _objDevDetectAreaStyle, ref _objVMSDetectUIParam,
                                                                ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos);

                DevSDKType nDevSDKType = _objDevSetupParams._nDevSDKType;
                if (bDetectionInfoGetFromAloneProtocol)
                {
                    int nNVRChanModel = 0;
                    if (DevSDKType.E_DEVSDK_TYPE_IVMS == nDevSDKType)
                    {
                        // 5888 is the same value as the 0x1700 fallback on the read side, used
                        // when an IVMS channel reports model 0.
                        nNVRChanModel = (0 == _objDevParams._objNVRChannelInfo.model) ? 5888 : _objDevParams._objNVRChannelInfo.model;
                    }

                    _ = DevSetDetectionBusiness.HandleSetMotionDetect(false, nNVRChanModel,
                                                                  ref nResult, ref sNotification,
                                                                  ref _objDevParams, ref _objDevDetectAreaStyle,
                                                                  ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos);

                    // On IVMS, a failed first write is retried with the channel's own model.
                    if ((nResult != 0) && (DevSDKType.E_DEVSDK_TYPE_IVMS == nDevSDKType))//不支持时老protocol要用.
                    {
                        _ = DevSetDetectionBusiness.HandleSetMotionDetect(false, _objDevParams._objNVRChannelInfo.model,
                                                                      ref nResult, ref sNotification,
                                                                      ref _objDevParams, ref _objDevDetectAreaStyle,
                                                                      ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos);
                    }

                    if (_bPedestrianAlarmFlagInTotal)
                    {
                        // Pedestrian writes use their own result variables, so only the
                        // motion-detect write decides nResult.
                        _ = DevSetDetectionBusiness.HandleSetPedestrianInfos(false, _objDevParams._objNVRChannelInfo.model, bHumanFuzzyCapture, ref nResult2, ref sNotification2,
                                                                         ref _objDevParams, ref _objVMSDetectUIParam, ref _objDevDetectAreaStyle);
                    }
                }

                if (_bNVRChanIsNorvenixIPCNHasAbilities)
                {
                    // Norvenix channels are written through the second path; a device lacking
                    // separate-date support also went through the first path above.
                    _ = DevSetDetectionBusiness.HandleSetMotionDetect(_bNVRChanIsNorvenixIPCNHasAbilities, _objDevParams._objNVRChannelInfo.model,
                                                                  ref nResult, ref sNotification,
                                                                  ref _objDevParams, ref _objDevDetectAreaStyle,
                                                                  ref _objJalvirexFreeBlockMDInfos, ref _objJalvirexRowColumnMDInfos, ref _objIvyRowColumnMDInfos);

                    if (_bPedestrianAlarmFlagInTotal)
                    {
                        _ = DevSetDetectionBusiness.HandleSetPedestrianInfos(_bNVRChanIsNorvenixIPCNHasAbilities, _objDevParams._objNVRChannelInfo.model, bHumanFuzzyCapture, ref nResult2, ref sNotification2,
                                                                         ref _objDevParams, ref _objVMSDetectUIParam, ref _objDevDetectAreaStyle);
                    }
                }
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Handle for set detect area settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSetDetectionArea(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null)
                {
                    return;
                }

                if (_objImageZoneSelect == null)
                {
                    return;
                }

                // Shows the zone selector in a modal dialog; the -1.0 arguments are passed as they
                // stand. ShowDialog blocks until the dialog closes, after which the reference is
                // dropped.
                _UriView = new UriView(ref _objImageZoneSelect, LanguageDefines._objDetectionAreaWord.ToString(), -1.0, -1.0);
                _ = _UriView.ShowDialog();
                _UriView = null;
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

#endregion

#region 方法重置或者做预检查

        /// <summary>
        /// Handle for check NVRChanInfos before get configs.
        /// </summary>
        /// <returns></returns>
        public bool CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu nShowPage)
        {
            bool bResult = false;
            try
            {
                string sNotification = string.Empty;
                // A channel that cannot be resolved returns false, but the finally block below
                // still rebuilds the week selection UI.
                if (false == GetChannelForDectionUI(nShowPage, ref sNotification))
                {
                    return bResult;
                }

                // Flags are recomputed only after the new channel info has been stored, so they
                // describe the newly selected channel.
                RefreshNVRChanSpecialFlags();
                bResult = true;
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // A new week selector is built only when the operated channel changes:
                    // half-hour cells for Norvenix channels, hour cells otherwise. Reselecting the
                    // same channel reuses the existing one.
                    if (_nLastOperateNVRChan != _objDevParams._nOperateChannel)
                    {
                        _nLastOperateNVRChan = _objDevParams._nOperateChannel;
                        _objWeekDateSelect = !_bNVRChanIsNorvenixIPCNHasAbilities ?
                                             new WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, _nRowColumnBlockDataType, WeekDateUIMode.AnHour) :
                                             new WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, _nRowColumnBlockDataType, WeekDateUIMode.HalfAnHour);
                    }

                    // Places the selector for the page and sets the week grid's visibility from
                    // the freshly computed schedule flag.
                    ResetWeekSelectionRelated(nShowPage);
                    DialogHelper.RefreshUIVisibility(MotionDetectionWeekGrid, !_bIsNewScheduleRecordAbilityAndNVRSelfIPC);
                }
                catch (Exception ex)
                {
                    _ = ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }

            return bResult;
        }

        /// <summary>
        /// 处理数字填充.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleInputNumber(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Key input is ignored until the setup page reports the control loaded.
                if ((_objDevSetupParams == null) || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (false == DialogHelper.HandleInputNumber(ref sender, ref e, out int nPlusNum))
                {
                    return;
                }

                if (sender is not TextBox)
                {
                    return;
                }

                // Typed numbers are kept within 10 to 30 by the append helper, which receives the
                // maximum by ref.
                int nMinNumber = 10;
                int nMaxNumber = 30;

                var objTextBox = sender as TextBox;
                DialogHelper.HandleAppendNumber(ref objTextBox, ref e, ref nPlusNum, ref nMaxNumber, nMinNumber);
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle for loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enables HandleRefreshNVRChanCfgs to respond to channel selection changes.
                _bIsLoaded = true;
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle for click enable human.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClickEnableHuman(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the area-style flag at click time; GetMotionDetectionUICfgs later
                // overwrites it from the IsEnableHumanDetect checkbox.
                _objDevDetectAreaStyle._bIsHumanDetectEnable = true;
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle for click disable human.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClickDisableHuman(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the same flag that the enable handler sets, with the same later overwrite
                // from the checkbox.
                _objDevDetectAreaStyle._bIsHumanDetectEnable = false;
            }
            catch (Exception ex)
            {
                _ = ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
#endregion
    }
}

/*
 * Backs a WPF panel for a camera's motion-detection settings. It reads the device's motion,
 * pedestrian, PC-audio-alarm and face-detection configuration through DevSetDetectionBusiness and
 * turns it into a DetectionRelatedParam UI model, which then drives check boxes, sensitivity
 * controls, zone selectors and week schedules. InitView must run once before anything else; it
 * stores the shared parameter objects and shapes the UI to the device's abilities. HandleSetting
 * then either writes and re-reads the settings or only reads them. GetUICfgs collects the controls
 * back into the same model fields that HandleSetMotionDetectInfos turns into SDK structures.
 * Device calls run on the caller's thread, while control access goes through the Dispatcher.
 */
#region USING

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IVYAppSkin.Controls.Button;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using System.Windows.Markup;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.Views.DIYViews.SetupRelated;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using EvraVia.ViewsModule.DeviceSetup;

#endregion

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    public partial class MotionDetect : UserControl
    {
        #region FIELDS

        /// <summary>
        /// True when the sensitivity control works in three-level mode. It is set by
        /// DetectSettingsView.GetDetectionParamInInit, and when it is true GetUICfgs sends the
        /// sensitivity as-is instead of converting it with TransUIToSDKSensitivity.
        /// </summary>
        private bool _bIsShow3LevelSenstivity;
        /// <summary>
        /// Set in InitViewUI from IsNorvenixF41 on the device base infos; it controls only whether
        /// the floodlight linkage check box is visible.
        /// </summary>
        private bool _bIsFloodLightModel;
        /// <summary>
        /// Guards InitView so that a second call keeps the objects captured by the first one.
        /// </summary>
        private bool _bIsInitedView;

        /// <summary>
        /// Device handle and info for the device being edited. Nearly every device call and ability
        /// check goes through it, so it must be set by InitView before HandleSetting or GetUICfgs
        /// is used.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Common setup options from the host window, such as the save flag, SDK type and storage
        /// path. The event handlers stop early while it is null.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// The modal dialog currently open for area or schedule editing. It is null whenever no
        /// dialog is showing.
        /// </summary>
        private UriView _UriView;

        /// <summary>
        /// The main detection schedule grid, supplied by the caller and placed into WeekSelectGrid
        /// by InitWeekSelectGrid.
        /// </summary>
        private WeekDateSelect _objWeekDateSelect;
        /// <summary>
        /// One schedule editor shared by the camera-sound schedule and the blue-red light schedule.
        /// Each handler loads its own array into it before opening it. It may come from the caller
        /// or be created in InitViewUI.
        /// </summary>
        private WeekDateSelect _objWeekDateSelectEx;
        /// <summary>
        /// The motion sensitivity control supplied by the caller. GetDetectionParamInInit may
        /// replace it through ref, and InitSensitivityView hosts it.
        /// </summary>
        private DetectionSensitivity _objDetectionSensitivity;
        /// <summary>
        /// Created lazily in three-level mode, and only when the device reports the blue-red
        /// flashing ability. While it is null, GetUICfgs sends a blue-red sensitivity of 0.
        /// </summary>
        private DetectionSensitivity _objBlueRedSensitivity;

        /// <summary>
        /// Zone selector for the motion area. It is created in the constructor, so it is never null
        /// once construction completes.
        /// </summary>
        private ImageZoneSelect _objImageZoneSelect;
        /// <summary>
        /// Blue-red light zone selector. It exists only when the device reports a blue-red alarm
        /// schedule ability.
        /// </summary>
        private ImageZoneSelect _objBlueRedImageZoneSelect;
        /// <summary>
        /// Copied from the device's cloud flags in InitView.
        /// </summary>
        private bool _bHasSmartAIPlanOrder;

        /// <summary>
        /// Face-detection parameters read from the device when it reports the OML face ability.
        /// They stay null otherwise, which is why both users of this field check for null.
        /// </summary>
        private OMLFaceParams _objOMLFaceParams;
        /// <summary>
        /// 开启移动侦测后并且有区域参数
        /// </summary>
        private DevDetectAreaStyle _objDevDetectAreaStyle;

        /// <summary>
        /// 坐标Area ,可以用
        /// </summary>
        private X0ToX15ZoneArea _objX0ToX15ZoneAreaParams;

        /// <summary>
        /// The UI-side model shared by the read path (SDK to UI), GetUICfgs (controls to model) and
        /// the write path (model to SDK).
        /// </summary>
        private DetectionRelatedParam _objVMSDetectUIParam;

        /// <summary>
        /// PC sound alarm settings: a 0/1 flag that is read and written with the device, plus a
        /// capability flag filled during InitViewUI.
        /// </summary>
        private PCAudioAlarmInfos _objPCAudioAlarmInfos;

        #region MOTION DETECTION REGION

        /// <summary>
        /// 区域侦测
        /// </summary>
        private JalvirexFreeBlockMDetectInfos _objJalvirexFreeBlockMDInfos;

        /// <summary>
        /// 全局侦测
        /// </summary>
        private JalvirexRowColumnMDetectInfos _objJalvirexRowColumnMDInfos;
        /// <summary>
        /// NVR全局侦测
        /// </summary>
        private IVYNVRMDetectInfos _objIvyRowColumnMDInfos;

        #endregion

        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Builds the control and binds it to the shared DeviceSetupModule when one exists. Device
        /// data is loaded later through InitView and HandleSetting.
        /// </summary>
        public MotionDetect()
        {
            // Created before InitializeComponent and outside the try block, so the motion zone
            // selector exists even if the XAML load fails.
            _objImageZoneSelect = new ImageZoneSelect(
                DateOneGridSelectedType.SelectedAsRed);
            _objPCAudioAlarmInfos = new PCAudioAlarmInfos();
            try
            {
                this.InitializeComponent();

                DeviceSetupModule objDeviceSetupModule;
                // GetDeviceSetupModule may return null. In that case the DataContext is left unset
                // and the XAML bindings to the module have no source.
                if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) is not null)
                {
                    this.DataContext = objDeviceSetupModule;
                }
                // The field always starts null here, so this creates the model. It is skipped only
                // if InitializeComponent threw first, which would leave the model null.
                _objVMSDetectUIParam ??= new DetectionRelatedParam();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        #endregion

        #region Methods

        #region public Func
        /// <summary>
        /// Captures the caller's shared parameter objects, reads the smart AI plan flag, and shapes
        /// the UI to the device's abilities. It runs only once per instance.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams,
            ref DetectionSensitivity objDetectionSensitivity,
            ref WeekDateSelect objWeekDateSelect,
            ref WeekDateSelect objWeekDateSelectEx)
        {
            try
            {
                // Later calls return at once, so objects passed on a second call are ignored.
                if (_bIsInitedView)
                {
                    return;
                }

                // The flag is set before the work below, so a failure inside InitViewUI still
                // blocks any retry.
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                _objDetectionSensitivity = objDetectionSensitivity;
                _objWeekDateSelect = objWeekDateSelect;
                _objWeekDateSelectEx = objWeekDateSelectEx;

                // The cloud flag is read only when the device info passes CheckDevInfoNotNull.
                // Otherwise _bHasSmartAIPlanOrder keeps its previous value, which is false on the
                // first call.
                if (_objDevParams is not null && DeviceInfo.CheckDevInfoNotNull(
                        ref _objDevParams._objDeviceInfo, false))
                {
                    ref readonly var refDevBaseInfos = ref _objDevParams._objDeviceInfo._objBaseInfos;
                    _bHasSmartAIPlanOrder = refDevBaseInfos._objDevFlagsFromCloud._bHasSmartAIPlanOrder;
                }

                this.InitViewUI();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }

        /// <summary>
        /// Entry point called by the host when the user applies or refreshes. With saving enabled
        /// it writes, waits, then reads back so the controls show what the device actually stored.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams
                    ._bIsSaveConfigs)
                {
                    // The write result goes into the caller's nResult and sNotification, so the
                    // caller sees the outcome of the save.
                    this.HandleSetMotionDetectInfos(ref nResult, ref sNotification);

                    // The read-back uses its own result and message, so a failed refresh cannot
                    // overwrite the outcome of the save.
                    int nGetResult = 0;
                    string sGetNotification = string.Empty;
                    // Blocks the calling thread for one second between the write and the
                    // read-back. If this runs on the UI thread, the interface freezes for that
                    // second.
                    System.Threading.Thread.Sleep(millisecondsTimeout: 1000);

                    this.HandleGetMotionDetectInfos(ref nGetResult, ref sGetNotification);
                }
                else
                {
                    // Read-only path: the caller receives the read result directly.
                    this.HandleGetMotionDetectInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Copies the current control states into the UI model, sensitivity and linkage bits, ready
        /// for HandleSetMotionDetectInfos. Returns true only when the dispatcher delegate ran to
        /// the end without an exception.
        /// </summary>
        public bool GetUICfgs(out bool bIsEnableDetect)
        {
            bool bIsOK = false;
            bIsEnableDetect = false;
            try
            {
                bool bIsEnableMotionDetect = false;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Reads the VMS flags off the UI thread, before the dispatcher call. They are used
                // inside the delegate to detect the NVR firmware kit type.
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                // Invoke is synchronous, so bIsOK and the model fields are final by the time the
                // method returns.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        //获取是否开启移动侦测开关状态
                        bIsEnableMotionDetect = IsEnableMotionDetect.IsChecked.GetValueOrDefault();
                        _objVMSDetectUIParam._bIsEnableMotionDetect = bIsEnableMotionDetect;

                        if (bIsEnableMotionDetect)
                        {
                            // The human detection switch is stored on the area style, not on the
                            // UI model, because the pedestrian calls read and write it there.
                            _objDevDetectAreaStyle._bIsHumanDetectEnable =
                                IsEnableHumanDetect.IsChecked.GetValueOrDefault();

                            _objVMSDetectUIParam._bIsCarDetectEnable =
                                IsEnableCarDetect.IsChecked.GetValueOrDefault();

                            _objVMSDetectUIParam._bIsPetDetectEnable =
                                IsEnablePetDetect.IsChecked.GetValueOrDefault();

                            // The siren linkage check box is read only for the FirmwareNVR kit
                            // type. For other kits the model's siren value is left untouched.
                            if (DevKitType.FirmwareNVR == objDevFlagsFromVMS._nDevKitType) 
                            { 
                                _objVMSDetectUIParam._bIsSirLinkageEnable =
                                    IsEnableSirLinkage.IsChecked.GetValueOrDefault();
                            }
                            
                        }
                        else
                        {
                            // With motion detection off, every sub-detector and human smart
                            // tracking is forced off, whatever the check boxes show.
                            _objDevDetectAreaStyle._bIsHumanDetectEnable = false;
                            _objVMSDetectUIParam._bIsHumanSmartTrack = false;
                            _objVMSDetectUIParam._bIsCarDetectEnable = false;
                            _objVMSDetectUIParam._bIsPetDetectEnable = false;

                            if (DevKitType.FirmwareNVR == objDevFlagsFromVMS._nDevKitType)
                            {
                                _objVMSDetectUIParam._bIsSirLinkageEnable = false;
                            }
                        }

                        // 获取移动侦测灵敏度（客户端界面灵敏度值）
                        _objVMSDetectUIParam._nSenstivity = _objDetectionSensitivity.GetSensitivity();
                        // In three-level mode the control's value is already the value the device
                        // uses. Otherwise the UI scale is converted to the SDK scale in place.
                        if (!_bIsShow3LevelSenstivity)
                        {
                            // 将VMS UI界面移动侦测灵敏度转为SDK灵敏度
                            SetupWindowHelper.TransUIToSDKSensitivity(
                                ref _objVMSDetectUIParam._nSenstivity);
                        }

                        DeviceAbilities objDevAbility = null;
                        _objDevParams?.GetDeviceAbilities(ref objDevAbility);

                        if (objDevAbility?._bBlueRedAlarmFlashingFlag == true)
                        {
                            _objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable = BlueRedLightCheckBox.IsChecked.GetValueOrDefault();
                        }
                        
                        // Only 0, 1 and 2 are accepted as the blue-red sensitivity. Any other
                        // value, for example 3, resets it to 0 and also sets the flashing alarm
                        // flag to true, overriding the check box read just above.
                        if (_objBlueRedSensitivity is not null)
                        {
                            _objVMSDetectUIParam._nBlueRedLightSenstivity = _objBlueRedSensitivity.GetSensitivity();
                            if (_objVMSDetectUIParam._nBlueRedLightSenstivity != 0 && _objVMSDetectUIParam._nBlueRedLightSenstivity != 1 && _objVMSDetectUIParam._nBlueRedLightSenstivity != 2)
                            {
                                _objVMSDetectUIParam._nBlueRedLightSenstivity = 0;
                                _objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable = true;
                            }
                        }
                        else
                        {
                            _objVMSDetectUIParam._nBlueRedLightSenstivity = 0;
                        }


                        //设置移动侦测触发间隔参数
                        _objVMSDetectUIParam._nTriggerInterval = (int)MotionDetectTrigger.Value;
                        //设置拍照时间间隔参数
                        _objVMSDetectUIParam._nSnapInterval = (int)MotionSnapInterval.Value;
                        //设置是否启用PC电脑声音报警检测参数
                        _objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag = (uint)(PCSoundFlagCheckBox.IsChecked.GetValueOrDefault() ? 1 : 0);
                        //==================================================
                        //GET MOTION DETECTION FLAGS
                        _objVMSDetectUIParam._nDetectLinkage
                            = NumberHelper.SetBitValue(
                                _objVMSDetectUIParam._nDetectLinkage,
                                0,
                                CameraSoundFlagCheckBox.IsChecked.GetValueOrDefault());

                        _objVMSDetectUIParam._nDetectLinkage
                            = NumberHelper.SetBitValue(
                                _objVMSDetectUIParam._nDetectLinkage,
                                1,
                                EmailFlagCheckBox.IsChecked.GetValueOrDefault());

                        _objVMSDetectUIParam._nDetectLinkage
                            = NumberHelper.SetBitValue(
                                _objVMSDetectUIParam._nDetectLinkage,
                                2,
                                SnapFlagCheckBox.IsChecked.GetValueOrDefault());

                        _objVMSDetectUIParam._nDetectLinkage
                            = NumberHelper.SetBitValue(
                                _objVMSDetectUIParam._nDetectLinkage,
                                3,
                                RecordFlagCheckBox.IsChecked.GetValueOrDefault());

                        _objVMSDetectUIParam._nDetectLinkage
                            = NumberHelper.SetBitValue(
                                _objVMSDetectUIParam._nDetectLinkage,
                                7,
                                PushToPhoneFlagCheckBox.IsChecked.GetValueOrDefault());


                        _objVMSDetectUIParam._nDetectLinkage
                            = NumberHelper.SetBitValue(
                                _objVMSDetectUIParam._nDetectLinkage,
                                8,
                                FloodlightFlagCheckBox.IsChecked.GetValueOrDefault());

                        // Bit 9 is always written as true here, no matter what the UI shows.
                        _objVMSDetectUIParam._nDetectLinkage
                            = NumberHelper.SetBitValue(
                                _objVMSDetectUIParam._nDetectLinkage,
                                9,
                                true);

                        if (DevKitType.FirmwareNVR == objDevFlagsFromVMS._nDevKitType)
                        {
                            _objVMSDetectUIParam._nDetectLinkage
                             |= NumberHelper.SetBitValue(
                                 _objVMSDetectUIParam._nDetectLinkage,
                                 0,
                                 IsEnableSirLinkage.IsChecked.GetValueOrDefault());
                        }

                        //==================================================
                        //CHECK RECORD FLAG
                        if (bIsEnableMotionDetect)
                        {
                            if (RecordFlagCheckBox.IsChecked.GetValueOrDefault())
                            {
                                VMSDeviceUIHelper.PopupRecordSetCheckPathNotice(
                                    _objDevSetupParams._bIsFtpPathSet,
                                    _objDevSetupParams._nStoragePath,
                                    ref _objDevParams._objDeviceInfo,
                                    false);
                            }
                        }
                        //==================================================
                        this.RefreshMotionDetectAreas();

                        // The face sensitivity comes from the motion sensitivity after
                        // TransMotionToDevFaceSDKSensitivity. A converted value of 2 gives 70 - 2
                        // * 5 = 60, and each step up lowers the stored value by 5.
                        if (objDevAbility._bOMLFaceFlag && _objOMLFaceParams is not null)
                        {
                            _objOMLFaceParams.isEnable = IsEnableOMLFaceDetect.IsChecked.GetValueOrDefault() ? 1 : 0;
                            int sensitivity = SetupWindowHelper.TransMotionToDevFaceSDKSensitivity(_objVMSDetectUIParam._nSenstivity);
                            _objOMLFaceParams.sensitivity = 70 - (sensitivity * 5);
                        }
                        bIsOK = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }));
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

            return bIsOK;
        }
        /// <summary>
        /// Stores the caller's schedule array as the detection schedule to send. The array itself
        /// is kept, not a copy.
        /// </summary>
        public void SetWeekDateSelectedArea(ref long[] szArea)
        {
            try
            {
                _objVMSDetectUIParam._szDetectScheduleTimeUI = szArea;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        #endregion

        #region UI Related

        #region private Func

        /// <summary>
        /// Shows or hides controls according to the device model, abilities and SDK type. It also
        /// creates the optional blue-red and extra schedule helpers, and fills the sensitivity mode
        /// through DetectSettingsView.
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                DevBaseInfos objDevBaseInfo = null;
                // The floodlight check box is shown only for the model matched by IsNorvenixF41.
                _bIsFloodLightModel = (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfo)?.IsNorvenixF41()).Value;
                DialogHelper.RefreshUIVisibility(
                   FloodlightFlagCheckBox,
                   _bIsFloodLightModel);

                // 按设备能力初始化UI界面
                DeviceAbilities objDeviceAbilities = null;
                _objDevParams?.GetDeviceAbilities(ref objDeviceAbilities);

                if (objDeviceAbilities is not null)
                {
                    // The face check box starts checked whenever the ability exists.
                    // HandleGetMotionDetectInfos later replaces that with the device's real value.
                    bool bOMLFaceFlag = objDeviceAbilities._bOMLFaceFlag;
                    IsEnableOMLFaceDetect.IsChecked = bOMLFaceFlag;
                    DialogHelper.RefreshUIVisibility(
                        OMLFaceDetectGrid,
                        bOMLFaceFlag);

                    DialogHelper.RefreshUIVisibility(
                        WhiteLightGrid,
                        objDeviceAbilities._bWhiteLightUIFlag);

                    DialogHelper.RefreshUIVisibility(
                        BlueRedLightGrid,
                        objDeviceAbilities._bBlueRedAlarmFlashingFlag);


                    // The null checks make these one-time creations, so repeated calls do not add
                    // a second control to BlueRedSensitivityView.
                    if (_objBlueRedSensitivity is null
                        && objDeviceAbilities._bBlueRedAlarmFlashingFlag)
                    {
                        _objBlueRedSensitivity = new DetectionSensitivity();
                        _objBlueRedSensitivity.Set3LevelMode();
                        BlueRedSensitivityView.Children.Add(_objBlueRedSensitivity);
                    }

                    if (_objBlueRedImageZoneSelect is null
                        && objDeviceAbilities._bBlueRedAlarmScheduleFlag)
                    {
                        this._objBlueRedImageZoneSelect = new ImageZoneSelect(DateOneGridSelectedType.SelectedAsBlue, ImageZonePurposeType.BlueRedLight);
                    }
                }
                // The extra schedule editor is needed when either the siren schedule or the
                // blue-red schedule is supported. A caller-supplied editor takes priority over
                // creating a new one.
                bool bIsNeedShowWeekSelectEx = (
                    objDeviceAbilities?._bSirenAlarmScheduleFlag == true
                     || (objDeviceAbilities?._bBlueRedAlarmScheduleFlag ?? false));
                if ((_objWeekDateSelectEx is null)
                    && bIsNeedShowWeekSelectEx)
                {
                    _objWeekDateSelectEx = new WeekDateSelect(
                          _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate,
                          RowColumnBlockDataType.Alarm,
                          WeekDateUIMode.HalfAnHour);
                }

                DialogHelper.RefreshUIVisibility(
                    CameraSoundScheduleGrid,
                    objDeviceAbilities?._bSirenAlarmScheduleFlag ?? false);

                // Can replace the sensitivity control and sets both the three-level flag and
                // whether a PC audio alarm can be sent. Those values are later used by GetUICfgs
                // and the read path.
                DetectSettingsView.GetDetectionParamInInit(
                    ref _objDetectionSensitivity,
                    out _bIsShow3LevelSenstivity,
                    out _objPCAudioAlarmInfos._bCanSendPCAudioAlarm);

                // For the JalvirexN1Market SDK type, the email and snapshot linkage and the
                // snapshot interval are hidden. Their bits are still written from the hidden check
                // boxes.
                if (DevSDKType.JalvirexN1Market
                    == _objDevSetupParams._nDevSDKType)
                {
                    DialogHelper.RefreshUIVisibility(
                        EmailFlagCheckBox,
                        false);

                    DialogHelper.RefreshUIVisibility(
                        SnapFlagCheckBox,
                        false);

                    DialogHelper.RefreshUIVisibility(
                        SnapIntervalSetGrid,
                        false);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Removes the sensitivity control from its host so it can be placed elsewhere. This runs
        /// synchronously on the control's dispatcher.
        /// </summary>
        public void ClearSensitivityView()
        {
            try
            {
                this.MDSensitivityView.Dispatcher.Invoke(new Action(() =>
                {
                    if (MDSensitivityView.Children.Count > 0)
                    {
                        MDSensitivityView.Children.Clear();
                    }
                }));
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Clears the host first, then adds the shared sensitivity control, so calling this twice
        /// never adds the control twice.
        /// </summary>
        public void InitSensitivityView()
        {
            try
            {
                this.MDSensitivityView.Dispatcher.Invoke(new Action(() =>
                {
                    if (MDSensitivityView.Children.Count > 0)
                    {
                        MDSensitivityView.Children.Clear();
                    }
                    MDSensitivityView.Children.Add(this._objDetectionSensitivity);
                }));
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Detaches the shared week schedule grid from this view, on the dispatcher.
        /// </summary>
        public void ClearWeekSelectGrid()
        {
            try
            {
                this.WeekSelectGrid.Dispatcher.Invoke(new Action(() =>
                {
                    if (WeekSelectGrid.Children.Count > 0)
                    {
                        WeekSelectGrid.Children.Clear();
                    }
                }));
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Clears any previous child before adding the shared week schedule control, the same way
        /// InitSensitivityView does.
        /// </summary>
        public void InitWeekSelectGrid()
        {
            try
            {
                this.WeekSelectGrid.Dispatcher.Invoke(new Action(() =>
                {
                    if (WeekSelectGrid.Children.Count > 0)
                    {
                        WeekSelectGrid.Children.Clear();
                    }
                    WeekSelectGrid.Children.Add(this._objWeekDateSelect);
                }));
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Runs only when the device reports the AHYT human body ability. It queries pedestrian
        /// status by MAC, fetches the algorithm license API code, and then uses that code for a
        /// license query.
        /// </summary>
        private void CheckAHYTPedestrian(ref int nResult, ref string sNotification)
        {
            try
            {
                DeviceAbilities objDevAbility = null;
                _objDevParams?.GetDeviceAbilities(ref objDevAbility);
                if (!objDevAbility._bAHYTHumanBodyFlag)
                {
                    return;
                }

                string sDevMac = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Mac;
                CloudDevBusiness.QueryDevPedestrianStatus(sDevMac, out int nChanneld, out var result, out var resultInfo);

                string sAPICode = default;
                DevSetDetectionBusiness.HandleGetAlgorithmLicense(
                    ref nResult, ref sNotification,
                    ref _objDevParams, out sAPICode);

                CloudDevBusiness.QueryDevPedestrianLicense("2",
                    sDevMac, sAPICode, out result, out resultInfo);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Reads pedestrian settings (when supported), the PC audio alarm and the motion-detection
        /// settings for channel 0 into the shared fields. It returns nResult as left by the last
        /// call, the motion-detection read.
        /// </summary>
        private int GetMotionDetectInfos(ref int nResult,
                    ref string sNotification)
        {
            try
            {
                DeviceAbilities objDevAbility = null;
                _objDevParams?.GetDeviceAbilities(ref objDevAbility);
                // Always false here, so every call addresses the device itself rather than an NVR
                // channel ability.
                bool bIsChnAbility = false;
                if (objDevAbility._bPedestrianAlarmFlagInTotal)
                {
                    DevSetDetectionBusiness.HandleGetPedestrianInfos(
                        bIsChnAbility,
                        0,
                        ref nResult,
                        ref sNotification,
                        ref _objDevParams,
                        ref _objVMSDetectUIParam,
                        ref _objDevDetectAreaStyle);
                }
                DevSetDetectionBusiness.GetPCAudioAlarmConfig(
                    0,
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    ref _objPCAudioAlarmInfos);

                // Also sets the X0-X15 zone parameters, which are used when the area style reports
                // the X0ToX15Block detection type.
                DevSetDetectionBusiness.HandleGetMotionDetectInfos(
                    bIsChnAbility,
                    0,
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    ref _objDevDetectAreaStyle,
                    ref _objJalvirexFreeBlockMDInfos,
                    ref _objJalvirexRowColumnMDInfos,
                    ref _objIvyRowColumnMDInfos,
                    out _objX0ToX15ZoneAreaParams);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

            return nResult;
        }

        /// <summary>
        /// 拉取移动侦测信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetMotionDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                SetupWindowHelperEx.HandleRefreshIPCStorageInfos(
                    ref nResult, ref sNotification,
                    ref _objDevParams, ref _objDevSetupParams);

                this.GetMotionDetectInfos(ref nResult, ref sNotification);

                // The human detect flag read by the pedestrian call is saved here and restored
                // after the SDK-to-UI translation, so the translation cannot overwrite the
                // pedestrian result.
                bool bHumanPedestrianEnabled = false;
                bool bIsHumanDetectEnable = false;
                if ((_objDevParams?._objDeviceInfo?._objAbilities?._bPedestrianAlarmFlagInTotal ?? false)
                    && _objVMSDetectUIParam is not null)
                {
                    bHumanPedestrianEnabled = true;
                    bIsHumanDetectEnable = _objDevDetectAreaStyle._bIsHumanDetectEnable;
                }

                //------------------------------------------------
                VMSDeviceUIHelper.TranslateSDKMDetectionToVMSUI(
                    false,
                    false,
                   ref _objDevParams._objDeviceInfo,
                   ref _objDevDetectAreaStyle,
                   ref _objJalvirexFreeBlockMDInfos,
                   ref _objJalvirexRowColumnMDInfos,
                   ref _objIvyRowColumnMDInfos,
                   ref _objVMSDetectUIParam
                   );
                if (bHumanPedestrianEnabled)
                {
                    _objDevDetectAreaStyle._bIsHumanDetectEnable = bIsHumanDetectEnable;
                }

                //----------------------------------------------------
                //Refresh detection area form detection parameters
                _objImageZoneSelect.SetDetectionAreaStyle(ref _objDevDetectAreaStyle, _objDevParams._nOperateChannel);
                if (_objDevDetectAreaStyle != null && _objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.X0ToX15Block)
                {
                    _objImageZoneSelect.SetZoneArea(ref this._objX0ToX15ZoneAreaParams);
                }
                else
                {
                    _objImageZoneSelect.SetZoneArea(_objDevDetectAreaStyle._sDetectionAreaUsedInUI);
                }
                // The blue-red selector receives both its own area and the motion area, so it can
                // draw its zone relative to motion detection.
                if (this._objBlueRedImageZoneSelect is not null)
                {
                    this._objBlueRedImageZoneSelect.SetDetectionAreaStyle(ref _objDevDetectAreaStyle, _objDevParams._nOperateChannel);
                    this._objBlueRedImageZoneSelect.SetZoneArea(_objDevDetectAreaStyle._sBlueRedLightArea,
                        _objDevDetectAreaStyle._sDetectionAreaUsedInUI);
                }

                //-----------------------------------

                DeviceAbilities objDevAbilities = null;
                _objDevParams?.GetDeviceAbilities(ref objDevAbilities);


                DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                // Face parameters are read only for devices with the OML face ability; otherwise
                // _objOMLFaceParams keeps its previous value.
                if (objDevAbilities._bOMLFaceFlag)
                {
                    DevSetDetectionBusiness.HandleGetOMLFaceInfos(ref nResult, ref sNotification, ref _objDevParams, out _objOMLFaceParams);
                }

                // Every control update is done in one synchronous dispatcher call after all device
                // reads are finished.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //开启或关闭移动侦测
                    IsEnableMotionDetect.IsChecked = _objVMSDetectUIParam._bIsEnableMotionDetect;
                    DeviceSetupModule objDeviceSetupModule;
                    if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) is not null)
                    {
                        // The shared module's schedule visibility follows the device's motion
                        // switch, so the schedule section is shown only while detection is on.
                        objDeviceSetupModule._IsShowDetectionSchedule = _objVMSDetectUIParam._bIsEnableMotionDetect;
                    }

                    //设置灵敏度
                    _objDetectionSensitivity.SetSensitivity(
                    _bIsShow3LevelSenstivity,
                    _objVMSDetectUIParam._nSenstivity);
                    // The blue-red sensitivity is always shown in three-level mode, matching how
                    // its control was created.
                    if (this._objBlueRedSensitivity is not null)
                    {
                        this._objBlueRedSensitivity.SetSensitivity(
                        true,
                        _objVMSDetectUIParam._nBlueRedLightSenstivity);
                    }
                    //拉取移动侦测触发间隔参数
                    MotionDetectTrigger.Value
                        = _objVMSDetectUIParam._nTriggerInterval;
                    //拉取移动侦测抓拍时间间隔参数
                    MotionSnapInterval.Value
                        = _objVMSDetectUIParam._nSnapInterval;

                    // These reads use the same bit indices that GetUICfgs writes.
                    CameraSoundFlagCheckBox.IsChecked = NumberHelper.GetBitValue(
                        _objVMSDetectUIParam._nDetectLinkage, 0);

                    EmailFlagCheckBox.IsChecked = NumberHelper.GetBitValue(
                        _objVMSDetectUIParam._nDetectLinkage, 1);

                    SnapFlagCheckBox.IsChecked = NumberHelper.GetBitValue(
                          _objVMSDetectUIParam._nDetectLinkage, 2);

                    RecordFlagCheckBox.IsChecked = NumberHelper.GetBitValue(
                          _objVMSDetectUIParam._nDetectLinkage, 3);

                    PushToPhoneFlagCheckBox.IsChecked = NumberHelper.GetBitValue(
                       _objVMSDetectUIParam._nDetectLinkage,
                       7);

                    FloodlightFlagCheckBox.IsChecked = NumberHelper.GetBitValue(
                        _objVMSDetectUIParam._nDetectLinkage,
                        8);

                    BlueRedLightCheckBox.IsChecked = _objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable;

                    DialogHelper.RefreshUIVisibility(
                        PCSoundFlagCheckBox,
                        _objPCAudioAlarmInfos._bCanSendPCAudioAlarm);

                    DialogHelper.RefreshUIVisibility(
                        PCSoundNSpotLightGrid,
                        _objPCAudioAlarmInfos._bCanSendPCAudioAlarm || objDevAbilities._bWhiteLightUIFlag);
                    PCSoundFlagCheckBox.IsChecked = _objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag != 0;

                    IsEnableHumanDetect.IsChecked = _objDevDetectAreaStyle._bIsHumanDetectEnable;
                    IsEnableCarDetect.IsChecked = _objVMSDetectUIParam._bIsCarDetectEnable;
                    IsEnablePetDetect.IsChecked = _objVMSDetectUIParam._bIsPetDetectEnable;
                    // For the NVR firmware kit, the siren check box reads bit 0 of the linkage,
                    // the same bit as the camera sound check box.
                    if (DevKitType.FirmwareNVR == objDevFlagsFromVMS._nDevKitType)
                    {
                        IsEnableSirLinkage.IsChecked = NumberHelper.GetBitValue(
                        _objVMSDetectUIParam._nDetectLinkage, 0);
                    }

                    // The human detection chooser is shown or hidden by the device's active flag
                    // only when the root abilities report OML human body support. Otherwise its
                    // visibility is left as it is.
                    if (_objDevParams._objDeviceRootAbilities._bOMLHumanBodyFlag)
                    {
                        DialogHelper.RefreshUIVisibility(
                                ChooseEnableHumanDetect,
                                _objVMSDetectUIParam._bIsHumanDetectActive);
                    }

                    // 设置布防时间
                    _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.Alarm, _objVMSDetectUIParam._szDetectScheduleTime,
                                                                true);
                    if (this._objWeekDateSelectEx is not null)
                    {
                        _objWeekDateSelectEx.SetClickedArea(
                        RowColumnBlockDataType.Alarm,
                        _objVMSDetectUIParam._szCameraSoundScheduleTimeUI,
                        true);

                    }

                    if (_objOMLFaceParams is not null && objDevAbilities._bOMLFaceFlag)
                    {
                        IsEnableOMLFaceDetect.IsChecked = _objOMLFaceParams.isEnable == 1;
                    }

                    // The sensitivity section is hidden for devices with no detection area type
                    // and shown for all others.
                    if (_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.DevDetectionTypeNoArea)
                    {
                        DialogHelper.RefreshUIVisibility(MotionSensityGrid, false);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(MotionSensityGrid, true);
                    }
                }));
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

            return nResult;
        }
        /// <summary>
        /// 设置移动侦测信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetMotionDetectInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // False targets the device itself; the NVR channel info is passed only to satisfy
                // the translation call.
                bool bIsNVRChnABility = false;
                NVRChannelInfo objJalvirexNVRChannelInfo = new NVRChannelInfo();

                // 将UI界面上的移动侦测信息转为SDK的移动侦测参数
                VMSDeviceUIHelper.TranslateVMSMDetectionUIToSDK(
                    bIsNVRChnABility,
                    false,
                    ref objJalvirexNVRChannelInfo,
                    in _objDevParams,
                    ref _objDevDetectAreaStyle,
                   ref _objVMSDetectUIParam,
                   ref _objJalvirexFreeBlockMDInfos,
                   ref _objJalvirexRowColumnMDInfos,
                   ref _objIvyRowColumnMDInfos,
                   false
                   );

                bool bIsRemoveCustomNotifyAndShedule = false;
                DevSetDetectionBusiness.HandleSetMotionDetect(
                    bIsRemoveCustomNotifyAndShedule,
                    0,
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    ref _objDevDetectAreaStyle,
                    ref _objJalvirexFreeBlockMDInfos,
                    ref _objJalvirexRowColumnMDInfos,
                    ref _objIvyRowColumnMDInfos);

                // Writes after the motion write share this sub-result, so their failures never
                // reach the caller's nResult or sNotification.
                int nSubResult = 0;
                string sSubNotification = string.Empty;
                DevSetDetectionBusiness.SetPCAudioAlarmConfig(
                    0,
                    ref nSubResult,
                    ref sSubNotification,
                    ref _objDevParams,
                    ref _objPCAudioAlarmInfos);

                // The shared module's human detect flag is passed along with the pedestrian write.
                bool bIsHumanDetectTipClosed = DeviceSetupModule._objDeviceSetupModule._IsShowHumanDetect;

                DeviceAbilities objDevAbility = null;
                _objDevParams?.GetDeviceAbilities(ref objDevAbility);
                if (objDevAbility._bPedestrianAlarmFlagInTotal)
                {
                    DevSetDetectionBusiness.HandleSetPedestrianInfos(
                        bIsRemoveCustomNotifyAndShedule,
                        0,
                        bIsHumanDetectTipClosed,
                        ref nSubResult,
                        ref sSubNotification,
                        ref _objDevParams,
                        ref _objVMSDetectUIParam,
                        ref _objDevDetectAreaStyle);
                }

                // Structured zone parameters are written only for X0ToX15Block devices. They use
                // the value RefreshMotionDetectAreas last took from the zone selector.
                if (_objDevDetectAreaStyle != null && _objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.X0ToX15Block)
                {
                    DevSetDetectionBusiness.HandleSetX0ToX15ZoneArea(
                        ref nSubResult,
                        ref sSubNotification,
                        ref _objDevParams,
                        ref _objX0ToX15ZoneAreaParams,
                        false);
                }
                if (objDevAbility._bOMLFaceFlag)
                {
                    DevSetDetectionBusiness.HandleSetOMLFaceInfos(ref nSubResult, ref sSubNotification, ref _objDevParams, ref _objOMLFaceParams);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }

            return nResult;
        }

        #endregion

        #region EVENT HANDLE

        /// <summary>
        /// Opens the motion area editor as a modal dialog at idle priority. When it closes, the new
        /// zone is copied back into the area style.
        /// </summary>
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

                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // The dialog edits the shared selector by reference, so the edits are
                        // already in _objImageZoneSelect before RefreshMotionDetectAreas reads
                        // them.
                        _UriView = new UriView(ref _objImageZoneSelect, LanguageDefines._objDetectionAreaWord.ToString(), -1, -1);
                        _UriView.ShowDialog();
                        _UriView = null;
                        RefreshMotionDetectAreas();
                    }),
                    DispatcherPriority.ApplicationIdle);

            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Opens an enlarged copy of the main schedule grid, using the shared dialog field.
        /// </summary>
        private void EnlargeWeekSelectView(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogHelperEx.HandleEnlargeWeekSelectView(
                    this.WeekSelectGrid,
                     ref _UriView,
                     ref _objWeekDateSelect);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        #endregion

        #region REDBLUE LIGHT
        /// <summary>
        /// Copies the zone selectors' current areas into the area style; these are the values the
        /// next write sends. The blue-red area is checked against the newest motion area, and for
        /// X0ToX15Block devices the structured zone is also refreshed.
        /// </summary>
        private void RefreshMotionDetectAreas()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // If the motion selector were null, the area string would become null, and a
                    // missing blue-red selector would leave a null blue-red area.
                    this._objDevDetectAreaStyle._sMotionDetectArea = this._objImageZoneSelect?.GetZoneArea();
                    this._objDevDetectAreaStyle._sBlueRedLightArea = this._objBlueRedImageZoneSelect?.GetZoneAreaComparingWithNewestMotionArea(this._objDevDetectAreaStyle._sMotionDetectArea);
                    if (this._objDevDetectAreaStyle != null && this._objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.X0ToX15Block)
                    {
                        this._objX0ToX15ZoneAreaParams = this._objImageZoneSelect?.GetDoorBellZoneArea();
                    }
                }), DispatcherPriority.Normal);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }

        /// <summary>
        /// Turning the motion switch on or off always clears the face detection check box, so it
        /// has to be enabled again afterwards.
        /// </summary>
        private void HandleEnableMotionDetect(object sender, RoutedEventArgs e)
        {
            try
            {
                IsEnableOMLFaceDetect.IsChecked = false;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }

        /// <summary>
        /// Same flow as the motion area editor, but it edits the blue-red selector and takes its
        /// dialog title from the button text.
        /// </summary>
        private void HandleSetBlueRedLightArea(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams is null)
                {
                    return;
                }

                if (this._objBlueRedImageZoneSelect is null)
                {
                    return;
                }

                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        _UriView = new UriView(
                            ref _objBlueRedImageZoneSelect,
                            BlueRedLightAreaBtn.Content.ToString(),
                            -1, -1);
                        _UriView.ShowDialog();
                        _UriView = null;
                        RefreshMotionDetectAreas();
                    }),
                    DispatcherPriority.ApplicationIdle);

            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        #endregion

        #region WEEK DATE SELECT

        /// <summary>
        /// Because the extra schedule editor is shared with the blue-red schedule, the camera-sound
        /// array is loaded into it before the dialog opens. The result is read back after the
        /// dialog closes.
        /// </summary>
        private void HandleSetCameraSoundSchedule(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objWeekDateSelectEx is null)
                {
                    return;
                }
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this._objWeekDateSelectEx.SetClickedArea(
                           RowColumnBlockDataType.Alarm,
                           _objVMSDetectUIParam._szCameraSoundScheduleTimeUI,
                           true);
                        DialogHelperEx.HandleEnlargeWeekSelectView(
                            null,
                              ref _UriView, ref _objWeekDateSelectEx);
                        // Reads the result once the enlarged view returns. The stored camera-sound
                        // array is replaced even if the user made no change.
                        long[] szDateInfo = this._objWeekDateSelectEx.GetClickedArea(false);
                        _objVMSDetectUIParam._szCameraSoundScheduleTimeUI = szDateInfo;
                    }),
                    DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        /// <summary>
        /// Uses the same shared editor as the camera-sound schedule, loading and saving the
        /// blue-red schedule array instead.
        /// </summary>
        private void HandleSetBlueRedLightSchedule(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objWeekDateSelectEx is null)
                {
                    return;
                }

                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this._objWeekDateSelectEx.SetClickedArea(
                            RowColumnBlockDataType.Alarm,
                            _objVMSDetectUIParam._szBlueRedScheduleTimeUI,
                            true);
                        DialogHelperEx.HandleEnlargeWeekSelectView(
                            null,
                            ref _UriView, ref _objWeekDateSelectEx);
                        long[] szDateInfo = this._objWeekDateSelectEx.GetClickedArea(false);
                        _objVMSDetectUIParam._szBlueRedScheduleTimeUI = szDateInfo;
                    }),
                    DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex, true); }
        }
        #endregion
        #endregion

        #endregion
    }
}

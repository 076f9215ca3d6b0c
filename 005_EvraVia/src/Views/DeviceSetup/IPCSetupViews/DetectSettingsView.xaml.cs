/*
 * Hosts the detection-related device setup pages and routes load, refresh and save through
 * whichever page is current: smart detect, auto track, motion or low-power activity detect, sound,
 * IO, PIR area, alarm linkage, alarm push and low-power device MAC. The constructor stores the
 * instance in a static field, and the static entry points used by the surrounding setup window
 * forward to it. A refresh resolves the current menu, lazily builds the shared sensitivity and
 * week-time helpers, initialises the page, and queues a get task. A save first collects and checks
 * the page's UI values, then queues the same task with the save flag set. The queued
 * HandleSettings calls the page's get or set handler, shows any error through the Dispatcher and
 * removes the wait mask.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.TaskDispatcher;
using CynoNia.SDK;

using VMSDatabase.Model.Database;

using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.ViewsModule.DeviceSetup;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using EvraVia.ViewsModule;
namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    /// <summary>
    /// DetectSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class DetectSettingsView : UserControl
    {
        #region LoadOldDataType
        /// <summary>
        /// 加载设备数据的标志(由设置模块绑定), 变化时按 HandleDeviceInfos 的规则刷新当前页
        /// </summary>
        public static readonly DependencyProperty LoadOldDataTypeProperty = DependencyProperty.Register(
            nameof(LoadOldDataType), typeof(bool), typeof(DetectSettingsView), new PropertyMetadata(false, HandleLoadOldDataTypeChg));

        /// <summary>
        /// 加载设备数据的标志
        /// </summary>
        public bool LoadOldDataType
        {
            get { return (bool)GetValue(LoadOldDataTypeProperty); }
            set { SetValue(LoadOldDataTypeProperty, value); }
        }

        /// <summary>
        /// 加载标志变化时刷新当前页
        /// </summary>
        private static void HandleLoadOldDataTypeChg(DependencyObject objSender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so it forwards to the instance. The null-conditional call
            // makes it do nothing when the sender is not a DetectSettingsView.
            try
            {
                (objSender as DetectSettingsView)?.HandleDeviceInfos(objSender, e);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        /// <summary>
        /// Set by the constructor, but only after InitializeComponent and GetSetupDevParams
        /// succeed. Each static entry point below forwards to this instance and returns without
        /// effect while it is null.
        /// </summary>
        public static DetectSettingsView _objDeviceSettingsView = null;
        private SetupViewDevParams _objDevParams = null;
        /// <summary>
        /// Shared state between this view and every child page: menu, save flag, operate type and
        /// init flags. It is passed by ref, so a child page can replace the instance this view
        /// holds.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;
        /// <summary>
        /// Assigned only in the constructor. It picks ActivityDetectGrid over MotionDetectGrid for
        /// the motion menu, and it picks which design grid UserControlLoaded shows.
        /// </summary>
        private readonly bool _bIsLowPowerDevice = false;
        private WeekDateSelect _objWeekDateSelect = null;           // 布防撤防时间段（侦测）
        /// <summary>
        /// Created only when the device reports a siren or blue/red alarm schedule flag. Otherwise
        /// it stays null and is passed as null to the motion and sound pages.
        /// </summary>
        private WeekDateSelect _objWeekDateSelectEx = null;         // 布防时间段（推送）
        /// <summary>
        /// Created lazily in InitView and shared by ref with the motion and sound pages. Its 3- or
        /// 5-level mode is set through GetDetectionParamInInit.
        /// </summary>
        private DetectionSensitivity _objDetectionSensitivity = null;
        public DetectSettingsView()
        {
            try
            {
                this.InitializeComponent();
                // Fills both parameter fields from the setup window. Everything below, and every
                // later method, reads them.
                DevSetupWindow.GetSetupDevParams(out this._objDevParams, out this._objDevSetupParams);
                _objDeviceSettingsView = this;
                DeviceSetupModule objDeviceModule = null;
                // The DataContext is set only when the module exists; otherwise the inherited
                // context is left in place.
                if ((objDeviceModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                {
                    this.DataContext = objDeviceModule;
                }
                DevFlagsFromVMS objDevFlags = null;
                // The flag stays false when no VMS flags are returned. Only a kit type equal to
                // LowPower switches the view to the low-power pages.
                if (this._objDevParams._objDeviceInfo.GetDevFlagsFromVMS(ref objDevFlags) != null)
                {
                    this._bIsLowPowerDevice = ((int)objDevFlags._nDevKitType ==
                            (int)DevKitType.LowPower);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged, not rethrown, so the view can exist with null parameters.
                // Later methods guard on _objDevSetupParams for that reason.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Builds the shared helpers once, then binds the page for nSetupMenu to the current
        /// parameters. RefreshDeviceInfosSync calls it before clearing and rebuilding the page
        /// grids.
        /// </summary>
        private void InitView(DeviceSetupMenu nSetupMenu)
        {
            try
            {
                if (this._objDevSetupParams == null)
                    return;
                // The one-time flag lives on the shared params object. The null checks inside also
                // keep existing helpers if the flag is cleared again.
                if (this._objDevSetupParams._bIsInitedView == false)
                {
                    this._objDevSetupParams._bIsInitedView = true;
                    if (this._objDetectionSensitivity == null)
                    {
                        this._objDetectionSensitivity = new DetectionSensitivity();
                    }
                    if (this._objWeekDateSelect == null)
                    {
                        this._objWeekDateSelect = new WeekDateSelect(
                                this._objDevSetupParams._bUnsupportSeperateRecordAndDetectDate,
                                RowColumnBlockDataType.SupportBothHorzVert, WeekDateUIMode.HalfAnHour);
                    }
                    // 初始化推送时间段
                    DeviceAbilities objAbility = null;
                    // With null device params or no abilities, objAbility stays null. The
                    // comparisons below then yield false and no push selector is made.
                    this._objDevParams?.GetDeviceAbilities(ref objAbility);
                    // Comparing with == true folds a null ability into false. For example, a siren
                    // flag of true and a blue/red flag of false gives true.
                    bool bIsExistAlarmScheduleAlarm = (objAbility?._bSirenAlarmScheduleFlag == true
                            || objAbility?._bBlueRedAlarmScheduleFlag == true);
                    if (this._objWeekDateSelectEx == null && bIsExistAlarmScheduleAlarm)
                    {
                        // 如果存在声光报警或者声光报警调度的情况下，初始化推送配置的时间段
                        this._objWeekDateSelectEx = new WeekDateSelect(
                                this._objDevSetupParams._bUnsupportSeperateRecordAndDetectDate,
                                RowColumnBlockDataType.SupportBothHorzVert, WeekDateUIMode.HalfAnHour);
                    }
                }
                // Each page gets only the helpers it uses. The motion, sound, IO and auto-track
                // pages share the same _objWeekDateSelect instance.
                switch (nSetupMenu)
                {
                    case DeviceSetupMenu.SmartDetect:
                        this.SmartDetectGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.AutoTrack:
                        this.AutoTrackView.InitView(this._objDevParams,
                                ref this._objDevSetupParams, ref this._objWeekDateSelect);
                        break;
                    case DeviceSetupMenu.MotionDetect:
                        // Low-power devices use the activity page, which takes no sensitivity or
                        // week-time helpers.
                        if (!this._bIsLowPowerDevice)
                        {
                            this.MotionDetectGrid.InitView(this._objDevParams, ref this._objDevSetupParams,
                                    ref this._objDetectionSensitivity, ref this._objWeekDateSelect,
                                    ref this._objWeekDateSelectEx);
                        }
                        else
                        {
                            this.ActivityDetectGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        }
                        break;
                    case DeviceSetupMenu.SoundDetect:
                        this.SoundDetectGrid.InitView(this._objDevParams, ref this._objDevSetupParams,
                                ref this._objDetectionSensitivity, ref this._objWeekDateSelect,
                                ref this._objWeekDateSelectEx);
                        break;
                    case DeviceSetupMenu.IODetect:
                    // Both IO menus bind the same grid. HandleSettings later passes the menu value
                    // so the grid can tell them apart.
                    case DeviceSetupMenu.IODetectEx:
                        this.IODetectGrid.InitView(this._objDevParams, ref this._objDevSetupParams,
                                ref this._objWeekDateSelect);
                        break;
                    case DeviceSetupMenu.PIRArea:
                        this.PIRAreaCtrlView.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.AlarmLinkage:
                        this.AlarmLinkageView.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.AlarmPush:
                        this.AlarmPushView.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.LowPowerDevMac:
                        this.LowPowerDevMacGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Clears the sensitivity and week-time grids of the pages that have them. This runs before
        /// the page-specific Init calls in RefreshDeviceInfosSync so that selections from a
        /// previous device or page are not carried over.
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                this.MotionDetectGrid.ClearSensitivityView();
                this.SoundDetectGrid.ClearSensitivityView();
                this.MotionDetectGrid.ClearWeekSelectGrid();
                this.SoundDetectGrid.ClearWeekSelectGrid();
                this.IODetectGrid.ClearWeekSelectGrid();
                this.AutoTrackView.ClearWeekSelectGrid();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Lets child pages query the level mode through the static instance. With no instance,
        /// both outputs are false and the sensitivity object is left untouched.
        /// </summary>
        public static void GetDetectionParamInInit(ref DetectionSensitivity objDetectionSensitivity,
                out bool bIsShow3LevelSenstivity, out bool bCanSendPCAudioAlarm)
        {
            bIsShow3LevelSenstivity = false;
            bCanSendPCAudioAlarm = false;
            try
            {
                if (DetectSettingsView._objDeviceSettingsView == null)
                    return;
                DetectSettingsView._objDeviceSettingsView.GetDetectionParamAtInit(
                        ref objDetectionSensitivity, out bIsShow3LevelSenstivity, out bCanSendPCAudioAlarm);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Puts the sensitivity object into 3-level or 5-level mode and reports which one was
        /// chosen. It also reports whether PC audio alarm configuration can be sent.
        /// </summary>
        private void GetDetectionParamAtInit(ref DetectionSensitivity objDetectionSensitivity,
                out bool bIsShow3LevelSenstivity, out bool bCanSendPCAudioAlarm)
        {
            bIsShow3LevelSenstivity = false;
            bCanSendPCAudioAlarm = false;
            try
            {
                DevInfoInDb objDevInfoInDb = null;
                // The database record and the abilities are both required. Without either, the
                // method returns with both outputs false and the mode unchanged.
                this._objDevParams?.GetDevInfoInDb(ref objDevInfoInDb);
                if (objDevInfoInDb == null)
                    return;
                DeviceAbilities objAbility = null;
                this._objDevParams?.GetDeviceAbilities(ref objAbility);
                if (objAbility == null)
                    return;
                // A listed model value, or the _3LevelSensistivityNotDefault ability, selects
                // 3-level mode. For example, Model 7013 gives 3-level mode and true. An unlisted
                // model with the flag false gives 5-level mode and false.
                if (objDevInfoInDb.Model == 7018 ||
                        objDevInfoInDb.Model == 7017 ||
                        objDevInfoInDb.Model == 7015 ||
                        objDevInfoInDb.Model == 7013 ||
                        objDevInfoInDb.Model == 7008 ||
                        objDevInfoInDb.Model == 7007 ||
                        objDevInfoInDb.Model == 7006 ||
                        objAbility._3LevelSensistivityNotDefault == true)
                {
                    // If the caller passes a null sensitivity object, this throws. The exception
                    // is logged and both outputs stay false.
                    objDetectionSensitivity.Set3LevelMode();
                    bIsShow3LevelSenstivity = true;
                }
                else
                {
                    objDetectionSensitivity.Set5LevelMode();
                    bIsShow3LevelSenstivity = false;
                }
                // Reached only after a mode was set. An earlier return or exception leaves this
                // output false.
                bCanSendPCAudioAlarm = SetupWindowHelper.IsCanSendPCAudioAlarmConfig(ref this._objDevParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Assumes _objDevSetupParams was set in the constructor. If it is null, the
                // exception is logged and the grid visibility is not refreshed. One motion page shows:
                // the normal or the low-power one.
                this._objDevSetupParams._bIsUserControlLoaded = true;
                DialogHelper.RefreshUIVisibility(this.NormalDesignDetectGrid, !this._bIsLowPowerDevice, false, 0.4);
                DialogHelper.RefreshUIVisibility(this.LowPowerDevDesignDetectGrid, this._bIsLowPowerDevice);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Asks the module whether the current menu falls between DetectorSetting and
        /// DetectorSetting_End, and returns that page in nShowPage. If not, or on an exception, the
        /// page stays None and the result is false. Callers test nShowPage rather than the return
        /// value.
        /// </summary>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;
            try
            {
                DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.DetectorSetting,
                        DeviceSetupMenu.DetectorSetting_End, out nShowPage);
                if (nShowPage != DeviceSetupMenu.None)
                    return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }
        /// <summary>
        /// 保存配置的窗口进行调用
        /// </summary>
        public static void HandleSaveConfigs()
        {
            // Called from the save-configs path. The true argument makes DoSaveConfigs collect and
            // check UI values before queuing.
            try
            {
                if (DetectSettingsView._objDeviceSettingsView == null)
                    return;
                DetectSettingsView._objDeviceSettingsView.DoSaveConfigs(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// When bIsClickAtSaveBtn is true, it reads the current page's UI into the shared params,
        /// checks that a detection time is chosen where the page requires one, and queues a save.
        /// When false, it skips collection and checking and queues the save directly. A menu
        /// outside this view's range does nothing.
        /// </summary>
        private void DoSaveConfigs(bool bIsClickAtSaveBtn)
        {
            try
            {
                DeviceSetupMenu nCurrMenu;
                DetectSettingsView.IsSelfSetupMenu(out nCurrMenu);
                if (nCurrMenu == DeviceSetupMenu.None)
                    return;
                if (bIsClickAtSaveBtn == true)
                {
                    // 保存按钮被点击的配置保存接口，非此窗口数据也可能被保存，也可以由保存接口进行调用
                    this._objDevSetupParams._nOperateType = SetupOperateType.SaveConfig;
                    // bIsWeekSelectOutUI is reported by the page and asks for the empty-time
                    // check. bIsWeekSelectOutUI2 marks the menus whose week grid is copied from
                    // the shared selector.
                    bool bIsWeekSelectOutUI = false;         // 撤布防
                    bool bIsWeekSelectOutUI2 = false;        // 布防时间段
                    switch (nCurrMenu)
                    {
                        case DeviceSetupMenu.SmartDetect:
                            // Smart detect does not set bIsWeekSelectOutUI2, so neither the grid
                            // copy nor the empty-time check runs for it.
                            this.SmartDetectGrid.GetUICfgs(out bIsWeekSelectOutUI);
                            break;
                        case DeviceSetupMenu.AutoTrack:
                            bIsWeekSelectOutUI2 = true;
                            this.AutoTrackView.GetUICfgs(out bIsWeekSelectOutUI);
                            break;
                        case DeviceSetupMenu.MotionDetect:
                            // 移动侦测（布防，敏感度）
                            bIsWeekSelectOutUI2 = true;
                            if (!this._bIsLowPowerDevice)
                            {
                                // When the page's collection fails, the method returns without
                                // queuing. Any message is left to the page.
                                if (!this.MotionDetectGrid.GetUICfgs(out bIsWeekSelectOutUI))
                                    return;
                            }
                            else
                            {
                                if (!this.ActivityDetectGrid.GetUICfgs(out bIsWeekSelectOutUI))
                                    return;
                            }
                            break;
                        case DeviceSetupMenu.SoundDetect:
                            // 声音侦测（布防，敏感度, 撤防）
                            bIsWeekSelectOutUI2 = true;
                            this.SoundDetectGrid.GetUICfgs(out bIsWeekSelectOutUI);
                            break;
                        case DeviceSetupMenu.IODetect:
                            // IO布防（布防）
                            bIsWeekSelectOutUI2 = true;
                            this.IODetectGrid.GetUICfgs(out bIsWeekSelectOutUI);
                            break;
                        case DeviceSetupMenu.AlarmLinkage:
                            // 报警联动管理(报警输出，唤醒区域)
                            if (!this.AlarmLinkageView.GetAlarmLinkageUICfgs())
                                return;
                            break;
                        case DeviceSetupMenu.AlarmPush:
                            // 报警推送
                            if (!this.AlarmPushView.GetUICfgs())
                                return;
                            break;
                        case DeviceSetupMenu.PIRArea:
                            if (!this.PIRAreaCtrlView.HandleGetPirConfigsUI())
                                return;
                            break;
                        case DeviceSetupMenu.LowPowerDevMac:
                            if (!this.LowPowerDevMacGrid.GetUICfgs())
                                return;
                            break;
                        default:
                            break;
                    }
                    if (bIsWeekSelectOutUI2 == true)
                    {
                        /*保存操作的话，只保存移动侦测下时间面板的设置，撤布防的时间*/
                        long[] nCurrClickdAreas = this._objWeekDateSelect.GetClickedArea(false);
                        if (nCurrMenu == DeviceSetupMenu.MotionDetect)
                        {
                            this.MotionDetectGrid.SetWeekDateSelectedArea(ref nCurrClickdAreas);
                        }
                        else if (nCurrMenu == DeviceSetupMenu.SoundDetect)
                        {
                            this.SoundDetectGrid.SetWeekDateSelectedArea(ref nCurrClickdAreas);
                        }
                        else if (nCurrMenu == DeviceSetupMenu.IODetect)
                        {
                            this.IODetectGrid.SetWeekDateSelectedArea(ref nCurrClickdAreas);
                        }
                        else if (nCurrMenu == DeviceSetupMenu.AutoTrack)
                        {
                            this.AutoTrackView.SetWeekDateSelectedArea(ref nCurrClickdAreas);
                        }
                        // Any positive entry counts as a chosen time slot. For example, an
                        // all-zero array shows the "detect time not set" notice and returns
                        // without queuing.
                        if (bIsWeekSelectOutUI == true)
                        {
                            bool bIsHasClickTime = false;
                            foreach (long item in nCurrClickdAreas)
                            {
                                if (item > 0)
                                {
                                    bIsHasClickTime = true;
                                    break;
                                }
                            }
                            if (bIsHasClickTime == false)
                            {
                                // 时间选择框设置布防撤防时间默认为空，无数据，让他提示检测设置部分没有设置。
                                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask,
                                        LanguageDefines._objDetectTimeNotSet.ToString(), 0);
                                return;
                            }
                        }
                    }
                }
                // Queues with save true. With bIsClickAtSaveBtn false, execution reaches this line
                // directly.
                this.HandleTaskManagePatcher(nCurrMenu, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 从窗口的“设置”按钮进行调用
        /// </summary>
        public static void HandleClickSetupBtn()
        {
            // Called from the window's setup button. The false argument skips UI collection and
            // the empty-time check.
            try
            {
                if (DetectSettingsView._objDeviceSettingsView == null)
                    return;
                DetectSettingsView._objDeviceSettingsView.DoSaveConfigs(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 此方法是从外界调用的方式
        /// </summary>
        public static void HandleRefreshDeviceInfos()
        {
            // Lets other code refresh the current page through the static instance. Without an
            // instance it does nothing.
            try
            {
                if (DetectSettingsView._objDeviceSettingsView == null)
                    return;
                DetectSettingsView._objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Order matters here. InitView binds helpers and pages first, InitViewUI clears old grids
        /// next, the page Init calls rebuild them, and a get task is queued last. The close and
        /// save buttons are shown before the menu check, so they change even when the menu is not
        /// this view's.
        /// </summary>
        private void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule objDeviceModule = null;
                if ((objDeviceModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                    return;
                objDeviceModule._IsShowCloseBtn = true;
                objDeviceModule._IsShowSaveBtn = true;
                DetectSettingsView.IsSelfSetupMenu(out DeviceSetupMenu nCurrMenu);
                if (nCurrMenu == DeviceSetupMenu.None)
                    return;
                this.InitView(nCurrMenu);
                this.InitViewUI();
                // Hides the detection schedule panel on each refresh of these pages.
                if (objDeviceModule._IsShowDetectionSchedule == true)
                    objDeviceModule._IsShowDetectionSchedule = false;
                switch (nCurrMenu)
                {
                    case DeviceSetupMenu.MotionDetect:
                        this.MotionDetectGrid.InitSensitivityView();
                        this.MotionDetectGrid.InitWeekSelectGrid();
                        break;
                    case DeviceSetupMenu.SoundDetect:
                        this.SoundDetectGrid.InitSensitivityView();
                        this.SoundDetectGrid.InitWeekSelectGrid();
                        break;
                    case DeviceSetupMenu.IODetect:
                        this.IODetectGrid.InitWeekSelectGrid();
                        break;
                    case DeviceSetupMenu.AutoTrack:
                        this.AutoTrackView.InitWeekSelectGrid();
                        break;
                    case DeviceSetupMenu.AlarmPush:
                        break;
                    default:
                        break;
                }
                // Clears the shared selector after the pages have rebuilt their grids. The
                // null-conditional call covers a refresh where _objDevSetupParams was null and
                // InitView made no selector.
                this._objWeekDateSelect?.ClearAllSelected();
                // Queues a get, because bIsSave defaults to false. HandleSettings therefore runs
                // the read handlers.
                this.HandleTaskManagePatcher(nCurrMenu);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 设备信息更改时更新界面UI，读取设备接口
        /// </summary>
        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs when LoadOldDataType changes. The module decides from the params and the change
            // event whether device data may be read now. The failure reason is not used here.
            try
            {
                string strFailedReason = "";
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref strFailedReason,
                        ref this._objDevSetupParams, this._objDevParams, sender, e))
                    return;
                this.RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// The task body queued by HandleTaskManagePatcher. It reads the menu and the save flag
        /// from the shared params, runs the page's handler, and returns its result code. Pages that
        /// do not branch on the flag themselves decide get or set from the shared params.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";
            try
            {
                if (this._objDevSetupParams == null)
                    return (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.SmartDetect:
                        this.SmartDetectGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.AutoTrack:
                        this.AutoTrackView.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.MotionDetect:
                        if (!this._bIsLowPowerDevice)
                            this.MotionDetectGrid.HandleSetting(ref nResult, ref sNotification);
                        else
                            this.ActivityDetectGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.SoundDetect:
                        this.SoundDetectGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.IODetect:
                    case DeviceSetupMenu.IODetectEx:
                        /*需要获取两种状态保存页面的IO时间数据，界面左右选择太方便，不用交错这种方式，区分操作不同的IO
                        获取最近操作的IO状态，首先是先获取，然后是保存，数据没区分，不如设置和保存的时候区分来。*/
                        this.IODetectGrid.HandleSetting(nSetupMenuName, ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.AlarmLinkage:
                        // Alarm linkage and PIR choose between their get and set handlers here,
                        // using the save flag set just before queuing.
                        if (!this._objDevSetupParams._bIsSaveConfigs)
                            this.AlarmLinkageView.HandleGetAlarmLinkageInfos(ref nResult, ref sNotification);
                        else
                            this.AlarmLinkageView.HandleSetAlarmLinkageInfos(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.AlarmPush:
                        this.AlarmPushView.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.PIRArea:
                        if (!this._objDevSetupParams._bIsSaveConfigs)
                            this.PIRAreaCtrlView.HandleGetPirInfos(ref nResult, ref sNotification);
                        else
                            this.PIRAreaCtrlView.HandleSetPirInfos(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.LowPowerDevMac:
                        this.LowPowerDevMacGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    default:
                        break;
                }
                // A notification text wins over the result code. For example, a failing nResult
                // with an empty text shows the translated SDK error, while a non-empty text shows
                // only the text.
                if (sNotification.Length > 0 || nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    // The notice is raised through Dispatcher.Invoke, which waits for the UI
                    // thread. The lambda reads the captured locals after the handler has filled
                    // them.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification, 0);
                        }
                        else if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, nResult, 0);
                        }
                    });
                }
            }
            catch (Exception exa)
            {
                ExceptionHelper.ExceptionParser(false, ref exa, true);
            }
            // This is a separate try, so the wait mask is removed even when the page handler
            // threw. In that case nResult still holds its last value.
            try
            {
                IPCSetupContentView.RemoveWaitAWhileMask(this._objDevSetupParams._bIsSaveConfigs, nResult, 0);
            }
            catch (Exception exa)
            {
                ExceptionHelper.ExceptionParser(false, ref exa, true);
            }
            return nResult;
        }

        /// <summary>
        /// Static forwarder used by child pages to queue a get or save for a menu. It does nothing
        /// without an instance.
        /// </summary>
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                if (DetectSettingsView._objDeviceSettingsView == null)
                    return;
                DetectSettingsView._objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Records the menu and the save flag on the shared params, shows the wait mask, and queues
        /// HandleSettings. It returns early when params are missing or the setup window has quit.
        /// </summary>
        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                if (this._objDevSetupParams == null || SetupWindowHelperEx.CheckIfSetupQuited())
                    return;
                // Both fields must be set before queuing, because HandleSettings and the child
                // handlers read them when the task runs.
                this._objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                this._objDevSetupParams._bIsSaveConfigs = bIsSave;
                // The mask shown here is removed by RemoveWaitAWhileMask at the end of
                // HandleSettings.
                IPCSetupContentView.SetWaitAWhileMask(false, true, 0);
                /*如果不是保存操作，那么表示是其他时机调用的获取操作，获取的时候只获取对应界面的数据，去掉其他无意义调用
                ，在保存操作里面，同时需要保存当前界面和移动侦测界面的配置。*/
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, this.HandleSettings);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

/*
 * Drives the NVR application settings page: it prepares the child setting grids, fetches a page's
 * configuration from the device, and saves the page's edited values back to it. Static entry
 * points pass refresh, save, clear and dispatch requests to the one registered instance. Each
 * request first finds which NVR application page is showing, then checks that the channel is
 * ready. Save requests also gather the values from the UI. A business task is then queued whose
 * callback, HandleSettings, runs that page's device handler. The callback reports any error
 * through the UI dispatcher and then removes the wait mask. Device parameters, setup parameters,
 * the channel list and the week-date selectors are shared by reference with the child grids.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CynoNia.Model.TaskDispatcher;
using EvraVia.Views.DeviceInfoRelated;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.DIYUserControls;


namespace EvraVia.Views.DeviceSetup.NVRSetupViews
{
    /// <summary>
    /// Interaction logic for ApplicationSettingsView.xaml
    /// </summary>
    public partial class ApplicationSettingsView
    {
        #region Property

        /// <summary>
        /// The constructor sets this to the instance it builds. The static entry points forward
        /// their calls to it and do nothing when it is null. GetSelectedNVRChan calls through it
        /// directly, so a null here ends in its exception handler, and that method returns false.
        /// </summary>
        public static ApplicationSettingsView _objDeviceSettingsView;
        /// <summary>
        /// Device parameters from the setup window. They supply the unique key, the channel count,
        /// the operate channel and the base infos used by the channel checks.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Setup state that is handed by reference to most child grids. It carries the init, loaded
        /// and save flags, the operation type and the current menu for each request.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Set only in the constructor, and only when device parameters exist. While it is null,
        /// CheckIfChannelHasIPCUI refuses every per-channel page.
        /// </summary>
        private readonly NVRDeviceInfoWnd _objNVRDevInfoWnd = null;
        /// <summary>
        /// Built once in InitView and passed by reference to both VideoAlarmGrid and
        /// MotionDetectGrid. Its clicked area is the time selection that the save step checks for
        /// those pages.
        /// </summary>
        private WeekDateSelect _objWeekDateSelect;        // motion detect and video alarm use same week-date control
        /// <summary>
        /// Built once in InitView for whichever schedule record grid is visible. Its clicked area
        /// is the selection checked when a schedule is saved.
        /// </summary>
        private WeekDateSelect _objScheduleRecordWeekDateSelect;    // schedule record

        /// <summary>
        /// Channels of the recorder, shared with the child views' channel lists
        /// </summary>
        private ObservableCollection<NVRChannelInfos> _dicNVRChannels;
        #endregion

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        public ApplicationSettingsView()
        {
            // Created before InitializeComponent so it exists before any grid can bind to it.
            // InitView fills it with one entry per device channel.
            _dicNVRChannels = new ObservableCollection<NVRChannelInfos>();
            InitializeComponent();
            try
            {
                // Both setup objects come from the setup window. The device's unique key is then
                // used to find the matching NVR info window.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);
                if (_objDevParams != null)
                {
                    _objNVRDevInfoWnd = ViewsModule.DeviceUIModule.LiveDevListModule.GetNVRDeviceInfoWnd(_objDevParams._sDevUniqueKey);
                }
                // Registered only after the lookups above succeed. If they throw, the static entry
                // points keep their previous target.
                _objDeviceSettingsView = this;
                DeviceSetupModule objDevSetupModule;

                // The DataContext is bound only when a setup module exists. Otherwise the view has
                // no data context.
                if ((objDevSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                {
                    DataContext = objDevSetupModule;
                }
                // The returned block type is discarded here. InitView calls the same helper again
                // and uses its result to build the week-date selectors.
                DeviceHelper.GetRowColumnBlockDataType(ref _objDevParams, ref _objDevSetupParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// UserControlLoaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Marks the control as loaded in the shared setup state. If the setup params are
                // null, the exception is caught and logged by the handler below.
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Handle Save Configurations
        /// </summary>
        public static void HandleSaveConfigs()
        {
            try
            {
                // Without a registered instance there is no page to save.
                if (_objDeviceSettingsView == null)
                {
                    return;
                }

                _objDeviceSettingsView.HandleSaveConfigsUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Refresh Device Infos UI
        /// </summary>
        private void RefreshDeviceInfosUI()
        {
            try
            {
                DeviceSetupModule objDevSetupModule;

                // Without a setup module, nothing is initialised or fetched.
                if ((objDevSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return;
                }

                // The page must fall within this view's menu range. Otherwise the refresh belongs
                // to another view and stops here.
                if (!IsSelfSetupMenu(out DeviceSetupMenu nShowPage))
                {
                    return;
                }
                // Init view
                InitView();
                // The Save button is enabled before the per-page checks, so it stays visible even
                // if a check below stops the fetch.
                objDevSetupModule._IsShowSaveBtn = true;

                string sNotification = string.Empty;
                // Runs the precheck for the pages that have one. When a boolean check fails, the
                // fetch stops. The schedule and video alarm prechecks are run, but their results
                // are ignored. Other alarm, HDD alarm, smart record and channel selection pages
                // skip the precheck and go straight to the fetch.
                switch (nShowPage)
                {
                    case DeviceSetupMenu.NVROSD:
                        if (!ScreenDisplayGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage, ref sNotification))
                        {
                            return;
                        }
                        break;
                    case DeviceSetupMenu.NVRDetection:
                        if (!MotionDetectGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage))
                        {
                            return;
                        }
                        break;
                    case DeviceSetupMenu.NVRSchedule:
                        if (_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate)
                        {
                            OldScheduleRecordGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage);
                        }
                        else
                        {
                            ScheduleRecordGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage);
                        }
                        break;
                    case DeviceSetupMenu.NVRVideoAlarm:
                        VideoAlarmGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage);
                        break;
                    case DeviceSetupMenu.NVRVideoEncode:
                        if (!VideoEncodeGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage, ref sNotification))
                        {
                            return;
                        }
                        break;
                    case DeviceSetupMenu.NVRChanColorAdjust:
                        if (!ColorAdjustGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage, ref sNotification))
                        {
                            return;
                        }
                        break;
                    case DeviceSetupMenu.NVRIRLED:
                        if (!LightCtrlGrid.CheckNVRChanInfosBeforeGetConfigsUI(nShowPage, ref sNotification))
                        {
                            return;
                        }
                        break;
                }

                // Marks the request as a read. The dispatch below passes bIsSave as false, so
                // HandleSettings fetches rather than writes.
                _objDevSetupParams._nOperateType = SetupOperateType.GetConfig;
                HandleTaskManagePatcher(nShowPage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Handle Save Configs UI
        /// </summary>
        private void HandleSaveConfigsUI()
        {
            try
            {
                // The same page gate as the refresh path. A page outside this view's range saves
                // nothing.
                if (!IsSelfSetupMenu(out DeviceSetupMenu nShowPage))
                {
                    return;
                }

                string sNotification = string.Empty;
                // Nothing in this method changes this flag, so the dispatch at the end runs
                // whenever every earlier check passes.
                bool bIsTaskManagePatcher = true;
                // The schedule page sets this to true directly. The motion detection, video alarm
                // and old schedule grids may set it through their ref parameter.
                bool bIsNeedCheckDate = false;
                long[] lSelectedDatas = null;

                // For the five per-channel pages, this stops the save and shows a notice when the
                // operate channel has no online IPC. Other pages pass this check, and the channel
                // info output is discarded.
                if (!CheckIfChannelHasIPCUI(nShowPage, ref sNotification, out _))
                {
                    return;
                }
                switch (nShowPage)
                {
                    case DeviceSetupMenu.NVRDetection:
                        // The grid decides whether a time selection is required. The week
                        // selection is read from the shared selector whatever the grid decides.
                        MotionDetectGrid.GetMotionDetectionUICfgs(ref bIsNeedCheckDate);
                        lSelectedDatas = _objWeekDateSelect.GetClickedArea(false);
                        break;
                    case DeviceSetupMenu.NVROSD:
                        if (!ScreenDisplayGrid.GetOsdCfgsUI(ref sNotification))
                        {
                            return;
                        }

                        break;
                    case DeviceSetupMenu.NVRSchedule:
                        // A schedule needs a time selection by default. The old grid receives the
                        // flag by reference and may change it, while the new grid leaves it true.
                        bIsNeedCheckDate = true;
                        if (_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate)
                        {
                            OldScheduleRecordGrid.GetRecordSchedulesUICfgs(ref bIsNeedCheckDate);
                            lSelectedDatas = _objScheduleRecordWeekDateSelect.GetClickedArea(false);
                        }
                        else
                        {
                            ScheduleRecordGrid.GetRecordSchedulesUICfgs();
                            lSelectedDatas = _objScheduleRecordWeekDateSelect.GetClickedArea(false);
                        }
                        break;
                    // The other alarm and HDD alarm pages have no week data. A failed gather stops
                    // the save, and otherwise they skip the date check.
                    case DeviceSetupMenu.NVROtherAlarm:
                        if (!OtherAlarmGrid.GetOtherAlarmUICfgs())
                        {
                            return;
                        }

                        break;
                    case DeviceSetupMenu.NVRHDDAlarm:
                        if (!HDDAlarmGrid.GetHDDAlarmUICfgs())
                        {
                            return;
                        }

                        break;
                    case DeviceSetupMenu.NVRVideoAlarm:
                        // A failed gather returns before the week selection is read. The date flag
                        // set by the grid then decides whether that selection is checked.
                        if (!VideoAlarmGrid.GetVideoAlarmUICfgs(ref bIsNeedCheckDate))
                        {
                            return;
                        }

                        lSelectedDatas = _objWeekDateSelect.GetClickedArea(false);
                        break;
                    case DeviceSetupMenu.NVRVideoEncode:
                        if (!VideoEncodeGrid.GetVideoEncodeUICfgs())
                        {
                            return;
                        }
                        break;
                    case DeviceSetupMenu.NVRIRLED:
                        if (!LightCtrlGrid.GetUICfgs())
                        {
                            return;
                        }
                        break;
                }

                // Notify status
                if (bIsNeedCheckDate)
                {
                    bool bIsHasIncludeData = false;
                    // Any positive entry counts as a selected time. For example, {0, 0, 5} is
                    // accepted at the third entry. Entries that are zero or negative are treated
                    // as unselected.
                    foreach (long nValue in lSelectedDatas)
                    {
                        if (0 >= nValue) { continue; }
                        bIsHasIncludeData = true;
                        break;
                    }

                    if (!bIsHasIncludeData)
                    {
                        // An empty selection on the detection page shows the detection-time
                        // message. The schedule and video alarm pages show the record no-date
                        // message. In every case nothing is sent to the device.
                        if (nShowPage == DeviceSetupMenu.NVRDetection)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objDetectTimeNotSet.ToString());
                        }
                        else
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objRecordSetWithNoDate.ToString());
                        }
                        return;
                    }
                }

                if (bIsTaskManagePatcher)
                {  // TaskManagePatcher
                    // Passing true records this as a save, so HandleSettings writes the values and
                    // the mask removal knows a save was done.
                    HandleTaskManagePatcher(nShowPage, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Handle Refresh Device Infos
        /// </summary>
        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                // Without a registered instance there is nothing to refresh.
                if (_objDeviceSettingsView == null)
                {
                    return;
                }

                _objDeviceSettingsView.RefreshDeviceInfosUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Whether Is Self Setup Menu
        /// </summary>
        /// <param name="nShowPage"></param>
        /// <returns></returns>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            // Pre-set to 0 so that, if the lookup throws, the caller gets false and page 0.
            nShowPage = 0;
            try
            {
                nShowPage = DeviceSetupModule.GetNVRShowingMenu(DeviceSetupMenu.NVRApplication, DeviceSetupMenu.NVRApplication_End);
                // Zero means no menu within this view's range is currently showing.
                if (0 != nShowPage)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// Handle Device Infos
        /// </summary>
        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sNotification = string.Empty;
                // Check if it is permit to get device infos
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sNotification, ref _objDevSetupParams, _objDevParams, sender, e))
                {
                    return;
                }

                // Runs only after the setup module allows it. The module can refuse for reasons it
                // reports through sNotification.
                RefreshDeviceInfosUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// clear week date container
        /// </summary>
        public static void ClearWeekDateContainer()
        {
            try
            {
                if (_objDeviceSettingsView == null)
                {
                    return;
                }

                _objDeviceSettingsView.HandleClearWeekDateContainer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// HandleClearWeekDateContainer
        /// </summary>
        private void HandleClearWeekDateContainer()
        {
            try
            {
                // Motion detection and video alarm share _objWeekDateSelect, but each grid clears
                // its own container.
                MotionDetectGrid.ClearWeekDateContainer();

                // The same flag that InitView used picks which schedule grid to clear, so only the
                // grid actually in use is cleared.
                if (_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate)
                {
                    OldScheduleRecordGrid.ClearWeekDateContainer();
                }
                else
                {
                    ScheduleRecordGrid.ClearWeekDateContainer();
                }

                VideoAlarmGrid.ClearWeekDateContainer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 5.10.	BusinessTypes：Handle business logic
        /// </summary>
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                // Without a registered instance the request is dropped, and no mask is shown.
                if (_objDeviceSettingsView == null)
                {
                    return;
                }

                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 5.10.	BusinessTypes：Handle business logic
        /// </summary>
        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                // Nothing is queued, and no wait mask is shown, when setup params are missing or
                // the setup window is quitting.
                if (_objDevSetupParams == null || SetupWindowHelperEx.CheckIfSetupQuited())
                {
                    return;
                }
                // The menu and the save flag are stored in the shared setup state before the task
                // is queued. HandleSettings later reads the save flag when it removes the mask.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                _objDevSetupParams._bIsSaveConfigs = bIsSave;
                // The wait mask goes up before the task is queued. HandleSettings removes it when
                // it finishes.
                NVRSetupContentView.SetWaitAWhileMask(false, true, 0);

                // The menu value, cast to int, keys the queued task. HandleSettings is the
                // callback, and it receives a cancellation token and the menu.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// HandleSettings
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="nSetupMenuName"></param>
        /// <returns></returns>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            // Zero means success. Pages not listed in the switch keep 0 and an empty notice, so
            // for them only the mask is removed.
            int nResult = 0;
            string sNotification = string.Empty;
            try
            {
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.NVRDetection:
                        MotionDetectGrid.HandleMotionDetectSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVROSD:
                        ScreenDisplayGrid.HandleOSDSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVROtherAlarm:
                        OtherAlarmGrid.HandleOtherAlarmSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRHDDAlarm:
                        HDDAlarmGrid.HandleHDDAlarmSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRVideoAlarm:
                        VideoAlarmGrid.HandleVideoAlarmSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRVideoEncode:
                        VideoEncodeGrid.HandleVideoEncoderSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRRecord:
                        SmartRecordGrid.HandleIntelligetRecordSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRSchedule:
                        if (_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate)
                        {
                            OldScheduleRecordGrid.HandleScheduleRecordSetting(ref nResult, ref sNotification);
                        }
                        else
                        {
                            ScheduleRecordGrid.HandleScheduleRecordSetting(ref nResult, ref sNotification);
                        }
                        break;
                    case DeviceSetupMenu.NVRChannelSelection:
                        RadioChanSelectGrid.HandleChannelSelectionSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRChanColorAdjust:
                        ColorAdjustGrid.HandleColorAdjustmentSettings(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRIRLED:
                        LightCtrlGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                }

                // Notification status handler
                if (0 < sNotification.Length
                    || 0 != nResult)
                {
                    // Messages are shown through the view's Dispatcher. A text notice takes
                    // priority over the SDK code. For example, a notice together with result -3
                    // shows only the notice.
                    Dispatcher.Invoke(() =>
                            {
                                if (0 < sNotification.Length)
                                {
                                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                                    return;
                                }

                                if (0 != nResult)
                                {
                                    NotificationViewModule.TranslateSDKErrorToNotify((int)VMSTaskType.SetupTask, nResult);
                                }
                            }
                    );
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // A separate try block, so the mask is removed even if the page handler threw. In that
            // case nResult holds whatever was set before the exception.
            try
            {
                // Receives the save flag stored by HandleTaskManagePatcher and the handler's
                // result code.
                NVRSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams._bIsSaveConfigs, nResult);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // The result code is returned to the task dispatcher. Zero means success.
            return nResult;
        }

        /// <summary>
        /// Load Cfgs UI
        /// </summary>
        private void InitView()
        {
            try
            {
                // Without setup params, no grid is initialised.
                if (_objDevSetupParams == null)
                {
                    return;
                }

                // Initialisation runs once for each setup params object. The flag is set before
                // any building, so an exception partway through is not retried on the next
                // refresh.
                if (_objDevSetupParams._bIsInitedView)
                {
                    return;
                }
                _objDevSetupParams._bIsInitedView = true;

                // Rebulid Week-Date UI Container
                RowColumnBlockDataType nRowColumnBlockDataType = DeviceHelper.GetRowColumnBlockDataType(ref _objDevParams, ref _objDevSetupParams);

                if (_objWeekDateSelect == null)
                {
                    // An ALVOVIA_DEV_NVR device uses one-hour cells, and any other device type
                    // uses half-hour cells.
                    _objWeekDateSelect = _objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR
                        ? new WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, nRowColumnBlockDataType, WeekDateUIMode.AnHour)
                        : new WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, nRowColumnBlockDataType, WeekDateUIMode.HalfAnHour);
                }

                if (_objScheduleRecordWeekDateSelect == null)
                {
                    // VMSV2 devices get a Bools grid with one-hour cells whatever block type was
                    // computed. Others use that block type with half-hour cells.
                    if (_objDevSetupParams._nDevSDKType == DevSDKType.VMSV2)
                    {
                        _objScheduleRecordWeekDateSelect = new WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, RowColumnBlockDataType.Bools, WeekDateUIMode.AnHour);
                    }
                    else
                    {
                        _objScheduleRecordWeekDateSelect = new WeekDateSelect(_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, nRowColumnBlockDataType, WeekDateUIMode.HalfAnHour);
                    }
                }

                // Each channel gets a zero-based index and a one-based label. For example, index 0
                // is shown as "1".
                for (int nIndex = 0; nIndex < _objDevParams._objDeviceInfo._objBaseInfos.GetDevChannels(); nIndex++)
                {
                    var objEle = new NVRChannelInfos { ChannelIndex = nIndex, ShowChannel = (nIndex + 1).ToString() };
                    _dicNVRChannels.Add(objEle);
                }

                // Grids that take the channel list share this one collection by reference, so all
                // channel lists show the same entries.
                ColorAdjustGrid.InitView(_objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
                OtherAlarmGrid.InitView(_objDevParams, ref _objDevSetupParams);
                HDDAlarmGrid.InitView(_objDevParams, ref _objDevSetupParams);
                VideoAlarmGrid.InitView(ref _objWeekDateSelect, _objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
                SmartRecordGrid.InitView(_objDevParams, ref _objDevSetupParams);

                // Schedule Record
                DialogHelper.RefreshUIVisibility(ScheduleRecordGrid, !_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate);
                // Only the schedule grid that matches the device's flag is initialised. The new
                // grid is hidden when the flag is set.
                if (_objDevSetupParams._bUnsupportSeperateRecordAndDetectDate)
                {
                    OldScheduleRecordGrid.InitView(ref _objScheduleRecordWeekDateSelect, _objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
                }
                else
                {
                    ScheduleRecordGrid.InitView(ref _objScheduleRecordWeekDateSelect, _objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
                }
                VideoEncodeGrid.InitView(_objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
                ScreenDisplayGrid.InitView(_objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
                RadioChanSelectGrid.InitView(_objDevParams, ref _objDevSetupParams);
                MotionDetectGrid.InitView(ref _objWeekDateSelect, _objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
                LightCtrlGrid.InitView(_objDevParams, ref _objDevSetupParams, ref _dicNVRChannels);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Get Selected NVR Channel
        /// </summary>
        /// <param name="sNotification"></param>
        /// <param name="objNVRChannelInfo"></param>
        /// <returns></returns>
        public static bool GetSelectedNVRChan(int nChannel, DeviceSetupMenu nShowPage, ref string sNotification, out NVRChannelInfo objNVRChannelInfo)
        {
            bool bIsPermitToGetInfos = false;
            objNVRChannelInfo = null;

            try
            {
                // Forwards the call to the registered instance, which selects the channel and then
                // checks it.
                bIsPermitToGetInfos = _objDeviceSettingsView.GetSelectedNVRChanUI(nChannel, nShowPage, ref sNotification, out objNVRChannelInfo);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsPermitToGetInfos;
        }

	    /// <summary>
        /// GetSelectedNVRChanUI
        /// </summary>
        /// <param name="nChannel"></param>
        /// <param name="sNotification"></param>
        /// <param name="objNVRChannelInfo"></param>
        /// <returns></returns>
        private bool GetSelectedNVRChanUI(int nChannel, DeviceSetupMenu nShowPage, ref string sNotification, out NVRChannelInfo objNVRChannelInfo)
        {
            bool bIsPermitToGetInfos = false;
            objNVRChannelInfo = null;

            try
            {
                // The channel is used only when the channel list exists and the index is below 64.
                // For example, 5 stays 5, while 70 falls back to 0.
                _objDevParams.SetDevChan(_dicNVRChannels != null && 64 > nChannel ? nChannel : 0);
                // The check reads the device's operate channel, which is the value just set above.
                bIsPermitToGetInfos = CheckIfChannelHasIPCUI(nShowPage, ref sNotification, out objNVRChannelInfo);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsPermitToGetInfos;
        }

        /// <summary>
        /// Check If Channel Has IPC
        /// </summary>
        /// <param name="nShowPage"></param>
        /// <param name="sNotification"></param>
        /// <param name="objNVRChannelInfo"></param>
        /// <returns></returns>
        private bool CheckIfChannelHasIPCUI(DeviceSetupMenu nShowPage, ref string sNotification, out NVRChannelInfo objNVRChannelInfo)
        {
            bool bIsPermitToGetInfos = false;
            objNVRChannelInfo = null;

            try
            {
                BaseInfosFromDev objDevBaseInfose = null; 
                // When there are no device params or no base infos, objDevBaseInfose stays null.
                _objDevParams?.GetBaseInfosFromDev(ref objDevBaseInfose);
                // With null base infos, the null-conditional skips the call and its argument, so
                // the channel info is null and _nOperateChannel is never read.
                objNVRChannelInfo = objDevBaseInfose?.GetNVRChanInfos(_objDevParams._nOperateChannel);

                // Channel no ipc-cam channel
                if (nShowPage == DeviceSetupMenu.NVRDetection
                    || nShowPage == DeviceSetupMenu.NVROSD
                    || nShowPage == DeviceSetupMenu.NVRVideoEncode
                    || nShowPage == DeviceSetupMenu.NVRChanColorAdjust
                    || nShowPage == DeviceSetupMenu.NVRIRLED)
                {
                    // A missing info window, missing channel info or offline camera (online equal
                    // to 0) blocks these pages. The notice is stored in sNotification and shown
                    // right away.
                    if (_objNVRDevInfoWnd == null || objNVRChannelInfo == null || objNVRChannelInfo.online == 0)
                    {
                        sNotification = LanguageDefines._objNVRChanNoIPC.ToString();
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                        return bIsPermitToGetInfos;
                    }
                }

                // Pages outside the per-channel set pass without any channel check.
                bIsPermitToGetInfos = true;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsPermitToGetInfos;
        }

        #endregion
    }
}

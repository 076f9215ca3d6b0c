/*
 * A WPF control that queries a device's logs by type, channel, date and time window, and pages
 * through the results ten entries at a time. InitView stores the device parameters and a whole-day
 * default request, then fills the channel list and time pickers on the dispatcher. The search,
 * previous, next and go-to handlers move the page counters shared on DeviceSetupModule and turn
 * them into _nLogPageSearchIndex. GetNVRLogConfigUI then copies the UI choices into the request,
 * and DeviceManagerView.DoTaskManagePatcher receives the task. HandleDeviceLogs asks
 * DevSetBasicBusiness for the logs, recomputes the page total and fills the collection the grid is
 * bound to.
 */
using IVYAppSkin.Controls.Button;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.DevManagerChildViews
{
    /// <summary>
    /// DevLogs.xaml 的交互逻辑
    /// </summary>
    public partial class IPCLogs : UserControl
    {
        /// <summary>
        /// Request object reused across every query and changed in place. It carries the time
        /// window, log type, channel, page and page size.
        /// </summary>
        private NVRLogReqParams _objNVRLogParams = new NVRLogReqParams();
        /// <summary>
        /// Log type chosen by the radio buttons at the last search. GetLogSearchTypeUI compares it
        /// with the request's logType to decide whether paging must restart.
        /// </summary>
        private NVRLogSearchType _nCurrentLogSearchType = NVRLogSearchType.AllLogs;
        /// <summary>
        /// Start of the last queried window, stored after UTC conversion. A different value on the
        /// next search resets paging.
        /// </summary>
        private DateTime _objLastQueryBTime = DateTime.Now;
        /// <summary>
        /// End of the last queried window, stored after UTC conversion. A different value on the
        /// next search resets paging.
        /// </summary>
        private DateTime _objLastQueryETime = DateTime.Now;
        /// <summary>
        /// Page number sent to the device. For ALVOVIA_DEV_NVR it starts at 1. For other types it
        /// starts at 0, and HandleSearchDevLogs raises it to 1 for IPC devices.
        /// </summary>
        private int _nLogPageSearchIndex = 0;
        /// <summary>
        /// Device parameters given to InitView. It is null until InitView runs, and the UI setup
        /// reads its channel count.
        /// </summary>
        private SetupViewDevParams _objDevParams = null;
        /// <summary>
        /// Shared setup parameters given to InitView. The SDK-defined device type is read from here
        /// to choose page numbering and channel encoding.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;

        public IPCLogs()
        {
            try
            {                
                // Failures are passed to ExceptionHelper instead of being thrown, here and in
                // every other method.
                InitializeComponent();                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Must be called before the control is used. The UI setup and queries read the two
        /// parameter fields this method stores.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                this._objDevParams = objDevParams;
                this._objDevSetupParams = objSetupViewCommonParams;
                if (_objNVRLogParams != null)
                {
                    ulong nStartT, nEndT;
                    // The default request covers today from 00:00:00 to 23:59:59, which is 24
                    // hours minus one second after midnight.
                    nStartT = TimeHelper.TransformTimeTo1970Secs(DateTime.Now.Date);
                    nEndT = TimeHelper.TransformTimeTo1970Secs(DateTime.Now.Date.AddHours(24).AddSeconds(-1));
                    _objNVRLogParams.startTime  = (long)nStartT;
                    _objNVRLogParams.endTime    = (long)nEndT;
                    _objNVRLogParams.logType    = (int)NVRLogSearchType.AllLogs;
                }
                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitViewUI()
        {
            try
            {
                // Runs on the grid's dispatcher because it builds bound collections and sets
                // control state.
                DeviceLogs.Dispatcher.Invoke(() =>
                {
                    // Entry 0 is an aggregate entry, and entries 1..N are the channels, so the
                    // loop runs to N inclusive. For example, 4 channels give 5 entries, indexed 0
                    // to 4.
                    for (int nIndex = 0; nIndex <= _objDevParams._objDeviceInfo._objBaseInfos.GetDevChannels(); nIndex++)
                    {
                        NVRChannelInfos obj = new NVRChannelInfos
                        {
                            ChannelIndex = nIndex,
                            ShowChannel = nIndex == 0 ? (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR ? LanguageDefines._objNVRName + "" : LanguageDefines._objAllChannel + "") : nIndex + "",
                        };
                        _dicNVRChannels.Add(obj);
                    }
                    // InitTimeRelated must run before InitLogView. Otherwise the 23:59:59 end time
                    // set in InitLogView would be reset to index 0.
                    InitTimeRelated();
                    InitLogView();                    
                    DeviceLogs.ItemsSource = _dicLogsList;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitTimeRelated()
        {
            try
            {
                // Every hour, minute and second combo starts at index 0. GetNVRLogConfigUI later
                // uses the selected indexes directly as the time fields.
                STimeHourList.ItemsSource = CommonDictionary._dic0To23Number;
                STimeHourList.SelectedValuePath = "Key";
                STimeHourList.DisplayMemberPath = "Value";
                STimeHourList.SelectedIndex = 0;

                ETimeHourList.ItemsSource = CommonDictionary._dic0To23Number;
                ETimeHourList.SelectedValuePath = "Key";
                ETimeHourList.DisplayMemberPath = "Value";
                ETimeHourList.SelectedIndex = 0;

                STimeMinuteList.ItemsSource = CommonDictionary._dic0To59Number;
                STimeMinuteList.SelectedValuePath = "Key";
                STimeMinuteList.DisplayMemberPath = "Value";
                STimeMinuteList.SelectedIndex = 0;

                ETimeMinuteList.ItemsSource = CommonDictionary._dic0To59Number;
                ETimeMinuteList.SelectedValuePath = "Key";
                ETimeMinuteList.DisplayMemberPath = "Value";
                ETimeMinuteList.SelectedIndex = 0;

                STimeSecondList.ItemsSource = CommonDictionary._dic0To59Number;
                STimeSecondList.SelectedValuePath = "Key";
                STimeSecondList.DisplayMemberPath = "Value";
                STimeSecondList.SelectedIndex = 0;

                ETimeSecondList.ItemsSource = CommonDictionary._dic0To59Number;
                ETimeSecondList.SelectedValuePath = "Key";
                ETimeSecondList.DisplayMemberPath = "Value";
                ETimeSecondList.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        
        /// <summary>
        /// Rows shown in DeviceLogs. It is cleared before each query in GetNVRLogConfigUI and
        /// filled by FillNVRLogsToUISource.
        /// </summary>
        private ObservableCollection<IPCLogInfos> _dicLogsList = new ObservableCollection<IPCLogInfos>();
        /// <summary>
        /// Source of the channel combo. Its index maps to the request channel in GetNVRLogConfigUI.
        /// </summary>
        private ObservableCollection<NVRChannelInfos> _dicNVRChannels = new ObservableCollection<NVRChannelInfos>();

        /// <summary>
        /// Public entry point for the log query task. It returns the same status code that
        /// HandleSearchDevLogs writes into nResult.
        /// </summary>
        public int HandleDeviceLogs(ref int nResult, ref string sNotification)
        {
            try
            {
                HandleSearchDevLogs(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        private void HandleShowPrePageLog(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // GotoPrePageBtn is only enabled when the current page is above 1, so this step
                // normally lands on page 1 or higher.
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage -= 1;
                RefreshSearchLogBtnUI(false);
                HandleSearchLogs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void GetLogSearchTypeUI()
        {
            try
            {
                // This runs before the radio buttons are read. If the remembered type and the
                // request's type disagree, the shared page info is reset.
                if (_nCurrentLogSearchType != (NVRLogSearchType)_objNVRLogParams.logType)
                {
                    DeviceSetupModule._objDeviceSetupModule.ResetLogPageInfos();
                }
                if (AlarmLogs.IsChecked == true)
                {
                    _nCurrentLogSearchType = NVRLogSearchType.AlarmLogs;
                }
                else if (OperationLogs.IsChecked == true)
                {
                    _nCurrentLogSearchType = NVRLogSearchType.OperationLogs;
                }
                else if (SystemLogs.IsChecked == true)
                {
                    _nCurrentLogSearchType = NVRLogSearchType.SystemLogs;
                }
                else
                {
                    _nCurrentLogSearchType = NVRLogSearchType.AllLogs;
                }
                // The type is written back into the request so the next call sees both values
                // agree.
                _objNVRLogParams.logType = (int)_nCurrentLogSearchType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void RefreshSearchLogBtnUI(bool bIsClickSearch)
        {
            try
            {
                GetLogSearchTypeUI();
                // Clamps the shared page to the total. For example, page 4 of 3 becomes 3. With a
                // total of 0 the page becomes 0, and the NVR branch below raises it to 1.
                if (DeviceSetupModule._objDeviceSetupModule._LogCurrentPage >= DeviceSetupModule._objDeviceSetupModule._LogTotalPages)
                {
                    DeviceSetupModule._objDeviceSetupModule._LogCurrentPage = DeviceSetupModule._objDeviceSetupModule._LogTotalPages;
                }
                if (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    // ALVOVIA_DEV_NVR devices use 1-based pages, so the current page is sent as-is
                    // with a minimum of 1.
                    _nLogPageSearchIndex = (int)DeviceSetupModule._objDeviceSetupModule._LogCurrentPage;
                    if (_nLogPageSearchIndex <= 0)
                    {
                        DeviceSetupModule._objDeviceSetupModule._LogCurrentPage = 1;
                        _nLogPageSearchIndex = 1;
                    }
                }
                else
                {
                    // Other device types use 0-based pages. For example, shared page 3 becomes
                    // index 2, and page 0 or 1 gives 0.
                    _nLogPageSearchIndex = (int)DeviceSetupModule._objDeviceSetupModule._LogCurrentPage - 1;
                    if (_nLogPageSearchIndex <= 0)
                    {
                        _nLogPageSearchIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ResetLogQueryResultsUI()
        {
            try
            {
                // Hides the results grid and returns the page counter and go-to box to page 1.
                DialogHelper.RefreshUIVisibility(LogQueryInfosGrid, false);
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage = 1;
                GoToPageNumber.Text = "1";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleChgLogSearchType(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Changing the log type starts paging over from the first page.
                _nLogPageSearchIndex = 0;
                ResetLogQueryResultsUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void RefreshPreOrNextSearchBtnUI()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Next is enabled only below the last page, and previous only above page 1.
                    // For example, page 3 of 3 disables next and enables previous.
                    uint nCurrentPage = DeviceSetupModule._objDeviceSetupModule._LogCurrentPage, nTotalPages = DeviceSetupModule._objDeviceSetupModule._LogTotalPages;
                    GotoNextPageBtn.IsEnabled = nCurrentPage < nTotalPages;
                    GotoPrePageBtn.IsEnabled = nCurrentPage > 1;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowNextPageLog(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // GotoNextPageBtn is only enabled below the last page. RefreshSearchLogBtnUI also
                // clamps to the total.
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage += 1;
                RefreshSearchLogBtnUI(false);
                HandleSearchLogs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleGoToPageLog(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Invalid input stops here, with no query and no state change.
                if (!NumberValidationRule.CheckNumberRegex(GoToPageNumber.Text, 4, LanguageDefines._objLogQuery + "", true))
                    return;

                uint nPage = Convert.ToUInt32(GoToPageNumber.Text);
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage = nPage;
                RefreshSearchLogBtnUI(false);
                HandleSearchLogs();

                // Shows the page after clamping, so an entry past the last page is replaced by the
                // real last page.
                GoToPageNumber.Text = ((int)DeviceSetupModule._objDeviceSetupModule._LogCurrentPage).ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        private void HandleSearchLogs()
        {
            try
            {
                // Stops when the time window is invalid. In that case the request is left
                // unchanged and no task is started.
                if (!GetNVRLogConfigUI())
                {
                    return;
                }

                // Starts the NVRLogs task through DeviceManagerView. Nothing is sent to the device
                // from this method.
                DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRLogs, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSearchLog(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {                
                // A new search resets the shared page info before the page index is worked out.
                DeviceSetupModule._objDeviceSetupModule.ResetLogPageInfos();               
                RefreshSearchLogBtnUI(true);
                HandleSearchLogs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private bool GetNVRLogConfigUI()
        {
            bool bResult = false;
            try
            {
                // Rejects an end time earlier than the start by comparing hour, then minute, then
                // second. Equal start and end times pass.
                if (ETimeHourList.SelectedIndex < STimeHourList.SelectedIndex || (ETimeHourList.SelectedIndex == STimeHourList.SelectedIndex && ETimeMinuteList.SelectedIndex < STimeMinuteList.SelectedIndex) || (ETimeHourList.SelectedIndex == STimeHourList.SelectedIndex && ETimeMinuteList.SelectedIndex == STimeMinuteList.SelectedIndex && ETimeSecondList.SelectedIndex < STimeSecondList.SelectedIndex))
                {
                    string sMsg = LogsStartTimeTitle.Text + "|" + LogsEndTimeTitle.Text + LanguageDefines._sSplitColon + LanguageDefines._objOperateInputError + "";
                    ViewsModule.NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg, 0);
                    return bResult;
                }
                // Old rows are cleared once the window is valid, before the device is queried.
                _dicLogsList.Clear();
                // Index 0 means all channels: -1 for ALVOVIA_DEV_JALVIREX_NVR and 0 otherwise.
                // Other indexes pass the zero-based channel through DeviceHelper.ChannelBit, so
                // for example combo index 3 gives ChannelBit(2).
                _objNVRLogParams.channel = DevLogsChannel.SelectedIndex == 0 ? ((_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR) ? -1 : 0) : DeviceHelper.ChannelBit(DevLogsChannel.SelectedIndex - 1);
                DateTime objSetDate = MonTimePicker.SelectedDate.Value.Date;
                // The chosen date and indexes form a local time that is converted to UTC before
                // becoming seconds since 1970.
                DateTime objSTime = new DateTime(objSetDate.Year, objSetDate.Month, objSetDate.Day, STimeHourList.SelectedIndex, STimeMinuteList.SelectedIndex, STimeSecondList.SelectedIndex, DateTimeKind.Local).ToUniversalTime();
                DateTime objETime = new DateTime(objSetDate.Year, objSetDate.Month, objSetDate.Day, ETimeHourList.SelectedIndex, ETimeMinuteList.SelectedIndex, ETimeSecondList.SelectedIndex, DateTimeKind.Local).ToUniversalTime();
                // A changed window makes the current paging invalid. The index goes back to the
                // first page for the device type, and the new window is remembered.
                if (_objLastQueryBTime.CompareTo(objSTime) != 0 || _objLastQueryETime.CompareTo(objETime) != 0)
                {
                    ResetLogQueryResultsUI();
                    _nLogPageSearchIndex = _objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR ? 1 : 0;
                    _objLastQueryBTime = objSTime;
                    _objLastQueryETime = objETime;
                }
                ulong timestamp1 = TimeHelper.TransformTimeTo1970Secs(objSTime);
                ulong timestamp2 = TimeHelper.TransformTimeTo1970Secs(objETime);
                _objNVRLogParams.startTime = (long)timestamp1;
                _objNVRLogParams.endTime = (long)timestamp2;
                _objNVRLogParams.page = _nLogPageSearchIndex;
                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bResult;
        }

        private void HandleSearchDevLogs(ref int nResult, ref string sNotification)
        {
            try
            {                
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Returns early when _objDevParams is null or the flag lookup gives null, leaving
                // nResult as the caller passed it.
                if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                    return;
                var bIsIPCDev = (objDevFlagsFromVMS._nDevSDKType == DevSDKType.IPC);
                bool bIsFirstQueryALP = false;
                // IPC devices are asked for page 1 on the first query, and the bIsFirstQueryALP
                // flag marks that case for HandleGetNVRLogs.
                if (_nLogPageSearchIndex == 0)
                {
                    if (bIsIPCDev)
                    {
                        _nLogPageSearchIndex = 1;
                        bIsFirstQueryALP = true;
                    }
                }
                _objNVRLogParams.page = _nLogPageSearchIndex;
                // The page size is fixed at 10 entries. The same value is used for the page-total
                // arithmetic and the row filling below.
                int nOnceQueryCount = _objNVRLogParams.count = 10;                
                DeviceSystemTime objDevTime = new DeviceSystemTime();
                // The device time is read first so its time zone can be checked when the rows are
                // filled.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBasicBusiness.HandleGetDeviceTime(ref nResult, ref sNotification, ref _objDevParams, ref objDevTime);      
                NVRLogInfos objNVRLogInfos = new NVRLogInfos();                
                bool bIsUserInterruptTaskProcess = false;                
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBasicBusiness.HandleGetNVRLogs(bIsIPCDev, bIsFirstQueryALP, ref nResult, ref sNotification, ref _objDevParams, ref _objNVRLogParams, ref objNVRLogInfos, out bIsUserInterruptTaskProcess);
                // On failure the paging falls back to a single page.
                if (nResult != 0)
                {
                    DeviceSetupModule._objDeviceSetupModule._LogTotalPages = 1;
                    DeviceSetupModule._objDeviceSetupModule._LogCurrentPage = 1;
                }
                else
                {
                    // Page total is totalCount divided by 10, rounded up. For example, 23 entries
                    // give 2 + 1 = 3 pages, and 0 entries give 0 pages.
                    DeviceSetupModule._objDeviceSetupModule._LogTotalPages = (uint)(objNVRLogInfos.totalCount / nOnceQueryCount + (objNVRLogInfos.totalCount % nOnceQueryCount > 0 ? 1 : 0));
                }
                // The navigation buttons are refreshed even after a failure, so they match the 1/1
                // fallback.
                RefreshPreOrNextSearchBtnUI();
                if (nResult != 0)
                {
                    return;
                }
                // Row and visibility updates run on the grid's dispatcher.
                LogQueryInfosGrid.Dispatcher.Invoke(() =>
                {                    
                    // An empty result hides the grid again and resets to page 1.
                    if (objNVRLogInfos.log.Count > 0)
                    {
                        DialogHelper.RefreshUIVisibility(LogQueryInfosGrid, true, false);
                    }
                    else
                    {
                        ResetLogQueryResultsUI();
                    }

                    int nTimeZoneIndex = 0;
                    // A time zone missing from _dicTimeZone falls back to key 0.
                    if (CommonDictionary._dicTimeZone.ContainsKey(objDevTime.timeZone))
                    {
                        nTimeZoneIndex = objDevTime.timeZone;
                    }

                    /// 因为设备从1开始，所以至少为1
                    int nChkFirstPage = _nLogPageSearchIndex;

                    /// 因为此处的本地页码从1开始计算，所以需要-1
                    string sTimeZone = CommonDictionary._dicTimeZone[nTimeZoneIndex];
                    // For IPC devices the 1-based device page is turned back into the local index.
                    // For example, page 1 gives 0.
                    if (objDevFlagsFromVMS._nDevSDKType == DevSDKType.IPC)
                    {
                        nChkFirstPage = _nLogPageSearchIndex - 1;
                    }
                    else
                    {
                        nChkFirstPage = _nLogPageSearchIndex;
                    }

                    CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBasicBusiness.FillNVRLogsToUISource(_objDevSetupParams._nSDKDefinedDevType,
                        nChkFirstPage, nOnceQueryCount, ref _objDevParams, ref objNVRLogInfos, ref _dicLogsList);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitLogView()
        {
            try
            {
                // Returns before any setup when InitView has not supplied setup parameters.
                if (_objDevSetupParams == null)
                    return;
                DevLogsChannel.ItemsSource = _dicNVRChannels;
                DevLogsChannel.SelectedValuePath = "ChannelIndex";
                DevLogsChannel.DisplayMemberPath = "ShowChannel";               
                DevLogsChannel.SelectedIndex = 0;
                // The date defaults to today, matching the whole-day default set in InitView.
                MonTimePicker.SelectedDate = DateTime.Now.ToLocalTime();
                // Sets the default end time to 23:59:59 after InitTimeRelated has put every list
                // at index 0.
                ETimeHourList.SelectedIndex = 23;
                ETimeMinuteList.SelectedIndex = 59;
                ETimeSecondList.SelectedIndex = 59;

                AllLogs.IsChecked = true;
                // The SystemLogs option is hidden for device types other than ALVOVIA_DEV_NVR, and
                // the IP column is hidden for ALVOVIA_DEV_NVR.
                if (_objDevSetupParams._nSDKDefinedDevType != SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    DialogHelper.RefreshUIVisibility(this.SystemLogs, false);
                }
                else
                {
                    LogsIPColumn.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }

}

/*
 * A WPF code-behind for a device's clock settings: it reads the device time, time zone, 12/24-hour
 * and date formats, NTP server and daylight-saving rules into _objTimeParams, shows them, and
 * writes the user's choices back. InitView runs once to fill the lists and hide the parts the
 * device cannot use. HandleSetting then either reads the device or writes to it and reads it back.
 * The first read starts a background task that advances the shown clock once per second. UI event
 * handlers edit _objTimeParams._objDevTime in place, and GetUICfgs gathers every control into
 * _objTimeParams before a save.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
namespace EvraVia.Views.DeviceSetup.IPCSetupViews.BasicChildViews
{
    /// <summary>
    /// DeviceTime.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceTime
    {
        /// <summary>
        /// Set on the first InitView call so later calls return at once and the combo boxes are not
        /// refilled.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// True while HandleSetDeviceTime talks to the device; the timer loop then neither advances
        /// nor redraws the clock.
        /// </summary>
        private bool _bIsSettingDevTime;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// True when the device's VMS kit type hides the DST panel; reads and writes then treat DST
        /// as off.
        /// </summary>
        private bool _bIsNotSupportDst;

        /// <summary>
        /// Shared between the UI thread and the timer task: it holds the clock that is shown, the
        /// formats, the zone, the NTP server and the DST rules in UI terms.
        /// </summary>
        private DeviceDefines.DevTimeParams _objTimeParams = new DeviceDefines.DevTimeParams();
        /// <summary>
        /// The time record in the form the device calls take; it is filled from _objTimeParams
        /// before a set, and read back into _objTimeParams after a get.
        /// </summary>
        private DeviceDefines.DeviceSystemTime _objNorvenixSysTime = new DeviceDefines.DeviceSystemTime();
        /// <summary>
        /// Holds whether DST was off when the device was last read. It is passed to the DST offset,
        /// terminal sync and terminal time calls.
        /// </summary>
        private bool _bLastDSTIsDisable;
        /// <summary>
        /// Whether DST counts as enabled now. RefreshDSTDetailsUI sets it from the checkbox; it
        /// stays false while DST is unsupported.
        /// </summary>
        private bool _bIsDSTEnable;

        /// <summary>
        /// Makes sure only one timer task is queued; HandleTimer clears it when its loop ends.
        /// </summary>
        private bool _bIsBeginAutoTimer;

        /// <summary>
        /// True when TimeFormat1 is checked, meaning the hour list holds 1–12 and AmOrPmComboBox
        /// picks the half of the day.
        /// </summary>
        private bool _bIsTimeFormat1Checked;
        /// <summary>
        /// A one-shot request set by HandleSyncWithTerminal: the next timer tick loads the
        /// terminal's time instead of adding a second, then clears it.
        /// </summary>
        private bool _bIsSyncWithTerminal;

        /// <summary>
        /// Mirrors the NTP sync checkbox; while true the timer does not redraw the clock and
        /// GetNTPServerValue sends the chosen server.
        /// </summary>
        private bool _bIsSyncWithNtpSrv;

        /// <summary>
        /// True while a time, date or zone drop-down is open, so the timer's redraw does not
        /// overwrite what the user is picking.
        /// </summary>
        private bool _bIsUserChgDate;
        /// <summary>
        /// True for IvyTask SDK devices, whose NTP sync option is hidden and always shown
        /// unchecked.
        /// </summary>
        private bool _bIsIVYDevice;



        /// <summary>
        /// Any exception from InitializeComponent goes to ExceptionParser instead of escaping, so
        /// the control can still be built.
        /// </summary>
        public DeviceTime()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Stores the device and shared setup parameters, which every later call depends on, so it
        /// must run before HandleSetting or GetUICfgs.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                InitTimeRelated();
                // Hide the NTP sync checkbox for IvyTask devices. HandleGetDeviceTime also keeps
                // it unchecked for them.
                if (_objDevSetupParams._nDevSDKType == DevSDKType.IvyTask)
                {
                    _bIsIVYDevice = true;
                    DialogHelper.RefreshUIVisibility(IsSyncNtpSrv, false);
                }

                // The DST panel is hidden only when the VMS flags are found and the kit type is
                // Indigo. Otherwise DST stays available.
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (_objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) != null && objDevFlagsFromVMS._nDevKitType == DevKitType._DEVKITTYPE_VMS_INDIGO)
                {
                    DialogHelper.RefreshUIVisibility(DSTStackPanel, false);
                    _bIsNotSupportDst = true;
                }

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Returns true only when the controls were read into _objTimeParams and the DST check
        /// passed. The work runs on the UI thread through Dispatcher.Invoke, so a worker thread may
        /// call this.
        /// </summary>
        public bool GetUICfgs()
        {
            var bIsOK = false;
            try
            {
                Dispatcher.Invoke(() =>
                {
                    if (!GetDeviceTimeUI())
                    {
                        return;
                    }
                    // With DST enabled, the start and end month must differ. For example, both set
                    // to April shows the "months cannot be the same" notice and returns false.
                    if (!_bIsNotSupportDst)
                    {
                        int fromMonthIndex = DSTFromMonth.SelectedIndex;
                        int toMonthIndex = DSTToMonth.SelectedIndex;
                        if (_bIsDSTEnable && fromMonthIndex == toMonthIndex)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objDSTMonthCannotBeSame.ToString());
                            return;
                        }
                    }

                    bIsOK = true;
                });
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return bIsOK;
        }

        /// <summary>
        /// With save requested, the set result is what the caller sees in nResult and
        /// sNotification. Otherwise the call only reads the device into the view.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetDeviceTime(ref nResult, ref sNotification);

                    // The read-back after a set writes into throwaway variables, so its outcome
                    // does not replace the set result.
                    int tmpResult = 0;
                    string tmpNotification = string.Empty;
                    // Wait one second after the set before reading the device again, so the
                    // refreshed view shows the stored values.
                    Thread.Sleep(1000);
                    HandleGetDeviceTime(ref tmpResult, ref tmpNotification);
                }
                else
                {
                    HandleGetDeviceTime(ref nResult, ref sNotification);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        #region PrivateMethod

        /// <summary>
        /// 填充综合下拉菜单选项
        /// </summary>
        private void InitTimeRelated()
        {
            try
            {
                // Each list is bound to a shared dictionary, showing Value and selecting by Key.
                // Resetting SelectedIndex to -1 before the target makes the final assignment a
                // change from no selection.
                TimeHourList.ItemsSource = CommonDictionary._dic0To23Number;
                TimeHourList.SelectedValuePath = "Key";
                TimeHourList.DisplayMemberPath = "Value";
                TimeHourList.SelectedIndex = -1;
                TimeHourList.SelectedIndex = 0;

                NTPServer.ItemsSource = CommonDictionary._dicNVRNtpServer;
                NTPServer.SelectedValuePath = "Key";
                NTPServer.DisplayMemberPath = "Value";
                NTPServer.SelectedIndex = -1;
                NTPServer.SelectedIndex = 0;

                TimeMinuteList.ItemsSource = CommonDictionary._dic0To59Number;
                TimeMinuteList.SelectedValuePath = "Key";
                TimeMinuteList.DisplayMemberPath = "Value";
                TimeMinuteList.SelectedIndex = -1;
                TimeMinuteList.SelectedIndex = 0;

                TimeSecondList.ItemsSource = CommonDictionary._dic0To59Number;
                TimeSecondList.SelectedValuePath = "Key";
                TimeSecondList.DisplayMemberPath = "Value";
                TimeSecondList.SelectedIndex = -1;
                TimeSecondList.SelectedIndex = 0;

                DSTFromMonth.ItemsSource = CommonDictionary._dicMonth;
                DSTFromMonth.SelectedValuePath = "Key";
                DSTFromMonth.DisplayMemberPath = "Value";
                DSTFromMonth.SelectedIndex = -1;
                // Default DST window when the lists are long enough. The from-month index is 3,
                // the to-month index is 9 and the to-week index is 4. Through the +1 mapping in
                // GetDeviceTimeUI these become month 4, month 10 and week 5. A shorter list falls
                // back to index 0.
                DSTFromMonth.SelectedIndex = DSTFromMonth.Items.Count >= 3 ? 3 : 0;

                DSTFromWhichWeek.ItemsSource = CommonDictionary._dicWhichWeek;
                DSTFromWhichWeek.SelectedValuePath = "Key";
                DSTFromWhichWeek.DisplayMemberPath = "Value";
                DSTFromWhichWeek.SelectedIndex = -1;
                DSTFromWhichWeek.SelectedIndex = 0;

                DSTFromWeekDay.ItemsSource = CommonDictionary._dicWeekDay;
                DSTFromWeekDay.SelectedValuePath = "Key";
                DSTFromWeekDay.DisplayMemberPath = "Value";
                DSTFromWeekDay.SelectedIndex = -1;
                DSTFromWeekDay.SelectedIndex = 0;

                DSTAheadOfTime.ItemsSource = CommonDictionary._dicDSTAheadTime;
                DSTAheadOfTime.SelectedValuePath = "Key";
                DSTAheadOfTime.DisplayMemberPath = "Value";
                DSTAheadOfTime.SelectedIndex = -1;
                DSTAheadOfTime.SelectedIndex = 0;

                DSTFromHour.ItemsSource = CommonDictionary._dic0To23Number;
                DSTFromHour.SelectedValuePath = "Key";
                DSTFromHour.DisplayMemberPath = "Value";
                DSTFromHour.SelectedIndex = -1;
                DSTFromHour.SelectedIndex = 0;

                DSTToMonth.ItemsSource = CommonDictionary._dicMonth;
                DSTToMonth.SelectedValuePath = "Key";
                DSTToMonth.DisplayMemberPath = "Value";
                DSTToMonth.SelectedIndex = 0;
                DSTToMonth.SelectedIndex = -1;
                DSTToMonth.SelectedIndex = DSTToMonth.Items.Count >= 9 ? 9 : 0;

                DSTToWhichWeek.ItemsSource = CommonDictionary._dicWhichWeek;
                DSTToWhichWeek.SelectedValuePath = "Key";
                DSTToWhichWeek.DisplayMemberPath = "Value";
                DSTToWhichWeek.SelectedIndex = -1;
                DSTToWhichWeek.SelectedIndex = DSTToWhichWeek.Items.Count >= 4 ? 4 : 0;

                DSTToWeekDay.ItemsSource = CommonDictionary._dicWeekDay;
                DSTToWeekDay.SelectedValuePath = "Key";
                DSTToWeekDay.DisplayMemberPath = "Value";
                DSTToWeekDay.SelectedIndex = -1;
                DSTToWeekDay.SelectedIndex = 0;

                DSTToHour.ItemsSource = CommonDictionary._dic0To23Number;
                DSTToHour.SelectedValuePath = "Key";
                DSTToHour.DisplayMemberPath = "Value";
                DSTToHour.SelectedIndex = -1;
                DSTToHour.SelectedIndex = 0;

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }


        /// <summary>
        /// The last dictionary entry means a custom server, so the text box is used for it; any
        /// other index takes the dictionary value under that key. With NTP sync off the server is
        /// sent as "Auto".
        /// </summary>
        private void GetNTPServerValue()
        {
            try
            {
                if (_bIsSyncWithNtpSrv)
                {
                    var sSvr = NTPServer.SelectedIndex == CommonDictionary._dicNVRNtpServer.Count - 1
                        ? CustomNTPSvr.Text
                        : CommonDictionary._dicNVRNtpServer[NTPServer.SelectedIndex];
                    _objTimeParams._sNtpSrv = sSvr;
                }
                else
                {
                    _objTimeParams._sNtpSrv = "Auto";
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Copies every control into _objTimeParams. The clock itself is not read from the hour,
        /// minute or second lists; _objDevTime is already kept current by the event handlers.
        /// </summary>
        private bool GetDeviceTimeUI()
        {
            var bIsOK = false;
            try
            {
                // The converter turns the chosen ahead-of-time index, for this device type, into
                // _nAheadOfTime. It also returns nDSTAheadOfTime, which is later passed to
                // CalcDevDSTOffsetTime.
                RennoRexConverter.GetDSTAheadOfTimeUI(_objDevSetupParams._nSDKDefinedDevType,
                    DSTAheadOfTime.SelectedIndex, ref _objTimeParams._nAheadOfTime, out var nDSTAheadOfTime);

                if (TimeFormat1.IsChecked != null && TimeFormat1.IsChecked.Value)
                {
                    _objTimeParams._nTimeFormat = 0;
                }
                else
                {
                    _objTimeParams._nTimeFormat = 1;
                }

                // If none of the three date radio buttons is checked, _nDateFormat keeps the value
                // last read from the device.
                if (DateFormat1.IsChecked != null && DateFormat1.IsChecked.Value)
                {
                    _objTimeParams._nDateFormat = 0;
                }
                else if (DateFormat2.IsChecked != null && DateFormat2.IsChecked.Value)
                {
                    _objTimeParams._nDateFormat = 1;
                }
                else if (DateFormat3.IsChecked != null && DateFormat3.IsChecked.Value)
                {
                    _objTimeParams._nDateFormat = 2;
                }

                // The zone comes from the combo box's own TabIndex, which HandleSetupTimeZoneChg
                // copies from the selected item.
                _objTimeParams._nTimeZone = Convert.ToInt32(SetupTimeZone.TabIndex);

                _objTimeParams._bIsTimeSource = IsSyncNtpSrv.IsChecked != null && IsSyncNtpSrv.IsChecked.Value;

                // Without a selection, GetNTPServerValue would look up key -1, so the first server
                // is selected first.
                if (NTPServer.SelectedIndex < 0)
                {
                    NTPServer.SelectedIndex = 0;
                }

                GetNTPServerValue();

                if (_bIsNotSupportDst)
                {
                    _objTimeParams._bIsDst = false;
                }
                else
                {
                    _objTimeParams._bIsDst = IsDstChecked.IsChecked != null && IsDstChecked.IsChecked.Value;
                }

                // Month and week lists are zero-based and the params are one-based. For example,
                // month index 3 becomes 4.
                _objTimeParams._nFWhichMonth = DSTFromMonth.SelectedIndex + 1;
                _objTimeParams._nTWhichMonth = DSTToMonth.SelectedIndex + 1;
                _objTimeParams._nFWhichWeek = DSTFromWhichWeek.SelectedIndex + 1;
                _objTimeParams._nTWhichWeek = DSTToWhichWeek.SelectedIndex + 1;
                // Weekday index 0 is stored as 7 and other indexes pass through unchanged.
                // RefreshDSTDetailsUIEx maps 7 back to index 0.
                _objTimeParams._nFWhichDay = DSTFromWeekDay.SelectedIndex;

                if (_objTimeParams._nFWhichDay == 0)
                {
                    _objTimeParams._nFWhichDay = 7;
                }

                _objTimeParams._nTWhichDay = DSTToWeekDay.SelectedIndex;

                if (_objTimeParams._nTWhichDay == 0)
                {
                    _objTimeParams._nTWhichDay = 7;
                }

                _objTimeParams._nFWhichHour = DSTFromHour.SelectedIndex;
                _objTimeParams._nTWhichHour = DSTToHour.SelectedIndex;
                int tmpVal = 0;
                // The DST offset is worked out from the values just gathered, the device SDK type,
                // the DST-was-off flag from the last read, and the ahead-of-time value.
                _objTimeParams.CalcDevDSTOffsetTime(true, _objDevSetupParams._nDevSDKType, tmpVal, _bLastDSTIsDisable, nDSTAheadOfTime);

                bIsOK = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return bIsOK;
        }

        /// <summary>
        /// 时间服务器自动切换额度手动输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNTPSvrChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selection changes fired while the control loads are ignored until the setup view
                // reports it is loaded.
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }
                if (NTPServer == null)
                {
                    return;
                }
                if (NTPServer.SelectedIndex < 0)
                {
                    NTPServer.SelectedIndex = 0;
                }
                // Choosing the last entry, the custom one, shows the manual server box; any other
                // entry hides it.
                if (CommonDictionary._dicNVRNtpServer.Count - 1 == NTPServer.SelectedIndex)
                {
                    DialogHelper.RefreshUIVisibility(CustomNTPSvr);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(CustomNTPSvr, false);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Converts _objTimeParams to the device record and sends it. The return value is nResult
        /// as the set call left it.
        /// </summary>
        private int HandleSetDeviceTime(ref int nResult, ref string sNotification)
        {
            // Pause the timer's ticking for the duration of the set. The flag is cleared
            // afterwards even when the call throws, because the catch swallows the exception.
            _bIsSettingDevTime = true;
            try
            {
                _objTimeParams.TranslateToNorvenixDevTime(ref _objNorvenixSysTime);
                DevSetBasicBusiness.HandleSetDeviceTime(ref nResult, ref sNotification,
                    ref _objDevParams, ref _objNorvenixSysTime);

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            _bIsSettingDevTime = false;
            return nResult;
        }

        /// <summary>
        /// The inverse of GetNTPServerValue. It looks for a dictionary value equal to the device's
        /// server; an unknown name selects the last, custom entry and shows the text box. An empty
        /// server name leaves the selection as it is.
        /// </summary>
        private void SwitchNTPServerUI()
        {
            try
            {
                CustomNTPSvr.Text = _objTimeParams._sNtpSrv;
                if (!StringHelper.IsEmpty(ref _objTimeParams._sNtpSrv))
                {
                    int nIndex = -1;
                    // Keys 0 to Count-1 are looked up in order, and the first matching value wins.
                    for (var i = 0; i < CommonDictionary._dicNVRNtpServer.Count; i++)
                    {
                        if (CommonDictionary._dicNVRNtpServer[i] == _objTimeParams._sNtpSrv)
                        {
                            nIndex = i;
                            break;
                        }
                    }
                    if (nIndex == -1)
                    {
                        NTPServer.SelectedIndex = CommonDictionary._dicNVRNtpServer.Count > 0
                            ? CommonDictionary._dicNVRNtpServer.Count - 1
                            : 0;
                        DialogHelper.RefreshUIVisibility(CustomNTPSvr);
                    }
                    else
                    {
                        NTPServer.SelectedIndex = nIndex;
                        DialogHelper.RefreshUIVisibility(CustomNTPSvr, false);
                    }
                }

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// 获取时间
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private int HandleGetDeviceTime(ref int nResult, ref string sNotification)
        {
            try
            {
                // The device clock goes into _objNorvenixSysTime and the DST details into
                // _objTimeParams. TranslateFromNorvenixDevTime then merges the clock reply into
                // _objTimeParams, so it must run after both calls.
                DevSetBasicBusiness.HandleGetDeviceTime(ref nResult, ref sNotification,
                    ref _objDevParams, ref _objNorvenixSysTime);
                // The device's "has ahead-of-time" flag; the DST rules are taken from the clock
                // reply below.
                int nDSTResult = 0;
                string sDSTNotification = string.Empty;
                DevSetBasicBusiness.HandleGetDSTInfos(ref nDSTResult, ref sDSTNotification, in _objDevParams, ref _objTimeParams);
                _objTimeParams.TranslateFromNorvenixDevTime(_objDevSetupParams._nSDKDefinedDevType, ref _objNorvenixSysTime);
                // Control updates go through the dispatcher because this runs on a worker thread
                // during HandleSetting.
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        SwitchNTPServerUI();
                        // Select the zone item whose TabIndex equals the device's zone. If none
                        // matches, the previous selection stays.
                        foreach (ComboBoxItem cbi in SetupTimeZone.Items)
                        {
                            if (cbi.TabIndex == _objTimeParams._nTimeZone)
                            {
                                SetupTimeZone.SelectedItem = cbi;
                                break;
                            }
                        }
                        // Setting the checkbox does not update _bIsSyncWithNtpSrv by itself, so
                        // RefreshSyncNtpAbility is called straight after.
                        IsSyncNtpSrv.IsChecked = !_bIsIVYDevice && _objTimeParams._bIsTimeSource;
                        RefreshSyncNtpAbility();
                        MonTimePicker.SelectedDate = _objTimeParams._objDevTime;
                        // These indexes follow the 24-hour list. RefreshTimeFormat then swaps the
                        // hour list if needed and redraws the time in the right form.
                        TimeHourList.SelectedIndex = _objTimeParams._objDevTime.Hour;
                        TimeMinuteList.SelectedIndex = _objTimeParams._objDevTime.Minute;
                        TimeSecondList.SelectedIndex = _objTimeParams._objDevTime.Second;

                        TimeFormat1.IsChecked = _objTimeParams._nTimeFormat == 0;
                        TimeFormat2.IsChecked = _objTimeParams._nTimeFormat == 1;

                        RefreshTimeFormat();

                        DateFormat1.IsChecked = _objTimeParams._nDateFormat == 0;
                        DateFormat2.IsChecked = _objTimeParams._nDateFormat == 1;
                        DateFormat3.IsChecked = _objTimeParams._nDateFormat == 2;

                        // A device that reports DST on is still treated as off when this view
                        // cannot show DST.
                        if (_objTimeParams._bIsDst && _bIsNotSupportDst)
                        {
                            _objTimeParams._bIsDst = false;
                        }
                        _bIsDSTEnable = _objTimeParams._bIsDst;
                        // Record whether DST was off on the device. CalcDevDSTOffsetTime,
                        // SyncTimeToTerminal and the timer's terminal read all take this flag.
                        _bLastDSTIsDisable = !_bIsDSTEnable;

                        IsDstChecked.IsChecked = _objTimeParams._bIsDst;

                        RefreshDSTDetailsUI();

                        // Only the first successful read queues the clock task. Later reads reuse
                        // the running loop.
                        if (!_bIsBeginAutoTimer)
                        {
                            _bIsBeginAutoTimer = true;
                            ThreadQueueDispatcher.PushDevSetupBusinessTask((int)DeviceSetupMenu.DeviceAutoTimer, HandleTimer);
                        }
                    }
                    catch (Exception exception)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exception);
                    }
                });

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return nResult;

        }

        /// <summary>
        /// Returns 0 when the loop ends by cancellation or by the setup window closing. It returns
        /// 1 at once, and clears _bIsBeginAutoTimer, if it was queued under another menu.
        /// </summary>
        private int HandleTimer(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            var nResult = 1;
            try
            {
                if (nSetupMenuName != DeviceSetupMenu.DeviceAutoTimer)
                {
                    _bIsBeginAutoTimer = false;
                    return nResult;
                }

                // Always 0 here; it is passed to the terminal time read as its offset.
                var nTimeZoneOffsetSeconds = 0;
                while (!ct.IsCancellationRequested && !SetupWindowHelperEx.CheckIfSetupQuited())
                {
                    Thread.Sleep(1000);

                    // Each second the local copy of the device clock moves forward. A pending
                    // terminal sync instead replaces it with the terminal's time once, then the
                    // flag is cleared and ticking resumes from there.
                    if (!_bIsSettingDevTime)
                    {
                        if (!_bIsSyncWithTerminal)
                        {
                            _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddSeconds(1);
                        }
                        else
                        {
                            TimeHelper.GetDeviceTime(_objTimeParams._bIsDst, _bLastDSTIsDisable, nTimeZoneOffsetSeconds, out _objTimeParams._objDevTime);
                            _bIsSyncWithTerminal = false;
                        }

                        // Only the redraw is skipped during NTP sync or while a drop-down is open;
                        // the time keeps advancing underneath.
                        if (!_bIsSyncWithNtpSrv && !_bIsUserChgDate)
                        {
                            RefreshDevTimeUI();
                        }
                    }
                }
                nResult = 0;
                _bIsBeginAutoTimer = false;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return nResult;
        }

        /// <summary>
        /// 刷新时间UI
        /// </summary>
        private void RefreshDevTimeUI()
        {
            // Dispatcher.Invoke blocks the timer thread until the UI thread has drawn, so ticks
            // never overlap.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    MonTimePicker.SelectedDate = _objTimeParams._objDevTime;
                    if (_bIsTimeFormat1Checked)
                    {
                        // In 12-hour mode, "hh" gives 1 to 12 and "12" is moved to index 0. For
                        // example, 15:04 gives hh "03", so hour index 3, and HH 15, so the AM/PM
                        // index is 1. Midnight gives hh "12", hour index 0 and AM/PM index 0.
                        var sHour = _objTimeParams._objDevTime.ToString("hh");
                        var sHour2 = _objTimeParams._objDevTime.ToString("HH");
                        int nHour = Convert.ToInt32(sHour);
                        if (nHour > 11)
                        {
                            nHour = 0;
                        }
                        TimeHourList.SelectedIndex = nHour;
                        AmOrPmComboBox.SelectedIndex = Convert.ToInt32(sHour2) >= 12 ? 1 : 0;
                    }
                    else
                    {
                        TimeHourList.SelectedIndex = _objTimeParams._objDevTime.Hour;
                    }

                    TimeMinuteList.SelectedIndex = _objTimeParams._objDevTime.Minute;
                    TimeSecondList.SelectedIndex = _objTimeParams._objDevTime.Second;
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }
            });
        }

        /// <summary>
        /// 同步终端时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSyncWithTerminal(object sender, RoutedEventArgs e)
        {
            int nTimeZone;
            try
            {
                // Ask the timer to load the terminal's time on its next tick.
                // HandleSetupTimeZoneChg may shift _objDevTime when the zone selection below
                // changes, but that tick replaces it.
                _bIsSyncWithTerminal = true;
                const bool isToDeviceTime = true;
                _objTimeParams.SyncTimeToTerminal(true, _objDevSetupParams._nDevSDKType, isToDeviceTime, _bLastDSTIsDisable, 0);
                // Zone items store the negated UTC offset in seconds. For example, a base offset
                // of +8 hours gives -28800, and the item with TabIndex -28800 is selected.
                nTimeZone = (int)(-1 * TimeHelper.GetDevBaseUtcOffsetTimeSpan().TotalSeconds); //单位秒

                Dispatcher.Invoke(() =>
                {
                    MonTimePicker.SelectedDate = _objTimeParams._objDevTime;
                    RefreshDevTimeUI();

                    foreach (ComboBoxItem cbi in SetupTimeZone.Items)
                    {
                        if (cbi.TabIndex == nTimeZone)
                        {
                            SetupTimeZone.SelectedItem = cbi;
                            break;
                        }
                    }
                    // Put the ahead-of-time and DST checkbox back in step with what
                    // SyncTimeToTerminal wrote into _objTimeParams.
                    int nDSTAheadOfTimeSelectedIndex = 0;
                    RennoRexConverter.RefreshDSTAheadOfTime(_objDevSetupParams._nSDKDefinedDevType,
                        _objTimeParams._nAheadOfTime, ref nDSTAheadOfTimeSelectedIndex);
                    DSTAheadOfTime.SelectedIndex = nDSTAheadOfTimeSelectedIndex;
                    IsDstChecked.IsChecked = _objTimeParams._bIsDst;
                    RefreshDSTDetailsUI();
                });
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// 选择时间改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectTime(object sender, EventArgs e)
        {
            // An open drop-down marks the user as editing, which stops the timer's redraw. For
            // AmOrPmComboBox, its index is also stored in _nTimeFormat.
            try
            {
                var ver = (ComboBox)sender;
                if (ver.IsDropDownOpen)
                {
                    _bIsUserChgDate = true;
                }

                if (ver.Name.Equals(AmOrPmComboBox.Name))
                {
                    _objTimeParams._nTimeFormat = AmOrPmComboBox.SelectedIndex;
                }

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        private void OnSelectTimeClose(object sender, EventArgs e)
        {
            try
            {
                var ver = (ComboBox)sender;
                // Closing the list ends the user edit. The pick is then applied to _objDevTime by
                // adding the difference, so the date and the other fields stay as they were.
                if (!ver.IsDropDownOpen)
                {
                    _bIsUserChgDate = false;
                }

                var nNewValue = ver.SelectedIndex;
                // In 12-hour mode the index is the hour within the current half of the day. For
                // example, at 15:20 picking index 5 gives 17, then AddHours(2) gives 17:20.
                if (ver.Name.Equals(TimeHourList.Name))
                {
                    // In the 12-hour format the list index is the hour within the current half of
                    // the day, so an afternoon time keeps its PM half.
                    if (_bIsTimeFormat1Checked && _objTimeParams._objDevTime.Hour >= 12)
                    {
                        nNewValue += 12;
                    }
                    _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddHours(nNewValue - _objTimeParams._objDevTime.Hour);
                }
                else if (ver.Name.Equals(TimeMinuteList.Name))
                {
                    // For example, at 10:20:30 picking minute 45 adds 25 minutes, giving 10:45:30.
                    _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddMinutes(nNewValue - _objTimeParams._objDevTime.Minute);
                }
                else if (ver.Name.Equals(TimeSecondList.Name))
                {
                    _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddSeconds(nNewValue - _objTimeParams._objDevTime.Second);
                }
                else if (ver.Name.Equals(AmOrPmComboBox.Name))
                {
                    // Switching AM/PM moves the clock by 12 hours only when the index differs from
                    // the stored _nTimeFormat. Index 0 subtracts 12 hours and index 1 adds them.
                    if (AmOrPmComboBox.SelectedIndex == 0 && _objTimeParams._nTimeFormat != 0)
                    {
                        _objTimeParams._nTimeFormat = 0;
                        _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddHours(-12);
                    }
                    else if (AmOrPmComboBox.SelectedIndex == 1 && _objTimeParams._nTimeFormat != 1)
                    {
                        _objTimeParams._nTimeFormat = 1;
                        _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddHours(12);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Opening the date picker's calendar stops the timer's redraw until the calendar closes.
        /// </summary>
        private void OnCalendarOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is DatePicker))
                {
                    return;
                }

                _bIsUserChgDate = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        private void OnCalendarClosed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is DatePicker))
                {
                    return;
                }
                // Keep the time of day and take only the year, month and day from the picker. For
                // example, 10:45:30 stays 10:45:30 on the new date.
                _objTimeParams._objDevTime = new DateTime(MonTimePicker.SelectedDate.Value.Year,
                    MonTimePicker.SelectedDate.Value.Month, MonTimePicker.SelectedDate.Value.Day, _objTimeParams._objDevTime.Hour
                    , _objTimeParams._objDevTime.Minute, _objTimeParams._objDevTime.Second);
                _bIsUserChgDate = false;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Moves the clock by the difference between the old and new zone codes. For example, old 0
        /// and new -3600 gives +3600 seconds, which is one hour later for a zone one hour east. The
        /// new code is then stored on both the combo box and _objTimeParams.
        /// </summary>
        private void HandleSetupTimeZoneChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (SetupTimeZone == null)
                {
                    return;
                }

                SetupTimeZone.TabIndex = ((ComboBoxItem)SetupTimeZone.SelectedItem).TabIndex;

                var offsetSeconds = _objTimeParams._nTimeZone - SetupTimeZone.TabIndex;

                _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddSeconds(offsetSeconds);

                _objTimeParams._nTimeZone = SetupTimeZone.TabIndex;
                _bIsUserChgDate = false;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// An open zone list marks the user as editing. HandleSetupTimeZoneChg clears the mark once
        /// the choice is applied.
        /// </summary>
        private void OnSelectTimeZone(object sender, EventArgs e)
        {
            try
            {
                var ver = (ComboBox)sender;
                if (ver.IsDropDownOpen)
                {
                    _bIsUserChgDate = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// 刷新同步NTP服务器的UI权限
        /// </summary>
        private void RefreshSyncNtpAbility()
        {
            try
            {
                // Nothing changes while any of these four controls is still null, so a call made
                // before the fields are set is harmless.
                if (IsSyncNtpSrv == null || DeviceTimePicker == null || SyncTerminalTimeBtn == null || NTPServerSelection == null)
                {
                    return;
                }

                _bIsSyncWithNtpSrv = IsSyncNtpSrv.IsChecked != null && IsSyncNtpSrv.IsChecked.Value;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Handler for the NTP sync checkbox. It only refreshes _bIsSyncWithNtpSrv, and the timer
        /// and GetNTPServerValue read that flag.
        /// </summary>
        private void HandleSyncNTPServer(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshSyncNtpAbility();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// 刷新手动DST时间的界面UI
        /// </summary>
        private void RefreshDSTDetailsUI()
        {
            try
            {
                // Return early while the DST controls are not yet created.
                if (IsDstChecked == null || DSTTimeFrom == null || DSTTimeAheader == null || DSTTimeTo == null)
                {
                    return;
                }

                if (IsDstChecked.IsChecked != null && IsDstChecked.IsChecked.Value)
                {
                    // A checked box enables DST only when the device view supports it, yet the
                    // three detail panels are still shown.
                    _bIsDSTEnable = !_bIsNotSupportDst;
                    DialogHelper.RefreshUIVisibility(DSTTimeFrom, true);
                    DialogHelper.RefreshUIVisibility(DSTTimeTo, true);
                    DialogHelper.RefreshUIVisibility(DSTTimeAheader, true);
                }
                else
                {
                    _bIsDSTEnable = false;
                    DialogHelper.RefreshUIVisibility(DSTTimeFrom, false);
                    DialogHelper.RefreshUIVisibility(DSTTimeTo, false);
                    DialogHelper.RefreshUIVisibility(DSTTimeAheader, false);
                }
                // Whatever the checkbox state, the DST lists are reloaded from _objTimeParams, so
                // they show the stored rules rather than the user's unsaved picks.
                RefreshDSTDetailsUIEx();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        private void RefreshDSTDetailsUIEx()
        {
            try
            {
                int tmpAheadOfTimeSelIndex = 0;
                RennoRexConverter.RefreshDSTAheadOfTime(_objDevSetupParams._nSDKDefinedDevType,
                    _objTimeParams._nAheadOfTime, ref tmpAheadOfTimeSelIndex);
                DSTAheadOfTime.SelectedIndex = tmpAheadOfTimeSelIndex;

                // The inverse of the mapping in GetDeviceTimeUI. Months and weeks go back to
                // zero-based indexes, weekday 7 goes back to index 0, and hours are used as
                // indexes.
                DSTFromMonth.SelectedIndex = _objTimeParams._nFWhichMonth - 1;
                DSTToMonth.SelectedIndex = _objTimeParams._nTWhichMonth - 1;
                DSTFromWhichWeek.SelectedIndex = _objTimeParams._nFWhichWeek - 1;
                DSTToWhichWeek.SelectedIndex = _objTimeParams._nTWhichWeek - 1;
                DSTFromWeekDay.SelectedIndex = _objTimeParams._nFWhichDay == 7 ? 0 : _objTimeParams._nFWhichDay;
                DSTToWeekDay.SelectedIndex = _objTimeParams._nTWhichDay == 7 ? 0 : _objTimeParams._nTWhichDay;
                DSTFromHour.SelectedIndex = _objTimeParams._nFWhichHour;
                DSTToHour.SelectedIndex = _objTimeParams._nTWhichHour;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Toggling DST moves the shown clock by the ahead-of-time minutes, but only when the
        /// device reports the ahead-of-time flag and the amount is not zero. For example, with 60,
        /// enabling adds an hour and disabling takes one away.
        /// </summary>
        private void HandleDSTBusiness(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshDSTDetailsUI();

                if (_objTimeParams._nAheadOfTime == 0 || !_objTimeParams._bHasAheadOfTime)
                {
                    return;
                }

                _objTimeParams._objDevTime = _bIsDSTEnable
                    ? _objTimeParams._objDevTime.AddMinutes(_objTimeParams._nAheadOfTime)
                    : _objTimeParams._objDevTime.AddMinutes(-1 * _objTimeParams._nAheadOfTime);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Chooses the 1–12 or 0–23 hour list from TimeFormat1. It then redraws the time, because
        /// the same hour maps to a different index in each list.
        /// </summary>
        private void RefreshTimeFormat()
        {
            try
            {
                if (TimeFormat1 == null || AmOrPmComboBox == null)
                {
                    return;
                }

                if (TimeFormat1.IsChecked != null && TimeFormat1.IsChecked.Value)
                {
                    _bIsTimeFormat1Checked = true;
                    TimeHourList.ItemsSource = CommonDictionary._dic1To12Number;
                }
                else
                {
                    _bIsTimeFormat1Checked = false;
                    TimeHourList.ItemsSource = CommonDictionary._dic0To23Number;
                }

                RefreshDevTimeUI();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Radio button handler for the time format; it only reapplies the hour list and redraws
        /// the time.
        /// </summary>
        private void HandleTimeFormat(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshTimeFormat();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }
        #endregion


    }
}

/*
 * Backs a WPF panel that reads, edits and writes a device's clock settings: time zone, NTP source,
 * date and time formats, and daylight-saving rules. InitView stores the device and setup
 * parameters, fills the combo boxes and hides grids according to device type.
 * HandleDeviceTimeSetting then takes one of two paths. It either reads the device time through
 * DevSetBasicBusiness and pushes it into the controls, or it writes _objTimeParams to the device,
 * waits a second and reads the settings back. _objTimeParams is the shared state: UI handlers edit
 * its _objDevTime, a background timer task advances it one second per loop, and RefreshDevTimeUI
 * displays it. GetNCheckTimeCfgsUI copies the controls into _objTimeParams, so a save carries the
 * edited values only if it has run first.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.BasicChildViews
{
    /// <summary>
    /// DevTime.xaml 的交互逻辑
    /// </summary>
    public partial class DevTime : UserControl
    {
        /// <summary>
        /// Mirrors the NTP check box through RefreshSyncNtpAbility. While true, HandleTimer stops
        /// redrawing the clock, and GetNTPServerValue stores a chosen server instead of "Auto".
        /// </summary>
        bool _bIsSyncWithNtpSrv;
        /// <summary>
        /// Set while the user has a time, time zone or calendar drop-down open, and during a
        /// terminal sync. HandleTimer skips redraws while it is set, and OnSelectTimeClose reads it
        /// to decide whether to remove the DST lead.
        /// </summary>
        bool _bIsUserChgDate;
        /// <summary>
        /// Drives the visibility of the DST rows in RefreshDSTSelection. It is loaded from
        /// _objTimeParams._bIsDst whenever device settings are shown, and from the check box when
        /// the user toggles it.
        /// </summary>
        bool _bIsDSTEnable;
        /// <summary>
        /// Set once per read to the opposite of the device's DST state, before any user edit. It is
        /// handed to SyncTimeToTerminal and CalcDevDSTOffsetTime so they know whether DST was off
        /// on the device.
        /// </summary>
        bool _bLastDSTIsDisable;
        /// <summary>
        /// True while the 1 to 12 hour list is bound. RefreshDevTimeUI and OnSelectTimeClose use it
        /// to convert between the hour index plus AM/PM and a 24-hour hour.
        /// </summary>
        bool _bIsTimeFormat1Checked;
        /// <summary>
        /// Prevents a second timer task from being queued by repeated reads. HandleTimer clears it
        /// on exit so a later read can start a new one.
        /// </summary>
        bool _bIsBeginAutoTimer;
        /// <summary>
        /// Working copy of all time settings. Reads fill it from _objNorvenixSysTime,
        /// GetDeviceTimeUI fills it from the controls, and saves translate it back.
        /// </summary>
        DevTimeParams _objTimeParams;
        /// <summary>
        /// 1 when the VMS flags ask for DST to be calculated when syncing to the PC, otherwise 0.
        /// It also stays 0 when InitView receives no flags.
        /// </summary>
        int _nIsDevNeedCalcDSTOffset;
        /// <summary>
        /// Device-format time structure. HandleGetDeviceTimeSetting fills it from the device and
        /// HandleSetDeviceTimeSetting sends it.
        /// </summary>
        DeviceSystemTime _objNorvenixSysTime;
        SetupViewDevParams _objDevParams = null;
        /// <summary>
        /// Assigned in InitView. Most methods dereference it without a null check, so InitView must
        /// run before them; only the event handlers that test it first are guarded.
        /// </summary>
        SetupViewCommonParams _objDevSetupParams = null;

        /// <summary>
        /// DevTime init
        /// </summary>
        public DevTime()
        {
            // Both objects exist from construction, so handlers that read _objTimeParams before
            // InitView find an object rather than null.
            _objTimeParams = new DevTimeParams();
            _objNorvenixSysTime = new DeviceSystemTime();

            try
            {
                InitializeComponent();
            }
            catch (System.Exception EE)
            {
                // Most methods in this class wrap their body in this same catch, which passes the
                // exception to ExceptionParser with false as the first argument.
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Init view
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            // Stores the parameters, derives the DST-offset flag, then sets up the controls.
            // InitTimeRelated and InitViewUI both read _objDevSetupParams, so the assignments
            // below must come first.
            try
            {
                _objDevParams = objDevParams;
                // SetupViewCommonParams is a reference type, since it can be null. The field
                // therefore shares the caller's object and later sees its _bIsSaveConfigs and
                // _bIsUserControlLoaded values.
                _objDevSetupParams = objSetupViewCommonParams;

                DevFlagsFromVMS objFlagFromVMS = null;

                // With no device params, the null-conditional call is skipped, objFlagFromVMS
                // stays null and _nIsDevNeedCalcDSTOffset keeps its previous value.
                _objDevParams?.GetDevFlagsFromVMS(ref objFlagFromVMS);
                if (objFlagFromVMS != null)
                {
                    _nIsDevNeedCalcDSTOffset = objFlagFromVMS.IsNeedCalcDSTAtSyncTimeToPC() ? 1 : 0;
                }

                //Init view
                InitTimeRelated();
                // Runs after InitTimeRelated, because the lists must be bound before grids are
                // hidden. The hidden grid also decides which format controls GetDeviceTimeUI
                // reads.
                InitViewUI();
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Chooses which controls exist per device. An IVY device of the Norvenix brand hides DST,
        /// camera sync and the separate time and date format grids, leaving the combined format
        /// grid. Other IVY devices hide only the combined grid. Non-IVY devices show DST and camera
        /// sync.
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                //Decide to show which view
                if (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.IVY_DEV)
                {
                    //NVR individual configuration
                    if (_objDevSetupParams._nDevBrandType == DevBrandType.Norvenix)
                    {
                        DialogHelper.RefreshUIVisibility(DSTStackPanel, false);
                        DialogHelper.RefreshUIVisibility(SyncTimeToCameraGrid, false);
                        DialogHelper.RefreshUIVisibility(TimeFormatGrid, false);
                        DialogHelper.RefreshUIVisibility(DateFormatGrid, false);
                    }
                    else
                    {
                        // With the combined grid hidden, SplitTimeNDateFmtGrid stays visible, so
                        // GetDeviceTimeUI takes its separate time/date radio branch.
                        DialogHelper.RefreshUIVisibility(SplitTimeNDateFmtGrid, false);
                    }
                }
                else
                {
                    // The single-argument form is used here to show a control, as the Enable note
                    // in SwitchNTPServerUI also marks.
                    DialogHelper.RefreshUIVisibility(DSTStackPanel);
                    DialogHelper.RefreshUIVisibility(SyncTimeToCameraGrid);
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Binds every combo box to a CommonDictionary table, using Key as the selected value and
        /// Value as the text. It then sets a default index for each. The work runs through
        /// Dispatcher.Invoke, so it executes on the UI thread.
        /// </summary>
        private void InitTimeRelated()
        {
            try
            {
                TimeHourList.Dispatcher.Invoke(delegate ()
                {
                    TimeHourList.ItemsSource = CommonDictionary._dic0To23Number;
                    TimeHourList.SelectedValuePath = "Key";
                    TimeHourList.DisplayMemberPath = "Value";
                    TimeHourList.SelectedIndex = 0;

                    NTPServer.ItemsSource = CommonDictionary._dicNVRNtpServer;
                    NTPServer.SelectedValuePath = "Key";
                    NTPServer.DisplayMemberPath = "Value";
                    NTPServer.SelectedIndex = 0;

                    TimeMinuteList.ItemsSource = CommonDictionary._dic0To59Number;
                    TimeMinuteList.SelectedValuePath = "Key";
                    TimeMinuteList.DisplayMemberPath = "Value";
                    TimeMinuteList.SelectedIndex = 0;

                    TimeSecondList.ItemsSource = CommonDictionary._dic0To59Number;
                    TimeSecondList.SelectedValuePath = "Key";
                    TimeSecondList.DisplayMemberPath = "Value";
                    TimeSecondList.SelectedIndex = 0;

                    DSTFromMonth.ItemsSource = CommonDictionary._dicMonth;
                    DSTFromMonth.SelectedValuePath = "Key";
                    DSTFromMonth.DisplayMemberPath = "Value";
                    // Month and week lists are zero-based here. RefreshDSTSelection subtracts one
                    // from the stored values and GetDeviceTimeUI adds one back, so index 3 is
                    // stored as month 4.
                    DSTFromMonth.SelectedIndex = DSTFromMonth.Items.Count >= 3 ?
                    3 : 0; //April

                    DSTFromWhichWeek.ItemsSource = CommonDictionary._dicWhichWeek;
                    DSTFromWhichWeek.SelectedValuePath = "Key";
                    DSTFromWhichWeek.DisplayMemberPath = "Value";
                    DSTFromWhichWeek.SelectedIndex = 0; 

                    // Weekday index 0 is stored as day 7 by GetDeviceTimeUI, and day 7 is shown as
                    // index 0 by RefreshDSTSelection. Any other index is stored as the same
                    // number.
                    DSTFromWeekDay.ItemsSource = CommonDictionary._dicWeekDay;
                    DSTFromWeekDay.SelectedValuePath = "Key";
                    DSTFromWeekDay.DisplayMemberPath = "Value";
                    DSTFromWeekDay.SelectedIndex = 0;

                    DSTFromHour.ItemsSource = CommonDictionary._dic0To23Number;
                    DSTFromHour.SelectedValuePath = "Key";
                    DSTFromHour.DisplayMemberPath = "Value";
                    DSTFromHour.SelectedIndex = 0;

                    DSTToMonth.ItemsSource = CommonDictionary._dicMonth;
                    DSTToMonth.SelectedValuePath = "Key";
                    DSTToMonth.DisplayMemberPath = "Value";
                    DSTToMonth.SelectedIndex = 0;
                    DSTToMonth.SelectedIndex = DSTToMonth.Items.Count >= 9 ? 9 : 0;//October

                    DSTToWhichWeek.ItemsSource = CommonDictionary._dicWhichWeek;
                    DSTToWhichWeek.SelectedValuePath = "Key";
                    DSTToWhichWeek.DisplayMemberPath = "Value";
                    // Defaults the DST end week to index 4, which GetDeviceTimeUI later stores as
                    // week 5.
                    DSTToWhichWeek.SelectedIndex = DSTToWhichWeek.Items.Count >= 4 ? 4 : 0;

                    DSTToWeekDay.ItemsSource = CommonDictionary._dicWeekDay;
                    DSTToWeekDay.SelectedValuePath = "Key";
                    DSTToWeekDay.DisplayMemberPath = "Value";
                    DSTToWeekDay.SelectedIndex = 0;

                    DSTToHour.ItemsSource = CommonDictionary._dic0To23Number;
                    DSTToHour.SelectedValuePath = "Key";
                    DSTToHour.DisplayMemberPath = "Value";
                    DSTToHour.SelectedIndex = 0;

                    // IVY devices use their own DST lead time list. The index-to-minutes mapping
                    // in RennoRexConverter must use the same device type.
                    DSTAheadOfTime.ItemsSource = (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.IVY_DEV) ? CommonDictionary._dicIVYDSTAheadTime : CommonDictionary._dicDSTAheadTime;
                    // Only the index matters for this list. RennoRexConverter converts between
                    // this index and the lead in minutes held in _nAheadOfTime.
                    DSTAheadOfTime.SelectedValuePath = "Key";
                    DSTAheadOfTime.DisplayMemberPath = "Value";
                    DSTAheadOfTime.SelectedIndex = 0;

                });
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Copies the NTP check box into _bIsSyncWithNtpSrv. If any of the four named controls is
        /// still null, the flag is left as it was.
        /// </summary>
        private void RefreshSyncNtpAbility()
        {
            try
            {
                //Grid is hide or ntp server is not support
                if (IsSyncNtpSrv == null
                    || DeviceTimePicker == null
                    || SyncTerminalTimeBtn == null
                    || NTPServerSelection == null)
                {
                    return;
                }

                // An indeterminate check box (null IsChecked) counts as not syncing with NTP.
                _bIsSyncWithNtpSrv = IsSyncNtpSrv.IsChecked.GetValueOrDefault();
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Check box handler. It only refreshes the flag, which HandleTimer and GetNTPServerValue
        /// read later.
        /// </summary>
        private void HandleSyncNTPServer(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshSyncNtpAbility();
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Swaps the hour list between 1 to 12 and 0 to 23 to match the chosen format. It then
        /// redraws, so the hour index is recomputed for the new list.
        /// </summary>
        private void RefreshTimeFormat()
        {
            try
            {
                if (TimeFormat1 == null || AmOrPmComboBox == null)
                {
                    return;
                }

                // SelectedValuePath and DisplayMemberPath keep the values set in InitTimeRelated,
                // so only the source needs replacing.
                if (TimeFormat1.IsChecked.GetValueOrDefault())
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
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        private void HandleTimeFormat(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshTimeFormat();
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Shows or hides the DST rows and reloads every DST combo box from _objTimeParams. Months
        /// and weeks are one-based in storage and zero-based in the list. For example, a stored
        /// start month of 4 selects index 3.
        /// </summary>
        private void RefreshDSTSelection()
        {
            try
            {
                if (IsDstChecked == null
                    || DSTTimeFrom == null
                    || DSTTimeAheader == null
                    || DSTTimeTo == null)
                {
                    return;
                }

                DialogHelper.RefreshUIVisibility(DSTTimeFrom, _bIsDSTEnable);
                DialogHelper.RefreshUIVisibility(DSTTimeTo, _bIsDSTEnable);
                DialogHelper.RefreshUIVisibility(DSTTimeAheader, _bIsDSTEnable);

                IsDstChecked.IsChecked = _bIsDSTEnable;
                // A stored value of 0 gives index -1, which WPF treats as no selection.
                DSTFromMonth.SelectedIndex = _objTimeParams._nFWhichMonth - 1;
                DSTToMonth.SelectedIndex = _objTimeParams._nTWhichMonth - 1;
                DSTFromWhichWeek.SelectedIndex = _objTimeParams._nFWhichWeek - 1;
                DSTToWhichWeek.SelectedIndex = _objTimeParams._nTWhichWeek - 1;
                // Day 7 maps to index 0; days 1 to 6 map to the same index, so day 3 selects index
                // 3.
                DSTFromWeekDay.SelectedIndex = _objTimeParams._nFWhichDay == 7 ? 0 : _objTimeParams._nFWhichDay;
                DSTToWeekDay.SelectedIndex = _objTimeParams._nTWhichDay == 7 ? 0 : _objTimeParams._nTWhichDay;
                DSTFromHour.SelectedIndex = _objTimeParams._nFWhichHour;
                DSTToHour.SelectedIndex = _objTimeParams._nTWhichHour;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false,ref EE);
            }
        }

        /// <summary>
        /// DST check box handler. Because RefreshDSTSelection also reloads the combos from
        /// _objTimeParams, toggling DST puts back the last stored DST rule in place of any unsaved
        /// combo choice.
        /// </summary>
        private void HandleDSTBusiness(object sender, RoutedEventArgs e)
        {
            try
            {
                // An indeterminate state counts as DST off.
                _bIsDSTEnable = IsDstChecked.IsChecked.GetValueOrDefault();
                RefreshDSTSelection();
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Draws _objTimeParams._objDevTime into the date picker and the hour, minute and second
        /// lists. HandleTimer calls it from its task thread, so Dispatcher.Invoke moves the work
        /// onto the UI thread and waits for it.
        /// </summary>
        private void RefreshDevTimeUI()
        {
            this.Dispatcher.Invoke(delegate ()
            {
                try
                {
                    DateTime dtTime = _objTimeParams._objDevTime;

                    // The displayed time includes the DST lead. For example, a device time of
                    // 09:30 with a 60-minute lead shows 10:30. OnSelectTimeClose removes the lead
                    // again when the user picks a value.
                    if (_objTimeParams._bIsDst)
                    {
                        dtTime = dtTime.AddMinutes(_objTimeParams._nAheadOfTime);
                    }

                    // The date also comes from the shifted time, so a lead that crosses midnight
                    // shows the next day.
                    MonTimePicker.SelectedDate = dtTime;

                    //Caused by combo box' ui switch, we use ui control directly
                    if (_bIsTimeFormat1Checked)
                    {
                        // "hh" gives the 12-hour hour and "HH" the 24-hour hour. For 15:20, hh is
                        // "03", which gives index 3, and HH is 15, which selects PM (index 1).
                        string sValueHour = dtTime.ToString("hh");
                        string sValueAMOrPM = dtTime.ToString("HH");
                        int nDevHour = Convert.ToInt32(sValueHour);

                        // "hh" yields 12 for both 00:xx and 12:xx, and this maps both to index 0.
                        // AM/PM then tells them apart, which matches OnSelectTimeClose, where
                        // index 0 with PM gives hour 12.
                        if (nDevHour > 11)
                        {
                            nDevHour = 0;
                        }

                        TimeHourList.SelectedIndex = nDevHour;

                        AmOrPmComboBox.SelectedIndex = Convert.ToInt32(sValueAMOrPM) >= 12 ? 1 : 0;
                    }
                    else
                    {
                        // The index is used directly as the hour, the same way OnSelectTimeClose
                        // reads the index back as the hour.
                        TimeHourList.SelectedIndex = dtTime.Hour;
                    }

                    TimeMinuteList.SelectedIndex = dtTime.Minute;
                    TimeSecondList.SelectedIndex = dtTime.Second;
                }
                catch (System.Exception EE)
                {
                    ExceptionHelper.ExceptionParser(false, ref EE);
                }
            });
        }

        /// <summary>
        /// Sets the device time from the terminal. The flag below stops timer redraws while
        /// SyncTimeToTerminal rewrites _objTimeParams and the controls are updated to match.
        /// </summary>
        private void HandleSyncWithTerminal(object sender, RoutedEventArgs e)
        {
            int nTimeZone;

            try
            {
                //Update...
                _bIsUserChgDate = true;
                bool bIsNeedCalcDSTInfo = true;

                // The first argument is false and DST calculation is requested. The last-DST and
                // VMS offset flags pass along the device's state as it was when last read.
                _objTimeParams.SyncTimeToTerminal(false, _objDevSetupParams._nDevSDKType, bIsNeedCalcDSTInfo, _bLastDSTIsDisable, _nIsDevNeedCalcDSTOffset);

                //Get current time zone
                nTimeZone = (int)(-1 * TimeHelper.GetDevBaseUtcOffsetTimeSpan().TotalSeconds);

                // The time zone value is the negated offset in seconds. An offset of +8 hours
                // gives -28800, which is matched below against each item's TabIndex, the field
                // that carries zone values in this view.
                this.Dispatcher.Invoke(delegate ()
                {
                    //MonTimePicker
                    MonTimePicker.SelectedDate = _objTimeParams._objDevTime;
                    RefreshDevTimeUI();
                    // If no item carries a matching TabIndex, the current selection is left
                    // unchanged.
                    foreach (ComboBoxItem cbiItem in SetupTimeZone.Items)
                    {
                        if (cbiItem.TabIndex == nTimeZone)
                        {
                            SetupTimeZone.SelectedItem = cbiItem;
                            break;
                        }
                    }

                    // Converts the lead in minutes, which SyncTimeToTerminal may have changed,
                    // into the list index for this device type.
                    int nDSTIdx = 0;
                    RennoRexConverter.RefreshDSTAheadOfTime(_objDevSetupParams._nSDKDefinedDevType, _objTimeParams._nAheadOfTime, ref nDSTIdx);
                    DSTAheadOfTime.SelectedIndex = nDSTIdx;

                    //Others
                    IsDstChecked.IsChecked = _bIsDSTEnable = _objTimeParams._bIsDst;
                    RefreshDSTSelection();
                });

                // Dispatcher.Invoke is synchronous, so the controls are already updated when the
                // flag is cleared.
                _bIsUserChgDate = false;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Applies a new time zone to the held device time. Changes made before the control reports
        /// itself loaded are ignored, so selections made during setup do not shift the time.
        /// </summary>
        private void HandleSetupTimeZoneChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (null == SetupTimeZone)
                {
                    return;
                }

                // The chosen value is copied onto the combo's own TabIndex, which is where
                // GetDeviceTimeUI reads the time zone from.
                SetupTimeZone.TabIndex = ((ComboBoxItem)SetupTimeZone.SelectedItem).TabIndex;

                //Sync Dev time and UTC offset
                int nPreviousUtcOffset = _objTimeParams._nTimeZone;
                int nNewUtcOffset = SetupTimeZone.TabIndex;
                // Zone values are negated offsets in seconds, so the difference is the clock
                // shift. Going from UTC+8 (-28800) to UTC (0) gives -28800, which turns 12:00 into
                // 04:00.
                int nTimeDelta = nPreviousUtcOffset - nNewUtcOffset;

                _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddSeconds(nTimeDelta);
                _objTimeParams._nTimeZone = SetupTimeZone.TabIndex;

                // Ends the edit that OnSelectTimeZone began when the drop-down opened.
                _bIsUserChgDate = false;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Fires for the time zone drop-down. It marks a user edit only when the list is actually
        /// open, and HandleSetupTimeZoneChg clears the mark again.
        /// </summary>
        private void OnSelectTimeZone(object sender, EventArgs e)
        {
            try
            {
                if (((ComboBox)sender).IsDropDownOpen == true)
                {
                    _bIsUserChgDate = true;
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Get user control values
        /// </summary>
        /// <returns></returns>
        public bool GetNCheckTimeCfgsUI()
        {
            // Validates, then copies the controls into _objTimeParams. It returns true only when
            // validation passes and GetDeviceTimeUI succeeds; any exception leaves the result
            // false.
            bool bResult = false;

            try
            {
                //Check DST
                if (_bIsDSTEnable && _objDevSetupParams._nDevSDKType == DevSDKType.NORVENIX_SDK1_8103_V12_DOWN)
                {
                    // This check applies only to that SDK type with DST on. Equal start and end
                    // months raise a setup notification and stop the save.
                    int nDSTFromMonthIdx = DSTFromMonth.SelectedIndex;
                    int nDSTToMonthIdx = DSTToMonth.SelectedIndex;
                    if (nDSTFromMonthIdx == nDSTToMonthIdx)
                    {
                        ViewsModule.NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask,
                            LanguageDefines._objDSTMonthCannotBeSame.ToString());
                        return bResult;
                    }
                }
              
                // Fills _objTimeParams from the controls; a false result aborts the save.
                if (!GetDeviceTimeUI())
                {
                    return bResult;
                }
                
                bResult = true;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }

            return bResult;
        }

        /// <summary>
        /// Selects the NTP list entry that matches the stored server, or the last entry with the
        /// custom text box shown when there is no match. An empty server leaves the list selection
        /// unchanged.
        /// </summary>
        private void SwitchNTPServerUI()
        {
            try
            {
                // The text box always receives the stored server, so a custom server is already in
                // place if the last entry is shown.
                CustomNTPSvr.Text = _objTimeParams._sNtpSrv;
                
                if (!StringHelper.IsEmpty(ref _objTimeParams._sNtpSrv))
                {
                    int nFindIdx = -1;

                    // The dictionary is indexed by the numbers 0 to Count-1, so the loop expects
                    // those to be its keys.
                    for (int idx = 0; idx < CommonDictionary._dicNVRNtpServer.Count; idx++)
                    {
                        if (CommonDictionary._dicNVRNtpServer[idx] == _objTimeParams._sNtpSrv)
                        {
                            nFindIdx = idx;
                            break;
                        }
                    }

                    if (nFindIdx == -1)
                    {
                        // GetNTPServerValue treats the last entry as the custom choice and reads
                        // the text box for it.
                        NTPServer.SelectedIndex = CommonDictionary._dicNVRNtpServer.Count > 0 ? CommonDictionary._dicNVRNtpServer.Count - 1 : 0;
                        DialogHelper.RefreshUIVisibility(CustomNTPSvr);//Enable
                    }
                    else
                    {
                        NTPServer.SelectedIndex = nFindIdx;
                        DialogHelper.RefreshUIVisibility(CustomNTPSvr, false);//Disable
                    }
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Loads every control from _objTimeParams after a read, on the UI thread. It also starts
        /// the one-second timer task if none is running.
        /// </summary>
        private void SetDevTimeRelatedUI()
        {
            this.Dispatcher.Invoke(delegate ()
            {
                try
                {
                    SwitchNTPServerUI();
                    
                    foreach (ComboBoxItem cbiItem in SetupTimeZone.Items)
                    {
                        if (cbiItem.TabIndex == _objTimeParams._nTimeZone)
                        {
                            SetupTimeZone.SelectedItem = cbiItem;
                            break;
                        }
                    }

                    // Saved here and written back below, so _objDevTime leaves this block
                    // unchanged whatever handlers the control changes trigger.
                    DateTime dtTime = _objTimeParams._objDevTime;
                    SyncTimeToIPCBtn.IsChecked = _objTimeParams._bSyncIPCTime;
                    IsSyncNtpSrv.IsChecked = _objTimeParams._bIsTimeSource;

                    // Refreshes _bIsSyncWithNtpSrv right away, so the timer knows whether to
                    // redraw.
                    RefreshSyncNtpAbility();

                    // Any unknown stored date format falls back to year-month-day.
                    switch (_objTimeParams._nDateFormat)
                    {
                        case (int)(SupportDateFormat.YYYY_MM_DD):
                            {
                                DateFormat1.IsChecked = true;
                                break;
                            }
                        case (int)(SupportDateFormat.DD_MM_YYYY):
                            {
                                DateFormat2.IsChecked = true;
                                break;
                            }
                        case (int)(SupportDateFormat.MM_DD_YYYY):
                            {
                                DateFormat3.IsChecked = true;
                                break;
                            }
                        default:
                            {
                                DateFormat1.IsChecked = true;
                                break;
                            }
                    }

                    // Also selects the matching combined format radio. For 24-hour, year-month-day
                    // checks radio 2 and day-month-year checks radio 4. For 12-hour,
                    // year-month-day checks radio 1 and month-day-year checks radio 3. Other pairs
                    // check no combined radio. GetDeviceTimeUI maps the radios back the same way.
                    switch (_objTimeParams._nTimeFormat)
                    {
                        case (int)(SupportTimeFormat.FORMAT_24_HOUR):
                            {
                                TimeFormat2.IsChecked = true;
                                //Manual update hour list
                                _bIsTimeFormat1Checked = false;
                                TimeHourList.ItemsSource = CommonDictionary._dic0To23Number;
                                TimeHourList.SelectedValuePath = "Key";
                                TimeHourList.DisplayMemberPath = "Value";
                                // The hour resets to the first entry here; the real hour appears
                                // on the next RefreshDevTimeUI call, such as a timer tick.
                                TimeHourList.SelectedIndex = 0;

                                if (_objTimeParams._nDateFormat == (int)(SupportDateFormat.YYYY_MM_DD))
                                {
                                    TimeNDateFormat2.IsChecked = true;
                                }
                                else if (_objTimeParams._nDateFormat == (int)(SupportDateFormat.DD_MM_YYYY))
                                {
                                    TimeNDateFormat4.IsChecked = true;
                                }

                                break;
                            }
                        // Any unknown time format is treated as 12-hour.
                        case (int)(SupportTimeFormat.FORMAT_12_HOUR):
                        default:
                            {
                                TimeFormat1.IsChecked = true;
                                //Manual update hour list
                                _bIsTimeFormat1Checked = true;
                                TimeHourList.ItemsSource = CommonDictionary._dic1To12Number;
                                TimeHourList.SelectedValuePath = "Key";
                                TimeHourList.DisplayMemberPath = "Value";
                                TimeHourList.SelectedIndex = 0;

                                if (_objTimeParams._nDateFormat == (int)(SupportDateFormat.YYYY_MM_DD))
                                {
                                    TimeNDateFormat1.IsChecked = true;
                                }
                                else if (_objTimeParams._nDateFormat == (int)(SupportDateFormat.MM_DD_YYYY))
                                {
                                    TimeNDateFormat3.IsChecked = true;
                                }
                        
                                break;
                            }
                    }

                    _objTimeParams._objDevTime = dtTime;

                    if (!_bIsBeginAutoTimer)
                    {
                        _bIsBeginAutoTimer = true;
                        // Queued under the DeviceAutoTimer menu id; HandleTimer runs its loop only
                        // for that id.
                        ThreadQueueDispatcher.PushDevSetupBusinessTask((int)(DeviceSetupMenu.DeviceAutoTimer), HandleTimer);
                    }

                    _bIsDSTEnable = _objTimeParams._bIsDst;
                    // Recorded on each read, before any user edit, as the DST state the device
                    // had.
                    _bLastDSTIsDisable = !_bIsDSTEnable;//First save last DST status

                    //DST ahead of time
                    int nDSTIdx = 0;
                    // Converts the stored lead in minutes into the list index for this device
                    // type.
                    RennoRexConverter.RefreshDSTAheadOfTime(_objDevSetupParams._nSDKDefinedDevType, _objTimeParams._nAheadOfTime, ref nDSTIdx);
                    DSTAheadOfTime.SelectedIndex = nDSTIdx;

                    //Refresh others
                    RefreshDSTSelection();
                }
                catch (System.Exception EE)
                {
                    ExceptionHelper.ExceptionParser(false, ref EE);
                }
            });
        }

        /// <summary>
        /// Reads the device time into _objNorvenixSysTime and translates it into _objTimeParams.
        /// The controls are refreshed only when the result is 0, although the translation runs
        /// either way. It returns the same value it writes to nResult.
        /// </summary>
        private int HandleGetDeviceTimeSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetBasicBusiness.HandleGetDeviceTime(ref nResult, ref sNotification, ref _objDevParams, ref _objNorvenixSysTime);
                _objTimeParams.TranslateFromNorvenixDevTime(_objDevSetupParams._nSDKDefinedDevType, ref _objNorvenixSysTime);

                if (0 == nResult)
                {
                    SetDevTimeRelatedUI();
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }

            return nResult;
        }

        /// <summary>
        /// Chooses the server string to save. With NTP sync on, the last list entry means the
        /// custom text box and any other entry gives its dictionary value. With sync off, "Auto" is
        /// stored.
        /// </summary>
        private void GetNTPServerValue()
        {
            try
            {
                if(_bIsSyncWithNtpSrv)
                {
                    string sValue = "";
                    // Relies on GetDeviceTimeUI having already raised a negative selection to 0.
                    bool isForCamera = NTPServer.SelectedIndex == CommonDictionary._dicNVRNtpServer.Count - 1 ? true : false;

                    if (!isForCamera)
                    {
                        sValue = CommonDictionary._dicNVRNtpServer[NTPServer.SelectedIndex];
                    }
                    else
                    {
                        sValue = CustomNTPSvr.Text;
                    }

                    _objTimeParams._sNtpSrv = sValue;
                }
                else
                {
                    _objTimeParams._sNtpSrv = "Auto";
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Copies every control into _objTimeParams, then lets CalcDevDSTOffsetTime adjust the DST
        /// data. It returns true unless an exception occurs. Format values come from either the
        /// separate or the combined radios, depending on which grid InitViewUI left visible.
        /// </summary>
        private bool GetDeviceTimeUI()
        {
            bool bResult = false;

            try
            {
                int nDSTNeed;
                // Converts the lead list index into minutes, written into _nAheadOfTime. It also
                // produces nDSTNeed, which is passed to CalcDevDSTOffsetTime at the end.
                RennoRexConverter.GetDSTAheadOfTimeUI(_objDevSetupParams._nSDKDefinedDevType, DSTAheadOfTime.SelectedIndex, ref _objTimeParams._nAheadOfTime, out nDSTNeed);

                // If no date radio is checked in this branch, _nDateFormat keeps its previous
                // value.
                if (Visibility.Visible == SplitTimeNDateFmtGrid.Visibility)
                {
                    //Time format
                    if (TimeFormat1.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nTimeFormat = (int)(SupportTimeFormat.FORMAT_12_HOUR);
                    }
                    else
                    {
                        _objTimeParams._nTimeFormat = (int)(SupportTimeFormat.FORMAT_24_HOUR);
                    }

                    //Date format
                    if (DateFormat1.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nDateFormat = (int)(SupportDateFormat.YYYY_MM_DD);
                    }
                    else if (DateFormat2.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nDateFormat = (int)(SupportDateFormat.DD_MM_YYYY);
                    }
                    else if (DateFormat3.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nDateFormat = (int)(SupportDateFormat.MM_DD_YYYY);
                    }
                }
                else
                {
                    // Each combined radio sets both formats: 1 gives year-month-day 12-hour, 2
                    // gives year-month-day 24-hour, 3 gives month-day-year 12-hour and 4 gives
                    // day-month-year 24-hour. With none checked, both keep their previous values.
                    if (TimeNDateFormat1.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nDateFormat = (int)(SupportDateFormat.YYYY_MM_DD);
                        _objTimeParams._nTimeFormat = (int)(SupportTimeFormat.FORMAT_12_HOUR);
                    }
                    else if (TimeNDateFormat2.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nDateFormat = (int)(SupportDateFormat.YYYY_MM_DD);
                        _objTimeParams._nTimeFormat = (int)(SupportTimeFormat.FORMAT_24_HOUR);
                    }
                    else if (TimeNDateFormat3.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nDateFormat = (int)(SupportDateFormat.MM_DD_YYYY);
                        _objTimeParams._nTimeFormat = (int)(SupportTimeFormat.FORMAT_12_HOUR);
                    }
                    else if (TimeNDateFormat4.IsChecked.GetValueOrDefault())
                    {
                        _objTimeParams._nDateFormat = (int)(SupportDateFormat.DD_MM_YYYY);
                        _objTimeParams._nTimeFormat = (int)(SupportTimeFormat.FORMAT_24_HOUR);
                    }
                }

                // Read from the combo's TabIndex, which HandleSetupTimeZoneChg sets to the
                // selected zone value.
                _objTimeParams._nTimeZone = Convert.ToInt32(SetupTimeZone.TabIndex);


                //Auto Synchronization
                _objTimeParams._bSyncIPCTime = SyncTimeToIPCBtn.IsChecked.GetValueOrDefault();
                // The NTP sync check box is saved as the time source flag.
                _objTimeParams._bIsTimeSource = IsSyncNtpSrv.IsChecked.GetValueOrDefault();
                
                // A negative selection is raised to the first entry before GetNTPServerValue
                // indexes the dictionary.
                if(NTPServer.SelectedIndex < 0)
                {
                    NTPServer.SelectedIndex = 0;
                }
                GetNTPServerValue();

                //DST
                _objTimeParams._bIsDst = IsDstChecked.IsChecked.GetValueOrDefault();
                // List indices are zero-based and stored values one-based, so index 3 is stored as
                // month 4.
                _objTimeParams._nFWhichMonth = DSTFromMonth.SelectedIndex + 1;
                _objTimeParams._nTWhichMonth = DSTToMonth.SelectedIndex + 1;
                _objTimeParams._nFWhichWeek = DSTFromWhichWeek.SelectedIndex + 1;
                _objTimeParams._nTWhichWeek = DSTToWhichWeek.SelectedIndex + 1;
                // Weekday index 0 is stored as 7 by the two checks below; any other index is
                // stored unchanged.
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

                // Runs last, because it works from the DST fields and lead just collected.
                _objTimeParams.CalcDevDSTOffsetTime(false,
                    _objDevSetupParams._nDevSDKType, 
                    _nIsDevNeedCalcDSTOffset, 
                    _bLastDSTIsDisable, 
                    nDSTNeed);

                bResult = true;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }

            return bResult;
        }

        /// <summary>
        /// Translates _objTimeParams into the device structure and writes it to the device,
        /// returning the result it writes to nResult.
        /// </summary>
        private int HandleSetDeviceTimeSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                _objTimeParams.TranslateToNorvenixDevTime(ref _objNorvenixSysTime);
                DevSetBasicBusiness.HandleSetDeviceTime(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objNorvenixSysTime);
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }

            return nResult;
        }

        /// <summary>
        /// Background loop that keeps the displayed clock running between reads. It adds one second
        /// per iteration and redraws unless NTP sync is on or the user is editing a value. The loop
        /// ends on cancellation or when setup is quit, then returns 0. Any other menu id returns 1
        /// at once.
        /// </summary>
        private int HandleTimer(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 1;

            try
            {
                if (nSetupMenuName != DeviceSetupMenu.DeviceAutoTimer)
                {
                    // Clearing the flag lets the next SetDevTimeRelatedUI queue a new timer.
                    _bIsBeginAutoTimer = false;
                    return nResult;
                }

                //if menu is changed, not in SETUP or user logout
                while (!ct.IsCancellationRequested && !SetupWindowHelperEx.CheckIfSetupQuited())
                {
                    try
                    {
                        // The time advances even while redraws are skipped, so the display is
                        // current as soon as the user finishes editing.
                        _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddSeconds(1);

                        if (!_bIsSyncWithNtpSrv && !_bIsUserChgDate)
                        {
                            // When camera's system time is async with ntp and user is change the date ,
                            // Refresh device time will cause flashing on UI
                            RefreshDevTimeUI();
                        }
                    }
                    catch (System.Exception EE)
                    {
                        ExceptionHelper.ExceptionParser(false, ref EE);
                    }
                    finally
                    {
                        // In finally, so an iteration that throws still waits a second before the
                        // next one.
                        Thread.Sleep(1000);
                    }
                }

                // Clearing the flag after the loop allows the timer to be started again by a later
                // read.
                nResult = 0;
                _bIsBeginAutoTimer = false;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }

            return nResult;
        }

        /// <summary>
        /// Handle control configures business
        /// </summary>
        public void HandleDeviceTimeSetting(ref int nResult, ref string sNotification)
        {
            // A read or a save, depending on the shared setup parameters. A save is always
            // followed by a fresh read, so the controls show what the device actually holds.
            try
            {
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    //Get settings and refresh ui
                    HandleGetDeviceTimeSetting(ref nResult, ref sNotification);
                }
                else
                {
                    // Sends the values previously collected by GetNCheckTimeCfgsUI; the caller's
                    // nResult and sNotification carry the outcome of this write.
                    HandleSetDeviceTimeSetting(ref nResult, ref sNotification);

                    // The read-back uses its own result variables, so its outcome does not
                    // overwrite the write result reported to the caller.
                    int nSConfigResult = 0;
                    string sSConfigNotification = String.Empty;
                    // Waits a second after the write before reading the settings back from the
                    // device.
                    Thread.Sleep(1000);

                    //Get command, making time refresh asynchronous
                    HandleGetDeviceTimeSetting(ref nSConfigResult, ref sSConfigNotification);
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Shows the custom server box only when the last entry is selected, the same entry
        /// GetNTPServerValue reads the box for. Changes made before the control is loaded are
        /// ignored.
        /// </summary>
        private void OnNTPSvrChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (null == NTPServer)
                {
                    return;
                }

                if (NTPServer.SelectedIndex < 0)
                {
                    NTPServer.SelectedIndex = 0;
                }

                if (CommonDictionary._dicNVRNtpServer.Count - 1 == NTPServer.SelectedIndex)
                {
                    DialogHelper.RefreshUIVisibility(CustomNTPSvr);//Enable
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(CustomNTPSvr, false);
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        private void MakeDateTimeObj(ref DeviceSystemTime st, ref DateTime objCurrentTime)
        {
            try
            {
                string sDevTime = st.year.ToString() + "-" + st.month.ToString() + "-" + st.day.ToString() + " ";
                sDevTime += st.hour.ToString() + ":" + st.min.ToString() + ":" + st.sec.ToString();

                objCurrentTime = Convert.ToDateTime(sDevTime);
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Fires for the hour, minute, second and AM/PM drop-downs. An open list marks a user edit
        /// so the timer stops redrawing over the selection.
        /// </summary>
        private void OnSelectTime(object sender, EventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (((ComboBox)sender).IsDropDownOpen == true)
                {
                    _bIsUserChgDate = true;
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Applies a closed time drop-down to _objDevTime. The AM/PM list shifts the time by twelve
        /// hours and returns; any other list rebuilds the time from the picker date and the three
        /// lists.
        /// </summary>
        private void OnSelectTimeClose(object sender, EventArgs e)
        {
            try
            {
                // Captured before the flag is cleared, so the DST step below knows whether a
                // drop-down was open.
                bool bIsOpenBlock = _bIsUserChgDate;
                ComboBox cbTime = (ComboBox)sender;

                if (false == cbTime.IsDropDownOpen)
                {
                    _bIsUserChgDate = false;
                }

                if (cbTime.Name.Equals(AmOrPmComboBox.Name))
                {
                    // Picking AM subtracts 12 hours from a shown afternoon time. Picking PM adds 12
                    // hours to a shown morning time only when the device format is 12-hour.
                    DateTime dtShown = _objTimeParams._bIsDst ?
                        _objTimeParams._objDevTime.AddMinutes(_objTimeParams._nAheadOfTime) : _objTimeParams._objDevTime;

                    // AM picked while the shown hour is 12 or later moves the device time back
                    // twelve hours, so 15:20 becomes 03:20.
                    if (AmOrPmComboBox.SelectedIndex == 0)
                    {
                        if (dtShown.Hour >= 12)
                        {
                            _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddHours(-12);
                        }
                    }
                    else if (dtShown.Hour < 12 && (int)(SupportTimeFormat.FORMAT_12_HOUR) == _objTimeParams._nTimeFormat)
                    {
                        // PM picked while the shown hour is before 12 adds twelve hours only if
                        // the stored format is 12-hour, so 03:20 becomes 15:20.
                        _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddHours(12);
                    }

                    return;
                }

                int nHour = TimeHourList.SelectedIndex;
                // In 12-hour mode with PM, index 3 gives hour 15 and index 0 gives 12. With AM,
                // index 0 gives 0.
                if (_bIsTimeFormat1Checked && AmOrPmComboBox.SelectedIndex == 1)
                {
                    nHour += 12;
                }
                int nMinute = TimeMinuteList.SelectedIndex;
                int nSecond = TimeSecondList.SelectedIndex;
               
                // The hour is rebuilt from the current device time shifted by the hour difference,
                // so a 12-hour list index still moves the clock by whole hours without leaving the
                // day. Example: in 24-hour mode, device time 15:20 and index 3 picked gives
                // 15 + (3 - 15) = 3, so the new hour is 03.
                DateTime objTimeChged =
                    new DateTime(MonTimePicker.SelectedDate.Value.Year, MonTimePicker.SelectedDate.Value.Month, MonTimePicker.SelectedDate.Value.Day,
                    _objTimeParams._objDevTime.AddHours(nHour - _objTimeParams._objDevTime.Hour).Hour, nMinute, nSecond);

                _objTimeParams._objDevTime = objTimeChged;
                // The lead is removed only after a hour, minute or second list closes. Closes from
                // other lists, or closes with no open drop-down, leave the rebuilt time as it is.
                if (cbTime.Name.Equals(TimeHourList.Name) || cbTime.Name.Equals(TimeMinuteList.Name)
                    || cbTime.Name.Equals(TimeSecondList.Name))
                {
                    // The shown hour already carries the DST lead added in RefreshDevTimeUI, so
                    // when the user picks an hour, minute or second while DST is on, the lead is taken back out to
                    // keep _objDevTime in device time. Example: a 60 minute lead and a picked hour
                    // of 10 store 09.
                    if (bIsOpenBlock && _objTimeParams._bIsDst) // reduce DST
                    {
                        _objTimeParams._objDevTime = _objTimeParams._objDevTime.AddMinutes(-1 * _objTimeParams._nAheadOfTime);
                    }
                }
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// A calendar that opens after loading marks a user edit, so the timer stops redrawing
        /// until OnCalendarClosed.
        /// </summary>
        private void OnCalendarOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (!(sender is DatePicker))
                {
                    return;
                }

                // Cleared again in OnCalendarClosed.
                _bIsUserChgDate = true;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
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

                // Keeps the time of day from _objDevTime, which excludes the DST lead, and
                // replaces only the date with the picked one.
                DateTime objTimeChged =
                    new DateTime(MonTimePicker.SelectedDate.Value.Year, MonTimePicker.SelectedDate.Value.Month, MonTimePicker.SelectedDate.Value.Day,
                    _objTimeParams._objDevTime.Hour, _objTimeParams._objDevTime.Minute, _objTimeParams._objDevTime.Second);

                _objTimeParams._objDevTime = objTimeChged;

                // Ends the edit begun in OnCalendarOpened, so the timer resumes redrawing.
                _bIsUserChgDate = false;
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Checks the matching separate time format radio, then rebinds the hour list and redraws
        /// through RefreshTimeFormat.
        /// </summary>
        private void Choose12Or24HourMode(bool bIs12HourModeNot24)
        {
            try
            {
                if (bIs12HourModeNot24)
                {
                    TimeFormat1.IsChecked = true;
                }
                else
                {
                    TimeFormat2.IsChecked = true;
                }

                RefreshTimeFormat();
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Combined radio 1 is a 12-hour format, as in GetDeviceTimeUI.
        /// </summary>
        private void HandleClickTimeNDate1(object sender, RoutedEventArgs e)
        {
            try
            {
                Choose12Or24HourMode(true);
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Combined radio 2 is a 24-hour format.
        /// </summary>
        private void HandleClickTimeNDate2(object sender, RoutedEventArgs e)
        {
            try
            {
                Choose12Or24HourMode(false);
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }
        /// <summary>
        /// Combined radio 3 is a 12-hour format.
        /// </summary>
        private void HandleClickTimeNDate3(object sender, RoutedEventArgs e)
        {
            try
            {
                Choose12Or24HourMode(true);
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }

        /// <summary>
        /// Combined radio 4 is a 24-hour format.
        /// </summary>
        private void HandleClickTimeNDate4(object sender, RoutedEventArgs e)
        {
            try
            {
                Choose12Or24HourMode(false);
            }
            catch (System.Exception EE)
            {
                ExceptionHelper.ExceptionParser(false, ref EE);
            }
        }
    }
}

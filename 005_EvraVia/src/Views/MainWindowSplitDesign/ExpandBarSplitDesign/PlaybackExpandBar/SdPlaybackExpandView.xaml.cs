/*
 * Drives the SD-card playback panel: pick a day, a from/to time, a record type and a device, then
 * search and list the recordings found as numbered rows. The most recently built instance is kept
 * in a static field, and the static entry points forward to it so other playback views can fill,
 * clear or select rows, raise the low-power sleep window, or pass on a record time span. The
 * record list and the record-type list are static, so every instance and the download window share
 * them. Heavy setup runs once on the first Loaded event, guarded by a flag, while the record-type
 * combo is rebuilt on every load.
 */
using IVYAppSkin.Controls.Button;
using CyvaRia.StreamPlayer.PlaybackWndHelper;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.Views.DIYViews.DeviceRelated;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.Views.PlaybackDevList;
using EvraVia.Views.PlaybackDownload;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static CynoNia.SDK.RennoRexConverter;
using static CynoNia.Defines.LanguageDefines;
using Window = System.Windows.Window;
using IVYCommonView.Device;

namespace EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar
{
    /// <summary>
    /// SdPlaybackExpandView.xaml 的交互逻辑
    /// Because of SD playback needed FileStyleRecordList,will be hide another panel
    /// </summary>
    public partial class SdPlaybackExpandView : UserControl
    {
        /// <summary>
        /// Set by each constructor, so it always points at the latest instance; every static
        /// forwarder returns without effect while it is null.
        /// </summary>
        private static SdPlaybackExpandView _objSdPlaybackExpandView = null;
        private bool _bHasInitedView = false;

        /// <summary>
        /// Holds at most the one device chosen by the last search; it stays null until the first
        /// Loaded event, so GetPlaybackDevKeys returns null before then.
        /// </summary>
        private List<DeviceViewKeys> _listDevKeysToSearchRecords = null;
        /// <summary>
        /// Static backing list for the record-type combo, cleared and refilled by InitSearchTypeUI.
        /// </summary>
        private static ObservableCollection<FileStyleRecordType> _listFileStyleRecordTypes = null;
        /// <summary>
        /// Static list bound to FileStyleRecordList and handed by reference to the download window,
        /// so rows added here appear in both.
        /// </summary>
        private static ObservableCollection<FileStyleRecordInfos> _listFileStyleRecordInfos = null;

        /// <summary>
        /// Non-null only while a download dialog is open; HandlePopupLowPowerSleepNoticeUI uses it
        /// as the sign that a download is running.
        /// </summary>
        private PlaybackDownloaderView _objPlaybackDownloaderView = null;

        /// <summary>
        /// Construct the view and keep its instance
        /// </summary>
        public SdPlaybackExpandView()
        {
            try
            {
                InitializeComponent();

                // Stored after InitializeComponent, so the static forwarders never reach an
                // instance whose named controls were not created; if InitializeComponent throws,
                // the field keeps its previous value.
                _objSdPlaybackExpandView = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Init playback related UI related
        /// </summary>
        private void InitPlaybackUIRelated()
        {
            try
            {
                //Already inited,avoid repeat initialization
                if (_bHasInitedView)
                {
                    return;
                }

                // Created here rather than at declaration, so the search and low-power paths must
                // run after the first load.
                if (_listDevKeysToSearchRecords == null)
                {
                    _listDevKeysToSearchRecords = new List<DeviceViewKeys>();
                }

                // Created only once because it is static; a second instance binds its grid to the
                // same collection.
                if (_listFileStyleRecordInfos == null)
                {
                    _listFileStyleRecordInfos = new ObservableCollection<FileStyleRecordInfos>();
                }

                //bind ItemsSource
                FileStyleRecordList.ItemsSource = _listFileStyleRecordInfos;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle loaded at file style playback
        /// </summary>
        /// <param name="sender">trigger object</param>
        /// <param name="e">event object</param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Init DataContext at load because it will not triggered at BaseExpandView
                if(PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                {
                    this.DataContext = objPlaybackUICtrlModule;
                }

                // Runs before the guard, so every load rebuilds the type combo and resets its
                // selection to the first entry, even after the first init.
                InitSearchTypeUI();

                //Already inited,avoid repeat initialization
                if (_bHasInitedView)
                {
                    // The flag is set only after InitTimeRelated and InitPlaybackUIRelated,
                    // because both return early when it is already true; setting it earlier would
                    // skip their setup on the first load.
                    return;
                }

                //Init datepicker now date
                SdFileDatePicker.SelectedDate = DateTime.Now;

                //Init time related searching record
                InitTimeRelated();
                     
                //Init playback ui related
                InitPlaybackUIRelated();

                //It has been inited
                _bHasInitedView = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Init searching type UI
        /// </summary>
        private void InitSearchTypeUI()
        {
            try
            {
                // Created lazily because the field is static and shared by all instances.
                if (_listFileStyleRecordTypes == null)
                {
                    _listFileStyleRecordTypes = new ObservableCollection<FileStyleRecordType>();
                }

                if (_listFileStyleRecordTypes == null)
                {
                    return;
                }

                // Clearing before adding keeps the combo at three entries however often this runs,
                // and re-reading each ToString picks up whatever text the language objects return
                // at that moment.
                _listFileStyleRecordTypes.Clear();

                // nIndex matches the position in the list (0, 1, 2), so SelectedIndex and the
                // selected value agree; HandleSearchRecordList relies on this when it switches on
                // SelectedIndex.
                FileStyleRecordType RecordAll = new FileStyleRecordType
                {
                    nIndex = 0,
                    sRecordTypeName = _objAll.ToString()
                };
                _listFileStyleRecordTypes.Add(RecordAll);

                FileStyleRecordType RecordSchedule = new FileStyleRecordType
                {
                    nIndex = 1,
                    sRecordTypeName = _objScheduleRecord.ToString()
                };
                _listFileStyleRecordTypes.Add(RecordSchedule);

                FileStyleRecordType RecordAlarm = new FileStyleRecordType
                {
                    nIndex = 2,
                    sRecordTypeName = _objAlarmRecord.ToString()
                };
                _listFileStyleRecordTypes.Add(RecordAlarm);

                SdRecordType.ItemsSource = _listFileStyleRecordTypes;
                SdRecordType.SelectedValuePath = "nIndex";
                SdRecordType.DisplayMemberPath = "sRecordTypeName";
                // Index 0 is the entry built from _objAll, which HandleSearchRecordList maps to
                // AllRecord.
                SdRecordType.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Init core call for :InitSearchTypeUI
        /// </summary>
        internal static void InitSearchType()
        {
            try
            {
                // Does nothing until the first view has been constructed.
                if(_objSdPlaybackExpandView == null)
                {
                    return;
                }
                _objSdPlaybackExpandView.InitSearchTypeUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Init timeing related
        /// </summary>
        private void InitTimeRelated()
        {
            try
            {
                //Already inited,avoid repeat initialization
                if (_bHasInitedView)
                {
                    return;
                }

                #region From timeing related UI
                // Each time combo shows the dictionary Value and returns its Key; GetSearchTime
                // reads SelectedIndex instead, so entries must run in order from 0 for the index
                // to equal the shown number.
                SdTimeFromHour.ItemsSource = CommonDictionary._dic0To23Number;
                SdTimeFromHour.SelectedValuePath = "Key";
                SdTimeFromHour.DisplayMemberPath = "Value";
                SdTimeFromHour.SelectedIndex = 0; //default 0 clock

                SdTimeFromMinute.ItemsSource = CommonDictionary._dic0To59Number;
                SdTimeFromMinute.SelectedValuePath = "Key";
                SdTimeFromMinute.DisplayMemberPath = "Value";
                SdTimeFromMinute.SelectedIndex = 0; //default 0 clock

                SdTimeFromSecond.ItemsSource = CommonDictionary._dic0To59Number;
                SdTimeFromSecond.SelectedValuePath = "Key";
                SdTimeFromSecond.DisplayMemberPath = "Value";
                SdTimeFromSecond.SelectedIndex = 0; //default 0 clock
                #endregion

                #region To timeing related UI
                SdTimeToHour.ItemsSource = CommonDictionary._dic0To23Number;
                SdTimeToHour.SelectedValuePath = "Key";
                SdTimeToHour.DisplayMemberPath = "Value";
                // Count - 1 selects the last entry; with 24 hour entries and 60 minute and second
                // entries, the default range is 00:00:00 to 23:59:59 of the picked day.
                SdTimeToHour.SelectedIndex = CommonDictionary._dic0To23Number.Count - 1; //default last clock

                SdTimeToMinute.ItemsSource = CommonDictionary._dic0To59Number;
                SdTimeToMinute.SelectedValuePath = "Key";
                SdTimeToMinute.DisplayMemberPath = "Value";
                SdTimeToMinute.SelectedIndex = CommonDictionary._dic0To59Number.Count - 1; //default last clock

                SdTimeToSecond.ItemsSource = CommonDictionary._dic0To59Number;
                SdTimeToSecond.SelectedValuePath = "Key";
                SdTimeToSecond.DisplayMemberPath = "Value";
                SdTimeToSecond.SelectedIndex = CommonDictionary._dic0To59Number.Count - 1; //default last clock
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Set playing index from outside
        /// </summary>
        /// <param name="nPlayIndex">play list'index</param>
        public static void SetPlayIndex(int nPlayIndex)
        {
            try
            {
                // Callers may run before any view exists; the call is then dropped.
                if(_objSdPlaybackExpandView == null)
                {
                    return;
                }

                // The instance method marshals onto the grid's dispatcher, so this may be called
                // from a non-UI thread.
                _objSdPlaybackExpandView.SetPlayIndexUI(nPlayIndex);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Gets sd playbook dev keys list
        /// </summary>
        /// <returns></returns>
        internal static List<DeviceViewKeys> GetPlaybackDevKeys()
        {
            try
            {
                // Returns the live list, not a copy; callers see later changes and can change it.
                return _objSdPlaybackExpandView?._listDevKeysToSearchRecords;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Gets sd playback list
        /// </summary>
        /// <returns>record list</returns>
        public static ObservableCollection<FileStyleRecordInfos> GetSdPlaybackList()
        {
            try
            {
                // Does not depend on an instance; it returns null only before any view has loaded,
                // since the collection is created in InitPlaybackUIRelated.
                return _listFileStyleRecordInfos;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Clear file style playback list
        /// </summary>
        internal static void ClearFileStylePlaybackList()
        {
            try
            {
                if(_objSdPlaybackExpandView == null)
                {
                    return;
                }

                _objSdPlaybackExpandView.ClearSdPlaybackListUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Clear sd playback list UI
        /// </summary>
        private void ClearSdPlaybackListUI()
        {
            try
            {
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                {
                    return;
                }

                // Dispatcher.Invoke runs the block synchronously on the UI thread, which WPF needs
                // because the collection is bound to a grid; from the UI thread it runs in place.
                this.Dispatcher.Invoke(() =>
                {
                    // The total counter is reset to 0 even when the list was already empty or
                    // null.
                    if (_listFileStyleRecordInfos != null && _listFileStyleRecordInfos.Count > 0)
                    {
                        _listFileStyleRecordInfos.Clear();
                    }

                    //Set total number
                    objPlaybackUICtrlModule._FileStyleRecordTotalNum = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Set file play index UI
        /// </summary>
        /// <param name="nPlayIndex"></param>
        private void SetPlayIndexUI(int nPlayIndex)
        {
            try
            {
                // Selecting the row by index; an index outside the row range is left to the grid's
                // own handling.
                FileStyleRecordList.Dispatcher.Invoke(() =>
                {
                    FileStyleRecordList.SelectedIndex = nPlayIndex;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Generate file style record list
        /// </summary>
        public static void GenerateSdRecordList(DateTime objBeginTime, ref SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            try
            {
                if(_objSdPlaybackExpandView == null)
                {
                    return;
                }
                // listRecord is passed on by value, so the caller's SortedList reference is not
                // replaced.
                _objSdPlaybackExpandView.GenerateFileStyleRecordListUI(objBeginTime, listRecord);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 生成录像回放列表
        /// no necessary to alter ui logic
        /// </summary>
        private void GenerateFileStyleRecordListUI(DateTime objBeginTime, SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            try
            {
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                {
                    return;
                }

                // All list changes happen inside one synchronous UI-thread call, so the clear, the
                // refill and the total update happen in order with no other UI work in between.
                this.Dispatcher.Invoke(() =>
                {
                    // Called from the UI thread, the nested Dispatcher.Invoke inside runs
                    // directly, so old rows and the total are gone before the new rows are added.
                    ClearFileStylePlaybackList();

                    // Row numbers start at 1 and follow the SortedList key order, so the earliest
                    // key gets row 1.
                    int nNumber = 1;
                    // Each record gets its own try, so one bad entry is logged and skipped while
                    // the rest are still listed.
                    foreach (KeyValuePair<DateTime, DevPlaybackInfos> objRecordOrigin in listRecord)
                    {
                        try
                        {
                            long nBTicks = objRecordOrigin.Value._objBeginTime.Ticks;
                            long nETicks = objRecordOrigin.Value._objEndTime.Ticks;

                            //创建回放记录对象
                            FileStyleRecordInfos objRecordInfo = new FileStyleRecordInfos
                            {
                                Number = nNumber++,
                                objBeginTime = objRecordOrigin.Value._objBeginTime,
                                objEndTime = objRecordOrigin.Value._objEndTime,
                                objPlaybackFileInfos = objRecordOrigin.Value,
                                FileName = objRecordOrigin.Value._sFileName,
                                Type = TransformVMSRecordTypeToUIString(objRecordOrigin.Value._nVMSRecordType),
                                StartTime = objRecordOrigin.Value._objBeginTime.ToString("yyyy-MM-dd HH:mm:ss")
                            };
                            // StartTime uses a 24-hour pattern, e.g. 14:05:09 for five past two in
                            // the afternoon and nine seconds, while objBeginTime keeps the full
                            // value for playback.
                            _listFileStyleRecordInfos.Add(objRecordInfo);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }

                    //Set total number
                    int nTotalNum = _listFileStyleRecordInfos.Count;
                    if (nTotalNum >= 0) {
                        // The total shown equals the rows actually added, so skipped records are
                        // not counted.
                        objPlaybackUICtrlModule._FileStyleRecordTotalNum = nTotalNum;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Builds the search range from the date picker and the six time combos and rejects a range
        /// that does not move forward, notifying the user; returns true only for a valid range.
        /// </summary>
        private bool GetSearchTime(string sDevUniqueKey, out DateTime objSearchBeginTime, out DateTime objSearchEndTime)
        {
            // Both outs are assigned first so they hold MinValue on every failing path, including
            // when an exception is caught.
            objSearchBeginTime = DateTime.MinValue;
            objSearchEndTime = DateTime.MinValue;
            try
            {
                // Throws when no date is selected; the catch below turns that into a false result.
                DateTime objDatePickerTime = SdFileDatePicker.SelectedDate.Value;
                DateTime objDatePickerDate = objDatePickerTime.Date;
                bool bSearchTimeLogicCorrect = true;

                // The selected indexes are added as offsets to midnight of the picked day, e.g.
                // indexes 8, 30 and 15 give 08:30:15 of that day.
                objSearchBeginTime = objDatePickerDate.AddHours(SdTimeFromHour.SelectedIndex);
                objSearchBeginTime = objSearchBeginTime.AddMinutes(SdTimeFromMinute.SelectedIndex);
                objSearchBeginTime = objSearchBeginTime.AddSeconds(SdTimeFromSecond.SelectedIndex);

                // The end uses the same day as the start, so a range cannot cross midnight.
                objSearchEndTime = objDatePickerDate.AddHours(SdTimeToHour.SelectedIndex);
                objSearchEndTime = objSearchEndTime.AddMinutes(SdTimeToMinute.SelectedIndex);
                objSearchEndTime = objSearchEndTime.AddSeconds(SdTimeToSecond.SelectedIndex);

                long nSearchBeginTime = objSearchBeginTime.Ticks;
                long nSearchEndTime = objSearchEndTime.Ticks;
                // Equal start and end are rejected as well, so the range must be at least one
                // second long.
                if(nSearchBeginTime >= nSearchEndTime)
                {
                    bSearchTimeLogicCorrect = false;
                }

                if (!bSearchTimeLogicCorrect)
                {
                    // The message joins the From label and the time word, an ampersand, the To
                    // label and the time word, then a colon and the input-error text.
                    string sFailReason = SdSearchFrom.Text + " " + _objTime + "&" + SdSearchTo.Text + " " + _objTime + _sSplitColon + _objOperateInputError;
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackTask, sFailReason);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Handle search record list
        /// </summary>
        /// <param name="sender">trigger object</param>
        /// <param name="e">event object</param>
        private void HandleSearchRecordList(object sender, RoutedEventArgs e)
        {
            try
            {
                // Searching before the first load would find the device list still null.
                if (!_bHasInitedView)
                {
                    return;
                }

                //Get playback ui global object
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                {
                    return;
                }

                //Clear playback list
                ClearFileStylePlaybackList();

                //Search device info
                if (!SdPbDevListView.GetComboSelectedDevInfo(out bool bChannelShare, out DeviceViewKeys objSelectedDevKeys))
                {
                    // bChannelShare tells why no device was returned: a shared channel gets the
                    // "not supported" notice, anything else the "not online" notice.
                    if (bChannelShare)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AudioTask, _objShareDevNotSupportPb.ToString());
                    }
                    else
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.AudioTask, _objNotOnline.ToString());
                    }
                    return;
                }

                //Search record type
                SearchUIRecordType nSearchFileStyleRecordType = new SearchUIRecordType();
                // The combo position chooses the search type: 1 is schedule, 2 is alarm, 3 is
                // manual, and 0 or any other value searches all records.
                switch (SdRecordType.SelectedIndex)
                {
                    case 3:
                        nSearchFileStyleRecordType = SearchUIRecordType.ManualRecord;
                        break;
                    case 1:
                        nSearchFileStyleRecordType = SearchUIRecordType.ScheduleRecord;
                        break;
                    case 2:
                        nSearchFileStyleRecordType = SearchUIRecordType.AlarmRecord;
                        break;
                    case 0:
                    default:
                        nSearchFileStyleRecordType = SearchUIRecordType.AllRecord;
                        break;
                }

                //Search time
                if (!GetSearchTime(objSelectedDevKeys?._objDevKeysInPlayer?._sDevUniqueKey,
                                        out DateTime objSearchBeginTime, out DateTime objSearchEndTime))
                {
                    return;
                }

                bool bPcVideoRelated = false;
                // The list is replaced so it holds only this device; the low-power and time-span
                // handlers read element 0 as the device of the current SD search.
                _listDevKeysToSearchRecords.Clear();
                _listDevKeysToSearchRecords.Add(objSelectedDevKeys);
                PlaybackPathType nPlaybackPathType = objPlaybackUICtrlModule._PlaybackPathTypeForShow;
                // The list goes by reference, so HandleSearchRecord sees and may change this
                // view's list; bPcVideoRelated is not read again here.
                PlaybackExpandView.HandleSearchRecord(nSearchFileStyleRecordType, nPlaybackPathType,
                                                        objSearchBeginTime, objSearchEndTime, ref bPcVideoRelated, ref _listDevKeysToSearchRecords);

                // Runs only after the search call returns without throwing, so the player is given
                // the device just searched.
                PlaybackVideoList.SetPlayerDeviceViewKeys(ref objSelectedDevKeys);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// UI对低功耗设备进入休眠处理显示
        /// </summary>
        /// <param name="sDevUniqueKeyAboutToDormant">设备唯一码</param>
        public static void PopupLowPowerSleepNoticeUI(string sDevUniqueKeyAboutToDormant, ref PlaybackWndModule objPlaybackWndModule
            , HandleReplayLowPowerDevice HandleReplayLowPowerDeviceCallbackFun, HandleExitDormantTimer HandleExitDormantTimerCallbackFun)
        {
            try
            {
                // With no view yet the notice is dropped and neither callback is handed on.
                if(_objSdPlaybackExpandView == null)
                {
                    return;
                }
                _objSdPlaybackExpandView.HandlePopupLowPowerSleepNoticeUI(sDevUniqueKeyAboutToDormant, ref objPlaybackWndModule
                    , HandleReplayLowPowerDeviceCallbackFun, HandleExitDormantTimerCallbackFun);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理UI对低功耗设备进入休眠
        /// </summary>
        /// <param name="sDevUniqueKeyAboutToDormant">设备唯一码</param>
        private void HandlePopupLowPowerSleepNoticeUI(string sDevUniqueKeyAboutToDormant, ref PlaybackWndModule objPlaybackWndModule
            , HandleReplayLowPowerDevice HandleReplayLowPowerDeviceCallbackFun, HandleExitDormantTimer HandleExitDormantTimerCallbackFun)
        {
            try
            {
                // The notice window is shown only while a download dialog from this view is open.
                if(_objPlaybackDownloaderView == null)
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref sDevUniqueKeyAboutToDormant))
                {
                    return;
                }

                // Needs a device from an earlier search to compare the dormant key against.
                if (_listDevKeysToSearchRecords == null || _listDevKeysToSearchRecords.Count <= 0)
                {
                    return;
                }

                //Get playback ui global object
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                {
                    return;
                }

                //SD Record
                if (objPlaybackUICtrlModule._PlaybackPathTypeForShow != PlaybackPathType.SdPath)
                {
                    // The window appears only when the playback panel is showing the SD path.
                    return;
                }

                // Only the first entry is checked, matching HandleSearchRecordList, which stores
                // one device.
                DeviceViewKeys objDevViewKey = _listDevKeysToSearchRecords[0];
                if (!DeviceViewKeys.IsDevInfosNotNull(ref objDevViewKey))
                {
                    return;
                }

                //DEV
                if (objDevViewKey._objDevKeysInPlayer._sDevUniqueKey != sDevUniqueKeyAboutToDormant)
                {
                    return;
                }


                // Shown modeless with Show, so this handler returns at once and the window and its
                // callbacks work on their own.
                LowPowerEnterSleepModeWnd objLowPowerSleepNoticeWnd
                    = new LowPowerEnterSleepModeWnd(ref objPlaybackWndModule, HandleReplayLowPowerDeviceCallbackFun, HandleExitDormantTimerCallbackFun);
                objLowPowerSleepNoticeWnd.Show();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Forwards a device-reported record time span, in the unit named by
        /// nRecordTimeMillionsecs, to this view; it does nothing when no view exists.
        /// </summary>
        public static void CorrectSdRecordTimeSpan(int nRecordTimeMillionsecs)
        {
            try
            {
                if(_objSdPlaybackExpandView == null)
                {
                    return;
                }
                _objSdPlaybackExpandView.HandleCorrectSdRecordTimeSpan(nRecordTimeMillionsecs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理设备返回SD录像时间跨度
        /// </summary>
        /// <param name="nRecordTimeMillionsecs"></param>
        private void HandleCorrectSdRecordTimeSpan(int nRecordTimeMillionsecs)
        {
            try
            {
                // Without a searched device there is no target, so the value is dropped.
                if(_listDevKeysToSearchRecords == null || _listDevKeysToSearchRecords.Count <= 0)
                {
                    return;
                }

                // Passes the searched device with the span so PlaybackControlerView can apply it
                // to that device.
                PlaybackControlerView.CorrectSdRecordTimeSpan(_listDevKeysToSearchRecords[0], nRecordTimeMillionsecs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理下载视频
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="e">事件参数</param>
        private void HandleDownloadRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                //popup notice
                string sSwitchPlaybackSelectNotify = _objPlaybackSwitchNotice.ToString();

                //Get playback ui global object
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                {
                    return;
                }
                // A confirmation is asked only when playback is not already on the local path;
                // declining ends the handler before any window opens.
                if(objPlaybackUICtrlModule._PlaybackPathTypeInPlaying != PlaybackPathType.LocalPath)
                {
                    if (!DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.PlaybackTask, sSwitchPlaybackSelectNotify))
                    {
                        return;
                    }
                }
                

                //Popup window
                if (_objPlaybackDownloaderView != null)
                {
                    // Setting Topmost on and then off brings an open window to the front without
                    // keeping it above other windows.
                    _objPlaybackDownloaderView.Topmost = true;
                    _objPlaybackDownloaderView.Topmost = false;
                }
                else
                {
                    _objPlaybackDownloaderView = new PlaybackDownloaderView();
                    // Both lists are passed by reference, so the download window works on this
                    // view's device list and the shared record list, not copies.
                    _objPlaybackDownloaderView.InitRecordListByIPC(ref _listDevKeysToSearchRecords, ref _listFileStyleRecordInfos);
                    // ShowDialog blocks until the window closes, so the field is non-null exactly
                    // while the dialog is open, which the low-power notice checks.
                    _objPlaybackDownloaderView.ShowDialog();
                    _objPlaybackDownloaderView = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // Reached with a window still held only when something threw before the field
                    // was cleared, so the window is closed here and not left open.
                    if (_objPlaybackDownloaderView != null)
                    {
                        _objPlaybackDownloaderView.Close();
                        _objPlaybackDownloaderView = null;
                    }
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Handle switch file record index
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">触发事件</param>
        private void HandleSwitchFileRecord(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // With no rows there is nothing to play, so the click is ignored.
                if (_listFileStyleRecordInfos == null || _listFileStyleRecordInfos.Count <= 0)
                {
                    return;
                }

               // Asks the playback module to switch playback to the selected row; a selected index
               // of -1 is passed through unchanged.
               PlaybackUICtrlModule.SwitchFileStyleRecordPlayIndex(FileStyleRecordList.SelectedIndex);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Set file record UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetSingleMouseClickedFileRecord(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Reports the clicked row to the playback module and then scrolls it into view, so
                // a row selected off-screen becomes visible.
                PlaybackUICtrlModule.SingleMouseClickedAtFileStyleRecord(FileStyleRecordList.SelectedIndex);
                FileStyleRecordList.ScrollIntoView(FileStyleRecordList.SelectedItem);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle rfh file record index
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">触发事件</param>
        private void HandleRfhFileRecordIndex(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                // Updates only the stored play index for the new selection and scrolls it into
                // view; unlike HandleSwitchFileRecord, it does not check for an empty list first.
                PlaybackUICtrlModule.SetFileStyleRecordPlayIndexOnly(FileStyleRecordList.SelectedIndex);
                FileStyleRecordList.ScrollIntoView(FileStyleRecordList.SelectedItem);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

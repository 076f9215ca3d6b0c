/*
 * A WPF control for cloud-recording playback. The constructor stores the instance in a static
 * field, and the static entry points (activate offer, switch device, search, build list, play,
 * download, stop) forward to it or return quietly when no instance exists. Device work runs on a
 * task queue owned by the instance. Each dispatch first copies the combo's device queue and
 * selected index on the UI thread. The queued workers read cloud flags, fetch record dates into a
 * dictionary keyed by upper-case MAC, and set notice flags on the main module. Searches use one
 * calendar day as the time window, and the results fill the observable list bound to the record
 * grid.
 */
using System;
using System.Threading;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

// refrenced class
using EvraVia.Model.VMSHelper;
using CynoNia.Defines;
using CynoNia.SDK;

namespace EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar
{
    using Model = CynoNia.Model;
    using CloudDefines = CynoNia.Defines.CloudDefines;
    using TaskDispatcher = CynoNia.Model.TaskDispatcher;

    /// <summary>
    /// CloudPlaybackExpandView.xaml 的交互逻辑
    /// </summary>
    public partial class CloudPlaybackExpandView : UserControl
    {
        /// <summary>
        /// Selects which worker DispatchSelectedDevPoolTask queues. The enum value only drives the
        /// switch there; each task id sent to the queue comes from VMSTaskType instead.
        /// </summary>
        public enum SelectedDevTaskType
        {
            /// <summary>
            /// Queues ActivateFreeOfferServiceSync. Only the selected device is refreshed, and its
            /// free storage offer may be activated.
            /// </summary>
            ActivateFree = 0,
            /// <summary>
            /// Queues RefreshLatestCloudRecordDateSync for the keys stored in _objDevKeysInUsing.
            /// This refreshes that device's record dates and moves the calendar to its latest date.
            /// </summary>
            SwitchToNewDev,
            /// <summary>
            /// Queues RefCloudAbilityNRecordsSync. This refreshes the selected device, moves the
            /// calendar to its latest record date and then runs a search for that date.
            /// </summary>
            RfhAbilityNDateNDateUI,
            /// <summary>
            /// Queues RefRecordAbilityNDatesNNoUISync. It refreshes the selected device's flags and
            /// dates but leaves the calendar and the search alone.
            /// </summary>
            RfhAbilityNDateNNoDateUI
        };

        /// <summary>
        /// Pairs a remote download URL with a local target path; both are plain settable properties
        /// and no logic is attached.
        /// </summary>
        public class RecordDownloadInfos
        {
            public string sDownloadUrl { get; set; }
            public string sDownloadPath { get; set; }
            public RecordDownloadInfos()
            {}
        };

        /// <summary>
        /// Set by the constructor to the newest instance, so a later instance replaces an earlier
        /// one. Every static entry point checks it for null before forwarding.
        /// </summary>
        static private CloudPlaybackExpandView _objCloudPlaybackExpandView = null;
        /// <summary>
        /// Set true by HandleMouseEnter and false by HandleMouseLeave. HandleSelectedChg uses it to
        /// tell a selection the user made from one the player made.
        /// </summary>
        private bool _bIsAtMouseEnterState = false; // flag for judge if mouse down
        /// <summary>
        /// Becomes true only after the calendar and record list are created in HandleLoaded.
        /// HandleSearchRecordList waits up to 10 seconds for it before giving up.
        /// </summary>
        private bool _bHasInitedView = false; // flag for judge init view only once
        /// <summary>
        /// Zero-based combo index written by GetAllComboDevInfosUI and CheckDevPlaybackAbilityUI. A
        /// negative value makes DoRefRecordAbilityNDatesSync treat the first queued device as
        /// selected.
        /// </summary>
        private int _nSelectedDevIndex = -1; // selected device number in combo
        /// <summary>
        /// Midnight of the searched day, set in HandleSearchRecordList together with the end time
        /// below.
        /// </summary>
        private DateTime _objSearchBTime; // search begin time
        /// <summary>
        /// One second before the next midnight, so begin and end together cover exactly one
        /// calendar day.
        /// </summary>
        private DateTime _objSearchETime; // search end time
        /// <summary>
        /// Written on the calling thread by SwitchToDevLatestRecordDate and read later on the queue
        /// thread by RefreshLatestCloudRecordDateSync. A second call made before the task runs
        /// replaces the keys the task will use.
        /// </summary>
        private DeviceViewKeys _objDevKeysInUsing = null; // device keys will be using
        /// <summary>
        /// Every cloud task in this control goes through this one queue, including the download,
        /// and each StartTask call passes it by ref.
        /// </summary>
        private Model.TaskDispatcher.ThreadQueueCommonLazyInstance _objCloudRelatedTask = null; // task to deal with 
        /// <summary>
        /// Cleared and refilled on each search with at most one entry, the combo selection. Index 0
        /// is what DownloadRecordSync and GetSelectedDevUniqueKey read.
        /// </summary>
        private List<DeviceViewKeys> _listDevKeysToSearchRecords = null; // list to search records
        /// <summary>
        /// Replaced by every snapshot taken from the device list. DoRefRecordAbilityNDatesSync
        /// walks it in order and matches each 1-based position against _nSelectedDevIndex.
        /// </summary>
        private ConcurrentQueue<DeviceViewKeys> _queueDevKeys = null; // queue of all dev keys
        /// <summary>
        /// Bound to CloudRecordList as ItemsSource. Adds and clears run through the control's
        /// Dispatcher because the grid observes this collection.
        /// </summary>
        private ObservableCollection<CloudDefines.CloudRecordInfos> _listCloudRecordInfos = null; // list to show records
        /// <summary>
        /// Keys are MACs upper-cased before every lookup, so the case of the input MAC does not
        /// matter. Each entry holds a latest date, which starts at the 1970 marker, and the per-day
        /// record date infos that the calendar popup shows.
        /// </summary>
        private ConcurrentDictionary<string, CloudDefines.CloudRecordDateInfos> _dicUpperMacToRecordDateInfos = null; // dictionary to get record date infos by dev mac
        /// <summary>
        /// Created once in InitCalendarView and hosted in CalendarGrid; null until the control
        /// first loads.
        /// </summary>
        private Views.DIYViews.Calendar.IVYCalendarView _objCalendarWnd = null;
        /// <summary>
        /// Always a pure date; after the constructor, only GetCalendarDate writes it, and it
        /// truncates the calendar's value to midnight.
        /// </summary>
        private DateTime _objTimeFilterForShow; // date the record list shows
        /// <summary>
        /// Each AutoQuitCloudExpireNotice call moves this 10 seconds ahead. The polling tasks hide
        /// the expire notice only after it passes, so repeated notices keep it visible longer.
        /// </summary>
        private DateTime _objNextQuitNoticeTime; // no quit notice before this time

        public CloudPlaybackExpandView()
        {
            // Today at midnight, so a search made before the calendar is touched covers the
            // current day.
            _objTimeFilterForShow = DateTime.Now.Date;
            _objNextQuitNoticeTime = DateTime.Now;

            try
            {
                InitializeComponent();

                // Published before the queue is created, so a static call arriving in between
                // would find a null _objCloudRelatedTask.
                _objCloudPlaybackExpandView = this;
                // One queue per instance. Its constructor arguments are passed through as given,
                // and every task below is started on it.
                _objCloudRelatedTask = new Model.TaskDispatcher.ThreadQueueCommonLazyInstance(3, true, true, true, false);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree. The DataContext is
        /// refreshed each time, but view setup runs only once.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // get ui-ctrl module for bind
                ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                {
                    DataContext = objPlaybackUICtrlModule;
                }

                // On later loads, return here so the calendar and record list are not created a
                // second time.
                if (_bHasInitedView)
                {
                    return;
                }

                // current view init only one
                InitCalendarView();
                // The flag is set only after both setups succeed, so a search waiting on it cannot
                // start before the list it fills exists.
                InitPlaybackUIRelated();
                _bHasInitedView = true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Creates the device list and the record collection only if they are missing, then binds
        /// the collection to the grid. An existing collection is kept, so the binding still points
        /// at the same object.
        /// </summary>
        private void InitPlaybackUIRelated()
        {
            try
            {
                if (_bHasInitedView)
                {
                    return;
                }

                if (_listDevKeysToSearchRecords == null)
                {
                    _listDevKeysToSearchRecords = new List<DeviceViewKeys>();
                }

                if (_listCloudRecordInfos == null)
                {
                    _listCloudRecordInfos = new ObservableCollection<CloudDefines.CloudRecordInfos>();
                }

                // bind data to list
                CloudRecordList.ItemsSource = _listCloudRecordInfos;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region calendar related
        /// <summary>
        /// Creates the calendar the first time it runs and wires its day-click notice. The text box
        /// starts at today, matching the constructor's value for _objTimeFilterForShow.
        /// </summary>
        private void InitCalendarView()
        {
            try
            {
                if (_objCalendarWnd != null)
                {
                    return;
                }

                // calendar view and event
                _objCalendarWnd = new Views.DIYViews.Calendar.IVYCalendarView();
                CalendarGrid.Children.Add(_objCalendarWnd);
                // The handler only closes the popup. The chosen day is read from the calendar
                // later, through GetCalendarDate.
                _objCalendarWnd.HandleNotifyClickedDay += HandleNotifyClickedDay;

                // set init calendar time
                CalendarTextBox.Text = DateTime.Now.ToShortDateString();
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Closing the popup is all this does; it does not update CalendarTextBox or
        /// _objTimeFilterForShow.
        /// </summary>
        private void HandleNotifyClickedDay()
        {
            try
            {
                // close popup when notify
                CalendarPopupGrid.IsOpen = false;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        // #1 ActivateFreeOfferService
        static public void ActivateFreeOfferService()
        {
            // Entry point for free-offer activation. It does nothing when no instance exists or
            // cloud playback access is denied, and the actual work happens on the task queue.
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }
                if (!ViewsModule.WebModule.CloudBusinessModule.IsCanAccess(CloudUsageType.Playback))
                {
                    return;
                }

                // ActivateFree restricts the refresh to the combo's selected device.
                _objCloudPlaybackExpandView.DispatchSelectedDevPoolTask(CloudPlaybackExpandView.SelectedDevTaskType.ActivateFree);
             }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // #2 SwitchToDevLatestRecordDate
        static public void SwitchToDevLatestRecordDate(bool bIsCloudReqStorageErr, bool bIsSharedDevNotSupportPb, bool bIsSupportCloudStorage, bool bHasActivateCloudStorage, bool bHasFreeStorageSrvOffer, int nSelectedIndex, ref DeviceViewKeys objDeviceViewKeys)
        {
            // Stores the device keys and queues the switch task. Bad input returns early: null
            // keys, an empty MAC, or a missing player key.
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }
                // The unique key is only null-checked here, but FindDevInfo later rejects an empty
                // one, so an empty key makes the queued task end without effect.
                if (objDeviceViewKeys == null || Model.WinApi.StringHelper.IsEmpty(ref objDeviceViewKeys._sDevMac) || objDeviceViewKeys._objDevKeysInPlayer == null || objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey == null)
                {
                    return;
                }

                // Must be set before dispatching, because the queued task reads this field rather
                // than receiving the keys.
                _objCloudPlaybackExpandView._objDevKeysInUsing = objDeviceViewKeys;
                _objCloudPlaybackExpandView.DispatchSelectedDevPoolTask(CloudPlaybackExpandView.SelectedDevTaskType.SwitchToNewDev);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Takes a fresh snapshot of the combo's devices and selection, then starts the worker that
        /// matches nTaskType. With an empty snapshot no task is queued.
        /// </summary>
        private void DispatchSelectedDevPoolTask(SelectedDevTaskType nTaskType)
        {
            try
            {
                // receive all dev, selected dev index, etc.
                CloudPbDeviceListGrid.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke blocks until the UI thread has filled both fields, so the
                    // empty check that follows sees the new snapshot even when called from the
                    // queue thread.
                    Views.PlaybackDevList.CloudPbDevListView.GetAllComboDevInfosUI(out _nSelectedDevIndex, out _queueDevKeys);
                });

                // check
                if (_queueDevKeys == null || _queueDevKeys.Count <= 0)
                {
                    return;
                }

                // switch tast type
                switch (nTaskType)
                {
                    // Runs under the free-activate task id; the three refresh cases below all
                    // share the refresh task id.
                    case CloudPlaybackExpandView.SelectedDevTaskType.ActivateFree:
                        {
                            // The task ids are passed to the shared queue created in the
                            // constructor.
                            Model.TaskDispatcher.ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.CloudActivateFreeTask, ActivateFreeOfferServiceSync, ref _objCloudRelatedTask);
                            break;
                        }

                    // The worker reads _objDevKeysInUsing rather than the snapshot taken above.
                    case CloudPlaybackExpandView.SelectedDevTaskType.SwitchToNewDev:
                        {
                            Model.TaskDispatcher.ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.CloudRfhAbilityNRecordsTask, RefreshLatestCloudRecordDateSync, ref _objCloudRelatedTask);
                            break;
                        }

                    // The worker moves the calendar to the latest record date and then searches.
                    case CloudPlaybackExpandView.SelectedDevTaskType.RfhAbilityNDateNDateUI:
                        {
                            Model.TaskDispatcher.ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.CloudRfhAbilityNRecordsTask, RefCloudAbilityNRecordsSync, ref _objCloudRelatedTask);
                            break;
                        }

                    // Used by a user-clicked search: the dates are refreshed but the calendar
                    // keeps the user's choice.
                    case CloudPlaybackExpandView.SelectedDevTaskType.RfhAbilityNDateNNoDateUI:
                        {
                            Model.TaskDispatcher.ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.CloudRfhAbilityNRecordsTask, RefRecordAbilityNDatesNNoUISync, ref _objCloudRelatedTask);
                            break;
                        }

                    // An unknown task type queues nothing.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region task 1 - ActivateFreeOfferService
        /// <summary>
        /// Queue callback for ActivateFree. The out flag is always left false, so the queue is
        /// never told to drop its remaining tasks.
        /// </summary>
        private void ActivateFreeOfferServiceSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                // configs
                bool bIsNeedToActivateFreeService = true;
                bool bIsRefreshSelectedDevOnly = false;
                bool bIsNeedToSwitchLatestDate = false;

                // refresh cloud dev abilities
                DoRefRecordAbilityNDatesSync(bIsNeedToActivateFreeService, bIsRefreshSelectedDevOnly, bIsNeedToSwitchLatestDate);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region task 2 - RfhAbilityNDateNDateUI
        /// <summary>
        /// Refresh first, then search. The refresh can move the calendar and update
        /// _objTimeFilterForShow synchronously, and the search reads that field, so reversing the
        /// steps would search the old date.
        /// </summary>
        private void RefCloudAbilityNRecordsSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                // configs
                bool bIsNeedToActivateFreeService = false;
                // Only the selected device is refreshed, and its latest record date may move the
                // calendar.
                bool bIsRefreshSelectedDevOnly = true;
                bool bIsNeedToSwitchLatestDate = true;

                // refresh cloud dev abilities
                DoRefRecordAbilityNDatesSync(bIsNeedToActivateFreeService, bIsRefreshSelectedDevOnly, bIsNeedToSwitchLatestDate);

                // auto search records, will change bIsNeedClearCurrentThreadTasks flag
                DoSearchDevCloudRecordsSync(out bIsNeedClearCurrentThreadTasks);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region task 03 - RfhAbilityNDateNNoDateUI
        /// <summary>
        /// Same refresh as RefCloudAbilityNRecordsSync but without moving the calendar or
        /// searching. It serves the click path, which has already started its own search.
        /// </summary>
        private void RefRecordAbilityNDatesNNoUISync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                // configs
                bool bIsNeedToActivateFreeService = false;
                bool bIsRefreshSelectedDevOnly = true;
                bool bIsNeedToSwitchLatestDate = false;

                // refresh cloud dev abilities
                DoRefRecordAbilityNDatesSync(bIsNeedToActivateFreeService, bIsRefreshSelectedDevOnly, bIsNeedToSwitchLatestDate);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region child task - DoRefRecordAbilityNDatesSync
        /// <summary>
        /// Walks the snapshot queue and refreshes each device that passes the key checks and the
        /// selection filter. It returns early when the main module cannot proceed. One device's
        /// failure is logged and the loop continues.
        /// </summary>
        private void DoRefRecordAbilityNDatesSync(bool bIsNeedToActivateFreeService, bool bIsRefreshSelectedDevOnly, bool bIsNeedToSwitchLatestDate)
        {
            // main module
            ViewsModule.MainWindowModule objMainModule = null;

            try
            {
                // check
                if (!ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainModule))
                {
                    return;
                }

                // refresh
                bool bIsSelectedDev = false;
                // 1-based position in the snapshot, compared with the zero-based combo index plus
                // one.
                int nSelectedIndexInt = 0;
                foreach (DeviceViewKeys objDev in _queueDevKeys)
                {
                    try
                    {
                        // Incremented before the validity check, so skipped entries still use up a
                        // position and the count stays aligned with the combo. Example: with
                        // _nSelectedDevIndex 2, the entry at count 3 is selected. With -1, the
                        // entry at count 1 is selected, provided it passes the check.
                        nSelectedIndexInt++;
                        // check
                        if (objDev == null || objDev._sDevMac == null || objDev._objDevKeysInPlayer == null || Model.WinApi.StringHelper.IsEmpty(ref objDev._objDevKeysInPlayer._sDevUniqueKey))
                        {
                            continue;
                        }
                        
                        // prepare
                        bIsSelectedDev = ((nSelectedIndexInt == _nSelectedDevIndex + 1 || (nSelectedIndexInt == 1 && _nSelectedDevIndex < 0)) ? true : false);

                        // only wanted dev may proceeded
                        if (bIsNeedToActivateFreeService && !bIsSelectedDev)
                        {
                            continue;
                        }
                        // All three callers set activation or selected-only to true, so only the
                        // selected device gets past these two checks.
                        if (bIsRefreshSelectedDevOnly && !bIsSelectedDev)
                        {
                            continue;
                        }

                        // do refresh dev
                        DeviceInfo objDeviceInfo = null;
                        // objDeviceInfo starts null, so FindDevInfo looks the device up fresh for
                        // each entry.
                        RefreshDevPlaybackAbilityUI(bIsSelectedDev, bIsNeedToSwitchLatestDate, bIsNeedToActivateFreeService, objDev._objDevKeysInPlayer._sDevUniqueKey, ref objMainModule, ref objDeviceInfo);
                    }
                    catch (Exception proEx)
                    {
                        // A per-device catch keeps an exception in one device from stopping the
                        // refresh of the rest.
                        Model.Wins.ExceptionHelper.ExceptionParser(false, ref proEx, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Reuses the supplied device info when it passes the not-null check; otherwise it looks
        /// the device up by unique key. It returns false for an empty key or a failed lookup and
        /// true only when valid info is left in objDeviceInfo.
        /// </summary>
        private bool FindDevInfo(string sDevUniqueKey, ref DeviceInfo objDeviceInfo)
        {
            bool bIsOK = false;
            try
            {
                // check
                if (Model.WinApi.StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return bIsOK;
                }

                // find dev info
                if (!DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo, false))
                {
                    // The lookup result replaces the ref argument, so the caller receives the
                    // found object.
                    objDeviceInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey);
                }

                // check
                if (!DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo, false))
                {
                    return bIsOK;
                }
                bIsOK = true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsOK;
        }

        /// <summary>
        /// True only when the cloud flags exist, the device is not shared, the offer flag is set
        /// and the activation code is non-empty. It returns false on missing info or flags.
        /// </summary>
        private bool HasFreeStorageSrvOffer(ref DeviceInfo objDeviceInfo)
        {
            bool bHasFreeStorageSrvOffer = false;
            try
            {
                // check
                if (!DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo, false))
                {
                    return bHasFreeStorageSrvOffer;
                }

                // ability flags from cloud
                DevFlagsFromCloud objDevFlagsFromCloud = null;
                objDeviceInfo?.GetDevFlagsFromCloud(ref objDevFlagsFromCloud);

                // check
                if (objDevFlagsFromCloud == null)
                {
                    return bHasFreeStorageSrvOffer;
                }
                // Example: a non-shared device with the offer flag set but an empty activate code
                // yields false, so no activation is tried and no free offer is reported here.
                bHasFreeStorageSrvOffer = (!objDevFlagsFromCloud._bIsSharedDev && objDevFlagsFromCloud._bHasFreeStorageSrvOffer
                    && objDevFlagsFromCloud._sFreeActivateCode != null && objDevFlagsFromCloud._sFreeActivateCode.Length > 0);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bHasFreeStorageSrvOffer;
        }

        /// <summary>
        /// Gathers the device's cloud flags and database support flag and optionally activates a
        /// free offer. It then hands everything to RefreshDevCloudRecordAbility, which fetches the
        /// dates and updates the notices.
        /// </summary>
        private void RefreshDevPlaybackAbilityUI(bool bIsSelectedIndex, bool bIsNeedToSwitchLatestDate, bool bIsNeedToActivateFreeService, string sDevUniqueKey, ref ViewsModule.MainWindowModule objMainModule, ref DeviceInfo objDeviceInfo)
        {
            try
            {
                if (!FindDevInfo(sDevUniqueKey, ref objDeviceInfo))
                {
                    return;
                }

                // play back ablities
                DevFlagsFromCloud objPlayBackAbilityFlags = null;
                objDeviceInfo?.GetDevFlagsFromCloud(ref objPlayBackAbilityFlags);

                // check
                if (objPlayBackAbilityFlags == null)
                {
                    return;
                }

                // abilties
                bool bIsCloudReqStorageErr = objPlayBackAbilityFlags._bIsCloudReqStorageErr;
                // A shared device is treated as not supporting playback in the notice logic.
                bool bIsSharedDevNotSupportPb = objPlayBackAbilityFlags._bIsSharedDev;
                // Comes from the stored device info rather than from the cloud flags.
                bool bIsSupportCloudStorage = objDeviceInfo._objBaseInfos._objInfoInDb.SupportStore;

                // abilities refresh from cloud
                bool bHasStorageOrder = objPlayBackAbilityFlags._bHasStorageOrder;
                bool bHasFreeStorageSrvOffer = objPlayBackAbilityFlags._bHasFreeStorageSrvOffer;

                // check for activate free
                if (bIsNeedToActivateFreeService && HasFreeStorageSrvOffer(ref objDeviceInfo) && VMSCloudHelper.JudgeSmartFreeOfferNActivate(objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey, objDeviceInfo._objBaseInfos._objInfoInDb.Mac, objDeviceInfo._objBaseInfos._objInfoInDb.Name))
                {
                    // After a successful activation, the local copies are flipped so the notice
                    // below treats the device as having an order and no pending offer. The cloud
                    // flags object itself is left unchanged here.
                    bHasFreeStorageSrvOffer = false;
                    bHasStorageOrder = true;
                }

                // refresh dev cloud record ability
                RefreshDevCloudRecordAbility(bIsSelectedIndex, bIsNeedToSwitchLatestDate, bIsCloudReqStorageErr, bIsSharedDevNotSupportPb, bIsSupportCloudStorage, bHasStorageOrder, bHasFreeStorageSrvOffer, ref objDeviceInfo, ref objMainModule);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        // #3 AutoSearchDevCloudRecords
        static public void AutoSearchDevCloudRecords()
        {
            // External trigger for an automatic search. It is skipped without an instance or
            // playback access, and then the full refresh-and-search task is queued.
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }
                if (!ViewsModule.WebModule.CloudBusinessModule.IsCanAccess(CloudUsageType.Playback))
                {
                    return;
                }

                // configs
                _objCloudPlaybackExpandView.RefreshSelectedDevRecordInfos();
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Snapshots the device list only to check that it is not empty.
        /// DispatchSelectedDevPoolTask then takes its own snapshot before queuing the
        /// refresh-and-search task.
        /// </summary>
        private void RefreshSelectedDevRecordInfos()
        {
            try
            {
                // receive all dev, selected dev index, etc.
                CloudPbDeviceListGrid.Dispatcher.Invoke(() =>
                {
                    // Synchronous UI-thread read; the fields are also overwritten by the dispatch
                    // that follows.
                    Views.PlaybackDevList.CloudPbDevListView.GetAllComboDevInfosUI(out _nSelectedDevIndex, out _queueDevKeys);
                });

                // check
                if (_queueDevKeys == null || _queueDevKeys.Count <= 0)
                {
                    return;
                }

                // it will auto switch to latest date, and search records
                DispatchSelectedDevPoolTask(CloudPlaybackExpandView.SelectedDevTaskType.RfhAbilityNDateNDateUI);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region DoSearchDevCloudRecordsSync
        /// <summary>
        /// Picks the search date, either the calendar date or a pending jump date, and runs the
        /// search with a wait mask shown. It then moves the calendar when a jump targets another
        /// day and removes the mask when no search thread started.
        /// </summary>
        private void DoSearchDevCloudRecordsSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            // configs
            bool bSwitchUICalandar = false;
            // Set by HandleSearchRecordList. When it stays false, the mask is removed in finally;
            // otherwise the search path is left to handle it.
            bool bHasBeginThread = false;
            // 1970 marker; HandleSearchRecordList turns it into today if it reaches the search
            // unchanged.
            DateTime objCloudTimePicker = GlobalDefines._obj1970Time;

            try
            {
                // get jump time
                ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule;
                // Without the UI-control module, nothing is masked or searched; the finally block
                // still runs and removes the mask.
                if (!ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                {
                    return;
                }

                // setting
                PlaybackExpandView.SetWaitAWhileMask();

                // prepare cloud date, priority for RichMediaJump
                string sWantedToSwitchToDevMac = objPlaybackUICtrlModule._sRichMediaJumpCloudPlayDevMac;
                // Without a jump MAC, the calendar's current date is searched.
                objCloudTimePicker = _objTimeFilterForShow; // here cloud date not same as disk date
                // A non-empty jump MAC means a jump request is pending; its time replaces the
                // calendar date for this search.
                if (sWantedToSwitchToDevMac != null && sWantedToSwitchToDevMac.Length > 0)
                {
                    objCloudTimePicker = objPlaybackUICtrlModule._objRichMediaJumpCloudPlayTime;
                    // switch UI cloud time, if not same
                    if (objCloudTimePicker.Date != _objTimeFilterForShow.Date)
                    {
                        // Example: the calendar shows day D and the jump time is 14:00 on day D+2.
                        // The dates differ, so after the search the calendar is set to the jump
                        // time and re-read, which makes _objTimeFilterForShow equal D+2.
                        bSwitchUICalandar = true;
                    }
                }

                // first try find cloud records
                HandleSearchRecordList(false, sWantedToSwitchToDevMac, objCloudTimePicker, out bHasBeginThread);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Runs in finally so the calendar follows the jump even when the search threw.
                    if (bSwitchUICalandar && _objCalendarWnd != null)
                    {
                        _objCalendarWnd.HandleSaveClickedDate(objCloudTimePicker);
                        ShowSelectedDateUI();
                    }

                    // if not begin search thread, remove mask
                    if (!bHasBeginThread)
                    {
                        // The argument is passed as given to the mask helper.
                        PlaybackExpandView.RemoveWaitAWhileMask(1);
                    }
                }
                catch (Exception ex)
                {
                    Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Shows or hides the no-record image and flag from bHasCloudStorage. It publishes the
        /// record count only when records exist, and it returns without effect if either module is
        /// null.
        /// </summary>
        private void SwitchCloudSearchNoticeUI(bool bHasCloudStorage, ref ViewsModule.MainWindowModule objMainModule, ref ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule)
        {
            try
            {
                if (objMainModule == null || objPlaybackUICtrlModule == null)
                {
                    return;
                }

                // The no-record flag is the inverse of having storage, so an empty search result
                // turns it on.
                objMainModule._DevNoCloudRecordUI = !bHasCloudStorage;
                Model.Wins.DialogHelper.RefreshUIVisibility(NoCloudRecordImgNotice, !bHasCloudStorage, false);

                if (bHasCloudStorage)
                {
                    // Read after the list has been filled, so it reflects the records just added.
                    objPlaybackUICtrlModule._CloudRecordTotalNum = _listCloudRecordInfos.Count;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Moves the calendar to the latest date stored for this MAC and then re-reads the
        /// calendar, so _objTimeFilterForShow matches. It does nothing for an empty MAC or a MAC
        /// with no dictionary entry.
        /// </summary>
        private void SwitchToLatestRecordTimeUI(string sDevMac)
        {
            string sUpperMac;
            try
            {
                if (Model.WinApi.StringHelper.IsEmpty(ref sDevMac))
                {
                    return;
                }
                // Upper-cased to match the keys written by RefreshLatestCloudRecordDate.
                sUpperMac = sDevMac.ToUpper();
                if (_dicUpperMacToRecordDateInfos == null || !_dicUpperMacToRecordDateInfos.ContainsKey(sUpperMac))
                {
                    return;
                }
                // Invoke is synchronous, so the filter date is updated before the caller goes on,
                // which lets the later search use the new date.
                CalendarTextBox.Dispatcher.Invoke(() =>
                {
                    // latest date-time in dev's all dates
                    DateTime objNewDateTime = _dicUpperMacToRecordDateInfos[sUpperMac]._objLatestDate;

                    // set calandar text box
                    CalendarTextBox.Text = objNewDateTime.ToShortDateString();

                    // set calandar time
                    _objCalendarWnd?.HandleSaveClickedDate(objNewDateTime);

                    // get truely clicked time
                    GetCalendarDate();
                });
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Only the selected device changes the UI. The first matching case in this order sets its
        /// notice and clears the rest: has storage, shared device, free offer, unsupported, request
        /// error, no order, load failure. Example: a supported, non-shared device with no order, no
        /// offer and a failed date fetch shows the not-activated notice, because that case comes
        /// before load failure.
        /// </summary>
        private void SwitchCloudAbilityNoticeUI(bool bIsSelectedDev, bool bHasCloudStorage, bool bIsCloudReqStorageErr, bool bIsSharedDevNotSupportPb, bool bIsSupportCloudStorage, bool bHasStorageOrder, bool bHasFreeStorageSrvOffer, bool bIsCloudVideoFailToLoad, ref DeviceInfo objDeviceInfo, ref ViewsModule.MainWindowModule objMainModule)
        {
            // set main module
            try
            {
                if (objMainModule == null || !bIsSelectedDev)
                {
                    return;
                }

                // judgement begin
                objMainModule._DevNoCloudRecordUI = !bHasCloudStorage;
                // Records are present, so every warning notice is cleared.
                if (bHasCloudStorage)
                {
                    objMainModule._DevNoActivateCloudSrvUI = false;
                    objMainModule._DevNoSupportCloudSrvUI = false;
                    objMainModule._DevFreeStorageNoticeUI = false;
                    objMainModule._DevCloudRecordReqErrorUI = false;
                }
                else if (bIsSharedDevNotSupportPb)
                {
                    // A shared device uses the request-error notice, with its error text flag set
                    // to true.
                    objMainModule._DevCloudRecordReqErrorUI = true;
                    objMainModule._DevCloudRecordReqErrorText = true;
                    objMainModule._DevNoSupportCloudSrvUI = false;
                    objMainModule._DevNoActivateCloudSrvUI = false;
                    objMainModule._DevFreeStorageNoticeUI = false;
                }
                else if (bHasFreeStorageSrvOffer)
                {
                    // A pending free offer takes priority over support and order checks.
                    objMainModule._DevFreeStorageNoticeUI = true;
                    objMainModule._DevNoSupportCloudSrvUI = false;
                    objMainModule._DevNoActivateCloudSrvUI = false;
                    objMainModule._DevCloudRecordReqErrorUI = false;
                }
                else if (!bIsSupportCloudStorage)
                {
                    // The database says the device does not support cloud storage.
                    objMainModule._DevNoSupportCloudSrvUI = true;
                    objMainModule._DevNoActivateCloudSrvUI = false;
                    objMainModule._DevFreeStorageNoticeUI = false;
                    objMainModule._DevCloudRecordReqErrorUI = false;
                }
                else if (bIsCloudReqStorageErr)
                {
                    // The cloud reported a storage request error.
                    objMainModule._DevCloudRecordReqErrorUI = true;
                    objMainModule._DevCloudRecordReqErrorText = true;
                    objMainModule._DevNoSupportCloudSrvUI = false;
                    objMainModule._DevNoActivateCloudSrvUI = false;
                    objMainModule._DevFreeStorageNoticeUI = false;
                }
                else if (!bHasStorageOrder)
                {
                    // Supported and error-free but without an order: the not-activated notice.
                    objMainModule._DevNoActivateCloudSrvUI = true;
                    objMainModule._DevNoSupportCloudSrvUI = false;
                    objMainModule._DevFreeStorageNoticeUI = false;
                    objMainModule._DevCloudRecordReqErrorUI = false;
                }
                else if (bIsCloudVideoFailToLoad)
                {
                    // The date fetch failed although an order exists.
                    objMainModule._DevCloudRecordReqErrorUI = true;
                    // The error-text flag becomes the negation of HasFreeStorageSrvOffer's result,
                    // so it is true unless the device holds a usable free offer.
                    bool bIsSharedDev = HasFreeStorageSrvOffer(ref objDeviceInfo);
                    objMainModule._DevCloudRecordReqErrorText = !bIsSharedDev;
                    objMainModule._DevNoSupportCloudSrvUI = false;
                    objMainModule._DevNoActivateCloudSrvUI = false;
                    objMainModule._DevFreeStorageNoticeUI = false;
                }
                else
                {
                    // No case matched, so all notices are cleared.
                    objMainModule._DevCloudRecordReqErrorUI = false;
                    objMainModule._DevNoSupportCloudSrvUI = false;
                    objMainModule._DevNoActivateCloudSrvUI = false;
                    objMainModule._DevFreeStorageNoticeUI = false;
                }

                // auto remind, cloud service expire soon
                if (bIsSelectedDev && objDeviceInfo != null && objDeviceInfo._objBaseInfos != null)
                {
                    // The expiry reminder needs the cloud flags; without them the method ends here
                    // and the expire notice is left as it was.
                    DevFlagsFromCloud objPlayBackAbilityFlags = null;
                    objDeviceInfo?.GetDevFlagsFromCloud(ref objPlayBackAbilityFlags);
                    if (objPlayBackAbilityFlags == null)
                    {
                        return;
                    }
                    // Negative once the expiry time has passed.
                    TimeSpan objTimeSpan = objPlayBackAbilityFlags._objCloudStoreExpireTime - DateTime.Now;
                    // Whole days are rounded up when hours or minutes remain. Examples: 2 days 3
                    // hours left gives 3; 2 days 0 minutes 30 seconds gives 2; expired 5 hours ago
                    // gives 0 days and negative hours, so 0; expired 1 day 3 hours ago gives -1.
                    objPlayBackAbilityFlags._nCloudStoreLeftDays = objTimeSpan.Days + ((objTimeSpan.Hours > 0 || objTimeSpan.Minutes > 0) ? 1 : 0);
                    // Between 1 and 7 days left shows the will-expire notice with the expiry date
                    // filled in.
                    if (objPlayBackAbilityFlags._nCloudStoreLeftDays <= 7 && objPlayBackAbilityFlags._nCloudStoreLeftDays > 0)
                    {
                        // auto show cloud service expire notice, in 7 days
                        CloudSrvWillExpireInDaysNotice(objPlayBackAbilityFlags._objCloudStoreExpireTime, ref objMainModule);
                        // Shown with the will-expire variant; AutoQuitCloudExpireNotice hides it
                        // after about 10 seconds.
                        objMainModule._DevStorageSrvExpireNotice = true;
                        objMainModule._DevStorageSrvWillExpire = true;
                        objMainModule._DevStorageSrvExpired = false;
                        AutoQuitCloudExpireNotice(objMainModule);
                    }
                    else if (bHasCloudStorage && objPlayBackAbilityFlags._nCloudStoreLeftDays <= 0)
                    {
                        // cloud service expired, notice will auto hide
                        objMainModule._DevStorageSrvExpireNotice = true;
                        // The expired variant is shown only while dates are still present; without
                        // storage, the else branch hides the notice.
                        objMainModule._DevStorageSrvWillExpire = false;
                        objMainModule._DevStorageSrvExpired = true;
                        AutoQuitCloudExpireNotice(objMainModule);
                    }
                    else
                    {
                        // More than 7 days left, or expired with no records: the notice is hidden
                        // at once.
                        QuitCloudExpireNotice(ref objMainModule);
                    }
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region cloud abilities and date refresh
        /// <summary>
        /// Fills the localized template by replacing each "[]" with the expiry date as yyyy-MM-dd,
        /// and stores the text on the main module. A null module is ignored.
        /// </summary>
        private void CloudSrvWillExpireInDaysNotice(DateTime objExpireTime, ref ViewsModule.MainWindowModule objMainModule)
        {
            try
            {
                if (objMainModule == null)
                {
                    return;
                }

                string sNoticeTemplate = LanguageDefines._objCloudSrvExpireNotice.ToString();
                sNoticeTemplate = sNoticeTemplate.Replace("[]", objExpireTime.ToString("yyyy-MM-dd"));
                objMainModule._DevStorageSrvWillExpireNotice = sNoticeTemplate;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Clears all three expire-notice flags. It is called directly on expiry changes and later
        /// from the background task.
        /// </summary>
        private void QuitCloudExpireNotice(ref ViewsModule.MainWindowModule objMainModule)
        {
            try
            {
                objMainModule._DevStorageSrvExpireNotice = false;
                objMainModule._DevStorageSrvWillExpire = false;
                objMainModule._DevStorageSrvExpired = false;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Pushes the shared deadline 10 seconds ahead and starts a task that polls every 5 seconds
        /// and hides the notice once the deadline passes. Example: a call at t=0 exits at t=10. If
        /// a second call at t=7 moves the deadline to 17, that call's task hides at 17 and the
        /// first task hides at 20.
        /// </summary>
        private void AutoQuitCloudExpireNotice(ViewsModule.MainWindowModule objMainModule)
        {
            try
            {
                _objNextQuitNoticeTime = DateTime.Now.AddSeconds(10);
                // Each call starts its own task, and all of them read the same
                // _objNextQuitNoticeTime.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    while (DateTime.Now.CompareTo(_objNextQuitNoticeTime) < 0)
                    {
                        System.Threading.Thread.Sleep(5 * 1000);
                    }
                    // Runs on the background task, not on the UI thread.
                    QuitCloudExpireNotice(ref objMainModule);
                });
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Refreshes the device's record dates and then updates the ability notices. The notice
        /// step runs in finally so the UI is still updated when the date refresh throws.
        /// </summary>
        private void RefreshDevCloudRecordAbility(bool bIsSelectedDev, bool bIsNeedToSwitchLatestDate, bool bIsCloudReqStorageErr, bool bIsSharedDevNotSupportPb, 
        bool bIsSupportCloudStorage, bool bHasStorageOrder, bool bHasFreeStorageSrvOffer, ref DeviceInfo objDeviceInfo, ref ViewsModule.MainWindowModule objMainModule)
        {
            // These starting values are overwritten on entry by RefreshLatestCloudRecordDate's out
            // parameters, so they only apply if that call is never reached.
            bool bIsCloudVideoFailToLoad = true;
            bool bHasCloudStorage = false;
            try
            {
                // always refresh from cloud
                bool bIsNeedToRefreshFromCloud = true;

                // refresh lastest date both for selected and not-selected
                DateTime objLatestRecordTime;
                RefreshLatestCloudRecordDate(bIsSelectedDev, bIsNeedToRefreshFromCloud, bIsNeedToSwitchLatestDate, ref objDeviceInfo, out bIsCloudVideoFailToLoad, out bHasCloudStorage, out objLatestRecordTime);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Uses whatever storage and load-failure values the refresh produced, including
                // its early-return defaults.
                try
                {
                    // update ui decided by abilities
                    SwitchCloudAbilityNoticeUI(bIsSelectedDev, bHasCloudStorage, bIsCloudReqStorageErr, bIsSharedDevNotSupportPb, bIsSupportCloudStorage, bHasStorageOrder, bHasFreeStorageSrvOffer, bIsCloudVideoFailToLoad, ref objDeviceInfo, ref objMainModule);
                }
                catch (Exception ex)
                {
                    Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fetches the device's record dates and decides whether it has storage, keeping per-MAC
        /// date state in the shared dictionary. It can refresh the free-offer text, and in finally
        /// it moves the calendar for the selected device when asked. The out values start as no
        /// failure, no storage and today.
        /// </summary>
        private void RefreshLatestCloudRecordDate(bool bIsSelectedDev, bool bIsNeedToRefreshFromCloud, bool bIsNeedToSwitchLatestDate, ref DeviceInfo objDeviceInfo, out bool bIsCloudVideoFailToLoad, out bool bHasCloudStorage, out DateTime objLatestRecordTime)
        {
            bIsCloudVideoFailToLoad = false;
            bHasCloudStorage = false;
            // Default latest date is now; it is replaced by the value stored for this MAC before
            // it is tested.
            DateTime objLatestDate = DateTime.Now;
            objLatestRecordTime = objLatestDate.Date;
            try
            {
                // init device mac Date-Infos dictionary
                if (_dicUpperMacToRecordDateInfos == null)
                {
                    // Created on first use; both the calendar popup and SwitchToLatestRecordTimeUI
                    // read it.
                    _dicUpperMacToRecordDateInfos = new ConcurrentDictionary<string, CloudDefines.CloudRecordDateInfos>();
                }

                // check
                string sDevMac = objDeviceInfo?._objBaseInfos?._objInfoInDb?.Mac;
                if (Model.WinApi.StringHelper.IsEmpty(ref sDevMac))
                {
                    return;
                }
                // Upper-cased so the same device maps to one entry regardless of MAC case.
                string sUpperMac = sDevMac.ToUpper();
                if (!_dicUpperMacToRecordDateInfos.ContainsKey(sUpperMac))
                {
                    // The entry is created before any lookup so the indexers below cannot miss.
                    // Its 1970 placeholder is earlier than today, so the today check cannot pass
                    // on a new entry.
                    _dicUpperMacToRecordDateInfos.TryAdd(sUpperMac, new CloudDefines.CloudRecordDateInfos() { _objLatestDate = GlobalDefines._obj1970Time });
                }

                // ablilities flag
                DevFlagsFromCloud objPlayBackAbilityFlags = null;
                objDeviceInfo?.GetDevFlagsFromCloud(ref objPlayBackAbilityFlags);
                // Without cloud flags the method returns with no storage and no load failure.
                if (objPlayBackAbilityFlags == null)
                {
                    return;
                }

                // only get cloud records, otherwise it will response fast.
                if (bIsNeedToRefreshFromCloud)
                {
                    // 为了让免费服务立马可见，此处本地刷新免费说明
                    ViewsModule.MainWindowModule objLocalMainModule;
                    if (objPlayBackAbilityFlags != null && !objPlayBackAbilityFlags._bIsSharedDev && objPlayBackAbilityFlags._bHasFreeStorageSrvOffer && ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objLocalMainModule))
                    {
                        // The two placeholders are replaced only when both are present; otherwise
                        // the template is shown unchanged.
                        string sNoticeTemplate = LanguageDefines._objFreeOfferNotice.ToString();
                        if (sNoticeTemplate.Contains("[1]") && sNoticeTemplate.Contains("[2]"))
                        {
                            sNoticeTemplate = sNoticeTemplate.Replace("[1]", objPlayBackAbilityFlags._sDescription);
                            sNoticeTemplate = sNoticeTemplate.Replace("[2]", objPlayBackAbilityFlags._sLimitTimeNotice);
                        }
                        // Set here so the free-offer text shows at once, before the date request
                        // below finishes.
                        objLocalMainModule._FreeOfferNotice = sNoticeTemplate;
                    }

                    // sdk request
                    int nResult;
                    string sResponse;
                    // The date infos are written straight into the entry through the out argument.
                    // A false return or a non-zero nResult marks a load failure and leaves storage
                    // false.
                    if (!ViewsModule.WebModule.CloudBusiness.CloudRecordBusiness.GetRecordDateList(sUpperMac, ref objDeviceInfo, out nResult, out sResponse, out objLatestRecordTime, out _dicUpperMacToRecordDateInfos[sUpperMac]._dicRecordDateInfos) || nResult != 0)
                    {
                        bIsCloudVideoFailToLoad = true;
                        return;
                    }
                }
                // use last refreshed lastest day
                else
                {
                    // Without a cloud refresh, the latest date stored earlier is reused as the
                    // result.
                    objLatestRecordTime = _dicUpperMacToRecordDateInfos[sUpperMac]._objLatestDate;
                }
                // This is the value stored before this call, not the one just fetched. Example: on
                // a first call it is 1970, so the outcome depends on the record count, and a
                // non-empty list stores the fetched latest time. If an earlier call stored today
                // or later, the device counts as having storage at once and the stored date is not
                // updated.
                objLatestDate = _dicUpperMacToRecordDateInfos[sUpperMac]._objLatestDate;

                // check couldn't open card date
                if (objLatestDate.CompareTo(DateTime.Now.Date) >= 0)
                {
                    bHasCloudStorage = true;
                    return;
                }
                // check 0 record
                if (_dicUpperMacToRecordDateInfos[sUpperMac]._dicRecordDateInfos == null || _dicUpperMacToRecordDateInfos[sUpperMac]._dicRecordDateInfos.Count <= 0)
                {
                    // No dates were returned, so storage stays false and the stored latest date is
                    // kept.
                    return;
                }

                // record dates OK
                bHasCloudStorage = true;

                // store new lastest day
                _dicUpperMacToRecordDateInfos[sUpperMac]._objLatestDate = objLatestRecordTime;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // check task
                    if (bIsNeedToSwitchLatestDate)
                    {
                        // Only the selected device moves the calendar, and only when storage was
                        // found. This finally also covers the early return made when the stored
                        // date is today or later.
                        if (bIsSelectedDev)
                        {
                            // show to selected dev's latest date
                            if (bHasCloudStorage && DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo, false))
                            {
                                string sDevMac = objDeviceInfo._objBaseInfos._objInfoInDb.Mac;
                                // The MAC comes from the device info, so the dictionary key
                                // matches the one used above.
                                SwitchToLatestRecordTimeUI(sDevMac);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        #region task 2 - RefreshLatestCloudRecordDateSync
        /// <summary>
        /// Queue callback for SwitchToNewDev. It validates _objDevKeysInUsing, resolves its device
        /// info and refreshes dates with selected and calendar-move both on. The ability notices
        /// are not updated on this path.
        /// </summary>
        private void RefreshLatestCloudRecordDateSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            // main module
            ViewsModule.MainWindowModule objMainModule = null;

            // flags
            bool bIsCloudVideoFailToLoad;
            bool bHasCloudStorage;
            DateTime objLatestRecordTime;

            // boolean
            bool bIsNeedToRefreshFromCloud = true;
            bool bIsNeedToSwitchLatestDate = true;

            try
            {
                // get component
                if (!ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainModule))
                {
                    return;
                }

                // The MAC must be non-empty and the player key non-null; FindDevInfo then also
                // rejects an empty key.
                if (_objDevKeysInUsing == null || _objDevKeysInUsing._sDevMac == null || _objDevKeysInUsing._sDevMac.Length <= 0 || _objDevKeysInUsing._objDevKeysInPlayer == null || _objDevKeysInUsing._objDevKeysInPlayer._sDevUniqueKey == null)
                {
                    return;
                }

                // find dev info
                DeviceInfo objDeviceInfo = null;
                // The device info starts null, so it is always looked up by the player key.
                if (!FindDevInfo(_objDevKeysInUsing._objDevKeysInPlayer._sDevUniqueKey, ref objDeviceInfo))
                {
                    return;
                }

                // refresh
                RefreshLatestCloudRecordDate(true, bIsNeedToRefreshFromCloud, bIsNeedToSwitchLatestDate, ref objDeviceInfo, out bIsCloudVideoFailToLoad, out bHasCloudStorage, out objLatestRecordTime);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region cloud playback and search
        /// <summary>
        /// Asks the device list for the entry matching the MAC, or for the combo selection when the
        /// MAC is empty, and updates _nSelectedDevIndex as a side effect. It returns true only when
        /// that entry is enabled. Both callers here read the out keys and not the return value.
        /// </summary>
        private bool CheckDevPlaybackAbilityUI(string sWantedToSwitchToDevMac, out bool bIsSharedDevNotSupportPb, out DeviceViewKeys objDevViewKeys)
        {
            bool bIsOK = false;
            bIsSharedDevNotSupportPb = false;
            objDevViewKeys = null;
            try
            {
                // switch
                if (!Views.PlaybackDevList.CloudPbDevListView.GetComboSelectedDevInfo(sWantedToSwitchToDevMac, out bool bIsUICheck, out bIsSharedDevNotSupportPb, out bool bIsUIEnabled, out _, out _, out _nSelectedDevIndex, out objDevViewKeys))
                {
                    // The out keys and the shared flag keep whatever the list call assigned before
                    // this return.
                    return bIsOK;
                }
                // UI check
                if (!bIsUIEnabled)
                {
                    // A disabled entry makes this return false.
                    return bIsOK;
                }

                // ok
                bIsOK = true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsOK;
        }

        /// <summary>
        /// Prepares and starts one cloud search. It checks access and modules, resets speed and
        /// jump mode, waits for init, and clears the list. It then picks the device and computes
        /// the one-day window. The search call itself sits in finally and runs whenever the
        /// UI-control module was obtained.
        /// </summary>
        private bool HandleSearchRecordList(bool bIsCallByUserClickSearch, string sWantedToSwitchToDevMac, DateTime objCloudTimePicker, out bool bHasBeginThread)
        {
            bHasBeginThread = false;

            // configs
            ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule = null;
            // Tells the shared search that these records come from the cloud path.
            PlaybackPathType nFromRecordType = PlaybackPathType.CloudPath;

            try
            {
                // check
                if (!ViewsModule.WebModule.CloudBusinessModule.IsCanAccess(CloudUsageType.Playback))
                {
                    return bHasBeginThread;
                }

                // main module
                ViewsModule.MainWindowModule objMainModule;
                if (!ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainModule))
                {
                    return bHasBeginThread;
                }

                // get ui-ctrl module
                if (!ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                {
                    return bHasBeginThread;
                }

                // reset play rate to normal
                objPlaybackUICtrlModule._PlaybackSpeedRate = 1.0;
                // when user search cloud, it will switch to none jump mode just like disk play back
                objPlaybackUICtrlModule._sRichMediaJumpCloudPlayDevMac = string.Empty;

                // waiting for init finish
                DateTime objWaitEndTime = DateTime.Now.AddSeconds(10);
                // Polls every 500 ms for up to 10 seconds (about 20 checks), blocking whichever
                // thread called this method.
                while (!_bHasInitedView && objWaitEndTime.CompareTo(DateTime.Now) > 0)
                {
                    System.Threading.Thread.Sleep(500);
                }
                // If init never finished, the method returns before choosing a device or time. The
                // finally search then runs with whatever values the fields already hold.
                if (!_bHasInitedView)
                {
                    return bHasBeginThread;
                }

                // calandar
                GetCalendarDate();

                // clear current records
                ClearFileStylePlaybackList();

                // switch to selected dev, if current sDevUniqueKey null or empty, then record search will be fail
                bool bIsSharedDevNotSupportPb = false;
                DeviceViewKeys objDevViewKeys = null;
                // An empty MAC selects the combo's current device; a jump MAC switches to that
                // device.
                CheckDevPlaybackAbilityUI(sWantedToSwitchToDevMac, out bIsSharedDevNotSupportPb, out objDevViewKeys);
                // The notice is informational; the search continues with the keys that were
                // returned.
                if (bIsSharedDevNotSupportPb)
                {
                    ViewsModule.NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackSearchTask, LanguageDefines._objShareDevNotSupportPb.ToString());
                }

                // search where records
                _listDevKeysToSearchRecords.Clear();
                // Without keys the device list stays empty, so the search has no device to query.
                if (objDevViewKeys != null)
                {
                    // The single entry added here is the one later read by download and
                    // GetSelectedDevUniqueKey.
                    _listDevKeysToSearchRecords.Add(objDevViewKeys);

                    // refresh date in this call
                    if (bIsCallByUserClickSearch)
                    {
                        // A user search also queues a date refresh that leaves the calendar alone.
                        // It runs later on the task queue, independent of this search.
                        DispatchSelectedDevPoolTask(CloudPlaybackExpandView.SelectedDevTaskType.RfhAbilityNDateNNoDateUI);
                    }
                }

                // when call from application init
                if (objCloudTimePicker.Equals(GlobalDefines._obj1970Time))
                {
                    // The 1970 marker means no date was chosen, so today is searched.
                    objCloudTimePicker = DateTime.Now.Date;
                }
                // Example: a picker value of 14:30 on day D gives begin 00:00:00 and end 23:59:59,
                // both on day D.
                _objSearchBTime = objCloudTimePicker.Date;
                _objSearchETime = _objSearchBTime.AddDays(1).AddSeconds(-1);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // start search
                    if (objPlaybackUICtrlModule != null)
                    {
                        // Runs in finally so a search starts even after the early returns that
                        // follow obtaining the module, using the current fields. bHasBeginThread
                        // reports back whether a search thread started.
                        PlaybackExpandView.HandleSearchRecord(SearchUIRecordType.AllRecord, nFromRecordType, _objSearchBTime, _objSearchETime, ref bHasBeginThread, ref _listDevKeysToSearchRecords);
                    }
                }
                catch (Exception ex)
                {
                    Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            return bHasBeginThread;
        }

        // #4 HandleSearchRecordList
        public static void HandleSearchRecordList()
        {
            // Static search trigger. Unlike the click handler, it queues the full refresh that
            // moves the calendar to the latest record date and then searches.
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }

                // Goes through the task queue, so the search runs on the queue thread rather than
                // the caller's.
                _objCloudPlaybackExpandView.DispatchSelectedDevPoolTask(CloudPlaybackExpandView.SelectedDevTaskType.RfhAbilityNDateNDateUI);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Search button handler. It runs directly on the UI thread with no jump device and the
        /// current calendar date.
        /// </summary>
        private void HandleSearchRecordList(object sender, RoutedEventArgs e)
        {
            try
            {
                string sWantedToSwitchToDevMac = string.Empty;
                // Passing true also queues a date refresh that does not move the calendar.
                HandleSearchRecordList(true, sWantedToSwitchToDevMac, _objTimeFilterForShow, out bool bHasBeginThread);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // #5 GenerateCloudRecordList
        public static void GenerateCloudRecordList(DateTime objBeginTime, ref SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            // Receives search results and forwards them to the instance, which appends them to the
            // bound list. The list is cleared separately, by HandleSearchRecordList, before each
            // search.
            try
            {
                // check, cloud record not same as disk record, here will been called ignor date-time
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }

                // The SortedList reference is forwarded as is; the instance method only reads from
                // it.
                _objCloudPlaybackExpandView.GenerateFileStyleRecordListUI(objBeginTime, listRecord);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region 上层数据显示 - 生成文件列表
        /// <summary>
        /// Appends one CloudRecordInfos per record, newest first, without clearing the list. It
        /// then updates the no-record notice from whether any records arrived, including on early
        /// returns.
        /// </summary>
        private void GenerateFileStyleRecordListUI(DateTime objBeginTime, SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            bool bHasCloudStorage = false;

            // main module
            ViewsModule.MainWindowModule objMainModule = null;

            // get ui-ctrl module for bind
            ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule = null;
            try
            {
                #region 判断处理
                // get ui-ctrl module for bind
                if (!ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                {
                    return;
                }

                // main module
                if (!ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainModule))
                {
                    return;
                }

                // A null or empty result counts as no storage. The method returns, and finally
                // then shows the no-record notice.
                bHasCloudStorage = (listRecord != null && listRecord.Count > 0 ? true : false);
                if (!bHasCloudStorage)
                {
                    return;
                }
                #endregion 判断处理

                // Invoke blocks until every row is added, so the count published in finally
                // includes them.
                this.Dispatcher.Invoke(() =>
                {
                    // 根据sortedlist排序结果从大到小读取数值，越大的记录方法表越靠前
                    long nStartInternal = 0;
                    long nBeginTimeMs = 0;
                    DateTime objDateTime = DateTime.Now;
                    // SortedList keeps keys ascending, so Reverse lists the latest start time
                    // first.
                    foreach (KeyValuePair<DateTime, DevPlaybackInfos> item in listRecord.Reverse<KeyValuePair<DateTime, DevPlaybackInfos>>())
                    {
                        try
                        {
                            // Ticks are 100 ns units; 10,000,000 ticks make one second.
                            nBeginTimeMs = item.Value._objBeginTime.Ticks;
                            // Duration in whole seconds, truncated. Example: begin 10:00:00 and
                            // end 10:02:30 differ by 1,500,000,000 ticks, which gives 150.
                            nStartInternal = ((item.Value._objEndTime.Ticks - nBeginTimeMs) / 10000000);
                            objDateTime = item.Value._objBeginTime;

                            // The record type is cast straight to the cloud enum, so both sides
                            // must use the same numeric values.
                            CloudDefines.CloudRecordInfos objRecordInfo = new CloudDefines.CloudRecordInfos()
                            {
                                _SetSelectedUI = false,
                                _IsPlayingThisRecord = false,
                                _nCloudRecordTypeInVMS = (CloudDefines.CloudRecordTypeInVMS)item.Value._nSDKRecordType,
                                _nRecordTime = (int)nStartInternal,
                                _objRecordStartTime = objDateTime,
                                _nRecordStartTime = item.Value._nBeginTimeTicks,
                                _sRecordStartTime = objDateTime.ToString("HH:mm:ss")
                            };

                            // copy into master list
                            _listCloudRecordInfos.Add(objRecordInfo);
                        }
                        catch (Exception ex)
                        {
                            Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // In finally so the notice and record count are updated on every path,
                    // including no module and no records.
                    SwitchCloudSearchNoticeUI(bHasCloudStorage, ref objMainModule, ref objPlaybackUICtrlModule);
                }
                catch (Exception ex)
                {
                    Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Static clear used before each search; it does nothing when no instance exists.
        /// </summary>
        internal static void ClearFileStylePlaybackList()
        {
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }

                _objCloudPlaybackExpandView.ClearCloudPlaybackListUI();
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void ClearCloudPlaybackListUI()
        {
            try
            {
                // Runs on the UI thread because the collection is bound to the grid.
                this.Dispatcher.Invoke(() =>
                {
                    if (_listCloudRecordInfos != null && _listCloudRecordInfos.Count > 0)
                    {
                        _listCloudRecordInfos.Clear();
                    }

                    // no data mask maybe not show, if has real records in list
                    Model.Wins.DialogHelper.RefreshUIVisibility(NoCloudRecordImgNotice, true, false);
                });
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Double-click handler that plays the grid's selected row. With no row selected,
        /// SelectedIndex is -1 and PlaySelectedRecord returns.
        /// </summary>
        private void HandleSwitchRecord(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int nNewPlayIndex = CloudRecordList.SelectedIndex;
                PlaySelectedRecord(nNewPlayIndex);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // #6 PlayImmediately
        static public void PlayImmediately()
        {
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }

                _objCloudPlaybackExpandView.HandlePlayImmediately();
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Plays the record at the index the UI-control module currently holds, rather than the
        /// grid selection.
        /// </summary>
        private void HandlePlayImmediately()
        {
            try
            {
                // get ctrl module
                ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                {
                    return;
                }

                PlaySelectedRecord(objPlaybackUICtrlModule._CloudRecordIndex);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Marks the chosen row as playing and moves the player. A pending jump time on the same
        /// day as the filter is used once and then reset to the filter value; otherwise the player
        /// goes to the row's start time.
        /// </summary>
        private void PlaySelectedRecord(int nNewPlayIndex)
        {
            try
            {
                // check
                if (_listCloudRecordInfos == null || _listCloudRecordInfos.Count <= 0)
                {
                    return;
                }
                if (nNewPlayIndex < 0 || _listCloudRecordInfos.Count < nNewPlayIndex)
                {
                    return;
                }

                // refresh UI
                RefreshPlayingUI(false, nNewPlayIndex);

                // 切换到选择录像播放需要进度条停止在指定时间
                ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objModule);
                // _objRichMediaJumpCloudPlayTime is used in jump play
                if (objModule != null && objModule._objRichMediaJumpCloudPlayTime != _objTimeFilterForShow && objModule._objRichMediaJumpCloudPlayTime.Date == _objTimeFilterForShow.Date)
                {
                    // Example: filter is day D at midnight and the jump time is 14:05 on day D.
                    // The player goes to 14:05 and the jump time is reset to midnight of D, so the
                    // next play uses the record's own start.
                    Views.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackControlerView.JumpPlayToDateTime(true, objModule._objRichMediaJumpCloudPlayTime);
                    objModule._objRichMediaJumpCloudPlayTime = _objTimeFilterForShow;
                }
                // not jump from other mode
                else
                {
                    // Not a same-day jump: play from the selected record's start time.
                    Views.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackControlerView.JumpPlayToDateTime(true, _listCloudRecordInfos[nNewPlayIndex]._objRecordStartTime);
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        // #7 DownloadSelectedRecord
        static public void DownloadSelectedRecord()
        {
            // Static download trigger; it does nothing when no instance exists.
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }

                _objCloudPlaybackExpandView.DownloadRecord();
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Queues DownloadRecordSync on the shared queue under the download task id; the dialog and
        /// transfer run there.
        /// </summary>
        private void DownloadRecord()
        {
            try
            {
                // 开始任务
                Model.TaskDispatcher.ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.CloudDownloadRecordsTask, DownloadRecordSync, ref _objCloudRelatedTask);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns the show name, MAC and player key of the first device in the last search. On
        /// failure the three outputs stay empty strings and the result is false.
        /// </summary>
        static public bool GetSelectedDevUniqueKey(out string sDevUniqueKey, out string sDevName, out string sDevMac)
        {
            bool bIsOK = false;
            sDevUniqueKey = string.Empty;
            sDevMac = string.Empty;
            sDevName = string.Empty;
            try
            {
                if (_objCloudPlaybackExpandView._listDevKeysToSearchRecords == null || _objCloudPlaybackExpandView._listDevKeysToSearchRecords.Count <= 0)
                {
                    return bIsOK;
                }

                // Index 0 is safe after the count check; HandleSearchRecordList adds at most one
                // entry.
                DeviceViewKeys objDeviceViewKeys = _objCloudPlaybackExpandView._listDevKeysToSearchRecords[0];
                sDevMac = objDeviceViewKeys._sDevMac;
                sDevName = objDeviceViewKeys._sDevShowName;
                sDevUniqueKey = objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey;
                bIsOK = true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsOK;
        }

        #region DownloadRecordSync
        /// <summary>
        /// Downloads the selected cloud record to a user-chosen file. On the UI thread it picks the
        /// row, asks for a path and shows the mask. It then requests the download URL and writes
        /// the file, and in finally it removes the mask and posts a notice.
        /// </summary>
        private void DownloadRecordSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            // First holds the save-dialog result, then the download result.
            bool bIsOK = false;
            // Becomes true only once the URL request starts. Earlier exits, such as a canceled
            // dialog or an empty list, show no notice and do not touch the mask.
            bool bHasShowNotice = false;
            string sNotification = string.Empty;
            string sLocalFileFullName = string.Empty;
            try
            {
                // check
                if (_listDevKeysToSearchRecords == null || _listDevKeysToSearchRecords.Count <= 0)
                {
                    return;
                }

                // local record begin time
                DateTime objRecordBeginTime = GlobalDefines._obj1970Time;
                // Uses the first device of the last search, which is the device whose records the
                // list shows.
                DeviceViewKeys objDevKeys = _listDevKeysToSearchRecords[0];
                ulong nRecordStartTime = 0;
                // The final name is show name, "_", the start time as yyyyMMdd_HHmmss, and ".mp4".
                string sDstFileName = objDevKeys._sDevShowName + "_";
                // The grid selection and the save dialog must be used on the UI thread, and Invoke
                // blocks so the values are ready afterwards.
                CloudRecordList.Dispatcher.Invoke(()=> 
                {
                    // check
                    if (_listCloudRecordInfos == null || _listCloudRecordInfos.Count <= 0)
                    {
                        return;
                    }

                    // selected record
                    int nCurrentPlayingRecord = 0;
                    // With no row selected, the first record is downloaded.
                    if (CloudRecordList.SelectedIndex >= 0)
                    {
                        nCurrentPlayingRecord = CloudRecordList.SelectedIndex;
                    }
                    
                    // check
                    if (_listCloudRecordInfos.Count < nCurrentPlayingRecord)
                    {
                        return;
                    }

                    // record local file name
                    nRecordStartTime = _listCloudRecordInfos[nCurrentPlayingRecord]._nRecordStartTime;
                    objRecordBeginTime = _listCloudRecordInfos[nCurrentPlayingRecord]._objRecordStartTime;
                    sDstFileName += objRecordBeginTime.ToString("yyyyMMdd_HHmmss") + ".mp4";

                    // get local file path-name
                    string sFilterMask = " (*.mp4)|*.mp4| (*.*)|*.*";
                    // bIsOK comes back from the dialog helper; when it is false, the mask is not
                    // shown and nothing is downloaded.
                    Model.Wins.FilesManager.GetSaveFilePath(sFilterMask, sDstFileName, ref bIsOK, ref sLocalFileFullName);
                    if (!bIsOK)
                    {
                        return;
                    }

                    // mask for wait
                    Views.MainWindowSplitDesign.PlaybackActionCtrler.PlaybackNormalCtrlStyle.SetWaitAWhileMask();
                });
                // Also false when the list was empty, because the lambda returned before the
                // dialog; that case is logged with the same message.
                if (!bIsOK)
                {
                    Model.Log.LogHelper.WriteLog("User deny download record");
                    return;
                }

                // get download url
                Model.Log.LogHelper.WriteLog("== Get record download Url ==");
                bHasShowNotice = true;
                // The start time is sent as the decimal string of the record's tick value,
                // together with the device MAC.
                if (!ViewsModule.WebModule.CloudBusiness.CloudRecordBusiness.GetRecordPlayUrl(false, objDevKeys._sDevMac, nRecordStartTime.ToString(), out int nResult, out string sResponse, out string sDownloadUrl))
                {
                    // The failure text carries the response and the result code, separated by "_".
                    sNotification = LanguageDefines._objFail.ToString() + sResponse + "_" + nResult.ToString();
                    return;
                }

                #region 获取到了URL，告知下载录像
                Model.Log.LogHelper.WriteLog("== Begin download record ==");
                // Overwrites bIsOK with the transfer result, which picks the notice type in
                // finally.
                bIsOK = Model.Http.HttpWebSockHelper.RequestToFile(false, ref sDownloadUrl, ref sLocalFileFullName, true);
                if (bIsOK)
                {
                    sNotification = LanguageDefines._objSuccess.ToString();
                }
                else
                {
                    sNotification = LanguageDefines._objFail.ToString();
                }
                Model.Log.LogHelper.WriteLog("== Finish download record ==");
                #endregion 获取到了URL，告知下载录像
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // dispatch to main thread
                    if (bHasShowNotice)
                    {
                        // Back on the UI thread: remove the mask shown before the request and post
                        // the notice with the local path appended.
                        CloudRecordList.Dispatcher.Invoke(() =>
                        {
                            // remove wait mask
                            Views.MainWindowSplitDesign.PlaybackActionCtrler.PlaybackNormalCtrlStyle.RemoveWaitAWhileMask();

                            // record begin time
                            sNotification += ": \n" + sLocalFileFullName;
                            if (bIsOK)
                            {
                                // On success the notice links to the saved file.
                                ViewsModule.NotificationViewModule.TranslateLinkMsgToNotify(VMSTaskType.CloudDownloadRecordsTask, sNotification, ref sLocalFileFullName);
                            }
                            else
                            {
                                ViewsModule.NotificationViewModule.TranslateMsgToNotify(VMSTaskType.CloudDownloadRecordsTask, sNotification);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        #endregion
        #endregion cloud playback and search

        #region calendar
        // 弹出相应视图
        private void HandlePopupCalendarDateUI(object sender, MouseButtonEventArgs e)
        {
            // Opens the calendar popup for the current combo device after giving the calendar that
            // device's record-date infos, or null when none were fetched. It does nothing without
            // playback access or device keys.
            try
            {
                // check
                if (!ViewsModule.WebModule.CloudBusinessModule.IsCanAccess(CloudUsageType.Playback))
                {
                    return;
                }

                // check dev
                string sWantedToSwitchToDevMac = string.Empty;
                CheckDevPlaybackAbilityUI(sWantedToSwitchToDevMac, out bool bIsSharedDevNotSupportPb, out DeviceViewKeys objDevViewKeys);
                if (objDevViewKeys == null || objDevViewKeys._sDevMac == null)
                {
                    return;
                }
                // Upper-cased to match the dictionary keys.
                string sUpperMac = objDevViewKeys._sDevMac.ToUpper();

                if (_objCalendarWnd != null)
                {
                    if (_dicUpperMacToRecordDateInfos != null && _dicUpperMacToRecordDateInfos.ContainsKey(sUpperMac))
                    {
                        // Passes the inner date dictionary itself, so the calendar sees the same
                        // object later refreshes write into.
                        _objCalendarWnd.SetDateToMsg(_dicUpperMacToRecordDateInfos[sUpperMac]._dicRecordDateInfos);
                    }
                    else
                    {
                        _objCalendarWnd.SetDateToMsg(null);
                    }
                }
                // Opened even when the calendar has not been created, in which case the popup has
                // no calendar.
                CalendarPopupGrid.IsOpen = true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Re-reads the calendar into _objTimeFilterForShow on the UI thread, then shows that
        /// filter date in the text box, so the text always matches the date the search will use.
        /// </summary>
        private void ShowSelectedDateUI()
        {
            try
            {
                CalendarTextBox.Dispatcher.Invoke(() =>
                {
                    // get truely clicked time
                    GetCalendarDate();

                    // because of date may changed, here use filter pointer
                    CalendarTextBox.Text = _objTimeFilterForShow.ToShortDateString();
                });
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region 消息参数获取
        /// <summary>
        /// Calendar date event handler; it only refreshes the displayed date and the filter.
        /// </summary>
        private void HandleShowSelectedDate(object sender, EventArgs e)
        {
            try
            {
                ShowSelectedDateUI();
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Copies the calendar's date, truncated to midnight, into _objTimeFilterForShow. Without a
        /// calendar the filter keeps its old value.
        /// </summary>
        private void GetCalendarDate()
        {
            try
            {
                if (_objCalendarWnd == null)
                {
                    return;
                }
                DateTime objUIDateTimeLocal = _objCalendarWnd.GetCalandarDate();
                objUIDateTimeLocal = objUIDateTimeLocal.Date;
                _objTimeFilterForShow = objUIDateTimeLocal;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion 消息参数获取
        #endregion calendar

        #region Record-list UI refresh play and pause
        /// <summary>
        /// Keeps the playing highlight on the UI-control module's index when the grid selection
        /// changes. A change made while the pointer is inside always updates it. An automatic
        /// change updates it only when playback is not showing the stop state.
        /// </summary>
        private void HandleSelectedChg(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                if (!_bHasInitedView || CloudRecordList == null || CloudRecordList.SelectedIndex < 0 || CloudRecordList.SelectedItem == null)
                {
                    return;
                }

                // auto scroll
                CloudRecordList.ScrollIntoView(CloudRecordList.SelectedItem);

                // check
                ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objCtrlModule = null;
                if (!ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objCtrlModule))
                {
                    return;
                }
                // Set by the mouse handlers; true means the user caused this change.
                if (_bIsAtMouseEnterState)
                {
                    // mannual selected
                    RefreshPlayingUI(true, objCtrlModule._CloudRecordIndex);
                }
                else
                {
                    // if not playing, do nothing
                    if (objCtrlModule._PlaybackStateUI == PlaybackStateUI.ShowStopUI)
                    {
                        return;
                    }

                    // auto selected
                    RefreshPlayingUI(false, objCtrlModule._CloudRecordIndex);
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        // #8 StopPlayback
        static public void StopPlayback()
        {
            // Index -1 matches no row, so every record's playing and selected flags are cleared.
            try
            {
                // check
                if (_objCloudPlaybackExpandView == null)
                {
                    return;
                }

                _objCloudPlaybackExpandView.RefreshPlayingUI(true, -1);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets both flags true on the row at nPlayingIndex and false on all others. Example: index
        /// 2 in a 5-row list flags only row 2; -1 or an index past the end clears every row.
        /// </summary>
        private void RefreshPlayingUI(bool bIsSetSelectedUIOnly, int nPlayingIndex)
        {
            try
            {
                if (_listCloudRecordInfos == null || _listCloudRecordInfos.Count <= 0)
                {
                    return;
                }

                bool bIsPlaying = false;
                for (int i = 0; i < _listCloudRecordInfos.Count; i++)
                {
                    try
                    {
                        bIsPlaying = (i == nPlayingIndex ? true : false);
                        _listCloudRecordInfos[i]._IsPlayingThisRecord = bIsPlaying;
                        _listCloudRecordInfos[i]._SetSelectedUI = bIsPlaying;
                    }
                    catch (Exception ex)
                    {
                        Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Opens or hides the cloud login view for the window that hosts this control.
        /// </summary>
        private void HandleLoginCloudAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                // popup or hide user login to cloud view
                ViewsModule.MainWindowModule.SwitchCloudLogin(Window.GetWindow(this));
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region 视图状态处理
        /// <summary>
        /// Acts only when the helper reports the change is to true. The cloud grid is then shown or
        /// hidden from the current playback access.
        /// </summary>
        private void HandleShowView(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!EvraVia.Model.Wins.DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e))
                {
                    return;
                }

                Model.Wins.DialogHelper.RefreshUIVisibility(CloudViewGrid, ViewsModule.WebModule.CloudBusinessModule.IsCanAccess(CloudUsageType.Playback), false);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region mouse down and up
        /// <summary>
        /// Marks that the user is interacting, so HandleSelectedChg treats the next selection
        /// change as manual.
        /// </summary>
        private void HandleMouseEnter(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _bIsAtMouseEnterState = true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Clears the flag, so later selection changes are treated as made by the player.
        /// </summary>
        private void HandleMouseLeave(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _bIsAtMouseEnterState = false;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

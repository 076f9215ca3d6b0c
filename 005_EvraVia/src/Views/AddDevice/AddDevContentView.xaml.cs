/*
 * Lists the devices that a background search finds and adds either the selected row or a manually
 * described device after logging in to it. When the control loads, a BackgroundWorker polls the
 * search module once a second. Each poll merges results into shared dictionaries and an
 * ObservableCollection bound to the grid, drops rows whose not-in-search counter has reached 8,
 * applies the IPC/NVR filter and, at most every five seconds, re-marks which rows are already
 * added. The Add button fills _objDevInfoFromAddUI from the selected row or the manual fields,
 * seeds the credentials and auto-add step, shows a wait mask and queues CheckNAddDeviceSync on a
 * task thread. That task loops login attempts, prompting for credentials as the per-device step
 * requires, and on success registers the device. The mask is released directly on early exits, and
 * otherwise through the static SetLoginResult.
 */
using CyvaRia;
using CyvaRia.Model.Device;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Others;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Defines;
using EvraVia.Model.Wins;
using EvraVia.SDK;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceInfoModule;
using EvraVia.ViewsModule.WebModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using EvraVia.Views.AddDevice.AddDevToWiFi;
using EvraVia.Views.AddDevice.InputDeviceAccount;
using EvraVia.Views.DeviceRelatedSet;
using EvraVia.Views.DIYViews;
using EvraVia.Views.DIYViews.DeviceRelated;
using EvraVia.Views.MainWindowSplitDesign;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VMSDatabase.Model.Database;
using Key = System.Windows.Input.Key;

namespace EvraVia.Views.AddDevice
{
    /// <summary>
    /// AddDevContentView.xaml 的交互逻辑
    /// </summary>
    public partial class AddDevContentView : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed instance so the static SetLoginResult can reach it;
        /// if several views are created, only the last one is reachable.
        /// </summary>
        static AddDevContentView? _objAddDevContentView;

        /// <summary>
        /// The account tried when nothing else is known. Paired with an empty password it selects
        /// the UseDefaultAccount step, and after a successful login it forces the account-change
        /// dialog in CheckLogin.
        /// </summary>
        private const string _sDefaultAccount = "admin";
        private const string _sDefaultPwd = "";

        /// <summary>
        /// Guards InitView, because Loaded can fire more than once and the mask view must not be
        /// added to a second parent.
        /// </summary>
        bool _bIsInitedView;
        /// <summary>
        /// True for the manual path and false for the LAN list; CheckNAddDeviceSync passes it to
        /// the login code as the device-type-not-confirmed flag.
        /// </summary>
        bool _bIsManualAddDevMode;
        /// <summary>
        /// Set by CheckIfAccountBeModified when the credentials, cloud UID or generated password
        /// differ from what the device info held; handed to TestLoginDevice.
        /// </summary>
        bool _bIsChgedAccountInfos;
        /// <summary>
        /// Set by the refresh button and cleared by RefreshSearchResultUI after it shows the
        /// result-count popup once.
        /// </summary>
        bool _bNeedShowUserSearchResult;
        /// <summary>
        /// Number of entries in _szDevNodes that the last GetSearchedDevice call filled.
        /// </summary>
        int _nSearchCount;
        /// <summary>
        /// Last search exception sequence; the search loop stops as soon as it equals
        /// Exception_Sequence_Final.
        /// </summary>
        ExceptionSequence _nSearchDevException;
        /// <summary>
        /// Credentials for the current add attempt. They come from the defaults,
        /// DeviceAccountWindow or ModifyAccountView, and they persist from one add to the next,
        /// which is what the InheritForDifferentDevice step reuses.
        /// </summary>
        string? _sUserName;
        string? _sPassword;

        /// <summary>
        /// Filter applied to search results; ALL keeps every type, while IPC and NVR make
        /// DeleteNotEqualTypeForShow drop rows of the other type.
        /// </summary>
        Defines.SearchUIDevType _nSearchUIDevType = Defines.SearchUIDevType.ALL;

        /// <summary>
        /// Node buffer, reallocated with 128 slots each time SearchDeviceWork starts, and filled by
        /// reference on every poll.
        /// </summary>
        ALVOVIA_DEV_NODE[]? _szDevNodes;
        DevBaseInfos _objDevInfoFromSearch = new DevBaseInfos();
        /// <summary>
        /// Earliest time IntervalCheckIfDevInUIList may run again; it throttles that check to once
        /// per five seconds.
        /// </summary>
        DateTime _objNextTimeToCheckDevInUI;
        ConcurrentDictionary<string, string> _dicSearchNodeKeyToUniqueKey = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Rows bound to DeviceListUI.ItemsSource; every change is made inside Dispatcher.Invoke
        /// because the collection is bound to the UI.
        /// </summary>
        ObservableCollection<DevInfoInAddView> _listDeviceOnShow = new ObservableCollection<DevInfoInAddView>();
        /// <summary>
        /// Shown rows keyed by unique key. Each value carries the not-in-search counter, and Count
        /// is the number displayed as the search result.
        /// </summary>
        ConcurrentDictionary<string, DataGridItemInfo> _dicOnShownDevUniqueKeyToUI = new ConcurrentDictionary<string, DataGridItemInfo>();
        /// <summary>
        /// Every device the merge has recorded, keyed by unique key. Removing a row from the grid
        /// does not remove it here, so selection and type filtering look devices up in this map.
        /// </summary>
        ConcurrentDictionary<string, DevBaseInfos> _dicDeviceListTotal = new ConcurrentDictionary<string, DevBaseInfos>();
        /// <summary>
        /// The device being added. On the LAN path it is the same object stored in
        /// _dicDeviceListTotal, so edits made during login change that entry too; on the manual
        /// path it is a new instance.
        /// </summary>
        DevBaseInfos? _objDevInfoFromAddUI;
        ThreadQueueCommonLazyInstance? _objDevAddTask = null;
        BackgroundWorker? _objSearchTaskWorker;
        /// <summary>
        /// Auto-add state per device, keyed by UID, or by MAC when the UID is empty; see
        /// InitOrUpdateDevAutoAddStep for the transitions.
        /// </summary>
        readonly ConcurrentDictionary<string, AutoAddHelper> _dicAutoAddDevStep = new ConcurrentDictionary<string, AutoAddHelper>();
        /// <summary>
        /// Wait mask overlaid on the add controls while an add task runs; InitView places it into
        /// OperateSyncStatusMask.
        /// </summary>
        readonly OperateSyncMaskView _objOperateSyncMaskView = new OperateSyncMaskView();
        #region Construct


        public AddDevContentView()
        {
            try
            {
                InitializeComponent();
                // Registers this instance for the static SetLoginResult callback.
                _objAddDevContentView = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// One-time setup on first Loaded: shows the manual-add button, mounts the mask at row 0,
        /// column 0 of OperateSyncStatusMask, empties the lists, binds the collection to the grid
        /// and hides the device-type chooser.
        /// </summary>
        void InitView()
        {
            try
            {
                if (_bIsInitedView) return;
                // Set before the work, so even a failure part-way through is not retried on a
                // later Loaded.
                _bIsInitedView = true;
                DialogHelper.RefreshUIVisibility(ManuAddBtn, true);
                if (_objOperateSyncMaskView != null)
                {
                    DialogHelper.RefreshUIVisibility(OperateSyncStatusMask, true);
                    OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);
                    Grid.SetRow(_objOperateSyncMaskView, 0);
                    Grid.SetColumn(_objOperateSyncMaskView, 0);
                }
                _dicOnShownDevUniqueKeyToUI?.Clear();
                _listDeviceOnShow?.Clear();
                // Binding happens before InitBackgroundWorker starts the search, so the first
                // merge writes into the collection the grid already shows.
                DeviceListUI.ItemsSource = _listDeviceOnShow;
                DialogHelper.RefreshUIVisibility(SelectDevTypeGrid, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Creates the search worker with SearchDeviceWork as its work method and hooks the host
        /// window's Closed event to cancel it. If the control is not yet inside a window, GetWindow
        /// returns null and no shutdown hook is added.
        /// </summary>
        void InitBackgroundWorker()
        {
            try
            {
                WorkerBaseDispatcher.InitBackgroundWorker(SearchDeviceWork, null, null, ref _objSearchTaskWorker);
                Window? win = Window.GetWindow(this);
                if (win != null)
                {
                    win.Closed += HandleShutdown;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Only requests cancellation; the search loop tests CancellationPending at the top of each
        /// pass, so it ends after the current poll and its one-second sleep.
        /// </summary>
        void HandleShutdown(object? sender, EventArgs e)
        {
            try
            {
                _objSearchTaskWorker?.CancelAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Runs on the search thread. It syncs each row's IsAddedToDb flag with
        /// VMSExpandBarView.CheckIfDevExists and, if any flag changed, rebinds the grid and moves
        /// the selection. The work is throttled to once per five seconds by
        /// _objNextTimeToCheckDevInUI.
        /// </summary>
        void IntervalCheckIfDevInUIList()
        {
            int nSelectedIndex;
            try
            {
                // Returns while the stored time is still in the future. With a one-second poll
                // this lets roughly every fifth call through.
                if (_objNextTimeToCheckDevInUI.CompareTo(DateTime.Now) > 0) return;
                LogHelper.WriteDebugLog(0, (CynoNia.Model.Log.LogWriteFilter)16032, ("Interval Check If Is Added begin"));
                // The next deadline is set before the work, so a failure inside still waits five
                // seconds before the next try.
                _objNextTimeToCheckDevInUI = DateTime.Now.AddSeconds(5);
                nSelectedIndex = 0;
                // Invoke is synchronous, so the search thread waits until the UI thread has
                // finished the scan and the selection update.
                UIForDispatchItem?.Dispatcher.Invoke(() =>
                {
                    bool bRefresh = false;
                    nSelectedIndex = DeviceListUI.SelectedIndex;
                    foreach (var item in _listDeviceOnShow)
                    {
                        try
                        {
                            if (VMSExpandBarView.CheckIfDevExists(item.Mac, item.Uid))
                            {
                                if (!item.IsAddedToDb)
                                {
                                    bRefresh = true;
                                    item.IsAddedToDb = true;
                                }

                            }
                            else
                            {
                                if (item.IsAddedToDb)
                                {
                                    bRefresh = true;
                                    item.IsAddedToDb = false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                    if (bRefresh)
                    {
                        // Clearing ItemsSource and setting it back makes the grid rebuild its rows
                        // with the new IsAddedToDb values, but it also drops the selection, which
                        // the code below restores.
                        DeviceListUI.ItemsSource = null;
                        DeviceListUI.ItemsSource = _listDeviceOnShow;
                        // Skipped when nothing was selected (index -1) or the index no longer fits
                        // the list.
                        if (nSelectedIndex >= 0 && nSelectedIndex <= _listDeviceOnShow.Count - 1)
                        {
                            // The selection moves one row down and wraps to the top. With 4 rows,
                            // index 3 becomes 0 and index 1 becomes 2.
                            if (nSelectedIndex == _listDeviceOnShow.Count - 1)
                            {
                                nSelectedIndex = 0;
                            }
                            else
                            {
                                nSelectedIndex = nSelectedIndex + 1;
                            }
                            DeviceListUI.SelectedIndex = nSelectedIndex;

                        }
                    }
                });
                LogHelper.WriteDebugLog(0, (CynoNia.Model.Log.LogWriteFilter)16032, ("Interval Check If Is Added end"));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Removes a device's row from the bound collection and its entry from the shown-key map on
        /// the UI thread. It returns true when either held it and false when neither did, in which
        /// case nothing is dispatched.
        /// </summary>
        bool DeleteOfflineOrNotEqualTypeDev(string sDevUniqueKey, DevBaseInfos objDevBaseInfo)
        {
            bool bFirstGetDev = false;
            try
            {
                if (_listDeviceOnShow == null || _dicOnShownDevUniqueKeyToUI == null) return bFirstGetDev;
                // Only when the row object and the key are both absent is there nothing to remove.
                if ((_listDeviceOnShow.Contains(objDevBaseInfo._objInfoInAddView) == false) && (_dicOnShownDevUniqueKeyToUI.ContainsKey(sDevUniqueKey) == false))
                {
                    return bFirstGetDev;
                }
                bFirstGetDev = true;
                UIForDispatchItem?.Dispatcher.Invoke(() =>
                {
                    if (_listDeviceOnShow.Contains(objDevBaseInfo._objInfoInAddView))
                    {
                        _listDeviceOnShow.Remove(objDevBaseInfo._objInfoInAddView);
                    }
                    if (_dicOnShownDevUniqueKeyToUI.ContainsKey(sDevUniqueKey))
                    {
                        _= _dicOnShownDevUniqueKeyToUI.TryRemove(sDevUniqueKey, out DataGridItemInfo? objItem);
                    }
                });


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bFirstGetDev;
        }
        /// <summary>
        /// Post-poll cleanup. listKeys is the snapshot of shown keys taken before the merge. Each
        /// key that is still shown and still known is removed once its not-in-search counter
        /// reaches 8. Type filtering follows, and the count display is refreshed last.
        /// </summary>
        void PutDevUIListInOrder(List<string> listKeys)
        {
            try
            {
                if (_dicOnShownDevUniqueKeyToUI == null || listKeys == null) return;
                LogHelper.WriteDebugLog(0, (CynoNia.Model.Log.LogWriteFilter)16032, ("PutDevUIListInOrder begin"));
                // The loop stops at the smaller of the shown-map count, re-read on each pass, and
                // the snapshot length.
                for (int index = 0; index < _dicOnShownDevUniqueKeyToUI.Count; index++)
                {
                    try
                    {
                        if (listKeys.Count <= index) break;
                        string sSearchKey = listKeys[index];
                        if (StringHelper.IsEmpty(ref sSearchKey) || !_dicOnShownDevUniqueKeyToUI.ContainsKey(listKeys[index]) || !_dicDeviceListTotal.ContainsKey(listKeys[index]))
                        {
                            continue;
                        }
                        // The counter is incremented once per poll in SearchDeviceWork. A row at 7
                        // is kept, and at 8 (compared as unsigned) it is removed.
                        if (_dicOnShownDevUniqueKeyToUI[listKeys[index]]._nNotInSearchListCount < 8u)
                        {
                            continue;
                        }
                        DeleteOfflineOrNotEqualTypeDev(listKeys[index], _dicDeviceListTotal[listKeys[index]]);

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
                // Type filtering runs after the counter-based removal, so a row can be removed by
                // either rule on the same poll.
                DeleteNotEqualTypeForShow();
                LogHelper.WriteDebugLog(0, (CynoNia.Model.Log.LogWriteFilter)16032, ("PutDevUIListInOrder end"));

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Placed in finally so the count text and empty-list notice update even if the
                    // cleanup above threw.
                    RefreshSearchResultUI();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

        }
        /// <summary>
        /// Shows the shown-map count in DevicesCountText, toggles the no-device notice for a count
        /// of zero, and, once after a user refresh, pops up a dialog with the count.
        /// </summary>
        void RefreshSearchResultUI()
        {
            try
            {
                if (_dicOnShownDevUniqueKeyToUI == null) return;
                UIForDispatchItem?.Dispatcher.Invoke(() =>
                {
                    int iResultCount = _dicOnShownDevUniqueKeyToUI.Count;
                    DevicesCountText.Text = iResultCount.ToString();
                    if (iResultCount <= 0)
                    {
                        DialogHelper.RefreshUIVisibility(NoDeviceNotice, true);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(NoDeviceNotice, false);
                    }
                    if (_bNeedShowUserSearchResult)
                    {
                        _bNeedShowUserSearchResult = false;
                        // The tip is result text 1, two spaces, the count just written, a space,
                        // then result text 2.
                        string sTip = LanguageDefines._objDevSearchResult1.ToString() + "  " + DevicesCountText.Text + " " + LanguageDefines._objDevSearchResult2.ToString();
                        _= DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.DevSearchTask, sTip, "");
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Removes rows whose device type does not match _nSearchUIDevType, judged by comparing
        /// DevTypeName from _dicDeviceListTotal with the localized IPC or NVR name. With ALL no
        /// case matches and nothing is removed.
        /// </summary>
        void DeleteNotEqualTypeForShow()
        {
            try
            {
                if (_dicDeviceListTotal == null || _dicDeviceListTotal.Count <= 0) return;
                // Walking from the last index down means a removal never shifts a row that has not
                // been visited yet.
                for (int index = DeviceListUI.Items.Count - 1; index >= 0; index--)
                {
                    try
                    {
                        // Re-checks the bound because the list can shrink while the loop runs.
                        if (index > DeviceListUI.Items.Count - 1) continue;
                        DevInfoInAddView item = (DevInfoInAddView)DeviceListUI.Items.GetItemAt(index);
                        if (!_dicDeviceListTotal.ContainsKey(item.DevMapUniqueKey)) continue;
                        DevBaseInfos baseInfos = _dicDeviceListTotal[item.DevMapUniqueKey];
                        if (baseInfos == null) continue;
                        bool bIsNotEqualType = false;
                        switch (_nSearchUIDevType)
                        {
                            case Defines.SearchUIDevType.IPC:
                                {
                                    {
                                        if (!baseInfos._objInfoInDb.DevTypeName.Equals(LanguageDefines._objIPCName.ToString()))
                                        {
                                            bIsNotEqualType = true;
                                        }
                                        break;
                                    }
                                }
                            case Defines.SearchUIDevType.NVR:
                                {
                                    {
                                        if (!baseInfos._objInfoInDb.DevTypeName.Equals(LanguageDefines._objNVRName.ToString()))
                                        {
                                            bIsNotEqualType = true;
                                        }
                                        break;
                                    }
                                }
                        }
                        if (bIsNotEqualType)
                        {
                            _ = DeleteOfflineOrNotEqualTypeDev(item.DevMapUniqueKey, baseInfos);
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Runs the exception parser in its result-producing mode on the UI thread and stores the
        /// sequence it returns; a value of Exception_Sequence_Final ends the search loop.
        /// </summary>
        void ParseExceptionToUI(Exception ex)
        {
            UIForDispatchItem?.Dispatcher.Invoke(() =>
            {
                try
                {
                    _nSearchDevException = ExceptionHelper.ExceptionParser(true, ref ex, false);
                }
                catch (Exception exInner)
                {
                    ExceptionHelper.ExceptionParser(false, ref exInner, true);
                }
            });
        }
        /// <summary>
        /// Worker body. It prepares the search process, then polls until cancellation, until the
        /// add module clears _InSearchWork, or until a search exception maps to the final sequence.
        /// Each pass fetches nodes, ages the shown rows, merges on the UI thread, prunes, re-checks
        /// added status and sleeps one second.
        /// </summary>
        void SearchDeviceWork(object? sender, DoWorkEventArgs e)
        {
            try
            {
                DeviceSearchModule.EnsureDeviceSearchProcess();
                CloudDataFixerBusiness.TriggerDataFixTask();
                // Resets the stop sequence and makes the first added-status check due at once.
                _nSearchDevException = ExceptionSequence.Exception_Sequence_ALL;
                _objNextTimeToCheckDevInUI = DateTime.Now;
                _szDevNodes = new ALVOVIA_DEV_NODE[128];
                LogHelper.WriteDebugLog(0, (CynoNia.Model.Log.LogWriteFilter)16032, ("SearchDeviceWork Begin"));
                while (_objSearchTaskWorker != null && _objSearchTaskWorker.CancellationPending == false && _nSearchDevException != ExceptionSequence.Exception_Sequence_Final)
                {
                    try
                    {
                        if (AddDeviceModuleSingleton.Instance != null)
                        {
                            // Ends the work when the add module reports that searching is no
                            // longer wanted; CancelAsync also flags the worker as cancelled.
                            if (AddDeviceModuleSingleton.Instance._objAddDeviceModule._InSearchWork == false)
                            {
                                _objSearchTaskWorker.CancelAsync();
                                return;
                            }
                        }
                        // A failure here is routed to ParseExceptionToUI, and the rest of the pass
                        // still runs with the previous nodes and count.
                        DeviceSearchModule.GetSearchedDevice(ref _szDevNodes, ref _nSearchCount);
                    }
                    catch (Exception ex)
                    {
                        ParseExceptionToUI(ex);
                    }
                    try
                    {
                        LogHelper.WriteDebugLog(0, (CynoNia.Model.Log.LogWriteFilter)16032, "SearchDeviceWork FindDev-Count", _nSearchCount);
                        // The key snapshot is taken before the merge, so PutDevUIListInOrder
                        // checks the rows that were on show when the poll began.
                        List<string> listKeys = new List<string>(_dicOnShownDevUniqueKeyToUI.Keys);
                        // Every shown row's not-in-search counter goes up by one here; rows still
                        // counting after eight polls are removed by PutDevUIListInOrder.
                        foreach (var item in _dicOnShownDevUniqueKeyToUI)
                        {
                            item.Value._nNotInSearchListCount += 1;
                        }
                        // The merge changes the bound collection and the shared maps, so it runs
                        // on the UI thread.
                        UIForDispatchItem?.Dispatcher.Invoke(() =>
                        {
                            DeviceSearchModule.GenSearchedDevToUIListUI(_nSearchUIDevType, _nSearchCount, in _objDevInfoFromSearch, ref _szDevNodes, ref listKeys, ref _dicSearchNodeKeyToUniqueKey, ref _dicOnShownDevUniqueKeyToUI, ref _dicDeviceListTotal, ref _listDeviceOnShow);
                        });
                        PutDevUIListInOrder(listKeys);
                        IntervalCheckIfDevInUIList();
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }

                }
                LogHelper.WriteDebugLog(0, (CynoNia.Model.Log.LogWriteFilter)16032, ("SearchDeviceWork End"));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region StaticFunction
        /// <summary>
        /// Marshals a task-type notification onto the UI thread, because callers such as
        /// CheckNAddDeviceSync run on the task thread.
        /// </summary>
        void TranslateMsgToNotify(VMSTaskType nMsgOperateType, string sOperateResult)
        {
            try
            {
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    NotificationViewModule.TranslateMsgToNotify(nMsgOperateType, sOperateResult);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Same as TranslateMsgToNotify, but hands an SDK result code to the notification module to
        /// translate.
        /// </summary>
        void TranslateSDKErrorToNotify(int nMsgOperateType, int nResult)
        {
            try
            {
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    NotificationViewModule.TranslateSDKErrorToNotify(nMsgOperateType, nResult);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// Undoes HandleAddDevice's dimming. It removes the wait mask, passing the success flag to
        /// it, and re-enables the add controls at full opacity.
        /// </summary>
        void ReleaseMask(bool bIsAddDeviceSuccess)
        {
            try
            {
                UIForDispatchItem?.Dispatcher.Invoke(() =>
                {
                    bool bIsAddDevSuccess = bIsAddDeviceSuccess;
                    _objOperateSyncMaskView?.RemoveWaitAWhileMask(bIsAddDevSuccess, 0);
                    AddDeviceRelatedGrid.Opacity = 1;
                    AddDeviceRelatedGrid.IsEnabled = true;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Shows ModifyAccountView for the device being added and blocks the task thread until it
        /// closes. On success it copies the new user and password into the fields and into the
        /// device info that the next login attempt uses; otherwise it reports false and changes
        /// nothing.
        /// </summary>
        void HandleModifyAccount(ref bool bIsModifySucceed)
        {
            bool bIsAccountModifySucceed = false;
            try
            {
                UIForDispatchItem?.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        ModifyAccountView wnd = new ModifyAccountView(_objDevInfoFromAddUI._objInfoInDb.DevMapUniqueKey, _objDevInfoFromAddUI, AccountModifyType.HandleDeviceCreateAccount);
                        _ = wnd.ShowDialog();
                        bIsAccountModifySucceed = wnd.GetIfCreateSuccess();
                        if (bIsAccountModifySucceed)
                        {
                            _sUserName = wnd._sDeviceUser;
                            _sPassword = wnd._sDevicePassword;
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }

                });
                // The out value is copied here, after Invoke has returned, so it reflects the
                // closed dialog.
                bIsModifySucceed = bIsAccountModifySucceed;
                if (bIsModifySucceed == false) return;
                _objDevInfoFromAddUI._objInfoInDb.User = _sUserName;
                _objDevInfoFromAddUI._objInfoInDb.Password = _sPassword;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }


        }
        /// <summary>
        /// Registers the logged-in device. If DeviceInfosModule already has an entry with this
        /// unique key, that entry's own infos and abilities are re-added; otherwise the UI info and
        /// the abilities gathered during login are used. A null result leaves the success flag
        /// false.
        /// </summary>
        void HandleGenDevToAddedList(ref DeviceAbilities? objDeviceAbilities, ref bool bIsAddDeviceSuccess)
        {
            try
            {
                bool bFlag = false;
                DeviceInfo? objDeviceInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(_objDevInfoFromAddUI._objInfoInDb.DevMapUniqueKey);
                if (objDeviceInfo != null)
                {
                    objDeviceInfo = CyvaRia.SDKHelper.DeviceInfosModule.AddOneDevice(true, _objDevInfoFromAddUI._objDevFlagsFromVMS._bCanUseAsLocalDevice, ref objDeviceInfo._objBaseInfos, ref objDeviceInfo._objAbilities, ref bFlag);
                }
                else
                {
                    objDeviceInfo = CyvaRia.SDKHelper.DeviceInfosModule.AddOneDevice(true, _objDevInfoFromAddUI._objDevFlagsFromVMS._bCanUseAsLocalDevice, ref _objDevInfoFromAddUI, ref objDeviceAbilities, ref bFlag);
                }
                if (objDeviceInfo == null)
                {
                    return;
                }
                // Runs only after a successful add: resets the adding state, clears the manual
                // fields and tells the expand bar about the new device.
                objDeviceInfo._objBaseInfos.ResetAtAdding();
                ResetManualAddInfos();
                VMSExpandBarView.GenerateNewAddedOneDevice(true);
                bIsAddDeviceSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Handles a failed login. The result is stored in the device's auto-add helper. Codes 3,
        /// 16 and 6 lead to another try with new credentials: either the default account silently,
        /// or whatever the user types. Any other code only shows the translated SDK error, with no
        /// retry.
        /// </summary>
        void AnalysisErrorLogin(bool bIsDevTypeNotConfirmTrue, bool bIsFirstLogin, int nResult, out bool bIsInputNewAccount)
        {
            bIsInputNewAccount = false;
            try
            {
                UpdateDeviceLoginResult(_objDevInfoFromAddUI._objInfoInDb.Uid, _objDevInfoFromAddUI._objInfoInDb.Mac, nResult);
                switch (nResult)
                {
                    case 3:
                    case 16:
                    case 6:
                        {
                            // Only on the LAN path, when the step was still
                            // InheritForDifferentDevice, are the carried-over credentials dropped
                            // for the default account without asking; the check also advances the
                            // step to UseDefaultAccount.
                            if (bIsDevTypeNotConfirmTrue == false)
                            {
                                CheckNUpdateAutoAddStep(_objDevInfoFromAddUI._objInfoInDb.Uid, _objDevInfoFromAddUI._objInfoInDb.Mac, out bool bIsInheritInputForDiffDev);
                                if (bIsInheritInputForDiffDev)
                                {
                                    _sUserName = _sDefaultAccount;
                                    _sPassword = "";
                                    bIsInputNewAccount = true;
                                    return;
                                }
                            }
                            // On the first attempt no error notice is shown before the prompt.
                            // Later attempts show the no-permission text for 16, or the SDK
                            // translation otherwise.
                            if (bIsFirstLogin == false)
                            {
                                if (nResult == 16)
                                {
                                    TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objLoginDevNoPermit.ToString());
                                }
                                else
                                {
                                    TranslateSDKErrorToNotify(0, nResult);
                                }
                            }
                            // A retry happens only if the user confirmed the dialog; cancelling
                            // ends the login loop.
                            PopupUserInputDevAccount(out bool bIsUserConfirm);
                            bIsInputNewAccount = bIsUserConfirm;
                            return;
                        }
                }
                TranslateSDKErrorToNotify(0, nResult);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Opens DeviceAccountWindow modally on the UI thread at ApplicationIdle priority, and
        /// waits for it. Only a confirmed dialog replaces _sUserName and _sPassword and reports
        /// true.
        /// </summary>
        void PopupUserInputDevAccount(out bool bIsUserConfirm)
        {
            bool bIsConfirm;
            bIsUserConfirm = false;
            try
            {
                bIsConfirm = false;
                UIForDispatchItem.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        DeviceAccountWindow wnd = new DeviceAccountWindow();
                        _ = wnd.ShowDialog();
                        if (wnd._bIsClickConfirm == false) return;
                        bIsConfirm = true;
                        _sUserName = wnd._sUserName;
                        _sPassword = wnd._sPassword;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }), DispatcherPriority.ApplicationIdle);
                bIsUserConfirm = bIsConfirm;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }


        }
        /// <summary>
        /// One round of login for the device being added. It tries TestLoginDevice and, when the
        /// result calls for a changed account, shows ModifyAccountView and tries again with the new
        /// credentials. Any other error is passed to AnalysisErrorLogin, which decides through
        /// bIsInputNewAccount whether the caller loops with new input.
        /// </summary>
        bool CheckLogin(bool bIsFirstLogin, bool bIsDevTypeNotConfirmTrue, ref DeviceAbilities? objDeviceAbilities, out bool bIsInputNewAccount)
        {
            bool bLoginOK = false;
            bool bDoAgain = false;
            bIsInputNewAccount = false;

            try
            {
                do
                {
                    bDoAgain = false;
                    bool bIsNeedCheckAgain = false;
                    int nResult = (int)ExceptionSequence.Exception_Sequence_ALL;
                    bool bCanAccessCloud = CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness, out AccountInfoInDb? objUseableAccount);
                    bool bAccountOk = false, bIsIncorrectDevType = false;
                    SDKDefinedDevType nRealDevType;

                    nResult = CyvaRia.SDKHelper.DeviceInfoManager.TestLoginDevice(bCanAccessCloud, false, bIsDevTypeNotConfirmTrue, _bIsChgedAccountInfos, ref _objDevInfoFromAddUI, ref objDeviceAbilities, out bAccountOk, out bIsIncorrectDevType, out nRealDevType);
                    // Result 267386886 is turned into 267386885, so both codes take the same path
                    // below.
                    if (nResult == 267386886)
                    {
                        nResult = 267386885;
                    }
                    // A login that succeeds with the default account and an empty password is not
                    // enough; the account must be changed first, as it must for result 15.
                    if (nResult == 0 && _objDevInfoFromAddUI._objInfoInDb.User.Equals(_sDefaultAccount) && _objDevInfoFromAddUI._objInfoInDb.Password.Equals(""))
                    {
                        bIsNeedCheckAgain = true;
                    }
                    else if (nResult == 15)
                    {
                        bIsNeedCheckAgain = true;
                    }
                    else if (nResult != 0)
                    {
                        // bLoginOK can only be true here after an earlier pass went through the
                        // account-change dialog; then the loop ends keeping that result.
                        if (bLoginOK) break;
                        AnalysisErrorLogin(bIsDevTypeNotConfirmTrue, bIsFirstLogin, nResult, out bIsInputNewAccount);
                        break;
                    }
                    if (bIsNeedCheckAgain)
                    {
                        bool bIsModifySucceed = false;
                        HandleModifyAccount(ref bIsModifySucceed);
                        // If the dialog is cancelled or fails, the loop ends with bLoginOK still
                        // false.
                        if (bIsModifySucceed == false) break;
                        bDoAgain = true;
                    }
                    bLoginOK = true;

                }
                while (bDoAgain);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
            return bLoginOK;
        }

        /// <summary>
        /// Brings the device info in line with the current credentials before a login try.
        /// Differing or null stored values are overwritten and flagged, though an empty user name
        /// keeps the stored one. A new cloud UID from CheckNewUID is stored and flagged. When the
        /// default account with an empty password remains, a password generated from the UID
        /// replaces the empty one.
        /// </summary>
        void CheckIfAccountBeModified()
        {
            try
            {
                // A null password is treated as empty, so the comparison below and the stored
                // value never see null.
                _sPassword ??= "";
                if (_objDevInfoFromAddUI._objInfoInDb.User == null || _objDevInfoFromAddUI._objInfoInDb.Password == null || _objDevInfoFromAddUI._objInfoInDb.User.Equals(_sUserName) == false || _objDevInfoFromAddUI._objInfoInDb.Password.Equals(_sPassword) == false)
                {
                    _bIsChgedAccountInfos = true;
                    if (_sUserName.Length > 0)
                    {
                        _objDevInfoFromAddUI._objInfoInDb.User = _sUserName;
                    }
                    _objDevInfoFromAddUI._objInfoInDb.Password = _sPassword;
                }
                string sBakUid = _objDevInfoFromAddUI._objInfoInDb.UidFromCloud;
                if (VMSSdkConverter.CheckNewUID(_objDevInfoFromAddUI._objInfoInDb.Uid, ref _objDevInfoFromAddUI, ref sBakUid))
                {
                    _objDevInfoFromAddUI._objInfoInDb.UidFromCloud = sBakUid;
                    _bIsChgedAccountInfos = true;
                }
                string sOut = "";
                if (_objDevInfoFromAddUI._objInfoInDb.User.Equals(_sDefaultAccount) && _objDevInfoFromAddUI._objInfoInDb.Password.Equals("") && DeviceHelper.GeneratePwdFromComputingUID(_objDevInfoFromAddUI._objInfoInDb.Uid, ref sOut))
                {
                    _objDevInfoFromAddUI._objInfoInDb.Password = sOut;
                    _bIsChgedAccountInfos = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Shows the not-supported dialog modally on the UI thread.
        /// </summary>
        void PopupNoSupportedByVMSNotice()
        {
            try
            {
                UIForDispatchItem.Dispatcher.Invoke((Action)(() =>
                {
                    DevNoSupportWnd wnd = new DevNoSupportWnd();
                    _ = wnd.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Outer login loop for the add task. Each pass syncs the credentials and runs CheckLogin,
        /// and another pass follows only when new credentials were supplied. bIsFirstLogin stays
        /// true while the device's step is UseDefaultAccount, so silent default-account retries
        /// show no error notices.
        /// </summary>
        void HandleCheckLoginDevice(ref bool bIsDevTypeNotConfirmTrue, out bool bLoginOK, out DeviceAbilities? objDeviceAbilities)
        {
            bLoginOK = false;
            objDeviceAbilities = null;
            try
            {
                bool bIsFirstLogin = true;
                bool bIsInputNewAccount = false;
                // The abilities object is created up front so each login pass can fill it by
                // reference.
                objDeviceAbilities = new DeviceAbilities();
                while (bLoginOK == false)
                {
                    CheckIfAccountBeModified();
                    bLoginOK = CheckLogin(bIsFirstLogin, bIsDevTypeNotConfirmTrue, ref objDeviceAbilities, out bIsInputNewAccount);
                    if (bIsInputNewAccount == false) break;
                    // Pauses half a second between login attempts.
                    System.Threading.Thread.Sleep(500);
                    AutoAddStep nAutoAddStep = GetAutoAddStep(_objDevInfoFromAddUI._objInfoInDb.Uid, _objDevInfoFromAddUI._objInfoInDb.Mac);
                    if (nAutoAddStep != AutoAddStep.UseDefaultAccount)
                    {
                        bIsFirstLogin = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Task-thread body of an add. The support and already-added checks run before login and
        /// again after it, because login updates the device info it is given by reference. Every
        /// early exit or exception releases the mask here. Once HandleGenDevToAddedList is reached,
        /// the mask is not released here and is left for SetLoginResult. The out flag is always
        /// false.
        /// </summary>
        void CheckNAddDeviceSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            bool bIsAddDeviceSuccess = false;
            bool bIsNormalReturn = false;
            try
            {
                bool bIsDevTypeNotConfirmTrue = _bIsManualAddDevMode;

                // Without a device or with null credentials there is nothing to try; the mask is
                // released in finally.
                if (_objDevInfoFromAddUI == null || _sUserName == null || _sPassword == null)
                {
                    return;
                }
                if (DeviceHelper.CheckIfDevIsNotSupportedByVMS(_objDevInfoFromAddUI._objInfoInDb.DevType, _objDevInfoFromAddUI._objInfoInDb.Uid))
                {
                    PopupNoSupportedByVMSNotice();
                    return;
                }
                if (VMSExpandBarView.CheckIfDevExists(_objDevInfoFromAddUI._objInfoInDb.Mac, _objDevInfoFromAddUI._objInfoInDb.Uid))
                {
                    TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objDeviceHasAdded.ToString());
                    return;
                }
                HandleCheckLoginDevice(ref bIsDevTypeNotConfirmTrue, out bool bLoginOK, out DeviceAbilities? objDeviceAbilities);
                if (bLoginOK == false)
                {
                    return;
                }
                if (DeviceHelper.CheckIfDevIsNotSupportedByVMS(_objDevInfoFromAddUI._objInfoInDb.DevType, _objDevInfoFromAddUI._objInfoInDb.Uid))
                {
                    PopupNoSupportedByVMSNotice();
                    return;
                }
                if (VMSExpandBarView.CheckIfDevExists(_objDevInfoFromAddUI._objInfoInDb.Mac, _objDevInfoFromAddUI._objInfoInDb.Uid))
                {
                    TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objDeviceHasAdded.ToString());
                    return;
                }
                // From here on the mask is not released by this method, even if adding fails.
                bIsNormalReturn = true;
                HandleGenDevToAddedList(ref objDeviceAbilities, ref bIsAddDeviceSuccess);


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
            finally
            {
                try
                {
                    if (bIsNormalReturn == false)
                    {
                        ReleaseMask(bIsAddDeviceSuccess);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);

                }
            }

        }
        /// <summary>
        /// Static entry point for code that has no reference to the view; it releases the mask of
        /// the last constructed instance, and does nothing if none exists.
        /// </summary>
        public static void SetLoginResult(bool bIsAddDeviceSuccess)
        {
            try
            {
                _objAddDevContentView?.SetLoginResultUI(bIsAddDeviceSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        void SetLoginResultUI(bool bIsAddDeviceSuccess)
        {
            try
            {
                ReleaseMask(bIsAddDeviceSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Clears the manual UID, IP and DDNS text boxes after a successful add, but only while the
        /// manual panel is enabled; the port boxes are left as they are.
        /// </summary>
        void ResetManualAddInfos()
        {
            try
            {
                if (!DialogHelper.IsUIElementEnable(ManualAddDevice)) return;
                UIForDispatchItem?.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        ManuUIDText.Text = "";
                        ManuIPText.Text = "";
                        ManuDDNSText.Text = "";
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Copies the manual form into the fresh _objDevInfoFromAddUI and validates it. The type
        /// comes from the checked radio button; if none is checked, the default of a new
        /// DevBaseInfos stays. Any invalid field returns false, as does a device already listed and
        /// added.
        /// </summary>
        bool HandlePrecheckManualLoginDeviceInfos()
        {
            bool bRet = false;
            try
            {
                if (ManualSelectIPC.IsChecked.GetValueOrDefault())
                {
                    _objDevInfoFromAddUI._objInfoInDb.DevType = (uint)SDKDefinedDevType.ALVOVIA_DEV_IPC;
                }
                else if (ManualSelectNVR.IsChecked.GetValueOrDefault())
                {
                    _objDevInfoFromAddUI._objInfoInDb.DevType = (uint)SDKDefinedDevType.ALVOVIA_DEV_NVR;
                }
                else if (ManualSelectIVYNVR.IsChecked.GetValueOrDefault())
                {
                    _objDevInfoFromAddUI._objInfoInDb.DevType = (uint)SDKDefinedDevType.IVY;
                }
                bool bUsingUID = false;
                if (ManualUIDBtn.IsChecked.GetValueOrDefault())
                {
                    // The UID mode clears bit 2 of DevOtherAbility, while the IP and DDNS modes
                    // set bits 2 and 3, through NumberHelper.SetBitValue.
                    _objDevInfoFromAddUI._objInfoInDb.DevOtherAbility = (uint)CynoNia.Model.WinApi.NumberHelper.SetBitValue((int)_objDevInfoFromAddUI._objInfoInDb.DevOtherAbility, 2, false);
                    bUsingUID = true;
                    // The UID must pass the 20–24 character pattern check; otherwise the method
                    // fails before anything else changes.
                    if (TextCommonValidationRule.CheckUIDRegex(ManuUIDText.Text, 20, 24))
                    {
                        _objDevInfoFromAddUI.SetDeviceUid(ManuUIDText.Text);
                    }
                    else
                    {
                        return bRet;
                    }
                }
                else if (ManualIPBtn.IsChecked.GetValueOrDefault())
                {
                    _objDevInfoFromAddUI._objInfoInDb.DevOtherAbility = (uint)CynoNia.Model.WinApi.NumberHelper.SetBitValue((int)_objDevInfoFromAddUI._objInfoInDb.DevOtherAbility, 2, true);
                    _objDevInfoFromAddUI._objInfoInDb.DevOtherAbility = (uint)CynoNia.Model.WinApi.NumberHelper.SetBitValue((int)_objDevInfoFromAddUI._objInfoInDb.DevOtherAbility, 3, true);
                    // bUsingUID is also set for IP mode, so IP entries go through the same UID
                    // correction and local-match check; DDNS entries do not.
                    bUsingUID = true;
                    if (NetworkSetValidationRule.CheckIPAddressRegex(ManuIPText.Text, LanguageDefines._objIP.ToString(), true))
                    {
                        _objDevInfoFromAddUI._objInfoInDb.DdnsIP = CynoNia.Model.WinApi.StringHelper.CutNetUrlHttpHead(ManuIPText.Text);
                    }
                    else
                    {
                        return bRet;
                    }
                    if (CynoNia.Model.Others.NumberValidationRule.CheckNetPortRegex(ManuIPPortText.Text, LanguageDefines._objPort.ToString(), true))
                    {
                        // Converted only after the port check has accepted the text.
                        _objDevInfoFromAddUI._objInfoInDb.DdnsPort = Convert.ToInt32(ManuIPPortText.Text);
                    }
                    else
                    {
                        return bRet;
                    }
                }
                else if (ManualDDNSBtn.IsChecked.GetValueOrDefault())
                {
                    _objDevInfoFromAddUI._objInfoInDb.DevOtherAbility = (uint)CynoNia.Model.WinApi.NumberHelper.SetBitValue((int)_objDevInfoFromAddUI._objInfoInDb.DevOtherAbility, 2, true);
                    _objDevInfoFromAddUI._objInfoInDb.DevOtherAbility = (uint)CynoNia.Model.WinApi.NumberHelper.SetBitValue((int)_objDevInfoFromAddUI._objInfoInDb.DevOtherAbility, 3, true);
                    string sDDNS = ManuDDNSText.Text;
                    if (NetworkSetValidationRule.CheckNetURLRegex(sDDNS, LanguageDefines._objDDNS.ToString(), true))
                    {
                        _objDevInfoFromAddUI._objInfoInDb.DdnsIP = CynoNia.Model.WinApi.StringHelper.CutNetUrlHttpHead(sDDNS);
                    }
                    else
                    {
                        return bRet;
                    }
                    string sDDNSPort = ManuDDNSPortText.Text;
                    if (CynoNia.Model.Others.NumberValidationRule.CheckNetPortRegex(sDDNSPort, LanguageDefines._objPort.ToString(), true))
                    {
                        _objDevInfoFromAddUI._objInfoInDb.DdnsPort = Convert.ToInt32(sDDNSPort);
                    }
                    else
                    {
                        return bRet;
                    }
                }
                // The name is cleared so the add does not keep a value from an earlier entry.
                _objDevInfoFromAddUI._objInfoInDb.Name = "";
                if (bUsingUID)
                {
                    //check uid
                    _=CyvaRia.SDKHelper.DeviceInfoManager.JudgeNUseCorrectUid(false, ref _objDevInfoFromAddUI._objInfoInDb, out bool bPassTUID, out string? sTUID);
                    // The UID correction and the related UID list feed FindLocalDevice, which
                    // fills in missing data from a searched device and reports whether it is
                    // already added.
                    CyvaRia.SDKHelper.DeviceInfoManager.GetTUIDList(_objDevInfoFromAddUI._objInfoInDb.Uid, out bool bHasDetectedUidRepeated, out List<string>? listLoginUID);
                    FindLocalDevice(bHasDetectedUidRepeated, ref listLoginUID!, out bool bKnown);
                    if (bKnown)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objDeviceHasAdded.ToString());
                        return bRet;
                    }
                }
                else
                {
                    // Without the UID path, the device type is refreshed from the info as it was
                    // filled in.
                    _objDevInfoFromAddUI.RefreshDeviceType();

                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
            return bRet;
        }
        /// <summary>
        /// Looks for the manually entered device among the searched devices. The first entry that
        /// matches by IP (if one was given), else by UID, else by the related UID list, is copied
        /// in: its UID, IP, port, MAC and type, plus the local-device flag. bHasAdded is then true
        /// when a shown row with that UID is already marked added.
        /// </summary>
        void FindLocalDevice(bool bHasDetectedUidRepeated, ref List<string> listLoginUid, out bool bHasAdded)
        {
            bHasAdded = false;
            try
            {
                bool bFlag = false;
                foreach (var item in _dicDeviceListTotal)
                {
                    try
                    {
                        if (_objDevInfoFromAddUI._objInfoInDb.IP.Length > 0 && item.Value._objInfoInDb.IP.Equals(_objDevInfoFromAddUI._objInfoInDb.IP))
                        {
                            bFlag = true;
                        }
                        else if (_objDevInfoFromAddUI._objInfoInDb.Uid.Length > 0 && item.Value._objInfoInDb.Uid.Equals(_objDevInfoFromAddUI._objInfoInDb.Uid))
                        {
                            bFlag = true;
                        }
                        else
                        {
                            // The list is searched only if repeats were detected or the list has
                            // entries.
                            if (bHasDetectedUidRepeated || (listLoginUid != null && listLoginUid.Count > 0))
                            {
                                foreach (var itemUid in listLoginUid)
                                {
                                    try
                                    {
                                        // Only a non-empty entry that differs from this device's
                                        // UID is skipped; any other entry ends the scan as a
                                        // match.
                                        if (itemUid != null && itemUid.Length > 0 && !item.Value._objInfoInDb.Uid.Equals(itemUid))
                                        {
                                            continue;
                                        }
                                        bFlag = true;
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                                    }

                                }
                            }
                        }
                        if (!bFlag)
                        {
                            continue;
                        }
                        _objDevInfoFromAddUI._objInfoInDb.Uid = item.Value._objInfoInDb.Uid;
                        _objDevInfoFromAddUI._objInfoInDb.IP = item.Value._objInfoInDb.IP;
                        _objDevInfoFromAddUI._objInfoInDb.Port = item.Value._objInfoInDb.Port;
                        _objDevInfoFromAddUI._objInfoInDb.Mac = item.Value._objInfoInDb.Mac;
                        _objDevInfoFromAddUI.RefreshDeviceType(item.Value._objInfoInDb.DevType);
                        _objDevInfoFromAddUI._objDevFlagsFromVMS._bCanUseAsLocalDevice = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
                if (!bFlag)
                {
                    return;
                }
                // Runs only after a match, and compares rows by the UID just copied from the
                // matched device.
                foreach (var item in _listDeviceOnShow)
                {
                    string sUid = item.Uid;
                    if (StringHelper.IsEmptyOrSpace(ref sUid) == false)
                    {
                        if ((item.Uid == _objDevInfoFromAddUI._objInfoInDb.Uid) && (item.IsAddedToDb == true))
                        {
                            bHasAdded = true;
                            break;
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Add path for the manual panel. It fills and checks the form, seeds the default
        /// credentials, shows the mask, switches to manual mode and queues CheckNAddDeviceSync. The
        /// return value is the task start result, or false when any check fails before that.
        /// </summary>
        bool HandleManualAddDevice()
        {
            bool bRet = false;
            try
            {
                _objDevInfoFromAddUI = new DevBaseInfos();
                if (_objDevInfoFromAddUI == null)
                {
                    return bRet;
                }
                if (!HandlePrecheckManualLoginDeviceInfos())
                {
                    return bRet;
                }
                // With bIsAutoAdd false this always sets the default account with an empty
                // password and returns true.
                if (!CheckInitDevAccount(_objDevInfoFromAddUI._objInfoInDb.Uid, _objDevInfoFromAddUI._objInfoInDb.Mac, false))
                {
                    return bRet;
                }
                SetWaitAWhileMask();
                _objDevInfoFromAddUI.GenKeyForSearchDevFunOnly();
                _bIsManualAddDevMode = true;
                return ThreadQueueCommonLazyInstance.StartTask((ushort)VMSTaskType.LoginTask, CheckNAddDeviceSync, ref _objDevAddTask, ThreadCallBackType.CallBackFun1, null, false) | bRet;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Shows the wait mask on the UI thread; HandleAddDevice has already dimmed the controls
        /// beneath it.
        /// </summary>
        void SetWaitAWhileMask()
        {
            try
            {
                if (_objOperateSyncMaskView == null) return;
                UIForDispatchItem?.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _objOperateSyncMaskView.SetWaitAWhileMask(0);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Key for _dicAutoAddDevStep: the UID when it is non-empty, otherwise the MAC. With UID ""
        /// and MAC "m" the key is "m"; when both are empty the key is empty and every caller skips
        /// the device.
        /// </summary>
        string GetAutoAddDevAutoAddKey(string sDevUid, string sDevMac)
        {
            string sKey = string.Empty;
            try
            {
                if (sDevUid != null && sDevUid.Length > 0)
                {
                    sKey = sDevUid;
                }
                else
                {
                    sKey = sDevMac;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sKey;
        }
        /// <summary>
        /// Stores the last login result for a device that already has an auto-add entry; unknown
        /// keys are ignored.
        /// </summary>
        void UpdateDeviceLoginResult(string sDevUid, string sDevMac, int nResult)
        {
            try
            {
                string sKey = GetAutoAddDevAutoAddKey(sDevUid, sDevMac);
                if (StringHelper.IsEmpty(ref sKey))
                {
                    return;
                }
                if (!_dicAutoAddDevStep.ContainsKey(sKey))
                {
                    return;
                }
                _dicAutoAddDevStep[sKey]._nLoginResult = nResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Creates or advances a device's auto-add state. A new key starts at nStep. An existing
        /// InheritForDifferentDevice becomes UseDefaultAccount, and UseInputAccount stays as it is.
        /// UseDefaultAccount becomes UseInputAccount, except after a last result of 2: that bumps
        /// the retry counter and keeps the step until the counter reaches 5.
        /// </summary>
        void InitOrUpdateDevAutoAddStep(bool bIsInit, string sDevUid, string sDevMac, AutoAddStep nStep = AutoAddStep.InheritForDifferentDevice)
        {
            try
            {
                var sKey = GetAutoAddDevAutoAddKey(sDevUid, sDevMac);
                if (StringHelper.IsEmpty(ref sKey))
                {
                    return;
                }
                if (!_dicAutoAddDevStep.ContainsKey(sKey))
                {
                    _ = _dicAutoAddDevStep.TryAdd(sKey, new AutoAddHelper() { _nAutoAddStep = nStep, _nLoginResult = 0, _nDefaultAccountRetryCounter = 0 });
                }
                else
                {
                    // For an existing key nStep is not used; only the current state decides the
                    // next one.
                    switch (_dicAutoAddDevStep[sKey]._nAutoAddStep)
                    {
                        case AutoAddStep.UseInputAccount:
                            {
                            }
                            break;
                        case AutoAddStep.InheritForDifferentDevice:
                            {
                                _dicAutoAddDevStep[sKey]._nAutoAddStep = AutoAddStep.UseDefaultAccount;
                            }
                            break;
                        case AutoAddStep.UseDefaultAccount:
                            {
                                // Trace: with the counter at 0 and result 2 each time, calls one
                                // to four leave the step at UseDefaultAccount, and the fifth sets
                                // the counter to 5 and moves it to UseInputAccount.
                                if (_dicAutoAddDevStep[sKey]._nLoginResult == 2)
                                {
                                    _dicAutoAddDevStep[sKey]._nDefaultAccountRetryCounter++;
                                    if (_dicAutoAddDevStep[sKey]._nDefaultAccountRetryCounter < 5)
                                    {
                                        break;
                                    }
                                }
                                _dicAutoAddDevStep[sKey]._nAutoAddStep = AutoAddStep.UseInputAccount;
                            }
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns the device's current step, or UseInputAccount when the key is empty or unknown.
        /// </summary>
        AutoAddStep GetAutoAddStep(string sDevUid, string sDevMac)
        {
            AutoAddStep nStep = AutoAddStep.UseInputAccount;
            try
            {
                var sKey = GetAutoAddDevAutoAddKey(sDevUid, sDevMac);
                if (StringHelper.IsEmpty(ref sKey))
                {
                    return nStep;
                }
                if (!_dicAutoAddDevStep.ContainsKey(sKey))
                {
                    return nStep;
                }
                nStep = _dicAutoAddDevStep[sKey]._nAutoAddStep;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nStep;
        }

        /// <summary>
        /// Reports whether the device was still at InheritForDifferentDevice, then advances its
        /// state one step; unknown or empty keys report false and change nothing.
        /// </summary>
        void CheckNUpdateAutoAddStep(string sDevUid, string sDevMac, out bool bIsInheritInputForDiffDev)
        {
            bIsInheritInputForDiffDev = false;
            try
            {
                var sKey = GetAutoAddDevAutoAddKey(sDevUid, sDevMac);
                if (StringHelper.IsEmpty(ref sKey))
                {
                    return;
                }
                if (!_dicAutoAddDevStep.ContainsKey(sKey))
                {
                    return;
                }
                if (_dicAutoAddDevStep[sKey]._nAutoAddStep == AutoAddStep.InheritForDifferentDevice)
                {
                    bIsInheritInputForDiffDev = true;
                }
                InitOrUpdateDevAutoAddStep(false, sDevUid, sDevMac, AutoAddStep.InheritForDifferentDevice);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// Seeds credentials and the auto-add step before an add. Manual adds, and auto adds with
        /// neither UID nor MAC, get the default account and succeed. Other auto adds fail for
        /// unsupported or low-power devices. Otherwise the carried-over credentials choose the
        /// first step, and a device already at UseInputAccount gets the credential prompt, whose
        /// confirmation becomes the result.
        /// </summary>
        bool CheckInitDevAccount(string sDevUid, string sDevMac, bool bIsAutoAdd)
        {
            bool bRet = true;
            try
            {
                if ((bIsAutoAdd == false) || (bIsAutoAdd && StringHelper.IsEmpty(ref sDevUid) && StringHelper.IsEmpty(ref sDevMac)))
                {
                    _sUserName = _sDefaultAccount;
                    _sPassword = "";
                    return bRet;
                }
                if ((_objDevInfoFromAddUI != null) && (_objDevInfoFromAddUI._objInfoInDb != null) && DeviceHelper.CheckIfDevIsNotSupportedByVMS(_objDevInfoFromAddUI._objInfoInDb.DevType, _objDevInfoFromAddUI._objInfoInDb.Uid))
                {
                    PopupNoSupportedByVMSNotice();
                    bRet = false;
                    return bRet;
                }
                CloudDevBusiness.WakeupLowPowerDeviceBusiness(false, ref _objDevInfoFromAddUI!, out bool bIsLowPowerDevice);
                if (bIsLowPowerDevice)
                {

                    // The low-power notice is queued at background priority without waiting, and
                    // the add is refused.
                    this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objAddLowPowerDeviceNotice.ToString());
                    }), DispatcherPriority.Background);
                    bRet = false;
                    return bRet;
                }
                // Credentials left from an earlier add start as InheritForDifferentDevice; the
                // default account with an empty password starts as UseDefaultAccount.
                AutoAddStep nAutoAddStep = AutoAddStep.InheritForDifferentDevice;
                
                if (StringHelper.IsEmpty(ref _sUserName))
                {
                    _sUserName = _sDefaultAccount;
                    _sPassword = "";
                }
                if (StringHelper.IsEmpty(ref _sPassword))
                {
                    _sPassword = "";
                }
                
                if (_sUserName.Equals(_sDefaultAccount) && _sPassword.Equals(""))
                {
                    nAutoAddStep = AutoAddStep.UseDefaultAccount;
                } 
                // Each add attempt also advances an existing entry. Trace: a first click with
                // default credentials creates UseDefaultAccount; a second click on the same device
                // moves it to UseInputAccount (unless the last result was 2), and the prompt below
                // appears.
                InitOrUpdateDevAutoAddStep(true, sDevUid, sDevMac, nAutoAddStep);
                if (GetAutoAddStep(sDevUid, sDevMac) == AutoAddStep.UseInputAccount)
                {
                    PopupUserInputDevAccount(out bRet);
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Add path for the LAN list. It needs a selected row that maps to a known device not yet
        /// added, seeds the account, shows the mask, switches to LAN mode and queues
        /// CheckNAddDeviceSync. The return value is the task start result, or false on any failed
        /// check.
        /// </summary>
        bool HandleAutoLanAddDevice()
        {
            bool bRet = false;
            try
            {
                if (_dicDeviceListTotal == null || _dicDeviceListTotal.Count <= 0)
                {
                    return bRet;
                }
                if (DeviceListUI.SelectedItem == null || DeviceListUI.SelectedIndex < 0)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objDeviceSelect.ToString());
                    return bRet;
                }
                var listViewItem = (DevInfoInAddView)DeviceListUI.SelectedItem;
                if (!_dicDeviceListTotal.ContainsKey(listViewItem.DevMapUniqueKey))
                {
                    return bRet;
                }
                // This is the shared object from _dicDeviceListTotal, not a copy, so the login
                // flow edits that entry.
                _objDevInfoFromAddUI = _dicDeviceListTotal[listViewItem.DevMapUniqueKey];
                if (_objDevInfoFromAddUI == null)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objDeviceSelect.ToString());
                    return bRet;
                }
                if (listViewItem.IsAddedToDb)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, LanguageDefines._objDeviceHasAdded.ToString());
                    return bRet;
                }
                if (!CheckInitDevAccount(_objDevInfoFromAddUI._objInfoInDb.Uid, _objDevInfoFromAddUI._objInfoInDb.Mac, true))
                {
                    return bRet;
                }
                SetWaitAWhileMask();
                _bIsManualAddDevMode = false;
                return ThreadQueueCommonLazyInstance.StartTask((ushort)VMSTaskType.LoginTask, CheckNAddDeviceSync, ref _objDevAddTask, ThreadCallBackType.CallBackFun1, null, false) | bRet;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Dims and disables the add controls first so a second click cannot start another add. The
        /// add path is chosen by which panel is visible. If setup fails before a task is queued,
        /// the controls are restored at once; otherwise ReleaseMask restores them when the task
        /// finishes.
        /// </summary>
        void HandleAddDevice(object? sender, RoutedEventArgs e)
        {
            try
            {
                bool bRet = false;
                AddDeviceRelatedGrid.Opacity = 0.5;
                AddDeviceRelatedGrid.IsEnabled = false;
                if (AutoAddDevice.Visibility == Visibility.Visible)
                {
                    bRet = HandleAutoLanAddDevice();
                }
                else if (ManualAddDevice.Visibility == Visibility.Visible)
                {
                    bRet = HandleManualAddDevice();
                }
                if (!bRet)
                {
                    AddDeviceRelatedGrid.Opacity = 1;
                    AddDeviceRelatedGrid.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the type filter; it takes effect on the next search poll through the merge and
        /// DeleteNotEqualTypeForShow.
        /// </summary>
        void HandleSelectIPCType(object? sender, RoutedEventArgs e)
        {
            try
            {
                _nSearchUIDevType = Defines.SearchUIDevType.IPC;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        void HandleSelectNVRType(object? sender, RoutedEventArgs e)
        {
            try
            {
                _nSearchUIDevType = Defines.SearchUIDevType.NVR;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        void HandleSelectALLType(object? sender, RoutedEventArgs e)
        {
            try
            {
                _nSearchUIDevType = Defines.SearchUIDevType.ALL;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        void HandleCancelBtn(object? sender, RoutedEventArgs e)
        {
            try
            {
                AddDeviceWindow.HandleCloseWindow();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Only shows or hides ManuAddBtn: true shows it in LAN mode and false hides it in manual
        /// mode.
        /// </summary>
        void SwitchToLanOrManualMode(bool bIsLanAdd)
        {
            try
            {
                DialogHelper.RefreshUIVisibility(ManuAddBtn, bIsLanAdd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        void HandleSwitchToManuMode(object sender, RoutedEventArgs e)
        {
            try
            {
                SwitchToLanOrManualMode(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        void HandleSwitchToLanMode(object sender, RoutedEventArgs e)
        {
            try
            {
                SwitchToLanOrManualMode(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        void HandleConnectDevToWiFi(object sender, RoutedEventArgs e)
        {
            try
            {
                AddToWiFiWindow wnd = new AddToWiFiWindow();
                _ = wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// Only sets the flag; the running search loop shows the count popup after its next poll,
        /// about a second later.
        /// </summary>
        void HandleManualGetDevList(object sender, RoutedEventArgs e)
        {
            try
            {
                _bNeedShowUserSearchResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        void HandleInputNumber(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                DialogHelper.HandleInputNumber(ref sender, ref e, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// The order matters: InitView binds the list before InitBackgroundWorker starts the
        /// polling that fills it. DataContext is set only when the add-device module singleton
        /// exists.
        /// </summary>
        void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitView();
                InitBackgroundWorker();
                if (AddDeviceModuleSingleton.Instance != null)
                {
                    DataContext = AddDeviceModuleSingleton.Instance._objAddDeviceModule;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Selecting UID mode shows the type chooser only when the current UID text has exactly 20
        /// characters.
        /// </summary>
        void HandleClickUID(object sender, RoutedEventArgs e)
        {
            try
            {
                ManualUIDBtn.IsChecked = true;
                SwitchShowDevtypeByUID();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// DDNS and IP modes always show the device-type chooser, since the type cannot come from a
        /// UID.
        /// </summary>
        void HandleClickDDNS(object sender, RoutedEventArgs e)
        {
            try
            {
                ManualDDNSBtn.IsChecked = true;
                DialogHelper.RefreshUIVisibility(SelectDevTypeGrid, true);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        void HandleClickIP(object sender, RoutedEventArgs e)
        {
            try
            {
                ManualIPBtn.IsChecked = true;
                DialogHelper.RefreshUIVisibility(SelectDevTypeGrid, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// The type chooser shows only at exactly 20 characters; for example, 20 characters shows
        /// it and 21 hides it. HandleInputUID re-runs this on every edit.
        /// </summary>
        void SwitchShowDevtypeByUID()
        {
            try
            {
                if (ManuUIDText.Text.Length == 20)
                {
                    DialogHelper.RefreshUIVisibility(SelectDevTypeGrid, true);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(SelectDevTypeGrid, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        void HandleInputUID(object sender, TextChangedEventArgs e)
        {
            try
            {
                SwitchShowDevtypeByUID();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        void HandlePopupAddDevNotice(object sender, RoutedEventArgs e)
        {
            try
            {
                _ = DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.DevAddNoticeTask, (LanguageDefines._objAddDevNotice.ToString()), "");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        void HandleInputIPAddress(object sender, KeyEventArgs e)
        {
            try
            {
                DialogHelper.HandleInputIPAdress(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        void HandleSwitchDataGridToAddBtn(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Tab jumps from the grid straight to the add button and is marked handled, so
                // normal tab navigation does not move focus again; Enter starts an add as if the
                // button were clicked.
                if (e.Key == Key.Tab)
                {
                    FinalAddLogicBtn.Focus();
                    e.Handled = true;
                }
                else if (e.Key == Key.Enter)
                {//enter
                    RoutedEventArgs ee = new RoutedEventArgs();
                    HandleAddDevice(sender, ee);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        void HandleSwitchToQHDNVR(object sender, RoutedEventArgs e)
        {
            try
            {
                // Prefills the IP port box with 8888 when this type is picked; the user can still
                // edit it before the port check.
                ManuIPPortText.Text = "8888";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        void HandleSwitchToIPCOrNVR(object sender, RoutedEventArgs e)
        {
            try
            {
                // Prefills the IP port box with 88 for the IPC or NVR choice.
                ManuIPPortText.Text = "88";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion


    }
}

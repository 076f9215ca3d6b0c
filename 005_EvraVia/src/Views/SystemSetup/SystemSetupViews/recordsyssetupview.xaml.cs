/*
 * Runs a WPF panel for local recording settings, with two modes. In unified mode it loads the
 * global switches and one weekly schedule from LocalConfigHelper into paired radio buttons and a
 * WeekDateSelect grid, then writes them back on save. In independent mode it lists database
 * devices as DeviceRecordStatus rows and reuses the same grid for each device in turn. A
 * remembered device key makes each selection change write the grid and row flags back into the
 * shared in-memory _listDBDevices before the next device's schedule is drawn.
 * HandleGetRecordSchedules loads everything and SaveRecordSchedules validates and persists;
 * independent mode writes the whole device list to the database.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Database;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using CynoNia.Model.WinApi;
using EvraVia.Views.DIYViews.SetupRelated;
using CyvaRia.SDKHelper;
using EvraVia.Views.MainWindowSplitDesign;
using System.Collections.Concurrent;

namespace EvraVia.Views.SystemSetup.SystemSetupViews
{
    /// <summary>
    /// RecordSysSetupView.xaml 的交互逻辑
    /// </summary>
    public partial class RecordSysSetupView : UserControl
    {
        /// <summary>
        /// Set by the Loaded handler. Until then selection changes are ignored, including the one
        /// raised when GenerateDeviceRecordList sets SelectedIndex to 0 during an early load.
        /// </summary>
        private bool _bIsLoaded = false;
        /// <summary>
        /// Key of the device whose schedule the grid holds in independent mode; null or empty means
        /// no device's grid edits are waiting to be saved.
        /// </summary>
        private string _sIndependentRecLastModifiedDevKey = null;
        /// <summary>
        /// Only handed by ref to DialogHelperEx when the grid is enlarged; this class never reads
        /// it otherwise.
        /// </summary>
        private UriView _UriView = null;
        /// <summary>
        /// Device records from the database, filtered to the current account; every per-device
        /// edit, copy and save in this class works on these objects.
        /// </summary>
        private List<DevInfoInDb> _listDBDevices = null;
        /// <summary>
        /// Week schedule grid shown in WeekSelectGrid.
        /// </summary>
        private WeekDateSelect _objWeekDateSelect = null;
        /// <summary>
        /// Record status rows shown in ScheduleRecordList.
        /// </summary>
        private ObservableCollection<DeviceRecordStatus> _listDevRecordStatus = null;
        /// <summary>
        /// The grid and row collection are created before InitializeComponent, so InitView can bind
        /// them. An exception is passed to ExceptionHelper and leaves the control partly built.
        /// </summary>
        public RecordSysSetupView()
        {
            _objWeekDateSelect = new WeekDateSelect(true, RowColumnBlockDataType.RedScheduleRecord);
            _listDevRecordStatus = new ObservableCollection<DeviceRecordStatus> { };

            try
            {
                InitializeComponent();
                InitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitView()
        {
            try
            {
                // Without a grid there is nothing to host, so the list is left unbound too.
                if (_objWeekDateSelect == null)
                    return;

                ScheduleRecordList.ItemsSource = _listDevRecordStatus;
                // Clearing first keeps the grid as the only child of WeekSelectGrid, even if this
                // runs again.
                WeekSelectGrid.Children.Clear();
                WeekSelectGrid.Children.Add(_objWeekDateSelect);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Both fields go by ref, so the helper can replace the view and the grid; the rest of the
        /// class always reaches the grid through _objWeekDateSelect and never keeps a copy.
        /// </summary>
        private void EnlargeWeekSelectView(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogHelperEx.HandleEnlargeWeekSelectView(WeekSelectGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Stores the grid's current schedule and a row's three check flags on the matching entry
        /// of _listDBDevices and passes them to DeviceInfosModule. A null objDeviceRecordStatus
        /// means the selected row is used. Passing a row lets GenerateIndependentRecordScheduleUI
        /// save the device shown before the selection moved, though a selection must still exist.
        /// On an early return nothing is stored and objDevInfoInDb stays as the caller passed it.
        /// </summary>
        private void SaveSelectedDevRecordInfos(ref DeviceRecordStatus objDeviceRecordStatus, ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                if (ScheduleRecordList.SelectedIndex < 0 || ScheduleRecordList.SelectedItem == null)
                    return;

                int iIndex = ScheduleRecordList.SelectedIndex;
                if (objDeviceRecordStatus == null)
                    objDeviceRecordStatus = ScheduleRecordList.SelectedItem as DeviceRecordStatus;
                if (objDeviceRecordStatus == null)
                    return;

                DbDevInfoShell objDbDevInfoShell = new DbDevInfoShell();
                // Matches DevMapUniqueKey to the row's UniqueKey; the first match wins.
                foreach (DevInfoInDb objDBDevInfo in _listDBDevices)
                {
                    if (objDBDevInfo.DevMapUniqueKey == objDeviceRecordStatus.UniqueKey)
                    {
                        objDbDevInfoShell.SetDevInfoInDb(objDBDevInfo);
                        break;
                    }
                }
                if (objDbDevInfoShell._objDevInfoInDb == null)
                    return;

                long[] arrWeekTimeUI = null;
                arrWeekTimeUI = _objWeekDateSelect.GetClickedArea();
                objDbDevInfoShell.SetLocalAbilities(LocalAbilityType.ScheduleRecordAbility, objDeviceRecordStatus.IsNeedRecord);
                objDbDevInfoShell.SetLocalAbilities(LocalAbilityType.AlarmRecordAbility, objDeviceRecordStatus.IsNeedAlarmRecord);
                objDbDevInfoShell.SetLocalAbilities(LocalAbilityType.AlarmSnapShotAbility, objDeviceRecordStatus.IsNeedAlarmSnapShot);
                // The grid array is kept as a string; SelectCurrentDeviceRecordItem turns
                // RecordSchedule back into an array with
                // IVYCommonFunction.TranslateRecordSchedulesToArray.
                objDbDevInfoShell._objDevInfoInDb.RecordSchedule = StringHelper.TranslateRecordSchedulesToStr(arrWeekTimeUI);;
                // The same abilities and schedule are also handed to DeviceInfosModule under the
                // device key.
                DeviceInfosModule.FindNSetDeviceLocalAbilities(objDbDevInfoShell._objDevInfoInDb.DevMapUniqueKey, objDbDevInfoShell._objDevInfoInDb.LocalAbilities, objDbDevInfoShell._objDevInfoInDb.RecordSchedule);

                objDevInfoInDb = objDbDevInfoShell._objDevInfoInDb;
                // The grid still shows this device after the edits are stored, so later edits in
                // the grid still belong to it.
                _sIndependentRecLastModifiedDevKey = objDeviceRecordStatus.UniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Saves the selected device from the grid first, so the copy uses what is on screen. It
        /// then assigns that device's LocalAbilities and RecordSchedule to every other device. The
        /// rows are rebuilt from memory, with no database read and no change of selection, so the
        /// check boxes show the copied flags. Nothing reaches the database until
        /// SaveRecordSchedules.
        /// </summary>
        private void HandleCopyToAllDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                DevInfoInDb objDevInfoInDb = new DevInfoInDb();
                DeviceRecordStatus objDeviceRecordStatus = null;
                SaveSelectedDevRecordInfos(ref objDeviceRecordStatus, ref objDevInfoInDb);
                // A null row means nothing was selected, so nothing is copied.
                if (objDeviceRecordStatus == null || objDevInfoInDb == null)
                    return;

                foreach (DevInfoInDb objDevInfo in _listDBDevices)
                {
                    if (objDevInfo.DevMapUniqueKey != objDeviceRecordStatus.UniqueKey)
                    {
                        objDevInfo.LocalAbilities = objDevInfoInDb.LocalAbilities;
                        objDevInfo.RecordSchedule = objDevInfoInDb.RecordSchedule;
                    }
                }

                _listDevRecordStatus?.Clear();
                GenerateDeviceRecordList(false, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// With bIsGetFromDataBase true, in-memory edits and the remembered device key are dropped
        /// and the list is read again. With false, the current list is reused unless it is null or
        /// empty. bIsShowFirstDevSchedule selects the first row afterwards.
        /// </summary>
        private void GenerateDeviceRecordList(bool bIsGetFromDataBase, bool bIsShowFirstDevSchedule)
        {
            try
            {
                if (bIsGetFromDataBase)
                    _sIndependentRecLastModifiedDevKey = null;
                if (bIsGetFromDataBase || _listDBDevices == null || _listDBDevices.Count <= 0)
                    _listDBDevices = DevDatabaseManager.GetDeviceRecords(false);
                if (_listDBDevices == null || _listDBDevices.Count <= 0)
                    return;
                //======= 為配合Account No Device Setup需求而修正 ======== 2020/06/06 START ======
                ConcurrentDictionary<string, string> concurrentDic = VMSExpandBarView.GetAccountRelatedUpperMacToDevName();
                // A null or empty dictionary skips the account filter and keeps every device.
                if (concurrentDic != null && concurrentDic.Count > 0)
                {
                    try
                    {
                        // Walking from the end means RemoveAt never shifts an index still to be
                        // visited; removing item 3 of 5 leaves items 0 to 2 in place.
                        for (int i = _listDBDevices.Count - 1; i >= 0; i--)
                        {
                            // The device MAC is upper-cased before lookup, so dictionary keys
                            // match only if stored in upper case.
                            if (!concurrentDic.ContainsKey(_listDBDevices[i].Mac.ToUpper()))
                            {
                                _listDBDevices.RemoveAt(i);
                            }
                        }
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
                //======= 為配合Account No Device Setup需求而修正 ======== 2020/06/06 END ======

                _listDevRecordStatus?.Clear();
                // Row numbers start at 1 in list order: the first device gets Sequence 1.
                int iSeq = 0;
                // One shell is reused and re-pointed at each device, in order to read its three
                // ability flags.
                DbDevInfoShell objDbDevInfoShell = new DbDevInfoShell();
                foreach (DevInfoInDb objDBDevInfo in _listDBDevices)
                {
                    objDbDevInfoShell.SetDevInfoInDb(objDBDevInfo);
                    DeviceRecordStatus objDeviceRecordStatus = new DeviceRecordStatus
                    {
                        UniqueKey = objDBDevInfo.DevMapUniqueKey,
                        IP = objDBDevInfo.IP,
                        Sequence = ++iSeq,
                        Name = objDBDevInfo.Name,
                        ProductName = objDBDevInfo.ProductName,
                        IsNeedRecord = objDbDevInfoShell.GetLocalAbility(LocalAbilityType.ScheduleRecordAbility),
                        IsNeedAlarmRecord = objDbDevInfoShell.GetLocalAbility(LocalAbilityType.AlarmRecordAbility),
                        IsNeedAlarmSnapShot = objDbDevInfoShell.GetLocalAbility(LocalAbilityType.AlarmSnapShotAbility)
                    };
                    _listDevRecordStatus?.Add(objDeviceRecordStatus);
                }
                // Selecting row 0 raises a selection change that, once loaded, draws the first
                // device's schedule in the grid.
                if (bIsShowFirstDevSchedule && _listDevRecordStatus != null && _listDevRecordStatus.Count > 0)
                    ScheduleRecordList.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Each global flag drives a pair of radio buttons set to opposite values. The stored
        /// schedule is drawn only in unified mode. The device list is always reloaded from the
        /// database, and its first row is selected only in independent mode.
        /// </summary>
        public void HandleGetRecordSchedules()
        {
            try
            {
                bool bIsEnableLocalRecord = LocalConfigHelper._IsEnableLocalRecord;
                IsEnableLocalRecord.IsChecked = bIsEnableLocalRecord;
                IsDisableLocalRecord.IsChecked = !bIsEnableLocalRecord;
                bool bIsEnableScheduleRecord = LocalConfigHelper._IsEnableScheduleRecord;
                IsEnableScheduleRecording.IsChecked = bIsEnableScheduleRecord;
                IsDisableScheduleRecording.IsChecked = !bIsEnableScheduleRecord;
                bool bIsUnifiedRecord = LocalConfigHelper._IsUnifiedRecord;
                IsUnifiedSetting.IsChecked = bIsUnifiedRecord;
                IsIndependentSetting.IsChecked = !bIsUnifiedRecord;

                bool bIsAlarmRecord = LocalConfigHelper._IsAlarmRecord;
                IsEnableAlarmRecording.IsChecked = bIsAlarmRecord;
                IsDisableAlarmRecording.IsChecked = !bIsAlarmRecord;
                bool bIsAlarmCapture = LocalConfigHelper._IsAlarmCapture;
                IsEnableAlarmCapture.IsChecked = bIsAlarmCapture;
                IsDisableAlarmCapture.IsChecked = !bIsAlarmCapture;

                GenerateUnifiedRecordScheduleUI(LocalConfigHelper._RecordSchedules, LocalConfigHelper._IsUnifiedRecord);
                GenerateDeviceRecordList(true, !LocalConfigHelper._IsUnifiedRecord);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns true when settings were stored or local recording was turned off. It returns
        /// false when a check fails, after a notification is shown, or when an exception is caught.
        /// </summary>
        public bool SaveRecordSchedules()
        {
            bool bIsTrue = false;
            try
            {
                bool bIsEnableLocalRecord = IsEnableLocalRecord.IsChecked.GetValueOrDefault();
                // Turning local recording off forces unified mode and stores nothing else; the
                // other saved flags and schedule keep their old values.
                if (!bIsEnableLocalRecord)
                {
                    LocalConfigHelper._IsUnifiedRecord = true;
                    LocalConfigHelper._IsEnableLocalRecord = false;
                    return true;
                }
                bool bIsUnifiedRecord = IsUnifiedSetting.IsChecked.GetValueOrDefault();
                if (bIsUnifiedRecord)
                {
                    bool bIsEnableScheduleRecord = IsEnableScheduleRecording.IsChecked.GetValueOrDefault();
                    bool bIsAlarmRecord = IsEnableAlarmRecording.IsChecked.GetValueOrDefault();
                    // At least one of schedule or alarm recording must be on; alarm capture alone
                    // is rejected.
                    if (!bIsEnableScheduleRecord && !bIsAlarmRecord)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RecordTask, LanguageDefines._objRecordSetWithNoType.ToString(), 0);
                        return bIsTrue;
                    }
                    long[] arrWeekTimeUI = null;
                    arrWeekTimeUI = _objWeekDateSelect.GetClickedArea();
                    // A null grid array counts as no schedule.
                    if (arrWeekTimeUI == null)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RecordTask, LanguageDefines._objRecordSetWithNoDate.ToString(), 0);
                        return bIsTrue;
                    }
                    bool bIsFound = false;
                    // The schedule needs at least one positive value; a grid of seven zeros is
                    // rejected as having no date.
                    foreach (long lWeek in arrWeekTimeUI)
                    {
                        if (lWeek > 0)
                        {
                            bIsFound = true;
                            break;
                        }
                    }
                    if (bIsEnableLocalRecord && !bIsFound)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RecordTask, LanguageDefines._objRecordSetWithNoDate.ToString(), 0);
                        return bIsTrue;
                    }
                    LocalConfigHelper._IsEnableLocalRecord = bIsEnableLocalRecord;
                    LocalConfigHelper._IsUnifiedRecord = bIsUnifiedRecord;
                    LocalConfigHelper._RecordSchedules = arrWeekTimeUI;
                    LocalConfigHelper._IsAlarmRecord = bIsAlarmRecord;
                    LocalConfigHelper._IsEnableScheduleRecord = bIsEnableScheduleRecord;
                    // Alarm capture is stored as checked, with no check of its own.
                    LocalConfigHelper._IsAlarmCapture = IsEnableAlarmCapture.IsChecked.GetValueOrDefault();
                }
                else
                {
                    // The device now shown in the grid is saved first, so its latest grid edits
                    // are part of the database write.
                    DevInfoInDb objDevInfoInDb = null;
                    DeviceRecordStatus objDeviceRecordStatus = null;
                    SaveSelectedDevRecordInfos(ref objDeviceRecordStatus, ref objDevInfoInDb);
                    bool bIsEnabled = false;
                    DbDevInfoShell objDbDevInfoShell = new DbDevInfoShell();
                    foreach (DevInfoInDb objDBDevInfo in _listDBDevices)
                    {
                        objDbDevInfoShell.SetDevInfoInDb(objDBDevInfo);
                        // A device counts as enabled with schedule or alarm recording; alarm
                        // snapshot alone does not count.
                        if (objDbDevInfoShell.GetLocalAbility(LocalAbilityType.ScheduleRecordAbility)
                            || objDbDevInfoShell.GetLocalAbility(LocalAbilityType.AlarmRecordAbility))
                        {
                            bIsEnabled = true;
                            // An enabled device with a null, empty or seven-zero schedule is given
                            // a fixed preset string, the same value in each of its seven fields,
                            // so it is not saved without a schedule.
                            if (objDBDevInfo.RecordSchedule == null || objDBDevInfo.RecordSchedule == "" || objDBDevInfo.RecordSchedule.Equals("0|0|0|0|0|0|0"))
                                objDBDevInfo.RecordSchedule = "281474976710655|281474976710655|281474976710655|281474976710655|281474976710655|281474976710655|281474976710655";
                        }
                    }
                    // If no device is enabled, nothing is written and false is returned.
                    if (!bIsEnabled)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RecordTask, LanguageDefines._objRecordSetWithNoType.ToString(), 0);
                        return bIsTrue;
                    }
                    LocalConfigHelper._IsEnableLocalRecord = bIsEnableLocalRecord;
                    LocalConfigHelper._IsUnifiedRecord = bIsUnifiedRecord;
                    // The whole in-memory list is written, including changes from
                    // HandleCopyToAllDevice; the global alarm and schedule flags are left
                    // untouched in this mode.
                    DevDatabaseManager.InsertNUpdateDeviceRecords(ref _listDBDevices);
                }
                bIsTrue = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bIsTrue;
        }

        /// <summary>
        /// Finds the database entry of the selected row, turns its schedule string into an array
        /// and passes it on. The callee first saves the device shown before.
        /// </summary>
        private void SelectCurrentDeviceRecordItem()
        {
            try
            {
                if (ScheduleRecordList.SelectedIndex < 0 || ScheduleRecordList.SelectedItem == null)
                    return;

                int iIndex = ScheduleRecordList.SelectedIndex;
                DeviceRecordStatus objDeviceRecordStatus = ScheduleRecordList.SelectedItem as DeviceRecordStatus;
                if (objDeviceRecordStatus == null)
                    return;

                DevInfoInDb objDevInfoInDb = null;
                foreach (DevInfoInDb objDBDevInfo in _listDBDevices)
                {
                    if (objDBDevInfo.DevMapUniqueKey == objDeviceRecordStatus.UniqueKey)
                    {
                        objDevInfoInDb = objDBDevInfo;
                        break;
                    }
                }
                if (objDevInfoInDb == null)
                    return;

                long[] arrWeekTimeUI = IVYCommonFunction.TranslateRecordSchedulesToArray(objDevInfoInDb.RecordSchedule);
                GenerateIndependentRecordScheduleUI(objDevInfoInDb.DevMapUniqueKey, arrWeekTimeUI);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectDeviceToRecord(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skipped before load, so selections made while the list is first filled don't
                // save or redraw.
                if (!_bIsLoaded)
                    return;
                SelectCurrentDeviceRecordItem();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Switching to unified draws the schedule stored in LocalConfigHelper, not the grid's
        /// current content. Switching to independent reloads devices from the database, which drops
        /// unsaved per-device edits, and then selects the first row.
        /// </summary>
        private void HandleRecordModeChange(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bIsShowUnifiedSchedule = IsUnifiedSetting.IsChecked.GetValueOrDefault();
                if (bIsShowUnifiedSchedule)
                    GenerateUnifiedRecordScheduleUI(LocalConfigHelper._RecordSchedules, bIsShowUnifiedSchedule);
                else
                    GenerateDeviceRecordList(true, !bIsShowUnifiedSchedule);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Does nothing unless bIsShowUnifiedSchedule is true and the array is non-null; otherwise
        /// the grid keeps what it shows.
        /// </summary>
        private void GenerateUnifiedRecordScheduleUI(long[] szRecordSchedules, bool bIsShowUnifiedSchedule)
        {
            try
            {
                long[] arrWeekTimeUI = null;
                if (bIsShowUnifiedSchedule)
                {
                    if (_objWeekDateSelect != null && szRecordSchedules != null)
                    {
                        arrWeekTimeUI = szRecordSchedules;
                        _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.RedScheduleRecord, arrWeekTimeUI);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Order matters here: the grid still holds the previous device's edits, so they are saved
        /// under the remembered key before the grid is redrawn. Redrawing first would store the new
        /// device's schedule under the old device.
        /// </summary>
        private void GenerateIndependentRecordScheduleUI(string sUniqueKey, long[] szRecordSchedules)
        {
            try
            {
                if (_sIndependentRecLastModifiedDevKey != null && _sIndependentRecLastModifiedDevKey.Length > 0)
                {
                    DevInfoInDb objDevInfoInDb = null;
                    DeviceRecordStatus objDeviceRecordStatus = null;
                    // The remembered row is found by key, because the list selection already
                    // points at the new device.
                    foreach (DeviceRecordStatus objDevRecordStatus in _listDevRecordStatus)
                    {
                        if (objDevRecordStatus.UniqueKey == _sIndependentRecLastModifiedDevKey)
                        {
                            objDeviceRecordStatus = objDevRecordStatus;
                            break;
                        }
                    }
                    SaveSelectedDevRecordInfos(ref objDeviceRecordStatus, ref objDevInfoInDb);
                }
                // This remembers which device the grid now shows, so that the next selection
                // change can save its edits. A reload from the database clears it.
                _sIndependentRecLastModifiedDevKey = sUniqueKey;

                long[] arrWeekTimeUI = null;
                arrWeekTimeUI = szRecordSchedules;
                // With a null array the grid isn't redrawn and keeps its previous content.
                if (_objWeekDateSelect != null && arrWeekTimeUI != null)
                {
                    _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.RedScheduleRecord, arrWeekTimeUI);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Edits the recording schedule of one NVR channel: audio recording, pre- and post-record seconds,
 * seven values from the shared WeekDateSelect grid, and a copy-to-all-channels option. InitView
 * stores the shared selector, device parameters, setup state and channel collection, then binds
 * the lists. Before a save, GetRecordSchedulesUICfgs copies the controls into
 * _objNVRScheduleRecordEx and captures the copy-to-all choice. HandleScheduleRecordSetting writes
 * both to the device and reads back, or on a load only reads. The copy-to-all choice also persists
 * in a per-device flag file, and changing channel resets the week grid and hands a refresh to
 * ApplicationSettingsView.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using IVYAppSkin.Controls.Button;
using CynoNia.Defines;
using CynoNia.SDK;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using VMSDatabase.Model.Database;
using EvraVia.Model.Wins;
using EvraVia.Views.DeviceSetup;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.Views.DIYViews.SetupRelated;
using CyvaRia.Defines;
using CyvaRia.Model.FileRelated;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    public partial class ScheduleRecord : UserControl
    {
        /// <summary>
        /// Set by HandleLoaded; channel selection changes raised before that are ignored.
        /// </summary>
        private bool _bIsLoaded = false;
        /// <summary>
        /// Captured by GetRecordSchedulesUICfgs and read by HandleSetScheduleRecordSetting, so it
        /// reflects the checkbox only as of the last capture.
        /// </summary>
        private bool _bIsCopyToAll = false;
        /// <summary>
        /// Passed by reference to the enlarge helper together with _objWeekDateSelect, so the
        /// helper can change both.
        /// </summary>
        private UriView _UriView = null;
        private WeekDateSelect _objWeekDateSelect = null;
        /// <summary>
        /// Filled by GetSelectedNVRChan for the selected list index.
        /// </summary>
        private NVRChannelInfo _objNVRChanInfo = null;
        private SetupViewDevParams _objDevParams = null;
        private SetupViewCommonParams _objDevSetupParams = null;
        private ObservableCollection<CynoNia.Defines.DeviceDefines.NVRChannelInfos> _dicNVRChannels = null;

        /// <summary>
        /// Schedule record settings of the selected channel
        /// </summary>
        private CynoNia.Defines.DeviceDefines.NVRScheduleRecordEx _objNVRScheduleRecordEx = null;
        public ScheduleRecord()
        {
            // Created before InitializeComponent so the record object exists even if control
            // loading throws and the exception is caught.
            _objNVRScheduleRecordEx = new CynoNia.Defines.DeviceDefines.NVRScheduleRecordEx();
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region PublicInterfaces
        /// <summary>
        /// The selector and channel collection are kept as references, so later changes made
        /// through them elsewhere show in this view.
        /// </summary>
        public void InitView(ref WeekDateSelect objWeekDateSelect, in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams, ref ObservableCollection<CynoNia.Defines.DeviceDefines.NVRChannelInfos> dicNVRChannels)
        {
            try
            {
                _objWeekDateSelect = objWeekDateSelect;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _dicNVRChannels = dicNVRChannels;
                this.InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region PrivateInterfaces
        private void InitViewUI()
        {
            try
            {
                NVRChannelListUI.Dispatcher.Invoke(() =>
                {
                    NVRChannelListUI.ItemsSource = _dicNVRChannels;
                    // Channels bind by ChannelIndex and display ShowChannel; selection starts at
                    // the first channel.
                    NVRChannelListUI.SelectedValuePath = "ChannelIndex";
                    NVRChannelListUI.DisplayMemberPath = "ShowChannel";
                    NVRChannelListUI.SelectedIndex = 0;

                    // Both time lists use the same 1-to-30 dictionary, and the rest of this class
                    // turns selected index i into i + 1 seconds.
                    PreRecordTimeItem.ItemsSource = CommonDictionary._dic1To30Number;
                    PreRecordTimeItem.SelectedValuePath = "Key";
                    PreRecordTimeItem.DisplayMemberPath = "Value";

                    PostRecordTimeItem.ItemsSource = CommonDictionary._dic1To30Number;
                    PostRecordTimeItem.SelectedValuePath = "Key";
                    PostRecordTimeItem.DisplayMemberPath = "Value";

                    // Reads the saved copy-to-all flag (false selects the read mode) to restore
                    // the checkbox.
                    CopyToAllBtn.IsChecked = CheckOrSetSelectAllChannelsUI(false);
                });               
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// With bIsSetAction false it reads this device's flag file, using "0" when the file is
        /// missing; with true it takes "1" or "0" from bIsSelectAllChannelFlag. The text is written
        /// back in both modes, and the result is what StringHelper.IsTrueOrNumber1 makes of it.
        /// Returns false when either device record is unavailable or an exception is caught.
        /// </summary>
        private bool CheckOrSetSelectAllChannelsUI(bool bIsSetAction, bool bIsSelectAllChannelFlag = false)
        {
            bool bFlag = false;
            try
            {
                DevInfoInDb objDevInfoInDb = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Without the VMS flags and the database record no path can be built, so the flag
                // counts as off.
                if (_objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null || _objDevParams.GetDevInfoInDb(ref objDevInfoInDb) == null)
                {
                    return bFlag;
                }
                // The main-window check goes into the temp path lookup along with the device key,
                // product name and item name.
                bool bCurrentOperateMainWins = objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_MainWinsDevItem;
                string sItem = "setup.selectall.flag";
                string sDevTempDirFullPath = string.Empty;
                string sRecordListFileFullPath = VMSFileHelper.GetDeviceTempDirFullPath(
                    objDevInfoInDb.DevOperateUniqueKey, objDevInfoInDb.ProductName,
                    0, bCurrentOperateMainWins,
                    sItem, out sDevTempDirFullPath);

                string sSelectAllFlag = string.Empty;
                if (bIsSetAction)
                {
                    sSelectAllFlag = bIsSelectAllChannelFlag == true ? "1" : "0";
                }
                else
                {
                    if (!System.IO.File.Exists(sRecordListFileFullPath))
                    {
                        sSelectAllFlag = "0";
                    }
                    else
                    {
                        sSelectAllFlag = System.IO.File.ReadAllText(sRecordListFileFullPath);
                    }
                }
                // Writing back the read text keeps the file in place; on a first read this creates
                // it holding "0".
                System.IO.File.WriteAllText(sRecordListFileFullPath, sSelectAllFlag);
                bFlag = StringHelper.IsTrueOrNumber1(sSelectAllFlag);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bFlag;
        }

        public void ClearWeekDateContainer()
        {
            try
            {
                SchduleRecordWeekGrid.Dispatcher.Invoke(() =>
                {
                    SchduleRecordWeekGrid.Children.Clear();
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Order matters: the shared container is cleared first, since a WPF element can sit in
        /// only one panel at a time. The shared selector is then reset, emptied and added to this
        /// grid; with no selector only the clearing happens.
        /// </summary>
        private void ResetWeekSelectionRelated(DeviceSetupMenu nCurrentMenu)
        {
            try
            {
                ApplicationSettingsView.ClearWeekDateContainer();
                if (_objWeekDateSelect == null)
                {
                    return;
                }
                SchduleRecordWeekGrid.Dispatcher.Invoke(() =>
                {
                    _objWeekDateSelect.SetRowColumnBlockSelectMode(true, _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, RowColumnBlockDataType.EachDataTypeDone);
                    _objWeekDateSelect.ClearAllSelected();
                    SchduleRecordWeekGrid.Children.Add(_objWeekDateSelect);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void EnlargeScheduleRecordWeekGrid(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid and both fields go by reference to the helper, so either field may
                // refer to a new object afterwards.
                DialogHelperEx.HandleEnlargeWeekSelectView(SchduleRecordWeekGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private bool GetChannelForScheduleUI(DeviceSetupMenu nShowPage, ref string sNotification)
        {
            bool bFlag = false;
            try
            {
                bFlag = ApplicationSettingsView.GetSelectedNVRChan(NVRChannelListUI.SelectedIndex, nShowPage, ref sNotification, out _objNVRChanInfo);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bFlag;
        }

        /// <summary>
        /// Snapshot of the UI for the next save; call it before HandleScheduleRecordSetting with
        /// _bIsSaveConfigs set, because the set path sends this object as it stands.
        /// </summary>
        public void GetRecordSchedulesUICfgs()
        {
            try
            {
                _objNVRScheduleRecordEx.audio = RecordAudioBtn.IsChecked == true ? 1 : 0;
                // Index to seconds: selected index 4 gives 5 seconds, and post-record uses the
                // same mapping.
                _objNVRScheduleRecordEx.preSec = PreRecordTimeItem.SelectedIndex + 1;
                _objNVRScheduleRecordEx.timeLapseSec = PostRecordTimeItem.SelectedIndex + 1;
                _objNVRScheduleRecordEx.schedule.Clear();
                // The first seven values of the clicked area become the schedule; an array shorter
                // than seven throws and is caught, leaving a partial schedule.
                long[] szRecordScheduleTime = _objWeekDateSelect.GetClickedArea(false);
                for (int i = 0; i < 7; i++)
                {
                    _objNVRScheduleRecordEx.schedule.Add(szRecordScheduleTime[i]);
                }
                _bIsCopyToAll = CopyToAllBtn.IsChecked == true;
                // Also persists the choice to the flag file so InitViewUI restores the checkbox
                // next time.
                CheckOrSetSelectAllChannelsUI(true, _bIsCopyToAll);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleGetScheduleRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The grid and controls below are filled from the object as it stands after this
                // call, whatever nResult holds.
                DevSetRecordBusiness.HandleGetNVRScheduleRecordEx(ref nResult, ref sNotification, ref _objDevParams, ref _objNVRScheduleRecordEx);
                // Copies at most seven entries into a fixed array: with five entries the last two
                // stay 0, and with nine the extra two are dropped.
                int nIndex = 0;
                long[] szRecordScheduleTime = new long[7];
                foreach (long timeBlock in _objNVRScheduleRecordEx.schedule)
                {
                    if (nIndex >= 7)
                    {
                        break;
                    }
                    else
                    {
                        szRecordScheduleTime[nIndex] = timeBlock;
                    }
                    nIndex++;
                }
                this.Dispatcher.Invoke(() =>
                {
                    _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.EachDataTypeDone, szRecordScheduleTime, true);
                    RecordAudioBtn.IsChecked = (_objNVRScheduleRecordEx.audio == 1);
                    // Seconds back to index: 10 seconds selects index 9.
                    PreRecordTimeItem.SelectedIndex = _objNVRScheduleRecordEx.preSec - 1;
                    PostRecordTimeItem.SelectedIndex = _objNVRScheduleRecordEx.timeLapseSec - 1;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu nShowPage)
        {
            try
            {
                string sNotification = string.Empty;
                this.GetChannelForScheduleUI(nShowPage, ref sNotification);
                ResetWeekSelectionRelated(nShowPage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleRefreshNVRChanCfgs(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skips selection changes before Loaded, or while the shared state says the user
                // control is not loaded. A null setup state does not stop it, because the
                // null-conditional comparison is then false.
                if (!_bIsLoaded || _objDevSetupParams?._bIsUserControlLoaded == false)
                {
                    return;
                }
                // Resolves the new channel and resets the grid, then hands the schedule page to
                // ApplicationSettingsView.DoTaskManagePatcher.
                CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu.NVRSchedule);
                ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRSchedule, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        public void HandleScheduleRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Load path reads only; save path writes, waits one second and reads back into the
                // UI. nResult reports the write, and the readback's result is kept separately.
                if (_objDevSetupParams._bIsSaveConfigs == false)
                {
                    this.HandleGetScheduleRecordSetting(ref nResult, ref sNotification);
                }
                else
                {
                    this.HandleSetScheduleRecordSetting(ref nResult, ref sNotification);
                    int nResult2 = 0;
                    string sNotification2 = string.Empty;
                    Thread.Sleep(1000);//wait the request to the camera.
                    this.HandleGetScheduleRecordSetting(ref nResult2, ref sNotification2);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void HandleSetScheduleRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The operating channel is written first, and its result goes into nResult.
                _objNVRScheduleRecordEx.channel = _objDevParams._nOperateChannel;
                DevSetRecordBusiness.HandleSetScheduleRecordEx(
                    ref nResult, ref sNotification, ref _objDevParams, ref _objNVRScheduleRecordEx);
                DevInfoInDb objDevInfoInDb = null;
                _objDevParams.GetDevInfoInDb(ref objDevInfoInDb);
                // Channel count comes from the database record; the loop below numbers channels
                // from 0 to nChannels - 1.
                int nChannels = objDevInfoInDb.Channels;
                if (_bIsCopyToAll)
                {
                    int nResult2 = 0;
                    string sNotification2 = string.Empty;
                    // Copies to the other channels: with 4 channels and operating channel 1,
                    // writes go to 0, 2 and 3. Their results land in nResult2 and are not
                    // returned.
                    for (int i = 0; i < nChannels; i++)
                    {
                        if(i == _objDevParams._nOperateChannel)
                        {
                            continue;
                        }
                        _objNVRScheduleRecordEx.channel = i;
                        DevSetRecordBusiness.HandleSetScheduleRecordEx(
                            ref nResult2, ref sNotification2, ref _objDevParams, ref _objNVRScheduleRecordEx);
                    }
                    // Restored so the object again describes the operating channel for the
                    // readback and later saves.
                    _objNVRScheduleRecordEx.channel = _objDevParams._nOperateChannel;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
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
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

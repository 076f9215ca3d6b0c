/*
 * Lets a user view and edit the weekly record schedule of one selected NVR channel. InitView
 * stores the shared parameter objects and channel collection, then binds the channel list.
 * Changing the selection reloads the shared WeekDateSelect grid into this view and hands the
 * NVRSchedule page to ApplicationSettingsView. HandleScheduleRecordSetting is the device entry
 * point: it either reads the schedule into _objScheduleRecordParams and paints the grid, or sends
 * that object and reads it back. The object a write sends holds whatever GetRecordSchedulesUICfgs
 * or the last read left in it.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.Views.DIYViews.SetupRelated;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CynoNia.Defines.DeviceDefines;


namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    /// <summary>
    /// OldScheduleRecord.xaml 的交互逻辑
    /// </summary>
    public partial class OldScheduleRecord : UserControl
    {
        /// <summary>
        /// Set only by HandleLoaded; until then HandleRefreshNVRChanCfgs ignores selection changes.
        /// </summary>
        bool _bIsLoaded;
        /// <summary>
        /// Passed by ref to HandleEnlargeWeekSelectView, so the helper can replace it between
        /// calls.
        /// </summary>
        UriView _UriView;
        /// <summary>
        /// The caller's week grid. It is moved into SchduleRecordWeekGrid, read when building a
        /// write and painted after a read.
        /// </summary>
        WeekDateSelect _objWeekDateSelect;
        /// <summary>
        /// Filled through the out argument of ApplicationSettingsView.GetSelectedNVRChan each time
        /// the selection is checked.
        /// </summary>
        NVRChannelInfo _objNVRChanInfo;
        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Bound as the channel list's ItemsSource, so its items must expose ChannelIndex and
        /// ShowChannel properties.
        /// </summary>
        ObservableCollection<NVRChannelInfos> _dicNVRChannels;

        /// <summary>
        /// Schedule record settings of the selected channel
        /// </summary>
        NVRScheduleRecord _objScheduleRecordParams;

        public OldScheduleRecord()
        {
            // Created before the try block so the field is non-null even if InitializeComponent
            // throws.
            _objScheduleRecordParams = new NVRScheduleRecord();
            try
            {
                InitializeComponent();
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Must run before any other public member, since they all dereference the fields stored
        /// here without null checks (except the loaded guard).
        /// </summary>
        public void InitView(ref WeekDateSelect objWeekDateSelect, in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams
            , ref ObservableCollection<NVRChannelInfos> dicNVRChannels)
        {
            try
            {
                _objWeekDateSelect = objWeekDateSelect;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _dicNVRChannels = dicNVRChannels;
                InitViewUI();
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        void InitViewUI()
        {
            try
            {
                // Invoked through the Dispatcher so InitView can be called from a non-UI thread.
                NVRChannelListUI.Dispatcher.Invoke(() =>
                {
                    NVRChannelListUI.ItemsSource = _dicNVRChannels;
                    NVRChannelListUI.SelectedValuePath = "ChannelIndex";
                    NVRChannelListUI.DisplayMemberPath = "ShowChannel";
                    // Selecting index 0 can raise SelectionChanged; HandleRefreshNVRChanCfgs drops
                    // it if the control has not loaded yet.
                    NVRChannelListUI.SelectedIndex = 0;

                    // XM devices pass EnableScheduleGrid to RefreshUIVisibility and all others
                    // pass IVYConflitNotice, with the same arguments.
                    if (_objDevSetupParams._nDevSDKType == DevSDKType.XM)
                    {
                        DialogHelper.RefreshUIVisibility(EnableScheduleGrid, false, false, 0.4);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(IVYConflitNotice, false, false, 0.4);
                    }
                });
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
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
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Reset select data on schedule semaphore when
        /// switch page is successful.
        /// </summary>
        void ResetWeekSelectionRelated(DeviceSetupMenu nCurrentMenu)
        {
            try
            {
                // The settings view's container is cleared first because a WPF element that
                // already has a panel parent cannot be added to a second panel.
                ApplicationSettingsView.ClearWeekDateContainer();
                if (_objWeekDateSelect == null)
                {
                    return;
                }

                SchduleRecordWeekGrid.Dispatcher.Invoke(() =>
                {
                    // Selection is cleared before the grid is shown again, so the previous
                    // channel's blocks do not carry over.
                    _objWeekDateSelect.ClearAllSelected();
                    SchduleRecordWeekGrid.Children.Add(_objWeekDateSelect);
                });
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Show bigger UI for schedule record area select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EnlargeScheduleRecordWeekGrid(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogHelperEx.HandleEnlargeWeekSelectView(SchduleRecordWeekGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Get channel selection from NVRChannelListUI
        /// </summary>
        /// <returns></returns>
        bool GetChannelForScheduleUI(DeviceSetupMenu nShowPage, ref string sNotification)
        {
            bool bGetResult = false;
            try
            {
                // SelectedIndex is passed as is, so it is -1 when no channel is selected.
                bGetResult = ApplicationSettingsView.GetSelectedNVRChan(NVRChannelListUI.SelectedIndex, nShowPage, ref sNotification, out _objNVRChanInfo);
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
            return bGetResult;
        }

        public void GetRecordSchedulesUICfgs(ref bool bIsEnableSchedule)
        {
            try
            {
                // Only XM may report an empty area; for every other SDK type RefreshSelectAllBtnUI
                // returns at once.
                bool bIsAllowNullArea = false;
                if (_objDevSetupParams._nDevSDKType == DevSDKType.XM)
                {
                    // XM only allow 'Close availiable area' selection
                    bIsAllowNullArea = true;
                }

                // 'XM' only
                if (EnableScheduleGrid.Visibility == Visibility.Visible)
                {
                    // Used whenever the enable grid is visible, regardless of SDK type.
                    bIsEnableSchedule = EnableScheduleRecord.IsChecked.GetValueOrDefault();
                }
                else
                {
                    bool bIsUseNullArea;
                    RefreshSelectAllBtnUI(bIsAllowNullArea, out bIsUseNullArea);
                    // With the grid hidden on a non-XM device, bIsUseNullArea stays false and the
                    // schedule counts as enabled; on XM it is enabled unless the grid has nothing
                    // selected.
                    bIsEnableSchedule = !bIsUseNullArea;
                }

                // The device flag is stored as 1 or 0.
                _objScheduleRecordParams.isEnable = bIsEnableSchedule ? 1 : 0;
                _objScheduleRecordParams.schedule.Clear();
                if (bIsEnableSchedule)
                {
                    // Exactly the first seven entries are copied, so GetClickedArea must return at
                    // least seven values.
                    long[] szScheduleTime = _objWeekDateSelect.GetClickedArea(false);
                    for (int i = 0; i < 7; i++)
                    {
                        _objScheduleRecordParams.schedule.Add(szScheduleTime[i]);
                    }
                }
                else
                {
                    // A disabled schedule still sends seven entries, all zero.
                    for (int i = 0; i < 7; i++)
                    {
                        _objScheduleRecordParams.schedule.Add(0);
                    }
                }
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Refresh UI by getting schedule record configs
        /// </summary>
        void HandleGetScheduleRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                /// Get schedule record setting
                DevSetRecordBusiness.HandleGetNVRScheduleRecord(ref nResult, ref sNotification, ref _objDevParams, ref _objScheduleRecordParams);

                // Restruct schedule block data format
                int nForeachTime = 0;
                // Fixed at seven slots. A device list of 5 values leaves slots 5 and 6 at zero; a
                // list of 9 keeps only the first 7.
                long[] szRecordScheduleTime = new long[7];
                foreach (long nCfg in _objScheduleRecordParams.schedule)
                {
                    if (nForeachTime >= 7)
                    {
                        // Make sure data's not more than 7
                        break;
                    }
                    szRecordScheduleTime[nForeachTime] = nCfg;
                    nForeachTime++;
                }

                EnableScheduleRecord.Dispatcher.Invoke(() =>
                {
                    bool bIsAllowNullArea = false;
                    if (_objDevSetupParams._nDevSDKType == DevSDKType.XM)
                    {
                        // XM only
                        bIsAllowNullArea = true;
                        // On XM the checkbox is forced on and the device flag is ignored; the
                        // select-all buttons show the state instead.
                        EnableScheduleRecord.IsChecked = true;
                    }
                    else
                    {
                        // The two radio-style boxes are set as a pair, so any nonzero flag checks
                        // Enable and clears Disable.
                        EnableScheduleRecord.IsChecked = _objScheduleRecordParams.isEnable != 0;
                        DisableScheduleRecord.IsChecked = _objScheduleRecordParams.isEnable == 0;
                    }

                    // Set schedule record area
                    _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.MulitRecordConfigs, szRecordScheduleTime, true);

                    #region SelectAllBtn
                    bool bIsUseNullArea;
                    // Runs after SetClickedArea because it reads the area back from the grid to
                    // set the two buttons.
                    RefreshSelectAllBtnUI(bIsAllowNullArea, out bIsUseNullArea);
                    #endregion
                });    
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        void RefreshSelectAllBtnUI(bool bIsAllowToUseNullArea, out bool bIsUseNullArea)
        {
            // Assigned before the try block so callers get false on the early return or on an
            // exception.
            bIsUseNullArea = false;

            try
            {
                if (bIsAllowToUseNullArea == false)
                {
                    // It's only for 'XM'
                    return;
                }

                // The out value is true when the grid has no selected block; SelectAll is then
                // unchecked and UnSelectAll checked.
                _objWeekDateSelect.GetClickedArea(bIsAllowToUseNullArea, out bIsUseNullArea);
                SelectAllScheduleBtn.IsChecked = !bIsUseNullArea;
                UnSelectAllScheduleBtn.IsChecked = bIsUseNullArea;
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public void CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu nShowPage)
        {
            try
            {
                /// Get infos & Reload page
                string sNotification = string.Empty;
                // Refreshes _objNVRChanInfo from the current selection before the grid is reset.
                GetChannelForScheduleUI(nShowPage, ref sNotification);

                /// Send to reload WeekSelect data...
                ResetWeekSelectionRelated(nShowPage);
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        void HandleRefreshNVRChanCfgs(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A null _objDevSetupParams makes the ?. expression null, which is not equal to
                // false, so only the _bIsLoaded test stops it then.
                if (_bIsLoaded == false || _objDevSetupParams?._bIsUserControlLoaded == false)
                {
                    return;
                }

                CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu.NVRSchedule);
                // Passes the NVRSchedule page to ApplicationSettingsView for its task handling
                // after the grid has been reattached.
                ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRSchedule, false);
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Read, Write
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleScheduleRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // _bIsSaveConfigs alone decides whether this call reads or writes.
                if (_objDevSetupParams._bIsSaveConfigs == false)
                {
                    // Read
                    HandleGetScheduleRecordSetting(ref nResult, ref sNotification);
                }
                else
                {
                    // Write
                    HandleSetScheduleRecordSetting(ref nResult, ref sNotification);

                    // Read & Refresh
                    int nResultTmp = 0;
                    string sNotificationTmp = string.Empty;                    
                    // The read-back uses its own result variables so the caller's nResult and
                    // sNotification still report the write. The pause blocks the calling thread
                    // for one second.
                    Thread.Sleep(1000);
                    HandleGetScheduleRecordSetting(ref nResultTmp, ref sNotificationTmp);
                }
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Set schedule record setting
        /// </summary>
        void HandleSetScheduleRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The target channel comes from _nOperateChannel, not from the list selection in
                // _objNVRChanInfo.
                _objScheduleRecordParams.channel = _objDevParams._nOperateChannel;

                /// Set schedule target
                DevSetRecordBusiness.HandleSetScheduleRecord(ref nResult, ref sNotification, ref _objDevParams, ref _objScheduleRecordParams);
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        void HandleSelectAllSchArea(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes no data with a final flag of false; HandleUnselectAllSchArea makes the
                // same call with true.
                _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.MulitRecordConfigs, null, false);
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
        void HandleUnselectAllSchArea(object sender, RoutedEventArgs e)
        {
            try
            {
                _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.MulitRecordConfigs, null, true);

            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // From here on, channel-list selection changes trigger a reload.
                _bIsLoaded = true;
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
    }
}

/*
 * Edits the video-loss alarm of one NVR channel: a weekly schedule grid plus buzzer and email
 * linkage boxes. InitView stores the shared week selector, device parameters and channel
 * collection, then binds the channel list. Picking a channel after Loaded resolves it through
 * ApplicationSettingsView, re-hosts the shared WeekDateSelect in SchduleRecordWeekGrid, and hands
 * the NVRVideoAlarm page to DoTaskManagePatcher. HandleVideoAlarmSetting then reads or writes
 * through DevSetDetectionBusiness. Both directions share _objVideoAlarmStatus: a read fills it and
 * pushes it to the UI, while GetVideoAlarmUICfgs copies the UI into it. The write sends it as it
 * stands, so GetVideoAlarmUICfgs has to run before a save for the on-screen values to reach the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;

using IVYAppSkin.Controls.Button;

using CynoNia.SDK;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;

using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

using EvraVia.Model.Wins;

using CyvaRia.Defines;
using EvraVia.Views.DIYViews.SetupRelated;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.Model.Device;
using EvraVia.Views.DeviceSetup.DIYUserControls;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    /// <summary>
    /// Interaction logic for VideoAlarm.xaml
    /// </summary>
    public partial class VideoAlarm : UserControl
    {
        /// <summary>
        /// Set only by HandleLoaded and never cleared. Until it is set, channel selection changes
        /// are ignored.
        /// </summary>
        private bool _bIsLoaded = false;
        /// <summary>
        /// Stays null until EnlargeScheduleWeekGrid passes it by ref to DialogHelperEx.
        /// </summary>
        private UriView _UriView;
        /// <summary>
        /// The selector is shared with the caller. Each channel refresh moves it into
        /// SchduleRecordWeekGrid, and it is also used to read and draw the seven schedule values.
        /// </summary>
        private WeekDateSelect _objWeekDateSelect;
        /// <summary>
        /// Channel resolved by GetChannelForScheduleUI. HandleGetVideoAlarmSetting reads its
        /// Channel, so a channel must be resolved before a read.
        /// </summary>
        private NVRChannelInfo _objNVRChanInfo;

        /// <summary>
        /// Used as ItemsSource, so items the caller adds to or removes from this
        /// ObservableCollection appear in the list directly.
        /// </summary>
        private ObservableCollection<NVRChannelInfos> _dicNVRChannels;

        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Video-lost alarm settings of the selected channel
        /// </summary>
        private NVROtherAlarmStatus _objVideoAlarmStatus;

        public VideoAlarm()
        {
            // Created before InitializeComponent, so the status object exists even if loading the
            // XAML throws.
            _objVideoAlarmStatus = new();
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 初始化界面相关
        /// </summary>
        public void InitView(ref WeekDateSelect objWeekDateSelect, in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, ref ObservableCollection<NVRChannelInfos> dicNVRChannels)
        {
            try
            {
                _objWeekDateSelect = objWeekDateSelect;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _dicNVRChannels = dicNVRChannels;

                // The references must be stored before InitViewUI, because the binding there uses
                // _dicNVRChannels.
                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 初始化界面相关
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                NVRChannelListUI.Dispatcher.Invoke(() =>
                {
                    NVRChannelListUI.ItemsSource = _dicNVRChannels;
                    // These strings name properties of NVRChannelInfos that WPF resolves at run
                    // time; renaming those properties breaks the list without a compile error.
                    // Setting SelectedIndex to 0 raises SelectionChanged, which
                    // HandleRefreshNVRChanCfgs ignores until the control has loaded.
                    NVRChannelListUI.SelectedValuePath = "ChannelIndex";
                    NVRChannelListUI.DisplayMemberPath = "ShowChannel";
                    NVRChannelListUI.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 放大周时间选择窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnlargeScheduleWeekGrid(object sender, RoutedEventArgs e)
        {
            try
            {
                // The view and selector are passed by ref, so the helper can set _UriView and the
                // selector field.
                DialogHelperEx.HandleEnlargeWeekSelectView(SchduleRecordWeekGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 清空周时间选择容器
        /// </summary>
        internal void ClearWeekDateContainer()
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
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 还原选择相关元素
        /// </summary>
        private void ResetWeekSelectionRelated(CynoNia.Defines.DeviceSetupMenu nCurrentMenu)
        {
            try
            {
                // WPF throws if an element that still has a parent is added to another panel, so
                // containers are emptied before the shared selector is added below.
                ApplicationSettingsView.ClearWeekDateContainer();

                // With no selector, the containers stay empty and nothing else is reset.
                if (_objWeekDateSelect == null) return;
                RowColumnBlockDataType nRowColumnBlockDataType = DeviceHelper.GetRowColumnBlockDataType(ref _objDevParams, ref _objDevSetupParams);
                SchduleRecordWeekGrid.Dispatcher.Invoke(() =>
                {
                    // Selection is reset and the grid stays blank until a later read calls
                    // SetClickedArea with the device's schedule.
                    _objWeekDateSelect.SetRowColumnBlockSelectMode(false, _objDevSetupParams._bUnsupportSeperateRecordAndDetectDate, nRowColumnBlockDataType);
                    _objWeekDateSelect.ClearAllSelected();
                    SchduleRecordWeekGrid.Children.Add(_objWeekDateSelect);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 检查NVR通道相关，获取配置界面操作
        /// </summary>
        /// <param name="nShowPage"></param>
        public void CheckNVRChanInfosBeforeGetConfigsUI(CynoNia.Defines.DeviceSetupMenu nShowPage)
        {
            try
            {
                string sNotification = string.Empty;
                // The bool result is not checked here, so the week grid is reset even when no
                // channel could be resolved.
                GetChannelForScheduleUI(nShowPage, ref sNotification);

                ResetWeekSelectionRelated(nShowPage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 选择NVR下面的通道
        /// </summary>
        /// <returns></returns>
        private bool GetChannelForScheduleUI(CynoNia.Defines.DeviceSetupMenu nShowPage, ref string sNotification)
        {
            bool bIsSuccessWork = false;

            try
            {
                // The list index is passed on, and the matching channel comes back in
                // _objNVRChanInfo for the later device read.
                bIsSuccessWork = ApplicationSettingsView.GetSelectedNVRChan(NVRChannelListUI.SelectedIndex, nShowPage, ref sNotification, out _objNVRChanInfo);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsSuccessWork;
        }

        /// <summary>
        /// 获取界面参数
        /// </summary>
        /// <param name="bIsEnableSchedule"></param>
        /// <returns></returns>
        internal bool GetVideoAlarmUICfgs(ref bool bIsEnableSchedule)
        {
            bool bIsSuccessWork = false;

            try
            {
                VideoLossBuzzerChk.Dispatcher.Invoke(() =>
                {
                    bool bIsEnable = true;

                    // The loop below reads indexes 0 to 6, one value per weekday. If fewer than
                    // seven values come back, the indexing throws; the exception leaves
                    // Dispatcher.Invoke, is caught below, and the method returns false.
                    long[] szsRecordSchduleTime = _objWeekDateSelect.GetClickedArea(bIsEnable, out bool IsOnGridSelected);

                    // Clearing first keeps the list at exactly seven entries instead of appending
                    // to the values from the last read.
                    _objVideoAlarmStatus.objVideoLost.schedule.Clear();
                    for (int nIndex = 0; nIndex < 7; nIndex++)
                    {
                        _objVideoAlarmStatus.objVideoLost.schedule.Add((ulong)szsRecordSchduleTime[nIndex]);
                    }

                    // enable is 1 only when GetClickedArea reports IsOnGridSelected as false, and
                    // 0 otherwise.
                    _objVideoAlarmStatus.objVideoLost.enable = !IsOnGridSelected ? 1 : 0;

                    // Bit 0 of linkage carries the buzzer box and bit 1 carries the email box.
                    // HandleGetVideoAlarmSetting decodes the same two bits.
                    _objVideoAlarmStatus.objVideoLost.linkage = NumberHelper.SetBitValue(_objVideoAlarmStatus.objVideoLost.linkage, 0, VideoLossBuzzerChk.IsChecked.GetValueOrDefault());
                    _objVideoAlarmStatus.objVideoLost.linkage = NumberHelper.SetBitValue(_objVideoAlarmStatus.objVideoLost.linkage, 1, VideoLossEmailChk.IsChecked.GetValueOrDefault());
                });

                bIsSuccessWork = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsSuccessWork;
        }

        /// <summary>
        /// 刷新NVR通道相关的配置信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRefreshNVRChanCfgs(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // With _objDevSetupParams null, ?. yields null and null == false is false, so the
                // refresh still runs. It stops only when the flag is explicitly false or the
                // control has not loaded.
                if (_bIsLoaded == false || _objDevSetupParams?._bIsUserControlLoaded == false) return;

                // The channel must be resolved and the grid re-hosted before the patcher runs the
                // NVRVideoAlarm task, which reads _objNVRChanInfo.
                CheckNVRChanInfosBeforeGetConfigsUI(CynoNia.Defines.DeviceSetupMenu.NVRVideoAlarm);
                ApplicationSettingsView.DoTaskManagePatcher(CynoNia.Defines.DeviceSetupMenu.NVRVideoAlarm, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 视频丢失相关设置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleVideoAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // False only loads the channel's settings. True writes _objVideoAlarmStatus and
                // then reloads it into the UI.
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetVideoAlarmSetting(ref nResult, ref sNotification);
                }
                else
                {
                    HandleSetVideoAlarmSetting(ref nResult, ref sNotification);

                    // The reload uses throwaway variables, so the caller's nResult and
                    // sNotification still report the write.
                    int nTemp = 0;
                    string sTemp = string.Empty;

                    // Blocks the calling thread for one second between the write and the reload.
                    // On the UI thread, this would freeze the window for that time.
                    System.Threading.Thread.Sleep(1000);

                    HandleGetVideoAlarmSetting(ref nTemp, ref sTemp);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获取相关设置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private void HandleGetVideoAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Fills _objVideoAlarmStatus for the channel picked in the list, replacing what
                // GetVideoAlarmUICfgs stored.
                DevSetDetectionBusiness.HandleGetOtherAlarm(_objNVRChanInfo.Channel, CynoNia.Defines.DeviceSetupMenu.NVRVideoAlarm, ref nResult, ref sNotification, ref _objDevParams, ref _objVideoAlarmStatus);

                int nIndex = 0;
                long[] szRecordScheduleTime = new long[7];
                // At most seven values are copied. A shorter list leaves the remaining days as 0,
                // and any extra values are ignored.
                foreach (ulong nValue in _objVideoAlarmStatus.objVideoLost.schedule)
                {
                    if (nIndex >= 7) break;

                    szRecordScheduleTime[nIndex] = (long)nValue;
                    nIndex++;
                }

                RowColumnBlockDataType nRowColumnBlockDataType = DeviceHelper.GetRowColumnBlockDataType(ref _objDevParams, ref _objDevSetupParams);

                VideoLossBuzzerChk.Dispatcher.Invoke(() =>
                {
                    bool bIsEnableSchedule = true;
                    _objWeekDateSelect.SetClickedArea(nRowColumnBlockDataType, szRecordScheduleTime, bIsEnableSchedule);

                    // Example: linkage 3 (binary 11) checks both boxes, 2 checks only email, and 0
                    // clears both. Because >> binds tighter than &, the second test reads (linkage
                    // >> 1) & 1.
                    VideoLossBuzzerChk.IsChecked = ((_objVideoAlarmStatus.objVideoLost.linkage & 0x01) == 1);
                    VideoLossEmailChk.IsChecked = (_objVideoAlarmStatus.objVideoLost.linkage >> 1 & 0x01) == 1;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置相关参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private void HandleSetVideoAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends _objVideoAlarmStatus as it stands, with no channel argument, so it holds
                // whatever the last read or GetVideoAlarmUICfgs put there.
                DevSetDetectionBusiness.HandleSetOtherAlarm(CynoNia.Defines.DeviceSetupMenu.NVRVideoAlarm, ref nResult, ref sNotification, ref _objDevParams, ref _objVideoAlarmStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 界面加载的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
    }
}

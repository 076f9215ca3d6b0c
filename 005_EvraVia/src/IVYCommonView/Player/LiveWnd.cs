using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.StreamPlayer;
using CyvaRia.StreamPlayer.LiveWndHelper;
using EvraVia.Views.DIYViews.Player;
using EvraVia.ViewsModule.DIYViewModule.Player;

namespace IVYCommonView.Player
{
    /// <summary>
    /// One tile of the live video grid: the picture, its focus line and the overlays (tool bar,
    /// full screen button, status, upgrade notice). Written from its callers (tool views,
    /// DeviceInfoWnd, LiveVideoFreeGenList).
    /// </summary>
    public class LiveWnd : UserControl
    {
        #region private member

        private readonly int _nPlayerChan;
        private DevInfoInPlayer _objDevInfoInPlayer = null;
        private readonly LiveWndModule _objLiveWndModule = new LiveWndModule();
        private Image _objMainScreenView = new Image();
        private Image _objSecondScreenView = new Image();
        private readonly Border _objFocusLine = new Border();
        private readonly LiveToolView _objLiveToolView = new LiveToolView();
        private readonly LiveLeftToolView _objLiveLeftToolView = new LiveLeftToolView();
        private readonly LiveUpgradeNoticeView _objLiveUpgradeNoticeView = new LiveUpgradeNoticeView();
        private readonly LiveUpgradingView _objLiveUpgradingView = new LiveUpgradingView();
        private readonly DeviceStatusView _objDeviceStatusView = new DeviceStatusView();
        private bool _bIsAudioOpened = false;
        private bool _bIsTalking = false;
        private bool _bIsManualRecording = false;
        private bool _bIsUpgradeVersionDetected = false;

        /// <summary>
        /// Asks the grid to switch between the full screen and the normal layout.
        /// </summary>
        public Action<LiveWnd> HandleSwitchFullOrNormalScreenFun = null;

        #endregion private member

        #region public function

        /// <summary>
        /// Builds the tile of window nPlayerChan (from 1).
        /// </summary>
        public LiveWnd(int nPlayerChan)
        {
            try
            {
                _nPlayerChan = nPlayerChan;
                this.DataContext = _objLiveWndModule;

                Grid objRootGrid = new Grid { Background = Brushes.Black, ClipToBounds = true };
                objRootGrid.Children.Add(_objMainScreenView);
                objRootGrid.Children.Add(_objSecondScreenView);

                _objFocusLine.BorderThickness = new Thickness(1);
                _objFocusLine.BorderBrush = Brushes.Transparent;
                _objFocusLine.IsHitTestVisible = false;
                objRootGrid.Children.Add(_objFocusLine);

                _objLiveToolView.VerticalAlignment = VerticalAlignment.Bottom;
                _objLiveToolView.SetParent(this);
                objRootGrid.Children.Add(_objLiveToolView);

                _objLiveLeftToolView.VerticalAlignment = VerticalAlignment.Top;
                _objLiveLeftToolView.HorizontalAlignment = HorizontalAlignment.Left;
                _objLiveLeftToolView.SetParent(this);
                _objLiveLeftToolView.SetChanText(nPlayerChan);
                objRootGrid.Children.Add(_objLiveLeftToolView);

                _objLiveUpgradeNoticeView.SetParent(this);
                _objLiveUpgradeNoticeView.Visibility = Visibility.Collapsed;
                objRootGrid.Children.Add(_objLiveUpgradeNoticeView);

                _objLiveUpgradingView.Visibility = Visibility.Collapsed;
                objRootGrid.Children.Add(_objLiveUpgradingView);

                objRootGrid.Children.Add(_objDeviceStatusView);
                SetDevConnectStatus(DevConnectStatus.NoneSet);

                _objLiveWndModule.PropertyChanged += (s, e) => RefreshUpgradeUI();

                this.Content = objRootGrid;
                this.MouseLeftButtonDown += (s, e) =>
                {
                    LiveWndManager.LoseLastFocusLine();
                    LiveWndManager.SetFocusChan(_nPlayerChan);
                    SetAlarmFlag(false);
                    DevKeysInPlayer objDevKeysInPlayer = DevInfoInPlayer.GetDevKeysInPlayer(in _objDevInfoInPlayer);
                    if (objDevKeysInPlayer != null)
                    {
                        LiveCtrlViewModule.SetFocusChanAbility(objDevKeysInPlayer._nDevChannel, objDevKeysInPlayer._sDevUniqueKey);
                    }
                };
                this.MouseLeftButtonUp += HandleDropDevice;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Window number (from 1) of this tile.
        /// </summary>
        public int _PlayerChan => _nPlayerChan;

        /// <summary>
        /// The device playing in this tile; null when the tile is empty.
        /// </summary>
        public DevInfoInPlayer _DevInfoInPlayer => _objDevInfoInPlayer;

        /// <summary>
        /// Starts live view of a device channel in this tile; a device already playing here is
        /// stopped first.
        /// </summary>
        public void PlayLive(ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                if (objDevInfoInPlayer == null)
                {
                    return;
                }

                if (_objDevInfoInPlayer != null &&
                    DevInfoInPlayer.GetDevKeysInPlayer(in _objDevInfoInPlayer)?.GetDevOperateKey() !=
                    DevInfoInPlayer.GetDevKeysInPlayer(in objDevInfoInPlayer)?.GetDevOperateKey())
                {
                    StopLive();
                }

                objDevInfoInPlayer._nPlayerChan = _nPlayerChan;
                _objDevInfoInPlayer = objDevInfoInPlayer;
                SetDevConnectStatus(DevConnectStatus.IsConnecting);
                int nRet = LivePlayerManager.StartLivePlayerRelated(PlayerOperateType.VideoPlay, ref _objDevInfoInPlayer,
                    ref _objMainScreenView, ref _objSecondScreenView, false);
                LogHelper.WriteLog($"LiveWnd {_nPlayerChan} play {DevInfoInPlayer.GetDevKeysInPlayer(in _objDevInfoInPlayer)?.GetDevOperateKeyForLog()}: {nRet}");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Stops everything playing in this tile and empties it.
        /// </summary>
        public void StopLive()
        {
            try
            {
                if (_objDevInfoInPlayer == null)
                {
                    return;
                }

                if (_bIsManualRecording)
                {
                    LiveWndManager.HandleRecord(ref _objDevInfoInPlayer, RecordType.ManualRecord, false, true);
                    _bIsManualRecording = false;
                }
                LivePlayerManager.StopLivePlayerRelated(PlayerOperateType._Stop, ref _objDevInfoInPlayer, false);
                _bIsAudioOpened = false;
                _bIsTalking = false;
                _objDevInfoInPlayer = null;
                _objMainScreenView.Source = null;
                _objSecondScreenView.Source = null;
                SetDevConnectStatus(DevConnectStatus.NoneSet);
                SetAlarmFlag(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows the connection state of the device in this tile: connecting or offline marks,
        /// none once it is online (or for an empty tile).
        /// </summary>
        public void SetDevConnectStatus(DevConnectStatus nDevConnectStatus)
        {
            try
            {
                bool bIsConnecting = nDevConnectStatus == DevConnectStatus.IsConnecting;
                DialogHelper.RefreshUIVisibility(_objDeviceStatusView.DevConnectedFlagUI, bIsConnecting);
                DialogHelper.RefreshUIVisibility(_objDeviceStatusView.DevConnectingFlagUI, bIsConnecting);
                DialogHelper.RefreshUIVisibility(_objDeviceStatusView.OfflineStatusGrid, nDevConnectStatus == DevConnectStatus.IsOffline);
                DialogHelper.RefreshUIVisibility(_objDeviceStatusView.DevDormantFlagUI, false);
                DialogHelper.RefreshUIVisibility(_objDeviceStatusView.NoVideoImageUIElement, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows or hides the focus line of this tile.
        /// </summary>
        public void SetFocusLine(bool bIsFocus)
        {
            try
            {
                _objFocusLine.BorderBrush = bIsFocus ? Brushes.Orange : Brushes.Transparent;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Redraws the tile's marks from its device: the upgrade notice (once for each new
        /// version found), the upgrading state, and the sound button as the player has it.
        /// </summary>
        public void RefreshPlayerUIIcon()
        {
            try
            {
                DevKeysInPlayer objDevKeysInPlayer = DevInfoInPlayer.GetDevKeysInPlayer(in _objDevInfoInPlayer);
                DeviceInfo objDevice = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(objDevKeysInPlayer?._sDevUniqueKey);
                DevFlagsFromVMS objDevFlagsFromVMS = objDevice?._objBaseInfos?._objDevFlagsFromVMS;
                if (objDevFlagsFromVMS == null)
                {
                    return;
                }

                _objLiveWndModule._IsUpgrading = objDevFlagsFromVMS.IsIPCOrNVRChanUIUpgrading();
                if (_bIsUpgradeVersionDetected != objDevFlagsFromVMS._bIsDetectNewUpgradeVersion)
                {
                    _bIsUpgradeVersionDetected = objDevFlagsFromVMS._bIsDetectNewUpgradeVersion;
                    _objLiveWndModule._IsShowUpgradeNotice = _bIsUpgradeVersionDetected && !_objLiveWndModule._IsUpgrading;
                }
                _bIsAudioOpened = objDevice._objDevUIStatus?.IsChannelPlayingAudio(objDevKeysInPlayer._nDevChannel) ?? false;
                _objLiveToolView.AudioBtn.IsChecked = _bIsAudioOpened;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Blinks the picture once: a snapshot of it was saved.
        /// </summary>
        public void FlashSnapShot()
        {
            try
            {
                _objMainScreenView.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.2, 1, TimeSpan.FromMilliseconds(300)));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows (or clears) the alarm mark: the window number in red, until the tile is clicked or
        /// emptied.
        /// </summary>
        public void SetAlarmFlag(bool bIsAlarm)
        {
            try
            {
                if (bIsAlarm)
                {
                    _objLiveLeftToolView.VideoChanText.Foreground = Brushes.Red;
                }
                else
                {
                    _objLiveLeftToolView.VideoChanText.ClearValue(TextBlock.ForegroundProperty);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Starts or stops the manual recording of the device in this tile; a stop shows the
        /// recordings in the local player.
        /// </summary>
        public void HandleManualRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objDevInfoInPlayer == null)
                {
                    return;
                }

                LiveWndManager.HandleRecord(ref _objDevInfoInPlayer, RecordType.ManualRecord, false, _bIsManualRecording);
                _bIsManualRecording = !_bIsManualRecording;
                if (_bIsManualRecording)
                {
                    return;
                }

                // A stop opens the local player on the device's manual recordings (each stop stores
                // one: DeviceRecordManager.StopRecord -> StoreManualRecord).
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(DevInfoInPlayer.GetDevKeysInPlayer(in _objDevInfoInPlayer)?._sDevUniqueKey)?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                if (objDevFlagsFromVMS?._dicOnceTriggerManualRecords == null)
                {
                    return;
                }
                // The player's index and previous/next buttons are held in its LocalPlayerModule.
                LocalPlayerWnd objLocalPlayerWnd = new LocalPlayerWnd { DataContext = new LocalPlayerModule() };
                objLocalPlayerWnd.SetPlaybackFileList(ref objDevFlagsFromVMS._dicOnceTriggerManualRecords);
                objLocalPlayerWnd.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Takes a snapshot: through the registered snapshot handler, else the shown picture is
        /// saved as a PNG in the snapshot folder.
        /// </summary>
        public void HandleSnapShot(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objDevInfoInPlayer == null)
                {
                    return;
                }

                if (LiveWndManager.DoSnapShot(ref _objDevInfoInPlayer, 3000))
                {
                    LiveWndManager.NotifySnapShot(ref _objDevInfoInPlayer);
                    return;
                }

                if (_objMainScreenView.Source is not BitmapSource objBitmapSource)
                {
                    return;
                }

                string sSnapPath = VMSPathHelper._sSnapPath;
                Directory.CreateDirectory(sSnapPath);
                string sFileName = Path.Combine(sSnapPath, $"Live_{_nPlayerChan}_{DateTime.Now:yyyyMMddHHmmssfff}.png");
                PngBitmapEncoder objEncoder = new PngBitmapEncoder();
                objEncoder.Frames.Add(BitmapFrame.Create(objBitmapSource));
                using (FileStream objStream = new FileStream(sFileName, FileMode.Create))
                {
                    objEncoder.Save(objStream);
                }
                LiveWndManager.NotifySnapShot(ref _objDevInfoInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Opens or closes the sound of this tile: bIsSwitch toggles it, bIsForceClose closes it.
        /// </summary>
        public void OpenOrCloseAudio(bool bIsSwitch, bool bIsForceClose)
        {
            try
            {
                if (_objDevInfoInPlayer == null)
                {
                    return;
                }

                bool bIsOpen = !bIsForceClose && (bIsSwitch ? !_bIsAudioOpened : _bIsAudioOpened);
                if (bIsOpen == _bIsAudioOpened)
                {
                    return;
                }

                if (bIsOpen)
                {
                    LivePlayerManager.StartLivePlayerRelated(PlayerOperateType.AudioPlay, ref _objDevInfoInPlayer,
                        ref _objMainScreenView, ref _objSecondScreenView, false);
                }
                else
                {
                    LivePlayerManager.StopLivePlayerRelated(PlayerOperateType._StopAudio, ref _objDevInfoInPlayer, false);
                }
                _bIsAudioOpened = bIsOpen;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Starts or stops talking to the device in this tile.
        /// </summary>
        public void HandleTalk(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objDevInfoInPlayer == null)
                {
                    return;
                }

                if (_bIsTalking)
                {
                    LivePlayerManager.StopLivePlayerRelated(PlayerOperateType._StopTalk, ref _objDevInfoInPlayer, false);
                }
                else
                {
                    LivePlayerManager.StartLivePlayerRelated(PlayerOperateType.TalkTask, ref _objDevInfoInPlayer,
                        ref _objMainScreenView, ref _objSecondScreenView, false);
                }
                _bIsTalking = !_bIsTalking;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Switches the grid between this tile in full screen and the normal layout.
        /// </summary>
        public void HandleSwitchFullOrNormalScreen(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleSwitchFullOrNormalScreenFun?.Invoke(this);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The user accepted the upgrade notice: the tile shows the upgrading state.
        /// </summary>
        public void HandleDeviceUpgrade(object sender, RoutedEventArgs e)
        {
            try
            {
                _objLiveWndModule._IsShowUpgradeNotice = false;
                _objLiveWndModule._IsUpgrading = true;
                LogHelper.WriteLog($"LiveWnd {_nPlayerChan} upgrade requested");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Closes the video of this tile.
        /// </summary>
        public void HandleCloseVideo(object sender, RoutedEventArgs e)
        {
            try
            {
                StopLive();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion public function

        #region private function

        /// <summary>
        /// A device dragged from the device list and released here plays in this tile.
        /// </summary>
        private void HandleDropDevice(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                DevInfoInPlayer objDevInfoInPlayer = LiveWndManager.GetPlayAtPosition();
                if (objDevInfoInPlayer == null)
                {
                    return;
                }

                objDevInfoInPlayer._nPlayerChan = _nPlayerChan;
                LiveWndManager.PlayLiveDirectly(ref objDevInfoInPlayer, VMSTaskType.OpenVideoTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void RefreshUpgradeUI()
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _objLiveUpgradeNoticeView.Visibility = _objLiveWndModule._IsShowUpgradeNotice ? Visibility.Visible : Visibility.Collapsed;
                    _objLiveUpgradingView.Visibility = _objLiveWndModule._IsUpgrading ? Visibility.Visible : Visibility.Collapsed;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion private function
    }
}

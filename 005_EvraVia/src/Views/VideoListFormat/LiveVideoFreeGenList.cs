using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Model.FileRelated;
using CyvaRia.SDKHelper;
using CyvaRia.StreamPlayer;
using CyvaRia.StreamPlayer.LiveWndHelper;
using EvraVia.ViewsModule;
using IVYCommonView.Player;

namespace EvraVia.Views.VideoListFormat
{
    /// <summary>
    /// The live video grid: the live windows laid out by the chosen style, shown page by page,
    /// with one window in full screen on request. Written from its callers (VMSVideoCtrlView,
    /// VMSSdkHelper, AIDetectionView); it answers LiveWndManager's window requests.
    /// </summary>
    public class LiveVideoFreeGenList : UserControl
    {
        #region private member

        private static LiveVideoFreeGenList _objLiveVideoFreeGenList = null;
        private static bool _bHasStartedDetectWorker = false;
        private static readonly SemaphoreSlim _objVideoRfhedSemaphore = new SemaphoreSlim(0, 1);

        private readonly Grid _objVideoGrid = new Grid();
        private readonly Dictionary<int, LiveWnd> _dicLiveWnds = new Dictionary<int, LiveWnd>();
        private int _nCurrentPageNo = 1;
        private int _nFullScreenChan = 0;

        #endregion private member

        #region public function

        public LiveVideoFreeGenList()
        {
            try
            {
                this.Content = _objVideoGrid;
                _objLiveVideoFreeGenList = this;

                LiveWndManager.HandleGetLiveWndFun = nPlayerChan => GetLiveWnd(nPlayerChan);
                LiveWndManager.HandleSetFocusLineFun = HandleSetFocusLine;
                LiveWndManager.HandlePlayLiveDirectlyFun = HandlePlayLiveDirectly;
                LiveWndManager.HandleDoSnapShotFun = HandleDoSnapShot;
                LiveWndManager.HandleSetDevConnectStatusFun = HandleSetDevConnectStatus;
                LiveWndManager.HandleRecordLiveFun = HandleRecordLive;
                // Close all stops every window; a reset (preferences, resume) lays the page out
                // again; notices (snapshot, talk) show as notification windows on the UI thread.
                LiveWndManager.HandleExcuteBatchCommandFun = nVMSTaskType => Dispatcher.Invoke(new Action(() =>
                {
                    foreach (LiveWnd objLiveWnd in _dicLiveWnds.Values)
                    {
                        objLiveWnd.StopLive();
                    }
                }));
                LiveWndManager.HandleResetAllLiveUIStatusFun = (bIsReConnect, bIsTriggerRecord, bIsTakeCapture) => SetupVideoListEx(_nCurrentPageNo);
                LiveWndManager.HandlePushNotifyMessageFun = (VMSTaskType nVMSTaskType, ref DevInfoInPlayer objDevInfoInPlayer, string sMessage) =>
                    Dispatcher.BeginInvoke(new Action(() => NotificationViewModule.TranslateMsgToNotify(nVMSTaskType, sMessage)));
                // An NVR's online channels play in the empty windows, its first channel when none is listed.
                LiveWndManager.HandleNVRUniquePlayLiveAtChanFun = (string sDevUniqueKey, ref ConcurrentDictionary<int, string> dicNVROnlineChanToName) =>
                {
                    List<int> listDevChannels = dicNVROnlineChanToName?.Keys.OrderBy(n => n).ToList() ?? new List<int>();
                    if (listDevChannels.Count == 0)
                    {
                        listDevChannels.Add(0);
                    }
                    int nPlayerChan = 1;
                    foreach (int nDevChannel in listDevChannels)
                    {
                        while (nPlayerChan <= IVYPublishDefines._nMaxLiveWnds && GetLiveWnd(nPlayerChan)?._DevInfoInPlayer != null)
                        {
                            nPlayerChan++;
                        }
                        if (nPlayerChan > IVYPublishDefines._nMaxLiveWnds)
                        {
                            break;
                        }
                        DevInfoInPlayer objChanInPlayer = new DevInfoInPlayer { _nPlayerChan = nPlayerChan };
                        objChanInPlayer.SetPlayKeyInfos(nDevChannel, sDevUniqueKey);
                        HandlePlayLiveDirectly(ref objChanInPlayer, VMSTaskType.OpenVideoTask);
                    }
                };
                // Icons, the snapshot flash and the alarm mark are drawn on the windows that play the device channel.
                LiveWndManager.HandleRefreshPlayerUIIconFun = (ref DevInfoInPlayer objDevInfoInPlayer) => ForEachLiveWndOf(objDevInfoInPlayer, objLiveWnd => objLiveWnd.RefreshPlayerUIIcon());
                LiveWndManager.HandleNotifySnapShotFun = (ref DevInfoInPlayer objDevInfoInPlayer) => ForEachLiveWndOf(objDevInfoInPlayer, objLiveWnd => objLiveWnd.FlashSnapShot());
                LiveWndManager.HandleSetAlarmFlagFun = (ref DevInfoInPlayer objDevInfoInPlayer, RecordType nRecordType) => ForEachLiveWndOf(objDevInfoInPlayer, objLiveWnd => objLiveWnd.SetAlarmFlag(true));
                LivePlayerModule.HandleRefreshPlayerUIIconFun += (bHasLiveStream, objDevInfoInPlayer) =>
                {
                    // A shown frame means online; a lost stream shows the connecting mark again.
                    DevInfoInPlayer objDevInfo = objDevInfoInPlayer;
                    HandleSetDevConnectStatus(bHasLiveStream ? DevConnectStatus.IsOnline : DevConnectStatus.IsConnecting, ref objDevInfo);
                };

                SetupVideoList();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Lays the grid out again by the current live style and shows the first page.
        /// </summary>
        public void SetupVideoList()
        {
            SetupVideoListEx(1);
        }

        /// <summary>
        /// Lays the grid out again by the current live style and shows page nCurrentPageNo.
        /// </summary>
        public void SetupVideoListEx(int nCurrentPageNo)
        {
            try
            {
                _nFullScreenChan = 0;
                ShowVideoWndList(nCurrentPageNo);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows page nShowPageNo (from 1) of the live windows; a page past the last shows the
        /// last one.
        /// </summary>
        public void ShowVideoWndList(int nShowPageNo)
        {
            try
            {
                // The page cruise calls this from its worker thread.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => ShowVideoWndList(nShowPageNo)));
                    return;
                }

                GlobalDefines.CalcLiveShownPageInfos(IVYPublishDefines._nLiveVideoListStyle, out int nOnePageWndNums);
                GetTotalPages(nOnePageWndNums, out int nTotalPages);
                _nCurrentPageNo = Math.Max(1, Math.Min(nShowPageNo, nTotalPages));
                _nFullScreenChan = 0;

                CalcGridSize(IVYPublishDefines._nLiveVideoListStyle, nOnePageWndNums, out int nRows, out int nColumns);
                ResetGrid(nRows, nColumns);

                int nFirstChan = (_nCurrentPageNo - 1) * nOnePageWndNums + 1;
                for (int i = 0; i < nOnePageWndNums; i++)
                {
                    int nPlayerChan = nFirstChan + i;
                    if (nPlayerChan > IVYPublishDefines._nMaxLiveWnds)
                    {
                        break;
                    }

                    LiveWnd objLiveWnd = GetOrCreateLiveWnd(nPlayerChan);
                    Grid.SetRow(objLiveWnd, i / nColumns);
                    Grid.SetColumn(objLiveWnd, i % nColumns);
                    _objVideoGrid.Children.Add(objLiveWnd);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows the focused window alone over the whole grid, or the page again when a window
        /// already is in full screen.
        /// </summary>
        public void SwitchFullOrNormalScreen()
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(SwitchFullOrNormalScreen));
                    return;
                }

                int nFocusChan = LiveWndManager.GetLastFocusChan();
                if (nFocusChan <= 0)
                {
                    GlobalDefines.CalcLiveShownPageInfos(IVYPublishDefines._nLiveVideoListStyle, out int nOnePageWndNums);
                    nFocusChan = (_nCurrentPageNo - 1) * nOnePageWndNums + 1;
                }
                SwitchFullOrNormalScreen(nFocusChan);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Lets the live views' detection overlays be refreshed.
        /// </summary>
        public static void StartDetectWorker()
        {
            _bHasStartedDetectWorker = true;
        }

        /// <summary>
        /// Stops taking refresh signals for the detection overlays.
        /// </summary>
        public static void StopDetectWorker()
        {
            _bHasStartedDetectWorker = false;
        }

        /// <summary>
        /// Signals that a frame was analysed; dropped while the detect worker is stopped or a
        /// signal is already pending.
        /// </summary>
        public static void SetRefreshVideoSemaphore()
        {
            try
            {
                if (!_bHasStartedDetectWorker || _objVideoRfhedSemaphore.CurrentCount > 0)
                {
                    return;
                }
                _objVideoRfhedSemaphore.Release();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Drops the pending detection refresh, so no old result is drawn.
        /// </summary>
        public static void DisableAllDetectedUI()
        {
            try
            {
                while (_objVideoRfhedSemaphore.CurrentCount > 0)
                {
                    _objVideoRfhedSemaphore.Wait(0);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Rows and columns of a live style: "_RxCStyle" names its own; the others (L, M) use the
        /// smallest square that holds their windows.
        /// </summary>
        public static void CalcGridSize(VideoListStyle nLiveStyle, int nOnePageWndNums, out int nRows, out int nColumns)
        {
            nRows = 1;
            nColumns = 1;
            try
            {
                string[] arrParts = nLiveStyle.ToString().Trim('_').Replace("Style", "").Split('x');
                if (arrParts.Length == 2 && int.TryParse(arrParts[0], out int nR) && int.TryParse(arrParts[1], out int nC))
                {
                    nRows = nR;
                    nColumns = nC;
                    return;
                }

                nColumns = (int)Math.Ceiling(Math.Sqrt(Math.Max(1, nOnePageWndNums)));
                nRows = (int)Math.Ceiling(Math.Max(1, nOnePageWndNums) / (double)nColumns);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Pages needed to show all live windows, nOnePageWndNums on each (at least one).
        /// </summary>
        public static void GetTotalPages(int nOnePageWndNums, out int nTotalPages)
        {
            nTotalPages = 1;
            try
            {
                int nPerPage = Math.Max(1, nOnePageWndNums);
                nTotalPages = Math.Max(1, (IVYPublishDefines._nMaxLiveWnds + nPerPage - 1) / nPerPage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion public function

        #region private function

        private static LiveWnd GetLiveWnd(int nPlayerChan)
        {
            try
            {
                if (_objLiveVideoFreeGenList == null)
                {
                    return null;
                }
                _objLiveVideoFreeGenList._dicLiveWnds.TryGetValue(nPlayerChan, out LiveWnd objLiveWnd);
                return objLiveWnd;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Runs actOnLiveWnd on the UI thread for each window that plays the device channel.
        /// </summary>
        private static void ForEachLiveWndOf(DevInfoInPlayer objDevInfoInPlayer, Action<LiveWnd> actOnLiveWnd)
        {
            DevKeysInPlayer objKeys = DevInfoInPlayer.GetDevKeysInPlayer(in objDevInfoInPlayer);
            if (_objLiveVideoFreeGenList == null || objKeys == null)
            {
                return;
            }
            _objLiveVideoFreeGenList.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (LiveWnd objLiveWnd in _objLiveVideoFreeGenList._dicLiveWnds.Values)
                {
                    DevKeysInPlayer objWndKeys = DevInfoInPlayer.GetDevKeysInPlayer(objLiveWnd._DevInfoInPlayer);
                    if (objWndKeys?._sDevUniqueKey == objKeys._sDevUniqueKey && objWndKeys._nDevChannel == objKeys._nDevChannel)
                    {
                        actOnLiveWnd(objLiveWnd);
                    }
                }
            }));
        }

        private LiveWnd GetOrCreateLiveWnd(int nPlayerChan)
        {
            if (!_dicLiveWnds.TryGetValue(nPlayerChan, out LiveWnd objLiveWnd))
            {
                objLiveWnd = new LiveWnd(nPlayerChan);
                objLiveWnd.HandleSwitchFullOrNormalScreenFun = objWnd => SwitchFullOrNormalScreen(objWnd._PlayerChan);
                _dicLiveWnds[nPlayerChan] = objLiveWnd;
            }
            return objLiveWnd;
        }

        private void ResetGrid(int nRows, int nColumns)
        {
            _objVideoGrid.Children.Clear();
            _objVideoGrid.RowDefinitions.Clear();
            _objVideoGrid.ColumnDefinitions.Clear();
            for (int i = 0; i < nRows; i++)
            {
                _objVideoGrid.RowDefinitions.Add(new RowDefinition());
            }
            for (int i = 0; i < nColumns; i++)
            {
                _objVideoGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        private void SwitchFullOrNormalScreen(int nPlayerChan)
        {
            try
            {
                if (_nFullScreenChan > 0)
                {
                    ShowVideoWndList(_nCurrentPageNo);
                    return;
                }

                LiveWnd objLiveWnd = GetOrCreateLiveWnd(nPlayerChan);
                ResetGrid(1, 1);
                Grid.SetRow(objLiveWnd, 0);
                Grid.SetColumn(objLiveWnd, 0);
                _objVideoGrid.Children.Add(objLiveWnd);
                _nFullScreenChan = nPlayerChan;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private static void HandleSetFocusLine(int nPlayerChan, bool bIsFocus)
        {
            try
            {
                GetLiveWnd(nPlayerChan)?.SetFocusLine(bIsFocus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Plays a device in its window (_nPlayerChan), else in the focused window, else in the
        /// first empty one; closing or deleting the device stops the windows it plays in.
        /// </summary>
        private static void HandlePlayLiveDirectly(ref DevInfoInPlayer objDevInfoInPlayer, VMSTaskType nVMSTaskType)
        {
            try
            {
                if (_objLiveVideoFreeGenList == null || objDevInfoInPlayer == null)
                {
                    return;
                }

                if (nVMSTaskType == VMSTaskType.PreCloseVideoTask || nVMSTaskType == VMSTaskType.DevDeleteTask)
                {
                    // A close stops the device channel; a delete stops every channel of the device.
                    DevKeysInPlayer objKeys = DevInfoInPlayer.GetDevKeysInPlayer(in objDevInfoInPlayer);
                    _objLiveVideoFreeGenList.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (LiveWnd objLiveWnd in _objLiveVideoFreeGenList._dicLiveWnds.Values)
                        {
                            DevKeysInPlayer objWndKeys = DevInfoInPlayer.GetDevKeysInPlayer(objLiveWnd._DevInfoInPlayer);
                            if (objKeys != null && objWndKeys?._sDevUniqueKey == objKeys._sDevUniqueKey
                                && (nVMSTaskType == VMSTaskType.DevDeleteTask || objWndKeys._nDevChannel == objKeys._nDevChannel))
                            {
                                objLiveWnd.StopLive();
                            }
                        }
                    }));
                    return;
                }

                int nPlayerChan = objDevInfoInPlayer._nPlayerChan;
                if (nPlayerChan <= 0)
                {
                    nPlayerChan = LiveWndManager.GetLastFocusChan();
                }
                if (nPlayerChan <= 0)
                {
                    for (int i = 1; i <= IVYPublishDefines._nMaxLiveWnds; i++)
                    {
                        if (GetLiveWnd(i)?._DevInfoInPlayer == null)
                        {
                            nPlayerChan = i;
                            break;
                        }
                    }
                }
                if (nPlayerChan <= 0 || nPlayerChan > IVYPublishDefines._nMaxLiveWnds)
                {
                    return;
                }

                DevInfoInPlayer objToPlay = objDevInfoInPlayer;
                int nChan = nPlayerChan;
                _objLiveVideoFreeGenList.Dispatcher.Invoke(new Action(() =>
                {
                    _objLiveVideoFreeGenList.GetOrCreateLiveWnd(nChan).PlayLive(ref objToPlay);
                }));
                LogHelper.WriteLog($"Live play at window {nPlayerChan} ({nVMSTaskType})");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Starts or stops (bIsStopOnly) recording the live stream of a device to a local file; the
        /// stop flag comes last, as the callers pass it and ILiveWnd.HandleRecordInLive names it.
        /// </summary>
        private static void HandleRecordLive(ref DevInfoInPlayer objDevInfoInPlayer, RecordType nRecordType, bool bIsAutoRecordMode, bool bIsStopOnly)
        {
            try
            {
                DevKeysInPlayer objDevKeysInPlayer = DevInfoInPlayer.GetDevKeysInPlayer(in objDevInfoInPlayer);
                if (objDevKeysInPlayer == null)
                {
                    return;
                }

                DeviceInfo objDevice = DeviceInfosModule.FindDevice(objDevKeysInPlayer._sDevUniqueKey);
                if (!DeviceInfo.CheckDevInfoNotNull(ref objDevice, false))
                {
                    return;
                }
                bool bIsIPC = objDevice._objBaseInfos._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC;

                int nRet = bIsStopOnly
                    ? DeviceRecordManager.StopRecord(ref objDevKeysInPlayer, nRecordType, bIsIPC, out _, out _)
                    : DeviceRecordManager.StartRecord(ref objDevKeysInPlayer, nRecordType, bIsIPC);
                LogHelper.WriteLog($"Live {(bIsStopOnly ? "stop" : "start")} {nRecordType} record (auto {bIsAutoRecordMode}): {nRet}");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows a device's connection state on the window it plays in.
        /// </summary>
        private static void HandleSetDevConnectStatus(DevConnectStatus nDevConnectStatus, ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                if (_objLiveVideoFreeGenList == null || objDevInfoInPlayer == null)
                {
                    return;
                }
                int nPlayerChan = objDevInfoInPlayer._nPlayerChan;
                _objLiveVideoFreeGenList.Dispatcher.BeginInvoke(new Action(() =>
                {
                    GetLiveWnd(nPlayerChan)?.SetDevConnectStatus(nDevConnectStatus);
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Asks the player of a device to save its next key frame as a picture in the screenshot
        /// folder; false when the device does not play.
        /// </summary>
        private static bool HandleDoSnapShot(ref DevInfoInPlayer objDevInfoInPlayer, int nMaxDelayMillsecs)
        {
            try
            {
                DevKeysInPlayer objDevKeysInPlayer = DevInfoInPlayer.GetDevKeysInPlayer(in objDevInfoInPlayer);
                if (objDevKeysInPlayer == null)
                {
                    return false;
                }

                string sPicName = VMSFileHelper.GetSnapFileFullName(true, objDevKeysInPlayer._sDevUniqueKey,
                    objDevKeysInPlayer._nDevChannel, false, out string sPicPath);
                if (string.IsNullOrEmpty(sPicName))
                {
                    return false;
                }

                PlayerExCmdParams objPlayerExCmdParams = new PlayerExCmdParams()
                {
                    bIsSaveOneKeyFrameToPic = true,
                    sThumbnailName = "",
                    sPicName = sPicName,
                    bIsPopupNotifyMsg = true
                };
                return LivePlayerManager.OperateLivePlayerExCmd(PlayerOperateType._ExIptCmd, ref objDevInfoInPlayer,
                    ref objPlayerExCmdParams) == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        #endregion private function
    }
}

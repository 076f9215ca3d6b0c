/*
 * Hosts four playback panes in a 2x2 grid plus an AI detection overlay, switches between a single
 * enlarged pane and the four-pane layout, routes audio to one channel, and runs a background loop
 * that feeds captured frames to the overlay. Static entry points reach the one registered instance
 * through _objPlaybackVideoList and return early while it is null. StartDetectWorker builds a
 * BackgroundWorker running HandleAIFaceThreadWork, and each pass of that loop waits on
 * _objVideoRfhedSemaphore, which SetRefreshVideoSemaphore releases. The loop then captures the
 * controller grid as a gray bitmap on the UI thread and hands it to the overlay, raising the
 * overlay's z-order while detecting and lowering it otherwise. Each method catches its own
 * exceptions and passes them to ExceptionHelper.ExceptionParser instead of rethrowing.
 */
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TaskDispatcher = CynoNia.Model.TaskDispatcher;

namespace EvraVia.Views
{
    /// <summary>
    /// PlaybackVideoList.xaml 的交互逻辑
    /// </summary>
    public partial class PlaybackVideoList : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Set by the constructor once InitializeComponent succeeds, so static callers reach the
        /// most recently built instance.
        /// </summary>
        public static PlaybackVideoList _objPlaybackVideoList;
        /// <summary>
        /// Keeps InitView to one run, so the panes are not added to their containers a second time
        /// if Loaded fires again.
        /// </summary>
        private bool _bIsInited;
        /// <summary>
        /// True while one pane fills the whole grid; HandlePlaybackDbClick toggles or forces it.
        /// </summary>
        private bool _bIsOneGridStyle;
        /// <summary>
        /// Static, set after the detection worker is initialised and cleared on stop;
        /// HandleSetRefreshVideoSemaphore releases the semaphore only while it is true.
        /// </summary>
        private static bool _bHasInitedBkgWorker;
        /// <summary>
        /// Created as Semaphore(0, 1): it starts unsignalled and holds at most one count. A Release
        /// when the count is already 1 throws SemaphoreFullException, which the catch in
        /// HandleSetRefreshVideoSemaphore logs.
        /// </summary>
        private System.Threading.Semaphore _objVideoRfhedSemaphore;
        /// <summary>
        /// Static worker that runs HandleAIFaceThreadWork; HandleStopDetectWorker and application
        /// shutdown cancel it.
        /// </summary>
        private static System.ComponentModel.BackgroundWorker _objAIBkgDetector;
        /// <summary>
        /// Assigned by the worker thread through CheckMainModuleCanProceed; until then it is null
        /// and HandleSetRefreshVideoSemaphore does nothing.
        /// </summary>
        private EvraVia.ViewsModule.MainWindowModule _objMainWindowModule;
        /// <summary>
        /// The four playback panes (channels 1 to 4).
        /// </summary>
        private EvraVia.Views.PlayerWnd.PlaybackWnd _objPlaybackWnd1;
        private EvraVia.Views.PlayerWnd.PlaybackWnd _objPlaybackWnd2;
        private EvraVia.Views.PlayerWnd.PlaybackWnd _objPlaybackWnd3;
        private EvraVia.Views.PlayerWnd.PlaybackWnd _objPlaybackWnd4;
        /// <summary>
        /// AI detection overlay of the playback grid.
        /// </summary>
        private EvraVia.Views.DIYViews.AI.AIDetectionView _objAIDetectionView;

        /// <summary>
        /// The panes and the overlay are built before InitializeComponent, so the fields exist even
        /// if the XAML load throws. Each pane gets its channel number 1 to 4.
        /// </summary>
        public PlaybackVideoList()
        {
            _objPlaybackWnd1 = new EvraVia.Views.PlayerWnd.PlaybackWnd(1);
            _objPlaybackWnd2 = new EvraVia.Views.PlayerWnd.PlaybackWnd(2);
            _objPlaybackWnd3 = new EvraVia.Views.PlayerWnd.PlaybackWnd(3);
            _objPlaybackWnd4 = new EvraVia.Views.PlayerWnd.PlaybackWnd(4);

            _objAIDetectionView = new EvraVia.Views.DIYViews.AI.AIDetectionView(CynoNia.Defines.ToolBarType.PlaybackBar);

            try
            {
                InitializeComponent();
                // Registration comes after InitializeComponent, so a failed load leaves the static
                // reference unchanged.
                _objPlaybackVideoList = this;
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Called from HandleLoaded; places the panes inside their XAML containers and registers
        /// them with PlaybackWndManager.
        /// </summary>
        private void InitView()
        {
            try
            {
                if (_bIsInited)
                    return;

                _bIsInited = true;

                // The semaphore is created lazily here, so refresh signals before the first Loaded
                // are ignored.
                if (_objVideoRfhedSemaphore == null)
                    _objVideoRfhedSemaphore = new System.Threading.Semaphore(0, 1);

                // Each pane goes into its own container; the containers, not the panes, are later
                // moved around the 2x2 grid.
                PlaybackPlay1.Children.Add(_objPlaybackWnd1);
                PlaybackPlay2.Children.Add(_objPlaybackWnd2);
                PlaybackPlay3.Children.Add(_objPlaybackWnd3);
                PlaybackPlay4.Children.Add(_objPlaybackWnd4);

                // Each pane sits at row 0, column 0 of its container; HandlePlaybackDbClick and
                // ResetPlaybackWndsLocation position the containers.
                Grid.SetColumn(_objPlaybackWnd1, 0);
                Grid.SetRow(_objPlaybackWnd1, 0);
                Grid.SetColumn(_objPlaybackWnd2, 0);
                Grid.SetRow(_objPlaybackWnd2, 0);
                Grid.SetColumn(_objPlaybackWnd3, 0);
                Grid.SetRow(_objPlaybackWnd3, 0);
                Grid.SetColumn(_objPlaybackWnd4, 0);
                Grid.SetRow(_objPlaybackWnd4, 0);

                // Hands the four panes to PlaybackWndManager, whose GetCurrentFocusChan later
                // picks the pane to enlarge.
                EvraVia.ViewsModule.PlayerWndManager.PlaybackWndManager.IniteModule(ref _objPlaybackWnd1,
                    ref _objPlaybackWnd2, ref _objPlaybackWnd3, ref _objPlaybackWnd4);

                if (_objAIDetectionView != null)
                    AIDetectionGrid.Children.Add(_objAIDetectionView);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Acts only while the playback toolbar is active, so the detector UI of another toolbar is
        /// left alone.
        /// </summary>
        internal static void DisableAllDetectedUI()
        {
            try
            {
                if (_objPlaybackVideoList == null ||
                    _objPlaybackVideoList._objAIDetectionView == null ||
                    _objPlaybackVideoList._objMainWindowModule._ToolBarType !=
                    CynoNia.Defines.ToolBarType.PlaybackBar)
                    return;

                _objPlaybackVideoList._objAIDetectionView.DisableAllDetectorUI();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Forwards to the overlay when both the instance and its overlay exist.
        /// </summary>
        internal static void ResetAISemaphore()
        {
            try
            {
                if (_objPlaybackVideoList == null || _objPlaybackVideoList._objAIDetectionView == null)
                    return;

                _objPlaybackVideoList._objAIDetectionView.ResetAISemaphore();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Requires the face-recognition helper to be initialised. The overlay's own worker is
        /// started before the main-module check, so it can run even when the background worker is
        /// not created.
        /// </summary>
        private void HandleStartAIBkgWorker()
        {
            try
            {
                if (!EvraVia.Model.AIDetect.AIFaceRecognizeHelper._bIsInitHelper || _objAIDetectionView == null) return;

                _objAIDetectionView.StartDetectWorker();

                if (!EvraVia.ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out var objMainModule))
                    return;

                if (objMainModule == null)
                    return;

                // The static field is passed by ref so the helper can store the worker in it;
                // HandleAIFaceThreadWork becomes the work delegate.
                CynoNia.Model.TaskDispatcher.WorkerBaseDispatcher.InitBackgroundWorker(HandleAIFaceThreadWork,
                    null, null, ref _objAIBkgDetector);
                // Opens HandleSetRefreshVideoSemaphore so refresh signals start reaching the loop.
                _bHasInitedBkgWorker = true;
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Cancellation is cooperative: the loop sees CancellationPending only at the top of its
        /// next pass, which can take up to a 1000 ms wait plus a 1000 ms sleep.
        /// </summary>
        public void HandleStopDetectWorker()
        {
            try
            {
                _objAIDetectionView?.StopDetectWorker();
                _objAIBkgDetector?.CancelAsync();
                _bHasInitedBkgWorker = false;

                // The flag starts true, so SetAIDetectionIndex(true, …) always restores the order:
                // overlay lowered, controller grid raised.
                var bFirst = true;
                var bIsUsedForStream = true;
                SetAIDetectionIndex(bFirst, ref bIsUsedForStream);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        public static void StartDetectWorker()
        {
            try
            {
                if (_objPlaybackVideoList == null)
                    return;

                _objPlaybackVideoList.HandleStartAIBkgWorker();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        public static void StopDetectWorker()
        {
            try
            {
                if (_objPlaybackVideoList == null)
                    return;

                _objPlaybackVideoList.HandleStopDetectWorker();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        public static void SetRefreshVideoSemaphore()
        {
            try
            {
                if (_objPlaybackVideoList == null)
                    return;

                _objPlaybackVideoList.HandleSetRefreshVideoSemaphore();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Signals only when the semaphore exists, the worker is initialised, the main module is
        /// known and the playback toolbar is active; otherwise refresh events are dropped.
        /// </summary>
        private void HandleSetRefreshVideoSemaphore()
        {
            try
            {
                if (_objVideoRfhedSemaphore == null) return;
                if (!_bHasInitedBkgWorker) return;

                if (_objMainWindowModule == null ||
                    _objMainWindowModule._ToolBarType != ToolBarType.PlaybackBar) return;
                _objVideoRfhedSemaphore.Release();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It overwrites _objMainWindowModule and keeps looping until
        /// cancellation or _IsQuitVMS.
        /// </summary>
        private void HandleAIFaceThreadWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (_objAIBkgDetector == null) return;
                if (!EvraVia.ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out _objMainWindowModule) ||
                    _objMainWindowModule == null)
                    return;

                if (!CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(
                        out var objLiveCtrlViewModule) || objLiveCtrlViewModule == null)
                    return;

                // The success result is not checked here; the module is read inside the loop's try
                // block.
                EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.
                    GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule);

                var bIsUsingAIModeUI = false;
                // Releases the semaphore once up front so the first WaitOne returns at once
                // instead of waiting for a frame refresh.
                HandleSetRefreshVideoSemaphore();

                while (!_objAIBkgDetector.CancellationPending)
                {
                    if (_objMainWindowModule._IsQuitVMS)
                        break;

                    try
                    {
                        // If the grid, overlay or module is missing, the toolbar is not playback,
                        // no stream is decoded, AI mode is OFF or a cloud recording is playing,
                        // the normal z-order is restored and the pass is skipped. The finally
                        // block still runs: after the restore the flag is false, so the loop
                        // sleeps 1000 ms.
                        if (PlayBackControlerGrid == null ||
                            _objAIDetectionView == null ||
                            _objMainWindowModule == null ||
                            _objMainWindowModule._ToolBarType != CynoNia.Defines.ToolBarType.PlaybackBar ||
                            !_objMainWindowModule._HasDecodedStream ||
                            objLiveCtrlViewModule._AIDetectMode == CynoNia.Defines.AIDetectMode.OFF ||
                            objPlaybackUICtrlModule._PlaybackPathTypeInPlaying ==
                            CynoNia.Defines.PlaybackPathType.CloudPath)
                        {
                            var firstClear = true;
                            SetAIDetectionIndex(firstClear, ref bIsUsingAIModeUI);
                            continue;
                        }
                        else
                        {
                            // Waits up to 1000 ms for a refresh signal; on timeout the pass ends
                            // without capturing a frame.
                            if (!_objVideoRfhedSemaphore.WaitOne(1000))
                                continue;
                            HandleAIDetectInPb(ref _objMainWindowModule, ref objLiveCtrlViewModule,
                                ref bIsUsingAIModeUI);
                        }
                    }
                    catch (Exception exception)
                    {
                        CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
                    }
                    finally
                    {
                        try
                        {
                            // Pacing: in detection mode with AI on, there is no sleep, so the loop
                            // is paced by the semaphore. Otherwise, or when AI mode has just been
                            // turned OFF, it sleeps 1000 ms.
                            if (bIsUsingAIModeUI)
                            {
                                if (objLiveCtrlViewModule._AIDetectMode == CynoNia.Defines.AIDetectMode.OFF)
                                    System.Threading.Thread.Sleep(1000);
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                        catch (Exception exception)
                        {
                            CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// The first argument picks the target: true means controller grid on top, false means
        /// overlay on top. The ref flag records the current state, so z-order calls happen only on
        /// a change. For example, with the flag false, a call with false sets it true and raises
        /// the overlay, and a repeated identical call does nothing.
        /// </summary>
        private void SetAIDetectionIndex(bool bHasSetedAIModeUI, ref bool bIsSetedAIModeUI)
        {
            try
            {
                if (bHasSetedAIModeUI)
                {
                    if (bIsSetedAIModeUI)
                    {
                        bIsSetedAIModeUI = false;
                        CynoNia.Model.Wins.DialogHelper.RefreshUIZindex(AIDetectionGrid, false);
                        CynoNia.Model.Wins.DialogHelper.RefreshUIZindex(PlayBackControlerGrid, true);
                    }
                }
                else
                {
                    if (!bIsSetedAIModeUI)
                    {
                        bIsSetedAIModeUI = true;
                        CynoNia.Model.Wins.DialogHelper.RefreshUIZindex(AIDetectionGrid, true);
                        CynoNia.Model.Wins.DialogHelper.RefreshUIZindex(PlayBackControlerGrid, false);
                    }
                }
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Raises the overlay, then captures a frame. It returns true whenever the z-order step
        /// completes, even when no bitmap is obtained.
        /// </summary>
        private bool HandleAIDetectInPb(ref EvraVia.ViewsModule.MainWindowModule objMainModule,
            ref CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule objLiveCtrlViewModule, ref bool bIsUsingAIModeUI)
        {
            var bResult = false;

            try
            {
                var bUnSetedAIMode = false;
                SetAIDetectionIndex(bUnSetedAIMode, ref bIsUsingAIModeUI);

                bResult = true;

                System.Drawing.Bitmap objVideoBitmap = null;

                // Dispatcher.Invoke runs the capture synchronously on the UI thread, blocking this
                // worker thread until the bitmap is taken.
                PlayBackControlerGrid.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        objVideoBitmap =
                            CynoNia.Model.Wins.DialogHelper.CaptureGrayBitmap(PlayBackControlerGrid, 0, 0, 0, 0);
                    }
                    catch (Exception exception)
                    {
                        CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
                    }
                });

                // The bitmap is null when the capture threw or returned nothing; in that case no
                // frame is passed on.
                if (objVideoBitmap == null)
                    return bResult;
                _objAIDetectionView.SetAboutToAnalysisBitmap(objVideoBitmap);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }

            return bResult;
        }

        /// <summary>
        ///     On window loaded
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitView();

                HandlePlaybackDbClick();

                // Cancels the worker when the UI dispatcher shuts down, so the loop ends at its
                // next pass.
                this.Dispatcher.ShutdownStarted += (objSender, objEventArgs) =>
                {
                    _objAIBkgDetector?.CancelAsync();
                };
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Applies the same flag to all four panes.
        /// </summary>
        public static void SetNoSupportVoiceMode(bool bIsNoSupportVoice)
        {
            try
            {
                _objPlaybackVideoList._objPlaybackWnd1.HandleSetNoSupportMode(bIsNoSupportVoice);
                _objPlaybackVideoList._objPlaybackWnd2.HandleSetNoSupportMode(bIsNoSupportVoice);
                _objPlaybackVideoList._objPlaybackWnd3.HandleSetNoSupportMode(bIsNoSupportVoice);
                _objPlaybackVideoList._objPlaybackWnd4.HandleSetNoSupportMode(bIsNoSupportVoice);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Channels outside 1 to 4 are ignored. Opening gives sound to exactly one pane: for
        /// nPlayerChan 3, pane 3 gets true and panes 1, 2 and 4 get false. Closing mutes only the
        /// named pane and leaves the others as they are.
        /// </summary>
        public static void SetMediaElementVolume(int nPlayerChan, bool bIsOpenVolume)
        {
            try
            {
                if (_objPlaybackVideoList == null)
                    return;

                if (nPlayerChan > 4 || nPlayerChan < 1)
                    return;

                if (bIsOpenVolume)
                {
                    _objPlaybackVideoList._objPlaybackWnd1.SetMediaElementVolume(nPlayerChan == 1);
                    _objPlaybackVideoList._objPlaybackWnd2.SetMediaElementVolume(nPlayerChan == 2);
                    _objPlaybackVideoList._objPlaybackWnd3.SetMediaElementVolume(nPlayerChan == 3);
                    _objPlaybackVideoList._objPlaybackWnd4.SetMediaElementVolume(nPlayerChan == 4);
                }
                else
                {
                    switch (nPlayerChan)
                    {
                        case 1:
                            _objPlaybackVideoList._objPlaybackWnd1.SetMediaElementVolume(false);
                            break;
                        case 2:
                            _objPlaybackVideoList._objPlaybackWnd2.SetMediaElementVolume(false);
                            break;
                        case 3:
                            _objPlaybackVideoList._objPlaybackWnd3.SetMediaElementVolume(false);
                            break;
                        case 4:
                            _objPlaybackVideoList._objPlaybackWnd4.SetMediaElementVolume(false);
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Uses the default bIsMultiWndStyle of false, so each call toggles between one pane and
        /// four.
        /// </summary>
        public static void SwitchPlaybackStyle()
        {
            try
            {
                if (_objPlaybackVideoList == null)
                    return;

                _objPlaybackVideoList.HandlePlaybackDbClick();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        ///     On playback double-click
        /// </summary>
        public void HandlePlaybackDbClick(bool bIsMultiWndStyle = false)
        {
            try
            {
                if (!EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.
                    GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule))
                    return;

                var iCurrentFocusPlaybackWnd = 1;
                if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.LocalPath ||
                    objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.DOWNLOAD_VIDEO)
                {
                    iCurrentFocusPlaybackWnd = 1;
                    _bIsOneGridStyle = true;
                }
                else
                {
                    iCurrentFocusPlaybackWnd = EvraVia.ViewsModule.PlayerWndManager.PlaybackWndManager.GetCurrentFocusChan();
                    if (iCurrentFocusPlaybackWnd > 4 || iCurrentFocusPlaybackWnd < 1)
                        return;

                    // With bIsMultiWndStyle false this toggles: false becomes true, giving a
                    // single pane. With it true, the four-pane layout is forced whatever the
                    // current state.
                    _bIsOneGridStyle = !bIsMultiWndStyle && !_bIsOneGridStyle;
                }
                // Only the focused container stays visible. Inside this branch _bIsOneGridStyle is
                // true, so every ternary picks row 0, column 0 and a span of 2 by 2, filling the
                // grid.
                if (_bIsOneGridStyle)
                {
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay1, iCurrentFocusPlaybackWnd == 1);
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay2, iCurrentFocusPlaybackWnd == 2);
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay3, iCurrentFocusPlaybackWnd == 3);
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay4, iCurrentFocusPlaybackWnd == 4);

                    switch (iCurrentFocusPlaybackWnd)
                    {
                        case 1:
                            Grid.SetRow(PlaybackPlay1,0);
                            Grid.SetColumn(PlaybackPlay1,0);
                            Grid.SetRowSpan(PlaybackPlay1, _bIsOneGridStyle ? 2 : 1);
                            Grid.SetColumnSpan(PlaybackPlay1, _bIsOneGridStyle ? 2 : 1);
                            break;
                        case 2:
                            Grid.SetRow(PlaybackPlay2,0);
                            Grid.SetColumn(PlaybackPlay2,_bIsOneGridStyle ? 0 : 1);
                            Grid.SetRowSpan(PlaybackPlay2,_bIsOneGridStyle ? 2 : 1);
                            Grid.SetColumnSpan(PlaybackPlay2,_bIsOneGridStyle ? 2 : 1);
                            break;
                        case 3:
                            Grid.SetRow(PlaybackPlay3,_bIsOneGridStyle ? 0 : 1);
                            Grid.SetColumn(PlaybackPlay3,0);
                            Grid.SetRowSpan(PlaybackPlay3, _bIsOneGridStyle ? 2 : 1);
                            Grid.SetColumnSpan(PlaybackPlay3,_bIsOneGridStyle ? 2 : 1);
                            break;
                        case 4:
                            Grid.SetRow(PlaybackPlay4,_bIsOneGridStyle ? 0 : 1);
                            Grid.SetColumn(PlaybackPlay4, _bIsOneGridStyle ? 0 : 1);
                            Grid.SetRowSpan(PlaybackPlay4, _bIsOneGridStyle ? 2 : 1);
                            Grid.SetColumnSpan(PlaybackPlay4, _bIsOneGridStyle ? 2 : 1);
                            break;
                    }
                }
                else
                {
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay1, true);
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay2, true);
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay3, true);
                    CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(PlaybackPlay4, true);

                    // Four-pane mode shows every container and returns each one to its home cell.
                    ResetPlaybackWndsLocation();
                }

                // Runs after either layout, resetting each pane's connection status.
                ResetPlaybackWndsStyle();
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        public static void SetPlayerDeviceViewKeys(ref CynoNia.Defines.DeviceViewKeys objDeviceViewKeys)
        {
            try
            {
                if (_objPlaybackVideoList == null)
                    return;

                _objPlaybackVideoList.HandleSetPlayerDeviceViewKeys(ref objDeviceViewKeys);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser (false, ref exception);
            }
        }

        /// <summary>
        /// Only pane 1 receives the device keys.
        /// </summary>
        public void HandleSetPlayerDeviceViewKeys(ref CynoNia.Defines.DeviceViewKeys objDeviceViewKeys)
        {
            try
            {
                _objPlaybackWnd1.SetPlayerKey(objDeviceViewKeys);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser (false, ref exception);
            }
        }

        /// <summary>
        /// Sets each of the four panes to DevConnectStatus.NoneSet.
        /// </summary>
        private void ResetPlaybackWndsStyle()
        {
            try
            {
                _objPlaybackWnd1.SetDevConnectStatus(DevConnectStatus.NoneSet);
                _objPlaybackWnd2.SetDevConnectStatus(DevConnectStatus.NoneSet);
                _objPlaybackWnd3.SetDevConnectStatus(DevConnectStatus.NoneSet);
                _objPlaybackWnd4.SetDevConnectStatus(DevConnectStatus.NoneSet);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false,ref exception);
            }
        }

        /// <summary>
        /// Home cells with no spanning: 1 top-left, 2 top-right, 3 bottom-left, 4 bottom-right.
        /// This undoes the 2x2 span set for single-pane mode.
        /// </summary>
        private void ResetPlaybackWndsLocation()
        {
            try
            {
                Grid.SetRow(PlaybackPlay1, 0);
                Grid.SetColumn(PlaybackPlay1, 0);
                Grid.SetRowSpan(PlaybackPlay1, 1);
                Grid.SetColumnSpan(PlaybackPlay1, 1);

                Grid.SetRow(PlaybackPlay2, 0);
                Grid.SetColumn(PlaybackPlay2, 1);
                Grid.SetRowSpan(PlaybackPlay2, 1);
                Grid.SetColumnSpan(PlaybackPlay2, 1);

                Grid.SetRow(PlaybackPlay3, 1);
                Grid.SetColumn(PlaybackPlay3, 0);
                Grid.SetRowSpan(PlaybackPlay3, 1);
                Grid.SetColumnSpan(PlaybackPlay3, 1);

                Grid.SetRow(PlaybackPlay4, 1);
                Grid.SetColumn(PlaybackPlay4, 1);
                Grid.SetRowSpan(PlaybackPlay4, 1);
                Grid.SetColumnSpan(PlaybackPlay4, 1);
            }
            catch (Exception exception)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }
    }
}


/*
 * Drives one playback pane. A BackgroundWorker started by PushStartTask or by a seek runs
 * HandlePlaybackWorkerTask, which takes one of two paths: it polls a VLC player for local and
 * cloud record files, or it pulls device audio and video frames into a D3DPlayerHelper. On the
 * device path, separate queued video and audio loops drain the stored frames, pace themselves from
 * frame PTS values, and pause or resume the device when the buffered count crosses a high or low
 * mark. New-play and seek commands run on a command queue under the writer side of
 * _objPlayOrSeekTaskLock, while the fetch loop's end-of-record checks take the reader side. Flags
 * in _objPlaybackState, _objSeekToTimeParams and _objPlayingCtrlFlags are how these threads
 * coordinate, and methods hand caught exceptions to ExceptionHelper so one failing step does not
 * end a loop.
 */
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;

using CyvaRia.Model.Device;
using CyvaRia.Model.Device.Child;
using CyvaRia.Model.FileRelated;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.StreamPlayer;
using CyvaRia.StreamPlayer.PlaybackWndHelper;

using EvraVia.Views.MainWindowSplitDesign;
using EvraVia.ViewsModule;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.Defines;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.PlayerWndManager;
using VMSDatabase.Model.Database;
using IVYCommonHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Vlc.DotNet.Core;

namespace EvraVia.Views.PlayerWnd
{
    /// <summary>
    /// PlaybackWnd.xaml 的交互逻辑
    /// </summary>
    public partial class PlaybackWnd : UserControl
    {
        #region LayerScreenVoiceMode

        /// <summary>
        /// Applies a volume to the VLC player used for local and cloud records.
        /// SetMediaElementVolume calls it with 0.001 for muted and 1.0 for open. Nothing happens
        /// until InitVLCPlayer has created _objVLCPlayerModule, so an early call is silently
        /// ignored rather than queued.
        /// </summary>
        private void HandleSetLocalAudioVolume(double nVolume)
        {
            try
            {
                if (_objVLCPlayerModule != null)
                {
                    VLCPlayerModule.SetVoiceVolume(ref _objVLCPlayerModule, ref VLCMediaItem, nVolume);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }


        #endregion


        #region WindowsForm

        /// <summary>
        /// Hooked to the host window's Closed event in HandleLoaded. It sets both quit flags and
        /// cancels the worker before VLC is torn down, so every playback loop sees the quit state
        /// on its next IsAVThreadCanProceed check. The playing state returned by
        /// StopPlaybackThreadWorker is not needed here.
        /// </summary>
        private void HandleShutDown(object sender, EventArgs e)
        {
            try
            {
                bool bIsPlaying;
                StopPlaybackThreadWorker(out bIsPlaying, true);
                // UninitVLCPlayer returns early unless the pane was loaded, so a window closed
                // before HandleLoaded ran does not touch VLC.
                UninitVLCPlayer();
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }
        #endregion

        #region CallByPublicFunctions


        /// <summary>
        /// _nMaxFrameNum and _nMinFrameNum are the high and low marks on the number of frames
        /// buffered in the D3D player. PlayOneVideoStream pauses the device at 10240 or more and
        /// resumes it at 100 or fewer. _nMinFrameNum is also reused as a 100 ms sleep after a new
        /// open and after cloud speed commands.
        /// </summary>
        private const int _nMaxFrameNum = 10240;
        /// <summary>
        /// 帧数小于 _nMinFrameNum 选择解码
        /// </summary>
        private const int _nMinFrameNum = 100;
        /// <summary>
        /// Base frame counts that CalcAVSpeedInfos scales by the play speed into the two static
        /// BySpeed fields. With both bases at zero, the scaled values are zero at any speed, and
        /// they are only ever trimmed downward afterwards.
        /// </summary>
        private const int _nMinBeginWaitFrame = 0;
        private const int _nMinBeginPlayFrame = 0;
        /// <summary>
        /// Sentinel count that nStoredStreamCounter starts with. If the D3D player never writes a
        /// real count, the value stays equal to this, and callers skip both the waiting-progress
        /// update and the pause or resume thresholds.
        /// </summary>
        private const int _nInitedFrameCount = 0x00ffffff;
        /// <summary>
        /// These are static, so every PlaybackWnd instance shares the two values, and whichever
        /// pane last ran CalcAVSpeedInfos sets them for all panes.
        /// </summary>
        private static int _nMinBeginWaitFrameBySpeed;
        private static int _nMinBeginPlayFrameBySpeed;

        /// <summary>
        /// Set once a stream shows usable timestamps. For audio, CheckNPlayAudio sets it after
        /// seeing a nonzero PTS and a nonzero interval. For video, SearchNearestRecordToPlay sets
        /// it for cloud SDK records and for foreign-SDK .mp4 files. These flags choose between
        /// PTS-based pacing and the fixed 55 ms fallback.
        /// </summary>
        private bool _bHasAudioPTS;
        private bool _bHasVideoPTS;
        /// <summary>
        /// Set when the user exits the dormant timer and at playback exit; cleared by the replay
        /// action. It is passed by reference into DeviceHelper's battery timer task.
        /// </summary>
        private bool _bIsUserExitDomainTimer;
        /// <summary>
        /// Retry counters passed by reference to the AVStreamParams sync checks.
        /// StartAVStreamPlayTask zeroes both whenever it starts new play tasks.
        /// </summary>
        private int _nAudioSyncTryCount;
        private int _nVideoSyncTryCount;
        /// <summary>
        /// PTS of the last video frame and the last audio frame played, written by the D3D player
        /// calls. The two threads compare them to decide whether one side should catch up.
        /// StartAVStreamPlayTask resets both to zero.
        /// </summary>
        private UInt64 _nCurrentVideoFramePTS = 0;
        private UInt64 _nCurrentAudioFramePTS = 0;
        /// <summary>
        /// Absolute PTS difference between consecutive audio frames. CalcAudioIntervalNSleep uses
        /// it as the audio pacing delay. It is forced to 5 when audio must catch up with video.
        /// </summary>
        private UInt64 _nAudioPTSInterval = 0;

        /// <summary>
        /// Stores device frames, renders video and plays audio. It is created lazily by
        /// ResetD3DPlayer, and it is cleared or reset only while _objD3DPlayerLock is held.
        /// </summary>
        private D3DPlayerHelper _objD3DPlayerHelper = null;

        /// <summary>
        /// Single-task queues for the video play loop, play/seek commands, the audio play loop and
        /// the low-power battery timer. Each is passed by ref to ThreadQueueCommonLazyInstance for
        /// starting and signalling.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objVideoPlaySyncTask = null;
        private ThreadQueueCommonLazyInstance _objPlayCmdSyncTask = null;
        private ThreadQueueCommonLazyInstance _objAudioPlaySyncTask = null;
        private ThreadQueueCommonLazyInstance _objBatteryTimerTask = null;

        /// <summary>
        /// Index of this pane among the playback windows, fixed at construction. It is used for
        /// labels, logs and manager callbacks, not as a device channel;
        /// _objDevParams._nOperateChannel holds the device channel.
        /// </summary>
        private readonly int _nPlayerChan;
        /// <summary>
        /// True at 8x speed or faster. It is recomputed from _nPlaySpeedRate before each D3D video
        /// play call that receives it.
        /// </summary>
        private bool _bIsEightSpeedPlay = false;
        /// <summary>
        /// Set by StoreDevicePlaybackStreams for a particular frame tag, whenever a video frame
        /// plays, and when the 30 s stall deadlines expire. While it is set, the waiting indicator
        /// is suppressed and the speed-scaled begin thresholds are forced to zero. New seeks and
        /// new tasks clear it.
        /// </summary>
        private bool _bIsPlayAtWaitTimeout = false;
        /// <summary>
        /// Gate for the audio loop. StartAVStreamPlayTask sets it false, and only the first
        /// successfully played video frame sets it true, so audio waits until video has played
        /// once.
        /// </summary>
        private bool _bIsCanPlayAudio;
        /// <summary>
        /// Deadline set 30 s after the last new play or seek. IsPlayOrSeekNextCheckFrameTime
        /// reports true only after it passes, which holds off the auto-next decision right after a
        /// command.
        /// </summary>
        private DateTime _objPlayOrSeekNextCheckFrameTime = DateTime.MinValue;

        /// <summary>
        /// 确保码流数量稳态
        /// </summary>
        private bool _bIsNeedWaitNewVideoIFrame;

        /// <summary>
        /// True between a left-button press and its release on the grid. Mouse leave clears it, so
        /// a release after the pointer left does not move the video.
        /// </summary>
        private bool _bHasTriggerLeftButtonDown;

        /// <summary>
        /// Drag start and end positions in this control's coordinates. Their difference is added to
        /// PlaybackPlayerGrid's margin.
        /// </summary>
        private Point _objDragMoveEndPoint;
        private Point _objDragMoveStartPoint;

        /// <summary>
        /// Device type values copied from DevFlagsFromVMS in UpdateDevInfo. They select the NVR
        /// (DevTypePVMS), DVR and cloud branches in search, seek and pacing, and they keep their
        /// previous values if UpdateDevInfo fails.
        /// </summary>
        private SDKDefinedDevType _nSDKDefinedDevType;
        private DevSDKType _nDevSDKType;
        private VMSDevType _nVMSDevType;
        /// <summary>
        /// Cached buffering handler, created once, so repeated InitVLCPlayer calls pass the same
        /// delegate instance.
        /// </summary>
        private EventHandler<VlcMediaPlayerBufferingEventArgs> _ptrVLCBufferingFun;
        /// <summary>
        /// Record chosen by the last successful search. CalcIPCPlayedPercent reads its begin ticks
        /// to turn cloud video PTS into a frame position.
        /// </summary>
        private DevPlaybackInfos _objRecordInPlaying = null;
        /// <summary>
        /// Held while clearing or resetting _objD3DPlayerHelper and while creating it.
        /// </summary>
        private readonly object _objD3DPlayerLock = new object();

        /// <summary>
        /// New-play and seek commands take the writer side with a 5000 ms wait. The fetch loop's
        /// end-of-data check takes the reader side with a 60 ms wait and skips the check if it
        /// cannot enter, so auto-next decisions are not made in the middle of a seek or open.
        /// </summary>
        private ReaderWriterLockSlim _objPlayOrSeekTaskLock = new ReaderWriterLockSlim();

        private ConcurrentQueue<RecordAnalysisParams> _queueSeekTask;
        /// <summary>
        /// Record list keyed by begin time, supplied by SetPlaybackFileList.
        /// SearchNearestRecordToPlay picks from it, and SetRecordFilePlayed sets _bHasPlayed on its
        /// entries in place. A null or empty list makes CheckIfCanPlayRecord refuse to start.
        /// </summary>
        private SortedList<DateTime, DevPlaybackInfos> _listPlaybackFileInfos = null;

        private VLCPlayerModule _objVLCPlayerModule = null;
        private DeviceViewKeys _objDeviceViewKeys = new DeviceViewKeys(); //PlaybackKeysInfo-OperatePanelInfo
        /// <summary>
        /// Play state shared by every loop: current path, playing, manual and sync pause, quit,
        /// manual-quit, new-task and NVR user-command flags.
        /// </summary>
        private PlaybackState _objPlaybackState = new PlaybackState();

        /// <summary>
        /// Begin, end and seek time of the record in play, set by SetAboutToPlayInfos. The end time
        /// plus 30 s marks the point at which the UI clock counts as past the record.
        /// </summary>
        private LastPlaybackInfos _objLastPlaybackInfos = new LastPlaybackInfos();
        /// <summary>
        /// Timing state: NVR window bounds, the overall first and final record times, the last time
        /// a frame played, and the next start-check time for file paths.
        /// </summary>
        private PlayingControlerTimes _objPlayingCtrlTimes = new PlayingControlerTimes();
        /// <summary>
        /// Per-play flags and values, including the operating-channel flag, the NVR channel mask,
        /// the record-can-play flag and the device frame totals used for pacing.
        /// </summary>
        private PlayingControlerFlags _objPlayingCtrlFlags = new PlayingControlerFlags();
        /// <summary>
        /// Play speed read from the playback UI. It is refreshed on seeks, zoom resets and each
        /// file-path pass, and it divides the audio pacing delay.
        /// </summary>
        private double _nPlaySpeedRate = 1;
        private float _nCurrentZoomMultiple = 1;

        private PlaybackWndModule _objPlaybackWndModule = null;
        private PlaybackUICtrlModule _objPlaybackUICtrlModule = null;
        private IntPtr _ptrPlayerWndHandle = IntPtr.Zero;
        private DateTime _objZoomRateShowTime = DateTime.Now;
        private DevUIRelatedStatus _objDevUIStatus = new DevUIRelatedStatus();

        private SetupViewDevParams _objDevParams = new SetupViewDevParams();
        /// <summary>
        /// URL or file path last handed to VLC. SetLocalOrCloudPlayNewPlayUrl loads it.
        /// </summary>
        private string _sLastLocalOrCloudSource = string.Empty;
        /// <summary>
        /// Pending seek request. While bIsNeedSeek is set, the fetch loop queues a seek command;
        /// SetPlaybackSeekTask clamps the stored times, and HandleSeekToTime clears the flag.
        /// </summary>
        private PlaybackSeekParams _objSeekToTimeParams = new PlaybackSeekParams();
        /// <summary>
        /// Reusable audio and video frame buffers filled by the DevicePlaybackManager fetch calls
        /// on every pass.
        /// </summary>
        private AVStreamParams _objAVStreamParams = new AVStreamParams();

        /// <summary>
        /// Runs HandlePlaybackWorkerTask. Its CancellationPending flag is one of the exit
        /// conditions checked by IsAVThreadCanProceed.
        /// </summary>
        private BackgroundWorker _threadPlaybackWorker = null;

        /// <summary>
        /// Device-stream path of the worker. It checks preconditions, opens a record on the device
        /// through HandleExtendPrePlayback, and starts the video and audio play tasks. It then
        /// loops, fetching frames until IsAVThreadCanProceed fails. Any early return falls back to
        /// the worker, which still runs its exit cleanup.
        /// </summary>
        private void DoDevPlaybackStreamTask(ref MainWindowModule objMainWindowModule) //视频讯传播放
        {
            try
            {
                if(!CheckIfCanPlayRecord())
                {
                    return;
                }

                int nSdkResult = 0;
                // Returns if the open step reported a search code (such as 6 for all played or 10
                // for exit) or if no device record could be opened, before any play task exists.
                if (HandleExtendPrePlayback(true, ref nSdkResult) != 0 ||
                    nSdkResult != 0)
                {
                    return;
                }
                // The play tasks start before the fetch loop, so frames stored by
                // DoDevPlaybackStreamTaskEx already have consumers.
                StartAVStreamPlayTask();

                _objD3DPlayerHelper?.OpenAudioPlayer();

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Both device records are read once here and reused by reference for every fetch
                // pass. If either is missing, the worker ends with the play tasks already started.
                if ((_objDevParams == null || _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null))
                {
                    return;
                }
                VMSDatabase.Model.Database.DevInfoInDb objDevInfo = null;
                if ((_objDevParams == null || _objDevParams.GetDevInfoInDb(ref objDevInfo) == null))
                {
                    return;
                }
                // Read once, so the debug-log decision is not re-evaluated for every frame.
                bool IsTestLogUI = CynoNia.Defines.GlobalDefines.IsUseTestLogUI();
                while (IsAVThreadCanProceed(ref objMainWindowModule))
                {
                    try
                    {
                        // Only the audio-video path checks dormancy. A device that should go
                        // dormant ends the worker with the manual-quit flag set.
                        if (_objPlaybackState._nCurrentPbPath == PlaybackPathType.DevicePlaybackAudioVideo)
                        {
                            if (objDevFlagsFromVMS == null || objDevFlagsFromVMS.IsNeedToExcuteDormant())
                            {
                                bool bIsQuitFlag = true;
                                bool bIsQuit = true;
                                SetWorkerThreadQuitFlag(bIsQuitFlag, bIsQuit, "Is Need To Excute Dormant");
                                break;
                            }
                        }
                        // The inner catch keeps a failing pass from ending the loop; the next pass
                        // starts immediately.
                        DoDevPlaybackStreamTaskEx(IsTestLogUI, ref objDevFlagsFromVMS, ref objDevInfo);
                    }
                    catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Called on every fetch pass. It turns pending flags into work on the command queue: a new
        /// play when _bIsNewPlayTask is set, otherwise a seek when one is pending. The device work
        /// then runs on the command task under the writer lock, so the fetch thread itself never
        /// blocks on it.
        /// </summary>
        private void EnsureOtherLogicInGetPlaybackStream() //确保流程
        {
            try
            {
                if (_objPlaybackState == null)
                {
                    return;
                }

                if (_objPlaybackState._bIsNewPlayTask)//new task
                {
                    ThreadQueueCommonLazyInstance.StartTask(
                       54
                       , this.HandleNewPlayCmdSync
                       , ref _objPlayCmdSyncTask
                       , ThreadCallBackType.CallBackFun1
                       , null
                       , false);
                }
                else if (!_objPlaybackState._bIsNewPlayTask && _objSeekToTimeParams.bIsNeedSeek) //only seek
                {
                    ThreadQueueCommonLazyInstance.StartTask(
                       5
                       , this.HandleSeekPlayCmdSync
                       , ref _objPlayCmdSyncTask
                       , ThreadCallBackType.CallBackFun1
                       , null
                       , false);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// One fetch pass. While the user has paused, it only sleeps for the pacing interval.
        /// Otherwise it queues pending commands, checks the device, and pulls at most one audio
        /// frame and one video frame into the D3D player. When no video frame is available, it runs
        /// the end-of-data checks and sleeps 5 ms so an idle stream does not spin.
        /// </summary>
        private unsafe void DoDevPlaybackStreamTaskEx(bool bIsTestLogUI, ref DevFlagsFromVMS objDevFlagsFromVMS, ref VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb)
        {
            try
            {
                // Counts good video frames stored during this pass only.
                UInt32 nUnPlayFrames = 0;

                if (_objPlaybackState._bIsPlaybackManualPaused)
                {
                    SleepAVStreamInterval();
                    return;
                }
                EnsureOtherLogicInGetPlaybackStream();

                // Returns without fetching when the device check fails; the outer loop calls again
                // on its next pass.
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, true, false))
                {
                    return;
                }

                //音频透传
                bool bIsBadStream = false;
                Int32 nStreamOutLen = 0;
                Int32 nStreamType = 0;
                // Audio is fetched before video on each pass. A result of 0 means a frame was
                // copied into _objAudioFrame, with its length in nStreamOutLen.
                if (DevicePlaybackManager.GetPlaybackAudioStream(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, objDevFlagsFromVMS.LoginHandle, ALVOVIA_STREAM_TYPE.ALVOVIA_STREAM_TYPE_AUDIO, 8388608, ref _objAVStreamParams._objAudioFrame, ref nStreamOutLen, ref nStreamType, _objDevParams._nOperateChannel) == 0)
                {
                    char* pData = null;
                    // The buffer's start is read as an ALVOVIA_FRAME, which supplies pts, iKey and
                    // index for logging and for the store step.
                    _objAVStreamParams._objAudioFrame.GetBufferPtr(ref pData);
                    CynoNia.SDK.ALVOVIA_FRAME* pFrame = (CynoNia.SDK.ALVOVIA_FRAME*)pData;
                    if (bIsTestLogUI)
                    {
                        LogHelper.WriteDebugLog(
                             1,
                             LogWriteFilter._nPlaybackDebugLog,
                              "***Playback" + _objDevParams._nOperateChannel.ToString() + " Audio___" + (*pFrame).pts.ToString());
                    }

                    // The bad-stream result for audio is overwritten by the video call below.
                    StoreDevicePlaybackStreams(true, nStreamOutLen, in pFrame, out bIsBadStream);
                }

                //视频
                if (DevicePlaybackManager.GetPlaybackVideoStream(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, objDevFlagsFromVMS.LoginHandle, ALVOVIA_STREAM_TYPE.ALVOVIA_STREAM_TYPE_VIDEO, 8388608, ref _objAVStreamParams._objVideoFrame, ref nStreamOutLen, ref nStreamType, _objDevParams._nOperateChannel) == 0)
                {
                    char* pData = null;
                    _objAVStreamParams._objVideoFrame.GetBufferPtr(ref pData);
                    CynoNia.SDK.ALVOVIA_FRAME* pFrame = (CynoNia.SDK.ALVOVIA_FRAME*)pData;

                    if (bIsTestLogUI)
                    {
                        LogHelper.WriteDebugLog(
                            1, LogWriteFilter._nPlaybackDebugLog,
                            "_Playback_Video *** " + _objDevParams._nOperateChannel.ToString() +
                            "_key:" + (*pFrame).iKey.ToString() +
                            "_index:" + (*pFrame).index.ToString() +
                            "_pts:" + (*pFrame).pts.ToString());
                    }

                    // Video frames go through the key-frame gate inside the store call.
                    StoreDevicePlaybackStreams(false, nStreamOutLen, in pFrame, out bIsBadStream);
                    // Frames dropped while waiting for a key frame are not marked bad, so they are
                    // counted here too.
                    if (!bIsBadStream)
                    {
                        nUnPlayFrames++;
                    }
                }
                else
                {
                    // No video frame this pass. Without video PTS and with a device total
                    // reported, the count comparison can back off 60 ms. Otherwise the
                    // end-of-record checks run under the reader lock and the pass sleeps 5 ms.
                    DevDynamicDatas objDevDynamicDatas = null;
                    _objDevParams.GetDevDynamicDatas(ref objDevDynamicDatas);
                    if (!_bHasVideoPTS && objDevDynamicDatas.IPCPlaybackTotalFrames != 0 &&
                        nUnPlayFrames >= objDevDynamicDatas.IPCPlaybackTotalFrames)
                    {
                        Thread.Sleep(60);
                        return;
                    }
                    DoDevPlaybackOtherLogicUsingLock();
                    Thread.Sleep(5);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return;
        }


        /// <summary>
        /// Runs the end-of-data checks under the reader side of _objPlayOrSeekTaskLock with a 60 ms
        /// timeout. If a new play or seek holds the writer side, the checks are skipped for this
        /// pass instead of waiting, because the time fields they read are being rewritten.
        /// </summary>
        private void DoDevPlaybackOtherLogicUsingLock()
        {
            try
            {
                using (ReaderWriterLockSlimReader objPlayTaskLock = new ReaderWriterLockSlimReader(ref _objPlayOrSeekTaskLock, 60))
                {
                    if (!objPlayTaskLock._bHasEnterLock)
                    {
                        return;
                    }

                    DoDevPlaybackOtherLogicInLock();
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Decides from the UI clock whether the current record is done. For an NVR, the operating
        /// channel first advances the shared play window once the clock leaves it. A new task is
        /// then requested in two cases: the clock is more than 30 s past the record end and the
        /// post-command grace period has passed, or AnalysisCanExcuteNextTask agrees. The second
        /// case applies only when no frame has played in the last 30 s.
        /// </summary>
        private void DoDevPlaybackOtherLogicInLock()
        {
            try
            {
                DateTime objPlayControlerUITime = PlaybackControlerView.GetFormostPlayingTime();
                // Example: a record ending at 10:00:00 gives an exit point of 10:00:30, which the
                // UI clock must pass.
                DateTime objLastTimesPointToExitPlayTask = _objLastPlaybackInfos._objPlayingEndTime.AddSeconds(30);
                // A last-play time later than now minus 30 s means frames are still arriving.
                DateTime objMaxPreviewPbEndTimePointToResetAVStreamLastPlayTime = DateTime.Now.AddSeconds(-30);
                if (_nSDKDefinedDevType == SDKDefinedDevType.DevTypePVMS)
                {
                    // Only the operating channel moves the shared NVR window, and only after the
                    // wait-to-start time-out.
                    if (_objPlayingCtrlTimes.WaitStartPlayMaxTimeOut() && _objPlayingCtrlFlags._bIsOperateChan)
                    {
                        bool bIsPlayAsRewind = _objPlaybackUICtrlModule._bIsPlayAsRewind;
                        // Since && binds tighter than ||, rewind pairs with the window's begin and
                        // forward play with its end. In rewind, the clock at or before the begin
                        // leaves the window; in forward play, the clock at or after the end does.
                        if (bIsPlayAsRewind && objPlayControlerUITime.CompareTo(_objPlayingCtrlTimes._objPbCurrentBeginTime) <= 0 || !bIsPlayAsRewind && objPlayControlerUITime.CompareTo(_objPlayingCtrlTimes._objPbCurrentEndTime) >= 0)
                        {
                            PlaybackWndManager.UpdateNVRCurrentUniquePlayTime(
                                bIsPlayAsRewind,
                                _objDevParams._sDevUniqueKey,
                                objPlayControlerUITime,
                                out _objPlayingCtrlTimes._objPbCurrentBeginTime,
                                out _objPlayingCtrlTimes._objPbCurrentEndTime);
                            // Rewind records the new window's end as the play point and forward
                            // play its begin, so the UI clock lands at the side the direction
                            // moves away from. The first argument true uses the no-check setter
                            // for the UI time.
                            if (bIsPlayAsRewind)
                            {
                                this.SetAboutToPlayInfos(
                                   true
                                   , _objPlayingCtrlTimes._objPbCurrentBeginTime
                                   , _objPlayingCtrlTimes._objPbCurrentEndTime, _objPlayingCtrlTimes._objPbCurrentEndTime);
                            }
                            else
                            {
                                this.SetAboutToPlayInfos(
                                    false
                                    , _objPlayingCtrlTimes._objPbCurrentBeginTime
                                    , _objPlayingCtrlTimes._objPbCurrentEndTime, _objPlayingCtrlTimes._objPbCurrentBeginTime);
                            }
                        }
                    }
                }

                // Auto-next: the clock ran more than 30 s past the record end, and no command is
                // pending within its 30 s grace period.
                if (objPlayControlerUITime.CompareTo(objLastTimesPointToExitPlayTask) > 0 && IsPlayOrSeekNextCheckFrameTime()) //auto next
                {
                    this.SetNewTaskFlag(true);
                    return;
                }

                // A frame played within the last 30 s means data is still flowing, so the fallback
                // check below is skipped.
                if (_objPlayingCtrlTimes._objAVStreamLastPlayTime.CompareTo(objMaxPreviewPbEndTimePointToResetAVStreamLastPlayTime) > 0) //fast
                {
                    return;
                }

                // The fallback check can also set the quit flag when the UI clock has reached the
                // final end of all records.
                if (this.AnalysisCanExcuteNextTask(true))//no more data to feed
                {
                    this.SetNewTaskFlag(true);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }


        /// <summary>
        /// Command-task handler for a new play. It restarts the 30 s grace period, then, under the
        /// writer lock, clears buffers, searches and reopens a record, waits 100 ms and applies any
        /// seek the search set up. If the lock is not entered within 5 s, the command returns;
        /// _bIsNewPlayTask is still set, so the fetch loop queues it again.
        /// </summary>
        private void HandleNewPlayCmdSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                RefreshPlayOrSeekNextCheckFrameTime();
                using (ReaderWriterLockSlimWriter objPlayTaskLock = new ReaderWriterLockSlimWriter(ref _objPlayOrSeekTaskLock, 5000))
                {
                    if (!objPlayTaskLock._bHasEnterLock)
                    {
                        return;
                    }

                    int nSdkResult = 0;
                    DoDevNewPlayback(ref nSdkResult);
                    // Waits 100 ms between the device open and the seek.
                    Thread.Sleep(_nMinFrameNum);

                    // HandleSeekToTime returns early unless playback is marked playing, and it
                    // clears bIsNeedSeek itself.
                    HandleSeekToTime();
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Seek-only counterpart of HandleNewPlayCmdSync. It uses the same grace refresh and writer
        /// lock, but there is no buffer-clearing search and no reopen before the seek.
        /// </summary>
        private void HandleSeekPlayCmdSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                RefreshPlayOrSeekNextCheckFrameTime();
                using (ReaderWriterLockSlimWriter objPlayTaskLock = new ReaderWriterLockSlimWriter(ref _objPlayOrSeekTaskLock, 5000))
                {
                    if (!objPlayTaskLock._bHasEnterLock)
                    {
                        return;
                    }

                    HandleSeekToTime();
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Moves the auto-next check 30 s into the future. It is called when a new play or seek
        /// starts and after a successful open.
        /// </summary>
        private void RefreshPlayOrSeekNextCheckFrameTime() //only seek or new play
        {
            try
            {
                _objPlayOrSeekNextCheckFrameTime = DateTime.Now.AddSeconds(30);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// True only when no new task or seek is pending and the 30 s grace period has passed.
        /// </summary>
        private bool IsPlayOrSeekNextCheckFrameTime()
        {
            try
            {
                if (!_objPlaybackState._bIsNewPlayTask && !_objSeekToTimeParams.bIsNeedSeek)
                {
                    if (DateTime.Now.CompareTo(_objPlayOrSeekNextCheckFrameTime) > 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return false;
        }

        /// <summary>
        /// Opens a record on the device, retrying every 200 ms until nPlayRet is 0, a search code
        /// appears, or the thread must stop. nPlayRet starts at 1, meaning not yet open. Returns 0
        /// to go on, 6 when everything is played, 10 to exit, or another search code. The early
        /// returns skip the closing block, so only a loop that runs to its end clears the pause
        /// flags and the new-task flag and stamps the last-play time.
        /// </summary>
        private int HandleExtendPrePlayback(bool bIsFirstCall, ref int nPlayRet) //create
        {
            int nSearchResult = 0;
            bool bHasStopOnce = false;
            const int nWaitNormalMillSecs = 200;
            const int nFailMaxCount = 3;

            // Failure counts per record begin time, kept across retries of this call only.
            DateTime objPlayControlerUITime = DateTime.Now;
            Dictionary<DateTime, int> dicTryOpenCounter = new Dictionary<DateTime, int>();
            try
            {
                // Without complete device keys, nothing is opened and 0 is returned with nPlayRet
                // unchanged, so a caller passing 0 goes on as if the open succeeded.
                if (!DeviceViewKeys.IsDevInfosNotNull(ref _objDeviceViewKeys))
                {
                    return 0;//not need hanle
                }

                MainWindowModule objMainWindowModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return nSearchResult;
                }
                // A hidden main window returns 10; DoDevNewPlayback treats 10 like play-all and
                // quits the worker.
                if (objMainWindowModule._IsHideMainWindow)
                {
                    return 10;//exit
                }


                // Marks the record as not yet open, so the loop runs at least once.
                nPlayRet = 1;
                RefreshPlayOrSeekNextCheckFrameTime();
                while (IsAVThreadCanProceed(ref objMainWindowModule) && nPlayRet != 0)
                {
                    try
                    {
                        objPlayControlerUITime = PlaybackControlerView.GetFormostPlayingTime();
                        // Leaving the playback toolbar, or switching to the local-file path or to
                        // no path, stops device opening with 10.
                        if (objMainWindowModule._ToolBarType != ToolBarType.PlaybackBar ||
                            _objPlaybackState._nCurrentPbPath == PlaybackPathType.DevicePlaybackLocal ||
                            _objPlaybackState._nCurrentPbPath == PlaybackPathType.NonePath)
                        {
                            return 10;//exit
                        }

                        //NVR
                        if (_nSDKDefinedDevType == SDKDefinedDevType.DevTypePVMS)
                        {
                            // Calls from a new-play command follow the shared NVR window. The
                            // first call searches the file list and opens, like other devices.
                            if (!bIsFirstCall)
                            {
                                HandleUniteCtrlExtendPlayback(ref nSearchResult, ref nPlayRet);
                            }
                            else
                            {
                                HandleAutoOpenExtendPlayback(nFailMaxCount, objPlayControlerUITime, ref nSearchResult, ref nPlayRet, ref bHasStopOnce, ref dicTryOpenCounter);
                            }
                        }
                        else
                        {
                            HandleAutoOpenExtendPlayback(nFailMaxCount, objPlayControlerUITime, ref nSearchResult, ref nPlayRet, ref bHasStopOnce, ref dicTryOpenCounter);
                        }

                        //Set NVR Flag
                        if (_objPlaybackState._bIsNVRCommandFromUser)
                        {
                            _objPlaybackState._bIsNVRCommandFromUser = false;
                        }

                        //end exec
                        if (nPlayRet == 0 || nSearchResult != 0)
                        {
                            break;
                        }

                        // Retry delay between failed open attempts.
                        Thread.Sleep(nWaitNormalMillSecs);
                    }
                    catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            try
            {
                // A successful open restarts the auto-next grace period, counting from now.
                if (nPlayRet == 0)
                {
                    RefreshPlayOrSeekNextCheckFrameTime();
                }


                // ResetPauseFlag(false) clears both manual and sync pause. Clearing the new-task
                // flag stops EnsureOtherLogicInGetPlaybackStream from queuing another new play.
                // Stamping the last-play time restarts the 30 s freshness test in
                // DoDevPlaybackOtherLogicInLock.
                ResetPauseFlag(false);
                this.SetNewTaskFlag(false);
                _objPlayingCtrlTimes._objAVStreamLastPlayTime = DateTime.Now;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return nSearchResult;
        }

        /// <summary>
        /// Called first at play exit. It signals the video and audio play queues through
        /// ExecExternTask; the loops running inside them end by themselves once
        /// IsAVThreadCanProceed reports false.
        /// </summary>
        private void StopAVStreamPlayTask()
        {
            try
            {
                LogHelper.WriteDebugLog(1, LogWriteFilter._nPlaybackDebugLog, "++++++ FFmpeg Stop AVStream Play Task");
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.ExecTask, ref _objVideoPlaySyncTask);
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.ExecTask, ref _objAudioPlaySyncTask);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Resets the PTS and sync state, closes the audio gate, then queues the video and audio
        /// play loops. The two start results only feed the log written in finally.
        /// </summary>
        private void StartAVStreamPlayTask()
        {
            bool bVideoSync = false;
            bool bAudiioSync = false;

            try
            {
                // Zeroed so the first frames of a new record are not compared with the previous
                // record's timestamps.
                _nCurrentVideoFramePTS = 0;
                _nCurrentAudioFramePTS = 0;

                _nAudioSyncTryCount = 0;
                _nVideoSyncTryCount = 0;

                // Audio stays off until the new video loop plays a frame.
                _bIsCanPlayAudio = false;

                bVideoSync = ThreadQueueCommonLazyInstance.StartTask(
                 (int)VMSTaskType.VideoTask
                 , this.HandlePlayVideoStreamsSync
                 , ref _objVideoPlaySyncTask
                 , ThreadCallBackType.CallBackFun1
                 , null
                 , false);
                bAudiioSync = ThreadQueueCommonLazyInstance.StartTask(
                   (int)VMSTaskType.AudioTask
                   , this.HandlePlayAudioStreamsSync
                   , ref _objAudioPlaySyncTask
                   , ThreadCallBackType.CallBackFun1
                   , null
                   , false);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
#pragma warning disable CA2000 // Dispose objects before losing scope
                    string sLog = bVideoSync ? "Create New Video-Play-Task" : "Fail New Video-Play-Task";
#pragma warning restore CA2000 // Dispose objects before losing scope
                    WriteMainLogicDebugLog(sLog);
                    sLog = bAudiioSync ? "Create New Audio-Play-Task" : "Fail New Audio-Play-Task";
                    WriteMainLogicDebugLog(sLog);
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }
        }

        /// <summary>
        /// Sleep used while the user has paused. It sleeps the current pacing interval, or 55 ms if
        /// the flags object is null, and returns the time slept.
        /// </summary>
        private int SleepAVStreamInterval()
        {
            int nSleepTime = 0;
            try
            {
                if (_objPlayingCtrlFlags == null)
                {
                    nSleepTime = 55;
                    Thread.Sleep(nSleepTime);
                    return nSleepTime;
                }

                nSleepTime = _objPlayingCtrlFlags.GetAVStreamSleepTime();
                Thread.Sleep(nSleepTime);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return nSleepTime;
        }



        /// <summary>
        /// Pushes the waiting state to the UI control module and the window module. After the wait
        /// timeout, the waiting indicator is forced off. The progress flag is written as false
        /// whatever the argument. bIsExitPlaybackTask also zeroes the progress value.
        /// </summary>
        private void RefreshStreamWaittingUI(bool bIsWaitting, bool bIsShowProgress, bool bIsExitPlaybackTask = false)
        {
            try
            {
                if(_bIsPlayAtWaitTimeout)
                {
                    bIsWaitting = false;
                }
                bIsShowProgress = false;

                if (_objPlaybackUICtrlModule != null)
                {
                    _objPlaybackUICtrlModule._IsWaittingStreamUI = bIsWaitting;
                }

                if (_objPlaybackWndModule != null)
                {
                    _objPlaybackWndModule._IsWaitingStream = bIsWaitting;
                    _objPlaybackWndModule._IsShowProgress = bIsShowProgress;
                    if (bIsExitPlaybackTask)
                    {
                        _objPlaybackWndModule._WaitProgress = 0;
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Runs under the writer lock from HandleNewPlayCmdSync. It drops buffered frames, then
        /// reopens through HandleExtendPrePlayback in its command mode. A result of 6 (everything
        /// played) or 10 (exit) sets quit without the manual flag, which ends the worker.
        /// </summary>
        private void DoDevNewPlayback(ref int nSdkResult) //search 搜索
        {
            try
            {
                CleanPlaybackStreams();

                int nExtendResult = HandleExtendPrePlayback(false, ref nSdkResult);
                if (nExtendResult == 6 || nExtendResult == 10) //play all 全部播放
                {
                    bool bIsQuitFlag = false;
                    bool bIsQuit = true;
                    SetWorkerThreadQuitFlag(bIsQuitFlag, bIsQuit, "Handle New Playback");
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Queues the battery timer task, but only for LowPower kit devices. SetDevConnectStatus
        /// calls it when the status becomes Sleeping.
        /// </summary>
        internal void StartLowPowerDeviceBatteryTimer()
        {
            try
            {
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if ((_objDevParams == null || _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null))
                {
                    return;
                }

                //Timer for Dormant Playback
                if (objDevFlagsFromVMS != null && objDevFlagsFromVMS._nDevKitType == DevKitType.LowPower)
                {
                    ThreadQueueCommonLazyInstance.StartTask(
                        23
                        , this.HandleBatteryTimerTaskSync
                        , ref _objBatteryTimerTask
                        , ThreadCallBackType.CallBackFun1
                        , null
                        , false);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Maps a device connect status to a UI status for this pane. If the device parameters are
        /// missing, it refreshes them; if they are still unavailable, it refreshes again and
        /// returns without touching the UI. A Sleeping result starts the battery timer.
        /// </summary>
        public void SetDevConnectStatus(DevConnectStatus nDevConnectStatus)
        {
            try
            {
                if (_objPlaybackWndModule == null || _objPlaybackState == null)
                {
                    return;
                }

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (_objDevParams == null)
                {
                    this.UpdateDevInfo();
                }
                if ((_objDevParams == null || _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null))
                {
                    this.UpdateDevInfo();
                    return;
                }

                ConnectUIStatus emConnectUIStatus = ConnectUIStatus.CONNECTING;
                DeviceHelper.RefreshDevConnectUIStatus(nDevConnectStatus, null, ref objDevFlagsFromVMS, out emConnectUIStatus);
                _objPlaybackWndModule._ConnectUIStatus = emConnectUIStatus;
                if (emConnectUIStatus == ConnectUIStatus.Sleeping)
                {
                    StartLowPowerDeviceBatteryTimer();
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Sets the key-frame gate before clearing the D3D buffers, so any video stored after the
        /// clear has to begin with a key frame.
        /// </summary>
        public void CleanPlaybackStreams()
        {
            try
            {
                _bIsNeedWaitNewVideoIFrame = true;
                lock (_objD3DPlayerLock)
                {
                    _objD3DPlayerHelper?.HandleClearPlaybackStream();
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Resets the existing D3D player, or creates one on first use, under the D3D lock.
        /// InitPlayWnd and stream-window resets both come here.
        /// </summary>
        private void ResetD3DPlayer()
        {
            try
            {
                lock (_objD3DPlayerLock)
                {
                    _objD3DPlayerHelper?.ResetPlayer("PlaybackWnd Reset D3D Player", true);
                    if(_objD3DPlayerHelper == null)
                    {
                        _objD3DPlayerHelper = new D3DPlayerHelper(false);
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }



        /// <summary>
        /// Battery timer body, run on its queue. It hands the device flags, the user-exit flag and
        /// this pane's module to DeviceHelper, with a null live module because this pane is a
        /// playback pane.
        /// </summary>
        private void HandleBatteryTimerTaskSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if ((_objDevParams == null || _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null))
                {
                    return;
                }

                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndModule objLiveWndModule = null;
                DeviceHelper.HandleBatteryTimerTaskSync(ref objDevFlagsFromVMS, ref _bIsUserExitDomainTimer, ref objLiveWndModule, ref _objPlaybackWndModule);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// User chose to replay a sleeping device. Clears the exit flag, then restarts the device
        /// guardian task for this device key.
        /// </summary>
        private void HandleReplayLowPowerDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                _bIsUserExitDomainTimer = false;
                if (!DeviceViewKeys.IsDevInfosNotNull(ref _objDeviceViewKeys))
                {
                    return;
                }
                LiveDevListModule.StartDeviceDataAndUIGuardianTask(_objDevParams._sDevUniqueKey);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// User left the dormant timer. Records that choice, then sends the device into dormancy at
        /// once.
        /// </summary>
        private void HandleExitDormantTimer(object sender, RoutedEventArgs e)
        {
            try
            {
                _bIsUserExitDomainTimer = true;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if ((_objDevParams == null || _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null))
                {
                    return;
                }
                objDevFlagsFromVMS.SetDormantImmediately();
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Refreshes the device parameters, copies the type fields used by the playback branches,
        /// and recomputes whether this pane is the operating channel. Returns false when the device
        /// check fails, the flags are missing or the device should go dormant. If an exception is
        /// caught, it returns true.
        /// </summary>
        private bool UpdateDevInfo()
        {
            try
            {
                //1_refresh 刷新
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, false, false))
                {
                    return false;
                }

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (_objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                {
                    return false;
                }

                if (objDevFlagsFromVMS.IsNeedToExcuteDormant())
                {
                    return false;
                }

                _nSDKDefinedDevType = objDevFlagsFromVMS._nSDKDefinedDevType;
                _nDevSDKType = objDevFlagsFromVMS._nDevSDKType;
                _nVMSDevType = objDevFlagsFromVMS._nVMSDevType;
                // Writes the operating-channel flag that controls seeks, UI time updates and
                // device close behaviour.
                PlaybackHelper.IsPlaybackOperateChan(_nSDKDefinedDevType, _objPlaybackState._nCurrentPbPath, ref _objDeviceViewKeys, out _objPlayingCtrlFlags._bIsOperateChan);
                return true;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); } //offline

            return true;
        }

        /// <summary>
        /// NVR open step for new-play commands. Non-operating channels report success without
        /// playing. For a user command, it recomputes the NVR window around the UI time and seeks
        /// there. Otherwise it asks whether any channel of this NVR is playing: it returns 6 if
        /// there is nothing to play, seeks to the start of the available span if none plays, and
        /// does nothing if one already does.
        /// </summary>
        private void HandleUniteCtrlExtendPlayback(ref int nSearchResult, ref int nPlayRet)
        {
            try
            {
                if (!_objPlayingCtrlFlags._bIsOperateChan)//not operate chan
                {
                    nPlayRet = 0;//not play
                    return;
                }

                DateTime objAvailableMinPlayTime = DateTime.Now;
                DateTime objAvailableMaxPlayTime = DateTime.Now;
                bool bIsNoPbToPlay = false;
                if (_objPlaybackState._bIsNVRCommandFromUser)
                {
                    DateTime objPlayControlerUITime = PlaybackControlerView.GetFormostPlayingTime();
                    PlaybackWndManager.UpdateNVRCurrentUniquePlayTime(
                        false,
                        _objDevParams._sDevUniqueKey,
                        objPlayControlerUITime,
                        out _objPlayingCtrlTimes._objPbCurrentBeginTime,
                        out _objPlayingCtrlTimes._objPbCurrentEndTime);
                    // With the last argument true, SetPlaybackSeekTask also starts a worker in
                    // seek mode before HandleSeekToTime runs below.
                    SetPlaybackSeekTask(
                        _objPlayingCtrlTimes._objPbCurrentBeginTime,
                        objPlayControlerUITime,
                        _objPlayingCtrlTimes._objPbCurrentEndTime,
                        true);
                    // The seek result becomes nPlayRet, so a failed seek makes
                    // HandleExtendPrePlayback retry after 200 ms.
                    nPlayRet = HandleSeekToTime();
                }
                else //NVR Different Device
                {
                    //NVR find continious playback time
                    if (!PlaybackControlerView.CheckIfNVRAnyChanPlaying(_objDevParams._sDevUniqueKey, _objDevParams._nOperateChannel, ref objAvailableMinPlayTime, ref objAvailableMaxPlayTime, out bIsNoPbToPlay))
                    {
                        if (bIsNoPbToPlay)
                        {
                            nPlayRet = 0;
                            nSearchResult = 6;//play all
                            return;
                        }
                        // Seeks to the earliest time any NVR channel can play, with the available
                        // span as the record window.
                        SetPlaybackSeekTask(
                            objAvailableMinPlayTime,
                            objAvailableMinPlayTime,
                            objAvailableMaxPlayTime,
                            true);
                        nPlayRet = HandleSeekToTime();
                    }
                    else //no need to seek
                    {
                        // Another channel is already playing the window, so this channel counts as
                        // open.
                        nPlayRet = 0;
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Searches the file list for the record nearest the UI time and opens it on the device. On
        /// non-NVR devices, the operating channel first closes the previous record and waits 500
        /// ms. A successful open marks the record played. Failures are counted per begin time: 0,
        /// 1, 2, then 3, so with nFailMaxCount 3 a record is marked played on its fourth failure
        /// and the search moves past it.
        /// </summary>
        private int HandleAutoOpenExtendPlayback(int nFailMaxCount, DateTime objPlayControlerUITime, ref int nSearchResult, ref int nPlayRet, ref bool bHasStopOnce, ref Dictionary<DateTime, int> dicTryOpenCounter)
        {
            try
            {
                int nAboutToPlayAtListIndex = 0;
                DevPlaybackInfos objLastPlayedRecord = null;
                DevPlaybackInfos objRecordAboutToPlay = null;
                DateTime objAboutToPlayKey = DateTime.Now;
                nSearchResult = SearchNearestRecordToPlay(
                    bHasStopOnce, objPlayControlerUITime, _objPlaybackState._nCurrentPbPath, out nAboutToPlayAtListIndex,
                    out objLastPlayedRecord, out objRecordAboutToPlay, out objAboutToPlayKey);
                if (_nSDKDefinedDevType != SDKDefinedDevType.DevTypePVMS)
                {
                    if (objLastPlayedRecord != null &&
                    _objPlayingCtrlFlags._bIsOperateChan)
                    {
                        //close local
                        DevicePlaybackManager.ClosePlayback(_objDeviceViewKeys._objDevKeysInPlayer, _objPlayingCtrlFlags._nNVRUniquePlayChan, false);
                        Thread.Sleep(500);
                    }
                }
                // A search code or no record ends this attempt with nPlayRet unchanged.
                if (nSearchResult != 0 || objRecordAboutToPlay == null)
                {
                    return nSearchResult;
                }

                // Non-operating channels open in rewind mode.
                bool bIsPlayAsRewind = !_objPlayingCtrlFlags._bIsOperateChan;
                nPlayRet = DevicePlaybackManager.OpenPlayback(
                    _objDeviceViewKeys._objDevKeysInPlayer,
                    _objPlayingCtrlFlags._nNVRUniquePlayChan,
                    objRecordAboutToPlay,
                    bIsPlayAsRewind);
                if (nPlayRet == 0) //playable look for next
                {
                    // For an NVR, a successful open clears a pending seek, so no seek command is
                    // queued for it.
                    if (_nSDKDefinedDevType == SDKDefinedDevType.DevTypePVMS && _objSeekToTimeParams.bIsNeedSeek)//NVR auto seek
                    {
                        SetSeekFlag(false);
                    }
                    SetRecordFilePlayed(objAboutToPlayKey);
                }
                else //err open  打开失败
                {
                    if (!dicTryOpenCounter.ContainsKey(objAboutToPlayKey))
                    {
                        dicTryOpenCounter.Add(objAboutToPlayKey, 0);
                    }
                    else
                    {
                        dicTryOpenCounter[objAboutToPlayKey] += 1;
                    }
                    if (dicTryOpenCounter[objAboutToPlayKey] == nFailMaxCount)
                    {
                        SetRecordFilePlayed(objAboutToPlayKey);
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return nSearchResult;
        }

        /// <summary>
        /// Device cleanup at play exit, skipped for local and cloud playback. It clears the
        /// buffers, then closes the device record. The quit-play flag goes to the device when
        /// playback is not marked playing or this pane is not the operating channel; otherwise the
        /// close is logged.
        /// </summary>
        private void DoDeviceTaskAtPlayExit(bool bIsLocalOrCloudPlayback) //close 停止播放
        {
            try
            {
                if (bIsLocalOrCloudPlayback)
                {
                    return;
                }

                CleanPlaybackStreams();
                if (!DeviceViewKeys.IsDevInfosNotNull(ref _objDeviceViewKeys))
                {
                    return;//offline
                }

                bool bIsNeedSetDeviceToQuitPlay = !_objPlaybackState._bIsPlaying || !_objPlayingCtrlFlags._bIsOperateChan;
                DevicePlaybackManager.ClosePlayback(_objDeviceViewKeys._objDevKeysInPlayer, _objPlayingCtrlFlags._nNVRUniquePlayChan, bIsNeedSetDeviceToQuitPlay);
                if (!bIsNeedSetDeviceToQuitPlay)
                {
                    LogHelper.WriteDebugLog(
                    0,
                    LogWriteFilter._nPlaybackDebugLog,
                    "Extend After Playback Close",
                    _objDevParams._nOperateChannel,
                    _nPlayerChan);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Recomputes the speed-scaled frame thresholds after each video play attempt. The first
        /// time a DVR or audio-video stream reports new frame totals, it stores them, updates the
        /// UI total and, for ALVOVIA IPCs, sets the record end from the reported duration.
        /// Thresholds above the frames left are cut: begin-play to 70% and begin-wait to 10%.
        /// Example: 200 total and 150 played leave 50, so thresholds above 50 become 35 and 5.
        /// </summary>
        private void CalcAVSpeedInfos(UInt32 nPlayedFrames)
        {
            try
            {
                // Recomputed here as well as in CalcVideoPTSPlayInterval, because this method also
                // runs for frames that did not play.
                _bIsEightSpeedPlay = _nPlaySpeedRate >= 8;
                _nMinBeginWaitFrameBySpeed = (int)(_nMinBeginWaitFrame * _nPlaySpeedRate);
                _nMinBeginPlayFrameBySpeed = (int)(_nMinBeginPlayFrame * _nPlaySpeedRate);

                // Only device-recorded IPC streams that take the ALVOVIA path, or audio-video device
                // playback, go on to read the device frame totals.
                if (_nVMSDevType != VMSDevType._DVR && _objPlaybackState._nCurrentPbPath != PlaybackPathType.DevicePlaybackAudioVideo)
                {
                    return;
                }

                DevDynamicDatas objNewIPCDynamicDatas = null;
                _objDevParams.GetDevDynamicDatas(ref objNewIPCDynamicDatas);
                // Only the first notice of new totals is taken; clearing bIsNewIPCPlaybackTime
                // below makes later frames skip this block.
                if (_objPlayingCtrlFlags._bIPCHasSetFrameRate || _objDevParams == null || objNewIPCDynamicDatas == null ||
                    !objNewIPCDynamicDatas.bIsNewIPCPlaybackTime || objNewIPCDynamicDatas.IPCPlaybackTotalFrames <= 0)
                {
                    return;
                }

                objNewIPCDynamicDatas.bIsNewIPCPlaybackTime = false;

                _objPlayingCtrlFlags._objDevDynamicDatas = objNewIPCDynamicDatas;
                _objPlayingCtrlFlags._bIPCHasSetFrameRate = true;


                if (_objPlaybackUICtrlModule != null)
                {
                    _objPlaybackUICtrlModule._PlaybackTotalFrames = objNewIPCDynamicDatas.IPCPlaybackTotalFrames;
                }

                if (_nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_IPC)
                {
                    // Example: a begin of 10:00:00 with a total time of 90000 ms gives an end of
                    // 10:01:30.
                    _objLastPlaybackInfos._objPlayingEndTime = _objLastPlaybackInfos._objPlayingBeginTime.AddMilliseconds(objNewIPCDynamicDatas.IPCPlaybackTotalTime);
                    SetAboutToPlayInfos(
                        false
                        , _objLastPlaybackInfos._objPlayingBeginTime
                        , _objLastPlaybackInfos._objPlayingEndTime
                        , _objLastPlaybackInfos._objPlayingBeginTime);
                }

                // The unsigned difference is cast to int, so a played count above the total comes
                // out negative and returns here. Example: 100 total and 150 played give -50.
                int nDevLastPlayedFrames = (int)(_objPlayingCtrlFlags._objDevDynamicDatas.IPCPlaybackTotalFrames - nPlayedFrames);
                if (nDevLastPlayedFrames <= 0)
                {
                    return;
                }


                if (_nMinBeginPlayFrameBySpeed > nDevLastPlayedFrames)
                {
                    _nMinBeginPlayFrameBySpeed = (int)(nDevLastPlayedFrames * 0.7);
                }
                if (_nMinBeginWaitFrameBySpeed > nDevLastPlayedFrames)
                {
                    _nMinBeginWaitFrameBySpeed = (int)(nDevLastPlayedFrames * 0.1);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
                    // After the wait timeout, both thresholds are forced to zero, so the D3D
                    // player is given no frames to wait for.
                    if (_bIsPlayAtWaitTimeout)
                    {
                        _nMinBeginWaitFrameBySpeed = 0;
                        _nMinBeginPlayFrameBySpeed = 0;
                    }
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }
        }


        /// <summary>
        /// Checks one fetched frame and stores it in the D3D player under the operating channel.
        /// Empty or null frames are flagged bad. While the key-frame gate is set, video frames with
        /// iKey 0 are dropped without being flagged. A particular iFrameTag value sets the
        /// wait-timeout flag.
        /// </summary>
        private unsafe void StoreDevicePlaybackStreams(bool bIsAudioNotVideo, int nStreamOutLen, in CynoNia.SDK.ALVOVIA_FRAME* pStreamFrame, out bool bIsBadStream)
        {
            bIsBadStream = false;
            try
            {
                //sdk干扰
                if (nStreamOutLen <= 0 || (byte*)pStreamFrame == null)
                {
                    bIsBadStream = true;
                    return;
                }
                // The tag is compared as a raw integer; a match sets _bIsPlayAtWaitTimeout, which
                // later zeroes the begin thresholds and hides the waiting UI.
                if((*pStreamFrame).iFrameTag == 1178944080)
                {
                    _bIsPlayAtWaitTimeout = true;
                }

                if (!bIsAudioNotVideo)
                {
                    if (_bIsNeedWaitNewVideoIFrame)
                    {
                        if ((*pStreamFrame).iKey == 0)
                        {
                            return;
                        }
                        // The first key frame opens the gate, and this frame and all later ones
                        // are stored.
                        _bIsNeedWaitNewVideoIFrame = false;
                    }
                }

                int nCurrentChan = _objDevParams._nOperateChannel;
                _objD3DPlayerHelper.StorePlaybackFrames(
                    bIsAudioNotVideo,
                    nCurrentChan,
                    in pStreamFrame);

            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Sets the video pacing interval after a played frame, in three ways. Foreign-SDK DVR
        /// records with known totals use the device's milliseconds per frame and refresh the speed
        /// from the UI. Streams with video PTS use the gap to the previous frame's PTS. Others use
        /// 55 ms. SetAVStreamSleepTime also receives the speed and the video-to-audio sync flag.
        /// </summary>
        private void CalcVideoPTSPlayInterval(UInt32 nPlayedFrames, UInt64 nCurrentPTS, bool bNeedSyncVideoToAudio)
        {
            try
            {
                _bIsEightSpeedPlay = _nPlaySpeedRate >= 8;
                double nFinalSpeedRate = _nPlaySpeedRate;

                if (_nDevSDKType == DevSDKType.ForeignDevSDK && _nVMSDevType == VMSDevType._DVR && _objPlayingCtrlFlags._bIPCHasSetFrameRate)
                {
                    bool bIsRewindPlayback, bIsNaturalPlaybackOrFalseBlackPlayback;
                    _nPlaySpeedRate = nFinalSpeedRate = PlaybackUICtrlModule.GetPlaybackSpeedRate(out bIsRewindPlayback, out bIsNaturalPlaybackOrFalseBlackPlayback); //not need stop playback
                    _objPlayingCtrlFlags.SetAVStreamSleepTime((Int32)_objPlayingCtrlFlags._objDevDynamicDatas.IPCPlaybackMillsecsPerFrame, nFinalSpeedRate, bNeedSyncVideoToAudio);
                    return;
                }

                if (_bHasVideoPTS)
                {
                    if (_objPlayingCtrlFlags._nPTSOfLastFrame > 0 && nCurrentPTS > 0)
                    {
                        // Example: PTS 40040 after 40000 gives 40. The unsigned difference is cast
                        // to Int32 before Math.Abs, so a small backward jump also gives a positive
                        // gap. The gap is kept unchanged when either PTS is zero.
                        _objPlayingCtrlFlags._nAVPlayPTSInterval = Math.Abs((Int32)(nCurrentPTS - _objPlayingCtrlFlags._nPTSOfLastFrame));
                    }
                    // The current PTS is stored even when it is zero, so the next frame compares
                    // against it.
                    _objPlayingCtrlFlags._nPTSOfLastFrame = nCurrentPTS;
                    _objPlayingCtrlFlags.SetAVStreamSleepTime(_objPlayingCtrlFlags._nAVPlayPTSInterval, nFinalSpeedRate, bNeedSyncVideoToAudio);
                }
                else
                {
                    // Without video PTS, a fixed 55 ms per frame is used before the speed is
                    // applied.
                    _objPlayingCtrlFlags.SetAVStreamSleepTime(55, nFinalSpeedRate, bNeedSyncVideoToAudio);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Advances the played-frame counter in the UI module and returns it. Cloud SDK streams
        /// derive it from the video PTS minus the record's begin ticks times 1000; other streams
        /// add one per played frame. Within 20 frames of a DVR record's total, a count that has not
        /// changed between two calls sets a natural quit, which ends the worker without an end
        /// frame from the device.
        /// </summary>
        private void CalcIPCPlayedPercent(bool bIsPlaySuccess, out UInt32 nPlayedFrames)
        {
            nPlayedFrames = 0;
            try
            {
                if (_objPlaybackUICtrlModule == null)
                {
                    return;
                }

                if (bIsPlaySuccess)
                {
                    if (_nDevSDKType == DevSDKType.SDKType_VMS) //cloud platform!
                    {
                        _objPlaybackUICtrlModule._PlaybackCurrentFrames = (UInt32)(_nCurrentVideoFramePTS - _objRecordInPlaying._nBeginTimeTicks * 1000);
                    }
                    else
                    {
                        _objPlaybackUICtrlModule._PlaybackCurrentFrames++;
                    }
                }

                nPlayedFrames = _objPlaybackUICtrlModule._PlaybackCurrentFrames;
                //no ending frame
                if (_nVMSDevType == VMSDevType._DVR && _objPlayingCtrlFlags._objDevDynamicDatas.IPCPlaybackTotalFrames > 0 &&
                    _objPlayingCtrlFlags._objDevDynamicDatas.IPCPlaybackTotalFrames <= nPlayedFrames + 20)
                {
                    if (_objPlayingCtrlFlags._objDevDynamicDatas.IPCPlayingFrames != nPlayedFrames)
                    {
                        _objPlayingCtrlFlags._objDevDynamicDatas.IPCPlayingFrames = nPlayedFrames;
                    }
                    else
                    {
                        bool bIsQuitFlag = false;
                        bool bIsQuit = true;
                        SetWorkerThreadQuitFlag(bIsQuitFlag, bIsQuit, "Calc IPC Frame Played-Percent");
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        //audio
        private bool PlayOneAudioStream(ref UInt64 nLastAudioPTS, ref MainWindowModule objMainWindowModule)
        {
            // Plays one audio frame only when the record has stream data, the playback toolbar is
            // shown, the user has not paused, the window is not waiting for the stream and voice
            // mode is supported. Otherwise it returns false, which makes the audio loop clear its
            // audio player.
            bool bIsPlaySuccessEver = false;
            try
            {
                if (_objPlaybackUICtrlModule == null || !_objPlaybackUICtrlModule._IsPlaybackHasStream)
                {
                    return bIsPlaySuccessEver;
                }

                if (objMainWindowModule == null || objMainWindowModule._ToolBarType != ToolBarType.PlaybackBar)
                {
                    return bIsPlaySuccessEver;
                }

                if (_objPlaybackState._bIsPlaybackManualPaused)
                {
                    return bIsPlaySuccessEver;
                }


                if (_objPlaybackWndModule._IsWaitingStream || _objPlaybackWndModule._IsNoSupportVoiceMode)
                {
                    return bIsPlaySuccessEver;
                }
                bIsPlaySuccessEver = CheckNPlayAudio(ref nLastAudioPTS);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return bIsPlaySuccessEver;
        }

        /// <summary>
        /// Plays one buffered audio frame and updates the audio pacing. The sync check runs before
        /// the play call, so it compares the previous audio PTS with the current video PTS. The
        /// interval is the absolute PTS change; a catch-up request overrides it with 5 so audio
        /// frames follow faster.
        /// </summary>
        private bool CheckNPlayAudio(ref UInt64 nLastAudioPTS)
        {
            bool bIsPlaySuccessEver = false;
            try
            {
                bool bNeedSyncAudioToVideo = AVStreamParams.CheckIfNeedSyncPlaybackAudioToVideo(
                    _bHasAudioPTS, _nCurrentAudioFramePTS, _bHasVideoPTS, _nCurrentVideoFramePTS, ref _nAudioSyncTryCount);
                // The mute state is passed to the D3D player with each frame.
                bIsPlaySuccessEver = _objD3DPlayerHelper.PlayOnePlaybackAudioStream(ref _nCurrentAudioFramePTS, _objPlaybackState._bIsMediaVolumeOpened);

                // The Int64 casts keep the difference signed before Math.Abs. Example: 2000 then
                // 2064 gives 64. The first frame after a reset is compared with 0.
                _nAudioPTSInterval = (UInt64)Math.Abs((Int64)_nCurrentAudioFramePTS - (Int64)nLastAudioPTS);
                nLastAudioPTS = _nCurrentAudioFramePTS;
                // A zero PTS or a repeated PTS does not mark audio as timed.
                if (_nCurrentAudioFramePTS > 0 && _nAudioPTSInterval > 0)
                {
                    _bHasAudioPTS = true;
                }
                if (bNeedSyncAudioToVideo)
                {
                    _nAudioPTSInterval = 5;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return bIsPlaySuccessEver;
        }

        //video
        private bool PlayOneVideoStream(
            ref int nLastStoredStreamCount,
            ref DateTime objNoMoreStreamTimeout,
            ref DateTime objNoPlayTimeout,
            out int nStoredStreamCounter)
        {
            // Plays one buffered video frame and maintains two 30 s stall deadlines held by the
            // caller: one for no change in the buffered count, one for no played frame. It then
            // updates the frame count, thresholds and pacing. The finally block applies device
            // flow control from the buffered count.
            bool bIsPlaySuccessEver = false;
            // Starts at the sentinel; the finally block applies pause or resume only if the D3D
            // player wrote a real count.
            nStoredStreamCounter = _nInitedFrameCount;

            try
            {
                if (_objPlaybackState == null || _objPlaybackUICtrlModule == null)
                {
                    return bIsPlaySuccessEver;
                }

                // While there is no stream or the user drags the slider, no play attempt is made
                // and the sentinel count is returned.
                if (!_objPlaybackUICtrlModule._IsPlaybackHasStream || _objPlaybackUICtrlModule._IsUserDragPlaybackSlider)
                {
                    return bIsPlaySuccessEver;
                }

                if (_objPlaybackState._bIsPlaybackManualPaused)
                {
                    return bIsPlaySuccessEver;
                }

                bool bIsEndOfStream = false;
                bool bIsNeedResetPlayer = false;
                // Computed before playing, so it reflects the state before this frame's PTS is
                // written.
                bool bNeedSyncVideoToAudioCurrent = AVStreamParams.CheckIfNeedSyncPlaybackVideoToAudio(
                    _bHasAudioPTS, _nCurrentAudioFramePTS,
                    _bHasVideoPTS, _nCurrentVideoFramePTS,
                    ref _nVideoSyncTryCount);
                bIsPlaySuccessEver = _objD3DPlayerHelper.PlayOnePlaybackVideoStream(
                    _bIsEightSpeedPlay,
                    _nMinBeginWaitFrameBySpeed,
                    _nMinBeginPlayFrameBySpeed,
                    ref nStoredStreamCounter,
                    out _nCurrentVideoFramePTS,
                    out bIsNeedResetPlayer,
                    out bIsEndOfStream);
                if (bIsPlaySuccessEver && !_bIsCanPlayAudio)
                {
                    // The first played video frame, including the first after a resume, lets the
                    // audio loop start.
                    _bIsCanPlayAudio = true; //first frame from Resume of Pause
                }

                // End of stream sets a natural quit and returns true, so the loop does not treat
                // it as a missing frame.
                if (bIsEndOfStream)
                {
                    bool bIsQuitFlag = false;
                    bool bIsQuit = true;
                    SetWorkerThreadQuitFlag(bIsQuitFlag, bIsQuit, "Play One AV Stream Frame End Flag");
                    bIsPlaySuccessEver = true;
                    return bIsPlaySuccessEver;
                }

                // The no-more-stream deadline moves only when the buffered count changes. Example:
                // a count stuck at 37 for 30 s lets that deadline pass.
                if (nLastStoredStreamCount != nStoredStreamCounter)
                {
                    nLastStoredStreamCount = nStoredStreamCounter;
                    objNoMoreStreamTimeout = DateTime.Now.AddSeconds(30); //auto launch
                }
                // A played frame sets the wait-timeout flag and pushes the no-play deadline 30 s
                // ahead.
                if (bIsPlaySuccessEver)
                {
                    _bIsPlayAtWaitTimeout = true;
                    objNoPlayTimeout = DateTime.Now.AddSeconds(30);
                }
                // When either deadline passes, both are renewed and the wait-timeout flag is set.
                // This hides the waiting UI and zeroes the begin thresholds instead of ending
                // playback.
                if (objNoMoreStreamTimeout.CompareTo(DateTime.Now) < 0 || objNoPlayTimeout.CompareTo(DateTime.Now) < 0)
                {
                    objNoPlayTimeout = DateTime.Now.AddSeconds(30);
                    objNoMoreStreamTimeout = DateTime.Now.AddSeconds(30);
                    _bIsPlayAtWaitTimeout = true;
                }

                UInt32 nPlayedFrames = 0;
                // The frame count and thresholds are updated even for failed attempts; the PTS
                // interval below only for played frames.
                CalcIPCPlayedPercent(bIsPlaySuccessEver, out nPlayedFrames);
                CalcAVSpeedInfos(nPlayedFrames);

                // A reset request from the D3D player rebuilds it and skips the pacing update for
                // this frame.
                if (bIsNeedResetPlayer)
                {
                    ResetD3DPlayer();
                    return bIsPlaySuccessEver;
                }

                if (!bIsPlaySuccessEver)
                {
                    return bIsPlaySuccessEver;
                }
                CalcVideoPTSPlayInterval(nPlayedFrames, _nCurrentVideoFramePTS, bNeedSyncVideoToAudioCurrent); //calc one video frame interval time
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
                    // Flow control on the device. At 10240 or more buffered frames the device is
                    // paused, at 100 or fewer it is resumed, and counts in between leave it as it
                    // is. HandleAutoPauseOrResumeStream ignores repeated requests.
                    if (_nInitedFrameCount != nStoredStreamCounter)
                    {
                        if (nStoredStreamCounter >= _nMaxFrameNum)//too many frame,pause demux immediately
                        {
                            HandleAutoPauseOrResumeStream(true);
                        }
                        else if (nStoredStreamCounter <= _nMinFrameNum)//less than _nMinFrameNum, auto run one
                        {
                            HandleAutoPauseOrResumeStream(false);
                        }
                    }
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }

            return bIsPlaySuccessEver;
        }

        /// <summary>
        /// Video play loop, run on its queue until IsAVThreadCanProceed fails. Each pass tries one
        /// frame. A miss refreshes the waiting overlay and its progress; a hit clears waiting and
        /// stamps the last-play time. The finally block paces every pass by the computed interval
        /// minus the time already spent.
        /// </summary>
        private void HandlePlayVideoStreamsSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            Int64 nTotalSleepTimeAtPlay = 0;
            Int64 nTotalSleepTimeAfterPlay = 0;

            try
            {
                bool bShow2Times = true;
                RefreshStreamWaittingUI(true, bShow2Times);

                // Stamped at start so the 30 s freshness test does not fire before the first
                // frame.
                _objPlayingCtrlTimes._objAVStreamLastPlayTime = DateTime.Now;
                MainWindowModule objMainWindowModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return;//exit
                }


                int nPlayedCounter = 0;
                int nStoredStreamCounter = _nInitedFrameCount;
                int nLastStoredStreamCount = 0;
                int nSleepTime = 0;

                Int64 nLastFrameFinishAtTick = DateTime.Now.Ticks;
                Int64 nCurrFrameFinishAtTick = 0;


                DateTime objNoMoreStreamTimeout = DateTime.Now.AddSeconds(30);
                DateTime objNoPlayTimeout = DateTime.Now.AddSeconds(30);
                while (IsAVThreadCanProceed(ref objMainWindowModule))
                {
                    try
                    {
                        if (!PlayOneVideoStream(ref nLastStoredStreamCount,
                            ref objNoMoreStreamTimeout,
                            ref objNoPlayTimeout,
                            out nStoredStreamCounter))
                        {
                            if(nStoredStreamCounter != _nInitedFrameCount)
                            {
                                // The waiting overlay is shown again only when the player reported
                                // a count, the overlay is off and the record is playable.
                                if (_objPlaybackWndModule?._IsWaitingStream == false && _objPlayingCtrlFlags._bIsRecordCanPlay)
                                {
                                    RefreshStreamWaittingUI(true, bShow2Times);
                                }
                            }

                            if (_objPlayingCtrlFlags._bIPCHasSetFrameRate && _nMinBeginPlayFrameBySpeed > 0 &&
                                nStoredStreamCounter != _nInitedFrameCount)
                            {
                                // Progress is a percentage of the begin-play threshold. Example:
                                // 35 buffered against a threshold of 70 gives 50. The guard keeps
                                // the divisor above zero.
                                _objPlaybackWndModule._WaitProgress = nStoredStreamCounter * 100 / _nMinBeginPlayFrameBySpeed;
                            }

                            // continue still runs the finally block, so misses are paced as well.
                            continue; //no V-frame to play
                        }

                        // The first played frame after waiting hides the overlay.
                        if (_objPlaybackWndModule?._IsWaitingStream ?? false)
                        {
                            RefreshStreamWaittingUI(false, bShow2Times);
                        }

                        nPlayedCounter++;
                        _objPlayingCtrlTimes._objAVStreamLastPlayTime = DateTime.Now;
                    }
                    catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
                    finally
                    {
                        CalcPbIntervalNSleep(ref nSleepTime, ref nLastFrameFinishAtTick, ref nCurrFrameFinishAtTick);
                        nTotalSleepTimeAfterPlay += nSleepTime;
                        // Accumulates the actual elapsed time for the exit log.
                        nTotalSleepTimeAtPlay += nCurrFrameFinishAtTick - nLastFrameFinishAtTick;
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
                    string sEndLog = "== Exit AV-Play-Task ==, TotalSleepTimeAtPlay:" + nTotalSleepTimeAtPlay.ToString() +
                        "TotalSleepTimeAfterPlay:" + nTotalSleepTimeAfterPlay.ToString();
                    WriteMainLogicDebugLog(sEndLog);
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }
        }

        /// <summary>
        /// Chooses the audio delay: 2 ms when audio is timed but the last interval was zero, the
        /// PTS interval when it lies between 1 and 199, and 55 ms otherwise. It then divides by the
        /// play speed and subtracts the time already spent. Example: an interval of 64 at 2x speed
        /// gives 32 ms before that subtraction.
        /// </summary>
        private void CalcAudioIntervalNSleep(
            ref int nSleepTime, ref Int64 nLastFrameFinishAtTick, ref Int64 nCurrFrameFinishAtTick)
        {
            try
            {
                if (_nAudioPTSInterval == 0 && _bHasAudioPTS)
                {
                    nSleepTime = 2;
                }
                else
                {
                    nSleepTime = (int)((_nAudioPTSInterval > 0 && _nAudioPTSInterval < 200) ? (Int64)_nAudioPTSInterval : 55);
                }

                if (_nPlaySpeedRate > 0)
                {
                    nSleepTime = (int)(nSleepTime / _nPlaySpeedRate);
                }
                this.CalcAVIntervalNSleep(false, ref nSleepTime, ref nLastFrameFinishAtTick, ref nCurrFrameFinishAtTick);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Sleeps for what remains of the target interval after subtracting the time since the last
        /// frame finished, capped at 1000 ms. Example: a 40 ms target with 15 ms already passed
        /// sleeps 25. If the work took longer than the target, there is no sleep and the reference
        /// tick moves to now, so a late frame does not shorten the next interval.
        /// </summary>
        private void CalcAVIntervalNSleep(bool bIsCallFromVideo, ref int nSleepTime, ref Int64 nLastFrameFinishAtTick, ref Int64 nCurrFrameFinishAtTick)
        {
            try
            {
                nCurrFrameFinishAtTick = DateTime.Now.Ticks;
                int nPassedSleepTime = (int)((nCurrFrameFinishAtTick - nLastFrameFinishAtTick) / TimeSpan.TicksPerMillisecond);
                nSleepTime = nSleepTime - nPassedSleepTime;
                if (nSleepTime < 0)
                {
                    nLastFrameFinishAtTick = nCurrFrameFinishAtTick;
                    return;
                }

                if (nSleepTime > 1000)
                {
                    nSleepTime = 1000;
                }
                Thread.Sleep(nSleepTime);
                nLastFrameFinishAtTick = DateTime.Now.Ticks;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Audio play loop. It idles until the video loop opens the audio gate, then plays one
        /// frame per pass. When audio stops after playing, it clears the audio player once. Pacing
        /// runs in finally on every pass, idle ones included, so idling waits about 55 ms divided
        /// by the speed instead of spinning.
        /// </summary>
        private void HandlePlayAudioStreamsSync(out bool bIsNeedClearCurrentThreadTasks)
        {

            bIsNeedClearCurrentThreadTasks = false;
            int nPlayCounter = 0;
            try
            {
                bool bHasPlayAudio = false;
                int nSleepTime = 0;
                Int64 nLastFrameFinishAtTick = 0;
                Int64 nCurrFrameFinishAtTick = 0;

                MainWindowModule objMainWindowModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return;//exit
                }

                CynoNia.Defines.GlobalDefines.IsUseTestLogUI();
                UInt64 nLastAudioPTS = 0;
                nLastFrameFinishAtTick = DateTime.Now.Ticks;

                while (IsAVThreadCanProceed(ref objMainWindowModule))
                {
                    try
                    {

                        if (!_bIsCanPlayAudio)
                        {
                            continue;
                        }

                        //play succeed or m-frame
                        if (!PlayOneAudioStream(ref nLastAudioPTS, ref objMainWindowModule))
                        {
                            // A failed or skipped frame clears the audio player once, and only if
                            // audio had been playing.
                            SwitchToNoAudioMode(ref bHasPlayAudio);
                            continue;
                        }

                        bHasPlayAudio = true;

                        nPlayCounter += 1;
                    }
                    catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
                    finally
                    {
                        //sync thread and get next audio stream pts
                        CalcAudioIntervalNSleep(ref nSleepTime, ref nLastFrameFinishAtTick, ref nCurrFrameFinishAtTick);
                    }
                }

                // After the loop ends, the audio player is cleared if audio was still marked as
                // playing.
                SwitchToNoAudioMode(ref bHasPlayAudio);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }
        /// <summary>
        /// Pauses or resumes the device stream only on a state change, tracked by
        /// _bIsSyncStreamPaused, so repeated threshold hits send a single command.
        /// PushPauseOrResumeTask also uses it for user pauses on the device paths.
        /// </summary>
        private void HandleAutoPauseOrResumeStream(bool bIsPause)
        {
            try
            {
                if (bIsPause)
                {
                    if (_objPlaybackState._bIsSyncStreamPaused)
                    {
                        return;
                    }
                    DevicePlaybackManager.PausePlayback(ref _objDeviceViewKeys);
                    _objPlaybackState._bIsSyncStreamPaused = true;
                }
                else
                {
                    if (!_objPlaybackState._bIsSyncStreamPaused)
                    {
                        return;
                    }
                    DevicePlaybackManager.ResumePlayback(ref _objDeviceViewKeys);
                    _objPlaybackState._bIsSyncStreamPaused = false;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        #endregion

        #region CallByInternalFunctions

        /// <summary>
        /// The player channel is stored after InitializeComponent; HandleLoaded does the rest of
        /// the setup.
        /// </summary>
        public PlaybackWnd(int nPlayerChan)
        {
            try
            {
                InitializeComponent();
                _nPlayerChan = nPlayerChan;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Applies the pane style to the D3D image and, when VLC content exists, to its Viewbox.
        /// </summary>
        public void SwitchPlayerWndStyle(PlayerWndStyle nPlayerWndStyle)
        {
            try
            {
                DialogHelper.SwitchPlayerWndStyle(nPlayerWndStyle, ref VideoImageItem);
                if (VLCMediaItem.Content != null)
                {
                    Viewbox objViewbox = VLCMediaItem.Content as Viewbox;
                    DialogHelper.SwitchPlayerWndStyle(nPlayerWndStyle, ref objViewbox);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// new seek
        /// </summary>
        /// <param name="objBeginTime"></param>
        /// <param name="objSeekToTime"></param>
        /// <param name="objEndTime"></param>
        /// <param name="bIsSeekPlayNotStartNewPlay"></param>
        public void PushSeekTask(DateTime objBeginTime, DateTime objSeekToTime, DateTime objEndTime, bool bIsSeekPlayNotStartNewPlay)
        {
            try
            {
                // SetPlaybackSeekTask clamps the times and, when the flag is true, starts a
                // seek-mode worker.
                SetPlaybackSeekTask(objBeginTime, objSeekToTime, objEndTime, bIsSeekPlayNotStartNewPlay);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Converts a fraction of the current record into a seek time. Example: a 10-minute record
        /// at 0.25 gives begin plus 150000 ms. A span longer than one day is treated as zero, so
        /// the seek lands on the begin time.
        /// </summary>
        public void PushSeekTask(double nPlaySeekPercent) //value should between 0 and 1
        {
            try
            {
                UInt64 nTimeSpans = TimeHelper.GetTwoTimeContainMillSecs(_objLastPlaybackInfos._objPlayingBeginTime, _objLastPlaybackInfos._objPlayingEndTime);
                if (nTimeSpans > (UInt64)GlobalDefines._nOneDayMillSecTicks)
                {
                    nTimeSpans = 0;
                }
                double nMillSecsToSeek = nTimeSpans * nPlaySeekPercent;
                DateTime objPlayingSeekTime = _objLastPlaybackInfos._objPlayingBeginTime.AddMilliseconds(nMillSecsToSeek);
                SetPlaybackSeekTask(_objLastPlaybackInfos._objPlayingBeginTime, objPlayingSeekTime, _objLastPlaybackInfos._objPlayingEndTime, true);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Records the user's pause, which the fetch loop and both play loops read, and applies it
        /// by path: VLC pause or resume for local and cloud files, or a device pause or resume for
        /// the stream paths. Other paths only record the flag.
        /// </summary>
        public void PushPauseOrResumeTask(bool bIsPause)
        {
            try
            {
                if (_objPlaybackState == null)
                {
                    return;
                }

                _objPlaybackState._bIsPlaybackManualPaused = bIsPause;
                switch (_objPlaybackState._nCurrentPbPath)
                {
                    case PlaybackPathType.DevicePlaybackLocal:
                    case PlaybackPathType.VMSCloudCPURecord:
                        {
                            if (bIsPause)
                            {
                                PauseLocalOrCloudPlayer();
                            }
                            else
                            {
                                ResumeLocalOrCloudPlayer();
                            }
                        }
                        break;
                    case PlaybackPathType.DevicePlaybackOnlyVideo:
                    case PlaybackPathType.DevicePlaybackAudioVideo:
                        {
                            HandleAutoPauseOrResumeStream(bIsPause);
                        }
                        break;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Starts a fresh, non-seek worker for the given path.
        /// </summary>
        public void PushStartTask(PlaybackPathType nPlaybackPath)
        {
            try
            {
                CreateWorkerThread(false, nPlaybackPath);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Updates the channel name on the UI thread; it is skipped during dispatcher shutdown and
        /// when there is no name.
        /// </summary>
        public void RefreshPlayWndUI()
        {
            try
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }

                if (_objDeviceViewKeys == null || StringHelper.IsEmpty(ref _objDeviceViewKeys._sDevShowName))
                {
                    return;
                }

#pragma warning disable CA2000 // Dispose objects before losing scope
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    VideoChanNameText.Text = _objDeviceViewKeys._sDevShowName;
                });
#pragma warning restore CA2000 // Dispose objects before losing scope
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Stores the caller's list by reference; this class changes its entries' _bHasPlayed flags
        /// in place.
        /// </summary>
        public void SetPlaybackFileList(SortedList<DateTime, DevPlaybackInfos> listPlaybackInfos)
        {
            try
            {
                _listPlaybackFileInfos = listPlaybackInfos;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// True when this pane holds complete keys for the given device key and channel.
        /// </summary>
        public bool CheckPlayerKeys(string sDevUniqueKey, int nDevChannel)
        {
            try
            {
                return DeviceViewKeys.IsDevInfosNotNull(ref _objDeviceViewKeys) &&
                    sDevUniqueKey == _objDevParams._sDevUniqueKey &&
                    nDevChannel == _objDevParams._nOperateChannel;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return false;
        }

        /// <summary>
        /// Binds the pane to a device. It builds the device parameters for its channel and key,
        /// using channel 0 and an empty key when the keys are incomplete. It then refreshes
        /// availability and rebuilds the NVR play-channel mask from the recordable channels.
        /// </summary>
        public void SetPlayerKey(DeviceViewKeys objDeviceViewKeys)
        {
            try
            {
                _objDeviceViewKeys = objDeviceViewKeys;

                int nDevChannel = 0;
                string sDevUniqueKey = string.Empty;
                if (DeviceViewKeys.IsDevInfosNotNull(ref objDeviceViewKeys))
                {
                    nDevChannel = objDeviceViewKeys._objDevKeysInPlayer._nDevChannel;
                    sDevUniqueKey = objDeviceViewKeys?._objDevKeysInPlayer?._sDevUniqueKey;
                }

                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBusinessHelper.CreateSetupViewDevParams(nDevChannel, sDevUniqueKey, ref _objDevParams);

                //1
                SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, false, false);

                _objPlayingCtrlFlags._nNVRUniquePlayChan = 0;
                //2
                foreach (var objPair in _objDeviceViewKeys._dicNVRUniqueOperateChans)
                {
                    if (objPair.Value != RecordChanAbility.NoRecord)
                    {
                        // Each recordable channel adds bit Key. Example: recordable channels 0 and
                        // 3 give 1 + 8 = 9. Dictionary keys are unique, so += builds the same mask
                        // as a bitwise or.
                        _objPlayingCtrlFlags._nNVRUniquePlayChan += 1 << objPair.Key;
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Stops the pane's player and returns true when the device is an H.265 IPC; other types
        /// return false.
        /// </summary>
        public bool ResetH265StyleToNormal()
        {
            try
            {
                this.UpdateDevInfo();
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if ((_objDevParams == null || _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null))
                {
                    return false;
                }

                if (objDevFlagsFromVMS._nSDKDefinedDevType == SDKDefinedDevType.DevTypeH265IPC)
                {
                    SwitchPlayerWnd(PlaybackPathType.NonePath/*stop*/, false, false, false);
                    return true;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return false;
        }

        public bool CheckIfPlaying()
        {
            try
            {
                return _objPlaybackState._bIsPlaying;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            return false;
        }

        /// <summary>
        /// Reports a new task when the located begin differs from the current record's begin, or
        /// when the seek time falls outside the record's begin and end. Otherwise the caller can
        /// seek within the record. Example: for a 10:00–10:10 record with the same begin, a seek to
        /// 10:05 is not new, but a seek to 10:12 is.
        /// </summary>
        public bool CheckIfIsNewTaskAction(ref DateTime objLocatedBeginTime, ref DateTime objLocatedSeekTime)
        {
            bool bIsNewTaskAction = false;
            try
            {
                if (objLocatedBeginTime.CompareTo(_objLastPlaybackInfos._objPlayingBeginTime) != 0)
                {
                    bIsNewTaskAction = true;
                }
                else if (objLocatedSeekTime.CompareTo(_objLastPlaybackInfos._objPlayingBeginTime) < 0)
                {
                    bIsNewTaskAction = true;
                }
                else if (objLocatedSeekTime.CompareTo(_objLastPlaybackInfos._objPlayingEndTime) > 0)
                {
                    bIsNewTaskAction = true;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return bIsNewTaskAction;
        }

        /// <summary>
        /// Updates the focus flag and the mouse-enter style together.
        /// </summary>
        public void SetFocusLine(bool bIsFocus)
        {
            try
            {
                if (_objPlaybackWndModule != null)
                {
                    _objPlaybackWndModule._IsFocus = bIsFocus;
                }

                RefreshFocusStyle(bIsFocus);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Sets both quit flags as a manual stop, reports whether playback was on for a non-idle
        /// path, and cancels the worker if it is not already cancelling.
        /// </summary>
        public void StopPlaybackThreadWorker(out bool bIsPlaying, bool bIsExitVMS = false)
        {
            bIsPlaying = false;
            try
            {
                bool bIsQuitFlag = true;
                bool bIsQuit = true;
                SetWorkerThreadQuitFlag(bIsQuitFlag, bIsQuit, "Stop Playback Worker");

                PlaybackPathType nLastPlaybackPath = PlaybackPathType.NonePath;
                if (_objLastPlaybackInfos != null)
                {
                    nLastPlaybackPath = _objPlaybackState._nCurrentPbPath;
                }

                if (nLastPlaybackPath != PlaybackPathType.NonePath)
                {
                    bIsPlaying = _objPlaybackState._bIsPlaying;
                }

                if (_threadPlaybackWorker == null || _threadPlaybackWorker.CancellationPending)
                {
                    return;
                }

                _threadPlaybackWorker.CancelAsync();
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Runs on the UI dispatcher. It stores the mute state that the audio play call reads,
        /// updates the voice button, and sets the VLC volume to 0.001 or 1.0.
        /// </summary>
        public void SetMediaElementVolume(bool bIsOpenVolume)
        {
            //send to VM-Main
            try
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }
#pragma warning disable CA2000 // Dispose objects before losing scope
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    if (!bIsOpenVolume)
                    {
                        _objPlaybackState._bIsMediaVolumeOpened = false;
                        VoiceBtn.IsChecked = false;
                        HandleSetLocalAudioVolume(0.001);
                    }
                    else
                    {
                        _objPlaybackState._bIsMediaVolumeOpened = true;
                        VoiceBtn.IsChecked = true;
                        HandleSetLocalAudioVolume(1.0);
                    }
                });
#pragma warning restore CA2000 // Dispose objects before losing scope
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Stores the no-voice flag; PlayOneAudioStream skips audio while it is set.
        /// </summary>
        public void HandleSetNoSupportMode(bool bIsNoSupportedVoiceMode)
        {
            try
            {
                if (_objPlaybackWndModule == null)
                {
                    return;
                }

                _objPlaybackWndModule._IsNoSupportVoiceMode = bIsNoSupportedVoiceMode;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        #endregion


        #region CallByUIEventHandler


        /// <summary>
        /// Asks PlaybackVideoList to apply the toggled voice state for this player channel.
        /// </summary>
        private void HandleAudio(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bIsOpenVolume = !_objPlaybackState._bIsMediaVolumeOpened;
                PlaybackVideoList.SetMediaElementVolume(_nPlayerChan, bIsOpenVolume);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }


        #endregion

        #region LayerScreenVoiceMode
        /// <summary>
        /// Seeks VLC by fraction, marks the record as having a stream, and resumes VLC playback.
        /// </summary>
        private void SeekLocalOrCloudPlayer(UInt64 nBetweenTicks, float nPlayPercent)
        {
            try
            {
                VLCPlayerModule.SeekPosition(ref _objVLCPlayerModule, ref VLCMediaItem, nPlayPercent);
                this.PlayLocalOrCloudRecordUI();
                VLCPlayerModule.ContinuePlay(ref _objVLCPlayerModule, ref VLCMediaItem);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }
        #endregion

        #region WindowsForm

        /// <summary>
        /// Prepares flags and UI, then starts a BackgroundWorker running HandlePlaybackWorkerTask.
        /// A seek keeps the current path; a new play sets the path and the new-task flag. If setup
        /// throws, finally cancels whichever worker the field holds.
        /// </summary>
        private void CreateWorkerThread(bool bIsSeekPlayNotStartNewPlay, PlaybackPathType nPlaybackPath)
        {
            bool bIsNeedSwitchPlayerWndStyleToResetDevice = true;
            try
            {
                // Marks the start as an NVR user command. HandleUniteCtrlExtendPlayback recenters
                // the NVR window on the UI time when it sees this flag, and
                // HandleExtendPrePlayback clears it after one pass.
                if (_objDeviceViewKeys != null && _objDeviceViewKeys._nSDKDefinedDevType == SDKDefinedDevType.DevTypePVMS)
                {
                    this._objPlaybackState._bIsNVRCommandFromUser = true;
                }

                if (!bIsSeekPlayNotStartNewPlay)
                {
                    PlaybackHelper.SetPlaybackPath(ref _objPlaybackState, nPlaybackPath);
                }
                this.ResetFlagsBeforePlay(bIsSeekPlayNotStartNewPlay);
                this.ResetPlayUIZoomRateNMargin(true, 0, 0, 0, 0);
                PlaybackPathType nPlaybackAfterCheck = _objPlaybackState._nCurrentPbPath;
                // Stream paths attach the D3D player to the image element before the worker
                // starts.
                if (nPlaybackAfterCheck == PlaybackPathType.DevicePlaybackOnlyVideo || nPlaybackAfterCheck == PlaybackPathType.DevicePlaybackAudioVideo)
                {
                    this.SetVideoImageUI();
                }

                // The returned worker replaces _threadPlaybackWorker, so IsAVThreadCanProceed
                // checks cancellation on the newest worker.
                WorkerBaseDispatcher.InitBackgroundWorker(this.HandlePlaybackWorkerTask, null, null, ref _threadPlaybackWorker);
                bIsNeedSwitchPlayerWndStyleToResetDevice = false;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
                    if (bIsNeedSwitchPlayerWndStyleToResetDevice)
                    {
                        if (_threadPlaybackWorker != null)
                        {
                            _threadPlaybackWorker.CancelAsync();
                        }
                    }
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }
        }

        /// <summary>
        /// Initialises the pane once loaded. It binds the modules and D3D player, creates the seek
        /// queue, marks the pane loaded (VLC init needs this), starts muted and applies the style.
        /// It also hooks the host window's close to shutdown, registers the battery UI callbacks
        /// and stores the host window handle.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitPlayWnd();

                if (_queueSeekTask == null)
                {
                    _queueSeekTask = new ConcurrentQueue<RecordAnalysisParams>();
                }

                if (_objPlayingCtrlFlags != null)
                {
                    _objPlayingCtrlFlags._bIsLoaded = true;
                }
                this.SetMediaElementVolume(false); //close it at the first time as default!
                this.SwitchPlayerWndStyle(IVYPublishDefines._nPlayerWndStyle);
#pragma warning disable CA2000 // Dispose objects before losing scope
                Window vmsMainWindow = Window.GetWindow(this);
#pragma warning restore CA2000 // Dispose objects before losing scope
                vmsMainWindow.Closed += this.HandleShutDown;

                //push handle for refresh battery
                LowPowerBatteryTimerViewUI.HandleReplayLowPowerDeviceFun = this.HandleReplayLowPowerDevice;
                LowPowerBatteryTimerViewUI.HandleExitDormantTimerFun = this.HandleExitDormantTimer;
                DialogHelper.RefreshUIVisibility(UIForDispatchItem, true);

                _ptrPlayerWndHandle = ((HwndSource)PresentationSource.FromVisual(Window.GetWindow(this))).Handle;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Creates the VLC player only after load, reusing the cached buffering handler, then
        /// reapplies the current mute state.
        /// </summary>
        private void InitVLCPlayer()
        {
            try
            {
                if (!_objPlayingCtrlFlags._bIsLoaded)
                {
                    return;
                }

                if (_ptrVLCBufferingFun == null)
                {
                    _ptrVLCBufferingFun = new EventHandler<Vlc.DotNet.Core.VlcMediaPlayerBufferingEventArgs>(this.OnVLCBuffering);
                }
                VLCPlayerModule.InitPlayer(ref _objVLCPlayerModule, ref VLCMediaItem, ref _ptrVLCBufferingFun);
                this.SetMediaElementVolume(_objPlaybackState._bIsMediaVolumeOpened);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// While waiting, shows VLC's cache percentage as progress and ends waiting once it passes
        /// 95. Example: a cache of 96 ends waiting, while 95 keeps it.
        /// </summary>
        private void OnVLCBuffering(object sender, VlcMediaPlayerBufferingEventArgs e)
        {
            try
            {
                if (_objPlaybackWndModule == null || !_objPlaybackWndModule._IsWaitingStream)
                {
                    return;
                }

                float nNewCache = e.NewCache;
                _objPlaybackWndModule._WaitProgress = (int)nNewCache;
                bool bIsWaitting = (int)nNewCache <= 95;
                bool bShow2Times = true;
                RefreshStreamWaittingUI(bIsWaitting, bShow2Times);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Tears down VLC only if the pane was loaded.
        /// </summary>
        private void UninitVLCPlayer()
        {
            try
            {
                if (!_objPlayingCtrlFlags._bIsLoaded)
                {
                    return;
                }
                VLCPlayerModule.UninitPlayer(ref _objVLCPlayerModule, ref VLCMediaItem);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Binds the DataContext module, prepares the D3D player, sets the channel labels, gets the
        /// shared UI control module and clears the waiting UI. If the DataContext is not a
        /// PlaybackWndModule, the module stays null and the focus writes throw into the catch,
        /// skipping the rest.
        /// </summary>
        private void InitPlayWnd()
        {
            try
            {
                if (DataContext is PlaybackWndModule)
                {
                    _objPlaybackWndModule = DataContext as PlaybackWndModule;
                }

                //Powered by D3D only
                ResetD3DPlayer();

                VideoChanText.Text = CynoNia.Defines.LanguageDefines._objVideoChannel.ToString() + " " + _nPlayerChan.ToString();
                if (_objDeviceViewKeys != null && !StringHelper.IsEmpty(ref _objDeviceViewKeys._sDevShowName))
                {
                    VideoChanNameText.Text = _objDeviceViewKeys._sDevShowName;
                }

                _objPlaybackWndModule._IsFocus = false;
                _objPlaybackWndModule._IsMouseEnter = false;
                PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out _objPlaybackUICtrlModule);


                bool bShow2Times = false;
                RefreshStreamWaittingUI(false, bShow2Times);
                LogHelper.WriteDebugLog(
                          0,
                          LogWriteFilter._nPlaybackDebugLog,
                          "InitPlayWnd",
                          _nPlayerChan);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Switches the pane's display mode. Stopping resets the D3D player for stream paths, or
        /// pauses or stops VLC for file paths, then sets NonePlay. The reset is skipped when the
        /// call comes from a search that found nothing. Starting selects stream mode, or VLC mode
        /// with the VLC player created.
        /// </summary>
        private void SwitchPlayerWnd(PlaybackPathType nPlaybackPath, bool bIsPlay, bool bIsExitVMS, bool bIsCallAtSearchNearestToPlayButNoFindRecord = false)
        {
            try
            {
                if (!bIsPlay)
                {
                    if (!bIsCallAtSearchNearestToPlayButNoFindRecord)
                    {
                        if (nPlaybackPath == PlaybackPathType.DevicePlaybackOnlyVideo || nPlaybackPath == PlaybackPathType.DevicePlaybackAudioVideo)
                        {
                            ResetStreamPlayerWnd();
                        }
                        else
                        {
                            ResetLocalOrCloudPlayer(bIsExitVMS);
                        }
                    }

                    if (_objPlaybackWndModule != null)
                    {
                        _objPlaybackWndModule._PlaybackWndMode = PlaybackWndMode.NonePlay;
                        _objPlaybackWndModule._BlackgroundAtStreamPlay = false;
                    }
                    return;
                }

                switch (nPlaybackPath)
                {
                    case PlaybackPathType.DevicePlaybackAudioVideo:
                    case PlaybackPathType.DevicePlaybackOnlyVideo:
                        {
                            if (_objPlaybackWndModule != null)
                            {
                                _objPlaybackWndModule._PlaybackWndMode = PlaybackWndMode.StreamPlay;
                                _objPlaybackWndModule._BlackgroundAtStreamPlay = true;
                            }
                        }
                        break;
                    case PlaybackPathType.DevicePlaybackLocal:
                    case PlaybackPathType.VMSCloudCPURecord:
                        {
                            if (_objPlaybackWndModule != null)
                            {
                                _objPlaybackWndModule._PlaybackWndMode = PlaybackWndMode.VLCPlay;
                            }
                            InitVLCPlayer();
                        }
                        break;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Sets the mouse-enter style used for focus.
        /// </summary>
        private void RefreshFocusStyle(bool bShowFocus)
        {
            try
            {
                _objPlaybackWndModule._IsMouseEnter = bShowFocus;
                LogHelper.WriteDebugLog(
                    0,
                    LogWriteFilter._nPlaybackDebugLog,
                     "RefreshFocusStyle",
                     _nPlayerChan,
                     bShowFocus);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Resets the D3D player, device UI status, name and image on the UI thread; it is skipped
        /// during dispatcher shutdown.
        /// </summary>
        private void ResetStreamPlayerWnd()
        {
            try
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }

#pragma warning disable CA2000 // Dispose objects before losing scope
                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                {
                    ResetD3DPlayer();
                    _objDevUIStatus?.ResetDevUIRelatedStatus();
                    VideoChanNameText.Text = "";
                    VideoImageItem.Source = null;
                }));
#pragma warning restore CA2000 // Dispose objects before losing scope
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Stores a pending seek and clears the wait-timeout flag. Seek and end times before the
        /// begin are raised to the begin. Example: begin 10:00 and seek 9:58 is stored as 10:00.
        /// With bIsSeekPlayNotStartNewPlay true, it also starts a worker in seek mode.
        /// </summary>
        private void SetPlaybackSeekTask(DateTime objBeginTime, DateTime objSeekToTime, DateTime objEndTime, bool bIsSeekPlayNotStartNewPlay)
        {
            try
            {
                _bIsPlayAtWaitTimeout = false;
                if (_objSeekToTimeParams != null)
                {
                    SetSeekFlag(true);
                    if (objSeekToTime.CompareTo(objBeginTime) < 0)
                    {
                        objSeekToTime = objBeginTime;
                    }

                    if (objEndTime.CompareTo(objBeginTime) < 0)
                    {
                        objEndTime = objBeginTime;
                    }

                    _objSeekToTimeParams.objSeekToTime = objSeekToTime;
                    _objSeekToTimeParams.objBeginTime = objBeginTime;
                    _objSeekToTimeParams.objEndTime = objEndTime;
                }


                if (bIsSeekPlayNotStartNewPlay)
                {
                    CreateWorkerThread(true, _objPlaybackState._nCurrentPbPath);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Pauses VLC on the UI thread; it is skipped during dispatcher shutdown.
        /// </summary>
        private void PauseLocalOrCloudPlayer()
        {
            try
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }

#pragma warning disable CA2000 // Dispose objects before losing scope
                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                {
                    VLCPlayerModule.PausePlay(ref _objVLCPlayerModule, ref VLCMediaItem);
                }));
#pragma warning restore CA2000 // Dispose objects before losing scope
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Exiting the application stops VLC; other stops only pause it.
        /// </summary>
        private void ResetLocalOrCloudPlayer(bool bIsExitVMS)
        {
            try
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }

#pragma warning disable CA2000 // Dispose objects before losing scope
                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                {
                    if (bIsExitVMS)
                    {
                        VLCPlayerModule.StopPlay(ref _objVLCPlayerModule, ref VLCMediaItem);
                    }
                    else
                    {
                        VLCPlayerModule.PausePlay(ref _objVLCPlayerModule, ref VLCMediaItem);
                    }
                }));
#pragma warning restore CA2000 // Dispose objects before losing scope
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Null or empty sources are ignored, so VLC keeps its current media.
        /// </summary>
        private void HandleVLCPlayUI(string sPlayUrl)
        {
            try
            {
                if (sPlayUrl != null && sPlayUrl.Length > 0)
                {
                    VLCPlayerModule.SetNewPlayURL(ref _objVLCPlayerModule, ref VLCMediaItem, sPlayUrl);
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Resumes VLC and marks the record as having a stream.
        /// </summary>
        private void ResumeLocalOrCloudPlayer()
        {
            try
            {
                //control media transfer speed
                VLCPlayerModule.ContinuePlay(ref _objVLCPlayerModule, ref VLCMediaItem);
                this.PlayLocalOrCloudRecordUI();
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Marks the shared UI module as having a stream, which the playback UI and play loops
        /// check.
        /// </summary>
        private void PlayLocalOrCloudRecordUI()
        {
            try
            {
                if (_objPlaybackUICtrlModule == null)
                {
                    return;
                }

                if (!_objPlaybackUICtrlModule._IsPlaybackHasStream)
                {
                    _objPlaybackUICtrlModule._IsPlaybackHasStream = true;//change to play
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Resets the timing and flag objects for a new play or a seek, and sets the new-task flag
        /// only for a new play.
        /// </summary>
        private void ResetFlagsBeforePlay(bool bIsSeekPlayNotStartNewPlay)
        {
            try
            {
                PlaybackHelper.ResetFlagsBeforePlayback(bIsSeekPlayNotStartNewPlay, ref _objPlayingCtrlTimes, ref _objPlayingCtrlFlags, ref _objPlaybackState, ref _objLastPlaybackInfos);
                this.SetNewTaskFlag(!bIsSeekPlayNotStartNewPlay);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Attaches the D3D player to VideoImageItem on the UI thread.
        /// </summary>
        private void SetVideoImageUI()
        {
            try
            {
                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                {
                    _objD3DPlayerHelper?.SetPlayer(1, ref VideoImageItem);
                }));
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Worker body. It refreshes device info, then runs the loop for the current path until
        /// that loop ends. Once the main module check has passed, it logs the exit reason and runs
        /// exit cleanup; bIsNeedPlay tells the device cleanup to skip the file paths.
        /// </summary>
        private void HandlePlaybackWorkerTask(object sender, DoWorkEventArgs e)
        {
            bool bIsPlayEverSuccess = false;
            bool bIsNeedPlay = false;
            try
            {
                MainWindowModule objMainWindowModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return;//exit
                }

                this.UpdateDevInfo();
                bIsPlayEverSuccess = true;

                //do timer task
                switch (_objPlaybackState._nCurrentPbPath)
                {
                    case PlaybackPathType.DevicePlaybackLocal:
                    case PlaybackPathType.VMSCloudCPURecord:
                        {
                            bIsNeedPlay = true;
                            this.DoLocalOrCloudPlaybackTask(ref objMainWindowModule);
                        }
                        break;
                    case PlaybackPathType.DevicePlaybackAudioVideo:
                    case PlaybackPathType.DevicePlaybackOnlyVideo:
                        {
                            if (_objPlaybackUICtrlModule != null && _objPlaybackState._nCurrentPbPath == PlaybackPathType.DevicePlaybackAudioVideo)
                            {
                                // Frame counters restart at zero for audio-video device playback.
                                _objPlaybackUICtrlModule._PlaybackCurrentFrames = 0;
                                _objPlaybackUICtrlModule._PlaybackTotalFrames = 0;
                            }
                            this.DoDevPlaybackStreamTask(ref objMainWindowModule);
                        }
                        break;
                } //exit
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
                    if (bIsPlayEverSuccess)
                    {
                        this.RecordPlaybackExitReason();
                        this.DoTasksAtPlayExit(bIsNeedPlay);
                    }
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }
        }

        /// <summary>
        /// Sets the manual-quit and quit flags read by IsAVThreadCanProceed and by the end notice,
        /// and logs the caller. Manual true marks a user stop; false marks a natural end such as
        /// play-all or end of stream.
        /// </summary>
        private void SetWorkerThreadQuitFlag(bool bIsQuitFlag, bool bIsQuit, string sCallerFunName)
        {
            try
            {

                if (_objPlaybackState == null)
                {
                    return;
                }

                _objPlaybackState._bIsManualSetQuit = bIsQuitFlag;
                _objPlaybackState._bIsQuitPbFlag = bIsQuit;
                LogHelper.WriteDebugLog(
                    0,
                   LogWriteFilter._nPlaybackDebugLog,
                    "Set Playback-Quit Flag",
                    sCallerFunName,
                    _nPlayerChan,
                   _objPlaybackState._bIsManualSetQuit,
                   _objPlaybackState._bIsQuitPbFlag,
                  _objPlayingCtrlTimes._objAVStreamLastPlayTime,
                  _objPlayingCtrlTimes._objPbFinalEndTime,
                  _objLastPlaybackInfos._objPlayingEndTime);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// A new task also clears the wait-timeout flag, so the next record can show its waiting
        /// UI.
        /// </summary>
        private void SetNewTaskFlag(bool bIsNewTask)
        {
            try
            {
                if (_objPlaybackState != null)
                {
                    _objPlaybackState._bIsNewPlayTask = bIsNewTask;
                }

                if (bIsNewTask)
                {
                    _bIsPlayAtWaitTimeout = false;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Clears or sets the pending-seek flag checked by the command and file-path loops.
        /// </summary>
        private void SetSeekFlag(bool bIsSeek)
        {
            try
            {
                _objSeekToTimeParams.bIsNeedSeek = bIsSeek;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Clears the manual and sync pause flags, except for a seek on the audio-video path, where
        /// both are kept.
        /// </summary>
        private void ResetPauseFlag(bool bIsSeekToTime)
        {
            try
            {
                if (bIsSeekToTime && _objPlaybackState._nCurrentPbPath == PlaybackPathType.DevicePlaybackAudioVideo)// IPC might be not need set flag
                {
                    return;
                }
                _objPlaybackState._bIsPlaybackManualPaused = false;
                _objPlaybackState._bIsSyncStreamPaused = false;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Stops the display for the current path without exit-style teardown.
        /// </summary>
        private void HandlePlayEndedOrFailed(object sender, RoutedEventArgs e)
        {
            try
            {
                SwitchPlayerWnd(_objPlaybackState._nCurrentPbPath, false, false, false);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }
        /// <summary>
        /// Clears the name and asks the manager to close this device channel's playback.
        /// </summary>
        private void HandleCloseVideo(object sender, RoutedEventArgs e)
        {
            try
            {
                VideoChanNameText.Text = "";
                PlaybackWndManager.CloseOnePlayback(_objDevParams._sDevUniqueKey, _objDevParams._nOperateChannel);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Takes a snapshot named from the device key and channel. File paths capture VLC's frame;
        /// stream paths ask the D3D player to save one key frame. A success notice follows. A
        /// failed VLC capture returns before the notice.
        /// </summary>
        private void HandleSnapShot(object sender, RoutedEventArgs e)
        {
            string sPictureName;
            string sPicPath;
            try
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }
                this.UpdateDevInfo();
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if ((_objDevParams == null || _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null))
                {
                    return;
                }
                DevInfoInDb objDevInfo = null;
                if ((_objDevParams == null || _objDevParams.GetDevInfoInDb(ref objDevInfo) == null))
                {
                    return;
                }
                sPicPath = string.Empty;
                bool bIsForeignIPC = objDevFlagsFromVMS._nVMSDevType == VMSDevType._DVR;
                sPictureName = VMSFileHelper.GetSnapFileFullName(true, objDevInfo.DevOperateUniqueKey, _objDevParams._nOperateChannel, bIsForeignIPC, out sPicPath);

#pragma warning disable CA2000 // Dispose objects before losing scope
                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                {
                    if (_objPlaybackState._nCurrentPbPath == PlaybackPathType.DevicePlaybackLocal || 
                    _objPlaybackState._nCurrentPbPath == PlaybackPathType.VMSCloudCPURecord)
                    {
                        if (!DialogHelper.CaptureBitmap(sPictureName, string.Empty, VLCMediaItem.SourceProvider.VideoSource))
                        {
                            return;
                        }
                    }
                    else
                    {
                        PlayerExCmdParams objPlayerExCmdParams = new PlayerExCmdParams()
                        {
                            bIsSaveOneKeyFrameToPic = true,
                            sThumbnailName = "",
                            sPicName = sPictureName,
                            bIsPopupNotifyMsg = true
                        };
                        _objD3DPlayerHelper.SetPlayerExCmdParams(ref objPlayerExCmdParams);
                    }
                    NotificationViewModule.TranslateLinkMsgToNotify(VMSTaskType.SnapShotTask,
                        LanguageDefines._objSuccess.ToString() + ", "
                       + LanguageDefines._objPicture.ToString() + ": \n"
                       + sPictureName, ref sPicPath);
                }));
#pragma warning restore CA2000 // Dispose objects before losing scope
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Runs after device cleanup in DoTasksAtPlayExit. It resets the path and flags to idle and
        /// stops the display exit-style, so VLC is stopped rather than paused. It then clears the
        /// waiting progress and tells the manager which path ended and whether the stop was manual.
        /// </summary>
        private void DoUITaskAtPlayExit(PlaybackPathType nLastPlaybackPath)
        {
            try
            {
                _bIsUserExitDomainTimer = true;

                PlaybackHelper.SetPlaybackPath(ref _objPlaybackState, PlaybackPathType.NonePath);
                PlaybackHelper.ResetFlagsAtPlaybackExit(ref _objPlayingCtrlTimes, ref _objPlayingCtrlFlags, ref _objPlaybackState, ref _objLastPlaybackInfos);

                //ui
                bool bIsNeedSwitchPlayerWndStyleToResetDevice = true;
                this.SwitchPlayerWnd(nLastPlaybackPath, false, bIsNeedSwitchPlayerWndStyleToResetDevice);

                bool bShow2Times = false;
                this.RefreshStreamWaittingUI(false, bShow2Times, true);

                PlaybackWndManager.NotifyOnePlaybackEnded(_nPlayerChan, this._objPlaybackState._bIsManualSetQuit, nLastPlaybackPath);

                _objPlaybackWndModule._IsShowZoomRate = false;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Allows play only with a usable main module, complete device keys, device parameters, a
        /// non-empty record list and a visible main window.
        /// </summary>
        private bool CheckIfCanPlayRecord()
        {
            bool bIsAllowToPlayTask = false;
            try
            {
                MainWindowModule objMainWindowModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return bIsAllowToPlayTask;//exit
                }

                if (!DeviceViewKeys.IsDevInfosNotNull(ref _objDeviceViewKeys))
                {
                    return bIsAllowToPlayTask;//not need to handle
                }

                if (_objDevParams == null)
                {
                    return bIsAllowToPlayTask;
                }

                if(_listPlaybackFileInfos == null || _listPlaybackFileInfos.Count <= 0)
                {
                    return bIsAllowToPlayTask;
                }
                if (objMainWindowModule._IsHideMainWindow)
                {
                    return bIsAllowToPlayTask;//exit
                }

                bIsAllowToPlayTask = true;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return bIsAllowToPlayTask;
        }

        /// <summary>
        /// File-path worker loop. Each pass runs one step of the file logic, then sleeps 550 ms,
        /// plus 1000 ms more when a record still needed starting and handling did not finish. Off
        /// the playback toolbar it idles at 55 ms per pass; a switch away from the file paths ends
        /// the loop.
        /// </summary>
        private void DoLocalOrCloudPlaybackTask(ref MainWindowModule objMainWindowModule)
        {
            try
            {
                if(!CheckIfCanPlayRecord())
                {
                    return;
                }

                //doing playback task
                bool bIsNeedPlay = true;
                bool bHasPlayedAll = false;
                bool bIsEndHandling = false;
                const int nNormalSleepMillSecs = 550;
                while (IsAVThreadCanProceed(ref objMainWindowModule))
                {
                    try
                    {
                        if (objMainWindowModule._ToolBarType != ToolBarType.PlaybackBar)
                        {
                            Thread.Sleep(55);
                            continue; //preview playback
                        }

                        if (_objPlaybackState._nCurrentPbPath != PlaybackPathType.DevicePlaybackLocal && _objPlaybackState._nCurrentPbPath != PlaybackPathType.VMSCloudCPURecord)
                        {
                            break; //other call thread exit
                        }

                        DoLocalOrCloudPlaybackTask(ref bHasPlayedAll, out bIsNeedPlay, out bIsEndHandling);
                    }
                    catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
                    finally
                    {
                        try
                        {
                            Thread.Sleep(nNormalSleepMillSecs);
                            if (bIsNeedPlay && !bIsEndHandling)
                            {
                                Thread.Sleep(1000);
                            }
                        }
                        catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
                    }
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Logs which exit condition applied: missing state, missing worker, or the cancellation
        /// and quit flags.
        /// </summary>
        private void RecordPlaybackExitReason()
        {
            try
            {
                WriteMainLogicDebugLog("== Exit Playback-Task ==");
                if (_objPlaybackState == null)
                {
                    LogHelper.WriteDebugLog(
                     0,

                    LogWriteFilter._nPlaybackDebugLog,
                     "Playback Exit Reason 1",
                     _nPlayerChan);
                    return;
                }

                if (_threadPlaybackWorker == null)
                {
                    LogHelper.WriteDebugLog(
                     0,

                     LogWriteFilter._nPlaybackDebugLog,
                     "Playback Exit Reason 2",
                     _nPlayerChan);
                    return;
                }

                LogHelper.WriteDebugLog(
                    0,
                     LogWriteFilter._nPlaybackDebugLog,
                     "Playback Exit Reason 3",
                     _nPlayerChan,
                     _threadPlaybackWorker.CancellationPending,
                     _objPlaybackState._bIsQuitPbFlag);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Consumes a pending seek for file paths. A plain seek runs HandleSeekToTime and tells the
        /// caller to end this pass. A seek that arrives with a new task stops the VLC display and
        /// lets the pass go on to pick the next record.
        /// </summary>
        private bool EnsureLocalSeekLogic()
        {
            bool bIsCanGoNext = false;
            try
            {
                if (!_objSeekToTimeParams.bIsNeedSeek)
                {
                    return bIsCanGoNext;
                }

                SetSeekFlag(false);
                if (!_objPlaybackState._bIsNewPlayTask)//seek
                {
                    HandleSeekToTime();
                    bIsCanGoNext = true;
                    return bIsCanGoNext;
                }

                //new task
                SwitchPlayerWnd(_objPlaybackState._nCurrentPbPath, false, false, false);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            return bIsCanGoNext;
        }

        /// <summary>
        /// Asks the VLC module whether the player is playing.
        /// </summary>
        private bool IsLocalOrCloudPlayingUI()
        {
            bool bIsPlayingUrl = false;
            try
            {
                bIsPlayingUrl = VLCPlayerModule.IntervalCheckIsPlaying(ref _objVLCPlayerModule);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            return bIsPlayingUrl;
        }

        /// <summary>
        /// One file-path step. It applies the speed to VLC, handles a pending seek and checks for
        /// the end of the record. If VLC is idle, not paused and past its 30 s start guard, it
        /// switches to the next record and applies any seek. bIsEndHandling true means the pass did
        /// its work; bIsNeedPlay false means nothing needed starting.
        /// </summary>
        private void DoLocalOrCloudPlaybackTask(ref bool bHasPlayedAll, out bool bIsNeedPlay, out bool bIsEndHandling)
        {
            bIsNeedPlay = true;
            bIsEndHandling = false;
            try
            {
                bool bIsRewindPlayback, bIsNaturalPlaybackOrFalseBlackPlayback;
                _nPlaySpeedRate = PlaybackUICtrlModule.GetPlaybackSpeedRate(out bIsRewindPlayback, out bIsNaturalPlaybackOrFalseBlackPlayback);
                VLCPlayerModule.SetSpeedRate(ref _objVLCPlayerModule, ref VLCMediaItem, (float)_nPlaySpeedRate);

                if (EnsureLocalSeekLogic())
                {
                    return;
                }

                if (this.AnalysisCanExcuteNextTask(false))
                {
                    this.SetNewTaskFlag(true);
                }

                // Nothing to start while VLC plays, the user has paused, or the 30 s guard from
                // the last load has not passed.
                if (IsLocalOrCloudPlayingUI() || _objPlaybackState._bIsPlaybackManualPaused ||
                    _objPlayingCtrlTimes._objNextBeginPlayCheckInterval.CompareTo(DateTime.Now) > 0)
                {
                    bIsEndHandling = true;
                    bIsNeedPlay = false;
                    return;
                }

                // Cloud records show the waiting overlay while VLC loads them.
                if (_objPlaybackState._nCurrentPbPath == PlaybackPathType.VMSCloudCPURecord)
                {
                    RefreshStreamWaittingUI(true, false);
                }
                else
                {
                    RefreshStreamWaittingUI(false, false);
                }

                DateTime objPlayControlerUITime = PlaybackControlerView.GetFormostPlayingTime();
                bool bIsSwitchSucceed = SwitchToLocalOrCloudNextRecord(objPlayControlerUITime, ref bHasPlayedAll);
                if (bHasPlayedAll || !bIsSwitchSucceed)
                {
                    //No more playback
                    return;
                }

                if (_objSeekToTimeParams.bIsNeedSeek)
                {
                    this.HandleSeekToTime();
                }

                // A loaded record ends the new task, so the next pass does not switch again.
                bIsEndHandling = true;
                this.SetNewTaskFlag(false);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Local and cloud use the same record file list
        /// </summary>
        /// <param name="objPlayControlerUITime"></param>
        /// <param name="bHasPlayedAll"></param>
        /// <returns></returns>
        private bool SwitchToLocalOrCloudNextRecord(DateTime objPlayControlerUITime, ref bool bHasPlayedAll)
        {
            // Finds the next record near the UI time; code 6 sets a natural quit. Cloud records
            // get a play URL from the cloud service, keyed by MAC and begin ticks, and update the
            // cloud list index. Local records use their file path. The source is then loaded into
            // VLC and the new times are recorded.
            bool bIsSwitchSucceed = false;
            try
            {
                //ready to next play record
                int nSearchResult = 0;
                int nAboutToPlayAtListIndex = 0;
                DevPlaybackInfos objLastPlayedRecord = null;
                DevPlaybackInfos objRecordAboutToPlay = null;
                DateTime objAboutToPlayKey = DateTime.Now;
                nSearchResult = SearchNearestRecordToPlay(true, objPlayControlerUITime, _objPlaybackState._nCurrentPbPath, out nAboutToPlayAtListIndex,
                    out objLastPlayedRecord, out objRecordAboutToPlay, out objAboutToPlayKey);
                if (nSearchResult == 6)// all played
                {
                    bHasPlayedAll = true;
                    bool bIsQuitFlag = false;
                    bool bIsQuit = true;
                    SetWorkerThreadQuitFlag(bIsQuitFlag, bIsQuit, "Switch NextRecord");
                    return bIsSwitchSucceed;
                }
                else if (nSearchResult != 0 || bHasPlayedAll) //err
                {
                    return bIsSwitchSucceed;
                }

                //no record to play
                if (objRecordAboutToPlay == null)
                {
                    return bIsSwitchSucceed;
                }

                //About-To-Play
                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                _objDevParams.GetDevInfoInDb(ref objDevInfoInDb);
                if (_objPlaybackState._nCurrentPbPath == PlaybackPathType.VMSCloudCPURecord)
                {
                    int nStatusCode = 0;
                    string sResponseMsg = string.Empty;
                    if (!EvraVia.ViewsModule.WebModule.CloudBusiness.CloudRecordBusiness.GetRecordPlayUrl(
                        true,
                            objDevInfoInDb.Mac,
                            objRecordAboutToPlay._nBeginTimeTicks.ToString(),
                            out nStatusCode, out sResponseMsg, out _sLastLocalOrCloudSource))
                    {
                        return bIsSwitchSucceed;
                    }
                    //update index of frontmost playing time
                    PlaybackUICtrlModule.SetCloudPbPlayingIndex(nAboutToPlayAtListIndex);
                }
                else
                {
                    _sLastLocalOrCloudSource = objRecordAboutToPlay._sFileFullName;
                }

                this.SetLocalOrCloudPlayNewPlayUrl();
#pragma warning disable CA2000 // Dispose objects before losing scope
                this.SetAboutToPlayInfos(false, objRecordAboutToPlay._objBeginTime, objRecordAboutToPlay._objEndTime, objRecordAboutToPlay._objBeginTime);
#pragma warning restore CA2000 // Dispose objects before losing scope
                bIsSwitchSucceed = true;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return bIsSwitchSucceed;
        }

        /// <summary>
        /// Loads _sLastLocalOrCloudSource into VLC on the UI thread. It then sets a 30 s guard
        /// before the next start check, so the loop does not reload while VLC is starting.
        /// </summary>
        private void SetLocalOrCloudPlayNewPlayUrl()
        {
            try
            {
                if (_objPlaybackUICtrlModule == null)
                {
                    return;
                }
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }
                if (!_objPlaybackUICtrlModule._IsPlaybackHasStream)
                {
                    _objPlaybackUICtrlModule._IsPlaybackHasStream = true; //change to play
                }

#pragma warning disable CA2000 // Dispose objects before losing scope
                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                {
                    HandleVLCPlayUI(_sLastLocalOrCloudSource);
                    _objPlaybackWndModule._BlackgroundAtStreamPlay = true;
                }));
#pragma warning restore CA2000 // Dispose objects before losing scope
                _objPlayingCtrlTimes._objNextBeginPlayCheckInterval = DateTime.Now.AddSeconds(30);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Records the record window and seek time and marks the record played. For the operating
        /// channel, it also moves the UI clock to the seek time in whole seconds, using the
        /// no-check setter when a reset is allowed or the device is a DVR.
        /// </summary>
        private void SetAboutToPlayInfos(bool bIsCanResetTimePos, DateTime objBeginTime, DateTime objEndTime, DateTime objSeekOrPlayingTime)
        {
            try
            {
                if (_objPlayingCtrlFlags._bIsOperateChan)
                {
                    // Ticks divided by TicksPerSecond gives whole seconds and drops the fraction;
                    // example: 10:05:30.7 becomes the count for 10:05:30.
                    long nNewPbTime = objSeekOrPlayingTime.Ticks / TimeSpan.TicksPerSecond;
                    if (bIsCanResetTimePos || _nVMSDevType == VMSDevType._DVR)
                    {
                        PlaybackUICtrlModule.SetForemostPbDateTimeNoCheck(nNewPbTime);
                    }
                    else
                    {
                        PlaybackUICtrlModule.SetForemostPbDateTime(nNewPbTime);
                    }
                }


                _objLastPlaybackInfos._objPlayingBeginTime = objBeginTime;
                _objLastPlaybackInfos._objPlayingEndTime = objEndTime;
                _objLastPlaybackInfos._objPlayingSeekTime = objSeekOrPlayingTime;
                // The length in milliseconds between begin and end, stored despite the field name.
                _objLastPlaybackInfos._nLastPlaySecs = TimeHelper.GetTwoTimeContainMillSecs(_objLastPlaybackInfos._objPlayingBeginTime, _objLastPlaybackInfos._objPlayingEndTime);
                SetRecordFilePlayed(objBeginTime);
#pragma warning disable CA2000 // Dispose objects before losing scope
                LogHelper.WriteDebugLog(
                     0,
                    LogWriteFilter._nPlaybackDebugLog,
                    "About To Play",
                    objBeginTime,
                    objEndTime,
                    objSeekOrPlayingTime);
#pragma warning restore CA2000 // Dispose objects before losing scope
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Marks the list entry with exactly this begin time; a time that matches no key is
        /// ignored.
        /// </summary>
        private void SetRecordFilePlayed(DateTime objPlayingRecordTime)
        {
            try
            {
                if (_listPlaybackFileInfos.Count <= 0)
                {
                    return;
                }
                if (_listPlaybackFileInfos.ContainsKey(objPlayingRecordTime))
                {
                    _listPlaybackFileInfos[objPlayingRecordTime]._bHasPlayed = true;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            return;
        }

        /// <summary>
        /// searchplaytarget 搜索回放目标
        /// </summary>
        /// <param name="bHasStopOnce"></param>
        /// <param name="objPlayControlerUITime"></param>
        /// <param name="nPlaybackPath"></param>
        /// <param name="nAboutToPlayAtListIndex"></param>
        /// <param name="objLastPlayedRecord"></param>
        /// <param name="objRecordAboutToPlay"></param>
        /// <param name="objAboutToPlayTime"></param>
        /// <returns></returns>
        private int SearchNearestRecordToPlay(bool bHasStopOnce, DateTime objPlayControlerUITime, PlaybackPathType nPlaybackPath, out int nAboutToPlayAtListIndex,
            out DevPlaybackInfos objLastPlayedRecord, out DevPlaybackInfos objRecordAboutToPlay, out DateTime objAboutToPlayTime)
        {
            // Picks the record to play and sets up its seek. An empty list returns a fixed error
            // code. NVR stream-only paths build one record spanning the device's whole recorded
            // range; all other cases search the file list around the UI time. No record gives 6
            // when nothing is left. The finally block switches the display to stopped or playing
            // to match.
            int nSearchResult = 0;
            objLastPlayedRecord = null;
            objRecordAboutToPlay = null;
            objAboutToPlayTime = GlobalDefines._obj1970Time;
            nAboutToPlayAtListIndex = 0;
            try
            {
                //1
                if (_listPlaybackFileInfos == null || _listPlaybackFileInfos.Count <= 0)
                {
                    return 267386882;
                }

                //2
                bool bIsOverAllPlaybackTime = false;
                bool bIsCanFindProperNextItem = false;
                bool bPlayingCheckIntervalHelper;
                DateTime objAvailableMinPlayTime, objAvailableMaxPlayTime;
                // For a new task, a UI time before the earliest available time is moved up to it.
                if ((PlaybackWndManager.CheckNextRecordToPlay(ref objPlayControlerUITime, out bPlayingCheckIntervalHelper, out objAvailableMinPlayTime, out objAvailableMaxPlayTime)) &&
                    _objPlaybackState._bIsNewPlayTask && objPlayControlerUITime.CompareTo(objAvailableMinPlayTime) < 0)
                {
                    objPlayControlerUITime = objAvailableMinPlayTime;
                }

                //3
                bool bIsGetGlobalListFail = false;
                // The coverage span is fetched once per play; the attempt repeats until it
                // succeeds.
                if (!_objPlayingCtrlFlags._bHasCheckCoverTime)
                {
                    _objPlayingCtrlFlags._bHasCheckCoverTime = PlaybackWndManager.GetUniquePlayTimeSpan(
                        _objDevParams._sDevUniqueKey,
                        out _objPlayingCtrlTimes._objPbFirstBeginTime,
                        out _objPlayingCtrlTimes._objPbFinalEndTime,
                        out _objPlayingCtrlTimes._objPbCurrentEndTime);
                }

                if (_nSDKDefinedDevType == SDKDefinedDevType.DevTypePVMS)
                {
                    if (_objPlayingCtrlFlags._bHasCheckCoverTime)
                    {
                        _objPlayingCtrlTimes._objPbCurrentBeginTime = _objPlayingCtrlTimes._objPbFirstBeginTime;
                    }
                    // NVR paths other than stream-only use the file list search, as non-NVR
                    // devices do.
                    if (nPlaybackPath != PlaybackPathType.DevicePlaybackOnlyVideo)
                    {
                        bIsGetGlobalListFail = true;
                    }
                }
                else
                {
                    bIsGetGlobalListFail = true;
                }

                if (bIsGetGlobalListFail)
                {
                    //1_judge control time if at the current loop play scope
                    DevUIRelatedStatus objDevUIRelatedStatus = null;
                    _objDevParams.GetDevUIRelatedStatus(ref objDevUIRelatedStatus);
                    int nCount = _objDevParams._nOperateChannel;
                    nSearchResult = PlaybackHelper.SearchNearestInFileLoopPlayMode(_objPlaybackState._nCurrentPbPath, nCount, objPlayControlerUITime, objAvailableMaxPlayTime, ref bIsOverAllPlaybackTime, ref bIsCanFindProperNextItem,
                        ref _objLastPlaybackInfos, ref objDevUIRelatedStatus,
                        ref _listPlaybackFileInfos,
                        out nAboutToPlayAtListIndex, out objAboutToPlayTime, out objRecordAboutToPlay, out objLastPlayedRecord);
                    if (nSearchResult != 0)
                    {
                        return nSearchResult;
                    }
                }
                else
                {
                    bIsCanFindProperNextItem = true;
                    // The synthetic record is made only when the span is known and the UI time has
                    // reached its start.
                    if (_objPlayingCtrlFlags._bHasCheckCoverTime && objPlayControlerUITime.CompareTo(_objPlayingCtrlTimes._objPbFirstBeginTime) >= 0)
                    {
#pragma warning disable CA2000 // Dispose objects before losing scope
                        objRecordAboutToPlay = new DevPlaybackInfos()
#pragma warning restore CA2000 // Dispose objects before losing scope
                        {
                            _bHasPlayed = false,
                            _nPlaybackPathType = PlaybackPathType.DevicePlaybackOnlyVideo,
                            _objBeginTime = _objPlayingCtrlTimes._objPbFirstBeginTime,
                            _objEndTime = _objPlayingCtrlTimes._objPbFinalEndTime
                        };
                    }
                }
                //4
                if (objRecordAboutToPlay == null)
                {
                    // No record gives 0 when a later item can still be found, and 6 when
                    // everything is played.
                    nSearchResult = bIsCanFindProperNextItem ? 0 : 6;
                    _objPlayingCtrlFlags._bIsRecordCanPlay = false;
                    return nSearchResult;
                }


                _objPlayingCtrlFlags._bIsRecordCanPlay = true;
                bool bIsMP4Record = false;
                // Foreign-SDK DVR files count as having video PTS only for .mp4 names; cloud SDK
                // records always do.
                if (_nDevSDKType == DevSDKType.ForeignDevSDK && _nVMSDevType == VMSDevType._DVR)
                {
                    bIsMP4Record = StringHelper.Contains(objRecordAboutToPlay?._sFileName, ".mp4", StringComparison.OrdinalIgnoreCase);
                }
                _bHasVideoPTS = _nDevSDKType == DevSDKType.SDKType_VMS ? true : bIsMP4Record;


                //5_correct seek time
#pragma warning disable CA2000 // Dispose objects before losing scope
                DateTime objSeekTimeAfterCheck = _objSeekToTimeParams.objSeekToTime;
#pragma warning restore CA2000 // Dispose objects before losing scope
                // A pending seek time outside the chosen record is replaced by the record's
                // beginning.
                if (objSeekTimeAfterCheck.CompareTo(objRecordAboutToPlay._objBeginTime) < 0 || objSeekTimeAfterCheck.CompareTo(objRecordAboutToPlay._objEndTime) > 0)
                {
                    objSeekTimeAfterCheck = objRecordAboutToPlay._objBeginTime;
                }


                //start or seek
                bool bIsSeekPlayNotStartNewPlay = false;
                // With false, only the seek is recorded; no worker is started.
                SetPlaybackSeekTask(objRecordAboutToPlay._objBeginTime, objSeekTimeAfterCheck, objRecordAboutToPlay._objEndTime, bIsSeekPlayNotStartNewPlay);
                // For an NVR with a seek pending, the shared window is recomputed around the seek
                // time, and the record's bounds are reset from that window or from the device's
                // foremost play time.
                if (_nSDKDefinedDevType == SDKDefinedDevType.DevTypePVMS && _objSeekToTimeParams.bIsNeedSeek) //auto open record which check fail
                {
                    PlaybackWndManager.UpdateNVRCurrentUniquePlayTime(
                        false,
                        _objDevParams._sDevUniqueKey,
                        _objSeekToTimeParams.objSeekToTime,
                        out _objPlayingCtrlTimes._objPbCurrentBeginTime,
                        out _objPlayingCtrlTimes._objPbCurrentEndTime);

                    if (_objDeviceViewKeys._objFormostPlaybackTime.CompareTo(_objSeekToTimeParams.objSeekToTime) < 0)
                    {
                        objRecordAboutToPlay._objBeginTime = _objPlayingCtrlTimes._objPbCurrentBeginTime;
                        objRecordAboutToPlay._objEndTime = _objPlayingCtrlTimes._objPbCurrentEndTime;
                    }
                    else
                    {
                        objRecordAboutToPlay._objBeginTime = _objDeviceViewKeys._objFormostPlaybackTime;
                    }
                }

            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
                    // A failed search stops the display without resetting the players; success
                    // switches to play mode and records the times.
                    if (nSearchResult != 0 || objRecordAboutToPlay == null)
                    {
                        //play all //exit
                        bool bIsCallAtSearchNearestToPlayButNoFindRecord = true;
                        SwitchPlayerWnd(_objPlaybackState._nCurrentPbPath, false, false, bIsCallAtSearchNearestToPlayButNoFindRecord);
                    }
                    else
                    {
                        SwitchPlayerWnd(_objPlaybackState._nCurrentPbPath, true, false, false);
                        _objRecordInPlaying = objRecordAboutToPlay;
#pragma warning disable CA2000 // Dispose objects before losing scope
                        SetAboutToPlayInfos(false, objRecordAboutToPlay._objBeginTime, objRecordAboutToPlay._objEndTime, objRecordAboutToPlay._objBeginTime);
#pragma warning restore CA2000 // Dispose objects before losing scope
                    }
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }
            return nSearchResult;
        }

        /// <summary>
        /// 播放完成，处理回放的的退出相关逻辑
        /// </summary>
        /// <param name="bIsLocalOrCloudPlayback"></param>
        /// <returns></returns>
        private int DoTasksAtPlayExit(bool bIsLocalOrCloudPlayback)
        {
            // Exit order: stop the play tasks, close the device record, then reset the UI and
            // notify. The whole sequence is skipped if the dispatcher is shutting down.
            try
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return 0;
                }

                this.StopAVStreamPlayTask();
                PlaybackPathType nLastPlaybackPath = PlaybackPathType.NonePath;
                if (_objLastPlaybackInfos != null)
                {
                    nLastPlaybackPath = _objPlaybackState._nCurrentPbPath;
                }

                this.DoDeviceTaskAtPlayExit(bIsLocalOrCloudPlayback);  //1
                this.DoUITaskAtPlayExit(nLastPlaybackPath);//2
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return 0;
        }

        /// <summary>
        /// Logs a message with the device channel (0 without keys) and the pane index.
        /// </summary>
        private void WriteMainLogicDebugLog(string sMainLogicLog)
        {
            try
            {
                int nChan = 0;
                if (_objDeviceViewKeys != null && _objDeviceViewKeys._objDevKeysInPlayer != null)
                {
                    nChan = _objDevParams._nOperateChannel;
                }
                LogHelper.WriteDebugLog(
                    0,
                    LogWriteFilter._nPlaybackDebugLog,
                    sMainLogicLog,
                    "Chan:",
                    nChan,
                    _nPlayerChan);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Clears the D3D audio player once after audio has played; the flag stops repeat clears.
        /// </summary>
        private void SwitchToNoAudioMode(ref bool bHasPlayAudio)
        {
            try
            {
                if (!bHasPlayAudio || _objD3DPlayerHelper == null)
                {
                    return;
                }

                bHasPlayAudio = false;
                _objD3DPlayerHelper.ClearAudioPlayer();
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// The video pacing target is the interval last set by CalcVideoPTSPlayInterval.
        /// </summary>
        private void CalcPbIntervalNSleep(ref int nSleepTime, ref Int64 nLastFrameFinishAtTick, ref Int64 nCurrFrameFinishAtTick)
        {
            try
            {
                nSleepTime = _objPlayingCtrlFlags.GetAVStreamSleepTime();
                CalcAVIntervalNSleep(true, ref nSleepTime, ref nLastFrameFinishAtTick, ref nCurrFrameFinishAtTick);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        #endregion

        #region New-CallByThreadFunctions


        /// <summary>
        /// Common loop guard: loops end once quit is set, the worker is cancelled, the main module
        /// is missing or the application is quitting.
        /// </summary>
        private bool IsAVThreadCanProceed(ref MainWindowModule objMainWindowModule)
        {
            try
            {
                if (_objPlaybackState != null && !_objPlaybackState._bIsQuitPbFlag &&
                _threadPlaybackWorker != null && !_threadPlaybackWorker.CancellationPending &&
                objMainWindowModule != null && !objMainWindowModule._IsQuitVMS)
                {
                    return true;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            return false;
        }

        /// <summary>
        /// Decides whether the current record is done. A pending new task returns true at once.
        /// After the start time-out, it is done only when the UI clock is 30 s past the record end.
        /// Before the time-out, streams are also done after 60 s with no frame. A done record whose
        /// UI time has reached the final end of all records also sets a natural quit.
        /// </summary>
        private bool AnalysisCanExcuteNextTask(bool bIsStreamNotLocalPlayer)
        {
            bool bIsCanExcuteNext = false;
            try
            {
                if(_objPlaybackState?._bIsNewPlayTask ?? false)
                {
                    return true;
                }

                //1_stop
                DateTime objPlayControlerUITimeLast = PlaybackControlerView.GetFormostPlayingTime();
                DateTime objLastTimesPointToExitPlayTask = _objLastPlaybackInfos._objPlayingEndTime.AddSeconds(30);
                if (_objPlayingCtrlTimes.WaitStartPlayMaxTimeOut())
                {
                    if (objPlayControlerUITimeLast.CompareTo(objLastTimesPointToExitPlayTask) > 0)
                    {
                        bIsCanExcuteNext = true;
                    }
                }
                else
                {
                    if (bIsStreamNotLocalPlayer)
                    {
                        if (_objPlayingCtrlTimes._objAVStreamLastPlayTime.CompareTo(DateTime.Now.AddSeconds(-60)) < 0) //play ok but  stream is still stoped
                        {
                            bIsCanExcuteNext = true;
                        }
                    }

                    if (objPlayControlerUITimeLast.CompareTo(objLastTimesPointToExitPlayTask) > 0)
                    {
                        bIsCanExcuteNext = true;
                    }
                }

                //set quit thread flag for the worker if reach final time.
                //record time may be diff between ui here and the precise record end at sdk!
                if (bIsCanExcuteNext)
                {
                    if (objPlayControlerUITimeLast.CompareTo(_objPlayingCtrlTimes._objPbFinalEndTime) >= 0)
                    {
                        bool bIsQuitFlag = false;
                        bool bIsQuit = true;
                        SetWorkerThreadQuitFlag(bIsQuitFlag, bIsQuit, "Analysis Can Excute NextTask");
                    }
                }

            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }

            return bIsCanExcuteNext;
        }

        #endregion

        #region Seek

        /// <summary>
        /// 0 succeed, other failed.
        /// </summary>
        /// <returns></returns>
        private int HandleSeekToTime()//look fro seek...
        {
            // Applies _objSeekToTimeParams, and only while playing. It clears the seek and pause
            // flags and the buffers; non-operating channels then return success without a device
            // call. The position fraction is clamped. File paths seek VLC; device paths seek the
            // device, first sending a speed command when the speed is not natural. On success, the
            // times are recorded and the frame counter moves to that fraction of the total.
            const int nMayOrMustFailRetErrCode = 1;
            const int nSuccessCode = 0;
            int nSeekRet = nMayOrMustFailRetErrCode;
            float nPlayPercent = 0.0f;
            try
            {
                if (_objPlaybackState == null || _objPlaybackUICtrlModule == null || !_objPlaybackState._bIsPlaying)
                {
                    return nSeekRet;
                }

                //reset time variable
                SetSeekFlag(false);
                ResetPauseFlag(true);
                CleanPlaybackStreams();

                //layer screen
                if (!_objPlayingCtrlFlags._bIsOperateChan)
                {
                    return nSuccessCode;
                }

                UInt64 nBetweenSeconds = TimeHelper.GetTwoTimeContainSeconds(_objSeekToTimeParams.objBeginTime, _objSeekToTimeParams.objSeekToTime);
                UInt64 nSeconds = TimeHelper.GetTwoTimeContainSeconds(_objSeekToTimeParams.objBeginTime, _objLastPlaybackInfos._objPlayingEndTime);
                // Example: begin 10:00:00, seek 10:02:30 and end 10:10:00 give 150 / 600 = 0.25.
                // Values below 0.0001 become 0 and values above 0.98 become 0.99. A zero-length
                // record makes the float division give Infinity, which becomes 0.99, or NaN, which
                // passes through unchanged.
                nPlayPercent = (float)nBetweenSeconds / (float)nSeconds;
                if (nPlayPercent < 0.0001f)
                {
                    nPlayPercent = 0.0f;
                }
                else if (nPlayPercent > 0.98f)
                {
                    nPlayPercent = 0.99f;
                }


                switch (_objPlaybackState._nCurrentPbPath)
                {
                    case PlaybackPathType.DevicePlaybackLocal:
                    case PlaybackPathType.VMSCloudCPURecord:
                        {
                            SeekLocalOrCloudPlayer(nBetweenSeconds, nPlayPercent); //always to success
                            nSeekRet = nSuccessCode;
                        }
                        break;
                    case PlaybackPathType.DevicePlaybackOnlyVideo:
                    case PlaybackPathType.DevicePlaybackAudioVideo:
                        {
                            // NVRs seek with the play-channel mask instead of the single channel.
                            int nStartChan = _objDevParams._nOperateChannel;
                            if (_nSDKDefinedDevType == SDKDefinedDevType.DevTypePVMS)
                            {
                                nStartChan = _objPlayingCtrlFlags._nNVRUniquePlayChan;
                            }

                            bool bIsRewindPlayback, bIsNaturalPlaybackOrFalseBlackPlayback;
                            _nPlaySpeedRate = PlaybackUICtrlModule.GetPlaybackSpeedRate(out bIsRewindPlayback, out bIsNaturalPlaybackOrFalseBlackPlayback);
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nPlaybackDebugLog,
                              "_Playback_Speed *** " + nStartChan.ToString(),
                               "_speed:" + this._nPlaySpeedRate.ToString());

                            DateTime objActualSeekBeginTime = _objSeekToTimeParams.objBeginTime;
                            DateTime objActualSeekToTime = _objSeekToTimeParams.objSeekToTime;
                            // Natural play needs only a seek. Cloud CPU records seek from the
                            // target time itself after a 500 ms wait and, above 2x, send the speed
                            // first.
                            if (bIsNaturalPlaybackOrFalseBlackPlayback)
                            {
                                if (_nDevSDKType == DevSDKType.SDKType_VMS && _nVMSDevType == VMSDevType.CPURecord)
                                {
                                    objActualSeekBeginTime = objActualSeekToTime; //Cloud Platform!
                                    Thread.Sleep(500);
                                    if (_nPlaySpeedRate > 2)
                                    {
                                        //Cloud Platform!
                                        nSeekRet = DevicePlaybackManager.SetPlaybackSpeed(
                                            bIsRewindPlayback,
                                            _nPlaySpeedRate,
                                            objActualSeekToTime,
                                            nStartChan,
                                        _objDeviceViewKeys._objDevKeysInPlayer);
                                        Thread.Sleep(_nMinFrameNum);
                                    }
                                }

                                // This result replaces the speed result, so only the seek decides
                                // success.
                                nSeekRet = DevicePlaybackManager.PlaybackSeekToTime(
                                    _objDevParams._sDevUniqueKey,
                                    nStartChan,
                                    objActualSeekBeginTime,
                                    objActualSeekToTime,
                                    nPlayPercent);
                            }
                            else
                            {
#pragma warning disable CA2000 // Dispose objects before losing scope
                                // Non-natural playback (such as rewind or changed speed) sends the
                                // speed at the seek time first, then seeks from the UI's current
                                // time to itself.
                                nSeekRet = DevicePlaybackManager.SetPlaybackSpeed(
                                        bIsRewindPlayback,
                                        _nPlaySpeedRate,
                                        objActualSeekToTime,
                                        nStartChan,
                                        _objDeviceViewKeys._objDevKeysInPlayer);
#pragma warning restore CA2000 // Dispose objects before losing scope
                                if (_nDevSDKType == DevSDKType.SDKType_VMS && _nVMSDevType == VMSDevType.CPURecord)
                                {
                                    Thread.Sleep(_nMinFrameNum);
                                }
                                objActualSeekToTime = objActualSeekBeginTime = PlaybackControlerView.GetFormostPlayingTime();
                                nSeekRet = DevicePlaybackManager.PlaybackSeekToTime(
                                   _objDevParams._sDevUniqueKey,
                                   nStartChan,
                                   objActualSeekBeginTime,
                                   objActualSeekToTime,
                                   nPlayPercent);
                            }
                        }
                        break;
                }
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            finally
            {
                try
                {
                    if (nSeekRet == nSuccessCode)
                    {
                        SetAboutToPlayInfos(true, _objSeekToTimeParams.objBeginTime, _objSeekToTimeParams.objEndTime, _objSeekToTimeParams.objSeekToTime);
                        CleanPlaybackStreams();

                        if (_objPlaybackUICtrlModule != null)
                        {
                            // Example: 0.25 of 4000 total frames puts the counter at frame 1000.
                            uint nPlayNewPosition = (uint)(nPlayPercent * _objPlaybackUICtrlModule._PlaybackTotalFrames);
                            _objPlaybackUICtrlModule._PlaybackCurrentFrames = nPlayNewPosition;
                        }
                    }
                }
                catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
            }
            return nSeekRet;
        }

        #endregion

        #region Events
        /// <summary>
        /// Entering the pane makes it the manager's focus channel and shows the focus style.
        /// </summary>
        private void FocusLineGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                PlaybackWndManager.SetCurrentFocusChan(_nPlayerChan);
                this.RefreshFocusStyle(true);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Leaving also cancels a pending drag.
        /// </summary>
        private void FocusLineGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                this.RefreshFocusStyle(false);
                _bHasTriggerLeftButtonDown = false;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Double-click toggles the playback layout through PlaybackVideoList.
        /// </summary>
        private void HandleDoubleClickGrid(object sender, MouseButtonEventArgs e)
        {
            try
            {
                PlaybackVideoList.SwitchPlaybackStyle();
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// When the bound property becomes true, shows the low-power sleep notice with this pane's
        /// replay and exit handlers.
        /// </summary>
        private void HandleDormantTimer(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!(e.NewValue is bool))
                {
                    return;
                }

                if (!(bool)e.NewValue)
                {
                    return;
                }

                VMSExpandBarView.PopupLowPowerSleepNoticeUI(_objDevParams._sDevUniqueKey, ref _objPlaybackWndModule, this.HandleReplayLowPowerDevice, this.HandleExitDormantTimer);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Zooms around the mouse position. Wheel events farther than one control size from the
        /// centre are ignored. It updates the zoom multiple and margins, shows the zoom rate, and
        /// queues a task that hides it 2 s after the last wheel step.
        /// </summary>
        private void HandleScrollVideoViewToZoomInOrOut(object sender, MouseWheelEventArgs e)
        {
            try
            {
#pragma warning disable CA2000 // Dispose objects before losing scope
                if (_objDevParams == null || !_objDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(true, false, false))
#pragma warning restore CA2000 // Dispose objects before losing scope
                {
                    return;
                }

                double nLeft = 0, nTop = 0, nWidth = 0, nHeight = 0;
                Point objAbsolutePosition = e.GetPosition(this);
                double nCenterPox_X = this.ActualWidth / 2;
                double nCenterPox_Y = this.ActualHeight / 2;
                double nLocatedPos_X = objAbsolutePosition.X - nCenterPox_X;
                double nLocatedPos_Y = objAbsolutePosition.Y - nCenterPox_Y;

                // Offsets beyond the control's own width or height from its centre count as
                // abnormal input.
                if (_objPlaybackWndModule == null || Math.Abs(nLocatedPos_X) > this.ActualWidth || Math.Abs(nLocatedPos_Y) > this.ActualHeight)//Abnormal touch
                {
                    return;
                }

                bool bIsZoomIn = e.Delta > 0;
                //grid is relative to the current mouse pos.
                Point objRelativePosition = e.GetPosition(PlaybackPlayerGrid); //should be PlaybackImage
                double nLeftOfMouse = objRelativePosition.X;
                double nTopOfMouse = objRelativePosition.Y;

                //not use VLCControl 3 , for example width = 900 , that is will make video disapper firstly and then display it again and again!
                FrameworkElement objVideoElement = PlaybackPlayerGrid;
                double nLastZoomMultiple;
                PublisherUIExtendModule.CalcZoomMultiple(bIsZoomIn, -1, ref _nCurrentZoomMultiple, out nLastZoomMultiple);
                bool bIsSkipOneStep = true;
                UserControl objPlayerControl = this;
                PublisherUIExtendModule.ScrollVideoViewToZoomInOrOut(
                    bIsSkipOneStep, bIsZoomIn, nLeftOfMouse, nTopOfMouse,
                    in nLastZoomMultiple, in _nCurrentZoomMultiple, in objPlayerControl, in objVideoElement,
                    ref nLeft, ref nTop, ref nWidth, ref nHeight);

                //margin might be +-999 at first time when zoom out or in ,but it will be fine
                _objPlaybackWndModule._ZoomRate = _nCurrentZoomMultiple;
                _objPlaybackWndModule._IsShowZoomRate = true;
                _objZoomRateShowTime = DateTime.Now.AddSeconds(2);
                ThreadQueueDispatcher.PushPlayerWndUITask(0, HandleIntervalHideZoomRateUI);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Polls once a second until 2 s after the last zoom, for at most 30 s, then hides the zoom
        /// rate. Each wheel step moves _objZoomRateShowTime and so extends the wait.
        /// </summary>
        private void HandleIntervalHideZoomRateUI(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_objPlaybackWndModule == null)
                {
                    return;
                }

                DateTime objTimeOut = DateTime.Now.AddSeconds(30);
                while (DateTime.Now.CompareTo(_objZoomRateShowTime) < 0)
                {
                    if (objTimeOut.CompareTo(DateTime.Now) <= 0)
                    {
                        break;
                    }
                    Thread.Sleep(1 * 1000);
                }
                _objPlaybackWndModule._IsShowZoomRate = false;
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Size changes queue a margin and zoom reset off the UI thread.
        /// </summary>
        private void HandlePlayerWndSizeChange(object sender, SizeChangedEventArgs e)
        {
            try
            {
                ThreadQueueDispatcher.PushPlayerWndUITask(0, this.HandleResetPlayUIZoomRateNMarginUI);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        private void HandleResetPlayUIZoomRateNMarginUI(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                bool bIsResetViewer = true;
                ResetPlayUIZoomRateNMargin(bIsResetViewer, 0, 0, 0, 0);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Restores the margins on the UI thread; a width or height smaller than the control forces
        /// a full reset to the control's size. It then resets the zoom to 1 and refreshes the play
        /// speed.
        /// </summary>
        private void ResetPlayUIZoomRateNMargin(bool bIsResetViewer, double nLeft, double nTop, double nWidth, double nHeight)
        {
            try
            {
                if (_objPlaybackWndModule == null)
                {
                    return;
                }


                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                {
                    //run on ui here
                    if (nWidth < ActualWidth || nHeight < ActualHeight)
                    {
                        bIsResetViewer = true;
                    }

                    double nReturnLeft = bIsResetViewer ? 0 : nLeft;
                    double nReturnTop = bIsResetViewer ? 0 : nTop;
                    double nReturnWidth = bIsResetViewer ? this.ActualWidth : nWidth;
                    double nReturnHeight = bIsResetViewer ? this.ActualHeight : nHeight;
                    bool bIsDrag = false;
                    FrameworkElement objVideoElement = PlaybackPlayerGrid;
                    PublisherUIExtendModule.SetPlayerElementNewMargin(bIsDrag, true, ref nReturnLeft, ref nReturnTop, ref nReturnWidth, ref nReturnHeight, this, in objVideoElement);
                }));

                _objPlaybackWndModule._ZoomRate = _nCurrentZoomMultiple = 1;
                bool bIsRewindPlayback;
                bool bIsNaturalPlaybackOrFalseBlackPlayback;
                _nPlaySpeedRate = PlaybackUICtrlModule.GetPlaybackSpeedRate(out bIsRewindPlayback, out bIsNaturalPlaybackOrFalseBlackPlayback);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Drag end: shifts the grid margin by the mouse movement since the press. Example: a press
        /// at (100,100) and release at (130,90) adds 30 to Left and -10 to Top. It does nothing
        /// unless the device is available and a press was seen.
        /// </summary>
        private void HandleEndDragVideoMove(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_objDevParams == null || !_objDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(true, false, false))
                {
                    return;
                }

                if (!_bHasTriggerLeftButtonDown)
                {
                    return;
                }
                _bHasTriggerLeftButtonDown = false;
                _objDragMoveEndPoint = e.GetPosition(this);
                double nMoveDistance_X = _objDragMoveEndPoint.X - _objDragMoveStartPoint.X;
                double nMoveDistance_Y = _objDragMoveEndPoint.Y - _objDragMoveStartPoint.Y;
                Thickness objMargin = PlaybackPlayerGrid.Margin;
                double nLeft = objMargin.Left + nMoveDistance_X;
                double nTop = objMargin.Top + nMoveDistance_Y;
                double nWidth = 0;
                double nHeight = 0;

                //not use VLCControl, for example width = 900 , that is will make video disapper firstly and then display it again and again!
                bool bIsDrag = true;
                FrameworkElement objVideoElement = PlaybackPlayerGrid;
                PublisherUIExtendModule.SetPlayerElementNewMargin(bIsDrag, true, ref nLeft, ref nTop, ref nWidth, ref nHeight, this, in objVideoElement);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }

        /// <summary>
        /// Records the drag start point that HandleEndDragVideoMove measures from.
        /// </summary>
        private void HandleBeginDragVideoMove(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _bHasTriggerLeftButtonDown = true;
                _objDragMoveStartPoint = e.GetPosition(this);
            }
            catch (Exception objException) { ExceptionHelper.ExceptionParser(false, ref objException, true); }
        }
        #endregion
    }
}

/*
 * Drives live viewing of one device channel. It logs the device in, opens the SDK video and audio
 * streams, and pulls frames on two background workers. Those frames go to D3DPlayerHelper
 * instances for decoding and display; the class also opens two-way talk and keeps a recorder
 * module running. Public Start, Stop and Set methods only queue work on
 * ThreadQueueCommonLazyInstance tasks or change flags. Each queued start handler waits for the
 * previous worker to end, then starts a BackgroundWorker: it runs a prework phase (login, open
 * stream), then loops deciding a LiveWaitMode, reopening when needed and pulling frames until a
 * quit flag, cancellation or disposal stops it. The video and audio loops share PTS fields for
 * audio/video sync, and share the quit and task-quitted flags with the start and stop handlers.
 */
using FFmpeg.AutoGen;
using CyvaRia.ChildProc;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using CynoNia.SDK;
using Microsoft.Win32;
using NAudio.Wave;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VMSDatabase.Model.Database;

namespace CyvaRia.StreamPlayer
{
    /// <summary>
    /// 直播数据层模块
    /// </summary>
    public class LivePlayerModule : IVYBaseMvvmModule, IDisposable
    {
        #region NCall - Factory - 代外部事件


        /// <summary>
        /// Static hooks are shared by every instance and are filled in by the UI layer. Each call
        /// site uses ?.Invoke, so an unset hook skips the notification, and for the bool-returning
        /// hooks it counts as false.
        /// </summary>
        public delegate void PushNotifyTalkBusyMessage(DevInfoInPlayer objDevInfoInPlayer);
        /// <summary>
        /// Raised by OpenTalk when the device answers that its talk channel is busy. OpenTalk then
        /// returns true so the talk retry loop stops instead of retrying.
        /// </summary>
        public static PushNotifyTalkBusyMessage HandlePushNotifyTalkBusyMessageFun;


        /// <summary>
        /// Asked twice by CheckLiveWaitMode. With false, a true answer selects NoStreamMode. With
        /// true, a true answer selects StreamToRecord, but only when no earlier branch matched.
        /// </summary>
        public delegate bool CheckIfNoStreamModeFun(bool bIsCheckNoVideoUI, SDKDefinedDevType nDeviceType);
        public static CheckIfNoStreamModeFun HandleCheckIfNoStreamModeFun;

        /// <summary>
        /// Called with false when video prework finds the channel already playing and closes it.
        /// Called with true when the first playable frame arrives while the channel is not yet
        /// marked as having a live stream.
        /// </summary>
        public delegate void RefreshPlayerUIIcon(bool bHasLiveStream, DevInfoInPlayer objDevInfoInPlayer);
        public static RefreshPlayerUIIcon HandleRefreshPlayerUIIconFun;

        /// <summary>
        /// Invoked by video prework when the channel is already playing and the VMS device type is
        /// not VMS_DEV_Other. For VMS_DEV_Other the play mode is set to Record directly instead.
        /// </summary>
        public delegate void StopRecordAtNoVideo(DevInfoInPlayer objDevInfoInPlayer);
        public static StopRecordAtNoVideo HandleStopRecordAtNoVideoFun;

        /// <summary>
        /// Raised by the live loop each time the result of GuardLiveStreamNPlayLogic changes from
        /// false to true, not on every frame.
        /// </summary>
        public delegate void SetDecodedStream();
        public static SetDecodedStream HandleSetStreamHasDecodedFun;

        /// <summary>
        /// In CheckLiveWaitMode only an explicit false (not a missing hook) selects StreamToRecord.
        /// That also requires non-factory mode and the player being hidden behind the mask.
        /// </summary>
        public delegate bool CheckIfLiveCruiseAvailable();
        public static CheckIfLiveCruiseAvailable HandleCheckIfLiveCruiseAvailableFun;

        #endregion


        #region NVar - Factory - 实例化变量

        /// <summary>
        /// Extended command parameters for the main-screen player; copied into the helper by
        /// SetPlayerExCmdParamsInner.
        /// </summary>
        public PlayerExCmdParams _objPlayerExCmdParams = new PlayerExCmdParams();

        /// <summary>
        /// Sub-screen copy of the parameters. SetPlayerExCmdParams creates it only for XP2P
        /// devices, with "_sub." inserted into the picture and thumbnail names.
        /// </summary>
        public PlayerExCmdParams _objSubPlayerExCmdParams;

        #endregion


        #region Var - 内部变量

        /// <summary>
        /// True while no audio worker body is running. HandlePlayAudioAsync sets it false on entry
        /// and HandleAfterPlayAudioWork sets it back. The audio start handler polls it so a new
        /// worker waits for the old one to end.
        /// </summary>
        private bool _bIsAudioTaskQuited = true;

        /// <summary>
        /// Live counterpart of the audio flag: cleared when the video worker body starts, set again
        /// by HandleAfterPlayVideoWork, and polled by both the start and stop handlers.
        /// </summary>
        private bool _bIsLiveTaskQuited = true;

        /// <summary>
        /// Milliseconds without usable frames before a loop reruns its prework (close, then
        /// reopen). The constructor replaces this with 8000 for the publish tool and 60000
        /// otherwise.
        /// </summary>
        private int _nReplayAVStreamAtTimeOut = 100;

        /// <summary>
        /// Sleep in milliseconds between polls when no frame is ready. CalcDecodeUsedTicks
        /// recalculates it from PTS gaps, and SleepAVPlayPTSInterval forces it back to 55 when it
        /// falls outside 1..500.
        /// </summary>
        private int _nAVPlayPTSInterval = 55;

        private const int _nMaxAudioTryCount = 3;

        /// <summary>
        /// Remaining audio open attempts. OpenAudio decrements it, and IsCanProceedAudio refills it
        /// to the maximum once it reaches zero.
        /// </summary>
        private int _nAudioOpenTryCount = _nMaxAudioTryCount;



        /// <summary>
        /// Passed by ref to DeviceInfoManager.CheckIsLoginedByIntervalRefresh, which uses it to
        /// pace its login checks.
        /// </summary>
        private DateTime _objRefreshChkDevInterval = DateTime.Now;

        /// <summary>
        /// Deadline for the next video frame; RefreshVideoTimeOut pushes it
        /// _nReplayAVStreamAtTimeOut ms ahead after every good frame.
        /// </summary>
        private DateTime _objVideoStreamTimeOut = DateTime.Now;

        /// <summary>
        /// Audio counterpart, pushed ahead by RefreshAudioTimeOut after every good audio frame.
        /// </summary>
        private DateTime _objAudioStreamTimeOut = DateTime.Now;

        /// <summary>
        /// One-hour deadline from the last video refresh. When it has passed and the device is
        /// flagged logged out, prework keeps waiting instead of logging in.
        /// </summary>
        private DateTime _objVideoTaskTimeOut = DateTime.Now;

        /// <summary>
        /// One-hour audio deadline; when audio prework finds it passed, it cancels the audio
        /// worker.
        /// </summary>
        private DateTime _objAudioTaskTimeOut = DateTime.Now;


        /// <summary>
        /// Set 20 seconds ahead when live memory is freed in auto-cleanup. Once passed while
        /// cleanup still holds, the wait mode becomes NoStreamMode so the loop reopens.
        /// </summary>
        private DateTime _objReopenLiveAtFreeStreamModeTimeOut = DateTime.Now;


        /// <summary>
        /// Serialises ResetD3DPlayer, which may run from the constructor and from the video worker
        /// when a new encode is detected.
        /// </summary>
        private readonly object _objD3DPlayerLock = new object();

        private readonly object _objAudioOpenLock = new object();

        /// <summary>
        /// Keeps two OpenVideo calls from overlapping on the SDK.
        /// </summary>
        private readonly object _objVideoOpenLock = new object();

        /// <summary>
        /// Held by both the live start handler and the live stop handler, so a start and a stop
        /// never interleave.
        /// </summary>
        private readonly object _objVideoBkgWorkerLock = new object();

        /// <summary>
        /// Buffers and counters shared by the loops: separate video and audio frame buffers, the
        /// prework sleep time and the PTS of the last decoded frame.
        /// </summary>
        private readonly AVStreamParams _objAVStreamParams = new AVStreamParams();

        #endregion


        #region var - 变量

        /// <summary>
        /// Private copy of the caller's player info, filled in the constructor; later reads use
        /// this copy.
        /// </summary>
        private DevInfoInPlayer _objDevInfoInPlayer = new DevInfoInPlayer();

        /// <summary>
        /// Next time the audio frame debug log may be written; throttles it to one entry per half
        /// second.
        /// </summary>
        private DateTime _objAudioFrameShowTime = DateTime.MinValue;

        private DateTime _objAudioShowTime = DateTime.MinValue;

        private bool _bIsDisposed;

        private bool _bIsDisposing;

        /// <summary>
        /// Set when frames were skipped or the stream was paused, freed or re-encoded. While it is
        /// set, non-key frames are dropped until a key frame restarts display.
        /// </summary>
        private bool _bHasInteruptedUI;

        /// <summary>
        /// True when the VMS flags say the device login is of the FactoryLoginNeeded type. It
        /// changes stream choice, retry limits and sleep growth.
        /// </summary>
        private bool _bIsFactoryToolMode;

        /// <summary>
        /// Quit request read by both audio loops. StartAudioThread's handler clears it after the
        /// old worker ends.
        /// </summary>
        private bool _bIsNeedAudioThreadQuit;

        /// <summary>
        /// Quit request for the video loops, also read by the talk retry loop. Set by stop calls
        /// and by prework when the device is dormant or not found.
        /// </summary>
        private bool _bIsNeedLiveThreadQuit;

        private bool _bIsNeedTalkThreadQuit;

        /// <summary>
        /// Makes the first frame of each live worker record its format into the VMS flags exactly
        /// once.
        /// </summary>
        private bool _bHasGetStreamFmt;

        /// <summary>
        /// Set by SetIsHiddenBehindTheScenes; lets CheckLiveWaitMode keep pulling for recording
        /// without displaying.
        /// </summary>
        private bool _bIsInGrayMaskOverlayUIStatus;

        /// <summary>
        /// Tells the next decoded frame that a new stream began; GuardLiveStreamNPlayLogic consumes
        /// it once and clears it.
        /// </summary>
        private bool _bIsNewVideoStream;

        /// <summary>
        /// Result of the latest video-to-audio sync check; shortens the reopen wait from 55 ms to
        /// 10 ms once live has started.
        /// </summary>
        private bool _bNeedAsyncVideoToAudio;

        /// <summary>
        /// Only a successful SDK open sets this, so CloseVideo becomes a no-op returning true when
        /// nothing was opened.
        /// </summary>
        private bool _bIsSDKLiveOpenSucceed;

        private bool _bIsSDKAudioOpenSucceed;

        /// <summary>
        /// Set when the UI stream type changes; makes the audio loop reopen. OpenAudio clears it.
        /// </summary>
        private bool _bIsNeedSwitchAudioStreamMode;

        private bool _bIsNeedSwitchVideoStreamMode;

        /// <summary>
        /// 0 pulls the main stream and 1 the sub stream; chosen in InitDeviceInfos and also used to
        /// pick the audio stream.
        /// </summary>
        private int _nVideoStreamType;

        private SDKDefinedDevType _nSDKDefinedDevType;

        /// <summary>
        /// Counter handed by ref to both AVStreamParams sync checks.
        /// </summary>
        private int _nAudioAsyncTryCount;

        /// <summary>
        /// Decode timing in DateTime ticks (100 ns units), used by CalcDecodeUsedTicks.
        /// </summary>
        private long _nAVFrameDecodeEndTick;

        private long _nAVFrameDecodeBeginTick;

        /// <summary>
        /// PTS of the last main-screen video frame; the audio loop compares audio PTS against it
        /// for sync.
        /// </summary>
        private ulong _nMainScreenVideoFramePTS;

        private ulong _nSecondScreenVideoFramePTS;

        private ulong _nAudioFramePTS;

        /// <summary>
        /// Index of the last accepted frame per screen; 0 means none yet, which disables the gap
        /// check.
        /// </summary>
        private ulong _nMainScreenLastFrameIndex;

        private ulong _nSecondScreenLastFrameIndex;

        /// <summary>
        /// Close request set by the public flag methods and read by CheckLiveWaitMode; reset to
        /// None when a live worker starts.
        /// </summary>
        private LiveCloseMode _nLiveCloseMode;

        /// <summary>
        /// State of the free/alloc live-memory cycle run by CheckIfAutoCleanupToWait: Normal, then
        /// Clean, then Alloc, then back to Normal.
        /// </summary>
        private StreamControlStep _nStreamControlStep;

        /// <summary>
        /// UI stream type that was current at the last OpenVideo; SetNeedSwitchStreamModeFlag
        /// compares against it.
        /// </summary>
        private VMSVideoStreamType _nVMSVideoStreamType;

        private D3DPlayerHelper _objMainScreenD3DHelper;

        /// <summary>
        /// Second-screen decoder, created only for XP2P devices, which deliver a sub stream shown
        /// on the second view.
        /// </summary>
        private D3DPlayerHelper _objSecondScreenD3DHelper;

        private Image _objMainScreenImageView;

        private Image _objSecondScreenImageView;

        private DevInfoInDb _objInfoInDb;

        private DevBaseInfos _objDevBaseInfos;

        private DevInfoInAddView _objInfoInAddView;

        private DeviceAbilities _objDeviceAbilities;

        private DevFlagsFromVMS _objDevFlagsFromVMS;

        private BaseInfosFromDev _objBaseInfosFromDev;

        private DevFlagsFromCloud _objDevFlagsFromCloud;

        private DevUIRelatedStatus _objDevUIRelatedStatus;

        /// <summary>
        /// Live worker. Nulled when its body ends, which also ends loops that require it to be
        /// non-null.
        /// </summary>
        private BackgroundWorker _objVideoBkgWorker;

        private BackgroundWorker _objAudioBkgWorker;

        /// <summary>
        /// Separate queues for talk, live, audio and stopping live, so a stop request does not wait
        /// behind a running start.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objTalkTask;

        private ThreadQueueCommonLazyInstance _objLiveTask;

        private ThreadQueueCommonLazyInstance _objAudioTask;

        private ThreadQueueCommonLazyInstance _objStopLiveTask;

        private RecorderModule _objRecorderModule;

        /// <summary>
        /// Readonly, but filled by ref in the constructor. It stays null when the player info check
        /// fails.
        /// </summary>
        private readonly SetupViewDevParams _objDevParams;

        #endregion


        #region Construction - 构造与解构

        /// <summary>
        /// 创建对象并注入各类VM实例
        /// </summary>
        public LivePlayerModule(ref DevInfoInPlayer objDevInfoInPlayer)
            : base()
        {
            // Any exception is logged and swallowed, so a half-built instance may remain. For
            // example, when the keys are empty, no D3D helpers exist.
            try
            {
                //无论是否子播都使用前台传入的播放参数
                DevInfoInPlayer.CopyDatas(ref _objDevInfoInPlayer, ref objDevInfoInPlayer);

                // Returns early when the caller's info is missing or has empty keys; device
                // params, recorder and decoders are then never created.
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer)) return;

                if (objDevKeysInPlayer != null)
                {
                    // Builds the setup parameters for this channel and unique key into the
                    // readonly field.
                    DevSetBusinessHelper.CreateSetupViewDevParams(objDevKeysInPlayer._nDevChannel, objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams);

                    // Asks the device availability check to send its command now (second argument
                    // true); the result is not used here.
                    SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in _objDevParams, true);

                    InitDeviceInfos(ref objDevKeysInPlayer);
                }

                // Runs even when keys are null; the recorder is created once and then updated and
                // started on every call.
                StartRecordModule(in objDevKeysInPlayer);

                // Creates the main-screen decoder, and for XP2P the second-screen one, then binds
                // them to any known views.
                ResetD3DPlayer();

                int nLoginFailTime = 0;
                // Forced refresh: reloads the device record and reruns InitDeviceInfos regardless
                // of the failure counter.
                UpdateLoginInfos(ref nLoginFailTime, true);

                // Publish tool reopens after 8 seconds without frames; everything else waits 60
                // seconds.
                _nReplayAVStreamAtTimeOut = LocalConfigHelper._IsPublishTool ? 8000 : 60 * 1000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [第1层-析构]虚构调用关闭摄像头直播
        /// </summary>
        ~LivePlayerModule()
        {
            try
            {
                // Finaliser path: runs the same teardown with false; the flag is not read inside
                // Dispose(bool).
                Dispose(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [第2层]自身公开调用摄像头直播反初始化
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
                // Suppresses finalisation after an explicit dispose so the teardown is not
                // attempted twice.
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [第3层-虚方法]调用关闭摄像头直播具体内容
        /// </summary>
        protected virtual void Dispose(bool bIsNotGCDispose)
        {
            try
            {
                // Repeat calls return at once; _bIsDisposed is set in the finally block even when
                // teardown throws.
                if (_bIsDisposed)
                {
                    return;
                }

                // Raised first so a concurrent stop handler stops waiting for the live worker.
                _bIsDisposing = true;


                // Stops the live, audio and talk task queues before cancelling workers.
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objLiveTask);

                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objAudioTask);

                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objTalkTask);


                // Lets the recorder finish at the end of its thread rather than abruptly.
                _objRecorderModule?.ExitAtEndOfThread();


                // Cancellation is only requested; the worker loops see it through
                // CancellationPending or the null reference and then run their cleanup.
                _objVideoBkgWorker?.CancelAsync();
                _objVideoBkgWorker = null;

                _objAudioBkgWorker?.CancelAsync();
                _objAudioBkgWorker = null;


                // Releases both decoders; the loops call them only through ?., so a nulled helper
                // is skipped rather than used.
                _objMainScreenD3DHelper?.Dispose();
                _objMainScreenD3DHelper = null;

                _objSecondScreenD3DHelper?.Dispose();
                _objSecondScreenD3DHelper = null;



                LogHelper.WriteLog("### LivePlayerModule D3DPlayer Dispose:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Setting this ends every loop that checks !_bIsDisposed.
                _bIsDisposed = true;
            }
        }

        #endregion


        #region Interface - 初始化及反初始化


        /// <summary>
        /// [功能]初始化摄像头参数信息
        /// </summary>
        private void InitDeviceInfos(ref DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                // When the caller passes null keys, they are re-read from the player info, and the
                // method stops if that fails.
                if (objDevKeysInPlayer == null)
                {
                    if (!CheckIfPlayerInfoOK(out objDevKeysInPlayer))
                    {
                        return;
                    }
                }

                // Refreshes UI status, base info and abilities from the setup params into this
                // instance's fields.
                _objDevParams.GetDevUIRelatedStatus(ref _objDevUIRelatedStatus);
                _objDevParams.GetDevBaseInfos(ref _objDevBaseInfos);
                _objDevParams.GetDeviceAbilities(ref _objDeviceAbilities);

                // Loads the database, add-view, VMS, device and cloud records for the current
                // unique key.
                DeviceInfosModule.GetDevBaseInfoItems(_objDevParams._sDevUniqueKey, ref _objDevParams._objDeviceInfo, out _objInfoInDb,
                    out _objInfoInAddView, out _objDevFlagsFromVMS, out _objBaseInfosFromDev, out _objDevFlagsFromCloud);

                if (_objInfoInDb != null)
                {
                    // Adopts the mapped key from the database record so later SDK calls use the
                    // same key.
                    _objDevParams._sDevUniqueKey = _objInfoInDb.DevMapUniqueKey;
                }


                if (_objDevFlagsFromVMS != null)
                {
                    // Factory mode is derived from the login usage type each time device info is
                    // reloaded.
                    _bIsFactoryToolMode = _objDevFlagsFromVMS._nLoginUsageType == LoginUsageType.FactoryLoginNeeded;

                    _objAVStreamParams._nSDKDefinedDevType = _objDevFlagsFromVMS._nSDKDefinedDevType;
                }


                // First match wins. Example: a factory tool login with
                // _bIsFactoryToolMainStreamType false picks 1 (sub stream) even for a 6000–7000
                // model. A normal login whose UI setting is SubStream picks 1 unless the model
                // rule gives 0.
                if (_bIsFactoryToolMode && !GlobalDefines._bIsFactoryToolMainStreamType) { _nVideoStreamType = 1; } //工具拉子码流
                else if (_objDevBaseInfos.IsModel6000To7000()) { _nVideoStreamType = 0; } //Mode 6000~7000 都是拉主码流
                else if (_objDevBaseInfos.IsNorvenixC2M()) { _nVideoStreamType = 1; } //C2M 拉子码流
                else if (GlobalDefines._nVMSVideoUIStreamType == VMSVideoStreamType.SubStream) { _nVideoStreamType = 1; }
                else { _nVideoStreamType = 0; }

                // Device type comes from the database record and decides whether the second screen
                // is used (XP2P).
                _nSDKDefinedDevType = (SDKDefinedDevType)_objInfoInDb.DevType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]重置前/后台指定颜色空间的预览解码器
        /// </summary>
        private void ResetD3DPlayerInLocker(bool bIsMainScreen, ref D3DPlayerHelper objD3DPlayerHelper)
        {
            try
            {
                // Only XP2P devices have a second-screen decoder; for others the second call does
                // nothing.
                if (!bIsMainScreen && _nSDKDefinedDevType != SDKDefinedDevType.XP2P)
                {
                    return;
                }

                // An existing decoder is reset in place, otherwise a new one is built with the
                // factory flag.
                if (objD3DPlayerHelper != null)
                {
                    objD3DPlayerHelper.ResetPlayer("LivePlayerModule Reset D3D Player", false);
                }
                else
                {
                    objD3DPlayerHelper = new D3DPlayerHelper(_bIsFactoryToolMode);
                }

                if (objD3DPlayerHelper == null)
                {
                    return;
                }

                // Pushes the current player info into the decoder before it is used.
                objD3DPlayerHelper?.SetDevInfoInPlayer(ref _objDevInfoInPlayer);

                // Re-applies the command parameters to whichever decoders now exist.
                SetPlayerExCmdParamsInner();

                // Rebinds both views after a reset so the new decoder draws into them.
                RefreshD3DPlayerVisibility(true);
                RefreshD3DPlayerVisibility(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 刷新D3D对象
        /// </summary>
        private void RefreshD3DPlayerVisibility(bool bIsMainScreen)
        {
            try
            {
                // Work is posted to the view's dispatcher at Background priority, because the
                // Image belongs to the UI thread; the call returns without waiting.
                if (bIsMainScreen && _objMainScreenImageView != null)
                {
                    _objMainScreenImageView?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _objMainScreenD3DHelper?.SetPlayer(_objDevInfoInPlayer._nRenderScaleRatio, ref _objMainScreenImageView);

                    }), DispatcherPriority.Background);
                }
                else if (!bIsMainScreen && _objSecondScreenImageView != null)
                {
                    _objSecondScreenImageView?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Non-XP2P devices have no sub stream, so the second view is hidden; XP2P
                        // shows it and binds the second decoder.
                        if (_nSDKDefinedDevType != SDKDefinedDevType.XP2P)
                        {
                            DialogHelper.RefreshUIVisibility(_objSecondScreenImageView, false, false, 0.4);
                            return;
                        }

                        DialogHelper.RefreshUIVisibility(_objSecondScreenImageView, true, false, 0.4);

                        _objSecondScreenD3DHelper?.SetPlayer(_objDevInfoInPlayer._nRenderScaleRatio, ref _objSecondScreenImageView);

                    }), DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]重置前/后台预览解码器
        /// </summary>
        private void ResetD3DPlayer()
        {
            try
            {
                // Both screens are reset under one lock so a concurrent reset never sees only one
                // screen rebuilt.
                lock (_objD3DPlayerLock)
                {
                    ResetD3DPlayerInLocker(true, ref _objMainScreenD3DHelper);
                    ResetD3DPlayerInLocker(false, ref _objSecondScreenD3DHelper);

                    LogHelper.WriteLog("### LivePlayerModule D3DPlayer Init:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]检查调用者是否提供了正确的信息
        /// </summary>
        private bool CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer)
        {
            bool bIsPlayerInfoOK = false;

            // Keys are null on every false return.
            objDevKeysInPlayer = null;

            try
            {
                if (_objDevInfoInPlayer == null)
                {
                    return bIsPlayerInfoOK;
                }

                // Keys come from the private player info copy.
                objDevKeysInPlayer = _objDevInfoInPlayer.GetDevKeysInPlayer();

                if (DevKeysInPlayer.IsEmpty(ref objDevKeysInPlayer))
                {
                    return bIsPlayerInfoOK;
                }

                // Lets the device module update the player info when the unique key has changed,
                // before the keys are used.
                DeviceInfosModule.UpdateIfUniqueKeyChanged(objDevKeysInPlayer._sDevUniqueKey, ref _objDevInfoInPlayer);

                bIsPlayerInfoOK = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsPlayerInfoOK;
        }


        /// <summary>
        /// [功能]设置停止任何播放的标记
        /// </summary>
        public void SetStopAllFlag()
        {
            try
            {
                // Asks both the audio and video loops to stop; they check these flags on every
                // pass.
                _bIsNeedAudioThreadQuit = true;

                _bIsNeedLiveThreadQuit = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]设置停止直播内容的标记
        /// </summary>
        public void SetStopLiveStreamFlag()
        {
            try
            {
                // NoLiveStream makes CheckLiveWaitMode return NoStreamMode, which forces the loops
                // into reopen prework.
                _nLiveCloseMode = LiveCloseMode.NoLiveStream;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]设置仅停止直播显示的标记
        /// </summary>
        public void SetStopLiveShowOnlyFlag()
        {
            try
            {
                // Any mode other than None and NoLiveStream keeps pulling for recording
                // (StreamToRecord); without recording it becomes AutoCleanupMode.
                _nLiveCloseMode = LiveCloseMode.NoLiveShowUIOnly;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// [功能]取消停止直播内容的标记
        /// </summary>
        public void UnsetStopLiveShowOnlyFlag()
        {
            try
            {
                _nLiveCloseMode = LiveCloseMode.None;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        #endregion


        #region Route - 内部线程相关逻辑，常用对外变更型接口


        /// <summary>
        /// [功能]停止视频播放
        /// </summary>
        public void StopVideoPlayer()
        {
            try
            {
                // Runs on its own queue so the request returns at once and the waiting happens off
                // the caller's thread.
                ThreadQueueCommonLazyInstance.StartTask(25, HandleStopVideoPlayerAsync, ref _objStopLiveTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        private void HandleStopVideoPlayerAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                // The quit flag is raised before taking the lock, so a running live worker starts
                // leaving while this waits.
                _bIsNeedLiveThreadQuit = true;

                lock (_objVideoBkgWorkerLock)
                {
                    var dtMaxTimeExpire = DateTime.Now.AddSeconds(10 * 1000);

                    // Polls every 200 ms until the live worker body has finished, giving up at
                    // once when disposal starts or after the deadline.
                    while (!_bIsDisposed && !_bIsDisposing && !_bIsLiveTaskQuited)
                    {
                        if (dtMaxTimeExpire.CompareTo(DateTime.Now) < 0)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(200);
                        }
                    }

                    // Only after the worker has quit (or the wait ended) are the live queue
                    // stopped and the worker cancelled.
                    ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objLiveTask);

                    _objRecorderModule?.ExitAtEndOfThread();

                    _objVideoBkgWorker?.CancelAsync();

                    Thread.Sleep(200);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// [功能]停止计划录像
        /// </summary>
        public void StopScheduleRecord()
        {
            try
            {
                _objRecorderModule?.ExitAtLogoutDevice();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]停止音频播放
        /// </summary>
        public void StopAudioPlayer()
        {
            try
            {
                // Audio stops by flag, queue stop and worker cancel, then the main decoder's audio
                // output is stopped.
                _bIsNeedAudioThreadQuit = true;

                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objAudioTask);


                _objAudioBkgWorker?.CancelAsync();

                _objMainScreenD3DHelper?.StopAudioPlayer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]停止语音
        /// </summary>
        public void StopTalkPlayer()
        {
            try
            {
                // The microphone is released first so no more chunks reach HandleWaveInData while
                // the talk close is queued.
                Audio.WaveInHelper.DisposeWaveIn();
                ThreadQueueCommonLazyInstance.StartTask(23, HandleStopTalkAsync, ref _objTalkTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 开启视频/音频解码
        /// </summary>
        public void StartVideoNAudio()
        {
            try
            {
                // Queues both starts; each handler waits for its own previous worker.
                StartVideoThread();

                StartAudioThread();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 开启视频解码
        /// </summary>
        private void StartVideoThread()
        {
            try
            {
                // Every start goes through the live queue; the handler waits for the previous
                // worker before creating a new one.
                ThreadQueueCommonLazyInstance.StartTask(25, HandlePlayLiveAsync, ref _objLiveTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]播放视频异步具体逻辑
        /// </summary>
        private void HandlePlayLiveAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                lock (_objVideoBkgWorkerLock)
                {
                    // Waits only while a stop is pending: checks once a second until the old
                    // worker reports quitted or 30 seconds pass. Example: with no stop pending,
                    // the loop is skipped entirely.
                    var dtMaxTimeExpire = DateTime.Now.AddSeconds(30);

                    while (!_bIsDisposed && _bIsNeedLiveThreadQuit)
                    {
                        Thread.Sleep(1000);

                        if (dtMaxTimeExpire.CompareTo(DateTime.Now) <= 0)
                        {
                            break;
                        }

                        if (_bIsLiveTaskQuited)
                        {
                            break;
                        }
                    }

                    // Clears any close request and the quit flag so the new worker does not exit
                    // straight away.
                    _nLiveCloseMode = LiveCloseMode.None;
                    _bIsNeedLiveThreadQuit = false;

                    // Starts a worker over HandlePlayLiveAsync; the overload taking
                    // DoWorkEventArgs is the streaming loop.
                    WorkerBaseDispatcher.InitBackgroundWorker(HandlePlayLiveAsync, null, null, ref _objVideoBkgWorker);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 开启音频线程
        /// </summary>
        private void StartAudioThread()
        {
            try
            {
                ThreadQueueCommonLazyInstance.StartTask(25, HandlePlayAudioAsync, ref _objAudioTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]播放音频异步具体逻辑
        /// </summary>
        private void HandlePlayAudioAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                // Same wait as the live handler: at most 30 seconds, checked once a second, while
                // a quit request is pending.
                var dtMaxTimeExpire = DateTime.Now.AddSeconds(30);

                while (!_bIsDisposed && _bIsNeedAudioThreadQuit)
                {
                    Thread.Sleep(1000);

                    if (dtMaxTimeExpire.CompareTo(DateTime.Now) <= 0)
                    {
                        break;
                    }

                    if (_bIsAudioTaskQuited)
                    {
                        break;
                    }
                }

                // A fresh audio worker gets the full three open attempts again.
                _nAudioOpenTryCount = _nMaxAudioTryCount;
                _bIsNeedAudioThreadQuit = false;

                WorkerBaseDispatcher.InitBackgroundWorker(HandlePlayAudioAsync, null, null, ref _objAudioBkgWorker);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]设置切换直播流的标记
        /// </summary>
        public void SetNeedSwitchStreamModeFlag()
        {
            try
            {
                // Both loops reopen only when the UI stream type differs from the one used at the
                // last video open.
                if (_nVMSVideoStreamType != GlobalDefines._nVMSVideoUIStreamType)
                {
                    _bIsNeedSwitchAudioStreamMode = true;

                    _bIsNeedSwitchVideoStreamMode = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]设置直播列表任意设备的开/关音频的标志位，开启音频线程
        /// </summary>
        public void SetAudioPlayFlag(bool bIsPlayAudio, int nChannel)
        {
            try
            {
                if (_objDevUIRelatedStatus != null)
                {
                    // Records the per-channel audio choice; the audio loop reads it through
                    // IsChannelPlayingAudio.
                    _objDevUIRelatedStatus.SetAudioPlaying(bIsPlayAudio, nChannel);
                }

                // Makes sure an audio worker is running so the new choice takes effect.
                StartAudioThread();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 开启语音线程
        /// </summary>
        public void StartTalkThread()
        {
            try
            {
                // The microphone opens on the caller's (UI) thread, as NAudio's WaveIn needs; its
                // chunks go to this player's talk.
                Audio.WaveInHelper.IniteWaveIn(HandleWaveInData);
                // Opens talk on the talk queue, retrying there, while the microphone is already
                // capturing.
                ThreadQueueCommonLazyInstance.StartTask(23, HandlePlayTalkAsync, ref _objTalkTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]设置功能扩展参数
        /// </summary>
        public void SetPlayerExCmdParams(ref PlayerExCmdParams objPlayerExCmdParams)
        {
            try
            {
                // Copies the caller's values into the main parameters.
                _objPlayerExCmdParams?.SetPlayerExCmdParams(ref objPlayerExCmdParams);


                // XP2P devices also get sub-screen parameters, a copy of the main ones with
                // distinct file names.
                if (_nSDKDefinedDevType == SDKDefinedDevType.XP2P)
                {
                    if (_objSubPlayerExCmdParams == null)
                    {
                        _objSubPlayerExCmdParams = new PlayerExCmdParams();
                    }

                    _objSubPlayerExCmdParams?.SetPlayerExCmdParams(ref _objPlayerExCmdParams);

                    // Replace changes every dot. Example: "snap.jpg" becomes "snap_sub.jpg", and
                    // "a.b.jpg" becomes "a_sub.b_sub.jpg".
                    _objSubPlayerExCmdParams.sPicName = _objSubPlayerExCmdParams.sPicName.Replace(".", "_sub.");
                    _objSubPlayerExCmdParams.sThumbnailName = _objSubPlayerExCmdParams.sThumbnailName.Replace(".", "_sub.");
                }


                // Pushes the updated parameters into the live decoders.
                SetPlayerExCmdParamsInner();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 更新参数到播放器
        /// </summary>
        private void SetPlayerExCmdParamsInner()
        {
            try
            {
                _objMainScreenD3DHelper?.SetPlayerExCmdParams(ref _objPlayerExCmdParams);

                if (_nSDKDefinedDevType == SDKDefinedDevType.XP2P)
                {
                    _objSecondScreenD3DHelper?.SetPlayerExCmdParams(ref _objSubPlayerExCmdParams);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 用于标记播放器是否包含在遮挡界面中（黑色蒙板背后）
        /// </summary>
        public void SetIsHiddenBehindTheScenes(bool bIsHiddenBehindTheScenes)
        {
            try
            {
                // Read by CheckLiveWaitMode: when hidden, a non-factory player whose cruise check
                // returns false keeps pulling for recording only.
                _bIsInGrayMaskOverlayUIStatus = bIsHiddenBehindTheScenes;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        #endregion


        #region Route - 内部可使用的基本接口


        /// <summary>
        /// [功能]设备登出
        /// </summary>
        private int LogoutDevice()
        {
            // Stays failed when an exception occurs before the SDK logout.
            int nLogoutResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                // Ends scheduled recording before the session goes away.
                _objRecorderModule?.ExitAtLogoutDevice();

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // The logout result is returned as-is; the error paths in open and talk use it to
                // force a fresh login later.
                nLogoutResult = DeviceInfoManager.LogoutDevice(LoginMode.LoginForPlay, objDevKeysInPlayer._sDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nLogoutResult;
        }


        /// <summary>
        /// [功能]设备登录
        /// </summary>
        private int LoginDevice()
        {
            int nLoginResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // An unavailable device is reported as bad parameters, so prework keeps retrying.
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in _objDevParams, true))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // Reloads device info before login so flags such as the exception sequence are
                // current.
                InitDeviceInfos(ref objDevKeysInPlayer);
                // An invalid option returns RUID_N_FOUND, which makes video prework stop the live
                // worker.
                if (_objDevFlagsFromVMS?._nExceptionSequence == ExceptionSequence.InvalidOption)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_RUID_N_FOUND;
                }

                _objDevParams._objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(objDevKeysInPlayer._sDevUniqueKey, ref nLoginResult, LoginMode.LoginForPlay);

                // A zero result without device info is turned into bad parameters so the caller
                // retries.
                if (nLoginResult == 0 && _objDevParams._objDeviceInfo == null)
                {
                    nLoginResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                DeviceAbilities objDeviceAbilities = null;
                _objDevParams?.GetDeviceAbilities(ref objDeviceAbilities);

                // For muted-capable devices, the audio acquisition state is read after login;
                // nLoginResult is passed by ref and may be overwritten by that query.
                if (nLoginResult == 0 && objDeviceAbilities != null && objDeviceAbilities?._bMuteFlag == true)
                {
                    bool bIsAudioAcquisitionEnable = false;
                    string sResultMessage = string.Empty;
                    DevSetBasicBusiness.HandleGetAudioAcquisitionState(ref nLoginResult, ref sResultMessage, in _objDevParams, ref bIsAudioAcquisitionEnable);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nLoginResult;
        }


        /// <summary>
        /// [功能]摄像头视频关闭直播与解码操作
        /// </summary>
        private bool CloseVideo()
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                // Nothing was opened, so closing counts as success.
                if (!_bIsSDKLiveOpenSucceed)
                {
                    return true;
                }

                if (_objDevUIRelatedStatus == null)
                {
                    return false;
                }

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return false;
                }

                // Asks with the listening flag true; when the channel plays neither video nor
                // audio, no SDK close is needed.
                var bCurrentIsListenning = true;
                _objDevUIRelatedStatus.IsChannelPlaying(
                    objDevKeysInPlayer._nDevChannel,
                    bCurrentIsListenning,
                    out bool bIsChannelPlayingVideo, out bool bIsChannelPlayingAudio);

                //通道未在播放视频与音频时，直接返回true
                if (!bIsChannelPlayingVideo && !bIsChannelPlayingAudio)
                {
                    return true;
                }


                nResult = DeviceLiveManager.CloseVideo(ref objDevKeysInPlayer, out bool bIsDevHasConnectionRefusedAndReset);

                // Play mode is updated only for channels 0 to 31.
                if (objDevKeysInPlayer._nDevChannel >= 0 && objDevKeysInPlayer._nDevChannel <= 31)
                {
                    _objDevUIRelatedStatus.UpdatePlayMode(PlayingMode.NoPlaying, objDevKeysInPlayer._nDevChannel);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Cleared in finally so the next open is attempted even when the close threw.
                    _bIsSDKLiveOpenSucceed = false;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

            return nResult == 0;
        }


        /// <summary>
        /// [功能]摄像头视频发起直播与解码操作
        /// </summary>
        private bool OpenVideo()
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                lock (_objVideoOpenLock)
                {
                    try
                    {
                        DevKeysInPlayer objDevKeysInPlayer = null;

                        if (_objDevBaseInfos == null)
                        {
                            return false;
                        }

                        if (!CheckIfPlayerInfoOK(out objDevKeysInPlayer))
                        {
                            return false;
                        }

                        // In factory no-media mode the stream is never opened, yet reported as
                        // opened.
                        if (_bIsFactoryToolMode && EVNEROPublisherDefines._bIsFactoryToolNoMediaMode)
                        {
                            return true;
                        }


                        // Opens the stream type chosen in InitDeviceInfos.
                        nResult = DeviceLiveManager.OpenVideo(ref objDevKeysInPlayer, _nVideoStreamType, _objDevFlagsFromVMS._nSDKDefinedDevType);

                        if (nResult == 0)
                        {
                            if (_objDevFlagsFromVMS != null)
                            {
                                _objDevFlagsFromVMS._objOpenVideoTime = DateTime.Now;
                            }
                        }
                        else if (
                            ((int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR) == nResult
                        )
                        {
                            // A handle error logs out so the next login in prework creates a fresh
                            // session.
                            LogoutDevice();
                        }


                        // Resets the frame-index gap check so the first frames of the new stream
                        // are accepted.
                        _nMainScreenLastFrameIndex = 0;
                        _nSecondScreenLastFrameIndex = 0;

                        _bIsSDKLiveOpenSucceed = nResult == 0;
                        _bIsNeedSwitchVideoStreamMode = false;
                        // Remembers the stream type used so a later UI change can trigger a
                        // switch.
                        _nVMSVideoStreamType = GlobalDefines._nVMSVideoUIStreamType;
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

            return nResult == 0;
        }


        /// <summary>
        /// [功能]获取直播相关的SDK控制句柄
        /// </summary>
        private uint GetLiveRelatedSDKHandle()
        {
            // uint.MaxValue is the "no handle" sentinel that every caller tests.
            uint nHandle = uint.MaxValue;

            try
            {
                if (_objDevFlagsFromVMS == null)
                {
                    return nHandle;
                }

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return nHandle;
                }

                // Checks, at the interval kept in _objRefreshChkDevInterval, that the device is
                // still logged in for play; the handle is only asked for when it is.
                if (!DeviceInfoManager.CheckIsLoginedByIntervalRefresh(_objDevInfoInPlayer.GetDevKeysInPlayer()?._sDevUniqueKey, ref _objRefreshChkDevInterval,
                    ref _objDevParams._objDeviceInfo, LoginMode.LoginForPlay, true))
                {
                    return nHandle;
                }

                nHandle = DeviceInfoManager.GetLiveRelatedHandle(false, ref _objDevBaseInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nHandle;
        }


        /// <summary>
        /// 【SDK组件】开启语音
        /// </summary>
        private bool OpenTalk()
        {
            int nOperateCode = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                if (_objDevParams == null
                    || _objInfoInDb == null
                )
                {
                    return false;
                }

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return false;
                }

                var nSDKHandle = GetLiveRelatedSDKHandle();
                if (nSDKHandle == uint.MaxValue)
                {
                    return false;
                }

                nOperateCode = DeviceLiveManager.OpenTalk(_objInfoInDb.DevMapUniqueKey, _objInfoInDb.DevType,
                    nSDKHandle, objDevKeysInPlayer._nDevChannel);
                // Busy is reported as success so HandlePlayTalkAsync stops retrying; _bIsTalking
                // is not set in this case.
                if (
                    ((int)ALVOVIA_RESULT.IVY_RESULT_DEVICE_TALK_BUSY) == nOperateCode
                )
                {
                    HandlePushNotifyTalkBusyMessageFun?.Invoke(_objDevInfoInPlayer);
                    return true;
                }

                if (
                    ((int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR) == nOperateCode
                )
                {
                    // Handle errors force a logout so the next attempt logs in again.
                    LogoutDevice();
                }

                // Talking is marked only on success, which gates HandleWaveInData.
                _objDevUIRelatedStatus._bIsTalking = nOperateCode == 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nOperateCode == 0;
        }


        /// <summary>
        /// 【SDK组件】停止语音
        /// </summary>
        private bool StopTalk()
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                if (_objDevParams == null
                    || _objInfoInDb == null
                )
                {
                    return false;
                }

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return false;
                }


                var nSDKHandle = GetLiveRelatedSDKHandle();
                if (nSDKHandle == uint.MaxValue)
                {
                    return false;
                }

                nResult = DeviceLiveManager.CloseTalk(_objInfoInDb.DevMapUniqueKey, _objInfoInDb.DevType,
                    nSDKHandle, objDevKeysInPlayer._nDevChannel);
                // Talking is cleared only when the SDK close succeeded.
                if (nResult == 0)
                {
                    _objDevUIRelatedStatus._bIsTalking = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult == 0;
        }


        /// <summary>
        /// Sends one captured microphone chunk to the device while this player's talk is open.
        /// </summary>
        private void HandleWaveInData(ref byte[] byteWaveInData)
        {
            try
            {
                // Chunks are dropped unless talk is open, the device record exists and the keys
                // are valid.
                if (_objDevUIRelatedStatus?._bIsTalking != true || _objInfoInDb == null
                    || !CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                var nSDKHandle = GetLiveRelatedSDKHandle();
                if (nSDKHandle == uint.MaxValue)
                {
                    return;
                }

                DeviceLiveManager.SendTalkDatas(_objInfoInDb.DevMapUniqueKey, _objInfoInDb.DevType,
                    nSDKHandle, ref byteWaveInData, objDevKeysInPlayer._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]是否可以操作音频
        /// </summary>
        private bool IsCanOpenOrCloseAudio()
        {
            try
            {
                // Shared-memory devices do not open or close audio; missing VMS flags count as
                // allowed.
                return !(_objDevFlagsFromVMS?._nDevBrandType == DevBrandType.SharedMemory);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }


        /// <summary>
        /// [功能]摄像头音频发起解码操作
        /// </summary>
        private bool OpenAudio()
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                DeviceAbilities objDeviceAbilities = null;
                _objDevParams?.GetDeviceAbilities(ref objDeviceAbilities);

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                // A device with a mute flag whose audio acquisition is disabled never opens audio.
                if (objDeviceAbilities?._bMuteFlag == true
                    && objDevFlagsFromVMS?._bIsAudioAcquisitionEnable == false
                )
                {
                    return false;
                }

                lock (_objAudioOpenLock)
                {
                    if (_objDevFlagsFromVMS == null)
                    {
                        return false;
                    }

                    // Factory no-media mode reports success without opening audio.
                    if (_bIsFactoryToolMode && EVNEROPublisherDefines._bIsFactoryToolNoMediaMode)
                    {
                        return true;
                    }

                    int nPlayAudioStreamOfSubDevice = 0;
                    // Audio follows the video choice: the sub stream's audio when video uses
                    // stream 1.
                    if (_nVideoStreamType == 1)
                    {
                        nPlayAudioStreamOfSubDevice = 1;
                    }

                    if (!IsCanOpenOrCloseAudio())
                    {
                        return true;
                    }

                    // When attempts are used up this returns true without opening. The next
                    // IsCanProceedAudio check in the loops then ends them, because the counter has
                    // already been refilled.
                    if (!IsCanProceedAudio())
                    {
                        return true;
                    }

                    // Each real attempt uses one try. Example: from 3, three failed opens leave 0.
                    // The next IsCanProceedAudio refills to 3 and returns false for non-factory
                    // logins, which ends audio prework.
                    _nAudioOpenTryCount--;


                    if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                    {
                        return false;
                    }

                    nResult = DeviceLiveManager.OpenAudio(ref objDevKeysInPlayer, nPlayAudioStreamOfSubDevice);

                    // Records success and clears the switch request whether or not the open
                    // worked.
                    _bIsSDKAudioOpenSucceed = (nResult == 0);
                    _bIsNeedSwitchAudioStreamMode = false;

                    if (
                        ((int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR) == nResult
                    )
                    {
                        // A handle error logs out so a later login rebuilds the session.
                        LogoutDevice();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult == 0;
        }


        /// <summary>
        /// [功能]摄像头音频关闭解码操作
        /// </summary>
        private bool CloseAudio()
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                // Nothing open means nothing to close.
                if (!_bIsSDKAudioOpenSucceed)
                {
                    return true;
                }

                if (_objDevFlagsFromVMS == null)
                {
                    return false;
                }

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return false;
                }

                if (!IsCanOpenOrCloseAudio())
                {
                    return true;
                }

                nResult = DeviceLiveManager.CloseAudio(ref objDevKeysInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Always cleared, even after a failed or skipped close.
                    _bIsSDKAudioOpenSucceed = false;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

            return nResult == 0;
        }


        /// <summary>
        /// [功能]更新拉流超时时间
        /// </summary>
        private void RefreshAudioTimeOut()
        {
            try
            {
                // Frame deadline uses the configured replay timeout; the task deadline is one
                // hour.
                _objAudioStreamTimeOut = DateTime.Now.AddMilliseconds(_nReplayAVStreamAtTimeOut);
                _objAudioTaskTimeOut = DateTime.Now.AddMilliseconds(60 * 60 * 1000);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]开启音频解码之前的前期工作
        /// </summary>
        private bool HandlePreworkOfAudioPlay(ref int nSleepTime)
        {
            try
            {
                //更新拉流超时时间
                RefreshAudioTimeOut();


                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return false;
                }

                // Closes any previous audio first, so prework always reopens from a closed state.
                if (IsCanOpenOrCloseAudio())
                {
                    CloseAudio();
                }

                bool bIsSDKAudioOpenSucceed = false;
                bool bHasLiveStream = false;
                bool bIsAudioTaskTimeExpired = false;

                // Runs while the worker exists and is not cancelled or told to quit. Any continue
                // or return still passes through the finally, which sleeps.
                while (!_bIsDisposed && _objAudioBkgWorker != null)
                {
                    if (_objAudioBkgWorker?.CancellationPending != false || _bIsNeedAudioThreadQuit)
                    {
                        break;
                    }

                    try
                    {
                        if (!IsCanProceedAudio())
                        {
                            break;
                        }

                        // Waits 500 ms per pass while the mode is neither play nor record.
                        CheckLiveWaitMode(objDevKeysInPlayer._nDevChannel, out LiveWaitMode nWaitMode);
                        if (nWaitMode != LiveWaitMode.StreamToPlay && nWaitMode != LiveWaitMode.StreamToRecord)
                        {
                            Thread.Sleep(500);
                            continue;
                        }

                        // Each pass lengthens the sleep by 50 ms, or 300 ms in factory mode, up to
                        // 10 seconds.
                        CaculateLimitTimeLeft(ref nSleepTime);

                        //音频线程超时后，音频子线程也结束
                        if (_objAudioTaskTimeOut.CompareTo(DateTime.Now) <= 0)
                        {
                            bIsAudioTaskTimeExpired = true;
                            _objAudioBkgWorker.CancelAsync();
                            return false;
                        }

                        // With the listening flag true, a channel not reported as playing is
                        // polled again after the sleep.
                        if (_objDevUIRelatedStatus != null
                            && !_objDevUIRelatedStatus.IsChannelPlaying(objDevKeysInPlayer._nDevChannel,
                            true,
                            out bIsSDKAudioOpenSucceed, out bHasLiveStream)
                        )
                        {
                            continue;
                        }

                        // Abilities not yet loaded: wait 500 ms and retry.
                        if (_objDeviceAbilities != null && !_objDeviceAbilities._bIsInitAbilities)
                        {
                            Thread.Sleep(500);
                            continue;
                        }

                        //如果当前设备不支持音频，直接返回
                        if (_objDeviceAbilities != null && !_objDeviceAbilities._bAudioFlag)
                        {
                            return false;
                        }

                        // A failed open retries after the finally sleep; a success refreshes the
                        // deadlines and returns true, still after that sleep.
                        if (!OpenAudio())
                        {
                            continue;
                        }

                        RefreshAudioTimeOut();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    finally
                    {
                        if (!bIsAudioTaskTimeExpired)//超时退出当前线程
                        {
                            // Pings the device availability check with the send-command flag
                            // before sleeping.
                            SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in _objDevParams, true);

                            Thread.Sleep(nSleepTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }


        private void SwitchToNoAudioMode(ref bool bHasPlayedAudio)
        {
            try
            {
                // Clears the decoder's audio output only once per played stretch; bHasPlayedAudio
                // marks whether anything was played since.
                if (_objMainScreenD3DHelper == null || !bHasPlayedAudio)
                {
                    return;
                }

                bHasPlayedAudio = false;
                _objMainScreenD3DHelper.ClearAudioPlayer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        private void WriteAudioFrameDebugLog(int nResult, uint nOperateHandle)
        {
            try
            {
                // Logs at most one audio frame entry every half second, and only when debug
                // logging is 1.
                if (GlobalDefines._nIsEnableDebugLog == 1)
                {
                    if (_objAudioFrameShowTime.CompareTo(DateTime.Now) <= 0)
                    {
                        _objAudioFrameShowTime = DateTime.Now.AddSeconds(0.5);

                        LogHelper.WriteDebugLog(0, LogWriteFilter._nVideoDebugLog,
                            DateTime.Now.ToString("yyyyMMdd_HHmmss_ffff"),
                            "### Audio Frame___", nResult, nOperateHandle, _objInfoInDb.DevMapUniqueKey);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        private void WriteAudioPlayedDebugLog(int nResult, uint nOperateHandle)
        {
            try
            {
                if (GlobalDefines._nIsEnableDebugLog == 1)
                {
                    if (_objAudioShowTime.CompareTo(DateTime.Now) <= 0)
                    {
                        _objAudioShowTime = DateTime.Now.AddSeconds(2);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        private bool IsCanProceedAudio()
        {
            try
            {
                // Refills the counter when it reaches zero. Only factory logins carry on; all
                // others get false, which ends both audio loops.
                if (_nAudioOpenTryCount <= 0)
                {
                    _nAudioOpenTryCount = _nMaxAudioTryCount;

                    if (_objDevFlagsFromVMS?._nLoginUsageType != LoginUsageType.FactoryLoginNeeded)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }


        #endregion


        #region Route - 内部线程逻辑


        /// <summary>
        /// [功能]播放音频异步具体逻辑
        /// </summary>
        private unsafe void HandlePlayAudioAsync(object sender, DoWorkEventArgs e)
        {
            var bHasPlayedAudio = false;

            try
            {
                //表示已经进入线程，该线程可以被终结
                _bIsAudioTaskQuited = false;

                int nSleepTime = 400;
                int nLastFrameSize = 0;
                int nSentTime = 0; //第三方毫秒级的系统时间戳, Unix时间戳，单位ms, 两帧之间的间隔可以通过该值计算得到
                int nSendMediaFrameType = 21;
                int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

                // Blocks until audio opens or the worker is cancelled, quits or times out; a false
                // result ends the worker.
                if (!HandlePreworkOfAudioPlay(ref nSleepTime))
                {
                    return;
                }

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // Opens the output side of the main decoder before frames arrive.
                _objMainScreenD3DHelper?.OpenAudioPlayer();

                bool bIsTestLogUI = GlobalDefines.IsUseTestLogUI();
                char* pAudioFrameBufferChar = null;

                while (!_bIsDisposed)
                {
                    if (_objAudioBkgWorker?.CancellationPending != false || _bIsNeedAudioThreadQuit)
                    {
                        break;
                    }

                    try
                    {
                        if (!IsCanProceedAudio())
                        {
                            break;
                        }

                        // Without a valid SDK handle the loop sleeps and asks again.
                        uint nOperateHandle = GetLiveRelatedSDKHandle();
                        if (nOperateHandle == uint.MaxValue)
                        {
                            Thread.Sleep(nSleepTime);
                            continue;
                        }

                        // The same check reruns prework (close and reopen) when needed; this pass
                        // is then skipped.
                        if (CheckIfNeedReopenLive(false, objDevKeysInPlayer._nDevChannel, out bool bHasLiveStream, out nOperateHandle, out LiveWaitMode nLiveWaitMode))
                        {
                            Thread.Sleep(nSleepTime);
                            continue;
                        }

                        // Any mode other than StreamToPlay silences output but keeps the loop
                        // alive.
                        if (nLiveWaitMode != LiveWaitMode.StreamToPlay)
                        {
                            SwitchToNoAudioMode(ref bHasPlayedAudio);
                            Thread.Sleep(nSleepTime);
                            continue;
                        }

                        //拉流
                        nResult = SdkProtocolCaller.ALVOVIA_GetStreamData(_objInfoInDb.DevMapUniqueKey, _objInfoInDb.DevType, nOperateHandle,
                            ALVOVIA_STREAM_TYPE.ALVOVIA_STREAM_TYPE_AUDIO, ALVOVIA_CommDefines._nOneFrameMaxLen,
                            ref _objAVStreamParams._objAudioFrame, ref nLastFrameSize, ref nSentTime, nSendMediaFrameType, objDevKeysInPlayer._nDevChannel);

                        WriteAudioFrameDebugLog(nResult, nOperateHandle);

                        _objAVStreamParams._objAudioFrame.GetBufferPtr(ref pAudioFrameBufferChar);

                        ALVOVIA_FRAME* pAudioFrameBuffer
                            = (ALVOVIA_FRAME*)pAudioFrameBufferChar;

                        // An empty or failed read sleeps one PTS interval. Once the audio deadline
                        // passes, it reruns prework to reopen the stream.
                        if (nResult != 0 || pAudioFrameBuffer == null || nLastFrameSize <= 0 ||
                            (pAudioFrameBuffer != null && (*pAudioFrameBuffer).len <= 0)
                        )
                        {
                            if (_objAudioStreamTimeOut.CompareTo(DateTime.Now) <= 0)
                            {
                                //无声音时重新登录
                                HandlePreworkOfAudioPlay(ref nSleepTime);
                            }
                            else
                            {
                                SleepAVPlayPTSInterval();
                            }

                            continue;
                        }


                        // A good frame moves both audio deadlines forward.
                        RefreshAudioTimeOut();

                        if (_objDevUIRelatedStatus != null && !_objDevUIRelatedStatus._bHasAudioStream)
                        {
                            _objDevUIRelatedStatus._bHasAudioStream = true;
                        }


                        if (bIsTestLogUI)
                        {
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nVideoDebugLog, string.Concat(DateTime.Now.ToString("yyyyMMdd_HHmmss_ffff"), "###Audio___", pAudioFrameBuffer->pts));
                        }

                        // Stores audio PTS so the video loop can check sync the other way.
                        _nAudioFramePTS = pAudioFrameBuffer->pts;

                        //音频同步视频
                        if (AVStreamParams.CheckIfNeedSyncLiveAudioToVideo(_bIsSDKAudioOpenSucceed, _nAudioFramePTS, true, _nMainScreenVideoFramePTS, ref _nAudioAsyncTryCount))
                        {
                            continue;
                        }

                        // A channel with audio turned off, or a non-play mode, silences output but
                        // keeps pulling.
                        if (!_objDevUIRelatedStatus.IsChannelPlayingAudio(objDevKeysInPlayer._nDevChannel)
                            || nLiveWaitMode != LiveWaitMode.StreamToPlay
                        )
                        {
                            SwitchToNoAudioMode(ref bHasPlayedAudio);
                            continue;
                        }

                        bHasPlayedAudio = true;
                        // Passes the frame pointer straight to the decoder; the buffer is refilled
                        // on the next read.
                        _objMainScreenD3DHelper?.HandlePlayLiveAudioStream(pAudioFrameBuffer);

                        WriteAudioPlayedDebugLog(nResult, nOperateHandle);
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
            finally
            {
                try
                {
                    HandleAfterPlayAudioWork(ref bHasPlayedAudio);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        private void HandleAfterPlayAudioWork(ref bool bHasPlayedAudio)
        {
            try
            {
                // Silences output, then nulls the worker and marks the task quitted, which
                // releases a waiting start handler.
                SwitchToNoAudioMode(ref bHasPlayedAudio);

                _objAudioBkgWorker = null;
                _bIsAudioTaskQuited = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]播放语音具体逻辑
        /// </summary>
        private void HandlePlayTalkAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                var bIsTalkSucceed = false;
                var nTryTimes = 0;

                // A new talk attempt clears any earlier stop request.
                _bIsNeedTalkThreadQuit = false;


                while (!_bIsDisposed)
                {
                    if (_bIsNeedLiveThreadQuit || _bIsNeedTalkThreadQuit)
                    {
                        break;
                    }

                    try
                    {
                        // Stops on success (including the busy case). Otherwise it retries once a
                        // second: the counter is raised before the check, so 11 failed attempts
                        // end the loop.
                        if (bIsTalkSucceed = OpenTalk())
                        {
                            break;
                        }

                        //如果超过十次就认为对讲一直正忙
                        if ((++nTryTimes) > 10)
                        {
                            break;
                        }

                        Thread.Sleep(1000);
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
        /// [功能]停止语音具体逻辑
        /// </summary>
        private void HandleStopTalkAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                // The flag is set before closing so a running retry loop stops at its next check.
                _bIsNeedTalkThreadQuit = true;

                StopTalk();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]不停计算剩余的等待时间
        /// </summary>
        private void CaculateLimitTimeLeft(ref int nSleepTime)
        {
            try
            {
                //为了不频繁检测登录，这里优化了计算等待时间
                if (nSleepTime < 10000)
                {
                    nSleepTime += (_bIsFactoryToolMode) ? 300 : 50;
                }

                if (nSleepTime > 10000)
                {
                    nSleepTime = 10000;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        private void UpdateLoginInfos(ref int nLoginFailTime, bool bIsForceToUpdate = false)
        {
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // Unless forced, only every sixth call refreshes. Example: the counter rises 1 to
                // 5 with early returns; the sixth call gets 6, goes on and resets it to 0.
                if (!bIsForceToUpdate && _objDevParams != null && (++nLoginFailTime) <= 5)
                {
                    return;
                }

                nLoginFailTime = 0;
                // Reloads the device record by key; without a record, device info is not
                // reinitialised.
                _objDevParams._objDeviceInfo = DeviceInfosModule.FindDevice(objDevKeysInPlayer._sDevUniqueKey);

                if (!DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo))
                {
                    return;
                }

                InitDeviceInfos(ref objDevKeysInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private bool CheckLiveWaitMode(int nPlayChannel, out LiveWaitMode nLiveWaitMode)
        {
            bool bIsNeedToPlay = false;
            // Defaults to StreamToPlay; the method returns true unless it throws.
            nLiveWaitMode = LiveWaitMode.StreamToPlay;

            try
            {
                var bIsCurrentListenning = false;

                // A NoLiveStream request or the hook's no-stream answer means no stream.
                if (_nLiveCloseMode == LiveCloseMode.NoLiveStream
                    || (HandleCheckIfNoStreamModeFun?.Invoke(false, _objAVStreamParams._nSDKDefinedDevType) ?? false)
                )
                {
                    nLiveWaitMode = LiveWaitMode.NoStreamMode;
                }
                else if (_objDevUIRelatedStatus?._bIsToolBlockStreamAction == true
                    || (_objDevUIRelatedStatus?.IsChannelPlaying(nPlayChannel, bIsCurrentListenning, out bool bIsChannelPlayingVideo, out bool bIsChannelPlayingAudio) ?? false)
                )
                {
                    nLiveWaitMode = LiveWaitMode.NoStreamMode;
                }
                else if (!_bIsFactoryToolMode
                    && HandleCheckIfLiveCruiseAvailableFun?.Invoke() == false
                    && _bIsInGrayMaskOverlayUIStatus
                )
                {
                    nLiveWaitMode = LiveWaitMode.StreamToRecord;
                }
                else if (_nLiveCloseMode != LiveCloseMode.None)
                {
                    nLiveWaitMode = LiveWaitMode.StreamToRecord;
                }
                else if (HandleCheckIfNoStreamModeFun?.Invoke(true, _objAVStreamParams._nSDKDefinedDevType) ?? false)
                {
                    nLiveWaitMode = LiveWaitMode.StreamToRecord;
                }

                // When recording is needed, any non-play mode, NoStreamMode included, becomes
                // StreamToRecord. Without recording, StreamToRecord becomes AutoCleanupMode, which
                // frees live memory.
                if (_objRecorderModule?._bIsNeedRecord ?? false)
                {
                    if (nLiveWaitMode != LiveWaitMode.StreamToPlay)
                    {
                        nLiveWaitMode = LiveWaitMode.StreamToRecord;
                    }
                }
                else if (nLiveWaitMode == LiveWaitMode.StreamToRecord)
                {
                    nLiveWaitMode = LiveWaitMode.AutoCleanupMode;
                }

                bIsNeedToPlay = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsNeedToPlay;
        }


        private bool CheckIfAutoCleanupToWait(int nPlayChannel, ref LiveWaitMode nLiveWaitMode)
        {
            bool bIsLiveAutoCleanupOn = false;
            try
            {
                // Returns whether auto-cleanup is on; the caller ignores the result and reads only
                // the possibly changed wait mode.
                bIsLiveAutoCleanupOn = nLiveWaitMode == LiveWaitMode.AutoCleanupMode;

                switch (_nStreamControlStep)
                {
                    case StreamControlStep.Normal:
                        // Entering cleanup frees live memory once, marks the UI interrupted so
                        // display restarts on a key frame, and starts the 20-second deadline.
                        if (bIsLiveAutoCleanupOn)
                        {
                            _nStreamControlStep = StreamControlStep.Clean;

                            if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                            {
                                return false;
                            }

                            DeviceLiveManager.ManualFreeLiveMemory(ref objDevKeysInPlayer);

                            _bHasInteruptedUI = true;
                            _objReopenLiveAtFreeStreamModeTimeOut = DateTime.Now.AddSeconds(20);
                            return bIsLiveAutoCleanupOn;
                        }
                        break;
                    case StreamControlStep.Clean:
                        // Cleanup ended: reallocate memory and pass through Alloc back to Normal
                        // on the next call.
                        if (bIsLiveAutoCleanupOn == false)
                        {
                            _nStreamControlStep = StreamControlStep.Alloc;

                            if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                            {
                                return false;
                            }

                            DeviceLiveManager.ManualAllocLiveMemory(ref objDevKeysInPlayer);
                        }
                        else if (_objReopenLiveAtFreeStreamModeTimeOut.CompareTo(DateTime.Now) <= 0)
                        {
                            nLiveWaitMode = LiveWaitMode.NoStreamMode;
                        }
                        else
                        {
                            SleepAVPlayPTSInterval();
                        }
                        break;
                    case StreamControlStep.Alloc:
                        _nStreamControlStep = StreamControlStep.Normal;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsLiveAutoCleanupOn;
        }

        /// <summary>
        /// [功能]更新拉流超时时间
        /// </summary>
        private void RefreshVideoTimeOut()
        {
            try
            {
                _objVideoStreamTimeOut = DateTime.Now.AddMilliseconds(_nReplayAVStreamAtTimeOut);
                _objVideoTaskTimeOut = DateTime.Now.AddMilliseconds(60 * 60 * 1000);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]开启视频解码之前的前期工作
        /// </summary>
        private bool HandlePreworkOfVideoPlay(ref int nSleepTime)
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            int nLoginFailTime = 0;
            int nNumberWhenOpenVideoError = 0;
            DevKeysInPlayer objDevKeysInPlayer = null;

            try
            {
                RefreshVideoTimeOut();
                // Resets the frame index and marks the next decoded frame as the start of a new
                // stream.
                SetIsNewVideoStream();

                // Forced refresh of device info before the first login attempt.
                UpdateLoginInfos(ref nLoginFailTime, true);

                if (!CheckIfPlayerInfoOK(out objDevKeysInPlayer))
                {
                    return false;
                }

                bool bIsNoSleepAtEnd = false;
                int nNumberWhenOpenVideoErrorLimit = 15;

                // The retry limit is 15 open failures, raised to 45 only for factory-mode devices
                // whose VMS type is not VMS_DEV_Other.
                if (_objDevFlagsFromVMS?._nVMSDevType != VMSDevType.VMS_DEV_Other)
                {
                    nNumberWhenOpenVideoErrorLimit = _bIsFactoryToolMode ? 45 : nNumberWhenOpenVideoErrorLimit;
                }

                var bIsCheckIfDevChannelLive = true;

                // A channel already playing is stopped first, so the open below starts clean and
                // the UI icon shows no stream.
                if (_objDevUIRelatedStatus.IsChannelPlaying(objDevKeysInPlayer._nDevChannel,
                        bIsCheckIfDevChannelLive, out bool bIsChannelPlayingVideo, out bool bIsChannelPlayingAudio))
                {
                    if (_objDevFlagsFromVMS?._nVMSDevType != VMSDevType.VMS_DEV_Other)
                    {
                        HandleStopRecordAtNoVideoFun?.Invoke(_objDevInfoInPlayer);
                    }
                    else
                    {
                        _objDevUIRelatedStatus.UpdatePlayMode(PlayingMode.Record, objDevKeysInPlayer._nDevChannel);
                    }

                    CloseVideo();

                    HandleRefreshPlayerUIIconFun?.Invoke(false, _objDevInfoInPlayer);
                }

                // Retries until video opens or the worker is cancelled or told to quit. Returns
                // and continues pass through the finally, which sleeps unless bIsNoSleepAtEnd is
                // set.
                while (!_bIsDisposed && _objVideoBkgWorker != null)
                {
                    if (_objVideoBkgWorker?.CancellationPending != false || _bIsNeedLiveThreadQuit)
                    {
                        break;
                    }

                    try
                    {
                        //只要机构信息停用、设备信息停用，任务就终止执行
                        if (_objDevFlagsFromVMS?.IsNeedToExcuteDormant() == true)
                        {
                            bIsNoSleepAtEnd = true;
                            _bIsNeedLiveThreadQuit = true;
                            return false;
                        }

                        CheckLiveWaitMode(objDevKeysInPlayer._nDevChannel, out LiveWaitMode nWaitMode);
                        if (nWaitMode != LiveWaitMode.StreamToPlay && nWaitMode != LiveWaitMode.StreamToRecord)
                        {
                            Thread.Sleep(500);
                            continue;
                        }

                        CaculateLimitTimeLeft(ref nSleepTime);

                        // Past the hour-long task deadline, a logged-out device is not logged in
                        // again, only polled.
                        if (_objVideoTaskTimeOut.CompareTo(DateTime.Now) <= 0)
                        {
                            if (_objDevFlagsFromVMS?._bIsLogout == true)
                            {
                                continue;
                            }
                        }

                        // Device not found or an invalid option ends the worker. Other login
                        // failures refresh device info on every sixth try and retry.
                        if ((nResult = LoginDevice()) != 0)
                        {
                            if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_RUID_N_FOUND
                                || _objDevFlagsFromVMS?._nExceptionSequence == ExceptionSequence.InvalidOption)
                            {
                                bIsNoSleepAtEnd = true;
                                _bIsNeedLiveThreadQuit = true;
                                return false;
                            }

                            UpdateLoginInfos(ref nLoginFailTime);
                            continue;
                        }

                        // Open failures count up. From the fifth on, every failure also closes; at
                        // the limit the device logs out and the count restarts. Example with limit
                        // 15: failures 5 to 14 close, and the 15th closes, logs out and resets the
                        // count to 0.
                        if (!OpenVideo())
                        {
                            nNumberWhenOpenVideoError++;

                            if (nNumberWhenOpenVideoError >= 5)
                            {
                                CloseVideo();
                            }

                            if (nNumberWhenOpenVideoError >= nNumberWhenOpenVideoErrorLimit)
                            {
                                LogoutDevice();
                                nNumberWhenOpenVideoError = 0;
                            }
                            continue;
                        }

                        // A successful open restarts the recorder with current keys and refreshes
                        // deadlines; the flag skips the sleep.
                        StartRecordModule(in objDevKeysInPlayer);

                        RefreshVideoTimeOut();
                        bIsNoSleepAtEnd = true;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    finally
                    {
                        if (!bIsNoSleepAtEnd)
                        {
                            SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in _objDevParams, true);

                            Thread.Sleep(nSleepTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }


        private void StartRecordModule(in DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                // The recorder is created on first use, then updated with the current keys and
                // started on each call.
                if (_objRecorderModule == null)
                {
                    _objRecorderModule = new RecorderModule(in objDevKeysInPlayer, in _objDevParams);
                }

                _objRecorderModule?.UpdateDevKeysInPlayer(in objDevKeysInPlayer, in _objDevParams);

                _objRecorderModule?.StartRecorderTask();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]开启视频解码之后的后期工作
        /// </summary>
        private void HandleAfterPlayVideoWork(in DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                // Closes video and audio whatever the reason for leaving; the log tells a flag
                // exit from a worker or exception exit.
                CloseVideo();
                CloseAudio();

                if (_bIsNeedLiveThreadQuit)
                {
                    LogHelper.WriteLog(0, _objInfoInDb?.DevOperateUniqueKey, "[ Exit Live Task By-Flag ]");
                }
                else
                {
                    LogHelper.WriteLog(0, _objInfoInDb?.DevOperateUniqueKey, "[ Exit Live Task By-Worker-Or-Exception ]");
                }

                if (objDevKeysInPlayer != null && LocalConfigHelper._IsPublishTool)
                {
                    DeviceInfoManager.LogoutDevice(LoginMode.LoginForPlay, objDevKeysInPlayer._sDevUniqueKey, false, true, false);
                    DeviceInfoManager.LogoutDevice(LoginMode.LoginForPlay, objDevKeysInPlayer._sDevUniqueKey, false, true, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Nulling the worker and marking it quitted releases the start and stop
                    // handlers that wait on this flag.
                    _objVideoBkgWorker = null;
                    _bIsLiveTaskQuited = true;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        private bool CheckIfNeedReopenLive(bool bIsVideoNotAudio, int nPlayChannel, out bool bHasLiveStream, out uint nOperateHandle, out LiveWaitMode nLiveWaitMode)
        {
            // Returns true when this pass must be skipped: after reopen prework, or in factory
            // no-media mode.
            bool bIsNeedToReOpenLive = false;

            bHasLiveStream = false;
            nOperateHandle = uint.MaxValue;
            nLiveWaitMode = LiveWaitMode.StreamToPlay;

            try
            {
                //任务内部通用判断遇到错误都返回，待下一秒继续询问；
                CheckLiveWaitMode(nPlayChannel, out nLiveWaitMode);
                // Runs the memory cleanup state machine, which may turn the mode into
                // NoStreamMode.
                CheckIfAutoCleanupToWait(nPlayChannel, ref nLiveWaitMode);

                var bIsCheckIfDevChannelLive = true;

                nOperateHandle = GetLiveRelatedSDKHandle();

                // No stream, an invalid handle, a pending stream switch or a channel not reported
                // as playing all trigger reopen. The matching prework blocks until open succeeds
                // or the worker stops.
                if (nLiveWaitMode == LiveWaitMode.NoStreamMode || nOperateHandle == uint.MaxValue)
                {
                    //nOperateHandle无效了,需要重建线程
                    bIsNeedToReOpenLive = true;
                }
                else if (bIsVideoNotAudio && _bIsNeedSwitchVideoStreamMode || !bIsVideoNotAudio && _bIsNeedSwitchAudioStreamMode) //判断是否需要重新开启正在播放的视频模式
                {
                    bIsNeedToReOpenLive = true;
                }
                else if (_objDevUIRelatedStatus != null && !_objDevUIRelatedStatus.IsChannelPlaying(nPlayChannel, bIsCheckIfDevChannelLive, out bool bIsSDKLiveOpenSucceed, out bHasLiveStream))
                {
                    //调用者没有开启执行视频解码
                    bIsNeedToReOpenLive = true;
                }

                if (bIsNeedToReOpenLive)
                {
                    if (bIsVideoNotAudio)
                    {
                        HandlePreworkOfVideoPlay(ref _objAVStreamParams._nAVSleepTime);
                    }
                    else
                    {
                        HandlePreworkOfAudioPlay(ref _objAVStreamParams._nAVSleepTime);
                    }

                    return bIsNeedToReOpenLive;
                }

                // In factory no-media mode nothing is pulled, so the caller always skips.
                if (_bIsFactoryToolMode && EVNEROPublisherDefines._bIsFactoryToolNoMediaMode)
                {
                    return true;
                }

                bIsNeedToReOpenLive = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsNeedToReOpenLive;
        }


        /// <summary>
        /// Returns false when no usable frame came back, after sleeping or reopening. Returns true
        /// with a frame pointer otherwise, and bIsCanPlay says whether it should be decoded.
        /// </summary>
        private unsafe bool GetLiveStream(bool bIsTestLogUI, int nPlayChannel, uint nOperateHandle, LiveWaitMode nLiveWaitMode, out bool bIsCanPlay, out ALVOVIA_FRAME* pFrame)
        {
            bool bIsCanPlayIfNext = false;
            bool bIsContinueWhileElement = true;

            bIsCanPlay = false;
            pFrame = null;

            try
            {
                //拉流
                int nResult = SdkProtocolCaller.ALVOVIA_GetRawStreamData(_objInfoInDb.DevMapUniqueKey, _objInfoInDb.DevType, nOperateHandle,
                    ALVOVIA_STREAM_TYPE.ALVOVIA_STREAM_TYPE_VIDEO, ref _objAVStreamParams._objVideoFrame, ALVOVIA_CommDefines._nOneFrameMaxLen, ref _objAVStreamParams._nAVLength, ref _objAVStreamParams._nAVSpeed, nPlayChannel);

                bool bIsNeedContinueWhileElement = false;

                // Failed reads, a missing buffer or zero length mark the pass as empty, but the
                // buffer pointer is still read below.
                if (nResult != 0
                    || _objAVStreamParams._objVideoFrame == null
                    || _objAVStreamParams._nAVLength <= 0
                )
                {
                    bIsNeedContinueWhileElement = true;
                }

                //每次重新拿一个空的缓冲区地址重新填充；当然也可以一直用一个缓冲区地址，但每次要赋空值，且地址内容用完之前不能换；
                char* pAVFrameBuffer = null;
                _objAVStreamParams._objVideoFrame.GetBufferPtr(ref pAVFrameBuffer);

                pFrame = (ALVOVIA_FRAME*)pAVFrameBuffer;

                // Zero length or zero width or height also counts as an empty frame.
                if (
                    pFrame == null
                    || (*pFrame).len <= 0
                    || (*pFrame).media.video.w <= 0
                    || (*pFrame).media.video.h <= 0
                )
                {
                    bIsNeedContinueWhileElement = true;
                }

                if (bIsNeedContinueWhileElement)
                {
                    // An empty pass sleeps one PTS interval; once the video deadline has passed,
                    // prework reopens the stream instead.
                    if (_objVideoStreamTimeOut.CompareTo(DateTime.Now) <= 0)
                    {
                        HandlePreworkOfVideoPlay(ref _objAVStreamParams._nAVSleepTime);
                    }
                    else
                    {
                        SleepAVPlayPTSInterval();
                    }

                    return bIsCanPlayIfNext;
                }


                RefreshVideoTimeOut();

                bIsCanPlayIfNext = true;
                bIsContinueWhileElement = false;

                // Only XP2P frames of the video-sub type go to the second screen; every other
                // frame is main-screen.
                bool bIsSubStream = _nSDKDefinedDevType == SDKDefinedDevType.XP2P && (*pFrame).type == ALVOVIA_STREAM_TYPE.ALVOVIA_STREAM_TYPE_VIDEO_SUB;

                if (bIsSubStream)
                {
                    _nSecondScreenVideoFramePTS = (*pFrame).pts;
                }
                else
                {
                    _nMainScreenVideoFramePTS = (*pFrame).pts;
                }


                //是否需要通知音频播放器等待一帧音频，不在 HandleVideoStream 判断是考虑解码丢帧
                _bNeedAsyncVideoToAudio = AVStreamParams.CheckIfNeedSyncLiveVideoToAudio(_bIsSDKAudioOpenSucceed, _nAudioFramePTS, true, _nMainScreenVideoFramePTS, ref _nAudioAsyncTryCount);

                // Each screen keeps its own last frame index for the gap check.
                if (!bIsSubStream)
                {
                    bIsCanPlay = CheckIfCanPlayAfterGetStream(bIsTestLogUI, nPlayChannel, nLiveWaitMode, in pFrame, ref _nMainScreenLastFrameIndex);
                }
                else
                {
                    bIsCanPlay = CheckIfCanPlayAfterGetStream(bIsTestLogUI, nPlayChannel, nLiveWaitMode, in pFrame, ref _nSecondScreenLastFrameIndex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            if (!bIsContinueWhileElement)
            {
                return bIsCanPlayIfNext;
            }

            return false;
        }


        private unsafe bool GuardLiveStreamNPlayLogic(bool bHasLiveStream, bool bIsTestLogUI, int nPlayChannel, uint nOperateHandle, LiveWaitMode nLiveWaitMode)
        {
            bool bIsRestNextLoop = false;

            try
            {
                // A false result means no frame and is passed on as false.
                if (!GetLiveStream(bIsTestLogUI, nPlayChannel, nOperateHandle, nLiveWaitMode, out bool bIsCanPlay, out ALVOVIA_FRAME* pFrame))
                {
                    return bIsRestNextLoop;
                }

                // A frame that arrived but must not be shown yet still returns true.
                if (!bIsCanPlay)
                {
                    return true;
                }

                // Start of decode timing, read by CalcDecodeUsedTicks.
                _nAVFrameDecodeBeginTick = DateTime.Now.Ticks;

                // The first decoded frame switches the channel to Live and lights the UI icon.
                if (!bHasLiveStream)
                {
                    _objDevUIRelatedStatus.UpdatePlayMode(PlayingMode.Live, nPlayChannel);
                    HandleRefreshPlayerUIIconFun?.Invoke(true, _objDevInfoInPlayer);
                }

                var bIsNewVideoStream = false;

                // The new-stream flag is handed to exactly one frame and then cleared.
                if (_bIsNewVideoStream)
                {
                    bIsNewVideoStream = _bIsNewVideoStream;
                    _bIsNewVideoStream = false;
                }

                // Returns the decoder's result; the PTS interval is then recalculated from this
                // frame.
                bIsRestNextLoop = HandlePlayLiveStream(bIsNewVideoStream, nPlayChannel, in pFrame);

                CalcDecodeUsedTicks((*pFrame).pts);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsRestNextLoop;
        }


        private void CalcDecodeUsedTicks(ulong nCurrentPTS)
        {
            try
            {
                _nAVFrameDecodeEndTick = DateTime.Now.Ticks;

                // Skipped for the first frame, when no previous PTS is known. Ticks divided by
                // 10000 give milliseconds.
                if (_objAVStreamParams._nPTSOfLastFrame != 0 && _nAVFrameDecodeEndTick != 0)
                {
                    ulong nAVFrameDecodeUsedTicks = (ulong)(Math.Abs(_nAVFrameDecodeEndTick - _nAVFrameDecodeBeginTick) / 10000);

                    // Example: previous PTS 1000, current PTS 1040 and 15 ms spent decoding give
                    // an interval of 25, which SleepAVPlayPTSInterval uses as milliseconds.
                    _nAVPlayPTSInterval = Math.Abs((int)(nCurrentPTS - _objAVStreamParams._nPTSOfLastFrame - nAVFrameDecodeUsedTicks));
                }

                _objAVStreamParams._nPTSOfLastFrame = nCurrentPTS;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        private unsafe bool CheckIfCanPlayAfterGetStream(bool bIsTestLogUI, int nPlayChannel, LiveWaitMode nLiveWaitMode, in ALVOVIA_FRAME* pFrame, ref ulong nScreenLastFrameIndex)
        {
            bool bIsCanPlay = false;

            try
            {
                if (_bIsNeedLiveThreadQuit || pFrame == null)
                {
                    return bIsCanPlay;
                }


                // The stream format is copied into the VMS flags once per worker.
                if (!_bHasGetStreamFmt)
                {
                    _bHasGetStreamFmt = true;

                    if (_objDevFlagsFromVMS != null)
                    {
                        _objDevFlagsFromVMS._nVideoStreamType = (*pFrame).fmt;
                    }
                }


                bool bIsKeyFrame = ((*pFrame).iKey != 0);
                // A non-play mode drops the frame, marks the UI interrupted and waits one
                // interval, so display later restarts on a key frame.
                if (nLiveWaitMode != LiveWaitMode.StreamToPlay)
                {
                    _bHasInteruptedUI = true;

                    SleepAVPlayPTSInterval();
                    return bIsCanPlay;
                }

                // Example: with last index 10, a non-key frame 13 is a gap and is dropped with the
                // UI marked interrupted; frame 9 is older and is dropped; frame 11 is accepted.
                if (!bIsKeyFrame && nScreenLastFrameIndex > 0 && nScreenLastFrameIndex + 1 < (*pFrame).index)
                {
                    _bHasInteruptedUI = true;
                    return bIsCanPlay;
                }
                else if ((*pFrame).index < nScreenLastFrameIndex)
                {
                    return bIsCanPlay;
                }

                nScreenLastFrameIndex = (*pFrame).index;


                // A pending new-encode mark waits for the right frame via
                // WaitLiveCanBeginNewEncode, then rebuilds the decoders.
                if (_objDevBaseInfos?.IsLiveHasNewEncodeFlag(nPlayChannel) == true)
                {
                    _bHasInteruptedUI = true;

                    if (_objDevBaseInfos?.WaitLiveCanBeginNewEncode(bIsKeyFrame, nPlayChannel) == false)
                    {
                        SleepAVPlayPTSInterval();
                        return bIsCanPlay;
                    }

                    ResetD3DPlayer();
                }

                // After any interruption only a key frame resumes display; it also clears the
                // main-screen index.
                if (_bHasInteruptedUI)
                {
                    if (!bIsKeyFrame)
                    {
                        SleepAVPlayPTSInterval();
                        return bIsCanPlay;
                    }

                    _nMainScreenLastFrameIndex = 0;

                    _bHasInteruptedUI = false;
                }

                bIsCanPlay = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsCanPlay;
        }


        private void SleepAVPlayPTSInterval()
        {
            try
            {
                // Values outside 1 to 500 ms fall back to 55 ms.
                if (_nAVPlayPTSInterval <= 0 || _nAVPlayPTSInterval > 500)
                {
                    _nAVPlayPTSInterval = 55;
                }

                Thread.Sleep(_nAVPlayPTSInterval);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]播放视频异步具体逻辑
        /// </summary>
        private void HandlePlayLiveAsync(object sender, DoWorkEventArgs e)
        {
            DevKeysInPlayer objDevKeysInPlayer = null;
            bool bIsNewLiveStarted = false;

            try
            {
                //表示已经进入线程，该线程可以被终结
                _bIsLiveTaskQuited = false;
                // A new worker captures the stream format again from its first frame.
                _bHasGetStreamFmt = false;


                // Blocks until login and open succeed; a false result (cancelled, dormant, device
                // not found) ends the worker and its cleanup runs.
                if (!HandlePreworkOfVideoPlay(ref _objAVStreamParams._nAVSleepTime))
                {
                    return;
                }


                if (!CheckIfPlayerInfoOK(out objDevKeysInPlayer))
                {
                    return;
                }

                bool bIsNeedWaitAtReopen = false;
                bool bHasLiveStream = false;
                uint nOperateHandle = 0;

                LogHelper.WriteLog(0, _objInfoInDb?.DevOperateUniqueKey, "[ Begin Live Task ]", objDevKeysInPlayer._nDevChannel);
                var bPreHasNewLiveStarted = false;
                bool bIsTestLogUI = GlobalDefines.IsUseTestLogUI();

                // Runs until disposal, a quit request, the worker being nulled or cancellation.
                while (!_bIsDisposed && !_bIsNeedLiveThreadQuit && _objVideoBkgWorker != null)
                {
                    //使用停止线程标记再申请退出
                    if (_objVideoBkgWorker?.CancellationPending != false)
                    {
                        break;
                    }

                    try
                    {
                        // A skipped pass (reopen or no-media) sleeps in the finally block. Normal
                        // passes do not sleep there; empty reads sleep inside GetLiveStream
                        // instead.
                        if (CheckIfNeedReopenLive(true, objDevKeysInPlayer._nDevChannel, out bHasLiveStream, out nOperateHandle, out LiveWaitMode nWaitMode))
                        {
                            bIsNeedWaitAtReopen = true;
                            continue;
                        }

                        bIsNeedWaitAtReopen = false;
                        bIsNewLiveStarted = GuardLiveStreamNPlayLogic(bHasLiveStream, bIsTestLogUI, objDevKeysInPlayer._nDevChannel, nOperateHandle, nWaitMode);

                        // The decoded-stream hook fires only on the change from false to true, not
                        // for every frame.
                        if (bPreHasNewLiveStarted != bIsNewLiveStarted)
                        {
                            bPreHasNewLiveStarted = bIsNewLiveStarted;
                            if (bIsNewLiveStarted)
                            {
                                HandleSetStreamHasDecodedFun?.Invoke();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    finally
                    {
                        try
                        {
                            if (bIsNeedWaitAtReopen)
                            {
                                // Reopen waits are 10 ms when live has started and audio sync is
                                // pending, otherwise 55 ms.
                                Thread.Sleep((bIsNewLiveStarted && _bNeedAsyncVideoToAudio) ? 10 : 55);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Cleanup always runs: closes the streams and marks the worker as quitted.
                    HandleAfterPlayVideoWork(in objDevKeysInPlayer);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        private void SetIsNewVideoStream()
        {
            try
            {
                _nMainScreenLastFrameIndex = 0;
                _bIsNewVideoStream = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {
                    case PowerModes.Resume:
                        SetIsNewVideoStream();
                        break;
                    case PowerModes.Suspend:
                        LogoutDevice();
                        SetIsNewVideoStream();
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// [功能]播放视频具体逻辑
        /// </summary>
        private unsafe bool HandlePlayLiveStream(bool bIsNewVideoStream, int nPlayChannel, in ALVOVIA_FRAME* pFrame)
        {
            bool bIsCanPlay = false;

            try
            {
                if (_bIsNeedLiveThreadQuit || pFrame == null)
                {
                    return bIsCanPlay;
                }

                bool bIsNeedRecreateDecoder = false;
                // Frames go to the main decoder unless the device is XP2P and the frame is of the
                // sub type.
                if (_nSDKDefinedDevType != SDKDefinedDevType.XP2P || (*pFrame).type != ALVOVIA_STREAM_TYPE.ALVOVIA_STREAM_TYPE_VIDEO_SUB)
                {
                    bIsCanPlay = _objMainScreenD3DHelper?.HandleVideoStream(bIsNewVideoStream, in pFrame, out bIsNeedRecreateDecoder) ?? false;
                }
                else
                {
                    bIsCanPlay = _objSecondScreenD3DHelper?.HandleVideoStream(bIsNewVideoStream, in pFrame, out bIsNeedRecreateDecoder) ?? false;
                }

                // When the decoder asks to be rebuilt, the channel's new-encode flag is set. The
                // next frame check waits for a suitable frame and calls ResetD3DPlayer.
                if (bIsNeedRecreateDecoder && _objDevBaseInfos != null)
                {
                    _objDevBaseInfos.SetLiveNewEncodeFlag(nPlayChannel);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsCanPlay;
        }

        #endregion


        #region Route - 内部可使用的视图层操作接口


        /// <summary>
        /// [功能]更新视频框大小
        /// </summary>
        public void SetImagePlayer(int nRenderScaleRatio, ref Image objMainScreenView, ref Image objSecondScreenView)
        {
            try
            {
                //只要换浏览器大小、前后台切换设备后，该标记就会修改为“需要阻塞一帧显示的信息”
                SetIsNewVideoStream();

                // A null view keeps the one already bound.
                if (objMainScreenView != null)
                {
                    _objMainScreenImageView = objMainScreenView;
                }

                if (objSecondScreenView != null)
                {
                    _objSecondScreenImageView = objSecondScreenView;
                }

                // Binds both views on the UI thread, then starts or keeps the video and audio
                // workers.
                RefreshD3DPlayerVisibility(true);
                RefreshD3DPlayerVisibility(false);

                StartVideoNAudio();

                // Giving a main view cancels any close request, so normal display resumes.
                if (objMainScreenView != null)
                {
                    UnsetStopLiveShowOnlyFlag();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        #endregion
    }
}

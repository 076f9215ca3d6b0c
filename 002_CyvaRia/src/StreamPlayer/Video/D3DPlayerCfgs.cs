/*
 * Keeps one player's FFmpeg decoder and its D3D image source in step, and feeds decoded frames
 * into the WPF Image that shows them. SetPlayer binds the Image and creates the image source.
 * InitD3DSetupConfigs sets up a surface whenever the video size changes.
 * DoFFmpegDecodeND3DPlayUsingLock rebuilds the decoder on a key frame when needed, then decodes
 * and renders each frame. CleanPlayerUsingLock drops the decoder, resets the size and surface
 * state, and empties the playback queues; at disposal it also releases the image source on the UI
 * thread. One reader-writer lock guards the decoder and another guards the image source, and two
 * need-create flags tell each path when to rebuild.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using FFmpeg.AutoGen;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Renderer.Core;
using CynoNia.Model.WinApi;

namespace CyvaRia.StreamPlayer.Video
{
    
    internal partial class D3DPlayerCfgs : IDisposable
    {
        /// <summary>
        /// True while the image source is attached to ImagePlayer. InitD3DImageSourceUsingLock sets
        /// it on the UI thread, and ReleaseD3DImageSourceUsingLock clears it; InitD3DSetupConfigs
        /// only skips setup while it is true.
        /// </summary>
        private bool _bHasSetD3DImageSource;
        private bool _bIsFactoryToolMode;
        private int _nImageViewWidth;
        private int _nImageViewHeight;
        private DevInfoInPlayer _objDevInfoInPlayer;
        private Image _objImagePlayer;
        public SharpD3DImageSourceEx _objD3DImageSource;
        public FFmpegConverters _objFFmpegDecoder;

        /// <summary>
        /// InitD3DSetupConfigs copies the current size into the last-size pair before it stores a
        /// new size. CleanPlayerUsingLock zeroes the current size so that the next setup call
        /// cannot take its shortcut.
        /// </summary>
        public int _nLastVideoWidth { get; set; }
        public int _nLastVideoHeigt { get; set; }
        public int _nVideoWidth { get; set; }
        public int _nVideoHeigt { get; set; }

        public Image ImagePlayer
        {
            get { return _objImagePlayer; }
            set { _objImagePlayer = value; }
        }

        /// <summary>
        /// The ratio in use, picked by RefreshRenderScaleRatio from the stream type and list style,
        /// or from _nRenderScaleRatioInput, which is the value last passed to SetPlayer.
        /// </summary>
        public int _nRenderScaleRatio = 1;
        public int _nRenderScaleRatioInput = 1;
        public PlayerExCmdParams _objPlayerExCmdParams = new PlayerExCmdParams();
        public StreamFrameDatas _objStreamFrameDatas;
        public ConcurrentQueue<PlaybackAVData> _queuePlaybackVideoStream;
        public ConcurrentQueue<PlaybackAVData> _queuePlaybackAudioStream;

        public D3DPlayerCfgs(bool bIsFactoryToolMode)
        {
            _objStreamFrameDatas = new StreamFrameDatas();
            _queuePlaybackVideoStream = new ConcurrentQueue<PlaybackAVData>();
            _queuePlaybackAudioStream = new ConcurrentQueue<PlaybackAVData>();

            try
            {
                _bIsFactoryToolMode = bIsFactoryToolMode;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Dispose(bool) runs the same one-time cleanup here as it does from Dispose().
        /// </summary>
        ~D3DPlayerCfgs()
        {
            try
            {
                Dispose(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// On resume, the cleanup runs as a non-disposal call, so the decoder is dropped and
        /// rebuilt on the next key frame while the image source stays attached; suspend does
        /// nothing.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {
                    case PowerModes.Resume:
                        CleanPlayerUsingLock(false, "D3DPlayerCfgs Dispose Global Stack at SystemEvents_PowerModeChanged");
                        break;
                    case PowerModes.Suspend:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Fills a private instance, created on the first call, through CopyDatas;
        /// ResetFFmpegDecoderUsingLock later hands this instance to each new decoder.
        /// </summary>
        public void SetDevInfoInPlayer(ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                if (null == _objDevInfoInPlayer)
                {
                    _objDevInfoInPlayer = new DevInfoInPlayer();
                }
                _objDevInfoInPlayer?.CopyDatas(ref objDevInfoInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Example: sub stream with a style at or above CRUISE_SPLIT_1 gives 2. Main stream with
        /// CRUISE_SPLIT_2 gives 2 and returns early. Main stream with any unlisted style and an
        /// input of 1 gives 1. A sub stream below CRUISE_SPLIT_1 also falls through to the input
        /// value.
        /// </summary>
        private void RefreshRenderScaleRatio()
        {
            try
            {
                if (GlobalDefines._nVMSVideoSavedStreamType == VMSVideoStreamType.SubStream && IVYPublishDefines._nLiveVideoListStyle >= VideoListStyle.CRUISE_SPLIT_1)
                {
                    _nRenderScaleRatio = 2;
                }
                else
                {
                    if (GlobalDefines._nVMSVideoSavedStreamType == VMSVideoStreamType.MainStream)
                    {
                        if (IVYPublishDefines._nLiveVideoListStyle == VideoListStyle.CRUISE_SPLIT_1 || IVYPublishDefines._nLiveVideoListStyle == VideoListStyle.CRUISE_SPLIT_2
                            || IVYPublishDefines._nLiveVideoListStyle == VideoListStyle.CRUISE_SPLIT_3 || IVYPublishDefines._nLiveVideoListStyle == VideoListStyle.CRUISE_WITH_HISTORY_1
                            || IVYPublishDefines._nLiveVideoListStyle == VideoListStyle.CRUISE_JUSTONE_FULL)
                        {
                            _nRenderScaleRatio = 2;
                            return;
                        }
                    }
                    _nRenderScaleRatio = _nRenderScaleRatioInput;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Both start true, so nothing decodes or renders before setup. The FFmpeg flag clears once
        /// a decoder is configured, and the surface flag clears only after SetupSurface succeeds.
        /// CleanPlayerUsingLock sets both back to true.
        /// </summary>
        private bool _bNeedCreateNewFFmpegFlag = true;
        private bool _bNeedCreateNewSurfaceFlag = true;

        /// <summary>
        /// The first lock guards _objD3DImageSource and the second guards _objFFmpegDecoder.
        /// Writers pass a wait limit of 40000 to the wrapper and readers pass 2000; each caller
        /// checks _bHasEnterLock and gives up if the lock was not taken.
        /// </summary>
        private ReaderWriterLockSlim _objD3DImageReaderWriterLock = new ReaderWriterLockSlim();
        private ReaderWriterLockSlim _objFFmpegReaderWriterLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Refreshes the scale ratio before taking the write lock, then creates the decoder if none
        /// exists and pushes the device info and command parameters into it. If the lock cannot be
        /// taken, the method returns before logging and the flag stays true, so the next key frame
        /// tries again.
        /// </summary>
        private void ResetFFmpegDecoderUsingLock()
        {
            try
            {
                RefreshRenderScaleRatio();

                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "#######Rebuild FFmpeg begin");
                using(ReaderWriterLockSlimWriter objRWLock = new ReaderWriterLockSlimWriter(ref _objFFmpegReaderWriterLock, 40000))
                {
                    if (!objRWLock._bHasEnterLock)
                    {
                        return;
                    }

                    if (null == _objFFmpegDecoder)
                    {
                        _objFFmpegDecoder = new FFmpegConverters();
                    }
                    if (null != _objFFmpegDecoder)
                    {
                        _objFFmpegDecoder?.SetDevInfoInPlayer(ref _objDevInfoInPlayer);
                        _objFFmpegDecoder?.SetPlayerExCmdParams(true, ref _objPlayerExCmdParams);
                        _bNeedCreateNewFFmpegFlag = false;
                    }
                }

                LogHelper.WriteLog("### FFmpeg Init:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void Dispose()
        {
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private bool _bIsDestructorCalled;
        /// <summary>
        /// The guard flag makes the cleanup run at most once, whether it comes from Dispose() or
        /// from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool bIsNotGCDispose)
        {
            try
            {
                if (_bIsDestructorCalled)
                {
                    return;
                }

                _bIsDestructorCalled = true;
                DisposeGlobalStack();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void DisposeGlobalStack()
        {
            try
            {
                CleanPlayerUsingLock(true, "D3DPlayerCfgs Dispose Global Stack");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Disposal calls pass true; the resume handler passes false. The text argument is only
        /// appended to the log lines.
        /// </summary>
        public void CleanPlayerUsingLock(bool bIsCallAtDispose, string sCallAtPosition)
        {
            try
            {
                LogHelper.WriteLog("### FFmpeg Dispose begin:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType.ToString() + sCallAtPosition + bIsCallAtDispose.ToString());
                // Uses the same write lock that decoding takes as a reader, so the decoder is
                // never disposed while a frame is being decoded under that lock.
                using (ReaderWriterLockSlimWriter objRWLock = new ReaderWriterLockSlimWriter(ref _objFFmpegReaderWriterLock, 40000))
                {
                    if (!objRWLock._bHasEnterLock)
                    {
                        return;
                    }
                    // The flag is still true when no decoder has been built since the last
                    // cleanup, so a second call outside disposal returns here and does nothing.
                    if (_bNeedCreateNewFFmpegFlag && !bIsCallAtDispose)
                    {
                        return;
                    }
                    _bNeedCreateNewFFmpegFlag = true;
                    _bNeedCreateNewSurfaceFlag = true;
                    // With the size zeroed and the surface flag set, the next InitD3DSetupConfigs
                    // call cannot take its shortcut, so it rebinds and sets up the surface again.
                    _nVideoHeigt = 0;
                    _nVideoWidth = 0;

                    _objFFmpegDecoder?.Dispose();
                    _objFFmpegDecoder = null;
                    _objStreamFrameDatas.ResetBufferIntPtr();
                    // The image source is only released at disposal; a resume cleanup keeps it so
                    // the same Image can go on showing frames after the decoder is rebuilt.
                    if (bIsCallAtDispose)
                    {
                        // This runs while the FFmpeg write lock is held. Off the UI thread the
                        // release is only posted, so the real detach happens later, after this
                        // lock has been let go.
                        ReleaseD3DImageSourceUsingLock(bIsCallAtDispose);
                    }
                }

                LogHelper.WriteLog("### FFmpeg Dispose end:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType.ToString() + sCallAtPosition + bIsCallAtDispose.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    ClearPlaybackStream();
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// ActualWidth and ActualHeight are 0 until layout has run, so the declared Width and
        /// Height are used in their place. InitD3DImageSourceUsingLock reads the size again on the
        /// UI thread once the source is attached.
        /// </summary>
        public void SetPlayer(int nRenderScaleRatio, ref Image objImage)
        {
            try
            {
                int nImageViewWidth = (int)(objImage.ActualWidth == 0 ? objImage.Width : objImage.ActualWidth);
                int nImageViewHeight = (int)(objImage.ActualHeight == 0 ? objImage.Height : objImage.ActualHeight);
                if (_nImageViewWidth != nImageViewWidth || _nImageViewHeight != nImageViewHeight)
                {
                    _nImageViewWidth = nImageViewWidth;
                    _nImageViewHeight = nImageViewHeight;
                }

                ImagePlayer = objImage;

                _nRenderScaleRatioInput = nRenderScaleRatio;
                if(!InitD3DImageSourceUsingLock())
                {
                    return;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D [0] SetPlayer", ImagePlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Resets the audio timestamp and the played flag, then drains both queues item by item.
        /// Items enqueued by another thread during the drain may also be removed.
        /// </summary>
        public void ClearPlaybackStream()
        {
            try
            {
                _nAudioLastPTS = 0;
                _bRecordHasPlayed = false;
                if (null != _queuePlaybackVideoStream)
                {
                    while (!_queuePlaybackVideoStream.IsEmpty)
                    {
                        PlaybackAVData objPlaybackAVData;
                        _queuePlaybackVideoStream.TryDequeue(out objPlaybackAVData);
                    }
                }
                if (null != _queuePlaybackAudioStream)
                {
                    while (!_queuePlaybackAudioStream.IsEmpty)
                    {
                        PlaybackAVData objPlaybackAVData;
                        _queuePlaybackAudioStream.TryDequeue(out objPlaybackAVData);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public bool _bRecordHasPlayed;
        public ulong _nAudioLastPTS;
        public bool _bPbEightSpeedPlayKeyFrame = true;

        /// <summary>
        /// Returns true only if the frame was both decoded and drawn. While a decoder rebuild is
        /// pending, non-key frames are dropped and return false, because decoding cannot start
        /// without a key frame. A key frame triggers the rebuild and is then decoded.
        /// </summary>
        public unsafe bool DoFFmpegDecodeND3DPlayUsingLock(bool bIsLiveNotPlayback, bool bIsNewVideoStream, AVCodecID nSourceAVCodecId, in ALVOVIA_FRAME* pFrame, ref byte[] byteFrameData, out bool bIsNeedRecreateDecoder)
        {
            bool bIsRendered = false;
            bIsNeedRecreateDecoder = false;
            try
            {
                bool bIsKeyFrame = pFrame->iKey != 0;
                if (_bNeedCreateNewFFmpegFlag)
                {
                    if (bIsKeyFrame)
                    {
                        ResetFFmpegDecoderUsingLock();
                    }
                    else
                    {
                        return bIsRendered;
                    }
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "#######FFmpeg Decode begin");
                bool bIsVideoDataNotAvaiable = false;
                int nDstRenderWidth = 0, nDstRenderHeight = 0;
                IntPtr pDstRenderBuff = IntPtr.Zero;
                // Taking the FFmpeg lock as a reader lets this run alongside other readers while
                // keeping out the cleanup and rebuild writers. If the lock is not taken within its
                // limit, the frame is dropped and false is returned.
                using (ReaderWriterLockSlimReader objRWLock = new ReaderWriterLockSlimReader(ref _objFFmpegReaderWriterLock, 2000))
                {
                    if (!objRWLock._bHasEnterLock)
                    {
                        return false;
                    }

                    bIsRendered = DoFFmpegDecodeND3DPlayInLock(bIsLiveNotPlayback, nSourceAVCodecId, in pFrame, ref byteFrameData, out bIsNeedRecreateDecoder, out bIsVideoDataNotAvaiable, out nDstRenderWidth, out nDstRenderHeight, out pDstRenderBuff);

                    // Drawing happens while the FFmpeg read lock is still held. It reads the decoded data
                    // from _objStreamFrameDatas or the returned buffer pointer.
                    if (bIsRendered)
                    {
                        // A true value in bIsVideoDataNotAvaiable selects the raw-buffer render
                        // path; otherwise the YUV planes held in _objStreamFrameDatas are drawn.
                        bIsRendered = RenderYUVToD3DImageSourceUsingLock(bIsVideoDataNotAvaiable, bIsNewVideoStream, nDstRenderWidth, nDstRenderHeight, in pDstRenderBuff, in pFrame);
                    }
                }
                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, string.Format("#######FFmpeg Decode end with: [{0}]", bIsRendered));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsRendered;
        }

        /// <summary>
        /// Takes no D3D lock of its own. It refuses to draw until InitD3DSetupConfigs has set up a
        /// surface since the last cleanup, and the view size sent with the YUV path is the one last
        /// read from the Image.
        /// </summary>
        private unsafe bool RenderYUVToD3DImageSourceUsingLock(bool bIsRenderBufferNotYUV, bool bIsNewVideoStream, int nVideoWidth, int nVideoHeight, in IntPtr pStreamBuffer, in ALVOVIA_FRAME* pFrame)
        {
            bool bRendered = false;
            int nBufferSize = 0, nLinesize = 0;
            try
            {
                if (null == _objD3DImageSource || _bNeedCreateNewSurfaceFlag)
                {
                    return false;
                }

                if (bIsRenderBufferNotYUV)
                {
                    bRendered = (bool)_objD3DImageSource?.Render(pStreamBuffer);
                }
                else
                {
                    bRendered = (bool)_objD3DImageSource?.RenderYUV(bIsNewVideoStream, _nImageViewWidth, _nImageViewHeight, ref _objStreamFrameDatas, ref nBufferSize, ref nLinesize);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRendered;
        }

        /// <summary>
        /// Clearing the bindings first stops a binding from setting Source again after it is
        /// nulled. Any exception here is swallowed, because the image is being torn down anyway.
        /// </summary>
        private void SafeClearImage(Image objImagePlayer)
        {
            try
            {
                BindingOperations.ClearAllBindings(objImagePlayer);
                objImagePlayer.Source = null;
            }
            catch(Exception)
            {
            }
        }
        /// <summary>
        /// WPF objects must be touched on their own dispatcher thread. Off that thread, the method
        /// posts itself at ApplicationIdle priority and returns at once; the posted call then runs
        /// the real release on the UI thread.
        /// </summary>
        private void ReleaseD3DImageSourceUsingLock(bool bIsCallAtDispose)
        {
            try
            {
                LogHelper.WriteLog("### Release D3D ImageSource at 0");
                if (!ImagePlayer.Dispatcher.CheckAccess())
                {
                    ImagePlayer.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        LogHelper.WriteLog("### Release D3D ImageSource at 0/1");
                        ReleaseD3DImageSourceUsingLock(bIsCallAtDispose);
                    }), DispatcherPriority.ApplicationIdle);
                    return;
                }
                using(ReaderWriterLockSlimWriter objRWLock = new ReaderWriterLockSlimWriter(ref _objD3DImageReaderWriterLock, 40000))
                {
                    LogHelper.WriteLog("### Release D3D ImageSource at 1");
                    if (!objRWLock._bHasEnterLock)
                    {
                        return;
                    }

                    // Clearing this flag makes the next InitD3DSetupConfigs call reattach the
                    // source and set up the surface again.
                    _bHasSetD3DImageSource = false;

                    LogHelper.WriteLog("### Release D3D ImageSource at 2");
                    if (null != ImagePlayer)
                    {
                        SafeClearImage(ImagePlayer);
                    }

                    // Outside disposal the source is only detached from the Image, so it can be
                    // attached again later without being recreated.
                    if (bIsCallAtDispose)
                    {
                        LogHelper.WriteLog("### Release D3D ImageSource at 3");
                        _objD3DImageSource?.Dispose();
                        _objD3DImageSource = null;
                    }
                    LogHelper.WriteLog("### Release D3D ImageSource at 4");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Creates the image source once and keeps it until disposal. Attaching it happens
        /// synchronously on the Image's dispatcher while the D3D write lock is held, and the view
        /// size is read again there. The method returns true even when no Image is set and so
        /// nothing was attached.
        /// </summary>
        private bool InitD3DImageSourceUsingLock()
        {
            try
            {
                using (ReaderWriterLockSlimWriter objRWLock = new ReaderWriterLockSlimWriter(ref _objD3DImageReaderWriterLock, 40000))
                {
                    if (!objRWLock._bHasEnterLock)
                    {
                        return false;
                    }

                    if (null == _objD3DImageSource)
                    {
                        _objD3DImageSource = new SharpD3DImageSourceEx(-1);
                    }
                    if (null != ImagePlayer && null != _objD3DImageSource)
                    {
                        ImagePlayer.Dispatcher.Invoke(() =>
                        {
                            _bHasSetD3DImageSource = true;
                            ImagePlayer.Source = _objD3DImageSource;
                            _nImageViewWidth = (int)(ImagePlayer.ActualWidth == 0 ? ImagePlayer.Width : ImagePlayer.ActualWidth);
                            _nImageViewHeight = (int)(ImagePlayer.ActualHeight == 0 ? ImagePlayer.Height : ImagePlayer.ActualHeight);
                        });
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

        /// <summary>
        /// SetupSurface is called under the D3D read lock, so it cannot overlap a release or
        /// attach, which take the write lock. It returns false when the lock times out, when there
        /// is no source, or when the format is not supported; that last case logs the flags the
        /// call reports.
        /// </summary>
        private bool SetupD3DSurfaceUsingLock(bool bIsHardwareDecode, int nVideoWidth, int nVideoHeight)
        {
            string strUnsupportedD3DFormatFlags;
            try
            {
                using (ReaderWriterLockSlimReader objRWLock = new ReaderWriterLockSlimReader(ref _objD3DImageReaderWriterLock, 2000))
                {
                    if (!objRWLock._bHasEnterLock)
                    {
                        return false;
                    }
                    if (null == _objD3DImageSource)
                    {
                        return false;
                    }

                    if (_objD3DImageSource?.SetupSurface(bIsHardwareDecode, nVideoWidth, nVideoHeight, DecodeRelatedConfigs._nDstFrameFormat, out strUnsupportedD3DFormatFlags) == false)
                    {
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D-FFmpeg D3DSetup Unsupport " + strUnsupportedD3DFormatFlags);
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

        /// <summary>
        /// Example: after a 1920x1080 setup, a second 1920x1080 call returns true at once. A
        /// 1280x720 call moves 1920x1080 into the last-size pair, stores 1280x720, reattaches the
        /// source and sets up a new surface.
        /// </summary>
        internal bool InitD3DSetupConfigs(bool bIsHardwareDecode, int nVideoWidth, int nVideoHeight)
        {
            try
            {
                if (null == ImagePlayer)
                {
                    return false;
                }
                if (_bHasSetD3DImageSource && _nVideoWidth == nVideoWidth && _nVideoHeigt == nVideoHeight && !_bNeedCreateNewSurfaceFlag && null != _objD3DImageSource)
                {
                    return true;
                }
                // The new size is stored before setup succeeds. If setup fails, the surface flag
                // stays true, so a later call with the same size does not shortcut and tries
                // again.
                _nLastVideoWidth = _nVideoWidth;
                _nLastVideoHeigt = _nVideoHeigt;
                _nVideoWidth = nVideoWidth;
                _nVideoHeigt = nVideoHeight;

                if (!InitD3DImageSourceUsingLock())
                {
                    return false;
                }

                if(!SetupD3DSurfaceUsingLock(bIsHardwareDecode, nVideoWidth, nVideoHeight))
                {
                    return false;
                }

                // Only after this point does RenderYUVToD3DImageSourceUsingLock accept frames.
                _bNeedCreateNewSurfaceFlag = false;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D-FFmpeg D3DSetup OK");
                return true;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }
    }
}

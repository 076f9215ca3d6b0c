/*
 * Buffers and plays the video and audio frames that arrive from the device SDK as ALVOVIA_FRAME
 * pointers, and hands decoding and rendering to the D3DPlayerCfgs instance it owns. Live video
 * goes straight to DoFFmpegDecodeND3DPlay, and live audio goes to the WaveoutHelper.
 * StorePlaybackFrames copies playback frames into the video and audio queues of D3DPlayerCfgs,
 * re-cutting larger audio frames into 960-byte chunks; a caller then drains the queues one entry
 * at a time through PlayOnePlaybackVideoStream and PlayOnePlaybackAudioStream. No video is decoded
 * until SwitchVideoAVCodecFormat has picked a codec from the frame format, and ResetPlayer, which
 * Dispose also calls, clears that choice.
 */
using FFmpeg.AutoGen;
using CyvaRia.Defines;
using CyvaRia.StreamPlayer.Video;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.IO;
using System.Windows.Controls;

namespace CyvaRia.StreamPlayer
{
    public partial class D3DPlayerHelper : IDisposable
    {
        /// <summary>
        /// Set once by Dispose. The stream-handling methods return early when it is true.
        /// </summary>
        private bool _bIsDisposed = false;
        private bool _bIsFactoryToolMode = false;
        /// <summary>
        /// Owns the decoder, the render settings and both playback queues. Dispose sets it to null,
        /// which is why later calls go through ?. guards.
        /// </summary>
        private D3DPlayerCfgs _objD3DPlayerCfgs = null;

        /// <summary>
        /// The codec passed to every decode call. SwitchVideoAVCodecFormat sets it from the frame
        /// format.
        /// </summary>
        public AVCodecID _nSourceAVCodecId { get; set; }
        private readonly Audio.WaveoutHelper _objWaveoutHelper =
                          new Audio.WaveoutHelper(8000, 0, Audio.PCMPlayerChannel.Both);

        /// <summary>
        /// False until a codec is chosen, and video frames are dropped while it is false.
        /// ResetPlayer sets it back, so the next video frame triggers a fresh choice.
        /// </summary>
        bool _bHasChooseAVCodecFormat = false;
        /// <summary>
        /// Counters for playback audio frames: the total seen, those that had data, and those that
        /// failed conversion or came out empty. They are only ever incremented here.
        /// </summary>
        int _nTotalAudioStreamCount = 0;
        int _nNoEmptyAudioStreamCount = 0;
        int _nEmptyAudioStreamCount = 0;

        /// <summary>
        /// The tail of the previous large audio frame that did not fill a whole 960-byte chunk. It
        /// is put in front of the next large frame.
        /// </summary>
        private byte[] _byteLastStoreLeftData = null;
        private byte[] _byteCurrentCombinedData = null;

        /// <summary>
        /// Static, so every D3DPlayerHelper instance shares this one buffer in
        /// HandlePlayLiveAudioStream.
        /// </summary>
        private static readonly AudioParams _objAudioParams = new AudioParams();

        /// <summary>
        /// The factory-tool flag is also passed on to D3DPlayerCfgs, which is created here, once
        /// per helper.
        /// </summary>
        public D3DPlayerHelper(bool bIsFactoryToolMode)
        {
            _bIsFactoryToolMode = bIsFactoryToolMode;
            _objD3DPlayerCfgs = new D3DPlayerCfgs(bIsFactoryToolMode);
        }
        //---------------------------------------------------------
        public void Dispose()
        {
            try
            {
                Dispose(true);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        protected virtual void Dispose(bool bIsNotGCDispose)
        {
            try
            {
                if (_bIsDisposed)
                {
                    return;
                }

                _bIsDisposed = true;

                if (null != _objD3DPlayerCfgs)
                {
                    ResetPlayer("D3DPlayerHelper Dispose", true);
                    _objD3DPlayerCfgs = null;
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public void SetPlayer(int nRenderScaleRatio, ref Image objImage)
        {
            try
            {
                if (null == objImage)
                {
                    return;
                }

                _objD3DPlayerCfgs?.SetPlayer(nRenderScaleRatio, ref objImage);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public void SetDevInfoInPlayer(ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                if (null == objDevInfoInPlayer)
                {
                    return;
                }

                _objD3DPlayerCfgs?.SetDevInfoInPlayer(ref objDevInfoInPlayer);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //----------------------------------------------------------
        public void SetPlayerExCmdParams(ref PlayerExCmdParams objPlayerExCmdParams)
        {
            try
            {
                if (null == _objD3DPlayerCfgs)
                {
                    return;
                }

                if (null == objPlayerExCmdParams)
                {
                    return;
                }

                _objD3DPlayerCfgs?._objPlayerExCmdParams?.SetPlayerExCmdParams(ref objPlayerExCmdParams);

                _objD3DPlayerCfgs?._objFFmpegDecoder?.SetPlayerExCmdParams(false, ref objPlayerExCmdParams);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public void ResetPlayer(String sCallAtPosition, bool bIsCallAtDispose = true)
        {
            try
            {
                _bHasChooseAVCodecFormat = false;
                _objD3DPlayerCfgs?.CleanPlayerUsingLock(bIsCallAtDispose, sCallAtPosition);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //--------------------------------------------------
        private unsafe void StorePlaybackAudioStream(in ALVOVIA_FRAME* pFrame, ref byte[] byteFrameData)
        {
            try
            {
                if (_bIsDisposed)
                {
                    return;
                }

                if (null == _objD3DPlayerCfgs)
                {
                    return;
                }

                // A null frame becomes an empty array. It then takes the small-frame path and is
                // queued as an empty entry.
                if (null == byteFrameData)
                {
                    byteFrameData = new byte[0];
                }

                int nNewDataLen = byteFrameData.Length;
                // Frames on this path skip merging and do not update _nAudioLastPTS.
                if (nNewDataLen <= 960 && nNewDataLen >= 0)
                {
                    PlaybackAVData objPbData = new PlaybackAVData
                    {
                        iKey = pFrame->iKey,
                        iFrameTag = pFrame->iFrameTag,
                        pts = pFrame->pts,
                        type = pFrame->type,
                        fmt = pFrame->fmt,
                        media = pFrame->media,
                        byteDatas = byteFrameData
                    };
                    _objD3DPlayerCfgs?._queuePlaybackAudioStream.Enqueue(objPbData);
                    return;
                }

                //合并
                int nLastLen = 0;
                if (null != _byteLastStoreLeftData)
                {
                    nLastLen = _byteLastStoreLeftData.Length;
                }

                int nCurrentLen = nLastLen + nNewDataLen;
                _byteCurrentCombinedData = new byte[nCurrentLen];
                if (nLastLen > 0)
                {
                    Array.Copy(_byteLastStoreLeftData, _byteCurrentCombinedData, nLastLen);
                }

                Array.Copy(byteFrameData, 0, _byteCurrentCombinedData, nLastLen, nNewDataLen);

                //---------------------------------
                int nLeftLen = nCurrentLen % 960;
                int nFrameCount = nCurrentLen / 960;

                if (nFrameCount > 0)
                {
                    ulong nRecordPTS = pFrame->pts;
                    // The gap since the last queued chunk is spread evenly over the new chunks.
                    // Example: a last pts of 880, a frame pts of 1000 and two chunks give a gap of
                    // 120 and a step of 60.
                    ulong nAudioFramePTSDiff = nRecordPTS - _objD3DPlayerCfgs?._nAudioLastPTS ?? 0;
                    int nChunkPTSStep = (int)nAudioFramePTSDiff / nFrameCount;

                    // When the last pts is still 0, there is no earlier chunk to measure from, so
                    // a fixed step of 60 is used. A computed step of 0 or less, or of 200 or more,
                    // also falls back to 60. A frame pts slightly below the last one gives a
                    // negative step here and so lands on 60 as well.
                    if (null != _objD3DPlayerCfgs && _objD3DPlayerCfgs._nAudioLastPTS == 0)
                    {
                        nChunkPTSStep = 60;
                    }
                    else if (nChunkPTSStep <= 0 || nChunkPTSStep >= 200)
                    {
                        nChunkPTSStep = 60;
                    }
                    #region
                    for (int i = 0; i < nFrameCount; i++)
                    {
                        byte[] byteDatas960 = new byte[960];
                        Array.Copy(_byteCurrentCombinedData, i * 960, byteDatas960, 0, 960);

                        // The last chunk gets the frame's own pts, and earlier chunks step back by
                        // nChunkPTSStep. Example: with 3 chunks, pts 1000 and a step of 60, the
                        // chunks get 880, 940 and 1000.
                        ulong nNewFramePTS = nRecordPTS - (ulong)((nFrameCount - i - 1) * (nChunkPTSStep));

                        PlaybackAVData objPbData = new PlaybackAVData
                        {
                            iKey = pFrame->iKey,
                            iFrameTag = pFrame->iFrameTag,
                            pts = nNewFramePTS,
                            type = pFrame->type,
                            fmt = pFrame->fmt,
                            media = pFrame->media,
                            byteDatas = byteDatas960
                        };

                        // Every chunk updates the last pts, so after the loop it equals the frame
                        // pts, and the next large frame measures its gap from there.
                        _objD3DPlayerCfgs._nAudioLastPTS = nNewFramePTS;
                        _objD3DPlayerCfgs?._queuePlaybackAudioStream.Enqueue(objPbData);
                    }
                    #endregion
                }

                //保存剩下的数据
                if (nLeftLen > 0)
                {
                    _byteLastStoreLeftData = new byte[nLeftLen];
                    Array.Copy(_byteCurrentCombinedData, (nFrameCount * 960), _byteLastStoreLeftData, 0, nLeftLen);
                }
                else
                {
                    _byteLastStoreLeftData = null;
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //--------------------------------------------------
        static String sAudioFile = @"C:\Audio.pcm";
        /// <summary>
        /// Appends raw playback audio bytes to a fixed file. This happens only when the test URL
        /// flag is on and the debug log setting equals one exact value; video data is never
        /// written.
        /// </summary>
        private static void WritePlaybackAudioDatasToFile(bool bIsAudioNotVideo, in byte[] byteFrameData)
        {
            try
            {
                if (!bIsAudioNotVideo || !GlobalDefines._bIsTestUrl || LocalConfigHelper._ShowDebugLog != 1033)
                {
                    return;
                }

                if (!File.Exists(sAudioFile))
                {
                    File.Create(sAudioFile).Dispose();
                }

                using (FileStream fsObj = new FileStream(sAudioFile, FileMode.Append, FileAccess.Write))
                {
                    fsObj.Write(byteFrameData, 0, byteFrameData.Length);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //--------------------------------------------------
        //处理回放数据
        public unsafe void StorePlaybackFrames(bool bIsAudioNotVideo, int nDevChannel, in ALVOVIA_FRAME* pFrame)
        {
            try
            {
                if (_bIsDisposed)
                {
                    return;
                }

                if (null == _objD3DPlayerCfgs)
                {
                    return;
                }

                //解码格式
                if (!bIsAudioNotVideo)
                {
                    //发现开始回放视频帧且未设置avcodec id
                    if (!_bHasChooseAVCodecFormat)
                    {
                        SwitchVideoAVCodecFormat(true, in pFrame);
                    }

                    if (!_bHasChooseAVCodecFormat)
                    {
                        return;
                    }
                }
                else
                {
                    _nTotalAudioStreamCount++;
                }

                // A failed conversion drops the frame, and for audio it counts as empty.
                if (!TranslateSDKFrameToData(true, in pFrame, out byte[] byteFrameData))
                {
                    if (bIsAudioNotVideo)
                    {
                        _nEmptyAudioStreamCount++;
                    }
                    return;
                }

                if (bIsAudioNotVideo)
                {
                    if (byteFrameData.Length != 0)
                    {
                        _nNoEmptyAudioStreamCount++;
                    }
                    else
                    {
                        _nEmptyAudioStreamCount++;
                    }
                    // The debug file below receives the converted frame data as a whole, not the
                    // 960-byte chunks.
                    StorePlaybackAudioStream(in pFrame, ref byteFrameData);

                    //写入文件
                    WritePlaybackAudioDatasToFile(bIsAudioNotVideo, byteFrameData);
                }
                else
                {
                    PlaybackAVData objPbData = new PlaybackAVData
                    {
                        iKey = pFrame->iKey,
                        iFrameTag = pFrame->iFrameTag,
                        pts = pFrame->pts,
                        type = pFrame->type,
                        fmt = pFrame->fmt,
                        media = pFrame->media,
                        byteDatas = byteFrameData
                    };
                    _objD3DPlayerCfgs?._queuePlaybackVideoStream.Enqueue(objPbData);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public void HandleClearPlaybackStream()
        {
            try
            {
                _objD3DPlayerCfgs?.ClearPlaybackStream();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public unsafe bool PlayOnePlaybackVideoStream(
            bool bIsEightSpeedPlay,
            int nMinBeginWaitFrame,
            int nMinBeginPlayFrame,
            ref int nStoredStreamCounter,
            out ulong nPlaybackCurrentPTS,
            out bool bIsNeedRecreateDecoder,
            out bool bHasFoundEndFrame)
        {
            bool bRet = false;
            nPlaybackCurrentPTS = 0;

            bIsNeedRecreateDecoder = false;

            bHasFoundEndFrame = false;

            try
            {
                if (_bIsDisposed)
                {
                    return bRet;
                }

                if (!_bHasChooseAVCodecFormat || null == _objD3DPlayerCfgs || null == _objD3DPlayerCfgs?._queuePlaybackVideoStream)
                {
                    return bRet;
                }

                // The queue depth is reported through nStoredStreamCounter even when nothing is
                // played.
                nStoredStreamCounter = _objD3DPlayerCfgs?._queuePlaybackVideoStream.Count ?? 0;

                //正常播放
                if (nStoredStreamCounter < nMinBeginPlayFrame)
                {
                    if (nStoredStreamCounter <= nMinBeginWaitFrame)
                    {
                        _objD3DPlayerCfgs._bRecordHasPlayed = false;//等待中
                        return bRet;
                    }
                    else if (_objD3DPlayerCfgs?._bRecordHasPlayed == false)
                    {
                        return bRet;//没播放,在等待中
                    }
                }
                else
                {
                    _objD3DPlayerCfgs._bRecordHasPlayed = true;//开始播放
                }

                //从队列中出队一个元素
                PlaybackAVData objPbData = null;
                bRet = _objD3DPlayerCfgs?._queuePlaybackVideoStream.TryDequeue(out objPbData) ?? false;
                if (!bRet || null == objPbData)
                {
                    return bRet;
                }

                nPlaybackCurrentPTS = objPbData.pts;

                //是否为最后一帧[用于判断倒放的结束回退计数]
                bHasFoundEndFrame = (1178944080 == objPbData.iFrameTag);

                //标记*关键帧
                if (bIsEightSpeedPlay)
                {
                    // Set only during eight-speed play, to true when iKey is 0. Otherwise the flag
                    // keeps its last value.
                    _objD3DPlayerCfgs._bPbEightSpeedPlayKeyFrame = (0 == objPbData.iKey);
                }

                //作播放解码数据
                if (null == objPbData || objPbData.byteDatas.Length <= 10)
                {
                    return true;
                }

                //*****************************
                ALVOVIA_FRAME objFrameData = new ALVOVIA_FRAME
                {
                    iKey = objPbData.iKey,
                    pts = objPbData.pts,
                    type = objPbData.type,
                    fmt = objPbData.fmt,
                    media = objPbData.media
                };

                ALVOVIA_FRAME* pObjFrameData = &objFrameData;

                //解码
                DoFFmpegDecodeND3DPlay(false, false, in pObjFrameData, ref objPbData.byteDatas, out bIsNeedRecreateDecoder);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return bRet;
        }
//---------------------------------------------------------
        public bool PlayOnePlaybackAudioStream(ref ulong nCurrentPTS, bool bIsUserConfirmCanPlayAudio = false)
        {
            bool bRet = false;
            try
            {
                if (_bIsDisposed)
                {
                    return bRet;
                }

                if (null == _objD3DPlayerCfgs)
                {
                    return bRet;
                }

                //从队列中出队一个元素
                PlaybackAVData objPbData = null;
                if (null != _objD3DPlayerCfgs?._queuePlaybackAudioStream)
                {
                    bRet = _objD3DPlayerCfgs?._queuePlaybackAudioStream.TryDequeue(out objPbData) ?? false;
                }

                if (!bIsUserConfirmCanPlayAudio || !bRet || null == objPbData)
                {
                    return bRet;
                }

                //顺便将此刻正在播放的Audio的PTS返回出去
                nCurrentPTS = objPbData.pts;

                //作播放音频数据
                if (objPbData.byteDatas.Length > 10)
                {
                    HandlePlayAudioStream(objPbData.byteDatas);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return bRet;
        }
        //----------------------------------------------------------
        //bIsGetRawStreamAtSource 源帧数据是否是裸流
        private unsafe void SwitchVideoAVCodecFormat(bool bIsGetRawStreamAtSource, in ALVOVIA_FRAME* pFrame)
        {
            try
            {
                if (_bIsDisposed)
                {
                    return;
                }

                if (_bHasChooseAVCodecFormat && (DecodeRelatedConfigs._nDevStreamFmtInUse == pFrame->fmt))
                {
                    return;
                }

                DecodeRelatedConfigs._nDevStreamFmtInUse = pFrame->fmt;//记录下当前AVCodec格式

                if (IntPtr.Zero == (IntPtr)pFrame)
                {
                    LogHelper.WriteDebugLog(
                                 1,
                                 LogWriteFilter._nFFmpegAndD3DDebugLog,
                                 "Switch AVCodec null params");
                    return;
                }

                if (bIsGetRawStreamAtSource)
                {
                    //硬编码的:265(AV_CODEC_ID_HEVC) 264(h264)
                    if (ALVOVIA_STREAM_FMT.EVNERO_STREAM_H265 == pFrame->fmt)
                    {
                        if (AVCodecID.AV_CODEC_ID_HEVC != _nSourceAVCodecId)
                        {
                            _nSourceAVCodecId = AVCodecID.AV_CODEC_ID_HEVC;
                        }
                    }
                    else
                    {
                        if (_nSourceAVCodecId != AVCodecID.AV_CODEC_ID_H264)
                        {
                            _nSourceAVCodecId = AVCodecID.AV_CODEC_ID_H264;
                        }
                    }
                }
                else
                {
                    ALVOVIA_DECODE_FORMAT tDstCodec = DecodeRelatedConfigs._nSDKDstCodecType;//判断媒体库设置参数  获取目标图片数据格式
                    _nSourceAVCodecId = (AVCodecID)204;
                }

                // The only place where the codec-chosen flag becomes true.
                _bHasChooseAVCodecFormat = true;
                LogHelper.WriteDebugLog(
                            0,
                            LogWriteFilter._nFFmpegAndD3DDebugLog,
                            "Switch AVCodec OK");
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public unsafe bool HandleVideoStream(bool bIsNewVideoStream, in ALVOVIA_FRAME* pFrame, out bool bIsNeedRecreateDecoder)
        {
            bool bRet = false;
            bIsNeedRecreateDecoder = false;
            try
            {
                if (_bIsDisposed)
                {
                    return bRet;
                }

                if (IntPtr.Zero == (IntPtr)pFrame)
                {
                    return bRet;
                }

                //视频
                if (!_bHasChooseAVCodecFormat || (DecodeRelatedConfigs._nDevStreamFmtInUse != pFrame->fmt))
                {
                    SwitchVideoAVCodecFormat(true, in pFrame);
                }

                if (!_bHasChooseAVCodecFormat)
                {
                    return bRet;
                }

                //不赋值将不作播放只作解码
                byte[] byteFrameData = null;

                //解码|暂时不支持图片
                bRet = DoFFmpegDecodeND3DPlay(
                            true,
                            bIsNewVideoStream,
                             in pFrame,
                            ref byteFrameData,
                            out bIsNeedRecreateDecoder);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return bRet;
        }
        //---------------------------------------------------------
        public void OpenAudioPlayer()
        {
            try
            {
                if (null == _objWaveoutHelper)
                {
                    return;
                }

                _objWaveoutHelper.CheckInited(8000, 0, Audio.PCMPlayerChannel.Both);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public void StopAudioPlayer()
        {
            try
            {
                if (null == _objWaveoutHelper)
                {
                    return;
                }

                _objWaveoutHelper.StopPlayer();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public void ClearAudioPlayer()
        {
            try
            {
                if (null == _objWaveoutHelper)
                {
                    return;
                }

                _objWaveoutHelper.ClearPlayer();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //-------------------------------
        public unsafe void HandlePlayLiveAudioStream(ALVOVIA_FRAME* pFrame)
        {
            try
            {
                if (_bIsDisposed)
                {
                    return;
                }

                if (null == _objWaveoutHelper)
                {
                    return;
                }

                if (null == _objAudioParams
                    || !TranslateSDKFrameToData(false, in pFrame, out _objAudioParams._byteVoiceData))
                {
                    return;
                }

                if (_objAudioParams._nVoiceLength != _objAudioParams._byteVoiceData.Length)
                {
                    _objAudioParams._nVoiceLength = (uint)_objAudioParams._byteVoiceData.Length;
                }

                _objWaveoutHelper.PlayData(_objAudioParams._byteVoiceData);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //-------------------------------
        public void HandlePlayAudioStream(byte[] byteAudioData)
        {
            try
            {
                if (_bIsDisposed)
                {
                    return;
                }

                if (null == _objWaveoutHelper)
                {
                    return;
                }

                if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref byteAudioData))
                {
                    return;
                }

                _objWaveoutHelper.PlayData(byteAudioData);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //-------------------------------
        private unsafe bool DoFFmpegDecodeND3DPlay(
                bool bIsLiveNotPlayback,
                bool bIsNewVideoStream,
                in ALVOVIA_FRAME* pFrame,
                ref byte[] byteFrameData,
                out bool bIsNeedRecreateDecoder)
        {
            bool bRet = false;
            bIsNeedRecreateDecoder = false;
            try
            {
                if (_bIsDisposed)
                {
                    return bRet;
                }

                if (null == _objD3DPlayerCfgs)
                {
                    return bRet;
                }

                bRet = _objD3DPlayerCfgs?.DoFFmpegDecodeND3DPlayUsingLock(
                        bIsLiveNotPlayback,
                        bIsNewVideoStream,
                        _nSourceAVCodecId,
                         in pFrame,
                        ref byteFrameData,
                        out bIsNeedRecreateDecoder) ?? false;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return bRet;
        }
    }
}

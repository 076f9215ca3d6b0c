/*
 * Sets up FFmpeg decoding for one stream and runs the decode step while the caller holds the lock.
 * ResetAVStreamSource allocates the reusable frames and packet. SetupHardwareDecoding tries a
 * hardware device context, and InitSoftCodecContextInLock builds the software decoder and the two
 * scalers. StreamToYUVInLock points the shared packet at the caller's coded bytes, decodes, and
 * sends the frame to the hardware or software copy path depending on which context produced it.
 * The context pointers, the hardware pixel format and _pAVCodecContexInUse are shared state, so
 * set-up must run before decoding and every step needs the lock.
 */
using System;
using FFmpeg.AutoGen;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CyvaRia.Defines;

namespace CyvaRia.StreamPlayer.Video
{
    /// <summary>
    /// Decoder set-up and the decode step run while the caller holds the converter's lock.
    /// </summary>
    public unsafe partial class FFmpegConverters
    {
        #region Set-up
        /// <summary>
        /// Allocates the frames and packet the decode path reuses; a fresh set-up (not a fallback
        /// during decoding) also forgets which context decoded last.
        /// </summary>
        private void ResetAVStreamSource(bool bIsCallAtDecoding, int nWidth, int nHeight)
        {
            try
            {
                // Each buffer is allocated only when missing, so repeated resets reuse the same
                // frames and packet.
                if (_pReceivedFrame == null)
                {
                    _pReceivedFrame = ffmpeg.av_frame_alloc();
                }

                if (_pHardwareOutputFrame == null)
                {
                    _pHardwareOutputFrame = ffmpeg.av_frame_alloc();
                }

                if (_pAVSendPacket == null)
                {
                    _pAVSendPacket = ffmpeg.av_packet_alloc();
                }

                // A fresh set-up clears the last-used context and the hardware failure count; a
                // call made during decoding keeps both.
                if (!bIsCallAtDecoding)
                {
                    _pAVCodecContexInUse = null;
                    _nHardwareFailCountAtInitAVCodecContextPtr = 0;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg reset source:", nWidth, nHeight, bIsCallAtDecoding);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Opens a decoder context on a Direct3D 11 device; false when the codec or the machine
        /// has no such hardware path.
        /// </summary>
        private bool SetupHardwareDecoding(int nWidth, int nHeight)
        {
            try
            {
                // Once a hardware context is open, later calls succeed without touching it.
                if (_bIsHardwareDecoderInited)
                {
                    return true;
                }

                if (_objAVCodec == null || _bIsDestructorCalled)
                {
                    return false;
                }

                _nHwDeviceType = _nHWDevice;
                _nHwPixFmt = AVPixelFormat.AV_PIX_FMT_NONE;
                // Walks the codec's hardware configs until FFmpeg returns null. It takes the first
                // config that works through a device context of the wanted device type, and that
                // config's pixel format is the surface format frames will arrive in.
                for (int nIndex = 0; ; nIndex++)
                {
                    AVCodecHWConfig* pHWConfig = ffmpeg.avcodec_get_hw_config(_objAVCodec, nIndex);
                    if (pHWConfig == null)
                    {
                        break;
                    }

                    if ((pHWConfig->methods & DecodeRelatedConfigs.AV_CODEC_HW_CONFIG_METHOD_HW_DEVICE_CTX) != 0 && pHWConfig->device_type == _nHwDeviceType)
                    {
                        _nHwPixFmt = pHWConfig->pix_fmt;
                        break;
                    }
                }

                // No matching config means this codec has no hardware path for the device type, so
                // false is returned before any device is created.
                if (_nHwPixFmt == AVPixelFormat.AV_PIX_FMT_NONE)
                {
                    return false;
                }

                AVBufferRef* pHwDeviceCtx = null;
                if (ffmpeg.av_hwdevice_ctx_create(&pHwDeviceCtx, _nHwDeviceType, null, null, 0) < 0 || pHwDeviceCtx == null)
                {
                    LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] hw device failed");
                    return false;
                }

                // Stored before the codec context is allocated, so ReleaseHardwareCodexSource can
                // free the device on the failure paths below.
                _pHwDeviceCtx = pHwDeviceCtx;
                _pHWCodecContext = ffmpeg.avcodec_alloc_context3(_objAVCodec);
                if (_pHWCodecContext == null)
                {
                    ReleaseHardwareCodexSource();
                    return false;
                }

                _pHWCodecContext->width = nWidth;
                _pHWCodecContext->height = nHeight;
                InitAVCodecContextConfig(false, _pHWCodecContext);
                // The codec context takes its own reference, so _pHwDeviceCtx keeps a separate one
                // to release.
                _pHWCodecContext->hw_device_ctx = ffmpeg.av_buffer_ref(_pHwDeviceCtx);
                // The delegate is kept in a field because FFmpeg holds only a native function
                // pointer to it. Without the managed reference, the garbage collector could
                // collect the delegate while the decoder still calls back.
                GetHWformatFun = GetHWFormat;
                _pHWCodecContext->get_format = GetHWformatFun;
                if (ffmpeg.avcodec_open2(_pHWCodecContext, _objAVCodec, null) < 0)
                {
                    ReleaseHardwareCodexSource();
                    return false;
                }

                _bIsHardwareDecoderInited = true;
                LogHelper.WriteLog("FFmpegConverters use hardware codec:" + _nHwPixFmt.ToString());
                return true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return false;
        }

        /// <summary>
        /// Picks the hardware surface format among those the decoder offers.
        /// </summary>
        private AVPixelFormat GetHWFormat(AVCodecContext* pAVCodecContext, AVPixelFormat* pPixFmts)
        {
            // FFmpeg's offered list ends with AV_PIX_FMT_NONE. Returning NONE when the hardware
            // format is absent tells FFmpeg that none of the offers is acceptable.
            for (AVPixelFormat* pFmt = pPixFmts; *pFmt != AVPixelFormat.AV_PIX_FMT_NONE; pFmt++)
            {
                if (*pFmt == _nHwPixFmt)
                {
                    return *pFmt;
                }
            }

            return AVPixelFormat.AV_PIX_FMT_NONE;
        }

        /// <summary>
        /// Builds one software context: the stream decoder, the render scaler, or the RGB scaler
        /// snapshots are saved with.
        /// </summary>
        private bool InitSoftCodecContextInLock(SoftDecInitType nSoftCodecType, int nWidth, int nHeight, int nRenderScaleWidth, int nRenderScaleHeight)
        {
            try
            {
                if (_objAVCodec == null || _bIsDestructorCalled)
                {
                    return false;
                }

                switch (nSoftCodecType)
                {
                    case SoftDecInitType.StreamCodec:
                        {
                            // An already opened stream decoder is reused as it is, whatever size
                            // is passed now.
                            if (_pSoftCodecContext != null)
                            {
                                return true;
                            }

                            // Built in a local so that a failed open frees it and leaves
                            // _pSoftCodecContext null for a later call to retry.
                            AVCodecContext* pCodecContext = ffmpeg.avcodec_alloc_context3(_objAVCodec);
                            if (pCodecContext == null)
                            {
                                return false;
                            }

                            pCodecContext->width = nWidth;
                            pCodecContext->height = nHeight;
                            InitAVCodecContextConfig(false, pCodecContext);
                            if (ffmpeg.avcodec_open2(pCodecContext, _objAVCodec, null) < 0)
                            {
                                ReleaseAVCodecContext(ref pCodecContext);
                                return false;
                            }

                            _pSoftCodecContext = pCodecContext;
                            return true;
                        }
                    case SoftDecInitType.ScaleRenderStream:
                        {
                            // Unlike the stream decoder, this context is reused but resized on
                            // every call, so a new render scale takes effect.
                            if (_pRenderScaleCodecContext == null)
                            {
                                _pRenderScaleCodecContext = ffmpeg.avcodec_alloc_context3(_objAVCodec);
                            }

                            if (_pRenderScaleCodecContext == null)
                            {
                                return false;
                            }

                            _pRenderScaleCodecContext->width = nRenderScaleWidth;
                            _pRenderScaleCodecContext->height = nRenderScaleHeight;
                            _pRenderScaleCodecContext->pix_fmt = DecodeRelatedConfigs._nFFmpegDstSoftCodecType;
                            int nRenderScaleBufferSize = 0;
                            InitSoftScale(nWidth, nHeight, DecodeRelatedConfigs._nFFmpegDstSoftCodecType, nRenderScaleWidth, nRenderScaleHeight,
                                ref _objSwsContextToRenderScale, ref _pRenderScaleCodecContext, ref _ptrDecodedBufferToRenderScale,
                                ref _byteRenderScaledstData, ref _dstRenderScaleLineSize, ref nRenderScaleBufferSize);
                            // Success is judged only by whether the scaler exists; the buffer size
                            // InitSoftScale returns is not kept.
                            return _objSwsContextToRenderScale != null;
                        }
                    case SoftDecInitType.CaptureSnapshot:
                        {
                            if (_pRGBCodecContext == null)
                            {
                                _pRGBCodecContext = ffmpeg.avcodec_alloc_context3(_objAVCodec);
                            }

                            if (_pRGBCodecContext == null)
                            {
                                return false;
                            }

                            // The snapshot scaler keeps the source size and only converts to
                            // packed BGR24. Its buffer size is kept in
                            // _nDecodeBufferSizeToCapture.
                            _pRGBCodecContext->width = nWidth;
                            _pRGBCodecContext->height = nHeight;
                            _pRGBCodecContext->pix_fmt = AVPixelFormat.AV_PIX_FMT_BGR24;
                            InitSoftScale(nWidth, nHeight, AVPixelFormat.AV_PIX_FMT_BGR24, nWidth, nHeight,
                                ref _objSwsContextToCapture, ref _pRGBCodecContext, ref _ptrDecodedBufferToCapture,
                                ref _dstData, ref _dstLineSize, ref _nDecodeBufferSizeToCapture);
                            return _objSwsContextToCapture != null;
                        }
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            // Also reached for a type the switch does not handle, and after an exception.
            return false;
        }
        #endregion

        #region Decode
        /// <summary>
        /// Decodes one coded frame and publishes its planes (or hardware surface) to
        /// objStreamFrameDatas; false when nothing could be shown.
        /// </summary>
        private bool StreamToYUVInLock(bool bIsKeyframe, bool bIsUseRenderScale, char** pFrameData, uint nFrameLen,
            ref byte[] byteFrameData, ref StreamFrameDatas objStreamFrameDatas, out bool bIsHardwareDecodeMode, out string sErrorCodeLine)
        {
            bIsHardwareDecodeMode = false;
            sErrorCodeLine = string.Empty;
            try
            {
                if (_bIsDestructorCalled || !IsInited() || _pAVSendPacket == null || _pReceivedFrame == null)
                {
                    sErrorCodeLine = "Decoder not inited";
                    return false;
                }

                if (pFrameData == null || *pFrameData == null || nFrameLen == 0 || objStreamFrameDatas == null)
                {
                    sErrorCodeLine = "Empty frame";
                    return false;
                }

                // The packet borrows the caller's coded bytes without copying them, so those bytes
                // must stay pinned until the decode returns.
                _pAVSendPacket->data = (byte*)*pFrameData;
                _pAVSendPacket->size = (int)nFrameLen;
                // Carries the caller's keyframe flag into the packet; any other packet gets no
                // flags.
                _pAVSendPacket->flags = bIsKeyframe ? ffmpeg.AV_PKT_FLAG_KEY : 0;
                bool bIsDecoded = DecodeStreamToReceiveFrame(out bIsHardwareDecodeMode, out sErrorCodeLine);
                // Cleared straight away so the reused packet never keeps pointing at the caller's
                // buffer once its pin ends.
                _pAVSendPacket->data = null;
                _pAVSendPacket->size = 0;
                // A decode that reports success but leaves no context in use still gives nothing
                // to show.
                if (!bIsDecoded || _pAVCodecContexInUse == null)
                {
                    bIsHardwareDecodeMode = false;
                    return false;
                }

                bool bIsStreamOK;
                // The mode comes from comparing the context that decoded with _pHWCodecContext,
                // and it overwrites what the decode step reported. For example, a frame from the
                // software context goes through SWDecodeFrame even when a hardware context exists.
                bIsHardwareDecodeMode = _pAVCodecContexInUse == _pHWCodecContext;
                if (bIsHardwareDecodeMode)
                {
                    HWDecodeFrame(ref objStreamFrameDatas, out bIsStreamOK);
                }
                else
                {
                    SWDecodeFrame(bIsUseRenderScale, _pAVCodecContexInUse, ref objStreamFrameDatas, out bIsStreamOK);
                }

                // Recorded on the frame data so readers know whether a hardware surface or YUV
                // planes were published.
                objStreamFrameDatas._bIsHardwareDecode = bIsHardwareDecodeMode;
                return bIsStreamOK;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return false;
        }
        #endregion
    }
}

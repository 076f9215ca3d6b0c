/*
 * Owns the FFmpeg state for one video stream: the codec and parser, the hardware and software
 * codec contexts, the reusable packet and frame, and the scalers with their unmanaged output
 * buffers. A caller first maps the device stream format to a codec id with
 * SwitchVideoAVCodecFormat. It then calls InitDecoderRelated, which finds the decoder and sets up
 * hardware decoding with a software fallback. One ReaderWriterLockSlim keeps these steps apart:
 * decoding takes the reader side, while codec re-initialisation and disposal take the writer side.
 * Disposal runs once, guarded by _bIsDestructorCalled, which also stops later setup calls.
 */
using FFmpeg.AutoGen;

using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.Model.Log;
using CyvaRia.Defines;

using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Interop;

using Renderer.Core;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace CyvaRia.StreamPlayer.Video
{
    public unsafe partial class FFmpegConverters : IDisposable
    {
        public delegate void NotifySnapShot(DevInfoInPlayer objDevInfoInPlayer, ref PlayerExCmdParams objPlayerExCmdParams);
        /// <summary>
        /// Static, so every converter shares one handler; each call passes that converter's own
        /// device info and params.
        /// </summary>
        public static NotifySnapShot HandleNotifySnapShotFun;

        public AVCodecID _nSourceAVCodecId { set; get; }
        private unsafe AVCodecContext_get_format GetHWformatFun;

        private bool _bIsUseRenderScale;
        private bool _bIsHardwareDecode;
        private const AVHWDeviceType _nHWDevice = AVHWDeviceType.AV_HWDEVICE_TYPE_D3D11VA;
        private AVHWDeviceType _nHwDeviceType;
        private AVPixelFormat _nHwPixFmt;
        private int _nRenderScaleWidth;
        private int _nRenderScaleHeight;
        private bool _bHasGetHardwareTransFrameBuffer;
        /// <summary>
        /// Counts failed hardware decode attempts made before a context is latched; once it passes
        /// 64, DecodeStreamToReceiveFrame falls back to software.
        /// </summary>
        private int _nHardwareFailCountAtInitAVCodecContextPtr;
        private readonly long _nFFMpegLocalWFrameCount;
        private readonly int _nDecodeBufferSize;
        private readonly IntPtr _ptrDecodedBuffer;
        private readonly FileStream _objFFMpegLocalWriter;
        private SharpD3DImageSourceEx _objD3DImage;
        /// <summary>
        /// Each decode call holds the reader side; codec initialisation and disposal hold the
        /// writer side.
        /// </summary>
        private ReaderWriterLockSlim _objFFmpegReaderWriterLock;

        private AVBufferRef* _pHwDeviceCtx;
        private AVCodec* _objAVCodec;

        private AVCodecContext* _pSoftCodecContext;
        private AVCodecContext* _pRenderScaleCodecContext;
        private AVCodecContext* _pRGBCodecContext;
        private AVCodecContext* _pHWCodecContext;
        /// <summary>
        /// Null until some context produces a valid frame; from then on it decides the decode path
        /// for every packet.
        /// </summary>
        private AVCodecContext* _pAVCodecContexInUse;
        private AVCodecParserContext* _objAVCodecParserContext;

        /// <summary>
        /// Reused for every decode; between packets its data is unreferenced rather than freed.
        /// </summary>
        private AVFrame* _pReceivedFrame;
        private AVFrame* _pHardwareOutputFrame;
        /// <summary>
        /// Reused for every packet, with its data pointer set on each call; disposal only
        /// unreferences it.
        /// </summary>
        private AVPacket* _pAVSendPacket;
        private SwsContext* _objSwsContextToCapture;
        private SwsContext* _objSwsContextToRenderScale;
        private AVCodecParameters* _pHardwareAVCodecParameters;

        private bool _bHasChooseAVCodecFormat;
        private bool _bIsDestructorCalled;

        private bool _bIsHardwareDecoderInited;
        private bool _bIsSoftDecoderInited;

        private int _nWidth;
        private int _nHeight;
        private int _nDecodeBufferSizeToCapture;
        private DateTime _objFFMpegUniqueTime;
        /// <summary>
        /// InitSoftScale fills these so they point into _ptrDecodedBufferToCapture; the capture
        /// scaler writes its RGB output here.
        /// </summary>
        private byte_ptrArray4 _dstData;
        private int_array4 _dstLineSize;
        /// <summary>
        /// Render-scale counterparts, filled by InitSoftScale to point into
        /// _ptrDecodedBufferToRenderScale.
        /// </summary>
        private byte_ptrArray4 _byteRenderScaledstData;
        private int_array4 _dstRenderScaleLineSize;
        private IntPtr _ptrDecodedBufferToCapture;
        private IntPtr _ptrDecodedBufferToRenderScale;
        private AVCodecContext_get_format GetFormatCallbackFun;

        private PlayerExCmdParams _objPlayerExCmdParams;
        private DevInfoInPlayer _objDevInfoInPlayer;
        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization;
        /// Dispose(false) frees the native state.
        /// </summary>
        ~FFmpegConverters()
        {
            try
            {
                Dispose(false);
                _bIsDestructorCalled = true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        public void Dispose()
        {
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// The flag makes the release run once and is set before it starts, so a repeated call
        /// returns at once; setup methods also check it and refuse work.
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
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Writes a file next to the application, named from the init timestamp with a .yuv.len
        /// suffix. It holds the frame count and the writer's byte length as text, for example "250
        /// | 1000", and then both streams are closed.
        /// </summary>
        private void DisposeFFMpegLocalWriter()
        {
            try
            {
                if (_objFFMpegLocalWriter == null)
                {
                    return;
                }

                FileStream objFFMpegLenWriter = new System.IO.FileStream(GlobalDefines._sAppPath + 
                    _objFFMpegUniqueTime.ToString("yyyyMMdd_HHmmss_ffff") + ".yuv.len", 
                    System.IO.FileMode.Create);
                byte[] byteLenData = System.Text.Encoding.Default.GetBytes(
                    _nFFMpegLocalWFrameCount.ToString() + " | " + _objFFMpegLocalWriter.Length.ToString());

                objFFMpegLenWriter.Write(byteLenData, 0, byteLenData.Length);
                
                _objFFMpegLocalWriter.Close();
                objFFMpegLenWriter.Close();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Frees all native state under the writer lock so that no decode is reading it; if the
        /// lock can't be entered, nothing is released here.
        /// </summary>
        private void DisposeGlobalStack()
        {
            try
            {
                using (ReaderWriterLockSlimWriter objFFMpegDtorRwWriter = new ReaderWriterLockSlimWriter(
                    ref _objFFmpegReaderWriterLock))
                {
                    if (!objFFMpegDtorRwWriter._bHasEnterLock)
                    {
                        return;
                    }

                    // Each Release helper frees the object and sets the field to null.
                    ReleaseAVCodecContext(ref _pSoftCodecContext);
                    ReleaseAVCodecContext(ref _pRGBCodecContext);
                    ReleaseAVCodecContext(ref _pRenderScaleCodecContext);

                    ReleaseHardwareCodexSource();
                    ReleaseAVFrame(ref _pReceivedFrame);
                    ReleaseAVFrame(ref _pHardwareOutputFrame);
                    // The packet is only unreferenced here.
                    UnRefAVPacket(ref _pAVSendPacket);

                    // The capture buffer is freed only if InitSoftScale recorded a positive size
                    // for it.
                    if (_nDecodeBufferSizeToCapture > 0 && _ptrDecodedBufferToCapture != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_ptrDecodedBufferToCapture);
                        _ptrDecodedBufferToCapture = IntPtr.Zero;
                    }

                    if (_ptrDecodedBufferToRenderScale != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_ptrDecodedBufferToRenderScale);
                        _ptrDecodedBufferToRenderScale = IntPtr.Zero;
                    }

                    if (_pHardwareAVCodecParameters != null)
                    {
                        // fixed pins the field so avcodec_parameters_free can set it to null
                        // through its address.
                        fixed (AVCodecParameters** ppAVCodecParameters = &_pHardwareAVCodecParameters)
                        {
                            ffmpeg.avcodec_parameters_free(ppAVCodecParameters);
                        }
                    }

                    if (_objSwsContextToCapture != null)
                    {
                        ffmpeg.sws_freeContext(_objSwsContextToCapture);
                    }

                    if (_objSwsContextToRenderScale != null)
                    {
                        ffmpeg.sws_freeContext(_objSwsContextToRenderScale);
                    }

                    if (_objAVCodecParserContext != null)
                    {
                        ffmpeg.av_parser_close(_objAVCodecParserContext);
                    }

                    LogHelper.WriteLog("### FFmpegConverters Dispose:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType.ToString());
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// On reset, the incoming popup flag is cleared before the params are passed on. After the
        /// stored instance receives them, the caller's snapshot and popup flags are cleared, so the
        /// pass-on still sees their earlier values. When no instance is stored, the flags are
        /// cleared anyway.
        /// </summary>
        public void SetPlayerExCmdParams(bool bIsCallAtReset, ref PlayerExCmdParams objPlayerExCmdParams)
        {
            try
            {
                if (bIsCallAtReset)
                {
                    objPlayerExCmdParams.bIsPopupNotifyMsg = false;
                }

                _objPlayerExCmdParams?.SetPlayerExCmdParams(ref objPlayerExCmdParams);

                objPlayerExCmdParams.bIsSaveOneKeyFrameToPic = false;
                objPlayerExCmdParams.bIsPopupNotifyMsg = false;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        public void SetDevInfoInPlayer(ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                // Does nothing when no device info is stored; otherwise the stored instance's
                // CopyDatas receives the caller's object.
                _objDevInfoInPlayer?.CopyDatas(ref objDevInfoInPlayer);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Refuses before locking when there is no decoder or disposal has begun. Otherwise it runs
        /// the initialiser under the writer lock, so no decode reads contexts that are being
        /// rebuilt.
        /// </summary>
        private bool InitSoftCodecContextUsingLock(CyvaRia.Defines.SoftDecInitType nSoftCodecType, int nWidth, int nHeight, int nRenderScaleWidth, int nRenderScaleHeight)
        {
            bool bRet = false;
            try
            {
                if (_objAVCodec == null || _bIsDestructorCalled)
                {
                    return bRet;
                }

                using (ReaderWriterLockSlimWriter objFFMpegStreamConvertRwWriter = new ReaderWriterLockSlimWriter(
                    ref _objFFmpegReaderWriterLock))
                {
                    bRet = InitSoftCodecContextInLock(nSoftCodecType, nWidth, nHeight, nRenderScaleWidth, nRenderScaleHeight);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return bRet;
        }

        /// <summary>
        /// Creates a scaler from the configured soft pixel format at nWidth x nHeight to
        /// nDstAVPixelFormat at the destination size. It then allocates an unmanaged buffer and
        /// points the plane pointers and line sizes into it with alignment 1. For example, RGB24 at
        /// 1920 x 1080 needs 1920*3*1080 = 6,220,800 bytes with a line size of 5760. A previous
        /// buffer is freed first when its recorded size is positive.
        /// </summary>
        private void InitSoftScale(int nWidth, int nHeight, AVPixelFormat nDstAVPixelFormat,
            int nDstWidth, int nDstHeight, ref SwsContext* objSwsContext,
            ref AVCodecContext* pCodecContext, ref IntPtr ptrDecodedBuffer, ref byte_ptrArray4 byte_ptrArray8DstData,
            ref int_array4 dst_linesize, ref int nDecodeBufferSize)
        {
            try
            {
                objSwsContext = ffmpeg.sws_getContext(nWidth, nHeight,
                    DecodeRelatedConfigs._nFFmpegDstSoftCodecType,
                    nDstWidth, nDstHeight,
                    nDstAVPixelFormat, ffmpeg.SWS_FAST_BILINEAR, null, null, null);

                if (nDecodeBufferSize > 0 && ptrDecodedBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrDecodedBuffer);
                }

                // The size is recomputed only for a non-null context; with a null context the old
                // size is used to allocate, and the plane arrays are not refilled.
                if (pCodecContext != null)
                {
                    nDecodeBufferSize = ffmpeg.av_image_get_buffer_size(nDstAVPixelFormat, nDstWidth, nDstHeight, 1);
                }

                if (nDecodeBufferSize > 0)
                {
                    ptrDecodedBuffer = Marshal.AllocHGlobal(nDecodeBufferSize);
                }

                if (pCodecContext != null)
                {
                    ffmpeg.av_image_fill_arrays(ref byte_ptrArray8DstData,
                        ref dst_linesize, (byte*)ptrDecodedBuffer, nDstAVPixelFormat,
                        nDstWidth, nDstHeight, 1);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        public bool IsHardwareDecodeMode()
        {
            try
            {
                // Hardware mode needs both the global switch and this instance's flag.
                return GlobalDefines._bIsHardwareDecode && _bIsHardwareDecode;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return false;
        }

        /// <summary>
        /// Returns true at once when either decoder is already set up. Otherwise hardware resources
        /// are released first, so each attempt starts from nothing. Hardware setup is tried when
        /// enabled, with software as the fallback, and the sizes are stored only after success.
        /// DecodeStreamToReceiveFrame reuses those sizes on fallback, and InitDecoderRelated
        /// compares against them.
        /// </summary>
        private bool InitAVCodecContext(bool bIsCallAtDecoding, int nWidth, int nHeight, bool bIsUseRenderScale,
            int nRenderScaleWidth, int nRenderScaleHeight, in SharpD3DImageSourceEx objD3DImage)
        {
            try
            {
                if (IsInited())
                {
                    return true;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] init Begin:", nWidth, nHeight);

                _objD3DImage = objD3DImage;
                ResetAVStreamSource(bIsCallAtDecoding, nWidth, nHeight);

                ReleaseHardwareCodexSource();
                bool bIsDecoderSetupSuccess = false;
                if (IsHardwareDecodeMode())
                {
                    if (!(bIsDecoderSetupSuccess = SetupHardwareDecoding(nWidth, nHeight))) 
                    {
                        bIsDecoderSetupSuccess = SetupSoftwareDecoding(nWidth, nHeight, bIsUseRenderScale, nRenderScaleWidth, nRenderScaleHeight);
                    }                        
                }
                else
                {
                    bIsDecoderSetupSuccess = SetupSoftwareDecoding(nWidth, nHeight, bIsUseRenderScale, nRenderScaleWidth, nRenderScaleHeight);
                }

                if (!bIsDecoderSetupSuccess)
                {
                    return false;
                }

                // This timestamp names the .yuv.len file written at disposal.
                _objFFMpegUniqueTime = DateTime.Now;
                _nWidth = nWidth;
                _nHeight = nHeight;
                _nRenderScaleWidth = nRenderScaleWidth;
                _nRenderScaleHeight = nRenderScaleHeight;
                _bIsUseRenderScale = bIsUseRenderScale;

                LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog, string.Format("D3D FFmpeg [1] init OK, w:{0} _ h:{1}", _nWidth, _nHeight));
                LogHelper.WriteLog("### FFmpegConverters Init:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType.ToString());
                return true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return false;
        }

        /// <summary>
        /// Finds the decoder and parser for a codec id and clears both init flags, so the next
        /// InitAVCodecContext builds new contexts. The same id with a decoder already present
        /// returns true and changes nothing.
        /// </summary>
        private bool SwitchDecoder(AVCodecID nSourceAVCodecId)
        {
            try
            {
                if (_bIsDestructorCalled)
                {
                    return false;
                }

                if (_objAVCodec != null && nSourceAVCodecId == _nSourceAVCodecId)
                {
                    return true;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] Switch Decoder Begin");
                bool bNeedInit = true;
                // The id is stored before the lookup, so it changes even when the lookup fails.
                _nSourceAVCodecId = nSourceAVCodecId;
                try
                {
                    _objAVCodec = ffmpeg.avcodec_find_decoder(_nSourceAVCodecId);
                    _objAVCodecParserContext = ffmpeg.av_parser_init((int)_objAVCodec->id);
                    bNeedInit = false;
                }
                catch (Exception objEx)
                {
                    ExceptionHelper.ExceptionParser(false, ref objEx);
                }

                try
                {
                    // FFmpegHelper.Init runs only when the lookup threw. The lookup is not
                    // repeated in this call; a later call tries again as long as _objAVCodec is
                    // still null.
                    if (bNeedInit)
                    {
                        FFmpegHelper.Init(true);
                    }
                }
                catch (Exception objEx)
                {
                    ExceptionHelper.ExceptionParser(false, ref objEx);
                }

                if (_objAVCodec == null)
                {
                    LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] Switch Decoder fail");
                    return false;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] Switch Decoder OK");
                _bIsHardwareDecoderInited = false;
                _bIsSoftDecoderInited = false;
                return true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return false;
        }

        public bool IsInited()
        {
            try
            {
                return _bIsHardwareDecoderInited || _bIsSoftDecoderInited;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return false;
        }

        /// <summary>
        /// Maps a frame's device stream format to a codec id once per format; the same format as
        /// last time returns at once. Raw streams map H265 to HEVC and every other format to H264;
        /// otherwise the id is the constant 204. The format is kept in a field on
        /// DecodeRelatedConfigs, so every converter shares it.
        /// </summary>
        public unsafe void SwitchVideoAVCodecFormat(bool bIsGetRawStreamAtSource, in CynoNia.SDK.ALVOVIA_FRAME* pFrame)
        {
            try
            {
                if (pFrame == null)
                {
                    LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog, "Switch AVCodec null params");
                    return;
                }

                if (_bHasChooseAVCodecFormat && DecodeRelatedConfigs._nDevStreamFmtInUse == pFrame->fmt)
                {
                    return;
                }

                DecodeRelatedConfigs._nDevStreamFmtInUse = pFrame->fmt;

                if (bIsGetRawStreamAtSource)
                {
                    if (pFrame->fmt == CynoNia.SDK.ALVOVIA_STREAM_FMT.EVNERO_STREAM_H265)
                    {
                        if (_nSourceAVCodecId != AVCodecID.AV_CODEC_ID_HEVC)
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
                    _nSourceAVCodecId = (AVCodecID)204;
                }
                _bHasChooseAVCodecFormat = true;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "Switch AVCodec OK");
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Entry point for decoder setup. A converter already set up with a different size or codec
        /// id is not reconfigured in place: it returns false with bIsNeedRecreateDecoder set. With
        /// matching values, SwitchDecoder and InitAVCodecContext both return true at once;
        /// render-scale sizes are not compared.
        /// </summary>
        public unsafe bool InitDecoderRelated(int nWidth, int nHeight, bool bIsUseRenderScale,
            int nRenderScaleWidth, int nRenderScaleHeight, AVCodecID nSourceAVCodecId,
            in SharpD3DImageSourceEx objD3DImage, out bool bIsNeedRecreateDecoder)
        {
            bIsNeedRecreateDecoder = false;
            try
            {
                if (_bIsDestructorCalled)
                {
                    return false;
                }

                if (IsInited())
                {
                    if (_nWidth != nWidth || _nHeight != nHeight || _nSourceAVCodecId != nSourceAVCodecId)
                    {
                        bIsNeedRecreateDecoder = true;
                        return false;
                    }
                }
                if (!SwitchDecoder(nSourceAVCodecId))
                {
                    return false;
                }

                bool bIsCallAtDecoding = false;
                if (!InitAVCodecContext(bIsCallAtDecoding, nWidth, nHeight, bIsUseRenderScale, nRenderScaleWidth, nRenderScaleHeight, objD3DImage))
                {
                    return false;
                }

                return true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return false;
        }

        /// <summary>
        /// Drops the frame's buffers but keeps the AVFrame itself for reuse.
        /// </summary>
        private void UnRefAVFrame(ref AVFrame* pAVFrame)
        {
            try
            {
                if (pAVFrame != null)
                {
                    ffmpeg.av_frame_unref(pAVFrame);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Drops the packet's data reference and resets its fields, keeping the AVPacket for reuse.
        /// </summary>
        private void UnRefAVPacket(ref AVPacket* pAVPacket)
        {
            try
            {
                if (pAVPacket != null)
                {
                    ffmpeg.av_packet_unref(pAVPacket);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Frees a buffer reference and sets it to null. fixed pins the ref target, which can be a
        /// field of this movable object, so av_buffer_unref can write null through its address.
        /// </summary>
        private void ReleaseAVBufferRef(ref AVBufferRef* pAVBufferRef)
        {
            try
            {
                if (pAVBufferRef == null)
                {
                    return;
                }

                fixed (AVBufferRef** ppAVBufferRef = &pAVBufferRef)
                {
                    if (ppAVBufferRef == null)
                    {
                        return;
                    }
                    ffmpeg.av_buffer_unref(ppAVBufferRef);
                }

                pAVBufferRef = null;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Frees a codec context and sets it to null, using the same pinning as the buffer helper.
        /// </summary>
        private void ReleaseAVCodecContext(ref AVCodecContext* pAVCodecContext)
        {
            try
            {
                if (pAVCodecContext == null)
                {
                    return;
                }

                fixed (AVCodecContext** ppAVCodecContext = &pAVCodecContext)
                {
                    if (ppAVCodecContext == null)
                    {
                        return;
                    }
                    ffmpeg.avcodec_free_context(ppAVCodecContext);
                }

                pAVCodecContext = null;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        /// <summary>
        /// Frees a frame together with its buffers and sets the pointer to null, using the same
        /// pinning pattern.
        /// </summary>
        private void ReleaseAVFrame(ref AVFrame* pAVFrame)
        {
            try
            {
                if (pAVFrame == null)
                {
                    return;
                }

                fixed (AVFrame** ppAVFrame = &pAVFrame)
                {
                    if (ppAVFrame == null)
                    {
                        return;
                    }
                    ffmpeg.av_frame_free(ppAVFrame);
                }

                pAVFrame = null;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
    }
}

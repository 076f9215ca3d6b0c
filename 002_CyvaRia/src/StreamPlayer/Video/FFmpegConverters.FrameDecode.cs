/*
 * Runs the per-frame decode path. A packet already placed in _pAVSendPacket is decoded into
 * _pReceivedFrame by the hardware or software codec context, and the frame's plane pointers are
 * handed to a StreamFrameDatas for the D3D renderer. The public entry holds the reader side of the
 * shared lock, so decoding cannot overlap codec re-initialisation or disposal, which take the
 * writer side. The first context that yields a frame is latched in _pAVCodecContexInUse; until
 * then the hardware context is retried, and after repeated failures software decoding is set up
 * instead. When a snapshot is requested, this path saves a picture through the D3D image or an RGB
 * scaler and then raises the shared notify callback.
 */
using FFmpeg.AutoGen;

using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CyvaRia.Defines;

using System;
using System.IO;
using System.Drawing;
using Renderer.Core;
using CyvaRia.SDKHelper;

namespace CyvaRia.StreamPlayer.Video
{
    public unsafe partial class FFmpegConverters : IDisposable
    {
        /// <summary>
        /// Returns false when the reader lock can't be entered within the 2000 value given to the
        /// lock wrapper; the out values then stay at their defaults, software mode and empty error
        /// text. Otherwise the result comes from StreamToYUVInLock.
        /// </summary>
        public bool StreamToYUVUsingLock(bool bIsKeyframe, bool bIsUseRenderScale, char** pFrameData, uint nFrameLen, 
            ref byte[] byteFrameData, ref StreamFrameDatas objStreamFrameDatas, out bool bIsHardwareDecodeMode, out string sErrorCodeLine)
        {
            sErrorCodeLine = string.Empty;
            bIsHardwareDecodeMode = false;

            try
            {
                using (ReaderWriterLockSlimReader objFFMpegStreamConvertRwReader = new 
                    ReaderWriterLockSlimReader(ref _objFFmpegReaderWriterLock, 2000))
                {
                    if (!objFFMpegStreamConvertRwReader._bHasEnterLock)
                    {
                        return false;
                    }

                    return StreamToYUVInLock(bIsKeyframe, bIsUseRenderScale, pFrameData, nFrameLen, ref byteFrameData,
                        ref objStreamFrameDatas, out bIsHardwareDecodeMode, out sErrorCodeLine);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return false;
        }

        /// <summary>
        /// Picks the codec context for the packet in _pAVSendPacket. Before a context is latched,
        /// the hardware context is tried while the fail counter is at most 64. The counter grows by
        /// one per failed attempt, so from 0 there are 65 failed attempts, each returning false
        /// with the counter in the error text, before a call falls back to software.
        /// </summary>
        private bool DecodeStreamToReceiveFrame(out bool bIsHardwareDecodeMode, out string sErrorCodeLine)
        {
            //必须即使获取不到GPU渲染方式，但仍然需要返回true
            bIsHardwareDecodeMode = true;
            sErrorCodeLine = string.Empty;
            try
            {
                if (_pAVCodecContexInUse == null)
                {
                    if (_pHWCodecContext != null && _nHardwareFailCountAtInitAVCodecContextPtr <= 64)
                    {
                        if (DecodeStreamToReceiveFrame(_pHWCodecContext))
                        {
                            return true;
                        }

                        _nHardwareFailCountAtInitAVCodecContextPtr++;
                        sErrorCodeLine = string.Format("HW Decode Stream To Receive Frame{0}", _nHardwareFailCountAtInitAVCodecContextPtr);
                        return false;
                    }

                    // Clearing both flags matters here: otherwise IsInited would report true and
                    // InitAVCodecContext would return before setting up software decoding. If
                    // software decoding was already set up, it still returns early and keeps the
                    // existing contexts.
                    _bIsHardwareDecode = false;
                    _bIsHardwareDecoderInited = false;
                    bool bIsCallAtDecoding = true;
                    // The width, height and render-scale values stored by the last successful init
                    // are reused here.
                    InitAVCodecContext(bIsCallAtDecoding, _nWidth, _nHeight, _bIsUseRenderScale, _nRenderScaleWidth, _nRenderScaleHeight, _objD3DImage);

                    // A missing software context still counts as success; only an actual software
                    // decode failure returns false.
                    if (_pSoftCodecContext == null || DecodeStreamToReceiveFrame(_pSoftCodecContext))
                    {
                        return true;
                    }

                    sErrorCodeLine = string.Format("SW Decode Stream To Receive Frame{0}", _nHardwareFailCountAtInitAVCodecContextPtr);
                    return false;
                }

                // Once a context is latched, every packet goes to it; this method has no path back
                // to the hardware context.
                if (!DecodeStreamToReceiveFrame(_pAVCodecContexInUse))
                {
                    sErrorCodeLine = string.Format("SW Decode Stream To Receive Frame{0}", _nHardwareFailCountAtInitAVCodecContextPtr);
                    return false;
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one packet and tries to read one frame into _pReceivedFrame. Any nonzero receive
        /// result, including FFmpeg's "needs more input" code, makes this false, so a decoder that
        /// holds frames back reports failure until it emits one.
        /// </summary>
        private bool DecodeStreamToReceiveFrame(AVCodecContext* pAVCodecContexInUse)
        {
            try
            {
                int nRet = -1;
                // Because the loop below pre-decrements, it makes at most 999 drain reads even if
                // end of file never comes.
                int nDrainLoopsLeft = 1000;
                if ((nRet = ffmpeg.avcodec_send_packet(pAVCodecContexInUse, _pAVSendPacket)) != 0)
                {
                    return false;
                }
                nRet = ffmpeg.avcodec_receive_frame(pAVCodecContexInUse, _pReceivedFrame);
                if (_pReceivedFrame == null)
                {
                    // A null packet switches the decoder to draining. The loop reads out buffered
                    // frames until end of file, and avcodec_flush_buffers then lets the context
                    // accept packets again.
                    ffmpeg.avcodec_send_packet(pAVCodecContexInUse, null);
                    while (nRet != ffmpeg.AVERROR_EOF && (--nDrainLoopsLeft) > 0)
                    {
                        nRet = ffmpeg.avcodec_receive_frame(pAVCodecContexInUse, null);

                    }
                    ffmpeg.avcodec_flush_buffers(pAVCodecContexInUse);
                    return false;
                }

                if (nRet != 0 || _pReceivedFrame == null || _pReceivedFrame->width <= 0 || _pReceivedFrame->height <= 0)
                {
                    return false;
                }

                // Latches the first context that produced a valid frame; later calls keep it even
                // when a different context is passed.
                if (_pAVCodecContexInUse == null)
                {
                    _pAVCodecContexInUse = pAVCodecContexInUse;
                }
                LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog,
                    string.Format("Decode recved frame, w:{0} _ h:{1}", _pReceivedFrame->width, _pReceivedFrame->height));
                return true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return false;
        }

        /// <summary>
        /// Hands over the decoded software frame, through the render scaler when asked. Success
        /// needs a Y plane pointer and a positive Y line size in objStreamFrameDatas; because the
        /// struct comes in by ref, values already in it on entry also count.
        /// </summary>
        private bool SWDecodeFrame(bool bIsUseRenderScale, AVCodecContext* pAVCodecContexInUse, 
            ref StreamFrameDatas objStreamFrameDatas, out bool bIsStreamOK)
        {
            bIsStreamOK = false;
            try
            {
                // capture and renderer use different swscale to fit their own width and height
                if (bIsUseRenderScale && _pRenderScaleCodecContext != null && _objSwsContextToRenderScale != null)
                {
                    // The source slice height comes from the software context, not from the
                    // context passed in.
                    ffmpeg.sws_scale(_objSwsContextToRenderScale, _pReceivedFrame->data, _pReceivedFrame->linesize, 0, _pSoftCodecContext->height,
                        _byteRenderScaledstData, _dstRenderScaleLineSize);
                    SaveDataToD3DPlayerAfterScale(_dstRenderScaleLineSize, _byteRenderScaledstData, ref objStreamFrameDatas);
                }
                else
                {
                    SaveDataToD3DPlayerAtDirectDecode(_pReceivedFrame->linesize, _pReceivedFrame->data, ref objStreamFrameDatas);
                }

                bIsStreamOK = objStreamFrameDatas._ptrY0Buffer != IntPtr.Zero && objStreamFrameDatas._nStreamY0Width > 0;
                if (bIsStreamOK && _objPlayerExCmdParams.bIsSaveOneKeyFrameToPic)
                {
                    // With a hardware device context the picture is taken from the D3D image;
                    // otherwise the frame goes through the RGB scaler at the passed context's
                    // size.
                    if (_pHwDeviceCtx != null)
                    {
                        CaptureSnapshotAtGPUMode();
                    }
                    else
                    {
                        SaveKeyframeToPic(pAVCodecContexInUse->width, pAVCodecContexInUse->height);
                    }
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return bIsStreamOK;
        }

        /// <summary>
        /// Hardware frames are handed over without scaling. Success needs a device context and a
        /// non-null plane 3 pointer, which SaveDataToD3DPlayerAtDirectDecode stores as the hardware
        /// surface.
        /// </summary>
        private bool HWDecodeFrame(ref StreamFrameDatas objStreamFrameDatas, out bool bIsStreamOK)
        {
            bIsStreamOK = false;
            try
            {
                SaveDataToD3DPlayerAtDirectDecode(_pReceivedFrame->linesize, _pReceivedFrame->data, ref objStreamFrameDatas);
                bIsStreamOK = _pHwDeviceCtx != null && objStreamFrameDatas._ptrHardwareDecodeSurface != IntPtr.Zero;

                if (bIsStreamOK && _objPlayerExCmdParams.bIsSaveOneKeyFrameToPic)
                {
                    CaptureSnapshotAtGPUMode();
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return bIsStreamOK;
        }
        /// <summary>
        /// Counts down nDelaySnapAtNum on each call and captures once it reaches zero or below. For
        /// example, starting at 3 the calls leave 2, then 1, and the third call reaches 0 and
        /// captures. The request is reset before the capture, so a failed capture isn't tried again
        /// and sends no notification.
        /// </summary>
        private void CaptureSnapshotAtGPUMode()
        {
            try
            {
                if (--_objPlayerExCmdParams.nDelaySnapAtNum <= 0)
                {
                    _objPlayerExCmdParams.ResetToNoSnapFlag();
                    if (DialogHelper.CaptureBitmap(_objPlayerExCmdParams.sPicName,
                        _objPlayerExCmdParams.sThumbnailName, _objD3DImage))
                    {
                        NotifyCaptureStreamSuccess();
                    }
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        /// <summary>
        /// Copies plane pointers and line sizes of the decoded frame into objStreamFrameDatas
        /// without copying pixels, so they stay valid only while _pReceivedFrame holds that frame.
        /// The *Width fields receive line sizes, which are bytes per row and can exceed the pixel
        /// width because of padding. A plane that is null or has no positive line size leaves its
        /// fields as they were.
        /// </summary>
        private void SaveDataToD3DPlayerAtDirectDecode(in int_array8 int_array8DstLinesize, in byte_ptrArray8 byte_ptrArray8DstDatas,
            ref StreamFrameDatas objStreamFrameDatas)
        {
            try
            {
                int nHardwareDecodeSurfaceSize = 0;
                // With a device context, plane 3 is taken as the hardware surface; its line size
                // is only logged.
                if (_pHwDeviceCtx != null && byte_ptrArray8DstDatas[(uint)3] != null)
                {
                    objStreamFrameDatas._ptrHardwareDecodeSurface = new IntPtr(byte_ptrArray8DstDatas[(uint)3]);
                    nHardwareDecodeSurfaceSize = int_array8DstLinesize[(uint)3];
                }

                // The frame size always comes from the received frame, even when no plane is set.
                objStreamFrameDatas._nStreamWidth = _pReceivedFrame->width;
                objStreamFrameDatas._nStreamHeight = _pReceivedFrame->height;
                if (byte_ptrArray8DstDatas[(uint)0] != null && int_array8DstLinesize[(uint)0] > 0)
                {
                    objStreamFrameDatas._ptrY0Buffer = new IntPtr(byte_ptrArray8DstDatas[(uint)0]);
                    objStreamFrameDatas._nStreamY0Width = int_array8DstLinesize[(uint)0];
                }

                if (byte_ptrArray8DstDatas[(uint)1] != null && int_array8DstLinesize[(uint)1] > 0)
                {
                    objStreamFrameDatas._ptrUBuffer = new IntPtr(byte_ptrArray8DstDatas[(uint)1]);
                    objStreamFrameDatas._nStreamUWidth = int_array8DstLinesize[(uint)1];
                }

                if (byte_ptrArray8DstDatas[(uint)2] != null && int_array8DstLinesize[(uint)2] > 0)
                {
                    objStreamFrameDatas._ptrVBuffer = new IntPtr(byte_ptrArray8DstDatas[(uint)2]);
                    objStreamFrameDatas._nStreamVWidth = int_array8DstLinesize[(uint)2];
                }
                // For the packed YUYV422 target format, plane 3 is also exposed as a second luma
                // buffer.
                if (DecodeRelatedConfigs._nFFmpegDstSoftCodecType == AVPixelFormat.AV_PIX_FMT_YUYV422)
                {
                    if (byte_ptrArray8DstDatas[(uint)3] != null && int_array8DstLinesize[(uint)3] > 0)
                    {
                        objStreamFrameDatas._ptrY1Buffer = new IntPtr(byte_ptrArray8DstDatas[(uint)3]);
                        objStreamFrameDatas._nStreamY1Width = int_array8DstLinesize[(uint)3];
                    }
                }
                LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog,
                    string.Format("HW Mode, data3:{0} _ w:{1} _ h:{2}", nHardwareDecodeSurfaceSize, objStreamFrameDatas._nStreamWidth, objStreamFrameDatas._nStreamHeight),
                    string.Format(" _ y:{0} _ u:{1} _ v:{2}", objStreamFrameDatas._nStreamY0Width, objStreamFrameDatas._nStreamUWidth, objStreamFrameDatas._nStreamVWidth));
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

        }
        /// <summary>
        /// Works like the direct variant but for the four-plane output of the render scaler. The
        /// size comes from the render-scale context and is left unchanged when that context is
        /// missing.
        /// </summary>
        private void SaveDataToD3DPlayerAfterScale(in int_array4 int_array8DstLinesize, in byte_ptrArray4 byte_ptrArray8DstDatas,
        ref StreamFrameDatas objStreamFrameDatas)
        {
            try
            {
                if (_pRenderScaleCodecContext != null)
                {
                    objStreamFrameDatas._nStreamWidth = _pRenderScaleCodecContext->width;
                    objStreamFrameDatas._nStreamHeight = _pRenderScaleCodecContext->height;
                }

                if (byte_ptrArray8DstDatas[(uint)0] != null && int_array8DstLinesize[(uint)0] > 0)
                {
                    objStreamFrameDatas._ptrY0Buffer = new IntPtr(byte_ptrArray8DstDatas[(uint)0]);
                    objStreamFrameDatas._nStreamY0Width = int_array8DstLinesize[(uint)0];
                }

                if (byte_ptrArray8DstDatas[(uint)1] != null && int_array8DstLinesize[(uint)1] > 0)
                {
                    objStreamFrameDatas._ptrUBuffer = new IntPtr(byte_ptrArray8DstDatas[(uint)1]);
                    objStreamFrameDatas._nStreamUWidth = int_array8DstLinesize[(uint)1];
                }

                if (byte_ptrArray8DstDatas[(uint)2] != null && int_array8DstLinesize[(uint)2] > 0)
                {
                    objStreamFrameDatas._ptrVBuffer = new IntPtr(byte_ptrArray8DstDatas[(uint)2]);
                    objStreamFrameDatas._nStreamVWidth = int_array8DstLinesize[(uint)2];
                }

                LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog,
                   string.Format("SW Mode, w:{0} _ h:{1}", objStreamFrameDatas._nStreamWidth, objStreamFrameDatas._nStreamHeight),
                   string.Format("_ y:{0} _ u:{1} _ v:{2}", objStreamFrameDatas._nStreamY0Width, objStreamFrameDatas._nStreamUWidth, objStreamFrameDatas._nStreamVWidth));
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

        }
        /// <summary>
        /// Saves the current software frame as a picture at the requested path. The first call only
        /// creates the RGB context and returns without saving, so the picture comes from a later
        /// frame while the request is still set.
        /// </summary>
        private void SaveKeyframeToPic(int nWidth, int nHeight)
        {
            bool bIsSaveOneKeyFrameSuccess = false;
            bool bIsPictureQuery = false;
            Bitmap objBitmap = null;
            try
            {
                // 放在需要捕获时再初始化RGB编解码器；同时注意wid，hei参数一致，否则调试需重启程序，影响较大

                if (_pRGBCodecContext == null)
                {
                    if (!InitSoftCodecContextInLock(CyvaRia.Defines.SoftDecInitType.CaptureSnapshot, nWidth, nHeight, nWidth, nHeight))
                    {
                        LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] init-CaptureSnapshot failed");
                    }
                    return;
                }

                // Returning before bIsPictureQuery is set leaves the request pending, so a later
                // frame can try again.
                if (_pReceivedFrame == null
                    || _pReceivedFrame->width <= 0
                    || _pReceivedFrame->height <= 0)
                {
                    return;
                }

                if (!_objPlayerExCmdParams.bIsSaveOneKeyFrameToPic
                    || StringHelper.IsEmpty(ref _objPlayerExCmdParams.sPicName))
                {
                    return;
                }

                // From here on, the finally block clears the request whether the save succeeds,
                // fails or throws.
                bIsPictureQuery = true;

                // Converts into _dstData, whose planes point into _ptrDecodedBufferToCapture; the
                // slice height comes from the RGB context.
                ffmpeg.sws_scale(_objSwsContextToCapture, _pReceivedFrame->data, _pReceivedFrame->linesize, 0, _pRGBCodecContext->height,
                    _dstData, _dstLineSize);

                // The Bitmap uses the capture buffer as its pixels and is disposed in finally;
                // disposing it does not free that unmanaged buffer.
                objBitmap = new Bitmap(nWidth, nHeight, _dstLineSize[0], System.Drawing.Imaging.PixelFormat.Format24bppRgb,
                    _ptrDecodedBufferToCapture);
                objBitmap.Save(_objPlayerExCmdParams.sPicName);
                bIsSaveOneKeyFrameSuccess = File.Exists(_objPlayerExCmdParams.sPicName);
                if (bIsSaveOneKeyFrameSuccess &&
                    _objPlayerExCmdParams.sThumbnailName != null && _objPlayerExCmdParams.sThumbnailName.Length > 0)
                {
                    // The thumbnail is a copy of the full picture and overwrites any existing
                    // file.
                    File.Copy(_objPlayerExCmdParams.sPicName, _objPlayerExCmdParams.sThumbnailName, true);
                }
                // The notification is sent even when File.Exists reported the picture missing.
                NotifyCaptureStreamSuccess();
                return;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            finally
            {
                try
                {
                    if (bIsSaveOneKeyFrameSuccess || bIsPictureQuery)
                    {
                        if (_objPlayerExCmdParams != null)
                        {
                            _objPlayerExCmdParams.bIsSaveOneKeyFrameToPic = false;
                        }
                    }
                    if (objBitmap != null)
                    {
                        objBitmap.Dispose();
                    }
                }
                catch (Exception objEx)
                {
                    ExceptionHelper.ExceptionParser(false, ref objEx);
                }
            }
        }

        /// <summary>
        /// Refreshes the device info by its unique key, then raises the static snapshot callback,
        /// which every instance shares, with this converter's device info and command params.
        /// </summary>
        private void NotifyCaptureStreamSuccess()
        {
            try
            {
                if (_objDevInfoInPlayer == null)
                {
                    return;
                }
                DeviceInfosModule.UpdateIfUniqueKeyChanged(
            _objDevInfoInPlayer.GetDevKeysInPlayer()?._sDevUniqueKey, ref _objDevInfoInPlayer);
                HandleNotifySnapShotFun?.Invoke(_objDevInfoInPlayer, ref _objPlayerExCmdParams);
                return;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
    }
}

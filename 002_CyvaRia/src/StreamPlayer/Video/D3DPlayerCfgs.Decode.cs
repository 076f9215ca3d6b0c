/*
 * Decodes one coded video frame for the Direct3D player and prepares the render target for it. The
 * decoder is rebuilt when it is not yet set up or when the incoming codec differs from the one it
 * was built for. The frame bytes are then pinned and handed to the decoder, and the decoded size
 * sets up the image surface. The out values tell the caller whether to draw a hardware surface or
 * the YUV planes left in _objStreamFrameDatas.
 */
using System;
using FFmpeg.AutoGen;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.StreamPlayer.Video
{
    /// <summary>
    /// The decode step of a video frame, run while DoFFmpegDecodeND3DPlayUsingLock holds the
    /// decoder's read lock.
    /// </summary>
    internal partial class D3DPlayerCfgs
    {
        /// <summary>
        /// Builds the decoder for the frame size on first use, decodes the frame and sets up the
        /// image surface for the decoded size. A hardware-decoded frame hands back its surface
        /// (bIsRenderBufferNotYUV); a software one leaves its planes in _objStreamFrameDatas.
        /// </summary>
        private unsafe bool DoFFmpegDecodeND3DPlayInLock(bool bIsLiveNotPlayback, AVCodecID nSourceAVCodecId, in ALVOVIA_FRAME* pFrame,
            ref byte[] byteFrameData, out bool bIsNeedRecreateDecoder, out bool bIsRenderBufferNotYUV, out int nDstRenderWidth,
            out int nDstRenderHeight, out IntPtr pDstRenderBuff)
        {
            // All outputs are set first, so every early return and the exception path leave them
            // meaning "nothing to render".
            bIsNeedRecreateDecoder = false;
            bIsRenderBufferNotYUV = false;
            nDstRenderWidth = 0;
            nDstRenderHeight = 0;
            pDstRenderBuff = IntPtr.Zero;
            try
            {
                if (_objFFmpegDecoder == null || pFrame == null || byteFrameData == null || byteFrameData.Length == 0)
                {
                    return false;
                }

                int nWidth = (int)pFrame->media.video.w;
                int nHeight = (int)pFrame->media.video.h;
                // Clamped to at least 1 so the divisions below never divide by zero. For example,
                // a 1920x1080 frame with ratio 2 asks for a 960x540 render scale, and ratio 1
                // turns render scaling off.
                int nRatio = Math.Max(1, _nRenderScaleRatio);
                // Comparing the codec id rebuilds the decoder when a stream switches codec during
                // play, not only on first use.
                if (!_objFFmpegDecoder.IsInited() || nSourceAVCodecId != _objFFmpegDecoder._nSourceAVCodecId)
                {
                    if (!_objFFmpegDecoder.InitDecoderRelated(nWidth, nHeight, nRatio > 1, nWidth / nRatio, nHeight / nRatio, nSourceAVCodecId,
                        in _objD3DImageSource, out bIsNeedRecreateDecoder))
                    {
                        return false;
                    }
                }

                bool bIsDecoded;
                bool bIsHardwareDecodeMode;
                string sErrorCodeLine;
                // The array is pinned only for the decode call, and the callee receives the
                // address of the local pointer rather than the pointer itself.
                fixed (byte* pData = byteFrameData)
                {
                    char* pCodedData = (char*)pData;
                    bIsDecoded = _objFFmpegDecoder.StreamToYUVUsingLock(pFrame->iKey != 0, nRatio > 1, &pCodedData, (uint)byteFrameData.Length,
                        ref byteFrameData, ref _objStreamFrameDatas, out bIsHardwareDecodeMode, out sErrorCodeLine);
                }

                if (!bIsDecoded)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "FFmpeg decode failed:", sErrorCodeLine, bIsLiveNotPlayback);
                    return false;
                }

                // Falls back to the frame header's size when the decoder reports no size of its
                // own.
                nDstRenderWidth = _objStreamFrameDatas._nStreamWidth > 0 ? _objStreamFrameDatas._nStreamWidth : nWidth;
                nDstRenderHeight = _objStreamFrameDatas._nStreamHeight > 0 ? _objStreamFrameDatas._nStreamHeight : nHeight;
                bIsRenderBufferNotYUV = bIsHardwareDecodeMode;
                // A software frame gives no buffer pointer; its planes are read from
                // _objStreamFrameDatas instead.
                pDstRenderBuff = bIsHardwareDecodeMode ? _objStreamFrameDatas._ptrHardwareDecodeSurface : IntPtr.Zero;
                return InitD3DSetupConfigs(bIsHardwareDecodeMode, nDstRenderWidth, nDstRenderHeight);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }
    }
}

/*
 * Sets up the software decoding path and releases hardware decoder resources.
 * SetupSoftwareDecoding builds the stream codec context, plus the render-scale context when asked,
 * through the locking initialiser. It then marks software decoding as set up, so later calls
 * return at once.
 */
using System;
using FFmpeg.AutoGen;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CyvaRia;
using CyvaRia.Defines;
using Renderer.Core;

namespace CyvaRia.StreamPlayer.Video
{
    public unsafe partial class FFmpegConverters : IDisposable
    {
        /// <summary>
        /// Frees the hardware codec context and the device buffer reference. Each helper sets its
        /// field to null, so calling this again does nothing more.
        /// </summary>
        private void ReleaseHardwareCodexSource()
        {
            try
            {
                ReleaseAVCodecContext(ref _pHWCodecContext);
                ReleaseAVBufferRef(ref _pHwDeviceCtx);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }

        private bool SetupSoftwareDecoding(int nWidth, int nHeight, bool bIsUseRenderScale,
            int nRenderScaleWidth, int nRenderScaleHeight)
        {
            bool bRet = false;
            try
            {
                if (_bIsSoftDecoderInited)
                {
                    bRet = true;
                    return bRet;
                }

                if (_bIsDestructorCalled)
                {
                    return bRet;
                }

                if (_objAVCodec == null)
                {
                    return bRet;
                }

                // The stream codec context is required; if it fails, _bIsSoftDecoderInited stays
                // false and a later call tries again.
                if (!InitSoftCodecContextUsingLock(CyvaRia.Defines.SoftDecInitType.StreamCodec, nWidth, nHeight, nRenderScaleWidth, nRenderScaleHeight))
                {
                    LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] init-StreamCodec failed");
                    return false;
                }

                if (bIsUseRenderScale)
                {
                    // A render-scale failure is only logged. Setup still succeeds, and
                    // SWDecodeFrame then hands over frames at the decoded size.
                    if (!InitSoftCodecContextUsingLock(CyvaRia.Defines.SoftDecInitType.ScaleRenderStream, nWidth, nHeight, nRenderScaleWidth, nRenderScaleHeight))
                    {
                        LogHelper.WriteDebugLog(1, LogWriteFilter._nFFmpegAndD3DDebugLog, "D3D FFmpeg [1] init-ScaleRenderStream failed");
                    }
                }

                _bIsSoftDecoderInited = bRet = true;
                LogHelper.WriteLog("FFmpegConverters use soft codec:" + DecodeRelatedConfigs._nFFmpegDstSoftCodecType.ToString());
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
            return bRet;
        }

        private void InitAVCodecContextConfig(bool bIsRenderCodecContext, AVCodecContext* pAVCodecContext)
        {
            try
            {
                // With thread_type 0, neither frame nor slice threading is enabled, so
                // thread_count has no effect. Frame threading would hold back several frames of
                // output.
                pAVCodecContext->thread_count = 0;//the number of threads to use that affects the delay
                pAVCodecContext->thread_type = 0;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
    }
}

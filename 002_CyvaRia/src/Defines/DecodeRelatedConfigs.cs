/*
 * Holds the decode settings: compile-time switches for raw-stream capture, hardware decode and
 * decoder thread counts, plus static fields for the decoded pixel format. The static constructor
 * fills those fields by probing the renderer. RefreshSoftwareCodecType turns the renderer's
 * reported software frame format into a matching FFmpeg pixel format and an SDK decode format, and
 * it can be called again later to probe once more. Small data holders for audio buffers, playback
 * frames and live-window keys sit beside it.
 */
namespace CyvaRia.Defines
{
    using System;
    using FFmpeg.AutoGen;
    using CynoNia.Defines;
    using CynoNia.Model.Wins;
    using CynoNia.SDK;
    using Renderer.Core;


    /// <summary>
    /// 解码相关的配置。
    /// </summary>
    public class DecodeRelatedConfigs
    {
        //////////////////////////////////////////////////////////////////////////
        //
        //根据实际需要，调节以下两个配置。
        //
        public const bool _bIsGetRawStreamAtPlayback = true;                 // 是否获取原始流数据用于单步回放，否则仅从内部解码器获取画面。
        public const bool _bIsGetRawStreamAtLive = true;                    // 是否获取原始流数据用于解码显示。
        //////////////////////////////////////////////////////////////////////////

        //////////////////////////////////////////////////////////////////////////
        //
        //根据实际需要，调节下面配置。
        //
        public const bool _bIsTryHardWareDecode = true;                        // 是否尝试硬解码。
        public const int _nPicDecoderThreadCount = 1;                // 抓拍图片解码线程数量。
        public const int _nRenderDecoderThreadCount = 1;            // 视频流解码线程数量。
        //////////////////////////////////////////////////////////////////////////


        /// <summary>
        /// 静态构造函数：首次使用本类型时执行一次，刷新软解码格式。
        /// </summary>
        static DecodeRelatedConfigs()
        {
            // Get Software decode Format
            try
            {
                // Exceptions are passed to ExceptionParser rather than allowed to escape. An
                // exception that leaves a static constructor makes the type throw
                // TypeInitializationException on every later use in the process.
                RefreshSoftwareCodecType();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Probes the renderer again and rewrites the frame format, FFmpeg format and SDK format
        /// together. It is public, so callers can probe again after the static constructor has run.
        /// </summary>
        public static void RefreshSoftwareCodecType()
        {
            try
            {
                // Get Software decode Format
                _nDstFrameFormat = SharpD3DImageSourceEx.CheckValidableSoftwareFormat();
                // Each supported packed or semi-planar format maps to the same layout in both
                // libraries. For example, YUY2 becomes AV_PIX_FMT_YUYV422 together with the SDK's
                // YUYV422 value.
                switch (_nDstFrameFormat)
                {
                    case FrameFormat.NV12:
                        {
                            _nFFmpegDstSoftCodecType = AVPixelFormat.AV_PIX_FMT_NV12;
                            _nSDKDstCodecType = ALVOVIA_DECODE_FORMAT.ALVOVIA_DECODE_NV12;
                        }
                        break;
                    case FrameFormat.YUY2:
                        {
                            _nFFmpegDstSoftCodecType = AVPixelFormat.AV_PIX_FMT_YUYV422;
                            _nSDKDstCodecType = ALVOVIA_DECODE_FORMAT.ALVOVIA_DECODE_YUYV422;
                        }
                        break;
                    case FrameFormat.UYVY:
                        {
                            _nFFmpegDstSoftCodecType = AVPixelFormat.AV_PIX_FMT_UYVY422;
                            _nSDKDstCodecType = ALVOVIA_DECODE_FORMAT.ALVOVIA_DECODE_UYVY422;
                        }
                        break;
                    // Every other reported format, including YV12 itself, falls here, and FFmpeg
                    // is set to output planar YUV420P.
                    default:
                        _nDstFrameFormat = FrameFormat.YV12;
                        _nFFmpegDstSoftCodecType = AVPixelFormat.AV_PIX_FMT_YUV420P;
                        _nSDKDstCodecType = ALVOVIA_DECODE_FORMAT.ALVOVIA_DECODE_NV12;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        
        #region Resource Convert 资源转换配置。
        // 解码后数据的格式。
        public static AVPixelFormat _nFFmpegDstSoftCodecType { get; set; }
        /// <summary>
        /// Static field initializers run before the static constructor body, so the probe result
        /// replaces this NV12 starting value.
        /// </summary>
        public static ALVOVIA_DECODE_FORMAT _nSDKDstCodecType = ALVOVIA_DECODE_FORMAT.ALVOVIA_DECODE_NV12;                     // IVY 变量
        public static FrameFormat _nDstFrameFormat { get; set; }
        #endregion Resource Convert 资源转换配置。


        public static ALVOVIA_STREAM_FMT _nDevStreamFmtInUse = ALVOVIA_STREAM_FMT.ALVOVIA_STREAM_MAX; // 初始化为一个非常规的值。
        public const int AV_CODEC_HW_CONFIG_METHOD_HW_DEVICE_CTX = 0x01;
        /// <summary>
        /// Bit flags kept as plain int constants; 1 &lt;&lt; 14 evaluates to 16384, a single bit
        /// that can be combined with other flags by OR.
        /// </summary>
        public const int CODEC_FLAG_EMU_EDGE = (1 << 14);
        public const AVPixelFormat _nRGBAVPixelFormat = AVPixelFormat.AV_PIX_FMT_BGR24;               // FFMPeg 库 需要的一个固定的变量格式。
    }

    public class AudioParams
    {
        public uint _nVoiceLength;
        /// <summary>
        /// Each instance allocates its own 960-byte buffer. _nVoiceLength is a separate field, so
        /// the array length alone does not tell how many bytes hold data.
        /// </summary>
        public byte[] _byteVoiceData = new byte[960];
    }

    /// <summary>
    /// A plain holder for one playback unit: key, timestamp, tag, stream type and format, media
    /// info and payload bytes. It has no behavior.
    /// </summary>
    public class PlaybackAVData
    {
        public uint iKey;
        public ulong pts;
        public uint iFrameTag;
        public ALVOVIA_STREAM_TYPE type;
        public ALVOVIA_STREAM_FMT fmt;
        public FrameMedia media;
        public byte[] byteDatas;
    }

    public class LiveWndInfo
    {
        public DevKeysInPlayer objDevKeysInPlayer { get; set; }
    }
}

/*
 * Declares the fixed-layout structs and the command codes used to exchange audio, playback and
 * device data with native code. Pack = 1 removes padding so field offsets follow declaration order
 * byte for byte. FrameMedia lets one 16-byte block hold either video or audio frame details.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoNia.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_AUDIO_INFO
    {
        public UInt32 bitsPerSample;
        public UInt32 channels;
        public UInt32 sample;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_CLOSE_PLAY_BACK_ARGS_TYPE0
    {
        public Int32 openPlaybackArgsType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ALVOVIA_CLOSE_PLAY_BACK_ARGS_TYPE1
    {
        public Int32 openPlaybackArgsType;
    }

    public enum ALVOVIA_AUDIO_STREAM_TYPE
    {
        /// <summary>
        /// Implicit values: main is 0, sub is 1.
        /// </summary>
        ALVOVIA_MAIN_AUDIO_STREAM,
        ALVOVIA_SUB_AUDIO_STREAM,
    }
    public enum ALVOVIA_CMD
    {
        /// <summary>
        /// Values are explicit, so reordering members leaves each code unchanged.
        /// </summary>
        ALVOVIA_CMD_GET_DEV_INFO = 118,
        ALVOVIA_CMD_SET_DEV_NAME = 119,
        ALVOVIA_CMD_SET_FLIP_MIRROR = 120,
        ALVOVIA_CMD_GET_FLIP_MIRROR = 121,
        ALVOVIA_CMD_SET_COLOR = 122,
        ALVOVIA_CMD_GET_COLOR = 123,
        ALVOVIA_CMD_ADD_DEV = 124,
    }


    /// <summary>
    /// Both fields start at offset 0, so writing one overwrites the other. The audio layout fills
    /// 12 of the 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct FrameMedia
    {
        [FieldOffset(0)]
        public ALVOVIA_VIDEO_INFO video;
        [FieldOffset(0)]
        public ALVOVIA_AUDIO_INFO audio;
    }
}

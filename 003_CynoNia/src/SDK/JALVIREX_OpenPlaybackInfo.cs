/*
 * Playback file details packed with Pack = 1: six 4-byte fields make 24 bytes in this order with
 * no padding, so reordering or retyping a field changes the byte layout.
 */
using System.Runtime.InteropServices;

namespace CynoNia.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JALVIREX_OpenPlaybackInfo
    {
        public int videoWidth;/**< 录像的宽*/
        public int videoHeight;/**< 录像的高*/
        public uint totalFrame;/**< 文件总的视频帧数*/
        public uint totalTime;/**< 录像时间长度，秒为单位*/
        public int streamFmt;/**< 流格式，0=H264编码，1=MJPEG编码，2=JPEG4编码*/
        public int hasAudio;/**< 文件是否包含音频，1=包含*/
    };
}

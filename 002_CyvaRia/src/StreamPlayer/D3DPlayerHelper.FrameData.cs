using System;
using System.Runtime.InteropServices;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.StreamPlayer
{
    /// <summary>
    /// Access to the payload the SDK stores behind each frame header.
    /// </summary>
    public partial class D3DPlayerHelper
    {
        /// <summary>
        /// Copies the frame's coded data (the len bytes after the ALVOVIA_FRAME header); false,
        /// with an empty array, when the frame carries none.
        /// </summary>
        private unsafe bool TranslateSDKFrameToData(bool bIsPlaybackFrame, in ALVOVIA_FRAME* pFrame, out byte[] byteFrameData)
        {
            byteFrameData = new byte[0];
            try
            {
                if (pFrame == null || pFrame->len <= 0)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, "Frame without data, playback:", bIsPlaybackFrame);
                    return false;
                }

                byteFrameData = new byte[pFrame->len];
                Marshal.Copy((IntPtr)((byte*)pFrame + sizeof(ALVOVIA_FRAME)), byteFrameData, 0, pFrame->len);
                return true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return false;
        }
    }
}

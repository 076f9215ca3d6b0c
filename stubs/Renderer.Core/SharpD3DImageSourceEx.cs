// Stand-in for the Direct3D renderer of Renderer.Core (not served as a package). It keeps the
// surface set-up the callers ask for and accepts frames, but draws nothing: Direct3D is not here.
using System;
using System.Windows;
using System.Windows.Interop;

namespace Renderer.Core
{
    /// <summary>
    /// Pixel formats the renderer takes for software-decoded frames.
    /// </summary>
    public enum FrameFormat
    {
        YV12 = 0,
        NV12 = 1,
        YUY2 = 2,
        UYVY = 3,
    }

    /// <summary>
    /// Image source the video frames are rendered to.
    /// </summary>
    public class SharpD3DImageSourceEx : D3DImage, IDisposable
    {
        #region Fields
        private readonly int _nAdapterIndex;
        private bool _bIsSurfaceReady;
        private bool _bIsDisposed;
        #endregion

        /// <summary>
        /// Creates the source on the given adapter (-1: default adapter).
        /// </summary>
        public SharpD3DImageSourceEx(int nAdapterIndex)
        {
            _nAdapterIndex = nAdapterIndex;
        }

        #region Methods
        /// <summary>
        /// The software frame format this renderer takes: YV12, which every adapter accepts.
        /// </summary>
        public static FrameFormat CheckValidableSoftwareFormat()
        {
            return FrameFormat.YV12;
        }

        /// <summary>
        /// Prepares a surface of the given size and format; false once disposed.
        /// </summary>
        public bool SetupSurface(bool bIsHardwareDecode, int nWidth, int nHeight, FrameFormat nFormat, out string sUnsupportedFlags)
        {
            sUnsupportedFlags = string.Empty;
            if (_bIsDisposed || nWidth <= 0 || nHeight <= 0)
            {
                sUnsupportedFlags = _bIsDisposed ? "disposed" : "size";
                return false;
            }

            _bIsSurfaceReady = true;
            return true;
        }

        /// <summary>
        /// Takes a hardware-decoded frame; true when a surface is set up.
        /// </summary>
        public bool Render(IntPtr pFrame)
        {
            return _bIsSurfaceReady && !_bIsDisposed && pFrame != IntPtr.Zero;
        }

        /// <summary>
        /// Takes a YUV frame for a view of the given size; true when a surface is set up.
        /// </summary>
        public bool RenderYUV<TFrameDatas>(bool bIsNewVideoStream, int nViewWidth, int nViewHeight, ref TFrameDatas objFrameDatas,
            ref int nBufferSize, ref int nLinesize)
        {
            return _bIsSurfaceReady && !_bIsDisposed && objFrameDatas != null;
        }

        /// <summary>
        /// Releases the surface.
        /// </summary>
        public void Dispose()
        {
            _bIsSurfaceReady = false;
            _bIsDisposed = true;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new SharpD3DImageSourceEx(_nAdapterIndex);
        }
        #endregion
    }
}

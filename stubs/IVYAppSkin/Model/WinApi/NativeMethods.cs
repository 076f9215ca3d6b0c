// Stand-in for IVYAppSkin's Win32 helpers (outside skin library): the message call the main window uses to be dragged.
using System;
using System.Runtime.InteropServices;

namespace IVYAppSkin.Model.WinApi
{
    /// <summary>
    /// user32 imports used by the skinned windows.
    /// </summary>
    public static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam);
    }

    /// <summary>
    /// Window message and hit-test values (winuser.h).
    /// </summary>
    public enum WindowProeFixedDefines
    {
        HTCAPTION = 0x0002,
        WM_NCLBUTTONDOWN = 0x00A1,
    }
}

/*
 * Byte-packed sequential structs that pass an image buffer pointer with its height and width to
 * native code and read back a count.
 */
using System;
using System.Runtime.InteropServices;

namespace EvraVia.SDK.XZLBikeUtils
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XZLEBIKE_INPUT
    {
        public IntPtr rgb;
        public Int32 img_h;
        public Int32 img_w;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XZLEBIKE_OUTPUT
    {
        public Int32 ebike_num;
    }

}

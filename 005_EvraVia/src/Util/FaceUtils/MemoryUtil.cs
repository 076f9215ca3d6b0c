using System;
using System.Runtime.InteropServices;
using CynoNia.Model.Wins;

namespace EvraVia.Util.FaceUtils
{
    /// <summary>
    /// Unmanaged memory the face engine reads and fills (Marshal's global heap).
    /// </summary>
    public static class MemoryUtil
    {
        #region Memory
        /// <summary>
        /// Allocates nLength bytes.
        /// </summary>
        public static IntPtr Malloc(int nLength)
        {
            return Marshal.AllocHGlobal(nLength);
        }

        /// <summary>
        /// Frees memory of Malloc; IntPtr.Zero is left alone.
        /// </summary>
        public static void Free(IntPtr ptrMemory)
        {
            try
            {
                if (ptrMemory != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrMemory);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Copies nLength bytes from arrSource into unmanaged memory.
        /// </summary>
        public static void Copy(byte[] arrSource, int nStartIndex, IntPtr ptrDestination, int nLength)
        {
            Marshal.Copy(arrSource, nStartIndex, ptrDestination, nLength);
        }

        /// <summary>
        /// Copies nLength bytes from unmanaged memory into arrDestination.
        /// </summary>
        public static void Copy(IntPtr ptrSource, byte[] arrDestination, int nStartIndex, int nLength)
        {
            Marshal.Copy(ptrSource, arrDestination, nStartIndex, nLength);
        }

        /// <summary>
        /// Reads a T at ptrSource.
        /// </summary>
        public static T PtrToStructure<T>(IntPtr ptrSource)
        {
            return Marshal.PtrToStructure<T>(ptrSource);
        }

        /// <summary>
        /// Writes objValue at ptrDestination.
        /// </summary>
        public static void StructureToPtr<T>(T objValue, IntPtr ptrDestination)
        {
            Marshal.StructureToPtr(objValue, ptrDestination, false);
        }

        /// <summary>
        /// Unmanaged size of T.
        /// </summary>
        public static int SizeOf<T>()
        {
            return Marshal.SizeOf<T>();
        }
        #endregion
    }
}

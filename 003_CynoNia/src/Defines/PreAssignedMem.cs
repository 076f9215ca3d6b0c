using System;
using System.Runtime.InteropServices;
using CynoNia.Model.Wins;

namespace CynoNia.Defines
{
    /// <summary>
    /// One frame buffer reserved once in unmanaged memory, so its address stays fixed while a
    /// player reads the frame through a pointer. Data longer than the buffer is cut to its size.
    /// </summary>
    public unsafe class PreAssignedMem : IDisposable
    {
        private IntPtr _ptrBuffer = IntPtr.Zero;
        private readonly int _nCapacity;
        private int _nDataLen;

        public PreAssignedMem(int nCapacity)
        {
            try
            {
                _nCapacity = nCapacity;
                _ptrBuffer = Marshal.AllocHGlobal(nCapacity);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Copies the received frame into the reserved buffer.
        /// </summary>
        public void LockUnsafeAddrOfPinnedArrayElement(ref byte[] byteDatas)
        {
            try
            {
                if (byteDatas == null || _ptrBuffer == IntPtr.Zero)
                {
                    return;
                }
                _nDataLen = Math.Min(byteDatas.Length, _nCapacity);
                Marshal.Copy(byteDatas, 0, _ptrBuffer, _nDataLen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Start of the reserved buffer.
        /// </summary>
        public void GetBufferPtr(ref char* pBuffer)
        {
            pBuffer = (char*)_ptrBuffer;
        }

        public void Dispose()
        {
            if (_ptrBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ptrBuffer);
                _ptrBuffer = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        ~PreAssignedMem()
        {
            if (_ptrBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ptrBuffer);
                _ptrBuffer = IntPtr.Zero;
            }
        }
    }
}

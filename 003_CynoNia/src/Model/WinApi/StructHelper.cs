/*
 * Moves data between managed arrays or objects and unmanaged memory for native calls.
 * BytesToIntPtrHelper copies a byte or char array into an HGlobal block in its constructor and
 * exposes the address through _ptrDstData. Only its finalizer frees that block, so the block stays
 * valid until the helper object is finalized. The static methods copy from a raw byte pointer into
 * a new array, serialize a marshalable object into bytes through a temporary HGlobal block, and
 * rebuild an object of a given type from a pinned byte array. Failures go to
 * ExceptionHelper.ExceptionParser and leave null or zero results instead of throwing.
 */
using CynoNia.Model.Wins;
using System;
using System.Runtime.InteropServices;

namespace CynoNia.Model.WinApi
{
    public class StructHelper
    {
        public class BytesToIntPtrHelper
        {
            /// <summary>
            /// Holds the address of the unmanaged copy, or IntPtr.Zero when the input was null or
            /// allocation failed. Native code may use it only while the helper stays reachable,
            /// since finalization frees it.
            /// </summary>
            public IntPtr _ptrDstData = IntPtr.Zero;
            public BytesToIntPtrHelper(ref byte[] bytesData)
            {
                try
                {
                    if (bytesData == null)
                    {
                        return;
                    }
                    ConvertBytesToIntPtr(ref bytesData);
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, exception);
                }
            }
            /// <summary>
            /// The char overload copies chars as two-byte units, and the allocation below is
            /// sized in bytes plus one.
            /// </summary>
            public BytesToIntPtrHelper(ref char[] bytesData)
            {
                try
                {
                    if (bytesData == null)
                    {
                        return;
                    }
                    ConvertCharsToIntPtr(ref bytesData);
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, exception);
                }
            }
            /// <summary>
            /// The zero check skips helpers that never allocated, and resetting the field after
            /// FreeHGlobal marks the block as released.
            /// </summary>
            ~BytesToIntPtrHelper()
            {
                try
                {
                    if (_ptrDstData == IntPtr.Zero)
                    {
                        return;
                    }
                    Marshal.FreeHGlobal(_ptrDstData);
                    _ptrDstData = IntPtr.Zero;
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, exception);
                }
            }
            private void ConvertCharsToIntPtr(ref char[] byteInput)
            {
                try
                {
                    int nLength = byteInput.Length;

                    // A second conversion on the same helper keeps the existing block and ignores
                    // the new input.
                    if (_ptrDstData != IntPtr.Zero)
                    {
                        return;
                    }

                    _ptrDstData = Marshal.AllocHGlobal(nLength * sizeof(char) + 1);

                    // This Marshal.Copy overload counts chars, so 3 chars write 6 of the 7
                    // allocated bytes and leave the last byte unwritten.
                    Marshal.Copy(byteInput, 0, _ptrDstData, nLength);
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, exception);
                }
            }

            private void ConvertBytesToIntPtr(ref byte[] byteInput)
            {
                try
                {
                    int nLength = byteInput.Length;

                    if (_ptrDstData != IntPtr.Zero)
                    {
                        return;
                    }

                    // For 10 input bytes 11 are allocated; the copy fills the first 10, and the
                    // extra byte is not written.
                    _ptrDstData = Marshal.AllocHGlobal(nLength + 1);

                    Marshal.Copy(byteInput, 0, _ptrDstData, nLength);
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, exception);
                }
            }
        }
        /// <summary>
        /// The caller must guarantee nLen readable bytes at pBuffer. A zero or negative length
        /// returns null rather than an empty array.
        /// </summary>
        public unsafe static byte[] BytePtrToBytes(byte* pBuffer, int nLen)
        {
            byte[] byteBuff = null;

            try
            {

                if (nLen <= 0)
                {
                    return byteBuff;
                }
                byteBuff = new byte[nLen];


                System.Runtime.InteropServices.Marshal.Copy((IntPtr)pBuffer, byteBuff, 0, nLen);

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }

            return byteBuff;
        }
        /// <summary>
        /// The buffer size comes from Marshal.SizeOf, which gives the marshaled layout rather than
        /// the managed one. A null object yields null.
        /// </summary>
        public static byte[] StructToBytes(object structObj)
        {
            byte[] bytes = null;

            try
            {
                if (structObj == null)
                {
                    return bytes;
                }

                int size = Marshal.SizeOf(structObj);
                IntPtr buffer = Marshal.AllocHGlobal(size);
                try
                {
                    Marshal.StructureToPtr(structObj, buffer, false);
                    bytes = new byte[size];
                    Marshal.Copy(buffer, bytes, 0, size);
                }
                finally
                {
                    // Freeing in finally means a failing StructureToPtr or Copy does not leak the
                    // temporary block. The caller receives only the managed copy.
                    Marshal.FreeHGlobal(buffer);
                }
            }

            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }

            return bytes;
        }
        /// <summary>
        /// Pinning keeps the array from moving while PtrToStructure reads it, so the array needs at
        /// least as many bytes as the marshaled size of nStructType. A null array or a failed read
        /// returns null.
        /// </summary>
        public static object BytesToStruct(ref byte[] byteParams, Type nStructType)
        {
            object obj1 = null;
            try
            {
                if (byteParams == null)
                {
                    return obj1;
                }

                GCHandle handle3 = GCHandle.Alloc(byteParams, GCHandleType.Pinned);
                if (!handle3.IsAllocated)
                {
                    return obj1;
                }
                try
                {
                    try
                    {
                        obj1 = Marshal.PtrToStructure(handle3.AddrOfPinnedObject(), nStructType);
                    }
                    catch (Exception exception)
                    {
                        ExceptionHelper.ExceptionParser(false, exception);
                    }
                }
                finally
                {
                    // Unpins even when the read failed, so the array is not left fixed in the
                    // heap.
                    if (handle3.IsAllocated)
                    {
                        handle3.Free();
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return obj1;
        }

    }
}

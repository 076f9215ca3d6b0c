using System;
using CynoNia.Model.Wins;

namespace CynoNia.Model.WinApi
{
    /// <summary>
    /// Reads and writes single bits of the device ability and linkage masks.
    /// </summary>
    public static class NumberHelper
    {
        /// <summary>
        /// True when bit nBitIndex (0 = lowest) of nValue is set.
        /// </summary>
        public static bool GetBitValue(int nValue, int nBitIndex)
        {
            try
            {
                return ((nValue >> nBitIndex) & 1) == 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// nValue with bit nBitIndex (0 = lowest) set or cleared.
        /// </summary>
        public static int SetBitValue(int nValue, int nBitIndex, bool bIsSet)
        {
            try
            {
                return bIsSet ? (nValue | (1 << nBitIndex)) : (nValue & ~(1 << nBitIndex));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nValue;
        }
    }
}

using System;
using System.Globalization;
using CynoNia.Model.Wins;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Checks of numbers typed as text into the device config table
    /// </summary>
    public class NumberHelper
    {
        #region Fields
        /// <summary>
        /// Value that stands for "use the device default"
        /// </summary>
        private const int _nDefaultValue = -1;
        #endregion

        #region Method
        /// <summary>
        /// True when the text is empty, -1 (default), or a whole number from nMinValue to nMaxValue
        /// </summary>
        public static bool CheckIntegerValidation(string sValue, int nMinValue, int nMaxValue)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sValue))
                {
                    return true;
                }
                if (!int.TryParse(sValue.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int nValue))
                {
                    return false;
                }
                return nValue == _nDefaultValue || (nValue >= nMinValue && nValue <= nMaxValue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using CynoNia.Model.Wins;

namespace WeltaRia.Defines
{
    /// <summary>
    /// One device model of a merchant in the TorroBex catalog
    /// </summary>
    public class TorroBexDeviceInfos
    {
        #region Fields
        private const char _cMapKeySeparator = '-';
        #endregion

        #region Properties
        public string Merchant { get; set; }
        public string DeviceBrand { get; set; }
        public string DeviceModal { get; set; }
        public string DeviceIOTModal { get; set; }
        public string DeviceName { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// Joins brand and model into one map key ("Brand-Model")
        /// </summary>
        public static string GetDeviceIOTModalMapKey(string sBrand, string sModel)
        {
            try
            {
                return string.Format("{0}{1}{2}", sBrand, _cMapKeySeparator, sModel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits a map key made by GetDeviceIOTModalMapKey at its first separator
        /// </summary>
        public static void SplitDeviceIOTModalMapKey(string sMapKey, out string sBrand, out string sModel)
        {
            sBrand = string.Empty;
            sModel = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(sMapKey))
                {
                    return;
                }
                int nIndex = sMapKey.IndexOf(_cMapKeySeparator);
                if (nIndex < 0)
                {
                    sModel = sMapKey;
                    return;
                }
                sBrand = sMapKey.Substring(0, nIndex);
                sModel = sMapKey.Substring(nIndex + 1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// A merchant of the TorroBex catalog and its device models
    /// </summary>
    public class TorroBexMerchantInfos
    {
        #region Properties
        public List<TorroBexDeviceInfos> DeviceInfos { get; set; } = new List<TorroBexDeviceInfos>();
        #endregion
    }
}

using CynoNia.DataCacheUtility;
using CynoNia.HttpForwardProxy;
using CynoNia.Models;
using CynoNia.Tools;
using CynoNia.WebBussiness;
using CynoNia.WebRequestUtility;
using WeltaRia.Model;
using WeltaRia.Models;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using Common.Models;
using CyvaRia.CommonFunction.HttpUpgrade.Context;
using CyvaRia.HttpUpgrade;
namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// Describes one device to check for firmware upgrades; every property is settable and none is
    /// validated here, so string fields may be null.
    /// </summary>
    public class DeviceUpgradeDetectInfos
    {
        public string ProductName { get; set; }
        public string DevMac { get; set; }
        public string HardwareVersion { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// No range check is applied to the channel number.
        /// </summary>
        public int Channel { get; set; }
    }
}

/*
 * Holds one device's product name, MAC, hardware and firmware versions and channel as settable
 * properties with no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public class DeviceUpgradeDetectInfos
    {
        public string ProductName { get; set; }
        public string DevMac { get; set; }
        public string HardwareVersion { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Nothing here checks or limits the channel's value.
        /// </summary>
        public int Channel { get; set; }
    }
}

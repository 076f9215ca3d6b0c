using System.Drawing.Printing;
using System.IO.Ports;
using System.Net.NetworkInformation;
using CyvaRia.SDKHelper.DevSDKManager;
using CynoNia;
using CynoNia.Defines;
using Newtonsoft.Json.Linq;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// Which search an NVR uses to find its attached IP cameras; each member's number is set
        /// explicitly.
        /// </summary>
        public enum SearchIPCInNVRType
        {
            JalvirexSearchIPC = 0,
            IVYSearchIPC = 1
        }
    }
}

using System.Drawing.Printing;
using System.IO.Ports;
using System.Net.NetworkInformation;
using CynoNia;
using CynoNia.Defines;
using Newtonsoft.Json.Linq;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// Which search an NVR uses to find its attached IP cameras; each member's number is set
        /// explicitly. The NSIT_* names are the same two values under the names AnalyzeIPCInfosInNVR reads.
        /// </summary>
        public enum SearchIPCInNVRType
        {
            JalvirexSearchIPC = 0,
            IVYSearchIPC = 1,
            NSIT_BECAUSE_OF_IPC = JalvirexSearchIPC,
            NSIT_BECAUSE_OF_NVR = IVYSearchIPC
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// DevSetNetworkBusiness
    /// </summary>
    public partial class DevSetNetworkBusiness
    {
    }
}

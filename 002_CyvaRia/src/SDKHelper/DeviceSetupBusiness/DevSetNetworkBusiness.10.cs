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
    /// DevSetNetworkBusiness
    /// </summary>
    public partial class DevSetNetworkBusiness
    {
    }
}

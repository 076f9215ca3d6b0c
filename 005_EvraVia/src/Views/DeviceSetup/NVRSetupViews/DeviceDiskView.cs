using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews
{
    /// <summary>
    /// Disk page slot of NVRSetupContentView.xaml (shown while the NVR page is NVRHardDisk).
    /// The recorder's disks are managed by DeviceManagerView's DiskManager panel, since
    /// NVRHardDisk lies in the NVRManager menu range; this page holds no controls of its own.
    /// Written from NVRSetupContentView.xaml, its only user.
    /// </summary>
    public class DeviceDiskView : UserControl
    {
    }
}

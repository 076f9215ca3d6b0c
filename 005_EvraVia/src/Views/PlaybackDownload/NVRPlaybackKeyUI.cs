using CynoNia.Defines;

namespace EvraVia.Views.PlaybackDownload
{
    /// <summary>
    /// One device of the download window's device list; properties, as the ComboBox binds them
    /// by DisplayMemberPath and SelectedValuePath.
    /// </summary>
    public class NVRPlaybackKeyUI
    {
        public string _sPlaybackKeyName { get; set; }

        public DeviceViewKeys _objDeviceViewKeys { get; set; }
    }
}

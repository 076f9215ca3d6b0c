namespace EvraVia.Views.PlaybackDevList
{
    /// <summary>
    /// One device of the file-style (SD card, cloud) playback device list; properties, as the
    /// ComboBox binds them by SelectedValuePath and DisplayMemberPath.
    /// </summary>
    public class FileStyleRecordDevKey
    {
        public int nIndex { get; set; }
        public string sDevUniqueKey { get; set; }
        public string sDevMac { get; set; }
        public string sDevShowName { get; set; }
        public string sDevOperateKey { get; set; }
    }
}

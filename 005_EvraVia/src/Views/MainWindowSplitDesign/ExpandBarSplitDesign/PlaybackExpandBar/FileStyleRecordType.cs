namespace EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar
{
    /// <summary>
    /// One entry of the SD card record type list (index and shown name); properties, as the
    /// ComboBox binds them by SelectedValuePath and DisplayMemberPath.
    /// </summary>
    public class FileStyleRecordType
    {
        public int nIndex { get; set; }
        public string sRecordTypeName { get; set; }
    }
}

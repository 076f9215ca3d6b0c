namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// One drawn detection zone of ZoneSelectStyle (a FreeBlockStyle's rectangle), in pixels of the
    /// zone picture: top-left (nXpos1, nYpos1) to bottom-right (nXpos2, nYpos2).
    /// </summary>
    public class ZoneArea
    {
        public int nSequence { get; set; }
        public int nXpos1 { get; set; }
        public int nYpos1 { get; set; }
        public int nXpos2 { get; set; }
        public int nYpos2 { get; set; }
    }
}

namespace WeltaRia.Defines
{
    /// <summary>
    /// Result code passed with a debug log line
    /// </summary>
    public enum DebugLogType
    {
        Info = 0,
    }
}

namespace CynoNia.SDK
{
    /// <summary>
    /// Which login handle a device command uses: the normal one (Final), the one for playing, or
    /// the one of the publish tool.
    /// </summary>
    public enum LoginMode
    {
        Final = 0,
        LoginForPlay = 1,
        LoginForPublish = 2,
        Live = 3,
        /// <summary>
        /// Publish login that needs the device's play login first.
        /// </summary>
        LoginForPlayPublish = 4,
    }

    /// <summary>
    /// Where a device keeps its recordings or snapshots.
    /// </summary>
    public enum RECORD_STORE_LOCATION_PATH
    {
        NONE = 0,
        SD = 1,
        FTP = 2,
        CLOUD = 3,
        RECORD_LOCATION_ALL = 4,
        RECORD_STORE_LOCATION_GLOBAL = 10,
        RECORD_STORE_LOCATION_IPC_PATH = 11,
        RECORD_STORE_LOCATION_DIY = 12,
    }
}

namespace CynoNia.Defines
{
    /// <summary>
    /// Connection state a device or playback window shows.
    /// </summary>
    public enum ConnectUIStatus
    {
        /// <summary>
        /// Nothing shown yet.
        /// </summary>
        CONN_UI_NORMAL = 0,
        CONNECTING,
        /// <summary>
        /// Online.
        /// </summary>
        CONNECTED,
        /// <summary>
        /// Offline: the connection failed.
        /// </summary>
        CONNECT_FAILED,
        /// <summary>
        /// Not connected (playback window before it opens).
        /// </summary>
        DISCONNECTED,
        /// <summary>
        /// A low-power device is dormant.
        /// </summary>
        Sleeping,
    }
}

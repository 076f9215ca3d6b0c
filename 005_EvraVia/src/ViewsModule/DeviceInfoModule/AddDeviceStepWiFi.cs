namespace EvraVia.ViewsModule.DeviceInfoModule
{
    /// <summary>
    /// Pages of the add-to-Wi-Fi wizard (AddDeviceModule._WiFiSetStep). The first page (the
    /// default value) reads the Wi-Fi form and draws the QR code; Next moves to the second.
    /// </summary>
    public enum AddDeviceStepWiFi
    {
        ManualConnectHotspot = 0,
        SelectWiFiUI = 1,
    }
}

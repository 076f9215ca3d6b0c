namespace CynoNia.Defines.DeviceDefines
{
    /// <summary>
    /// Battery state a low-power device reports (JSON).
    /// </summary>
    public class LowPowerDevBatteryQuantity
    {
        public int ischarge { get; set; }
        public int chargeType { get; set; }
        public int quantity { get; set; }
    }

    /// <summary>
    /// Publish configuration a device reports (JSON): model, OEM code and IoT product id.
    /// </summary>
    public class IVYPTZConfigParamEx
    {
        public string modelname { get; set; }
        public string oemcode { get; set; }
        public string iotProductId { get; set; }
    }
}

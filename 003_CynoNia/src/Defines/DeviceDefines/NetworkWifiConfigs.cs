/*
 * Holds Wi-Fi state for the settings view: the saved and newly tested SSIDs with the test result,
 * the chosen network's encryption, auth and mode codes, and one scanned network per WirelessInfos
 * entry, all as plain properties without validation.
 */
namespace CynoNia.Defines.DeviceDefines
{
    using Model.Wins;
    public class WiFiSwitchAnalysisInfo  
    {
        public bool _bNewWiFiTestResult { get; set; }
        public string _sLastSaveWiFiSSID { get; set; }
        public string _sNewTestWiFiSSID { get; set; }
    }

    public class NetworkWiFiConfigs 
    {
        public int _nWiFiEncryptType { get; set; }
        public int _nWiFiAuthMode { get; set; }
        public int _nMode { get; set; }

        public string _sWiFiSSID { get; set; }
        public string _sWiFiWPAExPassword { get; set; }
    }

    public class WirelessInfos
    {
        public int Sequence { get; set; }
        public bool IsEncryption { get; set; }
        public int Quality { get; set; }
        public int EncryptionType { get; set; }
        public string EncryptionTypeName { get; set; }
        public string SSID { get; set; }
    }

}

/*
 * Holds DDNS settings as plain settable properties with no validation or change notification; the
 * server is chosen by index, not by name.
 */
namespace CynoNia.Defines.DeviceDefines
{
    using Model.Wins;

    public class NetworkDDNSConfig 
    {
        public bool _bIsEnable { get; set; }
        public int _nPort { get; set; }
        public int _nDDNSServerIndex { get; set; }
        public string _sHostName { get; set; }
        public string _sUserName { get; set; }
        public string _sPassword { get; set; }
    }
}

/*
 * Carries P2P settings: an enable switch, a port and a server type code, all unvalidated.
 */
namespace CynoNia.Defines.DeviceDefines
{
    using Model.Wins;

  


    public class NetworkP2PConfigs
    {
        public bool _bIsEnableP2P { get; set; }
        public int _nP2PPort { get; set; }
        public int _nP2PServerType { get; set; }
    }
}

/*
 * Holds FTP client settings as plain properties: a save flag beside the server address, port, mode
 * and login.
 */
namespace CynoNia.Defines.DeviceDefines
{
    using Model.Wins;

  

    public class NetworkFtpConfigs 
    {
        public bool _bIsSaveNotTestClick { get; set; }
        public int _nFTPPort { get; set; }
        public int _nFTPMode { get; set; }
        public string _sFTPUser { get; set; }
        public string _sFTPPassword { get; set; }
        public string _sFTPAddress { get; set; }
    }
}

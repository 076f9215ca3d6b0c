/*
 * Holds an IVYWebGotoStep value together with a device's unique key, MAC and name as settable
 * properties, with no logic of its own.
 */
using CyvaRia.Protocol.Defines;

namespace EvraVia.Model.VMSHelper
{
    public class IVYWebGotoParamEx
    {
        #region 成员
        public IVYWebGotoStep _nGotoStep { get; set; }
        public string _sDevUniqueKey { get; set; }
        public string _sDevMac { get; set; }
        public string _sDevName { get; set; }
        #endregion
    }
}

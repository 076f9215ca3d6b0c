using CynoNia.SDK;
using CyvaRia.SDKHelper;

namespace VMS.Tests.EvraVia
{
    /// <summary>
    /// The camera stand-in (127.0.0.1:18800, admin / cam-pass-1) as an IP camera the client holds.
    /// </summary>
    internal static class StandInCameraDevice
    {
        /// <summary>
        /// Adds it under the UID given (DeviceInfosModule.AddOneDevice) and returns its key.
        /// </summary>
        public static string Add(string sUid)
        {
            DevBaseInfos objBaseInfos = new DevBaseInfos();
            objBaseInfos._objInfoInDb.DevType = (uint)SDKDefinedDevType.ALVOVIA_DEV_IPC;
            objBaseInfos.SetDeviceUid(sUid);
            objBaseInfos._objInfoInDb.IP = "127.0.0.1";
            objBaseInfos._objInfoInDb.Port = 18800;
            objBaseInfos._objInfoInDb.User = "admin";
            objBaseInfos._objInfoInDb.Password = "cam-pass-1";
            objBaseInfos.GenKeyForSearchDevFunOnly();
            DeviceAbilities objAbilities = new DeviceAbilities();
            bool bIsDST = false;
            return DeviceInfosModule.AddOneDevice(false, true, ref objBaseInfos, ref objAbilities, ref bIsDST)._objBaseInfos._objInfoInDb.DevMapUniqueKey;
        }
    }
}

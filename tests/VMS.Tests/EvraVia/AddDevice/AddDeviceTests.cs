using CynoNia.Defines;
using CynoNia.SDK;
using CyvaRia.SDKHelper;
using EvraVia.Model;
using EvraVia.Model.Database;
using Xunit;

namespace VMS.Tests.EvraVia.AddDevice
{
    /// <summary>
    /// Adding a device, after the SDK login: AddDevContentView.HandleGenDevToAddedList hands the device to
    /// DeviceInfosModule.AddOneDevice, VMSExpandBarView picks it up through HasNewDevice and
    /// GenerateNewAddedDeviceToUISync stores it through DevDatabaseManager (local account).
    /// </summary>
    public class AddDeviceTests
    {
        [Fact]
        public void DeviceAddedFromTheAddViewReachesTheDeviceListAndTheLocalDatabase()
        {
            using (new ScratchClientFolder("vms-adddev"))
            {
                try
                {
                    VMSDbManager.CheckInit();
                    VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;

                    // As HandleManualAddDevice fills it for a UID entered by hand.
                    DevBaseInfos objBaseInfos = new DevBaseInfos();
                    objBaseInfos._objInfoInDb.DevType = (uint)SDKDefinedDevType.ALVOVIA_DEV_IPC;
                    objBaseInfos.SetDeviceUid("LOCALCAM000000000005");
                    objBaseInfos._objInfoInDb.User = "admin";
                    objBaseInfos._objInfoInDb.Password = "cam-pass-5";
                    objBaseInfos.GenKeyForSearchDevFunOnly();
                    DeviceAbilities objAbilities = new DeviceAbilities();
                    bool bIsDSTSupported = false;

                    DeviceInfo objDeviceInfo = DeviceInfosModule.AddOneDevice(true, true, ref objBaseInfos, ref objAbilities, ref bIsDSTSupported);
                    string sPlayKey = string.Empty;
                    string sNewKey = DeviceInfosModule.HasNewDevice(ref sPlayKey);

                    Assert.False(string.IsNullOrEmpty(objBaseInfos._objInfoInDb.DevMapUniqueKey));
                    Assert.Equal(objBaseInfos._objInfoInDb.DevMapUniqueKey, sNewKey);
                    Assert.Same(objDeviceInfo, DeviceInfosModule.FindDevice(sNewKey));
                    // Added once: a second add of the same UID hands back the cached device.
                    DevBaseInfos objAgain = new DevBaseInfos();
                    objAgain.SetDeviceUid("LOCALCAM000000000005");
                    Assert.Same(objDeviceInfo, DeviceInfosModule.AddOneDevice(true, true, ref objAgain, ref objAbilities, ref bIsDSTSupported));

                    Assert.True(DevDatabaseManager.InsertNUpdateDeviceRecords(true, false, ref objDeviceInfo._objBaseInfos, ""));
                    Assert.Contains(DevDatabaseManager.GetDeviceRecords(), o => o.Uid == "LOCALCAM000000000005" && o.Password == "cam-pass-5");
                }
                finally
                {
                    DeviceInfosModule.ClearOwnedDevList();
                }
            }
        }

        /// <summary>
        /// The type a LAN search row brings (FindLocalDevice) or the test login reads sets the
        /// device's SDK family, which picks the login and setup paths.
        /// </summary>
        [Fact]
        public void DeviceTypeFromTheSearchSetsItsSdkFamily()
        {
            DevBaseInfos objBaseInfos = new DevBaseInfos();
            objBaseInfos.RefreshDeviceType((uint)SDKDefinedDevType.ALVOVIA_DEV_IPC);
            Assert.Equal(SDKDefinedDevType.ALVOVIA_DEV_IPC, objBaseInfos._objDevFlagsFromVMS._nSDKDefinedDevType);
            Assert.Equal(DevSDKType.IVYDev, objBaseInfos._objDevFlagsFromVMS._nDevSDKType);
        }
    }
}

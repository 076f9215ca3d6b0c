using System.Linq;
using CynoNia.Defines;
using CynoNia.SDK;
using CyvaRia.SDKHelper;
using EvraVia.Model;
using EvraVia.Model.Database;
using Xunit;

namespace VMS.Tests.EvraVia.DeviceTiles
{
    /// <summary>
    /// Job 7, change login on a device tile: after the test login, CreateAccountView (or the login
    /// check) hands the new account to DeviceInfosModule.FindNModifyDevice, and the client's store
    /// (VMSSdkHelper.HandleUpdateDevInfoToDb -> DevDatabaseManager) rewrites the device's one record.
    /// </summary>
    public class DeviceTilesTests
    {
        [Fact]
        public void ChangedLoginReachesTheCachedDeviceAndRewritesItsOneRecord()
        {
            using (new ScratchClientFolder("vms-devtile"))
            {
                try
                {
                    VMSDbManager.CheckInit();
                    VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;
                    DevBaseInfos objBaseInfos = new DevBaseInfos();
                    objBaseInfos._objInfoInDb.DevType = (uint)SDKDefinedDevType.ALVOVIA_DEV_IPC;
                    objBaseInfos.SetDeviceUid("LOCALCAM000000000007");
                    objBaseInfos._objInfoInDb.User = "admin";
                    objBaseInfos._objInfoInDb.Password = "old-pass-7";
                    objBaseInfos.GenKeyForSearchDevFunOnly();
                    DeviceAbilities objAbilities = new DeviceAbilities();
                    bool bIsDSTSupported = false;
                    DeviceInfo objDeviceInfo = DeviceInfosModule.AddOneDevice(false, true, ref objBaseInfos, ref objAbilities, ref bIsDSTSupported);
                    Assert.True(DevDatabaseManager.InsertNUpdateDeviceRecords(false, false, ref objDeviceInfo._objBaseInfos, ""));

                    // The tile's dialog holds its own copy of the device's infos (same key).
                    DevBaseInfos objFromDialog = new DevBaseInfos();
                    objFromDialog._objInfoInDb.DevMapUniqueKey = objBaseInfos._objInfoInDb.DevMapUniqueKey;
                    DeviceInfosModule.FindNModifyDevice(false, ref objFromDialog, "keeper", "new-pass-7");
                    Assert.Same(objDeviceInfo._objBaseInfos, objFromDialog);
                    Assert.True(DevDatabaseManager.InsertNUpdateDeviceRecords(false, false, ref objFromDialog, ""));

                    var listRecords = DevDatabaseManager.GetDeviceRecords().Where(o => o.Uid == "LOCALCAM000000000007").ToList();
                    Assert.Single(listRecords);
                    Assert.Equal("keeper", listRecords[0].User);
                    Assert.Equal("new-pass-7", listRecords[0].Password);
                }
                finally
                {
                    DeviceInfosModule.ClearOwnedDevList();
                }
            }
        }
    }
}

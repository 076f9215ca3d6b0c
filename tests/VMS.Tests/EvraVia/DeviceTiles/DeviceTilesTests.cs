using System;
using System.IO;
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
    /// Change login on a device tile: after the test login, CreateAccountView (or the login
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

        /// <summary>
        /// Points the camera stand-in at a new settings file, one camera at 127.0.0.1:18800 (user
        /// admin, no UID: only its address answers), and GlobalDefines._sAppPath at VMSClient.exe's folder.
        /// </summary>
        private static string UseCamera(string sPassword)
        {
            string sSettingsFile = Path.Combine(Path.GetTempPath(), "vms-devtile-camera-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(sSettingsFile, "{ \"address\": \"127.0.0.1\", \"port\": 18800, \"user\": \"admin\", \"password\": \"" + sPassword + "\" }");
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", sSettingsFile);
            GlobalDefines._sAppPath = Path.GetDirectoryName(typeof(DeviceTilesTests).Assembly.Location) + Path.DirectorySeparatorChar;
            return sSettingsFile;
        }

        /// <summary>
        /// The camera as the add view fills a LAN entry: its address, MAC and account, no UID.
        /// </summary>
        private static DevBaseInfos CameraByAddress(string sMac, string sPassword)
        {
            DevBaseInfos objBaseInfos = new DevBaseInfos();
            objBaseInfos._objInfoInDb.DevType = (uint)SDKDefinedDevType.ALVOVIA_DEV_IPC;
            objBaseInfos._objInfoInDb.IP = "127.0.0.1";
            objBaseInfos._objInfoInDb.Port = 18800;
            objBaseInfos._objInfoInDb.Mac = sMac;
            objBaseInfos._objInfoInDb.User = "admin";
            objBaseInfos._objInfoInDb.Password = sPassword;
            objBaseInfos.GenKeyForSearchDevFunOnly();
            return objBaseInfos;
        }

        private static void DropCamera(string sSettingsFile)
        {
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", null);
            File.Delete(sSettingsFile);
        }

        /// <summary>
        /// Reconnect (DeviceInfoManager.LogoutDevice, then a new login): the logout clears
        /// what the last login learnt, so the next one reads the privilege again and an upgrade
        /// is not taken as done from an earlier one.
        /// </summary>
        [Fact]
        public void LogoutClearsWhatTheLastLoginLearnt()
        {
            try
            {
                DevBaseInfos objBaseInfos = CameraByAddress("02:00:00:00:00:47", "cam-pass-1");
                DeviceAbilities objAbilities = new DeviceAbilities();
                bool bIsDSTSupported = false;
                DeviceInfo objDeviceInfo = DeviceInfosModule.AddOneDevice(false, false, ref objBaseInfos, ref objAbilities, ref bIsDSTSupported);
                DevFlagsFromVMS objFlags = objDeviceInfo._objBaseInfos._objDevFlagsFromVMS;
                objFlags._bHasGetPrivilege = true;
                objFlags._bIsNewDeviceVersionUpgraded = true;

                DeviceInfoManager.LogoutDevice(LoginMode.Final, objBaseInfos._objInfoInDb.DevMapUniqueKey);

                Assert.True(objFlags._bIsLogout);
                Assert.False(objFlags._bHasGetPrivilege);
                Assert.False(objFlags._bIsNewDeviceVersionUpgraded);
            }
            finally
            {
                DeviceInfosModule.ClearOwnedDevList();
            }
        }

        /// <summary>
        /// Change login at a default account (CreateAccountView, through the VMSClient child):
        /// after a try that failed other than by the account, the retry logs in anew and reaches
        /// the camera again (which has no account change: -9 both times).
        /// </summary>
        [Fact]
        public void AccountCreationRetryLogsInAnewAfterAFailedTry()
        {
            string sSettingsFile = UseCamera("");
            try
            {
                DevBaseInfos objBaseInfos = CameraByAddress("02:00:00:00:00:27", "");

                int nFirst = DeviceInfoManager.TestCreateAccountAtReset(ref objBaseInfos, "admin", "new-pass-7", out bool bIsNeedRetry);
                Assert.True(bIsNeedRetry);
                Assert.Equal((int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT, nFirst);
                Assert.Equal(nFirst, DeviceInfoManager.TestCreateAccountAtReset(ref objBaseInfos, "admin", "new-pass-7", out bIsNeedRetry));
            }
            finally
            {
                DropCamera(sSettingsFile);
            }
        }

        /// <summary>
        /// A tile whose camera refuses its password: the tile's login leaves the result that
        /// DeviceInfoWnd.GuardianTasks reads as "change password" (3), and the add view as "ask for the account".
        /// </summary>
        [Fact]
        public void TileLoginWithAWrongPasswordLeavesTheResultTheViewsAskForANewOneOn()
        {
            string sSettingsFile = UseCamera("cam-pass-1");
            try
            {
                DevBaseInfos objBaseInfos = CameraByAddress("02:00:00:00:00:37", "wrong-pass");
                DeviceAbilities objAbilities = new DeviceAbilities();
                bool bIsDSTSupported = false;
                DeviceInfo objDeviceInfo = DeviceInfosModule.AddOneDevice(false, false, ref objBaseInfos, ref objAbilities, ref bIsDSTSupported);

                DateTime objRefreshTime = DateTime.MinValue;
                Assert.False(DeviceInfoManager.CheckIsLoginedByIntervalRefresh(objBaseInfos._objInfoInDb.DevMapUniqueKey, ref objRefreshTime,
                    ref objDeviceInfo, LoginMode.Final, false));
                Assert.Equal(3, objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nLoginResult);
            }
            finally
            {
                DeviceInfosModule.ClearOwnedDevList();
                DropCamera(sSettingsFile);
            }
        }

        /// <summary>
        /// The tile's login (CheckIsLoginedByIntervalRefresh, through the VMSClient child) of
        /// a device added by IP: it goes to the address the add view stored, though a UID is known.
        /// </summary>
        [Fact]
        public void DeviceAddedByIpLogsInAtItsAddressOnceItsUidIsKnown()
        {
            string sSettingsFile = UseCamera("cam-pass-1");
            try
            {
                // As HandlePrecheckManualLoginDeviceInfos fills an IP entry: bits 2 and 3, the address as DdnsIP.
                DevBaseInfos objBaseInfos = new DevBaseInfos();
                objBaseInfos._objInfoInDb.DevType = (uint)SDKDefinedDevType.ALVOVIA_DEV_IPC;
                objBaseInfos._objInfoInDb.DevOtherAbility = (1u << 2) | (1u << 3);
                objBaseInfos._objInfoInDb.DdnsIP = "127.0.0.1";
                objBaseInfos._objInfoInDb.DdnsPort = 18800;
                objBaseInfos._objInfoInDb.User = "admin";
                objBaseInfos._objInfoInDb.Password = "cam-pass-1";
                objBaseInfos.SetDeviceUid("LOCALCAM000000000017");
                objBaseInfos.GenKeyForSearchDevFunOnly();
                DeviceAbilities objAbilities = new DeviceAbilities();
                bool bIsDSTSupported = false;
                DeviceInfo objDeviceInfo = DeviceInfosModule.AddOneDevice(false, false, ref objBaseInfos, ref objAbilities, ref bIsDSTSupported);

                DateTime objRefreshTime = DateTime.MinValue;
                Assert.True(DeviceInfoManager.CheckIsLoginedByIntervalRefresh(objBaseInfos._objInfoInDb.DevMapUniqueKey, ref objRefreshTime,
                    ref objDeviceInfo, LoginMode.Final, false));
            }
            finally
            {
                DeviceInfosModule.ClearOwnedDevList();
                DropCamera(sSettingsFile);
            }
        }
    }
}

using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model;
using EvraVia.Model.Database;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.UserLoginModule;
using VMSDatabase.Model.Database;
using Xunit;

namespace VMS.Tests.EvraVia.Accounts
{
    /// <summary>
    /// The login window's choice of a cloud or a local login (LoginUIModule) sets both the
    /// database the login goes to and the login type the account panel (UserAccountSetupView) reads.
    /// </summary>
    public class LoginModeTests
    {
        [Fact]
        public void LoginModeChoiceSetsTheDatabaseAndTheLoginType()
        {
            VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;
            try
            {
                LoginUIModule.SetDbTypeBeforeLoginSwitch(LoginStep.CloudLogin);
                Assert.Equal(DbLoginType.LOGIN_TYPE_CLOUD, VMSDbManager._nDbLoginMode);
                Assert.Equal(DbLoginType.LOGIN_TYPE_CLOUD, UserAccessUniqueModule.GetLoginType());

                LoginUIModule.SetDbTypeBeforeLoginSwitch(LoginStep.LocalLogin);
                Assert.Equal(DbLoginType.LOGIN_TYPE_LOCAL, VMSDbManager._nDbLoginMode);
                Assert.Equal(DbLoginType.LOGIN_TYPE_LOCAL, UserAccessUniqueModule.GetLoginType());
            }
            finally
            {
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;
            }
        }

        /// <summary>
        /// The cloud login window reads the remembered account (GetDbRemeberdLoginInfo); the check
        /// whether local devices may be offered to the cloud account runs on the local accounts,
        /// so with no local account on this PC they are not offered.
        /// </summary>
        [Fact]
        public void CloudLoginChecksTheLocalAccountsBeforeOfferingLocalDevices()
        {
            using (new ScratchClientFolder("vms-loginmode"))
            {
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_CLOUD;
                VMSDbManager.CheckInit();
                // The cloud account was stored on this PC (where WMI gives no id, any id matches).
                string sPCUid = WindowInfos.GetWinPCUuid();
                AccountInfoInDb objCloudAccount = new AccountInfoInDb
                {
                    UniqueKey = "cloud-owner",
                    OperateKey = "owner@example.com",
                    PCUid = string.IsNullOrEmpty(sPCUid) ? "this-pc" : sPCUid,
                    IsRememberLogin = true
                };
                Assert.True(AccountDatabaseManager.InsertNUpdateAccountRecords(ref objCloudAccount));

                AccountInfoInDb objRemembered = null;
                Assert.True(UserAccessUniqueModule.GetDbRemeberdLoginInfo(ref objRemembered));
                Assert.True(UserAccessUniqueModule.CannotLoadDeviceFromLocalToCloud());
            }
        }
    }
}

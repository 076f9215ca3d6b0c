using CynoNia.Defines;
using EvraVia.Model;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.UserLoginModule;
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
    }
}

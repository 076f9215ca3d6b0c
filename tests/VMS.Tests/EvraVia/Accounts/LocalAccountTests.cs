using System;
using CynoNia.Defines;
using EvraVia.Model;
using EvraVia.Model.Database;
using EvraVia.ViewsModule.DataBaseModule;
using VMSDatabase.Model.Database;
using Xunit;

namespace VMS.Tests.EvraVia.Accounts
{
    /// <summary>
    /// Local accounts as the login window, the title bar's lock and the user manager use them, through
    /// UserAccessUniqueModule into a scratch local database. Accounts are stored the way the confirmed
    /// sign-up stores them (its duplicate check shows a WPF notice, which does not load under Mono).
    /// </summary>
    public class LocalAccountTests : IDisposable
    {
        // The settings file, where the login keeps the last account name, is in the scratch folder too.
        private readonly ScratchClientFolder _objScratch = new ScratchClientFolder("vms-accounts");

        public LocalAccountTests()
        {
            VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;
            VMSDbManager.CheckInit();
        }

        public void Dispose()
        {
            _objScratch.Dispose();
        }

        /// <summary>
        /// Stores an account as the confirmed sign-up does (AccountDatabaseManager); the unique key is
        /// set here, since the shell builds it only with WPF's language texts loaded.
        /// </summary>
        private static void StoreAccount(string sUser, string sPassword, VMSLoginPrivilege nPrivilege)
        {
            AccountInfoInDb objAccount = new AccountInfoInDb
            {
                UniqueKey = "local-" + sUser,
                OperateKey = sUser,
                Password = sPassword,
                Privilege = (int)nPrivilege,
                IsRememberLogin = true
            };
            Assert.True(AccountDatabaseManager.InsertNUpdateAccountRecords(ref objAccount));
        }

        /// <summary>
        /// The local login of the login window, the language switch beside it and the log out
        /// of a switch of account.
        /// </summary>
        [Fact]
        public void StoredAccountLogsInWithItsPasswordOnlyAndLogsOut()
        {
            Assert.False(UserAccessUniqueModule.CheckIfVMSStoredAccount());
            StoreAccount("owner", "abc123", VMSLoginPrivilege.Privilege_Admin);
            Assert.True(UserAccessUniqueModule.CheckIfVMSStoredAccount());

            Assert.False(UserAccessUniqueModule.LocalLoginCertification(false, false, "owner", "wrong1", out bool bIsLimited, out DateTime _));
            Assert.False(bIsLimited);
            Assert.True(UserAccessUniqueModule.LocalLoginCertification(false, true, "owner", "abc123", out bIsLimited, out DateTime _));
            AccountInfoInDb objLogined = null;
            Assert.True(UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objLogined, out bool _));
            Assert.Equal("owner", objLogined.OperateKey);

            UserAccessUniqueModule.SetLocalLanguageType(LanguageString.Language_Nl);
            Assert.Equal(LocalLanguage.Language_Nl, UserAccessModuleSingleton.Instance._objUserAccessModule._LocalLanguage);

            Assert.True(UserAccessUniqueModule.LogoutCertification(ref objLogined));
            Assert.False(UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objLogined, out bool _));
        }

        /// <summary>
        /// Locking the client drops the admin rights; unlocking (AdminAccessWindow) takes an
        /// admin's password, not an operator's, and gives them back; the admin then manages users.
        /// </summary>
        [Fact]
        public void LockDropsAdminRightsUntilUnlockedByAnAdminPassword()
        {
            StoreAccount("owner", "abc123", VMSLoginPrivilege.Privilege_Admin);
            StoreAccount("clerk", "def456", VMSLoginPrivilege.Privilege_Operator);
            Assert.True(UserAccessUniqueModule.LocalLoginCertification(false, true, "owner", "abc123", out bool _, out DateTime _));
            AccountInfoInDb objLogined = null;
            UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objLogined, out bool _);
            Assert.True(UserAccessUniqueModule.GetIfAdminAlreadyLogined());

            Assert.True(UserAccessUniqueModule.LockCertification(ref objLogined, out bool bSavedAutoLogin, out bool bSavedRemeberLogin));
            Assert.False(UserAccessUniqueModule.GetIfAdminAlreadyLogined());
            Assert.True(bSavedRemeberLogin);
            Assert.False(UserAccessUniqueModule.AuthenticateAccount(true, "clerk", "def456", out bool _, out DateTime _));
            Assert.True(UserAccessUniqueModule.AuthenticateAccount(true, "owner", "abc123", out bool _, out DateTime _));

            Assert.True(UserAccessUniqueModule.UnLockCertification(ref objLogined, bSavedAutoLogin, bSavedRemeberLogin));
            Assert.True(UserAccessUniqueModule.GetIfAdminAlreadyLogined());

            // The admin removes a local user (UserAccountWindow).
            AccountInfoInDb objClerk = null;
            Assert.True(UserAccessUniqueModule.GetAccountInfoAfterAdminCertificated("local-clerk", ref objClerk));
            Assert.True(UserAccessUniqueModule.DelAccountInfoAfterAdminCertificated(objClerk));
            Assert.False(UserAccessUniqueModule.CheckAccountIfExist("clerk", true, out AccountInfoInDb _));
        }

        /// <summary>
        /// Five failed logins lock the account for a while, even for the right password and for
        /// every try within that while.
        /// </summary>
        [Fact]
        public void FiveFailedLoginsLockTheAccount()
        {
            StoreAccount("clerk", "def456", VMSLoginPrivilege.Privilege_Operator);
            for (int i = 0; i < 5; i++)
            {
                UserAccessUniqueModule.LocalLoginCertification(false, false, "clerk", "bad000", out bool _, out DateTime _);
            }

            Assert.False(UserAccessUniqueModule.LocalLoginCertification(false, false, "clerk", "def456", out bool bIsLimited, out DateTime objLockTimeout));
            Assert.True(bIsLimited);
            Assert.True(objLockTimeout > DateTime.Now);
            // The lock holds for further tries within it.
            Assert.False(UserAccessUniqueModule.LocalLoginCertification(false, false, "clerk", "def456", out bIsLimited, out DateTime _));
            Assert.True(bIsLimited);
        }
    }
}

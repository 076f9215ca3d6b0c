using CynoNia.Defines;
using CynoNia.Model.Others;
using EvraVia.Model;
using EvraVia.Model.Database;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.WebModule;
using VMSDatabase.Model.Database;
using Newtonsoft.Json;
using Xunit;

namespace VMS.Tests.EvraVia.CloudAccount
{
    /// <summary>
    /// The cloud account job up to its HTTP call (the cloud is not here): the cloud login
    /// (UserAccessUniqueModule.CloudLoginCertification -> CloudAccountBusiness.LoginCertification)
    /// passes CloudBusinessModule's gate before any account is signed in, and every reply is read
    /// by AnalysisErrorCode; the new password is checked by the cloud rules before it is sent.
    /// </summary>
    public class CloudAccountTests
    {
        [Fact]
        public void CloudLoginPassesTheGateBeforeSignInAndReadsTheReplyCode()
        {
            using (new ScratchClientFolder("vms-cloudacct"))
            {
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_CLOUD;
                Assert.True(CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness));
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;
                Assert.False(CloudBusinessModule.IsCanAccess(CloudUsageType.CloudAccountBusiness));
            }

            int nResult = 0;
            string sErrorMsg = string.Empty;
            object objReply = JsonConvert.DeserializeObject<object>("{\"errorCode\":\"10011\",\"errorMsg\":\"wrong password\"}");
            CloudBusinessModule.AnalysisErrorCode("/gateway?service=oauth.authorize", ref objReply, ref nResult, ref sErrorMsg);
            Assert.Equal(10011, nResult);
            Assert.Equal("wrong password", sErrorMsg);

            nResult = 0;
            objReply = JsonConvert.DeserializeObject<object>("{\"errorCode\":\"\",\"data\":{\"openId\":\"x\"}}");
            CloudBusinessModule.AnalysisErrorCode("/gateway?service=oauth.authorize", ref objReply, ref nResult, ref sErrorMsg);
            Assert.Equal(0, nResult);
        }

        /// <summary>
        /// The switch of account (MainWindowModule.SwitchUserAccount) logs a stored cloud account
        /// out: the account record is updated and the cloud side (CloudAccountBusiness) is left.
        /// </summary>
        [Fact]
        public void CloudLogoutOfAStoredAccountReportsSuccess()
        {
            using (new ScratchClientFolder("vms-cloudacct"))
            {
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_CLOUD;
                VMSDbManager.CheckInit();
                AccountInfoInDb objCloudAccount = new AccountInfoInDb
                {
                    UniqueKey = "cloud-owner",
                    OperateKey = "owner@example.com",
                    IsAutoLogin = true
                };
                Assert.True(AccountDatabaseManager.InsertNUpdateAccountRecords(ref objCloudAccount));

                Assert.True(UserAccessUniqueModule.LogoutCertification(ref objCloudAccount));
                Assert.False(objCloudAccount.IsAutoLogin);
            }
        }

        /// <summary>
        /// CloudAccountModifyPwdUI checks the new password twice (length, then mix) before
        /// CloudAccountBusiness.ModifyAccountPwd.
        /// </summary>
        [Fact]
        public void NewCloudPasswordNeedsSixCharactersAndTwoKinds()
        {
            Assert.False(RegexValidationRule.DoRegex(false, string.Empty, RegexRuleType.CloudPwdLen, "ab1", 6, 50));
            Assert.True(RegexValidationRule.DoRegex(false, string.Empty, RegexRuleType.CloudPwdLen, "abcdef", 6, 50));
            Assert.False(RegexValidationRule.DoRegex(false, string.Empty, RegexRuleType.CloudPwdMix, "abcdef", 6, 50));
            Assert.False(RegexValidationRule.DoRegex(false, string.Empty, RegexRuleType.CloudPwdMix, "123456", 6, 50));
            Assert.True(RegexValidationRule.DoRegex(false, string.Empty, RegexRuleType.CloudPwdMix, "abc123", 6, 50));
        }
    }
}

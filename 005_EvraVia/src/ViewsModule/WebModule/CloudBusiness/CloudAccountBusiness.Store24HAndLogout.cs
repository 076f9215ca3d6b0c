/*
 * Asks the cloud gateway whether the logged-in account supports 24-hour storage, and clears that
 * answer again at logout. Both methods share the static _bUserSupport24HStore flag. The query
 * resets it to false, sends the account's open id and access token, checks the reply's error code
 * and sets the flag only when the reply's data equals 1. Logout clears the flag, then stops the
 * cloud message push service.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Text;

using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule.CloudMsgModle;

using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
		public static bool QueryIfUserSupport24HStore(ref AccountInfoInDb objLoginedAccountInfo, out int nResult, out string sErrorMsg)
		{
			bool bIsSuccess = false;
			nResult = 0;
			sErrorMsg = string.Empty;

			try
			{
				// Reset first so that any early return or exception leaves the flag false instead
				// of keeping a value from an earlier account.
				CloudAccountBusiness._bUserSupport24HStore = false;
				if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS))
				{
					return bIsSuccess;
				}

				bool bIsUseHttps = true;
				bool bIsUseGetApiNotPostApi = true;
				string sPath = "/gateway?service=location.ip_location_check";
				// GetCloudApiHost can change bIsUseHttps through ref and chooses httpRequestType;
				// the request below uses both.
				string requestUrl = CloudHostUrlHelper.GetCloudApiHost(ref bIsUseHttps, bIsUseGetApiNotPostApi, sPath, out HttpRequestType httpRequestType);
				var dictHeaders = new Dictionary<string, string>();
				var dictParams = new Dictionary<string, string>()
				{
					{ "clientId", "<client-id>" },
					{ "openId", objLoginedAccountInfo.UniqueKey },
					{ "accessToken", objLoginedAccountInfo.AccessToken }
				};
				string response = HttpWebSockHelper.HttpRequestContent(bIsUseHttps, httpRequestType,
					requestUrl, dictHeaders, dictParams, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out System.Exception exception, out sErrorMsg);
				// An empty reply returns false with nResult still 0.
				if (StringHelper.IsEmpty(ref response))
				{
					LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryIfUserSupport24HStore none response");
					return bIsSuccess;
				}

				object responseJson = JsonConvert.DeserializeObject<object>(response);
				// AnalysisErrorCode fills nResult and sErrorMsg from the reply; any nonzero code
				// counts as failure.
				CloudBusinessModule.AnalysisErrorCode(sPath, ref responseJson, ref nResult, ref sErrorMsg);
				if (0 != nResult)
				{
					LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-QueryIfUserSupport24HStore error");
					return bIsSuccess;
				}

				//解析返回值
				if (null != ((dynamic)responseJson).data)
				{
					// Data is converted from its string form, so "1" gives true and "0" gives
					// false; a non-numeric value throws into the catch and the method returns
					// false.
					CloudAccountBusiness._bUserSupport24HStore = (1 == Convert.ToInt32(((dynamic)responseJson).data.ToString()));
				}
				// A reply with null data still counts as success and leaves the flag false.
				bIsSuccess = true;
				LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-QueryIfUserSupport24HStore end");
			}
			catch (Exception exp)
			{
				ExceptionHelper.ExceptionParser(false, ref exp, true);
			}

			return bIsSuccess;
		}

		public static bool LogoutCertification(ref AccountInfoInDb objLoginedAccountInfo, out int nResult, out string sErrorMsg)
		{
			bool bIsSuccess = false;
			nResult = 0;
			sErrorMsg = string.Empty;

			try
			{
				{
					CloudAccountBusiness._bUserSupport24HStore = false;
					bIsSuccess = true;
				}
			}
			catch (Exception exp)
			{
				ExceptionHelper.ExceptionParser(false, ref exp, true);
			}
			finally
			{
				// Stopping the push service runs even if clearing the flag threw, and its own
				// exception is caught so it cannot escape the finally block.
				try
				{
					//停止公有云的消息推送服务
					CloudMsgPushModule.StopSrvAtSwitchAccount();
				}
				catch (Exception exp)
				{
					ExceptionHelper.ExceptionParser(false, ref exp, true);
				}
			}

			// Success once the flag is cleared; a failed stop of the push service is only logged.
			return bIsSuccess;
		}
	}
}

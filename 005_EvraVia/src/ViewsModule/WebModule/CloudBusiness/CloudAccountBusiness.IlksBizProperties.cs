/*
 * Fills a database device record from a cloud device's dynamic property bag, giving it a fixed SDK
 * device type and copying each known key only when present. All steps run in one try block, so a
 * failure partway leaves earlier fields set and later ones untouched.
 */
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using System;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
	public partial class CloudAccountBusiness
	{
		
		private static void AnalysisIlksBizProperties(ref dynamic objBizProperties, ref VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb)
		{
			try
			{
				// Set before any key is read, so the type holds even if a later conversion throws.
				objDevInfoInDb.DevType = (uint)CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC;
				if (objBizProperties["hasusertag"] != null)
				{
					objDevInfoInDb.HasUserTagInCloud = StringHelper.IsTrueOrNumber1(objBizProperties["hasusertag"].ToString());
				}
				if (objBizProperties["supportAi"] != null)
				{
					objDevInfoInDb.SupportAi = StringHelper.IsTrueOrNumber1(objBizProperties["supportAi"].ToString());
				}
				if (objBizProperties["sharedType"] != null)
				{
					// A non-numeric value throws here, which skips every field below, including
					// user and password.
					objDevInfoInDb.SharedTypeInCloud = Convert.ToInt32(objBizProperties["sharedType"].ToString());
				}
				if (objBizProperties["connSelectType"] != null)
				{
					objDevInfoInDb.ConnTypeInCloud = objBizProperties["connSelectType"].ToString();
				}
				if (objBizProperties["deviceName"] != null)
				{
					objDevInfoInDb.Name = objBizProperties["deviceName"].ToString();
				}
				if (objBizProperties["ipcUid"] != null)
				{
					string sIpcUid = objBizProperties["ipcUid"].ToString();
					// An empty uid or MAC leaves any existing value in place rather than blanking
					// it.
					if (!StringHelper.IsEmpty(ref sIpcUid))
					{
						objDevInfoInDb.Uid = sIpcUid;
					}
				}
				if (objBizProperties["macAddr"] != null)
				{
					string sMacAddr = objBizProperties["macAddr"].ToString();
					if (!StringHelper.IsEmpty(ref sMacAddr))
					{
						objDevInfoInDb.Mac = sMacAddr;
					}
				}
				if (objBizProperties["username"] != null)
				{
					objDevInfoInDb.User = objBizProperties["username"].ToString();
				}
				else if (objBizProperties["user"] != null)
				{
					objDevInfoInDb.User = objBizProperties["user"].ToString();
				}
				// Only a null user gets the default, so a user already on the record survives when
				// neither key is present.
				if (objDevInfoInDb.User == null)
				{
					objDevInfoInDb.User = "admin";
				}
				string password = string.Empty;
				if (objBizProperties["password"] != null)
				{
					password = objBizProperties["password"].ToString();
				}
				// Runs even when the password key is absent, decoding the empty string.
				CynoNia.SDK.DevBaseInfos.DoJalvirexDecodePwd(ref password);
				objDevInfoInDb.Password = (password ?? "");
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}



	}
}

/*
 * Turns device lists from a cloud account into DevInfoInDb records, and removes a device's binding
 * from the logged-in cloud account. GenerateDevFromCloudToList walks a JSON device array. For each
 * entry it reads the fields, trying alternate key names and filling defaults, sets the IPC or NVR
 * type, and hands the record to SaveOneDevFromCloudToList. That method stamps the account id,
 * passes the record through SDK wrapper objects and appends the result to the caller's list.
 * AnalysisIlksDevProperties fills a record from a property/value array instead.
 * DeleteBoundedDevFromAccount picks a gateway service by device kind, sends a form request with
 * the account's credentials and reads back the cloud result code.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvraVia.Model.WebJobs;
using System.Collections.Generic;
using System.Text;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
        /// <summary>
        /// Fills objDevInfoInDb from an array of objects shaped like {"property": name, "value":
        /// text}. Unknown names are ignored, and a later entry for the same name overwrites an
        /// earlier one. For example, [{"property":"deviceName","value":"Cam1"}] sets Name to "Cam1"
        /// and leaves the other fields untouched.
        /// </summary>
        static void AnalysisIlksDevProperties(ref JArray objJArrayProperties, ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                String sProperty = string.Empty;
                String sValue = string.Empty;
                foreach (var oneData in objJArrayProperties)
                {
                    try
                    {
                        // Entries missing either key are skipped instead of ending the loop.
                        if (oneData["property"] == null)
                            continue;
                        if (oneData["value"] == null)
                            continue;
                        sProperty = oneData["property"].ToString();
                        sValue = oneData["value"].ToString();
                        if (sProperty.Equals("deviceName"))
                        {
                            objDevInfoInDb.Name = sValue;
                        }
                        else if (sProperty.Equals("firmwareVersion"))
                        {
                            objDevInfoInDb.FirmwareVersion = sValue;
                        }
                        else
                        {
                            String sCurUid = objDevInfoInDb.Uid;
                            // ipcUid only sets Uid while the record has none. If a Uid already
                            // exists, an ipcUid entry falls through the remaining branches,
                            // matches none of them and is ignored.
                            if (StringHelper.IsEmpty(ref sCurUid) && sProperty.Equals("ipcUid"))
                            {
                                objDevInfoInDb.Uid = sValue;
                            }
                            else if (sProperty.Equals("macAddr"))
                            {
                                objDevInfoInDb.Mac = sValue;
                            }
                            else if (sProperty.Equals("productName"))
                            {
                                objDevInfoInDb.ProductName = sValue;
                            }
                            else if (sProperty.Equals("supportRichMedia"))
                            {
                                // An empty value leaves the existing flag as it was rather than
                                // clearing it.
                                if(sValue != null && sValue.Length > 0)
                                    objDevInfoInDb.SupportRichMedia = StringHelper.IsTrueOrNumber1(sValue);
                            }
                            else if (sProperty.Equals("supportStore"))
                            {
                                if (sValue != null && sValue.Length > 0)
                                    objDevInfoInDb.SupportStore = StringHelper.IsTrueOrNumber1(sValue);
                            }
                            else if (sProperty.Equals("sysVersion"))
                            {
                                objDevInfoInDb.HardwareVersion = sValue;
                            }
                        }
                    }
                    catch (Exception outException)
                    {
                        // A failure on one entry is logged and the loop continues with the next
                        // entry.
                        ExceptionHelper.ExceptionParser(false, ref outException, true);
                    }
                }
            }
            catch (Exception outException)
            {
                ExceptionHelper.ExceptionParser(false, ref outException, true);
            }
        }
        /// <summary>
        /// Appends one record per element of objRespDeviceList to listDevInfoFromCloud without
        /// clearing the list first. A null array returns and leaves the list unchanged.
        /// bIsIPCNotNVR sets the device type, and it also decides whether the UID is pushed into
        /// the SDK object in SaveOneDevFromCloudToList.
        /// </summary>
        static void GenerateDevFromCloudToList(bool bIsIPCNotNVR, String sUserOpenId, ref JArray objRespDeviceList, ref List<DevInfoInDb> listDevInfoFromCloud)
        {
            try
            {
                if (objRespDeviceList == null)
                    return;
                foreach (var oneData in objRespDeviceList)
                {
                    try
                    {
                        DevInfoInDb objDevInfoInDb = new DevInfoInDb();
                        objDevInfoInDb.IsEnable = true;
                        // Convert.ToInt32 throws on non-numeric text. The per-item catch then
                        // drops this device entirely, because the add at the end of the try is
                        // never reached.
                        if (oneData["id"] != null)
                            objDevInfoInDb.DevIDInCloud = Convert.ToInt32(oneData["id"].ToString());

                        // Each field tries its primary key and then an alternate. For example,
                        // with no "macAddr" but a "mac" key present, Mac takes the "mac" value.
                        if (oneData["macAddr"] != null)
                            objDevInfoInDb.Mac = oneData["macAddr"].ToString();
                        else if (oneData["mac"] != null)
                            objDevInfoInDb.Mac = oneData["mac"].ToString();
                        // Replacing null with an empty string keeps Mac non-null after parsing.
                        // The same pattern follows for Uid, Ivid, IP, Name and ProductName.
                        if (objDevInfoInDb.Mac == null)
                            objDevInfoInDb.Mac = "";

                        if (oneData["ipcUid"] != null)
                            objDevInfoInDb.Uid = oneData["ipcUid"].ToString();
                        else if (oneData["uid"] != null)
                            objDevInfoInDb.Uid = oneData["uid"].ToString();
                        if (objDevInfoInDb.Uid == null)
                            objDevInfoInDb.Uid = "";

                        if (oneData["ivid"] != null)
                            objDevInfoInDb.Ivid = oneData["ivid"].ToString();
                        else if (oneData["Ivid"] != null)
                            objDevInfoInDb.Ivid = oneData["Ivid"].ToString();
                        if (objDevInfoInDb.Ivid == null)
                            objDevInfoInDb.Ivid = "";

                        if (oneData["ip"] != null)
                            objDevInfoInDb.IP = oneData["ip"].ToString();
                        if (objDevInfoInDb.IP == null)
                            objDevInfoInDb.IP = "";

                        // When neither port key is present, Port keeps whatever value the new
                        // record started with.
                        if (oneData["ipPort"] != null)
                            objDevInfoInDb.Port = Convert.ToInt32(oneData["ipPort"].ToString());
                        else if (oneData["port"] != null)
                            objDevInfoInDb.Port = Convert.ToInt32(oneData["port"].ToString());

                        if (oneData["deviceName"] != null)
                            objDevInfoInDb.Name = oneData["deviceName"].ToString();
                        else if (oneData["devName"] != null)
                            objDevInfoInDb.Name = oneData["devName"].ToString();
                        if (objDevInfoInDb.Name == null)
                            objDevInfoInDb.Name = "";

                        // Starts as an empty string, so the decode call always gets a non-null
                        // value even when there is no "password" key.
                        String sPwd = string.Empty;
                        if (oneData["password"] != null)
                            sPwd = oneData["password"].ToString();
                        CynoNia.SDK.DevBaseInfos.DoJalvirexDecodePwd(ref sPwd);
                        objDevInfoInDb.Password = sPwd;

                        // These flags are only assigned when their key is present, so a missing
                        // key leaves the record's starting value.
                        if (oneData["hasusertag"] != null)
                            objDevInfoInDb.HasUserTagInCloud = StringHelper.IsTrueOrNumber1(oneData["hasusertag"].ToString());
                        if (oneData["supportStore"] != null)
                            objDevInfoInDb.SupportStore = StringHelper.IsTrueOrNumber1(oneData["supportStore"].ToString());
                        if (oneData["supportRichMedia"] != null)
                            objDevInfoInDb.SupportRichMedia = StringHelper.IsTrueOrNumber1(oneData["supportRichMedia"].ToString());
                        if (oneData["supportAi"] != null)
                            objDevInfoInDb.SupportAi = StringHelper.IsTrueOrNumber1(oneData["supportAi"].ToString());

                        if (oneData["productName"] != null)
                            objDevInfoInDb.ProductName = oneData["productName"].ToString();
                        if (objDevInfoInDb.ProductName == null)
                            objDevInfoInDb.ProductName = "";

                        if (oneData["username"] != null)
                            objDevInfoInDb.User = oneData["username"].ToString();
                        else if (oneData["user"] != null)
                            objDevInfoInDb.User = oneData["user"].ToString();
                        // Unlike the other string fields, User falls back to "admin" rather than
                        // an empty string.
                        if (objDevInfoInDb.User == null)
                            objDevInfoInDb.User = "admin";

                        if (oneData["sharedType"] != null)
                            objDevInfoInDb.SharedTypeInCloud = Convert.ToInt32(oneData["sharedType"].ToString());
                        if (oneData["connSelectType"] != null)
                            objDevInfoInDb.ConnTypeInCloud = oneData["connSelectType"].ToString();

                        // The device type comes only from the caller's flag, never from the JSON.
                        if (bIsIPCNotNVR)
                            objDevInfoInDb.DevType = (uint)CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC;
                        else
                            objDevInfoInDb.DevType = (uint)CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR;

                        SaveOneDevFromCloudToList(bIsIPCNotNVR, sUserOpenId, ref objDevInfoInDb, ref listDevInfoFromCloud);
                    }
                    catch (Exception outException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref outException, true);
                    }
                }
            }
            catch (Exception outException)
            {
                ExceptionHelper.ExceptionParser(false, ref outException, true);
            }
        }
        /// <summary>
        /// Sets CloudUserID on the record, then wraps it in a DbDevInfoShell and loads that into
        /// DevBaseInfos. It then refreshes the device info, copies the data back into the shell and
        /// appends the shell's record. If any step throws, nothing is appended.
        /// </summary>
        static void SaveOneDevFromCloudToList(bool bIsIPCNotNVR, String sUserOpenId, ref DevInfoInDb objDevInfoInDb, ref List<DevInfoInDb> listDevInfoFromCloud)
        {
            try
            {
                objDevInfoInDb.CloudUserID = sUserOpenId;
                CynoNia.SDK.DbDevInfoShell objDbInfo = new CynoNia.SDK.DbDevInfoShell();
                objDbInfo.SetDevInfoInDb(objDevInfoInDb);
                CynoNia.SDK.DevBaseInfos objBaseInfos = new CynoNia.SDK.DevBaseInfos();
                objBaseInfos.UpdateDevInfoFromDB(objDbInfo);

                if (bIsIPCNotNVR == false)
                    objBaseInfos.SetDeviceUid(objBaseInfos._objInfoInDb.Uid);
                String sRespMsg;
                // Neither the return value nor sRespMsg is checked, so the record is appended
                // whatever the refresh outcome.
                objBaseInfos.RefreshDeviceInfos(false, out sRespMsg);

                objDbInfo.CopyDatas(ref objBaseInfos);
                // Appends the shell's record as it stands after CopyDatas, not the objDevInfoInDb
                // argument directly.
                listDevInfoFromCloud.Add(objDbInfo._objDevInfoInDb);
            }
            catch (Exception outException)
            {
                ExceptionHelper.ExceptionParser(false, ref outException, true);
            }
        }
        
        /// <summary>
        /// Returns true when the cloud accepts the delete, or when the device is bound to another
        /// account. Returns false when device cloud access is not allowed, no account is logged in,
        /// the response is empty, the result code is not accepted, or an exception occurs. nResult
        /// carries the cloud code and sErrorMsg carries the message.
        /// </summary>
        public static bool DeleteBoundedDevFromAccount(ref CynoNia.SDK.DeviceInfo objDevMInfo, out Int32 nResult, out String sErrorMsg)
        {
            bool bResult = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                if (!CloudBusinessModule.IsCanAccess(CynoNia.Defines.CloudUsageType.Device))
                    return bResult;

                AccountInfoInDb objLoginedAccountInfo = null;
                bool bHasAccountFromDb = false;
                if (!DataBaseModule.UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objLoginedAccountInfo, out bHasAccountFromDb))
                    return bResult;

                // A device owned by a different cloud user is reported as success without sending
                // any request.
                if (objDevMInfo._objBaseInfos._objInfoInDb.CloudUserID != objLoginedAccountInfo.UniqueKey)
                    return true;

                bool bIsIvidKey = false;
                // Ivid only counts as the delete key when it is non-empty and not "0". For
                // example, "0" falls through to the IPC/NVR services.
                if (objDevMInfo._objBaseInfos._objInfoInDb.Ivid != null && objDevMInfo._objBaseInfos._objInfoInDb.Ivid.Length > 0 && objDevMInfo._objBaseInfos._objInfoInDb.Ivid != "0")
                    bIsIvidKey = true;

                var sApiPath = String.Empty;
                // The order of checks matters: a shared device uses the share service even if it
                // also has a usable Ivid. An IPC with an Ivid uses the Ivid service, not the IPC
                // service.
                if(objDevMInfo._objBaseInfos._objDevFlagsFromCloud._bIsSharedDev == true)
                    sApiPath = "/gateway?service=share-device.delete-sharedCamera";
                else if (bIsIvidKey == true)
                    sApiPath = "/gateway?service=iot_app.delete";
                else if (objDevMInfo._objBaseInfos._objDevFlagsFromVMS._nVMSDevType == CynoNia.SDK.VMSDevType.VMS_DEV_IPC)
                    sApiPath = "/gateway?service=user_ipc_setting_v2_0.del";
                else
                    sApiPath = "/gateway?service=user_nvr.del";

                var bUseHttpsNotHttp = true;
                // GetCloudApiHost can change bUseHttpsNotHttp through ref and sets
                // enumRequestType. Both values are then passed to the request.
                var sHostUrl = CloudHostUrlHelper.GetCloudApiHost(ref bUseHttpsNotHttp, false, sApiPath, out CynoNia.Defines.HttpRequestType enumRequestType);
                
                Dictionary<string, string> childDataHeaders = new Dictionary<string, string>();
                Dictionary<string, string> childDataParams = new Dictionary<string, string>()
                {
                    { "clientId", "YOUR_CLIENT_ID" },
                    { "accessToken", objLoginedAccountInfo.AccessToken },
                    { "openId", objLoginedAccountInfo.UniqueKey }
                };
                
                // The identifying parameter must follow the same branch order as sApiPath above.
                // Shared devices send ipcMac, Ivid devices send ivid, and all others send the
                // numeric cloud id.
                if(objDevMInfo._objBaseInfos._objDevFlagsFromCloud._bIsSharedDev == true)
                    childDataParams.Add("ipcMac", objDevMInfo._objBaseInfos._objInfoInDb.Mac);
                else if(bIsIvidKey == true)
                    childDataParams.Add("ivid", objDevMInfo._objBaseInfos._objInfoInDb.Ivid);
                else
                    childDataParams.Add("id", objDevMInfo._objBaseInfos._objInfoInDb.DevIDInCloud.ToString());

                Exception outException = null;
                // The parameters are sent as a UTF-8 form-urlencoded body with an empty header
                // set. Transport errors come back through outException and sErrorMsg rather than
                // being thrown.
                var sRespContent = CynoNia.Model.Http.HttpWebSockHelper.HttpRequestContent(bUseHttpsNotHttp, enumRequestType, sHostUrl, childDataHeaders, childDataParams, Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", out outException, out sErrorMsg);
                // An empty response counts as failure while nResult is still 0, so callers must
                // check the bool result, not only nResult.
                if (StringHelper.IsEmpty(ref sRespContent))
                {
                    CynoNia.Model.Log.LogHelper.WriteDebugLog(nResult, CynoNia.Model.Log.LogWriteFilter._nWebDebugLog, "Cloud-call VMS-DeleteBounded none response");
                    return bResult;
                }

                object respData = JsonConvert.DeserializeObject<object>(sRespContent);

                // AnalysisErrorCode fills nResult and sErrorMsg from the parsed response.
                CloudBusinessModule.AnalysisErrorCode(sApiPath, ref respData, ref nResult, ref sErrorMsg);
                // Codes 20041 and 20046 are accepted just like 0. For example, nResult 20046 still
                // reaches bResult = true.
                if (nResult != 0 && nResult != 20041 && nResult != 20046)
                {
                    CynoNia.Model.Log.LogHelper.WriteDebugLog(nResult, CynoNia.Model.Log.LogWriteFilter._nWebDebugLog, "VMS-DeleteBounded error");
                    return bResult;
                }

                //Success
                bResult = true;

                CynoNia.Model.Log.LogHelper.WriteDebugLog(nResult, CynoNia.Model.Log.LogWriteFilter._nWebDebugLog, "VMS-DeleteBounded end");
            }
            catch (Exception outException)
            {
                // Any exception is logged, and the method returns whatever bResult held at that
                // moment.
                ExceptionHelper.ExceptionParser(false, ref outException, true);
            }
            return bResult;
        }
    }
}

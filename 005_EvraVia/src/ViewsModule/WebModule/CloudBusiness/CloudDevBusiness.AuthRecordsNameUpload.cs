/*
 * Sends three kinds of cloud account requests, each gated by CloudBusinessModule.IsCanAccess,
 * which also supplies the stored access token and open id that go into each form body. One call
 * pulls every device permission record and merges it into two caller-owned lookup tables. Another
 * renames an IPC or NVR. The last registers a device either by a generic account upload or, for
 * devices the cloud reports as IOT, by pushing MQTT settings to the device and polling until the
 * cloud sees it bound. Every method returns false on any failure and passes the cloud's code and
 * message back through nResult and sErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using EvraVia.Model.WebJobs;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.SDK;
using CynoNia.Model.Http;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.Model.Log;
using CyvaRia;
using CyvaRia.SDKHelper;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    partial class CloudDevBusiness
    {
        /// <summary>
        /// Merges into both dictionaries rather than replacing them: entries present before the
        /// call stay, and new keys are appended to existing per-MAC lists. Returns true once the
        /// response array is walked, even if some records were skipped.
        /// </summary>
        public static bool QueryAllCloudStorageNPushAuthRecords(ref ConcurrentDictionary<string, PushNStorageAuthKeyNInfos> dicUpperMacToUpperAuthKeys, ref ConcurrentDictionary<string, DevCloudAuthRecords> dicCloudUserAuthRecords,out int nResult, out string sErrorMsg)
        {
            JArray arrDataArray = null;
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            dynamic objResultJson;

            try
            {
                // Both tables must be supplied; a null one ends the call with false and no request
                // is sent.
                if(null == dicCloudUserAuthRecords || null == dicUpperMacToUpperAuthKeys)
                {
                    return bRet;
                }

                AccountInfoInDb objAccInfoInDb;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.ForestPushNStorage,out objAccInfoInDb))
                {
                    return bRet;
                }

                
                bool bIsHttps = true;
                bool bIsUseGetApiNotPostApi = true;
                string strPartUrl = "/gateway?service=permission.query_user_ipcs_valid";
                HttpRequestType requestType;
                // GetCloudApiHost turns the partial URL into a full host address and, through its
                // ref and out arguments, fixes the scheme and request type used below.
                string strForestHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsHttps, bIsUseGetApiNotPostApi, strPartUrl, out requestType);
                Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
                Dictionary<string, string> dicPostDatas = new Dictionary<string, string>
                {
                    {"clientId","YOUR_CLIENT_ID"},
                    {"accessToken",  objAccInfoInDb.AccessToken},
                    {"openId",objAccInfoInDb.UniqueKey },
                    {"supportBpi","1" }
                };


                // The request exception goes to outExp and is not inspected; only the returned
                // body and sErrorMsg are used.
                string strGetRslt = HttpWebSockHelper.HttpRequestContent(bIsHttps, requestType, strForestHost, dicHeaders, dicPostDatas, Encoding.UTF8
                    , "application/x-www-form-urlencoded;charset=utf-8", out Exception outExp, out sErrorMsg);

                // An empty body is logged and treated as failure, leaving nResult at 0.
                if (StringHelper.IsEmpty(ref strGetRslt))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog | LogWriteFilter._nWebDebugLog, "Cloud-call VMS-QueryAllCloudStorageNPushAuthRecords none response");
                    return bRet;
                }
                else
                {
                    objResultJson = JsonConvert.DeserializeObject<dynamic>(strGetRslt);
                    // AnalysisErrorCode fills nResult and sErrorMsg from the parsed reply; a
                    // nonzero code or a missing data member stops processing before either table
                    // is touched.
                    CloudBusinessModule.AnalysisErrorCode(strPartUrl, ref objResultJson, ref nResult, ref sErrorMsg);
                    if (0 != nResult || null == objResultJson.data)
                    {
                        return bRet;
                    }
                }

                // The data member must convert to a JSON array; any other shape returns false.
                if (StringHelper.ParseDynamicToJArray(objResultJson.data, out arrDataArray) == false)
                {
                    return bRet;
                }

                foreach (JToken objTmp in arrDataArray)
                {
                    // Each record is parsed in its own try so one malformed entry is logged and
                    // skipped without losing the rest.
                    try
                    {
                        DevCloudAuthRecords objDevCAuthRecord = JsonConvert.DeserializeObject<DevCloudAuthRecords>(objTmp.ToString());
                        string strUpperMac = objDevCAuthRecord.ipcMac.ToUpper();
                        // The auth key joins the upper-cased MAC, an underscore, the upper-cased
                        // permission code and the grant id with no separator, e.g. MAC aa:bb, code
                        // p1, grant 7 gives AA:BB_P17.
                        string strUpperAuthKey = strUpperMac  + "_" + objDevCAuthRecord.permissionCode.ToUpper() + objDevCAuthRecord.grantId.ToString().ToUpper();

                        /*      生成DICT 对应的键值对          */
                        if (!dicUpperMacToUpperAuthKeys.ContainsKey(strUpperMac))
                        {
                            // The first record for a MAC creates its entry with both lists
                            // initialised, so later records can append without null checks.
                            PushNStorageAuthKeyNInfos objInfos = new PushNStorageAuthKeyNInfos();
                            objInfos.listAllAuthKeys = new List<string>();
                            objInfos.listNotActivateAuthKeys = new List<string>();
                            objInfos.listAllAuthKeys.Add(strUpperAuthKey);
                            // A grantStatus of 1 is what marks a key as not activated; any other
                            // value only lands in listAllAuthKeys.
                            if(1 == objDevCAuthRecord.grantStatus)
                            {
                                objInfos._bHasNotActivateGrandID = true;
                                objInfos.listNotActivateAuthKeys.Add(strUpperAuthKey);
                            }

                            // TryAdd is used because the key was just checked absent; later
                            // records for the same MAC take the else branch.
                            dicUpperMacToUpperAuthKeys.TryAdd(strUpperMac, objInfos);
                        }
                        else
                        {
                            dicUpperMacToUpperAuthKeys[strUpperMac].listAllAuthKeys.Add(strUpperAuthKey);
                            if(1 == objDevCAuthRecord.grantStatus)
                            {
                                dicUpperMacToUpperAuthKeys[strUpperMac]._bHasNotActivateGrandID = true;
                                dicUpperMacToUpperAuthKeys[strUpperMac].listNotActivateAuthKeys.Add(strUpperAuthKey);
                            }
                        }

                        /*      生成AUTH 对应的键值对          */
                        if (!dicCloudUserAuthRecords.ContainsKey(strUpperAuthKey))
                        {
                            dicCloudUserAuthRecords.TryAdd(strUpperAuthKey, objDevCAuthRecord);
                        }
                        else
                        {
                            // A repeated auth key keeps only the latest record from the response.
                            dicCloudUserAuthRecords[strUpperAuthKey] = objDevCAuthRecord;
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                // Success is set only after the whole array is walked, so an exception outside the
                // per-record try leaves the result false.
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Chooses the service and field names by device kind and reports success only when the
        /// cloud's error code parses to 0.
        /// </summary>
        public static bool UpdateDevNameToCloud(bool bIsIPCNotNVR,string sDevId, string sDevMac,string sDevNewName, out int nResult, out string sErrorMsg)
        {
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                AccountInfoInDb objAccInfoInDb;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.ForestDev, out objAccInfoInDb))
                {
                    return bRet;
                }


                bool bIsHttps = true;
                bool bIsUseGetApiNotPostApi = false;
                string strPartUrl = "/gateway?service=user_ipc_setting_v2_0.update_name";
                // IPCs and NVRs are renamed through different services, so the partial URL is
                // switched before the host is built from it.
                if(!bIsIPCNotNVR)
                {
                    strPartUrl = "/gateway?service=user_nvr.update";
                }

                HttpRequestType requestType;
                string strForestHost = CloudHostUrlHelper.GetCloudApiHost(ref bIsHttps, bIsUseGetApiNotPostApi, strPartUrl, out requestType);
                Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
                Dictionary<string, string> dicPostDatas = new Dictionary<string, string>
                {
                            {"clientId","YOUR_CLIENT_ID"},
                            {"accessToken",objAccInfoInDb.AccessToken},
                            {"openId",objAccInfoInDb.UniqueKey },
                            {"id", sDevId},
                        };

                // An IPC takes the new name as deviceName; an NVR needs its MAC plus devName, both
                // alongside the shared id.
                if (bIsIPCNotNVR)
                {
                    dicPostDatas.Add("deviceName", sDevNewName);
                }
                else
                {
                    dicPostDatas.Add("mac", sDevMac);   
                    dicPostDatas.Add("devName", sDevNewName);
                }
                string strGetRslt = HttpWebSockHelper.HttpRequestContent(bIsHttps, requestType, strForestHost, dicHeaders, dicPostDatas, Encoding.UTF8
                    , "application/x-www-form-urlencoded;charset=utf-8", out Exception outExp, out sErrorMsg);

                if (StringHelper.IsEmpty(ref strGetRslt))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog | LogWriteFilter._nWebDebugLog, "Cloud-call VMS-UpdateDevNameToCloud none response");
                    return bRet;
                }
                else
                {
                    dynamic objRetResult = JsonConvert.DeserializeObject<dynamic>(strGetRslt);
                    CloudBusinessModule.AnalysisErrorCode(strPartUrl, ref objRetResult, ref nResult, ref sErrorMsg);
                    // A reply that parses but carries a nonzero code leaves the result false while
                    // nResult and sErrorMsg hold the cloud's answer.
                    if (0 == nResult)
                    {
                        bRet = true;
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// On success clears _bIsNeedUploadCloud so the device is not uploaded again; when cloud
        /// access is refused the flag is cleared too and false is returned.
        /// </summary>
        public static bool UploadDevToCloud(ref DeviceInfo objDevMInfo, out int nResult, out string sErrorMsg)
        {
            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                AccountInfoInDb objAccInfoInDb;
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.ForestDev, out objAccInfoInDb))
                {
                    objDevMInfo._bIsNeedUploadCloud = false;
                    return bRet;
                }

                if (null == objDevMInfo)
                {
                    return bRet;
                }

                DevFlagsFromVMS objDevVMSFlags = null;
                DevInfoInDb objDevInDb = null;
                // Both the VMS flags and the database record are needed below; if either getter
                // returns null the upload is abandoned.
                if (null == objDevMInfo.GetDevFlagsFromVMS(ref objDevVMSFlags) || null == objDevMInfo.GetDevInfoInDb(ref objDevInDb))
                {
                    return bRet;
                }

                bool bIsQueryIOTDevOpenId = false;
                string sIOTDevUserOpenId = string.Empty;
                // Only devices typed VMS_DEV_Other are asked about IOT status; other types go
                // straight to the generic account upload.
                if (objDevVMSFlags._nVMSDevType == VMSDevType.VMS_DEV_Other)
                {
                    string sIVID = string.Empty;
                    // A positive answer supplies the device's Ivid, stored on the database record,
                    // and the open id to write into the device.
                    if (QueryIfIsIOTDev(objDevInDb.Uid, ref sIVID, out sIOTDevUserOpenId, out nResult, out sErrorMsg))
                    {
                        bIsQueryIOTDevOpenId = true;
                        objDevInDb.Ivid = sIVID;
                    }
                }

                if (bIsQueryIOTDevOpenId)
                {
                    /*      IOT 设备特殊处理       */
                    WriteOpenIdToIOTDev objIOTDevConfig = new WriteOpenIdToIOTDev();
                    objIOTDevConfig.openid = sIOTDevUserOpenId;
                    objIOTDevConfig.mqttServer = CloudBusinessModule._sIOTMqttServerIPOrHost;           
                    objIOTDevConfig.mqttPort = CloudBusinessModule._nIOTMqttServerPort;
                    objIOTDevConfig.Ivid = objDevInDb.Ivid;
                    objIOTDevConfig.channel = 0;
                    string sCallEventRslt = string.Empty;
                    // The same openid, Ivid, MQTT server, port and channel 0 are sent twice: first
                    // as a serialized command object, then as a CGI query string.
                    string strCallDatas = objIOTDevConfig.ToString();
                    // Encoding.Default is the platform's default code page, so the byte form
                    // depends on the host.
                    byte[] szCallDatas = Encoding.Default.GetBytes(strCallDatas);
                    uint cmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_IOT_OPENID;
                    // The result of this command is not checked; only the CGI call below can stop
                    // the upload.
                    DeviceCmdManager.SetDevCommandEx(objDevInDb.DevMapUniqueKey, cmd, szCallDatas, out sCallEventRslt);

                    string strDoCGI = "cmd=setTorroBexConfigInfo";
                    strDoCGI += "&openid=" + sIOTDevUserOpenId;
                    strDoCGI += "&Ivid=" + objDevInDb.Ivid;
                    strDoCGI += "&mqttServer=" + CloudBusinessModule._sIOTMqttServerIPOrHost;
                    strDoCGI += "&mqttPort=" + CloudBusinessModule._nIOTMqttServerPort.ToString();
                    strDoCGI += "&channel=0";
                    byte[] szDoCGI = Encoding.Default.GetBytes(strDoCGI);
                    // DoCGI gets a 15000 timeout and any nonzero return aborts with false before
                    // polling starts.
                    if (0 != DeviceCmdManager.DoCGI(objDevInDb.DevMapUniqueKey, szDoCGI, ref sCallEventRslt, 15000))
                    {
                        return bRet;
                    }

                    /*      循环100秒查询该 IOT 设备是否已经绑定了 openid , 绑定后成功返回       */
                    DateTime objActiveDateTime = DateTime.Now.AddSeconds(100);
                    // Polls roughly every two seconds until about 100 seconds have passed, about
                    // 50 queries in all; on timeout bRet keeps the last query result.
                    while (true)
                    {
                        try
                        {
                            // Sleeping before the deadline test means the first query runs two
                            // seconds after the CGI call.
                            System.Threading.Thread.Sleep(2000);
                            if (DateTime.Now.CompareTo(objActiveDateTime)>0)
                            {
                                break;
                            }

                            // A failed query keeps the loop running; only a true result ends it
                            // early.
                            bRet = QueryIfIOTDevIsAddedToCloud(objDevInDb.Ivid, out nResult, out sErrorMsg);
                            if (bRet)
                            {
                                // A true result still counts as failure if the cloud returned a
                                // nonzero code or any error text.
                                if (0 != nResult || (sErrorMsg != null && sErrorMsg.Length > 0))
                                {
                                    bRet = false;
                                }
                                break;
                            }
                        }
                        catch(Exception ex)
                        {
                            // An exception inside one pass is logged and the loop keeps polling
                            // until the deadline.
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                }
                else
                {
                    // Non-IOT devices are registered through UploadNewBoundedDevToAccount, which
                    // also fills nResult and sErrorMsg.
                    bRet = UploadNewBoundedDevToAccount(ref objDevMInfo, out nResult, out sErrorMsg);
                }

                // Both paths must succeed with a zero code before the upload flag is cleared;
                // otherwise the flag stays set.
                if (!bRet || 0 != nResult)
                {
                    return bRet;
                }

                objDevMInfo._bIsNeedUploadCloud = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }


            return bRet;
        }

    }
}

/*
 * Lists the devices bound to the logged-in cloud account and converts them into DevInfoInDb
 * entries. Once cloud access and a logged-in account are confirmed, the get_all_devices gateway
 * service is called with the credentials in the headers, and the call is repeated once over plain
 * HTTP under the conditions checked below. Each device list in the reply (ipcList, nvrList, the
 * IoT door_chime and smart_camera lists, ilksList) goes through a generator method that appends to
 * the same output list. The method returns true only when the reply had no error code and every
 * list was processed. Whatever the outcome, the finally block then walks the collected IPC entries
 * and requests rich media server info until one request succeeds.
 */
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.Model.WebJobs;
using System;
using System.Collections.Generic;
using System.Text;
using VMSDatabase.Model.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
        public static bool QueryBoundedDevsInAccount(out List<DevInfoInDb> listDevInfoFromCloud,
            out int nResult, out string sErrorMsg)
        {
            // Dynamic, so the reply's fields can be read by name after
            // JsonConvert.DeserializeObject.
            dynamic recvJson;

            bool bRet = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            // The list stays null when the access check below fails, so the caller can tell that
            // case from an empty account.
            listDevInfoFromCloud = null;
            try
            {
                #region CloudDevs
                //设备在账号中的绑定情况
                recvJson = null;
                // Returns false with a null list when VMS cloud use is not allowed; the finally
                // block still runs but skips the null list.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS))
                {
                    return bRet;
                }
                // Always true at this point, so any false return from here on hands back an empty
                // list, not null.
                if (listDevInfoFromCloud == null)
                {
                    listDevInfoFromCloud = new List<DevInfoInDb>();
                }
                AccountInfoInDb CurrentUserInfo = null;
                bool bHasAccountFromDb = false;
                // Returns false with an empty list when no account is logged in.
                if (false == UserAccessUniqueModule.GetAlreadyLoginedAccount(ref CurrentUserInfo, out bHasAccountFromDb))
                {
                    return bRet;
                }
                bool bIsUseGetApiNotPostApi = true;

                #region OpenID
                {
                    #region 参数准备
                    // Passed by ref to GetCloudApiHost, which can change it; its final value picks
                    // the scheme of the request call.
                    bool bUsingHttps = true;
                    string url;
                    HttpRequestType nHttpRequestType;
                    System.Collections.Generic.Dictionary<string, string> requestParams;
                    System.Collections.Generic.Dictionary<string, string> headerParamsDic;
                    string strGetResult;
                    Exception ex;
                    #endregion

                    #region CallApi.
                    /*
                     * /gateway?service=user_ipc_setting_v3_0.get_all_devices
                     * Content-Type:application/x-www-form-urlencoded
                     * Post Params:
                     * 
                     * clientId
                     * accessToken
                     * openId:account on cloud
                     * needILksDevDetail,true
                     */
                    url = CloudHostUrlHelper.GetCloudApiHost(ref bUsingHttps,
                        bIsUseGetApiNotPostApi,
                        "/gateway?service=user_ipc_setting_v3_0.get_all_devices",
                        out nHttpRequestType);
                    // The body stays empty; every value goes in the headers.
                    requestParams = new System.Collections.Generic.Dictionary<string, string>();
                    // The access token and the account's UniqueKey as openId come from the
                    // logged-in account, so each call reflects the current login.
                    headerParamsDic = new Dictionary<string, string>
                            {
                                { "clientId","<client-id>"},
                                { "accessToken",CurrentUserInfo.AccessToken},
                                {"openId", CurrentUserInfo.UniqueKey},
                                {"needILksDevDetail","true"}
                            };
                    ex = null;
                    strGetResult = HttpWebSockHelper.HttpRequestContent(bUsingHttps,
                         nHttpRequestType,
                         url,
                         requestParams,
                         headerParamsDic,
                         Encoding.UTF8,
                        "application/x-www-form-urlencoded;charset=utf-8", out ex, out sErrorMsg);
                    // Retries only when the call threw an error whose text holds "400" and the
                    // first try was HTTPS with both SSL flags of CloudCertificateBusiness set;
                    // bUsingHttps is cleared before the URL is rebuilt, and the second call's
                    // result and error replace the first.
                    if (ex!=null&& ex.ToString().Contains("400"))
                    {
                        if (bUsingHttps&&CloudCertificateBusiness._bHasSSLAbility&& CloudCertificateBusiness._bIsUsingNewestSSL)
                        {
                            bUsingHttps = false;
                            url = CloudHostUrlHelper.GetCloudApiHost(ref bUsingHttps,
                                    bIsUseGetApiNotPostApi,
                                    "/gateway?service=user_ipc_setting_v3_0.get_all_devices",
                                    out nHttpRequestType);
                            strGetResult = HttpWebSockHelper.HttpRequestContent(bUsingHttps,
                                 nHttpRequestType,
                                 url,
                                 requestParams,
                                 headerParamsDic,
                                 Encoding.UTF8,
                                "application/x-www-form-urlencoded;charset=utf-8", out ex, out sErrorMsg);
                        }
                    }
                    // An empty reply returns false; nResult is still 0 at this point.
                    if (StringHelper.IsEmpty(ref strGetResult))
                    {
                        LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-BoundedDevs none response");
                        return bRet;
                    }
                    // A reply that is not valid JSON throws here and lands in the catch below.
                    recvJson = JsonConvert.DeserializeObject(strGetResult);

                    // AnalysisErrorCode fills nResult and sErrorMsg from the reply.
                    CloudBusinessModule.AnalysisErrorCode("/gateway?service=user_ipc_setting_v3_0.get_all_devices",
                                                ref recvJson,
                                                ref nResult, ref sErrorMsg);
                    // Fails on a nonzero code, on missing data, or when ipcList, bpiBaseList and
                    // nvrList are all absent, so a reply holding only iotList or ilksList counts
                    // as a failure.
                    if ((nResult != 0) ||
                                    (recvJson.data == null) ||
                                    (recvJson.data.ipcList == null &&
                                    recvJson.data.bpiBaseList == null &&
                                    recvJson.data.nvrList == null))
                    {
                        LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-BoundedDevs error");
                        return bRet;
                    }
                    #endregion
                }
                #endregion

                #region 设备类型
                #region IPC
                {
                    // Each list is converted only when ParseDynamicToJArray succeeds; a missing
                    // list is skipped without ending the method.
                    JArray recvDevList = null;
                    if (true ==
                        StringHelper.ParseDynamicToJArray(recvJson.data.ipcList, out recvDevList))
                    {
                        // The first argument is true for the IPC list and false for the NVR list
                        // below; all entries go into the same output list.
                        GenerateDevFromCloudToList(true, (CurrentUserInfo.UniqueKey), ref recvDevList,
                                ref listDevInfoFromCloud);
                    }
                }
                #endregion

                #region NVR
                {
                    JArray recvDevList = null;
                    if (true ==
                        StringHelper.ParseDynamicToJArray(recvJson.data.nvrList, out recvDevList))
                    {
                        GenerateDevFromCloudToList(false, (CurrentUserInfo.UniqueKey), ref recvDevList,
                                ref listDevInfoFromCloud);
                    }
                }
                #endregion

                #region IOT
                {
                    // newIotList is read only when iotList is absent.
                    dynamic iotDevList = recvJson.data.iotList;
                    if (iotDevList == null)
                    {
                        iotDevList = recvJson.data.newIotList;
                    }
                    if (iotDevList != null)
                    {
                        #region Doorbell
                        {
                            // The door_chime and smart_camera lists both go through the same
                            // generator with true, as the IPC list does.
                            JArray recvDevList = null;
                            if (true ==
                                StringHelper.ParseDynamicToJArray(iotDevList.door_chime, out recvDevList))
                            {
                                GenerateDevFromCloudToList(true, (CurrentUserInfo.UniqueKey), ref recvDevList,
                                        ref listDevInfoFromCloud);
                            }
                        }
                        #endregion
                        #region smart camera
                        {
                            JArray recvDevList = null;
                            if (true ==
                                StringHelper.ParseDynamicToJArray(iotDevList.smart_camera, out recvDevList))
                            {
                                GenerateDevFromCloudToList(true, (CurrentUserInfo.UniqueKey), ref recvDevList,
                                        ref listDevInfoFromCloud);
                            }
                        }
                        #endregion
                    }
                }
                #endregion

                #region IVMA
                {
                    // ilksList is the only list converted by GenerateDevFromCloudIlksToList.
                    JArray recvDevList = null;
                    if (true ==
                        StringHelper.ParseDynamicToJArray(recvJson.data.ilksList, out recvDevList))
                    {
                        GenerateDevFromCloudIlksToList(true, (CurrentUserInfo.UniqueKey), ref recvDevList,
                                ref listDevInfoFromCloud);
                    }
                }
                #endregion
                #endregion

                // Set only after every list has been processed without an exception.
                bRet = true;
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "VMS-BoundedDevs end");
                #endregion
            }
            catch (Exception ex)
            {
                // After an exception the result stays false, but the list keeps any entries added
                // before the throw, and the finally block still runs.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                #region 
                /*
                 * 检查是否可以使用富媒体协议
                 */
                try
                {
                    // Runs after early returns as well, whenever the list is not null and
                    // IsNeedGetRichMediaSrvInfo allows it.
                    if (listDevInfoFromCloud != null && CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                    {
                        foreach (var pItem in listDevInfoFromCloud)
                        {
                            try
                            {
                                // Only entries of the two IPC device types are considered.
                                if (pItem.DevType == (uint)CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC || pItem.DevType == (uint)CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_IPC)
                                {
                                    if (pItem.SharedTypeInCloud == 2)//分享出来的不要处理
                                    {
                                        continue;
                                    }
                                    int nGetRichMediaSercerInfoResult = -1;
                                    string errMsg;
                                    // The loop stops at the first device whose lookup succeeds; a
                                    // failed lookup moves on to the next device.
                                    if (CloudRichMediaBusiness.GetRichMediaSrvInfo(pItem.Mac, out nGetRichMediaSercerInfoResult, out errMsg))
                                    {
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The try around each entry means a throwing entry skips only
                                // itself and the loop goes on.
                                ExceptionHelper.ExceptionParser(false, ref ex, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                #endregion
            }
            // Every return inside the try, early ones included, runs the finally block before the
            // caller gets the result.
            return bRet; 
        }
    }
}

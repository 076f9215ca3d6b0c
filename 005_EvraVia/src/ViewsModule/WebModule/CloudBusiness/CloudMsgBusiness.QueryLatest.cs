/*
 * Fetches the newest cloud push messages, either for one device picked by MAC or for all devices
 * of the logged-in account. QueryDevOrDevsLatestCloudMsg checks cloud access, refreshes push
 * server info when CloudHostUrlHelper asks for it, and requires a logged-in account. It then
 * builds a form-encoded request and sends it through HttpWebSockHelper. The JSON reply is checked
 * by CloudBusinessModule.AnalysisErrorCode, and its message array goes to AnalysisCloudMsgToList,
 * which fills the caller's list and id bounds. Rich media server info found in the reply is passed
 * on when needed.
 */
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using System;
using System.Collections.Generic;
using System.Text;
using VMSDatabase.Model.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CynoNia.Model.WinApi;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.Model.WebJobs;
using CynoNia.Defines;
using CynoNia.Model.Http;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    partial class CloudMsgBusiness
    {


        #region [查询最新的云消息]

        /// <summary>
        /// 查询最新的云消息
        /// </summary>
        /// <param name="nStoredMaxMsgId">库中当前最大云消息Id</param>
        /// <param name="sMacForQueryOneDevModeNotAccount">有此数据则为单设备查询</param>
        public static bool QueryDevOrDevsLatestCloudMsg(long nStoredMaxMsgId, string sMacForQueryOneDevModeNotAccount,
                    ref long nMinMsgId, ref long nMaxMsgId,
                    ref List<CloudMsgInfoInDb> listAccountRelatedLatestMsg,
                    out int nResult,
                    out string sErrorMsg,
                    out int nCurrentQueryCount
            )
        {
            // bOk becomes true only after parsing has finished, so every early return reports
            // false.
            bool bOk = false;
            nCurrentQueryCount = 0;

            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                // When VMS cloud use is not allowed the method stops here, leaving nResult and
                // nCurrentQueryCount at 0 and sErrorMsg empty.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.VMS))
                    return false;

                string sTag;
                // Push server info is fetched at most once per call, and the check is repeated
                // afterwards; the sTag from that second check is sent as the "tag" field.
                if (CloudHostUrlHelper.IsNeedGetPushServerInfo(out sTag))
                {
                    CloudCommBusiness.GetPushSrvInfo(out nResult, out sErrorMsg);
                    if(CloudHostUrlHelper.IsNeedGetPushServerInfo(out sTag))
                    {
                        return false;
                    }
                }
                AccountInfoInDb? accountInfoInDb = null;
                // Without a logged-in account no request is sent.
                if(! UserAccessUniqueModule.GetAlreadyLoginedAccount(ref accountInfoInDb, out bool bHasAccountFromDb))
                {
                    return false;
                }

                {
                    bool bIsUseGetApiNotPostApi = true;
                    string sUrl = string.Empty;
                    bool bForOneDevQuery = false;
                    // A null or empty MAC selects account-wide mode; any other value selects
                    // single-device mode.
                    if (sMacForQueryOneDevModeNotAccount != null && sMacForQueryOneDevModeNotAccount.Length > 0)
                    {
                        bForOneDevQuery = true;
                    }
                    //云账户查询服务器消息： /push-msg/queryDevicesLatest
                    //单设备查询消息：       /gateway?service=push-msg.queryLatest
                    string sHttpRequestString = string.Empty;
                    sHttpRequestString = (bForOneDevQuery == true) ? "/gateway?service=push-msg.queryLatest" : "/push-msg/queryDevicesLatest";
                    bool bSsl = false;

                    string suffixUrl = sHttpRequestString;
                    HttpRequestType eHttpRequestType;
                    {
                        // The API is requested as GET, and the helper returns the full URL
                        // together with the request type actually used.
                        sUrl = CloudHostUrlHelper.GetCloudMsgHost(bIsUseGetApiNotPostApi, sHttpRequestString, out eHttpRequestType);
                    }

                    Dictionary<string, string>? httpHeaders = new Dictionary<string, string>();

                    Dictionary<string, string>? httpPostDatas = new Dictionary<string, string>()
                    {
                        {"tag" ,sTag},
                    };

                    // Single-device mode sends the MAC and nMaxMsgId as "msgId"; account mode
                    // sends nMinMsgId as "minMessageID", so a value of 120 goes out as
                    // minMessageID=120.
                    if (bForOneDevQuery == true)
                    {
                        httpPostDatas.Add("ipcMac", sMacForQueryOneDevModeNotAccount.ToString());
                        httpPostDatas.Add("msgId", nMaxMsgId.ToString());
                    }
                    else
                    {
                        httpPostDatas.Add("minMessageID", nMinMsgId.ToString());
                    }
                   

                    // sErrorMsg is overwritten here by the request's own error text.
                    string sHttpResult = HttpWebSockHelper.HttpRequestContent(bSsl,
                        eHttpRequestType,
                        sUrl,
                        httpHeaders,
                        httpPostDatas,
                        Encoding.UTF8,
                        "application/x-www-form-urlencoded;charset=utf-8",
                        out Exception? ret_exp,
                        out sErrorMsg);

                    #region [-parse data-]
                    // An empty reply is logged and treated as failure; nResult keeps whatever
                    // GetPushSrvInfo left in it, or 0.
                    if (StringHelper.IsEmpty(ref sHttpResult))
                    {
                        LogHelper.WriteDebugLog(nResult, LogWriteFilter._nCloudMsgDebugLog, "Cloud-call VMS-DevsLatestMsg none response");

                        return false;
                    }

                    dynamic? d = JsonConvert.DeserializeObject<object>(sHttpResult);
                    // AnalysisErrorCode can set nResult and sErrorMsg from the reply; a nonzero
                    // nResult or a missing data node counts as failure.
                    CloudBusinessModule.AnalysisErrorCode(suffixUrl, ref d!, ref nResult, ref sErrorMsg);
                    {
                        bool bResult = (nResult == 0);

                        if (!bResult || d!.data == null)
                        {
                            LogHelper.WriteDebugLog(nResult, LogWriteFilter._nCloudMsgDebugLog, "VMS-DevsLatestMsg error");
                            return false;
                        }
                    }
                    #endregion


                    JArray? taskArray = null;
                    // The reply shapes differ: in single-device mode data itself is the array,
                    // while in account mode the array sits under data.msgList.
                    if(bForOneDevQuery)
                    {
                        if (StringHelper.ParseDynamicToJArray(d.data, out taskArray) == false)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (d.data != null)
                        {
                            if (d.data.minMsgNum != null)
                            {
                                int nMinMsgNum = d.data.minMsgNum;
                            }

                            if (StringHelper.ParseDynamicToJArray(d.data.msgList, out taskArray) == false)
                            {
                                return false;
                            }
                        }
                    }
                    

                    // AnalysisCloudMsgToList receives the stored maximum id and the ref id bounds,
                    // fills the caller's list, sets nCurrentQueryCount and hands back a rich media
                    // server string.
                    AnalysisCloudMsgToList(nStoredMaxMsgId, ref nMinMsgId, ref nMaxMsgId, ref taskArray, 
                        ref listAccountRelatedLatestMsg,
                        out nCurrentQueryCount,out string sRichMediaSrvInfo);
                    bool bNeedParseRichMediaUrl = false;
                    if (CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                    {
                        bNeedParseRichMediaUrl = true;
                    }
                    // Rich media server info is processed only when the helper reports it is
                    // needed and the string is non-empty; its result and error are discarded, so
                    // they never change this method's return value.
                    if (bNeedParseRichMediaUrl && sRichMediaSrvInfo != null && sRichMediaSrvInfo.Length > 0)
                    {
                        CloudRichMediaBusiness.GetRichMediaSrvInfo(sRichMediaSrvInfo, out int nTempResult, out string sTempError);
                    }

                    bOk = true;

                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nCloudMsgDebugLog, "VMS-DevsLatestMsg end");
                }
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionHelper and not rethrown; the method then
                // returns the current bOk, which is still false unless the throw came after
                // success was recorded.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bOk;
        } // end function

        #endregion
    }
}

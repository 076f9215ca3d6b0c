/*
 * Queries a device's cloud recordings over HTTP GET in three steps that share one pattern.
 * GetRecordDateList returns the local calendar days that have footage, GetRecordList returns the
 * clipped recording intervals for one local day, and GetRecordPlayUrl returns a play or download
 * address for one recording start value. Each method first checks playback access and a logged-in
 * account, then builds its URL from the store address in CloudHostUrlHelper._objCloudSecureSrvInfo
 * and signs the form with the sign and expire values of CloudHostUrlHelper._objCloudSrvSignInfo,
 * so that shared state must be filled before any call. Every reply passes through
 * CloudBusinessModule.AnalysisErrorCode before its JSON body is read. Exceptions are logged and
 * turn into a false return; they are never thrown to the caller.
 */
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.WebJobs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CynoNia.Model.WinApi;
using static CynoNia.Defines.GlobalDefines;
using System.Text;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    /// <summary>
    /// 云录像界面用的业务类
    /// </summary>
    class CloudRecordBusiness
    {
        /// <summary>
        /// 获取设备云录像的日期列表
        /// </summary>
        public static bool GetRecordDateList(string sDevMac, 
                                                ref DeviceInfo objDeviceInfo, 
                                                out int nResult, out string sErrorMsg,
                                                out DateTime objLatestRecordDate,
                                                out ConcurrentDictionary<DateTime, bool> dicRecordDates)
        {
            /* 按下面逻辑查出的信息：
             * 查询有录像的日期列表
             * UTC时区：由于录像时间ticks是相对1970-1-1 00:00:00.000 UTC时间
             * 打点是UTC时间，查询过来的录像列表是UTC时间，
             * 转换过来的_objRecordDateList需要修正为当前时区时间(UI显示Calender用的本地时间)
             * 由于_objRecordDateList给到CalenderDateInfo[]使用，所以修正过来的是零点时间
             * 从CalenderDateInfo数组中读取的信息是零点时间，需要服务器修正时间后，传入CalenderPlayService实例
             * 
             * 录像播放接口为：http://server/stream/gateway?service=record.play
             * 录像时间使用的是unix时间，即UTC时间，注意要修正到本地时间
             * 
             * 录像下载接口为：http://server/stream/gateway?service=record.download
             */
            JArray array = null;

            // Set only once the signed form has been built. The finally block uses it so that the
            // service-info refresh runs only for failures at or after the request, not for the
            // early access, account or rich-media checks.
            bool bIsSignedIn = false;
            bool bResult = false;
            // Every out value gets a default first so each early return leaves it assigned: zero
            // result, empty message, no date map, and _obj1970Time as the latest date.
            nResult = 0;
            sErrorMsg = string.Empty;

            // Stays null unless the dateList array parses, so callers must check the return value
            // or test for null before use.
            dicRecordDates = null;
            objLatestRecordDate = _obj1970Time;

            try
            {
                #region 基础判断

                /* 可细分的云存储类型的处理
                 */
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.Playback))
                {
                    // Playback is not permitted for this usage type, so the method returns false
                    // with nResult still zero and an empty message.
                    return bResult;
                }

                /* 云安全服务信息
                 */
                VMSDatabase.Model.Database.AccountInfoInDb objAccountInfo = null;
                bool bHasAccountFromDb;
                // The account object itself is never read here; the call only has to report that
                // an account is logged in.
                if (!ViewsModule.DataBaseModule.UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objAccountInfo, out bHasAccountFromDb))
                {
                    return bResult;
                }

                /* VMS云服务请求记录录像信息
                 */
                if (CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                {
                    int nRichMediaResult;
                    string sRichMediaErrorMsg;
                    // The result of this call is ignored. Success is judged by asking
                    // IsNeedGetRichMediaSrvInfo again right after it.
                    CloudRichMediaBusiness.GetRichMediaSrvInfo(sDevMac, out nRichMediaResult, out sRichMediaErrorMsg);

                    if (CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                    {
                        /* 连不上，可能没有这个服务，由上层调用者按情况处理
                         */
                        return bResult;
                    }
                }

                #endregion

                #region HTTP请求

                /* /gateway?service=record.date.query
                 */
                bool bIsHttps = false;

                /* Url＝“http://server/stream/gateway?service=record.date.query"
                 * 由于录像时间ticks是相对1970-1-1 00:00:00.000 UTC时间
                 */
                string sAPIRoute = "/gateway?service=record.date.query";
                // The route string is reused below as the key for AnalysisErrorCode, so it must
                // stay equal to the service part of this URL.
                string sRequestUrl = CloudHostUrlHelper._objCloudSecureSrvInfo.data.storeUrl + "/stream" + sAPIRoute;
                
                Dictionary<string, string> headerParam = new Dictionary<string, string>();
                // These values go out as the form of a GET request. The ipcMac and version fields
                // are sent as empty strings.
                Dictionary<string, string> formParam = new Dictionary<string, string>()
                {
                    {"devId", sDevMac },
                    {"ipcMac", "" },
                    {"sessionToken", CloudHostUrlHelper._objCloudSrvSignInfo.data.sign},
                    {"timestamp", CloudHostUrlHelper._objCloudSrvSignInfo.data.expire},
                    {"version", "" },
                };

                // Set after the form is built because reading the sign info above can throw. A
                // throw there leaves this false, so no refresh runs.
                bIsSignedIn = true;

                /* 录像查询有关
                 */
                Exception objExp;
                // An empty reply is treated as no response. sErrorMsg keeps whatever text the
                // helper set, and that text reaches the caller.
                string sResult = HttpWebSockHelper.HttpRequestContent(bIsHttps, HttpRequestType.GET,
                                                                sRequestUrl, headerParam, formParam, 
                                                                Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", 
                                                                out objExp, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetRecordDateList none response");
                    return bResult;
                }

                /* 解析错误码
                 */
                object outParam = JsonConvert.DeserializeObject(sResult);
                // AnalysisErrorCode fills nResult and sErrorMsg from the parsed body. Any non-zero
                // nResult ends the call with false.
                CloudBusinessModule.AnalysisErrorCode(sAPIRoute, ref outParam, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    return bResult;
                }
                
                // dateList must convert to a JArray. If it is missing or is not an array, the
                // method returns false and the date map stays null.
                if (StringHelper.ParseDynamicToJArray(((dynamic)outParam).dateList, out array))
                {
                    // A new map is created on every successful call; it never merges with an
                    // earlier result.
                    dicRecordDates = new ConcurrentDictionary<DateTime, bool>();

                    foreach (var element in array)
                    {
                        try
                        {
                            DateTime objTime;
                            // Each entry is parsed with the US culture as eight date digits, a
                            // literal T and six time digits. It is then shifted from UTC to local
                            // time, so a stamp near midnight UTC can land on the previous or next
                            // local day.
                            TimeHelper.CalcUTCTimeToPCTime(DateTime.ParseExact(element.ToString(),
                                                                "yyyyMMddTHHmmss",
                                                                GlobalDefines._objUSCultureInfo), out objTime);

                            /* 更新最后一个录像日期
                             */
                            if (objLatestRecordDate.CompareTo(objTime) < 0)
                            {
                                // Keeps the full local time of the newest entry, not just its day.
                                // If no entry is newer than _obj1970Time, the default stays.
                                objLatestRecordDate = objTime;
                            }

                            // The map is keyed by local midnight, so several recordings on one day
                            // produce a single true entry for the calendar.
                            if (dicRecordDates.ContainsKey(objTime.Date))
                            {
                                continue;
                            }

                            dicRecordDates.TryAdd(objTime.Date, true);
                        }
                        catch (Exception ex)
                        {
                            // A malformed entry is logged and skipped, and the rest of the list
                            // still loads.
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }

                    // This is true even when every entry failed to parse, which leaves an empty
                    // map.
                    bResult = true;
                }
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    if (!bResult)
                    {
                        // On a failure after the request was built, the device's supported cloud
                        // services are refreshed. objDeviceInfo is passed by ref, so that call may
                        // replace the caller's object; its own result and message are discarded.
                        if ((bIsSignedIn) && (objDeviceInfo != null))
                        {
                            int nResult2;
                            string sErrorMsg2;
                            CynoNia.Defines.CloudDefines.DevCloudMultiServiceInfo objDevMultiSrvs;
                            CloudDevBusiness.GetDevMultiSupportedSrvInfos(sDevMac, ref objDeviceInfo, out nResult2, out sErrorMsg2, out objDevMultiSrvs);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the refresh is only logged and does not change the returned
                    // value.
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

            return bResult;
        }

        /// <summary>
        /// 获取某个日期的录像列表
        /// </summary>
        public static bool GetRecordList(string sDevMac, ref DateTime objSearchDate,
                                            ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos,
                                            out int nResult, out string sErrorMsg)
        {
            // Same guard flag as in GetRecordDateList. It decides whether the finally block
            // re-queries authorization records.
            bool bIsSignedIn = false;
            bool bResult = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            try
            {
                // The caller owns the list. New intervals are added to it, and nothing already in
                // it is removed.
                if (listRecordInfos == null)
                {
                    return bResult;
                }

                #region 基础判断

                /* 可细分的云存储类型的处理
                 */
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.Playback))
                {
                    return bResult;
                }

                /* 云安全服务信息
                 */
                VMSDatabase.Model.Database.AccountInfoInDb objAccountInfo = null;
                bool bHasAccountFromDb;
                if (!ViewsModule.DataBaseModule.UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objAccountInfo, out bHasAccountFromDb))
                {
                    return bResult;
                }

                /* VMS云服务请求记录录像信息
                 */
                if (CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                {
                    int nRichMediaResult;
                    string sRichMediaErrorMsg;
                    // As above, the outcome of this call is judged only by the second
                    // IsNeedGetRichMediaSrvInfo check.
                    CloudRichMediaBusiness.GetRichMediaSrvInfo(sDevMac, out nRichMediaResult, out sRichMediaErrorMsg);

                    if (CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                    {
                        /* 连不上，可能没有这个服务，由上层调用者按情况处理
                         */
                        return bResult;
                    }
                }

                #endregion

                #region HTTP请求

                /* /gateway?service=record.query
                 */
                bool bIsHttps = false;

                /* VMS使用简易方法查询，但可能性能不好
                 */
                string sAPIRoute = "/gateway?service=record.query";
                string sRequestUrl = CloudHostUrlHelper._objCloudSecureSrvInfo.data.storeUrl + "/stream" + sAPIRoute;

                // The query window is one local day, from midnight to one second before the next
                // midnight. A search time of 15:30 gives 00:00:00 to 23:59:59 of that day; the
                // time of day in objSearchDate is ignored, and the value is never written back.
                DateTime objDateBegin = objSearchDate.Date;
                DateTime objDatetBeginBottom = objDateBegin;
                DateTime objDateEnd = objDateBegin.AddDays(1).AddSeconds(-1);

                DateTime objDateBeginSDK;
                // The same local bounds are converted to UTC and then to seconds since 1970 to
                // form recordSt and recordEt.
                TimeHelper.CalcPCTimeToUTCTime(objDateBegin, out objDateBeginSDK);

                DateTime objDateEndSDK;
                TimeHelper.CalcPCTimeToUTCTime(objDateBegin.AddDays(1).AddSeconds(-1), out objDateEndSDK);

                ulong nBegintime = TimeHelper.TransformTimeTo1970Secs(objDateBeginSDK);
                ulong nEndTime = TimeHelper.TransformTimeTo1970Secs(objDateEndSDK);

                Dictionary<string, string> headerParam = new Dictionary<string, string>();
                Dictionary<string, string> formParam = new Dictionary<string, string>()
                {
                    {"devId", sDevMac },
                    /* 客户端固定的value
                     */
                    {"sessionToken", CloudHostUrlHelper._objCloudSrvSignInfo.data.sign},
                    /* 查询录像有关
                     */
                    {"recordSt", nBegintime.ToString()},
                    {"recordEt", nEndTime.ToString()},
                    {"timestamp", CloudHostUrlHelper._objCloudSrvSignInfo.data.expire},
                    {"version", "" },
                };

                // From here on, a failed call triggers the authorization re-query in the finally
                // block.
                bIsSignedIn = true;

                Exception objExp;
                string sResult = HttpWebSockHelper.HttpRequestContent(bIsHttps, HttpRequestType.GET,
                                                                sRequestUrl, headerParam, formParam, 
                                                                Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", 
                                                                out objExp, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetRecordList none response");
                    return bResult;
                }

                /* 解析错误码
                 */
                object outParam = JsonConvert.DeserializeObject(sResult);
                CloudBusinessModule.AnalysisErrorCode(sAPIRoute, ref outParam, ref nResult, ref sErrorMsg);
                // Success is decided only by the error code. The body is still parsed below when
                // nResult is non-zero, and the return value does not depend on how many records
                // load.
                if (nResult == 0)
                {
                    bResult = true;
                }

                /* 解析库
                 */
                CynoNia.Defines.CloudDefines.CloudRecordInfo objCloudRecordInfo 
                        = JsonConvert.DeserializeObject<CynoNia.Defines.CloudDefines.CloudRecordInfo>(sResult);
                // When the body has no recordList, the method returns the result decided by the
                // error code.
                if ((object)objCloudRecordInfo.recordList == null)
                {
                    return bResult;
                }

                JArray recordList;
                if (!StringHelper.ParseDynamicToJArray((object)objCloudRecordInfo.recordList, out recordList))
                {
                    return bResult;
                }

                // Keyed by the start value as text, so a repeated start keeps only the first end
                // and type seen.
                ConcurrentDictionary<string, CynoNia.Defines.CloudDefines.CloudRecordTimeInfo> objDicKeyValues
                        = new ConcurrentDictionary<string, CynoNia.Defines.CloudDefines.CloudRecordTimeInfo>();
                foreach (var element in recordList)
                {
                    try
                    {
                        /* "0": [
                         *      1568470560000,
                         *      1568470573000,
                         *      "30",
                         *      "0"
                         *  ]
                         */
                        string[] sRecordInfo = element.ToString().Replace("\"", "").Replace("{", "").Replace("}", "").Replace("[", "").Replace("]", "").Replace("\r", "").Replace("\n", "").Replace(" ", "").Split(',');
                        // Quotes, braces, brackets, line breaks and spaces are all stripped before
                        // the split on commas. A four-value array therefore yields start, end,
                        // type and a fourth field that is not used. Elements with fewer than three
                        // parts are skipped.
                        if (sRecordInfo == null) continue;
                        if (sRecordInfo.Length < 3) continue;

                        //detail values : {"1566848085000", "1566848094000", "30", "0"}
                        if (objDicKeyValues.ContainsKey(sRecordInfo[0])) continue;

                        objDicKeyValues.TryAdd(sRecordInfo[0], new CynoNia.Defines.CloudDefines.CloudRecordTimeInfo { sEndTime = sRecordInfo[1], sType = sRecordInfo[2] });
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                foreach (KeyValuePair<string, CynoNia.Defines.CloudDefines.CloudRecordTimeInfo> item in objDicKeyValues)
                {
                    try
                    {
                        // Convert.ToUInt64 throws on text that is not a number, and the catch
                        // below then skips that record.
                        ulong nBeginTimeTicks = Convert.ToUInt64(item.Key);
                        ulong nEndTimeTicks = Convert.ToUInt64(item.Value.sEndTime);

                        /* 该区间内没有录像
                         */
                        if (nBeginTimeTicks >= nEndTimeTicks)
                        {
                            // Intervals whose end is not after their start are dropped.
                            continue;
                        }

                        // Converted to local times so they can be compared with the local day
                        // bounds built above.
                        DateTime objBeginTime = TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset(nBeginTimeTicks);
                        DateTime objEndTime = TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset(nEndTimeTicks);

                        /* 把录像区间限制在查询当天之内
                         */
                        if (objBeginTime.CompareTo(objDatetBeginBottom) < 0)
                        {
                            // Clamping, traced: a record from 23:50 on the previous day to 00:10
                            // starts at 00:00:00. One from 23:55 to 00:05 on the next day ends at
                            // 23:59:59. One that starts after 23:59:59 is skipped.
                            objBeginTime = objDatetBeginBottom;
                        }
                        else if(objBeginTime.CompareTo(objDateEnd) > 0)
                        {
                            /* 无效区域，不理会
                             */
                            continue;
                        }

                        if (objEndTime.CompareTo(objDatetBeginBottom) < 0)
                        {
                            // When the end falls before the day's midnight, it is pulled to
                            // midnight, and the check below then drops the interval because begin
                            // equals end.
                            objEndTime = objDatetBeginBottom;
                        }
                        else if(objEndTime.CompareTo(objDateEnd) > 0)
                        {
                            objEndTime = objDateEnd;
                        }

                        if (objBeginTime >= objEndTime)
                        {
                            // Drops intervals that collapse to zero length after clamping.
                            continue;
                        }

                        // The type text is cast to RecordType and is also kept as the raw integer.
                        int nRecordType = Convert.ToInt32(item.Value.sType);

                        // SortedList keeps intervals ordered by clamped local begin time. Add
                        // throws on a key that already exists, for example when two records are
                        // both clamped to midnight, and the catch then drops the later one. The
                        // tick fields keep the unclamped server values.
                        listRecordInfos.Add(objBeginTime, new DevPlaybackInfos
                        {
                            _nPlaybackPathType = PlaybackPathType.CloudPath,
                            _nVMSRecordType = (RecordType)nRecordType,
                            _nSDKRecordType = nRecordType,

                            _objBeginTime = objBeginTime,
                            _objEndTime = objEndTime,

                            _nBeginTimeTicks = nBeginTimeTicks,
                            _nEndTimeTicks = nEndTimeTicks,
                        });
                    }
                    catch (Exception ex)
                    {
                        // One bad record is logged and skipped without stopping the loop.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    if (!bResult)
                    {
                        if (bIsSignedIn)
                        {
                            int nResult2;
                            string sErrorMsg2;
                            // On a failure after the request was built, the cloud storage and push
                            // authorization records are queried again, and their outputs are
                            // discarded.
                            CloudBusinessModule.QueryAllCloudStorageNPushAuthRecords(out nResult2, out sErrorMsg2);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

            return bResult;
        }

        /// <summary>
        /// 获取录像的播放和下载Url接口
        /// </summary>
        public static bool GetRecordPlayUrl(bool bIsGetPlayUrlNotDownloadUrl, 
                                           string sDevMac,
                                           string sRecordStartTicks,
                                           out int nResult, out string sErrorMsg,
                                           out string sPlayUrl)
        {
            // Unlike the two list queries, this method never fetches missing service info and
            // never refreshes anything on failure. It only reports the reason in sErrorMsg.
            bool bResult = false;
            nResult = 0;
            sErrorMsg = string.Empty;
            sPlayUrl = string.Empty;

            try
            {
                #region 基础判断

                /* 可细分的云存储类型的处理
                 */
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.Playback))
                {
                    sErrorMsg = string.Format("Can not Access");
                    return bResult;
                }

                /* 云安全服务信息
                 */
                VMSDatabase.Model.Database.AccountInfoInDb objAccountInfo = null;
                bool bHasAccountFromDb;
                if (!ViewsModule.DataBaseModule.UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objAccountInfo, out bHasAccountFromDb))
                {
                    sErrorMsg = string.Format("No Account");
                    return bResult;
                }

                /* VMS云服务请求记录录像信息
                 */
                if (CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                {
                    // Returns at once while the info is still needed, instead of fetching it as
                    // the list methods do.
                    sErrorMsg = string.Format("Need Rich Media Info");
                    return bResult;
                }

                #endregion

                #region HTTP 请求

                bool bIsHttps = false;

                /* /gateway?service=record.play
                 * /gateway?service=record.download
                 */
                string sAPIRoute = bIsGetPlayUrlNotDownloadUrl
                                    ? "/gateway?service=record.play"
                                    : "/gateway?service=record.download";
                // The flag chooses the play service or the download service, and the same route
                // string feeds AnalysisErrorCode.
                string sRequestUrl = CloudHostUrlHelper._objCloudSecureSrvInfo.data.storeUrl + "/stream" + sAPIRoute;
                
                Dictionary<string, string> headerParam = new Dictionary<string, string>();
                // sRecordStartTicks is sent unchanged as recordSt, and no range end is sent.
                Dictionary<string, string> formParam = new Dictionary<string, string>()
                {
                    {"devId", sDevMac },
                    {"ipcMac", "" },
                    {"sessionToken", CloudHostUrlHelper._objCloudSrvSignInfo.data.sign},
                    {"timestamp", CloudHostUrlHelper._objCloudSrvSignInfo.data.expire},
                    {"recordSt", sRecordStartTicks },
                    {"version", "" },
                };

                Exception objExp;
                string sResult = HttpWebSockHelper.HttpRequestContent(bIsHttps, HttpRequestType.GET,
                                                                sRequestUrl, headerParam, formParam,
                                                                Encoding.UTF8, "application/x-www-form-urlencoded;charset=utf-8", 
                                                                out objExp, out sErrorMsg);
                if (StringHelper.IsEmpty(ref sResult))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nWebDebugLog, "Cloud-call VMS-GetRecordPlayUrl none response");
                    return bResult;
                }

                /* 解析错误码
                 */
                object outParam = JsonConvert.DeserializeObject(sResult);
                // A non-zero code returns false with an empty sPlayUrl.
                CloudBusinessModule.AnalysisErrorCode(sAPIRoute, ref outParam, ref nResult, ref sErrorMsg);
                if (nResult != 0)
                {
                    return bResult;
                }

                // Selection order: recordUrl is used if present, otherwise downloadUrl, and
                // secureUrl replaces either one when it is present.
                if(((dynamic)outParam).recordUrl != null)
                {
                    sPlayUrl = ((dynamic)outParam).recordUrl.ToString();
                }
                else if(((dynamic)outParam).downloadUrl != null)
                {
                    sPlayUrl = ((dynamic)outParam).downloadUrl.ToString();
                }

                if(((dynamic)outParam).secureUrl != null)
                {
                    sPlayUrl = ((dynamic)outParam).secureUrl.ToString();
                }

                // When all three fields are absent, sPlayUrl stays empty and the method returns
                // false with nResult zero.
                if((sPlayUrl != null) && (sPlayUrl.Length > 0))
                {
                    /* Json库抓的“\”需要去掉
                     */
                    sPlayUrl = sPlayUrl.Replace("\\", "");

                    bResult = true;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions, including missing fields in the dynamic access above, are logged and
                // give false.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }
    }
}

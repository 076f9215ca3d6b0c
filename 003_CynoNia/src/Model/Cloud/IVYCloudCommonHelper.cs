/*
 * Fetches text over HTTP and keeps a local cache of repeated MAC/UID records, which it uses to
 * decide which UID a device should log in with. QueryHttpInfos blocks on the async
 * QueryInfosByHttp, which turns any failure into a string starting with "EX:" so success can be
 * told by that prefix. WriteNewestCloudRepeatedUidToLocal saves the records as JSON in a temp file
 * and their lastupdate stamp in a .md marker file. ReadNewestCloudRepeatedUidToLocal compares that
 * stamp with the caller's and, when it differs, clears and rebuilds the caller's dictionaries
 * through ReadNewestCloudRepeatedUidToLocalEx. JudgeNUseCorrectUid refreshes the cache at most
 * every five minutes, then matches the device by MAC and falls back to
 * CheckIfRepeatedUidAtNoDevMac. All cache state belongs to the caller and is passed in by ref.
 */
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model.VMSHelper;

using System;
using System.IO;
using System.Windows;
using System.Threading.Tasks;

using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.Concurrent;
using VMSDatabase.Model.Database;

namespace CynoNia.Model.Cloud
{
    /******************************************************************
     * 
     * class of IVYCloudCommonHelper
     * 
     ******************************************************************/

    public class IVYCloudCommonHelper
    {
        /// <summary>
        /// Prefix that marks a response string as an error text built by QueryInfosByHttp; any
        /// response starting with it counts as a failure.
        /// </summary>
        private const string _sExceptionMsgHead = "EX:";
        /******************************************************************
         * 
         * static function of QueryHttpInfos
         * 
         ******************************************************************/
        public static bool QueryHttpInfos(string sHttpRequestUrl, out string sResponseDecrypted)
        {
            // Returns true only when a response arrived and does not start with "EX:"; on false,
            // sResponseDecrypted may still hold the error text with the exception details.
            bool bRet = false;
            sResponseDecrypted = String.Empty;
            try
            {
                Task<string> objResponseDecrypted = QueryInfosByHttp(sHttpRequestUrl);
                if (objResponseDecrypted == null)
                {
                    return bRet;
                }
                // Waits up to 25000 ms (5000 * 5), but reading Result on the next line blocks
                // until the task completes, so this timeout does not cap the total wait.
                objResponseDecrypted.Wait(5000 * 5);
                sResponseDecrypted = objResponseDecrypted.Result;
                // Network exceptions are caught inside QueryInfosByHttp, so they arrive here as an
                // "EX:" string rather than as a throw.
                bRet = sResponseDecrypted.StartsWith(_sExceptionMsgHead) ? false : true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bRet;
        }
        /******************************************************************
         * 
         * function of QueryInfosByHttp
         * 
         ******************************************************************/
        private static async Task<string> QueryInfosByHttp(string sHttpRequestUrl)
        {
            string sResponse;
            string sException = String.Empty;
            try
            {
                sResponse = await HttpWebSockHelper.GetHttpClient(false, sHttpRequestUrl).GetStringAsync(sHttpRequestUrl);
            }
            catch (Exception ex)
            {
                // The literal repeats _sExceptionMsgHead; if either one changes, the other must
                // change with it or failures will be reported as success.
                sException = "EX:网络异常，请稍后（或重启后）重试" + "\n\n" + ex.ToString();
                ExceptionHelper.ExceptionParser(false, ex);
                sResponse = sException;
            }
            return sResponse;
        }
        /******************************************************************
         * 
         * static function of JudgeNUseCorrectUid
         * 
         ******************************************************************/
        public static bool JudgeNUseCorrectUid(bool bIsResetToEmptyAtRepeatedUid,
            ref ulong nCurrentRepeatedUidDataTimeStamp,
            ref DateTime objLocalRepeatedUidRefreshInterval,
            ref CloudRepeatUidInfo objDecodedCloudRepeatUidInfo,
            ref ConcurrentDictionary<int, CloudRepeatMacOrUidRecords> dicRepeatMacOrUidInfos,
            ref ConcurrentDictionary<string, List<int>> dicRepeatedMacToIndexs,
            ref ConcurrentDictionary<string, List<long>> dicRepeatedUidToIndexs,
            ref DevInfoInDb objDevInfoInDb,
            out bool bHasDetectedUidRepeated,
            out string sLoginUid,
            bool bIsNeedCutUid = true,
            bool bIsRefreshImmediately = false)
        {
            // The outputs are reset first so that every return, including the catch path, leaves
            // them defined. The method returns false when there is no device info, when the no-MAC
            // check finds a repeated source UID, or on an exception, and true otherwise.
            bHasDetectedUidRepeated = false;
            sLoginUid = String.Empty;
            try
            {
                // The old stamp is passed on so the reload can be skipped when the marker file
                // still shows the same stamp.
                ulong nOldRepeatedUidDataTimeStamp = nCurrentRepeatedUidDataTimeStamp;
                bool bShouldReadUidToLocal = false;
                // A reload is needed when nothing is cached yet, when the caller forces it, or
                // when the refresh deadline has passed.
                if (objDecodedCloudRepeatUidInfo == null)
                {
                    bShouldReadUidToLocal = true;
                }
                else if (bIsRefreshImmediately)
                {
                    bShouldReadUidToLocal = true;
                }
                else if (objLocalRepeatedUidRefreshInterval.CompareTo(DateTime.Now) < 0)
                {
                    bShouldReadUidToLocal = true;
                }
                if (bShouldReadUidToLocal)
                {
                    // The deadline is moved before the read, so even a failed read waits five
                    // minutes before it is retried, unless a reload is forced or nothing is
                    // cached.
                    objLocalRepeatedUidRefreshInterval = DateTime.Now.AddMinutes(5);
                    // Overwrites the caller's stamp with the marker file's value, or with 0 when
                    // there is no marker file or the read fails.
                    ReadNewestCloudRepeatedUidToLocal(nOldRepeatedUidDataTimeStamp,
                        ref objDecodedCloudRepeatUidInfo,
                        ref dicRepeatMacOrUidInfos,
                        ref dicRepeatedMacToIndexs,
                        ref dicRepeatedUidToIndexs,
                        out nCurrentRepeatedUidDataTimeStamp);
                }
                string sCurrentDevUid = String.Empty;
                sLoginUid = String.Empty;
                if (objDevInfoInDb != null)
                {
                    sCurrentDevUid = objDevInfoInDb.Uid;
                    // The cloud UID is preferred: for example, UidFromCloud "ABC" and Uid "XYZ"
                    // give "ABC", while a null or empty UidFromCloud gives "XYZ".
                    sLoginUid = (objDevInfoInDb.UidFromCloud != null && objDevInfoInDb.UidFromCloud.Length > 0) ? objDevInfoInDb.UidFromCloud : objDevInfoInDb.Uid;
                }
                if (objDevInfoInDb == null)
                {
                    return false;
                }
                string sMatchedLocalUid = String.Empty;
                string sDevMac = objDevInfoInDb.Mac;
                // Each index listed under this MAC points to a record. The first record whose
                // source UID, cut at '@', equals the device Uid supplies the target UID; for
                // example, suid "XYZ@2" matches the device Uid "XYZ".
                if (sDevMac != null && sDevMac.Length > 0 &&
                    dicRepeatedMacToIndexs != null && dicRepeatedMacToIndexs.ContainsKey(sDevMac))
                {
                    foreach (var pair in dicRepeatedMacToIndexs[sDevMac])
                    {
                        if (dicRepeatMacOrUidInfos.ContainsKey(pair))
                        {
                            string sLocalUid = dicRepeatMacOrUidInfos[pair].suid;
                            if (StringHelper.IsEmpty(in sLocalUid))
                            {
                                continue;
                            }
                            // Everything from the first '@' onward is dropped before comparing; a
                            // suid with no '@' is compared whole.
                            int nIndexOfTailing = sLocalUid.IndexOf('@');
                            if (nIndexOfTailing >= 0)
                            {
                                sLocalUid = sLocalUid.Substring(0, nIndexOfTailing);
                            }
                            if (sLocalUid != sCurrentDevUid)
                            {
                                continue;
                            }
                            sMatchedLocalUid = dicRepeatMacOrUidInfos[pair].tuid;
                            break;
                        }
                    }
                }
                // With no MAC match, the device Uid is checked against every record. If it appears
                // as a source UID, the method returns false with an empty login UID; otherwise it
                // returns true with the login UID chosen above.
                if (StringHelper.IsEmpty(in sMatchedLocalUid))
                {
                    if (sCurrentDevUid != null && sCurrentDevUid.Length > 0)
                    {
                        if (CheckIfRepeatedUidAtNoDevMac(sCurrentDevUid, ref dicRepeatMacOrUidInfos, out bHasDetectedUidRepeated, out List<string> listLoginUid))
                        {
                            sLoginUid = String.Empty;
                            return false;
                        }
                    }
                    return true;
                }
                string sLocalRepeatedUid;
                // bIsNeedCutUid later chooses between this CutTheUidTail output and the untouched
                // tuid.
                StringHelper.CutTheUidTail(sMatchedLocalUid, out sLocalRepeatedUid);
                if (sLocalRepeatedUid != null && sLocalRepeatedUid.Length > 0)
                {
                    // A repeat is reported only when the target differs from the chosen login UID.
                    // When they are equal, the method returns true with the flag still false and
                    // sLoginUid unchanged.
                    if (sLocalRepeatedUid != sLoginUid)
                    {
                        bHasDetectedUidRepeated = true;
                        // In reset mode the caller gets true, the repeat flag set and an empty
                        // login UID, instead of the substituted UID.
                        if (bIsResetToEmptyAtRepeatedUid)
                        {
                            sLoginUid = String.Empty;
                            return true;
                        }
                        sLoginUid = (bIsNeedCutUid) ? sLocalRepeatedUid : sMatchedLocalUid;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // sLoginUid may already have been set before the exception, even though false is
                // returned.
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }
        /******************************************************************
         * 
         * static function of CheckIfRepeatedUidAtNoDevMac
         * 
         ******************************************************************/
        public static bool CheckIfRepeatedUidAtNoDevMac(string sLocalUid,
            ref ConcurrentDictionary<int, CloudRepeatMacOrUidRecords> dicRepeatMacOrUidInfos,
            out bool bHasDetectedUidRepeated,
            out List<string> listLoginUid)
        {
            // Scans every record, whatever its MAC, comparing both UIDs after CutTheUidTail. It
            // returns true only when sLocalUid equals some record's source UID; a match on the
            // target UID alone adds to listLoginUid but leaves the result false. A null dictionary
            // or an empty UID gives false with a null list.
            listLoginUid = null;
            bHasDetectedUidRepeated = false;
            try
            {
                if (dicRepeatMacOrUidInfos == null)
                {
                    return false;
                }
                if (StringHelper.IsEmpty(in sLocalUid))
                {
                    return false;
                }
                listLoginUid = new List<string>();
                string sUidInCloud = String.Empty;
                string sTUidInCloud = String.Empty;
                foreach (var item in dicRepeatMacOrUidInfos)
                {
                    try
                    {
                        string sSUidInCloud = item.Value.suid;
                        if (StringHelper.IsEmpty(in sSUidInCloud))
                        {
                            continue;
                        }
                        sUidInCloud = String.Empty;
                        sTUidInCloud = String.Empty;
                        sUidInCloud = item.Value.suid;
                        // The comparisons below use the out values of CutTheUidTail for both suid
                        // and tuid, not the raw fields.
                        StringHelper.CutTheUidTail(item.Value.suid, out sUidInCloud);
                        sTUidInCloud = item.Value.tuid;
                        StringHelper.CutTheUidTail(item.Value.tuid, out sTUidInCloud);
                        if (sLocalUid != sUidInCloud &&
                            sLocalUid != sTUidInCloud)
                        {
                            continue;
                        }
                        // Suppose the processed pairs are (suid A, tuid B) and (suid C, tuid A)
                        // and the local UID is A: the list becomes [B, A], the flag is set by the
                        // first pair, and the method returns true. For local B only, the list is
                        // [B] and the method returns false.
                        listLoginUid.Add(sTUidInCloud);
                        if (sLocalUid == sUidInCloud)
                        {
                            bHasDetectedUidRepeated = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A record that throws is logged and skipped, and the scan goes on with
                        // the rest.
                        ExceptionHelper.ExceptionParser(false, ex);
                    }
                }
                if (bHasDetectedUidRepeated)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }
        /******************************************************************
         * 
         * static function of ReadNewestCloudRepeatedUidToLocalEx
         * 
         ******************************************************************/
        public static void ReadNewestCloudRepeatedUidToLocalEx(string sCloudRepeatUidTextFile,
            ref CloudRepeatUidInfo objDecodedCloudRepeatUidInfo,
            ref ConcurrentDictionary<int, CloudRepeatMacOrUidRecords> dicRepeatMacOrUidInfos,
            ref ConcurrentDictionary<string, List<int>> dicRepeatedMacToIndexs,
            ref ConcurrentDictionary<string, List<long>> dicRepeatedUidToIndexs)
        {
            // Merges one JSON file into the caller's structures without clearing them, so the
            // caller must clear first. It returns with no change when the dictionary or the info
            // object is null, or when the path or the file content is empty. A missing file throws
            // from ReadAllText, which is caught at the end. The two index maps are not checked
            // here; ReadNewestCloudRepeatedUidToLocal creates them before calling.
            try
            {
                if (dicRepeatMacOrUidInfos == null || objDecodedCloudRepeatUidInfo == null)
                {
                    return;
                }
                if (StringHelper.IsEmpty(in sCloudRepeatUidTextFile))
                {
                    return;
                }
                string sResponseJsonInfo = File.ReadAllText(sCloudRepeatUidTextFile);
                if (StringHelper.IsEmpty(in sResponseJsonInfo))
                {
                    return;
                }
                CloudRepeatUidInfo objCloudRepeatUidInfo = JsonConvert.DeserializeObject<CloudRepeatUidInfo>(sResponseJsonInfo);
                // errorCode is taken from the file loaded last, while lastupdate keeps the largest
                // value: .ori at 100 followed by .temp at 120 leaves 120.
                objDecodedCloudRepeatUidInfo.errorCode = objCloudRepeatUidInfo.errorCode;
                if (objDecodedCloudRepeatUidInfo.data.lastupdate < objCloudRepeatUidInfo.data.lastupdate)
                {
                    objDecodedCloudRepeatUidInfo.data.lastupdate = objCloudRepeatUidInfo.data.lastupdate;
                }
                foreach (var item in objCloudRepeatUidInfo.data.records)
                {
                    try
                    {
                        string sSMacInCloud = item.smac;
                        // The raw smac decides whether a record is kept. A record without it is
                        // dropped even if it has a tmac or UIDs.
                        if (StringHelper.IsEmpty(in sSMacInCloud))
                        {
                            continue;
                        }
                        var itemDecodeInfo = new CloudRepeatMacOrUidRecords();
                        itemDecodeInfo.SetDecryptInfos(item);
                        // The key is the current count, so records from both files get consecutive
                        // keys: three records from .ori take 0 to 2, and the first record from
                        // .temp takes 3.
                        var nCurrentIndexOfRepeats = dicRepeatMacOrUidInfos.Count;
                        if (!dicRepeatMacOrUidInfos.ContainsKey(nCurrentIndexOfRepeats))
                        {
                            dicRepeatMacOrUidInfos.TryAdd(nCurrentIndexOfRepeats, itemDecodeInfo);
                        }
                        // smac and tmac both point to the same index, so a lookup by either MAC
                        // reaches the record. A MAC seen again adds the new index to its existing
                        // list.
                        if (itemDecodeInfo.smac != null && itemDecodeInfo.smac.Length > 0)
                        {
                            if (!dicRepeatedMacToIndexs.ContainsKey(itemDecodeInfo.smac))
                            {
                                dicRepeatedMacToIndexs.TryAdd(itemDecodeInfo.smac, new List<int>() { nCurrentIndexOfRepeats });
                            }
                            else
                            {
                                dicRepeatedMacToIndexs[itemDecodeInfo.smac].Add(nCurrentIndexOfRepeats);
                            }
                        }
                        if (itemDecodeInfo.tmac != null && itemDecodeInfo.tmac.Length > 0)
                        {
                            if (!dicRepeatedMacToIndexs.ContainsKey(itemDecodeInfo.tmac))
                            {
                                dicRepeatedMacToIndexs.TryAdd(itemDecodeInfo.tmac, new List<int>() { nCurrentIndexOfRepeats });
                            }
                            else
                            {
                                dicRepeatedMacToIndexs[itemDecodeInfo.tmac].Add(nCurrentIndexOfRepeats);
                            }
                        }
                        // UIDs are indexed the same way, with the int index widened to long. These
                        // keys are the decoded UIDs, before any '@' tail is cut.
                        if (itemDecodeInfo.suid != null && itemDecodeInfo.suid.Length > 0)
                        {
                            if (!dicRepeatedUidToIndexs.ContainsKey(itemDecodeInfo.suid))
                            {
                                dicRepeatedUidToIndexs.TryAdd(itemDecodeInfo.suid, new List<long>() { nCurrentIndexOfRepeats });
                            }
                            else
                            {
                                dicRepeatedUidToIndexs[itemDecodeInfo.suid].Add(nCurrentIndexOfRepeats);
                            }
                        }
                        if (itemDecodeInfo.tuid != null && itemDecodeInfo.tuid.Length > 0)
                        {
                            if (!dicRepeatedUidToIndexs.ContainsKey(itemDecodeInfo.tuid))
                            {
                                dicRepeatedUidToIndexs.TryAdd(itemDecodeInfo.tuid, new List<long>() { nCurrentIndexOfRepeats });
                            }
                            else
                            {
                                dicRepeatedUidToIndexs[itemDecodeInfo.tuid].Add(nCurrentIndexOfRepeats);
                            }
                        }
                        // The decoded record is also kept in the records list, which
                        // WriteNewestCloudRepeatedUidToLocal later serializes.
                        objDecodedCloudRepeatUidInfo.data.records.Add(itemDecodeInfo);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ex);
                    }
                }
                // The dictionary was checked for null at entry, so total becomes the number of
                // records stored across all files merged so far.
                objDecodedCloudRepeatUidInfo.data.total = (dicRepeatMacOrUidInfos != null) ? dicRepeatMacOrUidInfos.Count : objCloudRepeatUidInfo.data.total;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
        /******************************************************************
         * 
         * static function of ReadNewestCloudRepeatedUidToLocal
         * 
         ******************************************************************/
        public static void ReadNewestCloudRepeatedUidToLocal(ulong nCurrentRepeatedUidDataTimeStamp,
            ref CloudRepeatUidInfo objDecodedCloudRepeatUidInfo,
            ref ConcurrentDictionary<int, CloudRepeatMacOrUidRecords> dicRepeatMacOrUidInfos,
            ref ConcurrentDictionary<string, List<int>> dicRepeatedMacToIndexs,
            ref ConcurrentDictionary<string, List<long>> dicRepeatedUidToIndexs,
            out ulong nNewestRepeatedUidDataTimeStamp)
        {
            // Reports 0 when there is no marker file. The marker holds lastupdate as decimal text;
            // text that is not a number makes ToUInt64 throw, and the catch then leaves the cache
            // unchanged.
            nNewestRepeatedUidDataTimeStamp = 0;
            try
            {
                string sRepeatedUidDataMarkdown = Path.Combine(VMSPathHelper._sTempPath, "VMSTempCUFData.md");
                if (File.Exists(sRepeatedUidDataMarkdown))
                {
                    string sNewestDataMarkdown = File.ReadAllText(sRepeatedUidDataMarkdown);
                    if (sNewestDataMarkdown != null && sNewestDataMarkdown.Length > 0)
                    {
                        nNewestRepeatedUidDataTimeStamp = Convert.ToUInt64(sNewestDataMarkdown);
                    }
                    // The reload is skipped only when the marker stamp is nonzero, equals the
                    // caller's stamp, and a cache exists. With the caller at 120, a marker of 120
                    // keeps the cache and a marker of 130 rebuilds it.
                    if (nNewestRepeatedUidDataTimeStamp != 0 && objDecodedCloudRepeatUidInfo != null && dicRepeatMacOrUidInfos != null)
                    {
                        if (nCurrentRepeatedUidDataTimeStamp == nNewestRepeatedUidDataTimeStamp)
                        {
                            return;
                        }
                    }
                }
                // Dictionaries that exist are cleared in place, so every holder of these
                // references sees the rebuild. Null ones are created and handed back through ref.
                if (dicRepeatMacOrUidInfos == null)
                {
                    dicRepeatMacOrUidInfos = new ConcurrentDictionary<int, CloudRepeatMacOrUidRecords>();
                }
                else
                {
                    dicRepeatMacOrUidInfos.Clear();
                }
                if (dicRepeatedMacToIndexs == null)
                {
                    dicRepeatedMacToIndexs = new ConcurrentDictionary<string, List<int>>();
                }
                else
                {
                    dicRepeatedMacToIndexs.Clear();
                }
                if (dicRepeatedUidToIndexs == null)
                {
                    dicRepeatedUidToIndexs = new ConcurrentDictionary<string, List<long>>();
                }
                else
                {
                    dicRepeatedUidToIndexs.Clear();
                }
                // An existing info object only has its records cleared, so its lastupdate stays
                // and can only grow during the merge.
                if (objDecodedCloudRepeatUidInfo == null)
                {
                    objDecodedCloudRepeatUidInfo = new CloudRepeatUidInfo();
                }
                else if (objDecodedCloudRepeatUidInfo.data != null && objDecodedCloudRepeatUidInfo.data.records != null)
                {
                    objDecodedCloudRepeatUidInfo.data.records.Clear();
                }
                // The .ori file is merged first and then .temp, each appended after the other.
                // Only .temp is written by this class.
                string sRepeatedUidDataTempFile = Path.Combine(VMSPathHelper._sTempPath, "VMSTempCUFData.temp");
                string sRepeatedUidDataTempFileOri = sRepeatedUidDataTempFile + ".ori";
                if (File.Exists(sRepeatedUidDataTempFileOri))
                {
                    ReadNewestCloudRepeatedUidToLocalEx(sRepeatedUidDataTempFileOri, ref objDecodedCloudRepeatUidInfo, ref dicRepeatMacOrUidInfos, ref dicRepeatedMacToIndexs, ref dicRepeatedUidToIndexs);
                }
                if (File.Exists(sRepeatedUidDataTempFile))
                {
                    ReadNewestCloudRepeatedUidToLocalEx(sRepeatedUidDataTempFile, ref objDecodedCloudRepeatUidInfo, ref dicRepeatMacOrUidInfos, ref dicRepeatedMacToIndexs, ref dicRepeatedUidToIndexs);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
        /******************************************************************
         * 
         * static function of WriteNewestCloudRepeatedUidToLocal
         * 
         ******************************************************************/
        public static void WriteNewestCloudRepeatedUidToLocal(ref CloudRepeatUidInfo objCloudRepeatUidInfo)
        {
            // Builds a separate object and passes each record through SetEncryptInfos, so the
            // caller's records stay as they are; the read path applies SetDecryptInfos to what is
            // stored.
            try
            {
                if (objCloudRepeatUidInfo == null || objCloudRepeatUidInfo.data == null)
                {
                    return;
                }
                var objCloudRepeatUidInfoTemp = new CloudRepeatUidInfo();
                objCloudRepeatUidInfoTemp.errorCode = objCloudRepeatUidInfo.errorCode;
                // Relies on a new CloudRepeatUidInfo having data and records already created; if
                // not, the exception is caught and nothing is written.
                objCloudRepeatUidInfoTemp.data.total = objCloudRepeatUidInfo.data.total;
                objCloudRepeatUidInfoTemp.data.lastupdate = objCloudRepeatUidInfo.data.lastupdate;
                foreach (var item in objCloudRepeatUidInfo.data.records)
                {
                    try
                    {
                        var itemDecodeInfo = new CloudRepeatMacOrUidRecords();
                        itemDecodeInfo.SetEncryptInfos(item);
                        objCloudRepeatUidInfoTemp.data.records.Add(itemDecodeInfo);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ex);
                    }
                }
                string sCloudRepeatUidInfoJson = JsonConvert.SerializeObject(objCloudRepeatUidInfoTemp);
                if (StringHelper.IsEmpty(in sCloudRepeatUidInfoJson))
                {
                    return;
                }
                string sRepeatedUidDataTempFile = Path.Combine(VMSPathHelper._sTempPath, "VMSTempCUFData.temp");
                string sRepeatedUidDataMarkdown = Path.Combine(VMSPathHelper._sTempPath, "VMSTempCUFData.md");
                // The data file is written before the marker, so a reader that sees the new stamp
                // finds the new data. If the first write throws, the marker keeps the old stamp
                // and no reload is triggered.
                File.WriteAllText(sRepeatedUidDataTempFile, sCloudRepeatUidInfoJson);
                // The stamp is written as decimal text so that Convert.ToUInt64 in
                // ReadNewestCloudRepeatedUidToLocal can parse it back.
                File.WriteAllText(sRepeatedUidDataMarkdown, objCloudRepeatUidInfoTemp.data.lastupdate.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    };
};

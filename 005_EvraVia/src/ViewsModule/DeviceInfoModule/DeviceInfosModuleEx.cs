/*
 * Handles device records and LAN discovery for the device views. DeviceInfosModuleEx marks a
 * device deleted and removes its database record, firing the device-list refresh notification
 * afterward, and it passes batched record updates to the database manager. DeviceSearchModule
 * starts the search child process and runs an SDK discovery into a fixed array of native nodes. It
 * turns each new node into a DevBaseInfos keyed by a unique key and sorts the results into
 * caller-owned dictionaries and an observable list. IsDetectUpgradeAlikeSearchResult drives that
 * same pipeline over private static collections it clears on each call, to tell when a given
 * device drops out of the results and comes back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CyvaRia;
using CyvaRia.ChildProc;
using CyvaRia.Model.Device;
using VMSDatabase.Model.Database;
using EvraVia.Model.Database;
using EvraVia.Defines;
using EvraVia.ViewsModule.DeviceUIModule;

namespace EvraVia.ViewsModule.DeviceInfoModule
{
    class DeviceInfosModuleEx
    {
        /// <summary>
        /// Returns 0 on every path, including when no device matches the key. The found device is
        /// flagged deleted in memory before its base record is removed from the database.
        /// </summary>
        public static int DeleteDeviceInDb(string sDevUniqueKey)
        {
            try
            {
                var tDevInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (tDevInfo == null)
                {
                    return 0;
                }
                tDevInfo._bIsDeleted = true;
                DevDatabaseManager.DeleteOneDeviceRecord(ref tDevInfo._objBaseInfos);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            finally
            {
                // The refresh notification sits in finally, so it fires whether or not the device
                // was found or an exception was logged. Its own failure is caught separately so it
                // cannot escape the finally block.
                try
                {
                    CyvaRia.SDKHelper.DeviceInfosModule.RefreshDevAddNotify();
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }
            }
            return 0;
        }

        /// <summary>
        /// Passes the whole list by reference to InsertNUpdateDeviceRecords in one call; exceptions
        /// are logged, not rethrown.
        /// </summary>
        public static void FindNModifyDevGroupRelated(ref List<DevInfoInDb> listDevInfoInDb)
        {
            try
            {
                DevDatabaseManager.InsertNUpdateDeviceRecords(ref listDevInfoInDb);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

    }

    class DeviceSearchModule
    {
        /// <summary>
        /// Starts or keeps alive the SDK child process used for searching. A search process is not
        /// tied to one device, so it passes the invalid SDK type, VMS type NONE, no talk and a
        /// fixed key string.
        /// </summary>
        public static void EnsureDeviceSearchProcess()
        {
            try
            {
                bool bHasTalk = false;
                ChildProcessManager.EnsureSDKChildProcess(SDKDefinedDevType.SDKDefinedDevType_Invalid
                       , VMSDevType.NONE
                       , bHasTalk
                       , "SearchDevProc-No-Need-DevKey");
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// These four collections serve IsDetectUpgradeAlikeSearchResult only. They are cleared at
        /// the start of each call and refilled from one discovery run, so results do not carry over
        /// between calls.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, DevBaseInfos> _dicDeviceListTotalForUpgradeAlikeSearch = new System.Collections.Concurrent.ConcurrentDictionary<string, DevBaseInfos>();
        private static System.Collections.Concurrent.ConcurrentDictionary<string, string> _dicSearchNodeKeyToUniqueKeyForUpgradeAlikeSearch = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        private static System.Collections.Concurrent.ConcurrentDictionary<string, DataGridItemInfo> _dicOnShownDevUniqueKeyToUIForUpgradeAlikeSearch
            = new System.Collections.Concurrent.ConcurrentDictionary<string, DataGridItemInfo>();
        private static ObservableCollection<DevInfoInAddView> _listDeviceOnShowForUpgradeAlikeSearch = new ObservableCollection<DevInfoInAddView>();

        /// <summary>
        /// Returns true only when a device earlier judged offline shows up in the search again. The
        /// caller keeps nDeviceOfflineCount and bIsDeviceOffline between calls. For example: a miss
        /// sets the count to 1, a second miss sets it to 2 and sets offline, then a hit resets the
        /// count to 0 and returns true. The method sets bIsDeviceOffline but never clears it.
        /// </summary>
        public static bool IsDetectUpgradeAlikeSearchResult(string sDeviceMac
            , string sDeviceUid
            , ref bool bIsDeviceOffline
            , ref int nDeviceOfflineCount)
        {
            bool bRet = false;
            try
            {
                // With both identifiers empty nothing could match, so false is returned and both
                // counters are left untouched.
                if (StringHelper.IsEmpty(ref sDeviceMac)
                    && StringHelper.IsEmpty(ref sDeviceUid))
                {
                    return bRet;
                }

                // The buffer is sized to the SDK's maximum result count; GetSearchedDevice pins it
                // and lets discovery fill it.
                ALVOVIA_DEV_NODE[] SearchDevNodes = new ALVOVIA_DEV_NODE[ALVOVIA_CommDefines._nDevSearchMaxSupportedNums];
                bool bIsDevOffline = false;
                int nSearchCount = 0;
                // One scratch DevBaseInfos is reused for every node, and
                // IsSDKSearchedDevNewToVMSList overwrites its fields per node to derive unique
                // keys.
                CynoNia.SDK.DevBaseInfos objDevBaseInfo = new CynoNia.SDK.DevBaseInfos();

                List<string> listKeys = null;
                try
                {
                    _dicDeviceListTotalForUpgradeAlikeSearch.Clear();
                    _dicSearchNodeKeyToUniqueKeyForUpgradeAlikeSearch.Clear();
                    _dicOnShownDevUniqueKeyToUIForUpgradeAlikeSearch.Clear();
                    _listDeviceOnShowForUpgradeAlikeSearch.Clear();
                    GetSearchedDevice(ref SearchDevNodes, ref nSearchCount);
                    // This list is taken after the clear above, so it starts empty.
                    listKeys = new List<string>(_dicOnShownDevUniqueKeyToUIForUpgradeAlikeSearch.Keys);
                    GenSearchedDevToUIListUI(SearchUIDevType.ALL
                        , nSearchCount
                        , in objDevBaseInfo
                        , ref SearchDevNodes
                        , ref listKeys
                        , ref _dicSearchNodeKeyToUniqueKeyForUpgradeAlikeSearch
                        , ref _dicOnShownDevUniqueKeyToUIForUpgradeAlikeSearch
                        , ref _dicDeviceListTotalForUpgradeAlikeSearch
                        , ref _listDeviceOnShowForUpgradeAlikeSearch);

                    bIsDevOffline = false;
                    // Scans every device recorded from this search, including types other than IPC
                    // and NVR. GenSearchedDevToUIListUI adds all new devices to the total map
                    // before it filters by type.
                    foreach (var item in _dicDeviceListTotalForUpgradeAlikeSearch)
                    {
                        try
                        {
                            if (item.Value == null)
                            {
                                continue;
                            }
                            DevInfoInDb item_Value = null;
                            if (item.Value.GetDevInfoInDb(ref item_Value) == null)
                            {
                                continue;
                            }
                            // Found devices with neither a MAC nor a UID are skipped, and a match
                            // on either non-empty one alone counts.
                            string sMac = item_Value?.Mac;
                            string sUid = item_Value?.Uid;
                            bool bMacEmpty = StringHelper.IsEmpty(ref sMac);
                            bool bUidEmpty = StringHelper.IsEmpty(ref sUid);
                            if (bMacEmpty && bUidEmpty)
                            {
                                continue;
                            }
                            // The == comparison is exact and case-sensitive, and found MAC and UID
                            // values are upper-cased, so the caller's values match only in upper
                            // case.
                            if ((!bMacEmpty && item_Value?.Mac == sDeviceMac)
                                || (!bUidEmpty && item_Value?.Uid == sDeviceUid))
                            {
                                // Despite its name, this flag records that the device is present
                                // in the current results.
                                bIsDevOffline = true;
                                break;
                            }
                        }
                        catch (Exception exception)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exception);
                        }
                    }

                    // A first miss only counts; offline is declared on the second consecutive
                    // miss, because any hit resets the count to 0.
                    if (!bIsDevOffline)
                    {
                        if (++nDeviceOfflineCount > 1)
                        {
                            bIsDeviceOffline = true;
                        }
                    }
                    else
                    {
                        nDeviceOfflineCount = 0;
                    }

                    // bIsDeviceOffline may already be true from earlier calls. True is returned
                    // only when it is set and the device was found in this search.
                    if (bIsDeviceOffline)
                    {
                        if (bIsDevOffline)
                        {
                            bRet = true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return bRet;
        }

        /// <summary>
        /// Runs each node through IsSDKSearchedDevNewToVMSList, so nodes that are rejected or
        /// already shown are skipped. Every accepted device goes into dicDeviceListTotal, and only
        /// devices of the requested type are added once to listKeys, dicOnShownDevUniqueKeyToUI and
        /// listDeviceOnShow. The caller's dictionaries and list are changed in place.
        /// </summary>
        internal static void GenSearchedDevToUIListUI(SearchUIDevType nSearchUIDevType
            , int nSearchCount
            , in CynoNia.SDK.DevBaseInfos objDevInfoFromSearch
            , ref ALVOVIA_DEV_NODE[] szDevNodes
            , ref List<string> listKeys
            , ref ConcurrentDictionary<string, string> dicSearchNodeKeyToUniqueKey
            , ref ConcurrentDictionary<string, DataGridItemInfo> dicOnShownDevUniqueKeyToUI
            , ref ConcurrentDictionary<string, DevBaseInfos> dicDeviceListTotal
            , ref ObservableCollection<DevInfoInAddView> listDeviceOnShow)
        {
            bool bNeedToAdd = false;
            try
            {
                LogHelper.WriteDebugLog(0
                    , LogWriteFilter._nDevInfoDebugLog
                    , "GenSearchedDevToUIList begin");

                // The loop is bounded three ways, by the reported count, the SDK maximum and the
                // array length, so a count larger than the buffer cannot index past it.
                for (int nCount = 0;
                    nCount < nSearchCount && nCount < ALVOVIA_CommDefines._nDevSearchMaxSupportedNums;
                    ++nCount)
                {
                    try
                    {
                        if (szDevNodes.Length <= nCount)
                        {
                            break;
                        }
                        string sKeyByMacNUidBackUp;
                        DevBaseInfos objDevBaseInfo;
                        if (!IsSDKSearchedDevNewToVMSList(ref szDevNodes[nCount]
                            , in objDevInfoFromSearch
                            , in dicSearchNodeKeyToUniqueKey
                            , in dicOnShownDevUniqueKeyToUI
                            , out sKeyByMacNUidBackUp
                            , out objDevBaseInfo))
                        {
                            continue;
                        }

                        // IPC and NVR accept only their own type, while ALL and any other value
                        // accept either, so devices of other types are never added to the shown
                        // list.
                        switch (nSearchUIDevType)
                        {
                            case SearchUIDevType.IPC:
                                bNeedToAdd = objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC;
                                break;
                            case SearchUIDevType.NVR:
                                bNeedToAdd = objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_NVR;
                                break;
                            default:
                                bNeedToAdd = ((objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_NVR)
                                    || (objDevBaseInfo._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC));
                                break;
                        }
                        // IsAddedToDb is looked up by MAC and UID for every accepted device,
                        // whether it will be shown or not.
                        objDevBaseInfo._objInfoInAddView.IsAddedToDb = EvraVia.Views.MainWindowSplitDesign.VMSExpandBarView.CheckIfDevExists(objDevBaseInfo._objInfoInDb.Mac, objDevBaseInfo._objInfoInDb.Uid);

                        // The total map is updated even when the type filter rejects the device,
                        // and a later node with the same key replaces the earlier entry.
                        if (!dicDeviceListTotal.ContainsKey(sKeyByMacNUidBackUp))
                        {
                            dicDeviceListTotal.TryAdd(sKeyByMacNUidBackUp, objDevBaseInfo);
                        }
                        else
                        {
                            dicDeviceListTotal[sKeyByMacNUidBackUp] = objDevBaseInfo;
                        }

                        if (!bNeedToAdd)
                        {
                            continue;
                        }

                        if (!listKeys.Contains(sKeyByMacNUidBackUp))
                        {
                            listKeys.Add(sKeyByMacNUidBackUp);
                        }
                        // Keep UI info
                        DataGridItemInfo objUIItemInfo = new DataGridItemInfo()
                        {
                            _nNotInSearchListCount = 0,
                        };
                        // The on-shown map guards the observable list, so a key reaches the list
                        // at most once while the map holds it. New UI entries start with a
                        // not-in-search count of 0.
                        if (!dicOnShownDevUniqueKeyToUI.ContainsKey(sKeyByMacNUidBackUp))
                        {
                            dicOnShownDevUniqueKeyToUI.TryAdd(sKeyByMacNUidBackUp, objUIItemInfo);
                            listDeviceOnShow.Add(objDevBaseInfo._objInfoInAddView);
                        }
                    }
                    catch (Exception exception)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exception);
                    }
                }
                LogHelper.WriteDebugLog(0
                    , LogWriteFilter._nDevInfoDebugLog
                    , "Add Searched Device To List end");
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Returns false for a null buffer or when an exception is caught, and true otherwise.
        /// nSearchCount is set to the SDK maximum before the call and passed by ref; callers read
        /// it afterward as the number of filled nodes. The array is pinned during the native call
        /// so its address stays fixed.
        /// </summary>
        public static bool GetSearchedDevice(ref ALVOVIA_DEV_NODE[] szDevNodes, ref int nSearchCount)
        {
            try
            {
                if (szDevNodes == null)
                {
                    return false;
                }

                nSearchCount = ALVOVIA_CommDefines._nDevSearchMaxSupportedNums;

                unsafe
                {
                    fixed (ALVOVIA_DEV_NODE* pData = szDevNodes)
                    {
                        ALVOVIA_DEV_NODE* pDevNodes = pData;
                        // Send Get cmd
                        SdkProtocolCaller.ALVOVIA_Discovery(ref pDevNodes, ref nSearchCount);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return false;
        }

        /// <summary>
        /// Decodes one node and decides whether it is new to the given maps. It returns false, with
        /// objDevBaseInfo null, for types hidden from the search list, for an empty IP, or for a
        /// device already in dicOnShownDevUniqueKeyToUI. In that last case sDevUniqueKey is still
        /// filled in and the device's not-in-search count is reset. On true, objDevBaseInfo is a
        /// newly built and refreshed DevBaseInfos.
        /// </summary>
        public static unsafe bool IsSDKSearchedDevNewToVMSList(ref ALVOVIA_DEV_NODE objDevNode
            , in DevBaseInfos objDevInfoFromSearch
            , in ConcurrentDictionary<string, string> dicSearchNodeKeyToUniqueKey
            , in ConcurrentDictionary<string, DataGridItemInfo> dicOnShownDevUniqueKeyToUI
            , out string sDevUniqueKey
            , out DevBaseInfos objDevBaseInfo)
        {
            bool bRet = false;
            objDevBaseInfo = null;
            sDevUniqueKey = string.Empty;
            try
            {
                // Check if the searched device is NOT for norvenix vms client
                if (DeviceHelper.CheckIfNoShowToDevSearchList((SDKDefinedDevType)objDevNode.uType))
                {
                    return bRet;
                }

                string sName = string.Empty;
                string sMac = string.Empty;
                string sUid = string.Empty;
                string sNewIp = string.Empty;
                // Each fixed-length byte field is decoded with the system default code page and
                // cut at the first NUL, so trailing zero padding is dropped.
                fixed (byte* pPtr = objDevNode.szName)
                {
                    sName = Encoding.Default.GetString(pPtr, ALVOVIA_Device_LenDefine._nSdkNameLen);
                }
                sName = sName != null ? sName.Split('\0')[0] : string.Empty;
                if (StringHelper.IsEmpty(ref sName))
                {
                    sName = string.Empty;
                }
                fixed (byte* pPtr = objDevNode.szMac)
                {
                    sMac = Encoding.Default.GetString(pPtr, ALVOVIA_Device_LenDefine._nSdkMacLen);
                }
                sMac = sMac != null ? sMac.Split('\0')[0] : string.Empty;
                fixed (byte* pPtr = objDevNode.szUid)
                {
                    sUid = Encoding.Default.GetString(pPtr, ALVOVIA_Device_LenDefine._nSdkUIDLen);
                }
                sUid = sUid != null ? sUid.Split('\0')[0] : string.Empty;
                // uIP is turned into text by IPAddress. A device without an IP is rejected below,
                // while an empty MAC or UID is allowed.
                sNewIp = (new IPAddress(objDevNode.uIP)).ToString();
                // Follow code for some device's(E.g K9) search utf-8 error
                if (sNewIp == null
                    || sMac == null
                    || sName == null)
                {
                    return bRet;
                }

                if (StringHelper.IsEmpty(ref sNewIp))
                {
                    return bRet;
                }
                // Upper-casing makes keys built from MAC and UID the same whatever case the device
                // reports.
                sMac = StringHelper.IsEmpty(ref sMac) ? string.Empty : sMac.ToUpper();
                sUid = StringHelper.IsEmpty(ref sUid) ? string.Empty : sUid.ToUpper();
                // The shared scratch object gets only the fields needed to generate the unique
                // key. The in modifier stops reassigning the reference but still allows writing
                // its fields.
                objDevInfoFromSearch._objInfoInDb.Mac = sMac;
                objDevInfoFromSearch._objInfoInDb.IP = sNewIp;
                objDevInfoFromSearch._objInfoInDb.Uid = sUid;
                objDevInfoFromSearch._objInfoInDb.DevType = objDevNode.uType;
                objDevInfoFromSearch._objInfoInDb.Port = objDevNode.usPort;

                // Each MAC+UID key is mapped to a unique key once; later nodes with the same MAC
                // and UID reuse the cached key instead of generating another.
                string sKeyByMacNUid = DevDatabaseManager.GenerateCommonOperateKey(sMac, sUid);

                if (dicSearchNodeKeyToUniqueKey.ContainsKey(sKeyByMacNUid))
                {
                    sDevUniqueKey = dicSearchNodeKeyToUniqueKey[sKeyByMacNUid];
                }

                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    objDevInfoFromSearch.GenKeyForSearchDevFunOnly();
                    sDevUniqueKey = objDevInfoFromSearch._objInfoInDb.DevMapUniqueKey;
                    dicSearchNodeKeyToUniqueKey.TryAdd(sKeyByMacNUid, sDevUniqueKey);
                }

                // An already shown device is marked as seen in this search and reported as not
                // new.
                if (dicOnShownDevUniqueKeyToUI.ContainsKey(sDevUniqueKey))
                {
                    dicOnShownDevUniqueKeyToUI[sDevUniqueKey]._nNotInSearchListCount = 0;
                    return bRet;
                }

                objDevBaseInfo = new DevBaseInfos();
                objDevBaseInfo._objInfoInDb.Name = sName;
                objDevBaseInfo._objInfoInDb.Mac = sMac;
                objDevBaseInfo._objInfoInDb.IP = sNewIp;
                objDevBaseInfo._objInfoInDb.Uid = sUid;
                objDevBaseInfo._objInfoInDb.Port = objDevNode.usPort;
                objDevBaseInfo._objBaseInfosFromDev.DHCPEnable = objDevNode.uDHCPEnable;
                objDevBaseInfo._objBaseInfosFromDev.Version = objDevNode.uVersion;
                objDevBaseInfo._objBaseInfosFromDev.Dns = objDevNode.uDns;
                objDevBaseInfo._objBaseInfosFromDev.Mask = objDevNode.uMask;
                objDevBaseInfo._objInfoInDb.DevType = objDevNode.uType;

                // After the refresh, SynchronousToAddViewDatas fills _objInfoInAddView, which
                // GenSearchedDevToUIListUI later adds to the shown list.
                objDevBaseInfo.RefreshDeviceInfos(false, out string sRefreshInfo);
                objDevBaseInfo.SynchronousToAddViewDatas();

                bRet = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }

            return bRet;
        }
    }
}

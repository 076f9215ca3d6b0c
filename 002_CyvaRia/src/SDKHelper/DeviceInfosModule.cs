/*
 * Keeps a process-wide cache of device records in static concurrent collections, so every caller
 * shares one set of devices, one map of replaced keys and one queue of devices newly added from
 * the UI. FindDevice looks a key up directly and otherwise follows the replaced-key map, so
 * callers holding a stale key still reach the re-keyed device. Adding, deleting and clearing
 * change the device map and then call RefreshDevAddNotify, which tells the registered UI callback
 * whether any undeleted device is left. Client-specific work (matching uid or mac, saving a
 * modified device, the three delete steps) runs through static delegates the client assigns; an
 * unset uid/mac matcher falls back to a plain comparison, and an unset delegate for any other step
 * is skipped. Public methods catch and log exceptions and fall back to null, false or empty
 * results.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Defines;
using VMSDatabase.Model.Database;

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// Cache of the devices the client holds, keyed by their unique key; old keys of re-keyed
    /// devices keep pointing at the new key.
    /// </summary>
    public class DeviceInfosModule
    {
        #region Delegates
        /// <summary>
        /// When registered, the callback decides the match on its own through the ref flag, which
        /// starts false, and the built-in uid-or-mac comparison is not used.
        /// </summary>
        public delegate void CheckSameUidOrMac(string sDevUid, string sDevMac, string sTmpUid, string sTmpMac, ref bool bHasFindDevMacOrUid);
        public delegate void SetHasNoDeviceToShowUI(bool bHasNoDeviceToShowUI);
        /// <summary>
        /// FindNModifyDevice calls this with the first two flags false and the base infos that were
        /// actually edited.
        /// </summary>
        public delegate void HandleModifyDeviceInfo(bool bIsUpdateAtAddDevToPlayList, bool bIsCallAtGetDeviceInfo, bool bIsNeedChgToCloudDevInfo, ref DevBaseInfos objDevBaseInfo);
        /// <summary>
        /// HandleDeleteDeviceCallBySync removes the device from the cache only when this returns 0
        /// or is unset; any other value keeps it cached.
        /// </summary>
        public delegate int HandleStepOneDeleteDevice(bool bIsRemoveFromDevListBarOnly, string sDevUniqueKey, ref DevInfoInPlayer objDevInfoInPlayer);
        public delegate void HandleStepTwoDeleteDevice(bool bIsRemoveFromDevListBarOnly, string sDevUniqueKey, ref DevInfoInPlayer objDevInfoInPlayer);
        public delegate void HandleStepThreeDeleteDevice(string sDevUniqueKey);

        /// <summary>
        /// These hooks are static and shared by every caller; a null field means the step it stands
        /// for is skipped (or falls back, for the uid/mac check).
        /// </summary>
        public static CheckSameUidOrMac HandleCheckSameUidOrMacFun;
        public static SetHasNoDeviceToShowUI HandleSetHasNoDeviceToShowUIFun;
        public static HandleModifyDeviceInfo HandleModifyDeviceInfoFun;
        public static HandleStepOneDeleteDevice HandleStepOneDeleteDeviceFun;
        public static HandleStepTwoDeleteDevice HandleStepTwoDeleteDeviceFun;
        public static HandleStepThreeDeleteDevice HandleStepThreeDeleteDeviceFun;
        #endregion

        #region DataMembers
        /// <summary>
        /// Devices by unique key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DeviceInfo> _dicDevices = new ConcurrentDictionary<string, DeviceInfo>();
        /// <summary>
        /// Old unique key to the key the device carries now.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _dicChangedUniqueKeys = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Keys of devices added from the UI that the device list has not shown yet.
        /// </summary>
        private static readonly ConcurrentQueue<string> _queueNewAddedDevKeys = new ConcurrentQueue<string>();
        /// <summary>
        /// Local devices offered to be moved to the signed-in cloud account, by unique key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DevInfoInDb> _dicLocalToCloudDevs = new ConcurrentDictionary<string, DevInfoInDb>();
        #endregion

        #region Find
        /// <summary>
        /// The cached device of the key (or of the key it changed to); null when none.
        /// </summary>
        public static DeviceInfo FindDevice(string sDevUniqueKey)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return null;
                }

                // A direct hit wins over any replaced-key record for the same key.
                if (_dicDevices.TryGetValue(sDevUniqueKey, out DeviceInfo objDeviceInfo))
                {
                    return objDeviceInfo;
                }

                // Example: after A was re-keyed to B and B to C, FindDevice("A") resolves C and
                // returns the device stored under C; if nothing is stored under C any more, the
                // result is null.
                if (FindIfDevChgToNewUniqueKey(sDevUniqueKey, out string sNewUniqueKey) &&
                    _dicDevices.TryGetValue(sNewUniqueKey, out objDeviceInfo))
                {
                    return objDeviceInfo;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the method falls through to return null.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return null;
        }

        /// <summary>
        /// Finds the device of the key (a null key keeps the given device) and hands out its base
        /// info parts; false when the device or one of its parts is missing (or it is deleted,
        /// unless bIsIgnoreDeleteToLogin).
        /// </summary>
        public static bool GetDevBaseInfoItems(string sDevUniqueKey, ref DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb,
            out DevInfoInAddView objInfoInAddView, out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev,
            out DevFlagsFromCloud objDevFlagsFromCloud, bool bIsIgnoreDeleteToLogin = false)
        {
            // Outs are cleared first so every false return, including the exception path, leaves
            // them null.
            objDevInfoInDb = null;
            objInfoInAddView = null;
            objDevFlagsFromVMS = null;
            objBaseInfosFromDev = null;
            objDevFlagsFromCloud = null;
            try
            {
                // A null key keeps the caller's device, but an empty key still goes to FindDevice,
                // which returns null and so replaces the caller's device with null.
                if (sDevUniqueKey != null)
                {
                    objDeviceInfo = FindDevice(sDevUniqueKey);
                }

                if (!DeviceInfo.CheckDevInfoNotNull(in objDeviceInfo, bIsIgnoreDeleteToLogin))
                {
                    return false;
                }

                // Filling the outs is left to DevBaseInfos, and its result is returned as is.
                return DevBaseInfos.GetDevBaseInfoItems(ref objDeviceInfo._objBaseInfos, out objDevInfoInDb, out objInfoInAddView,
                    out objDevFlagsFromVMS, out objBaseInfosFromDev, out objDevFlagsFromCloud);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// True when the key was replaced by another; sNewUniqueKey is then the latest key.
        /// </summary>
        public static bool FindIfDevChgToNewUniqueKey(string sDevUniqueKey, out string sNewUniqueKey)
        {
            // Every false return leaves sNewUniqueKey empty rather than null.
            sNewUniqueKey = string.Empty;
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return false;
                }

                string sKey = sDevUniqueKey;
                // Follows a chain of changes; the count bounds a loop of keys.
                for (int nStep = 0; nStep < 16 && _dicChangedUniqueKeys.TryGetValue(sKey, out string sNext); nStep++)
                {
                    sKey = sNext;
                }

                // A chain that leads back to the starting key counts as unchanged; for a loop
                // A→B→A the 16 hops end on A again, so the result is false.
                if (sKey == sDevUniqueKey)
                {
                    return false;
                }

                sNewUniqueKey = sKey;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// Points the player info at the device's new key when the key changed.
        /// </summary>
        public static void UpdateIfUniqueKeyChanged(string sDevUniqueKey, ref DevInfoInPlayer objDevChanInfos)
        {
            try
            {
                // Null player info or a key that was never replaced leaves the player info
                // untouched.
                if (objDevChanInfos == null || !FindIfDevChgToNewUniqueKey(sDevUniqueKey, out string sNewUniqueKey))
                {
                    return;
                }

                objDevChanInfos.SetPlayKey(sNewUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Re-keys the device with this uid or mac; sDevOldUniqueKey gets the key it had.
        /// </summary>
        public static void UpdateDeviceKey(string sDevUid, string sDevMac, string sUpdatedDevUniqueKey, ref string sDevOldUniqueKey)
        {
            try
            {
                // An empty target key changes nothing and leaves sDevOldUniqueKey as the caller
                // passed it.
                if (StringHelper.IsEmpty(ref sUpdatedDevUniqueKey))
                {
                    return;
                }

                // Iterates a snapshot because the body removes and inserts entries; only the first
                // matching device is handled, then the method returns.
                foreach (KeyValuePair<string, DeviceInfo> kv in _dicDevices.ToArray())
                {
                    DevInfoInDb objDevInfoInDb = kv.Value?._objBaseInfos?._objInfoInDb;
                    if (objDevInfoInDb == null || !IsSameUidOrMac(sDevUid, sDevMac, objDevInfoInDb.Uid, objDevInfoInDb.Mac))
                    {
                        continue;
                    }

                    // Set even when the key turns out to be unchanged; when no device matches,
                    // sDevOldUniqueKey keeps the caller's value.
                    sDevOldUniqueKey = kv.Key;
                    if (kv.Key == sUpdatedDevUniqueKey)
                    {
                        return;
                    }

                    // The record's own key is updated too, so the map key and DevMapUniqueKey keep
                    // agreeing; other methods read DevMapUniqueKey as the current key.
                    objDevInfoInDb.DevMapUniqueKey = sUpdatedDevUniqueKey;
                    _dicDevices.TryRemove(kv.Key, out _);
                    // The indexer overwrites any device already stored under the new key.
                    _dicDevices[sUpdatedDevUniqueKey] = kv.Value;
                    _dicChangedUniqueKeys[kv.Key] = sUpdatedDevUniqueKey;
                    // The new key is live again, so its own redirect must go; e.g. re-keying A→B
                    // and later B→A stores B→A and drops A→B, which leaves no A→B→A loop.
                    _dicChangedUniqueKeys.TryRemove(sUpdatedDevUniqueKey, out _);
                    return;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Decides whether two uid/mac pairs name the same device; used by re-keying and by the
        /// duplicate check in AddOneDevice.
        /// </summary>
        private static bool IsSameUidOrMac(string sDevUid, string sDevMac, string sTmpUid, string sTmpMac)
        {
            bool bHasFind = false;
            if (HandleCheckSameUidOrMacFun != null)
            {
                HandleCheckSameUidOrMacFun(sDevUid, sDevMac, sTmpUid, sTmpMac, ref bHasFind);
                return bHasFind;
            }

            // The first pair's empty uid or mac never matches, so a device with both empty never
            // equals a cached one, while one equal field is enough for a match.
            return (!StringHelper.IsEmpty(ref sDevUid) && StringHelper.Compare(sDevUid, sTmpUid, true)) ||
                   (!StringHelper.IsEmpty(ref sDevMac) && StringHelper.Compare(sDevMac, sTmpMac, true));
        }
        #endregion

        #region Add / Modify
        /// <summary>
        /// Adds the device to the cache, or returns the cached one with the same uid or mac.
        /// </summary>
        public static DeviceInfo AddOneDevice(bool bIsAddFromUI, bool bCanUseAsLocalDevice, ref DevBaseInfos objDevBaseInfos,
            ref DeviceAbilities objDeviceAbilities, ref bool bIsDSTSupported)
        {
            DeviceInfo objDeviceInfo = null;
            try
            {
                // Without a database record nothing is built or cached and null is returned.
                DevInfoInDb objDevInfoInDb = objDevBaseInfos?._objInfoInDb;
                if (objDevInfoInDb == null)
                {
                    return null;
                }

                // The first undeleted cached device with the same uid or mac is returned as it is:
                // the given abilities and local-use flag are not applied and nothing is queued.
                foreach (DeviceInfo objCached in _dicDevices.Values)
                {
                    DevInfoInDb objCachedInDb = objCached?._objBaseInfos?._objInfoInDb;
                    if (objCachedInDb != null && !objCached._bIsDeleted &&
                        IsSameUidOrMac(objDevInfoInDb.Uid, objDevInfoInDb.Mac, objCachedInDb.Uid, objCachedInDb.Mac))
                    {
                        return objCached;
                    }
                }

                objDeviceInfo = new DeviceInfo(ref objDevBaseInfos);
                // Null abilities keep whatever the DeviceInfo constructor set.
                if (objDeviceAbilities != null)
                {
                    objDeviceInfo._objAbilities = objDeviceAbilities;
                }

                objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._bCanUseAsLocalDevice = bCanUseAsLocalDevice;
                string sDevUniqueKey = objDevInfoInDb.DevMapUniqueKey;
                // With an empty key the new device is returned but never cached or queued, so
                // FindDevice cannot reach it later.
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return objDeviceInfo;
                }

                // Overwrites any entry under the same key, including a deleted one the duplicate
                // check skipped.
                _dicDevices[sDevUniqueKey] = objDeviceInfo;
                // The key names a live device again, so it must no longer redirect elsewhere.
                _dicChangedUniqueKeys.TryRemove(sDevUniqueKey, out _);
                // Only UI additions are queued for HasNewDevice, and only then is the UI told
                // about the device count.
                if (bIsAddFromUI)
                {
                    _queueNewAddedDevKeys.Enqueue(sDevUniqueKey);
                    RefreshDevAddNotify();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objDeviceInfo;
        }

        /// <summary>
        /// Writes new login values (and address, port, name where given) into the cached device and
        /// hands it to the registered store.
        /// </summary>
        public static void FindNModifyDevice(bool bIsNeedChgToCloudDevInfo, ref DevBaseInfos objDevBaseInfos, string sUser, string sPassword,
            string sIP = null, int nPort = 0, string sDevName = null)
        {
            try
            {
                DevInfoInDb objDevInfoInDb = objDevBaseInfos?._objInfoInDb;
                if (objDevInfoInDb == null)
                {
                    return;
                }

                // When the cache holds a different base-info object for this key, the edits go to
                // the cached one and the caller's ref is switched to it, so both see the same
                // values.
                DeviceInfo objCached = FindDevice(objDevInfoInDb.DevMapUniqueKey);
                if (objCached != null && !ReferenceEquals(objCached._objBaseInfos, objDevBaseInfos))
                {
                    objDevBaseInfos = objCached._objBaseInfos;
                    objDevInfoInDb = objDevBaseInfos._objInfoInDb;
                }

                objDevInfoInDb.User = sUser;
                // User is stored as given, even null; a null password is stored as empty.
                objDevInfoInDb.Password = sPassword ?? string.Empty;
                // Empty address, port 0 or less and empty name keep the stored values; with the
                // defaults only the login changes.
                if (!StringHelper.IsEmpty(ref sIP))
                {
                    objDevInfoInDb.IP = sIP;
                }

                if (nPort > 0)
                {
                    objDevInfoInDb.Port = nPort;
                }

                if (!StringHelper.IsEmpty(ref sDevName))
                {
                    objDevInfoInDb.Name = sDevName;
                }

                // The store hook gets the possibly switched base infos; unset, the edits stay in
                // memory only.
                HandleModifyDeviceInfoFun?.Invoke(false, false, bIsNeedChgToCloudDevInfo, ref objDevBaseInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True when the device logs in with this user and password, which then must be changed.
        /// </summary>
        public static bool CheckUserNameNPwd(ref DeviceInfo objDeviceInfo, string sUser, string sPassword)
        {
            try
            {
                DevInfoInDb objDevInfoInDb = objDeviceInfo?._objBaseInfos?._objInfoInDb;
                if (objDevInfoInDb == null)
                {
                    return false;
                }

                // Nulls on either side count as empty, so a null stored user matches an empty
                // given user; the password must match exactly.
                bool bIsSame = StringHelper.Compare(objDevInfoInDb.User ?? string.Empty, sUser ?? string.Empty, true) &&
                               (objDevInfoInDb.Password ?? string.Empty) == (sPassword ?? string.Empty);
                // The flag is only ever raised here; SetDevAccountNeedModify is the way to clear
                // it.
                if (bIsSame)
                {
                    objDeviceInfo._bIsNeedChgUserOrPwd = true;
                }

                return bIsSame;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// Marks whether the device's account must be changed before use.
        /// </summary>
        public static void SetDevAccountNeedModify(string sDevUniqueKey, bool bIsNeedModify)
        {
            try
            {
                DeviceInfo objDeviceInfo = FindDevice(sDevUniqueKey);
                if (objDeviceInfo != null)
                {
                    objDeviceInfo._bIsNeedChgUserOrPwd = bIsNeedModify;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Stores the local abilities and record schedule of the device.
        /// </summary>
        public static void FindNSetDeviceLocalAbilities(string sDevUniqueKey, uint nLocalAbilities, string sRecordSchedule)
        {
            try
            {
                DevInfoInDb objDevInfoInDb = FindDevice(sDevUniqueKey)?._objBaseInfos?._objInfoInDb;
                if (objDevInfoInDb == null)
                {
                    return;
                }

                // Writes go straight into the cached record; nothing is saved or notified here.
                objDevInfoInDb.LocalAbilities = nLocalAbilities;
                objDevInfoInDb.RecordSchedule = sRecordSchedule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Fills the set-up parameters of the device; false when it is not cached.
        /// </summary>
        public static bool IsDeviceInfoOK(string sDevUniqueKey, ref SetupViewDevParams objDevParams)
        {
            try
            {
                DeviceInfo objDeviceInfo = FindDevice(sDevUniqueKey);
                // Uses the default check, so the delete rule of CheckDevInfoNotNull applies
                // without the login exception.
                if (!DeviceInfo.CheckDevInfoNotNull(in objDeviceInfo))
                {
                    return false;
                }

                // A null params object is created so the caller gets a filled one back through the
                // ref.
                if (objDevParams == null)
                {
                    objDevParams = new SetupViewDevParams();
                }

                // The key comes from the record, so a replaced key passed in yields the current
                // one.
                objDevParams._sDevUniqueKey = objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey;
                objDevParams._objDeviceInfo = objDeviceInfo;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }
        #endregion

        #region Delete / Clear
        /// <summary>
        /// Runs the three delete steps the client registered for the device, then drops it from the
        /// cache.
        /// </summary>
        public static void HandleDeleteDeviceCallBySync(bool bIsRemoveFromDevListBarOnly, string sDevUniqueKey)
        {
            try
            {
                DeviceInfo objDeviceInfo = FindDevice(sDevUniqueKey);
                if (objDeviceInfo == null)
                {
                    return;
                }

                // The current key is used for every step and for removal, not the possibly stale
                // key passed in.
                string sKey = objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey;
                // The same player info goes by ref through steps one and two, so changes made in
                // step one are seen by step two.
                DevInfoInPlayer objDevInfoInPlayer = new DevInfoInPlayer();
                objDevInfoInPlayer.SetPlayKey(sKey);
                int nStep = HandleStepOneDeleteDeviceFun == null ? 0 : HandleStepOneDeleteDeviceFun(bIsRemoveFromDevListBarOnly, sKey, ref objDevInfoInPlayer);
                HandleStepTwoDeleteDeviceFun?.Invoke(bIsRemoveFromDevListBarOnly, sKey, ref objDevInfoInPlayer);
                // A non-zero step one keeps the device cached and unmarked, while steps two and
                // three still run.
                if (nStep == 0)
                {
                    objDeviceInfo._bIsDeleted = true;
                    _dicDevices.TryRemove(sKey, out _);
                }

                HandleStepThreeDeleteDeviceFun?.Invoke(sKey);
                // Runs after removal so the UI sees the new device count.
                RefreshDevAddNotify();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Next device added from the UI that the device list has not shown yet (its unique key;
        /// its play key in sUnAddedDevPlayKey); empty when none is left.
        /// </summary>
        public static string HasNewDevice(ref string sUnAddedDevPlayKey)
        {
            try
            {
                // Stale entries (re-keyed away, removed or deleted) are dequeued and dropped until
                // a live device is found or the queue is empty.
                while (_queueNewAddedDevKeys.TryDequeue(out string sDevUniqueKey))
                {
                    DeviceInfo objDeviceInfo = FindDevice(sDevUniqueKey);
                    if (objDeviceInfo == null || objDeviceInfo._bIsDeleted)
                    {
                        continue;
                    }

                    DevKeysInPlayer objDevKeysInPlayer = new DevKeysInPlayer();
                    objDevKeysInPlayer.CopyDatas(0, objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey);
                    // sUnAddedDevPlayKey is only written when a device is returned; otherwise it
                    // keeps the caller's value.
                    sUnAddedDevPlayKey = objDevKeysInPlayer.GetDevOperateKey();
                    return objDevKeysInPlayer._sDevUniqueKey;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// At account load: the cached devices of the account take the records just loaded.
        /// </summary>
        public static void UpdateDevInfoAtLoadAccountRelatedDev(ref ConcurrentDictionary<string, DevInfoInDb> dicAccountDevs)
        {
            try
            {
                if (dicAccountDevs == null)
                {
                    return;
                }

                // Keys go through FindDevice, so a loaded record under an old key still reaches
                // the re-keyed device.
                foreach (KeyValuePair<string, DevInfoInDb> objItem in dicAccountDevs)
                {
                    DevInfoInDb objLoadedInDb = objItem.Value;
                    DevInfoInDb objCachedInDb = FindDevice(objItem.Key)?._objBaseInfos?._objInfoInDb;
                    // Records missing on either side are skipped, and so is the same instance,
                    // which would only be copied onto itself.
                    if (objLoadedInDb == null || objCachedInDb == null || ReferenceEquals(objLoadedInDb, objCachedInDb))
                    {
                        continue;
                    }

                    // Copies into the cached object instead of replacing it, so everything already
                    // holding that record sees the loaded values.
                    objCachedInDb.CopyDatas(ref objLoadedInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Keeps the local devices offered to be moved to the cloud account.
        /// </summary>
        public static void AddLocalToCloudDevs(ref ConcurrentDictionary<string, DevInfoInDb> dicLocalToCloudDevs)
        {
            try
            {
                if (dicLocalToCloudDevs == null)
                {
                    return;
                }

                foreach (KeyValuePair<string, DevInfoInDb> objItem in dicLocalToCloudDevs)
                {
                    // Empty keys and null records are skipped; a repeated key overwrites the
                    // stored record with the new reference.
                    if (!StringHelper.IsEmpty(objItem.Key) && objItem.Value != null)
                    {
                        _dicLocalToCloudDevs[objItem.Key] = objItem.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Forgets the local devices offered to the cloud account (account switch).
        /// </summary>
        public static void ClearLocalToCloudDevs()
        {
            try
            {
                _dicLocalToCloudDevs.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Unique keys of the devices the client holds (deleted ones left out).
        /// </summary>
        public static List<string> GetOwnedDevUniqueKeys()
        {
            // On an exception the keys gathered so far are still returned.
            List<string> listDevUniqueKeys = new List<string>();
            try
            {
                foreach (KeyValuePair<string, DeviceInfo> objItem in _dicDevices)
                {
                    if (objItem.Value != null && !objItem.Value._bIsDeleted)
                    {
                        // Map keys are the current keys, so replaced keys never appear here.
                        listDevUniqueKeys.Add(objItem.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return listDevUniqueKeys;
        }

        /// <summary>
        /// Forgets every cached device (account switch).
        /// </summary>
        public static void ClearOwnedDevList()
        {
            try
            {
                _dicDevices.Clear();
                // Old keys are forgotten too, so none can redirect into the emptied cache.
                _dicChangedUniqueKeys.Clear();
                // Drains the queue so HasNewDevice finds nothing after a clear.
                while (_queueNewAddedDevKeys.TryDequeue(out _))
                {
                }
                RefreshDevAddNotify();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Tells the client whether there is any device left to show.
        /// </summary>
        public static void RefreshDevAddNotify()
        {
            try
            {
                // True means nothing to show; a map holding only devices marked deleted also
                // counts as empty.
                HandleSetHasNoDeviceToShowUIFun?.Invoke(!_dicDevices.Values.Any(o => o != null && !o._bIsDeleted));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

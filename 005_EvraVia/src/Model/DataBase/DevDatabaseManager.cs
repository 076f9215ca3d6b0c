/*
 * Wraps device database access for two login modes. Local mode uses the local helpers with no
 * account filter. Cloud mode asks UserAccessUniqueModule for the logged-in account and limits
 * reads, writes and deletes to devices whose CloudUserID matches it.
 * IsAllowToOperateAtCloudAccount holds that ownership rule and is checked before single-device
 * writes and deletes, and devices in group 1 are kept out of every write and delete here. Reads
 * pass each record through the SDK device classes to recompute its DevMapUniqueKey in memory. The
 * single-device write first syncs the key with DeviceInfosModule, then copies the device into a
 * new DevInfoInDb for the helper.
 */
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Collections.Generic;
using VMSDatabase.Model.Database;
using VMSDatabase.Model.DatabaseBusiness;

namespace EvraVia.Model.Database
{
    public class DevDatabaseManager
    {
        /// <summary>
        /// bIsQueryLocalDb forces the local database even in cloud mode. In cloud mode, when no
        /// logged-in account is found, no query is made and the method returns null.
        /// </summary>
        public static List<DevInfoInDb> GetDeviceRecords(bool bIsQueryLocalDb = false)
        {
            List<DevInfoInDb> listResult = null;
            try
            {
                bool bIsInLocalMod = false;
                if (bIsQueryLocalDb || VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    bIsInLocalMod = true;
                }
                if (bIsInLocalMod)
                {
                    // Local reads pass a null account id; the cloud branch passes the logged-in
                    // account's id instead.
                    listResult = DevDatabaseHelper.GetDeviceRecords(null, ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx);
                }
                else
                {
                    //如果是云账户登录模式，需要获取已经登录的云账户唯一标识
                    string sLoginAccountUnique;
                    string sLoginAccountOperateKey;
                    bool bHasAccountFromDb;
                    bool bHasGetAccountUnique = UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginAccountUnique, out sLoginAccountOperateKey, out bHasAccountFromDb);
                    if (bHasGetAccountUnique)
                    {
                        //仅查询已登录云账户下的设备信息
                        listResult = DevDatabaseHelper.GetDeviceRecords(sLoginAccountUnique, ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx);
                    }
                }
                #region 修复因为其他问题导致的历史脏数据，进行数据库数据纠正逻辑，根据DevMapUniqueKey进行查询，查找存在的设备是否其Mac和Uid与DevMapUniqueKey一样，如果不一样需要进行更改,进行内存操作，不实质性修改数据库
                // For each record, the code wraps it in a DbDevInfoShell and loads it into a
                // DevBaseInfos. RefreshDeviceInfos then recomputes the key, and only
                // DevMapUniqueKey is copied back onto the record; every other field stays as read.
                foreach (var objDevInfoInDb in listResult)
                {
                    // The try is per record, so a record that fails to refresh keeps its stored
                    // key and the loop moves on to the next one.
                    try
                    {
                        CynoNia.SDK.DevBaseInfos objDevBaseInfos = new CynoNia.SDK.DevBaseInfos();
                        CynoNia.SDK.DbDevInfoShell objShell = new CynoNia.SDK.DbDevInfoShell();
                        objShell.SetDevInfoInDb(objDevInfoInDb);
                        objDevBaseInfos.UpdateDevInfoFromDB(objShell);
                        string sTmpUniqueKeyCheck;
                        // The out key is not used; the recomputed key is read from _objInfoInDb on
                        // the next line.
                        objDevBaseInfos.RefreshDeviceInfos(false, out sTmpUniqueKeyCheck);
                        objDevInfoInDb.DevMapUniqueKey = objDevBaseInfos._objInfoInDb.DevMapUniqueKey;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return listResult;
        }

        /// <summary>
        /// 获取设备的唯一键
        /// </summary>
        /// <param name="sMac"></param>
        /// <param name="sUid"></param>
        /// <returns></returns>
        public static string GenerateCommonOperateKey(string sMac, string sUid)
        {
            string sTmpCommonOperateKey = string.Empty;
            try
            {
                // Null inputs are treated as empty, so the separator is always present in the
                // result.
                if (sMac == null)
                {
                    sMac = "";
                }
                if (sUid == null)
                {
                    sUid = "";
                }
                // Example: mac "aa:bb" and uid "x1" give "aa:bb_x1", which the next line turns
                // into "AA:BB_X1". If both inputs are null, the result is "_".
                sTmpCommonOperateKey = string.Format("{0}_{1}", sMac, sUid);
                // Upper-casing makes keys built from mac or uid strings that differ only in case
                // come out equal.
                sTmpCommonOperateKey = sTmpCommonOperateKey.ToUpper();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return sTmpCommonOperateKey;
        }
        /// <summary>
        /// 检测数据库中是否存在mac或uid，标识不允许重复添加
        /// </summary>
        /// <param name="sDevMac"></param>
        /// <param name="sDevUid"></param>
        /// <param name="sDevUniqueKey"></param>
        /// <returns></returns>
        public static bool CheckIfDevExistsInDB(string sDevMac, string sDevUid, string sDevUniqueKey)
        {
            bool bIsValueExists = false;
            try
            {
                // In cloud mode the check runs only when a logged-in account is found; otherwise
                // the method returns false, reporting no duplicate.
                bool bIsInLocalMod = false;
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    bIsInLocalMod = true;
                }
                // Stays empty in local mode, so the local check receives an empty account id,
                // while the cloud check receives the logged-in account's id.
                string sTmpLoginAccountUnique = string.Empty;
                if (!bIsInLocalMod)
                {
                    //如果是云账户登录模式，需要获取已经登录的云账户唯一标识
                    string sLoginAccountOperateKey;
                    bool bHasAccountFromDb;
                    bool bHasGetAccountUnique = UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginAccountUnique, out sLoginAccountOperateKey, out bHasAccountFromDb);
                    if (!bHasGetAccountUnique)
                    {
                        return bIsValueExists;
                    }
                }
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行检测
                    bIsValueExists = DevDatabaseHelper.CheckIfMacOrUidExistsInDb(sDevMac, sDevUid, sDevUniqueKey, sTmpLoginAccountUnique, ref VMSDbManager._objLocalDbHelper);
                }
                else
                {
                    //通过云账户进行检测
                    bIsValueExists = DevDatabaseHelper.CheckIfMacOrUidExistsInDb(sDevMac, sDevUid, sDevUniqueKey, sTmpLoginAccountUnique, ref VMSDbManager._objCloudDbHelper);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bIsValueExists;
        }

        /// <summary>
        /// The caller's list is edited in place: group-1 entries, and in cloud mode entries owned
        /// by other accounts, are removed from it before the write.
        /// </summary>
        public static bool InsertNUpdateDeviceRecords(ref List<DevInfoInDb> listDeviceInfos)
        {
            bool bResult = false;
            try
            {
                #region 处理主界面下，多添加记录unique重复情况
                try
                {
                    bool bIsInLocalMod = false;
                    if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                    {
                        bIsInLocalMod = true;
                    }
                    string sTmpLoginAccountUnique = string.Empty;
                    if (!bIsInLocalMod)
                    {
                        //如果是云账户登录模式，需要获取已经登录的云账户唯一标识
                        string sLoginAccountOperateKey;
                        bool bHasAccountFromDb;
                        // The success flag is not checked. The account id returned here is what
                        // the ownership filter below compares against.
                        bool bHasGetAccountUnique = UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginAccountUnique, out sLoginAccountOperateKey, out bHasAccountFromDb);
                    }
                    // The loop runs from the end, so removing the current entry does not shift the
                    // entries still to be visited.
                    for (var i = listDeviceInfos.Count - 1; i >= 0; i--)
                    {
                        // Every record is stamped before any filtering, so records that are then
                        // removed carry the new tick too.
                        listDeviceInfos[i].LastUpdateTick = (int)DateTime.Now.Ticks;
                        // Example: in cloud mode with logged-in id "A", the records {group 1},
                        // {CloudUserID "B"} and {CloudUserID "A"} leave only the third for the
                        // write. In local mode only the group-1 record is dropped.
                        if (listDeviceInfos[i].DevGroupID == 1L)
                        {
                            //当设备所属组为系统默认，直接移除
                            listDeviceInfos.Remove(listDeviceInfos[i]);
                            continue;
                        }
                        if (bIsInLocalMod)
                        {
                            // Local mode skips the ownership check and keeps every device outside
                            // group 1.
                            continue;
                        }
                        // String != is an ordinal, case-sensitive comparison, so an id that
                        // differs only in case is removed.
                        if (listDeviceInfos[i].CloudUserID != sTmpLoginAccountUnique)
                        {
                            //非当前已登录用户下的设备，不允许更新数据库。
                            listDeviceInfos.Remove(listDeviceInfos[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception here is logged, and the write below still runs with the list as
                    // filtered up to that point.
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                #endregion

                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行添加
                    bResult = DevDatabaseHelper.InsertNUpdateDeviceRecords(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, ref listDeviceInfos);
                }
                else
                {
                    //通过云账户进行添加
                    bResult = DevDatabaseHelper.InsertNUpdateDeviceRecords(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, ref listDeviceInfos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bResult;
        }

        /// <summary>
        /// Handles one device in this order: read the logged-in account, stamp or check ownership
        /// when adding to a play list, reject group-1 devices and devices of other accounts, sync
        /// the unique key with DeviceInfosModule, then copy the device into a new DevInfoInDb and
        /// write it. Returns false when any check rejects the device.
        /// </summary>
        public static bool InsertNUpdateDeviceRecords(bool bIsUpdateAtAddDevToPlayList, bool bIsCallAtGetDeviceInfo, ref CynoNia.SDK.DevBaseInfos objDevBaseInfo, string sDevOldUniqueKey = "")
        {
            #region 通过更新设备数据，增加记录数据库Tick值
            bool bResult = false;
            try
            {
                //如果是云账户登录模式，需要获取已经登录的云账户唯一标识
                string sTmpLoginedAccountUnique;
                string sLoginAccountOperateKey;
                bool bHasAccountFromDb;
                // The result flag is ignored. In cloud mode, an empty id coming out of this call
                // is later refused by IsAllowToOperateAtCloudAccount.
                UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginedAccountUnique, out sLoginAccountOperateKey, out bHasAccountFromDb);
                if (bIsUpdateAtAddDevToPlayList)
                {
                    //当前操作为云账户登录模式下添加设备，将添加的设备归属到当前已登录账户
                    if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_CLOUD)
                    {
                        objDevBaseInfo._objInfoInDb.CloudUserID = sTmpLoginedAccountUnique;
                    }
                    else
                    {
                        //判断是否为同一账户下
                        if (!IsAllowToOperateAtCloudAccount(sTmpLoginedAccountUnique, objDevBaseInfo._objInfoInDb.CloudUserID))
                        {
                            return bResult;
                        }
                    }
                }
                // This check comes after the cloud stamping, so a group-1 device still has its
                // CloudUserID changed in memory before the method returns false.
                if (objDevBaseInfo._objInfoInDb.DevGroupID == 1L)
                {
                    // 组ID为1的默认组，此组设备不进行保存到数据库中
                    return bResult;
                }
                // This ownership check runs on every call, not only for play-list adds.
                if (!IsAllowToOperateAtCloudAccount(sTmpLoginedAccountUnique, objDevBaseInfo._objInfoInDb.CloudUserID))
                {
                    //设备不属于当前已登录账户，不允许进行更新
                    return bResult;
                }
                #region 兼容修复操作API一致性，主动更新设备UNIQUEKEY到设备状态管理器中
                string sUpdatedDevUniqueKey = objDevBaseInfo._objInfoInDb.DevMapUniqueKey;
                // sDevOldUniqueKey is passed by ref, so DeviceInfosModule may replace it. The
                // comparison below and the helper call both use whatever value it leaves there.
                CyvaRia.SDKHelper.DeviceInfosModule.UpdateDeviceKey(objDevBaseInfo._objInfoInDb.Uid, objDevBaseInfo._objInfoInDb.Mac, sUpdatedDevUniqueKey, ref sDevOldUniqueKey);
                // Example: the old key is "MAC1_UID1", the new key is "UID2" and equals the
                // device's Uid, and bIsCallAtGetDeviceInfo is false. The condition holds and the
                // uid matches, so the write below is made with bIsCallAtGetDeviceInfo set to true.
                if (!bIsCallAtGetDeviceInfo && !CynoNia.Model.WinApi.StringHelper.IsEmptyOrSpace(ref sUpdatedDevUniqueKey) && sDevOldUniqueKey != sUpdatedDevUniqueKey)
                {
                    //设备unique从主界面修改到设备名(当前修改设备名唯一形式为修改了mac或uid的其中之一)
                    if (
                        (objDevBaseInfo._objInfoInDb.Mac != null && sUpdatedDevUniqueKey.Equals(objDevBaseInfo._objInfoInDb.Mac))
                        || (objDevBaseInfo._objInfoInDb.Uid != null && sUpdatedDevUniqueKey.Equals(objDevBaseInfo._objInfoInDb.Uid))
                        )
                    {
                        //将调用者设置为设备信息获取时调用
                        bIsCallAtGetDeviceInfo = true;
                    }
                }
                #endregion
                // The device's data is copied through the shell into a newly created DevInfoInDb,
                // and that record is what the helper receives.
                CynoNia.SDK.DbDevInfoShell objDevShell = new CynoNia.SDK.DbDevInfoShell();
                DevInfoInDb objDevInfoInDb = new VMSDatabase.Model.Database.DevInfoInDb();
                objDevShell.SetDevInfoInDb(objDevInfoInDb);
                objDevShell.CopyDatas(ref objDevBaseInfo);
                // The tick is set after CopyDatas so the copy step cannot overwrite it.
                objDevInfoInDb.LastUpdateTick = (int)DateTime.Now.Ticks;

                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行添加
                    bResult = DevDatabaseHelper.InsertNUpdateDeviceRecords(bIsCallAtGetDeviceInfo, ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, ref objDevShell._objDevInfoInDb, sDevOldUniqueKey);
                }
                else
                {
                    //通过云账户进行添加
                    bResult = DevDatabaseHelper.InsertNUpdateDeviceRecords(bIsCallAtGetDeviceInfo, ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, ref objDevShell._objDevInfoInDb, sDevOldUniqueKey);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bResult;
            #endregion
        }

        /// <summary>
        /// Passes straight through to DevDatabaseHelper.CheckSameUidOrMac. Because the flag is a
        /// ref, it keeps its incoming value if the helper throws before setting it.
        /// </summary>
        public static void CheckSameUidOrMac(string sDevUid, string sDevMac, string sTmpUid, string sTmpMac, ref bool bHasFindDevMacOrUid)
        {
            try
            {
                DevDatabaseHelper.CheckSameUidOrMac(sDevUid, sDevMac, sTmpUid, sTmpMac, ref bHasFindDevMacOrUid);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static bool DeleteOneDeviceRecord(ref CynoNia.SDK.DevBaseInfos objDevBaseInfo)
        {
            bool bResult = false;
            try
            {
                string sTmpLoginedAccountUnique;
                string sLoginAccountOperateKey;
                bool bHasAccountFromDb;
                bool bHasGetAccountUnique = UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginedAccountUnique, out sLoginAccountOperateKey, out bHasAccountFromDb);
                // Unlike the write methods, this delete returns false whenever no logged-in
                // account is found, in local mode as well.
                if (!bHasGetAccountUnique)
                {
                    return bResult;
                }
                if (!IsAllowToOperateAtCloudAccount(sTmpLoginedAccountUnique, objDevBaseInfo._objInfoInDb.CloudUserID))
                {
                    //设备不属于当前已登录账户，不允许进行更新
                    return bResult;
                }
                if (objDevBaseInfo._objInfoInDb.DevGroupID == 1L)
                {
                    // 组ID为1的默认组，此组设备不存在数据库
                    return bResult;
                }
                // DevOtherAbility is cleared on the caller's own device object before it is
                // copied, so the caller sees this change even when the delete fails or is skipped.
                objDevBaseInfo._objInfoInDb.DevOtherAbility = 0;
                CynoNia.SDK.DbDevInfoShell objDevShell = new CynoNia.SDK.DbDevInfoShell();
                DevInfoInDb objDevInfoInDb = new VMSDatabase.Model.Database.DevInfoInDb();
                objDevShell.SetDevInfoInDb(objDevInfoInDb);
                objDevShell.CopyDatas(ref objDevBaseInfo);
                // The local delete passes a null account id; the cloud delete passes the logged-in
                // account's id.
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行删除
                    bResult = DevDatabaseHelper.DeleteDstDeviceInDb(null, ref objDevShell._objDevInfoInDb, ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx);
                }
                else
                {
                    //通过云账户进行删除
                    bResult = DevDatabaseHelper.DeleteDstDeviceInDb(sTmpLoginedAccountUnique, ref objDevShell._objDevInfoInDb, ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bResult;
        }

        /// <summary>
        /// Local mode allows every operation. In cloud mode both ids must be non-blank and equal
        /// under ordinal, case-sensitive Equals: "u1" with "u1" is allowed, while "u1" with "U1",
        /// or "u1" with an empty string, is refused. Returns false if anything throws.
        /// </summary>
        private static bool IsAllowToOperateAtCloudAccount(string sLoginedAccountUniqueKey, string sCloudUserIDFromDev)
        {
            bool bIsAllow = false;
            try
            {
                bool bIsInLocalMod = false;
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    bIsInLocalMod = true;
                }
                if (bIsInLocalMod)
                {
                    bIsAllow = true;//本地账户模式下不区分账户，直接允许操作
                    return bIsAllow;
                }
                if (CynoNia.Model.WinApi.StringHelper.IsEmptyOrSpace(ref sLoginedAccountUniqueKey))
                {
                    return bIsAllow;
                }
                if (CynoNia.Model.WinApi.StringHelper.IsEmptyOrSpace(ref sCloudUserIDFromDev))
                {
                    return bIsAllow;
                }
                if (!sCloudUserIDFromDev.Equals(sLoginedAccountUniqueKey))
                {
                    return bIsAllow;
                }
                bIsAllow = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bIsAllow;
        }
    }
}

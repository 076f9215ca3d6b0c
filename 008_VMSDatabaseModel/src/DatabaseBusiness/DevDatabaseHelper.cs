/*
 * Maintains the t_device table of devices. Reads go through one database helper, and each write is
 * repeated on a second helper (DatabaseMicrosoftSqliteHelper) whose failures are ignored. Every
 * read passes through RefreshDeviceRecords, which keeps one row per DevMapUniqueKey.
 * GetDeviceRecords then upper-cases keys and removes rows that share a Uid or Mac, reading again
 * after each pass that changed the table. Inserts first delete stored rows that share a Uid or Mac
 * with an incoming device but carry another key. Public methods swallow exceptions, so failure
 * shows only as a false, null or partial result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VMSDatabase.Model.Database;

namespace VMSDatabase.Model.DatabaseBusiness
{
    /// <summary>
    /// Holds no instance state: every member is static. Callers hand in both helpers by ref on each
    /// call: the first for reads and for writes whose result counts, the second only to repeat the
    /// writes.
    /// </summary>
    public class DevDatabaseHelper
    {
        #region interface

        /// <summary>
        /// Table name passed to both helpers' BatchInsert. The SQL constants below spell t_device
        /// out themselves, so a rename has to touch both.
        /// </summary>
        public static string _sDeviceTable = "t_device";
        /// <summary>
        /// Maps each t_device column to its SQLite type and constraint text. DevMapUniqueKey is the
        /// primary key and fails on conflict, and text columns default to 0 rather than to an empty
        /// string.
        /// </summary>
        public static Dictionary<string, string> _dicDeviceColumnNames = new Dictionary<string, string>
        {
            { "DevMapUniqueKey", "VARCHAR (256) PRIMARY KEY NOT NULL ON CONFLICT FAIL" },
            { "DevOperateUniqueKey", "VARCHAR (256)" },
            { "IP", "VARCHAR (64) DEFAULT 0" },
            { "Port", "INT DEFAULT (0)" },
            { "Name", "VARCHAR (64) DEFAULT 0" },
            { "User", "VARCHAR (64) DEFAULT 0" },
            { "Password", "VARCHAR (64) DEFAULT 0" },
            { "DevType", "INT DEFAULT (0)" },
            { "IsEnable", "BOOLEAN DEFAULT TRUE" },
            { "RtspPort", "INT DEFAULT (0)" },
            { "Mac", "VARCHAR (64) DEFAULT 0" },
            { "Channels", "INT DEFAULT (0)" },
            { "TVChannel", "INT DEFAULT (0)" },
            { "Uid", "VARCHAR (128) DEFAULT 0" },
            { "UidFromCloud", "VARCHAR (128) DEFAULT 0" },
            { "ProductName", "VARCHAR (64) DEFAULT 0" },
            { "FirmwareVersion", "VARCHAR (64) DEFAULT 0" },
            { "HardwareVersion", "VARCHAR (64) DEFAULT 0" },
            { "DevTypeName", "VARCHAR (64) DEFAULT 0" },
            { "OemCode", "INT DEFAULT (0)" },
            { "Model", "INT DEFAULT (0)" },
            { "PlatType", "INT DEFAULT (0)" },
            { "IsVideoPlayed", "BOOLEAN DEFAULT FALSE" },
            { "LocalAbilities", "INT DEFAULT (0)" },
            { "RecordSchedule", "VARCHAR (256) DEFAULT 0" },
            { "DevGroupID", "BIGINT DEFAULT (0)" },
            { "CloudUserID", "VARCHAR (256) DEFAULT 0" },
            { "DevIDInCloud", "INT DEFAULT (0)" },
            { "HasUserTagInCloud", "BOOLEAN DEFAULT FALSE" },
            { "SharedTypeInCloud", "INT DEFAULT (0)" },
            { "ConnTypeInCloud", "VARCHAR (64) DEFAULT 0" },
            { "Ivid", "VARCHAR (256) DEFAULT 0" },

            { "SupportStore", "BOOLEAN DEFAULT FALSE" },
            { "SupportRichMedia", "BOOLEAN DEFAULT FALSE" },
            { "SupportAi", "BOOLEAN DEFAULT FALSE" },
            { "Support24HStore", "BOOLEAN DEFAULT FALSE" },
            { "DevOtherAbility", "INT DEFAULT (0)" },
            { "DdnsIP", "VARCHAR (128) DEFAULT 0" },
            { "DdnsPort", "INT DEFAULT (0)" },
            { "DevGroupIndex", "INT DEFAULT (0)" },

            { "LastUpdateTick", "INT DEFAULT (0)" },
        };

        /// <summary>
        /// The trailing space lets _sSelectByAccountSqlEx be appended directly.
        /// </summary>
        private const string _sDeviceSelectSql = "SELECT * FROM t_device ";

        /// <summary>
        /// Placeholders are {0} the new key, {1} Mac and {2} Uid, each passed through
        /// EscapeSqlValue first. The trailing space lets _sUpdateDevUniqueKeySqlEx be appended as a
        /// third OR term.
        /// </summary>
        private const string _sUpdateDevUniqueKeySql = "UPDATE t_device SET DevMapUniqueKey='{0}' where Mac='{1}' or Uid='{2}' ";
        private const string _sUpdateDevUniqueKeySqlEx = " or DevMapUniqueKey='{0}' ";
        /// <summary>
        /// GetDevQuerySql appends this with the account key wrapped in double quotes and its inner
        /// double quotes doubled.
        /// </summary>
        private const string _sSelectByAccountSqlEx = " WHERE CloudUserID=";
        /// <summary>
        /// Used only by DeleteDBDeviceByKey, the one place in this class that removes rows.
        /// </summary>
        private const string _sDeviceDeleteSql = "DELETE FROM t_device WHERE DevMapUniqueKey='{0}' ";
        /// <summary>
        /// Returns the CloudUserID of each row matching any of the three values, so
        /// CheckIfMacOrUidExistsInDb can tell which accounts already hold the device.
        /// </summary>
        private const string _sCheckIfMacOrUidExistsInDb = "SELECT CloudUserID FROM t_device WHERE Mac='{0}' or Uid='{1}' or DevMapUniqueKey='{2}' ";

        /// <summary>
        /// Returns the account's devices, or all devices when the key is empty, after two repair
        /// passes. It returns null if the first read fails. Each pass that changed the table is
        /// followed by a fresh read, so the returned list matches the stored rows.
        /// </summary>
        public static List<DevInfoInDb> GetDeviceRecords(string sCloudAccountUniqueKey, ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx)
        {
            List<DevInfoInDb> list = null;
            try
            {
                string query = GetDevQuerySql(sCloudAccountUniqueKey);

                RefreshDeviceRecords(query, ref objDatabaseHelper, ref list);

                // True means mixed-case keys were deleted and the whole list was reinserted
                // upper-cased, so the list is read again.
                if (EnsureDBDevUniqueKeyToUpper(ref objDatabaseHelper, ref objDatabaseHelperEx, ref list))
                {
                    RefreshDeviceRecords(query, ref objDatabaseHelper, ref list);
                }

                // True means at least one duplicate row was deleted, so the in-memory list is
                // stale and is replaced by a new read.
                if (DumpSameDatas(ref objDatabaseHelper, ref objDatabaseHelperEx, ref list))
                {
                    RefreshDeviceRecords(query, ref objDatabaseHelper, ref list);
                }

            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// True when a row with this Mac, Uid or key exists and either no account key is given or
        /// one of the matching rows belongs to that account. False when nothing matches or on
        /// error. Example: a match owned only by account B, checked for account A, returns false.
        /// </summary>
        public static bool CheckIfMacOrUidExistsInDb(string sMac, string sUid, string sDevUniqueKey, string sCloudAccountUniqueKey, ref DatabaseHelper objDatabaseHelper)
        {
            bool bFound = false;
            try
            {
                // Each value is quote-escaped before formatting; a null Mac or Uid becomes an
                // empty literal ''.
                string sqlQuery = string.Format(_sCheckIfMacOrUidExistsInDb, EscapeSqlValue(sMac), EscapeSqlValue(sUid), EscapeSqlValue(sDevUniqueKey));

                List<string> listAccountInDatabase = DatabaseHelper.GetTableDataEx<string>(ref objDatabaseHelper, sqlQuery);
                if (listAccountInDatabase == null || listAccountInDatabase.Count <= 0)
                {
                    return bFound;
                }

                // With no account to compare against, any match counts.
                if (DBStringHelper.IsEmptyOrSpace(sCloudAccountUniqueKey))
                {
                    return true;
                }

                foreach (string sTmp in listAccountInDatabase)
                {
                    //user oneself
                    if (sTmp.Equals(sCloudAccountUniqueKey))
                    {
                        return true;
                    }
                }

            }
            catch (Exception)
            {
            }
            return bFound;
        }

        /// <summary>
        /// Scans in list order and stops at the first row that matches by Uid or Mac (see
        /// CheckSameUidOrMac) or by key compared case-insensitively. nFoundIndexOfDev is -1 for a
        /// null or empty list, the matching row's index on success, and the list count when nothing
        /// matches. Example: a match in the third row gives true and index 2.
        /// </summary>
        public static bool CheckIfDevExistsInList(string sDevUid, string sDevMac, string sDevUniqueKey, ref List<DevInfoInDb> listDevInfos, out int nFoundIndexOfDev)
        {
            bool bHasFindDevMac = false;
            nFoundIndexOfDev = -1;
            try
            {
                if (listDevInfos == null || listDevInfos.Count <= 0)
                {
                    return false;
                }
                nFoundIndexOfDev = 0;
                string sUidInDb = "";
                string sMacInDb = "";
                string sDevUniqueKeyInDb = "";

                foreach (DevInfoInDb objDevInfoInDb in listDevInfos)
                {
                    try
                    {
                        // Rows lacking both identifiers are skipped but still counted, so the
                        // index stays aligned with the list.
                        if (objDevInfoInDb.Mac == null && objDevInfoInDb.Uid == null)
                        {
                            nFoundIndexOfDev = nFoundIndexOfDev + 1;
                            continue;
                        }

                        sUidInDb = objDevInfoInDb.Uid;
                        sMacInDb = objDevInfoInDb.Mac;
                        sDevUniqueKeyInDb = objDevInfoInDb.DevMapUniqueKey;

                        // CheckSameUidOrMac only ever sets the flag, and a true flag breaks the
                        // loop at once, so the flag needs no reset between rows.
                        CheckSameUidOrMac(sDevUid, sDevMac, sUidInDb, sMacInDb, ref bHasFindDevMac);
                        if (bHasFindDevMac)
                        {
                            // Breaking before the increment below leaves the index on the matching
                            // row.
                            break;
                        }

                        if (!DBStringHelper.IsEmptyOrSpace(sDevUniqueKeyInDb)
                            && !DBStringHelper.IsEmptyOrSpace(sDevUniqueKey)
                            && sDevUniqueKeyInDb.ToUpper().Equals(sDevUniqueKey.ToUpper()))
                        {
                            //don't support multi-devices
                            bHasFindDevMac = true;
                            break;
                        }

                    }
                    catch (Exception)
                    {

                    }
                    // Also reached after an exception in the row's checks, so the index still
                    // advances past that row.
                    nFoundIndexOfDev = nFoundIndexOfDev + 1;
                }


            }
            catch (Exception)
            {
            }
            return bHasFindDevMac;
        }

        /// <summary>
        /// Runs the CheckIfDevExistsInList test on the account's rows, freshly read and
        /// deduplicated by RefreshDeviceRecords. The index result is discarded.
        /// </summary>
        public static bool CheckIfDevExistsInDB(string sCloudAccountUniqueKey, string sDevUid, string sDevMac, string sDevUniqueKey, ref DatabaseHelper objDatabaseHelper)
        {
            bool bFound = false;
            try
            {
                string query = GetDevQuerySql(sCloudAccountUniqueKey);

                List<DevInfoInDb> list = null;
                RefreshDeviceRecords(query, ref objDatabaseHelper, ref list);

                int nTmp;
                return CheckIfDevExistsInList(sDevUid, sDevMac, sDevUniqueKey, ref list, out nTmp);
            }
            catch (Exception)
            {
            }
            return bFound;
        }

        /// <summary>
        /// Removes stored rows that share a Uid or Mac with an incoming device but carry a
        /// different key, then batch-inserts the list into the primary store. The second insert
        /// sits in finally so it runs even when the primary step throws; only the primary result is
        /// returned.
        /// </summary>
        public static bool InsertNUpdateDeviceRecords(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, ref List<DevInfoInDb> listDeviceInfos)
        {
            bool bRet = false;
            try
            {
                SetDeviceToMemberList(ref objDatabaseHelper, ref objDatabaseHelperEx, ref listDeviceInfos);

                bRet = DatabaseHelper.BatchInsert(ref objDatabaseHelper, _sDeviceTable, listDeviceInfos);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.BatchInsert(ref objDatabaseHelperEx, _sDeviceTable, listDeviceInfos);
                }
                catch (Exception)
                {
                }
            }
            return bRet;
        }

        /// <summary>
        /// Writes one device. When bIsCallAtGetDeviceInfo is true, it first moves the device's
        /// current key onto every stored row with the same Mac or Uid, or with sDevOldUniqueKey.
        /// The same delete-then-insert path as the list overload follows.
        /// </summary>
        public static bool InsertNUpdateDeviceRecords(bool bIsCallAtGetDeviceInfo, ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, ref DevInfoInDb objDevInfoInDb,
                string sDevOldUniqueKey = "")
        {
            bool bRet = false;
            try
            {
                if (bIsCallAtGetDeviceInfo)
                {
                    string sDevMac = objDevInfoInDb.Mac;
                    if (DBStringHelper.IsEmptyOrSpace(sDevMac))
                    {
                        // Empty values are replaced by a placeholder so the WHERE clause does not
                        // match every other row whose Mac or Uid is also empty.
                        sDevMac = "FakedMacIfEmpty";
                    }
                    string sDevUid = objDevInfoInDb.Uid;
                    if (DBStringHelper.IsEmptyOrSpace(sDevUid))
                    {
                        sDevUid = "FakedUidIfEmpty";
                    }

                    string sOldUniqueKeyCondition = string.Empty;
                    // The old key is added as a condition only when it is given and differs from
                    // the current key.
                    if (!DBStringHelper.IsEmptyOrSpace(sDevOldUniqueKey)
                        && sDevOldUniqueKey != objDevInfoInDb.DevMapUniqueKey)
                    {
                        sOldUniqueKeyCondition = string.Format(_sUpdateDevUniqueKeySqlEx, EscapeSqlValue(sDevOldUniqueKey));
                    }

                    // Example: key K2, Mac M, Uid U and old key K1 give UPDATE t_device SET
                    // DevMapUniqueKey='K2' where Mac='M' or Uid='U'  or DevMapUniqueKey='K1'.
                    string sql = string.Format(_sUpdateDevUniqueKeySql, EscapeSqlValue(objDevInfoInDb.DevMapUniqueKey), EscapeSqlValue(sDevMac), EscapeSqlValue(sDevUid));

                    // If this primary update throws, the outer catch skips the insert as well and
                    // false is returned.
                    DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sql + sOldUniqueKeyCondition);
                    try
                    {
                        DatabaseMicrosoftSqliteHelper.ExecuteNonQuery(ref objDatabaseHelperEx, sql + sOldUniqueKeyCondition);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Wrapped in a list because SetDeviceToMemberList and BatchInsert work on lists.
                List<DevInfoInDb> list = new List<DevInfoInDb>
                {
                    objDevInfoInDb
                };
                SetDeviceToMemberList(ref objDatabaseHelper, ref objDatabaseHelperEx, ref list);

                bRet = DatabaseHelper.BatchInsert(ref objDatabaseHelper, _sDeviceTable, list);

                try
                {
                    DatabaseMicrosoftSqliteHelper.BatchInsert(ref objDatabaseHelperEx, _sDeviceTable, list);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return bRet;
        }

        /// <summary>
        /// Compares case-insensitively through ToUpper, with Uid taking precedence. When both Uids
        /// are non-empty only they are compared; Macs are compared only when either Uid is empty.
        /// It only ever sets the flag to true, so callers must reset it. Example: Uids A and B with
        /// equal Macs give no match, while Uid abc against ABC matches.
        /// </summary>
        public static void CheckSameUidOrMac(string sDevUid, string sDevMac, string sTmpUid, string sTmpMac, ref bool bHasFindDevMacOrUid)
        {
            try
            {
                if (!DBStringHelper.IsEmptyOrSpace(sTmpUid) && !DBStringHelper.IsEmptyOrSpace(sDevUid))
                {
                    if (sTmpUid.ToUpper().Equals(sDevUid.ToUpper()))
                    {
                        bHasFindDevMacOrUid = true;
                    }
                }
                else if (!DBStringHelper.IsEmptyOrSpace(sTmpMac) && !DBStringHelper.IsEmptyOrSpace(sDevMac)
                                                   && sTmpMac.ToUpper().Equals(sDevMac.ToUpper()))
                {
                    //filter empty mac
                    bHasFindDevMacOrUid = true;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Finds the account's stored row for this device by Uid, Mac, UidFromCloud or exact key,
        /// then deletes it by its stored key. Returns whether the primary store removed a row. When
        /// nothing matches, the key stays empty and false is returned.
        /// </summary>
        public static bool DeleteDstDeviceInDb(string sCloudAccountUniqueKey, ref DevInfoInDb objDevInfoInDb, ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx)
        {
            try
            {
                string sDevMapUniqueKeyInDB = string.Empty;
                FindDstDevToDelete(sCloudAccountUniqueKey, objDevInfoInDb.Uid, objDevInfoInDb.Mac, objDevInfoInDb.DevMapUniqueKey, ref objDatabaseHelper, out sDevMapUniqueKeyInDB);

                return DeleteDBDeviceByKey(ref objDatabaseHelper, ref objDatabaseHelperEx, sDevMapUniqueKeyInDB);
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion

        #region private

        /// <summary>
        /// Doubles single quotes so a value fits inside a '...' literal; for example, O'Neil
        /// becomes O''Neil. Null stays null, which string.Format writes as an empty string.
        /// </summary>
        private static string EscapeSqlValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Reads rows with the given query and keeps one row per DevMapUniqueKey: the first one
        /// carrying that key's highest LastUpdateTick. Example: ticks 5, 9, 9 under one key give a
        /// maximum of 9, the second 9 is marked -1, and the second pass keeps only the first 9 row.
        /// If the read fails, the ref list is left as it was.
        /// </summary>
        private static void RefreshDeviceRecords(string sQuerySql, ref DatabaseHelper objDatabaseHelper, ref List<DevInfoInDb> listDevInfosFromDb)
        {
            try
            {
                List<DevInfoInDb> list = DatabaseHelper.GetTableDataEx<DevInfoInDb>(ref objDatabaseHelper, sQuerySql);
                // Maps each key to the highest tick seen so far. A row with a null key throws in
                // both passes and is dropped by the per-row catch.
                ConcurrentDictionary<string, int> dicExistsInDb = new ConcurrentDictionary<string, int>();
                foreach (DevInfoInDb devInfoInDb in list)
                {
                    try
                    {
                        if (!dicExistsInDb.ContainsKey(devInfoInDb.DevMapUniqueKey))
                        {
                            dicExistsInDb.TryAdd(devInfoInDb.DevMapUniqueKey, devInfoInDb.LastUpdateTick);
                        }
                        else if (devInfoInDb.LastUpdateTick > dicExistsInDb[devInfoInDb.DevMapUniqueKey])
                        {
                            dicExistsInDb[devInfoInDb.DevMapUniqueKey] = devInfoInDb.LastUpdateTick;
                        }
                        else
                        {
                            // Marks only the in-memory row object so the second pass skips it.
                            devInfoInDb.LastUpdateTick = -1;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // The list is replaced, so a reread holds each row once.
                listDevInfosFromDb = new List<DevInfoInDb>();
                foreach (DevInfoInDb devInfoInDb in list)
                {
                    try
                    {
                        if (!dicExistsInDb.ContainsKey(devInfoInDb.DevMapUniqueKey))
                        {
                            listDevInfosFromDb.Add(devInfoInDb);
                            continue;
                        }

                        // Skips rows whose tick is below the key's maximum, along with rows marked
                        // -1 above.
                        if (devInfoInDb.LastUpdateTick != dicExistsInDb[devInfoInDb.DevMapUniqueKey])
                        {
                            continue;
                        }

                        listDevInfosFromDb.Add(devInfoInDb);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects every row when the account key is empty. Otherwise it filters on CloudUserID,
        /// with the key wrapped in double quotes and inner double quotes doubled. Example: ab"c
        /// gives SELECT * FROM t_device  WHERE CloudUserID="ab""c".
        /// </summary>
        private static string GetDevQuerySql(string sCloudAccountUniqueKey)
        {
            string sQuerySql = string.Empty;

            try
            {
                sQuerySql = _sDeviceSelectSql;
                if (!DBStringHelper.IsEmptyOrSpace(sCloudAccountUniqueKey))
                {
                    sQuerySql = sQuerySql + _sSelectByAccountSqlEx + "\"" + sCloudAccountUniqueKey.Replace("\"", "\"\"")
                                + "\"";
                }
            }
            catch (Exception)
            {
            }
            return sQuerySql;
        }

        /// <summary>
        /// Upper-cases DevMapUniqueKey, Uid and Mac of every row in memory. Each row whose key
        /// changed is deleted under its old key from both stores. Then the whole list, changed or
        /// not, is batch-inserted again, so the upper-cased Uid and Mac reach the database only
        /// when at least one key changed. Returns true in that case so the caller reads again.
        /// </summary>
        private static bool EnsureDBDevUniqueKeyToUpper(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx,
                                                            ref List<DevInfoInDb> listDevInfosFromDb)
        {
            bool bRecreateDB = false;
            try
            {
                if (listDevInfosFromDb == null || listDevInfosFromDb.Count <= 0)
                {
                    return bRecreateDB;
                }

                string sNew = "";
                foreach (DevInfoInDb objDevInfoInDb in listDevInfosFromDb)
                {
                    try
                    {
                        string sTmp = objDevInfoInDb.DevMapUniqueKey;
                        if (!DBStringHelper.IsEmptyOrSpace(sTmp))
                        {
                            sNew = objDevInfoInDb.DevMapUniqueKey.ToUpper();
                            if (!sNew.Equals(objDevInfoInDb.DevMapUniqueKey))
                            {
                                bRecreateDB = true;
                                // Deleted before the reinsert so the old mixed-case row does not
                                // stay beside its upper-case copy.
                                DeleteDBDeviceByKey(ref objDatabaseHelper, ref objDatabaseHelperEx, objDevInfoInDb.DevMapUniqueKey);
                            }
                            objDevInfoInDb.DevMapUniqueKey = sNew;
                        }

                        sTmp = objDevInfoInDb.Uid;
                        if (!DBStringHelper.IsEmptyOrSpace(sTmp))
                        {
                            objDevInfoInDb.Uid = objDevInfoInDb.Uid.ToUpper();
                        }

                        sTmp = objDevInfoInDb.Mac;
                        if (!DBStringHelper.IsEmptyOrSpace(sTmp))
                        {
                            objDevInfoInDb.Mac = objDevInfoInDb.Mac.ToUpper();
                        }

                    }
                    catch (Exception)
                    {
                    }
                }

                if (bRecreateDB)
                {
                    UpdateToUpperKeyDevRecords(ref objDatabaseHelper, ref objDatabaseHelperEx, listDevInfosFromDb);
                }

            }
            catch (Exception)
            {
            }
            return bRecreateDB;
        }

        /// <summary>
        /// Finds rows that share an upper-cased Uid, or failing that an upper-cased Mac, with an
        /// earlier row, and deletes one row of each such pair from both stores. Returns true if
        /// anything was deleted. The dictionaries are not updated after a delete, so the caller
        /// reads again.
        /// </summary>
        private static bool DumpSameDatas(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx,
                                              ref List<DevInfoInDb> listDevInfosFromDb)
        {
            bool bHasSameItem = false;
            try
            {
                if (listDevInfosFromDb == null || listDevInfosFromDb.Count <= 0)
                {
                    return bHasSameItem;
                }

                bool bFindSameItem = false;
                string sDevUid = "";
                string sDevMac = "";
                string sExistsDevUniqueKey = "";
                string sDstDevUniqueKey = "";

                // Each dictionary maps an upper-cased Uid or Mac to the key of the first row that
                // showed it; later rows are compared against that first row.
                Dictionary<string, string> dicExistsItemByUidInDb = new Dictionary<string, string>();
                Dictionary<string, string> dicExistsItemByMacInDb = new Dictionary<string, string>();
                foreach (DevInfoInDb rhs in listDevInfosFromDb)
                {
                    try
                    {
                        bFindSameItem = false;
                        sExistsDevUniqueKey = "";
                        sDevUid = rhs.Uid;
                        sDevMac = rhs.Mac;

                        string sTmpUid = rhs.Uid;
                        string sTmpMac = rhs.Mac;
                        // A row with neither Uid nor Mac counts as a duplicate. Through the
                        // finally block its key is then set against an empty key, so a row
                        // with no identity is deleted.
                        if (DBStringHelper.IsEmptyOrSpace(sTmpUid) && DBStringHelper.IsEmptyOrSpace(sTmpMac))
                        {
                            bFindSameItem = true;
                            continue;
                        }
                        // Mac is tested only when the Uid found no earlier match, so a row matched
                        // by Uid is not registered under its Mac.
                        if (sDevUid.Length > 0)
                        {
                            sDevUid = sDevUid.ToUpper();
                            if (dicExistsItemByUidInDb.ContainsKey(sDevUid))
                            {
                                bFindSameItem = true;
                                sExistsDevUniqueKey = dicExistsItemByUidInDb[sDevUid];
                            }
                            else
                            {
                                dicExistsItemByUidInDb.Add(sDevUid, rhs.DevMapUniqueKey);
                            }
                        }

                        if (!bFindSameItem && sDevMac.Length > 0)
                        {
                            sDevMac = sDevMac.ToUpper();
                            if (dicExistsItemByMacInDb.ContainsKey(sDevMac))
                            {
                                bFindSameItem = true;
                                sExistsDevUniqueKey = dicExistsItemByMacInDb[sDevMac];
                            }
                            else
                            {
                                dicExistsItemByMacInDb.Add(sDevMac, rhs.DevMapUniqueKey);
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs for every row, including those that left through continue or an
                        // exception. bFindSameItem is reset at the top of each iteration, so an
                        // earlier row's result cannot carry over.
                        if (bFindSameItem)
                        {
                            // Chooses the key to delete by summing each key's bytes under
                            // Encoding.Default. The key with the larger sum is deleted; on a tie,
                            // the current row's key is deleted. Example: existing AB sums to 131
                            // and current AC to 132, so AC is deleted and AB stays.
                            byte[] byteExistsKey = System.Text.Encoding.Default.GetBytes(sExistsDevUniqueKey);
                            byte[] byteCurrentKey = System.Text.Encoding.Default.GetBytes(rhs.DevMapUniqueKey);
                            int nExistsKeySum = 0;
                            foreach (byte byKey in byteExistsKey)
                            {
                                nExistsKeySum = nExistsKeySum + byKey;
                            }
                            int nCurrentKeySum = 0;
                            foreach (byte byKey in byteCurrentKey)
                            {
                                nCurrentKeySum = nCurrentKeySum + byKey;
                            }

                            sDstDevUniqueKey = (nExistsKeySum > nCurrentKeySum ? sExistsDevUniqueKey : rhs.DevMapUniqueKey);

                            bHasSameItem = true;
                            DeleteDBDeviceByKey(ref objDatabaseHelper, ref objDatabaseHelperEx, sDstDevUniqueKey);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return bHasSameItem;
        }

        /// <summary>
        /// Reads every stored row regardless of account. For each incoming device with a Uid or
        /// Mac, it deletes the first stored row that matches by Uid or Mac but has a different key,
        /// compared case-insensitively. Returns false only when the table is empty or unreadable;
        /// otherwise it returns true, even after an exception.
        /// </summary>
        private static bool SetDeviceToMemberList(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx,
                                                      ref List<DevInfoInDb> listDeviceInfos)
        {
            try
            {
                string query = GetDevQuerySql(null);

                List<DevInfoInDb> list = null;
                RefreshDeviceRecords(query, ref objDatabaseHelper, ref list);
                if (list == null || list.Count <= 0)
                {
                    return false;
                }

                string sDbDevUid = "";
                string sDbDevMac = "";
                string sNewDevUid = "";
                string sNewDevMac = "";
                foreach (DevInfoInDb rhs in listDeviceInfos)
                {
                    if (rhs.Mac == null && rhs.Uid == null)
                    {
                        continue;
                    }

                    sNewDevUid = rhs.Uid;
                    sNewDevMac = rhs.Mac;
                    bool bHasSameMacDev = false;
                    foreach (DevInfoInDb devInfoInDb in list)
                    {
                        try
                        {
                            if (devInfoInDb.Mac == null && devInfoInDb.Uid == null)
                            {
                                continue;
                            }

                            // Reset for each row because CheckSameUidOrMac never clears the flag.
                            bHasSameMacDev = false;
                            sDbDevUid = devInfoInDb.Uid;
                            sDbDevMac = devInfoInDb.Mac;
                            CheckSameUidOrMac(sNewDevUid, sNewDevMac, sDbDevUid, sDbDevMac, ref bHasSameMacDev);

                            if (!bHasSameMacDev)
                            {
                                continue;
                            }
                            // A matching row with the same key is kept, and the scan goes on.
                            if (!devInfoInDb.DevMapUniqueKey.ToUpper().Equals(rhs.DevMapUniqueKey.ToUpper()))
                            {
                                DeleteDBDeviceByKey(ref objDatabaseHelper, ref objDatabaseHelperEx, devInfoInDb.DevMapUniqueKey);
                                // Stops after one deletion, so each call removes at most one
                                // stored row per incoming device.
                                break;//vip:warning,one device by one mac now...
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Batch-inserts the given list into both stores. The second insert is in finally so it
        /// runs even if the primary throws; only the primary result is returned.
        /// </summary>
        private static bool UpdateToUpperKeyDevRecords(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx,
                                                            List<DevInfoInDb> listDeviceInfos)
        {
            bool bRet = false;
            try
            {
                bRet = DatabaseHelper.BatchInsert(ref objDatabaseHelper, _sDeviceTable, listDeviceInfos);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.BatchInsert(ref objDatabaseHelperEx, _sDeviceTable, listDeviceInfos);
                }
                catch (Exception)
                {
                }
            }
            return bRet;
        }

        /// <summary>
        /// Deletes rows with exactly this key; true when the primary store reports more than zero
        /// affected rows. A null or empty key returns false without touching the primary store.
        /// </summary>
        private static bool DeleteDBDeviceByKey(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx,
                                                    string sDevMapUniqueKey)
        {
            string sql = string.Empty;

            try
            {
                if (null == sDevMapUniqueKey || sDevMapUniqueKey.Length <= 0)
                {
                    return false;
                }

                sql = string.Format(_sDeviceDeleteSql, EscapeSqlValue(sDevMapUniqueKey));

                return DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sql) > 0;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally block makes the second delete run on every path, including the early
                // return, and its outcome never changes the result.
                try
                {
                    DatabaseMicrosoftSqliteHelper.ExecuteNonQuery(ref objDatabaseHelperEx, sql);
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Scans the account's rows in order and sets sDevMapUniqueKeyInDB to the stored key of the
        /// first matching row. A row matches by Uid or Mac, by UidFromCloud in place of Uid, or by
        /// exact key; the out value is empty when nothing matches. The return value is true only
        /// for a Uid or Mac match, so a row found by key alone yields false with a non-empty key.
        /// </summary>
        private static bool FindDstDevToDelete(string sCloudAccountUniqueKey, string sDevUid, string sDevMac, string sDevMapUniqueKey, ref DatabaseHelper objDatabaseHelper, out string sDevMapUniqueKeyInDB)
        {
            sDevMapUniqueKeyInDB = "";
            try
            {
                string query = GetDevQuerySql(sCloudAccountUniqueKey);

                List<DevInfoInDb> list = null;
                RefreshDeviceRecords(query, ref objDatabaseHelper, ref list);

                string sDbDevUid = "";
                string sDbDevEid = "";
                string sDbDevMac = "";
                string sDbDevUniqueKey = "";
                bool bHasSameMacDev = false;
                foreach (DevInfoInDb devInfoInDb in list)
                {
                    try
                    {
                        bHasSameMacDev = false;
                        sDbDevEid = devInfoInDb.UidFromCloud;
                        sDbDevUid = devInfoInDb.Uid;
                        sDbDevMac = devInfoInDb.Mac;
                        sDbDevUniqueKey = devInfoInDb.DevMapUniqueKey;

                        CheckSameUidOrMac(sDevUid, sDevMac, sDbDevUid, sDbDevMac, ref bHasSameMacDev);
                        if (!bHasSameMacDev)
                        {
                            // Second try treats UidFromCloud as the stored Uid, with the same Mac.
                            CheckSameUidOrMac(sDevUid, sDevMac, sDbDevEid, sDbDevMac, ref bHasSameMacDev);
                        }

                        // The key comparison here is exact and case-sensitive, unlike the ToUpper
                        // comparisons elsewhere in this class.
                        if (bHasSameMacDev || sDevMapUniqueKey == sDbDevUniqueKey)
                        {
                            sDevMapUniqueKeyInDB = devInfoInDb.DevMapUniqueKey;
                            break;//vip:warning,one device by one mac now...
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return bHasSameMacDev;
            }
            catch (Exception)
            {

            }
            return false;
        }

        #endregion
    }
}

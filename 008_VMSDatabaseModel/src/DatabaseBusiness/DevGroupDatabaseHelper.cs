/*
 * Reads and writes device groups in t_devgroup, where each group is keyed by its CreateTimeTicks
 * value. Reads go through DatabaseHelper alone and filter by cloud account only when the caller
 * flags a cloud account and passes a non-empty key. Every write runs first against DatabaseHelper
 * and then, inside finally, repeats the same list or SQL text against
 * DatabaseMicrosoftSqliteHelper, so the second store is written whether or not the first
 * succeeded. Return values reflect only the first store, and exceptions from either store are
 * swallowed.
 */
using System;
using System.Collections.Generic;

using VMSDatabase.Model.Database;

namespace VMSDatabase.Model.DatabaseBusiness
{
    public class DevGroupDatabaseHelper
    {
        public static string _sGroupTable = "t_devgroup";
        /// <summary>
        /// Maps each group column to its SQL declaration; CreateTimeTicks is the BIGINT primary
        /// key, and GroupLevel and GroupParent default to 0.
        /// </summary>
        public static Dictionary<string, string> _dicGroupColumnNames = new Dictionary<string, string>()
        {
            {"CreateTimeTicks",   "BIGINT PRIMARY KEY ASC ON CONFLICT ROLLBACK"},
            {"Name",                    "VARCHAR (256) NOT NULL"},
            {"TotalDevNums",        "INTEGER NOT NULL DEFAULT (0)"},
            {"OnlineDevNums",   "INTEGER NOT NULL DEFAULT (0)"},
            {"UIShowIndex",        "INTEGER NOT NULL DEFAULT (0)"},
            {"GroupLevel",      "INTEGER DEFAULT (0) NOT NULL"},
            {"GroupParent",        "BIGINT DEFAULT (0) NOT NULL"},
            {"IsExpand",             "BOOLEAN DEFAULT (true) NOT NULL"},
            {"Mark",                   "VARCHAR (256)"},
            {"CloudUserID",      "VARCHAR (256) DEFAULT 0"}
        };

        /// <summary>
        /// Has no WHERE clause; each read method appends its own, so the account filter is joined
        /// with WHERE or AND depending on what comes before it.
        /// </summary>
        private const string _sGroupSelectSql = @"SELECT * FROM t_devgroup";
        private const string _sGroupDeleteSql = @"DELETE FROM t_devgroup WHERE CreateTimeTicks=";
        /// <summary>
        /// Column name joined into the WHERE clause of each update method.
        /// </summary>
        public const string _sGroupSelectSqlTimeEx = @"CreateTimeTicks";
        public const string _sSelectByCloudAccount = @"CloudUserID";
        private const string _sGroupUpdateNameSql = @"Update t_devgroup SET Name=";
        private const string _sGroupUpdateUIIndexSql = @"Update t_devgroup SET UIShowIndex=";
        private const string _sGroupUpdateIsExpandSql = @"Update t_devgroup SET IsExpand=";

        /// <summary>
        /// Appended last, so any account filter comes before the ordering.
        /// </summary>
        public const string _sGroupOrderByUIIndex = @" ORDER BY UIShowIndex ASC";

        /// <summary>
        /// Doubles each quote character inside the value, e.g. Bob's with a single quote becomes
        /// Bob''s; null stays null.
        /// </summary>
        private static string EscapeSqlText(string sValue, string sQuote)
        {
            return sValue == null ? null : sValue.Replace(sQuote, sQuote + sQuote);
        }

        /// <summary>
        /// Returns the groups whose CreateTimeTicks equals sCreateTime, or null on failure.
        /// sCreateTime is appended without quoting or escaping, so it must already be the numeric
        /// text of the ticks value.
        /// </summary>
        public static List<GroupInfosInDb> GetGroupRecordsByTime(bool bIsCloudAccount, string sAccountUniqueKey, string sCreateTime, ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                string sSQLEx = " WHERE CreateTimeTicks=";
                string sSQL = _sGroupSelectSql + sSQLEx + sCreateTime;
                if (bIsCloudAccount && sAccountUniqueKey != null && sAccountUniqueKey.Length > 0)
                {
                    sSQL += @" AND CloudUserID=" + @"""" + EscapeSqlText(sAccountUniqueKey, "\"") + @"""";
                }

                return DatabaseHelper.GetTableDataEx<GroupInfosInDb>(ref objDatabaseHelper, sSQL);
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns how many groups match the id, and the account when filtered; 0 means either no
        /// match or a failed query, so callers cannot tell the two apart.
        /// </summary>
        public static int IsExistsGroup(bool bIsCloudAccount, long nGroupId, string sAccountUniqueKey, ref DatabaseHelper objDatabaseHelper)
        {
            int nGroupCount = 0;
            try
            {
                string sSQLEx = " WHERE CreateTimeTicks=";
                string sSQL = _sGroupSelectSql + sSQLEx + nGroupId.ToString();
                if (bIsCloudAccount && sAccountUniqueKey != null && sAccountUniqueKey.Length > 0)
                {
                    sSQL += @" AND CloudUserID=" + @"""" + EscapeSqlText(sAccountUniqueKey, "\"") + @"""";
                }

                List<GroupInfosInDb> listGroups= DatabaseHelper.GetTableDataEx<GroupInfosInDb>(ref objDatabaseHelper, sSQL);
                if(listGroups!=null&& listGroups.Count>0)
                {
                    nGroupCount = listGroups.Count;
                }
            }
            catch (Exception ex)
            {
            }
            return nGroupCount;
        }

        /// <summary>
        /// Without an account filter every group is returned. With one, the OR also keeps the group
        /// whose CreateTimeTicks is 0 whatever its CloudUserID, so a key "u1" yields u1's groups
        /// plus group 0, sorted by UIShowIndex ascending.
        /// </summary>
        public static List<GroupInfosInDb> GetGroupRecordsOrderByUIIndex(bool bIsCloudAccount, string sAccountUniqueKey, ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                string sSQL = _sGroupSelectSql;
                if (bIsCloudAccount && sAccountUniqueKey != null && sAccountUniqueKey.Length > 0)
                {
                    sSQL += @" WHERE CloudUserID=" + @"""" + EscapeSqlText(sAccountUniqueKey, "\"") + @"""";
                    sSQL += @" OR CreateTimeTicks=0";
                }
                sSQL += _sGroupOrderByUIIndex;
                return DatabaseHelper.GetTableDataEx<GroupInfosInDb>(ref objDatabaseHelper, sSQL);
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Writes the list through DatabaseHelper and returns that result; the finally block then
        /// writes the same list through DatabaseMicrosoftSqliteHelper, even after the first write
        /// throws, and discards the second result.
        /// </summary>
        public static bool InsertNUpdateGroupRecords(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, List<GroupInfosInDb> listGroupInfos)
        {
            try
            {
                return DatabaseHelper.BatchInsert<GroupInfosInDb>(ref objDatabaseHelper, _sGroupTable, listGroupInfos);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.BatchInsert<GroupInfosInDb>(ref objDatabaseHelperEx, _sGroupTable, listGroupInfos);
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// listGroupInfos is declared outside try so the finally block can pass the same one-item
        /// list to the second store.
        /// </summary>
        public static bool InsertNUpdateGroupRecords(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, ref GroupInfosInDb objGroupInfosInDb)
        {
            List<GroupInfosInDb> listGroupInfos = null;
            try
            {
                listGroupInfos = new List<GroupInfosInDb>() { objGroupInfosInDb };
                return DatabaseHelper.BatchInsert<GroupInfosInDb>(ref objDatabaseHelper, _sGroupTable, listGroupInfos);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.BatchInsert<GroupInfosInDb>(ref objDatabaseHelperEx, _sGroupTable, listGroupInfos);
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// sSql lives outside try so finally replays the exact statement on the second store; if
        /// building it threw, the second store receives an empty string. The id is wrapped in
        /// single quotes, and true is returned once the first execute finishes without throwing.
        /// </summary>
        public static bool DeleteOneGroupRecord(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, long nGroupIDInDb)
        {
            string sSql = string.Empty;
            try
            {
                sSql = _sGroupDeleteSql;
                sSql = sSql + "'" + nGroupIDInDb.ToString() + "'";
                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSql);
                return true;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.ExecuteNonQuery(ref objDatabaseHelperEx, sSql);
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the name of the group with this id, in single quotes after doubling any embedded
        /// ones, and replays the same text on the second store; true means only that the first
        /// store accepted the statement.
        /// </summary>
        public static bool UpdateGroupNameByID(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, string sGroupNewName, long nGroupIDInDb)
        {
            string sSql = string.Empty;

            try
            {
                sSql = _sGroupUpdateNameSql;
                sSql = sSql + "'" + EscapeSqlText(sGroupNewName, "'") + "'";
                // Where condition
                sSql = sSql + " WHERE " + _sGroupSelectSqlTimeEx + "=" + nGroupIDInDb.ToString();

                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSql);
                return true;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.ExecuteNonQuery(ref objDatabaseHelperEx, sSql);
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// The index is an int, so it goes in unquoted: 3 for group 637 gives SET UIShowIndex=3
        /// WHERE CreateTimeTicks=637.
        /// </summary>
        public static bool UpdateUIShowIndexByID(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, int nUIShowZIndex, long nGroupIDInDb)
        {
            string sSql = string.Empty;

            try
            {
                sSql = _sGroupUpdateUIIndexSql;
                sSql = sSql + nUIShowZIndex.ToString();
                // Where condition
                sSql = sSql + " WHERE " + _sGroupSelectSqlTimeEx + "=" + nGroupIDInDb.ToString();

                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSql);
                return true;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.ExecuteNonQuery(ref objDatabaseHelperEx, sSql);
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// The flag is written as 1 or 0 into the BOOLEAN IsExpand column, and the same statement
        /// then runs on the second store.
        /// </summary>
        public static bool UpdateIsExpandedByID(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, bool bIsExpanded, long nGroupIDInDb)
        {
            string sSql = string.Empty;
            try
            {
                sSql = _sGroupUpdateIsExpandSql + (bIsExpanded ? "1" : "0"); 
                // Where condition
                sSql = sSql + " WHERE " + _sGroupSelectSqlTimeEx + "=" + nGroupIDInDb.ToString();
                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSql);
                return true;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.ExecuteNonQuery(ref objDatabaseHelperEx, sSql);
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }
    }
}

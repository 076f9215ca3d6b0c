/*
 * Reads, writes and deletes rows of the account table through a DatabaseHelper, and repeats each
 * insert and delete on a DatabaseMicrosoftSqliteHelper. Reads return lists of AccountInfoInDb, or
 * null when the helper throws. Each write goes first to the DatabaseHelper, and that result
 * decides the return value. The second call then runs in a finally block whatever the first call
 * did, and its own result and exceptions are discarded. Every method swallows exceptions instead
 * of passing them to the caller.
 */
using System;
using System.Collections.Generic;
using VMSDatabase.Model.Database;

namespace VMSDatabase.Model.DatabaseBusiness
{
    public class AccountDatabaseHelper
    {
        public static string _sAccountTable = "t_accounts";
        /// <summary>
        /// Maps each account column name to its SQLite column definition; UniqueKey is the primary
        /// key, so a duplicate or null key fails the statement.
        /// </summary>
        public static Dictionary<string, string> _dicAccountColumnNames = new Dictionary<string, string>()
        {
            {"UniqueKey","VARCHAR (256) PRIMARY KEY ON CONFLICT FAIL UNIQUE ON CONFLICT FAIL NOT NULL ON CONFLICT FAIL" },
            {"OperateKey","VARCHAR (256) NOT NULL ON CONFLICT FAIL"},
            {"PrivilegeName","VARCHAR (256) NOT NULL ON CONFLICT FAIL" },
            {"Privilege","INT DEFAULT (0)" },
            {"Password","VARCHAR (256) NOT NULL ON CONFLICT FAIL" },
            {"AccountScope","INT DEFAULT (0)"},
            {"PcMac","VARCHAR (256) NOT NULL ON CONFLICT FAIL" },
            {"IsEnable","BOOLEAN DEFAULT (true)"},
            {"IsAutoLogin","BOOLEAN DEFAULT (false) NOT NULL ON CONFLICT FAIL" },
            {"IsRememberLogin","BOOLEAN DEFAULT (true) NOT NULL" },
            {"IsLocked","BOOLEAN DEFAULT (false) NOT NULL" },
            {"FailAccessCounter","INT DEFAULT (0)" },
            {"LastAccessTime","DATETIME" },
            {"NextAccessTime","DATETIME" },
            {"StartupMode","INT DEFAULT (0)" },
            {"AccessMode","INT DEFAULT (0)" },
            {"ExitMode","INT DEFAULT (0)" },
            {"RunningTransformMode","INT DEFAULT (0)" },
            {"CanBeDelete","BOOLEAN DEFAULT (true)"},
            {"AccessToken","VARCHAR (128) DEFAULT 0" },
            {"RefreshToken","VARCHAR (128) DEFAULT 0" },
            {"UserId","INT DEFAULT (0)" },
            {"Country","VARCHAR (128) DEFAULT 0" },
            {"BetaStatus","INT DEFAULT (0)"},
            {"NeedBind","BOOLEAN DEFAULT (false)"},
            {"CurrentMaxMsgId","VARCHAR (128) DEFAULT 0" },
            {"PCUid","VARCHAR (128) DEFAULT 0" },
        };

        /// <summary>
        /// These constants spell out the table name rather than using _sAccountTable, so renaming
        /// the table has to be done in both places.
        /// </summary>
        private const string _sAccountSelectSql = "SELECT * FROM " + "t_accounts";
        private const string _sAccountDeleteSql = "DELETE FROM " + "t_accounts" + " WHERE UniqueKey=";
        private const string _sOrderbyOperateKey = " order by OperateKey asc";

        #region 获取账号信息
        /// <summary>
        /// Reads every row of the table by name; a null result means the helper threw, which
        /// callers must tell apart from an empty table.
        /// </summary>
        public static List<AccountInfoInDb> GetAccountRecords(ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                return DatabaseHelper.GetTableData<AccountInfoInDb>(ref objDatabaseHelper, _sAccountTable);
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static List<AccountInfoInDb> GetAccountsOrderbyName(ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                // Gives "SELECT * FROM t_accounts order by OperateKey asc"; the leading space in
                // the suffix keeps the table name and the clause apart.
                string sSql = _sAccountSelectSql + _sOrderbyOperateKey;
                return DatabaseHelper.GetTableDataEx<AccountInfoInDb>(ref objDatabaseHelper, sSql);
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static List<AccountInfoInDb> GetAccountRecords(ref DatabaseHelper objDatabaseHelper, string sSQLEx, params object[] parameter)
        {
            try
            {
                // sSQLEx is appended with no separator, so it must start with a space, as in "
                // order by OperateKey asc"; parameter is handed unchanged to
                // DatabaseHelper.GetTableData.
                string sSql = _sAccountSelectSql + sSQLEx;
                return DatabaseHelper.GetTableData<AccountInfoInDb>(ref objDatabaseHelper, sSql, parameter);
            }
            catch (Exception)
            {
            }

            return null;
        }
        #endregion

        #region InsertNUpdateAccountRecords
        /// <summary>
        /// 插入或更新账号记录
        /// </summary>
        public static bool InsertNUpdateAccountRecords(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, List<AccountInfoInDb> listAccountInfos)
        {
            try
            {
                // The return value comes from this call alone, but the finally block still runs
                // before the method returns, so the second write happens on success, on a false
                // result and after an exception.
                return DatabaseHelper.BatchInsert<AccountInfoInDb>(ref objDatabaseHelper, _sAccountTable, listAccountInfos);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    // Failures of this second write are swallowed and never change the returned
                    // value.
                    DatabaseMicrosoftSqliteHelper.BatchInsert<AccountInfoInDb>(ref objDatabaseHelperEx, _sAccountTable, listAccountInfos);
                }
                catch (Exception)
                {
                }
            }
            // Reached only when the first BatchInsert throws.
            return false;
        }

        /// <summary>
        /// 插入或更新账号记录
        /// </summary>
        public static bool InsertNUpdateAccountRecords(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, ref AccountInfoInDb objAccountInfoInDb)
        {
            List<AccountInfoInDb> listAccountInfos = null;
            try
            {
                // Wraps the single record in a one-item list so it goes through the same
                // BatchInsert path as the list overload.
                listAccountInfos = new List<AccountInfoInDb> { objAccountInfoInDb };
                return DatabaseHelper.BatchInsert<AccountInfoInDb>(ref objDatabaseHelper, _sAccountTable, listAccountInfos);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    DatabaseMicrosoftSqliteHelper.BatchInsert<AccountInfoInDb>(ref objDatabaseHelperEx, _sAccountTable, listAccountInfos);
                }
                catch (Exception)
                {
                }
            }

            return false;
        }
        #endregion

        #region DeleteOneAccountRecord
        /// <summary>
        /// 删除某个账号
        /// </summary>
        public static bool DeleteOneAccountRecord(ref DatabaseHelper objDatabaseHelper, ref DatabaseMicrosoftSqliteHelper objDatabaseHelperEx, ref AccountInfoInDb objAccountInfoInDb)
        {
            string sSQL = string.Empty;
            try
            {
                sSQL = _sAccountDeleteSql;
                // Single quotes in the key are doubled so the literal stays closed, e.g. key ab'c
                // gives WHERE UniqueKey='ab''c'.
                sSQL += "'" + objAccountInfoInDb.UniqueKey?.Replace("'", "''") + "'";

                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSQL, new object[] { });
                // True means only that ExecuteNonQuery did not throw.
                return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    // The same SQL text is run on the second helper, so both stores get the same
                    // delete statement; its errors are ignored.
                    DatabaseMicrosoftSqliteHelper.ExecuteNonQuery(ref objDatabaseHelperEx, sSQL, new object[] { });
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
        #endregion
    }
}

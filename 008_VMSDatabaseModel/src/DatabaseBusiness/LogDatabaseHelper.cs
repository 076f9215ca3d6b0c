/*
 * Static helper for the t_vmslog table that reads, inserts and deletes operation-log rows through
 * DatabaseHelper, passing the caller's DatabaseHelper by ref into each call. Every method catches
 * any exception and reports it only as a null list or a false result.
 */
using System;
using System.Collections.Generic;

using VMSDatabase.Model.Database;

namespace VMSDatabase.Model.DatabaseBusiness
{
    public class LogDatabaseHelper
    {
        public static string _sVMSLogTable = "t_vmslog";
        /// <summary>
        /// Maps each column name to its SQLite type text. OperateTime is the primary key, so a
        /// second row with the same time conflicts and the transaction rolls back.
        /// </summary>
        public static Dictionary<string, string> _dicVMSLogColumnNames = new Dictionary<string, string>()
        {
            {"OperateTime",                                 "DATETIME PRIMARY KEY ASC ON CONFLICT ROLLBACK"},
            {"LogIndex",                                         "INTEGER"},
            {"User",                                              "VARCHAR (128)"},
            {"Privilege",                                          "INT"},
            {"PrivilegeName",                                "VARCHAR (64)"},
            {"DevMapUniqueKey",                               "VARCHAR (256)"},
            {"DevChannel",                                     "INT"},
            {"OperationEx",                                   "VARCHAR (256)"},
            {"OperationType",                               "INT"},
            {"Mark",                                               "VARCHAR (128)"},
            {"OperationResultID",                             "INT"}
        };

        public static List<LogInfosInDb> GetVMSLogRecords(ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                return DatabaseHelper.GetTableData<LogInfosInDb>(ref objDatabaseHelper, _sVMSLogTable);
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        private const string _sVMSLogSelectSql = @"SELECT * FROM t_vmslog";
        /// <summary>
        /// sSQLEx is appended straight after "WHERE OperateTime BETWEEN ", so it must hold both
        /// bounds joined by AND, each already written as an SQL literal.
        /// </summary>
        public static List<LogInfosInDb> GetVMSLogRecordsByTime(ref DatabaseHelper objDatabaseHelper,string sSQLEx)
        {
            try
            {
                string sSQLEx1 = " WHERE OperateTime BETWEEN ";
                string sSQL = _sVMSLogSelectSql + sSQLEx1 + sSQLEx;
                return DatabaseHelper.GetTableDataEx<LogInfosInDb>(ref objDatabaseHelper, sSQL);
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public static bool InsertNUpdateLogRecords(ref DatabaseHelper objDatabaseHelper, List<LogInfosInDb> listLogInfos)
        {
            try
            {
                return DatabaseHelper.BatchInsert<LogInfosInDb>(ref objDatabaseHelper, _sVMSLogTable, listLogInfos);
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Wraps the single record in a one-element list so it goes through the same batch insert
        /// as the list overload. The ref record is never reassigned here.
        /// </summary>
        public static bool InsertNUpdateLogRecords(ref DatabaseHelper objDatabaseHelper, ref LogInfosInDb objLogInfosInDb)
        {
            try
            {
                List<LogInfosInDb> listLogInfos = new List<LogInfosInDb>() { objLogInfosInDb };
                return DatabaseHelper.BatchInsert<LogInfosInDb>(ref objDatabaseHelper, _sVMSLogTable, listLogInfos);
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        public static bool DeleteOneVMSLogRecord(ref DatabaseHelper objDatabaseHelper, ref LogInfosInDb objLogInfosInDb)
        {
            try
            {
                string sSql = _sVMSLogDeleteSql;
                // LogIndex is quoted as a text literal, so index 7 yields DELETE FROM t_vmslog
                // WHERE LogIndex='7'.
                sSql = sSql + "'" + objLogInfosInDb.LogIndex.ToString() + "'";
                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSql);
                // True only means the statement ran without throwing. The result of
                // ExecuteNonQuery is not checked, so true does not show that a row was removed.
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Holds the name of the time column that the BETWEEN filter in GetVMSLogRecordsByTime
        /// compares against.
        /// </summary>
        public const string _sVMSLogSelectSqlTimeEx = @"OperateTime";
        private const string _sVMSLogDeleteSql = @"DELETE FROM t_vmslog WHERE LogIndex=";
    }
}

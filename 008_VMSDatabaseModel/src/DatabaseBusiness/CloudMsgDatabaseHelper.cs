/*
 * Stores and prunes cloud push messages in the t_cloudmsgs table through the shared
 * DatabaseHelper, building each SQL statement by joining constant fragments with caller values.
 * Account keys go inside double quotes and message ids inside double or single quotes, each passed
 * through EscapeSqlText first. Because MsgId is stored as text, every numeric comparison or
 * ordering casts it to INTEGER. Both insert paths and a successful max-id query call
 * EnsureMaxCanStoredMsgs to cap the table's size, and every public method swallows exceptions and
 * returns a default value instead.
 */
using System;
using System.Collections.Generic;

using VMSDatabase.Model.Database;

namespace VMSDatabase.Model.DatabaseBusiness
{
    public class CloudMsgDatabaseHelper
    {
        /// <summary>
        /// Selects only rows not flagged IsDeleted; callers append the quoted account key right
        /// after the trailing equals sign.
        /// </summary>
        private const string _sCloudMsgSelectSql = @"SELECT * FROM t_cloudmsgs WHERE IsDeleted=false and CloudUserID=";

        /// <summary>
        /// The cast matters because MsgId is text: compared as text "9" ranks above "10", but as
        /// integers 10 wins.
        /// </summary>
        private const string _sCloudMaxMsgIDSql = @"SELECT Max(CAST(MsgId AS INTEGER)) FROM t_cloudmsgs WHERE CloudUserID=";
        private const string _sCloudMaxTimeStampSql = @"SELECT Max(TimeStamp) FROM t_cloudmsgs WHERE CloudUserID=";

        private const string _sCloudMsgDeleteSql = @"DELETE FROM t_cloudmsgs WHERE MsgId=";

        /// <summary>
        /// Callers append an integer bound, so every row whose numeric MsgId is below it is
        /// removed; the account filter is optional.
        /// </summary>
        private const string _sDeleteSmallIdCloudMsgsSql = @"DELETE FROM t_cloudmsgs WHERE CAST(MsgId AS INTEGER)<";

        private const string _sFilterByMsgId = @" and MsgId=";
        private const string _sOrderbyMsgId = @" ORDER BY CAST(MsgId AS INTEGER) DESC ";

        private const string _sANDLimitByUserId = @" AND CloudUserID=";
        private const string _sLimitByUserId = @" WHERE CloudUserID=";
        /// <summary>
        /// Offset 0 followed by the caller's row count, so only the first N rows after ordering
        /// come back.
        /// </summary>
        private const string _sLimitNums = " LIMIT 0,";

        public static string _sCloudMsgTable = "t_cloudmsgs";
        /// <summary>
        /// Maps each column of t_cloudmsgs to its SQL declaration; MsgId is the text primary key,
        /// and any conflict on it fails the statement.
        /// </summary>
        public static Dictionary<string, string> _dicCloudMsgColumnNames = new Dictionary<string, string>()
        {
            {"MsgId",                "VARCHAR (128) PRIMARY KEY ON CONFLICT FAIL UNIQUE ON CONFLICT FAIL NOT NULL ON CONFLICT FAIL"},
            {"DevMac",               "VARCHAR (128)"},
            {"Title",                "VARCHAR (128)"},
            {"AlertText",            "VARCHAR (256)"},
            {"Description",          "VARCHAR (256)"},
            {"Sound",                "VARCHAR (64)"},
            {"MsgType",              "INT DEFAULT (0)"},
            {"ContentType",          "INT DEFAULT (0)"},
            {"TimeStamp",            "VARCHAR (64) DEFAULT 0"},
            {"Badge",                "INT DEFAULT (1)"},
            {"ContentAvailable",     "INT DEFAULT (1)"},
            {"IsReaded",             "BOOLEAN DEFAULT (false)"},
            {"IsDeleted",            "BOOLEAN DEFAULT (false)"},
            {"CloudUserID",          "VARCHAR (256) DEFAULT 0"},
            {"Media",                "VARCHAR (128) DEFAULT 0"},
            {"ReservedItem",         "INT DEFAULT (0)"},
            { "ImageBaseInfoIdEx",  "VARCHAR (128) DEFAULT 0"}
        };

        /// <summary>
        /// Row-count threshold for the whole table, not per account; reaching it triggers deletion
        /// of the 500 messages with the smallest numeric MsgId.
        /// </summary>
        private const int _nMaxSavedNums = 10000;
        private const string _sQuerySavedNums = "SELECT COUNT(MsgId) FROM t_cloudmsgs";
        private const string _sDeleteAtReachMaxNums = "DELETE FROM t_cloudmsgs WHERE MsgId IN (SELECT MsgId FROM t_cloudmsgs ORDER BY CAST(MsgId AS INTEGER) ASC LIMIT 0,500)";

        /// <summary>
        /// Rewrites the character '0' to '1' inside IsReaded; BatchSetMsgToReaded appends the
        /// account filter.
        /// </summary>
        private const string _sBatchSetReaded = "UPDATE t_cloudmsgs SET IsReaded = REPLACE(IsReaded , '0' , '1')";

        /// <summary>
        /// Doubles every occurrence of the quote character so the value stays inside its quoted
        /// literal, e.g. ab"c with a double quote becomes ab""c; null passes through as null.
        /// </summary>
        private static string EscapeSqlText(string sValue, string sQuote)
        {
            return sValue == null ? null : sValue.Replace(sQuote, sQuote + sQuote);
        }

        /// <summary>
        /// Marks every message of one account as read; the ExecuteScalar result is ignored and
        /// failures are silently dropped.
        /// </summary>
        public static void BatchSetMsgToReaded(ref DatabaseHelper objDatabaseHelper, string sCloudAccountUniqueKey)
        {
            try
            {
                string sSql = _sBatchSetReaded + _sLimitByUserId + @"""" + EscapeSqlText(sCloudAccountUniqueKey, "\"") + @"""";
                DatabaseHelper.ExecuteScalar(ref objDatabaseHelper, sSql);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the largest numeric MsgId stored for the account, or 0 when the query yields an
        /// empty string or throws. The size check runs only after a non-empty result, so an account
        /// with no messages never prunes here.
        /// </summary>
        public static long QueryMaxMagIdInAccount(ref DatabaseHelper objDatabaseHelper, string sCloudAccountUniqueKey)
        {
            long nQueryMaxMsgId = 0;
            try
            {
                string sSql = _sCloudMaxMsgIDSql + @"""" + EscapeSqlText(sCloudAccountUniqueKey, "\"") + @"""";
                string sResult = DatabaseHelper.ExecuteScalar(ref objDatabaseHelper, sSql).ToString();
                if (sResult != null && sResult.Length > 0)
                {
                    nQueryMaxMsgId = Convert.ToInt64(sResult);
                    EnsureMaxCanStoredMsgs(ref objDatabaseHelper);
                }
            }
            catch (Exception ex)
            {
            }
            return nQueryMaxMsgId;
        }

        /// <summary>
        /// Counts all rows and, at 10000 or more, deletes one batch of 500, so 10000 rows drop to
        /// 9500. Only one batch runs per call, so a table at 10700 still holds 10200 afterwards.
        /// </summary>
        private static void EnsureMaxCanStoredMsgs(ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                int nSavedMsgNums = Convert.ToInt32(DatabaseHelper.ExecuteScalar(ref objDatabaseHelper, _sQuerySavedNums).ToString());
                if (nSavedMsgNums >= _nMaxSavedNums)
                {
                    DatabaseHelper.ExecuteScalar(ref objDatabaseHelper, _sDeleteAtReachMaxNums);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the non-deleted message with this id for the account, or null when nothing
        /// matches, because indexing an empty result throws and the catch leaves the null in place.
        /// </summary>
        public static CloudMsgInfoInDb GetCloudMsgById(string sMsgId, string sCloudAccountUniqueKey, ref DatabaseHelper objDatabaseHelper)
        {
            CloudMsgInfoInDb objCloudMsgInfo = null;
            try
            {
                string sSql = _sCloudMsgSelectSql + @"""" + EscapeSqlText(sCloudAccountUniqueKey, "\"") + "\"" + _sFilterByMsgId + @"""" + EscapeSqlText(sMsgId, "\"") + @"""";
                List<CloudMsgInfoInDb> listTableData = DatabaseHelper.GetTableData<CloudMsgInfoInDb>(ref objDatabaseHelper, sSql);
                objCloudMsgInfo = listTableData[0];
            }
            catch (Exception ex)
            {
            }
            return objCloudMsgInfo;
        }

        /// <summary>
        /// TimeStamp is a VARCHAR column, so Max compares values as text; sLastMsgTime stays empty
        /// when the call throws.
        /// </summary>
        public static void GetCloudMsgsLatestTime(string sCloudAccountUniqueKey, ref DatabaseHelper objDatabaseHelper, out string sLastMsgTime)
        {
            sLastMsgTime = string.Empty;
            try
            {
                string sSql = _sCloudMaxTimeStampSql + @"""" + EscapeSqlText(sCloudAccountUniqueKey, "\"") + @"""";
                object obj = DatabaseHelper.ExecuteScalar(ref objDatabaseHelper, sSql);
                sLastMsgTime = obj.ToString();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns at most nQueryNums non-deleted messages of the account, newest first by numeric
        /// MsgId, or null on failure.
        /// </summary>
        public static List<CloudMsgInfoInDb> GetCloudMsgsOrderByMsgId(int nQueryNums, string sCloudAccountUniqueKey, ref DatabaseHelper objDatabaseHelper)
        {
            List<CloudMsgInfoInDb> listCloudMsgInfos = null;
            try
            {
                string sSql = _sCloudMsgSelectSql + @"""" + EscapeSqlText(sCloudAccountUniqueKey, "\"") + "\"" + _sOrderbyMsgId + _sLimitNums + nQueryNums.ToString();
                listCloudMsgInfos = DatabaseHelper.GetTableData<CloudMsgInfoInDb>(ref objDatabaseHelper, sSql);
            }
            catch (Exception ex)
            {
            }
            return listCloudMsgInfos;
        }

        /// <summary>
        /// Prunes before inserting so the batch goes into a table under the size cap; returns
        /// BatchInsert's result, or false on any exception.
        /// </summary>
        public static bool InsertNUpdateCloudMsgRecords(ref DatabaseHelper objDatabaseHelper, List<CloudMsgInfoInDb> listCloudMsgInfos)
        {
            try
            {
                EnsureMaxCanStoredMsgs(ref objDatabaseHelper);
                return DatabaseHelper.BatchInsert<CloudMsgInfoInDb>(ref objDatabaseHelper, _sCloudMsgTable, listCloudMsgInfos);
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Wraps the single record in a one-item list and follows the same prune-then-insert path
        /// as the list overload.
        /// </summary>
        public static bool InsertNUpdateCloudMsgRecords(ref DatabaseHelper objDatabaseHelper, ref CloudMsgInfoInDb objCloudMsgInfoInDb)
        {
            try
            {
                EnsureMaxCanStoredMsgs(ref objDatabaseHelper);

                List<CloudMsgInfoInDb> listCloudMsgInfos = new List<CloudMsgInfoInDb>() { objCloudMsgInfoInDb };
                return DatabaseHelper.BatchInsert<CloudMsgInfoInDb>(ref objDatabaseHelper, _sCloudMsgTable, listCloudMsgInfos);
            }
            catch (Exception ex)
            {
            }
            return false;
        }


        /// <summary>
        /// Deletes by the record's MsgId in single quotes; with a null account key the delete is
        /// not limited to one account. Returns true whenever the statement runs without throwing,
        /// even if no row matched.
        /// </summary>
        public static bool DeleteOneCloudMsgRecord(string sCloudAccountUniqueKey, ref CloudMsgInfoInDb objCloudMsgInfoInDb, ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                string sSql = _sCloudMsgDeleteSql + "'" + EscapeSqlText(objCloudMsgInfoInDb.MsgId, "'") + "'";
                if (sCloudAccountUniqueKey != null)
                {
                    sSql += _sANDLimitByUserId + @"""" + EscapeSqlText(sCloudAccountUniqueKey, "\"") + @"""";
                }
                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSql);
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Removes all rows, flagged deleted or not, whose numeric MsgId is below the bound, e.g.
        /// 100 removes ids 1 through 99; a null key applies this across all accounts.
        /// </summary>
        public static bool DeleteSmallIdCloudMsgsRecord(int nDeleteMsgsBySmallThanId, string sCloudAccountUniqueKey, ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                string sSql = _sDeleteSmallIdCloudMsgsSql + nDeleteMsgsBySmallThanId.ToString();
                if (sCloudAccountUniqueKey != null)
                {
                    sSql += _sANDLimitByUserId + @"""" + EscapeSqlText(sCloudAccountUniqueKey, "\"") + @"""";
                }
                DatabaseHelper.ExecuteNonQuery(ref objDatabaseHelper, sSql);
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }
    }
}

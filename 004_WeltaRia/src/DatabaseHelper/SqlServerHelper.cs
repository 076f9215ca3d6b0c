/*
 * Runs SQL against SQL Server through SqlClient on a new connection for each call.
 * QueryDataTableNameToValues rewrites the query with OledbFunctions, reads the reader's schema
 * into the caller's TableColumnInfosNRowValues dictionaries, and then queues one name-to-text
 * dictionary per row, with an optional cap on row count. DataTableExcuteNoQuery runs a text
 * command; it refuses any text containing DELETE or DROP, returns a SELECT's scalar as Base64 and
 * logs a failure in part. The backup methods reuse it for plain SQL, or call a stored procedure
 * with a DataTable as a table-valued parameter. Every method logs exceptions and swallows them,
 * reporting failure only as false.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Defines;
using WeltaRia.Defines;
using Newtonsoft.Json;

namespace WeltaRia.DatabaseHelper
{
    /// <summary>
    /// All members are static and each call opens and disposes its own SqlConnection, so calls
    /// share no connection between them.
    /// </summary>
    class SqlServerHelper
    {
        /// <summary>
        /// Fills the caller's container with this query's columns and rows. It returns true only
        /// when at least one row was queued, and nConnectState reports the state right after Open,
        /// or stays Closed if opening never finished.
        /// </summary>
        internal static Boolean QueryDataTableNameToValues(string sSqlClientConnectionToServiceSQLServer, string sQuerySql, ref TableColumnInfosNRowValues objTableColumnInfosNRowValues, out ConnectionState nConnectState, Boolean bIsNoLockNumToQueryAllRecords = false, IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            Boolean bRet = false;
            nConnectState = ConnectionState.Closed;
            try
            {
                if (StringHelper.IsEmpty(ref sSqlClientConnectionToServiceSQLServer))
                {
                    return false;
                }
                // Passes false for the OLE DB flag and for the all-records flag whatever the
                // caller asked, so a select-star query is always rewritten here even when
                // bIsNoLockNumToQueryAllRecords is true.
                if (OledbFunctions.CheckNTranslateOLEDBSql(false, ref sQuerySql, false) == false)
                {
                    return bRet;
                }
                if (objTableColumnInfosNRowValues == null)
                {
                    return bRet;
                }
                // These locals refer to the container's own collections;
                // AnalysisTableToColumnInfos clears and refills the same dictionary objects, so
                // the container sees the new column map without being reassigned.
                var dicTableColumnIndexToNames = objTableColumnInfosNRowValues._dicTableColumnIndexToNames;
                var dicTableColumnInfos = objTableColumnInfosNRowValues._dicTableColumnInfos;
                var queueTableOneRowValues = objTableColumnInfosNRowValues._queueTableOneRowValues;
                // Drains rows left from an earlier call, so the queue ends up holding only rows
                // from this query.
                while (queueTableOneRowValues.Count > 0)
                {
                    TableOneRowValue objOneRowValue;
                    queueTableOneRowValues.TryDequeue(out objOneRowValue);
                }
                try
                {
                    using (SqlConnection conn = new SqlConnection(sSqlClientConnectionToServiceSQLServer))
                    {
                        if (conn == null)
                        {
                            return bRet;
                        }
                        conn.Open();
                        nConnectState = conn.State;
                        // Stops if the opened connection is Broken, Closed or Connecting, as
                        // judged by OledbFunctions.IsBadConnection.
                        if (OledbFunctions.IsBadConnection(conn.State))
                        {
                            return bRet;
                        }
                        using (SqlCommand command = new SqlCommand(sQuerySql, conn))
                        {
                            if (command == null)
                            {
                                return bRet;
                            }
                            int nTableColumns = -1;
                            // KeyInfo makes GetSchemaTable report key and base-table metadata such
                            // as IsKey and BaseTableName, which fills those TableColumnInfos
                            // fields.
                            using (var reader = command.ExecuteReader(CommandBehavior.KeyInfo))
                            {
                                var objDataTable = reader.GetSchemaTable();
                                // Builds the ordinal-to-name map before any row is read; if no
                                // named column comes back, nothing is queued and the method
                                // returns false.
                                if (OledbFunctions.AnalysisTableToColumnInfos(ref objDataTable,
                                    ref dicTableColumnIndexToNames, ref dicTableColumnInfos,
                                    out nTableColumns) == false)
                                {
                                    return bRet;
                                }
                                int nTableRowsCount = 0;
                                String sColumnName = String.Empty;
                                while (reader.Read())
                                {
                                    // Row cap: without the all-records flag, only non-super-admin
                                    // logins are capped, and because && short-circuits a super
                                    // admin's counter never moves. With the flag set, every login
                                    // is capped when funUnlockQuery is null, and nobody is capped
                                    // when it is given. If _nOnceReadMaxNums were 100, the 101st
                                    // Read raises the count to 101 and breaks, so 100 rows are
                                    // queued.
                                    if (bIsNoLockNumToQueryAllRecords == false)
                                    {
                                        if (GlobalDefines._nFactoryLoginType != FactoryLoginType.FACTORY_LOGIN_TYPE_SUPER_ADMIN
                                            && ++nTableRowsCount > WeltaRiaDefines._nOnceReadMaxNums)
                                        {
                                            break;
                                        }
                                    }
                                    else if (funUnlockQuery == null)
                                    {
                                        if (++nTableRowsCount > WeltaRiaDefines._nOnceReadMaxNums)
                                        {
                                            break;
                                        }
                                    }
                                    // Each row gets its own dictionary keyed by column name; the
                                    // row is queued even if some of its columns failed.
                                    var objOneRowValue = new TableOneRowValue();
                                    for (int i = 0; i < nTableColumns; ++i)
                                    {
                                        try
                                        {
                                            // Looks up the name for reader ordinal i. An ordinal
                                            // with no entry makes the indexer throw, and the catch
                                            // below logs it and moves on to the next column.
                                            sColumnName = dicTableColumnIndexToNames[i];
                                            if (StringHelper.IsEmpty(ref sColumnName))
                                            {
                                                continue;
                                            }
                                            // Guards against writing the same name twice in one
                                            // row, so the first value read for a name is the one
                                            // kept.
                                            if (objOneRowValue._dicOneRowValues.ContainsKey(sColumnName))
                                            {
                                                continue;
                                            }
                                            string sColumnDataType = String.Empty;
                                            if (dicTableColumnInfos.ContainsKey(sColumnName))
                                            {
                                                sColumnDataType = dicTableColumnInfos[sColumnName]._DataType;
                                            }
                                            // DataType was stored as the Type's text, for example
                                            // "System.DateTime", so a substring test picks out
                                            // datetime columns regardless of case.
                                            if (sColumnDataType.IndexOf("DateTime", StringComparison.CurrentCultureIgnoreCase) >= 0)
                                            {
                                                // Datetime values are written in the "yyyy-MM-dd
                                                // HH:mm:ss" pattern, for example 2024-01-05 09:03:07
                                                // becomes "2024-01-05 09:03:07". A NULL datetime
                                                // makes GetDateTime throw, so that column is left
                                                // out of the row.
                                                string sColumnValue = TimeHelper.GetEnUSTimeString(reader.GetDateTime(i), "yyyy-MM-dd HH:mm:ss");
                                                objOneRowValue._dicOneRowValues.TryAdd(sColumnName, sColumnValue);
                                            }
                                            else
                                            {
                                                // Other types go through GetValue().ToString(), so a
                                                // database NULL, returned as DBNull.Value, becomes
                                                // an empty string instead of being left out.
                                                objOneRowValue._dicOneRowValues.TryAdd(sColumnName, reader.GetValue(i).ToString());
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A per-column failure is logged and only that column
                                            // is lost; the rest of the row is still read.
                                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                                        }
                                    }
                                    queueTableOneRowValues.Enqueue(objOneRowValue);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Connection, command or read failures are logged here, and the rows queued
                    // before the failure are kept, so a partial read can still return true.
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                if (queueTableOneRowValues == null || queueTableOneRowValues.Count <= 0)
                {
                    return bRet;
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Runs plain SQL through DataTableExcuteNoQuery and discards both out values; for a SELECT
        /// the scalar is thrown away, and true means only that it was not empty.
        /// </summary>
        internal static Boolean BackupTableInfosFromAgentServerCallToSqlServer(string sSqlClientConnectionToServiceSQLServer, string sSQLNeedToExcute)
        {
            Boolean bRet = false;
            try
            {
                return DataTableExcuteNoQuery(sSqlClientConnectionToServiceSQLServer,
                    sSQLNeedToExcute, out _, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Runs one text command. A SELECT returns true when its first cell is non-empty and hands
        /// that value back Base64-encoded; any other command returns true only when it affects at
        /// least one row. nConnectState is never updated here and stays Closed.
        /// </summary>
        internal static Boolean DataTableExcuteNoQuery(
            string sSqlClientConnectionToServiceSQLServer,
            string sSQLNeedToExcute,
            out string sResponseAtQueryColumnCount,
            out ConnectionState nConnectState)
        {
            Boolean bRet = false;
            Boolean bSQlOptionFail = false;
            nConnectState = ConnectionState.Closed;
            sResponseAtQueryColumnCount = String.Empty;
            try
            {
                // Offline tool mode never touches the database and reports failure.
                if (IVYPublisherDefines.IsOfflineToolMode())
                {
                    return false;
                }
                if (StringHelper.IsEmpty(ref sSqlClientConnectionToServiceSQLServer))
                {
                    return false;
                }
                // The refusal is a plain substring test, so any text containing these words is
                // rejected; for example, "UPDATE T SET IsDeleted = 1" is refused because
                // "IsDeleted" contains "Delete".
                if (sSQLNeedToExcute.IndexOf("DELETE", StringComparison.OrdinalIgnoreCase) >= 0
                    || sSQLNeedToExcute.IndexOf("DROP", StringComparison.OrdinalIgnoreCase) >= 0)
                {//禁止执行
                    return bRet;
                }
                using (SqlConnection conn = new SqlConnection(sSqlClientConnectionToServiceSQLServer))
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(sSQLNeedToExcute, conn))
                    {
                        command.CommandType = CommandType.Text;
                        // Only text beginning exactly with SELECT takes the scalar path; leading
                        // whitespace or a WITH clause sends it to ExecuteNonQuery.
                        if (sSQLNeedToExcute.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                        {
                            // ExecuteScalar yields the first column of the first row; no row gives
                            // null, and a NULL cell gives DBNull, whose text is empty, so both end
                            // as an empty string and a false result.
                            sResponseAtQueryColumnCount = command.ExecuteScalar()?.ToString() ?? String.Empty;
                            if (sResponseAtQueryColumnCount != null && sResponseAtQueryColumnCount.Length > 0)
                            {
                                // The scalar's text is turned into bytes with Encoding.Default,
                                // the process's ANSI code page, before Base64 encoding, so
                                // characters that code page lacks are lost.
                                sResponseAtQueryColumnCount = StringHelper.ToBase64String(Encoding.Default.GetBytes(sResponseAtQueryColumnCount));
                                bRet = true;
                            }
                        }
                        else
                        {
                            var nRowsCount = command.ExecuteNonQuery();
                            // An UPDATE that matches no rows returns 0, and statements that report
                            // no count return -1; both leave the result false even though nothing
                            // failed.
                            if(nRowsCount > 0)
                            {
                                bRet = true;
                            }
                            LogHelper.WriteDebugLog(0,
                                LogWriteFilter._nToolDebugLog,
                                "SQL执行结果: " + nRowsCount);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bSQlOptionFail = true;
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Details are logged only when an exception occurred, not when the command
                    // merely affected zero rows.
                    if (bSQlOptionFail == true)
                    {
                        if (!StringHelper.IsEmpty(ref sSqlClientConnectionToServiceSQLServer)
                            && !StringHelper.IsEmpty(ref sSQLNeedToExcute))
                        {
                            // Only the DataSource part of the connection string is logged, not the
                            // whole string.
                            string sDataSource = new SqlConnectionStringBuilder(sSqlClientConnectionToServiceSQLServer).DataSource;
                            LogHelper.WriteDebugLog(0,
                                LogWriteFilter._nToolDebugLog,
                                "###### DataTableExcuteNoQuery ######",
                                sDataSource, bRet);
                            // Logs the first half of the statement text; a 41-character statement
                            // logs its first 20 characters.
                            LogHelper.WriteDebugLog(0,
                                LogWriteFilter._nToolDebugLog,
                                "###### DataTableExcuteNoQuery ######",
                                sSQLNeedToExcute.Substring(0, sSQLNeedToExcute.Length / 2), bRet);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            return bRet;
        }

        private static ReaderWriterLockSlim _objDatabaseReaderWriterLockSlim = new ReaderWriterLockSlim();
        /// <summary>
        /// Calls a stored procedure with objDataTable as a table-valued parameter; the caller must
        /// supply a table whose columns fit the SQL type sTableTypeName. It returns true once the
        /// procedure runs, whatever row count it reports.
        /// </summary>
        private static Boolean BackupPublishedUIDTAInfosFromAgentServerCallToSqlServerEx(string sSqlClientConnectionToServiceSQLServer,
            string sProcedureName, string sTableName, string sTableTypeName, in DataTable objDataTable)
        {
            Boolean bRet = false;
            try
            {
                if (IVYPublisherDefines.IsOfflineToolMode())
                {
                    return false;
                }
                if (StringHelper.IsEmpty(ref sSqlClientConnectionToServiceSQLServer)
                    || StringHelper.IsEmpty(ref sProcedureName)
                    || StringHelper.IsEmpty(ref sTableName))
                {
                    return false;
                }
                // A connection string that still ends with a composite-format placeholder such as
                // {0} or {1} is rejected before any connection is attempted.
                if(sSqlClientConnectionToServiceSQLServer.EndsWith("{0}")
                    || sSqlClientConnectionToServiceSQLServer.EndsWith("{1}"))
                {
                    return false;
                }
                LogHelper.WriteDebugLog(0,
                    LogWriteFilter._nToolDebugLog,
                    "###### BackupTableInfos ######", sProcedureName,
                    sTableName);

                using (SqlConnection conn = new SqlConnection(sSqlClientConnectionToServiceSQLServer))
                {
                    conn.Open();

                    using (SqlCommand command = new SqlCommand(sProcedureName, conn))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        // sTableName is used as the parameter name and the DataTable as its value;
                        // AddWithValue infers a structured parameter from a DataTable, and
                        // TypeName names the server-side table type it must match.
                        command.Parameters
                            .AddWithValue(sTableName, objDataTable)
                            .TypeName = sTableTypeName;
                        Int32 nRowsCount = 0;
                        nRowsCount = command.ExecuteNonQuery();
                        // Success does not depend on nRowsCount, unlike DataTableExcuteNoQuery,
                        // and the count goes only to the console, not to the log.
                        bRet = true;
                        Console.WriteLine("存储过程执行结果: " + nRowsCount);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Public entry point that repeats the offline-mode and connection-string checks, then
        /// leaves all other validation, including the {0}/{1} test and the empty procedure or table
        /// name checks, to the private Ex method.
        /// </summary>
        public static Boolean BackupPublishedUIDTAInfosFromAgentServerCallToSqlServer(string sSqlClientConnectionToServiceSQLServer,
            string sProcedureName, string sTableName, string sTableTypeName, in DataTable objDataTable)
        {
            Boolean bRet = false;
            try
            {
                if (IVYPublisherDefines.IsOfflineToolMode())
                {
                    return false;
                }
                if (StringHelper.IsEmpty(ref sSqlClientConnectionToServiceSQLServer))
                {
                    return false;
                }
                // true only when the stored procedure call itself succeeded; any exception inside
                // it has already been logged there.
                if(BackupPublishedUIDTAInfosFromAgentServerCallToSqlServerEx(sSqlClientConnectionToServiceSQLServer, sProcedureName, sTableName, sTableTypeName, objDataTable) == true)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
    }
}

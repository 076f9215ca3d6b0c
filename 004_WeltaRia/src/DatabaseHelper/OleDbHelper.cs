/*
 * Wraps one OLE DB connection for running SQL and reading result rows into shared table
 * structures. OpenDatabaseConnection builds and opens the connection from a connection string,
 * EnsureDatabaseConnection reopens that same object when its state is judged bad, and
 * CloseDatabaseConnection shuts it; all three open or close under one write lock. The static
 * DataTableExcuteNoQuery and QueryDataTableNameToValues are the entry points: they refuse work in
 * offline tool mode or with a null helper, then call private instance methods that check and
 * translate the SQL, test the connection state and run the command. Exceptions are passed to
 * ExceptionHelper.ExceptionParser and come back as a false result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Threading;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.Defines;

namespace WeltaRia.DatabaseHelper
{
    /// <summary>
    /// Gate consulted before an uncapped read: the static QueryDataTableNameToValues requires a
    /// non-null instance that returns true, otherwise the query is refused.
    /// </summary>
    public delegate bool IVY_SQL_UNLOCK_QUERY_NUMS();

    public class OleDbHelper
    {
        /// <summary>
        /// Stays null until OpenDatabaseConnection constructs it; while it is null the other
        /// methods return false or do nothing.
        /// </summary>
        private OleDbConnection _objOleDbConnection;

        /// <summary>
        /// Passed by reference into ReaderWriterLockSlimWriter, which is asked for write access
        /// with the argument 60000 before the connection is reopened, replaced or closed; the query
        /// methods do not take it.
        /// </summary>
        private ReaderWriterLockSlim _objDatabaseReaderWriterLockSlim = new ReaderWriterLockSlim();

        /// <summary>
        /// Reopens the existing connection object with its current settings; it never creates one,
        /// so it returns false until OpenDatabaseConnection has run.
        /// </summary>
        public bool EnsureDatabaseConnection()
        {
            bool bResult = false;
            try
            {
                if (_objOleDbConnection == null) return bResult;
                // Fast path: a connection whose state IsBadConnection accepts is reported as ready
                // without taking the lock.
                if (_objOleDbConnection != null && !OledbFunctions.IsBadConnection(_objOleDbConnection.State))
                {
                    bResult = true;
                    return bResult;
                }

                using (ReaderWriterLockSlimWriter objWriteLock =
                    new ReaderWriterLockSlimWriter(ref _objDatabaseReaderWriterLockSlim, 60000))
                {
                    // If the wrapper reports the lock was not entered, give up with false rather
                    // than open the connection without it.
                    if (!objWriteLock._bHasEnterLock) return bResult;
                    try
                    {
                        _objOleDbConnection.Open();
                        // Success is judged from the state after Open, not from Open merely
                        // returning.
                        bResult = !OledbFunctions.IsBadConnection(_objOleDbConnection.State);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }

        /// <summary>
        /// Returns true at once if the current connection is usable; otherwise replaces the field
        /// with a new connection built from sFactoryDbConnectionString and opens it.
        /// </summary>
        public bool OpenDatabaseConnection(FactoryLoginType nFactoryLoginType, string sFactoryDbConnectionString)
        {
            bool bResult = false;
            try
            {
                if (_objOleDbConnection != null && !OledbFunctions.IsBadConnection(_objOleDbConnection.State))
                {
                    bResult = true;
                    return bResult;
                }

                using (ReaderWriterLockSlimWriter objWriteLock =
                    new ReaderWriterLockSlimWriter(ref _objDatabaseReaderWriterLockSlim, 60000))
                {
                    if (!objWriteLock._bHasEnterLock) return bResult;
                    try
                    {
                        // An empty connection string fails before any new connection object is
                        // made, leaving the previous one in the field.
                        if (StringHelper.IsEmpty(ref sFactoryDbConnectionString)) return bResult;
                        _objOleDbConnection = new OleDbConnection(sFactoryDbConnectionString);
                        if (_objOleDbConnection == null) return bResult;
                        _objOleDbConnection.Open();
                        // Unlike EnsureDatabaseConnection, success here is assumed once Open
                        // returns without throwing.
                        bResult = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                return bResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
                return bResult;
            }
            finally
            {
                try
                {
                    // On any failure, including an empty string or a lock that was not entered, a
                    // leftover connection is closed. The using block has already released the
                    // write lock by this point, so CloseDatabaseConnection can take it again.
                    if (!bResult)
                    {
                        if (_objOleDbConnection != null) CloseDatabaseConnection();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Closes but keeps the connection object, so EnsureDatabaseConnection can later reopen it.
        /// </summary>
        public void CloseDatabaseConnection()
        {
            try
            {
                if (_objOleDbConnection == null) return;
                using (ReaderWriterLockSlimWriter objWriteLock =
                    new ReaderWriterLockSlimWriter(ref _objDatabaseReaderWriterLockSlim, 60000))
                {
                    _objOleDbConnection.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs a scalar SELECT or a non-query statement and reports the connection state it saw;
        /// returns false in offline tool mode or when the helper reference is null.
        /// </summary>
        public static bool DataTableExcuteNoQuery(string sQuerySql, ref OleDbHelper objLocalOleDbHelper,
            out string sResponseAtQueryColumnCount, out ConnectionState nConnectState)
        {
            nConnectState = ConnectionState.Closed;
            sResponseAtQueryColumnCount = string.Empty;
            try
            {
                if (IVYPublisherDefines.IsOfflineToolMode()) return false;
                if (objLocalOleDbHelper == null) return false;
                return objLocalOleDbHelper.DataTableExcuteNoQuery(sQuerySql, out sResponseAtQueryColumnCount,
                    out nConnectState);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        private bool DataTableExcuteNoQuery(string sQuerySql, out string sResponseAtQueryColumnCount,
            out ConnectionState nConnectState)
        {
            bool bResult = false;
            sResponseAtQueryColumnCount = string.Empty;
            nConnectState = ConnectionState.Closed;
            try
            {
                // The SQL may be rewritten in place by CheckNTranslateOLEDBSql; everything below
                // works on the translated text.
                if (!OledbFunctions.CheckNTranslateOLEDBSql(true, ref sQuerySql, false)) return bResult;
                // Rejects any text containing DELETE or DROP anywhere and in any case, so a
                // statement that only mentions a column named IsDeleted is refused too.
                if (StringHelper.Contains(sQuerySql, "DELETE", StringComparison.OrdinalIgnoreCase) ||
                    StringHelper.Contains(sQuerySql, "DROP", StringComparison.OrdinalIgnoreCase))
                    return bResult;

                if (_objOleDbConnection == null) return bResult;
                // The state is captured before the bad-connection test so the caller sees it even
                // when the call fails.
                nConnectState = _objOleDbConnection.State;
                if (OledbFunctions.IsBadConnection(_objOleDbConnection.State)) return bResult;
                // Only statements that begin with SELECT after translation take the scalar path;
                // all others go to ExecuteNonQuery.
                if (sQuerySql.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        using (OleDbCommand cmd = new OleDbCommand(sQuerySql, _objOleDbConnection))
                        {
                            // ExecuteScalar yields the first column of the first row; a non-empty
                            // string form is turned into bytes with Encoding.Default and passed
                            // through StringHelper.ToBase64String before being returned.
                            sResponseAtQueryColumnCount = cmd.ExecuteScalar().ToString();
                            if (sResponseAtQueryColumnCount != null && sResponseAtQueryColumnCount.Length > 0)
                            {
                                sResponseAtQueryColumnCount =
                                    StringHelper.ToBase64String(Encoding.Default.GetBytes(sResponseAtQueryColumnCount));
                                bResult = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }

                    return bResult;
                }

                try
                {
                    using (OleDbCommand cmd = new OleDbCommand(sQuerySql, _objOleDbConnection))
                    {
                        // Success means at least one row affected: an UPDATE matching no rows
                        // returns false even though it ran.
                        if (cmd.ExecuteNonQuery() > 0) bResult = true;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }

        /// <summary>
        /// With bIsNoLockNumToQueryAllRecords set, the query proceeds only if funUnlockQuery is
        /// supplied and returns true; the SQL is written to the debug log before the instance
        /// method runs.
        /// </summary>
        public static bool QueryDataTableNameToValues(string sQuerySql, ref OleDbHelper objLocalOleDbHelper,
            ref TableColumnInfosNRowValues objTableColumnInfosNRowValues, out ConnectionState nConnectState,
            bool bIsNoLockNumToQueryAllRecords = false, IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            nConnectState = ConnectionState.Closed;
            try
            {
                if (IVYPublisherDefines.IsOfflineToolMode()) return false;
                if (bIsNoLockNumToQueryAllRecords)
                {
                    if (funUnlockQuery == null || !funUnlockQuery()) return false;
                }
                
                LogHelper.WriteDebugLog(0, LogWriteFilter._nToolDebugLog, sQuerySql);
                return objLocalOleDbHelper != null && objLocalOleDbHelper.QueryDataTableNameToValues(sQuerySql,
                    ref objTableColumnInfosNRowValues, out nConnectState, bIsNoLockNumToQueryAllRecords,
                    funUnlockQuery);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        private bool QueryDataTableNameToValues(string sQuerySql, ref TableColumnInfosNRowValues
                objTableColumnInfosNRowValues, out ConnectionState nConnectState,
            bool bIsNoLockNumToQueryAllRecords = false, IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            bool bResult = false;
            nConnectState = ConnectionState.Closed;
            try
            {
                if (!OledbFunctions.CheckNTranslateOLEDBSql(true, ref sQuerySql, bIsNoLockNumToQueryAllRecords))
                    return bResult;

                if (_objOleDbConnection == null || objTableColumnInfosNRowValues == null) return bResult;
                nConnectState = _objOleDbConnection.State;
                if (OledbFunctions.IsBadConnection(_objOleDbConnection.State)) return bResult;

                // A ref local, so the clearing, enqueues and final count below act directly on the
                // caller's queue field.
                ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues =
                    ref objTableColumnInfosNRowValues._queueTableOneRowValues;
                try
                {
                    using (OleDbCommand cmd = new OleDbCommand(sQuerySql, _objOleDbConnection))
                    {
                        if (cmd == null) return bResult;

                        using (OleDbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader == null) return bResult;

                            DataTable objDataTable = reader.GetSchemaTable();
                            // Fills the index-to-name and name-to-info dictionaries from the
                            // reader's schema; nColumnCount bounds the per-row column loop below.
                            if (!OledbFunctions.AnalysisTableToColumnInfos(ref objDataTable,
                                    ref objTableColumnInfosNRowValues._dicTableColumnIndexToNames,
                                    ref objTableColumnInfosNRowValues._dicTableColumnInfos,
                                    out int nColumnCount)) return bResult;

                            // Old rows from an earlier query are drained only after the schema is
                            // accepted, so the queue ends up holding just this result set.
                            while (queueTableOneRowValues.Count > 0)
                                queueTableOneRowValues.TryDequeue(out TableOneRowValue objTableOneRowValueNull);

                            int nCount = 0;
                            string sColumnName = string.Empty;
                            while (reader.Read())
                            {
                                // Row cap: without the unlock flag, and unless the login type is
                                // IVY_UserDefine, reading stops once the count passes
                                // _nOnceReadMaxNums. With a limit of 3, the fourth Read raises
                                // nCount to 4 and breaks before that row is stored, so three rows
                                // are kept.
                                if (!bIsNoLockNumToQueryAllRecords)
                                {
                                    if (GlobalDefines._nFactoryLoginType != FactoryLoginType.IVY_UserDefine)
                                    {
                                        if ((nCount = nCount + 1) > WeltaRiaDefines._nOnceReadMaxNums) break;
                                    }
                                }
                                else
                                {
                                    if (funUnlockQuery == null)
                                    {
                                        if ((nCount = nCount + 1) > WeltaRiaDefines._nOnceReadMaxNums) break;
                                    }
                                }

                                TableOneRowValue objTableOneRowValue = new TableOneRowValue();
                                for (int i = 0; i < nColumnCount; i++)
                                {
                                    try
                                    {
                                        sColumnName = objTableColumnInfosNRowValues._dicTableColumnIndexToNames[i];

                                        // Columns with no name are skipped, and when two columns
                                        // share a name the first value wins.
                                        if (StringHelper.IsEmpty(ref sColumnName)) continue;
                                        if (objTableOneRowValue._dicOneRowValues.ContainsKey(sColumnName)) continue;

                                        string sColumnDataType = string.Empty;
                                        if (objTableColumnInfosNRowValues._dicTableColumnInfos.ContainsKey(
                                                sColumnName))
                                        {
                                            sColumnDataType = objTableColumnInfosNRowValues
                                                ._dicTableColumnInfos[sColumnName]._DataType;
                                        }

                                        // Columns whose recorded type mentions DateTime are stored
                                        // as en-US text in the yyyy-MM-dd HH:mm:ss pattern; every
                                        // other value is stored in its ToString form, which is
                                        // empty for DBNull.
                                        if (StringHelper.Contains(sColumnDataType, "DateTime",
                                                StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            string sDateTimeEnUS =
                                                TimeHelper.GetEnUSTimeString(reader.GetDateTime(i),
                                                    "yyyy-MM-dd HH:mm:ss");
                                            objTableOneRowValue._dicOneRowValues.TryAdd(sColumnName,
                                                sDateTimeEnUS);
                                        }
                                        else
                                        {
                                            objTableOneRowValue._dicOneRowValues.TryAdd(sColumnName,
                                                reader.GetValue(i).ToString());
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failing column, such as a null DateTime, is logged and
                                        // left out of the row; the row itself is still queued.
                                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                                    }
                                }

                                queueTableOneRowValues.Enqueue(objTableOneRowValue);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

                // True only when at least one row is queued: an empty result set returns false,
                // while rows read before a reader error still count as success.
                if (queueTableOneRowValues == null || queueTableOneRowValues.Count <= 0) return bResult;
                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }
    }
}

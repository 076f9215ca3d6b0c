/*
 * Builds and runs SQL against the UIDTA table, and forwards publish, report and cloud requests to
 * CmdDataSwitcherHelper, CloudDataSwitcherHelper and DataSwitcherHelper. Every method returns a
 * bool and catches its own exceptions. Queries pass through a fixed chain. QueryAllTableInfos
 * turns an include filter and an exclude filter into one condition. QueryAllTableInfosEx wraps
 * that condition in a select capped at 5000 rows. QueryAllTableInfosByFullSql applies the
 * where-clause gate before DataSwitcherHelper runs the text. GenerateExcuteSqlEx is the shared
 * step that turns the thirty TA fields of a UIDTATableValue into SQL text plus a column/value
 * dictionary. The update, insert and query paths all reuse it. Out parameters are always set
 * before any work, so a failed or throwing call leaves Closed and empty strings behind.
 */
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Holds no instance state: every member is static, and the only shared values are the
    /// constants and _nFactoryTableType declared below UpdateOrInsertUIDTAInfos.
    /// </summary>
    public class UIDTA_PublishHelper
    {
        /// <summary>
        /// Passes the destination path straight to CmdDataSwitcherHelper and returns its result.
        /// </summary>
        public static bool ExportUIDTATableValuesFromClient(string sDstUIDTAFile, out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            // Outs are assigned before the try so they hold defined values even when the delegated
            // call throws.
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bReturn = false;

            try
            {
                bReturn = CmdDataSwitcherHelper.ExportUIDTATableValuesFromClient(sDstUIDTAFile, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                // Any exception is handed to ExceptionHelper.ExceptionParser and swallowed here,
                // so the caller only sees false.
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Runs caller-supplied SQL text as a non-query on the given SQL Server connection, tagged
        /// with _nFactoryTableType.
        /// </summary>
        public static bool UpdateBindSimCardInfosFromAgentServerCallToSqlServer(string sSqlClientConnectionToServiceSQLServer, string sUpdateSql)
        {
            bool bReturn = false;

            try
            {
                string sReturnMsg;
                ConnectionState nOleDbStatus;

                // The message and connection state are read into locals and dropped, so only the
                // success flag reaches the caller.
                bReturn = DataSwitcherHelper.ExcuteSqlServerNoQuery(_nFactoryTableType, sSqlClientConnectionToServiceSQLServer, sUpdateSql, out sReturnMsg, out nOleDbStatus);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Packs one UIDTATableValue into a one-row DataTable and hands it to DataSwitcherHelper
        /// for the SQL Server call. The ref parameter is only read here; no field of
        /// objUIDTAInfoInUsing is changed.
        /// </summary>
        public static bool BackupPublishedUIDTAInfosFromAgentServerCallToSqlServer(string sSqlClientConnectionToServiceSQLServer, ref UIDTATableValue objUIDTAInfoInUsing)
        {
            bool bReturn = false;

            try
            {
                // The procedure name and the two name strings below are passed to
                // DataSwitcherHelper unchanged, so renaming any of them changes what the server
                // call asks for.
                string sSpName = "UpdateOrInsertUIDTABatch";

                string UIDTAType = "@UIDTATable";
                string tableName = "UIDTAType";

                // Columns are declared in TA001..TA030 order and the row is added positionally, so
                // the Rows.Add argument list must keep exactly this order. TA012 and TA021 are the
                // only DateTime columns; all others are strings.
                DataTable dtUpdateInsertUIDTA = new DataTable();
                dtUpdateInsertUIDTA.Columns.Add("TA001", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA002", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA003", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA004", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA005", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA006", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA007", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA008", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA009", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA010", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA011", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA012", typeof(DateTime));
                dtUpdateInsertUIDTA.Columns.Add("TA013", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA014", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA015", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA016", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA017", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA018", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA019", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA020", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA021", typeof(DateTime));
                dtUpdateInsertUIDTA.Columns.Add("TA022", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA023", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA024", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA025", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA026", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA027", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA028", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA029", typeof(string));
                dtUpdateInsertUIDTA.Columns.Add("TA030", typeof(string));

                DateTime dtBindTime = DateTime.MinValue;
                DateTime dtUsageTime = DateTime.MinValue;

                // DateTime.TryParse leaves its out value at DateTime.MinValue when parsing fails,
                // including for null or empty text. An unparsable TA012 or TA021 therefore ends up
                // as MinValue.
                DateTime.TryParse(objUIDTAInfoInUsing._sTA012Value, out dtBindTime);
                DateTime.TryParse(objUIDTAInfoInUsing._sTA021Value, out dtUsageTime);

                // MinValue is sent as DBNull instead of a date, so a missing time becomes NULL.
                // For example, "" parses to MinValue and becomes DBNull, while parsable text is
                // sent as the DateTime itself. A value that genuinely parses to MinValue also
                // becomes NULL.
                object objBindTime = (dtBindTime == DateTime.MinValue ? DBNull.Value : (object)dtBindTime);
                object objUsageTime = (dtUsageTime == DateTime.MinValue ? DBNull.Value : (object)dtUsageTime);

                // Exactly one row is added; positions 12 and 21 carry the converted time objects
                // in place of the raw TA012 and TA021 strings.
                dtUpdateInsertUIDTA.Rows.Add(objUIDTAInfoInUsing._sTA001Value, objUIDTAInfoInUsing._sTA002Value, objUIDTAInfoInUsing._sTA003Value, objUIDTAInfoInUsing._sTA004Value, objUIDTAInfoInUsing._sTA005Value, objUIDTAInfoInUsing._sTA006Value,
                    objUIDTAInfoInUsing._sTA007Value, objUIDTAInfoInUsing._sTA008Value, objUIDTAInfoInUsing._sTA009Value, objUIDTAInfoInUsing._sTA010Value, objUIDTAInfoInUsing._sTA011Value, objBindTime, objUIDTAInfoInUsing._sTA013Value,
                    objUIDTAInfoInUsing._sTA014Value, objUIDTAInfoInUsing._sTA015Value, objUIDTAInfoInUsing._sTA016Value, objUIDTAInfoInUsing._sTA017Value, objUIDTAInfoInUsing._sTA018Value, objUIDTAInfoInUsing._sTA019Value,
                    objUIDTAInfoInUsing._sTA020Value, objUsageTime, objUIDTAInfoInUsing._sTA022Value, objUIDTAInfoInUsing._sTA023Value, objUIDTAInfoInUsing._sTA024Value, objUIDTAInfoInUsing._sTA025Value, objUIDTAInfoInUsing._sTA026Value,
                    objUIDTAInfoInUsing._sTA027Value, objUIDTAInfoInUsing._sTA028Value, objUIDTAInfoInUsing._sTA029Value, objUIDTAInfoInUsing._sTA030Value);

                // The result is whatever DataSwitcherHelper reports for the table it was given.
                bReturn = DataSwitcherHelper.BackupPublishedUIDTAInfosFromAgentServerCallToSqlServer(sSqlClientConnectionToServiceSQLServer, sSpName, UIDTAType, tableName, in dtUpdateInsertUIDTA);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Forwards the row to CmdDataSwitcherHelper. The uploaded data text, the upload result
        /// text and the error text all come back through the outs untouched.
        /// </summary>
        public static bool ReportToAgentServicePublishedUIDTAInfos(in UIDTATableValue objUIDTAInfoInUsing,
                                                                   out ConnectionState nOleDbStatus,
                                                                   out string sUploadDatas,
                                                                   out string sUploadResults,
                                                                   out string sReturnErrorMsg)
        {
            sUploadDatas = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            sReturnErrorMsg = string.Empty;
            sUploadResults = string.Empty;

            bool bReturn = false;

            try
            {
                bReturn = CmdDataSwitcherHelper.ReportToAgentServicePublishedUIDTAInfos(in objUIDTAInfoInUsing, out nOleDbStatus, out sUploadDatas, out sUploadResults, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Cloud wrappers from here down forward their arguments unchanged to
        /// CloudDataSwitcherHelper, with the same default-then-delegate pattern as the methods
        /// above.
        /// </summary>
        public static bool QueryCloudPublishFlagFromClient(string sUid, string sIV001, out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bReturn = false;

            try
            {
                bReturn = CloudDataSwitcherHelper.QueryCloudPublishFlagFromClient(sUid, sIV001, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// The four identifying strings are forwarded by readonly reference in the same order they
        /// arrive.
        /// </summary>
        public static bool UploadCloudSimCardInfosFromClient(in string sIV001Value,
                                                             in string sICCIDValue,
                                                             in string sDevUidValue,
                                                             in string sPackBoxSequence,
                                                             out ConnectionState nOleDbStatus,
                                                             out string sReturnMsg,
                                                             out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bReturn = false;

            try
            {
                bReturn = CloudDataSwitcherHelper.UploadCloudSimCardInfosFromClient(in sIV001Value, in sICCIDValue, in sDevUidValue, in sPackBoxSequence, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// The whole uid array is forwarded as one call; any per-item handling happens inside
        /// CloudDataSwitcherHelper.
        /// </summary>
        public static bool UploadCloudPublishFlagFromClient(in string[] szUids, out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bReturn = false;

            try
            {
                bReturn = CloudDataSwitcherHelper.UploadCloudPublishFlagFromClient(in szUids, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Forwards sIV001 as given, with no emptiness check at this level.
        /// </summary>
        public static bool CloudApplyNewPublishFromClient(string sIV001, out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bReturn = false;

            try
            {
                bReturn = CloudDataSwitcherHelper.CloudApplyNewPublishFromClient(sIV001, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Inserts one row built from objTableNeedUpdateValues into UIDTA.
        /// </summary>
        public static bool InsertTableInfosFromAgentService(in UIDTATableValue objTableNeedUpdateValues, out ConnectionState nOleDbStatus)
        {
            bool bReturn = false;

            nOleDbStatus = ConnectionState.Closed;

            try
            {
                // UIDTATableValue.CheckIfInsertDependInstanceCanProceed is the gate; when it
                // refuses, nothing runs and false is returned.
                if (!UIDTATableValue.CheckIfInsertDependInstanceCanProceed(in objTableNeedUpdateValues))
                {
                    return bReturn;
                }

                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;

                const bool bIsUpdateSetPartSql = false;
                // GenerateExcuteSqlEx is called only to fill the column/value dictionary; the
                // condition text it returns in sTableNeedUpdate is never used afterwards.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, in objTableNeedUpdateValues, out string sTableNeedUpdate, ref listColumnNameValueMapForInsertUsageOnly, false);

                // A null or empty dictionary means no field produced a column entry, so there is
                // nothing to insert and the database is not touched.
                if (listColumnNameValueMapForInsertUsageOnly == null || listColumnNameValueMapForInsertUsageOnly.Count <= 0)
                {
                    return bReturn;
                }

                // DataHelper.GenerateInsertSQL turns the collected dictionary into an insert
                // statement for _sTableName.
                DataInterface.DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out string sTableNeedInsert);

                // The insert's error text goes to a discarded local; only success and connection
                // state are returned.
                bReturn = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sTableNeedInsert, out string sErrorMsg, out nOleDbStatus);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Every query in this class reaches DataSwitcherHelper.QueryUIDTATableValues through here,
        /// and the SQL text is passed on exactly as written. The queue stays null when the gate
        /// refuses or an exception occurs.
        /// </summary>
        public static bool QueryAllTableInfosByFullSql(bool bHasQueryAllPrivilege, string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues, bool bIsNoLockNumToQueryAllRecords = false, IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;

            try
            {
                // The where check is skipped only when both flags are true, which
                // QueryDistinctValues and QueryUsageItemsBetweenTwoTimeSpans rely on. In every
                // other combination the text must contain the literal " where ", lowercase with a
                // space on each side. string.Contains is ordinal, so "WHERE" or a where followed
                // by a line break fails the check and returns false.
                if (!bHasQueryAllPrivilege || !bIsNoLockNumToQueryAllRecords)
                {
                    //非工具模式查询分页规则 带where语句 强校验

                    if (!sQuerySql.Contains(" where "))
                    {
                        return bReturn;
                    }
                }

                // The no-lock flag and the unlock callback are forwarded unchanged to
                // DataSwitcherHelper.
                bReturn = DataSwitcherHelper.QueryUIDTATableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTATableValues, bIsNoLockNumToQueryAllRecords, funUnlockQuery);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Lists the distinct values of one column across the whole table.
        /// </summary>
        public static bool QueryDistinctValues(string sQueryColumnName, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues, IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;

            try
            {
                // The name is spliced directly into the SQL text, so IsColumnName must accept it
                // first; a rejected name returns false with a null queue.
                if (!IsColumnName(sQueryColumnName))
                {
                    return bReturn;
                }

                // For example, "TA010" produces "select distinct(TA010) from UIDTA".
                string sSqlEx = "select distinct(REPLACE) from UIDTA";
                sSqlEx = sSqlEx.Replace("REPLACE", sQueryColumnName);


                // The distinct query has no where clause, so both flags are set to true to get
                // past the gate in QueryAllTableInfosByFullSql.
                const bool bHasQueryAllPrivilege = true;
                const bool bIsNoLockNumToQueryAllRecords = true;
                bReturn = QueryAllTableInfosByFullSql(bHasQueryAllPrivilege, sSqlEx, out nOleDbStatus, out queueUIDTATableValues, bIsNoLockNumToQueryAllRecords, funUnlockQuery);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Wraps a condition in a select capped at 5000 rows. The no-lock flag picks between a
        /// duplicate-TA002 search and a normal filtered query ordered by time.
        /// </summary>
        public static bool QueryAllTableInfosEx(bool bHasQueryAllPrivilege, string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues, bool bIsNoLockNumToQueryAllRecords = false, IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;

            try
            {
                string sSql = "select Top 5000 *  from UIDTA";
                // In duplicate mode the condition joins _sDuplicatedQueryCondiction with a leading
                // " and ". For example, "TA010='A'" yields "...from UIDTA DstForShowTable where
                // DstForShowTable.TA002 in (Select TA002 from UIDTA Where (TA002!='' and TA002 is
                // not null)  and TA010='A' Group by TA002 Having Count(TA002) > 1);". That selects
                // rows whose TA002 occurs more than once among the filtered rows.
                if (bIsNoLockNumToQueryAllRecords)
                {
                    string sAndSqlEx = string.Empty;
                    string sTempSpecifyQueryCondiction = _sDuplicatedQueryCondiction;
                    sAndSqlEx = (sSqlEx != null && sSqlEx.Length > 0) ? (" and " + sSqlEx) : "";
                    sTempSpecifyQueryCondiction = sTempSpecifyQueryCondiction.Replace("REPLACE_CONDICTION", sAndSqlEx);

                    sSql = sSql + sTempSpecifyQueryCondiction;
                }
                else
                {
                    // In normal mode, "TA010='A'" yields "select Top 5000 *  from UIDTA where
                    // TA010='A' order by TA012 desc ". With an empty condition no where clause is
                    // added, and because this mode passes false for no-lock,
                    // QueryAllTableInfosByFullSql then rejects the text.
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        sSql += " where " + sSqlEx;
                    }
                    sSql += _sOrderByRule;
                }

                // Duplicate-mode text always contains " where ", so it passes the gate even when
                // bHasQueryAllPrivilege is false.
                bReturn = QueryAllTableInfosByFullSql(bHasQueryAllPrivilege, sSql, out nOleDbStatus, out queueUIDTATableValues, bIsNoLockNumToQueryAllRecords, funUnlockQuery);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Lists usage rows whose TA012 falls between two times, optionally narrowed by the fields
        /// of objQueryDepends. A mode of 0 selects all rows and 1 selects only successful ones.
        /// </summary>
        public static bool QueryUsageItemsBetweenTwoTimeSpans(int nQueryEnumZeroIsTotalOneIsSucceed,
                                                              string sBeginTime,
                                                              string sEndTime,
                                                              IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery,
                                                              in UIDTATableValue objQueryDepends,
                                                              out ConnectionState nOleDbStatus,
                                                              out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues)
        {
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;

            try
            {
                // Both times are formatted straight into the SQL, so each must first pass
                // IsTimeText; otherwise false is returned with a null queue.
                if (!IsTimeText(sBeginTime) || !IsTimeText(sEndTime))
                {
                    return bReturn;
                }

                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;

                bool bIsUpdateSetPartSql = false;
                bool bHasDependValue = false;
                // Builds the filter text from objQueryDepends. A null object gives empty text,
                // which means there is no filter to splice in.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, in objQueryDepends, out string sSqlEx, ref listColumnNameValueMapForInsertUsageOnly, false);
                if (sSqlEx != null && sSqlEx.Length > 0)
                {
                    bHasDependValue = true;
                }

                string sBeUsageQueryPartFormatSql = string.Empty;
                string sTA011Value = objQueryDepends?._sTA011Value;
                // The total template is used for mode 0, and also whenever the filter carries a
                // TA011 value. In that case the caller's TA011 condition takes the place of the
                // template's TA011='1'. Mode 1 with no TA011 picks the succeed template. Any other
                // mode with no TA011 leaves the text empty.
                if (nQueryEnumZeroIsTotalOneIsSucceed == 0 ||
                    (objQueryDepends != null &&
                    !StringHelper.IsEmpty(ref sTA011Value)))
                {
                    sBeUsageQueryPartFormatSql = string.Format(_sQueryTotalUsageItemsByTimeSpan, sBeginTime, sEndTime);
                }
                else if (nQueryEnumZeroIsTotalOneIsSucceed == 1)
                {
                    sBeUsageQueryPartFormatSql = string.Format(_sQuerySucceedUsageItemsByTimeSpan, sBeginTime, sEndTime);
                }

                if (bHasDependValue)
                {
                    // REPLACE_CONDICTION sits right after "where", so a filter needs a trailing "
                    // and ". For example, "TA010='A'" gives "where TA010='A' and  TA012 >= #...#",
                    // and no filter gives "where  TA012 >= #...#".
                    sBeUsageQueryPartFormatSql = sBeUsageQueryPartFormatSql.Replace("REPLACE_CONDICTION", sSqlEx + " and ");
                }
                else
                {
                    sBeUsageQueryPartFormatSql = sBeUsageQueryPartFormatSql.Replace("REPLACE_CONDICTION", "");
                }

                // Outside the IVY tool, the '#' time delimiters become single quotes. Every TA010
                // in the text also becomes TA007, including the select list, the filter and the
                // order by.
                if (!IVYPublisherDefines.IsIVYTool())
                {
                    sBeUsageQueryPartFormatSql = sBeUsageQueryPartFormatSql.Replace("#", "'");
                    sBeUsageQueryPartFormatSql = sBeUsageQueryPartFormatSql.Replace("TA010", "TA007");
                }

                const bool bHasQueryAllPrivilege = true;
                // The same true constant is passed as both the privilege flag and the no-lock
                // flag, so the where gate is skipped for this query.
                bReturn = QueryAllTableInfosByFullSql(bHasQueryAllPrivilege, sBeUsageQueryPartFormatSql, out nOleDbStatus, out queueUIDTATableValues, bHasQueryAllPrivilege, funUnlockQuery);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Accepts text that parses in the current culture or, failing that, in the invariant
        /// culture, and rejects null up front. Only parseability is tested; the original text, not
        /// a reformatted one, is what goes into the SQL.
        /// </summary>
        private static bool IsTimeText(string sTime)
        {
            return sTime != null &&
                   (DateTime.TryParse(sTime, out _) ||
                    DateTime.TryParse(sTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
        }

        /// <summary>
        /// Accepts only non-empty names made of letters, digits and underscores as
        /// char.IsLetterOrDigit judges them, which includes non-ASCII letters. For example, "TA010"
        /// passes, while "TA010)" and "a b" fail.
        /// </summary>
        private static bool IsColumnName(string sName)
        {
            if (string.IsNullOrEmpty(sName))
            {
                return false;
            }

            foreach (char c in sName)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fetches at most one row that is not yet bound, choosing among four Top 1 templates by
        /// bIsBurnMac and by whether sIV001 is given.
        /// </summary>
        public static bool QueryNoBindedTableInfos(bool bIsBurnMac, string sIV001, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues)
        {
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;

            try
            {
                string sQueryNoBindedSql = string.Empty;
                if (!StringHelper.IsEmpty(ref sIV001))
                {
                    // Single quotes are doubled because the value lands inside a quoted TA010
                    // literal.
                    string sEscapedIV001 = sIV001.Replace("'", "''");
                    // Without burn-mac the row must have an empty TA002. With burn-mac it must
                    // have a TA002 and a TA011 other than '1' and '3'. A given sIV001 must match
                    // TA010 exactly.
                    sQueryNoBindedSql = !bIsBurnMac ? string.Format(_sQueryUnusedTA001ByNoBurnMacNIV001Sql, sEscapedIV001) : string.Format(_sQueryUnusedTA001ByBurnMacNIV001Sql, sEscapedIV001);
                }
                else
                {
                    // With no sIV001, only rows whose TA010 is empty qualify.
                    sQueryNoBindedSql = !bIsBurnMac ? _sQueryUnusedTA001ByNoBurnMacSql : _sQueryUnusedTA001ByBurnMacSql;
                }

                // In Norvenix tool mode the TA010 comparison moves to TA007.
                if (IVYPublisherDefines.IsNorvenixToolMode())
                {
                    sQueryNoBindedSql = sQueryNoBindedSql.Replace("TA010", "TA007");
                }

                // All four templates contain " where ", so they pass the gate even without the
                // query-all privilege.
                const bool bHasQueryAllPrivilege = false;
                bReturn = QueryAllTableInfosByFullSql(bHasQueryAllPrivilege, sQueryNoBindedSql, out nOleDbStatus, out queueUIDTATableValues);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Looks for any row whose TA007 starts with sIV001. The return value says whether the
        /// query ran, while bIsExists and sNorvenixTA007 say what it found.
        /// </summary>
        public static bool QueryNorvenixTA007IsExists(string sIV001, out ConnectionState nOleDbStatus, out bool bIsExists, out string sNorvenixTA007)
        {
            bIsExists = false;
            nOleDbStatus = ConnectionState.Closed;
            sNorvenixTA007 = string.Empty;

            bool bReturn = false;

            try
            {
                // An empty sIV001 would match every TA007, so it is refused before any SQL is
                // built.
                if (StringHelper.IsEmpty(ref sIV001))
                {
                    return bReturn;
                }

                string sQueryNorvenixTA007Sql = string.Empty;
                // For example, "AB" gives "select Top 1 * from UIDTA where TA007 like 'AB%';",
                // with any single quotes in the value doubled first.
                sQueryNorvenixTA007Sql = string.Format(_sQueryDistinctTA007Sql, sIV001.Replace("'", "''"));

                const bool bHasQueryAllPrivilege = false;
                bReturn = QueryAllTableInfosByFullSql(bHasQueryAllPrivilege, sQueryNorvenixTA007Sql, out nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues);
                if (queueUIDTATableValues != null && queueUIDTATableValues.Count > 0)
                {
                    // Only the first queued row is read; with Top 1 the queue holds at most that
                    // row.
                    queueUIDTATableValues.TryDequeue(out UIDTATableValue firstTableValue);

                    bIsExists = true;
                    sNorvenixTA007 = firstTableValue._sTA007Value;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Combines an include filter and an exclude filter into one condition and passes it to
        /// QueryAllTableInfosEx, which adds the select and ordering.
        /// </summary>
        public static bool QueryAllTableInfos(bool bHasQueryAllPrivilege, ref UIDTATableValue objQueryDepends, ref UIDTATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues, bool bIsNoLockNumToQueryAllRecords = false, IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;

            try
            {
                bool bIsUpdateSetPartSql = false;
                bool bIsHasDependValue = false;
                string sTempBuildString = string.Empty;
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                Dictionary<string, ColumnNameNValue> listDenyColumnNameValueMapForInsertUsageOnly = null;

                // The include part is built with bIsDenyDepend false; whatever text it produces
                // starts the condition.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, in objQueryDepends, out string sTempRespond, ref listColumnNameValueMapForInsertUsageOnly, false);
                if (sTempRespond != null && sTempRespond.Length > 0)
                {
                    bIsHasDependValue = true;

                    sTempBuildString += sTempRespond;
                }

                // The exclude part is built with bIsDenyDepend true and its own dictionary. It is
                // prefixed with " and " only when the include part produced text. For example,
                // include "A" with deny "B" gives "A and B", and deny alone gives "B".
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, in objQueryDenyDepends, out string sTempDenyRespond, ref listDenyColumnNameValueMapForInsertUsageOnly, true);
                if (sTempDenyRespond != null && sTempDenyRespond.Length > 0)
                {
                    sTempBuildString += (bIsHasDependValue ? " and " : "") + sTempDenyRespond;
                }

                // If both parts are empty, an empty condition goes on to QueryAllTableInfosEx,
                // whose normal mode then fails the where gate.
                bReturn = QueryAllTableInfosEx(bHasQueryAllPrivilege, sTempBuildString, out nOleDbStatus, out queueUIDTATableValues, bIsNoLockNumToQueryAllRecords, funUnlockQuery);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Tries an update first and falls back to an insert. sQuerySql returns the last statement
        /// built, which is the insert text when the fallback runs.
        /// </summary>
        public static bool UpdateOrInsertUIDTAInfos(ref UIDTATableValue objTableNeedUpdateValues, ref UIDTATableValue objQueryDepends, ref UIDTATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out string sQuerySql)
        {
            nOleDbStatus = ConnectionState.Closed;
            sQuerySql = string.Empty;

            try
            {
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;

                // An empty first-bind suffix is passed, so the update is limited only by the
                // include and exclude filters.
                bool bIsUpdated = UpdateTableInfos("", ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, ref listColumnNameValueMapForInsertUsageOnly, out sQuerySql);
                if (!bIsUpdated)
                {
                    // UpdateTableInfos reports false when it had no include values or no set
                    // values, or when the update failed to run. In that case the dictionary it
                    // filled becomes an insert statement.
                    DataInterface.DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sQuerySql);
                    return DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sQuerySql, out string sReturnMsg, out nOleDbStatus);
                }

                // True here means the update statement itself ran successfully.
                return true;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return false;
        }

        /// <summary>
        /// Public constants are copied into calling assemblies at compile time, so changing one
        /// needs those callers rebuilt.
        /// </summary>
        public const string _sTableName = "UIDTA";
        /// <summary>
        /// Passed to every DataSwitcherHelper call that works on this table.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTA;

        /// <summary>
        /// Formatted with one SN and appended after a where clause, as UpdateTableInfos does with
        /// sFirstBindSNDepends. It lets a row match when TA002 is empty or already equals that SN.
        /// For example, "SN1" gives " and (TA002 is null or TA002='' or TA002='SN1') ".
        /// </summary>
        public const string _sFirstBindSNDepends = " and (TA002 is null or TA002='' or TA002='{0}') ";
        /// <summary>
        /// The same text cut off just before the value and the closing parenthesis, so it matches
        /// the start of any formatted _sFirstBindSNDepends.
        /// </summary>
        public const string _sFirstBindSNDependsForCompare = " and (TA002 is null or TA002='' or TA002=";

        //聚合查询
        public const string _sQueryPublishedSNCountByIV001 = "select count(*) from UIDTA where TA010='{0}' and TA011='1'";
        /// <summary>
        /// The single {0} fills both the TA010 and the TA002 comparisons with the same argument.
        /// </summary>
        public const string _sQueryUnpublishedSNCountByIV001 = "select count(*) from UIDTA where TA010='{0}' and (TA011 is null or TA011='' or TA011='0') and (TA002 is null or TA002='' or TA002='{0}') ";
        public const string _sQueryAllSNCountByIV001 = "select count(*) from UIDTA where TA010='{0}'";
        /// <summary>
        /// These count templates keep their '#' delimiters; in this class only
        /// QueryUsageItemsBetweenTwoTimeSpans swaps '#' for quotes, and only in the item templates
        /// below.
        /// </summary>
        public const string _sQueryTotalUsageNumsByTimeSpan = "select count(*) from UIDTA where TA012 >= #{0}# and TA012 <= #{1}#";
        public const string _sQuerySucceedUsageNumsByTimeSpan = "select count(*) from UIDTA where TA011='1' and TA012 >= #{0}# and TA012 <= #{1}#";

        /// <summary>
        /// REPLACE_CONDICTION is filled with a filter plus " and ", or with nothing; {0} and {1}
        /// take the begin and end times.
        /// </summary>
        public const string _sQueryTotalUsageItemsByTimeSpan = "select TA001, TA002, TA005, TA009, TA010, TA011, TA012, TA013, TA018 from UIDTA where REPLACE_CONDICTION TA012 >= #{0}# and TA012 <= #{1}# order by TA010, TA012";
        public const string _sQuerySucceedUsageItemsByTimeSpan = "select TA001, TA002, TA005, TA009, TA010, TA011, TA012, TA013, TA018 from UIDTA where REPLACE_CONDICTION TA011='1' and TA012 >= #{0}# and TA012 <= #{1}# order by TA010, TA012";

        /// <summary>
        /// Appended directly after "from UIDTA", so DstForShowTable names the outer table. The
        /// inner select groups the non-empty TA002 values and keeps those that occur more than
        /// once. REPLACE_CONDICTION takes " and " plus a filter, or nothing.
        /// </summary>
        private const string _sDuplicatedQueryCondiction = " DstForShowTable where DstForShowTable.TA002 in (Select TA002 from UIDTA Where (TA002!='' and TA002 is not null) REPLACE_CONDICTION Group by TA002 Having Count(TA002) > 1);";
        /// <summary>
        /// Newest TA012 first; used only in the normal mode of QueryAllTableInfosEx.
        /// </summary>
        private const string _sOrderByRule = " order by TA012 desc ";

        /// <summary>
        /// The trailing % after the value makes this a prefix match on TA007.
        /// </summary>
        private const string _sQueryDistinctTA007Sql = "select Top 1 * from UIDTA where TA007 like '{0}%';";

        /// <summary>
        /// These four templates back QueryNoBindedTableInfos, and each returns at most one row.
        /// </summary>
        private const string _sQueryUnusedTA001ByNoBurnMacNIV001Sql = "select Top 1 * from UIDTA where (TA002 is null or TA002='') and TA010='{0}';";
        private const string _sQueryUnusedTA001ByBurnMacNIV001Sql = "select Top 1 * from UIDTA where (TA002 is not null and TA002!='') and TA010='{0}' and (TA011!='1' and TA011!='3');";
        private const string _sQueryUnusedTA001ByNoBurnMacSql = "select Top 1 * from UIDTA where (TA002 is null or TA002='') and (TA010 is null or TA010='');";
        private const string _sQueryUnusedTA001ByBurnMacSql = "select Top 1 * from UIDTA where (TA002 is not null and TA002!='') and (TA010 is null or TA010='') and (TA011!='1' and TA011!='3');";

        /// <summary>
        /// Builds "update UIDTA set ... where ..." from three UIDTATableValue objects and runs it.
        /// The steps run in a fixed order: depend check, set part, include condition, exclude
        /// condition, first-bind suffix.
        /// </summary>
        public static bool UpdateTableInfos(string sFirstBindSNDepends,
                                            ref UIDTATableValue objTableNeedUpdateValues,
                                            ref UIDTATableValue objQueryDepends,
                                            ref UIDTATableValue objQueryDenyDepends,
                                            out ConnectionState nOleDbStatus,
                                            ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly,
                                            out string sQuerySql)
        {
            bool bReturn = false;

            nOleDbStatus = ConnectionState.Closed;
            sQuerySql = string.Empty;

            try
            {
                // Refusing when objQueryDepends has no value keeps an update from running without
                // an include condition.
                if (!UIDTATableValue.CheckIfDependInstanceHasValue(ref objQueryDepends))
                {
                    return bReturn;
                }

                sQuerySql = "update UIDTA";

                bool bIsUpdateSetPartSql = true;
                // The set part is built with bIsUpdateSetPartSql true. The same dictionary later
                // collects the include columns too, and UpdateOrInsertUIDTAInfos turns it into an
                // insert.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, in objTableNeedUpdateValues, out string sTableNeedUpdate, ref listColumnNameValueMapForInsertUsageOnly, false);
                // An empty set part means there is nothing to change, so false is returned before
                // any SQL runs.
                if (StringHelper.IsEmpty(ref sTableNeedUpdate))
                {
                    return bReturn;
                }

                sQuerySql += " set " + sTableNeedUpdate;

                bool bIsHasDependValue = false;
                // The include condition reuses the caller's dictionary, so its columns are added
                // next to the set columns.
                GenerateExcuteSqlEx(false, in objQueryDepends, out string sSqlEx, ref listColumnNameValueMapForInsertUsageOnly, false);
                if (sSqlEx != null && sSqlEx.Length > 0)
                {
                    bIsHasDependValue = true;

                    sQuerySql += " where " + sSqlEx;
                }

                Dictionary<string, ColumnNameNValue> listDenyColumnNameValueMapForInsertUsageOnly = null;
                // Exclude values go into a separate dictionary, so they never reach the insert
                // built from listColumnNameValueMapForInsertUsageOnly.
                GenerateExcuteSqlEx(false, in objQueryDenyDepends, out string sDenySqlEx, ref listDenyColumnNameValueMapForInsertUsageOnly, true);
                if (sDenySqlEx != null && sDenySqlEx.Length > 0)
                {
                    // " where " is used here only when no include condition was added.
                    sQuerySql += (bIsHasDependValue ? " and " : " where ") + sDenySqlEx;
                }

                if (sFirstBindSNDepends != null && sFirstBindSNDepends.Length > 0)
                {
                    // The suffix is appended as-is and must supply its own leading " and ". For
                    // example, the result can be "update UIDTA set <set> where <include> and
                    // <deny> and (TA002 is null or TA002='' or TA002='SN1') ".
                    sQuerySql += sFirstBindSNDepends;
                }

                // The result is whatever DataSwitcherHelper.ExcuteNoQuery reports, and the message
                // it returns is discarded.
                bReturn = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sQuerySql, out string sReturnMsg, out nOleDbStatus);
                if (!bReturn)
                {
                    return bReturn;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

            return bReturn;
        }

        /// <summary>
        /// Converts generic column/value rows into UIDTATableValue objects, one per row, in queue
        /// order. The output stays null when the input is null or empty.
        /// </summary>
        internal static void GenerateRowValuesToUIDTAContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues)
        {
            queueUIDTATableValues = null;

            try
            {
                if (queueTableOneRowValues == null || queueTableOneRowValues.Count <= 0)
                {
                    return;
                }

                string sColumnName = string.Empty;
                // Enumerating a ConcurrentQueue walks a snapshot and removes nothing, so the input
                // queue is left unchanged.
                foreach (TableOneRowValue oneR in queueTableOneRowValues)
                {
                    UIDTATableValue objTableValue = new UIDTATableValue();

                    var listValues = oneR._dicOneRowValues;
                    foreach (var oneItem in listValues)
                    {
                        sColumnName = oneItem.Key;

                        try
                        {
                            // Keys are compared ignoring case, so "ta001" fills TA001, and keys
                            // outside TA001..TA030 are ignored. Only TA012 and TA021 are
                            // reformatted through TimeHelper.GetEnUSDatabaseTimeString with the
                            // "yyyy-MM-dd HH:mm:ss" pattern. Each column has its own try, so a
                            // failure on one value keeps the rest of that row.
                            if (string.Compare(sColumnName, "TA001", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA001Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA002", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA002Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA003", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA003Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA004", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA004Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA005", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA005Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA006", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA006Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA007", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA007Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA008", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA008Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA009", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA009Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA010", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA010Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA011", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA011Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA012", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA012Value = TimeHelper.GetEnUSDatabaseTimeString(oneItem.Value, "yyyy-MM-dd HH:mm:ss"); }
                            else if (string.Compare(sColumnName, "TA013", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA013Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA014", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA014Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA015", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA015Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA016", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA016Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA017", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA017Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA018", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA018Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA019", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA019Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA020", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA020Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA021", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA021Value = TimeHelper.GetEnUSDatabaseTimeString(oneItem.Value, "yyyy-MM-dd HH:mm:ss"); }
                            else if (string.Compare(sColumnName, "TA022", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA022Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA023", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA023Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA024", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA024Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA025", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA025Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA026", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA026Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA027", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA027Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA028", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA028Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA029", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA029Value = oneItem.Value; }
                            else if (string.Compare(sColumnName, "TA030", StringComparison.OrdinalIgnoreCase) == 0) { objTableValue._sTA030Value = oneItem.Value; }
                        }
                        catch (Exception exp)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exp);
                        }
                    }

                    // The queue is created on the first row, so any non-empty input yields a
                    // non-null queue.
                    if (queueUIDTATableValues == null)
                    {
                        queueUIDTATableValues = new ConcurrentQueue<UIDTATableValue>();
                    }

                    // Each row is added even if some of its columns failed to convert.
                    queueUIDTATableValues.Enqueue(objTableValue);
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Turns a UIDTATableValue into SQL text by calling
        /// DataHelper.GenerateExcuteSQLFromTableColumnValue once per column; each call appends to
        /// sSqlEx and to the dictionary. bIsUpdateSetPartSql asks for an update set list and
        /// bIsDenyDepend for exclude conditions. Callers treat an empty sSqlEx as meaning there are
        /// no usable values.
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, in UIDTATableValue objQueryDepends, out string sSqlEx, ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend)
        {
            sSqlEx = string.Empty;

            try
            {
                // A null object returns empty text and leaves the dictionary as it was, even if it
                // is null.
                if (objQueryDepends == null)
                {
                    return;
                }

                // The dictionary is created at most once and passed by ref. A caller that reuses
                // it across calls, as UpdateTableInfos does, collects entries from all of them.
                if (listColumnNameValueMapForInsertUsageOnly == null)
                {
                    listColumnNameValueMapForInsertUsageOnly = new Dictionary<string, ColumnNameNValue>();
                }

                // Columns are visited in TA001..TA030 order, which fixes the order of terms in the
                // output. Only this first call passes true for the sixth argument.
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA001", objQueryDepends._sTA001Value, ref sSqlEx, true, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA002", objQueryDepends._sTA002Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA003", objQueryDepends._sTA003Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA004", objQueryDepends._sTA004Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA005", objQueryDepends._sTA005Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA006", objQueryDepends._sTA006Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA007", objQueryDepends._sTA007Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA008", objQueryDepends._sTA008Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA009", objQueryDepends._sTA009Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA010", objQueryDepends._sTA010Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA011", objQueryDepends._sTA011Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA012", objQueryDepends._sTA012Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA013", objQueryDepends._sTA013Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA014", objQueryDepends._sTA014Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA015", objQueryDepends._sTA015Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA016", objQueryDepends._sTA016Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA017", objQueryDepends._sTA017Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA018", objQueryDepends._sTA018Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA019", objQueryDepends._sTA019Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA020", objQueryDepends._sTA020Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA021", objQueryDepends._sTA021Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA022", objQueryDepends._sTA022Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA023", objQueryDepends._sTA023Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA024", objQueryDepends._sTA024Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA025", objQueryDepends._sTA025Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA026", objQueryDepends._sTA026Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA027", objQueryDepends._sTA027Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA028", objQueryDepends._sTA028Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA029", objQueryDepends._sTA029Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataInterface.DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, "TA030", objQueryDepends._sTA030Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }
    }
}

/*
 * Reads and writes rows of the UIDTT table by building SQL text from UIDTTTableValue objects and
 * handing it to DataSwitcherHelper. GenerateExcuteSqlEx is the shared builder: it turns the
 * non-empty TT001 to TT003 values of one object into either a comma-joined set list or an
 * and-joined condition list, and at the same time collects those values into a column map that
 * insert statements are generated from. The query methods build on each other, going from criteria
 * objects to a condition string to a capped select. UpdateOrInsertUIDTTInfos tries an update first
 * and, when that reports failure, inserts from the map the update attempt filled. Each public
 * method catches its own exceptions, passes them to ExceptionHelper.ExceptionParser and returns
 * false; the file also declares the WORAATableValue row type used by the WORAA helper.
 */
using System;
using CynoNia.Model.Wins;
using System.Collections.Generic;
using System.Collections.Concurrent;
using CynoNia.Model.WinApi;
using WeltaRia.Defines;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeltaRia.DataInterface;
using WeltaRia.DatabaseHelper;



namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// All members are static, so callers use the class without an instance and the fields below
    /// are shared by every caller in the process.
    /// </summary>
    public class UIDTT_BadTestResultHelper
    {

        /// <summary>
        /// Handed to DataHelper.GenerateInsertSQL; the select and update texts below spell UIDTT
        /// out literally, so renaming the table means changing both places.
        /// </summary>
        private const string _sTableName = "UIDTT";

        /// <summary>
        /// Identifies this table to the DataSwitcherHelper calls that run queries and non-query
        /// statements.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTT;
        private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
        /// <summary>
        /// Process-wide monitor taken by UpdateOrInsertUIDTTInfos so that its update attempt and
        /// fallback insert run as one step with respect to other threads calling that method.
        /// </summary>
        private static readonly object _objSpecialBindUpdateLock = new object();

        #region  Method


        /// <summary>
        /// Runs a complete, caller-written select through DataSwitcherHelper.QueryUIDTTTableValues,
        /// which fills the typed queue and the connection state. The out values are reset first so
        /// they are assigned even if the call throws, and bIsNoLockNumToQueryAllRecords is passed
        /// through unchanged.
        /// </summary>
        public static bool QueryAllTableInfosByFullSql(bool bIsRemoteServerInterface, string sSqlClientConnectionToServiceSQLServer, string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTTTableValue> queueUIDTTTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTTTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bGetValueRet = false;
            try
            {
                bGetValueRet = DataSwitcherHelper.QueryUIDTTTableValues(bIsRemoteServerInterface, _nFactoryTableType, sSqlClientConnectionToServiceSQLServer, sQuerySql, out nOleDbStatus, out queueUIDTTTableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bGetValueRet;
        }
        public static bool QueryAllTableInfosEx(bool bIsRemoteServerInterface, string sSqlClientConnectionToServiceSQLServer, string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTTTableValue> queueUIDTTTableValues)
        {
            queueUIDTTTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bGetValueRet = false;
            try
            {
                // Results are capped at 5000 rows, and with no order clause nothing decides which
                // 5000 come back when more rows match.
                string sQuerySql = "select Top 5000 *  from UIDTT";
                // sSqlEx is raw condition text without the where keyword; for example "TT001='A'"
                // gives "select Top 5000 *  from UIDTT where TT001='A'", while null or empty
                // leaves the select unfiltered.
                if (sSqlEx != null && sSqlEx.Length > 0)
                {
                    sQuerySql += " where " + sSqlEx;
                }
                // This path passes false for the no-lock flag.
                bGetValueRet = QueryAllTableInfosByFullSql(bIsRemoteServerInterface, sSqlClientConnectionToServiceSQLServer, sQuerySql, out nOleDbStatus, out queueUIDTTTableValues, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bGetValueRet;
        }
        /// <summary>
        /// Turns two criteria objects into a condition string and runs the capped select:
        /// objQueryDepends yields equality tests and objQueryDenyDepends yields inequality tests,
        /// all joined by and. For example, TT001="A" as a depend and TT002="B" as a deny give
        /// "TT001='A' and TT002!='B'". When neither object holds a non-empty value, the select has
        /// no where clause.
        /// </summary>
        public static bool QueryAllTableInfos(bool bIsRemoteServerInterface, string sSqlClientConnectionToServiceSQLServer, ref UIDTTTableValue objQueryDepends, ref UIDTTTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTTTableValue> queueUIDTTTableValues)
        {
            queueUIDTTTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bGetValueRet = false;
            try
            {
                bool bIsUpdateSetPartSql = false;
                bool bIsExistWhereFields = false;
                string sSqlEx = string.Empty;
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                Dictionary<string, ColumnNameNValue> listBindUpdateDenyCols = null;
                string sSqlExTmp;
                // The column map is filled as a side effect but is not used afterwards; a query
                // needs only the condition text.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlExTmp, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlExTmp != null && sSqlExTmp.Length > 0)
                {
                    bIsExistWhereFields = true;
                    sSqlEx += sSqlExTmp;
                }
                string sSqlExTmpDeny;
                // The deny criteria get a map of their own and bIsDenyDepend set to true, which
                // switches each comparison to !=.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlExTmpDeny, ref listBindUpdateDenyCols, true);
                if (sSqlExTmpDeny != null && sSqlExTmpDeny.Length > 0)
                {
                    // The and joiner is added only when equality conditions came first, so a
                    // deny-only query starts directly with its first condition.
                    sSqlEx += (bIsExistWhereFields ? " and " : "") + sSqlExTmpDeny;
                }

                bGetValueRet = QueryAllTableInfosEx(bIsRemoteServerInterface, sSqlClientConnectionToServiceSQLServer, sSqlEx, out nOleDbStatus, out queueUIDTTTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bGetValueRet;
        }



        /// <summary>
        /// Inserts one row built from the non-empty TT001 to TT003 values of
        /// objTableNeedUpdateValues. GenerateExcuteSqlEx is called here only for its column map,
        /// and the condition text it also returns is ignored.
        /// </summary>
        public static bool InsertTableInfos(string sSqlClientConnectionToServiceSQLServer, ref UIDTTTableValue objTableNeedUpdateValues, out ConnectionState nOleDbStatus)
        {
            bool bRet = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                bool bIsUpdateSetPartSql = false;
                string sSqlEx;
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objTableNeedUpdateValues, out sSqlEx, ref listColumnNameValueMapForInsertUsageOnly);
                // A null object, or one with no non-empty value, leaves the map null or empty; the
                // method then returns false without touching the database, and nOleDbStatus stays
                // Closed.
                if (listColumnNameValueMapForInsertUsageOnly == null || listColumnNameValueMapForInsertUsageOnly.Count <= 0)
                {
                    return bRet;
                }
                string sSql;
                DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sSql);
                string sExcutedSql;
                // The third out value from ExcuteSqlServerNoQuery is discarded; only the success
                // flag and connection state reach the caller.
                bRet = DataSwitcherHelper.ExcuteSqlServerNoQuery(_nFactoryTableType, sSqlClientConnectionToServiceSQLServer, sSql, out sExcutedSql, out nOleDbStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// Hands the given SQL text unchanged to
        /// DataSwitcherHelper.BackupTableInfosFromAgentServerCallToSqlServer and adds only this
        /// class's exception handling.
        /// </summary>
        public static bool BackupTableInfosFromAgentServerCallToSqlServer(string sSqlClientConnectionToServiceSQLServer, string sSQLNeedToExcute)
        {
            bool bRet = false;
            try
            {
                bRet = DataSwitcherHelper.BackupTableInfosFromAgentServerCallToSqlServer(sSqlClientConnectionToServiceSQLServer, sSQLNeedToExcute);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// Update-or-insert for one UIDTT row: UpdateTableInfos is tried first, and when it returns
        /// false the column map it filled is turned into an insert. sExcutedSql holds the update
        /// statement when the update succeeds and the insert statement when the fallback runs.
        /// </summary>
        public static bool UpdateOrInsertUIDTTInfos(string sSqlClientConnectionToServiceSQLServer, ref UIDTTTableValue objTableNeedUpdateValues, ref UIDTTTableValue objQueryDepends, ref UIDTTTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out string sExcutedSql)
        {
            nOleDbStatus = ConnectionState.Closed;
            sExcutedSql = string.Empty;
            try
            {
                // The lock spans both the update and the insert, so two threads in this process
                // cannot both see the update return false and then both insert.
                lock (_objSpecialBindUpdateLock)
                {
                    // Starts null so GenerateExcuteSqlEx creates it. UpdateTableInfos fills it
                    // with the new values first and then with the equality criteria, which is what
                    // lets the insert carry both.
                    Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                    if (!UpdateTableInfos(sSqlClientConnectionToServiceSQLServer, ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, ref listColumnNameValueMapForInsertUsageOnly, out sExcutedSql))
                    {
                        // Overwrites the update text in sExcutedSql with the generated insert, so
                        // the caller sees the statement this path ran last.
                        DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sExcutedSql);

                        string Message_Inner;
                        // The insert's success flag becomes the method's result, and its message
                        // output is dropped.
                        return DataSwitcherHelper.ExcuteSqlServerNoQuery(_nFactoryTableType, sSqlClientConnectionToServiceSQLServer, sExcutedSql, out Message_Inner, out nOleDbStatus);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        /// <summary>
        /// Builds and runs "update UIDTT set ... where ...": the set list comes from
        /// objTableNeedUpdateValues, the equality tests from objQueryDepends and the inequality
        /// tests from objQueryDenyDepends. For example, set TT003="X", depend TT001="A" and deny
        /// TT002="B" produce "update UIDTT set TT003='X' where TT001='A' and TT002!='B'". sQuerySql
        /// returns the text built so far, even when execution fails.
        /// </summary>
        public static bool UpdateTableInfos(string sSqlClientConnectionToServiceSQLServer, ref UIDTTTableValue objTableNeedUpdateValues, ref UIDTTTableValue objQueryDepends, ref UIDTTTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, out string sQuerySql)
        {
            bool bRet = false;
            nOleDbStatus = ConnectionState.Closed;
            sQuerySql = string.Empty;
            try
            {
                sQuerySql = "update UIDTT";
                bool bIsUpdateSetPartSql = true;
                string sSqlEx;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objTableNeedUpdateValues, out sSqlEx, ref listColumnNameValueMapForInsertUsageOnly);
                // With nothing to set, the method returns false before any where part is built;
                // sQuerySql then holds just "update UIDTT", and the map has no entries from the
                // criteria.
                if (StringHelper.IsEmpty(ref sSqlEx))
                {
                    return bRet;
                }
                sQuerySql += " set " + sSqlEx;

                bool bIsExistWhereFields = false;
                //Equalence dependencies.
                string sSqlExTmp;
                // Reuses the same map as the set pass. GenerateExcuteSqlEx never overwrites an
                // existing key, so a column named in both keeps its new value: set TT001="New"
                // with depend TT001="Old" leaves TT001="New" for a later insert.
                GenerateExcuteSqlEx(false, ref objQueryDepends, out sSqlExTmp, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlExTmp != null && sSqlExTmp.Length > 0)
                {
                    bIsExistWhereFields = true;
                    sQuerySql += " where " + sSqlExTmp;
                }
                //Deny dependencies.
                Dictionary<string, ColumnNameNValue> listBindUpdateDenyCols = null;
                string sSqlExTmpDeny;
                GenerateExcuteSqlEx(false, ref objQueryDenyDepends, out sSqlExTmpDeny, ref listBindUpdateDenyCols, true);
                if (sSqlExTmpDeny != null && sSqlExTmpDeny.Length > 0)
                {
                    // When neither criteria object yields a condition, no where clause is appended
                    // and the update applies to every row of UIDTT.
                    sQuerySql += (bIsExistWhereFields ? " and " : " where ") + sSqlExTmpDeny;
                }
                string sErrorMsg;
                bRet = DataSwitcherHelper.ExcuteSqlServerNoQuery(_nFactoryTableType, sSqlClientConnectionToServiceSQLServer, sQuerySql, out sErrorMsg, out nOleDbStatus);
                if (!bRet)
                {
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }





        /// <summary>
        /// Converts generic rows, each a column-name-to-text dictionary, into UIDTTTableValue
        /// objects in the same order. Column names are matched to TT001 to TT003
        /// case-insensitively, and any other column is ignored. The output queue is created on the
        /// first row, so an empty input leaves it null rather than empty.
        /// </summary>
        internal static void GenerateRowValuesToUIDTTContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTTTableValue> queueUIDTTTableValues)
        {
            queueUIDTTTableValues = null;
            try
            {
                string sColumnNameProcess = string.Empty;
                UIDTTTableValue objUIDTTTableValue;
                foreach (TableOneRowValue objTable in queueTableOneRowValues)
                {
                    objUIDTTTableValue = new UIDTTTableValue();
                    foreach (KeyValuePair<string, string> objItem in objTable._dicOneRowValues)
                    {
                        sColumnNameProcess = objItem.Key;
                        // The per-column try lets one failing column be reported while the rest of
                        // the row is still processed.
                        try
                        {
                    
                            if (string.Compare(sColumnNameProcess, "TT001", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTTTableValue._sTT001Value = objItem.Value;
                            }

                            if (string.Compare(sColumnNameProcess, "TT002", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTTTableValue._sTT002Value = objItem.Value;
                            }

                            if (string.Compare(sColumnNameProcess, "TT003", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTTTableValue._sTT003Value = objItem.Value;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                           
                        }
                    }
                    if (queueUIDTTTableValues == null)
                    {
                        queueUIDTTTableValues = new ConcurrentQueue<UIDTTTableValue>();
                    }
                    queueUIDTTTableValues.Enqueue(objUIDTTTableValue);

                }
            }
            catch (Exception ex)
            {
                // A null input queue makes the foreach throw, and the method ends here with
                // queueUIDTTTableValues still null.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// For each of TT001 to TT003 with a non-null, non-empty value, appends the column name,
        /// then = or !=, then the value in single quotes with each embedded quote doubled. Entries
        /// are separated by a comma when bIsUpdateSetPartSql is true and by " and " otherwise.
        /// Example: TT001="A" and TT003="b'c" give "TT001='A',TT003='b''c'" in set mode and
        /// "TT001='A' and TT003='b''c'" in condition mode. Each used column is also added to
        /// listColumnNameValueMapForInsertUsageOnly unless its key is already present.
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTTTableValue objQueryDepends, out string sSqlEx, ref Dictionary<String, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend = false)
        {
            sSqlEx = string.Empty;
            try
            {
                // A null object yields empty text and leaves the map untouched, so a null map
                // stays null.
                if (objQueryDepends == null)
                {
                    return;
                }
                if (listColumnNameValueMapForInsertUsageOnly == null)
                {
                    listColumnNameValueMapForInsertUsageOnly = new Dictionary<string, ColumnNameNValue>();
                }
                string sTmpSplit = bIsUpdateSetPartSql ? "," : " and ";
                string sEqualOrNotEqual = bIsDenyDepend ? "!='" : "='";
                if (objQueryDepends._sTT001Value != null && objQueryDepends._sTT001Value.Length > 0)
                {
                    if ((sSqlEx != null && sSqlEx.Length > 0))
                    {
                        sSqlEx += sTmpSplit;
                    }
					// Because empty values are skipped, a single space is how a caller compares
					// against an empty string. The rewrite to "" is made on the caller's own
					// object, so a later call with the same object sees an empty value and skips
					// this column.
					if (objQueryDepends._sTT001Value == " ")
					{
						objQueryDepends._sTT001Value = "";
					}
                    // Quote doubling applies only to the SQL text; the map below receives the
                    // unescaped value.
                    sSqlEx += "TT001" + sEqualOrNotEqual + objQueryDepends._sTT001Value.Replace("'", "''") + "'";

                       
                    // The first value stored for a key wins, which is how new values outrank
                    // equality criteria in UpdateTableInfos.
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TT001"))
                    { 
                     
                        listColumnNameValueMapForInsertUsageOnly.Add("TT001", new ColumnNameNValue() { Name = "TT001", Value = objQueryDepends._sTT001Value });    
                    }


                    
                }

                // TT002 and then TT003 repeat the same steps, so the output always lists whichever
                // columns are present in the order TT001, TT002, TT003.
                if (objQueryDepends._sTT002Value != null && objQueryDepends._sTT002Value.Length > 0)
                {
                    if ((sSqlEx != null && sSqlEx.Length > 0))
                    {
                        sSqlEx += sTmpSplit;
                    }
					if (objQueryDepends._sTT002Value == " ")
					{
						objQueryDepends._sTT002Value = "";
					}
                    sSqlEx += "TT002" + sEqualOrNotEqual + objQueryDepends._sTT002Value.Replace("'", "''") + "'";

                       
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TT002"))
                    { 
                     
                        listColumnNameValueMapForInsertUsageOnly.Add("TT002", new ColumnNameNValue() { Name = "TT002", Value = objQueryDepends._sTT002Value });    
                    }


                    
                }

                if (objQueryDepends._sTT003Value != null && objQueryDepends._sTT003Value.Length > 0)
                {
                    if ((sSqlEx != null && sSqlEx.Length > 0))
                    {
                        sSqlEx += sTmpSplit;
                    }
					if (objQueryDepends._sTT003Value == " ")
					{
						objQueryDepends._sTT003Value = "";
					}
                    sSqlEx += "TT003" + sEqualOrNotEqual + objQueryDepends._sTT003Value.Replace("'", "''") + "'";

                       
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TT003"))
                    { 
                     
                        listColumnNameValueMapForInsertUsageOnly.Add("TT003", new ColumnNameNValue() { Name = "TT003", Value = objQueryDepends._sTT003Value });    
                    }


                    
                }


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion Method
    }

    /// <summary>
    /// Collection type for WORAATableValue rows; it adds nothing to BaseTableValues.
    /// </summary>
    public class WORAATableValues : BaseTableValues<WORAATableValue>
    {  
    }
    /// <summary>
    /// One WORAA row with three text columns. Each constant is the column name and also, through
    /// Newtonsoft's JsonProperty, the JSON key, so a JSON object with keys AA001 to AA003 maps to
    /// the matching properties. The same names appear as literals in the WORAA helper's SQL
    /// builder.
    /// </summary>
    public class WORAATableValue
    {
        public const string _sAA001 = "AA001";

        [JsonProperty(_sAA001)]
        public string _sAA001Value { get; set; }
        public const string _sAA002 = "AA002";

        [JsonProperty(_sAA002)]
        public string _sAA002Value { get; set; }
        public const string _sAA003 = "AA003";

        [JsonProperty(_sAA003)]
        public string _sAA003Value { get; set; }
    }
}

/*
 * Builds SQL text for the UIDTH table from UIDTHTableValue objects and runs it through
 * DataSwitcherHelper to select, insert, update-or-insert and back up rows. GenerateExcuteSqlEx is
 * the shared builder. It turns the non-empty properties of one value object into a
 * "column='value'" fragment, and it also collects those columns into a name/value map that the
 * insert paths later pass to DataHelper.GenerateInsertSQL. The query methods form a chain:
 * QueryAllTableInfos builds a filter, QueryAllTableInfosEx wraps it in a select, and
 * QueryAllTableInfosByFullSql executes it. GenerateRowValuesToUIDTHContainer maps raw row
 * dictionaries back into UIDTHTableValue objects.
 */
namespace WeltaRia.FactoryTable {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using CynoNia.Model.Wins;
    using WeltaRia.DatabaseHelper;
    using WeltaRia.DataInterface;
    using WeltaRia.Defines;
    using CynoNia.Model.WinApi;

    public class UIDTH_DevInfoHelper {
        #region -- Local definitions --
        /// <summary>
        /// Tells DataSwitcherHelper which table every query and non-query call in this class
        /// belongs to. _sTableName is the same table as it appears in SQL text.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTH;
        private const string _sTableName = "UIDTH";
        #endregion

        #region -- Table column information --
        private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
        #endregion

        #region -- Query API functions --
        /// <summary>
        /// Passes the finished SELECT to DataSwitcherHelper, which fills the result queue. The flag
        /// is forwarded unchanged. If the call throws, the exception goes to
        /// ExceptionHelper.ExceptionParser and bRet keeps its value of false.
        /// </summary>
        public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTHTableValue> queueUIDTHTableValues, bool bIsNoLockNumToQueryAllRecords = false) {
            // The out values are set before the try block so they are defined even when the call
            // throws partway through.
            queueUIDTHTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            var bRet = false;
            try {
                bRet = DataSwitcherHelper.QueryUIDTHTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTHTableValues, bIsNoLockNumToQueryAllRecords);
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bRet;
        }
        /// <summary>
        /// Wraps a WHERE body in a capped select. For example, "TH001='A'" becomes "select Top 5000
        /// *  from UIDTH where TH001='A'". The caller supplies only the condition, without the word
        /// "where".
        /// </summary>
        public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTHTableValue> queueUIDTHTableValues) {
            queueUIDTHTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            var bRet = false;
            try {
                string sQuerySql = "select Top 5000 *  from " + _sTableName;
                // A null or empty condition adds no WHERE clause, so the query returns up to 5000
                // rows of the whole table.
                if (sSqlEx != null && sSqlEx.Length > 0) {
                    sQuerySql += (" where " + sSqlEx);
                }

                bRet = QueryAllTableInfosByFullSql(sQuerySql, out nOleDbStatus, out queueUIDTHTableValues);
            } catch (Exception ex) {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
        /// <summary>
        /// Builds a filter from two value objects. Non-empty properties of objQueryDepends become
        /// equality tests, and non-empty properties of objQueryDenyDepends become "!=" tests. The
        /// filter then goes through QueryAllTableInfosEx.
        /// </summary>
        public static bool QueryAllTableInfos(ref UIDTHTableValue objQueryDepends, ref UIDTHTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTHTableValue> queueUIDTHTableValues) {
            queueUIDTHTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            var bRet = false;
            try {
                string sQuerySqlEx = string.Empty;
                var bIsUpdateSetPartSql = false;
                var bFirstDependColumnWasGot = false;

                // Query depend items
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                string sSqlEx;
                // The column map is required by GenerateExcuteSqlEx's signature but is not used
                // for a select; it is dropped when the method ends.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlEx, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlEx != null && sSqlEx.Length > 0) {
                    bFirstDependColumnWasGot = true;
                    sQuerySqlEx += sSqlEx;
                }

                // Query deny depend items
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly_Deny = null;
                string sSqlExDeny;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlExDeny, ref listColumnNameValueMapForInsertUsageOnly_Deny, true);
                if (sSqlExDeny != null && sSqlExDeny.Length > 0) {
                    // " and " is added only when the depend part produced text. TH001="A" with
                    // deny TH002="B" gives "TH001='A' and TH002!='B'", while a deny alone gives
                    // just "TH002!='B'".
                    sQuerySqlEx += ((bFirstDependColumnWasGot ? " and " : "") + sSqlExDeny);
                }

                bRet = QueryAllTableInfosEx(sQuerySqlEx, out nOleDbStatus, out queueUIDTHTableValues);
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bRet;
        }
        #endregion

        #region -- Insert API functions --
        /// <summary>
        /// Inserts one row built from the non-empty properties of objTableNeedUpdateValues. The SQL
        /// fragment is built but not used; only the column map feeds DataHelper.GenerateInsertSQL,
        /// and the statement runs through DataSwitcherHelper.ExcuteNoQuery.
        /// </summary>
        public static bool InsertTableInfos(ref UIDTHTableValue objTableNeedUpdateValues, out ConnectionState nOleDbStatus) {
            var bRet = false;
            nOleDbStatus = ConnectionState.Closed;

            try {
                // Query insert columns
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                string sInsertColumnValueList;
                GenerateExcuteSqlEx(false, ref objTableNeedUpdateValues, out sInsertColumnValueList, ref listColumnNameValueMapForInsertUsageOnly);
                // A null value object leaves the map null, and an object with every property null
                // or empty leaves it empty. In both cases nothing is executed and false is
                // returned.
                if (listColumnNameValueMapForInsertUsageOnly == null || listColumnNameValueMapForInsertUsageOnly.Count <= 0) {
                    return bRet;
                }

                // Generate insert sql
                string sInsertSQL;
                DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sInsertSQL);

                // Excute insert sql
                string sExcutedSql;
                bRet = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sInsertSQL, out sExcutedSql, out nOleDbStatus);
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bRet;
        }
        #endregion

        #region -- Update API functions --
        // 利用傳入條件column_value值，先測試Update，若所影響的row數為零則執行insert行為
        public static bool UpdateOrInsertTableInfos(ref UIDTHTableValue objTableNeedUpdateValues, ref UIDTHTableValue objQueryDepends, ref UIDTHTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out string sExcutedSql) {
            // UpdateTableInfos must run first, because it builds the UPDATE and also fills the
            // column map that the insert fallback reads. True means the update call reported
            // success.
            nOleDbStatus = ConnectionState.Closed;
            sExcutedSql = string.Empty;

            try {
                // Update status or infos
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                // A false result can come from an empty SET list, a failed ExcuteNoQuery, or an
                // exception inside UpdateTableInfos. Each of these falls through to the insert.
                if (!UpdateTableInfos(ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, ref listColumnNameValueMapForInsertUsageOnly, out sExcutedSql)) { // 若所影響的row數為零則執行insert行為
                    // The map holds the SET columns plus any WHERE equality columns that were not
                    // already in it. The inserted row therefore carries both the new values and
                    // the key values that the update tried to match.
                    DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sExcutedSql);

                    string sBufInfo;
                    // sExcutedSql now holds the INSERT text instead of the UPDATE text. The text
                    // echoed back by ExcuteNoQuery goes into sBufInfo and is not returned.
                    return DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sExcutedSql, out sBufInfo, out nOleDbStatus);
                }

                return true;
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            // Reached only when an exception was caught in this method.
            return false;
        }
        /// <summary>
        /// Builds "update UIDTH set ... where ... and ..." and executes it. sQuerySql returns the
        /// built statement. The ref map returns the SET and depend columns for a possible insert.
        /// </summary>
        public static bool UpdateTableInfos(ref UIDTHTableValue objTableNeedUpdateValues, ref UIDTHTableValue objQueryDepends, ref UIDTHTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, out string sQuerySql) {
            var bRet = false;
            nOleDbStatus = ConnectionState.Closed;
            sQuerySql = string.Empty;


            try {
                sQuerySql = "update " + _sTableName;

                // Query update columns
                string sUpdateColumnValueList;
                // In SET mode the fragment is joined with commas, for example
                // "TH003='x',TH005='y'". These values enter the map first.
                GenerateExcuteSqlEx(true, ref objTableNeedUpdateValues, out sUpdateColumnValueList, ref listColumnNameValueMapForInsertUsageOnly);
                // With no column to set, the method stops before any WHERE is built or any SQL
                // runs. It returns false with sQuerySql still "update UIDTH".
                if (StringHelper.IsEmpty(ref sUpdateColumnValueList)) {
                    return bRet;
                }
                sQuerySql += (" set " + sUpdateColumnValueList);

                // Query depend items
                var bIsUpdateSetPartSql = false;
                var bFirstDependColumnWasGot = false;
                string sSqlEx;
                // The depend columns go into the same map, but GenerateExcuteSqlEx skips keys that
                // already exist. For example, if TH001 is set to "N" and also matched as "O", the
                // map keeps "N".
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlEx, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlEx != null && sSqlEx.Length > 0) {
                    bFirstDependColumnWasGot = true;
                    sQuerySql += (" where " + sSqlEx);
                }

                // Query deny depend items
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly_Deny = null;
                string sSqlExDeny;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlExDeny, ref listColumnNameValueMapForInsertUsageOnly_Deny, true);
                if (sSqlExDeny != null && sSqlExDeny.Length > 0) {
                    // " where " is used when no depend fragment opened the clause; otherwise " and
                    // " extends it.
                    sQuerySql += ((bFirstDependColumnWasGot ? " and " : " where ") + sSqlExDeny);
                }

                // Excute update sql
                string sExcutedSql;
                // The statement echoed by ExcuteNoQuery is kept locally and dropped. The caller
                // sees only the text built here.
                bRet = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sQuerySql, out sExcutedSql, out nOleDbStatus);
                if (!bRet) { // Query failed
                    return bRet;
                }
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }


            return bRet;
        }
        #endregion

        #region -- Backup API functions --
        /// <summary>
        /// 若Sql server位於外部，需先於外部Sql Server建立外掛Agent機制，接著呼叫此函數以建立指定table內容
        /// </summary>
        /// <param name="sSqlClientConnectionToServiceSQLServer">與外掛Agent連線的方式，用作傳輸所有Sql Data的依據</param>
        /// <param name="sSQLNeedToExcute">指定欲備份table的sql</param>
        /// <returns>是否成功</returns>
        public static bool BackupTableInfosFromAgentServerCallToSqlServer(string sSqlClientConnectionToServiceSQLServer, string sSQLNeedToExcute) {
            // Forwards both arguments unchanged to
            // DataSwitcherHelper.BackupTableInfosFromAgentServerCallToSqlServer. It returns false
            // if that call throws.
            var bRet = false;
            try {
                bRet = DataSwitcherHelper.BackupTableInfosFromAgentServerCallToSqlServer(sSqlClientConnectionToServiceSQLServer, sSQLNeedToExcute);
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bRet;
        }
        #endregion

        #region -- Converter functions --
        /// <summary>
        /// Converts each generic row into a UIDTHTableValue, with output in the same order as the
        /// input queue. Each row key is compared case-insensitively against the seven TH column
        /// names; matching values are copied and any other key is ignored.
        /// </summary>
        internal static void GenerateRowValuesToUIDTHContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTHTableValue> queueUIDTHTableValues) {
            queueUIDTHTableValues = null;

            try {
                // Convert conatiner
                var sKeyV = string.Empty;
                // A null input queue throws here; the outer catch handles it and the output stays
                // null.
                foreach (var TableOneRowValue in queueTableOneRowValues) {
                    var objUIDTHTableNameValues = new UIDTHTableValue();

                    // Each key is tested against TH001 through TH007 in turn, and continue skips
                    // the remaining tests once one matches.
                    foreach (var kvpKeyValue in TableOneRowValue._dicOneRowValues) {
                        sKeyV = kvpKeyValue.Key;

                        try {
                            // OrdinalIgnoreCase lets a key such as "th001" still fill
                            // _sTH001Value.
                            if (string.Compare(sKeyV, UIDTHTableValue._sTH001, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTHTableNameValues._sTH001Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTHTableValue._sTH002, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTHTableNameValues._sTH002Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTHTableValue._sTH003, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTHTableNameValues._sTH003Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTHTableValue._sTH004, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTHTableNameValues._sTH004Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTHTableValue._sTH005, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTHTableNameValues._sTH005Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTHTableValue._sTH006, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTHTableNameValues._sTH006Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTHTableValue._sTH007, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTHTableNameValues._sTH007Value = kvpKeyValue.Value;

                                continue;
                            }
                        } catch (Exception e) {
                            // An exception here affects only the current key; the loop goes on
                            // with the next key in the row.
                            ExceptionHelper.ExceptionParser(false, ref e, true);
                        }
                    }

                    // The queue is created only when the first row arrives, so an empty input
                    // queue yields null rather than an empty queue.
                    if (queueUIDTHTableValues == null) {
                        queueUIDTHTableValues = new ConcurrentQueue<UIDTHTableValue>();
                    }

                    queueUIDTHTableValues.Enqueue(objUIDTHTableNameValues);
                }
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        /// <summary>
        /// Appends "COLUMN&lt;op&gt;'value'" for each TH column whose value is non-null and
        /// non-empty, in the order TH001 to TH007. Items are separated by " and " for WHERE use or
        /// "," for SET use. Each column is also recorded in the map for insert use.
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTHTableValue objQueryDepends, out string sSqlEx, ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend = false) {
            sSqlEx = string.Empty;

            try {
                // A null value object returns an empty fragment and leaves a null map null; the
                // insert paths rely on that to detect that there is nothing to write.
                if (objQueryDepends == null) {
                    return;
                }

                if (listColumnNameValueMapForInsertUsageOnly == null) {
                    listColumnNameValueMapForInsertUsageOnly = new Dictionary<string, ColumnNameNValue>();
                }

                // bIsDenyDepend switches every comparison to "!=". SET mode with deny would
                // produce "col!='v'" items joined by commas.
                var sSqlExSpliter = bIsUpdateSetPartSql ? "," : " and ";
                var sCompareOpverator = bIsDenyDepend ? @"!='" : @"='";

                #region Genereate 請客戶自己添加
                // The same block repeats for each column below. A null or empty value is skipped
                // entirely, so it can never be matched or set through this builder.
                if (objQueryDepends._sTH001Value != null && objQueryDepends._sTH001Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    // A value of exactly one space is the only way to ask for an empty string. It
                    // is rewritten to "" on the caller's object, giving "TH001=''", and the map
                    // also receives "".
                    if (objQueryDepends._sTH001Value.Equals(" ")) {
                        objQueryDepends._sTH001Value = "";
                    }
                    // Embedded quotes are doubled. For example, TH001 = A'B gives "TH001='A''B'",
                    // while the map stores the undoubled A'B.
                    sSqlEx += (UIDTHTableValue._sTH001 + sCompareOpverator + objQueryDepends._sTH001Value.Replace("'", "''") + "'");

                    // The first caller to add a column keeps its value. This is how SET values win
                    // over later WHERE values in UpdateTableInfos.
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTHTableValue._sTH001)) {
                        listColumnNameValueMapForInsertUsageOnly.Add(UIDTHTableValue._sTH001, new ColumnNameNValue { Name = UIDTHTableValue._sTH001, Value = objQueryDepends._sTH001Value });
                    }
                }
                if (objQueryDepends._sTH002Value != null && objQueryDepends._sTH002Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTH002Value.Equals(" ")) {
                        objQueryDepends._sTH002Value = "";
                    }
                    sSqlEx += (UIDTHTableValue._sTH002 + sCompareOpverator + objQueryDepends._sTH002Value.Replace("'", "''") + "'");

                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTHTableValue._sTH002)) {
                        listColumnNameValueMapForInsertUsageOnly.Add(UIDTHTableValue._sTH002, new ColumnNameNValue { Name = UIDTHTableValue._sTH002, Value = objQueryDepends._sTH002Value });
                    }
                }
                if (objQueryDepends._sTH003Value != null && objQueryDepends._sTH003Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTH003Value.Equals(" ")) {
                        objQueryDepends._sTH003Value = "";
                    }
                    sSqlEx += (UIDTHTableValue._sTH003 + sCompareOpverator + objQueryDepends._sTH003Value.Replace("'", "''") + "'");

                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTHTableValue._sTH003)) {
                        listColumnNameValueMapForInsertUsageOnly.Add(UIDTHTableValue._sTH003, new ColumnNameNValue { Name = UIDTHTableValue._sTH003, Value = objQueryDepends._sTH003Value });
                    }
                }
                if (objQueryDepends._sTH004Value != null && objQueryDepends._sTH004Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTH004Value.Equals(" ")) {
                        objQueryDepends._sTH004Value = "";
                    }
                    sSqlEx += (UIDTHTableValue._sTH004 + sCompareOpverator + objQueryDepends._sTH004Value.Replace("'", "''") + "'");

                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTHTableValue._sTH004)) {
                        listColumnNameValueMapForInsertUsageOnly.Add(UIDTHTableValue._sTH004, new ColumnNameNValue { Name = UIDTHTableValue._sTH004, Value = objQueryDepends._sTH004Value });
                    }
                }
                if (objQueryDepends._sTH005Value != null && objQueryDepends._sTH005Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTH005Value.Equals(" ")) {
                        objQueryDepends._sTH005Value = "";
                    }
                    sSqlEx += (UIDTHTableValue._sTH005 + sCompareOpverator + objQueryDepends._sTH005Value.Replace("'", "''") + "'");

                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTHTableValue._sTH005)) {
                        listColumnNameValueMapForInsertUsageOnly.Add(UIDTHTableValue._sTH005, new ColumnNameNValue { Name = UIDTHTableValue._sTH005, Value = objQueryDepends._sTH005Value });
                    }
                }
                if (objQueryDepends._sTH006Value != null && objQueryDepends._sTH006Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTH006Value.Equals(" ")) {
                        objQueryDepends._sTH006Value = "";
                    }
                    sSqlEx += (UIDTHTableValue._sTH006 + sCompareOpverator + objQueryDepends._sTH006Value.Replace("'", "''") + "'");

                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTHTableValue._sTH006)) {
                        listColumnNameValueMapForInsertUsageOnly.Add(UIDTHTableValue._sTH006, new ColumnNameNValue { Name = UIDTHTableValue._sTH006, Value = objQueryDepends._sTH006Value });
                    }
                }
                if (objQueryDepends._sTH007Value != null && objQueryDepends._sTH007Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTH007Value.Equals(" ")) {
                        objQueryDepends._sTH007Value = "";
                    }
                    sSqlEx += (UIDTHTableValue._sTH007 + sCompareOpverator + objQueryDepends._sTH007Value.Replace("'", "''") + "'");

                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTHTableValue._sTH007)) {
                        listColumnNameValueMapForInsertUsageOnly.Add(UIDTHTableValue._sTH007, new ColumnNameNValue { Name = UIDTHTableValue._sTH007, Value = objQueryDepends._sTH007Value });
                    }
                }
                #endregion
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        #endregion

    }
}

/*
 * Read-only counterpart for the UIDTK table: it builds SELECT statements from UIDTKTableValue
 * objects and maps returned rows back into them. QueryAllTableInfos builds an equality filter and
 * a "!=" filter, QueryAllTableInfosEx wraps them in a capped select, and
 * QueryAllTableInfosByFullSql executes the result through DataSwitcherHelper. GenerateExcuteSqlEx
 * here builds only the SQL fragment; unlike the UIDTH builder it keeps no column map, since
 * nothing in this class inserts or updates.
 */
namespace WeltaRia.FactoryTable {
    using CynoNia.Model.Wins;
    using WeltaRia.DatabaseHelper;
    using WeltaRia.DataInterface;
    using WeltaRia.Defines;
    using System;
    using System.Collections.Concurrent;
    using System.Data;

    public class UIDTK_AgingTimeHelper {
        #region -- Local definitions --
        /// <summary>
        /// Identifies the table to DataSwitcherHelper; _sTableName is the table name used in the
        /// SELECT text.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTK;
        private const string _sTableName = "UIDTK";
        #endregion

        #region -- Table column information --
        private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
        #endregion

        #region -- Query API functions --
        /// <summary>
        /// Executes a complete SELECT through DataSwitcherHelper.QueryUIDTKTableValues. The out
        /// values are preset so they are defined when that call throws, and the result is false in
        /// that case.
        /// </summary>
        public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTKTableValue> queueUIDTKTableValues, bool bIsNoLockNumToQueryAllRecords = false) {
            queueUIDTKTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            var bRet = false;
            try {
                bRet = DataSwitcherHelper.QueryUIDTKTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTKTableValues, bIsNoLockNumToQueryAllRecords);
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bRet;
        }
        /// <summary>
        /// "TK001='A'" becomes "select Top 5000 *  from UIDTK where TK001='A'". A null or empty
        /// condition selects up to 5000 rows with no filter.
        /// </summary>
        public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTKTableValue> queueUIDTKTableValues) {
            queueUIDTKTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            var bRet = false;
            try {
                string sQuerySql = "select Top 5000 *  from " + _sTableName;
                if (sSqlEx != null && sSqlEx.Length > 0) {
                    sQuerySql += (" where " + sSqlEx);
                }

                bRet = QueryAllTableInfosByFullSql(sQuerySql, out nOleDbStatus, out queueUIDTKTableValues);
            } catch (Exception ex) {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }
        /// <summary>
        /// Non-empty properties of objQueryDepends become "=" tests and those of
        /// objQueryDenyDepends become "!=" tests, joined with " and ". TK001="A" with deny
        /// TK004="Z" gives "TK001='A' and TK004!='Z'".
        /// </summary>
        public static bool QueryAllTableInfos(ref UIDTKTableValue objQueryDepends, ref UIDTKTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTKTableValue> queueUIDTKTableValues) {
            queueUIDTKTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            var bRet = false;
            try {
                string sQuerySqlEx = string.Empty;
                var bIsUpdateSetPartSql = false;
                var bFirstDependColumnWasGot = false;

                // Query depend items
                string sSqlEx;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlEx);
                if (sSqlEx != null && sSqlEx.Length > 0) {
                    bFirstDependColumnWasGot = true;
                    sQuerySqlEx += sSqlEx;
                }

                // Query deny depend items
                string sSqlExDeny;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlExDeny, true);
                if (sSqlExDeny != null && sSqlExDeny.Length > 0) {
                    // The joining " and " is added only when the depend part produced text; a
                    // deny-only filter starts directly with its first "!=" test.
                    sQuerySqlEx += ((bFirstDependColumnWasGot ? " and " : "") + sSqlExDeny);
                }

                bRet = QueryAllTableInfosEx(sQuerySqlEx, out nOleDbStatus, out queueUIDTKTableValues);
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bRet;
        }
        #endregion

        #region -- Converter functions --
        /// <summary>
        /// Maps each generic row to a UIDTKTableValue by matching keys case-insensitively against
        /// TK001 to TK004, ignoring other keys. The output queue is created only when the first row
        /// arrives, so empty input yields null, and a null input is caught and also yields null.
        /// </summary>
        internal static void GenerateRowValuesToUIDTKContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTKTableValue> queueUIDTKTableValues) {
            queueUIDTKTableValues = null;

            try {
                // Convert conatiner
                var sKeyV = string.Empty;
                foreach (var TableOneRowValue in queueTableOneRowValues) {
                    var objUIDTKTableNameValues = new UIDTKTableValue();

                    foreach (var kvpKeyValue in TableOneRowValue._dicOneRowValues) {
                        sKeyV = kvpKeyValue.Key;

                        try {
                            if (string.Compare(sKeyV, UIDTKTableValue._sTK001, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTKTableNameValues._sTK001Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTKTableValue._sTK002, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTKTableNameValues._sTK002Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTKTableValue._sTK003, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTKTableNameValues._sTK003Value = kvpKeyValue.Value;

                                continue;
                            }
                            if (string.Compare(sKeyV, UIDTKTableValue._sTK004, StringComparison.OrdinalIgnoreCase) == 0) {
                                objUIDTKTableNameValues._sTK004Value = kvpKeyValue.Value;

                                continue;
                            }
                        } catch (Exception e) {
                            ExceptionHelper.ExceptionParser(false, ref e, true);
                        }
                    }

                    if (queueUIDTKTableValues == null) {
                        queueUIDTKTableValues = new ConcurrentQueue<UIDTKTableValue>();
                    }

                    queueUIDTKTableValues.Enqueue(objUIDTKTableNameValues);
                }
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        /// <summary>
        /// Produces "TK001='a' and TK003='c'" from the non-null, non-empty properties, in column
        /// order, or uses commas when bIsUpdateSetPartSql is true. A null object yields an empty
        /// string.
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTKTableValue objQueryDepends, out string sSqlEx, bool bIsDenyDepend = false) {
            sSqlEx = string.Empty;

            try {
                if (objQueryDepends == null) {
                    return;
                }

                var sSqlExSpliter = bIsUpdateSetPartSql ? "," : " and ";
                var sCompareOpverator = bIsDenyDepend ? @"!='" : @"='";

                #region Genereate 請客戶自己添加
                if (objQueryDepends._sTK001Value != null && objQueryDepends._sTK001Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    // A value of exactly one space is rewritten to "" on the caller's object and
                    // matched as an empty string. Quotes are doubled, so "A'B" becomes 'A''B'.
                    if (objQueryDepends._sTK001Value.Equals(" ")) {
                        objQueryDepends._sTK001Value = "";
                    }
                    sSqlEx += (UIDTKTableValue._sTK001 + sCompareOpverator + objQueryDepends._sTK001Value.Replace("'", "''") + "'");
                }
                if (objQueryDepends._sTK002Value != null && objQueryDepends._sTK002Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTK002Value.Equals(" ")) {
                        objQueryDepends._sTK002Value = "";
                    }
                    sSqlEx += (UIDTKTableValue._sTK002 + sCompareOpverator + objQueryDepends._sTK002Value.Replace("'", "''") + "'");
                }
                if (objQueryDepends._sTK003Value != null && objQueryDepends._sTK003Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTK003Value.Equals(" ")) {
                        objQueryDepends._sTK003Value = "";
                    }
                    sSqlEx += (UIDTKTableValue._sTK003 + sCompareOpverator + objQueryDepends._sTK003Value.Replace("'", "''") + "'");
                }
                if (objQueryDepends._sTK004Value != null && objQueryDepends._sTK004Value.Length > 0) {
                    if (sSqlEx != null && sSqlEx.Length > 0) {
                        sSqlEx += sSqlExSpliter;
                    }
                    if (objQueryDepends._sTK004Value.Equals(" ")) {
                        objQueryDepends._sTK004Value = "";
                    }
                    sSqlEx += (UIDTKTableValue._sTK004 + sCompareOpverator + objQueryDepends._sTK004Value.Replace("'", "''") + "'");
                }
                #endregion
            } catch (Exception e) {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        #endregion

    }
}

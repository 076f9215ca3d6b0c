/*
 * Builds and runs SQL against the UIDTD table: it reads rows into UIDTDTableValue objects, inserts
 * one row, and updates rows picked by condition objects. Query and update methods turn
 * UIDTDTableValue instances into SQL fragments through GenerateExcuteSqlEx, where each non-empty
 * field becomes a quoted column comparison or assignment. The methods then wrap those fragments
 * into select, update or insert text and pass it to DataSwitcherHelper with the UIDTD table type.
 * Each public method catches exceptions, reports them through ExceptionHelper.ExceptionParser and
 * returns false. GenerateRowValuesToUIDTDContainer maps raw row dictionaries back into
 * UIDTDTableValue objects.
 */
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Stateless static helper: all state is the read-only table identifiers below, so calls need
    /// no particular order.
    /// </summary>
    public class UIDTD_TestFinalResultHelper
    {
        /// <summary>
        /// Used only when building insert SQL; the select and update texts below write the table
        /// name inline, so a rename must touch both places.
        /// </summary>
        private const string _sTableName = "UIDTD";
        /// <summary>
        /// Passed to every DataSwitcherHelper call so the data layer knows which table the
        /// statement targets.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTD;
        private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();

        #region public interfaces for external calling
        /// <summary>
        /// Runs caller-supplied SQL unchanged and returns the parsed rows in a queue;
        /// bIsNoLockNumToQueryAllRecords is forwarded as is to
        /// DataSwitcherHelper.QueryUIDTDTableValues.
        /// </summary>
        public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTDTableValue> queueUIDTDTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            // Out values are assigned before the try block, so after an exception the caller still
            // gets a null queue and ConnectionState.Closed along with false.
            queueUIDTDTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bRet = false;
            try
            {
                bRet = DataSwitcherHelper.QueryUIDTDTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTDTableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }

        /// <summary>
        /// Wraps an optional where fragment into a select capped at 5000 rows, e.g. "TD004='SN1'"
        /// gives "select Top 5000 *  from UIDTD where TD004='SN1'".
        /// </summary>
        public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTDTableValue> queueUIDTDTableValues)
        {
            queueUIDTDTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bRet = false;
            try
            {
                ///! 语句前缀
                string sQuerySql = "select Top 5000 *  from UIDTD";

                // A null or empty fragment adds no where clause, so the query returns up to 5000
                // unfiltered rows.
                if (null != sSqlEx && sSqlEx.Length > 0)
                {
                    sQuerySql += $" where {sSqlEx}";
                }

                bRet = QueryAllTableInfosByFullSql(sQuerySql, out nOleDbStatus, out queueUIDTDTableValues);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }

        /// <summary>
        /// Same as QueryAllTableInfosEx but returns at most one row, the one with the largest TD007
        /// among those matching the fragment.
        /// </summary>
        public static bool QueryTop1TableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTDTableValue> queueUIDTDTableValues)
        {
            queueUIDTDTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bRet = false;
            try
            {
                ///! 语句前缀
                string sQuerySql = "select Top 1 * from UIDTD";

                // The where clause must be added before the order by clause is appended, otherwise
                // the SQL would be invalid.
                if (null != sSqlEx && sSqlEx.Length > 0)
                {
                    sQuerySql += $" where {sSqlEx}";
                }

                //按时间倒序排序
                sQuerySql += " order by TD007 desc";

                bRet = QueryAllTableInfosByFullSql(sQuerySql, out nOleDbStatus, out queueUIDTDTableValues);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }

        /// <summary>
        /// Inserts one row built from the non-empty TD001 to TD008 fields of the given object;
        /// blank fields are left out of the column list.
        /// </summary>
        public static bool InsertTableInfos(ref UIDTDTableValue objTableNeedUpdateValues, out ConnectionState nOleDbStatus)
        {
            bool bRet = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                Dictionary<string, ColumnNameNValue> listColumnsInsertDictionary = null;
                string sSqlEx;
                // Only the column map filled by GenerateExcuteSqlEx is used here; the joined
                // condition text it returns is discarded and the variable is reused below for the
                // error output.
                GenerateExcuteSqlEx(false, ref objTableNeedUpdateValues, out sSqlEx, ref listColumnsInsertDictionary);
                // If no TD field has a value, nothing is sent to the database and false is
                // returned; NUMID alone never fills the map, so it cannot trigger an insert.
                if (null == listColumnsInsertDictionary || listColumnsInsertDictionary.Count <= 0)
                {
                    return bRet;
                }
                string sInsertSql;
                DataHelper.GenerateInsertSQL(_sTableName, ref listColumnsInsertDictionary, out sInsertSql);
                bRet = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sInsertSql, out sSqlEx, out nOleDbStatus);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }

        /// <summary>
        /// Builds a where fragment from two condition objects, equality tests from objQueryDepends
        /// and inequality tests from objQueryDenyDepends, then runs it as a top-1 or top-5000
        /// select.
        /// </summary>
        public static bool QueryAllTableInfos(bool bIsSelectTop1Only, ref UIDTDTableValue objQueryDepends, ref UIDTDTableValue objQueryDenyDepends, 
            out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTDTableValue> queueUIDTDTableValues)
        {
            queueUIDTDTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bRet = false;
            try
            {
                bool bIsUpdateSetPartSql = false;
                string sQueryWhereSql = string.Empty;
                bool bUsedWhereDepend = false;
                Dictionary<string, ColumnNameNValue> listColumnsInsertDictionaryDepend = null;
                Dictionary<string, ColumnNameNValue> listColumnsInsertDictionaryDenyDepend = null;

                ///! 生成匹配语句
                string sSqlEx;
                // Example: depends {TD004="SN1"} gives "TD004='SN1'", deny {TD006="NG"} gives
                // "TD006!='NG'", combined as "TD004='SN1' and TD006!='NG'".
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlEx, ref listColumnsInsertDictionaryDepend, false);
                if (null != sSqlEx && sSqlEx.Length > 0)
                {
                    bUsedWhereDepend = true;
                    sQueryWhereSql += sSqlEx;
                }
                string sSqlEx2;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlEx2, ref listColumnsInsertDictionaryDenyDepend, true);
                if (null != sSqlEx2 && sSqlEx2.Length > 0)
                {
                    // The " and " joiner is added only when the first fragment was non-empty, so a
                    // deny-only query starts directly with its condition.
                    sQueryWhereSql += $"{(bUsedWhereDepend ? " and " : "")}{sSqlEx2}";
                }

                // The combined fragment carries no "where" keyword; both callees add it themselves
                // and skip it when the fragment is empty.
                if (bIsSelectTop1Only)
                    bRet = QueryTop1TableInfosEx(sQueryWhereSql, out nOleDbStatus, out queueUIDTDTableValues);
                else
                    bRet = QueryAllTableInfosEx(sQueryWhereSql, out nOleDbStatus, out queueUIDTDTableValues);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }

        /// <summary>
        /// Builds "update UIDTD set ... where ..." from three objects: new values, required
        /// equalities and required inequalities, then runs it as a non-query.
        /// </summary>
        public static bool UpdateTableInfos(ref UIDTDTableValue objTableNeedUpdateValues, 
            ref UIDTDTableValue objQueryDepends, ref UIDTDTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus)
        {
            bool bRet = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                string sSqlEx = $"update UIDTD";
                bool bIsUpdateSetPartSql = true;
                Dictionary<string, ColumnNameNValue> colNameValMap = null;
                // With bIsUpdateSetPartSql true the fields are joined by "," so they form a set
                // list, e.g. {TD008="reason"} gives "TD008='reason'".
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objTableNeedUpdateValues, out var newValuesPart, ref colNameValMap);
                // No field to set means no statement is sent, and false is returned.
                if (StringHelper.IsEmpty(ref newValuesPart))
                {
                    return bRet;
                }
                sSqlEx += $" set {newValuesPart}";
                bool bUsedWhereDepend = false;
                string whereKeyInfo;
                // The same map object is passed again; GenerateExcuteSqlEx only adds keys that are
                // missing, and the map plays no further part in the update.
                GenerateExcuteSqlEx(false, ref objQueryDepends, out whereKeyInfo, ref colNameValMap);
                if (null != whereKeyInfo && whereKeyInfo.Length > 0)
                {
                    bUsedWhereDepend = true;
                    sSqlEx += $" where {whereKeyInfo}";
                }
                string whereDenyInfo;
                Dictionary<string, ColumnNameNValue> reserved = null;
                // Example: set {TD008="reason"}, depends {TD004="SN1"}, deny {TD006="NG"} yields
                // "update UIDTD set TD008='reason' where TD004='SN1' and TD006!='NG'"; with both
                // condition objects empty no where clause is appended.
                GenerateExcuteSqlEx(false, ref objQueryDenyDepends, out whereDenyInfo, ref reserved, true);
                if (null != whereDenyInfo && whereDenyInfo.Length > 0)
                {
                    //若第一个条件为真, 则应该拼接 and 关键字, 否则应该拼接where.
                    sSqlEx += $"{(bUsedWhereDepend ? " and " : " where ")}{whereDenyInfo}";
                }
                // The error text returned by ExcuteNoQuery is not used; the success flag alone is
                // the result.
                bRet = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sSqlEx, out var sError, out nOleDbStatus);
                if (!bRet)
                {
                    return bRet;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return bRet;
        }

        /// <summary>
        /// 数据库获取的信息源，绑定到自己构建通用泛型数组
        /// </summary>
        /// <param name="queueTableOneRowValues">数据库获取的信息源</param>
        /// <param name="queueUIDTDTableValues">将数据源绑定到自己构建的表示表信息的队列，测试材料表信息</param>
        internal static void GenerateRowValuesToUIDTDContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTDTableValue> queueUIDTDTableValues)
        {
            // Output stays null when the source has no rows, and also when the source is null,
            // because the foreach then throws and the outer catch reports it.
            queueUIDTDTableValues = null;
            try
            {
                string sKey = string.Empty;
                // One UIDTDTableValue is built per source row; columns are matched
                // case-insensitively by name and unknown column names are ignored.
                foreach (var v in queueTableOneRowValues)
                {
                    UIDTDTableValue item = new UIDTDTableValue();
                    foreach (var vItem in v._dicOneRowValues)
                    {
                        sKey = vItem.Key;
                        try
                        {
                            // Each column is assigned inside its own try block, so a failing
                            // conversion leaves only that field unset and the row is still queued;
                            // TD007 alone is reformatted to "yyyy-MM-dd HH:mm:ss" through
                            // TimeHelper.
                            if (0 == string.Compare(sKey, "NUMID", StringComparison.OrdinalIgnoreCase))
                                item._sNUMIDValue = vItem.Value;
                            else if (0 == string.Compare(sKey, "TD001", StringComparison.OrdinalIgnoreCase))
                                item._sTD001Value = vItem.Value;
                            else if (0 == string.Compare(sKey, "TD002", StringComparison.OrdinalIgnoreCase))
                                item._sTD002Value = vItem.Value;
                            else if (0 == string.Compare(sKey, "TD003", StringComparison.OrdinalIgnoreCase))
                                item._sTD003Value = vItem.Value;
                            else if (0 == string.Compare(sKey, "TD004", StringComparison.OrdinalIgnoreCase))
                                item._sTD004Value = vItem.Value;
                            else if (0 == string.Compare(sKey, "TD005", StringComparison.OrdinalIgnoreCase))
                                item._sTD005Value = vItem.Value;
                            else if (0 == string.Compare(sKey, "TD006", StringComparison.OrdinalIgnoreCase))
                                item._sTD006Value = vItem.Value;
                            else if (0 == string.Compare(sKey, "TD007", StringComparison.OrdinalIgnoreCase))
                                item._sTD007Value = TimeHelper.GetEnUSDatabaseTimeString(vItem.Value, "yyyy-MM-dd HH:mm:ss");
                            else if (0 == string.Compare(sKey, "TD008", StringComparison.OrdinalIgnoreCase)) //20230223 增加TD008字段修改原因
                                item._sTD008Value = vItem.Value;
                        }
                        catch (Exception exp)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exp, true);
                        }
                    }
                    // The queue is created on the first row only, which is why an empty source
                    // leaves the output null instead of an empty queue.
                    if (null == queueUIDTDTableValues)
                        queueUIDTDTableValues = new ConcurrentQueue<UIDTDTableValue>();
                    queueUIDTDTableValues.Enqueue(item);
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// 生成拼接匹配语句
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTDTableValue objQueryDepends, out string sSqlEx, 
            ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend = false)
        {
            // Walks NUMID then TD001 to TD008 in fixed order, and each non-empty field appends
            // column, operator and quoted, escaped value to sSqlEx. The fields are joined by ","
            // for set lists or " and " for conditions. TD fields are also recorded in the column
            // map used for inserts.
            sSqlEx = string.Empty;
            try
            {
                // A null object yields an empty fragment and leaves the column map untouched,
                // which callers treat as "no condition".
                if (null == objQueryDepends)
                {
                    return;
                }
                // Callers may pass a null map; it is created here so the caller receives it
                // through the ref parameter.
                if (null == listColumnNameValueMapForInsertUsageOnly)
                {
                    listColumnNameValueMapForInsertUsageOnly = new Dictionary<string, ColumnNameNValue>();
                }
                // The separator is placed only before the second and later fields, so the fragment
                // never starts or ends with it.
                string sAndOr = bIsUpdateSetPartSql ? "," : " and ";
                // Deny conditions use "!=" but are still joined with " and ", so a row must differ
                // from every listed value to match.
                string sCmd = bIsDenyDepend ? "!=" : "=";
                // NUMID takes part in conditions and set lists but is never added to the column
                // map, so inserts never include it.
                if (null != objQueryDepends._sNUMIDValue && objQueryDepends._sNUMIDValue.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    // A value of exactly one space stands for an empty string, since a truly empty
                    // field is skipped by the length check; the replacement is written back into
                    // the caller's object. Example: " " becomes NUMID=''.
                    if (" " == objQueryDepends._sNUMIDValue)
                        objQueryDepends._sNUMIDValue = "";
                    sSqlEx += $"NUMID{sCmd}'{EscapeSqlValue(objQueryDepends._sNUMIDValue)}'";
                }
                if (null != objQueryDepends._sTD001Value && objQueryDepends._sTD001Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD001Value)
                        objQueryDepends._sTD001Value = "";
                    sSqlEx += $"TD001{sCmd}'{EscapeSqlValue(objQueryDepends._sTD001Value)}'";
                    // When the map already holds a column, the first value stays and later values
                    // for the same column are ignored.
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD001"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD001", new ColumnNameNValue { Name = "TD001", Value = objQueryDepends._sTD001Value });
                    }
                }
                if (null != objQueryDepends._sTD002Value && objQueryDepends._sTD002Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD002Value)
                        objQueryDepends._sTD002Value = "";
                    sSqlEx += $"TD002{sCmd}'{EscapeSqlValue(objQueryDepends._sTD002Value)}'";
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD002"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD002", new ColumnNameNValue { Name = "TD002", Value = objQueryDepends._sTD002Value });
                    }
                }
                if (null != objQueryDepends._sTD003Value && objQueryDepends._sTD003Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD003Value)
                        objQueryDepends._sTD003Value = "";
                    sSqlEx += $"TD003{sCmd}'{EscapeSqlValue(objQueryDepends._sTD003Value)}'";
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD003"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD003", new ColumnNameNValue { Name = "TD003", Value = objQueryDepends._sTD003Value });
                    }
                }
                if (null != objQueryDepends._sTD004Value && objQueryDepends._sTD004Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD004Value)
                        objQueryDepends._sTD004Value = "";
                    sSqlEx += $"TD004{sCmd}'{EscapeSqlValue(objQueryDepends._sTD004Value)}'";
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD004"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD004", new ColumnNameNValue { Name = "TD004", Value = objQueryDepends._sTD004Value });
                    }
                }
                if (null != objQueryDepends._sTD005Value && objQueryDepends._sTD005Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD005Value)
                        objQueryDepends._sTD005Value = "";
                    sSqlEx += $"TD005{sCmd}'{EscapeSqlValue(objQueryDepends._sTD005Value)}'";
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD005"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD005", new ColumnNameNValue { Name = "TD005", Value = objQueryDepends._sTD005Value });
                    }
                }
                if (null != objQueryDepends._sTD006Value && objQueryDepends._sTD006Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD006Value)
                        objQueryDepends._sTD006Value = "";
                    sSqlEx += $"TD006{sCmd}'{EscapeSqlValue(objQueryDepends._sTD006Value)}'";
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD006"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD006", new ColumnNameNValue { Name = "TD006", Value = objQueryDepends._sTD006Value });
                    }
                }
                
                if (null != objQueryDepends._sTD007Value && objQueryDepends._sTD007Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD007Value)
                        objQueryDepends._sTD007Value = "";
                    sSqlEx += $"TD007{sCmd}'{EscapeSqlValue(objQueryDepends._sTD007Value)}'";
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD007"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD007", new ColumnNameNValue { Name = "TD007", Value = objQueryDepends._sTD007Value });
                    }
                }

                //20230220 增加TD008字段修改原因
                if (null != objQueryDepends._sTD008Value && objQueryDepends._sTD008Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0)
                    {
                        sSqlEx += $"{sAndOr}";
                    }
                    if (" " == objQueryDepends._sTD008Value)
                        objQueryDepends._sTD008Value = "";
                    sSqlEx += $"TD008{sCmd}'{EscapeSqlValue(objQueryDepends._sTD008Value)}'";
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TD008"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TD008", new ColumnNameNValue { Name = "TD008", Value = objQueryDepends._sTD008Value });
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception leaves sSqlEx holding whatever was built before the failure.
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so a value stays inside its quoted SQL literal, e.g. a'b becomes
        /// a''b; null stays null.
        /// </summary>
        private static string EscapeSqlValue(string sValue)
        {
            return sValue?.Replace("'", "''");
        }
    }
}

/*
 * Queries the WTTB table and turns its rows into WTTBTableValue objects. QueryAllTableInfos builds
 * an equality condition from one template and an inequality condition from another using
 * GenerateExcuteSqlEx, then joins them with " and ". QueryAllTableInfosEx wraps that text into a
 * "select Top 5000" statement, and QueryAllTableInfosByFullSql hands it to
 * DataSwitcherHelper.QueryWTTBTableValues. GenerateRowValuesToWTTBContainer maps column-name/value
 * dictionaries onto the eight WT fields by case-insensitive name. The query methods return false
 * and log through ExceptionHelper when an exception escapes, leaving a null queue and
 * ConnectionState.Closed.
 */
using WeltaRia.DatabaseHelper;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using CynoNia;
using CynoNia.Model.Wins;
using System;
using System.Collections.Concurrent;
using System.Data;

namespace WeltaRia.FactoryTable
{
    //WIFI测试结果
    public class WTTB_WifiTestResultHelper
    {
        /// <summary>
        /// Table name used in the SELECT built by QueryAllTableInfosEx.
        /// </summary>
        private const string _sTableName = "WTTB";
        /// <summary>
        /// Table type passed to DataSwitcherHelper on every query from this helper.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.WTTB;
        private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();

        //简单工厂接口隔离暴露
        #region 第一部分：分开工厂划分供各类调用者的接口隔离
        //WTTB接口隔离
        // 1.根据指定的SQL查询语句获取表记录集值
        public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<WTTBTableValue> queueWTTBTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            // The out values are set before the try, so a thrown exception still leaves a null
            // queue and ConnectionState.Closed.
            queueWTTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bRetValue = false;
            try
            {
                // All querying and row conversion happen inside DataSwitcherHelper. This method
                // passes the SQL and the flag through unchanged.
                bRetValue = DataSwitcherHelper.QueryWTTBTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueWTTBTableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRetValue;
        }

        // 2.根据指定的条件语句获取表记录集值
        public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<WTTBTableValue> queueWTTBTableValues)
        {
            queueWTTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bRetValue = false;
            try
            {
                // TOP caps the result at 5000 rows. For example, a condition X='A' produces
                // "select Top 5000 *  from WTTB where X='A'".
                string sSelectSql = "select Top 5000 *  from " + _sTableName;
                // A null or empty condition adds no WHERE clause, so the query returns the first
                // 5000 rows. The condition text is appended as given; values built by
                // GenerateExcuteSqlEx already have their single quotes doubled.
                if (null != sSqlEx && sSqlEx.Length > 0)
                {
                    sSelectSql += " where " + sSqlEx;
                }
                // bIsNoLockNumToQueryAllRecords is not passed, so this path always uses its
                // default of false.
                bRetValue = QueryAllTableInfosByFullSql(sSelectSql, out nOleDbStatus, out queueWTTBTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRetValue;
        }

        //3.根据参数获取表单
        public static bool QueryAllTableInfos(ref WTTBTableValue objQueryDepends, ref WTTBTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<WTTBTableValue> queueWTTBTableValues, string sTableName = _sTableName)
        {
            queueWTTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bRetValue = false;
            try
            {
                // false selects the " and " joiner, giving a WHERE condition rather than a
                // comma-separated SET list.
                bool bIsUpdateSetPartSql = false;
                bool bIsNotFirstWhere = false;
                String sSqlEx = string.Empty;

                String sRetSqlEx;
                // Builds the equality part from the fields set on objQueryDepends.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sRetSqlEx);
                if (null != sRetSqlEx && sRetSqlEx.Length > 0)
                {
                    bIsNotFirstWhere = true; sSqlEx += sRetSqlEx;
                }

                String sRetSqlEx1;
                // bIsDenyDepend true switches the operator to "!=" for every field set on
                // objQueryDenyDepends.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sRetSqlEx1, true);
                if (null != sRetSqlEx1 && sRetSqlEx1.Length > 0)
                {
                    // " and " is inserted only if the equality part was not empty. For example,
                    // X='1' from the first template and Y!='2' from the second give "X='1' and
                    // Y!='2'".
                    sSqlEx += (bIsNotFirstWhere ? " and " : "") + sRetSqlEx1;
                }

                // If both templates are null or have no fields set, sSqlEx stays empty and the
                // whole table is read, up to 5000 rows.
                bRetValue = QueryAllTableInfosEx(sSqlEx, out nOleDbStatus, out queueWTTBTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bRetValue;
        }
        #endregion

        #region 第二部分：赋值的实际执行逻辑
        //第二部分：赋值的实际执行逻辑
        internal static void GenerateRowValuesToWTTBContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<WTTBTableValue> queueWTTBTableValues)
        {
            // The queue is created lazily, so an input with no rows leaves the output null rather
            // than empty. A null input queue ends in the catch with null output.
            queueWTTBTableValues = null;
            try
            {
                String sActualColName = string.Empty;
                foreach (TableOneRowValue tableOneRowValueItem in queueTableOneRowValues)
                {
                    WTTBTableValue objWTTBTableValue = new WTTBTableValue();
                    // Each row is a dictionary from column name to value.
                    foreach (var itemKeyValuePair in tableOneRowValueItem._dicOneRowValues)
                    {
                        sActualColName = itemKeyValuePair.Key;
                        // The inner try logs a failure on one column and moves on to the next, so
                        // one bad cell does not drop the row.
                        try
                        {
                            // string.Compare with ignoreCase true matches the column name
                            // regardless of case. The first match assigns its value and continue
                            // skips the remaining checks; columns that match none of the eight are
                            // ignored.
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT001, true))
                            {
                                objWTTBTableValue._sWT001Value = itemKeyValuePair.Value;
                                continue;
                            }
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT002, true))
                            {
                                objWTTBTableValue._sWT002Value = itemKeyValuePair.Value;
                                continue;
                            }
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT003, true))
                            {
                                objWTTBTableValue._sWT003Value = itemKeyValuePair.Value;
                                continue;
                            }
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT004, true))
                            {
                                objWTTBTableValue._sWT004Value = itemKeyValuePair.Value;
                                continue;
                            }
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT005, true))
                            {
                                objWTTBTableValue._sWT005Value = itemKeyValuePair.Value;
                                continue;
                            }
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT006, true))
                            {
                                objWTTBTableValue._sWT006Value = itemKeyValuePair.Value;
                                continue;
                            }
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT007, true))
                            {
                                objWTTBTableValue._sWT007Value = itemKeyValuePair.Value;
                                continue;
                            }
                            if (0 == string.Compare(sActualColName, WTTBTableValue._sWT008, true))
                            {
                                objWTTBTableValue._sWT008Value = itemKeyValuePair.Value;
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                    if (null == queueWTTBTableValues)
                    {
                        queueWTTBTableValues = new ConcurrentQueue<WTTBTableValue>();
                    }
                    // Each input row yields exactly one object, in input order. Fields whose
                    // columns were absent keep their default values.
                    queueWTTBTableValues.Enqueue(objWTTBTableValue);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Appends one Column+operator+'value' term for each non-empty field, in the fixed order
        /// WT001 to WT008. Terms are joined by " and " for WHERE text or by "," for an UPDATE SET
        /// list.
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref WTTBTableValue objQueryDepends, out String sSqlEx, bool bIsDenyDepend = false)
        {
            sSqlEx = string.Empty;
            try
            {
                // A null template yields an empty string, which callers treat as no condition.
                if (null == objQueryDepends)
                {
                    return;
                }

                string sAndWhereKeyWord = bIsUpdateSetPartSql ? "," : " and ";
                string sRel = bIsDenyDepend ? "!=" : "=";
                // Null or empty fields are skipped, so an empty string cannot be used as a filter.
                // To match an empty column, set the field to IVYSQLDefines._sSetEmptyValue (a
                // single space), which becomes ''.
                if (null != objQueryDepends._sWT001Value && objQueryDepends._sWT001Value.Length > 0)
                {
                    // Adds the joiner before every term except the first.
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    // The template is modified in place: a single-space value is rewritten to "".
                    // A second call with the same object therefore skips this field.
                    if (objQueryDepends._sWT001Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT001Value = "";
                    // Single quotes are doubled before quoting. For example, O'Neil becomes
                    // 'O''Neil' and the term reads like X='O''Neil'.
                    sSqlEx += WTTBTableValue._sWT001 + sRel + "'" + objQueryDepends._sWT001Value.Replace("'", "''") + "'";
                }

                if (null != objQueryDepends._sWT002Value && objQueryDepends._sWT002Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    if (objQueryDepends._sWT002Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT002Value = "";
                    sSqlEx += WTTBTableValue._sWT002 + sRel + "'" + objQueryDepends._sWT002Value.Replace("'", "''") + "'";
                }

                if (null != objQueryDepends._sWT003Value && objQueryDepends._sWT003Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    if (objQueryDepends._sWT003Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT003Value = "";
                    sSqlEx += WTTBTableValue._sWT003 + sRel + "'" + objQueryDepends._sWT003Value.Replace("'", "''") + "'";
                }

                if (null != objQueryDepends._sWT004Value && objQueryDepends._sWT004Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    if (objQueryDepends._sWT004Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT004Value = "";
                    sSqlEx += WTTBTableValue._sWT004 + sRel + "'" + objQueryDepends._sWT004Value.Replace("'", "''") + "'";
                }

                if (null != objQueryDepends._sWT005Value && objQueryDepends._sWT005Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    if (objQueryDepends._sWT005Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT005Value = "";
                    sSqlEx += WTTBTableValue._sWT005 + sRel + "'" + objQueryDepends._sWT005Value.Replace("'", "''") + "'";
                }

                if (null != objQueryDepends._sWT006Value && objQueryDepends._sWT006Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    if (objQueryDepends._sWT006Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT006Value = "";
                    sSqlEx += WTTBTableValue._sWT006 + sRel + "'" + objQueryDepends._sWT006Value.Replace("'", "''") + "'";
                }

                if (null != objQueryDepends._sWT007Value && objQueryDepends._sWT007Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    if (objQueryDepends._sWT007Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT007Value = "";
                    sSqlEx += WTTBTableValue._sWT007 + sRel + "'" + objQueryDepends._sWT007Value.Replace("'", "''") + "'";
                }

                // Last field. With WT001 set to "A", WT004 set to "B", and the operator "=", the
                // result is "X1='A' and X4='B'", where X1 and X4 stand for the WTTBTableValue
                // column-name constants.
                if (null != objQueryDepends._sWT008Value && objQueryDepends._sWT008Value.Length > 0)
                {
                    if (null != sSqlEx && sSqlEx.Length > 0) sSqlEx += sAndWhereKeyWord;
                    if (objQueryDepends._sWT008Value == IVYSQLDefines._sSetEmptyValue) objQueryDepends._sWT008Value = "";
                    sSqlEx += WTTBTableValue._sWT008 + sRel + "'" + objQueryDepends._sWT008Value.Replace("'", "''") + "'";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

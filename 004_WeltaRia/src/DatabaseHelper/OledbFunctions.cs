/*
 * Prepares SQL text and interprets ADO.NET metadata for the database helpers.
 * CheckNTranslateOLEDBSql rewrites a query before it runs: it swaps "!=" for "<>" on the OLE DB
 * path and replaces a leading select-star with TableQuerySqls._sQueryTop5000Values.
 * AnalysisTableToColumnInfos reads a schema table, where each row describes one result column,
 * into two caller-owned dictionaries. One maps the column's position to its name and the other
 * maps the name to its string-valued TableColumnInfos. Callers first get a schema table from a
 * data reader, pass it here, and then use those dictionaries to turn reader ordinals into column
 * names. IsBadConnection decides whether a connection state can be used.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using WeltaRia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

namespace WeltaRia.DatabaseHelper
{
    /// <summary>
    /// Holds only static helpers and no state, so its methods can be called in any order and from
    /// any thread; the only shared data is the dictionaries a caller passes in.
    /// </summary>
    public class OledbFunctions
    {
        /// <summary>
        /// Tags each column of a schema table with the metadata field it carries, so the header
        /// names are matched once and each data row is then read with a switch instead of string
        /// comparisons.
        /// </summary>
        private enum IvyTableColumnField
        {
            /// <summary>
            /// Marks a schema column whose name matches none of the TableColumnInfos names; the row
            /// loop skips such columns entirely.
            /// </summary>
            Unknown,
            ColumnName,
            ColumnOrdinal,
            ColumnSize,
            NumericPrecision,
            NumericScale,
            DataType,
            ProviderType,
            IsLong,
            AllowDBNull,
            IsReadOnly,
            IsRowVersion,
            IsUnique,
            IsKey,
            IsAutoIncrement,
            BaseSchemaName,
            BaseCatalogName,
            BaseTableName,
            BaseColumnName,
        }

        /// <summary>
        /// Returns true whenever no exception occurs, even if nothing was changed, so callers treat
        /// false only as an error and read the rewritten text back through sQuerySql.
        /// </summary>
        internal static Boolean CheckNTranslateOLEDBSql(Boolean bIsOleDbUsage, ref string sQuerySql, Boolean bIsNoLockNumToQueryAllRecords = false)
        {
            Boolean bRet = false;
            try
            {
                // The "!=" to "<>" swap needs both the OLE DB flag and a service or tool process;
                // SqlServerHelper passes false, so on that path only the select-star rewrite can
                // apply.
                if (bIsOleDbUsage)
                {
                    if (IVYPublisherDefines.IsIVYService()
                        || IVYPublisherDefines.IsIVYTool())
                    {
                        if (sQuerySql.Contains("!="))
                        {
                            sQuerySql = sQuerySql.Replace("!=", "<>");
                        }
                    }
                }
                // Unless the caller asks for all records, the first select-star form found is
                // replaced with TableQuerySqls._sQueryTop5000Values. For "SELECT * FROM T",
                // "select*" is not found because of the space, but "select *" matches regardless
                // of case, so the replacement is inserted in front of " FROM T".
                if (bIsNoLockNumToQueryAllRecords == false)
                {
                    // "select*" is tested first and wins; when it is present, any "select *"
                    // elsewhere in the same text is left as it is.
                    if (sQuerySql.IndexOf("select*", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Regex.Escape makes the pattern literal and IgnoreCase matches any
                        // capitalisation; Regex.Replace rewrites every occurrence, not only the
                        // first.
                        sQuerySql = Regex.Replace(sQuerySql, Regex.Escape("select*"), TableQuerySqls._sQueryTop5000Values, RegexOptions.IgnoreCase);
                    }
                    else if (sQuerySql.IndexOf("select *", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        sQuerySql = Regex.Replace(sQuerySql, Regex.Escape("select *"), TableQuerySqls._sQueryTop5000Values, RegexOptions.IgnoreCase);
                    }
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed rewrite comes back as false and
                // sQuerySql may already hold a partial edit.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }

        /// <summary>
        /// Clears and refills the two dictionaries in place, so the caller's dictionary objects
        /// themselves receive the result. nTableColumns is the number of distinct named columns
        /// kept, and the method returns true only when it is at least one.
        /// </summary>
        internal static Boolean AnalysisTableToColumnInfos(ref DataTable objDataTable,
            ref ConcurrentDictionary<int, string> dicTableColumnIndexToNames,
            ref ConcurrentDictionary<string, TableColumnInfos> dicTableColumnInfos,
            out int nTableColumns)
        {
            Boolean bRet = false;
            nTableColumns = 0;
            try
            {
                // The null check covers only the table and dicTableColumnInfos;
                // dicTableColumnIndexToNames is cleared on the next line without being checked.
                if (objDataTable == null
                    || dicTableColumnInfos == null)
                {
                    return bRet;
                }
                // The dictionaries are cleared before the empty-schema check, so a schema table
                // with no columns still leaves both of them empty and returns false.
                dicTableColumnIndexToNames.Clear();
                dicTableColumnInfos.Clear();
                /*objDataTable的表结构为
                 *正常情况与下面的info作用相同，如果不相同则进行调整 
                 *  Name          DataType
                 *    ColumnName    System.String
                 *    ColumnOrdinal System.Int32
                 *    ColumnSize    System.Int32
                 *    NumericPrecision  System.Int16
                 *    NumericScale  System.Int16
                 *    DataType      System.Object
                 *    ProviderType  System.Int32
                 *    IsLong        System.Boolean
                 *    AllowDBNull   System.Boolean
                 *    IsReadOnly    System.Boolean
                 *    IsRowVersion  System.Boolean
                 *    IsUnique      System.Boolean
                 *    IsKey         System.Boolean
                 *    IsAutoIncrement   System.Boolean
                 *    BaseSchemaName    System.String
                 *    BaseCatalogName   System.String
                 *    BaseTableName     System.String
                 *    BaseColumnName    System.String
                 *    */
                if (objDataTable.Columns.Count <= 0)
                {
                    return bRet;
                }
                // One entry per schema-table column, in column order, so index i here lines up
                // with objRow[i] in the row loop below.
                IvyTableColumnField[] anColumnField = new IvyTableColumnField[objDataTable.Columns.Count];
                // Header names are compared case-insensitively, so "columnname" and "ColumnName"
                // both map to the ColumnName field.
                StringComparer comparer = StringComparer.OrdinalIgnoreCase;
                for (int i = 0; i < objDataTable.Columns.Count; ++i)
                {
                    // A null header name becomes the empty string, which matches none of the names
                    // and is tagged Unknown.
                    string sColumnName = objDataTable.Columns[i].ColumnName ?? string.Empty;
                    if (comparer.Equals(sColumnName, TableColumnInfos._sColumnName)) anColumnField[i] = IvyTableColumnField.ColumnName;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sColumnOrdinal)) anColumnField[i] = IvyTableColumnField.ColumnOrdinal;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sColumnSize)) anColumnField[i] = IvyTableColumnField.ColumnSize;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sNumericPrecision)) anColumnField[i] = IvyTableColumnField.NumericPrecision;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sNumericScale)) anColumnField[i] = IvyTableColumnField.NumericScale;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sDataType)) anColumnField[i] = IvyTableColumnField.DataType;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sProviderType)) anColumnField[i] = IvyTableColumnField.ProviderType;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sIsLong)) anColumnField[i] = IvyTableColumnField.IsLong;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sAllowDBNull)) anColumnField[i] = IvyTableColumnField.AllowDBNull;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sIsReadOnly)) anColumnField[i] = IvyTableColumnField.IsReadOnly;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sIsRowVersion)) anColumnField[i] = IvyTableColumnField.IsRowVersion;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sIsUnique)) anColumnField[i] = IvyTableColumnField.IsUnique;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sIsKey)) anColumnField[i] = IvyTableColumnField.IsKey;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sIsAutoIncrement)) anColumnField[i] = IvyTableColumnField.IsAutoIncrement;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sBaseSchemaName)) anColumnField[i] = IvyTableColumnField.BaseSchemaName;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sBaseCatalogName)) anColumnField[i] = IvyTableColumnField.BaseCatalogName;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sBaseTableName)) anColumnField[i] = IvyTableColumnField.BaseTableName;
                    else if (comparer.Equals(sColumnName, TableColumnInfos._sBaseColumnName)) anColumnField[i] = IvyTableColumnField.BaseColumnName;
                    else anColumnField[i] = IvyTableColumnField.Unknown;
                }

                // Counts the schema rows that have been read; each schema row is one result
                // column, so after the pre-increment the count minus one is that column's
                // zero-based ordinal in the data reader.
                int nColumnIndex = 0;
                foreach (DataRow objRow in objDataTable.Rows)
                {
                    ++nColumnIndex;
                    TableColumnInfos objColumnInfos = new TableColumnInfos();
                    string sColumnName = null;
                    for (int i = 0; i < objDataTable.Columns.Count; ++i)
                    {
                        var eField = anColumnField[i];
                        if (eField == IvyTableColumnField.Unknown)
                        {
                            continue;
                        }
                        // DBNull cells become null instead of DBNull.Value, so a missing metadata
                        // value is stored as a null string rather than as an empty one.
                        var oValue = objRow.IsNull(i) ? null : objRow[i];
                        // Every field is kept as text. DataType holds a System.Type, so for a
                        // datetime column it is stored as "System.DateTime", which callers later
                        // search for a substring.
                        var sValue = oValue == null ? null : oValue.ToString();

                        switch (eField)
                        {
                            case IvyTableColumnField.ColumnName:
                                {
                                    // The column name is also held separately because it becomes
                                    // the key in both dictionaries once all fields of the row are
                                    // read.
                                    sColumnName = sValue;
                                    objColumnInfos._ColumnName = sValue;
                                    break;
                                }
                            case IvyTableColumnField.ColumnOrdinal:
                                {
                                    objColumnInfos._ColumnOrdinal = sValue;
                                    break;
                                }
                            case IvyTableColumnField.ColumnSize:
                                {
                                    objColumnInfos._ColumnSize = sValue;
                                    break;
                                }
                            case IvyTableColumnField.NumericPrecision:
                                {
                                    objColumnInfos._NumericPrecision = sValue;
                                    break;
                                }
                            case IvyTableColumnField.NumericScale:
                                {
                                    objColumnInfos._NumericScale = sValue;
                                    break;
                                }
                            case IvyTableColumnField.DataType:
                                {
                                    objColumnInfos._DataType = sValue;
                                    break;
                                }
                            case IvyTableColumnField.ProviderType:
                                {
                                    objColumnInfos._ProviderType = sValue;
                                    break;
                                }
                            case IvyTableColumnField.IsLong:
                                {
                                    objColumnInfos._IsLong = sValue;
                                    break;
                                }
                            case IvyTableColumnField.AllowDBNull:
                                {
                                    objColumnInfos._AllowDBNull = sValue;
                                    break;
                                }
                            case IvyTableColumnField.IsReadOnly:
                                {
                                    objColumnInfos._IsReadOnly = sValue;
                                    break;
                                }
                            case IvyTableColumnField.IsRowVersion:
                                {
                                    objColumnInfos._IsRowVersion = sValue;
                                    break;
                                }
                            case IvyTableColumnField.IsUnique:
                                {
                                    objColumnInfos._IsUnique = sValue;
                                    break;
                                }
                            case IvyTableColumnField.IsKey:
                                {
                                    objColumnInfos._IsKey = sValue;
                                    break;
                                }
                            case IvyTableColumnField.IsAutoIncrement:
                                {
                                    objColumnInfos._IsAutoIncrement = sValue;
                                    break;
                                }
                            case IvyTableColumnField.BaseSchemaName:
                                {
                                    objColumnInfos._BaseSchemaName = sValue;
                                    break;
                                }
                            case IvyTableColumnField.BaseCatalogName:
                                {
                                    objColumnInfos._BaseCatalogName = sValue;
                                    break;
                                }
                            case IvyTableColumnField.BaseTableName:
                                {
                                    objColumnInfos._BaseTableName = sValue;
                                    break;
                                }
                            case IvyTableColumnField.BaseColumnName:
                                {
                                    objColumnInfos._BaseColumnName = sValue;
                                    break;
                                }
                        }
                    }
                    // A blank or null name drops the whole row. A repeated name keeps the first
                    // column and drops later ones, whose ordinals then have no entry in
                    // dicTableColumnIndexToNames.
                    if (string.IsNullOrWhiteSpace(sColumnName) == false && !dicTableColumnInfos.ContainsKey(sColumnName))
                    {//不能有重复的字段名称
                        // The key is the zero-based ordinal: the third schema row gives
                        // nColumnIndex 3 and key 2, which matches reader column 2.
                        dicTableColumnIndexToNames.TryAdd((nColumnIndex - 1), sColumnName);
                        dicTableColumnInfos.TryAdd(sColumnName, objColumnInfos);
                    }
                }
                // Success means at least one usable column was collected; nTableColumns stays 0
                // when every row was dropped.
                if (dicTableColumnInfos != null
                    && dicTableColumnInfos.Count > 0)
                {
                    nTableColumns = dicTableColumnInfos.Count;
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Broken, Closed and Connecting count as bad, while Open, Executing and Fetching count as
        /// usable; Connecting is rejected because the connection cannot run a command yet.
        /// </summary>
        public static Boolean IsBadConnection(ConnectionState nConnectState)
        {
            // Defaults to true, so if the comparison ever threw, the state would be reported as
            // bad rather than usable.
            Boolean bRet = true;
            try
            {
                bRet = nConnectState == ConnectionState.Broken
                    || nConnectState == ConnectionState.Closed
                    || nConnectState == ConnectionState.Connecting;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
    }
}

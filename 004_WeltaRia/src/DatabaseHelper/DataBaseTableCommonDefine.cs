/*
 * Holds the shared SQL text fragments and the string-only data shapes used to describe a table's
 * columns and carry its rows. Query text is built by joining the fragment constants with table
 * names, columns and values. Column metadata and row values are kept as strings in thread-safe
 * collections. The column name is the key that ties a row's values to that column's metadata.
 */
using System.Collections.Concurrent;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using WeltaRia.Defines;

namespace WeltaRia.DatabaseHelper
{
    /// <summary>
    /// A single column-name and value pair, both stored as text; neither property has an
    /// initializer, so both start as null.
    /// </summary>
    public class ColumnNameNValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The fragments are meant to be joined in order, e.g. _sQueryUpdate + "T" + _sQuerySet +
    /// "A='1'" + _sQueryDepend + "B='2'" gives "update T set A='1' where B='2'".
    /// </summary>
    public class TableQuerySqls
    {
        public const string _sQueryTop5000Values = "select Top 5000 * ";
        /// <summary>
        /// Despite the name, this text also limits the result to at most 5000 rows.
        /// </summary>
        public const string _sQueryAllValues = "select Top 5000 *  from ";
        /// <summary>
        /// The text contains the literal word REPLACE inside distinct(...).
        /// </summary>
        public const string _sQueryDistinctValues = "select distinct(REPLACE) from ";
        public const string _sQueryTop1Values = "select Top 1 * from ";
        public const string _sQueryUpdate = "update ";
        public const string _sInsert = "insert into ";

        /// <summary>
        /// These three carry a space on both sides so they can sit between other pieces without
        /// extra spacing.
        /// </summary>
        public const string _sQuerySet = " set ";
        public const string _sQueryDepend = " where ";
        public const string _sQueryAnd = " and ";
    }
    public class TableColumnInfos
    {
        /// <summary>
        /// The constant values match the column names of an ADO.NET schema table, one per property
        /// below.
        /// </summary>
        public const string _sColumnName = "ColumnName";
        public const string _sColumnOrdinal = "ColumnOrdinal";
        public const string _sColumnSize = "ColumnSize";
        public const string _sNumericPrecision = "NumericPrecision";
        public const string _sNumericScale = "NumericScale";
        public const string _sDataType = "DataType";
        public const string _sProviderType = "ProviderType";
        public const string _sIsLong = "IsLong";
        public const string _sAllowDBNull = "AllowDBNull";
        public const string _sIsReadOnly = "IsReadOnly";
        public const string _sIsRowVersion = "IsRowVersion";
        public const string _sIsUnique = "IsUnique";
        public const string _sIsKey = "IsKey";
        public const string _sIsAutoIncrement = "IsAutoIncrement";
        public const string _sBaseSchemaName = "BaseSchemaName";
        public const string _sBaseCatalogName = "BaseCatalogName";
        public const string _sBaseTableName = "BaseTableName";
        public const string _sBaseColumnName = "BaseColumnName";

        /// <summary>
        /// Every property is a string, including sizes, ordinals and flags, so callers must parse
        /// them to get numbers or booleans.
        /// </summary>
        public string _ColumnName { get; set; }
        public string _ColumnOrdinal { get; set; }
        public string _ColumnSize { get; set; }
        public string _NumericPrecision { get; set; }
        public string _NumericScale { get; set; }
        public string _DataType { get; set; }
        public string _ProviderType { get; set; }
        public string _IsLong { get; set; }
        public string _AllowDBNull { get; set; }
        public string _IsReadOnly { get; set; }
        public string _IsRowVersion { get; set; }
        public string _IsUnique { get; set; }
        public string _IsKey { get; set; }
        public string _IsAutoIncrement { get; set; }
        public string _BaseSchemaName { get; set; }
        public string _BaseCatalogName { get; set; }
        public string _BaseTableName { get; set; }
        public string _BaseColumnName { get; set; }
    }

    /// <summary>
    /// A queue keeps rows in the order they were added, while both dictionaries allow concurrent
    /// reads and writes.
    /// </summary>
    public class TableColumnInfosNRowValues
    {                           //设计为索引从0开始
        /// <summary>
        /// 表各个字段的索引对应的字段名称
        /// </summary>
        public ConcurrentDictionary<int, string> _dicTableColumnIndexToNames
            = new ConcurrentDictionary<int, string>();
        /// <summary>
        /// 表各个字段名称及对应的描述信息
        /// 字段名称为Key
        /// </summary>
        public ConcurrentDictionary<string, TableColumnInfos> _dicTableColumnInfos
            = new ConcurrentDictionary<string, TableColumnInfos>();
        /// <summary>
        /// 表某个记录的值
        /// </summary>
        public ConcurrentQueue<TableOneRowValue> _queueTableOneRowValues
            = new ConcurrentQueue<TableOneRowValue>();
    }
    /// <summary>
    /// Keys here are column names, so they can be looked up in _dicTableColumnInfos for the same
    /// column's metadata.
    /// </summary>
    public class TableOneRowValue
    {
        /// <summary>
        /// 表某个记录的各个字段的值
        /// 字段名称为Key
        /// </summary>
        public ConcurrentDictionary<string, string> _dicOneRowValues
            = new ConcurrentDictionary<string, string>();
    }
}

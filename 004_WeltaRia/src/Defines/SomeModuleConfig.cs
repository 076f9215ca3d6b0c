/*
 * Plain data holders with no logic: a query item describing one column (editability, binding,
 * table, column and value), a result record with fields named after table columns plus a mapping
 * flag, and a generic result row of 30 string slots.
 */
using System;

namespace WeltaRia.Defines
{
    //查询栏目
    public class QueryItemModule
    {
        public Boolean _IsEditable { set; get; } //是否可编辑
        public Boolean _IsBindedSource { set; get; } //是否已绑定数据源
        public String _TableName { set; get; } //表名
        public String _ItemName { set; get; } //列名
        /// <summary>
        /// Holds the value to query or set for the column named in _ItemName.
        /// </summary>
        public String _ItemValue { get; set; } //列名对应的值设置
    }

    //查询返回值
    public class UIDTAToTorroBexValues
    {
        /// <summary>
        /// Fields named after table columns; the code here attaches no further meaning to them.
        /// </summary>
        public string _sTA009 { get; set; }
        public string _sIV009 { get; set; }
        public string _sDevName { get; set; }

        public string _sTA005Ex { get; set; }
        public string _sTA018 { get; set; }
        public string _sIV018 { get; set; }

        public string _sTA013 { get; set; }
        public string _sTA011 { get; set; }
        public string _sTA012 { get; set; }

        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        public bool _HasMapInTorroBexMerchant { set; get; }
    }

    //查询返回值
    public class QueryResultModule
    {
        /// <summary>
        /// Thirty positional slots, _ResultValue1 to _ResultValue30. What each slot holds depends
        /// on the query that fills it, and slots that are never set stay null.
        /// </summary>
        public String _ResultValue1 { get; set; }
        public String _ResultValue2 { get; set; }
        public String _ResultValue3 { get; set; }
        public String _ResultValue4 { get; set; }
        public String _ResultValue5 { get; set; }
        public String _ResultValue6 { get; set; }
        public String _ResultValue7 { get; set; }
        public String _ResultValue8 { get; set; }
        public String _ResultValue9 { get; set; }
        public String _ResultValue10 { get; set; }
        public String _ResultValue11 { get; set; }
        public String _ResultValue12 { get; set; }
        public String _ResultValue13 { get; set; }
        public String _ResultValue14 { get; set; }
        public String _ResultValue15 { get; set; }
        public String _ResultValue16 { get; set; }
        public String _ResultValue17 { get; set; }
        public String _ResultValue18 { get; set; }
        public String _ResultValue19 { get; set; }
        public String _ResultValue20 { get; set; }
        public String _ResultValue21 { get; set; }
        public String _ResultValue22 { get; set; }
        public String _ResultValue23 { get; set; }
        public String _ResultValue24 { get; set; }
        public String _ResultValue25 { get; set; }
        public String _ResultValue26 { get; set; }
        public String _ResultValue27 { get; set; }
        public String _ResultValue28 { get; set; }
        public String _ResultValue29 { get; set; }
        public String _ResultValue30 { get; set; }
    }
}

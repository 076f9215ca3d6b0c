/*
 * Holds one record of an eight-column table, keyed TD001 to TD008 plus NUMID and mapped to JSON by
 * those keys, along with static helpers that move data between such records and UI collections.
 * InitUIDTDDataContext fills a query-item collection with one entry per column, pairing each key
 * with its label. The client then fills _ItemValue, and GetUIDTDQueryCondiction copies those
 * values back into a record keyed by _TableName. ParaseUIDTDQueryResults turns a queue of records
 * into result rows, with column TDn going to _ResultValuen. Each of the four methods of
 * UIDTDTableValue catches exceptions and hands them to ExceptionHelper.ExceptionParser instead of
 * letting them propagate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// UIDTD 试验数据 存放体
    /// </summary>
    public class UIDTDTableValues : BaseTableValues<UIDTDTableValue>
    {
        /// <summary>
        /// Only forwards to the base constructor; the class exists to fix the element type to
        /// UIDTDTableValue.
        /// </summary>
        public UIDTDTableValues() : base()
        { }
    }

    /// <summary>
    /// Each TDxxx constant is used both as the JSON property name and as the key matched against
    /// _TableName, while each Mark constant is the label shown to the user.
    /// </summary>
    public class UIDTDTableValue
    {
        #region JSon字段的常亮定义  [Start]
        /// <summary>
        /// NUMID is serialized like the other columns, but the query items, the result rows and the
        /// reset below all leave it out.
        /// </summary>
        public const string _sNUMID = "NUMID";
        public const string _sNUMIDMark = "NUMID";

        public const string _sTD001 = "TD001";
        public const string _sTD001Mark = "TD001: 设备SN号";
        public const string _sTD002 = "TD002";
        public const string _sTD002Mark = "TD002: 设备型号";
        public const string _sTD003 = "TD003";
        public const string _sTD003Mark = "TD003: 上道工序编号";
        public const string _sTD004 = "TD004";
        public const string _sTD004Mark = "TD004: 本道工序对应的编码";
        public const string _sTD005 = "TD005";
        public const string _sTD005Mark = "TD005: 操作者账号";
        public const string _sTD006 = "TD006";
        public const string _sTD006Mark = "TD006: 本道工序的测试结果";
        public const string _sTD007 = "TD007";
        public const string _sTD007Mark = "TD007: 更新时间";
        public const string _sTD008 = "TD008";
        public const string _sTD008Mark = "TD008: 对应的工单号";

        #endregion  [End]

        #region 字段值属性  [Start] 

        /// <summary>
        /// 数据库内部的ID主键
        /// </summary>
        [JsonProperty(_sNUMID)]
        public string _sNUMIDValue { get; set; }
        /// <summary>
        /// 设备SN号
        /// </summary>
        [JsonProperty(_sTD001)]
        public string _sTD001Value { get; set; }
        /// <summary>
        /// 设备型号
        /// </summary>
        [JsonProperty(_sTD002)]
        public string _sTD002Value { get; set; }
        /// <summary>
        /// 上道工序编号
        /// </summary>
        [JsonProperty(_sTD003)]
        public string _sTD003Value { get; set; }
        /// <summary>
        /// 本道工序对应的编码
        /// </summary>
        [JsonProperty(_sTD004)]
        public string _sTD004Value { get; set; }
        /// <summary>
        /// 操作者账号
        /// </summary>
        [JsonProperty(_sTD005)]
        public string _sTD005Value { get; set; }
        /// <summary>
        /// 本道工序的测试结果
        /// </summary>
        [JsonProperty(_sTD006)]
        public string _sTD006Value { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [JsonProperty(_sTD007)]
        public string _sTD007Value { get; set; }
        /// <summary>
        /// 对应的工单号
        /// </summary>
        [JsonProperty(_sTD008)]
        public string _sTD008Value { get; set; }

        /// <summary>
        /// 重置所有条件为空
        /// </summary>
        public void ResetAllDatasToEmpty()
        {
            // The reset sets fields to empty strings rather than null and leaves _sNUMIDValue
            // unchanged.
            try
            {
                _sTD001Value = string.Empty;
                _sTD002Value = string.Empty;
                _sTD003Value = string.Empty;
                _sTD004Value = string.Empty;
                _sTD005Value = string.Empty;
                _sTD006Value = string.Empty;
                _sTD007Value = string.Empty;
                _sTD008Value = string.Empty;
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        #endregion  [End]

        #region 供客户端修改的字段条件  [Star]  

        /// <summary>
        /// The ref is never reassigned, so the caller's collection is changed in place; a null
        /// collection is left alone and the method returns silently.
        /// </summary>
        public static void InitUIDTDDataContext(ref ObservableCollection<QueryItemModule> dicUIDTDQueryItemModules)
        {
            try
            {
                if (dicUIDTDQueryItemModules == null)
                {
                    return;
                }
                // Clearing first means repeated calls leave exactly eight items, in TD001 to TD008
                // order, instead of adding duplicates; any _ItemValue entered earlier is lost.
                dicUIDTDQueryItemModules.Clear();
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD001, _ItemName = UIDTDTableValue._sTD001Mark, });
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD002, _ItemName = UIDTDTableValue._sTD002Mark, });
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD003, _ItemName = UIDTDTableValue._sTD003Mark, });
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD004, _ItemName = UIDTDTableValue._sTD004Mark, });
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD005, _ItemName = UIDTDTableValue._sTD005Mark, });
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD006, _ItemName = UIDTDTableValue._sTD006Mark, });
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD007, _ItemName = UIDTDTableValue._sTD007Mark, });
                dicUIDTDQueryItemModules.Add(new QueryItemModule() { _TableName = UIDTDTableValue._sTD008, _ItemName = UIDTDTableValue._sTD008Mark, });
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        #endregion  [End] 

        #region 供客户端查询返回的结果集 [Start]

        /// <summary>
        /// Returns true only when the source queue had at least one record and every record was
        /// converted without an exception.
        /// </summary>
        public static bool ParaseUIDTDQueryResults(ref ConcurrentQueue<UIDTDTableValue> queueSourceUIDTDTableValues, ref ObservableCollection<QueryResultModule> dicUIDTDQueryResultModules)
        {
            bool bResult = false;
            try
            {
                if (dicUIDTDQueryResultModules == null)
                {
                    return bResult;
                }
                // The target is cleared before the source is checked, so a null or empty queue
                // still leaves an empty result collection and returns false.
                dicUIDTDQueryResultModules.Clear();
                if (queueSourceUIDTDTableValues == null || queueSourceUIDTDTableValues.Count <= 0)
                {
                    return bResult;
                }
                // Enumerating a ConcurrentQueue does not dequeue anything; it walks a snapshot in
                // FIFO order, so the caller's queue keeps its records.
                foreach (UIDTDTableValue objUIDTDTableValue in queueSourceUIDTDTableValues)
                {
                    QueryResultModule objQueryResultModule = new QueryResultModule();

                    objQueryResultModule._ResultValue1 = objUIDTDTableValue._sTD001Value;
                    objQueryResultModule._ResultValue2 = objUIDTDTableValue._sTD002Value;
                    objQueryResultModule._ResultValue3 = objUIDTDTableValue._sTD003Value;
                    objQueryResultModule._ResultValue4 = objUIDTDTableValue._sTD004Value;
                    objQueryResultModule._ResultValue5 = objUIDTDTableValue._sTD005Value;
                    objQueryResultModule._ResultValue6 = objUIDTDTableValue._sTD006Value;
                    objQueryResultModule._ResultValue7 = objUIDTDTableValue._sTD007Value;
                    objQueryResultModule._ResultValue8 = objUIDTDTableValue._sTD008Value;

                    dicUIDTDQueryResultModules.Add(objQueryResultModule);
                }
                // If an exception stops the loop partway, the rows added so far stay in the
                // collection but the method returns false.
                bResult = true;
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
            return bResult;
        }

        #endregion  [End] 

        #region 其他额外操作  [Start] 

        /// <summary>
        /// 从表格查询条件转化成 用户结构体
        /// </summary>
        public static bool GetUIDTDQueryCondiction(ref ObservableCollection<QueryItemModule> dicUIDTDQueryItemModules, ref UIDTDTableValue objDstUIDTDTableValue)
        {
            // bResult becomes true only once at least one item has actually written a field.
            bool bResult = false;
            try
            {
                // With missing or empty input the destination is returned untouched, not reset.
                if (objDstUIDTDTableValue == null || dicUIDTDQueryItemModules == null || dicUIDTDQueryItemModules.Count <= 0)
                {
                    return bResult;
                }
                // Resetting first ensures that columns with no usable item end up empty instead of
                // keeping values from an earlier query.
                objDstUIDTDTableValue.ResetAllDatasToEmpty();

                string sTableName = string.Empty;
                string sItemName = string.Empty;
                string sItemValue = string.Empty;
                foreach (QueryItemModule objQueryItemModule in dicUIDTDQueryItemModules)
                {
                    // The per-item try lets the loop go on with the remaining items when one item
                    // throws.
                    try
                    {
                        sTableName = objQueryItemModule._TableName;
                        sItemName = objQueryItemModule._ItemName;
                        sItemValue = objQueryItemModule._ItemValue;
                        if (StringHelper.IsEmpty(ref sTableName))
                        {
                            continue;
                        }
                        if (StringHelper.IsEmpty(ref sItemValue))
                        {
                            continue;
                        }

                        // Every ordinary space is removed, including inner ones, so "AB 12"
                        // becomes "AB12"; tabs and other whitespace are kept.
                        if (sItemValue.Contains(" "))
                        {
                            sItemValue = sItemValue.Replace(" ", "");
                        }

                        // Checked again because a value made only of spaces becomes empty after
                        // the removal above.
                        if (StringHelper.IsEmpty(ref sItemValue))
                        {
                            continue;
                        }

                        // The key comparison is ordinal and case-sensitive, so "td001" matches
                        // nothing. When two items share a key, the later one overwrites the
                        // earlier value.
                        if (sTableName == UIDTDTableValue._sTD001)
                        {
                            objDstUIDTDTableValue._sTD001Value = sItemValue;
                        }
                        else if (sTableName == UIDTDTableValue._sTD002)
                        {
                            objDstUIDTDTableValue._sTD002Value = sItemValue;
                        }
                        else if (sTableName == UIDTDTableValue._sTD003)
                        {
                            objDstUIDTDTableValue._sTD003Value = sItemValue;
                        }
                        else if (sTableName == UIDTDTableValue._sTD004)
                        {
                            objDstUIDTDTableValue._sTD004Value = sItemValue;
                        }
                        else if (sTableName == UIDTDTableValue._sTD005)
                        {
                            objDstUIDTDTableValue._sTD005Value = sItemValue;
                        }
                        else if (sTableName == UIDTDTableValue._sTD006)
                        {
                            objDstUIDTDTableValue._sTD006Value = sItemValue;
                        }
                        else if (sTableName == UIDTDTableValue._sTD007)
                        {
                            objDstUIDTDTableValue._sTD007Value = sItemValue;
                        }
                        else if (sTableName == UIDTDTableValue._sTD008)
                        {
                            objDstUIDTDTableValue._sTD008Value = sItemValue;
                        }
                        else
                        {
                            // An unknown key is skipped before bResult is set, so it never counts
                            // as a set condition.
                            continue;
                        }
                        bResult = true;
                    }
                    catch (Exception err)
                    {
                        ExceptionHelper.ExceptionParser(false, ref err, true);
                    }
                }
            }
            catch (Exception err)
            {
                // The outer catch keeps whatever bResult was set before the failure; any fields
                // already written stay in the destination.
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
            return bResult;
        }
        #endregion
    }
}

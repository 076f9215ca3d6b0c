/*
 * Holds one row of the UIDTA table as thirty string columns, TA001 to TA030, each serialized by
 * Newtonsoft.Json under its column code, and moves such rows between the query form, the query
 * results and the screen. The Init methods fill a bound collection with items that pair a column
 * code with its label. GetUIDTAQueryCondiction reads the values typed into those items back into a
 * blank row that serves as the query filter. Results arrive as a ConcurrentQueue of rows and are
 * turned either into flat thirty-value display rows, or into rows matched against merchant device
 * data by a brand-and-model key, with per-model counts. Every method catches its own exceptions
 * and logs them through ExceptionHelper, then signals failure by returning false or by stopping
 * with its output partly filled.
 */
namespace WeltaRia.FactoryTable {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using CynoNia.Model.Log;
    using CynoNia.Model.Others;
    using CynoNia.Model.WinApi;
    using CynoNia.Model.Wins;
    using WeltaRia.Defines;
    using Newtonsoft.Json;

    /// @file     UIDTATableValue.cs
    /// @date     2021/09/12
    /// @version  0.1
    /// @brief    烧管理工具数据实体类
    public class UIDTATableValue {
        /// 
        /// 烧录管理数据库表名称定义
        /// 
        public static string _sTableName = "UIDTA";

        //TA001：SN号                          TA001
        //TA002：MAC地址                       TA002
        //TA003：DDNS用户名                    TA003
        //TA004：DDNS密码                      TA004
        //TA005：UID                           TA005
        //TA006：二维码信息                    TA006
        //TA007：工单号                        TA007
        //TA008：DDNS域名                      TA008
        //TA009：机型                          TA009
        //TA010：预留字段                      TA010
        //TA011：贴纸烧录状态                  TA011
        //TA012：操作时间                      TA012
        //TA013：UID是国外还是国内             TA013
        //TA014：PC的MAC地址                   TA014
        //TA015：License信息                   TA015
        //TA016                                TA016
        //TA017                                TA017
        //TA018                                TA018
        //TA019                                TA019
        //TA020：UUid                          TA020
        //TA021                                TA021
        //TA022                                TA022
        //TA023                                TA023
        //TA024                                TA024
        //TA025                                TA025
        //TA026                                TA026
        //TA027                                TA027
        //TA028                                TA028
        //TA029                                TA029
        //TA030                                TA030

        /// 
        /// 烧录管理工具表列数
        /// 
        public const int _nColumnNums                                               = 20;

        #region 烧录管理工具表标记
        /// <summary>
        /// Each column code is used three ways: as the JSON property name on the matching value
        /// property, as the _TableName of the query items built by the Init methods, and as the
        /// string GetUIDTAQueryCondiction compares against to choose which property receives a
        /// typed value. The paired Mark string becomes the item's _ItemName. Renaming a code
        /// therefore changes the serialized name and the query matching together.
        /// </summary>
        public const string _sTA001                                                 = "TA001";
        public const string _sTA001Mark                                             = "TA001：SN号";

        public const string _sTA002                                                 = "TA002";
        public const string _sTA002Mark                                             = "TA002：MAC地址";

        public const string _sTA003                                                 = "TA003";
        public const string _sTA003Mark                                             = "TA003：DDNS用户名";

        public const string _sTA004                                                 = "TA004";
        public const string _sTA004Mark                                             = "TA004：DDNS密码";

        public const string _sTA005                                                 = "TA005";
        public const string _sTA005Mark                                             = "TA005：UID";

        public const string _sTA006                                                 = "TA006";
        public const string _sTA006Mark                                             = "TA006：二维码信息";
        
        public const string _sTA007                                                 = "TA007";
        public const string _sTA007Mark                                             = "TA007：工单号";

        public const string _sTA008                                                 = "TA008";
        public const string _sTA008Mark                                             = "TA008：DDNS域名";

        public const string _sTA009                                                 = "TA009";
        public const string _sTA009Mark                                             = "TA009：机型";

        public const string _sTA010                                                 = "TA010";
        public const string _sTA010Mark                                             = "TA010预留字段";

        public const string _sTA011                                                 = "TA011";
        public const string _sTA011Mark                                             = "TA011：贴纸烧录状态";

        public const string _sTA012                                                 = "TA012";
        public const string _sTA012Mark                                             = "TA012：操作时间";

        public const string _sTA013                                                 = "TA013";
        public const string _sTA013Mark                                             = "TA013：UID是国外还是国内";

        public const string _sTA014                                                 = "TA014";
        public const string _sTA014Mark                                             = "TA014：PC的MAC地址";

        public const string _sTA015                                                 = "TA015";
        public const string _sTA015Mark                                             = "TA015：License信息";

        /// <summary>
        /// From TA016 onward most columns have no descriptive label, so their Mark is just the bare
        /// code, and that bare code is what the full item list carries as _ItemName.
        /// </summary>
        public const string _sTA016                                                 = "TA016";
        public const string _sTA016Mark                                             = "TA016";

        public const string _sTA017                                                 = "TA017";
        public const string _sTA017Mark                                             = "TA017";

        public const string _sTA018                                                 = "TA018";
        public const string _sTA018Mark                                             = "TA018";

        public const string _sTA019                                                 = "TA019";
        public const string _sTA019Mark                                             = "TA019";

        public const string _sTA020                                                 = "TA020";
        public const string _sTA020Mark                                             = "TA020：UUid";

        public const string _sTA021                                                 = "TA021";
        public const string _sTA021Mark                                             = "TA021";

        public const string _sTA022                                                 = "TA022";
        public const string _sTA022Mark                                             = "TA022";

        public const string _sTA023                                                 = "TA023";
        public const string _sTA023Mark                                             = "TA023";

        public const string _sTA024                                                 = "TA024";
        public const string _sTA024Mark                                             = "TA024";

        public const string _sTA025                                                 = "TA025";
        public const string _sTA025Mark                                             = "TA025";

        public const string _sTA026                                                 = "TA026";
        public const string _sTA026Mark                                             = "TA026";
        
        public const string _sTA027                                                 = "TA027";
        public const string _sTA027Mark                                             = "TA027";

        public const string _sTA028                                                 = "TA028";
        public const string _sTA028Mark                                             = "TA028";

        public const string _sTA029                                                 = "TA029";
        public const string _sTA029Mark                                             = "TA029";

        public const string _sTA030                                                 = "TA030";
        public const string _sTA030Mark                                             = "TA030";
        #endregion 烧录管理工具表标记

        /// 
        /// SN号
        /// 
        [JsonProperty(_sTA001)]
        public string _sTA001Value { get; set; }
        /// 
        /// MAC地址
        /// 
        [JsonProperty(_sTA002)]
        public string _sTA002Value { get; set; }
        /// 
        /// DDNS用户名
        /// 
        [JsonProperty(_sTA003)]
        public string _sTA003Value { get; set; }
        /// 
        /// DDNS密码
        /// 
        [JsonProperty(_sTA004)]
        public string _sTA004Value { get; set; }
        /// 
        /// UID
        /// 
        [JsonProperty(_sTA005)]
        public string _sTA005Value { get; set; }

        /// 
        /// 二维码信息
        /// 
        [JsonProperty(_sTA006)]
        public string _sTA006Value { get; set; }
        /// 
        /// 工单号
        /// 
        [JsonProperty(_sTA007)]
        public string _sTA007Value { get; set; }
        /// 
        /// DDNS域名
        /// 
        [JsonProperty(_sTA008)]
        public string _sTA008Value { get; set; }
        /// 
        /// 机型
        /// 
        [JsonProperty(_sTA009)]
        public string _sTA009Value { get; set; }
        /// 
        /// 预留字段
        /// 
        [JsonProperty(_sTA010)]
        public string _sTA010Value { get; set; }

        /// 
        /// 贴纸烧录状态
        /// 
        [JsonProperty(_sTA011)]
        public string _sTA011Value { get; set; }
        /// 
        /// 操作时间
        /// 
        [JsonProperty(_sTA012)]
        public string _sTA012Value { get; set; }
        /// 
        /// UID是国外还是国内
        /// 
        [JsonProperty(_sTA013)]
        public string _sTA013Value { get; set; }
        /// 
        /// PC的MAC地址
        /// 
        [JsonProperty(_sTA014)]
        public string _sTA014Value { get; set; }
        /// 
        /// License信息
        /// 
        [JsonProperty(_sTA015)]
        public string _sTA015Value { get; set; }

        /// <summary>
        /// These unlabelled columns still take part in the full copy, the reset, query-condition
        /// mapping and the flat result display. TA018 is also read as the brand half of the
        /// brand-and-model key when rows are matched against merchant devices.
        /// </summary>
        [JsonProperty(_sTA016)]
        public string _sTA016Value { get; set; }
        [JsonProperty(_sTA017)]
        public string _sTA017Value { get; set; }
        [JsonProperty(_sTA018)]
        public string _sTA018Value { get; set; }
        [JsonProperty(_sTA019)]
        public string _sTA019Value { get; set; }
        /// 
        /// UUid
        /// 
        [JsonProperty(_sTA020)]
        public string _sTA020Value { get; set; }
        [JsonProperty(_sTA021)]
        public string _sTA021Value { get; set; }
        [JsonProperty(_sTA022)]
        public string _sTA022Value { get; set; }

        [JsonProperty(_sTA023)]
        public string _sTA023Value { get; set; }
        [JsonProperty(_sTA024)]
        public string _sTA024Value { get; set; }

        /// <summary>
        /// TA026 is written by CopyDatas from the other table's row as a small bit-flag number,
        /// described at that method.
        /// </summary>
        [JsonProperty(_sTA025)]
        public string _sTA025Value { get; set; }
        [JsonProperty(_sTA026)]
        public string _sTA026Value { get; set; }

        [JsonProperty(_sTA027)]
        public string _sTA027Value { get; set; }
        /// <summary>
        /// TA028 receives the other table's _sIV003Value in CopyDatas, not a value of the same
        /// column name.
        /// </summary>
        [JsonProperty(_sTA028)]
        public string _sTA028Value { get; set; }

        [JsonProperty(_sTA029)]
        public string _sTA029Value { get; set; }
        [JsonProperty(_sTA030)]
        public string _sTA030Value { get; set; }

        /// 
        /// 检查传进来的实例是否含有内部数据
        /// 
        /// 
        /// 
        internal static bool CheckIfDependInstanceHasValue(ref UIDTATableValue objQueryDepends) {
            // Returns true when at least one of SN (TA001), MAC (TA002), UID (TA005) or UUid
            // (TA020) is non-empty. Every other column is ignored. For example, a row with only
            // TA020 set passes, while a row with only the work order TA007 set fails. A null
            // instance, or an exception while reading, yields false. The instance is taken by ref
            // but is never reassigned.
            bool bRet = false;
            try {

                //检查传进来的实例是否为空
                if (objQueryDepends == null) {
                    return bRet;
                }

                // Each flag is true when the column checked just below it is empty.
                bool bSnEmpty = false;
                bool bMacEmpty = false;
                bool bUidEmpty = false;
                bool bUUidEmpty = false;

                //先检查SN
                string sValue = objQueryDepends._sTA001Value;
                // The same local is reused for each column because StringHelper.IsEmpty takes its
                // argument by ref, so a property cannot be passed to it directly.
                if (StringHelper.IsEmpty(ref sValue)) {
                    bSnEmpty = true;
                }

                //再检查MAC
                sValue = objQueryDepends._sTA002Value;
                if (StringHelper.IsEmpty(ref sValue)) {
                    bMacEmpty = true;
                }

                //检查UID
                sValue = objQueryDepends._sTA005Value;
                if (StringHelper.IsEmpty(ref sValue)) {
                    bUidEmpty = true;
                }

                //检查UUid
                sValue = objQueryDepends._sTA020Value;
                if (StringHelper.IsEmpty(ref sValue)) {
                    bUUidEmpty = true;
                }
                    
                //如果都为空, 则报错并返回
                if (bSnEmpty && bMacEmpty && bUidEmpty && bUUidEmpty) {
                    // Only the case where all four identifiers are empty fails. Any single
                    // non-empty one is enough, and nothing here requires two of them to be present
                    // together or to agree with each other.
                    return bRet;
                }

                //检查通过, 返回成功
                bRet = true;
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }

        internal static bool CheckIfInsertDependInstanceCanProceed(in UIDTATableValue objQueryDepends) {
            // This insert check is stricter on one column and looser on the rest. Only a non-empty
            // SN (TA001) lets an insert proceed, and MAC, UID and UUid play no part. A row with
            // MAC and UID but no SN returns false here, even though CheckIfDependInstanceHasValue
            // returns true for it.
            bool bRet = false;
            try {

                //检查传进来的实例是否为空
                if (objQueryDepends == null) {
                    return bRet;
                }

                bool bSnEmpty = false;

                //先检查SN
                string sSnValue = objQueryDepends._sTA001Value;
                if (StringHelper.IsEmpty(ref sSnValue)) {
                    bSnEmpty = true;
                }

                // An empty SN is the only failing case once the instance is non-null, so this flag
                // alone decides the result.
                if (bSnEmpty) {
                    return bRet;
                }

                //检查通过, 返回成功
                bRet = true;
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
         
        /// 
        /// 重置本实例数据集
        /// 
        /// 
        public void ResetAllDatasToEmpty() {
            // Every column is set to string.Empty rather than null, so after a reset each property
            // holds a non-null empty string. GetUIDTAQueryCondiction calls this first so that
            // column values from an earlier filter do not linger in the new one.
            try {
                _sTA001Value = string.Empty;
                _sTA002Value = string.Empty;
                _sTA003Value = string.Empty;
                _sTA004Value = string.Empty;
                _sTA005Value = string.Empty;
                _sTA006Value = string.Empty;
                _sTA007Value = string.Empty;
                _sTA008Value = string.Empty;
                _sTA009Value = string.Empty;
                _sTA010Value = string.Empty;
                _sTA011Value = string.Empty;
                _sTA012Value = string.Empty;
                _sTA013Value = string.Empty;
                _sTA014Value = string.Empty;
                _sTA015Value = string.Empty;
                _sTA016Value = string.Empty;
                _sTA017Value = string.Empty;
                _sTA018Value = string.Empty;
                _sTA019Value = string.Empty;
                _sTA020Value = string.Empty;
                _sTA021Value = string.Empty;
                _sTA022Value = string.Empty;
                _sTA023Value = string.Empty;
                _sTA024Value = string.Empty;
                _sTA025Value = string.Empty;
                _sTA026Value = string.Empty;
                _sTA027Value = string.Empty;
                _sTA028Value = string.Empty;
                _sTA029Value = string.Empty;
                _sTA030Value = string.Empty;
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// 
        /// Copy 复制本类的所有数据
        /// 
        /// 
        public void CopyDatas(ref IVYTATableValue objInputIVYTATableValue) {
            // Copies only seven columns from the other table's row. SN, MAC, UID, TA007 and TA009
            // go across by matching name; the source's _sIV001Value goes into TA010 and its
            // _sIV003Value into TA028. All other columns keep whatever this instance already held,
            // which is why TA011 below is read from this instance. A null source throws at the
            // first read; the exception is logged and this instance is left unchanged.
            try {
                _sTA001Value = objInputIVYTATableValue._sTA001Value;
                _sTA002Value = objInputIVYTATableValue._sTA002Value;
                _sTA005Value = objInputIVYTATableValue._sTA005Value;
                _sTA007Value = objInputIVYTATableValue._sTA007Value;
                _sTA009Value = objInputIVYTATableValue._sTA009Value;
                _sTA010Value = objInputIVYTATableValue._sIV001Value;
                _sTA028Value = objInputIVYTATableValue._sIV003Value;

                //烧录状态检查
                string sBurnState = this._sTA011Value;
                // A burn state already present on this instance is kept. Only an empty one is set
                // to "0", so copying into a fresh or reset row leaves TA011 as "0".
                if (StringHelper.IsEmpty(ref sBurnState)) {
                    _sTA011Value = "0";
                }

                /*
                 * TA026解析：
                 * 0X00：UID，MAC不匹配
                 * 0x01：只包含UID
                 * 0x02：只包含MAC
                 * 0x03：UID，MAC都包含
                 * 
                 */
                int nTableSourceForQuery = 0x00;

                //先检查MAC
                if (TextCommonValidationRule.CheckMacRegex(false, this._sTA002Value, string.Empty, 12)) {
                    // Bit 0x02 is set from the MAC that was just copied into TA002, so the check
                    // effectively runs on the source's value. The check is done by CheckMacRegex
                    // with the arguments shown, and a MAC it rejects leaves the bit clear.
                    nTableSourceForQuery |= 0x02;
                }

                //UID是以后才开始引入， 其他为了能及时检查MAC, 所以加入此机制
                //再检查UID
                if (StringHelper.GenSNFromUid(_sTA005Value, out string UIDPrefix_Or_MAC)
                    && TextCommonValidationRule.CheckUIDRegex(UIDPrefix_Or_MAC, 0, 0, false)) {
                        
                    // Bit 0x01 needs two steps to succeed. GenSNFromUid must return true for
                    // TA005, and the value it outputs must then pass CheckUIDRegex. If
                    // GenSNFromUid returns false, the && stops before CheckUIDRegex is called.
                    nTableSourceForQuery |= 0x01;
                    
                }

                // TA026 is overwritten on every call that reaches this line, including with "0"
                // when neither check passes. Example: a passing MAC and a failing UID give 0x00 |
                // 0x02 = 2, stored as "2"; both passing give 0x03, stored as "3". ToString writes
                // the plain decimal number, not a hex literal.
                _sTA026Value = nTableSourceForQuery.ToString();
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// 
        /// Copy 复制本类的所有数据
        /// 
        /// 
        public void CopyDatas(ref UIDTATableValue objInputUIDTATableValue) {
            try {
                // Copies all thirty columns from another row of the same type. Strings are
                // immutable, so sharing the references is enough: a later assignment to either
                // row's property replaces that row's reference and does not change the other row.
                // A null source throws at the first read and leaves this instance unchanged.
                _sTA001Value = objInputUIDTATableValue._sTA001Value;
                _sTA002Value = objInputUIDTATableValue._sTA002Value;
                _sTA003Value = objInputUIDTATableValue._sTA003Value;
                _sTA004Value = objInputUIDTATableValue._sTA004Value;
                _sTA005Value = objInputUIDTATableValue._sTA005Value;
                _sTA006Value = objInputUIDTATableValue._sTA006Value;
                _sTA007Value = objInputUIDTATableValue._sTA007Value;
                _sTA008Value = objInputUIDTATableValue._sTA008Value;
                _sTA009Value = objInputUIDTATableValue._sTA009Value;
                _sTA010Value = objInputUIDTATableValue._sTA010Value;
                _sTA011Value = objInputUIDTATableValue._sTA011Value;
                _sTA012Value = objInputUIDTATableValue._sTA012Value;
                _sTA013Value = objInputUIDTATableValue._sTA013Value;
                _sTA014Value = objInputUIDTATableValue._sTA014Value;
                _sTA015Value = objInputUIDTATableValue._sTA015Value;
                _sTA016Value = objInputUIDTATableValue._sTA016Value;
                _sTA017Value = objInputUIDTATableValue._sTA017Value;
                _sTA018Value = objInputUIDTATableValue._sTA018Value;
                _sTA019Value = objInputUIDTATableValue._sTA019Value;
                _sTA020Value = objInputUIDTATableValue._sTA020Value;
                _sTA021Value = objInputUIDTATableValue._sTA021Value;
                _sTA022Value = objInputUIDTATableValue._sTA022Value;
                _sTA023Value = objInputUIDTATableValue._sTA023Value;
                _sTA024Value = objInputUIDTATableValue._sTA024Value;
                _sTA025Value = objInputUIDTATableValue._sTA025Value;
                _sTA026Value = objInputUIDTATableValue._sTA026Value;
                _sTA027Value = objInputUIDTATableValue._sTA027Value;
                _sTA028Value = objInputUIDTATableValue._sTA028Value;
                _sTA029Value = objInputUIDTATableValue._sTA029Value;
                _sTA030Value = objInputUIDTATableValue._sTA030Value;
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// 
        /// 初始化简化的UI上下文, 用于烧录管理工具，贴纸烧录查询和查看
        /// 
        /// 需要初始化的上下文
        public static void InitUIDTADataContextWithLessParam(ref ObservableCollection<QueryItemModule> dicUIDTAQueryItemModules) {
            try {
                // A null collection is returned as is. The method takes the collection by ref, but
                // it never creates one for the caller.
                if (dicUIDTAQueryItemModules == null) {
                    return;
                }
                // Clear runs first, so repeated calls do not stack duplicates. The list is rebuilt
                // with just three items, in the order machine model (TA009), work order (TA007),
                // sticker burn state (TA011). Because the collection is an ObservableCollection,
                // the Clear and each Add raise change notifications to any bound view.
                dicUIDTAQueryItemModules.Clear();
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA009, _ItemName = _sTA009Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA007, _ItemName = _sTA007Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA011, _ItemName = _sTA011Mark });

            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// 
        /// 初始化UI上下文, 用于烧录管理工具，贴纸烧录查询和查看
        /// 
        /// 需要初始化的上下文
        public static void InitUIDTADataContext(ref ObservableCollection<QueryItemModule> dicUIDTAQueryItemModules) {
            try {
                if (dicUIDTAQueryItemModules == null) {
                    return;
                }
                // The full list has one item per column, TA001 through TA030 in order, thirty in
                // all. Each item carries the column code as _TableName and the Mark as _ItemName,
                // and _ItemValue is not set here. GetUIDTAQueryCondiction later reads these same
                // items back, so a column left out of this list cannot be filtered on from it.
                dicUIDTAQueryItemModules.Clear();
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA001, _ItemName = _sTA001Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA002, _ItemName = _sTA002Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA003, _ItemName = _sTA003Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA004, _ItemName = _sTA004Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA005, _ItemName = _sTA005Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA006, _ItemName = _sTA006Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA007, _ItemName = _sTA007Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA008, _ItemName = _sTA008Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA009, _ItemName = _sTA009Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA010, _ItemName = _sTA010Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA011, _ItemName = _sTA011Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA012, _ItemName = _sTA012Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA013, _ItemName = _sTA013Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA014, _ItemName = _sTA014Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA015, _ItemName = _sTA015Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA016, _ItemName = _sTA016Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA017, _ItemName = _sTA017Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA018, _ItemName = _sTA018Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA019, _ItemName = _sTA019Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA020, _ItemName = _sTA020Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA021, _ItemName = _sTA021Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA022, _ItemName = _sTA022Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA023, _ItemName = _sTA023Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA024, _ItemName = _sTA024Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA025, _ItemName = _sTA025Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA026, _ItemName = _sTA026Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA027, _ItemName = _sTA027Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA028, _ItemName = _sTA028Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA029, _ItemName = _sTA029Mark });
                dicUIDTAQueryItemModules.Add(new QueryItemModule { _TableName = _sTA030, _ItemName = _sTA030Mark });
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// 
        /// 从uidta sn机型信息转换成ivyiot设备名称等信息匹配数据集
        /// 
        /// Torrobex 数据集1
        /// uidta 数据集2
        /// uidta to torrobex mapper数据集
        /// 
        /// 
        public static bool ParaseUIDTAToTorroBexQueryResults(in ConcurrentDictionary<string, TorroBexMerchantInfos> dicTorroBexMerchantInfos,
                                            ref ConcurrentQueue<UIDTATableValue> queueSourceUIDTATableValues,
                                            ref ObservableCollection<UIDTAToTorroBexValues> dicUIDTAQueryResultModules,
                                            ref ObservableCollection<QueryItemModule> dicQueryNumsGroupbyDeviceIOTModalMepKey)
        {

            // Produces two outputs from the queried rows. The first has one display row per source
            // row, enriched with the merchant device whose brand-and-model key matches. The second
            // has one count item per distinct key, plus a final total. The merchant data is first
            // flattened into a key-to-device map; then each row is looked up, added and counted;
            // finally the counts are turned into items. Returns true only after both outputs have
            // been rebuilt.
            bool bRet = false;
            try {
                // A null or empty source queue, or a null output collection, returns false before
                // anything is cleared, so in those cases both outputs keep their previous
                // contents.
                if ((queueSourceUIDTATableValues == null) || (queueSourceUIDTATableValues.Count <= 0)) {
                    return bRet;
                }

                if ((dicUIDTAQueryResultModules == null) || (dicQueryNumsGroupbyDeviceIOTModalMepKey == null)) {
                    return bRet;
                }
                // Both outputs are cleared only after all the checks above pass, and from here on
                // they are refilled from scratch.
                dicUIDTAQueryResultModules.Clear();
                dicQueryNumsGroupbyDeviceIOTModalMepKey.Clear();

                //按品牌，和机型组合key
                Dictionary<string, TorroBexDeviceInfos> dicBrand_ModelMapKey_vs_TORROBEX_Dev = new Dictionary<string, TorroBexDeviceInfos>();

                //第一步: 先组织设备品牌和机型的Key
                foreach (var pairBrands in dicTorroBexMerchantInfos) {
                    // Merchant entries whose value is null are skipped, so they contribute no
                    // devices to the map.
                    if (pairBrands.Value == null) {
                        continue;
                    }
                    foreach (var Dev in pairBrands.Value.DeviceInfos) {

                        //第一步: 先按厂商型号作为key
                        string MerchantModalKey = TorroBexDeviceInfos.GetDeviceIOTModalMapKey(Dev.DeviceBrand, Dev.DeviceModal);
                        // When two devices produce the same key, the first one met is kept and
                        // later ones are ignored. Which device a row maps to can therefore depend
                        // on the enumeration order of the merchant dictionary, and a
                        // ConcurrentDictionary does not guarantee that order.
                        if (!dicBrand_ModelMapKey_vs_TORROBEX_Dev.ContainsKey(MerchantModalKey)) {
                            dicBrand_ModelMapKey_vs_TORROBEX_Dev.Add(MerchantModalKey, Dev);
                        }
                    }
                }

                //第二步：按机型进行分组
                Dictionary<string, int> dicBrand_ModelMapKey_vs_QueryNums = new Dictionary<string, int>();

                //第三步：根据查询结果, 获取相应品牌id和名称管理SN机型, 最终获得一个
                foreach (var pair in queueSourceUIDTATableValues) {

                    // Each row has its own try, so a row that throws is logged and skipped without
                    // stopping the rest. For instance, a row whose TA005 is null throws at IndexOf
                    // inside the initializer. It is then neither added nor counted, and so it also
                    // drops out of the total.
                    try {
                        //第三步: 获取品牌映射关系数据
                        TorroBexDeviceInfos MappedTORROBEXDevice = null;
                        // The row's key is built from TA018 as the brand part and TA009 as the
                        // model part, in the same argument order used for the merchant devices
                        // above. A row maps only when both parts yield the same key as some
                        // device.
                        string CurrentMerchantModalKey = TorroBexDeviceInfos.GetDeviceIOTModalMapKey(pair._sTA018Value, pair._sTA009Value);
                        if (dicBrand_ModelMapKey_vs_TORROBEX_Dev.ContainsKey(CurrentMerchantModalKey)) {
                            MappedTORROBEXDevice = dicBrand_ModelMapKey_vs_TORROBEX_Dev[CurrentMerchantModalKey];
                        }

                        //第四步：准备数据
                        UIDTAToTorroBexValues objUidtaTorroBex = new UIDTAToTorroBexValues {
                            _HasMapInTorroBexMerchant = (MappedTORROBEXDevice != null) ? true : false,
                            _sIV018 = MappedTORROBEXDevice == null ? "" : MappedTORROBEXDevice.Merchant,
                            _sIV009 = MappedTORROBEXDevice == null ? "" : MappedTORROBEXDevice.DeviceIOTModal,
                            _sDevName = MappedTORROBEXDevice == null ? "" : MappedTORROBEXDevice.DeviceName,
                            _sTA018 = pair._sTA018Value,
                            _sTA009 = pair._sTA009Value,
                            _sTA013 = pair._sTA013Value,
                            _sTA011 = pair._sTA011Value,
                            _sTA012 = pair._sTA012Value,
                            _sTA005Ex = (pair._sTA005Value.IndexOf('@') == -1) ?  pair._sTA005Value : pair._sTA005Value.Substring(0, pair._sTA005Value.IndexOf('@')) 
                        };

                        // _sTA005Ex holds the UID cut at the first '@'. For example, "ABC123@xyz"
                        // becomes "ABC123", and a UID with no '@' is kept whole. Unmapped rows are
                        // still added, with _HasMapInTorroBexMerchant false and the merchant, IOT
                        // model and device name fields set to empty strings.
                        dicUIDTAQueryResultModules.Add(objUidtaTorroBex);

                        //计算查询数量
                        if (!dicBrand_ModelMapKey_vs_QueryNums.ContainsKey(CurrentMerchantModalKey)) {
                            // Counting uses the same key whether or not the row mapped, so
                            // unmapped models are counted too. Example: three rows with key K and
                            // one row with key L give K=3 and L=1.
                            dicBrand_ModelMapKey_vs_QueryNums.Add(CurrentMerchantModalKey, 1);
                        } else {
                            dicBrand_ModelMapKey_vs_QueryNums[CurrentMerchantModalKey]++;
                        }
                    } catch(Exception ex) {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                // The logged total is the number of rows actually added. It can be smaller than
                // the queue length when rows were skipped by exceptions.
                LogHelper.WriteLog($"UIDTA To TorroBex Query-Results总数:{dicUIDTAQueryResultModules.Count}");

                //第五步: 显示机型统计
                foreach (var pair in dicBrand_ModelMapKey_vs_QueryNums) {
                    string BrandMinusModel = pair.Key;
                    // The split recovers brand and model from the combined key. Only the model is
                    // used, as _ItemName, while the full key stays in _TableName. _IsBindedSource
                    // records whether that key has a device in the merchant map, so unmapped
                    // models stay visible in the counts but are marked as not bound.
                    TorroBexDeviceInfos.SplitDeviceIOTModalMapKey(BrandMinusModel, out string Brand, out string Model);
                    dicQueryNumsGroupbyDeviceIOTModalMepKey.Add(new QueryItemModule {
                        _TableName = BrandMinusModel,
                        _ItemName = Model,
                        _ItemValue = pair.Value.ToString(),
                        _IsBindedSource = dicBrand_ModelMapKey_vs_TORROBEX_Dev.ContainsKey(BrandMinusModel)? true:false
                    });
                }
                // A final item named "总数" carries the count of added rows and is always marked as
                // bound. With K=3 and L=1 from above, the list holds items for K and L in
                // dictionary enumeration order, followed by this total of 4.
                dicQueryNumsGroupbyDeviceIOTModalMepKey.Add(new QueryItemModule {
                    _TableName = "总数",
                    _ItemName = "总数",
                    _ItemValue = dicUIDTAQueryResultModules.Count.ToString(),
                    _IsBindedSource = true
                });
                bRet = true;
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }

        /// 
        /// 解析烧录管理工具查询结果
        /// 
        /// 查询数据源队列
        /// 解析后的数据源
        /// 
        public static bool ParaseUIDTAQueryResults(ref ConcurrentQueue<UIDTATableValue> queueSourceUIDTATableValues, ref ObservableCollection<QueryResultModule> dicUIDTAQueryResultModules) {
            // A null output returns false without touching anything.
            bool bRet = false;
            try {

                if (dicUIDTAQueryResultModules == null) {
                    return bRet;
                }
                // Unlike the merchant mapping above, this method clears the output before checking
                // the source. A null or empty queue therefore leaves the output emptied and
                // returns false.
                dicUIDTAQueryResultModules.Clear();

                if ((queueSourceUIDTATableValues == null) || (queueSourceUIDTATableValues.Count <= 0)) {
                    return bRet;
                }

                // Each row becomes one QueryResultModule whose _ResultValue1 to _ResultValue30
                // take TA001 to TA030 one-to-one, so display value n always shows column TAn. Rows
                // are added in the queue's enumeration order.
                foreach (var pair in queueSourceUIDTATableValues) {
                    QueryResultModule objUIDTAQrRules = new QueryResultModule {

                        _ResultValue1 = pair._sTA001Value,
                        _ResultValue2 = pair._sTA002Value,
                        _ResultValue3 = pair._sTA003Value,
                        _ResultValue4 = pair._sTA004Value,
                        _ResultValue5 = pair._sTA005Value,
                        _ResultValue6 = pair._sTA006Value,
                        _ResultValue7 = pair._sTA007Value,
                        _ResultValue8 = pair._sTA008Value,
                        _ResultValue9 = pair._sTA009Value,
                        _ResultValue10 = pair._sTA010Value,
                        _ResultValue11 = pair._sTA011Value,
                        _ResultValue12 = pair._sTA012Value,
                        _ResultValue13 = pair._sTA013Value,
                        _ResultValue14 = pair._sTA014Value,
                        _ResultValue15 = pair._sTA015Value,
                        _ResultValue16 = pair._sTA016Value,
                        _ResultValue17 = pair._sTA017Value,
                        _ResultValue18 = pair._sTA018Value,
                        _ResultValue19 = pair._sTA019Value,
                        _ResultValue20 = pair._sTA020Value,
                        _ResultValue21 = pair._sTA021Value,
                        _ResultValue22 = pair._sTA022Value,
                        _ResultValue23 = pair._sTA023Value,
                        _ResultValue24 = pair._sTA024Value,
                        _ResultValue25 = pair._sTA025Value,
                        _ResultValue26 = pair._sTA026Value,
                        _ResultValue27 = pair._sTA027Value,
                        _ResultValue28 = pair._sTA028Value,
                        _ResultValue29 = pair._sTA029Value,
                        _ResultValue30 = pair._sTA030Value
                    };

                    dicUIDTAQueryResultModules.Add(objUIDTAQrRules);
                }
                // Reaching this line means every queued row was added. Any exception instead exits
                // through the catch, which returns false and leaves the output partly filled.
                bRet = true;
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }

        /// 
        /// 检查并组织UIDTA查询参数
        /// 
        /// UIDTA查询项
        /// 包含UIDTA查询参数的实例
        public static bool GetUIDTAQueryCondiction(ref ObservableCollection<QueryItemModule> dicUIDTAQueryItemModules, ref UIDTATableValue objDstUIDTATableValue) {
            // Returns true when at least one item supplies a usable value for a known column. The
            // filled row then has those columns set and every other column empty. A false result
            // does not mean the row was left untouched: once the null checks pass, the row is
            // reset even if no item ends up being applied.
            bool bRet = false;
            try {

                //检查被查询的表类型是否正确
                if ((objDstUIDTATableValue == null) || (dicUIDTAQueryItemModules == null) || (dicUIDTAQueryItemModules.Count <= 0)) {
                    return bRet;
                }

                //清空所有数据
                objDstUIDTATableValue.ResetAllDatasToEmpty();

                //开始组织查询参数
                string sTableName = string.Empty;
                string sItemValue = string.Empty;

                // Items are applied in collection order, so if two items name the same column, the
                // later item's value wins.
                foreach (var pair in dicUIDTAQueryItemModules) {
                    try {

                        sTableName = pair._TableName;
                        sItemValue = pair._ItemValue;


                        // Items without a column code are skipped and do not affect the result.
                        if (StringHelper.IsEmpty(ref sTableName)) {
                            continue;
                        }

                        // Items without a typed value are skipped as well, so untouched fields in
                        // the form do not narrow the filter.
                        if (StringHelper.IsEmpty(ref sItemValue)) {
                            continue;
                        }

                        //去掉空格
                        if (sItemValue.Contains(" ")) {
                            // Every ordinary space is removed, including those inside the value,
                            // so " AB 12 " is stored as "AB12". Replace here handles only the
                            // space character; tabs and other whitespace stay as typed.
                            sItemValue = sItemValue.Replace(" ", "");
                        }

                        // A value made only of spaces becomes empty after the removal above, so it
                        // is checked again and skipped.
                        if (StringHelper.IsEmpty(ref sItemValue)) {
                            continue;
                        }

                        // Column codes are compared exactly and case-sensitively with ==, so
                        // "ta001" matches nothing. Example: an item with code TA007 and value " WO
                        // 01" ends with _sTA007Value set to "WO01".
                        if (sTableName == _sTA001) {
                            objDstUIDTATableValue._sTA001Value = sItemValue;
                        } else if (sTableName == _sTA002) {
                            objDstUIDTATableValue._sTA002Value = sItemValue;
                        } else if (sTableName == _sTA003) {
                            objDstUIDTATableValue._sTA003Value = sItemValue;
                        } else if (sTableName == _sTA004) {
                            objDstUIDTATableValue._sTA004Value = sItemValue;
                        } else if (sTableName == _sTA005) {
                            objDstUIDTATableValue._sTA005Value = sItemValue;
                        } else if (sTableName == _sTA006) {
                            objDstUIDTATableValue._sTA006Value = sItemValue;
                        } else if (sTableName == _sTA007) {
                            objDstUIDTATableValue._sTA007Value = sItemValue;
                        } else if (sTableName == _sTA008) {
                            objDstUIDTATableValue._sTA008Value = sItemValue;
                        } else if (sTableName == _sTA009) {
                            objDstUIDTATableValue._sTA009Value = sItemValue;
                        } else if (sTableName == _sTA010) {
                            objDstUIDTATableValue._sTA010Value = sItemValue;
                        } else if (sTableName == _sTA011) {
                            objDstUIDTATableValue._sTA011Value = sItemValue;
                        } else if (sTableName == _sTA012) {
                            objDstUIDTATableValue._sTA012Value = sItemValue;
                        } else if (sTableName == _sTA013) {
                            objDstUIDTATableValue._sTA013Value = sItemValue;
                        } else if (sTableName == _sTA014) {
                            objDstUIDTATableValue._sTA014Value = sItemValue;
                        } else if (sTableName == _sTA015) {
                            objDstUIDTATableValue._sTA015Value = sItemValue;
                        } else if (sTableName == _sTA016) {
                            objDstUIDTATableValue._sTA016Value = sItemValue;
                        } else if (sTableName == _sTA017) {
                            objDstUIDTATableValue._sTA017Value = sItemValue;
                        } else if (sTableName == _sTA018) {
                            objDstUIDTATableValue._sTA018Value = sItemValue;
                        } else if (sTableName == _sTA019) {
                            objDstUIDTATableValue._sTA019Value = sItemValue;
                        } else if (sTableName == _sTA020) {
                            objDstUIDTATableValue._sTA020Value = sItemValue;
                        } else if (sTableName == _sTA021) {
                            objDstUIDTATableValue._sTA021Value = sItemValue;
                        } else if (sTableName == _sTA022) {
                            objDstUIDTATableValue._sTA022Value = sItemValue;
                        } else if (sTableName == _sTA023) {
                            objDstUIDTATableValue._sTA023Value = sItemValue;
                        } else if (sTableName == _sTA024) {
                            objDstUIDTATableValue._sTA024Value = sItemValue;
                        } else if (sTableName == _sTA025) {
                            objDstUIDTATableValue._sTA025Value = sItemValue;
                        } else if (sTableName == _sTA026) {
                            objDstUIDTATableValue._sTA026Value = sItemValue;
                        } else if (sTableName == _sTA027) {
                            objDstUIDTATableValue._sTA027Value = sItemValue;
                        } else if (sTableName == _sTA028) {
                            objDstUIDTATableValue._sTA028Value = sItemValue;
                        } else if (sTableName == _sTA029) {
                            objDstUIDTATableValue._sTA029Value = sItemValue;
                        } else if (sTableName == _sTA030) {
                            objDstUIDTATableValue._sTA030Value = sItemValue;
                        } else {
                            // An unknown code is skipped with continue, which bypasses the bRet
                            // assignment below, so an unknown code on its own cannot make the
                            // method return true.
                            continue;
                        }
                        // Any single applied item is enough for a true result, and the flag is
                        // never set back to false within the loop.
                        bRet = true;
                    } catch (Exception ex) {
                        //记录异常
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            } catch (Exception ex) {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Returns TA005 after passing it through StringHelper.CutTheUidTail.
        /// ParaseUIDTAToTorroBexQueryResults instead cuts the UID at '@' inline, so the two results
        /// can differ depending on that helper's own rule.
        /// </summary>
        public string GetUid()
        {
            try
            {
                string UidNoTail = this._sTA005Value;
                // The starting value of UidNoTail does not survive this call. Because the argument
                // is an out parameter, CutTheUidTail must assign it before returning normally, so
                // the result is whatever that call writes.
                StringHelper.CutTheUidTail(this._sTA005Value, out UidNoTail);
                return UidNoTail;
            }
            catch (Exception ex)
            {
                //记录异常
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // Reached only when an exception was logged; callers then get an empty string instead
            // of a partial UID.
            return string.Empty;
        }
    }
}

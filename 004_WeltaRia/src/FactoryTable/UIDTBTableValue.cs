/*
 * Maps one record of a table whose columns are keyed TB001 to TB026 between JSON, query input rows
 * and result rows. UIDTBTableValue holds the twenty-six columns as string properties whose JSON
 * names come from the _sTB constants. Its static helpers link it to the UI collections:
 * InitUIDTBDataContext fills a QueryItemModule list with column codes and labels,
 * GetUIDTBQueryCondiction folds the values set in that list's _ItemValue back into a record, and
 * ParaseUIDTBQueryResults turns a queue of records into QueryResultModule rows. The _sTB code
 * strings are the shared key across all three steps, so a column's code must match in the JSON
 * attribute, the item's _TableName and the comparison chain. Each method catches its own
 * exceptions and hands them to ExceptionHelper.ExceptionParser instead of rethrowing them itself.
 */
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using WeltaRia.Defines;

using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;

using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Collection type for these records; it only fixes UIDTBTableValue as the element type of
    /// BaseTableValues and adds no members of its own.
    /// </summary>
    public class UIDTBTableValues : BaseTableValues<UIDTBTableValue>
    {
        public UIDTBTableValues()
        {

        }
    }

    /// <summary>
    /// One record: twenty-six string columns plus the code and label constants that name them. The
    /// properties start out null; ResetAllDatasToEmpty turns them into empty strings, and each
    /// CopyDatas overload overwrites all twenty-six at once.
    /// </summary>
    public class UIDTBTableValue
    {
        /// <summary>
        /// Each _sTB code is used three ways: as the JSON key of the matching property, as the
        /// _TableName of a query item, and as the value compared in GetUIDTBQueryCondiction.
        /// Renaming one therefore changes the serialized key and the matching together.
        /// </summary>
        public const string _sTB001 = "TB001";//SN号(注意区分 大小写)
        /// <summary>
        /// The Mark strings are only display labels, written into a query item's _ItemName by
        /// InitUIDTBDataContext; nothing in this class compares them.
        /// </summary>
        public const string _sTB001Mark = "TB001：SN号";

        public const string _sTB002 = "TB002";//地址
        public const string _sTB002Mark = "TB002：MAC地址";

        public const string _sTB003 = "TB003";
        public const string _sTB003Mark = "TB003：DDNS用户名";

        public const string _sTB004 = "TB004";
        public const string _sTB004Mark = "TB004：DDNS密码";

        public const string _sTB005 = "TB005";
        public const string _sTB005Mark = "TB005：UID";

        public const string _sTB006 = "TB006";
        public const string _sTB006Mark = "TB006：二维码信息";

        public const string _sTB007 = "TB007";
        public const string _sTB007Mark = "TB007：工单号";

        public const string _sTB008 = "TB008";
        public const string _sTB008Mark = "TB008：DDNS域名";

        public const string _sTB009 = "TB009";
        public const string _sTB009Mark = "TB009：机型";

        public const string _sTB010 = "TB010";
        public const string _sTB010Mark = "TB010预留字段";

        public const string _sTB011 = "TB011";
        public const string _sTB011Mark = "TB011：贴纸烧录状态";

        public const string _sTB012 = "TB012";
        public const string _sTB012Mark = "TB012：操作时间";

        public const string _sTB013 = "TB013";
        public const string _sTB013Mark = "TB013：UID是国外还是国内";

        public const string _sTB014 = "TB014";
        public const string _sTB014Mark = "TB014：PC的MAC地址";

        public const string _sTB015 = "TB015";
        public const string _sTB015Mark = "TB015：License信息";

        public const string _sTB016 = "TB016";
        /// <summary>
        /// From TB016 on, the label is just the code itself. InitUIDTBDataContext uses the code
        /// constant rather than the Mark for these rows, which gives the same text.
        /// </summary>
        public const string _sTB016Mark = "TB016";

        public const string _sTB017 = "TB017";
        public const string _sTB017Mark = "TB017";

        public const string _sTB018 = "TB018";
        public const string _sTB018Mark = "TB018";

        public const string _sTB019 = "TB019";
        public const string _sTB019Mark = "TB019";

        public const string _sTB020 = "TB020";
        public const string _sTB020Mark = "TB020";

        /*
         * 同样表结构里面新增几个字段。新项目全走简易测试站web测试流程时新增以下项：！！！！！
            测试时间、
            测试结果（生产模型序号）
         */

        public const string _sTB021 = "TB021";
        /// <summary>
        /// TB021 to TB026 take part in JSON, reset, copying and condition matching.
        /// InitUIDTBDataContext and ParaseUIDTBQueryResults only cover TB001 to TB020, so these
        /// columns get no default query row and no result column here.
        /// </summary>
        public const string _sTB021Mark = "TB021：测试时间";

        public const string _sTB022 = "TB022";
        public const string _sTB022Mark = "TB022：测试结果：生产模型序号";

        public const string _sTB023 = "TB023";
        public const string _sTB023Mark = "TB023";

        public const string _sTB024 = "TB024";
        public const string _sTB024Mark = "TB024";

        public const string _sTB025 = "TB025";
        public const string _sTB025Mark = "TB025";

        public const string _sTB026 = "TB026";
        public const string _sTB026Mark = "TB026";

        /// <summary>
        /// The JSON name comes from the constant, not from the property name, so _sTA001Value is
        /// read and written under the key TB001. When adding a column, keep the attribute, the
        /// constant, the reset, both copies and the comparison chain in step.
        /// </summary>
        [JsonProperty(_sTB001)]
        public string _sTA001Value { get; set; }

        [JsonProperty(_sTB002)]
        public string _sTA002Value { get; set; }

        [JsonProperty(_sTB003)]
        public string _sTA003Value { get; set; }

        [JsonProperty(_sTB004)]
        public string _sTA004Value { get; set; }

        [JsonProperty(_sTB005)]
        public string _sTA005Value { get; set; }

        [JsonProperty(_sTB006)]
        public string _sTA006Value { get; set; }

        [JsonProperty(_sTB007)]
        public string _sTA007Value { get; set; }

        [JsonProperty(_sTB008)]
        public string _sTA008Value { get; set; }

        [JsonProperty(_sTB009)]
        public string _sTA009Value { get; set; }

        [JsonProperty(_sTB010)]
        public string _sTA010Value { get; set; }

        [JsonProperty(_sTB011)]
        public string _sTA011Value { get; set; }

        [JsonProperty(_sTB012)]
        public string _sTA012Value { get; set; }

        [JsonProperty(_sTB013)]
        public string _sTA013Value { get; set; }

        [JsonProperty(_sTB014)]
        public string _sTA014Value { get; set; }

        [JsonProperty(_sTB015)]
        public string _sTA015Value { get; set; }

        [JsonProperty(_sTB016)]
        public string _sTA016Value { get; set; }

        [JsonProperty(_sTB017)]
        public string _sTA017Value { get; set; }

        [JsonProperty(_sTB018)]
        public string _sTA018Value { get; set; }

        [JsonProperty(_sTB019)]
        public string _sTA019Value { get; set; }

        [JsonProperty(_sTB020)]
        public string _sTA020Value { get; set; }

        /*
         * 同样表结构里面新增几个字段。新项目全走简易测试站web测试流程时新增以下项：！！！！！
            测试时间、
            测试结果（生产模型序号）
         */

        [JsonProperty(_sTB021)]
        public string _sTA021Value { get; set; }

        [JsonProperty(_sTB022)]
        public string _sTA022Value { get; set; }

        [JsonProperty(_sTB023)]
        public string _sTA023Value { get; set; }

        [JsonProperty(_sTB024)]
        public string _sTA024Value { get; set; }

        [JsonProperty(_sTB025)]
        public string _sTA025Value { get; set; }

        [JsonProperty(_sTB026)]
        public string _sTA026Value { get; set; }


        /// <summary>
        /// Sets all twenty-six columns to string.Empty rather than null, so any property can be
        /// read afterwards without a null check. GetUIDTBQueryCondiction calls this first, so
        /// columns not named by any query item end up empty instead of keeping values from an
        /// earlier query.
        /// </summary>
        public void ResetAllDatasToEmpty()
        {
            try
            {
                _sTA001Value                = string.Empty;
                _sTA002Value                = string.Empty;
                _sTA003Value                = string.Empty;
                _sTA004Value                = string.Empty;
                _sTA005Value                = string.Empty;
                _sTA006Value                = string.Empty;
                _sTA007Value                = string.Empty;
                _sTA008Value                = string.Empty;
                _sTA009Value                = string.Empty;
                _sTA010Value                = string.Empty;
                _sTA011Value                = string.Empty;
                _sTA012Value                = string.Empty;
                _sTA013Value                = string.Empty;
                _sTA014Value                = string.Empty;
                _sTA015Value                = string.Empty;
                _sTA016Value                = string.Empty;
                _sTA017Value                = string.Empty;
                _sTA018Value                = string.Empty;
                _sTA019Value                = string.Empty;
                _sTA020Value                = string.Empty;

                /*
         * 同样表结构里面新增几个字段。新项目全走简易测试站web测试流程时新增以下项：！！！！！
            测试时间、
            测试结果（生产模型序号）
         */
                _sTA021Value                = string.Empty;
                _sTA022Value                = string.Empty;
                _sTA023Value                = string.Empty;
                _sTA024Value                = string.Empty;
                _sTA025Value                = string.Empty;
                _sTA026Value                = string.Empty;
            }
            catch(Exception objExp)
            {
                // The exception goes to ExceptionHelper.ExceptionParser and is not rethrown by
                // this method, so the caller gets no return value or exception from it to signal a
                // failed reset.
                ExceptionHelper.ExceptionParser(false, ref objExp,true);
            }
        }

        /// <summary>
        /// Overwrites every column of this record with the source's value, so both records then
        /// refer to the same string instances. Because strings are immutable, a later assignment on
        /// either record does not affect the other. A null source throws on the first read, before
        /// any column changes, so this record stays as it was. The ref parameter is only read; the
        /// caller's reference is not replaced.
        /// </summary>
        public void CopyDatas(ref UIDTBTableValue objInputUIDTBTableValue)
        {
            try
            {
                _sTA001Value = objInputUIDTBTableValue._sTA001Value;
                _sTA002Value = objInputUIDTBTableValue._sTA002Value;
                _sTA003Value = objInputUIDTBTableValue._sTA003Value;
                _sTA004Value = objInputUIDTBTableValue._sTA004Value;
                _sTA005Value = objInputUIDTBTableValue._sTA005Value;
                _sTA006Value = objInputUIDTBTableValue._sTA006Value;
                _sTA007Value = objInputUIDTBTableValue._sTA007Value;
                _sTA008Value = objInputUIDTBTableValue._sTA008Value;
                _sTA009Value = objInputUIDTBTableValue._sTA009Value;
                _sTA010Value = objInputUIDTBTableValue._sTA010Value;
                _sTA011Value = objInputUIDTBTableValue._sTA011Value;
                _sTA012Value = objInputUIDTBTableValue._sTA012Value;
                _sTA013Value = objInputUIDTBTableValue._sTA013Value;
                _sTA014Value = objInputUIDTBTableValue._sTA014Value;
                _sTA015Value = objInputUIDTBTableValue._sTA015Value;
                _sTA016Value = objInputUIDTBTableValue._sTA016Value;
                _sTA017Value = objInputUIDTBTableValue._sTA017Value;
                _sTA018Value = objInputUIDTBTableValue._sTA018Value;
                _sTA019Value = objInputUIDTBTableValue._sTA019Value;
                _sTA020Value = objInputUIDTBTableValue._sTA020Value;
                /*
         * 同样表结构里面新增几个字段。新项目全走简易测试站web测试流程时新增以下项：！！！！！
            测试时间、
            测试结果（生产模型序号）
         */
                _sTA021Value = objInputUIDTBTableValue._sTA021Value;
                _sTA022Value = objInputUIDTBTableValue._sTA022Value;
                _sTA023Value = objInputUIDTBTableValue._sTA023Value;
                _sTA024Value = objInputUIDTBTableValue._sTA024Value;
                _sTA025Value = objInputUIDTBTableValue._sTA025Value;
                _sTA026Value = objInputUIDTBTableValue._sTA026Value;
            }
            catch(Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp,true);
            }
        }

        /// <summary>
        /// Same column-by-column copy, but from a UIDTATableValue, which has properties with the
        /// same _sTA names. Values move by position, so column N of that record lands in column N
        /// here, whatever codes either table uses for it.
        /// </summary>
        public void CopyDatas(ref UIDTATableValue objInputUIDTATableValue)
        {
            try
            {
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
                /*
         * 同样表结构里面新增几个字段。新项目全走简易测试站web测试流程时新增以下项：！！！！！
            测试时间、
            测试结果（生产模型序号）
         */
                _sTA021Value = objInputUIDTATableValue._sTA021Value;
                _sTA022Value = objInputUIDTATableValue._sTA022Value;
                _sTA023Value = objInputUIDTATableValue._sTA023Value;
                _sTA024Value = objInputUIDTATableValue._sTA024Value;
                _sTA025Value = objInputUIDTATableValue._sTA025Value;
                _sTA026Value = objInputUIDTATableValue._sTA026Value;
            }
            catch(Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp,true);
            }
        }

        /// <summary>
        /// Rebuilds the query item list in place with one row per column TB001 to TB020, in that
        /// order. Each row carries the code in _TableName and the label in _ItemName, while
        /// _ItemValue is left unset to be filled in later. Because the same ObservableCollection
        /// instance is cleared and refilled, its observers see a reset followed by twenty
        /// additions.
        /// </summary>
        public static void InitUIDTBDataContext(ref ObservableCollection<QueryItemModule> dicUIDTBQueryItemModules)
        {
            try
            {
                // A null list is left null; the method does not create one, even though the
                // parameter is passed by ref.
                if(dicUIDTBQueryItemModules == null)
                {
                    return;
                }

                dicUIDTBQueryItemModules.Clear();

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB001,
                    _ItemName = _sTB001Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB002,
                    _ItemName = _sTB002Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB003,
                    _ItemName = _sTB003Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB004,
                    _ItemName = _sTB004Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB005,
                    _ItemName = _sTB005Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB006,
                    _ItemName = _sTB006Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB007,
                    _ItemName = _sTB007Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB008,
                    _ItemName = _sTB008Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB009,
                    _ItemName = _sTB009Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB010,
                    _ItemName = _sTB010Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB011,
                    _ItemName = _sTB011Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB012,
                    _ItemName = _sTB012Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB013,
                    _ItemName = _sTB013Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB014,
                    _ItemName = _sTB014Mark,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB015,
                    _ItemName = _sTB015Mark,
                });

                // Rows TB016 to TB020 also use the code constant for _ItemName. Their Mark
                // constants hold the same text, so the label is unchanged.
                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB016,
                    _ItemName = _sTB016,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB017,
                    _ItemName = _sTB017,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB018,
                    _ItemName = _sTB018,
                });

                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB019,
                    _ItemName = _sTB019,
                });

                // The list stops at TB020, so twenty rows are added. No TB021 to TB026 row exists
                // for GetUIDTBQueryCondiction to match unless other code adds one.
                dicUIDTBQueryItemModules.Add(new QueryItemModule()
                {
                    _TableName = _sTB020,
                    _ItemName = _sTB020,
                });

            }
            catch(Exception objExp)
            {
                // An exception partway through leaves the list holding only the rows added before
                // it.
                ExceptionHelper.ExceptionParser(false, ref objExp,true);
            }
        }

        /// <summary>
        /// Converts each queued record into one QueryResultModule row, mapping column N to
        /// _ResultValueN for N from 1 to 20; columns 21 to 26 are not carried over. Returns true
        /// only when the queue held at least one record and the loop finished. The queue is
        /// enumerated, not dequeued, so its records remain in it afterwards.
        /// </summary>
        public static bool ParaseUIDTBQueryResults(ref ConcurrentQueue<UIDTBTableValue> queueSourceUIDTBTableValues
            ,ref ObservableCollection<QueryResultModule> dicUIDTBQueryResultModules)
        {
            bool bRet = false;

            try
            {
                // A null result collection leaves nothing to fill, so the method returns false
                // without reading the queue.
                if(dicUIDTBQueryResultModules == null)
                {
                    return bRet;
                }

                // The results are cleared before the queue is checked, so a null or empty queue
                // still removes the rows of an earlier call and returns false.
                dicUIDTBQueryResultModules.Clear();

                if(queueSourceUIDTBTableValues == null)
                {
                    return bRet;
                }

                if(queueSourceUIDTBTableValues.Count <= 0)
                {
                    return bRet;
                }

                // Enumerating a ConcurrentQueue walks a moment-in-time snapshot in FIFO order.
                // Records enqueued by another thread during the loop are not included, and
                // concurrent changes do not make the loop throw. Example: a queue holding three
                // records yields three rows in the order they were enqueued.
                foreach(var objItem in queueSourceUIDTBTableValues)
                {
                    // Each value is copied as the record holds it, and no reset happens here, so a
                    // null column stays null in the row.
                    QueryResultModule objQueryResultModule = new QueryResultModule()
                    {
                        _ResultValue1 = objItem._sTA001Value,
                        _ResultValue2 = objItem._sTA002Value,
                        _ResultValue3 = objItem._sTA003Value,
                        _ResultValue4 = objItem._sTA004Value,
                        _ResultValue5 = objItem._sTA005Value,
                        _ResultValue6 = objItem._sTA006Value,
                        _ResultValue7 = objItem._sTA007Value,
                        _ResultValue8 = objItem._sTA008Value,
                        _ResultValue9 = objItem._sTA009Value,
                        _ResultValue10 = objItem._sTA010Value,
                        _ResultValue11 = objItem._sTA011Value,
                        _ResultValue12 = objItem._sTA012Value,
                        _ResultValue13 = objItem._sTA013Value,
                        _ResultValue14 = objItem._sTA014Value,
                        _ResultValue15 = objItem._sTA015Value,
                        _ResultValue16 = objItem._sTA016Value,
                        _ResultValue17 = objItem._sTA017Value,
                        _ResultValue18 = objItem._sTA018Value,
                        _ResultValue19 = objItem._sTA019Value,
                        _ResultValue20 = objItem._sTA020Value,
                    };

                    dicUIDTBQueryResultModules.Add(objQueryResultModule);
                }

                // Reached only after every row was added. An exception inside the loop skips this
                // line, and the method returns false with a partial result list.
                bRet = true;
            }
            catch(Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp,true);
            }
            return bRet;
        }

        /// <summary>
        /// Builds a query condition record from the items' entered values. The destination is first
        /// reset to empty strings. Then each item whose _TableName matches a column code writes its
        /// _ItemValue, with spaces removed, into that column. Returns true when at least one column
        /// was written, and false when no item contributed a value or an input was missing.
        /// </summary>
        public static bool GetUIDTBQueryCondiction(ref ObservableCollection<QueryItemModule> dicUIDTBQueryItemModules
            ,ref UIDTBTableValue objDstUIDTBTableValue)
        {
            bool bRet = false;

            try
            {
                // A null destination, or a null or empty item list, returns false before the
                // reset, so the destination keeps whatever values it had.
                if(objDstUIDTBTableValue == null)
                {
                    return bRet;
                }

                if(dicUIDTBQueryItemModules == null)
                {
                    return bRet;
                }

                if(dicUIDTBQueryItemModules.Count <= 0)
                {
                    return bRet;
                }

                // From here on the destination has been reset even if no item matches, so a false
                // result can still leave every column empty.
                objDstUIDTBTableValue.ResetAllDatasToEmpty();

                string sTableItem = string.Empty;
                string sMarkItem = string.Empty;
                string sTableValue = string.Empty;

                // Items are processed in list order and each match overwrites its column, so if
                // two items share a code, the later item's value wins.
                foreach(var objItem in dicUIDTBQueryItemModules)
                {
                    // This per-item try lets a failure on one item be reported while the remaining
                    // items are still processed.
                    try
                    {
                        sTableItem = objItem._TableName;
                        sMarkItem = objItem._ItemName;
                        // _ItemName is read but plays no part in the matching; only the code and
                        // the value decide where a value goes.
                        sTableValue = objItem._ItemValue;

                        // Items that StringHelper.IsEmpty reports as having no code or no value
                        // are skipped, leaving that column as the reset left it.
                        if(StringHelper.IsEmpty(ref sTableItem))
                        {
                            continue;
                        }

                        if(StringHelper.IsEmpty(ref sTableValue))
                        {
                            continue;
                        }

                        // Only the plain space character is removed, wherever it occurs in the
                        // value; tabs and other whitespace stay. Example: " AB 12 " becomes
                        // "AB12".
                        if(sTableValue.Contains(" "))
                        {
                            sTableValue = sTableValue.Replace(" ","");
                        }

                        // A value made only of spaces is empty after the removal and is skipped
                        // here, so it does not count towards a true result.
                        if(StringHelper.IsEmpty(ref sTableValue))
                        {
                            continue;
                        }

                        // String == compares ordinally and is case-sensitive, so an item code of
                        // "tb001" matches no column and falls through to the final else.
                        if(sTableItem == _sTB001)
                        {
                            objDstUIDTBTableValue._sTA001Value = sTableValue;
                            // bRet is only ever set to true inside the loop, never back to false,
                            // so one matching item is enough for a true return.
                            bRet = true;
                        }
                        else if(sTableItem == _sTB002)
                        {
                            objDstUIDTBTableValue._sTA002Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB003)
                        {
                            objDstUIDTBTableValue._sTA003Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB004)
                        {
                            objDstUIDTBTableValue._sTA004Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB005)
                        {
                            objDstUIDTBTableValue._sTA005Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB006)
                        {
                            objDstUIDTBTableValue._sTA006Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB007)
                        {
                            objDstUIDTBTableValue._sTA007Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB008)
                        {
                            objDstUIDTBTableValue._sTA008Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB009)
                        {
                            objDstUIDTBTableValue._sTA009Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB010)
                        {
                            objDstUIDTBTableValue._sTA010Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB011)
                        {
                            objDstUIDTBTableValue._sTA011Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB012)
                        {
                            objDstUIDTBTableValue._sTA012Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB013)
                        {
                            objDstUIDTBTableValue._sTA013Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB014)
                        {
                            objDstUIDTBTableValue._sTA014Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB015)
                        {
                            objDstUIDTBTableValue._sTA015Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB016)
                        {
                            objDstUIDTBTableValue._sTA016Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB017)
                        {
                            objDstUIDTBTableValue._sTA017Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB018)
                        {
                            objDstUIDTBTableValue._sTA018Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB019)
                        {
                            objDstUIDTBTableValue._sTA019Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB020)
                        {
                            objDstUIDTBTableValue._sTA020Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB021)
                        {
                            objDstUIDTBTableValue._sTA021Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB022)
                        {
                            objDstUIDTBTableValue._sTA022Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB023)
                        {
                            objDstUIDTBTableValue._sTA023Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB024)
                        {
                            objDstUIDTBTableValue._sTA024Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB025)
                        {
                            objDstUIDTBTableValue._sTA025Value = sTableValue;
                            bRet = true;
                        }
                        else if(sTableItem == _sTB026)
                        {
                            objDstUIDTBTableValue._sTA026Value = sTableValue;
                            bRet = true;
                        }
                        else
                        {
                            // An unknown code is skipped without changing bRet or the destination.
                            continue;
                        }
                    }
                    catch(Exception objExp)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objExp,true);
                    }
                }
            }
            catch(Exception objExp)
            {
                // An exception outside the per-item try, such as one raised while enumerating the
                // list, ends the method with whatever bRet held at that point. A failure after a
                // successful match can therefore still return true.
                ExceptionHelper.ExceptionParser(false, ref objExp,true);
            }

            return bRet;
        }

    }
}

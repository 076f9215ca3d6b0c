/*
 * Reads and writes rows of the UIDTB table through static helpers that turn a UIDTBTableValue
 * object into SQL text and turn fetched rows back into such objects. GenerateExcuteSqlEx is the
 * shared builder: it walks the fields _sTA001Value to _sTA026Value, emits a TBnnn clause for each
 * non-empty one, and fills a column-to-value map that InsertTableInfos hands to
 * DataHelper.GenerateInsertSQL. The query path runs from QueryAllTableInfos, which joins a match
 * object and an exclusion object into one condition, to QueryAllTableInfosEx, which wraps it in a
 * capped SELECT, to QueryAllTableInfosByFullSql, which sends it to DataSwitcherHelper.
 * GenerateRowValuesToUIDTBContainer copies each fetched row's values into a new UIDTBTableValue by
 * column name. The public methods catch exceptions, pass them to ExceptionHelper.ExceptionParser
 * and return the false status they start with.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;

using WeltaRia.DatabaseHelper;
using WeltaRia.DataInterface;
using WeltaRia.Defines;

using CynoNia.Model.Wins;

/// <summary>
///   UIDTB資料表+群組操作資料單行處理物件(ver.A1.00)
///   20211013:因應大宗體組,助理人員要求,註記客戶預警備忘,組合地址鄉+市+村+里+路+盟
///   
///   本資料表欄位數==> 26 個
/// 
///   UIDTB(廠務基本資料編號資料檔(UIDTB))資料表欄位定義
///   TB001','TB002','TB003','TB004','TB005','TB006','TB007','TB008','TB009','TB010',
///   'TB011','TB012','TB013','TB014','TB015','TB016','TB017','TB018','TB019','TB020',
///   'TB021','TB022','TB023','TB024','TB025','TB026'
///   共26個欄位
/// 
///      TB欄位號碼 - 屬性 - 欄位名稱         - 中文說明
///    -------------------------------------------------------------------------------
///  ※。TB001         C30  PUSER1-系統代號    系統代號
///   ★TB002         C16  TB002-操作人員代號  操作人員代號
///   ★TB003         C16  TB003-操作人員代號  操作人員代號
///    TB004         C30  TB004-通行密碼      通行密碼
///    TB005         C30  TB005-通行密碼      通行密碼
///  ※。TB006         C50  TB006-統一編號      統一編號
///  ※。TB007         C64  TB007-廠務名稱      廠務名稱
///   ★TB008         C16  TB008-最近維護人    最近維護人
///    TB009        Int32 TB009-最近維護日    最近維護日
///   ★TB010         C50  TB010-客戶備忘錄    客戶備忘錄
///    TB011         C50  TB011-客戶預警備忘  客戶預警備忘
///    TB012       Double TB012-個人序位      個人序
///  ※。TB013         C30  TB013-郵遞區號    郵遞區號
///  ※。TB014         C16  TB014-縣市        縣市
///  ※。TB015         C16  TB015-郷鎮市      郷鎮市
///    TB016         C16  TB016-區村里      區村里
///    TB017         C16  TB017-路           路
///    TB018         C16  TB018-段           段
///    TB019         C16  TB019-巷          巷
///    TB020         C16  TB020-弄          弄
///    TB021         C16  TB021-號號碼     號號碼
///    TB022         C16  TB022-號之        號之
///    TB023         C16  TB023-(TB024)號   (TB024)號
///  ※。TB024         C16  TB024-組合地址之號組合地址之號
///    TB025         C30  TB025-郵遞區號    郵遞區號
///    TB026         C30  TB026-郵遞區號    郵遞區號
/// </summary>
namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// 本物件(類別/型態)Class
    /// </summary>
    public class UIDTB_PublishBKHelper
    {
        #region Access DB

        #region Define Profile Usage Object Variables...
        /// <summary>
        /// 本Table代號
        /// </summary>
        private const string _sTableName = "UIDTB";
        /// <summary>
        /// Passed as the table selector to every DataSwitcherHelper call here, while _sTableName
        /// names the same table in the generated INSERT, so the two have to refer to the same
        /// table.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTB;

        //用以匯聚使用到的欄表名稱,以此傳到Library去匹配數量與接收儲存的空間大小,只有在處理Table名稱時才會匯聚使用.
        private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
        #endregion Define Profile Usage Object Variables...

        #region Database Ccommon Modes...
        /// <summary>
        /// [通用型] 查詢全部記錄方式(開放給外部程式使用,直接多一層全可供任何Table使用)：本方式用以查詢得到多筆記錄的方式處理.
        /// </summary>
        /// <param name="sQuerySql">查詢指令</param>
        /// <param name="nOleDbStatus">狀態</param>
        /// <param name="queueUIDTBTableValues">傳出的Collection物件</param>
        /// <param name="bIsNoLockNumToQueryAllRecords">是否外部傳入sNoLockNum參數來決定查詢作業是否加上WITH (NOLOCK)指令</param>
        /// <returns>傳回值表示成功或失敗,可由外部程式判斷來決定是否印</returns>
        public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTBTableValue> queueUIDTBTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            // Both outputs get defaults before the call, so they are assigned even when the call
            // throws and the catch below runs.
            queueUIDTBTableValues = null; //輸出初始化
            nOleDbStatus = ConnectionState.Closed;
            bool bStatus = false;
            try
            {
                // All database work happens in DataSwitcherHelper. The NoLock flag is passed
                // through unchanged, and QueryAllTableInfosEx never sets it, so queries built
                // there run with the false default.
                bStatus = DataSwitcherHelper.QueryUIDTBTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTBTableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (System.Exception e)
            {
                // After ExceptionParser returns, control falls through to return bStatus, which is
                // still false, so callers must test the returned bool.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return bStatus;
        }

        /// <summary>
        /// 新增一筆記錄(通用型別的元件介面提供給外部程式使用)：
        /// 
        /// 依據傳入物件的欄位值產生Insert指令後執行新增.
        /// </summary>
        /// <param name="objTableNeedUpdateValues">傳出的物件欄位值傳入</param>
        /// <param name="nOleDbStatus">傳出的連線狀態</param>
        /// <param name="sErrorLogsToGenUIDTB">傳出錯誤訊息,常用於UI在顯示出發生錯誤之原因告知由使用者處理排除(不想發生)</param>
        /// <returns>傳回新增是否成功</returns>
        public static bool InsertTableInfos(ref UIDTBTableValue objTableNeedUpdateValues, out ConnectionState nOleDbStatus, out string sErrorLogsToGenUIDTB)
        {
            // The INSERT is built from the column map, not from a condition string:
            // GenerateExcuteSqlEx fills the map, DataHelper.GenerateInsertSQL turns it into SQL,
            // and DataSwitcherHelper runs it.
            bool bStatus = false;
            nOleDbStatus = ConnectionState.Closed;
            sErrorLogsToGenUIDTB = string.Empty; //初始化
            try
            {
                // Starting the map as null lets GenerateExcuteSqlEx allocate it; it stays null
                // when the passed object is null, because the builder returns before allocating.
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                string sExecuteInsertSQL;
                // Called with update mode and exclusion mode off, so any condition text it writes
                // into sExecuteInsertSQL is replaced by the INSERT text below. TB001 to TB019 go
                // into the map even when unset, with a null or empty Value, while TB020 to TB026
                // go in only when non-empty. A field holding a single space is rewritten to an
                // empty string on the caller's object before being stored.
                GenerateExcuteSqlEx(false, ref objTableNeedUpdateValues, out sExecuteInsertSQL, ref listColumnNameValueMapForInsertUsageOnly, false);
                // A null or empty map means there is nothing to insert, so the method returns
                // false with the state still Closed and the database untouched; in practice this
                // happens when the source object is null or the builder failed before creating the
                // map.
                if (listColumnNameValueMapForInsertUsageOnly == null || listColumnNameValueMapForInsertUsageOnly.Count <= 0) return bStatus;

                //產生完整SQL指令字串後,進行Insert動作
                DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sExecuteInsertSQL);

                string sDbErrorLogs;
                // The result of ExcuteNoQuery becomes this method's result, and its connection
                // state is written straight to the caller's nOleDbStatus.
                bStatus = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sExecuteInsertSQL, out sDbErrorLogs, out nOleDbStatus);
            }
            catch (System.Exception e)
            {
                // An exception anywhere from map building to execution ends here, and the method
                // returns false.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return bStatus;
        }

        /// <summary>
        /// [客製型] 本表自身專屬查詢作業方式：本方式用以查詢得到多筆記錄的方式處理.以Where來進行指定查詢Sql指令字串
        /// </summary>
        /// <param name="sSqlEx">待填入的Where指令字串參數,若為普通字串得自行呼叫.</param>
        /// <param name="nOleDbStatus">狀態</param>
        /// <param name="queueUIDTBTableValues">傳出的Collection物件</param>
        /// <returns>傳回值表示成功或失敗,可由外部程式判斷來決定是否印</returns>
        public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTBTableValue> queueUIDTBTableValues)
        {
            // Outputs default to null and Closed so they are defined even if the SELECT is never
            // sent.
            queueUIDTBTableValues = null; //輸出初始化
            nOleDbStatus = ConnectionState.Closed;

            bool bStatus = false;
            try
            {
                // This literal and _sTableName both name UIDTB; the query side uses this one, so
                // both must change together.
                string sTableName = "UIDTB";

                //用以生成SQL指令字串
                string sQuerySql = "select Top 5000 *  from " + sTableName;

                //判斷是否有輸入查詢條件,有則以Where條件來指定查詢
                if (sSqlEx != null && sSqlEx.Length > 0) sQuerySql += " where " + sSqlEx;

                // The full SQL string goes to the general query method with the NoLock flag left
                // at false.
                bStatus = QueryAllTableInfosByFullSql(sQuerySql, out nOleDbStatus, out queueUIDTBTableValues);
            }
            catch (System.Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return bStatus;
        }

        /// <summary>
        /// 修改=>雙TableValue一起查詢資料表記錄內容集合
        /// </summary>
        /// <param name="objQueryDepends">查詢設定值參數:符合條件的欄位值</param>
        /// <param name="objQueryDenyDepends">查詢設定值參數:須排除的欄位值</param>
        /// <param name="nOleDbStatus">傳出資料庫連線狀態</param>
        /// <param name="queueUIDTBTableValues">傳出的Collection物件</param>
        /// <returns>傳回查詢是否成功</returns>
        public static bool QueryAllTableInfos(ref UIDTBTableValue objQueryDepends, ref UIDTBTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTBTableValue> queueUIDTBTableValues)
        {
            // Outputs are preset so they are defined if building the condition throws before the
            // query runs.
            queueUIDTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bStatus = false;
            try
            {
                // False selects the condition joiner " and " in GenerateExcuteSqlEx instead of the
                // comma used for UPDATE SET lists.
                bool bIsUpdateSetPartSql = false;

                //用以生成SQL指令之Where/And字串
                bool bIsWhereAndZero = false;
                // sExecuteMaxSQL collects the whole condition; bIsWhereAndZero records whether the
                // match part produced text, so the exclusion part knows whether it needs a leading
                // " and ".
                string sExecuteMaxSQL = string.Empty;
                // The builder requires a map, so one is shared by both calls, but its contents are
                // not used by the query; the second call adds only keys not already present from
                // the first.
                Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                string sExecuteSqlEx;
                // Match part: each non-empty field of objQueryDepends becomes TBnnn='value',
                // joined by " and ". A null objQueryDepends yields empty text, leaving only the
                // exclusion part. Both objects are passed by ref, so their single-space fields
                // come back as empty strings.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sExecuteSqlEx, ref listColumnNameValueMapForInsertUsageOnly, false);
                if (sExecuteSqlEx != null && sExecuteSqlEx.Length > 0)
                {
                    bIsWhereAndZero = true;
                    sExecuteMaxSQL += sExecuteSqlEx;
                }

                // The exclusion object is optional. When present, each non-empty field becomes
                // TBnnn!='value', and these are also joined by " and ", so a row is returned only
                // if it differs on every listed column.
                if (objQueryDenyDepends != null)
                {
                    GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sExecuteSqlEx, ref listColumnNameValueMapForInsertUsageOnly, true);
                    // Example: match TB001="A" with exclusion TB008="X" gives "TB001='A' and
                    // TB008!='X'"; with no match fields the result is just "TB008!='X'", with no
                    // leading joiner.
                    if (sExecuteSqlEx != null && sExecuteSqlEx.Length > 0) sExecuteMaxSQL += (bIsWhereAndZero ? " and " : "") + sExecuteSqlEx;
                }

                // The combined condition goes to QueryAllTableInfosEx, which adds the SELECT and
                // the 5000-row cap; if both parts are empty, the whole table is queried up to that
                // cap.
                bStatus = QueryAllTableInfosEx(sExecuteMaxSQL, out nOleDbStatus, out queueUIDTBTableValues);
            }
            catch (System.Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
            return bStatus;
        }

        #endregion Database Ccommon Modes...


        #region Inner Every Single Functions...
        /// <summary>
        /// 本函數實作功藉以查詢得到多筆記錄的集合方式處理
        /// </summary>
        internal static void GenerateRowValuesToUIDTBContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTBTableValue> queueUIDTBTableValues)
        {
            // The output stays null until the first row is seen, so an empty input queue gives a
            // null result rather than an empty queue, and callers must test for null.
            queueUIDTBTableValues = null; //輸出初始化

            try
            {
                string sColumnName = string.Empty;
                // A null input queue throws in this foreach; the outer catch handles it and the
                // output stays null.
                foreach (TableOneRowValue objTableOneRowValue in queueTableOneRowValues)
                {
                    // Each input row yields one output object, even when none of its column names
                    // match, in which case the object keeps the values it was constructed with.
                    UIDTBTableValue objTableValue = new UIDTBTableValue();

                    // Columns are matched by name, so their order in the row does not matter, and
                    // names other than TB001 to TB026 are skipped without error.
                    foreach (var dicKeyValue in objTableOneRowValue._dicOneRowValues)
                    {
                        sColumnName = dicKeyValue.Key; //取得待填入的欄位名稱,便於下面的判斷實作功能:知道結果完成寫入指定的欄位名稱

                        // This per-column try means a failure on one column is reported and the
                        // loop moves on to the next column of the same row, so the row is still
                        // enqueued.
                        try
                        {
                            // Names compare ordinally and case-insensitively, so "tb001" and
                            // "TB001" both fill _sTA001Value; column TBnnn always goes to the
                            // field _sTAnnnValue with the same three digits.
                            if (string.Compare(sColumnName, "TB001", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA001Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB002", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA002Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB003", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA003Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB004", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA004Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB005", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA005Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB006", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA006Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB007", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA007Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB008", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA008Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB009", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA009Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB010", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA010Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB011", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA011Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB012", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA012Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB013", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA013Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB014", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA014Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB015", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA015Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB016", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA016Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB017", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA017Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB018", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA018Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB019", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA019Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB020", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA020Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB021", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA021Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB022", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA022Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB023", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA023Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB024", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA024Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB025", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA025Value = dicKeyValue.Value;
                            else if (string.Compare(sColumnName, "TB026", StringComparison.OrdinalIgnoreCase) == 0) objTableValue._sTA026Value = dicKeyValue.Value;

                        }
                        catch (System.Exception e)
                        {
                            ExceptionHelper.ExceptionParser(false, ref e, true);
                        }
                    }

                    //將完成填入欄位內容值的物件,再丟入到Container中
                    if (queueUIDTBTableValues == null) queueUIDTBTableValues = new ConcurrentQueue<UIDTBTableValue>();
                    // Objects are queued in the order the input queue enumerates its rows, which
                    // for a ConcurrentQueue is first-in, first-out.
                    queueUIDTBTableValues.Enqueue(objTableValue);
                }
            }
            catch (System.Exception e)
            {
                // An exception outside the per-column handler stops processing, and objects
                // already enqueued stay in the output.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }


        /// <summary>
        /// 依據物件中已設定的欄位值,產生SQL條件字串(或UPDATE之SET字串),並記錄Insert時要使用的欄位名稱與值
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTBTableValue objQueryDepends, out string sSqlEx, ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend)
        {
            // sSqlEx starts empty, so the joiner test before each clause adds nothing before the
            // first clause.
            sSqlEx = string.Empty;
            try
            {
                // A null object ends the method before the map is created, leaving sSqlEx empty
                // and a null map still null.
                if (objQueryDepends == null) return; //若來源端無設值即可捨棄本處理流程
                // An existing map is added to, not replaced, so when several calls share one map,
                // the first value seen for each column is the one kept.
                if (listColumnNameValueMapForInsertUsageOnly == null) listColumnNameValueMapForInsertUsageOnly = new Dictionary<string, ColumnNameNValue>();

                //用以生成SQL指令之UPDATE之SET字串 或是 SQL之WHERE/AND字串
                string sExcuteSubSql = bIsUpdateSetPartSql ? "," : " and ";

                // The joiner chosen above is a comma for an UPDATE SET list or " and " for a
                // condition. The operator is "=" or "!=" and already holds the opening quote, so
                // each clause is column name, operator, escaped value and closing quote.
                string sCompareMode = string.Empty;
                if (bIsDenyDepend)
                {
                    sCompareMode = "!='";
                }
                else sCompareMode = "='";


                // Each field follows this pattern: a null or empty value adds no clause, so an
                // empty string cannot be matched by setting the field to one directly.
                if (objQueryDepends._sTA001Value != null && objQueryDepends._sTA001Value.Length > 0)
                {
                    // The joiner is written only when text already exists, so two set fields give
                    // "TB001='A' and TB002='B'" in condition mode or "TB001='A',TB002='B'" in
                    // update mode.
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    // A single space is how callers ask for an empty value. It is rewritten to an
                    // empty string on the caller's object, since the parameter is by ref, and
                    // produces TB001=''.
                    if (objQueryDepends._sTA001Value == " ") objQueryDepends._sTA001Value = "";
                    // Single quotes are doubled to keep the value inside the SQL string literal,
                    // so O'Neil becomes TB001='O''Neil', or TB001!='O''Neil' in exclusion mode.
                    sSqlEx += "TB001" + sCompareMode + objQueryDepends._sTA001Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB001"))
                {
                    // For TB001 to TB019 the map entry is added after the if-block, so these
                    // columns are present whether or not the field is set, with a null or empty
                    // Value when unset; a single space has already become an empty string by this
                    // point.
                    listColumnNameValueMapForInsertUsageOnly.Add("TB001", new ColumnNameNValue { Name = "TB001", Value = objQueryDepends._sTA001Value });
                }
                if (objQueryDepends._sTA002Value != null && objQueryDepends._sTA002Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA002Value == " ") objQueryDepends._sTA002Value = "";
                    sSqlEx += "TB002" + sCompareMode + objQueryDepends._sTA002Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB002"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB002", new ColumnNameNValue { Name = "TB002", Value = objQueryDepends._sTA002Value });
                }
                if (objQueryDepends._sTA003Value != null && objQueryDepends._sTA003Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA003Value == " ") objQueryDepends._sTA003Value = "";
                    sSqlEx += "TB003" + sCompareMode + objQueryDepends._sTA003Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB003"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB003", new ColumnNameNValue { Name = "TB003", Value = objQueryDepends._sTA003Value });
                }
                if (objQueryDepends._sTA004Value != null && objQueryDepends._sTA004Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA004Value == " ") objQueryDepends._sTA004Value = "";
                    sSqlEx += "TB004" + sCompareMode + objQueryDepends._sTA004Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB004"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB004", new ColumnNameNValue { Name = "TB004", Value = objQueryDepends._sTA004Value });
                }
                if (objQueryDepends._sTA005Value != null && objQueryDepends._sTA005Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA005Value == " ") objQueryDepends._sTA005Value = "";
                    sSqlEx += "TB005" + sCompareMode + objQueryDepends._sTA005Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB005"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB005", new ColumnNameNValue { Name = "TB005", Value = objQueryDepends._sTA005Value });
                }
                if (objQueryDepends._sTA006Value != null && objQueryDepends._sTA006Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA006Value == " ") objQueryDepends._sTA006Value = "";
                    sSqlEx += "TB006" + sCompareMode + objQueryDepends._sTA006Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB006"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB006", new ColumnNameNValue { Name = "TB006", Value = objQueryDepends._sTA006Value });
                }
                if (objQueryDepends._sTA007Value != null && objQueryDepends._sTA007Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA007Value == " ") objQueryDepends._sTA007Value = "";
                    sSqlEx += "TB007" + sCompareMode + objQueryDepends._sTA007Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB007"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB007", new ColumnNameNValue { Name = "TB007", Value = objQueryDepends._sTA007Value });
                }
                if (objQueryDepends._sTA008Value != null && objQueryDepends._sTA008Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA008Value == " ") objQueryDepends._sTA008Value = "";
                    sSqlEx += "TB008" + sCompareMode + objQueryDepends._sTA008Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB008"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB008", new ColumnNameNValue { Name = "TB008", Value = objQueryDepends._sTA008Value });
                }
                if (objQueryDepends._sTA009Value != null && objQueryDepends._sTA009Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA009Value == " ") objQueryDepends._sTA009Value = "";
                    sSqlEx += "TB009" + sCompareMode + objQueryDepends._sTA009Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB009"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB009", new ColumnNameNValue { Name = "TB009", Value = objQueryDepends._sTA009Value });
                }
                if (objQueryDepends._sTA010Value != null && objQueryDepends._sTA010Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA010Value == " ") objQueryDepends._sTA010Value = "";
                    sSqlEx += "TB010" + sCompareMode + objQueryDepends._sTA010Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB010"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB010", new ColumnNameNValue { Name = "TB010", Value = objQueryDepends._sTA010Value });
                }
                if (objQueryDepends._sTA011Value != null && objQueryDepends._sTA011Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA011Value == " ") objQueryDepends._sTA011Value = "";
                    sSqlEx += "TB011" + sCompareMode + objQueryDepends._sTA011Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB011"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB011", new ColumnNameNValue { Name = "TB011", Value = objQueryDepends._sTA011Value });
                }
                if (objQueryDepends._sTA012Value != null && objQueryDepends._sTA012Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA012Value == " ") objQueryDepends._sTA012Value = "";
                    sSqlEx += "TB012" + sCompareMode + objQueryDepends._sTA012Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB012"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB012", new ColumnNameNValue { Name = "TB012", Value = objQueryDepends._sTA012Value });
                }
                if (objQueryDepends._sTA013Value != null && objQueryDepends._sTA013Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA013Value == " ") objQueryDepends._sTA013Value = "";
                    sSqlEx += "TB013" + sCompareMode + objQueryDepends._sTA013Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB013"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB013", new ColumnNameNValue { Name = "TB013", Value = objQueryDepends._sTA013Value });
                }
                if (objQueryDepends._sTA014Value != null && objQueryDepends._sTA014Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA014Value == " ") objQueryDepends._sTA014Value = "";
                    sSqlEx += "TB014" + sCompareMode + objQueryDepends._sTA014Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB014"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB014", new ColumnNameNValue { Name = "TB014", Value = objQueryDepends._sTA014Value });
                }
                if (objQueryDepends._sTA015Value != null && objQueryDepends._sTA015Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA015Value == " ") objQueryDepends._sTA015Value = "";
                    sSqlEx += "TB015" + sCompareMode + objQueryDepends._sTA015Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB015"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB015", new ColumnNameNValue { Name = "TB015", Value = objQueryDepends._sTA015Value });
                }
                if (objQueryDepends._sTA016Value != null && objQueryDepends._sTA016Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA016Value == " ") objQueryDepends._sTA016Value = "";
                    sSqlEx += "TB016" + sCompareMode + objQueryDepends._sTA016Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB016"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB016", new ColumnNameNValue { Name = "TB016", Value = objQueryDepends._sTA016Value });
                }
                if (objQueryDepends._sTA017Value != null && objQueryDepends._sTA017Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA017Value == " ") objQueryDepends._sTA017Value = "";
                    sSqlEx += "TB017" + sCompareMode + objQueryDepends._sTA017Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB017"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB017", new ColumnNameNValue { Name = "TB017", Value = objQueryDepends._sTA017Value });
                }
                if (objQueryDepends._sTA018Value != null && objQueryDepends._sTA018Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA018Value == " ") objQueryDepends._sTA018Value = "";
                    sSqlEx += "TB018" + sCompareMode + objQueryDepends._sTA018Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB018"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB018", new ColumnNameNValue { Name = "TB018", Value = objQueryDepends._sTA018Value });
                }
                if (objQueryDepends._sTA019Value != null && objQueryDepends._sTA019Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA019Value == " ") objQueryDepends._sTA019Value = "";
                    sSqlEx += "TB019" + sCompareMode + objQueryDepends._sTA019Value.Replace("'", "''") + "'";
                }

                //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB019"))
                {
                    listColumnNameValueMapForInsertUsageOnly.Add("TB019", new ColumnNameNValue { Name = "TB019", Value = objQueryDepends._sTA019Value });
                }
                if (objQueryDepends._sTA020Value != null && objQueryDepends._sTA020Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA020Value == " ") objQueryDepends._sTA020Value = "";
                    sSqlEx += "TB020" + sCompareMode + objQueryDepends._sTA020Value.Replace("'", "''") + "'";
                    //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB020"))
                    {
                        // From TB020 on, the map entry is added inside the if-block, so TB020 to
                        // TB026 reach the map only when set, and an INSERT built from the map
                        // leaves the unset ones out.
                        listColumnNameValueMapForInsertUsageOnly.Add("TB020", new ColumnNameNValue { Name = "TB020", Value = objQueryDepends._sTA020Value });
                    }
                }
                // TB021 to TB026 repeat the TB020 pattern: both the clause and the map entry
                // depend on a non-empty value.
                if (objQueryDepends._sTA021Value != null && objQueryDepends._sTA021Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA021Value == " ") objQueryDepends._sTA021Value = "";
                    sSqlEx += "TB021" + sCompareMode + objQueryDepends._sTA021Value.Replace("'", "''") + "'";
                    //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB021"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TB021", new ColumnNameNValue { Name = "TB021", Value = objQueryDepends._sTA021Value });
                    }
                }
                if (objQueryDepends._sTA022Value != null && objQueryDepends._sTA022Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA022Value == " ") objQueryDepends._sTA022Value = "";
                    sSqlEx += "TB022" + sCompareMode + objQueryDepends._sTA022Value.Replace("'", "''") + "'";
                    //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB022"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TB022", new ColumnNameNValue { Name = "TB022", Value = objQueryDepends._sTA022Value });
                    }
                }
                if (objQueryDepends._sTA023Value != null && objQueryDepends._sTA023Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA023Value == " ") objQueryDepends._sTA023Value = "";
                    sSqlEx += "TB023" + sCompareMode + objQueryDepends._sTA023Value.Replace("'", "''") + "'";
                    //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB023"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TB023", new ColumnNameNValue { Name = "TB023", Value = objQueryDepends._sTA023Value });
                    }
                }
                if (objQueryDepends._sTA024Value != null && objQueryDepends._sTA024Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA024Value == " ") objQueryDepends._sTA024Value = "";
                    sSqlEx += "TB024" + sCompareMode + objQueryDepends._sTA024Value.Replace("'", "''") + "'";
                    //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB024"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TB024", new ColumnNameNValue { Name = "TB024", Value = objQueryDepends._sTA024Value });
                    }
                }
                if (objQueryDepends._sTA025Value != null && objQueryDepends._sTA025Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA025Value == " ") objQueryDepends._sTA025Value = "";
                    sSqlEx += "TB025" + sCompareMode + objQueryDepends._sTA025Value.Replace("'", "''") + "'";
                    //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB025"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TB025", new ColumnNameNValue { Name = "TB025", Value = objQueryDepends._sTA025Value });
                    }
                }
                if (objQueryDepends._sTA026Value != null && objQueryDepends._sTA026Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0) sSqlEx += sExcuteSubSql;

                    if (objQueryDepends._sTA026Value == " ") objQueryDepends._sTA026Value = "";
                    // The list has no trailing joiner, because each joiner is written before a
                    // clause and never after one.
                    sSqlEx += "TB026" + sCompareMode + objQueryDepends._sTA026Value.Replace("'", "''") + "'";
                    //用以儲存也可代表判斷曾經有被指定值時才提供Insert指令時,知道會有哪些欄位名稱與值需要Insert
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("TB026"))
                    {
                        listColumnNameValueMapForInsertUsageOnly.Add("TB026", new ColumnNameNValue { Name = "TB026", Value = objQueryDepends._sTA026Value });
                    }
                }

            }
            catch (Exception e)
            {
                // A failure partway through leaves sSqlEx and the map holding only the columns
                // processed before it, and the caller gets no other signal because the method
                // returns nothing.
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        #endregion Inner Every Single Functions...

        #endregion Access DB
    }
}

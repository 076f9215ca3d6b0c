/*
 * Builds SQL text for the UIDCA table, runs it through DataSwitcherHelper, and also passes two
 * cloud calls through to CloudDataSwitcherHelper. Queries flow from QueryAllTableInfos to
 * QueryAllTableInfosEx to QueryAllTableInfosByFullSql. Along the way, filter objects of type
 * UIDCATableValue become condition fragments in GenerateExcuteSqlEx, are joined and wrapped in a
 * Top 5000 select, and the rows come back as a ConcurrentQueue of UIDCATableValue.
 * UpdateTableInfos uses the same fragment builder for its set list and its where clause, while
 * InsertTableInfos builds a column map for DataHelper.GenerateInsertSQL.
 * GenerateRowValuesToUIDCAContainer turns raw row dictionaries into UIDCATableValue objects. Every
 * method catches its own exceptions and passes them to ExceptionHelper.ExceptionParser, reporting
 * failure only through a false return or a null output, and no state is kept beyond the constants.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using WeltaRia.DataInterface;
using WeltaRia.Defines;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Holds only static members and constants, so calls can come from any thread without shared
    /// mutable state here. Every database call passes _nFactoryTableType to DataSwitcherHelper
    /// along with the SQL text.
    /// </summary>
    public class UIDCA_ConfigHelper
    {
        /// <summary>
        /// 操作的真实数据库表名
        /// </summary>
        public const string _sTableName = "UIDCA";

        /// <summary>
        /// 操作的表类型
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDCA;

        /// <summary>
        /// Tail appended after "select Top 5000 *  from UIDCA" in duplicate mode. It aliases the
        /// outer table as DstForShowTable and keeps rows whose CA001 is non-empty and occurs more
        /// than once. REPLACE_CONDICTION becomes " and &lt;filter&gt;" or nothing, so a caller's
        /// filter narrows the grouped inner subquery and not the outer select. The closing
        /// semicolon ends the statement, so nothing can usefully be appended after this tail.
        /// </summary>
        private const string _sDuplicatedQueryCondiction = " DstForShowTable where DstForShowTable.CA001 in (Select CA001 from UIDCA Where (CA001!='' and CA001 is not null) REPLACE_CONDICTION Group by CA001 Having Count(CA001) > 1);";

        /// <summary>
        /// Appended only in the non-duplicate branch of QueryAllTableInfosEx, so duplicate-mode
        /// queries carry no order by clause from this class.
        /// </summary>
        private const string _sOrderByRule = " order by CA001 desc ";
        /// <summary>
        /// Run by DeleteNoCloudUIDCAInfos. It removes no rows; it sets CA008 to '-1' on every row
        /// whose CA008 is null or empty and leaves rows that already hold a value alone, so a
        /// second run changes nothing.
        /// </summary>
        private const string _sUseOnlyDeleteNoCloudUIDCA = "update UIDCA set CA008='-1' where (CA008 is null or CA008='')";

#pragma warning disable CA1822 // Mark members as static
#pragma warning disable IDE0060 // Remove unused parameter

        /// <summary>
        /// 查询订阅数据库里面的云端配置信息 + 升级版本if具有号款
        /// </summary>
        /// <param name="nOleDbStatus"></param>
        /// <param name="sReturnMsg"></param>
        /// <param name="sReturnErrorMsg"></param>
        /// <returns></returns>
        public static bool QueryCloudRefreshDevConfigFromClient(string sIV001, out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            // The out parameters get defaults first so they are definitely assigned even when the
            // inner call throws before writing them.
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bReturn = false;
            try
            {
                // Pure pass-through: sIV001 and the three out parameters go straight to
                // CloudDataSwitcherHelper, and its boolean is returned unchanged.
                bReturn = CloudDataSwitcherHelper.QueryCloudRefreshDevConfigFromClient(sIV001, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                // The exception is reported, not rethrown, so bReturn stays false and the out
                // parameters keep whatever was last written to them.
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }

        /// <summary>
        /// 上传设备本地配置信息到云 + 升级版本if具有号款
        /// </summary>
        /// <param name="nOleDbStatus"></param>
        /// <param name="sReturnMsg"></param>
        /// <param name="sReturnErrorMsg"></param>
        /// <returns></returns>
        public static bool UploadDevConfigToCloudFromClient(string sAccountCode, string sDevModelId, string sDevModelName, string sDevConfigJson, string sDevModelRemark, out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            // Defaults are set before the try so all three out parameters are assigned on every
            // exit path.
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bReturn = false;
            try
            {
                // All five inputs are forwarded untouched; no validation or JSON handling of
                // sDevConfigJson happens in this method.
                bReturn = CloudDataSwitcherHelper.UploadDevConfigToCloudFromClient(sAccountCode, sDevModelId, sDevModelName, sDevConfigJson, sDevModelRemark, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception exp)
            {
                // A thrown exception ends as a false return; callers cannot tell it apart from an
                // ordinary failure reported by the inner call.
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }
        /// <summary>
        /// 删除垃圾数据
        /// </summary>
        /// <returns></returns>
        public static bool DeleteNoCloudUIDCAInfos(out ConnectionState nOleDbStatus)
        {
            // Despite the method name, the SQL run here is the update in
            // _sUseOnlyDeleteNoCloudUIDCA, which marks rows and removes none.
            bool bReturn = false;
            nOleDbStatus = ConnectionState.Closed;

            try
            {
                string sErrorMessage;
                // The error text from ExcuteNoQuery is discarded; callers see only the boolean and
                // the connection state.
                bReturn = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, _sUseOnlyDeleteNoCloudUIDCA, out sErrorMessage, out nOleDbStatus);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }

        /// <summary>                                                                                                                                                                                 
        /// 插入条数据                                                                                                                                                                              
        /// </summary>                                                                                                                                                                                
        /// <param name="objTableNeedUpdateValues"></param>                                                                                                                                           
        /// <param name="nOleDbStatus"></param>                                                                                                                                                       
        /// <returns></returns>                                                                                                                                                                       
        public static bool InsertTableInfos(ref UIDCATableValue objTableNeedUpdateValues, out ConnectionState nOleDbStatus)
        {
            bool bReturn = false;
            nOleDbStatus = ConnectionState.Closed;

            try
            {
                // Column-name-to-value map consumed by DataHelper.GenerateInsertSQL. Every column
                // except CA001 is added, so this insert never sets CA001. Keys must stay unique,
                // because Dictionary.Add throws on a repeated key and the catch below would turn
                // that into a false return with nothing inserted.
                Dictionary<string, DatabaseHelper.ColumnNameNValue> listColumnNameValueMap = new Dictionary<string, DatabaseHelper.ColumnNameNValue>();
                {
                    listColumnNameValueMap.Add("CA002", new DatabaseHelper.ColumnNameNValue { Name = "CA002", Value = objTableNeedUpdateValues._sCA002Value });
                    listColumnNameValueMap.Add("modelname", new DatabaseHelper.ColumnNameNValue { Name = "modelname", Value = objTableNeedUpdateValues._smodelnameValue });
                    listColumnNameValueMap.Add("oemcode", new DatabaseHelper.ColumnNameNValue { Name = "oemcode", Value = objTableNeedUpdateValues._soemcodeValue });
                    listColumnNameValueMap.Add("horcur", new DatabaseHelper.ColumnNameNValue { Name = "horcur", Value = objTableNeedUpdateValues._shorcurValue });
                    listColumnNameValueMap.Add("vercur", new DatabaseHelper.ColumnNameNValue { Name = "vercur", Value = objTableNeedUpdateValues._svercurValue });
                    listColumnNameValueMap.Add("hormiddle", new DatabaseHelper.ColumnNameNValue { Name = "hormiddle", Value = objTableNeedUpdateValues._shormiddleValue });
                    listColumnNameValueMap.Add("hormax", new DatabaseHelper.ColumnNameNValue { Name = "hormax", Value = objTableNeedUpdateValues._shormaxValue });
                    listColumnNameValueMap.Add("vermiddle", new DatabaseHelper.ColumnNameNValue { Name = "vermiddle", Value = objTableNeedUpdateValues._svermiddleValue });
                    listColumnNameValueMap.Add("verdown", new DatabaseHelper.ColumnNameNValue { Name = "verdown", Value = objTableNeedUpdateValues._sverdownValue });
                    listColumnNameValueMap.Add("vermost", new DatabaseHelper.ColumnNameNValue { Name = "vermost", Value = objTableNeedUpdateValues._svermostValue });
                    listColumnNameValueMap.Add("horstate", new DatabaseHelper.ColumnNameNValue { Name = "horstate", Value = objTableNeedUpdateValues._shorstateValue });
                    listColumnNameValueMap.Add("verstate", new DatabaseHelper.ColumnNameNValue { Name = "verstate", Value = objTableNeedUpdateValues._sverstateValue });
                    listColumnNameValueMap.Add("CA003", new DatabaseHelper.ColumnNameNValue { Name = "CA003", Value = objTableNeedUpdateValues._sCA003Value });
                    listColumnNameValueMap.Add("dayPowerValue", new DatabaseHelper.ColumnNameNValue { Name = "dayPowerValue", Value = objTableNeedUpdateValues._sdayPowerValueValue });
                    listColumnNameValueMap.Add("CA004", new DatabaseHelper.ColumnNameNValue { Name = "CA004", Value = objTableNeedUpdateValues._sCA004Value });
                    listColumnNameValueMap.Add("CA005", new DatabaseHelper.ColumnNameNValue { Name = "CA005", Value = objTableNeedUpdateValues._sCA005Value });
                    listColumnNameValueMap.Add("CA006", new DatabaseHelper.ColumnNameNValue { Name = "CA006", Value = objTableNeedUpdateValues._sCA006Value });
                    listColumnNameValueMap.Add("CA007", new DatabaseHelper.ColumnNameNValue { Name = "CA007", Value = objTableNeedUpdateValues._sCA007Value });
                    listColumnNameValueMap.Add("CA008", new DatabaseHelper.ColumnNameNValue { Name = "CA008", Value = objTableNeedUpdateValues._sCA008Value });
                    listColumnNameValueMap.Add("CA009", new DatabaseHelper.ColumnNameNValue { Name = "CA009", Value = objTableNeedUpdateValues._sCA009Value });
                    listColumnNameValueMap.Add("CA010", new DatabaseHelper.ColumnNameNValue { Name = "CA010", Value = objTableNeedUpdateValues._sCA010Value });
                    listColumnNameValueMap.Add("CA011", new DatabaseHelper.ColumnNameNValue { Name = "CA011", Value = objTableNeedUpdateValues._sCA011Value });
                    listColumnNameValueMap.Add("CA012", new DatabaseHelper.ColumnNameNValue { Name = "CA012", Value = objTableNeedUpdateValues._sCA012Value });
                }

                string sExcuteSql;
                // The map is passed by ref as the helper requires; the finished insert statement
                // comes back through sExcuteSql.
                DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMap, out sExcuteSql);

                string sErrorMessage;
                // Success depends entirely on ExcuteNoQuery; the error text is dropped here as
                // well.
                bReturn = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sExcuteSql, out sErrorMessage, out nOleDbStatus);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }

        // 实现查询到原始表格MAP集合里面直接查詢所有的表格內容 
        public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDCATableValue> queueUIDCATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            // The queue stays null unless the query call assigns it, so callers should check it
            // for null as well as the return value.
            queueUIDCATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;
            try
            {
                // sQuerySql is run exactly as given and the flag is forwarded; this method adds no
                // clauses of its own.
                bReturn = DataSwitcherHelper.QueryUIDCATableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDCATableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }

        public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDCATableValue> queueUIDCATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDCATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;
            try
            {
                // Both branches start from this prefix, so no query on this path returns more than
                // 5000 rows.
                string sQueryTableDataSql = "select Top 5000 *  from UIDCA";

                /*--------------------Start 查詢重複項目的時候有特殊的信息---------------------*/
                if (bIsNoLockNumToQueryAllRecords)
                {
                    string sAndSqlEx = string.Empty;
                    string sConditionAdd = _sDuplicatedQueryCondiction;
                    // sSqlEx must be a bare condition with no leading where or and. Example:
                    // "CA002='A'" becomes " and CA002='A'", and the inner subquery reads "Where
                    // (CA001!='' and CA001 is not null)  and CA002='A' Group by CA001 ...". A null
                    // or empty sSqlEx removes the placeholder entirely, and every duplicated CA001
                    // is returned.
                    sAndSqlEx = (sSqlEx != null && sSqlEx.Length > 0) ? " and " + sSqlEx : "";
                    sConditionAdd = sConditionAdd.Replace("REPLACE_CONDICTION", sAndSqlEx);
                    sQueryTableDataSql += sConditionAdd;
                }
                else
                {
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        // Example: "CA002='A'" yields "select Top 5000 *  from UIDCA where
                        // CA002='A' order by CA001 desc ". A null or empty sSqlEx gives the same
                        // text without the where clause.
                        sQueryTableDataSql += (" where " + sSqlEx);
                    }
                    sQueryTableDataSql += _sOrderByRule;
                }
                /*--------------------Start 查詢重複項目的時候有特殊的信息---------------------*/

                bReturn = QueryAllTableInfosByFullSql(sQueryTableDataSql, out nOleDbStatus, out queueUIDCATableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }

        public static bool QueryAllTableInfos(ref UIDCATableValue objQueryDepends, ref UIDCATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDCATableValue> queueUIDCATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDCATableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bReturn = false;
            try
            {
                // With false, GenerateExcuteSqlEx produces filter conditions instead of set
                // assignments.
                bool bIsUpdateSetNeeded = false;
                bool bIsLeftQueryDependEmpty = false;
                string sSqlEx = string.Empty;

                // These start null and are allocated inside GenerateExcuteSqlEx only when the
                // matching filter object is non-null; nothing in this method reads them
                // afterwards.
                Dictionary<string, DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;                          //用于传递给表插入函数使用的字典
                Dictionary<string, DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnlyDenyDepend = null;                //用于传递给表插入函数使用的字典

                string sSqlExGenrateOuterQueryDepend;
                GenerateExcuteSqlEx(bIsUpdateSetNeeded, ref objQueryDepends, out sSqlExGenrateOuterQueryDepend, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlExGenrateOuterQueryDepend != null && sSqlExGenrateOuterQueryDepend.Length > 0)
                {
                    // This flag becomes true when the positive filter produced text, and it
                    // decides whether the deny fragment needs a joining " and ".
                    bIsLeftQueryDependEmpty = true;
                    sSqlEx += (sSqlExGenrateOuterQueryDepend);
                }

                string sSqlExGenrateOuterDenyQueryDepend;
                // The trailing true marks this as the deny filter. A null objQueryDenyDepends
                // yields an empty fragment, and the query is then filtered by objQueryDepends
                // alone.
                GenerateExcuteSqlEx(bIsUpdateSetNeeded, ref objQueryDenyDepends, out sSqlExGenrateOuterDenyQueryDepend, ref listColumnNameValueMapForInsertUsageOnlyDenyDepend, true);
                if (sSqlExGenrateOuterDenyQueryDepend != null && sSqlExGenrateOuterDenyQueryDepend.Length > 0)
                {
                    // Example: positive "P" and deny "D" give "P and D"; only deny gives "D"; both
                    // empty give an empty string, and QueryAllTableInfosEx then adds no where
                    // clause, or no extra condition in duplicate mode.
                    sSqlEx += ((bIsLeftQueryDependEmpty ? " and " : "") + sSqlExGenrateOuterDenyQueryDepend);
                }

                // The combined condition and the flag go down the chain, so the duplicate rule in
                // QueryAllTableInfosEx also applies to queries built from filter objects.
                bReturn = QueryAllTableInfosEx(sSqlEx, out nOleDbStatus, out queueUIDCATableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }

        // 用于更新表格列内容
        public static bool UpdateTableInfos(ref UIDCATableValue objTableNeedUpdateValues, ref UIDCATableValue objQueryDepends, ref UIDCATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, string sTableName = _sTableName)
        {
            bool bReturn = false;
            nOleDbStatus = ConnectionState.Closed;

            try
            {
                // sTableName defaults to the UIDCA table. Any other name passed in still gets
                // column names taken from UIDCATableValue.
                string sUpdateSqlPrefix = "update " + sTableName;

                // True makes GenerateExcuteSqlEx emit set assignments for the non-empty fields of
                // objTableNeedUpdateValues.
                bool bIsUpdateSetNeeded = true;
                Dictionary<string, DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;                          //用于传递给表插入函数使用的字典
                Dictionary<string, DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnlyDenyDepend = null;                //用于传递给表插入函数使用的字典

                string sSqlExGenrateOuterSetPart;
                GenerateExcuteSqlEx(bIsUpdateSetNeeded, ref objTableNeedUpdateValues, out sSqlExGenrateOuterSetPart, ref listColumnNameValueMapForInsertUsageOnly);
                // If no field produced an assignment, or objTableNeedUpdateValues is null, the
                // method returns false without touching the database.
                if (StringHelper.IsEmpty(ref sSqlExGenrateOuterSetPart))
                {
                    return bReturn;
                }
                else
                {
                    sUpdateSqlPrefix += (" set " + sSqlExGenrateOuterSetPart);
                }

                bool bIsLeftQueryDependEmpty = false;
                string sSqlExGenrateOuterQueryDepend;
                // The dictionary filled while building the set part is passed again here rather
                // than a fresh one, while the deny part below gets its own.
                GenerateExcuteSqlEx(false, ref objQueryDepends, out sSqlExGenrateOuterQueryDepend, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlExGenrateOuterQueryDepend != null && sSqlExGenrateOuterQueryDepend.Length > 0)
                {
                    bIsLeftQueryDependEmpty = true;
                    sUpdateSqlPrefix += (" where " + sSqlExGenrateOuterQueryDepend);
                }

                string sSqlExGenrateOuterDenyQueryDepend;
                GenerateExcuteSqlEx(false, ref objQueryDenyDepends, out sSqlExGenrateOuterDenyQueryDepend, ref listColumnNameValueMapForInsertUsageOnlyDenyDepend, true);
                if (sSqlExGenrateOuterDenyQueryDepend != null && sSqlExGenrateOuterDenyQueryDepend.Length > 0)
                {
                    // The deny fragment opens the where clause itself when no positive filter
                    // exists. Example: set "S", positive empty, deny "D" gives "update UIDCA set S
                    // where D". If both filters are null or empty, no where clause is added and
                    // the update applies to every row of the table.
                    sUpdateSqlPrefix += ((bIsLeftQueryDependEmpty ? " and " : " where ") + sSqlExGenrateOuterDenyQueryDepend);
                }

                string sErrorMessage;
                // The error text is discarded; the boolean and the connection state are all that
                // reach the caller.
                bReturn = DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sUpdateSqlPrefix, out sErrorMessage, out nOleDbStatus);
                if (!bReturn)
                {
                    return bReturn;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bReturn;
        }
        /// <summary>
        /// Converts generic rows, each a column-to-text dictionary, into UIDCATableValue objects,
        /// one per row and in queue order. Null or missing values are normalised to "-1" along the
        /// way.
        /// </summary>
        internal static void GenerateRowValuesToUIDCAContainer(ref ConcurrentQueue<DatabaseHelper.TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDCATableValue> queueUIDCATableValues)
        {
            queueUIDCATableValues = null;
            try
            {
                // Null or empty input leaves the out queue null rather than empty, so a result
                // with no rows reaches callers as null.
                if (queueTableOneRowValues == null || queueTableOneRowValues.Count <= 0)
                {
                    return;
                }

                string sColumnName = string.Empty;
                string sRealValue = string.Empty;

                // Enumerating a ConcurrentQueue works on a snapshot and dequeues nothing, so the
                // caller's queue is left as it was.
                foreach (DatabaseHelper.TableOneRowValue objTableOneRow in queueTableOneRowValues)
                {
                    // Columns absent from the row keep whatever default values a new
                    // UIDCATableValue has.
                    UIDCATableValue objUIDCAValue = new UIDCATableValue();

                    foreach (KeyValuePair<string, string> objMap in objTableOneRow._dicOneRowValues)
                    {
                        // The per-column try keeps one failing column from discarding the rest of
                        // the row.
                        try
                        {
                            sColumnName = objMap.Key;
                            // Copied to a local because StringHelper.IsEmpty takes a ref argument,
                            // and a property such as objMap.Value cannot be passed by ref.
                            string sMapValue = objMap.Value;
                            // Empty values and the text null, as judged by StringHelper.Compare
                            // with its flag set to true, both become "-1"; any other value is
                            // kept. Example: "" gives "-1", "null" gives "-1", "12" gives "12". A
                            // stored "-1" and a missing value therefore look the same afterwards.
                            sRealValue = StringHelper.IsEmpty(ref sMapValue) ? "-1" : ((StringHelper.Compare(objMap.Value, "null", true)) ? "-1" : objMap.Value);

                            // Column names are matched case-insensitively against the
                            // UIDCATableValue name constants; a column that matches none of them
                            // is silently ignored.
                            if (string.Compare(sColumnName, UIDCATableValue._sCA001, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA001Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA002, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA002Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._smodelname, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._smodelnameValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._soemcode, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._soemcodeValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._shorcur, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._shorcurValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._svercur, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._svercurValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._shormiddle, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._shormiddleValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._shormax, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._shormaxValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._svermiddle, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._svermiddleValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sverdown, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sverdownValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._svermost, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._svermostValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._shorstate, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._shorstateValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sverstate, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sverstateValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA003, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA003Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sdayPowerValue, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sdayPowerValueValue = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA004, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA004Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA005, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA005Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA006, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA006Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA007, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA007Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA008, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA008Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA009, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA009Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA010, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA010Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA011, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA011Value = sRealValue;
                            }
                            else if (string.Compare(sColumnName, UIDCATableValue._sCA012, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDCAValue._sCA012Value = sRealValue;
                            }
                        }
                        catch (Exception exp)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exp, true);
                        }
                    }

                    if (queueUIDCATableValues == null)
                    {
                        // Created lazily on the first row, so any non-empty input yields a
                        // non-null queue. An exception in the outer loop leaves only the rows
                        // queued so far.
                        queueUIDCATableValues = new ConcurrentQueue<UIDCATableValue>();
                    }
                    queueUIDCATableValues.Enqueue(objUIDCAValue);
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// 生成数据库执行语句
        /// </summary>
        /// <param name="bIsUpdateSetPartSql"></param>
        /// <param name="objQueryDepends"></param>
        /// <param name="sSqlEx"></param>
        /// <param name="listColumnNameValueMapForInsertUsageOnly"></param>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDCATableValue objQueryDepends, out string sSqlEx, ref Dictionary<string, DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend = false)
        {
            // The result is an empty string when objQueryDepends is null, and in that case the
            // dictionary is neither created nor changed.
            sSqlEx = string.Empty;
            try
            {
                if (objQueryDepends == null)
                {
                    return;
                }

                if (listColumnNameValueMapForInsertUsageOnly == null)
                {
                    // Allocated here so the DataHelper calls below always receive a non-null
                    // dictionary by ref; the caller's variable then holds this new instance.
                    listColumnNameValueMapForInsertUsageOnly = new Dictionary<string, DatabaseHelper.ColumnNameNValue>();
                }

                // Each call appends, through the ref sSqlEx, whatever DataHelper produces for one
                // column, so the order of these lines sets the order of fragments in the output.
                // bIsUpdateSetPartSql and bIsDenyDepend pass through unchanged, which is how one
                // method serves set lists, positive filters and deny filters. A new
                // UIDCATableValue column needs a line here, a branch in
                // GenerateRowValuesToUIDCAContainer and, for inserts, an entry in
                // InsertTableInfos.
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA001, objQueryDepends._sCA001Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA002, objQueryDepends._sCA002Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._smodelname, objQueryDepends._smodelnameValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._soemcode, objQueryDepends._soemcodeValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._shorcur, objQueryDepends._shorcurValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._svercur, objQueryDepends._svercurValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._shormiddle, objQueryDepends._shormiddleValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._shormax, objQueryDepends._shormaxValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._svermiddle, objQueryDepends._svermiddleValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sverdown, objQueryDepends._sverdownValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._svermost, objQueryDepends._svermostValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._shorstate, objQueryDepends._shorstateValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sverstate, objQueryDepends._sverstateValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA003, objQueryDepends._sCA003Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sdayPowerValue, objQueryDepends._sdayPowerValueValue, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA004, objQueryDepends._sCA004Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA005, objQueryDepends._sCA005Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA006, objQueryDepends._sCA006Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA007, objQueryDepends._sCA007Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA008, objQueryDepends._sCA008Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA009, objQueryDepends._sCA009Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA010, objQueryDepends._sCA010Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA011, objQueryDepends._sCA011Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
                DataHelper.GenerateExcuteSQLFromTableColumnValue(bIsUpdateSetPartSql, bIsDenyDepend, UIDCATableValue._sCA012, objQueryDepends._sCA012Value, ref sSqlEx, false, ref listColumnNameValueMapForInsertUsageOnly);
            }
            catch (Exception exp)
            {
                // An exception part-way through leaves sSqlEx holding only the fragments built so
                // far, and callers then use that partial text as if it were complete.
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

#pragma warning restore IDE0060 // Remove unused parameter
#pragma warning restore CA1822 // Mark members as static

    }
}

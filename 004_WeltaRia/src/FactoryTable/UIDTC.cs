/*
 * Reads rows of the UIDTC table as typed records and uses them to check logins, with cloud login
 * and account-refresh requests passed straight through to CloudDataSwitcherHelper. Table queries
 * go through DataSwitcherHelper and return a ConcurrentQueue of UIDTCTableValue.
 * GenerateRowValuesToUIDTCContainer builds those records from raw column-name/value rows by
 * matching names against the TC001–TC006 constants. LoginUser first initialises the factory
 * database, then reads at most 5000 rows with an optional condition and scans them for the given
 * user name and password. Every method catches its own exceptions, hands them to
 * ExceptionHelper.ExceptionParser and reports failure as false or a null output.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// UIDTC 试验数据 存放体
    /// </summary>
    public class UIDTCTableValues : BaseTableValues<UIDTCTableValue>
    {
        public UIDTCTableValues() : base()
        { }
    }

    /// <summary>
    /// One UIDTC row held as six strings; Json.NET writes and reads each property under the
    /// matching TC constant.
    /// </summary>
    public class UIDTCTableValue
    {
        #region JSon字段的常亮定义  [Start]

        /// <summary>
        /// These names are used by the JsonProperty attributes, by the case-insensitive column
        /// match when rows are converted, and as column names in the filter text, so changing one
        /// changes all three uses.
        /// </summary>
        public const string _sTC001 = "TC001";
        public const string _sTC002 = "TC002";
        public const string _sTC003 = "TC003";
        public const string _sTC004 = "TC004";
        public const string _sTC005 = "TC005";
        public const string _sTC006 = "TC006";


        #endregion  [End]

        #region 字段值属性  [Start] 
         
        /// <summary>
        /// 账户
        /// </summary>
        [JsonProperty(_sTC001)]
        public string _sTC001Value { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty(_sTC002)]
        public string _sTC002Value { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        [JsonProperty(_sTC003)]
        public string _sTC003Value { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(_sTC004)]
        public string _sTC004Value { get; set; }

        /// <summary>
        /// 账户所属的工厂名称
        /// </summary>
        [JsonProperty(_sTC005)]
        public string _sTC005Value { get; set; }

        /// <summary>
        /// 账户所属的工厂编号
        /// </summary>
        [JsonProperty(_sTC006)]
        public string _sTC006Value { get; set; }

        #endregion  [End]
    }

    public class UIDTC_LoginHelper
    {
        /// <summary>
        /// Passed to DataSwitcherHelper so it knows which factory table the query result is parsed
        /// for.
        /// </summary>
        private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTC;

        /// <summary>
        /// Spliced unquoted into the select statement built in QueryAllTableInfosEx.
        /// </summary>
        private const string _sTableName = "UIDTC";

        #region 数据库读取工具  [Start] 

        /// <summary>
        /// 从云端查询 更换账户时候的权限账户
        /// </summary>
        public static bool QueryCloudRefreshAccountCodeFromClient(out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            // Outputs are set before the try block so callers get defined values even when the
            // forwarded call throws.
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bOperationResult = false;
            try
            {
                bOperationResult = CloudDataSwitcherHelper.QueryCloudRefreshAccountCodeFromClient(out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception err)
            {
                // The exception is handled here and not rethrown, so bOperationResult stays false.
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
            return bOperationResult;
        }

        public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTCTableValue> queueUIDTCTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTCTableValues = null;
            nOleDbStatus = ConnectionState.Closed;

            bool bOperationResult = false;
            try
            {
                // sQuerySql is sent unchanged as the complete statement, and the final argument
                // passed here is always false.
                bOperationResult = DataSwitcherHelper.QueryUIDTCTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTCTableValues, false);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
            return bOperationResult;
        }

        private static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTCTableValue> queueUIDTCTableValues)
        {
            bool bOperationResult = false;
            queueUIDTCTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // sSqlEx is appended after one space with no WHERE added, so it must bring its own
                // keyword; for example " where TC001='a'" gives "select Top 5000 *  from UIDTC
                // where TC001='a'", and an empty sSqlEx returns the first 5000 rows unfiltered.
                string sSql = @"select Top 5000 *  from " + _sTableName + @" " + sSqlEx;
                bOperationResult = QueryAllTableInfosByFullSql(sSql, out nOleDbStatus, out queueUIDTCTableValues, false);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
            return bOperationResult;
        }

        #endregion  [End] 

        #region UIDM 记录 的专属登陆器  [Start]

        #region 登陆器主函数

        /// <summary>
        /// 实现远程登陆
        /// </summary>
        public static bool QueryCloudLoginFromClient(bool bIsRemoteServerInterface, string sAccount, string sPassword, out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;

            bool bOperationResult = false;
            try
            {
                // The remote flag, account and password are forwarded unchanged; status and both
                // messages come only from CloudDataSwitcherHelper.
                bOperationResult = CloudDataSwitcherHelper.QueryCloudLoginFromClient(bIsRemoteServerInterface, sAccount, sPassword, out nOleDbStatus, out sReturnMsg, out sReturnErrorMsg);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
            return bOperationResult;
        }

        /// <summary>
        /// UIDM 登陆用的
        /// </summary>
        /// <param name="nFactoryLoginType">正常登陆，无参数登陆，存根登陆</param>
        /// <param name="sSqlEx">SQL 表达式</param>
        /// <param name="sUserName">用户名</param>
        /// <param name="sPassword">密码</param>
        public static bool LoginUser(FactoryLoginType nFactoryLoginType, string sSqlEx, string sUserName, string sPassword, out ConnectionState nOleDbStatus, out UIDTCTableValue objUIDTCTableValue)
        {
            bool bResult = false;
            objUIDTCTableValue = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // An empty user name fails at once, before any database initialisation happens.
                if (StringHelper.IsEmpty(ref sUserName))
                {
                    return bResult;
                }

                string sLogInfo = string.Empty;
                // The database has to be initialised for this login type before any query; if that
                // fails, false is returned and nOleDbStatus stays Closed.
                if (!FactoryOLEDBHelper.InitFactoryDatabase(nFactoryLoginType, out sLogInfo))
                {
                    return bResult;
                }

                // For the Null and Error login types the result is true with no query, and
                // objUIDTCTableValue stays null, so a true result does not always mean a record
                // was found.
                if (nFactoryLoginType == FactoryLoginType.FactoryLoginType_Null || nFactoryLoginType == FactoryLoginType.FactoryLoginType_Error)
                {
                    bResult = true;
                    return bResult;
                }
                ConcurrentQueue<UIDTCTableValue> queueUIDTCTableValues;
                // A failed query returns false; the table is read only after initialisation has
                // succeeded.
                if (!QueryAllTableInfosEx(sSqlEx, out nOleDbStatus, out queueUIDTCTableValues))
                {
                    return bResult;
                }
                // Rows are scanned in queue order, null entries are skipped, and the first
                // matching row is returned; rows past the 5000 limit are never seen.
                foreach (UIDTCTableValue objUIDTCTableValueSource in queueUIDTCTableValues)
                {
                    if (objUIDTCTableValueSource == null)
                    {
                        continue;
                    }
                    // The TC001 value is compared with the user name ignoring case, and the TC002
                    // value with the password exactly; stored "Admin"/"Pw" matches input
                    // "admin"/"Pw" but not "admin"/"pw".
                    if ((string.Compare(objUIDTCTableValueSource._sTC001Value, sUserName, StringComparison.OrdinalIgnoreCase) == 0) && (string.Compare(objUIDTCTableValueSource._sTC002Value, sPassword, StringComparison.Ordinal) == 0))
                    {
                        objUIDTCTableValue = objUIDTCTableValueSource;
                        bResult = true;
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
            return bResult;
        }

        #endregion

        /// <summary>
        /// Each raw row becomes a new UIDTCTableValue; columns whose names match none of the six
        /// constants are ignored, and a constant with no column leaves its property null.
        /// </summary>
        internal static void GenerateRowValuesToUIDTCContainer(ref ConcurrentQueue<DatabaseHelper.TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTCTableValue> queueUIDTCTableValues)
        {
            // The output is created only when the first row is added, so an empty input leaves it
            // null, not an empty queue.
            queueUIDTCTableValues = null;
            try
            {
                string sFieldName = string.Empty;
                foreach (var objTableOneRowValues in queueTableOneRowValues)
                {
                    UIDTCTableValue objUIDTCTableValue = new UIDTCTableValue();
                    // If two column names differ only by case, both match the same constant, and
                    // the one enumerated later overwrites the earlier value.
                    foreach (KeyValuePair<string, string> objKeyValuePair in objTableOneRowValues._dicOneRowValues)
                    {
                        sFieldName = objKeyValuePair.Key;
                        // The per-column try means one failing column does not drop the rest of
                        // the row.
                        try
                        {
                            if (string.Compare(sFieldName, UIDTCTableValue._sTC001, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTCTableValue._sTC001Value = objKeyValuePair.Value;
                            }
                            else if (string.Compare(sFieldName, UIDTCTableValue._sTC002, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTCTableValue._sTC002Value = objKeyValuePair.Value;
                            }
                            else if (string.Compare(sFieldName, UIDTCTableValue._sTC003, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTCTableValue._sTC003Value = objKeyValuePair.Value;
                            }
                            else if (string.Compare(sFieldName, UIDTCTableValue._sTC004, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTCTableValue._sTC004Value = objKeyValuePair.Value;
                            }
                            else if (string.Compare(sFieldName, UIDTCTableValue._sTC005, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTCTableValue._sTC005Value = objKeyValuePair.Value;
                            }
                            else if (string.Compare(sFieldName, UIDTCTableValue._sTC006, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objUIDTCTableValue._sTC006Value = objKeyValuePair.Value;
                            }
                        }
                        catch (Exception err)
                        {
                            ExceptionHelper.ExceptionParser(false, ref err, true);
                        }
                    }
                    // Lazy creation of the queue, shared by every row in the loop.
                    if (queueUIDTCTableValues == null)
                    {
                        queueUIDTCTableValues = new ConcurrentQueue<UIDTCTableValue>();
                    }
                    queueUIDTCTableValues.Enqueue(objUIDTCTableValue);
                }
            }
            catch (Exception err)
            {
                // If the outer loop throws, rows already converted stay in the output queue.
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        /// <summary>
        /// Builds an AND-joined condition from every non-empty property, in TC001 to TC006 order,
        /// with no WHERE keyword; for example TC001 "O'Neil" and TC003 "2" give "TC001='O''Neil'
        /// and TC003='2'", and when objQueryDepends is null or all properties are empty the result
        /// is an empty string.
        /// </summary>
        private static void GenerateExcuteSqlEx(ref UIDTCTableValue objQueryDepends, out string sSqlEx, bool bIsDenyDepend = false)
        {
            sSqlEx = string.Empty;
            try
            {
                if (objQueryDepends == null)
                {
                    return;
                }

                // bIsDenyDepend changes every comparison from = to !=, for example
                // TC001!='O''Neil'; the opening quote is part of this marker, and the closing
                // quote is added after each value.
                string sIsDenyMark = bIsDenyDepend ? "!=" + @"'" : "=" + @"'";
                if (objQueryDepends._sTC001Value != null && objQueryDepends._sTC001Value.Length > 0)
                {
                    // " and " is inserted only once a condition has already been written, so the
                    // text never starts with it.
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        sSqlEx += " and ";
                    }
                    // Single quotes inside the value are doubled so the value does not end the
                    // literal early.
                    sSqlEx = sSqlEx + UIDTCTableValue._sTC001 + sIsDenyMark + objQueryDepends._sTC001Value.Replace("'", "''") + @"'";
                }
                if (objQueryDepends._sTC002Value != null && objQueryDepends._sTC002Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        sSqlEx += " and ";
                    }
                    sSqlEx = sSqlEx + UIDTCTableValue._sTC002 + sIsDenyMark + objQueryDepends._sTC002Value.Replace("'", "''") + @"'";
                }

                if (objQueryDepends._sTC003Value != null && objQueryDepends._sTC003Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        sSqlEx += " and ";
                    }
                    sSqlEx = sSqlEx + UIDTCTableValue._sTC003 + sIsDenyMark + objQueryDepends._sTC003Value.Replace("'", "''") + @"'";
                }
                if (objQueryDepends._sTC004Value != null && objQueryDepends._sTC004Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        sSqlEx += " and ";
                    }
                    sSqlEx = sSqlEx + UIDTCTableValue._sTC004 + sIsDenyMark + objQueryDepends._sTC004Value.Replace("'", "''") + @"'";
                }
                if (objQueryDepends._sTC005Value != null && objQueryDepends._sTC005Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        sSqlEx += " and ";
                    }
                    sSqlEx = sSqlEx + UIDTCTableValue._sTC005 + sIsDenyMark + objQueryDepends._sTC005Value.Replace("'", "''") + @"'";
                }
                if (objQueryDepends._sTC006Value != null && objQueryDepends._sTC006Value.Length > 0)
                {
                    if (sSqlEx != null && sSqlEx.Length > 0)
                    {
                        sSqlEx += " and ";
                    }
                    sSqlEx = sSqlEx + UIDTCTableValue._sTC006 + sIsDenyMark + objQueryDepends._sTC006Value.Replace("'", "''") + @"'";
                }
            }
            catch (Exception err)
            {
                // After an exception, sSqlEx keeps the conditions built so far.
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }
        #endregion
    }
}

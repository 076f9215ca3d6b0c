/*
 * Routes reads and writes of factory tables to one of two places. When running as the tool, the
 * request goes over HTTP to an agent service; otherwise it runs against a local or SQL Server
 * database. Every public entry point first turns a FactoryTableType into a TablePurposeInAgentSrv,
 * then asks IsRequestToAgentService which side it is on. That call also prepares the OleDbHelper
 * for that purpose. On the tool side, SQL text is sent as a REQSQL request through
 * RequestAgentServiceDataValues; the reply is parsed, decrypted by AnalysisDynamicResponse and,
 * for queries, deserialized from JSON into typed rows. On the service side, the SQL runs through
 * OleDbHelper or SqlServerHelper and per-table helpers convert the raw rows. Every method catches
 * its exceptions, hands them to ExceptionHelper and reports the outcome only through a bool and
 * out parameters.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Text;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.Defines;
using WeltaRia.FactoryTable;
using Newtonsoft.Json;
using CynoNia.Model.Cloud;

namespace WeltaRia.DataInterface
{
    /// <summary>
    /// Holds no fields, so each call works out its side again and nothing carries over between
    /// calls; the order in which the public methods are called does not matter to this class.
    /// </summary>
    internal class DataSwitcherHelper
    {
        ////是否為業主端請求代理服務後台
        private static bool IsRequestToAgentService(TablePurposeInAgentSrv nTablePurposeInAgentSrv, out OleDbHelper objLocalOleDbHelper)
        {
            // Returns true only when IVYPublisherDefines.IsIVYTool reports the tool side. The
            // table purpose never changes the result; it only selects which database
            // EnsureAgentServiceDatabase prepares. Callers read true as "send over HTTP" and false
            // as "run locally with objLocalOleDbHelper".
            bool _blRet = false;
            // Cleared first so that an out value exists even if the try block fails before
            // EnsureAgentServiceDatabase assigns it.
            objLocalOleDbHelper = null;
            try
            {
                //若是工具端才需要轉換
                _blRet = IVYPublisherDefines.IsIVYTool();
                // Runs on both sides, so the tool side also prepares the database for the purpose
                // even though its callers go over HTTP. On the service side, the helper returned
                // here is the connection the local branches pass on to OleDbHelper.
                FactoryOLEDBHelper.EnsureAgentServiceDatabase(nTablePurposeInAgentSrv, out objLocalOleDbHelper);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed. The method then returns whatever the flag
                // held when the exception hit, which is false if IsIVYTool itself threw.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        private static void AnalysisDynamicResponse(int nResult, ref object objDynamicResponse, out string sDataValues,
            out string sErrorMessages)
        {
            // Both outputs start empty, and at most one of them is filled: data on success, error
            // text on failure.
            sDataValues = string.Empty;
            sErrorMessages = string.Empty;
            try
            {
                // A result of zero is the success code, and only then is RetData read. Any other
                // code reads RetNote instead, so a failed reply never yields data.
                if (nResult == 0)
                {
                    // The reply is used through dynamic, so member lookup happens at run time. A
                    // reply object without RetData throws a binder exception, which the catch
                    // below logs, leaving the outputs as they stood.
                    if (objDynamicResponse != null && ((dynamic)objDynamicResponse).RetData != null)
                    {
                        sDataValues = (string)((dynamic)objDynamicResponse).RetData;
                    }

                    #region agin decode
                    //目前僅是桌面客戶端與雲端之間傳輸時，必須加解密傳輸
                    if (StringHelper.IsEmpty(ref sDataValues))
                    {
                        return;
                    }
                    // Undoes the transport wrapping in reverse order. AESHelper.Decrypt yields
                    // Base64 text, FromBase64String turns that into bytes, and Encoding.Default
                    // turns the bytes into the final string. The sender therefore has to have
                    // produced bytes in the same default encoding for the text to come back
                    // intact.
                    sDataValues = Encoding.Default.GetString(StringHelper.FromBase64String(AESHelper.Decrypt(sDataValues)));
                    #endregion
                }
                else
                {
                    // The note, when present, becomes the error text that
                    // RequestAgentServiceDataValues hands back to its caller.
                    if (objDynamicResponse != null && ((dynamic)objDynamicResponse).RetNote != null)
                    {
                        sErrorMessages = (string)((dynamic)objDynamicResponse).RetNote;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the dynamic lookups or from decoding end here; they are logged and
                // not rethrown.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        ////向代理服務請求對應資料集
        public static bool RequestAgentServiceDataValues(IVYHttpHeaderType nIVYHttpHeaderType,
            string sInputCmd, ref ConnectionState nOleDbStatus, out string sDataValues,
            out string sErrorMessages, bool bIsRemoteServerInterface = false)
        {
            // nOleDbStatus is passed by ref, so every early return leaves the caller's value as it
            // came in. Only a reply that reaches the parse step overwrites it.
            bool _blRet = false;
            sDataValues = string.Empty;
            sErrorMessages = string.Empty;
            try
            {
                #region 檢查可否連線
                // In offline tool mode no request is built, and false returns with both outputs
                // empty and no error text.
                if (IVYPublisherDefines.IsOfflineToolMode())
                {
                    return _blRet;
                }
                // bIsRemoteServerInterface selects which agent address is used. An empty address
                // means none is configured, and the call fails without any network attempt.
                string strIVYFactoryHttpServerUrl = IVYFactoryDatabaseHelper.GetAgentServiceHttpUrl(bIsRemoteServerInterface);
                if (StringHelper.IsEmpty(ref strIVYFactoryHttpServerUrl))
                {
                    return _blRet;
                }
                string sHeaderKey = string.Empty;
                // Starts as the caller's command unchanged; only the REQSQL case rewrites it.
                string _sInputCmd = sInputCmd;
                switch (nIVYHttpHeaderType)
                {
                    // SQL travels as a query-string value and can hold spaces, quotes, '&' or '=',
                    // so it is URL-encoded first. The debug log receives the unencoded text.
                    case IVYHttpHeaderType.REQSQL:
                        _sInputCmd = StringHelper.EncodeUrlToString(sInputCmd);
                        sHeaderKey = nameof(IVYHttpHeaderType.REQSQL);
                        LogHelper.WriteDebugLog(
                            (int)DebugLogType.Info, LogWriteFilter._nToolDebugLog, sInputCmd
                            );
                        break;
                    // REQCMD and REQCLOUDCMD send the command text as given. Any '&' or '=' inside
                    // it would be read as query-string syntax, so these commands must already be
                    // URL-safe.
                    case IVYHttpHeaderType.REQCMD:
                        sHeaderKey = nameof(IVYHttpHeaderType.REQCMD);
                        break;
                    case IVYHttpHeaderType.REQCLOUDCMD://工具端請求雲端服務
                        sHeaderKey = nameof(IVYHttpHeaderType.REQCLOUDCMD);
                        break;
                    // Any other header type is rejected here, before a URL is built, with false
                    // and empty outputs.
                    default:
                        return _blRet;
                }
                #endregion

                // Builds "<address>?PCMAC=<mac>&<header>=<command>". For example, a REQCMD call
                // with command X yields "<address>?PCMAC=<mac>&REQCMD=X". The key comes from
                // nameof, so renaming an IVYHttpHeaderType member also changes the key sent to the
                // service. The MAC of this machine, from WindowInfos, always travels as PCMAC.
                _blRet = IVYCloudCommonHelper.QueryHttpInfos(
                    string.Format("{0}?{1}={2}&{3}={4}", strIVYFactoryHttpServerUrl,
                    "PCMAC", WindowInfos.GetMacByNetworkInterface(), sHeaderKey, _sInputCmd), out string _sResponse
                    );
                // A transport failure returns at once. The raw response text becomes the error
                // message, sDataValues stays empty, and nOleDbStatus is untouched.
                if (!_blRet)
                {
                    sErrorMessages = _sResponse;
                    return _blRet;
                }

                // Parses the reply text into a success flag, a numeric result, a connection state
                // written straight into the caller's nOleDbStatus, and a dynamic object for
                // AnalysisDynamicResponse.
                StringHelper.ParseCmdRespToResult(
                    ref _sResponse, out _blRet, out int result, out nOleDbStatus, out object objDynamicResponse
                    );
                // Decoding happens before the result check, so on success sDataValues already
                // holds plain text when the method returns.
                AnalysisDynamicResponse(result, ref objDynamicResponse, out sDataValues, out sErrorMessages);
                // Success is decided by the result code alone; the flag from the parse step is
                // replaced here. For example, a reply carrying result 1 returns false with
                // sErrorMessages taken from RetNote.
                _blRet = result == 0;
            }
            catch (Exception ex)
            {
                // Exceptions from any step are logged and swallowed; outputs keep whatever had
                // been assigned before the failure.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        private static void TransTableTypeToTablePurposeInAgentSrv(FactoryTableType nFactoryTableType, out TablePurposeInAgentSrv nTablePurposeInAgentSrv)
        {
            // The default is assigned before the try, so the out value is always set and falls
            // back to the log database.
            nTablePurposeInAgentSrv = TablePurposeInAgentSrv.AgentSrvLog;
            try
            {
                // IVYTA maps to the source database; UIDCA and WORAA map to config; UIDTA and
                // UIDTC map to publish. UIDTB, UIDTD and every type without a case fall into the
                // log database. A new table type added without a case here will therefore be
                // prepared as a log table.
                switch (nFactoryTableType)
                {
                    //無桌面端業主資訊
                    case FactoryTableType.IVYTA:
                        nTablePurposeInAgentSrv = TablePurposeInAgentSrv.AgentSrvSource;
                        break;
                    case FactoryTableType.UIDCA:
                    case FactoryTableType.WORAA:
                        nTablePurposeInAgentSrv = TablePurposeInAgentSrv.AgentSrvConfig;
                        break;
                    case FactoryTableType.UIDTA:
                    case FactoryTableType.UIDTC:
                        nTablePurposeInAgentSrv = TablePurposeInAgentSrv.AgentSrvPublish;
                        break;
                    case FactoryTableType.UIDTB:
                    case FactoryTableType.UIDTD:
                    default:
                        nTablePurposeInAgentSrv = TablePurposeInAgentSrv.AgentSrvLog;
                        break;
                }

            }
            catch (Exception _ex)
            {
                ExceptionHelper.ExceptionParser(false, ref _ex, true);
            }
        }
        #region 後台自動備份(工具發布列表UIDTA/代理主機列表IVYTA)
        /// <summary>
        /// Executes the given SQL text against the SQL Server named by the connection string, but
        /// only on the service side. On the tool side it returns false without touching the server.
        /// The AgentSrvPublish purpose passed to the side check only decides which local database
        /// is prepared along the way.
        /// </summary>
        public static bool BackupTableInfosFromAgentServerCallToSqlServer(
            string sSqlClientConnectionToServiceSQLServer,
            string sSQLNeedToExcute)
        {
            bool blRet = false;
            try
            {
                //只能開放本機呼叫
                if (IsRequestToAgentService(TablePurposeInAgentSrv.AgentSrvPublish, out OleDbHelper _))
                {
                    // Tool side: nothing is executed, and false is returned.
                    return blRet;
                }
                // The result is exactly what SqlServerHelper reports; this layer adds no checks on
                // the statement or the connection string.
                blRet = SqlServerHelper.BackupTableInfosFromAgentServerCallToSqlServer(
                        sSqlClientConnectionToServiceSQLServer, sSQLNeedToExcute);
            }
            catch (Exception _ex)
            {
                ExceptionHelper.ExceptionParser(false, ref _ex, true);
            }
            return blRet;
        }

        /// <summary>
        /// Same side rule as the statement backup, but SqlServerHelper receives a procedure name, a
        /// table name, a table type name and the rows to send. The DataTable is taken with in, so
        /// this method cannot reassign the caller's reference.
        /// </summary>
        public static bool BackupPublishedUIDTAInfosFromAgentServerCallToSqlServer(
            string sSqlClientConnectionToServiceSQLServer,
            string sProcedureName,
            string sTableName,
            string sTableTypeName,
            in DataTable objDataTable)
        {
            bool blRet = false;
            try
            {
                //只能開放本機呼叫
                if (IsRequestToAgentService(TablePurposeInAgentSrv.AgentSrvPublish, out OleDbHelper _))
                {
                    // Tool side: the procedure is never called and the method reports false.
                    return blRet;
                }
                // The DataTable is forwarded by the same readonly reference. Any changes
                // SqlServerHelper makes to the table's contents are seen by the caller.
                blRet = SqlServerHelper.BackupPublishedUIDTAInfosFromAgentServerCallToSqlServer(
                        sSqlClientConnectionToServiceSQLServer, sProcedureName, sTableName, sTableTypeName, in objDataTable);
            }
            catch (Exception _ex)
            {
                ExceptionHelper.ExceptionParser(false, ref _ex, true);
            }
            return blRet;
        }
        #endregion
        #region 直接進行增刪修平台資料(不使用SP)

        /// <summary>
        /// Dispatches a non-query statement by side. The tool side sends it over HTTP and ignores
        /// the connection string; the service side runs it on SQL Server through that connection
        /// string. Each target checks the side again itself, so the side check and the database
        /// preparation run twice per call.
        /// </summary>
        public static bool ExcuteSqlServerNoQuery(FactoryTableType nFactoryTableType, string sSqlClientConnectionToServiceSQLServer,
            string sQuerySql, out string sResponseAtQueryColumnCount, out ConnectionState nOleDbStatus)
        {
            bool _blRet = false;
            // Outputs are set before the try, so every return path, including a swallowed
            // exception, yields empty text and a Closed state unless a target overwrites them.
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _))
                {
                    // On this path, sResponseAtQueryColumnCount receives the agent's decoded data
                    // text, and the agent's error text is not passed on.
                    _blRet = ExcuteNoQueryFromClientToService(nFactoryTableType, sQuerySql,
                    out sResponseAtQueryColumnCount, out nOleDbStatus);
                }
                else
                {
                    // The connection string is used only on this path; the tool path never reads
                    // it.
                    _blRet = ExcuteSqlServerNoQueryFromServiceToClient(nFactoryTableType,
                    sSqlClientConnectionToServiceSQLServer, sQuerySql, out sResponseAtQueryColumnCount, out nOleDbStatus);
                }
            }
            catch (Exception _ex)
            {
                ExceptionHelper.ExceptionParser(false, ref _ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Same dispatch as ExcuteSqlServerNoQuery, except that the service side runs the statement
        /// on the local OleDb database chosen by the table's purpose instead of on a SQL Server
        /// connection string.
        /// </summary>
        public static bool ExcuteNoQuery(FactoryTableType nFactoryTableType, string sQuerySql, out string sResponseAtQueryColumnCount
            , out ConnectionState nOleDbStatus)
        {
            bool _blRet = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _))
                {
                    _blRet = ExcuteNoQueryFromClientToService(nFactoryTableType, sQuerySql,
                    out sResponseAtQueryColumnCount, out nOleDbStatus);
                }
                else//服務端由Agent Service來執行
                {
                    // The purpose derived above decides which local database
                    // ExcuteNoQueryFromServiceToClient prepares and runs the statement on.
                    _blRet = ExcuteNoQueryFromServiceToClient(nFactoryTableType, sQuerySql, out sResponseAtQueryColumnCount, out nOleDbStatus);
                }

            }
            catch (Exception _ex)
            {
                ExceptionHelper.ExceptionParser(false, ref _ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Public and self-guarding: called directly on the service side, it returns false rather
        /// than making an HTTP request.
        /// </summary>
        public static bool ExcuteNoQueryFromClientToService(FactoryTableType nFactoryTableType, string sQuerySql, out string sResponseAtQueryColumnCount
            , out ConnectionState nOleDbStatus)
        {
            bool _blRet = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                //只能開放本機呼叫
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                // The purpose passed here only affects database preparation. The early return
                // depends solely on whether this process is the tool.
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _))
                {
                    return _blRet;
                }
                // Sent as REQSQL, so the statement is URL-encoded and written to the debug log
                // before it leaves. The decoded reply becomes sResponseAtQueryColumnCount, and the
                // error text is dropped into a discard, so a caller sees only false on failure.
                _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out sResponseAtQueryColumnCount, out string _);
                if (!_blRet)
                {
                    return _blRet;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Mirror of the tool-side guard: on the tool side it returns false, so SQL Server
        /// statements run only where this process is not the tool.
        /// </summary>
        public static bool ExcuteSqlServerNoQueryFromServiceToClient(FactoryTableType nFactoryTableType,
            string sSqlClientConnectionToServiceSQLServer,
            string sQuerySql, out string sResponseAtQueryColumnCount, out ConnectionState nOleDbStatus)
        {
            bool _blRet = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                //只能開放服務端呼叫
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                if (IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _))
                {
                    return _blRet;
                }
                // The connection state and response text come straight from SqlServerHelper; false
                // from it is returned unchanged.
                _blRet = SqlServerHelper.DataTableExcuteNoQuery(sSqlClientConnectionToServiceSQLServer,
                    sQuerySql, out sResponseAtQueryColumnCount, out nOleDbStatus
                    );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Runs the statement on the OleDb database prepared for the table's purpose, and only on
        /// the service side.
        /// </summary>
        public static bool ExcuteNoQueryFromServiceToClient(FactoryTableType nFactoryTableType, string sQuerySql, out string sResponseAtQueryColumnCount,
            out ConnectionState nOleDbStatus)
        {
            bool _blRet = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                //只能開放服務端呼叫
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                // Unlike most side checks, the returned OleDbHelper is kept: it is the connection
                // prepared for this table's purpose, and the statement runs on it.
                if (IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    return _blRet;
                }
                // The helper is passed by ref, so OleDbHelper may replace the local variable's
                // instance; only the local copy here sees that.
                _blRet = OleDbHelper.DataTableExcuteNoQuery(
                    sQuerySql, ref _objLocalOleDbHelper, out sResponseAtQueryColumnCount, out nOleDbStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        #endregion
        #region 查詢資料表集
        /// <summary>
        /// Returns a query's rows as a queue of IVYTATableValue. On the service side the rows come
        /// from the local database; on the tool side they come from the agent's JSON reply. The
        /// queue stays null until rows are actually produced, so callers should test both the
        /// return value and the queue.
        /// </summary>
        public static bool QueryIVYTATableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<IVYTATableValue> queueIVYTATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            // Set before the try so that early returns and swallowed exceptions leave a null queue
            // and a Closed state.
            queueIVYTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    // A fresh container per call. QueryDataTableNameToValues fills its column
                    // information and a queue of untyped rows.
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    // bIsNoLockNumToQueryAllRecords reaches only this local query. The tool branch
                    // below sends just the SQL text, so the flag has no effect there.
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // Converts the untyped rows into IVYTATableValue objects. The conversion
                    // returns nothing, so success rests on the query result alone.
                    IVYTA_PublishHelper.GenerateRowValuesToIVYTAContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueIVYTATableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    // The decoded reply text is expected to be JSON for an IVYTATableValues
                    // object, whose Values list holds the rows.
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // JsonConvert returns null for an empty string or the JSON literal null. An
                    // empty RetData therefore ends here with the queue still null.
                    IVYTATableValues _objDynamicResponse = JsonConvert.DeserializeObject<IVYTATableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    // The queue is always null at this point because it was cleared at entry; it
                    // is created only once a reply object exists.
                    if (queueIVYTATableValues == null)
                    {
                        queueIVYTATableValues = new ConcurrentQueue<IVYTATableValue>();
                    }
                    // Rows are enqueued in the order the JSON lists them, and ConcurrentQueue
                    // dequeues first-in first-out, so callers read them in reply order. A missing
                    // Values list throws inside this loop and is caught below, after the empty
                    // queue has already been created.
                    foreach (IVYTATableValue _obj in _objDynamicResponse.Values)
                    {
                        queueIVYTATableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception _ex)
            {
                ExceptionHelper.ExceptionParser(false, ref _ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Same two-path read as QueryIVYTATableValues, producing UIDCATableValue rows. Called with
        /// FactoryTableType.UIDCA, the local branch runs on the config database.
        /// </summary>
        public static bool QueryUIDCATableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDCATableValue> queueUIDCATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            // Outputs are cleared before any work so every failure path leaves a null queue.
            queueUIDCATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    // Holds the untyped result of the local query until UIDCA_ConfigHelper
                    // converts it.
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // Conversion into the typed queue assigns queueUIDCATableValues directly,
                    // replacing the null set at entry.
                    UIDCA_ConfigHelper.GenerateRowValuesToUIDCAContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDCATableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    // The tool branch sends only the SQL text; the no-lock flag is not forwarded.
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // Deserialization uses the UIDCATableValues wrapper; a reply for a different
                    // table shape yields objects with unset members rather than an error, per
                    // Newtonsoft's default of ignoring unknown JSON properties.
                    UIDCATableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDCATableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDCATableValues == null)
                    {
                        queueUIDCATableValues = new ConcurrentQueue<UIDCATableValue>();
                    }
                    // Copies each row into the queue; the wrapper object is dropped afterwards.
                    foreach (UIDCATableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDCATableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Reads UIDTATableValue rows. Unlike the other queries, it also takes funUnlockQuery,
        /// which gates all-records reads. Called with FactoryTableType.UIDTA, the local branch uses
        /// the publish database.
        /// </summary>
        public static bool QueryUIDTATableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues, bool bIsNoLockNumToQueryAllRecords = false,
            IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    // On the service side, both the no-lock flag and the callback are handed to
                    // OleDbHelper, which decides how to use them.
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords, funUnlockQuery);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTA_PublishHelper turns the untyped rows into the typed queue returned to
                    // the caller.
                    UIDTA_PublishHelper.GenerateRowValuesToUIDTAContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTATableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    // On the tool side, an all-records request must first be approved by the
                    // caller's callback, because the request itself carries no such flag.
                    if (bIsNoLockNumToQueryAllRecords)
                    {
                        // A missing callback, or one that returns false, stops the read before any
                        // HTTP request and returns false with a null queue. When the flag is
                        // false, the callback is never invoked.
                        if (funUnlockQuery == null || !funUnlockQuery())
                        {
                            return false;
                        }
                    }
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is read into the UIDTATableValues wrapper and its Values list
                    // supplies the rows.
                    UIDTATableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTATableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTATableValues == null)
                    {
                        queueUIDTATableValues = new ConcurrentQueue<UIDTATableValue>();
                    }
                    // Rows keep the reply's order in the queue.
                    foreach (UIDTATableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTATableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Reads UIDTBTableValue rows through the same two paths. FactoryTableType.UIDTB has an
        /// explicit case that maps to the log database, so the local branch reads from there.
        /// </summary>
        public static bool QueryUIDTBTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTBTableValue> queueUIDTBTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    // Container for the local query's untyped rows, created anew on each call.
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTB_PublishBKHelper converts the untyped rows into UIDTBTableValue
                    // objects.
                    UIDTB_PublishBKHelper.GenerateRowValuesToUIDTBContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTBTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    // The decoded JSON text arrives in sResp; the error text is discarded.
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // An empty or null JSON reply leaves the queue null and returns early.
                    UIDTBTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTBTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTBTableValues == null)
                    {
                        queueUIDTBTableValues = new ConcurrentQueue<UIDTBTableValue>();
                    }
                    foreach (UIDTBTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTBTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Reads UIDTCTableValue rows. FactoryTableType.UIDTC shares the publish database with
        /// UIDTA, so on the service side both read from the same prepared connection.
        /// </summary>
        public static bool QueryUIDTCTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTCTableValue> queueUIDTCTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTCTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTC_LoginHelper builds the typed queue from the untyped rows.
                    UIDTC_LoginHelper.GenerateRowValuesToUIDTCContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTCTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    // As with the other queries, a failed request returns its false result with
                    // the queue still null.
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The rows arrive wrapped in a UIDTCTableValues object and are unpacked below.
                    UIDTCTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTCTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTCTableValues == null)
                    {
                        queueUIDTCTableValues = new ConcurrentQueue<UIDTCTableValue>();
                    }
                    foreach (UIDTCTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTCTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Reads UIDTDTableValue rows. FactoryTableType.UIDTD is mapped explicitly to the log
        /// database.
        /// </summary>
        public static bool QueryUIDTDTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTDTableValue> queueUIDTDTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTDTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTD_TestFinalResultHelper performs the conversion into typed values.
                    UIDTD_TestFinalResultHelper.GenerateRowValuesToUIDTDContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTDTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The JSON is expected in the UIDTDTableValues shape.
                    UIDTDTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTDTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTDTableValues == null)
                    {
                        queueUIDTDTableValues = new ConcurrentQueue<UIDTDTableValue>();
                    }
                    foreach (UIDTDTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTDTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Reads UIDTHTableValue rows. FactoryTableType.UIDTH has no case in the purpose mapping,
        /// so it falls to the log database by default.
        /// </summary>
        public static bool QueryUIDTHTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTHTableValue> queueUIDTHTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTHTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTH_DevInfoHelper maps each untyped row into a UIDTHTableValue.
                    UIDTH_DevInfoHelper.GenerateRowValuesToUIDTHContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTHTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // Deserialized as UIDTHTableValues; a null result ends the call with no queue.
                    UIDTHTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTHTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTHTableValues == null)
                    {
                        queueUIDTHTableValues = new ConcurrentQueue<UIDTHTableValue>();
                    }
                    foreach (UIDTHTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTHTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Reads UIDTKTableValue rows. FactoryTableType.UIDTK is not listed in the mapping, so it
        /// uses the log database by default.
        /// </summary>
        public static bool QueryUIDTKTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTKTableValue> queueUIDTKTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTKTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTK_AgingTimeHelper builds the typed queue from the untyped rows.
                    UIDTK_AgingTimeHelper.GenerateRowValuesToUIDTKContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTKTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // Deserialized as UIDTKTableValues before its rows are copied out.
                    UIDTKTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTKTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTKTableValues == null)
                    {
                        queueUIDTKTableValues = new ConcurrentQueue<UIDTKTableValue>();
                    }
                    foreach (UIDTKTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTKTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Reads UIDTLTableValue rows. FactoryTableType.UIDTL is not listed in the mapping and
        /// defaults to the log database.
        /// </summary>
        public static bool QueryUIDTLTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTLTableValue> queueUIDTLTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTLTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTL_ModelTestProcessHelper converts the untyped rows.
                    UIDTL_ModelTestProcessHelper.GenerateRowValuesToUIDTLContainer(
                        ref _objTableColumnInfosNRowValues._queueTableOneRowValues, out queueUIDTLTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The rows are expected in the UIDTLTableValues shape.
                    UIDTLTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTLTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTLTableValues == null)
                    {
                        queueUIDTLTableValues = new ConcurrentQueue<UIDTLTableValue>();
                    }
                    foreach (UIDTLTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTLTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Reads UIDTOTableValue rows; FactoryTableType.UIDTO defaults to the log database.
        /// </summary>
        public static bool QueryUIDTOTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTOTableValue> queueUIDTOTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTOTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTO_ProcessNameToSeqHelper produces the typed queue.
                    UIDTO_ProcessNameToSeqHelper.GenerateRowValuesToUIDTOContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTOTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is deserialized as UIDTOTableValues.
                    UIDTOTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTOTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTOTableValues == null)
                    {
                        queueUIDTOTableValues = new ConcurrentQueue<UIDTOTableValue>();
                    }
                    foreach (UIDTOTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTOTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Reads UIDTQTableValue rows; FactoryTableType.UIDTQ defaults to the log database.
        /// </summary>
        public static bool QueryUIDTQTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTQTableValue> queueUIDTQTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTQTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTQ_UIDExVerifyHelper produces the typed queue.
                    UIDTQ_UIDExVerifyHelper.GenerateRowValuesToUIDTQContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTQTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is deserialized as UIDTQTableValues.
                    UIDTQTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTQTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTQTableValues == null)
                    {
                        queueUIDTQTableValues = new ConcurrentQueue<UIDTQTableValue>();
                    }
                    foreach (UIDTQTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTQTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Reads UIDTRTableValue rows; FactoryTableType.UIDTR defaults to the log database.
        /// </summary>
        public static bool QueryUIDTRTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
           out ConcurrentQueue<UIDTRTableValue> queueUIDTRTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTRTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTR_AutoTestItemsHelper produces the typed queue.
                    UIDTR_AutoTestItemsHelper.GenerateRowValuesToUIDTRContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTRTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is deserialized as UIDTRTableValues.
                    UIDTRTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTRTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTRTableValues == null)
                    {
                        queueUIDTRTableValues = new ConcurrentQueue<UIDTRTableValue>();
                    }
                    foreach (UIDTRTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTRTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Reads UIDTSTableValue rows; FactoryTableType.UIDTS defaults to the log database.
        /// </summary>
        public static bool QueryUIDTSTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<UIDTSTableValue> queueUIDTSTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTSTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTS_DevTestResultHelper produces the typed queue.
                    UIDTS_DevTestResultHelper.GenerateRowValuesToUIDTSContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTSTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is deserialized as UIDTSTableValues.
                    UIDTSTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTSTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTSTableValues == null)
                    {
                        queueUIDTSTableValues = new ConcurrentQueue<UIDTSTableValue>();
                    }
                    foreach (UIDTSTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTSTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Reads UIDTTTableValue rows. This query differs in two ways: the service side queries SQL
        /// Server through the given connection string instead of OleDb, and the tool side can
        /// target the remote agent address.
        /// </summary>
        public static bool QueryUIDTTTableValues(bool bIsRemoteServerInterface, FactoryTableType nFactoryTableType, string sSqlClientConnectionToServiceSQLServer,
            string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTTTableValue> queueUIDTTTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueUIDTTTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _))
                {
                    // The OleDbHelper from the side check is discarded here, because this read
                    // goes through SqlServerHelper rather than the prepared local database.
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    // No unlock callback is passed, so any approval an all-records read needs
                    // rests with SqlServerHelper alone.
                    _blRet = SqlServerHelper.QueryDataTableNameToValues(sSqlClientConnectionToServiceSQLServer, sQuerySql,
                        ref _objTableColumnInfosNRowValues, out nOleDbStatus, bIsNoLockNumToQueryAllRecords, null);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // UIDTT_BadTestResultHelper converts the SQL Server rows into typed values.
                    UIDTT_BadTestResultHelper.GenerateRowValuesToUIDTTContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueUIDTTTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    // bIsRemoteServerInterface selects which configured agent address receives the
                    // request.
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql, ref nOleDbStatus, out string sResp,
                        out string _, bIsRemoteServerInterface);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is deserialized as UIDTTTableValues.
                    UIDTTTableValues _objDynamicResponse = JsonConvert.DeserializeObject<UIDTTTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueUIDTTTableValues == null)
                    {
                        queueUIDTTTableValues = new ConcurrentQueue<UIDTTTableValue>();
                    }
                    foreach (UIDTTTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueUIDTTTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }

        /// <summary>
        /// Reads WORAATableValue rows. The tool side can use the remote agent address; the service
        /// side reads the local config database that WORAA is mapped to.
        /// </summary>
        public static bool QueryWORAATableValues(bool bIsRemoteServerInterface, FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<WORAATableValue> queueWORAATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueWORAATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // WORAA_SN_CNOrForeignHelper produces the typed queue.
                    WORAA_SN_CNOrForeignHelper.GenerateRowValuesToWORAAContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueWORAATableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    // As in the UIDTT read, the caller's interface flag chooses the agent address.
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql, ref nOleDbStatus, out string sResp,
                        out string _, bIsRemoteServerInterface);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is deserialized as WORAATableValues.
                    WORAATableValues _objDynamicResponse = JsonConvert.DeserializeObject<WORAATableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueWORAATableValues == null)
                    {
                        queueWORAATableValues = new ConcurrentQueue<WORAATableValue>();
                    }
                    foreach (WORAATableValue _obj in _objDynamicResponse.Values)
                    {
                        queueWORAATableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        /// <summary>
        /// Reads WTTBTableValue rows. FactoryTableType.WTTB has no case in the mapping and defaults
        /// to the log database.
        /// </summary>
        public static bool QueryWTTBTableValues(FactoryTableType nFactoryTableType, string sQuerySql, out ConnectionState nOleDbStatus,
            out ConcurrentQueue<WTTBTableValue> queueWTTBTableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueWTTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool _blRet = false;
            try
            {
                TransTableTypeToTablePurposeInAgentSrv(nFactoryTableType, out TablePurposeInAgentSrv _nTablePurposeInAgentSrv);
                //若為業主端請求需要實際升級工具且嚟自雲端記錄在伺服器上
                if (!IsRequestToAgentService(_nTablePurposeInAgentSrv, out OleDbHelper _objLocalOleDbHelper))
                {
                    TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();
                    _blRet = OleDbHelper.QueryDataTableNameToValues(sQuerySql, ref _objLocalOleDbHelper, ref _objTableColumnInfosNRowValues,
                        out nOleDbStatus, bIsNoLockNumToQueryAllRecords);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // WTTB_WifiTestResultHelper produces the typed queue.
                    WTTB_WifiTestResultHelper.GenerateRowValuesToWTTBContainer(ref _objTableColumnInfosNRowValues._queueTableOneRowValues,
                        out queueWTTBTableValues);
                    _blRet = true;
                }
                else//服務端由Agent Service來執行
                {
                    _blRet = RequestAgentServiceDataValues(IVYHttpHeaderType.REQSQL, sQuerySql,
                    ref nOleDbStatus, out string sResp, out string _);
                    if (!_blRet)
                    {
                        return _blRet;
                    }
                    // The reply is deserialized as WTTBTableValues; null leaves the queue null.
                    WTTBTableValues _objDynamicResponse = JsonConvert.DeserializeObject<WTTBTableValues>(sResp);
                    if (_objDynamicResponse == null)
                    {
                        return _blRet;
                    }
                    if (queueWTTBTableValues == null)
                    {
                        queueWTTBTableValues = new ConcurrentQueue<WTTBTableValue>();
                    }
                    // Copies the reply's rows into the queue in order.
                    foreach (WTTBTableValue _obj in _objDynamicResponse.Values)
                    {
                        queueWTTBTableValues.Enqueue(_obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _blRet;
        }
        #endregion
    }
}

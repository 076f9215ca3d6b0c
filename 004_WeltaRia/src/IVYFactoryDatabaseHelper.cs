/*
 * Static gateway between the UI and the data layer. ConnectToAgentService opens a TCP link to an
 * agent service, probes it with a small SQL query over HTTP and stores its address and URL. The
 * other methods run SQL through DataSwitcherHelper, export queued table rows to CSV, or forward
 * query, insert and update requests to per-table helper classes. Until a connect succeeds,
 * GetAgentServiceIPAddress and the non-remote GetAgentServiceHttpUrl return empty strings. Each
 * method catches its own exceptions, passes them to ExceptionHelper.ExceptionParser and, where it
 * returns a value, falls back to false or an empty string instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using CsvHelper;
using CynoNia.Defines;
using CynoNia.Model.Cloud;
using CynoNia.Model.Tcp;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

using WeltaRia.DataInterface;
using WeltaRia.Defines;
using WeltaRia.FactoryTable;

namespace WeltaRia
{
    /// <summary>
    /// Every member is static, so the stored agent address and URL are shared by all callers in the
    /// process, and each connect overwrites them for everyone.
    /// </summary>
    public class IVYFactoryDatabaseHelper
    {
        //IVYAgentService接口
        static private string _sAgentServiceIPAddress = string.Empty;
        /// <summary>
        /// Both fields start empty and are written only by SetAgentServiceConnectParams, which runs
        /// after the probe query succeeds; the URL is stored with any "\r\n" already removed.
        /// </summary>
        static private string _sAgentServiceUrl = string.Empty;
        //获取服务接口 IP 地址
        public static string GetAgentServiceIPAddress()
        {
            try
            {
                // Returns whatever the last successful ConnectToAgentService stored, or an empty
                // string if none has run yet.
                return _sAgentServiceIPAddress;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Reached only if the try block throws, so callers see the same empty string as before
            // any connection.
            return "";
        }
        //获取服务接口HTTP访问地址
        public static string GetAgentServiceHttpUrl(bool bIsRemoteServerInterface = false)
        {
            try
            {
                // For the remote interface the stored URL is ignored and a fresh one is built on
                // port 9017 from IVYPublisherDefines.GetFirstRemoteAgentServerAddress().
                if (bIsRemoteServerInterface)
                {
                    //远程直连服务时，因为内网地址无法连接获取真正的访问IP，所以尝试一个一个连接递归获取正在连接的远程域名服务地址
                    return string.Format("http://{0}:{1}/", IVYPublisherDefines.GetFirstRemoteAgentServerAddress(), 9017);
                }

                return _sAgentServiceUrl;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return "";
        }
        //SetAgentServiceConnectParams
        private static void SetAgentServiceConnectParams(string sAgentServiceIPAddress, string sAgentServiceUrl)
        {
            try
            {
                // No validation happens here; ConnectToAgentService calls this only after the TCP
                // connect, the HTTP probe and the status checks have all passed.
                _sAgentServiceIPAddress = sAgentServiceIPAddress;
                _sAgentServiceUrl = sAgentServiceUrl;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        //ConnectToThirdPartyServer
        private static bool ConnectToThirdPartyServer(bool bIsPublisherTool,string sAgentServiceIPAddress,Action<string, Byte[]> onDataReceivedCallback,out string sHttpConnectUrl)
        {
            // Assigned before the try so the out parameter always has a value, even when an
            // exception leaves the method early.
            sHttpConnectUrl = string.Empty;
            try
            {
                //web查询接口 服务
                sHttpConnectUrl = string.Format("http://{0}:{1}/", sAgentServiceIPAddress, 9017);

                //测试是否能Tcp连接 服务接口地址
                string sResponseConnectTcp = AsyncTcpClientManager.ConnectAsync(bIsPublisherTool, sAgentServiceIPAddress, 9015, onDataReceivedCallback).Result;
                
                //增加判断重复地址不要覆盖 之前已经连接的远程服务的接口服务地址（注意回调方法需要记录自己的连接IP）---
                string sFirstRemoteAgentServerAddress = IVYPublisherDefines.GetFirstRemoteAgentServerAddress();
                // When the first remote agent address differs from the one just connected, a
                // second connection is opened to it with the same callback, so both connections
                // can deliver data to onDataReceivedCallback.
                if (sFirstRemoteAgentServerAddress != sAgentServiceIPAddress)
                {
                    // .Result blocks the calling thread until the connect finishes; the response
                    // of this second connection is discarded and does not affect the return value.
                    _ = AsyncTcpClientManager.ConnectAsync(bIsPublisherTool, sFirstRemoteAgentServerAddress, 9015, onDataReceivedCallback).Result;
                }

                // Success depends only on the first connection returning a non-empty response
                // string.
                return (!StringHelper.IsEmpty(ref sResponseConnectTcp));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }
        //UrlParams
        private static string GetQueryAgentServiceSimpleSqlUrl(string sAgentServiceHttpUrl)
        {
            try
            {
                // A fixed, trivial SELECT is encoded with StringHelper.EncodeUrlToString so it can
                // travel in the query string as REQSQL.
                string sBase64QuerySql = StringHelper.EncodeUrlToString("SELECT '1'+1");

                return string.Format("{0}?PCMAC={1}&REQSQL={2}", 
                    sAgentServiceHttpUrl, 
                    WindowInfos.GetMacByNetworkInterface(), 
                    sBase64QuerySql);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return string.Empty;
        }

        //ConnectToAgentService
        public static bool ConnectToAgentService(
            bool bIsPublisherTool,
            bool bIsNeedToConnectToServer,
            bool bIsRemoteServerInterface,
            string sAgentServiceIPAddress, 
            string sLocalIPAddress, 
            string sInputUserName,
            string sInputPassword,
            Action<string, Byte[]> onDataReceivedCallback, 
            out string sNotice,
            out bool bIsConnectToNewIP)
        {
            sNotice = string.Empty;
            bIsConnectToNewIP = false;
            try
            {
                //如果是需求登录，接口服务IP相同 且连接服务成功，则无需重连服务 --
                if ((!bIsNeedToConnectToServer)
                    && (!StringHelper.IsEmpty(ref _sAgentServiceIPAddress))
                    && NetworkInterfaceHelper.IsRightIP(_sAgentServiceIPAddress)
                    && NetworkInterfaceHelper.IsPingIP(_sAgentServiceIPAddress, 1000)
                    )
                {
                    // Early success when no server login is requested and the stored address is
                    // non-empty, passes IsRightIP and answers IsPingIP with the argument 1000.
                    // Only the stored address is tested here, and bIsConnectToNewIP stays false on
                    // this path.
                    return true;
                }

                //连接数据库远程数据库服务 使用数据库接口服务连接 以数据库服务域名IP回调连接获取访问 数据库服务域名接口服务 IP地址 --
                string sAgentServiceHttpUrl;
                // Step one: TCP connect on port 9015, which also yields the HTTP URL used by every
                // later step.
                if (false == ConnectToThirdPartyServer(bIsPublisherTool,sAgentServiceIPAddress, onDataReceivedCallback, out sAgentServiceHttpUrl))
                {
                    // The notice text names the address that was tried, so the caller can show it
                    // to the user directly.
                    sNotice = string.Format("- 爱为数据代理服务【IVYAgentService】IP地址: {0}\n\n- 【错误代码 2】无法连接该IP地址的代理服务\n\n- 请确保爱为数据代理服务已开启\n\n- 然后尝试登录。", sAgentServiceIPAddress, sLocalIPAddress);
                    return false;
                }

                // Working copy of the URL; removing "\r\n" keeps the probe URL and the stored URL
                // free of line breaks.
                string sFinalAgentServiceHttpUrl = sAgentServiceHttpUrl;
                //去除末尾换行符 --
                sFinalAgentServiceHttpUrl = sFinalAgentServiceHttpUrl.Replace("\r\n", "");

                //查询访问代理服务简单SQL，用于判断网络及代理服务的可用性
                string sReqResponse;
                // Step two: an HTTP request carrying the probe SQL. A false result means the
                // service could not be queried at all, before any database status is known.
                bool bCloudResult = IVYCloudCommonHelper.QueryHttpInfos(GetQueryAgentServiceSimpleSqlUrl(sFinalAgentServiceHttpUrl), out sReqResponse);
                if (!bCloudResult)
                {
                    sNotice = string.Format("- 爱为数据代理服务【IVYAgentService】IP地址: {0}\n\n- 【错误代码 4】无法查询代理服务 404\n\n- 请联系爱为开发协助排查问题\n\n- 然后尝试登录。", sAgentServiceIPAddress);
                    return bCloudResult;
                }

                //解析返回内容
                StringHelper.ParseCmdRespToResult(ref sReqResponse, out bCloudResult, out int nOleDbErrCode, out ConnectionState nOleDbStatus, out object hRetValue);
                // Step three: the parsed reply must show both a zero error code and an Open
                // connection state; a reply that arrived but reports a database problem still
                // fails here.
                if (nOleDbErrCode != 0 || nOleDbStatus != ConnectionState.Open)
                {
                    sNotice = string.Format("- 爱为数据代理服务【IVYAgentService】IP地址: {0}\n\n- 【错误代码 5】无法查询代理服务 - 数据库\n\n- 请联系爱为开发协助排查问题\n\n- 然后尝试登录。", sAgentServiceIPAddress);
                    return false;
                }

                //设置服务访问接口IP地址 用于客户端需要Grep日志时访问IVYAgentService.exe
                SetAgentServiceConnectParams(sAgentServiceIPAddress, sFinalAgentServiceHttpUrl);

                // Set once the new address is stored, so it is true even if the login check below
                // then fails and the method returns false.
                bIsConnectToNewIP = true;

                //远程登录时，需要查询远程数据库服务是否允许登录操作 -
                if (bIsNeedToConnectToServer && false == WeltaRia.FactoryTable.UIDTC_LoginHelper.QueryCloudLoginFromClient(bIsRemoteServerInterface, sInputUserName, sInputPassword, out nOleDbStatus, out string sLoginResult_GrayMode, out string sDatabaseResponseLog))
                {
                    // On a refused login the database log becomes the notice; the agent address
                    // and URL stored above stay in place.
                    sNotice = sDatabaseResponseLog;
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }


        //登录账号成功后，默认工站使用的工单型号只能自动查询出来，不能自己输入型号，不然看不到别人型号的相关信息
        public static void ResetQueryItemModuleDataContext(ref ObservableCollection<QueryItemModule> dicQueryItemModules)
        {
            try
            {
                // A null collection is ignored, and an empty one simply leaves the loop with
                // nothing to do.
                if (dicQueryItemModules == null)
                {
                    return;
                }

                foreach (QueryItemModule objItemModule in dicQueryItemModules)
                {
                    // Only the displayed value is blanked; the items stay in the collection, so
                    // bound views keep their entries with empty values.
                    objItemModule._ItemValue = "";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        //账号登录，sSqlEx登录表SQL,sUserName委托名,sPassword委托密码
        public static bool LoginUser(FactoryLoginType nFactoryLoginType, string sSqlEx, string sUserName, string sPassword,
                                           out ConnectionState nOleDbStatus, out UIDTCTableValue objUIDTCTableValue)
        {
            // Defaults give the caller false, a null table value and Closed if the delegate call
            // throws.
            bool bLogin = false; 
            objUIDTCTableValue = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                //登录类型默认设置登录类型变量 供系统界面调用
                GlobalDefines._nFactoryLoginType = nFactoryLoginType;

                bLogin = UIDTC_LoginHelper.LoginUser(nFactoryLoginType, sSqlEx, sUserName, sPassword, out nOleDbStatus, out objUIDTCTableValue);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bLogin;
        }

        //访问IVYAgentService.exe进程 ExcuteNoQueryFromClient
        public static bool ExcuteNoQueryFromClient(
            FactoryTableType nFactoryTableType, //执行数据表类型
            string sQuerySql, //需要访问的SQL
            out string sResponseAtQueryColumnCount, 
            out ConnectionState nOleDbStatus
            )
        {
            // Defaults returned when the forwarded call throws before it assigns anything.
            bool bCloudResult = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;

            try
            {
              // Client-side variant: routes through ExcuteNoQueryFromClientToService, unlike
              // ExcuteNoQueryFromService, which uses the service-to-client path.
              bCloudResult = DataSwitcherHelper.ExcuteNoQueryFromClientToService(nFactoryTableType, sQuerySql,  out sResponseAtQueryColumnCount, out nOleDbStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bCloudResult;
        }

        //20241016 访问IVYAgentService.exe进程 ExcuteSqlServerNoQueryFromServiceToClient 服务端查询远程MySQL服务器
        public static bool ExcuteSqlServerNoQueryFromServiceToClient(
            FactoryTableType nFactoryTableType, //执行数据表类型
            string sSqlClientConnectionToServiceSQLServer,//客户端传递数据库服务器连接字符串
            string sQuerySql, //需要访问的SQL
            out string sResponseAtQueryColumnCount,
            out ConnectionState nOleDbStatus
            )
        {
            bool bCloudResult = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;

            try
            {
                // Forwards the caller's SQL Server connection string unchanged, together with the
                // SQL, to the service-to-client path.
                bCloudResult = DataSwitcherHelper.ExcuteSqlServerNoQueryFromServiceToClient(nFactoryTableType, sSqlClientConnectionToServiceSQLServer, sQuerySql, out sResponseAtQueryColumnCount, out nOleDbStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bCloudResult;
        }

        //访问IVYAgentService.exe进程 ExcuteNoQueryFromService
        public static bool ExcuteNoQueryFromService(
            FactoryTableType nFactoryTableType, //执行数据表类型
            string sQuerySql, //需要访问的SQL
            out string sResponseAtQueryColumnCount,
            out ConnectionState nOleDbStatus
            )
        {
            bool bCloudResult = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;

            try
            {
                // Returns the response exactly as received; ExcuteNoQueryFromServiceToUseage makes
                // the same call and then decodes the text.
                bCloudResult = DataSwitcherHelper.ExcuteNoQueryFromServiceToClient(nFactoryTableType, sQuerySql, out sResponseAtQueryColumnCount, out nOleDbStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bCloudResult;
        }


        //用于调用servcie方法后 解密反回 ExcuteNoQueryFromService
        public static bool ExcuteNoQueryFromServiceToUseage(
           FactoryTableType nFactoryTableType, //执行数据表类型
           string sQuerySql, //需要访问的SQL
           out string sResponseAtQueryColumnCount,
           out ConnectionState nOleDbStatus
           )
        {
            bool bCloudResult = false;
            sResponseAtQueryColumnCount = string.Empty;
            nOleDbStatus = ConnectionState.Closed;

            try
            {
                // Same underlying call as ExcuteNoQueryFromService.
                bCloudResult = DataSwitcherHelper.ExcuteNoQueryFromServiceToClient(nFactoryTableType, sQuerySql, out sResponseAtQueryColumnCount, out nOleDbStatus);

                //返回内容进行解密用于界面过的客户端解析使用 -
                if (bCloudResult && (!string.IsNullOrEmpty(sResponseAtQueryColumnCount)))
                {
                    // Decoding runs only on success with a non-empty response, so failures and
                    // empty replies reach the caller unchanged.
                    sResponseAtQueryColumnCount = StringHelper.FromBase64StringEx(sResponseAtQueryColumnCount);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bCloudResult;
        }

        //导出CSV文件 模仿IVY Tool主工具兼容的CSV文件 ------------------------------------
        public static bool HandleExportDataTableToFile<T>(FactoryTableType nFactoryTableType,ref ConcurrentQueue<T> queueTableValues,string sDataTableExportFile,out string sErrorMsgs)
        {
            // False until every record is written; every early exit below leaves it false.
            bool bValue = false;
            sErrorMsgs = string.Empty;
            try
            {
                //导出文件路径为空或无扩展名 不导出
                if (StringHelper.IsEmpty(ref sDataTableExportFile) || (!Path.HasExtension(sDataTableExportFile)))
                {
                    // Rejects an empty path or one without an extension, for example
                    // "D:\out\report" is refused while "D:\out\report.csv" continues.
                    sErrorMsgs = "无法匹配需要导出的文件DST:" + sDataTableExportFile;
                    return bValue;
                }

                // DirectoryInfo is used only to find the parent: for "D:\out\report.csv",
                // Parent.FullName is "D:\out".
                DirectoryInfo objDirectoryInfo = new DirectoryInfo(sDataTableExportFile);
                string sDirectoryPath = objDirectoryInfo.Parent.FullName;

                //如果不存在目录就创建 -
                if (!Directory.Exists(sDirectoryPath))
                {
                    // Creates any missing folders in the chain so the StreamWriter below can open
                    // the file.
                    Directory.CreateDirectory(sDirectoryPath);
                }

                //如果存在文件 先删除 -
                if (File.Exists(sDataTableExportFile))
                {
                    // An existing file is deleted first; if the later write fails, no file is left
                    // from the earlier export either.
                    File.Delete(sDataTableExportFile);
                }

                // The file is written in the GB2312 encoding with append set to false, so a fresh
                // file is always started.
                using (StreamWriter writer = new StreamWriter(sDataTableExportFile, false, Encoding.GetEncoding("GB2312")))
                {
                    //csv写入类对象
                    using (CsvWriter csvWriter = new CsvWriter(writer, System.Globalization.CultureInfo.CurrentCulture, false))
                    {
                        // Errors while writing rows are logged here and the method returns
                        // false, so a partly written file is not reported as a success.
                        try
                        {
                            //写入首行单元标题 与表类型类型一致---
                            switch (nFactoryTableType)
                            {
                                // Each known table type writes its header from a dedicated CSV
                                // class; any other type gets no header line, but its records are
                                // still written below.
                                case FactoryTableType.IVYTA:
                                    csvWriter.WriteHeader<IVYTACsvHeaderValue>();
                                    csvWriter.NextRecord();
                                    break;
                                case FactoryTableType.UIDTA:
                                    csvWriter.WriteHeader<UIDTACsvHeaderValue>();
                                    csvWriter.NextRecord();
                                    break;
                                case FactoryTableType.UIDCA:
                                    csvWriter.WriteHeader<UIDCAImportBasicTableDatas>();
                                    csvWriter.NextRecord();
                                    break;

                            }

                            //写入数据
                            foreach (T objTableValue in queueTableValues)
                            {
                                // UIDCA rows are converted to UIDCAImportBasicTableDatas so their
                                // columns match the header written above.
                                if (nFactoryTableType == FactoryTableType.UIDCA)
                                {
                                    UIDCATableValue objUIDCATableValue = objTableValue as UIDCATableValue;
                                    // Queue items that are not UIDCATableValue are skipped without
                                    // error, so the file can hold fewer rows than the queue.
                                    if (null != objUIDCATableValue)//BOM
                                    {
                                        UIDCAImportBasicTableDatas objUIDCAImportBasicTableDatas = new UIDCAImportBasicTableDatas();
                                        objUIDCAImportBasicTableDatas.CopyDatas(ref objUIDCATableValue);
                                        csvWriter.WriteRecord<UIDCAImportBasicTableDatas>(objUIDCAImportBasicTableDatas);
                                        csvWriter.NextRecord();
                                    }
                                }
                                else //IVYTA UIDTA
                                {
                                    // For the other types each item is written as T directly, so
                                    // T's public members set the columns.
                                    csvWriter.WriteRecord<T>(objTableValue);
                                    csvWriter.NextRecord();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                            // Returning from inside the using blocks still disposes the writers,
                            // so the partly written file is closed and left on disk.
                            return bValue;
                        }
                    }
                }

                // Reached only when the header and all records were written without error.
                bValue = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }


        //UIDTA_PublishHelper.QueryUsageItemsBetweenTwoTimeSpans
        public static bool QueryUsageItemsBetweenTwoTimeSpans(int nQueryEnumZeroIsTotalOneIsSucceed, string sBeginTime, string sEndTime, DatabaseHelper.IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery, in UIDTATableValue objQueryDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues)
        {
            bool bValue = false;
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Pure pass-through: the time range, the unlock delegate and the query filter go
                // to UIDTA_PublishHelper unchanged.
                bValue = UIDTA_PublishHelper.QueryUsageItemsBetweenTwoTimeSpans(nQueryEnumZeroIsTotalOneIsSucceed, sBeginTime, sEndTime, funUnlockQuery, objQueryDepends, out nOleDbStatus, out queueUIDTATableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTAInfos
        public static bool QueryUIDTAInfos(bool bIsCallByQueryTool, ref UIDTATableValue objQueryDepends, ref UIDTATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            bool bValue = false;
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Passes null as the unlock delegate; QueryUIDTAInfosWithUnlockMaxNums behaves the
                // same when its funUnlockQuery is left at the default null.
                bValue = UIDTA_PublishHelper.QueryAllTableInfos(bIsCallByQueryTool, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTATableValues, bIsNoLockNumToQueryAllRecords, null);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }
        //QueryUIDTAInfosWithUnlockMaxNums
        public static bool QueryUIDTAInfosWithUnlockMaxNums(bool bIsCallByQueryTool, ref UIDTATableValue objQueryDepends, ref UIDTATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTATableValue> queueUIDTATableValues, bool bIsNoLockNumToQueryAllRecords = false, DatabaseHelper.IVY_SQL_UNLOCK_QUERY_NUMS funUnlockQuery = null)
        {
            bool bValue = false;
            queueUIDTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Forwards the caller's unlock delegate, which may be null.
                bValue = UIDTA_PublishHelper.QueryAllTableInfos(bIsCallByQueryTool, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTATableValues, bIsNoLockNumToQueryAllRecords, funUnlockQuery);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //UpdateUIDTAInfo
        public static bool UpdateUIDTAInfos(string sFirstBindSNDepends, ref UIDTATableValue objTableNeedUpdateValues, ref UIDTATableValue objQueryDepends, ref UIDTATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                //单条测试数据更新ID模式 -
                Dictionary<string, DatabaseHelper.ColumnNameNValue> dicDefaultConditions = null;
                // Receives the SQL that was run, but it is not passed back to the caller.
                string sExcutedSqlByUpdateUIDTAKeyValues;//执行SQL取LOG追踪SQL语句
                // dicDefaultConditions goes in as null by ref; anything the helper puts into it is
                // discarded when this method returns.
                bValue = UIDTA_PublishHelper.UpdateTableInfos(sFirstBindSNDepends, ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, ref dicDefaultConditions, out sExcutedSqlByUpdateUIDTAKeyValues);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTBInfos
        public static bool QueryUIDTBInfos(ref UIDTBTableValue objQueryDepends, ref UIDTBTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTBTableValue> queueUIDTBTableValues)
        {
            bool bValue = false;
            queueUIDTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Defaults are set before the call so a caught exception yields false, Closed and
                // a null queue.
                bValue = UIDTB_PublishBKHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTBTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //InsertUIDTBInfos
        public static bool InsertUIDTBInfos(ref UIDTBTableValue objInsertUIDTBInfos, out ConnectionState nOleDbStatus, out string sErrorLogsToGenUIDTB)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            sErrorLogsToGenUIDTB = string.Empty;
            try
            {
                // The UIDTB helper's error log comes back through sErrorLogsToGenUIDTB; it stays
                // empty if the call throws.
                bValue = UIDTB_PublishBKHelper.InsertTableInfos(ref objInsertUIDTBInfos, out nOleDbStatus, out sErrorLogsToGenUIDTB);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //InsertUIDTDInfos
        public static bool InsertUIDTDInfos(ref UIDTDTableValue objInsertUIDTDInfos, out ConnectionState nOleDbStatus)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Inserts one UIDTD row; only the success flag and the connection state come back.
                bValue = UIDTD_TestFinalResultHelper.InsertTableInfos(ref objInsertUIDTDInfos, out nOleDbStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //UpdateUIDTDInfo
        public static bool UpdateUIDTDInfos(ref UIDTDTableValue objTableNeedUpdateValues, ref UIDTDTableValue objQueryDepends, ref UIDTDTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Update call in which objQueryDepends picks the rows and objQueryDenyDepends
                // excludes rows, following the same pattern as the other table helpers.
                bValue = UIDTD_TestFinalResultHelper.UpdateTableInfos(ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTDInfos
        public static bool QueryUIDTDInfos(bool bIsSelectTop1Only, ref UIDTDTableValue objQueryDepends, ref UIDTDTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTDTableValue> queueUIDTDTableValues)
        {
            bool bValue = false;
            queueUIDTDTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // bIsSelectTop1Only is forwarded unchanged to the UIDTD helper.
                bValue = UIDTD_TestFinalResultHelper.QueryAllTableInfos(bIsSelectTop1Only, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTDTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        
        //QueryUIDTHInfos
        public static bool QueryUIDTHInfos(ref UIDTHTableValue objQueryDepends, ref UIDTHTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTHTableValue> queueUIDTHTableValues)
        {
            bool bValue = false;
            queueUIDTHTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Same wrapper shape as the other queries: defaults first, then a single delegated
                // call.
                bValue = UIDTH_DevInfoHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTHTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }
        //QueryUIDTKInfos
        public static bool QueryUIDTKInfos(ref UIDTKTableValue objQueryDepends, ref UIDTKTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTKTableValue> queueUIDTKTableValues)
        {
            bool bValue = false;
            queueUIDTKTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Result queue and status come straight from UIDTK_AgingTimeHelper.
                bValue = UIDTK_AgingTimeHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTKTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTLInfos
        public static bool QueryUIDTLInfos(ref UIDTLTableValue objQueryDepends, ref UIDTLTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTLTableValue> queueUIDTLTableValues)
        {
            bool bValue = false;
            queueUIDTLTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Result queue and status come straight from UIDTL_ModelTestProcessHelper.
                bValue = UIDTL_ModelTestProcessHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTLTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTOInfos
        public static bool QueryUIDTOInfos(ref UIDTOTableValue objQueryDepends, ref UIDTOTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTOTableValue> queueUIDTOTableValues)
        {
            bool bValue = false;

            queueUIDTOTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // The literal "UIDTO" is passed to the helper as its last argument.
                bValue = UIDTO_ProcessNameToSeqHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTOTableValues, "UIDTO");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTQInfos
        public static bool QueryUIDTQInfos(ref UIDTQTableValue objQueryDepends, ref UIDTQTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTQTableValue> queueUIDTQTableValues)
        {
            bool bValue = false;
            queueUIDTQTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Result queue and status come straight from UIDTQ_UIDExVerifyHelper.
                bValue = UIDTQ_UIDExVerifyHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTQTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTRInfos
        public static bool QueryUIDTRInfos(ref UIDTRTableValue objQueryDepends, ref UIDTRTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTRTableValue> queueUIDTRTableValues)
        {
            bool bValue = false;

            queueUIDTRTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Result queue and status come straight from UIDTR_AutoTestItemsHelper.
                bValue = UIDTR_AutoTestItemsHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTRTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTSInfos
        public static bool QueryUIDTSInfos(ref UIDTSTableValue objQueryDepends, ref UIDTSTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTSTableValue> queueUIDTSTableValues)
        {
            bool bValue = false;
            queueUIDTSTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Result queue and status come straight from UIDTS_DevTestResultHelper.
                bValue = UIDTS_DevTestResultHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTSTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }


        //UpdateOrInsertUIDTHInfos
        public static bool UpdateOrInsertUIDTHInfos(ref UIDTHTableValue objTableNeedUpdateValues, ref UIDTHTableValue objQueryDepends, ref UIDTHTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out string sExcutedSql)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            sExcutedSql = string.Empty;
            try
            {
                // The helper picks update or insert; the SQL it ran comes back through
                // sExcutedSql, which stays empty if the call throws.
                bValue = UIDTH_DevInfoHelper.UpdateOrInsertTableInfos(ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out sExcutedSql);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //UpdateOrInsertUIDTSInfos
        public static bool UpdateOrInsertUIDTSInfos(ref UIDTSTableValue objTableNeedUpdateValues, ref UIDTSTableValue objQueryDepends, ref UIDTSTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Unlike the UIDTH variant, no executed SQL is returned here.
                bValue = UIDTS_DevTestResultHelper.UpdateOrInsertUIDTSInfos(ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryUIDTTInfos 需要增加标记是否为直连访问远程服务器的情况 -
        public static bool QueryUIDTTInfos(bool bIsRemoteServerInterface,string sSqlClientConnectionToServiceSQLServer, ref UIDTTTableValue objQueryDepends, ref UIDTTTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTTTableValue> queueUIDTTTableValues)
        {
            bool bValue = false;
            queueUIDTTTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Passes both the remote-interface flag and the caller's SQL Server connection
                // string to the UIDTT helper.
                bValue = UIDTT_BadTestResultHelper.QueryAllTableInfos(bIsRemoteServerInterface, sSqlClientConnectionToServiceSQLServer, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueUIDTTTableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }



        //UpdateOrInsertUIDTTInfos
        public static bool UpdateOrInsertUIDTTInfos(string sSqlClientConnectionToServiceSQLServer, ref UIDTTTableValue objTableNeedUpdateValues, ref UIDTTTableValue objQueryDepends, ref UIDTTTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out string sExcutedSql)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            sExcutedSql = string.Empty;
            try
            {
                // Takes the connection string but no remote-interface flag, unlike
                // QueryUIDTTInfos.
                bValue = UIDTT_BadTestResultHelper.UpdateOrInsertUIDTTInfos(sSqlClientConnectionToServiceSQLServer, ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out sExcutedSql);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryWORAAInfos
        public static bool QueryWORAAInfos(bool bIsRemoteServerInterface, ref WORAATableValue objQueryDepends, ref WORAATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<WORAATableValue> queueWORAATableValue)
        {
            bool bValue = false;
            queueWORAATableValue = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Forwards the remote-interface flag together with the literal "WORAA".
                bValue = WORAA_SN_CNOrForeignHelper.QueryAllTableInfos(bIsRemoteServerInterface, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueWORAATableValue, "WORAA");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //UpdateOrInsertWORAAInfos
        public static bool UpdateOrInsertWORAAInfos(ref WORAATableValue objTableNeedUpdateValues, ref WORAATableValue objQueryDepends, ref WORAATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus)
        {
            bool bValue = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // Update-or-insert for WORAA; only the success flag and the connection state come
                // back.
                bValue = WORAA_SN_CNOrForeignHelper.UpdateOrInsertWORAAInfos(ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }

        //QueryWTTBInfos
        public static bool QueryWTTBInfos(ref WTTBTableValue objQueryDepends, ref WTTBTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<WTTBTableValue> queueWTTBTableValues)
        {
            bool bValue = false;
            queueWTTBTableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                // The literal "WTTB" is passed to the helper as its last argument.
                bValue = WTTB_WifiTestResultHelper.QueryAllTableInfos(ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, out queueWTTBTableValues, "WTTB");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bValue;
        }
    }
}

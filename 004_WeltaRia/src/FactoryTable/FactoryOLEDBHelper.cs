/*
 * Opens and keeps the database connections for each factory login type, and manages the local
 * Access files that the agent service login works on. InitFactoryDatabase picks the path by login
 * type. The test and base types get a single connection in _objNorvenixOleDbHelper. The agent
 * service type gets one OleDbHelper per existing file in _dicAgentServiceDBFiles.
 * EnsureAgentServiceDatabase then hands these helpers out and checks they are still connected.
 * Several static fields are shared by these methods: file paths, cached decrypted connection text
 * and the next backup time. EnsureDataDirectoryInfos fills the paths, and it must run before the
 * backup or open steps that read them.
 */
#region using

using System;
using System.IO;
using System.Data;
using System.Text;
using System.Data.OleDb;
using System.Data.SqlClient;
using CynoNia.Defines;
using System.Collections.Generic;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using System.Collections.Concurrent;
using WeltaRia.DatabaseHelper;
#endregion

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Holds only static state, so every caller in the process shares the same paths, cached
    /// connection strings and open helpers.
    /// </summary>
    public class FactoryOLEDBHelper
    {
        #region Field
        /// <summary>
        /// File names of the four agent service databases; they are joined to the live folder, the
        /// bak folder and the reset folders.
        /// </summary>
        const string _sAgentSourceDbName = @"IVYAgentSource.mdb";
        const string _sAgentPublishDbName = @"IVYAgentPublish.mdb";
        const string _sAgentLogDbName = @"IVYAgentLog.mdb";
        const string _sAgentConfigDbName = @"IVYAgentConfig.mdb";

        /// <summary>
        /// Decrypted connection strings for the test and base logins; empty means not yet
        /// decrypted, so decryption runs once and the result is reused.
        /// </summary>
        static string _sFactoryTestDbConnString = @"";
        static string _sFactoryBaseDbConnString = @"";

        /// <summary>
        /// Live and backup paths of the four files; they stay empty until EnsureDataDirectoryInfos
        /// runs.
        /// </summary>
        static string _sAgentSourceDbFullPath = string.Empty;
        static string _sAgentSourceDbBackupFullPath = string.Empty;

        static string _sAgentPublishDbFullPath = string.Empty;
        static string _sAgentPublishDbBackupFullPath = string.Empty;

        static string _sAgentLogDbFullPath = string.Empty;
        static string _sAgentLogDbBackupFullPath = string.Empty;

        static string _sAgentConfigDbFullPath = string.Empty;
        static string _sAgentConfigDbBackupFullPath = string.Empty;

        /// <summary>
        /// Single connection used by both the test and base login types; InitFactoryDatabase
        /// replaces it each time it runs for those types.
        /// </summary>
        public static OleDbHelper _objNorvenixOleDbHelper = null;
        /// <summary>
        /// One helper per agent service database purpose; null until the agent service login is
        /// first initialized.
        /// </summary>
        public static ConcurrentDictionary<Defines.TablePurposeInAgentSrv, OleDbHelper> _dicAgentServiceDBFiles = null;

        /// <summary>
        /// Cached decrypted value for the {1} slot of the SQL Server template; empty until
        /// GetSQLServerConnectString first needs it.
        /// </summary>
        static string _sSqlClientConnectionEx = string.Empty;
        /// <summary>
        /// Template for the remote SQL Server: {0} takes the server address and {1} the decrypted
        /// value.
        /// </summary>
        public static string _sSqlClientConnectionToServiceSQLServer = @"Data Source={0};Database=TORROBEX;User ID=sa;Password={1}";
        /// <summary>
        /// OLE DB head for the Access files. The {0} is filled once with a decrypted value, and the
        /// file path is then appended after "Data Source=".
        /// </summary>
        static string _sOLEDBConnectionStringHead = @"Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Database Password={0};Data Source=";
        /// <summary>
        /// Earliest time the next backup may run; MinValue lets the first call through.
        /// </summary>
        static DateTime _objInternalBackupTime = DateTime.MinValue;
        #endregion

        /// <summary>
        /// Returns true and the helper when the connection for the given purpose is usable. The
        /// test and base login types ignore the purpose and share one helper. On any exception it
        /// returns false, after passing the exception to ExceptionHelper.
        /// </summary>
        public static bool EnsureAgentServiceDatabase(Defines.TablePurposeInAgentSrv nTablePurposeInAgentSrv
            , out OleDbHelper objOleDbHelper)
        {
            bool result = false;
            objOleDbHelper = null;
            try
            {
                // These login types never fill the dictionary, so the purpose key has no meaning
                // for them.
                if(GlobalDefines._nFactoryLoginType == FactoryLoginType.NorvenixTest || GlobalDefines._nFactoryLoginType == FactoryLoginType.NorvenixBase)
                {
                    objOleDbHelper = _objNorvenixOleDbHelper;
                    result = objOleDbHelper.EnsureDatabaseConnection();
                    return result;
                }

                //20181022 add
                //断电保护
                if (null == _dicAgentServiceDBFiles)
                {
                    string sErrorMsgs;
                    // Rebuilds the dictionary from the current login type but still returns false
                    // with a null helper, so the caller only gets a helper on a later call.
                    InitFactoryDatabase(GlobalDefines._nFactoryLoginType, out sErrorMsgs);

                    return result;
                }

                // A purpose whose file was missing at init has no entry, so false is returned with
                // a null helper.
                if (!_dicAgentServiceDBFiles.ContainsKey(nTablePurposeInAgentSrv))
                    return result;

                objOleDbHelper = _dicAgentServiceDBFiles[nTablePurposeInAgentSrv];
                result = objOleDbHelper.EnsureDatabaseConnection();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return result;
        }

        /// <summary>
        /// Copies the four live databases into the bak folder at most once every two minutes. If
        /// any file is missing or a copy throws, it refreshes the static paths instead. Because the
        /// paths start empty, the first call copies nothing and only fills them. The next call, two
        /// minutes later, does the copy.
        /// </summary>
        public static void InternalEnsureDatabaseToBackupPath()
        {
            bool bIsStarting = false;
            bool bHasCopyDatas = false;
            try
            {
                // Throttle: if a call at 10:00 set the next time to 10:02, a call at 10:01 returns
                // here at once.
                if (_objInternalBackupTime.CompareTo(System.DateTime.Now) > 0)
                {
                    return;
                }

                bIsStarting = true;
                // The next allowed time is set before any copying, so a failing copy is also not
                // retried for two minutes.
                _objInternalBackupTime = System.DateTime.Now.AddMinutes(2.0);
                // All four files must exist; otherwise nothing is copied, which keeps the backup
                // set from mixing old and new files.
                if (false == File.Exists(_sAgentSourceDbFullPath)
                    || false == File.Exists(_sAgentPublishDbFullPath)
                    || false == File.Exists(_sAgentLogDbFullPath)
                   || false == File.Exists(_sAgentConfigDbFullPath))
                {
                    return;
                }

                // Overwrite is true, so each run replaces the previous backup of that file.
                File.Copy(_sAgentSourceDbFullPath, _sAgentSourceDbBackupFullPath, true);
                File.Copy(_sAgentPublishDbFullPath, _sAgentPublishDbBackupFullPath, true);
                File.Copy(_sAgentLogDbFullPath, _sAgentLogDbBackupFullPath, true);
                File.Copy(_sAgentConfigDbFullPath, _sAgentConfigDbBackupFullPath, true);

                bHasCopyDatas = true;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // bIsStarting separates the throttled early return, which must not touch the
                    // paths, from a real attempt that copied nothing.
                    if (false == bHasCopyDatas)
                    {
                        if (bIsStarting)
                        {
                            EnsureDataDirectoryInfos();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// 检测或确认数据库的可用性
        /// </summary>
        /// <param name="bIsResetDataAtNotExists"></param>
        /// <param name="sRootDirectory"></param>
        /// <param name="sPriorityResetToDataDirectory"></param>
        /// <param name="bHasDetectedResetData"></param>
        /// <returns></returns>
        public static bool CheckOrEnsureDatabaseValidation(bool bIsResetDataAtNotExists
            , string sRootDirectory, string sPriorityResetToDataDirectory, out bool bHasDetectedResetData
            , out string sAgentServiceDataPath)
        {
            // Returns true only when all four databases already exist in the DataBuild folder
            // under sRootDirectory; the out path is then that folder. Otherwise it restores the
            // missing ones and still returns false. bHasDetectedResetData reports whether any
            // source file was found, whether or not it was copied.
            bool bFinishState = false;
            bHasDetectedResetData = false;
            sAgentServiceDataPath = string.Empty;
            try
            {
                //1、确认数据
                string sAgentServiceDay20230418DataPath = Path.Combine(sRootDirectory
                    , @"IVYAgentService"
                    , @"DataBuild" + "20230418");
                // The target folder is created up front, so the copies below always have a place
                // to write.
                if (!Directory.Exists(sAgentServiceDay20230418DataPath))
                {
                    Directory.CreateDirectory(sAgentServiceDay20230418DataPath);
                }

                string sAgentSourceDbFullPath = Path.Combine(sAgentServiceDay20230418DataPath, _sAgentSourceDbName);
                string sAgentPublishDbFullPath = Path.Combine(sAgentServiceDay20230418DataPath, _sAgentPublishDbName);
                string sAgentLogDbFullPath = Path.Combine(sAgentServiceDay20230418DataPath, _sAgentLogDbName);
                string sAgentConfigDbFullPath = Path.Combine(sAgentServiceDay20230418DataPath, _sAgentConfigDbName);

                // Even one missing file sends control into the restore branch; files that already
                // exist are left untouched there.
                if (!File.Exists(sAgentSourceDbFullPath) || !File.Exists(sAgentPublishDbFullPath) || !File.Exists(sAgentLogDbFullPath) || !File.Exists(sAgentConfigDbFullPath))
                {
                    string sPriorityAgentServiceDay20230418DataPath = @"";
                    string sPriorityAgentSourceDbFullPath = @"";
                    string sPriorityAgentPublishDbFullPath = @"";
                    string sPriorityAgentLogDbFullPath = @"";
                    string sPriorityAgentConfigDbFullPath = @"";

                    //1、优先使用预置数据：由用户或FT配置工具生成的，存放在一个固定的路径下
                    if (null != sPriorityResetToDataDirectory && sPriorityResetToDataDirectory.Length > 0
                        && false == Path.HasExtension(sPriorityResetToDataDirectory) && Directory.Exists(sPriorityResetToDataDirectory))
                    {
                        // The preset data under the priority directory is first staged from its
                        // DataBuild folder into its ResetData folder. Only files not already
                        // staged are copied, so an existing staged copy is never overwritten.
                        string sPriorityBuildDataPath = Path.Combine(sPriorityResetToDataDirectory
                            , @"IVYAgentService"
                            , @"DataBuild" + "20230418");

                        string sResetAgentSourceDbFullPath = Path.Combine(sPriorityBuildDataPath, _sAgentSourceDbName);
                        string sResetAgentPublishDbFullPath = Path.Combine(sPriorityBuildDataPath, _sAgentPublishDbName);
                        string sResetAgentLogDbFullPath = Path.Combine(sPriorityBuildDataPath, _sAgentLogDbName);
                        string sResetAgentConfigDbFullPath = Path.Combine(sPriorityBuildDataPath, _sAgentConfigDbName);

                        // A priority directory that is null, empty, looks like a file name or does
                        // not exist skips this block. The priority paths then stay empty, and
                        // every file falls back to the folder beside the application.
                        sPriorityAgentServiceDay20230418DataPath = Path.Combine(sPriorityResetToDataDirectory
                        , @"IVYAgentService"
                        , @"ResetData" + "20230418");
                        if (!Directory.Exists(sPriorityAgentServiceDay20230418DataPath))
                        {
                            Directory.CreateDirectory(sPriorityAgentServiceDay20230418DataPath);
                        }
                        sPriorityAgentSourceDbFullPath = Path.Combine(sPriorityAgentServiceDay20230418DataPath, _sAgentSourceDbName);
                        sPriorityAgentPublishDbFullPath = Path.Combine(sPriorityAgentServiceDay20230418DataPath, _sAgentPublishDbName);
                        sPriorityAgentLogDbFullPath = Path.Combine(sPriorityAgentServiceDay20230418DataPath, _sAgentLogDbName);
                        sPriorityAgentConfigDbFullPath = Path.Combine(sPriorityAgentServiceDay20230418DataPath, _sAgentConfigDbName);
                        if (File.Exists(sResetAgentSourceDbFullPath) && !File.Exists(sPriorityAgentSourceDbFullPath))
                            File.Copy(sResetAgentSourceDbFullPath, sPriorityAgentSourceDbFullPath, false);

                        if (File.Exists(sResetAgentPublishDbFullPath) && !File.Exists(sPriorityAgentPublishDbFullPath))
                            File.Copy(sResetAgentPublishDbFullPath, sPriorityAgentPublishDbFullPath, false);

                        if (File.Exists(sResetAgentLogDbFullPath) && !File.Exists(sPriorityAgentLogDbFullPath))
                            File.Copy(sResetAgentLogDbFullPath, sPriorityAgentLogDbFullPath, false);

                        if (File.Exists(sResetAgentConfigDbFullPath) && !File.Exists(sPriorityAgentConfigDbFullPath))
                            File.Copy(sResetAgentConfigDbFullPath, sPriorityAgentConfigDbFullPath, false);
                    }

                    //2、其次使用出场预置数据：存放在一个固定路径。
                    DirectoryInfo objCurInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    // Fallback folder: ResetData under the parent of the application base
                    // directory, for example C:\App\bin\ gives C:\App\IVYAgentService\ResetData….
                    string sResetAgentServiceDataPath = Path.Combine(objCurInfo.Parent.FullName
                        , @"IVYAgentService"
                        , @"ResetData" + "20230418");

                    // bIsCopySourceFromDatas turns true when any one file falls back;
                    // bHasResetDatas turns true when any file is actually copied into the target.
                    bool bIsCopySourceFromDatas = false;
                    bool bHasResetDatas = false;

                    //source表数据
                    if (!File.Exists(sPriorityAgentSourceDbFullPath))
                    {
                        // The same pattern repeats for each of the four files: prefer the staged
                        // priority copy, otherwise use the fallback folder, then copy only if
                        // resetting is allowed and the target file is absent.
                        bIsCopySourceFromDatas = true;
                        sPriorityAgentSourceDbFullPath = Path.Combine(sResetAgentServiceDataPath, _sAgentSourceDbName);
                    }

                    // Finding a source file is recorded even when bIsResetDataAtNotExists is
                    // false; in that case the caller only learns that reset data exists.
                    if (File.Exists(sPriorityAgentSourceDbFullPath))
                    {
                        bHasDetectedResetData = true;
                        if (bIsResetDataAtNotExists)
                        {
                            if (!File.Exists(sAgentSourceDbFullPath))
                            {
                                bHasResetDatas = true;
                                File.Copy(sPriorityAgentSourceDbFullPath, sAgentSourceDbFullPath, false);
                            }
                        }
                    }

                    //发布表数据
                    if (!File.Exists(sPriorityAgentPublishDbFullPath))
                    {
                        bIsCopySourceFromDatas = true;
                        sPriorityAgentPublishDbFullPath = Path.Combine(sResetAgentServiceDataPath, _sAgentPublishDbName);
                    }
                    if (File.Exists(sPriorityAgentPublishDbFullPath))
                    {
                        bHasDetectedResetData = true;
                        if (bIsResetDataAtNotExists)
                        {
                            if (!File.Exists(sAgentPublishDbFullPath))
                            {
                                bHasResetDatas = true;
                                File.Copy(sPriorityAgentPublishDbFullPath, sAgentPublishDbFullPath, false);
                            }
                        }
                    }

                    //日志表
                    if (!File.Exists(sPriorityAgentLogDbFullPath))
                    {
                        bIsCopySourceFromDatas = true;
                        sPriorityAgentLogDbFullPath = Path.Combine(sResetAgentServiceDataPath, _sAgentLogDbName);
                    }
                    if (File.Exists(sPriorityAgentLogDbFullPath))
                    {
                        bHasDetectedResetData = true;
                        if (bIsResetDataAtNotExists)
                        {
                            if (!File.Exists(sAgentLogDbFullPath))
                            {
                                bHasResetDatas = true;
                                File.Copy(sPriorityAgentLogDbFullPath, sAgentLogDbFullPath, false);
                            }
                        }
                    }

                    //配置表
                    if (false == File.Exists(sPriorityAgentConfigDbFullPath))
                    {
                        bIsCopySourceFromDatas = true;
                        sPriorityAgentConfigDbFullPath = Path.Combine(sResetAgentServiceDataPath, _sAgentConfigDbName);
                    }
                    if (File.Exists(sPriorityAgentConfigDbFullPath))
                    {
                        bHasDetectedResetData = true;
                        if (bIsResetDataAtNotExists)
                        {
                            if (false == File.Exists(sAgentConfigDbFullPath))
                            {
                                bHasResetDatas = true;
                                File.Copy(sPriorityAgentConfigDbFullPath, sAgentConfigDbFullPath, false);
                            }
                        }
                    }

                    // The out path stays empty unless something was copied.
                    if (bHasResetDatas)
                    {
                        // Names the source folder that was used: the priority ResetData folder
                        // only if none of the four fell back, otherwise the application-side
                        // folder, even when some files came from the priority folder.
                        sAgentServiceDataPath = false == bIsCopySourceFromDatas
                            ? sPriorityAgentServiceDay20230418DataPath 
                            : sResetAgentServiceDataPath;
                    }
                }
                else
                {
                    // Everything is already in place, so no copying happens and the live folder is
                    // returned.
                    bFinishState = true;
                    sAgentServiceDataPath = sAgentServiceDay20230418DataPath;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bFinishState;
        }

        /// <summary>
        /// Returns the fixed key that every AESHelper.Decrypt call in this class uses.
        /// </summary>
        static string GetAdaptString()
        {
            try
            {
                return @"<AES_KEY_PLACEHOLDER>";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return "";
        }

        /// <summary>
        /// Builds the live-data paths under the root of the drive the application runs from, and
        /// creates the folder and its bak subfolder. For an application in D:\App\bin\, the folder
        /// is D:\IVYAgentService\DataBuild…. Out values stay empty if an exception is caught.
        /// </summary>
        public static void GetDataDirectoryInfos(out string sBakupDirectory, out string sAgentSourceDbFullPath
            , out string sAgentPublishDbFullPath, out string sAgentLogDbFullPath, out string sAgentConfigDbFullPath)
        {
            sBakupDirectory = string.Empty;
            sAgentSourceDbFullPath = string.Empty;
            sAgentPublishDbFullPath = string.Empty;
            sAgentLogDbFullPath = string.Empty;
            sAgentConfigDbFullPath = string.Empty;
            try
            {
                // GetPathRoot uses only the drive root, so any application folder on the same
                // drive shares the same data folder.
                string sAgentServiceDataPath = Path.Combine(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory)
                    , @"IVYAgentService"
                    , @"DataBuild" + "20230418");
                sBakupDirectory = Path.Combine(sAgentServiceDataPath, @"bak");
                if (!Directory.Exists(sAgentServiceDataPath))
                {
                    Directory.CreateDirectory(sAgentServiceDataPath);
                }

                if (!Directory.Exists(sBakupDirectory))
                {
                    Directory.CreateDirectory(sBakupDirectory);
                }

                sAgentSourceDbFullPath = Path.Combine(sAgentServiceDataPath, _sAgentSourceDbName);
                sAgentPublishDbFullPath = Path.Combine(sAgentServiceDataPath, _sAgentPublishDbName);
                sAgentLogDbFullPath = Path.Combine(sAgentServiceDataPath, _sAgentLogDbName);
                sAgentConfigDbFullPath = Path.Combine(sAgentServiceDataPath, _sAgentConfigDbName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Writes the live paths straight into the static fields through out parameters, then puts
        /// the backup paths in the bak folder.
        /// </summary>
        static void EnsureDataDirectoryInfos()
        {
            try
            {
                string sBakupDirectory;
                GetDataDirectoryInfos(out sBakupDirectory
                    , out _sAgentSourceDbFullPath, out _sAgentPublishDbFullPath, out _sAgentLogDbFullPath, out _sAgentConfigDbFullPath);

                _sAgentSourceDbBackupFullPath = Path.Combine(sBakupDirectory, _sAgentSourceDbName);
                _sAgentPublishDbBackupFullPath = Path.Combine(sBakupDirectory, _sAgentPublishDbName);
                _sAgentLogDbBackupFullPath = Path.Combine(sBakupDirectory, _sAgentLogDbName);
                _sAgentConfigDbBackupFullPath = Path.Combine(sBakupDirectory, _sAgentConfigDbName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Builds the remote SQL Server connection string for the given address; an empty address
        /// or a caught exception gives an empty string.
        /// </summary>
        public static string GetSQLServerConnectString(string sRemoteSQLDatabaseIPAddress)
        {
            try
            {
                // IsEmpty takes the address by ref, so it may act on the caller's string here.
                if (StringHelper.IsEmpty(ref sRemoteSQLDatabaseIPAddress))
                {
                    return string.Empty;
                }

                string sSQLServerConnectString = string.Empty;
                // If the template lacks either placeholder, nothing is formatted and an empty
                // string is returned.
                if (_sSqlClientConnectionToServiceSQLServer.Contains("{0}")
                    && _sSqlClientConnectionToServiceSQLServer.Contains("{1}"))
                {
                    // Decrypts once per process: it reads the hex text, turns it into bytes, reads
                    // those as a string and decrypts with the fixed key. The result is cached for
                    // later calls.
                    if (StringHelper.IsEmpty(ref _sSqlClientConnectionEx))
                    {
                        StringHelper.GetFVString(ref _sSqlClientConnectionEx, FVStringType.TryConfiggurationDiddd);
                        var securityBytes = StringHelper.ParseHexToToByteString(_sSqlClientConnectionEx);
                        _sSqlClientConnectionEx = AESHelper.Decrypt(Encoding.Default.GetString(securityBytes), GetAdaptString());
                    }

                    sSQLServerConnectString = string.Format(_sSqlClientConnectionToServiceSQLServer
                        , sRemoteSQLDatabaseIPAddress, _sSqlClientConnectionEx);                    
                }

                return sSQLServerConnectString;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens the databases for the given login type and returns whether that succeeded;
        /// sErrorMsgs explains an open failure. A login type not listed in the switch returns
        /// false.
        /// </summary>
        public static bool InitFactoryDatabase(FactoryLoginType nFactoryLoginType, out string sErrorMsgs)
        {
            bool bResult = false;
            sErrorMsgs = string.Empty;
            try
            {
                // The global login type is set before anything can fail, and
                // EnsureAgentServiceDatabase later branches on it.
                GlobalDefines._nFactoryLoginType = nFactoryLoginType;
                switch (nFactoryLoginType)
                {
                    // Test and base follow the same steps, each with its own cached string:
                    // decrypt once, then open a new shared helper that replaces any earlier one.
                    case FactoryLoginType.NorvenixTest:
                        {
                            //1、获取相关的连接字符串
                            if (true == StringHelper.IsEmpty(ref _sFactoryTestDbConnString))
                            {
                                StringHelper.GetFVString(ref _sFactoryTestDbConnString, FVStringType.FineTimeTryRequestt);
                                var securityBytes = StringHelper.ParseHexToToByteString(_sFactoryTestDbConnString);
                                _sFactoryTestDbConnString = AESHelper.Decrypt(Encoding.Default.GetString(securityBytes), GetAdaptString());
                            }

                            // A new helper is made on every call, even when an earlier one is
                            // already open.
                            _objNorvenixOleDbHelper = new OleDbHelper();
                            bResult = _objNorvenixOleDbHelper.OpenDatabaseConnection(nFactoryLoginType, _sFactoryTestDbConnString);
                        
                            if (false == bResult)
                            {
                                sErrorMsgs = "Test - Database:  fail to open，process inner failure";
                            }
                        }
                        break;
                    case FactoryLoginType.NorvenixBase:
                        {
                            if (true == StringHelper.IsEmpty(ref _sFactoryBaseDbConnString))
                            {
                                StringHelper.GetFVString(ref _sFactoryBaseDbConnString, FVStringType.ToggleBaseTableCommue);
                                var securityBytes = StringHelper.ParseHexToToByteString(_sFactoryBaseDbConnString);
                                _sFactoryBaseDbConnString = AESHelper.Decrypt(Encoding.Default.GetString(securityBytes), GetAdaptString());
                            }

                            _objNorvenixOleDbHelper = new OleDbHelper();
                            bResult = _objNorvenixOleDbHelper.OpenDatabaseConnection(nFactoryLoginType, _sFactoryBaseDbConnString);
                            if (false == bResult)
                            {
                                sErrorMsgs = "Factory - Database:  fail to open，process inner failure";
                            }
                        }
                        break;
                    // This login needs no local database, so it reports success right away.
                    case FactoryLoginType.NetworkServer:
                        {
                            bResult = true;
                            return bResult;
                        }
                    case FactoryLoginType.AgentService:
                        {

                            //20181120 add
                            //断电保护
                            if (null == _dicAgentServiceDBFiles)
                            {
                                //如果还为空，那么就新建一个，不需要返回
                                _dicAgentServiceDBFiles = new ConcurrentDictionary<Defines.TablePurposeInAgentSrv, OleDbHelper>();
                            }
                            else
                            {
                                // Already initialized when source, publish and log are all
                                // present; config is not part of this check.
                                if (_dicAgentServiceDBFiles.ContainsKey(Defines.TablePurposeInAgentSrv.AgentSrvSource)
                                    && _dicAgentServiceDBFiles.ContainsKey(Defines.TablePurposeInAgentSrv.AgentSrvPublish)
                                    && _dicAgentServiceDBFiles.ContainsKey(Defines.TablePurposeInAgentSrv.AgentSrvLog)
                                    )
                                {
                                    bResult = true;
                                    return bResult;
                                }
                            }
                            
                            // Paths are refreshed first, because the connection strings below
                            // append them.
                            EnsureDataDirectoryInfos();

                            string sSourceDBOLEDBConnectionString;
                            string sPublishDBOLEDBConnectionString;
                            string sLogDBOLEDBConnectionString;
                            string sConfigDBOLEDBConnectionString;

                            // After the first format the head holds no {0}, so the decryption runs
                            // only once per process.
                            if (_sOLEDBConnectionStringHead.Contains("{0}"))
                            {
                                string sFVStringText = string.Empty;
                                StringHelper.GetFVString(ref sFVStringText, FVStringType.HighShareDatabaseAndReset);
                                var securityBytes = StringHelper.ParseHexToToByteString(sFVStringText);
                                sFVStringText = AESHelper.Decrypt(Encoding.Default.GetString(securityBytes), GetAdaptString());
                                _sOLEDBConnectionStringHead = string.Format(_sOLEDBConnectionStringHead, sFVStringText);
                            }

                            // Each connection string is the shared head plus one file's full path.
                            sSourceDBOLEDBConnectionString = _sOLEDBConnectionStringHead + _sAgentSourceDbFullPath;
                            sPublishDBOLEDBConnectionString = _sOLEDBConnectionStringHead + _sAgentPublishDbFullPath;
                            sLogDBOLEDBConnectionString = _sOLEDBConnectionStringHead + _sAgentLogDbFullPath;
                            sConfigDBOLEDBConnectionString = _sOLEDBConnectionStringHead + _sAgentConfigDbFullPath;

                            // A missing file is skipped and does not count as a failure, so that
                            // purpose simply has no entry. An open failure stops here, but the
                            // helpers already added stay, and a retry skips them.
                            if (File.Exists(_sAgentSourceDbFullPath))
                            {
                                if (!InitAgentServiceDatabase(Defines.TablePurposeInAgentSrv.AgentSrvSource, _sAgentSourceDbFullPath
                                , sSourceDBOLEDBConnectionString, out sErrorMsgs))
                                {
                                    return bResult;
                                }
                            }

                            if (File.Exists(_sAgentPublishDbFullPath))
                            {
                                if(!InitAgentServiceDatabase(Defines.TablePurposeInAgentSrv.AgentSrvPublish, _sAgentPublishDbFullPath, sPublishDBOLEDBConnectionString, out sErrorMsgs))
                                {
                                    return bResult;
                                }
                            }

                            if (File.Exists(_sAgentLogDbFullPath))
                            {
                                if (!InitAgentServiceDatabase(Defines.TablePurposeInAgentSrv.AgentSrvLog, _sAgentLogDbFullPath, sLogDBOLEDBConnectionString, out sErrorMsgs))
                                {
                                    return bResult;
                                }
                            }

                            if (File.Exists(_sAgentConfigDbFullPath))
                            {
                                if (false == InitAgentServiceDatabase(Defines.TablePurposeInAgentSrv.AgentSrvConfig, _sAgentConfigDbFullPath, sConfigDBOLEDBConnectionString, out sErrorMsgs))
                                {
                                    return bResult;
                                }
                            }
                            // Reached only when every file that exists was opened or was already
                            // registered.
                            bResult = true;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bResult;
        }

        /// <summary>
        /// Widens column CA007 of table UIDCA to Varchar(100) on a freshly opened connection. The
        /// response and connection state are discarded, so a failure here never stops
        /// initialization.
        /// </summary>
        static void EnsureTableColumnInfo(ref OleDbHelper objOledbHelper)
        {
            try
            {
                string sResponse;
                ConnectionState nConnectState;
                // This runs against every newly opened agent service file, not only one known to
                // hold UIDCA.
                OleDbHelper.DataTableExcuteNoQuery(@"Alter Table UIDCA Alter Column CA007 Varchar(100);"
                        , ref objOledbHelper, out sResponse, out nConnectState);
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Opens one agent service file and registers its helper under the purpose. It returns
        /// false with a message if the file is missing or cannot be opened. An already registered
        /// purpose returns true without opening again.
        /// </summary>
        static bool InitAgentServiceDatabase(Defines.TablePurposeInAgentSrv nTablePurposeInAgentSrv
            , string sAgentSrvDBPath, string sAgentSrvOLEDBConnectionString, out string sErrorMsgs)
        {
            bool bResult = false;
            sErrorMsgs = string.Empty;
            try
            {
                if(!File.Exists(sAgentSrvDBPath))
                {
                    sErrorMsgs = @"Can not find database: " + sAgentSrvDBPath;
                    return bResult;
                }

                // The dictionary must already exist; InitFactoryDatabase creates it before calling
                // here.
                if(false == _dicAgentServiceDBFiles.ContainsKey(nTablePurposeInAgentSrv))
                {
                    OleDbHelper objOledbHelper = new OleDbHelper();
                    bResult = objOledbHelper.OpenDatabaseConnection(FactoryLoginType.AgentService, sAgentSrvOLEDBConnectionString);
                    if (false == bResult)
                    {
                        sErrorMsgs = "Database: " + sAgentSrvDBPath + " fail to open，process inner failure";
                        return bResult;
                    }

                    // The helper is registered before the column change, so it stays registered
                    // even if that change fails.
                    _dicAgentServiceDBFiles.TryAdd(nTablePurposeInAgentSrv, objOledbHelper);

                    //1、确认指定的数据表的存在性与数据格式
                    EnsureTableColumnInfo(ref objOledbHelper);
                }
                else
                {
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }
    }
}

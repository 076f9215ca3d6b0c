/*
 * Sets up two SQLite stores, local and cloud, each with main, test and backup (Bak) files in the
 * Data folder under the program's base directory. CheckInit() first decrypts the stored connection
 * values into private static fields. It then prepares the local store and then the cloud one: it
 * creates or reuses a helper, hands it that store's paths and values, lets it create or rebuild
 * the file, and checks the required tables. Results go into LocalConfigHelper's per-store
 * bad-database flags, which are read as input and written back. DeleteIfMaxExceptionConfirmed
 * removes the main and backup files of both stores.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using VMSDatabase.Model.Database;
using VMSDatabase.Model.DatabaseBusiness;
using CynoNia.Model.WinApi;
using System.IO;
using CynoNia.Model.Log;

namespace EvraVia.Model
{
    /// <summary>
    /// All members are static, so the helpers, paths and decrypted values exist once per process
    /// and are shared by every caller. Every method catches its own exceptions and passes them to
    /// ExceptionHelper.ExceptionParser instead of rethrowing them itself.
    /// </summary>
    public class VMSDbManager
    {
        #region Properties
        /// <summary>
        /// Helpers for the main local and cloud files. CheckInit creates each one on first use and
        /// passes it by ref, so the instance stays in these fields and is reused on later calls.
        /// </summary>
        public static DatabaseHelper _objLocalDbHelper = null;
        public static DatabaseHelper _objCloudDbHelper = null;

        /// <summary>
        /// Helpers for the backup (Bak) files, filled by CheckInitEx in the same way; they stay
        /// null until that method has run for a store.
        /// </summary>
        public static DatabaseMicrosoftSqliteHelper _objLocalDbHelperEx = null;
        public static DatabaseMicrosoftSqliteHelper _objCloudDbHelperEx = null;

        /// <summary>
        /// Both login modes start as LOGIN_TYPE_LOCAL, and no method in this class changes them.
        /// </summary>
        public static DbLoginType _nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL; //尚未登录过数据库
        public static DbLoginType _nDbLastLoginMode = DbLoginType.LOGIN_TYPE_LOCAL; //上次登录的数据库类型

        /// <summary>
        /// Paths are built by plain string concatenation onto AppDomain.CurrentDomain.BaseDirectory
        /// with backslash separators. For a base directory B\, the main local file is B\Data\VMS.db
        /// and its connection string is "Data Source=B\Data\VMS.db". _sDataBasePath and
        /// _sDataBaseDir name the same folder, without and with the trailing separator.
        /// </summary>
        public static string _sDataBasePath = AppDomain.CurrentDomain.BaseDirectory + "Data";
        public static string _sDataBaseDir = AppDomain.CurrentDomain.BaseDirectory + "Data\\";
        public static string _sDatabaseFile = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMS.db";
        public static string _sSqliteConnString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMS.db";
        public static string _sTestDatabaseFile = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMS-Test.db";
        public static string _sSqliteTestConnString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMS-Test.db";

        /// <summary>
        /// Backup copies of the local main and test files. CheckInitEx passes these to
        /// DatabaseMicrosoftSqliteHelper in place of the files above.
        /// </summary>
        public static string _sDatabaseFileEx = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMSBak.db";
        public static string _sSqliteConnStringEx = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMSBak.db";
        public static string _sTestDatabaseFileEx = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMS-TestBak.db";
        public static string _sSqliteTestConnStringEx = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMS-TestBak.db";

        /// <summary>
        /// Cloud store counterparts. The cloud test names use an underscore (VMSCloud_Test), while
        /// the local ones use a hyphen (VMS-Test).
        /// </summary>
        public static string _sCloudDatabaseFile = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMSCloud.db";
        public static string _sCloudSqliteConnString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMSCloud.db";
        public static string _sCloudTestDatabaseFile = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMSCloud_Test.db";
        public static string _sCloudTestSqliteConnString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMSCloud_Test.db";

        public static string _sCloudDatabaseFileEx = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMSCloudBak.db";
        public static string _sCloudSqliteConnStringEx = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMSCloudBak.db";
        public static string _sCloudTestDatabaseFileEx = AppDomain.CurrentDomain.BaseDirectory + "Data\\VMSCloud_TestBak.db";
        public static string _sCloudTestSqliteConnStringEx = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Data\\" + "VMSCloud_TestBak.db";

        /// <summary>
        /// Shared by both table-check methods. Each of them clears and refills it, so it only ever
        /// holds the table names of the store checked most recently.
        /// </summary>
        private static List<string> _listTablesToCheck = null;
        /// <summary>
        /// These six start empty and are overwritten by CheckInit() with decrypted connection
        /// values. InitDbHelper reads them, so they must be set before any store is prepared.
        /// </summary>
        private static string _sDatabaseOriginal = "";
        private static string _sDatabaseAdapter = "";
        private static string _sDatabaseAdapter1 = "";
        private static string _sCloudDatabaseOriginal = "";
        private static string _sCloudDatabaseAdapter = "";
        private static string _sCloudDatabaseAdapter1 = "";
        #endregion

        #region Business Procedure
        /// <summary>
        /// Order matters: all six values are read and decrypted first, because both CheckInit(bool,
        /// ...) calls pass them to InitDbHelper. Any exception here, such as a failed decryption,
        /// skips the remaining steps, so neither store is prepared in that run.
        /// </summary>
        public static void CheckInit() //放置数据库初始化代码
        {
            try
            {
                string sDatabase = "";
                string sDatabaseAdapter = "";
                string sCloudDatabase = "";
                string sCloudDatabaseAdapter = "";

                // Each field is passed by ref to GetFVString together with its FVStringType
                // selector. The text that comes back is decrypted below, and the plain result
                // overwrites the same field.
                sDatabase = StringHelper.GetFVString(ref _sDatabaseOriginal, FVStringType.DbConnections0);
                sDatabaseAdapter = StringHelper.GetFVString(ref _sDatabaseAdapter, FVStringType.DbConnections1);

                sCloudDatabase = StringHelper.GetFVString(ref _sCloudDatabaseOriginal, FVStringType.DbConnections20);
                sCloudDatabaseAdapter = StringHelper.GetFVString(ref _sCloudDatabaseAdapter, FVStringType.DbConnections2);

                string sDatabase1 = StringHelper.GetFVString(ref _sDatabaseAdapter1, FVStringType.DbConnections11);
                // The two Adapter1 values take an extra step before they are decrypted like the
                // others: the text is parsed from hex into bytes and turned back into a string
                // with Encoding.Default, whose code page depends on the runtime and the system.
                byte[] byteDatabase = StringHelper.ParseHexToToByteString(sDatabase1);
                sDatabase1 = System.Text.Encoding.Default.GetString(byteDatabase);

                string sCloudDatabase1 = StringHelper.GetFVString(ref _sCloudDatabaseAdapter1, FVStringType.DbConnections21);
                byte[] byteCloudDatabase = StringHelper.ParseHexToToByteString(sCloudDatabase1);
                sCloudDatabase1 = System.Text.Encoding.Default.GetString(byteCloudDatabase);

                // Every value is decrypted with the same key from GetAdaptString. The results
                // replace the private static fields, not the local variables.
                _sDatabaseOriginal = AESHelper.Decrypt(sDatabase, GetAdaptString());
                _sCloudDatabaseOriginal = AESHelper.Decrypt(sCloudDatabase, GetAdaptString());

                _sDatabaseAdapter = AESHelper.Decrypt(sDatabaseAdapter, GetAdaptString());
                _sDatabaseAdapter1 = AESHelper.Decrypt(sDatabase1, GetAdaptString());

                _sCloudDatabaseAdapter = AESHelper.Decrypt(sCloudDatabaseAdapter, GetAdaptString());
                _sCloudDatabaseAdapter1 = AESHelper.Decrypt(sCloudDatabase1, GetAdaptString());

                // Local runs before cloud. Each store keeps its own bad-database flag
                // (LocalConfigHelper._IsBadDatabase / _IsBadCloudDatabase), so a damaged store is
                // rebuilt at the next start without touching the other.
                CheckInit(true, ref _objLocalDbHelper); //初始化Local的数据库
                CheckInit(false, ref _objCloudDbHelper); //初始化Cloud的数据库
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Deletes the main and backup files of both stores and leaves the test files in place. One
        /// try block covers all four deletes, so if one throws, for instance on a locked file, the
        /// later ones are skipped. The bad-database flags are not reset here.
        /// </summary>
        public static void DeleteIfMaxExceptionConfirmed()
        {
            try
            {
                //先检查数据库文件是否存在
                if (File.Exists(_sDatabaseFile))
                {
                    File.Delete(_sDatabaseFile);
                }

                if (File.Exists(_sCloudDatabaseFile))
                {
                    File.Delete(_sCloudDatabaseFile);
                }

                if (File.Exists(_sDatabaseFileEx))
                {
                    File.Delete(_sDatabaseFileEx);
                }

                if (File.Exists(_sCloudDatabaseFileEx))
                {
                    File.Delete(_sCloudDatabaseFileEx);
                }

            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Methods
        /// <summary>加载数据库链接并执行数据库初始化操作</summary>
        /// <param name="bIsInitLocalDbNotCloud">初始化本地数据库为True，云端数据库为False</param>
        /// <param name="objDatabaseHelper">数据库操作对象</param>
        private static void CheckInit(bool bIsInitLocalDbNotCloud, ref DatabaseHelper objDatabaseHelper)
        {
            try
            {
                // A null helper is created here. Because the parameter is passed by ref, the new
                // instance lands in the caller's static field and is reused on later calls.
                if (objDatabaseHelper == null)
                {
                    objDatabaseHelper = new DatabaseHelper();
                }

                // Only the paths and decrypted values differ between the stores: local uses VMS.db
                // and VMS-Test.db, cloud uses VMSCloud.db and VMSCloud_Test.db.
                if (bIsInitLocalDbNotCloud)
                {
                    objDatabaseHelper.InitDbHelper(true, _sDatabaseFile, _sSqliteConnString, _sDatabaseOriginal, _sDatabaseAdapter, _sDatabaseAdapter1, _sTestDatabaseFile, _sSqliteTestConnString);
                }
                else
                {
                    objDatabaseHelper.InitDbHelper(true, _sCloudDatabaseFile, _sCloudSqliteConnString, _sCloudDatabaseOriginal, _sCloudDatabaseAdapter, _sCloudDatabaseAdapter1, _sCloudTestDatabaseFile, _sCloudTestSqliteConnString);
                }
                // Seeded from the store's bad-database flag, so a store already marked bad enters
                // CheckCreateDatabaseFile as deleted or to be rebuilt.
                bool bIsBadDatabase = bIsInitLocalDbNotCloud ? LocalConfigHelper._IsBadDatabase : LocalConfigHelper._IsBadCloudDatabase;

                bool bIsDataBaseFileDeleted = false;
                // The first create attempt may delete a damaged file and report failure through
                // bIsDataBaseFileDeleted. In that case exactly one more attempt is made, so a file
                // removed on the first pass is recreated. There is never a third attempt.
                if (false == objDatabaseHelper.CheckCreateDatabaseFile(ref bIsBadDatabase, ref bIsDataBaseFileDeleted))
                {
                    if (bIsDataBaseFileDeleted)
                    {
                        // 通知上层异常的删除 ，以导致继续重新创建 数据库文件
                        bIsDataBaseFileDeleted = false;

                        objDatabaseHelper.CheckCreateDatabaseFile(ref bIsBadDatabase, ref bIsDataBaseFileDeleted);
                    }
                }

                // The flag is written with whatever CheckCreateDatabaseFile left in
                // bIsBadDatabase, so this step can clear a flag as well as set it. The table check
                // that follows can only set it. Example: if CheckCreateDatabaseFile hands back
                // false and every table check passes, a store that entered marked bad ends with
                // its flag false.
                SetIsBadDatabase(bIsInitLocalDbNotCloud, bIsBadDatabase);

                // After the retry branch bIsDataBaseFileDeleted is false unless the second
                // attempt set it again. CheckDatabaseTables does not read it.
                CheckDatabaseTables(bIsInitLocalDbNotCloud, ref objDatabaseHelper, ref bIsDataBaseFileDeleted);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>加载数据库链接并执行数据库初始化操作</summary>
        /// <param name="bIsInitLocalDbNotCloud">初始化本地数据库为True，云端数据库为False</param>
        /// <param name="objDatabaseMicrosoftSqliteHelper">数据库操作对象</param>
        private static void CheckInitEx(bool bIsInitLocalDbNotCloud, ref DatabaseMicrosoftSqliteHelper objDatabaseMicrosoftSqliteHelper)
        {
            // Follows the same flow as CheckInit(bool, ...), but uses
            // DatabaseMicrosoftSqliteHelper and the Bak file paths while still passing the main
            // connection values. It reads and writes the same LocalConfigHelper flags, so
            // whichever of the two runs last for a store decides the stored flag.
            try
            {
                if (objDatabaseMicrosoftSqliteHelper == null)
                {
                    objDatabaseMicrosoftSqliteHelper = new DatabaseMicrosoftSqliteHelper();
                }

                if (bIsInitLocalDbNotCloud)
                {
                    objDatabaseMicrosoftSqliteHelper.InitDbHelper(true, _sDatabaseFileEx, _sSqliteConnStringEx, _sDatabaseOriginal, _sDatabaseAdapter, _sDatabaseAdapter1, _sTestDatabaseFileEx, _sSqliteTestConnStringEx);
                }
                else
                {
                    objDatabaseMicrosoftSqliteHelper.InitDbHelper(true, _sCloudDatabaseFileEx, _sCloudSqliteConnStringEx, _sCloudDatabaseOriginal, _sCloudDatabaseAdapter, _sCloudDatabaseAdapter1, _sCloudTestDatabaseFileEx, _sCloudTestSqliteConnStringEx);
                }

                bool bIsBadDatabase = bIsInitLocalDbNotCloud ? LocalConfigHelper._IsBadDatabase : LocalConfigHelper._IsBadCloudDatabase;

                bool bIsDataBaseFileDeleted = false;
                // As in CheckInit(bool, ...), a second create attempt happens only when the first
                // fails and reports the file as deleted.
                if (false == objDatabaseMicrosoftSqliteHelper.CheckCreateDatabaseFile(ref bIsBadDatabase, ref bIsDataBaseFileDeleted))
                {
                    if (bIsDataBaseFileDeleted)
                    {
                        // 通知上层异常的删除 ，以导致继续重新创建 数据库文件
                        bIsDataBaseFileDeleted = false;

                        objDatabaseMicrosoftSqliteHelper.CheckCreateDatabaseFile(ref bIsBadDatabase, ref bIsDataBaseFileDeleted);
                    }
                }

                SetIsBadDatabase(bIsInitLocalDbNotCloud, bIsBadDatabase);

                // This table check only logs failures and never changes the bad flag, so the flag
                // keeps the value set on the line above.
                CheckDatabaseTablesEx(bIsInitLocalDbNotCloud, ref objDatabaseMicrosoftSqliteHelper, ref bIsDataBaseFileDeleted);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Stores the bad-database flag of the local or the cloud store.
        /// </summary>
        private static void SetIsBadDatabase(bool bIsLocalDbNotCloud, bool bIsBadDatabase)
        {
            try
            {
                if (bIsLocalDbNotCloud)
                {
                    LocalConfigHelper._IsBadDatabase = bIsBadDatabase;
                }
                else
                {
                    LocalConfigHelper._IsBadCloudDatabase = bIsBadDatabase;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns the fixed key string used by every AESHelper.Decrypt call in CheckInit().
        /// Decryption only yields the right text if this matches the key the stored strings were
        /// encrypted with.
        /// </summary>
        private static string GetAdaptString()
        {
            try
            {
                string sAdapter = "YOUR_AES_KEY_PLACEHOLDER_32BYTES";
                return sAdapter;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return "";
        }
        #endregion

        #region Assistant methods
        /// <summary>检查数据库中是否缺失了必要的表</summary>
        /// <param name="objDatabaseHelper">数据库操作对象</param>
        /// <param name="bIsDataBaseFileDeleted">是否需要重测</param>
        private static void CheckDatabaseTables(bool bIsInitLocalDbNotCloud, ref DatabaseHelper objDatabaseHelper, ref bool bIsDataBaseFileDeleted)
        {
            try
            {
                // bNeedRecheck collects every failure: the security check, each table and the
                // final CheckAllTables. A failure does not stop the later checks, so every table
                // is tried and each failure is logged.
                bool bNeedRecheck = false;
                try
                {
                    #region 异常情况-数据库无效[新建数据库失败]
                    // A failed CheckNEnsureDbSecurity marks the store for rebuild, but the table
                    // checks still run on the same helper.
                    if (false == objDatabaseHelper.CheckNEnsureDbSecurity())
                    {
                        bNeedRecheck = true;
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Create DataBase fail");
                    }
                    #endregion

                    #region 检查表
                    #region 清空[_listTables]的数据
                    // The list is created once and cleared before each run, so CheckAllTables
                    // below sees only the tables added in this call.
                    if (null == _listTablesToCheck)
                    {
                        _listTablesToCheck = new List<string>();
                    }
                    _listTablesToCheck.Clear();
                    #endregion

                    #region 检查并创建不存在的表
                    #region 设备表
                    _listTablesToCheck.Add(DevDatabaseHelper._sDeviceTable);
                    // Column dictionaries are passed by ref, so CheckOrCreateOneTable may replace
                    // the shared static dictionary held by the owning helper class.
                    if (false == objDatabaseHelper.CheckOrCreateOneTable(DevDatabaseHelper._sDeviceTable, ref DevDatabaseHelper._dicDeviceColumnNames))
                    {
                        bNeedRecheck = true;
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check Device table fail.");
                    }
                    #endregion
                    #region 账号表
                    _listTablesToCheck.Add(AccountDatabaseHelper._sAccountTable);
                    if (false == objDatabaseHelper.CheckOrCreateOneTable(AccountDatabaseHelper._sAccountTable, ref AccountDatabaseHelper._dicAccountColumnNames))
                    {
                        bNeedRecheck = true;
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check Account table fail.");
                    }
                    #endregion
                    #region 日志表
                    _listTablesToCheck.Add(LogDatabaseHelper._sVMSLogTable);
                    if (false == objDatabaseHelper.CheckOrCreateOneTable(LogDatabaseHelper._sVMSLogTable, ref LogDatabaseHelper._dicVMSLogColumnNames))
                    {
                        bNeedRecheck = true;
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check VMS-Log table fail.");
                    }
                    #endregion
                    #region 监控组表
                    _listTablesToCheck.Add(DevGroupDatabaseHelper._sGroupTable);
                    if (false == objDatabaseHelper.CheckOrCreateOneTable(DevGroupDatabaseHelper._sGroupTable, ref DevGroupDatabaseHelper._dicGroupColumnNames))
                    {
                        bNeedRecheck = true;
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check VMS-Group table fail.");
                    }
                    #endregion
                    #region 云消息
                    // The cloud-message table belongs only to the cloud store, so the local store
                    // checks four tables and the cloud store checks five.
                    if (false == bIsInitLocalDbNotCloud)
                    {
                        _listTablesToCheck.Add(CloudMsgDatabaseHelper._sCloudMsgTable);
                        if (false == objDatabaseHelper.CheckOrCreateOneTable(CloudMsgDatabaseHelper._sCloudMsgTable, ref CloudMsgDatabaseHelper._dicCloudMsgColumnNames))
                        {
                            bNeedRecheck = true;
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check VMS-CloudMsg table fail.");
                        }
                    }
                    #endregion

                    // Runs after each table has been checked or created one by one, and receives
                    // exactly the names added above.
                    if (false == objDatabaseHelper.CheckAllTables(ref _listTablesToCheck))
                    {
                        bNeedRecheck = true;
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check ALL table fail.");
                    }
                    #endregion
                    #endregion
                }
                catch (Exception ex)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
                }
                finally
                {
                    #region 异常情况-数据库无效[数据库中缺失表]
                    // This runs even when an exception cut the checks short. The flag is set if a
                    // failure was found before that point and is left untouched otherwise, because
                    // this method only ever sets it to true.
                    try
                    {
                        if (bNeedRecheck)
                        {
                            SetIsBadDatabase(bIsInitLocalDbNotCloud, bNeedRecheck);
                        }
                    }
                    catch (Exception ex)
                    {
                        CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>检查数据库中是否缺失了必要的表</summary>
        /// <param name="objDatabaseMicrosoftSqliteHelper">数据库操作对象</param>
        /// <param name="bIsDataBaseFileDeleted">是否需要重测</param>
        private static void CheckDatabaseTablesEx(bool bIsInitLocalDbNotCloud, ref DatabaseMicrosoftSqliteHelper objDatabaseMicrosoftSqliteHelper, ref bool bIsDataBaseFileDeleted)
        {
            try
            {
                // Performs the same checks in the same order as CheckDatabaseTables, against the
                // DatabaseMicrosoftSqliteHelper. Every failure is only written to the debug log,
                // and nothing records it in a flag.
                try
                {
                    #region 异常情况-数据库无效[新建数据库失败]
                    if (false == objDatabaseMicrosoftSqliteHelper.CheckNEnsureDbSecurity())
                    {
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Create DataBase fail");
                    }
                    #endregion

                    #region 检查表
                    #region 清空[_listTables]的数据
                    if (null == _listTablesToCheck)
                    {
                        _listTablesToCheck = new List<string>();
                    }
                    // Clearing here also discards any names left from an earlier
                    // CheckDatabaseTables run on the shared list.
                    _listTablesToCheck.Clear();
                    #endregion

                    #region 检查并创建不存在的表
                    #region 设备表
                    _listTablesToCheck.Add(DevDatabaseHelper._sDeviceTable);
                    if (false == objDatabaseMicrosoftSqliteHelper.CheckOrCreateOneTable(DevDatabaseHelper._sDeviceTable, ref DevDatabaseHelper._dicDeviceColumnNames))
                    {
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check Device table fail.");
                    }
                    #endregion
                    #region 账号表
                    _listTablesToCheck.Add(AccountDatabaseHelper._sAccountTable);
                    if (false == objDatabaseMicrosoftSqliteHelper.CheckOrCreateOneTable(AccountDatabaseHelper._sAccountTable, ref AccountDatabaseHelper._dicAccountColumnNames))
                    {
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check Account table fail.");
                    }
                    #endregion
                    #region 日志表
                    _listTablesToCheck.Add(LogDatabaseHelper._sVMSLogTable);
                    if (false == objDatabaseMicrosoftSqliteHelper.CheckOrCreateOneTable(LogDatabaseHelper._sVMSLogTable, ref LogDatabaseHelper._dicVMSLogColumnNames))
                    {
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check VMS-Log table fail.");
                    }
                    #endregion
                    #region 监控组表
                    _listTablesToCheck.Add(DevGroupDatabaseHelper._sGroupTable);
                    if (false == objDatabaseMicrosoftSqliteHelper.CheckOrCreateOneTable(DevGroupDatabaseHelper._sGroupTable, ref DevGroupDatabaseHelper._dicGroupColumnNames))
                    {
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check VMS-Group table fail.");
                    }
                    #endregion
                    #region 云消息
                    if (false == bIsInitLocalDbNotCloud)
                    {
                        _listTablesToCheck.Add(CloudMsgDatabaseHelper._sCloudMsgTable);
                        if (false == objDatabaseMicrosoftSqliteHelper.CheckOrCreateOneTable(CloudMsgDatabaseHelper._sCloudMsgTable, ref CloudMsgDatabaseHelper._dicCloudMsgColumnNames))
                        {
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check VMS-CloudMsg table fail.");
                        }
                    }
                    #endregion

                    if (false == objDatabaseMicrosoftSqliteHelper.CheckAllTables(ref _listTablesToCheck))
                    {
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Check ALL table fail.");
                    }
                    #endregion
                    #endregion
                }
                catch (Exception ex)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
                }

            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

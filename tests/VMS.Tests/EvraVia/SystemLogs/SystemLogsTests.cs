using System;
using System.Collections.Generic;
using System.IO;
using CynoNia.Defines;
using EvraVia.Model;
using EvraVia.Model.Database;
using VMSDatabase.Model.Database;
using Xunit;

namespace VMS.Tests.EvraVia.SystemLogs
{
    /// <summary>
    /// The system log window (SystemLogsWindow.RefreshVMSLogs) lists the log rows written at login
    /// through LogDatabaseManager, by the time range it builds, from the store of the login mode.
    /// </summary>
    public class SystemLogsTests
    {
        [Fact]
        public void LoginLogIsListedByTheWindowsTimeRangeFromTheStoreOfItsLoginMode()
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "vms-evravia-logs-" + Guid.NewGuid().ToString("N"));
            DbLoginType nSavedMode = VMSDbManager._nDbLoginMode;
            try
            {
                UseScratchDatabaseFolder(Path.Combine(sRoot, "Data"));
                VMSDbManager.CheckInit();
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;
                LogInfosInDb objLog = new LogInfosInDb()
                {
                    OperateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    User = "admin1",
                    Privilege = (int)VMSLoginPrivilege.Privilege_Admin,
                    OperationType = (int)VMSLogContentType.LoginOK
                };
                Assert.True(LogDatabaseManager.InsertNUpdateLogRecords(ref objLog));

                List<LogInfosInDb> listToday = LogDatabaseManager.GetVMSLogRecordsByTime(TimeRange(DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5)));
                List<LogInfosInDb> listYesterday = LogDatabaseManager.GetVMSLogRecordsByTime(TimeRange(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(-1).AddMinutes(5)));
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_CLOUD;
                List<LogInfosInDb> listCloud = LogDatabaseManager.GetVMSLogRecordsByTime(TimeRange(DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5)));

                Assert.Contains(listToday, o => o.User == "admin1" && o.OperationType == (int)VMSLogContentType.LoginOK);
                Assert.Empty(listYesterday);
                Assert.Empty(listCloud);
            }
            finally
            {
                VMSDbManager._nDbLoginMode = nSavedMode;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                try { Directory.Delete(sRoot, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// The range text exactly as SystemLogsWindow.RefreshVMSLogs builds it.
        /// </summary>
        private static string TimeRange(DateTime objBegin, DateTime objEnd)
        {
            return "'" + objBegin.ToString("yyyy-MM-dd HH:mm:ss") + "'" + " and " + "'" + objEnd.ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }

        private static void UseScratchDatabaseFolder(string sDir)
        {
            VMSDbManager._sDatabaseFile = Path.Combine(sDir, "VMS.db");
            VMSDbManager._sSqliteConnString = "Data Source=" + VMSDbManager._sDatabaseFile;
            VMSDbManager._sTestDatabaseFile = Path.Combine(sDir, "VMS-Test.db");
            VMSDbManager._sSqliteTestConnString = "Data Source=" + VMSDbManager._sTestDatabaseFile;
            VMSDbManager._sCloudDatabaseFile = Path.Combine(sDir, "VMSCloud.db");
            VMSDbManager._sCloudSqliteConnString = "Data Source=" + VMSDbManager._sCloudDatabaseFile;
            VMSDbManager._sCloudTestDatabaseFile = Path.Combine(sDir, "VMSCloud_Test.db");
            VMSDbManager._sCloudTestSqliteConnString = "Data Source=" + VMSDbManager._sCloudTestDatabaseFile;
        }
    }
}

/*
 * Writes one login log row into the local store of a scratch client folder, then reads rows back
 * through LogDatabaseManager.GetVMSLogRecordsByTime with range text from TimeRange. A window
 * around now must find the row, while a window a day earlier and the same window under the cloud
 * login mode must find nothing. The scratch folder redirects every database path, and its Dispose
 * restores the login mode changed here.
 */
using System;
using System.Collections.Generic;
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
            using (new ScratchClientFolder("vms-evravia-logs"))
            {
                // CheckInit runs only after the scratch folder has redirected the paths, so the
                // databases it creates land inside that folder.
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

                // The row's OperateTime falls inside this window: a row at 10:00:00 lies between
                // 09:55:00 and 10:05:00.
                List<LogInfosInDb> listToday = LogDatabaseManager.GetVMSLogRecordsByTime(TimeRange(DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5)));
                List<LogInfosInDb> listYesterday = LogDatabaseManager.GetVMSLogRecordsByTime(TimeRange(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(-1).AddMinutes(5)));
                // Only the login mode changes, so this read differs from listToday by the store
                // alone.
                VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_CLOUD;
                List<LogInfosInDb> listCloud = LogDatabaseManager.GetVMSLogRecordsByTime(TimeRange(DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5)));

                Assert.Contains(listToday, o => o.User == "admin1" && o.OperationType == (int)VMSLogContentType.LoginOK);
                Assert.Empty(listYesterday);
                Assert.Empty(listCloud);
            }
        }

        /// <summary>
        /// The range text exactly as SystemLogsWindow.RefreshVMSLogs builds it.
        /// </summary>
        private static string TimeRange(DateTime objBegin, DateTime objEnd)
        {
            // Both bounds use the same yyyy-MM-dd HH:mm:ss layout as OperateTime, each quoted and
            // joined by " and ".
            return "'" + objBegin.ToString("yyyy-MM-dd HH:mm:ss") + "'" + " and " + "'" + objEnd.ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using CynoNia.Model.Wins;
using EvraVia.Model;
using VMSDatabase.Model.DatabaseBusiness;
using Xunit;

namespace VMS.Tests.EvraVia
{
    /// <summary>
    /// EvraVia's start (App.OnStartup) runs VMSDbManager.CheckInit before MainWindow: it must leave a local
    /// and a cloud database with their tables. Paths point at a scratch folder; the hidden connection values
    /// come back empty from the stand-ins, so the files are opened without a password.
    /// </summary>
    public class VMSDbManagerTests : IDisposable
    {
        [Fact]
        public void CheckInitCreatesLocalAndCloudDatabasesWithTheirTables()
        {
            UseScratchDatabaseFolder();

            VMSDbManager.CheckInit();

            List<string> listLocal = ReadTableNames(VMSDbManager._sDatabaseFile);
            List<string> listCloud = ReadTableNames(VMSDbManager._sCloudDatabaseFile);
            foreach (string sTable in new[] { DevDatabaseHelper._sDeviceTable, AccountDatabaseHelper._sAccountTable,
                LogDatabaseHelper._sVMSLogTable, DevGroupDatabaseHelper._sGroupTable })
            {
                Assert.Contains(sTable, listLocal);
                Assert.Contains(sTable, listCloud);
            }
            // Only the cloud store holds the cloud messages.
            Assert.Contains(CloudMsgDatabaseHelper._sCloudMsgTable, listCloud);
            Assert.DoesNotContain(CloudMsgDatabaseHelper._sCloudMsgTable, listLocal);
        }

        /// <summary>
        /// A damaged local store is marked at one start and rebuilt at the next; the cloud store,
        /// which has its own flag, is left as it was.
        /// </summary>
        [Fact]
        public void CheckInitRebuildsADamagedLocalStoreAtTheNextStartAndKeepsTheCloudStore()
        {
            UseScratchDatabaseFolder();
            VMSDbManager.CheckInit();
            File.WriteAllText(VMSDbManager._sDatabaseFile, "not a database");
            DateTime objCloudWritten = File.GetLastWriteTimeUtc(VMSDbManager._sCloudDatabaseFile);

            VMSDbManager.CheckInit();
            VMSDbManager.CheckInit();

            Assert.Contains(DevDatabaseHelper._sDeviceTable, ReadTableNames(VMSDbManager._sDatabaseFile));
            Assert.Equal(objCloudWritten, File.GetLastWriteTimeUtc(VMSDbManager._sCloudDatabaseFile));
        }

        private string _sScratchRoot;
        private readonly string _sOldConfigFile = ConfigHelper._ConfigFilePath;

        public void Dispose()
        {
            ConfigHelper._ConfigFilePath = _sOldConfigFile;
            if (_sScratchRoot != null && Directory.Exists(_sScratchRoot))
            {
                Directory.Delete(_sScratchRoot, true);
            }
        }

        private void UseScratchDatabaseFolder()
        {
            _sScratchRoot = Path.Combine(Path.GetTempPath(), "vms-evravia-" + Guid.NewGuid().ToString("N"));
            string sDir = Path.Combine(_sScratchRoot, "Data");
            ConfigHelper._ConfigFilePath = Path.Combine(_sScratchRoot, "EvraVia.exe.config");
            VMSDbManager._sDatabaseFile = Path.Combine(sDir, "VMS.db");
            VMSDbManager._sSqliteConnString = "Data Source=" + VMSDbManager._sDatabaseFile;
            VMSDbManager._sTestDatabaseFile = Path.Combine(sDir, "VMS-Test.db");
            VMSDbManager._sSqliteTestConnString = "Data Source=" + VMSDbManager._sTestDatabaseFile;
            VMSDbManager._sCloudDatabaseFile = Path.Combine(sDir, "VMSCloud.db");
            VMSDbManager._sCloudSqliteConnString = "Data Source=" + VMSDbManager._sCloudDatabaseFile;
            VMSDbManager._sCloudTestDatabaseFile = Path.Combine(sDir, "VMSCloud_Test.db");
            VMSDbManager._sCloudTestSqliteConnString = "Data Source=" + VMSDbManager._sCloudTestDatabaseFile;
        }

        private static List<string> ReadTableNames(string sDatabaseFile)
        {
            Assert.True(File.Exists(sDatabaseFile), sDatabaseFile);
            List<string> listNames = new List<string>();
            using (SQLiteConnection objConnection = new SQLiteConnection("Data Source=" + sDatabaseFile))
            {
                objConnection.Open();
                using (SQLiteCommand objCmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", objConnection))
                using (SQLiteDataReader objReader = objCmd.ExecuteReader())
                {
                    while (objReader.Read())
                    {
                        listNames.Add(objReader.GetString(0));
                    }
                }
            }
            return listNames;
        }
    }
}

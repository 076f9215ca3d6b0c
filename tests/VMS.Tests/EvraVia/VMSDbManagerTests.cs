using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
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
            VMSDbManager.CheckInit();
            File.WriteAllText(VMSDbManager._sDatabaseFile, "not a database");
            DateTime objCloudWritten = File.GetLastWriteTimeUtc(VMSDbManager._sCloudDatabaseFile);

            VMSDbManager.CheckInit();
            VMSDbManager.CheckInit();

            Assert.Contains(DevDatabaseHelper._sDeviceTable, ReadTableNames(VMSDbManager._sDatabaseFile));
            Assert.Equal(objCloudWritten, File.GetLastWriteTimeUtc(VMSDbManager._sCloudDatabaseFile));
        }

        private readonly ScratchClientFolder _objScratch = new ScratchClientFolder("vms-evravia");

        public void Dispose()
        {
            _objScratch.Dispose();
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

/*
 * Checks the device table kept by the database helpers. NewDeviceTable points a fresh
 * DatabaseHelper at a database in a new temporary folder. It then creates the file, the security
 * and the device table in that order, asserting each step. The tests write rows either through
 * InsertNUpdateDeviceRecords or straight through BatchInsert, and read them back with
 * GetDeviceRecords. The expected results require upper-cased keys and no duplicate or
 * empty-identity rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VMSDatabase.Model.Database;
using VMSDatabase.Model.DatabaseBusiness;
using Xunit;

namespace VMS.Tests.VMSDatabase
{
    /// <summary>
    /// Each test builds its own database folder, so no table state is shared between tests.
    /// </summary>
    public class DeviceTableTests
    {
        /// <summary>
        /// A new database file in a temporary folder, with the device table created.
        /// </summary>
        private static DatabaseHelper NewDeviceTable()
        {
            // The folder is not created here, so CheckCreateDatabaseFile must succeed for a path
            // whose folder does not yet exist.
            string sDir = Path.Combine(Path.GetTempPath(), "vms-db-" + Guid.NewGuid().ToString("N"));
            string sFile = Path.Combine(sDir, "VMS.db");
            string sTestFile = Path.Combine(sDir, "VMS-Test.db");
            DatabaseHelper objDb = new DatabaseHelper();
            // The main and test database files sit side by side, each with a "Data Source="
            // connection string; the three empty strings are passed as they are.
            objDb.InitDbHelper(true, sFile, "Data Source=" + sFile, "", "", "", sTestFile, "Data Source=" + sTestFile);
            // Outputs of the file check that the tests do not inspect.
            bool bIsBad = false, bDeleted = false;

            Assert.True(objDb.CheckCreateDatabaseFile(ref bIsBad, ref bDeleted));
            Assert.True(objDb.CheckNEnsureDbSecurity());
            // The column map is a shared static passed by ref.
            Assert.True(objDb.CheckOrCreateOneTable(DevDatabaseHelper._sDeviceTable, ref DevDatabaseHelper._dicDeviceColumnNames));
            return objDb;
        }

        [Fact]
        public void StoredDevicesAreReadBackOnceWithUpperKeys()
        {
            DatabaseHelper objDb = NewDeviceTable();
            // Passed as null by ref to every device-record call.
            DatabaseMicrosoftSqliteHelper objDbEx = null;

            List<DevInfoInDb> listDevs = new List<DevInfoInDb>();
            for (int i = 1; i <= 3; i++)
            {
                listDevs.Add(new DevInfoInDb { DevMapUniqueKey = "KEY-" + i, Uid = "UID000" + i, Mac = "AA:0" + i, Name = "Door", IP = "127.0.0.1", Port = 8000, User = "admin", CloudUserID = "" });
            }
            Assert.True(DevDatabaseHelper.InsertNUpdateDeviceRecords(ref objDb, ref objDbEx, ref listDevs));
            // A lowercase key, so the read below checks that keys come back upper-cased: "key-4"
            // reads as "KEY-4".
            listDevs = new List<DevInfoInDb> { new DevInfoInDb { DevMapUniqueKey = "key-4", Uid = "UID0004", Mac = "AA:04", CloudUserID = "" } };
            Assert.True(DevDatabaseHelper.InsertNUpdateDeviceRecords(ref objDb, ref objDbEx, ref listDevs));

            List<DevInfoInDb> listRead = DevDatabaseHelper.GetDeviceRecords("", ref objDb, ref objDbEx);
            // Sorted before comparing, so the order in which rows come back does not matter.
            Assert.Equal(new[] { "KEY-1", "KEY-2", "KEY-3", "KEY-4" }, listRead.Select(x => x.DevMapUniqueKey).OrderBy(x => x));
            DevInfoInDb objRead = listRead.Single(x => x.DevMapUniqueKey == "KEY-1");
            Assert.Equal("UID0001", objRead.Uid);
            Assert.Equal("Door", objRead.Name);
            Assert.Equal(8000, objRead.Port);
            // A second read still gives four rows, so reading does not add or repeat records.
            Assert.Equal(4, DevDatabaseHelper.GetDeviceRecords("", ref objDb, ref objDbEx).Count);
        }

        [Fact]
        public void DuplicateCleanupKeepsTheDeviceBeforeARowWithoutUidOrMac()
        {
            DatabaseHelper objDb = NewDeviceTable();
            DatabaseMicrosoftSqliteHelper objDbEx = null;

            // One camera twice (the key with the smaller byte sum stays), then a row with no Uid or Mac.
            List<DevInfoInDb> listRows = new List<DevInfoInDb>
            {
                new DevInfoInDb { DevMapUniqueKey = "AAAA", Uid = "UID0001", Mac = "AA:01", CloudUserID = "" },
                new DevInfoInDb { DevMapUniqueKey = "ZZZZ", Uid = "UID0001", Mac = "AA:01", CloudUserID = "" },
                new DevInfoInDb { DevMapUniqueKey = "B1", Uid = "", Mac = "", CloudUserID = "" },
            };
            // Written through BatchInsert rather than InsertNUpdateDeviceRecords, so the duplicate
            // handling is exercised by the read alone.
            Assert.True(DatabaseHelper.BatchInsert(ref objDb, DevDatabaseHelper._sDeviceTable, listRows));

            List<DevInfoInDb> listRead = DevDatabaseHelper.GetDeviceRecords("", ref objDb, ref objDbEx);
            // "AAAA" sums to 4 × 65 = 260 and "ZZZZ" to 4 × 90 = 360, so AAAA is kept, and B1 is
            // not returned either.
            Assert.Equal(new[] { "AAAA" }, listRead.Select(x => x.DevMapUniqueKey));
        }

        [Fact]
        public void TableCheckOnAHelperThatCannotOpenFails()
        {
            DatabaseHelper objDb = new DatabaseHelper();
            // There is no InitDbHelper call, so the check must return false on a helper with
            // nothing to open rather than throw.
            Assert.False(objDb.CheckOrCreateOneTable(DevDatabaseHelper._sDeviceTable, ref DevDatabaseHelper._dicDeviceColumnNames));
        }
    }
}

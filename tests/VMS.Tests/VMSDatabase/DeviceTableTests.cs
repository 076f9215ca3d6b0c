using System;
using System.Collections.Generic;
using System.IO;
using VMSDatabase.Model.Database;
using VMSDatabase.Model.DatabaseBusiness;
using Xunit;

namespace VMS.Tests.VMSDatabase
{
    public class DeviceTableTests
    {
        [Fact]
        public void StoredDeviceIsReadBackFromNewTable()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "vms-db-" + Guid.NewGuid().ToString("N"));
            string sFile = Path.Combine(sDir, "VMS.db");
            string sTestFile = Path.Combine(sDir, "VMS-Test.db");
            DatabaseHelper objDb = new DatabaseHelper();
            DatabaseMicrosoftSqliteHelper objDbEx = null;
            objDb.InitDbHelper(true, sFile, "Data Source=" + sFile, "", "", "", sTestFile, "Data Source=" + sTestFile);
            bool bIsBad = false, bDeleted = false;

            Assert.True(objDb.CheckCreateDatabaseFile(ref bIsBad, ref bDeleted));
            Assert.True(objDb.CheckNEnsureDbSecurity());
            Assert.True(objDb.CheckOrCreateOneTable(DevDatabaseHelper._sDeviceTable, ref DevDatabaseHelper._dicDeviceColumnNames));

            DevInfoInDb objDev = new DevInfoInDb { DevMapUniqueKey = "KEY-1", Uid = "UID0001", Mac = "AA:BB", Name = "Door", IP = "127.0.0.1", Port = 8000, User = "admin", CloudUserID = "" };
            List<DevInfoInDb> listDevs = new List<DevInfoInDb> { objDev };
            Assert.True(DevDatabaseHelper.InsertNUpdateDeviceRecords(ref objDb, ref objDbEx, ref listDevs));

            List<DevInfoInDb> listRead = DevDatabaseHelper.GetDeviceRecords("", ref objDb, ref objDbEx);
            DevInfoInDb objRead = Assert.Single(listRead);
            Assert.Equal("UID0001", objRead.Uid);
            Assert.Equal("Door", objRead.Name);
            Assert.Equal(8000, objRead.Port);
        }
    }
}

using System;
using System.IO;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model;

namespace VMS.Tests.EvraVia
{
    /// <summary>
    /// A scratch client folder for one test: the client's databases (VMSDbManager) go to its Data
    /// folder and its settings file (ConfigHelper) into it. Dispose puts back the settings file and
    /// the login mode and deletes the folder.
    /// </summary>
    internal sealed class ScratchClientFolder : IDisposable
    {
        private readonly string _sOldConfigFile = ConfigHelper._ConfigFilePath;
        private readonly DbLoginType _nOldLoginMode = VMSDbManager._nDbLoginMode;

        /// <summary>
        /// The folder, Path.GetTempPath()/sPrefix-guid.
        /// </summary>
        public readonly string _sRoot;

        public ScratchClientFolder(string sPrefix)
        {
            _sRoot = Path.Combine(Path.GetTempPath(), sPrefix + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_sRoot);
            string sDir = Path.Combine(_sRoot, "Data");
            ConfigHelper._ConfigFilePath = Path.Combine(_sRoot, "EvraVia.exe.config");
            VMSDbManager._sDatabaseFile = Path.Combine(sDir, "VMS.db");
            VMSDbManager._sSqliteConnString = "Data Source=" + VMSDbManager._sDatabaseFile;
            VMSDbManager._sTestDatabaseFile = Path.Combine(sDir, "VMS-Test.db");
            VMSDbManager._sSqliteTestConnString = "Data Source=" + VMSDbManager._sTestDatabaseFile;
            VMSDbManager._sCloudDatabaseFile = Path.Combine(sDir, "VMSCloud.db");
            VMSDbManager._sCloudSqliteConnString = "Data Source=" + VMSDbManager._sCloudDatabaseFile;
            VMSDbManager._sCloudTestDatabaseFile = Path.Combine(sDir, "VMSCloud_Test.db");
            VMSDbManager._sCloudTestSqliteConnString = "Data Source=" + VMSDbManager._sCloudTestDatabaseFile;
        }

        public void Dispose()
        {
            ConfigHelper._ConfigFilePath = _sOldConfigFile;
            VMSDbManager._nDbLoginMode = _nOldLoginMode;
            // SQLite handles left to the finalizer keep the files open.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try
            {
                Directory.Delete(_sRoot, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

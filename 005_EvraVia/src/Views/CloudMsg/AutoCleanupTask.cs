using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EvraVia.Views.CloudMsg
{
    /// <summary>
    /// Background clean-up of cached media files: files in the given folders older than the keep
    /// period are deleted.
    /// </summary>
    public class AutoCleanupTask
    {
        #region Fields

        /// <summary>
        /// Files last written within this many days are kept.
        /// </summary>
        private const int _nKeepDays = 7;

        private readonly bool _bIsIncludeSubDirs;
        private readonly string _sSearchPattern;
        private readonly List<string> _listCleanupPaths;

        #endregion

        #region Constructor

        /// <summary>
        /// Starts the clean-up of listCleanupPaths on a pool thread. An empty sSearchPattern means all files.
        /// </summary>
        public AutoCleanupTask(bool bIsIncludeSubDirs, string sSearchPattern, ref List<string> listCleanupPaths)
        {
            _bIsIncludeSubDirs = bIsIncludeSubDirs;
            _sSearchPattern = string.IsNullOrEmpty(sSearchPattern) ? "*" : sSearchPattern;
            _listCleanupPaths = listCleanupPaths == null ? new List<string>() : new List<string>(listCleanupPaths);
            try
            {
                Task.Factory.StartNew(DoCleanup);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Methods

        private void DoCleanup()
        {
            DateTime objKeepFrom = DateTime.Now.AddDays(-_nKeepDays);
            SearchOption nSearchOption = _bIsIncludeSubDirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (string sPath in _listCleanupPaths)
            {
                try
                {
                    if (string.IsNullOrEmpty(sPath) || !Directory.Exists(sPath))
                    {
                        continue;
                    }
                    int nDeletedCount = 0;
                    foreach (string sFile in Directory.GetFiles(sPath, _sSearchPattern, nSearchOption))
                    {
                        try
                        {
                            if (File.GetLastWriteTime(sFile) < objKeepFrom)
                            {
                                File.Delete(sFile);
                                nDeletedCount++;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A file in use stays for the next clean-up.
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                    LogHelper.WriteLog(0, "AutoCleanupTask:", sPath, "deleted", nDeletedCount);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        #endregion
    }
}

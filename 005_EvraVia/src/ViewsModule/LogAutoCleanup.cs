/*
 * The cleanup runs inside the constructor, so creating the object does the whole job. Each file is
 * checked in its own try, so a file that cannot be read or deleted is passed to ExceptionHelper
 * and the rest are still checked. The number of removed files is then written to the debug log.
 */
using System;
using System.IO;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;

namespace EvraVia.ViewsModule
{
    /// <summary>
    /// Run once at start (MainWindowBackgroundWorker): removes the program's log files older than
    /// _nKeepDays days from the Log folder, so the folder does not grow without end.
    /// </summary>
    public class LogAutoCleanup
    {
        /// <summary>
        /// Files whose last write is within this many days are kept.
        /// </summary>
        private const int _nKeepDays = 30;

        public LogAutoCleanup()
        {
            try
            {
                string sLogDir = Path.Combine(GlobalDefines._sAppPath, "Log");
                if (!Directory.Exists(sLogDir))
                {
                    return;
                }
                // The cut-off is in local time. A file last written on day 1 at 09:00 is deleted
                // by a run after day 31 at 09:00.
                DateTime objOldestKept = DateTime.Now.AddDays(-_nKeepDays);
                int nDeleted = 0;
                // Only files directly in the Log folder are searched; subfolders are not.
                foreach (string sLogFile in Directory.GetFiles(sLogDir, "*.log"))
                {
                    try
                    {
                        if (File.GetLastWriteTime(sLogFile) < objOldestKept)
                        {
                            File.Delete(sLogFile);
                            nDeleted++;
                        }
                    }
                    catch (Exception exFile)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exFile);
                    }
                }
                // The count is logged even when it is 0.
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "Old log files removed:", nDeleted);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

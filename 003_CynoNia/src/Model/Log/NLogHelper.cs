using System;
using System.IO;
using System.Text;
using CynoNia.Defines;
using NLog.Config;
using NLog.Targets;

namespace CynoNia.Model.Log
{
    /// <summary>
    /// Writes the program's log through NLog into Log\&lt;process&gt;_&lt;date&gt;.log under the program
    /// folder. Debug lines are written only for the debug filter in force (see
    /// CheckIsDebugPrivilege).
    /// </summary>
    public static class NLogHelper
    {
        #region define
        private static readonly object _objInitLock = new object();
        private static NLog.Logger _objLogger;
        /// <summary>
        /// Debug filter set by SetDebugFliterFromLocalCfg; None means the local setting
        /// (GlobalDefines._nDebugLogWriteFilter) decides.
        /// </summary>
        private static LogWriteFilter _nDebugFilter = LogWriteFilter.None;
        #endregion

        #region init
        private static NLog.Logger GetLogger()
        {
            if (_objLogger != null)
            {
                return _objLogger;
            }
            lock (_objInitLock)
            {
                if (_objLogger == null)
                {
                    var objConfig = new LoggingConfiguration();
                    var objFileTarget = new FileTarget("VMSLogFile")
                    {
                        FileName = Path.Combine(GlobalDefines._sAppPath, "Log", "${processname}_${shortdate}.log"),
                        Layout = "${longdate} [${threadid}] ${level:uppercase=true} ${message}${onexception:${newline}${exception:format=tostring}}",
                        Encoding = Encoding.UTF8,
                        KeepFileOpen = false,
                        ConcurrentWrites = true,
                    };
                    objConfig.AddRule(NLog.LogLevel.Debug, NLog.LogLevel.Fatal, objFileTarget);
                    var objFactory = new NLog.LogFactory(objConfig);
                    _objLogger = objFactory.GetLogger("VMS");
                }
            }
            return _objLogger;
        }
        #endregion

        #region api
        public static void WriteLog(string sLogContents)
        {
            GetLogger().Info(sLogContents);
        }

        public static void WriteLog(int nResult, params object[] paramList)
        {
            GetLogger().Info(FormatLine(nResult, paramList));
        }

        public static void WriteLog(string sLogContents, Exception ex)
        {
            GetLogger().Error(ex, sLogContents);
        }

        public static void WriteDebugLog(int nResult, LogWriteFilter nDebugFilter, params object[] paramList)
        {
            GetLogger().Debug("[" + nDebugFilter + "] " + FormatLine(nResult, paramList));
        }

        /// <summary>
        /// True when debug lines of this filter are to be written: the filter in force is this
        /// one or _nALLDebugLog.
        /// </summary>
        public static bool CheckIsDebugPrivilege(LogWriteFilter nDebugFilter)
        {
            LogWriteFilter nFilterInForce = _nDebugFilter != LogWriteFilter.None ? _nDebugFilter : (LogWriteFilter)GlobalDefines._nDebugLogWriteFilter;
            if (nFilterInForce == LogWriteFilter.None || nDebugFilter == LogWriteFilter.None)
            {
                return false;
            }
            return nFilterInForce == LogWriteFilter._nALLDebugLog || nFilterInForce == nDebugFilter;
        }

        public static void SetDebugFliterFromLocalCfg(bool bIsInitLogAtStartup, LogWriteFilter nLocalLimitedDebugFilter)
        {
            if (bIsInitLogAtStartup)
            {
                GetLogger();
            }
            _nDebugFilter = nLocalLimitedDebugFilter;
        }
        #endregion

        #region format
        /// <summary>
        /// "nResult | p1 | p2 ..."
        /// </summary>
        private static string FormatLine(int nResult, object[] paramList)
        {
            var objBuilder = new StringBuilder();
            objBuilder.Append(nResult);
            if (paramList != null)
            {
                foreach (object objParam in paramList)
                {
                    objBuilder.Append(" | ").Append(objParam);
                }
            }
            return objBuilder.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Result values passed as the first argument of LogHelper.WriteLog for plain notes.
    /// </summary>
    public static class LogLevel
    {
        public const int IVY_INFO = 0;
        public const int DEBUG = 1;
    }
}

/*
 * Exposes the debug-log filter level, stored under config key "DebugLog.Path", as a static
 * property. Every get reads through ConfigHelper and every set writes through it.
 */
using System;
using CynoNia.Model.Wins;

namespace VMSWebBrowser.Model.Wins
{
    // 本地文件config专有转接类
    internal class LocalConfigHelper
    {
        private const string _sPath = "Path";

        private const string _sDebugLogCfgKey = "DebugLog";

        private static readonly string _sIsShowDebugLogKey = _sDebugLogCfgKey + "." + _sPath;

        /// <summary>
        /// Last known level. It is returned unchanged when the stored value is empty or cannot be
        /// read.
        /// </summary>
        private static int _nDebugLogWriteFilter = 0;

        public static int _ShowDebugLog
        {
            get
            {
                try
                {
                    string sIsShowDebugLogVal = ConfigHelper.GetShortcutConfig(_sIsShowDebugLogKey, false);
                    if (sIsShowDebugLogVal != null && sIsShowDebugLogVal.Length > 0)
                    {
                        // A non-numeric value makes Convert.ToInt32 throw. The exception is
                        // swallowed and the previous level is kept.
                        _nDebugLogWriteFilter = System.Convert.ToInt32(sIsShowDebugLogVal);
                    }
                }
                catch (Exception)
                {
                }

                return _nDebugLogWriteFilter;
            }

            set
            {
                try
                {
                    _nDebugLogWriteFilter = value;
                    ConfigHelper.UpdateShortcutConfig(_sIsShowDebugLogKey, _nDebugLogWriteFilter.ToString());
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

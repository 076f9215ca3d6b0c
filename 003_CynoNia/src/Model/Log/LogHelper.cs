/*
 * Wraps the NLogHelper logging calls so that logging never throws to the caller. Each wrapper
 * forwards its arguments unchanged and passes any exception to ExceptionHelper.ExceptionParser,
 * except the string-plus-exception overload, which discards it. WriteDebugLog first asks
 * CheckIsDebugPrivilege whether the given filter is enabled, so the filter set through
 * SetDebugFliterFromLocalCfg decides which debug entries reach NLogHelper.
 */
using System;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Log
{
    public class LogHelper
    {
        public static void WriteLog(string sLogContents)
        {
            try
            {
                NLogHelper.WriteLog(sLogContents);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
        }

        public static void WriteLog(int nResult, params object[] paramList)
        {
            try
            {
                NLogHelper.WriteLog(nResult, paramList);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
        }

        public static bool CheckIsDebugPrivilege(LogWriteFilter nDebugFilter)
        {
            // Stays false when the NLogHelper query throws, so a failed check reads as no debug
            // privilege.
            bool bRslt = false;
            try
            {
                return NLogHelper.CheckIsDebugPrivilege(nDebugFilter);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static void SetDebugFliterFromLocalCfg(bool bIsInitLogAtStartup, LogWriteFilter nLocalLimitedDebugFilter)
        {
            try
            {
                NLogHelper.SetDebugFliterFromLocalCfg(bIsInitLogAtStartup, nLocalLimitedDebugFilter);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
        }

        public static void WriteDebugLog(int nResult, LogWriteFilter nDebugFilter, params object[] paramList)
        {
            try
            {
                // If the privilege check fails or throws, CheckIsDebugPrivilege returns false and
                // the entry is dropped without reaching NLogHelper.
                if (!CheckIsDebugPrivilege(nDebugFilter))
                {
                    return;
                }

                NLogHelper.WriteDebugLog(nResult, nDebugFilter, paramList);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
        }

        public static void WriteLog(string sLogContents, Exception ex)
        {
            // Any exception from this overload is swallowed without being passed to
            // ExceptionParser, so nothing records the logging failure.
            try
            {
                NLogHelper.WriteLog(sLogContents, ex);
            }
            catch (Exception)
            {
            }
        }
    }
}

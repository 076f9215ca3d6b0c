/*
 * Logs caught exceptions and, when asked, sorts them by searching the exception's text, handing
 * missing-DLL and bad-image-format failures to UI callbacks kept in static delegate fields. The UI
 * side assigns those delegates, and each is null-checked before use, so an unassigned one just
 * means no popup. DLLExceptionHandler pulls the DLL file name out of the message text and may
 * fetch an install command for it. EnsureExceptionFlag keeps a same-day counter in
 * LocalConfigHelper so repeated startup failures can be detected.
 */
using System;
using System.Linq;

using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;

namespace CynoNia.Model.Wins
{
    public class ExceptionHelper
    {
        public delegate void PopupConfirmWnd(string sNotice);
        /// <summary>
        /// Receives the bad-image-format notice, which carries the full exception text.
        /// </summary>
        public static PopupConfirmWnd HandlePopupConfirmWndFun;

        public delegate void PopupInstallDllWnd(string sNotice, string sInstallDLLCmd);
        /// <summary>
        /// Receives the missing-DLL notice plus an install command, which stays empty when no
        /// command applies.
        /// </summary>
        public static PopupInstallDllWnd HandlePopupInstallDllWndFun;

        public delegate String GetVCPlusPlus10EnvInstallCmd();
        /// <summary>
        /// Consulted only when the extracted DLL name matches one fixed SDK file name, and its
        /// result becomes the install command.
        /// </summary>
        public static GetVCPlusPlus10EnvInstallCmd HandleGetVCPlusPlus10EnvInstallCmdFun;


        /// <summary>
        /// 接收捕獲異常並解析
        /// </summary>
        /// <param name="objException"></param>
        /// <param name="bIsWriteLogOnly"></param>
        public static ExceptionSequence ExceptionParser(bool bIsUICalled, in System.Exception objException, string sExtendLogs, bool bIsWriteLogOnly = true)
        {
            // Stays Unparsed when only logging, when no pattern matches, and also in the bad-image
            // branch, which shows a popup without changing the result.
            ExceptionSequence eException = ExceptionSequence.Unparsed;

            try
            {
                LogHelper.WriteLog($"## Exception Parser ## {sExtendLogs}", objException);

                if (bIsWriteLogOnly)
                {
                    return eException;
                }

                string sException = objException.ToString();
                String sLogs = objException.ToString();

                // Matching on ToString covers the type name, the message and any inner exceptions,
                // so the HRESULT text is also found when it appears only in the message.
                if (StringHelper.Contains(sException, "DllNotFoundException", StringComparison.OrdinalIgnoreCase) ||
                    StringHelper.Contains(sException, "0x8007007E", StringComparison.OrdinalIgnoreCase))//DLL missing exception                            
                {
                    eException = ExceptionSequence.DLLMiss;
                    // The result is DLLMiss either way, but the popup is shown only for UI
                    // callers.
                    if (bIsUICalled)
                    {
                        DLLExceptionHandler(in sLogs);
                    }
                }
                else if (StringHelper.Contains(sException, "badimageformatexception", StringComparison.OrdinalIgnoreCase)) //Platform整合問題
                {
                    // Unlike the DLL branch, this popup is not gated by bIsUICalled.
                    ErrPlatformVersionPacked(in sLogs);
                }
            }
            catch (Exception theEx)
            {
                // Goes through the three-argument overload in log-only mode, so a failure here is
                // logged rather than parsed again.
                ExceptionParser(false, in theEx, bIsWriteLogOnly:true);
            }
            return eException;
        }

        public static ExceptionSequence ExceptionParser(bool bIsUICalled, in System.Exception objException, bool bIsWriteLogOnly = true)
        {
            ExceptionSequence eException = ExceptionSequence.Unparsed;
            try
            {
                eException = ExceptionParser(bIsUICalled, in objException, "", bIsWriteLogOnly);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("", ex);
            }

            return eException;
        }

        /// <summary>
        /// 第三方元件整合問題處理
        /// </summary>
        /// <param name="sExceptionMsg"></param>
        public static void ErrPlatformVersionPacked(in String sExceptionMsg)
        {
            try
            {
                //弹出视窗通知
                string sNotice = "System.BadImageFormatException was unhandled: ";
                sNotice += sExceptionMsg;

                HandlePopupConfirmWndFun?.Invoke(sNotice);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("", ex);
            }
        }


        /// <summary>
        /// DLL異常處理
        /// </summary>
        /// <param name="sExceptionMsg"></param>
        public static void DLLExceptionHandler(in String sExceptionMsg)
        {
            try
            {
                string sNotice = "";
                string sInstallDLLCmd = "";

                try
                {
                    //弹出视窗通知
                    sNotice += LanguageDefines._sAppFindDLLMissing;

                    // Both straight and curly double quotes become single quotes, so one delimiter
                    // bounds the path for GetMidString.
                    var sDLLPathAndName = sExceptionMsg.Replace("\"", "'");


                    sDLLPathAndName = sDLLPathAndName.Replace(@"“", "'");
                    sDLLPathAndName = StringHelper.GetMidString(sDLLPathAndName, "'", "'");

                    // The fallback reads the unmodified message between the text "DLL" and ".dll".
                    if (sDLLPathAndName == string.Empty)
                        sDLLPathAndName = StringHelper.GetMidString(sExceptionMsg, "DLL", ".dll");

                    // A goto out of the try still runs the finally, so the popup appears with the
                    // generic notice and no DLL name.
                    if (sDLLPathAndName == string.Empty)
                        goto WRAP;

                    // Forward slashes are turned into backslashes so the last segment is the file
                    // name, e.g. "C:/x/Foo.dll" splits into "C:", "x", "Foo.dll", giving
                    // "Foo.dll".
                    sDLLPathAndName = sDLLPathAndName.Replace('/', '\\');

                    String[] saDLLPathAndName = sDLLPathAndName.Split('\\');

                    if (StringHelper.IsEmpty(in saDLLPathAndName))
                        goto WRAP;

                    var sDLLName = saDLLPathAndName[saDLLPathAndName.Length - 1];

                    sNotice += " [" + sDLLName + "]";

                    if (HandleGetVCPlusPlus10EnvInstallCmdFun != null && 
                        StringHelper.Contains("AlvoViaSdkDll.dll", sDLLName, StringComparison.OrdinalIgnoreCase))
                    {
                        sInstallDLLCmd = HandleGetVCPlusPlus10EnvInstallCmdFun();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("", ex);
                }
                finally
                {
                    // The finally shows the popup even after extraction throws, using whatever
                    // notice was built so far; a failure of the popup itself is only logged.
                    try
                    {
                        HandlePopupInstallDllWndFun?.Invoke(sNotice, sInstallDLLCmd);
                    }
                    catch (Exception theEx)
                    {
                        ExceptionParser(false, in theEx);
                    }
                }
WRAP:
                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("", ex);
            }
        }

        /// <summary>
        /// 確保異常次數標誌，避免不可控的異常激發彈窗階爆，造成應用死鎖問題
        /// </summary>
        /// <param name="bIsStartup"></param>
        /// <param name="bHasException"></param>
        public static void EnsureExceptionFlag(bool bIsStartup, out bool bHasException)
        {
            // Stays false unless a startup call finds the counter already at 3 or more.
            bHasException = false;
            try
            {
                if (bIsStartup)//app startup來檢查
                {
                    string sLocalServerTime1970 = DateTime.Now.ToString("yyyyMMdd");

                    // The first startup on a new day only records the date and returns without
                    // counting.
                    if (!LocalConfigHelper._ExceptionTime.Equals(sLocalServerTime1970))
                    {
                        LocalConfigHelper._ExceptionTime = sLocalServerTime1970;
                        goto WRAP;
                    }

                    //連續異常3次後，離開此函數
                    if (LocalConfigHelper._HasTriggerException >= 3)
                    {
                        bHasException = true;
                        goto WRAP;
                    }

                    LocalConfigHelper._HasTriggerException++;
                }
                else
                {
                    // A non-startup call clears the counter and overwrites the stored date, so the
                    // next startup is compared against that value rather than today's.
                    LocalConfigHelper._HasTriggerException = 0;
                    LocalConfigHelper._ExceptionTime = GlobalDefines._obj1970Time.ToString("yyyyMMdd");
                }

WRAP:
                return;
            }
            catch (Exception ex)
            {
                // Failures here are logged only and leave bHasException false.
                ExceptionParser(false, in ex, bIsWriteLogOnly:true);
            }
        }
    } //EOF class ExceptionHelper
} //EOF namespace

/*
 * Turns SDK result codes, task types and free text into localized notification popups and keeps a
 * list of the popups still open. The public methods get a title for the task type from
 * TranslateSDKOperateType. They then build a NotifyData with that title and a content string,
 * which is either looked up in LanguageDefines by result code or passed in by the caller. Every
 * path ends in NewNotifyWindow, which creates a non-modal NotificationWindow, adds it to the
 * shared static list _wndNotifys and shows it. Dialog_Closed takes each window out of that list
 * when it closes. Exceptions in every method are caught and passed to
 * ExceptionHelper.ExceptionParser instead of reaching the caller.
 */
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Views;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EvraVia.ViewsModule
{
    public class NotificationViewModule
    {
        #region Value Defines
        public static int _nPosition = 0;
        /// <summary>
        /// Shared list of open notification windows. NewNotifyWindow adds each window before
        /// showing it and Dialog_Closed removes it on close. Because the list is static, every
        /// caller in the process shares it.
        /// </summary>
        public static List<NotificationWindow> _wndNotifys = new List<NotificationWindow>();
        #endregion

        /// <summary>
        /// Creates and shows one notification popup bound to objNotifyData. nShowSeconds and
        /// bIsUseLinkTextMode go straight to the NotificationWindow constructor, and only
        /// TranslateLinkMsgToNotify turns link mode on.
        /// </summary>
        public static void NewNotifyWindow(ref NotifyData objNotifyData, int nShowSeconds, bool bIsUseLinkTextMode = false)
        {
            try
            {
                NotificationWindow wndNotify = new NotificationWindow(nShowSeconds, bIsUseLinkTextMode);
                // Subscribing before Show means the window is removed from _wndNotifys when it
                // closes; without this handler the list would keep references to closed windows.
                wndNotify.Closed += Dialog_Closed;
                // The start position is set before the window is shown. For example, a work area
                // whose bottom is 1040 gives a TopFrom of 1030.
                wndNotify.TopFrom = GetTopFrom(wndNotify.Height);
                _wndNotifys.Add(wndNotify);
                // Setting DataContext before Show gives the window's bindings data for its first
                // display.
                wndNotify.DataContext = objNotifyData;
                // Show is non-modal, so this returns at once and several popups can be open at the
                // same time, each staying in _wndNotifys until it closes.
                wndNotify.Show();
            }
            catch (Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Closed handler attached by NewNotifyWindow. If sender is not a NotificationWindow, the
        /// as-cast yields null, List.Remove finds no match and nothing is removed.
        /// </summary>
        public static void Dialog_Closed(object sender, EventArgs e)
        {
            try
            {
                NotificationWindow objNotificationWindow = sender as NotificationWindow;
                _wndNotifys.Remove(objNotificationWindow);
            }
            catch (Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Returns the bottom edge of the primary display's work area (SystemParameters.WorkArea,
        /// which excludes the taskbar) minus a 10-unit margin, in WPF device-independent units. If
        /// reading the work area throws, 0 is returned.
        /// </summary>
        public static double GetTopFrom(double nSelfWndHeight)
        {
            double dTopFrom = 0d;
            try
            {
                dTopFrom = SystemParameters.WorkArea.Bottom - 10d;
            }
            catch (System.Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return dTopFrom;
        }
        /// <summary>
        /// Entry point for callers holding a raw task-type integer. The integer is first turned
        /// into a localized title, then the private string overload picks the message for nResult
        /// and shows it.
        /// </summary>
        public static void TranslateSDKErrorToNotify(int nMsgOperateType, int nResult, int nShowSeconds = 0)
        {
            try
            {
                TranslateSDKErrorToNotify(TranslateSDKOperateType(nMsgOperateType), nResult, nShowSeconds);
            }
            catch (System.Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Typed overload: it casts the enum to int, so overload resolution picks the int version
        /// above, which does the title lookup. nShowSeconds defaults to 0 and is passed on
        /// unchanged.
        /// </summary>
        public static void TranslateSDKErrorToNotify(VMSTaskType nMsgOperateType, int nResult, int nShowSeconds = 0)
        {
            try
            {
                TranslateSDKErrorToNotify((int)nMsgOperateType, nResult, nShowSeconds);
            }
            catch (System.Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Maps an SDK result code to localized message text and shows it under the title
        /// sOperateType. Codes with their own LanguageDefines entry get that entry, several failure
        /// codes share the generic failure text, and any other code goes to the default branch.
        /// When the chosen LanguageDefines object is null, the content stays empty and no popup is
        /// shown.
        /// </summary>
        private static void TranslateSDKErrorToNotify(string sOperateType, int nResult, int nShowSeconds)
        {
            string sContent = string.Empty;
            try
            {
                // The enum cast is used only to pass the code to LogHelper in the default branch;
                // the switch itself compares the raw int.
                ALVOVIA_RESULT nSDKResult = (ALVOVIA_RESULT)nResult;
                switch (nResult)
                {
                    case (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS:
                        {
                            if (null != LanguageDefines._objSuccess)
                            {
                                sContent = LanguageDefines._objSuccess.ToString();
                            }
                            break;
                        }
                    // These four failure codes all produce the same generic failure message.
                    case (int)ALVOVIA_RESULT.IVY_RESULT_FAILED:
                    case (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR:
                    case (int)ALVOVIA_RESULT.IVY_RESULT_TOO_LONG_STRING:
                    case (int)ALVOVIA_RESULT.IVY_RESULT_SUBDID_FORMAT_ERR:
                        {
                            if (null != LanguageDefines._objFail)
                            {
                                sContent = LanguageDefines._objFail.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR:
                        {
                            if (null != LanguageDefines._objHandleErr)
                            {
                                sContent = LanguageDefines._objHandleErr.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR:
                        {
                            if (null != LanguageDefines._objAccountErr)
                            {
                                sContent = LanguageDefines._objAccountErr.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS:
                        {
                            if (null != LanguageDefines._objParamsErr)
                            {
                                sContent = LanguageDefines._objParamsErr.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_API_ERR:
                        {
                            if (null != LanguageDefines._objAPIError)
                            {
                                sContent = LanguageDefines._objAPIError.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_USER_DENY:
                        {
                            if (null != LanguageDefines._objAccountDeny)
                            {
                                sContent = LanguageDefines._objAccountDeny.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_LOCK:
                        {
                            if (null != LanguageDefines._objAccountLock)
                            {
                                sContent = LanguageDefines._objAccountLock.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_REACH_MAX:
                        {
                            if (null != LanguageDefines._objAccountMax)
                            {
                                sContent = LanguageDefines._objAccountMax.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_DEVICE_TALK_BUSY:
                        {
                            if (null != LanguageDefines._objTalkOpendByOthers)
                            {
                                sContent = LanguageDefines._objTalkOpendByOthers.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_USER_CANCEL:
                        {
                            if (null != LanguageDefines._objUserCancel)
                            {
                                sContent = LanguageDefines._objUserCancel.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_TIMEOUT:
                        {
                            if (null != LanguageDefines._objTimeout)
                            {
                                sContent = LanguageDefines._objTimeout.ToString();
                            }
                            break;
                        }
                    // Both unsupported codes produce the same unsupported text.
                    case (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT:
                    case (int)ALVOVIA_RESULT.IVY_RESULT_UNSUPPORT_DEV:
                        {
                            if (null != LanguageDefines._objUnsupport)
                            {
                                sContent = LanguageDefines._objUnsupport.ToString();
                            }
                            break;
                        }
                    // IVY_RESULT_REMOTE_VIEW is reported with the device-offline text.
                    case (int)ALVOVIA_RESULT.IVY_RESULT_REMOTE_VIEW:
                        {
                            if (null != LanguageDefines._objDeviceOffline)
                            {
                                sContent = LanguageDefines._objDeviceOffline.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_DEVICE_RESTART:
                        {
                            if (null != LanguageDefines._objDeviceReset)
                            {
                                sContent = LanguageDefines._objDeviceReset.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_NOPERMISSION:
                        {
                            if (null != LanguageDefines._objNopermittion)
                            {
                                sContent = LanguageDefines._objNopermittion.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_RUID_N_FOUND:
                        {
                            if (null != LanguageDefines._objRUIDFAddNotice)
                            {
                                sContent = LanguageDefines._objRUIDFAddNotice.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_NEED_WAIT_RUID_ONLINE:
                        {
                            if (null != LanguageDefines._objRUIDFConnectNotice)
                            {
                                sContent = LanguageDefines._objRUIDFConnectNotice.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_CLOUD_STORAGE_UPLOADING:
                        {
                            if (null != LanguageDefines._objRUIDFUploadNotice)
                            {
                                sContent = LanguageDefines._objRUIDFUploadNotice.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_DEVICE_REMOTE_DIS:
                        {
                            if (null != LanguageDefines._objWaitAWhile)
                            {
                                sContent = LanguageDefines._objWaitAWhile.ToString();
                            }
                            break;
                        }
                    case (int)ALVOVIA_RESULT.IVY_RESULT_SYSTEM_UPGRADING:
                        {
                            if (null != LanguageDefines._objOnlineUpgrading)
                            {
                                sContent = LanguageDefines._objOnlineUpgrading.ToString();
                            }
                            break;
                        }
                    // Unlisted codes: a negative code gets the device-function-not-supported text
                    // plus a newline when that text exists, and is also logged with its numeric
                    // code, so -7 is logged as -7. A zero or positive unlisted code, or a negative
                    // one when that text is null, gets the generic failure text instead.
                    default:
                        {
                            if (0 > nResult && null != LanguageDefines._objDevFunctionNotSupport)
                            {
                                // The trailing newline is part of both the displayed content and
                                // the logged text.
                                sContent = LanguageDefines._objDevFunctionNotSupport.ToString() + "\n";
                                LogHelper.WriteLog((int)nSDKResult, sContent);
                            }
                            else if (null != LanguageDefines._objFail)
                            {
                                sContent = LanguageDefines._objFail.ToString();
                            }
                            break;
                        }
                }
                // Empty content, whether from a null localized object or an empty ToString result,
                // ends the method without creating a window.
                if (StringHelper.IsEmpty(ref sContent))
                {
                    return;
                }
                // OperateType is left unset on this path, unlike in the message overloads below.
                NotifyData objNotifyData = new NotifyData()
                {
                    Title = sOperateType,
                    Content = sContent
                };
                // nShowSeconds from the public overloads reaches the window unchanged.
                NewNotifyWindow(ref objNotifyData, nShowSeconds);
            }
            catch (System.Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Shows the caller's result text as it is, titled by the task type, and also stores the
        /// task type in NotifyData.OperateType.
        /// </summary>
        public static void TranslateMsgToNotify(VMSTaskType nMsgOperateType, string sOperateResult, int nShowSeconds = 0)
        {
            try
            {
                var sOperateType = TranslateSDKOperateType((int)nMsgOperateType);
                NotifyData objNotifyData = new NotifyData()
                {
                    OperateType = nMsgOperateType,
                    Title = sOperateType,
                    Content = sOperateResult
                };
                NewNotifyWindow(ref objNotifyData, nShowSeconds);
            }
            catch (System.Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Works like TranslateMsgToNotify but opens the window in link-text mode and stores
        /// sLinkPath as ProcStartCmd. sLinkPath is passed by ref but only read here.
        /// </summary>
        public static void TranslateLinkMsgToNotify(VMSTaskType nMsgOperateType, string sOperateResult, ref string sLinkPath, int nShowSeconds = 0)
        {
            try
            {
                bool bIsUseLinkTextMode = true;
                var sOperateType = TranslateSDKOperateType((int)nMsgOperateType);
                NotifyData objNotifyData = new NotifyData()
                {
                    OperateType = nMsgOperateType,
                    Title = sOperateType,
                    Content = sOperateResult,
                    ProcStartCmd = sLinkPath
                };
                NewNotifyWindow(ref objNotifyData, nShowSeconds, bIsUseLinkTextMode);
            }
            catch (System.Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Shows exception text under the task's title. An empty sException is replaced with a
        /// fixed English message before display. The int is cast to VMSTaskType with no range
        /// check, so values outside the enum are stored as they are.
        /// </summary>
        private static void TranslatExceptionToNotify(int nMsgOperateType, string sException, int nShowSeconds = 0)
        {
            string sValue = string.Empty;
            try
            {
                sValue = TranslateSDKOperateType(nMsgOperateType);
                if (StringHelper.IsEmpty(ref sException))
                {
                    sException = "Unknow Blocked Result Detected!";//阻塞未知异常！
                }
                NotifyData objNotifyData = new NotifyData()
                {
                    OperateType = (VMSTaskType)nMsgOperateType,
                    Title = sValue,
                    Content = sException
                };
                NewNotifyWindow(ref objNotifyData, nShowSeconds);
            }
            catch (System.Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Maps a task-type integer to a localized title. Any value in the inclusive range
        /// Operate_CloudBegin to Operate_CloudEnd gets the cloud-service title, the listed task
        /// types get their own titles, and anything else gets the generic notice title. If a lookup
        /// throws, the exception goes to ExceptionHelper and an empty string is returned.
        /// </summary>
        private static string TranslateSDKOperateType(int nMsgOperateType)
        {
            string sValue = string.Empty;
            try
            {
                // The range test runs before the switch, so every value in the cloud range takes
                // the cloud title whatever the switch cases hold.
                if ((int)VMSTaskType.Operate_CloudBegin <= nMsgOperateType && (int)VMSTaskType.Operate_CloudEnd >= nMsgOperateType)
                {
                    sValue = LanguageDefines._objMyCloudService.ToString();//MyCloud Service
                }
                else
                {
                    switch ((VMSTaskType)nMsgOperateType)
                    {
                        case VMSTaskType.LoginTask:
                            {
                                sValue = LanguageDefines._objLogin.ToString();
                                break;
                            }
                        case VMSTaskType.SetupTask:
                            {
                                sValue = LanguageDefines._objSetup.ToString();
                                break;
                            }
                        case VMSTaskType.SnapShotTask:
                            {
                                sValue = LanguageDefines._objSnapShot.ToString();
                                break;
                            }
                        case VMSTaskType.SoundTask:
                            {
                                sValue = LanguageDefines._objSound.ToString();
                                break;
                            }
                        case VMSTaskType.GenerateDevListTask:
                            {
                                sValue = LanguageDefines._objDevice.ToString();
                                break;
                            }
                        case VMSTaskType.AccountTask:
                            {
                                sValue = LanguageDefines._objAccount.ToString();
                                break;
                            }
                        case VMSTaskType.RecordTask:
                            {
                                sValue = LanguageDefines._objRecord.ToString();//record
                                break;
                            }
                        case VMSTaskType.PlaybackTask:
                            {
                                sValue = LanguageDefines._objPlayback.ToString();//playback
                                break;
                            }
                        case VMSTaskType.TalkTask:
                            {
                                sValue = LanguageDefines._objTalk.ToString();//talk
                                break;
                            }
                        case VMSTaskType.VideoTask:
                            {
                                sValue = LanguageDefines._objVideo.ToString();
                                break;
                            }
                        case VMSTaskType.PTZTask:
                            {
                                sValue = LanguageDefines._objPTZ.ToString();
                                break;
                            }
                        // Any task type not listed above, including values outside the enum, gets
                        // the generic notice title.
                        default:
                            {
                                sValue = LanguageDefines._objNotice.ToString();
                                break;
                            }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sValue;
        }
    }
}

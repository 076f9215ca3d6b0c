using System;
using System.Collections.Concurrent;
using System.Windows;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.Log;
using CynoNia.SDK;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    /// <summary>
    /// Layout state of the live video grid shared by the live windows. The grid itself (the live
    /// windows) registers the handlers below; calls made before it is there change no window.
    /// </summary>
    public class LiveWndManager
    {
        #region Delegates
        public delegate void ResetAllLiveUIStatusFun(bool bIsReConnect, bool bIsTriggerRecord, bool bIsTakeCapture);
        public delegate void LiveWndUIFun(ref DevInfoInPlayer objDevInfoInPlayer);
        public delegate void PlayLiveDirectlyFun(ref DevInfoInPlayer objDevInfoInPlayer, VMSTaskType nVMSTaskType);
        public delegate void PushNotifyMessageFun(VMSTaskType nVMSTaskType, ref DevInfoInPlayer objDevInfoInPlayer, string sMessage);
        public delegate void HandleRecordFun(ref DevInfoInPlayer objDevInfoInPlayer, RecordType nRecordType, bool bIsAutoRecordMode, bool bIsStopOnly);
        public delegate void SetFocusLineFun(int nPlayerChan, bool bIsFocus);
        public delegate object GetLiveWndFun(int nPlayerChan);
        public delegate bool DoSnapShotFun(ref DevInfoInPlayer objDevInfoInPlayer, int nMaxDelayMillsecs);
        public delegate void SetAlarmFlagFun(ref DevInfoInPlayer objDevInfoInPlayer, RecordType nRecordType);
        public delegate void NVRUniquePlayLiveAtChanFun(string sDevUniqueKey, ref ConcurrentDictionary<int, string> dicNVROnlineChanToName);
        public delegate void SetDevConnectStatusFun(DevConnectStatus nDevConnectStatus, ref DevInfoInPlayer objDevInfoInPlayer);
        public delegate void ExcuteBatchCommandFun(VMSTaskType nVMSTaskType);

        public static ResetAllLiveUIStatusFun HandleResetAllLiveUIStatusFun;
        public static PlayLiveDirectlyFun HandlePlayLiveDirectlyFun;
        public static PushNotifyMessageFun HandlePushNotifyMessageFun;
        public static HandleRecordFun HandleRecordLiveFun;
        public static LiveWndUIFun HandleRefreshPlayerUIIconFun;
        public static LiveWndUIFun HandleNotifySnapShotFun;
        public static SetFocusLineFun HandleSetFocusLineFun;
        public static GetLiveWndFun HandleGetLiveWndFun;
        public static DoSnapShotFun HandleDoSnapShotFun;
        public static SetAlarmFlagFun HandleSetAlarmFlagFun;
        public static NVRUniquePlayLiveAtChanFun HandleNVRUniquePlayLiveAtChanFun;
        public static SetDevConnectStatusFun HandleSetDevConnectStatusFun;
        public static ExcuteBatchCommandFun HandleExcuteBatchCommandFun;
        #endregion

        #region DataMembers
        /// <summary>
        /// Privilege of the signed-in VMS user; the live windows offer their actions by it.
        /// </summary>
        public static VMSLoginPrivilege _VMSLoginPrivilege { get; set; } = VMSLoginPrivilege.Privilege_Visitor;

        /// <summary>
        /// The device dragged onto the grid (or out of it), with the drop point and its group.
        /// </summary>
        private static DevInfoInPlayer _objPlayAtPosition = null;
        private static readonly object _objPlayAtPositionLock = new object();

        /// <summary>
        /// Window of the grid that has the focus (from 1); 0 when none was focused yet.
        /// </summary>
        private static int _nLastFocusChan = 0;
        #endregion

        #region Instance
        /// <summary>
        /// The shared manager; false when the singleton is not there.
        /// </summary>
        public static bool GetLiveWndManagerInstance(out LiveWndManager objLiveWndManager)
        {
            objLiveWndManager = null;
            try
            {
                objLiveWndManager = LiveWndManagerSingleton.Instance?._objLiveWndManager;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objLiveWndManager != null;
        }

        /// <summary>
        /// Stores the grid style (kept in the local settings) and the windows one page holds.
        /// </summary>
        public void SetVideoListStyle(VideoListStyle nVideoListStyle)
        {
            try
            {
                LocalConfigHelper._LiveVideoListStyle = nVideoListStyle;
                GlobalDefines.CalcLiveShownPageInfos(nVideoListStyle, out int nOnePageWndNums);
                if (GetFreeGenListInfoInstance(out FreeGenVideoListInfo objFreeGenVideoListInfo))
                {
                    objFreeGenVideoListInfo._nOnePageWndNums = nOnePageWndNums;
                }

                LiveCtrlViewModule.RefreshLivePageIndexInfos();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Drag and focus
        /// <summary>
        /// Remembers the device dragged to (or from) a window: its keys, the drop point and its
        /// group. Empty keys clear it.
        /// </summary>
        public static void SetPlayAtPosition(ref DevKeysInPlayer objDevKeysInPlayer, Point objPoint, long nGroupId)
        {
            try
            {
                lock (_objPlayAtPositionLock)
                {
                    if (DevKeysInPlayer.IsEmpty(in objDevKeysInPlayer))
                    {
                        _objPlayAtPosition = null;
                        return;
                    }

                    DevInfoInPlayer objDevInfoInPlayer = new DevInfoInPlayer();
                    objDevInfoInPlayer.SetPlayKeyInfos(in objDevKeysInPlayer);
                    objDevInfoInPlayer._objPlayPosition = objPoint;
                    objDevInfoInPlayer._nGroupId = nGroupId;
                    _objPlayAtPosition = objDevInfoInPlayer;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The device last dragged (see SetPlayAtPosition); null when none.
        /// </summary>
        public static DevInfoInPlayer GetPlayAtPosition()
        {
            try
            {
                lock (_objPlayAtPositionLock)
                {
                    return _objPlayAtPosition;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return null;
        }

        /// <summary>
        /// Moves the focus line to window nPlayerChan (from 1).
        /// </summary>
        public static void SetFocusChan(int nPlayerChan)
        {
            try
            {
                _nLastFocusChan = nPlayerChan;
                HandleSetFocusLineFun?.Invoke(nPlayerChan, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Window that had the focus last (from 1; 0 when none).
        /// </summary>
        public static int GetLastFocusChan()
        {
            return _nLastFocusChan;
        }

        /// <summary>
        /// Takes the focus line off the window that has it; the window stays the last focused one.
        /// </summary>
        public static void LoseLastFocusLine()
        {
            try
            {
                if (_nLastFocusChan > 0)
                {
                    HandleSetFocusLineFun?.Invoke(_nLastFocusChan, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Live windows
        /// <summary>
        /// Resets every live window (after resume or a settings change).
        /// </summary>
        public static void ResetAllLiveUIStatus(bool bIsReConnect, bool bIsTriggerRecord, bool bIsTakeCapture)
        {
            try
            {
                HandleResetAllLiveUIStatusFun?.Invoke(bIsReConnect, bIsTriggerRecord, bIsTakeCapture);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Runs a live task (play, reconnect, delete …) on the windows of the device.
        /// </summary>
        public static void PlayLiveDirectly(ref DevInfoInPlayer objDevInfoInPlayer, VMSTaskType nVMSTaskType)
        {
            try
            {
                if (DevInfoInPlayer.GetDevKeysInPlayer(in objDevInfoInPlayer) == null)
                {
                    return;
                }

                HandlePlayLiveDirectlyFun?.Invoke(ref objDevInfoInPlayer, nVMSTaskType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows a notice (talk busy, snapshot saved …) on the window of the device.
        /// </summary>
        public static void PushNotifyMessage(VMSTaskType nVMSTaskType, ref DevInfoInPlayer objDevInfoInPlayer, string sMessage)
        {
            try
            {
                LogHelper.WriteLog(0, LogWriteFilter._nVideoDebugLog, nVMSTaskType, sMessage);
                HandlePushNotifyMessageFun?.Invoke(nVMSTaskType, ref objDevInfoInPlayer, sMessage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Starts or stops the window's recording of the given type.
        /// </summary>
        public static void HandleRecord(ref DevInfoInPlayer objDevInfoInPlayer, RecordType nRecordType, bool bIsAutoRecordMode, bool bIsStopOnly)
        {
            try
            {
                if (DevInfoInPlayer.GetDevKeysInPlayer(in objDevInfoInPlayer) == null)
                {
                    return;
                }

                HandleRecordLiveFun?.Invoke(ref objDevInfoInPlayer, nRecordType, bIsAutoRecordMode, bIsStopOnly);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Redraws the record/audio/talk icons of the device's window.
        /// </summary>
        public static void RefreshPlayerUIIcon(ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                HandleRefreshPlayerUIIconFun?.Invoke(ref objDevInfoInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The live window of grid position nPlayerChan; null when the grid has none there.
        /// </summary>
        public static object GetLiveWnd(int nPlayerChan)
        {
            try
            {
                return HandleGetLiveWndFun?.Invoke(nPlayerChan);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return null;
        }

        /// <summary>
        /// Saves a picture of the device's window; false when it could not (yet).
        /// </summary>
        public static bool DoSnapShot(ref DevInfoInPlayer objDevInfoInPlayer, int nMaxDelayMillsecs)
        {
            try
            {
                return HandleDoSnapShotFun?.Invoke(ref objDevInfoInPlayer, nMaxDelayMillsecs) ?? false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// Shows the alarm mark of the record type on the device's window.
        /// </summary>
        public static void HandleSetAlarmFlag(ref DevInfoInPlayer objDevInfoInPlayer, RecordType nRecordType)
        {
            try
            {
                HandleSetAlarmFlagFun?.Invoke(ref objDevInfoInPlayer, nRecordType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Plays the NVR's online channels (channel to name) in the grid.
        /// </summary>
        public static void NVRUniquePlayLiveAtChanEvent(string sDevUniqueKey, ref ConcurrentDictionary<int, string> dicNVROnlineChanToName)
        {
            try
            {
                HandleNVRUniquePlayLiveAtChanFun?.Invoke(sDevUniqueKey, ref dicNVROnlineChanToName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows the device's connect status on its window.
        /// </summary>
        public static void SetDevConnectStatus(DevConnectStatus nDevConnectStatus, ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                HandleSetDevConnectStatusFun?.Invoke(nDevConnectStatus, ref objDevInfoInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Runs one task on every live window (close all …).
        /// </summary>
        public static void ExcuteBatchCommandTask(VMSTaskType nVMSTaskType)
        {
            try
            {
                HandleExcuteBatchCommandFun?.Invoke(nVMSTaskType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shows the snapshot flash on the device's window.
        /// </summary>
        public static void NotifySnapShot(ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                HandleNotifySnapShotFun?.Invoke(ref objDevInfoInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        /// <summary>
        /// The shared free-layout info of the video grid; false when the singleton is not there.
        /// </summary>
        public static bool GetFreeGenListInfoInstance(out FreeGenVideoListInfo objFreeGenVideoListInfo)
        {
            objFreeGenVideoListInfo = null;
            try
            {
                objFreeGenVideoListInfo = LiveWndManagerSingleton.Instance?._objFreeGenVideoListInfo;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objFreeGenVideoListInfo != null;
        }
    }

    /// <summary>
    /// Free-layout settings of the live video grid.
    /// </summary>
    public class FreeGenVideoListInfo
    {
        /// <summary>
        /// Windows shown on one page.
        /// </summary>
        public int _nOnePageWndNums = 1;
    }
}

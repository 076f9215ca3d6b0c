/*
 * Keeps local recording of one device channel running on a background task queue. HandleRecordTask
 * polls CheckIfNeedRecord, which refreshes device state through RefreshDeviceInfos and
 * RefreshNeedRecordType and also weighs schedule rules and a record semaphore. When recording is
 * needed, EnsureAutoRecord starts a recording and loops until the computed split time, a stop
 * condition or a re-trigger, then stops it, so recordings are cut into segments. Start and stop
 * results reach the UI through the static HandleRefreshPlayerUIIconFun callback. The stop flag is
 * shared by the task loops and the public exit methods, and StartRecorderTask must run before any
 * recording happens.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Renderer;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace CyvaRia.StreamPlayer
{
    public class RecorderModule
    {
        /// <summary>
        /// Result codes returned by StartRecord, StopRecord and EnsureAutoRecord;
        /// ERROR_COMM_WITH_SERVER_TIMEOUT is also returned when a device lookup fails or the device
        /// is unavailable.
        /// </summary>
        private const int ERROR_CODE_SUCCESS = 0;
        private const int ERROR_RECORD_UNDEFINED = 1;
        private const int ERROR_NOT_SELF_RECORDING = 6;
        private const int ERROR_NO_RECORD_TASK = 10;
        private const int ERROR_COMM_WITH_SERVER_TIMEOUT = 267386882;
        /// <summary>
        /// Identifier passed to ThreadQueueCommonLazyInstance.StartTask for this module's record
        /// task.
        /// </summary>
        private const int RECORD_TASK_ID = 22;

        /// <summary>
        /// Rewritten on each CheckIfNeedRecord poll, both in HandleRecordTask and in
        /// EnsureAutoRecord's loop.
        /// </summary>
        public bool _bIsNeedRecord = false;
        private bool _bIsRecording = false;
        private bool _bIsIPC = false;
        /// <summary>
        /// Stop flag read by both polling loops; set by ExitAtEndOfThread and by RefreshDeviceInfos
        /// when the device is unavailable, and cleared only by StartRecorderTask.
        /// </summary>
        private bool _bIsNeedTerminatedRecordTask = false;
        private string _sDevUniqueKey = string.Empty;
        /// <summary>
        /// End of the current segment: EnsureAutoRecord's loop runs until this time and then stops
        /// the recording; StartRecord sets it after each successful start.
        /// </summary>
        private DateTime _objRecordNextSplitAtTime = DateTime.Now;
        private DevKeysInPlayer _objDevKeysInPlayer = new DevKeysInPlayer();
        /// <summary>
        /// Counts start failures in a row; reset to zero on a successful start or once it passes 3.
        /// </summary>
        private int _nStartRecordConsecutiveFailureCounter = 0;
        private ThreadQueueCommonLazyInstance _objRecorderTask = null;
        private SetupViewDevParams _objDevParams = null;
        public delegate void RefreshPlayerUIIcon(DevInfoInPlayer objDevInfoInPlayer);
        /// <summary>
        /// Static, so one callback serves every instance; invoked after a successful start or stop
        /// with the device keys of the player.
        /// </summary>
        public static RefreshPlayerUIIcon HandleRefreshPlayerUIIconFun = null;
        public RecorderModule(in DevKeysInPlayer objDevKeysInPlayer, in SetupViewDevParams objDevParams)
        {
            try
            {
                UpdateDevKeysInPlayer(objDevKeysInPlayer, objDevParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Copies channel and key into the instance's own DevKeysInPlayer instead of keeping the
        /// caller's object, then refreshes the alarm record rules for the new parameters.
        /// </summary>
        public void UpdateDevKeysInPlayer(in DevKeysInPlayer objDevKeysInPlayer, in SetupViewDevParams objDevParams)
        {
            try
            {
                _objDevKeysInPlayer._nDevChannel = objDevKeysInPlayer._nDevChannel;
                _objDevKeysInPlayer._sDevUniqueKey = objDevKeysInPlayer._sDevUniqueKey;
                _objDevParams = objDevParams;
                _sDevUniqueKey = objDevKeysInPlayer._sDevUniqueKey;
                UpdateScheduleRules();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the stop flag first so both loops leave at their next check, stops every record
        /// type, then hands _objRecorderTask to ExecExternTask; separate try blocks let a failed
        /// stop still reach the task queue call.
        /// </summary>
        public void ExitAtEndOfThread()
        {
            try
            {
                _bIsNeedTerminatedRecordTask = true;
                StopRecord(RecordType.AllRecord);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            try
            {
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.ExecTask, ref _objRecorderTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// Stops all recording but leaves the stop flag clear, so the record task keeps polling and
        /// can start recording again.
        /// </summary>
        public void ExitAtLogoutDevice()
        {
            try
            {
                StopRecord(RecordType.AllRecord);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Clears the stop flag before starting so a task started after ExitAtEndOfThread does not
        /// exit at once.
        /// </summary>
        public void StartRecorderTask()
        {
            try
            {
                _bIsNeedTerminatedRecordTask = false;
                ThreadQueueCommonLazyInstance.StartTask(RECORD_TASK_ID, HandleRecordTask, ref _objRecorderTask);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// Returns false when parameters or key are missing, the device is unavailable, or its
        /// flags or base infos can't be read; returns true otherwise, also after a caught
        /// exception, in which case the out values keep their defaults.
        /// </summary>
        private bool RefreshDeviceInfos(out bool bIsCanBeginRecord, RecordType nRecordType, out bool bIsSelfRecording, out DateTime objBeginTimeOfRecord, out DevFlagsFromVMS objDevFlagsFromVMS)
        {
            bIsCanBeginRecord = false;
            bIsSelfRecording = false;
            objBeginTimeOfRecord = DateTime.Now;
            objDevFlagsFromVMS = null;
            try
            {
                if ((_objDevParams == null) || (_objDevKeysInPlayer == null) || StringHelper.IsEmpty(ref _objDevKeysInPlayer._sDevUniqueKey))
                    return false;
                // Follows a device that was given a new unique key so later lookups use the
                // current key.
                if (DeviceInfosModule.FindIfDevChgToNewUniqueKey(_objDevKeysInPlayer._sDevUniqueKey, out string sNewUniqueKey))
                    _objDevKeysInPlayer._sDevUniqueKey = sNewUniqueKey;
                int nResultCode = 0;
                // Fetches the device info again when the parameters name another key or the cached
                // info fails its check.
                if ((_objDevParams._sDevUniqueKey != sNewUniqueKey) || DeviceInfo.CheckDevInfoIfCanProceed(ref _objDevParams._objDeviceInfo, out nResultCode, false) == false)
                    _objDevParams._objDeviceInfo = DeviceInfosModule.FindDevice(_objDevKeysInPlayer._sDevUniqueKey);
                // An unavailable device also sets the stop flag, which ends the record task loop.
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in _objDevParams, true, false, false))
                {
                    _bIsNeedTerminatedRecordTask = true;
                    return false;
                }
                if (_objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                    return false;
                // Caches the IPC flag, which StopRecord later passes to CheckIfCanBeginRecord.
                _bIsIPC = (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC);
                DevBaseInfos objDevBaseInfos = null;
                if (_objDevParams.GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return false;
                bIsCanBeginRecord = objDevBaseInfos.CheckIfCanBeginRecord(_bIsIPC, _objDevKeysInPlayer._nDevChannel, nRecordType, out bIsSelfRecording, out RecordType nBackupRecordType, out objBeginTimeOfRecord);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return true;
        }

        /// <summary>
        /// Returns ERROR_COMM_WITH_SERVER_TIMEOUT without stopping when the device or its base
        /// infos can't be reached; otherwise clears _bIsRecording before asking DeviceRecordManager
        /// to stop and refreshes the UI icon only on success.
        /// </summary>
        private int StopRecord(RecordType nRecordType)
        {
            int nRetCode = ERROR_RECORD_UNDEFINED;
            try
            {
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in _objDevParams, true, true, false))
                    return ERROR_COMM_WITH_SERVER_TIMEOUT;
                DevBaseInfos objDevBaseInfos = null;
                if (_objDevParams.GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return ERROR_COMM_WITH_SERVER_TIMEOUT;
                // The out values of this call are not used afterwards in this method.
                objDevBaseInfos.CheckIfCanBeginRecord(_bIsIPC, _objDevKeysInPlayer._nDevChannel, nRecordType, out var bIsSelfRecording, out var nBackupRecordType, out var objBeginTimeOfRecord);
                // The IPC flag for the stop call comes from the current base infos rather than the
                // cached _bIsIPC.
                bool bIsIPC = (objDevBaseInfos._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC);
                string sRecordFileFullPath = string.Empty;

                _bIsRecording = false;
                nRetCode = DeviceRecordManager.StopRecord(ref _objDevKeysInPlayer, nRecordType, bIsIPC, out sRecordFileFullPath, out _);
                if (nRetCode != ERROR_CODE_SUCCESS)
                    return nRetCode;

                DevInfoInPlayer objDevInfoInPlayer = new DevInfoInPlayer();
                objDevInfoInPlayer.SetPlayKeyInfos(ref _objDevKeysInPlayer);

                HandleRefreshPlayerUIIconFun?.Invoke(objDevInfoInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nRetCode;
        }

        /// <summary>
        /// Returns ERROR_CODE_SUCCESS without starting when this player already records, and
        /// ERROR_NO_RECORD_TASK when the device does not allow a recording to begin.
        /// </summary>
        private int StartRecord(RecordType nRecordType)
        {
            int nRetCode = ERROR_RECORD_UNDEFINED;
            try
            {
                if (!RefreshDeviceInfos(out var bIsCanBeginRecord, nRecordType, out var bIsSelfRecording, out var objBeginTimeOfRecord, out var objDevFlagsFromVMS))
                    return ERROR_COMM_WITH_SERVER_TIMEOUT;

                if (bIsSelfRecording)
                    return ERROR_CODE_SUCCESS;

                if (!bIsCanBeginRecord)
                    return ERROR_NO_RECORD_TASK;


                DevBaseInfos objDevBaseInfos = null;
                if (_objDevParams.GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return ERROR_COMM_WITH_SERVER_TIMEOUT;

                // A manual recording triggers the record action on the VMS flags before the start
                // call.
                if (nRecordType == RecordType.ManualRecord)
                    objDevFlagsFromVMS.TriggerRecordAction(false, _objDevKeysInPlayer._nDevChannel, RecordType.ManualRecord, true);


                bool bIsIPC = (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC);
                nRetCode = DeviceRecordManager.StartRecord(ref _objDevKeysInPlayer, nRecordType, bIsIPC);
                if (nRetCode == ERROR_CODE_SUCCESS)
                {
                    _bIsRecording = true;
                    _nStartRecordConsecutiveFailureCounter = 0;
                    DevInfoInPlayer objDevInfoInPlayer = new DevInfoInPlayer();
                    objDevInfoInPlayer.SetPlayKeyInfos(ref _objDevKeysInPlayer);
                    HandleRefreshPlayerUIIconFun?.Invoke(objDevInfoInPlayer);

                    // The next split is :29:59 or :59:59 of the current hour if more than three
                    // minutes away, else :29:59 of the next hour; at 10:12 it is 10:29:59, at
                    // 10:28 it is 10:59:59, at 10:58 it is 11:29:59.
                    DateTime objTmpSplit = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 29, 59);
                    DateTime objTmpNext = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 59, 59);
                    _objRecordNextSplitAtTime = (objTmpSplit.CompareTo(DateTime.Now.AddMinutes(3)) > 0 ? objTmpSplit : (objTmpNext.CompareTo(DateTime.Now.AddMinutes(3)) > 0 ? objTmpNext : objTmpNext.AddMinutes(30)));
                }
                else
                {
                    // Pre-increment means the fourth failure in a row resets the counter and
                    // triggers the record action again.
                    if ((++_nStartRecordConsecutiveFailureCounter) > 3)
                    {
                        _nStartRecordConsecutiveFailureCounter = 0;
                        objDevFlagsFromVMS.TriggerRecordAction(false, _objDevKeysInPlayer._nDevChannel, nRecordType, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nRetCode;
        }

        /// <summary>
        /// Manual takes precedence over motion detection, and NoneType results when neither trigger
        /// flag is set; when the flags can't be read, the caller's argument becomes the return
        /// value and the type stays NoneType.
        /// </summary>
        private bool RefreshNeedRecordType(bool bIsCallFromComplicateTaskFun, out RecordType nRecordType)
        {
            bool bIsRefreshOk = false;
            nRecordType = RecordType.NoneType;
            try
            {
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // A null _objDevParams also takes this path through the null-conditional call.
                if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                    return bIsCallFromComplicateTaskFun;
                _bIsIPC = (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC);
                objDevFlagsFromVMS.GetRecordTriggerFlag(_objDevKeysInPlayer._nDevChannel, RecordType.ManualRecord, out var bManualRecord);
                objDevFlagsFromVMS.GetRecordTriggerFlag(_objDevKeysInPlayer._nDevChannel, RecordType.MotionDetectionRecord, out var bMotionRecord);
                nRecordType = (bManualRecord ? RecordType.ManualRecord : (bMotionRecord ? RecordType.MotionDetectionRecord : RecordType.NoneType));

                bIsRefreshOk = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
            return bIsRefreshOk;
        }

        /// <summary>
        /// Starts a recording of the currently flagged type, polls CheckIfNeedRecord until split
        /// time, stop flag or process quit, then stops it. Returns ERROR_NOT_SELF_RECORDING without
        /// stopping when this player no longer records, and ERROR_CODE_SUCCESS after a normal stop.
        /// </summary>
        private int EnsureAutoRecord()
        {
            bool bIsNeedReinvokeFunc = false;
            try
            {
                if (!RefreshNeedRecordType(false, out var nRecordType))
                    return ERROR_COMM_WITH_SERVER_TIMEOUT;
                int nRetCode = ERROR_CODE_SUCCESS;

                if ((nRetCode = StartRecord(nRecordType)) != ERROR_CODE_SUCCESS)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "[ StartRecord failed ]", _sDevUniqueKey, nRetCode);
                    return nRetCode;
                }

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                while ((DateTime.Now.CompareTo(_objRecordNextSplitAtTime) < 0) && (!_bIsNeedTerminatedRecordTask) && (!GlobalDefines._bIsMainProcessQuitFlag))
                {
                    try
                    {
                        _bIsNeedRecord = CheckIfNeedRecord(false, nRecordType, out var bIsSelfRecording, out bIsNeedReinvokeFunc, out objDevFlagsFromVMS);
                        // A signalled record semaphore ends the segment early; the finally block
                        // then calls EnsureAutoRecord again to begin a new one.
                        if (bIsNeedReinvokeFunc)
                            break;
                        // Non-manual recordings end as soon as they are no longer needed, while
                        // manual ones run until the split time.
                        if (!bIsSelfRecording)
                            return ERROR_NOT_SELF_RECORDING;
                        else if ((nRecordType != RecordType.ManualRecord) && (_bIsNeedRecord == false))
                            break;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
                StopRecord(nRecordType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Runs after the stop, so a re-trigger restarts with a freshly read record
                    // type; an early return on a failed start leaves this flag false.
                    if (bIsNeedReinvokeFunc)
                        EnsureAutoRecord();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            return ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Returns without action when parameters or base infos are missing.
        /// </summary>
        private void UpdateScheduleRules()
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null)
                    return;
                DevBaseInfos.UpdateAlarmRecordRule(ref objDevBaseInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Recording is needed for a manual or motion trigger, or when schedule recording is
        /// enabled, the current time lies in a record task window and schedule times exist; a
        /// signalled record semaphore alone also makes it needed.
        /// </summary>
        private bool CheckIfNeedRecord(bool bIsCheckForStartRecord, RecordType nRecordType, out bool bIsSelfRecording, out bool bHasTriggerRecordSemaphoreInside, out DevFlagsFromVMS objDevFlagsFromVMS)
        {
            bool bIsNeedRecord = false;
            bIsSelfRecording = false;
            bHasTriggerRecordSemaphoreInside = false;
            objDevFlagsFromVMS = null;
            try
            {
                if (RefreshDeviceInfos(out var bIsCanBeginRecord, nRecordType, out bIsSelfRecording, out var objBeginTimeOfRecord, out objDevFlagsFromVMS))
                {
                    bool bNotForceNoManual = true;
                    // Passing true lets the call succeed even when flags can't be read, leaving
                    // nRecordType at NoneType so the schedule branch is taken; the nRecordType
                    // parameter is overwritten here.
                    if (RefreshNeedRecordType(bNotForceNoManual, out nRecordType))
                    {
                        if ((nRecordType == RecordType.ManualRecord) || (nRecordType == RecordType.MotionDetectionRecord))
                            bIsNeedRecord = true;
                        else
                        {
                            UpdateScheduleRules();
                            if (objDevFlagsFromVMS._bIsEnableScheduleRecord && objDevFlagsFromVMS._bIsInRecordTaskTime)
                            {
                                long[] szRecordScheduleTimes = objDevFlagsFromVMS._szRecordScheduleTimes;
                                if (!StringHelper.IsEmpty(ref szRecordScheduleTimes))
                                    bIsNeedRecord = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    if (objDevFlagsFromVMS != null)
                    {
                        // Runs even after a caught exception, as long as flags were obtained; the
                        // semaphore result also goes to the caller so EnsureAutoRecord can restart
                        // the segment.
                        bHasTriggerRecordSemaphoreInside = objDevFlagsFromVMS.WaitRecordSemaphore(_objDevKeysInPlayer._nDevChannel);
                        if (!bIsNeedRecord)
                        {
                            if (bHasTriggerRecordSemaphoreInside)
                                bIsNeedRecord = bHasTriggerRecordSemaphoreInside;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            return bIsNeedRecord;
        }

        /// <summary>
        /// Body of the record task: polls until the stop flag or process quit, and when recording
        /// is needed runs one EnsureAutoRecord cycle and polls again at once.
        /// </summary>
        private void HandleRecordTask(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                LogHelper.WriteLog(0, "[ Start up Record Task ]", _sDevUniqueKey);
                bool bIsSelfRecording = false;
                // Stays NoneType; CheckIfNeedRecord reads the current record type itself.
                RecordType nRecordType = RecordType.NoneType;
                while ((_bIsNeedTerminatedRecordTask == false) && (GlobalDefines._bIsMainProcessQuitFlag == false))
                {
                    try
                    {
                        if (_bIsNeedRecord = CheckIfNeedRecord(true, nRecordType, out bIsSelfRecording, out var bHasTriggerRecordSemaphoreInside, out var objDevFlagsFromVMS))
                        {
                            EnsureAutoRecord();
                            continue;
                        }
                        // Sleeps five seconds only when no flags were obtained; otherwise the loop
                        // polls again without sleeping here.
                        if (objDevFlagsFromVMS == null)
                            Thread.Sleep(5000);

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
                LogHelper.WriteLog(0, "[ Exits Record Task ]", _sDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

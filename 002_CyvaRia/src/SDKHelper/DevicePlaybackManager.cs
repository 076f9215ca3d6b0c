/*
 * Drives device playback through the ALVOVIA SDK: record-list searches, opening and closing
 * playback, pause, resume, seek, speed, stream reads, downloads and download cancel. Most public
 * calls first pass a login guard and DeviceInfosModule.GetDevBaseInfoItems to get the database
 * entry and the VMS flags. They then branch on the SDK family and the database device type to
 * build byte arguments for SdkProtocolCaller. Searches convert UTC bounds to device time, walk the
 * reply in fixed-size packages and fill caller-owned sorted lists keyed by begin time.
 * OpenPlayback and ClosePlayback keep each channel's playing mode on the device's UI status, and a
 * mutex-guarded static time spaces IVY NVR opens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CyvaRia.ChildProc;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using VMSDatabase.Model.Database;

// ReSharper disable InconsistentNaming

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// Has only static members, so all shared state is held in the two outside handlers and the IVY
    /// NVR open-pacing fields below. Each public method catches its own exceptions, passes them to
    /// ExceptionHelper, and reports failure through its int return code.
    /// </summary>
    public class DevicePlaybackManager
    {

        #region Event action

        /// <summary>
        /// ResetLowPowerDormainTimer calls this with the device's own _objBaseInfos passed by ref,
        /// so the handler can change it in place. The int it returns is ignored.
        /// </summary>
        public delegate int SetDevResetDormantTimer(ref DevBaseInfos objDevBaseInfos);

        /// <summary>
        /// Set finally - reset
        /// </summary>
        public static SetDevResetDormantTimer HandleSetDevResetDormainTimerFun = null;

        /// <summary>
        /// This class invokes it only with true, from SetPlaybackFlag, when a channel is marked as
        /// playing back.
        /// </summary>
        public delegate void SetPlaybackHasStream(bool bIsPlaybackHasStream);

        /// <summary>
        /// Set when playback closed.
        /// </summary>
        public static SetPlaybackHasStream HandleSetPlaybackHasStreamFun = null;

        #endregion

        #region Variables

        /// <summary>
        /// Total 10 Mins
        /// </summary>
        private static readonly int _nFakedTotalPbMins = 10;

        /// <summary>
        /// Guards _objNextOpenPbTime. CheckIfOpenNewIvyNVRPb reads and writes that field only
        /// inside a MutexHelper scope built on this mutex.
        /// </summary>
        private static Mutex _mutexNVRPlayback = new Mutex();

        /// <summary>
        /// Earliest moment the next IVY NVR playback open should go ahead. It starts at load time,
        /// so the first open does not wait. Each paced open moves it two seconds past the moment it
        /// proceeded.
        /// </summary>
        private static DateTime _objNextOpenPbTime = DateTime.Now;

        /// <summary>
        /// Default result before any sdk call succeeded.
        /// </summary>
        private const int _nDefaultFailedResult = 1;

        /// <summary>
        /// Player channels limit.
        /// </summary>
        private const long _nPlayerChannelLimit = 32;

        /// <summary>
        /// Length of one file name in jalvirex ipc record list.
        /// </summary>
        private const int _nJalvirexIPCFileNameLength = 256;

        /// <summary>
        /// Count of file names in one jalvirex ipc record list package.
        /// </summary>
        private const int _nJalvirexIPCFileNameCountPerPage = 10;

        #endregion

        #region Common playback functions

        /// <summary>
        /// 获取回放记录列表
        /// </summary>
        /// <param name="nRecordType">scheduling record or alarm record or mixture</param>
        /// <param name="objSearchUTCBeginTime">search from utc time</param>
        /// <param name="objSearchUTCEndTime">search to utc time</param>
        /// <param name="listDeviceViewKeys">view keys from playback page</param>
        /// <param name="dicPlaybackFiles">result mount as dic'</param>
        /// <returns>sdk return code</returns>
        public static int GetPlaybackRecordListEx(
            SearchUIRecordType nRecordType,
            List<DeviceViewKeys> listDeviceViewKeys,
            DateTime objSearchUTCBeginTime,
            DateTime objSearchUTCEndTime,
            ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicPlaybackFiles)
        {

            // Starts at BAD_PARAMS, so the parameter checks below can return it directly. A later
            // step overwrites it with the login guard's result or the search result.
            var nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
            try
            {
                // The result dictionary must already hold one entry per view key. Records are
                // written through its indexer, and a record whose view key has no entry throws on
                // that add, which is caught per record in the NVR reader.
                if (dicPlaybackFiles == null || dicPlaybackFiles.Count <= 0 || listDeviceViewKeys == null ||
                    listDeviceViewKeys.Count <= 0)
                    return nResult;

                // Every view key in the list is taken to belong to one device. Only the first
                // key's unique key is used for login and for the device lookup.
                string sDevUniqueKey = listDeviceViewKeys[0]._objDevKeysInPlayer._sDevUniqueKey;
                // GuardDeviceLogin writes its status into nResult. Any non-success value is
                // returned to the caller unchanged.
                DeviceInfo objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(sDevUniqueKey, ref nResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                // The device clock is read before the UTC bounds are converted, so
                // CalcUTCTimeToDevTime works from the device's latest reported system time.
                RefreshDeviceTime(objDeviceInfo);
                if (!DeviceInfosModule.GetDevBaseInfoItems(sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // The UTC search bounds become device-local times. The NVR query below is sent in
                // device-local seconds.
                var nDstBeginTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref objSearchUTCBeginTime);
                var nDstEndTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref objSearchUTCEndTime);

                // Only Jalvirex NVRs are searched here. Any other device returns the login guard's
                // result with nothing filled in.
                if (objDevInfoInDb.DevType == (int)SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                {
                    // Device-local times become seconds since 1970 and are narrowed to uint, which
                    // is the width the Jalvirex NVR reader takes.
                    var nDstBeginTimeTicks =
                        (uint)TimeHelper.TransformTimeTo1970Secs(nDstBeginTime);
                    var nDstEndTimeTicks =
                        (uint)TimeHelper.TransformTimeTo1970Secs(nDstEndTime);

                    // All channels of the view are searched in one SDK request. The records are
                    // then spread into the per-view-key entries of dicPlaybackFiles.
                    nResult = GetJalvirexNVRPlaybackRecordList(nRecordType, ref objDeviceInfo, 
                        ref listDeviceViewKeys, nDstBeginTimeTicks, nDstEndTimeTicks, ref dicPlaybackFiles);
                }
            }
            catch (Exception objException)
            {
                // After an exception, nResult keeps the last value it was given: BAD_PARAMS, the
                // guard's code, or the reader's code.
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return nResult;
        }

        /// <summary>
        /// Fires the outside dormant-timer handler only for a device with VMS type NONE and kit
        /// type FirmwareNVR, and only when the handler is set. nResult is set to SUCCESS at the
        /// start and is not changed on any path.
        /// </summary>
        private static void ResetLowPowerDormainTimer(ref DeviceInfo objDeviceInfo, out int nResult)
        {
            nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;

            try
            {
                var nVMSDevType = VMSDevType.NONE;
                var nSDKDevType = DevKitType.KIT_NULL;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // With a null device the whole expression is null, so both types keep their
                // defaults. The kit-type check below then returns early.
                if (objDeviceInfo?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) != null)
                {
                    nVMSDevType = objDevFlagsFromVMS._nVMSDevType;
                    nSDKDevType = objDevFlagsFromVMS._nDevKitType;
                }

                // Devices known to the VMS (any type other than NONE) never reset the dormant
                // timer here.
                if (nVMSDevType != VMSDevType.NONE)
                {
                    return;
                }
                // Of the non-VMS devices, only firmware NVRs get the reset.
                if (nSDKDevType != DevKitType.FirmwareNVR)
                {
                    return;
                }

                //Handle set reset dormain timer FUN by event.
                if (objDevFlagsFromVMS != null && HandleSetDevResetDormainTimerFun != null)
                {
                    // The handler gets the live base-info object by ref. Any change it makes lands
                    // directly on the cached DeviceInfo.
                    HandleSetDevResetDormainTimerFun(ref objDeviceInfo._objBaseInfos);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }


        /// <summary>
        /// The device is looked up first and its dormant timer is optionally reset. The login guard
        /// then runs, and its returned DeviceInfo replaces the one found. The reset always reports
        /// SUCCESS, so the final nResult is the guard's. Returns true only when that is SUCCESS; an
        /// exception returns false.
        /// </summary>
        private static bool GuardDeviceLoginWithSpecialCheck(bool bIsNeedResetDormainTimer,  
            string sDevUniqueKey, out DeviceInfo objDeviceInfo, out int nResult)
        {
            nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            objDeviceInfo = null;
            try
            {
                objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (bIsNeedResetDormainTimer)
                {
                    ResetLowPowerDormainTimer(ref objDeviceInfo, out nResult);
                }
                objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(sDevUniqueKey, ref nResult);
                return nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return false;
        }

        /// <summary>
        /// Asks the device for its current time and stores it in the VMS flags'
        /// _objDeviceSystemTime, which the later UTC/device time conversions use. The command's
        /// result code and JSON text are discarded, and a null device or null base infos makes this
        /// do nothing.
        /// </summary>
        private static void RefreshDeviceTime(in DeviceInfo objDeviceInfo)
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                objDeviceInfo?.GetDevBaseInfos(ref objDevBaseInfos);
                objDeviceInfo?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                if (objDevBaseInfos == null)
                {
                    return;
                }

                int nRetRefreshDevTime = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                string sSystemTimeJson = string.Empty;
                // The VMS flags' system-time field is passed by ref, so the reply is written
                // straight into the cached flags.
                DeviceCmdManager.HandleGetDeviceTime(ref nRetRefreshDevTime,
                    ref sSystemTimeJson, in objDevBaseInfos, ref objDevFlagsFromVMS._objDeviceSystemTime);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 获取回放记录列表
        /// </summary>
        /// <param name="nRecordType">scheduling record or alarm record or mixture</param>
        /// <param name="objSearchUTCBeginTime">search from utc time</param>
        /// <param name="objSearchUTCEndTime">search to utc time</param>
        /// <param name="objDevViewKeys">view keys from playback page</param>
        /// <param name="dicPlaybackFiles">result mount as dic'</param>
        /// <param name="bIsIVYNVRPlaybackSpeedFlag"></param>
        /// <returns>sdk return code</returns>
        public static int GetPlaybackRecordList(SearchUIRecordType nRecordType, DeviceViewKeys objDevViewKeys,
            DateTime objSearchUTCBeginTime,
            DateTime objSearchUTCEndTime,
            ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicPlaybackFiles,
            out Boolean bIsIVYNVRPlaybackSpeedFlag)
        {
            // False unless the IVY NVR alarm-merge branch below runs. There it is copied from the
            // device's VMS flags.
            bIsIVYNVRPlaybackSpeedFlag = false;

            var nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
            try
            {
                // Rejects a view key whose device key data is missing, before any device access.
                if (!DeviceViewKeys.IsDevInfosNotNull(ref objDevViewKeys))
                {
                    return nResult;
                }
                // Results are written through the dictionary's indexer, so a missing entry for
                // this view key would have nowhere to go. The call quits early instead.
                if(dicPlaybackFiles == null ||
                   !dicPlaybackFiles.ContainsKey(objDevViewKeys))
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nPlaybackDebugLog,
                        "Get Playback Record List quit by enpty container");

                    return nResult;
                }

                string sDevUniqueKey = objDevViewKeys._objDevKeysInPlayer._sDevUniqueKey;
                // True asks for the low-power dormant timer to be reset before login. That reset
                // only acts on non-VMS firmware NVRs. On success nResult is SUCCESS from here on.
                if (!GuardDeviceLoginWithSpecialCheck(true, sDevUniqueKey, out DeviceInfo objDeviceInfo, out nResult))
                {
                    return nResult;
                }
               
                RefreshDeviceTime(in objDeviceInfo);
                if (!DeviceInfosModule.GetDevBaseInfoItems(sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                        "Get Playback Record List quit by empty deviceinfo after guard");

                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // Three classifications drive the branches below. The kit type picks UTC or device
                // time for firmware NVRs, the SDK family picks the reader, and the VMS type
                // decides the live close and the NVR alarm merge.
                var nSDKDevType = objDevFlagsFromVMS._nDevKitType;
                var nDevSDKType = objDevFlagsFromVMS._nDevSDKType;
                var nVMSDevType = objDevFlagsFromVMS._nVMSDevType;
                var nDevType = (SDKDefinedDevType) objDevInfoInDb.DevType;

                LogHelper.WriteDebugLog(0, LogWriteFilter._nPlaybackDebugLog,
                    "Get Playback Record List begin", nDevType);

                // Every device with VMS type NONE has its temporary recording, live audio and live
                // video for this player stopped before the search.
                if (nVMSDevType == VMSDevType.NONE)
                {
                    CloseJalvirexIPCLiveAtPlayback(ref objDevViewKeys._objDevKeysInPlayer);
                }

                var nDstBeginTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref objSearchUTCBeginTime);
                var nDstEndTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref objSearchUTCEndTime);

                // Only the JalvirexDev and IVYDev families are searched. Any other family returns
                // the guard's SUCCESS with nothing filled in.
                switch (nDevSDKType)
                {
                    case DevSDKType.JalvirexDev:

                        // Jalvirex NVRs are searched for several channels at once through
                        // GetPlaybackRecordListEx, so the single-view path rejects them.
                        if (nDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                        {
                            return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                        }

                        // JalvirexDev cameras are searched with UTC seconds, not the converted device
                        // times.
                        var nDstBeginTimeTicks =
                            (uint)TimeHelper.TransformTimeTo1970Secs(objSearchUTCBeginTime);
                        var nDstEndTimeTicks =
                            (uint)TimeHelper.TransformTimeTo1970Secs(objSearchUTCEndTime);
                        
                        // The reader fills this view key's record list and begin→end list in
                        // place. It then rebuilds their begin and end times from the file names.
                        nResult = GetJalvirexIPCPlaybackRecordList(nRecordType, 
                            ref objDeviceInfo, ref objDevViewKeys, nDstBeginTimeTicks, nDstEndTimeTicks, 
                            ref dicPlaybackFiles[objDevViewKeys].listRecordInfos,
                            ref dicPlaybackFiles[objDevViewKeys].listRecordDateDetails);
                        break;
                    case DevSDKType.IVYDev:

                        // Both device-local and UTC seconds are computed. The kit type below
                        // decides which pair is sent, and the chosen pair is also the range for
                        // the NVR alarm-log search.
                        var ullonDstBeginTimeTicks =
                            TimeHelper.TransformTimeTo1970Secs(nDstBeginTime);
                        var ullonDstEndTimeTicks =
                            TimeHelper.TransformTimeTo1970Secs(nDstEndTime);
                        var ullonSearchUTCBeginTimeTicks =
                            TimeHelper.TransformTimeTo1970Secs(objSearchUTCBeginTime);
                        var ullonSearchUTCEndTimeTicks =
                            TimeHelper.TransformTimeTo1970Secs(objSearchUTCEndTime);

                        bool bIsTimeTicksUsingDevTime = true;
                        ulong ullonBeginTimeTicks = 0;
                        ulong ullonEndTimeTicks = 0;
                        // Firmware NVR records are searched in UTC seconds. Every other IVYDev
                        // device is searched in device-local seconds.
                        if (nSDKDevType == DevKitType.FirmwareNVR)
                        {
                            bIsTimeTicksUsingDevTime = false;
                            ullonBeginTimeTicks = ullonSearchUTCBeginTimeTicks;
                            ullonEndTimeTicks = ullonSearchUTCEndTimeTicks;
                        }
                        else
                        {
                            ullonBeginTimeTicks = ullonDstBeginTimeTicks;
                            ullonEndTimeTicks = ullonDstEndTimeTicks;
                        }

                        // The ulong tick values are narrowed to uint for the IVY argument struct.
                        // Records land in this view key's lists, keyed by UTC begin time.
                        nResult = GetIVYPlaybackRecordList(bIsTimeTicksUsingDevTime,
                            nRecordType, ref objDeviceInfo, ref objDevViewKeys,
                            (uint) ullonBeginTimeTicks, (uint) ullonEndTimeTicks,
                            ref dicPlaybackFiles[objDevViewKeys].listRecordInfos,
                            ref dicPlaybackFiles[objDevViewKeys].listRecordDateDetails);

                        //Add alarm logs for ivy nvr
                        if ((nVMSDevType == VMSDevType.VMS_DEV_NVR)
                            && dicPlaybackFiles[objDevViewKeys].listRecordInfos.Count > 0
                            && nRecordType != SearchUIRecordType.ScheduleRecord && nRecordType != SearchUIRecordType.RecordEGPackage)
                        {
                            // The alarm merge runs only for VMS NVRs whose search found records,
                            // and only when the requested type is neither schedule-only nor EG
                            // package. GetPlaybackAlarmRecordTimeList further requires the
                            // database type to be ALVOVIA_DEV_NVR. Alarm spans are added only
                            // where they overlap a recorded span.
                            GetPlaybackAlarmRecordTimeList(nDevType, ullonBeginTimeTicks, ullonEndTimeTicks,
                                ref objDevViewKeys, ref objDeviceInfo, ref objDevInfoInDb,
                                ref dicPlaybackFiles[objDevViewKeys].listAlarmLogs,
                                ref dicPlaybackFiles[objDevViewKeys].listRecordDateDetails);

                            // The speed flag is reported only on this alarm-merge path, so every
                            // other path leaves the out value false.
                            bIsIVYNVRPlaybackSpeedFlag = objDevFlagsFromVMS._bIsIVYNVRPlaybackSpeedFlag;
                        }
                        break;
                }

                // nResult here is the reader's result. The alarm merge's own result is not folded
                // into it.
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog, 
                    "Get Playback Record List has-excuted");
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return nResult;
        }

        /// <summary>
        /// 交叉对比时间
        /// </summary>
        /// <param name="objCompareBeginTime"></param>
        /// <param name="objCompareEndTime"></param>
        /// <param name="listRecordDateDetails"></param>
        /// <returns></returns>
        private static bool FindIfDateTimeExistsInRecordDetails(DateTime objCompareBeginTime, 
            DateTime objCompareEndTime,
            ref SortedList<DateTime, DateTime> listRecordDateDetails)
        {
            // listRecordDateDetails maps each recorded span's begin to its end, in ascending begin
            // order. An exact begin match returns true at once. Otherwise the loop returns true at
            // the first span that starts at or before compare end and ends at or after compare
            // begin. With spans 10:00→10:05 and 10:20→10:30, the window 10:04–10:06 matches the
            // first span, while 10:10–10:12 skips the first span and stops at the second.
            var bExists = false;

            try
            {
                // With no recorded spans, nothing can overlap, so any alarm is rejected.
                if (listRecordDateDetails == null || listRecordDateDetails.Count <= 0)
                {
                    return bExists;
                }

                if (listRecordDateDetails.ContainsKey(objCompareBeginTime))
                {
                    bExists = true;
                    return bExists;
                }

                foreach (var recordDetails in listRecordDateDetails)
                {
                    try
                    {
                        // Spans are sorted by begin time, so once one begins after the window's
                        // end no later span can overlap. A span beginning exactly at compare end
                        // still counts.
                        if (recordDetails.Key.CompareTo(objCompareEndTime) > 0)
                            break;

                        // A span that starts before the window matters only if it is still running
                        // at the window's start. One that started and ended earlier is skipped.
                        if (recordDetails.Key
                                .CompareTo(objCompareBeginTime) < 0)
                        {
                            if (recordDetails.Value.CompareTo(objCompareBeginTime) < 0)
                                continue;
                        }

                        // Reaching here means the span begins inside the window, or began earlier
                        // but ends at or after its start.
                        bExists = true;
                        break;
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return bExists;
        }

        /// <summary>
        /// 对 IVY_NVR 的报警类型进行特殊处理，写入报警起始时间列表，缺省录像类型查询就可以查出全部录像文件
        /// </summary>
        /// <param name="nDevType"></param>
        /// <param name="nDstBeginTimeTicks"></param>
        /// <param name="nDstEndTimeTicks"></param>
        /// <param name="objDevViewKeys"></param>
        /// <param name="objDeviceInfo"></param>
        /// <param name="objDevInfoInDb"></param>
        /// <param name="listAlarmLogs"></param>
        /// <param name="listRecordDateDetails"></param>
        /// <returns></returns>
        private static int GetPlaybackAlarmRecordTimeList(SDKDefinedDevType nDevType,
            ulong nDstBeginTimeTicks,
            ulong nDstEndTimeTicks, ref DeviceViewKeys objDevViewKeys, ref DeviceInfo objDeviceInfo,
            ref DevInfoInDb objDevInfoInDb,
            ref SortedList<DateTime,DateTime> listAlarmLogs,
            ref SortedList<DateTime,DateTime> listRecordDateDetails)
        {
            // Starts at the default failure code of 1, which is returned unchanged for any device
            // that is not an IVY NVR.
            var nResult = _nDefaultFailedResult;
            try
            {
                // Only the IVY NVR database type has its log list searched. GetPlaybackRecordList
                // also calls this for other VMS NVR types, and for them it returns at once.
                if (nDevType != SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    return nResult;
                }
                var sErrorMsg = string.Empty;
                SetupViewDevParams objParams;
                // Builds the setup-view parameters the log search needs, using the device's map
                // key and the cached DeviceInfo.
                DevSetBusinessHelper.CreateSetupViewDevParamsEx(objDevInfoInDb.DevMapUniqueKey, ref objDeviceInfo,
                    out objParams);
                ObservableCollection<IPCLogInfos> objDevLogsCollection;
                // Asks for every NVR log on the player's channel between the two tick values,
                // which are the same range used for the record search. The call sets nResult, the
                // error text and the log collection.
                DevSetBasicBusiness.HandleGetAllNVRLogsForMergePlaybackInfos(nDevType,
                    objDevViewKeys._objDevKeysInPlayer._nDevChannel,
                    NVRLogSearchType.AllLogs, (long) nDstBeginTimeTicks,
                    (long) nDstEndTimeTicks, ref nResult, ref sErrorMsg, in objParams,
                    out objDevLogsCollection);

                // A failed log search, or one that returned no collection, leaves the alarm list
                // untouched and passes that result up.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || objDevLogsCollection == null)
                {
                    return nResult;
                }

                // Logs are split into one dictionary per alarm family, sorted by start time, so
                // each start is followed in time by that family's end. A second log with the same
                // start time in one family throws on Add and is dropped by the per-item catch. Log
                // types outside the three families are ignored.
                var sortLogsWithMotion = new SortedDictionary<DateTime, IPCLogInfos>();
                var sortLogsWithMediaLoss = new SortedDictionary<DateTime, IPCLogInfos>();
                var sortLogsWithSeparatedMove = new SortedDictionary<DateTime, IPCLogInfos>();
                foreach (var logInfos in objDevLogsCollection)
                {
                    try
                    {
                        if (logInfos.Type == (int) IVYLogType.MotionAlarmStart ||
                            logInfos.Type == (int) IVYLogType.MotionAlarmEnd)
                        {
                            sortLogsWithMotion.Add(logInfos.StartTime, logInfos);
                            continue;
                        }

                        if (logInfos.Type == (int) IVYLogType.MediaLossStart ||
                            logInfos.Type == (int) IVYLogType.MediaLossEnd)
                        {
                            sortLogsWithMediaLoss.Add(logInfos.StartTime, logInfos);
                            continue;
                        }

                        if (logInfos.Type == (int) IVYLogType.SeparatedMoveStart ||
                            logInfos.Type == (int) IVYLogType.SeparatedMoveEnd)
                        {
                            sortLogsWithSeparatedMove.Add(logInfos.StartTime, logInfos);
                            continue;
                        }
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                }

                // The families are parsed one after another into the same alarm list. A start time
                // already taken by an earlier family makes that later pair's add throw, so that
                // pair is dropped.
                if (sortLogsWithMotion != null && sortLogsWithMotion.Count > 0)
                {
                    ParseLogsToAlarmDataTime(ref objDevViewKeys, ref sortLogsWithMotion, ref listAlarmLogs, 
                        ref listRecordDateDetails);
                }

                if (sortLogsWithMediaLoss != null && sortLogsWithMediaLoss.Count > 0)
                {
                    ParseLogsToAlarmDataTime(ref objDevViewKeys, ref sortLogsWithMediaLoss, ref listAlarmLogs, 
                        ref listRecordDateDetails);
                }

                //Separate move, more tricky for find the exact start/end time.
                if (sortLogsWithSeparatedMove != null && sortLogsWithSeparatedMove.Count > 0)
                {
                    ParseLogsToAlarmDataTime(ref objDevViewKeys, ref sortLogsWithSeparatedMove, ref listAlarmLogs, 
                        ref listRecordDateDetails);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            
            // Returns the log-search result. Parsing problems do not change it.
            return nResult;
        }

        /// <summary>
        /// Pairs each start event with the entry right after it when that entry is an end event of
        /// any of the three types. A pair is kept only if it overlaps a recorded span. For [Start
        /// 10:00, End 10:02, Start 10:05, Start 10:06, End 10:08] the walk is 0→2→3→5, keeping
        /// (10:00, 10:02) and (10:06, 10:08) if they overlap recordings. A final unmatched start is
        /// never paired.
        /// </summary>
        private static void ParseLogsToAlarmDataTime(ref DeviceViewKeys objDevViewKeys,
            ref SortedDictionary<DateTime,IPCLogInfos> listSortedDetectAlarmLogs,
            ref SortedList<DateTime,DateTime> listAlarmLogs,
            ref SortedList<DateTime,DateTime> listRecordDateDetails)
        {
            try
            {
                // A null target list means there is nowhere to store pairs. An empty or null
                // source has nothing to pair.
                if (listAlarmLogs == null)
                {
                    return;
                }
                if (listSortedDetectAlarmLogs == null || listSortedDetectAlarmLogs.Count <= 0)
                {
                    return;
                }

                // Copies the values into a list for indexed access, keeping the dictionary's
                // ascending start-time order.
                List<IPCLogInfos> arrSortedDetectAlarmLogs = new List<IPCLogInfos>();
                foreach (var pair in listSortedDetectAlarmLogs)
                {
                    try
                    {
                        arrSortedDetectAlarmLogs.Add(pair.Value);
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                }

                var nStartIndex = 0;
                var nEndIndex = arrSortedDetectAlarmLogs.Count - 1;
                var nEventType = IVYLogType.MotionAlarmStart;
                var nNextEventType = IVYLogType.MotionAlarmStart;
                var bIsAlarmEventFound = false;
                // Running while index < last index keeps index + 1 in range for the look-ahead
                // read below. A single-entry source does no work.
                while (nStartIndex < nEndIndex)
                {
                    try
                    {
                        bIsAlarmEventFound = false;
                        // Type is stored as an int and cast to IVYLogType, so any value outside
                        // the three start types falls to the skip branch.
                        nEventType = (IVYLogType)arrSortedDetectAlarmLogs[nStartIndex].Type;
                        switch (nEventType)
                        {
                            case IVYLogType.MotionAlarmStart:
                            case IVYLogType.MediaLossStart:
                            case IVYLogType.SeparatedMoveStart:
                                bIsAlarmEventFound = true;
                                // The next entry is read before the pair is judged, so a start
                                // followed by another start is not paired.
                                nNextEventType = (IVYLogType)arrSortedDetectAlarmLogs[nStartIndex + 1].Type;
                                switch (nNextEventType)
                                {
                                    case IVYLogType.MotionAlarmEnd:
                                    case IVYLogType.MediaLossEnd:
                                    case IVYLogType.SeparatedMoveEnd:
                                        // The pair's times are the start entry's and end entry's
                                        // StartTime values. The pair is discarded when no recorded
                                        // span overlaps it.
                                        if(!FindIfDateTimeExistsInRecordDetails(arrSortedDetectAlarmLogs[nStartIndex].StartTime,
                                            arrSortedDetectAlarmLogs[nStartIndex + 1].StartTime,
                                            ref listRecordDateDetails))
                                        {
                                            // The flag is still true here, so the finally below
                                            // steps past both entries even though the pair was
                                            // discarded.
                                            continue; //While 
                                        }
                                        // SortedList.Add throws on a start time already present.
                                        // The catch below swallows that, and the finally still
                                        // advances by two.
                                        listAlarmLogs.Add(arrSortedDetectAlarmLogs[nStartIndex].StartTime,
                                            arrSortedDetectAlarmLogs[nStartIndex + 1].StartTime);
                                        break;
                                    default: //skip: next item is not an end event
                                        // Clearing the flag makes the finally move by one, so the
                                        // next entry, which is itself a start, gets its own chance
                                        // to pair.
                                        bIsAlarmEventFound = false;
                                        continue;
                                }
                                break;
                            default: //skip: item is not a start event
                                // A lone end event is stepped over by one. The continue still
                                // passes through the finally.
                                continue;
                        }
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                    finally
                    {
                        // The finally runs for every path, including the continue statements and
                        // caught exceptions, so the loop always moves forward by two after a found
                        // start and by one otherwise.
                        if (bIsAlarmEventFound)
                            nStartIndex += 2;
                        else
                            nStartIndex++;
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Video stream read - recieve thread 
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="nDevType"></param>
        /// <param name="nLoginHandle"></param>
        /// <param name="nStreamType"></param>
        /// <param name="nFrameMaxLen"></param>
        /// <param name="objPreAssignedMem"></param>
        /// <param name="nOutLen"></param>
        /// <param name="nSpeed"></param>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        public static int GetPlaybackVideoStream(string sDevUniqueKey, uint nDevType, uint nLoginHandle,
            ALVOVIA_STREAM_TYPE nStreamType,
            int nFrameMaxLen, ref PreAssignedMem objPreAssignedMem, ref int nOutLen, 
            ref int nSpeed, int nChannel)
        {
            // Starts at the default failure code of 1, which is returned if the SDK call throws.
            // Otherwise the SDK's code is returned, with nOutLen and nSpeed as the SDK left them
            // and the frame in the pre-assigned buffer.
            var nResult = _nDefaultFailedResult;
            try
            {
                nResult = SdkProtocolCaller.ALVOVIA_GetPlaybackRawStreamData(sDevUniqueKey,
                    nDevType,
                    nLoginHandle,
                    nStreamType,
                    nFrameMaxLen,
                    ref objPreAssignedMem,
                    ref nOutLen, ref nSpeed, nChannel);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// Unlike the video read, this uses the general stream-data call with the Audio stream
        /// type. The failure default and exception handling are the same.
        /// </summary>
        public static int GetPlaybackAudioStream(string sDevUniqueKey, uint nDevType, uint nLoginHandle,
            ALVOVIA_STREAM_TYPE nStreamType,
            int nFrameMaxLen, ref PreAssignedMem objPreAssignedMem, ref int nOutLen, 
            ref int nSpeed, int nChannel)
        {
            var nResult = _nDefaultFailedResult;
            try
            {
                nResult = SdkProtocolCaller.ALVOVIA_GetPlaybackStreamData(sDevUniqueKey,
                    nDevType,
                    nLoginHandle,
                    nStreamType,
                    nFrameMaxLen,
                    ref objPreAssignedMem,
                    ref nOutLen, ref nSpeed, (int) DataStreamType.Audio, nChannel);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            
            return nResult;
        }

        /// <summary>
        /// Returns true only when login succeeds, the device has a UI status, and that status
        /// reports the channel as playing, queried with the preview flag false. On success for a
        /// Jalvirex NVR, nPlayChan is replaced by a channel bit mask. For other devices it is left
        /// as passed.
        /// </summary>
        private static bool IsPlaybackPlaying(string sDevUniqueKey, ref int nPlayChan, ref DeviceViewKeys objDevViewKeys, out DeviceInfo objDeviceInfo)
        {
            objDeviceInfo = null;
            var bIsPlaybackPlaying = false;
            try
            {
                var nResult = _nDefaultFailedResult;
                objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(sDevUniqueKey, ref nResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return bIsPlaybackPlaying;
                }

                var bIsAudioPlaying = false;
                var bIsVideoPlaying = false;
                var bIsPreviewPlaying = false;
                if (objDeviceInfo == null || objDeviceInfo._objDevUIStatus == null)
                {
                    return bIsPlaybackPlaying;
                }

                // A channel that the UI status does not report as playing gives false. Pause and
                // resume then return BAD_PARAMS without any SDK command.
                if (!objDeviceInfo._objDevUIStatus.IsChannelPlaying(nPlayChan, bIsPreviewPlaying,
                    out bIsAudioPlaying, out bIsVideoPlaying))
                {
                    return bIsPlaybackPlaying;
                }

                if (objDeviceInfo._objBaseInfos._objInfoInDb.DevType == (int) SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                {
                    // Cleared first so that only the view's operate channels make up the mask, not
                    // the player channel passed in.
                    nPlayChan = 0;
                    foreach (var kvpOperateChan in objDevViewKeys._dicNVRUniqueOperateChans)
                    {
                        // For Jalvirex NVR the channel argument becomes a bit mask of every operate
                        // channel on the view: channels 0 and 2 give 1 + 4 = 5. For other devices
                        // it stays the plain channel number.
                        nPlayChan += 1 << kvpOperateChan.Key;
                    }
                }
                
                // Reached only after every check above passed, so true means the channel is in
                // play and nPlayChan holds what the SDK command needs.
                bIsPlaybackPlaying = true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return bIsPlaybackPlaying;
        }

        /// <summary>
        /// Sends PAUSE on the channel value from IsPlaybackPlaying, which is a bit mask for
        /// Jalvirex NVRs and the plain channel otherwise. A channel not in play returns BAD_PARAMS
        /// without a command.
        /// </summary>
        public static int PausePlayback(ref DeviceViewKeys objDevViewKeys)
        {
            var nResult = _nDefaultFailedResult;
            try
            {
                string sDevUniqueKey = objDevViewKeys._objDevKeysInPlayer._sDevUniqueKey;
                int nNVRUniqueOperateChan = objDevViewKeys._objDevKeysInPlayer._nDevChannel;
                if (!IsPlaybackPlaying(sDevUniqueKey, ref nNVRUniqueOperateChan,
                    ref objDevViewKeys, out DeviceInfo objDeviceInfo))
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;

                if (!DeviceInfosModule.GetDevBaseInfoItems(sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                var nDevType = (SDKDefinedDevType) objDevInfoInDb.DevType;
                // NVRTypeOne takes the type-1 pause struct with argument type 1. Every other
                // database type takes the type-0 struct with argument type 0.
                switch (nDevType)
                {
                    case SDKDefinedDevType.NVRTypeOne:
                        byte[] arrPausePlaybackInJALVIREXArgs = StructHelper.StructToBytes(
                            new ALVOVIA_PLAY_BACK_PAUSE_TYPE1()
                            {
                                openPlaybackArgsType = 1,
                            });
                        nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                            objDevInfoInDb.DevType,
                            objDevFlagsFromVMS.LoginHandle,
                            ALVOVIA_PLAYBACK_CMD.PAUSE, ref arrPausePlaybackInJALVIREXArgs,
                            ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nNVRUniqueOperateChan);
                        break;
                    default:
                        byte[] arrPausePlaybackInIVYArgs = StructHelper.StructToBytes(
                            new ALVOVIA_PLAY_BACK_PAUSE_TYPE0()
                            {
                                openPlaybackArgsType = 0,
                            });
                        nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                            objDevInfoInDb.DevType,
                            objDevFlagsFromVMS.LoginHandle,
                            ALVOVIA_PLAYBACK_CMD.PAUSE, ref arrPausePlaybackInIVYArgs,
                            ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nNVRUniqueOperateChan);
                        
                        break;
                }
                // Logged with the SDK result and the device's operate key, whether the command
                // worked or not.
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "PlaybackCmd-Pause:", objDevInfoInDb.DevOperateUniqueKey);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// Mirrors PausePlayback with the RESUME command. It goes through the same play check,
        /// channel handling and type-1/type-0 argument choice.
        /// </summary>
        public static int ResumePlayback(ref DeviceViewKeys objDevViewKeys)
        {
            var nResult = _nDefaultFailedResult;
            try
            {
                string sDevUniqueKey = objDevViewKeys._objDevKeysInPlayer._sDevUniqueKey;
                int nNVRUniqueOperateChan = objDevViewKeys._objDevKeysInPlayer._nDevChannel;
                if (!IsPlaybackPlaying(sDevUniqueKey, ref nNVRUniqueOperateChan,
                    ref objDevViewKeys, out DeviceInfo objDeviceInfo))
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;

                if (!DeviceInfosModule.GetDevBaseInfoItems(sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                var nDevType = (SDKDefinedDevType) objDevInfoInDb.DevType;
                // As in pause, only NVRTypeOne uses the type-1 argument struct, and all other
                // types fall to type 0.
                switch (nDevType)
                {
                    case SDKDefinedDevType.NVRTypeOne:
                        byte[] arrResumePlaybackInJALVIREXArgs = StructHelper.StructToBytes(
                            new ALVOVIA_PLAY_BACK_RESUME_TYPE1()
                            {
                                openPlaybackArgsType = 1,
                            });
                        nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                            objDevInfoInDb.DevType,
                            objDevFlagsFromVMS.LoginHandle, 
                            ALVOVIA_PLAYBACK_CMD.RESUME, ref arrResumePlaybackInJALVIREXArgs,
                            ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nNVRUniqueOperateChan);
                        break;
                    default:
                        byte[] arrResumePlaybackInIVYArgs = StructHelper.StructToBytes(
                            new ALVOVIA_PLAY_BACK_RESUME_TYPE0()
                            {
                                openPlaybackArgsType = 0,
                            });
                        nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                            objDevInfoInDb.DevType,
                            objDevFlagsFromVMS.LoginHandle,
                            ALVOVIA_PLAYBACK_CMD.RESUME, ref arrResumePlaybackInIVYArgs,
                            ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nNVRUniqueOperateChan);

                        break;
                }
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "PlaybackCmd-Resume:", objDevInfoInDb.DevOperateUniqueKey);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// The seek target comes in as UTC and is sent in device-local time. For JalvirexDev
        /// cameras it is sent instead as a position taken from nPlayAtPercent. A device outside the
        /// two SDK families gets no command and returns the guard's SUCCESS.
        /// </summary>
        public static int PlaybackSeekToTime(string sDevUniqueKey, int nPlayerChannel, DateTime objBeginTime, DateTime objSeekToTime, float nPlayAtPercent)
        {
            var nResult = _nDefaultFailedResult;
            try
            {
                DeviceInfo objDeviceInfo =
                    DeviceInfoManager.GuardDeviceLogin(sDevUniqueKey, ref nResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // Converted once to device-local time, then to both seconds and milliseconds since
                // 1970. Each branch picks the unit its device takes.
                var nDstDevTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref objSeekToTime);
                var nDstDevTimeTicksIn1970 =
                    TimeHelper.TransformTimeTo1970Secs(nDstDevTime);
                var nDstDevTimeMillSecTicksIn1970 =
                    TimeHelper.TransformTimeTo1970MillSecs(nDstDevTime);
                var nDevType = (SDKDefinedDevType) objDevInfoInDb.DevType;

                switch (objDevFlagsFromVMS._nDevSDKType)
                {
                    case DevSDKType.JalvirexDev:
                        // Jalvirex NVR and HNVR seek by absolute device-local seconds. The value's
                        // raw bytes from BitConverter are the whole argument.
                        if (nDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR ||
                            nDevType == SDKDefinedDevType.JalvirexHNVR)
                        {
                            var arrSeekTo =
                                BitConverter
                                    .GetBytes(nDstDevTimeTicksIn1970
                                    );

                            nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                                objDevInfoInDb.DevType,
                                objDevFlagsFromVMS.LoginHandle, ALVOVIA_PLAYBACK_CMD.SEEK, ref arrSeekTo, 
                                ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nPlayerChannel);
                        }
                        else
                        {
                            // Non-NVR JalvirexDev devices seek by position: the fraction of the last
                            // reported total time. Example: 0.5 × 600000 sends 300000.
                            var arrSeekTo =
                                BitConverter
                                    .GetBytes(
                                        (int) (nPlayAtPercent * objDeviceInfo._objDynValues.IPCPlaybackTotalTime));
                            // IPCPlaybackTotalTime is the total time OpenPlayback stored from the
                            // device's open reply, so seeking by percent relies on an earlier open
                            // of this device.
                            nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                                objDevInfoInDb.DevType,
                                objDevFlagsFromVMS.LoginHandle, ALVOVIA_PLAYBACK_CMD.SEEK,
                                ref arrSeekTo, ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nPlayerChannel);
                        }
                        break;
                    case DevSDKType.IVYDev:
                        var nDevKitType = objDevFlagsFromVMS._nDevKitType;
                        // IVY devices get the type-0 seek struct. Its time field is filled below
                        // in the unit the kit type needs.
                        var objSeekTo = new ALVOVIA_PLAY_BACK_SEEK_ARGS_TYPE0()
                        {
                            openPlaybackArgsType = 0,
                        };
                        // Firmware NVR takes the seek time in milliseconds since 1970, and other
                        // IVYDev devices take it in seconds.
                        if (nDevKitType == DevKitType.FirmwareNVR)
                        {
                            objSeekTo.time = nDstDevTimeMillSecTicksIn1970;
                        }
                        else
                        {
                            objSeekTo.time = nDstDevTimeTicksIn1970;
                        }

                        // The struct is serialized to bytes and sent with SEEK on the player
                        // channel as passed, with no bit mask applied.
                        byte[] arrSeekToArgs = StructHelper.StructToBytes(objSeekTo);
                        nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                            objDevInfoInDb.DevType,
                            objDevFlagsFromVMS.LoginHandle, ALVOVIA_PLAYBACK_CMD.SEEK, 
                            ref arrSeekToArgs, ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nPlayerChannel);

                        break;
                }

                // Logs the requested UTC seek time and percent, not the converted device value.
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "PlaybackCmd-Seek:", objDevInfoInDb.DevOperateUniqueKey,
                    "Channel:", nPlayerChannel, "|Time:", objSeekToTime.ToString("yyyy-MM-dd HH:mm:ss"), "|Percent:",
                    nPlayAtPercent);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// Maps a UI speed rate and direction to a playback command and value. For non-IVY devices
        /// the record time is sent in device-local seconds, while IVY devices get zero there. The
        /// command goes to the player channel as passed.
        /// </summary>
        public static int SetPlaybackSpeed(bool bPlayAsRewind, double nSpeedRate, DateTime objRecordTime, int nPlayerChannel,
            DevKeysInPlayer objPlayKey)
        {
            var nResult = _nDefaultFailedResult;
            try
            {
                DeviceInfo objDeviceInfo =
                    DeviceInfoManager.GuardDeviceLogin(objPlayKey._sDevUniqueKey, ref nResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(objPlayKey._sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // The direction picks FAST_FORWARD or FAST_REWIND first. The rate check below can
                // still replace it.
                var ePlayCmd = ALVOVIA_PLAYBACK_CMD.FAST_FORWARD;
                if (bPlayAsRewind)
                {
                    ePlayCmd = ALVOVIA_PLAYBACK_CMD.FAST_REWIND;
                }

                // A rate below 1 always becomes SLOW_FORWARD with the inverse rate, even when
                // rewind was asked for: 0.25 is sent as 4. Rates of 1 or more on IVYDev are mapped
                // to the device's speed enum value.
                if (nSpeedRate < 1)
                {
                    ePlayCmd = ALVOVIA_PLAYBACK_CMD.SLOW_FORWARD;
                    nSpeedRate = 1 / nSpeedRate;
                }
                else
                {
                    // For IVY devices the rate becomes the device's speed enum number before the
                    // int cast, so value carries that enum number rather than the multiplier.
                    if (objDevFlagsFromVMS._nDevSDKType == DevSDKType.IVYDev)
                        nSpeedRate = (int) DeviceHelper.TranslateUIPlaybackSpeedToIVYEnum(nSpeedRate);
                }

                // The UTC record time is converted to device-local seconds since 1970. Only
                // non-IVY devices send it.
                var nTime1970InTicks =
                    TimeHelper.TransformTimeTo1970Secs(
                        objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref objRecordTime));

                // The int cast truncates the rate. A slow rate of 0.3 becomes 1/0.3 ≈ 3.33 and is
                // sent as 3, and a non-IVY rate of 1.5 is sent as 1.
                var objSpeedRateArgs = new ALVOVIA_JALVIREX_NVR_PLAY_BACK_CMD_VALUE()
                {
                    time = objDevFlagsFromVMS._nDevSDKType == DevSDKType.IVYDev ? 0 : (uint) nTime1970InTicks,
                    value = (int) nSpeedRate,
                };
                var arrAssignedArgs = StructHelper.StructToBytes(objSpeedRateArgs);
                nResult = SdkProtocolCaller.ALVOVIA_PlaybackCmd(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS.LoginHandle, ePlayCmd, ref arrAssignedArgs, 
                    ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nPlayerChannel);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// 打开回放
        /// </summary>
        /// <param name="objPlayKey"></param>
        /// <param name="nPartNVRUniqueOperateChan"></param>
        /// <param name="objPlaybackFileInfos"></param>
        /// <param name="bIsSetPlaybackFlagOnly"></param>
        /// <returns></returns>
        public static int OpenPlayback(DevKeysInPlayer objPlayKey, int nPartNVRUniqueOperateChan, DevPlaybackInfos objPlaybackFileInfos, 
            Boolean bIsSetPlaybackFlagOnly)
        {
            // Opens playback of one file or time range and marks the channel as playing when the
            // result is SUCCESS. That mark is also set on the flag-only and already-playing paths,
            // which return SUCCESS without any SDK call.
            var nResult = _nDefaultFailedResult;
            DeviceInfo objDeviceInfo = null;
            try
            {
                objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(objPlayKey._sDevUniqueKey, ref nResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(objPlayKey._sDevUniqueKey,
                                ref objDeviceInfo,
                                out DevInfoInDb objDevInfoInDb,
                                out DevInfoInAddView _,
                                out DevFlagsFromVMS objDevFlagsFromVMS,
                                out BaseInfosFromDev _,
                                out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // Reads the channel's current playing mode. A channel outside 0..31 leaves it
                // NoPlaying.
                GetPlaybackFlag(objPlayKey, ref objDeviceInfo, out PlayingMode eStatusForNVR);

                // A flag-only request, a channel already in playback, or one flagged for download
                // counts as opened. The finally still marks it as playing back.
                if (bIsSetPlaybackFlagOnly
                    || eStatusForNVR == PlayingMode.Playback
                    || eStatusForNVR == PlayingMode.InPlaybackDowloadFlag)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                    return nResult;
                }

                if (objPlaybackFileInfos._nPlaybackPathType == PlaybackPathType.RecordFilesUsingEventTimeTicks
                    || objPlaybackFileInfos._nPlaybackPathType == PlaybackPathType.FishEyeResources)
                {
                    // ? | Event times list were not contrust, and time ticks were not works,came from device firmware.
                    // ? | Fish eye, will postfix small video which not existed in device file list.
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // IVY NVR opens are spaced about two seconds apart by CheckIfOpenNewIvyNVRPb. This
                // call may block for up to about three seconds.
                if (objDevInfoInDb.DevType == (int) SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    CheckIfOpenNewIvyNVRPb();
                }
                
                int nIVYPlaybackHandle = 0;
                // The default channel argument is a bit mask: channel 3 gives 8. The Jalvirex NVR
                // branch replaces it with the caller's operate-channel value.
                var nChannelIndex = 1 << objPlayKey._nDevChannel;
                DateTime objFormostTimeInRecord = objPlaybackFileInfos._objBeginTime;
                byte[] arrPlaybackFilesArgs = null;
                byte[] arrPlaybackOutArgs = null;
                if (objDevFlagsFromVMS._nVMSDevType == VMSDevType.NONE)
                {
                    // For non-VMS devices the handle starts as the size of JALVIREX_OpenPlaybackInfo.
                    // The open call returns that structure in arrPlaybackOutArgs, and it is
                    // read back below.
                    nIVYPlaybackHandle = Marshal.SizeOf(typeof(JALVIREX_OpenPlaybackInfo));
                }
                // Each SDK family builds its own argument bytes. Other families go to the open
                // call with null arguments.
                switch (objDevFlagsFromVMS._nDevSDKType)
                {
                    //JALVIREX,IPC,NVR
                    case DevSDKType.JalvirexDev:

                        if (objDevInfoInDb.DevType == (int)SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                        {
                            // For the Jalvirex NVR the caller's operate-channel value, usually a
                            // mask of the view's channels, is sent as the channel argument.
                            nChannelIndex = nPartNVRUniqueOperateChan;
                            // Jalvirex NVR opens a whole day, from midnight to 23:59:59 of the begin
                            // date, starting at the file's begin time. All three times are
                            // converted to device time before becoming seconds since 1970.
                            var sDatePrefixToQuerySchedulingRecord =
                                objPlaybackFileInfos._objBeginTime.Date;
                            // The day is the date part of the UTC begin time, so its bounds are
                            // UTC midnight and 23:59:59, each then converted to device time. A
                            // begin at 14:30 gives a 00:00:00–23:59:59 window with a 14:30 offset.
                            var sDateSuffixToQuerySchedulingRecord =
                                objPlaybackFileInfos._objBeginTime.Date.AddDays(1).AddSeconds(-1);
                            
                            var objBeginTimeAsUTC = objPlaybackFileInfos._objBeginTime;
                            var objOffsetTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref objBeginTimeAsUTC);
                            var objForTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref sDatePrefixToQuerySchedulingRecord);
                            var objEndTime = objDevFlagsFromVMS.CalcUTCTimeToDevTime(ref sDateSuffixToQuerySchedulingRecord);

                            var ullonOffsetTime = TimeHelper.TransformTimeTo1970Secs(objOffsetTime);
                            var ullonForTime = TimeHelper.TransformTimeTo1970Secs(objForTime);
                            var ullonEndTime = TimeHelper.TransformTimeTo1970Secs(objEndTime);
                            arrPlaybackFilesArgs = StructHelper.StructToBytes(new ALVOVIA_OPEN_PLAY_BACK_ARGS_TYPE2()
                            {
                                offsetTime = (UInt32) ullonOffsetTime,
                                sTime = (UInt32) ullonForTime,
                                eTime = (UInt32) ullonEndTime,
                                openPlaybackArgsType = 2,
                                videoMode = -1,
                            });

                            objFormostTimeInRecord = objPlaybackFileInfos._objBeginTime;
                        } else
                        {
                            // Other JalvirexDev devices open by file name, encoded with the system
                            // default encoding. Names built by TransType2ToPlaybackList keep their
                            // terminating NUL character.
                            arrPlaybackFilesArgs =
                                Encoding.Default.GetBytes(objPlaybackFileInfos
                                    ._sFileFullName);
                        }

                        break;
                    //IVY IPC, NVR
                    case DevSDKType.IVYDev:

                        switch (objDevInfoInDb.DevType)
                        {
                            // IVY IPCs and NVRs open by the raw begin and end ticks the device
                            // reported in its record list, together with that record's SDK type.
                            case (int) SDKDefinedDevType.ALVOVIA_DEV_IPC:
                            case (int) SDKDefinedDevType.ALVOVIA_DEV_NVR:

                                // ReSharper disable once RedundantCast
                                var objOpenPlaybackInIVY = new ALVOVIA_OPEN_PLAY_BACK_ARGS_TYPE0()
                                {
                                    sTime = objPlaybackFileInfos._nBeginTimeTicks,
                                    eTime = objPlaybackFileInfos._nEndTimeTicks,
                                    openPlaybackArgsType = 0,
                                    streamType = objPlaybackFileInfos._nSDKRecordType,
                                };
                                // IPC playback is reset to a fresh timeline. Total frames are
                                // taken as the duration in seconds times 1000, so a 60-second
                                // record gives 60000.
                                if (objDevInfoInDb.DevType == (int) SDKDefinedDevType.ALVOVIA_DEV_IPC)
                                {
                                    objDeviceInfo._objDynValues.bIsNewIPCPlaybackTime = true;
                                    objDeviceInfo._objDynValues.IPCPlaybackTotalFrames =
                                        (uint) (objOpenPlaybackInIVY.eTime - objOpenPlaybackInIVY.sTime) * 1000;
                                }

                                arrPlaybackFilesArgs =
                                    // ReSharper disable once RedundantCast
                                    StructHelper.StructToBytes(objOpenPlaybackInIVY);

                                break;
                            // Any other IVY database type returns the default failure of 1 without
                            // opening, so the finally does not mark the channel.
                            default: return nResult;
                        }

                        break;

                    default: break;
                }

                //ALVOVIA SDK Call
                nResult = SdkProtocolCaller.ALVOVIA_OpenPlaybackEx(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS.LoginHandle, ref arrPlaybackFilesArgs, ref arrPlaybackOutArgs,
                    ref nIVYPlaybackHandle, ALVOVIA_DEFINE.DEFAULT_OPEN_RECORD_TIMEOUT_MILLSECS, nChannelIndex);

                // Only non-VMS devices get the open-info reply, which matches the handle size set
                // above. Zero totals leave the earlier stored values in place.
                if (arrPlaybackOutArgs != null && 
                    objDevFlagsFromVMS._nVMSDevType == VMSDevType.NONE)
                {
                    var  objOpenTypeInfo =
                        // ReSharper disable once RedundantCast
                        (JALVIREX_OpenPlaybackInfo) StructHelper.BytesToStruct(ref arrPlaybackOutArgs,
                            typeof(JALVIREX_OpenPlaybackInfo));
                    objDeviceInfo._objDynValues.bIsNewIPCPlaybackTime = true;
                    if (objOpenTypeInfo.totalFrame > 0)
                    {
                        objDeviceInfo._objDynValues.IPCPlaybackTotalFrames =
                            objOpenTypeInfo.totalFrame;
                    }
                    if (objOpenTypeInfo.totalTime > 0)
                    {
                        objDeviceInfo._objDynValues.IPCPlaybackTotalTime =
                            objOpenTypeInfo.totalTime;    
                    }

                    // Milliseconds per frame is total time over total frames: 600000 over 15000
                    // gives 40. A zero frame count skips the division.
                    if (objOpenTypeInfo.totalFrame != 0)
                    {
                       objDeviceInfo._objDynValues.IPCPlaybackMillsecsPerFrame =
                           objOpenTypeInfo.totalTime / objOpenTypeInfo.totalFrame;
                    }
                }
                
                // Logs the operate key, player channel, operate-channel value and the file's UTC
                // begin time.
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "OpenPlayback:", objDevInfoInDb.DevOperateUniqueKey, "|Chan:",
                    objPlayKey._nDevChannel, "|UniqueChan:", nPartNVRUniqueOperateChan.ToString(), "|Time:", objFormostTimeInRecord.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            finally
            {
                try
                {
                    // Only a successful open or an early SUCCESS return marks the channel. The
                    // mark also fires HandleSetPlaybackHasStreamFun with true.
                    if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        if (objDeviceInfo != null)
                        {
                            SetPlaybackFlag(objPlayKey, ref objDeviceInfo, true);
                        }
                    }
                }
                catch (Exception objException)
                {
                    ExceptionHelper.ExceptionParser(false, ref objException);
                }
            }

            return nResult;
        }

        /// <summary>
        /// 关闭回放
        /// </summary>
        /// <param name="objPlayKey"></param>
        /// <param name="nPartNVRUniqueOperateChan"></param>
        /// <param name="bIsSetPlaybackFlagOnly"></param>
        /// <returns></returns>
        public static int ClosePlayback(DevKeysInPlayer objPlayKey, int nPartNVRUniqueOperateChan, Boolean bIsSetPlaybackFlagOnly)
        {
            // Closes playback on the device, then clears the channel's playing mode in the finally
            // whenever a DeviceInfo was obtained, whatever the SDK result. A flag-only request
            // returns the guard's SUCCESS after only clearing the mode.
            var nResult = _nDefaultFailedResult;
            DeviceInfo objDeviceInfo = null;
            try
            {
                objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(objPlayKey._sDevUniqueKey, ref nResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(objPlayKey._sDevUniqueKey,
                    ref objDeviceInfo, 
                    out DevInfoInDb objDevInfoInDb, 
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS  objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                if (bIsSetPlaybackFlagOnly)
                    return nResult;

                var nDevType = (SDKDefinedDevType) objDevInfoInDb.DevType;
                // The default channel argument is a bit mask: channel 2 gives 4. IVYDev keeps it,
                // and the Jalvirex branch replaces it.
                var nChannelIndex = 1 << objPlayKey._nDevChannel;
                switch (objDevFlagsFromVMS._nDevSDKType)
                {
                    case DevSDKType.JalvirexDev:
                        if (nDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                        {
                            // The Jalvirex NVR closes by the caller's operate-channel value, the
                            // same value OpenPlayback sent.
                            nChannelIndex = nPartNVRUniqueOperateChan;
                        }
                        else
                        {
                            // JalvirexDev devices other than the NVR take the plain channel number,
                            // not the 1 << channel mask used by IVYDev.
                            nChannelIndex = objPlayKey._nDevChannel;
                        }
                        // The Jalvirex close takes a plain ten-byte argument buffer left all zero.
                        byte[] arrPlaybackFilesArgs = new byte[10];
                        nResult = SdkProtocolCaller.ALVOVIA_ClosePlayback(objDevInfoInDb.DevMapUniqueKey,
                            objDevInfoInDb.DevType,
                            objDevFlagsFromVMS.LoginHandle, ref arrPlaybackFilesArgs,
                            ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nChannelIndex);
                        break;


                    case DevSDKType.IVYDev:
                        // IVY devices close with the type-0 close struct on the bit-mask channel.
                        var arrCloseArgs = StructHelper.StructToBytes(new ALVOVIA_CLOSE_PLAY_BACK_ARGS_TYPE0()
                        {
                            openPlaybackArgsType = 0,
                        });
                        nResult = SdkProtocolCaller.ALVOVIA_ClosePlayback(objDevInfoInDb.DevMapUniqueKey,
                            objDevInfoInDb.DevType,
                            objDevFlagsFromVMS.LoginHandle, ref arrCloseArgs, 
                            ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nChannelIndex);

                        break;
                    // Other SDK families send no close command. nResult stays the guard's SUCCESS
                    // and the mode is still cleared.
                    default: break;
                }

                // Logs the player channel and the close result.
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "ClosePlayback:", objDevInfoInDb.DevOperateUniqueKey, "Chan & ret:", objPlayKey._nDevChannel, nResult);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            finally
            {
                try
                {
                    if (objDeviceInfo != null)
                    {
                        // Sets the channel back to NoPlaying. SetPlaybackFlag does not call the
                        // has-stream handler when clearing.
                        SetPlaybackFlag(objPlayKey, ref objDeviceInfo, false);
                    }
                }
                catch (Exception objException)
                {
                    ExceptionHelper.ExceptionParser(false, ref objException);
                }
            }

            return nResult;
        }

        /// <summary>
        /// 下载回放
        /// </summary>
        /// <param name="nDevType"></param>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="nCurrentChan"></param>
        /// <param name="sDownloadPath"></param>
        /// <param name="bIsFirstRecordToDownload"></param>
        /// <param name="objPlaybackFileInfos"></param>
        /// <param name="nDownloadStatus"></param>
        /// <param name="objDevFlagsFromVMS"></param>
        /// <returns></returns>
        public static int DownloadPlayback(SDKDefinedDevType nDevType, string sDevUniqueKey, int nCurrentChan,
            string sDownloadPath, ref Boolean bIsFirstRecordToDownload, ref DevPlaybackInfos objPlaybackFileInfos,
            out DownloadStatus nDownloadStatus,
            out DevFlagsFromVMS objDevFlagsFromVMS)

        {
            // Downloads one recorded span to sDownloadPath. Only the first file of a batch resets
            // the low-power dormant timer. This method sets nDownloadStatus only to Fail or
            // IsDormant, and the SDK result comes back as the return value.
            var nResult = _nDefaultFailedResult;
            DeviceInfo objDeviceInfo = null;
            nDownloadStatus = DownloadStatus.Fail;
            objDevFlagsFromVMS = null;
            try
            {
                // The caller's flag is cleared so later files in the same batch skip the dormant
                // reset. The local copy keeps this call's choice.
                var bIsNeedResetDormainTimer = bIsFirstRecordToDownload;
                if (bIsFirstRecordToDownload)
                {
                    bIsFirstRecordToDownload = false;
                }

                if (!GuardDeviceLoginWithSpecialCheck(bIsNeedResetDormainTimer,
                    sDevUniqueKey, out objDeviceInfo, out nResult))
                    return nResult;
                
                if (objDeviceInfo == null || nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                DevInfoInDb objDevInfoInDb = null;
                // The database info and VMS flags are read straight from the device object. The
                // VMS flags also go back to the caller through the out parameter.
                objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb);
                objDeviceInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                // The file's UTC begin and end times are converted to device-local seconds since
                // 1970, the times the download struct carries.
                var objBeginTime = objPlaybackFileInfos._objBeginTime;
                var nDstBeginTimeInDev = objDevFlagsFromVMS
                    .CalcUTCTimeToDevTime(ref objBeginTime);
                var objEndTime = objPlaybackFileInfos._objEndTime;
                var nDstEndTimeInDev = objDevFlagsFromVMS
                    .CalcUTCTimeToDevTime(ref objEndTime);

                var nDstBeginTimeTicks =
                    TimeHelper.TransformTimeTo1970Secs(nDstBeginTimeInDev);
                var nDstEndTimeTicks =
                    TimeHelper.TransformTimeTo1970Secs(nDstEndTimeInDev);
                
                // The download request carries the channel, the file size from the record list,
                // the device-local span narrowed to uint, and the SDK record type as received.
                var arrDownloadArgs = new ALVOVIA_RECORD_JalvirexNVRNIVY()
                {
                    channel = (UInt32) nCurrentChan,
                    fileSize = objPlaybackFileInfos._nFileSize,
                    startTime = (UInt32) nDstBeginTimeTicks,
                    endTime = (UInt32) nDstEndTimeTicks,
                    recordType = (UInt32) objPlaybackFileInfos._nSDKRecordType,
                };
                
                // The save path is sent as UTF-8 bytes, by ref, so the SDK can hand back a changed
                // path, which the log then prints.
                var arrDownloadPath = Encoding.UTF8.GetBytes(sDownloadPath);
                nResult = SdkProtocolCaller.ALVOVIA_DownloadPlayback(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS.LoginHandle, ref arrDownloadArgs, ref arrDownloadPath,
                    ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS, nCurrentChan);
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "PlaybackCmd-Download with path:", objDevInfoInDb.DevOperateUniqueKey,
                    Encoding.UTF8.GetString(arrDownloadPath));


            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            finally
            {
                try
                {
                    if (objDeviceInfo != null)
                    {
                        // The flags are read again after the download. When they say dormancy
                        // should now run, the status becomes IsDormant; otherwise it stays Fail.
                        objDeviceInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                        if (objDevFlagsFromVMS != null)
                        {
                            if (objDevFlagsFromVMS.IsNeedToExcuteDormant())
                            {
                                nDownloadStatus = DownloadStatus.IsDormant;
                            }
                        }
                    }
                }
                catch (Exception objException)
                {
                    ExceptionHelper.ExceptionParser(false, ref objException);
                }
            }

            return nResult;
        }

        public static int DownloadJalvirexIPCPlayback(string sRecordNameInDev, 
            string sDownloadPath,
            ref Boolean bIsFirstRecordToDownload, ref DevKeysInPlayer objPlayKey, 
            out DevFlagsFromVMS objDevFlagsFromVMS)
        {
            // Downloads one Jalvirex IP camera record by its on-device name. No dormant reset is
            // done, and the VMS flags come back to the caller through the out parameter.
            var nResult = _nDefaultFailedResult;
            objDevFlagsFromVMS = null;
            try
            {
                if (!GuardDeviceLoginWithSpecialCheck(false, 
                    objPlayKey._sDevUniqueKey, out var objDeviceInfo, out nResult))
                    return nResult;

                if (!DeviceInfosModule.GetDevBaseInfoItems(objPlayKey._sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out _,
                    out objDevFlagsFromVMS,
                    out _,
                    out _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // The save path goes to the SDK as UTF-8 bytes by ref, and the log prints them
                // after the call.
                var pbArgs = Encoding.UTF8.GetBytes(sDownloadPath);

                var nDevType = (SDKDefinedDevType)objDevInfoInDb.DevType;
                // The four SD778 types have their live audio, video and temporary recording for
                // this player stopped before the download starts.
                if (nDevType == SDKDefinedDevType.SD778 || nDevType == SDKDefinedDevType.SD778_TypeTwo ||
                    nDevType == SDKDefinedDevType.SD778_TypeThree || nDevType == SDKDefinedDevType.SD778_TypeFour
                    )
                {
                    CloseJalvirexIPCLiveAtPlayback(ref objPlayKey);
                }

                // The record name is passed by ref together with the path bytes.
                nResult = SdkProtocolCaller.ALVOVIA_DownloadJalvirexIPCPlayback(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS.LoginHandle, ref sRecordNameInDev, ref pbArgs, ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS);

                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "PlaybackCmd-Download with path:", objDevInfoInDb.DevOperateUniqueKey,
                    Encoding.UTF8.GetString(pbArgs));
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <returns></returns>
        public static int CancelDownload(string sDevUniqueKey)
        {
            // Cancels the device's running download. The SDK family is passed along with the map
            // key, device type and login handle.
            var nResult = _nDefaultFailedResult;
            try
            {
                DeviceInfo objDeviceInfo =
                    DeviceInfoManager.GuardDeviceLogin(sDevUniqueKey, ref nResult);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(sDevUniqueKey,
                    ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb,
                    out DevInfoInAddView _,
                    out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _,
                    out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                nResult = SdkProtocolCaller.ALVOVIA_CancelDownload(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS._nDevSDKType, objDevFlagsFromVMS.LoginHandle);
                LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                    "PlaybackCmd-CancelDownload:",
                    objDevInfoInDb.DevOperateUniqueKey);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }
        #endregion

        #region PlaybackPrivateFuns

        /// <summary>
        /// Spaces IVY NVR playback opens about two seconds apart. If the mutex cannot be taken
        /// within one second, it returns with no wait and no update. Otherwise it polls every 100
        /// ms for at most 20 sleeps, about two seconds, while the next-open time is ahead. Then it
        /// sets the next-open time two seconds ahead. A second open 0.5 s after the first waits
        /// about 1.5 s.
        /// </summary>
        private static void CheckIfOpenNewIvyNVRPb()
        {
            try
            {
                using (MutexHelper mutexHelper = new MutexHelper(ref _mutexNVRPlayback))
                {
                    if(!mutexHelper.WaitOne(1000))
                        return;
                    if (_objNextOpenPbTime.CompareTo(DateTime.Now) > 0)
                    {
                        int nWaitCnt = 20;
                        while (_objNextOpenPbTime.CompareTo(DateTime.Now) > 0)
                        {
                            // The counter goes 19 down to 0 across twenty sleeps, then reaches -1
                            // and ends the wait. This caps a single wait at about two seconds even
                            // if the stored time is further off.
                            if (--nWaitCnt < 0)
                                break;
                            Thread.Sleep(100);
                        }
                        
                    }

                    // Set after the wait, so each paced open pushes the next one two seconds past
                    // the moment this one proceeded.
                    _objNextOpenPbTime = DateTime.Now.AddSeconds(2);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return;
        }

        /// <summary>
        /// Stops this player's temporary operate recording, then live audio, then live video, in
        /// that order. Every result is discarded, and an exception in one stops the rest.
        /// </summary>
        private static void CloseJalvirexIPCLiveAtPlayback(ref DevKeysInPlayer objPlayKey)
        {
            try
            {
                DeviceRecordManager.StopRecord(ref objPlayKey,
                    RecordType.OperateTemp,
                    true, 
                    out _, 
                    out _);

                DeviceLiveManager.CloseAudio(ref objPlayKey);
                DeviceLiveManager.CloseVideo(ref objPlayKey, out _);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Playback as MultiPlayer status or single player - 
        /// Determined by StatusForNVRPlayback
        /// InPlaybackFlag = 1 - MultiPlayer, 0 - single player.
        /// </summary>
        /// <param name="objPlayKey"></param>
        /// <param name="objDeviceInfo"></param>
        /// <param name="nPlayingMode"></param>
        /// <returns></returns>
        private static int GetPlaybackFlag(DevKeysInPlayer objPlayKey, ref DeviceInfo objDeviceInfo, out PlayingMode nPlayingMode)
        {
            // Reads the playing mode of the player's channel from the device UI status, queried
            // with the preview flag false. A null device or a channel outside 0..31 returns
            // BAD_PARAMS and leaves the mode NoPlaying.
            nPlayingMode = PlayingMode.NoPlaying;

            var nResult = _nDefaultFailedResult;
            try
            {
                if (objDeviceInfo == null)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }
                //NVRLines
                if (_nPlayerChannelLimit <= objPlayKey._nDevChannel ||
                    objPlayKey._nDevChannel < 0)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                bool bIsPicPreviewFlag = false;
                objDeviceInfo._objDevUIStatus.IsChannelPlaying(objPlayKey._nDevChannel, bIsPicPreviewFlag, out nPlayingMode);

                nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// 回放状态
        /// </summary>
        /// <param name="objPlayKey"></param>
        /// <param name="objDeviceInfo"></param>
        /// <param name="bIsPlay"></param>
        /// <returns></returns>
        private static int SetPlaybackFlag(DevKeysInPlayer objPlayKey, ref DeviceInfo objDeviceInfo, Boolean bIsPlay)
        {
            // Records the channel as Playback or NoPlaying on the device UI status, with the same
            // null and 0..31 checks as GetPlaybackFlag. Only the Playback case notifies the
            // has-stream handler.
            var nResult = _nDefaultFailedResult;
            try
            {
                if (objDeviceInfo == null)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }
                //NVRLines
                if (_nPlayerChannelLimit <= objPlayKey._nDevChannel ||
                    objPlayKey._nDevChannel < 0)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                if (bIsPlay)
                {
                    objDeviceInfo._objDevUIStatus.UpdatePlayMode(PlayingMode.Playback, objPlayKey._nDevChannel);
                    HandleSetPlaybackHasStreamFun?.Invoke(true);
                }
                else
                {
                    objDeviceInfo._objDevUIStatus.UpdatePlayMode(PlayingMode.NoPlaying, objPlayKey._nDevChannel);
                }

                nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// 重建全天类型录像列表
        /// </summary>
        /// <param name="objDevViewKeys"></param>
        /// <param name="listRecordInfos"></param>
        /// <param name="listRecordDateDetails"></param>
        private static void RebuildType2PlaybackList(DeviceViewKeys objDevViewKeys,
            ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos, 
            ref SortedList<DateTime, DateTime> listRecordDateDetails)
        {

            // Rewrites begin and end for Jalvirex IP camera records, whose keys are their parsed
            // end times, and fills the begin→end list. Non-schedule records, the first schedule
            // record and the last schedule record get a ten-minute span from their old end. Each
            // middle schedule record ends at the next schedule record's key. For schedule keys A <
            // B < C, B ends at C.
            try
            {
                if (listRecordInfos == null)
                {
                    return;
                }
                var listPlaybackFileCloned = new List<DateTime>();
                if (listPlaybackFileCloned == null)
                {
                    return;
                }

                // Collects the keys of schedule records in ascending order.
                // nResetSchedulingItemIndex below indexes into this list to find the following
                // record's key.
                foreach (var recordInfos in listRecordInfos)
                {
                    if (recordInfos.Value._nVMSRecordType == RecordType.ScheduleRecord)
                    {
                        var objHeaderRecordTime = recordInfos.Key;
                        listPlaybackFileCloned.Add(objHeaderRecordTime);
                    }
                }

                var nResetSchedulingItemIndex = 0;
                foreach (var recordInfos in listRecordInfos)
                {
                    try
                    {
                        if (recordInfos.Value._nVMSRecordType != RecordType.ScheduleRecord)
                        {
                            // For a non-schedule record the begin moves to its old end, and the
                            // end becomes ten minutes later.
                            recordInfos.Value._objBeginTime = recordInfos.Value._objEndTime;
                            recordInfos.Value._objEndTime = recordInfos.Value._objBeginTime.AddMinutes(_nFakedTotalPbMins);
                            continue;
                        }

                        // A 1-based count of schedule records seen so far. Used as a 0-based
                        // index, it points at the next schedule record's key.
                        nResetSchedulingItemIndex++;
                        if (nResetSchedulingItemIndex == 1)
                        {
                            recordInfos.Value._objBeginTime = recordInfos.Value._objEndTime;
                            recordInfos.Value._objEndTime =
                                recordInfos.Value._objBeginTime.AddMinutes(_nFakedTotalPbMins);
                        }
                        else if (nResetSchedulingItemIndex > 0 &&
                            nResetSchedulingItemIndex < listPlaybackFileCloned.Count)
                        {
                            recordInfos.Value._objBeginTime = recordInfos.Value._objEndTime;
                            recordInfos.Value._objEndTime =
                                listPlaybackFileCloned[nResetSchedulingItemIndex];
                        }
                        else
                        {
                            recordInfos.Value._objBeginTime = recordInfos.Value._objEndTime;
                            recordInfos.Value._objEndTime =
                                recordInfos.Value._objBeginTime.AddMinutes(_nFakedTotalPbMins);
                        }

                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                    finally
                    {
                        try
                        {
                            // Runs for every record, including those after a continue or an
                            // exception. A begin time already present throws on Add and is dropped
                            // by the catch.
                            listRecordDateDetails?.Add(recordInfos.Value._objBeginTime, recordInfos.Value._objEndTime);
                        }
                        catch (Exception objException)
                        {
                            ExceptionHelper.ExceptionParser(false, ref objException);
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 转换FosIPC的录像列表数据流。
        /// </summary>
        /// <param name="objDevViewKeys"></param>
        /// <param name="bytePBFiles"></param>
        /// <param name="nCurrentCount"></param>
        /// <param name="listRecordInfos"></param>
        private static void TransType2ToPlaybackList(DeviceViewKeys objDevViewKeys, ref byte[] bytePBFiles,
            int nCurrentCount,
            ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos)
        {

            // Parses one page of up to ten 256-byte UTF-8 file names into records. Each name must
            // split on '/' into at least three parts: the second is the start as yyyyMMdd_HHmmss,
            // and the third is type_yyyyMMdd_HHmmss followed by an extension. A name that fails to
            // parse is skipped by the per-name catch.
            try
            {
                if (listRecordInfos == null)
                {
                    return;
                }
                
                string sRecordTimeStart;
                string sRecordTimeEnd;
                var sRecordFullName = string.Empty;
                
                // Stops at the page size or at the count the device reported, whichever is
                // smaller.
                for (var nIdx = 0; nIdx < _nJalvirexIPCFileNameCountPerPage && nIdx < nCurrentCount; nIdx++)
                {
                    try
                    {
                        sRecordFullName =
                            Encoding.UTF8.GetString(bytePBFiles, nIdx * _nJalvirexIPCFileNameLength,
                                _nJalvirexIPCFileNameLength);
                        // Empty or unused slots have no '/', so they are skipped.
                        if (!sRecordFullName.Contains('/'))
                        {
                            continue;
                        }

                        var sFullNames = sRecordFullName.Split('/');
                        if (sFullNames.Length <= 2)
                        {
                            continue;
                        }

                        sRecordTimeStart = sFullNames[1];
                        var sSubNames =
                            sFullNames[2].Split('_');
                        // The end time is rebuilt from the second and third '_' parts of the file
                        // part, with the extension cut off at the first '.'.
                        sRecordTimeEnd = sSubNames[1] + "_" + sSubNames[2].Split('.')[0];

                        var objPlaybackFileInfos = new DevPlaybackInfos()
                        {
                            _nPlaybackPathType = PlaybackPathType.RecordFilesUsingPositiveFilePath,
                            _objBeginTime = DateTime.ParseExact(sRecordTimeStart,
                                "yyyyMMdd_HHmmss",
                                GlobalDefines._objUSCultureInfo),
                            _objEndTime =
                                DateTime.ParseExact(sRecordTimeEnd,
                                    "yyyyMMdd_HHmmss",
                                    GlobalDefines._objUSCultureInfo),
                        };
                        objPlaybackFileInfos._nBeginTimeTicks =
                            TimeHelper.TransformTimeTo1970Secs(objPlaybackFileInfos._objBeginTime);
                        objPlaybackFileInfos._nEndTimeTicks =
                            TimeHelper.TransformTimeTo1970Secs(objPlaybackFileInfos._objEndTime);
                        // The full name keeps its first NUL terminator, and OpenPlayback sends it
                        // with that terminator. The short name is the file part up to the first
                        // NUL.
                        objPlaybackFileInfos._sFileFullName =
                            sRecordFullName.Substring(0, sRecordFullName.IndexOf('\0') + 1);
                        objPlaybackFileInfos._sFileName = sFullNames[2].Split('\0')[0];
                        // The type prefix is matched case-insensitively: "schedule" gives
                        // ScheduleRecord, then "alarm" gives AlarmRecord, and anything else is
                        // taken as motion detection.
                        objPlaybackFileInfos._nVMSRecordType = (sSubNames[0]
                                                                 .Contains("schedule", StringComparison.OrdinalIgnoreCase)
                            ? RecordType.ScheduleRecord
                            : (sSubNames[0].Contains("alarm", StringComparison.OrdinalIgnoreCase)
                                ? RecordType.AlarmRecord
                                : RecordType.MotionDetectionRecord));
                        objPlaybackFileInfos._nSDKRecordType = (int)objPlaybackFileInfos._nVMSRecordType;

                        // Records are keyed by end time, moved forward one second at a time until
                        // the key is free. Two names ending at 08:10:00 get keys 08:10:00 and
                        // 08:10:01.
                        var objHeaderRecordKey = objPlaybackFileInfos._objEndTime;
                        for (; listRecordInfos.ContainsKey(objHeaderRecordKey);)
                        {
                            objHeaderRecordKey = objHeaderRecordKey.AddSeconds(1);
                        }

                        listRecordInfos.Add(objHeaderRecordKey, objPlaybackFileInfos);
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Recieve thread - 发现最后一次请求接收的Record位置的录像，可能因为网络原因，通讯数据不全，回退起始位置重新获取。
        /// </summary>
        /// <param name="nStartTime"></param>
        /// <param name="nEndTime"></param>
        /// <param name="nOnceReadCnt"></param>
        /// <param name="nOnceReadMaxCnt"></param>
        /// <param name="nTotalCnt"></param>
        /// <param name="nStartAtCnt"></param>
        /// <param name="bIsRetryGetLastIndex"></param>
        private static void CheckIfNeedRetryGetCurrRecordList(uint nStartTime, uint nEndTime, int nOnceReadCnt, int nOnceReadMaxCnt, int nTotalCnt, ref int nStartAtCnt,
             out  bool bIsRetryGetLastIndex)
        {
            
            // Asks for a re-read when either tick is zero, or when a full page or more remains but
            // this read returned less than a page. The start counter then moves back by this
            // read's count. With total 40, start 20, page 10 and a read of 6, 40 − 20 ≥ 10 and 6 <
            // 10, so the start becomes 14.
            bIsRetryGetLastIndex = false;
            try
            {
                // nStartTime == 0 || nEndTime == 0  -- MULTIPLAY INVALID
                if (nStartTime == 0 || nEndTime == 0 ||
                    ((nTotalCnt - nStartAtCnt >= nOnceReadMaxCnt) && (nOnceReadCnt < nOnceReadMaxCnt)))
                {
                    nStartAtCnt = nStartAtCnt - nOnceReadCnt;
                    bIsRetryGetLastIndex = true;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return;
        }

        /// <summary>
        /// JalvirexSDK used, check dev
        /// </summary>
        /// <param name="nRecordType"></param>
        /// <param name="objDeviceInfo"></param>
        /// <param name="listDeviceViewKeys"></param>
        /// <param name="nDevBeginTimeTicks"></param>
        /// <param name="nDevEndTimeTicks"></param>
        /// <param name="dicPlaybackFiles"></param>
        /// <returns></returns>
        private static int GetJalvirexNVRPlaybackRecordList(SearchUIRecordType nRecordType, ref DeviceInfo objDeviceInfo,
            ref List<DeviceViewKeys> listDeviceViewKeys,
            uint nDevBeginTimeTicks,
            uint nDevEndTimeTicks,
            ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicPlaybackFiles)
        {

            // Searches all view channels of a Jalvirex NVR in one request and spreads each record
            // into the view key whose channel matches. It then marks channel abilities from the
            // earliest record's channel. Device-local tick bounds come in as uint.
            var nResult = _nDefaultFailedResult;
            try
            {
                // Checks that the device can accept commands, without the extra option the third
                // argument turns on, and returns the check's code if not.
                if (objDeviceInfo == null || !DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out nResult, false))
                {
                    return nResult;
                }
                if (!DeviceInfosModule.GetDevBaseInfoItems(null, ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb, out DevInfoInAddView _, out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _, out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                var objSearchBeginTime = TimeHelper.Transform1970TicksToTime(nDevBeginTimeTicks);
                var objSearchEndTime = TimeHelper.Transform1970TicksToTime(nDevEndTimeTicks);
                objDevFlagsFromVMS.CalcDevTimeToUTCTime(ref objSearchBeginTime);
                objDevFlagsFromVMS.CalcDevTimeToUTCTime(ref objSearchEndTime);

                // The type-3 request carries the device-local begin and end seconds. The
                // record-type field is filled next by the converter, through a ref to the struct
                // field.
                ALVOVIA_GET_RECORD_LIST_ARGS_TYPE3 objGetRecordListInJalvirexNVR =
                    new ALVOVIA_GET_RECORD_LIST_ARGS_TYPE3()
                    {
                        getRecordListArgsType = 3,
                        startTime = nDevBeginTimeTicks,
                        endTime =  nDevEndTimeTicks,
                    };
                
                var nIVYRecordType = nRecordType;
                RennoRexConverter.TransformVMSRecordTypeToJalvirexNVR(nIVYRecordType, 
                    ref objGetRecordListInJalvirexNVR.recordType);

                // One reply package is two int header fields, the second holding the record count,
                // followed by room for ten type-3 records.
                var nPackageSize =
                    Marshal.SizeOf(typeof(int)) * 2 +
                    10 * ALVOVIA_DEFINE.SIZE_OF_RECORD_INFO_TYPE3;
                var nOnceReadCount = 10;
                var nCurrentReadCount = 0;
                var bIfAllRead = 0;
                var nChanIndexWithOperatePrivChip = 0;
                // The channel argument is a mask of all view channels: channels 0, 1 and 3 give 1
                // + 2 + 8 = 11.
                foreach (var objDevViewKeys in listDeviceViewKeys)
                {
                    nChanIndexWithOperatePrivChip += 1 << objDevViewKeys._objDevKeysInPlayer._nDevChannel;
                }

                var arrRecordListBytes = StructHelper.StructToBytes(objGetRecordListInJalvirexNVR);
                nResult = SdkProtocolCaller.ALVOVIA_GetPlaybackRecordList(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS.LoginHandle,
                    ref arrRecordListBytes,
                    nPackageSize,
                    120000, nChanIndexWithOperatePrivChip, out var arrRecordListOutBytes);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || arrRecordListOutBytes == null)
                {
                    return nResult;
                }

                var arrTmpResultBytes = new byte[nPackageSize];
                int nReadIndex = 0;
                var nArrOutBytesLen = arrRecordListOutBytes.Length;
                var nLastFetchChanId = -1;
                var nLastFetchTime = DateTime.Now;

                // The reply is read one fixed-size package at a time. A trailing piece shorter
                // than a package is ignored.
                while (nReadIndex < nArrOutBytesLen)
                {
                    try
                    {
                        if (nArrOutBytesLen - nReadIndex < nPackageSize)
                        {
                            break;
                        }
                        Array.Copy(arrRecordListOutBytes, nReadIndex, arrTmpResultBytes, 0, nPackageSize);
                        nReadIndex += nPackageSize;
                        if (nReadIndex > nArrOutBytesLen)
                        {
                            break;
                        }

                        // Gives an unmanaged pointer to the copied package, so the header and
                        // records can be read with Marshal.PtrToStructure.
                        var objBytesToIntPtrHelper = new StructHelper.BytesToIntPtrHelper(ref arrTmpResultBytes);
                        if(objBytesToIntPtrHelper == null || objBytesToIntPtrHelper._ptrDstData == IntPtr.Zero)
                            continue;
                        // Reads the second header int, one int past the start, as the number of
                        // records in this package.
                        nCurrentReadCount =
                            (int) Marshal.PtrToStructure(
                                new IntPtr(objBytesToIntPtrHelper
                                                ._ptrDstData
                                                .ToInt64() +
                                            Marshal.SizeOf(typeof(int))),
                                typeof(int));

                        // A package with no records is skipped, and reading continues with the
                        // next one.
                        if (nCurrentReadCount <= 0)
                        {
                            continue;
                        }
                        
                        int nSDKReadCount = nCurrentReadCount;
                        // At most ten records are read from a package, even if the header claims
                        // more. The SDK's count is kept only for the log.
                        if (nCurrentReadCount > nOnceReadCount)
                        {
                            nCurrentReadCount = nOnceReadCount;
                        }

                        // A running total of records read. The retry check moves it back by a
                        // package's count when it asks for a re-read.
                        bIfAllRead += nCurrentReadCount;
                        LogHelper.WriteDebugLog(nResult, LogWriteFilter._nPlaybackDebugLog,
                            "Get PlaybackRecordList Jalvirex:", 
                            objDevInfoInDb.DevOperateUniqueKey,
                            nChanIndexWithOperatePrivChip,
                            "Total: ", nOnceReadCount,
                            "Current Read: ", nCurrentReadCount, 
                            "SDK return read: ", nSDKReadCount,
                            "Start at:", bIfAllRead);

                        var arrRecordInfos = new ALVOVIA_RECORD_INFO[nCurrentReadCount];

                        // Records start right after the two header ints. Each is read at the
                        // type-3 record stride as an ALVOVIA_RECORD_INFO.
                        var arrRecordInfoPtr =
                            new IntPtr(objBytesToIntPtrHelper._ptrDstData.ToInt64() +
                                       Marshal.SizeOf(typeof(int)) * 2);

                        var bIsRetryGetLastIndex = false;
                        
                        for (var nIdx = 0;
                            nIdx < nCurrentReadCount;
                            nIdx++)
                        {
                            try
                            {
                                // After a retry request the rest of this package's records are
                                // skipped.
                                if (bIsRetryGetLastIndex)
                                    break;

                                var objRecordInfoPtr =
                                    new IntPtr(arrRecordInfoPtr.ToInt64() +
                                               ALVOVIA_DEFINE.SIZE_OF_RECORD_INFO_TYPE3 * nIdx);
                                arrRecordInfos[nIdx] =
                                    // ReSharper disable once RedundantCast
                                    (ALVOVIA_RECORD_INFO) Marshal.PtrToStructure(
                                        objRecordInfoPtr,
                                        typeof(ALVOVIA_RECORD_INFO));

                                // Device-local start and end seconds are turned into UTC times for
                                // the log and for tracking the earliest record.
                                var objRecordTime = TimeHelper.Transform1970TicksToTime(arrRecordInfos[nIdx].tmStart);
                                var objStartTime = objDevFlagsFromVMS.CalcDevTimeToUTCTime(ref objRecordTime);
                                objRecordTime = TimeHelper.Transform1970TicksToTime(arrRecordInfos[nIdx].tmEnd);
                                var objEndTime = objDevFlagsFromVMS.CalcDevTimeToUTCTime(ref objRecordTime);
                                LogHelper.WriteDebugLog(nResult,
                                    LogWriteFilter._nPlaybackDebugLog,
                                    "Start:", objStartTime.ToString(),
                                    "End:", objEndTime.ToString(),
                                    "Channel:", arrRecordInfos[nIdx].channel);

                                // The first record seeds the tracker. After that, a record
                                // starting earlier replaces it, so this ends as the earliest
                                // record's channel. The tracking runs before channel matching, so
                                // records for channels outside the view count too.
                                if (nLastFetchChanId == -1 || nLastFetchTime.CompareTo(objStartTime) > 0)
                                {
                                    nLastFetchTime = objStartTime;
                                    nLastFetchChanId = (int)arrRecordInfos[nIdx].channel;
                                }

                                // Records whose channel matches no view key are dropped. A match
                                // stops the search after one view key.
                                foreach (var objDevViewKeys in listDeviceViewKeys)
                                {
                                    if (objDevViewKeys._objDevKeysInPlayer._nDevChannel ==
                                        arrRecordInfos[nIdx].channel)
                                    {
                                        // Checks for zero ticks or a short page. On a retry
                                        // request the record is not added, and the loops above
                                        // stop reading this package.
                                        CheckIfNeedRetryGetCurrRecordList(arrRecordInfos[nIdx].tmStart,
                                            arrRecordInfos[nIdx].tmEnd,
                                            nCurrentReadCount,
                                            nOnceReadCount,
                                            nOnceReadCount, ref bIfAllRead, out bIsRetryGetLastIndex);


                                        if (bIsRetryGetLastIndex)
                                            break;

                                        // Adds the record to the matching view key's lists, keyed
                                        // by UTC begin time, with the Jalvirex NVR record-type
                                        // mapping.
                                        TransformIVYDevNJalvirexNVRRecordToDic(true,
                                            SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR,
                                            arrRecordInfos[nIdx].recordType,
                                            arrRecordInfos[nIdx].fileSize,
                                            arrRecordInfos[nIdx].tmStart, arrRecordInfos[nIdx].tmEnd,
                                            in objDevFlagsFromVMS,
                                            ref dicPlaybackFiles[objDevViewKeys].listRecordInfos,
                                            ref dicPlaybackFiles[objDevViewKeys].listRecordDateDetails);

                                       break;
                                    }
                                }
                            }
                            catch (Exception objException)
                            {
                                ExceptionHelper.ExceptionParser(false, ref objException);
                            }
                        }
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                }

                // Abilities are marked only when at least one record was seen. The earliest
                // record's channel becomes the first operate channel.
                if (-1 != nLastFetchChanId)
                {
                    MarkChanHasRecordOrNot(nLastFetchChanId, ref dicPlaybackFiles);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// First pass: each channel on the page is marked HasRecord or NoRecord, the first view key
        /// per channel winning, and the earliest first-record begin time across all lists is found,
        /// starting from now. Second pass: every view key gets that time, and each of its operate
        /// channels is set to FirstOperateChan if it is the given channel, or else to the page
        /// ability when known.
        /// </summary>
        private static void MarkChanHasRecordOrNot(int nFirstChanAsOperatePriv, ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicPlaybackFiles)
        {
            try
            {
                var objLastAbilityTime = DateTime.Now;
                var dicChansAbilityOnPage = new ConcurrentDictionary<int, RecordChanAbility>();
                foreach (var kvpRecordInfos in dicPlaybackFiles)
                {
                    RecordChanAbility nChanAbility = RecordChanAbility.NoRecord;
                    nChanAbility = kvpRecordInfos.Value.listRecordInfos.Count <= 0
                        ? RecordChanAbility.NoRecord
                        : RecordChanAbility.HasRecord;

                    dicChansAbilityOnPage.TryAdd(kvpRecordInfos.Key._objDevKeysInPlayer._nDevChannel,
                        nChanAbility);
                    if (kvpRecordInfos.Value.listRecordInfos.Count > 0)
                    {
                        // Only the first entry of each list is looked at, since both branches
                        // break. Lists are keyed by begin time, so that entry is the earliest.
                        foreach (var kvpRecordInfo in kvpRecordInfos.Value.listRecordInfos)
                        {
                            if (objLastAbilityTime.CompareTo(kvpRecordInfo.Value._objBeginTime) <= 0)
                            {
                                break;
                            }

                            objLastAbilityTime = kvpRecordInfo.Value._objBeginTime;
                            break;
                        }
                    }
                }

                foreach (var kvpRecordInfos in dicPlaybackFiles)
                {
                    // Every view key gets the same earliest time. If no list has records, it stays
                    // the time this method started.
                    kvpRecordInfos.Key._objFormostPlaybackTime = objLastAbilityTime;
                    foreach (var kvpDevViewKeys in kvpRecordInfos.Key._dicNVRUniqueOperateChans)
                    {
                        if (kvpRecordInfos.Key._dicNVRUniqueOperateChans.ContainsKey(kvpDevViewKeys.Key))
                        {
                            if (kvpDevViewKeys.Key == nFirstChanAsOperatePriv)
                            {
                                kvpRecordInfos.Key._dicNVRUniqueOperateChans[kvpDevViewKeys.Key] =
                                    RecordChanAbility.FirstOperateChan;
                            }
                            else if (dicChansAbilityOnPage.ContainsKey(kvpDevViewKeys.Key))
                            {
                                kvpRecordInfos.Key._dicNVRUniqueOperateChans[kvpDevViewKeys.Key] =
                                    dicChansAbilityOnPage[kvpDevViewKeys.Key];
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static void TransformIVYDevNJalvirexNVRRecordToDic(bool bIsNeedTransByDevTimeZone,
            SDKDefinedDevType _nDeviceType,
            uint nRecordType, uint nFileSize, ulong nStartTime, ulong nEndTime,
            in DevFlagsFromVMS objDevFlagsFromVMS,
            ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos,
            ref SortedList<DateTime, DateTime> listRecordDateDetails)
        {
            // Turns one record's device-local seconds into UTC begin and end times. It keeps the
            // raw ticks for later opens and adds the record to both lists under the same key. A
            // null record list makes this do nothing.
            try
            {
                if (listRecordInfos == null)
                {
                    return;
                }

                var objStartTime = TimeHelper.Transform1970TicksToTime(nStartTime);
                var objEndTime = TimeHelper.Transform1970TicksToTime(nEndTime);
                DateTime objStartTimeLocal = objStartTime;
                DateTime objEndTimeLocal = objEndTime;
                objStartTimeLocal = objDevFlagsFromVMS.CalcDevTimeToUTCTime(ref objStartTime);
                objEndTimeLocal = objDevFlagsFromVMS.CalcDevTimeToUTCTime(ref objEndTime);

                //Value
                var objPlaybackFileInfos = new DevPlaybackInfos()
                {
                    _nBeginTimeTicks = nStartTime,
                    _nEndTimeTicks = nEndTime,
                    _objBeginTime = objStartTimeLocal,
                    _objEndTime = objEndTimeLocal,
                    _nFileSize = nFileSize,
                };
                // The SDK record type is stored as received. The VMS type uses the IVY mapping for
                // IVY NVR and IP cameras and the Jalvirex NVR mapping otherwise.
                objPlaybackFileInfos._nSDKRecordType = (int) nRecordType;
                objPlaybackFileInfos._nVMSRecordType = (_nDeviceType == SDKDefinedDevType.ALVOVIA_DEV_NVR ||
                                                        _nDeviceType == SDKDefinedDevType.ALVOVIA_DEV_IPC)
                    ? RennoRexConverter.TransformIVYRecordTypeToVMS(nRecordType)
                    : RennoRexConverter.TransformJalvirexNVRRecordTypeToVMS(nRecordType);

                // IP cameras play by file path, and all other types by time ticks.
                objPlaybackFileInfos._nPlaybackPathType =
                    _nDeviceType == SDKDefinedDevType.ALVOVIA_DEV_IPC ? PlaybackPathType.RecordFilesUsingPositiveFilePath : PlaybackPathType.RecordFilesUsingTimeTicks;

                // The key starts at the UTC begin time and moves forward one second while it is
                // taken: two records starting at 10:00:00 get keys 10:00:00 and 10:00:01.
                var actualHeaderOfDicKey =
                    objPlaybackFileInfos._objBeginTime;
                for (;
                    listRecordInfos.ContainsKey(actualHeaderOfDicKey);
                    actualHeaderOfDicKey =
                        actualHeaderOfDicKey.AddSeconds(1))
                {
                }

                //Add or return exists one.
                listRecordInfos?.Add(actualHeaderOfDicKey,
                    objPlaybackFileInfos);
                    
                // The begin→end list uses the same adjusted key, so overlap checks see the same
                // begin as the record list. A key already present there throws and is caught
                // below, and the record list keeps the record.
                listRecordDateDetails?.Add(actualHeaderOfDicKey,
                    objPlaybackFileInfos._objEndTime);

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return;
        }

        /// <summary>
        /// 获取录像文件列表
        /// </summary>
        /// <param name="bIsNeedTransByDevTimeZone"></param>
        /// <param name="objSearchUIRecordType"></param>
        /// <param name="objDeviceInfo"></param>
        /// <param name="objDevViewKeys">钥匙</param>
        /// <param name="nDst1970BeginTimeTicks"></param>
        /// <param name="nDst1970EndTimeTicks">时间</param>
        /// <param name="listRecordInfos"></param>
        /// <param name="listRecordDateDetails"></param>
        /// <returns></returns>
        private static int GetIVYPlaybackRecordList(bool bIsNeedTransByDevTimeZone, SearchUIRecordType objSearchUIRecordType,
            ref DeviceInfo objDeviceInfo,
            ref DeviceViewKeys objDevViewKeys,
            uint nDst1970BeginTimeTicks,
            uint nDst1970EndTimeTicks, 
            ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos,
            ref SortedList<DateTime, DateTime> listRecordDateDetails)
        {
            // Searches one IVY device channel for records between two tick values. Each non-zero
            // record is added through TransformIVYDevNJalvirexNVRRecordToDic, keyed by UTC begin.
            // A null record list returns the default failure code of 1.
            var nResult = _nDefaultFailedResult;

            try
            {
                if (listRecordInfos == null)
                {
                    return nResult;
                }
                // Checks that the device can accept commands, without the extra option the third
                // argument turns on, and returns the check's code if not.
                if (!DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out nResult,
                    false))
                {
                    return nResult;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(null, ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb, out DevInfoInAddView _, out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _, out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                TimeHelper.Transform1970TicksToTime(nDst1970BeginTimeTicks);
                TimeHelper.Transform1970TicksToTime(nDst1970EndTimeTicks);

                // The type-0 request asks for up to 40 records per package between the given
                // seconds. The record-type field is filled next by the IVY converter.
                ALVOVIA_GET_RECORD_LIST_ARGS_TYPE0 objGetRecordListInIVY =
                    new ALVOVIA_GET_RECORD_LIST_ARGS_TYPE0()
                    {
                        sTime = nDst1970BeginTimeTicks,
                        eTime = nDst1970EndTimeTicks,
                        getRecordListArgsType = 0,
                        cnt = 40,
                    };

                var nIVYRecordType = objSearchUIRecordType;
                RennoRexConverter.TransformVMSRecordTypeToIVY(nIVYRecordType, 
                    ref objGetRecordListInIVY.type);
                // One reply package is two int header fields, the second holding the record count,
                // followed by room for 40 type-0 records.
                var nPackageSize = Marshal.SizeOf(typeof(int)) * 2 + 40 * ALVOVIA_DEFINE.SIZE_OF_RECORD_INFO_TYPE0;
                var nOnceReadMaxCount = 40;
                var nTotalReadCount = 0;
                var nCurrentReadCount = 0;
                // IVY devices take the player channel as a bit mask: channel 5 gives 32.
                var nChanIndex = 1 << objDevViewKeys._objDevKeysInPlayer._nDevChannel;
                var arrRecordListBytes = StructHelper.StructToBytes(objGetRecordListInIVY);
                nResult = SdkProtocolCaller.ALVOVIA_GetPlaybackRecordList(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS.LoginHandle,
                    ref arrRecordListBytes,
                    nPackageSize,
                    120000, nChanIndex, 
                    out var arrRecordListOutBytes);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || arrRecordListOutBytes == null)
                {
                    return nResult;
                }

                var objSDKDefinedDevType = (SDKDefinedDevType)objDevInfoInDb.DevType;
                var arrTmpResultBytes = new byte[nPackageSize];
                int nReadIndex = 0;
                var nSegmentLength = arrRecordListOutBytes.Length;

                // The reply is walked one fixed-size package at a time. A trailing piece shorter
                // than a package is ignored.
                while (nReadIndex < nSegmentLength)
                {
                    try
                    {
                        if (nSegmentLength - nReadIndex < nPackageSize)
                        {
                            break;
                        }
                        Array.Copy(arrRecordListOutBytes, nReadIndex, arrTmpResultBytes, 0,
                            nPackageSize);
                        nReadIndex += nPackageSize;
                        if (nReadIndex > nSegmentLength)
                        {
                            break;
                        }

                        var objBytesToIntPtrHelper = new StructHelper.BytesToIntPtrHelper(ref arrTmpResultBytes);
                        if (objBytesToIntPtrHelper == null ||
                            objBytesToIntPtrHelper._ptrDstData == IntPtr.Zero)
                            continue;

                        // The second header int, one int past the package start, is the number of
                        // records in this package.
                        nCurrentReadCount = (int) Marshal.PtrToStructure(
                            new IntPtr(objBytesToIntPtrHelper._ptrDstData.ToInt64() +
                                       Marshal.SizeOf(typeof(int))),
                            typeof(int));

                        // Unlike the Jalvirex NVR reader, a package with zero records ends parsing
                        // instead of being skipped.
                        if (nCurrentReadCount <= 0)
                        {
                            break;
                        }

                        // At most 40 records are read from a package, even if the header claims
                        // more.
                        if (nCurrentReadCount > nOnceReadMaxCount)
                        {
                            nCurrentReadCount = nOnceReadMaxCount;
                        }

                        nTotalReadCount += nCurrentReadCount;

                        var arrRecordInfos = new ALVOVIA_RECORD_INFO_TYPE0[nCurrentReadCount];
                        // Records start right after the two header ints, at the type-0 record
                        // stride.
                        var arrRecordInfoPtr =
                            new IntPtr(objBytesToIntPtrHelper._ptrDstData.ToInt64() +
                                       Marshal.SizeOf(typeof(int)) * 2);

                        for (var nIdx = 0; nIdx < nCurrentReadCount; nIdx++)
                        {
                            var objRecordInfoPtr = new IntPtr(arrRecordInfoPtr.ToInt64() +
                                                              ALVOVIA_DEFINE.SIZE_OF_RECORD_INFO_TYPE0 * nIdx);
                            arrRecordInfos[nIdx] =
                                (ALVOVIA_RECORD_INFO_TYPE0) Marshal.PtrToStructure(
                                    objRecordInfoPtr,
                                    typeof(ALVOVIA_RECORD_INFO_TYPE0));

                            // Records with a zero start or end are skipped. IVY records carry no
                            // file size, so zero is stored.
                            if(arrRecordInfos[nIdx].sTime != 0 && arrRecordInfos[nIdx].eTime != 0)
                            TransformIVYDevNJalvirexNVRRecordToDic(bIsNeedTransByDevTimeZone, 
                                objSDKDefinedDevType,
                                arrRecordInfos[nIdx].recordType, 
                                0,
                                arrRecordInfos[nIdx].sTime, arrRecordInfos[nIdx].eTime,
                                in objDevFlagsFromVMS,
                                ref listRecordInfos,
                                ref listRecordDateDetails);
                        }
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }

                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// 获取FosIPC录像文件列表
        /// </summary>
        /// <param name="nRecordType"></param>
        /// <param name="objDeviceInfo"></param>
        /// <param name="objDevViewKeys"></param>
        /// <param name="nBeginTimeTicks"></param>
        /// <param name="nEndTimeTicks"></param>
        /// <param name="listRecordInfos"></param>
        /// <param name="listRecordDateDetails"></param>
        /// <returns></returns>
        private static unsafe int GetJalvirexIPCPlaybackRecordList(SearchUIRecordType nRecordType,
            ref DeviceInfo objDeviceInfo,
            ref DeviceViewKeys objDevViewKeys,
            uint nBeginTimeTicks,
            uint nEndTimeTicks,
            ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos,
            ref SortedList<DateTime, DateTime> listRecordDateDetails)
        {
            // Searches one Jalvirex IP camera channel by UTC seconds. It parses each page of file
            // names into records and then rebuilds their begin and end times and the begin→end
            // list. Returns the SDK result, or the default failure code of 1 when the device is
            // null or cannot proceed.
            var nResult = _nDefaultFailedResult;
            try
            {
                if (objDeviceInfo == null || !DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out nResult, false))
                {
                    return nResult;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(null, ref objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb, out DevInfoInAddView _, out DevFlagsFromVMS objDevFlagsFromVMS,
                    out BaseInfosFromDev _, out DevFlagsFromCloud _))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }

                // Defaults to schedule records. The converter then sets the type matching the UI
                // selection.
                var nJalvirexIPCRecordType = RecordType.ScheduleRecord;
                RennoRexConverter.TransformVMSRecordTypeToJalvirexIPC(nRecordType, ref nJalvirexIPCRecordType);
                // The type-2 request carries the UTC begin and end seconds and the mapped record
                // type.
                var objGetRecordListInJalvirexIPC = new ALVOVIA_GET_RECORD_LIST_ARGS_TYPE2()
                {
                    getRecordListArgsType = 2,
                    startTime = nBeginTimeTicks,
                    endTime = nEndTimeTicks,
                    recordType = (int) nJalvirexIPCRecordType,
                };

                // One package is exactly one ALVOVIA_RECORD_LIST_ARGS_TYPE2. Its recordInfo points
                // at up to 10 × 256 bytes of file names.
                var nPackageSize = Marshal.SizeOf(typeof(ALVOVIA_RECORD_LIST_ARGS_TYPE2));
                var nTotalReadCount = 0;
                var nCurrentReadCount = 0;
                // The channel is sent as a bit mask: channel 1 gives 2.
                var nChanIndex = 1 << objDevViewKeys._objDevKeysInPlayer._nDevChannel;
                var arrRecordListBytes = StructHelper.StructToBytes(objGetRecordListInJalvirexIPC);
                nResult = SdkProtocolCaller.ALVOVIA_GetPlaybackRecordList(objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    objDevFlagsFromVMS.LoginHandle,
                    ref arrRecordListBytes,
                    nPackageSize,
                    120000, nChanIndex,
                    out var arrRecordListOutBytes);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || arrRecordListOutBytes == null)
                {
                    return nResult;
                }

                var objRecordList = default(ALVOVIA_RECORD_LIST_ARGS_TYPE2);
                var arrTmpResultBytes = new byte[nPackageSize];
                int nReadIndex = 0;
                var nSegmentLength = arrRecordListOutBytes.Length;

                // Each package is one record-list struct. A package with curCnt zero ends the
                // walk, and a short trailing piece is ignored.
                while (nReadIndex < nSegmentLength)
                {
                    if (nSegmentLength - nReadIndex < nPackageSize)
                    {
                        break;
                    }
                    Array.Copy(arrRecordListOutBytes, nReadIndex, arrTmpResultBytes, 0, nPackageSize);
                    nReadIndex += nPackageSize;
                    if (nReadIndex > nSegmentLength)
                    {
                        break;
                    }

                    objRecordList = (ALVOVIA_RECORD_LIST_ARGS_TYPE2) StructHelper.BytesToStruct(
                        ref arrTmpResultBytes, objRecordList.GetType());
                    if (objRecordList.curCnt == 0)
                    {
                        break;
                    }

                    nCurrentReadCount = objRecordList.curCnt;
                    nTotalReadCount += objRecordList.curCnt;

                    // Copies the page's file-name block, ten names of 256 bytes, from the struct's
                    // recordInfo pointer into managed memory.
                    byte[] arrPbFiles = StringHelper.GetCSharpByteArrayFromBytePtr(objRecordList.recordInfo,
                        _nJalvirexIPCFileNameLength * _nJalvirexIPCFileNameCountPerPage);
                    // Names are parsed into records keyed by their end times. Begin and end are
                    // corrected only in the rebuild below.
                    TransType2ToPlaybackList(objDevViewKeys, ref arrPbFiles, nCurrentReadCount, ref listRecordInfos);
                }

                // Runs once after all pages, so the span of each schedule record can reach the
                // next record's key across page boundaries.
                RebuildType2PlaybackList(objDevViewKeys, ref listRecordInfos, ref listRecordDateDetails);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        #endregion

    }
}

/*
 * Starts and stops local recording of one device channel through the SDK, keeping the cached
 * device's per-channel recording flags in step with each SDK call. StartRecord finds the device,
 * logs it in, rejects channels of 32 or more and channels whose playback state blocks recording,
 * checks free disk space, asks a host-supplied callback for the file path, calls the SDK, and only
 * then marks the channel as recording. StopRecord reads the cached begin time first, calls the SDK
 * stop, clears the flag, then renames or deletes the file for the begin-to-end span. Both return
 * integer codes and catch exceptions. The two static delegates are set from outside: one hears
 * about low disk space, the other supplies the file path.
 */
using CyvaRia.ChildProc;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Text;
using static CynoNia.Model.Log.LogHelper;


namespace CyvaRia.SDKHelper
{
    public class DeviceRecordManager
    {

        //录像时，存储空间不足的委托
        public delegate void SetRecordDiskNoFreeSpace(bool bIsRecordDiskNoFreeSpace);
        /// <summary>
        /// Invoked with true when free space is below 256 MB and with false otherwise, each time
        /// StartRecord reaches the space check; while null, nobody is told.
        /// </summary>
        public static SetRecordDiskNoFreeSpace HandleSetRecordDiskNoFreeSpaceFun = null;


        /// <summary>
        /// 获取录像文件完整路径的委托
        /// </summary>
        /// <param name="sDevOperateKey">设备编码</param>
        /// <param name="sRecordPath">录像被重新命名后的新文件名</param>
        /// <param name="objBeginTime">录像开始的时间，引用传出时，返回最后的有效录像开始时间</param>
        /// <param name="bIsIPC">IPC为TRUE,NRV为FALSE</param>
        public delegate string GetRecordFileFullName(string sDevOperateKey, ref string sRecordPath, ref DateTime objBeginTime, RecordType nRecordType, int nChannel, bool bIsIPC);
        /// <summary>
        /// StartRecord stores both ref outputs, the file name and the possibly changed begin time,
        /// into the recording flag after the SDK accepts the start.
        /// </summary>
        public static GetRecordFileFullName HandleGetRecordFileFullNameFun = null;



        //手动开始录像
        public static int StartRecord(ref DevKeysInPlayer objDevKeysInPlayer, RecordType nRecordType, bool bIsIPC = true)
        {
            CynoNia.SDK.DeviceInfo objDevInfoInCached = null;

            // Starts at 1, so an unknown device returns 1 straight away.
            int nRet = 1;
            int nTempHandle = 0;
            try
            {
                //#1取得设备信息
                objDevInfoInCached = DeviceInfosModule.FindDevice(objDevKeysInPlayer._sDevUniqueKey);
                if (objDevInfoInCached == null)
                {
                    return nRet;
                }
                //#8-1 先登录设备
                objDevInfoInCached = DeviceInfoManager.GuardDeviceLogin(objDevKeysInPlayer._sDevUniqueKey, ref nRet);
                if (!(0 == nRet))
                {
                    return nRet;
                }

                if (CynoNia.SDK.DeviceInfo.CheckDevInfoIfCanProceed(ref objDevInfoInCached, out nTempHandle, false))
                {
                }
                else
                {
                    // A device that cannot proceed returns 14.
                    return 14;
                }
                ref readonly var objDevInfo = ref objDevInfoInCached._objBaseInfos._objInfoInDb;
                // Only channels below 32 are accepted: channel 31 passes, channel 32 returns
                // 0xFF00002.
                if (!(objDevKeysInPlayer._nDevChannel < 32))
                {
                    return 0xFF00002;
                }
                // 检查是否有通道处于播放状态
                bool bCanSeek = false;
                bool bCanLocalSeek = true;
                // Only the last out value is used here; if _objDevUIStatus is null, bCanSeek stays
                // false and the start is refused.
                objDevInfoInCached._objDevUIStatus?.IsChannelPlaying(
                    objDevKeysInPlayer._nDevChannel, bCanLocalSeek, out bool _, out bCanSeek);
                if (!bCanSeek)
                {
                    return 0xFF00002;
                }

                bool bIsPlayingRealTime = false;
                bool bIsPlayingNotOnline = false;
                bCanLocalSeek = false;
                // The same query with bCanLocalSeek false yields two other flags; live or
                // not-online playback on the channel blocks recording.
                objDevInfoInCached._objDevUIStatus?.IsChannelPlaying(
                    objDevKeysInPlayer._nDevChannel, bCanLocalSeek, out bIsPlayingRealTime, out bIsPlayingNotOnline);
                if (bIsPlayingRealTime || bIsPlayingNotOnline)
                {
                    return 0xFF00002;
                }

                //开始录像
                var nTempLivestreamHandle = DeviceInfoManager.GetLiveRelatedHandle(false, ref objDevInfoInCached._objBaseInfos);
                // A refusal returns 1, while a channel already recording returns 0 as success
                // without another SDK call.
                if (!objDevInfoInCached._objBaseInfos.CheckIfCanBeginRecord(bIsIPC, objDevKeysInPlayer._nDevChannel, nRecordType,
                    out bool bIsRecording, out RecordType nCachedRecordType, out DateTime dtBeginTimeOfRecord))
                {
                    return 1;
                }

                if (bIsRecording)
                {
                    return 0;
                }

                //存储空间不足，无法录像 不足256M
                long nFreeSpace = FilesManager.GetDriverFreeSpace(LocalConfigHelper._RecordPath);
                // 268435456 bytes is 256 × 1024 × 1024, i.e. 256 MB.
                if (nFreeSpace < 268435456)
                {
                    HandleSetRecordDiskNoFreeSpaceFun?.Invoke(true);
                    return 0xFF00001;
                }
                else
                {
                    HandleSetRecordDiskNoFreeSpaceFun?.Invoke(false);
                }

                var sOldFileNameHaveNoEventKeyWord = string.Empty;
                // Defaults to now; the path callback may replace it with the begin time that is
                // finally stored.
                var beginTimeFromSdk = DateTime.Now;
                var sRecordFileFullPath = string.Empty;
                if (HandleGetRecordFileFullNameFun != null)
                {
                    //兼容转编码录像文件路径
                    sRecordFileFullPath = HandleGetRecordFileFullNameFun(objDevInfo.DevOperateUniqueKey, ref
                        sOldFileNameHaveNoEventKeyWord, ref
                        beginTimeFromSdk,
                        nRecordType, objDevKeysInPlayer._nDevChannel, bIsIPC);
                }

                // No path from the callback, including when no callback is set, ends the start
                // with 0xFF00002.
                if (StringHelper.IsEmpty(ref sRecordFileFullPath))
                {
                    return 0xFF00002;
                }
                // The path goes to the SDK as UTF-8 bytes, passed by ref together with the length
                // argument 512.
                var byRecordPath = Encoding.UTF8.GetBytes(sRecordFileFullPath);
                //udpate record path to SDK
                nRet = SdkProtocolCaller.ALVOVIA_StartRecord(
                    objDevInfo.DevMapUniqueKey, objDevInfo.DevType, nTempLivestreamHandle,
                    GlobalDefines._objRecordType, ref byRecordPath, 512, objDevKeysInPlayer._nDevChannel);
                LogHelper.WriteDebugLog(nRet, LogWriteFilter._nLocalRecordDebugLog, "StartRecord:", objDevInfo.DevOperateUniqueKey, sRecordFileFullPath, "Channel",
                    objDevKeysInPlayer._nDevChannel);
                // On SDK failure the flag is left untouched, so the channel is not marked as
                // recording.
                if (0 != nRet)
                {
                    return nRet;
                }

                //#2更新相应设备通道的录像状态
                objDevInfoInCached._objBaseInfos._objDevFlagsFromVMS.SetRecordingFlag(
                    bIsIPC, objDevKeysInPlayer._nDevChannel, nRecordType, true, beginTimeFromSdk, sOldFileNameHaveNoEventKeyWord);
            }
            catch (Exception ex)
            {
                // Exceptions are parsed and swallowed; the caller gets a failure code rather than
                // the 0 from login.
                ExceptionHelper.ExceptionParser(false, ref ex);
                nRet = 1;
            }

            return nRet;
        }

        //停止录像
        public static int StopRecord(ref DevKeysInPlayer objDevKeysInPlayer, RecordType nRecordType, bool bIsIPC, out string sFileFullPath, out string sFileNameNew)
        {
            // Stays 1 if an exception is thrown before the SDK stop call sets it.
            int nRet = 1;
            sFileNameNew = string.Empty;
            sFileFullPath = string.Empty;
            try
            {
                LogHelper.WriteDebugLog(nRet, LogWriteFilter._nLocalRecordDebugLog, "Try to stop record", objDevKeysInPlayer._sDevUniqueKey, objDevKeysInPlayer._nDevChannel, nRecordType);
                CynoNia.SDK.DeviceInfo objDevInfoInCached = null;
                if ((objDevInfoInCached = DeviceInfosModule.FindDevice(objDevKeysInPlayer._sDevUniqueKey)) == null)
                {
                    // Unlike StartRecord, an unknown device here returns 14.
                    return 14;
                }
                if (!(objDevKeysInPlayer._nDevChannel < 32))
                {
                    return 0xFF00002;
                }
                ref readonly var objDevInfo = ref objDevInfoInCached._objBaseInfos._objInfoInDb;
                var nTempLiveHandle = DeviceInfoManager.GetLiveRelatedHandle(false, ref objDevInfoInCached._objBaseInfos);
                // The result is ignored; the call is made to read the cached begin time before the
                // flag is cleared below, so it must stay ahead of SetRecordingFlag.
                objDevInfoInCached._objBaseInfos.CheckIfCanBeginRecord(bIsIPC, objDevKeysInPlayer._nDevChannel, nRecordType,
                out bool bIsRecording, out CynoNia.SDK.RecordType nCachedRecordType, out DateTime dtBeginTimeOfRecord);
                _ = bIsRecording;
                // The SDK result is logged and returned, but the flag clearing and file handling
                // below run whatever it is.
                nRet = SdkProtocolCaller.ALVOVIA_StopRecord(objDevInfo.DevMapUniqueKey, objDevInfo.DevType, nTempLiveHandle, objDevKeysInPlayer._nDevChannel);
                LogHelper.WriteDebugLog(nRet, LogWriteFilter._nLocalRecordDebugLog, "StopRecord:", objDevInfo.DevOperateUniqueKey, "Channel:", objDevKeysInPlayer._nDevChannel, "Handle & Result:", nTempLiveHandle, nRet);

                //#2更新相应设备通道的录像状态
                objDevInfoInCached._objBaseInfos._objDevFlagsFromVMS.SetRecordingFlag(bIsIPC, objDevKeysInPlayer._nDevChannel, RecordType.RECORD_NOEND, false, DateTime.Now, "");

                // Taken after the flag is cleared; with the cached begin time it bounds the span
                // used to rename or delete the file.
                var dtEnd = DateTime.Now;

                // The path is read from the flags after clearing them, so it relies on
                // SetRecordingFlag with false keeping the stored path.
                sFileFullPath = objDevInfoInCached._objBaseInfos._objDevFlagsFromVMS.GetRecordPath(bIsIPC, objDevKeysInPlayer._nDevChannel);
                FilesManager.RenameOrDeleteRecordFiles(dtBeginTimeOfRecord, dtEnd, objDevInfoInCached._objBaseInfos._objDevFlagsFromVMS._nVideoStreamType,
                    sFileFullPath, out sFileNameNew);
                // Only manual recordings are kept in the list, with begin and end time, the old
                // path and the new file name.
                if (nRecordType == RecordType.ManualRecord)
                {
                    objDevInfoInCached._objBaseInfos._objDevFlagsFromVMS.StoreManualRecord(dtBeginTimeOfRecord, dtEnd, sFileFullPath, sFileNameNew);
                }
            }
            catch (Exception ex)
            {
                // An exception leaves nRet at its last value, and the out paths may still be
                // empty.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nRet;
        }
    }
}

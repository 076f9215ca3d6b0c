/*
 * Wraps the SDK's live video, audio, talk and live-memory calls for one device channel, checking
 * the device before each call and logging the result. The methods that take a player key first
 * call IsCanProceedLiveRelated. It confirms the play login, checks the device, loads its stored
 * data and works out the operate handle and a channel bit mask. Only then is the SdkProtocolCaller
 * function called, with the device's mapped key and type and the live timeout. The talk methods
 * skip that gate: they look the device up by key, check it, and pass on the caller's own login
 * handle and plain channel number. OpenVideo and CloseVideo also record the resulting play mode on
 * the device's UI status.
 */
using CyvaRia.ChildProc;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using VMSDatabase.Model.Database;
using CyvaRia.Defines;

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// Holds no fields of its own; all state lives in the DeviceInfo records looked up on each call
    /// and in the SDK.
    /// </summary>
    public class DeviceLiveManager
    {
        /// <summary>
        /// Shared gate for the live calls that take a player key. It returns (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS only
        /// when the device is logged in, usable and its stored data could be read, and then fills
        /// the handle and the channel bit mask the SDK calls need.
        /// </summary>
        private static int IsCanProceedLiveRelated(bool bIsOpenVideo, ref DevKeysInPlayer objPlayKey, out uint nOperateHandle, out int nPlayerChannel,
                                                out DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView,
                                                out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev
                                                , out DevFlagsFromCloud objDevFlagsFromCloud)
        {
            // Every out value gets a default first, so each early return and the catch path hand
            // back an invalid handle, the default channel and null records.
            nOperateHandle = IVYConstant.INVALID_HANDLE;
            nPlayerChannel = IVYConstant.IVY_DEFAULT_CHANNEL;

            // Stays FAILED if the login check fails; after that, whichever check branch runs
            // overwrites it, and that code is what the method finally returns.
            int errReturn = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            objDeviceInfo = null;
            objDevInfoInDb = null;
            objInfoInAddView = null;
            objDevFlagsFromVMS = null;
            objBaseInfosFromDev = null;
            objDevFlagsFromCloud = null;
            try
            {
                // Requires a login made for play; if there is none, the caller gets FAILED.
                if (!DeviceInfoManager.CheckIsLogined(objPlayKey._sDevUniqueKey, out objDeviceInfo, LoginMode.LoginForPlay))
                {
                    return errReturn;
                }
                if (bIsOpenVideo)
                {//如果是需要打开视频会话时，就要关心是否解锁难题(剩余解锁时间为0时)
                    // Replaces the record from the login check with the one GuardDeviceLogin
                    // returns under LoginMode.Live, and its error code becomes the result.
                    objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(objPlayKey._sDevUniqueKey, ref errReturn, LoginMode.Live);
                    if ((int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS != errReturn)
                    {
                        return errReturn;
                    }
                }
                else
                {//可以打开视频会话，但不需要与设备连接
                    // Checks only the record already obtained; errReturn takes its code, so a
                    // success here is the value that reaches the final return.
                    if (!DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out errReturn, false))
                    {
                        return errReturn;
                    }
                }
                // A failure to load the stored parts gives FAILED even after the earlier check
                // passed; callers read objDevInfoInDb without a null check, relying on this load
                // once success is returned.
                if (!DeviceInfosModule.GetDevBaseInfoItems(objPlayKey._sDevUniqueKey, ref objDeviceInfo, out objDevInfoInDb, out objInfoInAddView,
                                                            out objDevFlagsFromVMS, out objBaseInfosFromDev, out objDevFlagsFromCloud))
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                }
                // The handle is taken from the base infos of the record as it stands after the
                // checks, which in the open-video path is the one GuardDeviceLogin returned.
                nOperateHandle = DeviceInfoManager.GetLiveRelatedHandle(false, ref objDeviceInfo._objBaseInfos);
                // Turns the channel index into a one-bit mask: channel 0 gives 1, and channel 3
                // gives 1 << 3 = 8. C# uses only the low five bits of the shift count, so only
                // indexes 0 to 31 give distinct bits.
                nPlayerChannel = (1 << objPlayKey._nDevChannel);
            }
            catch (Exception ex)
            {
                // The exception goes to ExceptionHelper, and the method then returns whatever
                // errReturn held at that moment; the out values stay as far as they had been set.
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return errReturn;
        }


        public static int ManualAllocLiveMemory(ref DevKeysInPlayer objPlayKey)
        {
            // Any gate failure is reported as plain FAILED; the gate's own code is not passed on.
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                // Passing false means the record is only checked, with no live-mode
                // GuardDeviceLogin before the allocation.
                if (IsCanProceedLiveRelated(false, ref objPlayKey, out uint operatehandle, out int DevChannelsBits,
                    out DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView,
                    out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev
                , out DevFlagsFromCloud objDevFlagsFromCloud) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return ret;
                }
                ret = SdkProtocolCaller.ALVOVIA_ManualAllocLiveMemory(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType,
                                                                    operatehandle, (int)FGDefines.TIMEOUT_LIVE, DevChannelsBits);

                // Written as a debug entry under the video debug filter, with the channel index
                // rather than the mask.
                LogHelper.WriteDebugLog(ret, LogWriteFilter._nVideoDebugLog, "ManualAllocLiveMemory:", operatehandle, "Channel", objPlayKey._nDevChannel);
            }
            catch (Exception ex)
            {
                // An exception thrown after the SDK call returns the SDK code already stored in
                // ret; one thrown before it returns FAILED.
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }


        public static int ManualFreeLiveMemory(ref DevKeysInPlayer objPlayKey)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                if (IsCanProceedLiveRelated(false, ref objPlayKey, out uint operatehandle, out int DevChannelsBits,
                    out DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView,
                    out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev
                , out DevFlagsFromCloud objDevFlagsFromCloud) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return ret;
                }

                // Takes the same arguments as the allocation call, so the same player key gives
                // the same handle and mask as long as the device record has not changed.
                ret = SdkProtocolCaller.ALVOVIA_ManualFreeLiveMemory(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, operatehandle, (int)FGDefines.TIMEOUT_LIVE, DevChannelsBits);

                LogHelper.WriteDebugLog(ret, LogWriteFilter._nVideoDebugLog, "ManualFreeLiveMemory:", operatehandle, "Channel", objPlayKey._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }

        public static int CloseVideo(ref DevKeysInPlayer objPlayKey, out bool bHasCloseVideo)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            // Set before the try so that it is false on every early return and on an exception.
            bHasCloseVideo = false;
            try
            {
                if (IsCanProceedLiveRelated(false, ref objPlayKey, out uint operatehandle, out int DevChannelsBits,
                    out DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView,
                    out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev
                , out DevFlagsFromCloud objDevFlagsFromCloud) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return ret;
                }

                ret = SdkProtocolCaller.ALVOVIA_CloseVideo(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, operatehandle, (int)FGDefines.TIMEOUT_LIVE, DevChannelsBits);
                bHasCloseVideo = (ret == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS);

                // The UI play mode is cleared only after a successful close; a failed close leaves
                // the recorded mode as it was.
                if (ret == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    objDeviceInfo._objDevUIStatus.UpdatePlayMode(PlayingMode.NoPlaying, objPlayKey._nDevChannel);
                }
                // Logged with the device MAC, handle and channel index whether or not the close
                // worked.
                LogHelper.WriteLog(ret, "########## CloseVideo:", objDevInfoInDb.Mac, operatehandle, "Channel", objPlayKey._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }


        public static int OpenVideo(ref DevKeysInPlayer objPlayKey, int nStreamType, SDKDefinedDevType nDevType)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                // Passing true sends the check through GuardDeviceLogin in live mode instead of
                // only checking the record.
                if (IsCanProceedLiveRelated(true, ref objPlayKey, out uint operatehandle, out int DevChannelsBits,
                    out DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView,
                    out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev
                , out DevFlagsFromCloud objDevFlagsFromCloud) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return ret;
                }

                // Device types A10 and A16 take the type-1 argument block; every other type takes
                // type 0 with just the stream type.
                if (nDevType != SDKDefinedDevType.IVY_DEV_A10 && nDevType != SDKDefinedDevType.IVY_DEV_A16)
                {
                    ALVOVIA_OPEN_VIDEO_ARGS_TYPE0 mediaSetting = new ALVOVIA_OPEN_VIDEO_ARGS_TYPE0()
                    {
                        openVideoArgsType = 0,
                        streamType = nStreamType,
                    };
                    ret = SdkProtocolCaller.ALVOVIA_OpenVideo(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, operatehandle, mediaSetting, (int)FGDefines.TIMEOUT_LIVE, DevChannelsBits);
                }
                else
                {
                    // Type 1 sends the stream type with chMode, qcMode and reDecChs all set to
                    // zero.
                    ALVOVIA_OPEN_VIDEO_ARGS_TYPE1 mediaSetting = new ALVOVIA_OPEN_VIDEO_ARGS_TYPE1()
                    {
                        openVideoArgsType = 1,
                        streamType = nStreamType,
                        chMode = 0,
                        qcMode = 0,
                        reDecChs = 0,
                    };
                    ret = SdkProtocolCaller.ALVOVIA_OpenVideo(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, operatehandle, mediaSetting, (int)FGDefines.TIMEOUT_LIVE, DevChannelsBits);
                }

                // Both outcomes update the UI status here: success marks the channel Opened and
                // failure marks it NoPlaying. A gate failure returns earlier and leaves the status
                // untouched.
                if (ret == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    objDeviceInfo._objDevUIStatus.UpdatePlayMode(PlayingMode.Opened, objPlayKey._nDevChannel);
                }
                else
                {
                    objDeviceInfo._objDevUIStatus.UpdatePlayMode(PlayingMode.NoPlaying, objPlayKey._nDevChannel);
                }

                LogHelper.WriteLog(ret, "########## OpenVideo:", objDevInfoInDb.Mac, operatehandle, "Channel", objPlayKey._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }


        public static int OpenTalk(string sDevUniqueKey, uint nDevType, uint nLoginHandle, int nChannel)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                // Skips IsCanProceedLiveRelated, so there is no play-login check and no
                // stored-data load; the handle and channel are used as the caller gives them, not
                // as a bit mask.
                DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                // The check's own error code is returned as it is, unlike the player-key methods,
                // which report plain FAILED.
                if (!DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out ret, false))
                {
                    return ret;
                }
                ret = SdkProtocolCaller.ALVOVIA_OpenTalk(sDevUniqueKey, nDevType, nLoginHandle, (int)FGDefines.TIMEOUT_LIVE, nChannel);
                LogHelper.WriteLog(ret, "########## OpenTalk:", nLoginHandle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }


        public static int CloseTalk(string sDevUniqueKey, uint nDevType, uint nLoginHandle, int nChannel)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (!DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out ret, false))
                {
                    return ret;
                }
                // Mirrors OpenTalk: the same lookup and check, then the SDK close with the
                // caller's handle and channel.
                ret = SdkProtocolCaller.ALVOVIA_CloseTalk(sDevUniqueKey, nDevType, nLoginHandle, (int)FGDefines.TIMEOUT_LIVE, nChannel);
                LogHelper.WriteLog(ret, "########## CloseTalk:", nLoginHandle.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }


        public static int SendTalkDatas(string sDevUniqueKey, uint nDevType, uint nLoginHandle, ref byte[] byteTalkDatas, int nChannel)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (!DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out ret, false))
                {
                    return ret;
                }
                // No timeout is passed and no log is written for each data send; the buffer goes
                // by ref into the SDK call.
                ret = SdkProtocolCaller.ALVOVIA_SendTalkData(sDevUniqueKey, nDevType, nLoginHandle, ref byteTalkDatas, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }


        public static int CloseAudio(ref DevKeysInPlayer objPlayKey)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                if (IsCanProceedLiveRelated(false, ref objPlayKey, out uint operatehandle, out int DevChannelsBits,
                        out DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView,
                        out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev
                    , out DevFlagsFromCloud objDevFlagsFromCloud) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return ret;
                }

                // Unlike CloseVideo, closing audio records no play mode on the UI status.
                ret = SdkProtocolCaller.ALVOVIA_CloseAudio(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, operatehandle, (int)FGDefines.TIMEOUT_LIVE, DevChannelsBits);
                LogHelper.WriteLog(ret, "########## CloseAudio:", objDevInfoInDb.Mac, operatehandle, "Channel", objPlayKey._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }


        public static int OpenAudio(ref DevKeysInPlayer objPlayKey, int nAudioType)
        {
            int ret = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                if (IsCanProceedLiveRelated(false, ref objPlayKey, out uint operatehandle, out int DevChannelsBits,
                        out DeviceInfo objDeviceInfo, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView,
                        out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev
                    , out DevFlagsFromCloud objDevFlagsFromCloud) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return ret;
                }

                // nAudioType is passed to the SDK unchanged, and no play mode is recorded for
                // audio.
                ret = SdkProtocolCaller.ALVOVIA_OpenAudio(objDevInfoInDb.DevMapUniqueKey, objDevInfoInDb.DevType, operatehandle, nAudioType, (int)FGDefines.TIMEOUT_LIVE, DevChannelsBits);
                LogHelper.WriteLog(ret, "########## OpenAudio:", objDevInfoInDb.Mac, operatehandle, "Channel", objPlayKey._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(true, ref ex);
            }
            return ret;
        }
    }
}

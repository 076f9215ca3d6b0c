/*
 * Static helpers for device system maintenance: sleep, reboot and reboot schedules, factory reset,
 * patch removal, firmware upgrades and downloads, configuration import and backup, and account
 * lists. Most methods follow the same path. They validate inputs with
 * SetupWindowHelper.CheckViewModule, build a JSON payload, send it through
 * DeviceCmdManager.SetDevCommand, and let ParseCmdRespToResult turn the reply into the result code
 * and a dynamic object. Most methods return the same value they leave in the ref nResult
 * parameter, a nonzero code ends a method early, and caught exceptions go to
 * ExceptionHelper.ExceptionParser. Most upgrade paths first call PreJobForUpgrading, which marks
 * the device's DevFlagsFromVMS as upgrading, raises the static UI callback and blocks for five
 * seconds. The account readers record the logged-in user's privilege on that same flags object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// Holds no instance data. Its only shared state is the two static callback fields, which are
    /// assigned from outside and are visible to every caller of these static methods.
    /// </summary>
    public class DevSetSystemBusiness
    {
        /// <summary>
        /// Callback type that receives a device's unique key. PreJobForUpgrading raises it so the
        /// live view can redraw a device that has just been put into an upgrade state.
        /// </summary>
        public delegate void HandleRefreshLivePlayerUI(string sDevUniqueKey);
        /// <summary>
        /// Null by default. The ?.Invoke in PreJobForUpgrading turns an unassigned callback into a
        /// no-op instead of an error.
        /// </summary>
        public static HandleRefreshLivePlayerUI HandleRefreshLivePlayerUIFun = null;

        public delegate void HandleAppendTestDebugLog(String sLogs);
        public static HandleAppendTestDebugLog HandleAppendTestDebugLogFun = null;

        //设置设备脱机时间
        public static int HandleSetDormaintImmediately(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams)
        {
            // Sends the immediate-sleep command with channel fixed at 0, regardless of
            // _nOperateChannel in objDevParams. A failed check sets IVY_RESULT_BAD_PARAMS;
            // otherwise the result is whatever ParseCmdRespToResult leaves in nResult.
            // sNotification is not written here.
            try
            {
                // An empty string goes to CheckViewModule as the extra argument because this
                // command takes no input beyond the device parameters. A false result stops before
                // anything is sent.
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                CynoNia.SDK.JsonChanModel objJsonChan = new CynoNia.SDK.JsonChanModel();
                objJsonChan.channel = 0; //设置设备脱机时间,只能设备自己
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SLEEP_IMMEDIATELY;
                string sRespParam = "";
                // Newtonsoft serializes the JsonChanModel into the payload text, then
                // Encoding.Default turns that text into the byte array SetDevCommand takes.
                string sParam = Newtonsoft.Json.JsonConvert.SerializeObject(objJsonChan);
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParam);
                // SetDevCommand fills sRespParam with the reply and returns a code.
                // ParseCmdRespToResult then reads that reply, can replace nResult through its ref
                // parameter, and hands back the parsed reply as a dynamic object.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                // The early return and the final return yield the same value; both give the caller
                // the parsed result code.
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                // After an exception the method returns whatever nResult holds. That is the
                // caller's incoming value if the failure came before SetDevCommand assigned it.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //设备/通道重启
        public static int HandleSetRebootInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams)
        {
            // Same flow as the sleep command, using IVY_CTRL_MSG_REBOOT_SYSTEM. The channel is set
            // to 0 here too, so the payload never carries the operate channel.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                CynoNia.SDK.JsonChanModel objJsonChan = new CynoNia.SDK.JsonChanModel();
                objJsonChan.channel = 0;
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_REBOOT_SYSTEM;
                string sRespParam = "";
                string sParam = Newtonsoft.Json.JsonConvert.SerializeObject(objJsonChan);
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParam);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //设置设备/通道重启信息到设备perset
        public static int HandleSaveRebootScheduleInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, 
            ref CynoNia.Defines.DeviceDefines.RebootScheduleInfos objRebootScheduleInfos)
        {
            // Writes the timing-reboot schedule from objRebootScheduleInfos to the device. The
            // struct is passed by ref but is only read here.
            try
            {
                // Here the schedule struct itself, not an empty string, is handed to
                // CheckViewModule together with the device parameters.
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objRebootScheduleInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_TIMING_REBOOT;
                string sRespParam = "";
                // The payload is built by hand instead of serialized. An interval of 7 with timing
                // reboot on gives {"intervalDay":7,"isEnable":1}, and a disabled schedule sends 0
                // for isEnable.
                string sParam = "{\"intervalDay\":" + objRebootScheduleInfos.nIntervalRebootTime + ",";
                sParam += "\"isEnable\":" + ((true == objRebootScheduleInfos.bIsTimingReboot)?"1":"0") + "}";
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParam);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //获取设备/通道重启信息
        public static int HandleGetRebootScheduleInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, 
            ref CynoNia.Defines.DeviceDefines.RebootScheduleInfos objRebootScheduleInfos)
        {
            // Reads the timing-reboot schedule back into objRebootScheduleInfos. It is the
            // counterpart of HandleSaveRebootScheduleInfos and uses the same intervalDay and
            // isEnable keys.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objRebootScheduleInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_TIMING_REBOOT;
                string sRespParam = "";
                byte[] arrSetParams;
                // Unlike the commands above that fix channel 0, this payload comes from
                // DevSetBusinessHelper.GetJsonChanModelCmd using the device model and the operate
                // channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrSetParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
                // Each field is copied only when it is present in the reply, so a missing key
                // leaves the caller's value in the struct. The dynamic assignment converts the
                // JSON value at run time, and a failed conversion lands in the catch below.
                if (null != objResJsonResults.intervalDay)
                {
                    objRebootScheduleInfos.nIntervalRebootTime = objResJsonResults.intervalDay;
                }
                if (null != objResJsonResults.isEnable)
                {
                    objRebootScheduleInfos.bIsTimingReboot = objResJsonResults.isEnable;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //恢复出厂设置
        public static int HandleResetFactoryInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams)
        {
            // Factory reset follows the sleep-command flow with IVY_CTRL_MSG_FACTORY_RESET and
            // channel 0. CheckViewModule is the only check before the command goes out.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                CynoNia.SDK.JsonChanModel objJsonChan = new CynoNia.SDK.JsonChanModel();
                objJsonChan.channel = 0; //恢复出厂,只能设备自己
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_FACTORY_RESET;
                string sRespParam = "";
                string sParam = Newtonsoft.Json.JsonConvert.SerializeObject(objJsonChan);
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParam);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //升级前统一操作
        private static void PreJobForUpgrading(bool bIsNVRChanUpgrade, in Defines.SetupViewDevParams objDevParams)
        {
            // Shared preparation for the upgrade and patch paths. When flags are found, the status
            // becomes NVRChanUpgrading for a true argument or Upgrading otherwise, and
            // _objUpgradeTimeout is set ten minutes ahead. The UI callback then runs even without
            // flags, and the thread sleeps 5000 ms, so every caller waits at least five seconds
            // before its own device work.
            try
            {
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                // GetDevFlagsFromVMS fills objDevFlagsFromVMS through its ref argument. The status
                // and deadline are updated only when it returns non-null.
                if (null != objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                {
                    // For example, HandleOnlineUpgrade with nBitChans of 3 passes true here and so
                    // marks an NVR channel upgrade, while 0 marks a plain Upgrading state.
                    objDevFlagsFromVMS.SetDevUpgradeStatus(false == bIsNVRChanUpgrade
                        ? CynoNia.SDK.DevUpgradeStatus.Upgrading 
                        : CynoNia.SDK.DevUpgradeStatus.NVRChanUpgrading);
                    //更新时间最多10分钟
                    objDevFlagsFromVMS._objUpgradeTimeout = DateTime.Now.AddMinutes(10);
                }
                //更新UI
                HandleRefreshLivePlayerUIFun?.Invoke(objDevParams._sDevUniqueKey);
                //升级时需要等待些时间显示界面，然后做后续操作
                Thread.Sleep(5000);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        //卸载补丁
        public static int HandleUninstallPatchInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams)
        {
            // Removes the installed patch. PreJobForUpgrading runs first with false, so the device
            // shows Upgrading and the caller waits five seconds before IVY_CTRL_MSG_REMOVE_PATCH
            // is sent.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                //先前预操作
                PreJobForUpgrading(false, in objDevParams);
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_REMOVE_PATCH;
                string sRespParam = "";
                byte[] arrSetParams;
                // The payload is built from the model and operate channel, as in the
                // reboot-schedule query.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrSetParams);
                // Uses the standard command timeout but passes the same two extra true arguments
                // that the file and online upgrade commands in this class pass.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, true);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //获取NVR通道信息
        public static int GetNVRChanInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, int nNVRChan, ref CynoNia.Defines.DeviceDefines.DevInfosFromRequest objNVRChanDevInfos)
        {
            // Queries device information for channel nNVRChan instead of the operate channel
            // stored in objDevParams. On success objNVRChanDevInfos is replaced by a newly
            // deserialized object.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO;
                string sRespParam = "";
                byte[] arrSetParams;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)nNVRChan, out arrSetParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
                // The whole reply text, not the dynamic result, is deserialized. An empty or
                // literal null reply yields null, which is reported by returning 1 while nResult
                // keeps the command result.
                objNVRChanDevInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<CynoNia.Defines.DeviceDefines.DevInfosFromRequest>(sRespParam);
                if (null == objNVRChanDevInfos)
                {
                    return 1;
                }
                // devName arrives Base64 encoded. A non-empty value is decoded with
                // Encoding.Default and written back; a null or empty name is left as it is.
                if(null != objNVRChanDevInfos.devName && objNVRChanDevInfos.devName.Length > 0){
					objNVRChanDevInfos.devName = System.Text.Encoding.Default.GetString(CynoNia.Model.WinApi.StringHelper.FromBase64String(objNVRChanDevInfos.devName));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //在线升级IVY设备
        public static int HandleOnlineUpgrade(int nBitChans, string sUpgradeBinDownloadUrl, ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams)
        {
            // Asks the device to fetch and install firmware from sUpgradeBinDownloadUrl. A nonzero
            // nBitChans selects NVRChanUpgrading in PreJobForUpgrading and is also sent as bitCh;
            // zero selects Upgrading.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                //先前预操作
                PreJobForUpgrading((0 != nBitChans), in objDevParams);

                // The URL travels Base64 encoded in the url field of IVYUpgradeInfos, with type
                // fixed at 1 and bitCh taken from nBitChans.
                CynoNia.Defines.DeviceDefines.IVYUpgradeInfos objUpgradeInfos = new CynoNia.Defines.DeviceDefines.IVYUpgradeInfos();
                string sUpgradeUrl = CynoNia.Model.WinApi.StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(sUpgradeBinDownloadUrl)); //转成Base-64格式；
                objUpgradeInfos.url = sUpgradeUrl;
                objUpgradeInfos.type = 1;
                objUpgradeInfos.bitCh = nBitChans;
                string sRespParam = "";
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ONLINE_UPGRADE;
                string sParams = Newtonsoft.Json.JsonConvert.SerializeObject(objUpgradeInfos);
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParams);
                // 600000 ms is ten minutes, the same span as the upgrade deadline set by
                // PreJobForUpgrading, so this call can block that long while the device fetches
                // the package.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, 600000, true, true);//需要等待下载更新包
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //IO类型的升级文件
        public static int HandleIVYUpgrade(Protocol.Defines.PrivProtocolSdkCmdEx nPrivProtocolSdkCmdEx, CynoNia.SDK.ALVOVIA_UPGRADE_TYPE nUpgradeType, string sDevSysRestoreFile, ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, int nChannel = 0)
        {
            // Upgrades through ChildProc.SdkProtocolCaller instead of a JSON command.
            // sDevSysRestoreFile is the upgrade file, nPrivProtocolSdkCmdEx and nUpgradeType are
            // passed through unchanged, and a nonzero nChannel selects the NVR-channel upgrade
            // status.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, sDevSysRestoreFile))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                //先前预操作
                PreJobForUpgrading((0 != nChannel), in objDevParams);

                //设备升级比较复杂；
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                // If the flags or the database record are missing, the method returns the caller's
                // incoming nResult. By then PreJobForUpgrading has already run and changed the
                // upgrade status.
                if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                {
                    return nResult;
                }
                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb))
                {
                    return nResult;
                }
                // ALVOVIA_Upgrade needs the device key, DevType from the database record and
                // LoginHandle from the flags. Its return value becomes the result, with the same
                // 600000 ms limit as the other upgrade paths.
                nResult = ChildProc.SdkProtocolCaller.ALVOVIA_Upgrade(objDevParams._sDevUniqueKey, objDevInfoInDb.DevType, objDevFlagsFromVMS.LoginHandle,
                    nPrivProtocolSdkCmdEx, nUpgradeType, sDevSysRestoreFile, 600000, nChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //updateFirmware更新设备系统
        public static int HandleUpgradeFirmwareInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, string sDevSysRestoreFile)
        {
            // Tells the device to upgrade from a file, after PreJobForUpgrading(false). The path
            // in sDevSysRestoreFile is Base64 encoded and sent as fileName with
            // IVY_CTRL_MSG_UPGRADE_BY_FILE.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, sDevSysRestoreFile))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                //先前预操作
                PreJobForUpgrading(false, in objDevParams);
                string sDownloadFile = CynoNia.Model.WinApi.StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(sDevSysRestoreFile));
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_UPGRADE_BY_FILE;
                string sRespParam = "";
                // The payload reads {"fileName":"<Base64 path>"}. Base64 text holds no quote or
                // backslash, so this hand-built string stays valid JSON whatever the path.
                string sParams = "{\"fileName\":\"" + sDownloadFile + "\"}";
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, 600000, true, true);//下载需要一定的时间
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //updateFirmware更新NVRChan
        public static int HandleUpgradeNVRChanFirmwareInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, string sDevSysRestoreFile, int nCombinedChan)
        {
            // Upgrades NVR channels from a file with IVY_CTRL_MSG_UPGRADE_IPC_BY_FILE.
            // PreJobForUpgrading is not called here, so the status change, deadline and
            // five-second wait do not apply to this path.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, sDevSysRestoreFile))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sDownloadFile = CynoNia.Model.WinApi.StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(sDevSysRestoreFile));
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_UPGRADE_IPC_BY_FILE;
                string sRespParam = "";
                // nCombinedChan is written as a bare number in channels. For 6 the payload is
                // {"fileName":"<Base64 path>" ,"channels":6}.
                string sParams = "{\"fileName\":\"" + sDownloadFile + "\" ,\"channels\":" + nCombinedChan + "}";
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, 600000, true, true);//下载需要一定的时间
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //下载最新固件到本地存储
        public static int HandleDownloadFirmwareInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, bool bIsNVRChanFirmware, string sExportFile)
        {
            // Downloads the latest firmware for the device model to sExportFile through
            // HttpWebSockHelper.RequestToFile. Only a failed download sets nResult, to 1, and puts
            // the localized failure text in sNotification. Success or a missing record returns the
            // caller's incoming nResult.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, sExportFile))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb))
                {
                    return nResult;
                }
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                {
                    return nResult;
                }
                //文件固定格式：下载地址/型号/型号_版本.update
                string sModelName = objDevInfoInDb.ProductName;
                // The address starts from a fixed base, and the product name from the database
                // record is appended twice, as folder and as file stem. A model X1 gives
                // <base>X1/X1 before any extension.
                string sDownloadUrl = @"https://firmware.vendor.example/update/";
                bool bIsNVR = false;
                sDownloadUrl += (sModelName + "/" + sModelName);
                // IVY SDK devices get .update for the device image. For NVR channel firmware the
                // address is replaced by a separate query address built from the model, with
                // bIsNVR set to true for RequestToFile. Every other SDK type gets .zip.
                if (CynoNia.SDK.DevSDKType.IVYDev == objDevFlagsFromVMS._nDevSDKType)
                {
                    if (!bIsNVRChanFirmware)
                    {
                        sDownloadUrl += (@".update");
                    }
                    else
                    {
                        bIsNVR = true;
                        sDownloadUrl = @"https://firmware.vendor.example/downloads/index.html?q=" + sModelName;
                    }
                }
                else{
                    sDownloadUrl += (@".zip");
                }
                // sDownloadUrl and sExportFile are passed by ref, so RequestToFile may rewrite
                // them. Only a false return counts as failure here.
                if (false == CynoNia.Model.Http.HttpWebSockHelper.RequestToFile(bIsNVR, ref sDownloadUrl, ref sExportFile, true))
                {
                    sNotification = CynoNia.Defines.LanguageDefines._objFirmwareDownFail.ToString();
                    nResult = 1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }       

            return nResult;
        }

        //上传资源文件
        public static int HandleImportConfigsInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, string sImportFile)
        {
            // Sends the path in sImportFile, Base64 encoded, in the url field of
            // IVY_CTRL_MSG_IMPORT_CONFIG_FILE with the standard timeout. No upgrade preparation is
            // done.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, sImportFile))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sDownloadFile = CynoNia.Model.WinApi.StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(sImportFile));
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_IMPORT_CONFIG_FILE;
                string sRespParam = "";
                string sParams = "{\"url\":\"" + sDownloadFile + "\"}";
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }


        /// <summary>
        /// Exports the device configuration. It asks the device for the backup file name, then
        /// fetches that file over HTTP into sDevSysRestoreFile, first from the LAN address and, on
        /// failure, from the DDNS address. isNVR picks the server path: the root for true,
        /// /configs/export/ otherwise.
        /// </summary>
        public static int HandleBackupConfigsInfos(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, string sDevSysRestoreFile, bool isNVR=false)
        {
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, sDevSysRestoreFile))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                CynoNia.SDK.DevBaseInfos objDevBaseInfos = null;
                if (null == objDevParams.GetDevBaseInfos(ref objDevBaseInfos))
                {
                    return nResult;
                }
                // The return value of UpdateDevNetInfos is overwritten by the SetDevCommand
                // assignment below, so only the command result reaches the caller.
                nResult = DeviceInfoManager.UpdateDevNetInfos(ref objDevBaseInfos, true); //需要，更新网络信息
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_CONFIG_FILE_NAME;
                string sRespParam = "";
                byte[] arrSetParams;
                // The file-name request carries the model and operate channel from
                // GetJsonChanModelCmd.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrSetParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
                // Without fileName in the reply nothing is downloaded. The method returns the
                // command result, which is zero at this point because nonzero codes already
                // returned.
                if (null == objResJsonResults.fileName)
                {
                    return nResult;
                }

                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb))
                {
                    return nResult;
                }

                // fileName is Base64 text decoded as UTF-8. A name decoding to cfg.tar becomes
                // /cfg.tar for isNVR and /configs/export/cfg.tar otherwise.
                byte[] arrBaseFileName = CynoNia.Model.WinApi.StringHelper.FromBase64String((string)objResJsonResults.fileName);
                string sBackupFile = string.Empty;
                if (isNVR)
                {
                    sBackupFile = "/" + Encoding.UTF8.GetString(arrBaseFileName);
                }
                else
                {
                    sBackupFile = "/configs/export/" + Encoding.UTF8.GetString(arrBaseFileName);
                }
                string sDownPath = String.Format("{0}{1}:{2}{3}", "http://", objDevInfoInDb.IP, objDevInfoInDb.Port, sBackupFile);
                bool bIsNVRChanFirmware = false;
                // The LAN attempt passes false as the last argument. Only when it fails and a
                // non-blank DdnsIP is stored is a second attempt made with DdnsIP and DdnsPort.
                // Neither download outcome changes nResult.
                if (false == CynoNia.Model.Http.HttpWebSockHelper.RequestToFile(bIsNVRChanFirmware, ref sDownPath, ref sDevSysRestoreFile, false))
                {
                    //广域网下载
                    string sDDNSDevIP = objDevInfoInDb.DdnsIP;
                    if (false == CynoNia.Model.WinApi.StringHelper.IsEmptyOrSpace(ref sDDNSDevIP))
                    {
                        sDownPath = String.Format("{0}{1}:{2}{3}", "http://", objDevInfoInDb.DdnsIP, objDevInfoInDb.DdnsPort, sBackupFile);
                        CynoNia.Model.Http.HttpWebSockHelper.RequestToFile(bIsNVRChanFirmware, ref sDownPath, ref sDevSysRestoreFile, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        public static int HandleGetAutoReboot(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.NVRAutoRebootInfos objAutoRebootInfos)
        {
            // Reads the NVR maintenance schedule with IVY_CTRL_MSG_GET_MAINTAIN_CONFIG into
            // objAutoRebootInfos.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objAutoRebootInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sRespParam = "";
                byte[] arrSetParams;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrSetParams);
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_MAINTAIN_CONFIG;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
                // date, hour, minute and second are each copied only when present, through
                // Convert.ToInt32, so missing keys keep the caller's values. A value that cannot
                // convert throws into the catch and leaves the later fields unread.
                if (null != objResJsonResults.date)
                {
                    objAutoRebootInfos.date = Convert.ToInt32(objResJsonResults.date);
                }
                if (null != objResJsonResults.hour)
                {
                    objAutoRebootInfos.hour = Convert.ToInt32(objResJsonResults.hour);
                }
                if (null != objResJsonResults.minute)
                {
                    objAutoRebootInfos.minute = Convert.ToInt32(objResJsonResults.minute);
                }
                if (null != objResJsonResults.second)
                {
                    objAutoRebootInfos.second = Convert.ToInt32(objResJsonResults.second);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        public static int HandleSetAutoReboot(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.NVRAutoRebootInfos objAutoRebootInfos)
        {
            // Writes objAutoRebootInfos back with IVY_CTRL_MSG_SET_MAINTAIN_CONFIG. The whole
            // struct is serialized with Newtonsoft and sent as it is, with no per-field checks
            // here.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objAutoRebootInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sRespParam = "";
                string sAutoRebootInfos = Newtonsoft.Json.JsonConvert.SerializeObject(objAutoRebootInfos);
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sAutoRebootInfos);
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_MAINTAIN_CONFIG;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //IVY帐户信息
        public static int HandleGetIVYIPCAccounts(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, 
            ref List<CynoNia.Defines.DeviceDefines.DevUserAccounts> listUserAccounts)
        {
            // Reads accounts with IVY_CTRL_MSG_GET_ACCOUNTS_INFORMATION and appends one
            // DevUserAccounts per usable entry to listUserAccounts. It also records the privilege
            // of the entry matching the database login user on the shared DevFlagsFromVMS. The
            // list is appended to, not cleared, so existing entries remain.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, listUserAccounts))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ACCOUNTS_INFORMATION;
                string sRespParam = "";
                byte[] arrSetParams;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrSetParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
                // A null list or a reply without accounts ends the method with the command result
                // and adds nothing.
                if (null == listUserAccounts)
                {
                    return nResult;
                }
                if (null == objResJsonResults.accounts)
                {
                    return nResult;
                }
                Newtonsoft.Json.Linq.JArray objJjsonArray = null;//解析返回的json参数
                // ParseDynamicToJArray converts the dynamic accounts value into a JArray; if it
                // reports failure the list stays unchanged.
                if (false == CynoNia.Model.WinApi.StringHelper.ParseDynamicToJArray(objResJsonResults.accounts, out objJjsonArray))
                {
                    return nResult;
                }

                //对于IVY设备,需要首先比对当前登录的账户是哪个权限；
                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                // The database record supplies the login user name and the flags object receives
                // the matched privilege. If either is missing, the method returns before any entry
                // is read.
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb))
                {
                    return nResult;
                }
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                {
                    return nResult;
                }

                // These working variables live outside the loop and are reused from one entry to
                // the next.
                int nPrivilege = 0, nNumber = 0;
                string sUser = "", sPassword = "";//纯用户名,纯密码,格式;
                byte[] arrBaseName = null, arrBasePassword = null;
                string sLoginedUser = objDevInfoInDb.User;
                CynoNia.Defines.DeviceDefines.DevUserAccounts objUserAccounts;
                // Each entry has its own try/catch, so a malformed entry is logged through
                // ExceptionParser and skipped while later entries are still processed.
                for (int i = 0; i < objJjsonArray.Count; ++i)
                {
                    try
                    {
                        // name and password are Base64 text. They are decoded to bytes here and
                        // turned into strings with Encoding.Default further down.
                        if (null != objJjsonArray[i]["name"])
                        {
                            arrBaseName = CynoNia.Model.WinApi.StringHelper.FromBase64String(objJjsonArray[i]["name"].ToString());
                        }
                        if (null != objJjsonArray[i]["password"])
                        {
                            arrBasePassword = CynoNia.Model.WinApi.StringHelper.FromBase64String(objJjsonArray[i]["password"].ToString());
                        }
                        if (null != objJjsonArray[i]["enable"])//1账户使能
                        {
                            int nEnable = (int)objJjsonArray[i]["enable"];
                        }
                        if (null != objJjsonArray[i]["privilege"])//1:Root;2:Admin;5:Visitor 
                        {
                            nPrivilege = (int)objJjsonArray[i]["privilege"];
                        }
                        // An entry whose decoded name is empty, as bytes or as text, is skipped
                        // and does not use up a Number.
                        if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref arrBaseName))
                        {
                            continue;
                        }
                        sUser = System.Text.Encoding.Default.GetString(arrBaseName);
                        sPassword = System.Text.Encoding.Default.GetString(arrBasePassword);

                        if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sUser))
                        {
                            continue;
                        }
                        //比对: 
                        if (true == CynoNia.Model.WinApi.StringHelper.Compare(sUser, sLoginedUser, true))
                        {
                            // The raw privilege number is cast to PrivilegeIndexValue. If several
                            // entries match the login user, the last one processed wins.
                            objDevFlagsFromVMS._nLoginedPrivilege = (CynoNia.SDK.PrivilegeIndexValue)nPrivilege;
                        }

                        // Number counts only the entries actually added, starting at 1, so skipped
                        // entries leave no gaps.
                        ++nNumber;
                        objUserAccounts = new CynoNia.Defines.DeviceDefines.DevUserAccounts()
                        {
                            Number = nNumber,
                            Privilege = nPrivilege,
                            DevAccount = sUser,
                            DevPassword = sPassword,
                        };
                        listUserAccounts.Add(objUserAccounts);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        //IPC帐户信息
        public static int HandleGetIPCAccounts(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams,
            ref List<CynoNia.Defines.DeviceDefines.DevUserAccounts> listUserAccounts)
        {
            // Reads the user list with IVY_CTRL_MSG_GET_USER_LIST. Each element of user is a
            // Base64 string that decodes, as UTF-8, to name+privilege. The privilege of the entry
            // matching the database login user is stored on the shared flags object.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, listUserAccounts))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_USER_LIST;
                string sRespParam = "";
                byte[] arrSetParams;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrSetParams);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
                if (null == listUserAccounts)
                {
                    return nResult;
                }
                // A null list or a reply without user ends the method with the command result and
                // no entries added.
                if (null == objResJsonResults.user)
                {
                    return nResult;
                }
                //对于IVY设备,需要首先比对当前登录的账户是哪个权限；
                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb))
                {
                    return nResult;
                }
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                {
                    return nResult;
                }

                int nNumber = 0, nPrivilege = 0;
                string sUser = "", sPassword = "";
                byte[] arrBaseUserPrivilege = null;
                string sLoginedUser = objDevInfoInDb.User;
                Newtonsoft.Json.Linq.JArray objJjsonArray = null;//解析返回的json参数
                CynoNia.Defines.DeviceDefines.DevUserAccounts objUserAccounts;//:admin+2#guest+5
                if (false == CynoNia.Model.WinApi.StringHelper.ParseDynamicToJArray(objResJsonResults.user, out objJjsonArray))
                {
                    return nResult;
                }

                for (int i = 0; i < objJjsonArray.Count; ++i)
                {
                    try
                    {
                        // A decoded value of admin+2 splits into admin and 2, so sUser is admin
                        // and nPrivilege is 2. A value without + is skipped, and a non-numeric
                        // privilege throws into the per-entry catch.
                        arrBaseUserPrivilege = CynoNia.Model.WinApi.StringHelper.FromBase64String(objJjsonArray[i].ToString());
                        string sUserBaseInfo = Encoding.UTF8.GetString(arrBaseUserPrivilege);
                        if (sUserBaseInfo.Contains("+"))
                        {
                            string[] arrUserPrivilege = sUserBaseInfo.Split('+');
                            if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref arrUserPrivilege))
                            {
                                continue;
                            }
                            sUser = arrUserPrivilege[0];
                            // Only the first two parts are used. With a trailing +, as in admin+,
                            // the second part is empty and Convert.ToInt32 throws.
                            if (arrUserPrivilege.Length > 1)
                            {
                                nPrivilege = Convert.ToInt32(arrUserPrivilege[1]);
                            }
                        }
                        else continue;

                        //比对: 
                        if (true == CynoNia.Model.WinApi.StringHelper.Compare(sUser, sLoginedUser, true))
                        {
                            objDevFlagsFromVMS._nLoginedPrivilege = (CynoNia.SDK.PrivilegeIndexValue)nPrivilege;
                        }
                        // Entries are numbered from 1 in the order they are added.
                        ++nNumber;
                        objUserAccounts = new CynoNia.Defines.DeviceDefines.DevUserAccounts()
                        {
                            Number = nNumber,
                            Privilege = nPrivilege,
                            DevAccount = sUser,
                            DevPassword = sPassword,
                        };
                        listUserAccounts.Add(objUserAccounts);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        public static int HandleGetNVRAccounts(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, 
            ref CynoNia.Defines.DeviceDefines.NVRAccountInfoss objNVRAccounts)
        {
            // Reads NVR accounts with the same accounts command as HandleGetIVYIPCAccounts. It
            // deserializes the whole reply into NVRAccountInfoss, which replaces the caller's
            // objNVRAccounts, then decodes each name and password in place with UTF-8.
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objNVRAccounts))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                //对于IVY设备,需要首先比对当前登录的账户是哪个权限；
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Flags and database record are looked up before the command is sent. If either is
                // missing, the method returns the incoming nResult without contacting the device.
                if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                {
                    return nResult;
                }
                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb))
                {
                    return nResult;
                }
                string sRespParam = "";
                byte[] arrSetParams;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrSetParams);
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ACCOUNTS_INFORMATION;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
                // If the deserialized object or its accounts list is null, the foreach throws and
                // the outer catch handles it, after objNVRAccounts has already been replaced.
                objNVRAccounts = Newtonsoft.Json.JsonConvert.DeserializeObject<CynoNia.Defines.DeviceDefines.NVRAccountInfoss>(sRespParam);
                string sLoginedUser = objDevInfoInDb.User;
                foreach (var ele in objNVRAccounts.accounts)
                {
                    try
                    {
                        // Decoding overwrites ele.name and ele.password, so after this loop the
                        // caller holds plain text, which HandleSetAccounts Base64-encodes again
                        // before sending.
                        ele.name = System.Text.Encoding.UTF8.GetString(CynoNia.Model.WinApi.StringHelper.FromBase64String(ele.name.ToString()));
                        ele.password = System.Text.Encoding.UTF8.GetString(CynoNia.Model.WinApi.StringHelper.FromBase64String(ele.password.ToString()));
                        //比对：
                        if (true == CynoNia.Model.WinApi.StringHelper.Compare(ele.name, sLoginedUser, true))
                        {
                            // A matching name sets the shared login privilege from ele.privilege.
                            // A decode failure in one entry is logged and leaves that entry's
                            // remaining fields as received.
                            objDevFlagsFromVMS._nLoginedPrivilege = (CynoNia.SDK.PrivilegeIndexValue)ele.privilege;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        
        /// <summary>
        /// Writes the full account list back to the device with IVY_CTRL_MSG_SET_ACCOUNTS_INFORMATION.
        /// </summary>
        public static int HandleSetAccounts(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, 
            ref CynoNia.Defines.DeviceDefines.NVRAccountInfoss objNVRAccounts)
        {
            try
            {
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, objNVRAccounts))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // A fresh NVRAccountInfoss is built, so the caller's plain-text list is left
                // unchanged while the copy sent to the device holds Base64 fields.
                CynoNia.Defines.DeviceDefines.NVRAccountInfoss objNVRRevAccounts = new CynoNia.Defines.DeviceDefines.NVRAccountInfoss();
                foreach (var ele in objNVRAccounts.accounts)
                {
                    // An entry that throws, for example because its name or password is null, is
                    // logged and left out of the list sent to the device.
                    try
                    {
                        CynoNia.Defines.DeviceDefines.NVRAccountInfos objNVRRevAccountInfos = new CynoNia.Defines.DeviceDefines.NVRAccountInfos();
                        byte[] arrBaseAccount = null;
                        // Name and password are turned into bytes with Encoding.Default and then
                        // Base64 encoded; privilege is copied as is.
                        arrBaseAccount = System.Text.Encoding.Default.GetBytes(ele.name);
                        objNVRRevAccountInfos.name = CynoNia.Model.WinApi.StringHelper.ToBase64String(arrBaseAccount);
                        arrBaseAccount = System.Text.Encoding.Default.GetBytes(ele.password);
                        objNVRRevAccountInfos.password = CynoNia.Model.WinApi.StringHelper.ToBase64String(arrBaseAccount);
                        objNVRRevAccountInfos.privilege = ele.privilege;
                        string sName = ele.name;
                        // An account with an empty name is sent disabled: enable becomes 0
                        // whatever the caller set, while a named account keeps its own enable
                        // value.
                        objNVRRevAccountInfos.enable = (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sName)) ? 0 : ele.enable;
                        objNVRRevAccounts.accounts.Add(objNVRRevAccountInfos);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

                string sRespParam = "";
                // The full rebuilt list, including any disabled blank entries, is sent in a single
                // command with the standard timeout.
                string sAccounts = Newtonsoft.Json.JsonConvert.SerializeObject(objNVRRevAccounts);
                byte[] arrSetParams = System.Text.Encoding.Default.GetBytes(sAccounts);
                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ACCOUNTS_INFORMATION;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmd, arrSetParams, ref sRespParam, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
                dynamic objResJsonResults;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespParam, ref nResult, out objResJsonResults);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
    }
}

/*
 * Handles the record setup pages for one device: each public handler checks the view params,
 * builds a JSON body, sends it through SendJsonCmd and, for reads, turns the reply text into the
 * page's model. SendJsonCmd encodes the body, sends it under the given command id and lets
 * ParseCmdRespToResult fold the reply's status into nResult, so a handler stops as soon as the
 * returned code is non-zero and leaves the page model unchanged. Read requests share one
 * channel/model body from GetChanJson. The camera record-plan handlers reuse the NVR schedule
 * handlers, converting between RecordScheculeInfos and NVRScheduleRecord, and the cloud
 * authorization handler ends with a fresh config read. Every handler both writes nResult through
 * its ref and returns it, so the two always agree.
 */
using System;
using System.Text;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Defines;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// Static handlers for the record setup pages (storage path, schedule, alarm pre-record, cloud
    /// storage, NVR schedule and smart record). Each sends one JSON command of the record range to
    /// the device and folds the reply into nResult; 0 is success. Exceptions are logged, not thrown.
    /// </summary>
    public class DevSetRecordBusiness
    {
        #region 公共
        /// <summary>
        /// Sends one JSON body and parses the reply; the reply text is kept for the caller.
        /// </summary>
        private static int SendJsonCmd(in SetupViewDevParams objDevParams, ALVOVIA_COMMAND_ID nCmd, string sJson, ref int nResult, out string sResp)
        {
            // On an exception sResp stays empty and nResult keeps whatever it held before.
            sResp = string.Empty;
            try
            {
                // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on
                // .NET Core, so non-ASCII text such as an FTP address is encoded according to the
                // runtime.
                byte[] szCommand = Encoding.Default.GetBytes(sJson);
                // The send status is stored first; the reply parse that follows can still replace
                // it, so the returned code reflects both the transport and the device's answer.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, (uint)nCmd, szCommand, out sResp);
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// The channel/model body of a read command.
        /// </summary>
        private static string GetChanJson(in SetupViewDevParams objDevParams)
        {
            // The operated channel is cast to uint for the command body; the helper's out value is
            // not used.
            return DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out _);
        }
        #endregion

        #region 录像路径
        /// <summary>
        /// Reads where the device stores its recordings (RECORD_STORE_LOCATION_PATH value).
        /// The reply field name "location" is assumed; it is not given by any model class here.
        /// </summary>
        public static int HandleGetRecordPath(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref int nRecordStoragePath)
        {
            try
            {
                // A failed params check sends nothing and returns the bad-params code.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // A non-zero code returns before any parsing, so nRecordStoragePath keeps its
                // value.
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_RECORD_STORE_LOCATION, GetChanJson(in objDevParams), ref nResult, out string sResp) != 0)
                {
                    return nResult;
                }
                // A reply that is not a JSON object throws here and is logged, and
                // nRecordStoragePath keeps its value.
                JObject objResp = JObject.Parse(sResp);
                // A reply without the field leaves nRecordStoragePath as the caller passed it.
                if (objResp["location"] != null)
                {
                    nRecordStoragePath = objResp.Value<int>("location");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Sets where the device stores its recordings; for the FTP location the FTP address is
        /// sent as the record path as well. Field names "location" and "path" are assumed.
        /// </summary>
        public static int HandleSetRecordPathInfos(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, int nStoragePath, string sFtpAddress)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // Body holds only the operated channel and the chosen location value.
                JObject objBody = new JObject { ["channel"] = objDevParams._nOperateChannel, ["location"] = nStoragePath };
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_RECORD_STORE_LOCATION, objBody.ToString(Formatting.None), ref nResult, out _) != 0)
                {
                    return nResult;
                }
                // The path command is sent only after the location command succeeded, and only for
                // FTP with a non-empty address; its result then replaces nResult, so the returned
                // code is that of the path command.
                if (nStoragePath == (int)RECORD_STORE_LOCATION_PATH.FTP && !string.IsNullOrEmpty(sFtpAddress))
                {
                    JObject objPath = new JObject { ["channel"] = objDevParams._nOperateChannel, ["path"] = sFtpAddress };
                    SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DROPBOX_SET_RECORD_PATH, objPath.ToString(Formatting.None), ref nResult, out _);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion

        #region 录像计划
        /// <summary>
        /// Reads the weekly record plan into the camera page's model: isEnable and the seven-day
        /// schedule, in the same JSON as the NVR schedule.
        /// </summary>
        public static int HandleGetRecordScheduleInfos(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref RecordScheculeInfos objRecordScheculeInfos)
        {
            try
            {
                // A fresh model is read into and only copied over on success, so a failed read
                // leaves the page's model as it was.
                NVRScheduleRecord objSchedule = new NVRScheduleRecord();
                // With a null target the read is still sent and its code returned, but nothing is
                // copied.
                if (HandleGetNVRScheduleRecord(ref nResult, ref sNotification, ref objDevParams, ref objSchedule) != 0 || objRecordScheculeInfos == null)
                {
                    return nResult;
                }
                // Only isEnable 1 means enabled; any other value reads as disabled.
                objRecordScheculeInfos._bIsEnableRecordSchedule = objSchedule.isEnable == 1;
                // Copies the shorter of the two lengths; e.g. a 7-slot array and a 5-entry reply
                // fill slots 0 to 4 and leave slots 5 and 6 as they were.
                for (int i = 0; i < objRecordScheculeInfos._szRecordScheduleTime.Length && i < objSchedule.schedule.Count; i++)
                {
                    objRecordScheculeInfos._szRecordScheduleTime[i] = objSchedule.schedule[i];
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the weekly record plan of the camera page (isEnable and the seven-day schedule).
        /// </summary>
        public static int HandleSetRecordScheduleInfos(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref RecordScheculeInfos objRecordScheculeInfos)
        {
            try
            {
                // A null model sends nothing and returns the bad-params code.
                if (objRecordScheculeInfos == null)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // Channel is 0 when the params are null; when _szRecordScheduleTimeUI is null, the
                // grid last read into _szRecordScheduleTime is written back unchanged.
                NVRScheduleRecord objSchedule = new NVRScheduleRecord
                {
                    channel = objDevParams?._nOperateChannel ?? 0,
                    isEnable = objRecordScheculeInfos._bIsEnableRecordSchedule ? 1 : 0,
                };
                // The views put the week grid to save in _szRecordScheduleTimeUI.
                objSchedule.schedule.AddRange(objRecordScheculeInfos._szRecordScheduleTimeUI ?? objRecordScheculeInfos._szRecordScheduleTime);
                // Params and model are checked in HandleSetScheduleRecord, and its code becomes
                // this method's result.
                HandleSetScheduleRecord(ref nResult, ref sNotification, ref objDevParams, ref objSchedule);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the schedule record of the operated channel.
        /// </summary>
        public static int HandleGetNVRScheduleRecord(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref NVRScheduleRecord objScheduleRecord)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SCHEDULE_RECORD_CONFIG, GetChanJson(in objDevParams), ref nResult, out string sResp) != 0)
                {
                    return nResult;
                }
                // A reply that deserializes to null, such as the literal null, keeps the caller's
                // object; members are matched by Json.NET property names.
                objScheduleRecord = JsonConvert.DeserializeObject<NVRScheduleRecord>(sResp) ?? objScheduleRecord;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the schedule record of a channel.
        /// </summary>
        public static int HandleSetScheduleRecord(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref NVRScheduleRecord objScheduleRecord)
        {
            try
            {
                // The model goes into the params check as well, so the check covers both before
                // anything is sent.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objScheduleRecord))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // The whole model is serialized with Json.NET's default settings, so every public
                // member is sent, null ones included.
                SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SCHEDULE_RECORD_CONFIG, JsonConvert.SerializeObject(objScheduleRecord), ref nResult, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the extended record settings of the operated channel (sync, audio, pre-record,
        /// time-lapse and schedule).
        /// </summary>
        public static int HandleGetNVRScheduleRecordEx(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref NVRScheduleRecordEx objScheduleRecordEx)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_RECORD_INFO, GetChanJson(in objDevParams), ref nResult, out string sResp) != 0)
                {
                    return nResult;
                }
                // As in the plain read, a null deserialization keeps the caller's object.
                objScheduleRecordEx = JsonConvert.DeserializeObject<NVRScheduleRecordEx>(sResp) ?? objScheduleRecordEx;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the extended record settings of a channel.
        /// </summary>
        public static int HandleSetScheduleRecordEx(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref NVRScheduleRecordEx objScheduleRecordEx)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objScheduleRecordEx))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // Same as the plain schedule write, but under the extended record command and with
                // the extended model.
                SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_RECORD_INFO, JsonConvert.SerializeObject(objScheduleRecordEx), ref nResult, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion

        #region 报警录像
        /// <summary>
        /// Reads the alarm pre-record settings (the alarm time config: isEnablePreRecord,
        /// preRecordSecs, recordSecs).
        /// </summary>
        public static int HandleGetAlarmRecordInfos(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref RecordPrerecords objRecordPrerecords)
        {
            try
            {
                // The model is checked as well because values are copied into it rather than
                // replacing it.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objRecordPrerecords))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ALARM_TIME_CONFIG, GetChanJson(in objDevParams), ref nResult, out string sResp) != 0)
                {
                    return nResult;
                }
                // The reply goes into a separate config object and only the three values are
                // copied; a null result leaves the model unchanged.
                PIRAlarmTimeConfig objConfig = JsonConvert.DeserializeObject<PIRAlarmTimeConfig>(sResp);
                if (objConfig != null)
                {
                    // Only 1 means enabled; any other value reads as disabled.
                    objRecordPrerecords._bIsEnablePreRecord = objConfig.isEnablePreRecord == 1;
                    objRecordPrerecords._nPrerecordSeconds = objConfig.preRecordSecs;
                    objRecordPrerecords._nRecordSeconds = objConfig.recordSecs;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the alarm pre-record settings.
        /// </summary>
        public static int HandleSetAlarmRecordInfos(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref RecordPrerecords objRecordPrerecords)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objRecordPrerecords))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // Built from the operated channel and the page values, with the flag sent as 1 or
                // 0.
                PIRAlarmTimeConfig objConfig = new PIRAlarmTimeConfig
                {
                    channel = objDevParams._nOperateChannel,
                    isEnablePreRecord = objRecordPrerecords._bIsEnablePreRecord ? 1 : 0,
                    preRecordSecs = objRecordPrerecords._nPrerecordSeconds,
                    recordSecs = objRecordPrerecords._nRecordSeconds,
                };
                SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ALARM_TIME_CONFIG, JsonConvert.SerializeObject(objConfig), ref nResult, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion

        #region 云存储
        /// <summary>
        /// Reads the cloud storage config of the device.
        /// </summary>
        public static int HandleGetCloudCfgs(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref CloudServerConfigs objCloudServerConfigs)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DROPBOX_GET_CLOUD_CONFIG, GetChanJson(in objDevParams), ref nResult, out string sResp) != 0)
                {
                    return nResult;
                }
                // A null deserialization keeps the caller's config.
                objCloudServerConfigs = JsonConvert.DeserializeObject<CloudServerConfigs>(sResp) ?? objCloudServerConfigs;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the cloud storage config; the client-side extra (network type) is not sent.
        /// </summary>
        public static int HandleSetCloudCfgs(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref CloudServerConfigs objCloudServerConfigs, ref CloudServerCfgEx objCloudServerCfgEx)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objCloudServerConfigs))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // Only objCloudServerConfigs is serialized and sent.
                SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DROPBOX_SET_CLOUD_CONFIG, JsonConvert.SerializeObject(objCloudServerConfigs), ref nResult, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Hands the authorization code the user entered to the device, which exchanges it for the
        /// cloud token; the config is then read again so the page shows the new state.
        /// </summary>
        public static int HandleAcceptCloudSrvAuth(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref CloudServerConfigs objCloudServerConfigs, ref CloudServerCfgEx objCloudServerCfgEx)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objCloudServerConfigs))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // The whole config, with the entered code, is sent as the token request; a
                // non-zero code stops before the re-read.
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DROPBOX_GET_CLOUD_TOKEN, JsonConvert.SerializeObject(objCloudServerConfigs), ref nResult, out _) != 0)
                {
                    return nResult;
                }
                // The re-read replaces objCloudServerConfigs through the ref with the device's
                // copy, and its code becomes the returned result.
                HandleGetCloudCfgs(ref nResult, ref sNotification, ref objDevParams, ref objCloudServerConfigs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion

        #region 智能录像
        /// <summary>
        /// Reads whether smart record is on for the operated channel.
        /// </summary>
        public static int HandleGetIntelligetRecord(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref JsonChanEnable objJsonChanEnable)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                if (SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_INTELLIGET_RECORD, GetChanJson(in objDevParams), ref nResult, out string sResp) != 0)
                {
                    return nResult;
                }
                // A null deserialization keeps the caller's object.
                objJsonChanEnable = JsonConvert.DeserializeObject<JsonChanEnable>(sResp) ?? objJsonChanEnable;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }

        /// <summary>
        /// Turns smart record on or off for the operated channel.
        /// </summary>
        public static int HandleSetIntelligetRecord(ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams, ref JsonChanEnable objJsonChanEnable)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objJsonChanEnable))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // Only the model's enable value and the operated channel go into the body; its
                // other members are not sent.
                string sJson = DevSetBusinessHelper.GetJsonChanEnableCmd(objJsonChanEnable.enable, (uint)objDevParams._nOperateChannel, out _);
                SendJsonCmd(in objDevParams, ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_INTELLIGET_RECORD, sJson, ref nResult, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion
    }
}

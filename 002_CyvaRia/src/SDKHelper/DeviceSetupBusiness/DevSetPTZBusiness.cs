/*
 * Sends pan-tilt-zoom (PTZ) and cruise commands to a camera or an NVR channel as JSON text, and
 * reads values back from the device's JSON replies. Each command method follows the same sequence:
 * a CheckViewModule gate, building the JSON text with a cmd id from IVY_PTZ_CMD, an optional
 * rewrite for NVR channels, encoding, sending through DeviceCmdManager.SetDevCommand with a fixed
 * timeout, and parsing the reply. The status travels back both through the ref nResult and as the
 * return value, while the getters also fill out parameters that default to 0, false or null. The
 * class keeps no state, but SetPTZCruiseMapCommand sends two commands in a fixed order.
 */
using System;
using System.Collections.ObjectModel;

using CynoNia.SDK;
using System.Text;
using System.Windows;
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using Newtonsoft.Json.Linq;
using Renderer.Core;
using Renderer;
using PTZPointInfo = CynoNia.Defines.DeviceDefines.PTZPointInfo;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// Holds only static helpers, so callers never need an instance; the empty public constructor
    /// at the end is its only instance member.
    /// </summary>
    public class DevSetPTZBusiness
    {

        #region PTZ 操作

        /// <summary>
        /// Starts a device self-test and returns the device's status code, which is also written to
        /// nResult.
        /// </summary>
        public static int SetPTZSelfTest(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams)
        {
            try
            {
                // When the view module check fails, nothing is sent and the fixed code 267386882
                // is returned through nResult and the return value.
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                // The minutes field is always sent as 0 here, so the text becomes
                // {"cmd":<IVY_CUSTOM_SELFTEST value>,"minutes":0}.
                int nMinutes = 0;

                // This is the default command id; the NVR branch below may replace it through its
                // out parameter.
                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";
                string sSetPTZCommand = "";

                sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_CUSTOM_SELFTEST).ToString() + ",";
                sSetPTZCommand = sSetPTZCommand + "\"minutes\":" + nMinutes.ToString() + "}";

                // When the target is an NVR channel rather than a directly operated IPC, and the
                // channel check passes, GetJsonNVRChanCGICmd may rewrite the JSON text through ref
                // and output a different command id, so both values must come from that call
                // before sending.
                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                // Encoding.Default turns the text into bytes with the platform's default encoding,
                // and those bytes are what the device receives.
                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                // The transport status becomes nResult and the raw reply text lands in sResp; the
                // timeout comes from SetDevCommandTimeOut.COMMAND_TIMEOUT_MS.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                // The reply parse can overwrite nResult from the reply contents; the parsed object
                // is not used by this setter.
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

            }
            catch (Exception exc)
            {
                // The exception is handed to ExceptionParser and nResult keeps its last value, so
                // a throw before the send returns whatever value the caller passed in.
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }

        /// <summary>
        /// This method reads and parses the reply itself instead of calling ParseCmdRespToResult.
        /// It applies the same NVR channel rewrite as the other methods before sending.
        /// </summary>
        public static int GetPresetPointListInfos(string sSelectedPointName, ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, out JArray objRespArray)
        {
            // Cleared first so that every early return hands back a null array.
            objRespArray = null;
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";
                dynamic objConfigResp = null;
                // The query carries only the cmd field, for example
                // {"cmd":<IVY_GET_PRESET_PTINT_INFO value>}.
                string sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_GET_PRESET_PTINT_INFO).ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                // The reply is parsed only when the send reported 0 and text came back; an empty
                // reply with status 0 skips this block and leaves objConfigResp null.
                if (nResult == 0 && sResp.Length > 0)
                {
                    // For a JSON object, DeserializeObject<object> yields a JObject, so dynamic
                    // member reads give a JToken, or null when the member is absent.
                    objConfigResp = Newtonsoft.Json.JsonConvert.DeserializeObject<object>(sResp);
                    if (objConfigResp == null)
                    {
                        // A reply that deserializes to null, such as the literal null, is turned
                        // into status 1.
                        nResult = 1;
                    }
                    else
                    {
                        // A ret member overrides the send status, so {"ret":5} yields 5; without
                        // ret the status stays at the value the send returned.
                        if (objConfigResp.ret != null)
                        {
                            nResult = (int)objConfigResp.ret;
                        }
                    }
                }

                // Stops whenever the status is nonzero or no point member exists; for example
                // {"ret":0} returns 0 with objRespArray still null.
                if (nResult != 0 || objConfigResp == null || objConfigResp.point == null)
                {
                    return nResult;
                }

                // ParseDynamicToJArray fills objRespArray from the point member; when it reports
                // failure the same nResult is returned, so callers should check the array as well
                // as the status.
                if (StringHelper.ParseDynamicToJArray(objConfigResp.point, out objRespArray) == false)
                {
                    return nResult;
                }

            }
            catch (Exception exc)
            {
                // As in the other methods, nResult keeps its last value after an exception.
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;
        }

        /// <summary>
        /// Builds the choice list for guard preset points: a "None" entry followed by the given
        /// preset points, in their original order.
        /// </summary>
        public static void CopyPresetPointListToPTZGuardSource(in ObservableCollection<PTZPointInfo> dicPTZPointList,
            ref ObservableCollection<PTZPointInfo> dicGuardPresetPoints)
        {
            try
            {
                // An existing collection is cleared and refilled rather than replaced, so any
                // observer bound to that same ObservableCollection instance receives the change
                // notifications.
                if (dicGuardPresetPoints == null)
                {
                    dicGuardPresetPoints = new ObservableCollection<PTZPointInfo>();
                }
                else
                {
                    dicGuardPresetPoints.Clear();
                }

                // The first entry is a marker with index -1, the name "None" and time 0, so the
                // list is never empty even when the source has no points.
                PTZPointInfo objPTzPoint = new PTZPointInfo();
                objPTzPoint.PTZPointIndex = -1;
                objPTzPoint.PTZPointName = "None";
                objPTzPoint.PTZPointNameInSDK = "None";
                objPTzPoint.PTZPointTime = 0;

                dicGuardPresetPoints.Add(objPTzPoint);


                // Items are added by reference, not copied; a null source throws inside the loop,
                // the catch handles it, and the target is left holding only the "None" entry.
                foreach (PTZPointInfo var in dicPTZPointList)
                {
                    dicGuardPresetPoints.Add(var);
                }

            }
            catch (Exception exc)
            {
                // After an exception the target collection keeps whatever had been added before
                // the throw.
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }


        }




        /// <summary>
        /// 设置巡航轮播时间
        /// </summary>
        public static int SetCruiseLoopTime(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, int nLoopCruiseTimeIndex)
        {
            // Sets the cruise loop time; the same gate, NVR rewrite, send and parse sequence as
            // SetPTZSelfTest applies.
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";

                string sSetPTZCommand = "";

                // The index is written unchecked as a JSON number; for example 3 gives
                // {"cmd":<IVY_CRUISE_SET_LOOP_TIME value>,"time":3}.
                sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_CRUISE_SET_LOOP_TIME).ToString() + ",";
                sSetPTZCommand = sSetPTZCommand + "\"time\":" + nLoopCruiseTimeIndex.ToString() + "}";


                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                // nResult ends as the status that the reply parse leaves behind.
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }

        /// <summary>
        /// 巡航轮播自定义时间
        /// </summary>
        public static int SetCruiseLoopCustomTime(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, int nCustomTime)
        {
            // Sets a custom cruise loop time and always switches it on in the same command.
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";
                string sSetPTZCommand = "";

                sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_CRUISE_CUSTOM_TIME).ToString() + ",";
                // isEnable is always sent as 1; there is no path here that disables the custom
                // time.
                sSetPTZCommand = sSetPTZCommand + "\"isEnable\":1,";
                // For nCustomTime 45 the full text is {"cmd":<value>,"isEnable":1,"time":45}.
                sSetPTZCommand = sSetPTZCommand + "\"time\":" + nCustomTime.ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }
                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }

        /// <summary>
        /// 设置巡航次数
        /// </summary>
        public static int SetCruiseLoopCount(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, int nCruiseLoopCount)
        {
            // Sets how many times the cruise loop repeats, following the shared send sequence.
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";

                string sSetPTZCommand = "";

                sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_CRUISE_LOOP_COUNT).ToString() + ",";
                // The count is sent as given, with no range check, for example "count":2.
                sSetPTZCommand = sSetPTZCommand + "\"count\":" + nCruiseLoopCount.ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }
                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }

        /// <summary>
        /// 设置巡航方式
        /// </summary>
        public static int SetCruiseCtrlMode(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, int nCruiseCtrlMode)
        {
            // Sets the cruise control mode through the shared send sequence.
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";

                string sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_CRUISE_CTRL_MODE).ToString() + ",";
                // The mode integer goes into the JSON unchanged, so the caller must pass a value
                // the device accepts.
                sSetPTZCommand = sSetPTZCommand + "\"mode\":" + nCruiseCtrlMode.ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }

        /// <summary>
        /// Reads the cruise control mode from the device into nCruiseCtrlMode.
        /// </summary>
        public static int GetCruiseCtrlMode(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, out int nCruiseCtrlMode)
        {
            // Defaults to 0, which callers see whenever the gate fails, the send fails or the
            // reply has no mode member.
            nCruiseCtrlMode = 0;

            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";
                string sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_GET_CRUISE_CTRL_MODE).ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }
                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

                // Dynamic access reads reply members by name; if the parsed object is null, this
                // access throws a runtime binder exception, which the catch handles while nResult
                // stays as the parse left it.
                dynamic objResp = objConfigResp;
                if (objResp.mode != null)
                {
                    // A reply such as {"mode":2} yields 2 through the explicit conversion to int.
                    nCruiseCtrlMode = (int)(objResp.mode);
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }
        /// <summary>
        /// 获取巡航轮播时间 
        /// </summary>
        public static int GetCruiseLoopTime(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, out int nCruiseLoopTimeIndex)
        {
            // Defaults to 0 for every failure path, and also when the reply has no time member.
            nCruiseLoopTimeIndex = 0;

            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";
                string sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_GET_CRUISE_LOOP_TIME).ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

                dynamic objResp = objConfigResp;
                // Only a present time member replaces the default, so a reply without it still
                // returns status 0 with an index of 0.
                if (objResp.time != null)
                {
                    nCruiseLoopTimeIndex = (int)(objResp.time);
                }


            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }


            return nResult;

        }

        /// <summary>
        /// Reads both the enable flag and the custom cruise loop time from a single reply.
        /// </summary>
        public static int GetCruiseLoopCustomTime(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams,
            out bool bIsCustomTimeEnable, out int nCruiseLoopCustomTime)
        {
            // Both out values get defaults first, so early returns and failed parses yield false
            // and 0.
            bIsCustomTimeEnable = false;
            nCruiseLoopCustomTime = 0;
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";
                string sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_GET_CRUISE_CUSTOM_TIME).ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

                dynamic objResp = objConfigResp;
                // The two members are read independently, so a reply holding only one of them sets
                // just that value.
                if (objResp.isEnable != null)
                {
                    // The flag is converted from the reply token with an explicit cast to bool.
                    bIsCustomTimeEnable = (bool)(objResp.isEnable);
                }

                if (objResp.time != null)
                {
                    // For example, {"isEnable":1,"time":30} yields a time of 30.
                    nCruiseLoopCustomTime = (int)(objResp.time);
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }

        /// <summary>
        ///  获取巡航轮播次数
        /// </summary>
        public static int GetCruiseLoopCount(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, out int nCruiseLoopCount)
        {
            // Defaults to 0, which callers see on failure or when the count member is missing.
            nCruiseLoopCount = 0;

            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";
                string sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_CRUISE_GET_LOOP_COUNT).ToString() + "}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }

                // A reply such as {"count":4} yields 4; a reply without count leaves 0.
                dynamic objResp = objConfigResp;
                if (objResp.count != null)
                {
                    nCruiseLoopCount = (int)(objResp.count);
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;

        }

        /// <summary>
        ///  设置PTZ摄像云台向上移动，向下移动，向左移动，向右移动，放大，缩小，停止; 
        /// </summary>
        public static int HandlePTZCommand(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, int nPTZCmd, string sParamEx)
        {
            // Sends a PTZ move, zoom, stop, speed, preset or cruise command chosen by nPTZCmd,
            // with sParamEx supplying the speed or the name where one is needed.
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                // The integer is cast without validation, so any value with no case below falls
                // through to the default branch and is sent with only a cmd field.
                IVY_PTZ_CMD eCmd = (IVY_PTZ_CMD)nPTZCmd;

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;

                string sResp = "";
                string sSetPTZCommand = "";

                switch (eCmd)
                {
                    // The speed is inserted into the JSON raw, not quoted, so sParamEx must
                    // already be valid JSON number text: "5" gives {"cmd":<value>,"speed":5}.
                    case IVY_PTZ_CMD.IVY_PTZ_SET_SPEED:

                        // When sParamEx is null or empty, sSetPTZCommand stays as the empty string
                        // and is passed on as it is.
                        if (sParamEx != null && sParamEx.Length > 0)
                        {
                            sSetPTZCommand = "{\"cmd\":" + ((int)eCmd).ToString() + ",\"speed\":" + sParamEx + "}";
                        }
                        break;

                    // These commands need no argument, so only the cmd field is sent.
                    case IVY_PTZ_CMD.IVY_PTZ_RESET:
                    case IVY_PTZ_CMD.IVY_GET_PRESET_PTINT_INFO:
                    case IVY_PTZ_CMD.IVY_GET_CRUISE_MAP_LIST:
                        sSetPTZCommand = "{\"cmd\":" + ((int)eCmd).ToString() + "}";
                        break;

                    // These commands take a preset or cruise name; a null or empty sParamEx leaves
                    // the command text empty, as with speed.
                    case IVY_PTZ_CMD.IVY_ADD_PRESET_POINT:
                    case IVY_PTZ_CMD.IVY_DEL_PRESET_POINT:
                    case IVY_PTZ_CMD.IVY_GOTO_PRESET_POINT:
                    case IVY_PTZ_CMD.IVY_START_CRUISE:
                    case IVY_PTZ_CMD.IVY_DEL_CRUISE_MAP:
                    case IVY_PTZ_CMD.IVY_PTZ_SET_TO_PRESET:

                        if (sParamEx != null && sParamEx.Length > 0)
                        {
                            // JsonConvert.ToString quotes and escapes the name, so a name with a
                            // quote mark still forms a valid JSON string.
                            sSetPTZCommand = "{\"cmd\":" + ((int)eCmd).ToString() + ",\"name\":" + Newtonsoft.Json.JsonConvert.ToString(sParamEx) + "}";
                        }

                        break;
                    default:
                        sSetPTZCommand = "{\"cmd\":" + ((int)eCmd).ToString() + "}";
                        break;
                }

                // The rewrite sees the text built by the switch, including an empty one.
                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception exc)
            {
                // Unlike the setters above, an exception here forces nResult to 65535 before it is
                // handled.
                nResult = 65535;
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;
        }


        /// <summary>
        /// 设置PTZ云台巡航路径（按预置点名称组合）及各预置点停留时间
        /// </summary>
        public static int SetPTZCruiseMapCommand(ref int nResult, ref string sNotification, in CyvaRia.Defines.SetupViewDevParams objDevParams, ref ObservableCollection<PTZPointInfo> dicCustomedPresetPoints, string sCruiseName)
        {
            // Sends two commands in order: the cruise path as a list of preset names, then the
            // dwell time for each point, both keyed by sCruiseName.
            try
            {
                if (SetupWindowHelper.CheckViewModule(objDevParams) == false)
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint uiCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;
                string sResp = "";

                string sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_PTZ_CRUISE_MAP
                  ).ToString() + ",";
                // A null cruise name is sent as the empty JSON string "".
                sSetPTZCommand = sSetPTZCommand + "\"name\":" + Newtonsoft.Json.JsonConvert.ToString(sCruiseName ?? "") + ",";
                sSetPTZCommand = sSetPTZCommand + "\"point\":[";

                // nCruiseCount puts a comma before every point except the first; the points A and
                // B give "point":["A","B"], and an empty collection gives "point":[].
                int nCruiseCount = 0;
                foreach (var pts in dicCustomedPresetPoints)
                {
                    if (++nCruiseCount > 1)
                    {
                        sSetPTZCommand = sSetPTZCommand + ",";
                    }
                    // The SDK-side name is the one sent, not the display name, and a null name
                    // becomes "".
                    sSetPTZCommand = sSetPTZCommand + Newtonsoft.Json.JsonConvert.ToString(pts.PTZPointNameInSDK ?? "");

                }


                sSetPTZCommand = sSetPTZCommand + "]}";

                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                byte[] sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);

                object objConfigResp;

                // The result of the first command is checked here. The second command is sent only
                // when the first succeeds.
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);
                // If the device rejects the path, the dwell times are never sent and the first
                // status is returned.
                if (nResult != 0)
                {
                    return nResult;
                }

                // sResp is reset so the second reply does not mix with the first.
                sResp = "";
                sSetPTZCommand = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_SET_CRUISE_LOOP_SPAN
                   ).ToString() + ",";
                sSetPTZCommand = sSetPTZCommand + "\"name\":" + Newtonsoft.Json.JsonConvert.ToString(sCruiseName ?? "") + ",";
                sSetPTZCommand = sSetPTZCommand + "\"time\":[";


                // The counter is reset so the time list uses the same comma rule and lines up with
                // the point list one to one.
                nCruiseCount = 0;
                foreach (var pts in dicCustomedPresetPoints)
                {
                    if (++nCruiseCount > 1)
                    {
                        sSetPTZCommand = sSetPTZCommand + ",";
                    }
                    // Times above 60 are capped, and because PTZPointInfo members are assigned
                    // inside foreach, the cap is written back into the caller's items; for example
                    // 10, 90, 30 become "time":[10,60,30].
                    if (pts.PTZPointTime > 60)
                    {
                        pts.PTZPointTime = 60;
                    }
                    // The integer is appended as text through string concatenation, so no quotes
                    // surround it.
                    sSetPTZCommand = sSetPTZCommand + pts.PTZPointTime;

                }


                sSetPTZCommand = sSetPTZCommand + "]}";

                // The second text goes through the NVR rewrite on its own, so its command id is
                // derived afresh.
                if (!objDevParams._IsOperatingIPC && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    CynoNia.SDK.JsonNVRChanCGI glnvr;
                    DeviceCmdManager.GetJsonNVRChanCGICmd(objDevParams._objNVRChannelInfo.model,
                        IVY_NVR_CGITYPE.IVY_CGI_DEV_PTZ, objDevParams, ref sSetPTZCommand, out uiCommand, out glnvr);
                }

                sCommand = System.Text.Encoding.Default.GetBytes(sSetPTZCommand);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, uiCommand, sCommand, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);


                // The returned status reflects only this second command once the first one has
                // succeeded.
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objConfigResp);

            }
            catch (Exception exc)
            {
                // Any exception during either send forces nResult to 65535.
                nResult = 65535;
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }


            return nResult;
        }

        #endregion

        /// <summary>
        /// Holds no fields and does no work; every operation in the class is static.
        /// </summary>
        public DevSetPTZBusiness()
        {
        }

    }




}

/*
 * Sends alarm-related settings to a device and reads one of them back: the PIR alarm time, the
 * alarm push settings, and the linkage URLs for each detection type. Each method first checks the
 * view parameters with SetupWindowHelper.CheckViewModule. It then turns the request into JSON
 * bytes, sends them with DeviceCmdManager.SetDevCommand using one command code and the standard
 * timeout, and passes the raw reply to ParseCmdRespToResult to get the final result code. The
 * result is written to the ref nResult and also returned. Exceptions go to
 * ExceptionHelper.ExceptionParser, and the method then returns whatever nResult last held.
 */
using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using CynoNia.Defines;
using CynoNia.SDK;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        /// <summary>
        /// Pushes the PIR alarm time settings. Unlike the other senders here, it forwards the
        /// caller's bIsCallFromSetup to SetDevCommand instead of passing a fixed true. The config
        /// object is only read.
        /// </summary>
        public static int HandleSetPirAlarmTimeInfos(bool bIsCallFromSetup, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref PIRAlarmTimeConfig objPIRAlarmTimeConfig)
        {
            try
            {
                // If the check fails, the bad-params code is returned and the device is never
                // contacted.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objPIRAlarmTimeConfig))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                //#构造json
                uint nCmdMsg;
                nCmdMsg = (uint)DeviceConst.GET_SET_DEV_CMD_TYPE.GET_SET_CMD_TYPE_PIR_ALARM_TIME;
                string sJsonGeneral = "";
                {
                    string str = Newtonsoft.Json.JsonConvert.SerializeObject(objPIRAlarmTimeConfig);
                    // Encoding.Default depends on the runtime (the system code page on .NET
                    // Framework, UTF-8 on .NET Core), so non-ASCII text in the config is encoded
                    // differently on each.
                    Byte[] tempBuffer = System.Text.Encoding.Default.GetBytes(str);
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdMsg, tempBuffer, ref sJsonGeneral, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, bIsCallFromSetup, false, LoginMode.Final);
                    object objData;
                    // ParseCmdRespToResult takes nResult by ref, so it can replace the transport
                    // result with a status read from the reply before the check below.
                    DeviceCmdManager.ParseCmdRespToResult(ref sJsonGeneral, ref nResult, out objData);
                    // An empty reply also ends the method here. Both exits return the same nResult
                    // that the fall-through below would return.
                    if (0 != nResult || StringHelper.IsEmpty(ref sJsonGeneral)) { return nResult; }
                }
            }
            catch (Exception exp)
            {
                // After logging, nResult keeps its value from the moment of the throw. If no
                // command had run yet, that is the value the caller passed in.
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return nResult;

        }
        /// <summary>
        /// Same flow as the PIR sender, but the setup flag passed to SetDevCommand is always true.
        /// </summary>
        public static int HandleSetAlarmPushInfos(ref int nResult,ref string sNotification,in SetupViewDevParams objDevParams,ref AlarmPushConfig objAlarmPushConfig)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objAlarmPushConfig))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                //#构造json
                {   
                    string str = Newtonsoft.Json.JsonConvert.SerializeObject(objAlarmPushConfig);
                    Byte[] tempBuffer = System.Text.Encoding.Default.GetBytes(str);
                    uint     nCmdMsg = (uint)DeviceConst.GET_SET_DEV_CMD_TYPE.GET_SET_CMD_TYPE_NEW_ALARM_PUSH;
                    
                    string sJsonGeneral = "";
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdMsg, tempBuffer, ref sJsonGeneral, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);
                    object objData;
                    DeviceCmdManager.ParseCmdRespToResult(ref sJsonGeneral, ref nResult, out objData);
                    if (0 != nResult) { return nResult; }
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return nResult;
        }
        /// <summary>
        /// Reads the alarm push settings from the device. When the result is non-zero, or an
        /// exception is caught, the caller's objAlarmPushConfig is not reassigned.
        /// </summary>
        public static int HandleGetAlarmPushInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref AlarmPushConfig objAlarmPushConfig)
        {
            try
            {
                // Only the device parameters are checked here; an empty string is passed in place
                // of a config object.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                //#构造json
                uint nCmdMsg;
                string sJsonGeneral = "";
                
                nCmdMsg = (uint)DeviceConst.GET_SET_DEV_CMD_TYPE.GET_SET_CMD_TYPE_GET_NEW_ALARM_PUSH;
                // The request body is built from the device model and the channel being operated
                // on, not from a serialized config.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] bJsonGeneral);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdMsg, bJsonGeneral, ref sJsonGeneral, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);

                object objData;
                DeviceCmdManager.ParseCmdRespToResult(ref sJsonGeneral, ref nResult, out objData);
                if (0 != nResult) { return nResult; }

                // The deserialized object replaces the caller's whole object. Fields missing from
                // the reply take default values. Malformed JSON throws into the catch below before
                // the assignment happens.
                objAlarmPushConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<AlarmPushConfig>(sJsonGeneral);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return nResult;
        }
 
        /// <summary>
        /// Converts each per-type linkage URL with TransToLinkageUrl and sends them all in one
        /// linkage command. In one-URL mode they are first merged into the single alarmUrl.
        /// </summary>
        public static int HandleSetAlarmLinkageInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref AlarmLinkageUrls objAlarmLinkageUrlsForUI)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objAlarmLinkageUrlsForUI))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                AlarmLinkageUrls objAlarmLinkageAll = new AlarmLinkageUrls();
                // The new instance is discarded for the caller's object. Whether the writes below
                // also change the caller's object depends on whether AlarmLinkageUrls is a class
                // or a struct.
                objAlarmLinkageAll = objAlarmLinkageUrlsForUI;
                // alarmUrl is cleared here so that the one-URL branch below fills it from the
                // per-type URLs.
                objAlarmLinkageAll.alarmUrl = string.Empty;
                string sAllLinkUrl = string.Empty;

                // sAllLinkUrl ends up as the first converted URL that is not empty, checked in the
                // order md, sd, human, bk, face, car, pet; once it is set, the later blocks leave
                // it alone. Example: md and sd empty and human set to H gives sAllLinkUrl =
                // TransToLinkageUrl(H).
                objAlarmLinkageAll.mdLinkUrl = TransToLinkageUrl(objAlarmLinkageUrlsForUI.mdLinkUrl);
                if (StringHelper.IsEmpty(ref sAllLinkUrl))
                {
                    sAllLinkUrl = objAlarmLinkageAll.mdLinkUrl;
                }

                objAlarmLinkageAll.sdLinkUrl = TransToLinkageUrl(objAlarmLinkageUrlsForUI.sdLinkUrl);
                if (StringHelper.IsEmpty(ref sAllLinkUrl))
                {
                    sAllLinkUrl = objAlarmLinkageAll.sdLinkUrl;
                }

                objAlarmLinkageAll.humanLinkUrl = TransToLinkageUrl(objAlarmLinkageUrlsForUI.humanLinkUrl);
                if (StringHelper.IsEmpty(ref sAllLinkUrl))
                {
                    sAllLinkUrl = objAlarmLinkageAll.humanLinkUrl;
                }

                objAlarmLinkageAll.bkLinkUrl = TransToLinkageUrl(objAlarmLinkageUrlsForUI.bkLinkUrl);
                if (StringHelper.IsEmpty(ref sAllLinkUrl))
                {
                    sAllLinkUrl = objAlarmLinkageAll.bkLinkUrl;
                }

                objAlarmLinkageAll.faceLinkUrl = TransToLinkageUrl(objAlarmLinkageUrlsForUI.faceLinkUrl);
                if (StringHelper.IsEmpty(ref sAllLinkUrl))
                {
                    sAllLinkUrl = objAlarmLinkageAll.faceLinkUrl;
                }

                objAlarmLinkageAll.carLinkUrl = TransToLinkageUrl(objAlarmLinkageUrlsForUI.carLinkUrl);
                if (StringHelper.IsEmpty(ref sAllLinkUrl))
                {
                    sAllLinkUrl = objAlarmLinkageAll.carLinkUrl;
                }

                objAlarmLinkageAll.petLinkUrl = TransToLinkageUrl(objAlarmLinkageUrlsForUI.petLinkUrl);
                if (StringHelper.IsEmpty(ref sAllLinkUrl))
                {
                    sAllLinkUrl = objAlarmLinkageAll.petLinkUrl;
                }
                //#构造json
                {
                    // When isOneUrlMode is 1, the device receives one alarmUrl and blank per-type
                    // fields. Any other value sends the converted per-type URLs unchanged.
                    if (objAlarmLinkageAll.isOneUrlMode == 1)
                    {
                        string strAlarmUrlOneLink = objAlarmLinkageAll.alarmUrl;
                        if (StringHelper.IsEmpty(ref strAlarmUrlOneLink))
                        {
                            // Because the per-type fields are blanked right after this, only the
                            // first non-empty converted URL survives in one-URL mode.
                            objAlarmLinkageAll.alarmUrl = sAllLinkUrl;
                            objAlarmLinkageAll.mdLinkUrl = "";
                            objAlarmLinkageAll.sdLinkUrl = "";
                            objAlarmLinkageAll.humanLinkUrl = "";
                            objAlarmLinkageAll.bkLinkUrl = "";
                            objAlarmLinkageAll.faceLinkUrl = "";
                            objAlarmLinkageAll.carLinkUrl = "";
                            objAlarmLinkageAll.petLinkUrl = "";
                        }
                    }

                    string str = Newtonsoft.Json.JsonConvert.SerializeObject(objAlarmLinkageAll);
                    Byte[] tempBuffer = System.Text.Encoding.Default.GetBytes(str);
                    uint    nCmdMsg = (uint)DeviceConst.GET_SET_DEV_CMD_TYPE.GET_SET_CMD_TYPE_LINKAGE_PARA;
                    
                    string sJsonGeneral = "";
                    // Linkage settings are sent with the setup flag fixed to true, as in the alarm
                    // push sender.
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdMsg, tempBuffer, ref sJsonGeneral, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);
                    object objData;
                    DeviceCmdManager.ParseCmdRespToResult(ref sJsonGeneral, ref nResult, out objData);
                    if (0 != nResult) { return nResult; }
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            // The result code comes either from the device reply or from the value left when an
            // exception was caught.
            return nResult;

        }
        
      
    }
}

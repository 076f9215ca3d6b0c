/*
 * Reads and writes a device's sound detection settings and a PC audio alarm flag, and fetches an
 * algorithm license string, each by sending a command packet through DeviceCmdManager. Each
 * handler validates the view parameters, builds a payload, sends it with SetDevCommand, turns the
 * response into a result code and returns early on failure. Setting writes the sound detection
 * settings first and the PC alarm flag second; getting reads the PC alarm flag first, so
 * _bCanSendPCAudioAlarm and the split flag fields are filled before any later set uses them.
 * Exceptions go to ExceptionHelper, and the method returns whatever nResult held at that point.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        #region 声音检测 
        /// <summary>处理设置声音偏差配置</summary>
        public static int HandleSetSoundDetectInfos(ref int nResult, ref string sNotification, in  SetupViewDevParams objDevParams,
            ref AudioDetectInfos objAudioDetectInfos, ref PCAudioAlarmInfos objPCAudioAlarmInfos)
        {
            try
            {
                // A failed check stops before any command is sent and reports bad parameters.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objAudioDetectInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                uint nCmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_AUDIO_ALARM_CONFIG;
                string s = JsonConvert.SerializeObject(objAudioDetectInfos);///序列化
                // Encoding.Default depends on the runtime and system, so the device must read the
                // bytes with the same encoding.
                byte[] b = System.Text.Encoding.Default.GetBytes(s);///转换为二进制
                string sResponsePackBuff = "";
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, b, ref sResponsePackBuff);
                // The parser may overwrite nResult with the result carried in the response; the
                // parsed object is not used here.
                DeviceCmdManager.ParseCmdRespToResult(ref sResponsePackBuff, ref nResult, out object oJsonObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Bit 1 must match the bit used when reading. The return value is discarded, but
                // nResult is passed by ref, so a failure here still becomes this method's result.
                _ = SetPCAudioAlarmConfig(1, ref nResult, ref sNotification, objDevParams, ref objPCAudioAlarmInfos);/// 设置PC声音报警配置
            }
            catch (Exception oEx)
            {
                ExceptionHelper.ExceptionParser(false, ref oEx, true);
            }
            return nResult;
        }

        public static int HandleGetSoundDetectInfos(ref int nResult, ref string sNotification, in  SetupViewDevParams objDevParams,
            ref AudioDetectInfos objAudioDetectInfos, ref PCAudioAlarmInfos objPCAudioAlarmInfos)///处理获取声音偏差配置
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // This fills _bCanSendPCAudioAlarm and the split flag fields. Its nResult is
                // replaced by the sound detection command below, so the returned code reflects
                // only that second read.
                GetPCAudioAlarmConfig(1, ref nResult, ref sNotification, objDevParams, ref objPCAudioAlarmInfos);/// 获取PC声音报警配置。

                uint nCmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_AUDIO_ALARM_CONFIG;
                string sResponsePackBuff = "";
                // The request payload is built from the model and the operating channel, so the
                // settings read are those of one channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] b);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, b, ref sResponsePackBuff);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponsePackBuff, ref nResult, out object oJsonObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // The object is built from sResponsePackBuff as the parser left it, not from
                // oJsonObject.
                objAudioDetectInfos = JsonConvert.DeserializeObject<AudioDetectInfos>(sResponsePackBuff);
            }
            catch (Exception oEx)
            {
                ExceptionHelper.ExceptionParser(false, ref oEx, true);
            }
            return nResult;
        }

        /// <summary>设置PC声音报警配置。</summary>
        public static int SetPCAudioAlarmConfig(int nAudioBit, ref int nResult, ref string sNotification, in  SetupViewDevParams objDevParams,
            ref PCAudioAlarmInfos objPCAudioAlarmInfos)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objPCAudioAlarmInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // The detection bit is put back into the other bits. With others = 5, detection =
                // 1 and nAudioBit = 1, the flag is 5 + (1 << 1) = 7. Addition acts like OR only
                // while that bit is clear in the other bits, which the XOR in
                // GetPCAudioAlarmConfig ensures.
                uint nFlag = objPCAudioAlarmInfos._nOthersPCAudioAlarmFlag + (objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag << nAudioBit);
                // When sending is not allowed, nResult is returned unchanged, so a caller sees its
                // own earlier result, such as the success of the sound detection command.
                if (!objPCAudioAlarmInfos._bCanSendPCAudioAlarm)
                {/// 不能发送PC声音报警命令：直接返回成功
                    return nResult;
                }

                uint nCmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PC_AUDIO_ALARM_CONFIG;
                string sResponsePackBuff = "";
                // The body is {"flag":N}, with N written as a decimal unsigned integer.
                string jsonStr = @"{""flag"":" + nFlag + "}";
                byte[] b = Encoding.Default.GetBytes(jsonStr);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, b, ref sResponsePackBuff);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponsePackBuff, ref nResult, out object oJsonObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception oEx)
            {
                ExceptionHelper.ExceptionParser(false, ref oEx, true);
            }
            return nResult;
        }

        /// <summary>获取PC声音报警配置。</summary>
        public static int GetPCAudioAlarmConfig(int nAudioBit, ref int nResult, ref string sNotification, in  SetupViewDevParams objDevParams,
            ref PCAudioAlarmInfos objPCAudioAlarmInfos)
        {
            try
            {
                // The decision is stored in the passed object so that a later
                // SetPCAudioAlarmConfig on the same object follows it without asking again.
                objPCAudioAlarmInfos._bCanSendPCAudioAlarm = SetupWindowHelper.IsCanSendPCAudioAlarmConfig(objDevParams);
                if (!objPCAudioAlarmInfos._bCanSendPCAudioAlarm)
                {/// 不能发送PC声音报警命令：直接返回成功
                    return nResult;
                }

                uint nCmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_PC_AUDIO_ALARM_CONFIG;
                string sResponsePackBuff = "";
                string s = "";
                // An empty string gives a zero-length payload.
                byte[] b = System.Text.Encoding.Default.GetBytes(s);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, b, ref sResponsePackBuff);
                DeviceCmdManager.ParseCmdRespToResult(ref sResponsePackBuff, ref nResult, out object oJsonObject);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // A response without flag leaves both flag fields as they were.
                if (((dynamic)oJsonObject).flag != null)
                {
                    uint nFlag = ((dynamic)oJsonObject).flag;
                    // Only the single bit at nAudioBit is kept. With flag = 7 and nAudioBit = 1,
                    // this gives (7 >> 1) & 1 = 1.
                    objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag = (nFlag >> nAudioBit) & 0x1;
                    // XOR clears the detection bit: 7 ^ (1 << 1) = 5. Recombining in
                    // SetPCAudioAlarmConfig gives back 7.
                    objPCAudioAlarmInfos._nOthersPCAudioAlarmFlag = nFlag ^ (objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag << nAudioBit);
                }
            }
            catch (Exception oEx)
            {
                ExceptionHelper.ExceptionParser(false, ref oEx, true);
            }
            return nResult;
        }
        #endregion 声音检测




        #region 获取算法授权
        /// <summary>处理获取算法授权。</summary>
        public static int HandleGetAlgorithmLicense(ref int nResult, ref string sNotification, in  SetupViewDevParams objDevParams, out string sDeviceInfo)
        {
            // Assigned before the try block so that every return path, including after an
            // exception, leaves the out value set.
            sDeviceInfo = string.Empty;
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                DeviceAbilities oDeviceAbilities = null;
                // A null return ends the method with the incoming nResult and sends nothing.
                DeviceAbilities objAbilities = objDevParams.GetDeviceAbilities(ref oDeviceAbilities);
                if (objAbilities == null)
                {
                    ///直接向下返回
                    return nResult;
                }

                // The license is only requested when the abilities filled through the ref argument
                // report _bHumanBodyAlarmFlagInTotal.
                if (!oDeviceAbilities._bHumanBodyAlarmFlagInTotal)
                {
                    ///直接向下返回
                    return nResult;
                }


                uint nCmdID = 28043u;
                string sResponsePackBuff = "";
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byte[] byteArray);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdID, byteArray, ref sResponsePackBuff);
                // A successful but empty response returns success with sDeviceInfo still empty.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS || StringHelper.IsEmpty(ref sResponsePackBuff))
                {
                    return nResult;
                }

                // This command's response is parsed here directly instead of through
                // ParseCmdRespToResult.
                dynamic oData = JsonConvert.DeserializeObject<dynamic>(sResponsePackBuff);
                if (oData == null)
                {
                    // An unparsable response returns the literal 1, whatever nResult held.
                    return 1;
                }
                if (oData.ret != null)
                {
                    // A ret field in the response overrides the result of the send call.
                    nResult = oData.ret;
                }
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                if (oData.license != null)
                {
                    // The dynamic license value is converted to string on assignment.
                    sDeviceInfo = oData.license;
                }
            }
            catch (Exception oEx)
            {
                ExceptionHelper.ExceptionParser(false, ref oEx, true);
            }
            return nResult;
        }
        #endregion 获取算法授权
    }
}

/*
 * Static handlers that read and write a device's audio acquisition switch, set its display name
 * and list the users connected to it. Each one validates the setup parameters with
 * SetupWindowHelper.CheckViewModule, builds a JSON payload, sends it with
 * DeviceCmdManager.SetDevCommand, and lets ParseCmdRespToResult turn the reply into a result code
 * and a dynamic object. The caller's nResult is both input and output: early exits overwrite it,
 * and a caught exception is handed to ExceptionHelper while nResult is returned as it stood when
 * the exception was thrown.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// 获取 音频采集 开关 状态
        /// </summary>
        public static int HandleGetAudioAcquisitionState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref bool bIsAudioAcquisitionEnable)
        {
            try
            {
                // Abilities and VMS flags are refreshed before use, so the support check and the
                // cached state below reflect the latest values.
                objDevParams?.GetDeviceAbilities(ref objDevParams._objAbilities);
                objDevParams?.GetDevFlagsFromVMS(ref objDevParams._objFlagsFromVMS);
                DeviceAbilities objAbilities = objDevParams._objAbilities;
                DevFlagsFromVMS objDevFlagsFromVMS = objDevParams._objFlagsFromVMS;

                if (null == objAbilities || null == objDevFlagsFromVMS ||
                    false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // Acquisition is switched through the device's mute command, so devices without
                // the mute ability report NOT_SUPPORT and no command is sent.
                if (!objAbilities._bMuteFlag)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }

                uint nCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_MUTE;
                string sJsonResp = "";

                byte[] getData;
                // The get payload carries the device model and the operating channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out getData);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommand, getData, ref sJsonResp);
                // The parsed result can change nResult, so the check below looks at the code after
                // parsing, not the raw send result.
                DeviceCmdManager.ParseCmdRespToResult(ref sJsonResp, ref nResult, out dynamic jsResult);
                if (0 != nResult)
                {
                    return nResult;
                }

                // Older and newer replies may name the field enable or isEnable, and both are
                // read. A value of 0 means mute is off, which is mapped to acquisition enabled. If
                // neither field is present, the caller's incoming value is kept and still cached
                // below.
                if (jsResult.enable != null)
                {
                    bIsAudioAcquisitionEnable = (jsResult.enable == 0) ? true : false;
                }
                else if (jsResult.isEnable != null)
                {
                    bIsAudioAcquisitionEnable = (jsResult.isEnable == 0) ? true : false;
                }
                // The state is cached in the VMS flags so other code can read it without querying
                // the device again.
                objDevFlagsFromVMS._bIsAudioAcquisitionEnable = bIsAudioAcquisitionEnable;

            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return nResult;
        }

        /// <summary>
        /// 设置 音频采集 开关 状态
        /// </summary>
        public static int HandleSetAudioAcquisitionState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref bool bIsAudioAcquisitionEnable)
        {
            try
            {
                // Unlike the get handler, only abilities are needed here, because the set path
                // does not update the cached VMS flags.
                objDevParams.GetDeviceAbilities(ref objDevParams._objAbilities);
                DeviceAbilities objAbilities = objDevParams._objAbilities;
                if (null == objAbilities ||
                    false == SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                if (!objAbilities._bMuteFlag)
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }


                uint nCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_MUTE;
                string sJsonResp = "";

                byte[] setData;
                // The value is inverted to match the mute semantics: acquisition on sends 0 (mute
                // off), and acquisition off sends 1.
                DevSetBusinessHelper.GetJsonChanEnableCmd(bIsAudioAcquisitionEnable ? 0 : 1, (uint)objDevParams._nOperateChannel, out setData);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommand, setData, ref sJsonResp);
                DeviceCmdManager.ParseCmdRespToResult(ref sJsonResp, ref nResult, out dynamic jsResult);
                if (0 != nResult)
                {
                    return nResult;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return nResult;
        }

        /// <summary>
        /// 设置设备显示名称
        /// </summary>
        public static int HandleSetDevShowName(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, string sSetDeviceName, int nChannel = 0)
        {
            try
            {
                // The name itself is passed to the validity check, so a name rejected there fails
                // with BAD_PARAMS before anything is sent.
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, sSetDeviceName))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                // The name is sent as Base64 of its Encoding.Default bytes. For example, "ab"
                // gives the bytes 0x61 0x62, which encode to "YWI=".
                string sNameBase64 = CynoNia.Model.WinApi.StringHelper.ToBase64String(Encoding.Default.GetBytes(sSetDeviceName));

                DevShowName stShowName = new DevShowName();
                stShowName.channel = nChannel; stShowName.devName = sNameBase64;
                // The JSON holds the channel (0 unless the caller gives one) and the encoded name,
                // and its bytes use the same Encoding.Default.
                string sCmd = Newtonsoft.Json.JsonConvert.SerializeObject(stShowName);

                byte[] input = Encoding.Default.GetBytes(sCmd);
                string sResult = "";
                uint command = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_DEVINFO;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, command, input, ref sResult);
                DeviceCmdManager.ParseCmdRespToResult(ref sResult, ref nResult, out dynamic jsResult);
                if (0 != nResult)
                {
                    return nResult;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return nResult;
        }

        /// <summary>
        /// 获取设备用户访问的IP
        /// </summary>
        public static int HandleDeviceUserAccess(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref List<UserAccessInfos> listAccessList)
        {
            try
            {
                // The list is passed to the validity check together with the device parameters.
                if (false == SetupWindowHelper.CheckViewModule(in objDevParams, listAccessList))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }


                uint nCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SESSION_LIST;
                string sJsonResp = "";

                byte[] getData;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out getData);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, getData, ref sJsonResp);
                DeviceCmdManager.ParseCmdRespToResult(ref sJsonResp, ref nResult, out dynamic jsResult);
                if (0 != nResult)
                {
                    return nResult;
                }
                // A successful reply without an ip field leaves the caller's list untouched and
                // returns the success code.
                if (jsResult.ip == null)
                {
                    return nResult;
                }

                string ip = "";
                JArray arrayResult = null;
                if (false == StringHelper.ParseDynamicToJArray(jsResult.ip, out arrayResult))
                {
                    return nResult;
                }
                // An empty or unparsable array also returns early, so the list is cleared only
                // when at least one entry is present.
                if (null == arrayResult || 0 >= arrayResult.Count)
                {
                    return nResult;
                }
                // A null list is replaced with a new one and an existing one is reused after
                // clearing, so the caller always sees only this reply's entries.
                if (null == listAccessList)
                {
                    listAccessList = new List<UserAccessInfos>();
                }
                else
                {
                    listAccessList.Clear();
                }
                for (int i = 0; i < arrayResult.Count; i++)
                {
                    if (null == arrayResult[i])
                    {
                        continue;
                    }
                    ip = arrayResult[i]!.ToString();
                    // Entries that are empty or have no '+' separator are skipped, which
                    // guarantees that Split below yields at least two parts.
                    if (true == StringHelper.IsEmpty(ref ip) || false == ip.Contains("+"))
                    {
                        continue;
                    }
                    string[] arrayIP = ip.Split(new char[] { '+' });
                    UserAccessInfos userAccessInfo = new UserAccessInfos() { User = arrayIP[0], IP = arrayIP[1] };
                    listAccessList.Add(userAccessInfo);
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
            return nResult;
        }

    }
}

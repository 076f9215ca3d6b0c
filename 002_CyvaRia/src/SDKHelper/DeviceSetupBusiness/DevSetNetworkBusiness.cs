/*
 * Reads and writes a device's P2P port and ONVIF settings by sending JSON control commands. Each
 * method first checks the view module with SetupWindowHelper.CheckViewModule and returns
 * IVY_RESULT_NOT_SUPPORT if that check fails. Otherwise it builds a payload with
 * DevSetBusinessHelper, sends it through DeviceCmdManager.SetDevCommand under a specific command
 * ID, and lets ParseCmdRespToResult turn the reply into nResult and a dynamic item. Getters set
 * their output to -1 before sending and overwrite it only when the reply carries the field.
 * Exceptions go to ExceptionHelper.ExceptionParser, and every method returns the value held in
 * nResult.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// DevSetNetworkBusiness
    /// </summary>
    public partial class DevSetNetworkBusiness
    {
        /// <summary>
        /// The return value equals nResult. The -1 reset comes after the module check, so on
        /// IVY_RESULT_NOT_SUPPORT p2pPort keeps whatever value it had before.
        /// </summary>
        public static int HandleGetP2PPortInfo(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevNetPortInfo objDevNetPortInfo)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDevNetPortInfo))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }
                // -1 stands for an unknown port and stays in place if the command fails, the reply
                // has no port, or an exception is thrown later in this block.
                objDevNetPortInfo.p2pPort = -1;
                byte[] sJsonByte;
                // The payload carries the device model and the operating channel, with the channel
                // cast to uint.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out sJsonByte);
                string sResponse = "";
                // sResponse receives the raw reply text. The 50000 and true arguments are passed
                // straight through to SetDevCommand.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_P2P_PORT, sJsonByte, ref sResponse,
                    50000, true);
                dynamic item;
                // This call can replace the send status in nResult with the status found in the
                // reply, so the check below covers both sending and parsing.
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out item);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // Because item is dynamic, port is looked up at runtime. The null check keeps -1
                // when the reply has no port value.
                if (item.port != null)
                {
                    // Assigning the dynamic value to an int field converts it at runtime. If the
                    // conversion fails, the exception goes to the catch block.
                    objDevNetPortInfo.p2pPort = item.port;
                }
            }
            catch (Exception ex)
            {
                // After an exception, nResult is returned unchanged, so it can still hold a
                // success code set before the throw.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Sends the ONVIF authentication switch for the operating channel. Unlike the getters,
        /// this setter builds its payload from the flag and the channel only, without the model.
        /// </summary>
        public static int HandleSetOnvifAuthEnable(int nOnvifAuthIsEnable, ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }
                byte[] sJsonByte;
                // Only a value of exactly 1 means enable. Any other value, such as 0, 2 or -1,
                // sends disable.
                DevSetBusinessHelper.GetJsonChanIsEnableCmd(nOnvifAuthIsEnable == 1, objDevParams._nOperateChannel, out sJsonByte);
                string sResponse = "";
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ONVIF_AUTH_ENABLE, sJsonByte, ref sResponse,
                    50000, true);
                dynamic item;
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out item);
                // Nothing is read back from the reply, so a successful call returns through the
                // same final statement as a failed one.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Reads whether ONVIF authentication is required. The result goes into nOnvifAuthRequired,
        /// which stays -1 when the value is unknown.
        /// </summary>
        public static int HandleGetOnvifAuthRequired(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref int nOnvifAuthRequired)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }
                nOnvifAuthRequired = -1;
                byte[] sJsonByte;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out sJsonByte);
                string sResponse = "";
                nResult =DeviceCmdManager.SetDevCommand(objDevParams, (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ONVIF_AUTH_REQUIRED, sJsonByte, ref sResponse,
                     50000, true);
                dynamic item;
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out item);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                // The require field is copied only when the reply contains it. Otherwise the -1
                // default remains.
                if (item.require != null)
                {
                    nOnvifAuthRequired = item.require;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Same flow as HandleSetOnvifAuthEnable, but it sends the ONVIF agent enable command
        /// instead.
        /// </summary>
        public static int HandleSetOnvifEnable(int nOnvifAgentIsEnable, ref int nResult, ref string sNotification, ref SetupViewDevParams objDevParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }
                byte[] sJsonByte;
                DevSetBusinessHelper.GetJsonChanIsEnableCmd(nOnvifAgentIsEnable == 1, objDevParams._nOperateChannel, out sJsonByte);
                string sResponse = "";
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ONVIF_ENABLE, sJsonByte, ref sResponse,
                     50000, true);
                dynamic item;
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out item);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the ONVIF agent state that HandleSetOnvifEnable writes, returning it in
        /// nOnvifAgentIsEnable.
        /// </summary>
        public static int HandleGetOnvifAgentState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref int nOnvifAgentIsEnable)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT;
                    return nResult;
                }
                nOnvifAgentIsEnable = -1;
                byte[] sJsonByte;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out sJsonByte);
                string sResponse = "";
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ONVIF_AGENT_STATE, sJsonByte, ref sResponse,
                     50000, true);
                dynamic item;
                DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out item);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }
                if (item.isEnable != null)
                {
                    // isEnable is converted from the dynamic reply to int at runtime. A value that
                    // cannot be converted throws into the catch block and leaves -1.
                    nOnvifAgentIsEnable = item.isEnable;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
}

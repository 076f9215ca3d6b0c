/*
 * Fetches a device's network port settings: it checks the view module, sends a port-info command
 * for the device's model and channel, and turns the reply into a result code. It fills
 * objPortParams from the JSON reply only when that code is zero.
 */
using System;
using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetNetworkBusiness
    {
        public static int HandleGetPortInfos(bool bIsCallFromSetup, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevNetPortInfo objPortParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objPortParams))
                {
                    // A failed check returns this fixed nonzero code without sending anything to
                    // the device.
                    nResult = 267386882;
                    return nResult;
                }
                uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_PORT_INFO;
                string sResult = "";
                byte[] arrRequest;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrRequest);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, arrRequest, ref sResult, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, bIsCallFromSetup);
                // This parse may rewrite both sResult and nResult, so the zero test below checks
                // the parsed reply.
                DeviceCmdManager.ParseCmdRespToResult(ref sResult, ref nResult, out object _);
                if (nResult != 0)
                {
                    return nResult;
                }
                // On every earlier return, objPortParams keeps the value it came in with.
                objPortParams = Newtonsoft.Json.JsonConvert.DeserializeObject<DevNetPortInfo>(sResult);
            }
            catch (Exception ex)
            {
                global::CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // After a caught exception this returns whatever nResult last held, which is zero if
            // deserialization threw.
            return nResult;
        }
    }
}

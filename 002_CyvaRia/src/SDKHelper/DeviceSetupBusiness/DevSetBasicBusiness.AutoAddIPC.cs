/*
 * Reads and writes a device's auto-add-IPC enable flag. Each handler checks the view module first,
 * then sends one command through DeviceCmdManager.SetDevCommand with the command timeout. The
 * status code comes back both through ref nResult and as the return value.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {

		/// <summary>
		/// Sends an empty payload; enable is copied only when the status is zero and the response
		/// has that field, otherwise objJsonChanEnable is left untouched.
		/// </summary>
		public static int HandleGetEnableAutoAddIPC(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref JsonChanEnable objJsonChanEnable)
		{
			try
			{
				if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
				{
					nResult = 267386882;
					return nResult;
				}
				//lấy dữ liệu trả về
				string sRemoteResponse = "";
				string sParams = "";
                                    // Convert string into byte[] array
				Byte[] arrParams = System.Text.Encoding.Default.GetBytes(sParams);
				uint cmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENABLE_AUTO_ADD_DEVICES;
				nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdId, arrParams, ref sRemoteResponse, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
				// nResult is passed by ref here, so the status check below sees its value after
				// parsing.
				DeviceCmdManager.ParseCmdRespToResult(ref sRemoteResponse, ref nResult, out dynamic objData);
                if (nResult != 0)
                {
                    return nResult;
                }
                if (objData.enable != null)
                {
                    objJsonChanEnable.enable = Convert.ToInt32(objData.enable);
                }
            }
			catch (Exception ex)
			{
				// Exceptions are passed to ExceptionHelper and not rethrown; nResult keeps
				// whatever value it held when the throw happened.
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return nResult;
		}

		public static int HandleEnableAutoAddIPC(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref JsonChanEnable objJsonChanEnable)
		{
			try
			{
				if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
				{
					nResult = 267386882;
					return nResult;
				}
				string sRemoteResponse = "";
				// The caller's objJsonChanEnable is sent as JSON; only the SetDevCommand status is
				// returned, and the response text is not parsed.
				string sParams = JsonConvert.SerializeObject(objJsonChanEnable);
				byte[] arrParams = System.Text.Encoding.Default.GetBytes(sParams);
				uint cmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENABLE_AUTO_ADD_DEVICES;
				nResult = DeviceCmdManager.SetDevCommand(in objDevParams, cmdId, arrParams, ref sRemoteResponse, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
				if (nResult != 0)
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

	}
}

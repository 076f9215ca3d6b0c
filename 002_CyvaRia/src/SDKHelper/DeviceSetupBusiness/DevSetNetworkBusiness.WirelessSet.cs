/*
 * Sends a Wi-Fi configuration to a device as a hand-built JSON command and turns the reply into a
 * result code: one method asks the device to test connecting with the settings, the other applies
 * them. Both check the view parameters first, Base64-encode the SSID and password, send the
 * command through DeviceCmdManager.SetDevCommand and parse the reply with ParseCmdRespToResult.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using System;
using System.Text;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CynoNia.Model.Wins;
using static CyvaRia.Defines.ClientCommandDefine;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetNetworkBusiness
    {
        public static int HandleTestWireless(ref int nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.NetworkWiFiConfigs objNetworkWiFiConfigs)
        {
            try
            {
                // If the check fails, nothing is sent and the bad-params code is returned.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objNetworkWiFiConfigs))
                {
					nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
					return nResult;
				}

				string sCmdResp = "";
				uint unCmd = RESV_VENDOR_GET_CLIENT_WIFI_PING_CMD_ID;

				// The SSID is encoded from UTF-8 bytes, but the password and the whole command use
				// Encoding.Default, so those bytes follow the machine's code page.
				string sSSIDBase64 = StringHelper.ToBase64String(Encoding.UTF8.GetBytes(objNetworkWiFiConfigs._sWiFiSSID));
				string sPasswordBase64 = StringHelper.ToBase64String(Encoding.Default.GetBytes(objNetworkWiFiConfigs._sWiFiWPAExPassword));
				// Base64 output holds no quote characters, so the encoded SSID and password cannot
				// break the JSON string.
				string sCmd = "{\"ssid\":\"" + sSSIDBase64 + "\",";
                sCmd += "\"password\":\"" + sPasswordBase64 + "\",";
                sCmd += "\"mode\":" + objNetworkWiFiConfigs._nMode + ",";
                sCmd += "\"encType\":" + objNetworkWiFiConfigs._nWiFiEncryptType + ",";
                sCmd += "\"authMode\":" + objNetworkWiFiConfigs._nWiFiAuthMode + "}";

                byte[] pSendData = Encoding.Default.GetBytes(sCmd);
                // The test passes the Wi-Fi ping timeout, while the set command relies on
                // SetDevCommand's default.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, unCmd, pSendData, ref sCmdResp, Defines.ClientCommandDefine.CMD_SC_DEV_REQ_WIFI_PING_TIMEOUT);

				DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out dynamic jdynamicParseResult);
                // An errno in the reply replaces nResult: 1 selects the Wi-Fi connection error
                // text, 2 the generic failure text, and any other value leaves sNotification
                // unchanged.
                if ((jdynamicParseResult.errno) != null) { nResult = jdynamicParseResult.errno; if (nResult == 1) { sNotification = LanguageDefines._objWiFiConnErr.ToString(); } else if (nResult == 2) { sNotification = LanguageDefines._objFail.ToString(); } }
                // A ret field, when present, overrides whatever errno set.
                if ((jdynamicParseResult.ret) != null) { nResult = jdynamicParseResult.ret; }
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS) { return nResult; }
                // errorMsg is read only on success, so on failure the notification keeps the errno
                // text.
                if ((jdynamicParseResult.errorMsg) != null) { sNotification = jdynamicParseResult.errorMsg; }
			}
			catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

			return nResult;
		}

		public static int HandleSetWirelessParams(ref int nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.NetworkWiFiConfigs objNetworkWiFiConfigs)
		{
            try
			{
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objNetworkWiFiConfigs))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                string sCmdResp = "";
                uint unCmd = RESV_VENDOR_GET_SET_WIFI_CONFIG_CMD_ID;

                string sSSIDBase64 = StringHelper.ToBase64String(Encoding.UTF8.GetBytes(objNetworkWiFiConfigs._sWiFiSSID));
                string sPasswordBase64 = StringHelper.ToBase64String(Encoding.Default.GetBytes(objNetworkWiFiConfigs._sWiFiWPAExPassword));
                string sCmd = "{\"ssid\":\"" + sSSIDBase64 + "\",";
                sCmd += "\"password\":\"" + sPasswordBase64 + "\",";
                sCmd += "\"mode\":" + objNetworkWiFiConfigs._nMode + ",";
                sCmd += "\"encType\":" + objNetworkWiFiConfigs._nWiFiEncryptType + ",";
                sCmd += "\"authMode\":" + objNetworkWiFiConfigs._nWiFiAuthMode + "}";
                
                byte[] pSendData = Encoding.Default.GetBytes(sCmd);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, unCmd, pSendData, ref sCmdResp);
                // The parsed reply body is discarded; only the result code matters here.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdResp, ref nResult, out _);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS) { return nResult; }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

			// After a caught exception, nResult keeps the value it held when the exception was
			// thrown.
			return nResult;
        }
    }
}

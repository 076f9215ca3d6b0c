/*
 * Reads and writes a device's display-related settings: the on-screen-display flags and position,
 * the network adaptation switch and the HDR mode. Every handler first passes the view parameters
 * to SetupWindowHelper.CheckViewModule and stops with a fixed error code if it fails. The OSD and
 * network adaptation handlers send a command ID with a JSON body through
 * DeviceCmdManager.SetDevCommand for the operated channel. The HDR handlers send a CGI query
 * string through DeviceCmdManager.DoCGI, addressed by the device unique key. Results go into the
 * ref arguments. Exceptions are passed to ExceptionHelper and swallowed, and the method returns
 * whatever nResult held at that point.
 */
using System;
using System.Text;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// Fills objDevOSDInfos from the OSD parameters of the operated channel. It returns
        /// nResult, which is also written back through the ref argument.
        /// </summary>
        public static int HandleGetDisplayInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.DevOSDInfos objDevOSDInfos)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevOSDInfos))
                {
                    // The device is never contacted here, and objDevOSDInfos is left untouched.
                    nResult = 267386882;
                    return nResult;
                }
                
                uint unCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_OSD_PARAM;

                string sPayload = "";

                byte[] aryMessageCmd;
                // The request body carries the model and channel, not a value to set.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out aryMessageCmd);
               
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, unCmdId, aryMessageCmd, ref sPayload, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                dynamic? objBack;

                // Parsing can replace nResult with the device's own status. Any non-zero value
                // returns before objDevOSDInfos changes.
                DeviceCmdManager.ParseCmdRespToResult(ref sPayload, ref nResult, out objBack);
                if (nResult != 0)
                {
                    return nResult;
                }

                if (objBack!.osdType != null)
                {
                    int nOSDType = objBack!.osdType;

                    // Bit 0 is the time flag and bit 1 the name flag. The rest is kept with both
                    // low bits cleared. For example, osdType 7 gives nDisplayOtherTypes 4, time
                    // true and name true. osdType 6 gives 4, false and true.
                    objDevOSDInfos.nDisplayOtherTypes = (nOSDType >> 2) << 2;

                    objDevOSDInfos.bIsDisplayTime = (nOSDType & (1)) == (1);
                    objDevOSDInfos.bIsDisplayName = ((nOSDType >> 1) & (1)) == (1);

                }

                // If the response has no dispPos, the caller's previous position is kept.
                if (objBack.dispPos != null)
                {
                    objDevOSDInfos.nDisplayPosition = objBack!.dispPos;
                }


            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. The return below still hands back the
                // last nResult assigned.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        public static int HandleSetNAAInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref bool bIsNAASet)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint unCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_NETWORK_ADAPTATION;

                string sPayload = "";

                byte[] aryMessageCmd;
                // The switch state is sent as 1 or 0 together with the channel.
                DevSetBusinessHelper.GetJsonChanEnableCmd(bIsNAASet ? 1 : 0, (uint)objDevParams._nOperateChannel, out aryMessageCmd);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, unCmdId, aryMessageCmd, ref sPayload, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                dynamic? objBack;
                // Only the status matters for a set. objBack is not read after this.
                DeviceCmdManager.ParseCmdRespToResult(ref sPayload, ref nResult, out objBack);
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

        public static int HandleGetNAAInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref bool bIsNAASet)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint unCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_NETWORK_ADAPTATION;

                string sPayload = "";

                byte[] aryMessageCmd;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out aryMessageCmd);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, unCmdId, aryMessageCmd, ref sPayload, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                dynamic? objBack;
                DeviceCmdManager.ParseCmdRespToResult(ref sPayload, ref nResult, out objBack);
                if (nResult != 0)
                {
                    return nResult;
                }

                // If the response has no enable field, bIsNAASet keeps the value the caller passed
                // in.
                if (objBack!.enable != null)
                {
                    bIsNAASet = objBack!.enable;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        
        public static int HandleGetHDRState(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.DevLightState objDevLEDState)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = 267386882;
                    return nResult;
                }
                
                string sPayload = "";
                string sCgi = "cmd=getHdrMode";
                // The query is plain ASCII, so the default encoding yields the same bytes whatever
                // the platform's code page.
                byte[] aryCgiBytes = System.Text.Encoding.Default.GetBytes(sCgi);
           
                // CGI calls target the device as a whole through _sDevUniqueKey. The operated
                // channel is not used.
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, aryCgiBytes, ref sPayload, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                dynamic? objBack;
                DeviceCmdManager.ParseCGIRespToResult(ref sPayload, ref nResult, out objBack);
                // Unlike the channel commands, this only stops when parsing produced no object. A
                // non-zero nResult with an object still lets mode be read.
                if (objBack == null)
                {
                    return nResult;
                }

                if (objBack!.mode != null)
                {
                    // Any non-zero mode counts as on. For example, mode 2 sets bIsHdrOn to true.
                    objDevLEDState.bIsHdrOn = ((int)objBack!.mode) != 0;
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        
        public static int HandleSetHDRState(
            DevSDKType nSDKType, 
            ref int nResult, 
            ref string sNotification, 
            in SetupViewDevParams objDevParams, 
            ref DeviceDefines.DevLightState objDevLEDState)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevLEDState))
                {
                    nResult = 267386882;
                    return nResult;
                }
                
                // A true bIsHdrOn gives "cmd=setHdrMode&mode=1".
                string sCgi = "cmd=setHdrMode&mode=" + (objDevLEDState.bIsHdrOn ? "1" : "0");
                byte[] aryCgiBytes = System.Text.Encoding.Default.GetBytes(sCgi);
                string sPayload = string.Empty;
                
                nResult = DeviceCmdManager.DoCGI(objDevParams._sDevUniqueKey, aryCgiBytes, ref sPayload, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                // The response body is never parsed. Both paths return nResult, so success rests
                // on DoCGI's code alone.
                if (nResult != 0 || StringHelper.IsEmpty(ref sPayload))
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

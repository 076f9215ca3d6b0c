/*
 * Reads and writes device settings: the clock, WiFi signal quality and disk recording options.
 * Each handler serializes a JSON request and encodes it with Encoding.Default. It then sends the
 * bytes through DeviceCmdManager.SetDevCommand with a command id and interprets the reply. Every
 * handler except the disk one first validates with SetupWindowHelper.CheckViewModule, and on
 * failure returns bad params without contacting the device. The status travels in nResult, which
 * is both a ref parameter and the return value. An exception is handed to ExceptionHelper, and
 * nResult is returned as it stood when the exception was thrown.
 */
using System;
using System.Text;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CyvaRia.Defines;
using CynoNia.SDK;
using CynoNia.Model.WinApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// Reads the device clock into an IVYSystemTime. objDevSysTime is replaced only after both
        /// the send and the response check succeed. On any failure the caller's object is left as
        /// it was passed in.
        /// </summary>
        public static int HandleGetIVYDeviceTime(ref int nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref IVYSystemTime objDevSysTime)
        {
            try
            {
                // The time object is validated along with the device parameters, although only the
                // channel selector is sent.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDevSysTime))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                JsonChanModel objChanIdx = new JsonChanModel();

                objChanIdx.channel = 0;       //T2 WiFi Device only have 1 channel

                string sRecvBuffer = "";
                // The channel selector is serialized to JSON and encoded with Encoding.Default, so
                // the bytes follow the platform's default encoding.
                string sBody = JsonConvert.SerializeObject(objChanIdx);
                byte[] pSendBuffer = System.Text.Encoding.Default.GetBytes(sBody);

                UInt32 cmdType = (UInt32)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SYSTEM_TIME;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdType, pSendBuffer, ref sRecvBuffer);

                // The reply and nResult are passed by ref, so the success check below sees this
                // call's verdict, not only the send status. Deserialization then reads whatever
                // buffer this call leaves.
                DeviceCmdManager.ParseCmdRespToResult(ref sRecvBuffer, ref nResult, out object _);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                objDevSysTime = JsonConvert.DeserializeObject<IVYSystemTime>(sRecvBuffer);

            }
            catch (Exception ex)
            {
                // If SetDevCommand already ran before the throw, its result code is what the
                // caller gets back.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// The out value is set to 0 before anything else. Callers therefore read 0 after failed
        /// validation, a failed command, a reply without quality, or an exception.
        /// </summary>
        public static int HandleGetCurrentWiFiDBM(ref int nResult, ref String sSDKNotification, in SetupViewDevParams objDevParams, out int nWiFiDBMFromDevice)
        {
            nWiFiDBMFromDevice = 0;
            try
            {
                // An empty string is passed as the second argument because there is no payload
                // object to validate.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                JsonChanModel objChanIdx = new JsonChanModel();

                objChanIdx.channel = 0;       //T2 WiFi Device only have 1 channel

                string sRecvBuffer = "";
                string sBody = JsonConvert.SerializeObject(objChanIdx);
                byte[] pSendBuffer = System.Text.Encoding.Default.GetBytes(sBody);

                UInt32 cmdType = (UInt32)CmdTypes.IVY_CMD_MAINTENANCE_GET_SERVICE_CONTROL;       //新的WIFI信号强度改为通过远程端口拿

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdType, pSendBuffer, ref sRecvBuffer);


                // The parsed reply comes back as dynamic, so the member lookups below are resolved
                // at runtime.
                DeviceCmdManager.ParseCmdRespToResult(ref sRecvBuffer, ref nResult, out dynamic obj);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                // quality is copied only when present. A value that cannot be converted to int
                // throws at runtime, the catch handles it, and the out value stays 0.
                if (obj.quality != null)
                {
                    nWiFiDBMFromDevice = obj.quality;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Sends the caller's IVYSystemTime as the request body. The ref object is not reassigned
        /// here.
        /// </summary>
        public static int HandleSetIVYDeviceTime(ref int nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref IVYSystemTime objDevSysTime)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDevSysTime))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }
                string sRecvBuffer = "";

                string sBody = JsonConvert.SerializeObject(objDevSysTime);
                byte[] pSendBuffer = System.Text.Encoding.Default.GetBytes(sBody);

                UInt32 cmdType = (UInt32)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SYSTEM_TIME;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdType, pSendBuffer, ref sRecvBuffer);

                // Only the result code is used; the parsed reply is discarded.
                DeviceCmdManager.ParseCmdRespToResult(ref sRecvBuffer, ref nResult, out object _);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Variant for DeviceSystemTime that sends a serialized, freshly constructed
        /// JsonStandardization object as the request.
        /// </summary>
        public static int HandleGetDeviceTime(ref int nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.DeviceSystemTime objDevSysTime)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                JsonStandardization objChanIdx = new JsonStandardization();
                string sRecvBuffer = "";

                string sBody = JsonConvert.SerializeObject(objChanIdx);
                byte[] pSendBuffer = System.Text.Encoding.Default.GetBytes(sBody);

                UInt32 cmdType = (UInt32)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SYSTEM_TIME;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdType, pSendBuffer, ref sRecvBuffer);

                // No ParseCmdRespToResult step here. Success is judged on the SetDevCommand code
                // alone, and the whole raw reply is deserialized.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                objDevSysTime = JsonConvert.DeserializeObject<CynoNia.Defines.DeviceDefines.DeviceSystemTime>(sRecvBuffer);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        public static int HandleSetDeviceTime(ref int nResult, ref String sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.DeviceSystemTime objDevSysTime)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDevSysTime))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                    return nResult;
                }

                // The value is copied to a local because IsEmpty takes it by ref. An empty server
                // name is replaced with "Auto" before serialization. Since objDevSysTime is a ref
                // parameter, the caller sees that change too.
                String sNtpServerVal = objDevSysTime.ntpServer;
                if (StringHelper.IsEmpty(ref sNtpServerVal))
                {
                    objDevSysTime.ntpServer = "Auto";
                }

                string sRecvBuffer = "";

                string sBody = JsonConvert.SerializeObject(objDevSysTime);

                byte[] pSendBuffer = System.Text.Encoding.Default.GetBytes(sBody);

                UInt32 cmdType = (UInt32)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SYSTEM_TIME;

                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdType, pSendBuffer, ref sRecvBuffer);

                // The reply is checked only to update nResult; nothing from it is written back
                // into objDevSysTime.
                DeviceCmdManager.ParseCmdRespToResult(ref sRecvBuffer, ref nResult, out object _);

                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// No CheckViewModule call here. nResult starts as FAILED, so an exception before
        /// SetDevCommand returns FAILED.
        /// </summary>
        public static int HandleGetDiskRecordConfig(in SetupViewDevParams objDevParams, ref NVRHardDiskInfos objDisk)
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
            try
            {
                string sRecvBuffer = "";
                // An empty body encodes to zero bytes, so the command carries no payload.
                string sBody = "";
                byte[] pSendBuffer = System.Text.Encoding.Default.GetBytes(sBody);

                UInt32 cmdType = (UInt32)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_NVR_DISK_RECORD;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdType, pSendBuffer, ref sRecvBuffer);

                DeviceCmdManager.ParseCmdRespToResult(ref sRecvBuffer, ref nResult, out dynamic obj);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                // Each field is copied only when the reply contains it, via Convert.ToInt32.
                // Missing fields leave objDisk's existing values untouched.
                if (obj.previewTime != null)
                {
                    objDisk.previewTime = Convert.ToInt32(obj.previewTime);
                }
                if (obj.diskRewrite != null)
                {
                    objDisk.diskRewrite = Convert.ToInt32(obj.diskRewrite);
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

/*
 * Reads a device's DDNS settings into the caller's config. It validates the view and config first,
 * then builds a JSON request for the device's model and operating channel and sends the get-DDNS
 * command. The reply is parsed into a status code and a dynamic object, and only the fields the
 * reply contains are copied across. Host name, user and password are URL-decoded before they are
 * stored.
 */
using CyvaRia.Defines;

using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

using System;
using System.Data.SqlTypes;
using System.Net.NetworkInformation;

using CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetNetworkBusiness
    {
        /// <summary>
        /// DDNS列表
        /// </summary>
        /// <param name="objDevParams">设备参数</param>
        /// <param name="objNetworkDDNSConfig">网络DDNS配置</param>
        /// <returns></returns>
        public static int HandleGetDDNSInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref NetworkDDNSConfig objNetworkDDNSConfig)
        {
            try
            {
                // When this check fails, the method stores a fixed error code in nResult and
                // returns it without contacting the device.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objNetworkDDNSConfig))
                {
                    return nResult = 267386882;
                }

                #region Get
                {
                    uint nCommand = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DDNS_CONFIG;
                    var bSendBuf = default(byte[]);
                    DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out bSendBuf);
                    string sRecvBuf = "";

                    // nResult first holds the send status, and ParseCmdRespToResult may replace it
                    // with the status carried in the reply.
                    nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCommand, bSendBuf, ref sRecvBuf);

                    dynamic jsonObj;
                    DeviceCmdManager.ParseCmdRespToResult(ref sRecvBuf, ref nResult, out jsonObj);
                    // A nonzero result from either the send or the reply leaves
                    // objNetworkDDNSConfig unchanged.
                    if (nResult != 0)
                    {
                        return nResult;
                    }

                    // A field missing from the reply keeps the caller's earlier value. Because the
                    // assignment is dynamic, a value of the wrong type throws at runtime and is
                    // handled by the catch below.
                    if (jsonObj.isEnable != null)
                    {
                        objNetworkDDNSConfig._bIsEnable = jsonObj.isEnable;
                    }

                    if (jsonObj.ddnsServer != null)
                    {
                        objNetworkDDNSConfig._nDDNSServerIndex = jsonObj.ddnsServer;
                    }

                    if (jsonObj.port != null)
                    {
                        objNetworkDDNSConfig._nPort = jsonObj.port;
                    }

                    if (jsonObj.hostName != null)
                    {
                        objNetworkDDNSConfig._sHostName = StringHelper.DecodeUrlToString((string)jsonObj.hostName);
                    }

                    if (jsonObj.user != null)
                    {
                        objNetworkDDNSConfig._sUserName = StringHelper.DecodeUrlToString((string)jsonObj.user);
                    }

                    if (jsonObj.password != null)
                    {
                        objNetworkDDNSConfig._sPassword = StringHelper.DecodeUrlToString((string)jsonObj.password);
                    }
                }
                #endregion

                return nResult;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller gets whatever nResult held when it
                // was raised, and any fields assigned before it stay set.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
    }
}

/*
 * Asks a device, through the command manager, for the devices its NVR search has found, and
 * refills the caller's list with one child node per reported entry. The command carries an empty
 * body. The reply is parsed into a dynamic object, and its result code decides whether the list
 * gets filled. Errors reach the caller as the return value, which is also written to nResult.
 * Exceptions go to the exception helper, and the method then returns whatever nResult held at that
 * point.
 */
using System;
using System.Text;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using System.Windows;
using CyvaRia.Model;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using Newtonsoft.Json.Linq;
using CynoNia.Model.Wins;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        public static int HandleRefreshIPCList(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.NVRSearchedIPCList objSearchedOnlineList)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objSearchedOnlineList))
                {
                    // Fixed error code for a failed view check; the list is not touched in this
                    // case.
                    nResult = 267386882;
                    return nResult;
                }

                // Cleared before the command is sent, so an error return leaves no entries from an
                // earlier search.
                objSearchedOnlineList.list?.Clear();

                var sResult = "";
                var jMsg = "";
                // An empty string encodes to zero bytes, so the search command carries no payload.
                var jMsgBytes = Encoding.Default.GetBytes(jMsg);
                var nCmdId = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SEARCH_DEVS_BY_NVR;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdId, jMsgBytes, ref sResult);

                dynamic resultJson;
                // Turns the reply text into resultJson and may overwrite nResult; any nonzero
                // value ends the method with the list still empty.
                DeviceCmdManager.ParseCmdRespToResult(ref sResult, ref nResult, out resultJson);
                if (nResult != 0)
                {
                    return nResult;
                }

                if (resultJson.list != null)
                    foreach (var item in resultJson.list)
                    {
                        var newChildNode = new NorvenixNVRChildNode();

                        // Each field is copied only when the reply contains it, so absent fields
                        // keep the node's defaults.
                        if (item.protocol != null)
                        {
                            newChildNode.protocol = Convert.ToInt32(item.protocol);
                        }
                        if (item.httpPort != null)
                        {
                            // The ushort cast keeps only the low 16 bits, so 65616 becomes 80 and
                            // -1 becomes 65535.
                            newChildNode.httpPort = (int)(ushort)Convert.ToInt32(item.httpPort);
                        }
                        if (item.mediaPort != null)
                        {
                            newChildNode.mediaPort = (int)(ushort)Convert.ToInt32(item.mediaPort);
                        }
                        if (item.mac != null)
                        {
                            newChildNode.mac = item.mac.ToString();
                        }
                        if (item.ip != null)
                        {
                            newChildNode.ip = item.ip.ToString();
                        }
                        if (item.xAddr != null)
                        {
                            newChildNode.xAddr = item.xAddr.ToString();
                        }
                        // Both online flags are set to 1 for every entry in the search result.
                        newChildNode.isOnLine = newChildNode.isOnline = 1;

                        byte[] devNameBytes = null;
                        if (item.devName != null)
                        {
                            // The name arrives Base64-encoded, and the decoded bytes are read as
                            // UTF-8.
                            devNameBytes = StringHelper.FromBase64String(item.devName.ToString());
                            newChildNode.devName = Encoding.GetEncoding("utf-8").GetString(devNameBytes);
                        }

                        objSearchedOnlineList.list.Add(newChildNode);
                    }
            }
            catch (Exception ex)
            {
                // Entries added before the exception stay in the list.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
    }
}

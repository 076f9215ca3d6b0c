/*
 * Turns one loosely typed camera record reported by a recorder into a NorvenixNVRChildNode and
 * appends it to the caller's result lists. Fields are read through dynamic member access, each
 * only when present: numeric fields go through Convert.ToInt32, and name fields are Base64-decoded
 * and then read as UTF-8. Which list gets the node depends on the search type, the isOnLine flag
 * and the channel number. Exceptions go to ExceptionHelper, so a record that fails while being
 * read adds nothing to either list.
 */
using CynoNia.Defines;
using CynoNia.SDK;
using System;
using System.Text;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// Both lists are passed by ref and only appended to, so their list members must already
        /// exist. nSearchType decides whether the online and channel filtering applies.
        /// </summary>
        private static void AnalyzeIPCInfosInNVR(DevSetBasicBusiness.SearchIPCInNVRType nSearchType, DevBrandType nDevBrandType, dynamic objIPCInfo, ref DeviceDefines.NVRSearchedIPCList objSearchedOnlineList, ref DeviceDefines.NVRSearchedIPCList objSearchedAddedList)
        {
            try
            {
                // A missing channel stays 0, which later counts as a valid non-negative channel.
                int channel = 0;
                if (objIPCInfo.channel != null)
                {
                    channel = Convert.ToInt32(objIPCInfo.channel);
                }
                DeviceDefines.NorvenixNVRChildNode norvenixNVRChildNode = new DeviceDefines.NorvenixNVRChildNode
                {
                    channel = channel
                };
                // Either spelling of the online flag is accepted, and isOnLine is checked first.
                // The value is copied into both the isOnline and isOnLine fields of the node.
                if (objIPCInfo.isOnLine != null)
                {
                    norvenixNVRChildNode.isOnline = (norvenixNVRChildNode.isOnLine = Convert.ToInt32(objIPCInfo.isOnLine));
                }
                else if (objIPCInfo.isOnline != null)
                {
                    norvenixNVRChildNode.isOnline = (norvenixNVRChildNode.isOnLine = Convert.ToInt32(objIPCInfo.isOnline));
                }
                if (objIPCInfo.protocol != null)
                {
                    norvenixNVRChildNode.protocol = Convert.ToInt32(objIPCInfo.protocol);
                }
                if (objIPCInfo.httpPort != null)
                {
                    norvenixNVRChildNode.httpPort = Convert.ToInt32(objIPCInfo.httpPort);
                }
                if (objIPCInfo.productType != null)
                {
                    norvenixNVRChildNode.productType = Convert.ToInt32(objIPCInfo.productType);
                }
                if (objIPCInfo.ip != null)
                {
                    norvenixNVRChildNode.ip = objIPCInfo.ip.ToString();
                }
                if (objIPCInfo.devName != null)
                {
                    // Name and user arrive Base64-encoded. The bytes from
                    // StringHelper.FromBase64String are decoded as UTF-8.
                    string sDevNameBase64 = objIPCInfo.devName.ToString();
                    byte[] arrDevNameBytes = StringHelper.FromBase64String(sDevNameBase64);
                    norvenixNVRChildNode.devName = Encoding.GetEncoding("utf-8").GetString(arrDevNameBytes);
                }
                if (objIPCInfo.usr != null)
                {
                    string sUserBase64 = objIPCInfo.usr.ToString();
                    byte[] arrUserBytes = StringHelper.FromBase64String(sUserBase64);
                    norvenixNVRChildNode.usr = Encoding.GetEncoding("utf-8").GetString(arrUserBytes);
                }
                // For this search type the node goes only into the added list. It skips
                // manufacturer, MAC and online handling, so those fields stay as read above.
                if (nSearchType == DevSetBasicBusiness.SearchIPCInNVRType.NSIT_BECAUSE_OF_IPC)
                {
                    objSearchedAddedList.list.Add(norvenixNVRChildNode);
                    return;
                }
                string sManufacturer = string.Empty;
                if (objIPCInfo.manufacturer != null)
                {
                    sManufacturer = objIPCInfo.manufacturer.ToString();
                }
                // The manufacturer bytes are decoded with the system default encoding, not UTF-8.
                // On a match with the fixed name, productType and protocol are set to 16,
                // replacing the values read earlier.
                if (sManufacturer != null && sManufacturer.Length > 0)
                {
                    byte[] arrManufacturerBytes = StringHelper.FromBase64String(sManufacturer);
                    if (StringHelper.Compare(Encoding.Default.GetString(arrManufacturerBytes), "hankvision", true))
                    {
                        norvenixNVRChildNode.productType = 16;
                        norvenixNVRChildNode.protocol = 16;
                    }
                }
                bool bIsOnLine = false;
                // Only the isOnLine spelling counts here. A record that carries just isOnline = 1
                // is treated as offline and dropped.
                if (objIPCInfo.isOnLine != null && Convert.ToInt32(objIPCInfo.isOnLine) == 1)
                {
                    bIsOnLine = true;
                }
                if (objIPCInfo.macAddr != null)
                {
                    norvenixNVRChildNode.mac = (norvenixNVRChildNode.macAddr = objIPCInfo.macAddr.ToString());
                }
                // Offline records go to no list. An online record with channel -1 goes to the
                // online list only. An online record with channel 3, or with no channel (so 0),
                // goes to both lists.
                if (channel < 0 || !bIsOnLine)
                {
                    if (bIsOnLine)
                    {
                        objSearchedOnlineList.list.Add(norvenixNVRChildNode);
                    }
                    return;
                }
                objSearchedOnlineList.list.Add(norvenixNVRChildNode);
                objSearchedAddedList.list.Add(norvenixNVRChildNode);
            }
            catch (Exception ex)
            {
                // Any failure while reading the record is routed to
                // ExceptionHelper.ExceptionParser, and the partly built node is discarded.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

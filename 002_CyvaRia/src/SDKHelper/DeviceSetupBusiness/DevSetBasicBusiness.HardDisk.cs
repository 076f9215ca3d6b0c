/*
 * Asks a device for its hard-disk information and copies the reply into an NVRHardDiskInfos object
 * passed by reference. It sends an empty get-disk-info command through DeviceCmdManager and parses
 * the reply into a dynamic object. It then reads the device type from the VMS flags: NVR replies
 * carry a list of disks, while other devices report one disk in flat fields.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Text;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// Returns the same status code it stores in nResult, so callers can use either. Disk
        /// entries are appended to objDisk.info and never cleared first, so calling this twice on
        /// one object duplicates them.
        /// </summary>
        public static int HandleGetHardDisk(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DeviceDefines.NVRHardDiskInfos objDisk)
        {
            try
            {
                // Fails early with a fixed error code when the view and device parameters don't
                // pass the module check; no command is sent.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDisk))
                    return (nResult = 267386882);

                string sSendContent = "";
                string sRecBuf = "";
                // The request body is empty, so an empty byte array is sent.
                byte[] bySendBuf = Encoding.Default.GetBytes(sSendContent);
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DISK_INFO;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, bySendBuf, ref sRecBuf);
                // Parsing may overwrite nResult with the device's own result code, so it is
                // checked only after this call.
                DeviceCmdManager.ParseCmdRespToResult(ref sRecBuf, ref nResult, out dynamic objResp);
                if (nResult != 0)
                    return nResult;

                DevFlagsFromVMS objDevFlagsFromVms = null;
                // If no VMS flags are available, nResult is still 0 here, so the call reports
                // success and leaves objDisk unfilled.
                if (objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVms) == null)
                    return nResult;
                if ((int)objDevFlagsFromVms._nSDKDefinedDevType == (int)SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    //NVR--DiskCnt--DiskIndex--storaged--HardDiskInfo
                    if (objResp.previewTime != null)
                    {
                        objDisk.previewTime = Convert.ToInt32(objResp.previewTime);
                    }
                    if (objResp.diskRewrite != null)
                    {
                        objDisk.diskRewrite = Convert.ToInt32(objResp.diskRewrite);
                    }
                    if (objResp.info != null)
                    {
                        // Adds one property entry for each element of the reply's info array;
                        // index is never set on this path.
                        foreach (dynamic objDiskInfo in objResp.info)
                        {
                            DeviceDefines.NVRHardDiskProperty objDiskProperty = new DeviceDefines.NVRHardDiskProperty();
                            objDiskProperty.totalSpace = Convert.ToUInt64(objDiskInfo.totalSpace);
                            objDiskProperty.freeSpace = Convert.ToUInt64(objDiskInfo.freeSpace);
                            objDiskProperty.canFormat = Convert.ToInt32(objDiskInfo.canFormat);
                            objDiskProperty.type = Convert.ToInt32(objDiskInfo.type);
                            objDiskProperty.status = Convert.ToInt32(objDiskInfo.status);
                            objDisk.info.Add(objDiskProperty);
                        }
                    }
                }
                else
                {
                    //DVR
                    HandleGetDiskRecordConfig(objDevParams, ref objDisk);
                    // Builds the single disk record that non-NVR devices report; fields missing
                    // from the reply keep their defaults.
                    var onlyOneHardDisk = new DeviceDefines.NVRHardDiskProperty();

                    //总硬盘容量
                    if (objResp.totalSpace != null)
                    {
                        onlyOneHardDisk.totalSpace = Convert.ToUInt64(objResp.totalSpace);
                    }

                    //剩余硬盘容量
                    if (objResp.freeSpace != null)
                    {
                        onlyOneHardDisk.freeSpace = Convert.ToUInt64(objResp.freeSpace);

                    }

                    //硬盘状态  0:未识别状态, 1:表示正常状态, 2:表示故障状态
                    if (objResp.state != null)
                    {
                        onlyOneHardDisk.status = Convert.ToInt32(objResp.state);
                    }

                    //物理位置  0表示对应硬盘接口0，物理位置   1表示对应硬盘接口1，物理位置
                    if (objResp.busType != null)
                    {
                        onlyOneHardDisk.type = Convert.ToInt32(objResp.busType);
                    }

                    //index--int;硬盘的序列号
                    if (objResp.index != null)
                    {
                        onlyOneHardDisk.index = Convert.ToInt32(objResp.index);
                    }

                    // Always marked formattable, whatever the device reports.
                    onlyOneHardDisk.canFormat = 1;
                    objDisk.info.Add(onlyOneHardDisk);
                }

            }
            catch (Exception exp)
            {
                // Exceptions are not rethrown. The method returns whatever nResult held when the
                // failure happened, which can be 0 even if objDisk is only partly filled.
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            return nResult;
        }
    }
}

/*
 * Requests disk information from a device and turns the reply into a StorageInfos entry for the
 * setup view. HandleGetDiskInfomation checks the view inputs and builds channel extra data. It
 * then sends the disk-info command through DeviceCmdManager and parses the JSON reply into a
 * dynamic object. Each field present in the reply is copied into a new entry, with numeric bus
 * type and state codes mapped to localized text. The caller's list is cleared before sending, so
 * it ends empty when the call stops early and holds at most one entry on success.
 */
using System;
using System.Collections.Generic;

using CyvaRia.Defines;
using CynoNia.Defines.DeviceDefines;
using static CynoNia.Defines.LanguageDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 设备参数设置 -- 基础类
    /// </summary>
    public partial class DevSetBasicBusiness
    {
        #region =================================== 开放 Public ===================================
        /// <summary>
        /// 通用获取数据接口:获取磁盘SMART信息(18)
        /// </summary>
        /// <param name="nResult">返回：输出返回值 | IN</param>
        /// <param name="sNotification">返回：输出返回值描述 | In|Out</param>
        /// <param name="objDevParams">输入：设备参数 | IN</param>
        /// <param name="listStorageInfos">返回：存储信息 | IN|Out</param>
        /// <returns>成功返回0，失败返回错误ID</returns>
        public static int HandleGetDiskInfomation(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref List<StorageInfos> listStorageInfos)
        {
            try
            {
                // If the check fails, the list is left untouched and nResult is set to the fixed
                // error code, which is also returned.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, listStorageInfos))
                {
                    return nResult = 267386882;
                }
                listStorageInfos.Clear();

                #region 发送获取指令
                uint nCmdId = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DISK_INFO;
                string sRetMsg = ""; // 返回的JSON消息
                byte[] szExtraData = null;
                // Extra data carries the device model and operating channel and is sent together
                // with the command.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out szExtraData);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdId, szExtraData, ref sRetMsg);

                dynamic objRetData;
                // nResult is passed by reference so the parser can update it from the reply; any
                // nonzero value after parsing ends the call with that code.
                DeviceCmdManager.ParseCmdRespToResult(ref sRetMsg, ref nResult, out objRetData);
                if (nResult != 0)
                {
                    return nResult;    // 失败
                }
                #endregion

                #region 解析列表数据
                // When the reply has an info member, the method returns the current result, 0 at
                // this point, without adding an entry, leaving the list empty.
                if (objRetData.info != null)
                {
                    return nResult;
                }
                StorageInfos objStoInfos = new StorageInfos();

                // 储存器路径与名称
                if (objRetData.name != null)
                {
                    objStoInfos.sPath = objRetData.name;
                    // The name is the text after the last slash, e.g. "/mnt/sda1" gives "sda1"; a
                    // path with no slash keeps the whole string because LastIndexOf returns -1.
                    objStoInfos.sName = objStoInfos.sPath.Substring(objStoInfos.sPath.LastIndexOf('/') + 1);
                }
                // 剩余容量
                if (objRetData.freeSpace != null)
                {
                    // A negative or non-numeric value makes the conversion throw, which the catch
                    // below handles.
                    objStoInfos.nFreeSpace = Convert.ToUInt64(objRetData.freeSpace.ToString());
                }
                // 总容量
                if (objRetData.totalSpace != null)
                {
                    objStoInfos.nTotalSpace = Convert.ToUInt64(objRetData.totalSpace.ToString());
                }
                // 总线ID
                if (objRetData.busId != null)
                {
                    objStoInfos.nSequence = (int)objRetData.busId;
                }
                // 总线类型
                if (objRetData.busType != null)
                {
                    objStoInfos.nType = (int)objRetData.busType;
                    // Codes outside 0 to 2 keep nType but leave sType unset.
                    switch (objStoInfos.nType)
                    {
                        case 0: // 未知磁盘类型
                            objStoInfos.sType = _objDiskType0.ToString();
                            break;
                        case 1: //本地磁盘
                            objStoInfos.sType = _objDiskType1.ToString();
                            break;
                        case 2: //外网磁盘
                            objStoInfos.sType = _objDiskType2.ToString();
                            break;
                        default:
                            break;
                    }
                }
                // 状态
                if (objRetData.state != null)
                {
                    // As with bus type, a state outside 0 to 2 leaves sStatus unset.
                    switch ((int)objRetData.state)
                    {
                        case 0: //正常
                            objStoInfos.sStatus = _objDiskState0.ToString();
                            break;
                        case 1: //挂载
                            objStoInfos.sStatus = _objDiskState1.ToString();
                            break;
                        case 2: //未知
                            objStoInfos.sStatus = _objDiskState2.ToString();
                            break;
                        default:
                            break;
                    }
                }
                // 能否格式化
                if (objRetData.canFormat != null)
                {
                    // Only the value 1 counts as formattable.
                    objStoInfos.bCanFormat = ((int)objRetData.canFormat == 1) ? true : false;
                }
                // 储存器信息
                objStoInfos.sSpaceInfo = StringHelper.CaculateMemorySpaceFromKB(objStoInfos.nFreeSpace) + " / " + StringHelper.CaculateMemorySpaceFromKB(objStoInfos.nTotalSpace);
                // The space text formats free and total as kilobyte counts, so fields missing from
                // the reply show their initial values.
                listStorageInfos.Add(objStoInfos);
                #endregion
            }
            catch (Exception objE)
            {
                // The exception is logged and not rethrown, so the method returns whatever nResult
                // held when it occurred, possibly 0 with an empty list.
                ExceptionHelper.ExceptionParser(false, ref objE, true);
            }
            return nResult;
        }
        #endregion
    }
}

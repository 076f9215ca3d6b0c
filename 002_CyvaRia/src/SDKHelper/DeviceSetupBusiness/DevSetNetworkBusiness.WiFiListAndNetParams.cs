/*
 * Reads and writes a device's network settings by sending JSON command bodies through
 * DeviceCmdManager and turning the replies into models. The Wi-Fi access point list is fetched in
 * pages of five entries. Each page becomes WirelessInfos entries, each with a signal level and a
 * localized encryption name. Wired IP parameters and port settings are written by serializing the
 * caller's model as the command body. After a successful IP write, the stored device record is
 * updated and the device is logged out. Every public handler first checks the view module, reports
 * its outcome through nResult, and passes exceptions to ExceptionHelper.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using CynoNia.Defines.DeviceDefines;

/// <summary>
/// 设备网络设置业务
/// </summary>
namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetNetworkBusiness
    {
        /// <summary>
        /// 处理设备获取 无线路由列表
        /// </summary>
        /// <param name="nResult">用于输出错误码</param>
        /// <param name="sNotification">用于输出提示消息</param>
        public static int HandleGetWirelessInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, out int nTotalWiFiNumber, out List<WirelessInfos> listWiFiInfos)
        {
            // wifiJArray holds the most recently parsed page. The outputs are reset so that a
            // failed module check leaves the caller with a count of 0 and a null list.
            JArray wifiJArray = null;
            nTotalWiFiNumber = 0;
            listWiFiInfos = null;
            try
            {
                //1.检查下载模块是否存在
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    // When the module check fails, this fixed error code is stored in nResult and
                    // returned without contacting the device.
                    nResult = 267386882;
                    return nResult;
                }
                //2.构建指令 只能读取 不能下发设置
                string sDevResponse = "";
                uint nCommandID = (uint)(CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_WIFI_AP_LIST);//获取路由列表信息
                byte[] arrCmdToDev;
                // The first request sends the model and channel body under the access point list
                // command id. Its nResult decides whether the paging loop below runs at all,
                // because the loop requires nResult to be 0.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrCmdToDev);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommandID, arrCmdToDev, ref sDevResponse);
                int index = 0;
                // nStartNo is the offset of the next page and nRecordNeed is the count the device
                // last reported. The value 1024 is only an upper bound until the first reply
                // supplies totalCnt.
                uint nStartNo = 0, nRecordNeed = 5;
                nTotalWiFiNumber = 1024;
                listWiFiInfos = new List<WirelessInfos>();
                //3.分次请求数据
                nCommandID = (uint)(CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_WIFI_AP_LIST);
                dynamic objRespFromDevJson = null;
                // The loop ends when the offset reaches the total, when a reply reports zero
                // records, or when a command fails. Example: with totalCnt 12, pages are requested
                // at offsets 0, 5 and 10 (curCnt 5, 5, 2), and the offset then reaches 12, so the
                // loop stops.
                while (nStartNo < nTotalWiFiNumber && nRecordNeed > 0 && nResult == 0)
                {
                    try
                    {
                        //3.1 构建指令
                        string sCommand = "{\"startNo\":" + nStartNo.ToString() + ",";
                        sCommand += "\"cnt\":5}";
                        arrCmdToDev = Encoding.Default.GetBytes(sCommand);
                        //3.2 发送指令
                        nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommandID, arrCmdToDev, ref sDevResponse, nTimeOut: 25000);
                        //3.3 解析数据
                        DeviceCmdManager.ParseCmdRespToResult(ref sDevResponse, ref nResult, out objRespFromDevJson);
                        // A failed page returns at once, and the entries already added stay in
                        // listWiFiInfos.
                        if (nResult != 0)
                        {
                            return nResult;
                        }
                        // If any of the three fields is missing, the query ends with nResult still
                        // 0, so the caller sees success with whatever entries were collected so
                        // far.
                        if (objRespFromDevJson.APInfo == null || objRespFromDevJson.totalCnt == null || objRespFromDevJson.curCnt == null)
                        {
                            return nResult;
                        }
                        // totalCnt replaces the 1024 bound, and curCnt sets how far the offset
                        // advances in the finally block.
                        nTotalWiFiNumber = (int)objRespFromDevJson.totalCnt;
                        nRecordNeed = (uint)objRespFromDevJson.curCnt;
                        if (objRespFromDevJson.APInfo != null)
                        {
                            StringHelper.ParseDynamicToJArray(objRespFromDevJson.APInfo, out wifiJArray);
                        }
                        // index is passed by reference so that Sequence numbers keep counting
                        // across pages instead of restarting on each page.
                        AnalysisWiFiInfos(ref index, ref wifiJArray, ref listWiFiInfos);
                    }
                    catch(Exception ex)
                    {
                        // An exception inside a page is logged and the loop goes on. The finally
                        // block still advances the offset by the last reported count, so that page
                        // is skipped rather than retried.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    finally
                    {
                        nStartNo += nRecordNeed;
                    }
                }

                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
        /// <summary>
        /// Appends one WirelessInfos per array element. nIndex is incremented before use, so on the
        /// first page Sequence starts at 1.
        /// </summary>
        private static void AnalysisWiFiInfos(ref int nIndex, ref JArray objWiFiListJArray, ref List<WirelessInfos> listWiFiInfos)
        {
            try
            {
                if (objWiFiListJArray == null)
                {
                    return;
                }
                // These values live outside the loop, so an entry that lacks a field inherits that
                // field's value from the previous entry.
                byte[] arrBytesData = null;
                bool bIsEncryption = false;//是否加密
                int nEncryptType = 0;//加密方式
                int nQuality = 0;  //信号质量
                //1.遍历WiFi数组 进行数据的导入
                for (int i = 0; i < objWiFiListJArray.Count; i++)
                {
                    nIndex += 1;
                    if (objWiFiListJArray[i]["ssid"] != null)
                    {
                        // The SSID arrives Base64-encoded. It is decoded to bytes here and read as
                        // UTF-8 when the entry is built.
                        arrBytesData = StringHelper.FromBase64String((objWiFiListJArray[i]["ssid"]).ToString());
                    }
                    if (objWiFiListJArray[i]["encryption"] != null)
                    {
                        // Only the value 1 marks the network as encrypted; any other number means
                        // not encrypted.
                        bIsEncryption = (int)objWiFiListJArray[i]["encryption"] == 1 ? true : false;
                    }
                    if (objWiFiListJArray[i]["encryptType"] != null)
                    {
                        nEncryptType = (int)objWiFiListJArray[i]["encryptType"];
                    }
                    if (objWiFiListJArray[i]["quality"] != null)
                    {
                        nQuality = (int)objWiFiListJArray[i]["quality"];
                    }

                    // Raw quality is mapped to levels 1 to 4. For example, raw 30 gives 2, raw 50
                    // gives 3 and raw 70 gives 4; any negative raw value gives 0.
                    if (nQuality >= 0 && nQuality < 25)
                    {
                        nQuality = 1;//1-低信号
                    }
                    else if (nQuality >= 25 && nQuality < 35)
                    {
                        nQuality = 2;//2-中等信号
                    }
                    else if (nQuality >= 35 && nQuality < 65)
                    {
                        nQuality = 3;//3-良好信号
                    }
                    else if (nQuality >= 65)
                    {
                        nQuality = 4;//4-好信号
                    }
                    else
                    {
                        nQuality = 0;//0-无信
                    }
                    // If the first entry has no ssid, arrBytesData is still null and GetString
                    // throws. That exception is caught below, and the remaining entries of this
                    // page are not processed.
                    WirelessInfos objWiFiInfos = new WirelessInfos()
                    {
                        Sequence = nIndex,
                        SSID = Encoding.UTF8.GetString(arrBytesData),
                        Quality = nQuality,
                        IsEncryption = bIsEncryption,
                        EncryptionType = nEncryptType, //加密方式
                        EncryptionTypeName=GetEncryptString(bIsEncryption,nEncryptType),//加密方式名
                    };
                    listWiFiInfos.Add(objWiFiInfos);

                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// An unencrypted network always gets the None text, whatever its type. For encrypted
        /// networks, types 1 to 4 map to WEP, WPA, WPA2 and WPAEx, and 0 or any other value falls
        /// back to None.
        /// </summary>
        private static string GetEncryptString(bool bIsEncryption,int nEncryptType)
        {
            string sEncryptTypeName = "";
            try
            {
                sEncryptTypeName = LanguageDefines._objNone.ToString();
                if (!bIsEncryption)
                {
                    return sEncryptTypeName;
                }
                switch (nEncryptType)
                {
                    case 1:
                        sEncryptTypeName = LanguageDefines._objWEP.ToString();
                        break;
                    case 2:
                        sEncryptTypeName = LanguageDefines._objWPA.ToString();
                        break;

                    case 3:
                        sEncryptTypeName = LanguageDefines._objWPA2.ToString();
                        break;
                    case 4:
                        sEncryptTypeName = LanguageDefines._objWPAEx.ToString();
                        break;
                    case 0:
                    default:
                        sEncryptTypeName = LanguageDefines._objNone.ToString();
                        break;

                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sEncryptTypeName;
            
        }
        /// <summary>
        /// Sends the model and channel body under the net-param read command. On success it
        /// replaces objNVRIPParams with the reply deserialized as DevIPSetParams.
        /// </summary>
        public static int HandleGetDevNetParams(bool bIsCallFromSetup, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevIPSetParams objNVRIPParams)
        {
            try
            {
                //1.检查下载模块是否存在
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objNVRIPParams))
                {
                    nResult = 267386882;
                    return nResult;
                }
                //2.构建指令并发送
                byte[] arrCmdToDev;
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out arrCmdToDev);
                uint nCommandID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_NET_PARAM;//获取设备基础信息ip,port包含子命令  
                string sDevResponse = "";
                // bIsCallFromSetup is only forwarded to SetDevCommand.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommandID, arrCmdToDev, ref sDevResponse, bIsCallFromSetup: bIsCallFromSetup);
                //3.解析返回数据

                object objRespFromDevJson;
                DeviceCmdManager.ParseCmdRespToResult(ref sDevResponse, ref nResult, out objRespFromDevJson);
                // On a device error, objNVRIPParams keeps the value the caller passed in.
                if (nResult != 0)
                {
                    return nResult;
                }
                // The DevIPSetParams are read from sDevResponse after parsing, not from
                // objRespFromDevJson.
                objNVRIPParams = JsonConvert.DeserializeObject<DevIPSetParams>(sDevResponse);
            }
            catch (Exception ex)
            {
                // Deserialization errors are also logged here, and nResult keeps the value the
                // device returned.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// 设置设备有线网络参数IP地址-可重新登录至设备
        /// </summary>
        public static int HandleSetDevNetParams(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevIPSetParams objIPSetting)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objIPSetting))
                {
                    nResult = 267386882;
                    return nResult;
                }
                DevBaseInfos objDevBaseInfos = null;
                // Without base infos, the method returns nResult exactly as the caller supplied
                // it, and no command is sent.
                if(objDevParams.GetDevBaseInfos(ref objDevBaseInfos) == null)
                {
                    return nResult;
                }
                
                string sDevResponse = "";
                // The whole objIPSetting object is serialized as the command body and encoded with
                // Encoding.Default.
                string sCmdToDev = JsonConvert.SerializeObject(objIPSetting);
                byte[] arrCmdToDev = Encoding.Default.GetBytes(sCmdToDev);
                uint nCommandID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_NET_PARAM; //设置设备基础信息ip,port包含子命令
                // This write gets a 40 second timeout, the longest used in this code.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommandID, arrCmdToDev, ref sDevResponse, nTimeOut: 40000);

                object objRespFromDevJson;
                DeviceCmdManager.ParseCmdRespToResult(ref sDevResponse, ref nResult, out objRespFromDevJson);
                if (nResult != 0)
                {
                    return nResult;
                }
                //修改后，更新设备信息并登出设备
                if (objIPSetting.ip != null || objIPSetting.httpPort > 0)
                {
                    // The stored record is updated only when an ip is given or httpPort is
                    // positive. It keeps the existing user and password and takes the new address
                    // and port.
                    DeviceInfosModule.FindNModifyDevice(false, ref objDevBaseInfos, objDevBaseInfos._objInfoInDb.User, 
                        objDevBaseInfos._objInfoInDb.Password, objIPSetting.ip, objIPSetting.httpPort);
                }
                // Once the device accepts the settings it is logged out, so the next access
                // reconnects using the possibly changed address and port.
                DeviceInfoManager.LogoutDevice(LoginMode.LoginForPlay, objDevParams._sDevUniqueKey, true, false, false);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// 设置端口信息
        /// </summary>
        public static int HandleSetPortInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevNetPortInfo objPortParams)
        {
            try
            {
                // This follows the same check, serialize, send and parse steps as the IP write.
                // After success it neither updates the stored record nor logs the device out.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objPortParams))
                {
                    nResult = 267386882;
                    return nResult;
                }
                uint nCommandID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PORT_INFO; //设置设备端口
                string sDevResponse = "";
                string sCmdToDev = JsonConvert.SerializeObject(objPortParams);
                byte[] arrCmdToDev = Encoding.Default.GetBytes(sCmdToDev);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommandID, arrCmdToDev, ref sDevResponse);
                object objRespFromDevJson;
                // The parse step can turn a transport success into a device-reported error in
                // nResult, and that error is then returned.
                DeviceCmdManager.ParseCmdRespToResult(ref sDevResponse, ref nResult, out objRespFromDevJson);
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

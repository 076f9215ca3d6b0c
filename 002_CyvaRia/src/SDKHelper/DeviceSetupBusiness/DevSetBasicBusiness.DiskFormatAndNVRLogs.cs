/*
 * Builds device commands for saving disk settings, formatting storage and reading logs, sends them
 * through DeviceCmdManager.SetDevCommand and turns the reply into an integer result that callers
 * also get through the ref nResult parameter. Each public handler first runs
 * SetupWindowHelper.CheckViewModule and returns 267386882 without contacting the device when that
 * check fails. Both format overloads pass the raw send result, and then the parsed reply, through
 * TranslateFormatError, so callers see remapped codes. The log handler requests pages in a loop
 * and then hands the NVRLogInfos it built up to FillNVRLogsToUISource, which splits each
 * '+'-separated entry into a display row.
 */
using System;
using System.Collections.ObjectModel;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using Newtonsoft.Json;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        #region Hard Disk

        /// <summary>
        /// Sends the disk settings as JSON with IVY_CTRL_MSG_SET_STROGE_CONFIG. Returns 267386882 if the view check
        /// fails. Otherwise returns the device result after the response is parsed, where 0 means
        /// success. An exception is logged and leaves nResult as it was at that point.
        /// </summary>
        public static int HandleSetHardDisk(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.NVRHardDiskInfos objDisk)
        {
            try
            {
                // Failing the check returns before any serialization or device call is made.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDisk))
                {
                        nResult = 267386882;
                        return nResult;
                }
                string  sCmdRespContent = string.Empty;
                // Newtonsoft serializes the public members with default settings, so the JSON
                // field names follow the member names unless the type carries attributes that
                // rename them.
                string jsonString = JsonConvert.SerializeObject(objDisk);
                // Encoding.Default depends on the runtime: it is the ANSI code page on .NET
                // Framework and UTF-8 on .NET Core and later, so any non-ASCII text in the
                // settings is encoded accordingly.
                byte[] bData = System.Text.Encoding.Default.GetBytes(jsonString);
                uint cmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_STROGE_CONFIG;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdID, bData, ref sCmdRespContent);
                // nResult is passed by ref, so parsing the reply can change the code returned
                // below; the parsed payload itself is discarded.
                DeviceCmdManager.ParseCmdRespToResult(ref sCmdRespContent, ref nResult, out object _);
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

        #endregion

        #region Format Disk

        /// <summary>
        /// Formats one storage unit using IVY_CTRL_MSG_DISK_FORMAT. The JSON is built by hand from the
        /// channel, the sequence number and the type. The timeout is 15 s.
        /// </summary>
        public static int HandleFormatDisk(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref CynoNia.Defines.DeviceDefines.StorageInfos objStorageInfos)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objStorageInfos))
                {
                        nResult = 267386882;
                        return nResult;
                }
                uint cmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DISK_FORMAT;
                string sCmdRespContent = string.Empty;
                // With channel 1, sequence 2 and type 0, this produces
                // {"channel":1,"diskId":2,"type":0}.
                string parameterStr = "{" +
                                      "\"channel\":" + objDevParams._nOperateChannel +
                                      ",";
                parameterStr += "\"diskId\":" + objStorageInfos.nSequence + ",";
                parameterStr += "\"type\":" + objStorageInfos.nType + "}";

                byte[] bData = System.Text.Encoding.Default.GetBytes(parameterStr);

               
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdID, bData, ref sCmdRespContent, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                // The send result is translated first, and the reply is parsed only when the
                // translated code is 0, so a failed send never reaches ParseCmdRespToResult.
                TranslateFormatError(ref nResult, ref sNotification);

                if (nResult == 0)
                { 
                    DeviceCmdManager.ParseCmdRespToResult(ref sCmdRespContent, ref nResult, out object _);

                    // The code is translated again because parsing can produce a new one; 0 passes
                    // through unchanged and any unlisted code becomes 1.
                    TranslateFormatError(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }


            return nResult;
        }

        /// <summary>
        /// Formats using the serialized NVRFormatDisk with the same command, IVY_CTRL_MSG_DISK_FORMAT. The timeout is
        /// 120 s here, compared with 15 s for the storage overload.
        /// </summary>
        public static int HandleFormatDisk(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams,
            ref CynoNia.Defines.DeviceDefines.NVRFormatDisk objNVRFormatDisk)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objNVRFormatDisk))
                {
                        nResult = 267386882;
                        return nResult;
                }
                string  sCmdRespContent = string.Empty;
                string jsonString = JsonConvert.SerializeObject(objNVRFormatDisk);
                byte[] bData = System.Text.Encoding.Default.GetBytes(jsonString);
                uint cmdID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DISK_FORMAT;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, cmdID, bData, ref sCmdRespContent, 120*1000);

                TranslateFormatError(ref nResult, ref sNotification);

                // This uses the same two-stage check as the storage overload: the reply is parsed
                // only after a send that translates to 0.
                if(nResult == 0)
                { 
                    DeviceCmdManager.ParseCmdRespToResult(ref sCmdRespContent, ref nResult, out object _);

                    TranslateFormatError(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }


            return nResult;
        }

        /// <summary>
        /// Remaps format codes in place. For -15 and -1 the value is kept, but sNotification is set
        /// to the localized format-error text. -11, -8 and -3 become 16, -16 and -12 become 12, 0
        /// stays 0, and every other value becomes 1. For example, a send result of -8 reaches the
        /// caller as 16 with sNotification untouched.
        /// </summary>
        private static void TranslateFormatError(ref int nResult, ref string sNotification)
        {
            try
            {
                switch (nResult)
                {
                    // These two cases are the only ones that leave nResult negative, because every
                    // mapped code is positive.
                    case -15:
                    case -1:
                        sNotification = CynoNia.Defines.LanguageDefines._objFormatError.ToString();
                        break;
                    case -11:
                    case -8:
                    case -3:
                        nResult = 16;
                        break;
                    case -16:
                    case -12:
                        nResult = 12;
                        break;
                    case 0:
                        break;
                    default:
                        nResult = 1;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Log

        /// <summary>
        /// Reads the logs for a time range page by page and always fills listIPCLogInfos in the
        /// finally block, even after a failure or an exception, with whatever pages were fetched
        /// before that point. Returns 267386882 when the view check fails, and leaves
        /// listIPCLogInfos null in that case.
        /// </summary>
        public static int HandleGetAllNVRLogsForMergePlaybackInfos(
            CynoNia.SDK.SDKDefinedDevType nDevType,
            int nChannel,
            CynoNia.Defines.DeviceDefines.NVRLogSearchType nNVRLogSearchType, long nDstUTCBeginTimeTicks,
            long nDstUTCEndTimeTicks,
            ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, out ObservableCollection<CynoNia.Defines.DeviceDefines.IPCLogInfos> listIPCLogInfos)
        {
            // Both locals are set before the view check, so the out parameter is assigned on every
            // path. On the early return the finally block still runs but skips filling, because
            // objNVRLogInfos is still null.
            listIPCLogInfos = null;
            CynoNia.Defines.DeviceDefines.NVRLogInfos objNVRLogInfos = null;

            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams))
                {
                        nResult = 267386882;
                        return nResult;
                }

                objNVRLogInfos = new CynoNia.Defines.DeviceDefines.NVRLogInfos();

                // The first request asks for 100 entries. NVR devices count pages from 1 and other
                // devices from 0, and the channel is converted with DeviceHelper.ChannelBit before
                // it is sent.
                CynoNia.Defines.DeviceDefines.NVRLogReqParams objNVRLogReqParams =
                    new CynoNia.Defines.DeviceDefines.NVRLogReqParams
                    {
                        channel = DeviceHelper.ChannelBit(nChannel),
                        logType = (int)nNVRLogSearchType,
                        page = nDevType == CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_NVR ? 1 : 0,
                        startTime = nDstUTCBeginTimeTicks,
                        endTime = nDstUTCEndTimeTicks,
                        count = 100
                    };
                
                HandleGetNVRLogs(nDevType == CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_NVR, true, ref nResult, ref sNotification, in objDevParams,
                    ref objNVRLogReqParams, ref objNVRLogInfos, out var nvrOver255);

                if (nResult != 0)
                {
                    return nResult;
                }


                //判断是否需要再请求日志
                if (!nvrOver255)
                {
                    // When nvrOver255 is false, the page size used for the page count drops to 10,
                    // and the later requests are made with this changed count in
                    // objNVRLogReqParams.
                    objNVRLogReqParams.count = 10;
                }

                // Ceiling division of totalCount by the page size. With 250 entries and count 100
                // this gives 2 + 1 = 3 pages, and with count 10 it gives 25. A totalCount of 0
                // gives 0 and no further requests.
                uint nNVRLogCount = (uint)(objNVRLogInfos.totalCount / objNVRLogReqParams.count +
                                               (objNVRLogInfos.totalCount % objNVRLogReqParams.count > 0 ? 1 : 0));

                if (nNVRLogCount > 1)
                {
                    //添加请求日志
                    for (int nIndex = 1; nIndex < nNVRLogCount; nIndex++)
                    {
                        // The first page was already fetched above, so the loop starts at index 1
                        // and moves on one page per request. For 3 pages, an NVR requests pages 2
                        // and 3, and other devices request pages 1 and 2.
                        objNVRLogReqParams.page += 1;

                        HandleGetNVRLogs(nDevType == CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_NVR, true, ref nResult, ref sNotification, in objDevParams,
                            ref objNVRLogReqParams, ref objNVRLogInfos, out nvrOver255);

                        if (nResult != 0)
                        {
                            // A failed page stops paging. nResult keeps that failure code, and the
                            // finally block still fills the list from objNVRLogInfos.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    if (objNVRLogInfos != null)
                    {
                        // Page index 0 with size 100 makes the row numbers equal the entry
                        // position plus 1 across all entries held in objNVRLogInfos.
                        FillNVRLogsToUISource(nDevType, 0,100, in objDevParams, ref objNVRLogInfos, ref listIPCLogInfos);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

            return nResult;
        }

        /// <summary>
        /// Rebuilds listIPCLogInfos from objNVRLogInfos.log. The list is created when null and
        /// cleared otherwise, so rows from an earlier call never remain. Row numbers are offset by
        /// nOnceQueryLogMaxNum * nPageIndex, so with page index 2 and 100 per page the first row is
        /// numbered 201.
        /// </summary>
        public static void FillNVRLogsToUISource(CynoNia.SDK.SDKDefinedDevType nDevType, int nPageIndex, int nOnceQueryLogMaxNum, in SetupViewDevParams objDevParams,
            ref CynoNia.Defines.DeviceDefines.NVRLogInfos objNVRLogInfos,
            ref ObservableCollection<CynoNia.Defines.DeviceDefines.IPCLogInfos> listIPCLogInfos)
        {
            try {
               

                if (listIPCLogInfos == null)
                {
                    listIPCLogInfos = new ObservableCollection<CynoNia.Defines.DeviceDefines.IPCLogInfos>();
                }
                else
                {
                    listIPCLogInfos.Clear();
                }

                CynoNia.SDK.DevFlagsFromVMS flagsFromVms = null; 
                // When objDevParams is null the expression is null, and the method returns with
                // the list left empty. The flags are needed below to convert device time to UTC.
                if (objDevParams?.GetDevFlagsFromVMS(ref flagsFromVms) == null)
                {
                    return;
                }

                int k = objNVRLogInfos.log.Count;
                for (int i = 0; i < k; i++)
                {
                    try
                    {
                        var logInfo = objNVRLogInfos.log[i].ToString();
                        // Fields are '+'-separated: field 0 is the channel, 1 a 1970-based time
                        // value, 3 the user name, 4 the IPv4 address as an integer and 5 the log
                        // type.
                        string[] arrLogFields = logInfo.Split('+');
                        if (arrLogFields == null)
                        {
                            continue;
                        }

                        int nChannel = Convert.ToInt32(arrLogFields[0]);
                        string sUserName = arrLogFields[3];
                        int nType = Convert.ToInt32(arrLogFields[5]);

                        // Types missing from _dicLogType are skipped, which also keeps the
                        // dictionary lookup at the end of the loop from throwing.
                        if (!CynoNia.Defines.CommonDictionary._dicLogType.ContainsKey(nType))
                        {
                            continue;
                        }

                        // IPAddress(long) makes the lowest byte the first octet, so 0x0100007F
                        // gives 127.0.0.1. It throws for values above 0xFFFFFFFF.
                        string sIPAddress = new System.Net.IPAddress((long)Convert.ToUInt64(arrLogFields[4])).ToString();
                        var beforeCalcTime = TimeHelper.Transform1970TicksToTime(Convert.ToUInt32(arrLogFields[1]));
                        var dtLogTime = flagsFromVms.CalcDevTimeToUTCTime(ref beforeCalcTime);

                        var  itemIpcLogInfo = new CynoNia.Defines.DeviceDefines.IPCLogInfos()
                        {
                            Type = nType,
                            StartTime = dtLogTime,
                            Time = dtLogTime.ToString("yyyy-MM-dd HH:mm:ss"),
                            IP = sIPAddress,
                            Number = i + nOnceQueryLogMaxNum * nPageIndex + 1,
                            User = sUserName,
                        };

                        // Channels 0 and 255 show the NVR name. Other values are translated from
                        // bit form on NVR devices and used as they are otherwise, so 3 on a
                        // non-NVR device becomes CH3.
                        switch (nChannel)
                        {
                            case 0:
                            case 255:
                                itemIpcLogInfo.Channel = CynoNia.Defines.LanguageDefines._objNVRName.ToString();
                                break;
                            default:
                                itemIpcLogInfo.Channel = nDevType == CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_NVR
                                    ? "CH" + (DeviceHelper.TranslateNVRBitChanToChan(nChannel)).ToString()
                                    : "CH" + nChannel.ToString();
                                break;
                        }

                        itemIpcLogInfo.Log = CynoNia.Defines.CommonDictionary._dicLogType[nType];
                        listIPCLogInfos.Add(itemIpcLogInfo);
                    }
                    catch (Exception ex)
                    {
                        // A malformed entry, such as one with fewer than six fields or non-numeric
                        // text, throws inside this per-entry try and is logged and skipped, and
                        // the remaining entries are still processed.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
    }
}

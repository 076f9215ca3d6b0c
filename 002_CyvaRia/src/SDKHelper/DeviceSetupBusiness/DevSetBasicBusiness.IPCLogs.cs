/*
 * Fetches one page of operation logs from an IPC device and fills objDevLogs with entries and a
 * page count. HandleIPCDeviceLogs sends repeated get-log commands starting at the page's offset
 * until twenty entries are counted or the reply has no log field. Each entry is URL-decoded and
 * split on '+' into time, user, IP and log code.
 */
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        public static int HandleIPCDeviceLogs(ref int nResult, ref string sNotification, in Defines.SetupViewDevParams objDevParams, ref DeviceDefines.IPCLogs objDevLogs)
        {
            // Page size. A page number of 3 gives a start offset of (3 - 1) * 20 = 40.
            uint nCountInOnePage = 20;
            int nReadCount = (int)nCountInOnePage;

            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objDevLogs))
                {
                    return nResult = (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                }
                // Page numbers below 1 are treated as the first page, so the offset cannot go
                // below zero.
                if (objDevLogs.nCurrentPage < 1) objDevLogs.nCurrentPage = 1;
                uint nStartPos = (objDevLogs.nCurrentPage - 1) * nCountInOnePage;
                uint nTotalLogs = 0;

                if (null == objDevLogs.listLogs)
                {
                    objDevLogs.listLogs = new List<DeviceDefines.IPCLogInfos>();
                }
                // The list is reused and cleared, so it only ever holds the page just requested.
                objDevLogs.listLogs.Clear();
                dynamic jsResult = null;
                while (nReadCount > 0)
                {
                    uint nCommandID = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_LOG;
                    string sResponse = "";
                    // Asks for the entries still missing from this page, beginning at the next
                    // unread position.
                    string queryParam = "{\"start\":" + nStartPos.ToString() + ",\"count\":" + nReadCount.ToString() + "}";
                    byte[] requestBytes = System.Text.ASCIIEncoding.Default.GetBytes(queryParam);
                    nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCommandID, requestBytes, ref sResponse, (int)Defines.SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, LoginMode.Final);
                    DeviceCmdManager.ParseCmdRespToResult(ref sResponse, ref nResult, out jsResult);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        return nResult;
                    }
                    // A reply without a log field ends the loop and keeps the entries already
                    // collected.
                    if (null == jsResult.log)
                    {
                        break;
                    }
                    if (null != jsResult.totalCount)
                    {
                        nTotalLogs = jsResult.totalCount;
                        // Rounds up. For example, 45 logs give 45 / 20 = 2 full pages, and the
                        // remainder of 5 adds a third.
                        objDevLogs.nTotalPages = (uint)((nTotalLogs / nCountInOnePage) + ((nTotalLogs % nCountInOnePage) != 0 ? 1 : 0));
                    }
                    JArray jsLogArray = null;
                    if (StringHelper.ParseDynamicToJArray(jsResult.log, out jsLogArray) == false)
                    {
                        return nResult;
                    }
                    // Every returned element counts toward the page, including elements dropped
                    // below for not having four fields.
                    nReadCount -= jsLogArray.Count;

                    long nTimeSecs = 0;
                    string[] strOneLogArray = null;
                    for (int nIndex = 0; nIndex < jsLogArray.Count; ++nIndex)
                    {
                        strOneLogArray = StringHelper.DecodeUrlToString(jsLogArray[nIndex].ToString()).Split('+');

                        DeviceDefines.IPCLogInfos objOneLog = new DeviceDefines.IPCLogInfos();
                        if (4 == strOneLogArray.Length)
                        {
                            nTimeSecs = Convert.ToInt32(strOneLogArray[0]);
                            // Converts seconds to 100-nanosecond ticks (10,000,000 per second) and
                            // adds the _n1970TimeTicks offset.
                            DateTime dtTime = new DateTime(10000000L * nTimeSecs + CynoNia.Defines.GlobalDefines._n1970TimeTicks);
                            objOneLog.Time = dtTime.ToString();

                            objOneLog.User = strOneLogArray[1];

                            // The IPAddress constructor reads the field as a numeric address.
                            IPAddress ipAddr = new IPAddress(Convert.ToInt64(strOneLogArray[2]));
                            objOneLog.IP = ipAddr.ToString();

                            objOneLog.Log = SetupWindowHelper.TransToLogContent(Convert.ToInt32(strOneLogArray[3]));

                            // Numbers entries from their absolute position. The first entry on
                            // page 3 becomes 41, and nStartPos then points to the next request's
                            // start.
                            objOneLog.Number = (int)++nStartPos;
                            objDevLogs.listLogs.Add(objOneLog);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are handled here. The method then returns whatever nResult held when
                // the exception occurred.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }

}

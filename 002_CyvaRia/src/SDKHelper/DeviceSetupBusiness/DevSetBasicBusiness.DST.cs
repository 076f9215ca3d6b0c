/*
 * Reads the DST schedule from a device and copies the start and end month, week, day and hour,
 * plus an ahead-of-time flag, into the caller's time parameters. The view module is checked first
 * and X2 models are skipped. Then a channel-specific JSON command is sent, the reply is parsed,
 * and only the fields present in it are filled. Result codes reach the caller both through the ref
 * argument and the return value.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renderer.Core;
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;
using VMSDatabase;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetBasicBusiness
    {
        /// <summary>
        /// Returns the same value it leaves in nResult. objDevTimeParams is changed in place, and
        /// only for keys the device reports, so absent keys keep whatever values the caller already
        /// had.
        /// </summary>
        public static int HandleGetDSTInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref DevTimeParams objDevTimeParams)
        {
            try
            {
                // When the view module check fails, no command is sent and a fixed error code is
                // returned.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objDevTimeParams))
                {
                    nResult = 267386882;
                    return nResult;
                }

                uint nCmdType = 0;
                string sRespBuffer = "";

                // For X2 models the method returns before any command is sent, so nResult stays as
                // the caller passed it and no field is changed.
                if (SetupWindowHelper.IsNorvenixX2Model(in objDevParams))
                {
                    return nResult;
                }

                //dst.x2
                nCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DST;//CGI_IBD_DST_X2;
                byte[] jCmd = null;
                // The payload is built from the device model and the operating channel, so the
                // reply describes that channel only.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out jCmd);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdType, jCmd, ref sRespBuffer, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                dynamic jResult = null;
                // nResult from SetDevCommand is passed by ref into the parser together with the
                // raw buffer, and the value it holds afterwards decides the check below.
                DeviceCmdManager.ParseCmdRespToResult(ref sRespBuffer, ref nResult, out jResult);
                // Any non-success result returns early, leaving every time parameter unchanged.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                //解析星期和月份
                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    JObject jMonth = null;
                    JObject jWeek = null;
                    JObject jDay = null;
                    JObject jHour = null;

                    // Each section is optional, and a missing "s" or "e" key leaves that bound
                    // untouched. Convert.ToInt32 throws on non-numeric text, and the catch below
                    // absorbs it.
                    if (null != jResult.month)
                    {
                        jMonth = (JObject)(jResult.month);
                        if (null != jMonth["s"])
                        {
                            // Each value is reduced by one before storage: a month "s" of "3"
                            // becomes 2. The same minus-one applies to every start and end field
                            // below.
                            objDevTimeParams._nFWhichMonth = Convert.ToInt32(jMonth["s"].ToString()) - 1;
                        }
                        if (null != jMonth["e"])
                        {
                            objDevTimeParams._nTWhichMonth = Convert.ToInt32(jMonth["e"].ToString()) - 1;
                        }
                    }
                    if (null != jResult.week)
                    {
                        jWeek = (JObject)(jResult.week);
                        if (null != jWeek["s"])
                        {
                            objDevTimeParams._nFWhichWeek = Convert.ToInt32(jWeek["s"].ToString()) - 1;
                        }
                        if (null != jWeek["e"])
                        {
                            objDevTimeParams._nTWhichWeek = Convert.ToInt32(jWeek["e"].ToString()) - 1;
                        }
                    }
                    if (null != jResult.day)
                    {
                        jDay = (JObject)(jResult.day);
                        if (null != jDay["s"])
                        {
                            objDevTimeParams._nFWhichDay = Convert.ToInt32(jDay["s"].ToString()) - 1;
                        }
                        if (null != jDay["e"])
                        {
                            objDevTimeParams._nTWhichDay = Convert.ToInt32(jDay["e"].ToString()) - 1;
                        }
                    }
                    if (null != jResult.hour)
                    {
                        jHour = (JObject)(jResult.hour);
                        if (null != jHour["s"])
                        {
                            objDevTimeParams._nFWhichHour = Convert.ToInt32(jHour["s"].ToString()) - 1;
                        }
                        if (null != jHour["e"])
                        {
                            objDevTimeParams._nTWhichHour = Convert.ToInt32(jHour["e"].ToString()) - 1;
                        }
                    }

                    if (null != jResult.hasAheadOfTime)
                    {
                        // Only an integer value of 1 sets the flag, and any other number clears
                        // it.
                        objDevTimeParams._bHasAheadOfTime = (int)(jResult.hasAheadOfTime) == 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionHelper rather than rethrown. Fields assigned
                // before the failure keep their new values, and nResult keeps its last value.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
}

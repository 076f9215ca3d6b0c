/*
 * Fetches one page of device log entries by sending the serialized request as a get-log command
 * and filling the caller's log list and total count from the parsed reply. Entries come Base64- or
 * URL-encoded and are decoded to text. A first page capped at 10 entries raises an output flag and
 * clears a playback speed flag.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
  public partial class DevSetBasicBusiness
  {
    public static int HandleGetNVRLogs(
      bool bIsIVYNVR,
      bool bIsFirstPage,
      ref int nResult,
      ref string sNotification,
      in SetupViewDevParams objDevParams,
      ref DeviceDefines.NVRLogReqParams objNVRLogReqParams,
      ref DeviceDefines.NVRLogInfos objNVRLogs,
      out bool bIsNewVersionIVYNVRForMergePlaybackInfos)
    {
      bIsNewVersionIVYNVRForMergePlaybackInfos = false;
      try
      {
        // The fixed error code is returned without contacting the device.
        if (!SetupWindowHelper.CheckViewModule(in objDevParams, objNVRLogReqParams))
        {
          nResult = 267386882;
          return nResult;
        }
        string confResult = "";
        string sRequestJson = JsonConvert.SerializeObject(objNVRLogReqParams);
        byte[] bytes = System.Text.Encoding.Default.GetBytes(sRequestJson);
        uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_LOG;
        nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, bytes, ref confResult, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true, false, default (LoginMode));
        dynamic Response;
        // This parses the raw reply into a dynamic object and may replace nResult.
        DeviceCmdManager.ParseCmdRespToResult(ref confResult, ref nResult, out Response);
        if (nResult != 0)
          return nResult;
        // The counter is named either totalCount/curCount or totalCnt/curCnt, and the long name
        // wins. totalCount keeps its old value if neither is present.
        if (Response.totalCount != null)
          objNVRLogs.totalCount = (int) Response.totalCount;
        else if (Response.totalCnt != null)
          objNVRLogs.totalCount = (int) Response.totalCnt;
        int nCurCount = 0;
        if (Response.curCount != null)
          nCurCount = (int) Response.curCount;
        else if (Response.curCnt != null)
          nCurCount = (int) Response.curCnt;
        // Example: on the first page with request count 20 and total 35, the device returns 10, so
        // the flag is set.
        if (bIsFirstPage && objNVRLogs.totalCount > 10 && objNVRLogReqParams.count > 10 && nCurCount <= 10)
        {
          bIsNewVersionIVYNVRForMergePlaybackInfos = true;
          DevFlagsFromVMS devFlags = null;
          objDevParams.GetDevFlagsFromVMS(ref devFlags);
          if (devFlags != null)
            devFlags._bIsIVYNVRPlaybackSpeedFlag = false;
        }
        bool isBase64 = false;
        JArray jarray = null;
        // A "log" array holds Base64 entries. Otherwise logInfo or loginfo holds URL-encoded ones,
        // and loginfo replaces logInfo when both exist.
        if (Response.log != null)
        {
          isBase64 = true;
          if (!StringHelper.ParseDynamicToJArray(Response.log, out jarray))
            return nResult;
        }
        else
        {
          if (Response.logInfo != null && !StringHelper.ParseDynamicToJArray(Response.logInfo, out jarray))
            return nResult;
          if (Response.loginfo != null && !StringHelper.ParseDynamicToJArray(Response.loginfo, out jarray))
            return nResult;
        }
        string sLogEntry = string.Empty;
        foreach (JToken jtoken in jarray)
        {
          sLogEntry = jtoken.ToString();
          if (isBase64)
          {
            byte[] logBytes = StringHelper.FromBase64String(sLogEntry);
            sLogEntry = System.Text.Encoding.GetEncoding("utf-8").GetString(logBytes);
          }
          else
            sLogEntry = StringHelper.DecodeUrlToString(sLogEntry);
          // Entries are appended to the caller's list, not replacing it.
          objNVRLogs.log.Add(sLogEntry);
        }
      }
      catch (Exception ex)
      {
        // Exceptions are reported, not rethrown, and nResult is returned as it stood.
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
      return nResult;
    }
  }
}

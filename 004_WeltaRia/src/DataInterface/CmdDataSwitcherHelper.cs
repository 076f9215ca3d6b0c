/*
 * Sends local tool commands to the agent service under the REQCMD header, through
 * DataSwitcherHelper.RequestAgentServiceDataValues. Export and insert build their command strings
 * themselves. The device checks, the order reset and the UIDTA report build a payload and hand a
 * command name and that payload to the private RequestAgentServiceDataValues, which joins them as
 * "NAME=payload", URL-encodes the result and marks the request as a command-agent call. Some
 * methods also return the payload they sent, so callers can log or show it even when the request
 * fails. No state is shared between calls.
 */
using CynoNia.Model.WinApi;
using WeltaRia.FactoryTable;
using Newtonsoft.Json;
using WeltaRia.Defines;
using System;
using System.Data;

namespace WeltaRia.DataInterface
{
    //request agent tool .exe or .dll.
    internal class CmdDataSwitcherHelper
    {
        //export table's id.
        public static bool ExportUIDTATableValuesFromClient(string sDstUIDTAFile,
                                                            out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            // The out values are reset first, so every early exit and every caught exception
            // leaves Closed and empty texts.
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                // The destination file path is sent as the whole value of UIDTAEXP.
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("UIDTAEXP=" + sDstUIDTAFile);
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCMD,
                                                                                sDataSwitcherCmdParams,
                                                                                ref nOleDbStatus,
                                                                                out sReturnMsg,
                                                                                out sReturnErrorMsg)))
                {
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Asks the agent to load a table resource file and returns the parsed reply. The raw reply
        /// text is not passed back to the caller.
        /// </summary>
        public static bool InsertIVYTATableValuesFromClient(string sIVYTAResourceFile,
                                                            out ConnectionState nOleDbStatus, out IVYTATableValues objIVYTATableValues, out string sReturnErrorMsg)
        {
            objIVYTATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("IVYTASRC=" + sIVYTAResourceFile);
                // Local variables receive the request outputs, so the caller's error text is only
                // set on failure, and the reply is only used for deserialization.
                string sInsertTATableResults = "";
                string sRequestErrorMsg = "";
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCMD,
                                                                                sDataSwitcherCmdParams,
                                                                                ref nOleDbStatus,
                                                                                out sInsertTATableResults,
                                                                                out sRequestErrorMsg)))
                {
                    sReturnErrorMsg = sRequestErrorMsg;
                    return bRet;
                }

                // By this point bRet is already true. So if the JSON is null or deserialization
                // throws, the method still returns true with objIVYTATableValues null, and callers
                // must check the object as well as the result.
                objIVYTATableValues = JsonConvert.DeserializeObject<IVYTATableValues>(sInsertTATableResults);
                if (objIVYTATableValues == null)
                {
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Sends one device's identity for a uniqueness check. The flag chooses between a check
        /// that does not save (IVYTAUNICMAC) and one that saves (IVYTASELFUNIC).
        /// </summary>
        public static bool SelfUniqueCheckIVYTAsFromClient(bool bIsRequireCheckOnlyWithNoSave, string sPCIpAddress, string sDeviceMac, string sDeviceUid,
                                                           string sDeviceIV001, string sDeviceModelConfigId, string sReportMacIfUseNewDevidMode,
                                                           out ConnectionState nOleDbStatus, out string sUploadDatas, out string sUploadResults, out string sReturnErrorMsg)
        {
            sUploadDatas = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            sReturnErrorMsg = string.Empty;
            sUploadResults = string.Empty;
            bool bRet = false;

            try
            {
                // The MAC goes in as the key id and the UID as the value id. The model config id,
                // IV001 and new-mode MAC fill report values 3, 4 and 5 in that order, and
                // GenerateUploadDatas turns the object into the payload text.
                var objUploadDatas = new SelfUniqueCheckDatas();
                objUploadDatas.sPCIPAddress = sPCIpAddress;
                objUploadDatas.SelfUniqueCheckKeyId = sDeviceMac;
                objUploadDatas.SelfUniqueCheckValueId = sDeviceUid;
                objUploadDatas.sReportId3Value = sDeviceModelConfigId;
                objUploadDatas.sReportId4Value = sDeviceIV001;
                objUploadDatas.sReportId5Value = sReportMacIfUseNewDevidMode;

                sUploadDatas = objUploadDatas.GenerateUploadDatas();
                // An empty payload returns false without any request, and sUploadDatas is left
                // empty.
                if (StringHelper.IsEmpty(in sUploadDatas))
                {
                    return bRet;
                }

                string sAgentRequestCmd = string.Empty;
                if (bIsRequireCheckOnlyWithNoSave)
                {
                    sAgentRequestCmd = "IVYTAUNICMAC";
                }
                else
                {
                    sAgentRequestCmd = "IVYTASELFUNIC";
                }
                // The out values are passed straight through, so the helper resets nOleDbStatus
                // and the result texts again before sending.
                if (!(bRet = RequestAgentServiceDataValues(sAgentRequestCmd, sUploadDatas,
                                                            out nOleDbStatus, out sUploadResults, out sReturnErrorMsg)))
                {
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Reports that a device needs its cloud order reset. The payload is MAC, UID and the
        /// current local time, joined with '|'.
        /// </summary>
        public static bool ReportDevNeedToResetCloudOrder(string sDevMac, string sDevUid,
                                                          out ConnectionState nOleDbStatus, out string sUploadDatas, out string sUploadResults, out string sReturnErrorMsg)
        {
            sUploadDatas = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            sReturnErrorMsg = string.Empty;
            sUploadResults = string.Empty;
            bool bRet = false;

            try
            {
                // The time uses local clock time in the 24-hour format yyyy-MM-dd HH:mm:ss, with
                // no time zone.
                string sCurTimeValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string sAgentRequestCmd = "IVYSETORDER";
                sUploadDatas = sDevMac + "|" + sDevUid + "|" + sCurTimeValue;
                if (!(bRet = RequestAgentServiceDataValues(sAgentRequestCmd, sUploadDatas,
                                                            out nOleDbStatus, out sUploadResults, out sReturnErrorMsg)))
                {
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Stores the UIDTA record currently in use with the agent. The record is serialized to
        /// JSON and then passed through AESHelper.Encrypt before it is sent.
        /// </summary>
        public static bool ReportToAgentServicePublishedUIDTAInfos(in UIDTATableValue objUIDTAInfoInUsing,
                                                                   out ConnectionState nOleDbStatus, out string sUploadDatas, out string sUploadResults, out string sReturnErrorMsg)
        {
            sUploadDatas = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            sReturnErrorMsg = string.Empty;
            sUploadResults = string.Empty;
            bool bRet = false;

            try
            {
                string sAgentRequestCmd = "UIDTASTORE";
                string sUIDTAInfoInUsing = Newtonsoft.Json.JsonConvert.SerializeObject(objUIDTAInfoInUsing);
                // sUploadDatas returns the text produced by AESHelper.Encrypt, not the plain JSON.
                sUploadDatas = AESHelper.Encrypt(sUIDTAInfoInUsing);
                if (!(bRet = RequestAgentServiceDataValues(sAgentRequestCmd, sUploadDatas,
                                                            out nOleDbStatus, out sUploadResults, out sReturnErrorMsg)))
                {
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Shared sender for the payload-based commands. It forms "NAME=payload", URL-encodes it
        /// and passes true as the last argument to the data switcher.
        /// </summary>
        private static bool RequestAgentServiceDataValues(string sCmdId, string sUploadDatas,
                                                          out ConnectionState nOleDbStatus, out string sUploadResults, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnErrorMsg = string.Empty;
            sUploadResults = string.Empty;
            bool bRet = false;

            try
            {
                bool bIsCmdAgent = true;
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString(sCmdId + "=" + sUploadDatas);
                string sRequestResults;
                string sRequestErrorMsg;
                // On failure, only the error text is copied out, and sUploadResults stays empty.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCMD,
                                                                                sDataSwitcherCmdParams,
                                                                                ref nOleDbStatus,
                                                                                out sRequestResults,
                                                                                out sRequestErrorMsg, bIsCmdAgent)))
                {
                    sReturnErrorMsg = sRequestErrorMsg;
                    return bRet;
                }

                // The reply is copied out only after a successful request.
                sUploadResults = sRequestResults;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

    }
}

/*
 * Wraps each cloud operation as one text command and sends it to the agent service through
 * DataSwitcherHelper.RequestAgentServiceDataValues under the REQCLOUDCMD header. Every method
 * follows the same path: reset the out values, build "NAME=" followed by fields joined with '|',
 * URL-encode that with StringHelper.EncodeUrlToString, then send it. The boolean result, the
 * connection state and the reply and error texts all come straight from that request. The methods
 * share no state and need no call order. An exception is passed to ExceptionParser and the method
 * returns false.
 */
using CynoNia.Model.WinApi;
using WeltaRia.Defines;
using System;
using System.Data;

namespace WeltaRia.DataInterface
{
    //pequest for cloud service
    internal class CloudDataSwitcherHelper
    {
        /// <summary>
        /// Sends the account and password for a cloud login. It is the only method here that passes
        /// the remote-interface flag on to the request; the others leave that argument to the
        /// callee's default.
        /// </summary>
        public static bool QueryCloudLoginFromClient(bool bIsRemoteServerInterface, string sAccount, string sPassword,
                                                    out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            // The out values are set before the try block, so a caller sees Closed and empty texts
            // whenever the method returns early or catches an exception before the request fills
            // them.
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                // The major version of the common library goes in as the third field, so the
                // receiver gets the client's library version along with the credentials.
                string sCommonLibVersion = SystemHelper.GetCommonLibMajorVersion();
                // The fields are joined in a fixed order with '|' and are not escaped. For
                // example, account "a", password "b" and version "3" give "CLOUDLOGIN=a|b|3"
                // before URL encoding.
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDLOGIN=" + sAccount + "|" + sPassword + "|" + sCommonLibVersion);

                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
                                                                                sDataSwitcherCmdParams,
                                                                                ref nOleDbStatus,
                                                                                out sReturnMsg,
                                                                                out sReturnErrorMsg, bIsRemoteServerInterface)))
                {
                    // Both this branch and the final return give back the request's own result, so
                    // true here means only that the request call reported success.
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                // If the request throws, the assignment to bRet never completes and false is
                // returned, but nOleDbStatus may already have been changed, because it is passed
                // by ref.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// Asks the cloud to refresh the device configuration for one IV001 value, which is sent as
        /// the only field.
        /// </summary>
        public static bool QueryCloudRefreshDevConfigFromClient(string sIV001,
                                                                out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                // A null or empty sIV001 still sends the command, with nothing after the '='.
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDREFDEVCONFIG=" + sIV001);
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Asks the cloud to refresh the account code. The command takes no arguments.
        /// </summary>
        public static bool QueryCloudRefreshAccountCodeFromClient(out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                // The '=' is kept with an empty value, so the command still has the same
                // NAME=value shape as the others.
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDREFACCOCODE=");
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Uploads one device model configuration, with the account code, model id, model name,
        /// configuration JSON and remark as five '|' fields in that order.
        /// </summary>
        public static bool UploadDevConfigToCloudFromClient(string sAccountCode, string sDevModelId, string sDevModelName, string sDevConfigJson, string sDevModelRemark,
                                                            out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                // The JSON text is inserted between separators as it is. URL encoding runs over
                // the whole command string, not over each field.
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDUPLDEVCONFIG=" + sAccountCode + "|" + sDevModelId + "|" + sDevModelName
                                                                                                                            + "|" + sDevConfigJson + "|" + sDevModelRemark);
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Asks the cloud to refresh the IV001 list. Like the account-code refresh, it sends an
        /// empty value.
        /// </summary>
        public static bool QueryCloudRefreshIV001sFromClient(out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDREFIV001=");
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Reports that a set of device UIDs has been consumed from the publish list, sending all
        /// of them in one request.
        /// </summary>
        public static bool UploadCloudPublishFlagFromClient(in string[] szUids,
                                                            out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                // An empty array returns false without any request and leaves every out value at
                // its reset state.
                if (StringHelper.IsEmpty(in szUids))
                {
                    return bRet;
                }

                // The separator is added only once the joined text is non-empty, so leading empty
                // or null entries vanish while later ones leave doubled separators. For example,
                // {"", "A"} gives "A", and {"A", "", "B"} gives "A||B".
                string sDevUids = string.Empty;
                foreach (string szDevUid in szUids)
                {
                    if (sDevUids != null && sDevUids.Length > 0)
                    {
                        sDevUids += "|";
                    }

                    sDevUids += szDevUid;
                }

                // The joined UIDs become the value of CLOUDCONSUMEPUB.
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDCONSUMEPUB=" + sDevUids);
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Asks for the publish flag of one UID under one IV001 value. The two are sent as two '|'
        /// fields, UID first.
        /// </summary>
        public static bool QueryCloudPublishFlagFromClient(string sUid, string sIV001,
                                                           out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDPUBFLAG=" + sUid + "|" + sIV001);
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Uploads SIM card details for one device. The values are sent as a JSON object rather
        /// than as '|' fields.
        /// </summary>
        public static bool UploadCloudSimCardInfosFromClient(in string sIV001Value, in string sICCIDValue, in string sDevUidValue, in string sPackBoxSequence,
                                                              out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                // Only the ICCID and the device UID are required. The IV001 value and the pack box
                // sequence may be empty and are still serialized.
                if (StringHelper.IsEmpty(in sICCIDValue) || StringHelper.IsEmpty(in sDevUidValue))
                {
                    // This is the only method in this class that writes its own error text. It
                    // names both values so the caller can see which one was empty.
                    sReturnErrorMsg = "Cannot upload empty ICCID[" + sICCIDValue + "] or UID[" + sDevUidValue + "]";
                    return bRet;
                }

                // Newtonsoft serializes the object into a single JSON string, which becomes the
                // command value.
                string sUploadSimCardInfos = Newtonsoft.Json.JsonConvert.SerializeObject(new CloudUploadSimCardInfos
                {
                    iccid = sICCIDValue,
                    produceCode = sIV001Value,
                    ipcUid = sDevUidValue,
                    packBoxSequence = sPackBoxSequence
                });
                // Because the JSON may hold '|' or '=' characters, the whole command goes through
                // URL encoding in the same way as the other commands.
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDUPLOADSIM=" + sUploadSimCardInfos);

                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Asks the cloud to apply a new publish for one IV001 value, sent as the only field.
        /// </summary>
        public static bool CloudApplyNewPublishFromClient(string sIV001,
                                                          out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDAPPLYNEW=" + sIV001);
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
        /// Asks for the unused numbers of one IV001 value. Note that the command name is
        /// CLOUDREFIV001NUM, not the CLOUDREFIV001 used by the list refresh.
        /// </summary>
        public static bool CloudQueryIV001UnusedNumsFromClient(string sIV001,
                                                               out ConnectionState nOleDbStatus, out string sReturnMsg, out string sReturnErrorMsg)
        {
            nOleDbStatus = ConnectionState.Closed;
            sReturnMsg = string.Empty;
            sReturnErrorMsg = string.Empty;
            bool bRet = false;

            try
            {
                string sDataSwitcherCmdParams = StringHelper.EncodeUrlToString("CLOUDREFIV001NUM=" + sIV001);
                //request.
                if (!(bRet = DataSwitcherHelper.RequestAgentServiceDataValues(IVYHttpHeaderType.REQCLOUDCMD,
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
    }
}

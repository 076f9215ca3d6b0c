/*
 * Reads, saves and tests a device's FTP and SMTP mail settings by building a JSON command, sending
 * it with DeviceCmdManager.SetDevCommand and reading the reply with ParseCmdRespToResult. Each
 * handler first checks the view through SetupWindowHelper.CheckViewModule and returns 267386882
 * when that check fails. The result goes back both through the ref nResult and as the return
 * value. Exceptions are passed to ExceptionHelper.ExceptionParser and are not rethrown, so callers
 * get whatever nResult held when the exception was thrown.
 */
using System;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

using CyvaRia.Defines;
using CyvaRia.SDKHelper;

using Newtonsoft.Json;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetNetworkBusiness
    {
        #region FTP
        /// <summary>
        /// One handler serves both Save and Test, chosen by _bIsSaveNotTestClick, which picks the
        /// command ID, the JSON key names and how the address is encoded. When the reply has a
        /// testRet value, that value replaces nResult.
        /// </summary>
        public static int HandleSetFtpInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.NetworkFtpConfigs objFtpParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objFtpParams))
                {
                    nResult = 267386882;

                    return nResult;
                }

                uint nCmdId = 0;
                string sBase64Field = "";
                string sRetJsonString = "";
                string sInput = "";

                nCmdId = objFtpParams._bIsSaveNotTestClick ? (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_FTP_CONFIG : (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_FTP_TEST;
                // Port and mode go in unquoted as JSON numbers, so port 21 and mode 0 start the
                // payload as {"ftpPort":21,"mode":0,.
                sInput = "{\"ftpPort\":" + objFtpParams._nFTPPort.ToString() + ",";
                sInput += "\"mode\":" + objFtpParams._nFTPMode.ToString() + ",";
                // The address is Base64 of its Encoding.Default bytes, but this value is only sent
                // in save mode.
                sBase64Field = StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(objFtpParams._sFTPAddress));
                if (objFtpParams._bIsSaveNotTestClick)
                {
                    sInput += "\"ftpAddr\":\"" + sBase64Field + "\",";
                }
                else
                {
                    // Test mode sends the address as plain text instead. JsonConvert.ToString adds
                    // the quotes and escapes characters, so a quote or backslash in the address
                    // still gives valid JSON.
                    sInput += "\"ftpAddr\":" + JsonConvert.ToString(objFtpParams._sFTPAddress) + ",";
                }
                // The user name is Base64 in both modes; only the key differs between save and
                // test.
                sBase64Field = StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(objFtpParams._sFTPUser));
                if (objFtpParams._bIsSaveNotTestClick)
                {
                    sInput += "\"userName\":\"" + sBase64Field + "\",";
                }
                else
                {
                    sInput += "\"fptUserName\":\"" + sBase64Field + "\",";
                }
                // The password field is last, so its string also closes the JSON object with "}".
                sBase64Field = StringHelper.ToBase64String(System.Text.Encoding.Default.GetBytes(objFtpParams._sFTPPassword));
                if (objFtpParams._bIsSaveNotTestClick)
                {
                    sInput += "\"password\":\"" + sBase64Field + "\"}";
                }
                else
                {
                    sInput += "\"ftpPassword\":\"" + sBase64Field + "\"}";
                }
                // The payload uses Encoding.Default, the same encoding used for the bytes behind
                // the Base64 fields.
                var pCommand = System.Text.Encoding.Default.GetBytes(sInput);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, pCommand, ref sRetJsonString);

                dynamic objRetJson;
                // ParseCmdRespToResult can change nResult. A nonzero result returns at once,
                // before objRetJson is read.
                DeviceCmdManager.ParseCmdRespToResult(ref sRetJsonString, ref nResult, out objRetJson);
                if (nResult != 0)
                {
                    return nResult;
                }

                // When the reply carries testRet, that value becomes the return value, so a test
                // outcome reaches the caller as nResult. Otherwise nResult stays as the parse step
                // left it.
                if (objRetJson.testRet != null)
                {
                    nResult = (int)objRetJson.testRet;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        #endregion // end FTP

        #region EMAIL
        /// <summary>
        /// Reads the SMTP settings for the operated channel and fills the ref object, decoding the
        /// encoded fields in place. Only a nonzero command result or an exception leaves the ref
        /// object unchanged.
        /// </summary>
        public static int HandleGetMailInfos(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.MailAllConfigsInGetMethod objMailAllConfigsInGetMethod)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;

                    return nResult;
                }

                uint nCmdId = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SMTP_CONFIG;
                string sRetJsonString = "";

                byte[] byInput;
                // The request body is built from the device model and the operated channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byInput);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, byInput, ref sRetJsonString);

                object objRetVal;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetJsonString, ref nResult, out objRetVal);
                if (nResult != 0)
                {
                    return nResult;
                }

                // Deserializes the whole response string into the caller's ref object, after
                // ParseCmdRespToResult has had that string by ref; the parsed objRetVal is not
                // used.
                objMailAllConfigsInGetMethod = JsonConvert.DeserializeObject<CynoNia.Defines.DeviceDefines.MailAllConfigsInGetMethod>(sRetJsonString);
                // Newtonsoft returns null for an empty response or the literal null. The method
                // then returns the success code and leaves the ref object set to null.
                if (objMailAllConfigsInGetMethod == null) { return nResult; }

                string sTemp = "";
                byte[] byTemp = null;
                // The server is only URL-decoded; unlike the fields below, it is not treated as
                // Base64.
                if (!StringHelper.IsEmpty(ref objMailAllConfigsInGetMethod.server))
                {
                    sTemp = objMailAllConfigsInGetMethod.server;
                    objMailAllConfigsInGetMethod.server = StringHelper.DecodeUrlToString(sTemp);
                }

                // Sender, user, password and Usercode each go through the same three steps: Base64
                // to bytes, bytes to a UTF-8 string, then URL-decoding. Empty fields are skipped
                // and stay as they are.
                if (!StringHelper.IsEmpty(ref objMailAllConfigsInGetMethod.sender))
                {
                    sTemp = objMailAllConfigsInGetMethod.sender;
                    byTemp = StringHelper.FromBase64String(sTemp);
                    sTemp = Encoding.UTF8.GetString(byTemp);
                    objMailAllConfigsInGetMethod.sender = StringHelper.DecodeUrlToString(sTemp);
                }

                if (!StringHelper.IsEmpty(ref objMailAllConfigsInGetMethod.user))
                {
                    sTemp = objMailAllConfigsInGetMethod.user;
                    byTemp = StringHelper.FromBase64String(sTemp);
                    sTemp = Encoding.UTF8.GetString(byTemp);
                    objMailAllConfigsInGetMethod.user = StringHelper.DecodeUrlToString(sTemp);
                }

                if (!StringHelper.IsEmpty(ref objMailAllConfigsInGetMethod.password))
                {
                    sTemp = objMailAllConfigsInGetMethod.password;
                    byTemp = StringHelper.FromBase64String(sTemp);
                    sTemp = Encoding.UTF8.GetString(byTemp);
                    objMailAllConfigsInGetMethod.password = StringHelper.DecodeUrlToString(sTemp);
                }

                if (!StringHelper.IsEmpty(ref objMailAllConfigsInGetMethod.Usercode))
                {
                    sTemp = objMailAllConfigsInGetMethod.Usercode;
                    byTemp = StringHelper.FromBase64String(sTemp);
                    sTemp = Encoding.UTF8.GetString(byTemp);
                    objMailAllConfigsInGetMethod.Usercode = StringHelper.DecodeUrlToString(sTemp);
                }

                // Each receiver is decoded in place at the same index. Empty entries are set to ""
                // instead of being removed, so the list keeps its length.
                if (objMailAllConfigsInGetMethod.reciever != null && objMailAllConfigsInGetMethod.reciever.Count > 0)
                {
                    for (int i = 0; i < objMailAllConfigsInGetMethod.reciever.Count; i++)
                    {
                        sTemp = objMailAllConfigsInGetMethod.reciever[i].ToString();

                        if (StringHelper.IsEmpty(ref sTemp))
                        {
                            objMailAllConfigsInGetMethod.reciever[i] = "";
                        }
                        else
                        {
                            byTemp = StringHelper.FromBase64String(sTemp);
                            sTemp = Encoding.UTF8.GetString(byTemp);
                            objMailAllConfigsInGetMethod.reciever[i] = StringHelper.DecodeUrlToString(sTemp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Saves or tests the mail settings, chosen by bTrueIsSaveMailFalseIsTest. The fields are
        /// encoded on a copy, so the caller's object keeps its plain-text values.
        /// </summary>
        public static int HandleSetOrTestMailInfos(bool bTrueIsSaveMailFalseIsTest, ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref CynoNia.Defines.DeviceDefines.MailConfigsInSetMethodOld objMailConfigs)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objMailConfigs))
                {
                    nResult = 267386882;

                    return nResult;
                }

                // The deep copy is needed because sender, user, password and reciever are
                // overwritten with Base64 below. Changing objMailConfigs directly would push
                // encoded text back to the caller through the ref parameter.
                CynoNia.Defines.DeviceDefines.MailConfigsInSetMethodOld objMailConfigInSet = ObjPropertyHelperEx.DeepCopySerializableObject<CynoNia.Defines.DeviceDefines.MailConfigsInSetMethodOld>(objMailConfigs);

                byte[] byReceiverTemp;

                byReceiverTemp = Encoding.Default.GetBytes(objMailConfigs.sender);
                objMailConfigInSet.sender = StringHelper.ToBase64String(byReceiverTemp);
                byReceiverTemp = Encoding.Default.GetBytes(objMailConfigs.user);
                objMailConfigInSet.user = StringHelper.ToBase64String(byReceiverTemp);
                byReceiverTemp = Encoding.Default.GetBytes(objMailConfigs.password);
                objMailConfigInSet.password = StringHelper.ToBase64String(byReceiverTemp);

                // The copied receiver list is emptied and rebuilt from the source. Only non-empty
                // entries are kept, so ["a@b", ""] becomes one Base64 entry.
                objMailConfigInSet.reciever.Clear();
                if (objMailConfigs.reciever != null && objMailConfigs.reciever.Count > 0)
                {
                    for (int i = 0; i < objMailConfigs.reciever.Count; i++)
                    {
                        string sTemp = objMailConfigs.reciever[i];

                        if (!StringHelper.IsEmpty(ref sTemp))
                        {
                            byReceiverTemp = Encoding.Default.GetBytes(objMailConfigs.reciever[i]);
                            objMailConfigInSet.reciever.Add(StringHelper.ToBase64String(byReceiverTemp));
                        }
                    }
                }

                // The save and test commands take the same serialized object; only the command ID
                // differs.
                uint nCmdId = bTrueIsSaveMailFalseIsTest ? (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SMTP_CONFIG : (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SMTP_TEST;
                string sInput = JsonConvert.SerializeObject(objMailConfigInSet);
                if (!bTrueIsSaveMailFalseIsTest)
                {
                    // The test command expects the key smtpServer, so the key server is renamed in
                    // the serialized text instead of on the object.
                    sInput = sInput.Replace("\"server\":", "\"smtpServer\":");
                }
                string sRetJsonString = string.Empty;
                byte[] pCommand = Encoding.Default.GetBytes(sInput);

                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, pCommand, ref sRetJsonString);

                dynamic objRetVal;
                DeviceCmdManager.ParseCmdRespToResult(ref sRetJsonString, ref nResult, out objRetVal);
                if (nResult != 0)
                {
                    return nResult;
                }

                // A nonzero testRet is turned into user-facing text in sNotification, and nResult
                // is set to 65535. A testRet of zero leaves nResult at its success value.
                if (objRetVal.testRet != null)
                {
                    int nRetResult = (int)objRetVal.testRet;

                    if (nRetResult != 0)
                    {
                        SetupWindowHelper.TranslateMailErrorResult(ref nRetResult, ref sNotification);
                        nResult = 65535;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        #endregion // end EMAIL
    }
}

/*
 * Sends the device-setup page's mail (SMTP) and FTP settings to a device and reads them back,
 * using JSON commands. Every handler follows the same path: check the view and device with
 * SetupWindowHelper.CheckViewModule, serialize the model to JSON, send it with
 * DeviceCmdManager.SetDevCommand under a command id, and parse the reply into nResult and a
 * response object before copying any fields out. Results go back both as the return value and
 * through the ref nResult, and sNotification carries text for the UI. Each catch hands the
 * exception to ExceptionHelper.ExceptionParser and then returns nResult. The overload taking
 * MailAllConfigsInGetMethod picks the new or old request layout from isNeedOAuth2, and for a test
 * it calls the matching per-layout overload twice, first to save and then to test.
 */
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    ///  前端网络参数页面的设备处理类
    /// </summary>
    public partial class DevSetNetworkBusiness
    {
        #region 邮件服务器的处理协议

        /// <summary>
        /// 处理邮件服务器的设置和测试协议，修改向前兼容
        /// </summary>
        /// <param name="bTrueIsSaveMailFalseIsTest">是否为保存邮件</param>
        /// <param name="nResult">返回结果，有UI线程请求</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objDevParams">设备参数</param>
        /// <param name="objMailConfigs">邮箱配置结构体</param>
        /// <returns>操作结果 等于零表示功</returns>
        /// <remarks>
        ///this {C239CFF5-3505-49f4-A14B-6CE104E3C1CB}
        /// </remarks>  
        public static int HandleSetOrTestMailInfos(bool bTrueIsSaveMailFalseIsTest,
            ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref MailConfigsInSetMethodAuth2 objMailConfigs)
        {
            try
            {
                // When the check fails nothing is sent, and nResult and the return value both take
                // the same fixed code that every handler in this class uses.
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objMailConfigs))
                {
                    nResult = 267386882;
                    return nResult;
                }

                // 根据协议，进行密码和发件人的base64
                MailConfigsInSetMethodAuth2 objMail = 
                    ObjPropertyHelperEx.DeepCopySerializableObject<MailConfigsInSetMethodAuth2>(objMailConfigs);
                // The request is built on a deep copy, so the caller's objMailConfigs keeps its
                // plain-text user code and recipients after the call; only the copy is
                // Base64-encoded and sent.
                byte[] arrValue = null;
                // The bytes come from Encoding.Default, so for non-ASCII input the Base64 text
                // depends on the process's default encoding.
                arrValue = Encoding.Default.GetBytes(objMailConfigs.Usercode);
                objMail.Usercode = arrValue.ToBase64String();
                // The copy's recipient list is emptied and rebuilt from the original list, so each
                // recipient is encoded exactly once rather than added next to its plain-text form.
                objMail.reciever.Clear();

                if (objMailConfigs.reciever != null && objMailConfigs.reciever.Count > 0)
                {
                    for (int i = 0; i < objMailConfigs.reciever.Count; i++)
                    {
                        string sValue = objMailConfigs.reciever[i];
                        // Empty entries are dropped, so the device gets only the non-empty
                        // recipients in their original order; for example ["a@x", "", "b@y"]
                        // becomes two Base64 strings.
                        if (!StringHelper.IsEmpty(ref sValue))
                        {
                            // all values in list as base64
                            arrValue = Encoding.Default.GetBytes(objMailConfigs.reciever[i]);
                            objMail.reciever.Add(arrValue.ToBase64String());
                        }
                    }
                }

                // IVY_CTRL_MSG_SET_SMTP_CONFIG saves and IVY_CTRL_MSG_SMTP_TEST tests. HandleSetMail and HandleTestMail use the same
                // codes.
                uint nCmdId = bTrueIsSaveMailFalseIsTest ? (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SMTP_CONFIG : (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SMTP_TEST;
                // Serialization runs on the encoded copy after the list has been rebuilt, so the
                // JSON carries the Base64 values and not the plain text.
                string sJson = Newtonsoft.Json.JsonConvert.SerializeObject(objMail);
                if (!bTrueIsSaveMailFalseIsTest)
                {
                    // The replace matches the quoted key followed by its colon, so only the
                    // "server" key is renamed and values are left as they are. Only the test
                    // command gets "smtpServer"; the save command keeps "server".
                    sJson = sJson.Replace("\"server\":", "\"smtpServer\":");
                }

                string sResp = string.Empty;   
                // The JSON text is sent as Encoding.Default bytes, and the device's reply comes
                // back as text in sResp.
                byte[] arr = Encoding.Default.GetBytes(sJson);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, arr, ref sResp);

                object objResp;
                // Parsing takes nResult by ref, so the value tested below is whatever the parse
                // leaves there; any nonzero value ends the call before the test fields are read.
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objResp);
                if (nResult != 0)
                {
                    return nResult;
                }

                // A reply without a testRet field skips this block, and the method returns the
                // parsed nResult unchanged.
                if ((objResp as dynamic).testRet != null)
                {
                    int testResult = (int)(objResp as dynamic).testRet;
                    string sErrMsg = (objResp as dynamic).errMsg != null ? (objResp as dynamic).errMsg : "";
                    if (!StringHelper.IsEmpty(ref sErrMsg))
                    {
                        // The device's error text is Base64-decoded first and URL-decoded second,
                        // and it replaces sNotification only when it is non-empty.
                        sErrMsg = StringHelper.FromBase64StringEx(sErrMsg);
                        sErrMsg = StringHelper.DecodeUrlToString(sErrMsg);
                        sNotification = sErrMsg;
                    }

                    // testRet= 正确返回 0 
                    if (testResult != 0)
                    {
                        // TranslateMailErrorResult receives the failed test code and may rewrite
                        // sNotification. nResult is then set to 65535, so a command that was
                        // delivered successfully still reports the failed test to the caller.
                        SetupWindowHelper.TranslateMailErrorResult(ref testResult, ref sNotification);    
                        nResult = 65535;
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, the method returns whatever nResult held when the exception was
                // raised, for example the transport result if parsing threw.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        
        /// <summary>
        /// 兼容不同的邮件测试和设置接口
        /// </summary>
        /// <param name="bTrueIsSaveMailFalseIsTest">是否为保存邮件</param>
        /// <param name="nResult">返回结果，有UI线程请求</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objDevParams">设备参数</param>
        /// <param name="objMailConfigs">邮箱配置</param>
        /// <returns>操作结果 等于零表示功</returns>
        /// <remarks>
        ///this {C239CFF5-3505-49f4-A14B-6CE104E3C1CB}
        /// </remarks>  
        public static int HandleSetOrTestMailInfos(bool bTrueIsSaveMailFalseIsTest,
            ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref MailAllConfigsInGetMethod objMailConfigs)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objMailConfigs))
                {
                    nResult = 267386882;
                    return nResult;
                }
                
                // Only the value 1 selects the Auth2 layout; 0 and every other value fall through
                // to the old layout.
                int nOAuth2 = objMailConfigs.isNeedOAuth2;
                // 分情况处理这些接口，isNeedOAuth2 为 1 时使用新接口
                switch(nOAuth2)
                {
                    case 1:
                        // objMailConfigs.isNeedOAuth2 等于 1 , 使用新接口用法
                        MailConfigsInSetMethodAuth2 objMailConfigsAuth2 = new MailConfigsInSetMethodAuth2(ref objMailConfigs);

                        // 测试前先保存
                        if (!bTrueIsSaveMailFalseIsTest)
                        {
                            bool bTrueIsSaveMailTestproc = true;
                            // For a test, a save runs first with the same converted model. Its
                            // result is overwritten by the test call below, so a failed save does
                            // not stop the test from running.
                            nResult = HandleSetOrTestMailInfos(bTrueIsSaveMailTestproc, 
                                ref nResult, ref sNotification, in objDevParams, ref objMailConfigsAuth2);
                        }
               
                        // For a save request this is the only command sent; for a test it is the
                        // second command, and its result is the one returned.
                        nResult = HandleSetOrTestMailInfos(bTrueIsSaveMailFalseIsTest, 
                            ref nResult, ref sNotification, in objDevParams, ref objMailConfigsAuth2); 
                        break;
                    case 0:
                    default:
                        // 其他情况使用旧接口
                        MailConfigsInSetMethodOld objMailConfigsOld = new MailConfigsInSetMethodOld(ref objMailConfigs);
                        // 测试前先保存
                        if (!bTrueIsSaveMailFalseIsTest)
                        {
                            bool bTrueIsSaveMailTestproc = true;
                            nResult = HandleSetOrTestMailInfos(bTrueIsSaveMailTestproc, 
                                ref nResult, ref sNotification, in objDevParams, ref objMailConfigsOld);
                        }
               
                        nResult = HandleSetOrTestMailInfos(bTrueIsSaveMailFalseIsTest, 
                            ref nResult, ref sNotification, in objDevParams, ref objMailConfigsOld); 
                        break;
                }                            
            }
            catch (Exception ex)
            {
                // Exceptions raised at this level, for example by the model constructors, are
                // logged here, and the current nResult is returned.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 获取设备生邮箱邮件设置界面参数
        /// </summary>
        /// <param name="nResult">如果有错误，要在这边显示的，给UI线程处理sNotification</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objEmailParams">设备的参数信息</param>
        /// <returns>返回0成功，小于等于0失败</returns>
        public static int HandleGetMail(ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, ref NVREmailInfos objEmailParams)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objEmailParams))
                {
                    nResult = 267386882;
                    return nResult;
                }
                DevFlagsFromVMS objFlags = null;
                // The device flags supply the device type. If they cannot be read, the method
                // returns the caller's incoming nResult without sending anything.
                if (objDevParams.GetDevFlagsFromVMS(ref objFlags) == null)
                {
                    return nResult;
                }

                SDKDefinedDevType nDevtype = objFlags._nSDKDefinedDevType;
                string sResp = "";
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SMTP_CONFIG;
                byte[] Json;
                // The request body carries only the model and the operating channel, built into
                // Json by GetJsonChanModelCmd.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out Json);
                // The explicit COMMAND_TIMEOUT_MS (15000) is passed here and in the handlers below. The Auth2
                // path above uses the call's default.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, Json, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                object objResp;
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objResp);
                if (nResult != 0)
                {
                    return nResult;
                }
                // The whole raw reply text in sResp is deserialized, not objResp, and the result
                // replaces the caller's object reference.
                objEmailParams = Newtonsoft.Json.JsonConvert.DeserializeObject<NVREmailInfos>(sResp);

                //老设备的isEnbale为isSSLEnable
                if(nDevtype == SDKDefinedDevType.DEVTYPE_VGW)
                {
                    // For DEVTYPE_VGW, the isEnable value read from the device is overwritten with
                    // 1 regardless of what the reply held.
                    objEmailParams.isEnable = 1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 保存设备生邮箱邮件设置界面参数
        /// </summary>
        /// <param name="nResult">如果有错误，要在这边显示的，给UI线程处理sNotification</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objEmailInfo">设备的参数信息</param>
        /// <returns>返回0成功，小于等于0失败</returns>
        public static int HandleSetMail(ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, ref NVREmailInfos objEmailInfo)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objEmailInfo))
                {
                    nResult = 267386882;
                    return nResult;
                }
                string sResp = "";
                // The whole NVREmailInfos is sent as it is; unlike the Auth2 path, no field is
                // Base64-encoded here.
                string sJson = Newtonsoft.Json.JsonConvert.SerializeObject(objEmailInfo);
                byte[] arr = Encoding.Default.GetBytes(sJson);
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SMTP_CONFIG;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, arr, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                object objResp;
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objResp);
                // On success nothing is copied back, so the caller's object is left as it was
                // sent.
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 测试设备生邮箱邮件设置界面参数
        /// </summary>
        /// <param name="nResult">如果有错误，要在这边显示的，给UI线程处理sNotification</param>
        /// <param name="testResult">测试结果，给sdk处理界面提示结果</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objEmailInfo">设备返回的参数信息</param>
        /// <returns>返回0成功，小于等于0失败</returns>
        public static int HandleTestMail(ref int nResult, ref int testResult,
            ref string sNotification, in SetupViewDevParams objDevParams,
            ref NVREmailInfos objEmailInfo)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objEmailInfo))
                {
                    nResult = 267386882;
                    return nResult;
                }
                string sResp = "";
                string sJson = Newtonsoft.Json.JsonConvert.SerializeObject(objEmailInfo);
                byte[] arr = Encoding.Default.GetBytes(sJson);
                // This is the same request as HandleSetMail; only the command id differs, and
                // afterwards testRet is read from the reply.
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SMTP_TEST;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, arr, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                object objResp;
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objResp);
                if (nResult != 0)
                {
                    return nResult;
                }

                // testRet from the reply goes into testResult while the return value stays the
                // command outcome, so callers must check both. A reply without testRet makes the
                // dynamic conversion to int throw, which the catch below logs, leaving testResult
                // unchanged.
                testResult = (objResp as dynamic).testRet;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        #endregion

        #region FTP服务器

        /// <summary>
        /// 协议处理ftp服务器参数获取
        /// </summary>
        /// <param name="nResult">如果有错误，要在这边显示的，给UI线程处理sNotification</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objNVRFtp">设备的参数信息</param>
        /// <returns>返回0成功，小于等于0失败</returns>
        public static int HandleGetFtp(ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, ref NVRFtpInfos objNVRFtp)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, ""))
                {
                    nResult = 267386882;
                    return nResult;
                }

                string sResp = "";
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_FTP_CONFIG;
                byte[] Json;
                // As in HandleGetMail, the request carries only the model and the operating
                // channel.
                DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out Json);
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, Json, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                object objResp;
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objResp);
                if (nResult != 0)
                {
                    return nResult;
                }
                // The raw reply text is deserialized; a null result returns 1 and leaves nResult
                // at the parsed value.
                objNVRFtp = Newtonsoft.Json.JsonConvert.DeserializeObject<NVRFtpInfos>(sResp);
                if (objNVRFtp == null)
                {
                    return 1;
                }
                // The device's ret field becomes the result, so a delivered reply whose ret is
                // nonzero is reported as a failure.
                nResult = objNVRFtp.ret;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 协议处理ftp服务器参数设置
        /// </summary>
        /// <param name="nResult">如果有错误，要在这边显示的，给UI线程处理sNotification</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objNVRFtp">设备的参数信息</param>
        /// <returns>返回0成功，小于等于0失败</returns>
        public static int HandleSetFtp(ref int nResult, ref string sNotification,
            in SetupViewDevParams objDevParams, ref NVRFtpInfos objNVRFtp)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objNVRFtp))
                {
                    nResult = 267386882;
                    return nResult;
                }
                string sResp = "";
                string sJson = Newtonsoft.Json.JsonConvert.SerializeObject(objNVRFtp);
                byte[] arr = Encoding.Default.GetBytes(sJson);
                // SET_FTP_CONFIG saves, GET_FTP_CONFIG reads and FTP_TEST tests the FTP settings.
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_FTP_CONFIG;
                // Only the command outcome is returned, and the caller's NVRFtpInfos is not
                // updated from the reply.
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, arr, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                object objResp;
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objResp);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and nResult as it was last set is returned.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 协议处理ftp服务器参数测试
        /// </summary>
        /// <param name="nResult">如果有错误，要在这边显示的，给UI线程处理sNotification</param>
        /// <param name="testResult">测试结果</param>
        /// <param name="sNotification">界面显示信息，有sdk返回处理</param>
        /// <param name="objNVRFtp">设备的参数信息</param>
        /// <returns>返回0成功，小于等于0失败</returns>
        public static int HandleTestFtp(ref int nResult, ref int testResult,
            ref string sNotification, in SetupViewDevParams objDevParams, 
            ref NVRFtpInfos objNVRFtp)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, objNVRFtp))
                {
                    nResult = 267386882;
                    return nResult;
                }
                string sResp = "";
                string sJson = Newtonsoft.Json.JsonConvert.SerializeObject(objNVRFtp);
                byte[] arr = Encoding.Default.GetBytes(sJson);
                uint nCmdId = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_FTP_TEST;
                nResult = DeviceCmdManager.SetDevCommand(in objDevParams, nCmdId, arr, ref sResp, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

                object objResp;
                DeviceCmdManager.ParseCmdRespToResult(ref sResp, ref nResult, out objResp);
                if (nResult != 0)
                {
                    return nResult;
                }

                // As in HandleTestMail, testResult holds the device's verdict and the return value
                // holds the command outcome; a missing testRet throws into the catch below.
                testResult = (objResp as dynamic).testRet;
            }
            catch (Exception ex)
            {
                // The exception is logged, and nResult as it was last set is returned, which is 0
                // if only the testRet read failed.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        #endregion

    }
}

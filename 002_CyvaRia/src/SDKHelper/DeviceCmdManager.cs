using System;
using System.Text;

// newtonsoft
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// system
using System.Xml;

// VmsCommon
using VMSDatabase.Model.Database;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;

using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.Defines;
using CyvaRia.ChildProc;
using CynoNia.Defines;
using CyvaRia.SDKHelper;
using System.Linq;
using CynoNia.Model.Log;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace CyvaRia.SDKHelper
{
    /// <summary>
    /// All members are static and the only field is the debug sink below, so calls share no
    /// per-device state held by this class; device data always arrives through SetupViewDevParams,
    /// DevBaseInfos or a device key.
    /// </summary>
    public class DeviceCmdManager
    {
        // define
        public delegate void AttachNewDebugInfo(string sDebugInfos);

        /// <summary>
        /// Optional sink for debug text. Both trace writers check it for null and skip their work
        /// when it is unset. Once assigned, every SetDevCommand or SetDevCommandEx call with
        /// bIsCallFromSetup true sends a line before the command and another one after it.
        /// </summary>
        public static AttachNewDebugInfo HandleAttachNewDebugInfoFun;

        #region internal static method

        //@@@
        internal static void GetJsonNVRChanCGICmd(int            nModel,          // the model of device.
                                                  IVY_NVR_CGITYPE nCgiType,       // the cgi type of getting.
                                              in  SetupViewDevParams objDevParams,
                                              ref string       sJson,           // the json need to be set.
                                              out uint         nCommandId,      // the command ID will be used to send.
                                              out JsonNVRChanCGI objJsonNVRChanCGI    // in order to easy to set of CGI in non-setView via viewbase's DoCGI.
        ) {
            //--------------
            objJsonNVRChanCGI = null;
            // nCommandId is assigned only here, so callers always get the CGI send command ID,
            // even when the JSON building below fails and the exception is swallowed.
            nCommandId        = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SEND_NORVENIX_CGI; // default cmd

            // A failure below, such as sJson that is not a JSON object, is logged and swallowed.
            // sJson then keeps whatever it held, and objJsonNVRChanCGI stays null if the parse
            // failed before the object was created.
            try {
                //--------------
                if (StringHelper.IsEmpty(ref sJson)) {
                    // An empty sJson is replaced by the helper's base body, built from the model
                    // and the operate channel, so the fields added below are merged into that body
                    // rather than into an empty object.
                    DevSetBusinessHelper.GetJsonChanModelCmd(nModel, (uint)objDevParams._nOperateChannel, out byte[] byteJson);
                    // The bytes are decoded with Encoding.Default, the code page used by every
                    // byte/string conversion in this class.
                    sJson = Encoding.Default.GetString(byteJson);
                }

                //--------------
                var objVal                    = JsonConvert.DeserializeObject<JObject>(sJson);
                        // Values set on the returned object are copied into the JSON below, so
                        // both outputs carry the same cgiType and channel.
                        objJsonNVRChanCGI     = new JsonNVRChanCGI();
                        objJsonNVRChanCGI.cgiType = (int)nCgiType;
                        objJsonNVRChanCGI.model = nModel;
                //--------- @2020.12.11 add standardization field.
                        objVal["cgiType"] = objJsonNVRChanCGI.cgiType;
                        // standardization is not assigned in this method, so the JSON gets
                        // whatever value the JsonNVRChanCGI constructor leaves in that field.
                        objVal["standardization"] = objJsonNVRChanCGI.standardization;
                        // The chained assignment stores the operate channel on the object and in
                        // the JSON in one step. With channel 3, both end up holding 3, replacing
                        // any channel the base body already had.
                        objVal["channel"] = objJsonNVRChanCGI.channel = objDevParams._nOperateChannel;

                //------- output
                sJson = JsonConvert.SerializeObject(objVal);
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        //@@@@@-----
        public static int HandleGetPortInfos(
            bool                                             bIsCallFromSetup,
            ref int                                          nResult,     //@2019.12.30
            ref string                                       sNotification,
        in  SetupViewDevParams                               objDevParams,
        ref DeviceDefines.DevNetPortInfo                     objPortParams
            ) {
            //--------------
            try {
                //--------------
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, "")) {
                    // This fails before any device I/O. The code goes into the ref nResult and
                    // into the return value, so a caller can check either one.
                    nResult = 267386882; // device handle not found
                    return nResult;
                }
                //--------------
                uint nCommand     = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_PORT_INFO; // get device ports info
                // sResponse starts empty, so the empty-response check below can detect a send that
                // produced no text.
                string sResponse  = "";
                // The body is a one-field JSON object; operate channel 2 gives {"channel":2}.
                string sParams    = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + "}";

                //--------------
                byte[] szCommand = Encoding.Default.GetBytes(sParams);

                //----------
                nResult         = SetDevCommand(
                                         in objDevParams,
                                         nCommand,
                                         szCommand,
                                         ref sResponse,
                                         bIsCallFromSetup: bIsCallFromSetup
                                     );
                // On a send error or an empty reply, objPortParams is left as the caller passed
                // it. Callers need to check the returned code before reading it.
                if (nResult != 0 || StringHelper.IsEmpty( ref sResponse)) {
                    //------
                    return nResult;
                }
                //----------
                objPortParams = JsonConvert.DeserializeObject<DeviceDefines.DevNetPortInfo>(sResponse);
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }

        //@@@@@-----
        public static int HandleGetDevNetParams(
            bool                                             bIsCallFromSetup,
            ref int                                          nResult,     //@2019.12.30
            ref string                                       sNotification,
        in  SetupViewDevParams                               objDevParams,
        ref DeviceDefines.DevIPSetParams                     objNVRIPParams
            ) {
            //--------------
            try {
                //--------------
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, "")) {
                    // Same early exit as the port query: no command is sent, and the ref and the
                    // return value hold the same code.
                    nResult = 267386882; // device handle not found
                    return nResult;
                }

                //--------------
                DevFlagsFromVMS objDevFlags = null;
                objDevParams.GetDevFlagsFromVMS(ref objDevFlags);

                //--------------
                uint nCommand     = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_NET_PARAM; // get device ip config
                // Starts empty so the check after the send can detect a reply without text.
                string sResponse  = "";

                //
                byte[] byteGetIPCmd;
                       // Unlike the port query, the request body comes from the shared
                       // channel/model helper rather than from a hand-built string.
                       DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel, (uint)objDevParams._nOperateChannel, out byteGetIPCmd);

                //----------
                nResult         = SetDevCommand(
                                         in objDevParams,
                                         nCommand,
                                         byteGetIPCmd,
                                         ref sResponse,
                                         bIsCallFromSetup: bIsCallFromSetup
                                     );
                // On a send error or an empty reply, objNVRIPParams is left untouched.
                if (nResult != 0 || StringHelper.IsEmpty( ref sResponse)) {
                    //------
                    return nResult;
                }

                //--------------
                objNVRIPParams = JsonConvert.DeserializeObject<DeviceDefines.DevIPSetParams>(sResponse);
                // A reply of the literal null deserializes to null. The method then returns 1,
                // while the ref nResult still holds the 0 from the send.
                if (null == objNVRIPParams) {
                    return 1; // other error
                }
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }


        //-------
        public static void ParseArrayCmdRespToResult(
            ref byte[] szResponse,
            ref int    nResult,     //@2019.12.30
        out object objDynamicResponse
        ) {
            //-----
            objDynamicResponse = null;

            // Byte-array front end for ParseCmdRespToResult. A nonzero nResult or empty bytes mean
            // the send failed, so nothing is parsed and objDynamicResponse stays null.
            try {
                //----
                if (nResult != 0 || StringHelper.IsEmpty<byte>(ref szResponse)) {
                    //----- Command sending error !!
                    return;
                }
                //--------- 
                string sResponse = Encoding.Default.GetString(szResponse);
                // Decoding non-empty bytes can still give an empty string, and then there is
                // nothing to parse.
                if (StringHelper.IsEmpty(ref sResponse)) {
                    return;
                }

                //--------
                ParseCmdRespToResult(ref sResponse, ref nResult, out objDynamicResponse);
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        //-------
        public static void ParseCmdRespToResult(
            ref string sResponse,
            ref int    nResult,     //@2019.12.30
        out dynamic objDynamicResponse
   ) {
            //-----
            objDynamicResponse = null;

            // nResult is both input and output. A nonzero value on entry is kept as the send error
            // and the reply is not parsed, so in the code below nResult is always 0 before a field
            // replaces it.
            try {
                //----
                if (nResult != 0 || StringHelper.IsEmpty(ref sResponse)) {
                    //----- Command sending error !!
                    return;
                }

                ///---------------------
                objDynamicResponse = JsonConvert.DeserializeObject<object>(sResponse);
                // A reply body of null leaves nResult at 0 and objDynamicResponse null.
                if (null == objDynamicResponse) return;

                //--- 
                if (null != ((dynamic)objDynamicResponse).ret) {
                    // The four names are checked in this order and the first non-null one wins, so
                    // {"ret":0,"result":5} yields 0. A reply with none of them leaves nResult at 0
                    // and only fills objDynamicResponse. A reply that is a JSON array makes the
                    // member access throw, which is caught and logged.
                    nResult = ((dynamic)objDynamicResponse).ret;
                    //----------------
                    return;
                }
                //--- 
                else if (null != ((dynamic)objDynamicResponse).Ret) {
                    // Checked only when ret is absent. Member lookup on the parsed object is
                    // case-sensitive, so Ret is a separate spelling, and so are result and Result
                    // below.
                    nResult = ((dynamic)objDynamicResponse).Ret;
                    //----------------
                    return;
                }
                //--- 
                else if (null != ((dynamic)objDynamicResponse).result) {
                    // Reached only when neither ret nor Ret is present.
                    nResult = ((dynamic)objDynamicResponse).result;
                    //----------------
                    return;
                }
                //--- 
                else if (null != ((dynamic)objDynamicResponse).Result) {
                    // The last spelling tried. A value that cannot be converted to int throws, and
                    // the catch leaves nResult at 0.
                    nResult = ((dynamic)objDynamicResponse).Result;
                    //----------------
                    return;
                }
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        //-------
        public static void ParseCGIRespToResult(
            ref string sResponse,
            ref int    nResult,     //@2019.12.30
        out object objCGIRespToJson
   ) {
            //-----
            objCGIRespToJson = null;

            // XML front end for CGI replies. Unlike the JSON parser, it does not check nResult
            // first, so it parses whatever the send produced. Malformed XML, an empty string or a
            // null sResponse throws inside LoadXml and is caught, which leaves nResult unchanged
            // and objCGIRespToJson null.
            try {
                ///--------------------
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, external resources that the reply refers to, such as a DTD,
                // are not fetched while loading.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(sResponse);

                //--------
                if (null == xDoc || null == xDoc.DocumentElement) {
                    return;
                }

                //------
                object oResponseJSON = JsonConvert.DeserializeObject<object>(JsonConvert.SerializeXmlNode(xDoc));

                //---------------- no CGI_Result node
                if (null != (dynamic)oResponseJSON && null == ((dynamic)oResponseJSON).CGI_Result) {
                    // SerializeXmlNode makes the root element a top-level property, so a
                    // CGI_Result root with a result child 0 becomes {"CGI_Result":{"result":"0"}}.
                    // Any other root leaves objCGIRespToJson null and nResult unchanged.
                    return;
                }

                //--------
                objCGIRespToJson = ((dynamic)oResponseJSON).CGI_Result;
                // A CGI_Result without a result child is still returned in objCGIRespToJson, but
                // nResult keeps its incoming value. XML text arrives as strings, so a result of
                // "0" reaches the int cast below as text.
                if (null == (dynamic)objCGIRespToJson || null == ((dynamic)objCGIRespToJson).result) {
                    return;
                }

                //-------------
                nResult = (int)((dynamic)objCGIRespToJson).result;
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        //--------------------- 
        // define  string szCommand="{\"nCommand_ID\":\"26189\",\"param\":11}";
        public static int DoCGI(
            string sDevUniqueKey,
            byte[] szCommand,
            ref string sResponse,
            int nTimeOut = (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS
        ) {
            //--------------
            int nResult = 1; // other error

            // Logs in with LoginMode.Final and sends through the LoginHandle stored in the
            // device's VMS flags. It does not use SwitchLoginHandle or ParseCmdRespToResult, so a
            // ret field in the reply never changes the returned code.
            try {
                //--------------
                DeviceInfo objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(
                                               sDevUniqueKey,
                                               ref nResult,
                                               LoginMode.Final,
                                               false,
                                               false
                                           );
                // A nonzero login result is returned as is, and sResponse keeps the caller's
                // value.
                if (0 != nResult) return nResult;

                //--------------
                DevInfoInDb objDevInfoInDb = null;
                if (null == objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb)) {
                    return nResult;
                }

                //--------------
                byte[] szResponse = null;
                // Both are filled by the SDK call. nResponseLen, not the array, decides below
                // whether a reply arrived.
                int nResponseLen  = 0;

                //------ step.1 try to set directly.
                nResult = SdkProtocolCaller.ALVOVIA_DoCGI(
                              sDevUniqueKey,
                              objDevInfoInDb.DevType,
                              objDeviceInfo._objBaseInfos._objDevFlagsFromVMS.LoginHandle,
                              szCommand,
                              ref szResponse,
                              ref nResponseLen,
                              nTimeOut
                          );

                //@2021.1.26 in order to find out the response of ivyclientsdk.dll when setup the device.
                LogHelper.WriteDebugLog(nResult,
                                       LogWriteFilter._nSdkDebugLog,
                                       "SendCommand:",
                                       objDevInfoInDb.DevOperateUniqueKey);

                //-----
                if (nResponseLen > 0 && 0 == nResult) {
                    //------- output
                    sResponse = Encoding.Default.GetString(szResponse);
                }
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }

        //-------
        public static int SetDevCommand(
         in  SetupViewDevParams   objDevParams,
             uint           nCommand,
             byte[]         szCommand,
         out string       sResponse
            ) {
            //--------------
            int nResult  = 1; // other error
            // The out string is set empty first, so the overload below starts from an empty reply.
            // The named bIsCallFromSetup and bIsCallAtUpgrade arguments bind this call to the
            // ref-string SetDevCommand, with the default timeout and LoginMode.Final, and not back
            // to this four-parameter method.
            sResponse    = String.Empty;

            // bIsCallFromSetup is fixed to true, so when a debug sink is set, every call through
            // this wrapper is traced.
            try {
                //--------------
                bool bIsCallFromSetup = true; // default.
                bool bIsCallAtUpgrade = false;
                nResult = SetDevCommand(
                              in objDevParams,
                              nCommand,
                              szCommand,
                              ref sResponse,
                              bIsCallFromSetup: bIsCallFromSetup,
                              bIsCallAtUpgrade: bIsCallAtUpgrade
                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }
        /// <summary>
        /// Key-based counterpart of the wrapper above. It binds to the ref-string SetDevCommandEx,
        /// which logs the device in by sDevUniqueKey before sending, and it uses the same fixed
        /// flags.
        /// </summary>
        public static int SetDevCommandEx(
            string           sDevUniqueKey,
            uint          nCommand,
            byte[]        szCommand,
            out string       sResponse
        ) {
            //--------------
            int nResult  = 1; // other error
            // Empty before the call, so a failure anywhere below still gives the caller an empty
            // reply rather than an unassigned one.
            sResponse    = String.Empty;

            try {
                //--------------
                bool bIsCallFromSetup = true; // default.
                bool bIsCallAtUpgrade = false;
                nResult = SetDevCommandEx(
                              sDevUniqueKey,
                              nCommand,
                              szCommand,
                              ref sResponse,
                              bIsCallFromSetup: bIsCallFromSetup,
                              bIsCallAtUpgrade: bIsCallAtUpgrade
                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }

        //-------
        public static int SetDevCommandForPublishToolOnly(
            LoginMode                    nLoginMode,
        in  SetupViewDevParams   objDevParams,
            uint           nCommand,
            byte[]         szCommand,
        ref string       sResponse,
            int            nTimeOut = (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS,// 15000 for self-service in TimeSyncPage.
                                            // Update@2021.11.11 cause answer of long time process like format SD card need to be tested by QA.
            bool           bIsCallFromSetup = true, // default.For changing iris&gain default limitation when it's true. so that it will be choosed as default value when user to control the device.
            bool           bIsCallAtUpgrade = false // for control viewbase login behavior
        ) {
            //--------------
            int nResult  = 1; // other error

            // Unlike the plain wrappers, this one forwards the caller's LoginMode. Passing
            // LoginMode.Live makes SwitchLoginHandle call GuardDeviceLogin before reading the
            // handle.
            try {
                //--------------
                nResult = SetDevCommand(
                              in objDevParams,
                              nCommand,
                              szCommand,
                              ref sResponse,
                              nTimeOut,
                              bIsCallFromSetup: bIsCallFromSetup,
                              bIsCallAtUpgrade: bIsCallAtUpgrade,
                              nLoginMode: nLoginMode
                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }
        /// <summary>
        /// Key-based version of the method above. The LoginMode is used both for GuardDeviceLogin
        /// in SetDevCommandEx and for the handle choice in SwitchLoginHandle.
        /// </summary>
        public static int SetDevCommandForPublishToolOnlyEx(
               LoginMode                        nLoginMode,
               string                        sDevUniqueKey,
               uint                       nCommand,
               byte[]                     szCommand,
               ref string                    sResponse,
               int                         nTimeOut = (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS,// 15000 for self-service in TimeSyncPage.
                                                           // Update@2021.11.11 cause answer of long time process like format SD card need to be tested by QA.
               bool                        bIsCallFromSetup = true, // default.For changing iris&gain default limitation when it's true. so that it will be choosed as default value when user to control the device.
               bool                        bIsCallAtUpgrade = false // for control viewbase login behavior
        ) {
            //--------------
            int nResult  = 1; // other error

            try {
                //--------------
                nResult = SetDevCommandEx(
                              sDevUniqueKey,
                              nCommand,
                              szCommand,
                              ref sResponse,
                              nTimeOut,
                              bIsCallFromSetup: bIsCallFromSetup,
                              bIsCallAtUpgrade: bIsCallAtUpgrade,
                              nLoginMode: nLoginMode
                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }

        //-------  @2020.12.24 with IVY_PLAYFLAG_SLEEP_TIMER cause a bug that will make no video at the first time ater enter this page.
        public static int SetDevResetDormantTimer(ref DevBaseInfos objDevBaseInfos) {
            //--------------
            int nResult  = 267386882; // device handle not found

            // Sends IVY_CTRL_MSG_SET_SLEEP_TIMER through SetDevCommandInFinalEx with a timeout of
            // 25000 and the default LoginMode.Final. It therefore skips GuardDeviceLogin and the
            // debug sink, and uses the handle already held by objDevBaseInfos.
            try {
                //--------------
                if (null==objDevBaseInfos) {
                    // Null base infos return the code labelled device handle not found, and
                    // nothing is sent.
                    return nResult;
                }
                // This is not IVY_CTRL_MSG_GET_SYSTEM_TIME, so the sleep-timer pre-step inside SetDevCommandInFinalEx
                // does not fire again for this command. That keeps the two methods from calling
                // each other in a loop.
                uint nCommand=(uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_SLEEP_TIMER; // set sleep timer
                // The reply text is not read after the send; only the command and the result go to
                // the SDK debug log.
                string sResponse=string.Empty;

                //--------------
                DevSetBusinessHelper.GetJsonChanStateCmd(1, /*playmode fixed with SLEEP_TIMER@2020.12.24*/ 0U, out byte[] szCommand);

                //--------------
                nResult= SetDevCommandInFinalEx(
                             ref  objDevBaseInfos,
                                  nCommand,
                                  szCommand,
                              ref sResponse,
                                  25000,
                                  bIsCallFromSetup: true, 
                                  bIsCallAtUpgrade: false
                );

                //--------------
                LogHelper.WriteDebugLog(nResult,
                                       LogWriteFilter._nSdkDebugLog,
                                       "SET_SLEEP_TIMER:",
                                       objDevBaseInfos._objInfoInDb.DevOperateUniqueKey,
                                       nCommand,
                                       nResult);
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //---------------
            return nResult;
        }

        //--------------2019.5.10 for multi-thread
        private static bool SwitchLoginHandle(
            LoginMode                          nLoginMode,
            bool                            bIsCallAtUpgrade,
        in  DevInfoInDb                   objDevInfoInDb,
        ref int                          nResult,
        ref DevBaseInfos                 objDevBaseInfos,
        out uint                            nLoginHandle
        ) {
            //---------------
            nLoginHandle = uint.MaxValue;

            // Only LoginMode.Live calls GuardDeviceLogin before reading the handle; other modes
            // read the current handle directly. GuardDeviceLogin writes into nResult, which the
            // callers return when no handle is found. Success means the handle differs from
            // uint.MaxValue, its starting value, so an exception before the assignment counts as
            // failure.
            try {
                //---------------
                bool bIsForLive    =  LoginMode.Live == nLoginMode;

                //---- Below is Normal Login Mode To refresh login handle.
                if (LoginMode.Live == nLoginMode) {
                    // The DeviceInfo returned here is discarded; the handle is then read from
                    // objDevBaseInfos.
                    DeviceInfoManager.GuardDeviceLogin(
                        objDevInfoInDb.DevMapUniqueKey,
                        ref nResult,
                        nLoginMode,
                        false,
                        bIsCallAtUpgrade);
                    // GetLiveRelatedHandle receives true on this branch and false on the other
                    // one, because bIsForLive is derived from the same mode test.
                    nLoginHandle = DeviceInfoManager.GetLiveRelatedHandle(bIsForLive, ref objDevBaseInfos);
                }
                //------
                else {
                    //---------------
                    nLoginHandle = DeviceInfoManager.GetLiveRelatedHandle(bIsForLive, ref objDevBaseInfos);
                }
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //-------------
            return uint.MaxValue != nLoginHandle;
        }

        //-------
        public static int SetDevCommandInFinalEx(
        ref DevBaseInfos               objDevBaseInfos,
            uint                   nCommand,
            byte[]                 szCommand,
        ref string               sResponse,
            int                    nTimeOut = (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS,// 15000 for self-service in TimeSyncPage.
                                                    // Update@2021.11.11 cause answer of long time process like format SD card need to be tested by QA.
            bool                   bIsCallFromSetup = true, // default.For changing iris&gain default limitation when it's true. so that it will be choosed as default value when user to control the device.
            bool                   bIsCallAtUpgrade=false, // for control viewbase login behavior
            LoginMode              nLoginMode=LoginMode.Final

            ) {
            //--------------
            int nResult = 267386882; // device handle not found

            // Core sender for callers that hold DevBaseInfos. A missing piece (base infos, VMS
            // flags or database info) returns the code labelled device handle not found without
            // sending. A missing handle in a non-live mode returns that same code, because
            // SwitchLoginHandle does not touch nResult on that path.
            try {
                //--------------
                if (null == objDevBaseInfos) {
                    return nResult;
                }

                //--------------
                DevFlagsFromVMS objDevFlags = null;
                if (null == objDevBaseInfos.GetDevFlagsFromVMS(ref objDevFlags)) {
                    return nResult;
                }

                //--------------
                DevInfoInDb objDevInfoInDb = null;
                if (null == objDevBaseInfos.GetDevInfoInDb(ref objDevInfoInDb)) {
                    return nResult;
                }

                //---------------  2019.5.10
                uint nLoginHandle;
                // In Live mode, a failed handle lookup returns the value GuardDeviceLogin wrote
                // into nResult, not the initial code.
                if (!SwitchLoginHandle(nLoginMode, bIsCallAtUpgrade, in objDevInfoInDb, ref nResult, ref objDevBaseInfos, out nLoginHandle)) {
                    return nResult;
                }

                //------ step.1 try to set directly.
                byte[] szResponse = null;
                // Both are filled by the SDK; the reply is decoded only if the array is non-null
                // and non-empty.
                int nResponseLen = 0;

                //---------------
                ALVOVIA_COMMAND_ID nApiCommand = (ALVOVIA_COMMAND_ID)nCommand;

                //@ for DVR/NVR's sleep control
                if (DevKitType.LowPower == objDevFlags._nDevKitType && ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SYSTEM_TIME == nApiCommand) {
                    // For a LowPower kit and IVY_CTRL_MSG_GET_SYSTEM_TIME the sleep timer command is sent first.
                    // Its result is not used, so a failure there does not stop the main command.
                    SetDevResetDormantTimer(ref objDevBaseInfos); // @2020.12.24 it's useless.JUST cause a bug that will make no video at the first time ater enter this page.
                }
                // szCommand must not be null, because its Length is read here. A null body throws
                // and is caught, and the current nResult is returned without a send.
                nResult = SdkProtocolCaller.ALVOVIA_SendCommand(
                    objDevInfoInDb.DevMapUniqueKey,
                    objDevInfoInDb.DevType,
                    nLoginHandle,
                    nCommand,
                    szCommand,
                    szCommand.Length,
                    ref szResponse,
                    ref nResponseLen,
                    nTimeOut
                );
                //@2021.1.26 in order to find out the response of ivyclientsdk.dll when setup the device.
                LogHelper.WriteDebugLog( nResult,
                                        LogWriteFilter._nSdkDebugLog,
                                        "SendCommand:",
                                        objDevInfoInDb.DevOperateUniqueKey,
                                        nCommand);

                //-----
                if (0 == nResult && null != szResponse && szResponse.Length > 0) {
                    // The reply is decoded only on success with a non-empty buffer; otherwise
                    // sResponse keeps the caller's value.
                    sResponse = Encoding.Default.GetString(szResponse);
                }

                //-----
                object objDynamicResponse;
                // A successful send can still become a failure here: a reply of {"ret":-3} makes
                // this method return -3. After a send error the parser leaves nResult untouched
                // and does not parse.
                ParseCmdRespToResult(ref sResponse, ref nResult, out objDynamicResponse);
                if (0 != nResult) {
                    return nResult;
                }
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            //--------------
            return nResult;
        }

        //-------
        public static int SetDevCommandInFinal(
        in  SetupViewDevParams   objDevParams,
            uint           nCommand,
            byte[]         szCommand,
        ref string       sResponse,
            int            nTimeOut = (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS,// 15000 for self-service in TimeSyncPage.
                                            // Update@2021.11.11 cause answer of long time process like format SD card need to be tested by QA.
            bool           bIsCallFromSetup = true, // default.For changing iris&gain default limitation when it's true. so that it will be choosed as default value when user to control the device.
            bool           bIsCallAtUpgrade=false, // for control viewbase login behavior
            LoginMode      nLoginMode=LoginMode.Final

            ) {
            //--------------
            int nResult = 267386882; // device handle not found

            // Same flow as SetDevCommandInFinalEx, but every lookup goes through
            // SetupViewDevParams, including the DevBaseInfos that SwitchLoginHandle needs. It
            // never logs in by key first.
            try {
                //--------------
                if (null==objDevParams) {
                    // This null check is the only guard before the getters on objDevParams are
                    // called.
                    return nResult;
                }

                //--------------
                DevFlagsFromVMS objDevFlags=null;
                if (null == objDevParams.GetDevFlagsFromVMS(ref objDevFlags)) {
                    return nResult;
                }

                //--------------
                DevInfoInDb objDevInfoInDb = null;
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb)) {
                    return nResult;
                }

                //---------------
                DevBaseInfos objDevBaseInfos = null;
                // The base infos are only needed for the handle lookup and the sleep-timer
                // pre-step below.
                if (null == objDevParams.GetDevBaseInfos(ref objDevBaseInfos)) {
                    return nResult;
                }

                //---------------  @2019.5.10
                uint nLoginHandle;
                // The handle choice and the failure codes are the same as in
                // SetDevCommandInFinalEx.
                if (!SwitchLoginHandle(nLoginMode, bIsCallAtUpgrade, in objDevInfoInDb, ref nResult, ref objDevBaseInfos,out nLoginHandle)) {
                    return nResult;
                }

                //------ step.1 try to set directly.
                byte[] szResponse = null;
                // Filled by the SDK call; only a non-null, non-empty array is decoded.
                int    nResponseLen  = 0;

                //@ for DVR/NVR's sleep control
                ALVOVIA_COMMAND_ID nApiCommand = (ALVOVIA_COMMAND_ID)nCommand;
                // The same LowPower-kit and IVY_CTRL_MSG_GET_SYSTEM_TIME pre-step runs here, and its result is
                // ignored.
                if (DevKitType.LowPower == objDevFlags._nDevKitType && ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_SYSTEM_TIME == nApiCommand) {
                    // The timer command is IVY_CTRL_MSG_SET_SLEEP_TIMER, so this call does not re-enter this branch.
                    SetDevResetDormantTimer(ref objDevBaseInfos); // @2020.12.24 it's useless.JUST cause a bug that will make no video at the first time ater enter this page.
                }

                //------
                nResult =  SdkProtocolCaller.ALVOVIA_SendCommand(
                              objDevInfoInDb.DevMapUniqueKey,
                              objDevInfoInDb.DevType,
                              nLoginHandle,
                              nCommand,
                              szCommand,
                              szCommand.Length,
                              ref szResponse,
                              ref nResponseLen,
                              nTimeOut
                          );
                //@2021.1.26 in order to find out the response of ivyclientsdk.dll when setup the device.
                LogHelper.WriteDebugLog( nResult,
                                        LogWriteFilter._nSdkDebugLog,
                                        "SendCommand:",
                                        objDevInfoInDb.DevOperateUniqueKey,
                                        nCommand);

                //-----
                if (0 == nResult && null != szResponse && szResponse.Length> 0) {
                    // Otherwise sResponse keeps its incoming value, which the parser below ignores
                    // when nResult is nonzero.
                    sResponse = Encoding.Default.GetString(szResponse);
                }

                //-----
                object objDynamicResponse;
                // A ret, Ret, result or Result field in the reply replaces the success code, so a
                // device-level refusal is returned as that field's value.
                ParseCmdRespToResult(ref sResponse, ref nResult, out objDynamicResponse);
                if (0 != nResult) {
                    return nResult;
                }
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            //--------------
            return nResult;
        }
        //--------
        private static void WriteTestDebugLogBeforeCmdCalled(
            bool                   bIsCallFromSetup,
            uint                   nCommand
            )
        {
            // Traces only setup-originated calls, and only when a sink is attached. The text holds
            // the numeric command, its enum name, and a timestamp in yyyyMMdd_HHmmss_ffff form. An
            // ID with no matching enum member shows its number twice, because enum ToString falls
            // back to the number.
            try
            {
                //--------------
                ALVOVIA_COMMAND_ID nApiCommand = (ALVOVIA_COMMAND_ID)nCommand;
                // Checked before the string is built, so untraced calls cost no formatting.
                if (!bIsCallFromSetup || null == HandleAttachNewDebugInfoFun)
                {
                    return ;
                }

                //--------------
                string sExeModuleDebugInfo = "SDK-Command:" + "[" + nCommand.ToString() + " | " + nApiCommand.ToString() + "]"
                                           + "\n######"
                                           + DateTime.Now.ToString("yyyyMMdd_HHmmss_ffff");

                //--- To integration test module
                HandleAttachNewDebugInfoFun.Invoke(sExeModuleDebugInfo);
            }
            catch (Exception ex)
            {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        //--------
        private static void WriteTestDebugLogAfterCmdCalled(
            TestDebugLogCallAtStep    nCallAtStep,
            bool                      bIsCallFromSetup,
            uint                      nCommand,
            int                       nResult,
        in  byte[]                    szCommand,
        ref string                    sResponse
            )
        {
            //--------------
            string sExeModuleDebugInfo = String.Empty;
            // The message is built inside the try and sent from the finally. Every early return
            // below still delivers whatever text was set, and at most one message is sent per
            // call.
            try
            {
                //--------------
                ALVOVIA_COMMAND_ID nApiCommand = (ALVOVIA_COMMAND_ID)nCommand;
                // Returning here leaves the message empty, so the finally sends nothing.
                if (!bIsCallFromSetup || null == HandleAttachNewDebugInfoFun)
                {
                    return ;
                }

                //--------------
                if (TestDebugLogCallAtStep.SetDevCommandInFinal != nCallAtStep) {
                    //---
                    sExeModuleDebugInfo = "Error!!!!!! --- CallAtStep is" + nCallAtStep.ToString();
                    // The error text is set before returning, so the finally still delivers it.
                    // SetDevCommandEx produces this when its login fails before the step advances,
                    // and the message then reads Error!!!!!! --- CallAtStep isNOT_BEGIN_TO_CALL,
                    // with no space.
                    return ;
                }

                //--------------
                switch (nCommand)
                {
                    // commands carrying account data: only lengths are written.
                    case (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_ADD_ACCOUNT:
                    // These command IDs carry account data, such as IVY_CTRL_MSG_ADD_ACCOUNT in AddDeviceAccount.
                    // Only lengths are written for them, never the body or reply.
                    case (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_ADD_IPC:
                    case (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_CHANGE_USER_INFO:
                    case (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ACCOUNTS_INFORMATION:

                        // For these IDs a 60-byte body gives "[Len is60]", followed by the ret
                        // value and only the reply's length, so no request or reply content
                        // reaches the sink.
                        sExeModuleDebugInfo = "① Request-param:" + "[Len is" + szCommand.Length.ToString() + "]"
                                            + "\n② Returns ret:" + "[" + nResult.ToString() + "]"
                                            + "\n③ Response-json's len is " + sResponse.Length.ToString();
                        break;

                    // Every other command, IVY_CTRL_MSG_DEL_ACCOUNT included, is written with its
                    // full body and reply text.
                    default:

                        // The body is decoded with Encoding.Default, the same code page the
                        // builders in this class use to encode it.
                        sExeModuleDebugInfo = "① Request-param:" + "[" + Encoding.Default.GetString(szCommand) + "]"
                                            + "\n② Returns ret:" + "[" + nResult.ToString() + "]"
                                            + "\n③ Response-json:" + "[" + sResponse + "]";
                        break;
                } //--

                //--------- End
                return ;
            }
            catch (Exception ex)
            {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
                // The message stays empty after an exception, so the finally sends nothing.
                return ;
            }

            finally {
                // The sink is not rechecked for null, because a non-empty message exists only
                // after the earlier null check passed. The separate catch keeps a throwing sink
                // from escaping the finally.
                try {
                    //--------- To integration test module
                    if(null !=sExeModuleDebugInfo && sExeModuleDebugInfo.Length>0)
                        HandleAttachNewDebugInfoFun.Invoke(sExeModuleDebugInfo);
                } catch (Exception ex) {
                    //----
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        //@@@
        public static int SetDevCommandEx(
            string                  sDevUniqueKey,
            uint                    nCommand,
            byte[]                  szCommand,
            ref string              sResponse,
            int                     nTimeOut = (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS,// 15000 for self-service in TimeSyncPage.
                                                     // Update@2021.11.11 cause answer of long time process like format SD card need to be tested by QA.
            bool                    bIsCallFromSetup = true, // default.For changing iris&gain default limitation when it's true. so that it will be choosed as default value when user to control the device.
            bool                    bIsCallAtUpgrade = false, // for control viewbase login behavior
            LoginMode               nLoginMode = LoginMode.Final
        ) {
            //--------------
            int nResult = 1; // other error

            //@2021.12.11 for debug
            TestDebugLogCallAtStep nCallAtStep=TestDebugLogCallAtStep.NOT_BEGIN_TO_CALL;

            //---------------
            try {
                //--------------
                WriteTestDebugLogBeforeCmdCalled(bIsCallFromSetup,
                                                 nCommand );
                //@2021.12.11 for debug
                DeviceInfo objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(
                                               sDevUniqueKey,
                                               ref nResult,
                                               nLoginMode,
                                               false,
                                               bIsCallAtUpgrade
                                           );
                // A failed login returns from inside the try. The finally still runs, so the
                // after-call trace reports NOT_BEGIN_TO_CALL.
                if (0 != nResult) return nResult;

                //--------------
                nCallAtStep=TestDebugLogCallAtStep.SetDevCommandInFinal;
                // The base infos field is passed by ref, so any reassignment made in the call
                // chain below lands on objDeviceInfo itself.
                nResult = SetDevCommandInFinalEx(
                                              ref objDeviceInfo._objBaseInfos, 
                                              nCommand,
                                              szCommand,
                                              ref sResponse, 
                                              nTimeOut, 
                                              bIsCallFromSetup, 
                                              bIsCallAtUpgrade, 
                                              nLoginMode
                                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            finally
            {
                // The trace runs whether the send succeeded, failed or threw. It receives the
                // final nResult and the sResponse as the core left it.
                try {
                    WriteTestDebugLogAfterCmdCalled(nCallAtStep, bIsCallFromSetup, nCommand, nResult, in szCommand, ref sResponse);
                } catch (Exception ex) {
                    //----
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            //--------------
            return nResult;
        }

        /// <summary>
        /// Setup-view counterpart of the key-based SetDevCommandEx. It does not call
        /// GuardDeviceLogin, and the step is set before the core call, so its after-call trace
        /// never reports NOT_BEGIN_TO_CALL.
        /// </summary>
        public static int SetDevCommand(
            in  SetupViewDevParams    objDevParams,
                    uint           nCommand,
                    byte[]         szCommand,
                    ref string     sResponse,
                    int            nTimeOut = (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS,// 15000 for self-service in TimeSyncPage.
                                                    // Update@2021.11.11 cause answer of long time process like format SD card need to be tested by QA.
                    bool           bIsCallFromSetup = true, // default.For changing iris&gain default limitation when it's true. so that it will be choosed as default value when user to control the device.
                    bool           bIsCallAtUpgrade = false, // for control viewbase login behavior
                    LoginMode      nLoginMode = LoginMode.Final
        ) {
            //--------------
            int nResult = 1; // other error

            //@2021.12.11 for debug
            TestDebugLogCallAtStep nCallAtStep=TestDebugLogCallAtStep.NOT_BEGIN_TO_CALL;
            //---------------
            try {
                //--------------
                WriteTestDebugLogBeforeCmdCalled(bIsCallFromSetup,
                                                 nCommand );
                //--------------
                nCallAtStep=TestDebugLogCallAtStep.SetDevCommandInFinal;

                //--------------
                nResult = SetDevCommandInFinal(in objDevParams, nCommand, szCommand, ref sResponse, nTimeOut,bIsCallFromSetup, bIsCallAtUpgrade,nLoginMode);
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false,ref ex, true);
            }

            //@@
            finally {
                // Same trace as the key-based version, with the result and the reply after the
                // core and the response parser have run.
                try {
                    WriteTestDebugLogAfterCmdCalled(nCallAtStep, bIsCallFromSetup, nCommand, nResult, in szCommand, ref sResponse);
                } catch (Exception ex) {
                    //----
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            //--------------
            return nResult;
        }

        //---------- Event
        public static int GetEvent( string             sDevUniqueKey,
                               ref DeviceInfo     objDeviceInfo ,
                               ref ALVOVIA_EVENT    objEvent      ,
                               ref bool           bIsConnected
        ) {
            //--------------
            int nResult = 1; // other error
            // Polls one event with a Final login and the LoginHandle stored in the device's VMS
            // flags. bIsConnected becomes true only after the login and the database lookup
            // succeed, so false tells the caller the device was not reached.
            try {
                //--------------
                bIsConnected = false;

                //--------------
                objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(
                                                   sDevUniqueKey,
                                                   ref nResult,
                                                   LoginMode.Final,
                                                   false,
                                                   false
                                              );
               // A failed login returns its code, and bIsConnected stays false.
               if (0 != nResult) return nResult;

                //--------------
                DevInfoInDb objDevInfoInDb = null;
                // Missing database info returns before bIsConnected is set, so it stays false.
                if (null == objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb)) {
                    return nResult;
                }
                //--------------
                bIsConnected = true;

                //------ step.1 try to set directly.
                nResult = SdkProtocolCaller.ALVOVIA_GetEvent(
                              sDevUniqueKey,
                              objDevInfoInDb.DevType,
                              objDeviceInfo._objBaseInfos._objDevFlagsFromVMS.LoginHandle,
                              ref objEvent
                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            //--------------
            return nResult;
        }

        //---------- Event
        public static int GetEvent2( string                    sDevUniqueKey,
                                in SetupViewDevParams      objSetupViewDevParams,
                                ref int           nEventId      ,
                                ref byte[]        byteEventDatas      ,
                                ref bool          bIsConnected
        ) {
            //--------------
            int nResult = 1; // other error
            // Unlike GetEvent, this method does not log in. It checks availability through
            // SetupViewDevParams and reads the handle from its VMS flags, while sDevUniqueKey goes
            // to the SDK exactly as the caller passed it.
            try {
                //--------------
                bIsConnected = false;

                //@2021.1.26 no command send from here...
                var bIsForLiveHandle = true;
                //--------------
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objSetupViewDevParams, false, true, bIsForLiveHandle)) {
                    // An unavailable device returns 1, bIsConnected stays false, and the event
                    // outputs are untouched.
                    return nResult;
                }

                //--------------
                DevInfoInDb objDevInfoInDb = null;
                if (null == objSetupViewDevParams.GetDevInfoInDb(ref objDevInfoInDb)) {
                    return nResult;
                }

                // The VMS flags supply the login handle for the SDK call below.
                DevFlagsFromVMS objDevFlags = null;
                if (null == objSetupViewDevParams.GetDevFlagsFromVMS(ref objDevFlags)) {
                    return nResult;
                }

                //--------------
                bIsConnected = true;

                //------ step.1 try to set directly.
                nResult = SdkProtocolCaller.ALVOVIA_GetEvent2(
                              sDevUniqueKey,
                              objDevInfoInDb.DevType,
                              objDevFlags.LoginHandle,
                              ref nEventId,
                              ref byteEventDatas
                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            //--------------
            return nResult;
        }

        //@@@-----
        public static int AddDeviceAccount(
                in SetupViewDevParams objDevParams,
                string sUser,
                string sPassword,
                int    nPrivilege
            ) {
            //--------------
            int nResult= 1; // other error

            // Adds an account through the setup-view SetDevCommand with a timeout of 25000. The
            // name and password are Base64 of their Encoding.Default bytes, and that alphabet
            // contains no quote or backslash, so the values cannot break the hand-built JSON.
            try {
                //--------------
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, "")) {
                    // No command is sent; the same code is both stored and returned.
                    nResult= 267386882; // device handle not found
                    return nResult;
                }
                //--------------
                DevBaseInfos objDevBaseInfos = null;
                // Without base infos there is no channel value for the body, so the method returns
                // 1.
                if (null == objDevParams.GetDevBaseInfos(ref objDevBaseInfos)) {
                    return nResult;
                }
                //--------------
                string sUserEncoded=StringHelper.ToBase64String(Encoding.Default.GetBytes(sUser));
                // Both values use the same code page before Base64, so the device sees the bytes
                // of the text, not the text itself.
                string sPasswordEncoded = StringHelper.ToBase64String(Encoding.Default.GetBytes(sPassword));
                string sResponse = string.Empty;
                // If GetDevChannels() returns 4 and the privilege is 1, the body is
                // {"channel":4,"name":"<Base64 user>","password":"<Base64
                // password>","privilege":1}.
                string sUserInfoJson= "{\"channel\":"+objDevBaseInfos.GetDevChannels().ToString()+",\"name\":\""+ sUserEncoded + "\",\"password\":\"" + sPasswordEncoded + "\",\"privilege\":" + nPrivilege.ToString() + "}";
                // IVY_CTRL_MSG_ADD_ACCOUNT is in the length-only debug list, so this body is never logged in
                // full.
                byte[] szCommand=Encoding.Default.GetBytes(sUserInfoJson);

                //@ add user
                nResult=SetDevCommand(
                            in objDevParams,
                            (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_ADD_ACCOUNT,
                            szCommand,
                            ref sResponse,
                            25000
                        );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //--------------
            return nResult;
        }

        //@@@-----
        public static int DelDeviceAccount(
                in SetupViewDevParams objDevParams,
                string sUser
            ) {
            //--------------
            int nResult= 1; // other error

            // Same checks and encoding as AddDeviceAccount, but the body holds only the channel
            // and the Base64 name.
            try {
                //--------------
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, "")) {
                    nResult= 267386882; // device handle not found
                    return nResult;
                }
                //--------------
                DevBaseInfos objDevBaseInfos = null;
                if (null == objDevParams.GetDevBaseInfos(ref objDevBaseInfos)) {
                    return nResult;
                }
                //--------------
                string sUserEncoded=StringHelper.ToBase64String(Encoding.Default.GetBytes(sUser));
                string sResponse = string.Empty;
                // If GetDevChannels() returns 4, the body is {"channel":4,"name":"<Base64 user>"}.
                string sDelUserJson= "{\"channel\":"+objDevBaseInfos.GetDevChannels().ToString()+",\"name\":\""+ sUserEncoded + "\"}";
                // IVY_CTRL_MSG_DEL_ACCOUNT is not in the length-only debug list, so this body is logged in
                // full when a sink is set.
                byte[] szCommand=Encoding.Default.GetBytes(sDelUserJson);

                //@ delete user
                nResult=SetDevCommand(
                            in objDevParams,
                            (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_DEL_ACCOUNT,
                            szCommand,
                            ref sResponse,
                            25000
                        );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //--------------
            return nResult;
        }

        //@@@@@
        public static int ModifyDeviceAccount(
            string                sDevUniqueKey,
            string                sUser,
            string                sPassword,
            string                sNewUser,
            string                sNewPassword
        ) {
            //--------------
            int nResult  = 1; // other error

            // Logs in by key with LoginMode.Final and leaves the change itself to
            // DeviceInfoManager.ModifyDeviceAccount, passing the base infos by ref; no command
            // body is built here.
            try {
                //--------------
                DeviceInfo objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(
                                               sDevUniqueKey,
                                           ref nResult,
                                               LoginMode.Final,
                                               false,
                                               false
                                           );
                // A failed login is returned unchanged, and the account is not touched.
                if (0 != nResult) return nResult;

                //--------------
                nResult = DeviceInfoManager.ModifyDeviceAccount(
                              ref objDeviceInfo._objBaseInfos,
                              sUser,
                              sPassword,
                              sNewUser,
                              sNewPassword
                          );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //--------------
            return nResult;
        }

        //-----
        public static int OpenSDCard(
                in SetupViewDevParams objDevParams
            ) {
            //--------------
            string sResponse;
            // Three steps: send IVY_CTRL_MSG_FTP_START_SERVER, refresh the device IP with
            // IVY_CTRL_MSG_GET_NET_PARAM, then pass an FTP address to SystemHelper.OpenFolder. A
            // failed IP query does not stop the method; it falls back to the IP already stored.
            int nResult= 1; // other error

            try {
                //--------------
                if (!SetupWindowHelper.CheckViewModule(in objDevParams, "")) {
                    nResult= 267386882; // device handle not found
                    return nResult;
                }
                //--------------
                DevBaseInfos objDevBaseInfos = null;
                if (null == objDevParams.GetDevBaseInfos(ref objDevBaseInfos)) {
                    return nResult;
                }

                //--------------
                DevInfoInDb objDevInfoInDb = null;
                if (null == objDevParams.GetDevInfoInDb(ref objDevInfoInDb)) {
                    return nResult;
                }

                ///========= step.1 mount SD Card as Final login
                uint nCommand     = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_FTP_START_SERVER; // storage mount
                // Reset before each send so the length checks below see only the current reply.
                sResponse         = String.Empty;

                // Both requests reuse this body; for 4 channels it is {"channel":4}.
                string szCommand="{\"channel\":"+objDevBaseInfos.GetDevChannels().ToString()+"}";
                byte[] szBytes = Encoding.Default.GetBytes(szCommand);

                //----- @2017.12.15 for user defined storage path
                nResult         = SetDevCommand(
                                     in objDevParams,
                                     nCommand,
                                     szBytes,
                                     ref sResponse,
                                     (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS
                );
                // A success with an empty reply goes to the else branch and returns 0 without
                // opening anything. A ret field overrides the send result, so {"ret":5} stops the
                // method with 5 at the check below.
                if (0 == nResult && sResponse.Length > 0) {
                    //--------
                    object objMountResult = JsonConvert.DeserializeObject<object>(sResponse);
                    if (null != objMountResult && null != ((dynamic)objMountResult).ret) {
                        nResult = ((dynamic)objMountResult).ret;
                   }
                }
                else {
                    return nResult;
                }
                //--------------
                if(0!=nResult) {
                    // Stops here when the mount reply carried a nonzero ret.
                    return nResult;
                }

                ///======  step.2 get device ip
                nCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_NET_PARAM; // get device ip config
                sResponse = String.Empty;
                // The same channel body is encoded again for the network query.
                byte[] szBytes_ByNetCfg = Encoding.Default.GetBytes(szCommand);
                nResult = SetDevCommand(
                              in objDevParams,
                              nCommand,
                              szBytes_ByNetCfg,
                              ref sResponse,
                              (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS
                          );

                //@2020.3.7 get device ip and update it as following if success.
                if (0 == nResult && sResponse.Length > 0) {
                    //--------
                    object objGetNetCfg = JsonConvert.DeserializeObject<object>(sResponse);
                    // The ip field replaces objDevInfoInDb.IP only when present. This is the
                    // object the address below is built from.
                    if (((dynamic)objGetNetCfg).ip != null) {
                        objDevInfoInDb.IP = ((dynamic)objGetNetCfg).ip;
                    }
                }

                ///====== step.3 launch the file manager of explore.
                string sDevIP = objDevInfoInDb.IP;
                // Without any IP, the method returns the code labelled device handle not found
                // elsewhere in this class.
                if(StringHelper.IsEmpty(ref sDevIP)) {
                    nResult = 267386882;
                    return nResult;
                }
                // The user and password come from the database info. HasFtpUnsupportCharacter
                // fills in the encoded forms that go into the address.
                string sUser = objDevInfoInDb.User;
                string sPwd  = objDevInfoInDb.Password;
                string sEncodedUser = null;
                string sEncodedPwd  = null;
                StringHelper.HasFtpUnsupportCharacter(ref sUser, out sEncodedUser);
                StringHelper.HasFtpUnsupportCharacter(ref sPwd, out sEncodedPwd);

                //@
                bool bHasDdnsIP =(null != objDevInfoInDb.DdnsIP && objDevInfoInDb.DdnsIP.Length>0);
                bool bHasIPAddr       =(null != objDevInfoInDb.IP     && objDevInfoInDb.IP.Length>0);

                //--------------
                string sAdress = String.Empty;
                if(bHasIPAddr) {
                    sAdress = "ftp://" + sEncodedUser + ":" + sEncodedPwd + "@" + objDevInfoInDb.IP + ":50021";
                }
                else if (bHasDdnsIP) {
                    sAdress = "ftp://" + sEncodedUser + ":" + sEncodedPwd + "@" + objDevInfoInDb.DdnsIP + ":50021";
                }
                else {
                    nResult = 6;
                    return nResult;
                }
                //--------------
                SystemHelper.OpenFolder(sAdress);
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            //--------------
            return nResult;
        }

        //@@@@@-----
        public static int HandleGetDeviceTime(
            ref int                                          nResult,     //@2019.12.30
            ref string                                       sNotification,
        in  DevBaseInfos                             objDevBaseInfo,
        ref DeviceDefines.DeviceSystemTime                   objDevSysTime
            ) {
            //--------------
            try {
                //--------------
                int nUserSelCh=0; //默认0
                // Channel 0 is fixed, and the setup params are rebuilt from the device's map key
                // on each call. If objDevBaseInfo or its database info is null, the ?. chain
                // passes a null key. On success, DevSetBasicBusiness.HandleGetDeviceTime does the
                // work and writes nResult, sNotification and objDevSysTime.
                SetupViewDevParams objSetupViewDevParams = null;
                //--------------
                DevSetBusinessHelper.CreateSetupViewDevParams(
                    nUserSelCh,
                    objDevBaseInfo?._objInfoInDb?.DevMapUniqueKey,
                ref objSetupViewDevParams
                    );

                //@2019.5.10 for playback model
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objSetupViewDevParams, true, true, false)) {
                    // When the device is unavailable, nResult is returned exactly as the caller
                    // passed it, and nothing is sent.
                    return nResult;
                }
                //--------------
                DevSetBasicBusiness.HandleGetDeviceTime(
                    ref nResult,
                    ref sNotification,
                in objSetupViewDevParams,
                ref objDevSysTime
                );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            //--------------
            return nResult;
        }
        //@@@@@-----
        public static int HandleSetDeviceTime(
            ref int                                          nResult,     //@2019.12.30
            ref string                                       sNotification,
        in  DevBaseInfos                             objDevBaseInfo,
        ref DeviceDefines.DeviceSystemTime                   objDevSysTime
            ) {
            //--------------
            try {
                //--------------
                int nUserSelCh=0; //默认0
                // Built the same way as for the time query: channel 0 and the map key from
                // objDevBaseInfo. On success, DevSetBasicBusiness.HandleSetDeviceTime sends
                // objDevSysTime and reports through nResult and sNotification.
                SetupViewDevParams objSetupViewDevParams = null;
                //--------------
                DevSetBusinessHelper.CreateSetupViewDevParams(
                    nUserSelCh,
                    objDevBaseInfo?._objInfoInDb?.DevMapUniqueKey,
                ref objSetupViewDevParams
                    );

                //@2019.5.10 for playback model
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objSetupViewDevParams, true, true, false)) {
                    // An unavailable device returns the caller's nResult without applying
                    // objDevSysTime.
                    return nResult;
                }
                //--------------
                DevSetBasicBusiness.HandleSetDeviceTime(
                    ref nResult,
                    ref sNotification,
                in objSetupViewDevParams,
                   ref objDevSysTime
                   );
            }
            catch (Exception ex) {
                //----
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            //--------------
            return nResult;
        }

        #endregion internal static method
    }
}

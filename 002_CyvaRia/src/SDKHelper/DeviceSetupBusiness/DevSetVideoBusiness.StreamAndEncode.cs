/*
 * Sends video-stream, encoding, DE-frame and privacy-zone settings to a device and reads some of
 * them back, with every handler following one pattern. The pattern is: validate with
 * SetupWindowHelper.CheckViewModule, build a JSON request, encode it with Encoding.Default, send
 * it through DeviceCmdManager.SetDevCommand with the standard timeout, then pass the reply through
 * DeviceCmdManager.ParseCmdRespToResult before checking nResult. Getters then deserialize
 * sRespData into the caller's model objects. Handlers covering a main and a minor stream issue two
 * commands in sequence, and the second is sent only after the first reports success. nResult is
 * both a ref input and the return value, and none of the handlers writes sNotification.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using CynoNia.Defines.DeviceDefines;
using System.Text;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    /// <summary>
    /// 摄像头配置业务处理类
    /// </summary>
    public partial class DevSetVideoBusiness
    {
        /// <summary>
        /// 设置视频显示模式
        /// </summary>
        public static int HandleSetVideoStreamMode(ref int nResult, ref string sNotification, in SetupViewDevParams objDevParams, ref VideoStreamModeInfos objVideoStreamModeInfos)
        {
            // Exceptions are handed to ExceptionHelper.ExceptionParser below; if that returns, the
            // method returns nResult as last assigned, which is the caller's incoming value if the
            // throw came before SetDevCommand.
            try
            {
                // A failed module check yields IVY_RESULT_OPT_ERROR and no command reaches the
                // device.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objVideoStreamModeInfos))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                // The whole mode object is serialized as the request body, so every public member
                // it has is sent to the device.
                string strVideoStreamModeInfos = JsonConvert.SerializeObject(objVideoStreamModeInfos);
                // Encoding.Default depends on the runtime (the ANSI code page on .NET Framework,
                // UTF-8 on .NET Core), so non-ASCII text in the JSON is encoded differently
                // between the two.
                byte[] Inbufs = System.Text.Encoding.Default.GetBytes(strVideoStreamModeInfos);
                string sRespData = "";
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_VIDEOSTREAM_MODE;
                // nResult first holds the transport status; the parse call below can still change
                // it from the device's reply, so only the value after parsing is checked.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, Inbufs, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                // The parsed object is not needed for a set command; only the status left in
                // nResult matters.
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
            }
            catch (Exception ex)
            {
                // No rethrow here: after the exception is passed on, control falls through to the
                // final return.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 获取视频显示模式
        /// </summary>
        public static int HandleGetVideoStreamMode(ref int nResult, ref string sNotification,
                                                   in SetupViewDevParams objDevParams, ref VideoStreamModeQueryInputs objVideoStreamModeQueryInputs, ref VideoStreamModeInfos objVideoStreamModeInfos)
        {
            try
            {
                // Validation here runs against the query inputs, not against the output object,
                // which is replaced below anyway.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objVideoStreamModeQueryInputs))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                // The query object is serialized as the request body.
                string strVideoStreamModeQuery = JsonConvert.SerializeObject(objVideoStreamModeQueryInputs);
                byte[] Inbufs = System.Text.Encoding.Default.GetBytes(strVideoStreamModeQuery);
                string sRespData = "";
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_VIDEOSTREAM_MODE;
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, Inbufs, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                // The caller's object is overwritten by the deserialized reply, taken from
                // sRespData as it stands after parsing.
                objVideoStreamModeInfos = JsonConvert.DeserializeObject<VideoStreamModeInfos>(sRespData);
                // A reply that deserializes to null leaves the caller's ref set to null and
                // returns IVY_RESULT_FAILED, while nResult itself still holds IVY_RESULT_SUCCESS,
                // so the return value and nResult differ in this case.
                if (objVideoStreamModeInfos == null)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }


        /// <summary>
        /// 获取DE状态
        /// </summary>
        public static int HandleGetDeFrame(ref int nResult, ref string sNotification,
                                                   in SetupViewDevParams objDevParams, ref int nIsEnable)
        {
            try
            {
                // An empty string is passed because this request carries no model to validate.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                // The request body is empty; GetBytes on an empty string gives a zero-length
                // array.
                string strRequest = "";
                string sRespData = "";
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEFRAME_ENABLE;
                byte[] InInfo = System.Text.Encoding.Default.GetBytes(strRequest);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, 
                    nCmd, 
                    InInfo, 
                    ref sRespData, 
                    (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS , true);
                // The object is declared dynamic so isEnable can be read without a compile-time
                // type; a reply object lacking that member throws at runtime and lands in the
                // catch, leaving nIsEnable unchanged.
                dynamic objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                // When the reply has no isEnable value, nIsEnable keeps whatever the caller passed
                // in.
                if (objTemp.isEnable != null)
                {
                    // The value is converted to int at runtime; a value that cannot convert throws
                    // and is handled by the catch.
                    nIsEnable = objTemp.isEnable;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 设置DE状态
        /// </summary>
        public static int HandleSetDeFrame(ref int nResult, ref string sNotification,
                                                   in SetupViewDevParams objDevParams, int enable)
        {
            try
            {
                // An empty string is passed because there is no model object to check.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                // Only isEnable is filled in, so any other members of JsonChanIsEnable are
                // serialized with their default values; for example enable = 1 produces a body
                // whose isEnable is 1.
                JsonChanIsEnable objDeFrameEnable = new JsonChanIsEnable();
                objDeFrameEnable.isEnable = enable;

                string strDeFrameEnable = JsonConvert.SerializeObject(objDeFrameEnable);
                string sRespData = "";
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_DEFRAME_ENABLE;
                byte[] InInfo = System.Text.Encoding.Default.GetBytes(strDeFrameEnable);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, InInfo, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Sends the main-stream encode type and then, only when bDisplaySubStream is true, the
        /// sub-stream type with the same command; if the sub-stream send fails, the main-stream
        /// change already sent is not undone. Only the main-stream object is passed to the module
        /// check.
        /// </summary>
        public static int HandleSetVideoEncodeTypes(
            bool bDisplaySubStream,
            ref int nResult,
            ref string sNotification, 
            in SetupViewDevParams objDevParams,
            ref VideoEncodeType objVideoEncodeType, 
            ref VideoEncodeType objVideoEncodeSubType)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objVideoEncodeType))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                // This command ID comes from SMCNetClient.CommandType rather than
                // ALVOVIA_COMMAND_ID, unlike most handlers here.
                uint nCmd = (uint)SMCNetClient.CommandType.SET_CAM_ENCODE_MODE_CMD;
                string sRespData = "";
                string strTemp2 = JsonConvert.SerializeObject(objVideoEncodeType);
                byte[] byteTemp2 = System.Text.Encoding.Default.GetBytes(strTemp2);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp2, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
                // The sub-stream step is skipped entirely when the flag is false, and the result
                // of the main-stream call is returned.
                if (bDisplaySubStream)
                {
                    nCmd = (uint)SMCNetClient.CommandType.SET_CAM_ENCODE_MODE_CMD;
                    // sRespData is cleared so the sub-stream reply is not parsed together with the
                    // main-stream reply.
                    sRespData = "";
                    strTemp2 = JsonConvert.SerializeObject(objVideoEncodeSubType);
                    byteTemp2 = System.Text.Encoding.Default.GetBytes(strTemp2);
                    nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp2, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                    DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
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
        /// Flattens the per-type parameter table into one VideoEncodeParamSetInfo per stream and
        /// sends it with SET_VIDEOSTREAM_PARAM. The main stream goes first, and the sub stream
        /// follows only on success and when bDisplaySubStream is true. The type objects select
        /// which entry of param is used.
        /// </summary>
        public static int HandleSetVideoEncodeInfos(
            bool bDisplaySubStream,
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref VideoEncodeType objVideoEncodeType, 
            ref VideoEncodeType objVideoEncodeSubType,
            ref VideoEncodeParam objVideoEncodeParam,
            ref VideoEncodeParam objVideoEncodeSubParam)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objVideoEncodeParam))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                // One request object is reused for both streams; every field is reassigned before
                // the second send, so no main-stream value leaks into it.
                VideoEncodeParamSetInfo objVideoEncodeSet = new VideoEncodeParamSetInfo();
                objVideoEncodeSet.stream = objVideoEncodeParam.stream;
                objVideoEncodeSet.type = objVideoEncodeType.streamType;
                // All six values come from the param entry indexed by the chosen streamType; for
                // example a streamType of 2 reads bitRate, frameRate, gop, isVBR, lbrRatio and
                // resolution all from param[2]. An index outside param's range throws and ends in
                // the catch before anything is sent.
                objVideoEncodeSet.bitRate = objVideoEncodeParam.param[objVideoEncodeType.streamType].bitRate;
                objVideoEncodeSet.frameRate = objVideoEncodeParam.param[objVideoEncodeType.streamType].frameRate; 
                objVideoEncodeSet.gop = objVideoEncodeParam.param[objVideoEncodeType.streamType].gop ;
                objVideoEncodeSet.isVBR = objVideoEncodeParam.param[objVideoEncodeType.streamType].isVBR;
                objVideoEncodeSet.lbrRatio = objVideoEncodeParam.param[objVideoEncodeType.streamType].lbrRatio ;
                objVideoEncodeSet.resolution = objVideoEncodeParam.param[objVideoEncodeType.streamType].resolution ;
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_VIDEOSTREAM_PARAM;
                string sRespData = "";

                string strTemp2 = JsonConvert.SerializeObject(objVideoEncodeSet);
                byte[] byteTemp2 = System.Text.Encoding.Default.GetBytes(strTemp2);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp2, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                if (bDisplaySubStream)
                {
                    // The sub-stream request is built the same way, indexing the sub-stream param
                    // table by the sub-stream type.
                    objVideoEncodeSet.stream = objVideoEncodeSubParam.stream;
                    objVideoEncodeSet.type = objVideoEncodeSubType.streamType;
                    objVideoEncodeSet.bitRate = objVideoEncodeSubParam.param[objVideoEncodeSubType.streamType].bitRate;
                    objVideoEncodeSet.frameRate = objVideoEncodeSubParam.param[objVideoEncodeSubType.streamType].frameRate;
                    objVideoEncodeSet.gop = objVideoEncodeSubParam.param[objVideoEncodeSubType.streamType].gop;
                    objVideoEncodeSet.isVBR = objVideoEncodeSubParam.param[objVideoEncodeSubType.streamType].isVBR;
                    objVideoEncodeSet.lbrRatio = objVideoEncodeSubParam.param[objVideoEncodeSubType.streamType].lbrRatio;
                    objVideoEncodeSet.resolution = objVideoEncodeSubParam.param[objVideoEncodeSubType.streamType].resolution;
                    nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_VIDEOSTREAM_PARAM;
                    // sRespData is cleared so the second reply is parsed on its own.
                    sRespData = "";
                    strTemp2 = JsonConvert.SerializeObject(objVideoEncodeSet);
                    byteTemp2 = System.Text.Encoding.Default.GetBytes(strTemp2);
                    nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp2, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                    DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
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
        /// Queries the encode type of the main stream and then of the minor stream for the
        /// operating channel, using GET_CAM_ENCODE_MODE_CMD with the same query object and only its
        /// stream field changed.
        /// </summary>
        public static int HandleGetVideoEncodeType(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            out VideoEncodeType objVideoEncodeType, out VideoEncodeType objVideoEncodeSubType)
        {
            // Both out parameters must be assigned before the try, so they start as null.
            objVideoEncodeType = null;
            objVideoEncodeSubType = null;
            try
            {
                // Fresh empty objects are set before validation, so an OPT_ERROR return still
                // gives the caller non-null objects.
                objVideoEncodeType = new VideoEncodeType();
                objVideoEncodeSubType = new VideoEncodeType();
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                VideoEncodeQueryInputs queryInputs = new VideoEncodeQueryInputs();
                // The channel comes from the device parameters, so the query always targets the
                // channel currently being operated on.
                queryInputs.channel = objDevParams._nOperateChannel;
                queryInputs.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MAIN;
                // The standard is fixed at AUTO for both queries.
                queryInputs.standardization = (int)STANDARD_TYPE.AUTO;
                uint nCmd = (uint)SMCNetClient.CommandType.GET_CAM_ENCODE_MODE_CMD;
                string sRespData = String.Empty;
                string strTemp1 = JsonConvert.SerializeObject(queryInputs);
                byte[] byteTemp1 = System.Text.Encoding.Default.GetBytes(strTemp1);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp1, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                objVideoEncodeType = JsonConvert.DeserializeObject<VideoEncodeType>(sRespData);
                // The stream field is set locally after deserializing, so the returned object is
                // marked as main-stream whatever the reply contained; a null deserialization
                // result makes this line throw into the catch.
                objVideoEncodeType.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MAIN;

                nCmd = (uint)SMCNetClient.CommandType.GET_CAM_ENCODE_MODE_CMD;
                // Only the stream field changes for the second query; channel and standard carry
                // over from the first.
                queryInputs.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MINOR;
                strTemp1 = JsonConvert.SerializeObject(queryInputs);
                byteTemp1 = System.Text.Encoding.Default.GetBytes(strTemp1);
                // sRespData is passed in still holding the first reply, unlike the other two-step
                // handlers, which clear it first.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp1, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                objVideoEncodeSubType = JsonConvert.DeserializeObject<VideoEncodeType>(sRespData);
                // The object is marked as minor-stream locally, in the same way as the main stream
                // above.
                objVideoEncodeSubType.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MINOR;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Fetches encode parameters for one caller-chosen stream and, when the reply lists
        /// resolutions, derives the maximum resolution and an ordered resolution map from them.
        /// </summary>
        public static int HandleGetVideoEncodeInfos(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams, 
            int nStreamType, 
            ref VideoEncodeParams objVideoEncodeParams,
            ref ResolutionTypeInOrder nMaxResolutionType, out Dictionary<int, ResolutionTypeInOrder> dicResolutionsInOrder)
        {
            // The map stays null unless the reply has a non-empty resolutions list, and
            // nMaxResolutionType then keeps the caller's value.
            dicResolutionsInOrder = null;
            try
            {
                // Validation uses the incoming objVideoEncodeParams, which is replaced by the
                // reply below.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objVideoEncodeParams))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                VideoEncodeQueryInputs queryInputs = new VideoEncodeQueryInputs();
                queryInputs.channel = objDevParams._nOperateChannel;
                queryInputs.stream = nStreamType;
                // Unlike the two-stream getter, this query sets no standardization, so that field
                // keeps its default in the JSON.
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_VIDEOSTREAM_PARAM;                
                string sRespData = "";
                string strTemp1 = JsonConvert.SerializeObject(queryInputs);
                byte[] byteTemp1 = System.Text.Encoding.Default.GetBytes(strTemp1);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp1, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                objVideoEncodeParams = JsonConvert.DeserializeObject<VideoEncodeParams>(sRespData);
                // A null result, a null list or an empty list all skip the analysis, so callers
                // must handle a null dictionary.
                if (objVideoEncodeParams != null && objVideoEncodeParams.resolutions != null 
                    && objVideoEncodeParams.resolutions.Count > 0)
                {
                    // nMaxResolutionType is passed as out here, so a successful analysis always
                    // overwrites the caller's ref value.
                    VMSResolutionType.AnalysisMaxResolution(objVideoEncodeParams.resolutions, out nMaxResolutionType,out dicResolutionsInOrder);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// This overload sends the caller's current-parameter object as is, serialized whole, with
        /// the same SET_VIDEOSTREAM_PARAM command as the two-stream overload, and performs no
        /// per-stream table lookup.
        /// </summary>
        public static int HandleSetVideoEncodeInfos(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            ref VideoEncodeCurrentParam videoEncoder)
        {
            try
            {
                if (!SetupWindowHelper.CheckViewModule(objDevParams, videoEncoder))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                string sRespData = "";
                string json = JsonConvert.SerializeObject(videoEncoder);
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_VIDEOSTREAM_PARAM;
                byte[] InInfo = System.Text.Encoding.Default.GetBytes(json);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, InInfo, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Reads main-stream encode parameters and then, only if
        /// SetupWindowHelper.CheckDisplaySubStreamInfo allows it for this device, the minor-stream
        /// parameters. bDisplaySubStreamInfo reports whether the second query was made.
        /// </summary>
        public static int HandleGetVideoEncodeInfos(
            ref int nResult,
            ref string sNotification,
            in SetupViewDevParams objDevParams,
            out VideoEncodeParam objVideoEncodeParam, 
            out VideoEncodeParam objVideoEncodeSubParam,
            out bool bDisplaySubStreamInfo)
        {
            // The out parameters are assigned before the try because the language requires it on
            // every path, including a throw.
            objVideoEncodeParam = null;
            objVideoEncodeSubParam = null;
            bDisplaySubStreamInfo = false;
            try
            {
                // Empty objects are created before validation, so an early OPT_ERROR return hands
                // back non-null, default-filled parameters.
                objVideoEncodeParam = new VideoEncodeParam();
                objVideoEncodeSubParam = new VideoEncodeParam();
                if (!SetupWindowHelper.CheckViewModule(objDevParams, ""))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                VideoEncodeQueryInputs queryInputs = new VideoEncodeQueryInputs();
                queryInputs.channel = objDevParams._nOperateChannel;
                queryInputs.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MAIN;
                queryInputs.standardization = (int)STANDARD_TYPE.AUTO;
                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_VIDEOSTREAM_PARAM;
                string sRespData = string.Empty;
                string strTemp1 = JsonConvert.SerializeObject(queryInputs);
                byte[] byteTemp1 = System.Text.Encoding.Default.GetBytes(strTemp1);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp1, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                objVideoEncodeParam = JsonConvert.DeserializeObject<VideoEncodeParam>(sRespData);
                // The main-stream object is tagged locally as STREAM_MAIN; a null deserialization
                // makes this throw into the catch.
                objVideoEncodeParam.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MAIN;
                // The sub-stream decision is made only after the main query succeeds; when it is
                // false the method returns with objVideoEncodeSubParam still an empty new object,
                // not null.
                bDisplaySubStreamInfo = SetupWindowHelper.CheckDisplaySubStreamInfo(objDevParams);
                if (!bDisplaySubStreamInfo)
                {
                    return nResult;
                }
                // The first reply is cleared before the minor-stream query.
                sRespData = string.Empty;
                nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_VIDEOSTREAM_PARAM;
                queryInputs.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MINOR;
                strTemp1 = JsonConvert.SerializeObject(queryInputs);
                byteTemp1 = System.Text.Encoding.Default.GetBytes(strTemp1);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp1, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

                objVideoEncodeSubParam = JsonConvert.DeserializeObject<VideoEncodeParam>(sRespData);
                // The minor-stream object is tagged locally as STREAM_MINOR in the same way as the
                // main stream.
                objVideoEncodeSubParam.stream = (int)VIDEO_ENCODE_TYPE.STREAM_MINOR;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Applies privacy masking in two commands: first the enable flag for the operating
        /// channel, then the zone list, which also carries the flag. The zone command is sent only
        /// if the enable command succeeds.
        /// </summary>
        public static int HandleSetPrivacyZoneInfos(
            ref int nResult, ref string sNotification,
                in SetupViewDevParams objDevParams, ref bool bIsEnablePrivacyZone,
            ref PrivacyZoneArea objPrivacyZoneArea)
        {
            try
            {
                // The area object is what gets validated here.
                if (!SetupWindowHelper.CheckViewModule(objDevParams, objPrivacyZoneArea))
                {
                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_OPT_ERROR;
                    return nResult;
                }

                uint nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PRIVACY_ZONE_ENABLE;
                string sRespData = "";
                // The helper builds the enable request bytes from the flag and the operating
                // channel.
                DevSetBusinessHelper.GetJsonChanIsEnableCmd(bIsEnablePrivacyZone, objDevParams._nOperateChannel, out byte[] bData);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, bData, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp;
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;
                // This collects the comma-joined zone objects that go inside the area array.
                string strPrivacyZoneInfo = "";
                nCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_PRIVACY_ZONE;
                sRespData = "";
                // The JSON is built by hand. Example trace: channel 3, enabled, one zone with x1
                // 10, y1 20, x2 100, y2 200 gives
                // {"channel":3,"isEnable":1,"area":[{"x1":10,"y1":20,"x2":100,"y2":200}]}.
                string strTemp2 = "{\"channel\":" + objDevParams._nOperateChannel.ToString() + ",";
                strTemp2 += "\"isEnable\":" + (bIsEnablePrivacyZone ? "1" : "0") + ",";
                strTemp2 += "\"area\":[";
                // A null area still sends the command, with an empty list: "area":[].
                if (objPrivacyZoneArea == null)
                {
                    strPrivacyZoneInfo = "";
                }
                else
                {
                    //输出坐标值
                    for (int i = 0; i < objPrivacyZoneArea.szXpos1.Length; i++)
                    {
                        // The loop runs over szXpos1's length, so the other three arrays must be
                        // at least that long or indexing throws into the catch. A zone is kept
                        // only if at least one x and at least one y is non-zero; for example x1 0,
                        // x2 0 is dropped whatever its y values, and x1 0, x2 50 with y1 0, y2 0
                        // is dropped too.
                        if (objPrivacyZoneArea.szXpos1[i] != 0 || objPrivacyZoneArea.szXpos2[i] != 0)
                        {
                            if (objPrivacyZoneArea.szYpos1[i] != 0 || objPrivacyZoneArea.szYpos2[i] != 0)
                            {
                                // A comma is added only before the second and later zones, which
                                // keeps the array valid JSON.
                                if (strPrivacyZoneInfo.Length > 0)
                                    strPrivacyZoneInfo += ",";
                                strPrivacyZoneInfo = strPrivacyZoneInfo + "{";
                                strPrivacyZoneInfo = strPrivacyZoneInfo + "\"x1\":" + objPrivacyZoneArea.szXpos1[i].ToString() + ",";
                                strPrivacyZoneInfo = strPrivacyZoneInfo + "\"y1\":" + objPrivacyZoneArea.szYpos1[i].ToString() + ",";
                                strPrivacyZoneInfo = strPrivacyZoneInfo + "\"x2\":" + objPrivacyZoneArea.szXpos2[i].ToString() + ",";
                                strPrivacyZoneInfo = strPrivacyZoneInfo + "\"y2\":" + objPrivacyZoneArea.szYpos2[i].ToString();
                                strPrivacyZoneInfo += "}";
                            }
                        }
                    }
                }
                strTemp2 += strPrivacyZoneInfo;
                // This closes both the area array and the outer object.
                strTemp2 += "]}";

                // sRespData was cleared before this second send, so only the zone reply is parsed.
                byte[] byteTemp = System.Text.Encoding.Default.GetBytes(strTemp2);
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmd, byteTemp, ref sRespData, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS, true);
                object objTemp2;
                // A separate output variable holds this reply's parse result; as in the other set
                // handlers, it is not read afterwards.
                DeviceCmdManager.ParseCmdRespToResult(ref sRespData, ref nResult, out objTemp2);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    return nResult;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

    }
}

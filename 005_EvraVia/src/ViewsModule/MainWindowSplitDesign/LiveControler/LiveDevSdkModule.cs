/*
 * Sends the live panel's device commands to whichever device MainWindowModule reports as the
 * operating one. Every public method first calls GetOperatingDevParams and returns 1
 * (_nDevNotReady) without touching the device when that check fails. Otherwise it hands off to
 * DevSetVideoBusiness, DevSetPTZBusiness, DevSetDetectionBusiness or DeviceCmdManager, passing
 * nResult by ref so the business call writes the result code. Exceptions are caught and passed to
 * ExceptionHelper, and the method returns whatever nResult held at that moment. The class keeps no
 * state between calls, so the operating device is looked up again on every call. Every
 * bIsNeedClearCurrentThreadTasks output is always set to false.
 */
using System;
using Newtonsoft.Json.Linq;

using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler
{
    /// <summary>
    /// Device commands of the live control panels (PTZ, presets, cruise, guard, white light,
    /// siren, vision, image, volume) for the device of the focused live window. Written from its
    /// callers; each call goes to the device-setup business of CyvaRia and returns its result
    /// (0 is success).
    /// </summary>
    public static class LiveDevSdkModule
    {
        #region private member

        /// <summary>
        /// Device command number of the PTZ JSON requests.
        /// </summary>
        private const uint _nPTZCommand = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PTZ_CONTROL_CMD;

        /// <summary>
        /// Returned while no operating device can take commands.
        /// </summary>
        private const int _nDevNotReady = 1;

        #endregion

        #region PTZ

        /// <summary>
        /// Sends a plain PTZ command (move, stop, zoom, focus, reset).
        /// </summary>
        public static int HandleCommPTZTask(IVY_PTZ_CMD nPTZCmd)
        {
            // Plain commands take no name, so the extra parameter stays empty; this gives the same
            // request shape as the named go-to and preset calls.
            return SendPTZCommand(nPTZCmd, string.Empty);
        }

        /// <summary>
        /// Goes to a preset or guard point, or starts or stops a cruise, by name.
        /// </summary>
        public static int HandleGoToTask(IVY_PTZ_CMD nPTZCmd, bool bIsCruise, string sName)
        {
            // bIsCruise only picks the word in the log line; the request itself is decided by
            // nPTZCmd and sent through the same path as every other PTZ command.
            LogHelper.WriteLog($"Live PTZ {(bIsCruise ? "cruise" : "goto")} {nPTZCmd}");
            return SendPTZCommand(nPTZCmd, sName);
        }

        /// <summary>
        /// Adds or deletes a preset point by name.
        /// </summary>
        public static int HandleNewOrDelPresetTask(IVY_PTZ_CMD nPTZCmd, bool bIsNew, string sPresetName)
        {
            // bIsNew only picks the log word; whether the preset is added or deleted depends
            // entirely on nPTZCmd.
            LogHelper.WriteLog($"Live PTZ {(bIsNew ? "add" : "delete")} preset {nPTZCmd}");
            return SendPTZCommand(nPTZCmd, sPresetName);
        }

        /// <summary>
        /// Reads the cruise routes of the device as a JSON array (the "list" of the reply).
        /// </summary>
        public static int HandleGetCruiseMapList(out bool bIsNeedClearCurrentThreadTasks, out JArray objRespArray)
        {
            // All outputs are set before any early return, so a caller always receives defined
            // values even when the device is not ready.
            bIsNeedClearCurrentThreadTasks = false;
            objRespArray = null;
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }

                // The request is a JSON object whose only field is cmd, holding the enum's numeric
                // value, for example {"cmd":N}.
                string sRequest = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_GET_CRUISE_MAP_LIST).ToString() + "}";
                // The text is plain ASCII (braces, quotes, digits, "cmd"), so the default encoding
                // gives the same bytes on any code page.
                byte[] arrCommand = System.Text.Encoding.Default.GetBytes(sRequest);
                // This sends the raw JSON under the PTZ control command id and returns the reply
                // text; the transport result becomes nResult.
                nResult = DeviceCmdManager.SetDevCommand(objDevParams, _nPTZCommand, arrCommand, out string sResp);
                // A nonzero transport result is returned as it is. An empty reply with result 0
                // returns 0 while objRespArray is still null, so callers must check the array and
                // not only the code.
                if (nResult != 0 || StringHelper.IsEmpty(ref sResp))
                {
                    return nResult;
                }

                // Deserializing to object yields a Json.NET token that is read dynamically. For a
                // JSON object reply, a missing property reads as null, which is what the checks
                // below rely on.
                dynamic objResp = Newtonsoft.Json.JsonConvert.DeserializeObject<object>(sResp);
                if (objResp == null)
                {
                    // A reply that parses to null, such as the literal null, counts as failure.
                    return 1;
                }
                // When the reply carries ret, it replaces the transport result. For example,
                // {"ret":5} makes the method return 5 and skip the list. A reply without ret keeps
                // the transport's 0.
                if (objResp.ret != null)
                {
                    nResult = (int)objResp.ret;
                }
                // The list is parsed only on success. A successful reply without list returns 0
                // with a null array.
                if (nResult == 0 && objResp.list != null)
                {
                    StringHelper.ParseDynamicToJArray(objResp.list, out objRespArray);
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example from malformed reply JSON or a failed cast, turns the
                // result into 1.
                nResult = 1;
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Gives the request that reads the preset points the guard list is built from.
        /// </summary>
        public static int HandleGetPTZGuardList(out bool bIsNeedClearCurrentThreadTasks, out string sOutRequestCmdString)
        {
            // Nothing is sent to the device here. The method only checks that a device is ready
            // and hands the request text back for the caller to send.
            bIsNeedClearCurrentThreadTasks = false;
            sOutRequestCmdString = string.Empty;
            try
            {
                if (!GetOperatingDevParams(out _, out _))
                {
                    return _nDevNotReady;
                }
                // Same shape as the cruise request, but with the preset-point command, because the
                // guard list is built from the preset points.
                sOutRequestCmdString = "{\"cmd\":" + ((int)IVY_PTZ_CMD.IVY_GET_PRESET_PTINT_INFO).ToString() + "}";
                return 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // Reached only when an exception was thrown and logged.
            return _nDevNotReady;
        }

        #endregion

        #region White light and siren

        /// <summary>
        /// Reads the white light settings and whether the device is a flood light model.
        /// </summary>
        public static int HandleGetWhiteLightTask(out bool bIsNeedClearCurrentThreadTasks, out WhiteLightBrightness objWhiteLightBrightness, out bool bIsFloodLightModel)
        {
            bIsNeedClearCurrentThreadTasks = false;
            objWhiteLightBrightness = null;
            bIsFloodLightModel = false;
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out DevSDKType nDevSDKType))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The SDK type is passed so this read can depend on the device kind. It writes
                // nResult and both outputs.
                DevSetVideoBusiness.HandleGetWhiteLightConfig(nDevSDKType, ref nResult, ref sNotification, in objDevParams,
                    out objWhiteLightBrightness, out bIsFloodLightModel);
                // Other SDK kinds get nothing there: read the pair the write uses.
                if (objWhiteLightBrightness == null)
                {
                    // Reading into a fresh object means a failed read leaves the output null
                    // instead of a half-filled object.
                    WhiteLightBrightness objReadBrightness = new WhiteLightBrightness();
                    DevSetVideoBusiness.HandleGetWhiteLightBrightness(ref nResult, ref sNotification, in objDevParams, ref objReadBrightness);
                    // The result of this second read replaces the first one, so the method's
                    // return reflects the fallback read.
                    objWhiteLightBrightness = nResult == 0 ? objReadBrightness : null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the white light switch and brightness.
        /// </summary>
        public static int HandleSetWhiteLightSync(ref WhiteLightBrightness objWhiteLightBrightness)
        {
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The settings object is passed by ref, so the business call may change the
                // caller's instance.
                DevSetVideoBusiness.HandleSetWhiteLightBrightness(ref nResult, ref sNotification, in objDevParams, ref objWhiteLightBrightness);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the siren switch.
        /// </summary>
        public static int HandleSirenConfigTask(ref SirenParams objSirenParams)
        {
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out DevSDKType nDevSDKType))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The SDK type is passed so the siren write can depend on the device kind; the
                // caller's SirenParams is passed by ref.
                DevSetVideoBusiness.HandleSetSirenConfig(nDevSDKType, ref nResult, ref sNotification, in objDevParams, ref objSirenParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the siren volume (the device's voice volume).
        /// </summary>
        public static int HandleSirenVoiceTask(ref SirenParams objSirenParams)
        {
            int nResult = _nDevNotReady;
            try
            {
                // A null parameter object returns 1 before any device lookup, because the volume
                // is read from it.
                if (objSirenParams == null || !GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // Only sirenvolume is sent. The switch and any other fields of SirenParams are
                // ignored by this call.
                DevSetVideoBusiness.HandleSetVoiceVolume(ref nResult, ref sNotification, in objDevParams, objSirenParams.sirenvolume);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Reads whether the siren is linked on.
        /// </summary>
        public static int HandleGetSirenEnableFlag(out bool bIsSirenEnable, out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsSirenEnable = false;
            bIsNeedClearCurrentThreadTasks = false;
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The flag starts as false from the assignment above and is passed by ref for the
                // business call to fill.
                DevSetDetectionBusiness.HandleGetSirenLinkageInfos(ref nResult, ref sNotification, in objDevParams, ref bIsSirenEnable);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Reads the voice (siren) volume and the speaker volume; bIsSpeakerVolumeAvailable tells
        /// whether the speaker volume was read.
        /// </summary>
        public static int HandleGetSirenVolume(out bool bIsSpeakerVolumeAvailable, out int nAudioVolume, out int nSpeakerVolume, out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsSpeakerVolumeAvailable = false;
            nAudioVolume = 0;
            nSpeakerVolume = 0;
            bIsNeedClearCurrentThreadTasks = false;
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The returned code reflects only this voice volume read.
                DevSetVideoBusiness.HandleGetVoiceVolume(ref nResult, ref sNotification, in objDevParams, out nAudioVolume);

                // The speaker read has its own result code, so a device without a speaker volume
                // does not fail the whole call. The result only sets the availability flag, and
                // sNotification is shared between both reads.
                int nSpeakerResult = _nDevNotReady;
                DevSetVideoBusiness.HandleGetSpeakerVolume(ref nSpeakerResult, ref sNotification, in objDevParams, out nSpeakerVolume);
                // When the speaker read fails, nSpeakerVolume is whatever that call wrote, so
                // callers should use it only when this flag is true.
                bIsSpeakerVolumeAvailable = nSpeakerResult == 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the voice and the speaker volume.
        /// </summary>
        public static int HandleAudioTask(int nAudioVolume, int nSpeakerVolume)
        {
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The voice write alone decides the returned code.
                DevSetVideoBusiness.HandleSetVoiceVolume(ref nResult, ref sNotification, in objDevParams, nAudioVolume);
                // The speaker write has a separate result that is not returned, so a failed
                // speaker write still yields 0 when the voice write succeeded.
                int nSpeakerResult = _nDevNotReady;
                DevSetVideoBusiness.HandleSetSpeakerVolume(ref nSpeakerResult, ref sNotification, in objDevParams, nSpeakerVolume);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion

        #region Vision and image

        /// <summary>
        /// Writes a light state: nVisionType 0 WDR, 1 HDR, 2 day/night (LED) mode.
        /// </summary>
        public static int HandleVisionTask(ref DevLightState objDevLightState, int nVisionType)
        {
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out DevSDKType nDevSDKType))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // Only 0 and 1 have their own cases. Any other value, including 2, 3 or a negative
                // one, goes to the day/night mode write.
                switch (nVisionType)
                {
                    case 0:
                        DevSetVideoBusiness.HandleSetWdrState(ref nResult, ref sNotification, in objDevParams, ref objDevLightState);
                        break;
                    case 1:
                        // The HDR write is the only one of the three that takes the SDK type.
                        DevSetVideoBusiness.HandleSetHDRState(nDevSDKType, ref nResult, ref sNotification, in objDevParams, ref objDevLightState);
                        break;
                    default:
                        DevSetVideoBusiness.HandleSetDayNightMode(ref nResult, ref sNotification, in objDevParams, ref objDevLightState);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Writes the image colour settings (hue, brightness, contrast, mirror, flip ...).
        /// </summary>
        public static int HandleVideoColorParamTask(ref VideoColorParam objVideoColorParam)
        {
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The colour settings are passed by ref, so the business call may update the
                // caller's object.
                DevSetVideoBusiness.HandleSetColorAdjustInfos(ref nResult, ref sNotification, in objDevParams, ref objVideoColorParam);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion

        #region private function

        /// <summary>
        /// Parameters and SDK type of the operating (focused) device; false while it can't take
        /// commands.
        /// </summary>
        private static bool GetOperatingDevParams(out SetupViewDevParams objDevParams, out DevSDKType nDevSDKType)
        {
            // This reads the setup-view parameters of the operating device. The check below
            // receives them by ref, so it may adjust them before they are returned.
            MainWindowModule.GetSetupViewDevParams(out objDevParams);
            // IsDeviceInfoOK decides readiness and supplies the SDK type; its third output is
            // discarded.
            return MainWindowModule.IsDeviceInfoOK(ref objDevParams, out nDevSDKType, out _);
        }

        /// <summary>
        /// Common path for the three PTZ entry points: sParamEx carries the preset, guard or cruise
        /// name, or an empty string, and the command goes out as its int value.
        /// </summary>
        private static int SendPTZCommand(IVY_PTZ_CMD nPTZCmd, string sParamEx)
        {
            int nResult = _nDevNotReady;
            try
            {
                if (!GetOperatingDevParams(out SetupViewDevParams objDevParams, out _))
                {
                    return nResult;
                }
                string sNotification = string.Empty;
                // The business call writes nResult; 1 remains the result only when the device
                // check above fails.
                DevSetPTZBusiness.HandlePTZCommand(ref nResult, ref sNotification, in objDevParams, (int)nPTZCmd, sParamEx);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        #endregion
    }
}

/*
 * Asks a device for its capability words over the command channel and turns them into the boolean
 * feature flags of a DeviceAbilities object. GetDeviceAbilities first splits the DevBaseInfos into
 * its parts and checks that the device may proceed. It then builds a JSON request, either the
 * plain standardized one or, for an NVR when channel abilities are requested, a channel variant.
 * It sends the request through DeviceCmdManager and parses the reply. Up to seven ability words
 * fill _nAbility0 to _nAbility6, and each flag is one bit of one word, with some flags combined or
 * overridden afterwards. A changed 24-hour store bit causes the stored device record to be updated
 * at the end.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Speech.Synthesis;
using CynoNia;
using CynoNia.Defines;
using CynoNia.SDK;
using CynoNia.Model;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using VMSDatabase.Model.Database;
using Newtonsoft.Json.Linq;
using CyvaRia.Defines;

namespace CyvaRia.SDKHelper
{
    //设备信息管理者
    public partial class DeviceInfoManager
    {
        #region 设备能力
        //获得设备能力
        //nLoginUsageType为2：表示因NVRMonitorPage页面显示设备时获取抓农NVR IPC能力等用
        public static int GetDeviceAbilities(LoginUsageType nLoginUsageType, ref DevBaseInfos objDevBaseInfo, ref DeviceAbilities objDevAbilities, bool bIsGetNVRChanAbilities = false, int nNVRChannel = 0xff)
        {
            // Starts as failure so that the early returns below report failure unless a check has
            // already set a different code.
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;

            try
            {
                DevInfoInDb objInfoInDb;
                DevInfoInAddView objInfoInAddView;
                DevFlagsFromVMS objFlagsFromVMS;
                BaseInfosFromDev objBaseInfosFromDev;
                DevFlagsFromCloud objFlagsFromCloud;

                // The base info must split into its database, add-view, VMS, device and cloud
                // parts. If it cannot, the method returns failure before anything is sent.
                if (false == DevBaseInfos.GetDevBaseInfoItems(ref objDevBaseInfo, out objInfoInDb, out objInfoInAddView, out objFlagsFromVMS, out objBaseInfosFromDev, out objFlagsFromCloud))
                {
                    return nResult;
                }

                // A null target is rejected only after the base info has been split, and nothing
                // is sent for it.
                if (null == objDevAbilities)
                {
                    return nResult;
                }

                //判断设备是否可继续往下执行操作
                if (false == DevBaseInfos.CheckDevInfoIfCanProceed(ref objDevBaseInfo, out nResult))
                {
                    // CheckDevInfoIfCanProceed writes its own code into nResult through the out
                    // parameter, so the caller gets that specific reason rather than the generic
                    // failure.
                    return nResult;
                }

                //非IPC不用去获取
                if (objInfoInDb.DevType == (uint)DevTypeDefine.STREAMRECORD)
                {
                    // Stream record devices return success without a query. objDevAbilities keeps
                    // whatever values it already had, and _bIsInitAbilities is not set on this
                    // path.
                    return (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                }

                //NVR
                bool bIsGetNVRChanAbility = false;
                // The plain device ability query is the default command. It is replaced only for
                // the NVR channel case below.
                uint nBaseCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVABILITY;
                string strSetData = string.Empty;

                // Both conditions are needed. An NVR queried with bIsGetNVRChanAbilities false
                // gets its own abilities, and a non-NVR ignores the flag and nNVRChannel.
                if (SDKDefinedDevType.ALVOVIA_DEV_NVR == objFlagsFromVMS._nSDKDefinedDevType && bIsGetNVRChanAbilities)
                {
                    bIsGetNVRChanAbility = true;
                    nBaseCmd = (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_NORVENIX_DEVICE_ABILITY_ON_THE_NVR;

                    JsonChanStandardization objSet = new JsonChanStandardization();
                    objSet.standardization = 1;
                    // An ALVOVIA_DEV_JALVIREX_NVR device type forces channel 0xff here instead of the caller's
                    // channel.
                    objSet.channel = (SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR == objFlagsFromVMS._nSDKDefinedDevType) ? 0xff : nNVRChannel;
                    strSetData = JsonConvert.SerializeObject(objSet);
                }
                else
                {
                    JsonStandardization objSet = new JsonStandardization();
                    objSet.standardization = 1;          //标准化数据
                    strSetData = JsonConvert.SerializeObject(objSet);
                }
                // The serialized JSON request is sent as bytes encoded with Encoding.Default.
                byte[] bytesSetData = System.Text.Encoding.Default.GetBytes(strSetData);
                string strCmdResp = string.Empty;

                // Sends the command and fills strCmdResp with the raw reply. A non-success
                // transport result is returned as is, before any parsing.
                nResult = DeviceCmdManager.SetDevCommandInFinalEx(ref objDevBaseInfo, nBaseCmd, bytesSetData, ref strCmdResp);
                // The debug log records the send under the device's operate key once the send call
                // has returned, before its result is checked.
                LogHelper.WriteDebugLog((int)DebugLogDefine.LOG_HEAD_CLIENTLIB_DEBUG, LogWriteFilter._nDevInfoDebugLog, "SendCommand:", objInfoInDb.DevOperateUniqueKey, "|GET_DEVABILITY");
                if ((int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS != nResult)
                {
                    return nResult;
                }

                // Filled by ParseCmdRespToResult as a dynamic object, so members such as model and
                // ability are resolved only at run time.
                dynamic objData = null;
                // ParseCmdRespToResult overwrites nResult with the result carried in the reply. A
                // reply with a device-side error therefore stops here even though the send
                // succeeded.
                DeviceCmdManager.ParseCmdRespToResult(ref strCmdResp, ref nResult, out objData);
                if ((int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS != nResult)
                {
                    return nResult;
                }

                //ModelNum
                int nDevModel = objDevBaseInfo._objInfoInDb.Model;
                // The model is converted through its string form, so a JSON number or a numeric
                // string both work. _nNVRChanModel is set on every query, but nDevModel switches
                // from the database model to the reported one only for a channel query.
                if (null != objData.model)
                {
                    objDevAbilities._nNVRChanModel = Convert.ToInt32(Convert.ToString(objData.model));
                    if (bIsGetNVRChanAbility)
                    {
                        nDevModel = objDevAbilities._nNVRChanModel;
                    }
                }

                // With no ability array, all seven words keep their previous values, and the bit
                // decoding below runs on them.
                if (null != objData.ability)
                {
                    // Entries past index 6 are ignored. A shorter array leaves the later words
                    // unchanged rather than zeroing them.
                    JArray list = objData.ability;
                    for (int i = 0; i < list.Count; i++)
                    {
                        JToken item = list[i];
                        if (null == item)
                        {
                            // Null entries are skipped, so the word at that index keeps its old
                            // value.
                            continue;
                        }

                        // Index selects the word. For example, ability [5, 0] sets _nAbility0 to 5
                        // and _nAbility1 to 0, leaving words 2 to 6 as they were.
                        if (i == 0)
                        {
                            objDevAbilities._nAbility0 = (uint)item;
                        }
                        else if (i == 1)
                        {
                            objDevAbilities._nAbility1 = (uint)item;
                        }
                        else if (i == 2)
                        {
                            objDevAbilities._nAbility2 = (uint)item;
                        }
                        else if (i == 3)
                        {
                            objDevAbilities._nAbility3 = (uint)item;
                        }
                        else if (i == 4)
                        {
                            objDevAbilities._nAbility4 = (uint)item;
                        }
                        else if (i == 5)
                        {
                            objDevAbilities._nAbility5 = (uint)item;
                        }
                        else if (i == 6)
                        {
                            objDevAbilities._nAbility6 = (uint)item;
                        }
                    }
                }

                // Each flag is the bit of word 0 at the position given by
                // DeviceAbilityFeatureDefine. For example, word 0 = 5 with a position of 2 gives
                // (5 >> 2) & 1 = 1, so the flag is true.
                objDevAbilities._bSDFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SD_CARD_FLAG) & 1));
                objDevAbilities._bOutdoorFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.OUTDOOR_DEVICE_FLAG) & 1));
                objDevAbilities._bPTFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.PT_SUPPORT_FLAG) & 1));
                objDevAbilities._bZoomFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.ZOOM_SUPPORT_FLAG) & 1));
                objDevAbilities._bRS485Flag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.RS485_SUPPORT_FLAG) & 1));
                objDevAbilities._bIOAlarmFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.IOALARM_SUPPORT_FLAG) & 1));
                objDevAbilities._bOnvifFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.ONVIF_SUPPORT_FLAG) & 1));
                objDevAbilities._bP2PFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.P2P_SUPPORT_FLAG) & 1));
                objDevAbilities._bWpsFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.WPS_SUPPORT_FLAG) & 1));
                objDevAbilities._bAudioFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.AUDIO_SUPPORT_FLAG) & 1));
                objDevAbilities._bTalkFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.TALK_SUPPORT_FLAG) & 1));
                objDevAbilities._bAlexaFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.ALEXA_SUPPORT_FLAG) & 1));
                objDevAbilities._bNAAFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.NAA_SUPPORT_FLAG) & 1));
                objDevAbilities._bStreamModeFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_STREAM_MODE) & 1));
                objDevAbilities._bAutoLedFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_AUTOLED) & 1));
                objDevAbilities._bLedFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_LED) & 1));
                objDevAbilities._bNightVisionFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_NIGHTVISION) & 1));
                objDevAbilities._bPrivacyZoneFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_PRIVACYZONE) & 1));
                objDevAbilities._bWDRFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_WDR) & 1));
                objDevAbilities._bOSDDevName = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_OSDDEVNAME) & 1));
                objDevAbilities._bMirrorFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_MIRROR) & 1));
                objDevAbilities._bFlipFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_FLIP) & 1));
                objDevAbilities._bOMLFaceFlag = (1 == ((objDevAbilities._nAbility0 >> (int)DeviceAbilityFeatureDefine.SUPPORT_OMLFACE) & 1));

                // Flags from here to the 24-hour check read word 1 with the same shift-and-mask
                // rule.
                objDevAbilities._bPir1V1Flag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.BEHUMANPROTECT_FLAG) & 1));
                objDevAbilities._bPir1V3Flag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_PIR_1V3) & 1));
                objDevAbilities._bWLightBrightnessFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_WLIGHT_BRIGHTNESS) & 1));
                // Dropbox storage can be true only in OEM builds. Otherwise it is false whatever
                // the device reports.
                objDevAbilities._bDropBoxCloudFlag = IVYPublishDefines._bIsOEMVersion && (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CLOUD_STORAGE_DROPBOX) & 1));
                objDevAbilities._bCloudPushFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CLOUD_PUSH) & 1));
                objDevAbilities._bCloudStorageFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CLOUD_STORAGE) & 1));
                objDevAbilities._bCloudRichMediaFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CLOUD_RICH_MEDIA) & 1));
                objDevAbilities._bPresetCruiseFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_PRESET_CRUISE) & 1));
                objDevAbilities._bSoundMediaFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SOUNDMEDIA) & 1));
                objDevAbilities._bTemperatureAlarmFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CURRENT_TEMPERATURE_ALARM) & 1));
                objDevAbilities._bHumidityAlarmFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CURRENT_HUMIDITY_ALARM) & 1));
                objDevAbilities._bPirAlarmFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CURRENT_PIR_ALARM) & 1));
                objDevAbilities._bAHYTHumanBodyFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_DEVICE_TPYE_TYPE_AHYT) & 1));
                // The continuous recording bit is not stored in objDevAbilities. It is compared
                // with the database record instead.
                bool bTempSupportStore_24H = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.SUPPORT_24H_STORE_ON_EVENT) & 1));  //是否支持设备连续录像
                // Only a change marks the record for an update. This makes the database write at
                // the end conditional on the device's report differing from what is stored.
                if (bTempSupportStore_24H != objInfoInDb.Support24HStore)
                {
                    objInfoInDb.Support24HStore = bTempSupportStore_24H;
                    objFlagsFromVMS._bOtherNeedUpgradeToDbSet = true;
                }
                objDevAbilities._bWhiteLightFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.WHITE_LIGHT_SET_SUPPORT) & 1));
                objDevAbilities._bPeriodRebootFlag = (1 == ((objDevAbilities._nAbility1 >> (int)DeviceAbilityFeatureDefine.IPC_SUPPORT_PERIOD_REBOOT) & 1));

                // Word 2 flags, through the preset block below.
                objDevAbilities._bHDRFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.CLASS_HDR_FLAG) & 1));
                objDevAbilities._bSDFormatFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SD_FORMAT) & 1));
                // When the device does not report SD format support, it is still granted for a
                // doorbell platform type or a doorbell UID. A reported true bit is never cleared
                // here.
                if (false == objDevAbilities._bSDFormatFlag)
                {
                    objDevAbilities._bSDFormatFlag = ((uint)InternationalDeviceType.Doorbell == objDevBaseInfo._objInfoInDb.PlatType || DevBaseInfos.CheckIfDoorBellUid(objDevBaseInfo._objInfoInDb.Uid));
                }
                objDevAbilities._bResetFocusFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.RESET_FOCUS_FLAG) & 1));
                objDevAbilities._bH264H265SwitchFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_H264_H265_SWITCH) & 1));
                objDevAbilities._bTalkVolumeFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_TALK_VOLUME) & 1));
                objDevAbilities._3LevelSensistivityNotDefault = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_3LEVELSENSISTIVITY_NOT_DEFAULT) & 1));
                objDevAbilities._bTwoMDetectionAreaFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.GET_NORVENIX_TOW_MOTION_DETECTION_AREA) & 1));
                objDevAbilities._bGuardPTZFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_GUARD_PTZ) & 1));
                objDevAbilities._bAutoFocusPTZFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_AUTOFOCUS_PTZ) & 1));
                objDevAbilities._bSmartLinkageFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SMART_LINKAGE) & 1));
                objDevAbilities._bSKHumanBodyFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SENJOY_HUMAN_BODY_FLAG) & 1));
                objDevAbilities._bOMLHumanBodyFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_OML_HUMAN_BODY_FLAG) & 1));
                objDevAbilities._bAlarmRecordTimeFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_ALARM_RECORD_TIME) & 1));
                objDevAbilities._bSirenLinkageFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SIREN_LINKAGE) & 1));
                objDevAbilities._bHumanTrackFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SENJOY_HUMAN_TRACK) & 1));
                // The order of these three lines matters. At this point _bPresetCruiseFlag still
                // holds the word 1 bit set earlier, and it is merged into _bPresetFlag before
                // being overwritten with the word 2 bit. For example, word 1 cruise = 1, word 2
                // preset = 0 and word 2 cruise = 0 give preset true and cruise false.
                objDevAbilities._bPresetFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_PRESET_FUNCTION) & 1));
                objDevAbilities._bPresetFlag = objDevAbilities._bPresetCruiseFlag || objDevAbilities._bPresetFlag;    //预置点包括预置点巡航功能
                objDevAbilities._bPresetCruiseFlag = (1 == ((objDevAbilities._nAbility2 >> (int)DeviceAbilityFeatureDefine.SUPPORT_PRESET_CRUISE) & 1));

                // Word 3 flags begin here.
                objDevAbilities._bPTZResetFlag = (1 == ((objDevAbilities._nAbility3 >> (int)DeviceAbilityFeatureDefine.SUPPORT_PTZ_RESET) & 1));
                objDevAbilities._bAlarmPushCfgFlag = (1 == ((objDevAbilities._nAbility3 >> (int)DeviceAbilityFeatureDefine.SUPPORT_ALARM_PUSH) & 1));
                objDevAbilities._bAlexaSwitchFlag = (1 == ((objDevAbilities._nAbility3 >> (int)DeviceAbilityFeatureDefine.SUPPORT_ALEXA_SWITCH) & 1));
                objDevAbilities._bCarAlarmFlag = (1 == ((objDevAbilities._nAbility3 >> (int)DeviceAbilityFeatureDefine.SUPPORT_CAR_ALARM) & 1));               //是否支持车辆检测
                // Full colour is read only for EUAPRO SDK devices. Every other SDK type gets
                // false, even when the bit is set.
                if (DevSDKType.SDK_DEV_EUAPRO == objFlagsFromVMS._nDevSDKType)
                {
                    objDevAbilities._bFullColorFlag = (1 == ((objDevAbilities._nAbility3 >> (int)DeviceAbilityFeatureDefine.SUPPORT_FULL_COLOR) & 1));            //euapro专有字段，euasdk不设置
                }
                else
                {
                    objDevAbilities._bFullColorFlag = false;
                }
                // Word 3 holds the Norvenix full colour bit, while the human alarm bit on the next
                // line comes from word 4. Both feed the white light and human body totals below.
                objDevAbilities._bNorvenixFullColorFlag = (1 == ((objDevAbilities._nAbility3 >> (int)DeviceAbilityFeatureDefine.Support_IPC_Fullcolor) & 1));      //全彩色是否支持，包括全彩以及白光灯
                objDevAbilities._bNorvenixHumanAlarmFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_NORVENIX_HUMAN_ALARMFLAG) & 1));    //人体报警

                // The white light switch is shown only when the device reports white light and it
                // is not a Norvenix device that already covers white light under full colour.
                // M1216FC kits trust the word 1 bit alone. All others also need the word 4 white
                // light bit. For example, flag true, non-Norvenix, not M1216FC, word 4 bit 0 gives
                // false.
                objDevAbilities._bWhiteLightUIFlag = (objDevAbilities._bWhiteLightFlag && (DevSDKType.SDK_DEV_NORVENIX != objFlagsFromVMS._nDevSDKType || !objDevAbilities._bNorvenixFullColorFlag))
                    ? ((DevKitDefine.M1216FC == objFlagsFromVMS._nDevKitType) ? objDevAbilities._bWhiteLightFlag : (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.Support_WhiteLight) & 1))) : false;
                // Word 4 flags. Those below named NOT_SUPPORT are inverted.
                objDevAbilities._bNVRCanGetIPCAbilityFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_NVR_CAN_GET_IPC_ABILITY) & 1));
                // Inverted bit: a clear NOT_SUPPORT bit means the UI is shown. For example, bit
                // value 0 gives true and bit value 1 gives false.
                objDevAbilities._bSetAutoFocusUIFlag = (0 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.NOT_SUPPORT_AUTO_FOCUS_UI) & 1));
                
                objDevAbilities._bSetPTZDisableGotoStartupUIFlag = (0 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.NOT_SUPPORT_PTZDISABLE_GOTO) & 1));
                objDevAbilities._bSetPTZCruiseLoopUIFlag = (0 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.NOT_SUPPORT_SETPTZCRUISELOOP) & 1));
                // Back to positive bits: a set bit means the feature is supported.
                objDevAbilities._bPetAlarmFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_PET_ALARM) & 1));
                objDevAbilities._bSeperateRecordAndDetectDateFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SEPERATE_RECORDANDDETECTDATE) & 1));
                objDevAbilities._bIVYNewHumanDetectFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_IVY_NEW_HUMAN_DETECT) & 1));                 //新人体检测
                objDevAbilities._bRadarDetectFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_NEW_RADAR_WARNING) & 1));                       //云台雷达
                objDevAbilities._bPTZSelfTestFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SUPPORT_PTZ_AUTO_TEST) & 1));
                objDevAbilities._bMuteFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SUPPORT_MUTE) & 1));
                objDevAbilities._bMailAuth2Flag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SUPPORT_MAIL_AUTH2) & 1));
                objDevAbilities._bLiveRTMPFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SUPPORT_LIVE_RTMP) & 1));
                objDevAbilities._bBlueRedAlarmFlashingFlag = (1 == ((objDevAbilities._nAbility4 >> (int)DeviceAbilityFeatureDefine.SUPPORT_BLUE_RED_ALARM_FLASHING) & 1));   //蓝红灯闪烁

                // Word 5 flags. Word 6 is stored but no flag is read from it here.
                objDevAbilities._bSirenAlarmScheduleFlag = (1 == ((objDevAbilities._nAbility5 >> (int)DeviceAbilityFeatureDefine.SUPPORT_SIREN_ALARM_SCHEDULE) & 1));      //警笛布防时间
                objDevAbilities._bBlueRedAlarmScheduleFlag = (1 == ((objDevAbilities._nAbility5 >> (int)DeviceAbilityFeatureDefine.SUPPORT_BLUE_RED_ALARM_SCHEDULE) & 1));   //蓝红灯布防时间
                objDevAbilities._bRadarHumanTrackScheduleFlag = (1 == ((objDevAbilities._nAbility5 >> (int)DeviceAbilityFeatureDefine.SUPPORT_RADAR_HUMAN_TRACK_SCHEDULE) & 1));  //雷达人形追踪报警时间
                objDevAbilities._bPTZGuardWithNoFocusFlag = (1 == ((objDevAbilities._nAbility5 >> (int)DeviceAbilityFeatureDefine.SUPPORT_GUARD_PTZ_WITHNO_FOCUS) & 1));
                objDevAbilities._bRadarLeftRightSplitSetFlag = (1 == ((objDevAbilities._nAbility5 >> (int)DeviceAbilityFeatureDefine.SUPPORT_RADAR_LEFT_RIGHT_SPLIT_SET_ALARM) & 1)); //是否支持雷达布防左右分割

                // Focus PTZ comes from auto focus, or from guard PTZ when the "guard without
                // focus" bit is clear. For example, auto 0, guard 1 and no-focus 1 give false,
                // while guard 1 and no-focus 0 give true.
                objDevAbilities._bFocusPTZFlag = objDevAbilities._bAutoFocusPTZFlag || (objDevAbilities._bGuardPTZFlag && false == objDevAbilities._bPTZGuardWithNoFocusFlag);
                // The human body total also counts the Norvenix human alarm bit, while the
                // pedestrian total on the next line does not. Both are computed after their source
                // flags, so they must stay below those lines.
                objDevAbilities._bHumanBodyAlarmFlagInTotal = (objDevAbilities._bAHYTHumanBodyFlag || objDevAbilities._bSKHumanBodyFlag || objDevAbilities._bOMLHumanBodyFlag || objDevAbilities._bNorvenixHumanAlarmFlag);    //大概率，中概率，小概率人体识别检测
                objDevAbilities._bPedestrianAlarmFlagInTotal = (objDevAbilities._bAHYTHumanBodyFlag || objDevAbilities._bSKHumanBodyFlag || objDevAbilities._bOMLHumanBodyFlag);                                             //大概率，中概率，小概率人形检测
                // For a channel query, nDevModel is the channel's reported model, so the Norvenix
                // four-direction check applies to the camera behind the NVR rather than the NVR
                // itself.
                bool bIsModelForceSupportObliquePTZ = objDevBaseInfo.IsNorvenixFourDirectionPTZModel(nDevModel) || DevSDKType.SDK_DEV_EUAPRO == objFlagsFromVMS._nDevSDKType;
                // Models that are forced to oblique PTZ, meaning Norvenix four-direction models
                // and every EUAPRO device, always get false here, whatever bit the device reports.
                objDevAbilities._bObliquePTZFlag = (false == bIsModelForceSupportObliquePTZ) && (1 == ((objDevAbilities._nAbility3 >> (int)DeviceAbilityFeatureDefine.Support_OblqueDirection_PTZ) & 1));    //是否支持斜方向云台

                //因来自于NVR获取前端IPC的能力，有些功能屏蔽。
                if (bIsGetNVRChanAbility)
                {
                    // These clears run after the derived flags have been computed. _bFocusPTZFlag
                    // and the merged preset value were already worked out from the original guard
                    // and preset bits, and only the listed fields are reset.
                    objDevAbilities._bTalkVolumeFlag = false;
                    objDevAbilities._bWDRFlag = false;
                    objDevAbilities._bHDRFlag = false;
                    objDevAbilities._bPresetCruiseFlag = false;
                    objDevAbilities._bGuardPTZFlag = false;
                    objDevAbilities._bPresetFlag = false;
                    objDevAbilities._bAudioFlag = false;
                }
                // Set only when the whole path has completed. Every earlier return leaves it
                // unchanged.
                objDevAbilities._bIsInitAbilities = true;

                // The flag was raised above when the 24-hour store bit changed. The update call's
                // outcome does not alter nResult, which stays success.
                if (true == objFlagsFromVMS._bOtherNeedUpgradeToDbSet)
                {
                    //如果需要，则更新设备信息表里面的部分字段
                    UpdateDevInfoToDatabase(false, nLoginUsageType, ref objDevBaseInfo);
                }
            }
            catch (Exception ex)
            {
                // The exception is passed to ExceptionHelper and not rethrown. The method then
                // returns nResult as it stood when the exception occurred.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Returns success, the SDK or reply error code, or the failure value from the initial
            // checks.
            return nResult;
        }
        #endregion
    }
}

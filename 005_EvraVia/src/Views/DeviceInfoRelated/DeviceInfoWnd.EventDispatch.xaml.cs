/*
 * Routes device event notifications for one device info control: a numeric event id is cast to a
 * command enum and handed to handlers for battery, alarm, SD card recording, connection state, IPC
 * list, ability, upgrade, download progress and RTMP events. JSON payloads arrive in sResponse;
 * some cases parse them inline as Newtonsoft dynamic objects. Fields such as _objDevInfoInPlayer,
 * _objDevParams and _bDevUIIsConnectedFlag are read or written here and by the handler methods.
 * Exceptions from any case end in ExceptionHelper.ExceptionParser inside this method.
 */
using IVYAppSkin;
using CyvaRia.SDKHelper;
using CyvaRia.StreamPlayer;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using WeltaRia;
using WeltaRia.Defines;
using EvraVia.Views.PlaybackDownload;
using EvraVia.ViewsModule;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using static System.Windows.Forms.LinkLabel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;

namespace EvraVia.Views.DeviceInfoRelated
{
    public partial class DeviceInfoWnd : UserControl, IDisposable
    {
        /// <summary>
        /// sResponse is passed by ref, so a handler that takes it by ref can change the string the
        /// caller sees after this method returns.
        /// </summary>
        private void AnalysisDeviceEvent(int nEventId, ref string sResponse)
        {
            try
            {
                // Evaluated once before the switch so every case sees the same player-key check;
                // objDevKeysInPlayer is only relied on by cases that also test bCheckPlayerKeyOk or run
                // after the GetDevBaseInfos guard.
                var bCheckPlayerKeyOk = CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer);
                // The cast does not validate the id, so an id with no matching case simply leaves
                // the switch with nothing done.
                switch ((ALVOVIA_COMMAND_ID)nEventId)
                {
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_BATTERY_QUANTITY_CHG:
                        EventBatteryQuantityChange(ref sResponse);
                        // The battery event flag is set only after the handler returns; if the
                        // handler throws, control jumps to the catch and the flag stays unchanged.
                        _bHasRecvDevBatteryEvent = true;
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_ALARM_CHG:
                        // Alarm changes are dropped when the player key check failed, because the
                        // handler needs the player's device keys.
                        if (bCheckPlayerKeyOk)
                            EventAlarmChange(objDevKeysInPlayer, ref sResponse);
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_PC_ALARM_CHG:
                        EventPCAlarmChange(ref sResponse);
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_IMPORT_CFG_RESULT_CHG:
                        // The payload must carry an integer result field; if it is missing, the
                        // dynamic int cast throws and the catch below absorbs it.
                        dynamic objImportResponse = JsonConvert.DeserializeObject<object>(sResponse);
                        if (objImportResponse != null)
                        {
                            var nResultInt = (int)objImportResponse.result;
                            EventImportCfgResultChange(nResultInt);
                        }
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SDCARD_STATE_CHG:
                    case ALVOVIA_COMMAND_ID.COMMAND_ID_DEV_EVENT_IPC_SDCARD_FILE_COUNT_BEHIND_ANALYSIS:
                        // Both SD card events make the same manual record call with identical
                        // arguments.
                        LiveWndManager.HandleRecord(ref _objDevInfoInPlayer, RecordType.ManualRecord, false, true);
                        break;
                    case ALVOVIA_COMMAND_ID.COMMAND_ID_NVR_EVENT_CHANNEL_IPC_SDCARD_FILE_COUNT:
                    case ALVOVIA_COMMAND_ID.COMMAND_ID_NVR_EVENT_CHANNEL_IPC_SDCARD_FILE_COUNT_BEHIND_ANALYSIS:
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SD_RECORD_STATE_CHG:
                        var objDevBaseInfos = (DevBaseInfos)null;
                        // The case stops when _objDevParams is null (the ?. yields null), when
                        // GetDevBaseInfos returns null, or when the device is not an IPC; only
                        // then is objDevBaseInfos used.
                        if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null || _nVMSDevType != VMSDevType.VMS_DEV_IPC) break;
                        objDevBaseInfos.SetLiveNewEncodeFlag(objDevKeysInPlayer._nDevChannel);
                        LiveWndManager.HandleRecord(ref _objDevInfoInPlayer, RecordType.ManualRecord, false, true);
                        break;
                    case ALVOVIA_COMMAND_ID.NET_STATE_DISCONNECT:
                        // A disconnect is handled only when the main module can proceed; the UI
                        // connected flag is cleared only in that case.
                        if (MainWindowModule.CheckMainModuleCanProceed(out var objMainModule))
                        {
                            _bDevUIIsConnectedFlag = false;
                            // Reconnect-and-play is requested only on the live toolbar with valid
                            // player keys; an IPC is also logged out of its play login by its
                            // unique key.
                            if (objMainModule._ToolBarType == ToolBarType.LiveBar && bCheckPlayerKeyOk == true)
                            {
                                SetDevNeedReconnectNPlayFlag();
                                if (_nVMSDevType == VMSDevType.VMS_DEV_IPC)
                                    DeviceInfoManager.LogoutDevice(LoginMode.LoginForPlay, objDevKeysInPlayer._sDevUniqueKey, true, false, false);
                            }
                        }
                        break;
                    case ALVOVIA_COMMAND_ID.NET_STATE_RECONNECT:
                        // Unlike the disconnect case, a reconnect sets the flag without checking
                        // the main module.
                        _bDevUIIsConnectedFlag = true;
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_IPCLIST_CHG:
                        EventIPCListChangeToNVR(ref sResponse);
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_ABILITY_CHG:
                        EventNVRAbilityChange(ref sResponse);
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_ONLINE_UPGRADE_STATE:
                        EventUpgradeProcess(ref sResponse);
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_RECORD_DOWNLOAD_PROGRESS:
                        // progress is required and pts is optional, defaulting to 0; for example
                        // {"progress":40,"pts":1024} reports 40 with a total of 1024 bytes. Going
                        // through ToString lets Convert.ToInt64 accept pts whether it is sent as a
                        // number or as a string.
                        dynamic objResponse = JsonConvert.DeserializeObject<object>(sResponse);
                        if (objResponse != null && objResponse.progress != null)
                        {
                            var nProgress = (int)objResponse.progress;
                            var lnTotalBytes = (long)0;
                            if (objResponse.pts != null)
                                lnTotalBytes = Convert.ToInt64(objResponse.pts.ToString());

                            PlaybackDownloaderView.SetDownloadProgress(_objDevInfoInPlayer.GetDevKeysInPlayer(), nProgress, lnTotalBytes);
                        }
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_LIVECARMERA_RTMP_STATUS_CHG:
                        // The notification is queued on the dispatcher at ApplicationIdle, so it
                        // runs after pending UI work and after this method has already returned.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.TASKTYPE_RTMP_SERVERBLOCK,
                                LanguageDefines._objRTMPServerBlockNotice.ToString(), 0);
                        }), DispatcherPriority.ApplicationIdle);
                        break;
                    case ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_LIVECAMERA_RTMP_PUSHING_CHG:
                        var objDevFlagsFromVMS = (DevFlagsFromVMS)null;
                        // The case stops when the parameters or the VMS flags object are
                        // unavailable.
                        if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null) break;
                        dynamic objPushResponse = JsonConvert.DeserializeObject<object>(sResponse);
                        if (objPushResponse != null && objPushResponse.pushing != null)
                        {
                            var nPushing = (int)objPushResponse.pushing;
                            // Only a pushing value of 1 marks RTMP live pushing; 0 or any other
                            // integer clears it, and the player icons are refreshed to match.
                            objDevFlagsFromVMS._bIsRTMPLivePushing = nPushing == 1;
                            LiveWndManager.RefreshPlayerUIIcon(ref _objDevInfoInPlayer);
                        }
                        break;
                    // These two ids have cases with no action, so they end up the same as
                    // unmatched ids.
                    case ALVOVIA_COMMAND_ID.COMMAND_ID_DEV_EVENT_CPC_GET_CFG_EXCHANGE:
                        break;
                    case ALVOVIA_COMMAND_ID.COMMAND_ID_DEV_EVENT_PTZ_LEVEL_CHANGE_RESPONSE:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures from the handlers, from JSON parsing and from the dynamic casts all
                // arrive here and are passed to ExceptionParser.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

    }
}

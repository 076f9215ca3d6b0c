/*
 * Handles device notifications for the device info window: a configuration-import result, a PC
 * audio alarm flag, battery-quantity updates and alarm events. JSON payloads are parsed with
 * Json.NET, either into a typed battery object or as dynamic objects read by property name.
 * Battery data goes through the device flags from _objDevParams and is then copied onto
 * _objDevWndUIModule for display. Alarm events are handled by this window for IPC devices and
 * otherwise passed per channel to the NVR channel parent.
 */
using System;
using System.Collections.Generic;

using System.Windows;

using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CyvaRia.StreamPlayer;
using CyvaRia.StreamPlayer.DevWndHelper;

using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using Newtonsoft.Json;

using VMSDatabase.Model.Database;
using System.Drawing.Imaging;
using EvraVia.ViewsModule.DeviceUIModule;
using CynoNia.Defines.DeviceDefines;






namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// DeviceInfoWnd.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoWnd : UserControl, IDisposable
    {
        #region 相关事件

        private void EventImportCfgResultChange(int nResult)
        {
            try
            {
                // Without window data there is no device context, so the import result is dropped.
                if (DeviceInfoWndDatas.IsEmpty(ref _objDevInfoWndDatas))
                {
                    return;
                }

                DevInfoInDb objDevInfo = null;
                _objDevParams?.GetDevInfoInDb(ref objDevInfo);
                if (objDevInfo == null)
                {
                    return;
                }

                // The result is stored under the device's DevMapUniqueKey before the popup shows
                // it.
                DevConfigSetModule.SetDevCfgImportResults(objDevInfo.DevMapUniqueKey, nResult);
                PopupExcuteResultNotice(PopupNoticeType.ImportFile, nResult);
            }
            catch (Exception ex)
            {
                // Exceptions are reported here rather than propagating out of the handler, and
                // every handler below does the same.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void EventPCAlarmChange(ref string sJson)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sJson))
                {
                    return;
                }

                dynamic objRoot = JsonConvert.DeserializeObject<dynamic>(sJson);
                if (objRoot == null)
                {
                    return;
                }

                // The dynamic value is converted to int, so a missing or non-numeric field throws
                // and ends in the catch without sound. Any positive value plays the sound, while
                // zero or a negative value does nothing.
                int nEnablePCAudioAlarm = objRoot.isEnablePCAudioAlarm;
                if (nEnablePCAudioAlarm > 0)
                {
                    //播发音乐
                    SystemHelper.PlayDevAlarmSound();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 显示电量改变
        /// </summary>
        /// <param name="sJson"></param>
        private void EventBatteryQuantityChange(ref string sJson)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sJson))
                {
                    return;
                }

                LowPowerDevBatteryQuantity objBatteryQuantity =
                    JsonConvert.DeserializeObject<LowPowerDevBatteryQuantity>(sJson);
                // A JSON "null" payload deserializes to null, which AnalysisBatteryStatus turns
                // into an early return.
                AnalysisBatteryStatus(objBatteryQuantity);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 分析电池电量及状态
        /// </summary>
        private void AnalysisBatteryStatus(in LowPowerDevBatteryQuantity objLowPowerDevBatteryQuantity)
        {
            try
            {
                if (objLowPowerDevBatteryQuantity == null)
                {
                    return;
                }

                DevFlagsFromVMS objDevFlags = null;
                // The null-conditional makes this comparison true when _objDevParams is null as
                // well as when the call returns null. In either case no battery fields are
                // updated.
                if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlags) == null)
                {
                    return;
                }
                // The flags object interprets the raw battery data first, and the UI fields below
                // are read back from it rather than from the payload.
                objDevFlags.SetBatteryStatus(objLowPowerDevBatteryQuantity);

                _objDevWndUIModule._IsBatteryCharge = objDevFlags._bIsBatteryCharge;
                _objDevWndUIModule._BatteryChargeType = objDevFlags._nBatteryChargeType;
                _objDevWndUIModule._BatteryQuantityValue = objDevFlags._nBatteryQuantityValue;
                _objDevWndUIModule._BatteryQuantity = objDevFlags._nBatteryQuantity;
                // The percentage is always hidden here. The battery UI shows only for low-power
                // devices after a battery value has been received.
                _objDevWndUIModule._IsShowBatteryPercent = false;
                _objDevWndUIModule._IsShowBatteryUI = objDevFlags.IsLowPowerDevice() && objDevFlags._bHasGetBatteryValue;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void EventAlarmChange(in DevKeysInPlayer objDevKeysInPlayer, ref string sEventMsg)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sEventMsg))
                {
                    return;
                }

                ///获取NVR播放窗口(单通道窗口)父类
                if (_nVMSDevType == VMSDevType.VMS_DEV_IPC)
                {
                    // For an IPC the alarm record is handled by this window itself, without
                    // decoding channels or needing the NVR parent.
                    HandleAlarmRecord();
                    return;
                }
                // This must succeed before _objNVRChanLiveParent is used in the loop below, and on
                // failure the event is ignored.
                if (!GetNVRChanParents())
                {
                    return;
                }

                dynamic objRoot = JsonConvert.DeserializeObject<dynamic>(sEventMsg);
                if (objRoot == null || objRoot.channels == null)
                {
                    return;
                }

                // The bit-encoded channels value is expanded into a list of channel numbers, and
                // an empty list leaves nothing to mark.
                List<int> channels = DeviceHelper.TranslateNVRBitChanToChans((int)objRoot.channels);
                if (channels == null || channels.Count <= 0)
                {
                    return;
                }

                int nChanIndex = 0;
                foreach (int nChan in channels)
                {
                    // Channel numbers are one above the index the parent expects, so channel 3 is
                    // passed as index 2.
                    nChanIndex = nChan - 1;
                    _objNVRChanLiveParent.HandleAlarmRecord(objDevKeysInPlayer._sDevUniqueKey, nChanIndex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

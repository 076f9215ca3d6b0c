using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;

namespace EvraVia.Views.DeviceInfoRelated
{
    public partial class DeviceInfoWnd : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Handles a recorder's event-ability message. Returns without change on an empty message,
        /// an invalid device type, or when GetNVRChanParents fails.
        /// </summary>
        private void EventNVRAbilityChange(ref string sMessage)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sMessage))
                {
                    return;
                }

                if (this._nVMSDevType == VMSDevType.NONE)
                {
                    return;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevInfoDebugLog, "NVR Event-ability List:", sMessage);

                // This check runs before parsing, so a message is dropped, not queued, when it
                // returns false.
                if (!GetNVRChanParents())
                {
                    return;
                }

                dynamic m1 = JsonConvert.DeserializeObject<dynamic>(sMessage);
                if (m1 == null)
                {
                    return;
                }

                // Each field is set only when present in the JSON. Absent fields keep the defaults
                // of a new NVRChannelInfo.
                NVRChannelInfo nVRInfo = new NVRChannelInfo();

                if (m1.model != null)
                {
                    dynamic dmodel = m1.model;
                    nVRInfo.model = Convert.ToInt32(dmodel);
                }

                if (m1.ability != null)
                {
                    dynamic dblitTime = m1.ability;
                    nVRInfo.ability = Convert.ToInt32(dblitTime);
                }

                if (m1.devType != null)
                {
                    dynamic dblitTime = m1.devType;
                    nVRInfo.devType = Convert.ToInt32(dblitTime);
                }

                if (m1.devName != null)
                {
                    dynamic dblitTime = m1.devName;
                    nVRInfo.sDevName = dblitTime;
                }

                if (m1.sysVer != null)
                {
                    dynamic dblitTime = m1.sysVer;
                    nVRInfo.sSystemVer = dblitTime;
                }

                if (m1.manufacturer != null)
                {
                    dynamic dblitTime = m1.manufacturer;
                    nVRInfo.sManufacturer = dblitTime;
                }

                // A message without "channel" is stored under channel 0, not skipped.
                int nChannel = 0;
                if (m1.channel != null)
                {
                    dynamic dblitTime = m1.channel;
                    nChannel = Convert.ToInt32(dblitTime);
                }
                nVRInfo.Channel = nChannel;

                BaseInfosFromDev baseInfos = null;
                _objDevParams?.GetBaseInfosFromDev(ref baseInfos);
                // With no device params or no base infos, the parsed data is discarded without
                // error.
                baseInfos?.UpdateNVRChanInfos(false, nChannel, nVRInfo);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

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
                    nVRInfo.model = Convert.ToInt32(m1.model);
                }

                if (m1.ability != null)
                {
                    nVRInfo.ability = Convert.ToInt32(m1.ability);
                }

                if (m1.devType != null)
                {
                    nVRInfo.devType = Convert.ToInt32(m1.devType);
                }

                if (m1.devName != null)
                {
                    nVRInfo.sDevName = m1.devName;
                }

                if (m1.sysVer != null)
                {
                    nVRInfo.sSystemVer = m1.sysVer;
                }

                if (m1.manufacturer != null)
                {
                    nVRInfo.sManufacturer = m1.manufacturer;
                }

                // A message without "channel" is stored under channel 0, not skipped.
                int nChannel = 0;
                if (m1.channel != null)
                {
                    nChannel = Convert.ToInt32(m1.channel);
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

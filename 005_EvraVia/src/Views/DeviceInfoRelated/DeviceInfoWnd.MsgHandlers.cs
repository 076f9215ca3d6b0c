/*
 * Turns a JSON message describing one NVR channel into an NVRChannelInfo and passes it to the
 * device's base info store under that channel number. The handler stops early on an empty message,
 * a device type of NONE, a false result from GetNVRChanParents or an unparsable root. Any
 * exception, including a failed conversion, is routed to ExceptionHelper.
 */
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

                // GetNVRChanParents runs before parsing, so a false result drops the message
                // without touching the stored channel data.
                if (!GetNVRChanParents())
                {
                    return;
                }

                dynamic objRoot = JsonConvert.DeserializeObject<dynamic>(sMessage);
                if (objRoot == null)
                {
                    return;
                }

                NVRChannelInfo objNVRChanInfo = new NVRChannelInfo();

                // With a dynamic JObject, a missing key reads as null, so each absent field keeps
                // the NVRChannelInfo default.
                if (objRoot.model != null)
                {
                    objNVRChanInfo.model = Convert.ToInt32(objRoot.model);
                }

                if (objRoot.ability != null)
                {
                    objNVRChanInfo.ability = Convert.ToInt32(objRoot.ability);
                }

                if (objRoot.devType != null)
                {
                    objNVRChanInfo.devType = Convert.ToInt32(objRoot.devType);
                }

                if (objRoot.devName != null)
                {
                    objNVRChanInfo.sDevName = objRoot.devName;
                }

                if (objRoot.sysVer != null)
                {
                    objNVRChanInfo.sSystemVer = objRoot.sysVer;
                }

                if (objRoot.manufacturer != null)
                {
                    objNVRChanInfo.sManufacturer = objRoot.manufacturer;
                }

                // A message without "channel" leaves nChannel at 0, so its info is stored as
                // channel 0.
                int nChannel = 0;
                if (objRoot.channel != null)
                {
                    nChannel = Convert.ToInt32(objRoot.channel);
                }
                objNVRChanInfo.Channel = nChannel;

                BaseInfosFromDev baseInfos = null;
                // If _objDevParams is null, baseInfos stays null and the update on the next line
                // is skipped without error.
                _objDevParams?.GetBaseInfosFromDev(ref baseInfos);
                baseInfos?.UpdateNVRChanInfos(false, nChannel, objNVRChanInfo);

            }
            catch (Exception ex)
            {
                // A non-numeric model, ability, devType or channel makes Convert.ToInt32 throw,
                // and that exception lands here.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

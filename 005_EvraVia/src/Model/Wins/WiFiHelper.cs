/*
 * Looks up the profile name of the first wireless interface reported as connected, using the
 * NativeWifi WlanClient. It returns an empty string when no interface is connected or the lookup
 * throws.
 */
using System;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using EvraVia.Defines;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using NativeWifi;

namespace EvraVia.Model.Wins
{
    class WiFiHelper
    {
        /// <summary>
        /// 获取当前连接的WiFi名称
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentConnectedWiFi()
        {
            try
            {
                var wlanClient = new WlanClient();
                foreach (WlanClient.WlanInterface wlanInterface in wlanClient.Interfaces)
                {
                    foreach (var network in wlanInterface.GetAvailableNetworkList(0))
                    {
                        // The check runs inside the network loop but only tests the interface. An
                        // interface with an empty available-network list is therefore skipped even
                        // if connected; otherwise the first connected interface wins.
                        if (wlanInterface.InterfaceState == NativeWifi.Wlan.WlanInterfaceState.Connected
                            && wlanInterface.CurrentConnection.isState == NativeWifi.Wlan.WlanInterfaceState.Connected)
                        {
                            return wlanInterface.CurrentConnection.profileName;
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return string.Empty;
        }
    }
}

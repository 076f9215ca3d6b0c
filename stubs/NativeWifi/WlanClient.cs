// Stand-in for the managed wrapper of the Windows Native Wifi API (wlanapi.dll), with only the
// members EvraVia calls (WiFiHelper.GetCurrentConnectedWiFi). This host has no WLAN service, so the
// client lists no interfaces and the caller finds no connected Wi-Fi.
using System.Collections.Generic;

namespace NativeWifi
{
    /// <summary>
    /// Types of the Native Wifi API.
    /// </summary>
    public static class Wlan
    {
        public enum WlanInterfaceState
        {
            NotReady = 0,
            Connected = 1,
            AdHocNetworkFormed = 2,
            Disconnecting = 3,
            Disconnected = 4,
            Associating = 5,
            Discovering = 6,
            Authenticating = 7
        }

        [System.Flags]
        public enum WlanGetAvailableNetworkFlags
        {
            IncludeAllAdhocProfiles = 0x00000001,
            IncludeAllManualHiddenProfiles = 0x00000002
        }

        public struct WlanAvailableNetwork
        {
            public string profileName;
        }

        public struct WlanConnectionAttributes
        {
            public WlanInterfaceState isState;
            public string profileName;
        }
    }

    /// <summary>
    /// Client of the WLAN service: one entry per wireless interface of the machine.
    /// </summary>
    public class WlanClient
    {
        #region Properties
        private readonly List<WlanInterface> _listInterfaces = new List<WlanInterface>();

        /// <summary>
        /// The wireless interfaces found; none on a host without a WLAN service.
        /// </summary>
        public WlanInterface[] Interfaces
        {
            get { return _listInterfaces.ToArray(); }
        }
        #endregion

        /// <summary>
        /// One wireless interface.
        /// </summary>
        public class WlanInterface
        {
            public Wlan.WlanInterfaceState InterfaceState { get; internal set; } = Wlan.WlanInterfaceState.NotReady;

            public Wlan.WlanConnectionAttributes CurrentConnection { get; internal set; }

            /// <summary>
            /// Networks this interface sees (flags as Wlan.WlanGetAvailableNetworkFlags).
            /// </summary>
            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags nFlags)
            {
                return new Wlan.WlanAvailableNetwork[0];
            }
        }
    }
}

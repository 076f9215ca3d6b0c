/*
 * Gathers network facts for the machine: a usable local IPv4 address, the gateway and DNS servers,
 * reachability of a fixed web address, ping results, and which socket errors merit a retry.
 * GetLocalIP prefers addresses from active adapters and falls back to host-name resolution;
 * IsNetOKInTimeoutLoopDetect polls it until success, the global quit flag, or a deadline.
 * GetGateway and GetDNS both go through GetNetworkDetails, which scans Ethernet adapters, pings
 * candidate gateways and caches results in static fields for later calls. Every method except
 * IsSocketErrorTransient catches its exceptions, reports them through ExceptionHelper and returns
 * false.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
//
using CynoNia.Model.WinApi;
//
using CynoNia.Defines;
using CynoNia.Model.Log;
using System.Threading;

namespace CynoNia.Model.Wins
{
    //用于获取计算机网络信息
    public class NetworkInterfaceHelper
    {
        /// <summary>
        /// Cached gateway and DNS values shared by all callers; once the gateway and first DNS are
        /// filled, later lookups return them without scanning adapters again.
        /// </summary>
        private static string _sGateWay = string.Empty;
        /// <summary>
        /// GetNetworkDetails writes the two DNS fields separately for each adapter. If adapter A
        /// lists two servers and a later adapter B lists one, _sDNS1 ends up holding B's server
        /// while _sDNS2 keeps A's second one.
        /// </summary>
        private static string _sDNS1 = string.Empty;
        private static string _sDNS2 = string.Empty;

        /// <summary>
        /// 判断SocketError枚举变量对应的Socket错误是否为临时错误（即过一段时间后重试有可能成功）。
        /// </summary>
        /// <param name="err">SocketError枚举变量，从SocketException类对象的ErrorCode属性获得。</param>
        /// <returns>若传入参数对应于临时错误，则返回true，否则返回false。</returns>
        public static bool IsSocketErrorTransient(System.Net.Sockets.SocketError err)
        {
            switch (err)
            {
                case System.Net.Sockets.SocketError.IOPending:        // 操作正在进行，这种错误仅出现在重叠式I/O过程中。
                case System.Net.Sockets.SocketError.Interrupted:       // 函数调用被中断，如被非法的非阻塞控制调用取消阻塞。
                case System.Net.Sockets.SocketError.WouldBlock:        // 套接字被标记为非阻塞，而I/O操作返回的状态表示操作将被阻塞。
                case System.Net.Sockets.SocketError.TryAgain:          // 暂时地设备驱动程序问题。
                    {
                        return true;
                    }
                case System.Net.Sockets.SocketError.NetworkDown:       // 网络物理故障。
                case System.Net.Sockets.SocketError.NetworkUnreachable:// 网络无法达到目标主机。
                case System.Net.Sockets.SocketError.TimedOut:          // 连接尝试超时，未能建立连接。
                case System.Net.Sockets.SocketError.ConnectionRefused: // 主机主动拒绝连接。
                case System.Net.Sockets.SocketError.HostUnreachable:   // 发送时目标主机不可达，连接请求超时。
                case System.Net.Sockets.SocketError.HostNotFound:      //　权威服务器指出主机不存在。
                    {
                        // 下列的错误，过会再试一次可能会成功，因此作为临时错误。
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// 检测网络连接
        /// </summary>
        /// <returns></returns>
        public static bool CheckInternetConnection()
        {
            try
            {
                //百度域名
                string url = "http://www.baidu.com";

                using (WebClient webclient = new WebClient())
                {
                    using (webclient.OpenRead(url))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
            return false;
        }

        /// <summary>        
        /// 该方法用于判断本机是否存在网络连接(等到退出函数设置为true时退出)
        /// </summary>
        /// <returns>存在网络连接返回true，否则返回false</returns>
        public static bool IsNetOKInTimeoutLoopDetect()
        {
            bool bRet = false;

            try
            {
                string sLocalIP = string.Empty;

                DateTime dateTimeNow = DateTime.Now;
                // AddSeconds(10000) puts the deadline 2 hours 46 minutes 40 seconds ahead, so in
                // practice the loop ends on success or on GlobalDefines._bIsMainProcessQuitFlag.
                DateTime dateTimeFinish = dateTimeNow.AddSeconds(10000f);
                int nCompareResult = -1;
                while (true)
                {
                    if(GlobalDefines._bIsMainProcessQuitFlag)
                    {
                        break;
                    }
                    nCompareResult = dateTimeFinish.CompareTo(DateTime.Now);
                    if(nCompareResult <= 0)
                    {
                        break;
                    }

                    try
                    {
                        // A failed lookup sleeps one second and writes a log entry before
                        // retrying, which gives roughly one attempt per second. A successful
                        // lookup leaves at once with true.
                        if (!NetworkInterfaceHelper.GetLocalIP(out sLocalIP))
                        {
                            Thread.Sleep(1000);
                            LogHelper.WriteLog(1, new object[] { sLocalIP, "无法为本机开启服务适配IP。", DateTime.Now.ToString() });
                            continue;
                        }
                        else
                        {
                            bRet = true;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, e);
                    }
                }

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return bRet;
        }

        /// <summary>
        /// Serves as the address filter for both lookups in GetLocalIP. A null address or an
        /// exception gives false.
        /// </summary>
        private static bool IsUsableIPv4(IPAddress ip)
        {
            try
            {
                if (ip == null) return false;
                if (ip.AddressFamily != AddressFamily.InterNetwork) return false; // 仅IPv4
                if (IPAddress.IsLoopback(ip)) return false;                       // 排除127.0.0.1
                if (ip.Equals(IPAddress.Any)) return false;                       // 排除0.0.0.0
                if (ip.ToString().StartsWith("169.254.")) return false;          // 排除APIPA（自动分配）
                return true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
            return false;
        }

        /// <summary>
        /// 获取本机局域网IP（优先已启用的网卡，并向后兼容Dns回退）
        /// </summary>
        public static bool GetLocalIP(out string sLocalIP)
        {
            sLocalIP = "";
            try
            {
                // 1) 网络是否可用
                bool bIsAvaiable = NetworkInterface.GetIsNetworkAvailable();
                if (!bIsAvaiable)
                {
                    return bIsAvaiable;
                }

                // 2) 优先：从有IPv4且Up的网卡收集
                var preferred = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up
                              && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback
                              && ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
                    .Select(u => u.Address)
                    .Where(IsUsableIPv4)
                    .Select(ip => ip.ToString())
                    .Where(s => IsRightIP(s))
                    .ToList();

                if (preferred != null && preferred.Count > 0)
                {
                    sLocalIP = preferred.First();
                    if (IsRightIP(sLocalIP)) return true;
                }

                // 3) 兼容：使用Dns.GetHostAddresses作为回退（但过滤掉Loopback/APIPA）
                var fallback = Dns.GetHostAddresses(Dns.GetHostName())
                    .Where(IsUsableIPv4)
                    .Select(a => a.ToString())
                    .Where(s => IsRightIP(s))
                    .ToList();

                if (fallback != null && fallback.Count > 0)
                {
                    sLocalIP = fallback.First();
                    if (IsRightIP(sLocalIP)) return true;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
            return false;
        }

        /// <summary>
        /// 获取网关
        /// </summary>
        /// <param name="sGateway"></param>
        /// <returns></returns>
        public static bool GetGateway(out string sGateway)
        {
            sGateway = string.Empty;

            try
            {
                string sDNS1 = string.Empty;
                string sDNS2 = string.Empty;

                return GetNetworkDetails(out sGateway, out sDNS1, out sDNS2);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return false;
        }

        /// <summary>
        /// 获取DNS
        /// </summary>
        /// <param name="sDNS1"></param>
        /// <param name="sDNS2"></param>
        /// <returns></returns>
        public static bool GetDNS(out string sDNS1, out string sDNS2)
        {
            sDNS1 = string.Empty;
            sDNS2 = string.Empty;

            try
            {
                string sGateway = string.Empty;

                return GetNetworkDetails(out sGateway, out sDNS1, out sDNS2);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return false;
        }

        /// <summary>
        /// 获取网关和DNS
        /// </summary>
        /// <param name="sGateway"></param>
        /// <param name="sDNS1"></param>
        /// <param name="sDNS2"></param>
        /// <returns></returns>
        private static bool GetNetworkDetails(out string sGateway, out string sDNS1, out string sDNS2)
        {
            sGateway = string.Empty;
            sDNS1 = string.Empty;
            sDNS2 = string.Empty;

            try
            {
                // Returns at once when the cached gateway and first DNS are already set; otherwise
                // a fresh scan runs.
                if (IsNetworkDetailOK(ref sGateway, ref sDNS1, ref sDNS2))
                {
                    return true;
                }

                // The scan runs only while the cache is incomplete. Each Ethernet adapter
                // overwrites the cached values, so with several Ethernet adapters the last one
                // that lists DNS servers supplies the DNS, and the last one with a pingable
                // gateway supplies the gateway.
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                if (adapters == null)
                {
                    return false;
                }

                foreach (NetworkInterface adapter in adapters)
                {
                    try
                    {
                        if (adapter == null)
                        {
                            continue;
                        }

                        // Only adapters of type Ethernet count. A Wi-Fi adapter reports
                        // Wireless80211 and is skipped, so a machine connected only over Wi-Fi
                        // finds no gateway or DNS here.
                        if (adapter.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                        {
                            continue;
                        }

                        IPInterfaceProperties properties = adapter.GetIPProperties();
                        if (properties == null || properties.DnsAddresses == null)
                        {
                            continue;
                        }

                        int nDNS = properties.DnsAddresses.Count;
                        if (nDNS > 0)
                        {
                            _sDNS1 = properties.DnsAddresses[0].ToString();
                        }

                        if (nDNS > 1)
                        {
                            _sDNS2 = properties.DnsAddresses[1].ToString();
                        }

                        GatewayIPAddressInformationCollection gatewayCollection = properties.GatewayAddresses;
                        if (properties.GatewayAddresses.Count <= 0)
                        {
                            continue;
                        }

                        // A gateway is cached only if it answers a ping, and only the first
                        // answering gateway of each adapter is taken. IsPingIP retries before
                        // giving up, so each unresponsive gateway address slows the scan.
                        foreach (GatewayIPAddressInformation ipgg in gatewayCollection)
                        {
                            if (NetworkInterfaceHelper.IsPingIP(ipgg.Address.ToString()))
                            {
                                _sGateWay = ipgg.Address.ToString();
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, e);
                    }
                }

                // A scan that finds DNS servers but no pingable gateway still leaves the DNS
                // values cached. The next call scans again because the gateway is still empty.
                if (IsNetworkDetailOK(ref sGateway, ref sDNS1, ref sDNS2))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return false;
        }

        /// <summary>
        /// 检测获取的网关和DNS即使是否全部Ok
        /// </summary>
        /// <param name="sGateway"></param>
        /// <param name="sDNS1"></param>
        /// <param name="sDNS2"></param>
        /// <returns></returns>
        private static bool IsNetworkDetailOK(ref string sGateway, ref string sDNS1, ref string sDNS2)
        {
            try
            {
                sGateway = _sGateWay;
                sDNS1 = _sDNS1;
                sDNS2 = _sDNS2;

                // Success requires gateway and the first DNS server; the second DNS server is
                // optional.
                if (_sGateWay != null && _sGateWay.Length > 0 &&
                    _sDNS1 != null && _sDNS1.Length > 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return false;
        }

        /// <summary>
        /// 判断是否是正确的IP
        /// </summary>
        /// <param name="sIPAddress"></param>
        /// <returns></returns>
        public static bool IsRightIP(string sIPAddress)
        {
            try
            {
                if (sIPAddress == null || sIPAddress.Length <= 0)
                {
                    return false;
                }
                if (Regex.IsMatch(sIPAddress, @"[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}"))
                {
                    String[] ips = sIPAddress.Split('.');
                    if (ips.Length == 4 || ips.Length == 6)
                    {
                        if (int.Parse(ips[0]) < 256 &&
                            int.Parse(ips[1]) < 256 &&
                            int.Parse(ips[2]) < 256 &&
                            int.Parse(ips[3]) < 256)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return false;
        }

        /// <summary>
        /// ping注网关
        /// </summary>
        /// <param name="sIPAddress"></param>
        /// <param name="nTimeoutMillSecs"></param>
        /// <returns></returns>
        public static bool IsPingIP(string sIPAddress, int nTimeoutMillSecs = 1000)
        {
            try
            {
                // A Send call that throws, for example for a host name that cannot be resolved, is
                // reported and counts as unreachable. Replies other than Success, such as
                // TimedOut, simply lead to the next attempt.
                Ping ping = new Ping();
                // Pre-decrement means four attempts, not five, each waiting up to nTimeoutMillSecs
                // milliseconds, so an unreachable host costs about four seconds by default.
                int nRetry = 5;
                while (--nRetry > 0)
                {
                    PingReply pingReply = ping.Send(sIPAddress, nTimeoutMillSecs);
                    if (pingReply.Status == IPStatus.Success)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return false;
        }
    }
}

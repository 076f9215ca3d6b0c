/*
 * Holds publisher-wide constants and process-wide static settings (business type, toolbar type),
 * and helpers that read a static table of self-unique servers keyed by SelfUniqueServerType. The
 * address helpers take the main agent address from a config setting and look it up among the
 * IVYCommon server pairs. The SQL helper builds connection strings from the table for the
 * configured server type and checks them against this host's agent IPs, which
 * SelfUniqueServerInfos holds as statics. The mode checks combine GlobalDefines' login type with
 * the toolbar type. Every method catches exceptions, passes them to
 * ExceptionHelper.ExceptionParser and then returns a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CynoNia.Defines;
using WeltaRia.FactoryTable;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

namespace WeltaRia.Defines
{
    /// <summary>
    /// 定义发布器常量和静态方法
    /// </summary>
    public class IVYPublisherDefines
    {
        // 发送器生产类型
        private static PublisherBusinessType _nPublisherBusinessType = PublisherBusinessType.CloudPairSNNoAuto;

        //是否发布生产密钥
        public const bool _bIsPublishCloudOEMCode = true;
        /// <summary>
        /// With None here, GetSqlClientConnectionToServiceSQLServers and GetIVYAgentServerAddress
        /// find no entry in _dicSelfUniqueServers, which holds only IVYCommonSelfUniqueServer; the
        /// first returns false and the second falls back to the local IP.
        /// </summary>
        public const SelfUniqueServerType _nSelfUniqueServerType = SelfUniqueServerType.None;

        /// <summary>
        /// The IVYCommon entry holds the same dictionary instances as the statics in
        /// SelfUniqueServerInfos, so changes made through those statics show up here as well.
        /// </summary>
        private static Dictionary<SelfUniqueServerType, SelfUniqueServerInfos> _dicSelfUniqueServers = new Dictionary<SelfUniqueServerType, SelfUniqueServerInfos>()
        {
            // IVYCommon自研专有服务器信息
            { SelfUniqueServerType.IVYCommonSelfUniqueServer, new SelfUniqueServerInfos(){
            _dicServerInfos = SelfUniqueServerInfos._dicStaticServerInfos,
            _dicUniqueManageSQLServerConnectInfos = SelfUniqueServerInfos._dicGlobalUniqueManageSQLServerConnectInfos,
            _dicPublishBackupSQLServerConnectInfos = SelfUniqueServerInfos._dicGlobalPublishBackupSQLServerConnectInfos } }
        };

        // 工具栏按钮默认值（若别的工具无需设定）
        public static FactoryToolBarType _nFactoryToolBarType = FactoryToolBarType.TotalButtons;

        public static bool _bIsFactoryToolNoMediaMode = false;

        // 替换新版APP地址
        public const string _sSDKAllowedMinToolVersion = "3.12.12.528";
        public const string _sAppAllowedMinToolVersion = "1.3.27.195";
        public const string _sUpgradeNotice = 
"1.优化设备生产\n"+
"2.其他优化\n";

        public const string _sNewestAppDownloadUrl = "https://updates.example/packages/upgrade.zip";
        /// <summary>
        /// Default of the caller's setting _sMainAgentServiceAddressKey (its .exe.config), which
        /// GetFirstRemoteAgentServerAddressEx reads as the main agent-service address.
        /// </summary>
        public const string _sMainAgentServiceAddress = "203.0.113.11";
        /// <summary>
        /// Config key read by GetFirstRemoteAgentServerAddressEx; when the lookup returns null,
        /// _sMainAgentServiceAddress is used instead.
        /// </summary>
        public const string _sMainAgentServiceAddressKey = "MainAgentService.IPAddress";

        public const string _sBlockFlagAtEndString = "【请拦截】";
        public const string _sUpgradeHeaderString = "请升级生产工具";
        public const string _RFixerNotifyMsgs =
"- 非维修时，禁止启用维修功能\n\n" +
"- 需维修时，谨慎使用，以免烧录错乱\n\n" +
"- 1. 启用维修模式，将抹除设备现有烧录信息，并且烧录扫描枪关联的最新信息\n\n" +
"- 2. 维修时将弹框提示是否继续操作，请确认弹框的信息是否符合维修的目的\n\n" +
"- 点击“确认”按钮使用维修模式，否则不启用维修";

        // IP 正则表达式规则
        public const string _sIPRegexRule = "^(?=(\\b|\\D))(((\\d{1,2})|(1\\d{1,2})|(2[0-4]\\d)|(25[0-5]))\\.){3}((\\d{1,2})|(1\\d{1,2})|(2[0-4]\\d)|(25[0-5]))(?=(\\b|\\D))$";

        /// <summary>
        /// The value set here is static and shared by the whole process; GetPublisherBusinessType
        /// and IsLocalPublisherType read it.
        /// </summary>
        public static void SetPublisherBusinessType(PublisherBusinessType nPublisherBusinessType)
        {
            try
            {
                _nPublisherBusinessType = nPublisherBusinessType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }//SetPublisherBusinessType

        /// <summary>
        /// Always reads the IVYCommonSelfUniqueServer entry, whatever _nSelfUniqueServerType says.
        /// The net address is the main agent address setting; the local address stays empty when
        /// the table has no entry for it.
        /// </summary>
        public static void GetFirstRemoteAgentServerAddressEx(out string sRemoteIVYAgentServerNetAddress, 
            out string sRemoteIVYAgentServerLocalAddress)
        {
            // The out values are set before the try, so the local address is empty on every early
            // return or exception.
            sRemoteIVYAgentServerNetAddress = string.Empty;
            sRemoteIVYAgentServerLocalAddress = string.Empty;

            try
            {
                // Only a null result falls back to the constant; any other returned string, an
                // empty one included, is used as the net address.
                sRemoteIVYAgentServerNetAddress = ConfigHelper.GetShortcutConfig(_sMainAgentServiceAddressKey, false) ?? _sMainAgentServiceAddress;
                // Without the IVYCommon entry the configured net address is still returned, with
                // the local address left empty.
                if (_dicSelfUniqueServers == null || 
                    !_dicSelfUniqueServers.ContainsKey(SelfUniqueServerType.IVYCommonSelfUniqueServer))
                    return;

                foreach (KeyValuePair<string, string> kvp in _dicSelfUniqueServers[SelfUniqueServerType.IVYCommonSelfUniqueServer]._dicServerInfos)
                {
                    // Only the entry whose key matches the main agent address is taken. The key
                    // is the net address and the value is the local address.
                    if (!StringHelper.Compare(sRemoteIVYAgentServerNetAddress, kvp.Key, true)) continue;

                    sRemoteIVYAgentServerNetAddress = kvp.Key;
                    sRemoteIVYAgentServerLocalAddress = kvp.Value;
                    break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Maps each SQL connection string built from the configured type's server table to that
        /// server's net address, and hands back this host's own agent-server string separately.
        /// With bIsGetSelfAgentServerSqlClientConnectionOnly set, only entries matching this host's
        /// agent IPs are kept. Returns true only when at least one string was added.
        /// </summary>
        public static bool GetSqlClientConnectionToServiceSQLServers(bool bIsGetSelfAgentServerSqlClientConnectionOnly, 
            PublisherSQLServerType nPublisherSQLServerType, out string sSelfAgentServerSqlClientConnection,
            out Dictionary<string, string> dicSqlClientConnectionStringToAddresss)
        {
            sSelfAgentServerSqlClientConnection = string.Empty;
            // Stays null on the early false returns before the dictionary is created, so callers
            // check the result before using it.
            dicSqlClientConnectionStringToAddresss = null;

            try
            {
                // Uses _nSelfUniqueServerType here, not the fixed IVYCommon entry that
                // GetFirstRemoteAgentServerAddressEx reads.
                if (_dicSelfUniqueServers == null || !_dicSelfUniqueServers.ContainsKey(_nSelfUniqueServerType))
                    return false;

                dicSqlClientConnectionStringToAddresss = new Dictionary<string, string>();
                if (dicSqlClientConnectionStringToAddresss == null)
                    return false;

                if (bIsGetSelfAgentServerSqlClientConnectionOnly)
                {
                    // Self-only mode needs both agent IPs assigned in SelfUniqueServerInfos; while
                    // either still equals _sUndefinedIPAddress, no entry can be told apart as
                    // self, so the method returns false.
                    if (SelfUniqueServerInfos._sIVYAgentServerNetIPAddress == SelfUniqueServerInfos._sUndefinedIPAddress || 
                        SelfUniqueServerInfos._sIVYAgentServerLocalIPAddress == SelfUniqueServerInfos._sUndefinedIPAddress)
                        return false;
                }

                SelfUniqueServerInfos selfRegisterServerInfos = _dicSelfUniqueServers[_nSelfUniqueServerType];
                if (selfRegisterServerInfos == null || selfRegisterServerInfos._dicServerInfos == null || 
                    selfRegisterServerInfos._dicServerInfos.Count <= 0)
                    return false;

                if (selfRegisterServerInfos._dicServerInfos == null ||
                    selfRegisterServerInfos._dicServerInfos.Count <= 0)
                    return false;

                // Checks up front that the SQL table for the requested type exists and has rows;
                // any other type returns false.
                switch (nPublisherSQLServerType)
                {
                    case PublisherSQLServerType.UniqueManage:
                        if (selfRegisterServerInfos._dicUniqueManageSQLServerConnectInfos == null ||
                            selfRegisterServerInfos._dicUniqueManageSQLServerConnectInfos.Count <= 0)
                            return false;
                        break;
                    case PublisherSQLServerType.PublishDataBackupOnly:
                        if (selfRegisterServerInfos._dicPublishBackupSQLServerConnectInfos == null ||
                            selfRegisterServerInfos._dicPublishBackupSQLServerConnectInfos.Count <= 0)
                            return false;
                        break;
                    default: return false;
                }

                // Each pair is a net address (key) and a local address (value); every iteration
                // has its own try, so one failing entry does not stop the rest.
                foreach (KeyValuePair<string, string> kvp in selfRegisterServerInfos._dicServerInfos)
                {
                    try
                    {
                        string sSqlClientConnectionAddressKeyItem;
                        string sSqlClientConnectionAddressValueItem;

                        string sServerAddressItem = kvp.Key;
                        if (StringHelper.IsEmpty(ref sServerAddressItem)) continue;

                        sSqlClientConnectionAddressKeyItem = kvp.Key;
                        // Both start as the net address. The key stays the dictionary value, while
                        // the value item may be replaced by a SQL server name below.
                        sSqlClientConnectionAddressValueItem = kvp.Key;

                        // An entry counts as this host's agent server when either agent IP equals
                        // either the entry's net address or its local address.
                        bool bIsSelfAgentServerSqlClientConnection = 
                            SelfUniqueServerInfos._sIVYAgentServerNetIPAddress == kvp.Key 
                            || SelfUniqueServerInfos._sIVYAgentServerNetIPAddress == kvp.Value
                            || SelfUniqueServerInfos._sIVYAgentServerLocalIPAddress == kvp.Key
                            || SelfUniqueServerInfos._sIVYAgentServerLocalIPAddress == kvp.Value;

                        if (bIsGetSelfAgentServerSqlClientConnectionOnly && 
                            !bIsSelfAgentServerSqlClientConnection) continue;

                        //查找连接服务器的数据库服务器名
                        switch (nPublisherSQLServerType)
                        {
                            // For UniqueManage, a non-self entry keeps its net address as the
                            // value, so its connection string is built from the server address
                            // itself; a self entry with a row uses the SQL server name from
                            // _dicUniqueManageSQLServerConnectInfos.
                            case PublisherSQLServerType.UniqueManage:
                                if(bIsSelfAgentServerSqlClientConnection && 
                                    selfRegisterServerInfos._dicUniqueManageSQLServerConnectInfos.ContainsKey(kvp.Key))
                                    sSqlClientConnectionAddressValueItem = 
                                        selfRegisterServerInfos._dicUniqueManageSQLServerConnectInfos[kvp.Key];
                                break;
                            // For PublishDataBackupOnly, only a self entry that has a row gets a
                            // value; every other entry is set empty and skipped at the next check.
                            case PublisherSQLServerType.PublishDataBackupOnly:
                                if (bIsSelfAgentServerSqlClientConnection &&
                                    selfRegisterServerInfos._dicPublishBackupSQLServerConnectInfos.ContainsKey(kvp.Key))
                                    sSqlClientConnectionAddressValueItem =
                                        selfRegisterServerInfos._dicPublishBackupSQLServerConnectInfos[kvp.Key];
                                else
                                    sSqlClientConnectionAddressValueItem = string.Empty;
                                break;
                            default: return false;
                        }

                        if (StringHelper.IsEmpty(ref sSqlClientConnectionAddressValueItem))
                            continue;

                        // FactoryOLEDBHelper turns the server name or address into a connection
                        // string; an empty result skips the entry.
                        string sSelfAgentServerSqlClientConnectionItem =
                            FactoryOLEDBHelper.GetSQLServerConnectString(sSqlClientConnectionAddressValueItem);

                        if (StringHelper.IsEmpty(ref sSelfAgentServerSqlClientConnectionItem))
                            continue;

                        // If several entries count as self, the last one that produced a string is
                        // the one returned.
                        if(bIsSelfAgentServerSqlClientConnection)
                            sSelfAgentServerSqlClientConnection = sSelfAgentServerSqlClientConnectionItem;

                        // Keyed by connection string, so two entries giving the same string make
                        // Add throw; the inner catch handles it, the first entry stays and the
                        // loop goes on.
                        dicSqlClientConnectionStringToAddresss.Add(sSelfAgentServerSqlClientConnectionItem, sSqlClientConnectionAddressKeyItem);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                // Returns false when every entry was skipped, even though the dictionary itself is
                // not null.
                if (dicSqlClientConnectionStringToAddresss == null || 
                    dicSqlClientConnectionStringToAddresss.Count <= 0)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }//GetSqlClientConnectionToServiceSQLServers

        /// <summary>
        /// Returns only the net address from GetFirstRemoteAgentServerAddressEx and drops the local
        /// one.
        /// </summary>
        public static string GetFirstRemoteAgentServerAddress()
        {
            try
            {
                GetFirstRemoteAgentServerAddressEx(out string sRemoteIVYAgentServerNetAddress, out string sRemoteIVYAgentServerLocalAddress);
                return sRemoteIVYAgentServerNetAddress;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return string.Empty;
        }//GetFirstRemoteAgentServerAddress

        public static string GetFirstRemoteAgentServerHttpAgentChannelHost(string sHostUrlEx)
        {
            try
            {
                GetFirstRemoteAgentServerAddressEx(out string sRemoteIVYAgentServerNetAddress, out string sRemoteIVYAgentServerLocalAddress);
                // 9018 is fixed in the port position, and sHostUrlEx is appended right after it
                // with no separator added, so it carries its own leading slash.
                return string.Format(string.Format("https://{0}:{1}{2}", 
                    sRemoteIVYAgentServerNetAddress, 9018, sHostUrlEx));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return string.Empty;
        }//GetFirstRemoteAgentServerHttpAgentChannelHost

        /// <summary>
        /// Looks for this host in the configured type's server table by comparing the local IP with
        /// each entry's net and local addresses. On a match it returns that entry's pair with
        /// bIsSelfUniqueServerMode true; otherwise both outputs are the local IP and the flag stays
        /// false.
        /// </summary>
        public static void GetIVYAgentServerAddress(out bool bIsSelfUniqueServerMode, 
            out string sSelfIVYAgentServerNetAddress, out string sSelfIVYAgentServerLocalAddress)
        {
            bool bRetFound = false;
            string sLocalIP = string.Empty;

            bIsSelfUniqueServerMode = false;
            sSelfIVYAgentServerNetAddress = string.Empty;
            sSelfIVYAgentServerLocalAddress = string.Empty;

            try
            {
                NetworkInterfaceHelper.GetLocalIP(out sLocalIP);
                // Returns early when the local IP is empty or there is no table for
                // _nSelfUniqueServerType; the finally block then copies sLocalIP into both
                // outputs.
                if (StringHelper.IsEmpty(ref sLocalIP)
                    || _dicSelfUniqueServers == null || !_dicSelfUniqueServers.ContainsKey(_nSelfUniqueServerType)) return;

                string sMainAgentServiceAddress = string.Empty;

                string sMainAgentServiceLocalAddress = string.Empty;
                // The null check covers only _dicServerInfos. A null entry would throw into the
                // outer catch, and the finally block would still supply the local IP.
                SelfUniqueServerInfos selfRegisterServerInfos = _dicSelfUniqueServers[_nSelfUniqueServerType];
                if (selfRegisterServerInfos._dicServerInfos == null ||
                    selfRegisterServerInfos._dicServerInfos.Count <= 0)
                    return;

                foreach (KeyValuePair<string, string> kvp in selfRegisterServerInfos._dicServerInfos)
                {
                    try
                    {
                        string sKeyItem = kvp.Key;
                        if (StringHelper.IsEmpty(ref sKeyItem))
                            continue;

                        if (StringHelper.Compare(_sMainAgentServiceAddress, kvp.Key, true))
                        {
                            sMainAgentServiceAddress = kvp.Key;
                            sMainAgentServiceLocalAddress = kvp.Value;
                        }

                        // Matches on either side of the pair. For example, a local IP equal to an
                        // entry's value gives that entry's key as the net address and its value as
                        // the local address.
                        if (!StringHelper.Compare(sLocalIP, kvp.Value, true)
                            && !StringHelper.Compare(sLocalIP, kvp.Key, true)) continue;

                        bRetFound = true;
                        bIsSelfUniqueServerMode = true;
                        sSelfIVYAgentServerNetAddress = kvp.Key;
                        sSelfIVYAgentServerLocalAddress = kvp.Value;
                        break;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                // No entry matched, so this host serves as its own server, with the local IP as
                // both addresses.
                if (!bIsSelfUniqueServerMode)
                {
                    bRetFound = true;
                    sSelfIVYAgentServerLocalAddress = sLocalIP;
                    sSelfIVYAgentServerNetAddress = sLocalIP;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Covers the early returns and any exception thrown before a result was chosen, so
                // both outputs fall back to sLocalIP instead of staying empty.
                if (!bRetFound)
                {
                    sSelfIVYAgentServerLocalAddress = sLocalIP;
                    sSelfIVYAgentServerNetAddress = sLocalIP;
                }
            }
        }//GetIVYAgentServerAddress

        public static PublisherBusinessType GetPublisherBusinessType()
        {
            try
            {
                return _nPublisherBusinessType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return PublisherBusinessType.InputSNPublish;
        }//GetPublisherBusinessType

        public static bool IsOfflineToolMode()
        {
            try
            {
                // The login type is owned by GlobalDefines and only read here.
                return (GlobalDefines._nFactoryLoginType == FactoryLoginType.OfflineMode);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsOfflineToolMode

        public static bool IsNorvenixToolMode()
        {
            try
            {
                // True for either of the two Norvenix login types that GlobalDefines holds; this
                // class only reads that value.
                return (GlobalDefines._nFactoryLoginType == FactoryLoginType.NorvenixFactoryTool ||
                    GlobalDefines._nFactoryLoginType == FactoryLoginType.NorvenixAgeingTool);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsNorvenixToolMode

        public static bool IsIVYService()
        {
            try
            {
                return (GlobalDefines._nFactoryLoginType == FactoryLoginType.AgentService);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsIVYService

        public static bool IsIVYTool()
        {
            try
            {
                return (GlobalDefines._nFactoryLoginType == FactoryLoginType.IVYClient);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsIVYTool

        /// <summary>
        /// Negation of IsAgeingTool(false), so offline mode alone makes this false, even when the
        /// toolbar is not an ageing one.
        /// </summary>
        public static bool IsPublishTestTool()
        {
            try
            {
                return !IsAgeingTool(false);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsPublishTestTool

        public static bool IsAgeingTool(bool bIsNeedLoginToDatabase)
        {
            try
            {
                // True when the toolbar type is one of Aging, DestoryAgeingUpper and
                // AgeingLongStation.
                bool bIsAgeingTool = (_nFactoryToolBarType == FactoryToolBarType.Aging ||
                                    _nFactoryToolBarType == FactoryToolBarType.DestoryAgeingUpper ||
                                    _nFactoryToolBarType == FactoryToolBarType.AgeingLongStation);

                // With the flag, the result needs both an ageing toolbar and offline mode; without
                // it, either one is enough. For example, a TotalButtons toolbar in offline mode
                // gives false with the flag and true without it.
                if (bIsNeedLoginToDatabase)
                    return bIsAgeingTool && IsOfflineToolMode();
                else
                    return bIsAgeingTool || IsOfflineToolMode();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsAgeingTool

        /// <summary>
        /// True only for the two Local pair-SN types; the default CloudPairSNNoAuto gives false.
        /// </summary>
        public static bool IsLocalPublisherType()
        {
            try
            {
                return (_nPublisherBusinessType == PublisherBusinessType.LocalPairSN ||
                    _nPublisherBusinessType == PublisherBusinessType.LocalPairSNNoAuto);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsLocalPublisherType

        /// <summary>
        /// Returns false in every case, whatever the settings.
        /// </summary>
        public static bool IsAutoPublishMode()
        {
            try
            {
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }//IsAutoPublishMode
    }
}

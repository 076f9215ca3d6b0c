/*
 * Groups the server tables of one business network: each instance keeps three string maps keyed by
 * a server's net address, giving its local address, its unique-manage SQL server and its
 * publish-backup SQL server. Static fields hold the shared global tables and this host's agent
 * addresses.
 */
using System.Collections.Generic;

namespace WeltaRia.Defines
{
    /// <summary>
    /// 一个业务网络可能存在多个局域网络，每个局域网络配置自身服务器，考虑到局域网服务器不固定（如阿里云和自建机房）
    /// </summary>
    public class SelfUniqueServerInfos
    {
        public Dictionary<string, string> _dicServerInfos;
        public Dictionary<string, string> _dicUniqueManageSQLServerConnectInfos;
        public Dictionary<string, string> _dicPublishBackupSQLServerConnectInfos;
        /// <summary>
        /// Both stay at _sUndefinedIPAddress until code elsewhere assigns them;
        /// GetSqlClientConnectionToServiceSQLServers treats that value as unset.
        /// </summary>
        public static string _sIVYAgentServerNetIPAddress = _sUndefinedIPAddress;
        public static string _sIVYAgentServerLocalIPAddress = _sUndefinedIPAddress;
        public const string _sUndefinedIPAddress = "127.0.0.1";

        // 全局静态变量属性
        public static Dictionary<string, string> _dicGlobalUniqueManageSQLServerConnectInfos =
            new Dictionary<string, string>()
            {
                { "203.0.113.10", @"db1.example\SQLEXPRESS" }, // IVYCommon自研专有服务器
                { "203.0.113.11", @"db2.example\SQLEXPRESS" }, // IVYCommon自研专有服务器
                { "203.0.113.12", @"db3.example\SQLEXPRESS" }, // IVYCommon自研专有服务器
            };

        // 全局静态变量属性
        public static Dictionary<string, string> _dicGlobalPublishBackupSQLServerConnectInfos =
            new Dictionary<string, string>()
            {
                { "203.0.113.10", @"db1.example\TORROBEX_PUBLISH" }, // IVYCommon自研专有服务器
                { "203.0.113.11", @"db2.example\TORROBEX_PUBLISH" }, // IVYCommon自研专有服务器
                { "203.0.113.12", @"db3.example\TORROBEX_PUBLISH" }, // IVYCommon自研专有服务器
            };

        /// <summary>
        /// Its keys match those of the two SQL tables, so a lookup by net address finds a SQL row
        /// for each server.
        /// </summary>
        public static Dictionary<string, string> _dicStaticServerInfos =
        new Dictionary<string, string>()
        {
                { "203.0.113.10", "10.12.0.29" }, // IVYCommon自研专有服务器
                { "203.0.113.11", "10.0.20.15" }, // IVYCommon自研专有服务器
                { "203.0.113.12", "172.23.72.76" }, // IVYCommon自研专有服务器
        };
    }
}

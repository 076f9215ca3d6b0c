using System.Collections.Concurrent;
using System.Security.Cryptography;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.FactoryTable;
using Newtonsoft.Json;

namespace WeltaRia.Defines
{
    public enum IVYHttpHeaderType : int
    {
        REQCMD = 0,
        REQSQL,
        REQCLOUDCMD
    }

    public enum SelfUniqueServerType : int
    {
        None = 0,
        IVYCommonSelfUniqueServer = 1
    }

    public enum PublisherBusinessType : int
    {
        InputSNPublish = 0,
        LocalPairSNNoAuto,
        CloudPairSNNoAuto,
        LocalPairSN
    }

    /// <summary>
    /// Delete and Drop are listed here, but the statement path refuses any SQL that contains those
    /// words.
    /// </summary>
    public enum FactorySQLType : int
    {
        Query = 0,
        Update,
        Create,
        Alter,
        Delete,
        Drop,
        Others
    }

    /// <summary>
    /// The order sets the integer values, starting from IVYTA = 0; inserting a new member shifts
    /// every value after it.
    /// </summary>
    public enum FactoryTableType : int
    {
        IVYTA = 0,
        UIDCA,
        UIDTA,
        UIDTB,
        UIDTC,
        UIDTD,
        UIDTH,
        UIDTK,
        UIDTL,
        UIDTO,
        UIDTQ,
        UIDTR,
        UIDTS,
        UIDTT,
        WORAA,
        WTTB
    }

    /// <summary>
    /// 0: 用于数据唯一性，管理数据库，一般情况下，一次配置，永久使用
    /// </summary>
    public enum PublisherSQLServerType : int
    {
        UniqueManage = 0,

        /// <summary>
        /// 1: 主要是在发生重大更改，大面积修改后，备份数据表到 备份管理数据库 对应的数据表中
        /// </summary>
        PublishDataBackupOnly
    }

    /// <summary>
    /// 表格数据库 数据表 在代理服务器的用途类型
    /// </summary>
    public enum TablePurposeInAgentSrv
    {
        /// <summary>
        /// 代理服务器 向 公司配置网站 获取的原始数据
        /// </summary>
        AgentSrvSource = 0,
        /// <summary>
        /// 代理服务器 向 公司配置网站 获取后，经过一定处理的 目标客户端 想要的数据
        /// </summary>
        AgentSrvPublish,
        /// <summary>
        /// 代理服务器 内部的记录和日志数据
        /// </summary>
        AgentSrvLog,
        /// <summary>
        /// 代理服务器 的服务站点 配置信息
        /// </summary>
        AgentSrvConfig,
        /// <summary>
        /// 代理服务器 的 备份服务器
        /// </summary>
        AgentBakupSQLServer
    }
}

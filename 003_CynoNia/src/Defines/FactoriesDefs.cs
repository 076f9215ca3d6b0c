namespace CynoNia.Defines
{
    public enum FactoryLoginType
    {
        IVYClient = 0,
        NorvenixTest = 1,
        NorvenixBase = 2,
        AgentService = 3,
        OfflineMode = 4,
        NetworkServer,
        FactoryLoginType_Null,
        FactoryLoginType_Error,
        IVY_UserDefine,
        FACTORY_LOGIN_TYPE_SUPER_ADMIN,
        NorvenixFactoryTool,
        NorvenixAgeingTool,
    }

    public enum FVStringType
    {
        FVStringA = 0,
        FVStringB,
        FVStringC,
        FVStringD,
        FVStringE,
        FVStringF,
        FVStringG,
        FVStringH,
        FVStringI,
        FVStringJ,
        FVStringK,
        FVStringL,
        FVStringM,
        FVStringN,
        FVStringO,
        FVStringP,
        FVStringQ,
        FVStringR,
        FVStringS,
        FVStringT,
        // Hidden strings named by callers; which FVStringA..T each is is not known, so
        // GetFVString hands back nothing for them.
        TryConfiggurationDiddd,
        FineTimeTryRequestt,
        ToggleBaseTableCommue,
        HighShareDatabaseAndReset,
        DbConnections0,
        DbConnections1,
        DbConnections2,
        DbConnections11,
        DbConnections20,
        DbConnections21,
        FV_SSL_KEY,
        FV_SSL_CONTENT,
        FV_SSL_CONTENT_TEST,
        FV_SSL_PWD,
        FV_SSL_PWD_TEST,
        // Read by IVYProtocolDefines.GetFVStringA: hidden string A (last: placed before others it would renumber them).
        AccessControl = FVStringA,
    }

    public enum FactoryLoginTypeEx
    {
        TorroBex = 0,
        BelsaTor = 1,
    }
    public enum HttpRequestType
    {
        GET = 0,
        POST = 1
    }

    /// <summary>
    /// 工厂生产辅助工具，运行方式
    /// </summary>
    public enum FactoryToolBarType
    {
        None = 0,
        NormalNetDevicePublisher,
        IMEINetDevicePublisher,
        FinalAutoTest,
        /// <summary>
        /// Pinned at 4, which matches its implicit position; the members after it continue from 5.
        /// </summary>
        Aging = 4,
        WiFiTest,
        Maintain,
        NightVision,
        BatchUpgrade,
        Query,
        DeviceTool,
        PublishFixer,
        UploadUID,
        AutoPublish,
        TotalButtons,
        DestoryAgeingUpper,
        AgeingLongStation,
        /// <summary>
        /// Tool bar always drawn with the Norvenix theme.
        /// </summary>
        DalreTor,
    }
}

namespace CynoNia.SDK
{
    /// <summary>
    /// 工厂生产辅助工具，运行结果
    /// </summary>
    public enum FactoryToolExcuteResult
    {
        None = 0,
        PublishFail,
        AutoTestFail,
        PublishSuccess,
        AutoTestSuccess,
    }
}

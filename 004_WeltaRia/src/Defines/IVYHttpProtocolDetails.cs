/*
 * Collects the command code strings used in HTTP requests, together with two JSON payload classes
 * for uploading SIM card data. The two payload classes share iccid, produceCode and ipcUid, and
 * the longer one adds packBoxSequence. The JsonProperty attributes fix the wire field names
 * whatever serializer naming settings are in effect.
 */
using Newtonsoft.Json;

namespace WeltaRia.Defines
{
    //HTTP相关协议
    public class IVYHttpProtocolDetails
    {
        /// <summary>
        /// IVYTA服务相关
        /// </summary>
        //IVYTA表数据源
        public const string _sImportIVYTACmd = "IVYTASRC"; //请求查询IVYTA表的记录数
        /// <summary>
        /// Every code in this class is a distinct string. Codes starting with "CLOUD" are cloud
        /// requests, and those starting with "IVY" come from the device side.
        /// </summary>
        public const string _sExportUIDTACmd = "UIDTAEXP"; //导出UIDTA
        public const string _sReqCloudPublishFlagCmd = "CLOUDPUBFLAG"; //请求云端发布密钥是否打开标记
        public const string _sReqCloudApplyPublishCmd = "CLOUDAPPLYNEW"; //请求云端N个批次的发布次数
        public const string _sReqCloudLoginCmd = "CLOUDLOGIN"; //请求云端登录
        public const string _sReqCloudRefreshDevConfigCmd = "CLOUDREFDEVCONFIG"; //更新云端的机型配置(含密码)
        public const string _sReqCloudUploadDevConfigCmd = "CLOUDUPLDEVCONFIG"; //上传本地设备配置项到云端
        public const string _sReqCloudRefreshIV001sCmd = "CLOUDREFIV001"; //更新云端的批次(含密码)
        /// <summary>
        /// "CLOUDREFIV001" is a prefix of this code, so any command matching must compare whole
        /// strings or these two are confused.
        /// </summary>
        public const string _sReqCloudRefreshIV001NumsCmd = "CLOUDREFIV001NUM"; //更新云端的批次(含密码)
        public const string _sReqCloudRefreshAccountCodeCmd = "CLOUDREFACCOCODE"; //更新云端的账户工厂代码
        public const string _sReqCloudConsumePublishCmd = "CLOUDCONSUMEPUB"; //云端消耗发布倒计数
        public const string _sReqCloudUploadSIMCardCmd = "CLOUDUPLOADSIM"; //云端上传SIM卡
        public const string _sSelfUniqueCheckIVYTACmd = "IVYTASELFUNIC"; //本地唯一性检测
        public const string _sSelfUniqueMacRequireIVYTACmd = "IVYTAUNICMAC"; //本地唯一性检测-MAC地址申请
        public const string _sIVYResetDevCloudOrderCmd = "IVYSETORDER"; //IVY重置IPC-云端工单值

        public const string _sBackupStorePublishedUIDTACmd = "UIDTASTORE"; //备份已发布的UIDTA
        public const string _sIVYDevReqBindNewIV001Cmd = "IVYBINDNEW"; //在IVYIOT端请求绑定新IV001
        public const string _sIVYDevSayIV001BindRecvedCmd = "IVYBINDRECVED"; //在IVYIOT端告知Ipctool已绑定IV001                                                       
        public const string _sIVYDevSayP2PReadyCmd = "IVYP2POK";  //在IVYIOT端告知Ipctool已获取到P2P信息
        public const string _sIVYDevReportFailCmd = "IVYREPORTFAIL";  //在IVYIOT端告知Ipctool烧录失败结果【文字消息弹窗】
        public const string _sIVYRecordLogsCmd = "LOGRECORDER"; //记录烧录日志
    }

    //发送SIM卡的相关信息
    public class CloudUploadSimCardLessInfos
    {
        /// <summary>
        /// Serialized as lowercase "iccid", the exact field name on the wire.
        /// </summary>
        [JsonProperty("iccid")]
        public string iccid { set; get; }

        [JsonProperty("produceCode")]
        public string produceCode { set; get; } //序号

        [JsonProperty("ipcUid")]
        public string ipcUid { set; get; }
    }

    //发送SIM卡的相关信息
    public class CloudUploadSimCardInfos
    {
        [JsonProperty("iccid")]
        public string iccid { set; get; }

        [JsonProperty("produceCode")]
        public string produceCode { set; get; } //序号

        [JsonProperty("ipcUid")]
        public string ipcUid { set; get; }

        /// <summary>
        /// Serialized as "packBoxSequence", the one field missing from the shorter class.
        /// </summary>
        [JsonProperty("packBoxSequence")]
        public string packBoxSequence { set; get; } //箱号
    }
}

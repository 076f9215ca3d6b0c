using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// 维修记录表信息
    /// </summary>
    public class UIDTHTableValue
    {
        /// <summary>
        /// 线体ID
        /// </summary>
        [JsonProperty("TH001")]
        public string _sTH001Value { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        [JsonProperty("TH002")]
        public string _sTH002Value { get; set; }

        /// <summary>
        /// 站位ID
        /// </summary>
        [JsonProperty("TH003")]
        public string _sTH003Value { get; set; }

        /// <summary>
        /// 产品SN
        /// </summary>
        [JsonProperty("TH004")]
        public string _sTH004Value { get; set; }

        /// <summary>
        /// 维修员工号
        /// </summary>
        [JsonProperty("TH005")]
        public string _sTH005Value { get; set; }

        /// <summary>
        /// 修改前条码SN
        /// </summary>
        [JsonProperty("TH006")]
        public string _sTH006Value { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [JsonProperty("TH007")]
        public string _sTH007Value { get; set; }

        /// <summary>
        /// 修改后SN
        /// </summary>
        [JsonProperty("TH008")]
        public string _sTH008Value { get; set; }
        /// <summary>
        /// 线体ID
        /// </summary>
        public const string _sTH001 = "TH001";

        /// <summary>
        /// 工单号
        /// </summary>
        public const string _sTH002 = "TH002";

        /// <summary>
        /// 站位ID
        /// </summary>
        public const string _sTH003 = "TH003";

        /// <summary>
        /// 产品SN
        /// </summary>
        public const string _sTH004 = "TH004";

        /// <summary>
        /// 维修员工号
        /// </summary>
        public const string _sTH005 = "TH005";

        /// <summary>
        /// 修改前条码SN
        /// </summary>
        public const string _sTH006 = "TH006";

        /// <summary>
        /// 修改时间
        /// </summary>
        public const string _sTH007 = "TH007";

        /// <summary>
        /// 修改后SN
        /// </summary>
        public const string _sTH008 = "TH008";
    }
}

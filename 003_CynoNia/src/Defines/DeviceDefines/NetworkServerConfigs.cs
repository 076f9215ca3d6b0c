/*
 * Maps a cloud storage status reply onto public fields that Newtonsoft.Json fills by the names in
 * JsonProperty, including quota and used counts. CloudServerCfgEx carries a single network-type
 * code with no JSON mapping.
 */
namespace CynoNia.Defines.DeviceDefines
{
    using Newtonsoft.Json;
    //云存身份
    public class CloudServerConfigs
    {
        [JsonProperty("authAddr")]
        public string authAddr;

        [JsonProperty("isEnable")]
        public int isEnable;

        [JsonProperty("quota")]
        public int quota;

        [JsonProperty("ret")]
        public int ret;

        [JsonProperty("statusMsg")]
        public string statusMsg;

        [JsonProperty("code")]
        public string code;

        [JsonProperty("used")]
        public int used;
    }

    public class CloudServerCfgEx
    {
        public int _nSrvNetType;
    }
}

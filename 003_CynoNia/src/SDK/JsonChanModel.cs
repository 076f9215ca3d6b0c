/*
 * Plain data classes that Newtonsoft.Json maps to and from per-channel JSON messages. Most carry a
 * ret code and a channel number plus values such as model, cmd, state, stream formats, MAC, serial
 * number or UID settings. The JsonProperty attributes fix each JSON key to the exact spelling
 * shown, whatever naming settings the serializer uses. The three classes with a standardization
 * key set it to 1 in their constructors. WriteOpenIdToIOTDev carries an openid and MQTT server
 * settings for one channel.
 */
using Newtonsoft.Json;

namespace CynoNia.SDK
{
    /// <summary>
    /// 通道返回值模版
    /// </summary>
    public class JsonChanModel
    {
        /// <summary>
        /// ret, like every int property here, is left at 0 when the key is missing from the JSON.
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("model")]
        public int model { get; set; }
    }
    /// <summary>
    /// 通道是否使能返回值模版
    /// </summary>
    public class JsonChanIsEnable
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        /// <summary>
        /// This class reads the key isEnable, while JsonChanEnable below reads enable; a payload
        /// using the other spelling leaves the value at 0.
        /// </summary>
        [JsonProperty("isEnable")]
        public int isEnable { get; set; }
    }
    /// <summary>
    /// 通道是否使能返回值模版
    /// </summary>
    public class JsonChanEnable
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("enable")]
        public int enable { get; set; }
    }
    /// <summary>
    /// 通道状态
    /// </summary>
    public class JsonChanState
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("state")]
        public int state { get; set; }
    }
    /// <summary>
    /// 通道流格式
    /// </summary>
    public class JsonChanStreamFormat
    {
        /// <summary>
        /// The stream formats are kept as plain ints, and the classes here do not check their
        /// values.
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        /// <summary>
        /// 主码流
        /// </summary>
        [JsonProperty("mainFormat")]
        public int mainFormat { get; set; }
        /// <summary>
        /// 辅码流
        /// </summary>
        [JsonProperty("subFormat")]
        public int subFormat { get; set; }
    }
    /// <summary>
    /// 通道命令返回值模板
    /// </summary>
    public class JsonChanCmdModel
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("cmd")]
        public int cmd { get; set; }
        [JsonProperty("model")]
        public int model { get; set; }
    }
    /// <summary>
    /// 通道命令返回值模板
    /// </summary>
    public class JsonChanCmd
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("cmd")]
        public int cmd { get; set; }
    }
    /// <summary>
    /// 通道Mac地址
    /// </summary>
    public class JsonChanSetMac
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        /// <summary>
        /// The key is macAddr here but mac in JsonChanMac, so the two classes cannot read each
        /// other's payloads.
        /// </summary>
        [JsonProperty("macAddr")]
        public string macAddr { get; set; }
    }
    /// <summary>
    /// 通道序列号
    /// </summary>
    public class JsonChanSetSN
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("sn")]
        public string sn { get; set; }
    }
    /// <summary>
    /// 通道Mac地址
    /// </summary>
    public class JsonChanMac
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("mac")]
        public string mac { get; set; }
    }
    /// <summary>
    /// 通道Uid
    /// </summary>
    public class JsonChanUid
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("isEnable")]
        public int isEnable { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("port")]
        public int port { get; set; }
        [JsonProperty("isEnableDevId")]
        public int isEnableDevId { get; set; }
        /// <summary>
        /// Strings, unlike the ints, are left null rather than empty when their key is absent.
        /// </summary>
        [JsonProperty("uid")]
        public string uid { get; set; }
    }
    /// <summary>
    /// Standardization 标准化编码
    /// </summary>
    public class JsonStandardization
    {
        /// <summary>
        /// 标准化编码
        /// </summary>
        [JsonProperty("standardization")]
        public int standardization { get; set; }
        /// <summary>
        /// Newtonsoft.Json builds the object with this constructor and then assigns only the keys
        /// present. A message without standardization therefore yields 1 rather than 0, and
        /// serializing a new instance writes 1.
        /// </summary>
        public JsonStandardization()
        {
            try
            {
                standardization = 1;
            }
            catch (System.Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
    /// <summary>
    /// NVR通道命令
    /// </summary>
    public class JsonNVRChanCGI
    {
        /// <summary>
        /// 返回值
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }
        /// <summary>
        /// 通道
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }
        /// <summary>
        /// cgi功能类型：0-音量 1-录像配置
        /// </summary>
        [JsonProperty("cgiType")]
        public int cgiType { get; set; }
        /// <summary>
        /// 索引为模板
        /// </summary>
        [JsonProperty("model")]
        public int model { get; set; }
        /// <summary>
        /// Standardization 标准化编码
        /// </summary>
        [JsonProperty("standardization")]
        public int standardization { get; set; }
        /// <summary>
        /// Same default of 1 as JsonStandardization, while ret, channel, cgiType and model start at
        /// 0.
        /// </summary>
        public JsonNVRChanCGI()
        {
            try
            {
                standardization = 1;
            }
            catch (System.Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
    /// <summary>
    /// 通道Standardization 标准化编码
    /// </summary>
    public class JsonChanStandardization
    {
        /// <summary>
        /// 返回值
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }
        /// <summary>
        /// 通道
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }
        /// <summary>
        /// Standardization 标准化编码
        /// </summary>
        [JsonProperty("standardization")]
        public int standardization { get; set; }
        /// <summary>
        /// Also defaults standardization to 1, so the three classes with that key share the same
        /// fallback.
        /// </summary>
        public JsonChanStandardization()
        {
            try
            {
                standardization = 1;
            }
            catch (System.Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
    /// <summary>
    /// 写入Openid到IOT设备
    /// </summary>
    public class WriteOpenIdToIOTDev
    {
        [JsonProperty("openid")]
        public string openid { get; set; }
        /// <summary>
        /// The JSON key is Ivid with a capital I, unlike the camel-case keys elsewhere; changing
        /// the attribute changes the wire format.
        /// </summary>
        [JsonProperty("Ivid")]
        public string Ivid { get; set; }
        [JsonProperty("mqttServer")]
        public string mqttServer { get; set; }
        /// <summary>
        /// The port is written as a JSON number, not as a string.
        /// </summary>
        [JsonProperty("mqttPort")]
        public int mqttPort { get; set; }
        [JsonProperty("channel")]
        public int channel { get; set; }
    }
}

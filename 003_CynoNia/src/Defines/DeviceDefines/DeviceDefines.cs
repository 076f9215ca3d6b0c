/*
 * Plain data shapes for device settings that Newtonsoft.Json reads and writes, each member tied to
 * its wire key by a JsonProperty attribute rather than by its C# name. The types share no state
 * and call nothing in one another; they link only by nesting, as both mask classes hold
 * RetangleCoordinate lists and stream abilities hold NVRStreamCapability items. Classes with ret
 * or result carry a status slot beside their data, and absent keys leave numbers at 0.
 */
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace CynoNia.Defines.DeviceDefines
{
    #region Encode
    public class VideoEncodeType
    {
        [JsonProperty("ret")]
        public int ret { get; set; }
        [JsonProperty("stream")]
        public int stream { get; set; }
        [JsonProperty("streamType")]
        public int streamType { get; set; }        
    }
    /// <summary>
    /// Both dictionaries are public fields without JsonProperty, so Newtonsoft would use _dicHour
    /// and _dicMinute as key names; each instance starts with its own empty dictionaries.
    /// </summary>
    public class TimeRelatedParams
    {
        public Dictionary<int, string> _dicHour = new Dictionary<int, string>();
        public Dictionary<int, string> _dicMinute = new Dictionary<int, string>();
    }
    #endregion
    #region Light
    /// <summary>
    /// 白光灯两个时间段 定时控制模式
    /// </summary>
    public class LightSchedule1Cfgs
    {
        /// <summary>
        /// ret and enable are public fields, not properties; Newtonsoft still reads and writes
        /// them, and the 0 initializer is what remains when the JSON omits the key.
        /// </summary>
        [JsonProperty("ret")]
        public int ret = 0;
        [JsonProperty("enable")]
        public int enable = 0;
        /// <summary>
        /// The list starts empty, so a reply without "schedule" leaves Count 0 instead of null;
        /// when the key is present Newtonsoft fills this existing list.
        /// </summary>
        [JsonProperty("schedule")]
        public List<LightSchedule1> schedule { get; set; } = new List<LightSchedule1>();
    }
    /// <summary>
    /// One window from sHour:sMin to eHour:eMin; e.g. {"sHour":18,"sMin":30,"eHour":6,"eMin":0}
    /// binds each value to the property of the same name, and nothing here checks ranges or order.
    /// </summary>
    public class LightSchedule1
    {
        [JsonProperty("sHour")]
        public int sHour { get; set; }
        [JsonProperty("sMin")]
        public int sMin { get; set; }

        [JsonProperty("eHour")]
        public int eHour { get; set; }
        [JsonProperty("eMin")]
        public int eMin { get; set; }
    }
    /// <summary>
    /// 白光灯3个时间段 定时控制
    /// </summary>
    public class LightSchedule2Cfgs
    {
        [JsonProperty("result")]
        public int result { get; set; }
        [JsonProperty("isEnable")]
        public int isEnable { get; set; }
        /// <summary>
        /// The three windows are spelled as flat keys numbered 0 to 2 instead of a list, so each
        /// added window needs four more properties with matching JsonProperty names.
        /// </summary>
        [JsonProperty("startHour0")]
        public int startHour0 { get; set; }
        [JsonProperty("startMin0")]
        public int startMin0 { get; set; }

        [JsonProperty("endHour0")]
        public int endHour0 { get; set; }
        [JsonProperty("endMin0")]
        public int endMin0 { get; set; }

        [JsonProperty("startHour1")]
        public int startHour1 { get; set; }
        [JsonProperty("startMin1")]
        public int startMin1 { get; set; }

        [JsonProperty("endHour1")]
        public int endHour1 { get; set; }
        [JsonProperty("endMin1")]
        public int endMin1 { get; set; }

        [JsonProperty("startHour2")]
        public int startHour2 { get; set; }
        [JsonProperty("startMin2")]
        public int startMin2 { get; set; }

        [JsonProperty("endHour2")]
        public int endHour2 { get; set; }
        [JsonProperty("endMin2")]
        public int endMin2 { get; set; }
    }
    /// <summary>
    /// 白光灯亮度
    /// </summary>
    public class WhiteLightBrightness
    {
        [JsonProperty("result")]
        public int result { get; set; }
        [JsonProperty("enable")]
        public int enable { get; set; }
        [JsonProperty("brightness")]
        public int brightness { get; set; }
        /// <summary>
        /// The wire key is lower-case "lightinterval"; if attribute and device key differ, binding
        /// fails silently and the value stays 0.
        /// </summary>
        [JsonProperty("lightinterval")]
        public int lightinterval { get; set; }
    }
    #endregion
    #region SirenParams
    /// <summary>
    /// 警笛
    /// </summary>
    public class SirenParams
    {
        /// <summary>
        /// Public fields like LightSchedule1Cfgs, with no initializer, so each is 0 until set or
        /// read from JSON.
        /// </summary>
        [JsonProperty("sirenEnable")]
        public int sirenEnable;
        [JsonProperty("sirenvolume")]
        public int sirenvolume;
        [JsonProperty("reserved")]
        public int reserved;        
    }
    #endregion
    #region 视频遮蔽
    /// <summary>
    /// Nothing here keeps any order between x1 and x2 or between y1 and y2.
    /// </summary>
    public class RetangleCoordinate
    {
        [JsonProperty("x1")]
        public int x1 { get; set; }
        [JsonProperty("y1")]
        public int y1 { get; set; }
        [JsonProperty("x2")]
        public int x2 { get; set; }
        [JsonProperty("y2")]
        public int y2 { get; set; }
    }
    public class IPCVideoMask
    {
        [JsonProperty("area")]
        public List<RetangleCoordinate> area { get; set; } = new List<RetangleCoordinate>();
    }
    public class NVRVideoMask
    {
        /// <summary>
        /// Adds channel and enable around the same coordinate list IPCVideoMask uses, but under the
        /// key "pos" instead of "area".
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("enable")]
        public int enable { get; set; }
        [JsonProperty("pos")]
        public List<RetangleCoordinate> pos { get; set; } = new List<RetangleCoordinate>();
    }
    #endregion
    #region NVR OSD 配置
    public class NVROSDInfos
    {
        [JsonProperty("ret")]
        public int ret { get; set; }

        [JsonProperty("standardization")]
        public int standardization { get; set; }

        [JsonProperty("channel")]
        public int channel { get; set; }

        [JsonProperty("osdType")]
        public int osdType { get; set; }

        [JsonProperty("dispPos")]
        public int dispPos { get; set; }

        [JsonProperty("enableName")]
        public int enableName { get; set; }

        //时间
        [JsonProperty("enableTime")]
        public int enableTime { get; set; }

        //通道名称
        [JsonProperty("name")]
        public string name { get; set; }

        /// <summary>
        /// Newtonsoft calls this parameterless constructor before assigning JSON values, so
        /// standardization ends at 1 only when the incoming JSON lacks that key; a freshly built
        /// instance always serializes it as 1.
        /// </summary>
        public NVROSDInfos()
        {
            try
            {
                //目前设备只用1
                //从ws观察 无标准后 目前除mp4图片 其他都是2      1带状态左右时间定位，误差不超60秒 ，2精准到秒级标准时间

                standardization = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
    }
    #endregion
    #region Video Encode
    public class VideoEncodeQueryInputs
    {
        [JsonProperty("channel")]
        public int channel { get; set; }

        [JsonProperty("stream")]
        public int stream { get; set; }

        [JsonProperty("standardization")]
        public int standardization { get; set; }

        /// <summary>
        /// Same defaulting as NVROSDInfos: an incoming "standardization" key overrides the 1 set
        /// here.
        /// </summary>
        public VideoEncodeQueryInputs()
        {
            try
            {
                //目前设备只用1
                standardization = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
    }

    public class NVRChanStreamType
    {
        [JsonProperty("channel")]
        public int channel { get; set; }
        [JsonProperty("type")]
        public int type { get; set; }
    }
    public class NVRStreamCapability
    {
        /// <summary>
        /// resolution and bitRate are kept as text and frameRate as a number; nothing here parses
        /// or checks them.
        /// </summary>
        [JsonProperty("resolution")]
        public string resolution { get; set; }

        [JsonProperty("frameRate")]
        public int frameRate { get; set; }

        [JsonProperty("bitRate")]
        public string bitRate { get; set; }
    }
    public class NVRStreamAbilities
    {
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// Starts empty, so a reply without "ability" yields Count 0 rather than null.
        /// </summary>
        [JsonProperty("ability")]
        public List<NVRStreamCapability> ability { get; set; } = new List<NVRStreamCapability>();
    }

    public class Resolution
    {
        [JsonProperty("w")]
        public int w { get; set; }
        [JsonProperty("h")]
        public int h { get; set; }
        /// <summary>
        /// The wire key "type" is the same one NVRChanStreamType binds, but the two classes are
        /// separate shapes.
        /// </summary>
        [JsonProperty("type")]
        public int type { get; set; }
    }
    #endregion
}

/*
 * Defines a bindable PTZ preset record and the JSON shapes for reading a camera's PTZ abilities
 * and sending it a PTZ command. PTZPointInfo keeps each value in a private auto-property and
 * raises OnPropertyChanged from the public setter, so UI bindings refresh when the index, time or
 * name changes. JsonPTZAbility and JsonPTZCmd are read and written by Newtonsoft.Json through
 * their JsonProperty names.
 */
using Newtonsoft.Json;
using System;

namespace CynoNia.Defines.DeviceDefines
{
    using Model.Wins;
    using CynoNia.MVVM;

    public class PTZPointInfo : IVYBaseMvvmModule
    {
        /// <summary>
        /// Nothing in this class applies this default, so PTZPointTime stays 0 until a caller
        /// assigns it.
        /// </summary>
        public const int _nDefaultPTZPointTime = 15;
        /// <summary>
        /// These strings must equal the names of the properties they notify for; renaming
        /// PTZPointIndex or PTZPointName without updating them would leave bindings stale.
        /// </summary>
        public const string _sIndexName = "PTZPointIndex";
        public const string _sValueName = "PTZPointName";
        private int nPTZPointIndex { get; set; }
        public int PTZPointIndex
        {
            set
            {
                nPTZPointIndex = value;
                // Raises the notice on every assignment, even when the value is unchanged.
                OnPropertyChanged(_sIndexName);
            }
            get
            {
                return nPTZPointIndex;
            }
        }
        private int nPTZPointTime { get; set; }
        public int PTZPointTime
        {
            set
            {
                nPTZPointTime = value;
                OnPropertyChanged("PTZPointTime");
            }
            get
            {
                return nPTZPointTime;
            }
        }
        private string sPTZPointName { get; set; }
        public string PTZPointName
        {
            set
            {
                sPTZPointName = value;
                OnPropertyChanged(_sValueName);
            }
            get
            {
                return sPTZPointName;
            }
        }

        //以下两条的是用于输出的PTZ预置点，需要经过格式转化，使用如下
        //1. 对于内存：空格需要读取后替换为“_”
        //2. 对于SDK接口： 需要换为“#”符号

        //内存算法：String.Replace(" ", "_");
        //SDK算法： Replace(" ", "#");

        public string PTZPointNameInSDK { get; set; }
    }

    //以下参数为Ajax验证用到的预定义
    public class JsonPTZAbility
    {
        [JsonProperty("ret")]
        public int ret { set; get; }

        [JsonProperty("pt")]
        public int pt { set; get; }

        [JsonProperty("zoom")]
        public int zoom { set; get; }

        [JsonProperty("focus")]
        public int focus { set; get; }
    }

    public class JsonPTZCmd
    {
        /// <summary>
        /// Channel the command targets, sent under the key "channel" together with the numeric cmd
        /// code.
        /// </summary>
        [JsonProperty("channel")]
        public int channel { set; get; }

        [JsonProperty("cmd")]
        public int cmd { set; get; }

        //Please use "NVR.PTZController.cs"预定义 for cmd.

        //向上 = 19;
        //向下 = 20;
        //向左 = 21;
        //向右 = 22;
        //向左上 = 26;

        //向右上 = 27;
        //向左下 = 28;
        //向右下 = 29;
        //停止 = 18;

        //清除PTZ 的预置点，自动巡航点使用 = 34;
        //调用预置点 = 35;
        //设置预置点 = 36;

        //转回 0 度的方法，传入 
        //人工巡航开始 = 37;
        //人工巡航中止 = 38;
        //自动巡航开始 = 39;
        //自动巡航中止 = 40;
        //加入预置点到自动巡航 序列中 = 41;

        //获取 PTZ预置点信息 = 42;
        //云台功能,水平，垂直，镜头调节 = 43;

        //雨刷启动 = 44;  SD769Camera不支持
        //激光灯开关 = 45; SD769Camera不支持

        //辅助功能 = 46;

        [JsonProperty("name")]
        public string name { set; get; }


    }
}

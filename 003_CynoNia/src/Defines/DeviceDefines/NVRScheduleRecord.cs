/*
 * Holds recording schedule settings in two forms: view-side classes with bool and int members, and
 * JSON reply classes that Newtonsoft.Json fills through their JsonProperty names.
 * NVRScheduleRecordEx adds sync, audio, pre-record and time-lapse values as ints beside the same
 * schedule list.
 */
namespace CynoNia.Defines.DeviceDefines
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class RecordScheculeInfos
    {
        /// <summary>
        /// 通用录像计划设置参数，在4.05.98版本之前
        /// </summary>
        public bool _bIsEnableRecordSchedule { get; set; }
        public bool _bIsFullStrategy { get; set; }
        public bool _bIsAudioRecord { get; set; }
        public bool _bIsMainStream { get; set; }
        public int _nRecordLevel{get;set;}
        public long[] _szRecordScheduleTimeUI;
        /// <summary>
        /// Always allocated with seven entries, while _szRecordScheduleTimeUI stays null until it
        /// is assigned.
        /// </summary>
        public long[] _szRecordScheduleTime = new long[7];
    }
    public class RecordPrerecords
    {
        /// <summary>
        /// 预录参数,官方TOC文档没有
        /// </summary>
        public bool _bIsEnablePreRecord { get; set; }
        public int _nPrerecordSeconds { get; set; }
        public int _nRecordSeconds { get; set; }
    }

  

    public class NVRScheduleRecord 
    {

        [JsonProperty("ret")]
        public int ret { get; set; }

        [JsonProperty("channel")]
        public int channel { get; set; }

        [JsonProperty("isEnable")]
        public int isEnable { get; set; }
        /// <summary>
        /// Matched by its own name; because it starts empty, an absent key yields an empty list,
        /// not null.
        /// </summary>
        public List<long> schedule { get; set; } = new List<long>();
    }

    public class NVRScheduleRecordEx
    {

        [JsonProperty("ret")]
        public int ret { get; set; }

        [JsonProperty("channel")]
        public int channel { get; set; }

        [JsonProperty("sync")]
        public int sync { get; set; }

        [JsonProperty("audio")]
        public int audio { get; set; }

        [JsonProperty("preSec")]
        public int preSec { get; set; }
        [JsonProperty("timeLapseSec")]
        public int timeLapseSec { get; set; }

        public List<long> schedule { get; set; } = new List<long>();
    }
}

/*
 * Data shapes exchanged with NVR and camera devices as JSON through Newtonsoft.Json: storage and
 * disk reports, system time with daylight-saving rules, IP settings, log queries, searched child
 * cameras and upgrade requests. Most classes only carry properties. DeviceSystemTime also has
 * logic: its constructor allocates the four DST start/end pairs, and SyncTimeToTerminal fills the
 * date, time zone and DST fields from the host clock through TimeHelper. IVYNVRChildNode copies a
 * NorvenixNVRChildNode into a different key layout. The constructors and methods with logic pass
 * exceptions to ExceptionHelper.ExceptionParser instead of letting them propagate.
 */
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Security.Policy;

namespace CynoNia.Defines.DeviceDefines
{
    #region Device Storage Info
    public class StorageInfos
    {
        /// <summary>
        /// These two are public fields, unlike the other members here, so code that reflects only
        /// over properties will not see them.
        /// </summary>
        public int previewTime;
        public int diskRewrite;
        public bool bCanFormat { get; set; }
        public int nSequence { get; set; }
        public int nOperateIndex { get; set; } // Operate hard disk index
        /// <summary>
        /// Unsigned 64-bit, matching NVRHardDiskProperty.totalSpace and freeSpace, so values beyond
        /// the int range fit.
        /// </summary>
        public UInt64 nFreeSpace { get; set; }
        public UInt64 nTotalSpace { get; set; }
        /// <summary>
        /// These codes differ from NVRHardDiskProperty.type, which uses 1 for SD and 2 for HD, so
        /// copying one into the other needs a mapping.
        /// </summary>
        public int nType { get; set; } // *介质类型 (0-SD卡介质 1-硬盘设备)
        public string sType { get; set; }
        public string sStatus { get; set; }
        public string sName { get; set; }
        public string sPath { get; set; }
        public string sSpaceInfo { get; set; }
    }

    public class SDCardInfos
    {
        /// <summary>
        /// Unlike StorageInfos, this keeps the space values as strings rather than numbers.
        /// </summary>
        public bool bIsExist { get; set; }
        public string sFreeSpace { get; set; }
        public string sTotalSpace { get; set; }
    }

    public class NorvenixNVR_DevName
    {
        /// <summary>
        /// Represents a body with a single key, {"devName": ...}.
        /// </summary>
        [JsonProperty("devName")] public string devName { get; set; }
    }

    public class NorvenixNVR_DST_VALUE
    {
        /// <summary>
        /// DeviceSystemTime uses s as the start value and e as the end value of each DST rule part,
        /// as SyncTimeToTerminal reads them.
        /// </summary>
        [JsonProperty("s")] public int s { get; set; }
        [JsonProperty("e")] public int e { get; set; }
    }

    public class IVYSystemTime
    {
        [JsonProperty("ret")] public int ret { get; set; }
        [JsonProperty("isDst")] public int isDst { get; set; }     // 是否使能DST: 1-是 0-否
        [JsonProperty("year")] public int year { get; set; } // 年[1970 ~ 2049]
        [JsonProperty("month")] public int month { get; set; } // 月[1 ~ 12]
        [JsonProperty("day")] public int day { get; set; }    // 日[1 ~ 31]
        [JsonProperty("hour")] public int hour { get; set; }  // 时
        [JsonProperty("min")] public int min { get; set; }    // 分
        [JsonProperty("sec")] public int sec { get; set; }    // 秒
        [JsonProperty("timeZone")] public int timeZone { get; set; }
        [JsonProperty("timeSource")] public int timeSource { get; set; }
        [JsonProperty("dateFormat")] public int dateFormat { get; set; }
        [JsonProperty("timeFormat")] public int timeFormat { get; set; }
        [JsonProperty("syncIPCTime")] public int syncIPCTime { get; set; }
        [JsonProperty("ntpServer")] public string ntpServer { get; set; }
        /// <summary>
        /// The key is spelled aheadOftime here but aheadOfTime in DeviceSystemTime, and
        /// serialization writes each key exactly as spelled.
        /// </summary>
        [JsonProperty("aheadOftime")] public int aheadOftime { get; set; }          // DST提前分钟数，以分钟为单位

        // DST 规则
        // s=0为不使用，s=1为按日期设置，s=2为按星期设置，s=3为按照本年度夏令时开始结束天数设置(本次新增)
        // s=1时，m为月份，W为那一周，D为那一天，h为几点。如W=-1为倒数第一周，W=0就是第一周，W=1就是第二周 需要到底是第几周看具体时间
        // s=2时，m为月份，W为第几周，w为星期几，h为几点。 如果参数有W>DeviceMaxWeekCounts，那么会执行最后一周的操作，如果不足DeviceMaxWeekCounts则按实际周数来计算
        // s=3时，m为1月1日的偏移天数，W为1年夏令时的开始偏移天数，D为1年夏令时结束的偏移天数，h为几点
        [JsonProperty("hasStartDST")]
        public int hasStartDST { get; set; }    // 是否开始DST: 1-是 0-否

        /// <summary>
        /// These are the start-side counterparts of the dstEnd* fields below: month, which
        /// occurrence, which weekday, and hour.
        /// </summary>
        [JsonProperty("dstStartMonth")]
        public int dstStartMonth { get; set; }

        [JsonProperty("dstStartWhichOne")]
        public int dstStartWhichOne { get; set; }

        [JsonProperty("dstStartWhichWeek")]
        public int dstStartWhichWeek { get; set; }

        [JsonProperty("dstStartHour")]
        public int dstStartHour { get; set; }

        [JsonProperty("dstEndMonth")]
        public int dstEndMonth { get; set; } // 月份

        [JsonProperty("dstEndWhichOne")]
        public int dstEndWhichOne { get; set; }  // 第几个

        [JsonProperty("dstEndWhichWeek")]
        public int dstEndWhichWeek { get; set; }  // 星期几

        [JsonProperty("dstEndHour")]
        public int dstEndHour { get; set; } // 几点
    }

    /// <summary>
    /// Holds the same time fields as IVYSystemTime, but the DST rule travels as four start/end
    /// pairs (dst_month, dst_week, dst_day, dst_hour) instead of flat dstStart/dstEnd fields.
    /// </summary>
    public class DeviceSystemTime
    {
        [JsonProperty("ret")] public int ret { get; set; } = 0;
        /// <summary>
        /// The initializer gives 0, but the constructor body runs after the initializers and sets
        /// 1. Any instance made with new, including one built by Newtonsoft through the
        /// parameterless constructor, therefore starts at 1 unless the JSON overrides it.
        /// </summary>
        [JsonProperty("standardization")] public int standardization { get; set; } = 0;

        /// <summary>
        /// SyncTimeToTerminal reads this value before resetting it.
        /// </summary>
        [JsonProperty("isDst")] public int isDst { get; set; } = 0;            // 是否使能DST: 1-是 0-否
        [JsonProperty("year")] public int year { get; set; }                   // 年[1970 ~ 2049]
        [JsonProperty("month")] public int month { get; set; }                 // 月[1 ~ 12]
        [JsonProperty("day")] public int day { get; set; }                     // 日[1 ~ 31]
        [JsonProperty("hour")] public int hour { get; set; } = 0;              // 时
        [JsonProperty("min")] public int min { get; set; } = 0;                // 分
        [JsonProperty("sec")] public int sec { get; set; } = 0;                // 秒
        [JsonProperty("timeZone")] public int timeZone { get; set; } = 0;
        [JsonProperty("timeSource")] public int timeSource { get; set; } = 0;
        [JsonProperty("dateFormat")] public int dateFormat { get; set; }
        [JsonProperty("timeFormat")] public int timeFormat { get; set; }
        [JsonProperty("syncIPCTime")] public int syncIPCTime { get; set; }
        [JsonProperty("ntpServer")] public string ntpServer { get; set; }
        [JsonProperty("aheadOfTime")] public int aheadOfTime { get; set; }

        /// <summary>
        /// SyncTimeToTerminal dereferences all four pairs when bIsSyncTimeByUserClick is true. If
        /// anything may have set them to null, such as a JSON null, call CheckInitDstMemory first.
        /// </summary>
        [JsonProperty("dst_month")] public NorvenixNVR_DST_VALUE dst_month { get; set; }
        [JsonProperty("dst_week")] public NorvenixNVR_DST_VALUE dst_week { get; set; }
        [JsonProperty("dst_day")] public NorvenixNVR_DST_VALUE dst_day { get; set; }
        [JsonProperty("dst_hour")] public NorvenixNVR_DST_VALUE dst_hour { get; set; }

        /// <summary>
        /// Allocates the DST pairs up front, so a freshly built object can be synced or serialized
        /// without null pairs.
        /// </summary>
        public DeviceSystemTime()
        {
            try
            {
                standardization = 1;
                CheckInitDstMemory();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// The date and time fields come from DateTime.UtcNow, and timeZone comes from the negated
        /// base offset. isDst and aheadOfTime come from CalcDSTAheadOfTime, timeSource is set to 1
        /// and ntpServer is emptied. The DST rule pairs are recomputed only when
        /// bIsSyncTimeByUserClick is true.
        /// </summary>
        public void SyncTimeToTerminal(int nIsDevNeedCalcDSTOffset, bool bIsSyncTimeByUserClick, bool bLastDSTIsDisable)
        {
            try
            {
                System.DateTime dtSystemTime = DateTime.UtcNow;

                // This call must come before the reset below, because it receives the current
                // isDst == 1 value that the next line overwrites.
                CynoNia.Model.WinApi.TimeHelper.GetDeviceTime(isDst == 1, bLastDSTIsDisable, nIsDevNeedCalcDSTOffset, out dtSystemTime);

                // After this reset, DST is reported only when CalcDSTAheadOfTime yields a positive
                // value. Zero or a negative value leaves isDst at 0 and aheadOfTime at 0.
                isDst = 0;
                aheadOfTime = 0;

                // year through sec are therefore UTC values, and the local offset is carried only
                // by timeZone.
                var dtSystemUtcTime = DateTime.UtcNow;
                // For example, a base offset of +08:00 gives TotalSeconds 28800, so timeZone is
                // -28800. An offset of -05:00 gives timeZone 18000.
                this.timeZone = (int)(-1 * Model.WinApi.TimeHelper.GetDevBaseUtcOffsetTimeSpan().TotalSeconds);

                // calc last DSTAheadOfTime
                int _nDstAheadOfTime;

                CynoNia.Model.WinApi.TimeHelper.CalcDSTAheadOfTime(out _nDstAheadOfTime);
                // For example, a result of 60 gives isDst = 1 and aheadOfTime = 60.
                if (_nDstAheadOfTime > 0)
                {
                    isDst = 1;
                    aheadOfTime = _nDstAheadOfTime;
                }

                this.year = dtSystemUtcTime.Year;
                this.month = dtSystemUtcTime.Month;
                this.day = dtSystemUtcTime.Day;
                this.hour = dtSystemUtcTime.Hour;
                this.min = dtSystemUtcTime.Minute;
                this.sec = dtSystemUtcTime.Second;
                // Both values are set on every sync and replace whatever the device had reported.
                this.timeSource = 1;
                this.ntpServer = "";

                if (bIsSyncTimeByUserClick)
                {
                    // The pair values are copied into locals because C# cannot pass properties by
                    // ref. All eight are written back after the call.
                    int nStartM = dst_month.s;
                    int nEndM = dst_month.e;

                    int nStartW = dst_week.s;
                    int nEndW = dst_week.e;
                    int nStartD = dst_day.s;
                    int nEndD = dst_day.e;
                    int nStartH = dst_hour.s;
                    int nEndH = dst_hour.e;

                    // This call may change any of the eight values, so every one is stored back
                    // into its pair below.
                    Model.WinApi.TimeHelper.CalcDstStartNEndRules(ref nStartM, ref nEndM, ref nStartW, ref nEndW,
                        ref nStartD, ref nEndD, ref nStartH, ref nEndH);

                    dst_month.s = nStartM;
                    dst_month.e = nEndM;
                    dst_week.s = nStartW;
                    dst_week.e = nEndW;
                    dst_day.s = nStartD;
                    dst_day.e = nEndD;
                    dst_hour.s = nStartH;
                    dst_hour.e = nEndH;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Allocates only the pairs that are null, so values already present, such as those from
        /// deserialization, are kept. Calling it again changes nothing.
        /// </summary>
        public void CheckInitDstMemory()
        {
            try
            {
                if (dst_month == null)
                {
                    dst_month = new NorvenixNVR_DST_VALUE();
                }
                if (dst_day == null)
                {
                    dst_day = new NorvenixNVR_DST_VALUE();
                }
                if (dst_week == null)
                {
                    dst_week = new NorvenixNVR_DST_VALUE();
                }
                if (dst_hour == null)
                {
                    dst_hour = new NorvenixNVR_DST_VALUE();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
    #endregion

    /// <summary>
    /// Addresses are kept as strings, while ports and the dhcp and upnp settings are integers.
    /// </summary>
    public class DevIPSetParams
    {
        [JsonProperty("ret")] public int ret { get; set; }
        [JsonProperty("dhcp")] public int dhcp { get; set; }
        [JsonProperty("netType")] public string netType { get; set; }
        [JsonProperty("ip")] public string ip { get; set; }
        [JsonProperty("mask")] public string mask { get; set; }
        [JsonProperty("gate")] public string gate { get; set; }
        [JsonProperty("dns1")] public string dns1 { get; set; }
        [JsonProperty("dns2")] public string dns2 { get; set; }
        [JsonProperty("httpPort")] public int httpPort { get; set; }
        [JsonProperty("httpsPort")] public int httpsPort { get; set; }
        [JsonProperty("upnp")] public int upnp { get; set; }
    }

    public class NVRHardDiskProperty
    {
        [JsonProperty("totalSpace")] public UInt64 totalSpace { get; set; }
        [JsonProperty("freeSpace")] public UInt64 freeSpace { get; set; }
        /// <summary>
        /// This is an int here, while StorageInfos holds the same fact as the bool bCanFormat.
        /// </summary>
        [JsonProperty("canFormat")] public int canFormat { get; set; }
        [JsonProperty("type")] public int type { get; set; } // 1 == SD, 2 == HD
        [JsonProperty("status")] public int status { get; set; }
        [JsonProperty("index")] public int index { get; set; }
    }

    public class NVRHardDiskInfos
    {
        [JsonProperty("previewTime")] public int previewTime { get; set; }
        [JsonProperty("diskRewrite")] public int diskRewrite { get; set; }
        /// <summary>
        /// There is no JsonProperty, so the key is the property name, info. The empty initial list
        /// means a reply without the key yields an empty list, not null. By default Newtonsoft also
        /// adds deserialized items to this existing list.
        /// </summary>
        public List<NVRHardDiskProperty> info { get; set;} = new List<NVRHardDiskProperty>();
    }
    
    public class NVRFormatDisk
    {
        /// <summary>
        /// diskId and type are serialized under these keys; type presumably follows the disk type
        /// codes of NVRHardDiskProperty.
        /// </summary>
        [JsonProperty("diskId")] public int diskId { get; set; }
        [JsonProperty("type")] public int type { get; set; }
    }

    #region 日志
    public class NVRLogReqParams
    {
        [JsonProperty("page")] public int page { get; set; }
        [JsonProperty("count")] public int count { get; set; }
        [JsonProperty("logType")] public int logType { get; set; }
        [JsonProperty("channel")] public int channel { get; set; }
        /// <summary>
        /// Declared as long, so values beyond the int range fit.
        /// </summary>
        [JsonProperty("startTime")] public long startTime { get; set; }
        [JsonProperty("endTime")] public long endTime { get; set; }
    }

    public class NVRLogInfos
    {
        [JsonProperty("totalCount")] public int totalCount { get; set; }
        /// <summary>
        /// Each entry is one raw log line as text. The list starts empty, so it is never null after
        /// construction.
        /// </summary>
        public List<string> log { get; set; } = new List<string>();
    }
    #endregion

    //! NORVENIX NVR Define start
    #region NORVENIX NVR
    public class NorvenixNVRChildNode
    {
        [JsonProperty("protocol")] public int protocol { get; set; } = 0; // 协议  0 == FSJ // 1 == ONVIF
        [JsonProperty("httpPort")] public int httpPort  { get; set; }= 0; // 设备 http port
        /// <summary>
        /// isOnLine and isOnline are separate properties for two key spellings. Deserialization
        /// fills whichever keys the JSON contains, and serialization writes both.
        /// </summary>
        [JsonProperty("isOnLine")] public int isOnLine  { get; set; }= 0; //是否在线: 0-不在线 1-在线
        [JsonProperty("isOnline")] public int isOnline { get; set; } = 0; //是否在线: 0-不在线 1-在线
        [JsonProperty("ip")] public string ip  { get; set; }
        [JsonProperty("mediaPort")] public int mediaPort  { get; set; }= 0;
        [JsonProperty("mac")] public string mac  { get; set; }
        /// <summary>
        /// mac and macAddr are likewise separate keys, and IVYNVRChildNode copies only mac.
        /// </summary>
        [JsonProperty("macAddr")] public string macAddr { get; set; }
        [JsonProperty("xAddr")] public string xAddr  { get; set; }
        [JsonProperty("devName")] public string devName  { get; set; }
        [JsonProperty("productType")] public int productType  { get; set; }= 0;
        [JsonProperty("channel")] public int channel  { get; set; }= 0;
        /// <summary>
        /// usr and pwd are copied into IVYNVRChildNode as usrName and usrPwd.
        /// </summary>
        [JsonProperty("usr")] public string usr  { get; set; } //设备用户名
        [JsonProperty("pwd")] public string pwd  { get; set; } //设备密码
    }

    public class IVYNVRChildNode
    {
        [JsonProperty("protocol")] public int protocol { get; set; }
        [JsonProperty("httpPort")] public int httpPort { get; set; }
        [JsonProperty("IP")] public string IP { get; set; }
        [JsonProperty("mediaPort")] public int mediaPort { get; set; }
        [JsonProperty("mac")] public string mac { get; set; }
        [JsonProperty("xAddr")] public string xAddr { get; set; }
        [JsonProperty("devName")] public string devName { get; set; }
        [JsonProperty("productType")] public int productType { get; set; }
        [JsonProperty("channel")] public int channel { get; set; }
        [JsonProperty("usrName")] public string usrName { get; set; }
        [JsonProperty("usrPwd")] public string usrPwd { get; set; }

        /// <summary>
        /// Copies field by field; objIPCNode itself is never reassigned. If objIPCNode is null, the
        /// first access throws, the exception goes to ExceptionParser, and every field keeps its
        /// default.
        /// </summary>
        public IVYNVRChildNode(ref NorvenixNVRChildNode objIPCNode)
        {
            try
            {
                this.protocol = objIPCNode.protocol;
                // A zero port is replaced with 88. For example, 0 becomes 88, while 8080 stays
                // 8080.
                this.httpPort = objIPCNode.httpPort == 0 ? 88 : objIPCNode.httpPort;
                this.IP = objIPCNode.ip;
                this.mediaPort = objIPCNode.mediaPort;
                this.mac = objIPCNode.mac;
                this.xAddr = objIPCNode.xAddr;
                this.devName = objIPCNode.devName;
                this.productType = objIPCNode.productType;
                this.channel = objIPCNode.channel;
                this.usrName = objIPCNode.usr;
                this.usrPwd = objIPCNode.pwd;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,in ex, true);
            }
        }
    }

    public class NVRSearchedIPCList
    {
        /// <summary>
        /// Starts empty, so callers can add or iterate without a null check.
        /// </summary>
        public List<NorvenixNVRChildNode> list {get;set;} = new List<NorvenixNVRChildNode>();
    }
    #endregion
    //! NORVENIX NVR Define end



    public class IVYUpgradeInfos
    {
        /// <summary>
        /// None of these has an initializer, so url is null and type and bitCh are 0 until set.
        /// </summary>
        [JsonProperty("url")] public string url { get; set; }
        [JsonProperty("type")] public int type { get; set; }
        [JsonProperty("bitCh")] public int bitCh { get; set; }
    }


    

}

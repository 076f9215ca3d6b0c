using System;
using System.Collections.Generic;

using CynoNia.Model.Wins;
using Newtonsoft.Json;

namespace CynoNia.Defines.DeviceDefines
{
    /// <summary>
    /// IVY 在线新版本信息
    /// </summary>
    public class IVYOnlineUpgradeCloudInfo
    {
        /// <summary>
        /// 版本ID
        /// </summary>
        [JsonProperty("id")]
        public int id { get; set; }

        /// <summary>
        /// 版本类型
        /// </summary>
        [JsonProperty("type")]
        public int type { get; set; }

        /// <summary>
        /// 是否需要提醒
        /// </summary>
        [JsonProperty("remind")]
        public int remind { get; set; }

        /// <summary>
        /// 是否静默升级
        /// </summary>
        [JsonProperty("silent")]
        public int silent { get; set; }

        /// <summary>
        /// 最新版本
        /// </summary>
        [JsonProperty("newest")]
        public bool newest { get; set; }

        /// <summary>
        /// 临时版本
        /// </summary>
        [JsonProperty("interim")]
        public bool interim { get; set; }

        /// <summary>
        /// 版本是否激活
        /// </summary>
        [JsonProperty("active")]
        public bool active { get; set; }

        /// <summary>
        /// 版本是否提醒
        /// </summary>
        [JsonProperty("remindActive")]
        public bool remindActive { get; set; }

        /// <summary>
        /// 版本第一级目录
        /// </summary>
        [JsonProperty("version1")]
        public string version1 { get; set; }

        /// <summary>
        /// 版本第二级目录
        /// </summary>
        [JsonProperty("version2")]
        public string version2 { get; set; }

        /// <summary>
        /// 版本第三级目录
        /// </summary>
        [JsonProperty("version3")]
        public string version3 { get; set; }

        /// <summary>
        /// 版本第四级目录
        /// </summary>
        [JsonProperty("version4")]
        public string version4 { get; set; }

        /// <summary>
        /// 版本升级描述
        /// </summary>
        [JsonProperty("desc")]
        public object desc { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("name")]
        public string name { get; set; }

        /// <summary>
        /// 服务器下载路径
        /// </summary>
        [JsonProperty("downloadUri")]
        public string downloadUri { get; set; }

        /// <summary>
        /// 服务器备份下载路径
        /// </summary>
        [JsonProperty("backupUri")]
        public string backupUri { get; set; }
    }

    /// <summary>
    /// 获取高级人体检测时间计划表
    /// </summary>
    public class RadarHumanTrackScheduleConfig
    {
        /// <summary>
        /// 成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 高级人体检测 配置的时间计划表，共24小时，每小时三项【下标0：移动侦测配置（1比特:报警否）、 下标1：智能跟踪配置（1比特:报警否）、下标2：彩色告警配置（1比特:报警否）、下标3：闪光灯配置（1比特:报警否）】
        /// </summary>
        public List<long> schedule { get; set; } = new List<long>();
    }

    /// <summary>
    /// 获取雷达人体检测配置
    /// </summary>
    public class RadarDetectConfig
    {
        /// <summary>
        /// 返回码，成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 雷达全局开关 0：关闭 1：开启
        /// </summary>
        [JsonProperty("enable")]
        public int enable { get; set; }

        /// <summary>
        /// 左边界,单位：cm
        /// </summary>
        [JsonProperty("left")]
        public int left { get; set; }

        /// <summary>
        /// 右边界,单位：cm
        /// </summary>
        [JsonProperty("right")]
        public int right { get; set; }
    }

    /// <summary>
    /// 获取雷达人体跟踪灵敏度
    /// </summary>
    public class RadarSensitiveConfig
    {
        /// <summary>
        /// 返回码，成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 雷达全局灵敏度，0: 灵敏度低，1：灵敏度高
        /// </summary>
        [JsonProperty("sensitive")]
        public int sensitive { get; set; }
    }

    /// <summary>
    /// 低功耗第三方设备，MAC配置
    /// </summary>
    public class LowPowerDevThirdMac
    {
        /// <summary>
        /// 返回码，成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 通道号,200-209,代表第1-10个低功耗设备的接入x号通道
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// MAC地址
        /// </summary>
        [JsonProperty("macAddr")]
        public string macAddr { get; set; }

        /// <summary>
        /// 客户端抓图时才有值表示抓图刷新的时间
        /// </summary>
        [JsonProperty("captureInterval")]
        public int captureInterval { get; set; }
    }

    /// <summary>
    /// 告警音量配置信息
    /// </summary>
    public class AlarmVolumeConfig
    {
        /// <summary>
        /// 成功-0 失败-小于0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 告警音量配置值
        ///<para>volumeConfig的所有可能值为0,1,2,3,对应【低，中,高，爆音】</para>
        /// </summary>
        [JsonProperty("volume")]
        public int volume { get; set; }
    }

    /// <summary>
    /// PIR配置搜集音量配置信息
    /// </summary>
    public class PIRAlarmTimeConfig
    {
        /// <summary>
        /// 成功-0 失败-小于0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 通道号
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// 是否使能前录像
        /// </summary>
        [JsonProperty("isEnablePreRecord")]
        public int isEnablePreRecord { get; set; }

        /// <summary>
        /// 前录像时间配置，单位为秒
        ///<para>10,20,30, isEnablePreRecord時有效</para>
        /// </summary>
        [JsonProperty("preRecordSecs")]
        public int preRecordSecs { get; set; }

        /// <summary>
        /// 录像持续时间配置，单位为秒
        ///<para>recordTimeSecs的所有可能值为5,10,20,30,60秒</para>
        /// </summary>
        [JsonProperty("recordSecs")]
        public int recordSecs { get; set; }
    }

    /// <summary>
    ///  PIR配置搜集
    /// </summary>
    public class PIRAlarmConfig
    {
        /// <summary>
        /// 成功-0 失败-小于0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 通道号
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// PIR警报是否打开
        ///<para>0-禁用/1-启用</para>
        /// </summary>
        [JsonProperty("isPirEnable")]
        public int isPirEnable { get; set; }

        /// <summary>
        /// 0--高 1--中、 2--低
        /// </summary>
        [JsonProperty("sensitivity")]
        public int sensitivity { get; set; }

        /// <summary>
        /// 是否启用人类警报过滤
        ///<para>0-禁用/1-启用</para>
        /// </summary>
        [JsonProperty("isHumanFilter")]
        public int isHumanFilter { get; set; }
        
        /// <summary>
        ///<para>0-disable/1-enable</para>
        /// </summary>
        [JsonProperty("isCarFilter")]
        public int isCarFilter { get; set; }

        /// <summary>
        /// 是否启用的运动检测
        ///<para>0-禁用/1-启用</para>
        /// </summary>
        [JsonProperty("isLingerDetetctEnable")]
        public int isLingerDetetctEnable { get; set; }

        /// <summary>
        /// 徘徊持续时间配置，单位为秒
        ///<para>徘徊检测使能關閉时，無意义</para>
        /// </summary>
        [JsonProperty("lingerTime")]
        public int lingerTime { get; set; }
    }

    /// <summary>
    ///  检测相关联的基本参数
    /// </summary>
    public class DetectionRelatedParam
    {
        /// <summary>
        /// 移动侦测开关况[True： 是，打开状态；False： 再或者，关闭]
        /// </summary>
        public bool _bIsEnableMotionDetect;

        /// <summary>
        /// 声音侦测开关况[True： 是，打开状态；False： 再或者，关闭]
        /// </summary>
        public bool _bIsEnableSoundDetect;

        /// <summary>
        /// 输入IO联动LED灯报警侦测开关情况[True： 是，打开状态；False： 再或者，关闭]
        /// </summary>
        public bool _bIsEnableIODetect;

        /// <summary>
        /// 是否打开IO接口比对成功开启报警等
        /// </summary>
        public bool _bIsMoveAlarmEnable;

        /// <summary>
        /// 是否打开PIR传感器比对成功开启报警等
        /// </summary>
        public bool _bIsPirAlarmEnable;

        /// <summary>
        /// 是否打开打开车辆侦测比车成功开启报警等
        /// </summary>
        public bool _bIsCarDetectEnable;

        /// <summary>
        /// 是否打开宠物侦测比对成功开启报警等功能
        /// </summary>
        public bool _bIsPetDetectEnable;

        /// <summary>
        /// /是否打开警示音侦测比对成功开启报警等功能
        /// </summary>
        public bool _bIsSirLinkageEnable;

        /// <summary>
        /// 是否打开人体侦测比对成功开启报警等功能
        /// </summary>
        public bool _bIsHumanDetectActive;

        /// <summary>
        /// 是否打开人体侦测智能追踪比对成功开启报警等功能
        /// </summary>
        public bool _bIsHumanSmartTrack;

        /// <summary>
        /// 是否开启红蓝灯报警功能
        /// </summary>
        public bool _bRedBlueLightsFlashingAlarmEnable;

        /// <summary>
        /// 是否打人体侦测绘制红色边框功能
        /// </summary>
        public bool _bIsDrawBox;

        /// <summary>
        /// IPC设备蜂鸣器是否有打开，而不是喇叭
        /// </summary>
        public bool _bIPCBuzzer;

        /// <summary>
        /// 侦测录像的录像时间，单位【分钟】
        /// </summary>
        public int _recordTime;

        /// <summary>
        /// 移动侦测相关的报警规则[
        /// <para>0 触发侦测后只抓拍,

        /// 1 触发侦测后抓拍和开始录像,

        /// 2 触发侦测后抓拍,录像10秒钟后关闭,

        /// 3 触发侦测后抓拍,录像20秒钟后关闭,

        /// 4 触发侦测后抓拍,录像30秒钟后关闭,

        /// 5 触发侦测后抓拍,录像60秒钟后关闭]</para>
        /// </summary>
        public int _nDetectLinkage;

        /// <summary>
        /// 侦测的敏感系数高、中、低值，默认为中
        /// </summary>
        public int _nSenstivity;

        /// <summary>
        /// 侦测的敏感系数高、中、低值【红蓝灯的】，默认为中
        /// </summary>
        public int _nBlueRedLightSenstivity;

        /// <summary>
        /// 侦测抓拍间隔时间选项
        /// </summary>
        public int _nSnapInterval;

        /// <summary>
        /// 侦测触发间隔时间
        /// </summary>
        public int _nTriggerInterval;

        /// <summary>
        /// 侦测的时间计划表，共7天*24小时，每小时两项【下标0：移动侦测配置（1比特： 录像、 1比特： 拍照）、 下标1：蜂鸣器配置（1比特):报警、 1比特： 无】
        /// </summary>
        public long[] _szDetectScheduleTime = new long[7], _szDetectScheduleTimeUI;

        /// <summary>
        /// 警示音告警计划任务
        /// </summary>
        public long[] _szCameraSoundScheduleTimeUI;

        /// <summary>
        /// 红蓝灯闪烁告警计划任务
        /// </summary>
        public long[] _szBlueRedScheduleTimeUI;
    }

    /// <summary>
    /// IPC扩展报警回调配置
    /// </summary>
    public class AlarmLinkageUrls
    {
        /// <summary>
        /// 返回码，成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 是否公用一个报警联动URL配置（1：是0：不是)
        /// </summary>
        [JsonProperty("isOneUrlMode")]
        public int isOneUrlMode { get; set; }

        /// <summary>
        /// 报警URL (isOneUrlMode为1时)
        /// </summary>
        [JsonProperty("alarmUrl")]
        public string alarmUrl { get; set; }

        /// <summary>
        /// 移动侦测报警URL (isOneUrlMode为0时)
        /// </summary>
        [JsonProperty("mdLinkUrl")]
        public string mdLinkUrl { get; set; }

        /// <summary>
        /// 声音侦测报警URL（ (isOneUrlMode为0时)
        /// </summary>
        [JsonProperty("sdLinkUrl")]
        public string sdLinkUrl { get; set; }

        /// <summary>
        /// 人体侦测报警URL（ (isOneUrlMode为0时)
        /// </summary>
        [JsonProperty("humanLinkUrl")]
        public string humanLinkUrl { get; set; }

        /// <summary>
        /// 黑屏侦测报警URL（ (isOneUrlMode为0时)
        /// </summary>
        [JsonProperty("bkLinkUrl")]
        public string bkLinkUrl { get; set; }

        /// <summary>
        /// 人脸侦测报警URL（ (isOneUrlMode为0时)
        /// </summary>
        [JsonProperty("faceLinkUrl")]
        public string faceLinkUrl { get; set; }

        /// <summary>
        /// 车辆侦测报警URL（ (isOneUrlMode为0时)
        /// </summary>
        [JsonProperty("carLinkUrl")]
        public string carLinkUrl { get; set; }

        /// <summary>
        /// 宠物侦测报警URL（ (isOneUrlMode为0时)
        /// </summary>
        [JsonProperty("petLinkUrl")]
        public string petLinkUrl { get; set; }
    }

    /// <summary>
    /// 设备报警推送配置
    /// </summary>
    public class AlarmPushConfig
    {
        /// <summary>
        /// 返回码，成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 对讲模式可调配置，IPC发送对讲模式状态，"APP推送报警间隔配置，单位：秒 JSON键：“interval 取值范围：5,30,120"
        /// </summary>
        [JsonProperty("interval")]
        public int interval { get; set; }
    }

    /// <summary>
    /// IPC扩展报警回调配置（此结构为兼容老包处理）
    /// </summary>
    public class AlarmLinkageUrlsOldVer
    {
        /// <summary>
        /// 报警URL
        /// </summary>
        [JsonProperty("alarmUrl")]
        public string alarmUrl { get; set; }
    }

    /// <summary>
    /// 设备侦测区域风格
    /// </summary>
    public class DevDetectAreaStyle
    {
        /// <summary>
        /// 支持新的支持大画面-人体侦测，显示方式为8*6
        /// </summary>
        public bool _bIsNewIVYHumanDetectMode;

        /// <summary>
        /// 设备是否遵循新人体侦测模式
        /// </summary>
        public bool _bIsHumanDetectEnable;

        /// <summary>
        /// 此属性是否有绑定数据
        /// </summary>
        public string _sDetectionAreaUsedInUI { get; set; }

        /// <summary>
        /// 此属性是否有绑定数据，绑定移动侦测区域数据
        /// </summary>
        public string _sMotionDetectArea { get; set; }

        /// <summary>
        /// 此属性是否有绑定数据，绑定蓝红灯报警区域数据
        /// </summary>
        public string _sBlueRedLightArea { get; set; }
        
        /// <summary>
        /// 此属性是否有绑定数据，绑定红蓝灯报警区域数据
        /// </summary>
        public string _sIVYNewHumanDetectArea { get; set; }

        /// <summary>
        /// 此属性是否有绑定数据，检测类型类型
        /// </summary>
        public DevDetectionType _nDevDetectionType { get; set; }

        /// <summary>
        /// 此属性是否有绑定数据 
        ///<para>2020.12.11以后使用新版本分块检测配置的方式，但不代表具体块是几*几</para>
        /// </summary>
        public int _nFreeBlockNum { get; set; }

        /// <summary>
        /// 此属性是否有绑定数据，移动侦测相关的，检测区域行数
        /// </summary>
        public int _nMotionDetectRowNum { get; set; }

        /// <summary>
        /// 此属性是否有绑定数据 
        ///<para>移动侦测相关的，检测区域列数</para>
        /// </summary>
        public int _nMotionDetectColumnNum { get; set; }
        
        /// <summary>
        /// 此属性是否有绑定数据，大画面-人体侦测，包括红蓝灯报警的
        ///<para>检测区域行数</para>
        /// </summary>
        public int _nNewIVYHumanDetectRowNum { get; set; }
        
        /// <summary>
        /// 此属性是否有绑定数据，大画面-人体侦测，包括红蓝灯报警的
        ///<para>检测区域列数</para>
        /// </summary>
        public int _nNewIVYHumanDetectColumnNum { get; set; }

        /// <summary>
        /// 根据支持情况返回对应的行列数
        /// </summary>
        public void GetRowColumnNum(out int nRowNum, out int nColumnNum)
        {
            // Both outputs are zeroed before anything else, so a caller always gets defined
            // values, and 0 by 0 is what it sees if the selection below does not complete.
            nRowNum = 0;
            nColumnNum = 0;
            try
            {
                // The larger human-detection grid is chosen only when the device has human
                // detection enabled and also supports the new mode. If either flag is false the
                // motion-detection grid is used; for example, human detection on with the new mode
                // off still gives the motion row and column counts.
                bool bIsNewIVYHumanDetect = _bIsHumanDetectEnable && _bIsNewIVYHumanDetectMode;
                // Rows and columns are taken from the same branch, so the returned pair never
                // mixes a human-detection row count with a motion-detection column count.
                nRowNum = bIsNewIVYHumanDetect ? _nNewIVYHumanDetectRowNum : _nMotionDetectRowNum;
                nColumnNum = bIsNewIVYHumanDetect ? _nNewIVYHumanDetectColumnNum : _nMotionDetectColumnNum;
            }
            catch (Exception ex)
            {
                // Any exception is handed to ExceptionHelper rather than thrown from here; the out
                // values then keep whatever was assigned before it.
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }

    /// <summary>
    /// 抓拍人脸参数配置
    /// </summary>
    public class OMLFaceParams
    {
        /// <summary>
        /// 返回码，成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 导出配置: 0-关闭，1-开启
        /// </summary>
        [JsonProperty("isEnable")]
        public int isEnable { get; set; }

        /// <summary>
        /// 人脸跟踪配置 0-关闭，1-开启
        /// </summary>
        [JsonProperty("isTrackEnable")]
        public int isTrackEnable { get; set; }

        /// <summary>
        /// 人脸侦测联动录像标志 0-关闭，1-开启
        /// </summary>
        [JsonProperty("linkage")]
        public int linkage { get; set; }

        /// <summary>
        /// 触发间隔时间
        /// <para>30S、1min、3min</para>
        /// </summary>
        [JsonProperty("snapInterval")]
        public int snapInterval { get; set; }

        /// <summary>
        /// 触发灵敏度
        /// <para>数值0-3分别表示maxmum low, normal, high, minimum（由高到低）</para>
        /// </summary>
        [JsonProperty("sensitivity")]
        public int sensitivity { get; set; }

        /// <summary>
        /// 抓拍间隔时间，单位：秒
        /// <para>2s、 4s 、6s 、 8s 、10s</para>
        /// </summary>
        [JsonProperty("triggerInterval")]
        public int triggerInterval { get; set; }
    }

    /// <summary>
    /// JALVIREX IPC20220706新版本固件自由化分块矩阵侦测区域
    /// </summary>
    public class JalvirexFreeBlockMDetectArea
    {
        /// <summary>
        /// 0-100范围，顶部区域X坐标
        /// </summary>
        [JsonProperty("x")]
        public int x { get; set; }

        /// <summary>
        /// 0-100范围，顶部区域Y坐标
        /// </summary>
        [JsonProperty("y")]
        public int y { get; set; }

        /// <summary>
        /// 侦测宽度百分比,0-100范围
        /// </summary>
        [JsonProperty("width")]
        public int width { get; set; }

        /// <summary>
        /// 侦测高度百分比,0-100范围
        /// </summary>
        [JsonProperty("height")]
        public int height { get; set; }

        /// <summary>
        /// 高：0，中：1，低：2
        /// </summary>
        [JsonProperty("sensitivity")]
        public int sensitivity { get; set; }

        /// <summary>
        /// 0：关闭，1：开启
        /// </summary>
        [JsonProperty("enable")]
        public int enable { get; set; }
    }

    /// <summary>
    /// 自定义检测区域-设置区域
    /// </summary>
    public class X0ToX15ZoneArea
    {
        /// <summary>
        /// 成功-0 失败-小于0
        /// </summary>
        [JsonProperty("result")]
        public int result { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第一个点，参考值:0</para>
        /// </summary>
        [JsonProperty("X0")]
        public int X0 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第一个点，参考值:0</para>
        /// </summary>
        [JsonProperty("Y0")]
        public int Y0 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第二个点</para>
        /// </summary>
        [JsonProperty("X1")]
        public int X1 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第二个点</para>
        /// </summary>
        [JsonProperty("Y1")]
        public int Y1 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第三个点</para>
        /// </summary>
        [JsonProperty("X2")]
        public int X2 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第三个点</para>
        /// </summary>
        [JsonProperty("Y2")]
        public int Y2 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第四个点</para>
        /// </summary>
        [JsonProperty("X3")]
        public int X3 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第四个点</para>
        /// </summary>
        [JsonProperty("Y3")]
        public int Y3 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第五个点</para>
        /// </summary>
        [JsonProperty("X4")]
        public int X4 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第五个点</para>
        /// </summary>
        [JsonProperty("Y4")]
        public int Y4 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第六个点</para>
        /// </summary>
        [JsonProperty("X5")]
        public int X5 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第六个点</para>
        /// </summary>
        [JsonProperty("Y5")]
        public int Y5 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第七个点</para>
        /// </summary>
        [JsonProperty("X6")]
        public int X6 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第七个点</para>
        /// </summary>
        [JsonProperty("Y6")]
        public int Y6 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第八个点</para>
        /// </summary>
        [JsonProperty("X7")]
        public int X7 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第八个点</para>
        /// </summary>
        [JsonProperty("Y7")]
        public int Y7 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第九个点</para>
        /// </summary>
        [JsonProperty("X8")]
        public int X8 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第九个点</para>
        /// </summary>
        [JsonProperty("Y8")]
        public int Y8 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十个点</para>
        /// </summary>
        [JsonProperty("X9")]
        public int X9 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十个点</para>
        /// </summary>
        [JsonProperty("Y9")]
        public int Y9 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十一个点</para>
        /// </summary>
        [JsonProperty("X10")]
        public int X10 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十一个点</para>
        /// </summary>
        [JsonProperty("Y10")]
        public int Y10 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十二个点</para>
        /// </summary>
        [JsonProperty("X11")]
        public int X11 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十二个点</para>
        /// </summary>
        [JsonProperty("Y11")]
        public int Y11 { get; set; }

        /// <summary>
        ///  划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十三个点</para>
        /// </summary>
        [JsonProperty("X12")]
        public int X12 { get; set; }

        /// <summary>
        ///  划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十三个点</para>
        /// </summary>
        [JsonProperty("Y12")]
        public int Y12 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十四个点</para>
        /// </summary>
        [JsonProperty("X13")]
        public int X13 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十四个点</para>
        /// </summary>
        [JsonProperty("Y13")]
        public int Y13 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十五个点</para>
        /// </summary>
        [JsonProperty("X14")]
        public int X14 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十五个点</para>
        /// </summary>
        [JsonProperty("Y14")]
        public int Y14 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十六个点</para>
        /// </summary>
        [JsonProperty("X15")]
        public int X15 { get; set; }

        /// <summary>
        /// 划分区域坐标X0,Y0,....X15,Y15 = [0,1000];[康0,1000]
        /// <para>进出的第十六个点</para>
        /// </summary>
        [JsonProperty("Y15")]
        public int Y15 { get; set; }

        /// <summary>
        /// 重置区域数据
        /// </summary>
        public void Reset()
        {
            // Reset rebuilds a four-corner rectangle from points 0 to 3 and gives every remaining
            // point the same filler value, so the shape after a reset depends only on the first
            // four points.
            try
            {
                // The corners run in order: top-left (0,0), top-right (10000,0), bottom-right
                // (10000,10000), bottom-left (0,10000). Keep this order if the points are read as
                // the outline of a polygon, because swapping two corners would make the edges
                // cross.
                X0 = 0;
                Y0 = 0;
                // Corners use 10000 as the far edge, so a full-frame rectangle spans 0 to 10000 on
                // both axes.
                X1 = 10000;
                Y1 = 0;
                X2 = 10000;
                Y2 = 10000;
                X3 = 0;
                Y3 = 10000;
                // Points 4 through 15 are all set to -1. This value differs from every coordinate
                // the four corners receive, so any code that reads the points can tell these slots
                // apart from real corners.
                X4 = -1;
                Y4 = -1;
                X5 = -1;
                Y5 = -1;
                X6 = -1;
                Y6 = -1;
                X7 = -1;
                Y7 = -1;
                X8 = -1;
                Y8 = -1;
                X9 = -1;
                Y9 = -1;
                X10 = -1;
                Y10 = -1;
                X11 = -1;
                Y11 = -1;
                X12 = -1;
                Y12 = -1;
                X13 = -1;
                Y13 = -1;
                X14 = -1;
                Y14 = -1;
                X15 = -1;
                Y15 = -1;
            }
            catch (Exception ex)
            {
                // Exceptions are passed to ExceptionHelper. If one occurred partway through, some
                // points may already hold their reset values while the rest keep their previous
                // ones.
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }

    /// <summary>
    /// PC模式，音频提醒设置信息体
    /// </summary>
    public class PCAudioAlarmInfos
    {
        /// <summary>
        /// 设备PC音频报警开启，需要次标记位置当前UserID本地登录===>IVYCamManageExe.FunSetDeviceRemoteSnapInfodwib_baseinformation.cs
        /// </summary>
        public bool _bCanSendPCAudioAlarm;

        /// <summary>
        /// PC音频提醒，相关侦测，声音侦测关闭，人体侦测关闭，标示记位
        /// </summary>
        public uint _nOthersPCAudioAlarmFlag;

        /// <summary>
        /// PC音频提醒，侦测声音打开 声音侦测 包括【云台求救、暴力警告等】，人体侦测 
        /// </summary>
        public uint _nDetectionPCAudioAlarmFlag;
    }

    /// <summary>
    /// JALVIREX 有线的4.1内容
    /// </summary>
    public class AudioDetectInfos
    {
        /// <summary>
        /// 成功-0 失败-小于0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 振铃灯声光音频侦测： 0, off ：关闭 1：开启
        /// </summary>
        [JsonProperty("enable")]
        public int enable { get; set; }

        /// <summary>
        /// 联动本地录像：0, off ：关闭 1 开启
        /// </summary>
        [JsonProperty("linkage")]
        public int linkage { get; set; }

        /// <summary>
        /// 触发间隔时间：单位：分钟  1min、 3min
        /// </summary>
        [JsonProperty("snapInterval")]
        public int snapInterval { get; set; }

        /// <summary>
        /// 触发灵敏度：数值0-3 分别表示maxmum low, normal, high, minimum（由高到低）
        /// </summary>
        [JsonProperty("sensitivity")]
        public int sensitivity { get; set; }

        /// <summary>
        /// 触发层间间隔时间：单 位：分钟 
        /// <para>20s、40s 、1min 、2min 、3min 1min：60秒</para> 1时对应20秒
        /// </summary>
        [JsonProperty("triggerInterval")]
        public int triggerInterval { get; set; }
        
        /// <summary>
        /// Serialized under the JSON key "channel", the same key that the other channel-bearing
        /// models in this file use.
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// 设备型号：0-其他；1-S87FH；2-S87FH-2；
        ///<para>S87FH-2支持喇叭打开时间是3分钟，S87FH-2其实是135的开发机</para>
        /// </summary>
        [JsonProperty("model")]
        public int model { get; set; }

        /// <summary>
        /// 总信息32bit：
        ///<para>bit0-bit15位：同mdLinkageSchedule时间内警示灯联动侦测智能；</para>
        ///<para>bit16-bit31位：同mdLinkageSchedule时间内红蓝闪烁报警；</para>
        /// </summary>
        public List<long> schedule { get; set; } = new List<long>();

        /// <summary>
        /// 本参数为48个下标，支持位运算；
        ///<para>低16位数据为移动侦测时间计划表——不可删除，24个小时，不断更新数据；</para>
        ///<para>--0：bit0标记：移动侦测联动本地录像标记；</para>
        ///<para>--1：bit1标记：移动侦测联动抓拍图片标志；</para>
        ///<para>--2：bit2标记：移动侦测IPC设备【蜂鸣器】报警标记；</para>
        ///<para>--3：bit3标记：移动侦测支持红蓝灯闪烁报警标记；</para>
        ///<para>16~31bit位为声音侦测时间计划表——不可删除，24个小时，不断更新数据；</para>
        ///<para>--16：bit16标记：侦测声音联动本地录像标记；</para>
        ///<para>--17：bit17标记：侦测声音联动抓拍图片标志；</para>
        ///<para>--18：bit18标记：声音侦测IPC设备【蜂鸣器】报警标记；</para>
        ///<para>--19：bit19标记：声音侦测支持红蓝灯闪烁报警标记；</para>
        ///<para>在这里（不适用）32~47bit位为红蓝灯闪烁时间计划表——不可删除，24个小时，不断更新数据；</para>
        ///<para>--32：bit32标记：红蓝灯闪烁活动报警时间使能标志；</para>
        /// </summary>
        public List<long> sirenAlarmSchedule { get; set; } = new List<long>();

        /// <summary>
        /// 支持红蓝灯闪烁报警 True开启、False关闭
        /// </summary>
        [JsonProperty("redBlueLightsFlashingAlarmEnable")]
        public int redBlueLightsFlashingAlarmEnable { get; set; }

        /// <summary>
        /// 红蓝灯报警模式0、手机APP音频提示，1、IPC音频自报警提示
        /// </summary>
        [JsonProperty("flashMode")]
        public int flashMode { get; set; }
    }

    /// <summary>
    /// JALVIREX IPC20220706新版本固件自由化分块矩阵侦测信息
    /// </summary>
    public class JalvirexFreeBlockMDetectInfos
    {
        /// <summary>
        /// 成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 移动侦测全局开关 0：关闭 1：开启
        /// </summary>
        [JsonProperty("enable")]
        public int enable { get; set; }

        /// <summary>
        /// 开启联动本地录像、IPC设备蜂鸣器报警（即为手机无APP时通过IPC设备的“嘀嘀声”进行警报）和开启/关闭红蓝专业灯闪烁报警三个按钮ACTION事件 
        ///<para>0 关闭 1：开启</para>
        /// </summary>
        [JsonProperty("linkage")]
        public int linkage { get; set; }

        /// <summary>
        /// 触发间隔：1min、3min
        /// </summary>
        [JsonProperty("snapInterval")]
        public int snapInterval { get; set; }

        /// <summary>
        /// 录像时间参数，单位为分钟，取值范围：1-60
        /// </summary>
        [JsonProperty("recordTime")]
        public int recordTime { get; set; }

        /// <summary>
        /// IPC_513K1连motion设备可能会走IPC设备的alarm喇叭音频提示功能 2023/01/30
        /// </summary>
        [JsonProperty("ipcAlarmSound")]
        public int ipcAlarmSound { get; set; }

        /// <summary>
        /// 触发间隔时间，单位：分钟，可能是20秒、40秒、1分钟、2分钟、3分钟，当前修改1分钟时对应20秒
        /// </summary>
        [JsonProperty("triggerInterval")]
        public int triggerInterval { get; set; }

        /// <summary>
        /// 是否触发IO接口移动侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("moveAlarmEnable")]
        public int moveAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发PIR传感器侦移动物体成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("pirAlarmEnable")]
        public int pirAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发车辆侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("carAlarmEnable")]
        public int carAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发宠物侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("petAlarmEnable")]
        public int petAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发人类物体侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("humanAlarmEnable")]
        public int humanAlarmEnable { get; set; }

        /// <summary>
        /// 通道号 从0开始
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// 设备型号：0-其他；1-S87FH；2-S87FH-2；
        ///<para>S87FH-2支持喇叭打开时间是3分钟</para>
        /// </summary>
        [JsonProperty("model")]
        public int model { get; set; }

        /// <summary>
        /// [targetId=1、targetId=2]  targetId｜（enable＜＜8）0b0000 0010 0000 0000 = 512
        ///<para>BIT0-BIT15侦测强时间计划表（173/成风时），--24*7个数据报警时间计划表1</para>
        /// </summary>
        public List<long> schedule { get; set; } = new List<long>();

        /// <summary>
        /// [targetId=33~34、targetId=49~50]0b0011 0010 0000 0000 = 12800
        ///<para>BIT32-BIT47红蓝闪烁报警计划表—24*7个数据报警时间计划表2</para>
        /// </summary>
        public List<long> sirenAlarmSchedule { get; set; } = new List<long>();

        /// <summary>
        /// [targetId=65-67]0b1000 0010 0000 0000 =33280
        ///<para>BIT48-BIT63IPC设备警报提示音计划表—24*7个数据报警时间计划表3</para>
        /// </summary>
        public List<long> redBlueSchedule { get; set; } = new List<long>();

        /// <summary>
        /// 顶部区域X坐标
        /// </summary>
        public List<JalvirexFreeBlockMDetectArea> area { get; set; } = new List<JalvirexFreeBlockMDetectArea>();

        /// <summary>
        /// 支持红蓝灯闪烁报警 True开启、False关闭
        /// </summary>
        [JsonProperty("redBlueLightsFlashingAlarmEnable")]
        public int redBlueLightsFlashingAlarmEnable { get; set; }

        /// <summary>
        /// 红蓝灯报警模式0、手机APP音频提示，1、IPC音频自报警提示
        /// </summary>
        [JsonProperty("flashMode")]
        public int flashMode { get; set; }
        
        /// <summary>
        /// 侦测区域（区域0高1中2低0b0111 0111 0111 0111 = 30583），8*6 = 48 bits（bit0~bit63）四位为一大块数据且为6*8列数据表
        ///<para>IVY了一个BUG侦测区域相关的废弃或者修正 2022/08/17在线fos不支持</para>
        /// </summary>
        public List<int> redBlueLightsFlashingAlarmArea { get; set; } = new List<int>();
    }
    
    /// <summary>
    /// IVY NVR 用的是6*8列表格配置，2022/05/16
    /// </summary>
    public class IVYNVRMDetectInfos
    {
        /// <summary>
        /// 成功-0 失败-小于0 
        ///<para>获取NVR侦测信息，0-成功，负数失败</para>
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 移动侦测开启 0, off ：关闭 1：开启 
        ///<para>全局开关</para>
        /// </summary>
        [JsonProperty("enable")]
        public int enable { get; set; }

        /// <summary>
        /// 报警联动：0-关闭，1-手机与蜂鸣器，2-手机，3-蜂鸣器
        ///<para>nLink, //报警联动 目前支持五种： 0,不联动录像 1,联动录像和抓图 2,联动录像10s 3,联动录像20s 4,联动录像30s 5,联动录像60s</para>
        /// </summary>
        [JsonProperty("linkage")]
        public int linkage { get; set; }

        /// <summary>
        /// 抓拍间隔：n,1min、3min
        ///<para>触发间隔时间</para>
        /// </summary>
        [JsonProperty("snapInterval")]
        public int snapInterval { get; set; }

        /// <summary>
        /// 触发间隔时间，单位个人猜测是分钟，可能是20秒、40秒、1分钟、2分钟、3分钟，当前修改1分钟时对应20秒
        /// </summary>
        [JsonProperty("triggerInterval")]
        public int triggerInterval { get; set; }
        
        /// <summary>
        /// 0---普通，1---高级
        /// <para>0与1的规则不一样 高级报警类型对应的site与普通报警类型不相同</para>
        /// </summary>
        [JsonProperty("alarmType")]
        public int alarmType { get; set; }

        /// <summary>
        /// 录像时间参数，单位为分钟，取值范围：1-60，建议改为录像时间
        /// </summary>
        [JsonProperty("recordTime")]
        public int recordTime { get; set; }
        
         /// <summary>
        /// 开启IPC设备蜂鸣器报警动作 0、关闭；1、开启
        /// </summary>
        [JsonProperty("ipcAlarmSound")]
        public int ipcAlarmSound { get; set; }

        /// <summary>
        /// IPC设备移动侦测全局开关 0-关闭；1-开启
        /// </summary>
        [JsonProperty("moveAlarmEnable")]
        public int moveAlarmEnable { get; set; }

        /// <summary>
        /// IPC设备PIR侦测全局开关 0-关闭；1-开启
        /// </summary>
        [JsonProperty("pirAlarmEnable")]
        public int pirAlarmEnable { get; set; }

        /// <summary>
        /// IPC设备人形侦测全局开关 0-关闭；1-开启
        /// </summary>
        [JsonProperty("humanAlarmEnable")]
        public int humanAlarmEnable { get; set; }

        /// <summary>
        /// IPC设备车辆侦测全局开关 0-关闭；1-开启
        /// </summary>
        [JsonProperty("carAlarmEnable")]
        public int carAlarmEnable { get; set; }

        /// <summary>
        /// IPC设备宠物侦测全局开关 0-关闭；1-开启
        /// </summary>
        [JsonProperty("petAlarmEnable")]
        public int petAlarmEnable { get; set; }

        /// <summary>
        /// 每个侦测的灵敏度 高：0，中：1，低：2
        ///<para>触发灵敏度</para>
        /// </summary>
        [JsonProperty("sensitivity")]
        public int sensitivity { get; set; }

        /// <summary>
        /// 通道号 从0开始
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// 设备型号：0-其他；1-S87FH；2-S87FH-2；
        ///<para>S87FH-2支持喇叭打开时间是3分钟</para>
        /// </summary>
        [JsonProperty("model")]
        public int model { get; set; }

        /// <summary>
        /// 侦测区域数组的行数,默认是6
        /// </summary>
        [JsonProperty("rowNumber")]
        public int rowNumber { get; set; }

        /// <summary>
        /// 侦测区域数组的列数,默认是8
        /// </summary>
        [JsonProperty("colNumber")]
        public int colNumber { get; set; }
        
        /// <summary>
        /// [targetId=1、targetId=2]  targetId｜（enable＜＜8）0b0000 0010 0000 0000 = 512
        ///<para>BIT0-BIT15侦测强时间计划表（173/成风时），--24*7个数据报警时间计划表1</para>
        /// </summary>
        public List<long> schedule { get; set; } = new List<long>();

        /// <summary>
        /// [targetId=33~34、targetId=49~50]0b0011 0010 0000 0000 = 12800
        ///<para>BIT32-BIT47红蓝闪烁报警计划表—24*7个数据报警时间计划表2</para>
        /// </summary>
        public List<long> sirenAlarmSchedule { get; set; } = new List<long>();

        /// <summary>
        /// [targetId=65-67]0b1000 0010 0000 0000 =33280
        ///<para>BIT48-BIT63IPC设备警报提示音计划表—24*7个数据报警时间计划表3</para>
        /// </summary>
        public List<long> redBlueSchedule { get; set; } = new List<long>();

        /// <summary>
        /// 侦测区域（区域0高1中2低0b0111 0111 0111 0111 = 30583），8*6 = 48 bits（bit0~bit63）四位为一大块数据且为6*8列数据表
        /// </summary>
        public List<int> area { get; set; } = new List<int>();

        /// <summary>
        /// 红蓝灯报警区域（0, 60,60, 120且四舍五入 15）
        /// </summary>
        public List<int> redBlueLightsFlashingAlarmArea { get; set; } = new List<int>();
        
        /// <summary>
        /// 支持红蓝灯闪烁报警 True开启、False关闭
        /// </summary>
        [JsonProperty("redBlueLightsFlashingAlarmEnable")]
        public int redBlueLightsFlashingAlarmEnable { get; set; }

        /// <summary>
        /// 红蓝灯报警模式0、手机APP音频提示，1、IPC音频自报警提示
        /// </summary>
        [JsonProperty("flashMode")]
        public int flashMode { get; set; }
    }

    /// <summary>
    /// JALVIREX 10,12X每通道1块区域数据 6*8列数据表支持
    /// </summary>
    public class JalvirexRowColumnMDetectInfos
    {
        /// <summary>
        /// 成功返回0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// 通道号 从0开始
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// 设备型号：0-其他；1-S87FH；2-S87FH-2；
        ///<para>S87FH-2支持喇叭打开时间是3分钟</para>
        /// </summary>
        [JsonProperty("model")]
        public int model { get; set; }

        /// <summary>
        /// 侦测开关状态1使用 0关闭，1开启
        /// </summary>
        [JsonProperty("enable")]
        public int enable { get; set; }

        /// <summary>
        /// 开启联动本地录像、IPC设备蜂鸣器报警（即为手机无APP时通过IPC设备的“嘀嘀声”进行警报）和开启/关闭红蓝专业灯闪烁报警三个按钮ACTION事件 
        ///<para>0 关闭 1：开启</para>
        /// </summary>
        [JsonProperty("linkage")]
        public int linkage { get; set; }

        /// <summary>
        /// 触发间隔：1min、3min
        /// </summary>
        [JsonProperty("snapInterval")]
        public int snapInterval { get; set; }

        /// <summary>
        /// 录像时间参数，单位为分钟，取值范围：1-60
        /// </summary>
        [JsonProperty("recordTime")]
        public int recordTime { get; set; }

        /// <summary>
        /// IPC_513K1连motion设备可能会走IPC设备的alarm喇叭音频提示功能 2023/01/30
        /// </summary>
        [JsonProperty("ipcAlarmSound")]
        public int ipcAlarmSound { get; set; }

        /// <summary>
        /// 是否触发IO接口移动侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("moveAlarmEnable")]
        public int moveAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发PIR传感器侦移动物体成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("pirAlarmEnable")]
        public int pirAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发车辆侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("carAlarmEnable")]
        public int carAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发宠物侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("petAlarmEnable")]
        public int petAlarmEnable { get; set; }

        /// <summary>
        /// 是否触发人类物体侦测成功时导致的报警的，0：关闭 1：开启
        /// </summary>
        [JsonProperty("humanAlarmEnable")]
        public int humanAlarmEnable { get; set; }

        /// <summary>
        /// 触发间隔：20s 40s 1min 2min 3min
        /// </summary>
        [JsonProperty("triggerInterval")]
        public int triggerInterval { get; set; }

        /// <summary>
        /// 每个侦测的灵敏度 高：0，中：1，低：2
        ///<para>触发灵敏度</para>
        /// </summary>
        [JsonProperty("sensitivity")]
        public int sensitivity { get; set; }

        /// <summary>
        /// [targetId=1、targetId=2]  targetId｜（enable＜＜8）0b0000 0010 0000 0000 = 512
        ///<para>BIT0-BIT15侦测强时间计划表（173/成风时），--24*7个数据报警时间计划表1</para>
        /// </summary>
        public List<long> schedule { get; set; } = new List<long>();

        /// <summary>
        /// [targetId=33~34、targetId=49~50]0b0011 0010 0000 0000 = 12800
        ///<para>BIT32-BIT47红蓝闪烁报警计划表—24*7个数据报警时间计划表2</para>
        /// </summary>
        public List<long> sirenAlarmSchedule { get; set; } = new List<long>();

        /// <summary>
        /// [targetId=65-67]0b1000 0010 0000 0000 =33280
        ///<para>BIT48-BIT63IPC设备警报提示音计划表—24*7个数据报警时间计划表3</para>
        /// </summary>
        public List<long> redBlueSchedule { get; set; } = new List<long>();

        /// <summary>
        /// 侦测区域（区域0高1中2低0b0111 0111 0111 0111 = 30583），8*6 = 48 bits（bit0~bit63）四位为一大块数据且为6*8列数据表
        /// </summary>
        public List<int> area { get; set; } = new List<int>();

        /// <summary>
        /// 红蓝灯报警区域（0, 60,60, 120且四舍五入 15）
        /// </summary>
        public List<int> redBlueLightsFlashingAlarmArea { get; set; } = new List<int>();
        
        /// <summary>
        /// 支持红蓝灯闪烁报警 True开启、False关闭
        /// </summary>
        [JsonProperty("redBlueLightsFlashingAlarmEnable")]
        public int redBlueLightsFlashingAlarmEnable { get; set; }

        /// <summary>
        /// 红蓝灯报警模式0、手机APP音频提示，1、IPC音频自报警提示
        /// </summary>
        [JsonProperty("flashMode")]
        public int flashMode { get; set; }
    }

    #region 设备硬盘录像机，硬盘是否录像和抓拍参数设置

    /// <summary>
    /// 设备硬盘录像机，硬盘是否录像和抓拍参数设置
    /// </summary>
    public class NVRAlarmStatus
    {
        /// <summary>
        /// 指定通道 <br></br>
        ///<para>-1:指定全部通道设置状态</para>
        ///<para>0:通道1</para>
        ///<para>1:通道2</para>
        ///<para>2:通道3</para>
        ///<para>3:通道4</para>
        ///<para>*************</para>
        ///<para>15:通道16</para>
        /// </summary>
        [JsonProperty("channel")]
        public int channel { get; set; }

        /// <summary>
        /// 状态开关<br></br>
        ///<para>0:禁用状态</para>
        ///<para>1:启用状态</para>
        /// </summary>
        [JsonProperty("enable")]
        public int enable { get; set; }

        /// <summary>
        ///  报警联动状态关系<br></br>
        ///<para>0:关闭所有报警联动</para>
        ///<para>1:打开报警联动手机通知</para>
        ///<para>2:打开报警联动蜂鸣器</para>
        ///<para>3:打开报警联动邮件通知</para>
        /// </summary>
        [JsonProperty("linkage")]
        public int linkage { get; set; }

        /// <summary>
        /// 触发灵敏度<br></br>
        ///<para>0:MAXMUM_LOW</para>
        ///<para>1:LOW</para>
        ///<para>2:NORMAL</para>
        ///<para>3:HIGH</para>
        ///<para>4:MINIMUM</para>
        /// </summary>
        [JsonProperty("capacity")]
        public int capacity { get; set; }

        /// <summary>
        /// “强时间计划表”处理8位位图逻辑<br></br>
        ///<para>8个bit，每个bit1位对应一个侦测时间计划表</para>
        ///<para>0000 0000表示全部侦测时间都没有</para>
        ///<para>1111 1111表示全部侦测时间都有</para>
        /// </summary>
        [JsonProperty("standardization")]
        public int standardization { get; set; }

        /// <summary>
        /// 处于NVR的下的硬盘侦测联动时间，每小时的报警联动开关列表
        ///<para>-bit0 bit1 bit2 表示通道1是否录像、是否抓拍、是否有蜂鸣器报警</para>
        ///<para>-bit4 bit5 表示通道2是否录像、是否抓拍</para>
        ///<para>-bit8 bit9 bit10 bit11 bit12 表示通道3是否录像、是否抓拍、手机邮件通知、蜂鸣器、无</para>
        ///<para>bit16 bit17 bit18 表示通道4是否录像、是否抓拍、是否有蜂鸣器报警</para>
        ///<para>同理上面是(示例)报警联动时间 NVR16路 连级15（从低位到高位）索引,有越界可能性请注意</para>
        ///<para>10000按位与1不足16个通道缺省bit0</para>
        /// </summary>
        public List<ulong> schedule { get; set; } = new List<ulong>();

        /// <summary>
        /// Newtonsoft.Json builds instances through this parameterless constructor. A payload that
        /// omits "standardization" therefore leaves it at 1 rather than the int default of 0.
        /// </summary>
        public NVRAlarmStatus()
        {
            try
            {
                // Every NVRAlarmStatus starts with standardization equal to 1. This includes the
                // five members of NVROtherAlarmStatus, each of which is its own instance created
                // by its field initializer.
                standardization = 1;
            }
            catch (Exception ex)
            {
                // A failure here is handed to ExceptionHelper and does not stop construction; the
                // object is still returned with its other members at their defaults and schedule
                // as an empty list.
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
    
    /// <summary>
    /// 设备硬盘录像机，硬盘是否录像和抓拍参数设置，输入输出设备参数设置机缘，键值对
    /// </summary>
    public class NVROtherAlarmStatus
    {
        /// <summary>
        /// 设备掉线报警
        /// </summary>
        public NVRAlarmStatus objHDDLost = new NVRAlarmStatus();

        /// <summary>
        /// 设备满警报
        /// </summary>
        public NVRAlarmStatus objHDDFull = new NVRAlarmStatus();

        /// <summary>
        /// 设备错误警报
        /// </summary>
        public NVRAlarmStatus objHDDError = new NVRAlarmStatus();

        /// <summary>
        /// 视频丢失警报
        /// </summary>
        public NVRAlarmStatus objVideoLost = new NVRAlarmStatus();

        /// <summary>
        /// 网络错误警报
        /// </summary>
        public NVRAlarmStatus objNetError = new NVRAlarmStatus();
    }

    #endregion

    #region 网络摄像机设备相关配置

    /// <summary>
    /// 网络摄像机设备网络信息请求
    /// </summary>
    public class NetworkDetails
    {
        /// <summary>
        /// 服务器地址
        /// </summary>
        public string IPAddress { get; set; }
    }

    /// <summary>
    /// 网络摄像机设备DHCP配置流
    /// </summary>
    public class NetworkDHCPConfigs
    {
        /// <summary>
        /// DHCP模式启动关闭 -- 是否动态IP地址：ture:是 false:否
        /// </summary>
        public bool _bIsDHCP { get; set; }

        /// <summary>
        /// 公共网络开关启动关闭  1:提示打开 0:关闭
        /// </summary>
        public int _nUpnp { get; set; }

        /// <summary>
        /// http网络请求管理端口配置
        /// </summary>
        public int _nHttpPort { get; set; }

        /// <summary>
        /// https网络请求管理端口配置
        /// </summary>
        public int _nHttpsPort { get; set; }

        /// <summary>
        /// 域名服务器地址1（首选）
        /// </summary>
        public string _sDNS1 { get; set; }

        /// <summary>
        /// 域名服务器地址2（备用）
        /// </summary>
        public string _sDNS2 { get; set; }

        /// <summary>
        /// 网关信息路由信息（可以理解为上网接口地址）
        /// </summary>
        public string _sGateWay { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        public string _sIpAddress { get; set; }

        /// <summary>
        /// 子网信息，同一局域网下的网络摄像机设备的网管和IP地址都是相同的部分，网络摄像机设备的IP地址信息是 192.168.10.23 子网信息是 255.255.255.0
        ///<para>网关信息是 192.168.10.1</para>
        /// </summary>
        public string _sMask { get; set; }
    }

    /// <summary>
    /// 设备端口配置相关信息
    /// </summary>
    public class DevNetPortInfo
    {
        /// <summary>
        /// 成功-0 失败-小于0
        /// </summary>
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// web端口
        /// </summary>
        [JsonProperty("webPort")]
        public int webPort { get; set; }

        /// <summary>
        /// https web端口
        /// </summary>
        [JsonProperty("httpsPort")]
        public int httpsPort { get; set; }

        /// <summary>
        /// MediaPort媒体端口
        /// </summary>
        [JsonProperty("mediaPort")]
        public int mediaPort { get; set; }

        /// <summary>
        /// 预定义Web服务端口
        /// </summary>
        [JsonProperty("onvifPort")]
        public int onvifPort { get; set; }

        /// <summary>
        /// RTSP端口
        /// </summary>
        [JsonProperty("rtspPort")]
        public int rtspPort { get; set; }

        /// <summary>
        /// P2P转发端口
        /// </summary>
        [JsonProperty("p2pPort")]
        public int p2pPort { get; set; }
    }
    #endregion
}

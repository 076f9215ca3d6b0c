/*
 * Code tables for devices and the cloud, split into two nested namespaces: DeviceDefines holds
 * resolutions, detection kinds, NVR log bits, colour-adjust bits, channel protocols and server net
 * type, and CloudDefines holds cloud message kinds, service status and the VMS-side message and
 * record kinds. Nothing here holds state or runs code. Same-named members often carry different
 * numbers across these enums; for example, HumanAlarm is 7 in CloudMsgType but 6 in
 * CloudMsgTypeInVMS, so converting between them needs a name-by-name mapping, not a cast.
 */
using CynoNia.Defines.CloudDefines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using System;
using System.Windows;

namespace CynoNia.Defines
{
    namespace DeviceDefines
    {
        //设备支持的分辨率列表
        public enum ResolutionTypeInOrder
        {
            /// <summary>
            /// Values run from 0 to 12 by position, and the sizes in the trailing comments grow
            /// with the value, so up to VIDEO_RESOLUTION_4K a larger number means a larger picture;
            /// members from VIDEO_RESOLUTION_NULL (100) on sit outside that order and must be left
            /// out of such comparisons.
            /// </summary>
            VIDEO_RESOLUTION_QCIF=0,     //IPC:176*144   NVR最高支持720*576
            VIDEO_RESOLUTION_QVGA_320_180,  //IPC:320*180
            VIDEO_RESOLUTION_QVGA,          //IPC:320*240   NVR最高支持720*576
            VIDEO_RESOLUTION_VGA_640_360,   //IPC:640*360
            VIDEO_RESOLUTION_VGA,           //IPC:640*480   NVR最高支持720*576
             VIDEO_RESOLUTION_720P,          //IPC:1280*720
             VIDEO_RESOLUTION_960P,          //IPC:1280*960
            VIDEO_RESOLUTION_1080P,         //IPC:1920*1080
            VIDEO_RESOLUTION_3M,            //IPC:2048*1520
            VIDEO_RESOLUTION_QHD,           //IPC:2560*1440
            VIDEO_RESOLUTION_5M,            //IPC:2592*1944 第三方协议NVR最高支持1600*1200
            VIDEO_RESOLUTION_30KD_5M,       //IPC
            VIDEO_RESOLUTION_4K,            //IPC:3840*2160
            VIDEO_RESOLUTION_NULL = 100,
            /// <summary>
            /// Resolution kinds the encode views use. Their device numbers are not known here; these
            /// values are placeholders above VIDEO_RESOLUTION_NULL until confirmed.
            /// </summary>
            Res_5MP_NoSub = 101,
            Res_5MP_SubHD = 102,
            Res_5MP_SubVGA = 103,
            EMRT_6558x3024 = 104,
        }

        public enum JalvirexResolutionType
        {
            /// <summary>
            /// Numbered differently from ResolutionTypeInOrder: Resolution720P is 0 here and
            /// VIDEO_RESOLUTION_720P is 5 there, while 4K is 12 in both. The 720P to 180VGA group
            /// (0 to 4) also sits below 960P (6) and no member has 5, so neither a cast nor a
            /// numeric size comparison carries over.
            /// </summary>
            Resolution4K = 12,
            Resolution5MP3072x1728 = 11,
            Resolution5MP2560x1920 = 10,
            Resolution2K = 9,
            Resolution3MP = 8,
            Resolution1080P = 7,
            Resolution960P = 6,
            Resolution720P = 0,
            Resolution480VGA = 1,
            Resolution240VGA = 2,
            Resolution360VGA = 3,
            Resolution180VGA = 4,
        }

        /// <summary>
        /// 动态检测引发触发行为.
        /// </summary>
        public enum MDTriggerType
        {
            /// <summary>
            /// Only 0 and 5 are named; any other number cast to MDTriggerType is a valid but
            /// unnamed value.
            /// </summary>
            MotionDetect = 0, //运动物体
            HumanDetect = 5,  //人体检测
        }

        /// <summary>
        /// 动态检测类型.
        /// </summary>
        public enum DevDetectionType
        {
            RowColumn = 0,   // 按行列的.
            FreeBlock,       // 自由多块检测.
            X0ToX15Block,    // X0-X15检测.
            Motion_Coordinate,
            RowColumnNewMDetect,
            ThreeBlockMDetect,
            CustomHumanDetection,
            DevDetectionTypeNoArea,
        }

        /// <summary>
        /// 操作日志 Operation.
        /// </summary>
        public enum NVRLogSearchType
        {
            /// <summary>
            /// AllLogs is -1 while the single kinds start at 0, so default(NVRLogSearchType) is
            /// AlarmLogs, not AllLogs.
            /// </summary>
            AllLogs = -1,
            AlarmLogs = 0,
            SystemLogs,
            OperationLogs,
        }

        public enum IVYLogType
        {
            /// <summary>
            /// Each member is its own bit, from 1 &lt;&lt; 0 to 1 &lt;&lt; 25 (33554432), so kinds
            /// combine with | into one mask; for example, MotionAlarmStart | MotionAlarmEnd = 2 |
            /// 524288 = 524290. Start and end events are separate bits.
            /// </summary>
            IOAlarm = (1 << 0),         /**< IO Alarmstart*/
            MotionAlarmStart = (1 << 1),   /**< MotionDetect Alarm*/
            VideoLost = (1 << 2),        /**< Video lost*/
            HDDError = (1 << 3),         /**< HDD error*/
            HDDLost = (1 << 4),           /**< HDD lost*/
            HDDFull = (1 << 5),          /**< HDD full*/
            Format = (1 << 6),           /**< Hdd foramt*/

            UserLogin = (1 << 7),        /**< User login*/
            ParamSet = (1 << 8),         /**< Set Param*/
            ProcessRestart = (1 << 9),    /**< process restart*/
            SystemRestart = (1 << 10),    /**< System restart*/
            Backup = (1 << 11),          /**< Backup Video*/
            Record = (1 << 12),          /**< Manual record*/

            SystemException = (1 << 13),  /**< System Exception*/
            OperateException = (1 << 14), /**< Operate Exception*/
            UserQuit = (1 << 15),        /**< User quit*/
            Upgrade = (1 << 16),          /**< Firmware upgrade*/

            HumanAlarmStart = (1 << 17),  /**< PIR Alarm*/
            CarAlarmStart = (1 << 18),    /**< external Alarm*/

            MotionAlarmEnd = (1 << 19),   /**< Motion Alarm End*/
            HumanAlarmEnd = (1 << 20),    /**< PIR Alarm End*/
            CarAlarmEnd = (1 << 21),      /**< external Alarm End*/
            MediaLossStart = (1 << 22),
            MediaLossEnd = (1 << 23),
            SeparatedMoveStart = (1 << 24),
            SeparatedMoveEnd = (1 << 25),
        }

        /// <summary>
        /// 设备的画质调整.
        /// </summary>
        public enum ColorAdjustType
        {
            /// <summary>
            /// Bit flags in hex: Default (0) sets none, and ResetAll (0x200) is a bit of its own
            /// rather than the union of the others. Brightness | Contrast gives 0x6.
            /// </summary>
            Default = 0x00000000,
            Hue = 0x00000001,
            Brightness = 0x00000002,
            Contrast = 0x00000004,
            Saturation = 0x00000008,
            Sharpness = 0x00000010,
            ColorAdjustType_Whitebalance = 0x00000020,
            ColorAdjustType_Exposure = 0x00000040,
            ColorAdjustType_Gain = 0x00000080,
            ColorAdjustType_Gamma = 0x00000100,
            ColorAdjustType_ResetAll = 0x00000200,
        };

        /// <summary>
        /// 通讯设备使用的协议
        /// </summary>
        public enum NVRChanProtocol
        {
            /// <summary>
            /// Protocols are bit values 1, 2, 8 and 16, so several can share one mask; there is no
            /// zero member, so default(NVRChanProtocol) is an unnamed 0.
            /// </summary>
            Norvenix= 0x00000001,  /**< 满足foscam协议的*/
            MJ=0x00000002,       /**< 满足MJ协议的*/
            Onvif=0x00000008,//ONVIF协议
            AKUP=0x00000010//AK&UP协议
        }

        public enum CloudServerNetType
        {
            Foreigh = 1,
            China = 2,
        }
    }

    namespace CloudDefines
    {
        /// <summary>
        /// 消息通知类型
        /// </summary>
        public enum CloudMsgType
        {
            /// <summary>
            /// Numbers are explicit and sparse (1 to 8, 17 to 30 with gaps, 41, 50, 60, 100, 101);
            /// CloudMsgTypeInVMS uses its own numbering for similar kinds.
            /// </summary>
            MotionAlarm = 1,
            SoundAlarm = 2,
            TemperatureAlarm = 3,
            HumidityAlarm = 4,
            IOAlarm = 5,
            ActivityAlarm = 6,
            HumanAlarm = 7,
            BPIBatteryMsg = 8,        //电池低电提示 
            OneCallAlarm = 17,        //一键求助录像
            DoorbellRingMsg = 18,     //门铃响铃消息
            AppFaceAIAlarm = 19,      // 智能AI-Facematch识别
            DoorbellMsg = 20,         //门铃指示按下
            DevAIFaceAlarm = 21,      //设备端Facematch识别消息 
            SmartAIHumanAlarm = 22,   //ipc智能人形侦测
            MonitorAlarm = 23,        //监护非联动报警消息
            LinkageAlarm = 24,        //监护联动报警消息
            SmartAIAnimalAlarm = 26,  //宠物径报警
            SmartAIVehicleAlarm = 27,  //车辆径报警
            SmartAIPackageAlarm = 28,  //包裹径报警
            DevVehicleAlarm = 30,      //设备端车辆识别消息
            DevPetAlarm = 41,      //智能动物
            MutiMsgAlarm = 50,      //多云和本地的消息推送内容是一样的 前端VMS订阅加一枚推送订阅即可
            MessageTypeAIPushMsg = 60,      //AI巡航消息推送
            TorroBexUserDesignedMsg = 100,//Ivy借以同步的专用消息，不在APP原有推送逻辑中
            OperateMsg = 101,
        }
        /// <summary>
        /// 云服务状态
        /// </summary>
        public enum CloudServiceStatus
        {
            None = 0,
            CannotActivate = 1,
            NotActivated = 2,
            HasActivated = 3,
            FreeOffer = 4,
            Expired = 5,//storage空间已经超出
        }

        public enum LoginCloudType
        {
            /// <summary>
            /// ChinaNet is 0 and ForeignNet is 1, while CloudServerNetType uses Foreigh 1 and China
            /// 2, so a cast maps ForeignNet to Foreigh but ChinaNet to an unnamed 0.
            /// </summary>
            ChinaNet,
            ForeignNet
        }

        /// <summary>
        /// IVY端云支持的字段
        /// </summary>
        public enum CloudMsgTypeInVMS
        {
            AllAlarm = 0,
            MotionAlarm = 1,
            SoundAlarm = 2,
            TemperatureAlarm = 3,
            HumidityAlarm = 4,
            IOAlarm = 5,
            HumanAlarm = 6,
            SmartAIHumanAlarm = 7,
            DevFaceAlarm = 8,
            SmartAIFaceAlarm =9,
            VideoCallAlarm = 10,
            VideoMsgAlarm = 11,//对应10上来的视频留言码流
            InterConnectionMsg = 12,
            SmartAIAnimalAlarm = 13,
            SmartAIVehicleAlarm = 14,
            SmartAIPackageAlarm = 15,
            BPIBatteryAlarm = 16,
            DevPetAlarm = 17,
            AIPushMsgAlarm = 18,//暂定的。
            /// <summary>
            /// OtherAlarm is 0xFF (255), so the implicit members after it continue at 256, from
            /// ShowMsgAbout7DayStore at 256 to ShowMsgAbout30DayStoreFree at 259.
            /// </summary>
            OtherAlarm = 0x0FF,
            /// <summary>
            /// Local notices about cloud-storage offers; never sent to the cloud.
            /// </summary>
            ShowMsgAbout7DayStore,
            ShowMsgAbout7DayStoreFree,
            ShowMsgAbout30DayStore,
            ShowMsgAbout30DayStoreFree,
        }

        public enum CloudRecordTypeInVMS
        {
            /// <summary>
            /// Values differ from CloudMsgTypeInVMS for the same names: MotionAlarm is 2 here and 1
            /// there, and SmartAIFaceAlarm is 11 here and 9 there, while VideoCallAlarm is 10 in
            /// both, so no fixed offset converts one into the other.
            /// </summary>
            CloudVideoType24H = 0,
            CloudVideoTypeTimer = 1,
            //与07开始保持一致
            MotionAlarm = 2,//与07开始保持一致
            SoundAlarm = 3,
            TemperatureAlarm = 4,
            HumidityAlarm = 5,
            IOAlarm = 6,
            HumanAlarm = 7,
            BPIBattery = 8,
            Crossline = 9,
            VideoCallAlarm = 10,
            SmartAIFaceAlarm = 11,
            VideoMsgAlarm = 12,
            VehicleAlarm = 14,
            DevPetAlarm = 21,
            /// <summary>
            /// The aggregate kinds sit at 0xFF00 (65280), 0xFF01 and 0xFF02, well above the single
            /// kinds, so new single kinds fit below them.
            /// </summary>
            AllEvent=0xFF00,
            All=0xFF01,
            Other = 0xFF02,
        }
    }
}

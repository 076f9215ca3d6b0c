using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

namespace CynoNia.SDK
{
    /// <summary>
    /// 设备标志数据
    /// </summary>
    public class DevFlagsFromVMS
    {
        /// <summary>
        /// 空的登录句柄
        /// </summary>
        /// <remarks>
        /// <para>Empty login Handle</para>
        /// </remarks>
        public const uint _nEmptyLoginHandle = 0XFFFFFFFF;

        #region public variables

        /// <summary>
        /// 设备录像信息
        /// </summary>
        /// <remarks>
        /// <para>Device vedio record instance</para>
        /// </remarks>
        public DeviceRecordInfos _objDeviceRecordInfos = null;

        /// <summary>
        /// 设备系统时间
        /// </summary>
        /// <remarks>
        /// <para>Device system time</para>
        /// </remarks>
        public DeviceSystemTime _objDeviceSystemTime;

        /// <summary>
        /// 本次触发的手动录像信息
        /// </summary>
        /// <remarks>
        /// <para>Manual record information triggered this time</para>
        /// </remarks>
        public ConcurrentDictionary<DateTime, DevPlaybackInfos> _dicOnceTriggerManualRecords;

        /// <summary>
        /// 存放设备各种类型设备对应的SDK的部分类型
        /// </summary>
        public DevTypesFromVMS _objDevTypesFromVMS = new DevTypesFromVMS();

        #endregion


        #region public properties

        public bool _bIsNewUniqueKeySet { get; set; }
        public bool _bIsEnableAlarmRecord { get; set; }
        public bool _bIsEnableAlarmCapture { get; set; }
        public bool _bIsInRecordTaskTime { get; set; }
        public bool _bIsEnableScheduleRecord { get; set; }
        public bool _bIsInScheduleRecordTaskTime { get; set; }
        public bool _bIsFirstLoadNVRChanList { get; set; }
        public bool _bIsUploadCloudAtReset { get; set; }
        public bool _bIsLoginAtReset { get; set; }
        /// <summary>
        /// 是否注销
        /// </summary>
        /// <remarks>
        /// <para>Logout Flag</para>
        /// </remarks>
        public bool _bIsLogout { get; set; }

        /// <summary>
        /// 设备固件升级中，重连是否完成
        /// </summary>
        public bool _bIsNewDeviceVersionUpgraded { get; set; }
        public bool _bIsDetectNewUpgradeVersion { get; set; }
        public bool _bIsForceUpgradeFlag { get; set; }
        public bool _bIsNVRChanDetectNewUpgradeVersion { get; set; }
        public bool _bIsSDExisited { get; set; }
        public bool _bHasGetPrivilege { get; set; }
        public bool _bHasInitDeviceInfo { get; set; }
        public bool _bOtherNeedUpgradeToDbSet { get; set; }
        public bool _bIsDeviceRecording { get; set; }
        public bool _bIsRTMPLivePushing { get; set; }
        public bool _bIsIVYNVRPlaybackSpeedFlag { get; set; }
        public bool _bCanUseAsLocalDevice { get; set; }
        public bool _bDormantInFactoryMode { get; set; }
        public bool _bHasGetP2PInfo { get; set; }
        public bool _bIsLowPowerWakeupAtLoad { get; set; }
        public bool _bIsBatteryCharge { get; set; }
        public bool _bHasGetBatteryValue { get; set; }
        public bool _bIsLowPowerDevice { get; set; }
        /// <summary>
        /// 是否支持新云接口
        /// </summary>
        /// <remarks>
        /// <para>Is support the new cloud interface</para>
        /// </remarks>
        private bool _bIsSupportCloudServerNewDevId { get; set; }

        /// <summary>
        /// The new cloud device ID counts as supported only while the factory tool is not in IMEI
        /// mode. The setter stores the raw flag, so a read may return false right after setting
        /// true.
        /// </summary>
        public bool _IsSupportCloudServerNewDevId
        {
            get
            {
                return _bIsSupportCloudServerNewDevId && !_bIsFactoryToolUseIMEIMode;
            }
            set
            {
                _bIsSupportCloudServerNewDevId = value;
            }
        }

        /// <summary>
        /// 工厂工具是否用IMEI模式
        /// </summary>
        /// <remarks>
        /// <para>Factory tool enable IMEI mode</para>
        /// </remarks>
        public bool _bIsFactoryToolUseIMEIMode { get; set; }
        /// <summary>
        /// 是否开启音频采集
        /// </summary>
        /// <remarks>
        /// <para>Enabling audio data capture</para>
        /// </remarks>
        public bool _bIsAudioAcquisitionEnable { get; set; }
        /// <summary>
        /// 设备在线升级状态
        /// </summary>
        /// <remarks>
        /// <para>Device firmware upgrading status</para>
        /// </remarks>
        public DevUpgradeStatus _nDevUpgradeStatus { get; set; }
        public LoginUsageType _nLoginUsageType { get; set; }

        /// <summary>
        /// 视频流句柄
        /// </summary>
        public ALVOVIA_STREAM_FMT _nVideoStreamType { get; set; }
        /// <summary>
        /// 视频流异常时的序列值
        /// </summary>
        /// <remarks>
        /// <para>Video stream exception sequence</para>
        /// </remarks>
        public Model.Wins.ExceptionSequence _nExceptionSequence { get; set; }
        /// <summary>
        /// 已登录的权限值
        /// </summary>
        /// <remarks>
        /// <para>Logined privilege value</para>
        /// </remarks>
        public PrivilegeIndexValue _nLoginedPrivilege { get; set; }
        /// <summary>
        /// 登录返回值
        /// </summary>
        public int _nLoginResult { get; set; }
        /// <summary>
        /// 电池电量度量
        /// </summary>
        /// <remarks>
        /// <para>Battery power metric</para>
        /// </remarks>
        public int _nBatteryQuantityValue { get; set; }
        /// <summary>
        /// 充电状态
        /// </summary>
        /// <remarks>
        /// <para>Charge flag</para>
        /// <para>DC充电：【0：不充电，1：充电】；SD卡充电【1：未就绪，2：充电中，3：已充满】</para>
        /// </remarks>
        public int _nBatteryChargeType { get; set; }
        /// <summary>
        /// 电池电量
        /// </summary>
        /// <remarks>
        /// <para>Battery power</para>
        /// </remarks>
        public int _nBatteryQuantity { get; set; }
        /// <summary>
        /// 低功耗设备进入休眠等待的Ping次数
        /// </summary>
        /// <remarks>
        /// <para>Low power device ping value in dormant waiting </para>
        /// </remarks>
        public int _nDormantWaitPingNums { get; set; }
        public int _nLoginHandleInIniteOrConnectingMaxCounter { get; set; }
        /// <summary>
        /// NVR通道需要同时升级的通道数
        /// </summary>
        /// <remarks>
        /// <para>The NVR channels need to be upgraded at the same time </para>
        /// </remarks>
        public int _nNVRChanUpgradeCombinedChanValue { get; set; }
        /// <summary>
        /// 回放或直播的登录句柄
        /// </summary>
        public uint LoginHandle { get; set; }
        /// <summary>
        /// 主动推送的登录句柄
        /// </summary>
        public uint PublishLoginHandle { get; set; }
        /// <summary>
        /// SDK搜索协议中的设备MAC地址
        /// </summary>
        /// <remarks>
        /// <para>Device MAC in search protocol of SDK</para>
        /// </remarks>
        public string _sDevMacInSDKSearchProtocol { get; set; }
        /// <summary>
        /// 设备固件升级描述
        /// </summary>
        /// <remarks>
        /// <para>Device firmware upgrading description</para>
        /// </remarks>
        public string _sDevOnlineUpgradeDetails { get; set; }
        /// <summary>
        /// NVR通道升级描述
        /// </summary>
        public string _sNVRChanOnlineUpgradeDetails { get; set; }
        /// <summary>
        /// NVR通道固件最低版本
        /// </summary>
        public string _sNVRChanLowestFirmwareVersion { get; set; }
        /// <summary>
        /// NVR通道硬件最低版本
        /// </summary>
        public string _sNVRChanLowestHardwareVersion { get; set; }
        /// <summary>
        /// 固件升级超时时间
        /// </summary>
        /// <remarks>
        /// <para>Device firmware upgrading timeout</para>
        /// </remarks>
        public DateTime _objUpgradeTimeout { get; set; }
        /// <summary>
        /// 下次进入低功耗休眠时刻
        /// </summary>
        /// <remarks>
        /// <para>Next dormant time</para>
        /// </remarks>
        public DateTime _objNextDormantTime { get; set; }
        /// <summary>
        /// 下次低功耗设备被唤醒的时刻
        /// </summary>
        /// <remarks>
        /// <para>Next awaken time</para>
        /// </remarks>
        public DateTime _objNextWakeupTime { get; set; }
        /// <summary>
        /// 下次允许登录的时刻，代表等待时间到了才能登录，已登录会忽略此值
        /// </summary>
        public DateTime _objNextLoginTime { get; set; }
        /// <summary>
        /// 登录时的时间戳，用于判断登录到一定时间视为登录成功
        /// </summary>
        public DateTime _objLoginTime { get; set; }
        /// <summary>
        /// 打开视频的时间戳，用于OEM自实现清除主动推送的信息，当登录超过7秒但长时间无视频数据流时，创建新的推送的登录句柄
        /// </summary>
        public DateTime _objOpenVideoTime { get; set; }
        /// <summary>
        /// 上次执行登录+直播的时间
        /// </summary>
        public DateTime _objLastExcuteTime { get; set; }
        /// <summary>
        /// 上次搜索到的设备IMEI
        /// </summary>
        /// <remarks>
        /// <para>Last IMEI of search device</para>
        /// </remarks>
        public JsonChanUid _objJsonChanUid { get; set; }
        /// <summary>
        /// 设备录像计划时间
        /// </summary>
        /// <remarks>
        /// <para>Device record schedule time</para>
        /// </remarks>
        public long[] _szRecordScheduleTimes { get; set; }
        /// <summary>
        /// The device type properties below all read and write through _objDevTypesFromVMS.
        /// Replacing that object changes every one of them at once.
        /// </summary>
        public DevSDKType _nDevSDKType
        {
            get
            {
                return DevTypesFromVMS.GetDevSDKType(_objDevTypesFromVMS);
            }
            set
            {
                DevTypesFromVMS.SetDevSDKType(in _objDevTypesFromVMS, value);
            }
        }
        public VMSDevType _nVMSDevType
        {
            get
            {
                return DevTypesFromVMS.GetVMSDevType(_objDevTypesFromVMS);
            }
            set
            {
                DevTypesFromVMS.SetVMSDevType(in _objDevTypesFromVMS, value);
            }
        }
        public SDKDefinedDevType _nSDKDefinedDevType
        {
            get
            {
                return DevTypesFromVMS.GetSDKDefinedDevType(_objDevTypesFromVMS);
            }
            set
            {
                DevTypesFromVMS.SetSDKDefinedDevType(in _objDevTypesFromVMS, value);
            }
        }
        public DevBrandType _nDevBrandType
        {
            get
            {
                return DevTypesFromVMS.GetDevBrandType(_objDevTypesFromVMS);
            }
            set
            {
                DevTypesFromVMS.SetDevBrandType(in _objDevTypesFromVMS, value);
            }
        }
        public DevKitType _nDevKitType
        {
            get
            {
                return DevTypesFromVMS.GetDevKitType(_objDevTypesFromVMS);
            }
            set
            {
                DevTypesFromVMS.SetDevKitType(in _objDevTypesFromVMS, value);
            }
        }

        #endregion

        /// <summary>
        /// 存放设备录像开始时是否检测到最新的直播帧为I帧
        /// </summary>
        public bool[] _szIsLiveHasNewEncodeFlag = new bool[32];
        /// <summary>
        /// 当前的显示窗口坐标和放大倍数
        /// </summary>
        /// <remarks>
        /// <para>Current 2 structures that include coordinate of display window and zoom rate</para>
        /// </remarks>
        public PlayerWndPosition[] _szCurrentZoomMultiple = new PlayerWndPosition[32];
        /// <summary>
        /// 已登录的句柄缓存
        /// </summary>
        /// <remarks>
        /// <para>Logined IVY SDK handle caching</para>
        /// <para>For example router does not support concurrent login, one device can only have the maximum login of one login handle at the same time, when there are multiple login handles, if close login handle A during playback, at this time login handle A has not been completed, login handle B has been normal login, detect login handle A normal login because not completed, Unable to close its own login handle, this time need to record the "closed but not completed" successful login handle, wait for the update to detect the end of the close, do not unnecessarily close again</para>
        /// <para>Thus, use the static variable dictionary cache, again to check this variable before closing or resetting the handle, if there is not ignore, if you exist, it means that has been executed to close, ignore this action, and clear it</para>
        /// </remarks>
        public ConcurrentDictionary<uint, bool> _dicLoginedHandleFlags = new ConcurrentDictionary<uint, bool>();

        /// <summary>
        /// 进入/离开休眠锁
        /// </summary>
        /// <remarks>
        /// <para>Enter/lower dormant lock</para>
        /// </remarks>
        private readonly object _objDormantLock = new object();

        public DevFlagsFromVMS()
        {
            try
            {
                #region 初始化

                _bIsNewUniqueKeySet = false;
                // Both handles start at the empty-handle value 0xFFFFFFFF, not 0. Checks for "no
                // handle" must compare against _nEmptyLoginHandle.
                LoginHandle = _nEmptyLoginHandle;
                PublishLoginHandle = _nEmptyLoginHandle;
                _bIsLogout = true;
                _bIsFirstLoadNVRChanList = true;
                _bIsLoginAtReset = false;
                _nLoginHandleInIniteOrConnectingMaxCounter = 0;
                _bIsUploadCloudAtReset = false;
                _bIsDetectNewUpgradeVersion = false;
                _bIsNVRChanDetectNewUpgradeVersion = false;
                _bHasInitDeviceInfo = false;
                _bOtherNeedUpgradeToDbSet = false;
                _bHasGetPrivilege = false;
                _bIsIVYNVRPlaybackSpeedFlag = true;
                _bCanUseAsLocalDevice = false;
                _bDormantInFactoryMode = false;
                _bIsSupportCloudServerNewDevId = false;
                _bIsFactoryToolUseIMEIMode = false;
                _bHasGetP2PInfo = false;
                // A new object assumes a low-power wake at load until SetNextDormantInterval sets
                // it from its argument.
                _bIsLowPowerWakeupAtLoad = true;
                _bIsBatteryCharge = false;
                _bHasGetBatteryValue = false;
                _bIsLowPowerDevice = false;
                _bIsNewDeviceVersionUpgraded = false;
                _bIsRTMPLivePushing = false;

                _nBatteryQuantityValue = 0;
                _nBatteryChargeType = 0;
                _nBatteryQuantity = 0;

                _nDevUpgradeStatus = DevUpgradeStatus.None;

                _sDevMacInSDKSearchProtocol = string.Empty;
                _sDevOnlineUpgradeDetails = string.Empty;
                _sNVRChanOnlineUpgradeDetails = string.Empty;
                _sNVRChanLowestFirmwareVersion = string.Empty;

                _nLoginResult = 0;
                _nDormantWaitPingNums = 0;
                _nExceptionSequence = Model.Wins.ExceptionSequence.Unparsed;
                _nVideoStreamType = ALVOVIA_STREAM_FMT.IVY_STREAM_H264;      // 缺省通道默认H264为IPC视频类型
                _nLoginedPrivilege = PrivilegeIndexValue.Visitor;
                _nDevKitType = DevKitType.KIT_NULL;
                _nSDKDefinedDevType = SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC;
                _nVMSDevType = VMSDevType.VMS_DEV_IPC;
                _nLoginUsageType = LoginUsageType.GuardLogin;

                // MinValue means login is allowed from the first check.
                _objNextLoginTime = DateTime.MinValue;

                // Every slot gets its own PlayerWndPosition, so the channel getters and setters
                // never meet a null entry.
                for (int nIndex = 0; nIndex < _szCurrentZoomMultiple.Length; nIndex++)
                {
                    _szCurrentZoomMultiple[nIndex] = new PlayerWndPosition();
                }

                #endregion
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 注销时状态重置
        /// </summary>
        /// <remarks>
        /// <para>Resetting the state at logout</para>
        /// </remarks>
        public void ResetAtLogout()
        {
            try
            {
                // Only login-related flags are reset here. Handles, the cached handle flags, the
                // upgrade status and the battery state are kept across logout.
                _bIsLogout = true;
                _bIsFirstLoadNVRChanList = true;
                _bHasGetPrivilege = false;
                _bIsNewDeviceVersionUpgraded = false;
                _nLoginHandleInIniteOrConnectingMaxCounter = 0;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 设置监控视频显示的放大倍数
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <param name="value">2秒内对同一视频画面放大超过了5次，过度发送API会被拒绝</param>
        /// <remarks>
        /// <para>Setting live zoom multiple</para>
        /// </remarks>
        public void SetLiveZoomMutiple(int nOperateChan, float value)
        {
            try
            {
                // Channels run from 0 to 31 to match the 32-slot arrays. A channel of 32 or more
                // is ignored. A negative channel is not checked here and throws inside the try.
                if (nOperateChan >= 32)
                    return;

                _szCurrentZoomMultiple[nOperateChan]._nZoomMultiple = value;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 获取监控视频显示的放大倍数
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>Setting live zoom multiple</para>
        /// </remarks>
        public float GetLiveZoomMutiple(int nOperateChan)
        {
            try
            {
                // Out of range, the neutral zoom 1 is returned, meaning no magnification.
                if (nOperateChan >= 32)
                    return 1;

                return _szCurrentZoomMultiple[nOperateChan]._nZoomMultiple;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return 1;
        }

        /// <summary>
        /// 设置监控视频显示的左侧坐标
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <param name="value">左侧坐标，相对显示区域的百分比坐标</param>
        /// <remarks>
        /// <para>Setting left coordinate of monitor window </para>
        /// </remarks>
        public void SetLiveWndLeftPosition(int nOperateChan, double value)
        {
            try
            {
                if (nOperateChan >= 32)
                    return;

                _szCurrentZoomMultiple[nOperateChan]._nPlayerWndLeft = value;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 获取监控视频显示的左侧坐标
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>Getting the left coordinate of the monitor window</para>
        /// </remarks>
        public double GetLiveWndLeftPosition(int nOperateChan)
        {
            try
            {
                // Out of range, 0 is returned, meaning the left edge of the display area.
                if (nOperateChan >= 32)
                    return 0D;

                return _szCurrentZoomMultiple[nOperateChan]._nPlayerWndLeft;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return 0D;
        }

        /// <summary>
        /// 设置监控视频显示的顶部坐标
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <param name="value">顶部坐标，相对显示区域的百分比坐标</param>
        /// <remarks>
        /// <para>Setting top coordinate of monitor window </para>
        /// </remarks>
        public void SetLiveWndTopPosition(int nOperateChan, double value)
        {
            try
            {
                if (nOperateChan >= 32)
                    return;

                _szCurrentZoomMultiple[nOperateChan]._nPlayerWndTop = value;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 获取监控视频显示的顶部坐标
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>Getting the top coordinate of the monitor window</para>
        /// </remarks>
        public double GetLiveWndTopPosition(int nOperateChan)
        {
            try
            {
                // Out of range, 0 is returned, meaning the top edge of the display area.
                if (nOperateChan >= 32)
                    return 0D;

                return _szCurrentZoomMultiple[nOperateChan]._nPlayerWndTop;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return 0D;
        }

        /// <summary>
        /// 设置监控视频显示的实际宽度, 实际宽度 = 显示窗口宽度*nPlayerWndWidth,视频实际显示时的宽度
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <param name="value">视频实际显示的宽度，相对显示区域的百分比坐标</param>
        /// <remarks>
        /// <para>Setting the actual width of monitor window constant based on zoom rate</para>
        /// </remarks>
        public void SetLiveWndWidth(int nOperateChan, double value)
        {
            try
            {
                if (nOperateChan >= 32)
                    return;

                _szCurrentZoomMultiple[nOperateChan]._nPlayerWndWidth = value;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 获取监控视频显示的实际宽度, 实际宽度 = 显示窗口宽度*nPlayerWndWidth,视频实际显示时的宽度
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>Getting the actual width of monitor window constant based on zoom rate</para>
        /// </remarks>
        public double GetLiveWndWidth(int nOperateChan)
        {
            try
            {
                // Out of range, 100 is returned, meaning the full display width as a percentage.
                if (nOperateChan >= 32)
                    return 100D;

                return _szCurrentZoomMultiple[nOperateChan]._nPlayerWndWidth;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return 100D;
        }

        /// <summary>
        /// 设置监控视频显示的实际高度, 实际高度 = 显示窗口高度*nPlayerWndHeight,视频实际显示时的高度
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <param name="value">视频实际显示的高度，相对显示区域的百分比坐标</param>
        /// <remarks>
        /// <para>Setting the actual height of monitor window constant based on zoom rate</para>
        /// </remarks>
        public void SetLiveWndHeight(int nOperateChan, double value)
        {
            try
            {
                if (nOperateChan >= 32)
                    return;

                _szCurrentZoomMultiple[nOperateChan]._nPlayerWndHeight = value;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 获取监控视频显示的实际高度, 实际高度 = 显示窗口高度*nPlayerWndHeight,视频实际显示时的高度
        /// </summary>
        /// <param name="nOperateChan">操作通道</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>Getting the actual height of monitor window constant based on zoom rate</para>
        /// </remarks>
        public double GetLiveWndHeight(int nOperateChan)
        {
            try
            {
                // Out of range, 100 is returned, meaning the full display height as a percentage.
                if (nOperateChan >= 32)
                    return 100D;

                return _szCurrentZoomMultiple[nOperateChan]._nPlayerWndHeight;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return 100D;
        }

        /// <summary>
        /// 是否正在升级中，查询本结构体中的在线升级的是否是正值
        /// </summary>
        /// <remarks>
        /// <para>Checking it is upgrading, only query whether its firmware upgrade flag is the normal value</para>
        /// </remarks>
        public bool IsUpgrading()
        {
            // This is true for both IPC and NVR-channel upgrades. IsIPCOrNVRUpgrading counts only
            // Upgrading.
            bool bIsUpgradeFlag = false;
            try
            {
                bIsUpgradeFlag = _nDevUpgradeStatus == DevUpgradeStatus.Upgrading || _nDevUpgradeStatus == DevUpgradeStatus.NVRChanUpgrading;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return bIsUpgradeFlag;
        }

        /// <summary>
        /// 是否正在升级中，查询本结构体中的在线升级的是否是正值
        /// </summary>
        /// <remarks>
        /// <para>Checking it is upgrading, only query whether its firmware upgrade flag is the normal value</para>
        /// </remarks>
        public bool IsIPCOrNVRUpgrading()
        {
            bool bIsUpgradeFlag = false;
            try
            {
                bIsUpgradeFlag = _nDevUpgradeStatus == DevUpgradeStatus.Upgrading;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return bIsUpgradeFlag;
        }

        /// <summary>
        /// 是否IPC或NVR通道正在升级中，结合设备类型查询本结构体中的在线升级的是否是正值
        /// </summary>
        /// <remarks>
        /// <para>Checking it is IPC or NVR channel upgrading, combined with device type to query whether its firmware upgrade flag is the normal value</para>
        /// </remarks>
        public bool IsIPCOrNVRChanUIUpgrading()
        {
            bool bIsUpgradeFlag = false;
            try
            {
                // Any type other than VMS_DEV_IPC, not only NVR, is checked against
                // NVRChanUpgrading.
                bIsUpgradeFlag = (_nVMSDevType == VMSDevType.VMS_DEV_IPC) ?
                    _nDevUpgradeStatus == DevUpgradeStatus.Upgrading :
                    _nDevUpgradeStatus == DevUpgradeStatus.NVRChanUpgrading;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return bIsUpgradeFlag;
        }

        /// <summary>
        /// 设置在线升级标志变量
        /// </summary>
        /// <param name="nDevUpgradeStatus">升级类型</param>
        /// <remarks>
        /// <para>Setting device firmware upgrade flag</para>
        /// </remarks>
        public void SetDevUpgradeStatus(DevUpgradeStatus nDevUpgradeStatus)
        {
            try
            {
                // 设备正在升级中，只能接收升级完的指令
                if (IsUpgrading())
                {
                    if (nDevUpgradeStatus == DevUpgradeStatus.CheckCloudAfterUpgrade)
                    {
                        _nDevUpgradeStatus = nDevUpgradeStatus;
                    }
                }
                else
                {
                    _nDevUpgradeStatus = nDevUpgradeStatus;
                }

                // Reaching CheckCloudAfterUpgrade, whether it was newly set or already held,
                // clears both upgrade description texts.
                if (_nDevUpgradeStatus == DevUpgradeStatus.CheckCloudAfterUpgrade)
                {
                    _sDevOnlineUpgradeDetails = string.Empty;
                    _sNVRChanOnlineUpgradeDetails = string.Empty;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }
        /// <summary>
        /// 是否低功耗设备
        /// </summary>
        /// <remarks>
        /// <para>whether it is low power device</para>
        /// </remarks>
        public bool IsLowPowerDevice()
        {
            try
            {
                // This also refreshes the cached _bIsLowPowerDevice from the kit type, so reading
                // the field without calling this can give a stale value.
                _bIsLowPowerDevice = (_nDevKitType == DevKitType.LowPower);
                return _bIsLowPowerDevice;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return false;
        }

        /// <summary>
        /// 设置低功耗设备电量的状态
        /// </summary>
        /// <param name="objLowPowerDevBatteryQuantity">低功耗设备电量</param>
        /// <remarks>
        /// <para>Setting the battery level of device</para>
        /// </remarks>
        public void SetBatteryStatus(in LowPowerDevBatteryQuantity objLowPowerDevBatteryQuantity)
        {
            try
            {
                if (objLowPowerDevBatteryQuantity == null)
                    return;

                // Only an ischarge of exactly 1 counts as charging. _nBatteryChargeType is stored
                // as received, and its meaning depends on the DC or SD charge scheme.
                _bIsBatteryCharge = objLowPowerDevBatteryQuantity.ischarge == 1;
                _nBatteryChargeType = objLowPowerDevBatteryQuantity.chargeType;
                _nBatteryQuantityValue = objLowPowerDevBatteryQuantity.quantity;

                // The 0–100 reading is mapped to six levels in steps of 20. For example, 19 gives
                // 0, 20 gives 1, 85 gives 4, and 100 or more gives 5. A negative value matches no
                // range and keeps the previous level, but _bHasGetBatteryValue is still set.
                if (objLowPowerDevBatteryQuantity.quantity >= 0 &&
                    objLowPowerDevBatteryQuantity.quantity <= 19)
                {
                    _nBatteryQuantity = 0;
                }
                else if (objLowPowerDevBatteryQuantity.quantity >= 20 &&
                    objLowPowerDevBatteryQuantity.quantity <= 39)
                {
                    _nBatteryQuantity = 1;
                }
                else if (objLowPowerDevBatteryQuantity.quantity >= 40 &&
                    objLowPowerDevBatteryQuantity.quantity <= 59)
                {
                    _nBatteryQuantity = 2;
                }
                else if (objLowPowerDevBatteryQuantity.quantity >= 60 &&
                    objLowPowerDevBatteryQuantity.quantity <= 79)
                {
                    _nBatteryQuantity = 3;
                }
                else if (objLowPowerDevBatteryQuantity.quantity >= 80 &&
                    objLowPowerDevBatteryQuantity.quantity <= 99)
                {
                    _nBatteryQuantity = 4;
                }
                else if (objLowPowerDevBatteryQuantity.quantity >= 100)
                {
                    _nBatteryQuantity = 5;
                }

                _bHasGetBatteryValue = true;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }
        /// <summary>
        /// 将UTC时间转为设备时间
        /// </summary>
        /// <param name="objDateTime">UTC时间</param>
        /// <returns>设备时间，异常时返回DateTime.MinValue</returns>
        /// <remarks>
        /// <para>Convert UTC time to device time by adding the device time zone offset in seconds</para>
        /// </remarks>
        public DateTime CalcUTCTimeToDevTime(in DateTime objDateTime)
        {
            DateTime objLocalTime;
            try
            {
                objLocalTime = objDateTime;
                // timeZone is added in seconds. For example, 08:00 UTC with timeZone 28800 gives
                // 16:00 device time. An overflow past DateTime limits is caught and returns
                // DateTime.MinValue.
                objLocalTime = objLocalTime.AddSeconds(_objDeviceSystemTime.timeZone);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
                return DateTime.MinValue;
            }

            return objLocalTime;
        }

        /// <summary>
        /// 将设备时间转为UTC时间
        /// </summary>
        /// <param name="objDateTime">设备时间</param>
        /// <returns>UTC时间</returns>
        /// <remarks>
        /// <para>Convert device time to UTC time</para>
        /// </remarks>
        public DateTime CalcDevTimeToUTCTime(in DateTime objDateTime)
        {
            DateTime objLocalTime;
            try
            {
                objLocalTime = objDateTime;
                // This is the inverse of CalcUTCTimeToDevTime. For example, 16:00 device time with
                // timeZone 28800 gives 08:00 UTC.
                objLocalTime = objLocalTime.AddSeconds(-1 * _objDeviceSystemTime.timeZone);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
                return DateTime.MinValue;
            }

            return objLocalTime;
        }

        /// <summary>
        /// 存储本次发起的手动录像信息
        /// </summary>
        /// <param name="objBeginTime">本次发起的开始时间</param>
        /// <param name="objEndTime">本次发起的具体结束时间</param>
        /// <param name="sRecordPath">手动录像存储路径</param>
        /// <param name="sRecordName">手动录像文件名</param>
        /// <remarks>
        /// <para>Store the manual record information initiated this time</para>
        /// </remarks>
        public void StoreManualRecord(DateTime objBeginTime, DateTime objEndTime, string sRecordPath, string sRecordName)
        {
            try
            {
                // The dictionary is created on first use. Because this check is not atomic, two
                // threads could each create one and one store could be lost.
                if (_dicOnceTriggerManualRecords == null)
                {
                    _dicOnceTriggerManualRecords = new ConcurrentDictionary<DateTime, DevPlaybackInfos>();
                }

                // The begin time is the key. A second store with the same begin time is ignored
                // and does not replace the first entry's end time or file name.
                if (_dicOnceTriggerManualRecords.ContainsKey(objBeginTime))
                {
                    return;
                }

                DevPlaybackInfos objDevPlaybackInfos = new DevPlaybackInfos()
                {
                    _nVMSRecordType = RecordType.ManualRecord,
                    _bHasPlayed = false,
                    _nPlaybackPathType = PlaybackPathType.LocalPath,
                    _objBeginTime = objBeginTime,
                    _objEndTime = objEndTime,
                    _sFileName = sRecordName,
                    _sFileFullName = Path.Combine(sRecordPath, sRecordName),
                };

                _ = _dicOnceTriggerManualRecords.TryAdd(objBeginTime, objDevPlaybackInfos);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }
        /// <summary>
        /// 设置下次进入休眠的时间（主要是防止在登录等不能休眠的时候被反复重置，导致无法休眠）
        /// </summary>
        /// <param name="bIsWakeupForLive">是否为唤醒至直播或登录，不是进入休眠</param>
        /// <remarks>
        /// <para>Set the next dormant time to 5 minutes (wakeup for live) or 15 seconds later, never moving it earlier</para>
        /// </remarks>
        public void SetNextDormantInterval(bool bIsWakeupForLive)
        {
            try
            {
                // The lock keeps the compare-and-extend step atomic. Without it, two callers could
                // both read the old time and the shorter one could win.
                lock (_objDormantLock)
                {
                    // 不登出时，待创建账号，需要先保持唤醒，才能方便创建
                    if (IVYPublishDefines._bIsNoLogoutAfterCreateAccount)
                    {
                        // 待创建账号时，默认是唤醒状态
                        bIsWakeupForLive = true;
                    }

                    _bIsLowPowerWakeupAtLoad = !bIsWakeupForLive;
                    DateTime objTime = DateTime.MinValue;
                    if (bIsWakeupForLive)
                    {
                        objTime = DateTime.Now.AddMinutes(5);
                    }
                    else
                    {
                        objTime = DateTime.Now.AddSeconds(15);
                    }
                    // The dormant time only ever moves later. For example, a wake at 12:00:00 sets
                    // 12:05:00, and a later call at 12:01:00 for dormancy computes 12:01:15, which
                    // is earlier, so 12:05:00 is kept. Only SetDormantImmediately can bring it
                    // forward.
                    if (_objNextDormantTime.CompareTo(objTime) < 0)
                    {
                        _objNextDormantTime = objTime;
                    }
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }
        /// <summary>
        /// 设置下次进入休眠的时间为马上
        /// </summary>
        /// <remarks>
        /// <para>Set the next dormancy time to arrive immediately</para>
        /// </remarks>
        public void SetDormantImmediately()
        {
            try
            {
                lock (_objDormantLock)
                {
                    _objNextDormantTime = DateTime.Now;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 工厂模式下设置下次进入休眠的时间为马上
        /// </summary>
        /// <remarks>
        /// <para>Set the next dormancy time to arrive immediately at factory mode</para>
        /// </remarks>
        public bool SetDormantImmediatelyInFactoryMode()
        {
            try
            {
                // This applies only to low-power devices of the IVYDev SDK type. All others return
                // false with nothing changed.
                if (_nDevSDKType != DevSDKType.IVYDev || _nDevKitType != DevKitType.LowPower)
                {
                    return false;
                }
                // The dormant time is set to now before the factory flag is raised. Once
                // IsNeedToExcuteDormant sees the flag, it returns true straight away.
                SetDormantImmediately();

                lock (_objDormantLock)
                {
                    _bDormantInFactoryMode = true;
                }
                return true;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return false;
        }

        /// <summary>
        /// 是否需要在设置时间（将PC当前时间同步到设备的时候）时计算夏令时
        /// </summary>
        /// <remarks>
        /// <para>Ascertain the need to calculate daylight saving time when setting device time(synchronize PC time to device).</para>
        /// </remarks>
        public bool IsNeedCalcDSTAtSyncTimeToPC()
        {
            try
            {
                return _nDevSDKType == DevSDKType.IVYDev && _nVMSDevType == VMSDevType.VMS_DEV_NVR;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return false;
        }

        /// <summary>
        /// 设置下次进入允许登录的时间
        /// </summary>
        /// <remarks>
        /// <para>Setting the next login interval</para>
        /// </remarks>
        public void SetNextLoginInterval()
        {
            try
            {
                // After a normal attempt, the next login is held back 20 seconds. After a reset it
                // is held back 30.
                _objNextLoginTime = DateTime.Now.AddSeconds(20);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 发生重连时设置下次进入允许重连登录的时间
        /// </summary>
        /// <remarks>
        /// <para>Setting the next login interval at reset</para>
        /// </remarks>
        public void SetNextLoginIntervalAtReset()
        {
            try
            {
                _objNextLoginTime = DateTime.Now.AddSeconds(30);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 判定设备是否满足允许登录的时间间隔
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// <para>Determining whether the device meets the next login interval</para>
        /// </remarks>
        public bool IsAllowTimeToLogin()
        {
            try
            {
                if (_objNextLoginTime.CompareTo(DateTime.Now) > 0)
                {
                    return false;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            // A failed comparison also allows login. On first use, _objNextLoginTime is MinValue,
            // so login is allowed at once.
            return true;
        }

        /// <summary>
        /// 是否允许休眠
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// <para>Check if sleep allowed</para>
        /// </remarks>
        public bool IsNeedToExcuteDormant()
        {
            try
            {
                // With FactoryLoginNeeded, only the factory flag decides. Kit type and dormant
                // time are ignored, so a non-low-power device can be reported as ready to sleep.
                if (_nLoginUsageType == LoginUsageType.FactoryLoginNeeded)
                {
                    if (_bDormantInFactoryMode)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                // The dormant time is compared with <=, so a time set by SetDormantImmediately
                // counts as reached on the next check.
                if (_nDevKitType == DevKitType.LowPower &&
                    _objNextDormantTime.CompareTo(DateTime.Now) <= 0)
                {
                    return true;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return false;
        }

        /// <summary>
        /// 设置下次低功耗设备被唤醒的时间
        /// </summary>
        /// <remarks>
        /// <para>Setting the next wakeup interval</para>
        /// </remarks>
        public void SetNextWakeupInterval()
        {
            try
            {
                // This sets only the earliest next wakeup, 10 seconds ahead. IsNeedToWakeup
                // returns true once that time has passed.
                _objNextWakeupTime = DateTime.Now.AddSeconds(10);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 是否需要执行唤醒
        /// </summary>
        /// <remarks>
        /// <para>Ascertain the need to execute device wakeup</para>
        /// </remarks>
        public bool IsNeedToWakeup()
        {
            try
            {
                if (_nDevKitType != DevKitType.LowPower)
                {
                    return false;
                }

                if (_objNextWakeupTime.CompareTo(DateTime.Now) > 0)
                {
                    return false;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            // An exception ends up here and returns true. A failed check therefore asks for a
            // wakeup rather than skipping it.
            return true;
        }

        /// <summary>
        /// 获取录像保存路径
        /// </summary>
        /// <param name="bIsIPC">是否IPC设备</param>
        /// <param name="nChannel">设备通道</param>
        /// <returns>返回录像保存路径</returns>
        /// <remarks>
        /// <para>Getting the record file path</para>
        /// </remarks>
        public string GetRecordPath(bool bIsIPC, int nChannel)
        {
            string sRecordPath = string.Empty;

            try
            {
                if (_objDeviceRecordInfos == null)
                {
                    return sRecordPath;
                }

                int nDstChannel = DevCommonDataHelper.GetDstChannel(bIsIPC, nChannel);
                // The path is always read from the AllRecord slot, whatever type is recording.
                _objDeviceRecordInfos.RecordPath(false, RecordType.AllRecord, nDstChannel, ref sRecordPath);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return sRecordPath;
        }

        /// <summary>
        /// 获取设备录像触发状态
        /// </summary>
        /// <param name="nChannel">设备通道</param>
        /// <param name="nRecordType">录像类型</param>
        /// <param name="bRecordTriggerFlag">是否触发录像触发状态</param>
        /// <remarks>
        /// <para>Getting the record status of device</para>
        /// </remarks>
        public void GetRecordTriggerFlag(int nChannel, RecordType nRecordType, out bool bRecordTriggerFlag)
        {
            bRecordTriggerFlag = false;

            try
            {
                if (_objDeviceRecordInfos == null)
                {
                    return;
                }

                // 获取通道录像触发状态
                _objDeviceRecordInfos.RecordTriggerFlag(false, nRecordType, nChannel, ref bRecordTriggerFlag);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 按需触发录像动作
        /// </summary>
        /// <param name="bIsSelfTypeRecording">是否录像类型被自身占用</param>
        /// <param name="nChannel">设备通道</param>
        /// <param name="nRecordType">录像类型</param>
        /// <param name="bIsStopRecord">是否发起开始还是停止，true=停止</param>
        /// <remarks>
        /// <para>Trigger recording according to need</para>
        /// </remarks>
        public void TriggerRecordAction(bool bIsSelfTypeRecording, int nChannel, RecordType nRecordType, bool bIsStopRecord)
        {
            try
            {
                if (_objDeviceRecordInfos == null)
                {
                    return;
                }

                // This passes nChannel straight through without GetDstChannel, unlike the path,
                // flag and begin-time helpers. Callers must therefore pass the channel index this
                // store expects.
                bool bRecordTriggerFlag = false;
                // The current trigger state is read first, and the branches below only ever flip
                // it. Record types other than manual and alarm fall through with no action.
                _objDeviceRecordInfos.RecordTriggerFlag(false, nRecordType, nChannel, ref bRecordTriggerFlag);

                if (nRecordType == RecordType.ManualRecord)
                {

                    if (_dicOnceTriggerManualRecords == null)
                    {
                        _dicOnceTriggerManualRecords = new ConcurrentDictionary<DateTime, DevPlaybackInfos>();
                    }


                    // 情况 A: 记录已经在运行，且是“自己类型”占用的 -> 想停止 -> 高优先级 -> 允许停止
                    if (bIsSelfTypeRecording && bRecordTriggerFlag == true)
                    {
                        bRecordTriggerFlag = false;
                        _objDeviceRecordInfos.RecordTriggerFlag(true, nRecordType, nChannel, ref bRecordTriggerFlag);
                    }
                    // 情况 B: 记录没有运行 -> 想开始 -> 低优先级 -> 需要抢占
                    else if (bIsSelfTypeRecording == false && bIsStopRecord == false)     // 手动录像的停止指令始终优先于报警录像的指令，紧急事件优先于常规任务
                    {
                        _dicOnceTriggerManualRecords.Clear();   // 清理缓存
                        bRecordTriggerFlag = true;
                        _objDeviceRecordInfos.RecordTriggerFlag(true, nRecordType, nChannel, ref bRecordTriggerFlag);
                        bool bSuccess = false;
                        // The semaphore is released after the trigger flag is set. A waiter in
                        // WaitRecordSemaphore therefore sees the trigger already raised. Swapping
                        // these two calls would let it wake before the flag changes.
                        _objDeviceRecordInfos.RecordSemaphore(true, nChannel, ref bSuccess);
                    }
                }
                else if (nRecordType == RecordType.AlarmRecord)
                {
                    // 情况 A: 记录已经在运行 -> 想停止 -> 高优先级 -> 允许停止
                    if (bRecordTriggerFlag)
                    {
                        bRecordTriggerFlag = false;
                        _objDeviceRecordInfos.RecordTriggerFlag(true, nRecordType, nChannel, ref bRecordTriggerFlag);
                    }
                    // 情况 B: 记录没有运行 -> 想开始 -> 低优先级 -> 需要抢占
                    else if (bIsSelfTypeRecording == false && bIsStopRecord == false)     // 手动录像的停止指令始终优先于报警录像的指令
                    {
                        bRecordTriggerFlag = true;
                        _objDeviceRecordInfos.RecordTriggerFlag(true, nRecordType, nChannel, ref bRecordTriggerFlag);
                        bool bSuccess = false;
                        _objDeviceRecordInfos.RecordSemaphore(true, nChannel, ref bSuccess);
                    }
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
            return;
        }

        /// <summary>
        /// 尝试等待信号量
        /// </summary>
        /// <param name="nChannel">设备通道</param>
        /// <returns>是否等待成功</returns>
        /// <remarks>
        /// <para>Attempt to wait for a semaphore signal</para>
        /// </remarks>
        public bool WaitRecordSemaphore(int nChannel)
        {
            try
            {
                if (_objDeviceRecordInfos == null)
                {
                    return false;
                }

                bool bWaitResult = false;
                _objDeviceRecordInfos.RecordSemaphore(false, nChannel, ref bWaitResult);
                return bWaitResult;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return false;
        }

        /// <summary>
        /// 设置录像开始或结束时的标志
        /// </summary>
        /// <param name="bIsIPC">是否IPC设备</param>
        /// <param name="nChannel">设备通道</param>
        /// <param name="nRecordType">录像类型</param>
        /// <param name="bIsRecording">是否处于录像中</param>
        /// <param name="objBeginTime">开始时间</param>
        /// <param name="sRecordPath">录像保存地址</param>
        /// <remarks>
        /// <para>Setting the flag when recording start or end</para>
        /// </remarks>
        public void SetRecordingFlag(bool bIsIPC, int nChannel, RecordType nRecordType, bool bIsRecording, DateTime objBeginTime, string sRecordPath)
        {
            try
            {
                if (_objDeviceRecordInfos == null)
                {
                    return;
                }

                int nDstChannel = DevCommonDataHelper.GetDstChannel(bIsIPC, nChannel);

                // The recording flag is written for the channel mapped through GetDstChannel.
                // Reads must use the same mapping to see it.
                _objDeviceRecordInfos.IsRecording(true, nRecordType, nDstChannel, ref bIsRecording);
                // The begin time and path are written only when recording starts. A stop leaves
                // the last begin time and path in place for later reads.
                if (bIsRecording)
                {
                    _objDeviceRecordInfos.RecordBeginTime(true, nRecordType, nDstChannel, ref objBeginTime);
                    _objDeviceRecordInfos.RecordPath(true, nRecordType, nDstChannel, ref sRecordPath);
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
        }

        /// <summary>
        /// 是否允许开启或关闭录像类型引导的录像
        /// </summary>
        /// <param name="bIsIPC">是否IPC设备</param>
        /// <param name="nChannel">设备通道</param>
        /// <param name="bIsSharedDev">是否共享设备</param>
        /// <param name="nAboutToRecordType">即将进行的录像类型</param>
        /// <param name="bIsSelfTypeRecording">录像类型被自身占用</param>
        /// <param name="nNeedStopRecordType">需要停止的录像类型</param>
        /// <param name="objNeedStopRecordBeginTime">需要停止录像的开始时间</param>
        /// <returns>是否允许开启/关闭while循环及触发录像</returns>
        /// <remarks>
        /// <para>Controls whether recede-trigger-begin/end actions are allowed</para>
        /// <para>IPC device can only record manually or by schedule (the device does not have alarm schedule recording settings)</para>
        /// <para>nNeedStopRecordType:
        /// Determining whether a manual record or an alarm or a scheduled record is in progress, if compulsory recording is enabled, the alarm record is first stopped (if there is an alarm record being recorded);
        /// If compulsory recording is enabled and there are also manual recordings in progress, stop the manual recording first (because the manual file is 30 seconds long, at the end of the 30 second recording, the manual recording will be stopped automatically);
        /// If compulsory recording is not enabled and there is a scheduled record in progress, stop the scheduled record.</para>
        /// <para>When the schedule timer arrives and the scheduled recording has been turned on, stop the scheduled recording and restart a scheduled recording; we must judge the status of the scheduled recording first, and if the recording has stopped, ignore; (Scheduled recording stop and start can be regarded as the same recording, which needs to be identified and distinguished, otherwise it will cause the recording to fail to restart.)</para>
        /// <para>The common applicable cases are: setting a schedule record, performing a schedule recording, during which the user manually presses the stop recording, and the schedule recording will restart while the scheduled recording is needed, otherwise neither manual nor scheduled recording will exist, and the expected continuous scheduled recording will violate the user's intention.</para>
        /// </remarks>
        public bool CheckIfCanBeginRecord(bool bIsIPC, int nChannel, bool bIsSharedDev, RecordType nAboutToRecordType, out bool bIsSelfTypeRecording, out RecordType nNeedStopRecordType, out DateTime objNeedStopRecordBeginTime)
        {
            bool bIsAllowBeginRecord = false;
            bIsSelfTypeRecording = false;
            nNeedStopRecordType = RecordType.NoneType;
            objNeedStopRecordBeginTime = DateTime.Now;
            try
            {
                if (_objDeviceRecordInfos == null)
                {
                    return false;
                }

                int nDstChannel = DevCommonDataHelper.GetDstChannel(bIsIPC, nChannel);

                // 检测录像情况
                bool bManualRecordFlag = false;
                _objDeviceRecordInfos.IsRecording(false, RecordType.ManualRecord, nDstChannel, ref bManualRecordFlag);
                bool bAlarmRecordFlag = false;
                _objDeviceRecordInfos.IsRecording(false, RecordType.AlarmRecord, nDstChannel, ref bAlarmRecordFlag);
                bool bScheduleRecordFlag = false;
                _objDeviceRecordInfos.IsRecording(false, RecordType.ScheduleRecord, nDstChannel, ref bScheduleRecordFlag);

                // 每种录像类型都可以剥夺别的录像类型，紧急事件优先于常规任务
                switch (nAboutToRecordType)
                {
                    case RecordType.ManualRecord:
                        // When the same type is already running, starting is refused and
                        // bIsSelfTypeRecording is set. The caller stops it, and
                        // TriggerRecordAction then treats the request as a stop.
                        if (bManualRecordFlag)
                        {
                            // 手动录像任务时，无论有无录像都可以任意次数的剥夺或被剥夺
                            bIsSelfTypeRecording = true;
                            bIsAllowBeginRecord = false;
                            nNeedStopRecordType = nAboutToRecordType;
                        }
                        else if (!bAlarmRecordFlag)
                        {
                            // 手动录像任务时，如果没有报警录像在进行，则可以执行
                            // 情况：计划录像正在进行，发生了紧急手动录像指令，优先录像，可以手动剥夺计划录像
                            bIsAllowBeginRecord = true;
                            if (bScheduleRecordFlag)
                            {
                                nNeedStopRecordType = RecordType.ScheduleRecord;
                            }
                        }
                        break;
                    case RecordType.AlarmRecord:
                        if (bAlarmRecordFlag)
                        {
                            // 报警录像任务时，无论有无录像都可以任意次数的剥夺或被剥夺
                            bIsSelfTypeRecording = true;
                            bIsAllowBeginRecord = false;
                            nNeedStopRecordType = nAboutToRecordType;
                        }
                        else if (_bIsEnableAlarmRecord && _bIsInRecordTaskTime)
                        {
                            // 报警录像只要被开启并且是在录像任务时间内就可以录像
                            bIsAllowBeginRecord = true;
                            if (bManualRecordFlag)
                            {
                                nNeedStopRecordType = RecordType.ManualRecord;
                            }
                            if (bScheduleRecordFlag)
                            {
                                nNeedStopRecordType = RecordType.ScheduleRecord;
                            }
                        }
                        break;
                    case RecordType.ScheduleRecord:
                        if (bScheduleRecordFlag)
                        {
                            // 计划录像任务时，无论有无录像都可以任意次数的剥夺或被剥夺
                            bIsSelfTypeRecording = true;
                            bIsAllowBeginRecord = false;
                            nNeedStopRecordType = nAboutToRecordType;
                        }
                        else if (_bIsEnableScheduleRecord && _bIsInRecordTaskTime && !bAlarmRecordFlag && !bManualRecordFlag)
                        {
                            // 计划录像是最低优先级，无其他录像时才可以发起
                            bIsAllowBeginRecord = true;
                        }
                        break;
                    default:
                        // For any other type, such as AllRecord or NoneType, starting is allowed
                        // only when all three types are idle. Otherwise the caller is told to stop
                        // that same passed-in type.
                        if (bManualRecordFlag == false && bAlarmRecordFlag == false && bScheduleRecordFlag == false)
                        {
                            bIsAllowBeginRecord = true;
                        }
                        else
                        {
                            // 录像任务时，无论有无录像都可以任意次数的剥夺或被剥夺
                            bIsSelfTypeRecording = true;
                            bIsAllowBeginRecord = false;
                            nNeedStopRecordType = nAboutToRecordType;
                        }
                        break;
                }

                // Only a record type that has to be stopped needs its begin time. With nothing to
                // stop, the out value stays at DateTime.Now as set at entry.
                if (nNeedStopRecordType != RecordType.NoneType)
                {
                    objNeedStopRecordBeginTime = GetRecordStartTime(bIsIPC, nChannel, nNeedStopRecordType);
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }
            finally
            {
                // This runs even after an exception or the early return when _objDeviceRecordInfos
                // is null. The shared-device rule can therefore only turn a permission off, and
                // the result is never false because of an earlier step skipping this check.
                try
                {
                    VMSOemCode nVMSOemCode = IVYPublishDefines._nVMSOemCode;
                    // 共享设备不允许开始录像，仅特定OEM除外
                    if (bIsSharedDev && nVMSOemCode != VMSOemCode.NorreLix)
                    {
                        bIsAllowBeginRecord = false;
                    }
                }
                catch (Exception error)
                {
                    ExceptionHelper.ExceptionParser(false, in error, true);
                }
            }

            return bIsAllowBeginRecord;
        }

        /// <summary>
        /// 获取录像开始时间
        /// </summary>
        /// <param name="bIsIPC">是否IPC设备</param>
        /// <param name="nChannel">设备通道</param>
        /// <param name="nRecordType">录像类型</param>
        /// <returns>录像开始时间</returns>
        /// <remarks>
        /// <para>Getting the recording start time</para>
        /// </remarks>
        private DateTime GetRecordStartTime(bool bIsIPC, int nChannel, RecordType nRecordType)
        {
            DateTime objBeginTime = DateTime.Now;
            try
            {
                if (_objDeviceRecordInfos == null)
                {
                    return objBeginTime;
                }

                int nDstChannel = DevCommonDataHelper.GetDstChannel(bIsIPC, nChannel);
                // Each time starts at DateTime.Now, so that is the value kept when RecordBeginTime
                // leaves the ref unchanged.
                DateTime objManualBeginTime = DateTime.Now;
                _objDeviceRecordInfos.RecordBeginTime(false, RecordType.ManualRecord, nDstChannel, ref objManualBeginTime);
                DateTime objAlarmBeginTime = DateTime.Now;
                _objDeviceRecordInfos.RecordBeginTime(false, RecordType.AlarmRecord, nDstChannel, ref objAlarmBeginTime);
                DateTime objScheduleBeginTime = DateTime.Now;
                _objDeviceRecordInfos.RecordBeginTime(false, RecordType.ScheduleRecord, nDstChannel, ref objScheduleBeginTime);

                switch (nRecordType)
                {
                    case RecordType.ManualRecord:
                        objBeginTime = objManualBeginTime;
                        break;
                    case RecordType.AlarmRecord:
                        objBeginTime = objAlarmBeginTime;
                        break;
                    case RecordType.ScheduleRecord:
                        objBeginTime = objScheduleBeginTime;
                        break;
                    default:
                        // This takes the latest of the three begin times. For example, with manual
                        // at 10:00, alarm at 10:05 and schedule at 10:02, the result is alarm at
                        // 10:05. A type that reports no time keeps DateTime.Now, which will
                        // usually win.
                        objBeginTime = objManualBeginTime.CompareTo(objAlarmBeginTime) > 0 ? (objManualBeginTime.CompareTo(objScheduleBeginTime) > 0 ? objManualBeginTime : objScheduleBeginTime) : (objAlarmBeginTime.CompareTo(objScheduleBeginTime) > 0 ? objAlarmBeginTime : objScheduleBeginTime);
                        break;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, in error, true);
            }

            return objBeginTime;
        }
    }
}

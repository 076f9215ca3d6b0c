namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    #region 开关值

    /// <summary>
    /// 设备开关值: 0 关闭, 1 开启 (RadarDetectConfig.enable)
    /// </summary>
    public enum EnumSwitchValue
    {
        Off = 0,
        On = 1,
    }

    /// <summary>
    /// 使能状态: 0 关闭, 1 开启 (AudioDetectInfos.enable)
    /// </summary>
    public enum EnableStatus
    {
        DISABLE = 0,
        ENABLE = 1,
    }

    /// <summary>
    /// 设备状态页的开关状态: 0 关闭, 1 开启
    /// </summary>
    public enum DevSwitchRelatedStatus
    {
        eClose = 0,
        eOpen = 1,
    }

    /// <summary>
    /// 设备状态页的报警状态: 0 为关闭, 其它值为开启
    /// </summary>
    public enum AlarmRecordVaules
    {
        eAlarm_record_off = 0,
    }

    #endregion

    #region 声音侦测联动位

    /// <summary>
    /// 声音侦测联动(AudioDetectInfos.linkage)的位序号, 按界面写入的顺序从 bit0 排起.
    /// The device's bit numbers are not known here; these are placeholders until confirmed.
    /// </summary>
    public enum AudioDetectLinkageEnum
    {
        SoundDetectAudioAlarmEnableBitIndex = 0,
        SoundDetectEmailAlarmEnableBitIndex,
        SoundDetectSnapInChainelBitIndex,
        SoundDetectSdRecordBitIndex,
        SoundDetectPushToPhoneBitIndex,
        SoundDetectFloodlightFlagBitIndex,
        SoundDetectSetAlarmFolderBitIndex,
    }

    #endregion

    #region 云台设备信息子命令

    /// <summary>
    /// 设备信息查询的子命令 ("cmd").
    /// The device's sub-command numbers are not known here; these are placeholders until confirmed.
    /// </summary>
    public enum GetDevInfosType
    {
        GetPanTileSpeed = 0,
        GetPTZZoomFocusSpeedInfo,
        GetPTZAutoFocus,
        GetPTZGuardInfo,
        GetIdleTriggerGuardTimeInMins,
        GetPTZStartupMode,
        GetPTZPositionAtStartup,
    }

    /// <summary>
    /// 设备信息设置的子命令 ("cmd").
    /// The device's sub-command numbers are not known here; these are placeholders until confirmed.
    /// </summary>
    public enum SetDevInfosType
    {
        SetPTZSpeed = 0,
        SetPTZZoomFocusSpeedInfo,
        SetPTZAutoFocus,
        SetPTZGuardInfo,
        SetIdleTriggerGuardTimeInMins,
        SetPTZStartupMode,
        SetPTZPositionAtStartup,
    }

    #endregion

    #region 设备平台类型

    /// <summary>
    /// 设备平台类型 (DevInfoInDb.PlatType).
    /// The platform number is not known here; the value is a placeholder until confirmed.
    /// </summary>
    public enum DevLanguageType : uint
    {
        Hikvision = 1,
    }

    #endregion
}

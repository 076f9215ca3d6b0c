/*
 * Enumerations for device auto-add steps, drag sources, mouse button states, record-analysis and
 * playback commands, and the device-type filter used by search.
 */
namespace EvraVia.Defines
{
    public enum AutoAddStep
    {
        InheritForDifferentDevice,//继承当前设备信息，直接尝试填充：端口、账号、密码、HTTPS
        UseDefaultAccount,//使用缺省账号
        UseInputAccount,//使用默认登录的账号
    }

    public enum DragSourceType
    {
        None,
        LiveDeviceWnd,
        LiveGroupUI,
        LivePlayerWnd,
    }

    public enum MouseClickStatus
    {
        None,
        LeftButtonDown,
        RightButtonDown,
        LeftButtonUp,
        RightButtonUp,
    }

    public enum RecordAnalysisCmd
    {
        StartPlay,
        SeekToPlay,
        SeekPlayByPercent,
        SetVoice,
        PauseOrResumePlay,
        StopPlay,
        EliminateOffline,
    }

    /// <summary>
    /// The explicit values 0, 1 and 2 keep each member's number fixed even if the members are
    /// reordered.
    /// </summary>
    public enum SearchUIDevType
    {
        IPC = 0,
        NVR = 1,
        ALL = 2,
    }

    public enum VMSPlaybackExecCmd
    {
        StopPlay,
        StartPlay,
        SetVoice,
        SetPosition,
        SetSpeedRate,
        Pause,
        Resume
    }
}

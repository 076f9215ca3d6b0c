/*
 * Declares delegate types and one enum used across several view namespaces. The generic handlers
 * take their last parameter by ref so the callee can write back into it. The view delegates carry
 * routed-event, message, calendar and playback notifications.
 */
using CynoNia.Defines;
using System;

namespace CynoNia.Defines
{
    /// <summary>
    /// 用于支持 返回值为 void 5参数表
    /// </summary>
    internal delegate void IvyMethodHandler5<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, ref T5 arg5);

    /// <summary>
    /// 用于支持 返回值为 TResult 表
    /// </summary>
    internal delegate TResult IvyMethodHandler4Return<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4);

    /// <summary>
    /// 用于支持 返回值为 TResult 5参数表
    /// </summary>
    internal delegate TResult IvyMethodHandler5Return<T1, T2, T3, T4, T5, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, ref T5 arg5);
}

namespace IVYCommonView.Device
{
    /// <summary>
    /// Same shape as a WPF routed-event handler, so a method with this signature can be attached
    /// directly to a XAML event.
    /// </summary>
    public delegate void HandleExitDormantTimer(object sender, System.Windows.RoutedEventArgs e);
    public delegate void HandleReplayLowPowerDevice(object sender, System.Windows.RoutedEventArgs e);
}

namespace EvraVia.Views.CloudMsg
{
    public delegate void NotifyMsgReadedEvent();
    /// <summary>
    /// Reports one message by its id together with its new checked state.
    /// </summary>
    public delegate void NotifyMsgSelectChgEvent(long nMsgId, bool bIsChecked);
}

namespace EvraVia.Views.DIYViews.Calendar
{
    public delegate void NotifyCalendarClickedDayEvent();
    public delegate void SaveUserClickedDateInCalendar(DateTime objClickedTime);
}

namespace EvraVia.Views.DIYViews.Player
{
    public delegate void NotifyNewPlayEvent(int nIndex, double nMaxPlayTime, string sMaxPlayTime);
    public delegate void NotifyPlayEndEvent();
    public delegate void NotifyPlayPosEvent(float nDragToPlayPercent);
    /// <summary>
    /// WaitPlayProgress is pinned to 0, so OpenPlay is 1.
    /// </summary>
    public enum PlayerSyncSleepType
    {
        WaitPlayProgress = 0,
        OpenPlay,
    }
}

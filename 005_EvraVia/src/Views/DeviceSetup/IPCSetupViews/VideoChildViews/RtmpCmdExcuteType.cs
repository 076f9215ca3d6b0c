/*
 * Kinds of command for an RTMP live stream: normal, start and stop.
 */
namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    public enum RtmpCmdExcuteType
    {
        Normal,
        StartLive,
        StopLive,
    }
}

/*
 * Enum states for client features: download progress and its failure causes, how live video closes
 * or waits, what a software decoder is set up for, and the steps of stream control.
 */
namespace CyvaRia.Defines
{
    public enum DownloadStatus
    {
        None,
        Waiting,
        Downloading,
        Success,
        Fail,
        IsDormant,
        DiskFull,
    }

    public enum LiveCloseMode
    {
        None,
        NoLiveShowUIOnly,
        NoLiveStream,
    }

    public enum LiveWaitMode
    {
        StreamToPlay,
        StreamToRecord,
        AutoCleanupMode,
        NoStreamMode,
    }

    public enum SoftDecInitType
    {
        StreamCodec,
        CaptureSnapshot,
        ScaleRenderStream,
    }

    public enum StreamControlStep
    {
        Normal,
        Clean,
        Alloc,
    }
}

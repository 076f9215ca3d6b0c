using System;

namespace CynoNia.Defines
{
    /// <summary>
    /// Cloud functions a build may use; IVYPublishDefines._nCloudUsageAbility holds the set.
    /// </summary>
    [Flags]
    public enum CloudUsageType
    {
        None = 0,
        ShowNoAccess = 1 << 0,
        ShowComPrePaidCoupon = 1 << 1,
        ShowCardCoupon = 1 << 2,
        VMS = 1 << 3,
        CloudAccountBusiness = 1 << 4,
        Device = 1 << 5,
        DeviceInfo = 1 << 6,
        LiveView = 1 << 7,
        Playback = 1 << 8,
        CLOUD_STORAGE_PLAYBACK_DOWNLOAD = 1 << 9,
        PushServer = 1 << 10,
        PushMessage = 1 << 11,
        VMSSmartAIService = 1 << 12,
        VMSCommService = 1 << 13,
        ForestDev = 1 << 14,
        ForestPushNStorage = 1 << 15,
        FUNCTION_SRV_PACKS = 1 << 16,
        VMSVideoPlatform = 1 << 17,
        CloudServiceView = 1 << 18,
        DeviceUpgrade = 1 << 19,
        AllAccess = 0x7FFFFFF8,
    }

    /// <summary>
    /// Push-stream quality chosen for RTMP (HD, FHD, QHD, UHD).
    /// </summary>
    public enum RtmpPushStreamSolutionType
    {
        RTMP_PUSH_STREAM_SOLUTION_PRIMARY = 0,
        RTMP_PUSH_STREAM_SOLUTION_STANDARD = 1,
        RTMP_PUSH_STREAM_SOLUTION_TOP = 2,
        RTMP_PUSH_STREAM_SOLUTION_HIGH = 3,
    }

    /// <summary>
    /// Privilege of a local VMS account (AccountInfoInDb.Privilege).
    /// </summary>
    public enum AccountPrivilege
    {
        ePriName_Admin = 0,
        ePriName_Operator = 1,
        ePriName_Visitor = 2,
    }
}

namespace EvraVia.ViewsModule.DeviceSetup
{
    public enum ScheduleSelectType
    {
        Schedule,
        Event,
        None,
    }

    /// <summary>
    /// InitStatus is the default, and OKEnd and FailEnd are final states.
    /// </summary>
    public enum SetupWindowUpgradeStatus
    {
        InitStatus,
        LoadingProgress,
        OKEnd,
        FailEnd,
    }
}

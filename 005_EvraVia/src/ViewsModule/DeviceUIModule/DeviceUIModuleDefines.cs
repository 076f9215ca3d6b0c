/*
 * Status values for applying a device configuration: the process stage and the result shown in the
 * UI.
 */
namespace EvraVia.ViewsModule.DeviceUIModule
{
    public enum DevConfigSetProcessStatus
    {
        InitStatus,
        EndStatus,
    }

    public enum DevConfigSetUIStatus
    {
        InitStatus,
        SettingStatus,
        OKStatus,
        FailStatus,
    }
}

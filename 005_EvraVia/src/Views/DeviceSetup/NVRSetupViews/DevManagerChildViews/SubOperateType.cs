/*
 * Operations on an NVR's devices: add, delete, or enable auto-add.
 */
namespace EvraVia.Views.DeviceSetup.NVRSetupViews.DevManagerChildViews
{
    public enum SubOperateType
    {
        AddDevToNVR,
        DelDevFromNVR,
        EnableAutoAddDev,
    }
}

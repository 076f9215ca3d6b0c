namespace CynoNia.SDK
{
    public enum DevKitType
    {

        /// <summary>
        /// KIT_NULL is the unset state; the low-power kinds start at 1000.
        /// </summary>
        KIT_NULL = 0,       // 初始化
        KIT_WIFI = 1,       // 传统WiFi款
        KIT_POE = 2,        // 传统POE款

        KIT_OTHER = 100,    // 其他

        DoorBell=1000,      //低功耗门铃款
        LowPower = 1001,     //低功耗IPCam款
        DEV_KITTYPE_MXMODULE = 1002,
        FirmwareNVR = 1003,
        DEV_KIT_HH_IPC_I01_HW_PIR = 1004,
        _720p_SD_EZVIZ = 1005,
        /// <summary>
        /// Kit kinds the setup views test for. Their numbers come from the device data and are not
        /// known here, so these values are placeholders that match no real kit until confirmed.
        /// </summary>
        DEVKIT_TYPE_AIWATCHER = 1006,
        DEV_KITTYPE_OTHER_MID_NVR = 1007,
        DevNVROneChannle = 1008,
        SmartWire = 1009,
        k2MP30FPS = 1010,
        sf42p = 1011,
        Playback202208 = 1012,
        _DEVKITTYPE_VMS_INDIGO = 1013,
    }
}

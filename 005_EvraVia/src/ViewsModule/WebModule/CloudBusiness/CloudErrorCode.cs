namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    /// <summary>
    /// Service status codes of a device's cloud service reply (DevCloudServiceInfo.status; 0 = in service).
    /// 4 (free offer) is the value VMSExpandBarView tests; the no-storage number is not in the
    /// sources and stands as a distinct placeholder.
    /// </summary>
    public enum ERROR_CODE : long
    {
        ERROR_CODE_NO_CLOUD_STORAGE = 1,
        ERROR_CODE_CAN_ACTIVITE_FREE_SRV = 4,
    }
}

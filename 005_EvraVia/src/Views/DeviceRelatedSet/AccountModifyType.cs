namespace EvraVia.Views.DeviceRelatedSet
{
    /// <summary>
    /// What ModifyAccountView opens with: the device's login account to correct, or a new account
    /// to create on the device (after a reset).
    /// </summary>
    public enum AccountModifyType
    {
        HandleDeviceWarnInfo = 0,
        HandleDeviceCreateAccount,
    }
}

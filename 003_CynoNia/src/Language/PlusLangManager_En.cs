namespace CynoNia.Language
{
    /// <summary>
    /// English texts of the device overlay views that XAML reads with x:Static.
    /// </summary>
    public static class PlusLangManager_En
    {
        #region 低功耗
        /// <summary>
        /// Button that wakes a parked low-power device again.
        /// </summary>
        public static readonly string Retry_En = "Retry";

        /// <summary>
        /// Button that stops the parking (dormancy) countdown.
        /// </summary>
        public static readonly string CancelDevParkingTimer_MenuName_En = "Cancel parking timer";
        #endregion
    }
}

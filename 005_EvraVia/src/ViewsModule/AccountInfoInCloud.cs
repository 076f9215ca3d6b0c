namespace EvraVia.ViewsModule
{
    /// <summary>
    /// Profile of the cloud account logged in, as the cloud's user-info query returns it
    /// (CloudAccountBusiness.QueryAccountInfo) and the profile editor sends it back.
    /// </summary>
    public class AccountInfoInCloud
    {
        #region Properties
        public string AccountId { get; set; }
        public string OperateKey { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        /// <summary>
        /// Compared with (int)CloudUserGender.
        /// </summary>
        public int Gender { get; set; }
        public string Birthday { get; set; }
        public string PhoneNo { get; set; }
        public string MobilePhoneNo { get; set; }
        public string Country { get; set; }
        public string IpCountry { get; set; }
        public string Area { get; set; }
        public long CTime { get; set; }
        public long UpdateTime { get; set; }
        public int Status { get; set; }
        public int Type { get; set; }
        public int GeneralUsage { get; set; }
        public int OtherUserage { get; set; }
        public int AccessType { get; set; }
        public int BetaStatus { get; set; }
        public int SubscribeScm { get; set; }
        #endregion
    }
}

/*
 * Holds one device record as stored in the database and merges another record into it. The
 * constructor gives every string an empty value and most numbers 0, so a fresh record carries no
 * null strings. CopyDatasFromCloud and the non-ref CopyDatas both hand their arguments to the ref
 * overload of CopyDatas. The only difference between them is whether the source's group placement
 * is taken (local path) or this record's is kept (cloud path). The merge keeps identity and
 * address strings unless forced or blank, always copies the cloud and capability fields, and
 * copies type and numeric settings only when forced. GetMacOrNewCloudDevIdFromUid picks the key
 * used when pairing: the Mac, or the first 20 characters of Uid.
 */
using System;

namespace VMSDatabase.Model.Database
{
    /// <summary>
    /// DevInfoInDbDefine in database.
    /// </summary>
    public class DevInfoInDb
    {
        /// <summary>
        /// Cloud dev owner type
        /// </summary>
        public enum CloudDevOwnerType
        {
            IsShared = 2,       ///< 别人分享设备
        }

        /// <summary>
        /// 设备树唯一键
        /// </summary>
        public string DevMapUniqueKey { get; set; }

        /// <summary>
        /// 设备操作唯一键
        /// </summary>
        public string DevOperateUniqueKey { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Port
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// User
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// DevType
        /// </summary>
        public uint DevType { get; set; }

        /// <summary>
        /// IsEnable
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// RtspPort
        /// </summary>
        public int RtspPort { get; set; }

        /// <summary>
        /// Mac
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// Channels
        /// </summary>
        public int Channels { get; set; }

        /// <summary>
        /// TVChannel
        /// </summary>
        public uint TVChannel { get; set; }

        /// <summary>
        /// Uid
        /// </summary>
        public string Uid { get; set; }

        /// <summary>
        /// UidFromCloud
        /// </summary>
        public string UidFromCloud { get; set; }

        /// <summary>
        /// ProductName
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// FirmwareVersion
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// HardwareVersion
        /// </summary>
        public string HardwareVersion { get; set; }

        /// <summary>
        /// DevTypeName
        /// </summary>
        public string DevTypeName { get; set; }

        /// <summary>
        /// OemCode
        /// </summary>
        public int OemCode { get; set; }

        /// <summary>
        /// Model
        /// </summary>
        public int Model { get; set; }

        /// <summary>
        /// PlatType
        /// </summary>
        public uint PlatType { get; set; }

        /// <summary>
        /// IsVideoPlayed
        /// </summary>
        public bool IsVideoPlayed { get; set; }

        /// <summary>
        /// LocalAbilities
        /// </summary>
        public uint LocalAbilities { get; set; }

        /// <summary>
        /// RecordSchedule
        /// </summary>
        public string RecordSchedule { get; set; }

        /// <summary>
        /// DevGroupID
        /// </summary>
        public long DevGroupID { get; set; }

        /// <summary>
        /// CloudUserID
        /// </summary>
        public string CloudUserID { get; set; }

        /// <summary>
        /// DevIDInCloud
        /// </summary>
        public int DevIDInCloud { get; set; }

        /// <summary>
        /// HasUserTagInCloud
        /// </summary>
        public bool HasUserTagInCloud { get; set; }

        /// <summary>
        /// SharedTypeInCloud
        /// </summary>
        public int SharedTypeInCloud { get; set; }

        /// <summary>
        /// ConnTypeInCloud
        /// </summary>
        public string ConnTypeInCloud { get; set; }

        /// <summary>
        /// Ivid
        /// </summary>
        public string Ivid { get; set; }

        /// <summary>
        /// SupportStore
        /// </summary>
        public bool SupportStore { get; set; }

        /// <summary>
        /// SupportRichMedia
        /// </summary>
        public bool SupportRichMedia { get; set; }

        /// <summary>
        /// SupportAi
        /// </summary>
        public bool SupportAi { get; set; }

        /// <summary>
        /// Support24HStore
        /// </summary>
        public bool Support24HStore { get; set; }

        /// <summary>
        /// DevOtherAbility
        /// </summary>
        public uint DevOtherAbility { get; set; }

        /// <summary>
        /// DdnsIP
        /// </summary>
        public string DdnsIP { get; set; }

        /// <summary>
        /// DdnsPort
        /// </summary>
        public int DdnsPort { get; set; }

        /// <summary>
        /// DevGroupIndex
        /// </summary>
        public int DevGroupIndex { get; set; }

        /// <summary>
        /// LastUpdateTick
        /// </summary>
        public int LastUpdateTick { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DevInfoInDb()
        {
            try
            {
                // Strings start as empty rather than null, so a fresh record already has the form
                // the merge gives blank strings.
                DevMapUniqueKey = "";
                DevOperateUniqueKey = "";
                IP = "";
                Port = 0;
                Name = "";
                User = "";
                Password = "";
                DevType = 0;
                IsEnable = true;
                RtspPort = 0;
                Mac = "";
                Channels = 0;
                // TVChannel is the one number that defaults to 1 instead of 0, and IsEnable starts
                // true; LastUpdateTick is not set here and keeps the int default of 0, and the
                // merge below never changes it either.
                TVChannel = 1;
                Uid = "";
                UidFromCloud = "";
                ProductName = "";
                FirmwareVersion = "";
                HardwareVersion = "";
                DevTypeName = "";
                OemCode = 0;
                Model = 0;
                PlatType = 0;
                IsVideoPlayed = false;
                LocalAbilities = 0;
                RecordSchedule = "";
                DevGroupID = 0;
                CloudUserID = "";
                DevIDInCloud = 0;
                HasUserTagInCloud = false;
                SharedTypeInCloud = 0;
                ConnTypeInCloud = "";
                Ivid = "";
                SupportStore = false;
                SupportRichMedia = false;
                SupportAi = false;
                Support24HStore = false;
                DevOtherAbility = 0;
                DdnsIP = "";
                DdnsPort = 0;
                DevGroupIndex = 0;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 按云端信息拷贝调整信息出数据
        /// </summary>
        /// <param name="objDevInfoInDb"></param>
        /// <param name="bIsForceToCopyAll"></param>
        /// <param name="bIsForceToCopyAccount"></param>
        public void CopyDatasFromCloud(DevInfoInDb objDevInfoInDb, bool bIsForceToCopyAll = true, bool bIsForceToCopyAccount = false)
        {
            // Exceptions from the merge are already swallowed inside the ref overload, so this
            // outer catch adds no further handling.
            try
            {
                // 只拷贝设备列表里需要从云端获取的数据. 其他数据还是取本地设置的数据为好.
                bool bIsCopyFromCloudAccount = true;
                // Passing true makes the merge leave DevGroupIndex and DevGroupID as they are in
                // this record, so local group placement survives a cloud refresh; for example
                // DevGroupIndex 3 here and 0 in the source stays 3.
                CopyDatas(ref objDevInfoInDb, bIsForceToCopyAll, bIsForceToCopyAccount, bIsCopyFromCloudAccount);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 拷贝数据
        /// </summary>
        /// <param name="objDevInfoInDb"></param>
        public void CopyDatas(DevInfoInDb objDevInfoInDb, bool bIsForceToCopyAll = true, bool bIsForceToCopyAccount = false)
        {
            // With the defaults (bIsForceToCopyAll true, bIsForceToCopyAccount false) every
            // guarded string is open to a non-blank source value.
            try
            {
                bool bIsCopyFromCloudAccount = false;
                // With false, the source also supplies DevGroupIndex on every call and DevGroupID
                // when bIsForceToCopyAll is set. The worker never reassigns its ref parameter, so
                // the caller's reference is unchanged.
                CopyDatas(ref objDevInfoInDb, bIsForceToCopyAll, bIsForceToCopyAccount, bIsCopyFromCloudAccount);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copy datas.
        /// </summary>
        /// <param name="objDevInfoInDb"></param>
        public void CopyDatas(ref DevInfoInDb objDevInfoInDb, bool bIsForceToCopyAll = true, bool bIsForceToCopyAccount = false, bool bIsCopyFromCloudAccount = false)
        {
            // Merges objDevInfoInDb into this record field by field, with the three flags deciding
            // which groups may be overwritten. A null source throws at its first read and the
            // catch hides it; fields merged before that point stay changed and the rest keep their
            // old values.
            try
            {
                // 根设备树唯一键
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(DevMapUniqueKey))
                {
                    DevMapUniqueKey = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.DevMapUniqueKey) ? DevMapUniqueKey : objDevInfoInDb.DevMapUniqueKey;
                }
                // Whatever DBStringHelper.IsEmptyOrSpace reports as blank is rewritten to an empty
                // string, so each guarded field leaves the merge either with content or as "".
                if (DBStringHelper.IsEmptyOrSpace(DevMapUniqueKey))
                {
                    DevMapUniqueKey = "";
                }

                // 设备操作唯一键
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(DevOperateUniqueKey))
                {
                    DevOperateUniqueKey = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.DevOperateUniqueKey) ? DevOperateUniqueKey : objDevInfoInDb.DevOperateUniqueKey;
                }
                if (DBStringHelper.IsEmptyOrSpace(DevOperateUniqueKey))
                {
                    DevOperateUniqueKey = "";
                }

                // IP
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(IP))
                {
                    IP = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.IP) ? IP : objDevInfoInDb.IP;
                }
                if (DBStringHelper.IsEmptyOrSpace(IP))
                {
                    IP = "";
                }

                // Name
                if (!DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.Name))
                {
                    Name = objDevInfoInDb.Name;
                }
                if (DBStringHelper.IsEmptyOrSpace(Name))
                {
                    Name = "";
                }

                // User
                if (bIsForceToCopyAll || bIsForceToCopyAccount || DBStringHelper.IsEmptyOrSpace(User))
                {
                    // User and Password can also be opened by bIsForceToCopyAccount alone, so a
                    // caller can refresh credentials without forcing the rest of the record; a
                    // blank source still never clears them.
                    User = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.User) ? User : objDevInfoInDb.User;
                }
                if (DBStringHelper.IsEmptyOrSpace(User))
                {
                    User = "";
                }

                // Password
                if (bIsForceToCopyAll || bIsForceToCopyAccount || DBStringHelper.IsEmptyOrSpace(Password))
                {
                    Password = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.Password) ? Password : objDevInfoInDb.Password;
                }
                if (DBStringHelper.IsEmptyOrSpace(Password))
                {
                    Password = "";
                }

                // Mac
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(Mac))
                {
                    Mac = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.Mac) ? Mac : objDevInfoInDb.Mac;
                }
                if (DBStringHelper.IsEmptyOrSpace(Mac))
                {
                    Mac = "";
                }

                // Uid
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(Uid))
                {
                    // GetMacOrNewCloudDevIdFromUid reads the first 20 characters of Uid, so
                    // keeping a non-blank local Uid here also keeps that pairing key unchanged.
                    Uid = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.Uid) ? Uid : objDevInfoInDb.Uid;
                }
                if (DBStringHelper.IsEmptyOrSpace(Uid))
                {
                    Uid = "";
                }

                // ProductName
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(ProductName))
                {
                    ProductName = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.ProductName) ? ProductName : objDevInfoInDb.ProductName;
                }
                if (DBStringHelper.IsEmptyOrSpace(ProductName))
                {
                    ProductName = "";
                }

                // CloudUserID
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(CloudUserID))
                {
                    CloudUserID = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.CloudUserID) ? CloudUserID : objDevInfoInDb.CloudUserID;
                }
                if (DBStringHelper.IsEmptyOrSpace(CloudUserID))
                {
                    CloudUserID = "";
                }

                // RecordSchedule
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(RecordSchedule))
                {
                    RecordSchedule = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.RecordSchedule) ? RecordSchedule : objDevInfoInDb.RecordSchedule;
                }
                if (DBStringHelper.IsEmptyOrSpace(RecordSchedule))
                {
                    RecordSchedule = "";
                }

                // Ivid
                if (bIsForceToCopyAll || DBStringHelper.IsEmptyOrSpace(Ivid))
                {
                    Ivid = DBStringHelper.IsEmptyOrSpace(objDevInfoInDb.Ivid) ? Ivid : objDevInfoInDb.Ivid;
                }
                if (DBStringHelper.IsEmptyOrSpace(Ivid))
                {
                    Ivid = "";
                }

                // From here on fields are copied with no blank check, so a null or empty source
                // value replaces the local one, and these strings are not reset to "" afterwards.
                ConnTypeInCloud = objDevInfoInDb.ConnTypeInCloud;

                FirmwareVersion = objDevInfoInDb.FirmwareVersion;
                HardwareVersion = objDevInfoInDb.HardwareVersion;

                DdnsIP = objDevInfoInDb.DdnsIP;
                DdnsPort = objDevInfoInDb.DdnsPort;

                // Only the local path copies DevGroupIndex, and there it does so whatever
                // bIsForceToCopyAll is.
                if (!bIsCopyFromCloudAccount)
                {
                    // 云端帐号时 DevGroupIndex 从按云端数据拷入出来
                    DevGroupIndex = objDevInfoInDb.DevGroupIndex;
                }

                // The cloud identity and sharing fields and the four Support flags always follow
                // the source, whichever flags are passed.
                DevIDInCloud = objDevInfoInDb.DevIDInCloud;
                HasUserTagInCloud = objDevInfoInDb.HasUserTagInCloud;
                SharedTypeInCloud = objDevInfoInDb.SharedTypeInCloud;

                SupportStore = objDevInfoInDb.SupportStore;
                SupportRichMedia = objDevInfoInDb.SupportRichMedia;
                SupportAi = objDevInfoInDb.SupportAi;
                Support24HStore = objDevInfoInDb.Support24HStore;

                // Type, port, channel and ability settings change only under bIsForceToCopyAll;
                // with it false they keep their local values even when those are 0.
                if (bIsForceToCopyAll)
                {
                    DevTypeName = objDevInfoInDb.DevTypeName;
                    UidFromCloud = objDevInfoInDb.UidFromCloud;
                    Port = objDevInfoInDb.Port;
                    DevType = objDevInfoInDb.DevType;
                    IsEnable = objDevInfoInDb.IsEnable;
                    RtspPort = objDevInfoInDb.RtspPort;
                    Channels = objDevInfoInDb.Channels;
                    TVChannel = objDevInfoInDb.TVChannel;
                    OemCode = objDevInfoInDb.OemCode;
                    Model = objDevInfoInDb.Model;
                    PlatType = objDevInfoInDb.PlatType;
                    IsVideoPlayed = objDevInfoInDb.IsVideoPlayed;
                    LocalAbilities = objDevInfoInDb.LocalAbilities;
                    // DevGroupID is replaced only when both bIsForceToCopyAll is set and the call
                    // came through the local path.
                    if (!bIsCopyFromCloudAccount)
                    {
                        // 云端帐号时 DevGroupID 从按云端数据拷入出来
                        DevGroupID = objDevInfoInDb.DevGroupID;
                    }

                    // DevOtherAbility sits in the forced group, unlike the Support flags above, so
                    // its source bits are ignored unless bIsForceToCopyAll is set.
                    DevOtherAbility = objDevInfoInDb.DevOtherAbility;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 配对时获取信道MAC或新的云端设备ID
        /// </summary>
        /// <param name="bIsSupportCloudServerNewDevId">是否支持新的云端设备ID</param>
        /// <param name="bIsUseCloudServerNewDevId">是否使用新的云端设备ID并返回出去.</param>
        /// <param name="sUIDTT3Value5">使用新设备ID时返回设备MAC</param>
        /// <returns>默认范围新信道MAC. 如使用新设备ID时,返回新的云端设备ID. </returns>
        public string GetMacOrNewCloudDevIdFromUid(bool bIsSupportCloudServerNewDevId, out bool bIsUseCloudServerNewDevId, out string sUIDTT3Value5)
        {
            // The out values are assigned before the try, so they hold false and an empty string
            // on every early return.
            string sMacOrNewCloudDevId = string.Empty;
            bIsUseCloudServerNewDevId = false;
            sUIDTT3Value5 = string.Empty;

            try
            {
                // Without new cloud ID support the Mac is returned and the out values stay false
                // and empty.
                if (!bIsSupportCloudServerNewDevId)
                {
                    return Mac;
                }

                // A blank Uid also falls back to the Mac, again with the out values left false and
                // empty.
                if (DBStringHelper.IsEmptyOrSpace(Uid))
                {
                    return Mac;
                }

                // The flag and sUIDTT3Value5 are set before the substring, so they keep these
                // values even if the next line throws.
                bIsUseCloudServerNewDevId = true;
                sUIDTT3Value5 = Mac;
                // Takes the first 20 characters of Uid, so a 24-character Uid yields its leading
                // 20. A Uid shorter than 20 characters makes Substring throw
                // ArgumentOutOfRangeException, which the catch swallows.
                sMacOrNewCloudDevId = Uid.Substring(0, 20);
            }
            catch (Exception)
            {
            }

            // Reached only on the new-ID path. It returns the Uid prefix, or the empty string set
            // at the start when the substring threw, while bIsUseCloudServerNewDevId is already
            // true and sUIDTT3Value5 already holds the Mac.
            return sMacOrNewCloudDevId;
        }
    }
}

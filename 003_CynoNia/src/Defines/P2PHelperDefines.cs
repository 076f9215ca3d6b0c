/*
 * Defines the device records passed between device search, the factory tool and the VMS database.
 * DevInfoFromSearchNDb is a JSON-serializable record whose keys are fixed by JsonProperty
 * attributes. Its two static methods copy a subset of fields to and from VMSDatabase's
 * DevInfoInDb. The copies are not symmetric: the database-to-search direction also fills the
 * device name and a type name looked up from the device type, while the reverse writes back only
 * eight connection and identity fields.
 */
using System;
using CynoNia.Model.Wins;

namespace CynoNia.Defines
{
    public class DevInfosToGenUI
    {
        public string _sDevUniqueKey = string.Empty;
        public long _nGroupId = 0;
        public int _nIndexInGroup = 0;
        public bool _bIsLastDeviceToRefreshGroupIndexInDatabase = false;
    }

    public class DevInfoFromSearchNDb
    {
        /// <summary>
        /// The constructor puts this placeholder into both _DevUUid and _DevBlueToothMac, and each
        /// field holds it until something assigns another value.
        /// </summary>
        public const string _sDefaultDevUUid = "未获取，请稍候";
        public DevInfoFromSearchNDb()
        {
            try
            {
                // _HasUUidInDev is set to false explicitly; the other bool flags keep the default
                // false, and strings other than the two placeholders default to null.
                _HasUUidInDev = false;
                _DevUUid = _sDefaultDevUUid;
                _DevBlueToothMac = _sDefaultDevUUid;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
        /// <summary>
        /// Each JsonProperty names its key with the same text as the property, so renaming a
        /// property in code leaves the serialized key unchanged.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_IsPublishing")]
        public bool _IsPublishing { get; set; }
        [Newtonsoft.Json.JsonProperty("_HasUUidInDev")]
        public bool _HasUUidInDev { get; set; }
        [Newtonsoft.Json.JsonProperty("_IsEqualUUidToDB")]
        public bool _IsEqualUUidToDB { get; set; }
        [Newtonsoft.Json.JsonProperty("_IsEqualBlueToothMacToDB")]
        public bool _IsEqualBlueToothMacToDB { get; set; }
      
        [Newtonsoft.Json.JsonProperty("_Port")]
        public int _Port { get; set; }
        [Newtonsoft.Json.JsonProperty("_DevSDKType")]
        public uint _DevSDKType { get; set; }
        [Newtonsoft.Json.JsonProperty("_PublishStatus")]
        public int _PublishStatus { get; set; }
        [Newtonsoft.Json.JsonProperty("_TestStatus")]
        public int _TestStatus { get; set; }

        [Newtonsoft.Json.JsonProperty("_DevUniqueKey")]
        public string _DevUniqueKey { get; set; }
        [Newtonsoft.Json.JsonProperty("_UID")]
        public string _UID { get; set; }
        [Newtonsoft.Json.JsonProperty("_MAC")]
        public string _MAC { get; set; }
        [Newtonsoft.Json.JsonProperty("_DDNS")]
        public string _DDNS { get; set; }
        [Newtonsoft.Json.JsonProperty("_IP")]
        public string _IP { get; set; }
        [Newtonsoft.Json.JsonProperty("_SN")]
        public string _SN { get; set; }
        [Newtonsoft.Json.JsonProperty("_UUid")]
        public string _UUid{ get; set; }
        [Newtonsoft.Json.JsonProperty("_DevUUid")]
        public string _DevUUid { get; set; }
        [Newtonsoft.Json.JsonProperty("_BlueToothMac")]
        public string _BlueToothMac { get; set; }
        [Newtonsoft.Json.JsonProperty("_DevBlueToothMac")]
        public string _DevBlueToothMac { get; set; }
        [Newtonsoft.Json.JsonProperty("_DDNSUser")]
        public string _DDNSUser { get; set; }
        [Newtonsoft.Json.JsonProperty("_DDNSPwd")]
        public string _DDNSPwd { get; set; }
        [Newtonsoft.Json.JsonProperty("_User")]
        public string _User { get; set; }
        [Newtonsoft.Json.JsonProperty("_Password")]
        public string _Password { get; set; }
        [Newtonsoft.Json.JsonProperty("_RandomUser")]
        public string _RandomUser { get; set; }
        [Newtonsoft.Json.JsonProperty("_RandomPassword")]
        public string _RandomPassword { get; set; }
        [Newtonsoft.Json.JsonProperty("_Index")]
        public string _Index { get; set; }
        [Newtonsoft.Json.JsonProperty("_License")]
        public string _License { get; set; }
        [Newtonsoft.Json.JsonProperty("_SSLFile")]
        public string _SSLFile { get; set; }

        [Newtonsoft.Json.JsonProperty("_DevName")]
        public string _DevName { get; set; }
        [Newtonsoft.Json.JsonProperty("_DevTypeName")]
        public string _DevTypeName { get; set; }
        [Newtonsoft.Json.JsonProperty("_ScanInputType")]
        public ScanInputType _ScanInputType { get; set; }


        /// <summary>
        /// Builds a new record from a database row, setting the out value to null first. If
        /// objDevInfoInDb is null, reading its fields throws before assignment and the caller gets
        /// null. If the type-name lookup throws, the caller gets an object with the connection
        /// fields set but no type name, device name or unique key.
        /// </summary>
        public static void CopyFromVMSDataToFactory(ref VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb,
            out DevInfoFromSearchNDb objDevInfoFromSearchNDb)
        {
            objDevInfoFromSearchNDb = null;
            try
            {
                objDevInfoFromSearchNDb = new DevInfoFromSearchNDb {
                    _IP = objDevInfoInDb.IP,
                    _UID = objDevInfoInDb.Uid,
                    _MAC = objDevInfoInDb.Mac,
                    _User = objDevInfoInDb.User,
                    _Password = objDevInfoInDb.Password,
                    _Port = objDevInfoInDb.Port,
                    _DevSDKType = objDevInfoInDb.DevType
                };
                // DevType is stored as an unsigned number and cast to SDKDefinedDevType for the
                // name lookup.
                string sDevTypeInfo = CynoNia.SDK.RennoRexConverter.GetDevTypeName((SDK.SDKDefinedDevType)objDevInfoInDb.DevType);
                objDevInfoFromSearchNDb._DevTypeName = sDevTypeInfo;
                objDevInfoFromSearchNDb._DevName = objDevInfoInDb.Name;
                objDevInfoFromSearchNDb._DevUniqueKey = objDevInfoInDb.DevMapUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }


            return;
        }

        /// <summary>
        /// Writes the search record's fields into an existing database row in place. An exception
        /// part way through leaves the row partly updated, with the fields before the failing one
        /// already changed.
        /// </summary>
        public static void CopyFromFactoryToVMSData(ref DevInfoFromSearchNDb objDevInfoFromSearchNDb,
            ref VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb)
        {
            try
            {
                objDevInfoInDb.IP = objDevInfoFromSearchNDb._IP;
                objDevInfoInDb.Uid = objDevInfoFromSearchNDb._UID;
                objDevInfoInDb.Mac = objDevInfoFromSearchNDb._MAC;
                objDevInfoInDb.User = objDevInfoFromSearchNDb._User;
                objDevInfoInDb.Password = objDevInfoFromSearchNDb._Password;
                objDevInfoInDb.Port = objDevInfoFromSearchNDb._Port;
                objDevInfoInDb.DevType = objDevInfoFromSearchNDb._DevSDKType;
                objDevInfoInDb.DevMapUniqueKey = objDevInfoFromSearchNDb._DevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return ;
        }

    }
}

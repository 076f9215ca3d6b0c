/*
 * Plain data holders that Newtonsoft.Json fills from a cloud firmware-lookup reply, with each
 * JsonProperty mapping a JSON key to the property of the same spelling. The NVR reply holds a
 * single firmware record, while the other reply holds a list of records.
 */
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;

namespace CynoNia.Defines.DeviceDefines
{
    #region UpgradeInfos
    public class IVYNVROnlineUpgradeCloudInfos
    {
        /// <summary>
        /// Kept as a string, so the code is stored exactly as the service sends it, with no numeric
        /// parsing.
        /// </summary>
        [JsonProperty("errorCode")] public string errorCode { get; set; }
        [JsonProperty("firmware")] public IVYNVROnlineUpgradeCloudInfo firmware { get; set; }
    }

    public class IVYNVROnlineUpgradeCloudInfo
    {
        [JsonProperty("id")] public int id { get; set; }
        [JsonProperty("interim")] public bool interim { get; set; }
        [JsonProperty("active")] public bool active { get; set; }
        /// <summary>
        /// Typed as object, so a string, a nested object or null in the reply all deserialize
        /// without a type error.
        /// </summary>
        [JsonProperty("desc")] public object desc { get; set; }
        [JsonProperty("name")] public string name { get; set; }
        [JsonProperty("downloadUri")] public string downloadUri { get; set; }
        [JsonProperty("backupUri")] public string backupUri { get; set; }
        [JsonProperty("uploadUtilName")] public string uploadUtilName { get; set; }
        [JsonProperty("backupUploadUtilName")] public string backupUploadUtilName { get; set; }
        /// <summary>
        /// Stored as received; nothing here compares it against downloaded data.
        /// </summary>
        [JsonProperty("md5")] public string md5 { get; set; }
        [JsonProperty("version")] public string version { get; set; }
        [JsonProperty("firmwarePlatform")] public string firmwarePlatform { get; set; }
    }

    
    public class IVYOnlineUpgradeCloudInfos
    {
        [JsonProperty("errorCode")] public string errorCode { get; set; }
        /// <summary>
        /// No initializer, so this stays null when the reply lacks the key.
        /// </summary>
        [JsonProperty("firmwareList")] public List<IVYOnlineUpgradeCloudInfo> firmwareList { get; set; }
    }
    #endregion

}

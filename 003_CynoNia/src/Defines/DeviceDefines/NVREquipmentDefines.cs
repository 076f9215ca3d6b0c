/*
 * Describes the JSON shapes an NVR returns for its e-mail and FTP settings, plus integer codes for
 * disk and log views. Newtonsoft.Json fills the public fields through the names in each
 * JsonProperty attribute, so those strings, not the C# names, must match the device's keys.
 * NVRManagerViewDefines only holds constants to compare against device values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CynoNia.Defines.DeviceDefines
{
    public class NVREmailInfos
    {

        [JsonProperty("ret")]
        public int ret;

        [JsonProperty("isEnable")]
        public int isEnable;

        [JsonProperty("server")]
        public string server;

        [JsonProperty("port")]
        public int port;

        [JsonProperty("isNeedAuth")]
        public int isNeedAuth;

        [JsonProperty("tls")]
        public int tls;

        [JsonProperty("user")]
        public string user;

        [JsonProperty("password")]
        public string password;

        [JsonProperty("sender")]
        public string sender;

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft.Json matches it by its own name; it starts empty, so
        /// a reply without this key leaves an empty list, not null.
        /// </summary>
        public List<string> reciever { get; set; } = new List<string>();
    }

    public class NVRFtpInfos
    {
        [JsonProperty("ret")]
        public int ret;

        [JsonProperty("ftpAddr")]
        public string ftpAddr;

        [JsonProperty("mode")]
        public int mode;

        [JsonProperty("ftpPort")]
        public int ftpPort;

        [JsonProperty("userName")]
        public string userName;

        [JsonProperty("password")]
        public string password;
    }

    public class NVRManagerViewDefines
    {
        public const int _disk_type_sata = 0;
        public const int _disk_type_esata = 1;
        public const int _disk_type_u = 2;

        public const int _disk_status_unformatted = 0;
        public const int _disk_status_record = 1;
        public const int _disk_status_backup = 2;

        public const int _disk_situation_stop = 0;
        public const int _disk_situation_cover = 1;
        /// <summary>
        /// -1 lies outside the specific log types 0 to 2, so it cannot clash with any of them.
        /// </summary>
        public const int _log_type_all = -1;
        public const int _log_type_alarm = 0;
        public const int _log_type_system = 1;
        public const int _log_type_operation = 2;

    }
}

/*
 * Defines the data shapes used for cloud recording, cloud services, smart-AI switches and RTMP
 * push streaming. Most classes are plain containers that Newtonsoft.Json fills from, or writes to,
 * service and device JSON. JsonProperty attributes pin the wire key names; classes without them
 * map by property name. CloudRecordInfos alone raises change notifications for UI binding, and
 * only for two of its properties. RTMPConfig carries the only logic: its constructor sets defaults
 * that survive deserialization when keys are missing, and three switch methods translate between
 * the stored resolution code, the push-stream solution enum, UI notice text and width-by-height
 * strings.
 */
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CynoNia.Defines.CloudDefines
{
    /// <summary>
    /// A recording entry shown in the UI; the plain auto-properties here change without notifying
    /// bindings, so a bound view is not told when those values change later.
    /// </summary>
    public class CloudRecordInfos : IVYBaseMvvmModule
    {
        /// <summary>
        /// _nRecordTime, _nRecordStartTime, _objRecordStartTime and _sRecordStartTime are set
        /// independently; nothing here keeps the numeric, DateTime and string forms of the start
        /// time in step.
        /// </summary>
        public int _nRecordTime { get; set; }
        public ulong _nRecordStartTime { get; set; }
        public System.DateTime _objRecordStartTime { get; set; }
        public string _sRecordStartTime { get; set; }
        public CloudRecordTypeInVMS _nCloudRecordTypeInVMS { get; set; }

        /// <summary>
        /// Backing store for _IsPlayingThisRecord; writing this directly skips the change
        /// notification.
        /// </summary>
        private bool _bIsPlayingThisRecord { get; set; }
        public bool _IsPlayingThisRecord
        {
            get
            {
                return _bIsPlayingThisRecord;
            }

            set
            {
                _bIsPlayingThisRecord = value;
                // The string must match the public property name exactly, or bound views will not
                // refresh.
                OnPropertyChanged("_IsPlayingThisRecord");
            }
        }

        private bool _bSetSelectedUI { get; set; }
        public bool _SetSelectedUI
        {
            get
            {
                return _bSetSelectedUI;
            }

            set
            {
                _bSetSelectedUI = value;
                // Same rule as above: the literal must stay in step with the property name if the
                // property is renamed.
                OnPropertyChanged("_SetSelectedUI");
            }
        }
    }

    public class CloudRecordDateInfos
    {
        /// <summary>
        /// _objLatestDate is a separate property, not derived from the dictionary keys, so it must
        /// be updated alongside them.
        /// </summary>
        public System.DateTime _objLatestDate { get; set; }

        /// <summary>
        /// Null until a caller assigns it; the concurrent dictionary lets several threads add or
        /// read dates without extra locking.
        /// </summary>
        public ConcurrentDictionary<System.DateTime, bool> _dicRecordDateInfos;
    }

    public class PushNStorageAuthKeyNInfos
    {
        /// <summary>
        /// Both lists are null until assigned, so readers must check before iterating.
        /// </summary>
        public List<string> listAllAuthKeys;
        public List<string> listNotActivateAuthKeys;

        /// <summary>
        /// Set independently of listNotActivateAuthKeys; nothing here ties it to that list being
        /// non-empty.
        /// </summary>
        public bool _bHasNotActivateGrandID;
    }


    public class CloudRecordTimeInfo
    {
        public string sEndTime { get; set; }
        public string sType { get; set; }
    }


    public class AIFacePosition
    {
        /// <summary>
        /// Position and size are doubles, so they can hold fractional or scaled values; no unit is
        /// fixed here.
        /// </summary>
        public double _nLeftPosition { get; set; }
        public double _nTopPosition { get; set; }
        public double _nWidth { get; set; }
        public double _nHeight { get; set; }
    }

    public class AIFacePositions
    {
        /// <summary>
        /// Created empty with the object, so callers can add positions straight away.
        /// </summary>
        public List<AIFacePosition> _listAIFacePositions = new List<AIFacePosition>();
    }


    // cloud definitions ==============================================================
    public class IV001CloudModel
    {
        [JsonProperty("code")]
        public string code { get; set; }

        /// <summary>
        /// No JsonProperty, so Newtonsoft maps it by the property name; the initializer means a
        /// missing key leaves an empty list rather than null.
        /// </summary>
        public List<string> list { get; set; } = new List<string>();
    }

    public class DeviceCloudModel
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("details")]
        public string details { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("remark")]
        public string remark { get; set; }
    }

    public class AccountCodesCloudModel
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("businessName")]
        public string businessName { get; set; }

        [JsonProperty("businessNumber")]
        public string businessNumber { get; set; }

        [JsonProperty("companyName")]
        public string companyName { get; set; }

        [JsonProperty("companyCode")]
        public string companyCode { get; set; }

        [JsonProperty("secretKey")]
        public string secretKey { get; set; }

        [JsonProperty("salt")]
        public string salt { get; set; }

        [JsonProperty("remarks")]
        public string remarks { get; set; }

        [JsonProperty("contact")]
        public string contact { get; set; }

        [JsonProperty("contactNumber")]
        public string contactNumber { get; set; }

        [JsonProperty("licenseAmount")]
        public string licenseAmount { get; set; }

        [JsonProperty("ctime")]
        public string ctime { get; set; }

        /// <summary>
        /// licenseFormStatus is an int while most fields here are strings, so a non-numeric value
        /// in the JSON fails deserialization.
        /// </summary>
        [JsonProperty("licenseFormStatus")]
        public int licenseFormStatus { get; set; }

        [JsonProperty("oemCode")]
        public string oemCode { get; set; }
    }

    public class DeviceIdCloudModel
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("licenseNum")]
        public string licenseNum { get; set; }

        [JsonProperty("productMark")]
        public string productMark { get; set; }

        [JsonProperty("produceCode")]
        public string produceCode { get; set; }

        [JsonProperty("secretCode")]
        public string secretCode { get; set; }

        [JsonProperty("secretCode2")]
        public string secretCode2 { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("applicationFormId")]
        public string applicationFormId { get; set; }

        /// <summary>
        /// ctime is a ulong here but a string in AccountCodesCloudModel; a negative number in the
        /// JSON cannot be read into it.
        /// </summary>
        [JsonProperty("ctime")]
        public ulong ctime { get; set; }

        [JsonProperty("status")]
        public int status { get; set; }

        /// <summary>
        /// Nested device model; null when the key is absent.
        /// </summary>
        [JsonProperty("model")]
        public DeviceCloudModel model { get; set; }
    }

    public class SmartAISwitchStatus
    {
        [JsonProperty("errorCode")]
        public string errorCode { get; set; }

        [JsonProperty("errorMsg")]
        public string errorMsg { get; set; }

        public List<SmartAISwitchStatusDataItem> data { get; set; } = new List<SmartAISwitchStatusDataItem>();
    }

    public class SmartAISwitchStatusDataItem
    {
        /// <summary>
        /// Each constant has the same text as one JsonProperty key below, so code can refer to a
        /// switch by name without repeating the literal.
        /// </summary>
        public const string _sSmartAIHumanSwitchName    = "switch_human_detect";
        public const string _sSmartAIFaceSwitchName     = "switch_face_detect";
        public const string _sSmartAIAnimalSwitchName   = "switch_animal_detect";
        public const string _sSmartAIVehicleSwitchName  = "switch_car_detect";
        public const string _sSmartAIPackageSwitchName  = "switch_delivery_detect";

        [JsonProperty("mac")]
        public string mac { get; set; }

        /// <summary>
        /// Switch states arrive as strings, not numbers or booleans, so callers compare the text.
        /// </summary>
        [JsonProperty("switch_animal_detect")]
        public string switch_animal_detect { get; set; }

        [JsonProperty("switch_human_detect")]
        public string switch_human_detect { get; set; }

        [JsonProperty("switch_delivery_detect")]
        public string switch_delivery_detect { get; set; }

        [JsonProperty("switch_car_detect")]
        public string switch_car_detect { get; set; }

        [JsonProperty("switch_face_detect")]
        public string switch_face_detect { get; set; }
    }

    public class SmartAIInitStatus
    {
        [JsonProperty("errorCode")]
        public string errorCode { get; set; }

        /// <summary>
        /// Starts empty, so a response without data yields no items rather than null.
        /// </summary>
        public List<SmartAIInitStatusDataItem> data { get; set; } = new List<SmartAIInitStatusDataItem>();
    }

    public class SmartAIInitStatusDataItem
    {
        [JsonProperty("mac")]
        public string mac { get; set; }

        /// <summary>
        /// Filled by property name, as it has no JsonProperty; it starts empty, so a missing key
        /// gives no entries instead of null.
        /// </summary>
        public List<SmartAIInitStatusDataItemInfo> switches { get; set; } = new List<SmartAIInitStatusDataItemInfo>();
    }

    public class SmartAIInitStatusDataItemInfo
    {
        [JsonProperty("initialized")]
        public int initialized { get; set; }

        [JsonProperty("switchName")]
        public string switchName { get; set; }
    }

    public class AIFaceHeadProtocol
    {
        [JsonProperty("errorCode")]
        public string errorCode { get; set; }

        [JsonProperty("errorMsg")]
        public string errorMsg { get; set; }

        /// <summary>
        /// Kept as an untyped JArray so the caller can parse the items later; null when the key is
        /// absent.
        /// </summary>
        [JsonProperty("data")]
        public JArray data { get; set; }
    }

    public class RichMediaHeadProtocol
    {
        [JsonProperty("version")]
        public string version { get; set; }

        [JsonProperty("msgid")]
        public string msgid { get; set; }

        /// <summary>
        /// count arrives as a string, so callers must parse it before any arithmetic.
        /// </summary>
        [JsonProperty("count")]
        public string count { get; set; }

        [JsonProperty("type")]
        public string type { get; set; }

        [JsonProperty("data")]
        public JArray data { get; set; }
    }

    public class CloudSrvSignData
    {
        [JsonProperty("sign")]
        public string sign { get; set; }

        [JsonProperty("pushSign")]
        public string pushSign { get; set; }

        [JsonProperty("expire")]
        public string expire { get; set; }
    }

    /// <summary>
    /// subsign sits beside data, not inside it.
    /// </summary>
    public class CloudSrvSignInfo
    {
        [JsonProperty("errorCode")]
        public string errorCode { get; set; }

        /// <summary>
        /// Nested object; null when the response carries no data key.
        /// </summary>
        [JsonProperty("data")]
        public CloudSrvSignData data { get; set; }

        [JsonProperty("subsign")]
        public string subsign { get; set; }
    }

    public class CloudSecureSrvData
    {
        /// <summary>
        /// userId is a long here, unlike RTMPConfig.userId, which is an int.
        /// </summary>
        [JsonProperty("userId")]
        public long userId { get; set; }

        [JsonProperty("subtoken")]
        public string subtoken { get; set; }

        [JsonProperty("area")]
        public string area { get; set; }

        [JsonProperty("storeTag")]
        public string storeTag { get; set; }

        [JsonProperty("alexaTag")]
        public string alexaTag { get; set; }

        [JsonProperty("alexaUrl")]
        public string alexaUrl { get; set; }

        [JsonProperty("securityAlexaUrl")]
        public string securityAlexaUrl { get; set; }

        [JsonProperty("storeUrl")]
        public string storeUrl { get; set; }

        [JsonProperty("securityStoreUrl")]
        public string securityStoreUrl { get; set; }

        [JsonProperty("tag")]
        public string tag { get; set; }

        [JsonProperty("url")]
        public string url { get; set; }

        [JsonProperty("securityUrl")]
        public string securityUrl { get; set; }

        [JsonProperty("sendMsgUrl")]
        public string sendMsgUrl { get; set; }

        [JsonProperty("sendMsgUrlSecure")]
        public string sendMsgUrlSecure { get; set; }

        [JsonProperty("securitySendMsgUrl")]
        public string securitySendMsgUrl { get; set; }

        /// <summary>
        /// channelCount is the only numeric field; the rest, including the security variants of
        /// each URL, are strings.
        /// </summary>
        [JsonProperty("channelCount")]
        public int channelCount { get; set; }
    }

    public class CloudSecureSrvInfo
    {
        [JsonProperty("errorCode")]
        public string errorCode { get; set; }

        [JsonProperty("data")]
        public CloudSecureSrvData data { get; set; }
    }

    public class RichMediaSrvInfo
    {
        [JsonProperty("errorCode")]
        public string errorCode { get; set; }

        [JsonProperty("url")]
        public string url { get; set; }

        [JsonProperty("securityUrl")]
        public string securityUrl { get; set; }

        /// <summary>
        /// sysDate is an int, so a value outside the Int32 range fails deserialization.
        /// </summary>
        [JsonProperty("sysDate")]
        public int sysDate { get; set; }
    }

    public class DevRichMediaReqInfo
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("pre")]
        public int pre { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft stores a JSON object or array here as a JObject or
        /// JArray, and a plain value otherwise, for the caller to inspect.
        /// </summary>
        [JsonProperty("res")]
        public object res { get; set; }
    }


    /// ////////////Cloud RTMP////////////
    public class RTMPConfigListInfos
    {
        [JsonProperty("errorCode")]
        public string errorCode { get; set; }

        /// <summary>
        /// No initializer, so a missing data key leaves this null.
        /// </summary>
        [JsonProperty("data")]
        public List<RTMPConfig> data { get; set; }
    }

    public class RTMPConfig
    {
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("userId")]
        public int userId { get; set; }

        [JsonProperty("macAddr")]
        public string macAddr { get; set; }

        [JsonProperty("configName")]
        public string configName { get; set; }

        [JsonProperty("rtmpUrl")]
        public string rtmpUrl { get; set; }

        [JsonProperty("rtmpPWD")]
        public string rtmpPWD { get; set; }

        [JsonProperty("resolution")]
        public string resolution { get; set; }
                
        [JsonProperty("audioSwitch")]
        public int audioSwitch { get; set; }

        /// <summary>
        /// Newtonsoft calls this constructor before applying JSON, so keys missing from a config
        /// keep these defaults: id -1, audio on, and resolution "0", which GetSolutionIndexEx reads
        /// as HIGH.
        /// </summary>
        public RTMPConfig()
        {
            try
            {
                id = -1;
                // The enum is cast to int because the wire field audioSwitch is a plain int.
                audioSwitch = (int)VMSAudioSwitchType.VMS_AUDIO_SWITCH_TYPE_ON;
                resolution = "0";
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }

        /// <summary>
        /// Maps the stored resolution code to the push-stream solution enum: "0" gives HIGH, "1"
        /// gives TOP, "2" gives STANDARD, and any other text, including null, falls to PRIMARY. For
        /// example, a config saved with resolution "2" yields STANDARD.
        /// </summary>
        public int GetSolutionIndexEx()
        {
            int nSolutionIndex = -1;
            try
            {
                switch (resolution)
                {
                    case "0":
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_HIGH;
                        break;
                    case "1":
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_TOP;
                        break;
                    case "2":
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_STANDARD;
                        break;
                    default:
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_PRIMARY;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }

            return nSolutionIndex;
        }

        /// <summary>
        /// Turns a solution index back into localized notice text: HIGH shows the UHD notice, TOP
        /// the QHD notice, STANDARD the FHD notice, and PRIMARY or any unknown number the HD
        /// notice. Chained with GetSolutionIndexEx, resolution "1" becomes TOP and then the QHD
        /// notice text.
        /// </summary>
        public static string TranslateSDKSolutionIndexToUI(int nResolution)
        {
            string sTmp = string.Empty;
            try
            {
                switch (nResolution)
                {
                    case (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_HIGH:
                        sTmp = LanguageDefines._objRTMPSolutionUHDNotice.ToString();
                        break;
                    case (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_TOP:
                        sTmp = LanguageDefines._objRTMPSolutionQHDNotice.ToString();
                        break;
                    case (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_STANDARD:
                        sTmp = LanguageDefines._objRTMPSolutionFHDNotice.ToString();
                        break;
                    default:
                        sTmp = LanguageDefines._objRTMPSolutionHDNotice.ToString();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }

            return sTmp;
        }

        /// <summary>
        /// Parses a width-by-height label, accepting either '*' or 'x' between the numbers.
        /// Matching is exact, so "1920X1080" or a label with added spaces falls to PRIMARY. For
        /// example, "2560x1440" gives TOP and "1280*720" gives PRIMARY.
        /// </summary>
        public static int TranslateUISolutionToIndex(string sResolution)
        {
            int nSolutionIndex = -1;
            try
            {
                switch (sResolution)
                {
                    // Both 3840 by 2160 and 3840 by 2560 map to HIGH.
                    case "3840*2160":
                    case "3840x2160":
                    case "3840*2560":
                    case "3840x2560":
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_HIGH;
                        break;
                    case "2560*1440":
                    case "2560x1440":
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_TOP;
                        break;
                    case "1920*1080":
                    case "1920x1080":
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_STANDARD;
                        break;
                    default:
                        nSolutionIndex = (int)RtmpPushStreamSolutionType.RTMP_PUSH_STREAM_SOLUTION_PRIMARY;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }

            return nSolutionIndex;
        }
    }

    /// <summary>
    /// Cloud alarm push settings of a device (JSON, as the device reads and writes them).
    /// </summary>
    public class DevPushConfig
    {
        /// <summary>
        /// Without JsonProperty attributes, the JSON keys are these property names, so renaming a
        /// property changes the wire format.
        /// </summary>
        public int channel { get; set; }
        public int isEnable { get; set; }
        public int pushServer { get; set; }
        public string server { get; set; }
        public int port { get; set; }
        public string securityServer { get; set; }
        public int securityPort { get; set; }
        public int supportRichMedia { get; set; }
        public int richMediaEnable { get; set; }
        public int richMediaType { get; set; }
        public string jalvirexTag { get; set; }
    }

    /// <summary>
    /// Cloud storage (recording upload) settings of a device (JSON, as the device reads and writes
    /// them).
    /// </summary>
    public class DevStorageConfig
    {
        public int channel { get; set; }
        public int isEnable { get; set; }
        public int iProperty { get; set; }
        public int isEnableAudio { get; set; }
        public int isMainStream { get; set; }
        public string szPublishToken { get; set; }
        public string szGuid { get; set; }
        public string szPortal { get; set; }
        public string szSecurityPortal { get; set; }
        public string szDevId { get; set; }
        public string szStreamId { get; set; }
        public string szAccessToken { get; set; }
    }

    /// <summary>
    /// A device's cloud service state (JSON): status code (ERROR_CODE), free-offer activation code,
    /// description and validity.
    /// </summary>
    public class DevCloudServiceInfo
    {
        public long status { get; set; }
        public string activityCode { get; set; }
        public string description { get; set; }
        public string validity { get; set; }
    }

    /// <summary>
    /// A device's cloud service state with each current service (JSON).
    /// </summary>
    public class DevCloudMultiServiceInfo
    {
        public long status { get; set; }
        public string activityCode { get; set; }
        public string description { get; set; }
        public string validity { get; set; }
        public string validPeriod { get; set; }
        /// <summary>
        /// Null when the JSON has no currentServices key; each entry reuses the single-service
        /// shape.
        /// </summary>
        public List<DevCloudServiceInfo> currentServices { get; set; }
    }

    /// <summary>
    /// One cloud storage or push grant of a device (JSON); grantStatus 1 = not yet activated.
    /// </summary>
    public class DevCloudAuthRecords
    {
        public string ipcMac { get; set; }
        public string permissionCode { get; set; }
        public string grantId { get; set; }
        public int grantStatus { get; set; }
        public string streamId { get; set; }
        public string userTag { get; set; }
    }

    /// <summary>
    /// Cloud recordings of a device (JSON); recordList is read as a JSON array.
    /// </summary>
    public class CloudRecordInfo
    {
        /// <summary>
        /// Newtonsoft stores an array here as a JArray, so callers cast or convert it before
        /// reading entries.
        /// </summary>
        public object recordList { get; set; }
    }
}

/*
 * Holds the bindable state of the cloud message panel, with static steps that reach the shared
 * instance through CloudMsgUIModuleSingleton. Each property setter stores its value and raises
 * OnPropertyChanged with the property's own name. TranslateMsgToVMSType folds the cloud message
 * types into the panel's kinds, and any unlisted type becomes OtherAlarm. SavePushCloudMsg parses
 * one pushed JSON message with CloudMsgBusiness and stores it through CloudMsgUniqueModule.
 * QueryDevOrDevsLatestCloudMsg pulls newer messages in rounds, starting from the highest stored
 * message id, and stores each round's batch.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.CloudMsgModle
{
    /// <summary>
    /// State of the cloud message panel (expanded, page, filters) and the steps it runs: store a
    /// pushed message, fetch the newest messages, and sort a cloud message type into the panel's kinds.
    /// </summary>
    public class CloudMsgUIModule : IVYBaseMvvmModule
    {
        #region Properties
        private bool _bIsExpanded = false;
        /// <summary>
        /// True while the cloud message panel is open.
        /// </summary>
        public bool _IsExpanded
        {
            get { return _bIsExpanded; }
            set
            {
                _bIsExpanded = value;
                OnPropertyChanged("_IsExpanded");
            }
        }

        /// <summary>
        /// The page number starts at 1. The setter stores any value it is given without a range
        /// check.
        /// </summary>
        private int _nLogCurrentPage = 1;
        public int _LogCurrentPage
        {
            get { return _nLogCurrentPage; }
            set
            {
                _nLogCurrentPage = value;
                OnPropertyChanged("_LogCurrentPage");
            }
        }

        /// <summary>
        /// The setter only stores the flag and notifies bindings; it does not filter anything.
        /// </summary>
        private bool _bIsDeleteFilterChecked = false;
        public bool _IsDeleteFilterChecked
        {
            get { return _bIsDeleteFilterChecked; }
            set
            {
                _bIsDeleteFilterChecked = value;
                OnPropertyChanged("_IsDeleteFilterChecked");
            }
        }

        /// <summary>
        /// Starts as AllAlarm, a kind that TranslateMsgToVMSType never returns.
        /// </summary>
        private CloudMsgTypeInVMS _nCloudMsgTypeInVMS = CloudMsgTypeInVMS.AllAlarm;
        /// <summary>
        /// Kind of the message last shown in detail.
        /// </summary>
        public CloudMsgTypeInVMS _CloudMsgTypeInVMS
        {
            get { return _nCloudMsgTypeInVMS; }
            set
            {
                _nCloudMsgTypeInVMS = value;
                OnPropertyChanged("_CloudMsgTypeInVMS");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The shared module; false when it is not there.
        /// </summary>
        public static bool CheckModuleCanProceed(out CloudMsgUIModule objCloudMsgUIModule)
        {
            // The out value is cleared first, so it is null when the singleton or its module is
            // missing, or when reading them throws.
            objCloudMsgUIModule = null;
            try
            {
                // The ?. turns a missing singleton into null instead of an exception.
                objCloudMsgUIModule = CloudMsgUIModuleSingleton.Instance?._objCloudMsgUIModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objCloudMsgUIModule != null;
        }

        /// <summary>
        /// Opens or closes the cloud message panel.
        /// </summary>
        public static void SetCloudMsgExpandUI(bool bIsExpand)
        {
            try
            {
                // While the module is missing, the call is dropped and the panel state stays as it
                // was.
                if (CheckModuleCanProceed(out CloudMsgUIModule objCloudMsgUIModule))
                {
                    objCloudMsgUIModule._IsExpanded = bIsExpand;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Kind of the panel a cloud message type belongs to; sDescription is the message title,
        /// or the kind's name when the message has none.
        /// </summary>
        public static CloudMsgTypeInVMS TranslateMsgToVMSType(CloudMsgType nCloudMsgType, string sMsgTitle, out string sDescription)
        {
            // OtherAlarm is the start value, so an exception thrown inside the try also returns
            // OtherAlarm.
            CloudMsgTypeInVMS nMsgTypeInVMS = CloudMsgTypeInVMS.OtherAlarm;
            sDescription = string.Empty;
            try
            {
                switch (nCloudMsgType)
                {
                    // Two cloud types share one panel kind here. The vehicle case below does the
                    // same.
                    case CloudMsgType.MotionAlarm:
                    case CloudMsgType.ActivityAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.MotionAlarm;
                        break;
                    case CloudMsgType.SoundAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.SoundAlarm;
                        break;
                    case CloudMsgType.TemperatureAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.TemperatureAlarm;
                        break;
                    case CloudMsgType.HumidityAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.HumidityAlarm;
                        break;
                    case CloudMsgType.IOAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.IOAlarm;
                        break;
                    case CloudMsgType.HumanAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.HumanAlarm;
                        break;
                    case CloudMsgType.SmartAIHumanAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.SmartAIHumanAlarm;
                        break;
                    case CloudMsgType.DevAIFaceAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.DevFaceAlarm;
                        break;
                    case CloudMsgType.AppFaceAIAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.SmartAIFaceAlarm;
                        break;
                    case CloudMsgType.DoorbellRingMsg:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.VideoCallAlarm;
                        break;
                    case CloudMsgType.DoorbellMsg:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.VideoMsgAlarm;
                        break;
                    case CloudMsgType.LinkageAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.InterConnectionMsg;
                        break;
                    case CloudMsgType.SmartAIAnimalAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.SmartAIAnimalAlarm;
                        break;
                    case CloudMsgType.SmartAIVehicleAlarm:
                    case CloudMsgType.DevVehicleAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.SmartAIVehicleAlarm;
                        break;
                    case CloudMsgType.SmartAIPackageAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.SmartAIPackageAlarm;
                        break;
                    case CloudMsgType.BPIBatteryMsg:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.BPIBatteryAlarm;
                        break;
                    case CloudMsgType.DevPetAlarm:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.DevPetAlarm;
                        break;
                    case CloudMsgType.MessageTypeAIPushMsg:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.AIPushMsgAlarm;
                        break;
                    default:
                        nMsgTypeInVMS = CloudMsgTypeInVMS.OtherAlarm;
                        break;
                }
                // Example: SoundAlarm with an empty title gives the description "SoundAlarm",
                // taken from the enum name. With the title "Door", it gives "Door".
                sDescription = StringHelper.IsEmpty(ref sMsgTitle) ? nMsgTypeInVMS.ToString() : sMsgTitle;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nMsgTypeInVMS;
        }

        /// <summary>
        /// As above, for the type number stored in the database.
        /// </summary>
        public static CloudMsgTypeInVMS TranslateMsgToVMSType(int nCloudMsgType, string sMsgTitle, out string sDescription)
        {
            // The stored number is cast straight to the enum. A number with no named member falls
            // to the default branch and becomes OtherAlarm.
            return TranslateMsgToVMSType((CloudMsgType)nCloudMsgType, sMsgTitle, out sDescription);
        }

        /// <summary>
        /// Reads one message the push server sent and stores it in the cloud database. The record is
        /// never null, so the caller can read it even when false is returned.
        /// </summary>
        public static bool SavePushCloudMsg(string sCloudMsg, out CloudMsgInfoInDb objCloudMsgInfoInDb)
        {
            bool bOk = false;
            // The record is created before the try, so every return path hands back an object,
            // including an empty message or a parse failure.
            objCloudMsgInfoInDb = new CloudMsgInfoInDb();
            try
            {
                // An empty message returns false before any parsing is done.
                if (StringHelper.IsEmpty(ref sCloudMsg))
                {
                    return bOk;
                }
                // The JSON becomes a dynamic object. Malformed text throws into the catch, and the
                // method returns false.
                dynamic objMsgContent = JsonConvert.DeserializeObject<dynamic>(sCloudMsg);
                // The saved language setting is converted into the LocalLanguage value that the
                // parser takes along with the message.
                LocalizationHelper.TranslateLanFileTypeToLanType(LocalConfigHelper._SavedLanguage, out LocalLanguage nLanType);
                // A message the parser rejects is not stored, and false is returned.
                if (!CloudMsgBusiness.AnalysisOneMsgToMember(nLanType, objMsgContent, ref objCloudMsgInfoInDb))
                {
                    return bOk;
                }
                // StoreCloudMsgs takes a list by ref, so the single record is wrapped in a
                // one-item list.
                List<CloudMsgInfoInDb> listCloudMsgs = new List<CloudMsgInfoInDb>() { objCloudMsgInfoInDb };
                CloudMsgUniqueModule.StoreCloudMsgs(ref listCloudMsgs);
                // True means the message was parsed and handed to the store.
                bOk = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bOk;
        }

        /// <summary>
        /// Fetches the messages newer than the stored ones, of the account's devices or of the one
        /// device sUpperMac names, in at most nMaxQueryRounds requests (each continues after the
        /// last), and stores them.
        /// </summary>
        public static void QueryDevOrDevsLatestCloudMsg(int nMaxQueryRounds, string sUpperMac = "")
        {
            try
            {
                // Both ends of the id window start at the highest stored id. The business call
                // moves them by ref in each round, so the next request continues where the last
                // one ended.
                long nStoredMaxMsgId = CloudMsgUniqueModule.QueryCloudAccountStoredMaxMsgId();
                long nMinMsgId = nStoredMaxMsgId;
                long nMaxMsgId = nStoredMaxMsgId;
                // Math.Max guarantees at least one request even when nMaxQueryRounds is 0 or
                // negative. A value of 3 allows rounds 0, 1 and 2.
                for (int nRound = 0; nRound < Math.Max(1, nMaxQueryRounds); nRound++)
                {
                    List<CloudMsgInfoInDb> listLatestMsgs = new List<CloudMsgInfoInDb>();
                    // nStoredMaxMsgId is the same in every round. Only nMinMsgId and nMaxMsgId
                    // carry the position forward from one round to the next.
                    if (!CloudMsgBusiness.QueryDevOrDevsLatestCloudMsg(nStoredMaxMsgId, sUpperMac, ref nMinMsgId, ref nMaxMsgId,
                        ref listLatestMsgs, out int nResult, out string sErrorMsg, out int nCurrentQueryCount))
                    {
                        // A failed request ends the loop. Batches stored in earlier rounds are
                        // kept.
                        LogHelper.WriteDebugLog(nResult, LogWriteFilter._nCloudMsgDebugLog, "Query latest cloud msg fail", sErrorMsg);
                        break;
                    }
                    // An empty or null batch stores nothing. Whether the loop goes on depends only
                    // on nCurrentQueryCount.
                    if (listLatestMsgs != null && listLatestMsgs.Count > 0)
                    {
                        CloudMsgUniqueModule.StoreCloudMsgs(ref listLatestMsgs);
                    }
                    // A round that reports no messages ends the loop before nMaxQueryRounds is
                    // reached.
                    if (nCurrentQueryCount <= 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

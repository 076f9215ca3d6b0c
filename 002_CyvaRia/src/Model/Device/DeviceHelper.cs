using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json.Linq;

namespace CyvaRia.Model.Device
{
    /// <summary>
    /// Conversions between the client's views of device values and the device's own forms.
    /// </summary>
    public static class DeviceHelper
    {
        #region Channels
        /// <summary>
        /// The bit of a 0-based NVR channel in a channel mask.
        /// </summary>
        public static int ChannelBit(int nChannel)
        {
            return (nChannel < 0 || nChannel > 30) ? 0 : 1 << nChannel;
        }

        /// <summary>
        /// The 1-based channel number of the lowest bit set in an NVR channel mask (0 when none).
        /// </summary>
        public static int TranslateNVRBitChanToChan(int nChannelBits)
        {
            for (int nBit = 0; nBit < 32; nBit++)
            {
                if (((nChannelBits >> nBit) & 1) == 1)
                {
                    return nBit + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// The 1-based channel numbers of every bit set in an NVR channel mask.
        /// </summary>
        public static List<int> TranslateNVRBitChanToChans(int nChannelBits)
        {
            List<int> listChannels = new List<int>();
            for (int nBit = 0; nBit < 32; nBit++)
            {
                if (((nChannelBits >> nBit) & 1) == 1)
                {
                    listChannels.Add(nBit + 1);
                }
            }

            return listChannels;
        }
        #endregion

        #region PTZ points
        /// <summary>
        /// Built-in preset points every PTZ camera has (names as the device gives them).
        /// </summary>
        private static readonly string[] _arrDefaultPresetNames = { "TopMost", "BottomMost", "LeftMost", "RightMost" };

        /// <summary>
        /// Built-in cruise tracks every PTZ camera has.
        /// </summary>
        private static readonly string[] _arrDefaultCruiseNames = { "Horizontal", "Vertical" };

        /// <summary>
        /// Fills the list with the device's point (or track) names, each once, in the device's
        /// order; shown names are translated, the device's name is kept for commands.
        /// nSelectedIndex is the position of sSelectedName (0 when it is not there). With
        /// bIsAppendToList the entries already in the list stay.
        /// </summary>
        public static void InitPTZPointWhithJArray(bool bIsAppendToList, string sSelectedName, ref JArray objPointNames,
            ref ObservableCollection<PTZPointInfo> dicPTZPoints, out int nSelectedIndex)
        {
            nSelectedIndex = 0;
            try
            {
                if (dicPTZPoints == null)
                {
                    dicPTZPoints = new ObservableCollection<PTZPointInfo>();
                }
                else if (!bIsAppendToList)
                {
                    dicPTZPoints.Clear();
                }

                if (objPointNames == null)
                {
                    return;
                }

                HashSet<string> setNamesInList = new HashSet<string>();
                foreach (PTZPointInfo objPoint in dicPTZPoints)
                {
                    setNamesInList.Add(objPoint?.PTZPointNameInSDK ?? string.Empty);
                }

                foreach (JToken objToken in objPointNames)
                {
                    string sNameInSDK = objToken?.ToString();
                    if (StringHelper.IsEmpty(sNameInSDK) || !setNamesInList.Add(sNameInSDK))
                    {
                        continue;
                    }

                    AddPTZPoint(sNameInSDK, ref dicPTZPoints);
                    if (!StringHelper.IsEmpty(sSelectedName) && StringHelper.Compare(sNameInSDK, sSelectedName, true))
                    {
                        nSelectedIndex = dicPTZPoints.Count - 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The list holds the built-in preset points only.
        /// </summary>
        public static void InitPresetToDefault(ref ObservableCollection<PTZPointInfo> dicPresetPoints)
        {
            InitPTZPointsToNames(_arrDefaultPresetNames, ref dicPresetPoints);
        }

        /// <summary>
        /// The list holds the built-in cruise tracks only.
        /// </summary>
        public static void InitCruiseToDefault(ref ObservableCollection<PTZPointInfo> dicCruisePoints)
        {
            InitPTZPointsToNames(_arrDefaultCruiseNames, ref dicCruisePoints);
        }

        private static void InitPTZPointsToNames(string[] arrNamesInSDK, ref ObservableCollection<PTZPointInfo> dicPTZPoints)
        {
            try
            {
                if (dicPTZPoints == null)
                {
                    dicPTZPoints = new ObservableCollection<PTZPointInfo>();
                }

                dicPTZPoints.Clear();
                foreach (string sNameInSDK in arrNamesInSDK)
                {
                    AddPTZPoint(sNameInSDK, ref dicPTZPoints);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private static void AddPTZPoint(string sNameInSDK, ref ObservableCollection<PTZPointInfo> dicPTZPoints)
        {
            dicPTZPoints.Add(new PTZPointInfo()
            {
                PTZPointIndex = dicPTZPoints.Count,
                PTZPointName = StringHelper.GetPTZPresetPointName(sNameInSDK),
                PTZPointNameInSDK = sNameInSDK,
                PTZPointTime = PTZPointInfo._nDefaultPTZPointTime
            });
        }
        #endregion

        #region Account
        /// <summary>
        /// The password a device derives from its UID, computed by the crypto SDK (IvyCryptoRtl);
        /// returns false and leaves sPwd as given when the SDK computes none.
        /// </summary>
        public static bool GeneratePwdFromComputingUID(string sUid, ref string sPwd)
        {
            try
            {
                byte[] byteComputedPwd = new byte[256];
                RennoRexHandler.IVYCrypto_GeneratePassword(System.Text.Encoding.UTF8.GetBytes(sUid + "\0"), byteComputedPwd);
                string sComputedPwd = System.Text.Encoding.UTF8.GetString(byteComputedPwd).TrimEnd('\0');
                if (sComputedPwd.Length > 0)
                {
                    sPwd = sComputedPwd;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        #endregion

        #region Connect status
        /// <summary>
        /// The tile/window status of a device connect status: online (the name is refreshed through
        /// funRefreshName), connecting, or offline - shown as sleeping for a low-power device that
        /// is due to be dormant.
        /// </summary>
        public static void RefreshDevConnectUIStatus(DevConnectStatus nDevConnectStatus, Action funRefreshName,
            ref DevFlagsFromVMS objDevFlagsFromVMS, out ConnectUIStatus nConnectUIStatus)
        {
            nConnectUIStatus = ConnectUIStatus.CONN_UI_NORMAL;
            try
            {
                switch (nDevConnectStatus)
                {
                    case DevConnectStatus.IsOnline:
                        nConnectUIStatus = ConnectUIStatus.CONNECTED;
                        funRefreshName?.Invoke();
                        break;
                    case DevConnectStatus.IsConnecting:
                        nConnectUIStatus = ConnectUIStatus.CONNECTING;
                        break;
                    case DevConnectStatus.IsOffline:
                        nConnectUIStatus = (objDevFlagsFromVMS != null && objDevFlagsFromVMS.IsLowPowerDevice() && objDevFlagsFromVMS.IsNeedToExcuteDormant())
                            ? ConnectUIStatus.Sleeping : ConnectUIStatus.CONNECT_FAILED;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Device types
        /// <summary>
        /// True when the SDK type of the device is an IPC in the client.
        /// </summary>
        public static bool IsDeviceIPC(int nDevType)
        {
            try
            {
                return RennoRexConverter.RefreshDeviceType((SDKDefinedDevType)nDevType, out _) == VMSDevType.VMS_DEV_IPC;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// A searched device whose type the client does not know is left out of the search list.
        /// </summary>
        public static bool CheckIfNoShowToDevSearchList(SDKDefinedDevType nDevType)
        {
            return nDevType == SDKDefinedDevType.SDKDefinedDevType_Invalid || !Enum.IsDefined(typeof(SDKDefinedDevType), nDevType);
        }

        /// <summary>
        /// True when the client cannot serve the device: its type (as entered or as the login
        /// reported it) is one the client does not know. The uid does not change the answer.
        /// </summary>
        public static bool CheckIfDevIsNotSupportedByVMS(uint nDevType, string sUid)
        {
            return CheckIfNoShowToDevSearchList((SDKDefinedDevType)(int)nDevType);
        }
        #endregion

        #region Playback
        /// <summary>
        /// The device's playback speed value of a UI speed factor (1, 2, 4 ... 32; anything else plays at 1x).
        /// </summary>
        public static IVYPlaybackSpeed TranslateUIPlaybackSpeedToIVYEnum(double dSpeedRate)
        {
            switch ((int)dSpeedRate)
            {
                case 2:
                    return IVYPlaybackSpeed.IVY_RECORD_PLAY_SPEED_X2;
                case 4:
                    return IVYPlaybackSpeed.IVY_RECORD_PLAY_SPEED_X4;
                case 8:
                    return IVYPlaybackSpeed.IVY_RECORD_PLAY_SPEED_X8;
                case 16:
                    return IVYPlaybackSpeed.IVY_RECORD_PLAY_SPEED_X16;
                case 32:
                    return IVYPlaybackSpeed.IVY_RECORD_PLAY_SPEED_X32;
                default:
                    return IVYPlaybackSpeed.IVY_RECORD_PLAY_SPEED_X1;
            }
        }
        #endregion

        #region Light schedule
        /// <summary>
        /// Copies the three time ranges the UI edits (format 2) into the device's list form (format 1).
        /// </summary>
        public static void TranslateLightScheduleUICfg2ToCfg1(ref LightSchedule1Cfgs objCfg1, ref LightSchedule2Cfgs objCfg2)
        {
            try
            {
                if (objCfg1 == null || objCfg2 == null)
                {
                    return;
                }

                objCfg1.enable = objCfg2.isEnable;
                objCfg1.schedule = new List<LightSchedule1>
                {
                    new LightSchedule1 { sHour = objCfg2.startHour0, sMin = objCfg2.startMin0, eHour = objCfg2.endHour0, eMin = objCfg2.endMin0 },
                    new LightSchedule1 { sHour = objCfg2.startHour1, sMin = objCfg2.startMin1, eHour = objCfg2.endHour1, eMin = objCfg2.endMin1 },
                    new LightSchedule1 { sHour = objCfg2.startHour2, sMin = objCfg2.startMin2, eHour = objCfg2.endHour2, eMin = objCfg2.endMin2 },
                };
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Fills the UI form (format 2) from the first three ranges of the device's list form (format 1).
        /// </summary>
        public static void TranslateLightScheduleCfg1ToUICfg2(ref LightSchedule1Cfgs objCfg1, ref LightSchedule2Cfgs objCfg2)
        {
            try
            {
                if (objCfg1 == null)
                {
                    return;
                }

                if (objCfg2 == null)
                {
                    objCfg2 = new LightSchedule2Cfgs();
                }

                objCfg2.isEnable = objCfg1.enable;
                List<LightSchedule1> listSchedule = objCfg1.schedule ?? new List<LightSchedule1>();
                LightSchedule1 objRange0 = listSchedule.Count > 0 ? listSchedule[0] : new LightSchedule1();
                LightSchedule1 objRange1 = listSchedule.Count > 1 ? listSchedule[1] : new LightSchedule1();
                LightSchedule1 objRange2 = listSchedule.Count > 2 ? listSchedule[2] : new LightSchedule1();
                objCfg2.startHour0 = objRange0.sHour; objCfg2.startMin0 = objRange0.sMin; objCfg2.endHour0 = objRange0.eHour; objCfg2.endMin0 = objRange0.eMin;
                objCfg2.startHour1 = objRange1.sHour; objCfg2.startMin1 = objRange1.sMin; objCfg2.endHour1 = objRange1.eHour; objCfg2.endMin1 = objRange1.eMin;
                objCfg2.startHour2 = objRange2.sHour; objCfg2.startMin2 = objRange2.sMin; objCfg2.endHour2 = objRange2.eHour; objCfg2.endMin2 = objRange2.eMin;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Setup views
        /// <summary>
        /// Block layout of the NVR schedule grids: a channel that is a Norvenix camera with its
        /// own abilities keeps the camera's 4 by 18 layout, other channels use 8 by 18.
        /// </summary>
        public static RowColumnBlockDataType GetRowColumnBlockDataType(ref CyvaRia.Defines.SetupViewDevParams objDevParams,
            ref CyvaRia.Defines.SetupViewCommonParams objDevSetupParams)
        {
            RowColumnBlockDataType nRowColumnBlockDataType = RowColumnBlockDataType.BlockOf8By18;
            try
            {
                if (objDevParams != null && objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                {
                    nRowColumnBlockDataType = RowColumnBlockDataType.BlockOf4By18;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nRowColumnBlockDataType;
        }

        /// <summary>
        /// Whether the radar range of this camera model starts at 4 m. No model list for it is
        /// known here, so every model keeps the default range labels.
        /// </summary>
        public static bool IsRadarSensityStartBy4Meter(string sUid)
        {
            return false;
        }
        #endregion

        #region Low power
        /// <summary>
        /// Shown seconds of the dormancy countdown of a playback window.
        /// </summary>
        private const int _nBatteryDormantShowSecs = 10;

        /// <summary>
        /// Runs the dormancy countdown of a low-power device until it is due or the user leaves the
        /// timer: the window shows the last seconds before the device sleeps. The live module has
        /// no countdown of its own.
        /// </summary>
        public static void HandleBatteryTimerTaskSync(ref DevFlagsFromVMS objDevFlagsFromVMS, ref bool bIsUserExitDomainTimer,
            ref CyvaRia.StreamPlayer.LiveWndHelper.LiveWndModule objLiveWndModule,
            ref CyvaRia.StreamPlayer.PlaybackWndHelper.PlaybackWndModule objPlaybackWndModule)
        {
            try
            {
                if (objDevFlagsFromVMS == null)
                {
                    return;
                }
                while (!bIsUserExitDomainTimer)
                {
                    int nLeftSecs = (int)Math.Ceiling((objDevFlagsFromVMS._objNextDormantTime - DateTime.Now).TotalSeconds);
                    if (nLeftSecs <= 0)
                    {
                        break;
                    }
                    if (objPlaybackWndModule != null)
                    {
                        objPlaybackWndModule._IsDoDormantTimer = nLeftSecs <= _nBatteryDormantShowSecs;
                        objPlaybackWndModule._BatteryDormantTimer = Math.Min(nLeftSecs, _nBatteryDormantShowSecs);
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                if (objPlaybackWndModule != null)
                {
                    objPlaybackWndModule._IsDoDormantTimer = false;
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

using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using CynoNia.SDK;
using CyvaRia.Defines;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using EvraVia.Views.DeviceSetup;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.DeviceSetup
{
    /// <summary>
    /// State of the device setup window (camera and recorder panes): the page and menu shown,
    /// the masks, buttons and ability flags the setup views read, the log pages and the upgrade
    /// progress. One shared instance lives in DeviceSetupModuleSingleton.
    /// </summary>
    public class DeviceSetupModule : IVYBaseMvvmModule
    {
        #region Static members
        /// <summary>
        /// Menus hidden for the device the setup window is open for; cleared each time a menu list loads.
        /// </summary>
        private static readonly List<DeviceSetupMenu> _listDisabledMenus = new List<DeviceSetupMenu>();
        private static readonly object _objDisabledMenusLock = new object();

        /// <summary>
        /// The shared module of the setup window.
        /// </summary>
        public static DeviceSetupModule _objDeviceSetupModule
        {
            get { return GetDeviceSetupModule(); }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set when the device the setup window is open for was deleted.
        /// </summary>
        private bool _bIsOperatingDevDeleted = false;

        /// <summary>
        /// Last upgrade progress the device reported, in percent.
        /// </summary>
        private int _nUpgradeProgress = 0;
        #endregion

        #region Constructors
        public DeviceSetupModule() : this(false)
        {
        }

        /// <summary>
        /// bIsSharedModule: the module of DeviceSetupModuleSingleton, which builds the page menus;
        /// the one XAML declares stands only until the view sets the shared one.
        /// </summary>
        public DeviceSetupModule(bool bIsSharedModule)
        {
            _CommandSetPage = new DeviceSetupCommand(objParameter => SetPage(true, objParameter));
            _CommandNVRSetPage = new DeviceSetupCommand(objParameter => SetPage(false, objParameter));
            _CommandCloseSetWnd = new DeviceSetupCommand(objParameter => DevSetupWindow.CloseSetupWindow());
            if (bIsSharedModule)
            {
                InitMenuEntries();
            }
        }
        #endregion

        #region Properties
        private bool _bIsShowSaveBtn = true;
        /// <summary>
        /// Save button of the setup window shown.
        /// </summary>
        public bool _IsShowSaveBtn
        {
            get { return _bIsShowSaveBtn; }
            set
            {
                try
                {
                    _bIsShowSaveBtn = value;
                    OnPropertyChanged("_IsShowSaveBtn");
                    OnPropertyChanged("_bNoNeedToSave");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowCloseBtn = true;
        /// <summary>
        /// Close button of the setup window shown.
        /// </summary>
        public bool _IsShowCloseBtn
        {
            get { return _bIsShowCloseBtn; }
            set
            {
                try
                {
                    _bIsShowCloseBtn = value;
                    OnPropertyChanged("_IsShowCloseBtn");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsSetupWindowClosing = false;
        /// <summary>
        /// True while the setup window closes; views then start no new job.
        /// </summary>
        public bool _IsSetupWindowClosing
        {
            get { return _bIsSetupWindowClosing; }
            set
            {
                try
                {
                    _bIsSetupWindowClosing = value;
                    OnPropertyChanged("_IsSetupWindowClosing");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsSetupMenuNoMask = true;
        /// <summary>
        /// False while the menu side is masked by a running job.
        /// </summary>
        public bool _IsSetupMenuNoMask
        {
            get { return _bIsSetupMenuNoMask; }
            set
            {
                try
                {
                    _bIsSetupMenuNoMask = value;
                    OnPropertyChanged("_IsSetupMenuNoMask");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsSetupContentNoMask = true;
        /// <summary>
        /// False while the content side is masked by a running job.
        /// </summary>
        public bool _IsSetupContentNoMask
        {
            get { return _bIsSetupContentNoMask; }
            set
            {
                try
                {
                    _bIsSetupContentNoMask = value;
                    OnPropertyChanged("_IsSetupContentNoMask");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowDetectionSchedule = false;
        /// <summary>
        /// Schedule of the shown detection enabled and shown.
        /// </summary>
        public bool _IsShowDetectionSchedule
        {
            get { return _bIsShowDetectionSchedule; }
            set
            {
                try
                {
                    _bIsShowDetectionSchedule = value;
                    OnPropertyChanged("_IsShowDetectionSchedule");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bCanChgMainVideoEncodeInfo = true;
        /// <summary>
        /// Main stream encode details may be changed.
        /// </summary>
        public bool _CanChgMainVideoEncodeInfo
        {
            get { return _bCanChgMainVideoEncodeInfo; }
            set
            {
                try
                {
                    _bCanChgMainVideoEncodeInfo = value;
                    OnPropertyChanged("_CanChgMainVideoEncodeInfo");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bCanChgSubVideoEncodeInfo = true;
        /// <summary>
        /// Sub stream encode details may be changed.
        /// </summary>
        public bool _CanChgSubVideoEncodeInfo
        {
            get { return _bCanChgSubVideoEncodeInfo; }
            set
            {
                try
                {
                    _bCanChgSubVideoEncodeInfo = value;
                    OnPropertyChanged("_CanChgSubVideoEncodeInfo");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsLBRMode = false;
        /// <summary>
        /// Main stream in low bit rate mode.
        /// </summary>
        public bool _IsLBRMode
        {
            get { return _bIsLBRMode; }
            set
            {
                try
                {
                    _bIsLBRMode = value;
                    OnPropertyChanged("_IsLBRMode");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsSubLBRMode = false;
        /// <summary>
        /// Sub stream in low bit rate mode.
        /// </summary>
        public bool _IsSubLBRMode
        {
            get { return _bIsSubLBRMode; }
            set
            {
                try
                {
                    _bIsSubLBRMode = value;
                    OnPropertyChanged("_IsSubLBRMode");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowHumanDetect = false;
        /// <summary>
        /// Device can detect human bodies.
        /// </summary>
        public bool _IsShowHumanDetect
        {
            get { return _bIsShowHumanDetect; }
            set
            {
                try
                {
                    _bIsShowHumanDetect = value;
                    OnPropertyChanged("_IsShowHumanDetect");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowHumanTrack = false;
        /// <summary>
        /// Device can track humans.
        /// </summary>
        public bool _IsShowHumanTrack
        {
            get { return _bIsShowHumanTrack; }
            set
            {
                try
                {
                    _bIsShowHumanTrack = value;
                    OnPropertyChanged("_IsShowHumanTrack");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowCarDetect = false;
        /// <summary>
        /// Device can detect cars.
        /// </summary>
        public bool _IsShowCarDetect
        {
            get { return _bIsShowCarDetect; }
            set
            {
                try
                {
                    _bIsShowCarDetect = value;
                    OnPropertyChanged("_IsShowCarDetect");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowPetDetect = false;
        /// <summary>
        /// Device can detect pets.
        /// </summary>
        public bool _IsShowPetDetect
        {
            get { return _bIsShowPetDetect; }
            set
            {
                try
                {
                    _bIsShowPetDetect = value;
                    OnPropertyChanged("_IsShowPetDetect");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowSirenLinkage = false;
        /// <summary>
        /// Siren linkage shown (smart wire kits).
        /// </summary>
        public bool _IsShowSirenLinkage
        {
            get { return _bIsShowSirenLinkage; }
            set
            {
                try
                {
                    _bIsShowSirenLinkage = value;
                    OnPropertyChanged("_IsShowSirenLinkage");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsDetectNewUpgradeVersion = false;
        /// <summary>
        /// A newer firmware was found for the device.
        /// </summary>
        public bool _IsDetectNewUpgradeVersion
        {
            get { return _bIsDetectNewUpgradeVersion; }
            set
            {
                try
                {
                    _bIsDetectNewUpgradeVersion = value;
                    OnPropertyChanged("_IsDetectNewUpgradeVersion");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsDetectNewChannelUpgradeVersion = false;
        /// <summary>
        /// A newer firmware was found for a recorder channel.
        /// </summary>
        public bool _IsDetectNewChannelUpgradeVersion
        {
            get { return _bIsDetectNewChannelUpgradeVersion; }
            set
            {
                try
                {
                    _bIsDetectNewChannelUpgradeVersion = value;
                    OnPropertyChanged("_IsDetectNewChannelUpgradeVersion");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private DeviceSetupMenu _nSelectPage = DeviceSetupMenu.None;
        /// <summary>
        /// Camera setup page shown.
        /// </summary>
        public DeviceSetupMenu _SelectPage
        {
            get { return _nSelectPage; }
            set
            {
                try
                {
                    _nSelectPage = value;
                    OnPropertyChanged("_SelectPage");
                    RefreshPageStates();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private DeviceSetupMenu _nSelectMenu = DeviceSetupMenu.None;
        /// <summary>
        /// Camera setup menu item shown.
        /// </summary>
        public DeviceSetupMenu _SelectMenu
        {
            get { return _nSelectMenu; }
            set
            {
                try
                {
                    _nSelectMenu = value;
                    OnPropertyChanged("_SelectMenu");
                    // The camera pages bind _LoadOldDataType; the flip makes the page of the new menu fetch its infos.
                    _LoadOldDataType = false;
                    _LoadOldDataType = true;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private DeviceSetupMenu _nNVRSelectPage = DeviceSetupMenu.None;
        /// <summary>
        /// Recorder setup page shown.
        /// </summary>
        public DeviceSetupMenu _NVRSelectPage
        {
            get { return _nNVRSelectPage; }
            set
            {
                try
                {
                    _nNVRSelectPage = value;
                    OnPropertyChanged("_NVRSelectPage");
                    RefreshPageStates();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private DeviceSetupMenu _nNVRSelectMenu = DeviceSetupMenu.None;
        /// <summary>
        /// Recorder setup menu item shown.
        /// </summary>
        public DeviceSetupMenu _NVRSelectMenu
        {
            get { return _nNVRSelectMenu; }
            set
            {
                try
                {
                    _nNVRSelectMenu = value;
                    OnPropertyChanged("_NVRSelectMenu");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private uint _nLogCurrentPage = 1;
        /// <summary>
        /// Log page shown, base one.
        /// </summary>
        public uint _LogCurrentPage
        {
            get { return _nLogCurrentPage; }
            set
            {
                try
                {
                    _nLogCurrentPage = value;
                    OnPropertyChanged("_LogCurrentPage");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private uint _nLogTotalPages = 1;
        /// <summary>
        /// Log pages the device holds.
        /// </summary>
        public uint _LogTotalPages
        {
            get { return _nLogTotalPages; }
            set
            {
                try
                {
                    _nLogTotalPages = value;
                    OnPropertyChanged("_LogTotalPages");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sUpgradingTimeNotice = "";
        /// <summary>
        /// Countdown text shown while a device upgrades.
        /// </summary>
        public string _UpgradingTimeNotice
        {
            get { return _sUpgradingTimeNotice; }
            set
            {
                try
                {
                    _sUpgradingTimeNotice = value;
                    OnPropertyChanged("_UpgradingTimeNotice");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sDevOperatingUniqueKey = "";
        /// <summary>
        /// Key of the device the setup window is open for.
        /// </summary>
        public string _DevOperatingUniqueKey
        {
            get { return _sDevOperatingUniqueKey; }
            set
            {
                try
                {
                    _sDevOperatingUniqueKey = value;
                    OnPropertyChanged("_DevOperatingUniqueKey");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private SetupWindowUpgradeStatus _nSetupWindowUpgradeStatus = SetupWindowUpgradeStatus.InitStatus;
        /// <summary>
        /// Upgrade state of the device the setup window is open for.
        /// </summary>
        public SetupWindowUpgradeStatus _SetupWindowUpgradeStatus
        {
            get { return _nSetupWindowUpgradeStatus; }
            set
            {
                try
                {
                    _nSetupWindowUpgradeStatus = value;
                    OnPropertyChanged("_SetupWindowUpgradeStatus");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bLoadOldDataType = false;
        /// <summary>
        /// Handed to the camera setting views; a change makes them fetch the device infos again.
        /// </summary>
        public bool _LoadOldDataType
        {
            get { return _bLoadOldDataType; }
            set
            {
                try
                {
                    _bLoadOldDataType = value;
                    OnPropertyChanged("_LoadOldDataType");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
        #endregion

        #region Page menu
        /// <summary>
        /// Camera pages with the marker ending each page's menus.
        /// </summary>
        private static readonly DeviceSetupMenu[,] _arrIPCPageRanges = new DeviceSetupMenu[,]
        {
            { DeviceSetupMenu.BasicSetting, DeviceSetupMenu.BasicSetting_End },
            { DeviceSetupMenu.NetworkSetting, DeviceSetupMenu.NetworkSetting_End },
            { DeviceSetupMenu.StatusSetting, DeviceSetupMenu.StatusSetting_End },
            { DeviceSetupMenu.VideoSetting, DeviceSetupMenu.VideoSetting_End },
            { DeviceSetupMenu.DetectorSetting, DeviceSetupMenu.DetectorSetting_End },
            { DeviceSetupMenu.PTZSetting, DeviceSetupMenu.PTZSetting_End },
            { DeviceSetupMenu.RecordSetting, DeviceSetupMenu.RecordSetting_End },
            { DeviceSetupMenu.SystemSetting, DeviceSetupMenu.SystemSetting_End },
        };

        /// <summary>
        /// Recorder pages with the marker ending each page's menus.
        /// </summary>
        private static readonly DeviceSetupMenu[,] _arrNVRPageRanges = new DeviceSetupMenu[,]
        {
            { DeviceSetupMenu.NVRBasicSetting, DeviceSetupMenu.NVRBasicSetting_End },
            { DeviceSetupMenu.NVRManager, DeviceSetupMenu.NVRManager_End },
            { DeviceSetupMenu.NVRApplication, DeviceSetupMenu.NVRApplication_End },
            { DeviceSetupMenu.NVRSystemSet, DeviceSetupMenu.NVRSystemSet_End },
        };

        /// <summary>
        /// True when the window is open for a camera, false for a recorder.
        /// </summary>
        private bool _bIsIPCPane = true;

        /// <summary>
        /// Page entries of the camera pane.
        /// </summary>
        public ObservableCollection<DeviceSetupMenuEntry> _arrIPCMenuEntry { get; } = new ObservableCollection<DeviceSetupMenuEntry>();

        /// <summary>
        /// Page entries of the recorder pane.
        /// </summary>
        public ObservableCollection<DeviceSetupMenuEntry> _arrNVRMenuEntry { get; } = new ObservableCollection<DeviceSetupMenuEntry>();

        /// <summary>
        /// Columns of the recorder page menu: one per entry.
        /// </summary>
        public int _nNVRMenuCount
        {
            get { return _arrNVRMenuEntry.Count; }
        }

        /// <summary>
        /// Opens the camera page of the entry given as parameter.
        /// </summary>
        public ICommand _CommandSetPage { get; }

        /// <summary>
        /// Opens the recorder page of the entry given as parameter.
        /// </summary>
        public ICommand _CommandNVRSetPage { get; }

        /// <summary>
        /// Closes the setup window.
        /// </summary>
        public ICommand _CommandCloseSetWnd { get; }

        private string _sDeviceName = "";
        /// <summary>
        /// Name of the device the setup window is open for.
        /// </summary>
        public string _strDeviceName
        {
            get { return _sDeviceName; }
            set
            {
                try
                {
                    _sDeviceName = value;
                    OnPropertyChanged("_strDeviceName");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Title of the page shown.
        /// </summary>
        public string _strDFTitle
        {
            get
            {
                DeviceSetupMenu nPage = _bIsIPCPane ? _nSelectPage : _nNVRSelectPage;
                foreach (DeviceSetupMenuEntry objEntry in (_bIsIPCPane ? _arrIPCMenuEntry : _arrNVRMenuEntry))
                {
                    if (objEntry._nMenuPage == nPage)
                    {
                        return objEntry._strMenuDesc;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// True when the page shown has no Save.
        /// </summary>
        public bool _bNoNeedToSave
        {
            get { return !_bIsShowSaveBtn; }
        }

        public Visibility _ContentNullVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.None, DeviceSetupMenu.None); }
        }

        public Visibility _BasicSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.BasicSetting, DeviceSetupMenu.NVRBasicSetting); }
        }

        public Visibility _NetworkSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.NetworkSetting, null); }
        }

        public Visibility _StatusSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.StatusSetting, null); }
        }

        public Visibility _VideoSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.VideoSetting, null); }
        }

        public Visibility _DetectSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.DetectorSetting, null); }
        }

        public Visibility _PTZSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.PTZSetting, null); }
        }

        public Visibility _RecordSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.RecordSetting, null); }
        }

        public Visibility _SystemSettingsVisibility
        {
            get { return GetPageVisibility(DeviceSetupMenu.SystemSetting, DeviceSetupMenu.NVRSystemSet); }
        }

        public Visibility _DeviceManagerVisibility
        {
            get { return GetPageVisibility(null, DeviceSetupMenu.NVRManager); }
        }

        public Visibility _DiskViewVisibility
        {
            get { return GetPageVisibility(null, DeviceSetupMenu.NVRHardDisk); }
        }

        public Visibility _AppSettingsVisibility
        {
            get { return GetPageVisibility(null, DeviceSetupMenu.NVRApplication); }
        }

        /// <summary>
        /// Visible when the pane shown has the page nIPCPage (camera) or nNVRPage (recorder) open.
        /// </summary>
        private Visibility GetPageVisibility(DeviceSetupMenu? nIPCPage, DeviceSetupMenu? nNVRPage)
        {
            DeviceSetupMenu? nPage = _bIsIPCPane ? nIPCPage : nNVRPage;
            DeviceSetupMenu nCurPage = _bIsIPCPane ? _nSelectPage : _nNVRSelectPage;
            return (nPage.HasValue && nPage.Value == nCurPage) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the page entries of both panes.
        /// </summary>
        private void InitMenuEntries()
        {
            try
            {
                for (int i = 0; i < _arrIPCPageRanges.GetLength(0); i++)
                {
                    _arrIPCMenuEntry.Add(CreateMenuEntry(_arrIPCPageRanges[i, 0]));
                }
                for (int i = 0; i < _arrNVRPageRanges.GetLength(0); i++)
                {
                    _arrNVRMenuEntry.Add(CreateMenuEntry(_arrNVRPageRanges[i, 0]));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private static DeviceSetupMenuEntry CreateMenuEntry(DeviceSetupMenu nPage)
        {
            string sDesc = LanguageDefines.GetLanguageResource(nPage.ToString(), nPage.ToString())?.ToString() ?? "";
            return new DeviceSetupMenuEntry
            {
                _nMenuPage = nPage,
                _strMenuDesc = sDesc,
                _strMenuToolTip = sDesc,
            };
        }

        /// <summary>
        /// Opens the page of objParameter (a DeviceSetupMenuEntry) in the camera or recorder pane,
        /// on its first menu that is not disabled.
        /// </summary>
        private void SetPage(bool bIsIPC, object objParameter)
        {
            try
            {
                DeviceSetupMenuEntry objEntry = objParameter as DeviceSetupMenuEntry;
                if (objEntry == null || !objEntry._bIsEnableSetting || _bIsSetupWindowClosing)
                {
                    return;
                }

                DeviceSetupMenu nMenu = GetFirstShownMenu(bIsIPC ? _arrIPCPageRanges : _arrNVRPageRanges, objEntry._nMenuPage);
                if (bIsIPC)
                {
                    _SelectMenu = nMenu;
                    _SelectPage = objEntry._nMenuPage;
                }
                else
                {
                    _NVRSelectMenu = nMenu;
                    _NVRSelectPage = objEntry._nMenuPage;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// First menu after nPage's marker that is not disabled; the page itself when all are.
        /// </summary>
        private static DeviceSetupMenu GetFirstShownMenu(DeviceSetupMenu[,] arrPageRanges, DeviceSetupMenu nPage)
        {
            for (int i = 0; i < arrPageRanges.GetLength(0); i++)
            {
                if (arrPageRanges[i, 0] != nPage)
                {
                    continue;
                }
                for (DeviceSetupMenu nMenu = nPage + 1; nMenu < arrPageRanges[i, 1]; nMenu++)
                {
                    if (!IsDisabledMenu(nMenu))
                    {
                        return nMenu;
                    }
                }
            }
            return nPage;
        }

        /// <summary>
        /// Tells the views the page shown changed: entry checks, page visibilities and title.
        /// </summary>
        private void RefreshPageStates()
        {
            try
            {
                foreach (DeviceSetupMenuEntry objEntry in _arrIPCMenuEntry)
                {
                    objEntry._bIsChecked = objEntry._nMenuPage == _nSelectPage;
                }
                foreach (DeviceSetupMenuEntry objEntry in _arrNVRMenuEntry)
                {
                    objEntry._bIsChecked = objEntry._nMenuPage == _nNVRSelectPage;
                }

                OnPropertyChanged("_ContentNullVisibility");
                OnPropertyChanged("_BasicSettingsVisibility");
                OnPropertyChanged("_NetworkSettingsVisibility");
                OnPropertyChanged("_StatusSettingsVisibility");
                OnPropertyChanged("_VideoSettingsVisibility");
                OnPropertyChanged("_DetectSettingsVisibility");
                OnPropertyChanged("_PTZSettingsVisibility");
                OnPropertyChanged("_RecordSettingsVisibility");
                OnPropertyChanged("_SystemSettingsVisibility");
                OnPropertyChanged("_DeviceManagerVisibility");
                OnPropertyChanged("_DiskViewVisibility");
                OnPropertyChanged("_AppSettingsVisibility");
                OnPropertyChanged("_strDFTitle");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Enables the page entries of the shared module by the disabled menus.
        /// </summary>
        private static void RefreshMenuEntryStates()
        {
            try
            {
                DeviceSetupModule objModule = GetDeviceSetupModule();
                if (objModule == null)
                {
                    return;
                }
                foreach (DeviceSetupMenuEntry objEntry in objModule._arrIPCMenuEntry)
                {
                    objEntry._bIsEnableSetting = !IsDisabledMenu(objEntry._nMenuPage);
                }
                foreach (DeviceSetupMenuEntry objEntry in objModule._arrNVRMenuEntry)
                {
                    objEntry._bIsEnableSetting = !IsDisabledMenu(objEntry._nMenuPage);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Prepares the module for a setup window opened for the device sDevUniqueKey.
        /// </summary>
        public void InitStatus(string sDevUniqueKey)
        {
            try
            {
                _DevOperatingUniqueKey = sDevUniqueKey ?? "";
                _bIsOperatingDevDeleted = false;
                _nUpgradeProgress = 0;
                _SetupWindowUpgradeStatus = SetupWindowUpgradeStatus.InitStatus;
                _UpgradingTimeNotice = "";
                _IsSetupMenuNoMask = true;
                _IsSetupContentNoMask = true;
                _IsShowSaveBtn = true;
                _IsShowCloseBtn = true;
                ResetLogPageInfos();

                DevSetupWindow.GetSetupDevParams(out SetupViewDevParams objDevParams, out _);
                DevInfoInDb objDevInfoInDb = null;
                objDevParams?.GetDevInfoInDb(ref objDevInfoInDb);
                _strDeviceName = objDevInfoInDb?.Name ?? "";
                _bIsIPCPane = objDevParams == null || objDevParams.IsIPC();

                // A page set by a jump stays; else the first page opens.
                if (_bIsIPCPane && _nSelectPage == DeviceSetupMenu.None && _arrIPCMenuEntry.Count > 0)
                {
                    SetPage(true, _arrIPCMenuEntry[0]);
                }
                else if (!_bIsIPCPane && _nNVRSelectPage == DeviceSetupMenu.None && _arrNVRMenuEntry.Count > 0)
                {
                    SetPage(false, _arrNVRMenuEntry[0]);
                }
                RefreshPageStates();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Back to the first pages when the setup window closes, so the next window opens there
        /// unless a jump is set before it.
        /// </summary>
        public void ResetMenu()
        {
            try
            {
                _SelectPage = DeviceSetupMenu.None;
                _SelectMenu = DeviceSetupMenu.None;
                _NVRSelectPage = DeviceSetupMenu.None;
                _NVRSelectMenu = DeviceSetupMenu.None;
                ResetLogPageInfos();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Log paging back to page one of one.
        /// </summary>
        public void ResetLogPageInfos()
        {
            try
            {
                _LogCurrentPage = 1;
                _LogTotalPages = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Static methods
        /// <summary>
        /// The shared module, or null when the singleton is not there.
        /// </summary>
        public static DeviceSetupModule GetDeviceSetupModule()
        {
            try
            {
                return DeviceSetupModuleSingleton.Instance?._objDeviceSetupModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Clears the hidden menus before a menu list pushes those of the device shown.
        /// </summary>
        public static void ResetDisableMenus()
        {
            try
            {
                lock (_objDisabledMenusLock)
                {
                    _listDisabledMenus.Clear();
                }
                RefreshMenuEntryStates();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Marks one menu as hidden, so it never counts as the menu shown.
        /// </summary>
        public static void PushOneDisabledMenu(DeviceSetupMenu nMenu)
        {
            try
            {
                lock (_objDisabledMenusLock)
                {
                    if (!_listDisabledMenus.Contains(nMenu))
                    {
                        _listDisabledMenus.Add(nMenu);
                    }
                }
                RefreshMenuEntryStates();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True when nMenu was pushed as hidden.
        /// </summary>
        private static bool IsDisabledMenu(DeviceSetupMenu nMenu)
        {
            lock (_objDisabledMenusLock)
            {
                return _listDisabledMenus.Contains(nMenu);
            }
        }

        /// <summary>
        /// Gives in nShowPage the camera (bIsIPC) or recorder menu shown when it lies strictly
        /// between nBeginMenu and nEndMenu and is not hidden; else None.
        /// </summary>
        public static bool IsSelfSetupMenu(bool bIsIPC, DeviceSetupMenu nBeginMenu, DeviceSetupMenu nEndMenu, out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;
            try
            {
                DeviceSetupModule objModule = GetDeviceSetupModule();
                if (objModule == null)
                {
                    return false;
                }

                DeviceSetupMenu nCurMenu = bIsIPC ? objModule._SelectMenu : objModule._NVRSelectMenu;
                if (nCurMenu > nBeginMenu && nCurMenu < nEndMenu && !IsDisabledMenu(nCurMenu))
                {
                    nShowPage = nCurMenu;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// The recorder menu shown when it lies strictly between nBeginMenu and nEndMenu; else None.
        /// </summary>
        public static DeviceSetupMenu GetNVRShowingMenu(DeviceSetupMenu nBeginMenu, DeviceSetupMenu nEndMenu)
        {
            DeviceSetupMenu nShowPage = DeviceSetupMenu.None;
            try
            {
                IsSelfSetupMenu(false, nBeginMenu, nEndMenu, out nShowPage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nShowPage;
        }

        /// <summary>
        /// Opens the menu a list view entry names in its Tag, on the camera (bIsIPC) or recorder
        /// page whose range holds it.
        /// </summary>
        public static void SelectTaggedMenu(bool bIsIPC, object objSender)
        {
            try
            {
                if (!((objSender as FrameworkElement)?.Tag is string sMenu) || !Enum.TryParse(sMenu, out DeviceSetupMenu nMenu))
                {
                    return;
                }
                DeviceSetupMenu[,] arrPageRanges = bIsIPC ? _arrIPCPageRanges : _arrNVRPageRanges;
                for (int i = 0; i < arrPageRanges.GetLength(0); i++)
                {
                    if (nMenu > arrPageRanges[i, 0] && nMenu < arrPageRanges[i, 1])
                    {
                        if (bIsIPC)
                        {
                            SetJumpToIPCMenu(arrPageRanges[i, 0], nMenu);
                        }
                        else
                        {
                            SetJumpToNVRMenu(arrPageRanges[i, 0], nMenu);
                        }
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Sets the camera page and menu the setup window opens on.
        /// </summary>
        public static void SetJumpToIPCMenu(DeviceSetupMenu nPage, DeviceSetupMenu nMenu)
        {
            try
            {
                DeviceSetupModule objModule = GetDeviceSetupModule();
                if (objModule == null)
                {
                    return;
                }
                objModule._SelectPage = nPage;
                objModule._SelectMenu = nMenu;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Sets the recorder page and menu the setup window opens on.
        /// </summary>
        public static void SetJumpToNVRMenu(DeviceSetupMenu nPage, DeviceSetupMenu nMenu)
        {
            try
            {
                DeviceSetupModule objModule = GetDeviceSetupModule();
                if (objModule == null)
                {
                    return;
                }
                objModule._NVRSelectPage = nPage;
                objModule._NVRSelectMenu = nMenu;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Takes an upgrade state reported for sDevUniqueKey when the setup window is open for that device.
        /// </summary>
        public static void SetUpgradeProgress(string sDevUniqueKey, SetupWindowUpgradeStatus nStatus, int nProgress)
        {
            try
            {
                DeviceSetupModule objModule = GetDeviceSetupModule();
                if (objModule == null || sDevUniqueKey == null || sDevUniqueKey != objModule._DevOperatingUniqueKey)
                {
                    return;
                }
                objModule._nUpgradeProgress = nProgress;
                objModule._SetupWindowUpgradeStatus = nStatus;
                LogHelper.WriteLog(nProgress, "Setup upgrade progress:", nStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Marks the device sDevUniqueKey as deleted when the setup window is open for it, so its
        /// views fetch nothing more.
        /// </summary>
        public static void SetDevDeletedFlag(string sDevUniqueKey)
        {
            try
            {
                DeviceSetupModule objModule = GetDeviceSetupModule();
                if (objModule == null || sDevUniqueKey == null || sDevUniqueKey != objModule._DevOperatingUniqueKey)
                {
                    return;
                }
                objModule._bIsOperatingDevDeleted = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True when a setup view that just became visible may fetch the device infos: the window
        /// is open, the device neither deleted nor upgrading, and the parameters present.
        /// sNotification tells why not.
        /// </summary>
        public static bool IsPermitToGetDevInfos(ref string sNotification, ref SetupViewCommonParams objDevSetupParams,
            in SetupViewDevParams objDevParams, in object sender, in DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!(e.NewValue is bool bIsVisible) || !bIsVisible)
                {
                    sNotification = "view hidden";
                    return false;
                }

                DeviceSetupModule objModule = GetDeviceSetupModule();
                if (objModule == null || objModule._IsSetupWindowClosing)
                {
                    sNotification = "setup window closing";
                    return false;
                }

                if (objModule._bIsOperatingDevDeleted)
                {
                    sNotification = "device deleted";
                    return false;
                }

                if (objModule._SetupWindowUpgradeStatus == SetupWindowUpgradeStatus.LoadingProgress)
                {
                    sNotification = "device upgrading";
                    return false;
                }

                if (objDevSetupParams == null || objDevParams == null)
                {
                    sNotification = "no device parameters";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// After an online upgrade command: waits while the device reports progress (up to its
        /// upgrade timeout), then marks the device to check the cloud after the upgrade.
        /// Returns 0, or the failure of the upgrade.
        /// </summary>
        public static int PostJobAfterUpgradCmd(in SetupViewDevParams objDevParams)
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            try
            {
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                {
                    return (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                }

                DeviceSetupModule objModule = GetDeviceSetupModule();
                while (objModule != null
                    && objModule._SetupWindowUpgradeStatus == SetupWindowUpgradeStatus.LoadingProgress
                    && !objModule._IsSetupWindowClosing
                    && DateTime.Now < objDevFlagsFromVMS._objUpgradeTimeout)
                {
                    Thread.Sleep(500);
                }

                if (objModule != null)
                {
                    if (objModule._SetupWindowUpgradeStatus == SetupWindowUpgradeStatus.FailEnd)
                    {
                        nResult = (int)ALVOVIA_RESULT.IVY_RESULT_FAILED;
                    }
                    else if (objModule._SetupWindowUpgradeStatus == SetupWindowUpgradeStatus.LoadingProgress && !objModule._IsSetupWindowClosing)
                    {
                        nResult = (int)ALVOVIA_RESULT.IVY_RESULT_TIMEOUT;
                    }
                    LogHelper.WriteLog(nResult, "Upgrade ended at", objModule._nUpgradeProgress, objModule._SetupWindowUpgradeStatus);
                }

                objDevFlagsFromVMS.SetDevUpgradeStatus(DevUpgradeStatus.CheckCloudAfterUpgrade);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion
    }
}

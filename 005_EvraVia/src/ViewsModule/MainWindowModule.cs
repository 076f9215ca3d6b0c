/*
 * Holds the bindable state of the main window, plus static helpers that other views call. Each
 * instance property stores its value and raises OnPropertyChanged with its own name. The static
 * helpers reach the instance through CheckMainModuleCanProceed and do nothing when it is missing.
 * The operating device is one static SetupViewDevParams shared by the live controls and the setup
 * calls, and it is written under _objOperatingDevLock. An account switch runs SwitchUserAccount
 * (logout, device teardown, hiding the window) and then PopupUserLoginWindow, which either shows
 * the window again for the new account or quits the VMS.
 */
using System;
using System.Windows;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using CynoNia.SDK;
using CyvaRia.Defines;
using EvraVia.Model;
using EvraVia.Model.WebJobs;
using EvraVia.Views.CloudMsg;
using EvraVia.Views.MainWindowSplitDesign;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.LiveExpandBar;
using EvraVia.Views.UserLogin.UserLoginSplitDesign;
using EvraVia.ViewsModule.DataBaseModule;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule
{
    /// <summary>
    /// State of the main window (DataContext of MainWindow and its bars): which tool bar is shown,
    /// who is logged in, the window's size and visibility, the notices of the bars, and the device
    /// the live controls operate. Reached through MainWindowModuleSingleton.
    /// </summary>
    public class MainWindowModule : IVYBaseMvvmModule
    {
        #region Operating device (static)
        /// <summary>
        /// Device and channel that the live control panels operate.
        /// </summary>
        private static readonly SetupViewDevParams _objOperatingDevParams = new SetupViewDevParams();
        /// <summary>
        /// This lock guards SetOperatingDevInfos and the availability check. The plain getters,
        /// GetDevUniqueKey and GetSetupViewDevParams read without it.
        /// </summary>
        private static readonly object _objOperatingDevLock = new object();

        /// <summary>
        /// Reads the shared key directly. SwitchUserAccount sets it through SetOperatingDevInfos(0,
        /// string.Empty).
        /// </summary>
        public static string _sDevUniqueKey
        {
            get { return _objOperatingDevParams._sDevUniqueKey; }
        }

        public static int _DevOperatingChan
        {
            get { return _objOperatingDevParams._nOperateChannel; }
        }

        /// <summary>
        /// True when the operating device is found and can take commands (no command is sent).
        /// </summary>
        public static bool _IsOperatingDevCanProceed
        {
            get
            {
                try
                {
                    lock (_objOperatingDevLock)
                    {
                        // An empty key short-circuits the && so the device check is never reached.
                        // The result is also stored on the params object itself.
                        _objOperatingDevParams._IsOperatingDevCanProceed = !StringHelper.IsEmpty(ref _objOperatingDevParams._sDevUniqueKey) &&
                            _objOperatingDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(true);
                        return _objOperatingDevParams._IsOperatingDevCanProceed;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                // False is also the answer when an exception is caught.
                return false;
            }
        }
        #endregion

        #region Main module access
        /// <summary>
        /// Gives the main module; false while the singleton cannot be had (start-up or shutdown).
        /// </summary>
        public static bool CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule)
        {
            objMainWindowModule = null;
            try
            {
                // A missing singleton returns false before its field is read.
                if (MainWindowModuleSingleton.Instance == null)
                {
                    return false;
                }
                objMainWindowModule = MainWindowModuleSingleton.Instance._objMainWindowModule;
                return objMainWindowModule != null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        #endregion

        #region Login and account switch
        /// <summary>
        /// Shows the login window (modal). Without a login the VMS quits, unless
        /// bIsKeepVMSIfNotLogined (a cancelled jump to the cloud login keeps the current session).
        /// </summary>
        public static void PopupUserLoginWindow(Window objParentWindow, bool bIsSwitchLogin, bool bIsJumpToLoginCloudFromLocal,
            bool bIsKeepVMSIfNotLogined, bool bIsForceToSwitch)
        {
            try
            {
                if (!CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }

                // bIsUserLogined is the window's result, and it chooses between the two paths
                // below.
                UserLoginWindow.ShowPopUpWindow(bIsSwitchLogin, bIsJumpToLoginCloudFromLocal, objParentWindow, out bool bIsUserLogined);
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "Login window closed, logined:", bIsUserLogined.ToString(), " forced:", bIsForceToSwitch.ToString());
                if (!bIsUserLogined)
                {
                    if (bIsKeepVMSIfNotLogined)
                    {
                        // Returns without touching the window, so it stays hidden or shown as it
                        // was.
                        return;
                    }
                    // The quit flag is set before the close call, so it is already true while the
                    // window closes.
                    objMainWindowModule._IsQuitVMS = true;
                    MainWindow.CloseMainWindow(false, true);
                    return;
                }

                // A successful login always lands on the live tool bar and shows the window again,
                // undoing the hide done in SwitchUserAccount.
                objMainWindowModule._ToolBarType = ToolBarType.LiveBar;
                objMainWindowModule._IsHideMainWindow = false;

                // The bars show whether a cloud account is in, and the account's devices are listed.
                bool bIsCloudLogined = objMainWindowModule._DbLoginType == DbLoginType.LOGIN_TYPE_CLOUD;
                // This reads _DbLoginType and _LoginedAccount, so they must already hold the new
                // account, as written by SetLoginAccountInfo.
                VMSTitleBarWnd.LoginCloudAccount(bIsCloudLogined, objMainWindowModule._LoginedAccount);
                IVYCloudMsgView.RefreshIfCloudLogined(bIsCloudLogined);
                LiveExpandView.RefreshIfIsCloudLogined(bIsCloudLogined);
                // The device tree is rebuilt last, after the bars have taken the new login state.
                VMSExpandBarView.RebuildDeviceTree();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Logs the current account out (after the user confirms, unless forced), hides the main
        /// window and asks for a login again.
        /// </summary>
        public static void SwitchUserAccount(bool bIsSwitchLogin, bool bIsCloudLogout, Window objParentWindow,
            bool bIsJumpToLoginCloudFromLocal, bool bIsForceToSwitch)
        {
            try
            {
                if (!CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }

                // A forced switch skips the confirmation. A declined confirmation returns with the
                // current account still logged in.
                if (!bIsForceToSwitch &&
                    !Model.Wins.DialogHelperEx.PopupOperateConfirmWnd(string.Empty, VMSTaskType.AccountTask, LanguageDefines._objLogout.ToString()))
                {
                    return;
                }

                AccountInfoInDb objAccountInfoInDb = null;
                // Logout certification runs only when a logged-in account is found.
                if (UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objAccountInfoInDb, out bool bHasAccountFromDb))
                {
                    UserAccessUniqueModule.LogoutCertification(ref objAccountInfoInDb);
                }
                if (bIsCloudLogout)
                {
                    // Cloud user data is reset only for a cloud logout; a local logout keeps it.
                    CloudHostUrlHelper.ResetCloudUserInfoAtLogout();
                }
                // The singleton and its module are both checked, so the flag is only written when
                // both exist.
                if (UserAccessModuleSingleton.Instance != null && UserAccessModuleSingleton.Instance._objUserAccessModule != null)
                {
                    UserAccessModuleSingleton.Instance._objUserAccessModule._IsLogined = false;
                }

                // Devices of the old account are logged out and taken off the device list before
                // another account can log in.
                MainWindow.PopupWaitAllDeviceLogoutUI();
                // The old account's devices and groups are cleared from the expand bar before the
                // next login fills it again.
                VMSExpandBarView.ResetDeviceNGroupUIAtSwitchAccount();
                // Channel 0 and an empty key are set. The empty key makes
                // _IsOperatingDevCanProceed false, so the live controls act on no device until one
                // is chosen again.
                SetOperatingDevInfos(0, string.Empty);
                // The window is hidden before the login window opens. PopupUserLoginWindow shows
                // it again on success.
                objMainWindowModule._IsHideMainWindow = true;

                // bIsKeepVMSIfNotLogined is false here because the old account is already logged
                // out, so cancelling this login quits the VMS.
                PopupUserLoginWindow(objParentWindow, bIsSwitchLogin, bIsJumpToLoginCloudFromLocal, false, bIsForceToSwitch);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Opens the cloud login from a local session; cancelling it keeps the local session.
        /// </summary>
        public static void SwitchCloudLogin(Window objParentWindow)
        {
            try
            {
                // The arguments are: a switch login, a jump to the cloud login from local, keep
                // the VMS if not logged in, and not forced.
                PopupUserLoginWindow(objParentWindow, true, true, true, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Records the logged-in account and the database it came from.
        /// </summary>
        public static void SetLoginAccountInfo(DbLoginType nDbLoginType, string sLoginedAccount)
        {
            try
            {
                if (!CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }
                // PopupUserLoginWindow later compares this with LOGIN_TYPE_CLOUD to refresh the
                // cloud views.
                objMainWindowModule._DbLoginType = nDbLoginType;
                objMainWindowModule._LoginedAccount = sLoginedAccount;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The admin menus are offered only while an admin account is logged in.
        /// </summary>
        public static void SetIfAdminAccountAvailable(bool bIsAdminAccountAvailable)
        {
            try
            {
                if (!CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }
                // The value is assigned only on a change, so bound menus are not notified when the
                // value stays the same.
                if (objMainWindowModule._IsAdminLogined != bIsAdminAccountAvailable)
                {
                    objMainWindowModule._IsAdminLogined = bIsAdminAccountAvailable;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// After a language switch every binding of the main window reads its text again.
        /// </summary>
        public static void RefreshLanguage(bool bIsRefreshAtLogin)
        {
            try
            {
                if (!CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "Refresh language, at login:", bIsRefreshAtLogin.ToString());
                // An empty property name tells WPF bindings that every property changed, so each
                // binding on the module reads its value again. bIsRefreshAtLogin is only used in
                // the log line.
                objMainWindowModule.OnPropertyChanged(string.Empty);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Operating device
        /// <summary>
        /// The key and channel are written under the lock, so the availability getter does not
        /// check them halfway through an update.
        /// </summary>
        public static void SetOperatingDevInfos(int nDevOperateChan, string sDevUniqueKey)
        {
            try
            {
                lock (_objOperatingDevLock)
                {
                    _objOperatingDevParams.SetDevKeyInfos(nDevOperateChan, sDevUniqueKey);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The key is copied out through ref, and the method returns false when it is empty. No
        /// lock is taken.
        /// </summary>
        public static bool GetDevUniqueKey(ref string sDevUniqueKey)
        {
            try
            {
                sDevUniqueKey = _sDevUniqueKey;
                return !StringHelper.IsEmpty(ref sDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Parameters of the operating device for the device-setup calls.
        /// </summary>
        public static void GetSetupViewDevParams(out SetupViewDevParams objSetupViewDevParams)
        {
            // Hands out the shared static object itself, so changes made through it reach every
            // user of the operating device.
            objSetupViewDevParams = _objOperatingDevParams;
        }

        /// <summary>
        /// Points objDevParams at the operating device and tells whether it can take commands,
        /// with its SDK and device type.
        /// </summary>
        public static bool IsDeviceInfoOK(ref SetupViewDevParams objDevParams, out DevSDKType nDevSDKType, out VMSDevType nVMSDevType)
        {
            nDevSDKType = default(DevSDKType);
            nVMSDevType = default(VMSDevType);
            try
            {
                // A null caller object is replaced by a new one and returned through ref.
                if (objDevParams == null)
                {
                    objDevParams = new SetupViewDevParams();
                }
                // The caller's params are re-pointed only when the key or channel differ from the
                // operating device's.
                if (objDevParams._sDevUniqueKey != _sDevUniqueKey || objDevParams._nOperateChannel != _DevOperatingChan)
                {
                    objDevParams.SetDevKeyInfos(_DevOperatingChan, _sDevUniqueKey);
                }
                // Called with false here, where the _IsOperatingDevCanProceed getter passes true.
                if (!objDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(false))
                {
                    return false;
                }

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // With no device info or no flags, the method returns false and both out values
                // stay at their defaults.
                objDevParams._objDeviceInfo?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                if (objDevFlagsFromVMS == null)
                {
                    return false;
                }
                nDevSDKType = objDevFlagsFromVMS._nDevSDKType;
                nVMSDevType = objDevFlagsFromVMS._nVMSDevType;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// True when the operating device (or NVR channel) reports full-colour LED support.
        /// </summary>
        public static bool IsSupportFullColorLEDMode()
        {
            try
            {
                // An IPC reads its root abilities; otherwise the NVR channel's abilities are used.
                // Either may be null, and then the answer is false.
                DeviceAbilities objDeviceAbilities = _objOperatingDevParams._IsOperatingIPC ?
                    _objOperatingDevParams._objDeviceRootAbilities : _objOperatingDevParams._objNVRChanAbilities;
                return objDeviceAbilities != null && objDeviceAbilities._bFullColorFlag;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Switches the video windows between keeping the picture's ratio and filling the window.
        /// </summary>
        public static void SwitchPlaybackWndStretchMode()
        {
            try
            {
                if (!CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }
                // Each call flips the flag, and the bound video windows follow through the change
                // notice.
                objMainWindowModule._IsPlayerWndStretched = !objMainWindowModule._IsPlayerWndStretched;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Clears the cloud-record notices of the playback view.
        /// </summary>
        public void ResetCloudPlaybackUI()
        {
            try
            {
                // Only these five notices are reset. _DevNoCloudRecordUI and the storage-expiry
                // notices keep their values.
                _DevNoActivateCloudSrvUI = false;
                _DevNoSupportCloudSrvUI = false;
                _DevFreeStorageNoticeUI = false;
                _DevCloudRecordReqErrorUI = false;
                _DevCloudRecordReqErrorText = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Window state
        private bool _bIsQuitVMS = false;
        /// <summary>
        /// PopupUserLoginWindow sets this to true when no login happens.
        /// </summary>
        public bool _IsQuitVMS { get { return _bIsQuitVMS; } set { _bIsQuitVMS = value; OnPropertyChanged("_IsQuitVMS"); } }

        private bool _bIsVMSLoaded = false;
        public bool _IsVMSLoaded { get { return _bIsVMSLoaded; } set { _bIsVMSLoaded = value; OnPropertyChanged("_IsVMSLoaded"); } }

        private bool _bIsHideMainWindow = false;
        /// <summary>
        /// Hides the loaded main window (background mode, account switch) or shows it again.
        /// </summary>
        public bool _IsHideMainWindow
        {
            get { return _bIsHideMainWindow; }
            set
            {
                try
                {
                    _bIsHideMainWindow = value;
                    OnPropertyChanged("_IsHideMainWindow");
                    MainWindow objMainWindow = MainWindow._objMainWindow;
                    // Before the VMS is loaded, or while no window exists, only the flag changes
                    // and the window is neither shown nor hidden.
                    if (!_bIsVMSLoaded || objMainWindow == null)
                    {
                        return;
                    }
                    // Invoke runs Show or Hide on the window's UI thread and waits for it, so the
                    // setter can also be called from other threads.
                    objMainWindow.Dispatcher.Invoke(() =>
                    {
                        if (value)
                        {
                            objMainWindow.Hide();
                        }
                        else
                        {
                            objMainWindow.Show();
                            // Activate brings the shown window to the front.
                            objMainWindow.Activate();
                        }
                    });
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private double _nVMSInitedWidth = 0;
        public double _VMSInitedWidth { get { return _nVMSInitedWidth; } set { _nVMSInitedWidth = value; OnPropertyChanged("_VMSInitedWidth"); } }

        private double _nVMSInitedHeight = 0;
        public double _VMSInitedHeight { get { return _nVMSInitedHeight; } set { _nVMSInitedHeight = value; OnPropertyChanged("_VMSInitedHeight"); } }

        private ToolBarType _nToolBarType = ToolBarType.LiveBar;
        public ToolBarType _ToolBarType { get { return _nToolBarType; } set { _nToolBarType = value; OnPropertyChanged("_ToolBarType"); } }

        private VMSPageNames _nVMSPageNames = VMSPageNames.Live;
        public VMSPageNames _VMSPageNames { get { return _nVMSPageNames; } set { _nVMSPageNames = value; OnPropertyChanged("_VMSPageNames"); } }

        private bool _bIsMsgBarExpanded = false;
        public bool _IsMsgBarExpanded { get { return _bIsMsgBarExpanded; } set { _bIsMsgBarExpanded = value; OnPropertyChanged("_IsMsgBarExpanded"); } }

        private bool _bIsLiveEnviLoaded = false;
        public bool _IsLiveEnviLoaded { get { return _bIsLiveEnviLoaded; } set { _bIsLiveEnviLoaded = value; OnPropertyChanged("_IsLiveEnviLoaded"); } }

        /// <summary>
        /// True once the live video grid is placed (VMSVideoCtrlView); the device list waits for it.
        /// </summary>
        private bool _bIsVideoListLoaded = false;
        public bool _IsVideoListLoaded { get { return _bIsVideoListLoaded; } set { _bIsVideoListLoaded = value; OnPropertyChanged("_IsVideoListLoaded"); } }

        private bool _bHasDecodedStream = false;
        public bool _HasDecodedStream { get { return _bHasDecodedStream; } set { _bHasDecodedStream = value; OnPropertyChanged("_HasDecodedStream"); } }

        private bool _bHasNoDeviceToShowUI = false;
        public bool _HasNoDeviceToShowUI { get { return _bHasNoDeviceToShowUI; } set { _bHasNoDeviceToShowUI = value; OnPropertyChanged("_HasNoDeviceToShowUI"); } }

        private bool _bIsPlayerWndStretched = false;
        public bool _IsPlayerWndStretched { get { return _bIsPlayerWndStretched; } set { _bIsPlayerWndStretched = value; OnPropertyChanged("_IsPlayerWndStretched"); } }
        #endregion

        #region Account state
        /// <summary>
        /// Stays DB_LOGIN_NULL until SetLoginAccountInfo writes the database type of the logged-in
        /// account.
        /// </summary>
        private DbLoginType _nDbLoginType = DbLoginType.DB_LOGIN_NULL;
        public DbLoginType _DbLoginType { get { return _nDbLoginType; } set { _nDbLoginType = value; OnPropertyChanged("_DbLoginType"); } }

        private string _sLoginedAccount = string.Empty;
        public string _LoginedAccount { get { return _sLoginedAccount; } set { _sLoginedAccount = value; OnPropertyChanged("_LoginedAccount"); } }

        private VMSLoginPrivilege _nVMSLoginPrivilege = VMSLoginPrivilege.Privilege_Tourist;
        /// <summary>
        /// Starts at the tourist privilege until a value is assigned.
        /// </summary>
        public VMSLoginPrivilege _VMSLoginPrivilege { get { return _nVMSLoginPrivilege; } set { _nVMSLoginPrivilege = value; OnPropertyChanged("_VMSLoginPrivilege"); } }

        private bool _bIsAdminLogined = false;
        /// <summary>
        /// Written through SetIfAdminAccountAvailable, which skips equal values.
        /// </summary>
        public bool _IsAdminLogined { get { return _bIsAdminLogined; } set { _bIsAdminLogined = value; OnPropertyChanged("_IsAdminLogined"); } }

        private bool _bIsLoginedAccountLocked = false;
        public bool _IsLoginedAccountLocked { get { return _bIsLoginedAccountLocked; } set { _bIsLoginedAccountLocked = value; OnPropertyChanged("_IsLoginedAccountLocked"); } }
        #endregion

        #region Bar notices
        private bool _bIsHighCPUWarning = false;
        public bool _IsHighCPUWarning { get { return _bIsHighCPUWarning; } set { _bIsHighCPUWarning = value; OnPropertyChanged("_IsHighCPUWarning"); } }

        private bool _bIsRecordDiskNoFreeSpace = false;
        public bool _IsRecordDiskNoFreeSpace { get { return _bIsRecordDiskNoFreeSpace; } set { _bIsRecordDiskNoFreeSpace = value; OnPropertyChanged("_IsRecordDiskNoFreeSpace"); } }

        private bool _bIsNeedUpgradeVMS = false;
        public bool _IsNeedUpgradeVMS { get { return _bIsNeedUpgradeVMS; } set { _bIsNeedUpgradeVMS = value; OnPropertyChanged("_IsNeedUpgradeVMS"); } }

        private string _sTotalUnreadMsgNum = "0";
        /// <summary>
        /// The unread count is kept as text and starts at "0".
        /// </summary>
        public string _TotalUnreadMsgNum { get { return _sTotalUnreadMsgNum; } set { _sTotalUnreadMsgNum = value; OnPropertyChanged("_TotalUnreadMsgNum"); } }

        private bool _bIsShowUnreadMsg = false;
        public bool _IsShowUnreadMsg { get { return _bIsShowUnreadMsg; } set { _bIsShowUnreadMsg = value; OnPropertyChanged("_IsShowUnreadMsg"); } }

        private string _sFreeOfferNotice = string.Empty;
        public string _FreeOfferNotice { get { return _sFreeOfferNotice; } set { _sFreeOfferNotice = value; OnPropertyChanged("_FreeOfferNotice"); } }
        #endregion

        #region Cloud playback notices
        private bool _bDevNoCloudRecordUI = false;
        public bool _DevNoCloudRecordUI { get { return _bDevNoCloudRecordUI; } set { _bDevNoCloudRecordUI = value; OnPropertyChanged("_DevNoCloudRecordUI"); } }

        private bool _bDevNoActivateCloudSrvUI = false;
        public bool _DevNoActivateCloudSrvUI { get { return _bDevNoActivateCloudSrvUI; } set { _bDevNoActivateCloudSrvUI = value; OnPropertyChanged("_DevNoActivateCloudSrvUI"); } }

        private bool _bDevNoSupportCloudSrvUI = false;
        public bool _DevNoSupportCloudSrvUI { get { return _bDevNoSupportCloudSrvUI; } set { _bDevNoSupportCloudSrvUI = value; OnPropertyChanged("_DevNoSupportCloudSrvUI"); } }

        private bool _bDevFreeStorageNoticeUI = false;
        public bool _DevFreeStorageNoticeUI { get { return _bDevFreeStorageNoticeUI; } set { _bDevFreeStorageNoticeUI = value; OnPropertyChanged("_DevFreeStorageNoticeUI"); } }

        private bool _bDevCloudRecordReqErrorUI = false;
        public bool _DevCloudRecordReqErrorUI { get { return _bDevCloudRecordReqErrorUI; } set { _bDevCloudRecordReqErrorUI = value; OnPropertyChanged("_DevCloudRecordReqErrorUI"); } }

        private bool _bDevCloudRecordReqErrorText = false;
        public bool _DevCloudRecordReqErrorText { get { return _bDevCloudRecordReqErrorText; } set { _bDevCloudRecordReqErrorText = value; OnPropertyChanged("_DevCloudRecordReqErrorText"); } }

        private bool _bDevStorageSrvExpireNotice = false;
        public bool _DevStorageSrvExpireNotice { get { return _bDevStorageSrvExpireNotice; } set { _bDevStorageSrvExpireNotice = value; OnPropertyChanged("_DevStorageSrvExpireNotice"); } }

        private bool _bDevStorageSrvWillExpire = false;
        public bool _DevStorageSrvWillExpire { get { return _bDevStorageSrvWillExpire; } set { _bDevStorageSrvWillExpire = value; OnPropertyChanged("_DevStorageSrvWillExpire"); } }

        private bool _bDevStorageSrvExpired = false;
        public bool _DevStorageSrvExpired { get { return _bDevStorageSrvExpired; } set { _bDevStorageSrvExpired = value; OnPropertyChanged("_DevStorageSrvExpired"); } }

        private string _sDevStorageSrvWillExpireNotice = string.Empty;
        public string _DevStorageSrvWillExpireNotice { get { return _sDevStorageSrvWillExpireNotice; } set { _sDevStorageSrvWillExpireNotice = value; OnPropertyChanged("_DevStorageSrvWillExpireNotice"); } }
        #endregion
    }
}

/*
 * Hosts the NVR system-settings page, which covers backup/restore, local and online upgrades,
 * patching, factory reset and reboot, and routes each action to the child grid for the menu
 * currently shown. The constructor registers the instance in a static field. Each static entry
 * point (save, refresh, button click, task dispatch, parameter lookup, view-type check) returns
 * without acting until an instance has been registered. A button click is first vetted by the
 * active grid. It is then queued as a business task while a wait mask is shown. HandleSettings
 * runs that task, and for operations that restart the device it waits for the device to reconnect
 * before removing the mask and reporting errors. Operate type, selected menu, save flag and init
 * flag travel between these calls in the shared _objDevSetupParams.
 */
namespace EvraVia.Views.DeviceSetup.NVRSetupViews
{
    using CyvaRia.Defines;
    using CyvaRia.SDKHelper;
    using CynoNia.Defines;
    using CynoNia.Model;
    using CynoNia.Model.Wins;
    using CynoNia.SDK;
    using EvraVia.ViewsModule;
    using EvraVia.ViewsModule.DeviceSetup;
    using EvraVia.Views.DeviceSetup.IpcNvrCommonViews;
    using EvraVia.Views.DeviceSetup.NVRSetupViews.SystemChildViews;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using TaskDispatcher = CynoNia.Model.TaskDispatcher;


    /// <summary>
    /// Interaction logic for SystemSettingsView.xaml
    /// </summary>
    public partial class SystemSettingsView : UserControl
    {
        #region Field
        /// <summary>
        /// Holds the most recently constructed view, since each constructor overwrites it; every
        /// static method reaches instance state through this reference.
        /// </summary>
        public static SystemSettingsView _objDeviceSettingsView;

        /// <summary>
        /// Both parameter objects come from DevSetupWindow.GetSetupDevParams in the constructor and
        /// are passed by in/ref to every child grid, so grids and this view share one set of setup
        /// state.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        #endregion

        public SystemSettingsView()
        {
            InitializeComponent();

            try
            {
                // Parameters are fetched before the instance is registered, so if the fetch
                // throws, the static field keeps its previous value and this view is never
                // reachable from the static entry points.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);
                _objDeviceSettingsView = this;

                DeviceSetupModule objSetupModule = null;
                // DataContext is replaced only when a setup module exists; otherwise the control
                // keeps whatever context it inherits.
                if ((objSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                {
                    base.DataContext = objSetupModule;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region Event
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the shared parameters are null, the resulting exception is caught and logged
                // rather than breaking the Loaded event.
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Asks the setup module which menu is showing within the NVRSystemSet..NVRSystemSet_End
        /// range; a zero result means none of this page's menus is active. The method returns false
        /// both in that case and when the lookup throws, leaving nShowPage at its default.
        /// </summary>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = default(DeviceSetupMenu);

            try
            {
                nShowPage = DeviceSetupModule.GetNVRShowingMenu(
                    DeviceSetupMenu.NVRSystemSet, DeviceSetupMenu.NVRSystemSet_End);

                if (nShowPage != 0) return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        public static void HandleSaveConfigs()
        {
            try
            {
                if (_objDeviceSettingsView == null) return;

                DeviceSetupMenu nMenu;
                if (!IsSelfSetupMenu(out nMenu))
                {
                    return;
                }

                // Only the reboot page saves through this path: it switches the operate type to
                // AutoReboot before queuing, so HandleSettings treats the task as a schedule save
                // rather than an immediate reboot. Other menus do nothing here.
                if (nMenu == DeviceSetupMenu.NVRReboot)
                {
                    _objDeviceSettingsView._objDevSetupParams._nOperateType
                        = SetupOperateType.AutoReboot;
                    _objDeviceSettingsView.HandleTaskManagePatcher(nMenu);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Lets code outside the view trigger the same refresh that the dependency-property change
        /// handler performs, without its permission check.
        /// </summary>
        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                if (_objDeviceSettingsView == null) return;

                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule objSetupModule = null;
                if ((objSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return;
                }

                DeviceSetupMenu nMenu;
                if (!IsSelfSetupMenu(out nMenu))
                {
                    return;
                }

                // InitView guards itself with _bIsInitedView, so the child grids are initialised
                // only on the first refresh.
                InitView();

                // The save button is hidden by default and re-shown only for the reboot page,
                // which loads its current settings through a queued task using operate type
                // GetConfig.
                objSetupModule._IsShowSaveBtn = false;

                switch (nMenu)
                {
                    case DeviceSetupMenu.NVRReboot:
                        objSetupModule._IsShowSaveBtn = true;
                        // With GetConfig rather than Reboot, the reboot case in HandleSettings
                        // leaves doRebootDev false, so no reconnect wait follows this load.
                        _objDevSetupParams._nOperateType = SetupOperateType.GetConfig;
                        HandleTaskManagePatcher(DeviceSetupMenu.NVRReboot);
                        break;
                    case DeviceSetupMenu.NVRPatch:
                        PatchInstallGrid.RefreshDeviceInfosSync();
                        break;
                    case DeviceSetupMenu.NVROnlineUpgrade:
                        SystemOnlineUpgradeGrid.InitViewUI();
                        break;
                    case DeviceSetupMenu.NVRChannelOnlineUpgrade:
                        NVRChanSystemUpgradeGrid.InitViewUI();
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sErrMsg = "";
                // The refresh proceeds only when the module permits fetching device info for this
                // property change; the returned error text is not used here.
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sErrMsg, ref _objDevSetupParams, in _objDevParams, sender, e))
                {
                    return;
                }

                RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Queues the task for the given menu directly, bypassing the button-name checks in
        /// ClickSetupBtn and leaving the operate type as it is.
        /// </summary>
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu)
        {
            try
            {
                if (_objDeviceSettingsView == null) return;

                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu)
        {
            try
            {
                // Nothing is queued once the setup window is quitting; in that case no wait mask
                // is shown either.
                if (_objDevSetupParams == null || SetupWindowHelperEx.CheckIfSetupQuited())
                {
                    return;
                }

                // The chosen menu is stored in the shared parameters before queuing, and the menu
                // value also serves as the integer key of the pushed task. The wait mask shown
                // here is removed at the end of HandleSettings.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                NVRSetupContentView.SetWaitAWhileMask(true, true, 0);
                TaskDispatcher.ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs as the queued business task for the menu it is given, so it should not be assumed
        /// to run on the UI thread. It returns the SDK-style result code, where zero means success,
        /// and the token is not consulted here.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";
            try
            {
                // Marks the operation as a save; this flag is later passed to
                // RemoveWaitAWhileMask.
                _objDevSetupParams._bIsSaveConfigs = true;

                // This value stays true and is passed as-is to WaitDeviceReconnected.
                bool bIsIPC = true;
                bool doRebootDev = false;

                // Patch, factory reset and both online-upgrade menus always require a reconnect
                // wait. Backup/restore requires it only for ImportConfig, upgrade only for
                // SetOnlineUpgrade or UpdateFirmware, and reboot only for Reboot, while channel
                // local upgrade never does. The flag is set before the grid handler runs and is
                // not cleared on a nonzero nResult.
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.NVRBackupRestore:
                        if (_objDevSetupParams._nOperateType == SetupOperateType.ImportConfig)
                        {
                            doRebootDev = true;
                        }
                        BackupNRestoreGrid.HandleBackupNRestoreSettings(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRChanLocalUpgrade:
                        NVRChanLocalUpgrade.HandleUpgradeSettings(ref nResult, ref sNotification);
                        break;

                    case DeviceSetupMenu.NVRUpgrade:
                        if (_objDevSetupParams._nOperateType == SetupOperateType.SetOnlineUpgrade
                            || _objDevSetupParams._nOperateType == SetupOperateType.UpdateFirmware)
                        {
                            doRebootDev = true;
                        }                        
                        SystemUpgradeGrid.HandleUpgradeSettings(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRPatch:
                        doRebootDev = true;
                        PatchInstallGrid.HandlePatchSettings(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRFactorySet:
                        doRebootDev = true;
                        FactoryResetGrid.HandleFactoryResetInfos(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRReboot:
                        if (_objDevSetupParams._nOperateType == SetupOperateType.Reboot)
                        {
                            doRebootDev = true;
                        }
                        RebootSetGrid.HandleRebootSettings(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVROnlineUpgrade:
                        doRebootDev = true;
                        SystemOnlineUpgradeGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.NVRChannelOnlineUpgrade:
                        doRebootDev = true;
                        NVRChanSystemUpgradeGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    default:
                        break;
                }

                // Before waiting, the device's VMS flags record the next login interval for a
                // reset; this step is skipped when no flags object is returned.
                if (doRebootDev)
                {
                    DevFlagsFromVMS objDevFlagsFromVMS = null;
                    _objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                    objDevFlagsFromVMS?.SetNextLoginIntervalAtReset();
                }

                if (doRebootDev)
                {
                    if (nSetupMenuName == DeviceSetupMenu.NVROnlineUpgrade || nSetupMenuName == DeviceSetupMenu.NVRChannelOnlineUpgrade)
                    {
                        // The post-upgrade job's code is kept only if the grid succeeded, so the
                        // first error wins. For example, if the grid returns 0 and the job returns
                        // -5, the result is -5; if the grid returns 7, the result stays 7.
                        int nTmpResult = DeviceSetupModule.PostJobAfterUpgradCmd(in _objDevParams);
                        if (nResult == 0)
                        {
                            nResult = nTmpResult;
                        }
                    }


                    // Blocks until the device reconnects or the wait gives up, refreshing the
                    // device's base infos by ref. On failure the setup window is closed, but
                    // execution continues to the flag clearing below.
                    if (!DeviceInfoManager.WaitDeviceReconnected(true, 
                        bIsIPC, _objDevParams._sDevUniqueKey,
                        ref nResult, ref sNotification, ref _objDevParams._objDeviceInfo._objBaseInfos, 10))
                    {
                        DevSetupWindow.CloseSetupWindow();
                    }

                    // The upgrading flag is cleared for firmware and online-upgrade operate types
                    // whether or not the reconnect succeeded.
                    if (_objDevSetupParams._nOperateType == SetupOperateType.SetOnlineUpgrade
                          || _objDevSetupParams._nOperateType == SetupOperateType.UpdateFirmware)
                    {
                        SystemUpgradeGrid.ClearUpgradingFlag();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // This separate try block ensures the mask is removed and errors are reported even if
            // the first block threw; nResult and sNotification keep the values they had at that
            // point.
            try
            {
                NVRSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams._bIsSaveConfigs, nResult, 0);
                if (sNotification.Length > 0 || nResult != 0)
                {
                    // Invoke runs synchronously on the UI thread. Notification text takes
                    // precedence over the code: if nResult is -3 and the text is empty, the SDK
                    // error translation is shown instead.
                    this.Dispatcher.Invoke(delegate ()
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(
                                VMSTaskType.SetupTask, sNotification, 0);
                        }
                        else if (nResult != 0)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify(
                                (int)VMSTaskType.SetupTask, nResult, 0);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        private void InitView()
        {
            try
            {
                if (_objDevSetupParams == null) return;
                if (_objDevSetupParams._bIsInitedView) return;
                // The flag is set before the grids are initialised, so a throw partway through
                // does not cause the grids to be initialised again on the next refresh.
                _objDevSetupParams._bIsInitedView = true;

                BackupNRestoreGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                SystemOnlineUpgradeGrid.InitView(in _objDevParams, ref _objDevSetupParams, false);
                NVRChanSystemUpgradeGrid.InitView(in _objDevParams, ref _objDevSetupParams, true);

                NVRChanLocalUpgradeGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                PatchInstallGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                RebootSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                SystemUpgradeGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                FactoryResetGrid.InitView(in _objDevParams, ref _objDevSetupParams); 
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Hands out the registered view's parameter objects. The ref arguments are left untouched
        /// when no view exists or when the copy throws.
        /// </summary>
        public static void GetNVRChanLocalUpgradeParams(ref SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_objDeviceSettingsView == null) return;

                objDevParams = _objDeviceSettingsView._objDevParams;
                objSetupViewCommonParams = _objDeviceSettingsView._objDevSetupParams;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

       
        /// <summary>
        /// Returns false without acting when no view is registered; otherwise returns the instance
        /// result.
        /// </summary>
        public static bool HandleClickSetupBtn(object sender)
        {
            bool bResult = false;
            try
            {
                if (_objDeviceSettingsView == null) return bResult;

                bResult = _objDeviceSettingsView.ClickSetupBtn(sender);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bResult;
        }

        /// <summary>
        /// A true result means the checks passed and dispatch was attempted.
        /// HandleTaskManagePatcher can still return without queuing, for example when the setup
        /// window is quitting.
        /// </summary>
        public bool ClickSetupBtn(object sender)
        {
            bool bResult = false;
            try
            {
                if (_objDevSetupParams == null) return bResult;
                // If the device key or device info is missing, the user is notified that the
                // operation is empty and nothing is queued.
                if (_objDevParams._sDevUniqueKey == null || _objDevParams._objDeviceInfo == null)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, 
                        LanguageDefines._objOperateIsEmpty.ToString(), 0);
                    return bResult;
                }

                string sNameValue = string.Empty;
                // A sender that is null or not a Button leaves the name empty, and the grid checks
                // receive that empty string.
                if (sender != null)
                {
                    Button objClickBtn = sender as Button;
                    if (objClickBtn != null)
                    {
                        sNameValue = objClickBtn.Name;                       
                    }
                }
              
                DeviceSetupMenu nSetupMenuName;
                if (!IsSelfSetupMenu(out nSetupMenuName))
                {
                    return bResult;
                }

                // Only five menus have a grid veto. Channel local upgrade and both online-upgrade
                // menus reach dispatch without a check here.
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.NVRBackupRestore:
                        if (!BackupNRestoreGrid.CheckIfCanProcess(sNameValue))
                        {
                            return bResult;
                        }
                        break;

                    case DeviceSetupMenu.NVRPatch:
                        if (!PatchInstallGrid.CheckIfCanProcess(sNameValue)) return bResult;
                        break;

                    case DeviceSetupMenu.NVRReboot:
                        if (!RebootSetGrid.CheckIfCanProcess(sNameValue)) return bResult;
                        break;

                    case DeviceSetupMenu.NVRUpgrade:
                        if (!SystemUpgradeGrid.CheckIfCanProcess(sNameValue)) return bResult;
                        break;

                    case DeviceSetupMenu.NVRFactorySet:
                        if (!FactoryResetGrid.CheckIfCanProcess(sNameValue)) return bResult;
                        break;
                    default:
                        break;
                }

                bResult = true;
                HandleTaskManagePatcher(nSetupMenuName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }

        /// <summary>
        /// Leaves both ref flags unchanged when no view is registered, so callers keep whatever
        /// initial values they passed in.
        /// </summary>
        public static void HandleCheckIfIsIVYType(ref bool bIsEvriRelDesignedView, ref bool bIsHideAutoRebootView)
        {
            try
            {
                if (_objDeviceSettingsView == null) return;

                _objDeviceSettingsView.CheckIfIsIVYType(ref bIsEvriRelDesignedView,ref bIsHideAutoRebootView);                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// Both outputs start as false, and any device type other than ALVOVIA_DEV_NVR returns them
        /// that way. For an NVR of the EvriRel brand, the designed view is used and auto reboot is
        /// hidden only when the base infos say not to show it. For any other brand, auto reboot is
        /// hidden.
        /// </summary>
        public void CheckIfIsIVYType(ref bool bIsEvriRelDesignedView, ref bool bIsHideAutoRebootView)
        {
            try
            {
                bIsEvriRelDesignedView = false;
                bIsHideAutoRebootView = false;

                if (_objDevSetupParams._nSDKDefinedDevType != SDKDefinedDevType.ALVOVIA_DEV_NVR) return;
                if (_objDevSetupParams._nDevBrandType == DevBrandType.EvriRel) bIsEvriRelDesignedView = true;
                else bIsHideAutoRebootView = true;

                if (_objDevSetupParams._nDevBrandType == DevBrandType.EvriRel)
                {
                    // When device info or its base infos are missing, an EvriRel NVR keeps the
                    // auto-reboot view shown.
                    if (_objDevParams._objDeviceInfo != null && _objDevParams._objDeviceInfo._objBaseInfos != null)
                    {
                        if (!_objDevParams._objDeviceInfo._objBaseInfos.IsShowIVYNVRLogNAutoReboot())
                        {
                            bIsHideAutoRebootView = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }        
        #endregion
    }
}

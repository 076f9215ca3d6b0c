/*
 * Hosts the NVR device-manager setup page, with account, channel, hard-disk and logs grids, and
 * runs load and save work for whichever of its sub-menus is showing. The constructor stores the
 * instance in a static field so that static entry points can reach it, and it chooses the channel
 * manager or the channel pairing layout. Refresh and save both go through HandleTaskManagePatcher.
 * It writes the menu and save flag into the shared setup params, shows a wait mask and queues
 * HandleSettings on a dispatcher. HandleSettings runs that grid's handler, posts any notification
 * on the UI thread, then removes the mask.
 */
#region reference

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;

using CyvaRia.Defines;

using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;

#endregion

namespace EvraVia.Views.DeviceSetup.NVRSetupViews
{
    public partial class DeviceManagerView : UserControl
    {
        #region Members

        /// <summary>
        /// Holds the most recently constructed view. Every static handler returns without doing
        /// anything while it is null.
        /// </summary>
        public static DeviceManagerView _objDeviceSettingsView = null;

        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup state. This view writes its loaded, initialized, menu and save flags here,
        /// and the queued task reads the save flag back.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// True: channel manager layout; false: channel pairing layout (AI watcher kit NVR)
        /// </summary>
        private bool _bIsDevChanManageStyle;

        #endregion

        #region Constructor

        public DeviceManagerView()
        {
            // Set before the try block, so an exception during setup leaves the channel manager
            // layout in place.
            _bIsDevChanManageStyle = true;

            InitializeComponent();

            try
            {
                _objDeviceSettingsView = this;

                // Either out value may come back null. The layout check and the later methods test
                // for that before using them.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);

                DeviceSetupModule objDevSetupModuleModule = null;
                if (null != (objDevSetupModuleModule = DeviceSetupModule.GetDeviceSetupModule()))
                {
                    DataContext = objDevSetupModuleModule;
                }

                // The pairing layout is used only when both params exist, the SDK type is NVR and
                // the kit type is AI watcher. Any other case, including an exception thrown during
                // the check, keeps the manager layout.
                if (null != _objDevParams && null != _objDevSetupParams
                    && _objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR
                    && _objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nDevKitType == DevKitType.DEVKIT_TYPE_AIWATCHER)
                {
                    _bIsDevChanManageStyle = false;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        #endregion

        #region Implementations

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on the control's Loaded event and records in the shared params that the
                // control has loaded.
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        #region Implementation with rolling ball settings store page

        /// <summary>
        /// Asks the module which menu in the range NVRManager to NVRManager_End is showing. If the
        /// call throws, nShowPage stays None and the result is false.
        /// </summary>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;

            try
            {
                nShowPage = DeviceSetupModule.GetNVRShowingMenu(DeviceSetupMenu.NVRManager, DeviceSetupMenu.NVRManager_End);

                if (DeviceSetupMenu.None != nShowPage)
                {
                    return true;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return false;
        }

        public static void HandleSaveConfigs()
        {
            try
            {
                if (null == _objDeviceSettingsView) { return; }

                _objDeviceSettingsView.SaveConfigs();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Only the account page gathers UI values before saving. With NVRIPCamera, or any other
        /// showing menu in range, nResult stays 0 and a save task is queued. Example: if the
        /// account form sets nResult to a nonzero SDK code, that error is shown and no task is
        /// queued.
        /// </summary>
        private void SaveConfigs()
        {
            try
            {
                if (!IsSelfSetupMenu(out DeviceSetupMenu nShowPage)) { return; }

                int nResult = 0;

                bool bIsSave = true;
                switch (nShowPage)
                {
                    case DeviceSetupMenu.NVRAccount:

                        DevAccountGrid.GetNVRAccountCfgsUI(ref nResult);
                        break;

                    case DeviceSetupMenu.NVRIPCamera:

                        break;
                }

                if (0 != nResult)
                {
                    NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, nResult);
                    return;
                }
                else if (bIsSave)
                {
                    HandleTaskManagePatcher(nShowPage, true);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                if (null == _objDeviceSettingsView) { return; }

                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// InitView runs first, and only once per setup params. Then the save button's visibility
        /// is set and a load task, not a save task, is queued for the showing menu.
        /// </summary>
        private void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule objDevSetupModuleModule = null;
                if (null == (objDevSetupModuleModule = DeviceSetupModule.GetDeviceSetupModule())) { return; }

                if (!IsSelfSetupMenu(out DeviceSetupMenu nShowPage)) { return; }

                InitView();

                switch (nShowPage)
                {
                    case DeviceSetupMenu.NVRIPCamera:
                    case DeviceSetupMenu.NVRLogs:

                        // The IP camera and logs pages have nothing to save here, so the button is
                        // hidden. Every other menu shows it.
                        objDevSetupModuleModule._IsShowSaveBtn = false;
                        break;

                    default:

                        objDevSetupModuleModule._IsShowSaveBtn = true;
                        break;
                }

                HandleTaskManagePatcher(nShowPage);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sReason = "";
                // The permission check takes the setup params by ref, so it may update them. A
                // refresh happens only when it returns true.
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sReason, ref _objDevSetupParams, in _objDevParams, sender, e)) { return; }

                RefreshDeviceInfosSync();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Static entry point that forwards to the current view. It does nothing if no view has
        /// been constructed.
        /// </summary>
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                if (null == _objDeviceSettingsView) { return; }

                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                // If the params are missing or the setup window is quitting, the method returns
                // before the mask is shown or a task is queued.
                if (null == _objDevSetupParams
                    || SetupWindowHelperEx.CheckIfSetupQuited())
                {
                    return;
                }

                // Stored before queueing, because HandleSettings reads _bIsSaveConfigs from these
                // shared params after the grid work. It sees whatever value the most recent call
                // stored.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;

                _objDevSetupParams._bIsSaveConfigs = bIsSave;

                // The mask goes up before the task is queued, and HandleSettings takes it down
                // when the job ends.
                NVRSetupContentView.SetWaitAWhileMask(false, true, 0);

                // The menu is passed as an int key. HandleSettings receives it back as its menu
                // argument.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Runs as the queued task. A menu outside the four listed cases leaves nResult at 0 and
        /// the notification empty, so only the mask is removed.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";

            try
            {
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.NVRAccount:

                        DevAccountGrid.HandleAccountInformation(ref nResult, ref sNotification);
                        break;

                    case DeviceSetupMenu.NVRIPCamera:

                        // Uses the same layout choice as InitView, so the task goes to the channel
                        // grid that was initialized.
                        if (_bIsDevChanManageStyle)
                        {
                            DevChanManagerGrid.HandleDevChannelSettings(ref nResult, ref sNotification);
                        }
                        else
                        {
                            DevChanPairGrid.HandleDevChannelSettings(ref nResult, ref sNotification);
                        }
                        break;

                    case DeviceSetupMenu.NVRHardDisk:

                        DiskManagerGrid.HandleDeviceHardDiskSetting(ref nResult, ref sNotification);
                        break;

                    case DeviceSetupMenu.NVRLogs:

                        DevLogsGrid.HandleDeviceLogs(ref nResult, ref sNotification);
                        break;
                }

                // A text notification takes precedence over an SDK error. For example, if nResult
                // is nonzero and sNotification holds a message, only the message is shown.
                // Dispatcher.Invoke runs this on the control's UI thread and blocks until it
                // finishes.
                if (0 < sNotification.Length || 0 != nResult)
                {
                    Dispatcher.Invoke(() => {

                        if (0 < sNotification.Length)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                        }
                        else if (0 != nResult)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, nResult);
                        }
                    });
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            #region after job done

            // Kept in its own try block so the mask is still removed when a grid handler throws.
            // It receives the save flag and the final result.
            try
            {
                NVRSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams._bIsSaveConfigs, nResult);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            #endregion

            // Zero means success. Otherwise this is the SDK code that was reported, or that was
            // still set when a handler threw.
            return nResult;
        }

        #endregion

        /// <summary>
        /// One-time setup of the child grids, guarded by a flag in the shared params.
        /// </summary>
        private void InitView()
        {
            try
            {
                if (null == _objDevSetupParams) { return; }
                else if (_objDevSetupParams._bIsInitedView) { return; }

                // Set before the grids initialize, so a grid that throws partway is not retried on
                // the next refresh.
                _objDevSetupParams._bIsInitedView = true;

                DevAccountGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                DevLogsGrid.InitView(in _objDevParams, ref _objDevSetupParams);

                DiskManagerGrid.InitView(in _objDevParams, ref _objDevSetupParams);

                // The manager grid is visible only in manager layout. Only the channel grid that
                // matches the layout is initialized.
                DialogHelper.RefreshUIVisibility(DevChanManagerGrid, _bIsDevChanManageStyle);

                if (_bIsDevChanManageStyle)
                {
                    DevChanManagerGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                }
                else
                {
                    DevChanPairGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        #endregion
    }
}

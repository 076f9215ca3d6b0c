/*
 * Hosts the NVR basic settings page, whose six sub-grids cover time, device information, FTP, IP,
 * mail and port, and routes load and save requests for whichever of those menus is showing. Static
 * entry points forward to the most recently constructed instance, held in a static field. A
 * refresh or save first checks which menu is showing. When saving, it also validates that grid's
 * input. It then records the menu and the save flag in the shared setup parameters, shows a wait
 * mask and queues HandleSettings, which runs the grid's device call, reports the outcome on the UI
 * thread, waits for reconnection after an IP or port save and removes the mask.
 */
#pragma warning disable CA1416
using CyvaRia;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Properties;
using EvraVia.Views.DeviceSetup;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews
{
    /// <summary>
    /// Interaction logic for BasicSettingsView.xaml
    /// </summary>
    public partial class BasicSettingsView : UserControl
    {
        /// <summary>
        /// Set to the latest constructed view; the static Handle and Do methods act on it and
        /// return without effect while it is still null.
        /// </summary>
        public static BasicSettingsView? _objDeviceSettingsView;
        /// <summary>
        /// Both parameter objects come from DevSetupWindow in the constructor and are handed to
        /// every sub-grid, so the flags stored on _objDevSetupParams (init, loaded, operate type,
        /// menu, save) are shared state across all calls here.
        /// </summary>
        private SetupViewDevParams? _objDevParams;
        private SetupViewCommonParams? _objDevSetupParams;

        public BasicSettingsView()
        {
            try
            {
                InitializeComponent();
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);
                _objDeviceSettingsView = this;
                DeviceSetupModule? objDeviceSetupModule = null;
                // DataContext is only assigned when a setup module exists; otherwise bindings keep
                // the default context.
                if (null != (objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()))
                {
                    this.DataContext = objDeviceSetupModule;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Init sub view
        /// </summary>
        private void InitView()
        {
            try
            {
                // Initialisation is lazy and one-time, triggered from RefreshDeviceInfosSync
                // rather than the constructor.
                if (null == _objDevSetupParams)
                {
                    return;
                }

                if (_objDevSetupParams._bIsInitedView)
                {
                    return;
                }

                // The flag is set before any grid is initialised, so if one grid throws, later
                // calls still return early and the remaining grids stay uninitialised.
                _objDevSetupParams._bIsInitedView = true;
                // Each grid receives the device params read-only (in) and the shared setup params
                // by ref, in this fixed order.
                DevTimeGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                DevInformationGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                FtpSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                IPSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                MailSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                PortSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null-forgiving operator hides a null check; if the params are null, the
                // resulting exception lands in the catch below.
                _objDevSetupParams!._bIsUserControlLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            // Zero is the value meaning no menu from this page is showing, and it is what remains
            // if the lookup throws.
            nShowPage = 0;

            try
            {
                // The lookup is bounded by the NVRBasicSetting and NVRBasicSetting_End markers,
                // and any nonzero result is taken as a menu owned by this page.
                nShowPage = DeviceSetupModule.GetNVRShowingMenu(
                            DeviceSetupMenu.NVRBasicSetting, DeviceSetupMenu.NVRBasicSetting_End);

                if (nShowPage != 0)
                {
                    return true;
                }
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
                if (null == _objDeviceSettingsView)
                {
                    return;
                }

                _objDeviceSettingsView.SaveConfigs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void SaveConfigs()
        {
            try
            {
                DeviceSetupMenu nDeviceSetupMenu;
                // Saving is skipped entirely when the showing menu lies outside this page's range.
                if (!IsSelfSetupMenu(out nDeviceSetupMenu))
                {
                    return;
                }

                bool bIsNeedTriggerTask = true;
                switch (nDeviceSetupMenu)
                {
                    // Each case validates the matching grid's UI input; a false result returns
                    // before anything is queued, so invalid input never reaches the device.
                    case DeviceSetupMenu.NVRInformation:
                        {
                            if (!DevInformationGrid.GetNCheckNVRNameUI())
                            {
                                return;
                            }
                        }
                        break;

                    case DeviceSetupMenu.NVRIP:
                        {
                            if (!IPSetGrid.GetNCheckNetworkParamsUI())
                            {
                                return;
                            }
                        }
                        break;

                    case DeviceSetupMenu.NVRPort:
                        {
                            if (!PortSetGrid.GetNCheckPortParamsUI())
                            {
                                return;
                            }
                        }
                        break;

                    case DeviceSetupMenu.NVRMail:
                        {
                            // Mail and FTP switch the operate type to SaveConfig before
                            // validating; the other menus leave the type set by the last refresh.
                            _objDevSetupParams!._nOperateType = SetupOperateType.SaveConfig;
                            if (!MailSetGrid.GetNCheckMailConfigsUI())
                            {
                                return;
                            }
                        }
                        break;

                    case DeviceSetupMenu.NVRFtp:
                        {
                            _objDevSetupParams!._nOperateType = SetupOperateType.SaveConfig;
                            if (!FtpSetGrid.GetNCheckFtpConfigsUI())
                            {
                                return;
                            }
                        }
                        break;

                    case DeviceSetupMenu.NVRTime:
                        {
                            if (!DevTimeGrid.GetNCheckTimeCfgsUI())
                            {
                                return;
                            }
                        }
                        break;

                    default:
                        // Any other menu, such as the range markers themselves, queues no task.
                        bIsNeedTriggerTask = false;
                        break;
                }

                if (bIsNeedTriggerTask)
                {
                    // Passing true marks this as a save, which HandleSettings reads back to decide
                    // whether to wait for a reboot.
                    HandleTaskManagePatcher(nDeviceSetupMenu, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                if (null == _objDeviceSettingsView)
                {
                    return;
                }

                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Loads the current configuration for the showing menu, queuing the task with the save
        /// flag false.
        /// </summary>
        private void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule? objDeviceSetupModule = null;
                if (null == (objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()))
                {
                    return;
                }

                DeviceSetupMenu nDeviceSetupMenu;
                if (!IsSelfSetupMenu(out nDeviceSetupMenu))
                {
                    return;
                }

                InitView();
                // The write goes through the static instance field rather than this.
                _objDeviceSettingsView!._objDevSetupParams!._nOperateType = SetupOperateType.GetConfig;
                objDeviceSetupModule._IsShowSaveBtn = true;
                HandleTaskManagePatcher(nDeviceSetupMenu);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs on a dependency property change and refreshes only when IsPermitToGetDevInfos
        /// allows it for this sender and event.
        /// </summary>
        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sMsg = "";
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sMsg, ref _objDevSetupParams, in _objDevParams, sender, e))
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

        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                if (null == _objDeviceSettingsView)
                {
                    return;
                }

                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                // Nothing is queued once the setup window has quit or when the params are missing.
                if (null == _objDevSetupParams
                    || SetupWindowHelperEx.CheckIfSetupQuited())
                {
                    return;
                }

                // Menu and save flag are stored on the shared params, not passed to the task;
                // HandleSettings reads _bIsSaveConfigs from there when it runs.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                _objDevSetupParams._bIsSaveConfigs = bIsSave;

                // Only the IP menu passes true as the first mask argument.
                if(nDeviceSetupMenu == DeviceSetupMenu.NVRIP)
                {
                    NVRSetupContentView.SetWaitAWhileMask(true, true, 0);
                }
                else
                {
                    NVRSetupContentView.SetWaitAWhileMask(false, true, 0);
                }

                // The menu value, cast to int, is the task key; HandleSettings receives the menu
                // back as its second argument.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns the grid's result code, which stays 0 unless a grid call sets it or the
        /// reconnect wait changes it.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";

            try
            {
                // The reminder flag is never set here, so the reconnect wait below always gets
                // false.
                bool bIsShowReminder = false;
                bool bIsReboot = false;
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.NVRInformation:
                        {
                            DevInformationGrid.HandleDeviceInformationSetting(ref nResult, ref sNotification);
                        }
                        break;

                    case DeviceSetupMenu.NVRTime:
                        {
                            DevTimeGrid.HandleDeviceTimeSetting(ref nResult, ref sNotification);
                        }
                        break;

                    case DeviceSetupMenu.NVRIP:
                        {
                            // A reboot wait is needed only for an IP or port save; loading either
                            // setting does not trigger one.
                            if (_objDevSetupParams!._bIsSaveConfigs)
                            {
                                bIsReboot = true;
                            }
                            IPSetGrid.HandleDeviceIPSetting(ref nResult, ref sNotification);
                        }
                        break;

                    case DeviceSetupMenu.NVRPort:
                        {
                            if (_objDevSetupParams!._bIsSaveConfigs)
                            {
                                bIsReboot = true;
                            }
                            PortSetGrid.HandleDevicePortSetting(ref nResult, ref sNotification);
                        }
                        break;

                    case DeviceSetupMenu.NVRFtp:
                        {
                            FtpSetGrid.HandleDeviceFtpSetting(ref nResult, ref sNotification);
                        }
                        break;

                    case DeviceSetupMenu.NVRMail:
                        {
                            MailSetGrid.HandleDeviceEmailSetting(ref nResult, ref sNotification);
                        }
                        break;

                    default:
                        break;
                }

                // A text message takes precedence: with a message and a code of 5, only
                // TranslateMsgToNotify runs, and the code is not reported.
                if (sNotification.Length > 0 || nResult != 0)
                {
                    // Dispatcher.Invoke runs the notification on the UI thread and blocks this
                    // task until it has been shown.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(
                                VMSTaskType.SetupTask, sNotification, 0);
                        }
                        else if(nResult != 0)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify((int)VMSTaskType.SetupTask, nResult, 0);
                        }

                    });
                }

                if (bIsReboot)
                {
                    // The next-login interval is reset before waiting, so the device flags reflect
                    // the reset while the device reconnects.
                    DevFlagsFromVMS? objDevFlagsFromVMS = null;
                    _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                    objDevFlagsFromVMS?.SetNextLoginIntervalAtReset();

                    // The wait can overwrite nResult, sNotification and the cached base infos by
                    // ref; the last argument is 10. A false return closes the whole setup window.
                    if (!DeviceInfoManager.WaitDeviceReconnected(true, bIsShowReminder, _objDevParams!._sDevUniqueKey,
                        ref nResult, ref sNotification, ref _objDevParams._objDeviceInfo._objBaseInfos, 10))
                    {
                        DevSetupWindow.CloseSetupWindow();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // Kept in its own try block so the mask is still removed when the settings work above
            // threw.
            try
            {
                // The mask removal receives the save flag and the final result code, including any
                // value set by the reconnect wait.
                NVRSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams!._bIsSaveConfigs, nResult, 0);
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
    }
}

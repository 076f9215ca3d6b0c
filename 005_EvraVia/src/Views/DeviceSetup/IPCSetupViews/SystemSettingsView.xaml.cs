/*
 * Hosts the system-maintenance pages of a device setup window: backup/restore, firmware upgrade,
 * patch install, factory reset, reboot and online upgrade. Each page is a child grid, and only the
 * grid for the selected menu is initialized or run. A change of LoadOldDataType, or a call to
 * HandleRefreshDeviceInfos, leads to RefreshDeviceInfosSync, which initializes the selected grid.
 * The static save and setup entry points act on the last constructed instance through
 * DoSaveConfigs and HandleTaskManagePatcher, which show a wait mask and hand HandleSettings to
 * ThreadQueueDispatcher. _objDevSetupParams is the shared state that carries the operate type, the
 * selected menu and status flags between these steps and the child grids.
 */
using CyvaRia.SDKHelper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Defines;
using EvraVia;
using CynoNia.SDK;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using System.Diagnostics.CodeAnalysis;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.IPCSetupViews.SystemChildViews;
using EvraVia.Views.DeviceSetup.IpcNvrCommonViews;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    /// <summary>
    /// SystemSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingsView : UserControl
    {
        #region LoadOldDataType
        /// <summary>
        /// 加载设备数据的标志(由设置模块绑定), 变化时按 HandleDeviceInfos 的规则刷新当前页
        /// </summary>
        public static readonly DependencyProperty LoadOldDataTypeProperty = DependencyProperty.Register(
            nameof(LoadOldDataType), typeof(bool), typeof(SystemSettingsView), new PropertyMetadata(false, HandleLoadOldDataTypeChg));

        /// <summary>
        /// 加载设备数据的标志
        /// </summary>
        public bool LoadOldDataType
        {
            get { return (bool)GetValue(LoadOldDataTypeProperty); }
            set { SetValue(LoadOldDataTypeProperty, value); }
        }

        /// <summary>
        /// 加载标志变化时刷新当前页
        /// </summary>
        private static void HandleLoadOldDataTypeChg(DependencyObject objSender, DependencyPropertyChangedEventArgs e)
        {
            // The static callback only forwards sender and event args, because HandleDeviceInfos
            // passes them on to the module's permission check. Exceptions are handed to
            // ExceptionParser so they do not escape the property system.
            try
            {
                (objSender as SystemSettingsView)?.HandleDeviceInfos(objSender, e);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        /// <summary>
        /// Each construction overwrites this static reference. The static entry points below return
        /// silently while it is null.
        /// </summary>
        public static SystemSettingsView _objDeviceSettingsView = null;
        /// <summary>
        /// Device parameters for the device being configured, supplied by DevSetupWindow in the
        /// constructor.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Passed by ref to every child grid's InitView and to IsPermitToGetDevInfos, so those
        /// calls can replace this object. When it is null, InitView, UserControlLoaded and
        /// HandleTaskManagePatcher return early.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        private DeviceSetupModule _objDeviceSetupModule;

        public SystemSettingsView()
        {
            try
            {
                this.InitializeComponent();

                // Both parameter objects must be fetched before the static reference is published,
                // because the entry points use them as soon as they can reach this instance.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);

                _objDeviceSettingsView = this;


                // DataContext is set only when a module exists; otherwise bindings keep whatever
                // context they inherit.
                if ((this._objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                {
                    this.DataContext = this._objDeviceSetupModule;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }
        private void InitView(DeviceSetupMenu nSetupMenu)
        {
            try
            {
                if (_objDevSetupParams == null) return;
                // The flag is set once, but the switch below still runs on every call, so a grid
                // is re-initialized each time its page is refreshed.
                if (!_objDevSetupParams._bIsInitedView)
                {
                    _objDevSetupParams._bIsInitedView = true;
                }

                // Menu values without a case, such as None, initialize nothing. The online upgrade
                // grid takes an extra false argument.
                switch (nSetupMenu)
                {
                    case DeviceSetupMenu.BackupAndRestore:
                        this.BackupNRestoreGrid.InitView(_objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.SystemUpgrade:
                        this.SystemUpgradeGrid.InitView(_objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.PatchInstall:
                        this.PatchInstallGrid.InitView(_objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.FactoryReset:
                        this.FactoryResetGrid.InitView(_objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.RebootDevice:
                        this.RebootDeviceGrid.InitView(_objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.SystemOnlineUpgrade:
                        this.SystemOnlineUpgradeGrid.InitView(_objDevParams, ref this._objDevSetupParams, false);
                        break;
                    default:
                        break;
                }



            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only records in the shared parameters that the control has loaded.
                if (_objDevSetupParams == null) return;
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;

            try
            {
                // The module resolves the page to show within the two bounds given here. This
                // returns true only when the result is not None, but callers ignore the return
                // value and test nShowPage directly.
                DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.BackupAndRestore - 1, DeviceSetupMenu.RebootDevice + 1, out nShowPage);

                if (nShowPage != DeviceSetupMenu.None) return true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }

            return false;
        }
        /// <summary>
        /// Save button path: true makes DoSaveConfigs set the operate type before queuing the task.
        /// </summary>
        public static void HandleSaveConfigs()
        {
            try
            {
                if (_objDeviceSettingsView == null) return;
                _objDeviceSettingsView.DoSaveConfigs(true);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }
        /// <summary>
        /// Setup button path: false keeps whatever operate type is already stored in the shared
        /// parameters.
        /// </summary>
        public static void HandleClickSetupBtn()
        {
            try
            {
                if (_objDeviceSettingsView == null) return;
                _objDeviceSettingsView.DoSaveConfigs(false);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        public void DoSaveConfigs(bool bIsClickAtSaveBtn)
        {
            try
            {
                // Tests the static reference rather than this instance.
                if (_objDeviceSettingsView == null) return;

                DeviceSetupMenu nShowPage;

                IsSelfSetupMenu(out nShowPage);

                if (nShowPage == DeviceSetupMenu.None) return;

                if (bIsClickAtSaveBtn)
                {
                    // SaveConfig is the default for the save button. On the reboot page, the UI
                    // settings are first read into the grid and the type becomes AutoReboot
                    // instead.
                    this._objDevSetupParams._nOperateType = SetupOperateType.SaveConfig;


                    if (nShowPage == DeviceSetupMenu.RebootDevice)
                    {
                        this.RebootDeviceGrid.GetUICfgs();
                        this._objDevSetupParams._nOperateType = SetupOperateType.AutoReboot; //附加配置
                    }
                }

                // Both button paths end in a queued background task for the resolved page.
                this.HandleTaskManagePatcher(nShowPage);

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }
        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                if (_objDeviceSettingsView == null) return;
                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }
        /// <summary>
        /// Runs on the caller's thread. It always shows the close button, and shows the save button
        /// only on the reboot page.
        /// </summary>
        private void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule objDeviceSetupModule;
                if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null) return;
                objDeviceSetupModule._IsShowCloseBtn = true;

                DeviceSetupMenu nShowPage;

                IsSelfSetupMenu(out nShowPage);

                if (nShowPage == DeviceSetupMenu.None) return;

                objDeviceSetupModule._IsShowSaveBtn = nShowPage == DeviceSetupMenu.RebootDevice;

                InitView(nShowPage);

                // The online upgrade grid needs its status UI reset on each refresh.
                if(nShowPage == DeviceSetupMenu.SystemOnlineUpgrade)
                {
                    this.SystemOnlineUpgradeGrid.InitViewUI();//状态需初始化
                }
                else if(nShowPage == DeviceSetupMenu.RebootDevice)
                {
                    // The reboot page immediately queues a GetConfig task, so the current reboot
                    // settings are read from the device as soon as the page opens.
                    this._objDevSetupParams._nOperateType = SetupOperateType.GetConfig;
                    this.HandleTaskManagePatcher(DeviceSetupMenu.RebootDevice);//一进来就执行
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sCloseReason = "";
                // The module decides whether a refresh is allowed for this property change, and
                // may replace the setup parameters through ref.
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sCloseReason, ref _objDevSetupParams, this._objDevParams, sender, e)) return;
                this.RefreshDeviceInfosSync();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        //业务执行层
        private Int32 HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            // The result is an SDK-style code where 0 means success. A non-zero value with no
            // notification text is translated into an error notification at the end.
            int nResult = 0;
            string sNotification = "";
            try
            {
                // Tells RemoveWaitAWhileMask below that this was a save operation.
                this._objDevSetupParams._bIsSaveConfigs = true;

                // Always true, so WaitDeviceReconnected is always asked to wait for the disconnect
                // before the reconnect.
                Boolean nWaitRebootSec1 = true;//批处理必须等到设备断开 再重连
                bool bIsCustomResetNRebootDev = false;
                // Decides whether the operation restarts the device. Patch install, factory reset
                // and online upgrade always do; firmware upgrade only with UpdateFirmware; the
                // reboot page only with Reboot; backup/restore never does.
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.SystemUpgrade:
                        if (this._objDevSetupParams._nOperateType == SetupOperateType.UpdateFirmware)
                        {
                            bIsCustomResetNRebootDev = true;
                        }
                        break;
                    case DeviceSetupMenu.PatchInstall:

                        bIsCustomResetNRebootDev = true;
                        break;
                    case DeviceSetupMenu.FactoryReset:

                        bIsCustomResetNRebootDev = true;
                        break;
                    case DeviceSetupMenu.RebootDevice:
                        if (this._objDevSetupParams._nOperateType == SetupOperateType.Reboot)
                        {
                            bIsCustomResetNRebootDev = true;
                        }
                        break;
                    case DeviceSetupMenu.SystemOnlineUpgrade:
                        bIsCustomResetNRebootDev = true;
                        break;
                    default:
                        break;
                }

                // The selected grid performs the actual work and fills nResult and sNotification.
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.BackupAndRestore:
                        this.BackupNRestoreGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.SystemUpgrade:
                        this.SystemUpgradeGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.PatchInstall:
                        this.PatchInstallGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.FactoryReset:
                        this.FactoryResetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.RebootDevice:
                        this.RebootDeviceGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.SystemOnlineUpgrade:
                        this.SystemOnlineUpgradeGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    default:
                        break;
                }
                if (bIsCustomResetNRebootDev)
                {
                    // When no device flags are returned, the null-conditional call skips the reset
                    // interval.
                    DevFlagsFromVMS objDevFlagsFromVMS = null;
                    this._objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                    objDevFlagsFromVMS?.SetNextLoginIntervalAtReset();//跳过自动重连 还有 该方法不会进设备列表 还有IsSetting并不会提示 但它会停止设备刷新 
                }

                if (bIsCustomResetNRebootDev)
                {
                    // The result of the post-upgrade job is kept only when the grid reported
                    // success. For example, nResult 0 with run 5 gives 5, while nResult 3 stays 3,
                    // so the earlier error is not overwritten.
                    if (nSetupMenuName == DeviceSetupMenu.SystemOnlineUpgrade)
                    {
                        var run = DeviceSetupModule.PostJobAfterUpgradCmd(this._objDevParams);
                        if (nResult == 0)
                        {
                            nResult = run;//升级成功时才报 后面会报错
                        }
                    }

                    // If the device does not reconnect, the whole setup window is closed. If it
                    // does, device information is reloaded, and the patch page refreshes its
                    // firmware display.
                    if (!DeviceInfoManager.WaitDeviceReconnected(true, nWaitRebootSec1, _objDevParams._sDevUniqueKey, ref nResult, ref sNotification, ref _objDevParams._objDeviceInfo._objBaseInfos, 10))
                    {
                        DevSetupWindow.CloseSetupWindow();
                    }
                    else
                    {
                        DeviceInfoManager.GetDeviceInfos(this._objDevParams._sDevUniqueKey, true, false, false);

                        if (nSetupMenuName == DeviceSetupMenu.PatchInstall)
                        {
                            PatchInstallGrid.RefreshPatchedFirmwareUI();
                        }
                    }

                    // Runs whether or not the reconnect succeeded.
                    if (this._objDevSetupParams._nOperateType == SetupOperateType.UpdateFirmware)
                    {
                        this.SystemUpgradeGrid.RefreshUpgradeNoticeUI();
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }

            // A separate try block ensures the mask removal and notification still run if the work
            // above threw.
            try
            {
                // Removes the mask set in HandleTaskManagePatcher, using the save flag and the
                // final result.
                IPCSetupContentView.RemoveWaitAWhileMask(this._objDevSetupParams._bIsSaveConfigs, nResult, 0);

                if (sNotification.Length > 0 || nResult != 0)
                {
                    // Invoke runs the notification synchronously on the UI thread. Notification
                    // text takes precedence, so only one message is shown: for example, a
                    // non-empty sNotification with nResult 7 shows only the text.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification, 0);
                        }
                        else if (nResult != 0)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify((int)VMSTaskType.SetupTask, nResult, 0);
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
            return nResult;
        }

        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu)
        {
            try
            {
                // Nothing is queued and no mask is shown when the parameters are missing or the
                // setup window has quit.
                if (_objDevSetupParams == null || SetupWindowHelperEx.CheckIfSetupQuited()) return;

                // The menu is stored before queuing, so the shared parameters name the page that
                // the task works on.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;

                // The mask is shown before the task is pushed and is removed at the end of
                // HandleSettings.
                IPCSetupContentView.SetWaitAWhileMask(true, true, 0);

                // The menu value, cast to Int32, is passed with HandleSettings. HandleSettings
                // receives a cancellation token and the menu.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((Int32)nDeviceSetupMenu, HandleSettings);


            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }



    }
}

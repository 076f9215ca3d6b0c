/*
 * A WPF user control hosts six basic-settings child grids: camera name, device time, user
 * accounts, status light, voice prompt and audio acquisition. It routes loading and saving to the
 * grid for whichever page the setup module reports as current. Static entry points reach the most
 * recently constructed instance through a static field. A refresh sets the button flags,
 * initializes the page's grid and queues HandleSettings; a save first has the grid read its UI
 * values and then queues the same task with the save flag set. The queued HandleSettings applies
 * the grid's setting, reports a message or SDK error on the UI thread, and removes the wait mask.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.TaskDispatcher;
using EvraVia.Views.DeviceSetup.IPCSetupViews.BasicChildViews;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    public partial class BasicSettings : UserControl
    {
        #region LoadOldDataType
        /// <summary>
        /// 加载设备数据的标志(由设置模块绑定), 变化时按 HandleDeviceInfos 的规则刷新当前页
        /// </summary>
        public static readonly DependencyProperty LoadOldDataTypeProperty = DependencyProperty.Register(
            nameof(LoadOldDataType), typeof(bool), typeof(BasicSettings), new PropertyMetadata(false, HandleLoadOldDataTypeChg));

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
            // The callback is static, so it casts the sender back to the control, and nothing runs
            // if the sender is not a BasicSettings. Exceptions are handed to ExceptionHelper with
            // false and not rethrown, the same pattern each method of this class follows.
            try
            {
                (objSender as BasicSettings)?.HandleDeviceInfos(objSender, e);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        /// <summary>
        /// Holds the most recently constructed instance; HandleSaveConfigs,
        /// HandleRefreshDeviceInfos and DoTaskManagePatcher act on it and do nothing while it is
        /// null. Constructing another BasicSettings replaces it.
        /// </summary>
        public static BasicSettings _objDeviceSettingsView = null;
        /// <summary>
        /// Both parameter objects are filled by DevSetupWindow in the constructor. The setup params
        /// go to the child grids by ref and carry the flags shared with them: inited view, control
        /// loaded, current menu and the save flag.
        /// </summary>
        private CyvaRia.Defines.SetupViewDevParams _objDevParams;
        private CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams;
        public BasicSettings()
        {
            try
            {
                InitializeComponent();
                // The params are requested before the instance is published below, so static
                // callers never reach a control that has skipped this step.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);
                _objDeviceSettingsView = this;

                DeviceSetupModule objDevSetupMod = null;
                // When no setup module exists, DataContext stays unset and bindings use whatever
                // context is inherited from the parent element.
                if ((objDevSetupMod = DeviceSetupModule.GetDeviceSetupModule()) != null)
                {
                    this.DataContext = objDevSetupMod;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        
        #region define operation function
        /// <summary>
        /// Passes the device params read-only (in) and the setup params by ref, so a child grid can
        /// update or replace the shared object. MasterTimeSettings and DeviceTime share
        /// DeviceTimeGrid.
        /// </summary>
        private void InitView(DeviceSetupMenu nSetupMenu)
        {
            try
            {
                if (_objDevSetupParams == null) { return; }
                // Set before the switch, so a page value with no matching grid still marks the
                // view as inited.
                if (_objDevSetupParams._bIsInitedView != true) { _objDevSetupParams._bIsInitedView = true; }

                switch (nSetupMenu)
                {
                    case DeviceSetupMenu.CameraName:
                        CameraNameGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.MasterTimeSettings:
                    case DeviceSetupMenu.DeviceTime:
                        DeviceTimeGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.UserAccounts:
                        DeviceAccountsGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.StatusLight:
                        StatusLightGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.VoicePrompt:
                        VoicePromptGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.AudioAcquisition:
                        AudioAcquisitionGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        /// <summary>
        /// Only records that the control has loaded; if the setup params are null, the exception
        /// goes to ExceptionHelper.
        /// </summary>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region class local function
        /// <summary>
        /// Asks the module for the current page within the BasicSetting to BasicSetting_End range.
        /// The out value stays None when the page lies outside this control's range or the call
        /// throws. Callers here ignore the bool and test the out value.
        /// </summary>
        static private bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;
            try
            {
                DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.BasicSetting, DeviceSetupMenu.BasicSetting_End, out nShowPage);
                if (nShowPage != DeviceSetupMenu.None)
                {
                    return true;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return false;
        }

        static public void HandleSaveConfigs()
        {
            try
            {
                if (_objDeviceSettingsView == null) { return; }
                _objDeviceSettingsView.DoSaveConfigs();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public void DoSaveConfigs()
        {
            try
            {
                DeviceSetupMenu nCurDevSetupMenu;
                IsSelfSetupMenu(out nCurDevSetupMenu);
                // Saving does nothing unless the current page belongs to this control.
                if (nCurDevSetupMenu == DeviceSetupMenu.None) { return; }

                // Each grid's GetUICfgs reads its UI into the configs; a false result aborts the
                // save, so no mask is shown and no task is queued. An in-range page without a case
                // skips this check and is still queued.
                switch (nCurDevSetupMenu)
                {
                    case DeviceSetupMenu.CameraName:
                        if(CameraNameGrid.GetUICfgs() != true) { return; }
                        break;
                    case DeviceSetupMenu.MasterTimeSettings:
                    case DeviceSetupMenu.DeviceTime:
                        if (DeviceTimeGrid.GetUICfgs() != true) { return; }
                        break;
                    case DeviceSetupMenu.UserAccounts:
                        if (DeviceAccountsGrid.GetUICfgs() != true) { return; }
                        break;
                    case DeviceSetupMenu.StatusLight:
                        if (StatusLightGrid.GetUICfgs() != true) { return; }
                        break;
                    case DeviceSetupMenu.VoicePrompt:
                        if (VoicePromptGrid.GetUICfgs() != true) { return; }
                        break;
                    case DeviceSetupMenu.AudioAcquisition:
                        if (AudioAcquisitionGrid.GetUICfgs() != true) { return; }
                        break;
                    default:
                        break;
                }
                // The true flag ends up in _bIsSaveConfigs, which HandleSettings later passes to
                // RemoveWaitAWhileMask.
                HandleTaskManagePatcher(nCurDevSetupMenu, true);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        /// <summary>
        /// Runs as the queued task for a page and returns the result code the grid leaves in
        /// nResult, 0 when it reports no error. It returns 1 at once if the setup params are
        /// missing.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";
            try
            {
                if (_objDevSetupParams == null) { return 1; }
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.CameraName:
                        CameraNameGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.MasterTimeSettings:
                    case DeviceSetupMenu.DeviceTime:
                        DeviceTimeGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.UserAccounts:
                        DeviceAccountsGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.StatusLight:
                        StatusLightGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.VoicePrompt:
                        VoicePromptGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.AudioAcquisition:
                        AudioAcquisitionGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    default:
                        break;
                }
                // The message text takes precedence. For example, a grid that sets nResult to a
                // nonzero code and leaves sNotification empty gets the SDK error translated; if it
                // sets both, only the text is shown. Dispatcher.Invoke blocks this task until the
                // UI thread has posted the notification.
                if(sNotification.Length > 0 || nResult != 0)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                        }
                        else if (nResult != 0)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify((int)VMSTaskType.SetupTask, nResult);
                        }
                    });
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            // remove mask tip
            try
            {
                // This sits in its own try, so it still runs after an exception above, using
                // whatever nResult had been set together with the save flag recorded by
                // HandleTaskManagePatcher.
                IPCSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams._bIsSaveConfigs, nResult);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return nResult;
        }
        #endregion

        #region refresh device info function
        static public void HandleRefreshDeviceInfos()
        {
            try
            {
                if (_objDeviceSettingsView == null) { return; }
                // Loads data for the current page on request from outside, bypassing the
                // permission check made in HandleDeviceInfos.
                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule objDevSetupMod = null;
                if ((objDevSetupMod = DeviceSetupModule.GetDeviceSetupModule()) == null) { return; }
                // The close button flag is set before the page check, so it is set even when the
                // page belongs to another control.
                objDevSetupMod._IsShowCloseBtn = true;

                DeviceSetupMenu nCurDevSetupMenu;  
                IsSelfSetupMenu(out nCurDevSetupMenu);
                if (nCurDevSetupMenu == DeviceSetupMenu.None) { return; }
                // The save button is hidden only on the UserAccounts page and shown for every
                // other page in this control's range.
                if (nCurDevSetupMenu == DeviceSetupMenu.UserAccounts)
                {
                    objDevSetupMod._IsShowSaveBtn = false;
                }
                else
                {
                    objDevSetupMod._IsShowSaveBtn = true;
                }
                
                // The grid is initialized before the load task is queued. bIsSave defaults to
                // false here, marking the task as a read rather than a save.
                InitView(nCurDevSetupMenu);
                _ = HandleTaskManagePatcher(nCurDevSetupMenu);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sNotification = "";
                // The module decides from the sender, the change args and the params whether
                // loading may proceed, and may update the setup params by ref; when it refuses,
                // nothing is refreshed.
                if (DeviceSetupModule.IsPermitToGetDevInfos(ref sNotification, ref _objDevSetupParams, in _objDevParams, in sender, in e) != true) { return; }
                
                RefreshDeviceInfosSync();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region set device config function
        /// <summary>
        /// Static wrapper that returns false when no instance exists or on an exception, otherwise
        /// whatever the instance call returns.
        /// </summary>
        static public bool DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            bool bResult = false;
            try
            {
                if (_objDeviceSettingsView == null) { return bResult; }
                bResult = _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            
            return bResult;
        }

        /// <summary>
        /// Returns true once the task is queued, not when the setting succeeds.
        /// </summary>
        private bool HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            bool bResult = false;
            try
            {
                if (_objDevSetupParams == null) { return bResult; }
                // The menu and save flag are stored in the shared params before queuing, because
                // HandleSettings reads _bIsSaveConfigs when it removes the mask.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                _objDevSetupParams._bIsSaveConfigs = bIsSave;

                // The mask is shown before the push, so it is already up when the task reaches
                // RemoveWaitAWhileMask.
                IPCSetupContentView.SetWaitAWhileMask(false, true, 0);
                // The menu value, cast to int, travels with HandleSettings, whose parameters
                // (CancellationToken, DeviceSetupMenu) and int result form the task's callback
                // signature.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
                bResult = true;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return bResult;
        }
        #endregion
    }
}

/*
 * Runs the PTZ page of the device setup window: it hosts a pan/tilt grid and a cruise grid and
 * sends load, save and refresh requests to them. The constructor stores itself in a static field,
 * so the static entry points for save, refresh, task queueing, capability checks and preset lookup
 * all act on the newest instance and return early or a default when there is none. Refresh and
 * save both find the current sub-page through the setup module and pass it to
 * HandleTaskManagePatcher. That method records the page in the shared setup params, shows a wait
 * mask and queues HandleSettings, which calls the matching grid, raises notifications and removes
 * the mask.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CyvaRia;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using CyvaRia.Model.Device;
using Newtonsoft.Json.Linq;
using PTZPointInfo = CynoNia.Defines.DeviceDefines.PTZPointInfo;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    /// <summary>
    /// PTZSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class PTZSettingsView : UserControl
    {
        #region LoadOldDataType
        /// <summary>
        /// 加载设备数据的标志(由设置模块绑定), 变化时按 HandleDeviceInfos 的规则刷新当前页
        /// </summary>
        public static readonly DependencyProperty LoadOldDataTypeProperty = DependencyProperty.Register(
            nameof(LoadOldDataType), typeof(bool), typeof(PTZSettingsView), new PropertyMetadata(false, HandleLoadOldDataTypeChg));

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
            // Dependency property callbacks are static, so this passes the change on to the
            // instance; the `as` cast with `?.` skips the call when the sender is not this
            // control.
            try
            {
                (objSender as PTZSettingsView)?.HandleDeviceInfos(objSender, e);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region FIELD
        /// <summary>
        /// Holds the most recently constructed view, and each new construction replaces it. Every
        /// static member below reads it, so they act on whichever page instance was built last.
        /// </summary>
        public static PTZSettingsView _objDeviceSettingsView = null;

        /// <summary>
        /// Both params objects come from the setup window in the constructor and are passed by ref
        /// into the child grids, so the grids and this view share the same state objects.
        /// </summary>
        private SetupViewDevParams _objDevParams = null;
        private SetupViewCommonParams _objDevSetupParams = null;

        /// <summary>
        /// Preset list shared by reference with both grids; GetPresetPointInfosUI refills it in
        /// place from the device response.
        /// </summary>
        private ObservableCollection<PTZPointInfo> _dicPresetPoints = new ObservableCollection<PTZPointInfo>();
        /// <summary>
        /// Guard preset list, rebuilt from the preset list whenever presets are reloaded.
        /// </summary>
        private ObservableCollection<PTZPointInfo> _dicGuardPresetPoints = new ObservableCollection<PTZPointInfo>();
        #endregion

        #region CONSTRUCT
        public PTZSettingsView()
        {
            try
            {
                InitializeComponent();

                // If this call throws, the catch skips the assignment below, and the static field
                // keeps pointing to the earlier instance or stays null.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);

                _objDeviceSettingsView = this;

                var viewModule = DeviceSetupModule.GetDeviceSetupModule();

                if (viewModule != null)
                {
                    // DataContext is left unset when the module lookup returns null.
                    this.DataContext = viewModule;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region VIEW METHODS
        private void InitView(DeviceSetupMenu nSetupMenu)
        {
            try
            {
                if (_objDevSetupParams == null)
                {
                    return;
                }
                // The flag lives in the shared setup params, so presets are reset to defaults only
                // once per params object, and later refreshes keep the presets already loaded.
                if (!_objDevSetupParams._bIsInitedView)
                {
                    _objDevSetupParams._bIsInitedView = true;
                    DeviceHelper.InitPresetToDefault(ref _dicPresetPoints);
                }
                // Both grids get the same preset collection, so the cruise grid sees the presets
                // the pan/tilt grid works with.
                PanTiltSetGrid.InitView(_objDevParams, ref _objDevSetupParams, ref _dicPresetPoints, ref _dicGuardPresetPoints);
                CruiseSetGrid.InitView(_objDevParams, ref _objDevSetupParams, ref _dicPresetPoints);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LiveWndManager.LoseLastFocusLine();

                // Records in the shared params that the control has finished loading.
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Asks the setup module whether the page now shown lies between PTZSetting and
        /// PTZSetting_End. nShowPage stays None when it does not or when the check throws, which is
        /// why callers test nShowPage and ignore the return value.
        /// </summary>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;
            try
            {
                const DeviceSetupMenu minDeviceSetupMenu = DeviceSetupMenu.PTZSetting;
                const DeviceSetupMenu maxDeviceSetupMenu = DeviceSetupMenu.PTZSetting_End;
                DeviceSetupModule.IsSelfSetupMenu(true, minDeviceSetupMenu, maxDeviceSetupMenu, out nShowPage);
                if (nShowPage != DeviceSetupMenu.None)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        public static void HandleSaveConfigs()
        {
            try
            {
                if (_objDeviceSettingsView == null)
                {
                    return;
                }
                _objDeviceSettingsView.DoSaveConfigs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Reads the current page's UI values into the params and then queues a save. When a grid's
        /// GetUICfgs returns false, the method returns before anything is queued.
        /// </summary>
        private void DoSaveConfigs()
        {
            try
            {
                DeviceSetupMenu nSetupMenu;

                IsSelfSetupMenu(out nSetupMenu);
                if (nSetupMenu == DeviceSetupMenu.None)
                {
                    return;
                }
                bool bRet = false;
                // Only the PTZParams and CruiseSet pages collect UI values here; other pages in
                // the PTZ range go straight to the queue.
                switch (nSetupMenu)
                {
                    case DeviceSetupMenu.PTZParams:

                        if (!PanTiltSetGrid.GetUICfgs(_dicPresetPoints))
                        {
                            return;
                        }
                        break;

                    case DeviceSetupMenu.CruiseSet:

                        if (!CruiseSetGrid.GetUICfgs())
                        {
                            return;
                        }
                        break;
                }

                if (!bRet)
                {
                    // Queued with bIsSave true, so HandleSettings passes the save flag to the mask
                    // removal when it finishes.
                    HandleTaskManagePatcher(nSetupMenu, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region INNER METHODS
        /// <summary>
        /// Static entry point for refreshing the PTZ page; it does nothing when no view has been
        /// constructed.
        /// </summary>
        public static void HandleRefreshDeviceInfos()
        {
            try
            {

                if (_objDeviceSettingsView == null)
                {
                    return;
                }
                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        void RefreshDeviceInfosSync()
        {
            try
            {
                var viewModule = DeviceSetupModule.GetDeviceSetupModule();
                if (viewModule == null)
                {
                    return;
                }
                // The close and save buttons are enabled before the page check, so they are shown
                // even when the current page is not a PTZ page.
                viewModule._IsShowCloseBtn = true;
                viewModule._IsShowSaveBtn = true;

                DeviceSetupMenu nSetupMenu;

                IsSelfSetupMenu(out nSetupMenu);
                if (nSetupMenu == DeviceSetupMenu.None)
                {
                    return;
                }
                // The grids are bound to the shared collections and params before the task is
                // queued with bIsSave false.
                InitView(nSetupMenu);

                HandleTaskManagePatcher(nSetupMenu);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sNotification = "";

                // The setup module decides whether device data may be loaded for this change, and
                // it may update the setup params through the ref argument; a refusal ends the
                // refresh.
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sNotification, ref _objDevSetupParams, _objDevParams, sender, e))
                {
                    return;
                }
                RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Queued task body. It returns the result code from the grid call, 0 when nothing failed,
        /// or 1 when the setup params are missing. The early return of 1 also skips the mask
        /// removal at the end. UI work goes through Dispatcher.Invoke because the task dispatcher
        /// runs this method rather than the UI thread.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";

            try
            {
                if (_objDevSetupParams == null)
                {
                    return 1;
                }

                // Menus not listed here leave nResult at 0 and the notification empty, so only the
                // mask removal runs for them.
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.PTZParams:

                        PanTiltSetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;

                    case DeviceSetupMenu.CruiseSet:
                    case DeviceSetupMenu.CruiseGetExtend:
                    case DeviceSetupMenu.CruiseSetExtend:
                    case DeviceSetupMenu.CruiseDelExtend:
                    case DeviceSetupMenu.ResetFocus:

                        CruiseSetGrid.HandleSetting(nSetupMenuName, ref nResult, ref sNotification);
                        break;
                }

                //  增加更改通知窗口信息
                if ((sNotification.Length > 0) || (nResult != 0))
                {
                    // Message text takes precedence over an error code: with sNotification "x" and
                    // nResult 5, only the text is shown and the SDK error is not translated.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PTZTask, sNotification);
                        }
                        else if (nResult != 0)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.PTZTask, nResult);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            try
            {
                // In its own try block, so the wait mask is still removed after a failure in the
                // setting step; it receives the save flag stored by HandleTaskManagePatcher and
                // the final result code.
                IPCSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams._bIsSaveConfigs, nResult);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }
        #endregion

        #region HANDLE METHODS
        /// <summary>
        /// Static wrapper that lets other views queue a PTZ task on the current instance; it does
        /// nothing when no view exists.
        /// </summary>
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false, int nIsNeedNotify = 1)
        {
            try
            {
                if (_objDeviceSettingsView == null)
                {
                    return;
                }

                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave, nIsNeedNotify);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false, int nIsNeedNotify = 1)
        {
            try
            {
                // Nothing is queued once the setup window has been quit or when the params are
                // missing.
                if (_objDevSetupParams == null || SetupWindowHelperEx.CheckIfSetupQuited())
                {
                    return;
                }
                // The menu and the save flag are stored in the shared params before queueing,
                // because HandleSettings reads _bIsSaveConfigs when it removes the mask.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                _objDevSetupParams._bIsSaveConfigs = bIsSave;

                IPCSetupContentView.SetWaitAWhileMask(false, true, 0);

                // The menu's integer value identifies the task, and HandleSettings is passed as
                // the callback to run.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns true only when the device reports the autofocus UI flag, the model is not
        /// excluded by IsModelNoSupportPTZAutoFocus, and the PTZ autofocus ability is set. It
        /// returns false when any of these is missing, when there is no view or device info, or
        /// when an exception occurs.
        /// </summary>
        public static bool IsSupportPTZAutoFocus()
        {
            try
            {
                if (_objDeviceSettingsView == null || _objDeviceSettingsView._objDevParams == null || _objDeviceSettingsView._objDevParams._objDeviceInfo == null)
                {
                    return false;
                }
                DeviceAbilities objDeviceAbilities = new DeviceAbilities();
                _objDeviceSettingsView._objDevParams._objDeviceInfo.GetDeviceAbilities(ref objDeviceAbilities);

                if (!objDeviceAbilities._bSetAutoFocusUIFlag)
                {
                    return false;
                }

                if (_objDeviceSettingsView._objDevParams._objDeviceInfo._objBaseInfos.IsModelNoSupportPTZAutoFocus())
                {
                    return false;
                }

                if (objDeviceAbilities._bAutoFocusPTZFlag)
                {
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
        /// Returns true (loops invalid) when the cruise loop UI flag is absent or the model is
        /// flagged by its base infos. It returns false when there is no view or device info, or
        /// when both checks pass.
        /// </summary>
        public static bool IsModelCruiseLoopsInvalidFlag()
        {
            try
            {
                if (_objDeviceSettingsView == null || _objDeviceSettingsView._objDevParams == null || _objDeviceSettingsView._objDevParams._objDeviceInfo == null)
                {
                    return false;
                }
                DeviceAbilities objDeviceAbilities = new DeviceAbilities();
                _objDeviceSettingsView._objDevParams._objDeviceInfo.GetDeviceAbilities(ref objDeviceAbilities);

                if(!objDeviceAbilities._bSetPTZCruiseLoopUIFlag)
                {
                    return true;
                }

                if (_objDeviceSettingsView._objDevParams._objDeviceInfo._objBaseInfos.IsModelCruiseLoopsInvalidFlag())
                {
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
        /// Unlike the neighbouring checks, this defaults to true when no view or device info exists
        /// and after an exception. It returns false when the device lacks the disable-goto-startup
        /// UI flag or when the model is flagged by IsModelCruiseLoopsInvalidFlag.
        /// </summary>
        public static bool IsShowDisableStartupUI()
        {
            try
            {
                if (_objDeviceSettingsView == null || _objDeviceSettingsView._objDevParams == null || _objDeviceSettingsView._objDevParams._objDeviceInfo == null)
                {
                    return true;
                }
                DeviceAbilities objDeviceAbilities = new DeviceAbilities();
                _objDeviceSettingsView._objDevParams._objDeviceInfo.GetDeviceAbilities(ref objDeviceAbilities);

                if (!objDeviceAbilities._bSetPTZDisableGotoStartupUIFlag)
                {
                    return false;
                }

                if (_objDeviceSettingsView._objDevParams._objDeviceInfo._objBaseInfos.IsModelCruiseLoopsInvalidFlag())
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return true;
        }

        /// <summary>
        /// Defers the guard decision to the device info and returns false when no view or device
        /// info exists.
        /// </summary>
        public static bool IsUsePTZGuardRelated()
        {
            try
            {
                if (_objDeviceSettingsView == null || _objDeviceSettingsView._objDevParams == null || _objDeviceSettingsView._objDevParams._objDeviceInfo == null)
                {
                    return false;
                }

                if (_objDeviceSettingsView._objDevParams._objDeviceInfo.IsUsePTZGuardRelated())
                {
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
        /// Static lookup that leaves both lists null and returns nResult unchanged when no view
        /// exists.
        /// </summary>
        public static int GetPresetPointInfos(ref int nResult, ref string sNotification, out ObservableCollection<PTZPointInfo> dicPresetPoints, out ObservableCollection<PTZPointInfo> dicGuardPresetPoints)
        {
            dicPresetPoints = null;
            dicGuardPresetPoints = null;
            try
            {
                if (_objDeviceSettingsView == null)
                {
                    return nResult;
                }
                _objDeviceSettingsView.GetPresetPointInfosUI(ref nResult, ref sNotification, out dicPresetPoints, out dicGuardPresetPoints);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nResult;
        }


        /// <summary>
        /// The device request runs on the calling thread. The response is then turned into the
        /// bound collections on the UI thread through Dispatcher.Invoke, and the guard list is
        /// copied from the new preset list.
        /// </summary>
        void GetPresetPointInfosUI(ref int nResult, ref string sNotification, out ObservableCollection<PTZPointInfo> dicPresetPoints, out ObservableCollection<PTZPointInfo> dicGuardPresetPoints)
        {
            JArray objRespArray = null;
            dicPresetPoints = null;
            dicGuardPresetPoints = null;
            try
            {
                int _nResult = 0;
                string _sNotification = string.Empty;

                DevSetPTZBusiness.GetPresetPointListInfos("", ref _nResult, ref _sNotification, ref _objDevParams, out objRespArray);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    int nCount = 0;
                    DeviceHelper.InitPTZPointWhithJArray(false, "", ref objRespArray, ref _dicPresetPoints, out nCount);
                    DevSetPTZBusiness.CopyPresetPointListToPTZGuardSource(ref _dicPresetPoints, ref _dicGuardPresetPoints);
                }));

                // Results are copied out only after the synchronous Invoke has finished, so
                // callers get the request's code and message together with the updated lists.
                nResult = _nResult;
                sNotification = _sNotification;

                // 返回处理
                dicPresetPoints = _dicPresetPoints;
                dicGuardPresetPoints = _dicGuardPresetPoints;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

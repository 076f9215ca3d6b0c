/*
 * Shows one video-settings panel for a device (colour, HDR, IR LED, privacy zones, screen display,
 * snapshot, RTMP, video encoding, WDR or NVR switch) and sends loading and saving to whichever
 * page the setup module reports as current. A refresh starts from a change to LoadOldDataType or
 * from HandleRefreshDeviceInfos. It passes a permission check, fills the chosen grid through
 * InitView, and then HandleTaskManagePatcher queues HandleSettings as a background task. A save
 * starts from HandleSaveConfigs, which first validates the page's input and then queues the same
 * task with the save flag set. The menu, the save flag and the load flags are shared through
 * _objDevSetupParams, and the static entry points reach the view through _objDeviceSettingsView.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CynoNia.Model.TaskDispatcher;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    /// <summary>
    /// Logical 设备参数设置模块
    /// </summary>
    public partial class VideoSettingsView : UserControl
    {
        #region LoadOldDataType
        /// <summary>
        /// 加载设备数据的标志(由设置模块绑定), 变化时按 HandleDeviceInfos 的规则刷新当前页
        /// </summary>
        public static readonly DependencyProperty LoadOldDataTypeProperty = DependencyProperty.Register(
            nameof(LoadOldDataType), typeof(bool), typeof(VideoSettingsView), new PropertyMetadata(false, HandleLoadOldDataTypeChg));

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
            // Any exception from the refresh is logged through ExceptionParser rather than leaving
            // the property-change callback.
            try
            {
                (objSender as VideoSettingsView)?.HandleDeviceInfos(objSender, e);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        /// <summary>
        /// Holds the most recently constructed view. HandleSaveConfigs, HandleRefreshDeviceInfos
        /// and DoTaskManagePatcher do nothing while it is null.
        /// </summary>
        public static VideoSettingsView _objDeviceSettingsView;
        /// <summary>
        /// Both parameter objects are filled by DevSetupWindow.GetSetupDevParams in the
        /// constructor. _objDevSetupParams carries the current menu and the save flag from
        /// HandleTaskManagePatcher to the queued task.
        /// </summary>
        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Set in UserControlLoaded and used as the DataContext when the module exists.
        /// </summary>
        DeviceSetupModule _objDeviceSetupModule;
        /// <summary>
        /// 是否显示Norvenix视频编码界面
        /// </summary>
        private bool _bIsShowNorvenixVideoEncodeUI = false;

        public VideoSettingsView()
        {
            // Starts as true so the Norvenix encode grid is used unless UserControlLoaded finds
            // device flags that say otherwise.
            _bIsShowNorvenixVideoEncodeUI = true;
            try
            {
                this.InitializeComponent();
                // The static reference is assigned only after InitializeComponent and this call
                // both succeed. If either throws, it keeps its previous value, which is null for a
                // first view.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);
                _objDeviceSettingsView = this;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="nSetupMenu"></param>
        private void InitView(DeviceSetupMenu nSetupMenu)
        {
            try
            {
                // Without the shared parameters, no grid is loaded.
                if (null == _objDevSetupParams) return;
                // This only sets the flag once and never clears it, so it records that a view was
                // initialised at least once.
                if (!_objDevSetupParams._bIsInitedView)
                {
                    _objDevSetupParams._bIsInitedView = true;
                }
                // Menus not listed here, including MirrorFlip and PowerMode, load nothing.
                // HandleSettings still writes those two through ColorAdjustGrid.
                switch (nSetupMenu)
                {
                    case DeviceSetupMenu.ColorAdjustmentEx:
                    // Both colour-adjustment menus share one grid.
                    case DeviceSetupMenu.ColorAdjustment: ColorAdjustGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.HDR: HDRGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.IRLED: LightCtrlGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.NAASet: NAAGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.PrivacyZone: PrivacyZoneGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.ScreenDisplay: ScreenDisplayGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.SnapShot: SnapShotGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.RTMPSet: RtmpSetGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    // Only one of the two encode grids is loaded, chosen by
                    // _bIsShowNorvenixVideoEncodeUI, and the save path and the task body use the
                    // same flag. If it changed between load and save, the values would be read
                    // from one grid and written by the other.
                    case DeviceSetupMenu.VideoEncode:
                        if (_bIsShowNorvenixVideoEncodeUI)
                            VideoEncodeGrid.InitView(_objDevParams, ref _objDevSetupParams);//Foscam协议相关参数
                        else
                            IVYVideoEncodeGrid.InitView(_objDevParams, ref _objDevSetupParams);//IVY协议相关参数
                        break;
                    case DeviceSetupMenu.WDR: WDRGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    case DeviceSetupMenu.NVRSwitch: NVRSwitchGrid.InitView(_objDevParams, ref _objDevSetupParams); break;
                    default: break;
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When no module is returned, DataContext is left as it was.
                if (null != (_objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()))
                {
                    DataContext = _objDeviceSetupModule;
                }
                // Records in the shared params that the control has been loaded.
                _objDevSetupParams._bIsUserControlLoaded = true;
                DevFlagsFromVMS objFlags = null;
                // objFlags starts as null and is only replaced if GetDevFlagsFromVMS returns flags
                // through the ref.
                _objDevParams.GetDevFlagsFromVMS(ref objFlags);
                if(null != objFlags)
                {
                    // The flag keeps its constructor value of true when no device flags come back,
                    // so the Norvenix encode grid is the fallback.
                    _bIsShowNorvenixVideoEncodeUI = objFlags._nDevSDKType == DevSDKType.SDK_DEV_NORVENIX;
                }
                // Exactly one encode grid is made visible, and it matches the flag that InitView,
                // DoSaveConfigs and HandleSettings use.
                DialogHelper.RefreshUIVisibility(VideoEncodeGrid, _bIsShowNorvenixVideoEncodeUI);
                DialogHelper.RefreshUIVisibility(IVYVideoEncodeGrid, !_bIsShowNorvenixVideoEncodeUI);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        /// <summary>
        /// Asks the module whether the current page lies in the VideoSetting to VideoSetting_End
        /// range. nShowPage gets that page, or None. Returns true only when a page was found;
        /// callers here ignore the result and test nShowPage.
        /// </summary>
        static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;
            try
            {
                DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.VideoSetting, DeviceSetupMenu.VideoSetting_End, out nShowPage);
                if (DeviceSetupMenu.None != nShowPage) return true;
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
            return false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public static void HandleSaveConfigs()
        {
            try
            {
                // Does nothing before any view has been constructed.
                if (null == _objDeviceSettingsView) return;
                _objDeviceSettingsView.DoSaveConfigs();
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        void DoSaveConfigs()
        {
            try
            {
                DeviceSetupMenu nShowPage;
                IsSelfSetupMenu(out nShowPage);
                // Pages outside the video-setting range belong to other views, so nothing is saved
                // here.
                if (DeviceSetupMenu.None == nShowPage)
                    return;
                // Pages with editable input are checked first. If GetUICfgs returns false, the
                // save ends without showing the mask or queuing a task; if it succeeds, goto
                // default queues the save. Pages such as HDR or WDR go straight to default.
                // Example: invalid snapshot input makes SnapShotGrid.GetUICfgs return false, and
                // the method returns.
                switch (nShowPage)
                {
                    case DeviceSetupMenu.SnapShot:
                        {
                            if (!SnapShotGrid.GetUICfgs()) return;
                            goto default;
                        }
                    case DeviceSetupMenu.VideoEncode:
                        {
                            // The grid read here must be the one InitView loaded, so the same flag
                            // chooses it.
                            if (_bIsShowNorvenixVideoEncodeUI)
                            {
                                if (!VideoEncodeGrid.GetUICfgs())
                                    return;
                            }
                            else
                            {
                                if (!IVYVideoEncodeGrid.GetUICfgs())
                                    return;
                            }
                            goto default;
                        }
                    case DeviceSetupMenu.IRLED:
                        {
                            if (!LightCtrlGrid.GetUICfgs()) return;
                            goto default;
                        }
                    case DeviceSetupMenu.NVRSwitch:
                        {
                            if (!NVRSwitchGrid.GetUICfgs()) return;
                            goto default;
                        }
                    case DeviceSetupMenu.RTMPSet:
                        {
                            if (!RtmpSetGrid.GetUICfgs()) return;
                            goto default;
                        }
                    default:
                        {
                            // Passing true stores the save flag in the shared params, so
                            // HandleSettings reports to RemoveWaitAWhileMask that this run was a
                            // save.
                            _objDeviceSettingsView.HandleTaskManagePatcher(nShowPage, true);
                            break;
                        }
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                if (null == _objDeviceSettingsView) return;
                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule objDeviceSetupModule = null;
                // If the module is missing, nothing is refreshed and the buttons are not touched.
                if (null == (objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule())) return;
                // The Save and Close buttons are shown before the page check, so they become
                // visible even when the current page is outside this view's range.
                objDeviceSetupModule._IsShowSaveBtn = true;
                objDeviceSetupModule._IsShowCloseBtn = true;
                DeviceSetupMenu nSetupMenu;
                IsSelfSetupMenu(out nSetupMenu);
                if (DeviceSetupMenu.None == nSetupMenu)
                    return;

                // The grid is filled from the current params before the task is queued. bIsSave
                // keeps its default of false, so the run counts as a load, not a save.
                InitView(nSetupMenu);
                HandleTaskManagePatcher(nSetupMenu);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string sError = string.Empty;
                // IsPermitToGetDevInfos decides from the shared params, the device params and the
                // change event whether to reload. sError may be filled, but it is not used here.
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sError, ref _objDevSetupParams, _objDevParams, sender, e))
                    return;
                RefreshDeviceInfosSync();

            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        #region 任务执行体
        /// <summary>
        /// 处理任务执行体
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="nSetupMenuName"></param>
        /// <returns></returns>
        int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            // 0 means success. A grid's HandleSetting may set a non-zero SDK error code or a
            // message text.
            int nResult = 0;
            string sNotification = string.Empty;
            try
            {
                // Runs as the task queued by HandleTaskManagePatcher, so any work on the UI goes
                // through Dispatcher.Invoke below. The cancellation token is not checked in this
                // method.
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.VideoEncode://视频设置
                        {
                            if (_bIsShowNorvenixVideoEncodeUI)
                            {
                                VideoEncodeGrid.HandleSetting(ref nResult, ref sNotification);
                            }
                            else
                            {
                                IVYVideoEncodeGrid.HandleSetting(ref nResult, ref sNotification);
                            }
                        }
                        break;
                    case DeviceSetupMenu.ScreenDisplay:
                        {
                            ScreenDisplayGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.PrivacyZone:
                        {
                            PrivacyZoneGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.SnapShot:
                        {
                            SnapShotGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.IRLED:
                        {
                            LightCtrlGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.WDR:
                        {
                            WDRGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.HDR:
                        {
                            HDRGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.ColorAdjustmentEx:
                    case DeviceSetupMenu.ColorAdjustment:
                    // MirrorFlip and PowerMode are also written by ColorAdjustGrid, which gets the
                    // menu value so it can tell which setting to apply.
                    case DeviceSetupMenu.MirrorFlip:
                    case DeviceSetupMenu.PowerMode:
                        {
                            ColorAdjustGrid.HandleSetting(nSetupMenuName, ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.NAASet:
                        {
                            NAAGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.NVRSwitch:
                        {
                            NVRSwitchGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    case DeviceSetupMenu.RTMPSet:
                        {
                            RtmpSetGrid.HandleSetting(ref nResult, ref sNotification); break;
                        }
                    default: break;
                }

                // A message text takes priority over an error code. If both are set, only
                // TranslateMsgToNotify runs; for example, text plus nResult -5 shows only the
                // text.
                if (sNotification.Length > 0 || 0 != nResult)
                {
                    // Invoke waits until the notification has been posted on the UI thread before
                    // the task goes on to remove the mask.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                        }
                        else if (0 != nResult)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify((int)VMSTaskType.SetupTask, nResult);
                        }
                    });
                }
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }

            // A separate try removes the mask even when the settings or the notification threw.
            // nResult then holds whatever was set before the exception.
            try
            {
                IPCSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams._bIsSaveConfigs, nResult);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }

            // The result goes back to the task dispatcher that ran this delegate.
            return nResult;
        }

        #endregion

        #region//界面状态切换
        /// <summary>
        /// 切换
        /// </summary>
        /// <param name="nDeviceSetupMenu"></param>
        /// <param name="bIsSave"></param>
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                // Does nothing before any view has been constructed.
                if (null == _objDeviceSettingsView) return;
                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }

        /// <summary>
        /// 切换
        /// </summary>
        /// <param name="nDeviceSetupMenu"></param>
        /// <param name="bIsSave"></param>
        void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                // Once the setup window is quitting, or the params are missing, no mask is shown
                // and no task is queued.
                if (null == _objDevSetupParams || SetupWindowHelperEx.CheckIfSetupQuited())
                    return;
                // The shared params are written before the task is queued, so HandleSettings and
                // RemoveWaitAWhileMask see this menu and save flag.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                _objDevSetupParams._bIsSaveConfigs = bIsSave;
                // The mask shown here is removed by RemoveWaitAWhileMask at the end of
                // HandleSettings.
                IPCSetupContentView.SetWaitAWhileMask(false, true);
                // The menu value, cast to int, is passed along with HandleSettings, which takes a
                // CancellationToken and a DeviceSetupMenu and returns the result code.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
            }
            catch (Exception error)
            {
                ExceptionHelper.ExceptionParser(false, ref error);
            }
        }
        #endregion
    }
}

/*
 * Drives the record-settings page of the device setup window, which hosts four grids: alarm
 * record, cloud service, schedule record and storage management. A refresh comes from a
 * LoadOldDataType change or from the static HandleRefreshDeviceInfos; it finds the current record
 * sub-page, initializes that grid and queues a load task. HandleSaveConfigs first has the grid
 * read its UI values and then queues a save task. All queued work runs through HandleSettings,
 * which calls the grid, shows any message or error code on the UI thread and removes the wait
 * mask. State is shared through the static last-constructed instance and through the
 * SetupViewCommonParams object that each grid receives by ref.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.IPCSetupViews;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    /// <summary>
    /// RecordSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class RecordSettingsView : UserControl
    {
        #region LoadOldDataType
        /// <summary>
        /// 加载设备数据的标志(由设置模块绑定), 变化时按 HandleDeviceInfos 的规则刷新当前页
        /// </summary>
        public static readonly DependencyProperty LoadOldDataTypeProperty = DependencyProperty.Register(
            nameof(LoadOldDataType), typeof(bool), typeof(RecordSettingsView), new PropertyMetadata(false, HandleLoadOldDataTypeChg));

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
            // The callback is static, so the instance comes from objSender; a sender that is not a
            // RecordSettingsView is ignored by the null-conditional call.
            try
            {
                (objSender as RecordSettingsView)?.HandleDeviceInfos(objSender, e);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region Constructor

        public RecordSettingsView()
        {
            try
            {
                InitializeComponent();
                // Fetches the device params and the shared setup params from DevSetupWindow;
                // InitView and HandleTaskManagePatcher return early if the setup params are null,
                // so nothing loads without them.
                DevSetupWindow.GetSetupDevParams(out this._objDevParams, out this._objDevSetupParams);

                // The static entry points (HandleSaveConfigs, HandleRefreshDeviceInfos,
                // DoTaskManagePatcher) act only on this field, so each new instance replaces the
                // one they reach.
                RecordSettingsView._objDeviceSettingsView = this;
                DeviceSetupModule objHandleVM = DeviceSetupModule.GetDeviceSetupModule();
                if (objHandleVM != null)
                {
                    this.DataContext = objHandleVM;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion Constructor

        #region 成员变量

        /// <summary>
        /// Most recently constructed instance; it is null until a constructor has run.
        /// </summary>
        public static RecordSettingsView _objDeviceSettingsView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        #endregion 成员变量

        #region View Handle

        /// <summary>
        /// Marks the shared params as initialized, then hands them to the grid for nSetupMenu; any
        /// other menu value leaves all four grids untouched. Because the setup params go by ref, a
        /// grid may replace the object this view holds.
        /// </summary>
        private void InitView(DeviceSetupMenu nSetupMenu)
        {
            try
            {
                if (this._objDevSetupParams == null)
                {
                    return;
                }
                if (!this._objDevSetupParams._bIsInitedView)
                {
                    this._objDevSetupParams._bIsInitedView = true;
                }

                switch (nSetupMenu)
                {
                    case DeviceSetupMenu.AlarmRecord:
                        this.AlarmRecordGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.DevCloudSrv:
                        this.CloudSrvSetGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.ScheduleRecord:
                        this.ScheduleRecordGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.StorageManage:
                        this.StorageManageGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                }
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
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Asks DeviceSetupModule for the current page within the RecordSetting..RecordSetting_End
        /// bounds; it returns true only when a page other than None comes back, and false after an
        /// exception.
        /// </summary>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;

            try
            {
                DeviceSetupModule.IsSelfSetupMenu(
                true, DeviceSetupMenu.RecordSetting, DeviceSetupMenu.RecordSetting_End, out nShowPage);

                if (nShowPage != DeviceSetupMenu.None)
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

        #region 保存配置文件
        public static void HandleSaveConfigs()
        {
            try
            {
                if (RecordSettingsView._objDeviceSettingsView == null)
                {
                    return;
                }
                _objDeviceSettingsView.DoSaveConfigs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Save path: the grid for the current page must read its UI values (GetUICfgs returns
        /// true) before a save task is queued, and a false result aborts without queueing.
        /// AlarmRecord has no such check and is queued directly, and None stops the save.
        /// </summary>
        private void DoSaveConfigs()
        {
            try
            {
                DeviceSetupMenu nDeviceSetupMenu = DeviceSetupMenu.None;
                IsSelfSetupMenu(out nDeviceSetupMenu);
                if (nDeviceSetupMenu == DeviceSetupMenu.None)
                {
                    return;
                }

                switch (nDeviceSetupMenu)
                {
                    case DeviceSetupMenu.StorageManage:
                        if (!this.StorageManageGrid.GetUICfgs()) { return; }
                        break;
                    case DeviceSetupMenu.ScheduleRecord:
                        if (!this.ScheduleRecordGrid.GetUICfgs()) { return; }
                        break;
                    case DeviceSetupMenu.DevCloudSrv:
                        // The operate type is set to SaveCloudSrv before the UI is read, and it
                        // stays set even when GetUICfgs fails.
                        _objDevSetupParams._nOperateType = SetupOperateType.SaveCloudSrv;
                        if (!this.CloudSrvSetGrid.GetUICfgs()) { return; }
                        break;
                }

                // The true save flag is stored in the shared params and later passed by
                // HandleSettings to RemoveWaitAWhileMask.
                this.HandleTaskManagePatcher(nDeviceSetupMenu, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion 保存配置文件

        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                if (RecordSettingsView._objDeviceSettingsView == null)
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
        /// Shows both the Close and Save buttons, then initializes the grid for the current record
        /// page and queues a load with the save flag false; nothing is queued when the module is
        /// missing or the page is None.
        /// </summary>
        private void RefreshDeviceInfosSync()
        {
            try
            {
                DeviceSetupModule objHandleVM = DeviceSetupModule.GetDeviceSetupModule();
                if (objHandleVM == null)
                {
                    return;
                }
                objHandleVM._IsShowCloseBtn = true;
                objHandleVM._IsShowSaveBtn = true;
                DeviceSetupMenu nDeviceSetupMenu = DeviceSetupMenu.None;
                IsSelfSetupMenu(out nDeviceSetupMenu);
                if (nDeviceSetupMenu == DeviceSetupMenu.None)
                {
                    return;
                }
                InitView(nDeviceSetupMenu);
                HandleTaskManagePatcher(nDeviceSetupMenu);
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
                string sError = "";
                // IsPermitToGetDevInfos receives the change arguments and the shared params and
                // gates the refresh; a false result skips it, and sError is not read here.
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sError, ref this._objDevSetupParams, this._objDevParams, sender, e))
                {
                    return;
                }

                this.RefreshDeviceInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion View Handle

        #region 任务派发
        #region 设置接口线程函数
        /// <summary>
        /// Queued task body handed to ThreadQueueDispatcher. StorageManage and its two extend pages
        /// share StorageManageGrid, which gets the menu value to tell them apart; any other value
        /// leaves nResult 0 and no message, so nothing is shown.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";

            try
            {
                if (this._objDevSetupParams == null)
                {
                    return 1;
                }
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.StorageManage:
                    case DeviceSetupMenu.FormatSDCardExtend:
                    case DeviceSetupMenu.SDCardManageExtend:
                        this.StorageManageGrid.HandleSetting(
                            nSetupMenuName, ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevCloudSrv:
                        this.CloudSrvSetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.AlarmRecord:
                        this.AlarmRecordGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.ScheduleRecord:
                        this.ScheduleRecordGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                }

                // A message takes priority over the result code. With sNotification "" and nResult
                // 5, the SDK error path gets 5; any non-empty message is shown alone.
                // Dispatcher.Invoke runs this on the control's UI thread and waits for it to
                // finish.
                if (sNotification.Length > 0 || nResult != 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification);
                        }
                        else if (nResult != 0)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, nResult);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // A separate try, so the wait mask set by HandleTaskManagePatcher is still removed
            // when the grid call above throws. The mask removal is given the stored save flag and
            // the result code.
            try
            {
                IPCSetupContentView.RemoveWaitAWhileMask(this._objDevSetupParams._bIsSaveConfigs, nResult);
            }
            catch (Exception ex1)
            {
                ExceptionHelper.ExceptionParser(false, ref ex1, true);
            }

            return nResult;
        }
        #endregion

        #region 任务派发 Patcher
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu,
            bool bIsSave = false)
        {
            try
            {
                if (RecordSettingsView._objDeviceSettingsView == null)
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

        /// <summary>
        /// Records the menu and the save flag in the shared params, shows the wait mask, then
        /// queues HandleSettings keyed by the menu's integer value; the mask is removed at the end
        /// of HandleSettings. The whole step is skipped when the setup params are null or the setup
        /// window is quitting.
        /// </summary>
        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu,
            bool bIsSave = false)
        {
            try
            {
                if (_objDevSetupParams == null
                    || SetupWindowHelperEx.CheckIfSetupQuited() //关窗口动作发生，则不再执行了
                    )
                {
                    return;
                }
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;

                _objDevSetupParams._bIsSaveConfigs = bIsSave;
                IPCSetupContentView.SetWaitAWhileMask(false, true, 0);
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion 任务派发 Patcher
        #endregion 任务派发
    }
}

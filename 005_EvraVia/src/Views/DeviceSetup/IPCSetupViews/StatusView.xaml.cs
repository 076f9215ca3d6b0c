/*
 * Drives the status page of the device setup window, which hosts four grids: device information,
 * device status, user access and device logs. HandleRefreshDeviceInfos finds the current page
 * within the StatusSetting range, hides the Save button, initializes that grid and queues
 * HandleSettings. HandleSettings calls the grid, shows any message or error code on the UI thread
 * and removes the wait mask. This class has no save method, and HandleTaskManagePatcher always
 * stores false as the save flag. The static last-constructed instance and the shared
 * SetupViewCommonParams connect the static entry points, the grids and the queued task.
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
    /// StatusView.xaml 的交互逻辑
    /// </summary>
    public partial class StatusView : UserControl
    {
        #region Constructor

        public StatusView()
        {
            try
            {
                InitializeComponent();
                // Device params and shared setup params come from DevSetupWindow; InitView and
                // HandleTaskManagePatcher return early if the setup params are null.
                DevSetupWindow.GetSetupDevParams(out this._objDevParams, out this._objDevSetupParams);

                // The static entry points reach the view only through this field, so each new
                // instance replaces the previous one.
                StatusView._objDeviceSettingsView = this;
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

        public static StatusView _objDeviceSettingsView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        #endregion 成员变量

        #region View Handle

        /// <summary>
        /// Marks the shared params as initialized, then passes them by ref to the grid for the
        /// given page; values other than the four status pages do nothing.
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
                    case DeviceSetupMenu.DevInformation:
                        this.DevInformationGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.DevStatus:
                        this.DevStatusGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.UserAccess:
                        this.UserAccessGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
                        break;
                    case DeviceSetupMenu.IPCLogs:
                        this.DevLogGrid.InitView(this._objDevParams, ref this._objDevSetupParams);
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
                // Loading also resets the log page state on the static DeviceSetupModule instance.
                DeviceSetupModule._objDeviceSetupModule.ResetLogPageInfos();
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
        /// Queued task body that routes the page to its grid; pages outside the four leave nResult
        /// 0 and an empty message, so nothing is notified.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            int nResult = 0;
            string sNotification = "";

            try
            {
                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.DevInformation:
                        this.DevInformationGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevStatus:
                        this.DevStatusGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.IPCLogs:
                        this.DevLogGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.UserAccess:
                        this.UserAccessGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                }

                // A non-empty message is shown instead of the error code. For example, nResult 5
                // with a message shows only the message, while nResult 5 with "" goes to the SDK
                // error path. Invoke runs this on the control's UI thread and waits for it.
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

            // Kept separate so the wait mask is removed even if the grid call threw; it receives
            // the save flag stored when the task was queued and the result code.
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

        #endregion 设置接口线程函数

        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                if (StatusView._objDeviceSettingsView == null)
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
        /// Same check as the record page, but bounded by StatusSetting..StatusSetting_End; it
        /// returns true only when a page other than None comes back.
        /// </summary>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;

            try
            {
                DeviceSetupModule.IsSelfSetupMenu(
                true, DeviceSetupMenu.StatusSetting, DeviceSetupMenu.StatusSetting_End, out nShowPage);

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
        /// <summary>
        /// Hides Save and shows Close, then initializes the grid for the current status page and
        /// queues a load; it returns without queueing when the module is missing or the page is
        /// None.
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
                objHandleVM._IsShowSaveBtn = false;
                objHandleVM._IsShowCloseBtn = true;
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
                // Gates the refresh, given the change arguments and the shared params; a false
                // result skips it, and sError is not read.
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


        #region 任务派发 Patcher

        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu)
        {
            try
            {
                if (StatusView._objDeviceSettingsView == null)
                {
                    return;
                }
                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Stores the page and a false save flag in the shared params before queueing, because
        /// HandleSettings reads the flag back. The wait mask shown here is removed at the end of
        /// HandleSettings. The whole step is skipped when the setup params are null or the window
        /// is quitting.
        /// </summary>
        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu)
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

                _objDevSetupParams._bIsSaveConfigs = false;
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

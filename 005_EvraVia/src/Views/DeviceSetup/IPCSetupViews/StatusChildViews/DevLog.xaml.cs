/*
 * Pages through a camera's system log in a list bound to an observable collection. InitView stores
 * the parameters once and binds the list. HandleSetting asks DevSetBasicBusiness for the page
 * named in _objDevLogs. It copies the returned page counters into the shared DeviceSetupModule,
 * refreshes the previous and next buttons, and replaces the list rows. The previous, next and
 * go-to handlers change the page in the module and in _objDevLogs, then pass the IPCLogs menu
 * entry to StatusView.DoTaskManagePatcher. Because the page number lives in the shared module,
 * that module and this view must be kept in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using IVYAppSkin.Controls;

using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.IPCSetupViews.StatusChildViews;


using CynoNia.Model.Others;

using CynoNia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.StatusChildViews
{
    public partial class DevLog : UserControl
    {
        bool _bIsInitedView;

        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Carries the page number requested and, after a query, the returned rows and page
        /// counters.
        /// </summary>
        IPCLogs _objDevLogs;

        /// <summary>
        /// Bound as the list's ItemsSource, so adding or clearing items updates the list on screen.
        /// </summary>
        readonly ObservableCollection<IPCLogInfos> _dicLogsList;

        public DevLog()
        {
            // Both objects are created before InitializeComponent so they exist even if the XAML
            // load throws.
            _objDevLogs = new IPCLogs();
            _dicLogsList = new ObservableCollection<IPCLogInfos>();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Later calls return early, so the stored parameters and the ItemsSource binding
                // are set only once.
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理设置
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                HandleDeviceLogs(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 获取UI配置用于保存
        /// </summary>
        public bool GetUICfgs()
        {
            // Nothing on this view is saved; this returns true unless Dispatcher.Invoke throws.
            bool bIsOK = false;

            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    bIsOK = true;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// 初始化UI界面
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                DeviceLogs.ItemsSource = _dicLogsList;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理摄像机系统日志
        /// </summary>
        private int HandleDeviceLogs(ref int nResult, ref string sNotification)
        {
            try
            {
                // Queries the page held in _objDevLogs.nCurrentPage; the helper fills in the rows
                // and the page counters in the same object.
                DevSetBasicBusiness.HandleIPCDeviceLogs(ref nResult, ref sNotification, ref _objDevParams, ref _objDevLogs);

                // On failure both counters fall back to 1, so the refresh below disables both page
                // buttons.
                DeviceSetupModule._objDeviceSetupModule._LogTotalPages = (nResult == 0) ? _objDevLogs.nTotalPages : 1;
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage = (nResult == 0) ? _objDevLogs.nCurrentPage : 1;

                // The buttons are refreshed before the failure check, so they match the counters
                // even when the query fails.
                RefreshPreOrNextSearchBtnUI();

                if (nResult != 0)
                {
                    return nResult;
                }

                // An empty or null result leaves the rows from the previous query on screen.
                if (_objDevLogs.listLogs != null && _objDevLogs.listLogs.Count > 0)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // The collection is bound to the list, so it is cleared and refilled only
                        // on the UI thread.
                        _dicLogsList.Clear();

                        foreach (var objLog in _objDevLogs.listLogs)
                        {
                            _dicLogsList.Add(objLog);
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

        /// <summary>
        /// 刷新上一页和下一页搜索按钮界面
        /// </summary>
        private void RefreshPreOrNextSearchBtnUI()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    uint nCurrentPage = DeviceSetupModule._objDeviceSetupModule._LogCurrentPage;
                    uint nTotalPages = DeviceSetupModule._objDeviceSetupModule._LogTotalPages;

                    // Example: page 1 of 3 disables previous and enables next; page 3 of 3 enables
                    // previous and disables next.
                    GotoPrePageBtn.IsEnabled = (nCurrentPage > 1);
                    GotoNextPageBtn.IsEnabled = (nCurrentPage < nTotalPages);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理上一页
        /// </summary>
        private void HandleShowPrePageLog(object sender, RoutedEventArgs e)
        {
            try
            {
                // The page values are unsigned, and the previous button is enabled only above page
                // 1, so this step is not reached from page 1 through the button.
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage -= 1;
                // Both copies must agree: the module value drives the buttons, and _objDevLogs
                // supplies the page for the next query.
                _objDevLogs.nCurrentPage = DeviceSetupModule._objDeviceSetupModule._LogCurrentPage;

                StatusView.DoTaskManagePatcher(DeviceSetupMenu.IPCLogs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理下一页
        /// </summary>
        private void HandleShowNextPageLog(object sender, RoutedEventArgs e)
        {
            try
            {
                // The next button is enabled only while the current page is below the total.
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage += 1;
                _objDevLogs.nCurrentPage = DeviceSetupModule._objDeviceSetupModule._LogCurrentPage;

                StatusView.DoTaskManagePatcher(DeviceSetupMenu.IPCLogs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理跳转到指定页
        /// </summary>
        private void HandleGoToPageLog(object sender, RoutedEventArgs e)
        {
            try
            {
                // Input that fails the number check makes the method return with the current page
                // unchanged.
                if (!NumberValidationRule.CheckNumberRegex(GoToPageNumber.Text, 4, LanguageDefines._objLogQuery.ToString(), true, 0, 0))
                {
                    return;
                }

                // Convert.ToUInt32 throws on text it cannot parse or that is too large; the catch
                // below logs the error and the page stays as it was.
                uint nCurrentPage = System.Convert.ToUInt32(GoToPageNumber.Text);

                // The entered number is stored as given; the next query and the button refresh
                // work from it.
                DeviceSetupModule._objDeviceSetupModule._LogCurrentPage = nCurrentPage;
                _objDevLogs.nCurrentPage = DeviceSetupModule._objDeviceSetupModule._LogCurrentPage;

                StatusView.DoTaskManagePatcher(DeviceSetupMenu.IPCLogs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

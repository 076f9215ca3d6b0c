/*
 * Code-behind for the main toolbar. Its click handlers switch the shared main module between live
 * and playback toolbar modes and open dialogs and pop-up windows for devices, settings, logs,
 * accounts and version info. Cloud actions first check for live-view cloud access, then pass a
 * goto step to the cloud web helper. The last constructed instance is kept in a static field so
 * CloseCloudMsgView can collapse the cloud message panel from anywhere, and several handlers call
 * it after they act. A disk-space handler limits warnings to one per ten minutes using a
 * per-instance timestamp, and every method catches its own exceptions and passes them to the
 * shared exception parser.
 */
using CyvaRia.Model.FileRelated;
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.CloudMsgModle;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.WebModule;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvraVia.Views.MainWindowSplitDesign
{
    public partial class VMSMainBarView : UserControl
    {
        /// <summary>
        /// Refers to the most recently constructed instance whose InitializeComponent succeeded.
        /// While it is null, CloseCloudMsgView returns without doing anything.
        /// </summary>
        private static VMSMainBarView _objVMSMainBarView = null;
        /// <summary>
        /// Earliest time the next "no disk space" notice may show.
        /// </summary>
        private DateTime _objNextNoticeDriveSpaceTime;

        public VMSMainBarView()
        {
            // Starts one day in the past so the first low-space report passes the throttle check
            // at once.
            _objNextNoticeDriveSpaceTime = DateTime.Now.AddDays(-1);

            try
            {
                InitializeComponent();
                // Assigned only after InitializeComponent succeeds, so a failed load leaves the
                // static reference unchanged.
                _objVMSMainBarView = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleUserControlLoad(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule pMainModule = null;
                // The main module becomes the DataContext only when it can proceed; otherwise the
                // existing DataContext is left as it is.
                if (MainWindowModule.CheckMainModuleCanProceed(out pMainModule))
                {
                    this.DataContext = pMainModule;
                }

                // The cloud button is updated with false visibility flags when either cloud login
                // for live view is not allowed or the publish flag turns cloud UI off.
                if (!CloudBusinessModule.IsCanShowCloudServiceLoginEntrance(CloudUsageType.LiveView)
                || !IVYPublishDefines._bIsShowCloudUI)
                {
                    DialogHelper.RefreshUIVisibility(CloudViewBtn, false, false, 0.4);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HideExpandBar(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.ShowExpandBar();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleAddDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collapses the cloud message panel before the modal dialog blocks this handler
                // until it closes.
                CloseCloudMsgView();

                Views.AddDevice.AddDeviceWindow objDlg = new Views.AddDevice.AddDeviceWindow();
                objDlg.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleGotoMyCoupon(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without live-view cloud access, this opens the cloud login and stops; the coupon
                // page is not reached on this click.
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.LiveView))
                {
                    MainWindowModule.SwitchCloudLogin(Window.GetWindow(this));
                    return;
                }

                // The goto step selects the coupon page, and the parameter goes by ref to the
                // cloud helper.
                Model.VMSHelper.IVYWebGotoParamEx objWebGotoParamEx = new Model.VMSHelper.IVYWebGotoParamEx();
                objWebGotoParamEx._nGotoStep = IVYWebGotoStep.GotoCoupon;
                Model.VMSHelper.VMSCloudHelper.HandleCloudWebBusiness(ref objWebGotoParamEx);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandlePreference(object sender, RoutedEventArgs e)
        {
            try
            {
                Views.SystemSetup.SystemSetupWindow.ShowPopUpWindow();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleToolBarLive(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule pMainModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out pMainModule))
                {
                    return;
                }

                // Leaving the playback bar stops its playback; a refused confirmation stays there.
                if (!PlaybackUICtrlModule.HandleLeavePbWnd(false))
                {
                    // Leaving playback was refused, so playback mode is set again and the method
                    // returns before the cloud panel is touched.
                    pMainModule._ToolBarType = ToolBarType.PlaybackBar;
                    return;
                }

                // A repeat click on the already active live button would leave it unchecked, so it
                // is forced back to checked before the mode is assigned again.
                if (pMainModule._ToolBarType == ToolBarType.LiveBar)
                {
                    LiveViewBtn.IsChecked = true;
                }
                pMainModule._ToolBarType = ToolBarType.LiveBar;

                CloseCloudMsgView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleToolBarPlayBack(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule pMainModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out pMainModule))
                {
                    return;
                }

                // Same repeat-click guard as the live button. Unlike the live handler, switching
                // to playback does not ask the playback window for leave confirmation.
                if (pMainModule._ToolBarType == ToolBarType.PlaybackBar)
                {
                    RecordViewBtn.IsChecked = true;
                }
                pMainModule._ToolBarType = ToolBarType.PlaybackBar;

                CloseCloudMsgView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandlePersonalAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                Views.UserLogin.UserAccountManage.UserAccountWindow.ShowPopUpWindow();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleLogoutAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule.SwitchUserAccount(true, false, Window.GetWindow(this), false, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void AdminMoreHandlerClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule pMainModule = null;
                if (MainWindowModule.CheckMainModuleCanProceed(out pMainModule))
                {
                    // A context menu does not take its DataContext from the button, so the main
                    // module is assigned before opening. This only happens if the module check
                    // passes.
                    AdminMoreHandler.ContextMenu.DataContext = pMainModule;
                }

                // The menu opens even when the module check fails, keeping whatever DataContext it
                // already had.
                AdminMoreHandler.ContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void OthersMoreHandlerClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule pMainModule = null;
                if (MainWindowModule.CheckMainModuleCanProceed(out pMainModule))
                {
                    OthersMoreHandler.ContextMenu.DataContext = pMainModule;
                }

                // Unlike the admin menu, opening this menu also collapses the cloud message panel.
                OthersMoreHandler.ContextMenu.IsOpen = true;

                CloseCloudMsgView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleNoticeRecordDriveSpace(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                MainWindowModule pMainModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out pMainModule))
                {
                    return;
                }

                // Acts only while the module reports no free space. Each path below clears the
                // flag, so a later report can set it again.
                if (!pMainModule._IsRecordDiskNoFreeSpace)
                {
                    return;
                }

                // Throttles the notice to one per 10 minutes. Events inside the window are dropped
                // and the flag is cleared.
                if (_objNextNoticeDriveSpaceTime.CompareTo(DateTime.Now) > 0)
                {
                    pMainModule._IsRecordDiskNoFreeSpace = false;
                    return;
                }

                // Example: a notice shown at 12:00 sets the next allowed time to 12:10. A report
                // at 12:05 is then dropped, and one at 12:11 shows again.
                _objNextNoticeDriveSpaceTime = DateTime.Now.AddMinutes(10);

                // The notice text is built from the configured record path and sent as a
                // default-task notification.
                string sVRecordPath = CyvaRia.Model.FileRelated.VMSFileHelper.GetPathNoFreeSpaceNotice(LocalConfigHelper._RecordPath);
                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sVRecordPath, 0);
                pMainModule._IsRecordDiskNoFreeSpace = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleQueryLog(object sender, RoutedEventArgs e)
        {
            try
            {
                Views.SystemLogs.SystemLogsWindow objDlg = new Views.SystemLogs.SystemLogsWindow();
                objDlg.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HideAboutVMS(object sender, RoutedEventArgs e)
        {
            try
            {
                Views.DIYViews.VersionWnd.PopupVMSVersionWnd();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Static entry point so other code can collapse the panel. It acts on the latest
        /// constructed main bar.
        /// </summary>
        public static void CloseCloudMsgView()
        {
            try
            {
                if (_objVMSMainBarView == null)
                {
                    return;
                }

                _objVMSMainBarView.HandleShowCloudMsg(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Shared by the close path and the button click. When bIsClose is true or the button is
        /// explicitly unchecked, the panel collapses. Otherwise it expands, including when
        /// IsChecked is null.
        /// </summary>
        private void HandleShowCloudMsg(bool bIsClose = false)
        {
            try
            {
                if (bIsClose || (CloudMsgViewBtn.IsChecked == false))
                {
                    CloudMsgUIModule.SetCloudMsgExpandUI(false);
                    return;
                }

                // The panel is expanded first, and then the messages are shown in it.
                CloudMsgUIModule.SetCloudMsgExpandUI(true);
                Views.CloudMsg.IVYCloudMsgView.ShowCloudMsg();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleShowCloudMsg(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing false lets the button's checked state decide whether the panel opens or
                // closes.
                HandleShowCloudMsg(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleToolBarCloud(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the cloud portal or login first, then collapses the message panel.
                HandlePopupCloudIntroduce();

                CloseCloudMsgView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandlePopupCloudIntroduce(bool bIsCallAfterSwitchAccount = false)
        {
            try
            {
                // Traces: a default call without access shows the login prompt; a call with
                // bIsCallAfterSwitchAccount true and no access returns silently; with access,
                // either call opens the portal.
                bool bIsCanAccess = CloudBusinessModule.IsCanAccess(CloudUsageType.LiveView);
                if (!bIsCallAfterSwitchAccount && (!bIsCanAccess))
                {
                    MainWindowModule.SwitchCloudLogin(Window.GetWindow(this));
                    return;
                }

                if (!bIsCanAccess)
                {
                    return;
                }

                Model.VMSHelper.IVYWebGotoParamEx objWebGotoParamEx = new Model.VMSHelper.IVYWebGotoParamEx();
                objWebGotoParamEx._nGotoStep = IVYWebGotoStep.WGT_Portal;
                Model.VMSHelper.VMSCloudHelper.HandleCloudWebBusiness(ref objWebGotoParamEx);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Pressing any button other than the cloud message button leaves the flag true, so the
        /// finally block collapses an open panel. A press on that button skips this and leaves the
        /// outcome to its click handler.
        /// </summary>
        private void HandleLButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool bIsExecuteDefaultFinally = true;
            try
            {
                if (!(sender is Button))
                {
                    return;
                }

                // Matches the button by its Name, not by reference.
                if ((sender as Button).Name != CloudMsgViewBtn.Name)
                {
                    return;
                }

                // Reached only for the cloud message button. An exception before this line keeps
                // the default close path.
                bIsExecuteDefaultFinally = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Its own try keeps an error while closing from escaping the finally block.
                try
                {
                    if (bIsExecuteDefaultFinally)
                    {
                        if (CloudMsgViewBtn.IsChecked == true)
                        {
                            CloseCloudMsgView();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
    }
}

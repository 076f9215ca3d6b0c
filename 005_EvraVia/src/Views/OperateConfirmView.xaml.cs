/*
 * Shows a centred popup for one notification and carries out the action tied to its task type when
 * the user confirms. The constructor stores the type, device key and view key, fills a private
 * NotifyData through CopyDatas and binds the caller's object as DataContext. On load the window
 * fills its text, plays the alarm sound, slides in horizontally and, if asked to auto-vanish,
 * starts a worker that closes it after ten seconds. The close button, the OK handler and the
 * auto-close worker all close through HandleCloseView, which slides the window out and closes it
 * when the animation completes. For some task types, the OK and Closed handlers shut down the
 * whole application.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using IVYAppSkin.Controls.WndStyle;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Model;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;

namespace EvraVia.Views
{
    /// <summary>
    /// OperateConfirmView.xaml 的交互逻辑
    /// </summary>
    ///
    #region OperateConfirmView
    public partial class OperateConfirmView : IVYSimpleWindow
    {
        #region Member Variable Definition

        /// <summary>
        /// Set to true only by HandleOkBtn, just before the confirmed action runs; it stays false
        /// when the window is closed by the close button or by auto-vanish.
        /// </summary>
        public bool _bIsUserClickConfirm;
        private readonly bool _bIsAutoVanish;

        private readonly VMSTaskType _nDevTaskOperateType;

        /// <summary>
        /// Unique key of Device
        /// 设备唯一标识
        /// </summary>
        /// <remarks>
        /// For mac and UID delete
        /// 为了处理mac和UID 设备删除
        /// </remarks>
        private readonly string _sDevUniqueKey;

        /// <summary>
        /// Created on the first confirmed delete; each confirm adds one key, and each queued
        /// HandleDeleteDeviceSync call takes out at most one.
        /// </summary>
        private ConcurrentQueue<string> _queueDevUniqueKeyForDelete;

        /// <summary>
        /// Key of this window in OperateConfirmViewModule (NotifyData.ViewUniqueID).
        /// </summary>
        public readonly string _sViewUniqueID;

        /// <summary>
        /// Copy of what the window shows and does.
        /// </summary>
        private readonly NotifyData _objNotifyData;

        #endregion

        #region Construction Function

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="objNotifyData"></param>
        /// <param name="bIsAutoVanish"></param>
        public OperateConfirmView(ref NotifyData objNotifyData,bool bIsAutoVanish)
        {
            // These fields are set before the try block, so they have a value even if
            // InitializeComponent or the style setup throws.
            _sViewUniqueID = string.Empty;
            _objNotifyData = new NotifyData();
            try
            {
                InitializeComponent();

                // The two branches differ only in the third argument to SetWndPopupStyle, chosen
                // by whether the type is UpgradeForce.
                if (objNotifyData.OperateType == VMSTaskType.UpgradeForce)
                {
                    //强制升级,不许Close等操作 ET-23519
                    DialogHelperEx.SetWndPopupStyle(this, false, true, true, null, true);
                }
                else
                {
                    DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
                }
                _bIsAutoVanish = bIsAutoVanish;
                _nDevTaskOperateType = objNotifyData.OperateType;
                _sDevUniqueKey = objNotifyData.DevUniqueID;
                _sViewUniqueID = objNotifyData.ViewUniqueID;
                // The OK and Closed handlers read _objNotifyData, while both load handlers and the
                // bindings use the caller's object through DataContext.
                _objNotifyData.CopyDatas(ref objNotifyData);
                DataContext = objNotifyData;
                Loaded += ConfirmWindow_Loaded;
                Closed += ConfirmWindow_Closed;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "Init:", objNotifyData.OperateType, objNotifyData.ProcStartCmd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Operate Handle


        private void ConfirmWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                NotifyData? objData = DataContext as NotifyData;

                if (objData != null)
                {
                    CenterNotifyContent.Text = objData.Content;
                    NotifyTitle.Text = objData.Title;
                }

                OperateConfirmView? sourceWnd = sender as OperateConfirmView;

                if (sourceWnd == null)
                {
                    return;
                }
                sourceWnd.UpdateLayout();
                // The alarm sound is chosen from the notification's task type.
                SystemHelper.PlayVMSAlarmSound(true, objData.OperateType);

                // Left slides from half the work area's right edge to the centred position; with
                // Right = 1920 and ActualWidth = 400 it goes from 960 to 760 in 100 ms. Top uses
                // Height, so with a work area 1040 high and Height 200, Top is 420.
                double dScreenWidth = SystemParameters.WorkArea.Right; //【获取屏幕的工作区域的右方坐标】
                double dScreenHeight = SystemParameters.WorkArea.Height;

                sourceWnd.Top = dScreenHeight / 2 - sourceWnd.Height / 2;

                DoubleAnimation daIn = new DoubleAnimation
                {
                    Duration = new Duration(TimeSpan.FromMilliseconds(100)),
                    From = (dScreenWidth / 2),
                    To = (dScreenWidth / 2) - (sourceWnd.ActualWidth / 2),
                };
                sourceWnd.BeginAnimation(LeftProperty, daIn);


                // Auto-close runs only when the constructor got bIsAutoVanish = true.
                if (!_bIsAutoVanish)
                {
                    return;
                }

                // Runs on the thread pool, so the ten-second sleep in StartAutoClose does not
                // block the UI thread.
                Task.Factory.StartNew(() =>
                {
                    this.StartAutoClose();
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void StartAutoClose()
        {
            try
            {
                // If the main module cannot proceed, the window is left open until the user closes
                // it.
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule? _windowsModule) || _windowsModule == null)
                {
                    return;
                }
                Thread.Sleep(TimeSpan.FromSeconds(10));
                // The checks after the wait skip closing when the app is quitting (_IsQuitVMS set
                // by the OK or Closed handler) or when the dispatcher is shutting down, so the
                // close is not sent to a dispatcher that is going away.
                if (_windowsModule._IsQuitVMS)
                {
                    return;
                }
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                {
                    return;
                }
                this.HandleCloseView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        private void HandleCloseView()
        {
            // Starts true so the finally block closes the window at once if Dispatcher.Invoke
            // throws; it becomes false only after the slide-out has started, and the close is then
            // left to the animation's Completed event.
            bool bCloseConfirmWnd = true;
            try
            {
                // Reached from the UI thread (close button, OK) and from the auto-close worker;
                // Invoke runs the animation setup on the UI thread in both cases.
                Dispatcher.Invoke(() =>
                {
                    double dScreenWidth = SystemParameters.WorkArea.Right; //【获取屏幕的工作区域的右方坐标】
                    DoubleAnimation daOut = new DoubleAnimation
                    {
                        Duration = new Duration(TimeSpan.FromMilliseconds(300)),
                    };
                    daOut.Completed += new EventHandler(CloseConfirmWnd);
                    // Mirrors the slide-in: with Right = 1920 and ActualWidth = 400, Left moves
                    // from 760 back to 960 over 300 ms, and then CloseConfirmWnd(sender, e) closes
                    // the window.
                    daOut.From = (dScreenWidth / 2) - (ActualWidth / 2);
                    daOut.To = (dScreenWidth / 2);
                    this.BeginAnimation(LeftProperty, daOut);
                });
                bCloseConfirmWnd = false;
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    if (bCloseConfirmWnd)
                    {
                        this.CloseConfirmWnd();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        // 可能有外部控制线程。
        private void CloseConfirmWnd()
        {
            try
            {
                // Called from the animation's Completed handler and from the finally block of
                // HandleCloseView.
                Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void CloseConfirmWnd(object? sender, EventArgs e)
        {
            try
            {
                // This overload matches EventHandler so it can be attached to
                // DoubleAnimation.Completed.
                this.CloseConfirmWnd();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes through the same slide-out as OK and auto-close, but runs no action and
                // leaves _bIsUserClickConfirm false.
                this.HandleCloseView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void ConfirmWindow_Closed(object? sender, EventArgs e)
        {
            try
            {
                // Runs however the window was closed. For these two types, closing quits the
                // application, and _IsQuitVMS is set first so a waiting auto-close worker returns
                // without closing. For example, confirming Notify_Uprade_To_Previous_Available
                // starts the installer in HandleOkBtn, the window slides out and closes, and then
                // this handler calls Shutdown.
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule? _windowsModule))
                {
                    return;
                }
                switch (_objNotifyData.OperateType)
                {
                    case VMSTaskType.WarnningKillTaskSelfForModuleStack://已知大型异常，退出
                    case VMSTaskType.Notify_Uprade_To_Previous_Available:
                        _windowsModule._IsQuitVMS = true;
                        Application.Current.Shutdown();
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        // 外部线程，不允许卡界面
        private void HandleDeleteDeviceSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            // The out value is set to false here and never changed, so callers always get false.
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                // Returns quietly when no key has been queued or the queue is empty; one call
                // removes one key.
                if (_queueDevUniqueKeyForDelete == null || !_queueDevUniqueKeyForDelete.TryDequeue(out string sDevUniqueKeyForDelete))
                {
                    return;
                }
                // Empty keys are dropped without a delete call.
                if (StringHelper.IsEmpty(ref sDevUniqueKeyForDelete))
                {
                    return;
                }
                // Runs on the ThreadQueueDispatcher's thread, not the UI thread, as the comment
                // above the method asks.
                DeviceInfosModule.HandleDeleteDeviceCallBySync(false, sDevUniqueKeyForDelete);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region Confirm Buttons event handle

        // 按钮事件处理
        private void HandleOkBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the main module cannot proceed, nothing is done: the window stays open and
                // the flag stays false.
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule? _windowsModule))
                {
                    return;
                }
                _bIsUserClickConfirm = true;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "Excute:", _objNotifyData.OperateType, _objNotifyData.ProcStartCmd);
                switch (_objNotifyData.OperateType)
                {
                    case VMSTaskType.DevDeleteTask:
                        if (_queueDevUniqueKeyForDelete == null)
                        {
                            _queueDevUniqueKeyForDelete = new ConcurrentQueue<string>();
                        }
                        _queueDevUniqueKeyForDelete.Enqueue(_sDevUniqueKey);
                        // SetDevDeletedFlag runs at once on the click, while the device deletion
                        // itself runs later when the dispatcher calls HandleDeleteDeviceSync.
                        DeviceSetupModule.SetDevDeletedFlag(_sDevUniqueKey);
                        //异步任务队列,不能禁止操作
                        ThreadQueueDispatcher.PushDeleteDeviceTask(7, HandleDeleteDeviceSync);
                        break;
                    case VMSTaskType.WarnningKillTaskSelfForCommomn://已知大型异常，退出
                        // The quit flag is set before Shutdown so other paths that check it, such
                        // as StartAutoClose, stop early.
                        _windowsModule._IsQuitVMS = true;
                        Application.Current.Shutdown();
                        break;
                    case VMSTaskType.NotifyUpdateAvailable://升级，还原
                    case VMSTaskType.Notify_Uprade_To_Previous_Available:
                        // An empty or null command does nothing. Only commands ending in .exe or
                        // .msi, in any case, are started; for example, "Setup.MSI" is started and
                        // "update.bat" is ignored.
                        if (!((_objNotifyData.ProcStartCmd == null) || (_objNotifyData.ProcStartCmd.Length <= 0)))
                        {
                            //如果是文件启动就执行
                            if (_objNotifyData.ProcStartCmd.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ||
                                _objNotifyData.ProcStartCmd.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
                            {
                                Process.Start(_objNotifyData.ProcStartCmd);

                            }
                        }
                        break;
                    case VMSTaskType.PopupA20ExceptionNote:
                        string sNote = LanguageDefines._objLastExceptionNote3.ToString();
                        // Opens a second popup of type OperateA20Exception, so the database step
                        // and the config deletion below happen only after a second confirmation.
                        DialogHelperEx.PopupOperateConfirmWnd(string.Empty, VMSTaskType.OperateA20Exception, sNote, string.Empty, string.Empty, false);
                        break;
                    case VMSTaskType.OperateA20Exception:
                        VMSDbManager.DeleteIfMaxExceptionConfirmed();
                        // The config file is deleted only if it exists.
                        if (File.Exists(VMSPathHelper._sAppConfigName))
                        {
                            File.Delete(VMSPathHelper._sAppConfigName);
                        }
                        break;

                    default:
                        break;
                }
                // Every branch, including default and the Shutdown branch, ends by sliding the
                // window out and closing it.
                this.HandleCloseView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // Sets which buttons show and what they say for each task type; the title and body
                // text are set in ConfirmWindow_Loaded.
                switch (_nDevTaskOperateType)
                {
                    case VMSTaskType.UpgradeForce:
                        TitleStyleGrid.HorizontalAlignment = HorizontalAlignment.Center;
                        // For forced upgrade, the close button and body text are hidden. If
                        // ProcStartCmd is exactly "ForceUpgrade" (case-sensitive), Cancel is
                        // hidden as well, leaving the upgrade button as the only choice.
                        CloseBtnGrid.RefreshUIVisibility(false, false);
                        CenterNotifyContent.RefreshUIVisibility(false, false);
                        SelectOKBtn.Content = LanguageDefines._objUpgrade.ToString();

                        // 如果是vms强制升级隐藏取消按钮
                        if (_objNotifyData.ProcStartCmd.Equals("ForceUpgrade"))
                        {
                            SelectCancelBtn.RefreshUIVisibility(false, false);
                        }
                        break;
                    case VMSTaskType.NotifyDeviceOffline:
                    case VMSTaskType.NotifyDeviceOnline:
                    case VMSTaskType.NotifyStorageFull:
                    case VMSTaskType.WarnningMemoryOverload:
                    case VMSTaskType.WarnningKillTaskSelfForModuleStack:
                    case VMSTaskType.PopupPluginUpdateErr:
                    case VMSTaskType.PopupPluginInstallErr:
                        // These types only inform: OK and Cancel are hidden, so the window goes
                        // away through the close button or auto-vanish. For
                        // WarnningKillTaskSelfForModuleStack, the Closed handler then quits the
                        // app.
                        SelectOKBtn.RefreshUIVisibility(false, false);
                        SelectCancelBtn.RefreshUIVisibility(false, false);
                        break;
                    case VMSTaskType.NotifyUpdateAvailable:
                    case VMSTaskType.Notify_Uprade_To_Previous_Available:
                        // Both the update and restore notifications label OK with the restore
                        // text.
                        SelectOKBtn.Content = LanguageDefines._objRestore.ToString();
                        break;

                    case VMSTaskType.PopupA20ExceptionNote:
                    case VMSTaskType.OperateA20Exception:
                        // Both A20 popups centre the title, hide the body text and label OK with
                        // the restore text.
                        TitleStyleGrid.HorizontalAlignment = HorizontalAlignment.Center;
                        CenterNotifyContent.RefreshUIVisibility(false, false);
                        SelectOKBtn.Content = LanguageDefines._objRestore.ToString();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
    #endregion
}

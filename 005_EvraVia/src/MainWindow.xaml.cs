/*
 * Serves as the application's main WPF window. The constructor allows one instance per user and
 * domain name through a named mutex, then calls MainWindowModule.PopupUserLoginWindow. On Loaded
 * it sizes and places itself from design dimensions, records the four bar lengths, starts a
 * background worker and sets a MainWindowModule as DataContext. Other code reaches the live window
 * through the static _objMainWindow; the static wrappers return early once it is null, and many of
 * the instance methods they call marshal onto a dispatcher. Closing may be cancelled to hide the
 * window instead. Full-screen toggling saves the normal bounds to LocalConfigHelper, collapses the
 * bars to zero and later restores the captured lengths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using IVYAppSkin.Model.WinApi;
using CyvaRia;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using EvraVia.Defines;
using EvraVia.Model.Wins;
using EvraVia.Views;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.Views.DIYViews.DeviceRelated;
using EvraVia.Views.DIYViews.SetupRelated;
using EvraVia.Views.MainWindowSplitDesign;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.CloudMsgModle;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.Model.Database;
using VMSDatabase.Model.Database;

namespace EvraVia
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {   
        #region Public Members
        /// <summary>
        /// Assigned in the constructor right after InitializeComponent and set back to null at the
        /// start of OnClosed; each static wrapper checks it first, so a call made before
        /// construction or after close returns without doing anything.
        /// </summary>
        public static MainWindow _objMainWindow;
        #endregion

        #region Private Consts
        //设计稿的界面宽高
        const double _nMinWidth = 800;
        /// <summary>
        /// MinWidth and MinHeight are set from these minimums when the window loads, so WPF never
        /// lays the window out smaller than 800 by 600.
        /// </summary>
        const double _nMinHeight = 600;
        /// <summary>
        /// The design width and height are inputs to the WindowInfos load-time calculations; the
        /// computed results, not these constants, become the starting Width and Height.
        /// </summary>
        const double _nDesignWidth = 1280;   //屏幕看到的宽
        const double _nDesignHeight = 792;   //屏幕看到的高
        #endregion

        #region Private Members
        /// <summary>
        /// Static like the other drag fields, so the drag state belongs to the type rather than to
        /// one window object; set by SetDragVideoUI and cleared by ResetDragVideoUI.
        /// </summary>
        static bool _bIsDraggingUI = false;
        /// <summary>
        /// Written by HandleSetDragViewUI (only while a window exists), read through
        /// GetDragViewType, and set back to None when the left button is released after preview.
        /// </summary>
        static DragSourceType _nDragSourceType = DragSourceType.None;
        /// <summary>
        /// Created with initial ownership in CheckSingletonApplication and disposed in OnClosed.
        /// When the name already exists, this field instead holds the handle that TryOpenExisting
        /// opened.
        /// </summary>
        private static Mutex _mutexGlobalApplication;
        /// <summary>
        /// Set by CloseMainWindow just before Close so that HandleMainWindowClosing shows the
        /// quit-or-hide dialog even when a quit mode is remembered; the closing handler clears it
        /// as soon as it is consumed.
        /// </summary>
        private bool _bIsCallCloseAtMainWndCmd = false;
        /// <summary>
        /// Built lazily on the first drag from an image file and then reused for later drags.
        /// </summary>
        private Cursor _objDragVideoCursor;
        /// <summary>
        /// Recorded by RestoreWndNormalPositionStyle when it saves the bounds;
        /// HandleQuitFullScreenLogic reads it to decide whether to return to the Maximized state.
        /// </summary>
        private bool _bIsMaxmumStyle = false;
        /// <summary>
        /// -1 means no group is being dragged. GetGroupIdInDragging also returns -1 on its
        /// exception path.
        /// </summary>
        static private long _nGroupIdInDragging = -1;
        //主窗口句柄，以及各个栏(底部、左侧展开、标题、工具栏)加载时的显示长度
        private IntPtr _nMainWndHandle;
        /// <summary>
        /// Each WindowInfos holds one bar's load-time GridLength (ObjGridLength) and its shown
        /// flag; collapsing sets the grid row or column to zero pixels, and showing the bar again
        /// restores the stored length.
        /// </summary>
        private WindowInfos _ToolExBarWndInfos;
        private WindowInfos _ExpandBarWndInfos;
        private WindowInfos _TitleBarWndInfos;
        private WindowInfos _ToolBarWndInfos;
        #endregion

        #region Construtor Of The Class
        /// <summary>
        /// The static reference is set before the singleton check, and the check runs before the
        /// login popup. If another instance is found, Shutdown is requested and the method returns,
        /// so neither the login popup nor the power-mode hook is set up. Any exception goes to
        /// ExceptionHelper and the window object is still constructed.
        /// </summary>
        public MainWindow()
        {
            //主界面指针参数传递给播放器，关闭的时候用。
            _nMainWndHandle = IntPtr.Zero;
            _ToolExBarWndInfos = new WindowInfos();
            _ExpandBarWndInfos = new WindowInfos();
            _TitleBarWndInfos = new WindowInfos();
            _ToolBarWndInfos = new WindowInfos();
            try
            {
                InitializeComponent();
                _objMainWindow = this;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "Welcome to VMS.");
                // CheckSingletonApplication also returns false when it throws, so an error during
                // the check is handled the same way as finding a running instance.
                if (!CheckSingletonApplication())
                {
                    Application.Current.Shutdown();
                    return;
                }

                MainWindowModule.PopupUserLoginWindow(null, false, false, false, false);
                // SystemEvents.PowerModeChanged is a static event, so this subscription keeps the
                // window reachable until OnClosed removes the handler.
                Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "VMS pre-init complete, now runs major task.");
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Acts only on Resume. All live views are reset through LiveWndManager using the three
        /// fixed flags below; Suspend and every other mode leave the state untouched.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            try
            {
                // On resume: no reconnect, and both recording and capture triggering are enabled.
                bool bIsReConnectAtResume = false;
                bool bIsResumeAndTriggerRecord = true;
                bool bIsResumeAndTakeCapture = true;
                switch (e.Mode)
                {
                    case Microsoft.Win32.PowerModes.Resume:
                        LiveWndManager.ResetAllLiveUIStatus(bIsReConnectAtResume, bIsResumeAndTriggerRecord, bIsResumeAndTakeCapture);
                        break;
                    case Microsoft.Win32.PowerModes.Suspend:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Runs from HandleLoaded only after the module check has passed, so the Closed and
        /// MouseLeftButtonDown handlers are attached only then. The native handle is read last;
        /// until this runs it is IntPtr.Zero, which is the value MainWindow_MouseLeftButtonDown
        /// would pass to SendMessage.
        /// </summary>
        private void InitMainWndAtLoaded(ref MainWindowModule objMainWindowModule)
        {
            try
            {
                // Fills the shared VMSViewDefines brushes before any other setup.
                LoadLocalBrush();
                this.Closed += OnClosed;
                this.MouseLeftButtonDown += MainWindow_MouseLeftButtonDown;
                SetWindowStyleAtLoaded(ref objMainWindowModule);
                _nMainWndHandle = new WindowInteropHelper(this).Handle;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Runs synchronously on the window's dispatcher, so a caller on another thread waits for
        /// it. With bIsForceToShutdown, Shutdown is requested first, and the flag and Close still
        /// run afterwards. Setting _bIsCallCloseAtMainWndCmd makes the closing handler show the
        /// confirm dialog for this close.
        /// </summary>
        public static void CloseMainWindow(bool bIsCallAtMainWndExitCmd, bool bIsForceToShutdown = false)
        {
            try
            {
                if (_objMainWindow == null)
                {
                    return;
                }
                _objMainWindow.Dispatcher.Invoke(()=> 
                {
                    if (bIsForceToShutdown)
                    {
                        Application.Current.Shutdown();
                    }
                    _objMainWindow._bIsCallCloseAtMainWndCmd = true;
                    _objMainWindow.Close();
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        
        /// <summary>
        /// Decides whether a close request really closes the window. Three early returns (no
        /// module, no stored account, not logged in) let the window close without asking. Otherwise
        /// the result comes from the dialog or from the remembered quit mode: DoNothing cancels the
        /// close, QuitVMS lets it continue to OnClosed, and any other result cancels it and hides
        /// the window through the module. bIsRequestedToClose ends up true exactly when the close
        /// was cancelled. For example, with mode 0 and the user choosing QuitVMS, the flag stays
        /// false and the finally block writes the logout log.
        /// </summary>
        private void HandleMainWindowClosing(object sender, CancelEventArgs e)
        {
            bool bIsRequestedToClose = false;
            MainWindowModule objMainWindowModule = null;
            try
            {
                // Saves the position first, so the stored bounds match the window at close time
                // even when the close is then cancelled or hidden.
                RestoreWndNormalPositionStyle();

                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return;
                }

                // Without a stored account or a logged-in user the close proceeds without a
                // dialog, and the finally block still writes a logout record.
                if (!UserAccessUniqueModule.CheckIfVMSStoredAccount())
                {
                    return;
                }

                if (!UserAccessModuleSingleton.Instance._objUserAccessModule._IsLogined)
                {
                    return;
                }

                VMSCloseMode nConfirmRet = VMSCloseMode.DoNothing;
                // A remembered quit mode of 0 means nothing was remembered, so the user is asked;
                // a close started by CloseMainWindow always asks.
                if (LocalConfigHelper._RememberVMSQuitMode == 0 || _bIsCallCloseAtMainWndCmd)
                {
                    // Cleared before the dialog opens, so the next close made by another route
                    // uses the remembered mode again.
                    _bIsCallCloseAtMainWndCmd = false;
                    VMSQuitOrHideComfirmWnd objComfirmWnd = new VMSQuitOrHideComfirmWnd();
                    objComfirmWnd.ShowDialog();
                    nConfirmRet = objComfirmWnd._nConfirmRet;
                }
                else
                {
                    nConfirmRet = LocalConfigHelper._VMSQuitMode;
                }

                if (nConfirmRet == VMSCloseMode.DoNothing)
                {
                    bIsRequestedToClose = true;
                    e.Cancel = true;
                    return;
                }

                // Returning without setting Cancel lets WPF finish closing, which raises Closed
                // and so runs OnClosed.
                if (nConfirmRet == VMSCloseMode.QuitVMS)
                {
                    return;
                }

                //当点击隐藏的时候，就不写日志了
                bIsRequestedToClose = true;
                // Every result other than DoNothing and QuitVMS is treated as hide: the close is
                // cancelled, the module's hide flag is set, and a hide notification is sent.
                e.Cancel = true;
                if (objMainWindowModule != null && !objMainWindowModule._IsHideMainWindow)
                {
                    objMainWindowModule._IsHideMainWindow = true;
                }
                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.VMSHideTask, LanguageDefines._objAppBkgMode.ToString(), 0);
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                // Runs after every return above. The logout log is written when the window really
                // closes, when there is no module, or when the module is already marked as
                // quitting, so a cancelled close or a hide normally writes nothing.
                try
                {
                    //用户退出的时候写注销日志
                    if (!bIsRequestedToClose || objMainWindowModule == null || objMainWindowModule._IsQuitVMS)
                    {
                        WriteLogoutLog();
                    }
                }
                catch (Exception ie)
                {
                    ExceptionHelper.ExceptionParser(false, ref ie);
                }
            }
        }

        /// <summary>
        /// Builds one log record stamped with local time in 24-hour form (for example 2:05:09 PM
        /// becomes "14:05:09" after the date). The user comes from the logged-in account when one
        /// is found; otherwise the tourist privilege is used and the user text is that privilege
        /// number written twice, joined by "+". The shell receives the record and the Logout
        /// content type before LogDatabaseManager stores the record.
        /// </summary>
        private void WriteLogoutLog()
        {
            try
            {
                AccountInfoInDb objAccountInfoInDb = null;
                LogInfosInDb objLogInfosInDb = new LogInfosInDb();
                objLogInfosInDb.OperateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                if (UserAccessUniqueModule.GetAlreadyLoginedAccount(ref objAccountInfoInDb, out bool bHasAccountFromDb))
                {
                    objLogInfosInDb.User = objAccountInfoInDb.OperateKey;
                    objLogInfosInDb.Privilege = objAccountInfoInDb.Privilege;
                }
                else
                {
                    objLogInfosInDb.Privilege = (int)VMSLoginPrivilege.Privilege_Tourist;
                    objLogInfosInDb.User = objLogInfosInDb.Privilege.ToString() + "+" +
                        objLogInfosInDb.Privilege.ToString();
                }

                DbLogInfosShell objDbLogInfos = new DbLogInfosShell();
                objDbLogInfos.SetLogInfosInDb(objLogInfosInDb);
                objDbLogInfos.SetVMSLog(VMSLogContentType.Logout, null);
                Model.Database.LogDatabaseManager.InsertNUpdateLogRecords(ref objLogInfosInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Attached in InitMainWndAtLoaded. The static reference is cleared first so that wrappers
        /// called during shutdown return early. The module is then marked as quitting, the mutex is
        /// disposed so that its name can be created again once no handle holds it, the static
        /// power-mode handler is removed, and the application is shut down.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            try
            {
                //界面上清空
                _objMainWindow = null;
                if (MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    objMainWindowModule._IsQuitVMS = true;
                }

                _mutexGlobalApplication?.Dispose();
                Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        //单实例检查
        private bool CheckSingletonApplication()
        {
            try
            {
                // The name is a fixed prefix, then the user name and "_", then the app domain's
                // friendly name when it is non-empty. For user U running domain D it ends in
                // "MutexU_D", so different users or differently named executables do not block
                // each other.
                string sMutexSubfix = "Windows.AlvoViaTVMS.MainWindow.Mutex" + Environment.UserName + "_";
                if (AppDomain.CurrentDomain.FriendlyName != null && AppDomain.CurrentDomain.FriendlyName.Length > 0)
                {
                    sMutexSubfix += AppDomain.CurrentDomain.FriendlyName;
                }
                //打开命名互斥体
                if (Mutex.TryOpenExisting(sMutexSubfix, out _mutexGlobalApplication) && _mutexGlobalApplication != null)
                {
                    //说明已经存在了
                    DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.VMSOpenTask, LanguageDefines._objVMSRuning.ToString(), LanguageDefines._objVMSRuning.ToString(), "", true);
                    // The existing mutex is only opened here, not acquired. After the notice,
                    // false makes the constructor shut the application down.
                    return false;
                }
                // Passing true asks for initial ownership; the object stays referenced in the
                // static field for the life of the process.
                _mutexGlobalApplication = new Mutex(true, sMutexSubfix);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            // Reached only after an exception, so a failed check counts as "another instance is
            // running".
            return false;
        }

        /// <summary>
        /// Static entry point for other code; does nothing before the window exists or after it has
        /// closed.
        /// </summary>
        public static void SetMainWndMaxSize()
        {
            try
            {
                if (_objMainWindow == null)
                {
                    return;
                }
                _objMainWindow.SetMainWndMaxSizeUI();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        public void SetMainWndMaxSizeUI()
        {
            try
            {
                // BeginInvoke at Background priority returns at once, and the bounds are adjusted
                // only after the dispatcher's higher-priority work, such as layout and rendering,
                // has run.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    HandleSetMainWndMaxSizeUI();
                }), DispatcherPriority.Background);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Called synchronously during load and when leaving full screen, and queued by
        /// SetMainWndMaxSizeUI; all three paths reach the same DialogHelperEx adjustment of the
        /// Maximized bounds.
        /// </summary>
        private void HandleSetMainWndMaxSizeUI()
        {
            try
            {
                //设置Maximized最大化的大小
                DialogHelperEx.AdjustMaximizedBounds(this);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        private void SetWindowStyleAtLoaded(ref MainWindowModule objMainWindowModule)
        {
            try
            {
                // Manual startup location makes the Left and Top assignments below decide where
                // the window appears.
                WindowStartupLocation = WindowStartupLocation.Manual;
                HandleSetMainWndMaxSizeUI();
                // Width and height must be computed before the position, because
                // GetWindowLeftTopStyleAtLoad takes them as input. If either step throws, its out
                // value stays 0 and is still passed on.
                SetWindowWidthStyleAtLoaded(ref objMainWindowModule, out double nWidth);
                SetWindowHeightStyleAtLoaded(ref objMainWindowModule, out double nHeight);
                WindowInfos.GetWindowLeftTopStyleAtLoad(nWidth, nHeight, out double nLeft, out double nTop);
                Left = nLeft;
                Top = nTop;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Computes the starting width from the design width, copies it into the module's
        /// _VMSInitedWidth, and applies it after MinWidth. This is the first value of that field;
        /// HandleMainWindowSizeChged keeps it current afterwards.
        /// </summary>
        private void SetWindowWidthStyleAtLoaded(ref MainWindowModule objMainWindowModule, out double nWidth)
        {
            nWidth = 0;
            try
            {
                WindowInfos.GetWindowWidthStyleAtLoad(_nDesignWidth, out nWidth);
                objMainWindowModule._VMSInitedWidth = nWidth;
                MinWidth = _nMinWidth;
                Width = nWidth;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Same flow as the width step, but with the design height, MinHeight 600 and the module's
        /// _VMSInitedHeight.
        /// </summary>
        private void SetWindowHeightStyleAtLoaded(ref MainWindowModule objMainWindowModule, out double nHeight)
        {
            nHeight = 0;
            try
            {
                WindowInfos.GetWindowHeightStyleAtLoad(_nDesignHeight, out nHeight);
                objMainWindowModule._VMSInitedHeight = nHeight;
                MinHeight = _nMinHeight;
                Height = nHeight;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// After load, every size change overwrites the module's inited width and height with the
        /// actual size, so those fields hold the current size rather than the first one.
        /// </summary>
        private void HandleMainWindowSizeChged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }
                objMainWindowModule._VMSInitedWidth = ActualWidth;
                objMainWindowModule._VMSInitedHeight = ActualHeight;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        //补充主界面窗口布局的更多细节
        private void FixMainWndInitedDetails()
        {
            // Captures the bar lengths defined in XAML while all bars still have them.
            // HandleLoaded calls this before anything can collapse a bar; capturing after a
            // collapse would store zero, and that zero would then be what every later "show"
            // restores.
            try
            {
                //底部列表
                _ToolExBarWndInfos.IsLoad = true;
                _ToolExBarWndInfos.ObjGridLength = ToolExBar.Height;
                //右侧消息列表
                _ExpandBarWndInfos.IsLoad = true;
                _ExpandBarWndInfos.ObjGridLength = VMSExpandBar.Width;
                //标题列表
                _TitleBarWndInfos.IsLoad = true;
                _TitleBarWndInfos.ObjGridLength = TitleBar.Height;
                //工具栏
                _ToolBarWndInfos.IsLoad = true;
                _ToolBarWndInfos.ObjGridLength = VMSToolBar.Width;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Despite its name, this saves rather than restores. Left and Top are always stored,
        /// truncated to int (120.7 becomes 120). Width and height are stored only when the window
        /// is not maximized, so the saved size stays the last normal size. Called when closing and
        /// when entering full screen.
        /// </summary>
        private void RestoreWndNormalPositionStyle()
        {
            try
            {
                LocalConfigHelper._MainWndLeftPosition = (int)Left;
                LocalConfigHelper._MainWndTopPosition = (int)Top;
                if (WindowState == WindowState.Maximized)
                {
                    _bIsMaxmumStyle = true;
                }
                else
                {
                    LocalConfigHelper._MainWndWidth = (int)ActualWidth;
                    LocalConfigHelper._MainWndHeight = (int)ActualHeight;
                    _bIsMaxmumStyle = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        #endregion Private  Members

        #region Private Event
        
        /// <summary>
        /// If the module check fails, nothing below runs: no handlers are attached, the handle
        /// stays zero and no DataContext is set. Otherwise the order is window setup, capture of
        /// the bar lengths, start of the background worker, the two module flags, and finally
        /// DataContext, so the module already has its flags when it is bound.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "VMS loading UI.");
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }

                //主界面的初始化 
                InitMainWndAtLoaded(ref objMainWindowModule);
                FixMainWndInitedDetails();

                // The worker gets HandleConfirmVMSUpgradeUI as its callback, which blocks the
                // calling thread until the UI thread has answered.
                MainWindowBackgroundWorker.StartMainWndTaskWorker(new MainWindowBackgroundWorker.HandleConfirmVMSUpgradeUI(HandleConfirmVMSUpgradeUI));
                objMainWindowModule._IsMsgBarExpanded = false;
                objMainWindowModule._IsVMSLoaded = true;
                DataContext = objMainWindowModule;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nMainWndDebugLog, "VMS UI load completed.");

                DebugSdkCallInfoWnd.ShowDebugWnd();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Static entry point; does nothing when no window exists.
        /// </summary>
        public static void ForceSwitchAccount()
        {
            try
            {
                if (_objMainWindow == null)
                {
                    return;
                }
                _objMainWindow.ForceSwitchAccountUI();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        private void ForceSwitchAccountUI()
        {
            try
            {
                // Invoke runs the account switch synchronously on the UIForDispatchItem
                // dispatcher. The inner try handles errors on the UI thread, and the outer try
                // covers failures of the Invoke itself.
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        MainWindowModule.SwitchUserAccount(true, false, this, false, true);
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, ref e);
                    }
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Only sets the module's hide flag and never touches _objMainWindow, so this works
        /// whenever the module check passes, even when no window reference is set.
        /// </summary>
        public static void HideMainWindow(bool bIsHideMainWindow)
        {
            try
            {
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }
                objMainWindowModule._IsHideMainWindow = bIsHideMainWindow;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Sets the drag flag even when no custom cursor can be made. The cursor is loaded once
        /// from the application path; if the file is missing, the field stays null, the current
        /// cursor is kept, and the load is tried again on the next drag.
        /// </summary>
        private void SetDragVideoUI()
        {
            try
            {
                _bIsDraggingUI = true;
                string sCursorPath = GlobalDefines._sAppPath + @"/Resources/Image/mouse_drag.png";
                if (_objDragVideoCursor == null && File.Exists(sCursorPath))
                {
                    _objDragVideoCursor = CursorHelper.ReplaceToPathCursor(sCursorPath, 0, 0);
                }
                if (_objDragVideoCursor != null)
                {
                    Cursor = _objDragVideoCursor;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Returns None once the left button has been released after preview, because that handler
        /// resets the field.
        /// </summary>
        public static DragSourceType GetDragViewType()
        {
            try
            {
                return _nDragSourceType;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return DragSourceType.None;
        }
        /// <summary>
        /// Stores the group id for other views to read through GetGroupIdInDragging; the drag reset
        /// methods in this file do not clear it.
        /// </summary>
        public static void HandleSetGroupIdInDragging(long nGroupId)
        {
            try
            {
                _nGroupIdInDragging = nGroupId;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        public static long GetGroupIdInDragging()
        {
            try
            {
                return _nGroupIdInDragging;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return -1;
        }
        /// <summary>
        /// When no window exists the method returns before recording the source type, so
        /// GetDragViewType keeps its previous value.
        /// </summary>
        public static void HandleSetDragViewUI(DragSourceType nDragSourceType)
        {
            try
            {
                if (_objMainWindow == null)
                {
                    return;
                }
                _nDragSourceType = nDragSourceType;
                _objMainWindow.SetDragVideoUI();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Always switches to the standard arrow cursor rather than the cursor in use before the
        /// drag. It clears the drag flag but leaves _nDragSourceType alone, which is reset in
        /// HandleLeftButtonUpAfterPreview.
        /// </summary>
        private void ResetDragVideoUI()
        {
            try
            {
                _bIsDraggingUI = false;
                if (Cursor != Cursors.Arrow)
                {
                    Cursor = Cursors.Arrow;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        public static void HandleResetDragVideoUI()
        {
            try
            {
                if (_objMainWindow == null)
                {
                    return;
                }
                _objMainWindow.ResetDragVideoUI();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Sets the four bars' shown flags to the same value and mirrors it into the live control
        /// module's toolbar flag, writing that flag only when it differs. Hiding sets all four grid
        /// lengths to 0 pixels; showing restores the lengths captured at load, not any lengths
        /// changed later.
        /// </summary>
        private void AdjustToolBarStyle(ref LiveCtrlViewModule objLiveCtrlViewModule, bool bIsShow)
        {
            try
            {
                _ToolExBarWndInfos.IsShown = _ExpandBarWndInfos.IsShown = _TitleBarWndInfos.IsShown = _ToolBarWndInfos.IsShown = bIsShow;
                if (objLiveCtrlViewModule._IsShowVideoCtrlToolBar != _ToolExBarWndInfos.IsShown)
                {
                    objLiveCtrlViewModule._IsShowVideoCtrlToolBar = _ToolExBarWndInfos.IsShown;
                }
                if (!bIsShow)
                {
                    ToolExBar.Height = new GridLength(0, GridUnitType.Pixel);
                    VMSExpandBar.Width = new GridLength(0, GridUnitType.Pixel);
                    TitleBar.Height = new GridLength(0, GridUnitType.Pixel);
                    VMSToolBar.Width = new GridLength(0, GridUnitType.Pixel);
                }
                else
                {
                    ToolExBar.Height = _ToolExBarWndInfos.ObjGridLength;
                    VMSExpandBar.Width = _ExpandBarWndInfos.ObjGridLength;
                    TitleBar.Height = _TitleBarWndInfos.ObjGridLength;
                    VMSToolBar.Width = _ToolBarWndInfos.ObjGridLength;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Leaves full screen only when the live control module reports full screen; otherwise it
        /// returns at once. It resets the maximized bounds, drops Topmost, re-enables the resize
        /// grip and applies the bounds saved on entry. For example, if the window was maximized
        /// when full screen began, _bIsMaxmumStyle is true and the window is maximized again, while
        /// Width and Height keep the last normal size stored before that.
        /// </summary>
        private void HandleQuitFullScreenLogic()
        {
            try
            {
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }

                LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objLiveCtrlViewModule);
                if (objLiveCtrlViewModule != null && !objLiveCtrlViewModule._IsVideoListFullScreen)
                {
                    return;
                }

                //恢复之前正常显示的大小： 先最大化再恢复,重置为之前default的最大化大小范围
                HandleSetMainWndMaxSizeUI();
                //START 注释  [在Windows中，Z轴坐标值用于确定在屏幕上窗口的堆叠顺序。Z轴坐标值越大，窗口在其他窗口上方的可能性就越高]
                Topmost = false;
                ResizeMode = ResizeMode.CanResizeWithGrip;
                Left = LocalConfigHelper._MainWndLeftPosition;
                Top = LocalConfigHelper._MainWndTopPosition;
                Width = LocalConfigHelper._MainWndWidth;
                Height = LocalConfigHelper._MainWndHeight;
                if (_bIsMaxmumStyle)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                // The bars are shown again before the full-screen flag is cleared.
                AdjustToolBarStyle(ref objLiveCtrlViewModule, true);
                if (objLiveCtrlViewModule != null)
                {
                    objLiveCtrlViewModule._IsVideoListFullScreen = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Called on the worker's thread. Invoke blocks that thread until the upgrade dialog logic
        /// returns on the UI thread; the captured local carries the answer back, and it stays false
        /// if anything throws.
        /// </summary>
        private bool HandleConfirmVMSUpgradeUI(bool bIsForceToUpgrade, string sUpgradeNotice, string sCloudVMSDownUrl, string sDownloadFullPath)
        {
            bool bIsConfirmedUpgradeVMS = false;
            try
            {
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    bIsConfirmedUpgradeVMS = VMSCommonFunction.HandleConfirmVMSUpgradeUI(bIsForceToUpgrade, sUpgradeNotice, sCloudVMSDownUrl, sDownloadFullPath);
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return bIsConfirmedUpgradeVMS;
        }
        /// <summary>
        /// The full-screen flag is set and the normal bounds are saved before anything changes, so
        /// the quit path can restore them. The target is the monitor under the mouse. If no screen
        /// is found, the method returns with the flag set and the bars already collapsed.
        /// </summary>
        private void HandleFullScreenLogic(ref LiveCtrlViewModule objLiveCtrlViewModule)
        {
            try
            {
                objLiveCtrlViewModule._IsVideoListFullScreen = true;
                RestoreWndNormalPositionStyle();
                AdjustToolBarStyle(ref objLiveCtrlViewModule, false);

                //全屏的逻辑: 最大化按钮是切换当前屏幕最大化
                Point objMousePosition = DialogHelperEx.GetMousePositionInLogicalUnits();
                WindowInfos.GetCurrentScreenInfo(objMousePosition.X, objMousePosition.Y, out System.Windows.Forms.Screen screen, out int screenIndex, out double dpiX, out double dpiY, out double offsetX, out double offsetY);
                if(screen == null)
                {
                    return;
                }
                // The window is switched to Normal before the style and bounds change, so the
                // Left, Top, Width and Height below define the window's actual placement.
                WindowState = WindowState.Normal;
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                WindowStartupLocation = WindowStartupLocation.Manual;
                // Screen.Bounds are in device pixels, and TransformFromDevice converts them to WPF
                // units; Identity is used when there is no presentation source. At 150% DPI, a
                // 1920x1080 monitor at the origin becomes 1280 by 720 units.
                var objTransformFromDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformFromDevice;
                var dpiTransform = objTransformFromDevice.HasValue ? objTransformFromDevice.GetValueOrDefault() : Matrix.Identity;
                System.Drawing.Rectangle bounds = screen.Bounds;                
                var physicalTopLeft = dpiTransform.Transform(new Point(bounds.Left, bounds.Top));
                var physicalBottomRight = dpiTransform.Transform(new Point(bounds.Right, bounds.Bottom));
                Left = physicalTopLeft.X;
                Top = physicalTopLeft.Y;
                Width = physicalBottomRight.X - physicalTopLeft.X; 
                Height = physicalBottomRight.Y - physicalTopLeft.Y;
                // Topmost keeps the full-screen window above other windows that are not topmost;
                // the cloud message panel is also collapsed.
                Topmost = true;
                CloudMsgUIModule.SetCloudMsgExpandUI(false);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Centers the window in the working area of the monitor that holds its handle. A dimension
        /// larger than the area is replaced by half of that area dimension, using integer division
        /// (1365 gives 682). For an area of 1920x1040 at the origin, Width 2000 and Height 700, the
        /// result is Width 960 at Left 480 and Height 700 at Top 170. Exceptions are ignored.
        /// </summary>
        private void CenterWindowOnScreen()
        {
            try
            {
                var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle).WorkingArea;
                var newWidth =
                    Width > screen.Width
                        ? screen.Width / 2
                        : Width;
                var newHeight =
                    Height > screen.Height
                        ? screen.Height / 2
                        : Height;
                Left = screen.Left + (screen.Width - newWidth) / 2;
                Top = screen.Top + (screen.Height - newHeight) / 2;
                Width = newWidth;
                Height = newHeight;
            }
            catch (Exception)
            {
                // ignored
            }
        }
        private void HandleLocationChanged(object sender, EventArgs e)
        {
            try
            {
                if(Mouse.LeftButton == MouseButtonState.Pressed)
                {
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Sets the bottom bar to an explicit state; AutoShowToolExBar toggles it instead. Both end
        /// in HandleSwitchToolExBarWnd, and both do nothing when no window exists.
        /// </summary>
        public static void SwitchShowToolExBar(bool bIsShow)
        {
            try
            {
                _objMainWindow?.SwitchShowToolExBarWnd(bIsShow);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        public void SwitchShowToolExBarWnd(bool bIsShow)
        {
            try
            {
                _ToolExBarWndInfos.IsShown = bIsShow;
                HandleSwitchToolExBarWnd();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        public static void AutoShowToolExBar()
        {
            try
            {
                _objMainWindow?.AutoShowToolExBarWnd();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        private void AutoShowToolExBarWnd()
        {
            try
            {
                // Flips the stored shown state, so two calls in a row bring the bar back to where
                // it started.
                _ToolExBarWndInfos.IsShown = !_ToolExBarWndInfos.IsShown;
                HandleSwitchToolExBarWnd();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Copies the bottom bar's shown state into the live control module's toolbar flag, only
        /// when it differs, then sets the row to the captured length or to zero.
        /// </summary>
        private void HandleSwitchToolExBarWnd()
        {
            try
            {
                LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objLiveCtrlViewModule);
                if (objLiveCtrlViewModule != null && objLiveCtrlViewModule._IsShowVideoCtrlToolBar != _ToolExBarWndInfos.IsShown)
                {
                    objLiveCtrlViewModule._IsShowVideoCtrlToolBar = _ToolExBarWndInfos.IsShown;
                }
                ToolExBar.Height = _ToolExBarWndInfos.IsShown ? _ToolExBarWndInfos.ObjGridLength : new GridLength(0, GridUnitType.Pixel);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }


        /// <summary>
        /// After the module checks, the work runs synchronously on the UIForDispatchItem
        /// dispatcher. On a double-click the video control switch runs first. The full-screen flag
        /// is read inside the lambda, after that switch, and decides whether to quit or enter full
        /// screen.
        /// </summary>
        public void ShowVideoListWndFullScreen(bool bIsUserDbClickedAction)
        {
            LiveCtrlViewModule objLiveCtrlViewModule = null;
            try
            {
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }
                LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule);
                if (objLiveCtrlViewModule == null)
                {
                    return;
                }

                //切换全屏之前处理高清标清的切换
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    if (bIsUserDbClickedAction)
                    {
                        VMSVideoCtrlView.HandleSwitchFullOrNormalScreen();
                    }
                    if (objLiveCtrlViewModule == null || objLiveCtrlViewModule._IsVideoListFullScreen)
                    {
                        HandleQuitFullScreenLogic();
                    }
                    else
                    {
                        HandleFullScreenLogic(ref objLiveCtrlViewModule);
                    }
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        
        
        /// <summary>
        /// Toggles the side bar between its captured width and zero; nothing else is updated.
        /// </summary>
        public void ShowExpandBarWnd()
        {
            try
            {
                _ExpandBarWndInfos.IsShown = !_ExpandBarWndInfos.IsShown;
                VMSExpandBar.Width = _ExpandBarWndInfos.IsShown ? _ExpandBarWndInfos.ObjGridLength : new GridLength(0, GridUnitType.Pixel);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        //显示右侧消息列表栏
        public static void ShowExpandBar()
        {
            try
            {
                _objMainWindow?.ShowExpandBarWnd();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        //切换全屏
        public static void ShowVideoListFullScreen(bool bIsUserDbClickedAction)
        {
            try
            {
                _objMainWindow?.ShowVideoListWndFullScreen(bIsUserDbClickedAction);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Runs as a CanExecute handler and matches the command by its Text "Esc". The video
        /// control switch is called on every match, while HandleQuitFullScreenLogic itself returns
        /// early when the view is not in full screen.
        /// </summary>
        private void HandleHotKeyCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (((RoutedUICommand)e.Command).Text == "Esc")
                {
                    VMSVideoCtrlView.HandleSwitchFullOrNormalScreen();
                    HandleQuitFullScreenLogic();
                }
            }
            catch (Exception ie)
            {
                ExceptionHelper.ExceptionParser(false, ref ie);
            }
        }

        /// <summary>
        /// Any left-button release on the window ends the drag cursor state.
        /// </summary>
        private void HandleLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ResetDragVideoUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Clears the drag source type, then calls LiveWndManager.SetPlayAtPosition with new empty
        /// device keys, the point (0,0) and 0.
        /// </summary>
        private void HandleLeftButtonUpAfterPreview(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _nDragSourceType = DragSourceType.None;
                Point objPoint = new Point();
                DevKeysInPlayer objDevKeysInPlayer = new  DevKeysInPlayer();
                LiveWndManager.SetPlayAtPosition(ref objDevKeysInPlayer, objPoint, 0L);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Forwards to VMSMainBarView to close the cloud message view.
        /// </summary>
        private void HandleHideCloudMsgView(object sender, MouseButtonEventArgs e)
        {
            try
            {
                VMSMainBarView.CloseCloudMsgView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void MainWindow_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {       
            try
            {
                // Only clicks on layout containers (Grid, Window, Border, StackPanel) start a
                // move, so clicks on controls keep their own behavior. Sending WM_NCLBUTTONDOWN
                // with HTCAPTION makes Windows treat the press as a caption press and run its own
                // window drag.
                if (e.OriginalSource is Grid || e.OriginalSource is Window || e.OriginalSource is Border || e.OriginalSource is StackPanel)
                {
                    //移动窗体
                    NativeMethods.SendMessage(_nMainWndHandle, (int)WindowProeFixedDefines.WM_NCLBUTTONDOWN, (IntPtr)WindowProeFixedDefines.HTCAPTION, IntPtr.Zero);
                }
            }
            catch (Exception ie)
            {
                ExceptionHelper.ExceptionParser(false, ref ie);
            }
        }

        #endregion Private Event

        #region Public Member
        /// <summary>
        /// Fills each shared VMSViewDefines brush once and skips any that are already set. A
        /// resource found by FindResource is turned back into a Color through its ToString text (a
        /// Color resource gives text such as "#FF2FD517"). The fixed hex value is used only when
        /// the resource resolves to null. FindResource throws for a missing key, and then this
        /// method ends in the catch, leaving the later brushes null until it is called again.
        /// </summary>
        public void LoadLocalBrush()
        {
            try
            {
                if(VMSViewDefines._greenbrush == null)
                {
                    var rdGreenColor = FindResource("IVYGreenIconHoverColor");
                    VMSViewDefines._greenbrush = rdGreenColor == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2FD517")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdGreenColor.ToString()));
                }
                if(VMSViewDefines._bluebrush == null)
                {
                    var rdBlueManualHoverBKC = FindResource("IVYBlueManualHoverBKC");
                    VMSViewDefines._bluebrush = rdBlueManualHoverBKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#02A7F0")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdBlueManualHoverBKC.ToString()));
                }
                if (VMSViewDefines._bluetextbrush == null)
                {
                    var rdBlueNormalBKC = FindResource("IVYBlueNormalBKC");
                    VMSViewDefines._bluetextbrush = rdBlueNormalBKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdBlueNormalBKC.ToString()));
                }
                if (VMSViewDefines._graytextbrush == null)
                {
                    var rdGrayTextBKC = FindResource("IVYGrayTextBKC");
                    VMSViewDefines._graytextbrush = rdGrayTextBKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C0C0C0")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdGrayTextBKC.ToString()));
                }
                if (VMSViewDefines._grayborderbrush == null)
                {
                    var rdUICtrlBorderColor = FindResource("IVYUICtrlBorderColor");
                    VMSViewDefines._grayborderbrush = rdUICtrlBorderColor == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DDDDDD")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdUICtrlBorderColor.ToString()));
                }
                if (VMSViewDefines._redbrush == null)
                {
                    var rdRed = FindResource("IVYRedColor");
                    VMSViewDefines._redbrush = rdRed == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFF0B0B")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdRed.ToString()));
                }
                if (VMSViewDefines._lightredbrush == null)
                {
                    var rdLightRed = FindResource("IVYLightRedColor");
                    VMSViewDefines._lightredbrush = rdLightRed == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE4000")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdLightRed.ToString()));
                }
                if (VMSViewDefines._blackbrush == null)
                {
                    var rdNormalBlackBKC = FindResource("IVYNormalBlackBKC");
                    VMSViewDefines._blackbrush = rdNormalBlackBKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdNormalBlackBKC.ToString()));
                }
                if (VMSViewDefines._HLbarbrush == null)
                {
                    var rdBlueDarkLevel0BKC = FindResource("IVYBlueDarkLevel0BKC");
                    VMSViewDefines._HLbarbrush = rdBlueDarkLevel0BKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0000EE")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdBlueDarkLevel0BKC.ToString()));
                }
                if (VMSViewDefines._whitebrush == null)
                {
                    var rdNormalWhiteBKC = FindResource("IVYNormalWhiteBKC");
                    VMSViewDefines._whitebrush = rdNormalWhiteBKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdNormalWhiteBKC.ToString()));
                }
                if (VMSViewDefines._graybrush == null)
                {
                    var rdThemeContentL1BKC = FindResource("IVYThemeContentL0BKC");
                    VMSViewDefines._graybrush = rdThemeContentL1BKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ECECEC")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdThemeContentL1BKC.ToString()));
                }
                if (VMSViewDefines._grayInvalidBrush == null)
                {
                    var rdGrayDarkLevel0BKC = FindResource("IVYGrayDarkLevel0BKC");
                    VMSViewDefines._grayInvalidBrush = rdGrayDarkLevel0BKC == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A8A8A8")) :
                                                new SolidColorBrush((Color)ColorConverter.ConvertFromString(rdGrayDarkLevel0BKC.ToString()));
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// Static entry point; does nothing when no window exists.
        /// </summary>
        public static void PopupWaitAllDeviceLogoutUI()
        {
            try
            {
                if (_objMainWindow == null)
                {
                    return;
                }
                _objMainWindow.HandlePopupWaitAllDeviceLogoutUI();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        private void HandlePopupWaitAllDeviceLogoutUI()
        {
            try
            {
                // Invoke is synchronous, so the caller waits until the popup call returns on the
                // UI thread.
                UIForDispatchItem.Dispatcher.Invoke(() =>
                {
                    WaitAllDeviceLogoutWnd.PopupWaitAllDeviceLogoutUI();
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        #endregion Public Member
    }
}

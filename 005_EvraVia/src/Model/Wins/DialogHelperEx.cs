using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using IVYAppSkin;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.VMSHelper;
using EvraVia.SDK.FaceSDKModels;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.ViewsModule;
using NativeWifi;
using NAudio.Wave;
using EvraVia.Views.DIYViews.SetupRelated;

namespace EvraVia.Model.Wins
{
    public class DialogHelperEx
    {
        /// <summary>
        /// Win32 call returning the handle of the window currently in the foreground, which may
        /// belong to another process; GetTopWindow maps it back to a WPF Window.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Attribute caches filled by GetVMSEdition once an attribute is found and reused for the
        /// life of the process, so the assembly is not queried again for that attribute.
        /// </summary>
        private static System.Reflection.AssemblyFileVersionAttribute _objVersion = null;
        private static System.Reflection.AssemblyProductAttribute _objProductInfo = null;
        private static System.Reflection.AssemblyCopyrightAttribute _objCopyRight = null;

        /// <summary>
        /// 获取鼠标坐标(匹配系统缩放比)
        /// </summary>
        /// <returns></returns>
        public static Point GetMousePositionInLogicalUnits()
        {
            try
            {
                // Control.MousePosition is in physical screen pixels, while WPF layout works in
                // device-independent units, hence the conversion below.
                System.Drawing.Point mousePosition = System.Windows.Forms.Control.MousePosition;
                Screen screen = Screen.FromPoint(mousePosition);

                PresentationSource source = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow);
                // Before the main window has been presented there is no composition target, so raw
                // pixels are returned unconverted; they match logical units only at 100% scaling.
                if (source?.CompositionTarget == null)
                {
                    return new Point(mousePosition.X, mousePosition.Y);
                }

                // TransformFromDevice divides by the DPI scale of the main window: at 150%
                // scaling, pixel (1500, 900) becomes (1000, 600). A cursor on a monitor with a
                // different scale is still converted with the main window's factor.
                Matrix transformFromDevice = source.CompositionTarget.TransformFromDevice;

                return transformFromDevice.Transform(new Point(mousePosition.X, mousePosition.Y));
            }
            catch (Exception objException)
            {
            }

            // Reached only when an exception was swallowed; the caller then gets (0, 0).
            return new Point();
        }

        /// <summary>
        /// 根据多显示器自动调整窗口最大范围
        /// </summary>
        /// <param name="window"></param>
        public static void AdjustMaximizedBounds(Window window)
        {
            try
            {
                if (window == null)
                {
                    return;
                }

                // 获取窗口句柄
                IntPtr hWnd = new WindowInteropHelper(window).Handle;

                // Screen.FromHandle picks the monitor holding the largest part of the window, so
                // the limits follow the window when it is moved to another display.
                Screen screen = Screen.FromHandle(hWnd);

                // WorkingArea leaves out the taskbar and docked toolbars, so a maximized window is
                // kept from covering them.
                System.Drawing.Rectangle workingArea = screen.WorkingArea;

                PresentationSource source = PresentationSource.FromVisual(window);
                // A window has no presentation source until it has been shown, so calling this
                // earlier leaves MaxWidth and MaxHeight unchanged.
                if (source?.CompositionTarget == null)
                {
                    return;
                }

                Matrix transformFromDevice = source.CompositionTarget.TransformFromDevice;
                System.Windows.Point topLeft = transformFromDevice.Transform(new System.Windows.Point(workingArea.Left, workingArea.Top));
                System.Windows.Point bottomRight = transformFromDevice.Transform(new System.Windows.Point(workingArea.Right, workingArea.Bottom));

                // Corners are converted separately and subtracted, then 6 units are added to each
                // dimension. A 1920x1040 working area at 125% scaling gives corners (0,0) and
                // (1536,832), so MaxWidth becomes 1542 and MaxHeight 838.
                window.MaxWidth = bottomRight.X - topLeft.X + 6;
                window.MaxHeight = bottomRight.Y - topLeft.Y + 6;

                LogHelper.WriteLog($"AdjustMaximizedBounds, MaxWidth:{window.MaxWidth}, MaxHeight:{window.MaxHeight}, " +
                    $"Screen.Left:{screen.Bounds.Left}, Screen.Right:{screen.Bounds.Right}, Screen.Top:{screen.Bounds.Top}, Screen.Bottom:{screen.Bounds.Bottom}");
            }
            catch (Exception objException)
            {
            }
        }

        /// <summary>
        /// 获取软件版本号
        /// </summary>
        /// <param name="sMajorVersion"></param>
        /// <param name="sBuildCode"></param>
        /// <returns></returns>
        public static bool GetAppVersion(out string sMajorVersion, out string sBuildCode)
        {
            sMajorVersion = string.Empty;
            sBuildCode = string.Empty;
            try
            {
                // 获取软件版本
                System.Reflection.AssemblyFileVersionAttribute objVersion = null;
                System.Reflection.AssemblyCopyrightAttribute objCopyRight = null;
                System.Reflection.AssemblyProductAttribute objProductInfo = null;
                // Going through GetVMSEdition also runs its first-use version check, storing the
                // current version in local config when it changed.
                DialogHelperEx.GetVMSEdition(out objVersion, out objCopyRight, out objProductInfo);

                if (objVersion != null)
                {
                    string sCurrVersion = objVersion.Version;
                    if (sCurrVersion.Contains("."))
                    {
                        // 去掉最后一个节点的软件版本号
                        sMajorVersion = sCurrVersion.Substring(0, sCurrVersion.LastIndexOf('.'));
                        // 截取软件版本号最后一个节点
                        sBuildCode = sCurrVersion.Substring(sCurrVersion.LastIndexOf('.') + 1);
                    }
                }

                // True only means no exception occurred; a missing version attribute still returns
                // true with both outputs empty.
                return true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return false;
        }

        /// <summary>
        /// 获取VMS软件版本和版权信息
        /// </summary>
        /// <param name="objVersion"></param>
        /// <param name="objCopyRight"></param>
        /// <param name="objProductInfo"></param>
        public static void GetVMSEdition(out System.Reflection.AssemblyFileVersionAttribute objVersion, out System.Reflection.AssemblyCopyrightAttribute objCopyRight, out System.Reflection.AssemblyProductAttribute objProductInfo)
        {
            objVersion = null;
            objCopyRight = null;
            objProductInfo = null;

            // 软件版本号
            try
            {
                if (_objVersion == null)
                {
                    // GetExecutingAssembly returns the assembly containing this code rather than
                    // the entry assembly, so the version reported is this assembly's.
                    _objVersion = (System.Reflection.AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyFileVersionAttribute));
                }
                objVersion = _objVersion;

                string sCurrVersion = _objVersion.Version;
                string sLocalVersion = LocalConfigHelper._VMSVersion;
                // An empty stored version means nothing has been recorded yet: the current one is
                // saved and VMSViewDefines._bIsVMSFirstUse is raised.
                if (StringHelper.IsEmpty(ref sLocalVersion))
                {
                    // 第一次用，保存当前版本
                    LocalConfigHelper._VMSVersion = sCurrVersion;
                    VMSViewDefines._bIsVMSFirstUse = true;
                }
                else
                {
                    if (sCurrVersion != null && sCurrVersion.Length > 0 && !sCurrVersion.Equals(sLocalVersion))
                    {
                        // 版本变化，保存新的版本
                        LocalConfigHelper._VMSVersion = sCurrVersion;
                        VMSViewDefines._bIsVMSFirstUse = true;
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            // 软件版权
            try
            {
                if (_objCopyRight == null)
                {
                    _objCopyRight = (System.Reflection.AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyCopyrightAttribute));
                }
                objCopyRight = _objCopyRight;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            // 软件描述
            try
            {
                if (_objProductInfo == null)
                {
                    _objProductInfo = (System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute));
                }
                objProductInfo = _objProductInfo;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 处理关闭设置页时，切换回默认控制窗口
        /// </summary>
        /// <param name="objSetupParams"></param>
        public static void HandleCloseSetup(ref SetupViewCommonParams objSetupParams)
        {
            try
            {
                if (objSetupParams == null)
                {
                    return;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 根据小时窗口的模式和当前选中的时间块，返回起始时间块和边界时间
        /// </summary>
        /// <param name="objBeginTime"></param>
        /// <param name="nHourMode"></param>
        /// <param name="nCurrentTimeBlock"></param>
        /// <param name="objTimeContainerInfos"></param>
        public static void GetTimeContainerRelated(DateTime objBeginTime, HourSelectionMode nHourMode, int nCurrentTimeBlock, ref TimeContainerInfos objTimeContainerInfos)
        {
            try
            {
                int nMaxNumber = 0;
                int nReturnDate = 0;

                // Each mode fixes how many blocks the day is cut into and how many hours each
                // block spans, and the two always multiply to 24: Hour6Mode gives 6 blocks of 4
                // hours, Hour3Mode 3 blocks of 8 hours.
                switch (nHourMode)
                {
                    case HourSelectionMode.Hour24Mode:
                        nMaxNumber = 24;
                        nReturnDate = 1;
                        break;
                    case HourSelectionMode.Hour12Mode:
                        nMaxNumber = 12;
                        nReturnDate = 2;
                        break;
                    case HourSelectionMode.Hour6Mode:
                        nMaxNumber = 6;
                        nReturnDate = 4;
                        break;
                    case HourSelectionMode.Hour4Mode:
                        nMaxNumber = 4;
                        nReturnDate = 6;
                        break;
                    case HourSelectionMode.Hour3Mode:
                        nMaxNumber = 3;
                        nReturnDate = 8;
                        break;
                    case HourSelectionMode.Hour2Mode:
                        nMaxNumber = 2;
                        nReturnDate = 12;
                        break;
                    case HourSelectionMode.Hour1Mode:
                        nMaxNumber = 1;
                        nReturnDate = 24;
                        break;
                    default:
                        // An unknown mode returns before any field is written, so
                        // objTimeContainerInfos keeps its previous values.
                        return;
                }

                // The block number is 1-based and clamped into 1..nMaxNumber, so 0 or a negative
                // number picks the first block and an overlarge one the last.
                if (nCurrentTimeBlock <= 0)
                {
                    nCurrentTimeBlock = 1;
                }

                // In Hour6Mode a requested block 9 becomes 6, i.e. hours 20 to 23. For block 3 the
                // fields below become nMultipleWidth 6, nBeginHour (3-1)*4 = 8 and nEndHour 3*4-1
                // = 11, with times 08:00:00 and 11:59:59 on objBeginTime's date.
                if (nCurrentTimeBlock > nMaxNumber)
                {
                    nCurrentTimeBlock = nMaxNumber;
                }

                // 时间块个数
                objTimeContainerInfos.nMultipleWidth = nMaxNumber;
                // 当前时间块开始小时
                objTimeContainerInfos.nBeginHour = (nCurrentTimeBlock - 1) * nReturnDate;
                // 当前时间块结束小时
                objTimeContainerInfos.nEndHour = nCurrentTimeBlock * nReturnDate - 1;

                // 计算开始时间点
                DateTime objNewBeginTime = new DateTime(objBeginTime.Year, objBeginTime.Month, objBeginTime.Day, objTimeContainerInfos.nBeginHour, 0, 0);
                // 计算结束时间点
                DateTime objNewEndTime = new DateTime(objBeginTime.Year, objBeginTime.Month, objBeginTime.Day, objTimeContainerInfos.nEndHour, 59, 59);

                // 当前时间块的起始时间
                objTimeContainerInfos.nBeginTimeSecs = objNewBeginTime.Ticks;
                // Only the date of objBeginTime is used, so its time of day is ignored. The start
                // ticks are divided by IVYProtocolDefines._nDateTimeToSecondTicks, and the integer
                // division drops any remainder.
                objTimeContainerInfos.nBeginTimeSecs /= CyvaRia.Protocol.Defines.IVYProtocolDefines._nDateTimeToSecondTicks;
                // 当前时间块的边界时间
                long nEndTimeSecs = objNewEndTime.Ticks;
                // The end point is minute 59, second 59 of the last hour, so the difference stored
                // in nTotalTimeSecs stops one second short of the next block's start.
                nEndTimeSecs /= CyvaRia.Protocol.Defines.IVYProtocolDefines._nDateTimeToSecondTicks;
                // 当前时间块的总长度
                objTimeContainerInfos.nTotalTimeSecs = nEndTimeSecs - objTimeContainerInfos.nBeginTimeSecs;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 弹出操作确认窗口
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="nDevTaskOperateType"></param>
        /// <param name="sNoticeContent"></param>
        /// <param name="sViewUniqueKey"></param>
        /// <param name="sProcessStartCmd"></param>
        /// <param name="bIsAutoVanish"></param>
        public static bool PopupOperateConfirmWnd(string sDevUniqueKey, VMSTaskType nDevTaskOperateType, string sNoticeContent,
            string sViewUniqueKey = "", string sProcessStartCmd = "", bool bIsAutoVanish = true)
        {
            bool bRet = false;
            try
            {
                // Without an explicit view key, one is built from the device key and task type,
                // e.g. "cam01|DevRebootTask", so two popups for the same device and operation get
                // the same key.
                if (StringHelper.IsEmpty(ref sViewUniqueKey))
                {
                    sViewUniqueKey = sDevUniqueKey + "|" + nDevTaskOperateType.ToString();
                }

                string strTitle = "";
                // The title text depends on the task type; several types share a title, and any
                // type not listed falls back to the generic notice title.
                switch (nDevTaskOperateType)
                {
                    case VMSTaskType.DevDeleteTask:
                        strTitle = LanguageDefines._objDeviceDelete.ToString();
                        break;
                    case VMSTaskType.DevResetTask:
                        strTitle = LanguageDefines._objReset.ToString();
                        break;
                    case VMSTaskType.DevRebootTask:
                        strTitle = LanguageDefines._objReboot.ToString();
                        break;
                    case VMSTaskType.DevUpdateNameTask:
                    case VMSTaskType.DevUpdateMobileCompanyTask:
                    case VMSTaskType.DevUpdateIPSetTask:
                        strTitle = LanguageDefines._objVMSTitle.ToString();
                        break;
                    case VMSTaskType.UpdateNetParamTask:
                        strTitle = LanguageDefines._objAccount.ToString();
                        break;
                    case VMSTaskType.LoginTask:
                        strTitle = LanguageDefines._objLogin.ToString();
                        break;
                    case VMSTaskType.VMSUpgradeTask:
                        strTitle = LanguageDefines._objAppUpgrade.ToString();
                        break;
                    case VMSTaskType.PlaybackTask:
                        strTitle = LanguageDefines._objPlayback.ToString();
                        break;

                    case VMSTaskType.PlaybackDownloadTask:
                    case VMSTaskType.PlaybackDownloadStopTask:
                    case VMSTaskType.PlaybackDownloadBackTask:
                        strTitle = LanguageDefines._objRecord.ToString();
                        break;

                    case VMSTaskType.RecordTask:
                        strTitle = LanguageDefines._objHelp.ToString();
                        break;

                    default:
                        strTitle = LanguageDefines._objNotice.ToString();
                        break;
                }

                NotifyData objContent = new NotifyData();
                objContent.ViewUniqueID = sViewUniqueKey;
                objContent.DevUniqueID = sDevUniqueKey;
                objContent.OperateType = nDevTaskOperateType;
                objContent.Title = strTitle;
                objContent.Content = sNoticeContent;
                objContent.ProcStartCmd = sProcessStartCmd;

                // The result is whatever OperateConfirmViewModule.NewConfirmWindow reports; an
                // exception anywhere above leaves it false.
                if (OperateConfirmViewModule.NewConfirmWindow(ref objContent, bIsAutoVanish))
                {
                    bRet = true;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return bRet;
        }

        /// <summary>
        /// Moves the week selector between its inline grid and a modal schedule window. A null
        /// selector does nothing, and an empty grid just receives the selector. A non-empty grid is
        /// emptied, the selector is shown in a UriView with the schedule title until that window
        /// closes, and it is then put back into the grid.
        /// </summary>
        public static bool HandleEnlargeWeekSelectView(System.Windows.Controls.Grid objParentGrid, ref UriView objUriView, ref WeekDateSelect objWeekDateSelect)
        {
            bool bRet = false;
            try
            {
                if (objWeekDateSelect == null)
                {
                    return bRet;
                }

                if (objParentGrid != null)
                {
                    // With no children, Clear does nothing and the selector is simply hosted
                    // inline.
                    if (objParentGrid.Children.Count <= 0)
                    {
                        objParentGrid.Children.Clear();
                        objParentGrid.Children.Add(objWeekDateSelect);
                    }
                    else
                    {
                        // Every child is removed, not just the selector, because a WPF element can
                        // have only one parent and must leave the grid before the dialog can host
                        // it; only the selector is added back afterwards.
                        objParentGrid.Children.Clear();

                        // 排程window
                        objUriView = new UriView(ref objWeekDateSelect, LanguageDefines._objSchedule.ToString(), 1024d,
                            -1d);
                        // ShowDialog blocks until the window closes, and the caller's reference is
                        // then cleared.
                        objUriView.ShowDialog();
                        objUriView = null;

                        objParentGrid.Children.Add(objWeekDateSelect);
                    }
                }
                else
                {
                    // Without a grid, the selector is only shown in the modal window and is not
                    // re-hosted anywhere afterwards.
                    objUriView = new UriView(ref objWeekDateSelect, LanguageDefines._objSchedule.ToString(), 1024d,
                        -1d);
                    objUriView.ShowDialog();
                    objUriView = null;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return bRet;
        }

        public static void GeneratePic(ref System.Drawing.Bitmap objBitmap, ref MRECT rect, int rectWidth, int rectHeight, string sPicName)
        {
        }

        /// <summary>
        /// BtnUIChgEnable属性值变化是否为设为true
        /// </summary>
        /// <param name="objEventArgs"></param>
        /// <returns></returns>
        public static bool IsUIChgEnableAbilityToTrue(ref DependencyPropertyChangedEventArgs objEventArgs)
        {
            try
            {
                // A null or non-bool new value counts as false, so only a change to a boxed true
                // returns true.
                if (!(objEventArgs.NewValue is bool))
                {
                    return false;
                }

                return (bool)objEventArgs.NewValue;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return false;
        }

        /// <summary>
        /// 判断事件触发是否能成功
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public static bool IsUIChgEnableAbilityToTrue(object sender)
        {
            try
            {
                if (sender == null)
                {
                    return false;
                }

                // UserControl senders count when visible and CheckBox senders when checked, where
                // an indeterminate null state counts as false. Any other type returns false.
                if (sender is System.Windows.Controls.UserControl)
                {
                    UIElement objElement = sender as UIElement;
                    return objElement != null && objElement.Visibility == Visibility.Visible;
                }
                else if (sender is System.Windows.Controls.CheckBox)
                {
                    System.Windows.Controls.CheckBox objCheckBox = sender as System.Windows.Controls.CheckBox;
                    return objCheckBox.IsChecked == true;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return false;
        }

        /// <summary>
        /// 获取顶级窗口
        /// </summary>
        /// <returns></returns>
        static private Window GetTopWindow()
        {
            Window objTopWindow = null;
            try
            {
                // DialogHelper.GetWindowFromHwnd matches the foreground handle against a WPF
                // window; a null result is replaced by the main window further down.
                IntPtr hwnd = GetForegroundWindow();
                objTopWindow = DialogHelper.GetWindowFromHwnd(hwnd);

                // Blocks the calling thread for 100 ms on every call, including each
                // SetWndPopupStyle call made without an explicit parent.
                System.Threading.Thread.Sleep(100);
                MainWindowModule objMainWindowModule = null;
                // When the main window module check fails, null is returned and SetWndPopupStyle
                // then shows the popup centred on screen and in the taskbar.
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return null;
                }

                if (objMainWindowModule == null)
                {
                    return null;
                }

                // 主窗口
                if (!objMainWindowModule._IsVMSLoaded && objTopWindow == System.Windows.Application.Current.MainWindow)
                {
                    objTopWindow = null;
                }

                // 避免在启动阶段有什么异常情况导致取不到理想窗口
                if (objTopWindow == null)
                {
                    // Fallback for a missing match, so callers get the main window rather than
                    // null unless the main module check failed.
                    objTopWindow = System.Windows.Application.Current.MainWindow;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return objTopWindow;
        }

        /// <summary>
        /// 设置弹窗风格
        /// </summary>
        /// <param name="objViewWnd"></param>
        /// <param name="bIsShowInTaskBar"></param>
        /// <param name="bTopMost"></param>
        static public void SetWndPopupStyle(Window objViewWnd, bool bIsShowInTaskBar = false, bool bTopMost = false, bool bIsNeedSetParent = true,
            Window objSetToParentWnd = null, bool bIsShowActive = true)
        {
            try
            {
                // An explicit parent skips the foreground lookup and its 100 ms delay.
                Window topWnd = objSetToParentWnd == null ? GetTopWindow() : objSetToParentWnd;

                // Requesting taskbar display, or having no parent, leads to a screen-centred
                // window that this method leaves without an owner.
                if (bIsShowInTaskBar || topWnd == null)
                {
                    objViewWnd.ShowInTaskbar = true;
                    objViewWnd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
                else
                {
                    if (bIsNeedSetParent)
                    {
                        // Owner is assigned only when DialogHelper.IsUIElementEnable accepts the
                        // parent. An owned window stays above its owner and is minimized with it,
                        // which is why it is kept out of the taskbar.
                        if (DialogHelper.IsUIElementEnable(topWnd))
                        {
                            objViewWnd.Owner = topWnd;
                        }

                        objViewWnd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        objViewWnd.ShowInTaskbar = false;
                    }
                    else
                    {
                        objViewWnd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        objViewWnd.ShowInTaskbar = true;
                    }
                }

                // ShowActivated is only ever turned off here; passing true leaves the window's
                // existing value.
                if (!bIsShowActive)
                {
                    objViewWnd.ShowActivated = false;
                }

                // Topmost is always overwritten, so a window already topmost loses it unless
                // bTopMost is true. WindowStartupLocation takes effect only when a window is first
                // shown, so this method must run before Show or ShowDialog.
                objViewWnd.Topmost = bTopMost;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }
    }
}

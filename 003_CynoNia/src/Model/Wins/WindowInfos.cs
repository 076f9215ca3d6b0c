/*
 * Gathers facts about the machine and its displays: whether a video controller exists, a hardware
 * identifier, the OS caption and version, a mapped OS name, and the main window's startup size and
 * position. The size methods read the saved width or height from LocalConfigHelper. When none is
 * saved, they derive one from the design size and the primary work area and write it back. The
 * position method keeps or centers the saved left/top, judged against the combined monitor bounds
 * that GetCurrentScreenInfo returns. The identifier and version lookups query WMI once and keep
 * the result in static fields, so later calls skip the query. The instance properties raise change
 * notifications through the base module so the status bar can bind to them.
 */
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.MVVM;
using System;
using System.Drawing;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Forms;

namespace CynoNia.Model.Wins
{
    /// <summary>
    /// 获取当前电脑的信息
    /// 只判断是不是指定系统版本名称
    /// </summary>
    public class WindowInfos : IVYBaseMvvmModule
    {
        /// <summary>
        /// 使用win32 api 来确认是否安装了指定的软件
        /// </summary>
        /// <param name="szProduct"></param>
        /// <returns></returns>
        [DllImport("Msi.dll", SetLastError = true)]
        public static extern int MsiQueryProductState(string szProduct);

        /// <summary>
        /// Install states MsiQueryProductState returns (Windows Installer values).
        /// </summary>
        public enum InstallState_Enum
        {
            /// <summary>
            /// The product is installed for the current user.
            /// </summary>
            INSTALLSTATE_DEFAULT = 5,
        }

        /// <summary>
        /// 判断是否有GPU图形处理器。
        /// </summary>
        /// <returns></returns>
        public static bool HasGPU()
        {
            // Stays false unless WMI returns at least one Win32_VideoController instance; a failed
            // query also leaves it false.
            bool hasGPU = false;
            try
            {
                // Any video controller counts, including a basic display adapter, so this reports
                // presence of a display device rather than its capabilities.
                ManagementObjectSearcher objSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                foreach (ManagementObject objItem in objSearcher.Get())
                {
                    if (objItem != null)
                    {
                        hasGPU = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; the method still returns whatever hasGPU held when
                // the query failed.
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return hasGPU;
        }

        /// <summary>
        /// 重新计算窗体应该再显示器的位置
        /// </summary>
        public static void GetWindowLeftTopStyleAtLoad(double nWidth, double nHeight , out double nLeft , out double nTop)
        {
            // These zeros are what the caller gets if reading the config or the screen bounds
            // throws.
            nLeft = 0.0f;
            nTop = 0.0f;
            try
            {
                int nWndLeft         = LocalConfigHelper._MainWndLeftPosition;
                int nWndTop          = LocalConfigHelper._MainWndTopPosition;
                bool bIsAlwaysCenter = LocalConfigHelper._IsMainWndAlwaysCenter;
                // Only the combined bounds of all monitors are used below; the current screen and
                // the screen count are ignored here.
                GetCurrentScreenInfo(nWndLeft, nWndTop ,
                    out System.Windows.Forms.Screen objCurrentScreen, out int nScreenCount, 
                    out double nMinLeft, out double nMaxLeft, out double nMinTop, out double nMaxTop); 

                // The saved left is replaced by a horizontally centered value when centering is
                // forced, when it lies at or left of the leftmost monitor edge, or when it reaches
                // two thirds of the rightmost edge. Example: one 1920-wide monitor gives a
                // threshold of 1280, so a saved left of 1400 becomes (1920 - 800) / 2 = 560 for an
                // 800-wide window, assuming a work area 1920 wide. A saved left of exactly 0 also
                // recenters, because 0 <= nMinLeft.
                nLeft = (bIsAlwaysCenter || nWndLeft <= nMinLeft || nWndLeft >= nMaxLeft * 2 / 3) ? Math.Abs((SystemParameters.WorkArea.Width - nWidth)) / 2 : nWndLeft;
                // Same rule vertically. Centering uses the primary work area's height even when
                // the saved position is on another monitor; Math.Abs keeps the result non-negative
                // when the window is taller than the work area.
                nTop  = (bIsAlwaysCenter || nWndTop <= nMinTop || (nWndTop >= nMaxTop * 2 / 3)) ? (Math.Abs(SystemParameters.WorkArea.Height - nHeight)) / 2 : nWndTop;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
        }

        /// <summary>
        /// 获取当前窗体的宽度需要的样式
        /// </summary>
        /// <param name="nDesignWidth"></param>
        /// <param name="nWidth"></param>
        public static void GetWindowWidthStyleAtLoad(double nDesignWidth, out double nWidth)
        {
            // Fallback width returned only if something below throws.
            nWidth = 600;
            try
            {
                // The width cap is the primary work area, raised to a floor of 800 so a small work
                // area never yields a width under 800.
                double nWinWidth = Math.Abs(SystemParameters.WorkArea.Width);
                if (nWinWidth < 800)
                {
                    nWinWidth = 800;
                }
                int nMainWidth = LocalConfigHelper._MainWndWidth;
                // A stored width of zero or less means no width has been saved yet; any positive
                // stored value is returned as is, even if it exceeds the current screen.
                if (nMainWidth <= 0)
                {
                    if (nDesignWidth <= nWinWidth)
                    {
                        nMainWidth = (int)nDesignWidth;
                        // The computed width is written back to config, so later loads take the
                        // stored-width path.
                        LocalConfigHelper._MainWndWidth = nMainWidth;
                    }
                    else
                    {
                        // Example: a design width of 1200 on a 1024-wide work area stores and
                        // returns 1024.
                        nMainWidth = (int)nWinWidth;
                        LocalConfigHelper._MainWndWidth = nMainWidth;
                    }
                }
                nWidth = nMainWidth;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
        }

        /// <summary>
        /// 获取当前窗体的高度需要的样式
        /// </summary>
        /// <param name="nDesignHeight"></param>
        /// <param name="nHeight"></param>
        public static void GetWindowHeightStyleAtLoad(double nDesignHeight, out double nHeight)
        {
            // Fallback height returned only if something below throws.
            nHeight = 600;
            try
            {
                // Same scheme as the width method, with a floor of 600 on the work area height.
                double nHeightSize = Math.Abs(SystemParameters.WorkArea.Height);
                if (nHeightSize < 600)
                {
                    nHeightSize = 600;
                }
                int nMainHeight = LocalConfigHelper._MainWndHeight;
                
                // Non-positive stored height triggers a fresh computation; a positive one is used
                // unchanged.
                if (nMainHeight <= 0)
                {
                    if (nDesignHeight <= nHeightSize)
                    {
                        nMainHeight = (int)nDesignHeight;
                        LocalConfigHelper._MainWndHeight = nMainHeight;
                    }
                    else
                    {
                        // Example: a design height of 900 with a 700-high work area stores and
                        // returns 700, while a 500-high work area is raised to 600 and gives 600.
                        nMainHeight = (int)nHeightSize;
                        LocalConfigHelper._MainWndHeight = nMainHeight;
                    }
                }

                nHeight = nMainHeight;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
        }

        /// <summary>
        /// Set to true by the constructor, so a new instance starts out as shown.
        /// </summary>
        bool _bIsShow;
        /// <summary>
        /// 是否显示窗体， 如果是隐藏该值为FALSE。  状态栏颜色需要根据该值 进行处理。
        /// </summary>
        public bool IsShown { 
            get 
            { 
                return _bIsShow;  
            } 
            set 
            { 
                _bIsShow = value;
                // The setter raises a notification on every assignment, even when the value has
                // not changed.
                OnPropertyChanged("IsShown");
            } 
        }

        /// <summary>
        /// Starts false and is changed only through the setter.
        /// </summary>
        bool _bIsLoad;
        /// <summary>
        /// True once the bar's length was captured at load.
        /// </summary>
        public bool IsLoad
        {
            get
            {
                return _bIsLoad;
            }
            set
            {
                _bIsLoad = value;
                OnPropertyChanged("IsLoad");
            }
        }

        // Held as object so the class loads where WPF's GridLength layout is unknown (Mono).
        private object _objGridLength = default(System.Windows.GridLength);

        /// <summary>
        /// 状态栏的网格长度。
        /// </summary>
        public System.Windows.GridLength ObjGridLength
        {
            // Unboxes the stored value; the field starts as a boxed default GridLength, so the
            // cast succeeds before any assignment.
            get { return (System.Windows.GridLength)_objGridLength; }
            set
            {
                // The value is boxed on assignment and a change notification follows.
                _objGridLength = value;
                this.OnPropertyChanged("ObjGridLength");
            }
        }
        /// <summary>
        /// 操作系统名称 
        /// </summary>
        const string Windows2000 = "5.0";
        /// <summary>
        /// These keys are matched by the constructor against a string built from
        /// Environment.OSVersion, which holds major.minor below version 10 and only the major
        /// number from 10 up.
        /// </summary>
        const string WindowsXP   = "5.1";
        const string Windows2003 = "5.2";
        const string Windows2008 = "6.0";
        const string Windows7    = "6.1";
        const string Windows8OrWindows81 = "6.2";
        const string Windows10 = "10";

        /// <summary>
        /// Public names that the constructor stores through SetOSystemName and GetOSystemName
        /// returns.
        /// </summary>
        public const string _sPCVer2000 = "Windows2000";
        public const string _sPCVerWinXP = "WindowsXP";
        public const string _sPCVer2003 = "Windows2003";
        public const string _sPCVer2008 = "Windows2008";
        public const string _sPCVerWin7 = "Windows7";
        public const string _sPCVerWin8 = "Windows8.OrWindows8.1";
        public const string _sPCVerWin10 = "Windows10";

        /// <summary>
        /// 操作系统名称。
        /// </summary>
        private string _sOSystemName;

        /// <summary>
        /// 设置操作系统名称
        /// </summary>
        /// <param name="sOSystemName"></param>
        void SetOSystemName(string sOSystemName)
        {
            try
            {
                // Only assigns; the catch has nothing to intercept beyond a plain field write.
                this._sOSystemName = sOSystemName;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
        }

        /// <summary>
        /// Cache for GetWinPCUuid; once it holds a non-empty value, no further WMI queries are made
        /// for the life of the process.
        /// </summary>
        static string _sWinPCUUId = string.Empty;
        public static string GetMacByNetworkInterface()
        {
            // Never read; results are returned straight from the loop or as the constant below.
            string macAddress = string.Empty;
            try
            {
                // Interfaces are tried in the order the system lists them, and the first one with
                // a non-empty physical address wins, loopback or virtual ones included.
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                for (int nIndex = 0; nIndex < interfaces.Length; nIndex++)
                {
                    // BitConverter renders bytes as uppercase hex pairs joined by dashes, which
                    // are stripped. Example: bytes 00 1A 2B give "00-1A-2B" and then "001A2B".
                    string sMac = BitConverter.ToString(interfaces[nIndex].GetPhysicalAddress().GetAddressBytes()).Replace("-","");
                    if (sMac.Length > 0) return sMac;
                }
            }
            catch (Exception)
            { 
            }
            // Returned when no interface has address bytes or when enumeration throws; the
            // exception is discarded without logging.
            return "000000000000";
        }

        /// <summary>
        /// 获取系统名称
        /// </summary>
        /// <returns></returns>
        public string GetOSystemName()
        {
            try
            {
                // Empty when the constructor's switch found no match for the running version.
                return _sOSystemName;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取当前电脑的唯一值。
        /// </summary>
        /// <returns></returns>
        public static string GetWinPCUuid()
        {
            try
            {
                // A cached non-empty identifier short-circuits the lookup.
                if ((null != _sWinPCUUId) && (_sWinPCUUId.Length > 0))
                {
                    return _sWinPCUUId;
                }
                ManagementClass mcManagementClass = new ManagementClass("Win32_ComputerSystemProduct");
                ManagementObjectCollection tempCollection = mcManagementClass.GetInstances();
                foreach (ManagementObject mob in tempCollection)
                {
                    // Each instance overwrites the cache; the loop stops at the first non-empty
                    // UUID.
                    _sWinPCUUId = mob["UUID"].ToString();
                    if ((null != _sWinPCUUId) && (_sWinPCUUId.Length > 0))
                    {
                        break;
                    }
                }
                mcManagementClass.Dispose();
                tempCollection.Dispose();

                // The processor ID is used only when the product UUID query produced nothing.
                if (StringHelper.IsEmpty(_sWinPCUUId))
                {
                    mcManagementClass = new ManagementClass("Win32_Processor");
                    tempCollection = mcManagementClass.GetInstances();
                    foreach (ManagementObject mob in tempCollection)
                    {
                        // Uses the first processor instance with a non-empty ProcessorId.
                        _sWinPCUUId = mob.Properties["ProcessorId"].Value.ToString();
                        if ((null != _sWinPCUUId) && (_sWinPCUUId.Length > 0))
                        {
                            break;
                        }
                    }
                    mcManagementClass.Dispose();
                    tempCollection.Dispose();
                }
            }
            catch (Exception objErr)
            {
                // After a failure, the cache keeps whatever was assigned before the exception, and
                // that value is returned.
                ExceptionHelper.ExceptionParser(false, objErr);
            }
         
            return _sWinPCUUId;
        }

        #region  获取当中操作系统的版本

        static string _sWinSystemVersion = string.Empty;
        /// <summary>
        /// 获取当前操作系统的版本号
        /// </summary>
        /// <returns></returns>
        public static string GetSystemVersion()
        {
            try
            {
                // Cached after the first successful read, so the OS version is queried only once
                // per process.
                if ((null != _sWinSystemVersion) && (_sWinSystemVersion.Length > 0))
                {
                    return _sWinSystemVersion;
                }
                string sCaption = "";
                string sVersion = "";

                ManagementClass mcManagementClass = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection tempCollection = mcManagementClass.GetInstances();
                foreach (ManagementObject mob in tempCollection)
                {
                    sCaption = mob["Caption"].ToString();
                    sVersion = mob["Version"].ToString();
                    // Caches when either part is non-empty. Example: caption "Windows" and version
                    // "6.1.7601" give "Windows_6.1.7601".
                    if (((null != sCaption) && (sCaption.Length > 0)) || ((null != sVersion) && (sVersion.Length > 0)))
                    {
                        _sWinSystemVersion = sCaption + "_" + sVersion;
                        break;
                    }
                }
                mcManagementClass.Dispose();
                tempCollection.Dispose();
            }
            catch (Exception objErr)
            {
                // On failure the cache stays empty, so the next call queries again.
                ExceptionHelper.ExceptionParser(false, objErr);
            }
          
            return _sWinSystemVersion;
        }


        #endregion
        /// <summary>
        /// 初始化当前计算机的系统版本信息
        /// </summary>
        public WindowInfos()
        {
            // The window starts out marked as shown, and the OS name stays empty unless the switch
            // below matches.
            _bIsShow = true;
            _sOSystemName = string.Empty;
            try
            {
                string sOSVersion = string.Empty;
                // Example: version 6.1 builds "6.1" and maps to Windows7; version 10.0 builds only
                // "10" because the minor part is skipped from major 10 up.
                sOSVersion += Environment.OSVersion.Version.Major.ToString();
                if (Environment.OSVersion.Version.Major < 10)
                {
                    sOSVersion += "." + Environment.OSVersion.Version.Minor.ToString();
                }

                switch (sOSVersion)
                {
                    case Windows2000:
                        SetOSystemName(WindowInfos._sPCVer2000);
                        break;
                    case WindowsXP:
                        SetOSystemName(WindowInfos._sPCVerWinXP);
                        break;
                    case Windows2003:
                        SetOSystemName(WindowInfos._sPCVer2003);
                        break;
                    case Windows2008:
                        SetOSystemName(WindowInfos._sPCVer2008);
                        break;
                    case Windows7:
                        SetOSystemName(WindowInfos._sPCVerWin7);
                        break;
                    case Windows8OrWindows81:
                        SetOSystemName(WindowInfos._sPCVerWin8);
                        break;
                    case Windows10:
                        SetOSystemName(WindowInfos._sPCVerWin10);
                        break;
                    // Unlisted versions, such as 6.3, leave the OS name empty.
                    default:
                        break;
                }
            }

            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
        }

        /// <summary>
        /// 获取当前显示器的信息
        /// </summary>
        /// <param name="nXPos"></param>
        /// <param name="nYPos"></param>
        /// <param name="objCurrentScreen"></param>
        /// <param name="nScreenCount"></param>
        /// <param name="nMinLeft"></param>
        /// <param name="nMaxLeft"></param>
        /// <param name="nMinTop"></param>
        /// <param name="nMaxTop"></param>
        public static void GetCurrentScreenInfo(double nXPos, double nYPos, out System.Windows.Forms.Screen objCurrentScreen, out int nScreenCount, out double nMinLeft, out double nMaxLeft, out double nMinTop, out double nMaxTop)
        {
            // These defaults are what the caller sees if the lookup below throws.
            objCurrentScreen = null;
            nScreenCount = 0;
            nMinLeft = 0.0f;
            nMaxLeft = 0.0f;
            nMinTop = 0.0f;
            nMaxTop = 0.0f;
            try
            {
                // Converts the logical WPF point into device pixels using the main window's DPI
                // transform. Identity is used when there is no main window or it is not yet
                // presented. Example: at 150% scaling, (100, 200) becomes (150, 300).
                System.Windows.Media.Matrix objMatrix = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow)?.CompositionTarget?.TransformToDevice ?? System.Windows.Media.Matrix.Identity;
                var deviceDpi = objMatrix.Transform(new System.Windows.Point(nXPos, nYPos));

                // Screen.FromPoint returns the screen containing the point or the nearest one.
                objCurrentScreen = Screen.FromPoint(new System.Drawing.Point((int)deviceDpi.X, (int)deviceDpi.Y));
                if (objCurrentScreen == null)
                {
                    objCurrentScreen = System.Windows.Forms.Screen.PrimaryScreen;
                }
                System.Windows.Forms.Screen[] objAllScreens = System.Windows.Forms.Screen.AllScreens;
                if (objAllScreens.Length > 0)
                {
                    // Seeds the bounds from the first screen so the loop below can widen them into
                    // the bounding box of all monitors.
                    System.Windows.Forms.Screen objItemScreen = System.Windows.Forms.Screen.AllScreens[0];
                    nMinLeft = objItemScreen.Bounds.Left;
                    nMaxLeft = objItemScreen.Bounds.Right;
                    nMinTop = objItemScreen.Bounds.Top;
                    nMaxTop = objItemScreen.Bounds.Bottom;
                }

                nScreenCount = objAllScreens.Length;
                // The counter is 1-based, so nScreenPos stays 0 only if no screen matched. It is
                // used only in the log.
                int nCurrentIndex = 0;
                int nScreenPos = 0;
                foreach (System.Windows.Forms.Screen objItemScreen in objAllScreens)
                {
                    nCurrentIndex++;

                    // A screen matches by device name or identical bounds; if several match, the
                    // last one wins.
                    if ((objCurrentScreen.DeviceName == objItemScreen.DeviceName)
                        || (objItemScreen.Bounds.Equals(objCurrentScreen.Bounds))
                        )
                    {
                        nScreenPos = nCurrentIndex;
                    }
                    // These four comparisons widen the bounds to the union of all monitors, so
                    // with a second monitor left of the primary, nMinLeft becomes negative.
                    if (nMinLeft > objItemScreen.Bounds.Left)
                    {
                        nMinLeft = objItemScreen.Bounds.Left;
                    }
                    if (nMaxLeft < objItemScreen.Bounds.Right)
                    {
                        nMaxLeft = objItemScreen.Bounds.Right;
                    }
                    if (nMinTop > objItemScreen.Bounds.Top)
                    {
                        nMinTop = objItemScreen.Bounds.Top;
                    }
                    if (nMaxTop < objItemScreen.Bounds.Bottom)
                    {
                        nMaxTop = objItemScreen.Bounds.Bottom;
                    }

                    // Logs each monitor's bounds in pixels, numbered from 1.
                    LogHelper.WriteLog("Screen[" + nCurrentIndex.ToString() + "], Left:" + objItemScreen.Bounds.Left.ToString() + ", Right:" + objItemScreen.Bounds.Right.ToString() + ", Top:" + objItemScreen.Bounds.Top.ToString() + ", Bottom:" + objItemScreen.Bounds.Bottom.ToString());
                }

                // Logs the matched screen position alongside the logical and device-pixel
                // coordinates used to find it.
                LogHelper.WriteLog("Current switched screen is:[" + nScreenPos.ToString() + "], Mouse.X[" + nXPos.ToString() + "], Mouse.Y[" + nYPos.ToString() + "], DeviceMartix.X[" + deviceDpi.X.ToString() + "], DeviceMartix.Y[" + deviceDpi.Y.ToString() + "]");
            }
            catch (Exception objErr)
            {
                // Logged only; the out values keep whatever was assigned before the failure.
                ExceptionHelper.ExceptionParser(false, objErr);
            }
        }
    }
}

using CynoNia.Model.Wins;
using System;
using System.Windows.Media;

namespace CynoNia.Defines
{
    /// <summary>
    /// Process-wide view settings and shared brushes, changed at runtime by several windows.
    /// </summary>
    public class VMSViewDefines
    {
        public const int _nWaitUIMillSecs = 1000; /* Normal wait ui refresh*/

        /// <summary>
        /// Overwritten by IVYPublishDefines.RefreshPublishDefines according to brand.
        /// </summary>
        public static bool _bIsAutoStartup = true; /* Autostart Exe When Windows Power on. */
        public static bool _bIsAlwaysCenterScreen = true; /* If true, VMS Windows will be drag to center of screen. */
        public static bool _bIsAutoStartServer = false; /* Autostart to create a server between STS */

        public static bool _bIsErrorDatabase = false;/* Create New Vms.db if a previous one is wrong */
        public static bool _bIsVMSFirstUse = false;

        public static int _nAddDevDataGridUIMode = 0; /* For VMS UX-Ability When Add New Device. */
        public static int _nLiveCruiseLoopPageNum = 2; /* live cruise duration */
        public const int _nPlaybackMaxChanNums = 4; /* Max Channel Number For Playback */
        public static int _nNewDayOccouredExceptionNum = 0; /* Record Exception Number In One Day */
        /// <summary>
        /// Limit paired with _nNewDayOccouredExceptionNum, which counts exceptions per day.
        /// </summary>
        public const int _nNewDayMaxOccouredExceptionNum = 3;
        public static int _nVMSQuitMode = 0; /* 0:Hide VMS When Close VMS, 1:Exit VMS Completely*/
        public static int _nIsRememberQuitVMSMode = 0; /* Remember the user selection for _nVMSQuitMode*/

        /* DefenseArea TimeSpan */
        public static int _nAIFaceFullAlertStartHour = 2;  /* Hour of DefenseArea*/
        public static int _nAIFaceFullAlertEndHour = 5;
        public const int _nDefaultDevGroupIndex = 0; /* VMS Root Directory For Device Group UI */
        public const int _nWndSlowShowMillSecs = 100; /* Slow Animation */
        public const int _nWndAutoVanishMillSecs = 300; /* Auto Vanish Animation */
        public static VMSCloseMode _nVMSCloseMode = VMSCloseMode.HideVMS; /* Latest Close VMS Style*/
        public static VMSLoginMode _nVMSLoginMode = VMSLoginMode.LoginSwitch; /* Latest VMS r/w mode*/
        public static VMSLoginMode _nVMSLastLoginMode = VMSLoginMode.LoginSwitch; /* Latest VMS r/w mode in list box*/

        /// <summary>
        /// A group ID of -1 marks a device without a valid group.
        /// </summary>
        public const long _nNullDevGroupID = -1; /* Can not add or repair */
        public const long _nDefaultDevGroupID = 0;
        public const long _nLocalToCloudDevGroupID = 1;

        /// <summary>
        /// A named mutex is shared system-wide, so changing this name lets a second instance start
        /// alongside an older build.
        /// </summary>
        public const string _sGlobalMutexName = "Windows.AlvoViaTVMS.MainWindow.Mutex";

        public static string _sLatestLocalLoginedAccount = string.Empty; /* User input/remember account */
        public static string _sLatestCloudLoginedAccount = string.Empty; /* User input/remember account */
        public static string _sP2PDispatchSrv = string.Empty; /* Server ip:prot for login p2p cloud */
        public static string _sVMSVersion = string.Empty; /* VMS release version */

        public static string _sSavedLanguage = LanguageString.Language_En; /*default language is English*/
        public static string _sExceptionTime = string.Empty; /* Latest trigger exception time */

        /// <summary>
        /// These brushes start as null and must be created before any interface code reads them.
        /// They are kept as objects so the class loads where WPF is absent (Mono).
        /// </summary>
        private static readonly object[] _szBrushes = new object[18];
        public static SolidColorBrush _greenbrush { get { return (SolidColorBrush)_szBrushes[0]; } set { _szBrushes[0] = value; } }
        public static SolidColorBrush _bluebrush { get { return (SolidColorBrush)_szBrushes[1]; } set { _szBrushes[1] = value; } }
        public static SolidColorBrush _bluetextbrush { get { return (SolidColorBrush)_szBrushes[2]; } set { _szBrushes[2] = value; } }
        public static SolidColorBrush _graytextbrush { get { return (SolidColorBrush)_szBrushes[3]; } set { _szBrushes[3] = value; } }
        public static SolidColorBrush _grayborderbrush { get { return (SolidColorBrush)_szBrushes[4]; } set { _szBrushes[4] = value; } }
        public static SolidColorBrush _lightredbrush { get { return (SolidColorBrush)_szBrushes[5]; } set { _szBrushes[5] = value; } }
        public static SolidColorBrush _redbrush { get { return (SolidColorBrush)_szBrushes[6]; } set { _szBrushes[6] = value; } }
        public static SolidColorBrush _whitebrush { get { return (SolidColorBrush)_szBrushes[7]; } set { _szBrushes[7] = value; } }
        public static SolidColorBrush _graybrush { get { return (SolidColorBrush)_szBrushes[8]; } set { _szBrushes[8] = value; } }
        public static SolidColorBrush _grayInvalidBrush { get { return (SolidColorBrush)_szBrushes[9]; } set { _szBrushes[9] = value; } }
        public static SolidColorBrush _blackbrush { get { return (SolidColorBrush)_szBrushes[10]; } set { _szBrushes[10] = value; } }
        public static SolidColorBrush _HLbarbrush { get { return (SolidColorBrush)_szBrushes[11]; } set { _szBrushes[11] = value; } }
        public static SolidColorBrush _objNorvenixThemeBrush { get { return (SolidColorBrush)_szBrushes[12]; } set { _szBrushes[12] = value; } }
        public static SolidColorBrush _objIvyThemeBrush { get { return (SolidColorBrush)_szBrushes[13]; } set { _szBrushes[13] = value; } }
        public static SolidColorBrush _objIvyIMEIThemeBrush { get { return (SolidColorBrush)_szBrushes[14]; } set { _szBrushes[14] = value; } }
        public static SolidColorBrush _objNorvenixThemeTransparentBrush { get { return (SolidColorBrush)_szBrushes[15]; } set { _szBrushes[15] = value; } }
        public static SolidColorBrush _objIvyThemeTransparentBrush { get { return (SolidColorBrush)_szBrushes[16]; } set { _szBrushes[16] = value; } }
        public static SolidColorBrush _objIvyIMEIThemeTransparentBrush { get { return (SolidColorBrush)_szBrushes[17]; } set { _szBrushes[17] = value; } }
    }
}

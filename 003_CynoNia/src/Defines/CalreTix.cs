using System;
using System.Globalization;
using CynoNia.SDK;

namespace CynoNia.Defines
{
    /// <summary>
    /// Process-wide state shared by the parts: the program folder, fixed times, and the cached
    /// values of the local settings that LocalConfigHelper reads and writes.
    /// </summary>
    public class CalreTix
    {
        #region paths and filters
        /// <summary>
        /// Folder of the running program, ending with a separator.
        /// </summary>
        public static string _sAppPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string _sChooseBinFile = "Bin File (*.bin)|*.bin";
        public static string _sChooseZipFile = "Zip File (*.zip)|*.zip";
        public static string _sChooseUpdateFile = "Update File (*.bin;*.zip)|*.bin;*.zip";
        #endregion

        #region times
        public static DateTime _obj1970Time = new DateTime(1970, 1, 1, 0, 0, 0);
        public static long _n1970TimeTicks = _obj1970Time.Ticks;
        public static DateTime _objNowZeroClockTime = DateTime.Today;
        public static long _nOneDayMillSecTicks = 24L * 60 * 60 * 1000;
        public static CultureInfo _objLocalCultureInfo = CultureInfo.CurrentCulture;
        public static CultureInfo _objUSCultureInfo = new CultureInfo("en-US");
        #endregion

        #region run state
        public static bool _bIsMainProcessQuitFlag = false;
        public static bool _bFFMpegTestWriteYUV = false;
        public static ALVOVIA_RECORD_TYPE _objRecordType = ALVOVIA_RECORD_TYPE.ALVOVIA_RECORD_AVI;
        #endregion

        #region cached local settings
        public static FactoryLoginType _nFactoryLoginType;
        public static VMSVideoStreamType _nVMSVideoSavedStreamType;
        public static VMSVideoStreamType _nVMSVideoUIStreamType;
        public static int _nIsEnableDebugLog = 0;
        public static int _nDebugLogWriteFilter = 0;
        public static int _nLiveCruiseTimeOut = 0;
        public static int _nSoftwareType = 0;
        public static bool _bIsTestUrl = false;
        public static bool _bIsUseSecurityUrl = false;
        public static bool _bIsManualRecord = false;
        public static bool _bIsHighCPUReminder = true;
        public static bool _bIsHardwareDecode = false;
        public static bool _bIsFactoryToolMainStreamType = false;
        public static bool _bIsEnableScheduleRecord = false;
        public static bool _bIsUseAccountToLoginVMS = false;
        public static bool _bIsUnifiedRecord = false;
        public static bool _bIsEnableLocalRecord = false;
        public static bool _bIsEnableAlarmSound = false;
        public static bool _bIsAlarmCapture = false;
        /// <summary>
        /// Weekly record schedule, one entry per day.
        /// </summary>
        public static long[] _szRecordScheduleTime = new long[7];
        #endregion
    }
}

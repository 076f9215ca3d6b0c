/*
 * Holds process-wide static state: the program folder, file dialog filters, fixed reference times,
 * run flags and cached copies of local settings. InitCommonDefines runs at start, reads each
 * setting through LocalConfigHelper and then works out the stream type the live views open.
 * CalcLiveShownPageInfos maps a layout to its window count, and CalcNewLiveStyle uses that count
 * in auto mode to choose the main or sub stream. All fields are public statics with no locking, so
 * any part of the program reads and writes them directly.
 */
using System;
using System.Globalization;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CynoNia.Defines
{
    /// <summary>
    /// Process-wide state shared by the parts: the program folder, fixed times, and the cached
    /// values of the local settings that LocalConfigHelper reads and writes.
    /// </summary>
    public class GlobalDefines
    {
        #region paths and filters
        /// <summary>
        /// Folder of the running program, ending with a separator.
        /// </summary>
        public static string _sAppPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Filters use the file dialog format: a description, a bar, then the patterns, with
        /// several patterns separated by semicolons.
        /// </summary>
        public static string _sChooseBinFile = "Bin File (*.bin)|*.bin";
        public static string _sChooseZipFile = "Zip File (*.zip)|*.zip";
        public static string _sChooseUpdateFile = "Update File (*.bin;*.zip)|*.bin;*.zip";
        #endregion

        #region times
        /// <summary>
        /// Midnight on 1 January 1970 with unspecified kind. _n1970TimeTicks below holds its tick
        /// count, so an epoch offset can be found by subtraction.
        /// </summary>
        public static DateTime _obj1970Time = new DateTime(1970, 1, 1, 0, 0, 0);
        public static long _n1970TimeTicks = _obj1970Time.Ticks;
        /// <summary>
        /// Set when the class is first used and refreshed in InitCommonDefines; it does not roll
        /// over at midnight by itself.
        /// </summary>
        public static DateTime _objNowZeroClockTime = DateTime.Today;
        /// <summary>
        /// One day in milliseconds: 24 × 60 × 60 × 1000 = 86,400,000, computed as a long.
        /// </summary>
        public static long _nOneDayMillSecTicks = 24L * 60 * 60 * 1000;
        public static CultureInfo _objLocalCultureInfo = CultureInfo.CurrentCulture;
        /// <summary>
        /// Built once; unlike _objLocalCultureInfo, it does not change with the user's regional
        /// settings.
        /// </summary>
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

        #region calc
        /// <summary>
        /// Fills the cached local settings from the settings store and works out the live
        /// stream type the views use; called once at start.
        /// </summary>
        public static void InitCommonDefines()
        {
            try
            {
                // Reads today's date again so the midnight reference matches the day
                // InitCommonDefines runs, not the moment the class was loaded.
                _objNowZeroClockTime = DateTime.Today;
                // Each of these properties is read only for what its getter does; the returned
                // value is discarded.
                _ = LocalConfigHelper._IsEnableDebugLog;
                _ = LocalConfigHelper._ShowDebugLog;
                _ = LocalConfigHelper._LiveCruiseTime;
                _ = LocalConfigHelper._SoftwareType;
                _ = LocalConfigHelper._FactoryLoginType;
                _ = LocalConfigHelper._UseTestCloud;
                _ = LocalConfigHelper._UseSecurityCloud;
                _ = LocalConfigHelper._IsHighCPUReminder;
                _ = LocalConfigHelper._IsUnifiedRecord;
                _ = LocalConfigHelper._IsAlarmRecord;
                _ = LocalConfigHelper._IsAlarmCapture;
                _ = LocalConfigHelper._IsFactoryToolMainStreamType;
                _ = LocalConfigHelper._RecordSchedules;
                _ = LocalConfigHelper._IsEnableScheduleRecord;
                _ = LocalConfigHelper._IsEnableCloudAlarmSound;
                _ = LocalConfigHelper._IsEnableLocalRecord;
                _ = LocalConfigHelper._IsUseAccountToAccessVMS;
                // The saved preview stream and the saved live layout are the only settings used
                // here; together they set _nVMSVideoUIStreamType.
                VMSVideoStreamType nSavedStreamType = LocalConfigHelper._PreviewStreamType;
                VideoListStyle nLiveStyle = LocalConfigHelper._LiveVideoListStyle;
                // The saved layout is passed as both the old and the new layout.
                CalcNewLiveStyle(nLiveStyle, nLiveStyle, nSavedStreamType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Windows shown on one live page for a layout; a layout not listed shows one.
        /// </summary>
        public static void CalcLiveShownPageInfos(VideoListStyle nLiveStyle, out int nOnePageWndNums)
        {
            // Set before the try so the out value is 1 even if the switch throws.
            nOnePageWndNums = 1;
            try
            {
                switch (nLiveStyle)
                {
                    case VideoListStyle._1x2Style: nOnePageWndNums = 2; break;
                    case VideoListStyle._2x2Style: nOnePageWndNums = 4; break;
                    case VideoListStyle._2x3Style: nOnePageWndNums = 6; break;
                    case VideoListStyle._3x3Style: nOnePageWndNums = 9; break;
                    case VideoListStyle._3x4Style: nOnePageWndNums = 12; break;
                    case VideoListStyle._4x4Style: nOnePageWndNums = 16; break;
                    case VideoListStyle._4x5Style: nOnePageWndNums = 20; break;
                    case VideoListStyle._5x5Style: nOnePageWndNums = 25; break;
                    case VideoListStyle._5x6Style: nOnePageWndNums = 30; break;
                    case VideoListStyle._6x6Style: nOnePageWndNums = 36; break;
                    case VideoListStyle._8x8Style: nOnePageWndNums = 64; break;
                    case VideoListStyle._9x9Style: nOnePageWndNums = 81; break;
                    case VideoListStyle._10x10Style: nOnePageWndNums = 100; break;
                    case VideoListStyle._11x11Style: nOnePageWndNums = 121; break;
                    case VideoListStyle._12x12Style: nOnePageWndNums = 144; break;
                    // The L_ and M_ layouts give their window count directly rather than rows
                    // times columns; for example, _L_8Style gives 8.
                    case VideoListStyle._L_6Style: nOnePageWndNums = 6; break;
                    case VideoListStyle._L_8Style: nOnePageWndNums = 8; break;
                    case VideoListStyle._L_10Style: nOnePageWndNums = 10; break;
                    case VideoListStyle._L_12Style: nOnePageWndNums = 12; break;
                    case VideoListStyle._M_13Style: nOnePageWndNums = 13; break;
                    // Any layout not listed counts as one window.
                    default: nOnePageWndNums = 1; break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Works out the stream the live windows open (_nVMSVideoUIStreamType) for a layout: the
        /// saved main or sub stream as chosen; in auto mode the main stream for a one-window
        /// layout, the sub stream for more windows.
        /// </summary>
        public static void CalcNewLiveStyle(VideoListStyle nOldLiveStyle, VideoListStyle nNewLiveStyle, VMSVideoStreamType nSavedStreamType)
        {
            try
            {
                // A fixed main or sub choice is used as saved, whatever the layout.
                if (nSavedStreamType != VMSVideoStreamType.AutoMode)
                {
                    _nVMSVideoUIStreamType = nSavedStreamType;
                    return;
                }
                CalcLiveShownPageInfos(nNewLiveStyle, out int nOnePageWndNums);
                // For example, _2x2Style gives 4 windows, so auto mode opens the sub stream; an
                // unlisted layout gives 1 and opens the main stream.
                _nVMSVideoUIStreamType = nOnePageWndNums <= 1 ? VMSVideoStreamType.MainStream : VMSVideoStreamType.SubStream;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True when the per-frame video test logs are written (video debug log allowed).
        /// </summary>
        public static bool IsUseTestLogUI()
        {
            try
            {
                // Depends only on LogHelper's privilege check for the video debug filter; an
                // exception reads as false.
                return LogHelper.CheckIsDebugPrivilege(LogWriteFilter._nVideoDebugLog);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        #endregion
    }
}

/*
 * Builds fixed lookup tables that map a list index, or a device value, to the text a set-up view
 * shows. Every table is a public static field filled once when the type is first used, mostly by
 * one of the private generator methods below. Texts read at that moment, such as the invariant
 * month and day names or LanguageDefines._sMinutes, are copied into the strings then and are not
 * refreshed later. Any exception thrown by a generator surfaces as a failure to initialize the
 * whole type.
 */
using System.Collections.Generic;
using System.Globalization;

namespace CynoNia.Defines
{
    /// <summary>
    /// Fixed value lists shown in the set-up views, keyed by list index.
    /// </summary>
    public class CommonDictionary
    {
        /// <summary>
        /// With nFrom at 0 each key equals its number, and "00" pads single digits, so key 7 maps
        /// to "07".
        /// </summary>
        public static Dictionary<int, string> _dic0To23Number = GenNumbers(0, 23, "00");
        public static Dictionary<int, string> _dic0To59Number = GenNumbers(0, 59, "00");
        /// <summary>
        /// GenNumbers shifts the keys by nFrom, so key 0 maps to "1" and key 11 to "12"; format "0"
        /// adds no padding.
        /// </summary>
        public static Dictionary<int, string> _dic1To12Number = GenNumbers(1, 12, "0");
        public static Dictionary<int, string> _dic1To30Number = GenNumbers(1, 30, "0");

        /// <summary>
        /// January first.
        /// </summary>
        public static Dictionary<int, string> _dicMonth = GenNames(DateTimeFormatInfo.InvariantInfo.MonthNames, 12);

        /// <summary>
        /// Sunday first, as DayOfWeek.
        /// </summary>
        public static Dictionary<int, string> _dicWeekDay = GenNames(DateTimeFormatInfo.InvariantInfo.DayNames, 7);

        /// <summary>
        /// Week ordinals keyed from 0, with index 4 meaning the last such weekday of the month.
        /// </summary>
        public static Dictionary<int, string> _dicWhichWeek = new Dictionary<int, string>
        {
            { 0, "1st" }, { 1, "2nd" }, { 2, "3rd" }, { 3, "4th" }, { 4, "Last" },
        };

        /// <summary>
        /// Public time servers; the last entry stands for a server the user types in.
        /// </summary>
        public static Dictionary<int, string> _dicNVRNtpServer = new Dictionary<int, string>
        {
            { 0, "pool.ntp.org" }, { 1, "time.windows.com" }, { 2, "time.nist.gov" }, { 3, "Custom" },
        };

        /// <summary>
        /// Device time zones, keyed by seconds west of UTC as devices send them (the device time
        /// views' list).
        /// </summary>
        public static Dictionary<int, string> _dicTimeZone = GenTimeZones(new int[]
        {
            43200, 39600, 36000, 32400, 28800, 25200, 21600, 18000, 14400, 12600, 10800, 7200, 3600, 0, -3600, -7200, -10800, -12600, -14400, -16200, -18000, -19800, -20700, -21600, -23400, -25200, -28800, -32400, -34200, -36000, -39600, -43200, -46800
        });

        /// <summary>
        /// DST lead times, list index first (RennoRexConverter.GetDSTAheadOfTimeUI): four entries,
        /// and two for the recorders that take only 30 and 60 minutes.
        /// </summary>
        public static Dictionary<int, string> _dicDSTAheadTime = GenMinutes(new int[] { 30, 60, 90, 120 });
        /// <summary>
        /// Keys 0 and 1 match the first two entries of _dicDSTAheadTime, so an index chosen in
        /// either list means the same minutes.
        /// </summary>
        public static Dictionary<int, string> _dicIVYDSTAheadTime = GenMinutes(new int[] { 30, 60 });

        /// <summary>
        /// Idle minutes before a camera returns to its guard position.
        /// </summary>
        public static Dictionary<int, string> _dicPTZStartupTime = GenMinutes(new int[] { 1, 5, 10, 15, 30, 60 });

        /// <summary>
        /// Automatic reboot days: 0 never (no time), 1 every day, then each weekday from Sunday.
        /// </summary>
        public static Dictionary<int, string> _dicRebootSchedule = GenRebootSchedule();

        /// <summary>
        /// Device log texts, keyed by the log type (IVYLogType).
        /// </summary>
        public static Dictionary<int, string> _dicLogType = new Dictionary<int, string>
        {
            { (int)DeviceDefines.IVYLogType.IOAlarm, "IO Alarm" },
            { (int)DeviceDefines.IVYLogType.MotionAlarmStart, "Motion Alarm" },
            { (int)DeviceDefines.IVYLogType.VideoLost, "Video Lost" },
            { (int)DeviceDefines.IVYLogType.HDDError, "HDD Error" },
            { (int)DeviceDefines.IVYLogType.HDDLost, "HDD Lost" },
            { (int)DeviceDefines.IVYLogType.HDDFull, "HDD Full" },
            { (int)DeviceDefines.IVYLogType.Format, "HDD Format" },
            { (int)DeviceDefines.IVYLogType.UserLogin, "User Login" },
            { (int)DeviceDefines.IVYLogType.ParamSet, "Set Parameters" },
            { (int)DeviceDefines.IVYLogType.ProcessRestart, "Process Restart" },
            { (int)DeviceDefines.IVYLogType.SystemRestart, "System Restart" },
            { (int)DeviceDefines.IVYLogType.Backup, "Video Backup" },
            { (int)DeviceDefines.IVYLogType.Record, "Manual Record" },
            { (int)DeviceDefines.IVYLogType.SystemException, "System Exception" },
            { (int)DeviceDefines.IVYLogType.OperateException, "Operate Exception" },
            { (int)DeviceDefines.IVYLogType.UserQuit, "User Quit" },
            { (int)DeviceDefines.IVYLogType.Upgrade, "Firmware Upgrade" },
            { (int)DeviceDefines.IVYLogType.HumanAlarmStart, "PIR Alarm" },
            { (int)DeviceDefines.IVYLogType.CarAlarmStart, "External Alarm" },
            { (int)DeviceDefines.IVYLogType.MotionAlarmEnd, "Motion Alarm End" },
            { (int)DeviceDefines.IVYLogType.HumanAlarmEnd, "PIR Alarm End" },
            { (int)DeviceDefines.IVYLogType.CarAlarmEnd, "External Alarm End" },
            { (int)DeviceDefines.IVYLogType.MediaLossStart, "Media Loss" },
            { (int)DeviceDefines.IVYLogType.MediaLossEnd, "Media Loss End" },
            { (int)DeviceDefines.IVYLogType.SeparatedMoveStart, "Separated Move" },
            { (int)DeviceDefines.IVYLogType.SeparatedMoveEnd, "Separated Move End" },
        };

        /// <summary>
        /// Keys each zone by its seconds-west value unchanged, and builds the label from minutes
        /// east, which is the negated value. For example, -19800 gives 330 minutes east and the
        /// label "(GMT+05:30)", while 43200 gives -720 and "(GMT-12:00)". A repeated input value
        /// makes Add throw.
        /// </summary>
        private static Dictionary<int, string> GenTimeZones(int[] szSecondsWest)
        {
            var dicZones = new Dictionary<int, string>();
            foreach (int nSecondsWest in szSecondsWest)
            {
                // Integer division truncates toward zero, so a value that is not a multiple of 60
                // would lose its leftover seconds. Every value listed above is a whole number of
                // minutes.
                int nMinutesEast = -nSecondsWest / 60;
                dicZones.Add(nSecondsWest, nMinutesEast == 0 ? "(GMT)" :
                    string.Format("(GMT{0}{1:00}:{2:00})", nMinutesEast > 0 ? "+" : "-", System.Math.Abs(nMinutesEast) / 60, System.Math.Abs(nMinutesEast) % 60));
            }
            return dicZones;
        }

        /// <summary>
        /// The key is the position in szMinutes, not the minute count. With {30, 60, 90, 120}, key
        /// 2 maps to "90" followed by a space and the minutes text.
        /// </summary>
        private static Dictionary<int, string> GenMinutes(int[] szMinutes)
        {
            var dicMinutes = new Dictionary<int, string>();
            for (int i = 0; i < szMinutes.Length; i++)
            {
                dicMinutes.Add(i, szMinutes[i] + " " + LanguageDefines._sMinutes);
            }
            return dicMinutes;
        }

        /// <summary>
        /// Keys 0 and 1 are the fixed choices. Keys 2 to 8 follow DayNames from Sunday, so key 2 is
        /// "Every Sunday" and key 8 is "Every Saturday".
        /// </summary>
        private static Dictionary<int, string> GenRebootSchedule()
        {
            var dicDays = new Dictionary<int, string> { { 0, "Never" }, { 1, "Every Day" } };
            for (int i = 0; i < 7; i++)
            {
                dicDays.Add(i + 2, "Every " + DateTimeFormatInfo.InvariantInfo.DayNames[i]);
            }
            return dicDays;
        }

        /// <summary>
        /// Key i - nFrom puts nFrom at index 0 and nTo at index nTo - nFrom. If nTo is less than
        /// nFrom, the table is empty.
        /// </summary>
        private static Dictionary<int, string> GenNumbers(int nFrom, int nTo, string sFormat)
        {
            var dicNumbers = new Dictionary<int, string>();
            for (int i = nFrom; i <= nTo; i++)
            {
                dicNumbers.Add(i - nFrom, i.ToString(sFormat));
            }
            return dicNumbers;
        }

        /// <summary>
        /// Copies the first nCount names, keyed by their position in the array. An nCount larger
        /// than the array would throw while the type initializes.
        /// </summary>
        private static Dictionary<int, string> GenNames(string[] szNames, int nCount)
        {
            var dicNames = new Dictionary<int, string>();
            for (int i = 0; i < nCount; i++)
            {
                dicNames.Add(i, szNames[i]);
            }
            return dicNames;
        }
    }
}

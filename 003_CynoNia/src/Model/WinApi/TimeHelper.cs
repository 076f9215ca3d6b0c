/*
 * Converts times between strings, week numbers, second or millisecond counts, and local, device
 * and UTC clocks. String input goes through GetEnUSDatabaseTimeString, which calls
 * GetEnUSDatabaseTimeStringEx to cut a Chinese weekday token with
 * CutTimeStringByChineseWeekFormat, match a fixed list of exact formats and reformat the result.
 * The zone methods use two offsets: the Dev ones use the local zone's standard BaseUtcOffset, and
 * the PC ones use the current offset including daylight saving. The Calc methods subtract an
 * offset to reach UTC or add one to leave it. Exceptions are logged through
 * ExceptionHelper.ExceptionParser, and the methods fall back to default values.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Windows.Controls;
namespace CynoNia.Model.WinApi
{
    public class TimeHelper
    {
        #region 时间字符串转换
        /// <summary>
        /// Takes two seconds off the end. Subtracting past DateTime.MinValue throws, is logged, and
        /// returns the end unchanged.
        /// </summary>
        public static DateTime GetPlaybackEndTime(DateTime objEndTime)
        {
            try
            {
                return objEndTime.AddSeconds(-2);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return objEndTime;
        }
        /// <summary>
        /// Normalizes a time string into sTimeFormat. When no pattern matches, the Ex call returns
        /// the text itself after the weekday cut, so the result is not always in sTimeFormat.
        /// </summary>
        public static string GetEnUSDatabaseTimeString(string sTime, string sTimeFormat)
        {
            bool bIsParseFailed = true;
            string str = string.Empty;
            try
            {
                str = GetEnUSDatabaseTimeStringEx(sTime, sTimeFormat);
                bIsParseFailed = false;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            finally
            {
                try
                {
                    // bIsParseFailed is cleared only after the Ex call returns. The en-US
                    // current-time fallback therefore applies only when that call throws, not when
                    // the text merely fails to match.
                    if (bIsParseFailed)
                    {
                        str = GetEnUSTimeString(DateTime.Now, "yyyy-MM-dd HH:mm:ss");
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, exception);
                }
            }
            return str;
        }
        /// <summary>
        /// Removes the first weekday token together with the character just before it, which is
        /// taken as a separator. It skips three characters from the start of 星期, or two from the
        /// start of 周. For example, if 星期 starts at index 9, characters 0 to 7 are kept and the
        /// text resumes at index 12. A token at index 0 makes Substring throw, so the string comes
        /// back unchanged. A null input is logged and returned as null.
        /// </summary>
        private static string CutTimeStringByChineseWeekFormat(string sDstTimeString)
        {
            try
            {
                int nIdx = 0;
                string sFinalDstTime = string.Empty;
                string sBeforeWeek = string.Empty;
                string sAfterWeek = string.Empty;
                // 星期 is checked first, so a string holding it is never searched for 周.
                if (sDstTimeString.Contains("星期"))
                {
                    string sSrcTime = sDstTimeString;
                    nIdx = sSrcTime.IndexOf("星期");
                    sBeforeWeek = sSrcTime.Substring(0, nIdx - 1);
                    sAfterWeek = sSrcTime.Substring(nIdx + "星期一".Length);
                    sDstTimeString = sBeforeWeek + sAfterWeek;
                }
                else if (sDstTimeString.Contains("周"))
                {
                    string sSrcTime = sDstTimeString;
                    nIdx = sSrcTime.IndexOf("周");
                    sBeforeWeek = sSrcTime.Substring(0, nIdx - 1);
                    sAfterWeek = sSrcTime.Substring(nIdx + "周一".Length);
                    sDstTimeString = sBeforeWeek + sAfterWeek;
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return sDstTimeString;
        }
        /// <summary>
        /// Formats with the en-US culture, then applies the weekday cut, so a Chinese token written
        /// as a literal in sTimeFormat is removed along with the character before it. An invalid
        /// format string is logged and gives an empty string.
        /// </summary>
        public static string GetEnUSTimeString(DateTime objTime, string sTimeFormat)
        {
            string sTimeString = string.Empty;
            try
            {
                System.IFormatProvider oFormatProvider = new System.Globalization.CultureInfo("en-US");
                sTimeString = objTime.ToString(sTimeFormat, oFormatProvider);
                sTimeString = CutTimeStringByChineseWeekFormat(sTimeString);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return sTimeString;
        }
        /// <summary>
        /// The thread culture is used for parsing and formatting, unless the text holds 星期 or 周,
        /// which switches both to zh-CN. The token is cut before matching, so the ddd patterns can
        /// only match a day name that survives the cut, such as an abbreviated English one under an
        /// English culture. A failure is logged and returns an empty string.
        /// </summary>
        public static string GetEnUSDatabaseTimeStringEx(string sTime, string sTimeFormat)
        {
            string sDstTimeString = string.Empty;
            try
            {
                System.IFormatProvider oFormatProvider = System.Threading.Thread.CurrentThread.CurrentCulture;
                if (StringHelper.Contains(sTime, "星期", System.StringComparison.OrdinalIgnoreCase)
                    || StringHelper.Contains(sTime, "周", System.StringComparison.OrdinalIgnoreCase))
                {
                    oFormatProvider = new System.Globalization.CultureInfo("zh-CN");
                }
                sTime = CutTimeStringByChineseWeekFormat(sTime);
                // In these patterns, '/' and ':' stand for the culture's date and time separators.
                // Single M, d, H, m and s accept one or two digits, so 8:5:0 and 08:05:00 both
                // match. Every pattern ends with hours, minutes and seconds, so text without
                // seconds falls to the else branch.
                string[] formats_0 = {
            "yyyy/M/d H:m:s",
            "yyyy/M/d/ddd H:m:s",
            "yyyy-M-d H:m:s",
            "yyyy-M-d-ddd H:m:s",
            "yyyy.M.d H:m:s",
            "yyyy.M.d.ddd H:m:s",
            "yyyy年M月d日 H:m:s",
            "yyyy年M月d日ddd H:m:s",
            "d-MMM-yyyy H:m:s",
            "d-MMM-yyyy-ddd H:m:s",
            "MM/dd/yyyy H:m:s",
            "MM/dd/yyyy/ddd H:m:s",
            "yyyy M d H:m:s",
            "yyyy M d ddd H:m:s"
            };
                DateTime dt;
                // DateTimeStyles.None rejects leading or trailing white space, so the text must
                // match a pattern exactly apart from digit counts.
                if (DateTime.TryParseExact(sTime, formats_0, oFormatProvider, System.Globalization.DateTimeStyles.None, out dt))
                {

                    Console.WriteLine(string.Format("成功解析 '{0}' 为: {1}", sTime, dt));
                    // The output uses the same provider as the parse, so text that held a Chinese
                    // token is written back with zh-CN names and separators.
                    sDstTimeString = dt.ToString(sTimeFormat, oFormatProvider);
                }
                else
                {
                    Console.WriteLine("无法解析 '" + sTime + "'");
                    // Unmatched text is returned as it stands after the weekday cut, not as it was
                    // passed in.
                    sDstTimeString = sTime;
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return sDstTimeString;
        }

        /// <summary>
        /// With CalendarWeekRule.FirstDay and a Monday start, week 1 is the Monday-to-Sunday row
        /// holding the first day of the year, even if that row has one day. Values therefore reach
        /// 54 in a leap year that starts on a Sunday.
        /// </summary>
        public static int GetWeekOfYear(DateTime dt)
        {
            int nWeekOfYear = 0;
            try
            {
                System.Globalization.GregorianCalendar gc = new System.Globalization.GregorianCalendar();
                nWeekOfYear = gc.GetWeekOfYear(dt, System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Monday);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return nWeekOfYear;
        }
        /// <summary>
        /// Returns the row of the month, counted from 1, that holds objTime. nWeekStart 1 starts
        /// rows on Monday and 2 on Sunday. Any other value returns 0, as does a failure.
        /// </summary>
        public static int GetWeekOfMonth(DateTime objTime, int nWeekStart = 1)
        {
            try
            {
                DateTime objFirstDayTime = Convert.ToDateTime(objTime.Date.Year.ToString() + "-" + objTime.Date.Month + "-" + "1");
                int nFirstDayOfWeekNum = (int)objFirstDayTime.Date.DayOfWeek;
                // DayOfWeek numbers Sunday as 0. Remapping it to 7 puts the 1st's weekday in the
                // range 1 to 7 with Monday as 1, as the formulas expect.
                if (nFirstDayOfWeekNum == 0)
                {
                    nFirstDayOfWeekNum = 7;
                }
                if (nWeekStart == 1)
                {
                    // Example: if the 1st is a Wednesday (3), the 5th, a Sunday, gives (5 + 3 − 2)
                    // / 7 + 1 = 1. The 6th, a Monday, gives (6 + 3 − 2) / 7 + 1 = 2.
                    return (objTime.Date.Day + nFirstDayOfWeekNum - 2) / 7 + 1;
                }
                else if (nWeekStart == 2)
                {
                    return (objTime.Date.Day + nFirstDayOfWeekNum - 1) / 7 + 0;
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return 0;
        }
        /// <summary>
        /// Builds a date from a week-of-month ordinal and a weekday, where nWhichDay uses 0 for
        /// Sunday as in DayOfWeek. Week 1 is the first such weekday in the month and week 5 the
        /// last one. The result begins as the 1st of the month, a week later when the weekday
        /// comes before the 1st's weekday, each branch moves to the Sunday of the asked week row
        /// and adds nWhichDay. If the month creation throws, objTime keeps DateTime.Now.
        /// </summary>
        public static void GetDateTime(int nYear, int nWhichMonth, int nWhichWeek, int nWhichDay, out DateTime objTime)
        {
            objTime = DateTime.Now;
            try
            {
                objTime = new DateTime(nYear, nWhichMonth, 1, 0, 0, 0);
                int nFDayOfWeek = (int)(objTime.DayOfWeek);
                // When the requested weekday comes before the 1st's weekday, starting a week later
                // keeps the later step back to that weekday inside the month.
                if (nWhichDay < nFDayOfWeek)
                {
                    objTime = objTime.AddDays(7);
                }

                // Any value of 1 or less is treated as week 1, and values above 5 behave as 5.
                // Example: with the 1st on a Wednesday (3) and nWhichDay 1 (Monday), the start
                // moved to the 8th, and 8 + (1 − 3) gives the 6th, the first Monday.
                if (nWhichWeek <= 1)
                {
                    objTime = objTime.AddDays(nWhichDay - nFDayOfWeek);
                    return;
                }

                // Jumps to the Sunday that opens the next row. In the Monday example, 8 + (7 − 3)
                // is the 12th, so week 2 gives the 13th. For a Friday (5) no week was added, so 1
                // + 4 is the 5th and week 2 gives the 10th.
                objTime = objTime.AddDays(7 - nFDayOfWeek);
                if (nWhichWeek <= 2)
                {
                    objTime = objTime.AddDays(nWhichDay);
                    return;
                }

                objTime = objTime.AddDays(7 * 1);
                if (nWhichWeek <= 3)
                {
                    objTime = objTime.AddDays(nWhichDay);
                    return;
                }
                objTime = objTime.AddDays(7 * 1);
                if (nWhichWeek <= 4)
                {
                    objTime = objTime.AddDays(nWhichDay);
                    return;
                }

                // Week 5 tries the fifth row and steps back a week if that leaves the month. In
                // the Monday example, the 12th plus two weeks is the 26th, and 26 + 8 passes the
                // end of any month, so the step back gives the 27th, the last Monday.
                objTime = objTime.AddDays(7 * 1 + nWhichDay);
                if (objTime.Month != nWhichMonth)
                {
                    objTime = objTime.AddDays(-7);
                }

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }
        #endregion 时间字符串转换
        #region 时区转换
        /// <summary>
        /// Parses "H:M" offsets such as "8:00" or "-5:30". Parts that cannot be read count as 0,
        /// and seconds are always 0. The sign of the hours part applies to the minutes too, so
        /// "-5:30" becomes -5h -30m.
        /// </summary>
        public static TimeSpan ParseTimeZone(string strTimeZone)
        {
            int nHours = 0;
            int nMinute = 0;
            int nSeconds = 0;
            try
            {
                string[] ss = strTimeZone.Split(':');
                // A value without a colon, such as "8", gives TimeSpan.Zero. A null string throws
                // in Split, is logged, and also gives zero because nothing has been parsed yet.
                if (ss == null || ss.Length < 2)
                {
                    return TimeSpan.Zero;
                }

                int.TryParse(ss[0], out nHours);
                int.TryParse(ss[1], out nMinute);
                // The sign is read from the text rather than from nHours, so "-0:30" yields minus
                // thirty minutes even though the hours parse as 0.
                if (ss[0].Trim().StartsWith("-"))
                {
                    nMinute = -nMinute;
                }

                return new TimeSpan(nHours, nMinute, nSeconds);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return new TimeSpan(nHours, nMinute, nSeconds);
        }
        /// <summary>
        /// ts is how far the given wall-clock time is ahead of UTC, and DateTimeOffset subtracts
        /// it, so 10:00 with +8:00 gives 02:00 UTC. Bad date parts, or an offset that is not in
        /// whole minutes or exceeds 14 hours either way, are logged and give DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertLocalTimeToUTC(int year, int month, int day, int hour, int minite, int second, TimeSpan ts)
        {
            DateTime dst;
            dst = new DateTime();
            try
            {
                // Unspecified kind lets DateTimeOffset accept any offset. A Local or Utc kind
                // would make it throw when ts differs from that kind's offset.
                DateTime date = new DateTime(year, month, day, hour, minite, second, DateTimeKind.Unspecified);

                dst = new DateTimeOffset(date, ts).UtcDateTime;
                return dst;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return dst;
        }
        /// <summary>
        /// Adds ts to a UTC reading, so 02:00 with +8:00 gives 10:00. The result keeps
        /// DateTimeKind.Utc although it is a zone-local reading, so ToLocalTime on it would shift
        /// it a second time. A failure gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertUTCToTime(int year, int month, int day, int hour, int minite, int second, TimeSpan ts)
        {
            DateTime dst;
            dst = new DateTime();
            try
            {
                DateTime date = new DateTime(year, month, day, hour, minite, second, DateTimeKind.Utc);

                dst = date.Add(ts);
                return dst;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return dst;
        }

        #endregion

        #region 时长与时间点相互转换
        /// <summary>
        /// Begin and end become whole seconds since DateTime.MinValue, truncated, while the span
        /// comes from the raw tick difference. The span can therefore be one less than the two
        /// counts suggest: a begin at 0.9 s and an end at 1.1 s give counts of 0 and 1 but a span
        /// of 0.
        /// </summary>
        public static void GetTwoTimeSeconds(ref DateTime objBeginTime, ref DateTime objEndTime, ref long nBeginTimeSecs, ref long nEndTimeSecs, ref long nTwoTimeSecs)
        {
            try
            {
                nBeginTimeSecs = objBeginTime.Ticks / TimeSpan.TicksPerSecond;

                nEndTimeSecs = objEndTime.Ticks / TimeSpan.TicksPerSecond;

                nTwoTimeSecs = (long)TimeHelper.GetTwoTimeContainSeconds(objBeginTime, objEndTime);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }


        /// <summary>
        /// 两个时间的时长秒数
        /// </summary>
        public static ulong GetTwoTimeContainSeconds(DateTime objFirstTime, DateTime objLastTime)
        {
            ulong nRet = 0;
            try
            {
                // Math.Abs makes the argument order irrelevant. The division truncates, so 1.9
                // seconds count as 1.
                nRet = (ulong)(Math.Abs(objLastTime.Ticks - objFirstTime.Ticks) / TimeSpan.TicksPerSecond);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return nRet;
        }

        /// <summary>
        /// 两个时间的时长毫秒数
        /// </summary>
        public static ulong GetTwoTimeContainMillSecs(DateTime objFirstTime, DateTime objLastTime)
        {
            ulong nRet = 0;
            try
            {
                // Works like the seconds version but truncates to milliseconds, so 2.5 ms count as
                // 2.
                nRet = (ulong)(Math.Abs(objLastTime.Ticks - objFirstTime.Ticks) / TimeSpan.TicksPerMillisecond);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return nRet;
        }

        /// <summary>
        /// 转换为1970年至今的毫秒数
        /// </summary>
        public static ulong TransformTimeTo1970MillSecs(DateTime objTime)
        {
            ulong nRet = 0;
            try
            {
                // Counts from the tick value in GlobalDefines._n1970TimeTicks and truncates, so a
                // time 1.5 ms after it gives 1.
                nRet = (ulong)((objTime.Ticks - GlobalDefines._n1970TimeTicks) / TimeSpan.TicksPerMillisecond);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return nRet;
        }

        /// <summary>
        /// 转换为1970年至今的秒数
        /// </summary>
        public static ulong TransformTimeTo1970Secs(DateTime objTime)
        {
            ulong nRet = 0;
            try
            {
                // Uses the same base, truncated to whole seconds.
                nRet = (ulong)((objTime.Ticks - GlobalDefines._n1970TimeTicks) / TimeSpan.TicksPerSecond);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return nRet;
        }
        #endregion 

        #region 时区
        /// <summary>
        /// BaseUtcOffset is the zone's standard offset and ignores daylight saving, so a +1:00 zone
        /// reports one hour even while its summer offset is +2:00.
        /// </summary>
        public static TimeSpan GetDevBaseUtcOffsetTimeSpan()
        {
            TimeSpan nRetTimeSpan = TimeSpan.Zero;
            try
            {
                nRetTimeSpan = TimeZoneInfo.Local.BaseUtcOffset;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return nRetTimeSpan;
        }
        /// <summary>
        /// GetUtcOffset for the current moment includes daylight saving when it is in effect now,
        /// whatever date a caller later applies it to.
        /// </summary>
        public static TimeSpan GetPCTimeZoneUTCOffsetTimeSpan()
        {
            TimeSpan nRetTimeSpan = TimeSpan.Zero;
            try
            {
                nRetTimeSpan = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return nRetTimeSpan;
        }
        /// <summary>
        /// Subtracts the standard offset in minutes, so 10:00 with +8:00 gives 02:00. A failure
        /// leaves DateTime.UtcNow in the output.
        /// </summary>
        public static void CalcDev2UTCTime(DateTime objBaseUtcOffset, out DateTime objUTCTime)
        {
            objUTCTime = DateTime.UtcNow;
            try
            {
                TimeSpan nDevTimeZoneTimeSpan = GetDevBaseUtcOffsetTimeSpan();
                objUTCTime = objBaseUtcOffset.AddMinutes(-1 * nDevTimeZoneTimeSpan.TotalMinutes);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }
        /// <summary>
        /// Subtracts the offset that applies right now, including daylight saving, so a time on the
        /// other side of a daylight-saving change is still shifted by today's offset. A failure
        /// leaves DateTime.UtcNow.
        /// </summary>
        public static void CalcPCTimeToUTCTime(DateTime objBaseUtcOffset, out DateTime objUTCTime)
        {
            objUTCTime = DateTime.UtcNow;
            try
            {
                TimeSpan nPCTimeZoneTimeSpan = GetPCTimeZoneUTCOffsetTimeSpan();
                objUTCTime = objBaseUtcOffset.AddMinutes(-1 * nPCTimeZoneTimeSpan.TotalMinutes);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }
        /// <summary>
        /// A flag of 1 adds the current PC offset, which includes daylight saving, and any other
        /// value adds the standard offset. With a +1:00 standard and +2:00 summer offset during
        /// summer, 12:00 UTC gives 14:00 for flag 1 and 13:00 otherwise.
        /// </summary>
        public static void CalcUTC2DevTime(int nIsDevNeedCalcDSTOffset, DateTime objUTCTime, out DateTime objBaseUtcOffset)
        {
            objBaseUtcOffset = DateTime.Now;
            try
            {
                if (nIsDevNeedCalcDSTOffset == 1)
                {
                    TimeSpan nPCTimeZoneTimeSpan = GetPCTimeZoneUTCOffsetTimeSpan();
                    objBaseUtcOffset = objUTCTime.AddMinutes(+1 * nPCTimeZoneTimeSpan.TotalMinutes);
                }
                else
                {
                    TimeSpan nDevTimeZoneTimeSpan = GetDevBaseUtcOffsetTimeSpan();
                    objBaseUtcOffset = objUTCTime.AddMinutes(+1 * nDevTimeZoneTimeSpan.TotalMinutes);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }
        /// <summary>
        /// Adds the current offset, the reverse of CalcPCTimeToUTCTime. A failure leaves
        /// DateTime.Now.
        /// </summary>
        public static void CalcUTCTimeToPCTime(DateTime objUTCTime, out DateTime objBaseUtcOffset)
        {
            objBaseUtcOffset = DateTime.Now;
            try
            {
                TimeSpan nPCTimeZoneTimeSpan = GetPCTimeZoneUTCOffsetTimeSpan();
                objBaseUtcOffset = objUTCTime.AddMinutes(+1 * nPCTimeZoneTimeSpan.TotalMinutes);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }
        /// <summary>
        /// Reads the current floating daylight-saving rule of the local zone. Days are the rule's
        /// weekday with Sunday as 7, as the setup views send it, and ref values stay unchanged
        /// when no floating rule covers now. Week 5 in a rule means the last week of the month.
        /// </summary>
        public static void CalcDstStartNEndRules(ref int nFromWhichMonth, ref int nToWhichMonth,
            ref int nFromWhichWeek, ref int nToWhichWeek,
            ref int nFWhichDay, ref int nTWhichDay, ref int nFWhichHour, ref int nTWhichHour)
        {
            try
            {
                {
                    foreach (TimeZoneInfo.AdjustmentRule obj in TimeZoneInfo.Local.GetAdjustmentRules())
                    {
                        // Each rule has its own try, so a failure on one rule is logged and the
                        // search continues.
                        try
                        {
                            // The window is inclusive at both ends, and DateStart and DateEnd are
                            // compared against the local clock.
                            if (obj.DateStart.CompareTo(DateTime.Now) <= 0 &&
                                obj.DateEnd.CompareTo(DateTime.Now) >= 0)
                            {
                                // A rule covering now is taken if either of its transitions is
                                // floating. A rule with two fixed-date transitions is skipped, and
                                // the loop goes on to later rules.
                                if (!obj.DaylightTransitionStart.IsFixedDateRule || !obj.DaylightTransitionEnd.IsFixedDateRule)
                                {
                                    nFromWhichMonth = obj.DaylightTransitionStart.Month;
                                    nToWhichMonth = obj.DaylightTransitionEnd.Month;
                                    nFromWhichWeek = obj.DaylightTransitionStart.Week;
                                    nToWhichWeek = obj.DaylightTransitionEnd.Week;
                                    nFWhichDay = obj.DaylightTransitionStart.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)obj.DaylightTransitionStart.DayOfWeek;
                                    nTWhichDay = obj.DaylightTransitionEnd.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)obj.DaylightTransitionEnd.DayOfWeek;
                                    // Only the hour of each transition's TimeOfDay is kept, so a
                                    // change at 2:30 reports 2.
                                    nFWhichHour = obj.DaylightTransitionStart.TimeOfDay.Hour;
                                    nTWhichHour = obj.DaylightTransitionEnd.TimeOfDay.Hour;
                                    break;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            ExceptionHelper.ExceptionParser(false, exception);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }
        /// <summary>
        /// Takes DaylightDelta in minutes from the first rule whose date window covers now, fixed
        /// or floating, whether or not summer time is active today. A one-hour delta gives 60, and
        /// a zone with no covering rule gives 0.
        /// </summary>
        public static void CalcDSTAheadOfTime(out int nDSTAheadOfTime)
        {
            nDSTAheadOfTime = 0;
            try
            {
                {
                    foreach (TimeZoneInfo.AdjustmentRule obj in TimeZoneInfo.Local.GetAdjustmentRules())
                    {
                        if (obj.DateStart.CompareTo(DateTime.Now) <= 0 && obj.DateEnd.CompareTo(DateTime.Now) >= 0)
                        {
                            nDSTAheadOfTime = (int)obj.DaylightDelta.TotalMinutes;
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }
        /// <summary>
        /// The output is recomputed from DateTime.UtcNow through CalcUTC2DevTime only when daylight
        /// saving is off or was last disabled. Otherwise it stays the DateTime.Now set on entry.
        /// </summary>
        public static void GetDeviceTime(bool bIsUseDST, bool bLastDSTIsDisable, int nIsDevNeedCalcDSTOffset, out DateTime objDevTime)
        {
            objDevTime = DateTime.Now;
            try
            {
                if (bIsUseDST == false || bLastDSTIsDisable == true)
                {
                    CalcUTC2DevTime(nIsDevNeedCalcDSTOffset, DateTime.UtcNow, out objDevTime);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
        }

        /// <summary>
        /// Despite the method name, the value is read as seconds and then shifted by the PC
        /// offset, which includes daylight saving.
        /// </summary>
        public static DateTime Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset(ulong nUTCBetweenDstN1970Secs)
        {
            DateTime objDstTime = DateTime.MinValue;
            try
            {
                // If AddSeconds overflows, the result stays DateTime.MinValue. Otherwise, with a
                // +8:00 current offset, 3600 seconds give GlobalDefines._obj1970Time plus 9 hours.
                CalcUTCTimeToPCTime(GlobalDefines._obj1970Time.AddSeconds(nUTCBetweenDstN1970Secs), out objDstTime);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return objDstTime;
        }
        /// <summary>
        /// Adds the seconds to GlobalDefines._obj1970Time with no zone shift. An overflow is logged
        /// and returns that base time unchanged.
        /// </summary>
        public static DateTime Transform1970TicksToTime(ulong nBetweenDstN1970Secs)
        {
            DateTime objDstTime = GlobalDefines._obj1970Time;
            try
            {
                objDstTime = objDstTime.AddSeconds(nBetweenDstN1970Secs);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, exception);
            }
            return objDstTime;
        }


        #endregion 时区




    }
}

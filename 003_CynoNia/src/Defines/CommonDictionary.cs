using System.Collections.Generic;
using System.Globalization;

namespace CynoNia.Defines
{
    /// <summary>
    /// Fixed value lists shown in the set-up views, keyed by list index.
    /// </summary>
    public class CommonDictionary
    {
        public static Dictionary<int, string> _dic0To23Number = GenNumbers(0, 23, "00");
        public static Dictionary<int, string> _dic0To59Number = GenNumbers(0, 59, "00");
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

        private static Dictionary<int, string> GenNumbers(int nFrom, int nTo, string sFormat)
        {
            var dicNumbers = new Dictionary<int, string>();
            for (int i = nFrom; i <= nTo; i++)
            {
                dicNumbers.Add(i - nFrom, i.ToString(sFormat));
            }
            return dicNumbers;
        }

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

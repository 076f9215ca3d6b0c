using System;
using System.Linq;
using System.Windows;
using CynoNia.Model.Wins;

namespace CynoNia.Defines
{
    /// <summary>
    /// Small shared checks and conversions.
    /// </summary>
    public static class IVYCommonFunction
    {
        /// <summary>
        /// True when nIndex is a valid index of szArray and below nMaxLen.
        /// </summary>
        public static bool IsLegalArray<T>(int nIndex, ref T[] szArray, int nMaxLen)
        {
            try
            {
                return szArray != null && nIndex >= 0 && nIndex < nMaxLen && nIndex < szArray.Length;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Parses a stored schedule "v1|v2|..." (one value a day) into an array; a value that is
        /// not a number counts as 0.
        /// </summary>
        public static long[] TranslateRecordSchedulesToArray(string sSchedules)
        {
            long[] szSchedules = new long[7];
            try
            {
                if (string.IsNullOrEmpty(sSchedules))
                {
                    return szSchedules;
                }
                string[] szValues = sSchedules.Split('|');
                if (szValues.Length > szSchedules.Length)
                {
                    szSchedules = new long[szValues.Length];
                }
                for (int i = 0; i < szValues.Length; i++)
                {
                    long.TryParse(szValues[i], out szSchedules[i]);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return szSchedules;
        }

        /// <summary>
        /// True when the current time falls in a selected block of the weekly schedule: one mask a
        /// day (index by DayOfWeek, Sunday first); half-hour mode uses bit n for half-hour n,
        /// hour mode uses the two bits 2h and 2h+1 (schedule or event) for hour h.
        /// </summary>
        public static bool CheckIfTimeRulesCanRecord(bool bIsHalfAnHourMode, ref long[] szSchedules)
        {
            try
            {
                DateTime objNow = DateTime.Now;
                int nDay = (int)objNow.DayOfWeek;
                if (szSchedules == null || nDay >= szSchedules.Length)
                {
                    return false;
                }
                long nDayMask = szSchedules[nDay];
                if (bIsHalfAnHourMode)
                {
                    int nHalfHour = objNow.Hour * 2 + (objNow.Minute >= 30 ? 1 : 0);
                    return ((nDayMask >> nHalfHour) & 1L) != 0;
                }
                return ((nDayMask >> (objNow.Hour * 2)) & 3L) != 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// A user name or password as logs may show it: the first character, the rest masked.
        /// </summary>
        public static string OutputUserNameInPublish(string sValue)
        {
            try
            {
                if (string.IsNullOrEmpty(sValue))
                {
                    return string.Empty;
                }
                return sValue.Substring(0, 1) + new string('*', sValue.Length - 1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Arabic can be chosen only when its language dictionary is merged into the application.
        /// </summary>
        public static bool IsSupportAlabicLan()
        {
            try
            {
                if (Application.Current == null)
                {
                    return false;
                }
                string sArabicFile = "StringResources." + LanguageString.Language_Ar + ".xaml";
                return Application.Current.Resources.MergedDictionaries.Any(d =>
                    d.Source != null && d.Source.OriginalString.EndsWith(sArabicFile, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
    }
}

/*
 * Validates ICCID numbers, text length, MAC addresses and device UIDs. IsValidIccid works on its
 * own with a compiled regex and a Luhn checksum; the other helpers delegate to
 * RegexValidationRule.DoRegex with a matching RegexRuleType, which shows a UI message on failure
 * when bIsCallFromUI is set.
 */
using CynoNia.Defines;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace CynoNia.Model.Others
{
    public class TextCommonValidationRule
    {
        /// <summary>
        /// Compiled once and shared by all calls; it re-checks the extracted digits for a 19- or
        /// 20-digit length.
        /// </summary>
        private static readonly Regex SimpleIccidRegex = new Regex("^\\d{19,20}$", RegexOptions.Compiled);

        public static bool IsValidIccid(string input, bool requireStartsWith89 = false, bool verifyLuhn = true)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(input))
                {
                    return false;
                }

                // Non-digits are dropped before counting, so separators such as spaces or dashes
                // in the input do not cause rejection.
                var digits = new string(input.Where(char.IsDigit).ToArray());
                if (digits.Length != 19 && digits.Length != 20)
                {
                    return false;
                }

                if (!SimpleIccidRegex.IsMatch(digits))
                {
                    return false;
                }

                if (requireStartsWith89 && !digits.StartsWith("89"))
                {
                    return false;
                }

                if (verifyLuhn)
                {
                    // The result is the checksum alone; with verifyLuhn false, any 19- or 20-digit
                    // string that passes the prefix rule is accepted.
                    return CheckLuhn(digits);
                }

                return true;
            }
            catch (Exception ec)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ec, true);
            }
            return false;
        }

        /// <summary>
        /// Doubles every second digit counted from the right, subtracting 9 from results above 9,
        /// and requires the total to be a multiple of 10; for 79927398713 the sum is 70, so it
        /// passes.
        /// </summary>
        private static bool CheckLuhn(string digits)
        {
            try
            {
                int sum = 0;
                bool alt = false; // 標準 Luhn 從右側第一位開始不加倍
                for (int i = digits.Length - 1; i >= 0; i--)
                {
                    int n = digits[i] - '0';
                    if (alt)
                    {
                        n *= 2;
                        if (n > 9) n -= 9;
                    }
                    sum += n;
                    alt = !alt;
                }

                return sum % 10 == 0;
            }
            catch (Exception ec)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ec, true);
            }
            return false;
        }

        public static bool CheckLengthOnlyRegex(bool bIsCallFromUI, string sText, string sCallerUICtrlName, int nMaxLength)
        {
            bool bRslt = false;
            try
            {
                // LenOnly has no pattern of its own in DoRegex, so any characters pass as long as
                // there are 1 to nMaxLength of them.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, sCallerUICtrlName, RegexRuleType.LenOnly, sText, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckMacRegex(bool bIsCallFromUI, string sText, string sCallerUICtrlName, int nMaxLength)
        {
            bool bRslt = false;
            try
            {
                // The Mac pattern ignores the bounds, but a nMaxLength below 1 still makes DoRegex
                // fail.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, sCallerUICtrlName, RegexRuleType.Mac, sText, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckUIDRegex(string sUID, int nMinLength, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.Uid, sUID, nMinLength, nMaxLength);
            }
            catch (Exception xa)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckSpecialDevTypeUIDRegex(RegexRuleType nCheckDevType, string sUID, bool bIsCallFromUI = false)
        {
            bool bRslt = false;
            try
            {
                // Bounds of 0,0 drop the length suffix; the fixed UID patterns are fully anchored
                // anyway, while a rule built on the suffix would test only its first character.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, nCheckDevType, sUID, 0, 0);
            }
            catch (Exception xa)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }
    }
}

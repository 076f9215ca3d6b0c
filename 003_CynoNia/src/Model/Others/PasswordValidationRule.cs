/*
 * Validates passwords for Wi-Fi, FTP, mail, cloud accounts and devices by choosing a RegexRuleType
 * and length range and delegating to RegexValidationRule.DoRegex, which also shows the
 * rule-specific message when bIsCallFromUI is set. Validate accepts every value, and each helper
 * returns false on any exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Others
{
    public class PasswordValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return new ValidationResult(true, "");
        }

        public static bool CheckWiFiPasswordRegex(string sPassword, int nMinLength, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                // WiFiPwd has no pattern of its own in DoRegex, so this checks only that the
                // length lies within nMinLength to nMaxLength; any characters are allowed.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.WiFiPwd, sPassword, nMinLength, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckNetFtpPwdRegex(string sPassword, int nMinLength, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                // Same character set as the mail password plus & = [ ]; neither rule requires a
                // mix of character kinds.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.FtpPwd, sPassword, nMinLength, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckNetMailPwdRegex(string sPassword, int nMinLength, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.NetMailPwd, sPassword, nMinLength, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckCloudPwdRegex(bool bIsCallFromUI, string sPassword, bool bIsCheckLenNotMix, int nMinLength = 6, int nMaxLength = 50)
        {
            bool bIsUserPwdValid = false;

            try
            {
                // True selects a length-only check on any characters; false also rejects passwords
                // made only of digits, only of letters or only of other characters, so with 6..50
                // abcdef fails the mix rule while abc123 passes both.
                bIsUserPwdValid = bIsCheckLenNotMix ? RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.CloudPwdLen, sPassword, nMinLength, nMaxLength) :
                    RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.CloudPwdMix, sPassword, nMinLength, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }

            return bIsUserPwdValid;
        }

        public static bool CheckCreateDevicePwdRegex(string sPassword, int nMinLength = 6, int nMaxLength = 12,
            RegexRuleType nRegexRuleType= RegexRuleType.DevPwd, bool bIsCallFromUI = true)
        {
            bool bIsUserPwdValid = false;

            try
            {
                // With the DevPwd default and 6..12, abc123 passes, 123456 fails as digits-only,
                // and abc 123 fails because a space is outside the allowed set.
                bIsUserPwdValid = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, nRegexRuleType, sPassword, nMinLength, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }

            return bIsUserPwdValid;
        }
    }
}

/*
 * Validates device, login, FTP and DDNS user names and device names by handing each to
 * RegexValidationRule.DoRegex with its RegexRuleType and a length of 1 to nMaxLength. Validate
 * accepts every value. DoRegex raises the failure message when bIsCallFromUI is true, and each
 * helper returns false on any exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Others
{
    public class UsernameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return new ValidationResult(true, "");
        }

        public static bool CheckUserNameRegex(string sUserName, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                // Allows letters, digits and _ - @ $ *; e.g. with nMaxLength 16, admin_01 passes
                // and admin 01 fails on the space.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.DevUserName, sUserName, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckLoginUserNameRegex(string sUserName, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                // CommUserName has no pattern in DoRegex, so only the length is checked and any
                // characters are allowed.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.CommUserName, sUserName, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckDeviceNameRegex(string sUserName, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                // Narrower than CheckUserNameRegex: only letters, digits, _ and - are allowed.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.DevUserNameA, sUserName, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckFtpUserNameRegex(string sUserName, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                // Allows letters, digits and _ @ $ * - , . # % ~ !; a failure shows the same
                // message as the DDNS check.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.FtpUserName, sUserName, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckDDNSUserNameRegex(string sUserName, int nMaxLength, bool bIsCallFromUI = true)
        {
            bool bRslt = false;
            try
            {
                // Allows letters, digits and @ . $ * - _.
                bRslt = RegexValidationRule.DoRegex(bIsCallFromUI, string.Empty, RegexRuleType.DDNSUserName, sUserName, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }
    }
}

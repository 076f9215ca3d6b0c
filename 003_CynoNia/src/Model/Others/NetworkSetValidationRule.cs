/*
 * Checks network-setting text before it is used: IP addresses, mail server and account names,
 * URLs, RTMP URLs and alarm-linkage addresses. Validate accepts every value, so the checking
 * happens only in the static helpers. Most of them pick a RegexRuleType and length bounds and hand
 * the input to RegexValidationRule.DoRegex, which raises the user-facing message when the flag
 * says the call came from the UI. Each helper returns false if anything throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Others
{
    public class NetworkSetValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return new ValidationResult(true, "");
        }

        public static bool CheckIPAddressRegex(string sIPAddress, string sControlerName, bool bIsCallInUIThread)
        {
            bool bRslt = false;
            try
            {
                bRslt = RegexValidationRule.DoRegex(bIsCallInUIThread, sControlerName, RegexRuleType.IPAddress, sIPAddress, 0, 0);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckMailServerRegex(string sEmail, bool bIsCallInUIThread, int nMaxLength = 63)
        {
            bool bRslt = false;
            try
            {
                // With the default limit this builds ^[\da-zA-Z@_.\-]{1,63}$, so every character
                // of the server name must be a letter, digit, @, _, . or -.
                bRslt = RegexValidationRule.DoRegex(bIsCallInUIThread, string.Empty, RegexRuleType.NetMailServer, sEmail, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckMailAccountRegex(string sEmail, string sControlerName, bool bIsCallInUIThread, int nMaxLength = 63)
        {
            bool bRslt = false;
            try
            {
                bRslt = RegexValidationRule.DoRegex(bIsCallInUIThread, sControlerName, RegexRuleType.NetMailAccount, sEmail, 1, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckNetURLRegex(string sUrlAddress, string sControlerName, bool bIsCallInUIThread)
        {
            bool bRslt = false;
            try
            {
                if (sUrlAddress != null && sUrlAddress.Length > 0 && sUrlAddress.LastIndexOf('\\') != sUrlAddress.Length - 1 && sUrlAddress.LastIndexOf('/') != sUrlAddress.Length - 1)
                {
                    sUrlAddress += "/";

                    //Add InCaseOf_EndOfDir_Empty to check Upload to empty dir with last char '/'
                    sUrlAddress += "InCaseOf_EndOfDir_Empty/";
                }

                bRslt = RegexValidationRule.DoRegex(bIsCallInUIThread, sControlerName, RegexRuleType.NetUrl, sUrlAddress, 0, 0);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckRtmpURLRegex(int nMaxLength, string sUrlAddress, string sControlerName, bool bIsCallInUIThread)
        {
            bool bRslt = false;
            try
            {
                // The RTMP pattern ignores the length bounds, but DoRegex still returns false when
                // nMaxLength is below the minimum of 8.
                bRslt = RegexValidationRule.DoRegex(bIsCallInUIThread, sControlerName, RegexRuleType.RTMPUrl, sUrlAddress, 8, nMaxLength);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckAlarmLinkageURLRegex(string sIPAddress, string sControlerName, bool bIsCallInUIThread)
        {
            try
            {
                // Only null and empty input are rejected; any other string is accepted without a
                // pattern check.
                string sNotifyMsg = sControlerName + " : ";

                if (sIPAddress == null)
                {
                    sNotifyMsg += LanguageDefines._objOperateIsEmpty.ToString() ;

                    if (bIsCallInUIThread)
                    {
                        RegexValidationMsgNotify.TranslateMsgToNotifyUI(VMSTaskType.DefaultTask, sNotifyMsg);
                    }
                    return false;
                }

                // The input-error text is appended before the length test and is shown only for
                // the empty string; the null branch above shows the empty-value text instead.
                sNotifyMsg += LanguageDefines._objOperateInputError.ToString();
                if (sIPAddress.Length <= 0)
                {
                    if (bIsCallInUIThread)
                    {
                        RegexValidationMsgNotify.TranslateMsgToNotifyUI(VMSTaskType.DefaultTask, sNotifyMsg);
                    }
                    return false;
                }

                return true;
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return false;
        }
    }
}

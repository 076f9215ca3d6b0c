/*
 * Validates numeric text: an ONVIF port, a network port and a bounded integer. Validate accepts
 * everything, so callers use the static checks, which either test fixed values themselves or go
 * through RegexValidationRule.DoRegex, and show a message through RegexValidationMsgNotify when
 * input is rejected.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Others
{
    public class NumberValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return new ValidationResult(true, "");
        }

        public static bool CheckOnvifPortRegex(string sOnvifPort, string sControlerName, bool bIsCallInUIThread)
        {
            try
            {
                string sNotifyMsg = sControlerName + " : ";

                //onvif port can't not be 0 or 1.
                if (sOnvifPort == null || sOnvifPort == "0" || sOnvifPort == "1")
                {
                    sNotifyMsg += LanguageDefines._objOnvifPortErr1.ToString();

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

        public static bool CheckNetPortRegex(string sNetworkPort, string sControlerName, bool bIsCallInUIThread)
        {
            bool bRslt = false;
            try
            {
                // The NetPort pattern ignores the 1,16 bounds and accepts 1 to 65535 without
                // leading zeros, e.g. 8080 passes while 0, 08080 and 65536 fail.
                bRslt = RegexValidationRule.DoRegex(bIsCallInUIThread, sControlerName, RegexRuleType.NetPort, sNetworkPort, 1, 16);
            }
            catch (Exception xa)
            {
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }
            return bRslt;
        }

        public static bool CheckNumberRegex(string sNumber, int nNumberLength, string sControlerName, bool bIsCallInUIThread, int nMinValue = 0, int nMaxValue = Int32.MaxValue)
        {
            bool bRslt = false;
            try
            {
                // Requires 1 to 16 digits before any conversion, so signs, spaces and decimal
                // points are rejected here.
                bRslt = RegexValidationRule.DoRegex(bIsCallInUIThread, sControlerName, RegexRuleType.Number, sNumber, 1, 16);
                if (!bRslt)
                {
                    return bRslt;
                }

                // A digit string beyond the Int32 range, such as sixteen nines, throws here; the
                // catch turns that into false without a UI message.
                int nValue = Convert.ToInt32(sNumber);
                // A nMaxValue of zero or less disables the upper bound; e.g. with min 1 and max
                // 100, 150 fails, and this message is raised whatever bIsCallInUIThread says.
                if (((nMaxValue > 0) && (nValue > nMaxValue)) || (nValue < nMinValue))
                {
                    bRslt = false;
                    string sNotifyMsg = sControlerName + " : " + LanguageDefines._objOperateInputError.ToString();
                    RegexValidationMsgNotify.TranslateMsgToNotifyUI(VMSTaskType.DefaultTask, sNotifyMsg);
                    return false;
                }
            }
            catch (Exception xa)
            {
                bRslt = false;
                ExceptionHelper.ExceptionParser(false, in xa, true);
            }

            return bRslt;
        }
    }
}

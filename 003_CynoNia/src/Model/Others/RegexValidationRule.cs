/*
 * Central pattern check behind the validation helpers. DoRegex turns a RegexRuleType and a minimum
 * and maximum length into a regular expression, tests the user input against it, and returns true
 * only on a match. Whenever the result is false and bIsCallFromUI is set, its finally block builds
 * a message prefixed by the control name and sends it through RegexValidationMsgNotify. Exceptions
 * go to ExceptionHelper and count as a failed check.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Others
{
    public class RegexValidationRule
    {

        public static bool DoRegex(bool bIsCallFromUI, string sCallerUICtrlName, RegexRuleType nType, string sUserInput, int nMinLength, int nMaxLength)
        {
            bool bRtnVal = false;
            try
            {
                // Early returns still run the finally block, so null input also raises the UI
                // message.
                if (sUserInput == null)
                {
                    return bRtnVal;
                }

                // Rejects inverted or negative bounds, e.g. 1..0, before any pattern is built;
                // 0..0 gets through.
                if ((nMinLength < 0) || (nMinLength > nMaxLength))
                {
                    return bRtnVal;
                }

                // For bounds 1 and 63 this yields {1,63}$, which after a single-character class
                // requires the whole string to be 1 to 63 characters from that class.
                string sLimitedLength = "{" + nMinLength.ToString() + "," + nMaxLength.ToString() + "}$";
                // With both bounds at zero the suffix is dropped, leaving patterns like ^[class]
                // that test only the first character and are unanchored at the end; the fixed
                // patterns below are unaffected.
                if ((nMinLength <= 0) && (nMaxLength <= 0))
                {
                    sLimitedLength = string.Empty;
                }

                string sExpression = string.Empty;

                switch (nType)
                {
                    case RegexRuleType.VMSPwd:
                    case RegexRuleType.CloudPwdMix:
                        // The three lookaheads reject input made only of digits, only of letters
                        // or only of characters that are neither; the dot then admits any
                        // character except a newline.
                        sExpression = "^(?![\\d]+$)(?![a-zA-Z]+$)(?![^\\da-zA-Z]+$)." + sLimitedLength;
                        break;

                    case RegexRuleType.NetMailPwd:
                        sExpression = "^[\\da-zA-Z~!@#$%^*()_+{}:\"|<>?`\\-;'\\\\,./]" + sLimitedLength;
                        break;

                    case RegexRuleType.FtpPwd:
                        sExpression = "^[\\da-zA-Z~!@#$%^*()_+{}:\"|<>?`\\-;'\\\\,./&=\\[\\]]" + sLimitedLength;
                        break;

                    case RegexRuleType.DevPwd:
                        // Same composition rule, limited to letters, digits and the listed
                        // symbols; $, &, =, brackets, space and double quotes are not allowed.
                        sExpression = "^(?![\\d]+$)(?![a-zA-Z]+$)(?![~!@#%^*()_+{}:|<>?`\\-;'\\\\,./]+$)[\\da-zA-Z~!@#%^*()_+{}:|<>?`\\-;'\\\\,./]" + sLimitedLength;
                        break;

                    case RegexRuleType.HHDevPwd:
                        // A narrower symbol set than DevPwd; for example ! * + . / are not allowed
                        // here.
                        sExpression = "^(?![\\d]+$)(?![a-zA-Z]+$)(?![~@#%^()_{}:|<>?`\\-;'\\\\,]+$)[\\da-zA-Z~@#%^()_{}:|<>?`\\-;'\\\\,]" + sLimitedLength;
                        break;

                    case RegexRuleType.LowerPowerDevPwd:
                        // Drops the backtick, apostrophe and backslash from the DevPwd symbol set.
                        sExpression = "^(?![\\d]+$)(?![a-zA-Z]+$)(?![~!@#%^*()_+{}:|<>?\\-;,./]+$)[\\da-zA-Z~!@#%^*()_+{}:|<>?\\-;,./]" + sLimitedLength;
                        break;

                    case RegexRuleType.Uid:
                        // Letters and digits only, and not all of one kind, e.g. ab12 passes while
                        // 1234 and abcd fail.
                        sExpression = "^(?![0-9]+$)(?![a-zA-Z]+$)[0-9A-Za-z]" + sLimitedLength;
                        break;

                    case RegexRuleType.DevUserName:
                        sExpression = "^[\\da-zA-Z_\\-@$*]" + sLimitedLength;
                        break;

                    case RegexRuleType.DevUserNameA:
                        sExpression = "^[\\da-zA-Z_\\-]" + sLimitedLength;
                        break;

                    case RegexRuleType.FtpUserName:
                        sExpression = "^[\\da-zA-Z_@$*\\-,.#%~!]" + sLimitedLength;
                        break;

                    case RegexRuleType.DDNSUserName:
                        sExpression = "^[\\da-zA-Z@.$*\\-_]" + sLimitedLength;
                        break;

                    case RegexRuleType.IPAddress:
                        // Fully anchored and independent of the length bounds; each octet may be 0
                        // to 99 (leading zero allowed), 100 to 199, 200 to 249 or 250 to 255.
                        sExpression = @"^(?=(\b|\D))(((\d{1,2})|(1\d{1,2})|(2[0-4]\d)|(25[0-5]))\.){3}((\d{1,2})|(1\d{1,2})|(2[0-4]\d)|(25[0-5]))(?=(\b|\D))$";
                        break;

                    case RegexRuleType.NetMailServer:
                        sExpression = "^[\\da-zA-Z@_.\\-]" + sLimitedLength;
                        break;

                    case RegexRuleType.NetMailAccount:
                        sExpression = "^[\\da-zA-Z@_.$*\\-]" + sLimitedLength;
                        break;

                    case RegexRuleType.NetUrl:
                        sExpression = @"\b[a-zA-Z][a-zA-Z0-9+\-.]*://(?:[a-zA-Z0-9\-._~%!$&'()*+,;=:]+@)?(?:(?:\d{1,3}\.){3}\d{1,3}|\[?[a-fA-F0-9:]+\]?|(?:[a-zA-Z0-9\-]+\.)+[a-zA-Z]{2,})(?::\d+)?(?:/[^?\s]*)?(?:\?[a-zA-Z0-9\-._~%!$&'()*+,;=:@/?]*)?(?:#[a-zA-Z0-9\-._~%!$&'()*+,;=:@/?]*)?";
                        break;

                    case RegexRuleType.RTMPUrl:
                        // Same structure as the general URL pattern, with the scheme limited to
                        // rtmp or rtmps.
                        sExpression = @"\brtmps?://(?:[a-zA-Z0-9\-._~%!$&'()*+,;=:]+@)?(?:(?:\d{1,3}\.){3}\d{1,3}|\[?[a-fA-F0-9:]+\]?|(?:[a-zA-Z0-9\-]+\.)+[a-zA-Z]{2,})(?::\d+)?(?:/[^?\s]*)?(?:\?[a-zA-Z0-9\-._~%!$&'()*+,;=:@/?]*)?(?:#[a-zA-Z0-9\-._~%!$&'()*+,;=:@/?]*)?";
                        break;

                    case RegexRuleType.NetPort:
                        // Accepts 1 to 65535 with no leading zero; the alternatives split the
                        // range by leading digits, e.g. 65535 matches the last branch and 65536
                        // matches none.
                        sExpression = @"^([1-9](\d{0,3}))$|^([1-5]\d{4})$|^(6[0-4]\d{3})$|^(65[0-4]\d{2})$|^(655[0-2]\d)$|^(6553[0-5])$";
                        break;

                    case RegexRuleType.Number:
                        sExpression = @"^\d" + sLimitedLength;
                        break;

                    case RegexRuleType.Base64String:
                        // Any run of letters, digits, + and / followed by up to three =; the empty
                        // string also matches.
                        sExpression = @"^[a-zA-Z0-9\+/]*={0,3}$";
                        break;

                    case RegexRuleType.LowPowerDeviceUid:
                        // These UID patterns are fixed at 24 characters and ignore the length
                        // bounds; e.g. this one requires Q or q as the 21st character.
                        sExpression = @"^[0-9A-Za-z]{20}[Qq][a-zA-Z0-9]{3}$";
                        break;

                    case RegexRuleType.TorvevexDeviceUid:
                        sExpression = @"^[0-9A-Za-z]{16}ACCU[a-zA-Z0-9]{4}$";
                        break;

                    case RegexRuleType.JaltetoDeviceUid:
                        sExpression = @"^[0-9A-Za-z]{16}ASSA[a-zA-Z0-9]{4}$";
                        break;

                    case RegexRuleType.ChineseString:
                        // Unanchored: true if any character in U+4E00 to U+9FFF appears anywhere
                        // in the input.
                        sExpression = @"[\u4e00-\u9FFF]";
                        break;

                    case RegexRuleType.AlphaNumberZHCN:
                        sExpression = @"^[\da-zA-Z\u4e00-\u9FFF]" + sLimitedLength;
                        break;

                    case RegexRuleType.Mac:
                        // Exactly twelve hex digits with no separators, e.g. 001A2B3C4D5E passes
                        // and 00:1A:2B:3C:4D:5E fails.
                        sExpression = @"^([0-9A-Fa-f]{2}){6}$";
                        break;
                    default:
                        // Rule types without a case here, such as WiFiPwd, CloudPwdLen,
                        // CommUserName and LenOnly, get a pure length check on any characters.
                        sExpression = "^." + sLimitedLength;
                        break;
                }

                Regex oRegexObj = new Regex(sExpression);
                if (!oRegexObj.IsMatch(sUserInput))
                {
                    return bRtnVal;
                }

                bRtnVal = true;
            }
            catch (Exception ec)
            {
                ExceptionHelper.ExceptionParser(false, in ec, true);
            }
            finally
            {
                try
                {
                    // Covers every false outcome: null input, bad bounds, no match and a caught
                    // exception.
                    if (bIsCallFromUI && !bRtnVal)
                    {
                        string sNotifyMsg = string.Empty;
                        // Without a control name the message is the rule text alone, with no
                        // prefix.
                        if (sCallerUICtrlName != null && sCallerUICtrlName.Length > 0)
                        {
                            sNotifyMsg = sCallerUICtrlName + " : ";
                        }

                        switch (nType)
                        {
                            case RegexRuleType.VMSPwd:
                                sNotifyMsg += LanguageDefines._objPasswordRegx.ToString();
                                break;

                            case RegexRuleType.CloudPwdLen:
                                sNotifyMsg += LanguageDefines._objCloudPwdRegxA.ToString();
                                break;

                            case RegexRuleType.CloudPwdMix:
                                sNotifyMsg += LanguageDefines._objCloudPwdRegxB.ToString();
                                break;

                            case RegexRuleType.NetMailPwd:
                                sNotifyMsg += LanguageDefines._objMailPasswordRegx.ToString();
                                break;

                            case RegexRuleType.FtpPwd:
                                sNotifyMsg += LanguageDefines._objFtpPasswRegx.ToString();
                                break;

                            case RegexRuleType.DevPwd:
                                sNotifyMsg += LanguageDefines._objDevPasswordRegx.ToString();
                                break;

                            case RegexRuleType.HHDevPwd:
                                sNotifyMsg += LanguageDefines._objHHDevPasswordRegx.ToString();
                                break;

                            case RegexRuleType.LowerPowerDevPwd:
                                sNotifyMsg += LanguageDefines._objLowPowerDevPasswordRegx.ToString();
                                break;

                            case RegexRuleType.WiFiPwd:
                                sNotifyMsg += LanguageDefines._objWiFiPasswordRegx.ToString();
                                break;

                            case RegexRuleType.Uid:
                                sNotifyMsg += LanguageDefines._objUIDRegx.ToString();
                                break;

                            case RegexRuleType.DevUserName:
                                sNotifyMsg += LanguageDefines._objUserNameRegx.ToString();
                                break;

                            case RegexRuleType.DevUserNameA:
                                sNotifyMsg += LanguageDefines._objDeviceNameRegx.ToString();
                                break;

                            case RegexRuleType.CommUserName:
                                sNotifyMsg += LanguageDefines._objNormalUserRegx.ToString();
                                break;

                            case RegexRuleType.FtpUserName:
                            case RegexRuleType.DDNSUserName:
                                sNotifyMsg += LanguageDefines._objFtpUserNameRegx.ToString();
                                break;

                            case RegexRuleType.NetMailServer:
                                sNotifyMsg += LanguageDefines._objMailServerRegx.ToString();
                                break;

                            case RegexRuleType.NetMailAccount:
                                sNotifyMsg += LanguageDefines._objMailAccountRegx.ToString();
                                break;

                            case RegexRuleType.NetPort:
                                sNotifyMsg += LanguageDefines._objNetPortErrorFormat.ToString();
                                break;

                            case RegexRuleType.RTMPUrl:
                                sNotifyMsg += LanguageDefines._objRTMPRegexFailNotice.ToString();
                                break;

                            // Rule types without their own text, e.g. IPAddress, Number or Mac,
                            // fall back to the general input-error text.
                            default:
                                sNotifyMsg += LanguageDefines._objOperateInputError.ToString();
                                break;
                        }
                        RegexValidationMsgNotify.TranslateMsgToNotifyUI(VMSTaskType.DefaultTask, sNotifyMsg);
                    }
                }
                catch (Exception xa)
                {
                    ExceptionHelper.ExceptionParser(false, in xa, true);
                }
            }

            return bRtnVal;
        }
    }
}

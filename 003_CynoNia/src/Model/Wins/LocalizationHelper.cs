/*
 * Switches the application's WPF string resources and the current thread's culture to a chosen
 * language. The public SelectCulture maps a LocalLanguage value to a resource-file suffix with
 * TranslateLanTypeToLanFileType. It then passes that suffix to the private SelectCulture, which
 * picks the matching StringResources dictionary already merged into Application.Current.Resources,
 * trying parent cultures and finally English when there is no exact match.
 * TranslateLanFileTypeToLanType maps a suffix string back to the enum. In both directions Arabic
 * is chosen only when IVYCommonFunction.IsSupportAlabicLan reports support, and every method
 * catches its own exceptions and reports them through ExceptionHelper.
 */
using System;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using System.Windows;
using System.Globalization;
using System.Threading;
using System.Linq;

namespace CynoNia.Model.Wins
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// 将语言枚举转换为实际资源文件的后缀
        /// </summary>
        /// <param name="nLanType">语言的枚举值</param>
        /// <param name="sLanAboutToSet">实际资源文件的后缀</param>
        /// <returns></returns>
        private static bool TranslateLanTypeToLanFileType(LocalLanguage nLanType, out string sLanAboutToSet)
        {
            sLanAboutToSet = string.Empty;
            bool bRet = false;

            try 
            {
                switch (nLanType)
                {
                    case LocalLanguage.Language_Zh:
                        {
                            sLanAboutToSet = LanguageString.Language_Zh;
                        }
                        break;
                    case LocalLanguage.Language_ZhCHS:
                        {
                            sLanAboutToSet = LanguageString.Language_ZhCHS;
                        }
                        break;
                    case LocalLanguage.Language_It:
                        {
                            sLanAboutToSet = LanguageString.Language_It;
                        }
                        break;
                    case LocalLanguage.Language_Nl:
                        {
                            sLanAboutToSet = LanguageString.Language_Nl;
                        }
                        break;
                    case LocalLanguage.Language_Pl:
                        {
                            sLanAboutToSet = LanguageString.Language_Pl;
                        }
                        break;
                    case LocalLanguage.Language_De:
                        {
                            sLanAboutToSet = LanguageString.Language_De;
                        }
                        break;
                    case LocalLanguage.Language_Fr:
                        {
                            sLanAboutToSet = LanguageString.Language_Fr;
                        }
                        break;
                    case LocalLanguage.Language_Es:
                        {
                            sLanAboutToSet = LanguageString.Language_Es;
                        }
                        break;
                    case LocalLanguage.Language_Ar:
                        {
                            // Arabic is used only when IVYCommonFunction.IsSupportAlabicLan reports support;
                            // otherwise English is chosen, so a request for Arabic can come back
                            // as English.
                            bool bSupoortAlabic = IVYCommonFunction.IsSupportAlabicLan();
                            sLanAboutToSet = bSupoortAlabic ? LanguageString.Language_Ar : LanguageString.Language_En;
                        }
                        break;
                    case LocalLanguage.Language_En:
                    default:
                        {
                            sLanAboutToSet = LanguageString.Language_En;
                        }
                        break;
                }

                bRet = true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return bRet;
        }

        /// <summary>
        /// 将实际资源文件转换为语言枚举
        /// </summary>
        /// <param name="sLanTypeOfResourceFile"></param>
        /// <param name="nLanType"></param>
        /// <returns></returns>
        public static bool TranslateLanFileTypeToLanType(string sLanTypeOfResourceFile, out LocalLanguage nLanType)
        {
            nLanType = LocalLanguage.Language_En;
            bool bRet = false;

            try
            {
                sLanTypeOfResourceFile = sLanTypeOfResourceFile.ToLower();
                // The exact ZhCHS test runs before the substring test for Zh. An input equal to
                // the ZhCHS value is therefore settled here and never reaches the broader Zh
                // branch, which accepts any input containing the Zh value.
                if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_ZhCHS))
                {
                    nLanType = LocalLanguage.Language_ZhCHS;
                }
                else if (StringHelper.Contains(sLanTypeOfResourceFile, LanguageString.Language_Zh, StringComparison.OrdinalIgnoreCase))
                {
                    nLanType = LocalLanguage.Language_Zh;
                }
                else if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_It))
                {
                    nLanType = LocalLanguage.Language_It;
                }
                else if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_Nl))
                {
                    nLanType = LocalLanguage.Language_Nl;
                }
                else if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_Pl))
                {
                    nLanType = LocalLanguage.Language_Pl;
                }
                else if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_De))
                {
                    nLanType = LocalLanguage.Language_De;
                }
                else if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_Fr))
                {
                    nLanType = LocalLanguage.Language_Fr;
                }
                else if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_Es))
                {
                    nLanType = LocalLanguage.Language_Es;
                }
                else if (StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_Ar) ||
                    StringHelper.Compare(sLanTypeOfResourceFile, LanguageString.Language_ArA) ||
                    StringHelper.Contains(sLanTypeOfResourceFile, LanguageString.Language_ArOther, StringComparison.OrdinalIgnoreCase))
                {
                    bool bSupoortAlabic = IVYCommonFunction.IsSupportAlabicLan();
                    nLanType = bSupoortAlabic ? LocalLanguage.Language_Ar : LocalLanguage.Language_En;
                }
                else
                {
                    nLanType = LocalLanguage.Language_En;
                }

                bRet = true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            return bRet;
        }

        /// <summary>
        /// 切换语言环境
        /// </summary>
        /// <param name="sLanAboutToSet"></param>
        /// <param name="sLanRealSet"></param>
        private static void SelectCulture(string sLanAboutToSet, out string sLanRealSet)
        {
            sLanRealSet = string.Empty;

            string sCultureTranslatePath = string.Empty;
            ResourceDictionary oCurrentCulture = null;
            System.Collections.Generic.List<ResourceDictionary> list = null;

            try
            {
                if (string.IsNullOrEmpty(sLanAboutToSet))
                {
                    sLanAboutToSet = LanguageString.Language_Default;
                }

                // An explicit "auto" or a one-character suffix is replaced by the operating
                // system's installed UI culture name; for example, a system installed as German
                // (Germany) yields de-DE, which the following steps then try to match.
                if (sLanAboutToSet.Equals("auto") || sLanAboutToSet.Length < 2)
                {
                    sLanAboutToSet = CultureInfo.InstalledUICulture.Name;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            try
            {
                // 获取当前所有资源列表
                list = Application.Current.Resources.MergedDictionaries.ToList();
                // 要切换的语言
                sCultureTranslatePath = "/EvraVia;component/Resources/Localization/StringResources." + sLanAboutToSet + ".xaml";
                oCurrentCulture = list.FirstOrDefault(d =>
                {
                    string sSource = d.Source?.OriginalString;
                    return sSource == sCultureTranslatePath;
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            //没有匹配到的语言资源的话（比如切换为fr-fr），那么会进入循环
            //通过不断截取原始语言获取父级语言的资源文件
            //比如fr-fr-fr<fr-fr<fr<en-us
            try
            {
                // Each pass replaces the name with its parent culture; for example, de-AT becomes
                // de and then the empty invariant name, which ends the loop. An unknown culture
                // name makes GetCultureInfo throw, and the catch leaves the dictionary unresolved
                // so the English step below runs.
                while (oCurrentCulture == null && !string.IsNullOrEmpty(sLanAboutToSet))
                {
                    sLanAboutToSet = CultureInfo.GetCultureInfo(sLanAboutToSet).Parent.Name;
                    sCultureTranslatePath = "/EvraVia;component/Resources/Localization/StringResources." + sLanAboutToSet + ".xaml";
                    oCurrentCulture = list.FirstOrDefault(d =>
                    {
                        string sSource = d.Source?.OriginalString;
                        return sSource == sCultureTranslatePath;
                    });
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            // 仍未找到的话使用默认切换为en-us的语言资源文件
            try
            {
                if (oCurrentCulture == null)
                {
                    sLanAboutToSet = LanguageString.Language_En;
                    sCultureTranslatePath = "/EvraVia;component/Resources/Localization/StringResources.en.xaml";
                    oCurrentCulture = list.FirstOrDefault(d =>
                    {
                        string sSource = d.Source?.OriginalString;
                        return sSource == sCultureTranslatePath;
                    });
                }

                // 如果语言资源文件出毛病还是找不到就直接退出了
                if (oCurrentCulture == null)
                {
                    // Returning here leaves sLanRealSet empty and changes neither the resources
                    // nor the thread culture.
                    return;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }

            // 将该语言资源添加到App的资源管理表中
            try
            {
                // Removing and then re-adding moves the dictionary to the end of
                // MergedDictionaries. WPF gives later merged dictionaries priority, so its strings
                // override those of any earlier selected language that is still merged.
                Application.Current.Resources.MergedDictionaries.Remove(oCurrentCulture);
                Application.Current.Resources.MergedDictionaries.Add(oCurrentCulture);
                // Only the calling thread's culture changes. If the name cannot build a
                // CultureInfo, the exception is reported after the dictionary has already moved,
                // sLanRealSet stays empty and the saved language is not updated.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(sLanAboutToSet);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(sLanAboutToSet);
                sLanRealSet = sLanAboutToSet;
                if (sLanRealSet != null && sLanRealSet.Length > 0)
                {
                    LocalConfigHelper._SavedLanguage = sLanRealSet;
                }
                GC.Collect(0);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
        }

        /// <summary>
        /// sLanRealSet receives the culture name actually applied, which can differ from the
        /// request. Arabic without support becomes the English suffix, and a suffix without its own
        /// dictionary can resolve to a parent culture or to English.
        /// </summary>
        public static void SelectCulture(LocalLanguage nLanType, out string sLanRealSet)
        {
            sLanRealSet = string.Empty;
            try
            {
                string sLanAboutToSet = string.Empty;
                if (!TranslateLanTypeToLanFileType(nLanType, out sLanAboutToSet))
                {
                    return;
                }
                SelectCulture(sLanAboutToSet, out sLanRealSet);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
        }
    }
}

using System;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using IVYAppSkin.Controls.WndStyle;
using EvraVia.Model.Wins;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace EvraVia.Views.DIYViews
{
    /// <summary>
    /// VersionWnd.xaml 的交互逻辑
    /// </summary>
    public partial class VersionWnd : IVYSimpleWindow
    {
        #region private member
        private static VersionWnd _objVersionWnd;
        private bool _bShowRealCopyRight;
        private int _nPopupRealCopyRightLClickCount;
        private int _nPopupRealCopyRightRClickCount;
        #endregion
        public VersionWnd():base()
        {
            _nPopupRealCopyRightLClickCount = 3;
            _nPopupRealCopyRightRClickCount = 3;

            try
            {
                InitializeComponent();

                DialogHelperEx.SetWndPopupStyle(this, false, false, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region event function
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowVMSVersionInfos();

                AutoFitMailSupportText();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void AutoFitMailSupportText()
        {
            try
            {
                LocalLanguage objLanType = LocalLanguage.Language_En;

                LocalizationHelper.TranslateLanFileTypeToLanType(LocalConfigHelper._SavedLanguage, out objLanType);

                // Widths are chosen per language, and any language not listed here, English
                // included, gets 227.
                switch(objLanType)
                {
                    case LocalLanguage.Language_Tr:
                        {
                            MailSupportTimeText.Width = 190;
                        }
                        break;
                    case LocalLanguage.Language_Fr:
                    case LocalLanguage.Language_De:
                        {
                            MailSupportTimeText.Width = 200;
                        }
                        break;
                    case LocalLanguage.Language_Pt:
                        {
                            MailSupportTimeText.Width = 203;
                        }
                        break;
                    case LocalLanguage.Language_Es:
                    case LocalLanguage.Language_It:
                        {
                            MailSupportTimeText.Width = 230;
                        }
                        break;
                    case LocalLanguage.Language_Ru:
                        {
                            MailSupportTimeText.Width = 240;
                        }
                        break;
                    default:
                        {
                            MailSupportTimeText.Width = 227;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
        #region private method
        private void ShowVMSVersionInfos()
        {
            try
            {
                AssemblyFileVersionAttribute objVerAttr;

                AssemblyCopyrightAttribute objCopyAttr;

                AssemblyProductAttribute objProductAttr;

                // Any of the three attributes can come back null, in which case the defaults below
                // ("VMS" and empty strings) stay in place.
                DialogHelperEx.GetVMSEdition(out objVerAttr, out objCopyAttr, out objProductAttr);

                string strVMSName = "VMS";

                string strVMSVersion = string.Empty;

                string strVMSCopyright = string.Empty;

                if (objProductAttr != null)
                {
                    strVMSName = objProductAttr.Product;
                }

                if (objVerAttr != null)
                {
                    strVMSVersion = objVerAttr.Version;

                    if (strVMSVersion.Contains("."))
                    {
                        strVMSVersion = strVMSVersion.Substring(0, strVMSVersion.LastIndexOf('.'));
                    }
                }

                if (objCopyAttr != null)
                {
                    strVMSCopyright = objCopyAttr.Copyright;
                }

                // Once set, the flag stays true for this window, so every later rebuild uses the
                // fixed string instead of the attribute text.
                if(_bShowRealCopyRight)
                {
                    strVMSCopyright = @"Copyright © Norvenix, INC. 2007-[]. All Rights Reserved.";
                }

                DateTime objCurTime = DateTime.Now;

                int nCurYear = objCurTime.Year;

                // A "[]" placeholder is replaced by the current year, so the fixed string ends
                // with the current year after its dash.
                if (strVMSCopyright.Contains("[]"))
                {
                    strVMSCopyright = strVMSCopyright.Replace("[]", nCurYear.ToString());
                }
                else if(strVMSCopyright.Contains("-"))
                {
                    // Splits at the first dash and keeps everything up to and including it. The
                    // text after it, up to its first '.', is replaced by the current year, so "A
                    // 1-2. B" becomes "A 1-" plus the year plus ". B".
                    int nIndex = strVMSCopyright.IndexOf("-");

                    string strLeft = strVMSCopyright.Substring(0, nIndex + 1);

                    string strRight = strVMSCopyright.Substring(nIndex + 1);

                    if(strRight.IndexOf('.') >= 0)
                    {
                        strRight = strRight.Substring(strRight.IndexOf('.'));

                        strVMSCopyright = strLeft + nCurYear.ToString() + strRight;
                    }
                }

                VMSNameText.Text = strVMSName;

                VMSVersionText.Text = strVMSVersion;

                VMSCopyrightText.Text = strVMSCopyright;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// A call made while the window is already open returns at once. ShowDialog blocks, so the
        /// field is cleared only after the window closes, and the next call then builds a fresh
        /// window.
        /// </summary>
        public static void PopupVMSVersionWnd()
        {
            try
            {
                if(_objVersionWnd == null)
                {
                    _objVersionWnd = new VersionWnd();
                }
                else
                {
                    return;
                }

                _objVersionWnd.ShowDialog();

                _objVersionWnd = null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Others
        private void ResetPopupRealCopyrightClickCount()
        {
            try
            {
                _nPopupRealCopyRightLClickCount = 3;

                _nPopupRealCopyRightRClickCount = 3;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleIfPopupRealCopyrightL(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The check runs before the decrement, so the counts may differ by two after a
                // click, and the next click then resets both counters and is not counted. From
                // 3/3, the clicks L,L,R give 2/3, then 1/3, then a reset. Alternating L,R three
                // times brings both counters to zero.
                if (Math.Abs(_nPopupRealCopyRightLClickCount - _nPopupRealCopyRightRClickCount) > 1)
                {
                    ResetPopupRealCopyrightClickCount();

                    return;
                }

                _nPopupRealCopyRightLClickCount--;

                CheckIfPopupRealCopyRight();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleIfPopupRealCopyrightR(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Math.Abs(_nPopupRealCopyRightLClickCount - _nPopupRealCopyRightRClickCount) > 1)
                {
                    ResetPopupRealCopyrightClickCount();

                    return;
                }

                // Mirrors the left-click handler, with the same reset rule.
                _nPopupRealCopyRightRClickCount--;

                CheckIfPopupRealCopyRight();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The counters are not reset after the message is shown, so further clicks that keep the
        /// difference at most one push them below zero and show the message again.
        /// </summary>
        private void CheckIfPopupRealCopyRight()
        {
            try
            {
                if (_nPopupRealCopyRightLClickCount > 0 ||
                    _nPopupRealCopyRightRClickCount > 0)
                {
                    return;
                }

                _bShowRealCopyRight = true;

                ShowVMSVersionInfos();

                MessageBox.Show(RealCopyRightText.Text);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

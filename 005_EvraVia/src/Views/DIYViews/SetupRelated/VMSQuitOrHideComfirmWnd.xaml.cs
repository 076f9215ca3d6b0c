/*
 * Asks whether closing the app should quit or hide it, with the last saved choice preselected.
 * HandleLoaded copies the saved mode and the remember flag from LocalConfigHelper into the check
 * boxes. HandleOkBtn writes both back and copies the mode into _nConfirmRet, which the caller
 * reads after ShowDialog returns. Only the OK button changes _nConfirmRet from DoNothing.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DIYViews.SetupRelated
{
    /// <summary>
    /// VMSQuitOrHideComfirmWnd.xaml 的交互逻辑
    /// </summary>
    public partial class VMSQuitOrHideComfirmWnd : IVYSimpleWindow
    {
        /// <summary>
        /// A value of 1 means the choice is remembered; any other value leaves the box unchecked.
        /// HandleLoaded loads this field from config, but OK saves the check box state without
        /// updating it.
        /// </summary>
        public int _nIsRememberQuitMode = 0;
        /// <summary>
        /// The user's choice: quit, hide, or nothing when the window was closed without one.
        /// </summary>
        public VMSCloseMode _nConfirmRet;

        public VMSQuitOrHideComfirmWnd()
        {
            // This is set before the try, so the result stays DoNothing even if initialization
            // throws.
            _nConfirmRet = VMSCloseMode.DoNothing;
            try
            {
                InitializeComponent();
                Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, true, true, null, true);
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The saved mode only presets the choice; _nConfirmRet stays cancel until OK, so
                // a caller reading it after the dialog closes gets quit or hide only through OK.
                VMSCloseMode nSavedQuitMode           = LocalConfigHelper._VMSQuitMode;
                _nIsRememberQuitMode                  = LocalConfigHelper._RememberVMSQuitMode;
                // Any saved mode other than QuitVMS, including DoNothing, leaves the quit box
                // unchecked, so pressing OK without changes gives HideVMS.
                ConfirmQuitBtn.IsChecked              = (nSavedQuitMode == VMSCloseMode.QuitVMS);
                IsRememberQuitModeBtn.IsChecked       = (_nIsRememberQuitMode == 1);
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        private void HandleOkBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                LocalConfigHelper._RememberVMSQuitMode = IsRememberQuitModeBtn.IsChecked == true ? 1 : 0;
                // An unchecked or indeterminate box both map to HideVMS, so OK never yields
                // DoNothing.
                LocalConfigHelper._VMSQuitMode         = (ConfirmQuitBtn.IsChecked == true) ? VMSCloseMode.QuitVMS : VMSCloseMode.HideVMS;
                _nConfirmRet                           = LocalConfigHelper._VMSQuitMode;
                this.Close();
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                _nConfirmRet = VMSCloseMode.DoNothing;
                this.Close();
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }
    }
}

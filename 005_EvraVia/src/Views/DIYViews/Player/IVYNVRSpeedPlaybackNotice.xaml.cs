/*
 * Shows a modal notice about speed playback once, then remembers that the user confirmed it.
 * CheckIfShowSpeedNoticeUI decides whether to open the dialog by reading a stored skip version.
 * HandleOkBtn writes that value, which the next check reads back.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DIYViews.Player
{
    /// <summary>
    /// IVYNVRSpeedPlaybackNotice.xaml 的交互逻辑
    /// </summary>
    public partial class IVYNVRSpeedPlaybackNotice : IVYSimpleWindow
    {
        public static void CheckIfShowSpeedNoticeUI()
        {
            try
            {
                string sCurrAppVer, sSimpleAppVer;
                bool bIsOEM = Model.Wins.DialogHelperEx.GetAppVersion(out sCurrAppVer, out sSimpleAppVer);

                string sSkipVersion = LocalConfigHelper._NVRSpeedNoticeSkipVersion;
                // The notice is skipped only when GetAppVersion returns true and a skip version is
                // stored. Any non-empty value is enough, and when the flag is false the notice
                // shows whatever is stored.
                if (bIsOEM && !StringHelper.IsEmpty(ref sSkipVersion)) return;

                IVYNVRSpeedPlaybackNotice objNotice = new IVYNVRSpeedPlaybackNotice();
                objNotice.ShowDialog();
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        public IVYNVRSpeedPlaybackNotice()
        {
            try
            {
                InitializeComponent();
                Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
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
                string sCurrAppVer, sSimpleAppVer;
                bool   bIsOEM = Model.Wins.DialogHelperEx.GetAppVersion(out sCurrAppVer, out sSimpleAppVer);

                // The short version string is stored, which makes the skip value non-empty.
                // Closing the dialog without this handler leaves the value unchanged, so the
                // notice can appear again.
                LocalConfigHelper._NVRSpeedNoticeSkipVersion = sSimpleAppVer;

                this.Close();
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }    
        }
    }
}

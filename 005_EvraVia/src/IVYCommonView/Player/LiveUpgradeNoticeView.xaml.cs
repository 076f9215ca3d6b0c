/*
 * Overlay shown on a live window when a device upgrade is offered. It takes its LiveWndModule from
 * DataContext on Loaded and its parent LiveWnd through SetParent. The upgrade and close-video
 * buttons are forwarded to the parent. Dismissing the notice instead writes _IsShowUpgradeNotice =
 * false on the module. The dismiss button therefore depends on Loaded having seen a LiveWndModule
 * DataContext, while the forwarding buttons depend on SetParent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IVYAppSkin.Controls.Button;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Model.Wins;

namespace IVYCommonView.Player
{
    public partial class LiveUpgradeNoticeView : UserControl
    {
        /// <summary>
        /// Assigned only in HandleLoaded, and only when DataContext is a LiveWndModule; otherwise
        /// it stays null.
        /// </summary>
        LiveWndModule _objLiveWndModule = null;
        LiveWnd _objParentLiveWnd = null;
        /// <summary>
        /// Construction only builds the XAML tree; the module and the parent both arrive later.
        /// </summary>
        public LiveUpgradeNoticeView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A DataContext of any other type leaves the field unchanged, so a module from an
                // earlier Loaded stays in use.
                if (this.DataContext is  LiveWndModule)
                {
                    _objLiveWndModule = (LiveWndModule)this.DataContext;
                }
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            } 
                    
        }

        public void SetParent(LiveWnd objLiveWnd)
        {
            try
            {
                _objParentLiveWnd = objLiveWnd;
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleCloudUpgrade(object sender, RoutedEventArgs e)
        {
            try
            {
                // The upgrade button routes to the parent's HandleDeviceUpgrade; with no parent
                // set, the click has no effect.
                _objParentLiveWnd?.HandleDeviceUpgrade(sender, e);
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleCloseUpgrade(object sender, RoutedEventArgs e)
        {
            try
            {
                // The notice is hidden through the module's flag, not through the parent window.
                // If Loaded never set a module, this access throws and ends in the catch below.
                _objLiveWndModule._IsShowUpgradeNotice = false;
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleCloseVideo(object sender, RoutedEventArgs e)
        {
            try
            {
                _objParentLiveWnd?.HandleCloseVideo(sender, e);
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
    }
}

/*
 * Toolbar for a live video window that passes its record, snapshot, audio and talk button clicks
 * on to a parent LiveWnd. The owner supplies that parent through SetParent. Until then the
 * null-conditional calls make every click do nothing. Each handler catches exceptions and hands
 * them to ExceptionHelper.ExceptionParser, and nothing is rethrown from these methods.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
using System;

using CynoNia.Model.Wins;

namespace IVYCommonView.Player
{
    public partial class LiveToolView : UserControl
    {
        /// <summary>
        /// Target for the forwarded clicks; it stays null until SetParent runs, and while it is
        /// null every button is inert.
        /// </summary>
        LiveWnd _objParentLiveWnd = null;

        public LiveToolView()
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

        /// <summary>
        /// Calling this again replaces the target, so later clicks go only to the newest LiveWnd.
        /// </summary>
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

        private void HandleManualRecord(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The original sender and event args go to the parent unchanged, so the parent
                // sees the actual button that was pressed.
                _objParentLiveWnd?.HandleManualRecord(sender, e);
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleSnapShot(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                _objParentLiveWnd?.HandleSnapShot(sender, e);
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
        private void HandleAudio(object sender, RoutedEventArgs e)
        {
            try
            {       
                // Unlike the other buttons, audio calls OpenOrCloseAudio with fixed flags (true,
                // false) rather than passing the sender and args.
                _objParentLiveWnd?.OpenOrCloseAudio(true, false);
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleTalk(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                _objParentLiveWnd?.HandleTalk(sender, e);
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {

        }
    }
}

/*
 * A left-side tool strip for a live window. It keeps the parent LiveWnd given through SetParent,
 * appends channel numbers to its channel text, hides the stretch grid once loaded and forwards the
 * full/normal screen toggle to the parent. If SetParent has not been called, the toggle click is
 * ignored.
 */
using System;

using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using System.Drawing;


using Image = System.Windows.Controls.Image;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace IVYCommonView.Player
{
    /// <summary>
    /// LiveLeftToolView.xaml
    /// </summary>
    public partial class LiveLeftToolView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Stays null until SetParent is called, and the full-screen handler checks for that.
        /// </summary>
        private LiveWnd _objParentLiveWnd = null;

        /// <summary>
        /// Init LiveLeftToolView
        /// </summary>
        public LiveLeftToolView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        public void SetParent(LiveWnd objLiveWnd)
        {
            try
            {
                _objParentLiveWnd = objLiveWnd;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        public void SetChanText(int nLiveWndChan)
        {
            try
            {
                // The update is queued on the text block's dispatcher at Background priority, so
                // callers on any thread return before the text changes.
                VideoChanText.Dispatcher.BeginInvoke(new Action(()=>
                {
                    // The number is appended after a space only when StringHelper.Contains,
                    // ignoring case, does not find it in the current text, so repeated calls with
                    // the same channel leave the text as it is.
                    if(!(StringHelper.Contains(VideoChanText.Text,nLiveWndChan.ToString(), System.StringComparison.OrdinalIgnoreCase)))
                    {
                        VideoChanText.Text += " ";
                        VideoChanText.Text += nLiveWndChan.ToString();
                    }
                }),DispatcherPriority.Background,null);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// HandleLoaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender,System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The stretch grid is hidden each time the control loads.
                DialogHelper.RefreshUIVisibility(StretchPlayerWndGrid,false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        private void HandleSwitchFullOrNormalScreen(object sender,System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Without a parent there is nothing to toggle, so the click is dropped.
                if(_objParentLiveWnd==null)
                    return;
                _objParentLiveWnd.HandleSwitchFullOrNormalScreen(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }
    }
}

using IVYAppSkin.Controls.WndStyle;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DIYViews.SetupRelated
{
    /// <summary>
    /// Interaction logic for UriView.xaml
    /// </summary>
    public partial class UriView : Window
    {
        #region Construct Function

        /// <summary>
        /// Construction of UriView.
        /// </summary>
        /// <param name="sTitle">The title that will be displayed at the top bar of dialog.</param>
        /// <param name="nIniteWidth">The initial width when the Dialog loaded.0 means Dynamic size</param>
        /// <param name="nIniteHeight">The initial height when the Dialog loaded.0 means Dynamic size</param>
        public UriView(string sTitle = "", double nIniteWidth = -1, double nIniteHeight = -1)
        {
            try
            {
                // A width or height of zero or below keeps the size from the XAML, 600 by 400; the
                // default of -1 does the same.
                InitView(sTitle, nIniteWidth, nIniteHeight);
                Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        /// <summary>
        /// Construction of UriView.
        /// </summary>
        /// <param name="objInputUri">The input URI which is represent the UI File that will be displayed on window.</param>
        /// <param name="sTitle">The title that will be displayed at the top bar of dialog.</param>
        /// <param name="nIniteWidth">The initial width when the Dialog loaded.0 means Dynamic size</param>
        /// <param name="nIniteHeight">The initial height when the Dialog loaded.0 means Dynamic size</param>
        public UriView(Uri objInputUri, string sTitle = "", double nIniteWidth = -1, double nIniteHeight = -1)
        {
            try
            {
                InitView(sTitle, nIniteWidth, nIniteHeight);
                Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
                // The frame and the grid share row 0; the grid is empty here, so the navigated
                // page is what shows.
                UrlViewFrame.Source = objInputUri;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        /// <summary>
        /// Construction of UriView.
        /// </summary>
        /// <param name="sTitle">The title that will be displayed at the top bar of dialog.</param>
        /// <param name="nIniteWidth">The initial width when the Dialog loaded.0 means Dynamic size</param>
        /// <param name="nIniteHeight">The initial height when the Dialog loaded.0 means Dynamic size</param>
        public UriView(ref WeekDateSelect objWeekDateSelect, string sTitle = "", double nIniteWidth = -1, double nIniteHeight = -1)
        {
            try
            {
                InitView(sTitle, nIniteWidth, nIniteHeight);
                Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);

                // Only one control is hosted: anything already in the grid is removed first. A
                // null picker leaves the grid empty.
                UrlViewGrid.Children.Clear();
                if (objWeekDateSelect != null) UrlViewGrid.Children.Add(objWeekDateSelect);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        /// <summary>
        /// Construction of UriView.
        /// </summary>
        /// <param name="sTitle">The title that will be displayed at the top bar of dialog.</param>
        /// <param name="nIniteWidth">The initial width when the Dialog loaded.0 means Dynamic size</param>
        /// <param name="nIniteHeight">The initial height when the Dialog loaded.0 means Dynamic size</param>
        public UriView(ref ImageZoneSelect objImageZoneSelect, string sTitle = "", double nIniteWidth = -1, double nIniteHeight = -1)
        {
            try
            {
                InitView(sTitle, nIniteWidth, nIniteHeight);
                Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);

                UrlViewGrid.Children.Clear();
                // A control can have only one logical parent, so a picker already placed elsewhere
                // makes Add throw; the exception goes to ExceptionParser and the window opens
                // empty.
                UrlViewGrid.Children.Add(objImageZoneSelect);
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        /// <summary>
        /// Super init function .
        /// </summary>
        /// <param name="sTitle">The title that will be displayed at the top bar of dialog.</param>
        /// <param name="nIniteWidth">The initial width when the Dialog loaded.0 means Dynamic size</param>
        /// <param name="nIniteHeight">The initial height when the Dialog loaded.0 means Dynamic size</param>
        private void InitView(string sTitle, double nIniteWidth, double nIniteHeight)
        {
            try
            {
                InitializeComponent();
                // Subscribed once per window, since every constructor calls InitView exactly once.
                this.Closing += CloseView;

                // Only positive sizes are applied, so 0 and the default -1 both keep the XAML
                // size. For example, (0, 300) keeps width 600 and sets height 300.
                if (nIniteWidth  > 0) this.Width  = nIniteWidth;
                if (nIniteHeight > 0) this.Height = nIniteHeight;
                // An empty title leaves the window title unchanged.
                if (!StringHelper.IsEmpty(ref sTitle)) this.Title = sTitle;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        private void CloseView(object o, CancelEventArgs e)
        {
            try
            {
                // The hosted control is detached on closing so it has no parent and the caller can
                // place it elsewhere again.
                UrlViewGrid.Children.Clear();
                // Clearing the source unloads the page shown in the frame.
                UrlViewFrame.Source = null;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        private void HandleConfirm(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing raises Closing, which runs CloseView and detaches the hosted content.
                this.Close();
            }
            catch(Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        #endregion
    }
}

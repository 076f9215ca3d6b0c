/*
 * A popup-styled notice window whose only action, the cancel button, closes it; failures during
 * construction or closing are passed to ExceptionHelper instead of propagating.
 */
using CynoNia.Model.Wins;
using System;
using System.Windows;

namespace EvraVia.Views.DIYViews.DeviceRelated
{
    public partial class DevNoSupportWnd
    {
        public DevNoSupportWnd()
        {
            try
            {
                InitializeComponent();
                EvraVia.Model.Wins.DialogHelperEx.SetWndPopupStyle(this);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #region UiBtnClickHandle
        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

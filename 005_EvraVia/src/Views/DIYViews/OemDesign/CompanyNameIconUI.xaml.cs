using System;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace EvraVia.Views.DIYViews.OemDesign
{
    /// <summary>
    /// Brand line of the login window (UserLoginWindow.CompanyNameGrid): shows the company the
    /// program is published for (IVYPublishDefines._nVMSCompany).
    /// </summary>
    public partial class CompanyNameIconUI : UserControl
    {
        public CompanyNameIconUI()
        {
            InitializeComponent();
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                CompanyNameText.Text = IVYPublishDefines._nVMSCompany.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

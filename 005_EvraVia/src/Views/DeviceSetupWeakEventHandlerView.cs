using CynoNia.Model.Wins;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvraVia.Views
{
    /// <summary>
    /// Empty page of the device setup windows, shown while no setup page is loaded
    /// (_ContentNullVisibility); it covers the content area so clicks don't fall through.
    /// </summary>
    public class DeviceSetupWeakEventHandlerView : UserControl
    {
        public DeviceSetupWeakEventHandlerView()
        {
            try
            {
                Background = Brushes.Transparent;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

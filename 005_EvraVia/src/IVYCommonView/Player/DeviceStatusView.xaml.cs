/*
 * A status overlay control that hides its wait-for-live-stream notice when it is built and passes
 * the low-power replay click on to a delegate set by its owner.
 */
using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.VMSHelper;
using CynoNia.Defines;


namespace IVYCommonView.Player
{
    /// <summary>
    /// DeviceStatusView.xaml
    /// </summary>
    public partial class DeviceStatusView : System.Windows.Controls.UserControl
    {
        #region Init
        /// <summary>
        /// Init DeviceStatusView
        /// </summary>
        public DeviceStatusView()
        {
            try
            {
                InitializeComponent();
                // The notice starts hidden.
                DialogHelper.RefreshUIVisibility(WaitLiveStreamNoticeText, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Handle
        /// <summary>
        /// Assigned by the owning view; while it is null, the replay click does nothing.
        /// </summary>
        public IVYCommonView.Device.HandleReplayLowPowerDevice HandleReplayLowPowerDeviceFun = null;
        /// <summary>
        /// HandleReplayLowPowerDevice
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event</param>
        private void HandleReplayLowPowerDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                if (HandleReplayLowPowerDeviceFun == null)
                    return;
                HandleReplayLowPowerDeviceFun(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

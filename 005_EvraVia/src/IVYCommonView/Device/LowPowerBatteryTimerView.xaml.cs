/*
 * Code-behind for a low-power battery timer panel. Its two handlers pass the sender and the
 * routed-event arguments on to delegates assigned by the host, and a click does nothing while the
 * matching delegate is unset. Exceptions from construction or from a host handler are caught and
 * passed to ExceptionHelper.ExceptionParser.
 */
using IVYAppSkin.Controls.Button;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IVYCommonView.Device
{
    /// <summary>
    /// LowPowerBatteryTimerView.xaml 的交互逻辑
    /// </summary>
    public partial class LowPowerBatteryTimerView : UserControl
    {
        /// <summary>
        /// Plain public delegate fields: assigning with = replaces any earlier handler, while +=
        /// chains handlers.
        /// </summary>
        public HandleReplayLowPowerDevice HandleReplayLowPowerDeviceFun;
        public HandleExitDormantTimer HandleExitDormantTimerFun;

        public LowPowerBatteryTimerView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleReplayLowPowerDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleReplayLowPowerDeviceFun?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleExitDormantTimer(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleExitDormantTimerFun?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

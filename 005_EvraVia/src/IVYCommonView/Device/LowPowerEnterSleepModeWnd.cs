/*
 * Shows a fixed-size, topmost dialog centred on the screen whose content is a
 * LowPowerBatteryTimerView bound to the caller's PlaybackWndModule. The view's two buttons call
 * this window's own handlers, which forward the click to the delegates given to the constructor
 * and then close the dialog. The caller's callback therefore runs before Close; if that callback
 * throws, Close is skipped and the window stays open.
 */
using CyvaRia.StreamPlayer.PlaybackWndHelper;
using CynoNia.Model.Wins;
using System;
using System.Windows;

namespace IVYCommonView.Device
{
    /// <summary>
    /// Notice shown when a low power device in playback is about to sleep: it holds the battery
    /// timer view (retry or cancel the parking timer) over the playback window's state, and
    /// closes after either choice.
    /// </summary>
    public class LowPowerEnterSleepModeWnd : Window
    {
        /// <summary>
        /// Forwarded on the view's retry choice; when null, the click only closes the window.
        /// </summary>
        private readonly HandleReplayLowPowerDevice _funReplayLowPowerDevice;
        private readonly HandleExitDormantTimer _funExitDormantTimer;

        public LowPowerEnterSleepModeWnd(ref PlaybackWndModule objPlaybackWndModule, HandleReplayLowPowerDevice funReplayLowPowerDevice, HandleExitDormantTimer funExitDormantTimer)
        {
            try
            {
                _funReplayLowPowerDevice = funReplayLowPowerDevice;
                _funExitDormantTimer = funExitDormantTimer;

                // The window takes its size from the view, and the user cannot resize it.
                SizeToContent = SizeToContent.WidthAndHeight;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ResizeMode = ResizeMode.NoResize;
                Topmost = true;
                // The view gets this window's wrapper handlers, not the caller's delegates, so
                // both choices also close the dialog.
                Content = new LowPowerBatteryTimerView()
                {
                    DataContext = objPlaybackWndModule,
                    HandleReplayLowPowerDeviceFun = this.HandleReplayLowPowerDevice,
                    HandleExitDormantTimerFun = this.HandleExitDormantTimer,
                };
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
                _funReplayLowPowerDevice?.Invoke(sender, e);
                Close();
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
                _funExitDormantTimer?.Invoke(sender, e);
                Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

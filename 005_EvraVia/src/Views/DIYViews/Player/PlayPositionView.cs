using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace EvraVia.Views.DIYViews.Player
{
    /// <summary>
    /// Position bar of the local player: runs along with the recording in play and reports where
    /// the user drags it to.
    /// </summary>
    public class PlayPositionView : UserControl
    {
        #region Fields

        private readonly Slider _objPositionSlider = new Slider() { Minimum = 0, Maximum = 1, VerticalAlignment = VerticalAlignment.Center };

        private readonly TextBlock _objPlayTimeMaxText = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };

        /// <summary>
        /// Moves the bar on by one second each second while playing.
        /// </summary>
        private readonly DispatcherTimer _objPositionTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };

        #endregion

        #region Events

        /// <summary>
        /// The user dropped the bar at this share (0 to 1) of the recording.
        /// </summary>
        public event Action<float> HandleNotifyPlayPosEvent;

        #endregion

        #region Constructor

        public PlayPositionView()
        {
            try
            {
                DockPanel objPanel = new DockPanel();
                DockPanel.SetDock(_objPlayTimeMaxText, Dock.Right);
                objPanel.Children.Add(_objPlayTimeMaxText);
                objPanel.Children.Add(_objPositionSlider);
                Content = objPanel;

                _objPositionTimer.Tick += HandlePositionTick;
                _objPositionSlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(HandlePositionDragCompleted));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A new recording of nMaxPlayTime seconds starts: the bar goes back to its start.
        /// </summary>
        public void TriggerNewPlayAction(double nMaxPlayTime, string sPlayTimeMax)
        {
            try
            {
                _objPositionSlider.Maximum = nMaxPlayTime > 0 ? nMaxPlayTime : 1;
                _objPositionSlider.Value = 0;
                _objPlayTimeMaxText.Text = sPlayTimeMax ?? string.Empty;
                SetIsPlaying(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void SetIsPlaying(bool bIsPlaying)
        {
            try
            {
                if (bIsPlaying)
                {
                    _objPositionTimer.Start();
                }
                else
                {
                    _objPositionTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePositionTick(object sender, EventArgs e)
        {
            try
            {
                if (_objPositionSlider.Value >= _objPositionSlider.Maximum)
                {
                    _objPositionTimer.Stop();
                    return;
                }
                _objPositionSlider.Value = Math.Min(_objPositionSlider.Maximum, _objPositionSlider.Value + 1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePositionDragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                HandleNotifyPlayPosEvent?.Invoke((float)(_objPositionSlider.Value / _objPositionSlider.Maximum));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}

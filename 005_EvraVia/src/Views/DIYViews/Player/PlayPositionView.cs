/*
 * Shows a local-playback position bar: a slider between the current and total time, all bound to a
 * PlayPositionModule that is the view's DataContext. A caller starts each recording with
 * TriggerNewPlayAction and pauses or resumes with SetIsPlaying. While running, a one-second timer
 * advances the module's index and time text. When the user releases the slider thumb, the index is
 * reported through HandleNotifyPlayPosEvent as a share of the length.
 */
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.DIYViewModule.Player;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

namespace EvraVia.Views.DIYViews.Player
{
    /// <summary>
    /// Position bar of the local player: runs along with the recording in play and reports where
    /// the user drags it to. Its position, length and time texts are held in a PlayPositionModule.
    /// </summary>
    public class PlayPositionView : UserControl
    {
        #region Fields

        private readonly PlayPositionModule _objPlayPositionModule = new PlayPositionModule();

        private readonly TextBlock _objPlayTimeText = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };

        /// <summary>
        /// The Minimum of 0 stays, while the Maximum of 1 holds only until the _PlayMax binding
        /// below takes effect.
        /// </summary>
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
                DataContext = _objPlayPositionModule;
                _objPositionSlider.SetBinding(RangeBase.MaximumProperty, "_PlayMax");
                // Two-way, so dragging the thumb writes the new second straight into
                // _PlayingIndex, which the timer then continues from and the drag handler reports.
                _objPositionSlider.SetBinding(RangeBase.ValueProperty, new Binding("_PlayingIndex") { Mode = BindingMode.TwoWay });
                _objPlayTimeText.SetBinding(TextBlock.TextProperty, "_PlayingTime");
                _objPlayTimeMaxText.SetBinding(TextBlock.TextProperty, "_PlayingTimeMax");

                DockPanel objPanel = new DockPanel();
                DockPanel.SetDock(_objPlayTimeText, Dock.Left);
                DockPanel.SetDock(_objPlayTimeMaxText, Dock.Right);
                objPanel.Children.Add(_objPlayTimeText);
                objPanel.Children.Add(_objPlayTimeMaxText);
                // The slider is added last because a DockPanel's last child fills the space left
                // between the two docked time texts.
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
                // A length of 0 or less is replaced by 1, so the division in
                // HandlePositionDragCompleted has a non-zero divisor after this call.
                _objPlayPositionModule._PlayMax = nMaxPlayTime > 0 ? nMaxPlayTime : 1;
                _objPlayPositionModule._PlayingIndex = 0;
                // The text is reset by hand because the tick first rewrites it only after one
                // second has passed.
                _objPlayPositionModule._PlayingTime = "00:00:00";
                _objPlayPositionModule._PlayingTimeMax = sPlayTimeMax ?? string.Empty;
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
                // At the end the timer stops itself. A later SetIsPlaying(true) restarts it, but
                // this check stops it again on the next tick until a new recording resets the
                // index.
                if (_objPlayPositionModule._PlayingIndex >= _objPlayPositionModule._PlayMax)
                {
                    _objPositionTimer.Stop();
                    return;
                }
                // Math.Min holds the index at the length when that is not a whole number: with
                // _PlayMax 90.5, the tick after 90 sets 90.5 and the next tick stops the timer.
                _objPlayPositionModule._PlayingIndex = Math.Min(_objPlayPositionModule._PlayMax, _objPlayPositionModule._PlayingIndex + 1);
                // The "hh" format gives the TimeSpan's hours part, so 3725 seconds shows as
                // 01:02:05.
                _objPlayPositionModule._PlayingTime = TimeSpan.FromSeconds(_objPlayPositionModule._PlayingIndex).ToString(@"hh\:mm\:ss");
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
                // The share is the index over the length, so dropping at 45 of 90 seconds raises
                // 0.5. It is raised only on release, not while the thumb moves.
                HandleNotifyPlayPosEvent?.Invoke((float)(_objPlayPositionModule._PlayingIndex / _objPlayPositionModule._PlayMax));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}

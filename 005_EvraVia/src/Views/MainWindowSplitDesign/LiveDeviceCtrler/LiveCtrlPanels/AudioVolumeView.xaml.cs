/*
 * Lets the user view and change two volume levels, stored as _AudioVolume and _SpeakerVolume on
 * the shared LiveCtrlViewModule that becomes the control's DataContext on load. The button
 * handlers step either level by 5 within 0 to 100. The mouse-button and drag-completed handlers
 * use the levels as they already stand. Every handler then passes both values together to
 * LiveDevSdkModule.HandleAudioTask. In the other direction, the static HandleRefreshAudioRelated
 * lets outside code write device-reported volumes into the view model through the most recently
 * constructed instance. Each method catches its own exceptions and hands them to
 * ExceptionHelper.ExceptionParser instead of letting them propagate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels
{
    /// <summary>
    /// AudioVolumeView.xaml 的交互逻辑
    /// </summary>
    public partial class AudioVolumeView : UserControl
    {
        /// <summary>
        /// Set in HandleLoaded, and every other instance method reads or writes it, so they all
        /// depend on the Loaded event having run and the instance lookup having succeeded.
        /// </summary>
        CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule _objLiveCtrlViewModule;

        //The reference of AudioVolumeView
        static AudioVolumeView _objAudioVolumeView = null;

        /// <summary>
        /// Audio volume view
        /// </summary>
        public AudioVolumeView()
        {
            try
            {
                InitializeComponent();
                // Stored only after InitializeComponent succeeds; if that throws, the field keeps
                // its previous value.
                _objAudioVolumeView = this;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Local loaded event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Routed event arguments</param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When no shared view model instance is available, the control keeps its existing
                // DataContext and the field stays unset.
                if (!CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out _objLiveCtrlViewModule))
                {
                    return;
                }
                this.DataContext = _objLiveCtrlViewModule;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Handle set audio volume
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Mouse button event arguments</param>
        private void HandleSetAudioVolume(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the volumes already held in the view model; the event arguments are
                // ignored.
                HandleSetAudioVolume();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Handle set audio volume
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Drag completed event arguments</param>
        private void HandleSetAudioVolume(object sender, DragCompletedEventArgs e)
        {
            try
            {
                HandleSetAudioVolume();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Refresh audio related
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks">Out is need clear current thread tasks</param>
        internal static void HandleRefreshAudioRelated(out bool bIsNeedClearCurrentThreadTasks)
        {
            // Assigned first so the out parameter has a value on every path, including the early
            // return and the catch block.
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                // Returns quietly with the flag false when no view has been constructed yet.
                if(_objAudioVolumeView == null)
                {
                    return;
                }
                _objAudioVolumeView.RefreshAudioRelatedUI(out bIsNeedClearCurrentThreadTasks);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Refresh audio related UI
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks">Out is need clear current thread tasks</param>
        private void RefreshAudioRelatedUI(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                bool bIsSirenVolumeAvailable;
                int nAudioVolume;
                int nSpeakerVolume;

                // Reads the current levels from the device module; the flag it returns is what the
                // static caller passes back out.
                EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler.LiveDevSdkModule.HandleGetSirenVolume(out bIsSirenVolumeAvailable, out nAudioVolume, out nSpeakerVolume, out bIsNeedClearCurrentThreadTasks);

                // The device values are written without clamping, so the 0 to 100 bounds used by
                // the step handlers are not applied here.
                _objLiveCtrlViewModule._AudioVolume = nAudioVolume;
                _objLiveCtrlViewModule._SpeakerVolume = nSpeakerVolume;
                _objLiveCtrlViewModule._IsSpeakerVolumeAvailable = bIsSirenVolumeAvailable;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Handle set audio volume
        /// </summary>
        private void HandleSetAudioVolume()
        {
            try
            {
                // Both levels are always sent together, so changing one re-sends the other
                // unchanged.
                int nAudioVolume = _objLiveCtrlViewModule._AudioVolume;
                int nSpeakerVolume = _objLiveCtrlViewModule._SpeakerVolume;
                EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler.LiveDevSdkModule.HandleAudioTask(nAudioVolume, nSpeakerVolume);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Handle add volume
        /// </summary>
        private void HandleAddVolume(object sender, RoutedEventArgs e)
        {
            try
            {
                // Step of 5 on the 0 to 100 range; the sum is clamped to that range before it
                // reaches the view model property.
                _objLiveCtrlViewModule._AudioVolume = Math.Min(100, _objLiveCtrlViewModule._AudioVolume + 5);
                // Sent at once, so each press reaches the device without waiting for a drag or
                // mouse-up event.
                HandleSetAudioVolume();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Handle minus volume
        /// </summary>
        private void HandleMinusVolume(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: at 3, the sum 3 - 5 = -2 and Math.Max returns 0; at 50 the result is
                // 45.
                _objLiveCtrlViewModule._AudioVolume = Math.Max(0, _objLiveCtrlViewModule._AudioVolume - 5);
                HandleSetAudioVolume();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Handle add talk volume
        /// </summary>
        private void HandleAddTalkVolume(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same step and upper bound as HandleAddVolume, applied to the speaker level: at
                // 98, the sum 98 + 5 = 103 becomes 100.
                _objLiveCtrlViewModule._SpeakerVolume = Math.Min(100, _objLiveCtrlViewModule._SpeakerVolume + 5);
                HandleSetAudioVolume();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Handle minus talk volume
        /// </summary>
        private void HandleMinusTalkVolume(object sender, RoutedEventArgs e)
        {
            try
            {
                _objLiveCtrlViewModule._SpeakerVolume = Math.Max(0, _objLiveCtrlViewModule._SpeakerVolume - 5);
                HandleSetAudioVolume();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

    }//end class AudioVolumeView
}//end namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels

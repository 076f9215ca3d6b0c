/*
 * A playback control bar whose static methods start, pause, resume and stop playback of every
 * playback window and keep the shared PlaybackUICtrlModule's button state in step.
 * StartAllPlayback reads _PlaybackStateUI, flips the UI first, then asks PlaybackControlerView to
 * start or pause, and flips the UI back when that call returns nonzero. StopAllPlayback resets the
 * UI to the open state, stops the playback task and may clear the playback list. Every method
 * catches its exceptions and hands them to ExceptionHelper.ExceptionParser.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Log;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.PlayerWndManager;
using EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;



namespace EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler
{
    /// <summary>
    /// PlaybackCtrlView.xaml 的交互逻辑
    /// </summary>
    public partial class PlaybackCtrlView : UserControl
    {
        #region Class-Members
        /// <summary>
        /// The constructor sets this to the most recently constructed instance.
        /// </summary>
        private static PlaybackCtrlView _objPlaybackCtrlView;
        #endregion

        #region Construction
        public PlaybackCtrlView()
        {
            try
            {
                InitializeComponent();
                _objPlaybackCtrlView = this;

            }

            catch (Exception objException)
            {
                // The field is assigned only after InitializeComponent succeeds; a failure there
                // skips the assignment.
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        #endregion

        #region AdapterMsgHandling
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the shared module is unavailable, the DataContext is left as it was.
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                    return;

                DataContext = objPlaybackUICtrlModule;
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        #endregion

        #region FucntionPublic
        public static void StopAllPlayback(bool bIsClearTimeSpander, bool bIsResetTimeSlider = true)
        {
            try
            {
                // The UI is put in the open state before anything stops, and bIsClickAtStopAll
                // clears the rewind flag.
                SetPlayActionUI(false, true, true);

                // The time slider is reset unless the caller passes false, as the record-switch
                // task does.
                PlaybackControlerView.StopPlaybackTask(bIsResetTimeSlider);

                // The list is cleared only when bIsClearTimeSpander is true; the station time line
                // is always cleared along with it.
                ClearPlaybackList(bIsClearTimeSpander);
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }


        public static void PopupDownloadRecord()
        {
            try
            {
                PlaybackControlerView.PopupDownloadRecord();
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        public static void ClearPlaybackList(bool bIsClearTimeSpander)
        {
            try
            {
                bool bIsClearStationTimeLine = true;
                // When bIsClearTimeSpander is false, this method does nothing.
                if (bIsClearTimeSpander)
                {
                    PlaybackControlerView.ClearPlaybackList(true, bIsClearStationTimeLine);
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        public static void StartAllPlayback()
        {
            try
            {
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                    return;

                bool bPlayForceOperation = false;

                // The UI is flipped before the playback call. ShowOpenUI becomes the pause state
                // and forces a start or resume. ShowPauseUI and PLAYBACK_STATE_UI_Resume become
                // the open state. Any other state leaves the UI unchanged.
                switch (objPlaybackUICtrlModule._PlaybackStateUI)
                {
                    case PlaybackStateUI.ShowOpenUI:
                        bPlayForceOperation = true;

                        SetPlayActionUI(true, true);

                        break;
                    case PlaybackStateUI.ShowPauseUI:
                    case PlaybackStateUI.PLAYBACK_STATE_UI_Resume:
                        SetPlayActionUI(false, true);
                        break;
                }


                // With nothing started yet, the call must be a real start whatever the button
                // showed.
                if (! PlaybackWndManager.IsPlaybackStarted())
                {
                    bPlayForceOperation = true;
                }

                if (bPlayForceOperation)    //用户强制需要进行【开始|回放】
                {
                    // If playback is already running, it calls PauseNotResumeAllPlayback(false);
                    // otherwise it starts all playback from the controller's begin time. A nonzero
                    // result puts the UI back to the open state.
                    if((PlaybackWndManager.IsPlaybackStarted() ?
                        PlaybackControlerView.PauseNotResumeAllPlayback(false) :
                        PlaybackControlerView.StartALLPlayback(PlaybackControlerView.GetPlayControlerBeginTime())) != 0)
                    {
                        SetPlayActionUI(false, true);
                    }
                }
                else if (PlaybackControlerView.PauseNotResumeAllPlayback(true) != 0)
                {
                    SetPlayActionUI(true, true);
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        public static void SetPlayActionUI(bool bIsPauseUI, bool bIsJumpPlayActionOnly, bool bIsClickAtStopAll = false)
        {
            try
            {
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                    return;

                // True selects ShowPauseUI and false selects ShowOpenUI; this is the field
                // StartAllPlayback switches on.
                objPlaybackUICtrlModule._PlaybackStateUI = bIsPauseUI ? PlaybackStateUI.ShowPauseUI : PlaybackStateUI.ShowOpenUI;
                objPlaybackUICtrlModule._bIsJumpPlayActionOnly = bIsJumpPlayActionOnly;
                if (bIsClickAtStopAll)
                {
                    objPlaybackUICtrlModule._bIsPlayAsRewind = false;
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        #endregion
    }
}

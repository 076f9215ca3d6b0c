/*
 * A playback bar for SD-card style records, with a slider, play, pause and stop buttons, speed
 * buttons and a stretch toggle. A lazily created singleton keeps the latest constructed control,
 * so the static PlayNewSdRecord can reach it. Playing a record marks it and every later record in
 * PlaybackExpandView's list as unplayed. It then builds that record's UI and queues a task that
 * stops and restarts all playback through PlaybackCtrlView. Slider presses set the module's drag
 * flag. Mouse-up or drag completion seeks to the slider's value as a fraction of its maximum and
 * then clears that flag.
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
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.PlayerWndManager;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;



namespace EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler
{
    /// <summary>
    /// A process-wide holder that the control's constructor fills with itself, so static callers
    /// can find the current control.
    /// </summary>
    public sealed class PlaybackSdCtrlStyleSingleton
    {
        private PlaybackSdCtrlStyleSingleton()
        {
        }

        /// <summary>
        /// isThreadSafe: true means only one holder is created even if Instance is first read from
        /// several threads.
        /// </summary>
        private static readonly Lazy<PlaybackSdCtrlStyleSingleton> lazyPlaybackSdCtrlStyleSingleton = new Lazy<PlaybackSdCtrlStyleSingleton>(
                        () => { return new PlaybackSdCtrlStyleSingleton(); }, 
                        isThreadSafe: true);

        public static PlaybackSdCtrlStyleSingleton Instance
        {
            get
            {
                try
                {
                    if (lazyPlaybackSdCtrlStyleSingleton == null)
                        return null;
                    if (lazyPlaybackSdCtrlStyleSingleton.Value == null)
                        return null;

                    return lazyPlaybackSdCtrlStyleSingleton.Value;
                }

                catch (Exception objException)
                {
                    ExceptionHelper.ExceptionParser(false, ref objException);
                }

                return null;
            }
        }

        /// <summary>
        /// Null until a PlaybackSdCtrlStyle is constructed, and replaced by each later one.
        /// </summary>
        public PlaybackSdCtrlStyle _objPlaybackSdCtrlStyle;
    }

    /// <summary>
    /// PlaybackSdCtrlStyle.xaml 的交互逻辑
    /// </summary>
    public partial class PlaybackSdCtrlStyle : UserControl
    {
        #region Class-Members
        /// <summary>
        /// Passed by ref to ThreadQueueCommonLazyInstance.StartTask whenever a record is switched.
        /// </summary>
        ThreadQueueCommonLazyInstance _objPlaybackTask;
        /// <summary>
        /// Cached in HandleLoaded; handlers null-check it because they may run before it is set or
        /// after the lookup fails.
        /// </summary>
        private PlaybackUICtrlModule _objPlaybackUICtrlModule = null;
        /// <summary>
        /// The slider value to seek to, in the slider's own units, converted to a fraction in
        /// SeekToPlay.
        /// </summary>
        double _nPlaybackSetSeekPos;
        #endregion

        #region Construction
        public PlaybackSdCtrlStyle()
        {
            try
            {
                InitializeComponent();

                // Registering here lets PlayNewSdRecord reach this control through the singleton.
                PlaybackSdCtrlStyleSingleton.Instance._objPlaybackSdCtrlStyle = this;
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        #endregion

        #region MsgHandling
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // handledEventsToo is true, so the press is still seen when the slider or its
                // parts have already marked the event handled.
                SdPlaybackPlayPercent.AddHandler(PreviewMouseDownEvent, new System.Windows.Input.MouseButtonEventHandler(SetSeekPosition), true);

                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out _objPlaybackUICtrlModule))
                    return;
                if (_objPlaybackUICtrlModule == null)
                    return;

                DataContext = _objPlaybackUICtrlModule;

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleStartALLPlayback()
        {
            try
            {
                // A fresh record is loaded when nothing is playing yet or when the module reports
                // a changed record index. Otherwise the click only toggles pause and play.
                if (!PlaybackWndManager.IsPlaybackStarted() || (_objPlaybackUICtrlModule != null && _objPlaybackUICtrlModule._IsPlaybackIndexChanged))
                {
                    PlaybackUICtrlModule.SetNewFileStyleRecordPlayed();

                    HandlePlayNewSdRecord();
                }
                else
                {
                    PlaybackCtrlView.StartAllPlayback();
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleStartALLPlayback(object sender, MouseButtonEventArgs e)
        {
            try
            {
                HandleStartALLPlayback();
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// The static entry point for other views; it does nothing until a control has been
        /// constructed.
        /// </summary>
        public static void PlayNewSdRecord()
        {
            try
            {
                if (PlaybackSdCtrlStyleSingleton.Instance == null) return;
                if (PlaybackSdCtrlStyleSingleton.Instance._objPlaybackSdCtrlStyle == null) return;

                PlaybackSdCtrlStyleSingleton.Instance._objPlaybackSdCtrlStyle.HandlePlayNewSdRecord();
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandlePlayNewSdRecord()
        {
            try
            {
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule))
                    return;

                List<DeviceViewKeys> objDevKeysInPlayback = PlaybackExpandView.GetPlaybackDevKeys();
                // Playback needs at least one device, and only the first device key is used below.
                if (objDevKeysInPlayback == null || objDevKeysInPlayback.Count <= 0)
                {
                    return;
                }

                ObservableCollection<FileStyleRecordInfos> objFileStyleRecordInfos = PlaybackExpandView.GetFileStyleRecordInfos();
                // The play index must be below the record count, so an empty list or an index past
                // the end returns without changes.
                if (objFileStyleRecordInfos == null || objFileStyleRecordInfos.Count <= objPlaybackUICtrlModule._FileStyleRecordPlayIndex)
                    return;

                int nFirstFindPlayIndex = objPlaybackUICtrlModule._FileStyleRecordPlayIndex;

                int nIndex = 0;
                // This resets _bHasPlayed for the chosen record and every later one. For example,
                // with 5 records and index 2, records 2, 3 and 4 are reset and records 0 and 1
                // keep their flags.
                foreach (FileStyleRecordInfos objFileStyleRecordInfo in objFileStyleRecordInfos)
                {
                    if (nIndex >= nFirstFindPlayIndex && nIndex < objFileStyleRecordInfos.Count)
                    {
                        objFileStyleRecordInfos[nIndex].objPlaybackFileInfos._bHasPlayed = false;
                    }

                    nIndex++;
                }


                // This builds the playback UI for the first device, using the chosen record's
                // begin time and file infos.
                PlaybackControlerView.GenerateOneRecordUI(objDevKeysInPlayback[0],
                objFileStyleRecordInfos[nFirstFindPlayIndex].objBeginTime, objFileStyleRecordInfos[nFirstFindPlayIndex].objPlaybackFileInfos);

                // The stop and restart run as a queued task through _objPlaybackTask rather than
                // inline here.
                ThreadQueueCommonLazyInstance.StartTask(25, SwitchRecordToPlayTask, ref _objPlaybackTask, default(ThreadCallBackType), null, false);


                // The expand view is told which record is now playing.
                PlaybackExpandView.SetSdRecordPlayIndex(nFirstFindPlayIndex);

                LogHelper.WriteDebugLog(0, LogWriteFilter._nPlaybackDebugLog, "About To Play-Index", nFirstFindPlayIndex);
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void SwitchRecordToPlayTask(out bool bIsNeedClearCurrentThreadTasks)
        {
            // The task is never asked to clear the thread's other queued tasks.
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                bool bShowResultUI = false;
                // Passing false keeps the playback list. The second false, despite its local name,
                // is the bIsResetTimeSlider argument, so the time slider is not reset.
                PlaybackCtrlView.StopAllPlayback(false, bShowResultUI);
                
                // StopAllPlayback leaves _PlaybackStateUI at ShowOpenUI, so this call takes the
                // forced branch and flips the UI to the pause state.
                PlaybackCtrlView.StartAllPlayback();
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandlePausePlayback(object sender, RoutedEventArgs e)
        {
            try
            {
                // The pause button shares the start toggle; it pauses or resumes depending on the
                // current UI state.
                PlaybackCtrlView.StartAllPlayback();
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleStopALLPlayback(object sender, RoutedEventArgs e)
        {
            try
            {
                // Playback is stopped and the time slider reset, but the playback list is kept.
                PlaybackCtrlView.StopAllPlayback(false);
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void SetSeekPosition(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_objPlaybackUICtrlModule != null)
                {
                    // The flag is set in the preview phase, before the slider handles the press,
                    // and is cleared again after the seek.
                    _objPlaybackUICtrlModule._IsUserDragPlaybackSlider = true;
                }
                // Both seek handlers replace this value before SeekToPlay reads it.
                _nPlaybackSetSeekPos = SdPlaybackPlayPercent.Value;
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void SeekToPlay()
        {
            try
            {
                // This turns the slider value into a fraction. For example, with Maximum 1000 and
                // value 250 the rate is 0.25. A Maximum of 0 gives NaN or infinity in double
                // division, not an exception.
                double nRate = _nPlaybackSetSeekPos / SdPlaybackPlayPercent.Maximum;
                PlaybackWndManager.PlaybackSeekToTime(nRate);

                LogHelper.WriteDebugLog(0, LogWriteFilter._nPlaybackDebugLog, nRate);
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// A click on the track seeks to the slider position read at mouse-up; the drag flag is
        /// cleared only after the seek is issued.
        /// </summary>
        private void HandleSeekToPlay(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The value is read at mouse-up, after the slider has moved to the clicked point.
                _nPlaybackSetSeekPos = SdPlaybackPlayPercent.Value;
                SeekToPlay();

                if (_objPlaybackUICtrlModule != null)
                {
                    _objPlaybackUICtrlModule._IsUserDragPlaybackSlider = false;
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// The end of a thumb drag follows the same path as a click: take the final value, seek,
        /// then clear the drag flag.
        /// </summary>
        private void HandleSeekToPlay(object sender, DragCompletedEventArgs e)
        {
            try
            {
                _nPlaybackSetSeekPos = SdPlaybackPlayPercent.Value;
                SeekToPlay();
                if (_objPlaybackUICtrlModule != null)
                {
                    _objPlaybackUICtrlModule._IsUserDragPlaybackSlider = false;
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Values other than bool are ignored.
                if (!(e.NewValue is bool)) return;

                // While this bar is visible the tool extension bar is hidden, and it is shown
                // again when the bar hides.
                if ((bool)e.NewValue)
                {
                    MainWindow.SwitchShowToolExBar(false);
                }
                else
                {
                    MainWindow.SwitchShowToolExBar(true);
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleIncreaseSpeed(object sender, RoutedEventArgs e)
        {
            try
            {
                // The out value is discarded; any change is expected to reach the UI through the
                // bound module.
                PlaybackUICtrlModule.IncreasePlaybackSpeedRate(out _);
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleDecreaseSpeed(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackUICtrlModule.DecreasePlaybackSpeedRate(out _);
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private void HandleSwitchPlaybackWndStretchMode(object sender, RoutedEventArgs e)
        {
            try
            {
                // This toggles the stretch mode of the playback windows through MainWindowModule.
                MainWindowModule.SwitchPlaybackWndStretchMode();
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        #endregion
    }
}

/*
 * Code-behind for a playback toolbar that turns button clicks into calls on shared playback views
 * and modules, and shows or hides a download-status indicator. When it loads, the control takes
 * the shared PlaybackUICtrlModule instance as its DataContext. The speed handlers read that same
 * instance to decide whether to change the rate or show a notice. The last constructed control is
 * kept in a static field, so other code can toggle the status indicator without a reference to the
 * control. Every handler hands any exception to ExceptionHelper.ExceptionParser instead of letting
 * it escape the UI event.
 */
using CynoNia.Defines;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar;
using EvraVia.Views.DIYViews.Player;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler
{
    /// <summary>
    /// Interaction logic for PlaybackNormalCtrlStyle.xaml
    /// </summary>
    public partial class PlaybackNormalCtrlStyle : UserControl
    {
        #region private object

        /// <summary>
        /// Holds the most recently constructed instance and is null until the first one is built.
        /// The static mask methods do nothing while it is null.
        /// </summary>
        private static PlaybackNormalCtrlStyle _objPlaybackNormalCtrlStyle;

        #endregion
        /// <summary>
        /// The assignment comes after InitializeComponent, so if XAML loading throws, the field is
        /// not set and the exception is passed to ExceptionParser rather than thrown to the caller.
        /// </summary>
        public PlaybackNormalCtrlStyle()
        {
            try
            {
                InitializeComponent();
                _objPlaybackNormalCtrlStyle = this;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the module instance is not available, DataContext keeps whatever value it
                // already had.
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule))
                    return;

                DataContext = objPlaybackUICtrlModule;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        private void HandleStartALLPlayback(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackCtrlView.StartAllPlayback();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        private void HandleStopALLPlayback(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackCtrlView.StopAllPlayback(false, true);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Raises the playback rate through the shared module, except in one case: NVR-path
        /// playback whose speed flag is not set. There it only asks IVYNVRSpeedPlaybackNotice to
        /// decide whether to show its notice, and the rate stays the same.
        /// </summary>
        private void HandleIncreaseSpeed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule))
                {
                    if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == (PlaybackPathType.NVRPath)
                        && !objPlaybackUICtrlModule._bIsIVYNVRPlaybackSpeedFlag)
                    {
                        IVYNVRSpeedPlaybackNotice.CheckIfShowSpeedNoticeUI();
                        return;
                    }
                    // The out argument replaces the local, so the NVR check below reads the
                    // instance returned by the rate change, not the one fetched above.
                    PlaybackUICtrlModule.IncreasePlaybackSpeedRate(out objPlaybackUICtrlModule);

                    if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == (PlaybackPathType.NVRPath))
                    {
                        // IVYNVR回放需要重新跳转
                        PlaybackControlerView.JumpPlayToDateTime();
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
        /// <summary>
        /// Mirrors HandleIncreaseSpeed step for step. It has the same NVR gate and the same jump
        /// after the change, but lowers the rate instead.
        /// </summary>
        private void HandleDecreaseSpeed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule))
                {
                    if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == (PlaybackPathType.NVRPath)
                        && !objPlaybackUICtrlModule._bIsIVYNVRPlaybackSpeedFlag)
                    {
                        IVYNVRSpeedPlaybackNotice.CheckIfShowSpeedNoticeUI();
                        return;
                    }
                    PlaybackUICtrlModule.DecreasePlaybackSpeedRate(out objPlaybackUICtrlModule);

                    if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == (PlaybackPathType.NVRPath))
                    {
                        // IVYNVR回放需要重新跳转
                        PlaybackControlerView.JumpPlayToDateTime();
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
        /// <summary>
        /// Unlike the increase and decrease handlers, this one neither checks that the module
        /// exists nor applies the NVR flag gate. It always jumps after setting the rewind rate,
        /// whatever the path type. The out value is not used.
        /// </summary>
        private void HandleRewindPlayback(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackUICtrlModule.SetRewindPlaybackSpeedRate(out var objPlaybackUICtrlModule);

                PlaybackControlerView.JumpPlayToDateTime();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// A shared click handler. It acts only when the sender is a ToggleButton whose Name
        /// matches PlayBackShowToolBarEx. Any other sender, or a non-ToggleButton, is ignored.
        /// </summary>
        private void CtrlViewMouseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is ToggleButton tempBtn))
                    return;
                if (tempBtn.Name.Equals(PlayBackShowToolBarEx.Name))
                {
                    MainWindow.AutoShowToolExBar();
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        private void HandleOpenRecordPath(object sender, RoutedEventArgs e)
        {
            try
            {
                // The configured record path goes straight to Process.Start. If the path is
                // missing or cannot be opened, the exception goes to ExceptionParser.
                System.Diagnostics.Process.Start(VMSPathHelper._sRecordPath);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        private void HandleDownloadRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackCtrlView.PopupDownloadRecord();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        private void HandleDownloadCloudRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                CloudPlaybackExpandView.DownloadSelectedRecord();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Runs the visibility change on DownloadStatusItem's dispatcher, so a non-UI thread can
        /// call it. Dispatcher.Invoke is synchronous, so the caller waits until the UI thread
        /// reaches ApplicationIdle priority and runs the update.
        /// </summary>
        private void SetWaitAWhileMask(bool bIsShow)
        {
            try
            {
                DownloadStatusItem.Dispatcher.Invoke
                (
                    () =>
                    {
                        DialogHelper.RefreshUIVisibility
                        (
                            DownloadStatusItem,
                            bIsShow
                        );
                    },
                    DispatcherPriority.ApplicationIdle
                );
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        #region public method

        /// <summary>
        /// Shows the status indicator on the last constructed control. It does nothing if no
        /// control has been constructed.
        /// </summary>
        public static void SetWaitAWhileMask()
        {
            try
            {
                if (_objPlaybackNormalCtrlStyle is null)
                    return;

                _objPlaybackNormalCtrlStyle.SetWaitAWhileMask(true);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Hides the status indicator. It is the counterpart of SetWaitAWhileMask and is also a
        /// no-op before any control exists.
        /// </summary>
        public static void RemoveWaitAWhileMask()
        {
            try
            {
                if (_objPlaybackNormalCtrlStyle is null)
                    return;

                _objPlaybackNormalCtrlStyle.SetWaitAWhileMask(false);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        #endregion

        private void HandleSwitchPlaybackWndStretchMode(object sender, RoutedEventArgs e)
        {
            try
            {
                // This handler only forwards to the main window module, which decides the new
                // stretch mode.
                ViewsModule.MainWindowModule.SwitchPlaybackWndStretchMode();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
    }
}

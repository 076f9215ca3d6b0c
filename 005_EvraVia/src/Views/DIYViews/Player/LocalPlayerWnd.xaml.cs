/*
 * Plays a list of recordings in a window through the player control VLCPlayerCtrler and the
 * position bar PlayPositionItem. SetPlaybackFileList sorts the recordings by time, keeps their
 * folder and count, and gives the list to the player. On load the window takes a LocalPlayerModule
 * data context, copies the count into it, subscribes to player and position events and starts the
 * player task. Player callbacks then set the module's playing index and its previous and next
 * flags, while the buttons toggle sound and play, step between records and open the folder. Every
 * handler catches its exceptions and hands them to ExceptionHelper.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls.Primitives;
using IVYAppSkin.Controls.Button;
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DIYViewModule.Player;

namespace EvraVia.Views.DIYViews.Player
{
    /// <summary>
    /// LocalPlayerWnd.xaml 的交互逻辑
    /// </summary>
    public partial class LocalPlayerWnd : IVYSimpleWindow
    {
        public LocalPlayerWnd()
        {
            // Until a list is set the window counts one record, so a new-play notification turns
            // off both previous and next.
            _nPlayNums = 1;
            _sLocalPath = string.Empty;
            try
            {
                InitializeComponent();

                DialogHelperEx.SetWndPopupStyle(this, false, false, true, null);
                // Closing the window shuts the player down through HandleCloseLocalPlayer.
                Closing += HandleCloseLocalPlayer;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region 私有成员

        /// <summary>
        /// Starts false, and HandleAudio flips it on each click.
        /// </summary>
        private bool                    _bIsOpenVoice;
        
        /// <summary>
        /// Set in HandleLoaded only when the DataContext is a LocalPlayerModule, so the handlers
        /// that use it check for null first.
        /// </summary>
        private LocalPlayerModule       _objLocalPlayerModule;

        /// <summary>
        /// Number of recordings in the play list.
        /// </summary>
        private int                     _nPlayNums;

        /// <summary>
        /// Folder of the recordings, opened by HandleOpenLocalPath.
        /// </summary>
        private string                  _sLocalPath;

        #endregion

        #region 公共函数

        /// <summary>
        /// The dictionary is only read, never reassigned. Copying it into a SortedList keyed by
        /// DateTime gives the player the recordings in time order.
        /// </summary>
        public void SetPlaybackFileList(ref ConcurrentDictionary<DateTime, DevPlaybackInfos> dicPlaybackInfos)
        {
            try
            {
                SortedList<DateTime, DevPlaybackInfos> sortedInfos = new SortedList<DateTime, DevPlaybackInfos>();
                foreach (var item in dicPlaybackInfos)
                {
                    // A failing item is logged and the loop goes on, but if Add already worked,
                    // that item stays in the list.
                    try
                    {
                        sortedInfos.Add(item.Key, item.Value);
                        // The folder comes from the first item enumerated that sets it. Example:
                        // full name "D:\rec\a.mp4" with file name "a.mp4" gives index 7 and path
                        // "D:\rec\". If the name is not found, the whole full name is kept.
                        if (StringHelper.IsEmpty(ref _sLocalPath))
                        {
                            string sLocalPath = item.Value._sFileFullName;
                            int nFindIndex = sLocalPath.IndexOf(item.Value._sFileName);
                            if (nFindIndex >= 0)
                                sLocalPath = sLocalPath.Substring(0, nFindIndex);

                            _sLocalPath = sLocalPath;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

                // The count reaches the module only in HandleLoaded, so a list set after loading
                // does not change the module's count.
                _nPlayNums = sortedInfos.Count;
                VLCPlayerCtrler.SetPlaybackFileList(sortedInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
        #region 事件响应

        private void HandleAudio(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first click passes true to the player's volume setting.
                _bIsOpenVoice = !_bIsOpenVoice;

                VLCPlayerCtrler.SetMediaElementVolume(_bIsOpenVoice);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSnapShot(object sender, RoutedEventArgs e)
        {

        }
        
        private void HandleCloseLocalPlayer(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (VLCPlayerCtrler == null)
                    return;
                VLCPlayerCtrler.ClosePlayer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePlayOrPause(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is nullable, so only true plays and both false and null pause.
                if (PlayNPauseBtn.IsChecked == true)
                {
                    PlayPositionItem.SetIsPlaying(true);
                    VLCPlayerCtrler.PlayLocalOrCloudRecordUI();
                }
                else
                {
                    PlayPositionItem.SetIsPlaying(false);
                    VLCPlayerCtrler.PauseLocalOrCloudPlayer();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePlayLastRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objLocalPlayerModule == null)
                    return;

                // The previous record is one less than the module's current index, for example 3
                // gives 2, and no range check is made here.
                int nLastIndex = _objLocalPlayerModule._PlayingIndex - 1;
                VLCPlayerCtrler.PauseLocalOrCloudPlayer();
                VLCPlayerCtrler.GotoLastLocalOrCloudToPlay(nLastIndex);

                // After moving to the earlier record the player is stopped and its task restarted,
                // which starts the new playback.
                VLCPlayerCtrler.StopLocalOrCloudPlayer();
                VLCPlayerCtrler.RestartPlayerTask();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePlayNextRecord(object sender, RoutedEventArgs e)
        {
            try
            {
                // No index is passed here, so the controller itself picks the next record when its
                // task restarts.
                VLCPlayerCtrler.StopLocalOrCloudPlayer();
                VLCPlayerCtrler.RestartPlayerTask();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleOpenLocalPath(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does nothing when no folder was found in SetPlaybackFileList.
                if (StringHelper.IsEmpty(ref _sLocalPath))
                    return;
                Process.Start(_sLocalPath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        
        #endregion

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DataContext is LocalPlayerModule)
                {
                    _objLocalPlayerModule = (LocalPlayerModule)DataContext;
                    _objLocalPlayerModule._PlayNums = _nPlayNums;
                }

                // The handlers are attached before RestartPlayerTask so that the first new-play
                // notification reaches this window.
                VLCPlayerCtrler.HandleNotifyNewPlayEvent += HandleNotifyNewPlayEvent;
                VLCPlayerCtrler.HandleNotifyPlayEndEvent += HandleNotifyPlayEndEvent;

                PlayPositionItem.HandleNotifyPlayPosEvent += HandleNotifyPlayPosEvent;
                VLCPlayerCtrler.RestartPlayerTask();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleNotifyPlayPosEvent(float nDragToPlayPercent)
        {
            try
            {
                VLCPlayerCtrler.SeekLocalOrCloudPlayer(nDragToPlayPercent);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleNotifyPlayEndEvent()
        {
            try
            {
                if (_objLocalPlayerModule != null)
                {
                    // When playback ends, the index goes back to 1 and both step buttons are
                    // turned off.
                    _objLocalPlayerModule._PlayingIndex = 1;
                    _objLocalPlayerModule._IsCanGotoNextIndex = false;
                    _objLocalPlayerModule._IsCanGotoLastIndex = false;
                }

                // Dispatcher.Invoke changes the button and the position bar on UIForDispatchItem's
                // UI thread, whatever thread raised the event.
                UIForDispatchItem.Dispatcher.Invoke(new Action(() =>
                    {
                        PlayNPauseBtn.IsChecked = false;
                        DialogHelper.RefreshUIVisibility(PlayPositionItem, false);
                    }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleNotifyNewPlayEvent(int nIndex, double nMaxPlayTime, string sPlayTimeMax)
        {
            try
            {
                if (_objLocalPlayerModule == null)
                    return;
                // The indexes count from 1. With three records, index 1 turns off previous and
                // turns on next, index 2 turns both on, and index 3 turns previous on and next
                // off.
                _objLocalPlayerModule._PlayingIndex = nIndex;
                // A single record leaves nothing to step to in either direction.
                if (_nPlayNums == 1)
                {
                    _objLocalPlayerModule._IsCanGotoLastIndex = false;
                    _objLocalPlayerModule._IsCanGotoNextIndex = false;
                }
                else if (nIndex >= _nPlayNums)
                {
                    _objLocalPlayerModule._IsCanGotoLastIndex = true;
                    _objLocalPlayerModule._IsCanGotoNextIndex = false;
                }
                else
                {
                    _objLocalPlayerModule._IsCanGotoLastIndex = nIndex != 1 ? true : false;
                    _objLocalPlayerModule._IsCanGotoNextIndex = true;
                }

                // Shows the position bar again, since the play-end handler hid it, and passes the
                // new record's length and display text.
                DialogHelper.RefreshUIVisibility(PlayPositionItem, true);
                PlayPositionItem.TriggerNewPlayAction(nMaxPlayTime, sPlayTimeMax);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleCloseWnd(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
    }
}

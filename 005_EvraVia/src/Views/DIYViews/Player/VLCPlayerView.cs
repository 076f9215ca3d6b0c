using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Views.PlayerWnd;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;

namespace EvraVia.Views.DIYViews.Player
{
    /// <summary>
    /// Player of the local player window: plays a list of recorded files one after another
    /// through the VLC control (VLCPlayerModule).
    /// </summary>
    public class VLCPlayerView : UserControl
    {
        #region Fields

        private VlcControl _objVlcControl = new VlcControl();

        private VLCPlayerModule _objVLCPlayerModule = null;

        private EventHandler<VlcMediaPlayerBufferingEventArgs> _ptrBufferingFun = null;

        /// <summary>
        /// Recordings in time order.
        /// </summary>
        private List<DevPlaybackInfos> _listPlaybackInfos = new List<DevPlaybackInfos>();

        /// <summary>
        /// 0-based index of the recording RestartPlayerTask plays next.
        /// </summary>
        private int _nNextPlayIndex = 0;

        #endregion

        #region Events

        /// <summary>
        /// A recording started: its 1-based index, its length in seconds and that length as text.
        /// </summary>
        public event Action<int, double, string> HandleNotifyNewPlayEvent;

        /// <summary>
        /// The last recording of the list has been played.
        /// </summary>
        public event Action HandleNotifyPlayEndEvent;

        #endregion

        #region Constructor

        public VLCPlayerView()
        {
            try
            {
                Content = _objVlcControl;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Methods

        public void SetPlaybackFileList(SortedList<DateTime, DevPlaybackInfos> sortedInfos)
        {
            try
            {
                _listPlaybackInfos = sortedInfos == null ? new List<DevPlaybackInfos>() : new List<DevPlaybackInfos>(sortedInfos.Values);
                _nNextPlayIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Plays the next recording of the list; past the last one, the list starts over and the
        /// end is notified.
        /// </summary>
        public void RestartPlayerTask()
        {
            try
            {
                if (_nNextPlayIndex < 0 || _nNextPlayIndex >= _listPlaybackInfos.Count)
                {
                    _nNextPlayIndex = 0;
                    HandleNotifyPlayEndEvent?.Invoke();
                    return;
                }
                VLCPlayerModule.InitPlayer(ref _objVLCPlayerModule, ref _objVlcControl, ref _ptrBufferingFun);
                DevPlaybackInfos objDevPlaybackInfos = _listPlaybackInfos[_nNextPlayIndex];
                int nPlayIndex = ++_nNextPlayIndex;
                VLCPlayerModule.SetNewPlayURL(ref _objVLCPlayerModule, ref _objVlcControl, objDevPlaybackInfos._sFileFullName);

                TimeSpan objPlayTimeMax = objDevPlaybackInfos._objEndTime - objDevPlaybackInfos._objBeginTime;
                if (objPlayTimeMax < TimeSpan.Zero)
                {
                    objPlayTimeMax = TimeSpan.Zero;
                }
                HandleNotifyNewPlayEvent?.Invoke(nPlayIndex, objPlayTimeMax.TotalSeconds, objPlayTimeMax.ToString(@"hh\:mm\:ss"));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Makes the recording of 1-based index nIndex the next one RestartPlayerTask plays.
        /// </summary>
        public void GotoLastLocalOrCloudToPlay(int nIndex)
        {
            try
            {
                _nNextPlayIndex = Math.Max(0, nIndex - 1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void PlayLocalOrCloudRecordUI()
        {
            VLCPlayerModule.ContinuePlay(ref _objVLCPlayerModule, ref _objVlcControl);
        }

        public void PauseLocalOrCloudPlayer()
        {
            VLCPlayerModule.PausePlay(ref _objVLCPlayerModule, ref _objVlcControl);
        }

        public void StopLocalOrCloudPlayer()
        {
            VLCPlayerModule.StopPlay(ref _objVLCPlayerModule, ref _objVlcControl);
        }

        /// <summary>
        /// Moves to a share (0 to 1) of the recording in play.
        /// </summary>
        public void SeekLocalOrCloudPlayer(float nDragToPlayPercent)
        {
            VLCPlayerModule.SeekPosition(ref _objVLCPlayerModule, ref _objVlcControl, nDragToPlayPercent);
        }

        /// <summary>
        /// Sound on (full volume) or off.
        /// </summary>
        public void SetMediaElementVolume(bool bIsOpenVoice)
        {
            VLCPlayerModule.SetVoiceVolume(ref _objVLCPlayerModule, ref _objVlcControl, bIsOpenVoice ? 1.0 : 0.0);
        }

        public void ClosePlayer()
        {
            VLCPlayerModule.UninitPlayer(ref _objVLCPlayerModule, ref _objVlcControl);
        }

        #endregion
    }
}

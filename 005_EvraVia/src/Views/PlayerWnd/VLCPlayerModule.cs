/*
 * Wraps the media player of one VlcControl for a playback window. InitPlayer builds the player
 * once from the libvlc folder and hooks the window's buffering handler. The play, pause, seek,
 * rate and volume calls then act on that player, and UninitPlayer stops it, unhooks the handler
 * and releases the control's provider. Every method is static and takes the module by ref, so the
 * caller holds the instance: InitPlayer may create it, and UninitPlayer sets the caller's variable
 * to null. Every player call passes through GetMediaPlayer, so it does nothing before InitPlayer
 * has made a player or after UninitPlayer.
 */
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CyvaRia.StreamPlayer;
using System;
using System.IO;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;

namespace EvraVia.Views.PlayerWnd
{
    /// <summary>
    /// Drives the VLC player of one playback window (local and cloud records, played from a URL).
    /// </summary>
    public class VLCPlayerModule
    {
        #region DataMembers
        /// <summary>
        /// Player created over the libvlc folder of the program.
        /// </summary>
        private VlcMediaPlayer _objMediaPlayer = null;

        /// <summary>
        /// Buffering handler of the window, hooked to the player.
        /// </summary>
        private EventHandler<VlcMediaPlayerBufferingEventArgs> _ptrBufferingFun = null;

        /// <summary>
        /// URL in play.
        /// </summary>
        private string _sPlayUrl = string.Empty;
        #endregion

        #region Player
        /// <summary>
        /// Creates the player of the control once, and hooks the buffering handler.
        /// </summary>
        public static void InitPlayer(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl, ref EventHandler<VlcMediaPlayerBufferingEventArgs> ptrBufferingFun)
        {
            try
            {
                // Without a control there is no SourceProvider to build the player on. The
                // caller's module is then left as it was, which may be null.
                if (objVlcControl == null)
                {
                    return;
                }
                // The new module reaches the caller through ref, and the caller keeps it for all
                // later calls.
                if (objVLCPlayerModule == null)
                {
                    objVLCPlayerModule = new VLCPlayerModule();
                }
                // A module that already has a player returns here. This keeps the player from
                // being created twice and the handler from being hooked twice.
                if (objVLCPlayerModule._objMediaPlayer != null)
                {
                    return;
                }

                string sVLCLibPath = VMSLibHelper.GetVLCLibPath();
                // If creating the player throws, the catch below runs and _objMediaPlayer stays
                // null, so the later play calls all return early.
                objVlcControl.SourceProvider.CreatePlayer(new DirectoryInfo(sVLCLibPath));
                // The player is read back from the control's provider and kept here, so the static
                // calls can reach it without going through the control.
                objVLCPlayerModule._objMediaPlayer = objVlcControl.SourceProvider.MediaPlayer;
                // A null handler still leaves a working player; only the hook is skipped.
                // _ptrBufferingFun then stays null, so UninitPlayer skips the unhook.
                if (objVLCPlayerModule._objMediaPlayer != null && ptrBufferingFun != null)
                {
                    objVLCPlayerModule._ptrBufferingFun = ptrBufferingFun;
                    objVLCPlayerModule._objMediaPlayer.Buffering += ptrBufferingFun;
                }
                LogHelper.WriteLog("VLC player created at " + sVLCLibPath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Stops the player, unhooks the handler and releases the player of the control.
        /// </summary>
        public static void UninitPlayer(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl)
        {
            try
            {
                if (objVLCPlayerModule == null)
                {
                    return;
                }
                VlcMediaPlayer objMediaPlayer = objVLCPlayerModule._objMediaPlayer;
                if (objMediaPlayer != null)
                {
                    // The player is stopped and its handler removed before the provider is
                    // disposed, so the window gets no buffering events while the player is torn
                    // down.
                    objMediaPlayer.Stop();
                    if (objVLCPlayerModule._ptrBufferingFun != null)
                    {
                        objMediaPlayer.Buffering -= objVLCPlayerModule._ptrBufferingFun;
                    }
                }
                // The provider is disposed even when no player was made. A null control or
                // provider is skipped by the ?. chain.
                objVlcControl?.SourceProvider?.Dispose();
                objVLCPlayerModule._objMediaPlayer = null;
                objVLCPlayerModule._ptrBufferingFun = null;
                objVLCPlayerModule._sPlayUrl = string.Empty;
                // The fields are reset before this line, so any other reference to this instance
                // also finds no player. Only then is the caller's own reference cleared.
                objVLCPlayerModule = null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Play
        /// <summary>
        /// Plays a new URL (a local file path or a cloud address) from its start.
        /// </summary>
        public static void SetNewPlayURL(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl, string sPlayUrl)
        {
            try
            {
                // With no player (not yet initialised, or already released), the URL is not stored
                // and nothing plays.
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return;
                }
                // The URL is stored before Play, so IntervalCheckIsPlaying can report this media
                // as soon as VLC plays it.
                objVLCPlayerModule._sPlayUrl = sPlayUrl;
                // UriKind.RelativeOrAbsolute accepts both a plain local file path and an absolute
                // cloud address.
                objMediaPlayer.Play(new Uri(sPlayUrl, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Plays on from where the player stands.
        /// </summary>
        public static void ContinuePlay(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl)
        {
            try
            {
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return;
                }
                // The guard keeps a repeated call from calling Play on a player that is already
                // playing.
                if (!objMediaPlayer.IsPlaying())
                {
                    objMediaPlayer.Play();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Pauses only while the player is playing. VLC's pause toggles the state, so calling it on
        /// a paused player would resume it, and the IsPlaying check prevents that.
        /// </summary>
        public static void PausePlay(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl)
        {
            try
            {
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return;
                }
                if (objMediaPlayer.IsPlaying())
                {
                    objMediaPlayer.Pause();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static void StopPlay(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl)
        {
            try
            {
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return;
                }
                // After the stop the URL is cleared, so IntervalCheckIsPlaying turns false until
                // SetNewPlayURL stores a new URL.
                objMediaPlayer.Stop();
                objVLCPlayerModule._sPlayUrl = string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Moves to a share (0 to 1) of the media.
        /// </summary>
        public static void SeekPosition(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl, float nPlayPercent)
        {
            try
            {
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return;
                }
                // Position is a fraction of the media length: 0.25 on a 40-minute record moves to
                // minute 10. The value is passed on without a range check.
                objMediaPlayer.Position = nPlayPercent;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Rate is written only when it differs, so repeated calls with the same speed leave the
        /// player untouched. A rate of 1 is normal speed and 2 is double.
        /// </summary>
        public static void SetSpeedRate(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl, float nSpeedRate)
        {
            try
            {
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return;
                }
                if (objMediaPlayer.Rate != nSpeedRate)
                {
                    objMediaPlayer.Rate = nSpeedRate;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Volume as a share (0 to 1); VLC takes it in percent.
        /// </summary>
        public static void SetVoiceVolume(ref VLCPlayerModule objVLCPlayerModule, ref VlcControl objVlcControl, double nVolume)
        {
            try
            {
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return;
                }
                // Example: 0.456 × 100 = 45.6, which rounds to 46. Math.Round rounds halves to
                // even, so 0.125 gives 12.5, which rounds to 12. The value is not clamped here.
                objMediaPlayer.Audio.Volume = (int)Math.Round(nVolume * 100);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True while a URL is set and the player plays it.
        /// </summary>
        public static bool IntervalCheckIsPlaying(ref VLCPlayerModule objVLCPlayerModule)
        {
            // False is also the answer when there is no player or when an exception is caught.
            bool bIsPlaying = false;
            try
            {
                if (!GetMediaPlayer(ref objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer))
                {
                    return bIsPlaying;
                }
                // Both conditions must hold. Once StopPlay has cleared the URL, this reads false
                // even before VLC reports that it has stopped.
                bIsPlaying = !string.IsNullOrEmpty(objVLCPlayerModule._sPlayUrl) && objMediaPlayer.IsPlaying();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bIsPlaying;
        }

        /// <summary>
        /// The single gate for the play calls. A null module or a null player gives false with a
        /// null out value, so callers return before touching the player.
        /// </summary>
        private static bool GetMediaPlayer(ref VLCPlayerModule objVLCPlayerModule, out VlcMediaPlayer objMediaPlayer)
        {
            objMediaPlayer = objVLCPlayerModule?._objMediaPlayer;
            return objMediaPlayer != null;
        }
        #endregion
    }
}

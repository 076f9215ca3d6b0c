// Stand-in for the VLC media player of Vlc.DotNet.Core (not served as a package). It keeps the
// player state the callers drive (media, play/pause/stop, position, rate, volume) and reports a
// full cache when a media starts, but decodes nothing: libvlc is not here.
using System;
using System.IO;

namespace Vlc.DotNet.Core
{
    /// <summary>
    /// Buffering progress of the player, in percent.
    /// </summary>
    public class VlcMediaPlayerBufferingEventArgs : EventArgs
    {
        public VlcMediaPlayerBufferingEventArgs(float nNewCache)
        {
            NewCache = nNewCache;
        }

        public float NewCache { get; private set; }
    }

    /// <summary>
    /// Sound of the player.
    /// </summary>
    public class VlcAudio
    {
        /// <summary>
        /// Volume from 0 to 200, as libvlc takes it.
        /// </summary>
        public int Volume
        {
            get => _nVolume;
            set => _nVolume = Math.Max(0, Math.Min(200, value));
        }
        private int _nVolume = 100;

        public bool IsMute { get; set; }
    }

    /// <summary>
    /// One player over a libvlc folder.
    /// </summary>
    public class VlcMediaPlayer : IDisposable
    {
        private readonly object _objStateLock = new object();
        private Uri _objMedia = null;
        private bool _bIsPlaying = false;
        private float _nPosition = 0;

        public VlcMediaPlayer(DirectoryInfo objVlcLibDirectory, params string[] sOptions)
        {
            VlcLibDirectory = objVlcLibDirectory;
            Options = sOptions ?? new string[0];
            Audio = new VlcAudio();
        }

        public DirectoryInfo VlcLibDirectory { get; private set; }

        public string[] Options { get; private set; }

        public VlcAudio Audio { get; private set; }

        public event EventHandler<VlcMediaPlayerBufferingEventArgs> Buffering;

        /// <summary>
        /// Play speed, 1 is normal.
        /// </summary>
        public float Rate { get; set; } = 1;

        /// <summary>
        /// Position in the media, from 0 to 1.
        /// </summary>
        public float Position
        {
            get { lock (_objStateLock) { return _nPosition; } }
            set { lock (_objStateLock) { _nPosition = Math.Max(0, Math.Min(1, value)); } }
        }

        public void SetMedia(Uri objMedia, params string[] sOptions)
        {
            lock (_objStateLock)
            {
                _objMedia = objMedia;
                _nPosition = 0;
                _bIsPlaying = false;
            }
        }

        public bool IsPlaying()
        {
            lock (_objStateLock)
            {
                return _bIsPlaying;
            }
        }

        public void Play()
        {
            lock (_objStateLock)
            {
                if (_objMedia == null)
                {
                    return;
                }
                _bIsPlaying = true;
            }
            Buffering?.Invoke(this, new VlcMediaPlayerBufferingEventArgs(100));
        }

        public void Play(Uri objMedia, params string[] sOptions)
        {
            SetMedia(objMedia, sOptions);
            Play();
        }

        public void Pause()
        {
            lock (_objStateLock)
            {
                _bIsPlaying = false;
            }
        }

        public void Stop()
        {
            lock (_objStateLock)
            {
                _bIsPlaying = false;
                _nPosition = 0;
            }
        }

        public void Dispose()
        {
            Stop();
            Buffering = null;
        }
    }
}

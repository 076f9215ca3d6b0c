/*
 * PlaybackDownloadModule holds the download window's bindable flags for select-all and for a
 * running download. PlaybackDownloadModuleSingleton exposes one shared instance of it. Each setter
 * returns early when the value is unchanged, so OnPropertyChanged fires only on a real change. The
 * singleton is built lazily on the first read of Instance, and its module field is created along
 * with it. Callers reach the state through Instance._objPlaybackDownloadModule.
 */
using System;
using CynoNia.MVVM;
using CynoNia.Model.Wins;

namespace EvraVia.Views.PlaybackDownload
{
    /// <summary>
    /// Bindable state of the download window: the select-all box and whether a download runs.
    /// </summary>
    public class PlaybackDownloadModule : IVYBaseMvvmModule
    {
        private bool _bIsSelectedAll = false;
        public bool _IsSelectedAll
        {
            get => _bIsSelectedAll;
            set
            {
                try
                {
                    // Setting true twice in a row raises only one notification, because the second
                    // call returns here.
                    if (_bIsSelectedAll == value)
                    {
                        return;
                    }
                    _bIsSelectedAll = value;
                    // nameof keeps the raised name in step with the property that bindings use.
                    OnPropertyChanged(nameof(_IsSelectedAll));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsDownloading = false;
        public bool _IsDownloading
        {
            get => _bIsDownloading;
            set
            {
                try
                {
                    if (_bIsDownloading == value)
                    {
                        return;
                    }
                    _bIsDownloading = value;
                    OnPropertyChanged(nameof(_IsDownloading));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
    }

    /// <summary>
    /// Process-wide holder for the one PlaybackDownloadModule.
    /// </summary>
    public sealed class PlaybackDownloadModuleSingleton
    {
        public static PlaybackDownloadModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazyPlaybackDownloadModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                // This is reached only when building the lazy value threw; the exception has
                // already been reported, and Instance gives null.
                return null;
            }
        }

        /// <summary>
        /// Passing true makes the Lazy thread-safe, so concurrent first reads still build exactly
        /// one instance.
        /// </summary>
        private static readonly Lazy<PlaybackDownloadModuleSingleton> lazyPlaybackDownloadModuleSingleton = new Lazy<PlaybackDownloadModuleSingleton>(() => new PlaybackDownloadModuleSingleton(), true);

        public PlaybackDownloadModule _objPlaybackDownloadModule = new PlaybackDownloadModule();

        /// <summary>
        /// The constructor is private, so Instance is the only way to obtain the object.
        /// </summary>
        private PlaybackDownloadModuleSingleton()
        {
        }
    }
}

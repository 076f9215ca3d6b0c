/*
 * Holds one PlaybackUICtrlModule for the whole process, created on the first read of Instance and
 * shared by every caller after that.
 */
using System;
using CynoNia.Model.Wins;

namespace EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler
{
    /// <summary>
    /// Process-wide holder for the one PlaybackUICtrlModule.
    /// </summary>
    public sealed class PlaybackUICtrlModuleSingleton
    {
        public static PlaybackUICtrlModuleSingleton Instance
        {
            get
            {
                try
                {
                    // The Lazy is built with true, so it is thread-safe: first reads that race run
                    // the factory once. If the constructor throws, Lazy keeps that exception and
                    // every later read throws it again.
                    return lazyPlaybackUICtrlModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                // Reached only after a failure, so callers must null-check Instance.
                return null;
            }
        }

        private static readonly Lazy<PlaybackUICtrlModuleSingleton> lazyPlaybackUICtrlModuleSingleton = new Lazy<PlaybackUICtrlModuleSingleton>(() => new PlaybackUICtrlModuleSingleton(), true);

        public PlaybackUICtrlModule _objPlaybackUICtrlModule = new PlaybackUICtrlModule();

        private PlaybackUICtrlModuleSingleton()
        {
        }
    }
}

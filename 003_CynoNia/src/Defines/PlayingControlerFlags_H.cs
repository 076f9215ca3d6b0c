/*
 * Holds the shared playback state as public fields on plain classes: boolean and path flags,
 * timestamps, and stream tuning values that other code reads and writes directly. Each class pairs
 * a before-play reset, which clears only what a new or seek play must restart, with an at-exit
 * reset that returns it to idle values. Every method catches its own exceptions and passes them to
 * ExceptionHelper.ExceptionParser rather than rethrowing. PlayingControlerTimes adds a repeating
 * 15-second deadline check, and PlayingControlerFlags keeps a clamped stream sleep interval
 * derived from playback speed.
 */
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;

namespace CynoNia.Defines
{
    public class PlaybackState
    {
        public bool _bIsManualSetQuit = false;
        public bool _bIsQuitPbFlag = false;
        public bool _bIsPlaying = false;
        public bool _bIsNewPlayTask = false;
        public bool _bIsNVRCommandFromUser = false;
        public bool _bIsPlaybackManualPaused = false;
        public bool _bIsMediaVolumeOpened = false;
        public bool _bIsSyncStreamPaused = false;
        /// <summary>
        /// Starts at NonePath and is set back to NonePath only by ResetAtExit; ResetBeforePlay
        /// reads it but never changes it.
        /// </summary>
        public PlaybackPathType _nCurrentPbPath = PlaybackPathType.NonePath;
        /// <summary>
        /// Clears the quit and manual-pause flags for the coming play but leaves _bIsPlaying,
        /// _nCurrentPbPath and _bIsNewPlayTask as they are, so the caller must set those itself.
        /// </summary>
        public void ResetBeforePlay(bool bIsSeekPlay)
        {
            try
            {
                _bIsManualSetQuit = false;
                _bIsQuitPbFlag = false;
                _bIsPlaybackManualPaused = false;
                // The sync-stream pause survives only one case: a seek play while the current path
                // is SdPath. A seek on any other path, or any non-seek play, clears it.
                if (!bIsSeekPlay || _nCurrentPbPath != PlaybackPathType.SdPath)
                {
                    _bIsSyncStreamPaused = false;
                }
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
        }
        /// <summary>
        /// Unlike ResetBeforePlay, this sets the quit flag to true. It does not touch
        /// _bIsManualSetQuit or _bIsMediaVolumeOpened, so those keep their last values after exit.
        /// </summary>
        public void ResetAtExit()
        {
            try
            {
                _bIsQuitPbFlag = true;
                _bIsPlaying = false;
                _nCurrentPbPath = PlaybackPathType.NonePath;
                _bIsNewPlayTask = false;
                _bIsNVRCommandFromUser = false;
                _bIsPlaybackManualPaused = false;
                _bIsSyncStreamPaused = false;
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
        }
    }
    public class PlayingControlerTimes
    {
        /// <summary>
        /// All timestamps start at construction time, so before any reset the wait deadline has
        /// already passed.
        /// </summary>
        public DateTime _objAVStreamLastPlayTime = System.DateTime.Now;
        public DateTime _objPbFirstBeginTime = System.DateTime.Now;
        public DateTime _objPbFinalEndTime = System.DateTime.Now;
        public DateTime _objPbCurrentBeginTime = System.DateTime.Now;
        public DateTime _objPbCurrentEndTime = System.DateTime.Now;
        public DateTime _objWaitStartPlayMaxTimeOut = System.DateTime.Now;
        public DateTime _objNextBeginPlayCheckInterval = System.DateTime.Now;

        /// <summary>
        /// First-begin and current begin/end times are kept here, so they carry over into the new
        /// play. Only ResetTimesAtExit moves them.
        /// </summary>
        public void ResetTimesBeforePlay()
        {
            try
            {
                _objAVStreamLastPlayTime = System.DateTime.Now;
                _objPbFinalEndTime = DateTime.Now;
                _objWaitStartPlayMaxTimeOut = DateTime.Now;
                _objNextBeginPlayCheckInterval = DateTime.Now;
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
        }
        public void ResetTimesAtExit()
        {
            try
            {
                _objAVStreamLastPlayTime = System.DateTime.Now;
                _objPbFirstBeginTime = DateTime.Now;
                _objPbFinalEndTime = DateTime.Now;
                _objPbCurrentBeginTime = DateTime.Now;
                _objPbCurrentEndTime = DateTime.Now;
                _objWaitStartPlayMaxTimeOut = DateTime.Now;
                _objNextBeginPlayCheckInterval = DateTime.Now;
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
        }
        /// <summary>
        /// Returns true once the deadline has passed, then moves it forward 15000 ms from the old
        /// deadline, not from now. Example: the deadline is reset at t=0 and the check runs at
        /// t=1s, so it returns true and the deadline becomes 15s. It then returns false until 15s.
        /// If the deadline is far behind, several calls in a row return true until it catches up.
        /// </summary>
        public bool WaitStartPlayMaxTimeOut()
        {
            bool bIsTimeOutFlag = false;
            try
            {
                if (_objWaitStartPlayMaxTimeOut.CompareTo(DateTime.Now) < 0)
                {
                    bIsTimeOutFlag = true;
                    _objWaitStartPlayMaxTimeOut = _objWaitStartPlayMaxTimeOut.AddMilliseconds(15000.0);
                }
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
            return bIsTimeOutFlag;
        }
    }
    public class PlayingControlerFlags
    {
        public bool _bIsOperateChan = true;
        public bool _bIsLoaded = false;
        public bool _bHasCheckCoverTime = false;
        public bool _bIsRecordCanPlay = false;
        public bool _bIPCHasSetFrameRate = false;
        /// <summary>
        /// 55 matches the default sleep interval and the fallback returned by GetAVStreamSleepTime.
        /// </summary>
        public int _nAVPlayPTSInterval = 55;
        public int _nNVRUniquePlayChan = 0;
        public ulong _nPTSOfLastFrame = 0;
        public DevDynamicDatas _objDevDynamicDatas = new DevDynamicDatas();
        /// <summary>
        /// Changed only by SetAVStreamSleepTime and ResetFlagsAtExit, which sets it to 0.
        /// </summary>
        private int _nAVStreamSleepMillionsecs = 55;
        public void SetAVStreamSleepTime(int nMillionsecs, double nSpeedRate, bool bNeedSyncVideoToAudio)
        {
            try
            {
                // Example: 55 ms at speed 2.0 gives (int)27.5 = 27. At speed 0.01 it gives 5500,
                // which the range check below replaces with 1000.
                _nAVStreamSleepMillionsecs = (int)(nMillionsecs / nSpeedRate);
                if (bNeedSyncVideoToAudio)
                {
                    // The video-to-audio sync override discards the speed-based value.
                    _nAVStreamSleepMillionsecs = 5;
                }
                // Any result outside 1 to 5000 ms, such as one from a negative speed, falls back
                // to 1000.
                if (_nAVStreamSleepMillionsecs <= 0 || _nAVStreamSleepMillionsecs > 5000)
                {
                    _nAVStreamSleepMillionsecs = 1000;
                }
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
        }
        public int GetAVStreamSleepTime()
        {
            try
            {
                // After ResetFlagsAtExit this returns 0 until SetAVStreamSleepTime is called
                // again. The 55 below is reached only through the catch.
                return _nAVStreamSleepMillionsecs;
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
            return 55;
        }
        public void ResetFlagsBeforePlay(bool bIsSeekPlay)
        {
            try
            {
                // A seek play keeps the frame-rate flag and the device dynamic data. The PTS
                // interval and the last-frame PTS are reset on every call.
                if (!bIsSeekPlay)
                {
                    _bIPCHasSetFrameRate = false;
                    _objDevDynamicDatas.Reset();
                }
                _nAVPlayPTSInterval = 55;
                _nPTSOfLastFrame = 0;
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
        }
        /// <summary>
        /// Leaves _bIsLoaded and _bIsRecordCanPlay unchanged.
        /// </summary>
        public void ResetFlagsAtExit()
        {
            try
            {
                _bIsOperateChan = true;
                _bHasCheckCoverTime = false;
                _bIPCHasSetFrameRate = false;
                _nAVPlayPTSInterval = 55;
                _nNVRUniquePlayChan = 0;
                _nAVStreamSleepMillionsecs = 0;
                _objDevDynamicDatas.Reset();
                _nPTSOfLastFrame = 0;
            }
            catch (Exception except)
            {
                ExceptionHelper.ExceptionParser(false, except, true);
            }
        }
    }
    /// <summary>
    /// Visibility switches held as auto-properties with no logic; each defaults to false.
    /// </summary>
    public class LiveCtrlShowFlags
    {
        public const int _nMaxPanelNumsInOnePage = 3;
        public bool _bIsShowPTZCommPanel { get; set; }
        public bool _bIsShowCruisePanel { get; set; }
        public bool _bIsShowGuardPanel { get; set; }
        public bool _bIsShowPresetPanel { get; set; }
        public bool _bIsShowWLPanel { get; set; }
        public bool _bIsShowVisionPanel { get; set; }
        public bool _bHasAudioVolume { get; set; }
    }
}

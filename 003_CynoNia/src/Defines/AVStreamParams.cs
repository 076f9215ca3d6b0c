/*
 * Holds per-stream playback state and decides, frame by frame, whether the lagging audio or video
 * stream should keep catching up with the other. The four public CheckIfNeedSync methods fix two
 * choices, live versus playback and which stream lags, and pass everything else to
 * CheckIfNeedSyncVideoOrAudio. That method compares the PTS gap against a start threshold, a lower
 * continue threshold and an upper error bound. The caller owns an int try counter passed by ref on
 * every call; it carries the sync state from frame to frame, so one counter per stream has to be
 * reused across calls. The constructor preallocates the audio and video frame buffers once.
 */
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;

namespace CynoNia.Defines
{
    public class AVStreamParams
    {
        /// <summary>
        /// Lower edge of the continue band: once syncing has started, a gap above this keeps it
        /// going even when the gap is below the start threshold.
        /// </summary>
        public const int _nAudioNVideoMinSynchronizePTS = 500; /*Start asynchronous compensation*/

        /// <summary>
        /// Caps a sync run: after 24 consecutive true results, the 25th call resets the counter and
        /// returns false.
        /// </summary>
        public const int _nAudioNVideoMaxSynchronizeTryCount = 25;
        public const int _nLiveAudioNVideoMaxSynchronizePTS = 8500; /*Avoid audio-video PTS jitter */
        public const int _nLiveAudioNVideoErrorChkSynchronizePTS = 36500; /* Avoid error pts data */
        public const int _nPlaybackAudioNVideoMaxSynchronizePTS = 1200; /*Avoid audio-video PTS jitter */
        public const int _nPlaybackAudioNVideoErrorChkSynchronizePTS = 32500; /* Avoid error pts data */
        public int _nAVSleepTime = 400;

        public CynoNia.SDK.SDKDefinedDevType _nSDKDefinedDevType = SDK.SDKDefinedDevType.SDKDefinedDevType_Invalid;

        /* Data Prepared Before Sleep Task */
        public UInt64 _nPTSOfLastFrame;
        public int _nAVSpeed;
        public int _nAVLength;
        public byte[] _buffVideoFrame;
        public PreAssignedMem _objVideoFrame;
        public PreAssignedMem _objAudioFrame;
        
        /// <summary>
        /// If an allocation throws, InitFrameBuffer catches it, so the object is still built but
        /// one or both frame buffers can remain null.
        /// </summary>
        public AVStreamParams()
        {
            try
            {
                InitFrameBuffer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
        
        private void InitFrameBuffer()
        {
            try
            {
                // The null checks make a repeated call keep the existing buffers instead of
                // allocating new ones.
                if(null == _objVideoFrame)
                {
                    // Both buffers get the same size argument, 8 * 1024 * 1024 = 8,388,608.
                    _objVideoFrame = new PreAssignedMem(8 * 1024 * 1024);
                }

                if(null == _objAudioFrame)
                {
                    _objAudioFrame = new PreAssignedMem(8 * 1024 * 1024);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Returns true while the lagging stream should keep catching up. A missing PTS on either
        /// side returns false and leaves nSyncTryCount unchanged; any other false result resets it
        /// to 0.
        /// </summary>
        private static bool CheckIfNeedSyncVideoOrAudio(bool bIsLiveNotPlayback,
            int nIsAudioNotVideo, /* if Video, nIsAudioNotVideo=0, if Audio, nIsAudioNotVideo=1*/
            bool bHasAudioPTS, UInt64 nCurrentAudioFramePTS, 
            bool bHasVideoPTS, UInt64 nCurrentVideoFramePTS,
            ref int nSyncTryCount)
        {
            try
            {
                if(false == bHasAudioPTS 
                    || false == bHasVideoPTS)
                {
                    return false;
                }
                
                bool bRet = false;
                UInt64 nPTSDifference = 0;
                // The gap is measured as leader minus lagger: video minus audio in audio mode,
                // audio minus video in video mode. Both values are UInt64, so when the lagger is
                // actually ahead the subtraction wraps, in the default unchecked context, to a
                // very large value. That value fails every window below and yields false.
                if(1 == nIsAudioNotVideo)
                {
                    nPTSDifference = nCurrentVideoFramePTS - nCurrentAudioFramePTS;
                }
                else
                {
                    nPTSDifference = nCurrentAudioFramePTS - nCurrentVideoFramePTS;
                }
                
                // Live uses wider thresholds than playback. Live starts above 8500 with an upper
                // bound of 36500; playback starts above 1200 with an upper bound of 32500.
                int nMaxSyncPTS = bIsLiveNotPlayback ? _nLiveAudioNVideoMaxSynchronizePTS : _nPlaybackAudioNVideoMaxSynchronizePTS;
                int nErrorSyncPTS = bIsLiveNotPlayback ? _nLiveAudioNVideoErrorChkSynchronizePTS : _nPlaybackAudioNVideoErrorChkSynchronizePTS;
                
                // Start band: a gap strictly between the start threshold and the error bound
                // starts sync whatever the counter holds. Example, playback video: audio 10000 and
                // video 8000 give a gap of 2000, which is above 1200 and below 32500, so sync
                // starts.
                if (nPTSDifference > (UInt64)nMaxSyncPTS
                   && nPTSDifference < (UInt64)nErrorSyncPTS )
                {
                    bRet = true;
                }
                else if(nPTSDifference > _nAudioNVideoMinSynchronizePTS
                    && nPTSDifference <= (UInt64)nErrorSyncPTS)
                {
                    // Continue band: a gap above 500, up to and including the error bound, only
                    // keeps a sync that is already running (counter above 0) and never starts one.
                    // In the example, a later gap of 800 continues the sync, while 400 ends it.
                    if(nSyncTryCount > 0)
                    {
                        bRet = true;
                    }
                    else
                    {
                        bRet = false;
                    }
                }
                else
                {
                    bRet = false;
                }
                
                if(false == bRet)
                {
                    // Resetting here means the next run must again clear the start threshold.
                    nSyncTryCount = 0;
                    return false;
                }
                
                // The counter rises only on true results; with a limit of 25, calls one through 24
                // return true.
                ++nSyncTryCount;
                if(nSyncTryCount < _nAudioNVideoMaxSynchronizeTryCount)
                {
                    return true;
                }
                
                // The 25th consecutive call resets the counter and falls through to return false,
                // forcing one non-synced frame. The next call restarts syncing only if the gap is
                // in the start band.
                nSyncTryCount = 0;
            }
            catch (Exception ex)
            {
                // An exception lands here and returns false without touching the counter.
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }
        
        /* Video.If( audio > video), continue to decode until video.pts > audio.pts */
        public static bool CheckIfNeedSyncPlaybackVideoToAudio(bool bHasAudioPTS, UInt64 nCurrentAudioFramePTS, 
            bool bHasVideoPTS, UInt64 nCurrentVideoFramePTS, ref int nSyncTryCount)
        {
            try
            {
                // Playback video mode: the gap is audio minus video, checked against the 1200
                // start threshold and the 32500 bound.
                bool bIsLiveNotPlayback = false;
                int nIsAudioNotVideo = 0;
            
                return CheckIfNeedSyncVideoOrAudio(bIsLiveNotPlayback, nIsAudioNotVideo,
                    bHasAudioPTS, nCurrentAudioFramePTS, bHasVideoPTS, nCurrentVideoFramePTS, 
                    ref nSyncTryCount);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }

        /* Video.If( audio > video), continue to decode until video.pts > audio.pts */
        public static bool CheckIfNeedSyncLiveVideoToAudio(bool bHasAudioPTS, UInt64 nCurrentAudioFramePTS, 
            bool bHasVideoPTS, UInt64 nCurrentVideoFramePTS, ref int nSyncTryCount)
        {
            try
            {
                // Live video mode: the same gap as the playback variant, but with the 8500 start
                // threshold and the 36500 bound.
                bool bIsLiveNotPlayback = true;
                int nIsAudioNotVideo = 0;
            
                return CheckIfNeedSyncVideoOrAudio(bIsLiveNotPlayback, nIsAudioNotVideo,
                    bHasAudioPTS, nCurrentAudioFramePTS, bHasVideoPTS, nCurrentVideoFramePTS, 
                    ref nSyncTryCount);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }
        
        /* Audio.If( audio < video), continue to play until video.pts < audio.pts */
        public static bool CheckIfNeedSyncPlaybackAudioToVideo(bool bHasAudioPTS, UInt64 nCurrentAudioFramePTS, 
            bool bHasVideoPTS, UInt64 nCurrentVideoFramePTS, ref int nSyncTryCount)
        {
            try
            {
                bool bIsLiveNotPlayback = false;
                // Playback audio mode: the gap is video minus audio, so it is positive only when
                // video is ahead.
                int nIsAudioNotVideo = 1;
            
                return CheckIfNeedSyncVideoOrAudio(bIsLiveNotPlayback, nIsAudioNotVideo,
                    bHasAudioPTS, nCurrentAudioFramePTS, bHasVideoPTS, nCurrentVideoFramePTS, 
                    ref nSyncTryCount);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }

        /* Audio.If( audio < video), continue to play until video.pts < audio.pts */
        public static bool CheckIfNeedSyncLiveAudioToVideo(bool bHasAudioPTS, UInt64 nCurrentAudioFramePTS, 
            bool bHasVideoPTS, UInt64 nCurrentVideoFramePTS, ref int nSyncTryCount)
        {
            try
            {
                bool bIsLiveNotPlayback = true;
                // Live audio mode: video minus audio, checked against the live thresholds 8500 and
                // 36500.
                int nIsAudioNotVideo = 1;
            
                return CheckIfNeedSyncVideoOrAudio(bIsLiveNotPlayback, nIsAudioNotVideo,
                    bHasAudioPTS, nCurrentAudioFramePTS, bHasVideoPTS, nCurrentVideoFramePTS, 
                    ref nSyncTryCount);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }

    }

    /// <summary>
    /// Plain holder for a pending seek; bIsNeedSeek starts false and nothing here sets the times.
    /// </summary>
    public class PlaybackSeekParams
    {
        public bool bIsNeedSeek = false;
        public DateTime objSeekToTime;
        public DateTime objBeginTime;
        public DateTime objEndTime;
    }

    public class LastPlaybackInfos
    {
        /// <summary>
        /// Holds playback times; the three time fields start at GlobalDefines._obj1970Time.
        /// </summary>
        public Double _nLocalbackLength = 0;

        public UInt64 _nLastPlaySecs = 0;
        public DateTime _objPlayingBeginTime = GlobalDefines._obj1970Time;
        public DateTime _objPlayingSeekTime = GlobalDefines._obj1970Time;
        public DateTime _objPlayingEndTime = GlobalDefines._obj1970Time;
    }
}

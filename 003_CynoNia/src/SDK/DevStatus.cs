/*
 * Holds per-device state objects for an SDK layer: cloud service flags, UI and per-channel
 * playback status, capability flags, per-channel recording state and playback timing counters.
 * Per-channel data lives in fixed arrays indexed by channel number. Most accessors first pass the
 * channel and the array to IVYCommonFunction.IsLegalArray with a limit of 32, and return early
 * when it is rejected. In RecordPath, IsRecording and RecordBeginTime, a bIsSetNotGet flag chooses
 * between writing the ref argument into a record type's slot and reading it back, and AllRecord
 * writes every type or reads across them in order. Two blocking handshakes exist: an
 * AutoResetEvent for a user confirmation with a 60 second wait, and one Semaphore per channel with
 * a 5 second wait.
 */
using System;
using System.Threading;

namespace CynoNia.SDK
{
    /// <summary>
    /// Settable container for the cloud-service state of one device; its only logic is the
    /// constructor's choice of starting values.
    /// </summary>
    public class DevFlagsFromCloud
    {
        /// <summary>
        /// Every service flag starts false except _bIsCloudReqStorageErr, which starts true, so
        /// storage reads as failed until something overwrites it. _bHasStorageOrder and
        /// _bHasSmartAIPlanOrder are not assigned and keep the bool default of false.
        /// _sLimitTimeNotice is not assigned either and stays null, unlike the other two strings,
        /// which start empty.
        /// </summary>
        public DevFlagsFromCloud ()
        {
            try
            {
                _bHasTryGetNewUid               = false;
                _bHasFreeStorageSrvOffer        = false;
                _bIsSharedDev                   = false;
                _bIsCloudReqStorageErr          = true;
                _bHasActivatePush               = false;
                _bHasActivateStorageInCloudNDev = false;

                // Days left and expiry time both start 99 days out, with the expiry measured from
                // local DateTime.Now at construction. The two are set independently, and nothing
                // in this class keeps them consistent afterwards.
                _nCloudStoreLeftDays            = 99;
                _objCloudStoreExpireTime        = DateTime.Now.AddDays (99);

                _sFreeActivateCode              = string.Empty ;
                _sDescription                   = string.Empty;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        public bool _bHasTryGetNewUid            { get; set; }
        public bool _bIsSharedDev                { get; set; }
        public bool _bIsCloudReqStorageErr       { get; set; }
        public bool _bHasActivatePush            { get; set; }
        public bool _bHasActivateStorageInCloudNDev     { get; set; }
        public bool _bHasFreeStorageSrvOffer     { get; set; }
        public bool _bHasStorageOrder            { get; set; }
        public bool _bHasSmartAIPlanOrder        { get; set; }
        
        public int     _nCloudStoreLeftDays             { get; set; }
        public DateTime _objCloudStoreExpireTime        { get; set; }

        public string  _sFreeActivateCode          { get; set; }
        public string  _sDescription               { get; set; }
        public string  _sLimitTimeNotice           { get; set; }
    }

    /// <summary>
    /// Mutable UI status for one device: connection, alarm and talk flags, test tool log text, a
    /// user-confirmation handshake, and four 32-slot per-channel arrays declared at the end of the
    /// class. Only the confirmation handshake uses a synchronisation primitive.
    /// </summary>
    public class DevUIRelatedStatus
    {
        public bool    _bIsConnecting            = false;
        public bool    _bIsAlarming              = false;
        public bool    _bIsTalking               = false;
        public bool    _bHasAudioStream          = false;
        public bool    _bIsToolBlockStreamAction = false;
        public bool    _bIsResultForPublishNotTest = false;

        /// <summary>
        /// Both strings grow by one line per SetOneTestToolLogs call and are emptied by
        /// ResetTestToolLogs.
        /// </summary>
        public string  _sTestToolErrorLogs       = string.Empty;
        public string  _sTestToolDetailLogs      = string.Empty;

        public object  _objLogModule             = null;

        /// <summary>
        /// Created unsignalled. SignalUserConfirm sets it and WaitUserConfirm consumes it; as an
        /// AutoResetEvent, one Set releases a single waiting thread and then returns to
        /// unsignalled.
        /// </summary>
        private readonly AutoResetEvent _objUserConfirmAutoResetEvent = new (false);
        /// <summary>
        /// Carries the answer from SignalUserConfirm to WaitUserConfirm, which clears it back to
        /// false after every wait. _bIsTerminate is written by SignalUserConfirm but never cleared
        /// by this class.
        /// </summary>
        public bool    _bIsUserConfirm           = false;
        public bool    _bIsTerminate             = false;
        /// <summary>
        /// Discards a signal that was set while no thread was waiting. The next WaitUserConfirm
        /// then blocks until a fresh SignalUserConfirm instead of returning at once with a stale
        /// answer.
        /// </summary>
        public void ResetUserConfirmEvent ()
        {
            try
            {
                _objUserConfirmAutoResetEvent?.Reset ();
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Blocks for up to 60 seconds (60 * 1000 ms) waiting for SignalUserConfirm, then returns
        /// the answer it stored. On timeout it returns false with bIsTimeOut true. If the wait
        /// throws, the exception goes to ExceptionParser and the method also returns false with
        /// bIsTimeOut still true, so only a signalled wait clears bIsTimeOut.
        /// </summary>
        public bool WaitUserConfirm (out bool bIsTimeOut)
        {
            // Assumed timed out until the wait succeeds, so every early exit reports a timeout.
            bIsTimeOut = true;
            try
            {
                bool bWaitResult = _objUserConfirmAutoResetEvent.WaitOne (60 * 1000);
                if (!bWaitResult)
                {
                    return false;
                }

                bIsTimeOut = false;
                // The return value is read before the finally block runs, so clearing
                // _bIsUserConfirm there does not change what is returned. A signal of true yields
                // true with bIsTimeOut false.
                return _bIsUserConfirm;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
            finally
            {
                // Runs on success, timeout and failure alike. It clears the answer and any signal
                // that arrived after a timeout, so a late SignalUserConfirm cannot satisfy the
                // next wait.
                try
                {
                    _bIsUserConfirm = false;
                    _objUserConfirmAutoResetEvent?.Reset ();
                }
                catch (Exception objEx)
                {
                    Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the answer and the terminate flag before calling Set, so the thread woken in
        /// WaitUserConfirm reads this call's values. If no thread is waiting, the signal stays set
        /// until a wait consumes it or ResetUserConfirmEvent clears it.
        /// </summary>
        public void SignalUserConfirm (bool bIsConfirm , bool bIsTerminate = false)
        {
            try
            {
                _bIsTerminate    = bIsTerminate;
                _bIsUserConfirm  = bIsConfirm;
                _objUserConfirmAutoResetEvent.Set ();
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        public void ResetTestToolLogs ()
        {
            try
            {
                _sTestToolErrorLogs  = string.Empty;
                _sTestToolDetailLogs = string.Empty;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Routes a line by result code: 0 appends to the detail log, and any other value appends
        /// to the error log with the code after a label. Each entry ends with DateTime.Now in the
        /// current culture's format and a newline. Example: nResult 5 with text "open" adds "open",
        /// the label, 5, the time and a newline to _sTestToolErrorLogs.
        /// </summary>
        public void SetOneTestToolLogs (int nResult , string sLogForTestToolWnd)
        {
            try
            {
                if (nResult == 0)
                {
                    _sTestToolDetailLogs += $"{sLogForTestToolWnd}  {DateTime.Now}\n";
                }
                else
                {
                    _sTestToolErrorLogs += $"{sLogForTestToolWnd}，失败码_: {nResult}  {DateTime.Now}\n";
                }
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Clears only the connecting, alarming and talking flags. The audio stream, tool-block and
        /// publish flags, the logs, the confirmation state and the per-channel arrays keep their
        /// values.
        /// </summary>
        public void ResetFlagsOnly ()
        {
            try
            {
                _bIsConnecting            = false;
                _bIsAlarming              = false;
                _bIsTalking               = false;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Sets all 32 live and all 32 playback slots to NoPlaying. ResetDevUIRelatedStatus does
        /// not call this, so play modes survive that reset.
        /// </summary>
        public void ResetPlayingMode ()
        {
            try
            {
                for (int i = 0; i < 32; i++)
                {
                    _szLivePlayMode[i]     = PlayingMode.NoPlaying;
                    _szPlaybackPlayMode[i] = PlayingMode.NoPlaying;
                }
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Clears the three status flags through ResetFlagsOnly and every snapshot and audio slot.
        /// Play modes, logs and the confirmation handshake are left unchanged.
        /// </summary>
        public void ResetDevUIRelatedStatus ()
        {
            try
            {
                ResetFlagsOnly ();

                for (int i = 0; i < 32; i++)
                {
                    _szIsSnapShot[i] = false;
                    _szIsAudio[i]    = false;
                }
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// A channel rejected by IsLegalArray leaves the array unchanged, and no error is raised.
        /// </summary>
        public void SetIsSnapShot (bool bIsSnapShot , int nChannel)
        {
            try
            {
                if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szIsSnapShot , 32))
                {
                    return;
                }

                _szIsSnapShot[nChannel] = bIsSnapShot;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Returns false for a channel that is not snapshotting, for a rejected channel and after
        /// an exception, so callers cannot tell these cases apart.
        /// </summary>
        public bool IsChannelSnapShot (int nChannel)
        {
            bool bIsSnapShot = false;

            try
            {
                if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szIsSnapShot , 32))
                {
                    return false;
                }
                
                return _szIsSnapShot[nChannel];
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }

            return bIsSnapShot;
        }

        /// <summary>
        /// Same pattern as SetIsSnapShot, applied to the audio array.
        /// </summary>
        public void SetAudioPlaying (bool bIsPlaying, int nChannel)
        {
            try
            {
                if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szIsAudio , 32))
                {
                    return;
                }

                _szIsAudio[nChannel] = bIsPlaying;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Same as IsChannelSnapShot for the audio array: false covers not playing, a rejected
        /// channel and an exception alike.
        /// </summary>
        public bool IsChannelPlayingAudio (int nChannel)
        {
            bool bIsPlayingAudio = false;

            try
            {
                if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szIsAudio , 32))
                {
                    return false;
                }

                return _szIsAudio[nChannel];
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }

            return bIsPlayingAudio;
        }

        /// <summary>
        /// Live and LiveStream are written to the live array, and Playback and PlaybackStream to
        /// the playback array, so one channel can hold a live mode and a playback mode at once.
        /// NoPlaying writes both arrays for the channel. A value that matches none of the cases
        /// changes nothing.
        /// </summary>
        public void UpdatePlayMode (PlayingMode nPlayingMode , int nChannel)
        {
            try
            {
                switch (nPlayingMode)
                {
                    case PlayingMode.Live:
                    case PlayingMode.LiveStream:
                        {
                            if(!Defines.IVYCommonFunction.IsLegalArray(nChannel,ref _szLivePlayMode,32))
                            {
                                return;
                            }

                            _szLivePlayMode[nChannel] = nPlayingMode;
                        }
                        break;
                    
                    case PlayingMode.Playback:
                    case PlayingMode.PlaybackStream:
                        {
                            if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szPlaybackPlayMode , 32))
                            {
                                return;
                            }

                            _szPlaybackPlayMode[nChannel] = nPlayingMode;
                        }
                        break;

                    case PlayingMode.NoPlaying:
                        {
                            _szLivePlayMode[nChannel]     = nPlayingMode;
                            _szPlaybackPlayMode[nChannel] = nPlayingMode;
                        }
                        break;
                }

            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Reports the chosen array's mode as two flags. The plain mode (Live or Playback) sets
        /// bIsOpenOnly, and the stream mode (LiveStream or PlaybackStream) sets bHasStream. Both
        /// compare the same slot, so at most one flag is true, and the result is true when either
        /// is. Example: a live query on a channel holding LiveStream gives bHasStream true and
        /// returns true, while a playback query on that channel reads only the playback slot.
        /// </summary>
        public bool IsChannelPlaying (int nChannel , bool bIsGetLiveNotPlayback , out bool bIsOpenOnly , out bool bHasStream)
        {
            // Both outputs start false, so a rejected channel or an exception reports not playing.
            bIsOpenOnly = false;
            bHasStream  = false;

            try
            {
                if (bIsGetLiveNotPlayback)
                {
                    if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szLivePlayMode , 32))
                    {
                        return false;
                    }

                    if(_szLivePlayMode[nChannel] == PlayingMode.Live)
                    {
                        bIsOpenOnly = true;
                    }

                    if (_szLivePlayMode[nChannel] == PlayingMode.LiveStream)
                    {
                        bHasStream = true;
                    }
                }
                else
                {
                    if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szPlaybackPlayMode , 32))
                    {
                        return false;
                    }

                    if (_szPlaybackPlayMode[nChannel] == PlayingMode.Playback)
                    {
                        bIsOpenOnly = true;
                    }

                    if (_szPlaybackPlayMode[nChannel] == PlayingMode.PlaybackStream)
                    {
                        bHasStream = true;
                    }
                }

                if(bIsOpenOnly || bHasStream)
                {
                    return true;
                }
                
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }

            return false;
        }

        /// <summary>
        /// Copies the raw mode from the chosen array. The return value only says whether the slot
        /// could be read: a valid channel holding NoPlaying still returns true, while a rejected
        /// channel or an exception returns false with nPlayingMode set to NoPlaying.
        /// </summary>
        public bool IsChannelPlaying (int nChannel, bool bIsGetLiveNotPlayback , out PlayingMode nPlayingMode)
        {
            nPlayingMode = PlayingMode.NoPlaying;
            try
            {
                if (bIsGetLiveNotPlayback)
                {
                    if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szLivePlayMode , 32))
                    {
                        return false;
                    }

                    nPlayingMode = _szLivePlayMode[nChannel];
                }
                else
                {
                    if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szPlaybackPlayMode , 32))
                    {
                        return false;
                    }

                    nPlayingMode = _szPlaybackPlayMode[nChannel];
                }

                return true;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }

            return false;
        }

        /// <summary>
        /// Indexed by channel number and fixed at 32 slots whatever the device's channel count. The
        /// play mode arrays hold the enum's default value until ResetPlayingMode or UpdatePlayMode
        /// writes them.
        /// </summary>
        public bool[]        _szIsAudio                        = new bool[32];
        public bool[]        _szIsSnapShot                     = new bool[32];
        public PlayingMode[] _szLivePlayMode                   = new PlayingMode[32];
        public PlayingMode[] _szPlaybackPlayMode               = new PlayingMode[32];
    }

    /// <summary>
    /// Capability record for a device: named bool flags plus seven raw uint ability words and an
    /// NVR channel model value. The class only stores these values; none of the flags is derived
    /// from the words here.
    /// </summary>
    public class DeviceAbilities
    {
        /// <summary>
        /// Only _bIsInitAbilities is set explicitly; every other flag and word already defaults to
        /// false or 0.
        /// </summary>
        public DeviceAbilities ()
        {
            _bIsInitAbilities  = false;
        }

        public bool _bSDFlag                                       { get; set; }
        public bool _bOutdoorFlag                                  { get; set; }
        public bool _bPTFlag                                       { get; set; }
        public bool _bZoomFlag                                     { get; set; }
        public bool _bRS485Flag                                    { get; set; }
        public bool _bIOAlarmFlag                                  { get; set; }
        public bool _bOnvifFlag                                    { get; set; }
        public bool _bP2PFlag                                      { get; set; }
        public bool _bWpsFlag                                      { get; set; }
        public bool _bAudioFlag                                    { get; set; }
        public bool _bTalkFlag                                     { get; set; }
        public bool _bAlexaFlag                                    { get; set; }
        public bool _bNAAFlag                                      { get; set; }
        public bool _bStreamModeFlag                               { get; set; }
        public bool _bAutoLedFlag                                  { get; set; }
        public bool _bLedFlag                                      { get; set; }
        public bool _bNightVisionFlag                              { get; set; }
        public bool _bPrivacyZoneFlag                              { get; set; }
        public bool _bWDRFlag                                      { get; set; }
        public bool _bOSDDevName                                   { get; set; }
        public bool _bMirrorFlag                                   { get; set; }
        public bool _bFlipFlag                                     { get; set; }
        public bool _bOMLFaceFlag                                  { get; set; }
        public bool _bPir1V1Flag                                   { get; set; }
        public bool _bPir1V3Flag                                   { get; set; }
        public bool _bWLightBrightnessFlag                         { get; set; }  
        public bool _bDropBoxCloudFlag                             { get; set; }
        public bool _bCloudPushFlag                                { get; set; }
        public bool _bCloudStorageFlag                             { get; set; }
        public bool _bCloudRichMediaFlag                           { get; set; }
        public bool _bPresetCruiseFlag                             { get; set; }
        public bool _bSoundMediaFlag                               { get; set; }
        public bool _bTemperatureAlarmFlag                         { get; set; }
        public bool _bHumidityAlarmFlag                            { get; set; }
        public bool _bPirAlarmFlag                                 { get; set; }
        public bool _bAHYTHumanBodyFlag                            { get; set; }
        public bool _bWhiteLightFlag                               { get; set; }
        public bool _bPeriodRebootFlag                             { get; set; }
        public bool _bHDRFlag                                      { get; set; }
        public bool _bSDFormatFlag                                 { get; set; }
        public bool _bResetFocusFlag                               { get; set; }
        public bool _bH264H265SwitchFlag                           { get; set; }
        public bool _bTalkVolumeFlag                               { get; set; }
        public bool _3LevelSensistivityNotDefault                  { get; set; }
        public bool _bTwoMDetectionAreaFlag                        { get; set; }
        public bool _bGuardPTZFlag                                 { get; set; }

        public bool _bAutoFocusPTZFlag                             { get; set; }
        public bool _bFocusPTZFlag                                 { get; set; }

        public bool _bSmartLinkageFlag                             { get; set; }
        public bool _bSKHumanBodyFlag                              { get; set; }
        public bool _bOMLHumanBodyFlag                             { get; set; }

        public bool _bAlarmRecordTimeFlag                          { get; set; }
        public bool _bSirenLinkageFlag                             { get; set; }
        public bool _bHumanTrackFlag                               { get; set; }

        public bool _bPresetFlag                                   { get; set; }
        public bool _bPTZResetFlag                                 { get; set; }

        public bool _bAlarmPushCfgFlag                             { get; set; }
        public bool _bAlexaSwitchFlag                              { get; set; }
        public bool _bCarAlarmFlag                                 { get; set; }
        public bool _bFullColorFlag                                { get; set; }
        public bool _bNorvenixFullColorFlag                          { get; set; }
        public bool _bNorvenixHumanAlarmFlag                         { get; set; } 
        public bool _bWhiteLightUIFlag                             { get; set; }
        public bool _bNVRCanGetIPCAbilityFlag                      { get; set; }
        public bool _bSetAutoFocusUIFlag                           { get; set; }
        public bool _bSetPTZDisableGotoStartupUIFlag               { get; set; }
        public bool _bSetPTZCruiseLoopUIFlag                       { get; set; }
        public bool _bDetectTrackFlag                              { get; set; }
        public bool _bPetAlarmFlag                                 { get; set; }

        public bool _bSeperateRecordAndDetectDateFlag              { get; set; }
        public bool _bIVYNewHumanDetectFlag                        { get; set; }
        public bool _bRadarDetectFlag                              { get; set; }

        public bool _bPTZSelfTestFlag                              { get; set; }
        public bool _bMuteFlag                                     { get; set; }
        public bool _bMailAuth2Flag                                { get; set; }
        public bool _bLiveRTMPFlag                                 { get; set; }
        
        public bool _bBlueRedAlarmFlashingFlag                     { get; set; }

        public bool _bSirenAlarmScheduleFlag                       { get; set; }
        public bool _bBlueRedAlarmScheduleFlag                     { get; set; }

        public bool _bRadarHumanTrackScheduleFlag                  { get; set; }
        public bool _bPTZGuardWithNoFocusFlag                      { get; set; }
        public bool _bRadarLeftRightSplitSetFlag                   { get; set; }
        public bool _bMotionAreaFlag                               { get; set; }
        public bool _bOneKeyFlag                                   { get; set; }

        public bool _bHumanBodyAlarmFlagInTotal                    { get; set; }
        public bool _bPedestrianAlarmFlagInTotal                   { get; set; }

        public bool _bObliquePTZFlag                               { get; set; }

        /// <summary>
        /// Starts false in the constructor, and nothing in this class sets it true.
        /// </summary>
        public bool _bIsInitAbilities                              { get; set; }
        // 能力集
        public uint _nAbility0                                     = 0;
        public uint _nAbility1                                     = 0;
        public uint _nAbility2                                     = 0;
        public uint _nAbility3                                     = 0;
        public uint _nAbility4                                     = 0;
        public uint _nAbility5                                     = 0;
        public uint _nAbility6                                     = 0;

        public int _nNVRChanModel                                  { get; set; }
    }

    /// <summary>
    /// State of one recording of one type on one channel. The begin time defaults to
    /// GlobalDefines._obj1970Time, which RecordBeginTime treats as unset when falling back across
    /// record types. The path defaults to empty, and RecordPath checks it with StringHelper.IsEmpty
    /// for its own fallback.
    /// </summary>
    public class DevRecordInfo
    {
        public bool     _bIsRecording                              = false;
        public DateTime _objRecordBeginTime                        = Defines.GlobalDefines._obj1970Time;
        public string   _sRecordPath                               = string.Empty;
    }

    /// <summary>
    /// Per-channel recording state for one device: a manual, an alarm and a schedule DevRecordInfo
    /// per channel, trigger flags for manual and alarm recording, and one semaphore per channel. In
    /// each accessor, bIsSetNotGet true copies the ref argument in and false copies the stored
    /// value out.
    /// </summary>
    public class DeviceRecordInfos
    {
        /// <summary>
        /// Arrays are sized to nChannels, and zero or negative counts are raised to 1 so every
        /// array has at least one slot; for example, nChannels 0 gives one slot per array and
        /// _nChannels 1. Every slot is filled with a new object, so the accessors never meet a null
        /// entry.
        /// </summary>
        public DeviceRecordInfos(int nChannels)
        {
            try
            {
                if (nChannels <= 0)
                {
                    nChannels = 1;
                }

                _nChannels                      = nChannels;
                _szManualRecordInfos            = new DevRecordInfo[nChannels];
                _szAlarmRecordInfos             = new DevRecordInfo[nChannels];
                _szScheduleRecordInfos          = new DevRecordInfo[nChannels];
                _szManualRecordTriggerFlag      = new bool[nChannels];
                _szAlarmRecordTriggerFlag       = new bool[nChannels];
                _szRecordSemaphore              = new Semaphore[nChannels];
                 
                for (int i = 0; i < nChannels; i++)
                {
                    _szManualRecordInfos[i]     = new DevRecordInfo ();
                    _szAlarmRecordInfos[i]      = new DevRecordInfo ();
                    _szScheduleRecordInfos[i]   = new DevRecordInfo ();

                    _szManualRecordTriggerFlag[i] = false;
                    _szAlarmRecordTriggerFlag[i]  = false;

                    // Initial count 0 and maximum 1: a wait blocks until a Release. A Release
                    // while the count is already 1 throws SemaphoreFullException, which
                    // RecordSemaphore catches.
                    _szRecordSemaphore[i]       = new Semaphore (0 , 1);
                }

            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// bIsSetNotGet true releases the channel's semaphore. False waits up to 5000 ms and
        /// reports in bHasWaitSemaphoreSucceed whether a release arrived; a successful wait brings
        /// the count back to 0, so each release satisfies one wait. The output is cleared first, so
        /// a rejected channel or an exception reports failure.
        /// </summary>
        public void RecordSemaphore (bool bIsSetNotGet , int nChannel , ref bool bHasWaitSemaphoreSucceed)
        {
            try
            {
                bHasWaitSemaphoreSucceed = false;
                if(!Defines.IVYCommonFunction.IsLegalArray(nChannel,ref _szRecordSemaphore,32))
                {
                    return;
                }

                if (bIsSetNotGet)
                {
                    _szRecordSemaphore[nChannel].Release ();
                }
                else
                {
                    bHasWaitSemaphoreSucceed = _szRecordSemaphore[nChannel].WaitOne (5000);
                }
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Gets or sets the trigger flag only for AlarmRecord and ManualRecord. ScheduleRecord and
        /// AllRecord match no case, so a get leaves bIsRecordFlagTriggered as the caller passed it.
        /// Both flag arrays must pass IsLegalArray before either one is touched.
        /// </summary>
        public void RecordTriggerFlag (bool bIsSetNotGet , RecordType nRecordType , int nChannel , ref bool bIsRecordFlagTriggered)
        {
            try
            {
                if(!Defines.IVYCommonFunction.IsLegalArray(nChannel,ref _szManualRecordTriggerFlag,32))
                {
                    return;
                }

                if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szAlarmRecordTriggerFlag , 32))
                {
                    return;
                }

                switch (nRecordType)
                {
                    case RecordType.AlarmRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szAlarmRecordTriggerFlag[nChannel] = bIsRecordFlagTriggered;
                            }
                            else
                            {
                                bIsRecordFlagTriggered = _szAlarmRecordTriggerFlag[nChannel];
                            }
                        }
                        break;

                    case RecordType.ManualRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szManualRecordTriggerFlag[nChannel] = bIsRecordFlagTriggered;
                            }
                            else
                            {
                                bIsRecordFlagTriggered = _szManualRecordTriggerFlag[nChannel];
                            }
                        }
                        break;
                }

            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// An AllRecord set writes the path into all three types. An AllRecord get prefers
        /// schedule, then alarm, then manual, moving on whenever StringHelper.IsEmpty reports the
        /// current path empty; for example, with schedule and alarm empty and manual set, the
        /// manual path is returned. A rejected channel leaves sRecordPath unchanged.
        /// </summary>
        public void RecordPath (bool bIsSetNotGet , RecordType nRecordType , int nChannel , ref string sRecordPath)
        {
            try
            {
                if(!Defines.IVYCommonFunction.IsLegalArray(nChannel,ref _szManualRecordInfos,32))
                {
                    return;
                }

                switch (nRecordType)
                {
                    case RecordType.ManualRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szManualRecordInfos[nChannel]._sRecordPath = sRecordPath;
                            }
                            else
                            {
                                sRecordPath = _szManualRecordInfos[nChannel]._sRecordPath;
                            }
                        }
                        break;

                    case RecordType.AlarmRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szAlarmRecordInfos[nChannel]._sRecordPath = sRecordPath;
                            }
                            else
                            {
                                sRecordPath = _szAlarmRecordInfos[nChannel]._sRecordPath;
                            }
                        }
                        break;

                    case RecordType.ScheduleRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szScheduleRecordInfos[nChannel]._sRecordPath = sRecordPath;
                            }
                            else
                            {
                                sRecordPath = _szScheduleRecordInfos[nChannel]._sRecordPath;
                            }
                        }
                        break;

                    case RecordType.AllRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szManualRecordInfos[nChannel]._sRecordPath  = sRecordPath;
                                _szAlarmRecordInfos[nChannel]._sRecordPath   = sRecordPath;
                                _szScheduleRecordInfos[nChannel]._sRecordPath = sRecordPath;
                            }
                            else
                            {
                                sRecordPath = _szScheduleRecordInfos[nChannel]._sRecordPath;
                                if (Model.WinApi.StringHelper.IsEmpty (in sRecordPath))
                                {
                                    sRecordPath = _szAlarmRecordInfos[nChannel]._sRecordPath;
                                }

                                if (Model.WinApi.StringHelper.IsEmpty (in sRecordPath))
                                {
                                    sRecordPath = _szManualRecordInfos[nChannel]._sRecordPath;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// On a get, the output is cleared to false before the channel check, so a rejected channel
        /// reads as not recording; on a set, the caller's value is kept. An AllRecord set marks all
        /// three types. An AllRecord get is true when any type is recording, checked in the order
        /// schedule, alarm, manual.
        /// </summary>
        public void IsRecording (bool bIsSetNotGet , RecordType nRecordType , int nChannel , ref bool bIsRecording)
        {
            try
            {
                if(!bIsSetNotGet)
                {
                    bIsRecording = false;
                }

                if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szManualRecordInfos , 32))
                {
                    return;
                }

                switch (nRecordType)
                {
                    case RecordType.ManualRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szManualRecordInfos[nChannel]._bIsRecording = bIsRecording;
                            }
                            else
                            {
                                bIsRecording = _szManualRecordInfos[nChannel]._bIsRecording;
                            }
                        }
                        break;

                    case RecordType.AlarmRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szAlarmRecordInfos[nChannel]._bIsRecording = bIsRecording;
                            }
                            else
                            {
                                bIsRecording = _szAlarmRecordInfos[nChannel]._bIsRecording;
                            }
                        }
                        break;

                    case RecordType.ScheduleRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szScheduleRecordInfos[nChannel]._bIsRecording = bIsRecording;
                            }
                            else
                            {
                                bIsRecording = _szScheduleRecordInfos[nChannel]._bIsRecording;
                            }
                        }
                        break;

                    case RecordType.AllRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szScheduleRecordInfos[nChannel]._bIsRecording = bIsRecording;
                                _szAlarmRecordInfos[nChannel]._bIsRecording    = bIsRecording;
                                _szManualRecordInfos[nChannel]._bIsRecording   = bIsRecording;
                            }
                            else
                            {
                                bIsRecording = _szScheduleRecordInfos[nChannel]._bIsRecording;
                                if (!bIsRecording)
                                {
                                    bIsRecording = _szAlarmRecordInfos[nChannel]._bIsRecording;
                                }

                                if (!bIsRecording)
                                {
                                    bIsRecording = _szManualRecordInfos[nChannel]._bIsRecording;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// An AllRecord get returns the schedule begin time unless it equals
        /// GlobalDefines._obj1970Time, then tries the alarm time, then the manual time. If all
        /// three are unset, the 1970 value comes back. Unlike IsRecording, a rejected channel
        /// leaves objRecordBeginTime as it was passed in.
        /// </summary>
        public void RecordBeginTime (bool bIsSetNotGet , RecordType nRecordType , int nChannel , ref DateTime objRecordBeginTime)
        {
            try
            {
                if (!Defines.IVYCommonFunction.IsLegalArray (nChannel , ref _szManualRecordInfos , 32))
                {
                    return;
                }

                switch (nRecordType)
                {
                    case RecordType.ManualRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szManualRecordInfos[nChannel]._objRecordBeginTime = objRecordBeginTime;
                            }
                            else
                            {
                                objRecordBeginTime = _szManualRecordInfos[nChannel]._objRecordBeginTime;
                            }
                        }
                        break;

                    case RecordType.AlarmRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szAlarmRecordInfos[nChannel]._objRecordBeginTime = objRecordBeginTime;
                            }
                            else
                            {
                                objRecordBeginTime = _szAlarmRecordInfos[nChannel]._objRecordBeginTime;
                            }
                        }
                        break;

                    case RecordType.ScheduleRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szScheduleRecordInfos[nChannel]._objRecordBeginTime = objRecordBeginTime;
                            }
                            else
                            {
                                objRecordBeginTime = _szScheduleRecordInfos[nChannel]._objRecordBeginTime;
                            }
                        }
                        break;

                    case RecordType.AllRecord:
                        {
                            if (bIsSetNotGet)
                            {
                                _szScheduleRecordInfos[nChannel]._objRecordBeginTime = objRecordBeginTime;
                                _szAlarmRecordInfos[nChannel]._objRecordBeginTime    = objRecordBeginTime;
                                _szManualRecordInfos[nChannel]._objRecordBeginTime   = objRecordBeginTime;
                            }
                            else
                            {
                                objRecordBeginTime = _szScheduleRecordInfos[nChannel]._objRecordBeginTime;
                                if (objRecordBeginTime == Defines.GlobalDefines._obj1970Time)
                                {
                                    objRecordBeginTime = _szAlarmRecordInfos[nChannel]._objRecordBeginTime;
                                }

                                if (objRecordBeginTime == Defines.GlobalDefines._obj1970Time)
                                {
                                    objRecordBeginTime = _szManualRecordInfos[nChannel]._objRecordBeginTime;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Channel count chosen by the constructor after values below 1 are raised to 1; it equals
        /// the length of every array below.
        /// </summary>
        public int        _nChannels                        = 0;
        DevRecordInfo[]   _szManualRecordInfos;
        readonly DevRecordInfo[]   _szAlarmRecordInfos;
        readonly DevRecordInfo[]   _szScheduleRecordInfos;
        bool[]            _szManualRecordTriggerFlag;
        bool[]            _szAlarmRecordTriggerFlag;
        /// <summary>
        /// One semaphore per channel, created in the constructor. The array is public, so code
        /// outside RecordSemaphore can also wait on or release these semaphores.
        /// </summary>
        public Semaphore[]         _szRecordSemaphore;
    }

    /// <summary>
    /// Playback timing counters for one device, plus a flag marking a new playback time. The
    /// constructor calls Reset, so new instances and reset instances start in the same state.
    /// </summary>
    public class DevDynamicDatas
    {
        public DevDynamicDatas ()
        {
            try
            {
                Reset ();
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        /// <summary>
        /// Clears the flag, the total time, the total frames and the milliseconds per frame.
        /// IPCPlayingFrames is not cleared and keeps its value across resets.
        /// </summary>
        public void Reset ()
        {
            try
            {
                bIsNewIPCPlaybackTime       = false;
                IPCPlaybackTotalTime        = 0;
                IPCPlaybackTotalFrames      = 0;
                IPCPlaybackMillsecsPerFrame = 0;
            }
            catch (Exception objEx)
            {
                Model.Wins.ExceptionHelper.ExceptionParser (false, objEx);
            }
        }

        public bool  bIsNewIPCPlaybackTime                         { get; set; }
        public uint  IPCPlaybackTotalTime                          { get; set; }
        public uint  IPCPlaybackTotalFrames                        { get; set; }
        public uint  IPCPlayingFrames                              { get; set; }
        public uint  IPCPlaybackMillsecsPerFrame                   { get; set; }
    }
}

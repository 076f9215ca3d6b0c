/*
 * Holds the state that drives the playback screen: which playback source is shown and which is
 * playing, the speed rate and its text, record-list indexes, frame counters and layout heights
 * taken from the main window. Static helpers reach one shared instance through
 * GetPlaybackUICtrlModuleInstance, which caches the instance held by PlaybackUICtrlModuleSingleton
 * and re-reads it when the cache is empty or 30 seconds have passed; if no instance is found, each
 * helper returns without doing anything. Switching the shown source asks the user to confirm,
 * stops playback, sets the main window page, resets the speed and then asks VMSExpandBarView to
 * restyle. Setters call OnPropertyChanged so bound views update. Exceptions are caught in place
 * and passed to ExceptionHelper.ExceptionParser instead of being thrown.
 */
using CynoNia.Defines;
using CynoNia.MVVM;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.MainWindowSplitDesign;
using EvraVia.ViewsModule.WebModule;
using EvraVia.Views.MainWindowSplitDesign;
using EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler;
using System;
using System.Windows;

namespace EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler
{
    /// <summary>
    /// The instance members are the bound state. The static methods reach that state through the
    /// cached singleton lookup, so code that holds no reference can still read or change it.
    /// </summary>
    public class PlaybackUICtrlModule : IVYBaseMvvmModule
    {
        // Singleton
        #region Singleton

        private static PlaybackUICtrlModule _objPlaybackUICtrlModule = null;
        /// <summary>
        /// The time after which the cached instance must be checked again against
        /// PlaybackUICtrlModuleSingleton. It starts at the load time, so the first lookup always
        /// reads the singleton.
        /// </summary>
        private static DateTime _objNextEnsureLiveWndManagerTime = DateTime.Now;

        /// <summary>
        /// Returns true and the instance when one is available. Returns false and null when the
        /// singleton holder or its instance is missing, or when an exception occurs. Within 30
        /// seconds of a successful refresh, calls get the cached reference without touching the
        /// singleton. For example, a refresh at 10:00:00 serves every call up to 10:00:30 from the
        /// cache.
        /// </summary>
        public static bool GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule)
        {
            bool bGetInstanceRes = false;
            objPlaybackUICtrlModule = null;

            try
            {
                // CompareTo returns zero or less once the deadline is now or already past, so an
                // expired deadline forces a refresh just as an empty cache does.
                if (null == _objPlaybackUICtrlModule || _objNextEnsureLiveWndManagerTime.CompareTo(DateTime.Now) <= 0)
                {
                    // If the holder is gone when the cache expires, this returns false even though
                    // an older cached instance exists. The deadline is not moved, so the next call
                    // checks again.
                    if (null == PlaybackUICtrlModuleSingleton.Instance || null == PlaybackUICtrlModuleSingleton.Instance._objPlaybackUICtrlModule)
                        return bGetInstanceRes;

                    // Replaces the cached reference only when the singleton now holds a different
                    // instance. An unchanged instance is left alone.
                    if (_objPlaybackUICtrlModule != PlaybackUICtrlModuleSingleton.Instance._objPlaybackUICtrlModule)
                        _objPlaybackUICtrlModule = PlaybackUICtrlModuleSingleton.Instance._objPlaybackUICtrlModule;

                    // Moving the deadline only after a successful read means failed lookups are
                    // retried on every call rather than once every 30 seconds.
                    _objNextEnsureLiveWndManagerTime = DateTime.Now.AddSeconds(30);
                }

                objPlaybackUICtrlModule = _objPlaybackUICtrlModule;

                bGetInstanceRes = true;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bGetInstanceRes;
        } 

        #endregion


        // UI properties
        #region UI Properties

        public double _DeviceListInitedHeight
        {
            // Returns the main window's initial height less 60. For example, 900 gives 840. If the
            // main module is not ready, it returns 708, which is what the formula gives for a
            // height of 768.
            get
            {
                try
                {
                    MainWindowModule objMainWindowModule = null;
                    if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule) || null == objMainWindowModule)
                        return 708;

                    return objMainWindowModule._VMSInitedHeight - 60;

                } catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                return 708;
            }
            // The assigned value is ignored. Assigning anything only raises the notification, so
            // bindings read the getter again after the main window height changes.
            set
            {
                OnPropertyChanged("_DeviceListInitedHeight");
            }
        }

        /// <summary>
        /// Same scheme with an offset of 260: a height of 900 gives 640. The fallback of 508 again
        /// matches a height of 768.
        /// </summary>
        public double _CloudPlaybackInitedHeight
        {
            get
            {
                try
                {
                    MainWindowModule objMainWindowModule = null;
                    if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule) || null == objMainWindowModule)
                        return 508;

                    return objMainWindowModule._VMSInitedHeight - 260;

                } catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

                return 508;
            }
            // The value is ignored. This only prompts bindings to read the derived height again.
            set
            {
                try
                {
                    OnPropertyChanged("_CloudPlaybackInitedHeight");

                } catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Offset of 360: a height of 900 gives 540. The fallback of 408 matches a height of 768.
        /// </summary>
        public double _SDPlaybackInitedHeight
        {
            get
            {
                try
                {
                    MainWindowModule objMainWindowModule = null;
                    if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule) || null == objMainWindowModule)
                        return 408;

                    return objMainWindowModule._VMSInitedHeight - 360;

                } catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                return 408;
            }
            // The value is ignored. This only makes bindings read the getter again.
            set
            {
                try
                {
                    OnPropertyChanged("_SDPlaybackInitedHeight");

                } catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                    
            }
        }
        #endregion


        // Properties group -- 1
        #region properties group - 1

        public bool _bIsIVYNVRPlaybackSpeedFlag = false; // for IVY_NVR, special controlled

        /// <summary>
        /// Plain field, so changes raise no notification. GetPlaybackSpeedRate hands its value to
        /// outside callers, and returns true when no instance exists.
        /// </summary>
        public bool _bIsJumpPlayActionOnly = true;

        public DateTime _objRichMediaJumpCloudPlayTime = DateTime.Now; // for rich media timer
        public string _sRichMediaJumpCloudPlayDevMac = string.Empty; // for rich media timer

        /// <summary>
        /// Rewind direction flag used by the speed helpers. It raises no notification by itself. It
        /// shows up as a "&lt; " prefix in the speed text, but only the next time
        /// _PlaybackSpeedRate is assigned.
        /// </summary>
        public bool _bIsPlayAsRewind = false;

        private bool _bIsPlaybackUseSpeedRate = false;
        public bool _IsPlaybackUseSpeedRate
        {
            get { return _bIsPlaybackUseSpeedRate; }
            set
            {
                try
                {
                    // The equality check means an identical assignment raises no notification. The
                    // same pattern repeats in most of the boolean properties below.
                    if (value == _bIsPlaybackUseSpeedRate)
                        return;

                    _bIsPlaybackUseSpeedRate = value;
                    OnPropertyChanged("_IsPlaybackUseSpeedRate");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }               
            }
        }

        /// <summary>
        /// Rewind availability flag. It notifies only when the value actually changes.
        /// </summary>
        private bool _bIsPlaybackUseRewind = false;
        public bool _IsPlaybackUseRewind
        {
            get { return _bIsPlaybackUseRewind; }
            set
            {
                try
                {
                    if (value == _bIsPlaybackUseRewind)
                        return;

                    _bIsPlaybackUseRewind = value;
                    OnPropertyChanged("_IsPlaybackUseRewind");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Controls whether the timer slider is visible. It notifies only when the value changes.
        /// </summary>
        private bool _bIsShowTimerSlider = false;
        public bool _IsShowTimerSlider
        {
            get { return _bIsShowTimerSlider; }
            set
            {
                try
                {
                    if (value == _bIsShowTimerSlider)
                        return;

                    _bIsShowTimerSlider = value;
                    OnPropertyChanged("_IsShowTimerSlider");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Slider margin. Thickness is a struct compared by value, and unlike its neighbours this
        /// setter has no try/catch.
        /// </summary>
        private Thickness _objTimerSliderMargin;
        public Thickness _TimerSliderMargin
        {
            get { return _objTimerSliderMargin; }
            set
            {
                if (_objTimerSliderMargin != value)
                {
                    _objTimerSliderMargin = value;
                    OnPropertyChanged("_TimerSliderMargin");
                }
            }
        }

        /// <summary>
        /// The path currently playing, as opposed to the path shown. NonePath means nothing is
        /// playing.
        /// </summary>
        private PlaybackPathType _nPlaybackPathTypeInPlaying = PlaybackPathType.NonePath;
        public PlaybackPathType _PlaybackPathTypeInPlaying
        {
            get { return _nPlaybackPathTypeInPlaying; }
            set
            {
                try
                {
                    // Any real playing path is copied into _PlaybackPathTypeForShow first. That
                    // runs the whole switch logic: confirmation, stop, page change and restyle.
                    // The playing field still holds its old value during the switch, so
                    // ConfirmToSwitchPlaybackWnd sees what was playing before.
                    if (PlaybackPathType.NonePath != value && _PlaybackPathTypeForShow != value)
                        _PlaybackPathTypeForShow = value;

                    // Stored whether or not the shown-path switch was accepted, because that
                    // setter handles its own refusal and errors internally.
                    _nPlaybackPathTypeInPlaying = value;   
                    
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                finally
                {
                    // Runs even if the assignment threw, so the notification and the speed-control
                    // update are never skipped.
                    try
                    {
                        OnPropertyChanged("_PlaybackPathTypeInPlaying");

                        // When playback ends, speed control is switched back on. Setting it true
                        // does not reset the rate; only false does.
                        if (PlaybackPathType.NonePath == _nPlaybackPathTypeInPlaying)
                            _IsPlaybackUseSpeedControl = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }                        
            }
        }

        /// <summary>
        /// NVR record download flag. It notifies only when the value changes.
        /// </summary>
        private bool _bIsNVRRecordCanDownload = false;
        public bool _IsNVRRecordCanDownload
        {
            get { return _bIsNVRRecordCanDownload; }
            set
            {
                try
                {
                    if (value == _bIsNVRRecordCanDownload)
                        return;

                    _bIsNVRRecordCanDownload = value;
                    OnPropertyChanged("_IsNVRRecordCanDownload");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Single-use request. The next assignment to _PlaybackPathTypeForShow hands it to
        /// HandleSwitchPbWndSyle and clears it, whether or not the path changes.
        /// </summary>
        public bool _bIsForceToRefreshCloudRecords = false;

        /// <summary>
        /// Read-only pass-through to a global flag. Nothing here raises a change notification for
        /// it.
        /// </summary>
        public bool _IsShowCloudUI
        {
            get { return IVYPublishDefines._bIsShowCloudUI; }
        }

        public bool _IsShowCloudServiceUI
        {
            // Asks CloudBusinessModule on every read, so the answer can change between reads. The
            // setter below only notifies so bindings ask again.
            get { return CloudBusinessModule.IsCanAccess(CloudUsageType.CLOUD_STORAGE_PLAYBACK_DOWNLOAD); }
            set
            {
                try
                {
                    OnPropertyChanged("_IsShowCloudServiceUI");

                } catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// The playback source whose page and controls are shown. It can differ from the source
        /// actually playing.
        /// </summary>
        private PlaybackPathType _nPlaybackPathTypeForShow = PlaybackPathType.NonePath;
        public PlaybackPathType _PlaybackPathTypeForShow
        {
            get { return _nPlaybackPathTypeForShow; }
            set
            {
                // Becomes true only when the switch completes. The finally block uses it to decide
                // whether speed and mode settings are reset.
                bool bIsSwitchScreenSytle = false;
                // The previous path, captured before any change, so HandleSwitchPbWndSyle receives
                // both the old and the new path.
                PlaybackPathType bLastPlaybackPathType = _nPlaybackPathTypeForShow;

                try
                {
                    MainWindowModule objMainWindowModule = null;
                    // An early return here still runs the finally block. HandleSwitchPbWndSyle is
                    // then called with the old and new paths equal, and the force-refresh flag is
                    // cleared.
                    if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                        return;

                    bool bIsCloudAccessible = CloudBusinessModule.IsCanAccess(CloudUsageType.CLOUD_STORAGE_PLAYBACK_DOWNLOAD);
                    // Cloud cannot be shown when the cloud UI is hidden or access is denied, so a
                    // Cloud request is turned into SdPath. If SD is already shown, the equality
                    // check below then makes it a no-op.
                    if (!IVYPublishDefines._bIsShowCloudUI || !bIsCloudAccessible )
                    {
                        if (PlaybackPathType.CloudPath == value)
                            value = PlaybackPathType.SdPath;
                    }

                    if (value == _nPlaybackPathTypeForShow)
                        return;

                    // Can show a confirmation dialog and stops all playback when allowed. If the
                    // user declines, the shown path stays as it was.
                    if (!ConfirmToSwitchPlaybackWnd(_nPlaybackPathTypeForShow, value))
                        return;

                    // NonePath has no case here, so the main window page is left unchanged, but
                    // the path is still stored as NonePath below.
                    switch (value)
                    {
                        case PlaybackPathType.LocalPath:
                            // CheckMainModuleCanProceed above is not followed by a null test, so
                            // each case guards the reference before setting the page.
                            if (null != objMainWindowModule)
                                objMainWindowModule._VMSPageNames = VMSPageNames.LocalPlayback;
                            break;

                        case PlaybackPathType.NVRPath:
                            if (null != objMainWindowModule)
                                objMainWindowModule._VMSPageNames = VMSPageNames.NVRPlayback;
                            break;

                        case PlaybackPathType.SdPath:
                            if (null != objMainWindowModule)
                                objMainWindowModule._VMSPageNames = VMSPageNames.SdPlayback;
                            break;
                        case PlaybackPathType.CloudPath:
                            if (null != objMainWindowModule)
                                objMainWindowModule._VMSPageNames = VMSPageNames.Cloudlayback;
                            break;
                    }

                    bIsSwitchScreenSytle = true;
                    _nPlaybackPathTypeForShow = value;
                    OnPropertyChanged("_PlaybackPathTypeForShow");

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
                finally
                {
                    try
                    {
                        // A real switch resets the rate to 1 and sets the modes from the new path:
                        // one-hour mode is on only for SD, and speed rate is used for SD and
                        // Cloud.
                        if (bIsSwitchScreenSytle)
                        {
                            ResetPlaybackSpeedRate();

                            _IsOneHourPlaybackMode = (_nPlaybackPathTypeForShow == PlaybackPathType.SdPath);
                            _IsPlaybackUseSpeedRate = (_nPlaybackPathTypeForShow == PlaybackPathType.SdPath) || (_nPlaybackPathTypeForShow == PlaybackPathType.CloudPath);
                        }

                        // The flag is read and cleared before the call, so one request applies to
                        // exactly one restyle, including restyles where the path did not change.
                        bool bPreIsForceToRefreshCloudRecords = _bIsForceToRefreshCloudRecords;
                        _bIsForceToRefreshCloudRecords = false;
                        VMSExpandBarView.HandleSwitchPbWndSyle(bPreIsForceToRefreshCloudRecords, bLastPlaybackPathType, _nPlaybackPathTypeForShow);

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
        }

        public static PlaybackPathType _nDefaultPbPath = PlaybackPathType.CloudPath; // default playback path for first playback UI: 0-local; 1-SD; 2-NVR; 3-Cloud
        /// <summary>
        /// The getter always returns false. The setter only raises the notification.
        /// </summary>
        public bool _IsTestUI
        {
            get { return false; }
            set
            {
                OnPropertyChanged("_IsTestUI");
            }
        }


        /// <summary>
        /// Waiting-for-stream flag. It notifies only when the value changes.
        /// </summary>
        private bool _bIsWaittingStreamUI = false;
        public bool _IsWaittingStreamUI
        {
            get { return _bIsWaittingStreamUI; }
            set
            {
                try
                {
                    if (value == _bIsWaittingStreamUI)
                        return;

                    _bIsWaittingStreamUI = value;
                    OnPropertyChanged("_IsWaittingStreamUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// The three record-type selections start true and each notifies only when its value
        /// changes.
        /// </summary>
        private bool _bIsSelectScheduleType = true;
        public bool _IsSelectScheduleType
        {
            get { return _bIsSelectScheduleType; }
            set
            {
                try
                {
                    if (value == _bIsSelectScheduleType)
                        return;

                    _bIsSelectScheduleType = value;
                    OnPropertyChanged("_IsSelectScheduleType");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        private bool _bIsSelectManualType = true;
        public bool _IsSelectManualType
        {
            get { return _bIsSelectManualType; }
            set
            {
                try
                {
                    if (value == _bIsSelectManualType)
                        return;

                    _bIsSelectManualType = value;
                    OnPropertyChanged("_IsSelectManualType");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        private bool _bIsSelectAlarmType = true;
        public bool _IsSelectAlarmType
        {
            get { return _bIsSelectAlarmType; }
            set
            {
                try
                {
                    if (value == _bIsSelectAlarmType)
                        return;

                    _bIsSelectAlarmType = value;
                    OnPropertyChanged("_IsSelectAlarmType");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Set by the shown-path switch: true only when SD is shown.
        /// </summary>
        private bool _bIsOneHourPlaybackMode = false;
        public bool _IsOneHourPlaybackMode
        {
            get { return _bIsOneHourPlaybackMode; }
            set
            {
                try
                {
                    if (value == _bIsOneHourPlaybackMode)
                        return;

                    _bIsOneHourPlaybackMode = value;
                    OnPropertyChanged("_IsOneHourPlaybackMode");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        // Playback speed rate
        public void ResetPlaybackSpeedRate()
        {
            // Goes through the property rather than the field, so the text, voice mode and
            // notification all update. The resulting text is "1", or "< 1" if the rewind flag is
            // still set.
            try
            {
                _PlaybackSpeedRate = _nNormalSpeedRate;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Allowed ranges per source: SD and Cloud run from 0.5 to 2, and NVR from 0.25 to 16.
        /// Local and no path fall back to 1 in the speed helpers.
        /// </summary>
        private const double _nNormalSpeedRate = 1.0;
        private const double _nSDPbMaxSpeedRate = 2.0;
        private const double _nSDPbMinSpeedRate = 0.5;
        private const double _nNVRPbMaxSpeedRate = 16.0;
        private const double _nNVRPbMinSpeedRate = 0.25;
        private const double _nCloudPbMaxSpeedRate = 2.0;
        private const double _nCloudPbMinSpeedRate = 0.5;
        /// <summary>
        /// The step factor is _nNormalSpeedRate / _nPbSpeedRateInterval = 2. Rates therefore double
        /// or halve: 1, 2, 4, 8, 16 upward and 1, 0.5, 0.25 downward.
        /// </summary>
        private const double _nPbSpeedRateInterval = 0.5;


        private double _nPlaybackSpeedRate = _nNormalSpeedRate;
        public double _PlaybackSpeedRate
        {
            get { return _nPlaybackSpeedRate; }
            set
            {
                try
                {
                    // Stored without a range check. The speed helpers below keep the value within
                    // each source's range.
                    _nPlaybackSpeedRate = value;

                    // From 1 upward, the text is the integer part of the rate, with a "< " prefix
                    // while rewinding. For example, 2.0 gives "2" and a rewind at 4.0 gives "< 4".
                    // A non-integer such as 1.5 would show as "1".
                    if (_nPlaybackSpeedRate >= _nNormalSpeedRate)
                        _PlaybackSpeedRateText = (_bIsPlayAsRewind ? "< " : "") + ((int)value).ToString();
                    else
                    {
                        // Fractions are matched by exact equality. This works because halving from
                        // 1 gives powers of two, which doubles hold exactly. Any other value below
                        // 1 leaves the previous text in place.
                        if (_nPlaybackSpeedRate == _nSDPbMinSpeedRate)
                        {
                            _PlaybackSpeedRateText = "1/2";
                        }
                        else 
                        if (_nPlaybackSpeedRate == _nNVRPbMinSpeedRate)
                        {
                            _PlaybackSpeedRateText = "1/4";
                        }
                        else
                        if (_nPlaybackSpeedRate == 0.25 * _nPbSpeedRateInterval)
                        {
                            _PlaybackSpeedRateText = "1/8";
                        }
                        else
                        if (_nPlaybackSpeedRate == 0.125 * _nPbSpeedRateInterval)
                        {
                            _PlaybackSpeedRateText = "1/16";
                        }
                        else
                        if (_nPlaybackSpeedRate == 0.0625 * _nPbSpeedRateInterval)
                        {
                            _PlaybackSpeedRateText = "1/32";
                        }
                    }


                    // Slow playback switches PlaybackVideoList into its no-voice mode. Any rate of
                    // 1 or more switches that mode off again.
                    if (_nPlaybackSpeedRate < _nNormalSpeedRate)
                        EvraVia.Views.PlaybackVideoList.SetNoSupportVoiceMode(true);
                    else
                        EvraVia.Views.PlaybackVideoList.SetNoSupportVoiceMode(false);

                    // Raised after the text is set, so listeners see the rate and its text already
                    // in agreement.
                    OnPropertyChanged("_PlaybackSpeedRate");

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        private const bool _bPlaybackSpeedRateText = true;
        /// <summary>
        /// Starts as "1.0". After any reset the setter above produces "1".
        /// </summary>
        private string _sPlaybackSpeedRateText = "1.0";
        /// <summary>
        /// No equality check: every assignment notifies.
        /// </summary>
        public string _PlaybackSpeedRateText
        {
            get { return _sPlaybackSpeedRateText; }
            set
            {
                try
                {
                    _sPlaybackSpeedRateText = value;
                    OnPropertyChanged("_PlaybackSpeedRateText");

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        // Playback wnd style
        public PlayerWndStyle _PlayerWndStyle
        {
            // Reads a global style value. The setter ignores its argument and only notifies so
            // bindings read it again.
            get { return IVYPublishDefines._nPlayerWndStyle; }
            set
            {
                try
                {
                    OnPropertyChanged("_PlayerWndStyle");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        public bool _IsSDPlaybackUseSpeedRate
        {
            get
            {
                // Always true. The setter exists only to raise the notification.
                return true;
            }
            set
            {
                try
                {
                    OnPropertyChanged("_IsSDPlaybackUseSpeedRate");

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        private double _nForemostPlaybackTime = 0;
        /// <summary>
        /// Earliest-playback time, stored as a double. The static helpers below assign it from long
        /// values.
        /// </summary>
        public double _ForemostPlaybackTime
        {
            get { return _nForemostPlaybackTime; }
            set
            {
                try
                {
                    _nForemostPlaybackTime = value;
                    OnPropertyChanged("_ForemostPlaybackTime");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Keeps the larger of the current and new values. For example, with 1000 stored, 900
        /// leaves 1000 and 1200 replaces it. It does nothing when no instance is available.
        /// </summary>
        public static void SetForemostPbDateTime(long nForemostPbDateTime)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                objPlaybackUICtrlModule._ForemostPlaybackTime = (objPlaybackUICtrlModule._ForemostPlaybackTime > nForemostPbDateTime) ? objPlaybackUICtrlModule._ForemostPlaybackTime : nForemostPbDateTime;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Overwrites the value even with a smaller one, unlike SetForemostPbDateTime.
        /// </summary>
        public static void SetForemostPbDateTimeNoCheck(long nForemostPbDateTime)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                objPlaybackUICtrlModule._ForemostPlaybackTime = nForemostPbDateTime;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Same overwrite as the no-check version. Called without an argument, it sets 0.
        /// </summary>
        public static void ResetForemostPbDateTime(long nForemostPbDateTime = 0)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                objPlaybackUICtrlModule._ForemostPlaybackTime = nForemostPbDateTime;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns true when leaving the playback window may go ahead and cleanup has run. It
        /// returns false if there is no instance, if the user declines the prompt, or on an
        /// exception. A lock-account click skips the prompt but still stops playback.
        /// </summary>
        public static bool HandleLeavePbWnd(bool bIsClickLockAccount)
        {
            bool bRes = false;
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return bRes;

                // The prompt appears only when something is playing. Declining returns false
                // before anything is stopped or cleared.
                if (!bIsClickLockAccount && PlaybackPathType.NonePath != objPlaybackUICtrlModule._PlaybackPathTypeInPlaying)
                {
                    string sNotification = string.Empty;
                    if (!GetPlayingNotice(objPlaybackUICtrlModule._PlaybackPathTypeInPlaying, out sNotification))
                        return bRes;
                }

                // Stops playback only when a path is playing. Otherwise playback is left alone and
                // only the lists below are handled.
                if (PlaybackPathType.NonePath != objPlaybackUICtrlModule._PlaybackPathTypeInPlaying)
                    PlaybackCtrlView.StopAllPlayback(true, true);

                if (PlaybackPathType.NonePath != objPlaybackUICtrlModule._PlaybackPathTypeForShow)
                {
                    // When something played, StopAllPlayback above has cleared the list and the
                    // path in play already, so the list is cleared here in both cases (twice after
                    // a stop, which does no harm).
                    if (PlaybackPathType.NonePath == objPlaybackUICtrlModule._PlaybackPathTypeInPlaying)
                    {
                        PlaybackCtrlView.ClearPlaybackList(true);
                    }

                    // The expand bar's file-style list is cleared whenever some path was shown.
                    VMSExpandBarView.ClearFileStylePlaybackList(false);
                }

                // Writes the backing field directly, so no confirmation, page change, notification
                // or HandleSwitchPbWndSyle call happens. Bound views keep their old value until
                // something else notifies.
                objPlaybackUICtrlModule._nPlaybackPathTypeForShow = PlaybackPathType.NonePath;

                bRes = true;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRes;
        }

        /// <summary>
        /// Builds a message naming the playing source, adds the switch notice and shows a
        /// confirmation dialog. It returns true only when the dialog returns true. The message is
        /// still set in sNotification when the user declines.
        /// </summary>
        private static bool GetPlayingNotice(PlaybackPathType nPlaybackPathType, out string sNotification)
        {
            bool bRes = false;
            sNotification = string.Empty;
            try
            {
                // NonePath and other values have no case, so the message then begins with only the
                // separator and the notice.
                switch (nPlaybackPathType)
                {
                    case PlaybackPathType.LocalPath:
                        sNotification = LanguageDefines._objLocalPlaying.ToString();
                        break;
                    case PlaybackPathType.NVRPath:
                        sNotification = LanguageDefines._objNVRPlaying.ToString();
                        break;
                    case PlaybackPathType.SdPath:
                        sNotification = LanguageDefines._objSdPlaying.ToString();
                        break;
                    case PlaybackPathType.CloudPath:
                        sNotification = LanguageDefines._objCloudPlaying.ToString();
                        break;

                }

                // The separator is "\n" followed by "\r", in that order.
                sNotification += "\n\r" + LanguageDefines._objPlaybackSwitchNotice.ToString();

                if (!DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.PlaybackTask, sNotification, "", "", true))
                    return bRes;

                bRes = true;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRes;

        }

        /// <summary>
        /// Returns false only when the user declines. In every other case it stops all playback
        /// before returning true, even when nothing is playing.
        /// </summary>
        private bool ConfirmToSwitchPlaybackWnd(PlaybackPathType nLastPlaybackPath, PlaybackPathType nNewPlaybackPath)
        {
            bool bSwitchEnable = true;

            try
            {
                // Asks only for a real change away from a shown path while something is playing.
                // For example, showing NVR while NVR plays and choosing Local asks first, but any
                // switch away from NonePath never asks.
                if (nNewPlaybackPath != nLastPlaybackPath && PlaybackPathType.NonePath != nLastPlaybackPath && PlaybackPathType.NonePath != _PlaybackPathTypeInPlaying)
                {
                    string sNotification = string.Empty;
                    if (!GetPlayingNotice(_PlaybackPathTypeInPlaying, out sNotification))
                    {
                        bSwitchEnable = false;
                    }
                }

                // An exception thrown after approval is caught below, and true is still returned.
                if (bSwitchEnable)
                    PlaybackCtrlView.StopAllPlayback(true, true);

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bSwitchEnable;
        }

        private PlaybackStateUI _nPlaybackStateUI;
        /// <summary>
        /// Playback state. It notifies only when the value changes.
        /// </summary>
        public PlaybackStateUI _PlaybackStateUI
        {
            get { return _nPlaybackStateUI; }
            set
            {
                try
                {
                    if (value == _nPlaybackStateUI)
                        return;

                    _nPlaybackStateUI = value;
                    OnPropertyChanged("_PlaybackStateUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        #endregion


        // Properties group - 2
        #region Properties group - 2

        private bool _bIsPlaybackUseSpeedControl = true;
        /// <summary>
        /// No equality check, so each assignment notifies. Setting false also resets the rate to 1
        /// before the notification.
        /// </summary>
        public bool _IsPlaybackUseSpeedControl
        {
            get { return _bIsPlaybackUseSpeedControl; }
            set
            {
                try
                {
                    _bIsPlaybackUseSpeedControl = value;
                    if (!value)
                        ResetPlaybackSpeedRate();

                    OnPropertyChanged("_IsPlaybackUseSpeedControl");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// The backing field is static, so every instance reads and writes the same value. A change
        /// made through one instance raises the notification only on that instance.
        /// </summary>
        private static bool _bIsPlaybackHasStream = false;
        public bool _IsPlaybackHasStream
        {
            get { return _bIsPlaybackHasStream; }
            set
            {
                try
                {
                    if (_bIsPlaybackHasStream == value)
                        return;

                    _bIsPlaybackHasStream = value;
                    OnPropertyChanged("_IsPlaybackHasStream");

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        private HourSelectionMode _nPlaybackTimeSlideMode = HourSelectionMode.Hour6Mode;
        /// <summary>
        /// Timeline hour mode, defaulting to Hour6Mode. It has no equality check, so each
        /// assignment notifies.
        /// </summary>
        public HourSelectionMode _PlaybackTimeSlideMode
        {
            get { return _nPlaybackTimeSlideMode; }
            set
            {
                try
                {
                    _nPlaybackTimeSlideMode = value;
                    OnPropertyChanged("_PlaybackTimeSlideMode");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        #endregion


        // Client exchange custom design
        #region Client exchange custom design

        private bool _bIsPlaybackIndexChanged = false;
        /// <summary>
        /// Marks a pending selection that has not been played. SingleMouseClickedAtFileStyleRecord
        /// sets it. SwitchFileStyleRecordPlayIndex, SetNewFileStyleRecordPlayed and the SD branch
        /// of _FileStyleRecordPlayIndex clear it.
        /// </summary>
        public bool _IsPlaybackIndexChanged
        {
            get { return _bIsPlaybackIndexChanged; }
            set
            {
                try
                {
                    if (value == _bIsPlaybackIndexChanged)
                        return;

                    _bIsPlaybackIndexChanged = value;
                    OnPropertyChanged("_IsPlaybackIndexChanged");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

            }
        }

        private int _nCloudRecordIndex = 0;
        /// <summary>
        /// No equality check: every assignment notifies, even an unchanged value.
        /// </summary>
        public int _CloudRecordIndex
        {
            get { return _nCloudRecordIndex; }
            set
            {
                try
                {
                    _nCloudRecordIndex = value;
                    OnPropertyChanged("_CloudRecordIndex");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        private int _nCloudRecordTotalNum = 0;
        public int _CloudRecordTotalNum
        {
            get { return _nCloudRecordTotalNum; }
            set
            {
                try
                {
                    if (value == _nCloudRecordTotalNum)
                        return;

                    _nCloudRecordTotalNum = value;
                    OnPropertyChanged("_CloudRecordTotalNum");

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Counts from the end of the list. For example, with a total of 10, play index 0 gives 10
        /// and play index 9 gives 1.
        /// </summary>
        public static void SetCloudPbPlayingIndex(int nFileStyleRecordPlayIndex)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                objPlaybackUICtrlModule._CloudRecordIndex = objPlaybackUICtrlModule._CloudRecordTotalNum - nFileStyleRecordPlayIndex;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private int _nFileStyleRecordTotalNum = 0;
        /// <summary>
        /// Upper bound for _FileStyleRecordPlayIndex. A total of 0 makes every index assignment
        /// return without effect.
        /// </summary>
        public int _FileStyleRecordTotalNum
        {
            get { return _nFileStyleRecordTotalNum; }
            set
            {
                try
                {
                    if (value == _nFileStyleRecordTotalNum)
                        return;

                    _nFileStyleRecordTotalNum = value;
                    OnPropertyChanged("_FileStyleRecordTotalNum");

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

        }

        /// <summary>
        /// The index most recently handed to SD playback. It is compared with the current index to
        /// detect a pending selection.
        /// </summary>
        private int _nLastFileStyleRecordPlayIndex = 0;
        private int _nFileStyleRecordPlayIndex = 0;
        public int _FileStyleRecordPlayIndex
        {
            get { return _nFileStyleRecordPlayIndex; }
            set
            {
                try
                {
                    // Out-of-range values are dropped with no notification. For example, with a
                    // total of 5, only 0 to 4 are accepted.
                    if (value >= _nFileStyleRecordTotalNum || value < 0)
                        return;

                    // While a selection is pending and the current index differs from the last
                    // played one, the incoming value is ignored and the pending index is kept. For
                    // example, with last 2, current 5 and the flag set, assigning 3 leaves 5.
                    if (!_bIsPlaybackIndexChanged || _nFileStyleRecordPlayIndex == _nLastFileStyleRecordPlayIndex)
                        _nFileStyleRecordPlayIndex = value;

                    // Raised even when the value was ignored, so bindings re-read the kept index.
                    OnPropertyChanged("_FileStyleRecordPlayIndex");

                    // Only the SD path plays here: it records the index as played, clears the
                    // pending flag and starts the record. Other paths only store the index and
                    // notify.
                    if (_nPlaybackPathTypeForShow == PlaybackPathType.SdPath)
                    {
                        _nLastFileStyleRecordPlayIndex = _nFileStyleRecordPlayIndex;
                        _bIsPlaybackIndexChanged = false;
                        PlaybackSdCtrlStyle.PlayNewSdRecord();
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Clears the pending flag first, so an in-range index is always stored and, when SD is
        /// shown, played.
        /// </summary>
        public static void SwitchFileStyleRecordPlayIndex(int nFileStyleRecordPlayIndex)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                objPlaybackUICtrlModule._bIsPlaybackIndexChanged = false;
                objPlaybackUICtrlModule._FileStyleRecordPlayIndex = nFileStyleRecordPlayIndex;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets only the pending flag. The index itself is set separately, for example by
        /// SetFileStyleRecordPlayIndexOnly.
        /// </summary>
        public static void SingleMouseClickedAtFileStyleRecord(int nFileStylePbIndex)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;
   
                objPlaybackUICtrlModule._bIsPlaybackIndexChanged = true;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Clears the pending flag so the next index assignment is stored normally.
        /// </summary>
        public static void SetNewFileStyleRecordPlayed()
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                objPlaybackUICtrlModule._bIsPlaybackIndexChanged = false;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Writes the field directly: no range check, no notification and no SD play. Together with
        /// the pending flag, later assignments through the property keep this index.
        /// </summary>
        public static void SetFileStyleRecordPlayIndexOnly(int nFileStylePbIndex)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                objPlaybackUICtrlModule._nFileStyleRecordPlayIndex = nFileStylePbIndex;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private bool _bIsLoopPlayFileStyleRecordMode = true;
        /// <summary>
        /// Loop mode starts on and notifies only when the value changes.
        /// </summary>
        public bool _IsLoopPlayFileStyleRecordMode
        {
            get { return _bIsLoopPlayFileStyleRecordMode; }
            set
            {
                try
                {
                    if (value == _bIsLoopPlayFileStyleRecordMode)
                        return;

                    _bIsLoopPlayFileStyleRecordMode = value;

                    OnPropertyChanged("_IsLoopPlayFileStyleRecordMode");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        private bool _bIsUserDragPlaybackSlider = false;
        /// <summary>
        /// Drag flag for the slider. It notifies only when the value changes.
        /// </summary>
        public bool _IsUserDragPlaybackSlider
        {
            get { return _bIsUserDragPlaybackSlider; }
            set
            {
                try
                {
                    if (value == _bIsUserDragPlaybackSlider)
                        return;

                    _bIsUserDragPlaybackSlider = value;
                    OnPropertyChanged("_IsUserDragPlaybackSlider");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }


        private uint _nPlaybackCurrentFrames = 0;
        /// <summary>
        /// Current frame counter. It notifies only when the value changes.
        /// </summary>
        public uint _PlaybackCurrentFrames
        {
            get { return _nPlaybackCurrentFrames; }
            set
            {
                try
                {
                    if (value == _nPlaybackCurrentFrames)
                        return;

                    _nPlaybackCurrentFrames = value;
                    OnPropertyChanged("_PlaybackCurrentFrames");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Total frame count. It starts at 1000 rather than 0, and the setter notifies only on
        /// change.
        /// </summary>
        private uint _nPlaybackTotalFrames = 1000;
        public uint _PlaybackTotalFrames
        {
            get { return _nPlaybackTotalFrames; }
            set
            {
                try
                {
                    if (value == _nPlaybackTotalFrames)
                        return;

                    _nPlaybackTotalFrames = value;
                    OnPropertyChanged("_PlaybackTotalFrames");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

        }
        #endregion

        #region External interface - Playback speed control
        /// <summary>
        /// Returns the rate, the rewind flag and the jump-only flag. With no instance, the results
        /// are 1.0, false and true.
        /// </summary>
        public static double GetPlaybackSpeedRate(out bool bIsPlayAsRewindMode, out bool bIsJumpPlayActionOnly)
        {
            double nSpeedRate = _nNormalSpeedRate;

            bIsPlayAsRewindMode = false;
            bIsJumpPlayActionOnly = true;
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule;
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return nSpeedRate;

                nSpeedRate = objPlaybackUICtrlModule._PlaybackSpeedRate;
                bIsPlayAsRewindMode = objPlaybackUICtrlModule._bIsPlayAsRewind;
                bIsJumpPlayActionOnly = objPlaybackUICtrlModule._bIsJumpPlayActionOnly;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nSpeedRate;
        }

        /// <summary>
        /// Doubles the rate up to the shown source's maximum, then wraps to 1. On SD: 1 → 2 → 1. On
        /// NVR: 1 → 2 → 4 → 8 → 16 → 1. From 0.5, doubling gives 1. With Local or no path the
        /// maximum is 1, so the rate stays at 1. The instance is passed back out for the caller.
        /// </summary>
        public static void IncreasePlaybackSpeedRate(out PlaybackUICtrlModule objPlaybackUICtrlModule)
        {
            objPlaybackUICtrlModule = null;
            try
            {
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                double nMaxSpeedRate = _nNormalSpeedRate;
                switch (objPlaybackUICtrlModule._PlaybackPathTypeForShow)
                {
                    case PlaybackPathType.SdPath:
                        nMaxSpeedRate = _nSDPbMaxSpeedRate;
                        break;
                    case PlaybackPathType.NVRPath:
                        nMaxSpeedRate = _nNVRPbMaxSpeedRate;
                        break;
                    case PlaybackPathType.CloudPath:
                        nMaxSpeedRate = _nCloudPbMaxSpeedRate;
                        break;
                }

                // Leaving rewind first restarts forward play from 1. The flag is cleared before
                // the reset so the new text has no "< " prefix.
                if (objPlaybackUICtrlModule._bIsPlayAsRewind)
                {
                    objPlaybackUICtrlModule._bIsPlayAsRewind = false;
                    objPlaybackUICtrlModule.ResetPlaybackSpeedRate();

                }
                if (objPlaybackUICtrlModule._PlaybackSpeedRate < nMaxSpeedRate)
                    objPlaybackUICtrlModule._PlaybackSpeedRate *= _nNormalSpeedRate / _nPbSpeedRateInterval;
                else
                    objPlaybackUICtrlModule._PlaybackSpeedRate = _nNormalSpeedRate;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Halves the rate down to the shown source's minimum, then wraps to 1. On SD: 1 → 0.5 → 1.
        /// On NVR: 1 → 0.5 → 0.25 → 1, and from 4 the rate becomes 2. With Local or no path, 1 is
        /// not above the minimum of 1, so it stays at 1.
        /// </summary>
        public static void DecreasePlaybackSpeedRate(out PlaybackUICtrlModule objPlaybackUICtrlModule)
        {
            objPlaybackUICtrlModule = null;
            try
            {
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                double nMinSpeedRate = _nNormalSpeedRate;
                switch (objPlaybackUICtrlModule._PlaybackPathTypeForShow)
                {
                    case PlaybackPathType.SdPath:
                        nMinSpeedRate = _nSDPbMinSpeedRate;
                        break;
                    case PlaybackPathType.NVRPath:
                        nMinSpeedRate = _nNVRPbMinSpeedRate;
                        break;
                    case PlaybackPathType.CloudPath:
                        nMinSpeedRate = _nCloudPbMinSpeedRate;
                        break;
                }

                // Pressing decrease while rewinding drops rewind and restarts from 1 before
                // halving. For example, on SD the result is 0.5.
                if (objPlaybackUICtrlModule._bIsPlayAsRewind)
                {
                    objPlaybackUICtrlModule._bIsPlayAsRewind = false;
                    objPlaybackUICtrlModule.ResetPlaybackSpeedRate();
                }

                if (objPlaybackUICtrlModule._PlaybackSpeedRate > nMinSpeedRate)
                    objPlaybackUICtrlModule._PlaybackSpeedRate /= _nNormalSpeedRate / _nPbSpeedRateInterval;
                else
                    objPlaybackUICtrlModule._PlaybackSpeedRate = _nNormalSpeedRate;

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Steps the rewind speed: it doubles while rewinding and wraps back to forward play at 1
        /// once the maximum is reached. On SD from forward play: 1 → "&lt; 2", then normal 1. On
        /// NVR: "&lt; 2", "&lt; 4", "&lt; 8", "&lt; 16", then 1. With Local or no path, rewind is
        /// never entered.
        /// </summary>
        public static void SetRewindPlaybackSpeedRate(out PlaybackUICtrlModule objPlaybackUICtrlModule)
        {
            objPlaybackUICtrlModule = null;
            try
            {
                if (!GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                    return;

                double nMaxSpeedRate = _nNormalSpeedRate;
                switch (objPlaybackUICtrlModule._PlaybackPathTypeForShow)
                {
                    case PlaybackPathType.SdPath:
                        nMaxSpeedRate = _nSDPbMaxSpeedRate;
                        break;
                    case PlaybackPathType.NVRPath:
                        nMaxSpeedRate = _nNVRPbMaxSpeedRate;
                        break;
                    case PlaybackPathType.CloudPath:
                        nMaxSpeedRate = _nCloudPbMaxSpeedRate;
                        break;
                }

                // Rewinding starts from 1 when coming from forward play or from a slow rate below
                // 1. A rewind already at 1 or more keeps its rate so it can double.
                if (!objPlaybackUICtrlModule._bIsPlayAsRewind || objPlaybackUICtrlModule._nPlaybackSpeedRate < _nNormalSpeedRate)
                    objPlaybackUICtrlModule.ResetPlaybackSpeedRate();

                if (objPlaybackUICtrlModule._PlaybackSpeedRate < nMaxSpeedRate)
                {
                    // The flag is set before the rate so the text built by the rate setter carries
                    // the "< " prefix.
                    objPlaybackUICtrlModule._bIsPlayAsRewind = true;
                    objPlaybackUICtrlModule._PlaybackSpeedRate *= _nNormalSpeedRate / _nPbSpeedRateInterval;
                }
                else
                {
                    // Once the maximum is reached, rewind ends. The flag is cleared before the
                    // rate is set, so the text is plain "1".
                    objPlaybackUICtrlModule._bIsPlayAsRewind = false;
                    objPlaybackUICtrlModule._PlaybackSpeedRate = _nNormalSpeedRate;
                }

            } catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        #endregion




    }
}

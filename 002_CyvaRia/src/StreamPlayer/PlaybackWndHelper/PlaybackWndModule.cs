/*
 * View-model state for a playback window, made of independent display flags, the playback mode,
 * the connection status, and a few numeric values. Every setter returns early when the new value
 * equals the stored one. Otherwise it stores the value and raises a change notification named with
 * nameof, so renaming a property keeps the notification in step. No setter reads or changes
 * another property. An exception inside a setter goes to ExceptionHelper.ExceptionParser and does
 * not reach the binding that made the assignment.
 */
using CynoNia.Defines;
using CynoNia.MVVM;
using CynoNia.Model;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using System;

namespace CyvaRia.StreamPlayer.PlaybackWndHelper
{
    public class PlaybackWndModule : IVYBaseMvvmModule
    {
        public PlaybackWndModule()
        {

        }

        /// <summary>
        /// Starts true, so a new window counts as hovered before any mouse event arrives.
        /// </summary>
        private bool _bIsMouseEnter = true;
        public bool _IsMouseEnter
        {
            get => _bIsMouseEnter;
            set
            {
                try
                {
                    // The equality guard keeps bindings from getting redundant notifications when
                    // the same value is assigned repeatedly.
                    if (_bIsMouseEnter == value)
                    {
                        return;
                    }
                    _bIsMouseEnter = value;
                    OnPropertyChanged(nameof(_IsMouseEnter));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private int _nWaitProgress = 0;
        /// <summary>
        /// No range check: any int, negatives included, is stored and notified.
        /// </summary>
        public int _WaitProgress
        {
            get => _nWaitProgress;
            set
            {
                try
                {
                    if (_nWaitProgress == value)
                    {
                        return;
                    }
                    _nWaitProgress = value;
                    OnPropertyChanged(nameof(_WaitProgress));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Starts false, so assigning false to a fresh instance raises no notification.
        /// </summary>
        private bool _bIsNoSupportVoiceMode = false;
        public bool _IsNoSupportVoiceMode
        {
            get => _bIsNoSupportVoiceMode;
            set
            {
                try
                {
                    if (_bIsNoSupportVoiceMode == value)
                    {
                        return;
                    }
                    _bIsNoSupportVoiceMode = value;
                    OnPropertyChanged(nameof(_IsNoSupportVoiceMode));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Declared before its backing field, but the field initializer still runs at construction,
        /// so the mode starts as NonePlay.
        /// </summary>
        public PlaybackWndMode _PlaybackWndMode { get => _nPlaybackWndMode; set
            {
                try
                {
                    if(_nPlaybackWndMode == value)
                    {
                        return;
                    }
                    _nPlaybackWndMode = value;
                    OnPropertyChanged(nameof(_PlaybackWndMode));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
        private PlaybackWndMode _nPlaybackWndMode = PlaybackWndMode.NonePlay;

        /// <summary>
        /// Starts DISCONNECTED, so the window reports no connection until a status is assigned.
        /// </summary>
        private ConnectUIStatus _nConnectUIStatus = ConnectUIStatus.DISCONNECTED;
        public ConnectUIStatus _ConnectUIStatus { get => _nConnectUIStatus; set
            {
                try
                {
                    if (_nConnectUIStatus == value)
                    {
                        return;
                    }
                    _nConnectUIStatus = value;
                    OnPropertyChanged(nameof(_ConnectUIStatus));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        public bool _BlackgroundAtStreamPlay { get => _bBlackgroundAtStreamPlay; set
            {
                try
                {
                    if (_bBlackgroundAtStreamPlay == value)
                    {
                        return;
                    }
                    _bBlackgroundAtStreamPlay = value;
                    OnPropertyChanged(nameof(_BlackgroundAtStreamPlay));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
        private bool _bBlackgroundAtStreamPlay = false;
        
        public bool _IsFocus { get => _bIsFocus; set
            {
                try
                {
                    // The log line is written on every assignment, before the equality check, so
                    // an unchanged value is still logged even though it raises no notification.
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nPlaybackDebugLog, "_IsFocus");
                    if (_bIsFocus == value)
                    {
                        return;
                    }
                    _bIsFocus = value;
                    OnPropertyChanged(nameof(_IsFocus));
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
            }  
        }
        /// <summary>
        /// Starts false; only a first assignment of true notifies.
        /// </summary>
        private bool _bIsFocus = false;

        
        public bool _IsWaitingStream
        {
            get => _bIsWaitingStream; set
            {
                try
                {
                    // Logged before the equality check, as in _IsFocus, so repeated equal values
                    // still appear in the debug log.
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nPlaybackDebugLog, "_IsWaitingStream");
                    if (_bIsWaitingStream == value)
                    {
                        return;
                    }
                    _bIsWaitingStream = value;
                    OnPropertyChanged(nameof(_IsWaitingStream));
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
            }
        }
        private bool _bIsWaitingStream = false;

        public bool _IsShowProgress
        {
            get => _bIsShowProgress; set
            {
                try
                {
                    if (_bIsShowProgress == value)
                    {
                        return;
                    }
                    _bIsShowProgress = value;
                    OnPropertyChanged(nameof(_IsShowProgress));
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
            }
        }
        private bool _bIsShowProgress = false;

        /// <summary>
        /// This flag and _BatteryDormantTimer are only stored and notified here; this class starts
        /// and counts no timer.
        /// </summary>
        public bool _IsDoDormantTimer
        {
            get => _bIsDoDormantTimer; set
            {
                try
                {
                    if (_bIsDoDormantTimer == value)
                    {
                        return;
                    }
                    _bIsDoDormantTimer = value;
                    OnPropertyChanged(nameof(_IsDoDormantTimer));
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
            }
        }
        private bool _bIsDoDormantTimer = false;

        public int _BatteryDormantTimer
        {
            get => _nBatteryDormantTimer; set
            {
                try
                {
                    if (_nBatteryDormantTimer == value)
                    {
                        return;
                    }
                    _nBatteryDormantTimer = value;
                    OnPropertyChanged(nameof(_BatteryDormantTimer));
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
            }
        }
        /// <summary>
        /// Holds 10 until assigned, so setting 10 on a fresh instance raises nothing.
        /// </summary>
        private int _nBatteryDormantTimer = 10;

        public bool _IsShowZoomRate
        {
            get => _bIsShowZoomRate; set
            {
                try
                {
                    if (_bIsShowZoomRate == value)
                    {
                        return;
                    }
                    _bIsShowZoomRate = value;
                    OnPropertyChanged(nameof(_IsShowZoomRate));
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
            }
        }
        private bool _bIsShowZoomRate = false;

        public float _ZoomRate
        {
            get => _nZoomRate; set
            {
                try
                {
                    // Exact float comparison: 1.0f followed by 0.99999994f counts as a change and
                    // notifies.
                    if (_nZoomRate == value)
                    {
                        return;
                    }
                    _nZoomRate = value;
                    OnPropertyChanged(nameof(_ZoomRate));
                }
                catch (Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }
            }
        }
        /// <summary>
        /// No initializer, so the rate starts at 0.0f, and assigning 0 first raises no
        /// notification.
        /// </summary>
        private float _nZoomRate;
    }
}

/*
 * Holds bindable playback-position state: the current position and its maximum as doubles, plus
 * the elapsed and total time as ready-made text. Each setter ignores an unchanged value, and
 * otherwise stores it and raises OnPropertyChanged with the matching property name. The class does
 * no formatting, so whoever sets the time strings must supply the final text. Nothing here keeps
 * _PlayingIndex within _PlayMax.
 */
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using System;

namespace EvraVia.ViewsModule.DIYViewModule.Player
{
    class PlayPositionModule : IVYBaseMvvmModule
    {
        #region Property

        private double _nPlayingIndex = 0;
        public double _PlayingIndex
        {
            get { return this._nPlayingIndex; }
            set
            {
                try
                {
                    // This is exact double equality, so even a tiny difference from the stored
                    // position counts as a change and notifies bindings.
                    if (_nPlayingIndex == value)
                    {
                        return;
                    }
                    this._nPlayingIndex = value;
                    OnPropertyChanged("_PlayingIndex");
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }

        /// <summary>
        /// Defaults to 1 rather than 0, so before any assignment the range runs from 0 to 1.
        /// </summary>
        private double _nPlayMax = 1;
        public double _PlayMax
        {
            get { return this._nPlayMax; }
            set
            {
                try
                {
                    if (_nPlayMax == value)
                    {
                        return;
                    }
                    this._nPlayMax = value;
                    OnPropertyChanged("_PlayMax");
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }

        /// <summary>
        /// Displayed as given; this default text stays until a caller assigns a new string.
        /// </summary>
        private string _sPlayingTime = "00:00:00";
        public string _PlayingTime
        {
            get { return this._sPlayingTime; }
            set
            {
                try
                {
                    // C# string == compares content, so assigning an equal string from a different
                    // instance raises no notification.
                    if (_sPlayingTime == value)
                    {
                        return;
                    }
                    this._sPlayingTime = value;
                    OnPropertyChanged("_PlayingTime");
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }

        private string _sPlayingTimeMax = "00:00:00";
        public string _PlayingTimeMax
        {
            get { return this._sPlayingTimeMax; }
            set
            {
                try
                {
                    if (_sPlayingTimeMax == value)
                    {
                        return;
                    }
                    this._sPlayingTimeMax = value;
                    OnPropertyChanged("_PlayingTimeMax");
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }

        #endregion
    }
}

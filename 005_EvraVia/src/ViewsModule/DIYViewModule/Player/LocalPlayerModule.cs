/*
 * Holds bindable state for a local player view: whether moving to the next index and to the last
 * index is allowed, the index being played, and the number of items. Every setter returns early
 * when the value is unchanged. Otherwise it stores the value and raises OnPropertyChanged with the
 * property's name, so bound views refresh only on real changes. Exceptions inside a setter are
 * caught and passed to ExceptionHelper.ExceptionParser.
 */
using CynoNia.MVVM;
using CynoNia.Model.Wins;
using System;

namespace EvraVia.ViewsModule.DIYViewModule.Player
{
    class LocalPlayerModule : IVYBaseMvvmModule
    {
        #region Property
        private bool _bIsCanGotoNextIndex = false;
        /// <summary>
        /// The name string given to OnPropertyChanged must match this property's name exactly, or
        /// bindings to it will not refresh.
        /// </summary>
        public bool _IsCanGotoNextIndex
        {
            get { return this._bIsCanGotoNextIndex; }
            set
            {
                try
                {
                    // Skipping equal values keeps repeated assignments of the same flag from
                    // firing change notifications.
                    if (_bIsCanGotoNextIndex == value)
                    {
                        return;
                    }
                    this._bIsCanGotoNextIndex = value;
                    OnPropertyChanged("_IsCanGotoNextIndex");
                }
                catch (Exception errExp)
                {
                    // Anything thrown while storing or notifying is caught here rather than
                    // reaching the code that assigned the property.
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }
        private bool _bIsCanGotoLastIndex = false;
        public bool _IsCanGotoLastIndex
        {
            get { return this._bIsCanGotoLastIndex; }
            set
            {
                try
                {
                    if (_bIsCanGotoLastIndex == value)
                    {
                        return;
                    }
                    this._bIsCanGotoLastIndex = value;
                    OnPropertyChanged("_IsCanGotoLastIndex");
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }

        /// <summary>
        /// Both this and _PlayNums start at 1, so before any assignment the view reads index 1 of
        /// 1.
        /// </summary>
        private int _nPlayingIndex = 1;
        public int _PlayingIndex
        {
            get { return this._nPlayingIndex; }
            set
            {
                try
                {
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

        private int _nPlayNums = 1;
        public int _PlayNums
        {
            get { return this._nPlayNums; }
            set
            {
                try
                {
                    if (_nPlayNums == value)
                    {
                        return;
                    }
                    this._nPlayNums = value;
                    OnPropertyChanged("_PlayNums");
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

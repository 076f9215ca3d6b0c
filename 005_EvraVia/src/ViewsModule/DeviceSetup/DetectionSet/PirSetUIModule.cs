/*
 * Tracks which of three detection areas (left, middle, right) are selected, and derives a
 * _HasLightOn flag that is true while at least one area is selected. Each area setter ignores a
 * value equal to the current one. Otherwise it stores the value, raises its own change
 * notification, then recomputes _HasLightOn through CheckHasLightOn. _HasLightOn also ignores
 * unchanged values, so its notification fires only when the result flips. For example, selecting
 * left while middle is already selected notifies only _IsSelectedLeftArea.
 */
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using System;
using System.Runtime.CompilerServices;

namespace EvraVia.ViewsModule.DeviceSetup.DetectionSet
{
    public class PirSetUIModule : IVYBaseMvvmModule
    {
        private bool _bIsSelectedLeftArea;

        private bool _bIsSelectedMiddleArea;

        private bool _bIsSelectedRightArea;

        private bool _bHasLightOn;
        public bool _IsSelectedLeftArea
        {
            get => _bIsSelectedLeftArea;
            set
            {
                try
                {
                    if (_bIsSelectedLeftArea == value)
                    {
                        return;
                    }

                    _bIsSelectedLeftArea = value;
                    OnPropertyChanged("_IsSelectedLeftArea");
                    CheckHasLightOn();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        public bool _IsSelectedMiddleArea
        {
            get => _bIsSelectedMiddleArea;
            set
            {
                try
                {
                    if (_bIsSelectedMiddleArea == value)
                    {
                        return;
                    }

                    _bIsSelectedMiddleArea = value;
                    OnPropertyChanged("_IsSelectedMiddleArea");
                    CheckHasLightOn();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        public bool _IsSelectedRightArea
        {
            get => _bIsSelectedRightArea;
            set
            {
                try
                {
                    if (_bIsSelectedRightArea == value)
                    {
                        return;
                    }

                    _bIsSelectedRightArea = value;
                    OnPropertyChanged("_IsSelectedRightArea");
                    CheckHasLightOn();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Publicly settable, but the next area change recomputes it from the three area flags and
        /// overwrites any value set directly.
        /// </summary>
        public bool _HasLightOn
        {
            get => _bHasLightOn;
            set
            {
                try
                {
                    if(_bHasLightOn == value)
                    {
                        return;
                    }

                    _bHasLightOn = value;
                    OnPropertyChanged("_HasLightOn");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Goes through the _HasLightOn setter rather than the field, so bound views are notified
        /// when the result changes.
        /// </summary>
        private void CheckHasLightOn()
        {
            try
            {
                _HasLightOn = _bIsSelectedLeftArea || _bIsSelectedMiddleArea || _bIsSelectedRightArea;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

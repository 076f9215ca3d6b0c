using System;
using CynoNia.MVVM;
using CynoNia.Model.Wins;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    /// <summary>
    /// Bindable state of one live window (upgrade overlays); setters notify only on a change.
    /// </summary>
    public class LiveWndModule : IVYBaseMvvmModule
    {
        private bool _bIsUpgrading = false;
        /// <summary>
        /// The device of the window is being upgraded (the upgrading overlay runs).
        /// </summary>
        public bool _IsUpgrading
        {
            get => _bIsUpgrading;
            set
            {
                try
                {
                    if (_bIsUpgrading == value)
                    {
                        return;
                    }

                    _bIsUpgrading = value;
                    OnPropertyChanged(nameof(_IsUpgrading));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsShowUpgradeNotice = false;
        /// <summary>
        /// The notice that a new firmware is there is shown on the window.
        /// </summary>
        public bool _IsShowUpgradeNotice
        {
            get => _bIsShowUpgradeNotice;
            set
            {
                try
                {
                    if (_bIsShowUpgradeNotice == value)
                    {
                        return;
                    }

                    _bIsShowUpgradeNotice = value;
                    OnPropertyChanged(nameof(_IsShowUpgradeNotice));
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
    }
}

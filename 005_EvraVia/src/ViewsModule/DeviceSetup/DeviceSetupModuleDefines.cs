using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using System;
using System.Windows.Input;

namespace EvraVia.ViewsModule.DeviceSetup
{
    public enum ScheduleSelectType
    {
        Schedule,
        Event,
        None,
    }

    /// <summary>
    /// InitStatus is the default, and OKEnd and FailEnd are final states.
    /// </summary>
    public enum SetupWindowUpgradeStatus
    {
        InitStatus,
        LoadingProgress,
        OKEnd,
        FailEnd,
    }

    /// <summary>
    /// One page entry of the setup window's menu.
    /// </summary>
    public class DeviceSetupMenuEntry : IVYBaseMvvmModule
    {
        /// <summary>
        /// Page the entry opens.
        /// </summary>
        public DeviceSetupMenu _nMenuPage = DeviceSetupMenu.None;

        private bool _bIsCheckedEntry = false;
        /// <summary>
        /// Page of the entry shown.
        /// </summary>
        public bool _bIsChecked
        {
            get { return _bIsCheckedEntry; }
            set
            {
                try
                {
                    _bIsCheckedEntry = value;
                    OnPropertyChanged("_bIsChecked");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private bool _bIsEnableEntry = true;
        /// <summary>
        /// False when the page was pushed as disabled for the device.
        /// </summary>
        public bool _bIsEnableSetting
        {
            get { return _bIsEnableEntry; }
            set
            {
                try
                {
                    _bIsEnableEntry = value;
                    OnPropertyChanged("_bIsEnableSetting");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Text of the entry.
        /// </summary>
        public string _strMenuDesc { get; set; } = "";

        /// <summary>
        /// Tool tip of the entry.
        /// </summary>
        public string _strMenuToolTip { get; set; } = "";
    }

    /// <summary>
    /// Command the setup window's buttons bind to; runs its action with the command parameter.
    /// </summary>
    public class DeviceSetupCommand : ICommand
    {
        private readonly Action<object> _actExecute;

        public DeviceSetupCommand(Action<object> actExecute)
        {
            _actExecute = actExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object objParameter)
        {
            return true;
        }

        public void Execute(object objParameter)
        {
            try
            {
                _actExecute?.Invoke(objParameter);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

using System.Windows.Input;
using CynoNia.MVVM;
using EvraVia.ViewsModule.DeviceSetup;

namespace EvraVia.ViewsModule.TaskBarModule
{
    /// <summary>
    /// State of the tray icon menu (SysTaskBarView): which items the signed-in account may use.
    /// </summary>
    public class TaskBarViewModule : IVYBaseMvvmModule
    {
        #region Properties
        private bool _bIsAdminLogined = false;
        /// <summary>
        /// True while an administrator is signed in (UserAccessUniqueModule keeps it in step).
        /// </summary>
        public bool _IsAdminLogined
        {
            get { return _bIsAdminLogined; }
            set
            {
                _bIsAdminLogined = value;
                OnPropertyChanged("_IsAdminLogined");
            }
        }

        /// <summary>
        /// Tray "Open" and double-click: shows the main window hidden to the tray again.
        /// </summary>
        public ICommand _CommandShowMainWindow { get; } = new DeviceSetupCommand(objParameter => MainWindow.HideMainWindow(false));

        /// <summary>
        /// Tray "Exit": the main window's exit command (confirm, then quit or hide).
        /// </summary>
        public ICommand _CommandExitVMS { get; } = new DeviceSetupCommand(objParameter => MainWindow.CloseMainWindow(true));
        #endregion
    }
}

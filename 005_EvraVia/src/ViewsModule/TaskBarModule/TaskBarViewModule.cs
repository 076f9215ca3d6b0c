using CynoNia.MVVM;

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
        #endregion
    }
}

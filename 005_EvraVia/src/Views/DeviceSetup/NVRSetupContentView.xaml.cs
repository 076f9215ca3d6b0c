using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using EvraVia.UIConfigPRFatory.Font;
using EvraVia.Views.DeviceSetup.NVRSetupViews;
using EvraVia.Views.DIYViews;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EvraVia.Views.DeviceSetup
{
    /// <summary>
    /// NVRSetup content view
    /// </summary>
    public partial class NVRSetupContentView : UserControl
    {
        /// <summary>
        /// Last constructed pane; the static helpers below reach it through this field, so only the
        /// most recent instance receives mask calls. It stays set after the dialog closes, which is
        /// why each static entry point checks it for null and nothing more.
        /// </summary>
        private static NVRSetupContentView _objDevSetupContentView = null;

        /// <summary>
        /// Operation sync status mask view
        /// </summary>
        private OperateSyncMaskView _objOperateSyncMaskView = null;

        /// <summary>
        /// Background queue for the delayed mask removal, so the sleep in
        /// ThreadRemoveWaitAWhileMask never blocks the UI thread. It is passed by ref to StartTask,
        /// which may create it on first use.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objUIDelayJobThread = null;

        /// <summary>
        /// Device set module defines.
        /// </summary>
        private DeviceSetupModule _objDeviceSetupModule = null;
        /// <summary>
        /// Is save
        /// </summary>
        private bool _bIsSave = false;
        /// <summary>
        /// Result
        /// </summary>
        private int _nResult = 0;
        /// <summary>
        /// Remove wait to remove time
        /// </summary>
        private int _nRemoveWaitAWhileTime = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="NVRSetupContentView"/> class
        /// </summary>
        public NVRSetupContentView()
        {
            InitializeComponent();
            // Registers this instance as the target of the static mask helpers; a later pane
            // replaces it.
            _objDevSetupContentView = this;
        }//end constructor

        /// <summary>
        /// Inits the view
        /// </summary>
        private void InitView()
        {
            try
            {
                if (_objOperateSyncMaskView == null)
                {
                    _objOperateSyncMaskView = new OperateSyncMaskView();
                }//end if

                if (_objOperateSyncMaskView != null)
                {
                    // Loaded can fire more than once, for example when the control is re-parented.
                    // Clearing first keeps a single overlay in the grid instead of adding the same
                    // view twice, which WPF would reject because an element can have only one
                    // parent.
                    OperateSyncStatusMask.Children.Clear();

                    OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);

                    // The overlay grid spans all three rows, so cell 0,0 of that inner grid covers
                    // the whole pane.
                    Grid.SetRow(_objOperateSyncMaskView, 0);
                    Grid.SetColumn(_objOperateSyncMaskView, 0);
                }//end if

                // Window.GetWindow returns null when the control is not hosted in a window; the
                // catch below absorbs that. Each Loaded adds another Closing handler.
                Window.GetWindow(this).Closing += HandleCloseWnd;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Asyncs the user control loaded
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The module from GetDeviceSetupModule replaces the DeviceSetupModule declared in
                // XAML as the DataContext. When it is null, the XAML instance stays bound and
                // _objDeviceSetupModule stays null, so the mask methods do nothing.
                if ((_objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                {
                    DataContext = _objDeviceSetupModule;
                }//end if

                // Runs after DataContext is set so the overlay is created against the module the
                // mask flags are written to.
                InitView();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch
        }//end UserControlLoaded

        /// <summary>
        /// Thread remove wait a while mask
        /// </summary>
        private void ThreadRemoveWaitAWhileMask(out bool bIsNeedClearCurrentThreadTasks)
        {
            // Always false, so the queue keeps any tasks queued after this one.
            bIsNeedClearCurrentThreadTasks = false;

            // Copies are taken before the sleep. A later DoRemoveWaitAWhileMask call that
            // overwrites the fields during the sleep then does not change what this run reports;
            // the sleep length itself is still read from the field.
            bool bIsSave = _bIsSave;
            int nResult = _nResult;

            try
            {
                if (_nRemoveWaitAWhileTime > 0)
                {
                    // Delays removal on the queue thread. For example, 3000 keeps the overlay up
                    // for about three seconds after the request.
                    System.Threading.Thread.Sleep(_nRemoveWaitAWhileTime);
                }//end if

                if (_objDeviceSetupModule == null)
                {
                    return;
                }//end if

                // These flags are set from the queue thread, before the UI update, in the order
                // menu then content.
                _objDeviceSetupModule._IsSetupMenuNoMask = true;
                _objDeviceSetupModule._IsSetupContentNoMask = true;

                // Invoke blocks the queue thread until the overlay update has run on the UI
                // thread, so the next queued removal cannot overtake this one.
                Dispatcher.Invoke(delegate ()
                {
                    try
                    {
                        _objOperateSyncMaskView.RemoveWaitAWhileMask(bIsSave, nResult);
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException, true);
                    }//end try catch
                });
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return;
        }//end ThreadRemoveWaitAWhileMask

        /// <summary>
        /// Does remove wait2remove mask
        /// </summary>
        private void DoRemoveWaitAWhileMask(bool bIsSave, int nResult, int nRemoveWaitAWhileTime)
        {
            try
            {
                // The queued task reads these fields, so they must be written before StartTask
                // queues it.
                _bIsSave = bIsSave;
                _nResult = nResult;
                _nRemoveWaitAWhileTime = nRemoveWaitAWhileTime;

                // Every request queues a separate task; two quick calls give two removals, each
                // with its own delay.
                ThreadQueueCommonLazyInstance.StartTask(
                    (int)VMSTaskType.VMSWaitAWhileMaskTask,
                    ThreadRemoveWaitAWhileMask,
                    ref _objUIDelayJobThread);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch
        }//end DoRemoveWaitAWhileMask

        /// <summary>
        /// Removes the wait a while mask
        /// </summary>
        public static void RemoveWaitAWhileMask(bool bIsSave, int nResult, int nRemoveWaitAWhileTime = 0)
        {
            try
            {
                if (_objDevSetupContentView == null)
                {
                    return;
                }//end if

                // Silently ignored until the first pane has been constructed.
                _objDevSetupContentView.DoRemoveWaitAWhileMask(bIsSave, nResult, nRemoveWaitAWhileTime);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch
        }//end RemoveWaitAWhileMask

        /// <summary>
        /// Does set the wait a while mask
        /// </summary>
        private int DoWaitAWhileMask(bool bIsSetMaskToMenu, bool bIsSetMaskToContent, int nRemoveTime = 0)
        {
            try
            {
                if (_objDeviceSetupModule == null)
                {
                    return 0;
                }//end if

                // Inverse flags: passing true for the menu sets _IsSetupMenuNoMask to false, which
                // masks the menu.
                _objDeviceSetupModule._IsSetupMenuNoMask = !bIsSetMaskToMenu;
                _objDeviceSetupModule._IsSetupContentNoMask = !bIsSetMaskToContent;

                Dispatcher.Invoke(delegate ()
                {
                    _objOperateSyncMaskView.SetWaitAWhileMask();
                });

                // Only delays over one second schedule automatic removal; 1000 or less leaves the
                // mask up until RemoveWaitAWhileMask is called. For example, 1500 removes it about
                // 1.5 s later with bIsSave false and result 0.
                if (nRemoveTime > 1000)
                {
                    DoRemoveWaitAWhileMask(false, 0, nRemoveTime);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch

            // Always 0; callers cannot tell whether the mask was shown.
            return 0;
        }//end DoWaitAWhileMask

        /// <summary>
        /// Sets the wait a while mask
        /// </summary>
        /// <param name="bIsSetMaskToMenu">Is set mask to menu</param>
        /// <param name="bIsSetMaskToContent">Is set mask to content</param>
        /// <param name="nRemoveTime">Remove time</param>
        public static void SetWaitAWhileMask(bool bIsSetMaskToMenu, bool bIsSetMaskToContent, int nRemoveTime = 0)
        {
            try
            {
                if (_objDevSetupContentView == null)
                {
                    return;
                }//end if

                _objDevSetupContentView.DoWaitAWhileMask(bIsSetMaskToMenu, bIsSetMaskToContent, nRemoveTime);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch
        }//end SetWaitAWhileMask

        /// <summary>
        /// Does auto remove save mask
        /// </summary>
        /// <param name="nRemoveTime">Remove time</param>
        private static void AutoRemoveSuccessMask(int nRemoveTime = 2000)
        {
            // Private and not called in this class; it reaches the overlay only through the static
            // instance.
            try
            {
                if (_objDevSetupContentView == null)
                {
                    return;
                }//end if

                if (_objDevSetupContentView._objOperateSyncMaskView == null)
                {
                    return;
                }

                _objDevSetupContentView._objOperateSyncMaskView.AutoRemoveSaveMask(nRemoveTime);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch
        }//end AutoRemoveSuccessMask

        /// <summary>
        /// Handles the save buttons
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void HandleSaveConfigs(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceSetupModule objCurModule = DeviceSetupModule.GetDeviceSetupModule();
                if (objCurModule == null)
                {
                    return;
                }//end if

                // The NVR pane switches on _NVRSelectPage. The disk page and any unknown page fall
                // to default, so Save does nothing there.
                switch (objCurModule._NVRSelectPage)
                {
                    case DeviceSetupMenu.NVRBasicSetting:
                        BasicSettingsView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.NVRManager:
                        DeviceManagerView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.NVRApplication:
                        ApplicationSettingsView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.NVRSystemSet:
                        SystemSettingsView.HandleSaveConfigs();
                        break;
                    default:
                        break;
                }//end switch
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }//end HandleSaveConfigs

        /// <summary>
        /// Handles the close wnd using the specified sender
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void HandleCloseWnd(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Drops all pending delayed mask removals when the window closes, so none sleeps
                // past close and then invokes on a closed UI.
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.ResetTaskPool, ref _objUIDelayJobThread);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch
        }//end HandleCloseWnd

        /// <summary>
        /// Handles the cancel buttons
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                DevSetupWindow.CloseSetupWindow();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }//end HandleCancelBtn
    }//end class NVRSetupContentView
}

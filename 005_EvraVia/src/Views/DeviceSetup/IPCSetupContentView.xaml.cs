using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using EvraVia.UIConfigPRFatory.Font;
using EvraVia.Views.DeviceSetup.IPCSetupViews;
using EvraVia.Views.DIYViews;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EvraVia.Views.DeviceSetup
{
    /// <summary>
    /// Interaction logic for IPCSetupContentView.xaml
    /// </summary>
    public partial class IPCSetupContentView : UserControl
    {
        /// <summary>
        /// Last constructed camera pane; the static helpers act on it. It stays set after close,
        /// which is why the static entry points also check _IsSetupWindowClosing.
        /// </summary>
        private static IPCSetupContentView _objDevSetupContentView = null;

        /// <summary>
        /// Operation sync status mask view
        /// </summary>
        private OperateSyncMaskView _objOperateSyncMaskView = null;

        /// <summary>
        /// Uis the delay job thread use to delay do ui job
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

        public IPCSetupContentView()
        {
            try
            {
                // Construction failures are logged and swallowed, so the field below may not be
                // set.
                InitializeComponent();
                _objDevSetupContentView = this;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch
        }//end IPCSetupContentView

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
                    // Unlike the NVR pane, the grid is not cleared first, so a second Loaded adds
                    // the same overlay again and the catch logs that.
                    OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);

                    Grid.SetRow(_objOperateSyncMaskView, 0);
                    Grid.SetColumn(_objOperateSyncMaskView, 0);
                }//end if

                // A Closing handler is added on every Loaded; multiple handlers just repeat the
                // queue purge.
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
                // When null, the XAML-declared module stays bound and _objDeviceSetupModule stays
                // null.
                if ((_objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                {
                    DataContext = _objDeviceSetupModule;
                }//end if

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
            bIsNeedClearCurrentThreadTasks = false;

            // Snapshot taken before the sleep so the reported result matches the request that
            // queued this task.
            bool bIsSave = _bIsSave;
            int nResult = _nResult;

            try
            {
                // Non-positive values skip the delay.
                if (_nRemoveWaitAWhileTime > 0)
                {
                    System.Threading.Thread.Sleep(_nRemoveWaitAWhileTime);
                }//end if

                // This return still runs the finally-less path below only if no exception
                // occurred; an early return here skips the overlay update.
                if (_objDeviceSetupModule == null)
                {
                    return;
                }//end if

                _objDeviceSetupModule._IsSetupMenuNoMask = true;
                _objDeviceSetupModule._IsSetupContentNoMask = true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            // Outside the try: it runs even when setting the flags throws, so the overlay is
            // removed regardless. Invoke blocks the queue thread until the UI thread finishes.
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

            return;
        }//end ThreadRemoveWaitAWhileMask

        /// <summary>
        /// Does remove wait2remove mask
        /// </summary>
        private void DoRemoveWaitAWhileMask(bool bIsSave, int nResult, int nRemoveWaitAWhileTime)
        {
            try
            {
                // Must be written before StartTask, because the queued task reads them.
                _bIsSave = bIsSave;
                _nResult = nResult;
                _nRemoveWaitAWhileTime = nRemoveWaitAWhileTime;

                // Each call queues one delayed removal; several quick calls give several removals.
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

                DeviceSetupModule objDevSetModule = DeviceSetupModule.GetDeviceSetupModule();
                if (objDevSetModule == null)
                {
                    return;
                }

                // Skips the request while the window is closing, so no new task is queued after
                // HandleCloseWnd purges the queue.
                if (objDevSetModule._IsSetupWindowClosing)
                {
                    return;
                }//end if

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

                // Inverse flags: true masks that region.
                _objDeviceSetupModule._IsSetupMenuNoMask = !bIsSetMaskToMenu;
                _objDeviceSetupModule._IsSetupContentNoMask = !bIsSetMaskToContent;

                // Exceptions from the overlay are caught inside the UI-thread delegate, so Invoke
                // does not rethrow them here.
                Dispatcher.Invoke(delegate ()
                {
                    try
                    {
                        _objOperateSyncMaskView.SetWaitAWhileMask();
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException, true);
                    }//end try catch
                });

                // Auto-removal only for delays over 1000 ms; otherwise the caller must remove the
                // mask.
                if (nRemoveTime > 1000)
                {
                    DoRemoveWaitAWhileMask(false, 0, nRemoveTime);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }//end try catch

            // Always 0.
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

                DeviceSetupModule objDevSetModule = DeviceSetupModule.GetDeviceSetupModule();
                if (objDevSetModule == null)
                {
                    return;
                }

                // No new mask is shown once closing has started.
                if (objDevSetModule._IsSetupWindowClosing)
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
        /// Handles the save buttons
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void HandleSaveConfigs(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceSetupModule objCurModule = DeviceSetupModule.GetDeviceSetupModule();
                // Also ignores Save while the window is closing.
                if (objCurModule == null || objCurModule._IsSetupWindowClosing)
                {
                    return;
                }//end if

                // The camera pane switches on _SelectPage, not _NVRSelectPage; unknown pages do
                // nothing.
                switch (objCurModule._SelectPage)
                {
                    case DeviceSetupMenu.BasicSetting:
                        // Qualified because the NVR namespace has a BasicSettings name too.
                        IPCSetupViews.BasicSettings.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.DetectorSetting:
                        DetectSettingsView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.NetworkSetting:
                        NetworkSettingsView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.PTZSetting:
                        PTZSettingsView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.RecordSetting:
                        RecordSettingsView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.SystemSetting:
                        SystemSettingsView.HandleSaveConfigs();
                        break;
                    case DeviceSetupMenu.VideoSetting:
                        VideoSettingsView.HandleSaveConfigs();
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
                // Purges queued mask removals on close; combined with the _IsSetupWindowClosing
                // checks, no new removal is queued afterwards.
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
    }//end class IPCSetupContentView
}

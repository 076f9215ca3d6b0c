/*
 * Shows a device account dialog in one of two panels, correcting the connection account or
 * creating a device account, chosen by the modify type. Both panels get this window by reference
 * and queue their work on a shared task queue. While that work runs, a wait mask covers them:
 * CreateMask puts it up and ReleaseMask takes it down. On load the window slides in and plays an
 * alarm sound. A background loop closes it with empty credentials after two minutes unless it
 * closed earlier, and callers read credentials and result flags from the public fields.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Others;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.Views.DeviceRelatedSet.DevAccount;
using EvraVia.Views.DIYViews;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace EvraVia.Views.DeviceRelatedSet
{
    /// <summary>
    /// ModifyAccountView.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyAccountView : IVYSimpleWindow
    {
        /// <summary>
        /// These result fields are read by the caller once the window is gone. User and password
        /// are set only by HandleCloseView, and they are empty after a timeout or a failed load.
        /// </summary>
        public bool _bHasTestLoginSuccess;
        public string _sDeviceUser;
        public string _sDevicePassword;
        /// <summary>
        /// Set by HandleCloseView and by the Closing handler on the UI thread. The auto-close loop
        /// polls it from a worker thread to know when to stop.
        /// </summary>
        bool _bIsWndExit = false;
        Window _objParentWnd;
        ModifyAccountView _objModifyAccountView;
        ThreadQueueCommonLazyInstance _objModifyAccountRelatedTask;
        /// <summary>
        /// Mask laid over the panels while a task runs.
        /// </summary>
        OperateSyncMaskView _objOperateSyncMaskView;
        public ModifyAccountView(string sDevUniqueKey, DevBaseInfos objDevBaseInfo = null, AccountModifyType nAccountModifyType = AccountModifyType.HandleDeviceWarnInfo, Window objSetParentWnd = null)
        {
            _objOperateSyncMaskView = new OperateSyncMaskView();
            try
            {
                InitializeComponent();
                // Kept in a field because the panels take the window by ref, and this cannot be
                // passed by ref.
                _objModifyAccountView = this;
                _objParentWnd = objSetParentWnd;
                DialogHelperEx.SetWndPopupStyle(this, false, false, true, objSetParentWnd, true);
                InitView(sDevUniqueKey, objDevBaseInfo, nAccountModifyType);
                SetAutoClose();       
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /*UI stuffs --------------*/
        private int InitView(string sDevUniqueKey, DevBaseInfos objDevBaseInfo, AccountModifyType nAccountModifyType)
        {
            try
            {
                // The mask is placed once, in the first cell of the status grid, and is reused by
                // every CreateMask and ReleaseMask call.
                if(_objOperateSyncMaskView != null)
                {
                    OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);
                    Grid.SetRow(_objOperateSyncMaskView, 0);
                    Grid.SetColumn(_objOperateSyncMaskView, 0);
                }        
                // Only these two types set up a panel; any other type leaves both panels
                // uninitialised. The create case hides the modify panel but does not change the
                // create panel's visibility here.
                if(nAccountModifyType == AccountModifyType.HandleDeviceWarnInfo)
                {           
                    DialogHelper.RefreshUIVisibility(ModifyConnAccountGrid, true, false, 0.4);
                    ModifyConnAccountGrid.InitView(sDevUniqueKey, ref objDevBaseInfo, ref _objModifyAccountView, ref _objParentWnd); 
                }
                else if(nAccountModifyType == AccountModifyType.HandleDeviceCreateAccount)
                {
                    DialogHelper.RefreshUIVisibility(ModifyConnAccountGrid, false, false, 0.4);
                    CreateDevAccountGrid.InitView(sDevUniqueKey, ref objDevBaseInfo, ref _objModifyAccountView);           
                }          
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            // Always returns 0; failures are only logged.
            return 0;
        }

        private void SetAutoClose()
        {
            try
            {
                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevSetupDebugLog, "Popup Wnd Open");
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // 120 * 1000 ms gives a two-minute deadline, checked every 5 s. A timeout
                        // therefore closes the window between 120 and about 125 s after opening,
                        // and a manual close ends the loop within 5 s.
                        var objOperateExitTime = DateTime.Now.AddMilliseconds(120 * 1000);
                        while (objOperateExitTime.CompareTo(DateTime.Now) > 0 && !_bIsWndExit)
                        {
                            System.Threading.Thread.Sleep(5 * 1000);
                        }
                        // Reached after a timeout or a manual close; only a timeout closes here and
                        // stores empty user and password, so a timed-out dialog reports no credentials.
                        if (!_bIsWndExit)
                        {
                            HandleCloseView("", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender that is not this dialog type closes the window at once with empty
                // credentials.
                ModifyAccountView ModifyAccountViewer = sender as ModifyAccountView; 
                if (ModifyAccountViewer == null)
                {
                    HandleCloseView("", "");
                    return;
                }
                // Window.GetWindow returns this window itself, so the Closing handler sees every
                // close path, the title bar included. Setting the flag there stops the auto-close
                // loop.
                Window.GetWindow(this).Closing += new CancelEventHandler(HandleClosedWnd);
                // Forces a layout pass so ActualWidth and ActualHeight hold real sizes before they
                // are used for placement.
                ModifyAccountViewer.UpdateLayout();
                SystemHelper.PlayVMSAlarmSound(true, VMSTaskType.AccountTask);
                var screenWidth = SystemParameters.WorkArea.Right;
                var screenHeight = SystemParameters.WorkArea.Height;
                // Centres the window vertically in the work-area height. For example, with a
                // height of 1040 and a 400-high window, Top is 320.
                ModifyAccountViewer.Top = (screenHeight / 2) - (ModifyAccountViewer.ActualHeight / 2);
                // Left animates over 100 ms from the middle of the work area to the centred spot.
                // For example, with Right at 1920 and a 600-wide window, it moves from 960 to 660.
                DoubleAnimation popupAnimation = new DoubleAnimation()
                {
                    Duration = new Duration(TimeSpan.FromMilliseconds(100)),
                    From = screenWidth / 2,
                    To = (screenWidth / 2) - (ModifyAccountViewer.ActualWidth / 2)
                };
                ModifyAccountViewer.BeginAnimation(Window.LeftProperty, popupAnimation);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClosedWnd(object sender, CancelEventArgs e)
        {
            try
            {
                _bIsWndExit = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void SetTestResult(bool bHasTestLoginSuccess) 
        {
            // Stored only for the caller to read; nothing in this window reads it.
            _bHasTestLoginSuccess = bHasTestLoginSuccess;
        }

        public void HandleCloseView(string sUserInputDevUser, string sUserInputDevPwd)
        {
            try
            {
                // Credentials are stored before the exit flag is set and the window closes, so
                // they are already in place once it has closed.
                _sDeviceUser = sUserInputDevUser;
                _sDevicePassword = sUserInputDevPwd;
                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevSetupDebugLog, "Close Popup Wnd");
                _bIsWndExit = true;
                // Close must run on the UI thread, and this method is also reached from the
                // auto-close worker. Invoke blocks the caller until the close has run.
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        this.Close();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /* CheckLoginView */
        public void HandleTestDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation failures return before the mask goes up, so the panels stay usable.
                if (!ModifyConnAccountGrid.CheckCfgUI())
                {
                    return;
                }
                CreateMask();
                // The panel's test handler runs on the shared queue field, passed by ref so
                // StartTask can assign it. ReleaseMask undoes the mask and panel changes that
                // CreateMask makes.
                ThreadQueueCommonLazyInstance.StartTask(9, ModifyConnAccountGrid.HandleTestDevice, ref _objModifyAccountRelatedTask, ThreadCallBackType.CallBackFun1);   
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void ReleaseMask()
        {
            try
            {
                // Both mask methods route their changes through the dispatcher, so they can be
                // called from a worker thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    _objOperateSyncMaskView?.RemoveWaitAWhileMask(false, 0, 0);
                    DialogHelper.RefreshUIVisibility(CreateDevAccountGrid, true, true, 0.4);
                    DialogHelper.RefreshUIVisibility(ModifyConnAccountGrid, true, true, 0.4);
                }));             
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void CreateMask()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    _objOperateSyncMaskView?.SetWaitAWhileMask(0);
                    DialogHelper.RefreshUIVisibility(CreateDevAccountGrid, false, true, 0.4);
                    DialogHelper.RefreshUIVisibility(ModifyConnAccountGrid, false, true, 0.4);
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /* CreateAccountView */
        public bool GetIfCreateSuccess()
        {
            try
            {
                // Reports the create panel's success flag, or false if reading it throws.
                return CreateDevAccountGrid._bHasCreateSuccess;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }

        public void HandleCreateDeviceAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!CreateDevAccountGrid.CheckCfgUI())
                {
                    return;
                }
                CreateMask();
                // Same flow as the test button, but with the create panel's checks and handler and
                // 1 as the first argument.
                ThreadQueueCommonLazyInstance.StartTask(1, CreateDevAccountGrid.HandleCreateDeviceAccount, ref _objModifyAccountRelatedTask, ThreadCallBackType.CallBackFun1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleInputNumber(object sender, KeyEventArgs e)
        {
            try
            {
                // Key filtering is left to DialogHelper.HandleInputNumber, and its out value is
                // discarded.
                DialogHelper.HandleInputNumber(ref sender, ref e, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

/*
 * Shows and edits a device's reboot settings: a one-off reboot, and a scheduled reboot that is on
 * or off with a weekly or monthly interval. InitView stores the device and shared setup parameters
 * once. HandleSetting then branches on the shared operate type: GetConfig reads the schedule into
 * _objRebootScheduleInfos and onto the radio buttons, Reboot sends a reboot, and AutoReboot saves
 * the schedule and reads it back. GetUICfgs copies the radio buttons into that same schedule
 * object, which the save call is passed. The reboot button only sets the operate type after a
 * confirmation and hands control to SystemSettingsView.
 */
#region Using directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using EvraVia.Model;
using EvraVia.Model.Wins;

#endregion

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.SystemChildViews
{
    public partial class RebootDevice : UserControl
    {
        #region Private Fields
        
        /// <summary>
        /// Set by the first InitView call, so later calls return early and the stored parameters
        /// and UI state are not replaced.
        /// </summary>
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 定时重启信息
        /// </summary>
        private RebootScheduleInfos _objRebootScheduleInfos = null;

        #endregion

        #region Constructor
        public RebootDevice()
        {
            // Created before InitializeComponent, so GetUICfgs and the read path always have an
            // object to fill, even if loading the XAML throws and the exception goes to
            // ExceptionHelper.
            _objRebootScheduleInfos = new RebootScheduleInfos();
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        
        #region interface methods

        /// <summary>
        /// Must run before HandleSetting or the reboot button handler, because both read the two
        /// parameter fields stored here.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView) { return; }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Any operate type other than these three leaves nResult and sNotification
                // untouched, and only GetConfig clears the save flag.
                if (_objDevSetupParams._nOperateType == SetupOperateType.GetConfig) //get page cfgs
                {
                    _objDevSetupParams._bIsSaveConfigs = false;
                    HandleGetRebootScheduleInfos(ref nResult,ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.Reboot) //set cfgs
                {
                    HandleSetRebootInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.AutoReboot) //save cfgs
                {
                    HandleSaveRebootScheduleInfos(ref nResult,ref sNotification);
                    // The read-back uses its own result variables, so the caller's nResult and
                    // sNotification report only the save, and the read-back only refreshes the
                    // radio buttons from what the device now returns.
                    int nResultGet = 0;
                    string sNotifyGet = string.Empty;
                    
                    Thread.Sleep(1000);
                    HandleGetRebootScheduleInfos(ref nResultGet, ref sNotifyGet);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                // The radio buttons are read on the control's dispatcher thread, so a caller on
                // any thread gets current UI values.
                this.Dispatcher.Invoke((() =>
                {
                    // IsChecked is a nullable bool, so false gives 30 (the month button's value),
                    // while true and null both give 7; on the next line a null IsChecked counts as
                    // disabled.
                    _objRebootScheduleInfos.nIntervalRebootTime = IsPeriodAWeekBtn.IsChecked == false ? 30 : 7;
                    _objRebootScheduleInfos.bIsTimingReboot = EnableTimingReboot.IsChecked == true;
                    bIsOK = true;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }
        #endregion

        #region Private Methods
        private void InitViewUI()
        {
            try
            {
                // The periodic maintenance grid is shown only when the device's abilities report
                // the periodic reboot flag, and is hidden otherwise.
                if (_objDevParams._objDeviceInfo._objAbilities._bPeriodRebootFlag)
                {
                    DialogHelper.RefreshUIVisibility(PeriodicMaintenanceGrid, true, false, 0.4);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(PeriodicMaintenanceGrid, false, false, 0.4);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        
        #region Events
        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the user declines the confirmation, the operate type stays as it was and no
                // reboot is requested.
                if (!DialogHelperEx.PopupOperateConfirmWnd(
                        _objDevParams._sDevUniqueKey,
                        VMSTaskType.DevRebootTask,
                        LanguageDefines._objConfirmReboot.ToString()))
                { return; }

                // HandleSetting branches on this value, so it must be set before control is handed
                // to SystemSettingsView.
                _objDevSetupParams._nOperateType = SetupOperateType.Reboot;
                SystemSettingsView.HandleClickSetupBtn();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region network interface

        private int HandleGetRebootScheduleInfos(ref int nResult,ref string sNotification)
        {
            try
            {
                // The business call fills _objRebootScheduleInfos by reference, and the UI update
                // below mirrors what it wrote.
                DevSetSystemBusiness.HandleGetRebootScheduleInfos(ref nResult, ref sNotification, ref _objDevParams,ref _objRebootScheduleInfos);
                
                this.Dispatcher.Invoke((() =>
                {
                    EnableTimingReboot.IsChecked = _objRebootScheduleInfos.bIsTimingReboot;
                    DisableTimingReboot.IsChecked = !_objRebootScheduleInfos.bIsTimingReboot;
                    // Only 7 and 30 select a period button, so any other interval leaves both
                    // period buttons as they were.
                    if (_objRebootScheduleInfos.nIntervalRebootTime == 7)
                    {
                        IsPeriodAWeekBtn.IsChecked = true;
                    }
                    else if (_objRebootScheduleInfos.nIntervalRebootTime == 30)
                    {
                        IsPeriodAMonthBtn.IsChecked = true;
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        
        private int HandleSaveRebootScheduleInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetSystemBusiness.HandleSaveRebootScheduleInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRebootScheduleInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        
        private int HandleSetRebootInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetSystemBusiness.HandleSetRebootInfos(ref nResult, ref sNotification, ref _objDevParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        #endregion
    }
}

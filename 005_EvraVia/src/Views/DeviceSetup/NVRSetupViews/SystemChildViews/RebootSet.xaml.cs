/*
 * A device-settings panel for rebooting a device at once and for reading and writing its automatic
 * reboot schedule: a day choice plus hour, minute and second. InitView stores the host's
 * parameters, fills the combo boxes, and hides controls depending on the device type.
 * CheckIfCanProcess asks the user to confirm a reboot and records the operation type in the shared
 * parameters. HandleRebootSettings then acts on that type: GetConfig reads the schedule into the
 * UI, Reboot triggers a reboot, and AutoReboot writes the schedule and reads it back. Control
 * access is marshalled through Dispatcher.Invoke, so the device calls can run off the UI thread;
 * the one-second Thread.Sleep there would otherwise block the UI.
 */
using IVYAppSkin;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using Renderer.Core;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.SystemChildViews
{
    /// <summary>
    /// RebootSet.xaml 的交互逻辑
    /// </summary>
    public partial class RebootSet : UserControl
    {
        #region Private fields

        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Reboot schedule sent to the device
        /// </summary>
        private DeviceDefines.RebootScheduleInfos _objRebootScheduleInfos;
        #endregion


        #region Public Methods(Views For HomeWnd)

        public RebootSet()
        {
            // Created up front so the field is never null when it is passed by ref in
            // HandleSaveRebootScheduleInfos.
            _objRebootScheduleInfos = new DeviceDefines.RebootScheduleInfos();

            try
            {
                InitializeComponent();
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                // Keeps the host's common-params object, so the operation type set in
                // CheckIfCanProcess is the one HandleRebootSettings later reads.
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }
        #endregion


        #region Private methods

        /// <summary>
        /// The order matters: the combo boxes are filled first, then AutoRebootDetailGrid
        /// visibility is applied.
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                /////Step1:Time
                InitRebootTimeUI();

                ///////Step2:Hide content by device type
                SwitchViewContentToHide();
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        /// <summary>
        /// Set auto reboot
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetAutoReboot(ref int nResult, ref string sNotification)
        {
            DeviceDefines.NVRAutoRebootInfos delobjReboot;

            try
            {
                delobjReboot = new DeviceDefines.NVRAutoRebootInfos();
                // The pickers are read on the UI thread, while the device call below runs on the
                // calling thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    // SelectedIndex is sent rather than SelectedValue, so each list's item order
                    // must match the device's numbering. For example, the fifth hour entry sends
                    // hour 4.
                    delobjReboot.date = date.SelectedIndex;
                    delobjReboot.hour = RebootHour.SelectedIndex;
                    // Minute and second are forced to 0 for IPC devices because InitRebootTimeUI
                    // hides those pickers and never fills them. Their SelectedIndex would
                    // therefore be -1.
                    if (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_IPC)
                    {
                        delobjReboot.minute = 0;
                        delobjReboot.second = 0;
                    }
                    else
                    {
                        delobjReboot.minute = RebootMinute.SelectedIndex;
                        delobjReboot.second = RebootSecond.SelectedIndex;
                    }
                }));

                DevSetSystemBusiness.HandleSetAutoReboot
                    (ref nResult, ref sNotification, ref _objDevParams, ref delobjReboot);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }

        /// <summary>
        /// HIDE content
        /// </summary>
        private void SwitchViewContentToHide()
        {
            try
            {
                bool delbRetInDevType = false;
                bool delbRetInVAS200 = false;

                // Only the second flag decides visibility here: the grid is hidden when it is set
                // and shown otherwise.
                SystemSettingsView.HandleCheckIfIsIVYType(ref delbRetInDevType, ref delbRetInVAS200);

                if (delbRetInVAS200)
                {
                    DialogHelper.RefreshUIVisibility(AutoRebootDetailGrid, false, false, 0.4);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(AutoRebootDetailGrid, true, false, 0.4);
                }
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        /// <summary>
        /// The responsibility for controlling the ui of setup button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        /// <summary>
        /// Handle view settings
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        public int HandleRebootSettings(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._nOperateType == SetupOperateType.GetConfig)
                {
                    // Clears the shared save flag before reading, so this pass is marked as a read
                    // rather than a save.
                    _objDevSetupParams._bIsSaveConfigs = false;
                    HandleGetAutoReboot(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.Reboot)
                {
                    HandleSetRebootInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.AutoReboot)
                {
                    // After the write, the code waits one second and reads the schedule back, so
                    // the pickers show what the device actually stored.
                    HandleSetAutoReboot(ref nResult, ref sNotification);

                    // The read-back uses its own result variables, so its status cannot overwrite
                    // the nResult and sNotification from the write that are returned to the
                    // caller.
                    int delnRefreshNVRAutoRebootRet = 0;
                    string delsRefreshNVRAutoRebootNotification = string.Empty;
                    Thread.Sleep(1000);
                    HandleGetAutoReboot(ref delnRefreshNVRAutoRebootRet, ref delsRefreshNVRAutoRebootNotification);
                }
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }

        public bool CheckIfCanProcess(string sButtonName)
        {
            bool delbRet = false;

            try
            {
                if (sButtonName.Equals(RebootDevice.Name))
                {
                    // If the user declines the confirmation, the method returns false and the
                    // operation type is left as it was. Button names other than RebootDevice also
                    // return false.
                    if (!DialogHelperEx.PopupOperateConfirmWnd(_objDevParams._sDevUniqueKey, VMSTaskType.DevRebootTask, LanguageDefines._objConfirmReboot.ToString(), "", "", true))
                    {
                        return delbRet;
                    }

                    _objDevSetupParams._nOperateType = SetupOperateType.Reboot;
                    delbRet = true;
                }
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return delbRet;
        }
        #endregion


        /// <summary>
        /// Get the details of reboot.
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetAutoReboot(ref int nResult, ref string sNotification)
        {
            DeviceDefines.NVRAutoRebootInfos delobjReboot;

            try
            {
                delobjReboot = new DeviceDefines.NVRAutoRebootInfos();

                DevSetSystemBusiness.HandleGetAutoReboot
                    (ref nResult, ref sNotification, ref _objDevParams, ref delobjReboot);

                Dispatcher.Invoke(new Action(() =>
                {
                    // The device's values are written back as list positions, which mirrors how
                    // HandleSetAutoReboot reads them.
                    date.SelectedIndex = delobjReboot.date;
                    RebootHour.SelectedIndex = delobjReboot.hour;
                    RebootMinute.SelectedIndex = delobjReboot.minute;
                    RebootSecond.SelectedIndex = delobjReboot.second;

                    bool delbEnable = true;
                    // The enable rule is applied here directly because OnDateSelectionChanged
                    // ignores selection changes until _bIsUserControlLoaded is set. The first day
                    // entry (index 0) disables the hour, minute and second pickers.
                    if (delobjReboot.date == 0)
                    {
                        delbEnable = false;
                    }

                    RebootHour.IsEnabled = delbEnable;
                    RebootMinute.IsEnabled = delbEnable;
                    RebootSecond.IsEnabled = delbEnable;
                }));
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }

        /// <summary>
        /// Init the ui of reboot time.
        /// </summary>
        private void InitRebootTimeUI()
        {
            try
            {
                RebootHour.Dispatcher.Invoke(new Action(() =>
                {
                    // Each picker uses Key as its selected value and Value as the displayed text,
                    // and starts on its first entry.
                    RebootHour.ItemsSource = CommonDictionary._dic0To23Number;
                    RebootHour.SelectedValuePath = "Key";
                    RebootHour.DisplayMemberPath = "Value";
                    RebootHour.SelectedIndex = 0;

                    // Minute and second are offered only for non-IPC devices. For an IPC device
                    // their container is hidden and their lists stay empty.
                    if (_objDevSetupParams._nSDKDefinedDevType != SDKDefinedDevType.ALVOVIA_DEV_IPC)
                    {
                        DialogHelper.RefreshUIVisibility(RebootMinuteNSecSettings, true, false, 0.4);
                        RebootMinute.ItemsSource = CommonDictionary._dic0To59Number;
                        RebootMinute.SelectedValuePath = "Key";
                        RebootMinute.DisplayMemberPath = "Value";
                        RebootMinute.SelectedIndex = 0;
                        RebootSecond.ItemsSource = CommonDictionary._dic0To59Number;
                        RebootSecond.SelectedValuePath = "Key";
                        RebootSecond.DisplayMemberPath = "Value";
                        RebootSecond.SelectedIndex = 0;
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(RebootMinuteNSecSettings, false, false, 0.4);
                    }

                    // Setting SelectedIndex here raises OnDateSelectionChanged, which returns
                    // early while the control is not yet loaded.
                    date.ItemsSource = CommonDictionary._dicRebootSchedule;
                    date.SelectedValuePath = "Key";
                    date.DisplayMemberPath = "Value";
                    date.SelectedIndex = 0;
                }));
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        private void OnDateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Guards against selection events raised during construction and InitRebootTimeUI,
                // before InitView has supplied the shared parameters or loading has finished.
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                bool delbEnable = true;
                // Same rule as in HandleGetAutoReboot: index 0 disables the time pickers, and any
                // other day enables them.
                if (((ComboBox)sender).SelectedIndex == 0)
                {
                    delbEnable = false;
                }

                RebootHour.IsEnabled = delbEnable;
                RebootMinute.IsEnabled = delbEnable;
                RebootSecond.IsEnabled = delbEnable;
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        private int HandleSetRebootInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetSystemBusiness.HandleSetRebootInfos(ref nResult, ref sNotification, ref _objDevParams);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }

        private int HandleSaveRebootScheduleInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The schedule field is passed by ref, so the business call can change or replace
                // the stored schedule object.
                DevSetSystemBusiness.HandleSaveRebootScheduleInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRebootScheduleInfos);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }
    }
}

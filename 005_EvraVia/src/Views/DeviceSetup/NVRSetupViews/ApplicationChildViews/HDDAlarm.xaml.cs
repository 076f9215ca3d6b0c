/*
 * Keeps an NVR's HDD error, lost and full alarm settings in one NVROtherAlarmStatus object and
 * moves them between the device and the panel's checkboxes and capacity text box. InitView must
 * run first, because the other methods read the device and setup parameters it stores.
 * HandleHDDAlarmSetting is the entry point. Depending on the shared save flag, it either reads the
 * device settings into the controls, or sends the status object and then reads it back. The send
 * path sends the object as it stands, so control values reach it only through an earlier
 * GetHDDAlarmUICfgs call.
 */
namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CyvaRia.Defines;
    using CyvaRia.SDKHelper;
    using CyvaRia.SDKHelper.DeviceSetupBusiness;
    using CynoNia.Defines;
    using CynoNia.Defines.DeviceDefines;
    using CynoNia.Model.Wins;
    using CynoNia.Model.WinApi;

    /// <summary>
    /// HDDAlarm.xaml modules
    /// </summary>
    public partial class AlarmLinkage : UserControl
    {
        /// <summary>
        /// Device Monitor params
        /// </summary>
        private SetupViewDevParams _objDevParams;

        /// <summary>
        /// Device Monitor Setup params
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// HDD error/lost/full alarm settings read from and sent to the device
        /// </summary>
        private NVROtherAlarmStatus _objHDDAlarmStatus;

        /// <summary>
        /// constructor
        /// </summary>
        public AlarmLinkage()
        {
            // Created before the try so the status object exists even when InitializeComponent
            // throws.
            _objHDDAlarmStatus = new NVROtherAlarmStatus();
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #region Actions

        /// <summary>
        /// Init Views
        /// </summary>
        /// <param name="objDevParams">Device Monitor params</param>
        /// <param name="objSetupViewCommonParams"> Device Monitor Setup params</param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Later get and set calls pass _objDevParams by ref to the business layer, and
                // HandleHDDAlarmSetting reads _bIsSaveConfigs from the setup object, so this must
                // run before either of them.
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Get HDD Alarm UI Configs
        /// </summary>
        public bool GetHDDAlarmUICfgs()
        {
            // Stays false unless the whole copy, including the capacity conversion, completes.
            bool bIsSFGetted = false;
            try
            {
                // The delegate runs synchronously on the UI thread, so the checkboxes can be read
                // from a worker thread. An exception inside the delegate is rethrown by Invoke and
                // lands in the catch below.
                HDDLostAlarm.Dispatcher.Invoke(new Action(() =>
                {
                    // All three alarms are switched on whatever the controls show; the checkboxes
                    // only choose the linkage actions.
                    _objHDDAlarmStatus.objHDDLost.enable = _objHDDAlarmStatus.objHDDFull.enable = _objHDDAlarmStatus.objHDDError.enable = 1;
                    // Bit 0 carries the buzzer checkbox and bit 8 the screen checkbox, the same
                    // positions HandleGetHDDAlarmSetting decodes. A checkbox in the null state
                    // counts as false.
                    _objHDDAlarmStatus.objHDDError.linkage = NumberHelper.SetBitValue(_objHDDAlarmStatus.objHDDError.linkage, 0, HDDErrorBuzzerAlarmChk.IsChecked.GetValueOrDefault());
                    _objHDDAlarmStatus.objHDDError.linkage = NumberHelper.SetBitValue(_objHDDAlarmStatus.objHDDError.linkage, 8, HDDErrorScreenAlarmChk.IsChecked.GetValueOrDefault());
                    
                    _objHDDAlarmStatus.objHDDLost.linkage = NumberHelper.SetBitValue(_objHDDAlarmStatus.objHDDLost.linkage, 0, HDDLostBuzzerAlarmChk.IsChecked.GetValueOrDefault());
                    _objHDDAlarmStatus.objHDDLost.linkage = NumberHelper.SetBitValue(_objHDDAlarmStatus.objHDDLost.linkage, 8, HDDLostScreenAlarmChk.IsChecked.GetValueOrDefault());
                    
                    _objHDDAlarmStatus.objHDDFull.linkage = NumberHelper.SetBitValue(_objHDDAlarmStatus.objHDDFull.linkage, 0, HDDFullBuzzerAlarmChk.IsChecked.GetValueOrDefault());
                    // Only the full-disk alarm has an email option, and it is kept in bit 1.
                    _objHDDAlarmStatus.objHDDFull.linkage = NumberHelper.SetBitValue(_objHDDAlarmStatus.objHDDFull.linkage, 1, HDDFullEmailChk.IsChecked.GetValueOrDefault());
                    _objHDDAlarmStatus.objHDDFull.linkage = NumberHelper.SetBitValue(_objHDDAlarmStatus.objHDDFull.linkage, 8, HDDFullScreenAlarmChk.IsChecked.GetValueOrDefault());
                    // Empty or non-numeric text makes Convert.ToInt32 throw, so the method returns
                    // false and capacity keeps its previous value.
                    _objHDDAlarmStatus.objHDDFull.capacity = Convert.ToInt32(HDDFullLimitText.Text);

                }));
               
                bIsSFGetted = true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return bIsSFGetted;
        }

        #region Private Method
        /// <summary>
        /// Handle Get HDD Alarm Setting
        /// </summary>
        /// <param name="nResult">result got from excute</param>
        /// <param name="sNotification">Return String Notification </param>
        private void HandleGetHDDAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The business call gets the status object by ref, and the controls below are then
                // filled from it. The result code and message go back to the caller unchanged.
                DevSetDetectionBusiness.HandleGetOtherAlarm(255, DeviceSetupMenu.NVRHDDAlarm, ref nResult, ref sNotification, ref _objDevParams, ref _objHDDAlarmStatus);
                
                // Decodes the linkage masks. For example, linkage 0x0101 gives (0x0101 >> 8) & 1 =
                // 1 and 0x0101 & 1 = 1, so the screen and buzzer boxes are checked; (0x0101 >> 1)
                // & 1 = 0, so full-disk email stays unchecked.
                HDDLostAlarm.Dispatcher.Invoke(new Action(() =>
                {
                    HDDErrorScreenAlarmChk.IsChecked = ((_objHDDAlarmStatus.objHDDError.linkage >> 8) & 0x01) == 1;
                    HDDErrorBuzzerAlarmChk.IsChecked = (_objHDDAlarmStatus.objHDDError.linkage & 0x01) == 1;

                    HDDLostScreenAlarmChk.IsChecked = ((_objHDDAlarmStatus.objHDDLost.linkage >> 8) & 0x01) == 1;
                    HDDLostBuzzerAlarmChk.IsChecked = (_objHDDAlarmStatus.objHDDLost.linkage & 0x01) == 1;

                    HDDFullScreenAlarmChk.IsChecked = ((_objHDDAlarmStatus.objHDDFull.linkage >> 8) & 0x01) == 1;
                    HDDFullBuzzerAlarmChk.IsChecked = (_objHDDAlarmStatus.objHDDFull.linkage & 0x01) == 1;
                    HDDFullEmailChk.IsChecked = ((_objHDDAlarmStatus.objHDDFull.linkage >> 1) & 0x01) == 1;
                    // Capacity is shown as a plain decimal integer, the form GetHDDAlarmUICfgs
                    // parses back.
                    HDDFullLimitText.Text = _objHDDAlarmStatus.objHDDFull.capacity.ToString();
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle Set HDD Alarm Setting
        /// </summary>
        /// <param name="nResult">result got from excute</param>
        /// <param name="sNotification">Return String Notification </param>
        private void HandleSetHDDAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends the status object as it currently is; no control values are read here.
                DevSetDetectionBusiness.HandleSetOtherAlarm(DeviceSetupMenu.NVRHDDAlarm, ref nResult, ref sNotification, ref _objDevParams, ref _objHDDAlarmStatus);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        /// <summary>
        /// Handle HDD Alarm Setting
        /// </summary>
        /// <param name="nResult"> result got from excute</param>
        /// <param name="sNotification"> detail string to notice</param>
        public void HandleHDDAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // When the save flag is false this is a refresh: only the device read runs, and
                // its result is reported.
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetHDDAlarmSetting(ref nResult, ref sNotification);
                }
                else
                {
                    HandleSetHDDAlarmSetting(ref nResult, ref sNotification);
                    // The follow-up read uses its own result and message, so nResult and
                    // sNotification still report the set operation.
                    int nTempResult = 0;
                    string sTempNotification = string.Empty;
                    // Blocks the calling thread for one second between the set and the re-read
                    // that refreshes the controls.
                    Thread.Sleep(1000);
                    HandleGetHDDAlarmSetting(ref nTempResult, ref sTempNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Handle Input Number
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleInputNumber(object sender, KeyEventArgs e)
        {
            try
            {
                // Keystrokes are ignored until InitView has supplied the setup object and its
                // loaded flag is set.
                if (_objDevSetupParams == null || !_objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                // The helper decides whether the key is a digit and yields it; any other key ends
                // handling here.
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nInputNumber))
                {
                    return;
                }

                if (!(sender is TextBox objTextBox))
                {
                    return;
                }

                // Passed by ref as the limit argument of HandleAppendNumber, together with the
                // text box, the key event and the digit.
                int mostBytes = 30;
                DialogHelper.HandleAppendNumber(ref objTextBox, ref e, ref nInputNumber, ref mostBytes);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

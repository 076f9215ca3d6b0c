/*
 * Shows and edits five NVR alarm toggles: HDD lost, HDD full, HDD error, video lost and network
 * error, all backed by one NVROtherAlarmStatus. InitView keeps the shared parameter objects.
 * HandleOtherAlarmSetting either reads the device values into that object and the checkboxes, or
 * sends the object and reads it back after a one-second pause. GetOtherAlarmUICfgs copies the
 * checkboxes into the object, and a write sends whatever was last copied there.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    /// <summary>
    /// OtherAlarm.xaml 的交互逻辑
    /// </summary>
    public partial class OtherAlarm : UserControl
    {
        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// HDD and video-lost alarm settings read from and sent to the device
        /// </summary>
        NVROtherAlarmStatus _objAlarmStatus;

        public OtherAlarm()
        {
            // Created before the try block so the status object exists even if InitializeComponent
            // throws.
            _objAlarmStatus = new NVROtherAlarmStatus();
            try
            {
                InitializeComponent();
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Must run before HandleOtherAlarmSetting, which dereferences _objDevSetupParams without a
        /// null check.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public bool GetOtherAlarmUICfgs()
        {
            bool bIsGetSucc = false;

            try
            {
                // Read UI
                HDDLostAlarm.Dispatcher.Invoke(() =>
                {
                    // GetValueOrDefault turns an unchecked or indeterminate box into 0 and a
                    // checked one into 1.
                    _objAlarmStatus.objHDDLost.enable = HDDLostAlarm.IsChecked.GetValueOrDefault() ? 1 : 0;
                    _objAlarmStatus.objHDDFull.enable = HDDFullAlarm.IsChecked.GetValueOrDefault() ? 1 : 0;
                    _objAlarmStatus.objHDDError.enable = HDDErrorAlarm.IsChecked.GetValueOrDefault() ? 1 : 0;
                    _objAlarmStatus.objVideoLost.enable = VideoLostAlarm.IsChecked.GetValueOrDefault() ? 1 : 0;
                    _objAlarmStatus.objNetError.enable = NetworkError.IsChecked.GetValueOrDefault() ? 1 : 0;
                });

                // True only when the Dispatcher call returned without an exception.
                bIsGetSucc = true;
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }

            return bIsGetSucc;
        }

        /// <summary>
        /// Set parameter
        /// </summary>
        /// <returns></returns>
        void HandleSetOtherAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetDetectionBusiness.HandleSetOtherAlarm(DeviceSetupMenu.NVROtherAlarm, ref nResult, ref sNotification, ref _objDevParams, ref _objAlarmStatus);
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
        /// <summary>
        /// Get parameter
        /// </summary>
        /// <returns></returns>
        void HandleGetOtherAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetDetectionBusiness.HandleGetOtherAlarm(255, DeviceSetupMenu.NVROtherAlarm, ref nResult, ref sNotification, ref _objDevParams, ref _objAlarmStatus);

                this.Dispatcher.Invoke(() =>
                {
                    // A box is checked only when enable is exactly 1; a value such as 2 shows
                    // unchecked.
                    HDDLostAlarm.IsChecked = _objAlarmStatus.objHDDLost.enable == 1;
                    HDDFullAlarm.IsChecked = _objAlarmStatus.objHDDFull.enable == 1;
                    HDDErrorAlarm.IsChecked = _objAlarmStatus.objHDDError.enable == 1;
                    VideoLostAlarm.IsChecked = _objAlarmStatus.objVideoLost.enable == 1;
                    NetworkError.IsChecked = _objAlarmStatus.objNetError.enable == 1;
                });
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public void HandleOtherAlarmSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs == false)
                {
                    // Read
                    HandleGetOtherAlarmSetting(ref nResult, ref sNotification);
                }
                else
                {
                    // Write
                    HandleSetOtherAlarmSetting(ref nResult, ref sNotification);

                    // Read
                    int nResultTmp = 0;
                    string sNotificationTmp = string.Empty;                    
                    // The write's result stays in the caller's variables, and the read-back runs
                    // with its own after blocking this thread for one second.
                    Thread.Sleep(1000);

                    HandleGetOtherAlarmSetting(ref nResultTmp, ref sNotificationTmp);
                }
            }
            catch (System.Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
    }
}

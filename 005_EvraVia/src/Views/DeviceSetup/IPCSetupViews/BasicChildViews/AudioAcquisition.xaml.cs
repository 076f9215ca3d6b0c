/*
 * Reads and writes a device's audio acquisition on/off state through DevSetBasicBusiness, with a
 * checkbox as the editor. InitView stores the device and common setup parameters once.
 * HandleSetting then picks a path based on _bIsSaveConfigs. When saving, it sends the flag and,
 * after a one-second pause, reads it back. Otherwise it only reads the device state into the
 * checkbox. The flag field is shared by both paths: GetUICfgs or the last read decides what a save
 * sends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using CynoNia.Model.Wins;
using CynoNia.Defines;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using EvraVia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.BasicChildViews
{
    /// <summary>
    /// AudioAcquisition.xaml 的交互逻辑
    /// </summary>
    public partial class AudioAcquisition : UserControl
    {
        /// <summary>
        /// Set on the first InitView call, so any later call keeps the parameters from that first
        /// call.
        /// </summary>
        bool _bIsInitedView;
        /// <summary>
        /// GetUICfgs fills this from the checkbox, the set call sends it, and the get call
        /// overwrites it by ref with the device's value.
        /// </summary>
        bool _bIsAudioAcquisitionEnable;
        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;

        #region CTOR_UI

        public AudioAcquisition()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exp)
            {
                // Constructor exceptions go to ExceptionHelper.ExceptionParser instead of
                // propagating out of the control.
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }
        #endregion

        #region Public Methods -- Init Views                            

        public void InitView(in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }
        #endregion

        #region SET/GET

        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // This flag alone decides between writing the checkbox state and only refreshing
                // the checkbox from the device.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetAudioAcquisitionState(ref nResult, ref sNotification);

                    // Separate result holders keep the set outcome in nResult and sNotification
                    // for the caller; the re-read only refreshes the checkbox and the flag field.
                    int nTempResult = 0; string sTemp = string.Empty;
                    System.Threading.Thread.Sleep(1000);
                    HandleGetAudioAcquisitionState(ref nTempResult, ref sTemp);
                }
                else
                {
                    HandleGetAudioAcquisitionState(ref nResult, ref sNotification);
                }

            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                // Invoke runs the lambda synchronously on the UI thread, so the method can be
                // called from a worker thread. bIsOK stays false if the call throws.
                this.Dispatcher.Invoke(() =>
                {
                    // A null (indeterminate) IsChecked counts as false.
                    _bIsAudioAcquisitionEnable =
                        IsEnableAudioAcquisitionStatus.IsChecked.GetValueOrDefault();

                    bIsOK = true;
                });
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bIsOK;
        }
        #endregion

        #region Private Set/Get

        int HandleGetAudioAcquisitionState(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetBasicBusiness.HandleGetAudioAcquisitionState(ref nResult,
                    ref sNotification, ref _objDevParams, ref _bIsAudioAcquisitionEnable);

                // On a nonzero result the checkbox keeps its current state.
                if (nResult != 0)
                {
                    return nResult;
                }

                this.Dispatcher.Invoke(() =>
                {
                    IsEnableAudioAcquisitionStatus.IsChecked = _bIsAudioAcquisitionEnable;
                });
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return nResult;
        }
        void HandleSetAudioAcquisitionState(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetBasicBusiness.HandleSetAudioAcquisitionState(ref nResult,
                    ref sNotification, ref _objDevParams, ref _bIsAudioAcquisitionEnable);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        /// <summary>
        /// Shows the audio-acquisition-off notice in a confirm window. A false return puts the
        /// checkbox back to checked, undoing the switch-off.
        /// </summary>
        void HandleCloseAudioAcquisition(object sender, RoutedEventArgs e)
        {
            try
            {
                string sTemp = string.Empty;
                bool bIsPopup =
                    DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.DefaultTask,
                        LanguageDefines._objAudioAcquisitionOffNotice.ToString(),
                        sTemp, sTemp, false);
                if (!bIsPopup)
                {
                    IsEnableAudioAcquisitionStatus.IsChecked = true;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }
        }

        #endregion
    }
}

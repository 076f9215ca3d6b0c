/*
 * Edits a device's display name through a text box. InitView stores the device and common setup
 * parameters once. GetUICfgs reads the text on the UI thread, replaces spaces with underscores and
 * validates the result, keeping it as the pending name only if it passes. HandleSetting then
 * depends on _bIsSaveConfigs. When it is clear, the name is read from the device info into the
 * text box. When it is set, the pending name is sent through
 * SetupWindowHelperEx.HandleSetDevShowName and read back after one second.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CyvaRia.Defines;

using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.BasicChildViews
{
    /// <summary>
    /// CameraName.xaml 的交互逻辑
    /// </summary>
    public partial class CameraName : UserControl
    {
        /// <summary>
        /// Returned by HandleGetCameraName when the device parameters, unique key or device info
        /// are missing; nResult is left unchanged in that case.
        /// </summary>
        const int ERR_PARAMS_INVALID = 267386882;

        bool _bIsInitedView;
        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Holds a name only after a passing GetUICfgs call, and HandleSetCameraName sends exactly
        /// this value.
        /// </summary>
        string _sDevNameAboutToSet = string.Empty;

        #region CTOR_UI

        public CameraName()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exp)
            {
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
                // Without a save request, the text box is only refreshed from the device.
                if (!_objDevSetupParams._bIsSaveConfigs)
                {                    
                    HandleGetCameraName(ref nResult, ref sNotification);
                }
                else
                {
                    HandleSetCameraName(ref nResult, ref sNotification);

                    // The follow-up read uses throwaway result holders, so the caller sees the set
                    // call's result and notification.
                    int nTempResult = 0; string sTemp = string.Empty;
                    System.Threading.Thread.Sleep(1000);
                    HandleGetCameraName(ref nTempResult, ref sTemp);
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

            // Cleared first, so a failed check or an exception leaves no name from an earlier
            // call.
            _sDevNameAboutToSet = string.Empty;

            try
            {
                string sSetDeviceName = string.Empty;
                CameraNameText.Dispatcher.Invoke(() =>
                {
                    sSetDeviceName = CameraNameText.Text;
                    // For example "Front Door" becomes "Front_Door" before it is checked.
                    sSetDeviceName = sSetDeviceName.Replace(' ', '_');

                    if (!SetupWindowHelperEx.CheckIfNewDevNameOK(true, sSetDeviceName))
                    {
                        // Returning here leaves only the lambda, and bIsOK stays false.
                        return;
                    }

                    if (StringHelper.IsEmpty(ref sSetDeviceName))
                    {
                        return;
                    }

                    bIsOK = true;
                });

                if (!bIsOK)
                {
                    return bIsOK;
                }

                // Assigned after Invoke has finished, so the pending name changes only when both
                // checks passed.
                _sDevNameAboutToSet = sSetDeviceName;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return bIsOK;
        }
        #endregion

        #region Private Set/Get

        int HandleGetCameraName(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevParams == null)
                {
                    return ERR_PARAMS_INVALID;
                }

                string sDevUniqueKey = _objDevParams._sDevUniqueKey;
                if (StringHelper.IsEmpty(ref sDevUniqueKey) ||
                    _objDevParams._objDeviceInfo == null)
                {
                    return ERR_PARAMS_INVALID;
                }

                
                // Only a zero result leads to the text box being updated.
                nResult = CyvaRia.SDKHelper.DeviceInfoManager.GetDeviceInfos(sDevUniqueKey,
                    true, false, false);
                if (nResult == 0)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // The device info is checked again on the UI thread before its name is
                        // read into the text box.
                        if (_objDevParams._objDeviceInfo != null &&
                            _objDevParams._objDeviceInfo._objBaseInfos != null)
                        {
                            CameraNameText.Text =
                                _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Name;
                        }
                        
                    });
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return nResult;
        }

        int HandleSetCameraName(ref int nResult, ref string sNotification)
        {
            try
            {
                // The first argument is passed as 0. The result and notification come back through
                // the ref parameters.
                SetupWindowHelperEx.HandleSetDevShowName(0, _sDevNameAboutToSet, ref nResult,
                    ref sNotification, ref _objDevParams);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp, true);
            }

            return nResult;
        }

        #endregion
    }
}

/*
 * Shows one linkage URL row per alarm kind and moves those URLs between the text boxes and a
 * single shared AlarmLinkageUrls object, which both directions pass through. InitView stores the
 * device parameters once and hides the rows whose features the device does not report.
 * HandleGetAlarmLinkageInfos fills the shared object from the device business layer and copies it
 * into the boxes. GetAlarmLinkageUICfgs checks the boxes and writes them back into that object. It
 * has to run before HandleSetAlarmLinkageInfos for edits to be sent, because that method sends the
 * object and then reads the device values back into the UI.
 */
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// AlarmLinkageManager — provides linkage URL configuration UI for various alarm types
    /// </summary>
    public partial class AlarmLinkageManager : UserControl
    {
        /// <summary>
        /// Initialized
        /// </summary>
        private bool _bIsInitedView;

        /// <summary>
        /// Dev params
        /// </summary>
        private CyvaRia.Defines.SetupViewDevParams _objDevParams;

        /// <summary>
        /// Dev setup params
        /// </summary>
        private CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Alarm linkage urls
        /// </summary>
        private DeviceDefines.AlarmLinkageUrls _objAlarmLinkageUrlsForUI = new DeviceDefines.AlarmLinkageUrls();

        public AlarmLinkageManager()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exc)
            {
                // Exceptions from InitializeComponent go to ExceptionHelper and are not thrown to
                // whoever creates the control.
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Init view
        /// </summary>
        /// <param name="objDevParams">Dev params</param>
        /// <param name="objSetupViewCommonParams">Setup view common params</param>
        public void InitView(in CyvaRia.Defines.SetupViewDevParams objDevParams, ref CyvaRia.Defines.SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Only the first call takes effect; later calls keep the parameters and row
                // visibility from the first call.
                if (_bIsInitedView)
                {
                    return;
                }

                // The flag is set before the parameters are stored and the rows are set up, so if
                // either step throws, later calls still return early and do not retry.
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Init view ui
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                CynoNia.SDK.DevFlagsFromVMS objFocusDevFlagsFromVMS = null;
                CynoNia.SDK.DeviceAbilities objDeviceAbilities = null;
                // Both lookups write through ref only when _objDevParams exists; otherwise the
                // locals stay null and the check below ends the setup.
                _objDevParams?.GetDevFlagsFromVMS(ref objFocusDevFlagsFromVMS);
                _objDevParams?.GetDeviceAbilities(ref objDeviceAbilities);

                // If any of the three sources is missing, no visibility is changed and every row
                // stays as the XAML declares it.
                if (_objDevParams == null || objFocusDevFlagsFromVMS == null || objDeviceAbilities == null)
                {
                    return;
                }

                // Hide rows for features not supported by device
                // Sound row               — sound detection
                if (!objDeviceAbilities._bSoundMediaFlag)
                {
                    // Apart from the doorbell row, rows are only ever passed false here; a
                    // supported feature leaves its row as declared. The motion-detection row is
                    // never touched by this method.
                    DialogHelper.RefreshUIVisibility(SoundLinkageGrid, false, false, 0.4);
                }

                // Door bell row           — iDoorbell kit only (type 1000)
                if (objFocusDevFlagsFromVMS._nDevKitType == CynoNia.SDK.DevKitType.DoorBell)
                {
                    // The doorbell row is the only one set in both branches: true for a doorbell
                    // kit, false for every other kit type.
                    DialogHelper.RefreshUIVisibility(DoorBellLinkageGrid, true, false, 0.4);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(DoorBellLinkageGrid, false, false, 0.4);
                }

                // Human detection row     — human body alarm
                if (!objDeviceAbilities._bHumanBodyAlarmFlagInTotal)
                {
                    DialogHelper.RefreshUIVisibility(HumanBodyLinkageGrid, false, false, 0.4);
                }

                // Face detection row      — face recognition
                if (!objDeviceAbilities._bOMLFaceFlag)
                {
                    DialogHelper.RefreshUIVisibility(FaceLinkageGrid, false, false, 0.4);
                }

                // Car detection row       — car alarm
                if (!objDeviceAbilities._bCarAlarmFlag)
                {
                    DialogHelper.RefreshUIVisibility(CarLinkageGrid, false, false, 0.4);
                }

                // Pet detection row       — pet alarm
                if (!objDeviceAbilities._bPetAlarmFlag)
                {
                    DialogHelper.RefreshUIVisibility(PetLinkageGrid, false, false, 0.4);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Get alarm linkage urls from ui, and validate them
        /// </summary>
        /// <returns></returns>
        public bool GetAlarmLinkageUICfgs()
        {
            // Stays false on the first invalid URL and on any exception, so the configuration
            // should only be sent when this returns true.
            bool bIsOK = false;

            try
            {
                // bHasUrlSet builds up over all seven rows; GetLinkUrlFromUI can only set it to
                // true, never back to false.
                bool bHasUrlSet = false;
                // sLinkUrl is reused for every row; GetLinkUrlFromUI clears it first, so no value
                // carries over from one row to the next.
                string sLinkUrl = string.Empty;

                // MD (motion detection) linkage URL
                if (!GetLinkUrlFromUI(ref MDLinkageNameText, ref MDLinkageGrid, ref MDLinkageUrlText,
                    ref bHasUrlSet, ref sLinkUrl))
                {
                    // Rows are checked in a fixed order and the method stops at the first invalid
                    // URL. Fields of the rows already checked have been written to
                    // _objAlarmLinkageUrlsForUI, while later rows keep their previous values.
                    return bIsOK;
                }

                _objAlarmLinkageUrlsForUI.mdLinkUrl = sLinkUrl;

                // SD (sound detection) linkage URL
                if (!GetLinkUrlFromUI(ref SDLinkageNameText, ref SoundLinkageGrid, ref SDLinkageUrlText,
                    ref bHasUrlSet, ref sLinkUrl))
                {
                    return bIsOK;
                }

                _objAlarmLinkageUrlsForUI.sdLinkUrl = sLinkUrl;

                // Human body detection linkage URL
                if (!GetLinkUrlFromUI(ref HumanLinkageNameText, ref HumanBodyLinkageGrid, ref HumanLinkageUrlText,
                    ref bHasUrlSet, ref sLinkUrl))
                {
                    return bIsOK;
                }

                _objAlarmLinkageUrlsForUI.humanLinkUrl = sLinkUrl;

                // Door bell (iDoorbell) linkage URL
                if (!GetLinkUrlFromUI(ref BKLinkageNameText, ref DoorBellLinkageGrid, ref BKLinkageUrlText,
                    ref bHasUrlSet, ref sLinkUrl))
                {
                    return bIsOK;
                }

                _objAlarmLinkageUrlsForUI.bkLinkUrl = sLinkUrl;

                // Face detection linkage URL
                if (!GetLinkUrlFromUI(ref FaceLinkageNameText, ref FaceLinkageGrid, ref FaceLinkageUrlText,
                    ref bHasUrlSet, ref sLinkUrl))
                {
                    return bIsOK;
                }

                _objAlarmLinkageUrlsForUI.faceLinkUrl = sLinkUrl;

                // Car detection linkage URL
                if (!GetLinkUrlFromUI(ref CarLinkageNameText, ref CarLinkageGrid, ref CarLinkageUrlText,
                    ref bHasUrlSet, ref sLinkUrl))
                {
                    return bIsOK;
                }

                _objAlarmLinkageUrlsForUI.carLinkUrl = sLinkUrl;

                // Pet detection linkage URL
                if (!GetLinkUrlFromUI(ref PetLinkageNameText, ref PetLinkageGrid, ref PetLinkageUrlText,
                    ref bHasUrlSet, ref sLinkUrl))
                {
                    return bIsOK;
                }

                _objAlarmLinkageUrlsForUI.petLinkUrl = sLinkUrl;

                // alarmUrl is cleared only when every row is empty; if at least one URL is set,
                // alarmUrl keeps whatever the object already held, e.g. from the last device read.
                if (!bHasUrlSet)
                {
                    _objAlarmLinkageUrlsForUI.alarmUrl = "";
                }

                bIsOK = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// Get link url from ui
        /// </summary>
        /// <param name="objTextBlock">Text block</param>
        /// <param name="objStackPanel">Stack panel</param>
        /// <param name="objTextBox">Text box</param>
        /// <param name="bHasUrlSet">Has url set flag</param>
        /// <param name="sLinkUrl">Link url</param>
        /// <returns></returns>
        private bool GetLinkUrlFromUI(ref TextBlock objTextBlock, ref StackPanel objStackPanel, ref TextBox objTextBox,
            ref bool bHasUrlSet, ref string sLinkUrl)
        {
            // Starts as true, so a row counts as valid unless a non-empty URL fails the regex
            // check; an exception below also returns true, with sLinkUrl already cleared.
            bool bIsOK = true;

            try
            {
                // Start clear the value:
                sLinkUrl = "";

                string sUrl = string.Empty;
                // The row's label text is passed to the validator along with the URL.
                string sFunctionName = objTextBlock.Text;

                // Hidden rows and read-only boxes yield an empty URL. In one-URL mode, where the
                // sub-alarm boxes are read-only, those alarms are collected as empty strings
                // whatever text the boxes show.
                if (objStackPanel.Visibility == Visibility.Visible && !objTextBox.IsReadOnly)
                {
                    sUrl = objTextBox.Text;
                    sUrl = sUrl.Replace('\\', '/');
                }
                else
                {
                    sUrl = "";
                }

                // Check the url str
                if (!string.IsNullOrEmpty(sUrl) && !CynoNia.Model.Others.NetworkSetValidationRule.CheckAlarmLinkageURLRegex(sUrl, sFunctionName, true))
                {
                    // Empty URLs skip the regex check, so a blank row is always accepted; only a
                    // non-empty URL that fails the check stops the caller.
                    bIsOK = false;
                    return bIsOK;
                }

                sLinkUrl = sUrl;

                // A single non-empty row is enough for GetAlarmLinkageUICfgs to leave alarmUrl
                // untouched.
                if (!string.IsNullOrEmpty(sUrl))
                {
                    bHasUrlSet = true;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// Handle get alarm linkage infos
        /// </summary>
        /// <param name="nResult">Result</param>
        /// <param name="sNotification">Notification</param>
        /// <returns></returns>
        public int HandleGetAlarmLinkageInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The business call fills _objAlarmLinkageUrlsForUI from the device. A non-zero
                // nResult leaves the text boxes unchanged and is returned as it is.
                DevSetDetectionBusiness.HandleGetAlarmLinkageInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objAlarmLinkageUrlsForUI);

                if (nResult != 0)
                {
                    return nResult;
                }

                // Refresh the cfgs to UI
                MDLinkageUrlText.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke runs this block synchronously on the thread that owns the
                    // boxes, so the method can be called from a worker thread and returns only
                    // after the UI is updated.
                    MDLinkageUrlText.Text = _objAlarmLinkageUrlsForUI.mdLinkUrl;
                    SDLinkageUrlText.Text = _objAlarmLinkageUrlsForUI.sdLinkUrl;
                    HumanLinkageUrlText.Text = _objAlarmLinkageUrlsForUI.humanLinkUrl;
                    BKLinkageUrlText.Text = _objAlarmLinkageUrlsForUI.bkLinkUrl;
                    FaceLinkageUrlText.Text = _objAlarmLinkageUrlsForUI.faceLinkUrl;
                    CarLinkageUrlText.Text = _objAlarmLinkageUrlsForUI.carLinkUrl;
                    PetLinkageUrlText.Text = _objAlarmLinkageUrlsForUI.petLinkUrl;

                    // In one-url mode, sub-alarm URL fields become read-only (gray).
                    bool bOneUrl = _objAlarmLinkageUrlsForUI.isOneUrlMode == 1;
                    // The motion-detection box is left out of the one-URL handling and stays
                    // editable. The other six change together: isOneUrlMode 1 makes them read-only
                    // with no border and 0.7 opacity, and any other value makes them editable with
                    // a 1-pixel border and full opacity.
                    double dOpacity = bOneUrl ? 0.7 : 1.0;
                    Thickness standardBorderWidth = bOneUrl ? new Thickness(0.0) : new Thickness(1.0);
                    // GetLinkUrlFromUI reads read-only boxes as empty, so in this mode only the
                    // motion URL carries a value on the next save.
                    SDLinkageUrlText.IsReadOnly = bOneUrl;
                    SDLinkageUrlText.BorderThickness = standardBorderWidth;
                    HumanLinkageUrlText.IsReadOnly = bOneUrl;
                    HumanLinkageUrlText.BorderThickness = standardBorderWidth;
                    BKLinkageUrlText.IsReadOnly = bOneUrl;
                    BKLinkageUrlText.BorderThickness = standardBorderWidth;
                    FaceLinkageUrlText.IsReadOnly = bOneUrl;
                    FaceLinkageUrlText.BorderThickness = standardBorderWidth;
                    CarLinkageUrlText.IsReadOnly = bOneUrl;
                    CarLinkageUrlText.BorderThickness = standardBorderWidth;
                    PetLinkageUrlText.IsReadOnly = bOneUrl;
                    PetLinkageUrlText.BorderThickness = standardBorderWidth;
                    SDLinkageUrlText.Opacity = dOpacity;
                    HumanLinkageUrlText.Opacity = dOpacity;
                    BKLinkageUrlText.Opacity = dOpacity;
                    FaceLinkageUrlText.Opacity = dOpacity;
                    CarLinkageUrlText.Opacity = dOpacity;
                    PetLinkageUrlText.Opacity = dOpacity;
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;
        }

        /// <summary>
        /// Handle set alarm linkage infos
        /// </summary>
        /// <param name="nResult">Result</param>
        /// <param name="sNotification">Notification</param>
        /// <returns></returns>
        public int HandleSetAlarmLinkageInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends whatever _objAlarmLinkageUrlsForUI holds; if GetAlarmLinkageUICfgs was not
                // called first, that is still the last set of values read from the device.
                DevSetDetectionBusiness.HandleSetAlarmLinkageInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objAlarmLinkageUrlsForUI);

                // The read-back uses its own result variables, so the code returned is the set
                // call's result. The refresh also runs when the set failed.
                int nTempResult = 0;
                string sTempNotification = string.Empty;
                HandleGetAlarmLinkageInfos(ref nTempResult, ref sTempNotification);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;
        }
    }
}

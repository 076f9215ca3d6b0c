/*
 * A WPF user control that edits a device's PIR settings: which detection zones are on, the
 * sensitivity, and how long the light stays on after a trigger. InitView stores the device
 * parameters once and builds the UI, with a layout that depends on whether the device reports the
 * 1V1 or 1V3 ability. HandleGetPirInfos reads the settings from the device into the private fields
 * and then shows them in the controls. HandleGetPirConfigsUI copies the controls back into those
 * same fields, and HandleSetPirInfos writes the fields to the device, so a save must call
 * HandleGetPirConfigsUI first. Exceptions are passed to ExceptionHelper and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// PirAreaSelect.xaml 的交互逻辑
    /// </summary>
    public partial class PirAreaSelect : UserControl
    {
        #region Fields Region

        /// <summary>
        /// Set on the first InitView call so that later calls return at once, without storing new
        /// parameters or rebuilding the UI.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Chosen in InitViewUI from the ability flags; if neither flag is set it stays false, and
        /// the bit mapping below treats the device as three-zone.
        /// </summary>
        private bool _bIs1V1Mode;

        /// <summary>
        /// Zone bitmask. In three-zone mode bit 0 is right, bit 1 is middle and bit 2 is left; in
        /// 1V1 mode only bit 0 is used, for the middle zone. For example, left and middle checked
        /// in three-zone mode gives 4 + 2 = 6.
        /// </summary>
        private int _nPirEnableStatus;
        private int _nPirSensitivity;

        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Static, so it is shared by every instance and refilled by each InitViewUI. Keys are
        /// seconds, and the light-time combo uses entry position as its index, so the mapping code
        /// depends on enumeration following the order of the Add calls.
        /// </summary>
        public static Dictionary<int, string> _dicPirTimeForLights = new Dictionary<int, string>();
        /// <summary>
        /// 白光灯亮度
        /// </summary>
        private CynoNia.Defines.DeviceDefines.WhiteLightBrightness _objWhiteLightBrightness = null;
        #endregion

        #region Constructor Region

        public PirAreaSelect()
        {
            // Created before any device read, so the get and set paths always have an object to
            // fill or send.
            _objWhiteLightBrightness = new CynoNia.Defines.DeviceDefines.WhiteLightBrightness();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Public Methods Region

        /// <summary>
        /// Only the references are kept; the in and ref modifiers are not used to write anything
        /// back to the caller.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                { return; }

                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Private Methods Region

        private void InitViewUI()
        {
            try
            {
                // Without device info the UI is never built, so the time list stays empty and
                // _bIs1V1Mode stays false.
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null)
                { return; }

                // Invoke runs the block synchronously on the UI thread, so this method can be
                // reached from a worker thread.
                Dispatcher.Invoke(() =>
                {
                    // Clearing first matters because the dictionary is static, and Add throws on a
                    // key that is already present.
                    _dicPirTimeForLights.Clear();
                    _dicPirTimeForLights.Add(30, $"30 {LanguageDefines._sSecs}");
                    _dicPirTimeForLights.Add(60, $"1 {LanguageDefines._sMinutes}");
                    _dicPirTimeForLights.Add(180, $"3 {LanguageDefines._sMinutes}");
                    _dicPirTimeForLights.Add(300, $"5 {LanguageDefines._sMinutes}");
                    _dicPirTimeForLights.Add(600, $"10 {LanguageDefines._sMinutes}");
                    _dicPirTimeForLights.Add(900, $"15 {LanguageDefines._sMinutes}");

                    LeftShadowGrid.Opacity = 0;
                    MiddleShadowGrid.Opacity = 0;
                    RightShadowGrid.Opacity = 0;

                    PirSensitivityGrid.SwitchShowTextStyle(Views.DeviceSetup.DIYUserControls.SensitivityTextStyle.UseMinMax);

                    //这里处理l,m,r与按钮，1V1,1V3的情况不一样。
                    if (_objDevParams._objDeviceInfo._objAbilities._bPir1V1Flag)
                    {
                        // Left and right are unchecked before they are hidden, so they add no bits
                        // when HandleGetPirConfigsUI rebuilds the mask.
                        _bIs1V1Mode = true;
                        PirLeftAreaGridForClick.IsChecked = false;
                        PirRightAreaGridForClick.IsChecked = false;

                        DialogHelper.RefreshUIVisibility(PirLeftAreaGridForClick, false, false);
                        DialogHelper.RefreshUIVisibility(PirRightAreaGridForClick, false, false);
                        DialogHelper.RefreshUIVisibility(PirLight1V3Grid, false, false);
                    }
                    else if (_objDevParams._objDeviceInfo._objAbilities._bPir1V3Flag)
                    {
                        _bIs1V1Mode = false;
                        DialogHelper.RefreshUIVisibility(PirLeftAreaGridForClick, true, false);
                        DialogHelper.RefreshUIVisibility(PirRightAreaGridForClick, true, false);
                        DialogHelper.RefreshUIVisibility(PirLight1V3Grid, true, false);
                    }

                    // The sensitivity control is set to three levels whichever zone mode applies.
                    PirSensitivityGrid.Set3LevelMode();

                    PirTimeerForLight.ItemsSource = _dicPirTimeForLights;
                    // SelectedValue then yields the seconds, while the combo shows the localized
                    // text.
                    PirTimeerForLight.SelectedValuePath = "Key";
                    PirTimeerForLight.DisplayMemberPath = "Value";
                    PirTimeerForLight.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The last step that reports a nonzero code or a notice decides nResult and sNotification.
        /// If every step succeeds with no notice, the caller's original values come back unchanged.
        /// </summary>
        public int HandleSetPirInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                //红外灯使能状态
                int nTempResult = 0;
                string sTempNotification = string.Empty;

                DevSetVideoBusiness.HandleSetPIREnableStatus(ref nTempResult, ref sTempNotification, ref _objDevParams, _nPirEnableStatus);
                // A notice alone, even with a zero code, still replaces the caller's result and
                // message.
                if (nTempResult != 0 || (sTempNotification != null && sTempNotification.Length > 0))
                {
                    nResult = nTempResult;
                    sNotification = sTempNotification;
                }

                DevSetVideoBusiness.HandleSetPIRSensitivity(ref nTempResult, ref sTempNotification, ref _objDevParams, _nPirSensitivity);
                if (nTempResult != 0 || (sTempNotification != null && sTempNotification.Length > 0))
                {
                    nResult = nTempResult;
                    sNotification = sTempNotification;
                }

                //红外补光模式
                DevSetVideoBusiness.HandleSetWhiteLightBrightness(ref nTempResult, ref sTempNotification, ref _objDevParams, ref _objWhiteLightBrightness);
                if (nTempResult != 0 || (sTempNotification != null && sTempNotification.Length > 0))
                {
                    nResult = nTempResult;
                    sNotification = sTempNotification;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Fills the fields from the device with the same last-reported-issue rule as
        /// HandleSetPirInfos, then refreshes the controls on the UI thread.
        /// </summary>
        public int HandleGetPirInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                int nTempResult = 0;
                string sTempNotification = string.Empty;

                //红外灯使能状态
                DevSetVideoBusiness.HandleGetPIREnableStatus(ref nTempResult, ref sTempNotification, ref _objDevParams, out _nPirEnableStatus);
                if (nTempResult != 0 || (sTempNotification != null && sTempNotification.Length > 0))
                {
                    nResult = nTempResult;
                    sNotification = sTempNotification;
                }

                //灵敏度
                DevSetVideoBusiness.HandleGetPIRSensitivity(ref nTempResult, ref sTempNotification, ref _objDevParams, out _nPirSensitivity);
                if (nTempResult != 0 || (sTempNotification != null && sTempNotification.Length > 0))
                {
                    nResult = nTempResult;
                    sNotification = sTempNotification;
                }

                //红外补光模式
                DevSetVideoBusiness.HandleGetWhiteLightBrightness(ref nTempResult, ref sTempNotification, ref _objDevParams, ref _objWhiteLightBrightness);
                if (nTempResult != 0 || (sTempNotification != null && sTempNotification.Length > 0))
                {
                    nResult = nTempResult;
                    sNotification = sTempNotification;
                }

                // Turns the device interval into a combo index. With 180 the loop steps past 30
                // and 60 and stops at index 2. A zero or negative value gives index 0. A value not
                // in the table, such as 1200 or 45, keeps counting up to the cap of Count - 1,
                // which selects the last entry.
                int nSelectedIndex = 0;
                foreach (KeyValuePair<int, string> item in _dicPirTimeForLights)
                {
                    if (_objWhiteLightBrightness.lightinterval <= 0
                        || _objWhiteLightBrightness.lightinterval == item.Key)
                    {
                        break;
                    }
                    else
                    {
                        if (nSelectedIndex < _dicPirTimeForLights.Count - 1)
                        { nSelectedIndex++; }
                    }
                }

                Dispatcher.Invoke(()=>
                {
                    //红外灯使能状态
                    if (!_bIs1V1Mode && (_nPirEnableStatus & 1) == 1)
                    { PirRightAreaGridForClick.IsChecked = true; }
                    else
                    { PirRightAreaGridForClick.IsChecked = false; }

                    // The middle zone sits in bit 0 in 1V1 mode and in bit 1 otherwise. For
                    // example, a three-zone status of 5 (binary 101) checks right and left and
                    // leaves middle off.
                    PirMiddleAreaGrid.IsChecked = (_bIs1V1Mode ? (_nPirEnableStatus & 1) == 1 : (_nPirEnableStatus >> 1 & 1) == 1);

                    if (!_bIs1V1Mode && (_nPirEnableStatus >> 2 & 1) == 1)
                    { PirLeftAreaGridForClick.IsChecked = true; }
                    else
                    { PirLeftAreaGridForClick.IsChecked = false; }

                    //灵敏度
                    int nSensitivityLevel = 0;
                    // Converts the device's raw sensitivity value into the level the control
                    // displays.
                    SetupWindowHelper.TranslatePirSensitivityToUI(_nPirSensitivity, ref nSensitivityLevel);
                    PirSensitivityGrid.SetSensitivity(true, nSensitivityLevel);

                    //红外补光模式
                    PirTimeerForLight.SelectedIndex = nSelectedIndex;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Puts a highlighted button above its siblings with ZIndex 99 and returns it to 0
        /// otherwise; a null button is ignored.
        /// </summary>
        private void SetShadowGridZindex(ToggleButton objClickedBtn, bool bIsHighLightShow)
        {
            try
            {
                if (objClickedBtn == null)
                { return; }

                if (!bIsHighLightShow)
                { Panel.SetZIndex(objClickedBtn, 0); }
                else
                { Panel.SetZIndex(objClickedBtn, 99); }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Reads the controls without a dispatcher, so it has to run on the UI thread; if WPF
        /// throws because of the wrong thread, the exception is caught and the method returns
        /// false. It changes only the fields and never contacts the device.
        /// </summary>
        public bool HandleGetPirConfigsUI()
        {
            bool bResult = false;

            try
            {
                //红外使能状态
                int nPirEnableStatus = 0;

                // The right zone exists only in three-zone mode.
                if (!_bIs1V1Mode)
                {
                    if (PirRightAreaGridForClick.IsChecked ?? false)
                    { nPirEnableStatus += 1; }
                }

                if (_bIs1V1Mode)
                {
                    if (PirMiddleAreaGrid.IsChecked ?? false)
                    { nPirEnableStatus += 1; }
                }
                else
                {
                    if (PirMiddleAreaGrid.IsChecked ?? false)
                    { nPirEnableStatus += (1 << 1); }
                }

                if (!_bIs1V1Mode)
                {
                    if (PirLeftAreaGridForClick.IsChecked ?? false)
                    { nPirEnableStatus += (1 << 2); }
                }

                // The whole mask is replaced, so zones left unchecked are cleared rather than kept
                // from the device's last value.
                _nPirEnableStatus = nPirEnableStatus;

                //灵敏度
                int nPirSensitivityLevel = PirSensitivityGrid.GetSensitivity();
                SetupWindowHelper.TranslateUISensitivityToPir(nPirSensitivityLevel, ref _nPirSensitivity);

                //红外补光模式
                int nSelectedIndex = PirTimeerForLight.SelectedIndex;
                // Walks the dictionary, counting the index down to zero; index 3 selects 300
                // seconds. If SelectedIndex is -1 or the list is empty, no entry matches and
                // lightinterval keeps its previous value.
                foreach (KeyValuePair<int, string> item in _dicPirTimeForLights)
                {
                    if (nSelectedIndex == 0)
                    {
                        _objWhiteLightBrightness.lightinterval = item.Key;
                        break;
                    }
                    else
                    { nSelectedIndex--; }
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bResult;
        }
        #endregion

        #region Event Handles
        #endregion

    }
}

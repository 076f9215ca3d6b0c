/*
 * Code-behind for a device video setup page that shows and edits picture color (hue, brightness,
 * contrast, saturation, sharpness), flip/mirror and power-frequency mode. InitView must run first:
 * it stores the device and shared setup parameters and hides rows the device or SDK type does not
 * support. Control handlers write the new choice into the shared _objVideoColorParam and pass a
 * DeviceSetupMenu value to VideoSettingsView.DoTaskManagePatcher. HandleSetting takes those same
 * menu values and sends _objVideoColorParam to the device through DevSetVideoBusiness, or reads
 * device values back into it and then into the controls on the UI thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.DeviceSetup;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews;

/// <summary>
/// Interaction logic for ColorAdjust.xaml
/// </summary>
public partial class ColorAdjust
{
    #region 变量控件

    /// <summary>
    /// Makes InitView a one-shot; later calls keep the first device and parameters.
    /// </summary>
    private bool _bIsInitedView;

    /// <summary>
    /// Passed by ref to every DevSetVideoBusiness get/set call, so those calls act on this device.
    /// </summary>
    private SetupViewDevParams _objDevParams;

    /// <summary>
    /// Handlers return early while this is null, so controls do nothing before InitView. Every
    /// write branch of HandleSetting sets its _bIsSaveConfigs flag, and while that flag is true the
    /// ColorAdjustment read branch is skipped; nothing in this class clears it.
    /// </summary>
    private SetupViewCommonParams _objDevSetupParams;

    /// <summary>
    /// True only when the SDK type is not NVR; gates both the color read and the color write, while
    /// flip/mirror and power mode are handled regardless.
    /// </summary>
    private bool _bHasColorAdjustAbility;
    /// <summary>
    /// 视频颜色参数
    /// </summary>
    private VideoColorParam _objVideoColorParam;

    #endregion

    #region ..ctor

    public ColorAdjust()
    {
        // Created before InitializeComponent so the working values exist before any control event
        // or device read; the get/set calls receive it by ref.
        _objVideoColorParam = new VideoColorParam();
        try
        {
            InitializeComponent();
        }
        catch (Exception ex)
        {
            // Constructor, init and handler failures are all routed to ExceptionHelper instead of
            // propagating to the caller or the UI.
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    #endregion

    #region 初始化函数

    public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
    {
        try
        {
            if (_bIsInitedView) return;
            _bIsInitedView = true;
            // The common setup params are reference-typed (they are compared with null), so this
            // field and the caller share the same object and its flags.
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

    #region 处理业务函数

    /// <summary>
    /// nResult and sNotification return the device call's outcome to the caller; a menu value not
    /// listed here leaves both untouched.
    /// </summary>
    public void HandleSetting(DeviceSetupMenu nSetupMenuName, ref int nResult, ref string sNotification)
    {
        try
        {
            switch (nSetupMenuName)
            {
                case DeviceSetupMenu.ColorAdjustment:
                {
                    // A read-only refresh is skipped once any save has happened in this setup
                    // session.
                    if (!_objDevSetupParams._bIsSaveConfigs)
                        HandleGetColorAdjustmentInfos(ref nResult, ref sNotification);
                    break;
                }

                case DeviceSetupMenu.ColorAdjustmentEx:
                {
                    _objDevSetupParams._bIsSaveConfigs = true;
                    // The write sends only the attribute named by _nColorAdjustType, which the
                    // slider and default handlers set just before requesting this menu.
                    HandleSetColorAdjustmentInfos(ref nResult, ref sNotification);
                    var nColorResult = 0;
                    var sColorNotification = string.Empty;
                    // 大概设置下之后，获取下准确的设置结果再显示
                    System.Threading.Thread.Sleep(1000);
                    // The read-back uses its own result variables, so the caller still sees the
                    // write's nResult and sNotification, and a failed read-back is not reported.
                    HandleGetColorAdjustmentInfos(ref nColorResult, ref sColorNotification);
                }
                    break;

                case DeviceSetupMenu.MirrorFlip:
                    _objDevSetupParams._bIsSaveConfigs = true;
                    // Flip and mirror are sent together from bIsFlip and bIsMirror, whichever of
                    // the two changed.
                    HandleSetFlipMirrorInfos(ref nResult, ref sNotification);
                    break;

                case DeviceSetupMenu.PowerMode:
                    _objDevSetupParams._bIsSaveConfigs = true;
                    // Sends nPowerMode, set to 0 to 3 by the radio-button handlers.
                    HandleSetPowerModeInfos(ref nResult, ref sNotification);
                    break;
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// Reads no configuration: it returns true once an empty delegate has run on the UI thread, and
    /// false if Dispatcher.Invoke throws.
    /// </summary>
    public bool GetUICfgs()
    {
        var bIsOK = false;
        try
        {
            Dispatcher.Invoke(() => { bIsOK = true; });
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        return bIsOK;
    }


    private void InitViewUI()
    {
        try
        {
            // Flip and mirror rows are shown or hidden from the device's ability flags, one row
            // per flag.
            ref readonly var objDevCaps = ref _objDevParams._objDeviceInfo._objAbilities;
            if (objDevCaps._bFlipFlag)
                DialogHelper.RefreshUIVisibility(FlipGrid, true);
            else
                DialogHelper.RefreshUIVisibility(FlipGrid, false);
            if (objDevCaps._bMirrorFlag)
                DialogHelper.RefreshUIVisibility(MirrorGrid, true);
            else
                DialogHelper.RefreshUIVisibility(MirrorGrid, false);
            DeviceSetupModule objDeviceSetupModule;
            // Hides the shared save button when the setup module exists; changes here are sent as
            // soon as a control changes instead.
            if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                objDeviceSetupModule._IsShowSaveBtn = false;
            // The hue row is hidden for models where IsModel8000To9000 is true and shown
            // otherwise.
            if (_objDevParams._objDeviceInfo!=null && (_objDevParams._objDeviceInfo._objBaseInfos.IsModel8000To9000()))
                DialogHelper.RefreshUIVisibility(VideoHueGrid, false);
            else
                DialogHelper.RefreshUIVisibility(VideoHueGrid, true);

            // 更新左右镜像，上下翻转和亮度对比度和饱和度
            if (_objDevSetupParams._nDevSDKType == DevSDKType.SDK_VER_NVR)
                DialogHelper.RefreshUIVisibility(ColorAdjustGrid, false);
            else
                _bHasColorAdjustAbility = true;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// Reads in a fixed order: color values (only with the ability flag), then flip/mirror, then
    /// power mode. The first nonzero nResult returns at once and leaves every control as it was, so
    /// the UI is refreshed only when all reads succeed.
    /// </summary>
    private int HandleGetColorAdjustmentInfos(ref int nResult, ref string sNotification)
    {
        try
        {
            if (_bHasColorAdjustAbility)
            {
                DevSetVideoBusiness.HandleGetColorAdjustInfos(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objVideoColorParam);
                if (nResult != 0) return nResult;
            }

            // 左右镜像，上下翻转
            DevSetVideoBusiness.HandleGetFlipMirrorInfos(ref nResult, ref sNotification, ref _objDevParams,
                ref _objVideoColorParam);
            if (nResult != 0) return nResult;

            var nPowerMode = 0;
            // 电源模式
            DevSetVideoBusiness.HandleGetPowerMode(ref nResult, ref sNotification, ref _objDevParams, ref nPowerMode);
            if (nResult != 0) return nResult;

            // Invoke is synchronous, so the controls hold the device values before this method
            // returns. If the checkboxes raise change events on these assignments,
            // HandleFlipChange and HandleMirrorChange find values equal to _objVideoColorParam and
            // send nothing.
            Dispatcher.Invoke(() =>
            {
                HueSlider.Value = _objVideoColorParam.HueValue;
                BrightnessSlider.Value = _objVideoColorParam.BrightnessValue;
                ContrastSlider.Value = _objVideoColorParam.ContrastValue;
                SaturationSlider.Value = _objVideoColorParam.SaturationValue;
                SharpnessSlider.Value = _objVideoColorParam.SharpnessValue;
                FlipCheckBox.IsChecked = _objVideoColorParam.bIsFlip;
                MirrorCheckBox.IsChecked = _objVideoColorParam.bIsMirror;
                // The mapping matches the radio handlers: 0 is 50 Hz, 1 is 60 Hz, 2 outdoor, 3
                // night. Any other value, for example 5, shows 50 Hz.
                switch (nPowerMode)
                {
                    case 0:
                        Hz50Selection.IsChecked = true;
                        break;
                    case 1:
                        Hz60Selection.IsChecked = true;
                        break;
                    case 2:
                        HzOutdoorSeletion.IsChecked = true;
                        break;
                    case 3:
                        HzNightSelection.IsChecked = true;
                        break;
                    default:
                        Hz50Selection.IsChecked = true;
                        break;
                }
            });
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        return nResult;
    }

    /// <summary>
    /// Sends the power mode held in _objVideoColorParam; nResult is whatever DevSetVideoBusiness
    /// leaves in it.
    /// </summary>
    private int HandleSetPowerModeInfos(ref int nResult, ref string sNotification)
    {
        try
        {
            DevSetVideoBusiness.HandleSetPowerMode(ref nResult, ref sNotification, ref _objDevParams,
                ref _objVideoColorParam);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        return nResult;
    }

    private int HandleSetFlipMirrorInfos(ref int nResult, ref string sNotification)
    {
        try
        {
            DevSetVideoBusiness.HandleSetMirrorFlip(ref nResult, ref sNotification, ref _objDevParams,
                ref _objVideoColorParam);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        return nResult;
    }

    /// <summary>
    /// Without the color ability nResult comes back exactly as the caller passed it, so the caller
    /// sees no error.
    /// </summary>
    private int HandleSetColorAdjustmentInfos(ref int nResult, ref string sNotification)
    {
        try
        {
            if (!_bHasColorAdjustAbility) return nResult;
            DevSetVideoBusiness.HandleSetColorAdjustInfos(ref nResult, ref sNotification, ref _objDevParams,
                ref _objVideoColorParam);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        return nResult;
    }

    /// <summary>
    /// Identifies the slider by comparing Name, stores its value as the one changed attribute and
    /// requests a ColorAdjustmentEx save. Each branch returns when nothing changed: the int field
    /// is compared with the double slider value, so 50 against 50.0 is equal and returns, while
    /// 50.4 differs, is truncated by the cast and stored as 50.
    /// </summary>
    private void HandleChgColorAdjustValue(ref object sender)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (_objVideoColorParam == null) return;
            // All five sliders must exist, because their names are compared below.
            if (BrightnessSlider == null || ContrastSlider == null || SharpnessSlider == null ||
                SaturationSlider == null || HueSlider == null)
                return;

            var nValue = 0;
            // A sender that is not a Slider throws here and ends up in the catch, so nothing is
            // sent.
            var objThisSlider = (Slider) sender;
            if (objThisSlider.Name.Equals(HueSlider.Name))
            {
                if (_objVideoColorParam.HueValue == HueSlider.Value)
                    return;
                _objVideoColorParam._nColorAdjustType = ColorAdjustType.Hue;
                nValue = _objVideoColorParam.HueValue = (int) HueSlider.Value;
            }
            else if (objThisSlider.Name.Equals(BrightnessSlider.Name))
            {
                if (_objVideoColorParam.BrightnessValue == BrightnessSlider.Value)
                    return;
                _objVideoColorParam._nColorAdjustType = ColorAdjustType.Brightness;
                nValue = _objVideoColorParam.BrightnessValue = (int) BrightnessSlider.Value;
            }
            else if (objThisSlider.Name.Equals(ContrastSlider.Name))
            {
                if (_objVideoColorParam.ContrastValue == ContrastSlider.Value)
                    return;
                _objVideoColorParam._nColorAdjustType = ColorAdjustType.Contrast;
                nValue = _objVideoColorParam.ContrastValue = (int) ContrastSlider.Value;
            }
            else if (objThisSlider.Name.Equals(SaturationSlider.Name))
            {
                if (_objVideoColorParam.SaturationValue == SaturationSlider.Value)
                    return;
                _objVideoColorParam._nColorAdjustType = ColorAdjustType.Saturation;
                nValue = _objVideoColorParam.SaturationValue = (int) SaturationSlider.Value;
            }
            else if (objThisSlider.Name.Equals(SharpnessSlider.Name))
            {
                if (_objVideoColorParam.SharpnessValue == SharpnessSlider.Value)
                    return;
                _objVideoColorParam._nColorAdjustType = ColorAdjustType.Sharpness;
                nValue = _objVideoColorParam.SharpnessValue = (int) SharpnessSlider.Value;
            }
            else
            {
                // A slider with any other name is ignored.
                return;
            }

            // The value is stored before the save is requested, so the save sends the new value;
            // the log line records the slider name and the stored integer.
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.ColorAdjustmentEx);
            LogHelper.WriteDebugLog(0, LogWriteFilter._nDevSetupDebugLog, nameof(HandleChgColorAdjustValue),
                objThisSlider.Name,
                nValue);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// Requests a save with the Default adjust type instead of a single attribute.
    /// </summary>
    private void HandleSetDefaultColor(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (SaturationSlider == null) return;
            if (_objVideoColorParam == null) return;
            // A second reset in a row sends nothing; after a slider change sets another type,
            // reset works again.
            if (_objVideoColorParam._nColorAdjustType == ColorAdjustType.Default) return;

            _objVideoColorParam._nColorAdjustType = ColorAdjustType.Default;
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.ColorAdjustmentEx);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    private void HandleFlipChange(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (FlipCheckBox == null) return;
            // An indeterminate (null) check state counts as not flipped.
            var bSelectedFlip = FlipCheckBox.IsChecked == true;
            // Only a real change triggers a MirrorFlip save.
            if (_objVideoColorParam.bIsFlip == bSelectedFlip)
                return;
            _objVideoColorParam.bIsFlip = bSelectedFlip;
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.MirrorFlip);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    private void HandleMirrorChange(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (MirrorCheckBox == null) return;
            // An indeterminate (null) check state counts as not mirrored.
            var bSelectedMirror = MirrorCheckBox.IsChecked == true;
            if (_objVideoColorParam.bIsMirror == bSelectedMirror)
                return;
            _objVideoColorParam.bIsMirror = bSelectedMirror;
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.MirrorFlip);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// The four power handlers differ only in the code they store (0 to 3, matching the read
    /// mapping). None compares with the current value, so every call requests a PowerMode save.
    /// </summary>
    private void HandleSet50HzPower(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (Hz50Selection == null) return;
            _objVideoColorParam.nPowerMode = 0;
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.PowerMode);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    private void HandleSet60HzPower(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (Hz60Selection == null) return;
            _objVideoColorParam.nPowerMode = 1;
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.PowerMode);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    private void HandleSetOutdoorPower(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (HzOutdoorSeletion == null) return;
            _objVideoColorParam.nPowerMode = 2;
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.PowerMode);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    private void HandleSetNightPower(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_objDevSetupParams == null) return;
            if (HzNightSelection == null) return;
            _objVideoColorParam.nPowerMode = 3;
            VideoSettingsView.DoTaskManagePatcher(DeviceSetupMenu.PowerMode);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// Fires when a slider drag ends, so a save happens once per drag and not on every intermediate
    /// value.
    /// </summary>
    private void HandleDragColorAdjustElement(object sender, DragCompletedEventArgs e)
    {
        try
        {
            HandleChgColorAdjustValue(ref sender);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// Covers slider changes made by a mouse click, which have no drag-completed event; both paths
    /// share the same change check.
    /// </summary>
    private void HandleClickColorAdjustElement(object sender, MouseButtonEventArgs e)
    {
        try
        {
            HandleChgColorAdjustValue(ref sender);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    #endregion
}

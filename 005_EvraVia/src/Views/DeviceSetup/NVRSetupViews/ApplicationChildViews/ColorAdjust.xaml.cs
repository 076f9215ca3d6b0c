/*
 * Edits five picture colour settings (hue, brightness, contrast, saturation, sharpness) of one
 * recorder channel through sliders, reading them from and writing them to the device through
 * DevSetVideoBusiness. InitView stores the device parameters, setup parameters and channel
 * collection, binds the channel list and sets the slider ranges. Once the control has loaded,
 * choosing a channel checks the choice, sets the shared operate type to GetConfig and asks
 * ApplicationSettingsView.DoTaskManagePatcher to run this menu's task. A finished drag or a
 * mouse-button event on a slider stores the one changed value in _objVideoColorParam, sets
 * SaveConfig and starts the task again. HandleColorAdjustmentSettings branches on that operate
 * type, either reading values into the sliders or saving and then reading back, and every method
 * passes its exceptions to ExceptionHelper.ExceptionParser instead of letting them propagate.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    public partial class ColorAdjust : UserControl
    {
        /// <summary>
        /// Set only by HandleLoaded. Until then HandleRefreshNVRChanCfgs ignores selection changes,
        /// so a selection made during InitView before loading does not start a read.
        /// </summary>
        private bool _bIsLoaded;
        /// <summary>
        /// True only while HandleGetColorAdjustmentInfos is copying device values into the sliders.
        /// While it is set, HandleColorAdjustmentSettings skips its save branch.
        /// </summary>
        private bool _bIsModifyUIFromTask;

        /// <summary>
        /// Filled through the out parameter of ApplicationSettingsView.GetSelectedNVRChan each time
        /// a channel choice is checked.
        /// </summary>
        private NVRChannelInfo _objNVRChanInfo;
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Its _nOperateType is the shared switch: the event handlers set GetConfig or SaveConfig
        /// before starting the task, and HandleColorAdjustmentSettings reads it to choose between
        /// reading and saving.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Used directly as the channel list's ItemsSource, so items added to or removed from this
        /// collection show up in the list.
        /// </summary>
        private ObservableCollection<NVRChannelInfos> _dicNVRChannels;
        /// <summary>
        /// Colour values of the selected channel, read from and sent to the device.
        /// </summary>
        private VideoColorParam _objVideoColorParam;
        #region UIInit
        public ColorAdjust()
        {
            // Created before InitializeComponent so the change handler has an object to compare
            // against and fill even before the first read from the device.
            _objVideoColorParam = new VideoColorParam();
            try
            {
                InitializeComponent();
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
                return;
            }
        }

        /// <summary>
        /// The fields must be stored before the two UI steps run, because InitViewUI binds
        /// _dicNVRChannels and RefreshViewUI reads both parameter objects.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams,
            ref ObservableCollection<NVRChannelInfos> dicNVRChannels)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _dicNVRChannels = dicNVRChannels;

                InitViewUI();
                RefreshViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread. The method can therefore
        /// be called from a task thread, and the ranges are already set by the time it returns.
        /// </summary>
        private void RefreshViewUI()
        {
            try
            {
                HueSlider.Dispatcher.Invoke(new Action(() =>
                {
                    // NORVENIX_HDMI_004 recorders whose channel lacks the IPC ability checked here
                    // use a 0–255 scale and have no hue control. Every other device uses 0–100
                    // with hue shown. This must run before values are loaded, because WPF clamps a
                    // Value above Maximum. For example, a device brightness of 200 would show as
                    // 100 on the narrow scale.
                    if (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.NORVENIX_HDMI_004
                        && !_objDevParams.IsNVRChanNorvenixIPCNHasAbilities())
                    {
                        HueSlider.Maximum = 255;
                        BrightnessSlider.Maximum = 255;
                        ContrastSlider.Maximum = 255;
                        SaturationSlider.Maximum = 255;
                        SharpnessSlider.Maximum = 255;
                        DialogHelper.RefreshUIVisibility(VideoHueGrid, false);
                    }
                    else
                    {
                        HueSlider.Maximum = 100;
                        BrightnessSlider.Maximum = 100;
                        ContrastSlider.Maximum = 100;
                        SaturationSlider.Maximum = 100;
                        SharpnessSlider.Maximum = 100;
                        DialogHelper.RefreshUIVisibility(VideoHueGrid, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// List items are bound by property name. SelectedValue becomes an item's ChannelIndex and
        /// the displayed text its ShowChannel, so renaming either property on NVRChannelInfos
        /// breaks the list without a compile error.
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                NVRChannelListUI.Dispatcher.Invoke(new Action(() =>
                {
                    NVRChannelListUI.ItemsSource = _dicNVRChannels;
                    NVRChannelListUI.SelectedValuePath = "ChannelIndex";
                    NVRChannelListUI.DisplayMemberPath = "ShowChannel";
                    // Selects the first channel. This can raise SelectionChanged while InitView is
                    // still running, before the control has loaded.
                    NVRChannelListUI.SelectedIndex = 0;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion UIInit


        #region UIEvents
        /// <summary>
        /// Returns whether a channel is selected, as judged by
        /// ApplicationSettingsView.GetSelectedNVRChan from the list index and page; that call may
        /// also write a message into sNotification. The content grid is shown or hidden to match,
        /// and slider ranges and hue visibility are recomputed only on success. If anything throws,
        /// the value reached so far, false by default, is returned.
        /// </summary>
        public Boolean CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu nShowPage, ref String sNotification)
        {
            Boolean bIsSelectChan = false;

            try
            {
                // check the NVR Chan and get the NVR Chan Info
                bIsSelectChan = ApplicationSettingsView.GetSelectedNVRChan(NVRChannelListUI.SelectedIndex, nShowPage,
                    ref sNotification, out _objNVRChanInfo);

                DialogHelper.RefreshUIVisibility(ColorAdjustContentGrid, bIsSelectChan);

                if (bIsSelectChan == true)
                {
                    RefreshViewUI();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsSelectChan;
        }

        private void HandleRefreshNVRChanCfgs(Object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // dispose the event before system inited
                if (_bIsLoaded == false || _objDevSetupParams?._bIsUserControlLoaded == false)
                {
                    return;
                }

                // Get Configs get NVRChannel Infos
                String sNotification = string.Empty;
                // A failed channel check stops here, leaving the content grid hidden.
                if (CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu.NVRChanColorAdjust, ref sNotification) == false)
                {
                    return;
                }

                // read the configs
                _objDevSetupParams._nOperateType = SetupOperateType.GetConfig;
                // The operate type must be set before this call, because
                // HandleColorAdjustmentSettings reads it to take the read branch.
                ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRChanColorAdjust, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Reads the channel's values into _objVideoColorParam. Only when nResult comes back 0 and
        /// the object is non-null are the values copied into the sliders, on the UI thread. Returns
        /// nResult as it stands after the business call, even if that call threw.
        /// </summary>
        private Int32 HandleGetColorAdjustmentInfos(ref Int32 nResult, ref String sNotification)
        {
            try
            {
                DevSetVideoBusiness.HandleGetNVRChanVideoParam(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objVideoColorParam);

                if (nResult == 0 && _objVideoColorParam != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Stays raised for the whole copy. The inner try makes sure the flag is
                        // cleared again even if a Value setter throws.
                        _bIsModifyUIFromTask = true;

                        // Set Values
                        try
                        {
                            HueSlider.Value = _objVideoColorParam.HueValue;
                            BrightnessSlider.Value = _objVideoColorParam.BrightnessValue;
                            ContrastSlider.Value = _objVideoColorParam.ContrastValue;
                            SaturationSlider.Value = _objVideoColorParam.SaturationValue;
                            SharpnessSlider.Value = _objVideoColorParam.SharpnessValue;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }

                        _bIsModifyUIFromTask = false;
                    }));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Sends the whole _objVideoColorParam, including the _nColorAdjustType that
        /// HandleChgColorAdjustValue set to name the changed field.
        /// </summary>
        private Int32 HandleSetColorAdjustmentInfos(ref Int32 nResult, ref String sNotification)
        {
            try
            {
                DevSetVideoBusiness.HandleSetNVRChanVideoParam(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objVideoColorParam);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }
        #endregion UIEvents

        #region Business
        /// <summary>
        /// The drag-completed handler and the mouse-button handler both funnel into
        /// HandleChgColorAdjustValue, so each route sends a value the same way.
        /// </summary>
        private void HandleDragColorAdjustElement(Object sender, DragCompletedEventArgs e)
        {
            try
            {
                HandleChgColorAdjustValue(ref sender);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClickColorAdjustElement(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                HandleChgColorAdjustValue(ref sender);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sends only when the moving slider differs from the cached value. For example, with
        /// HueValue 40 and the slider at 40.0 it returns without sending. At 55.7 the values
        /// compare unequal, so it stores (int)55.7 = 55, sets the adjust type to Hue and saves. A
        /// sender that is not a Slider fails the cast and is caught below.
        /// </summary>
        private void HandleChgColorAdjustValue(ref Object sender)
        {
            try
            {
                if (_objDevSetupParams == null)
                {
                    return;
                }

                if (_objVideoColorParam == null)
                {
                    return;
                }

                if (BrightnessSlider == null || ContrastSlider == null ||
                    SharpnessSlider == null || SaturationSlider == null || HueSlider == null)
                {
                    return;
                }

                Int32 nValue = 0;

                // The sender is matched by Name against each slider in turn. An unmatched name
                // returns without saving.
                var sldr = (Slider)sender;
                if (sldr.Name.Equals(HueSlider.Name))
                {
                    if (_objVideoColorParam.HueValue == HueSlider.Value)
                    {
                        return;
                    }
                    _objVideoColorParam._nColorAdjustType = ColorAdjustType.Hue;
                    nValue         = _objVideoColorParam.HueValue        = (int)HueSlider.Value;
                }
                else if (sldr.Name.Equals(BrightnessSlider.Name))
                {
                    if (_objVideoColorParam.BrightnessValue == BrightnessSlider.Value)
                    {
                        return;
                    }
                    _objVideoColorParam._nColorAdjustType = ColorAdjustType.Brightness;
                    nValue         = _objVideoColorParam.BrightnessValue = (int)BrightnessSlider.Value;
                }
                else if (sldr.Name.Equals(ContrastSlider.Name))
                {
                    if (_objVideoColorParam.ContrastValue == ContrastSlider.Value)
                    {
                        return;
                    }
                    _objVideoColorParam._nColorAdjustType = ColorAdjustType.Contrast;
                    nValue         = _objVideoColorParam.ContrastValue = (int)ContrastSlider.Value;
                }
                else if (sldr.Name.Equals(SaturationSlider.Name))
                {
                    if (_objVideoColorParam.SaturationValue == SaturationSlider.Value)
                    {
                        return;
                    }
                    _objVideoColorParam._nColorAdjustType = ColorAdjustType.Saturation;
                    nValue         = _objVideoColorParam.SaturationValue = (int)SaturationSlider.Value;
                }
                else if (sldr.Name.Equals(SharpnessSlider.Name))
                {
                    if (_objVideoColorParam.SharpnessValue == SharpnessSlider.Value)
                    {
                        return;
                    }
                    _objVideoColorParam._nColorAdjustType = ColorAdjustType.Sharpness;
                    nValue         = _objVideoColorParam.SharpnessValue = (int)SharpnessSlider.Value;
                }
                else
                {
                    return;
                }

                // do set configs to device.
                _objDevSetupParams._nOperateType = SetupOperateType.SaveConfig;
                ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRChanColorAdjust, true);

                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevSetupDebugLog, "HandleChgColorAdjustValue", sldr.Name, nValue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// GetConfig reads the values. Any other operate type saves, unless a read is copying into
        /// the sliders, then waits 1000 ms and reads back so the sliders show what the device
        /// stored. The read-back uses its own result and notification locals, so the caller's
        /// nResult and sNotification report the save only.
        /// </summary>
        public void HandleColorAdjustmentSettings(ref Int32 nResult, ref String sNotification)
        {
            try
            {
                if (_objDevSetupParams._nOperateType == SetupOperateType.GetConfig)
                {
                    HandleGetColorAdjustmentInfos(ref nResult, ref sNotification);
                }
                else if (_bIsModifyUIFromTask == false)
                {
                    HandleSetColorAdjustmentInfos(ref nResult, ref sNotification);

                    // refresh new video informations
                    Int32 nGetResult = 0;
                    String ssNotification = string.Empty;
                    // Blocks the calling thread for one second before the read-back.
                    Thread.Sleep(1000);
                    HandleGetColorAdjustmentInfos(ref nGetResult, ref ssNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion Business

        private void HandleLoaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the gate in HandleRefreshNVRChanCfgs. Nothing in this class sets it back
                // to false.
                this._bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

    }
}

/*
 * Lets the user turn channel selection optimization on or off for an NVR and pick a channel from a
 * fixed list of 1 to 13 plus a fourteenth labelled entry. InitView stores the shared device and
 * setup parameters and fills the list. HandleChannelSelectionSetting then either reads the device
 * setting into the radio buttons and list, or writes the UI state and reads it back. The
 * radio-button handlers keep the list disabled while optimization is on, matching what the read
 * path does.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using IVYAppSkin.Controls.Button;
using CynoNia.Defines;
using CynoNia.SDK;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using VMSDatabase.Model.Database;
using EvraVia.Model.Wins;
using EvraVia.Views.DeviceSetup;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.Views.DIYViews.SetupRelated;
using CyvaRia.Defines;
using CyvaRia.Model.FileRelated;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    public partial class RadioChanSelection : UserControl
    {
        /// <summary>
        /// Passed by reference to DevSetNVRChannelBusiness on every read and write; it is set by
        /// InitView, so both calls need InitView to have run first.
        /// </summary>
        private SetupViewDevParams _objDevParams = null;
        /// <summary>
        /// Shared setup state whose _bIsSaveConfigs flag decides whether
        /// HandleChannelSelectionSetting reads or writes; it stays null until InitView.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;

        /// <summary>
        /// Channel numbers shown in the channel list (key: channel, value: its label)
        /// </summary>
        private System.Collections.Generic.Dictionary<int, string> _dicChannelSelection;
        public RadioChanSelection()
        {
            _dicChannelSelection = new System.Collections.Generic.Dictionary<int, string>();
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region PublicInterfaces
        /// <summary>
        /// Must run before HandleChannelSelectionSetting, which dereferences the stored setup
        /// parameters.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                this.InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region PrivateInterfaces

        private void InitViewUI()
        {
            try
            {
                NVRChannelListUI.Dispatcher.Invoke(() =>
                {
                    // Cleared first so that calling InitView again rebuilds the list instead of
                    // throwing on duplicate keys from Dictionary.Add.
                    _dicChannelSelection.Clear();
                    for(int i=1; i<=13; i++)
                    {
                        _dicChannelSelection.Add(i, i.ToString());
                    }
                    // Key 14 gets a text label from LanguageDefines instead of a number; list
                    // index 13 maps to it.
                    _dicChannelSelection.Add(14, LanguageDefines._objOtherDevName.ToString());
                    NVRChannelListUI.ItemsSource = _dicChannelSelection;
                    NVRChannelListUI.SelectedValuePath = "Key";
                    NVRChannelListUI.DisplayMemberPath = "Value";
                    // List position and channel number differ by one throughout this class: index
                    // 0 is channel 1.
                    NVRChannelListUI.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Checking the optimization-on button locks the channel list, and the off handler unlocks
        /// it; an unchecked sender changes nothing.
        /// </summary>
        private void OptimEnableClick(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton btn = ((RadioButton)sender);
                if (btn.IsChecked == true)
                {
                    NVRChannelListUI.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void OptimDisableClick(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton btn = ((RadioButton)sender);
                if (btn.IsChecked == true)
                {
                    NVRChannelListUI.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void RefreshChannelSelection(object sender, RoutedEventArgs e)
        {
            try
            {
                int nResult = 0;
                string sNotification = string.Empty;
                // Refresh only rereads the device, and its result and notification are dropped.
                this.HandleGetChannelSelectionSetting(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleGetChannelSelectionSetting(ref int nResult, ref string sNotification)
        {
            JsonChanEnable objJsonChanEnable = null;
            try
            {
                objJsonChanEnable = new JsonChanEnable();
                // The controls are touched only when this call returns 0; on any other result the
                // buttons and list keep their current state.
                DevSetNVRChannelBusiness.HandleGetChannelSelection(
                    ref nResult, ref _objDevParams, ref objJsonChanEnable);
                if (nResult == 0)
                {
                    // The controls are updated on their owning thread whichever thread called
                    // this, while the device read above stays on the calling thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (objJsonChanEnable.enable > 0)
                        {
                            OptimizationOn.IsChecked = true;
                            NVRChannelListUI.IsEnabled = false;
                        }
                        else
                        {
                            OptimizationOff.IsChecked = true;
                            NVRChannelListUI.IsEnabled = true;  
                        }
                        // Channel to index: a device channel of 5 selects index 4, and channel 14
                        // selects the labelled last entry.
                        NVRChannelListUI.SelectedIndex = objJsonChanEnable.channel - 1;
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void HandleSetChannelSelectionSetting(ref int nResult, ref string sNotification)
        {
            JsonChanEnable channelEnable = null;
            try
            {
                channelEnable = new JsonChanEnable();
                // The UI state is read through the dispatcher and captured into channelEnable
                // before the device call, which runs on the calling thread.
                this.Dispatcher.Invoke(() =>
                {
                    channelEnable.enable = (OptimizationOn.IsChecked == true) ? 1 : 0;
                    // Index back to channel, e.g. selected index 13 sends channel 14.
                    channelEnable.channel = NVRChannelListUI.SelectedIndex + 1;
                });
                DevSetNVRChannelBusiness.HandleSetChannelSelection(
                    ref nResult, ref _objDevParams, ref channelEnable);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void HandleChannelSelectionSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs == false)
                {
                    this.HandleGetChannelSelectionSetting(ref nResult, ref sNotification);
                }
                else
                {
                    // Save path: write, wait one second, then read back so the controls show what
                    // the device now holds. nResult carries the write's result; the readback's
                    // result is kept apart and not returned.
                    this.HandleSetChannelSelectionSetting(ref nResult, ref sNotification);
                    int nResult2 = 0;
                    string sNotification2 = string.Empty;
                    Thread.Sleep(1000);
                    this.HandleGetChannelSelectionSetting(ref nResult2, ref sNotification2);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

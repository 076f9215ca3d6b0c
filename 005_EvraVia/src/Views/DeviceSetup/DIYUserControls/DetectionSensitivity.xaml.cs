/*
 * Drives a sensitivity control (Minimum, Maximum and Value set in code) and its level labels for
 * motion detection settings. Callers choose a range with Set3LevelMode or Set5LevelMode, then
 * write values with SetSensitivity and read them back with GetSensitivity. Each method runs its UI
 * work synchronously through the control's Dispatcher, so it can be called from non-UI threads.
 * Each method catches exceptions and passes them to ExceptionHelper.ExceptionParser.
 */
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// DetectionSensitivity.xaml
    /// </summary>
    public partial class DetectionSensitivity : UserControl
    {

        public DetectionSensitivity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only UseMinMax changes anything. It replaces the two end labels with the min and max
        /// strings, and any other style leaves the current text as it is.
        /// </summary>
        public void SwitchShowTextStyle(SensitivityTextStyle nTextStyle)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    switch (nTextStyle)
                    {
                        case SensitivityTextStyle.UseMinMax:
                            {
                                IsShow3LevelLow.Text = LanguageDefines._sMin;
                                LevelHighTxt.Text = LanguageDefines._sMax;
                            }
                            break;
                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        public void Set3LevelMode()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    // The three-level range is 0 to 2. The label used only by the five-level
                    // layout is hidden.
                    MotionDetectSenstivity.Minimum = 0;
                    MotionDetectSenstivity.Maximum = 2;
                    DialogHelper.RefreshUIVisibility(this.IsShow5LevelLower, false);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        public void Set5LevelMode()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    // The five-level range starts at 1, not 0, and the extra lower label is shown
                    // again.
                    MotionDetectSenstivity.Minimum = 1;
                    MotionDetectSenstivity.Maximum = 5;
                    DialogHelper.RefreshUIVisibility(this.IsShow5LevelLower, true);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        public int GetSensitivity()
        {
            // Stays 0 if the dispatched read throws. The cast truncates a fractional value, so 2.7
            // becomes 2.
            int nSensitivity = 0;
            try
            {
                Dispatcher.Invoke(() =>
                {
                    nSensitivity = (int)MotionDetectSenstivity.Value;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nSensitivity;
        }

        public void SetSensitivity(bool bIsUse3Level, int nSensitivity)
        {
            int nDstSensitivity;
            try
            {
                // Values for five-level mode are converted from SDK units in place through the ref
                // argument. Three-level values are applied unchanged.
                if (!bIsUse3Level)
                {
                    SetupWindowHelper.TransSDKToUISensitivity(nSensitivity, ref nSensitivity);
                }
                nDstSensitivity = nSensitivity;
                Dispatcher.Invoke(() =>
                {
                    MotionDetectSenstivity.Value = nDstSensitivity;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
    }
}

/*
 * Shows and edits a device's HTTP and HTTPS ports, holding them in a DevIPSetParams object that is
 * read from and sent to the device. InitView stores the device and setup parameters and hides the
 * HTTPS row for encoder devices. Before saving, GetNCheckPortParamsUI validates the text boxes,
 * rejects equal ports and copies the values into the params object. HandleDevicePortSetting then
 * either sends that object and re-reads it, or only reads it, according to the shared save flag.
 * Each device read writes the ports back into the text boxes on the UI thread.
 */
namespace EvraVia.Views.DeviceSetup.NVRSetupViews.BasicChildViews
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CyvaRia.Defines;
    using CyvaRia.SDKHelper.DeviceSetupBusiness;
    using CynoNia.Defines;
    using CynoNia.Defines.DeviceDefines;
    using CynoNia.Model.Others;
    using CynoNia.Model.Wins;
    using ViewsModule;

    /// <summary>
    /// PortSet.xaml modules
    /// </summary>
    public partial class PortSet : UserControl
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
        /// Network settings (ports) read from and sent to the device
        /// </summary>
        private DevIPSetParams _objNetParams;

        /// <summary>
        /// constructor
        /// </summary>
        public PortSet()
        {
            // Created before the try so the params object exists even when InitializeComponent
            // throws.
            _objNetParams = new DevIPSetParams();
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
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                // Encoder devices get no HTTPS field. The hidden grid also makes
                // GetNCheckPortParamsUI skip HTTPS validation.
                if (_objDevSetupParams._nSDKDefinedDevType == CynoNia.SDK.SDKDefinedDevType.EncoderDevice)
                {
                    // Goes through the grid's dispatcher so InitView can be called from a thread
                    // other than the UI thread.
                    HttpsPortSetGrid.Dispatcher.Invoke(new Action(() =>
                    {
                        DialogHelper.RefreshUIVisibility(HttpsPortSetGrid, false);
                    }));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Get UI Configs
        /// </summary>
        /// <returns></returns>
        public bool GetNCheckPortParamsUI()
        {
            // Each failed check returns this false before any port is copied, so _objNetParams is
            // left as it was when a check rejects the input.
            bool bIsPortParamsGet = false;
            try
            {
                // The HTTP port is always validated, and its label text is passed in for the
                // validation message.
                if (!NumberValidationRule.CheckNetPortRegex(HttpPortText.Text, LanguageDefines._objHttpPort.ToString(), true))
                {
                    return bIsPortParamsGet;
                }

                // HTTPS is validated only while its row is visible, which InitView switches off
                // for encoder devices.
                if (HttpsPortSetGrid.Visibility == System.Windows.Visibility.Visible)
                {
                    if (!NumberValidationRule.CheckNetPortRegex(HttpsPortText.Text, LanguageDefines._objHttpsPort.ToString(), true))
                    {
                        return bIsPortParamsGet;
                    }
                }

                // A true result means both boxes hold the same text and the user has already been
                // notified.
                if (CheckIfPortExits(DeviceSetupMenu.NVRPort))
                {
                    return bIsPortParamsGet;
                }

                // Both ports are written only after every check passes. A conversion failure
                // throws into the catch before the flag is set, so the result stays false.
                _objNetParams.httpPort = Convert.ToInt32(HttpPortText.Text);
                _objNetParams.httpsPort = Convert.ToInt32(HttpsPortText.Text);
                bIsPortParamsGet = true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return bIsPortParamsGet;
        }

        /// <summary>
        /// Check Port Exist
        /// </summary>
        /// <param name="nOperateType">operation type</param>
        /// <returns>is port exist</returns>
        public bool CheckIfPortExits(DeviceSetupMenu nOperateType)
        {
            // Only the NVR port menu is checked; any other type reports no conflict.
            if (nOperateType != DeviceSetupMenu.NVRPort)
            {
                return false;
            }

            try
            {
                // Compares the raw text, so "80" and "80" conflict but "80" and "080" do not. On a
                // match, it builds the notice from the HTTP port, and, HTTPS port and
                // cannot-be-the-same texts, sends it, and returns true.
                if (HttpPortText.Text.Equals(HttpsPortText.Text))
                {
                    string sMsg = LanguageDefines._objHttpPort.ToString() + " " + LanguageDefines._objAnd.ToString()
                                  + " " + LanguageDefines._objHttpsPort.ToString() + " " + LanguageDefines._objCannotBeTheSame.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sMsg);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Also reached when the comparison throws, so an error counts as no conflict.
            return false;
        }

        /// <summary>
        /// Handle Device Port Setting
        /// </summary>
        /// <param name="nResult"> result got from excute</param>
        /// <param name="sNotification"> detail string to notice</param>
        public void HandleDevicePortSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // When saving, the send result is what gets reported. The re-read one second later
                // only refreshes the text boxes and writes into temporary result variables.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetDevNetParams(ref nResult, ref sNotification);
                    int nTempResult = 0;
                    string sTempNotification = string.Empty;
                    System.Threading.Thread.Sleep(1000);
                    HandleGetPortParams(ref nTempResult, ref sTempNotification);
                }
                else
                {
                    HandleGetPortParams(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region Private Method

        /// <summary>
        /// Handle Set Device Network Params
        /// </summary>
        /// <param name="nResult">result got from excute</param>
        /// <param name="sNotification">detail string to notice</param>
        private int HandleSetDevNetParams(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends _objNetParams, which holds the ports copied by GetNCheckPortParamsUI. The
                // method returns whatever nResult holds afterwards, including when the call threw.
                DevSetNetworkBusiness.HandleSetDevNetParams(ref nResult, ref sNotification, ref _objDevParams, ref _objNetParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Handle Get Port Params
        /// </summary>
        /// <param name="nResult"> result got from excute</param>
        /// <param name="sNotification"> detail string to notice</param>
        private int HandleGetPortParams(ref int nResult, ref string sNotification)
        {
            try
            {
                // The business call gets _objNetParams by ref, and the text boxes are then
                // refreshed from its two ports.
                DevSetNetworkBusiness.HandleGetDevNetParams(true, ref nResult, ref sNotification, ref _objDevParams, ref _objNetParams);
                // Runs on the control's dispatcher so this can be called from a worker thread, for
                // example during the save sequence.
                Dispatcher.Invoke(new Action(() =>
                {
                    HttpPortText.Text = _objNetParams.httpPort.ToString();
                    HttpsPortText.Text = _objNetParams.httpsPort.ToString();
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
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
                int nMaxPort = 65533;
                DialogHelper.HandleAppendNumber(ref objTextBox, ref e, ref nInputNumber, ref nMaxPort);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
        #endregion
    }
}

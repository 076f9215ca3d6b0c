using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// Interaction logic for PortSet.xaml
    /// 端口界面
    /// </summary>
    public partial class PortSet : UserControl
    {
        #region Values Decelaration...

        /// <summary>
        /// Set on the first InitView call so that later calls leave the stored parameters and the
        /// HTTPS row visibility unchanged.
        /// </summary>
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// True only when the HTTPS row is shown. GetUICfgs validates the HTTPS text only when this
        /// is set.
        /// </summary>
        private bool _bHasHttpsPort;

        #endregion

        #region Init Methods...

        /// <summary>
        /// Constructor
        /// </summary>
        public PortSet()
        {
            try
            {
                // Global config initiation.
                this.InitializeComponent();

            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Initializes the view with the device's parameters.
        /// </summary>
        /// <param name="objDevParams">Device's parameters.</param>
        /// <param name="objSetupViewCommonParams">Device's setup parameters.</param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // 不重复初始化
                if (this._bIsInitedView)
                {
                    return;
                }
                this._bIsInitedView = true;

                this._objDevParams = objDevParams;
                this._objDevSetupParams = objSetupViewCommonParams;

                // For the H3C SDK type the HTTPS row is hidden and _bHasHttpsPort stays false, so
                // its text is never validated.
                if (this._objDevSetupParams._nDevSDKType == DevSDKType.DEVSDK_TYPE_H3C)
                {
                    // 隐藏https
                    DialogHelper.RefreshUIVisibility(this.HttpsPortGrid, bIsEnable: false);
                }
                else
                {
                    // TUTK的模式下，监控类型的是显示https端口
                    this._bHasHttpsPort = true;
                }

            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
        }

        #endregion

        #region Device hardware setup...

        /// <summary>
        /// Set hardware returns to current page. 
        /// </summary>
        public void HandleSetting(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo, ref int nResult, ref string sNotification)
        {
            try
            {
                // In save mode the device is written first and then read back. In refresh mode
                // only the read runs, and its result goes to the caller.
                if (this._objDevSetupParams._bIsSaveConfigs)
                {
                    // Handle Set Port Infos .
                    this.HandleSetPortInfos(ref objDevNetPortInfo, ref nResult, ref sNotification);

                    // Handle timing to refresh data.
                    int nGetResult = 0;
                    // The read-back after a save has its own result and notification, so the
                    // caller's nResult and sNotification still report the save.
                    string sGetNotification = string.Empty;

                    // Waits one second between the set and the read-back. This blocks the calling
                    // thread, so it must not run on the UI thread.
                    System.Threading.Thread.Sleep(1000);

                    // 刷新数据.
                    this.HandleGetPortInfos(ref objDevNetPortInfo, ref nGetResult, ref sGetNotification);
                }
                else
                {
                    // Handle Refresh Port Infos .
                    this.HandleGetPortInfos(ref objDevNetPortInfo, ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
        }

        /// <summary>
        /// Get port params from UI.
        /// </summary>
        public bool GetUICfgs(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo)
        {
            // These start at zero and are written to objDevNetPortInfo even when validation fails.
            // Callers must check the return value before using the ports.
            int nWebPort = 0;
            int nHttpsPort = 0;

            bool bIsOK = false;

            try
            {
                nWebPort = 0;
                nHttpsPort = 0;

                // Handle UI cfgs on ui thread.
                this.Dispatcher.Invoke(() =>
                {
                    // check port settings. 
                    if (!NumberValidationRule.CheckNetPortRegex(this.HttpPortText.Text, LanguageDefines._objHttpPort.ToString(), true))
                    {
                        // Returning from the lambda leaves bIsOK false, so the method reports
                        // failure.
                        return;
                    }
                    // The HTTPS text is checked only when the row is visible. The hidden box is
                    // still converted two lines below, so it must hold a number; the last
                    // read-back fills it.
                    if(this._bHasHttpsPort && !NumberValidationRule.CheckNetPortRegex(this.HttpsPortText.Text, LanguageDefines._objHttpsPort.ToString(), true))
                    {
                        return;
                    }
                    // These conversions run only after the regex checks pass. If they throw, the
                    // outer catch handles it and false is returned.
                    nWebPort = Convert.ToInt32(this.HttpPortText.Text);
                    nHttpsPort = Convert.ToInt32(this.HttpsPortText.Text);

                    // Check the ports have already exits 
                    if (NetworkSettingsView.CheckPortExitsAfterUI(DeviceSetupMenu.DevPort))
                    {
                        // If have equals port is already exist, hides message. 
                        return;
                    }

                    // This is reached only when both ports passed the checks and no port clash was
                    // found.
                    bIsOK = true;
                });

                // Save the cfgs.
                objDevNetPortInfo.webPort = nWebPort;
                // The write happens after Dispatcher.Invoke has returned, so the values filled in
                // on the UI thread are visible here.
                objDevNetPortInfo.httpsPort = nHttpsPort;

            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            return bIsOK;
        }

        /// <summary>
        /// Handle get port infos.
        /// </summary>
        private int HandleGetPortInfos(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo, ref int nResult, ref string sNotification)
        {
            try
            {
                // Handle DvrDevNetPort Infos Query.
                DevSetNetworkBusiness.HandleGetPortInfos(true, ref nResult, ref sNotification, ref this._objDevParams, ref objDevNetPortInfo);
                // On a failed query the text boxes keep their current values and the error code is
                // passed back.
                if (nResult != 0)
                {
                    // If failed, return result.
                    return nResult;
                }

                // 保存数据.
                DeviceDefines.DevNetPortInfo objTemp = objDevNetPortInfo;

                // Dispatch event.
                this.Dispatcher.Invoke(() =>
                {
                    // Init UI args.
                    this.HttpPortText.Text = objTemp.webPort.ToString();
                    // objTemp copies the ref parameter into a local, because a lambda cannot
                    // capture a ref parameter.
                    this.HttpsPortText.Text = objTemp.httpsPort.ToString();
                });
            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Returns the query result, or the value left in nResult if an exception was caught.
            return nResult;
        }

        /// <summary>
        /// Handle Set Port Infos.
        /// </summary>
        private int HandleSetPortInfos(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo, ref int nResult, ref string sNotification)
        {
            try
            {
                // Handle DvrDevNetPort Infos Set.
                DevSetNetworkBusiness.HandleSetPortInfos(ref nResult, ref sNotification, ref this._objDevParams, ref objDevNetPortInfo);
            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // The result comes from DevSetNetworkBusiness through nResult. Any exception is shown
            // to the user, and nResult keeps its last value.
            return nResult;
        }

        #endregion

        #region All Handlers..

        #region InputTextBox Events... 

        /// <summary>
        /// 处理订制输入数字的TextBox
        /// </summary>
        private void HandleInputNumber(object sender, KeyEventArgs e)
        {
            // Key filter for both port boxes. It lets only digits through and keeps the value at
            // or below the ceiling.
            try
            {
                // 处理点击数字部分
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nEnterInt))
                {
                    // A false result means the key was not a digit, so nothing is appended.
                    return;
                }

                if (!(sender is TextBox))
                {
                    return;
                }

                // 先设置为可以输入的最大数字.
                int nInputCeilingInt = 65533;

                // The local is needed because HandleAppendNumber takes the TextBox by ref, and
                // sender cannot be passed as TextBox by ref.
                TextBox objTextBox = sender as TextBox;
                DialogHelper.HandleAppendNumber(ref objTextBox, ref e, ref nEnterInt, ref nInputCeilingInt, nMinValue: -1);

            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
        }

        #endregion

        #endregion
    }
}

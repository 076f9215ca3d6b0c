using System;
using System.Windows;
using System.Windows.Controls;


using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using CynoNia.Defines;
using CynoNia.Model.Wins;


namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// UPnP
    /// </summary>
    public partial class UpnpSet : UserControl
    {
        #region Values Decelaration...

        /// <summary>
        /// Set on the first InitView call so that later calls keep the first stored parameters.
        /// </summary>
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// The radio button Click handlers and the read-back keep this up to date. Setting
        /// IsChecked from code does not raise Click.
        /// </summary>
        private bool _bIsEnableUpnp;

        #endregion

        #region Init Methods...

        /// <summary>
        /// Constructor
        /// </summary>
        public UpnpSet()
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
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // In save mode UPnP is written and then read back. In refresh mode only the read
                // runs, and its result goes to the caller.
                if (this._objDevSetupParams._bIsSaveConfigs)
                {
                    // Handle Set Upnp Infos.
                    this.HandleSetUpnpInfos(ref nResult, ref sNotification);

                    // Handle timing to refresh data.
                    int nGetResult = 0;
                    // The read-back uses its own result variables so the caller still sees the
                    // result of the save.
                    string sGetNotification = string.Empty;
                    // Waits one second between the set and the read-back. This blocks the calling
                    // thread, so it must not run on the UI thread.
                    System.Threading.Thread.Sleep(1000);

                    // 刷新数据.
                    this.HandleGetUpnpInfos(ref nGetResult, ref sGetNotification);

                }
                else
                {
                    // Handle Refresh Upnp Infos.
                    this.HandleGetUpnpInfos(ref nResult, ref sNotification);

                }
            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
        }

        /// <summary>
        /// Get UPnP params from UI.
        /// </summary>
        public bool GetUICfgs()
        {
            // Nothing is read from the UI here, because the click handlers already store the
            // choice in _bIsEnableUpnp.
            bool bIsOK = false;

            try
            {
                // Handle UI cfgs on ui thread.
                this.Dispatcher.Invoke(() =>
                {
                    // This is always true unless the Invoke throws.
                    bIsOK = true;
                });

            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            return bIsOK;
        }

        /// <summary>
        /// Handle get Upnp infos.
        /// </summary>
        private int HandleGetUpnpInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Handle Upnp Infos Query.
                DevSetNetworkBusiness.HandleGetUpnpInfos(ref nResult, ref sNotification, ref this._objDevParams, ref this._bIsEnableUpnp);
                // On a failed query the radio buttons are left unchanged. The flag may already
                // hold whatever the query wrote through the ref.
                if (nResult != 0)
                {
                    // If failed, return result.
                    return nResult;
                }

                // Dispatch event.
                this.Dispatcher.Invoke(() =>
                {
                    // Init UI args.
                    this.EnableUpnp.IsChecked = this._bIsEnableUpnp;
                    // Both buttons are set from the same flag, so exactly one of them shows as
                    // checked.
                    this.DisableUpnp.IsChecked = !this._bIsEnableUpnp;

                });
            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// Handle Set Upnp Infos.
        /// </summary>
        private int HandleSetUpnpInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Handle Upnp Infos Set.
                DevSetNetworkBusiness.HandleSetUpnpInfos(ref nResult, ref sNotification, ref this._objDevParams, this._bIsEnableUpnp);
            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Returns the set result, or the value left in nResult if an exception was caught.
            return nResult;
        }

        #endregion

        #region All Handlers..

        // 开启 uPnp.
        private void HandleEnableUpnp(object sender, RoutedEventArgs e)
        {
            // Only user clicks reach this handler. The value is sent to the device on the next
            // save.
            this._bIsEnableUpnp = true;
        }

        //禁用 UPnp
        private void HandleDisableUpnp(object sender, RoutedEventArgs e)
        {
            this._bIsEnableUpnp = false;
         }

        #endregion
    }
}

using System;
using System.Windows;
using System.Windows.Controls;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// Interaction logic for IntelligentSpeakerSet.xaml
    /// 智能音箱
    /// </summary>
    public partial class IntelligentSpeakerSet : UserControl
    {
        #region Values Decelaration...

        /// <summary>
        /// Set on the first InitView call so that later calls keep the first stored parameters.
        /// </summary>
        private bool _bIsInitedView;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Value sent to the device, where 1 means enabled and 0 disabled. GetUICfgs and the
        /// read-back both set it.
        /// </summary>
        private int _nIsEnableSwitch = 0;

        #endregion

        #region Init Methods...

        /// <summary>
        /// Constructor
        /// </summary>
        public IntelligentSpeakerSet()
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
                // In save mode the switch is written and then read back. In refresh mode only the
                // read runs, and its result goes to the caller.
                if (this._objDevSetupParams._bIsSaveConfigs)
                {
                    // Handle Set Intelligent Speaker Infos.
                    this.HandleSetIntelligentSpeakerInfos(ref nResult, ref sNotification);

                    // Handle timing to refresh data.
                    int nGetResult = 0;
                    // The read-back uses its own result variables so the caller still sees the
                    // result of the save.
                    string sGetNotification = string.Empty;
                    // Waits one second between the set and the read-back. This blocks the calling
                    // thread, so it must not run on the UI thread.
                    System.Threading.Thread.Sleep(1000);

                    // 刷新数据.
                    this.HandleGetIntelligentSpeakerInfos(ref nGetResult, ref sGetNotification);

                }
                else
                {
                    // Handle Refresh Intelligent Speaker Infos.
                    this.HandleGetIntelligentSpeakerInfos(ref nResult, ref sNotification);

                }
            }
            catch (Exception ex)
            {
                // Catches the exception's message and shows message.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
        }

        /// <summary>
        /// Get intelligent speaker params from UI.
        /// </summary>
        public bool GetUICfgs()
        {
            // This is true once the UI was read. The selection itself cannot fail validation.
            bool bIsOK = false;

            try
            {
                // Handle UI cfgs on ui thread.
                this.Dispatcher.Invoke(() =>
                {
                    // IsChecked is a nullable bool. Both false and null map to 0, disabled.
                    this._nIsEnableSwitch = this.EnableIntelligentSpeaker.IsChecked == true ? 1 : 0;

                    // The method still returns false if the Invoke throws.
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
        /// Handle get Intelligent Speaker infos.
        /// </summary>
        private int HandleGetIntelligentSpeakerInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Handle Get Intelligent Speaker Cfgs.
                JsonChanEnable objJsonChanEnable = null;
                // The switch is accepted only when an object is returned. The nResult code is not
                // checked here.
                DevSetVideoBusiness.HandleGetAlexaSwitch(ref nResult, ref sNotification, ref _objDevParams, out objJsonChanEnable);
                // If no object is returned, the radio buttons and _nIsEnableSwitch keep their
                // previous values.
                if (objJsonChanEnable == null)
                {
                    return nResult;
                }

                // Dispatch event.
                this.Dispatcher.Invoke(() =>
                {
                    // Init UI args.
                    this._nIsEnableSwitch = objJsonChanEnable.enable;

                    // Any value other than 1 from the device is shown as disabled.
                    bool IsSelect = (this._nIsEnableSwitch == 1) ? true : false;
                    this.EnableIntelligentSpeaker.IsChecked = IsSelect;
                    // Both buttons are set explicitly, so neither is left stale when the value
                    // comes from code rather than a click.
                    this.DisableIntelligentSpeaker.IsChecked = !IsSelect;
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
        /// Handle Set Intelligent Speaker Infos.
        /// </summary>
        private int HandleSetIntelligentSpeakerInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Handle Set Intelligent Speaker Cfgs.
                JsonChanEnable objJsonChanEnable = new JsonChanEnable()
                {
                    enable = this._nIsEnableSwitch,
                };
                // Sends the value stored by the last GetUICfgs or read-back, so GetUICfgs must run
                // before a save to pick up the user's choice.
                DevSetVideoBusiness.HandleSetAlexaSwitch(ref nResult, ref sNotification, ref _objDevParams, ref objJsonChanEnable);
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
    }
}

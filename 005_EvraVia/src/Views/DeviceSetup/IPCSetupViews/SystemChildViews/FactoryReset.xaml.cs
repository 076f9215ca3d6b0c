/*
 * Asks the user to confirm, then triggers a factory reset of the device, as a child view of the
 * system settings page. InitView stores the parameters once. The click handler shows a
 * confirmation dialog, and only on confirmation does it record FactoryReset and call
 * SystemSettingsView.HandleClickSetupBtn. HandleSetting performs the reset through
 * DevSetSystemBusiness.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvraVia.Model.Wins;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using VMSDatabase.Model.Database;
using CynoNia.Defines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.SystemChildViews
{
    /// <summary>
    /// Interaction logic for FactoryReset.xaml
    /// </summary>
    public partial class FactoryReset : UserControl
    {
        private bool _bIsInitedView;
        private CyvaRia.Defines.SetupViewDevParams _objDevParams;
        private CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams;
      
        public FactoryReset()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true); // if exception, then call this.
            }
        }

        public void InitView(in CyvaRia.Defines.SetupViewDevParams objDevParams, ref CyvaRia.Defines.SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Only the first call stores the parameters; repeat calls are ignored.
                if (_bIsInitedView) { return; }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true); // if exception, then call this.
            }
        }

        /// <summary>
        /// Unlike the sibling views, this does not look at _nOperateType; whenever it is called, it
        /// runs the reset.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                HandleFactoryResetInfos(ref nResult, ref sNotification);
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Returns true once the empty delegate has run on the UI thread; this view has no fields
        /// to read.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                this.Dispatcher.Invoke(delegate
                {
                    bIsOK = true;
                }
                );
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return bIsOK;
        }

        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                var changeCfgsBtn = sender as Button;
                if (changeCfgsBtn == null) { return; }
                // The popup gets the device key and the reset task type. A declined dialog returns
                // false and ends the handler before the operation type is set.
                if (!EvraVia.Model.Wins.DialogHelperEx.PopupOperateConfirmWnd(_objDevParams._sDevUniqueKey, 
                    CynoNia.Defines.VMSTaskType.DevResetTask, LanguageDefines._objConfirmFactory.ToString(), "", "", true))
                {
                    return;
                }
                _objDevSetupParams._nOperateType = SetupOperateType.FactoryReset;
                // Called only after confirmation, so this handler never notifies the settings page
                // of an unconfirmed reset.
                SystemSettingsView.HandleClickSetupBtn();
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }
        private int HandleFactoryResetInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // _objDevParams is passed by ref, so the business call may update the stored
                // device parameters. Its outcome comes back through nResult and sNotification, and
                // nResult is also returned.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleResetFactoryInfos(ref nResult, ref sNotification, ref _objDevParams);
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return nResult;
        }
    }
}

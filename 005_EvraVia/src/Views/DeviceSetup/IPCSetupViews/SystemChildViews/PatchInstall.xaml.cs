/*
 * Installs a firmware patch from a chosen .bin file, or removes an installed patch, as a child
 * view of the system settings page. InitView stores the device and common setup parameters once
 * and decides whether the uninstall button shows, based on the device's firmware version string. A
 * click records the operation type (and, for install, the file path) and calls
 * SystemSettingsView.HandleClickSetupBtn. HandleSetting then reads that type and calls the
 * matching DevSetSystemBusiness method. RefreshPatchedFirmwareUI repeats the visibility check
 * through the dispatcher, so it can be called from outside the UI thread after the version
 * changes.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.SystemChildViews
{
    /// <summary>
    /// Interaction logic for PatchInstall.xaml
    /// </summary>
    public partial class PatchInstall : UserControl
    {
        /// <summary>
        /// Guards InitView so the parameters and the initial button state are set up only once.
        /// </summary>
        private bool _bIsInitedView;
        private CyvaRia.Defines.SetupViewDevParams _objDevParams;
        /// <summary>
        /// Carries _nOperateType from the click handler to HandleSetting.
        /// </summary>
        private CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 补丁文件路径
        /// </summary>
        private string _sDevSysTaskFile = string.Empty;

        public PatchInstall()
        {
            _sDevSysTaskFile = String.Empty;
            try
            {
                this.InitializeComponent();
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true); // if exception, then call this.
            }
        }

        /// <summary>
        /// Only the first call stores the parameters and runs InitViewUI; later calls return at
        /// once.
        /// </summary>
        public void InitView(in CyvaRia.Defines.SetupViewDevParams objDevParams, ref CyvaRia.Defines.SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView) { return; }
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                // Runs after the fields are stored, because InitViewUI reads _objDevParams.
                InitViewUI();
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true); // if exception, then call this.
            }
        }

        /// <summary>
        /// Only install and uninstall are handled; with any other operation type, neither business
        /// call runs.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._nOperateType == SetupOperateType.PatchInstall)
                {
                    HandlePatchInstallInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.PatchUninstall)
                {
                    HandlePatchUninstallInfos(ref nResult, ref sNotification);
                }
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Returns true once the empty delegate has run on the UI thread, and false only if Invoke
        /// throws.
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

        private void InitViewUI()
        {
            try
            {
                // The uninstall button shows when the firmware version contains the letter p in
                // either case. It is hidden otherwise, including when the device parameters or
                // device info are null.
                if (_objDevParams != null && _objDevParams._objDeviceInfo != null 
                    && StringHelper.Contains(_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.FirmwareVersion, "p", System.StringComparison.OrdinalIgnoreCase))
                {
                    DialogHelper.RefreshUIVisibility(UninstallPatch, true, true, 0.4);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(UninstallPatch, false, true, 0.4);
                }
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                var changeCfgsBtn = sender as Button;
                if (changeCfgsBtn == null) { return; }
                // Install and uninstall share this handler and are told apart by the sender's
                // Name.
                if (changeCfgsBtn.Name.Equals(InstallPatch.Name))
                {
                    string sText = PatchFileText.Text;
                    // A missing or empty path stops here with a notification and leaves the
                    // previous operation type untouched.
                    if (StringHelper.IsEmpty(ref sText) || !File.Exists(PatchFileText.Text))
                    { // not exist file or file path is empty.
                        NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.SetupTask,
        LanguageDefines._objSelectAFile.ToString(), 0);
                        return;
                    }
                    _objDevSetupParams._nOperateType = SetupOperateType.PatchInstall;
                    _sDevSysTaskFile = PatchFileText.Text;
                }
                else if (changeCfgsBtn.Name.Equals(UninstallPatch.Name))
                {
                    // Uninstall needs no file, so _sDevSysTaskFile keeps whatever an earlier
                    // install click stored.
                    _objDevSetupParams._nOperateType = SetupOperateType.PatchUninstall;
                }
                // Reached after either branch. A button matching neither name also reaches it,
                // with the state unchanged.
                SystemSettingsView.HandleClickSetupBtn();
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        private void HandleSelectPatchFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bIsOK = false;
                string sChooseFile = System.String.Empty;
                CynoNia.Model.Wins.FilesManager.GetDstExistedFile(CynoNia.Defines.GlobalDefines._sChooseBinFile, ref bIsOK, ref sChooseFile);
                if (!bIsOK) { return; }
                // This check ignores case, so a picked file such as patch.BIN is accepted into the
                // text box.
                if (!StringHelper.Contains(sChooseFile, ".bin", System.StringComparison.OrdinalIgnoreCase))
                {
                    NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.SetupTask,
                    LanguageDefines._objSelectAFile.ToString(), 0);
                    return;
                }
                PatchFileText.Text = sChooseFile;
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Applies the same visibility rule as InitViewUI, but runs it through UninstallPatch's
        /// dispatcher. That lets a worker thread call it once the firmware version held in
        /// _objDevParams has changed.
        /// </summary>
        public void RefreshPatchedFirmwareUI() // when patch has been installed, refresh patch state.
        {
            try
            {
                UninstallPatch.Dispatcher.Invoke(delegate
                {
                    if (_objDevParams != null && _objDevParams._objDeviceInfo != null
                    && StringHelper.Contains(_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.FirmwareVersion, "p", System.StringComparison.OrdinalIgnoreCase))
                    {
                        DialogHelper.RefreshUIVisibility(UninstallPatch, true, true, 0.4);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(UninstallPatch, false, true, 0.4);
                    }
                }
               );
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        private int HandlePatchInstallInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // A patch is installed through the firmware upgrade call, which gets the path
                // stored by the install click.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleUpgradeFirmwareInfos(ref nResult, ref sNotification, ref _objDevParams, _sDevSysTaskFile);
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return nResult;
        }

        private int HandlePatchUninstallInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Takes no file; only the device parameters are passed.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleUninstallPatchInfos(ref nResult, ref sNotification, ref _objDevParams);
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return nResult;
        }
    }
}

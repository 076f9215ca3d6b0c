/*
 * A device-settings panel that lets the user pick a .bin patch file and then install it on the
 * device, or uninstall the current patch. The host first calls InitView to hand over the device
 * parameters and the shared common parameters. When a button is pressed, CheckIfCanProcess
 * validates the request and records the operation type in the shared parameters, along with the
 * file path for an install. HandlePatchSettings later reads that operation type back and calls the
 * matching DevSetSystemBusiness routine. Every method catches its own exceptions and passes them
 * to ExceptionHelper instead of rethrowing them.
 */
using IVYAppSkin;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using Renderer.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.SystemChildViews
{
    /// <summary>
    /// PatchInstall.xaml 的交互逻辑
    /// </summary>
    public partial class PatchInstall : UserControl
    {
        #region Private fields

        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Path or address of the file chosen for the device
        /// </summary>
        private string _sDevSysRestoreFile;
        #endregion


        #region Public Methods(Views For HomeWnd)

        public PatchInstall()
        {
            // Starts empty and is set only in CheckIfCanProcess, after the file has been checked
            // to exist.
            _sDevSysRestoreFile = string.Empty;

            try
            {
                InitializeComponent();
            }
            catch (Exception err)
            {
                // Exceptions from loading the XAML are reported, not propagated, so the
                // constructor always returns.
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                // Keeps the host's common-params object, so the operation type written later in
                // CheckIfCanProcess can be read back through it by HandlePatchSettings.
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }
        #endregion


        #region Private methods

        private void InitViewUI()
        {

        }

        /// <summary>
        /// The responsibility for controlling the ui of setup button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        public bool CheckIfCanProcess(string sButtonName)
        {
            bool delbRet = false;

            try
            {
                // A null button name throws here; the exception is caught and the method returns
                // false. A name matching neither button also returns false and leaves the
                // operation type unchanged.
                if (sButtonName.Equals(InstallPatch.Name))
                {
                    string delsTempDir = PatchFileText.Text;
                    // Rejects an empty text box or a path that does not exist on disk, and does so
                    // before the operation type is touched.
                    if(StringHelper.IsEmpty(ref delsTempDir) || !System.IO.File.Exists(PatchFileText.Text))
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objSelectAFile.ToString());
                        return false;
                    }

                    _objDevSetupParams._nOperateType = SetupOperateType.PatchInstall;
                    // The path is captured at check time, so editing the text box afterwards does
                    // not change which file HandlePatchInstallInfos sends.
                    _sDevSysRestoreFile = PatchFileText.Text;
                    delbRet = true;
                }
                else if (sButtonName.Equals(UninstallPatch.Name))
                {
                    _objDevSetupParams._nOperateType = SetupOperateType.PatchUninstall;
                    delbRet = true;
                }
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return delbRet;
        }

        public void RefreshDeviceInfosSync()
        {
            try
            {
                // Only the first two levels are null-checked; a null deeper in the chain throws,
                // is caught, and leaves the button's visibility as it was. The match ignores case,
                // so a version string such as "V4.0P1" shows the uninstall button.
                if(_objDevParams != null && _objDevParams._objDeviceInfo != null && StringHelper.Contains(_objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.FirmwareVersion, "p",  System.StringComparison.OrdinalIgnoreCase))
                {
                    DialogHelper.RefreshUIVisibility(UninstallPatch, true, true, 0.4);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(UninstallPatch, false, true, 0.4);
                }
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        void HandleSelectPatchFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool delbRet = false;
                string delsChooseFile = "";
                // When the helper reports false through delbRet, the method returns and the text
                // box keeps its previous value.
                FilesManager.GetDstExistedFile(GlobalDefines._sChooseBinFile, ref delbRet, ref delsChooseFile);

                if (!delbRet)
                {
                    return;
                }

                // This is a substring test, not an extension test, so a name like "a.bin.txt" also
                // passes.
                if (!StringHelper.Contains(delsChooseFile, ".bin", StringComparison.OrdinalIgnoreCase))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objSelectAFile.ToString());
                    return;
                }

                PatchFileText.Text = delsChooseFile;
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }
        }

        public int HandlePatchSettings(ref int nResult, ref string sNotification)
        {
            try
            {
                // Any operation type other than the two patch types does nothing, and nResult is
                // returned as it came in.
                if (_objDevSetupParams._nOperateType == SetupOperateType.PatchInstall)
                {
                    HandlePatchInstallInfos(ref nResult, ref sNotification);
                }
                else if(_objDevSetupParams._nOperateType == SetupOperateType.PatchUninstall)
                {
                    HandlePatchUninstallInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }
        #endregion


        private int HandlePatchInstallInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // An install is sent as a firmware upgrade using the path stored by
                // CheckIfCanProcess.
                DevSetSystemBusiness.HandleUpgradeFirmwareInfos(ref nResult, ref sNotification, ref _objDevParams, _sDevSysRestoreFile);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }

        private int HandlePatchUninstallInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetSystemBusiness.HandleUninstallPatchInfos(ref nResult, ref sNotification, ref _objDevParams);
            }
            catch (Exception err)
            {
                ExceptionHelper.ExceptionParser(false, ref err, true);
            }

            return nResult;
        }
    }
}

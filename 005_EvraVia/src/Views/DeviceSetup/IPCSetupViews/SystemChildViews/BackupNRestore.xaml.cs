/*
 * Backs up a device's system configuration to a chosen file, or imports one back, as a child view
 * of the system settings page. InitView stores the device and common setup parameters once. A
 * button click then records the operation type and target file path and calls
 * SystemSettingsView.HandleClickSetupBtn. HandleSetting later reads that operation type and passes
 * the stored parameters and path to DevSetSystemBusiness, so the click must come first for the
 * right branch to run. Each method catches its own exceptions and hands them to
 * ExceptionHelper.ExceptionParser instead of letting them escape.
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
    /// Interaction logic for BackupNRestore.xaml
    /// </summary>
    public partial class BackupNRestore : UserControl
    {
        /// <summary>
        /// Set by the first InitView call, so later calls leave the stored parameters untouched.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Passed by ref to the business calls, which can therefore change what this field refers
        /// to.
        /// </summary>
        private CyvaRia.Defines.SetupViewDevParams _objDevParams;
        /// <summary>
        /// Holds _nOperateType, which HandleClickSetupBtn writes and HandleSetting reads to choose
        /// between backup and import.
        /// </summary>
        private CyvaRia.Defines.SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 备份或导入的文件路径
        /// </summary>
        private string _sDevSysTaskFile = string.Empty;

        public BackupNRestore()
        {
            // Cleared before InitializeComponent, so the path is empty even if loading the XAML
            // throws.
            _sDevSysTaskFile = System.String.Empty;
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
        /// Only the first call takes effect; a second call returns before any field is overwritten,
        /// even if it passes different parameters.
        /// </summary>
        public void InitView(in CyvaRia.Defines.SetupViewDevParams objDevParams, ref CyvaRia.Defines.SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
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
        /// Runs only the operation the last click recorded; with any other operation type, nResult
        /// and sNotification stay as they came in.
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._nOperateType == SetupOperateType.BackupConfig)
                {
                    HandleBackupConfigsInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.ImportConfig)
                {
                    HandleImportConfigsInfos(ref nResult, ref sNotification);
                }
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the delegate synchronously on the UI thread, so this returns true
        /// once that delegate has run and false only if the call throws; nothing is read from the
        /// view.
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
                // Both buttons share this handler, and they are told apart by comparing the
                // sender's Name with the named XAML elements.
                var changeCfgsBtn = sender as Button;
                if (changeCfgsBtn == null) { return; }
                if (changeCfgsBtn.Name.Equals(BackupSysInfos.Name))
                {
                    bool bIsOK = false;
                    string sSavePath = "";
                    DevInfoInDb s_objDevInfo = null;
                    // The ?. in the next call lets a null device record pass null to the save
                    // dialog as the suggested key instead of throwing.
                    _objDevParams.GetDevInfoInDb(ref s_objDevInfo);
                    CynoNia.Model.Wins.FilesManager.GetSaveFilePath(CynoNia.Defines.GlobalDefines._sChooseBinFile,
                    s_objDevInfo?.DevOperateUniqueKey,ref bIsOK,ref sSavePath);
                    // A cancelled save dialog returns here, before the operation type or path
                    // change, so nothing is started.
                    if (!bIsOK)
                    {
                        return;
                    }
                    _objDevSetupParams._nOperateType = SetupOperateType.BackupConfig;
                    _sDevSysTaskFile = sSavePath;
                }
                else if (changeCfgsBtn.Name.Equals(ImportSysInfos.Name))
                {
                    string sText = ImportSysInfosFile.Text;
                    // Import only needs an existing file at the typed path; the .bin check happens
                    // when a file is picked through HandleSelectRestoreFile.
                    if (StringHelper.IsEmpty(ref sText) || !File.Exists(ImportSysInfosFile.Text))
                    { // not exist file or file path is empty.
                        NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.SetupTask,
                        LanguageDefines._objSelectAFile.ToString(),0);
                        return;
                    }
                    _objDevSetupParams._nOperateType = SetupOperateType.ImportConfig;
                    _sDevSysTaskFile = ImportSysInfosFile.Text;

                }
                // Both branches reach this call. A button matching neither name also reaches it,
                // and then the operation type and path stay as they were.
                SystemSettingsView.HandleClickSetupBtn();
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        private void HandleSelectRestoreFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bIsOK = false;
                string sChooseFile = System.String.Empty;
                CynoNia.Model.Wins.FilesManager.GetDstExistedFile(CynoNia.Defines.GlobalDefines._sChooseBinFile, ref bIsOK, ref sChooseFile);
                if (!bIsOK) { return; }
                // string.Contains is ordinal and case-sensitive here, so a picked file such as
                // cfg.BIN is rejected and a notification is shown instead.
                if (!sChooseFile.Contains(".bin"))
                {
                    NotificationViewModule.TranslateMsgToNotify(CynoNia.Defines.VMSTaskType.SetupTask,
                    LanguageDefines._objSelectAFile.ToString(), 0);
                    return;
                }
                ImportSysInfosFile.Text = sChooseFile;
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        private int HandleBackupConfigsInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                string sDevUnikey = _objDevParams._sDevUniqueKey;
                // Without a device key or device info, no backup is attempted and the fixed code
                // is returned straight away.
                if (StringHelper.IsEmpty(ref sDevUnikey) || _objDevParams._objDeviceInfo == null)
                {
                    return 267386882;
                }
                // Device information is fetched again before the backup call, so the backup works
                // on current device data.
                CyvaRia.SDKHelper.DeviceInfoManager.GetDeviceInfos(sDevUnikey, true, false, false);
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleBackupConfigsInfos(ref nResult, ref sNotification, ref _objDevParams, _sDevSysTaskFile, false);
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return nResult;
        }

        private int HandleImportConfigsInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Uses the path stored by the import click; HandleSetting only gets here after
                // that click has set ImportConfig.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleImportConfigsInfos(ref nResult, ref sNotification, ref _objDevParams, _sDevSysTaskFile);
            }
            catch (System.Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            return nResult;
        }
    }
}

/*
 * A WPF panel that backs up a device's configuration to a chosen file or imports a configuration
 * from a chosen .bin file. The parent settings view receives the button click. CheckIfCanProcess,
 * given the clicked button's name, picks the file path, stores it in _sDevSysRestoreFile and
 * writes the matching operate type into _objDevSetupParams. HandleBackupNRestoreSettings later
 * reads that operate type and hands the stored path to the backup or import business call, so the
 * check must run first. Every method catches exceptions and passes them to ExceptionHelper instead
 * of rethrowing.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using VMSDatabase.Model.Database;
using EvraVia.ViewsModule;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.SystemChildViews
{
    /// <summary>
    /// BackupNRestore.xaml 的交互逻辑
    /// </summary>
    public partial class BackupNRestore : UserControl
    {
        /// <summary>
        /// Device parameters given in InitView; the panel reads the device's database record from
        /// them, and the business calls take them by ref.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Holds the operate type that CheckIfCanProcess writes and HandleBackupNRestoreSettings
        /// reads.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Path or address of the file chosen for the device
        /// </summary>
        private string _sDevSysRestoreFile;

        public BackupNRestore()
        {
            // Starts empty rather than null, so a business call made before any successful check
            // receives an empty path.
            _sDevSysRestoreFile = string.Empty;
            try
            {
                // A failure here is logged and swallowed, so the control can exist without its
                // XAML elements.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 初始化界面参数
        /// </summary>
        /// <param name="objDevParams">设备参数</param>
        /// <param name="objSetupViewCommonParams">设置界面参数</param>
        public void InitView(in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitViewUI()
        {
        }
        /// <summary>
        /// 点击操作按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // The parent settings view handles the click, using the sender button.
                SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 操作前进行检查界面
        /// </summary>
        /// <param name="sButtonName">按钮名称</param>
        /// <returns>可不可进行该项操作</returns>
        public bool CheckIfCanProcess(string sButtonName)
        {
            // Stays false unless one branch completes, so an unknown button name, a cancelled
            // choice, a failed check or an exception all return false.
            bool bCanReboot = false;
            try
            {
                // Buttons are told apart by their XAML element Name, not by reference.
                if (sButtonName.Equals(BackupSysInfos.Name))
                {
                    bool isSuccess = false;
                    string filePath = "";
                    DevInfoInDb devInfo = null;
                    // devInfo stays null if no record is found, and the ?. below then passes a
                    // null key to the save-path lookup.
                    _objDevParams.GetDevInfoInDb(ref devInfo);
                    // Obtains a target path for the backup file under the bin-file location, keyed
                    // by the device's operate key; when isSuccess stays false nothing below runs.
                    FilesManager.GetSaveFilePath(GlobalDefines._sChooseBinFile,
                        devInfo?.DevOperateUniqueKey, ref isSuccess, ref filePath);
                    if (!isSuccess)
                    {
                        return bCanReboot;
                    }

                    // The operate type and path are written only after a path was obtained, so a
                    // cancelled choice leaves the earlier values in place.
                    _objDevSetupParams._nOperateType = SetupOperateType.BackupConfig;
                    _sDevSysRestoreFile = filePath;
                    bCanReboot = true;
                }
                else if (sButtonName.Equals(ImportSysInfos.Name))
                {
                    var sNotification = ImportSysInfosFile.Text;
                    // The text must be non-empty and name an existing file; otherwise a "select a
                    // file" notice is shown and false is returned.
                    if (StringHelper.IsEmpty(ref sNotification) || !File.Exists(ImportSysInfosFile.Text))
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask,
                            LanguageDefines._objSelectAFile.ToString());
                        return bCanReboot;
                    }

                    _objDevSetupParams._nOperateType = SetupOperateType.ImportConfig;
                    // The path is taken from the text box at check time, not at selection time.
                    _sDevSysRestoreFile = ImportSysInfosFile.Text;
                    bCanReboot = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bCanReboot;
        }

        /// <summary>
        /// 选择重建文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSelectRestoreFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSuccess = false;
                string filePath = "";
                // Asks for an existing file; a cancelled choice returns without touching the text
                // box.
                FilesManager.GetDstExistedFile(GlobalDefines._sChooseBinFile, ref isSuccess, ref filePath);
                if (!isSuccess)
                {
                    return;
                }

                // A case-insensitive substring test, so "cfg.BIN" passes, as does any path
                // containing ".bin" anywhere.
                if (!StringHelper.Contains(filePath, ".bin", StringComparison.OrdinalIgnoreCase))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask,
                        LanguageDefines._objSelectAFile.ToString());
                    return;
                }

                // Only a path that passed the test reaches the text box, which CheckIfCanProcess
                // reads for import.
                ImportSysInfosFile.Text = filePath;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 处理备份配置信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification">通知信息</param>
        /// <returns></returns>
        private int HandleBackupConfigsInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // The business call fills nResult and sNotification for the caller and takes the
                // device parameters by ref.
                DevSetSystemBusiness.HandleBackupConfigsInfos(ref nResult, ref sNotification,
                    ref _objDevParams, _sDevSysRestoreFile);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // On an exception the caller's incoming nResult comes back unchanged.
            return nResult;
        }

        /// <summary>
        /// 处理导入配置信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification">通知信息</param>
        /// <returns></returns>
        private int HandleImportConfigsInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Imports the file whose path CheckIfCanProcess stored; results come back through
                // nResult and sNotification.
                DevSetSystemBusiness.HandleImportConfigsInfos(ref nResult, ref sNotification,
                    ref _objDevParams, _sDevSysRestoreFile);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        /// <summary>
        /// 处理备份还原信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification">通知信息</param>
        /// <returns></returns>
        public int HandleBackupNRestoreSettings(ref int nResult, ref string sNotification)
        {
            try
            {
                // Any other operate type leaves nResult and sNotification as the caller passed
                // them.
                if (_objDevSetupParams._nOperateType ==
                    SetupOperateType.BackupConfig)
                {
                    HandleBackupConfigsInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType ==
                         SetupOperateType.ImportConfig)
                {
                    HandleImportConfigsInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
    }
}

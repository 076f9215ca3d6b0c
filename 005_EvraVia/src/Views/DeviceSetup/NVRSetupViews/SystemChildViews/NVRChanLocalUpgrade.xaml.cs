/*
 * A WPF panel that lists a recorder's channels and either upgrades the selected online channels
 * from a local .bin file or downloads firmware to a chosen path. The Loaded event and the manual
 * refresh button reload the device parameters from the parent settings view and rebuild the
 * channel list from the device's base infos. The upgrade and download buttons store a file path
 * and an operate type, then forward the click to the settings view. The static
 * HandleUpgradeSettings reaches the panel through a static reference to the last constructed
 * instance and calls UpgradeSettings, which dispatches on the operate type. For an upgrade, the
 * selected channels are packed into an int bit mask whose layout depends on the SDK type.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.Protocol.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using VMSDatabase.Model.Database;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.Views.DeviceInfoRelated;
using Newtonsoft.Json.Linq;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.SystemChildViews
{
    /// <summary>
    /// NVRChanLocalUpgrade.xaml 的交互逻辑
    /// </summary>
    public partial class NVRChanLocalUpgrade : UserControl
    {
        /// <summary>
        /// Set only after InitializeComponent succeeds; with several instances, only the most
        /// recently constructed one is reachable from the static entry point.
        /// </summary>
        private static NVRChanLocalUpgrade _objNVRChanLocalUpgrade;
        /// <summary>
        /// Device parameters; reloaded by ref from the settings view each time the channel list is
        /// rebuilt.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Holds the operate type set by the upgrade and download buttons and read by
        /// UpgradeSettings, plus the SDK type that selects the mask layout.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        private NVRDeviceInfoWnd _objNVRDevInfoWnd;

        /// <summary>
        /// Path or address of the file chosen for the device
        /// </summary>
        private string _sDevSysRestoreFile;

        /// <summary>
        /// Channels of the recorder shown in the channel list
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<NVRChannelInfo> _listNVRChanInfos;
        /// <summary>
        /// Channels keyed by int as returned by the base infos; its values are the same objects
        /// added to _listNVRChanInfos, so renaming them here also renames them in the list.
        /// </summary>
        private ConcurrentDictionary<int, NVRChannelInfo> _dicNVRChanList;

        public NVRChanLocalUpgrade()
        {
            // Created once and later only cleared and refilled, so the ItemsSource binding keeps
            // pointing at the same collection.
            _listNVRChanInfos = new System.Collections.ObjectModel.ObservableCollection<NVRChannelInfo>();
            _sDevSysRestoreFile = string.Empty;
            try
            {
                InitializeComponent();
                _objNVRChanLocalUpgrade = this;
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
        
        /// <summary>
        /// Parameterless reload: it fetches the parameters from the settings view instead of
        /// receiving them, then rebuilds the list, then binds the UI, in that order.
        /// </summary>
        private void InitView()
        {
            try
            {
                SystemSettingsView.GetNVRChanLocalUpgradeParams(ref _objDevParams, ref _objDevSetupParams);
                _objNVRDevInfoWnd = LiveDevListModule.GetNVRDeviceInfoWnd(_objDevParams._sDevUniqueKey);

                _listNVRChanInfos.Clear();
                BaseInfosFromDev objBaseInfosFromDev = null;
                // If the parameters or the base infos are null, the dictionary ends up null and
                // the list stays empty.
                _objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev);
                _dicNVRChanList = objBaseInfosFromDev?.GetNVRChanList();
                if (_dicNVRChanList != null)
                {
                    foreach (var nvrChanPair in _dicNVRChanList)
                    {
                        try
                        {
                            // Display names are 1-based: Channel 0 becomes "CH 1", Channel 7
                            // becomes "CH 8".
                            nvrChanPair.Value.ChanName = "CH " + (nvrChanPair.Value.Channel + 1);
                            _listNVRChanInfos.Add(nvrChanPair.Value);
                        }
                        catch (Exception ex)
                        {
                            // A failure on one channel skips only that channel; the rest are still
                            // added.
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                }

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        
        private void InitViewUI()
        {
            try
            {
                // Dispatcher.Invoke runs the binding synchronously on the control's UI thread,
                // whichever thread called it.
                DevChannelList.Dispatcher.Invoke(delegate
                {
                    DevChannelList.ItemsSource = _listNVRChanInfos;
                    DeviceSetupModule objDeviceSetupModule;
                    // DataContext is replaced only when a setup module instance is available;
                    // otherwise the previous one stays.
                    if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                    {
                        DataContext = objDeviceSetupModule;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 选择升级文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleBrowserUpgradeFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSuccess = false;
                string filePath = "";
                // Asks for an existing file; a cancelled choice leaves the text box unchanged.
                FilesManager.GetDstExistedFile(GlobalDefines._sChooseBinFile, ref isSuccess, ref filePath);
                if (!isSuccess)
                {
                    return;
                }

                // A case-insensitive substring test, so "fw.BIN" passes, as does any path
                // containing ".bin" anywhere.
                if (!StringHelper.Contains(filePath, ".bin", StringComparison.OrdinalIgnoreCase))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask,
                        LanguageDefines._objSelectAFile.ToString());
                    return;
                }

                LocalUpgradeFileText.Text = filePath;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleUpgrade(object sender, RoutedEventArgs e)
        {
            try
            {
                // The path is read from the text box at click time, and only emptiness is checked
                // here, not whether the file exists.
                _sDevSysRestoreFile = LocalUpgradeFileText.Text;
                if (StringHelper.IsEmpty(ref _sDevSysRestoreFile))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask,
                        LanguageDefines._objSelectUpdateFile.ToString());
                    return;
                }

                // The operate type is set before the click is forwarded so that UpgradeSettings
                // takes the upgrade branch.
                _objDevSetupParams._nOperateType = SetupOperateType.NVRChanLocalUpgrade;
                SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 操作升级信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification">通知信息</param>
        /// <returns></returns>
        public static int HandleUpgradeSettings(ref int nResult, ref string sNotification)
        {
            try
            {
                // Before any instance exists, the caller's incoming nResult is returned and
                // nothing runs.
                if (_objNVRChanLocalUpgrade == null)
                {
                    return nResult;
                }

                _objNVRChanLocalUpgrade.UpgradeSettings(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }

        /// <summary>
        /// 操作升级信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification">通知信息</param>
        /// <returns></returns>
        public int UpgradeSettings(ref int nResult, ref string sNotification)
        {
            try
            {
                // Without device parameters or device info, nothing runs and nResult comes back
                // unchanged.
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null)
                {
                    return nResult;
                }

                // Any other operate type leaves nResult and sNotification as passed in.
                if (_objDevSetupParams._nOperateType == SetupOperateType.NVRChanLocalUpgrade)
                {
                    HandleUpgradeFirmwareInfos(ref nResult, ref sNotification);
                }
                else if (_objDevSetupParams._nOperateType == SetupOperateType.DownloadFirmware)
                {
                    HandleDownloadFirmwareInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        
        private void HandleManualGetDevList(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads the parameters and the channel list before querying the device.
                InitView();

                {
                    // Queries the device's added and not-added camera lists; the result variables
                    // are local to this block.
                    int nResult = 1;
                    int nCode = 0;
                    var sNotification = string.Empty;
                    DeviceDefines.NVRSearchedIPCList objAddedIPCList = new DeviceDefines.NVRSearchedIPCList();
                    DeviceDefines.NVRSearchedIPCList objNotAddedIPCList = new DeviceDefines.NVRSearchedIPCList();
                    DevSetBasicBusiness.HandleGetAddedIPCList(ref nResult, ref nCode, ref sNotification,
                        ref _objDevParams, ref objAddedIPCList, ref objNotAddedIPCList);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on each Loaded event, so the channel list is rebuilt every time the panel
                // is shown again.
                InitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理下载固件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClickDownloadFirmware(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSuccess = false;
                string filePath = "";
                string sFileDir = GlobalDefines._sChooseBinFile;
                DevInfoInDb devInfo = null;
                _objDevParams.GetDevInfoInDb(ref devInfo);
                // Obtains a target path under the bin-file location, keyed by the device's operate
                // key; on failure the operate type and path stay as they were.
                FilesManager.GetSaveFilePath(sFileDir, devInfo?.DevOperateUniqueKey, ref isSuccess, ref filePath);
                if (!isSuccess)
                {
                    return;
                }

                _objDevSetupParams._nOperateType = SetupOperateType.DownloadFirmware;
                _sDevSysRestoreFile = filePath;
                SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        
        /// <summary>
        /// 处理下载固件信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleDownloadFirmwareInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Passed as the single-channel flag to the download business call.
                var isOneChan = true;
                DevSetSystemBusiness.HandleDownloadFirmwareInfos(ref nResult, ref sNotification,
                     ref _objDevParams, isOneChan, _sDevSysRestoreFile);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
        
        /// <summary>
        /// 处理升级固件信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleUpgradeFirmwareInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Bit mask of the selected channels; only channels that are both online (nonzero)
                // and selected contribute.
                int nChanSel = 0;
                foreach (var objViewItem in _listNVRChanInfos)
                {
                    if (objViewItem.online == 0 || !objViewItem.IsSelected)
                    {
                        continue;
                    }

                    // For this SDK type, channels are shifted up by one: selecting Channel 0 and
                    // Channel 2 gives bits 1 and 3, so the mask is 2 + 8 = 10.
                    if (_objDevSetupParams._nDevSDKType == DevSDKType.DevSDKType_IVY_YUNHE)
                    {
                        // Int mask: channel 30 takes bit 31 (a negative mask, still valid). Channel
                        // 31 and up have no bit, and are left out rather than wrapping to bit 0.
                        if (objViewItem.Channel + 1 < 32)
                        {
                            nChanSel += (1 << (objViewItem.Channel + 1));
                        }
                    }
                    else
                    {
                        // Other SDK types use the channel number directly: selecting Channel 0 and
                        // Channel 2 gives 1 + 4 = 5.
                        nChanSel += (1 << (objViewItem.Channel));
                    }
                }

                // With no contributing channel, the method returns 1 with a "select a device"
                // notice and never calls the upgrade.
                if (nChanSel == 0)
                {
                    sNotification = LanguageDefines._objDeviceSelect.ToString();
                    return 1;
                }

                // Sends a system-type upgrade of the stored file to the channels in the mask; the
                // outcome comes back through nResult and sNotification.
                DevSetSystemBusiness.HandleIVYUpgrade(
                    PrivProtocolSdkCmdEx.IVYUpgradeEx, ALVOVIA_UPGRADE_TYPE.ALVOVIA_UPGRADE_TYPE_SYS,
                    _sDevSysRestoreFile,
                    ref nResult, ref sNotification, ref _objDevParams, nChanSel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
    }
}

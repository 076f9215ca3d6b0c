/*
 * Shows whether newer firmware is available for a device or for an NVR's channels, and starts the
 * online upgrade. InitView stores the parameters, decides whether this is a channel upgrade and
 * calls InitViewUI, which picks a details JSON string from the device flags and parses it either
 * as a firmware list or as a single NVR firmware record. Parsing fills the version and notice
 * texts and _sDownloadBinUrl. GetUICfgs reports whether a URL was found, and HandleSetting sends
 * that URL, plus a channel value for channel upgrades, to
 * DevSetSystemBusiness.HandleOnlineUpgrade.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;
using CynoNia.Defines.DeviceDefines;
using EvraVia.ViewsModule.WebModule.CloudBusiness;

namespace EvraVia.Views.DeviceSetup.IpcNvrCommonViews
{
    public partial class SystemOnlineUpgrade : UserControl
    {
        private bool _bIsInitedView = false;
        /// <summary>
        /// True only when the caller asked for a channel upgrade and the device is not an IPC; it
        /// selects which details string is parsed and whether a channel value is sent.
        /// </summary>
        private bool _bIsNVRChanOnlineUpgrade;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// 设备在线升级的详细信息
        /// </summary>
        private string _sDevOnlineUpgradeDetails = string.Empty;

        /// <summary>
        /// 用于下载升级的完整对应url信息
        /// </summary>
        private string _sDownloadBinUrl = string.Empty;

        //存储从云端获取的固件升级信息
        private IVYOnlineUpgradeCloudInfos _objIVYOnlineUpgradeCloudInfos;

        //存储NVR云端业务信息
        private IVYNVROnlineUpgradeCloudInfos _objIVYNVROnlineUpgradeCloudInfos;

        public SystemOnlineUpgrade()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// init view data
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        /// <param name="bIsNVRChanOnlineUpgrade"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, bool bIsNVRChanOnlineUpgrade)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                // An IPC never takes the channel path, even if the caller passes true; if no flags
                // object is returned, the caller's value is kept.
                _bIsNVRChanOnlineUpgrade = objDevFlagsFromVMS != null && objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC ? false : bIsNVRChanOnlineUpgrade;

                // There is no once-only guard here, so every InitView call clears and re-parses
                // the upgrade details.
                InitViewUI();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// handle setting UI
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                HandleUpgradeFirmwareInfos(ref nResult, ref sNotification);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// get ui configs to save
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                //保存相关配置
                this.Dispatcher.Invoke(() =>
                {
                    // Succeeds only when parsing left a non-empty download URL, which is the case
                    // only when an upgrade entry was taken.
                    bIsOK = !StringHelper.IsEmpty(ref _sDownloadBinUrl);
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public void InitViewUI()
        {
            // Starts as already newest, so the no-upgrade item is shown unless a parser clears
            // this; the finally block applies it on every exit, including the early returns.
            var bIsNewestVersion = true;
            // Cleared first so a URL from an earlier parse cannot remain when the new details
            // offer none.
            _sDownloadBinUrl = string.Empty;

            try
            {
                //设置系统升级对话框中的升级过程状态
                DeviceSetupModule objDeviceSetupModule = null;

                // Each rebuild puts the shared upgrade status back to InitStatus;
                // HandleUpgradeFirmwareInfos later moves it to LoadingProgress.
                if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null)
                    objDeviceSetupModule._SetupWindowUpgradeStatus = SetupWindowUpgradeStatus.InitStatus;

                DevInfoInDb objDevInfoInDb = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevInfoInDb(ref objDevInfoInDb);
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                _ = objDevInfoInDb;
                // Non-channel views parse the device details and channel views the channel
                // details; with no flags object the string is null and both parsers return early.
                _sDevOnlineUpgradeDetails = !_bIsNVRChanOnlineUpgrade ? objDevFlagsFromVMS?._sDevOnlineUpgradeDetails :
                                                                        objDevFlagsFromVMS?._sNVRChanOnlineUpgradeDetails;

                // IPCs and channel upgrades use the list parser, which sets the current-version
                // text itself; any other device uses the single-record parser, and the current
                // version is built here.
                if (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC)
                {
                    //分析IPC APP 或者是遵循APP逻辑的IPC
                    AnalysisIPCOrNVRChanUpgradeInfos(in objDevInfoInDb, in objDevFlagsFromVMS, ref bIsNewestVersion);

                    return;
                }

                if (_bIsNVRChanOnlineUpgrade)
                {
                    AnalysisIPCOrNVRChanUpgradeInfos(in objDevInfoInDb, in objDevFlagsFromVMS, ref bIsNewestVersion);

                    return;
                }

                AnalysisNVRUpgradeInfos(in objDevInfoInDb, ref bIsNewestVersion);
                // For example, hardware "H1" and firmware "F2" display as "H1_F2".
                CurrentFirmwareText.Text = $"{objDevInfoInDb?.HardwareVersion}_{objDevInfoInDb?.FirmwareVersion}";
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            finally
            {
                try
                {
                    // Shows or hides NoOnlineUpgradeItem according to bIsNewestVersion.
                    DialogHelper.RefreshUIVisibility(NoOnlineUpgradeItem, bIsNewestVersion, false, 0.4);
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
        }

        /// <summary>
        /// 分析IPC
        /// </summary>
        /// <param name="objDevInfoInDb"></param>
        /// <param name="objDevFlagsFromVMS"></param>
        /// <param name="bIsNewestVersion"></param>
        private void AnalysisIPCOrNVRChanUpgradeInfos(in DevInfoInDb objDevInfoInDb, in DevFlagsFromVMS objDevFlagsFromVMS, ref bool bIsNewestVersion)
        {
            try
            {
                // With no details the URL stays empty and bIsNewestVersion stays true, so the view
                // reports no upgrade.
                if (StringHelper.IsEmpty(ref _sDevOnlineUpgradeDetails))
                    return;

                _objIVYOnlineUpgradeCloudInfos = JsonConvert.DeserializeObject<IVYOnlineUpgradeCloudInfos>(_sDevOnlineUpgradeDetails);

                // An empty or missing firmware list is handled the same way as missing details.
                if (_objIVYOnlineUpgradeCloudInfos == null || _objIVYOnlineUpgradeCloudInfos.firmwareList == null || _objIVYOnlineUpgradeCloudInfos.firmwareList.Count <= 0)
                    return;

                //IPC不是只有一个，IPC属于系列产品，会根据不同的配置产生不同的部件
                bool bMatch = false;
                var nUpgradeType = 0;

                foreach (IVYOnlineUpgradeCloudInfo objOnlineUpgradeCloudInfo in _objIVYOnlineUpgradeCloudInfos.firmwareList)
                {
                    try
                    {
                        // Entries whose active is false are skipped; the first other entry is used
                        // and the loop ends.
                        if (objOnlineUpgradeCloudInfo?.active == false)
                            continue;

                        AnalysisNoticeText(objOnlineUpgradeCloudInfo?.desc);

                        _sDownloadBinUrl = objOnlineUpgradeCloudInfo?.downloadUri;
                        bMatch = true;
                        // bMatch is always true at this point, so any entry that is used marks an
                        // upgrade as available; its version is not compared with the device's.
                        bIsNewestVersion = !bMatch;
                        nUpgradeType = objOnlineUpgradeCloudInfo.type;

                        var sVersionBody = $"{objOnlineUpgradeCloudInfo?.version1}.{objOnlineUpgradeCloudInfo?.version2}.{objOnlineUpgradeCloudInfo?.version3}.{objOnlineUpgradeCloudInfo?.version4}";
                        UpgradeFirmwareText.Text = sVersionBody;

                        break;
                    }
                    catch (Exception exc)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exc, true);
                    }
                }

                // Type 1 shows a hardware version as the current one, other types a firmware
                // version; an IPC shows its own value from the database, and a channel upgrade
                // shows the lowest-version field from the VMS flags.
                if (nUpgradeType == 1)
                {
                    //硬件判断
                    if (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC)
                    {
                        CurrentFirmwareText.Text = objDevInfoInDb?.HardwareVersion;
                        return;
                    }

                    CurrentFirmwareText.Text = objDevFlagsFromVMS?._sNVRChanLowestHardwareVersion;

                    return;
                }

                if (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC)
                {
                    CurrentFirmwareText.Text = objDevInfoInDb?.FirmwareVersion;
                    return;
                }

                CurrentFirmwareText.Text = objDevFlagsFromVMS?._sNVRChanLowestFirmwareVersion;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// 分析NVR或者IPC遵循NVR的业务逻辑进行升级更新
        /// </summary>
        /// <param name="objDevInfoInDb"></param>
        /// <param name="bIsNewestVersion"></param>
        private void AnalysisNVRUpgradeInfos(in DevInfoInDb objDevInfoInDb, ref bool bIsNewestVersion)
        {
            try
            {
                if (StringHelper.IsEmpty(ref _sDevOnlineUpgradeDetails))
                    return;

                _objIVYNVROnlineUpgradeCloudInfos = JsonConvert.DeserializeObject<IVYNVROnlineUpgradeCloudInfos>(_sDevOnlineUpgradeDetails);
                // A missing firmware record leaves the URL empty and the view showing no upgrade.
                if (_objIVYNVROnlineUpgradeCloudInfos == null || _objIVYNVROnlineUpgradeCloudInfos.firmware == null)
                    return;

                IVYNVROnlineUpgradeCloudInfo objIVYNVROnlineUpgradeCloudInfo = _objIVYNVROnlineUpgradeCloudInfos.firmware;
                UpgradeFirmwareText.Text = objIVYNVROnlineUpgradeCloudInfo?.version;
                AnalysisNoticeText(objIVYNVROnlineUpgradeCloudInfo?.desc);

                bool bIsNVRNewerVersion = false;
                // Unlike the list parser, this compares the device's stored hardware and firmware
                // versions with the cloud record, and only a newer version sets the URL and clears
                // bIsNewestVersion.
                CloudDevBusiness.DetectIfIsNewNVRVersion(objDevInfoInDb.HardwareVersion, objDevInfoInDb.FirmwareVersion, in _objIVYNVROnlineUpgradeCloudInfos, ref bIsNVRNewerVersion);

                if (bIsNVRNewerVersion)
                    _sDownloadBinUrl = objIVYNVROnlineUpgradeCloudInfo?.downloadUri;

                bIsNewestVersion = !bIsNVRNewerVersion;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// 分析升级信息
        /// </summary>
        /// <param name="objNotice"></param>
        private void AnalysisNoticeText(object objNotice)
        {
            try
            {
                if (objNotice == null)
                    return;

                // desc must be a JSON object that maps language codes to text; only the "en" entry
                // is shown, and any other shape throws into the catch and leaves the notice text
                // unchanged.
                var objDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(objNotice.ToString());

                if (objDic.ContainsKey("en"))
                    UpgradeNoticeText.Text = StringHelper.TranslateUnicodeBufferToString(objDic["en"]);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// 处理系统升级
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleUpgradeFirmwareInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                //设置系统升级对话框中的升级过程状态
                DeviceSetupModule objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule();

                if (objDeviceSetupModule != null)
                    objDeviceSetupModule._SetupWindowUpgradeStatus = SetupWindowUpgradeStatus.LoadingProgress;

                var nCombinedChanValue = 0;

                if (_bIsNVRChanOnlineUpgrade)
                {
                    DevFlagsFromVMS objDevFlagsFromVMS = null;
                    _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                    // Channel upgrades send the combined value from the flags, or 255 when no
                    // flags object is found; other upgrades send 0.
                    nCombinedChanValue = objDevFlagsFromVMS == null ? 255 : objDevFlagsFromVMS._nNVRChanUpgradeCombinedChanValue;
                }

                // The stored URL is passed as it is, so an empty string goes through when no
                // upgrade entry was found.
                DevSetSystemBusiness.HandleOnlineUpgrade(nCombinedChanValue, _sDownloadBinUrl, ref nResult, ref sNotification, ref _objDevParams);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

            return nResult;
        }

        /// <summary>
        /// 处理升级固件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleUpgradeFirmware(object sender, RoutedEventArgs e)
        {
            try
            {
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                // IPCs go to the IPC settings view's setup handler; every other type goes to the
                // NVR one, which also receives the sender.
                if (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC)
                {
                    EvraVia.Views.DeviceSetup.IPCSetupViews.SystemSettingsView.HandleClickSetupBtn();

                    return;
                }

                EvraVia.Views.DeviceSetup.NVRSetupViews.SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }
    }
}

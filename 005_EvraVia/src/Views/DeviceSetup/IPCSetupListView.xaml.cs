/*
 * Drives the device setup menu list. On construction it fetches the current device's parameters
 * from DevSetupWindow, then copies detection abilities and the upgrade flag onto the shared
 * DeviceSetupModule. On load it makes that module the DataContext, resets its disabled-menu list
 * and hides the menus the device cannot use, in three passes: by ability, by SDK and kit type,
 * then by company. Each hidden entry is both pushed to the module's disabled list and hidden
 * through DialogHelper, so the same menu can be pushed by more than one pass. A menu click reloads
 * the current settings page only when the clicked menu was already selected, and then re-reads the
 * upgrade flag. Every method catches its own exceptions, passes them to ExceptionHelper and does
 * not rethrow them.
 */
using CyvaRia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using CynoNia.SDK;
using CynoNia.Defines;
using EvraVia.ViewsModule.WebModule;
using CynoNia.Model;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.IPCSetupViews;
using EvraVia.Model.WebJobs;

namespace EvraVia.Views.DeviceSetup
{
    /// <summary>
    /// IPCSetupListView.xaml 的交互逻辑
    /// </summary>
    public partial class IPCSetupListView : UserControl
    {
        /// <summary>
        /// Device parameters filled by DevSetupWindow.GetSetupDevParams in PreInitView; every
        /// disable pass and RefreshUpgradeFlag read the device info and flags through this field.
        /// </summary>
        SetupViewDevParams _objDevParams = null;
        SetupViewCommonParams _objDevSetupParams = null;

        /// <summary>
        /// Menu that was selected at the previous load or click. CheckIfSelfRefresh compares it
        /// with the module's new selection to tell a repeat click from a switch. It starts at the
        /// enum's zero value until UserControlLoaded copies _SelectMenu into it.
        /// </summary>
        DeviceSetupMenu _nCurrentMenu = 0;

        /// <summary>
        /// Runs InitializeComponent before PreInitView, so the named menu elements exist by the
        /// time later methods hide them. Any exception is reported and not rethrown, so the control
        /// is still constructed.
        /// </summary>
        public IPCSetupListView()
        {
            try
            {
                this.InitializeComponent();

                PreInitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// Fills both parameter fields and then pushes device capabilities onto the
        /// DeviceSetupModule singleton. If the device abilities cannot be obtained, it returns
        /// before setting the _IsShow flags or the upgrade flag.
        /// </summary>
        void PreInitView()
        {
            try
            {
                // Both out parameters are assigned here, and every later method depends on
                // _objDevParams being set by this call.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);
                DeviceAbilities pDeviceAbilities = null;
                // A null result means no abilities are available. Returning here skips the _IsShow
                // flags and RefreshUpgradeFlag.
                if (_objDevParams._objDeviceInfo.GetDeviceAbilities(ref pDeviceAbilities) is null)
                {
                    return;
                }

                DevFlagsFromVMS pDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref pDevFlagsFromVMS);

                DeviceSetupModule objDSM = DeviceSetupModule.GetDeviceSetupModule();
                if (objDSM is not null)
                {
                    // Capability flags are copied onto the module. The siren linkage entry is
                    // shown only for the SmartWire kit type, e.g. a device whose _nDevKitType is
                    // SmartWire gets _IsShowSirenLinkage = true.
                    objDSM._IsShowHumanDetect = pDeviceAbilities._bHumanBodyAlarmFlagInTotal;
                    objDSM._IsShowCarDetect = pDeviceAbilities._bCarAlarmFlag;
                    objDSM._IsShowHumanTrack = pDeviceAbilities._bHumanTrackFlag;
                    objDSM._IsShowPetDetect = pDeviceAbilities._bPetAlarmFlag;
                    objDSM._IsShowSirenLinkage = pDevFlagsFromVMS._nDevKitType == DevKitType.SmartWire;
                }

                // The module is passed by readonly reference. RefreshUpgradeFlag tolerates a null
                // module, so this call needs no null guard.
                RefreshUpgradeFlag(in objDSM);
            }
            catch (Exception ex) 
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Windows.Controls.RadioButton.set_IsChecked(System.Nullable`1<System.Boolean>)")]
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceSetupModule objDSM = DeviceSetupModule.GetDeviceSetupModule();
                if (objDSM is not null)
                {
                    // Makes the module the binding source for this control. If the module is null,
                    // the existing DataContext is left untouched.
                    this.DataContext = objDSM;
                }
                // Runs before DisableSetupMenus, which pushes into the same disabled-menu list, so
                // each load rebuilds that list through the passes below.
                DeviceSetupModule.ResetDisableMenus();

                DevSetupWindow.CheckUIAtChildLoad();

                if (_objDevParams != null)
                {
                    // The passes run only when PreInitView obtained device parameters.
                    DisableSetupMenus();
                }

                // Records the menu selected at load, which becomes the baseline for the first
                // click handled in CheckIfSelfRefresh.
                _nCurrentMenu = objDSM._SelectMenu;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// Runs the three hiding passes in a fixed order: ability, device type, then OEM. A menu
        /// hidden by an earlier pass stays hidden; later passes only add entries, so some menus
        /// such as CruiseSet or PTZSetting can be pushed twice.
        /// </summary>
        private void DisableSetupMenus()
        {
            try
            {
                if (_objDevParams is null)
                {
                    return;
                }

                DisableSetupMenusByAbility();

                DisableSetupMenusByDeviceType();

                DisableSetupMenuByOEMDesign();
            }
            catch (Exception ex) 
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        //OEM及环境等定制化设计
        private void DisableSetupMenuByOEMDesign()
        {
            try
            {
                VMSCompany nCompany = VMSCompany.VMSBegin;
                switch (nCompany)
                {
                    case VMSCompany.PR:
                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevOnvif);
                        DialogHelper.RefreshUIVisibility(OnvifMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRSwitch);
                        DialogHelper.RefreshUIVisibility(NVRSwitchMenu, bIsShow: false);
                        break;

                    case VMSCompany.Norvenix:
                        if (DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo))
                        {
                            DevFlagsFromVMS pDevFlags = null;
                            // The getter's return value is checked first. Because &&
                            // short-circuits, _nDevKitType is read only when flags were returned.
                            if (_objDevParams?.GetDevFlagsFromVMS(ref pDevFlags) != null && pDevFlags._nDevKitType == DevKitType.SmartWire)
                            {
                                DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SmartDetect);
                                DialogHelper.RefreshUIVisibility(SmartAIMenu, bIsShow: false);

                                DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.MotionDetect);
                                DialogHelper.RefreshUIVisibility(MotionDetectMenu, bIsShow: false);
                            }
                        }
                        break;

                    case VMSCompany.VMSBegin:
                        break;
                }

                // This check sits outside the switch, so it applies to every company value except
                // VMSBegin, including companies with no case above.
                if (nCompany!= VMSCompany.VMSBegin)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SystemOnlineUpgrade);
                    DialogHelper.RefreshUIVisibility(OnlineUpgradeMenu, bIsShow: false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Hides menus by SDK type and kit type. It returns early when the device info or either
        /// base-info getter yields null, and in that case no menu is hidden by this pass.
        /// </summary>
        void DisableSetupMenusByDeviceType()
        {
            try 
            {
                if (!DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo))
                {
                    return;
                }

                BaseInfosFromDev pBaseInfosFromDev = null;
                DevFlagsFromVMS pDevFlagsFromVMS = null;
                // A ref local aliasing the field, so both getters below run against the device
                // info's own _objBaseInfos and not a copy.
                ref DevBaseInfos objBaseInfos = ref _objDevParams._objDeviceInfo._objBaseInfos;

                if (objBaseInfos.GetDevFlagsFromVMS(ref pDevFlagsFromVMS) is null)
                {
                    return;
                }
                if (objBaseInfos.GetBaseInfosFromDev(ref pBaseInfosFromDev) is null)
                {
                    return;
                }

                // SDKLight devices lose a fixed set of eleven menus. When the kit is also
                // SmartWire, seven more are hidden, including status, ports, PTZ, encoding,
                // scheduled recording and upgrade.
                if (pDevFlagsFromVMS._nDevSDKType == DevSDKType.SDKLight)
                {
                    // Disable User Access
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.UserAccess);
                    DialogHelper.RefreshUIVisibility(UserAccessMenu, bIsShow: false);

                    // Disable Logs Menu
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.IPCLogs);
                    DialogHelper.RefreshUIVisibility(LogsMenu, bIsShow: false);

                    // Disable P2P Menu
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevP2P);
                    DialogHelper.RefreshUIVisibility(P2PMenu, bIsShow: false);

                    // Disable Mail Menu
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevMail);
                    DialogHelper.RefreshUIVisibility(MailMenu, bIsShow: false);

                    // Disable FTP Menu
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevFtp);
                    DialogHelper.RefreshUIVisibility(FtpMenu, bIsShow: false);

                    // Disable DDNS Menu
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevDDNS);
                    DialogHelper.RefreshUIVisibility(DDNSMenu, bIsShow: false);

                    // Disable SnapShot Menu
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SnapShot);
                    DialogHelper.RefreshUIVisibility(SnapShotMenu, bIsShow: false);

                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.CruiseSet);
                    DialogHelper.RefreshUIVisibility(CruiseMenu, bIsShow: false);

                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.AlarmLinkage);
                    DialogHelper.RefreshUIVisibility(AlarmLinkageMenu, bIsShow: false);

                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.BackupAndRestore);
                    DialogHelper.RefreshUIVisibility(BackupMenu, bIsShow: false);

                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.PatchInstall);
                    DialogHelper.RefreshUIVisibility(PatchInstallMenu, bIsShow: false);

                    if (pDevFlagsFromVMS._nDevKitType == DevKitType.SmartWire)
                    {
                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevStatus);
                        DialogHelper.RefreshUIVisibility(DeviceStatusMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.UserAccounts);
                        DialogHelper.RefreshUIVisibility(UserAccountMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevPort);
                        DialogHelper.RefreshUIVisibility(PortMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.PTZSetting);
                        DialogHelper.RefreshUIVisibility(PTZMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.VideoEncode);
                        DialogHelper.RefreshUIVisibility(EncodeMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.ScheduleRecord);
                        DialogHelper.RefreshUIVisibility(ScheduleRecordMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SystemUpgrade);
                        DialogHelper.RefreshUIVisibility(UpgradeMenu, bIsShow: false);
                    }
                }
                else
                {
                    // A device that is not SDKLight keeps those menus, except that the Norvenix
                    // C2E check still hides mail and FTP.
                    if (_objDevParams._objDeviceInfo._objBaseInfos.IsNorvenixC2E())
                    {
                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevMail);
                        DialogHelper.RefreshUIVisibility(MailMenu, bIsShow: false);

                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevFtp);
                        DialogHelper.RefreshUIVisibility(FtpMenu, bIsShow: false);
                    }
                }

                // The switch has only a default branch, so every kit type reaches it. The
                // low-power device MAC menu is hidden whenever this point is reached.
                switch (pDevFlagsFromVMS._nDevKitType)
                {
                    default:
                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.LowPowerDevMac);
                        DialogHelper.RefreshUIVisibility(LowPowerDevMacMenu, bIsShow: false);
                        break;
                }
            }
            catch (Exception ex) 
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Hides one menu for each missing device ability. It needs VMS flags, base infos and
        /// abilities, and returns early without hiding anything if any of the three is null. The ||
        /// operator stops at the first null result.
        /// </summary>
        void DisableSetupMenusByAbility()
        {
            try
            {
                if (!DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo))
                {
                    return;
                }

                BaseInfosFromDev pBaseInfosFromDev = null;
                DevFlagsFromVMS pDevFlagsFromVMS = null;
                DeviceAbilities pDeviceAbilities = null;
                if (_objDevParams?.GetDevFlagsFromVMS(ref pDevFlagsFromVMS) is null || _objDevParams.GetBaseInfosFromDev(ref pBaseInfosFromDev) is null || _objDevParams.GetDeviceAbilities(ref pDeviceAbilities) is null)
                {
                    return;
                }

                if (!pDeviceAbilities._bPTFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.PTZSetting);
                    DialogHelper.RefreshUIVisibility(PTZMenu, bIsShow: false);
                }

                // Both access flags query CloudUsageType.VMSSmartAIService. The web-browser host
                // lookup runs only when both are granted.
                var bCanAccessTTS = CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService);
                var bCanAccessIntelligentStore = CloudBusinessModule.IsCanAccess(CloudUsageType.VMSSmartAIService);
                var bHasWebBrowserHost = false;
                if (bCanAccessIntelligentStore && bCanAccessTTS)
                {
                    CloudHostUrlHelper.GetCloudBaseUrlHostForWebBrowser(out bHasWebBrowserHost);
                }

                // bHasWebBrowserHost keeps its false default when either access is denied. Inside
                // this branch the smart-detection menu is therefore hidden together with online
                // upgrade.
                if (!bCanAccessIntelligentStore || !bCanAccessTTS)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SystemOnlineUpgrade);
                    DialogHelper.RefreshUIVisibility(OnlineUpgradeMenu, bIsShow: false);

                    if (!bHasWebBrowserHost)
                    {
                        DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SmartDetect);
                        DialogHelper.RefreshUIVisibility(SmartAIMenu, bIsShow: false);
                    }
                }

                if (!pDeviceAbilities._bAlexaSwitchFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.IntelligentSpeaker);
                    DialogHelper.RefreshUIVisibility(IntelligentSpeakerMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bMuteFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.AudioAcquisition);
                    DialogHelper.RefreshUIVisibility(AudioAcquisitionMenu, bIsShow: false);
                }

                // Cruise needs both presets and preset cruise; lacking either one hides it.
                if (!pDeviceAbilities._bPresetFlag || !pDeviceAbilities._bPresetCruiseFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.CruiseSet);
                    DialogHelper.RefreshUIVisibility(CruiseMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bPrivacyZoneFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.PrivacyZone);
                    DialogHelper.RefreshUIVisibility(PrivacyZoneMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bSoundMediaFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SoundDetect);
                    DialogHelper.RefreshUIVisibility(SoundDetectMenu, bIsShow:false);
                }

                // This check has the opposite polarity to its neighbours: the IR LED menu is
                // hidden when _bAutoLedFlag is set.
                if (pDeviceAbilities._bAutoLedFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.IRLED);
                    DialogHelper.RefreshUIVisibility(LEDMenu, bIsShow: false);
                }
                if (!pDeviceAbilities._bIOAlarmFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.IODetect);
                    DialogHelper.RefreshUIVisibility(IODetectMenu, bIsShow: false);
                }

                // 先全部屏蔽
                DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.RadarDetect);
                DialogHelper.RefreshUIVisibility(RadarMenu, bIsShow: false);
                DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.HumanTrack);
                DialogHelper.RefreshUIVisibility(HumanTrackMenu, bIsShow: false);

                if (!pDeviceAbilities._bRadarDetectFlag && !pDeviceAbilities._bHumanTrackFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.AutoTrack);
                    DialogHelper.RefreshUIVisibility(AutoTrackMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bLedFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.StatusLight);
                    DialogHelper.RefreshUIVisibility(StatusLightMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bDropBoxCloudFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevCloudSrv);
                    DialogHelper.RefreshUIVisibility(CloudServerMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bSmartLinkageFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.AlarmLinkage);
                    DialogHelper.RefreshUIVisibility(AlarmLinkageMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bAlarmPushCfgFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.AlarmPush);
                    // Passes false positionally, which is the same bIsShow argument the other
                    // calls name.
                    DialogHelper.RefreshUIVisibility(AlarmPushMenu, false);
                }

                // Alarm recording is hidden only on SDKLight devices that lack the record-time
                // ability; other SDK types keep it regardless of that flag.
                if (pDevFlagsFromVMS._nDevSDKType == DevSDKType.SDKLight && !pDeviceAbilities._bAlarmRecordTimeFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.AlarmRecord);
                    DialogHelper.RefreshUIVisibility(AlarmRecordMenu, bIsShow: false);
                }

                // The PIR area menu survives if either PIR variant is supported.
                if (!pDeviceAbilities._bPir1V1Flag && !pDeviceAbilities._bPir1V3Flag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.PIRArea);
                    DialogHelper.RefreshUIVisibility(PirSetMenu, bIsShow: false);
                }

                if (!pDeviceAbilities._bNAAFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NAASet);
                    DialogHelper.RefreshUIVisibility(NAAMenu, bIsShow: false);
                }

                //LiveRTMP 通路
                if (!pDeviceAbilities._bLiveRTMPFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.RTMPSet);
                    DialogHelper.RefreshUIVisibility(RtmpMenu, bIsShow: false);
                }
                // A WiFiType of 0 from the device hides the WiFi menu; any non-zero value keeps
                // it.
                if (pBaseInfosFromDev.WiFiType is 0)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevWiFi);
                    DialogHelper.RefreshUIVisibility(WiFiMenu, bIsShow: false);
                }
                if (!pDeviceAbilities._bOnvifFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.DevOnvif);
                    DialogHelper.RefreshUIVisibility(OnvifMenu, bIsShow: false);
                }
                if (!pDeviceAbilities._bWDRFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.WDR);
                    DialogHelper.RefreshUIVisibility(WDRMenu, bIsShow: false);
                }
                if (!pDeviceAbilities._bHDRFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.HDR);
                    DialogHelper.RefreshUIVisibility(HDRMenu, bIsShow: false);
                }
                if (!pDeviceAbilities._bH264H265SwitchFlag)
                {
                    DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRSwitch);
                    DialogHelper.RefreshUIVisibility(NVRSwitchMenu, bIsShow: false);
                }
            }
            catch (Exception ex) 
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Windows.Controls.RadioButton.set_IsChecked(System.Nullable`1<System.Boolean>)"),
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void CheckIfSelfRefresh(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the finally block can pass it to RefreshUpgradeFlag. It
            // may still be null there, which RefreshUpgradeFlag checks.
            DeviceSetupModule objDSM = null;
            try
            {
                objDSM = DeviceSetupModule.GetDeviceSetupModule();
                if (objDSM is null) 
                {
                    return;
                }
                // The comparison below reads objDSM._SelectMenu after this call, so selection must
                // happen first.
                DeviceSetupModule.SelectTaggedMenu(true, sender);

                // Treats the click as a switch when a previous menu is known and differs. For
                // example, with PTZSetting remembered and VideoSetting clicked, the new value is
                // stored and nothing is refreshed. A second click on VideoSetting then falls
                // through to the refresh.
                if (_nCurrentMenu != DeviceSetupMenu.None && _nCurrentMenu != objDSM._SelectMenu)
                {
                    _nCurrentMenu = objDSM._SelectMenu;
                    return;
                }

                _nCurrentMenu = objDSM._SelectMenu;

                // No page is refreshed while the setup window is closing or the singleton instance
                // is missing.
                if(DeviceSetupModuleSingleton.Instance is null || objDSM is null || objDSM._IsSetupWindowClosing)
                {
                    return;
                }

                // The page is chosen from the static module's _SelectPage, not from objDSM, and a
                // page with no case here is not refreshed.
                switch (DeviceSetupModule._objDeviceSetupModule._SelectPage)
                {
                    case DeviceSetupMenu.BasicSetting:
                        BasicSettings.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.DetectorSetting:
                        DetectSettingsView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.NetworkSetting:
                        NetworkSettingsView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.PTZSetting:
                        PTZSettingsView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.RecordSetting:
                        RecordSettingsView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.StatusSetting:
                        StatusView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.SystemSetting:
                        SystemSettingsView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.VideoSetting:
                        VideoSettingsView.HandleRefreshDeviceInfos();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex) 
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try 
                {
                    RefreshUpgradeFlag(objDSM);
                }
                catch (Exception ex) 
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Copies _bIsDetectNewUpgradeVersion from the device's VMS flags onto the module. The
        /// module is an in parameter, so its reference can't be reassigned here, but its members
        /// can still be set. A null module or null flags leaves the current value unchanged.
        /// </summary>
        void RefreshUpgradeFlag(in DeviceSetupModule objDeviceSetupModule)
        {
            try
            {
                if (objDeviceSetupModule is not null)
                {
                    DevFlagsFromVMS pDevFlagsFromVMS = null;
                    _objDevParams.GetDevFlagsFromVMS(ref pDevFlagsFromVMS);
                    if (pDevFlagsFromVMS is not null)
                    {
                        objDeviceSetupModule._IsDetectNewUpgradeVersion = pDevFlagsFromVMS._bIsDetectNewUpgradeVersion;
                    }
                }
            }
            catch (Exception ex) 
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Shows the menu list for an NVR device inside the device setup window and keeps it in step with
 * the shared DeviceSetupModule. On construction it fetches the device and common setup parameters
 * from DevSetupWindow and copies the device's upgrade-detection flags into the module. On load it
 * binds the module as DataContext, resets the module's disabled-menu list and greys out the
 * entries this device or the cloud setting cannot support, registering each one with the module.
 * Menu clicks go through CheckIfSelfRefresh, which compares the remembered menu with the module's
 * _NVRSelectMenu, reloads the current page's device information only on a repeated selection, and
 * refreshes the upgrade flags afterwards. Every method catches its own exceptions and passes them
 * to ExceptionHelper instead of rethrowing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;

using VMSDatabase.Model.Database;

using EvraVia.ViewsModule.WebModule;


namespace EvraVia.Views.DeviceSetup
{
    /// <summary>
    /// NVRSetupListView.xaml 的交互逻辑
    /// </summary>
    public partial class NVRSetupListView : UserControl
    {
        /// <summary>
        /// Filled by DevSetupWindow.GetSetupDevParams in PreInitView; when it stays null, Loaded
        /// skips DisableSetupMenus. _objDevSetupParams is fetched alongside it but is not read
        /// anywhere in this class.
        /// </summary>
        private SetupViewDevParams _objDevParams = null;
        private SetupViewCommonParams _objDevSetupParams = null;

        /// <summary>
        /// Menu the module reported the last time this view checked; None until Loaded runs.
        /// CheckIfSelfRefresh compares it with _NVRSelectMenu to tell a repeated selection from a
        /// switch to another menu.
        /// </summary>
        private DeviceSetupMenu _nCurrentMenu = DeviceSetupMenu.None;

        public NVRSetupListView()
        {
            try
            {
                InitializeComponent();
                PreInitView();
            }
            catch (Exception ex)
            {
                // An exception from XAML loading or parameter fetching is logged, not thrown, so
                // the control may be left only partly set up.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void PreInitView()
        {
            ViewsModule.DeviceSetup.DeviceSetupModule objDeviceSetupModule = null;

            try
            {
                // Must run before RefreshUpgradeFlag below, which reads _objDevParams.
                DevSetupWindow.GetSetupDevParams(out this._objDevParams, out this._objDevSetupParams);

                // With no shared module the upgrade flags stay as they are until a later click
                // reaches RefreshUpgradeFlag.
                if (null != (objDeviceSetupModule = ViewsModule.DeviceSetup.DeviceSetupModule.GetDeviceSetupModule()))
                {
                    this.RefreshUpgradeFlag(objDeviceSetupModule);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewsModule.DeviceSetup.DeviceSetupModule objDeviceSetupModule = null;
                if (null != (objDeviceSetupModule = ViewsModule.DeviceSetup.DeviceSetupModule.GetDeviceSetupModule()))
                {
                    // Bindings in this control resolve against the shared module, not against the
                    // view itself.
                    this.DataContext = objDeviceSetupModule;
                }

                // Runs before DisableSetupMenus so the disabled entries pushed below start from
                // the module's reset state.
                ViewsModule.DeviceSetup.DeviceSetupModule.ResetDisableMenus();
                DevSetupWindow.CheckUIAtChildLoad();
                if (null != this._objDevParams)
                {
                    this.DisableSetupMenus();
                }

                // Recording the menu selected at load time means a first click that leaves the
                // module on this same menu counts as a repeat and triggers a page refresh.
                this._nCurrentMenu = objDeviceSetupModule._NVRSelectMenu;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Each unsupported entry is both passed to DialogHelper.RefreshUIVisibility with false,
        /// false, 0.4 and pushed to the module as the matching DeviceSetupMenu value, so a change
        /// to one of these lists needs the same change to the other.
        /// </summary>
        private void DisableSetupMenus()
        {
            try
            {
                // When the device parameters are missing or the availability check fails, every
                // menu entry stays enabled.
                if (null == this._objDevParams ||
                    !SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref this._objDevParams, true, true, false))
                {
                    return;
                }

                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Both the VMS flags and the database record are required; if either getter
                // returns null, nothing is disabled.
                if (null == this._objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) ||
                    null == this._objDevParams.GetDevInfoInDb(ref objDevInfoInDb))
                {
                    return;
                }

                // Cloud access for device upgrade controls the two online-upgrade entries; when
                // access is refused, both are disabled.
                bool bIsEnableOnline= CloudBusinessModule.IsCanAccess(CloudUsageType.DeviceUpgrade);
                //是否能访问✿✿ヽ(°▽°)ノ✿
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.DeviceUpgrade) || !bIsEnableOnline)
                {
                    DialogHelper.RefreshUIVisibility(this.OnlineUpgradeMenu, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVROnlineUpgrade);
                    DialogHelper.RefreshUIVisibility(this.NVRChannelOnlineUpgrade, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRChannelOnlineUpgrade);
                }
                // The channel online-upgrade entry is disabled for every device that reaches this
                // point, whatever the cloud check returned.
                DialogHelper.RefreshUIVisibility(this.NVRChannelOnlineUpgrade, false, false, 0.4);
                ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRChannelOnlineUpgrade);
                var nDevBrandType = objDevFlagsFromVMS._nDevBrandType;
                var nDevKitType = objDevFlagsFromVMS._nDevKitType;
                // Devices with this SDK-defined NVR type always lose FTP, account, channel
                // selection, record, other alarm, backup and patch; the DEV_BRANDTYPE_CHENFU brand
                // also loses port, bound IPC, HDD alarm, video alarm and video encode.
                if (SDKDefinedDevType.ALVOVIA_DEV_NVR == objDevFlagsFromVMS._nSDKDefinedDevType)
                {
                    DialogHelper.RefreshUIVisibility(this.FtpSettings, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRFtp);
                    if (nDevBrandType == DevBrandType.DEV_BRANDTYPE_CHENFU)
                    {
                        DialogHelper.RefreshUIVisibility(this.PortSettings, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRPort);
                    }
                    DialogHelper.RefreshUIVisibility(this.SetNVRAccount, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRAccount);
                    if (nDevBrandType == DevBrandType.DEV_BRANDTYPE_CHENFU)
                    {
                        DialogHelper.RefreshUIVisibility(this.SetBoundedIPC, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRIPCamera);
                    }
                    DialogHelper.RefreshUIVisibility(this.ChannelSelection, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRChannelSelection);
                    DialogHelper.RefreshUIVisibility(this.SmartRecord, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRRecord);
                    DialogHelper.RefreshUIVisibility(this.OtherAlarm, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVROtherAlarm);
                    if (nDevBrandType == DevBrandType.DEV_BRANDTYPE_CHENFU)
                    {
                        DialogHelper.RefreshUIVisibility(this.HDDAlarm, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRHDDAlarm);
                        DialogHelper.RefreshUIVisibility(this.VideoAlarm, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRVideoAlarm);
                        DialogHelper.RefreshUIVisibility(this.VideoEncode, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRVideoEncode);
                    }
                    else if (nDevKitType == DevKitType.DEV_KITTYPE_OTHER_MID_NVR)
                    {
                        DialogHelper.RefreshUIVisibility(this.VideoEncode, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRVideoEncode);
                        DialogHelper.RefreshUIVisibility(this.OsdSet, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVROSD);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(this.OsdSet, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVROSD);
                    }
                    
                    DialogHelper.RefreshUIVisibility(this.SystemBackup, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRBackupRestore);
                    DialogHelper.RefreshUIVisibility(this.PatchInstall, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRPatch);
                }
                else
                {
                    // All other device types are filtered by the database product name,
                    // upper-cased so letter case in the stored name does not matter. Example: a
                    // name equal to the first listed product keeps channel selection and record,
                    // the second keeps record only, and any other name loses both.
                    if (objDevInfoInDb.ProductName.ToUpper() != "FN3104W")
                    {
                        DialogHelper.RefreshUIVisibility(this.ChannelSelection, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRChannelSelection);
                    }
                    if (objDevInfoInDb.ProductName.ToUpper() != "FN3104W" && objDevInfoInDb.ProductName.ToUpper() != "FN7108HE")
                    {
                        DialogHelper.RefreshUIVisibility(this.SmartRecord, false, false, 0.4);
                        ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRRecord);
                    }
                    // Color adjust, HDD alarm, video alarm and channel local upgrade are disabled
                    // for every device in this branch.
                    DialogHelper.RefreshUIVisibility(this.NVRChanColorAdjust, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRChanColorAdjust);
                    DialogHelper.RefreshUIVisibility(this.HDDAlarm, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRHDDAlarm);
                    DialogHelper.RefreshUIVisibility(this.VideoAlarm, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRVideoAlarm);
                    DialogHelper.RefreshUIVisibility(this.NVRChanLocalUpgrade, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRChanLocalUpgrade);
                }

                // In the OEM build both online-upgrade entries are disabled whatever the cloud
                // check returned.
                if (IVYPublishDefines._bIsOEMVersion)
                {
                   
                    DialogHelper.RefreshUIVisibility(this.OnlineUpgradeMenu, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVROnlineUpgrade);
                    DialogHelper.RefreshUIVisibility(this.NVRChannelOnlineUpgrade, false, false, 0.4);
                    ViewsModule.DeviceSetup.DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.NVRChannelOnlineUpgrade);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Click handler for menu entries. Example: with _nCurrentMenu at A, a click after which
        /// the module reports B only stores B and returns; a later click that leaves the module at
        /// B finds them equal and calls HandleRefreshDeviceInfos on the view for the selected page.
        /// </summary>
        private void CheckIfSelfRefresh(object sender, RoutedEventArgs e)
        {
            ViewsModule.DeviceSetup.DeviceSetupModule objDeviceSetupModule = null;
            try
            {
                if (null == (objDeviceSetupModule = ViewsModule.DeviceSetup.DeviceSetupModule.GetDeviceSetupModule()))
                {
                    return;
                }

                // While the setup window is closing no selection or refresh is done, but the
                // finally block still re-reads the upgrade flags.
                if (objDeviceSetupModule._IsSetupWindowClosing)
                {
                    return;
                }
                ViewsModule.DeviceSetup.DeviceSetupModule.SelectTaggedMenu(false, sender);

                // None here means Loaded has not recorded a menu yet, so the first click always
                // falls through to the page refresh.
                if (DeviceSetupMenu.None != this._nCurrentMenu &&
                    this._nCurrentMenu != objDeviceSetupModule._NVRSelectMenu)
                {
                    this._nCurrentMenu = objDeviceSetupModule._NVRSelectMenu;
                    return;
                }

                this._nCurrentMenu = objDeviceSetupModule._NVRSelectMenu;
                // The page is read from the static _objDeviceSetupModule field, not from the
                // local; pages other than the four listed get no refresh.
                switch (ViewsModule.DeviceSetup.DeviceSetupModule._objDeviceSetupModule._NVRSelectPage)
                {
                    case DeviceSetupMenu.NVRBasicSetting:
                        Views.DeviceSetup.NVRSetupViews.BasicSettingsView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.NVRManager:
                        Views.DeviceSetup.NVRSetupViews.DeviceManagerView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.NVRApplication:
                        Views.DeviceSetup.NVRSetupViews.ApplicationSettingsView.HandleRefreshDeviceInfos();
                        break;
                    case DeviceSetupMenu.NVRSystemSet:
                        Views.DeviceSetup.NVRSetupViews.SystemSettingsView.HandleRefreshDeviceInfos();
                        break;
                    default:
                        break;
                }
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
                return;
            }
            finally
            {
                // The finally block runs on every exit path, including the early returns, so the
                // upgrade flags are re-read after each click; its own try keeps an exception from
                // leaving the event handler. When no module was found, RefreshUpgradeFlag receives
                // null and does nothing.
                try
                {
                    this.RefreshUpgradeFlag(objDeviceSetupModule);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Copies the device-level and channel-level new-upgrade-version flags from the device's
        /// VMS flags into the shared module, so views bound to the module can show them. Nothing
        /// changes when the module or the flags are null. The in modifier only stops the reference
        /// from being reassigned; the module's fields are still written.
        /// </summary>
        private void RefreshUpgradeFlag(in ViewsModule.DeviceSetup.DeviceSetupModule objDeviceSetupModule)
        {
            try
            {
                if (null != objDeviceSetupModule)
                {
                    DevFlagsFromVMS objDevFlagsFromVMS = null;
                    this._objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                    if (null != objDevFlagsFromVMS)
                    {
                        objDeviceSetupModule._IsDetectNewUpgradeVersion = objDevFlagsFromVMS._bIsDetectNewUpgradeVersion;
                        objDeviceSetupModule._IsDetectNewChannelUpgradeVersion = objDevFlagsFromVMS._bIsNVRChanDetectNewUpgradeVersion;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

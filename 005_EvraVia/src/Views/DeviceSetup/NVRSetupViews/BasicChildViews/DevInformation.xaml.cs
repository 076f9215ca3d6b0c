/*
 * Shows and edits an NVR's basic information in the device setup window. InitView must run first:
 * it stores the device and setup parameters and looks up the device's info window by its unique
 * key. HandleDeviceInformationSetting then takes one of two paths. When configs are being saved,
 * it renames the device. Otherwise it queries the device and fills the text fields on the UI
 * thread, adding a per-channel version list for ENUM_LIVECT devices. A rename sends the name
 * captured by GetNCheckNVRNameUI, so that check has to run before a save.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.Views.DeviceInfoRelated;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.ViewsModule.DeviceUIModule;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.BasicChildViews
{
    /// <summary>
    /// DevInformation.xaml 的交互逻辑
    /// </summary>
    public partial class DevInformation : UserControl
    {

        #region Parameters
        /// <summary>
        /// Name captured by GetNCheckNVRNameUI and sent by HandleSetDevShowName; it stays empty
        /// until GetNCheckNVRNameUI runs.
        /// </summary>
        private string _sSetDeviceName = string.Empty;
        /// <summary>
        /// Looked up in InitView; when null, HandleNVRChanVersionInfos skips the channel query and
        /// the channel list keeps its previous value.
        /// </summary>
        private NVRDeviceInfoWnd _objNVRDevInfoWnd;
        private readonly DevInfosFromRequest _objCombinedUpgradeNVRChanInfos = new DevInfosFromRequest();
        /// <summary>
        /// Channel number to channel info, taken from the device's base infos; keys are zero-based
        /// and shown to the user as CH plus one.
        /// </summary>
        private ConcurrentDictionary<int, NVRChannelInfo> _dicNVRChanDevInfos;
        private SetupViewDevParams _objDevParams;

        private SetupViewCommonParams _objDevSetupParams;
        #endregion

        public DevInformation()
        {
            this.InitializeComponent( );
        }

        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                this._objDevParams = objDevParams;
                this._objDevSetupParams = objSetupViewCommonParams;
                // Any exception here, including one from the window lookup, is only reported, and
                // the fields already assigned stay set.
                this._objNVRDevInfoWnd = LiveDevListModule.GetNVRDeviceInfoWnd( this._objDevParams._sDevUniqueKey );
            }
            catch ( Exception exception )
            {
                ExceptionHelper.ExceptionParser( false, ref exception, true );
            }
        }

        /// <summary>
        /// Query path. The device query fills _objDevParams, and a non-zero nResult stops before
        /// the channel query and the UI update, so the fields keep their old text; otherwise the
        /// device query's nResult is returned.
        /// </summary>
        private int HandleGetDevInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetBasicBusiness.HandleGetDeviceInfomation(ref nResult, ref sNotification, ref this._objDevParams);
                if (nResult != 0)
                {
                    return nResult;
                }

                this.HandleGetNVRChanInfomations(ref nResult, ref sNotification, out string sNVRChanVersion);
                // Controls may only be touched on the UI thread, so every text update goes through
                // Dispatcher.Invoke, which waits until they are done.
                this.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        this.DeviceTypeText.Text = this._objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.ProductName;
                        this.DeviceIDText.Text = this._objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Mac.ToUpper();
                        this.DeviceUIDText.Text = this._objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Uid;
                        this.DeviceNameText.Text = this._objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Name;
                        this.SysFirmText.Text = this._objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.HardwareVersion;
                        this.AppFirmText.Text = this._objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.FirmwareVersion;

                        // The channel version grid is shown only for ENUM_LIVECT devices with at
                        // least one online channel; every other type hides it.
                        if (this._objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ENUM_LIVECT)
                        {
                            if (sNVRChanVersion.Length > 0)
                            {
                                DialogHelper.RefreshUIVisibility(this.IPCVersionGrid, true);
                            }
                            else
                            {
                                DialogHelper.RefreshUIVisibility(this.IPCVersionGrid, false);
                            }
                            this.IPCVersionText.Text = sNVRChanVersion;
                        }
                        else
                        {
                            DialogHelper.RefreshUIVisibility(this.IPCVersionGrid, false);
                        }
                    }
                    catch (Exception exception)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exception, true);
                    }
                });
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return nResult;
        }

        /// <summary>
        /// Builds one line per online channel for ENUM_LIVECT devices and leaves the output empty
        /// for any other type. Example: key 0 online with system version A and app version B gives
        /// "CH1:  A_B" followed by \n\r; channels that are null or have online 0 add nothing.
        /// </summary>
        private void HandleGetNVRChanInfomations(ref int nResult, ref string sNotification, out string sNVRChanVersion)
        {
            sNVRChanVersion = "";
            try
            {
                if (_objDevSetupParams._nSDKDefinedDevType != SDKDefinedDevType.ENUM_LIVECT)
                {
                    return;
                }
                int nRow = 1;

                string sTemp = "";
                // Refreshes _dicNVRChanDevInfos before the loop below reads it; the call's own
                // result and message are not used here.
                this.HandleNVRChanVersionInfos(ref nResult, ref sTemp);

                foreach (KeyValuePair<int, NVRChannelInfo> kv in this._dicNVRChanDevInfos)
                {
                    if (kv.Value != null && kv.Value.online != 0)
                    {
                        sNVRChanVersion += "CH" + (kv.Key + 1).ToString( ) + ":  ";
                        sNVRChanVersion += kv.Value.sSystemVer

                                           + "_" + kv.Value.sAppVer
                                           + "\n\r";
                        nRow++;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        //获取远程升级时NVR通道的大版本号
        private int HandleNVRChanVersionInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Without an info window from InitView the method returns at once, so the channel
                // list keeps whatever it held before.
                if (this._objNVRDevInfoWnd == null)
                {
                    return nResult;
                }

                this._objCombinedUpgradeNVRChanInfos.channel = 0;
                BaseInfosFromDev objBaseInfosFromDev = null;
                // If _objDevParams is null, objBaseInfosFromDev stays null and the channel list
                // becomes null as well.
                this._objDevParams?.GetBaseInfosFromDev( ref objBaseInfosFromDev );
                this._dicNVRChanDevInfos = objBaseInfosFromDev?.GetNVRChanList();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return nResult;
        }

        /// <summary>
        /// Reads the name box and turns every space into an underscore, so "Front Door" becomes
        /// "Front_Door". It returns true only when CheckIfNewDevNameOK accepts the result, but the
        /// stored name is updated even when the check fails.
        /// </summary>
        public bool GetNCheckNVRNameUI()
        {
            bool bResult = false;
            try
            {
                this._sSetDeviceName = this.DeviceNameText.Text;
                this._sSetDeviceName = this._sSetDeviceName.Replace(' ', '_');
                if (!SetupWindowHelperEx.CheckIfNewDevNameOK(true,this._sSetDeviceName))
                {
                    return bResult;
                }

                bResult = true;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return bResult;
        }

        /// <summary>
        /// Entry point for this page: the common parameters' _bIsSaveConfigs flag chooses between
        /// saving the name and reloading the device information, and results come back through the
        /// ref arguments.
        /// </summary>
        public void HandleDeviceInformationSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (this._objDevSetupParams._bIsSaveConfigs)
                {
                    this.HandleSetDevShowName(ref nResult, ref sNotification);
                }
                else
                {
                    this.HandleGetDevInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        private void HandleSetDevShowName(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends the name last stored by GetNCheckNVRNameUI, with the fixed value 255 as
                // first argument; _objDevParams is passed by ref, so the helper can replace it.
                SetupWindowHelperEx.HandleSetDevShowName(255,
                    this._sSetDeviceName, ref nResult, ref sNotification, ref this._objDevParams);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
    }
}

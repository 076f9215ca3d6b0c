/*
 * Hosts the network settings pages of a device setup window and sends each page's load, save and
 * refresh through one shared path. A change of the bound flag, or a call from elsewhere through
 * the static entry points, reaches RefreshDeviceInfosSync, which finds the current network page,
 * initializes its child grid and queues a settings task. Saving first collects the page's UI
 * values and then queues the same task with the save flag set. The queued HandleSettings is handed
 * to ThreadQueueDispatcher with a cancellation token, calls the page grid's HandleSetting, posts
 * notifications to the UI thread through Dispatcher.Invoke and may wait for the device to
 * reconnect. The last constructed instance is kept in a static field for the static entry points,
 * and the port info and P2P config fields are shared between grids across these calls.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CyvaRia;
using CyvaRia.SDKHelper;
using CynoNia;
using CynoNia.Model.Wins;
using VMSDatabase;
using CyvaRia.Defines;
using CyvaRia.Model;
using CynoNia.Model.TaskDispatcher;
using CynoNia.SDK;
using Vlc.DotNet.Wpf;
using EvraVia.ViewsModule;
using System.Windows.Threading;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews
{
    /// <summary>
    /// Interaction logic for NetworkSettingsView.xaml
    /// </summary>
    public partial class NetworkSettingsView : UserControl
    {
        #region LoadOldDataType
        /// <summary>
        /// 加载设备数据的标志(由设置模块绑定), 变化时按 HandleDeviceInfos 的规则刷新当前页
        /// </summary>
        public static readonly DependencyProperty LoadOldDataTypeProperty = DependencyProperty.Register(
            nameof(LoadOldDataType), typeof(bool), typeof(NetworkSettingsView), new PropertyMetadata(false, HandleLoadOldDataTypeChg));

        /// <summary>
        /// 加载设备数据的标志
        /// </summary>
        public bool LoadOldDataType
        {
            get { return (bool)GetValue(LoadOldDataTypeProperty); }
            set { SetValue(LoadOldDataTypeProperty, value); }
        }

        /// <summary>
        /// 加载标志变化时刷新当前页
        /// </summary>
        private static void HandleLoadOldDataTypeChg(DependencyObject objSender, DependencyPropertyChangedEventArgs e)
        {
            // The `as` cast makes a sender that is not this view a no-op, and any exception is
            // reported through ExceptionParser instead of escaping the property system callback;
            // the callback runs on every value change, true to false as well as false to true.
            try
            {
                (objSender as NetworkSettingsView)?.HandleDeviceInfos(objSender, e);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        /// <summary>
        /// Set by each constructor that gets past InitializeComponent and not reset anywhere here,
        /// so the static helpers act on the most recently built view; while it is null they do
        /// nothing or return false.
        /// </summary>
        public static NetworkSettingsView _objDeviceSettingsView = null;

        /// <summary>
        /// Both parameter objects come from DevSetupWindow.GetSetupDevParams; the second carries
        /// the page, save and loaded flags that the queued task reads when it runs.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Written through ref by the port and ONVIF grids in GetUICfgs and HandleSetting, and read
        /// by HandleCheckPortExitsAfterUI, so its values are whatever the last of those calls left.
        /// </summary>
        private CynoNia.Defines.DeviceDefines.DevNetPortInfo _objDevNetPortInfo;
        /// <summary>
        /// Filled by P2PSetGrid.InitView through ref; its _nP2PPort is one side of three of the
        /// port conflict checks.
        /// </summary>
        private CynoNia.Defines.DeviceDefines.NetworkP2PConfigs _objNetworkP2PConfigs;

        public NetworkSettingsView()
        {
            // Created before the try block, so both fields are non-null even when
            // InitializeComponent throws.
            _objNetworkP2PConfigs = new CynoNia.Defines.DeviceDefines.NetworkP2PConfigs();
            _objDevNetPortInfo = new CynoNia.Defines.DeviceDefines.DevNetPortInfo();

            try
            {
                this.InitializeComponent();

                // If this leaves _objDevSetupParams null, InitView, HandleSettings and
                // HandleTaskManagePatcher all return early.
                DevSetupWindow.GetSetupDevParams(out _objDevParams,out _objDevSetupParams);

                // Reached only after InitializeComponent succeeds, so a constructor that fails
                // leaves the earlier instance published.
                _objDeviceSettingsView = this;

                DeviceSetupModule objDeviceSetupModule = null;
                // DataContext is set only when the setup module exists; otherwise the control
                // keeps whatever context it inherits.
                if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) != null) this.DataContext = objDeviceSetupModule;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        /// <summary>
        /// Asks DeviceSetupModule which page between NetworkSetting and NetworkSetting_End is
        /// showing; None means the current page is not a network page. Callers here ignore the
        /// returned bool and test nShowPage.
        /// </summary>
        private static bool IsSelfSetupMenu(out DeviceSetupMenu nShowPage)
        {
            nShowPage = DeviceSetupMenu.None;
            try
            {
                DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.NetworkSetting, DeviceSetupMenu.NetworkSetting_End, out nShowPage);
                if (nShowPage != DeviceSetupMenu.None) return true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return false;
        }
        //网络标签页的保存按钮在网络下的子项目
        public static void HandleSaveConfigs()
        {

            try
            {
                // Does nothing until a view has been constructed.
                if (_objDeviceSettingsView == null) return;
                _objDeviceSettingsView.DoSaveConfigs();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        /// <summary>
        /// Collects the active page's values from its grid; when GetUICfgs returns false the save
        /// stops before anything is queued. Pages without a case here, such as DevUPnp or the
        /// extended WiFi pages, go straight to the queue. Example: on DevPort,
        /// PortSetGrid.GetUICfgs fills _objDevNetPortInfo, then HandleTaskManagePatcher(DevPort,
        /// true) runs.
        /// </summary>
        private void DoSaveConfigs()
        {

            try
            {
                IsSelfSetupMenu(out DeviceSetupMenu nShowPage);
                if (nShowPage == DeviceSetupMenu.None) return;
                switch (nShowPage)
                {
                    case DeviceSetupMenu.DevIP:
                        if (!IPSetGrid.GetUICfgs()) return;
                        break;
                    case DeviceSetupMenu.DevWiFi:
                        if (!WirelessSetGrid.GetUICfgs()) return;
                        break;
                    case DeviceSetupMenu.DevDDNS:
                        if (!DDNSSetGrid.GetUICfgs()) return;
                        break;
                    case DeviceSetupMenu.DevPort:
                        // The port and ONVIF pages write into the same port info field that the
                        // save task and the conflict check later read.
                        if (!PortSetGrid.GetUICfgs(ref _objDevNetPortInfo)) return;
                        break;
                    case DeviceSetupMenu.DevMail:
                        if (!MailSetGrid.GetUICfgs(true)) return;
                        break;
                    case DeviceSetupMenu.IntelligentSpeaker:
                        if (!IntelligentSpeakerGrid.GetUICfgs()) return;
                        break;
                    case DeviceSetupMenu.DevFtp:
                        if (!FtpSetGrid.GetUICfgs(true)) return;
                        break;
                    case DeviceSetupMenu.DevP2P:
                        if (!P2PSetGrid.GetUICfgs()) return;
                        break;
                    case DeviceSetupMenu.DevOnvif:
                        if (!OnvifSetGrid.GetUICfgs(ref _objDevNetPortInfo)) return;
                        break;

                }
                // Passing true sets _bIsSaveConfigs, which decides in HandleSettings whether an IP
                // or port page waits for reconnection and which port grids are applied.
                HandleTaskManagePatcher(nShowPage, true);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        private void InitView(DeviceSetupMenu nSetupMenu)
        {

            try
            {
                if (_objDevSetupParams == null) return;
                // The flag is only ever set here, never cleared.
                if (!_objDevSetupParams._bIsInitedView)
                {
                    _objDevSetupParams._bIsInitedView = true;
                }
                switch (nSetupMenu)
                {
                    case DeviceSetupMenu.DevIP:
                        // Each grid receives the device parameters read-only and the shared setup
                        // parameters by ref, so a grid can change the flags the queued task reads
                        // later.
                        IPSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.DevDDNS:
                        DDNSSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.DevUPnp:
                        UPnpSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.IntelligentSpeaker:
                        IntelligentSpeakerGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.DevMail:
                        MailSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                    case DeviceSetupMenu.DevFtp:
                        FtpSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;

                    // Port, P2P and ONVIF share one branch that initializes all three grids, so
                    // every value HandlePortRelatedSettings applies together and the conflict
                    // check compares is loaded whichever of these pages is open.
                    case DeviceSetupMenu.DevPort:
                    case DeviceSetupMenu.DevP2P:
                    case DeviceSetupMenu.DevOnvif:
                        PortSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        // Also fills _objNetworkP2PConfigs, whose P2P port the conflict check
                        // reads.
                        P2PSetGrid.InitView(in _objDevParams, ref _objDevSetupParams, ref _objNetworkP2PConfigs);





                        OnvifSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;

                    // The three wireless pages are served by one grid.
                    case DeviceSetupMenu.DevWiFi:
                    case DeviceSetupMenu.DevWiFiExtend:
                    case DeviceSetupMenu.DevWiFiTestExtend:
                        WirelessSetGrid.InitView(in _objDevParams, ref _objDevSetupParams);
                        break;
                }

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // Records on the shared parameters that the control has loaded.
                _objDevSetupParams._bIsUserControlLoaded = true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Body of the task queued by HandleTaskManagePatcher. Returns 0 on success, 1 when the
        /// shared parameters are missing, otherwise the code the grid wrote into nResult. The early
        /// return of 1 leaves before the RemoveWaitAWhileMask call below.
        /// </summary>
        private int HandleSettings(CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            // The page grid writes its error code here; 0 means no error.
            int nResult = 0;//执行结果
            string sNotification = "";

            try
            {

                if (_objDevSetupParams == null)
                {
                    return 1;
                }
                bool bIsNeedWaitDevReconnect = false;
                bool bIsNeedDetectWifiWhole = false;

                switch (nSetupMenuName)
                {
                    case DeviceSetupMenu.DevIP:
                        // An IP change waits for the device to reconnect only when the task was
                        // queued as a save; a plain load reads without waiting.
                        if (_objDevSetupParams._bIsSaveConfigs) bIsNeedWaitDevReconnect = true;
                        IPSetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevWiFi:
                    case DeviceSetupMenu.DevWiFiExtend:
                    case DeviceSetupMenu.DevWiFiTestExtend:
                        // The wireless grid receives the page id because one grid serves three
                        // pages.
                        WirelessSetGrid.HandleSetting(nSetupMenuName, ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevDDNS:
                        DDNSSetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevUPnp:
                        UPnpSetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.IntelligentSpeaker:
                        IntelligentSpeakerGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevMail:
                        MailSetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;
                    case DeviceSetupMenu.DevFtp:
                        FtpSetGrid.HandleSetting(ref nResult, ref sNotification);
                        break;

                    case DeviceSetupMenu.DevPort:
                    case DeviceSetupMenu.DevP2P:
                    case DeviceSetupMenu.DevOnvif:
                        // The port helper sets the reconnect flag through ref when the task is a
                        // save.
                        HandlePortRelatedSettings(nSetupMenuName, ref bIsNeedWaitDevReconnect, ref nResult, ref sNotification);
                        break;
                }
                //主线程显示通知
                if (sNotification.Length > 0 || nResult != 0)
                {
                    // Dispatcher.Invoke blocks until the UI thread has run the lambda, so the
                    // notification is posted before any reconnect wait starts. Notification text
                    // wins over the error code: when both are set only the text is shown.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (sNotification.Length > 0)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sNotification, 0);
                        }
                        else if (nResult != 0)
                        {
                            NotificationViewModule.TranslateSDKErrorToNotify(VMSTaskType.SetupTask, nResult, 0);
                        }
                    });
                }



                if (bIsNeedWaitDevReconnect)
                {
                    // Refreshes the base device info in _objDevParams through ref. When the wait
                    // returns false the whole setup window is closed; otherwise device infos are
                    // fetched again.
                    if (!DeviceInfoManager.WaitDeviceReconnected(true, bIsNeedDetectWifiWhole, _objDevParams._sDevUniqueKey,
                        ref nResult, ref sNotification, ref _objDevParams._objDeviceInfo._objBaseInfos, 10))
                    {
                        DevSetupWindow.CloseSetupWindow();
                    }
                    else
                    {
                        DeviceInfoManager.GetDeviceInfos(_objDevParams._sDevUniqueKey, true, false, false);
                    }
                }
            }

            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            // A separate try block, so the wait mask is removed even when the block above threw;
            // nResult keeps whatever value it had reached.
            try
            {
                IPCSetupContentView.RemoveWaitAWhileMask(_objDevSetupParams._bIsSaveConfigs, nResult, 0);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nResult;
        }

        /// <summary>
        /// On a save only the grid of the current page applies its values. Otherwise Port, P2P and
        /// then ONVIF (ONVIF only for the Standard SDK type) all run, and only the outcome of the
        /// current page is copied out. Example: on DevP2P without save, the port result is dropped,
        /// the P2P result is copied to nResult and sNotification, and the ONVIF result is dropped.
        /// </summary>
        private void HandlePortRelatedSettings(DeviceSetupMenu nSetupMenuName,
            ref bool bIsNeedWaitDevReconnect,
            ref int nResult,
            ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    bIsNeedWaitDevReconnect = true;
                    if (nSetupMenuName == DeviceSetupMenu.DevPort)
                    {
                        PortSetGrid.HandleSetting(ref _objDevNetPortInfo, ref nResult, ref sNotification);
                    }
                    else if (nSetupMenuName == DeviceSetupMenu.DevP2P)
                    {
                        P2PSetGrid.HandleSetting(ref nResult, ref sNotification);
                    }
                    else if (nSetupMenuName == DeviceSetupMenu.DevOnvif)
                    {
                        OnvifSetGrid.HandleSetting(ref _objDevNetPortInfo, ref nResult, ref sNotification);
                    }
                }
                else
                {

                    // Separate locals keep the results of the other two pages out of nResult. The
                    // same pair is passed on to each grid in turn, so a later grid starts with
                    // whatever the previous one left in them.
                    int nInnerResult = 0;
                    string sInnerNotification = string.Empty;
                    PortSetGrid.HandleSetting(ref _objDevNetPortInfo, ref nInnerResult, ref sInnerNotification);
                    if (nSetupMenuName == DeviceSetupMenu.DevPort)
                    {
                        nResult = nInnerResult;
                        sNotification = sInnerNotification;
                    }

                    P2PSetGrid.HandleSetting(ref nInnerResult, ref sInnerNotification);
                    if (nSetupMenuName == DeviceSetupMenu.DevP2P)
                    {
                        nResult = nInnerResult;
                        sNotification = sInnerNotification;
                    }

                    // For other SDK types the ONVIF grid is skipped, and the ONVIF page reports
                    // the caller's values, which HandleSettings starts at 0 and an empty string.
                    if (_objDevSetupParams._nDevSDKType == DevSDKType.Standard)
                    {
                        OnvifSetGrid.HandleSetting(ref _objDevNetPortInfo, ref nInnerResult, ref sInnerNotification);
                        if (nSetupMenuName == DeviceSetupMenu.DevOnvif)
                        {
                            nResult = nInnerResult;
                            sNotification = sInnerNotification;
                        }
                    }

                }

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        public static void HandleRefreshDeviceInfos()
        {
            try
            {
                // Does nothing until a view has been constructed.
                if (_objDeviceSettingsView == null) return;
                _objDeviceSettingsView.RefreshDeviceInfosSync();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        private void RefreshDeviceInfosSync()
        {

            try
            {
                DeviceSetupModule objDeviceSetupModule = null;
                // Without a setup module nothing is refreshed, not even the buttons.
                if ((objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null) return;
                objDeviceSetupModule._IsShowCloseBtn = true;
                objDeviceSetupModule._IsShowSaveBtn = true;

                // The buttons are shown before this check, so they appear even when the current
                // page is not a network page.
                IsSelfSetupMenu(out DeviceSetupMenu nSetupMenu);
                if (nSetupMenu == DeviceSetupMenu.None) return;
                InitView(nSetupMenu);
                // Queues a load task (save flag false) and returns; the settings are read when
                // that task runs.
                HandleTaskManagePatcher(nSetupMenu);

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        private void HandleDeviceInfos(object sender, DependencyPropertyChangedEventArgs e)
        {

            try
            {
                string sResult = "";
                // DeviceSetupModule decides from the property change whether a refresh is allowed
                // and may update _objDevSetupParams through ref; sResult is not used afterwards.
                if (!DeviceSetupModule.IsPermitToGetDevInfos(ref sResult, ref _objDevSetupParams, in _objDevParams, sender, e)) return;
                RefreshDeviceInfosSync();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        public static void DoTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {
                // Does nothing until a view has been constructed.
                if (_objDeviceSettingsView == null) return;
                _objDeviceSettingsView.HandleTaskManagePatcher(nDeviceSetupMenu, bIsSave);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        private void HandleTaskManagePatcher(DeviceSetupMenu nDeviceSetupMenu, bool bIsSave = false)
        {
            try
            {

                // Nothing is queued once the setup window has quit.
                if (_objDevSetupParams == null || SetupWindowHelperEx.CheckIfSetupQuited()) return;
                // Page and save flag go onto the shared parameters, not into the task, and
                // HandleSettings and HandlePortRelatedSettings read them only when the task runs,
                // so a second call made before then changes what the first task sees.
                _objDevSetupParams._objDeviceSetupMenu = nDeviceSetupMenu;
                _objDevSetupParams._bIsSaveConfigs = bIsSave;
                // P2P and ONVIF pages, and an IP page being saved, pass true as the first
                // argument; every other case passes false.
                if (nDeviceSetupMenu == DeviceSetupMenu.DevP2P ||
                    nDeviceSetupMenu == DeviceSetupMenu.DevOnvif ||
                    ((nDeviceSetupMenu == DeviceSetupMenu.DevIP) && bIsSave != false))
                { 
                    // 保存操作的进度调用更换key
                    IPCSetupContentView.SetWaitAWhileMask(true, true, 0);
                }
                else
                {
                    IPCSetupContentView.SetWaitAWhileMask(false, true, 0);
                }
                // The page's enum value is the task key and reaches HandleSettings as
                // nSetupMenuName.
                ThreadQueueDispatcher.PushDevSetupBusinessTask((int)nDeviceSetupMenu, HandleSettings);

                
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        public static bool CheckPortExitsAfterUI(DeviceSetupMenu nOperateType)
        {
            try
            {
                // Returns true only when a conflict was found and notified; false for no conflict,
                // no view, or an exception.
                if (_objDeviceSettingsView == null) return false;
                return _objDeviceSettingsView.HandleCheckPortExitsAfterUI(nOperateType);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return false;
        }
        private bool HandleCheckPortExitsAfterUI(DeviceSetupMenu nOperateType)
        {

            try
            {
                // Devices of the P2P SDK type skip every check and report no conflict.
                if (_objDevSetupParams._nDevSDKType == DevSDKType.P2P) return false;
                //HTTP不能和HTTPS相同
                if (_objDevNetPortInfo.webPort == _objDevNetPortInfo.httpsPort)
                {
                    // The message is four localized pieces joined by single spaces: first port
                    // name, the word for "and", second port name, and the phrase saying they
                    // cannot be the same.
                    string sMsg = LanguageDefines._objHttpPort.ToString() + " " +
                                  LanguageDefines._objAnd.ToString() + " " +
                                  LanguageDefines._objHttpsPort.ToString() + " " +
                                  LanguageDefines._objCannotBeTheSame.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg, 0);
                    return true;
                }
                //HTTP不能和ONVIF相同
                if (_objDevNetPortInfo.webPort == _objDevNetPortInfo.onvifPort)
                {
                    string sMsg = LanguageDefines._objHttpPort.ToString() + " " +
                                  LanguageDefines._objAnd.ToString() + " " +
                                  LanguageDefines._objOnvifPort.ToString() + " " +
                                   LanguageDefines._objCannotBeTheSame.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg, 0);
                    return true;
                }
                //HTTPS不能和ONVIF相同
                if (_objDevNetPortInfo.httpsPort == _objDevNetPortInfo.onvifPort)
                {
                    string sMsg = LanguageDefines._objHttpsPort.ToString() + " " +
                                  LanguageDefines._objAnd.ToString() + " " +
                                  LanguageDefines._objOnvifPort.ToString() + " " +
                                   LanguageDefines._objCannotBeTheSame.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg, 0);
                    return true;
                }
                //HTTP和P2P不能相同
                if (_objDevNetPortInfo.webPort == _objNetworkP2PConfigs._nP2PPort)
                {
                    string sMsg = LanguageDefines._objHttpPort.ToString() + " " +
                                  LanguageDefines._objAnd.ToString() + " " +
                                    LanguageDefines._objP2PPort.ToString() + " " +
                                   LanguageDefines._objCannotBeTheSame.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg, 0);
                    return true;
                }
                //HTTPS和P2P不能相同
                if (_objDevNetPortInfo.httpsPort == _objNetworkP2PConfigs._nP2PPort)
                {
                    string sMsg = LanguageDefines._objHttpsPort.ToString() + " " +
                                  LanguageDefines._objAnd.ToString() + " " +
                                  LanguageDefines._objP2PPort.ToString() + " " +
                                   LanguageDefines._objCannotBeTheSame.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg, 0);
                    return true;
                }
                //ONVIF和P2P不能相同
                if (_objDevNetPortInfo.onvifPort == _objNetworkP2PConfigs._nP2PPort)
                {
                    string sMsg = LanguageDefines._objOnvifPort.ToString() + " " +
                                  LanguageDefines._objAnd.ToString() + " " +
                                  LanguageDefines._objP2PPort.ToString() + " " +
                                   LanguageDefines._objCannotBeTheSame.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sMsg, 0);
                    return true;
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            // Also reached after an exception, so a failed check reports no conflict.
            return false;
        }
    }
}

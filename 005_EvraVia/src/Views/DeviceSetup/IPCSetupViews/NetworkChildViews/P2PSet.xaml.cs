/*
 * Edits a device's P2P settings in a WPF user control: whether P2P is enabled and which port it
 * uses. InitView must run first; it stores the device parameters, the shared setup flags and the
 * P2P config object that the other methods read and write, and shows the UID. HandleSetting either
 * reads the config from the device or, when saving, sends it and then reads it back. Both paths
 * send a small JSON payload through DeviceCmdManager.SetDevCommand and parse the JSON reply.
 * GetUICfgs checks the UI input before a save, and the click handlers keep the enabled flag in
 * step with the two check controls.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// P2PSet.xaml 的交互逻辑
    /// </summary>
    public partial class P2PSet : UserControl
    {
        #region private fields

        /// <summary>
        /// Makes InitView run only once; a later call with other parameters is ignored and the
        /// first stored references stay in use.
        /// </summary>
        private bool _bIsInitedView = false;                          // 是否已经初始化View
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Shared config that the get, set, validation and click handlers all read and write; the
        /// handlers test it for null because clicks can arrive before InitView has run.
        /// </summary>
        private CynoNia.Defines.DeviceDefines.NetworkP2PConfigs _objNetworkP2PConfigs;

        #endregion

        #region constructors

        /// <summary>
        /// 构造函数
        /// </summary>
        public P2PSet()
        {
            // Any exception from building the XAML tree is caught here and handed to
            // ExceptionParser.
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// 初始化View(properities)
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, ref CynoNia.Defines.DeviceDefines.NetworkP2PConfigs objNetworkP2PConfigs)
        {
            try
            {
                #region 参数检查及处理

                // Returning here keeps the first set of parameters and UI binding.
                if (_bIsInitedView == true)
                    return;

                _bIsInitedView = true;                          // 是否已经初始化View
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _objNetworkP2PConfigs = objNetworkP2PConfigs;

                #endregion

                #region UI Bind

                // The UID is shown only when both the device info and its base info exist;
                // otherwise the text box keeps its XAML value.
                if (_objDevParams._objDeviceInfo != null && _objDevParams._objDeviceInfo._objBaseInfos != null)
                {
                    UIDText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Uid;
                }

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理数据设置(load/save) 0.设置成功 其它见错误码定义
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                //下发内容到设备
                if (_objDevSetupParams._bIsSaveConfigs == true)
                {
                    // The set result and notification go straight to the caller's refs.
                    this.HandleSetP2PInfos(ref nResult, ref sNotification);

                    //获取

                    int retCmd = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                    // The read-back uses its own locals, so its outcome never overwrites the set
                    // result or notification the caller receives; it only refreshes the stored
                    // config and the UI.
                    string sRetError = string.Empty;

                    // Waits one second between the set command and the read-back, blocking the
                    // calling thread.
                    Thread.Sleep(1000);
                    // Reads back so the UI shows what the device reports after the set.
                    this.HandleGetP2PInfos(ref retCmd, ref sRetError);
                }
                else//获取显示
                {
                    // In load mode the read result and notification are what the caller sees.
                    this.HandleGetP2PInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获取一次UI数据
        /// </summary>
        public bool GetUICfgs()
        {
            // Stays false unless the dispatcher block reaches one of its success points.
            bool bIsOK = false;
            try
            {
                // Invoke is synchronous, so bIsOK is final before it is returned; a return inside
                // the lambda leaves only the lambda.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    #region 参数检查

                    // Server type 2 is the case where the port grid is hidden, so no port check is
                    // done and the save is allowed.
                    if (_objNetworkP2PConfigs._nP2PServerType == 2)
                    {
                        bIsOK = true;
                        return;
                    }

                    // If the user declines the confirmation, P2P is switched back on in both the
                    // UI and the config before the port check goes on.
                    if (IsDisableP2P.IsChecked == true)
                    {
                        if (DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.SetupTask, LanguageDefines._objP2POffNotice.ToString()) == false)
                        {
                            IsEnableP2P.IsChecked = true;
                            _objNetworkP2PConfigs._bIsEnableP2P = true;
                        }
                    }

                    // 检查端口
                    string sPort = P2PPortText.Text;
                    // A port that fails the check ends the block with bIsOK still false.
                    if (NumberValidationRule.CheckNetPortRegex(sPort, LanguageDefines._objP2PPort.ToString(), true) == false)
                        return;
                    // The port is written into the config only after it passed the check, so the
                    // conversion gets a checked string.
                    _objNetworkP2PConfigs._nP2PPort = Convert.ToInt32(sPort);
                    if (IsEnableP2P.IsChecked == true)
                    {
                        // A port that clashes with other network ports fails the save, but only
                        // while P2P is enabled; a disabled P2P port is not checked.
                        if (NetworkSettingsView.CheckPortExitsAfterUI(DeviceSetupMenu.DevP2P) == true)
                            return;
                    }

                    #endregion

                    bIsOK = true;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsOK;
        }
        #endregion

        #region private methods

        /// <summary>
        /// 得到P2P配置
        /// </summary>
        private int HandleGetP2PInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                //发送获取指令
                #region 参数检查及验证

                if (_objDevParams == null)
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey) == true)
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;

                #endregion

                #region 下发命令(C)

                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_P2P_INFO;
                string sRetJson = "";

                // Sends the channel count as the only field, e.g. 4 channels gives {"channel":4}.
                string sJson = "{\"channel\":" + _objDevParams._objDeviceInfo._objBaseInfos.GetDevChannels().ToString() + "}";
                Byte[] bytes = System.Text.Encoding.Default.GetBytes(sJson);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bytes, ref sRetJson);
                // The reply is parsed only when the command succeeded and returned text; otherwise
                // the UI below is filled from the config already stored.
                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS && sRetJson.Length > 0)
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>(sRetJson);
                    // An unparsable reply returns 1 and leaves the UI as it was.
                    if (null == jsonObj)
                        return 1;
                    // A "ret" field in the reply overrides the transport result, so the device can
                    // report its own error code.
                    if (jsonObj.ret != null)
                        nResult = (int)jsonObj.ret;

                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                        return nResult;

                    // Each field overwrites the config only when present; missing fields keep
                    // their earlier values.
                    if (jsonObj.isEnable != null)
                        _objNetworkP2PConfigs._bIsEnableP2P = jsonObj.isEnable;
                    if (jsonObj.port != null)
                        _objNetworkP2PConfigs._nP2PPort = jsonObj.port;
                    if (jsonObj.p2pServer != null)
                        _objNetworkP2PConfigs._nP2PServerType = jsonObj.p2pServer;
                }

                #endregion

                #region 数据处理

                // Runs after both a successful reply and a failed or empty one, so the controls
                // always mirror the config object.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    IsEnableP2P.IsChecked = _objNetworkP2PConfigs._bIsEnableP2P;
                    IsDisableP2P.IsChecked = !_objNetworkP2PConfigs._bIsEnableP2P;

                    // With server type 2 the port grid is hidden and its text and opacity are left
                    // unchanged.
                    if (_objNetworkP2PConfigs._nP2PServerType == 2)
                    {
                        DialogHelper.RefreshUIVisibility(P2PPortGrid, false);
                        return;
                    }


                    DialogHelper.RefreshUIVisibility(P2PPortGrid, true);
                    P2PPortText.Text = _objNetworkP2PConfigs._nP2PPort.ToString();
                    // A disabled P2P shows the port grid at half opacity.
                    P2PPortGrid.Opacity = _objNetworkP2PConfigs._bIsEnableP2P == true ? 1 : 0.5;
                }));

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 设置P2P配置
        /// </summary>
        private int HandleSetP2PInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                //发送获取指令
                #region 参数检查及验证

                if (_objDevParams == null)
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey) == true)
                    return (int)ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;

                #endregion

                #region 下发命令(C)

                uint nCmd = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_P2P_INFO;
                string sRetJson = "";

                // Builds the payload by hand, e.g. enabled with port 6000 gives
                // {"isEnable":1,"port":6000}; the port comes from what GetUICfgs stored.
                string sJson = "{\"isEnable\":" + (_objNetworkP2PConfigs._bIsEnableP2P == true ? "1" : "0") + ",";
                sJson += "\"port\":" + _objNetworkP2PConfigs._nP2PPort.ToString() + "}";
                Byte[] bytes = System.Text.Encoding.Default.GetBytes(sJson);
                nResult = DeviceCmdManager.SetDevCommand(ref _objDevParams, nCmd, bytes, ref sRetJson);
                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS && sRetJson.Length > 0)
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>(sRetJson);
                    // As in the read path, a "ret" field overrides the command result and a
                    // failure returns before logout or notification.
                    if (jsonObj.ret != null)
                        nResult = (int)jsonObj.ret;
                    if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                        return nResult;


                    #region 通知刷新p2p服务

                    // After the device accepts the new settings, the device session is logged out
                    // with LoginMode.Final.
                    DeviceInfoManager.LogoutDevice(LoginMode.Final, _objDevParams._sDevUniqueKey, true, false);

                    #endregion

                    // The caller gets the set-ok-and-reboot message only on full success; on
                    // failure sNotification is left as passed in.
                    sNotification = LanguageDefines._objP2PSetOkNReboot.ToString();
                }

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// 点击"启用P2P"
        /// </summary>
        private void HandleEnableP2P(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clicks before InitView have no config to update.
                if (_objNetworkP2PConfigs == null)
                    return;

                _objNetworkP2PConfigs._bIsEnableP2P = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 点击"禁用P2P"
        /// </summary>
        private void HandleDisableP2P(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objNetworkP2PConfigs == null)
                    return;

                // Declining the confirmation puts the enable control back on and keeps P2P enabled
                // in the config.
                if (DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.SetupTask, LanguageDefines._objP2POffNotice.ToString()) == false)
                {
                    IsEnableP2P.IsChecked = true;
                    _objNetworkP2PConfigs._bIsEnableP2P = true;
                    return;
                }
                _objNetworkP2PConfigs._bIsEnableP2P = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// P2P启禁用发生变化
        /// </summary>
        private void HandleP2PEnableChg(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Changes raised before the control is loaded, or before InitView, are ignored.
                if (_objDevSetupParams == null || _objDevSetupParams._bIsUserControlLoaded == false)
                    return;
                if (P2PPortGrid == null)
                    return;

                // Opacity follows the grid's own IsEnabled: 1 when enabled, 0.5 when not.
                P2PPortGrid.Opacity = P2PPortGrid.IsEnabled == true ? 1 : 0.5;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 端口只保留数字
        /// </summary>
        private void HandleInputNumber(object sender, KeyEventArgs e)
        {
            try
            {
                int nMax;

                // The helper filters the key and gives the upper bound in nMax; a false result
                // stops here.
                if (DialogHelper.HandleInputNumber(ref sender, ref e, out nMax) == false)
                    return;

                if (!(sender is TextBox))
                    return;

                // nMin, nMax and the final -1 are passed unchanged to HandleAppendNumber, which
                // builds the new text.
                int nMin = 65533;
                TextBox inputText = sender as TextBox;
                DialogHelper.HandleAppendNumber(ref inputText, ref e, ref nMax, ref nMin, -1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

/*
 * Shows and writes a device's ONVIF settings: the enable flag and the ONVIF port. InitView must
 * run first, because the read and write paths depend on the device and common setup objects it
 * stores. HandleSetting is the entry point. When the common params ask to save, it validates,
 * sends the enable flag and ports, waits for the device to reconnect, then reads back. Otherwise
 * it only reads. GetUICfgs copies the typed port into the shared DevNetPortInfo. _bIsEnabelOnvif
 * is set by the radio buttons and by each read, and each write sends it.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.NetworkChildViews
{
    /// <summary>
    /// OnvifSet.xaml 的交互逻辑
    /// </summary>
    public partial class OnvifSet : UserControl
    {
        /// <summary>
        /// 是否初始话页面
        /// </summary>
        private bool _bIsInitedView = false;

       /// <summary>
        /// Get device parameter from listview which came from other view content,include:
        /// 1.device info,like ip port,auth info,version...
        /// 2.device config info,like record_config,usrs_config and so on
        /// 3.device unreboot state
        /// 4.device Alarm state
        /// </summary>
        private SetupViewDevParams _objDevParams;

        /// <summary>
        /// 获取NetworkSettingView界面公共配置
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

       

        /// <summary>
        /// 是否启用
        /// </summary>
        private bool _bIsEnabelOnvif;

        /// <summary>
        /// 构造函数
        /// </summary>
        public OnvifSet()
        {
            // Exceptions from InitializeComponent go to ExceptionHelper.ExceptionParser instead of
            // being left uncaught by the constructor.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 初始界面
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // InitView takes effect only once: later calls, even with another device's params,
                // are ignored and the first references are kept.
                if (_bIsInitedView)
                    return;
                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
      
        /// <summary>
        /// 处理设置
        /// </summary>
        public void HandleSetting(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo, ref int nResult, ref string sNotification)
        {
            try
            {
                // _bIsSaveConfigs chooses between write-then-read and read-only. In the write
                // branch, the caller gets nResult and sNotification from the set call.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    //设置ONVIF信息
                    this.HandleSetOnvifInfos(ref objDevNetPortInfo, ref nResult, ref sNotification);                    
                    //重新获取一遍
                    int nHandleRes = 0;
                    // The read-back uses its own result and message locals, so its outcome never
                    // replaces the set outcome. It still refreshes objDevNetPortInfo and the
                    // controls.
                    string sGetRes = string.Empty;
                    // Blocks the calling thread for one second between the set, which has already
                    // waited for reconnection, and the read-back.
                    Thread.Sleep(1000);
                    HandleGetOnvifInfos(ref objDevNetPortInfo, ref nHandleRes,ref sGetRes);
                }
                else
                {
                    //获取ONVIF信息
                    this.HandleGetOnvifInfos(ref objDevNetPortInfo, ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }           
        }
        /// <summary>
        /// 获取UI里面的配置
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo)
        {
            // If validation stops before the conversion, nOnvifPort stays 0. That 0 is still
            // written to objDevNetPortInfo.onvifPort even though the method then returns false.
            int nOnvifPort = 0;
            bool bIsOK = false;
            try
            {
                nOnvifPort = 0;
                // Dispatcher.Invoke runs the lambda synchronously on the UI thread, so this can be
                // called from a worker thread. The captured locals carry the results back out.
                this.Dispatcher.Invoke(() =>
                {
                    bIsOK = false;
                    // A failed port format check returns from the lambda with bIsOK false and the
                    // port still 0.
                    if (!NumberValidationRule.CheckOnvifPortRegex(OnvifPortText.Text, LanguageDefines._objOnvifPort.ToString(),true))
                        return;
                    // Reached only after the regex check passes, so text such as "8080" converts
                    // to 8080.
                    nOnvifPort = Convert.ToInt32(OnvifPortText.Text);
                    //检测是否存在存在相同端口
                    if (NetworkSettingsView.CheckPortExitsAfterUI(DeviceSetupMenu.DevOnvif))
                        return;
                    // Reached only when the format check passed and CheckPortExitsAfterUI found no
                    // clash for the ONVIF entry.
                    bIsOK = true;
                });
                objDevNetPortInfo.onvifPort = nOnvifPort;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // False after a bad format, a duplicate port or an exception.
            return bIsOK;
        }
        /// <summary>
        /// 获取ONVIF信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetOnvifInfos(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo, ref int nResult, ref string sNotification)
        {
            try
            {
                // These early returns are inside the try, so the finally below still refreshes the
                // controls. nResult is left unchanged, so the return value and nResult can differ
                // here.
                if (_objDevParams == null)
                    return (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                if (_objDevParams._objDeviceInfo == null)
                    return (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                var nModelType = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Model;
                //原界面配置对象为null，则视为打开主界面配置
                if (objDevNetPortInfo == null)
                {
                    // A null port object means no device query is made. The finally then sets the
                    // radio buttons from the field but leaves the port text as it is.
                    nResult = 1;
                    return 1;
                }
                //获取ONVIF验证信息
                var nEnable = 0;
                //当设备获取设备型号失败的时候，设置Onvif会返回错误-级联布防数达到上限
                if (_objDevParams._objDeviceInfo._objBaseInfos.IsModel3000To4000() || _objDevParams._objDeviceInfo._objBaseInfos.IsModel6000To7000())
                {
                    // A negative onvifState means the agent-state read failed.
                    int onvifState = 0;
                    DevSetNetworkBusiness.HandleGetOnvifAgentState(ref nResult, ref sNotification, ref _objDevParams, ref onvifState);
                    //当检测是不是3000到4000的时候，一般设备型号还是0，所以这里get命令无效，因此这里为获取失败时，返回1
                    if (onvifState < 0)
                    {
                        // On failure the enable flag keeps its previous value, because the
                        // assignment below is skipped.
                        nResult = 1;
                        return nResult;
                    }
                    else
                    {
                        nResult = (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                        nEnable = onvifState;
                        
                    }
                    // Any positive state counts as enabled; for example, a state of 2 gives true.
                    _bIsEnabelOnvif = nEnable > 0;
                }
                else
                {
                    int nAuthenability = 0;
                    DevSetNetworkBusiness.HandleGetOnvifAuthRequired(ref nResult, ref sNotification, ref _objDevParams, ref nAuthenability);
                    // A negative value sets nResult to 1 but does not return. Execution continues
                    // to the P2P read.
                    if (nAuthenability < 0)
                    {
                        nResult = 1;
                    }
                    nEnable = nAuthenability;              
                    // Only exactly 1 counts as enabled, so -1 or 2 gives false. Both branches then
                    // call HandleGetP2PPortInfo with the same nResult and sNotification
                    // references, so that call can replace their values.
                    _bIsEnabelOnvif = nEnable == 1;
                }
                
                //获取P2P端口信息，用于后面的判断
                DevSetNetworkBusiness.HandleGetP2PPortInfo(ref nResult, ref sNotification, ref _objDevParams, ref objDevNetPortInfo);
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                // The finally runs on every exit path, including early returns and exceptions. So
                // the radio buttons always match _bIsEnabelOnvif afterwards.
                try
                {
                    //界面操作
                    var objTempNetPort = objDevNetPortInfo;
                    // The ref parameter was copied into a local above, because a C# lambda cannot
                    // capture a ref parameter.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (objTempNetPort != null)
                            OnvifPortText.Text = objTempNetPort.onvifPort.ToString();
                        // Both buttons are set explicitly so they always show opposite states.
                        IsEnableOnvif.IsChecked = _bIsEnabelOnvif;
                        IsDisableOnvif.IsChecked = !_bIsEnabelOnvif;
                    });
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
            // After a full read, this is whatever the P2P call left in nResult.
            return nResult;
        }
        /// <summary>
        /// 检测是否存在冲突
        /// </summary>
        /// <param name="objDevNetPortInfo"></param>
        /// <returns></returns>
        private bool CheckOnvifConfig(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo, ref string sNotification)
        {
            try
            {
                // Checks run in order and the first failure sets its message. For example, ONVIF
                // 80 with web 80 gives Err3 even if HTTPS is also 80.
                var nOnvifPort = objDevNetPortInfo.onvifPort;
                //端口是否为零
                if (nOnvifPort == 0)
                {
                    sNotification = LanguageDefines._objOnvifPortErr1.ToString();
                    return false;
                }
                //是否为21端口
                if (nOnvifPort == 21)
                {
                    sNotification = LanguageDefines._objOnvifPortErr2.ToString();
                    return false;
                }
                //是否存在WEB端口冲
                if (nOnvifPort == objDevNetPortInfo.webPort)
                {
                    sNotification = LanguageDefines._objOnvifPortErr3.ToString();
                    return false;
                }
                //是否存在Https端口冲突
                if (nOnvifPort == objDevNetPortInfo.httpsPort)
                {
                    sNotification = LanguageDefines._objOnvifPortErr4.ToString();
                    return false;
                }
                //是否存在P2P端口冲突
                if (nOnvifPort == objDevNetPortInfo.p2pPort)
                {
                    sNotification = LanguageDefines._objOnvifPortErr5.ToString();
                    return false;
                }
                //是否存在Rtsp端口冲突
                if (_objDevParams._objDeviceInfo == null)
                    return false;
                // A null _objDeviceInfo, just above, returns false without setting sNotification.
                // The RTSP clash applies only to Model values strictly between 3000 and 4000 or
                // 6000 and 7000. For example, model 3500 with RTSP and ONVIF both 554 gives Err6,
                // while model 4000 or 5000 passes.
                var nModelType = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Model;
                if (((nModelType > 3000 && nModelType < 4000) || (nModelType > 6000 && nModelType < 7000)) && objDevNetPortInfo.rtspPort == nOnvifPort)
                {
                    sNotification = LanguageDefines._objOnvifPortErr6.ToString();
                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return true;
        }
        /// <summary>
        /// 设置ONVIF信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetOnvifInfos(ref DeviceDefines.DevNetPortInfo objDevNetPortInfo, ref int nResult, ref string sNotification)
        {
            try
            {
                // nResult starts as success, so a run where no step fails reports success unless
                // the reconnect wait changes it.
                nResult = (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                //检测参数
                #region 参数判断
                if (_objDevParams == null)
                    return (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                if (StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                //是否和HTTP,HTTPS...等端口重复
                if (!CheckOnvifConfig(ref objDevNetPortInfo, ref sNotification))
                {
                    // CheckOnvifConfig also returns false when device info is null, so that case
                    // ends here with nResult 1 before the later null check is reached.
                    nResult = 1;
                    return nResult;
                }
                if (_objDevParams._objDeviceInfo == null)
                    return (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_BAD_PARAMS;
                var nModelType = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Model;
                #endregion               
                //保存ONVIF验证信息
                if (_objDevParams._objDeviceInfo._objBaseInfos.IsModel3000To4000() || _objDevParams._objDeviceInfo._objBaseInfos.IsModel6000To7000())
                {
                    // Sends 1 or 0 from _bIsEnabelOnvif, which holds the user's radio choice or
                    // the last value read. Any nonzero return stops the method before the ports
                    // are written.
                    if (DevSetNetworkBusiness.HandleSetOnvifEnable(_bIsEnabelOnvif ? 1 : 0, ref nResult, ref sNotification, ref _objDevParams) != 0)
                    {
                        nResult = 1;//跳过后面设置
                        return nResult;
                    }
                }
                else
                {
                    if (DevSetNetworkBusiness.HandleSetOnvifAuthEnable(_bIsEnabelOnvif ? 1 : 0, ref nResult, ref sNotification, ref _objDevParams) != 0)
                    {
                        nResult = 1;//跳过后面设置
                        return nResult;
                    }
                }
                //保存ONVIF端口信息,onvif和rtpsp共用端口
                if (DevSetNetworkBusiness.HandleSetPortInfos(ref nResult, ref sNotification, ref _objDevParams, ref objDevNetPortInfo) != 0)
                {
                    // The whole DevNetPortInfo is written. A failure skips the reconnect wait.
                    nResult = 1;
                    return nResult;
                }
                //NOTE:T13状态暂时需要halt才可非手动获取登录，因此，3000-4000均先halt后重连
                var bIsHalt = true;
                //判断是否设备重启
                DeviceInfoManager.WaitDeviceReconnected(true, bIsHalt, _objDevParams._sDevUniqueKey, ref nResult, ref sNotification, ref _objDevParams._objDeviceInfo._objBaseInfos, 10);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // After a full write, nResult is whatever WaitDeviceReconnected left. It is always
            // called with bIsHalt true and a last argument of 10.
            return nResult;
        }

        /// <summary>
        /// 启用ONVIF验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleEnableOnvifAuth(object sender, RoutedEventArgs e)
        {
            // Only records the choice; nothing reaches the device until HandleSetting runs with
            // saving enabled.
            _bIsEnabelOnvif = true;
        }

        /// <summary>
        /// 禁用ONVIF验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDisableOnvifAuth(object sender, RoutedEventArgs e)
        {
            _bIsEnabelOnvif = false;
        }

        /// <summary>
        /// Key filter for the port box. DialogHelper.HandleInputNumber decides whether the key is
        /// handled further and supplies nPortBoundary. Only for TextBox senders is the input then
        /// passed to HandleAppendNumber, with 65533 as the upper limit.
        /// </summary>
        private void HandleInputNumber(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (!DialogHelper.HandleInputNumber(ref sender, ref e, out int nPortBoundary))
                    return;
                if (!(sender is TextBox))
                    return;
                int nPortMaxNum = 65533;
                // The as-cast cannot yield null here, because the is-check above already returned
                // for anything other than a TextBox.
                var obViewContent = sender as TextBox;
                DialogHelper.HandleAppendNumber(ref obViewContent, ref e, ref nPortBoundary, ref nPortMaxNum);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Shows a device's cloud storage quota, free space and status, and lets the user switch cloud
 * recording on or off and enter or fetch an authorization code. When not saving, HandleSetting
 * reads the cloud configuration. When saving, it branches on _nOperateType to write the
 * configuration, accept an authorization, or open the authorization address; any other operation
 * type does nothing. The button handlers set that operation type and then call
 * RecordSettingsView.DoTaskManagePatcher. _objCloudServerConfigs is shared by the read, the
 * writes, the radio handlers and GetUICfgs, which copies the typed code into it before an accept.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.VMSHelper;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;


namespace EvraVia.Views.DeviceSetup.IPCSetupViews.RecordChildViews
{
    #region 相关控件显示逻辑

    public partial class CloudSrvSet : UserControl
    {
        #region  私有变量

        /// <summary>
        /// Set on the first InitView call; later calls return without replacing the stored
        /// parameters.
        /// </summary>
        private bool _bIsInitedView;                               // 是否已经初始化视图
        private SetupViewDevParams _objDevParams;                  // 当前设备参数
        private SetupViewCommonParams _objDevSetupParams;          // 设备配置通用参数       
        /// <summary>
        /// 云服务配置
        /// </summary>
        private CloudServerConfigs _objCloudServerConfigs = null;
        /// <summary>
        /// 云服务扩展配置
        /// </summary>
        private CloudServerCfgEx _objCloudServerCfgEx = null;

        #endregion // 私有变量

        #region 初始化接口

        public CloudSrvSet()
        {
            // Both configuration objects exist before InitializeComponent so handlers and the
            // first read never see null; the business calls receive them by ref.
            _objCloudServerConfigs = new CloudServerConfigs();
            _objCloudServerCfgEx = new CloudServerCfgEx();

            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary> 初始视图 </summary>
        /// <param name="objDevParams">键值对格式的设备参数</param>
        /// <param name="objSetupViewCommonParams">用户配置参数</param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (true == _bIsInitedView)
                {
                    return;
                }

                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        #endregion // 初始化接口

        #region 其它接口

        public void HandleSetting(ref int nResult, ref String sNotification)
        {
            try
            {
                if (true == _objDevSetupParams._bIsSaveConfigs)
                {                    
                    // Each saving operation maps to one handler; an operation type not listed here
                    // leaves nResult and sNotification as the caller passed them.
                    if (SetupOperateType.SaveCloudSrv == _objDevSetupParams._nOperateType)
                    {
                        HandleSetCloudSrvInfos(ref nResult, ref sNotification);
                    }
                    else if (SetupOperateType.AcceptCloudSrvAuth == _objDevSetupParams._nOperateType)
                    {
                        HandleAcceptCloudSrvAuth(ref nResult, ref sNotification);
                    }
                    else if (SetupOperateType.GetCloudAuthCode == _objDevSetupParams._nOperateType)
                    {
                        HandleGetCloudSrvAuthCode(ref nResult, ref sNotification);
                    }                    
                }
                else
                {
                    HandleGetCloudSrvInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary> 获取界面配置值 </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                // Runs on the control's thread because it reads AuthCodeText; Invoke is
                // synchronous, so bIsOK is final when returned.
                this.Dispatcher.Invoke(
                    delegate ()
                    {
                        // With cloud storage disabled, no code or path check is required and the
                        // check passes at once.
                        if (0 == _objCloudServerConfigs.isEnable)
                        {
                            bIsOK = true;
                            return;
                        }
                        
                        // Copies the typed code into the configuration that the accept call sends,
                        // even if the checks below then fail.
                        _objCloudServerConfigs.code = AuthCodeText.Text;
                        if (true == StringHelper.IsEmpty(ref _objCloudServerConfigs.code))
                        {
                            // An empty code shows a notification built from the field title and
                            // returns with bIsOK still false.
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, AuthCodeTitle.Text + LanguageDefines._sSplitColon 
                                + LanguageDefines._objOperateIsEmpty);
                            return;
                        }

                        // Last gate: if PopupRecordSetCheckPathNotice returns false for the cloud
                        // location, bIsOK stays false.
                        if (false == VMSDeviceUIHelper.PopupRecordSetCheckPathNotice(_objDevSetupParams._bIsFtpPathSet, RECORD_STORE_LOCATION_PATH.CLOUD,
                            ref _objDevParams._objDeviceInfo, false))
                        {
                            return;
                        }

                        bIsOK = true;
                    }
                );
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return bIsOK;
        }

        #endregion // 其它接口

        #region 私有接口
        #region 获取云服务的信息

        private void InitViewUI()
        {
            try
            {
                // Chooses _nSrvNetType from the user's language: 2 for either Chinese setting, 1
                // for any other. If the user-access singleton or its module is null, the value is
                // left unchanged.
                if (null != _objCloudServerCfgEx)
                {
                    if (null != UserAccessModuleSingleton.Instance && null != UserAccessModuleSingleton.Instance._objUserAccessModule)
                    {
                        LocalLanguage localLanguage = UserAccessModuleSingleton.Instance._objUserAccessModule._LocalLanguage;
                        if (LocalLanguage.Language_ZhCHS == localLanguage
                            || LocalLanguage.Language_Zh == localLanguage)
                        {
                            _objCloudServerCfgEx._nSrvNetType = 2;
                        }
                        else
                        {
                            _objCloudServerCfgEx._nSrvNetType = 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// bIsRefreshAuthCode decides whether the code box is overwritten from the device; the
        /// accept path passes false so the code the user typed stays visible.
        /// </summary>
        private int HandleGetCloudSrvInfos(ref int nResult, ref String sNotification, bool bIsRefreshAuthCode = true)
        {
            try
            {
                DevSetRecordBusiness.HandleGetCloudCfgs(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objCloudServerConfigs);
                // On a failed read the controls are not touched and the error is returned.
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                this.Dispatcher.Invoke(
                    delegate ()
                    {
                        CloudSrvTSpaceText.Text = _objCloudServerConfigs.quota.ToString() + "MB";
                        // Free space is quota minus used, e.g. a quota of 1024 with 300 used shows
                        // 724MB.
                        CloudSrvFSpaceText.Text = (_objCloudServerConfigs.quota - _objCloudServerConfigs.used).ToString() + "MB";
                        CloudSrvStatusText.Text = _objCloudServerConfigs.statusMsg;

                        // Any non-zero isEnable counts as enabled, and the disable button is set
                        // to its exact complement.
                        IsEnableCloudSrv.IsChecked = (0 != _objCloudServerConfigs.isEnable);
                        IsDisableCloudSrv.IsChecked = (0 == _objCloudServerConfigs.isEnable);               
                        if (true == bIsRefreshAuthCode)
                        {
                            AuthCodeText.Text = _objCloudServerConfigs.code;
                        }
                    }
                );
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nResult;
        }

        #endregion

        #region 设置云服务吧的信息

        private int HandleSetCloudSrvInfos(ref int nResult, ref String sNotification)
        {
            try
            {
                // _objCloudServerCfgEx goes with the write, carrying the _nSrvNetType value set by
                // InitViewUI if that has run.
                DevSetRecordBusiness.HandleSetCloudCfgs(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objCloudServerConfigs, ref _objCloudServerCfgEx);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // Only after a successful write: pause one second, then re-read and refresh the
                // controls, including the code box. The re-read result is kept apart, so the
                // caller still sees the write result.
                System.Threading.Thread.Sleep(1000);

                int nTmpResult = 0;
                String sTmpNotification = String.Empty;
                HandleGetCloudSrvInfos(ref nTmpResult, ref sTmpNotification);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nResult;
        }

        #endregion

        #region 授权相关

        private int HandleAcceptCloudSrvAuth(ref int nResult, ref String sNotification)
        {
            try
            {
                // Sends the configuration together with the extended configuration; on the button
                // path its code field was filled from AuthCodeText by GetUICfgs.
                DevSetRecordBusiness.HandleAcceptCloudSrvAuth(ref nResult, ref sNotification, ref _objDevParams,
                    ref _objCloudServerConfigs, ref _objCloudServerCfgEx);
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                int nTmpResult = 0;
                String sTmpNotification = String.Empty;
                // Re-reads at once, without the pause used after a save, and passes false so the
                // entered code is not replaced.
                HandleGetCloudSrvInfos(ref nTmpResult, ref sTmpNotification, false);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nResult;
        }

        #endregion // 授权相关

        #region 界面处理响应
        /// <summary>
        /// 使能云服务
        /// </summary>
        private void HandleEnableCloudSrv(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clicks are ignored until the control is marked loaded, so the radio state set
                // while loading does not change isEnable. The value reaches the device with the
                // next write or accept call.
                if (false == _objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }
                _objCloudServerConfigs.isEnable = 1;
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }

        /// <summary>
        /// 禁用云服务
        /// </summary>
        private void HandleDisableCloudSrv(object sender, RoutedEventArgs e)
        {
            try
            {
                if (false == _objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                _objCloudServerConfigs.isEnable = 0;
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }

        private int HandleGetCloudSrvAuthCode(ref int nResult, ref String sNotification)
        {
            try
            {                
                // Only an absolute http or https address is used; a null, relative or other-scheme
                // authAddr returns nResult unchanged without starting anything.
                if (false == Uri.TryCreate(_objCloudServerConfigs.authAddr, UriKind.Absolute, out Uri authUri)
                    || (authUri.Scheme != Uri.UriSchemeHttp && authUri.Scheme != Uri.UriSchemeHttps))
                {
                    return nResult;
                }

                // Hands the absolute URI to Process.Start; nResult is not changed on this path
                // either.
                Process.Start(authUri.AbsoluteUri);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nResult;
        }

        private void HandleGetAuthCode(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the operation type that HandleSetting branches on, then calls
                // DoTaskManagePatcher for DevCloudSrv. No field check runs first because this path
                // uses only authAddr.
                _objDevSetupParams._nOperateType = SetupOperateType.GetCloudAuthCode;
                RecordSettingsView.DoTaskManagePatcher(DeviceSetupMenu.DevCloudSrv, true);
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }

        private void HandleAcceptAuthCode(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetUICfgs runs first to copy and check the code. If it returns false, the
                // operation type is not changed and DoTaskManagePatcher is not called.
                if (false == GetUICfgs())
                {
                    return;
                }

                _objDevSetupParams._nOperateType = SetupOperateType.AcceptCloudSrvAuth;
                RecordSettingsView.DoTaskManagePatcher(DeviceSetupMenu.DevCloudSrv, true);
            }
            catch (Exception excp)
            {
                ExceptionHelper.ExceptionParser(false, ref excp, true);
            }
        }
        #endregion // 界面处理响应
        #endregion // 私有接口       
    }

    #endregion // 相关控件显示逻辑
}

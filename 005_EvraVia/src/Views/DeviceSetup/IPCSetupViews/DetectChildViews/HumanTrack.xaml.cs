/*
 * Child view for the human tracking switch and the pan-tilt self-test button, driven by its
 * AutoTrack parent. InitView stores the device parameters and the parent, and shows the self-test
 * grid only when the device reports that ability. HandleSetting either runs a self-test, when the
 * setup button has set that operation type, or reads or saves the tracking switch, returning the
 * device's enable state to the caller. Checkbox events go to the parent, which may set this switch
 * back through TurnOnSwitch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Windows.Threading;
using IVYAppSkin.Controls.Button;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using EvraVia.Defines;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Model.Wins;
using EvraVia.Views.DIYViews.SetupRelated;
using CynoNia.SDK;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using System.Windows.Controls.Primitives;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// HumanTrack.xaml 的交互逻辑
    /// </summary>
    public partial class HumanTrack : UserControl
    {
        /// <summary>
        /// Set after the first InitView; InitViewUI still runs on every call.
        /// </summary>
        private bool _bIsInitedView = false;                    //是否初始化过视图
        private bool _bIsPTZSelfTestFlag = false;               //是否支持云台自检
        /// <summary>
        /// Holds both the last value read from the device and the checkbox value captured by
        /// GetUICfgs. The save path sends whichever was stored last.
        /// </summary>
        private bool _bIsHumanTrackEnable = false;              //智能追踪是否开启
        /// <summary>
        /// Parent set in InitView; until then, the checkbox handlers do nothing.
        /// </summary>
        private AutoTrack? _objAutoTrack = null;                //父容器

        //当前操作相关参数
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        public HumanTrack()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, in AutoTrack objAutoTrack)
        {
            try
            {
                this._objDevParams = objDevParams;
                this._objDevSetupParams = objSetupViewCommonParams;
                this._objAutoTrack = objAutoTrack;
                DeviceAbilities objDevAbility = null!;
                this._objDevParams?.GetDeviceAbilities(ref objDevAbility);
                // This capability decides whether InitViewUI shows the self-test grid.
                this._bIsPTZSelfTestFlag = objDevAbility._bPTZSelfTestFlag;
                InitViewUI();
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        private void InitViewUI()
        {
            try
            {
                DialogHelper.RefreshUIVisibility(this.PTZSelfTestGrid, _bIsPTZSelfTestFlag);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 操作设备总入口
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <param name="bIsTurnOnHumanTrack"></param>
        public void HandleSetting(ref int nResult, ref string sNotification, out bool bIsTurnOnHumanTrack)
        {
            bIsTurnOnHumanTrack = false;
            try
            {
                //只有单纯 点击 设置按钮, 才判断
                if(_objDevSetupParams._nOperateType == SetupOperateType.PTZSelfTest)
                {
                    // Resets this object's operation type, so a later call is handled as a normal
                    // read or save unless the self-test button is pressed again.
                    _objDevSetupParams._nOperateType = SetupOperateType.GetConfig;
                    //判断是否支持设置PTZ自检, 最低优先级
                    if (_bIsPTZSelfTestFlag)
                    {
                        // Temporary values keep a successful self-test from touching the caller's
                        // result; a zero code leaves nResult and sNotification unchanged.
                        int nTempResult = 0;
                        string sTempNotification = string.Empty;
                        DevSetPTZBusiness.SetPTZSelfTest(ref nTempResult, ref sTempNotification, ref _objDevParams);
                        if(nTempResult != 0)
                        {
                            // On a self test failure the message and the error code are passed on,
                            // so the operation is reported as failed.
                            nResult = nTempResult;
                            sNotification = sTempNotification;
                        }
                    } 
                }
                else    //处理当前查询和配置逻辑
                {
                    //如果点击的不是设置按钮则执行获取参数
                    if (!_objDevSetupParams._bIsSaveConfigs)
                    {
                        // The out flag carries the device's tracking state back to AutoTrack.
                        HandleGetHumanTrackInfos(ref nResult, ref sNotification, out bIsTurnOnHumanTrack);
                    }
                    //点击了设置按钮
                    else
                    {
                        // Sends the value captured by GetUICfgs, so GetUICfgs must run first for
                        // the checkbox state to be the one saved.
                        HandleSetHumanTrackInfos(ref nResult, ref sNotification);
                        //设置过后回读一下
                        {
                            int nTempResult = 0;
                            string sTempNotification = string.Empty;
                            // The read-back after one second uses separate result values, so only
                            // the save's result reaches the caller, while the out flag and the
                            // checkbox come from the read-back.
                            Thread.Sleep(1000);
                            HandleGetHumanTrackInfos(ref nTempResult, ref sTempNotification, out bIsTurnOnHumanTrack);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 获取当前UI值
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                // Reads the checkbox on the UI thread, where an unset (null) check state counts as
                // off. The result is false only when the invoke throws.
                this.Dispatcher.Invoke(() =>
                {
                    this._bIsHumanTrackEnable = IsEnableHumanTrack.IsChecked.GetValueOrDefault();
                    bIsOK = true;
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return bIsOK;
        }

        private int HandleGetHumanTrackInfos(ref int nResult, ref string sNotification, out bool bIsTurnOnHumanTrack)
        {
            bIsTurnOnHumanTrack = false;
            try
            {
                DevSetDetectionBusiness.HandleGetHumanTrackInfos(ref nResult, ref sNotification, ref this._objDevParams, ref _bIsHumanTrackEnable);
                // On an error, the checkbox is not updated and the out flag stays false.
                if (nResult != 0)
                {
                    return nResult;
                }
                bIsTurnOnHumanTrack = _bIsHumanTrackEnable;

                this.Dispatcher.Invoke(() =>
                {
                    IsEnableHumanTrack.IsChecked = _bIsHumanTrackEnable;
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        private int HandleSetHumanTrackInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetDetectionBusiness.HandleSetHumanTrackInfos(_bIsHumanTrackEnable, ref nResult, ref sNotification, ref this._objDevParams);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return nResult;
        }

        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                //自检优先级最低
                this._objDevSetupParams._nOperateType = SetupOperateType.PTZSelfTest;
                // The operation type is set first, so the next HandleSetting call on this object
                // takes the self-test branch.
                DetectSettingsView.HandleClickSetupBtn();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleEnableHumanTrack(object sender, RoutedEventArgs e)
        {
            try
            {
                // Forwarded to the parent, which applies the radar coupling and schedule
                // visibility.
                this._objAutoTrack?.SetHumanTrackEnable(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDisableHumanTrack(object sender, RoutedEventArgs e)
        {
            try
            {
                this._objAutoTrack?.SetHumanTrackEnable(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 只改变界面状态
        /// </summary>
        /// <param name="bIsEnable"></param>
        internal void TurnOnSwitch(bool bIsEnable)
        {
            try
            {
                // Changes only the checkbox, not the stored state or the device. It does not go
                // through the dispatcher, so it must be called on the UI thread.
                this.IsEnableHumanTrack.IsChecked = bIsEnable;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Lets the user mark privacy zones over a video background for one device and send them, together
 * with an enable flag, through DevSetVideoBusiness. The first InitView stores the device
 * parameters, sets the preview's play key and builds a ZoneSelectStyle overlay inside
 * PrivacyZoneSet. Later InitView calls only clear the drawn zones and refresh the background.
 * HandleSetting either reads the flag and zones and redraws them, or in save mode sends the
 * overlay's zones with _bIsEnablePrivacy and reads them back after a second. The enable flag is
 * shared by the radio handlers, both SDK calls and the UI sync.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.VMSHelper;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// PrivateZone.xaml 的交互逻辑
    /// </summary>
    public partial class PrivateZone : UserControl
    {
        private bool _bIsInitedView = false;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Privacy enable flag: the two radio handlers write it, and both SDK calls receive it by
        /// ref, so a read can replace it.
        /// </summary>
        private bool _bIsEnablePrivacy = false;
        /// <summary>
        /// Zone overlay, created once in InitViewUI; InitView takes its short refresh path only
        /// while this is non-null.
        /// </summary>
        private ZoneSelectStyle _objMultiSelectZoneStyle = null;
        /// <summary>
        /// 播放窗口句柄
        /// </summary>
        private IntPtr _ptrPlayerWndHandle = IntPtr.Zero;
        /// <summary>
        /// 预览通道信息
        /// </summary>
        private DevInfoInPlayer _objLiveDevChanInfos = null;

        /// <summary>
        /// This is view initializer.
        /// </summary>
        public PrivateZone()
        {
            _ptrPlayerWndHandle = IntPtr.Zero; // 先主窗，后再自己管
            _objLiveDevChanInfos = new DevInfoInPlayer(); // 先主窗，后再自己管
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
        /// This is view initialized function.
        /// </summary>
        /// <param name="objDevParams">The devices' parameters.</param>
        /// <param name="objSetupViewCommonParams">The view's common parameters.</param>
        public void InitView(
            in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            // The short path needs both the init flag and the overlay. If the flag is set but the
            // overlay is still null, the full setup below runs again.
            try
            {
                // 初始化：若控件已经初始化则跳过
                if (_bIsInitedView == true && _objMultiSelectZoneStyle != null)
                {
                    // Drawn zones are cleared before the background refresh, so a reopened view
                    // shows none until the next read redraws them.
                    _objMultiSelectZoneStyle?.ClearAllZones();

                    // 抓拍一张图片当背景
                    VMSDeviceUIHelper.GetLocalNewestSnapShotAsBkImg(in _objDevParams, FirstScreenVideoUIElement);

                    // 下面刷新视频为背景
                    VMSDeviceUIHelper.RefreshVideoAsBackground(
                        true,
                        ref _objLiveDevChanInfos,
                        ref FirstScreenVideoUIElement,
                        ref SecondScreenVideoUIElement);
                    // This path returns without storing the newly passed parameters, so the view
                    // stays bound to the device from the first call.
                    return;
                }

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                // The play key is set only when both the preview holder and the device parameters
                // exist; otherwise it is left unset.
                if (_objLiveDevChanInfos != null && objDevParams != null)
                {
                    _objLiveDevChanInfos.SetPlayKeyInfos(0, objDevParams._sDevUniqueKey);
                }

                // 初始化控件
                InitViewUI();
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// This is handling settings handler.
        /// </summary>
        /// <param name="nResult">The sdk operating result.</param>
        /// <param name="sNotification">The sdk operating notification.</param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // 是否保存按钮
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    // sdk：设置
                    HandleSetPrivacyZoneInfos(ref nResult, ref sNotification);

                    // 设置后等1秒，后再去获取
                    int nIgnored = 0;
                    // Throwaway variables keep the save's result code and message for the caller.
                    string sIgnored = string.Empty;
                    // Blocks the calling thread for one second before the read-back redraws the
                    // zones the device now reports.
                    Thread.Sleep(1000);
                    HandleGetPrivacyZoneInfos(ref nIgnored, ref sIgnored);
                }
                else
                {
                    // sdk：获取
                    HandleGetPrivacyZoneInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获取 UI 上的配置参数
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs()
        {
            // Returns true once the dispatcher call completes. No controls are copied here: the
            // radio handlers keep the enable flag current, and the zones are taken from the
            // overlay at save time.
            bool bIsOK = false;
            try
            {
                // UI线程:复制UI界面配置到内存中
                Dispatcher.Invoke(() =>
                {
                    // 数据
                    bIsOK = true;
                }
                );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bIsOK;
        }

        /// <summary>
        /// 初始化：GUI元件
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // 按不同设备类型决定区域划分
                bool bIs640_352;
                DevFlagsFromVMS objDevFlagsFromVmm = null;
                // GetDevFlagsFromVMS fills the flags by ref. When _objDevParams is null the call
                // is skipped and the flags stay null, which leads to the non-sf42p branch and the
                // argument 4.
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVmm);
                // 该设备类型使用 1，其余使用 4
                if (objDevFlagsFromVmm != null &&
                    (int)objDevFlagsFromVmm._nDevKitType == (int)DevKitType.sf42p)
                    bIs640_352 = true;
                else
                    bIs640_352 = false;
                // 再初始化区域选择背景
                if (_objMultiSelectZoneStyle == null)
                    _objMultiSelectZoneStyle = new ZoneSelectStyle(0, bIs640_352 ? (uint)1 : (uint)4);

                // 将区域选择背景增加到容器里面
                PrivacyZoneSet.Children.Add(_objMultiSelectZoneStyle);

                // 将视频作为背景
                VMSDeviceUIHelper.GetLocalNewestSnapShotAsBkImg(in _objDevParams, FirstScreenVideoUIElement);
                // Starts the video behind the overlay after the snapshot background is set. The
                // holder and both video elements go by ref, so the helper may replace them.
                VMSDeviceUIHelper.RefreshVideoAsBackground(
                    true,
                    ref _objLiveDevChanInfos,
                    ref FirstScreenVideoUIElement,
                    ref SecondScreenVideoUIElement);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// sdk：设置某设备的该参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetPrivacyZoneInfos(ref int nResult, ref string sNotification)
        {
            // The zones sent are whatever the overlay holds at this moment, paired with the
            // current enable flag.
            try
            {
                // 收集界面上选中的区域
                DeviceDefines.PrivacyZoneArea objZones = _objMultiSelectZoneStyle.GetAllPrivateZones();
                // Both the enable flag and the zone object are passed by ref, so the business call
                // may change them.
                DevSetVideoBusiness.HandleSetPrivacyZoneInfos(
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    ref _bIsEnablePrivacy,
                    ref objZones);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// sdk：获取某设备的该参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetPrivacyZoneInfos(ref int nResult, ref string sNotification)
        {
            DeviceDefines.PrivacyZoneArea objPrivacyZoneArea = null;
            try
            {
                // A new zone object is created for every read and filled by the business call.
                objPrivacyZoneArea = new DeviceDefines.PrivacyZoneArea();

                DevSetVideoBusiness.HandleGetPrivacyZoneInfos(
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    ref _bIsEnablePrivacy,
                    ref objPrivacyZoneArea);

                // 错误码
                if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    // A failed read returns before the UI sync, so the radio buttons and drawn
                    // zones keep their previous state, even though the ref call may already have
                    // changed _bIsEnablePrivacy.
                    return nResult;
                }

                // UI界面同步内存参数情况
                Dispatcher.Invoke(() =>
                {
                    // Both radio buttons are set explicitly, so exactly one of them shows as
                    // checked.
                    if (_bIsEnablePrivacy == true)
                    {
                        IsDisablePrivacyZone.IsChecked = false;
                        IsEnablePrivacyZone.IsChecked = true;
                    }
                    else
                    {
                        IsDisablePrivacyZone.IsChecked = true;
                        IsEnablePrivacyZone.IsChecked = false;
                    }
                    FirstScreenVideoUIElement.PointToScreen(new Point(0, 0));
                    // Draws the zones returned by the device onto the overlay.
                    _objMultiSelectZoneStyle.ManualGenerateZones(objPrivacyZoneArea);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Handles the select private zone.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event.</param>
        private void HandleSelectPrivacyZone(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the in-memory flag changes; the device is updated when HandleSetting runs
                // in save mode.
                _bIsEnablePrivacy = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Counterpart of HandleSelectPrivacyZone for the disable option; it is also memory-only
        /// until a save.
        /// </summary>
        private void HandleSelectNotPrivacyZone(object sender, RoutedEventArgs e)
        {
            try
            {
                _bIsEnablePrivacy = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

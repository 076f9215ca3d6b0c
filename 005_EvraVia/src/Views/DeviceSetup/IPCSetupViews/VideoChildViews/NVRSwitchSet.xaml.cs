/*
 * Maps a single on/off switch to a device's main stream format, with _nStreamFormat as the value
 * shared between the UI and DevSetVideoBusiness. InitView binds the device once. HandleSetting
 * then either reads the format from the device or, in save mode, writes _nStreamFormat and reads
 * it back after a second. The write sends _nStreamFormat as stored, so GetUICfgs has to run before
 * a save to copy the switch state into it. Turning the switch on asks the user to confirm, and the
 * switch is reverted if they decline.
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
using EvraVia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// NVR连接主子类切换控制 NVRSwitchSet.xaml 的交互逻辑
    /// </summary>
    public partial class NVRSwitchSet : UserControl
    {
        private bool _bIsInitedView = false;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Main stream format as last read from the device or copied from the switch; GetUICfgs
        /// maps on to 0 and off to 2.
        /// </summary>
        private int _nStreamFormat = 0;

        /// <summary>
        /// This is view initializer.
        /// </summary>
        public NVRSwitchSet()
        {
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
            try
            {
                // 初始化：若控件已经初始化则跳过
                if (_bIsInitedView) return;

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
        /// This is handling settings handler.
        /// </summary>
        /// <param name="nResult">The sdk operating result.</param>
        /// <param name="sNotification">The sdk operating notification.</param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            // The _bIsSaveConfigs flag chooses between a plain read and a write followed by a
            // read-back.
            try
            {
                // 是否保存按钮
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    // sdk：获取
                    HandleGetStreamFormat(ref nResult, ref sNotification);
                }
                else
                {
                    // sdk：设置
                    HandleSetStreamFormat(ref nResult, ref sNotification);

                    // 再获取一下
                    int nIgnored = 0;
                    // Read-back results go into throwaway variables, so the caller sees the
                    // outcome of the write.
                    string sIgnored = string.Empty;
                    // Blocks the calling thread for one second before the device is queried again.
                    Thread.Sleep(1000);
                    HandleGetStreamFormat(ref nIgnored, ref sIgnored);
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
            bool bIsOK = false;
            // A checked switch gives 0. Unchecked or null IsChecked gives 2, because
            // GetValueOrDefault turns null into false. For example, a device read as format 1
            // shows the switch off and, if left untouched, is saved as 2.
            try
            {
                // UI线程:复制UI界面配置到内存中
                Dispatcher.Invoke(() =>
                    {
                        // 数据
                        _nStreamFormat = NVRSwitchOn.IsChecked.GetValueOrDefault() ? 0 : 2;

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
        /// sdk：获取某设备的该参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetStreamFormat(ref int nResult, ref string sNotification)
        {
            // Starts as default, so an empty read leaves it null and the method returns before
            // touching the UI.
            JsonChanStreamFormat objJsonChanStreamFormat = default;
            try
            {
                // The format comes back through an out parameter. When it is null, _nStreamFormat
                // and the switch keep their previous values. Otherwise any nonzero mainFormat
                // leaves the switch off; both 1 and 2 uncheck it.
                DevSetVideoBusiness.HandleGetStreamFormat(
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    out objJsonChanStreamFormat);

                // 没拿到就结束业务
                if (objJsonChanStreamFormat == null)
                    return nResult;

                // UI界面同步内存参数情况
                Dispatcher.Invoke(() =>
                {
                    // 主码流格式
                    _nStreamFormat = objJsonChanStreamFormat.mainFormat;

                    // 主码流格式为0时开启
                    NVRSwitchOn.IsChecked = _nStreamFormat == 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// sdk：设置某设备的该参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetStreamFormat(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends _nStreamFormat as it stands: 0 or 2 after GetUICfgs, or the last value
                // read from the device if GetUICfgs was not called since.
                DevSetVideoBusiness.HandleSetStreamFormat(
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    _nStreamFormat);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Asks the user to confirm through a dialog tied to this device's unique key and the setup
        /// task type.
        /// </summary>
        private void HandleConfirmConnectNVR(object sender, RoutedEventArgs e)
        {
            try
            {
                // 开启NVR连接需要用户确认
                if (!DialogHelperEx.PopupOperateConfirmWnd(_objDevParams._sDevUniqueKey, VMSTaskType.SetupTask, LanguageDefines._objConfirmNVRSwitch.ToString(), "", "", true))
                {
                    // A declined confirmation unchecks the switch, so a following GetUICfgs
                    // records format 2; nothing is sent to the device here.
                    NVRSwitchOn.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

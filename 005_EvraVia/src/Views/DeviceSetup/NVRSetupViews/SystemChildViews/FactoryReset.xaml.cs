/*
 * A WPF panel that resets the device to factory settings and then asks it to reboot.
 * CheckIfCanProcess accepts only the factory-reset button, asks the user to confirm, and on
 * confirmation records the FactoryReset operate type. HandleFactoryResetInfos then runs the reset
 * and, only if that returned 0, the reboot. Exceptions are logged through ExceptionHelper and not
 * rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.SystemChildViews
{
    /// <summary>
    /// FactoryReset.xaml 的交互逻辑
    /// </summary>
    public partial class FactoryReset : UserControl
    {
        /// <summary>
        /// Device parameters given in InitView; the confirmation dialog uses their unique key, and
        /// the business calls take them by ref.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Receives the FactoryReset operate type once the user confirms.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        public FactoryReset()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 初始化界面参数
        /// </summary>
        /// <param name="objDevParams">设备参数</param>
        /// <param name="objSetupViewCommonParams">设置界面参数</param>
        public void InitView(in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitViewUI()
        {
        }
        /// <summary>
        /// 点击操作按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClickSetupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // The parent settings view handles the click, using the sender button.
                SystemSettingsView.HandleClickSetupBtn(sender);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 操作前进行检查界面
        /// </summary>
        /// <param name="sButtonName">按钮名称</param>
        /// <returns>可不可进行该项操作</returns>
        public bool CheckIfCanProcess(string sButtonName)
        {
            // Stays false for any other button, a declined confirmation or an exception.
            bool bCanReboot = false;
            try
            {
                // Buttons are matched by XAML element Name.
                if (!sButtonName.Equals(FactoryResetBtn.Name))
                {
                    return bCanReboot;
                }

                // The confirmation is tied to this device's unique key and the reset task type;
                // declining leaves the operate type unchanged.
                if (!DialogHelperEx.PopupOperateConfirmWnd(_objDevParams._sDevUniqueKey,
                    VMSTaskType.DevResetTask, LanguageDefines._objConfirmFactory.ToString()))
                {
                    return bCanReboot;
                }

                _objDevSetupParams._nOperateType = SetupOperateType.FactoryReset;
                bCanReboot = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bCanReboot;
        }

        /// <summary>
        /// 处理重置出厂设置信息
        /// </summary>
        /// <param name="nResult">处理结果</param>
        /// <param name="sNotification">通知信息</param>
        /// <returns></returns>
        public int HandleFactoryResetInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // A nonzero nResult means the reset failed, and the method returns before any
                // reboot is requested.
                DevSetSystemBusiness.HandleResetFactoryInfos(ref nResult, ref sNotification,
                    ref _objDevParams);
                if (nResult != 0)
                {
                    return nResult;
                }

                // The reboot's result goes into separate locals that are not read afterward, so
                // the caller's nResult and sNotification reflect only the reset.
                var nPreResult = 0;
                var sPreNotification = string.Empty;
                DevSetSystemBusiness.HandleSetRebootInfos(ref nPreResult, ref sPreNotification,
                    ref _objDevParams);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nResult;
        }
    }
}

/*
 * Holds an on/off NAA choice for one device's video setup in _bIsNAASet, the one value shared by
 * the radio-button handlers, the DevSetVideoBusiness calls and the UI. InitView must run first,
 * since HandleSetting reads the stored common parameters to decide between writing and reading. A
 * read copies the device state into _bIsNAASet and checks the matching radio button. A write sends
 * the current _bIsNAASet and then reads it back. UI work goes through Dispatcher.Invoke, so
 * HandleSetting can be called from a worker thread.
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
using CynoNia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// NAASet.xaml 的交互逻辑
    /// </summary>
    public partial class NAASet : UserControl
    {
        /// <summary>
        /// Guards InitView so that only the first call stores parameters; later calls keep the view
        /// bound to the first device.
        /// </summary>
        private bool _bIsInitedView = false;
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// Current NAA choice: the radio handlers set it, HandleSetNAAInfos sends it, and
        /// HandleGetNAAInfos overwrites it through its ref argument.
        /// </summary>
        private bool _bIsNAASet = false;

        /// <summary>
        /// This is view initializer.
        /// </summary>
        public NAASet()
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
                // Every later SDK call uses these two stored objects, and HandleSetting reads
                // _bIsSaveConfigs from the second, so InitView has to come first.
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
            try
            {
                // 是否保存按钮
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    // sdk：设置
                    HandleSetNAAInfos(ref nResult, ref sNotification);

                    // 再获取一下
                    int nIgnored = 0;
                    // The read-back uses throwaway result variables, so the caller still receives
                    // the write's result code and notification rather than the read's.
                    string sIgnored = string.Empty;
                    // Blocks the calling thread for one second before reading the device again.
                    Thread.Sleep(1000);
                    // The read-back refreshes _bIsNAASet and the radio buttons with what the
                    // device reports after the write.
                    HandleGetNAAInfos(ref nIgnored, ref sIgnored);
                }
                else
                {
                    // sdk：获取
                    HandleGetNAAInfos(ref nResult, ref sNotification);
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
            // Returns true once the dispatcher call completes; nothing is copied from the controls
            // here, because the radio handlers already update _bIsNAASet as the user clicks.
            bool bIsOK = false;
            try
            {
                // UI线程:复制UI界面配置到内存中
                Dispatcher.Invoke(() =>
                {
                    // 数据
                    bIsOK = true;
                });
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
        private int HandleGetNAAInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // _bIsNAASet is passed by ref, so the business call can replace it with the
                // device's value before the UI sync below uses it.
                DevSetVideoBusiness.HandleGetNAAInfos(
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    ref _bIsNAASet);

                // UI界面同步内存参数情况
                Dispatcher.Invoke(() =>
                {
                    // Checks the radio button that matches the value just fetched.
                    if (_bIsNAASet)
                    {
                        IsNAASet.IsChecked = true;
                    }
                    else
                    {
                        IsNAANotSet.IsChecked = true;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Returns the code the business call wrote into nResult, or the caller's incoming
            // value if an exception came first.
            return nResult;
        }

        /// <summary>
        /// sdk：设置某设备的该参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>

        private int HandleSetNAAInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends _bIsNAASet as the radio handlers last left it; the result code and message
                // come back through the ref parameters.
                DevSetVideoBusiness.HandleSetNAAInfos(
                    ref nResult,
                    ref sNotification,
                    ref _objDevParams,
                    ref _bIsNAASet);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        /// <summary>
        /// Handles the set NAA.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event.</param>
        private void HandleSetNAA(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the in-memory value changes; nothing reaches the device until HandleSetting
                // runs in save mode.
                _bIsNAASet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Counterpart of HandleSetNAA for the off option; it is also memory-only until a save.
        /// </summary>
        private void HandleNotSetNAA(object sender, RoutedEventArgs e)
        {
            try
            {
                _bIsNAASet = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

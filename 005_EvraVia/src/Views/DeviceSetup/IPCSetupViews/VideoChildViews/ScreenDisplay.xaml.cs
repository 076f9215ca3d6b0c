/*
 * A WPF user control that shows and edits two on-screen display switches for a device: whether
 * time and whether name are shown. InitView stores the device and shared setup parameters once.
 * HandleSetting then either pushes the current OSD state through DevSetVideoBusiness and reads it
 * back, or only reads it. Successful reads are copied into paired yes/no controls on the UI
 * thread. The selection handlers write straight into the same _objDevOSDInfos object that the set
 * and get calls receive by ref. InitView must run before HandleSetting, which reads
 * _objDevSetupParams.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CyvaRia;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// ScreenDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenDisplay : UserControl
    {
        //UI每次装载后只能InitView一次
        private bool _bIsInitedView = false;

        //设备标识(设备基本信息)
        private SetupViewDevParams _objDevParams;

        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 设备OSD信息
        /// </summary>
        private DevOSDInfos _objDevOSDInfos = null;

        public ScreenDisplay()
        {
            // Created before InitializeComponent so the selection handlers, which write into it,
            // have an object whenever they fire.
            _objDevOSDInfos = new DevOSDInfos(); 
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
		}

        public void InitView(in SetupViewDevParams objDevParams,ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                //UI每次装载后只能InitView一次
                if (_bIsInitedView)
                    return;

                // The flag is set before the assignments, so an init that throws part way is not
                // retried on a later call.
                _bIsInitedView = true;

                _objDevParams = objDevParams;

                _objDevSetupParams = objSetupViewCommonParams;

                // For NewSDK devices only, the name-setting grid is passed to RefreshUIVisibility
                // with both flags false.
                if (_objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nDevSDKType == DevSDKType.NewSDK)
                {
                    DialogHelper.RefreshUIVisibility(OSDNameSetGrid, false, false);
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The shared save flag chooses the path: true sends the edited OSD state, false
                // only refreshes the view from the device.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleSetDisplayInfos(ref nResult, ref sNotification);

                    int nTemp = 0;
                    string sTemp = string.Empty;
                    // Blocks the calling thread for one second between the set and the readback.
                    Thread.Sleep(1000);
                    // Readback status goes into throwaway locals, so the caller still gets the SET
                    // result and message.
                    HandleGetDisplayInfos(ref nTemp, ref sTemp);
                }
                else
                {
                    HandleGetDisplayInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns true whenever Dispatcher.Invoke completes. It returns false only if the invoke
        /// throws.
        /// </summary>
        public bool GetUICfgs()
        {
            bool bIsOK = false;
            try
            {
                Dispatcher.Invoke(() =>
                {

                    bIsOK = true;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsOK;
        }

        #region 命令方式的处理过程,包含SET命令

        /// <summary>
        /// The value returned is the same nResult the business call wrote through ref.
        /// </summary>
        private int HandleSetDisplayInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                //Step 1执行SET请求
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetVideoBusiness.HandleSetDisplayInfos(ref nResult,ref sNotification, ref _objDevParams, ref _objDevOSDInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        private int HandleGetDisplayInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                //Step 1执行GET请求
                DevSetVideoBusiness.HandleGetDisplayInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objDevOSDInfos);

                // A nonzero status means the GET failed, and the controls keep their previous
                // state.
                if (nResult != 0)
                {
                    return nResult;
                }

                //Step 2 UI控件赋值
                this.Dispatcher.Invoke(() =>
                {
                    IsDisplayTime.IsChecked = _objDevOSDInfos.bIsDisplayTime;
                    IsDisplayName.IsChecked = _objDevOSDInfos.bIsDisplayName;

                    // Each "not" control is set to the opposite of its partner. The partner was
                    // just given a non-null bool, so the pair always ends in opposite states.
                    IsNotDisplayTime.IsChecked = !IsDisplayTime.IsChecked;
                    IsNotDisplayName.IsChecked = !IsDisplayName.IsChecked;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }


        #endregion


        #region UI catch
        private void HandleSelectDispTime(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the in-memory model changes here. Nothing reaches the device until
                // HandleSetting runs with the save flag set.
                _objDevOSDInfos.bIsDisplayTime = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectNotDispTime(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the time flag that the next SET will send.
                _objDevOSDInfos.bIsDisplayTime = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectDispName(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the name flag that the next SET will send.
                _objDevOSDInfos.bIsDisplayName = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectNotDispName(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the name flag that the next SET will send.
                _objDevOSDInfos.bIsDisplayName = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

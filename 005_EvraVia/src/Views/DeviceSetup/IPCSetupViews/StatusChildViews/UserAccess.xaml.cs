/*
 * A WPF user control that lists the users accessing a device. InitView runs once, storing the
 * parameters and binding UserAccessList to an ObservableCollection that exists for the control's
 * whole life. HandleSetting fetches the list through DevSetBasicBusiness.HandleDeviceUserAccess
 * using the parameters stored by InitView, then replaces the collection's contents on the UI
 * thread, so the bound list refreshes without ItemsSource being set again. Exceptions are caught
 * and passed to ExceptionHelper.ExceptionParser.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.StatusChildViews
{
    /// <summary>
    /// UserAccess.xaml 的交互逻辑
    /// </summary>
    public partial class UserAccess : UserControl
    {
        #region 变量定义

        /// <summary>
        /// 标识子控件是在已初始化
        /// </summary>
        private bool _bIsInitedView = false;

        /// <summary>
        /// 设备参数实体
        /// </summary>
        private SetupViewDevParams _objDevParams;

        /// <summary>
        /// 设备UI参数
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;
        /// <summary>
        /// 访问用户列表
        /// </summary>
        private ObservableCollection<UserAccessInfos> _dicAccessList = null;

        #endregion

        #region 构造函数

        /// <summary>
        ///  用户访问界面构造函数
        /// </summary>
        public UserAccess()
        {
            // The collection is created here and never replaced, so the ItemsSource binding set in
            // InitViewUI stays valid; only its contents change.
            _dicAccessList = new ObservableCollection<UserAccessInfos>();

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Action

        /// <summary>
        /// 初始化子控件
        /// </summary>
        /// <param name="objDevParams">参数传递</param>
        /// <param name="objSetupViewCommonParams">公共参数传递</param>
        /// <returns>返回值</returns>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Makes InitView one-shot; later calls keep the first parameters.
                if (_bIsInitedView)
                {
                    return;
                }

                // Set before InitViewUI, so a failed binding is not retried by a later InitView
                // call.
                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 处理设置
        /// </summary>
        /// <param name="nResult">返回值</param>
        /// <param name="sNotification">通知</param>
        /// <returns>返回值</returns>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // The int return is discarded; the result reaches the caller through the nResult
                // and sNotification refs.
                HandleDeviceUserAccess(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获得UI的参数
        /// </summary>
        /// <returns>返回值</returns>
        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                // Returns true only when the Dispatcher runs the lambda; no UI values are
                // collected.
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


        #endregion

        #region UI

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // Binding the field collection lets later Clear and Add calls reach the list
                // through ObservableCollection change notifications.
                UserAccessList.ItemsSource = _dicAccessList;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region 设置

        /// <summary>
        /// 获得用户访问列表
        /// </summary>
        /// <param name="nResult">返回值</param>
        /// <param name="sNotification">通知</param>
        /// <returns>返回值</returns>
        private int HandleDeviceUserAccess(ref int nResult, ref string sNotification)
        {
            List<UserAccessInfos> listAccessList;

            try
            {
                // A fresh list on each call means the helper fills an empty list rather than
                // appending to an earlier result.
                listAccessList = new List<UserAccessInfos>();

                DevSetBasicBusiness.HandleDeviceUserAccess(ref nResult, ref sNotification, ref _objDevParams, ref listAccessList);

                // On failure it returns before the collection is touched, so the previously shown
                // users stay visible.
                if (nResult != (int)CynoNia.SDK.ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return nResult;
                }

                // The bound collection is changed on the UI thread, and Invoke blocks until it is
                // done; clearing first means an empty result leaves an empty list, and the items
                // are added in the order the helper returned them.
                Dispatcher.Invoke(() =>
                {
                    _dicAccessList.Clear();

                    for (int nIndex = 0; nIndex < listAccessList.Count; nIndex++)
                    {
                        _dicAccessList.Add(listAccessList[nIndex]);
                    }
                });

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // After an exception, nResult keeps whatever value the helper last wrote.
            return nResult;
        }

        #endregion

    }
}

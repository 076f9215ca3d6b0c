/*
 * Shows a device's identity and clock in read-only text fields. InitView stores the device and
 * setup parameters once. HandleSetting then runs the refresh. The refresh first fetches the device
 * information and stops if that fails. It then reads the device time, converts it for the device's
 * SDK type and writes all values into the text fields on the UI thread. GetUICfgs has nothing to
 * collect here and reports success.
 */
using System;

using System.Windows.Controls;

using CynoNia.SDK;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

using CynoNia.Model.Wins;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.StatusChildViews
{
    public partial class DevInformation : UserControl
    {
        /// <summary>
        /// Set by the first InitView call so later calls keep the parameters stored the first time.
        /// </summary>
        bool _bIsInitedView;

        /// <summary>
        /// Device parameters passed to DevSetBasicBusiness by ref, so those calls may update this
        /// field.
        /// </summary>
        SetupViewDevParams _objDevParams;
        SetupViewCommonParams _objDevSetupParams;

        public DevInformation()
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
        /// 初始化视图
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            // Exceptions go to ExceptionHelper rather than to the caller, so a failed init leaves
            // the view usable but uninitialised.
            try
            {
                // Only the first call stores anything; later calls return at once, even with
                // different arguments.
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理设置
        /// </summary>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                HandleDeviceInfomation(ref nResult, ref sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 获取UI配置用于保存
        /// </summary>
        public bool GetUICfgs()
        {
            // Stays false only if the Dispatcher.Invoke call throws before the delegate runs;
            // otherwise the method returns true.
            bool bIsOK = false;

            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    bIsOK = true;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }

        /// <summary>
        /// 处理获取设备信息
        /// </summary>
        private int HandleDeviceInfomation(ref int nResult, ref string sNotification)
        {
            DevTimeParams objTimeParams;

            try
            {
                // Without device parameters or device info there is nothing to query, so the
                // caller's nResult comes back unchanged.
                if (_objDevParams == null || !DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false))
                {
                    return nResult;
                }

                // Read-only alias to the VMS flags, used later to pick how the device time is
                // translated.
                ref readonly DevFlagsFromVMS objDevFlagsFromVMS = ref _objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS;

                objTimeParams = new DevTimeParams();

                DevSetBasicBusiness.HandleGetDeviceInfomation(ref nResult, ref sNotification, ref _objDevParams);
                // Any nonzero code from the info query ends the refresh before the time query and
                // before any field is changed.
                if (nResult != 0)
                {
                    return nResult;
                }

                DeviceSystemTime objDeviceTime = new DeviceSystemTime();

                // The result of the time query is not checked here, and the translation and field
                // update still run afterwards.
                DevSetBasicBusiness.HandleGetDeviceTime(ref nResult, ref sNotification, ref _objDevParams, ref objDeviceTime);

                SDKDefinedDevType nSDKDefinedDevType = objDevFlagsFromVMS._nSDKDefinedDevType;
                // The raw device time is converted according to the SDK device type, and the
                // display string comes out in _sDevTime.
                objTimeParams.TranslateFromNorvenixDevTime(nSDKDefinedDevType, ref objDeviceTime);

                // The text fields belong to the UI thread, so they are written through the
                // Dispatcher while the queries above can run on any thread.
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        DeviceTimeText.Text = objTimeParams._sDevTime;
                        // The remaining fields come from the database record inside the device
                        // info that HandleGetDeviceInfomation has just filled in.
                        FactoryNameText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.ProductName;
                        DeviceUIDText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Uid;
                        DeviceIDText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Mac;
                        DeviceNameText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.Name;
                        SysFirmText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.HardwareVersion;
                        AppFirmText.Text = _objDevParams._objDeviceInfo._objBaseInfos._objInfoInDb.FirmwareVersion;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Returns the last code set by the business calls, or the caller's value if an
            // exception stopped the work early.
            return nResult;
        }
    }
}

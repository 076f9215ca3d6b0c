/*
 * Reads and writes one on/off smart-recording flag for a device and shows it in the IsEnableSmart
 * and IsDisableSmart controls. InitView stores the device and shared setup parameters.
 * HandleIntelligetRecordSetting then uses _bIsSaveConfigs to choose its work: it either loads the
 * flag through DevSetRecordBusiness, or sends the IsEnableSmart state and then reads the flag
 * back. Controls are touched only inside Dispatcher.Invoke, so these handlers can run on a worker
 * thread.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using CynoNia.Defines.DeviceDefines;
using CynoNia.Defines;

using CynoNia.Model.Wins;

using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using static CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetDetectionBusiness;
using CyvaRia.Model.Device;

using CynoNia.SDK;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    /// <summary>
    /// Interaction logic for SmartRecord.xaml
    /// </summary>
    public partial class SmartRecord : UserControl
    {
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        public SmartRecord()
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
        /// 初始化界面相关
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // The parameters are only stored here. HandleIntelligetRecordSetting reads
                // _objDevSetupParams, so InitView has to run first; otherwise that call hits a
                // null reference, which goes to ExceptionParser.
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置相关参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private void HandleSetIntelligetRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                JsonChanEnable enable = new();
                Dispatcher.Invoke(() =>
                {
                    // A null IsChecked counts as off, so enable is 1 only when IsEnableSmart is
                    // explicitly checked, and 0 otherwise.
                    enable.enable = IsEnableSmart.IsChecked.GetValueOrDefault() ? 1 : 0;
                });

                // The outcome of the write comes back through nResult and sNotification, which are
                // the caller's own variables passed down by ref.
                DevSetRecordBusiness.HandleSetIntelligetRecord(ref nResult, ref sNotification, ref _objDevParams, ref enable);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 获取相关参数
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private void HandleGetIntelligetRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                JsonChanEnable objJsonChanEnable = new();

                DevSetRecordBusiness.HandleGetIntelligetRecord(ref nResult, ref sNotification, ref _objDevParams, ref objJsonChanEnable);

                Dispatcher.Invoke(() =>
                {
                    // Any positive value, for example 1 or 2, checks IsEnableSmart. Zero or a
                    // negative value checks IsDisableSmart instead.
                    if (objJsonChanEnable.enable > 0)
                    {
                        IsEnableSmart.IsChecked = true;
                    }
                    else
                    {
                        IsDisableSmart.IsChecked = true;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 智能录像设置
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleIntelligetRecordSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // When false, the device value is only loaded into the UI. When true, the UI value
                // is written first and then reloaded.
                if (!_objDevSetupParams._bIsSaveConfigs)
                {
                    HandleGetIntelligetRecordSetting(ref nResult, ref sNotification);
                }
                else
                {
                    HandleSetIntelligetRecordSetting(ref nResult, ref sNotification);

                    // The read-back uses throwaway result variables, so the nResult and
                    // sNotification returned to the caller still describe the write.
                    int nTemp = 0;
                    string sTemp = string.Empty;

                    // Blocks the calling thread for one second between the write and the
                    // read-back. If this runs on the UI thread, the window freezes for that
                    // second.
                    System.Threading.Thread.Sleep(1000);

                    HandleGetIntelligetRecordSetting(ref nTemp, ref sTemp);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

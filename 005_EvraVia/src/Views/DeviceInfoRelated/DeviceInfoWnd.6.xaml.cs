using IVYAppSkin.Controls;

using CyvaRia.Defines;

using CyvaRia.Model.ClientLog;

using CyvaRia.Model.ConfigRelated;

using CyvaRia.Model.Constant;

using CyvaRia.Model.InterModuleMsgDefine;

using CyvaRia.Service.Main.ClientLogService;

using CynoNia.Defines;

using CynoNia.Model.Commands;

using CynoNia.Model.Constant;

using CynoNia.Model.UI;

using CynoNia.Model.Wins;

using CynoNia.Service;

using CynoNia.Variables;

using EvraVia.Controller;

using EvraVia.Model;

using EvraVia.Model.DeviceRelated;

using EvraVia.Model.LastViewRelated;

using EvraVia.Model.OnlineUpgradeRelated;

using EvraVia.Model.QRCodeRelated;

using EvraVia.Model.QuickConfigRelated;

using EvraVia.Model.Security;

using EvraVia.Model.Setup;

using EvraVia.SDKDemo;

using EvraVia.Service.Localization;

using EvraVia.Service.VMSBizHandlingService.VMSBizNotification;

using EvraVia.Service.VMSBizHandlingService.VMSBizService;

using EvraVia.Variables;

using EvraVia.ViewForModel.DeviceInfoRelated;

using EvraVia.ViewForModel.DeviceListRelated;

using EvraVia.ViewForModel.RealTimePlayRelated;

using EvraVia.ViewForModel.Setup;

using EvraVia.ViewsModule.DeviceSetup;

using EvraVia.Views.BaseWindow;

using EvraVia.Views.CommonRelated;

using EvraVia.Views.DeviceConfigRelated;

using EvraVia.Views.DeviceInfoRelated;

using EvraVia.Views.FeatureRelated.RealTimePlayRelated;

using EvraVia.Views.FeatureRelated.RecPlayRelated;

using EvraVia.Views.FeatureRelated.WebViewRelated;

using IVYFactoryDatabase.Service;

using Newtonsoft.Json;

using CynoNia;

using System;





using System.Media;




using System.Windows;

using System.Windows.Controls;




namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// DeviceInfoWnd.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoWnd : UserControl, IDisposable
    {
        private void HandleOnlineUpgradeProcess(ref string sMessage)
        {
            try
            {
                // Without the player's device keys there is no unique key to address the setup
                // screen, so the report is dropped.
                if (!CheckIfPlayerKeyInfoOK(out DevKeysInPlayer devKeysInPlayer))
                {
                    return;
                }

                if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sMessage))
                {
                    return;
                }

                // 这里处理设备回传上来的升级进度
                dynamic obj = JsonConvert.DeserializeObject(sMessage);

                if (null == obj)
                {
                    return;
                }

                // Device reports with state 2 are never treated as in progress. While upgrading,
                // the device's progress is halved before it reaches the setup screen, so a
                // reported 80 shows as 40.
                if (obj.state != 2 && obj.Errno == 0)
                {
                    ViewsModule.DeviceSetup.DeviceSetupModule.SetUpgradeProgress(devKeysInPlayer._sDevUniqueKey, SetupWindowUpgradeStatus.Upgrading, ((int)obj.progress) / 2);
                }
                else if (obj.state == 2 || obj.Error != 0)
                {
                    ViewsModule.DeviceSetup.DeviceSetupModule.SetUpgradeProgress(devKeysInPlayer._sDevUniqueKey, SetupWindowUpgradeStatus.Finished, (int)obj.progress);
                }
            }
            catch (Exception ex)
            {
                // The exception is handled here, so a bad report never reaches the caller.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void EventUpgradeProcess(ref string sMessage)
        {
            try
            {
                if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sMessage))
                {
                    return;
                }

                VMSDatabase.Model.Database.DevInfoInDb devInfoInDb = null;
                // Returns both when _objDevParams is null and when the lookup yields null.
                // Progress is forwarded only for a device that has a database record.
                if (null == _objDevParams?.GetDevInfoInDb(ref devInfoInDb))
                {
                    return;
                }

                HandleOnlineUpgradeProcess(ref sMessage);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

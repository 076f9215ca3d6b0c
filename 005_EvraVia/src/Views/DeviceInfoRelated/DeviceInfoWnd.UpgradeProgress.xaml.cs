/*
 * Turns upgrade-progress messages from a device into progress updates for the setup module.
 * EventUpgradeProcess checks that the message is non-empty and that `_objDevParams` can return its
 * database record, then hands the message to HandleOnlineUpgradeProcess. That method gets the
 * player's device keys, parses the message as JSON and reports progress under the device's unique
 * key. Both methods pass exceptions to ExceptionParser instead of rethrowing them.
 */
using IVYAppSkin.Controls;

using CyvaRia.Defines;






using CynoNia.Defines;




using CynoNia.Model.Wins;




using EvraVia.Model;

















using EvraVia.ViewsModule.DeviceSetup;




using EvraVia.Views.DeviceInfoRelated;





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
                // The keys found here give the unique key that every progress update is reported
                // under.
                if (!CheckIfPlayerKeyInfoOK(out DevKeysInPlayer devKeysInPlayer))
                {
                    return;
                }

                if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sMessage))
                {
                    return;
                }

                // 这里处理设备回传上来的升级进度
                dynamic objUpgradeReport = JsonConvert.DeserializeObject(sMessage);

                if (null == objUpgradeReport)
                {
                    return;
                }

                // While state is not 2 and Errno is 0, the upgrade is still loading and the
                // reported progress is halved, e.g. 80 becomes 40.
                if (objUpgradeReport.state != 2 && objUpgradeReport.Errno == 0)
                {
                    ViewsModule.DeviceSetup.DeviceSetupModule.SetUpgradeProgress(devKeysInPlayer._sDevUniqueKey, SetupWindowUpgradeStatus.LoadingProgress, ((int)objUpgradeReport.progress) / 2);
                }
                else if (objUpgradeReport.state == 2 || objUpgradeReport.Errno != 0)
                {
                    ViewsModule.DeviceSetup.DeviceSetupModule.SetUpgradeProgress(devKeysInPlayer._sDevUniqueKey, SetupWindowUpgradeStatus.OKEnd, (int)objUpgradeReport.progress);
                }
            }
            catch (Exception ex)
            {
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
                // Returns when `_objDevParams` is null or the database lookup gives null.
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

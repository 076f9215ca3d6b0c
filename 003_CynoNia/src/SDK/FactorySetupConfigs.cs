/*
 * Holds a process-wide factory login flag. SetUseFactoryLoginMode turns it on and asks
 * LocalConfigHelper to refresh the hardware decode ability.
 */
using System;
using VMSDatabase.Model.Database;
using CynoNia.Defines;
using static CynoNia.Defines.SDKDefines;
using CynoNia.Defines.DeviceDefines;
using System.Windows;
using static CynoNia.Defines.CommonLibMainDefines;


namespace CynoNia.SDK
{
    //Just for factory tool.
    public class FactorySetupConfigs
    {
        public static bool _IsUseFactoryLoginMode = false;

        public static void SetUseFactoryLoginMode()
        {
            try
            {
                // The flag is set before the refresh call, so it stays true even if the refresh
                // throws, and nothing here turns it off.
                _IsUseFactoryLoginMode = true;
                Model.Wins.LocalConfigHelper.RefreshHardwareDecodeAbility(true);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
}

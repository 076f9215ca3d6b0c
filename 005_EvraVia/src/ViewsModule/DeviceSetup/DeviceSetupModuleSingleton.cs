/*
 * Gives the process one shared DeviceSetupModule, built lazily the first time Instance is read;
 * callers reach it through Instance._objDeviceSetupModule.
 */
using CynoNia.Model.Wins;
using System;

namespace EvraVia.ViewsModule.DeviceSetup
{
    public sealed class DeviceSetupModuleSingleton
    {
        private DeviceSetupModuleSingleton() { }
        /// <summary>
        /// The true argument makes the Lazy thread-safe, so concurrent first reads still build only
        /// one instance.
        /// </summary>
        private static readonly Lazy<DeviceSetupModuleSingleton> lazyDeviceSetupModuleSingleton
            = new Lazy<DeviceSetupModuleSingleton>(() => { return new DeviceSetupModuleSingleton(); }, true);

        public static DeviceSetupModuleSingleton Instance
        {
            get
            {
                try
                {
                    return (lazyDeviceSetupModuleSingleton == null || lazyDeviceSetupModuleSingleton.Value == null) ? null : lazyDeviceSetupModuleSingleton.Value;
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
                // Reached only when creating the instance threw; the error has gone to
                // ExceptionParser and the caller gets null.
                return null;
            }
        }

        public DeviceSetupModule _objDeviceSetupModule = new DeviceSetupModule(true);
    }
}

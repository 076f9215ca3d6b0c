/*
 * Provides one lazily created DevConfigSetModule through DevConfigSetModuleSingleton.Instance. The
 * Lazy is thread-safe, so concurrent first reads build a single instance. If building it throws,
 * the exception goes to ExceptionParser and Instance returns null.
 */
using System;

namespace EvraVia.ViewsModule.DeviceUIModule
{   
    public sealed class DevConfigSetModuleSingleton
    {
        static DevConfigSetModuleSingleton() { }
        private DevConfigSetModuleSingleton() { }

        private static readonly Lazy<DevConfigSetModuleSingleton> lazyDevConfigSetModuleSingleton = new Lazy<DevConfigSetModuleSingleton>(() => { return new DevConfigSetModuleSingleton(); }, true);

        public static DevConfigSetModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazyDevConfigSetModuleSingleton == null ? null : lazyDevConfigSetModuleSingleton.Value == null ? null : lazyDevConfigSetModuleSingleton.Value;
                }
                catch (Exception exception)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref exception);
                }
                return null;
            }
        }

        public DevConfigSetModule _objDevConfigSetModule = new DevConfigSetModule();
    }
}

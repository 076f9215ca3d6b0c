/*
 * Keeps one process-wide DeviceInfosModule behind a lazily built, thread-safe singleton, whose
 * private constructor stops any other instance from being made.
 */
using CynoNia.Model.Wins;
using System;

#nullable enable
namespace CyvaRia.SDKHelper
{
    public sealed class DeviceInfosModuleSingleton
    {
        public static DeviceInfosModuleSingleton? Instance
        {
            get
            {
                try
                {
                    // The first read of Value runs the factory. If it throws, Lazy caches the
                    // exception, so this catch logs it and every later call also returns null.
                    return lazyDeviceInfosModuleSingleton == null ? null : (lazyDeviceInfosModuleSingleton.Value == null ? null : lazyDeviceInfosModuleSingleton.Value);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

                return null;
            }
        }

        /// <summary>
        /// Public and writable, so any caller can swap this module or set it to null.
        /// </summary>
        public DeviceInfosModule? _objDeviceInfosModule = new DeviceInfosModule();

        private static readonly Lazy<DeviceInfosModuleSingleton?> lazyDeviceInfosModuleSingleton = new Lazy<DeviceInfosModuleSingleton?>(
       () => new DeviceInfosModuleSingleton(),
       isThreadSafe: true);

        private DeviceInfosModuleSingleton()
        {
        }
    }
}

/*
 * Holds one CloudMsgUIModule in a lazily created, thread-safe singleton. Instance returns null
 * instead of throwing if creation fails.
 */
using System;
using CynoNia.Model.Wins;
using EvraVia.Views.CloudMsg;

namespace EvraVia.ViewsModule.CloudMsgModle
{
    public sealed class CloudMsgUIModuleSingleton
    {
        public static CloudMsgUIModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazyCloudMsgUIModuleSingleton == null || lazyCloudMsgUIModuleSingleton.Value == null ?
                        null : lazyCloudMsgUIModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

                return null;
            }
        }

        private static readonly Lazy<CloudMsgUIModuleSingleton> lazyCloudMsgUIModuleSingleton = new Lazy<CloudMsgUIModuleSingleton>(() =>
        {
            return new CloudMsgUIModuleSingleton();
        }, true);

        /// <summary>
        /// Public and writable, so callers that read it through Instance should check it for null.
        /// </summary>
        public CloudMsgUIModule _objCloudMsgUIModule = new CloudMsgUIModule();
        private CloudMsgUIModuleSingleton()
        {
        }
    }
}

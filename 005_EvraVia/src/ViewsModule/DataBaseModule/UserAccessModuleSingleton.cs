/*
 * Holds one process-wide UserAccessUniqueModule, reached through the Instance property and created
 * on first access.
 */
using EvraVia.Model.DataBase;
using CynoNia.Model.Wins;
using System;

namespace EvraVia.ViewsModule.DataBaseModule
{
    public sealed class UserAccessModuleSingleton
    {
        private UserAccessModuleSingleton() { }

        /// <summary>
        /// Passing true lets Lazy run the factory at most once, even when several threads read
        /// Value for the first time together.
        /// </summary>
        private static readonly Lazy<UserAccessModuleSingleton> lazyUserAccessModuleSingleton = new Lazy<UserAccessModuleSingleton>(()=> { return new UserAccessModuleSingleton(); }, true);


        public static UserAccessModuleSingleton Instance
        {
            get
            {
                try
                {
                    // If creating the instance throws, the exception goes to ExceptionHelper and
                    // the getter returns null, so callers must test Instance for null.
                    if (lazyUserAccessModuleSingleton == null || lazyUserAccessModuleSingleton.Value == null)
                    {
                        return null;
                    }
                    return lazyUserAccessModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                return null;
            }
        }

        /// <summary>
        /// The field is created together with the singleton, so every caller that goes through
        /// Instance shares this one module.
        /// </summary>
        public UserAccessUniqueModule _objUserAccessModule = new UserAccessUniqueModule();
    }
}

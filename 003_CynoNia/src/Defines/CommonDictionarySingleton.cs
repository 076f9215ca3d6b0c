using System;
using System.Data.OleDb;
using System.Text.Json;
using System.Data.SqlClient;
using System.Xml.XPath;
using System.Collections.Concurrent;

using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

namespace CynoNia.Defines
{
    /// <summary>
    /// CommonDictionarySingleton
    /// </summary>
    public sealed class CommonDictionarySingleton
    {
        // Field that holds the private instance to the LazySingleton
        // we are going to create. Behave like a 'singleton'
        private static readonly Lazy<CommonDictionarySingleton> lazyCommonDictionarySingleton = new Lazy<CommonDictionarySingleton>(() => new CommonDictionarySingleton());

        // A public property in our class can be use to access on instance of the LazySingleton anywhere in the code
        public static CommonDictionarySingleton Instance
        {
            get
            {
                try
                {
                    // Returns null instead of throwing if creating the instance fails. Callers
                    // must check for null. Lazy caches the exception, so every later access will
                    // fail the same way.
                    return lazyCommonDictionarySingleton != null && lazyCommonDictionarySingleton.Value != null ? lazyCommonDictionarySingleton.Value : null;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                return null;
            }
        }

        // This is the variable we want to store in cache
        public CommonDictionary _objCommonDictionary = new CommonDictionary();

        // Our private constructor
        private CommonDictionarySingleton()
        {
        }
    };
};

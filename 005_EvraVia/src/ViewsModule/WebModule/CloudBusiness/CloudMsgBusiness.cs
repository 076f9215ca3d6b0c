/*
 * Declares a static thread-safe string-to-int map for this partial class.
 */
using CynoNia;
using System.Collections.Concurrent;
using System.Reflection.Emit;
using System.Windows.Media.Animation;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    partial class CloudMsgBusiness
    {
        /// <summary>
        /// Has no initializer, so it holds null until assigned.
        /// </summary>
        static private ConcurrentDictionary<string, int> _dicModelIdToMsgType;
    }
}

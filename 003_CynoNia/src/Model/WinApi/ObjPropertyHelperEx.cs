using System;
using CynoNia.Model.Wins;
using Newtonsoft.Json;

namespace CynoNia.Model.WinApi
{
    /// <summary>
    /// Deep copies through JSON: the source's serialized members are read back as a new T, so T
    /// may be another class with the same member names (its own set of them).
    /// </summary>
    public static class ObjPropertyHelperEx
    {
        public static T DeepCopySerializableObject<T>(object objSource)
        {
            try
            {
                if (objSource == null)
                {
                    return default(T);
                }
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(objSource));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return default(T);
        }
    }
}

using System;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.WebModule;

namespace EvraVia.SDK
{
    /// <summary>
    /// Device-SDK helpers of the VMS that sit on top of the cloud web calls.
    /// </summary>
    public static class VMSSdkConverter
    {
        /// <summary>
        /// Asks the cloud whether the device UID sOldUID was migrated to a new UID. Returns true
        /// only when the cloud names a non-empty new UID that differs from sNewUID; sNewUID then
        /// holds it. On no answer, no migration or the same UID, sNewUID stays and false is
        /// returned. objDevBaseInfos is only checked for null (kept for the callers' signature).
        /// </summary>
        public static bool CheckNewUID(string sOldUID, ref DevBaseInfos objDevBaseInfos, ref string sNewUID)
        {
            try
            {
                if (objDevBaseInfos == null || StringHelper.IsEmpty(sOldUID))
                {
                    return false;
                }
                CommWebBusinessModule.CheckNewUID(sOldUID, out bool bIsDetectedNewUID, out string sUidFromCloud, out bool _);
                if (!bIsDetectedNewUID || StringHelper.IsEmpty(sUidFromCloud) || sUidFromCloud == sNewUID)
                {
                    return false;
                }
                sNewUID = sUidFromCloud;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
    }
}

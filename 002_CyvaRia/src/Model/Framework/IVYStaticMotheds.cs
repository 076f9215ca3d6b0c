// Lives in CyvaRia although its namespace is CynoNia.Model.Framework (as the caller names it):
// it takes CyvaRia's SetupViewDevParams, and CynoNia cannot reference CyvaRia.
using System;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace CynoNia.Model.Framework
{
    /// <summary>
    /// Loads the recorder's disk state when its channel list arrives.
    /// </summary>
    public static class IVYStaticMotheds
    {
        /// <summary>
        /// Reads the recorder's disks into BaseInfosFromDev and marks in the VMS flags whether an
        /// SD/HD card with space is there (what the disk and SD views read).
        /// </summary>
        public static void ParseDisk(ref SetupViewDevParams objDevParams)
        {
            try
            {
                BaseInfosFromDev objBaseInfosFromDev = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev) == null || objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                {
                    return;
                }
                int nResult = 0;
                string sNotification = string.Empty;
                NVRHardDiskInfos objHardDiskInfos = new NVRHardDiskInfos();
                if (DevSetBasicBusiness.HandleGetHardDisk(ref nResult, ref sNotification, in objDevParams, ref objHardDiskInfos) != 0)
                {
                    return;
                }
                objBaseInfosFromDev._objNVRHardDiskInfos = objHardDiskInfos;
                objDevFlagsFromVMS._bIsSDExisited = objBaseInfosFromDev.GetSDInfosViaNVRChanInfos(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Loads the disk record settings (pre-record time, overwrite when full) into the disk
        /// state ParseDisk keeps.
        /// </summary>
        public static void RecordingSetting(ref SetupViewDevParams objDevParams)
        {
            try
            {
                BaseInfosFromDev objBaseInfosFromDev = null;
                if (objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev) == null)
                {
                    return;
                }
                NVRHardDiskInfos objHardDiskInfos = objBaseInfosFromDev._objNVRHardDiskInfos ?? new NVRHardDiskInfos();
                if (DevSetBasicBusiness.HandleGetDiskRecordConfig(in objDevParams, ref objHardDiskInfos) == 0)
                {
                    objBaseInfosFromDev._objNVRHardDiskInfos = objHardDiskInfos;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

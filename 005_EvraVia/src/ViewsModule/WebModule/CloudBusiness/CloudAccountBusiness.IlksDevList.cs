/*
 * Turns the device array of one cloud reply into DevInfoInDb entries and passes each one to
 * SaveOneDevFromCloudToList with the caller's list. Each entry first gets its cloud id and Uid,
 * then fields from its properties array and from its bizProperties object. Every entry is handled
 * in its own try, so an entry that throws is dropped and the others still go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    public partial class CloudAccountBusiness
    {
        /// <summary>
        /// 从Ilks的DeviceList设备列表中，提取出设备的信息，保存到本地列表List中
        /// </summary>
        /// <param name="bIsIPCNotNVR"></param>
        /// <param name="sUserOpenId"></param>
        /// <param name="objRespDeviceList"></param>
        /// <param name="listDevInfoFromCloud"></param>
        private static void GenerateDevFromCloudIlksToList(
                                                bool bIsIPCNotNVR,
                                                string sUserOpenId,
                                                ref Newtonsoft.Json.Linq.JArray objRespDeviceList,
                                                ref List<DevInfoInDb> listDevInfoFromCloud
                                                )
        {
            try
            {
                // A null array returns at once and leaves the list as it was.
                if (objRespDeviceList == null)
                    return;

                foreach (var item_dev in objRespDeviceList)
                {
                    try
                    {
                        // Entries whose classifiedId contains the marker text, in any case, are
                        // skipped; an entry with no classifiedId is kept.
                        if (item_dev["classifiedId"] != null)
                        {
                            if (StringHelper.Contains(item_dev["classifiedId"].ToString(), "-41-42-168-", StringComparison.OrdinalIgnoreCase))
                                continue;
                        }

                        var devInfoFromCloud = new DevInfoInDb();
                        devInfoFromCloud.IsEnable = true;

                        if (item_dev["id"] != null)
                        {
                            // A non-numeric id throws here, and the inner catch drops the whole
                            // entry, so it is never saved.
                            devInfoFromCloud.DevIDInCloud = Convert.ToInt32(item_dev["id"].ToString());
                        }
                        
                        if (item_dev["deviceId"] != null)
                        {
                            devInfoFromCloud.Uid = item_dev["deviceId"].ToString();
                        }

                        // A missing deviceId gives an empty Uid, never null, so the steps below
                        // and the save always see a string.
                        if (devInfoFromCloud.Uid == null)
                        {
                            devInfoFromCloud.Uid = "";
                        }


                        // properties is passed even when it is absent; when it does not parse as
                        // an array the entry is still saved, only without those fields.
                        bool bIsDevPropertiesJsonFormat = StringHelper.ParseDynamicToJArray(item_dev["properties"], out Newtonsoft.Json.Linq.JArray objDevProperties);
                        if (bIsDevPropertiesJsonFormat)
                        {
                            AnalysisIlksDevProperties(ref objDevProperties, ref devInfoFromCloud);
                        }

                        if (item_dev["bizProperties"] != null)
                        {
                            dynamic objDevBizProperties = item_dev["bizProperties"];

                            bool bIsDevBizPropertiesJsonFormat = StringHelper.ParseDynamicToJObject(objDevBizProperties, out Newtonsoft.Json.Linq.JObject objDevBizPropertiesParsed);
                            if (bIsDevBizPropertiesJsonFormat)
                            {
                                // The dynamic variable is replaced by the parsed JObject, so the
                                // analysis gets the parsed form by ref and not the raw token.
                                objDevBizProperties = objDevBizPropertiesParsed;
                                AnalysisIlksBizProperties(ref objDevBizProperties, ref devInfoFromCloud);
                            }
                        }


                        // The list goes by ref to the save step, which decides how the entry joins
                        // it; bIsIPCNotNVR and sUserOpenId are only passed on.
                        SaveOneDevFromCloudToList(bIsIPCNotNVR, sUserOpenId, 
                                                    ref devInfoFromCloud, 
                                                    ref listDevInfoFromCloud
                                                    );
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

    }
}

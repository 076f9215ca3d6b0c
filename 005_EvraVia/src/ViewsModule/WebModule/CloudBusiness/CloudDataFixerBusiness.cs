/*
 * Fetches repeated-UID information from the cloud and writes it to local storage, then runs a
 * device UID check on a task started by TriggerDataFixTask. The two static fields carry the local
 * record count and data timestamp from one run to the next, and each request sends them. On the
 * first run the stored local copy is read before the cloud data is written. Exceptions are passed
 * to ExceptionHelper and are not rethrown.
 */
using CyvaRia;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Cloud;
using CynoNia.Model.Wins;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VMSDatabase.Model.Database;
using TaskDispatcher = CynoNia.Model.TaskDispatcher;
using CloudDefines = CynoNia.Defines.CloudDefines;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    internal class CloudDataFixerBusiness
    {
        /// <summary>
        /// Sent to the cloud as the local record count; it stays -1 until the first successful
        /// fetch and is then set from data.total.
        /// </summary>
        private static int _nLocalTotalRecordNumber = -1;
        /// <summary>
        /// Sent with each request and replaced by data.lastupdate after each successful fetch.
        /// </summary>
        private static ulong _nCurrentRepeatedUidDataTimeStamp = 0;

        /// <summary>
        /// Passed by ref to StartTask, so the same task holder is shared by every call to
        /// TriggerDataFixTask.
        /// </summary>
        private static TaskDispatcher.ThreadQueueCommonLazyInstance _objDataFixerTask;

        public static void TriggerDataFixTask()
        {
            try
            {
                TaskDispatcher.ThreadQueueCommonLazyInstance.StartTask(5, HandleTriggerDataFixTaskSync, ref _objDataFixerTask);
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        private static void HandleTriggerDataFixTaskSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            // Never set to true, so this handler never asks to clear queued tasks.
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                int nPageTotal;
                string strErrorMessage;
                CloudDefines.CloudRepeatUidInfo objCloudRepeatUidInfo;

                // -1 only marks the first run; the cloud is told 0 local records then.
                if (!CloudCommBusiness.GetRepeatedUidInfos(Math.Max(_nLocalTotalRecordNumber, 0), _nCurrentRepeatedUidDataTimeStamp, out nPageTotal, out strErrorMessage, out objCloudRepeatUidInfo))
                {
                    // A failed request leaves both static fields unchanged, so the next run sends
                    // the same count and timestamp.
                    return;
                }

                if (objCloudRepeatUidInfo == null)
                {
                    return;
                }

                if (_nLocalTotalRecordNumber == -1)
                {
                    ConcurrentDictionary<int, CloudDefines.CloudRepeatMacOrUidRecords> objCloudMacAndUidRepeatedRecords = null;
                    ConcurrentDictionary<string, List<int>> objRepeatedUids = null;
                    ConcurrentDictionary<string, List<Int64>> objRepeatedUidUpdateTimes = null;
                    // The three dictionaries start as null and are discarded after this call.
                    IVYCloudCommonHelper.ReadNewestCloudRepeatedUidToLocal(_nCurrentRepeatedUidDataTimeStamp, ref objCloudRepeatUidInfo, ref objCloudMacAndUidRepeatedRecords, ref objRepeatedUids, ref objRepeatedUidUpdateTimes, out _nCurrentRepeatedUidDataTimeStamp);
                }

                _nLocalTotalRecordNumber = objCloudRepeatUidInfo.data.total;
                _nCurrentRepeatedUidDataTimeStamp = objCloudRepeatUidInfo.data.lastupdate;

                IVYCloudCommonHelper.WriteNewestCloudRepeatedUidToLocal(ref objCloudRepeatUidInfo);

                DevInfoInDb objNewestDevInfoFilter = null;
                bool bIsFindNewestDevInfoFromRecycleBin;
                string strResponse;
                // Runs only after the local write completes without throwing.
                CyvaRia.SDKHelper.DeviceInfoManager.JudgeNUseCorrectUid(true, ref objNewestDevInfoFilter, out bIsFindNewestDevInfoFromRecycleBin, out strResponse);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

    }
}

/*
 * Static wrappers that give the views access to cloud message records kept by
 * CloudMsgDatabaseManager. They look up a record by message id, insert or update one record or a
 * list, mark all messages read, and read the largest stored message id, the latest message time
 * and the newest N records. Each method makes exactly one manager call inside try/catch and passes
 * any exception to ExceptionHelper.ExceptionParser. After that the method returns a fallback
 * value: false, null, 0 or today's date. The methods share no state, so they can be called in any
 * order.
 */
using EvraVia.Model.DataBase;
using CynoNia.Model.Wins;
using System;
using System.Collections.Generic;
using VMSDatabase.Model.Database;
using CynoNia.Model.WinApi;

namespace EvraVia.ViewsModule.DataBaseModule
{
    public class CloudMsgUniqueModule
    {
        /// <summary>
        /// 指定推送记录是否查找过
        /// </summary>
        public static bool GetPushCloudMsg(string sMsgId, out CloudMsgInfoInDb objCloudMsgInfoInDb)
        {
            // The result is true only when the manager returns a non-null record; on a miss or an
            // exception the out record stays null and false is returned.
            bool bRet = false;
            objCloudMsgInfoInDb = null;
            try
            {
                objCloudMsgInfoInDb = CloudMsgDatabaseManager.GetCloudMsgRecord(sMsgId);
                if(objCloudMsgInfoInDb != null)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// 保存和更新云消息
        /// </summary>

        public static void StoreCloudMsgs(ref List<CloudMsgInfoInDb> listCloudMsgs)
        {
            try
            {
                // The list is handed to the manager as it is; this method never reassigns the ref
                // argument.
                CloudMsgDatabaseManager.InsertNUpdateCloudMsgRecords(listCloudMsgs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 更新云消息
        /// </summary>

        public static void UpdateCloudMsgs(ref CloudMsgInfoInDb objCloudMsgs)
        {
            try
            {
                // This calls the single-record ref overload of the same manager call used for
                // lists.
                CloudMsgDatabaseManager.InsertNUpdateCloudMsgRecords(ref objCloudMsgs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// 标记所有云消息为已读状态
        /// </summary>
        public static void SetCloudMsgsReaded()
        {
            try
            {
                CloudMsgDatabaseManager.BatchSetMsgToReaded();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// 查询云方案账号中已存最大msgid（服务器修改时区，用于告警消息去重）
        /// </summary>
        public static long QueryCloudAccountStoredMaxMsgId()
        {
            try
            {
                // A caught exception falls through to the return of 0, so a caller cannot tell a
                // failed query from a stored maximum of 0.
                return CloudMsgDatabaseManager.GetMaxMsgIdInAccount();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }

        /// <summary>
        /// 查询云方案账号（首台在线设备）最新消息时间
        /// </summary>
        public static void GetCloudMsgsLatestTime(out DateTime objLatestMsgTime)
        {
            //时间归一-取本地时间到天
            objLatestMsgTime = DateTime.Now.Date;
            try
            {
                // The out value already holds today's local date, so an empty result, a
                // non-numeric string (Convert.ToInt64 throws FormatException) or a failed
                // conversion all leave the caller with today.
                string sLatestMsgTime = string.Empty;
                CloudMsgDatabaseManager.GetCloudMsgsLatestTime(out sLatestMsgTime);
                if (StringHelper.IsEmpty(ref sLatestMsgTime))
                {
                    return;
                }
                // The text is parsed as a signed 64-bit number and cast to ulong for the time-zone
                // helper.
                long nLatestMsgTime = Convert.ToInt64(sLatestMsgTime);
                objLatestMsgTime = TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset(
                    (ulong)nLatestMsgTime);
                //时间归一-取本地时间到天
                objLatestMsgTime = objLatestMsgTime.Date;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 查询最新的消息记录
        /// </summary>
        public static List<CloudMsgInfoInDb> QueryNewestCloudMsg(int nMaxCount, out string sLoginedAccountUniqueKey)
        {
            // On an exception the method returns null, not an empty list, so callers must check
            // for null.
            List<CloudMsgInfoInDb> listCloudMsgInfoInDb = null;
            sLoginedAccountUniqueKey = string.Empty;
            try
            {
                listCloudMsgInfoInDb = CloudMsgDatabaseManager.GetCloudMsgRecords(nMaxCount, out sLoginedAccountUniqueKey);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return listCloudMsgInfoInDb;
        }
    }
}

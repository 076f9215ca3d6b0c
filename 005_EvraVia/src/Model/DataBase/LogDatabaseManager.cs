/*
 * Sends log-record reads, inserts or updates and deletes to either the local or the cloud database
 * helper held in VMSDbManager, based on VMSDbManager._nDbLoginMode at the time of each call. Any
 * mode other than LOGIN_TYPE_LOCAL goes to the cloud helper. Each helper field is passed by ref,
 * so LogDatabaseHelper can replace it inside VMSDbManager. Every method catches and logs its
 * exceptions, then returns null for lists or false for operations, so those values can come from
 * either an exception or the helper itself.
 */
using System;
using System.Collections.Generic;

using CynoNia.Defines;
using CynoNia.Model.Wins;

using VMSDatabase.Model.DatabaseBusiness;
using VMSDatabase.Model.Database;

namespace EvraVia.Model.Database
{
    public class LogDatabaseManager
    {
        /// <summary>
        /// Returns every log record from the database picked by the current login mode.
        /// </summary>
        public static List<LogInfosInDb> GetVMSLogRecords()
        {
            try
            {
                if(VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    return LogDatabaseHelper.GetVMSLogRecords(ref VMSDbManager._objLocalDbHelper);
                }
                return LogDatabaseHelper.GetVMSLogRecords(ref VMSDbManager._objCloudDbHelper);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return null;
        }

        /// <summary>
        /// sSQLEx is passed through unchanged; its required form is set by
        /// LogDatabaseHelper.GetVMSLogRecordsByTime.
        /// </summary>
        public static List<LogInfosInDb> GetVMSLogRecordsByTime(string sSQLEx)
        {
            try
            {
                if(VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    return LogDatabaseHelper.GetVMSLogRecordsByTime(ref VMSDbManager._objLocalDbHelper,sSQLEx);
                }
                return LogDatabaseHelper.GetVMSLogRecordsByTime(ref VMSDbManager._objCloudDbHelper,sSQLEx);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return null;
        }

        /// <summary>
        /// Batch form: the whole list goes to the helper in one call, and a single bool comes back.
        /// </summary>
        public static bool InsertNUpdateLogRecords(List<LogInfosInDb> listLogInfos)
        {
            try
            {
                if(VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    return LogDatabaseHelper.InsertNUpdateLogRecords(ref VMSDbManager._objLocalDbHelper,listLogInfos);
                }
                return LogDatabaseHelper.InsertNUpdateLogRecords(ref VMSDbManager._objCloudDbHelper,listLogInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return false;
        }

        /// <summary>
        /// Single-record form; the record is passed by ref, so the helper can write back into the
        /// caller's variable.
        /// </summary>
        public static bool InsertNUpdateLogRecords(ref LogInfosInDb objLogInfosInDb)
        {
            try
            {
                if(VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    return LogDatabaseHelper.InsertNUpdateLogRecords(ref VMSDbManager._objLocalDbHelper,ref objLogInfosInDb);
                }
                return LogDatabaseHelper.InsertNUpdateLogRecords(ref VMSDbManager._objCloudDbHelper,ref objLogInfosInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return false;
        }


        /// <summary>
        /// Deletes one record through the helper for the current login mode; the record is passed
        /// by ref as in the single-record insert.
        /// </summary>
        public static bool DeleteOneVMSLogRecord(ref LogInfosInDb objLogInfosInDb)
        {
            try
            {
                if(VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    return LogDatabaseHelper.DeleteOneVMSLogRecord(ref VMSDbManager._objLocalDbHelper,ref objLogInfosInDb);
                }
                return LogDatabaseHelper.DeleteOneVMSLogRecord(ref VMSDbManager._objCloudDbHelper,ref objLogInfosInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return false;
        }
    }
}

/*
 * Gives the UI per-account access to stored cloud messages. Each static method first returns early
 * when the database login mode is DB_LOGIN_NULL, then gets the logged-in account's unique key, and
 * then passes the work to CloudMsgDatabaseHelper with the shared VMSDbManager._objCloudDbHelper.
 * Records are always read and written under that account key, so no work is done before an account
 * is logged in. The early-return values are chosen per method, and they differ between "no
 * database" and "no account".
 */
using CynoNia.Defines;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Collections.Generic;
using VMSDatabase.Model.Database;
using VMSDatabase.Model.DatabaseBusiness;

namespace EvraVia.Model.DataBase
{
    /// <summary>
    /// Static wrappers only. They hold no state of their own and rely on the login mode and
    /// database helper stored in VMSDbManager.
    /// </summary>
    class CloudMsgDatabaseManager
    {
        #region QueryCloudMsgTable

        /// <summary>
        /// Returns the highest message id stored for the current account. It returns 0 when there
        /// is no database, no logged-in account, or an exception, so callers cannot tell these
        /// cases apart from an empty table.
        /// </summary>
        public static long GetMaxMsgIdInAccount()
        {
            long  nMaxMsgId = 0;
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return nMaxMsgId;

                string sLoginedAccountUniqueKey = string.Empty;
                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return nMaxMsgId;

                // The database helper is passed by ref, so the helper it calls works on the one
                // shared connection object.
                nMaxMsgId = CloudMsgDatabaseHelper.QueryMaxMagIdInAccount(ref VMSDbManager._objCloudDbHelper, sLoginedAccountUniqueKey);
            }
            catch (Exception objec)
            {
            }

            return nMaxMsgId;
        }
        /// <summary>
        /// Marks all of the current account's messages as read in one call. It does nothing without
        /// a database or a logged-in account, and exceptions are swallowed without logging.
        /// </summary>
        public static void BatchSetMsgToReaded()
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return;

                string sLoginedAccountUniqueKey = string.Empty;
                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return ;

                 CloudMsgDatabaseHelper.BatchSetMsgToReaded(ref VMSDbManager._objCloudDbHelper, sLoginedAccountUniqueKey);
            }
            catch (Exception objec)
            {
            }
            return ;
        }

        /// <summary>
        /// sLatestMsgDate is set to empty first, so it stays empty on every early return and on
        /// failure.
        /// </summary>
        public static void GetCloudMsgsLatestTime(out string sLatestMsgDate)
        {
            sLatestMsgDate = string.Empty;
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return;

                string sLoginedAccountUniqueKey = string.Empty;
                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return;

                CloudMsgDatabaseHelper.GetCloudMsgsLatestTime(sLoginedAccountUniqueKey, ref VMSDbManager._objCloudDbHelper, out sLatestMsgDate);
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }
        }

        /// <summary>
        /// The account key goes back to the caller even when the query fails, as long as a login
        /// was found. It is empty when there is no database or no account. Returns null on those
        /// early exits and on exceptions. nQueryNums is passed through to the query by message id.
        /// </summary>
        public static List<CloudMsgInfoInDb> GetCloudMsgRecords(int nQueryNums, out string sLoginedAccountUniqueKey)
        {
            sLoginedAccountUniqueKey = string.Empty;
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return null;

                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return null;

               return CloudMsgDatabaseHelper.GetCloudMsgsOrderByMsgId( nQueryNums,sLoginedAccountUniqueKey,ref VMSDbManager._objCloudDbHelper);
               
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }

            return null;
        }

        /// <summary>
        /// Looks up a single message by id, limited to the current account. Returns null when there
        /// is no database, no account, or an error.
        /// </summary>
        public static CloudMsgInfoInDb GetCloudMsgRecord(string sMsgId)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return null;

                string sLoginedAccountUniqueKey = string.Empty;
                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return null;

                return CloudMsgDatabaseHelper.GetCloudMsgById(sMsgId, sLoginedAccountUniqueKey, ref VMSDbManager._objCloudDbHelper);
               
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }

            return null;
        }

        #region Update
        /// <summary>
        /// With no database it returns true, so the write counts as done. With no logged-in account
        /// it returns false. Each message is stamped with the current account key before the write,
        /// so the records are stored under that account whatever CloudUserID they had.
        /// </summary>
        public static bool InsertNUpdateCloudMsgRecords(List<CloudMsgInfoInDb> listCloudMsgs)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return true;

                string sLoginedAccountUniqueKey = string.Empty;
                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return false;

                // A null list throws here, and the catch turns that into a false return.
                foreach (var objMsgItem in listCloudMsgs)
                {
                    objMsgItem.CloudUserID = sLoginedAccountUniqueKey;
                }

                return CloudMsgDatabaseHelper.InsertNUpdateCloudMsgRecords(ref VMSDbManager._objCloudDbHelper, listCloudMsgs);
            }
            catch (Exception objec)
            {
                ExceptionHelper.ExceptionParser(false, ref objec);
            }

            return false;
        }
        /// <summary>
        /// Single-record version of the list overload, with the same return rules. The record is
        /// passed by ref, so the CloudUserID stamp shows up in the caller's object.
        /// </summary>
        public static bool InsertNUpdateCloudMsgRecords(ref CloudMsgInfoInDb objCloudMsgInfoInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return true;

                string sLoginedAccountUniqueKey = string.Empty;
                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return false;

                objCloudMsgInfoInDb.CloudUserID = sLoginedAccountUniqueKey;

                return CloudMsgDatabaseHelper.InsertNUpdateCloudMsgRecords(ref VMSDbManager._objCloudDbHelper, ref objCloudMsgInfoInDb);
            }
            catch (Exception objec)
            {
                ExceptionHelper.ExceptionParser(false, ref objec);
            }

            return false;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes one message, limited to the current account key. It returns true when there is
        /// no database and false when no account is logged in or an exception is raised.
        /// </summary>
        public static bool DeleteOneCloudMsgRecord(ref CloudMsgInfoInDb objCloudMsgInfoInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.DB_LOGIN_NULL)
                    return true;

                string sLoginedAccountUniqueKey = string.Empty;
                string sLoginedAccount = string.Empty;
                bool bHasAccountFromDb = false;
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out sLoginedAccountUniqueKey, out sLoginedAccount, out bHasAccountFromDb))
                    return false;

                return CloudMsgDatabaseHelper.DeleteOneCloudMsgRecord(sLoginedAccountUniqueKey, ref objCloudMsgInfoInDb, ref VMSDbManager._objCloudDbHelper);

            }
            catch (Exception objec)
            {
                ExceptionHelper.ExceptionParser(false, ref objec);
            }

            return false;
        }
       
        #endregion

        #endregion
    }
}

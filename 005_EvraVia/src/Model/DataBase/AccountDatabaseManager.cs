/*
 * Routes account reads and writes to either the local or the cloud database helper held in
 * VMSDbManager, chosen on each call from the current login mode: LOGIN_TYPE_LOCAL picks the local
 * helpers and any other mode picks the cloud ones. Every public method forwards to
 * AccountDatabaseHelper. If that call throws, the method hands the exception to
 * ExceptionHelper.ExceptionParser and returns null or false instead of rethrowing. Only the
 * parameterless GetAccountRecords passes its result through TransPrivilegeNameToLocalLang, so the
 * ordered and SQL-filtered reads return records without that post-processing. Writes and deletes
 * pass both the plain helper and its Ex companion for the chosen mode.
 */
using CynoNia.Model.Wins;
using System;
using System.Collections.Generic;
using System.Linq;
using VMSDatabase.Model.Database;
using VMSDatabase.Model.DatabaseBusiness;

namespace EvraVia.Model.Database
{
    public class AccountDatabaseManager
    {
        /// <summary>
        /// The mode is read at call time, so a login-mode switch between two calls changes which
        /// database is read. Returns null when the helper call throws.
        /// </summary>
        public static List<AccountInfoInDb> GetAccountRecords()
        {
            List<AccountInfoInDb> listResult = null;
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //获取本地账户信息
                    listResult = AccountDatabaseHelper.GetAccountRecords(ref VMSDbManager._objLocalDbHelper);
                }
                else
                {
                    //获取云账户信息
                    listResult = AccountDatabaseHelper.GetAccountRecords(ref VMSDbManager._objCloudDbHelper);
                }

                // Runs after either branch, so local and cloud records get the same privilege
                // post-processing. It edits the records inside the list, so listResult still
                // refers to the same list object afterwards.
                TransPrivilegeNameToLocalLang(ref listResult);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return listResult;
        }

        /// <summary>
        /// 将权限名转化为易理解权限
        /// </summary>
        /// <param name="listAccountInfoInDbs"></param>
        private static void TransPrivilegeNameToLocalLang(ref List<AccountInfoInDb> listAccountInfoInDbs)
        {
            try
            {
                // A null or empty list returns at once and leaves the caller's value untouched.
                if (listAccountInfoInDbs == null || listAccountInfoInDbs.Count <= 0)
                {
                    return;
                }
                // One shell is reused for every record. Each record is attached with
                // SetAccountInfoInDb before GenerateRelatedInfos is called, so the two calls must
                // keep this order inside the loop.
                CynoNia.Defines.DbAccountInfoShell objShell = new CynoNia.Defines.DbAccountInfoShell();
                foreach (var item in listAccountInfoInDbs)
                {
                    objShell.SetAccountInfoInDb(item);
                    objShell.GenerateRelatedInfos();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so records after the failing one are left as read;
                // the caller still gets the list.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Uses the same mode selection as GetAccountRecords, but returns the list without
        /// privilege post-processing.
        /// </summary>
        public static List<AccountInfoInDb> GetAccountsOrderbyName()
        {
            List<AccountInfoInDb> listResult = null;
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //当前是本地登录模式时，账户信息获取
                    listResult = AccountDatabaseHelper.GetAccountsOrderbyName(ref VMSDbManager._objLocalDbHelper);
                }
                else
                {
                    //当前是云账户登录模式时，账户信息获取
                    listResult = AccountDatabaseHelper.GetAccountsOrderbyName(ref VMSDbManager._objCloudDbHelper);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return listResult;
        }
        /// <summary>
        /// Always reads the local database, whatever the current login mode is.
        /// </summary>
        public static List<AccountInfoInDb> GetLocalAccountsOrderbyName()
        {
            List<AccountInfoInDb> listResult = null;
            try
            {
                listResult = AccountDatabaseHelper.GetAccountsOrderbyName(ref VMSDbManager._objLocalDbHelper);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return listResult;
        }

        /// <summary>
        /// Forwards the extra SQL fragment sSQLEx and its parameters unchanged to the helper for
        /// the current mode. No privilege post-processing is applied.
        /// </summary>
        public static List<AccountInfoInDb> GetAccountRecords(string sSQLEx, params object[] parameter)
        {
            List<AccountInfoInDb> listResult = null;
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //获取本地账户信息
                    listResult = AccountDatabaseHelper.GetAccountRecords(ref VMSDbManager._objLocalDbHelper, sSQLEx, parameter);
                }
                else
                {
                    //获取云账户信息
                    listResult = AccountDatabaseHelper.GetAccountRecords(ref VMSDbManager._objCloudDbHelper, sSQLEx, parameter);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return listResult;
        }

        /// <summary>
        /// Returns the helper's result directly, or false when the call throws.
        /// </summary>
        public static bool InsertNUpdateAccountRecords(List<AccountInfoInDb> listAccountInfos)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行添加
                    return AccountDatabaseHelper.InsertNUpdateAccountRecords(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, listAccountInfos);
                }
                else
                {
                    //通过云账户进行添加
                    return AccountDatabaseHelper.InsertNUpdateAccountRecords(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, listAccountInfos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// The record is passed by ref down to the helper, so if the helper reassigns it, the
        /// caller sees the new reference.
        /// </summary>
        public static bool InsertNUpdateAccountRecords(ref AccountInfoInDb objAccountInfoInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行添加
                    return AccountDatabaseHelper.InsertNUpdateAccountRecords(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, ref objAccountInfoInDb);
                }
                else
                {
                    //通过云账户进行添加
                    return AccountDatabaseHelper.InsertNUpdateAccountRecords(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, ref objAccountInfoInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Uses the same local/cloud selection as the writes. Returns false when the helper fails
        /// or throws.
        /// </summary>
        public static bool DeleteOneAccountRecord(ref AccountInfoInDb objAccountInfoInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行删除
                    return AccountDatabaseHelper.DeleteOneAccountRecord(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, ref objAccountInfoInDb);
                }
                else
                {
                    //通过云账户进行删除
                    return AccountDatabaseHelper.DeleteOneAccountRecord(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, ref objAccountInfoInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
    }
}

/*
 * Routes device-group reads and writes to the local or cloud helpers in VMSDbManager according to
 * the current login mode. In cloud mode, the reads and the existence check first get the logged-in
 * account id from UserAccessUniqueModule and pass it with a true flag; local calls pass false and
 * an empty id instead. Creating a group in cloud mode stamps it with that account id. Renames,
 * reordering, expand-state updates and deletes go by group id alone and pass no account. Each
 * method hands exceptions to ExceptionHelper.ExceptionParser and returns null, 0 or false in their
 * place.
 */
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Collections.Generic;
using VMSDatabase.Model.Database;
using VMSDatabase.Model.DatabaseBusiness;

namespace EvraVia.Model.Database
{
    public class DevGroupDatabaseManager
    {
        /// <summary>
        /// sCreateTime is forwarded unchanged to the helper. Returns null when the helper call
        /// throws.
        /// </summary>
        public static List<GroupInfosInDb> GetGroupRecordsByTime(string sCreateTime)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //获取本地账户信息
                    return DevGroupDatabaseHelper.GetGroupRecordsByTime(false, string.Empty, sCreateTime, ref VMSDbManager._objLocalDbHelper);
                }
                else
                {
                    //获取云账户信息,获取信息时需要传递查询用户id
                    string sTmpLoginedAccountSecure;
                    string sTmpLoginedAccountOperateKey;
                    bool bHasAccountFromDb;
                    // The success flag is ignored; the returned id is passed on even when no
                    // account was found.
                    UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginedAccountSecure, out sTmpLoginedAccountOperateKey, out bHasAccountFromDb);
                    return DevGroupDatabaseHelper.GetGroupRecordsByTime(true, sTmpLoginedAccountSecure, sCreateTime, ref VMSDbManager._objCloudDbHelper);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        /// <summary>
        /// Returns the helper's int result unchanged, or 0 when the call throws, so a 0 here may
        /// also mean the lookup failed.
        /// </summary>
        public static int IsExistsGroup(long nGroupId)
        {
            try
            {
                int nRetValue = 0;
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    nRetValue = DevGroupDatabaseHelper.IsExistsGroup(false, nGroupId, string.Empty, ref VMSDbManager._objLocalDbHelper);
                }
                else
                {
                    string sTmpLoginedAccountSecure;
                    string sTmpLoginedAccountOperateKey;
                    bool bHasAccountFromDb;
                    // As in the reads, the account lookup's success flag is not checked before the
                    // id is used.
                    UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginedAccountSecure, out sTmpLoginedAccountOperateKey, out bHasAccountFromDb);
                    nRetValue = DevGroupDatabaseHelper.IsExistsGroup(true, nGroupId, sTmpLoginedAccountSecure, ref VMSDbManager._objCloudDbHelper);
                }
                return nRetValue;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }

        /// <summary>
        /// Follows the same local/cloud scoping as GetGroupRecordsByTime; the ordering itself is
        /// done by the helper.
        /// </summary>
        public static List<GroupInfosInDb> GetGroupRecordsOrderByUIIndex()
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //获取本地账户信息
                    return DevGroupDatabaseHelper.GetGroupRecordsOrderByUIIndex(false, string.Empty, ref VMSDbManager._objLocalDbHelper);
                }
                else
                {
                    //获取云账户信息,获取信息时需要传递查询用户id
                    string sTmpLoginedAccountSecure;
                    string sTmpLoginedAccountOperateKey;
                    bool bHasAccountFromDb;
                    // The success flag is ignored, as in GetGroupRecordsByTime.
                    UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginedAccountSecure, out sTmpLoginedAccountOperateKey, out bHasAccountFromDb);
                    return DevGroupDatabaseHelper.GetGroupRecordsOrderByUIIndex(true, sTmpLoginedAccountSecure, ref VMSDbManager._objCloudDbHelper);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// The list version passes groups straight through and does no account stamping in either
        /// mode.
        /// </summary>
        public static bool InsertNUpdateGroupRecords(List<GroupInfosInDb> listGroupInfos)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行添加
                    return DevGroupDatabaseHelper.InsertNUpdateGroupRecords(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, listGroupInfos);
                }
                else
                {
                    //通过云账户进行添加
                    return DevGroupDatabaseHelper.InsertNUpdateGroupRecords(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, listGroupInfos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// bIsCallAtCreate only matters in cloud mode; local mode writes the group exactly as
        /// given.
        /// </summary>
        internal static bool InsertNUpdateGroupRecords(bool bIsCallAtCreate, ref GroupInfosInDb objGroupInfosInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行添加
                    return DevGroupDatabaseHelper.InsertNUpdateGroupRecords(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, ref objGroupInfosInDb);
                }
                else
                {
                    //通过云账户进行添加
                    string sTmpLoginedAccountSecure;
                    string sTmpLoginedAccountOperateKey;
                    bool bHasAccountFromDb;
                    // On an update, or when no logged-in account is found, the group's existing
                    // CloudUserID is written unchanged. Example: creating a group while account
                    // "A" is logged in sets CloudUserID to "A" before the write.
                    if (bIsCallAtCreate)
                    {
                        //创建时需要将组的CloudUserID设置为当前账户
                        bool bGetLogInedAccountSuccess = UserAccessUniqueModule.GetAlreadyLoginedAccount(out sTmpLoginedAccountSecure, out sTmpLoginedAccountOperateKey, out bHasAccountFromDb);
                        if (bGetLogInedAccountSuccess)
                        {
                            objGroupInfosInDb.CloudUserID = sTmpLoginedAccountSecure;
                        }
                    }
                    return DevGroupDatabaseHelper.InsertNUpdateGroupRecords(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, ref objGroupInfosInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Deletes by id only. No account id is passed, so this method does no ownership check.
        /// </summary>
        internal static bool DeleteOneGroupRecord(long nGroupIDInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行删除
                    return DevGroupDatabaseHelper.DeleteOneGroupRecord(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, nGroupIDInDb);
                }
                else
                {
                    //通过云账户进行删除
                    return DevGroupDatabaseHelper.DeleteOneGroupRecord(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, nGroupIDInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        /// <summary>
        /// The new name is forwarded unchanged; no blank or duplicate check is made here.
        /// </summary>
        public static bool UpdateGroupNameByID(string sGroupNewName, long nGroupIDInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行更新
                    return DevGroupDatabaseHelper.UpdateGroupNameByID(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, sGroupNewName, nGroupIDInDb);
                }
                else
                {
                    //通过云账户进行更新
                    return DevGroupDatabaseHelper.UpdateGroupNameByID(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, sGroupNewName, nGroupIDInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        /// <summary>
        /// nUIShowZIndex is forwarded unchanged; this method applies no range check.
        /// </summary>
        public static bool UpdateUIShowIndexByID(int nUIShowZIndex, long nGroupIDInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行更新
                    return DevGroupDatabaseHelper.UpdateUIShowIndexByID(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, nUIShowZIndex, nGroupIDInDb);
                }
                else
                {
                    //通过云账户进行更新
                    return DevGroupDatabaseHelper.UpdateUIShowIndexByID(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, nUIShowZIndex, nGroupIDInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        /// <summary>
        /// Writes only the expand state of the group with the given id.
        /// </summary>
        public static bool UpdateIsExpandedByID(bool bIsExpanded, long nGroupIDInDb)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == CynoNia.Defines.DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //通过当前本地账户进行更新
                    return DevGroupDatabaseHelper.UpdateIsExpandedByID(ref VMSDbManager._objLocalDbHelper, ref VMSDbManager._objLocalDbHelperEx, bIsExpanded, nGroupIDInDb);
                }
                else
                {
                    //通过云账户进行更新
                    return DevGroupDatabaseHelper.UpdateIsExpandedByID(ref VMSDbManager._objCloudDbHelper, ref VMSDbManager._objCloudDbHelperEx, bIsExpanded, nGroupIDInDb);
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

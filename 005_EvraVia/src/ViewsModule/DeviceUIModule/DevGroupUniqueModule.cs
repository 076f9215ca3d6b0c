/*
 * Keeps an in-memory copy of the device groups loaded from the database and answers name and
 * ordering questions about them. A lazily created singleton owns one DevGroupUniqueModule, and
 * static members reach it through CheckIfModuleCanAccess. GetGroupsFromDb rebuilds a map keyed by
 * upper-cased name and a map of UI show indexes on each call. It renames the default group, moves
 * clashing show indexes to free ones and writes those changes back. Static wrappers forward
 * inserts, deletes and updates to the database manager and log exceptions instead of throwing.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model.Database;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VMSDatabase.Model.Database;
using CynoNia.Model.WinApi;

namespace EvraVia.ViewsModule.DeviceUIModule
{
    public sealed class DevGroupUniqueModuleSingleton
    {
        static DevGroupUniqueModuleSingleton() { }
        private DevGroupUniqueModuleSingleton() { }

        private static readonly Lazy<DevGroupUniqueModuleSingleton> lazyDevGroupUniqueModuleSingleton = new Lazy<DevGroupUniqueModuleSingleton>(() => { return new DevGroupUniqueModuleSingleton(); }, true);

        public static DevGroupUniqueModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazyDevGroupUniqueModuleSingleton == null ? null : lazyDevGroupUniqueModuleSingleton.Value == null ? null : lazyDevGroupUniqueModuleSingleton.Value;
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }
                return null;
            }
        }

        public DevGroupUniqueModule _objDevGroupUniqueModule = new DevGroupUniqueModule();
    }

    public class DevGroupUniqueModule
    {
        /// <summary>
        /// Keys are upper-cased group names. When two stored groups share a name in different case,
        /// the later one in load order wins.
        /// </summary>
        private readonly ConcurrentDictionary<string, GroupInfosInDb> _dicGroupNameToInfos = new ConcurrentDictionary<string, GroupInfosInDb>();
        /// <summary>
        /// Maps each UI show index to the owning group's CreateTimeTicks. Index 0 is reserved for
        /// the default group on every reload.
        /// </summary>
        private readonly ConcurrentDictionary<int, long> _dicGroupUIShowIndex = new ConcurrentDictionary<int, long>();
        /// <summary>
        /// Holds the highest show index assigned by the last reload; GetUIShowIndexForNewGroup
        /// hands out the next one.
        /// </summary>
        private int _nCurrentBiggestIndex = 0;
        private List<GroupInfosInDb> _listDataBaseGroupInfo = null;
        #region common methods
        /// <summary>
        /// Hands back the singleton's module through the ref argument and returns true. If the
        /// singleton or its module is null, it returns false and leaves the argument unchanged.
        /// </summary>
        private static bool CheckIfModuleCanAccess(ref DevGroupUniqueModule objDevGroupUniqueModule)
        {
            bool bRet = false;
            try
            {
                if (DevGroupUniqueModuleSingleton.Instance == null
                    || DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule == null)
                {
                    return bRet;
                }
                bRet = true;
                objDevGroupUniqueModule = DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return bRet;
        }

        /// <summary>
        /// The database is written first and the cache reloaded afterward, so later name checks see
        /// the new name.
        /// </summary>
        public static void UpdateGroupNameByID(string sNewGroupName, long nGroupBelongToID)
        {
            try
            {
                DevGroupDatabaseManager.UpdateGroupNameByID(sNewGroupName, nGroupBelongToID);
                DevGroupUniqueModule objDevGroupUniqueModule = null;
                if (!CheckIfModuleCanAccess(ref objDevGroupUniqueModule))
                {
                    return;
                }
                objDevGroupUniqueModule.GetGroupsFromDb();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Checks for a duplicate name, ignoring case. The default group's name always counts as
        /// existing. A stored group with the same name counts only if its CreateTimeTicks differs
        /// from nGroupBelongToID, so renaming a group to its own name is not a conflict.
        /// nCurrentGroupItemSize is the number of distinct upper-cased names after a fresh reload,
        /// and stays 0 when the check ends early.
        /// </summary>
        internal static bool CheckIfGroupExists(string sGroupName, long nGroupBelongToID, out int nCurrentGroupItemSize)
        {
            nCurrentGroupItemSize = 0;
            bool bRet = false;
            try
            {
                if (StringHelper.IsEmpty(ref sGroupName))
                {
                    return bRet;
                }
                string sGroupNameUpper = sGroupName.ToUpper();

                if (sGroupNameUpper.Equals(CynoNia.Defines.LanguageDefines._sDefaultGroupName.ToUpper()))
                {
                    return true;
                }

                DevGroupUniqueModule objDevGroupUniqueModule = null;
                if (!CheckIfModuleCanAccess(ref objDevGroupUniqueModule))
                {
                    return bRet;
                }
                objDevGroupUniqueModule.GetGroupsFromDb();
                if (objDevGroupUniqueModule._dicGroupNameToInfos == null
                    || objDevGroupUniqueModule._dicGroupNameToInfos.Count <= 0)
                {
                    return bRet;
                }
                nCurrentGroupItemSize = objDevGroupUniqueModule._dicGroupNameToInfos.Count;
                foreach (KeyValuePair<string, GroupInfosInDb> item in objDevGroupUniqueModule._dicGroupNameToInfos)
                {
                    if (item.Value == null
                        || item.Value.Name == null)
                    {
                        continue;
                    }

                    if (item.Value.Name.ToUpper().Equals(sGroupNameUpper)
                        && nGroupBelongToID != item.Value.CreateTimeTicks)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return bRet;
        }

        /// <summary>
        /// Reloads from the database on every call and returns the list field the cache was built
        /// from, ordered by UI index with the default group renamed.
        /// </summary>
        public List<GroupInfosInDb> GetDevGroups()
        {
            try
            {
                GetGroupsFromDb();
                return _listDataBaseGroupInfo;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return null;
        }
        #endregion

        #region operator methods     
        /// <summary>
        /// Pre-increments, so after a reload whose highest index is 3 the calls return 4, 5 and so
        /// on. Nothing is written to the database here.
        /// </summary>
        public int GetUIShowIndexForNewGroup()
        {
            return ++_nCurrentBiggestIndex;
        }

        internal static int IsExistsGroup(long nGroupId)
        {
            return DevGroupDatabaseManager.IsExistsGroup(nGroupId);
        }

        internal static bool InsertNUpdateGroupRecords(bool bIsCallAtCreate, ref GroupInfosInDb objGroupInfosInDb)
        {
            try
            {
                return DevGroupDatabaseManager.InsertNUpdateGroupRecords(bIsCallAtCreate, ref objGroupInfosInDb);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return false;
        }

        internal static bool DeleteOneGroupRecord(long nGroupIDInDb)
        {
            try
            {
               return DevGroupDatabaseManager.DeleteOneGroupRecord(nGroupIDInDb);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
            return false;
        }

        internal static void UpdateIsExpandedByID(bool bIsExpanded, long nGroupIDInDb)
        {
            try
            {
                DevGroupDatabaseManager.UpdateIsExpandedByID(bIsExpanded, nGroupIDInDb);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        internal static void UpdateUIShowIndexByID(int nUIShowZIndex, long nGroupIDInDb)
        {
            try
            {
                DevGroupDatabaseManager.UpdateUIShowIndexByID(nUIShowZIndex, nGroupIDInDb);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        /// <summary>
        /// Rebuilds both maps from the database. Rows with CreateTimeTicks 0 are the default group:
        /// their name is replaced with the localized default name and they take no show index.
        /// Other groups keep their stored index unless it is taken, in which case they get one past
        /// the highest so far. Any changed index is saved using CreateTimeTicks as the group ID.
        /// </summary>
        private void GetGroupsFromDb()
        {
            try
            {
                if (_dicGroupNameToInfos == null)
                {
                    return;
                }
                _dicGroupUIShowIndex.Clear();
                _dicGroupNameToInfos.Clear();

                _listDataBaseGroupInfo = DevGroupDatabaseManager.GetGroupRecordsOrderByUIIndex();

                foreach (GroupInfosInDb item in _listDataBaseGroupInfo)
                {
                    try
                    {
                        if (item.CreateTimeTicks == 0)
                        {
                            item.Name = LanguageDefines._sDefaultGroupName;
                        }
                        string sNameUpper = item.Name.ToUpper();
                        if (_dicGroupNameToInfos.ContainsKey(sNameUpper))
                        {
                            _dicGroupNameToInfos[sNameUpper] = item;
                        }
                        else
                        {
                            _dicGroupNameToInfos.TryAdd(sNameUpper, item);
                        }
                    }
                    catch (Exception exception)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exception);
                    }
                }

                _nCurrentBiggestIndex = 0;
                // Because 0 is reserved here, a non-default group stored with index 0 is always
                // moved.
                _dicGroupUIShowIndex.TryAdd(_nCurrentBiggestIndex, 0);

                int nIndex = 0;
                foreach (GroupInfosInDb item in _listDataBaseGroupInfo)
                {
                    try
                    {
                        if (item.CreateTimeTicks == 0)
                        {
                            continue;
                        }
                        // A worked example in load order: A at 1, B at 1, C at 5. A keeps 1; B
                        // finds 1 taken, gets 2, and 2 is saved; C keeps 5, which becomes the
                        // highest.
                        if (_dicGroupUIShowIndex.ContainsKey(item.UIShowIndex))
                        {
                            nIndex = _nCurrentBiggestIndex + 1;
                        }
                        else
                        {
                            nIndex = item.UIShowIndex;
                        }
                        if (nIndex > _nCurrentBiggestIndex)
                        {
                            _nCurrentBiggestIndex = nIndex;
                        }
                        
                        // If the chosen index is still taken, higher indexes are tried until a
                        // free one is found.
                        while(!_dicGroupUIShowIndex.TryAdd(nIndex, item.CreateTimeTicks))
                        {
                            ++_nCurrentBiggestIndex;
                            nIndex = _nCurrentBiggestIndex + 1;
                        }
                        // Only groups whose index changed cause a database write.
                        if (nIndex != item.UIShowIndex)
                        {
                            DevGroupDatabaseManager.UpdateUIShowIndexByID(nIndex, item.CreateTimeTicks);
                        }
                        
                    }
                    catch (Exception exception)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exception);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }
        #endregion
    }
}

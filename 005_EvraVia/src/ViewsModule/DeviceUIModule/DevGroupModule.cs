/*
 * Tracks which group each device belongs to and which on-screen group view belongs to each group,
 * and moves devices and groups between them. Two static maps are shared: device key to group id,
 * and group name to group view, with the view for group id 0 kept separately as the fallback
 * default. Moving a device removes it from the source view first, then hands the removed window
 * objects and element to the destination view's GenerateDevToGroupView. Reordering groups rewrites
 * every listed group's UI index through DevGroupUniqueModule, and the move-to context submenu is
 * rebuilt from the same group list on each call.
 */
using CynoNia.Defines;
using CynoNia.Model.Device;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CyvaRia.Model.Device;
using CyvaRia.StreamPlayer.DevWndHelper;
using CyvaRia.StreamPlayer.LiveWndHelper;
using EvraVia.Model.Database;
using EvraVia.Views.DeviceInfoRelated;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.DeviceUIModule
{
    /// <summary>
	///DevGroupModule，分组管理业务模块，增删改查，用于设备列表的分组
	/// </summary>
    public class DevGroupModule
    {
        #region 设备分组模块变量-----------------------------------------------------------------part0
        /// <summary>
        /// 默认组，当其它组的ListView没有选中时，要删除默认组的ListView
        /// </summary>
        private static DevGroupInfoView                                      _objDefaultGroup            = null;

        /// <summary>
        /// 设备DevKey对应的GroupId，{deveKey, groupId}
        /// </summary>
        private static readonly ConcurrentDictionary<string, long>          _dicDevKeyToGroupID         = new ConcurrentDictionary<string, long>();
        
        /// <summary>
        /// 全部的设备分组，用GroupName
        /// </summary>
        private static ConcurrentDictionary<string, DevGroupInfoView>       _dicDevGroupInfo            = new ConcurrentDictionary<string, DevGroupInfoView>();
        #endregion


        #region 设备分组模块方法-------------------------------------------------------------part1
        /// <summary>
        /// 检查设备是否在缓存中
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        public static bool IsDevExistInGroupMap(string sDevUniqueKey)
        {
            bool result = false;
            try
            {
                if (_dicDevKeyToGroupID == null || _dicDevKeyToGroupID.Count <= 0)
                {
                    return result;
                }

                // A key marked -1 by DeleteDevInGroupIDMap is still present, so this still returns
                // true for it; GetGroupIdOfDstDev is the lookup that treats such a key as having
                // no group.
                if (!_dicDevKeyToGroupID.ContainsKey(sDevUniqueKey))
                {
                    return result;
                }
                result = true;
            }
            catch (Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
            return result;

        }

        /// <summary>
        /// 恢复
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        public static void DeleteDevInGroupIDMap(string sDevUniqueKey)
        {
            try
            {
                // The entry is kept with the value -1 rather than removed, and unknown keys are
                // ignored, not added.
                if (_dicDevKeyToGroupID.ContainsKey(sDevUniqueKey))
                {
                    _dicDevKeyToGroupID[sDevUniqueKey] = -1;
                }
            }
            catch (Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
        }

        public static void UpdateDevToGroupIDMap(string sDevUniqueKey, long nGroupId)
        {
            try
            {
                // Adds or overwrites, so a device marked -1 gets a real group id back.
                if (_dicDevKeyToGroupID.ContainsKey(sDevUniqueKey))
                {
                    _dicDevKeyToGroupID[sDevUniqueKey] = nGroupId;
                }
                else
                {
                    _dicDevKeyToGroupID.TryAdd(sDevUniqueKey, nGroupId);
                }
                
            }
            catch (Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
        }

        public static long GetGroupIdOfDstDev(string sDevUniqueKey)
        {
            long returnValue = 0;
            try
            {
                if(_dicDevKeyToGroupID == null || _dicDevKeyToGroupID.Count <= 0)
                {
                    return returnValue;
                }
                if(!_dicDevKeyToGroupID.ContainsKey(sDevUniqueKey))
                {
                    return returnValue;
                }
                // Negative ids, as set by DeleteDevInGroupIDMap, return 0 just like unknown keys,
                // and AddToDevGroupList treats id 0 as the default group.
                if(_dicDevKeyToGroupID[sDevUniqueKey] < 0)
                {
                    return returnValue;
                }
                returnValue = _dicDevKeyToGroupID[sDevUniqueKey];
            }
            catch (Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
            return returnValue; 
        }
        /// <summary>
        /// 添加单个设备到某个分组里面
        /// </summary>
        /// <param name="objToGroup"></param>
        public static void HandleMoveDevBetweenGroupsUI( bool bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                                         bool bIsLocalToCloudDevice,
                                                         bool bIsOperateAtRebuildGroupTree,
                                                         int nGenerateToIndex,
                                                         ref List<string> listSelectedDev,
                                                         ref DevGroupInfoView objFromGroup,
                                                         ref DevGroupInfoView objToGroup)
        {
            try
            {
                DeviceInfoWnd objDevInfo = null;
                NVRDeviceInfoWnd objNVRDevInfo = null;
                UIElement objDevUIElement = null;

                // Each device is moved on its own: removed from the source view, remapped to the
                // destination id, then generated in the destination view. The removal must come
                // first because GenerateDevToGroupView is given exactly the window objects and
                // element that DeleteDeviceInLive returned.
                foreach (string devKey in listSelectedDev)
                {
                    try
                    {
                        objFromGroup.DeleteDeviceInLive(bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                                    devKey,
                                                    out objDevInfo,
                                                    out objNVRDevInfo,
                                                    out objDevUIElement);

                        UpdateDevToGroupIDMap(devKey, objToGroup._nGroupIDInDb);
                        string tempKey = devKey;

                        // nGenerateToIndex is passed by ref and shared across the loop, so any
                        // change the destination view makes to it carries over to the next
                        // device's position. An empty string is passed as the replacement target.
                        objToGroup.GenerateDevToGroupView(bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                                          bIsLocalToCloudDevice, bIsOperateAtRebuildGroupTree,
                                                          tempKey, ref nGenerateToIndex,
                                                          ref objDevInfo, ref objNVRDevInfo, ref objDevUIElement, "");
                    }
                    catch (Exception e)
                    {
                        // A failure on one device is logged and the loop continues with the
                        // remaining devices.
                        ExceptionHelper.ExceptionParser(false, ref e);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// 添加单个设备到某个分组里面
        /// </summary>
        /// <param name="objToGroup"></param>
        public static void HandleMoveDevBetweenGroupsUI(bool bIsLocalToCloudDevice, int nGenerateToIndex,
                                                string sDevUniqueKey,
                                                long nFromGroupID, string sDstGroupName)
        {
            try
            {
                // Wraps the single key in a list so the batch overload does the work.
                List<string> listSelectedDev = new List<string> { sDevUniqueKey };
                bool bIsUseDefaultGroupIfNotFound = true;
                // An unknown source id falls back to the default group view.
                DevGroupInfoView objFromGroup = GetDevGroupInfoView(nFromGroupID, bIsUseDefaultGroupIfNotFound);
                if(objFromGroup == null)
                {
                    return;
                }
                // The destination is looked up by name, and an unknown name also resolves to the
                // default group, so null here means no default group is registered or the lookup
                // threw.
                DevGroupInfoView objToGroup = GetDevGroupInfoView(sDstGroupName);
                if (objToGroup == null)
                {
                    return;
                }
                // Settings for a single user move: refresh the group index in the database after
                // this device, and do not treat it as part of a tree rebuild.
                bool bIsLastOneDeviceToRefreshGroupIndexToDatabase = true,
                     bIsOperateAtRebuildGroupTree = false;
                HandleMoveDevBetweenGroupsUI(bIsLastOneDeviceToRefreshGroupIndexToDatabase, bIsLocalToCloudDevice,
                                             bIsOperateAtRebuildGroupTree,
                                             nGenerateToIndex, ref listSelectedDev,
                                             ref objFromGroup, ref objToGroup);
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

        }


        /// <summary>
        /// 从播放窗口得到被拖动的设备，移动到目标分组
        /// </summary>
        /// <param name="nToDeviceBGroupID"></param>
        public static void HandleDragDeviceToGroupUI(int nGenerateToIndex,
                                                     long nToDeviceBGroupID,
                                                     string sOriginalDeviceNeedReplaceTo)
        {
            try
            {
                //先从播放窗口拿到被拖动的那个设备
                DevInfoInPlayer objInWnd = LiveWndManager.GetPlayAtPosition();
                if (objInWnd == null)
                {
                    return;
                }

                // The source group id is taken from the player window, not from
                // _dicDevKeyToGroupID.
                long nFromDevGroupId = objInWnd._nGroupId;
                DevKeysInPlayer keys = objInWnd.GetDevKeysInPlayer();
                if (keys == null || StringHelper.IsEmpty(ref keys._sDevUniqueKey))
                {
                    return;
                }
                // Both ends fall back to the default group view when their id has no view.
                bool bIsUseDefaultGroupIfNotFound = true;
                DevGroupInfoView objFromGroup = GetDevGroupInfoView(nFromDevGroupId, bIsUseDefaultGroupIfNotFound);
                if(objFromGroup == null)
                {
                    return;
                }

                DevGroupInfoView objToGroup = GetDevGroupInfoView(nToDeviceBGroupID, bIsUseDefaultGroupIfNotFound);
                if(objToGroup == null)
                {
                    return;
                }
                bool bIsLocalToCloudDevice = false, 
                     bIsOperateAtRebuildGroupTree = false,
                     bIsLastOneDeviceToRefreshGroupIndexToDatabase = true;
                DeviceInfoWnd objDevInfo = null;
                NVRDeviceInfoWnd objNVRDevInfo = null;
                UIElement                           objDevUIElement = null;

                // Same remove-then-generate order as the batch move, but for one device and with
                // sOriginalDeviceNeedReplaceTo passed on to the destination view.
                objFromGroup.DeleteDeviceInLive(bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                                keys._sDevUniqueKey,
                                                out objDevInfo,
                                                out objNVRDevInfo,
                                                out objDevUIElement);
                string sDevUniqueKey = keys._sDevUniqueKey;

                objToGroup.GenerateDevToGroupView(bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                                  bIsLocalToCloudDevice, bIsOperateAtRebuildGroupTree,
                                                  sDevUniqueKey, ref nGenerateToIndex,
                                                  ref objDevInfo, ref objNVRDevInfo, ref objDevUIElement, sOriginalDeviceNeedReplaceTo);
            }
            catch(Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
        }

        public static void MoveSelectedGroupToNewGroupIndex(long nMoveToGroupId)
        {
            try
            {
                // The id of the group being dragged comes from MainWindow; nMoveToGroupId is the
                // group it was dropped on.
                long nGroupIdDraggingNow = MainWindow.GetGroupIdInDragging();
                List<GroupInfosInDb> list = null;
                if(DevGroupUniqueModuleSingleton.Instance == null 
                    || DevGroupUniqueModuleSingleton.Instance?._objDevGroupUniqueModule == null)
                {
                    return;
                }
                list = DevGroupUniqueModuleSingleton.Instance?._objDevGroupUniqueModule?.GetDevGroups();
                if(list == null || list.Count <= 0)
                {
                    return;
                }
                //从数据库中取出所有分组    
                bool bIsMoveBetweenTwo = false;
                long nCurDragGroupId = -1;
                int nCurDragIndex = -1, nMoveToGroupIndex = -1;
                // The first pass finds the UI indices of the dragged group and the drop target in
                // the list returned by GetDevGroups.
                foreach (GroupInfosInDb item in list)
                {
                    if(nGroupIdDraggingNow == item.CreateTimeTicks)
                    {
                        nCurDragGroupId = item.CreateTimeTicks;
                        nCurDragIndex = item.UIShowIndex;
                    }
                    else if(nMoveToGroupId == item.CreateTimeTicks)
                    {
                        nMoveToGroupIndex = item.UIShowIndex;
                    }
                }
                // Nothing happens if the dragged group is not in the list, is dropped on itself,
                // or either side has id 0, so the default group is never moved and nothing is
                // dropped onto it.
                if(nCurDragGroupId == -1 || nMoveToGroupId == nCurDragGroupId 
                    || nCurDragGroupId == 0 || nMoveToGroupId == 0)
                {
                    return;
                }

                //两个分组中间有要分组，则要移动中间的那个组
                bIsMoveBetweenTwo = (Math.Abs(nCurDragIndex - nMoveToGroupIndex) == 1 && nCurDragIndex < nMoveToGroupIndex) ? true : false;
                // Slots are sequential integers in a SortedDictionary. The dragged group is
                // skipped in this pass, and a slot next to the target is reserved for it.
                int nCurIndexInLoop = 0, nReplaceIndex = 0;
                SortedDictionary<int, long> dicIndexToGroupId = new SortedDictionary<int, long>();
                foreach (GroupInfosInDb item in list)
                {
                    if (nGroupIdDraggingNow == item.CreateTimeTicks)
                    {
                        //排序表里面先去掉要拖放的
                        nCurDragGroupId = item.CreateTimeTicks;
                    }
                    else if(nMoveToGroupId == item.CreateTimeTicks)
                    {
                        //插入两次对方位置
                        if(bIsMoveBetweenTwo)
                        {
                            // Dropped on the group directly below it: the target takes this slot
                            // and the reserved slot follows. Example with list D, A, B, C and A
                            // dropped on B: D gets 0, B gets 1, A's reserved slot is 2 and C gets
                            // 3, so A and B swap.
                            dicIndexToGroupId.Add(nCurIndexInLoop, item.CreateTimeTicks);
                            nCurIndexInLoop = nCurIndexInLoop + 1;
                            nReplaceIndex = nCurIndexInLoop;
                            nCurIndexInLoop = nCurIndexInLoop + 1;
                        }
                        else
                        {
                            // Otherwise the reserved slot comes first and the target follows.
                            // Example: A dropped on C gives D 0, B 1, A reserved at 2, C 3, so A
                            // lands just above C; C dropped on B gives D 0, A 1, C 2, B 3.
                            nReplaceIndex = nCurIndexInLoop;
                            nCurIndexInLoop = nCurIndexInLoop + 1;
                            dicIndexToGroupId.Add(nCurIndexInLoop, item.CreateTimeTicks);
                            nCurIndexInLoop = nCurIndexInLoop + 1;
                        }
                    }
                    else
                    {
                        dicIndexToGroupId.Add(nCurIndexInLoop, item.CreateTimeTicks);
                        nCurIndexInLoop = nCurIndexInLoop + 1;
                    }
                }
                // The reserved slot is only taken when the target was not found, because
                // nReplaceIndex then stays 0 while another group holds slot 0; the dragged group
                // then goes after the last slot, at the end.
                if (dicIndexToGroupId.ContainsKey(nReplaceIndex))
                {
                    nReplaceIndex = nCurIndexInLoop;
                }
                dicIndexToGroupId.Add(nReplaceIndex, nCurDragGroupId);
                nCurIndexInLoop = 0;
                // Indices are rewritten for every listed group in slot order, starting at 1
                // because of the increment inside the argument, so gaps between slots disappear;
                // the default group is renumbered too if it is in the list.
                foreach (var item in dicIndexToGroupId)
                {
                    DevGroupUniqueModule.UpdateUIShowIndexByID(nCurIndexInLoop = nCurIndexInLoop + 1, item.Value);
                }
            }
            catch (Exception e) 
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 生成右键菜单的一个子菜单控件
        /// </summary>
        /// <param name="objMoveToParentMenu"></param>
        /// <param name="objDstMenuStyle"></param>
        public static void GenerateMoveToMenusUI(ContextMenu objMoveToParentMenu,
                                                        Style objDstMenuStyle,
                                                        RoutedEventHandler ClickFunction)
        {
            try
            {
                List<GroupInfosInDb> listGroup = null;
                if(DevGroupUniqueModuleSingleton.Instance == null
                    || DevGroupUniqueModuleSingleton.Instance?._objDevGroupUniqueModule == null)
                {
                    return;
                }
                listGroup = DevGroupUniqueModuleSingleton.Instance?._objDevGroupUniqueModule?.GetDevGroups();
                if(listGroup == null || listGroup.Count <= 0)
                {
                    return;
                }
                // Only menus whose DataContext is a DeviceUIStatusModule are filled.
                if(!(objMoveToParentMenu.DataContext is DeviceUIStatusModule))
                {
                    return;
                }
                IEnumerator enumerator = ((IEnumerable)objMoveToParentMenu.Items).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    try
                    {
                        if (!(enumerator.Current is MenuItem))
                        {
                            continue;
                        }
                        // The submenu is found by comparing its header with the localized move-to
                        // text; any other item is left alone.
                        if (!((MenuItem)enumerator.Current).Header.Equals(LanguageDefines._objMoveTo.ToString()))
                        {
                            continue;
                        }
                        //如果是"移动到"菜单，就清楚它包含的子菜单
                        ((MenuItem)enumerator.Current).Items.Clear();
                        // The submenu is cleared before refilling, so repeated calls add no
                        // duplicates and it always lists the current groups in GetDevGroups order.
                        foreach (GroupInfosInDb group in listGroup)
                        {
                            try
                            {
                                MenuItem item = new MenuItem {
                                    Style                   = objDstMenuStyle,
                                    MinWidth                = 180
                                };
                                item.Click                  += ClickFunction;
                                // Id 0 shows the localized default name; every item shares the
                                // same style, minimum width and click handler.
                                item.Header                 = group.CreateTimeTicks == 0 ? LanguageDefines._sDefaultGroupName : group.Name;
                                ((MenuItem)enumerator.Current).Items.Add(item);
                            }
                            catch(Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
                        }
                    }
                    catch(Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, ref e);
                    }
                }
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 得到分组树形视图里面，临时解析出的视图的Map
        /// </summary>
        /// <returns></returns>
        public static ConcurrentDictionary<string, DevGroupInfoView> GetGroupMaps()
        {
            // Returns the live map, not a copy, so callers see and change the same entries this
            // module looks up.
            return _dicDevGroupInfo;
        }

        public static void UpdateGroupNameByID(string sOldGroupName, string sNewGroupName, long nGroupBelongToID)
        {
            try
            {
                // The new name is stored through DevGroupUniqueModule before the view map is
                // touched, so it is saved even when the old name has no view.
                DevGroupUniqueModule.UpdateGroupNameByID(sNewGroupName, nGroupBelongToID);
                if(_dicDevGroupInfo == null)
                {
                    return;
                }
                if(!_dicDevGroupInfo.ContainsKey(sOldGroupName))
                {
                    return;
                }
                // The map is keyed by name, so the view is moved from the old key to the new one
                // while its group id stays the same.
                _dicDevGroupInfo.TryRemove(sOldGroupName, out DevGroupInfoView objView);
                _dicDevGroupInfo.TryAdd(sNewGroupName, objView);
            }
            catch(Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
        }

        /// <summary>
        /// 根据组名得到分组ID， 因为可以会重命名，实际上是去查找ListView
        /// </summary>
        /// <param name="sGroupName"></param>
        /// <param name="nGroupId"></param>
        public static void GetDevGroupInfoId(string sGroupName, out long nGroupId)
        {
            nGroupId = 0;
            try
            {
                // An unknown name resolves to the default group view, so nGroupId becomes that
                // view's id; it stays 0 only when no view is returned.
                DevGroupInfoView objDevGroup = GetDevGroupInfoView(sGroupName);
                if (objDevGroup != null)
                {
                    nGroupId = objDevGroup._nGroupIDInDb;
                }
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        public static DevGroupInfoView GetDevGroupInfoView(string sGroupName)
        {
            DevGroupInfoView returnValue = null;
            try
            {
                if (_dicDevGroupInfo == null)
                {
                    // Both a missing map and an unknown name fall back to _objDefaultGroup, which
                    // stays null until AddToDevGroupList registers id 0. A null name makes
                    // ContainsKey throw, which is caught and gives null.
                    return _objDefaultGroup;
                }
                if (!_dicDevGroupInfo.ContainsKey(sGroupName))
                {
                    return _objDefaultGroup;
                }

                returnValue = _dicDevGroupInfo[sGroupName];
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return returnValue;
        }

        /// <summary>
        ///根据GroupID得到DevGroupInfoView
        ///直接使用名字key可能会查不到, 因为有可能会重命名
        /// </summary>
        /// <param name="nGroupId"></param>
        /// <returns></returns>
        public static DevGroupInfoView GetDevGroupInfoView(long nGroupId, bool bIsUseDefaultGroupIfNotFound)
        {
            DevGroupInfoView returnValue = null;
            try
            {
                if(_dicDevGroupInfo == null)
                {
                    return returnValue;
                }
                
                // Linear scan because the map is keyed by name; the first view with a matching id
                // is returned, and null values are skipped.
                foreach(var item in _dicDevGroupInfo)
                {
                    if(item.Value != null && item.Value._nGroupIDInDb == nGroupId)
                    {
                        returnValue = item.Value;
                        break;
                    }
                }
                if(returnValue == null)
                {
                    // Without the flag, an unknown id returns null instead of the default group.
                    if(bIsUseDefaultGroupIfNotFound)
                    {
                        returnValue = _objDefaultGroup;
                    }
                }
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return returnValue; 
        }

        /// <summary>
        /// 将分组加入到键值对中，以便后续重命名，删除操作。
        /// 查找Id, gourpID不能使用组名称，因为组名称可能会
        /// 被修改
        /// </summary>
        /// <param name="sGroupName"></param>
        /// <param name="objDevGroupView"></param>
        /// <returns></returns>
        public static bool AddToDevGroupList(long nGroupID, string sGroupName, ref DevGroupInfoView objDevGroupView)
        {
            bool returnValue = false;
            try
            {
                if(_dicDevGroupInfo == null)
                {
                    _dicDevGroupInfo   = new ConcurrentDictionary<string, DevGroupInfoView>();
                }
                if(_dicDevGroupInfo == null)
                {
                    return returnValue;
                }
                // Registering group id 0 empties the whole map before adding it, so a rebuild must
                // register the default group first; any group added before it is dropped.
                if(nGroupID == 0)
                {
                    //分组ID肯定为0，是默认的对象
                    _objDefaultGroup = objDevGroupView;
                    //重新解析分组时（例如导入数据库后），需要清理一下dict的数据，避免分组错乱
                    _dicDevGroupInfo.Clear();
                }
                // Upsert by name: a second group with the same name replaces the earlier view
                // under that key.
                if(!_dicDevGroupInfo.ContainsKey(sGroupName))
                {
                    _dicDevGroupInfo.TryAdd(sGroupName, objDevGroupView);
                }
                else
                {
                    _dicDevGroupInfo[sGroupName] = objDevGroupView;
                }
                returnValue = true;
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return returnValue;
        }
        #endregion
    }
}

/*
 * Keeps a static registry of live-view windows keyed by a device unique key, in three concurrent
 * dictionaries: IPC windows, NVR windows, and other UI elements such as audio option panels.
 * Device events like logout, stopping a recording, refreshes, command tasks and deletion are
 * routed to the window registered under the key. The IPC dictionary is tried first and the NVR
 * dictionary second. The Add methods create the dictionaries on first use, so until a window is
 * added every lookup finds nothing. The Find methods first move entries to a new key when
 * DeviceInfosModule reports that the device's key has changed. Many of the int-returning methods
 * give -1 for a null or unknown key and 0 otherwise, including after a caught exception.
 */
using CyvaRia.SDKHelper;
using CynoNia.Model;
using CynoNia.Model.Wins;
using EvraVia.Model.VMSHelper;
using EvraVia.Views;
using EvraVia.Views.DeviceInfoRelated;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using CynoNia.Model.WinApi;
using CynoNia.Defines;
using CynoNia.SDK;
using TaskDispatcher = CynoNia.Model.TaskDispatcher;
using static System.Net.Mime.MediaTypeNames;

namespace EvraVia.ViewsModule.DeviceUIModule
{
    /// <summary>
    /// All members are static, so there is a single registry per process, shared by every caller.
    /// </summary>
    class LiveDevListModule
    {
        /// <summary>
        /// 实时视频列表，key:唯一设备标识
        /// </summary>
        private static ConcurrentDictionary<string, DeviceInfoWnd> _dicIPCInfoWnd = null;
        /// <summary>
        /// Routing methods check this dictionary only after the IPC one, so a key present in both
        /// is treated as an IPC device.
        /// </summary>
        private static ConcurrentDictionary<string, NVRDeviceInfoWnd> _dicNVRInfoWnd = null;
        /// <summary>
        /// 其他加入的窗体，如音频配置选项
        /// </summary>
        private static ConcurrentDictionary<string, UIElement> _dicOtherAddedWnd = null;

        /// <summary>
        /// 设备下线,则进行下线界面处理
        /// </summary>
        public static int SetDeviceLogoutUI(string sDevUniqueKey)
        {
            try
            {
                if (sDevUniqueKey == null)
                {
                    return -1;
                }
                if (_dicIPCInfoWnd != null && _dicIPCInfoWnd.ContainsKey(sDevUniqueKey) && (null != _dicIPCInfoWnd[sDevUniqueKey]))
                {
                    // The IPC window is switched to offline. A key found in neither dictionary is
                    // ignored and the method still returns 0.
                    _dicIPCInfoWnd[sDevUniqueKey].RefreshDevStatusUI(DevConnectStatus.IsOffline, false);
                }
                else if (_dicNVRInfoWnd != null && _dicNVRInfoWnd.ContainsKey(sDevUniqueKey) && (null != _dicNVRInfoWnd[sDevUniqueKey]))
                {
                    // For an NVR, only the status of channel 0 is refreshed to offline.
                    _dicNVRInfoWnd[sDevUniqueKey].RefreshNVRChan0Status(DevConnectStatus.IsOffline);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }

        /// <summary>
        /// 设备正在录像，停止录像后请求操作
        /// </summary>
        public static int HandleStopRecord(string sDevUniqueKey)
        {
            try
            {
                if (sDevUniqueKey == null)
                {
                    return -1;
                }
                if (_dicIPCInfoWnd != null && _dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    // For an IPC, the player keys are built from the unique key, and manual
                    // recording is then stopped through DeviceRecordManager instead of through the
                    // window.
                    DevInfoInPlayer objDevInfo = new DevInfoInPlayer();
                    objDevInfo.SetPlayKey(sDevUniqueKey);
                    DevKeysInPlayer objDevKeyInfo = objDevInfo.GetDevKeysInPlayer();

                    DeviceInfosModule.UpdateIfUniqueKeyChanged(sDevUniqueKey, ref objDevInfo);

                    // The saved MP4 and image paths returned by StopRecord are not used here.
                    DeviceRecordManager.StopRecord(ref objDevKeyInfo, RecordType.ManualRecord, true, out string sMP4SavePath, out string sImgFileSavePath);
                }
                else if (_dicNVRInfoWnd != null && _dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    // An NVR window stops its own work instead, with both flags false; a key found
                    // in neither dictionary is ignored.
                    _dicNVRInfoWnd[sDevUniqueKey].StopAllWorks(false, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }
        /// <summary>
        /// 启动设备数据与界面守护线程（确保数据正确及定时自动刷新界面数据）
        /// </summary>
        public static int StartDeviceDataAndUIGuardianTask(string sDevUniqueKey)
        {
            try
            {
                if (sDevUniqueKey == null)
                {
                    return -1;
                }
                // Only IPC windows have a guardian task; an NVR key or an unknown key is ignored
                // and 0 is returned.
                if (_dicIPCInfoWnd != null && _dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicIPCInfoWnd[sDevUniqueKey].StartDeviceDataAndUIGuardianTask(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }
        /// <summary>
        /// 设备重连成功后，刷新播放子画面UI
        /// </summary>
        public static int HandleRefreshPlayerUI(string sDevUniqueKey)
        {
            try
            {
                if (sDevUniqueKey == null)
                {
                    return -1;
                }
                if (_dicIPCInfoWnd != null && _dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicIPCInfoWnd[sDevUniqueKey].RefreshPlayerUpgradingUI(false);
                }
                else if (_dicNVRInfoWnd != null && _dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicNVRInfoWnd[sDevUniqueKey].RefreshPlayerUpgradingUI();
                }
                else
                {
                    // Unlike SetDeviceLogoutUI, a key found in neither dictionary returns -1 here.
                    return -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }
        /// <summary>
        /// 设备信息相关变动，刷新设备UI显示
        /// </summary>
        public static int HandleRefreshDeviceInfos(string sDevUniqueKey)
        {
            try
            {
                if (sDevUniqueKey == null)
                {
                    return -1;
                }
                if (_dicIPCInfoWnd != null && _dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicIPCInfoWnd[sDevUniqueKey].RefreshIPCNameByInfos();
                }
                else if (_dicNVRInfoWnd != null && _dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicNVRInfoWnd[sDevUniqueKey].RefreshNameByInfos();
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }
        /// <summary>
        /// 刷新一个视频设备的一个通道UI
        /// </summary>
        public static int RefreshDevChanUI(in DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                // The IPC-or-NVR decision rests on whether the key names an NVR window, for
                // example a registered NVR with _nDevChannel 3 gets only channel 3 refreshed
                // through RefreshNVRChanDevUI.
                NVRDeviceInfoWnd objPhysicalNVR = LiveDevListModule.GetNVRDeviceInfoWnd(objDevKeysInPlayer._sDevUniqueKey);
                //非NVR的,则刷新整个服务器的所有关联UI
                if (objPhysicalNVR == null)
                {
                    LiveDevListModule.HandleRefreshDevChanUI(objDevKeysInPlayer._sDevUniqueKey);
                    // The -1 that HandleRefreshDevChanUI returns for an unknown key is not passed
                    // on; this path always returns 0.
                    return 0;
                }
                objPhysicalNVR.RefreshNVRChanDevUI(objDevKeysInPlayer._sDevUniqueKey, objDevKeysInPlayer._nDevChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }
        /// <param name="funThreadCallBack1">--返回结束任务的回调函数</param>
        public static bool PushDevCommonCmdTask(int nWorkType, TaskDispatcher.ThreadCallBackFun1 funThreadCallBack1)
        {
            try
            {
                // The debug marker is written before any check, so it appears even when no task is
                // pushed.
                VMSSdkHelper.HandleAttachNewDebugInfo("*************  " + TestDebugLogCallAtStep.UICallBegin.ToString() + "  *************");
                //当前有效的设备
                string sDevUniqueKey = MainWindowModule._sDevUniqueKey;
                bool bCanProceed = MainWindowModule._IsOperatingDevCanProceed;
                return PushDevCommonCmdTask(sDevUniqueKey, bCanProceed, nWorkType, funThreadCallBack1);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// The result is true only when the task was handed to an IPC or NVR window. A null or
        /// empty key, an unregistered key or a false proceed flag all give false.
        /// </summary>
        public static bool PushDevCommonCmdTask(string sDevUniqueKey, bool bIsDevInfoCanProceed, int nWorkType, TaskDispatcher.ThreadCallBackFun1 funThreadCallBack1)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return false;
                }
                if (_dicIPCInfoWnd != null && _dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    //当前设备与回调时的不符合,则直接取消本次任务
                    if (!bIsDevInfoCanProceed)
                    {
                        // When the flag is false, the window's pending command task is reset
                        // rather than left waiting for a push that will not come.
                        _dicIPCInfoWnd[sDevUniqueKey].ResetDevCommonCmdTask();
                        return false;
                    }
                    _dicIPCInfoWnd[sDevUniqueKey].PushDevCommonCmdTask(nWorkType, funThreadCallBack1);
                }
                else if (_dicNVRInfoWnd != null && _dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    //当前设备与回调时的不符合,则直接取消本次任务
                    if (!bIsDevInfoCanProceed)
                    {
                        _dicNVRInfoWnd[sDevUniqueKey].ResetDevCommonCmdTask();
                        return false;
                    }
                    _dicNVRInfoWnd[sDevUniqueKey].PushDevCommonCmdTask(nWorkType, funThreadCallBack1);
                }
                else
                {
                    return false;
                }
                // The closing debug marker is written only on the successful path, so a missing
                // marker in the log means the push did not happen.
                VMSSdkHelper.HandleAttachNewDebugInfo("-------------  " + TestDebugLogCallAtStep.SetDevCommandInFinal.ToString() + "  -------------");
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// 刷新一个视频设备
        /// </summary>
        public static int HandleRefreshDevChanUI(string sDevUniqueKey)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return -1;
                }
                //刷新IPC,因为NVR会自动反向查到,故不用单独处理
                if (_dicIPCInfoWnd == null || !_dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    // A key that exists only as an NVR gives -1 here.
                    return -1;
                }
                _dicIPCInfoWnd[sDevUniqueKey].HandleRefreshDeviceUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }

        /// <summary>
        /// Tells every registered IPC and NVR window that privileges changed. Null entries are
        /// skipped.
        /// </summary>
        public static void RefreshPrivilegeChgDevUI()
        {
            try
            {
                if(_dicIPCInfoWnd != null && _dicIPCInfoWnd.Count > 0)
                {
                    // Enumerating a ConcurrentDictionary does not throw if another thread changes
                    // it, but entries added or removed during the loop may or may not be visited.
                    foreach(KeyValuePair<string,DeviceInfoWnd> kvp in _dicIPCInfoWnd)
                    {
                        // Each window has its own try, so one window that throws does not stop the
                        // rest from being refreshed.
                        try
                        {
                            if(kvp.Value == null)
                            {
                                continue;
                            }
                            kvp.Value.RefreshPrivilegeChgUI();
                        }
                        catch(Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                }

                if (_dicNVRInfoWnd != null && _dicNVRInfoWnd.Count > 0)
                {
                    foreach (KeyValuePair<string, NVRDeviceInfoWnd> kvp in _dicNVRInfoWnd)
                    {
                        try
                        {
                            if (kvp.Value == null)
                            {
                                continue;
                            }
                            kvp.Value.RefreshPrivilegeChgUI();
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// 判断设备是否已加入实时视频列表
        /// </summary>
        public static bool IsDevInList(string sDevUniqueKey)
        {
            bool bRet = false;
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return bRet;
                }
                // With neither dictionary created yet, no device can be listed, so the method
                // returns false.
                if (_dicIPCInfoWnd == null && _dicNVRInfoWnd == null)
                {
                    return bRet;
                }
                // TryGetValue reads the key and its value in one step. A key that maps to a null
                // window counts as not listed.
                bool bInIPCList = _dicIPCInfoWnd != null && _dicIPCInfoWnd.TryGetValue(sDevUniqueKey, out DeviceInfoWnd objIPCInfoWnd) && objIPCInfoWnd != null;
                bool bInNVRList = _dicNVRInfoWnd != null && _dicNVRInfoWnd.TryGetValue(sDevUniqueKey, out NVRDeviceInfoWnd objNVRInfoWnd) && objNVRInfoWnd != null;
                if (!bInIPCList && !bInNVRList)
                {
                    return bRet;
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// 添加一个设备到实时IPC-视频设备列表
        /// </summary>
        public static bool AddOneDevToLiveIPCList(string sDevUniqueKey, ref DeviceInfoWnd objTmpIPCInfoWnd)
        {
            bool bRet = false;
            try
            {
                // The dictionary is created on the first add, and every lookup before that finds
                // nothing.
                if (_dicIPCInfoWnd == null)
                {
                    _dicIPCInfoWnd = new ConcurrentDictionary<string, DeviceInfoWnd>();
                }
                if (_dicIPCInfoWnd == null)
                {
                    return bRet;
                }
                // An existing key is overwritten, so the last window added under a key wins. A
                // null key makes ContainsKey throw ArgumentNullException, which is caught, and
                // false is returned.
                if (!_dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicIPCInfoWnd.TryAdd(sDevUniqueKey, objTmpIPCInfoWnd);
                }
                else
                {
                    _dicIPCInfoWnd[sDevUniqueKey] = objTmpIPCInfoWnd;
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// 添加一个其他窗体到实时视频列表
        /// </summary>
        public static bool AddOneOtherWndToLiveList(string sDevUniqueKey, UIElement objOtherAddedWnd)
        {
            // These UI elements are only added, found and moved to a new key by this class;
            // DeleteDevInLiveModule does not touch them.
            bool bRet = false;
            try
            {
                if (_dicOtherAddedWnd == null)
                {
                    _dicOtherAddedWnd = new ConcurrentDictionary<string, UIElement>();
                }
                if (_dicOtherAddedWnd == null)
                {
                    return bRet;
                }
                // As with the device lists, re-adding a key replaces the element already stored
                // under it.
                if (!_dicOtherAddedWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicOtherAddedWnd.TryAdd(sDevUniqueKey, objOtherAddedWnd);
                }
                else
                {
                    _dicOtherAddedWnd[sDevUniqueKey] = objOtherAddedWnd;
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// 添加一个设备到实时NVR-视频设备列表
        /// </summary>
        public static bool AddOneDevToLiveNVRList(string sDevUniqueKey, ref NVRDeviceInfoWnd objNVRInfoWnd)
        {
            bool bRet = false;
            try
            {
                // Created lazily in the same way as the IPC dictionary, and an existing key is
                // likewise overwritten.
                if (_dicNVRInfoWnd == null)
                {
                    _dicNVRInfoWnd = new ConcurrentDictionary<string, NVRDeviceInfoWnd>();
                }
                if (_dicNVRInfoWnd == null)
                {
                    return bRet;
                }
                if (!_dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicNVRInfoWnd.TryAdd(sDevUniqueKey, objNVRInfoWnd);
                }
                else
                {
                    _dicNVRInfoWnd[sDevUniqueKey] = objNVRInfoWnd;
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// Unlike FindOneDevFromLiveNVRList, this lookup does not check for a changed unique key.
        /// It returns null for a null key, a missing dictionary or an unknown key.
        /// </summary>
        public static NVRDeviceInfoWnd GetNVRDeviceInfoWnd(string sDevUniqueKey)
        {
            NVRDeviceInfoWnd objTmpNVRInfoWnd = null;
            try
            {
                if(null == sDevUniqueKey || null == _dicNVRInfoWnd || !_dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    return null;
                }
                objTmpNVRInfoWnd = _dicNVRInfoWnd[sDevUniqueKey];
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objTmpNVRInfoWnd;
        }

        /// <summary>
        /// 移除一个设备在实时视频列表
        /// </summary>
        public static int DeleteDevInLiveModule(bool bIsSetAboutToDeleteFlagOnly, string sDevUniqueKey)
        {
            try
            {
                if (sDevUniqueKey == null)
                {
                    return -1;
                }
                NVRDeviceInfoWnd objTmpNVRInfoWnd = null;
                bool bIsPhysicalDeletion = false;
                // The flag is inverted. With the flag-only mode the window stays registered and is
                // only marked; otherwise it is removed and its work is stopped.
                if (!bIsSetAboutToDeleteFlagOnly)
                {
                    bIsPhysicalDeletion = true;
                }
                DeviceInfoWnd objTmpIPCInfoWnd;
                // DelOneDevFromLiveIPCList returns true with a null window even when the key is
                // absent. The null check is what lets an NVR-only key reach the else-if branch,
                // for example where the IPC call gives true and null, so the NVR list is tried
                // next.
                if (DelOneDevFromLiveIPCList(bIsPhysicalDeletion, sDevUniqueKey, out objTmpIPCInfoWnd) && objTmpIPCInfoWnd != null)
                {
                    if (bIsSetAboutToDeleteFlagOnly)
                    {
                        objTmpIPCInfoWnd.SetAboutToDeleteFlag();
                    }
                    else
                    {
                        objTmpIPCInfoWnd?.StopAllWorks();
                    }
                }
                else if (DelOneDevFromLiveNVRList(bIsPhysicalDeletion, sDevUniqueKey, out objTmpNVRInfoWnd) && objTmpNVRInfoWnd != null)
                {
                    // The NVR window receives both the deletion flag and the flag-only mode, and
                    // handles marking itself.
                    objTmpNVRInfoWnd.StopAllWorks(true, bIsSetAboutToDeleteFlagOnly);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }

        /// <summary>
        /// 当设备发生了更改后,需要同步更改UI模块字典里的更改
        /// </summary>
        private static void UpdateIfUniqueKeyChanged(string sDevUniqueKey)
        {
            // Entries are moved only when DeviceInfosModule reports a new key for this device;
            // otherwise nothing changes.
            try
            {
                if (!DeviceInfosModule.FindIfDevChgToNewUniqueKey(sDevUniqueKey, out string sNewUniqueKey))
                {
                    return;
                }
                if (_dicIPCInfoWnd != null && _dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    // The move is done as a remove followed by an add, and TryAdd does not
                    // overwrite, so an entry already stored under the new key is kept in place.
                    _dicIPCInfoWnd.TryRemove(sDevUniqueKey, out DeviceInfoWnd objTmpIPCInfoWnd);
                    _dicIPCInfoWnd.TryAdd(sNewUniqueKey, objTmpIPCInfoWnd);
                }
                if (_dicNVRInfoWnd != null && _dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicNVRInfoWnd.TryRemove(sDevUniqueKey, out NVRDeviceInfoWnd objTmpNVRInfoWnd);
                    _dicNVRInfoWnd.TryAdd(sNewUniqueKey, objTmpNVRInfoWnd);
                }
                if (_dicOtherAddedWnd != null && _dicOtherAddedWnd.ContainsKey(sDevUniqueKey))
                {
                    _dicOtherAddedWnd.TryRemove(sDevUniqueKey, out UIElement objOtherAddedWnd);
                    _dicOtherAddedWnd.TryAdd(sNewUniqueKey, objOtherAddedWnd);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// 查找一个设备实时IPC-视频设备中信息
        /// </summary>
        public static bool FindOneDevFromLiveIPCList(string sDevUniqueKey, out DeviceInfoWnd objTmpIPCInfoWnd)
        {
            // The result is true whenever the dictionary exists, even if the key is not found, so
            // callers must test the out window for null.
            bool bRet = false;
            objTmpIPCInfoWnd = null;
            try
            {
                if (_dicIPCInfoWnd == null)
                {
                    return bRet;
                }
                // If the key was just moved, the entry now sits under the new key, so the lookup
                // that follows with the passed key finds nothing and the out value stays null.
                UpdateIfUniqueKeyChanged(sDevUniqueKey);
                if (_dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    objTmpIPCInfoWnd = _dicIPCInfoWnd[sDevUniqueKey];
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// 查找一个其他窗体到实时视频列表
        /// </summary>
        public static bool FindOneOtherWndFromLiveList(string sDevUniqueKey, out UIElement objOtherAddedWnd)
        {
            bool bRet = false;
            objOtherAddedWnd = null;
            try
            {
                if (_dicOtherAddedWnd == null)
                {
                    return bRet;
                }
                // The same rekeying step runs first, across all three dictionaries and not only
                // this one.
                UpdateIfUniqueKeyChanged(sDevUniqueKey);
                if (_dicOtherAddedWnd.ContainsKey(sDevUniqueKey))
                {
                    objOtherAddedWnd = _dicOtherAddedWnd[sDevUniqueKey];
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// 查找一个设备实时NVR-视频设备中信息
        /// </summary>
        public static bool FindOneDevFromLiveNVRList(string sDevUniqueKey, out NVRDeviceInfoWnd objTmpIPCInfoWnd)
        {
            bool bRet = false;
            objTmpIPCInfoWnd = null;
            try
            {
                if (_dicNVRInfoWnd == null)
                {
                    return bRet;
                }
                // As in the IPC find, the result is true whenever the dictionary exists, and a
                // null out value means the key was not found.
                UpdateIfUniqueKeyChanged(sDevUniqueKey);
                if (_dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    objTmpIPCInfoWnd = _dicNVRInfoWnd[sDevUniqueKey];
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// 删除一个设备实时IPC-视频设备中信息
        /// </summary>
        public static bool DelOneDevFromLiveIPCList(bool bIsPhysicalDeletion, string sDevUniqueKey, out DeviceInfoWnd objTmpIPCInfoWnd)
        {
            bool bRet = false;
            objTmpIPCInfoWnd = null;
            try
            {
                if (_dicIPCInfoWnd == null)
                {
                    return bRet;
                }
                // A null key makes ContainsKey throw, the exception is caught, and false is
                // returned with a null window.
                if (_dicIPCInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    // Physical deletion removes the entry and returns it. Otherwise the entry is
                    // only read, so a flag-only delete leaves it registered.
                    if (bIsPhysicalDeletion)
                    {
                        _dicIPCInfoWnd.TryRemove(sDevUniqueKey, out objTmpIPCInfoWnd);
                    }
                    else
                    {
                        objTmpIPCInfoWnd = _dicIPCInfoWnd[sDevUniqueKey];
                    }
                }
                // The result is true even when the key is absent; the out window stays null in
                // that case.
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>
        /// 删除一个设备实时NVR-视频设备中信息
        /// </summary>
        public static bool DelOneDevFromLiveNVRList(bool bIsPhysicalDeletion, string sDevUniqueKey, out NVRDeviceInfoWnd objTmpIPCInfoWnd)
        {
            bool bRet = false;
            objTmpIPCInfoWnd = null;
            try
            {
                if (_dicNVRInfoWnd == null)
                {
                    return bRet;
                }
                if (_dicNVRInfoWnd.ContainsKey(sDevUniqueKey))
                {
                    // This follows the IPC version: the window is removed only for physical
                    // deletion, and otherwise it is only read.
                    if (bIsPhysicalDeletion)
                    {
                        _dicNVRInfoWnd.TryRemove(sDevUniqueKey, out objTmpIPCInfoWnd);
                    }
                    else
                    {
                        objTmpIPCInfoWnd = _dicNVRInfoWnd[sDevUniqueKey];
                    }
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
    }
}

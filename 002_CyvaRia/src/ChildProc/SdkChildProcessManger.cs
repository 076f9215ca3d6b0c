/*
 * Tracks which SDK child process hosts each device, and starts or retires those processes on
 * demand. The public ensure and delete entry points take the static _objProcessMutex. They then
 * work on two lazily created static maps. _dicChildProcessMap groups process entries by VMSDevType
 * and child index, and each entry holds its Process and the set of device keys it serves.
 * _dicDevKeyToProcessIndex maps each device key to its child index, with -1 meaning none. Ensuring
 * a device looks first for a process already holding it, then for one with spare capacity, and
 * only then asks ChildProcessManager to launch and register a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;


using CynoNia.SDK;


using System.Collections.Concurrent;
using CyvaRia.Protocol.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.Model.Log;

namespace CyvaRia.ChildProc
{
    /// <summary>
    /// 描述 : 区分不同的厂家, 所开辟的不同组进程，用于承载所加入的设备
    /// </summary>
    public class ProcessInfosInDevType
    {
        /// <summary>
        /// 每个厂家，都通过恒定的进程实力，用map存储
        /// key 为子进程的索引
        ///  
        /// value type 为 OneProcessBindedInfos， 这个是内部存储每个这个客户端的句柄、该句柄下聚集的所有实力id， 使用key作为存储
        /// </summary>
        public ConcurrentDictionary<int, OneProcessBindedInfos> _dicOneProcessBindedInfos = new ConcurrentDictionary<int, OneProcessBindedInfos>();
    }
    /// <summary>
    /// 描述 : 单个的对外的SDK client进程，其内部会管理多个live实例
    /// </summary>
    public class OneProcessBindedInfos
    {
        /// <summary>
        /// 描述：此处存储的是SDK客户端的进程对象
        /// </summary>
        public System.Diagnostics.Process _objProcess = null;
        /// <summary>
        /// 描述：此处的key是每个dev的唯一识别id，value仅作占位
        /// </summary>
        public ConcurrentDictionary<string, bool> _dicDevKeysInOneProcess = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Binds this entry to the given process and records the device key in its set, recreating
        /// the set if it was nulled. A key that is already present is left as is, so repeated calls
        /// for one device add it only once.
        /// </summary>
        public void CallAtInitProcInfo(ref System.Diagnostics.Process objProcess, ref string sDevUniqueKey)
        {
            try
            {
                _objProcess = objProcess;
                if(_dicDevKeysInOneProcess==null)
                {
                    _dicDevKeysInOneProcess = new ConcurrentDictionary<string, bool>();
                }
                if (!_dicDevKeysInOneProcess.ContainsKey(sDevUniqueKey))
                {
                    _dicDevKeysInOneProcess.TryAdd(sDevUniqueKey, true);
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

    }

    /// <summary>
    /// 描述：用于存储SDK（主要是由于控件无法抵触，需要以子进程承载而存在）
    /// </summary>
    public class SdkChildProcessManager
    {
        /// <summary>
        /// 描述 : 获取子进程的唯一exe执行名称
        /// </summary>
        /// <returns></returns>
        public static string GetChildStartupID()
        {

            // Fixed executable name handed to ChildProcessManager.CreateProcessInChildManager
            // whenever EnsureChildProcessInMutex launches a new SDK client.
            return "VMSClient.exe";

        }
        /// <summary>
        /// 描述 : 用于检查，如果之前已经启动了正确的子进程，并有权利开启子进程，则对其状态进行检查
        ///         这里一般用在 两条情况下 
        ///             1、创建一个实例时，此时需要检查子进程是否可用； 如果不可用，则kill，并重新创建；
        ///             2、在摄像机监看音视频时，可以使用一个定时器定期检查时间
        /// </summary>
        public static bool IntervalEnsureChildProcess(SDKDefinedDevType nDevFactory, VMSDevType nDevType, bool bIsStopChildProcessCMD, string sDevUniqueKey)
        {
            // Stays false when the lock is not obtained or an exception is caught; otherwise it
            // carries EnsureChildProcessInMutex's result, so a lock timeout and a failed launch
            // look the same to callers.
            bool bRet = false;
            try
            {
                // All ensure and delete work on the maps happens under this one static mutex; it
                // is unnamed, so it only serializes threads within this process.
                using (MutexHelper objMutex = new MutexHelper(ref _objProcessMutex))
                {
                    // If WaitOne(1000) fails, the method returns false without reading or changing
                    // either map.
                    if (!objMutex.WaitOne(1000))
                    {
                        return bRet;
                    }
                    bRet = EnsureChildProcessInMutex(nDevFactory, nDevType, bIsStopChildProcessCMD, sDevUniqueKey);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }


        private static readonly DateTime _objPipeNameAddTime = DateTime.Now;

       
        /// <summary>
        /// Unbinds one device from its child process under the same mutex; nDevFactory is passed
        /// along, but the delete path only uses nDevType and the key.
        /// </summary>
        public static bool DeleteDeviceFromChildProcess(SDKDefinedDevType nDevFactory, VMSDevType nDevType, string sDevUniqueKey)
        {
            bool bRet = false;
            try
            {

                using (MutexHelper objMutex = new MutexHelper(ref _objProcessMutex))
                {
                    if (!objMutex.WaitOne(1000))
                    {
                        return bRet;
                    }

                    DeleteChildProcessInMutex(nDevFactory, nDevType, sDevUniqueKey);



                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// Unbind path for a single device: the process entry stays in the map, and only this
        /// device's key and index are cleared.
        /// </summary>
        private static void DeleteChildProcessInMutex(SDKDefinedDevType nDevFactory, VMSDevType nDevType, string sDevUniqueKey)
        {
            try
            {

                
                Process objSDKClientProcess = null;
                bool bCheckRet = CheckDevSharesProcInMutex(nDevType, sDevUniqueKey, out objSDKClientProcess);//检验其是否已经启动了合格的子进程了
                if (bCheckRet)//存在可用的进程
                {
                    if (objSDKClientProcess != null)
                    {
                        // Resets the device's index before the map update.
                        UpdateProcessIndexToMap(ref sDevUniqueKey, -1);
                        // With -1 as the new index, UpdateChildProcessToMapInMutex finds the entry
                        // whose Process has the same id, removes this device key from it and adds
                        // no new entry; its finally block then writes the old matched index back
                        // for the device.
                        UpdateChildProcessToMapInMutex(-1, nDevType, sDevUniqueKey, ref objSDKClientProcess);
                        // This second reset is what leaves the device at -1; without it the device
                        // would still map to the old index, e.g. 2.
                        UpdateProcessIndexToMap(ref sDevUniqueKey, -1);
                    }
                }

            }catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

        }



        /// <summary>
        /// Must run with _objProcessMutex held. Returns true when a running process already serves
        /// the device, when a stop request found and removed one, or when a new process was
        /// launched and registered; a stop request with nothing bound returns false.
        /// </summary>
        private static bool EnsureChildProcessInMutex(SDKDefinedDevType nDevFactory, VMSDevType nDevType, bool bIsStopChildProcessCMD, string sDevUniqueKey)
        {
            bool bRet = false;
            try
            {

                Process objSDKClientProcess = null;
                // Besides finding a process already holding the device, this call can attach the
                // device to a process with spare capacity, so the found process may be one the
                // device just joined.
                bool bCheckRet = CheckDevSharesProcInMutex(nDevType, sDevUniqueKey, out objSDKClientProcess);//检验其是否已经启动了合格的子进程了
                if (bCheckRet)//存在可用的进程
                {
                    if (objSDKClientProcess != null)
                    {
                        int nChildPid = objSDKClientProcess.Id;
                        if (nChildPid > 0)
                        {
                            // Passed by ref to CheckIfChildProcIsRunning along with the process;
                            // its value afterwards is not read here.
                            Boolean bIsChildMemUplimited = true;
                            bRet = ChildProcessManager.CheckIfChildProcIsRunning(true, ref bIsChildMemUplimited, ref objSDKClientProcess);
                            // A healthy process is reused only when no stop was requested; a stop
                            // request goes on to removal even when the check passed.
                            if(bRet && !bIsStopChildProcessCMD)
                            {
                                return bRet;
                            }
                        }
                        //说明已经存在可用子进程， 但由于不符合要求或需要关闭，需要清除字典表
                        DeleteChildProcessInMutex(nDevType, sDevUniqueKey, nChildPid);
                        // The whole process entry has just been dropped, and every device mapped
                        // to its index was reset to -1. On a stop request that is the result;
                        // otherwise control goes on to launch a replacement.
                        if(bIsStopChildProcessCMD)
                        {
                            return true;
                        }
                    }
                }

                // No bound process was found, or its Process was null, so a stop request has
                // nothing to do and returns false.
                if (bIsStopChildProcessCMD)
                {
                    return bRet;
                }

                //准备开启子进程
                ChildProcessParams objCreateParams = new ChildProcessParams();
                objCreateParams.nSdkDevFactory = nDevFactory;
                objCreateParams.nPbWndIndex = 0;
                objCreateParams.nChildProcType = PrivChildProcType.SDKProc;

                int nStartedIndex = -1;
                // On success, ChildProcessManager reports the new child index and Process, and
                // both feed the registration below.
                bRet = ChildProcessManager.CreateProcessInChildManager(objCreateParams, sDevUniqueKey, GetChildStartupID(), out nStartedIndex, out objSDKClientProcess);
                if (!bRet)
                {
                    return bRet;
                }
                // An index of -1 leaves the new process unregistered, while the method still
                // returns the true it got from creation.
                if (nStartedIndex == -1)
                {
                    return bRet;
                }

                // Records the new process under its index for this device type and sets the
                // device's index to it.
                UpdateChildProcessToMapInMutex(nStartedIndex, nDevType, sDevUniqueKey, ref objSDKClientProcess);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// Unnamed static Mutex shared by IntervalEnsureChildProcess and
        /// DeleteDeviceFromChildProcess.
        /// </summary>
        static Mutex _objProcessMutex = new Mutex();

        /// <summary>
        /// 描述 : 如果已经启动过一次相应的子进程了，那么在重新加入子进程前
        ///         先判断是否存在之前的有效子进程，如果存在，则向之前的子进程绑定相应的设备
        /// 关于map的解释，当前有Map A,Map B,model1 ~ 8， map A存储每次启动的进程，该数量始终为1
        ///                                           Map B[1,true]~Map B[8, true]当有设备连接到该启动进程后，将设备的位置设置为了true
        /// </summary>
        private static ConcurrentDictionary<VMSDevType, ProcessInfosInDevType> _dicChildProcessMap = null;
        


        /// <summary>
        /// 描述 : _dicDevKeyToProcessIndex 关于该map用于解决同一个进程，不同通道开启完全不同步的问题，
        ///               同的dvt的（比如同为黑眼睛的）设备集中开启
        ///                   若不是去检测以下原因：若不是上述原因，则原理和性能有问题；若是检测的原因，则每次对数据库进行纯查询操作并不明智。
        ///                   设计了一个专门判定设备到底是在哪个子进程的map的_dicDevKeyToProcessIndex
        ///                   其中，key的值为每个设备的总体唯一识别值
        ///                   而value的值为该设备，在_dicChildProcessMap中所处子进程的key值
        ///                   什么时候从该map中添加设备呢？ 
        ///                                  启动时： 先从map中模糊查找是否已经存在设备开启的子进程有剩余通道，如果有，则添加，
        ///                                             如果没有，则开启子进程，并将设备添加在新开的子进程中
        ///                                  关闭时： （但对于一样通道的设备、子进程通道数量不足时，需要向上查找其他成员、若组长查询不到，那么则主动将子进程关闭）
        ///                                           关闭设备接口调用时删除即可
        /// </summary>
        private static ConcurrentDictionary<string, int> _dicDevKeyToProcessIndex = null;

        /// <summary>
        /// 描述 : 本方法：确保初始化map
        /// </summary>
        /// <returns></returns>
        private static bool EnsureSDKProcessMaps()
        {
            bool bRet = false;
            try
            {

                // Both maps start null and are created here on first use; the helpers either call
                // this first or test for null themselves.
                if(_dicChildProcessMap==null)
                {
                    _dicChildProcessMap = new ConcurrentDictionary<VMSDevType, ProcessInfosInDevType>();
                }

                if (_dicDevKeyToProcessIndex == null)
                {
                    _dicDevKeyToProcessIndex = new ConcurrentDictionary<string, int>();
                }
                if(_dicChildProcessMap==null || _dicDevKeyToProcessIndex==null)
                {
                    //内存不足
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
        /// 描述 : 本方法利用了 _dicChildProcessMap，根据同厂家的设备，是否能开辟出可共存的子进程，进行判定
        /// </summary>
        /// <param name="nDevType"></param>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="objSDKClientProcess"></param>
        /// <returns></returns>
        private static bool CheckDevSharesProcInMutex(VMSDevType nDevType, string sDevUniqueKey, out Process objSDKClientProcess)
        {

            // Returns true when a process of this device type already lists the device or has room
            // to take it. objSDKClientProcess is that entry's Process, and nChildSequence is its
            // index, which the finally block stores for the device.
            bool bFindProcess = false;
            int nChildSequence = -1;
            objSDKClientProcess = null;
            try
            {

                if(!EnsureSDKProcessMaps())
                {
                    return bFindProcess;
                }


                //第一步：确认对应对应厂家的视频设备，内存是否存在可用映射表
                if (!_dicChildProcessMap.ContainsKey(nDevType))
                {
                    // No group exists yet for this device type: the finally block records -1 for
                    // the device, and the caller has to launch a process.
                    return bFindProcess;
                }

                //第二步：如果存在对应之前子进程的设备，并对该设备进行了
                foreach (KeyValuePair<int, OneProcessBindedInfos> oneChildProc in _dicChildProcessMap[nDevType]._dicOneProcessBindedInfos)
                {
                    if (oneChildProc.Value != null)
                    {
                        // A null key set is replaced with an empty one, which also keeps the
                        // capacity checks in the second pass from dereferencing null.
                        if (oneChildProc.Value._dicDevKeysInOneProcess == null)
                        {
                            oneChildProc.Value._dicDevKeysInOneProcess = new ConcurrentDictionary<string, bool>();

                        }
                        if (oneChildProc.Value._dicDevKeysInOneProcess.Count > 0)
                        {
                            //只有说当子进程中的容纳设备数量大于0时，才可能会为真

                            if (oneChildProc.Value._dicDevKeysInOneProcess.ContainsKey(sDevUniqueKey))
                            {
                                bFindProcess = true;
                                nChildSequence = oneChildProc.Key;
                                objSDKClientProcess = oneChildProc.Value._objProcess;
                                break;
                            }
                        }

                    }

                }




                //如果之前已处于子进程已经开启状态了，那么消停的退出
                if (bFindProcess)
                {
                    return bFindProcess;
                }





                //在已有的子进程中查找尚有空余通道的进程

                foreach (KeyValuePair<int, OneProcessBindedInfos> oneChildProc in _dicChildProcessMap[nDevType]._dicOneProcessBindedInfos)
                {
                    // Capacity rule: an M_VMS_DEV_IMOU process takes up to 3 devices, and any
                    // other type only one, so for other types only an entry with an empty set is
                    // reused. For example, an IMOU entry holding 2 keys accepts a third and is
                    // skipped afterwards, while a non-IMOU entry holding 1 key is always skipped.
                    // The first entry the enumeration yields with room gets the device.
                    if (oneChildProc.Value != null)
                    {

                        //针对同一个进程，假若dev的类型属于集中式子进程，则分配3个channel
                        //反之，若不属于，那么则一个进城，只一个通道
                        if(nDevType == VMSDevType.M_VMS_DEV_IMOU)
                        {
                            if (oneChildProc.Value._dicDevKeysInOneProcess.Count >= 3)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (oneChildProc.Value._dicDevKeysInOneProcess.Count >= 1)
                            {
                                continue;
                            }
                        }

                        // The device is added to the entry's set here, so later lookups for this
                        // key match in the first pass.
                        oneChildProc.Value._dicDevKeysInOneProcess.TryAdd(sDevUniqueKey, true);
                        bFindProcess = true;

                        nChildSequence = oneChildProc.Key;
                        objSDKClientProcess = oneChildProc.Value._objProcess;

                        LogHelper.WriteLog(0, new object[] { "Attach to Child: ", (int)nDevType, sDevUniqueKey, nChildSequence});

                        break;

                    }
                }


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // Runs on every path, including the early returns, so after each lookup the
                    // device's index is the found index or -1, unless the map itself is null.
                    UpdateProcessIndexToMap(ref sDevUniqueKey, nChildSequence);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }

            return bFindProcess;

        }
        /// <summary>
        /// Registers or unbinds the device for objChildProcess. A real index adds an entry at that
        /// index, creating the device-type group if needed; -1 only removes the device from the
        /// entry whose Process has the same id. nOldChildSequence tracks which index the finally
        /// block writes for the device.
        /// </summary>
        private static void UpdateChildProcessToMapInMutex(int nNewChildSequence, VMSDevType nDevType, string sDevUniqueKey, ref Process objChildProcess)
        {
            int nOldChildSequence = -1;
            try
            {

                if (!EnsureSDKProcessMaps())
                {
                    return;
                }

                // This is the first process for this device type, so a group is created holding
                // one entry at the new index with the device in its set.
                if (!_dicChildProcessMap.ContainsKey(nDevType) && nNewChildSequence != -1)
                {

                    //如果没有找到该父进程， 那么把该父进程添加进去
                    //（有可能之前存在该父进程，不过退出了，那么内存中存储的map数据就会被初始化）
                    OneProcessBindedInfos objOneProcessVideo = new OneProcessBindedInfos();
                    objOneProcessVideo.CallAtInitProcInfo(ref objChildProcess, ref sDevUniqueKey);

                    ProcessInfosInDevType objProcInsInfos = new ProcessInfosInDevType();

                    objProcInsInfos._dicOneProcessBindedInfos.TryAdd(nNewChildSequence, objOneProcessVideo);
                    nOldChildSequence = nNewChildSequence;
                    _dicChildProcessMap.TryAdd(nDevType, objProcInsInfos);
                }
                else
                {
                    ConcurrentDictionary<int, OneProcessBindedInfos> cnChildList = _dicChildProcessMap[nDevType]._dicOneProcessBindedInfos;
                    //如果这是一个刷新判断，而且之前判断过有效，那么则已经真实的存在该进程，由于新旧索引的不一致，故需要删除残留的索引

                    bool bIsFind = false;
                    foreach (KeyValuePair<int, OneProcessBindedInfos> oneChild in cnChildList)
                    {
                        try
                        {
                            if (oneChild.Value == null)
                            {
                                continue;
                            }

                            // Entries are matched by process id, so the same OS process is found
                            // even when it sits under a different index.
                            if (oneChild.Value._objProcess.Id != objChildProcess.Id)
                            {
                                continue;
                            }
                            nOldChildSequence = oneChild.Key;
                            // Found under another index: the device key is removed from the old
                            // entry, and the entry at the new index is created below. For example,
                            // a process at index 2 registered with 5 ends with the device under
                            // entry 5 and index 5 recorded.
                            if (nOldChildSequence != nNewChildSequence)
                            {
                                bIsFind = false;
                                oneChild.Value._dicDevKeysInOneProcess.TryRemove(sDevUniqueKey, out _);
                            }
                            else
                            {
                                bIsFind = true;
                            }

                            // Stops at the first matching entry, but an entry stored under key -1
                            // does not end the search.
                            if (oneChild.Key != -1)
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }


                    // When the process was not found, or was found under another index, a new
                    // entry is added only for a real index; TryAdd leaves an existing entry at
                    // that index unchanged.
                    if (!bIsFind)
                    {
                        if (nNewChildSequence != -1)
                        {
                            nOldChildSequence = nNewChildSequence;
                            OneProcessBindedInfos objOneProcessVideo = new OneProcessBindedInfos();
                            objOneProcessVideo.CallAtInitProcInfo(ref objChildProcess, ref sDevUniqueKey);

                            cnChildList.TryAdd(nOldChildSequence, objOneProcessVideo);
                        }

                    }

                }
                    
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // Writes the resolved index for the device. It is the new index when the entry
                    // was created or already matched, the old matched index on the -1 unbind path,
                    // or -1 when nothing matched.
                    UpdateProcessIndexToMap(ref sDevUniqueKey, nOldChildSequence);

                    LogHelper.WriteDebugLog(0, LogWriteFilter._nChildInterfaceDebugLog, new object[] { "Update Child: ", (int)nDevType, sDevUniqueKey, nNewChildSequence, objChildProcess.Id });


                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
            
        }
        /// <summary>
        /// Inserts or overwrites the device's child index, where -1 means the device has no
        /// process; does nothing while the map is still null.
        /// </summary>
        private static void UpdateProcessIndexToMap(ref string sDevUniqueKey, int nSDKProcessIndex)
        {
            try
            {

                if (_dicDevKeyToProcessIndex == null)
                {
                    return;
                }


                if (!_dicDevKeyToProcessIndex.ContainsKey(sDevUniqueKey))
                {
                    _dicDevKeyToProcessIndex.TryAdd(sDevUniqueKey, nSDKProcessIndex);


                }
                else
                {

                    if (_dicDevKeyToProcessIndex[sDevUniqueKey] != nSDKProcessIndex)
                    {

                        _dicDevKeyToProcessIndex[sDevUniqueKey] = nSDKProcessIndex;

                    }

                }


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Retires a whole process entry. The device's own index is reset first. Then the entry
        /// whose Process id equals nProcessID is found, every device key mapped to its index is set
        /// to -1, and the entry is removed.
        /// </summary>
        private static void DeleteChildProcessInMutex(VMSDevType nDevType, string sDevUniqueKey, int nProcessID)
        {
            try
            {


                UpdateProcessIndexToMap(ref sDevUniqueKey, -1);

                if (_dicChildProcessMap == null)
                {
                    return;
                }
                int nNewChildSequence = -1;

                if (!_dicChildProcessMap.ContainsKey(nDevType))
                {
                    return;
                }
                ConcurrentDictionary<int, OneProcessBindedInfos> cnChildList = _dicChildProcessMap[nDevType]._dicOneProcessBindedInfos;
                //如果这是一个刷新判断，而且之前判断过有效，那么则已经真实的存在该进程，由于新旧索引的不一致，故需要删除残留的索引

                bool bIsFind = false;
                bool bShouldInnerLoop = true;
                foreach (KeyValuePair<int, OneProcessBindedInfos> oneChild in cnChildList)
                {
                    bShouldInnerLoop = true;
                    nNewChildSequence = -1;

                    try
                    {
                        // Entries without a Process are skipped and kept.
                        if (oneChild.Value == null || oneChild.Value._objProcess==null)
                        {
                            continue;
                        }

                        // A non-matching entry clears bShouldInnerLoop, but its continue already
                        // jumps past the removal check below.
                        if (oneChild.Value._objProcess.Id != nProcessID)
                        {
                            bShouldInnerLoop = false;
                            continue;
                        }



                        nNewChildSequence = oneChild.Key;

                        bIsFind = true;
                        bShouldInnerLoop = false;





                        if (nNewChildSequence != -1)
                        {


                            // Assigning through the indexer while enumerating is allowed on a
                            // ConcurrentDictionary. Only values are overwritten, so these devices
                            // stay in the map with -1.
                            foreach (KeyValuePair<string, int> oneChildDevKey in _dicDevKeyToProcessIndex)
                            {
                                if (oneChildDevKey.Value == nNewChildSequence)
                                {
                                    _dicDevKeyToProcessIndex[oneChildDevKey.Key] = -1;
                                }
                            }
                        }





                        // The break also jumps past the in-loop removal; the matched entry is
                        // removed after the loop.
                        break;


                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                    // Reached only when reading the entry threw inside the try, since the continue
                    // and break paths jump past it, so an entry whose Process id cannot be read is
                    // removed.
                    if(bShouldInnerLoop)
                    {
                        cnChildList.TryRemove(oneChild.Key, out _);
                    }
                }

                if (bIsFind && nNewChildSequence!=-1)
                {
                    // Drops the matched entry, while the device-type group stays in
                    // _dicChildProcessMap even when it becomes empty.
                    cnChildList.TryRemove(nNewChildSequence, out _);
                }

                LogHelper.WriteLog(0, new object[] { "Del Child: ", (int)nDevType, nNewChildSequence, nProcessID });

               

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 描述 : 根据设备唯一uniquekey 匹配进程索引
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <returns></returns>
        public static int GetChildProcessIndex(string sDevUniqueKey)
        {
            //默认异常子进程索引= -1
            int nRetChildSequence = ChildProcessManager._nErrorProcIndex;
            try
            {
                // A map that is not yet created and an unknown device both yield
                // ChildProcessManager._nErrorProcIndex, while an unbound device yields the -1
                // stored for it.
                if (_dicDevKeyToProcessIndex == null)
                {
                    return nRetChildSequence;
                }
                if (!_dicDevKeyToProcessIndex.ContainsKey(sDevUniqueKey))
                {
                    return nRetChildSequence;
                }

                nRetChildSequence = _dicDevKeyToProcessIndex[sDevUniqueKey];
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return nRetChildSequence;
        }


    }
}

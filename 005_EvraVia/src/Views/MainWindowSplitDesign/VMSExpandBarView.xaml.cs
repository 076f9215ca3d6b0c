/*
 * Loads the logged-in account's devices and shows them in the live and playback device lists. It
 * also queues newly added devices for login, cloud upload and display. HandleLoadAccountDevDatas
 * reads the local database and, in cloud login mode, merges it with the account's bound-device
 * list from the cloud. EnsureDevListNPlayLogicInMutex then runs the load steps in a fixed order
 * under a mutex: wait for the live view, match LAN search results, drop stale devices, build the
 * lists, and add local devices that could be bound to the cloud. The single live instance is kept
 * in a static field, so the static entry points reach it, and they return early or a default value
 * when no instance exists. Two background task queues, one for child processes and one for newly
 * added devices, share the concurrent dictionaries below and are stopped when the owning window
 * closes.
 */
using CyvaRia.ChildProc;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper;
using CyvaRia.StreamPlayer;
using CyvaRia.StreamPlayer.PlaybackWndHelper;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Device;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model;
using EvraVia.Model.Database;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.DeviceInfoModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.WebModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using EvraVia.Views.AddDevice;
using EvraVia.Views.CloudMsg;
using EvraVia.Views.DeviceRelatedSet;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.LiveExpandBar;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VMSDatabase.Model.Database;
using CloudDefines = CynoNia.Defines.CloudDefines;
using static EvraVia.Views.AddDevice.AddDevContentView;

namespace EvraVia.Views.MainWindowSplitDesign
{
    /// <summary>
    /// VMSExpandBarView.xaml 的交互逻辑
    /// </summary>
    public partial class VMSExpandBarView : UserControl
    {
        #region Interior Declare
        /// <summary>
        /// Result callback for a queued device addition. EliminateGenNewDevToUITask calls it with
        /// the final success flag instead of AddDevContentView.SetLoginResult, but only when
        /// EnsureDevToPlay supplied one; the returned int is not read here.
        /// </summary>
        public delegate int UploadDevToCloudCBFun(bool bHasUploadSuccess);
        #endregion

        #region Exterior Declare
        /// <summary>
        /// The one instance that every static method in this class forwards to. It is assigned only
        /// after InitializeComponent succeeds, and a later construction replaces it.
        /// </summary>
        private static VMSExpandBarView _objVMSExpandBarView = null;
        #endregion

        #region Variables
        /// <summary>
        /// Set by HandleClosed. The polling loops in WaitLiveLoadBeforeGenDevList and
        /// GenerateDevToUIContainerMembers read it so they stop waiting once the window has closed.
        /// </summary>
        private bool _bIsExit = false;
        /// <summary>
        /// One load of the account's device list and play list at a time.
        /// </summary>
        private Mutex _objWaitDevListNPlayMutex;

        /// <summary>
        /// Earliest time at which HandleCheckIfDevExists may rebuild _dicAllDevsFromLocalOrCloud
        /// again. The default value lies in the past, so the first check always rebuilds.
        /// </summary>
        private DateTime _objRefreshAllDevsListInterval = default;
        /// <summary>
        /// Lazily created workers: one runs GenerateNewAddedDeviceToUISync and the other runs
        /// StartupChildProcessSync. They are passed by ref so StartTask and ExecExternTask can
        /// create or stop the instance held here.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objGenDevToUITask = default, _objStartupChildProcessTask = default;

        /// <summary>
        /// Device keys waiting for GenerateNewAddedDeviceToUISync, kept in request order; each run
        /// of that method dequeues a single key.
        /// </summary>
        private ConcurrentQueue<string> _queueDevKeysGenToPlay = null;
        /// <summary>
        /// Database records whose SDK child process StartupChildProcessSync must ensure. Every
        /// account load fills it, and the child-process task drains it.
        /// </summary>
        private ConcurrentQueue<DevInfoInDb> _queueDeviceInfosToCreateProcess = null;
        /// <summary>
        /// Pending device additions keyed by device key, with the caller's optional callback. A key
        /// that is present blocks a second request for the same device until
        /// EliminateGenNewDevToUITask removes it.
        /// </summary>
        private ConcurrentDictionary<string, UploadDevToCloudCBFun> _dicDevKeysGenToPlay = null;

        /// <summary>
        /// Devices currently shown, keyed by DevMapUniqueKey. UpdateDeviceToViewDic adds or
        /// refreshes entries and RemoveDeviceFromViewDic drops them. ResetDicOfDevsAtLoadDatas
        /// never clears it, so DeleteUnrelatedDev can compare the previous shown set with a fresh
        /// load.
        /// </summary>
        private ConcurrentDictionary<string, DevSimpleOperateInfos> _dicLastShownDevKeyToSimpleInfo = null;
        /// <summary>
        /// Keys of account devices that EnsureDeviceIPInfosForLocalConnection matched to a LAN
        /// search result. AddDbDevToDictionary reads it when it creates a device, as the flag for
        /// whether the device can connect as a local device.
        /// </summary>
        private ConcurrentDictionary<string, bool> _dicCanConnectAsLocalDevice = null;

        /// <summary>
        /// 备注：
        /// 这个字典保存的是从本地数据库和云中同时取回来的设备；云端返回的设备以 LAN 和 WAN 加起来为一个对象;
        /// 只用于第一次加载设备，之后的操作都会从 Database 引入 _dicLastShownDevKeyToSimpleInfo 字典中
        /// </summary>
        private ConcurrentDictionary<string, DevInfoInDb> _dicAccountDevsUseAtLoadOnly = null;

        /// <summary>
        /// 保存从本地加载出来后，需要引导用户到云关联设备的数据
        /// </summary>
        private ConcurrentDictionary<string, DevInfoInDb> _dicLocalToCloudDevs = null;

        /// <summary>
        /// 备注：
        /// 这个字典用于方便用户查询收藏夹中已有的设备（无论是本地保存的还是账号下的）
        /// </summary>
        private ConcurrentDictionary<string, bool> _dicAllDevsFromLocalOrCloud = null;
        #endregion

        #region Constructors
        public VMSExpandBarView()
        {
            // Created without an initial owner. EnsureDevListNPlayLogicInMutex waits on it, so
            // only one account load runs at a time.
            _objWaitDevListNPlayMutex = new Mutex();

            try
            {
                InitializeComponent();
                // The static reference is published only when the XAML loaded without an
                // exception, so a failed construction leaves the static entry points with nothing
                // to forward to.
                _objVMSExpandBarView = this;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // DataContext is set only once the main module reports it can proceed; otherwise
                // the control keeps whatever DataContext it inherits.
                if (MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule mainWindowModule))
                    DataContext = mainWindowModule;

                Window window = Window.GetWindow(this);
                // Hooking the hosting window's Closed event ties the shutdown of both background
                // tasks to the window's lifetime rather than to this control's unloading.
                window.Closed += HandleClosed;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void HandleClosed(object sender, EventArgs e)
        {
            try
            {
                // The exit flag is raised before the tasks are stopped, so any wait loop still
                // running on them sees it on its next check.
                _bIsExit = true;
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objGenDevToUITask);
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objStartupChildProcessTask);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region Exterior Functions
        public static ConcurrentDictionary<string, string> GetAccountRelatedUpperMacToDevName()
        {
            // Returns null when no instance exists or when the call throws.
            try { return _objVMSExpandBarView?.AccountRelatedUpperMacToDevName(); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return default;
        }

        private ConcurrentDictionary<string, string> AccountRelatedUpperMacToDevName()
        {
            // A new map is built on every call, so callers never share it. The map is empty when
            // no devices are shown.
            ConcurrentDictionary<string, string> macMaps = null;

            try
            {
                macMaps = new ConcurrentDictionary<string, string>();
                if (_dicLastShownDevKeyToSimpleInfo == null || _dicLastShownDevKeyToSimpleInfo.Count <= 0)
                    return macMaps;

                foreach (KeyValuePair<string, DevSimpleOperateInfos> dicItem in _dicLastShownDevKeyToSimpleInfo)
                {
                    DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(dicItem.Key);
                    // Shown keys that DeviceInfosModule no longer knows are skipped silently.
                    if (!DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo)) continue;

                    // Keys are the Mac value exactly as stored in the record. When two devices
                    // share a Mac, TryAdd keeps the first device's name and ignores later ones.
                    macMaps.TryAdd(objDeviceInfo._objBaseInfos._objInfoInDb.Mac, objDeviceInfo._objBaseInfos._objInfoInDb.Name);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return macMaps;
        }

        public static ConcurrentDictionary<string, DevSimpleOperateInfos> GetAccountRelatedCommKeyToUniqueKeys()
        {
            try { return _objVMSExpandBarView?.AccountRelatedCommKeyToUniqueKeys(); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return default;
        }

        private ConcurrentDictionary<string, DevSimpleOperateInfos> AccountRelatedCommKeyToUniqueKeys()
        {
            // Hands out the live shown-devices dictionary itself. Callers therefore see later
            // additions and removals and can change its contents; it is null before the first
            // load.
            try { return _dicLastShownDevKeyToSimpleInfo; }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return default;
        }

        public static void RebuildDeviceTree()
        {
            try
            {
                if (_objVMSExpandBarView == null) return;
                // The rebuild is queued, not run on the caller's thread; HandleRebuildDeviceTree
                // pushes HandleEnsureDevNPlayListSync onto the expand-bar device-list queue.
                _objVMSExpandBarView.HandleRebuildDeviceTree();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region Private Functions
        #region Device List Manage
        private void HandleRebuildDeviceTree()
        {
            // The queued callback runs the full path: reload from the database, LAN matching, list
            // build and playback handling.
            try { ThreadQueueDispatcher.PushExpandBarDevListTask(6, HandleEnsureDevNPlayListSync); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void WaitLiveLoadBeforeGenDevList(bool bIsCallByBKGWorker)
        {
            try
            {
                // The live groups are reset first, so the group-loaded flag polled below reflects
                // a fresh load for the current account.
                LiveExpandView.ResetGroupAtSwitchAccount();
                // A 40 second deadline. With a one-second sleep per pass, the loop checks the four
                // readiness conditions about forty times before giving up.
                DateTime waitLoadEndTime = DateTime.Now.AddMilliseconds(40000);

                MainWindowModule mainWindowModule = null;
                // The wait ends when the main module is usable, the video list, live environment
                // and live groups are all loaded, the window has closed, or the deadline passes.
                // On timeout the method returns normally and loading continues regardless.
                while (!MainWindowModule.CheckMainModuleCanProceed(out mainWindowModule) ||
                    !mainWindowModule._IsVideoListLoaded || !mainWindowModule._IsLiveEnviLoaded || !LiveExpandView._bIsGroupLoaded)
                {
                    try
                    {
                        if (_bIsExit) break;
                        if (waitLoadEndTime.CompareTo(DateTime.Now) <= 0) break;
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void EnsureDeviceIPInfosForLocalConnection()
        {
            try
            {
                // The LAN search results are polled for at most 20 seconds.
                DateTime searchTimeOut = DateTime.Now.AddSeconds(20);

                ALVOVIA_DEV_NODE[] aryDevs = new ALVOVIA_DEV_NODE[128];
                int nSearchedDevCount = 128;

                // A count of 0 means nothing has been found yet, and 128 means the fixed buffer
                // was filled, so both keep polling. For example, reads of 0 and then 5 give a
                // second read of 5 after a 500 ms pause, and that second read is final.
                while (nSearchedDevCount == 128 || nSearchedDevCount == 0)
                {
                    if (searchTimeOut.CompareTo(DateTime.Now) <= 0) break;

                    DeviceSearchModule.GetSearchedDevice(ref aryDevs, ref nSearchedDevCount);
                    if (nSearchedDevCount > 0 && nSearchedDevCount < 128)
                    {
                        Thread.Sleep(500);
                        // The second read after a short pause picks up devices that answered just
                        // after the first read. Its count is the one used below.
                        DeviceSearchModule.GetSearchedDevice(ref aryDevs, ref nSearchedDevCount);
                        break;
                    }

                    Thread.Sleep(500);
                }

                ConcurrentDictionary<string, string> dicMacPools = new ConcurrentDictionary<string, string>();
                ConcurrentDictionary<string, DataGridItemInfo> dicUnAddedDevInfos = new ConcurrentDictionary<string, DataGridItemInfo>();

                DevBaseInfos objCannotUpdatedVodDevBaseInfos = new DevBaseInfos();

                // The local-connect set is rebuilt from scratch on each load, so a device only
                // counts as reachable on the LAN if this search found it.
                if (_dicCanConnectAsLocalDevice == null)
                    _dicCanConnectAsLocalDevice = new ConcurrentDictionary<string, bool>();
                else
                    _dicCanConnectAsLocalDevice.Clear();

                // After a timeout the count may still be 0 or 128; both bounds keep the loop
                // within the 128-slot array.
                for (int nIndex = 0; nIndex < nSearchedDevCount && nIndex < 128; nIndex++)
                {
                    try
                    {
                        if (aryDevs.Length <= nIndex) break;

                        // Only entries for which IsSDKSearchedDevNewToVMSList returns true go on.
                        // The UID, MAC and IP compared below come from its
                        // objAlreadyLoadedDevBaseInfos output.
                        if (!DeviceSearchModule.IsSDKSearchedDevNewToVMSList(ref aryDevs[nIndex], in objCannotUpdatedVodDevBaseInfos,
                            in dicMacPools, in dicUnAddedDevInfos, out string sMactching, out DevBaseInfos objAlreadyLoadedDevBaseInfos))
                            continue;

                        string sSearchedUid = objAlreadyLoadedDevBaseInfos?._objInfoInDb?.Uid;
                        string sSearchedMac = objAlreadyLoadedDevBaseInfos?._objInfoInDb?.Mac;
                        // A search result with neither UID nor MAC cannot be matched to any
                        // record.
                        if (StringHelper.IsEmptyOrSpace(ref sSearchedUid) && StringHelper.IsEmptyOrSpace(ref sSearchedMac)) continue;

                        bool bIsCannotUpdatedDevice = true;
                        List<string> listDevsNeedUpdateIP = new List<string>();
                        // Requires _dicAccountDevsUseAtLoadOnly to be filled first, which
                        // HandleLoadAccountDevDatas does. Every account record is compared with
                        // this one search result.
                        foreach (KeyValuePair<string, DevInfoInDb> dicItem in _dicAccountDevsUseAtLoadOnly)
                        {
                            try
                            {
                                bIsCannotUpdatedDevice = true;
                                if (dicItem.Value == null) continue;

                                string sDbUid = dicItem.Value.Uid, sDbMac = dicItem.Value.Mac;
                                sSearchedUid = objAlreadyLoadedDevBaseInfos?._objInfoInDb?.Uid;
                                sSearchedMac = objAlreadyLoadedDevBaseInfos?._objInfoInDb?.Mac;
                                // Account records carrying neither UID nor MAC are never matched.
                                // The finally block below still checks them for an IP collision.
                                if (StringHelper.IsEmptyOrSpace(ref sDbUid) && StringHelper.IsEmptyOrSpace(ref sDbMac)) continue;

                                if (!StringHelper.IsEmptyOrSpace(ref sDbMac) && !StringHelper.IsEmptyOrSpace(ref sSearchedMac) && sSearchedMac == dicItem.Value.Mac)
                                {
                                    // The same MAC with a different UID means the record's MAC now
                                    // identifies another device. The record's Mac and IP are
                                    // therefore blanked rather than copied.
                                    if (!StringHelper.IsEmptyOrSpace(ref sDbUid) && !StringHelper.IsEmptyOrSpace(ref sSearchedUid) && sSearchedUid != dicItem.Value.Uid)
                                    {
                                        dicItem.Value.Mac = "";
                                        dicItem.Value.IP = "";
                                        continue;
                                    }
                                }

                                // A UID or MAC mismatch only rules out a match when both sides
                                // have a value. A value missing on either side counts as no
                                // conflict.
                                if (!StringHelper.IsEmptyOrSpace(ref sDbUid) && !StringHelper.IsEmptyOrSpace(ref sSearchedUid) && sSearchedUid != dicItem.Value.Uid) continue;
                                if (!StringHelper.IsEmptyOrSpace(ref sDbMac) && !StringHelper.IsEmptyOrSpace(ref sSearchedMac) && sSearchedMac != dicItem.Value.Mac) continue;

                                bIsCannotUpdatedDevice = false;
                                // A matched record takes the searched IP and is flagged as
                                // reachable on the LAN. AddDbDevToDictionary reads that flag later
                                // in the same load.
                                dicItem.Value.IP = objAlreadyLoadedDevBaseInfos?._objInfoInDb?.IP;
                                if (!_dicCanConnectAsLocalDevice.ContainsKey(dicItem.Key))
                                    _dicCanConnectAsLocalDevice.TryAdd(dicItem.Key, true);
                            }
                            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                            finally
                            {
                                if (dicItem.Value != null)
                                {
                                    string sDbIP = dicItem.Value.IP;
                                    // An unmatched record whose stored IP equals this search
                                    // result's IP has that IP in use by a different device. For
                                    // example, record A with UID x and the same IP as a found
                                    // device with UID y is queued for clearing. A record just
                                    // blanked above has an empty IP and is not queued.
                                    if (bIsCannotUpdatedDevice && !StringHelper.IsEmptyOrSpace(ref sDbIP) && objAlreadyLoadedDevBaseInfos?._objInfoInDb?.IP == dicItem.Value.IP)
                                        listDevsNeedUpdateIP.Add(dicItem.Key);
                                }
                            }
                        }

                        // Records are cleared after the enumeration ends rather than while the
                        // dictionary is being walked.
                        foreach (string sDevKeyNeedClear in listDevsNeedUpdateIP)
                        {
                            if (_dicAccountDevsUseAtLoadOnly.ContainsKey(sDevKeyNeedClear))
                                _dicAccountDevsUseAtLoadOnly[sDevKeyNeedClear].IP = "";
                        }
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void EnsureLocalToCloudLogic()
        {
            try
            {
                // The module's local-to-cloud list is cleared even when the method returns right
                // after, so local login mode ends with an empty list.
                DeviceInfosModule.ClearLocalToCloudDevs();
                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL || UserAccessUniqueModule.CannotLoadDeviceFromLocalToCloud())
                    return;

                // Called with true, where HandleLoadAccountDevDatas passes false. Each record
                // returned here becomes a candidate unless the account already owns its key.
                List<DevInfoInDb> listLocalDevInfosInAccount = DevDatabaseManager.GetDeviceRecords(true);
                try
                {
                    foreach (DevInfoInDb _db_item in listLocalDevInfosInAccount)
                    {
                        try
                        {
                            // Devices already owned by the account are never offered again for
                            // binding to the cloud.
                            if (_dicAccountDevsUseAtLoadOnly != null && _dicAccountDevsUseAtLoadOnly.ContainsKey(_db_item.DevMapUniqueKey))
                                continue;

                            // _dicLocalToCloudDevs is not cleared here; ResetDicOfDevsAtLoadDatas
                            // clears it at the start of each account load.
                            if (!_dicLocalToCloudDevs.ContainsKey(_db_item.DevMapUniqueKey))
                                _dicLocalToCloudDevs.TryAdd(_db_item.DevMapUniqueKey, _db_item);
                        }
                        catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                    }
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

                DeviceInfosModule.AddLocalToCloudDevs(ref _dicLocalToCloudDevs);

                Dictionary<DevInfoInPlayer, DevBaseInfos> dicDatabaseDevicesToPlay = new Dictionary<DevInfoInPlayer, DevBaseInfos>();
                // Run for its side effects: each record is registered with DeviceInfosModule and
                // gets its DevOperateUniqueKey back. The play dictionary it fills is not used
                // afterwards.
                AddDbDevToDictionary(ref _dicLocalToCloudDevs, ref dicDatabaseDevicesToPlay);

                // These devices reach only the live list. AddDeviceToLocalToCloudList flags them
                // as local-to-cloud, which makes GenerateDevToUIContainerMembers skip the playback
                // list.
                AddDeviceToLocalToCloudList();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static void ResetDeviceNGroupUIAtSwitchAccount()
        {
            try
            {
                if (_objVMSExpandBarView == null) return;
                _objVMSExpandBarView.HandleResetDeviceNGroupUI();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void HandleResetDeviceNGroupUI()
        {
            // The reset is queued on the same expand-bar queue as device rebuilds, so it runs in
            // order with those loads rather than alongside one.
            try { ThreadQueueDispatcher.PushExpandBarDevListTask(7, HandleResetDeviceNGroupSync); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void HandleResetDeviceNGroupSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                // Live groups are reset even when there is no shown device to delete.
                LiveExpandView.ResetGroupAtSwitchAccount();
                if (_dicLastShownDevKeyToSimpleInfo == null || _dicLastShownDevKeyToSimpleInfo.Count <= 0)
                    return;

                // The keys are copied first, so each deletion runs against a fixed list however
                // the shown-devices dictionary changes meanwhile.
                List<string> listDevKeysNeedClear = new List<string>();
                foreach (KeyValuePair<string, DevSimpleOperateInfos> dicItem in _dicLastShownDevKeyToSimpleInfo)
                {
                    try
                    {
                        listDevKeysNeedClear.Add(dicItem.Key);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }

                bool bCleanDeviceOrGroup = true;
                foreach (string sDevKeyNeedClear in listDevKeysNeedClear)
                {
                    // The flag value true is passed for every key, so each device is deleted as
                    // device-or-group together with its UI.
                    DeviceInfosModule.HandleDeleteDeviceCallBySync(bCleanDeviceOrGroup, sDevKeyNeedClear);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        /// <summary>
        /// Removes shown devices that the fresh load no longer contains. For example, shown A and B
        /// with loaded A and C deletes B; C is added later by EnsureDevListNPlayLogic. A null
        /// account dictionary deletes every shown device.
        /// </summary>
        private void DeleteUnrelatedDev()
        {
            try
            {
                if (_dicLastShownDevKeyToSimpleInfo == null || _dicLastShownDevKeyToSimpleInfo.Count <= 0) return;

                bool bIsExists = false;
                List<string> listDevKeysNeedClear = new List<string>();
                foreach (KeyValuePair<string, DevSimpleOperateInfos> dicItem in _dicLastShownDevKeyToSimpleInfo)
                {
                    try
                    {
                        bIsExists = false;
                        if (_dicAccountDevsUseAtLoadOnly != null && _dicAccountDevsUseAtLoadOnly.ContainsKey(dicItem.Key))
                            bIsExists = true;

                        if (!bIsExists) listDevKeysNeedClear.Add(dicItem.Key);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }

                bool bCleanDeviceOrGroup = true;
                foreach (string sDevKeyNeedClear in listDevKeysNeedClear)
                {
                    DeviceInfosModule.HandleDeleteDeviceCallBySync(bCleanDeviceOrGroup, sDevKeyNeedClear);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        /// <summary>
        /// 备注：
        /// 1. 在菜单加载后被主动触发去加载设备列表的地方涉及两种情况：
        /// 其一是读取了本地数据库的缓存的记录，然后检索设备的 IP 然后弹出视频流来；
        /// 其二是调用云的查询账号下的设备列表，然后读取设备记录，然后弹出视频流
        /// 2. 进入加载设备列表环节后，接着需要经过面向云的设备登录前后必要逻辑，
        /// 但会根据是否处于开启云模式(且有账号登录)进行区分;
        /// 3. 当 bIsCallByBKGWorker 参数为真时，仅仅加载设备菜单列表，并不播放视频
        /// </summary>
        private void EnsureDevListNPlayLogic(bool bIsCallByBKGWorker)
        {
            try
            {
                LogHelper.WriteLog("Preaparing the device list.");
                // The child-process task is handed the queue that HandleLoadAccountDevDatas has
                // just filled. It can work through it while the lists below are built.
                ThreadQueueCommonLazyInstance.StartTask(5, StartupChildProcessSync, ref _objStartupChildProcessTask);
                if (_dicAccountDevsUseAtLoadOnly != null && _dicAccountDevsUseAtLoadOnly.Count > 0)
                {
                    Dictionary<DevInfoInPlayer, DevBaseInfos> dicDatabaseDevicesToPlay = new Dictionary<DevInfoInPlayer, DevBaseInfos>();
                    // This registers or revives every account device in DeviceInfosModule and
                    // copies each one's DevOperateUniqueKey into its record. AddDeviceToList
                    // depends on that before it builds the lists.
                    AddDbDevToDictionary(ref _dicAccountDevsUseAtLoadOnly, ref dicDatabaseDevicesToPlay);

                    // Non-NVR devices are listed first, then passed through
                    // PlayIPCAfterReadDatabase (skipped for a background call), and NVRs are
                    // listed last.
                    AddDeviceToList(false);
                    if (!bIsCallByBKGWorker)
                    {
                        bool bIsForceToPlay = false;
                        PlayIPCAfterReadDatabase(bIsForceToPlay, ref dicDatabaseDevicesToPlay);
                    }

                    AddDeviceToList(true);
                }
                else
                    DeviceInfosModule.ClearOwnedDevList();

                // An empty account load empties the module's owned-device list instead of building
                // anything.
                LogHelper.WriteLog("Device list built.");
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void StartupChildProcessSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                // Returns at once when nothing is queued. Otherwise it drains until TryDequeue
                // fails, including records enqueued while it runs.
                if (_queueDeviceInfosToCreateProcess == null || _queueDeviceInfosToCreateProcess.Count <= 0) return;
                while (true)
                {
                    if (!_queueDeviceInfosToCreateProcess.TryDequeue(out DevInfoInDb objDevInfoInDb)) break;

                    try
                    {
                        VMSDevType nVMSDevType;
                        // The stored DevType is converted into the VMS device type that
                        // EnsureSDKChildProcess expects, together with the record's
                        // DevMapUniqueKey. One failing record is logged and the loop moves on.
                        nVMSDevType = RennoRexConverter.RefreshDeviceType((SDKDefinedDevType)objDevInfoInDb.DevType, out DevSDKType nDevSDKType);

                        bool bIsVMSSelfCreate = false;
                        ChildProcessManager.EnsureSDKChildProcess((SDKDefinedDevType)objDevInfoInDb.DevType, nVMSDevType, bIsVMSSelfCreate, objDevInfoInDb.DevMapUniqueKey);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void HandleDelayLogicOfDevice(bool bIsCallByBKGWorker)
        {
            try
            {
                // Background reloads skip all of this, so usage upload, cloud messages and trial
                // popups happen only on interactive loads.
                if (bIsCallByBKGWorker) return;

                // The reported device count is the number of account devices from this load, or 0
                // when there are none.
                if (_dicAccountDevsUseAtLoadOnly == null || _dicAccountDevsUseAtLoadOnly.Count <= 0)
                    UploadVMSLoginedUseInfo(0);
                else
                    UploadVMSLoginedUseInfo(_dicAccountDevsUseAtLoadOnly.Count);

                // Cloud messages are shown first, then free-trial eligibility is checked, then the
                // smart AI status and service are queried, one after another on this thread.
                IVYCloudMsgView.ShowCloudMsg();
                CheckForFreeCloudService();
                CloudDevBusiness.GetDevSmartAIIniteStatus();
                CloudDevBusiness.CheckSmartAICloudService();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void CheckForFreeCloudService()
        {
            try
            {
                string sDevUKey = string.Empty;
                string sDevName = string.Empty;
                string sDevMac = string.Empty;

                ConcurrentDictionary<string, IVYWebGotoParamEx> dicFreeCloudOfferDevs = null;
                // Playback access is read once for the whole loop. When it is false, every device
                // fails the check at the status test further down.
                bool bCanAccessMotionRecordService = CloudBusinessModule.IsCanAccess(CloudUsageType.Playback);

                DeviceInfo objDevInfo = null;
                foreach (KeyValuePair<string, DevInfoInDb> objLstItem in _dicAccountDevsUseAtLoadOnly)
                {
                    try
                    {
                        sDevUKey = objLstItem.Value.DevMapUniqueKey;
                        sDevName = objLstItem.Value.Name;
                        sDevMac = objLstItem.Value.Mac;

                        DevFlagsFromVMS objDevFlagsFromVms = null;
                        objDevInfo = DeviceInfosModule.FindDevice(sDevUKey);
                        // A device must be registered, carry VMS flags, be an IPC, and not be
                        // shared with this account before the cloud is asked about its services.
                        if (!DeviceInfo.CheckDevInfoNotNull(ref objDevInfo)) continue;
                        if (objDevInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVms) == null) continue;
                        if (objDevFlagsFromVms._nVMSDevType != VMSDevType.VMS_DEV_IPC) continue;
                        if (objDevInfo._objBaseInfos._objDevFlagsFromCloud._bIsSharedDev) continue;

                        int nMultiServiceRet;
                        string sMultiServiceErrMsg;
                        CloudDefines.DevCloudMultiServiceInfo objMultiSrvInfo;
                        if (!CloudDevBusiness.GetDevMultiSupportedSrvInfos(sDevMac, ref objDevInfo, out nMultiServiceRet,
                            out sMultiServiceErrMsg, out objMultiSrvInfo)) continue;

                        // Only a zero result with a service status of exactly 4 qualifies; any
                        // other status is skipped.
                        if (nMultiServiceRet != 0) continue;
                        if (!bCanAccessMotionRecordService || objMultiSrvInfo.status != 4)
                            continue;

                        // Shift binds tighter than &, so this tests bit 1 of DevOtherAbility. A
                        // value of 6 (binary 110) gives 3 & 1 = 1 and is skipped, while 5 (binary
                        // 101) gives 2 & 1 = 0 and is kept.
                        if ((objDevInfo._objBaseInfos._objInfoInDb.DevOtherAbility >> 1 & 0x01) == 0x01)
                            continue;

                        // The dictionary is created only when a first device qualifies, so null
                        // below means no popup.
                        if (dicFreeCloudOfferDevs == null)
                            dicFreeCloudOfferDevs = new ConcurrentDictionary<string, IVYWebGotoParamEx>();

                        if (!dicFreeCloudOfferDevs.ContainsKey(sDevUKey))
                        {
                            dicFreeCloudOfferDevs.TryAdd(sDevUKey, new IVYWebGotoParamEx()
                            {
                                _sDevUniqueKey = sDevUKey,
                                _sDevMac = sDevMac,
                                _sDevName = sDevName
                            });
                        }
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }

                if (dicFreeCloudOfferDevs == null || dicFreeCloudOfferDevs.Count <= 0) return;

                /* 2023-04-13 这里避免其它视图加载完成之前就由弹窗导致其它视图无法正常展现这个已知问题 */
                UIDispatchItem.Dispatcher.Invoke(() =>
                {
                    // Invoke blocks this worker until the popup call returns. ApplicationIdle
                    // priority lets queued higher-priority UI work run first.
                    VMSCloudHelper.PopupFreeTrialWnd(ref dicFreeCloudOfferDevs);
                }, DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region Private Func - Device In Containers
        #region Device & File Style Logics
        private void ResetDicOfDevsAtLoadDatas()
        {
            try
            {
                // The shown-devices dictionary is only ever created here, never cleared. A reload
                // therefore starts from the previously shown set, which DeleteUnrelatedDev relies
                // on.
                if (_dicLastShownDevKeyToSimpleInfo == null)
                    _dicLastShownDevKeyToSimpleInfo = new ConcurrentDictionary<string, DevSimpleOperateInfos>();

                if (_dicAllDevsFromLocalOrCloud == null)
                    _dicAllDevsFromLocalOrCloud = new ConcurrentDictionary<string, bool>();
                else
                    _dicAllDevsFromLocalOrCloud.Clear();

                // The load-time dictionaries are emptied rather than replaced, so references
                // handed out earlier stay valid but see no stale entries.
                if (_dicAccountDevsUseAtLoadOnly == null)
                    _dicAccountDevsUseAtLoadOnly = new ConcurrentDictionary<string, DevInfoInDb>();
                else
                    _dicAccountDevsUseAtLoadOnly.Clear();

                if (_dicLocalToCloudDevs == null)
                    _dicLocalToCloudDevs = new ConcurrentDictionary<string, DevInfoInDb>();
                else
                    _dicLocalToCloudDevs.Clear();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void UpdateAllDevsFromLocalOrCloud()
        {
            try
            {
                // Nothing is built until ResetDicOfDevsAtLoadDatas has created the dictionary
                // during the first account load.
                if (_dicAllDevsFromLocalOrCloud == null) return;
                _dicAllDevsFromLocalOrCloud.Clear();

                // The lookup set is the union of shown device keys and local-to-cloud candidate
                // keys; a key present in both appears once.
                if (_dicLastShownDevKeyToSimpleInfo != null)
                {
                    foreach (KeyValuePair<string, DevSimpleOperateInfos> dicItem in _dicLastShownDevKeyToSimpleInfo)
                    {
                        if (!_dicAllDevsFromLocalOrCloud.ContainsKey(dicItem.Key))
                            _dicAllDevsFromLocalOrCloud.TryAdd(dicItem.Key, true);
                    }
                }

                if (_dicLocalToCloudDevs != null)
                {
                    foreach (KeyValuePair<string, DevInfoInDb> dicItem in _dicLocalToCloudDevs)
                    {
                        if (!_dicAllDevsFromLocalOrCloud.ContainsKey(dicItem.Key))
                            _dicAllDevsFromLocalOrCloud.TryAdd(dicItem.Key, true);
                    }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static bool CheckIfDevExists(string sMac, string sUid)
        {
            // The instance is used without a null check. If none exists, the exception is caught
            // and false is returned.
            try { return _objVMSExpandBarView.HandleCheckIfDevExists(sMac, sUid); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return false;
        }

        private bool HandleCheckIfDevExists(string sMac, string sUid)
        {
            bool bIsExists = false;

            try
            {
                // The union is rebuilt at most once every 2 seconds. A burst of checks within that
                // window reuses the set built by the first one.
                if (_objRefreshAllDevsListInterval.CompareTo(DateTime.Now) <= 0)
                {
                    _objRefreshAllDevsListInterval = DateTime.Now.AddMilliseconds(2000);
                    UpdateAllDevsFromLocalOrCloud();
                }

                if (_dicAllDevsFromLocalOrCloud == null) return false;
                foreach (KeyValuePair<string, bool> dicItem in _dicAllDevsFromLocalOrCloud)
                {
                    try
                    {
                        string sDevKey = dicItem.Key;
                        if (StringHelper.IsEmpty(ref sDevKey)) continue;

                        // Matching is a case-insensitive substring test on the key, so a MAC or
                        // UID found anywhere inside a device key counts. A null or empty argument
                        // is ignored, and with both empty the result is false.
                        if (sMac != null && sMac.Length > 0 && StringHelper.Contains(dicItem.Key, sMac, StringComparison.OrdinalIgnoreCase))
                        {
                            bIsExists = true;
                            break;
                        }

                        if (sUid != null && sUid.Length > 0 && StringHelper.Contains(dicItem.Key, sUid, StringComparison.OrdinalIgnoreCase))
                        {
                            bIsExists = true;
                            break;
                        }
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return bIsExists;
        }

        /// <summary>
        /// 备注：
        /// 登录账号后加载账号相关的设备流程如下：
        /// 
        /// 优先从本地的数据库，加载出与账号关联的设备；逐个检索判断，如果设备已被云关联，那么从云端查出来的信息做为
        /// 准确参考做内容更新
        /// </summary>
        private void HandleLoadAccountDevDatas()
        {
            try
            {
                // The load-time dictionaries are emptied before anything is read, so a partial
                // failure cannot mix this load with the previous one.
                ResetDicOfDevsAtLoadDatas();

                DbLoginType nLoginType = VMSDbManager._nDbLoginMode;
                List<DevInfoInDb> listCloudDevInfosInAccount = null, listLocalDevInfosInAccount = null;
                Dictionary<string, DevInfoInDb> dicCloudDevsInAccount = new Dictionary<string, DevInfoInDb>();

                // Local records are read in both login modes; the cloud list is only used to
                // confirm, update or extend them.
                listLocalDevInfosInAccount = DevDatabaseManager.GetDeviceRecords(false);
                if (nLoginType == DbLoginType.LOGIN_TYPE_CLOUD)
                {
                    string sErrorMsg;
                    // The out values of this call are overwritten by the bound-device query below.
                    // Only that query's code and message decide the notice.
                    CloudBusinessModule.QueryAllCloudStorageNPushAuthRecords(out int nRet, out sErrorMsg);
                    // A failed cloud query (no reply, an error code, no device data) loads the
                    // devices stored for the account as in local mode, without the cloud merge.
                    // This avoids deleting every local record, and removing every shown device,
                    // because the cloud list came back empty.
                    if (!CloudAccountBusiness.QueryBoundedDevsInAccount(out listCloudDevInfosInAccount, out nRet, out sErrorMsg))
                        nLoginType = DbLoginType.LOGIN_TYPE_LOCAL;

                    // An error code with a message is also shown as a notice.
                    if (nRet != 0 && sErrorMsg != null && sErrorMsg.Length > 0)
                    {
                        try
                        {
                            // The notice is raised synchronously on the UI thread, so this worker
                            // waits until it has been queued for display.
                            UIDispatchItem.Dispatcher.Invoke(() =>
                            {
                                NotificationViewModule.TranslateMsgToNotify(VMSTaskType.CloudRefSrvInfosTask, sErrorMsg, 0);
                            });
                        }
                        catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                    }

                    if (listCloudDevInfosInAccount != null)
                    {
                        foreach (DevInfoInDb objCloudDevInfoInDb in listCloudDevInfosInAccount)
                        {
                            try
                            {
                                // A key repeated in the cloud list keeps its first entry.
                                if (!dicCloudDevsInAccount.ContainsKey(objCloudDevInfoInDb.DevMapUniqueKey))
                                    dicCloudDevsInAccount.Add(objCloudDevInfoInDb.DevMapUniqueKey, objCloudDevInfoInDb);
                            }
                            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                        }
                    }
                }

                foreach (DevInfoInDb objLocalDevInfoInDb in listLocalDevInfosInAccount)
                {
                    try
                    {
                        // Null records and device types or UIDs that VMS does not support are
                        // dropped in both modes.
                        if (objLocalDevInfoInDb == null || DeviceHelper.CheckIfDevIsNotSupportedByVMS(objLocalDevInfoInDb.DevType, objLocalDevInfoInDb.Uid)) continue;
                        if (nLoginType == DbLoginType.LOGIN_TYPE_CLOUD)
                        {
                            // For example, with local records A and B and cloud devices A and C, B
                            // is missing from the cloud. B's database record is deleted only if B
                            // is currently registered, and B never enters the account set.
                            if (!dicCloudDevsInAccount.ContainsKey(objLocalDevInfoInDb.DevMapUniqueKey))
                            {
                                /* 2025-03-02 从后台服务中取消的设备，需要从本机界面列表中清除 */
                                DeviceInfo objDevInfo = DeviceInfosModule.FindDevice(objLocalDevInfoInDb.DevMapUniqueKey);
                                if (objDevInfo != null) DevDatabaseManager.DeleteOneDeviceRecord(ref objDevInfo._objBaseInfos);
                                continue;
                            }

                            bool bIsFlag2VMSOnly = false, bIsFromCloudOnly = true;
                            // Cloud data overwrites the local record's fields, making the cloud
                            // the reference for devices it knows.
                            objLocalDevInfoInDb.CopyDatasFromCloud(dicCloudDevsInAccount[objLocalDevInfoInDb.DevMapUniqueKey], bIsFlag2VMSOnly, bIsFromCloudOnly);
                        }

                        // Only the first record for each key enters the account set.
                        if (!_dicAccountDevsUseAtLoadOnly.ContainsKey(objLocalDevInfoInDb.DevMapUniqueKey))
                            _dicAccountDevsUseAtLoadOnly.TryAdd(objLocalDevInfoInDb.DevMapUniqueKey, objLocalDevInfoInDb);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }

                if (nLoginType == DbLoginType.LOGIN_TYPE_CLOUD)
                {
                    foreach (KeyValuePair<string, DevInfoInDb> dicItem in dicCloudDevsInAccount)
                    {
                        try
                        {
                            // Devices that exist only in the cloud are added after the local ones.
                            // In the example above, C enters enabled and marked as played, giving
                            // an account set of A and C.
                            if (_dicAccountDevsUseAtLoadOnly.ContainsKey(dicItem.Key))
                                continue;

                            if (dicItem.Value == null || DeviceHelper.CheckIfDevIsNotSupportedByVMS(dicItem.Value.DevType, dicItem.Value.Uid))
                                continue;

                            dicItem.Value.IsEnable = true;
                            dicItem.Value.IsVideoPlayed = true;
                            _dicAccountDevsUseAtLoadOnly.TryAdd(dicItem.Key, dicItem.Value);
                        }
                        catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                    }
                }

                // The queue is never cleared, so each load enqueues every account device again and
                // the child-process task handles each of them once more.
                if (_queueDeviceInfosToCreateProcess == null)
                    _queueDeviceInfosToCreateProcess = new ConcurrentQueue<DevInfoInDb>();

                foreach (KeyValuePair<string, DevInfoInDb> dicItem in _dicAccountDevsUseAtLoadOnly)
                {
                    if (_queueDeviceInfosToCreateProcess != null)
                        _queueDeviceInfosToCreateProcess.Enqueue(dicItem.Value);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            finally
            {
                try
                {
                    // The module always receives the account dictionary, even when the load threw
                    // part way, so it matches whatever was gathered.
                    DeviceInfosModule.UpdateDevInfoAtLoadAccountRelatedDev(ref _dicAccountDevsUseAtLoadOnly);
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }
        }

        public void EnsureDevListNPlayLogicInMutex(bool bIsCallByBKGWorker, bool bIsCallFromDeviceAddUINewAddAction)
        {
            try
            {
                // Nothing happens until an account is logged in.
                if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out string _, out string _, out bool _)) return;

                using (MutexHelper objMutexHelper = new MutexHelper(ref _objWaitDevListNPlayMutex))
                {
                    // A request that cannot take the mutex within 5 seconds is dropped, not
                    // queued, so it adds nothing on top of the load in progress.
                    if (!objMutexHelper.WaitOne(5000)) return;
                    HandleLoadAccountDevDatas();

                    if (!bIsCallFromDeviceAddUINewAddAction)
                    {
                        // Order matters here. The live view must be ready, LAN matching must fill
                        // IPs and the local-connect set before AddDbDevToDictionary reads them,
                        // stale devices go before new ones are listed, and local-to-cloud
                        // candidates come last because they exclude account keys.
                        WaitLiveLoadBeforeGenDevList(bIsCallByBKGWorker);

                        EnsureDeviceIPInfosForLocalConnection();
                        DeleteUnrelatedDev();
                        EnsureDevListNPlayLogic(bIsCallByBKGWorker);
                        EnsureLocalToCloudLogic();
                        DeviceInfosModule.RefreshDevAddNotify();
                    }

                    // A new-device addition skips the list rebuild but still reloads the account
                    // data, refreshes the lookup set and runs the post-load cloud checks.
                    UpdateAllDevsFromLocalOrCloud();
                    HandleDelayLogicOfDevice(bIsCallByBKGWorker);
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void HandleEnsureDevNPlayListSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                bool bIsCallByBKGWorker = false, bIsCallFromDeviceAddUINewAddAction = false;
                // Both flags are false, so a queued rebuild does the full interactive load,
                // including playback handling and cloud popups.
                EnsureDevListNPlayLogicInMutex(bIsCallByBKGWorker, bIsCallFromDeviceAddUINewAddAction);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region Utils
        private void UploadVMSLoginedUseInfo(int nDeviceNum)
        {
            try
            {
                /* 使用情况上传，同时上传设备数 */
                string sMD5 = WindowInfos.GetWinPCUuid();
                // The value from GetWinPCUuid is sent together with the OS version, saved
                // language, device count and application version.
                string sSystemVersion = WindowInfos.GetSystemVersion();

                CommWebBusinessModule.UploadVMSUseInfo(false, VMSViewDefines._sSavedLanguage, sMD5, nDeviceNum, sSystemVersion, LocalConfigHelper._VMSVersion);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void AddDeviceToLocalToCloudList()
        {
            try
            {
                if (_dicLocalToCloudDevs == null || _dicLocalToCloudDevs.Count <= 0)
                    return;

                bool bIsNewOfTheDevExplorer = true;
                // Counting down marks only the last enumerated device. With three candidates the
                // flags passed are 0, 0 and 1.
                int nPlayDevCount = _dicLocalToCloudDevs.Count;
                foreach (KeyValuePair<string, DevInfoInDb> devListItem in _dicLocalToCloudDevs)
                {
                    try
                    {
                        int nFlagOneMeansIsTheLastDevice = (--nPlayDevCount <= 0) ? 1 : 0;
                        // The first argument is true, so GenerateDevToUIContainerMembers adds
                        // these devices to the live list only, always under group 1.
                        GenerateDevToUIContainerMembers(bIsNewOfTheDevExplorer, nFlagOneMeansIsTheLastDevice,
                            devListItem.Value.DevMapUniqueKey, devListItem.Value.DevOperateUniqueKey, 1L);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void AddDeviceToList(bool bIsAddNVRNotIPC)
        {
            try
            {
                if (_dicAccountDevsUseAtLoadOnly == null || _dicAccountDevsUseAtLoadOnly.Count <= 0)
                    return;

                // Devices are ordered first by group ID, ascending, and then within a group by the
                // string "index_key". Because this is string order, index 10 sorts before index 2.
                SortedDictionary<string, DevInfoInDb> dicDevPlayItemsPerGroup = null;
                SortedDictionary<long, SortedDictionary<string, DevInfoInDb>> dicDevPlayItemsOrderByGroup = new SortedDictionary<long, SortedDictionary<string, DevInfoInDb>>();
                string sGroupIndexPlusDevKey = string.Empty;
                foreach (KeyValuePair<string, DevInfoInDb> devListItem in _dicAccountDevsUseAtLoadOnly)
                {
                    try
                    {
                        sGroupIndexPlusDevKey = string.Empty;
                        // One call lists only NVRs and the other only non-NVR devices;
                        // EnsureDevListNPlayLogic calls it once for each.
                        if (bIsAddNVRNotIPC && !IVYDevDefinesHelper.IsDevTypeNVR(devListItem.Value.DevType)) continue;
                        if (!bIsAddNVRNotIPC && IVYDevDefinesHelper.IsDevTypeNVR(devListItem.Value.DevType)) continue;

                        if (!dicDevPlayItemsOrderByGroup.ContainsKey(devListItem.Value.DevGroupID))
                            dicDevPlayItemsOrderByGroup.Add(devListItem.Value.DevGroupID, new SortedDictionary<string, DevInfoInDb>());

                        sGroupIndexPlusDevKey = devListItem.Value.DevGroupIndex.ToString() + '_' + devListItem.Value.DevMapUniqueKey;
                        dicDevPlayItemsPerGroup = dicDevPlayItemsOrderByGroup[devListItem.Value.DevGroupID];
                        // A repeated group-index-plus-key string keeps the first record.
                        if (!dicDevPlayItemsPerGroup.ContainsKey(sGroupIndexPlusDevKey))
                            dicDevPlayItemsPerGroup.Add(sGroupIndexPlusDevKey, devListItem.Value);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }

                bool bIsNewOfTheDevExplorer = false;
                dicDevPlayItemsPerGroup = null;

                int nVmsDevGroupCount = dicDevPlayItemsOrderByGroup.Count;
                foreach (KeyValuePair<long, SortedDictionary<string, DevInfoInDb>> groupItem in dicDevPlayItemsOrderByGroup)
                {
                    try
                    {
                        // The count of groups still to come reaches 0 only when the last group is
                        // entered.
                        nVmsDevGroupCount -= 1;
                        if (groupItem.Value == null) continue;

                        int nDevCount = groupItem.Value.Count;
                        dicDevPlayItemsPerGroup = groupItem.Value;
                        foreach (KeyValuePair<string, DevInfoInDb> devPlayItem in dicDevPlayItemsPerGroup)
                        {
                            if (devPlayItem.Value == null) continue;
                            string sDevKey = devPlayItem.Value.DevMapUniqueKey;
                            if (StringHelper.IsEmpty(ref sDevKey)) continue;

                            // A record in group 1 is moved to group 0 on the shared record object
                            // itself, and the device is listed under group 0.
                            if (devPlayItem.Value.DevGroupID == 1L)
                                devPlayItem.Value.DevGroupID = 0L;

                            int nFlagOneMeansIsTheLastDevice;
                            // --nDevCount runs only in the last group, because the || stops at a
                            // true left side. With groups of 2 and 2, the first group sends 0 and
                            // 0 and the last group sends 0 and then 1.
                            if (nVmsDevGroupCount > 0 || --nDevCount > 0)
                                nFlagOneMeansIsTheLastDevice = 0;
                            else
                                nFlagOneMeansIsTheLastDevice = 1;

                            GenerateDevToUIContainerMembers(bIsNewOfTheDevExplorer, nFlagOneMeansIsTheLastDevice, devPlayItem.Value.DevMapUniqueKey,
                                devPlayItem.Value.DevOperateUniqueKey, devPlayItem.Value.DevGroupID);
                        }
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void AddDbDevToDictionary(ref ConcurrentDictionary<string, DevInfoInDb> dicDevListFromDb,
            ref Dictionary<DevInfoInPlayer, DevBaseInfos> dicDatabaseDevicesToPlay)
        {
            try
            {
                bool bIsDevCanConnectAsLocalDevice = false;
                bool bIsDSTSupported = false;
                DbDevInfoShell objDbDevInfoShell = new DbDevInfoShell();
                foreach (KeyValuePair<string, DevInfoInDb> devListItem in dicDevListFromDb)
                {
                    try
                    {
                        // A record counts as reachable on the LAN only if this load's search put
                        // its key into the local-connect set.
                        bIsDevCanConnectAsLocalDevice = _dicCanConnectAsLocalDevice != null && _dicCanConnectAsLocalDevice.ContainsKey(devListItem.Value.DevMapUniqueKey);
                        DevBaseInfos objBaseInfos = new DevBaseInfos();
                        DeviceAbilities objDevAbilities = new DeviceAbilities();

                        DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(devListItem.Value.DevMapUniqueKey);
                        // A device that is already registered is revived by clearing its deleted
                        // flag and reused, so its current state is kept instead of being rebuilt
                        // from the record.
                        if (objDeviceInfo != null) objDeviceInfo._bIsDeleted = false;
                        else
                        {
                            // The one shell object is refilled for each record; AddOneDevice then
                            // registers a new device built from that record.
                            objDbDevInfoShell.SetDevInfoInDb(devListItem.Value);
                            objBaseInfos.UpdateDevInfoFromDB(objDbDevInfoShell);
                            objDeviceInfo = DeviceInfosModule.AddOneDevice(false, bIsDevCanConnectAsLocalDevice, ref objBaseInfos, ref objDevAbilities, ref bIsDSTSupported);
                        }

                        // The registered device's operate key is written back into the record; the
                        // list builders read it from there.
                        devListItem.Value.DevOperateUniqueKey = objDeviceInfo._objBaseInfos._objInfoInDb.DevOperateUniqueKey;
                        DevInfoInPlayer objDevInfoInPlayer = new DevInfoInPlayer();
                        objDevInfoInPlayer.SetPlayKey(devListItem.Value.DevMapUniqueKey);
                        // The player entry takes the record's map key and its TVChannel as the
                        // channel number.
                        objDevInfoInPlayer._nPlayerChan = (int)devListItem.Value.TVChannel;

                        dicDatabaseDevicesToPlay.Add(objDevInfoInPlayer, objDeviceInfo._objBaseInfos);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void PlayIPCAfterReadDatabase(bool bIsForceToPlay, ref Dictionary<DevInfoInPlayer, DevBaseInfos> dicDatabaseDevicesToPlay)
        {
            try
            {
                if (dicDatabaseDevicesToPlay == null || dicDatabaseDevicesToPlay.Count <= 0) return;
                DeviceInfo objDevInfo = null;
                DevInfoInDb objDevInfoInDb = null;
                DevFlagsFromVMS objDevFlagsFromVms = null;
                foreach (KeyValuePair<DevInfoInPlayer, DevBaseInfos> dicItem in dicDatabaseDevicesToPlay)
                {
                    try
                    {
                        objDevInfo = null;
                        objDevInfoInDb = null;
                        objDevFlagsFromVms = null;

                        // Devices in group 1 are skipped before lookup, so the finally block below
                        // does not add them to the shown-devices dictionary.
                        if (dicItem.Value._objInfoInDb.DevGroupID == 1L)
                            continue;

                        objDevInfo = DeviceInfosModule.FindDevice(dicItem.Value._objInfoInDb.DevMapUniqueKey);
                        if (objDevInfo == null || objDevInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVms) == null || objDevInfo.GetDevInfoInDb(ref objDevInfoInDb) == null)
                            continue;

                        // The alarm record rule is updated for every found device, including
                        // non-IPC ones, before the type filter.
                        DevBaseInfos.UpdateAlarmRecordRule(ref objDevInfo._objBaseInfos);
                        if (objDevFlagsFromVms._nVMSDevType != VMSDevType.VMS_DEV_IPC)
                            continue;

                        // Low-power IPCs are sent a wake-up request here and nothing more.
                        if (objDevFlagsFromVms._nDevKitType == DevKitType.LowPower)
                        {
                            CloudDevBusiness.WakeupLowPowerDeviceBusiness(false, ref objDevInfo._objBaseInfos, out bool _);
                            continue;
                        }
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                    finally
                    {
                        try
                        {
                            // Every device that was found, whether skipped by the type filter or
                            // woken, is recorded in the shown-devices dictionary with play-UI
                            // updates on.
                            if (objDevInfo != null)
                                UpdateAtAddDevToUIList(true, ref objDevInfo);
                        }
                        catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                    }
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region Generate New Added Device(Add Device View)
        public static int GenerateNewAddedOneDevice(bool bIsCallFromAddDeviceView)
        {
            try
            {
                // Returns 255 with no instance, -1 when the module reports no new device, and 0
                // once the device is queued or when an exception was caught.
                if (_objVMSExpandBarView == null) return 255;
                string sUnAddedDevPlayKey = String.Empty;
                string sDevKeyNeedAdd = DeviceInfosModule.HasNewDevice(ref sUnAddedDevPlayKey);
                if (StringHelper.IsEmpty(ref sDevKeyNeedAdd)) return -1;

                // Only the queued key is used; sUnAddedDevPlayKey is filled by ref and not read
                // again.
                _objVMSExpandBarView.GenerateNewAddedDeviceToUI(true, sDevKeyNeedAdd, out _);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return 0;
        }

        public static void EnsureDevToPlay(string sDevUniqueKey, UploadDevToCloudCBFun funUploadToCloudCB)
        {
            try
            {
                if (_objVMSExpandBarView == null) return;
                // Same queue as the add-device path, but the outcome goes to funUploadToCloudCB
                // instead of AddDevContentView.
                _objVMSExpandBarView.GenerateNewAddedDeviceToUI(false, sDevUniqueKey, out _, funUploadToCloudCB);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static void EliminatePbOfflineChan(ref DeviceViewKeys objDevViewKeys)
        {
            // The ref parameter is passed on by value.
            try { PlaybackControlerView.EliminatePbOfflineChan(objDevViewKeys); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion

        #region Delete Device
        private bool DeleteDevFromCloud(string sDevUniqueKey)
        {
            bool ret = false;
            try
            {
                // Returns true, meaning there is nothing to unbind, outside cloud login mode, for
                // an unknown device, or when CloudUserID is empty or "0".
                if (VMSDbManager._nDbLoginMode != DbLoginType.LOGIN_TYPE_CLOUD) return true;

                DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (objDeviceInfo == null || objDeviceInfo._objBaseInfos == null) return true;

                string sCloudUserID = objDeviceInfo._objBaseInfos._objInfoInDb.CloudUserID;
                if (StringHelper.IsEmpty(ref sCloudUserID) || objDeviceInfo._objBaseInfos._objInfoInDb.CloudUserID.Equals("0")) return true;

                // On success the result is returned at once. On failure a notice is raised
                // synchronously on the UI thread and false is returned.
                ret = CloudAccountBusiness.DeleteBoundedDevFromAccount(ref objDeviceInfo, out int nErrCode, out string _);
                if (ret)
                    return ret;

                if (_objVMSExpandBarView == null || _objVMSExpandBarView.UIDispatchItem == null)
                    return ret;

                _objVMSExpandBarView.UIDispatchItem.Dispatcher.Invoke(() =>
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DevDeleteTask, LanguageDefines._objCloudDevDeleteFail.ToString(), 0);
                });
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return ret;
        }

        public static bool DeleteOneDevInExpandView(bool bIsDeleteFromDeviceDictionary, string sDevUniqueKey, bool bIsRemoveFromDevListBarOnly)
        {
            bool bIsDeleted = false;
            try
            {
                // Unless only the list bar is to be updated, cloud unbinding must succeed first.
                // On failure both device lists are left untouched.
                if (!bIsRemoveFromDevListBarOnly && _objVMSExpandBarView != null && !_objVMSExpandBarView.DeleteDevFromCloud(sDevUniqueKey))
                    return bIsDeleted;

                if (LiveExpandView._objLiveExpandView != null)
                    LiveExpandView._objLiveExpandView.DeleteDeviceInLiveDevExpanderUI(sDevUniqueKey);

                // The live list is updated before the playback list; each is skipped when its view
                // has not been created.
                if (PlaybackExpandView._objPlaybackExpandView != null)
                    PlaybackExpandView._objPlaybackExpandView.DeleteDeviceInPlaybackDevExpanderUI(sDevUniqueKey);

                bIsDeleted = true;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            finally
            {
                try
                {
                    // This runs even on the early cloud-failure return above, because that return
                    // sits inside the try. The shown-devices entry is dropped whenever
                    // bIsDeleteFromDeviceDictionary is true.
                    if (bIsDeleteFromDeviceDictionary)
                        _objVMSExpandBarView?.RemoveDeviceFromViewDic(sDevUniqueKey);
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }

            return bIsDeleted;
        }
        #endregion

        #region View Related
        private void UpdateDeviceToViewDic(bool bIsUpdateToPlayUI, ref DeviceInfo objDeviceInfo)
        {
            try
            {
                // Only callers that pass true, the PlayIPCAfterReadDatabase path, change the shown
                // set. GenerateDevToUIContainerMembers passes false and only reaches the finally
                // block.
                if (!bIsUpdateToPlayUI) return;
                ref readonly DevInfoInDb objInfoInDb = ref objDeviceInfo._objBaseInfos._objInfoInDb;
                // The upper-case copy of Mac is stored alongside the original.
                string sUpperMac = objInfoInDb.Mac.ToUpper();

                DevSimpleOperateInfos objSimpleInfos = new DevSimpleOperateInfos()
                {
                    DevMapUniqueKey = objInfoInDb.DevMapUniqueKey,
                    Name = objInfoInDb.Name,
                    Mac = objInfoInDb.Mac,
                    UpperMac = sUpperMac,
                    Uid = objInfoInDb.Uid,
                };

                bool bIsBindCloudChged = false;
                // A new key is added; an existing one is updated in place through CopyDatas, which
                // reports whether the cloud binding changed.
                if (!_dicLastShownDevKeyToSimpleInfo.ContainsKey(objInfoInDb.DevMapUniqueKey))
                {
                    _dicLastShownDevKeyToSimpleInfo.TryAdd(objInfoInDb.DevMapUniqueKey, objSimpleInfos);
                }
                else
                {
                    _dicLastShownDevKeyToSimpleInfo[objInfoInDb.DevMapUniqueKey].CopyDatas(ref objSimpleInfos, out bIsBindCloudChged);
                }

                if (bIsBindCloudChged)
                {
                    // Only a change in cloud binding refreshes the cloud message filter.
                    IVYCloudMsgView.NotifyFilterChgByDevNameChged();
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            finally
            {
                try { AccountRelatedUpperMacToDevName(); }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }
        }

        private void RemoveDeviceFromViewDic(string sDevUniqueKey)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey)) return;
                if (_dicLastShownDevKeyToSimpleInfo == null)
                    return;

                foreach (KeyValuePair<string, DevSimpleOperateInfos> dicItem in _dicLastShownDevKeyToSimpleInfo)
                {
                    // Only an exact key match is removed, and the enumeration stops after the
                    // first removal.
                    if (dicItem.Key != sDevUniqueKey) continue;

                    _dicLastShownDevKeyToSimpleInfo.TryRemove(dicItem.Key, out DevSimpleOperateInfos _);
                    break;
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            finally
            {
                try { AccountRelatedUpperMacToDevName(); }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }
        }
        #endregion

        #region Generate New Added Device To UI
        #region Sd Playback
        /// <summary>
        /// 备注
        /// 使用云服务时，需要提醒设备正在进入睡眠的实时状态
        /// </summary>
        public static void PopupLowPowerSleepNoticeUI(string sDevUniqueKeyAboutToDormant, ref PlaybackWndModule objPlaybackWndModule,
            IVYCommonView.Device.HandleReplayLowPowerDevice HandleReplayLowPowerDeviceCallbackFun, IVYCommonView.Device.HandleExitDormantTimer HandleExitDormantTimerCallbackFun)
        {
            // Forwarded unchanged to the SD playback view, with both callbacks.
            try { SdPlaybackExpandView.PopupLowPowerSleepNoticeUI(sDevUniqueKeyAboutToDormant, ref objPlaybackWndModule, HandleReplayLowPowerDeviceCallbackFun, HandleExitDormantTimerCallbackFun); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static void CorrectSdRecordTimeSpan(int nRecordTimeMillionsecs)
        {
            try
            {
                // Dropped silently while the playback expand view does not exist.
                if (PlaybackExpandView._objPlaybackExpandView == null) return;
                PlaybackExpandView._objPlaybackExpandView.CorrectSdRecordTimeSpan(nRecordTimeMillionsecs);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static void GenerateSdFileStyleRecordList(DateTime objBeginTime, ref SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            // Forwards the start time and the caller's list to
            // PlaybackExpandView.GenerateSdRecordList.
            try { PlaybackExpandView.GenerateSdRecordList(objBeginTime, ref listRecord); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static void GenerateCloudFileStyleRecordList(DateTime objBeginTime, ref SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            // Same as the SD variant but builds the cloud record list.
            try { PlaybackExpandView.GenerateCloudRecordList(objBeginTime, ref listRecord); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static void HandleSwitchPbWndSyle(bool bIsForceToRefreshCloudRecords, PlaybackPathType nLastPlaybackPath, PlaybackPathType nPlaybackPathAboutToSet)
        {
            try
            {
                // Switching playback style is ignored until the playback expand view exists.
                if (PlaybackExpandView._objPlaybackExpandView == null) return;
                PlaybackExpandView._objPlaybackExpandView.HandleSwitchPbWndSyle(bIsForceToRefreshCloudRecords, nLastPlaybackPath, nPlaybackPathAboutToSet);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static void ClearFileStylePlaybackList(bool bIsOfflineNotLeavePbCall)
        {
            // Forwarded with the offline flag unchanged.
            try { PlaybackExpandView.ClearFileStylePlaybackList(bIsOfflineNotLeavePbCall); }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        public static bool IsCreatedDevListView()
        {
            bool bIsCreatedDevListView = false;
            try
            {
                // False until the playback expand view exists. GenerateDevToUIContainerMembers
                // polls this before it adds devices.
                if (PlaybackExpandView._objPlaybackExpandView == null) return false;
                bIsCreatedDevListView = PlaybackExpandView._objPlaybackExpandView.IsCreatedDevListView();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return bIsCreatedDevListView;
        }
        #endregion

        #region General UI
        public static void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                // Each list view is renamed only if it exists; the cloud message filter is always
                // told.
                if (LiveExpandView._objLiveExpandView != null)
                    LiveExpandView._objLiveExpandView.RefreshNameByInfos(sDeviceKey, sDevNewShowName);

                if (PlaybackExpandView._objPlaybackExpandView != null)
                    PlaybackExpandView._objPlaybackExpandView.RefreshNameByInfos(sDeviceKey, sDevNewShowName);

                IVYCloudMsgView.NotifyFilterChgByDevNameChged();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void GenerateNewAddedDeviceToUI(bool bIsCalledBySearchDevUI, string sDevUniqueKey,
            out bool bHasCallGenerateNewAddedDeviceToUIThread, UploadDevToCloudCBFun funUploadToCloudCB = null)
        {
            bool bIsNeedToStartTask = false;

            bHasCallGenerateNewAddedDeviceToUIThread = false;
            try
            {
                if (_queueDevKeysGenToPlay == null)
                    _queueDevKeysGenToPlay = new ConcurrentQueue<string>();

                if (_dicDevKeysGenToPlay == null)
                    _dicDevKeysGenToPlay = new ConcurrentDictionary<string, UploadDevToCloudCBFun>();

                // A device already pending is ignored, and its new callback is neither stored nor
                // called.
                if (_dicDevKeysGenToPlay.ContainsKey(sDevUniqueKey)) return;

                // The key is enqueued before the dictionary entry is added; the worker dequeues
                // the key and EliminateGenNewDevToUITask removes the entry.
                _queueDevKeysGenToPlay.Enqueue(sDevUniqueKey);
                _dicDevKeysGenToPlay.TryAdd(sDevUniqueKey, funUploadToCloudCB);

                bool bIsCanBeginTask = ThreadQueueCommonLazyInstance.StartTask(85,
                    GenerateNewAddedDeviceToUISync, ref _objGenDevToUITask);

                // When the task cannot start, the finally block reports failure at once instead of
                // leaving the request pending.
                if (!bIsCanBeginTask)
                {
                    bIsNeedToStartTask = true;
                    return;
                }

                bHasCallGenerateNewAddedDeviceToUIThread = true;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            finally
            {
                try
                {
                    if (bIsNeedToStartTask)
                    {
                        bool bIsOK = false, bHasLoginedAtPlaySync = false;
                        int nResult = 267386888, nCloudResult = 0;
                        string sNotification = string.Empty;
                        // Failure is reported with a fixed result code, which also removes the
                        // pending entry and calls the callback or AddDevContentView with false.
                        EliminateGenNewDevToUITask(sDevUniqueKey, bHasLoginedAtPlaySync, bIsOK, nResult, nCloudResult, sNotification);
                        // TryDequeue removes the oldest queued key and writes it into
                        // sDevUniqueKey.
                        _queueDevKeysGenToPlay.TryDequeue(out sDevUniqueKey);
                    }
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }
        }

        private void GenerateNewAddedDeviceToUISync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            bool bIsOK = false, bHasLoginedAtPlaySync = false;
            // nResult starts at 1. An early return still runs the finally block, so even an empty
            // queue produces a notice with code 1 and an add-path reload.
            int nResult = 1, nCloudResult = 0;
            string sNotification = string.Empty;

            string sDevKeyNeedAdd = string.Empty;
            DeviceInfo objDeviceInfo = null;

            try
            {
                // Each run handles a single queued key.
                if (_queueDevKeysGenToPlay == null || !_queueDevKeysGenToPlay.TryDequeue(out sDevKeyNeedAdd))
                    return;

                if (StringHelper.IsEmpty(ref sDevKeyNeedAdd)) return;
                objDeviceInfo = DeviceInfosModule.FindDevice(sDevKeyNeedAdd);
                if (!DeviceInfo.CheckDevInfoNotNull(ref objDeviceInfo)) return;

                bool bIsCanAccessCloudDevBounding = CloudBusinessModule.IsCanAccess(CloudUsageType.Device);
                DevInfoInDb objDevInfoInDb = null;
                objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb);
                // GuardDeviceLogin logs the device in and replaces objDeviceInfo; the result code
                // picks the branch below.
                objDeviceInfo = DeviceInfoManager.GuardDeviceLogin(objDevInfoInDb.DevMapUniqueKey, ref nResult);
                if (nResult == 267386883)
                    nResult = 0;
                else if (nResult == 3)
                {
                    // A code of 3 opens the credential dialog. Only a successful test login there
                    // turns it into 0; a cancel stops the run with 3 as the reported code.
                    if (!PopupAccountModifyWnd(sDevKeyNeedAdd, ref objDeviceInfo)) return;
                    nResult = 0;
                }

                // Only a genuine success sets the logged-in flag that EliminateGenNewDevToUITask
                // later uses to log out on failure.
                if (nResult == 0)
                    bHasLoginedAtPlaySync = true;
                else if (nResult == 267386885 || nResult == 267386886)
                {
                    // For these two codes the result depends on cloud access. With cloud device
                    // access the run stops with a different code; without it, the device proceeds
                    // as if successful but is not marked as logged in.
                    if (bIsCanAccessCloudDevBounding)
                    {
                        nResult = 267386887;
                        return;
                    }
                    
                    nResult = 0;
                }
                else
                    return;

                if (bIsCanAccessCloudDevBounding)
                {
                    objDeviceInfo._bIsNeedUploadCloud = true;
                    // With cloud access the device must upload successfully. A failure stops the
                    // run with the cloud code and message, which take precedence in the notice.
                    if (!CloudDevBusiness.UploadDevToCloud(ref objDeviceInfo, out nCloudResult, out sNotification))
                        return;
                }

                bool bIsFlag2VMSOnly = false;
                // Only devices that logged in, and uploaded where that applies, are written to the
                // database.
                DevDatabaseManager.InsertNUpdateDeviceRecords(true, bIsFlag2VMSOnly, ref objDeviceInfo._objBaseInfos, "");

                bool bIsNewOfTheDevExplorer = false;
                int nFlagOneMeansTheLastOne = 1;
                // The new device is added under group 0 with the last-device flag set, then passed
                // to GenerateDeviceToPlayUI.
                GenerateDevToUIContainerMembers(bIsNewOfTheDevExplorer, nFlagOneMeansTheLastOne, sDevKeyNeedAdd,
                    objDeviceInfo._objBaseInfos._objInfoInDb.DevOperateUniqueKey, 0L);

                GenerateDeviceToPlayUI(sDevKeyNeedAdd);
                bIsOK = true;
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            finally
            {
                try
                {
                    // Every outcome is reported. The add-path reload then reloads the account data
                    // without rebuilding the lists.
                    EliminateGenNewDevToUITask(sDevKeyNeedAdd, bHasLoginedAtPlaySync, bIsOK, nResult, nCloudResult, sNotification);
                    bool bIsCallByBKGWorker = false, bIsCallFromDeviceAddUINewAddAction = true;
                    EnsureDevListNPlayLogicInMutex(bIsCallByBKGWorker, bIsCallFromDeviceAddUINewAddAction);
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }

            return;
        }

        private void EliminateGenNewDevToUITask(string sDevUniqueKey, bool bHasLoginedAtPlaySync, bool bIsOK, int nResult, int nCloudResult, string sNotification)
        {
            try
            {
                UploadDevToCloudCBFun funUploadToCloudCB = null;
                // Removing the pending entry frees the key for a later request and retrieves that
                // request's callback.
                if (!StringHelper.IsEmpty(ref sDevUniqueKey)) _dicDevKeysGenToPlay.TryRemove(sDevUniqueKey, out funUploadToCloudCB);
                // A device that logged in but did not finish is logged out for play.
                if (bHasLoginedAtPlaySync
                    && !bIsOK) DeviceInfoManager.LogoutDevice(LoginMode.LoginForPlay, sDevUniqueKey, false);

                // A notice is raised on every outcome, including success with code 0.
                PopupGenDevToUIResultNotice(nResult, nCloudResult, sNotification);
                if (funUploadToCloudCB == null)
                    AddDevContentView.SetLoginResult(bIsOK);
                else funUploadToCloudCB(bIsOK);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private bool PopupAccountModifyWnd(string sDevUniqueKey, ref DeviceInfo objDeviceInfo)
        {
            bool bIsOK = false;
            DevBaseInfos objBaseInfos;

            try
            {
                objBaseInfos = objDeviceInfo._objBaseInfos;
                // The modal dialog runs on the UI thread while this worker blocks in Invoke until
                // it closes.
                UIDispatchItem.Dispatcher.Invoke(() =>
                {
                    ModifyAccountView objModifyAccView = new ModifyAccountView(sDevUniqueKey, objBaseInfos, AccountModifyType.HandleDeviceWarnInfo);
                    objModifyAccView.ShowDialog();
                    bIsOK = objModifyAccView._bHasTestLoginSuccess;
                });
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

            return bIsOK;
        }

        private void PopupGenDevToUIResultNotice(int nResult, int nCloudResult, string sNotification)
        {
            try
            {
                // BeginInvoke returns at once; the notice appears when the UI is idle.
                UIDispatchItem.Dispatcher.BeginInvoke(new Action(() =>
                {
                    VMSTaskType nType = VMSTaskType.DefaultTask;
                    // A non-zero cloud code replaces the device result and switches the task type.
                    // Message text, when present, is shown instead of a translated code.
                    if (nCloudResult != 0)
                    {
                        nResult = nCloudResult;
                        nType = VMSTaskType.CloudUploadDevTask;
                    }

                    if (StringHelper.IsEmpty(ref sNotification))
                        NotificationViewModule.TranslateSDKErrorToNotify(nType, nResult, 0);
                    else
                        NotificationViewModule.TranslateMsgToNotify(nType, sNotification, 0);
                }), DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private void GenerateDeviceToPlayUI(string sDevUniqueKey)
        {
            DeviceInfo objDeviceInfo = null;
            try
            {
                DevInfoInDb objDevInfoInDb = null;
                objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                objDeviceInfo?.GetDevInfoInDb(ref objDevInfoInDb);
                if (objDeviceInfo == null || objDevInfoInDb == null) return;

                long nDevBelongToGroupID = 1L;
                long nMoveToGroupID = 0L;
                int nMoveToGroupIndex = objDevInfoInDb.DevGroupIndex;

                // Both Invoke calls block this worker, first for the playback list and then for
                // the live list.
                PlaybackExpandBarGrid.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (PlaybackExpandView._objPlaybackExpandView != null)
                            PlaybackExpandView._objPlaybackExpandView.GenerateToDeviceListUI(ref objDeviceInfo);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }, DispatcherPriority.ApplicationIdle);

                LiveExpandBarGrid.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (LiveExpandView._objLiveExpandView != null)
                            LiveExpandView._objLiveExpandView.GenerateDeviceToPlayUI(nDevBelongToGroupID, nMoveToGroupID, nMoveToGroupIndex, sDevUniqueKey);
                    }
                    catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
                }, DispatcherPriority.ApplicationIdle);

                DevInfoInDb objDevInfo = new DevInfoInDb() { DevMapUniqueKey = sDevUniqueKey };
                ConcurrentDictionary<string, DevInfoInDb> devDic = new ConcurrentDictionary<string, DevInfoInDb>();
                // A one-entry dictionary with a record carrying only the map key reuses
                // AddDbDevToDictionary. Since the device is already registered it is revived, not
                // rebuilt.
                devDic.TryAdd(string.Empty, objDevInfo);
                Dictionary<DevInfoInPlayer, DevBaseInfos> dicDatabaseDevicesToPlay = new Dictionary<DevInfoInPlayer, DevBaseInfos>();
                AddDbDevToDictionary(ref devDic, ref dicDatabaseDevicesToPlay);

                bool bIsForceToPlay = true;
                // This puts the device into the shown-devices dictionary, and a low-power IPC also
                // gets a wake-up request.
                PlayIPCAfterReadDatabase(bIsForceToPlay, ref dicDatabaseDevicesToPlay);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }

        private int GenerateDevToUIContainerMembers(bool bIsLocalToCloudDevice, int nFlagOneMeansIsTheLastDevice, string sDevUniqueKey,
            string sDevOperateUniqueKey, long nGroupAboutToBound)
        {
            int nResult = -1;
            DeviceInfo objDeviceInfo = null;
            try
            {
                DevInfoInDb objDevInfoInDb = null;
                objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                objDeviceInfo?.GetDevInfoInDb(ref objDevInfoInDb);
                if (objDeviceInfo == null || objDevInfoInDb == null) return -1;

                int nWaitLoadContainerCount = 50;
                // The pre-decrement makes 49 the most passes. That is about 9.8 seconds of 200 ms
                // sleeps before the device is added to whichever views exist.
                while (!IsCreatedDevListView() && (--nWaitLoadContainerCount > 0 && !_bIsExit))
                    Thread.Sleep(200);

                // Only a last-device flag of exactly 1 reaches the list views as true.
                bool bIsFlag2 = (nFlagOneMeansIsTheLastDevice == 1);
                try
                {
                    // Local-to-cloud devices skip the playback list, while every device goes to
                    // the live list.
                    if (!bIsLocalToCloudDevice && PlaybackExpandView._objPlaybackExpandView != null)
                        PlaybackExpandView._objPlaybackExpandView.GenerateDeviceToPlayMembers(bIsFlag2, nGroupAboutToBound, objDevInfoInDb.DevGroupIndex, sDevUniqueKey);
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }

                try
                {
                    if (LiveExpandView._objLiveExpandView != null)
                        LiveExpandView._objLiveExpandView.GenerateDeviceToPlayMembers(bIsFlag2, nGroupAboutToBound, objDevInfoInDb.DevGroupIndex, sDevUniqueKey);
                }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            finally
            {
                // Passing false means UpdateDeviceToViewDic returns before it touches the
                // shown-devices dictionary.
                try { UpdateAtAddDevToUIList(false, ref objDeviceInfo); }
                catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            }

            return nResult;
        }

        private void UpdateAtAddDevToUIList(bool bIsUpdateToPlayUI, ref DeviceInfo objDeviceInfo)
        {
            try
            {
                // Guards the dereference of base infos, which UpdateDeviceToViewDic performs
                // without checks.
                if (objDeviceInfo == null || objDeviceInfo._objBaseInfos == null) return;
                UpdateDeviceToViewDic(bIsUpdateToPlayUI, ref objDeviceInfo);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion
        #endregion

        #region Global Event
        private void HandleReloadUI(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only a change that DialogHelperEx.IsUIChgEnableAbilityToTrue accepts goes on to
                // set up the playback bar; any other change returns here.
                if (!DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e)) return;
                // The first shown playback bar opens on the default source.
                if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule) &&
                    objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.NonePath)
                    objPlaybackUICtrlModule._PlaybackPathTypeForShow = PlaybackUICtrlModule._nDefaultPbPath;
                // The cloud playback bar is shown after the default source has been set, so it
                // opens on a real source.
                PlaybackExpandView.ShowCloudPlaybackBarUI();
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        #endregion
        #endregion
        #endregion
    }
}

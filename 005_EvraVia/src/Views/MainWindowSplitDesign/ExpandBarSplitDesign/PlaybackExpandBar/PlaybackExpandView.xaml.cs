/*
 * Acts as the hub of the playback expand bar: it keeps the latest instance in a static field so
 * that static entry points can reach it, and it passes device add, rename and delete requests on
 * to the cloud, normal, NVR and SD playback device lists. Device additions are queued by
 * GenerateDeviceToPlayMembers and drained on the UI dispatcher at background priority. A static
 * concurrent dictionary of device keys stops the same device from being added twice, and deleting
 * a device removes its key so it can be added again. Switching the playback path clears the list
 * of the path being left, sets the double-click mode, and for the cloud path resets and
 * re-searches cloud records. Every method catches exceptions and passes them to
 * ExceptionHelper.ExceptionParser.
 */
using CyvaRia.SDKHelper;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.Views.DIYViews;
using EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.Views.PlaybackDevList;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.WebModule;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar
{
    /// <summary>
    /// PlaybackExpandView.xaml 的交互逻辑
    /// </summary>
    public partial class PlaybackExpandView : UserControl
    {
        /// <summary>
        /// Stores this instance in the static reference right after InitializeComponent, so static
        /// helpers such as SetWaitAWhileMask can reach the control before it is loaded. If
        /// InitializeComponent throws, the reference is not set.
        /// </summary>
        public PlaybackExpandView()
        {
            try
            {
                this.InitializeComponent();
                PlaybackExpandView._objPlaybackExpandView = this;
            }
            catch(Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the static reference again on load, so the most recently loaded instance is the one
        /// the static methods act on. It then applies the cloud bar visibility.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackExpandView._objPlaybackExpandView = this;
                this.ShowCloudPlaybackBar();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Static entry point for other views. It does nothing until an instance has been
        /// constructed or loaded.
        /// </summary>
        public static void ShowCloudPlaybackBarUI()
        {
            try
            {
                if (null == PlaybackExpandView._objPlaybackExpandView)
                {
                    return;
                }

                PlaybackExpandView._objPlaybackExpandView.ShowCloudPlaybackBar();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The cloud playback access check runs on the calling thread, but all UI changes are
        /// queued with BeginInvoke at ApplicationIdle priority, so this method returns before the
        /// column width or DataContext has changed.
        /// </summary>
        public void ShowCloudPlaybackBar()
        {
            try
            {
                bool bHasDeviceServiceAbility = CloudBusinessModule.IsCanAccess(CloudUsageType.Playback);
                this.CloudPlaybackDefineItem.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // DataContext is set only when the module instance is obtained; otherwise the
                    // control keeps its previous DataContext.
                    if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out this._objPlaybackUICtrlModule))
                    {
                        this.DataContext = this._objPlaybackUICtrlModule;
                    }

                    // 是否需要显示云服务
                    if (!bHasDeviceServiceAbility ||
                        false == IVYPublishDefines._bIsShowCloudUI)
                    {
                        this.CloudPlaybackDefineItem.Width = new GridLength(0);
                    }
                    else
                    {
                        this.CloudPlaybackDefineItem.Width = new GridLength(1, GridUnitType.Star);
                    }

                    if (null != this._objPlaybackUICtrlModule)
                    {
                        // The cloud service flag uses its own access check (CloudServiceView),
                        // separate from the Playback check that controls the column width above.
                        this._objPlaybackUICtrlModule._IsShowCloudServiceUI = CloudBusinessModule.IsCanAccess(CloudUsageType.CloudServiceView);
                    }
                }), DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Falls back to NVRPath when the UI control module instance cannot be obtained or an
        /// exception occurs, so callers always receive a defined path.
        /// </summary>
        static private void GetPlaybackPathType(out PlaybackPathType nPlaybackPathType)
        {
            nPlaybackPathType = PlaybackPathType.NVRPath;
            try
            {
                if (false == PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
                {
                    return;
                }

                nPlaybackPathType = objPlaybackUICtrlModule._PlaybackPathTypeForShow;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns the SD device keys only when the displayed path is SdPath. Every other path,
        /// including the NVRPath fallback, returns null, so callers must handle null.
        /// </summary>
        static public List<DeviceViewKeys> GetPlaybackDevKeys()
        {
            try
            {
                GetPlaybackPathType(out PlaybackPathType nPlaybackPathType);
                if (PlaybackPathType.SdPath == nPlaybackPathType)
                {
                    return SdPlaybackExpandView.GetPlaybackDevKeys();
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return null;
        }

        /// <summary>
        /// Reads a static flag of NVRPbDevListView, so the answer is the same for every instance of
        /// this view.
        /// </summary>
        public bool IsCreatedDevListView()
        {
            try
            {
                return NVRPbDevListView._bIsCreated;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// Returns -1 only for a null key and 0 in every other case, even when the key was never
        /// tracked or a list deletion threw. Removing the key from _dicPlaybackDevs first lets
        /// GenerateToDeviceListUI add the same device again later.
        /// </summary>
        public int DeleteDeviceInPlaybackDevExpanderUI(string sDeviceKey)
        {
            try
            {
                if (null == sDeviceKey)
                {
                    return -1;
                }

                if (_dicPlaybackDevs.ContainsKey(sDeviceKey))
                {
                    _dicPlaybackDevs.TryRemove(sDeviceKey, out bool _);
                }

                // Invoke is synchronous, so all four device lists are updated before this method
                // returns. The inner try keeps an exception from one list out of the outer catch,
                // but the lists after the failing one are then skipped.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // 云录像播放的设备列表
                        CloudPbDevListView.DeleteDeviceInPlayback(sDeviceKey);
                        // 默认设备列表
                        NormalPbDevListView.DeleteDeviceInPlayback(sDeviceKey);
                        // NVR设备列表（设备录像查看）
                        NVRPbDevListView.DeleteDeviceInPlayback(sDeviceKey);
                        // 局域网 Sd 卡设备列表
                        SdPbDevListView.DeleteDeviceInPlayback(sDeviceKey);
                    }
                    catch (Exception ex)
                    {
                        CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return 0;
        }

        /// <summary>
        /// Order matters here. First the file-style list of the path being left is cleared, then
        /// the double-click mode is set, then the cloud record state is updated, and finally the
        /// colour notice is switched. For example, Cloud to NVR clears the cloud list, calls
        /// HandlePlaybackDbClick(true) and sets _DevNoCloudRecordUI to false.
        /// </summary>
        public void HandleSwitchPbWndSyle(bool bIsForceToRefreshCloudRecords, PlaybackPathType nLastPlaybackPath, PlaybackPathType nPlaybackPathAboutToSet)
        {
            try
            {
                // Nothing is changed when the main module cannot proceed, including clearing the
                // old path's list.
                if (false == MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }

                if (PlaybackPathType.SdPath == nLastPlaybackPath &&
                    PlaybackPathType.SdPath != nPlaybackPathAboutToSet)
                {
                    // 将局域网 SD 卡录像列表清空
                    SdPlaybackExpandView.ClearFileStylePlaybackList();
                }

                if (PlaybackPathType.CloudPath == nLastPlaybackPath &&
                    PlaybackPathType.CloudPath != nPlaybackPathAboutToSet)
                {
                    // 将云录像列表清空
                    CloudPlaybackExpandView.ClearFileStylePlaybackList();
                }

                // NVRPath and CloudFlowSubUser pass true and SdPath and CloudPath pass false. The
                // call is made only when the path actually changes, and other enum values make no
                // call.
                switch (nPlaybackPathAboutToSet)
                {
                    case PlaybackPathType.CloudFlowSubUser:
                    case PlaybackPathType.NVRPath:
                        {
                            if (nPlaybackPathAboutToSet != nLastPlaybackPath)
                            {
                                PlaybackVideoList._objPlaybackVideoList.HandlePlaybackDbClick(true);
                            }
                        }
                        break;

                    case PlaybackPathType.SdPath:
                    case PlaybackPathType.CloudPath:
                        {
                            if (nPlaybackPathAboutToSet != nLastPlaybackPath)
                            {
                                PlaybackVideoList._objPlaybackVideoList.HandlePlaybackDbClick(false);
                            }
                        }
                        break;
                }

                if (PlaybackPathType.CloudPath != nPlaybackPathAboutToSet)
                {
                    // 只有在云录像查询路径时，才需要刷新绑定设备时的无录像相关信息
                    objMainWindowModule._DevNoCloudRecordUI = false;
                }
                else
                {
                    // Cloud records are refreshed when forced or when arriving from another path.
                    // For example, Cloud to Cloud without force sets the flag to false and skips
                    // both the reset and the search, while NVR to Cloud resets the timeline and
                    // searches again.
                    bool bNeedRefreshCloudRecordInfos
                        = bIsForceToRefreshCloudRecords ||
                        (nPlaybackPathAboutToSet != nLastPlaybackPath);

                    // 切换播放方式时，重置是否显示设备无录像信息
                    objMainWindowModule._DevNoCloudRecordUI = bNeedRefreshCloudRecordInfos;
                    if (bNeedRefreshCloudRecordInfos)
                    {
                        // 重设时间轴绑定的云录像信息
                        objMainWindowModule.ResetCloudPlaybackUI();

                        // 设备点击录像查询
                        CloudPlaybackExpandView.AutoSearchDevCloudRecords();
                    }
                }
                // Runs for every target path once the lists and flags above have been updated.
                PlaybackControlerView.SwitchCloudColorNotice(nPlaybackPathAboutToSet);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// All playback is stopped before the search starts. Both ref arguments are passed straight
        /// to StartSearchRecordList, which may update them for the caller.
        /// </summary>
        static public void HandleSearchRecord(SearchUIRecordType nRecordType, PlaybackPathType nPlaybackPathType, DateTime objSearchBTime, DateTime objSearchETime, ref bool bHasBeginThread, ref List<DeviceViewKeys> listNeedSearchDeviceList)
        {
            try
            {
                PlaybackCtrlView.StopAllPlayback(true, true);

                PlaybackControlerView.StartSearchRecordList(nPlaybackPathType, nRecordType, objSearchBTime, objSearchETime, listNeedSearchDeviceList, ref bHasBeginThread);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Assigned by the constructor and the Loaded handler; the code shown never clears it.
        /// </summary>
        static public PlaybackExpandView _objPlaybackExpandView = null;

        /// <summary>
        /// Shows the backdrop grid and then the wait mask. RemoveWaitAWhileMask undoes both, and
        /// both methods do nothing when no instance exists.
        /// </summary>
        static public void SetWaitAWhileMask()
        {
            try
            {
                if (null == _objPlaybackExpandView)
                {
                    return;
                }

                DialogHelper.RefreshUIVisibility(_objPlaybackExpandView.SyncStatusMaskBKCGrid, true, false, 0.4);
                _objPlaybackExpandView.SyncStatusMaskGrid.SetWaitAWhileMask(0);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        static public void RemoveWaitAWhileMask(int nResult)
        {
            try
            {
                if (null == _objPlaybackExpandView)
                {
                    return;
                }

                // The ref local aliases the static field, so it refers to the same instance that
                // the null check above tested.
                ref PlaybackExpandView objPlaybackExpandView = ref _objPlaybackExpandView;
                DialogHelper.RefreshUIVisibility(objPlaybackExpandView.SyncStatusMaskBKCGrid, false, false, 0.4);
                objPlaybackExpandView.SyncStatusMaskGrid.RemoveWaitAWhileMask(false, nResult, 0);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance. Keys are DevMapUniqueKey values and the bool
        /// value is always true; only the presence of a key matters.
        /// </summary>
        static private readonly ConcurrentDictionary<string, bool> _dicPlaybackDevs = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Each call enqueues one entry, but draining is scheduled only when bIsNeedRefreshToUI is
        /// true. Callers can therefore queue several devices with false and trigger one UI pass
        /// with a final true. The queue is re-created if it is null.
        /// </summary>
        public void GenerateDeviceToPlayMembers(bool bIsNeedRefreshToUI, long nGroupId, int nIndexInGroup, string sDevUniqueKey)
        {
            try
            {
                if (null == this._queueDevUniqueKeyToGroupId)
                {
                    this._queueDevUniqueKeyToGroupId = new ConcurrentQueue<DevInfosToGenUI>();
                }

                // Group id and index are stored with the entry, but the drain step uses only
                // _sDevUniqueKey.
                this._queueDevUniqueKeyToGroupId.Enqueue(new DevInfosToGenUI() { _nGroupId = nGroupId, _nIndexInGroup = nIndexInGroup, _sDevUniqueKey = sDevUniqueKey });
                if (bIsNeedRefreshToUI)
                {
                    ThreadQueueCommonLazyInstance.StartTask(5, GenerateDeviceToLiveListUISync, ref _objGenDevToUITask);
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Queued to the UI dispatcher at Background priority and always reports false for clearing
        /// the thread's tasks, so the task queue keeps its other work.
        /// </summary>
        private void GenerateDeviceToLiveListUISync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DevInfosToGenUI objParam = new DevInfosToGenUI();
                    // objParam starts non-null so the loop is entered. A failed TryDequeue sets it
                    // to null, and the continue then re-checks the condition and ends the loop
                    // once the queue is empty.
                    while (null != objParam)
                    {
                        if (false == this._queueDevUniqueKeyToGroupId.TryDequeue(out objParam) || null == objParam)
                        {
                            continue;
                        }

                        DevInfoInDb objDevInfoInDb = null;
                        DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(objParam._sDevUniqueKey);
                        objDeviceInfo?.GetDevInfoInDb(ref objDevInfoInDb);

                        // Devices that are no longer known, or that have no database info, are
                        // skipped without being marked in _dicPlaybackDevs.
                        if (null == objDeviceInfo ||
                            null == objDevInfoInDb)
                        {
                            continue;
                        }

                        this.GenerateToDeviceListUI(ref objDeviceInfo);
                    }
                }), DispatcherPriority.Background
                    );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return;
        }

        /// <summary>
        /// A device counts as NVR when its SDK type is MonitoringPcIp, NVRIp or NvrDemoIp. NVR
        /// devices go to the NVR list, all others go to the SD and cloud lists, and every device
        /// goes to the normal list.
        /// </summary>
        public void GenerateToDeviceListUI(ref DeviceInfo objDeviceInfo)
        {
            try
            {
                if (null == objDeviceInfo)
                {
                    return;
                }

                int nChannels = objDeviceInfo._objBaseInfos.GetDevChannels();
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                objDeviceInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                DevInfoInDb objDevInfoInDb = null;
                objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb);
                bool bIsNVRDevice = SDKDefinedDevType.MonitoringPcIp == objDevFlagsFromVMS._nSDKDefinedDevType ||
                    SDKDefinedDevType.NVRIp == objDevFlagsFromVMS._nSDKDefinedDevType ||
                    SDKDefinedDevType.NvrDemoIp == objDevFlagsFromVMS._nSDKDefinedDevType;  /*判断设备是否是NVR设备*/
                // A key that is already present means the device is already in the lists. Only
                // DeleteDeviceInPlaybackDevExpanderUI removes keys, so a device is added at most
                // once until it is deleted.
                if (_dicPlaybackDevs.ContainsKey(objDevInfoInDb.DevMapUniqueKey))
                {
                    return;
                }

                _dicPlaybackDevs.TryAdd(objDevInfoInDb.DevMapUniqueKey, true);

                if (bIsNVRDevice)
                {
                    // 设备录像查看设备列表
                    NVRPbDevListView.GeneratePlaybackDevList(nChannels, objDevFlagsFromVMS._nSDKDefinedDevType, ref objDevInfoInDb);
                }
                else
                {
                    // SD 卡录像查看设备列表
                    SdPbDevListView.GeneratePlaybackDevList(ref objDevInfoInDb);
                    // 云录像查看列表
                    CloudPbDevListView.GeneratePlaybackDevList(ref objDevInfoInDb);
                }

                // 默认设备列表
                NormalPbDevListView.GeneratePlaybackDevList(bIsNVRDevice, nChannels, objDevFlagsFromVMS._nSDKDefinedDevType, ref objDevInfoInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Unlike deletion, the rename runs on the calling thread and is not marshalled to the
        /// dispatcher.
        /// </summary>
        public void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                // 云录像播放的设备列表
                CloudPbDevListView.RefreshDevNewName(sDeviceKey, sDevNewShowName);
                // 默认设备列表
                NormalPbDevListView.RefreshDevNewName(sDeviceKey, sDevNewShowName);
                // NVR设备列表（设备录像查看）
                NVRPbDevListView.RefreshDevNewName(sDeviceKey, sDevNewShowName);
                // 局域网 Sd 卡设备列表
                SdPbDevListView.RefreshDevNewName(sDeviceKey, sDevNewShowName);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Passed by ref to ThreadQueueCommonLazyInstance.StartTask, which manages the task
        /// instance held here.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objGenDevToUITask = null;
        private ConcurrentQueue<DevInfosToGenUI> _queueDevUniqueKeyToGroupId = new ConcurrentQueue<DevInfosToGenUI>();

        private EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule _objPlaybackUICtrlModule = null;

        /// <summary>
        /// Proceeds only when the property change enables the UI and the main module can proceed.
        /// The SD search type is reset before the cloud bar visibility is re-applied.
        /// </summary>
        private void HandleReloadUI(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (false == DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e))
                {
                    return;
                }
                if (false == MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    return;
                }

                SdPlaybackExpandView.InitSearchType();

                this.ShowCloudPlaybackBar();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Forwards the play index to the SD playback view.
        /// </summary>
        public static void SetSdRecordPlayIndex(int nPlayIndex)
        {
            try
            {
                SdPlaybackExpandView.SetPlayIndex(nPlayIndex);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns the SD playback list, or null if the lookup throws.
        /// </summary>
        public static ObservableCollection<FileStyleRecordInfos> GetFileStyleRecordInfos()
        {
            try
            {
                return SdPlaybackExpandView.GetSdPlaybackList();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return null;
        }

        /// <summary>
        /// Forwards the corrected SD record length in milliseconds to the SD playback view.
        /// </summary>
        public void CorrectSdRecordTimeSpan(int nRecordTimeMillionsecs)
        {
            try
            {
                SdPlaybackExpandView.CorrectSdRecordTimeSpan(nRecordTimeMillionsecs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The caller's sorted list is filled by the SD playback view through the ref parameter.
        /// </summary>
        public static void GenerateSdRecordList(DateTime objBeginTime, ref SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            try
            {
                SdPlaybackExpandView.GenerateSdRecordList(objBeginTime, ref listRecord);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Same as GenerateSdRecordList, but the cloud playback view fills the list.
        /// </summary>
        public static void GenerateCloudRecordList(DateTime objBeginTime, ref SortedList<DateTime, DevPlaybackInfos> listRecord)
        {
            try
            {
                CloudPlaybackExpandView.GenerateCloudRecordList(objBeginTime, ref listRecord);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The SD list is always cleared. The cloud list is cleared only when
        /// bIsOfflineNotLeavePbCall is false, so passing true keeps the cloud records.
        /// </summary>
        public static void ClearFileStylePlaybackList(bool bIsOfflineNotLeavePbCall)
        {
            try
            {
                // 将局域网 SD 卡录像列表清空
                SdPlaybackExpandView.ClearFileStylePlaybackList();

                // 将云录像列表清空
                if (false == bIsOfflineNotLeavePbCall)
                {
                    CloudPlaybackExpandView.ClearFileStylePlaybackList();
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

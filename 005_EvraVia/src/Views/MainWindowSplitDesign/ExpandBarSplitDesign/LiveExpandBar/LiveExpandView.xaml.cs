/*
 * Builds and maintains the live device list: group views go into one of two grid panels, the list
 * is rebuilt on database login and account switch, and device entries are queued for generation on
 * a worker task. Group id 0 is the default group and id 1 the local-to-cloud group. Their views
 * are cached in fields and reused across rebuilds; every other id gets a fresh view each time.
 * HandleRebuildGroupTree makes sure the default group record exists in the database before the UI
 * is rebuilt on the dispatcher, and builds the default group before all others. The two
 * dictionaries, keyed by group id string, record which panel items and rows exist so that a later
 * rebuild can delete them. Static members expose the most recently constructed instance to callers
 * that have no reference to it.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using EvraVia.Views.DeviceInfoRelated;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CyvaRia;
using EvraVia.Views;

using VMSDatabase.Model.Database;

using EvraVia.ViewsModule;
using EvraVia.Model;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.Views.AddDevice;
using EvraVia.Views.DeviceRelatedSet;

namespace EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.LiveExpandBar
{
    /// <summary>
    /// LiveExpandView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveExpandView : UserControl
    {
        /// <summary>
        /// Task handle passed by ref to ThreadQueueCommonLazyInstance.StartTask, which keeps it
        /// here, so repeated calls to GenerateDeviceToPlayMembers share one stored handle instead
        /// of each starting from null.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objGenDevToUITask = null;
        /// <summary>
        /// Pending device-to-UI jobs. GenerateDeviceToPlayMembers enqueues them from any thread and
        /// GenerateToDeviceListUISync drains them on the worker, so the queue must stay
        /// thread-safe.
        /// </summary>
        private ConcurrentQueue<DevInfosToGenUI> _queueDevUniqueKeyToGroupId;
        /// <summary>
        /// Panel items keyed by group id as a string ("0", "1", or the creation ticks of a user
        /// group), filled by DialogHelper.AddItemToUIList from AddGroupToList.
        /// </summary>
        private ConcurrentDictionary<string, UIElement> _dicUIElement;
        /// <summary>
        /// Grid rows keyed the same way as _dicUIElement. DeleteAllGroupsBeforeRebuildUI walks
        /// these keys to find the groups to tear down, and DeleteGroupInLive collapses the row of a
        /// deleted group.
        /// </summary>
        private ConcurrentDictionary<string, RowDefinition> _dicDeviceTableListRow;

        public LiveExpandView()
        {
            // Collections are created before InitializeComponent, so they exist even when XAML
            // loading throws and the catch below swallows the error.
            _queueDevUniqueKeyToGroupId = new ConcurrentQueue<DevInfosToGenUI>();
            _dicUIElement = new ConcurrentDictionary<string, UIElement>();
            _dicDeviceTableListRow = new ConcurrentDictionary<string, RowDefinition>();

            try
            {
                InitializeComponent();
                // Set only after InitializeComponent succeeds. Each new instance overwrites the
                // static, so the static entry points act on the latest view that loaded its XAML.
                _objLiveExpandView = this;
            }
            catch (Exception objEx)
            {
                // The exception is handed to the shared handler and not rethrown, so a failed XAML
                // load still yields an instance, but _objLiveExpandView keeps its previous value.
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }

        }

        /// <summary>
        /// Reference used by ResetGroupAtSwitchAccount and RefreshIfIsCloudLogined. Until a view
        /// has been constructed it is null, and those calls do nothing.
        /// </summary>
        public static LiveExpandView _objLiveExpandView = null;
        /// <summary>
        /// Set to true after the first rebuild pass. Nothing in this class sets it back to false.
        /// </summary>
        public static bool _bIsGroupLoaded = false;

        /// <summary>
        /// call at swith-account
        /// </summary>
        public static void ResetGroupAtSwitchAccount()
        {
            try
            {
                // Before any view exists there is no UI to rebuild. The database default group is
                // not ensured on this path either, because EnsureDefaultGroupInDb runs only inside
                // HandleRebuildGroupTree.
                if (_objLiveExpandView == null)
                {
                    return;
                }

                _objLiveExpandView.HandleRebuildGroupTree();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// handle at db login and swith-account logined
        /// </summary>
        private void HandleRebuildGroupTree()
        {
            try
            {
                // Runs on the calling thread before the UI work, so the group list queried inside
                // the dispatcher call already holds the default group record.
                EnsureDefaultGroupInDb();

                // Invoke is synchronous: the caller waits until the UI thread has deleted and
                // regenerated every group, and only then is _bIsGroupLoaded set.
                LiveDeviceListWiew.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            try
                            {
                                // The order matters. Old groups are removed first so their devices
                                // fall back to the default group. The default group is then built
                                // so it takes its row before the others. listGroupInfos is filled
                                // by the query step and read by the next step.
                                DeleteAllGroupsBeforeRebuildUI();
                                List<GroupInfosInDb> listGroupInfos = null;
                                QueryGroupsNInitDefaultGroupUI(ref listGroupInfos);
                                InitOtherGroupsInUI(ref listGroupInfos);
                            }
                            catch (Exception objEx)
                            {
                                ExceptionHelper.ExceptionParser(false, ref objEx, true);
                            }
                        }));

                // Set even when the dispatcher lambda failed, because its own catch absorbs the
                // exception and Invoke returns normally.
                _bIsGroupLoaded = true;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// handle at app-start | if idbloginmode changed
        /// </summary>
        private void EnsureDefaultGroupInDb()
        {
            try
            {
                // A positive count means a record with key 0 already exists. Zero or a negative
                // value falls through to the insert below.
                long nExistsGroup = DevGroupUniqueModule.IsExistsGroup(0);
                if (nExistsGroup > 0)
                {
                    //Default-group already exists
                    return;
                }

                // Default group record with creation ticks 0 as its fixed key, always expanded,
                // with zeroed counters and show index.
                GroupInfosInDb objGroup = new GroupInfosInDb()
                {
                    CreateTimeTicks = 0, /* fixed primary keys */
                    Name = LanguageDefines._sDefaultGroupName,
                    TotalDevNums = 0,
                    OnlineDevNums = 0,
                    UIShowIndex = 0,
                    GroupLevel = 0,
                    IsExpand = true
                };

                // Parent is set to its own key (0), so the default group is its own top-level
                // parent.
                objGroup.GroupParent = objGroup.CreateTimeTicks;

                DevGroupUniqueModule.InsertNUpdateGroupRecords(false, ref objGroup);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// handle at db login | switch-account
        /// </summary>
        private void DeleteAllGroupsBeforeRebuildUI()
        {
            try
            {
                // Passed unchanged into DeleteGroupInLive. There it is also negated for the first
                // argument of HandleMoveDevBetweenGroupsUI, so a rebuild and a user delete pass
                // opposite values.
                bool bIsDeleteAtRebuildGroupTree = true;

                // Keys are group id strings, converted back with Convert.ToInt64 (e.g. "637"
                // becomes 637). Key "0" reaches DeleteGroupInLive, which returns at once, so the
                // default group's devices and row survive the rebuild.
                foreach (KeyValuePair<string, RowDefinition> pair in _dicDeviceTableListRow)
                {
                    // The local-to-cloud group (id 1) is kept in LocalCamera mode, so its devices
                    // never fall back to the default group.
                    if (pair.Key == "1" && VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                    {
                        continue;
                    }

                    // Entries are not removed from _dicDeviceTableListRow, so a key deleted here
                    // is visited again by the next rebuild. For a group already gone,
                    // GetDevGroupInfoView returning null ends that call.
                    DeleteGroupInLive(Convert.ToInt64(pair.Key), bIsDeleteAtRebuildGroupTree);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }

        }

        /// <summary>
        /// handle at db login | switch-account
        /// </summary>
        private void QueryGroupsNInitDefaultGroupUI(ref List<GroupInfosInDb> listGroupInfos)
        {
            try
            {
                // If the singleton or its module is missing, listGroupInfos keeps the value the
                // caller passed in, which is null from HandleRebuildGroupTree.
                if (DevGroupUniqueModuleSingleton.Instance != null &&
                    DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule != null)
                {
                    listGroupInfos = DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule.GetDevGroups();
                }

                // Expanded by default. The stored IsExpand of the ticks-0 record overrides it when
                // that record is in the list.
                bool bIsExpand = true;

                //Default-group must be first built if exists in db
                foreach (GroupInfosInDb objGroup in listGroupInfos)
                {
                    if (objGroup.CreateTimeTicks == 0)
                    {
                        bIsExpand = objGroup.IsExpand;
                        break;
                    }
                }

                // The default group is generated even when the list has no ticks-0 record. Its
                // name always comes from LanguageDefines and never from the database row.
                GenerateDevGroupToListUI(LanguageDefines._sDefaultGroupName,
                    0/* fixed primary keys */,
                    bIsExpand);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// handle at db login | switchaccount
        /// </summary>
        private void InitOtherGroupsInUI(ref List<GroupInfosInDb> listGroupInfos)
        {
            try
            {
                //handle group
                foreach (GroupInfosInDb objGroup in listGroupInfos)
                {
                    try
                    {
                        string sName = objGroup.Name;
                        // Records with an empty name are skipped and get no view. One bad record
                        // is caught per iteration, so the remaining groups are still built.
                        if (StringHelper.IsEmpty(ref sName))
                        {
                            continue;
                        }

                        // The default group was already generated by
                        // QueryGroupsNInitDefaultGroupUI; generating it again here would only
                        // refresh the cached view.
                        if (objGroup.CreateTimeTicks == 0)
                        {
                            //skip default-group
                            continue;
                        }

                        GenerateDevGroupToListUI(objGroup.Name,
                            objGroup.CreateTimeTicks,
                            objGroup.IsExpand);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }

                // Group 1 is not read from the database. It is created only in local login mode,
                // always expanded, with a name from LanguageDefines.
                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    //Create fixed local to cloud group
                    GenerateDevGroupToListUI(LanguageDefines._objLocalDevice.ToString(), 1, true);
                }

            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        /// <summary>
        /// Cached views for ids 0 and 1. Keeping them across rebuilds means
        /// GenerateDevGroupToListUI refreshes these same instances instead of constructing new
        /// ones.
        /// </summary>
        private DevGroupInfoView _objDefaultGroup = null;
        private DevGroupInfoView _objLocalToCloudGroup = null;
        public DevGroupInfoView GenerateDevGroupToListUI(string sGroupName, long nGroupIDInDb, bool bIsExpanded)
        {
            DevGroupInfoView objDevGroupInfoView = null;

            try
            {
                // On reuse of a cached view, the name and expand arguments are ignored and only
                // RefreshGroupUI runs. Any other id, e.g. 637, gets a new DevGroupInfoView on
                // every call.
                if (nGroupIDInDb == 0)
                {
                    if (this._objDefaultGroup == null)
                    {
                        this._objDefaultGroup = new DevGroupInfoView(sGroupName, nGroupIDInDb,
                            bIsExpanded);
                    }
                    else
                    {
                        this._objDefaultGroup.RefreshGroupUI();
                    }

                    objDevGroupInfoView = this._objDefaultGroup;
                }
                else if (nGroupIDInDb == 1)
                {
                    if (this._objLocalToCloudGroup == null)
                    {
                        this._objLocalToCloudGroup = new DevGroupInfoView(sGroupName, nGroupIDInDb, bIsExpanded);
                    }
                    else
                    {
                        this._objLocalToCloudGroup.RefreshGroupUI();
                    }

                    objDevGroupInfoView = this._objLocalToCloudGroup;
                }
                else
                {
                    objDevGroupInfoView = new DevGroupInfoView(sGroupName, nGroupIDInDb,
                        bIsExpanded);
                }

                // Reached only if a branch above left the result null; no group is then added to
                // any panel.
                if (objDevGroupInfoView == null)
                {
                    return objDevGroupInfoView;
                }

                //group might have been added to dic convertly
                AddGroupToList(nGroupIDInDb, objDevGroupInfoView._sGroupName, ref objDevGroupInfoView);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }

            // On an exception the caller gets whatever was assigned before the failure, which can
            // be null or a view that was never added to a panel.
            return objDevGroupInfoView;
        }

        private void AddGroupToList(long nGroupID, string sGroupName, ref DevGroupInfoView objDevGroupInfoView)
        {
            // Registers the group with DevGroupModule first, then places it in a panel. Group 1
            // goes to LocalToCloudDevListWiew and every other id, including 0, goes to
            // LiveDeviceListWiew. Both panels record into the same two dictionaries.
            try
            {
                if (objDevGroupInfoView == null)
                {
                    return;
                }

                DevGroupModule.AddToDevGroupList(nGroupID, sGroupName, ref objDevGroupInfoView);

                if (nGroupID == 1)
                {
                    //the only-needed group to localtocloud
                    DialogHelper.AddItemToUIList(nGroupID.ToString(), objDevGroupInfoView,
                        LocalToCloudDevListWiew, ref _dicUIElement, ref _dicDeviceTableListRow);
                }
                else
                {
                    DialogHelper.AddItemToUIList(nGroupID.ToString(), objDevGroupInfoView,
                        LiveDeviceListWiew, ref _dicUIElement, ref _dicDeviceTableListRow);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }

        }

        /// <summary>
        /// Null until the first GenerateDevGroupToListUI call for id 0 has run.
        /// </summary>
        public DevGroupInfoView GetDefaultDevGroupInfoView()
        {
            return _objDefaultGroup;
        }

        /// <summary>
        /// 调整所有组左侧的编号
        /// called at: new group; delete group; group change level; group change name;
        /// </summary>
        public void UpdateDevGroupUIShowIndex()
        {
            // Reads groups in database order and gives consecutive grid rows to those found by
            // Name in GetGroupMaps. For example, with order A, B, C and B absent from the map, A
            // gets row 0 and C row 1.
            try
            {
                List<VMSDatabase.Model.Database.GroupInfosInDb> listGroupInfos = null;
                if (EvraVia.ViewsModule.DeviceUIModule.DevGroupUniqueModuleSingleton.Instance != null &&
                    EvraVia.ViewsModule.DeviceUIModule.DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule != null)
                {
                    listGroupInfos = EvraVia.ViewsModule.DeviceUIModule.DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule.GetDevGroups();
                }

                var dicGroupMaps = EvraVia.ViewsModule.DeviceUIModule.DevGroupModule.GetGroupMaps();

                this.Dispatcher.Invoke(
                    new System.Action(
                        () =>
                        {
                            // Counts only groups that were placed, so missing names leave no gaps
                            // in the row numbers.
                            int nConvert = 0;
                            foreach (GroupInfosInDb objGroupInfo in listGroupInfos)
                            {
                                try
                                {
                                    if (!dicGroupMaps.ContainsKey(objGroupInfo.Name))
                                    {
                                        continue;
                                    }

                                    // Post-increment: the current value is used as the row, then
                                    // it moves on for the next match.
                                    Grid.SetRow(dicGroupMaps[objGroupInfo.Name], nConvert++);
                                }
                                catch (Exception objEx)
                                {
                                    ExceptionHelper.ExceptionParser(false, ref objEx, true);
                                }
                            }

                        }));
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }


        private void HandleAddDevGroup(object sender, RoutedEventArgs e)
        {
            try
            {
                // The candidates offered to the new group are the devices currently in the default
                // group. A null list returns without opening the dialog.
                ConcurrentDictionary<string, string> dicRetExistsDevsInDefaultGroup = _objDefaultGroup.GetDevList();
                if (dicRetExistsDevsInDefaultGroup == null)
                {
                    return;
                }

                //由于MVVM的机制，应该通过context传入当前所属组信息
                //访问modle机制，进而抛出指定组，其下的所有设备
                //此处并没有配合model，BIND的数据依赖configtoolbox，因此配合完成
                AddDevGroupView objAddDevGroupView = new AddDevGroupView(ref dicRetExistsDevsInDefaultGroup);
                // ShowDialog is modal, so this handler waits until the dialog closes.
                objAddDevGroupView.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// called when deletegroup; reelease
        /// </summary>
        public void DeleteGroupInLive(long nGroupId, bool bIsDeleteAtRebuildGroupTree)
        {

            try
            {
                // Both the requested id and, further down, the found view's own id are checked
                // against 0, so the default group is never torn down by either route.
                if (nGroupId == 0)
                {
                    //Default group shall not be allowed to delete
                    return;
                }

                //find devgroup
                bool bForceReturn = false;
                DevGroupInfoView objGroupInfoView = DevGroupModule.GetDevGroupInfoView(nGroupId, bForceReturn);
                if (objGroupInfoView == null ||
                    objGroupInfoView._nGroupIDInDb == 0 /* default group must not be removed */)
                {
                    return;
                }

                //add to default group
                ConcurrentDictionary<string, string> dicDevDeleted = objGroupInfoView.GetDevList();

                // The keys are copied into a list because HandleMoveDevBetweenGroupsUI takes the
                // keys by ref as a List, not the group's dictionary.
                List<string> listDevUniqueKeyMoved = new List<string>();

                // Passed as false, along with target id 0, to the move call below.
                bool bIsExpandBoth = false;
                foreach (KeyValuePair<string, string> objDev in dicDevDeleted)
                {
                    listDevUniqueKeyMoved.Add(objDev.Key);
                }

                // Every device in the deleted group is moved to the default group before the view
                // is emptied; ClearChildsInGroup runs only after the move.
                DevGroupModule.HandleMoveDevBetweenGroupsUI(!bIsDeleteAtRebuildGroupTree, bIsExpandBoth,
                    bIsDeleteAtRebuildGroupTree,
                    0/* default group */,
                    ref listDevUniqueKeyMoved, ref objGroupInfoView, ref this._objDefaultGroup);

                objGroupInfoView.ClearChildsInGroup();

                //remove from list
                if (nGroupId == 1)
                {
                    // Group 1 lives in LocalToCloudDevListWiew, mirroring AddGroupToList. After
                    // removal from its panel, the group's grid row is set to zero height, because
                    // a row is not removable like a child. The row entry itself stays in the
                    // dictionary.
                    if (LocalToCloudDevListWiew != null && LocalToCloudDevListWiew.Children.Count > 0 &&
                        LocalToCloudDevListWiew.Children.Contains(objGroupInfoView))
                    {
                        LocalToCloudDevListWiew.Children.Remove(objGroupInfoView);
                    }
                }
                else
                {
                    if (LiveDeviceListWiew != null && LiveDeviceListWiew.Children.Count > 0 &&
                        LiveDeviceListWiew.Children.Contains(objGroupInfoView))
                    {
                        LiveDeviceListWiew.Children.Remove(objGroupInfoView);
                    }
                }

                //handle as group-removed if needed
                if (_dicDeviceTableListRow != null && _dicDeviceTableListRow.ContainsKey(nGroupId.ToString()))
                {
                    // A row is no UIElement: hiding it means a zero height.
                    _dicDeviceTableListRow[nGroupId.ToString()].Height = new GridLength(0);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }

        }

        /// <summary>
        /// 移动设备组间 由于合并了离线云设备,990,只有playto才会有此移动
        /// </summary>
        public void GenerateDeviceToPlayUI(long nDevBelongToGroupID, long nMoveToGroupID, int nMoveToGroupIndex, string sDevUniqueKey)
        {
            try
            {
                // Invoke is synchronous, so the caller waits until the move has been applied on
                // the UI thread.
                LiveDeviceListWiew.Dispatcher.Invoke(
                    new System.Action(
                        () =>
                        {
                            try
                            {
                                bool bForceReturn = false;
                                // The destination group is looked up by id, and only its name is
                                // passed on. A missing group makes the property access throw,
                                // which the inner catch absorbs, so nothing moves.
                                DevGroupInfoView objDevGroupInfoViewDstMoveTo = DevGroupModule.GetDevGroupInfoView(nMoveToGroupID, bForceReturn);

                                DevGroupModule.HandleMoveDevBetweenGroupsUI(
                                    false,/* move device between groups */
                                    nMoveToGroupIndex,
                                    sDevUniqueKey,
                                    nDevBelongToGroupID,
                                    objDevGroupInfoViewDstMoveTo._sGroupName);
                            }
                            catch (Exception objEx)
                            {
                                ExceptionHelper.ExceptionParser(false, ref objEx, true);
                            }
                        }));
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public void GenerateDeviceToPlayMembers(bool bIsNeedRefreshToUI, long nGroupId, int nIndexInGroup, string sDevUniqueKey)
        {
            try
            {
                // Re-created if null, so an enqueue never fails even if the queue was never set
                // up.
                if (_queueDevUniqueKeyToGroupId == null)
                {
                    _queueDevUniqueKeyToGroupId = new ConcurrentQueue<DevInfosToGenUI>();
                }

                // Enqueued before StartTask, so the worker started or resumed below finds the
                // item. Several quick calls can be drained by a single worker pass.
                _queueDevUniqueKeyToGroupId.Enqueue(new DevInfosToGenUI()
                {
                    _bIsLastDeviceToRefreshGroupIndexInDatabase = bIsNeedRefreshToUI,
                    _nGroupId = nGroupId,
                    _nIndexInGroup = nIndexInGroup,
                    _sDevUniqueKey = sDevUniqueKey

                });

                // Starts or reuses the task stored in _objGenDevToUITask with
                // GenerateToDeviceListUISync as its callback. The handle is passed by ref so it
                // can be created once and kept.
                ThreadQueueCommonLazyInstance.StartTask(
                    5,
                    GenerateToDeviceListUISync,
                    ref _objGenDevToUITask, ThreadCallBackType.CallBackFun1,
                    null, false);

            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void GenerateToDeviceListUISync(out bool bIsNeedClearCurrentThreadTasks)
        {
            // Always false here, so this callback never asks the worker to drop its pending tasks.
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                // A non-null placeholder lets the loop start. When the queue is empty, TryDequeue
                // sets the out value to null and the loop ends. For example, three queued items
                // give three UI posts, and the fourth dequeue ends the loop.
                DevInfosToGenUI objDevInfosToGenUI = new DevInfosToGenUI();

                while (objDevInfosToGenUI != null)
                {
                    if (_queueDevUniqueKeyToGroupId.TryDequeue(out objDevInfosToGenUI)
                        && objDevInfosToGenUI != null)
                    {
                        // Copied into locals so the posted lambda captures fixed values rather
                        // than the loop variable, which the next dequeue overwrites.
                        bool bIsLastOneDeviceToRefreshGroupIndexToDatabase = objDevInfosToGenUI._bIsLastDeviceToRefreshGroupIndexInDatabase;
                        long nGroupId = objDevInfosToGenUI._nGroupId;
                        int nIndexInGroup = objDevInfosToGenUI._nIndexInGroup;
                        string sDevUniqueKey = objDevInfosToGenUI._sDevUniqueKey;

                        // BeginInvoke posts without waiting, so the worker drains the queue
                        // quickly. Background priority lets input and rendering run first. Items
                        // at the same priority run in the order they were posted, which keeps the
                        // dequeue order.
                        LiveDeviceListWiew.Dispatcher.BeginInvoke(
                            new System.Action(
                                () =>
                                {
                                    DevInfoInDb objDevInfoInDb = null;
                                    // The device is checked when the lambda runs, not when it was
                                    // queued. A device removed in between, or one without database
                                    // info, is dropped silently.
                                    DeviceInfo objDevInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey);
                                    objDevInfo?.GetDevInfoInDb(ref objDevInfoInDb);
                                    if (objDevInfo == null || objDevInfoInDb == null)
                                    {
                                        return;
                                    }

                                    //avoid differ indextogenui because of sync-thread
                                    GenerateToDeviceListUI(bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                        nGroupId, nIndexInGroup, sDevUniqueKey);

                                }), System.Windows.Threading.DispatcherPriority.Background);

                    }
                }

            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public void GenerateToDeviceListUI(bool bIsLastOneDeviceToRefreshGroupIndexToDatabase,
            long nGroupIdAboutToBound, int nGenerateToIndex, string sDevUniqueKey)
        {
            try
            {
                try
                {
                    // Only target id 1 counts as local-to-cloud. That flag is passed to the group
                    // view and also decides whether the default-group fallback is allowed.
                    bool bIsFromLocalToCloudGroup = (nGroupIdAboutToBound == 1);

                    bool bForceReturn = false;
                    // The device's current group is read before generation, so the move below
                    // knows the source group.
                    long nGroupIdOfDstDev = DevGroupModule.GetGroupIdOfDstDev(sDevUniqueKey);
                    DevGroupInfoView objDevGroupInfoView = DevGroupModule.GetDevGroupInfoView(nGroupIdAboutToBound, bForceReturn);

                    // A missing target view or target 0 falls back to the cached default group,
                    // except for local-to-cloud devices, which are only logged and get no entry.
                    if (objDevGroupInfoView == null || nGroupIdAboutToBound == 0)
                    {
                        if (bIsFromLocalToCloudGroup == false)
                        {
                            this._objDefaultGroup.GenerateOneDevToGroupView(
                                bIsLastOneDeviceToRefreshGroupIndexToDatabase, bIsFromLocalToCloudGroup,
                                nGenerateToIndex, sDevUniqueKey);
                        }
                        else
                        {
                            LogHelper.WriteLog(1,
                                new object[] { "Localtocloud-dev do not find group to Gen-UI1" });
                        }

                        return;
                    }

                    // The entry is generated in the target group at nGenerateToIndex before any
                    // move between groups happens.
                    objDevGroupInfoView.GenerateOneDevToGroupView(
                        bIsLastOneDeviceToRefreshGroupIndexToDatabase, bIsFromLocalToCloudGroup,
                        nGenerateToIndex, sDevUniqueKey);

                    if (nGroupIdAboutToBound == 0 /* default group, dev generate into default-group at app-restarted */)
                    {
                        if (bIsFromLocalToCloudGroup == true)
                        {
                            LogHelper.WriteLog(1,
                                new object[] { "Localtocloud-dev trying to Gen-UI at default group" });
                            return;
                        }
                    }

                    // A nonzero current group means the device already sits in another group, so
                    // its UI is moved from there to the target by name. For example, a device in
                    // group 637 generated into group 812 is moved from 637 to 812's name. A
                    // current group of 0 skips the move.
                    if (nGroupIdOfDstDev != 0)
                    {
                        //Live-expand refreshui

                        DevGroupModule.HandleMoveDevBetweenGroupsUI(
                            bIsFromLocalToCloudGroup,
                            nGenerateToIndex,
                            sDevUniqueKey,
                            nGroupIdOfDstDev,
                            objDevGroupInfoView._sGroupName);
                    }
                }
                catch (Exception objEx)
                {
                    ExceptionHelper.ExceptionParser(false, ref objEx, true);
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public int DeleteDeviceInLiveDevExpanderUI(string sDeviceKey)
        {
            try
            {
                // A null key returns -1. Every other call returns 0, even when the device was
                // found in no group or the removal threw.
                if (sDeviceKey == null)
                {
                    return -1;
                }

                // Invoke is synchronous, so the device is gone from all groups before this method
                // returns.
                LiveDeviceListWiew.Dispatcher.Invoke(
                    new System.Action(
                        () =>
                        {
                            try
                            {
                                // 因为设备在默认组中可能删除,也可能在其他组,导致语言相互冲突

                                bool bIsSetStopAnim = true;
                                // The out values from each DeleteDeviceInLive call are overwritten
                                // by the next call and not used afterwards; only the removal
                                // itself matters.
                                DeviceInfoWnd objDevInfoWnd = null;
                                NVRDeviceInfoWnd objNVRDevInfoWnd = null;
                                UIElement objDeleteGroupView;

                                //检索默认组
                                this._objDefaultGroup.DeleteDeviceInLive(bIsSetStopAnim, sDeviceKey,
                                    out objDevInfoWnd, out objNVRDevInfoWnd, out objDeleteGroupView);

                                //注意自定义组，这个也是一个集合
                                var dicDevGroupMaps = EvraVia.ViewsModule.DeviceUIModule.DevGroupModule.GetGroupMaps();
                                // Every group in the map is asked to delete the key, because the
                                // device may sit in the default group or in any other group. A
                                // failure in one group is caught so the others are still
                                // processed.
                                foreach (KeyValuePair<string, EvraVia.Views.DeviceInfoRelated.DevGroupInfoView> objPair in dicDevGroupMaps)
                                {
                                    try
                                    {
                                        if (objPair.Value == null)
                                        {
                                            continue;
                                        }

                                        objPair.Value.DeleteDeviceInLive(bIsSetStopAnim, sDeviceKey,
                                            out objDevInfoWnd, out objNVRDevInfoWnd, out objDeleteGroupView);
                                    }
                                    catch (Exception objEx)
                                    {
                                        ExceptionHelper.ExceptionParser(false, ref objEx, true);
                                    }
                                }
                            }
                            catch (Exception objEx)
                            {
                                ExceptionHelper.ExceptionParser(false, ref objEx, true);
                            }
                        }));

            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }

            return 0;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule objModulesRet;
                // DataContext is set only when the main module check passes. Otherwise the
                // previous context stays.
                if (MainWindowModule.CheckMainModuleCanProceed(out objModulesRet))
                {
                    this.DataContext = objModulesRet;
                }

                // The close handler is attached to the hosting window, so closing that window also
                // closes the add-device window.
                Window dialog = Window.GetWindow(this);
                dialog.Closed += Dialog_Closed;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void Dialog_Closed(object sender, System.EventArgs e)
        {
            try
            {
                // AddDeviceWindow.HandleCloseWindow is static, so it is called without a reference
                // to an open window.
                AddDeviceWindow.HandleCloseWindow();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleAddDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog is modal, so this handler waits until the add-device window closes.
                AddDeviceWindow objAddDeviceWindow = new AddDeviceWindow();
                objAddDeviceWindow.ShowDialog();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                // Only the device key is passed on, so LiveDevListModule.HandleRefreshDeviceInfos
                // decides what to show; the new name argument is not forwarded.
                EvraVia.ViewsModule.DeviceUIModule.LiveDevListModule.HandleRefreshDeviceInfos(sDeviceKey);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        public static void RefreshIfIsCloudLogined(bool bIsLoginCloudAccount)
        {
            try
            {
                // Before any view exists the login state is not applied, and nothing in this class
                // records it for later.
                if (_objLiveExpandView == null)
                {
                    return;
                }

                _objLiveExpandView.HandleRefreshLoginedUI(bIsLoginCloudAccount);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleRefreshLoginedUI(bool bIsLoginCloudAccount)
        {
            try
            {
                // The refresh button's visibility follows the cloud login flag; the other
                // arguments are fixed.
                DialogHelper.RefreshUIVisibility(this.CloudDevListRefreshBtn, bIsLoginCloudAccount,
                    false/* fixed at hidden/visible tags */, 0.4);
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleRefreshCloudDevList(object sender, RoutedEventArgs e)
        {
            try
            {
                // Delegates to the static VMSExpandBarView.RebuildDeviceTree; this view takes no
                // part in the rebuild itself.
                VMSExpandBarView.RebuildDeviceTree();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
    }
}

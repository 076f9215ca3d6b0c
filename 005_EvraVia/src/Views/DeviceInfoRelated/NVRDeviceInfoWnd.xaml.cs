/*
 * Shows one NVR device as a row in the live device list and hosts one DeviceInfoWnd per channel in
 * the NVRChildList grid, each keyed by the string from GetChannelUniqueKey. The constructor stores
 * the device key, and the first Loaded event then sets the initial status and name and builds up
 * to 32 channel rows. External callers pass per-channel events (connection, alarm record, UI
 * refresh) through the channel key to the matching child window. Connection state flows from
 * SetNVROffline into SetNVRAllChanOffline, and RefreshDeviceStatus shows or hides menu items by
 * login and device privilege; all of these write to the DeviceUIStatusModule taken from
 * DataContext in HandleLoaded. Upgrade UI refreshes are queued on _objDevCommonTask, and
 * StopAllWorks with a full delete disposes every child and then this control.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.StreamPlayer.DevWndHelper;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.Defines;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.ViewsModule.MainWindowSplitDesign;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.DeviceUIModule;
using VMSDatabase.Model.Database;

using LanguageDefinesInCommon = CynoNia.Defines.LanguageDefines;
using CynoNia.Model.Log;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// NVRDeviceInfoWnd.xaml 的交互逻辑
    /// </summary>
    public partial class NVRDeviceInfoWnd : UserControl, IDisposable
    {
        // 是否已经执行dispose
        private bool _bIsDisposed = false;

        /// <summary>
        /// Set to true at the end of the first Loaded event. Because WPF can raise Loaded more than
        /// once, for example when the control is detached and re-attached, this flag keeps the
        /// one-time UI setup from running again.
        /// </summary>
        private bool _bIsUserControlLoaded = false;

        //给罩层判断左键是否按了
        private bool _bIsLeftButtonDownFlag = false;

        /// <summary>
        /// Grid row index for the next child window. GenerateNVRChild reads it and then increments
        /// it, so the children fill rows 0, 1, 2 and so on in the order they are generated.
        /// </summary>
        private int _nRowCount = 0;

        // 是否检测到NVR通道的新版本
        private bool _bIsDetectNVRChanNewUpgradeVersion = false;

        // 是否正在升级
        private bool _bIsUpgrading = false;

        /// <summary>
        /// The last status passed to RefreshDeviceStatus. RefreshPrivilegeChgUI reuses it, so a
        /// privilege change is applied against the current connection state.
        /// </summary>
        DevConnectStatus _nDevConnectStatus = DevConnectStatus.IsConnecting;
        /// <summary>
        /// The last VMS login privilege. RefreshPrivilegeChgUI resets it to visitor before
        /// querying, so a failed query leaves the lowest privilege in place.
        /// </summary>
        VMSLoginPrivilege _objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;

        /// <summary>
        /// The view model taken from DataContext in HandleLoaded. It stays null until then. Most
        /// status, name and menu visibility changes in this class are written to it rather than to
        /// controls.
        /// </summary>
        DeviceUIStatusModule _objDevWndUIModule = null;

        /// <summary>
        /// Device parameters built in the constructor. GetDevBaseInfoItems refreshes its
        /// _objDeviceInfo through a ref argument in several handlers.
        /// </summary>
        SetupViewDevParams _objDevParams = new SetupViewDevParams();
        /// <summary>
        /// Per-window state: the _bIsInitBaseUIInfos one-time flag and the screen point recorded on
        /// a left button press.
        /// </summary>
        DeviceInfoWndDatas _objNVRInfoWndDatas = new DeviceInfoWndDatas();
        /// <summary>
        /// Holds the play key given to the constructor. CheckIfPlayerInfoOK reads the device keys
        /// back from this object.
        /// </summary>
        DevInfoInPlayer _objDevInfoInPlayer = new DevInfoInPlayer();

        /// <summary>
        /// Device-level privilege of the logged-in account. RefreshDeviceStatus sets it to Admin or
        /// Visitor on every call.
        /// </summary>
        DeviceDefines.PrivilegeInfos _objLoginedPrivilegeInfos = new DeviceDefines.PrivilegeInfos();

        /// <summary>
        /// Child channel windows keyed by GetChannelUniqueKey. For device key "K" and channel 3 the
        /// key is "K+CH3". RefreshPlayerUpgradingUISync also enumerates this dictionary from inside
        /// a queued task.
        /// </summary>
        ConcurrentDictionary<string, DeviceInfoWnd> _dicNVRChildWndList = new ConcurrentDictionary<string, DeviceInfoWnd>();

        // 用来对上移nvr的行调整，调整其顺序
        ConcurrentDictionary<string, RowDefinition> _dicDevInRowTableList = new ConcurrentDictionary<string, RowDefinition>();

        // 创建线程池执行任务时要用到的锁，队列
        ThreadQueueCommonLazyInstance _objDevCommonTask;

        /// <summary>  
        /// 可视化生成NVR通道设备
        /// </summary>
        public NVRDeviceInfoWnd(ref string sDevUniqueKey)
        {
            // Any failure here is only reported. Construction still completes, and the fields keep
            // their initial values.
            try
            {
                InitializeComponent();

                // This key is what CheckIfPlayerInfoOK later returns. Every handler that starts
                // with that check therefore depends on this call.
                _objDevInfoInPlayer?.SetPlayKey(sDevUniqueKey);

                // 通用数据初始化
                DevSetBusinessHelper.CreateSetupViewDevParams(0, sDevUniqueKey, ref _objDevParams);
                // Works on the params that CreateSetupViewDevParams just filled, so it must come
                // after that call.
                SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, true, false);

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>   
        /// 析构函数  
        /// </summary>   
        ~NVRDeviceInfoWnd()
        {
            // The finalizer passes false so that only the disposed flag and the GC call run. The
            // dictionaries are not touched from the finalizer thread.
            try
            {
                Dispose(false);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>   
        /// 执行用户指定的资源清除  
        /// </summary>   
        public void Dispose()
        {
            try
            {
                // Releases the managed state first. SuppressFinalize then stops the finalizer from
                // running Dispose(false) a second time.
                Dispose(true);

                GC.SuppressFinalize(this);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>  
        /// 内部删除操作资源的方法  
        /// </summary>  
        /// <param name="bIsDisposing">判断是否用户主动调用dispose释放对象，确定不是在析构函数中调用的</param>  
        protected virtual void Dispose(bool bIsDisposing)
        {
            try
            {
                // Makes repeated calls harmless. StopAllWorks with a full delete calls Dispose
                // itself, and a later external Dispose then returns here.
                if (_bIsDisposed)
                {
                    return;
                }

                // Only an explicit Dispose clears the child and row dictionaries. The child
                // windows themselves are not disposed here; StopAllWorks does that when a device
                // is deleted.
                if (bIsDisposing)
                {
                    //释放本类中的托管资源
                    _dicNVRChildWndList?.Clear();
                    _dicDevInRowTableList?.Clear();
                }

                // The flag is set whether or not the call came from the finalizer, so any later
                // Dispose returns at the guard.
                _bIsDisposed = true;

                // call gc
                SystemHelper.CallGCFunction();

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// Nvr 设备LOADED事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded handler. It binds the view model on every load, but runs the base-info and
            // child setup only on the first load.
            try
            {
                // initialize UI instance
                if (DataContext is DeviceUIStatusModule)
                {
                    // If DataContext is some other type, _objDevWndUIModule keeps its earlier
                    // value, which is null on the first load.
                    _objDevWndUIModule = DataContext as DeviceUIStatusModule;
                    // Marks the bound row as a non-IPC device, so the shared view model presents
                    // it as an NVR.
                    _objDevWndUIModule._IsIPCDevice = false;

                    // A ContextMenu lives outside the visual tree and does not inherit
                    // DataContext. It is assigned here so the menu item bindings reach the same
                    // view model.
                    SetupDevice.ContextMenu.DataContext = _objDevWndUIModule;
                }

                // 初始化控件上的值
                if (!_bIsUserControlLoaded)
                {
                    // 这两个方法不能放在构造方法中
                    IniteBaseUIInfos();
                    // Builds the channel rows after the base info. It needs the bound view model
                    // and the NVRChildList grid, which are only ready once the control has loaded.
                    InitByDeviceInfoWnds();
                }

                // Set even when the two setup methods returned early, so a later Loaded never
                // retries them.
                _bIsUserControlLoaded = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 根据设备信息数据表修改相应的UI界面，数据库中对应设备中 Unique Keys，名称，IP地址
        /// </summary>
        private void IniteBaseUIInfos()
        {
            // Runs at most once per window. It stops at the first missing piece (player key,
            // device info or database record) and sets the done flag only after the name has been
            // applied.
            try
            {
                // 必须使用内存值
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // Returns if the base UI was already set up.
                if (_objNVRInfoWndDatas._bIsInitBaseUIInfos)
                {
                    return;
                }

                // Stops if the device info for this key is not available. When it passes, the next
                // call marks the NVR as failed to connect (SetNVROffline with bIsCallAtInit true)
                // before any login result arrives.
                if (!DeviceInfosModule.IsDeviceInfoOK(objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams))
                {
                    return;
                }

                // 不在线，显示，登录可能还没调用，离线也可能是用户主动离线，界面主动显示离线的提示
                SetNVROffline(false, true);

                // Reads the database record for the display name. If this fails,
                // _bIsInitBaseUIInfos stays false.
                if (!DeviceInfosModule.GetDevBaseInfoItems(objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams._objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb, out _, out _, out _, out _, false))
                {
                    return;
                }

                // The displayed name is the database Name, not anything reported by the device.
                _objDevWndUIModule._DeviceName = objDevInfoInDb.Name;
                // Set last, so the flag means the name was actually applied.
                _objNVRInfoWndDatas._bIsInitBaseUIInfos = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 重置任务队列，停止现在（后面会被kill掉的）线程，停止排队的任务
        /// </summary>
        public void ResetDevCommonCmdTask()
        {
            try
            {
                // Passes the queue field by ref so the helper can create or replace the instance
                // stored in _objDevCommonTask.
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.ExecTask,
                    ref _objDevCommonTask);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 推送队列
        /// </summary>
        /// <param name="nTaskType">任务类型</param>
        /// <param name="funThreadCallBack1">任务</param>
        public void PushDevCommonCmdTask(int nTaskType, ThreadCallBackFun1 funThreadCallBack1)
        {
            try
            {
                // Queues the callback on the same _objDevCommonTask queue that
                // RefreshPlayerUpgradingUI uses, so the tasks share one queue.
                ThreadQueueCommonLazyInstance.StartTask(nTaskType, funThreadCallBack1,
                    ref _objDevCommonTask, ThreadCallBackType.CallBackFun1);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 刷新窗体名称，刷新IP
        /// </summary>
        public void RefreshNameByInfos()
        {
            // Re-reads the database record and copies its Name into the view model. It does
            // nothing when the key or the record is missing.
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(objDevKeysInPlayer._sDevUniqueKey,
                    ref _objDevParams._objDeviceInfo, out DevInfoInDb objDevBaseInfo,
                    out _, out _, out _, out _, false))
                {
                    return;
                }

                // Expects HandleLoaded to have assigned _objDevWndUIModule.
                _objDevWndUIModule._DeviceName = objDevBaseInfo.Name;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 停止所有工作，播放，录像，语音，侦测，告警输出
        /// </summary>
        public void StopAllWorks(bool bIsDeleteNVR, bool bIsSetAboutToDeleteOnly)
        {
            // Each child gets one of three paths. Without delete, recording and video stop and the
            // channel is marked offline and hidden. With delete and bIsSetAboutToDeleteOnly,
            // recording and video stop and the child is only flagged. With a full delete, the
            // child also runs StopAllWorks and is disposed, and afterwards this control clears its
            // grid rows and disposes itself.
            try
            {
                if (_dicNVRChildWndList == null)
                {
                    return;
                }

                // Enumerating a ConcurrentDictionary does not throw if it changes during the loop.
                foreach (var NVRChildDevWnd in _dicNVRChildWndList)
                {
                    // Each child has its own try, so one failing child does not stop the others.
                    try
                    {
                        DevInfoInPlayer objChildInfo = NVRChildDevWnd.Value.GetDevInfoInPlayer();
                        if (objChildInfo != null)
                        {
                            // Recording for the child is handled before its live video is stopped
                            // on the next line.
                            LiveWndManager.HandleRecord(ref objChildInfo, RecordType.ManualRecord, false, true);
                        }

                        // Stops the child's live playback in every path.
                        NVRChildDevWnd.Value.HandlePlayVideo(false);

                        if (bIsDeleteNVR)
                        {
                            // 只是设置一个删除标志位
                            if (bIsSetAboutToDeleteOnly)
                            {
                                NVRChildDevWnd.Value.SetAboutToDeleteFlag();
                            }
                            else
                            {
                                NVRChildDevWnd.Value.StopAllWorks();
                                NVRChildDevWnd.Value.Dispose();
                            }

                            // Children being deleted skip the offline marking and hiding below.
                            continue;
                        }

                        // In the non-delete path the child is marked disconnected and then hidden
                        // in the list.
                        NVRChildDevWnd.Value.SetNVRChanConnectStatus(false);
                        DialogHelper.RefreshUIVisibility(NVRChildDevWnd.Value, false, false);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exc);
                    }
                }

                // Only a full delete removes the rows and disposes this window. The flag-only path
                // leaves everything in place.
                if (bIsDeleteNVR && !bIsSetAboutToDeleteOnly)
                {
                    // Dispatcher.Invoke runs the clear synchronously on the grid's UI thread, so
                    // it works even if StopAllWorks is called from another thread. Only the row
                    // definitions are removed here; Children is not cleared.
                    NVRChildList.Dispatcher.Invoke(() => NVRChildList.RowDefinitions.Clear());
                    // Dispose clears both dictionaries, so later per-channel calls find no child
                    // and return early.
                    Dispose();
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 检查播放器中的设备信息是否可用
        /// </summary>
        /// <param name="objDevKeysInPlayer"></param>
        private bool CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer)
        {
            // Returns false by default. It returns true only after non-empty keys were read, and
            // the out value stays null if either holder object is null.
            bool bIsRefresh = false;
            objDevKeysInPlayer = null;

            try
            {
                if (_objDevInfoInPlayer == null || _objNVRInfoWndDatas == null)
                {
                    return bIsRefresh;
                }

                objDevKeysInPlayer = _objDevInfoInPlayer.GetDevKeysInPlayer();
                // An empty key set means the constructor's key was never stored, so every caller
                // bails out.
                if (DevKeysInPlayer.IsEmpty(ref objDevKeysInPlayer))
                {
                    return bIsRefresh;
                }

                // Passes the player object by ref so the module can update it if the unique key
                // changed. The keys returned to the caller are the ones read before this call.
                DeviceInfosModule.UpdateIfUniqueKeyChanged(objDevKeysInPlayer._sDevUniqueKey,
                    ref _objDevInfoInPlayer);

                bIsRefresh = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }

            return bIsRefresh;
        }

        /// <summary>
        /// 通用避免写错
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        public static string GetChannelUniqueKey(string sDevUniqueKey, int nChannel)
        {
            // Every child key in this class is built here, so lookups and GenerateNVRChild always
            // agree. For example, ("N1", 0) gives "N1+CH0", and a null device key gives "+CH0".
            string sDevChanUniqueKey = string.Empty;

            try
            {
                sDevChanUniqueKey = $"{sDevUniqueKey}+CH{nChannel}";
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }

            return sDevChanUniqueKey;
        }

        /// <summary>
        /// 处理告警录像，当数据库中的@“布防中录像”为true时
        /// </summary>
        public void HandleAlarmRecord(string sDevUniqueKey, int nChannel)
        {
            // Starts alarm recording on the matching channel window. It does nothing for an empty
            // key, an empty list or an unknown channel.
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }

                // The key is built from the caller's device key, not from the player key, so it
                // must use the same device key that GenerateNVRChild used.
                string sDevChanUniqueKey = GetChannelUniqueKey(sDevUniqueKey, nChannel);

                if (_dicNVRChildWndList == null || _dicNVRChildWndList.Count <= 0)
                {
                    return;
                }

                // 有可能NVR只有通道1，如果通道是2、4、8、16无法准确判断，所以需要遍历所有的孩子，找到key一致的就可以了
                if (!_dicNVRChildWndList.ContainsKey(sDevChanUniqueKey))
                {
                    return;
                }

                // Delegates to the child, which decides how to record.
                _dicNVRChildWndList[sDevChanUniqueKey].HandleAlarmRecord();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 判断NVR的子通道是否存在
        /// </summary>
        private bool CheckNVRChanKey(string sDevUniqueKey, int nChannel,
            out string sDevChanUniqueKey)
        {
            // The out key stays empty when the device key or the list is empty. When the list
            // exists but lacks the key, the key is still filled in and the method returns false.
            sDevChanUniqueKey = string.Empty;
            bool bIsExist = false;

            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return bIsExist;
                }

                if (_dicNVRChildWndList == null || _dicNVRChildWndList.Count <= 0)
                {
                    return bIsExist;
                }

                sDevChanUniqueKey = GetChannelUniqueKey(sDevUniqueKey, nChannel);

                // 有可能NVR只有通道1，如果通道是2、4、8、16无法准确判断，所以需要遍历所有的孩子，找到key一致的就可以了
                if (!_dicNVRChildWndList.ContainsKey(sDevChanUniqueKey))
                {
                    return bIsExist;
                }

                bIsExist = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }

            return bIsExist;
        }

        /// <summary>
        /// 更新NVR中列表中的通道UI
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="nChannel"></param>
        public void RefreshNVRChanDevUI(string sDevUniqueKey, int nChannel)
        {
            try
            {
                // Refreshes one channel's UI, and only when that channel's window exists.
                string sDevChanUniqueKey = string.Empty;

                if (!CheckNVRChanKey(sDevUniqueKey, nChannel, out sDevChanUniqueKey))
                {
                    return;
                }

                _dicNVRChildWndList[sDevChanUniqueKey].HandleRefreshDeviceUI();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 通知某个设备各个通道搜索到了，或者失败了
        /// </summary>
        /// <param name="bIsOnline">失败为false，搜索到为true</param>
        public void SetChannelConnectStatus(string sDevUniqueKey, int nChannel, string sDevName,
            bool bIsOnline)
        {
            // The online path sets the channel name, takes a snapshot, refreshes the channel and
            // hides the no-channel notice. The offline path stops recording and video. In both
            // paths, non-zero channels get the matching status icon, and the child is shown only
            // when online.
            try
            {
                string sDevChanUniqueKey = string.Empty;

                if (!CheckNVRChanKey(sDevUniqueKey, nChannel, out sDevChanUniqueKey))
                {
                    return;
                }

                // Stores the channel state first, because SetNVROffline later counts online
                // children through GetNVRChanConnectStatus.
                _dicNVRChildWndList[sDevChanUniqueKey].SetNVRChanConnectStatus(bIsOnline);

                if (bIsOnline)
                {
                    _dicNVRChildWndList[sDevChanUniqueKey].RefreshDeviceName(sDevName);
                    // Passes 25000 to the child's snapshot call.
                    _dicNVRChildWndList[sDevChanUniqueKey].SnapShotInLive(25000);
                    _dicNVRChildWndList[sDevChanUniqueKey].HandleRefreshDeviceUI();

                    // UI显示解决办法：默认为FALSE，是否在NVR中有孩子存在
                    SetNVRAllChanOffline(false, true);
                }
                else
                {
                    // Reads the child's player info for the record call below.
                    DevInfoInPlayer objChildInfo = _dicNVRChildWndList[
                        sDevChanUniqueKey].GetDevInfoInPlayer();

                    if (_objDevInfoInPlayer != null)
                    {
                        LiveWndManager.HandleRecord(ref objChildInfo,
                        RecordType.ManualRecord, false, true);
                    }

                    if (!bIsOnline)
                    {
                        _dicNVRChildWndList[sDevChanUniqueKey].HandlePlayVideo(false);
                    }
                }

                // 0通道单独进行刷新，可以是连接中也可以是离线，连接可能返回值不对调用离线
                if (nChannel != 0)
                {
                    // Channel 0 is skipped here. RefreshNVRChan0Status sets its status separately,
                    // as the comment above says.
                    _dicNVRChildWndList[sDevChanUniqueKey].RefreshDevStatusUI(
                        bIsOnline ? DevConnectStatus.IsOnline : DevConnectStatus.IsOffline, false);
                }

                // UI显示解决办法：在线显示，离线不显示
                DialogHelper.RefreshUIVisibility(_dicNVRChildWndList[sDevChanUniqueKey], bIsOnline, false);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 设置是否NVR中所有孩子离线了
        /// </summary>
        public void SetNVRAllChanOffline(bool bIsAllChanOffLine, bool bNVRHasChildNoMatterOnline,
            bool bIsEventNVROnline = false)
        {
            // bIsEventNVROnline chooses whether the overall status is written. When false, all
            // offline gives CONNECT_FAILED and anything else gives CONNECTED. When true, only the
            // no-channel notice changes. The notice is hidden whenever bNVRHasChildNoMatterOnline
            // is true and shown otherwise.
            try
            {
                // Writes the three arguments to the device-info debug log.
                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevInfoDebugLog,
                    "SetNVRAllChanOffline", bIsAllChanOffLine, bNVRHasChildNoMatterOnline,
                    bIsEventNVROnline);

                if (!bIsEventNVROnline)
                {
                    // 连接线路还没开始时，绿色UI图不应该显示
                    _objDevWndUIModule._ConnectUIStatus = bIsAllChanOffLine ? ConnectUIStatus.CONNECT_FAILED :
                       ConnectUIStatus.CONNECTED;
                }

                // UI显示解决办法
                if (bNVRHasChildNoMatterOnline)
                {
                    // The return after hiding the notice keeps the show call below from running.
                    DialogHelper.RefreshUIVisibility(NVRNoChildNotice, false, false);
                    return;
                }

                DialogHelper.RefreshUIVisibility(NVRNoChildNotice, true, false);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 设置是否NVR设备已经离线
        /// </summary>
        public void SetNVROffline(bool bIsNVROffLine, bool bIsCallAtInit = false)
        {
            // Four cases. bIsCallAtInit gives CONNECT_FAILED and continues. Online while still
            // CONNECTING also gives CONNECT_FAILED and continues. Offline (not at init) gives
            // CONNECTING and returns at once. Online in any other state leaves the status as it is
            // and continues. The continuing paths then set the visibility of the no-channel
            // notice.
            try
            {
                // Logs only bIsNVROffLine, not bIsCallAtInit.
                LogHelper.WriteDebugLog(0, LogWriteFilter._nDevInfoDebugLog,
                    "SetNVROffline", bIsNVROffLine);

                // 这种分支就是该方法主要依据参数:bIsNVROffLine来决定UI的样式
                if (bIsCallAtInit ||
                    (bIsNVROffLine == false && _objDevWndUIModule._ConnectUIStatus ==
                    ConnectUIStatus.CONNECTING))
                {
                    // For example, at init, or an online report while the status shows CONNECTING,
                    // moves it to CONNECT_FAILED. After that, SetNVRAllChanOffline is called with
                    // bIsEventNVROnline true, so it does not change this status again.
                    _objDevWndUIModule._ConnectUIStatus = ConnectUIStatus.CONNECT_FAILED;
                }
                else if (bIsNVROffLine)
                {
                    // An offline report sets CONNECTING and returns, so neither the child scan nor
                    // the notice update runs.
                    _objDevWndUIModule._ConnectUIStatus = ConnectUIStatus.CONNECTING;

                    return;
                }

                // 判断NVR是否已经下线了
                bool bIsAllChanOffLine = true;

                // Stops at the first child whose stored state is IsOnline. With no children, the
                // result stays true.
                foreach (var NVRChildDevWnd in _dicNVRChildWndList)
                {
                    if (NVRChildDevWnd.Value.GetNVRChanConnectStatus() == DevConnectStatus.IsOnline)
                    {
                        bIsAllChanOffLine = false;

                        break;
                    }
                }

                // 通道1 主通道的 ChannelNums，NVR产品是一个NVR的总通道数。将这个参数设置到UI上显示。如果是0表示通道尚未初始化完成，显示连接中
                bool bNVRHasChildNoMatterOnline = false;

                BaseInfosFromDev objBaseInfoFromDevice = null;

                _objDevParams?.GetBaseInfosFromDev(ref objBaseInfoFromDevice);
                // The "== true" comparison treats missing base info as false, so a null object
                // leaves the notice visible.
                if (objBaseInfoFromDevice?.NVRHasChanNoMatterOnlineOrNot() == true)
                {
                    bNVRHasChildNoMatterOnline = true;
                }

                // UI显示解决办法
                SetNVRAllChanOffline(bIsAllChanOffLine, bNVRHasChildNoMatterOnline, true);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 根据纪录生成相应的NVR孩子的UI界面
        /// </summary>
        private void InitByDeviceInfoWnds()
        {
            // Builds one child row per channel, from channel 0 up to the device's channel count
            // capped at 32. It stops if the player key or the base infos are missing.
            try
            {
                // 必须使用内存值
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                DevBaseInfos objDevBaseInfos = null;
                // GetDevBaseInfos returns null when there are no base infos, and then no rows are
                // built.
                if (_objDevParams.GetDevBaseInfos(ref objDevBaseInfos) == null)
                {
                    return;
                }

                // A null base info object gives zero channels, so the loop does not run.
                int nChildNum = objDevBaseInfos?.GetDevChannels() ?? 0;

                // 最大只能是32通道,显示层级必须遮一下
                if (nChildNum > 32)
                {
                    // For example, a device reporting 64 channels gets rows for channels 0 to 31
                    // only.
                    nChildNum = 32;
                }

                for (int nIndex = 0; nIndex < nChildNum; ++nIndex)
                {
                    // Each channel has its own try, so one failing channel does not stop the rest.
                    try
                    {
                        GenerateNVRChild(nIndex, ref objDevKeysInPlayer);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exc);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 生成自类相应的UI约束
        /// </summary>
        /// <param name="nChildIndex"></param>
        /// <param name="objDevKeysInPlayer"></param>
        private void GenerateNVRChild(int nChildIndex, ref DevKeysInPlayer objDevKeysInPlayer)
        {
            // Creates the channel window, registers it by key, adds an equal-height grid row, and
            // places the window in that row.
            try
            {
                // The loop index is used directly as the channel number, so channel 0 is the first
                // row.
                string sDevChanUniqueKey = GetChannelUniqueKey(objDevKeysInPlayer._sDevUniqueKey, nChildIndex);

                DeviceInfoWnd objNVRChild = new DeviceInfoWnd(ref objDevKeysInPlayer._sDevUniqueKey,
                        nChildIndex);

                // TryAdd does not overwrite an existing entry with the same key.
                _dicNVRChildWndList.TryAdd(sDevChanUniqueKey, objNVRChild);

                // rebind ui，防止外部的隐藏内部收到影响
                DialogHelper.RefreshUIVisibility(objNVRChild, false, false);

                RowDefinition objRowDefinition = new RowDefinition();

                objRowDefinition.Focusable = true;
                // Star height gives every channel row an equal share of the grid's height.
                objRowDefinition.Height = new GridLength(1, GridUnitType.Star);
                NVRChildList.RowDefinitions.Add(objRowDefinition);

                // Keeps the latest RowDefinition per channel key, replacing the old one if the key
                // is already present.
                if (_dicDevInRowTableList != null && _dicDevInRowTableList.ContainsKey(sDevChanUniqueKey))
                {
                    _dicDevInRowTableList[sDevChanUniqueKey] = objRowDefinition;

                    _dicDevInRowTableList[sDevChanUniqueKey].Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    _dicDevInRowTableList?.TryAdd(sDevChanUniqueKey, objRowDefinition);
                }

                NVRChildList.Children.Add(objNVRChild);
                // Uses the current row count and then increments it. For example, the first child
                // goes to row 0 and _nRowCount becomes 1.
                Grid.SetRow(objNVRChild, _nRowCount++);
                Grid.SetColumn(objNVRChild, 0);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 刷新权限变化UI
        /// </summary>
        public void RefreshPrivilegeChgUI()
        {
            // Re-reads the VMS login privilege and reapplies menu visibility using the last stored
            // connection status.
            try
            {
                // 刷新权限显示
                _objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;
                // The second output of the call is discarded.
                UserAccessUniqueModule.GetAlreadyLoginedPrivilege(ref _objVMSAccessPrivilege,
                    out _);

                RefreshDeviceStatus(_nDevConnectStatus, _objVMSAccessPrivilege);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 刷新 通道0状态
        /// </summary>
        public void RefreshNVRChan0Status(DevConnectStatus nDevConnectStatus)
        {
            // Sets the status icon of the channel 0 window only. It does nothing if the player
            // key, the list or the channel 0 entry is missing.
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                int nDevChanZero = 0;
                string sDevChanUniqueKey = GetChannelUniqueKey(objDevKeysInPlayer._sDevUniqueKey,
                    nDevChanZero);

                if (_dicNVRChildWndList == null || _dicNVRChildWndList.Count <= 0)
                {
                    return;
                }

                // 有可能NVR只有通道1，如果通道是2、4、8、16无法准确判断，所以需要遍历所有的孩子，找到key一致的就可以了
                if (!_dicNVRChildWndList.ContainsKey(sDevChanUniqueKey))
                {
                    return;
                }

                // The false argument is the same one SetChannelConnectStatus passes for the other
                // channels.
                _dicNVRChildWndList[sDevChanUniqueKey].RefreshDevStatusUI(nDevConnectStatus, false);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 刷新设备状态
        /// </summary>
        /// <param name="nDevConnectStatus">状态旗标</param>
        public void RefreshDeviceStatus(DevConnectStatus nDevConnectStatus,
            VMSLoginPrivilege objVMSAccessPrivilege)
        {
            // Computed before the try. Any status other than IsOffline counts as valid, so
            // IsConnecting is treated like IsOnline for the SetNVROffline choice below.
            bool bIsDevDataValid = DevConnectStatus.IsOffline != nDevConnectStatus;

            try
            {
                // Stored so RefreshPrivilegeChgUI can reapply these values later.
                _nDevConnectStatus = nDevConnectStatus;
                _objVMSAccessPrivilege = objVMSAccessPrivilege;

                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // The result flag is kept, because device privilege is only checked when the
                // database record was found.
                bool bIsFindDBDevInfoOK = DeviceInfosModule.GetDevBaseInfoItems(
                                        objDevKeysInPlayer._sDevUniqueKey,
                                        ref _objDevParams._objDeviceInfo,
                                        out DevInfoInDb objDevInfoInDb,
                                        out _, out DevFlagsFromVMS objDevFlagsFromVMS,
                                        out _, out DevFlagsFromCloud objDevFlagsFromCloud,
                                        false);

                // A missing cloud flags object counts as not shared.
                var bIsSharedDev = objDevFlagsFromCloud != null &&
                                objDevFlagsFromCloud._bIsSharedDev;

                // 是否为访客权限
                bool bIsVisitor = true;

                // Admin shows reconnect, move and delete. Operator shows reconnect and move but
                // not delete. Every other privilege hides all three, disables disk/SD and hides
                // setup. bIsVisitor stays true if there is no view model.
                if (_objDevWndUIModule != null)
                {
                    // Disable和隐藏Delete，MoveTo，Setup
                    switch (_objVMSAccessPrivilege)
                    {
                        case VMSLoginPrivilege.Privilege_Admin:
                            _objDevWndUIModule._IsShowReconnUI = true;
                            _objDevWndUIModule._IsShowMoveToUI = true;
                            _objDevWndUIModule._IsShowDeleteUI = true;
                            bIsVisitor = false;
                            break;
                        case VMSLoginPrivilege.Privilege_Operator:
                            _objDevWndUIModule._IsShowReconnUI = true;
                            _objDevWndUIModule._IsShowMoveToUI = true;
                            _objDevWndUIModule._IsShowDeleteUI = false;
                            bIsVisitor = false;
                            break;
                        default:
                            _objDevWndUIModule._IsShowReconnUI = false;
                            _objDevWndUIModule._IsShowMoveToUI = false;
                            _objDevWndUIModule._IsShowDeleteUI = false;

                            _objDevWndUIModule._IsEnableNVRDiskOrSDUI = false;
                            bIsVisitor = true;
                            _objDevWndUIModule._IsShowSetupUI = false;
                            break;
                    }
                }

                // 去确认某个设备是否在线了
                if (!bIsDevDataValid)
                {
                    // An offline status leads to SetNVROffline(true), which sets CONNECTING and
                    // returns early.
                    SetNVROffline(true);
                }
                else
                {
                    // IsOnline or IsConnecting leads to the online path of SetNVROffline.
                    SetNVROffline(false);
                }

                // get logined privilege
                bool bIsAdmin = false;

                if (_objNVRInfoWndDatas != null)
                {
                    if (bIsFindDBDevInfoOK)
                    {
                        // Refreshes the device-level privilege in the base infos before the flags
                        // below are compared.
                        DeviceInfoManager.GetDevLoginedPrivilege(
                            ref _objDevParams._objDeviceInfo._objBaseInfos);

                        // 设备层权限是Admin并且不是共享设备
                        if (objDevFlagsFromVMS._nLoginedPrivilege ==
                            PrivilegeIndexValue.Admin &&
                            !bIsSharedDev)
                        {
                            // Device admin access counts only when the device is not shared. A
                            // shared device falls through to Visitor below.
                            bIsAdmin = true;
                            _objLoginedPrivilegeInfos.PrivilegeIndex = PrivilegeIndexValue.Admin;
                        }
                    }
                }

                if (!bIsAdmin)
                {
                    _objLoginedPrivilegeInfos.PrivilegeIndex = PrivilegeIndexValue.Visitor;
                }

                if (_objDevWndUIModule != null)
                {
                    // Setup and disk/SD are offered only to a non-visitor VMS user while the
                    // device is online. For example, an operator on an online, unshared device
                    // with device admin access gets both; the same device when shared gets
                    // neither.
                    if (!bIsVisitor && _nDevConnectStatus == DevConnectStatus.IsOnline)
                    {
                        _objDevWndUIModule._IsShowSetupUI =
                                   _objLoginedPrivilegeInfos.PrivilegeIndex ==
                                   PrivilegeIndexValue.Admin && !bIsSharedDev;

                        _objDevWndUIModule._IsEnableNVRDiskOrSDUI = !bIsSharedDev;
                    }
                    else
                    {
                        _objDevWndUIModule._IsShowSetupUI = false;
                        _objDevWndUIModule._IsEnableNVRDiskOrSDUI = false;
                    }
                }

                // 通用操作
                RefreshNameByInfos();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// NVR 重新连接按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleReconnect(object sender, RoutedEventArgs e)
        {
            // Reconnect is delegated to the channel 0 window. With no channel 0 entry the button
            // does nothing.
            try
            {
                // 必须使用内存值
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                int nDevChanZero = 0;
                string sDevChanUniqueKey = GetChannelUniqueKey(objDevKeysInPlayer._sDevUniqueKey, nDevChanZero);

                if (_dicNVRChildWndList == null)
                {
                    return;
                }

                if (_dicNVRChildWndList.Count <= 0 || !_dicNVRChildWndList.ContainsKey(sDevChanUniqueKey))
                {
                    return;
                }

                // Passes false to the child's reconnect-or-account-check call.
                _dicNVRChildWndList[sDevChanUniqueKey].HandleReconnectOrAccountCheck(false);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 设置NVR设备孩子刷新标志位
        /// </summary>
        public void SetChildListRefreshFlag()
        {
            // The refresh flag is kept on the channel 0 window, so it is only set when that entry
            // exists.
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                int nDevChanZero = 0;
                string sDevChanUniqueKey = GetChannelUniqueKey(objDevKeysInPlayer._sDevUniqueKey, nDevChanZero);

                if (_dicNVRChildWndList == null)
                {
                    return;
                }

                if (_dicNVRChildWndList.Count <= 0 || !_dicNVRChildWndList.ContainsKey(sDevChanUniqueKey))
                {
                    return;
                }

                _dicNVRChildWndList[sDevChanUniqueKey].SetNVRChildListRefreshFlag();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// NVR 配置按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSetupNVR(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the setup window with no preset menu. HandleNVRUpgrade presets the upgrade
                // page before making the same call.
                GotoDeviceSetupView();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 删除设备按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDeleteDevice(object sender, RoutedEventArgs e)
        {
            // Builds the confirmation text and opens the confirm window with DevDeleteTask. The
            // deletion itself runs through that window's task, not here.
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // The message is the confirm text, a blank line, the device label, then the name
                // in brackets.
                string sDevInfoContent = string.Concat(LanguageDefinesInCommon._objDeviceDeleteConfirm.ToString(), "\n\n");
                sDevInfoContent += LanguageDefinesInCommon._objDevice.ToString();

                if (_objDevParams != null && DeviceInfosModule.GetDevBaseInfoItems(
                    objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams._objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb, out _, out _, out _, out _, false))
                {
                    // 名称和MAC
                    sDevInfoContent += $"  :  [ {objDevInfoInDb.Name} ]";
                }
                else
                {
                    // Uses the unique key as the bracketed label when the database record cannot
                    // be read.
                    sDevInfoContent += $"  :  [ {objDevKeysInPlayer._sDevUniqueKey} ]";
                }

                // 删除本地数据库对应的主设备和通道
                DialogHelperEx.PopupOperateConfirmWnd(objDevKeysInPlayer._sDevUniqueKey,
                    VMSTaskType.DevDeleteTask, sDevInfoContent);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 弹出连接失败弹框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePopupConnFailed(object sender, RoutedEventArgs e)
        {
            // Picks the text for the connection-failure dialog. The account-limit text is used
            // only when the stored login result equals IVY_RESULT_REACH_MAX; otherwise the generic
            // offline tooltip is used.
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // The map key stays empty unless the account-limit branch runs.
                string sDetailConnectFailReason = string.Empty;
                string sDevNVRMapUniqueKey = string.Empty;

                if (_objDevParams != null && DeviceInfosModule.GetDevBaseInfoItems(
                    objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams._objDeviceInfo,
                    out DevInfoInDb objDevInfoInDb, out _, out DevFlagsFromVMS objDevFlagsFromVMS,
                    out _, out _, false) && objDevFlagsFromVMS._nLoginResult == (int)ALVOVIA_RESULT.IVY_RESULT_REACH_MAX)
                {
                    sDevNVRMapUniqueKey = objDevInfoInDb.DevMapUniqueKey;
                    // If _objAccountMax is null, appending null leaves the string empty, so the
                    // fallback text below is still used.
                    sDetailConnectFailReason += LanguageDefinesInCommon._objAccountMax?.ToString();
                }

                if (StringHelper.IsEmpty(ref sDetailConnectFailReason))
                {
                    // Reached for every login result other than the account limit.
                    sDetailConnectFailReason += LanguageDefinesInCommon._objNVROfflineToolTip.ToString();
                }

                // 弹出连接失败的提示，可重新连接
                DialogHelperEx.PopupOperateConfirmWnd(sDevNVRMapUniqueKey, VMSTaskType.DevReconnectTask,
                    sDetailConnectFailReason);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 弹出云设备nvr孩子信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePopupNoNVRChild(object sender, RoutedEventArgs e)
        {
            // The message depends on the no-channel notice that SetNVRAllChanOffline shows or
            // hides. It does nothing without the player key or the database record.
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                if (!DeviceInfosModule.GetDevBaseInfoItems(objDevKeysInPlayer._sDevUniqueKey,
                    ref _objDevParams._objDeviceInfo, out DevInfoInDb objDevInfoInDb,
                    out _, out _, out _, out _, false))
                {
                    return;
                }

                // 没有通道
                if (NVRNoChildNotice.Visibility == Visibility.Visible)
                {
                    // A visible notice means the device has no channels at all.
                    DialogHelperEx.PopupOperateConfirmWnd(objDevInfoInDb.DevMapUniqueKey,
                        VMSTaskType.DevReconnectTask, LanguageDefinesInCommon._objNoNVRChildToolTip.ToString());
                }
                else
                {
                    // NVR在线的时候，所有通道都不在线
                    DialogHelperEx.PopupOperateConfirmWnd(objDevInfoInDb.DevMapUniqueKey,
                        VMSTaskType.DevReconnectTask, LanguageDefinesInCommon._objAllChildConnFailToolTip.ToString());
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 切换到回放类容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOpenNVRPlayback(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both the main window module and the playback module must be available; otherwise
                // nothing changes.
                if (!MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWndModule))
                {
                    return;
                }

                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(
                    out PlaybackUICtrlModule objPlaybackModule))
                {
                    return;
                }

                // 使用全局路径，因为Live里面新的设备添加，如果本地是IPC这个Playback路径是错误的
                objPlaybackModule._PlaybackPathTypeForShow = PlaybackPathType.NVRPath;
                // Switching the toolbar type changes the main window to the playback bar.
                objMainWndModule._ToolBarType = ToolBarType.PlaybackBar;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 更多选项按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleNVRMoreOption(object sender, RoutedEventArgs e)
        {
            // Rebuilds the move-to group items every time the menu opens, so the list follows
            // group changes. FindResource throws if the style is missing, and the catch reports
            // that.
            try
            {
                DevGroupModule.GenerateMoveToMenusUI(SetupDevice.ContextMenu,
                    (Style)FindResource("IvyDevSetupMenuItem"), HandleMoveToGroup);

                // Opens the menu in code, so the menu is shown by this button's click handler.
                SetupDevice.ContextMenu.IsOpen = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 界面重置移动到
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMoveToGroup(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only menu item clicks are handled, because the target group is read from the
                // item's Header.
                if (!(sender is MenuItem))
                {
                    return;
                }

                // 必须使用内存值
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // The source group ID comes from the database record, so the move fails here if
                // the record is missing.
                if (!DeviceInfosModule.GetDevBaseInfoItems(objDevKeysInPlayer._sDevUniqueKey,
                    ref _objDevParams._objDeviceInfo, out DevInfoInDb objDevInfoInDB,
                    out _, out _, out _, out _, false))
                {
                    return;
                }

                if (_objDevInfoInPlayer == null)
                {
                    return;
                }

                // The key is read again from the player object. The null-conditional gives null if
                // no keys are returned.
                string sDevUniqueKey = (_objDevInfoInPlayer.GetDevKeysInPlayer())?._sDevUniqueKey;
                long nDevOriginGroupID = objDevInfoInDB.DevGroupID;
                // The group is identified by its header text, not by an ID.
                string sDevTargetGroupName = (sender as MenuItem).Header.ToString();

                // 内部会处理缩略图
                DevGroupModule.HandleMoveDevBetweenGroupsUI(false, 0,
                    sDevUniqueKey, nDevOriginGroupID, sDevTargetGroupName);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 鼠标左键按下不能删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Prepares a possible drag. It sets the flag that blocks the drop handler on this same
            // control, records a screen point and group for the live play position, and marks the
            // drag source type.
            try
            {
                // Returns when the event source is not an input element.
                IInputElement objAbsoluteControl = e.Source as IInputElement;
                if (objAbsoluteControl == null)
                {
                    return;
                }

                // 必须使用内存值
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // 处理阻拦的防止列表收缩的标志，即不允许列表收缩
                _bIsLeftButtonDownFlag = true;

                // 目标的位置
                _objNVRInfoWndDatas._targetPoint = PointToScreen(e.GetPosition(objAbsoluteControl));

                //拿设备对应的显示屏播放，设置缩略图的播放位置
                DevInfoInDb objDevInfoInDB = null;

                // 必须使用内存值,获取对应的设备信息，可能下面有用
                _objDevParams?.GetDevInfoInDb(ref objDevInfoInDB);

                // Stays 0 when no database record is loaded.
                long lGroupID = 0;
                if (objDevInfoInDB != null)
                {
                    lGroupID = objDevInfoInDB.DevGroupID;
                }

                // The stored point and the group ID decide where the device will play when
                // dropped.
                LiveWndManager.SetPlayAtPosition(ref objDevKeysInPlayer, _objNVRInfoWndDatas._targetPoint, lGroupID);

                // 全局范围，第三方组件拖拽，需要重置
                MainWindow.HandleSetDragViewUI(DragSourceType.LiveDeviceWnd);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 拖拽设备到目标分组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDragDeviceToGroup(object sender, MouseButtonEventArgs e)
        {
            // Handles a drop on this row. It returns while this control's own press is still
            // active, and it only accepts drops where the drag type is LiveDeviceWnd. The finally
            // block runs on every exit, including those early returns.
            try
            {
                if (_objDevWndUIModule == null || _bIsLeftButtonDownFlag)
                {
                    return;
                }

                // 没有在拖拽过程中用户不可能松了
                if (MainWindow.GetDragViewType() != DragSourceType.LiveDeviceWnd)
                {
                    return;
                }

                DevInfoInDb objDevInfoInDB = null;
                // GetDevInfoInDb returns null when no record is available, and the drop is then
                // ignored.
                if (_objDevParams?.GetDevInfoInDb(ref objDevInfoInDB) == null)
                {
                    return;
                }

                // Passes this NVR's group index, group ID and map key as the drop target.
                DevGroupModule.HandleDragDeviceToGroupUI(objDevInfoInDB.DevGroupIndex,
                    objDevInfoInDB.DevGroupID, objDevInfoInDB.DevMapUniqueKey);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
            finally
            {
                try
                {
                    // Only a press that started on this control during a live-device drag toggles
                    // the expander back.
                    if (_bIsLeftButtonDownFlag &&
                        MainWindow.GetDragViewType() ==
                        DragSourceType.LiveDeviceWnd)
                    {
                        // 拖拽过程中，由于鼠标还是按下状态，不能让列表自动收缩，这里用相反状态去模拟之前状态
                        NVRExpander.IsExpanded = !NVRExpander.IsExpanded;
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc);
                }
            }
        }

        /// <summary>
        /// 鼠标移出重置左键标志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMouseLeaveUI(object sender, MouseEventArgs e)
        {
            try
            {
                // Clearing the flag lets a drag that left this control and came back be accepted
                // on drop.
                _bIsLeftButtonDownFlag = false;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// NVR 升级按钮出发升级界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleNVRUpgrade(object sender, RoutedEventArgs e)
        {
            // Presets the setup window to open on the NVR upgrade page.
            try
            {
                // UI上要显示升级菜单的升级界面
                DeviceSetupModule.SetJumpToNVRMenu(DeviceSetupMenu.NVRSystemSet, DeviceSetupMenu.NVRUpgrade);

                // The jump menu must be set before GotoDeviceSetupView creates the window.
                GotoDeviceSetupView();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// Opens the device setup window modally for this NVR's key. ShowDialog blocks until the
        /// window closes.
        /// </summary>
        private void GotoDeviceSetupView()
        {
            try
            {
                if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                Views.DeviceSetup.DevSetupWindow objDevSetupWind = new Views.DeviceSetup.DevSetupWindow(
                    objDevKeysInPlayer._sDevUniqueKey);

                objDevSetupWind.ShowDialog();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }
        /// <summary>
        /// Stores the upgrade flags and queues a UI refresh only when the upgrading state or the
        /// channel detect flag changed. For example, a stored false/false followed by a call with
        /// bIsUpgrading true triggers one refresh, and repeating the same call triggers none.
        /// </summary>
        internal void SetIsDetectUpgradeVersion(bool bIsUpgrading,
            bool bIsDetectNewUpgradeVersion, bool bIsDetectNVRChanNewUpgradeVersion)
        {
            try
            {
                // The device-level detect flag is written on every call and is not part of the
                // change check.
                _objDevWndUIModule._IsDetectUpgradeVersion = bIsDetectNewUpgradeVersion;
                // True when the stored channel detect flag equals the new value, so a false value
                // here means it changed.
                bool bIsFirstTimeSetTrue = _bIsDetectNVRChanNewUpgradeVersion ==
                    bIsDetectNVRChanNewUpgradeVersion;
                // True when the upgrading state is unchanged.
                bool bIsFirstTimeSetUpgrading = _bIsUpgrading == bIsUpgrading;

                // The stored values are updated before the refresh, so the queued task reads the
                // new channel flag.
                _bIsDetectNVRChanNewUpgradeVersion = bIsDetectNVRChanNewUpgradeVersion;
                _bIsUpgrading = bIsUpgrading;

                // 状态有变化时才刷新升级相关的UI
                if (!bIsFirstTimeSetTrue || !bIsFirstTimeSetUpgrading)
                {
                    RefreshPlayerUpgradingUI();
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 推送任务，刷新升级相关的UI
        /// </summary>
        public void RefreshPlayerUpgradingUI()
        {
            try
            {
                // Queues the update with task type 0. The method group converts to the
                // ThreadCallBackFun1 delegate, whose signature includes the out bool.
                ThreadQueueCommonLazyInstance.StartTask(0,
                    RefreshPlayerUpgradingUISync, ref _objDevCommonTask,
                    ThreadCallBackType.CallBackFun1);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }

        /// <summary>
        /// 刷新设备播放界面，显示升级相关的UI
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void RefreshPlayerUpgradingUISync(out bool bIsNeedClearCurrentThreadTasks)
        {
            // Always reports false, so the queue is never asked to clear its other tasks.
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                DevFlagsFromVMS objDevFlagsFFromVMS = null;

                // 使用Common上的线程调用的，使用外部的做判断，避免本地化播放前没有初始化
                if (_objDevParams.GetDevFlagsFromVMS(ref objDevFlagsFFromVMS) == null)
                {
                    // Without VMS flags nothing is updated, so neither the NVR nor its channels
                    // change. Otherwise the NVR's upgrading button follows IsIPCOrNVRUpgrading.
                    return;
                }

                // 刷新本地IPC或NVR的升级按钮
                _objDevWndUIModule._DevListDeviceIsUpgrading =
                    objDevFlagsFFromVMS.IsIPCOrNVRUpgrading();

                // 设置是否在下层桌面显示升级按钮，其实就是NVR通道
                foreach (var NVRChildDevWnd in _dicNVRChildWndList)
                {
                    // LiveWndManager只是存放了一个设备的引用
                    DevInfoInPlayer objChildInfo = NVRChildDevWnd.Value.GetDevInfoInPlayer();

                    try
                    {
                        // Children without a player key are skipped.
                        if (objChildInfo == null || objChildInfo.GetDevKeysInPlayer() == null ||
                            StringHelper.IsEmpty(ref objChildInfo.GetDevKeysInPlayer()._sDevUniqueKey))
                        {
                            continue;
                        }

                        // Refreshes the child's player icon through LiveWndManager before the
                        // child's own upgrade UI.
                        LiveWndManager.RefreshPlayerUIIcon(ref objChildInfo);

                        NVRChildDevWnd.Value.RefreshPlayerUpgradingUI(false);
                        // Each channel gets the channel detect flag stored by
                        // SetIsDetectUpgradeVersion, not the device-level one.
                        NVRChildDevWnd.Value._objDevWndUIModule._IsDetectUpgradeVersion =
                            _bIsDetectNVRChanNewUpgradeVersion;
                        // The channel upgrading flag comes from the NVR's VMS flags, so all
                        // channels share the same value.
                        NVRChildDevWnd.Value._objDevWndUIModule._DevListNVRChanIsUpgrading =
                            objDevFlagsFFromVMS != null && objDevFlagsFFromVMS.IsIPCOrNVRChanUIUpgrading();
                    }
                    catch (Exception exc)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exc);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc);
            }
        }
    }
}

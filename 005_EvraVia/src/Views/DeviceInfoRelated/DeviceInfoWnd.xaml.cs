/*
 * Drives one device tile in a WPF live-view list, for a standalone camera or for one channel of an
 * NVR. The constructors build the device parameter bundle from the unique key and channel, then
 * fill UI flags from the stored device records. On Loaded the tile refreshes its name and status,
 * prepares the NVR channel dictionary and semaphore when needed, hooks the host window's Closed
 * event and may start the guardian task. Guardian-side methods queue a live play at most once per
 * 15 seconds, run snapshot and SD card commands on worker threads and post results back through
 * the dispatcher. For NVRs, a signalled semaphore lets the online and offline channel states be
 * pushed to the parent NVR view.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Threading;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.StreamPlayer.DevWndHelper;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using IVYCommonView.Player;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.DeviceManagerModule;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.Views.DeviceInfoRelated;
using EvraVia.Views.DeviceRelatedSet;
using EvraVia.Views.PlaybackDevList;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.DeviceInfoRelated
{
	public partial class DeviceInfoWnd : UserControl, IDisposable
	{
		/// <summary>
		/// The hosting window, captured on Loaded so that closing it runs StopAllWorks through
		/// OnClosed.
		/// </summary>
		private Window _objDeviceInfoWnd = null;
		/// <summary>
		/// Status model taken from DataContext in IniteView; UpdateDevBaseInfos writes the IPC and
		/// battery-visibility flags into it.
		/// </summary>
		internal DeviceUIStatusModule _objDevWndUIModule = null;
		/// <summary>
		/// 对象是否已经释放
		/// </summary>
		private bool _bIsDisposed = false;
		/// <summary>
		/// 是否是只用来分享的设备：坚决不能修改其中的内容，不填充其他UI设定，不处理实时播放业务
		/// </summary>
		private bool _bIsDevForShareUsageOnly = false;
        /// <summary>
        /// 设备马上要被删除了
        /// </summary>
        private bool _bDevIsAboutToBeDeleted = false;

		/// <summary>
		/// 设备的UI连接状态标志(在意UI状态)
		/// </summary>
		private bool _bDevUIIsConnectedFlag = false;
		/// <summary>
		/// Set in the Loaded handler's finally block, so the "connecting" status is pushed only on
		/// the first load and not when the control is loaded again.
		/// </summary>
		private bool _bIsUserControlLoaded = false;
        /// <summary>
        /// 同时只允许一个函数处理(工作项没搞定之前只允许一个线程处理)
        /// </summary>
        private bool _bSwitcherToRefreshDevFlags = false;
        private bool _bHasRecvDevBatteryEvent = false;
        /// <summary>
        /// 鼠标左键按下的状态(用来判断左键弹起)
        /// </summary>
        private bool _bIsLeftButtonDownFlag = false;
        /// <summary>
        /// 初始化时，是否已经查询过 电池值，WIFI值等参数(由于不在看门狗任务中执行)
        /// </summary>
        private bool _bHasDoneQueryAllInfosAtTheBegining = false;
        /// <summary>
        /// Becomes true once the guardian live-play callback has run; after that
        /// PushIPCPlayTaskInGuardian returns at its first check and never queues another play.
        /// </summary>
        private bool _bAsyncPlayTaskHasCalled = false;
        /// <summary>
        /// 设备通过SDK库定义的分类
        /// </summary>
        private SDKDefinedDevType _nSDKDefinedDevType;
		/// <summary>
		/// Starts as IPC until UpdateDevBaseInfos reads the stored VMS type; Loaded uses it to
		/// choose the NVR/Site setup and whether to start the guardian task.
		/// </summary>
		private VMSDevType _nVMSDevType = VMSDevType.VMS_DEV_IPC;
        private DevBrandType _nDevBrandType;
        private DevKitType _nDevKitType;
		/// <summary>
		/// Passed to LiveWndManager.DoSnapShot as the per-attempt delay inside the snapshot retry
		/// loop.
		/// </summary>
		private int _nExcuteMaxDelayMillsecs;
		/// <summary>
		/// 是否是账号第1次确认
		/// 0：未设置状态)
		/// 1：是第1次连接的时候设置错误账号
		/// 2：是第1次切换账号设置错误账号
		/// 3：不是第1次了，只支持修改账号的时候设置错误账号
		/// 大于3：不可能出现的错误，
		/// </summary>
		private int _nIsFirstConfirmErrAccount = 0;
        private CynoNia.Defines.DeviceDefines.DevStatusInfos _objDevStatusInfos;
        /// <summary>
        /// NVR解析数量信号量
        /// </summary>
        private Semaphore _objNVRChanNewInfoSemaphore = null;

        /// <summary>
        /// IPC playback view, looked up by unique key in GetIPCPlaybackWnd and kept once it has
        /// been found.
        /// </summary>
        private DeviceSimpleInfoView _objIPCPlaybackSimpleInfoView = null;
        /// <summary>
        /// NVR 回放时，父视图
        /// </summary>
        private NVRSimpleInfoView _objNVRChanPlaybackParent = null;
        /// <summary>
        /// NVR 实时播放时，父视图
        /// </summary>
        private NVRDeviceInfoWnd _objNVRChanLiveParent = null;
		private ModifyAccountView _objModifyAccountView=null;
        /// <summary>
        /// Per-tile worker queue handed by ref to ThreadQueueCommonLazyInstance, which starts tasks
        /// on it, resets its pool, or stops its thread in Dispose.
        /// </summary>
        private ThreadQueueCommonLazyInstance _objDevCommonTask = null;
		/// <summary>
		/// NVR可以查询到的详细在线信息(NVR当前在线的通道)
		/// </summary>
		private ConcurrentDictionary<int, string> _dicNVROnlineChanToName = null;
        /// <summary>
        /// NVR守护线程刷新时，记录的可播放通道列表
        /// </summary>
        private ConcurrentDictionary<int, string> _dicTempOnlineChansByIntervalTask = null;
        /// <summary>
        /// NVR通道列表改变时，临时存储的可播放通道
        /// </summary>
        private ConcurrentDictionary<int, string> _dicTempOnlineChansByNVRChanListEvent = null;

		/// <summary>
		/// Named elements of the markup, assigned by InitializeComponent; UIForDispatchItem is used
		/// only for its Dispatcher, to bring result notices back to the UI thread.
		/// </summary>
		internal Grid DevInfoGrid;
		internal Line UIForDispatchItem;
		internal Grid DeviceInfoRelated;
		internal Image DevicePictureImgUI;
		internal CheckBox IsDevConnectedBtn;
		internal StackPanel CameraOperation;
		internal TextBox CameraNameText;
		internal ToggleButton SetupDeviceBtn;
		internal ToggleButton UpgradeDeviceBtn;
        /// <summary>
        /// Set once InitializeComponent has loaded the markup (read by the pasted part in DeviceInfoWnd.QueriesAndGenerated).
        /// </summary>
        private bool _contentLoaded;

        #region Tile state the pieces share
        /// <summary>
        /// Parameter bundle rebuilt by CreateSetupViewDevParams from a channel and unique key;
        /// helpers read base info, stored VMS flags and database info out of it by ref.
        /// </summary>
        private SetupViewDevParams    _objDevParams          = new SetupViewDevParams();
        /// <summary>
        /// Player-side identity of the tile (play key, player slot, NVR channel);
        /// CheckIfPlayerKeyInfoOK extracts the device keys from it.
        /// </summary>
        private DevInfoInPlayer       _objDevInfoInPlayer    = new DevInfoInPlayer();
        private DeviceInfoWndDatas    _objDevInfoWndDatas    = new DeviceInfoWndDatas();
        private DevConnectionStatus   _objDevConnectStatus   = new DevConnectionStatus();
        private VMSLoginPrivilege     _objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;
        private DevConnectStatus      _nDevConnectStatus       = DevConnectStatus.NoneSet;
        private DevConnectStatus      _nLatestDevConnectStatus = DevConnectStatus.NoneSet;
        private DevConnectStatus      _nConnStatusForNVRChan   = DevConnectStatus.NoneSet;
        private RefreshDeviceInfoStep _nRefreshDeviceInfoStep  = RefreshDeviceInfoStep.None;
        /// <summary>
        /// Together with _lockPushPlayTask, this gate keeps at most one guardian live-play task
        /// queued: it is cleared under the lock when a task is pushed and set back in the task's
        /// finally block.
        /// </summary>
        private bool     _bCanPushPlayTask                = true;
        private bool     _bIsDevGuardianTaskCallAtLoaded  = false;
        private readonly object _lockPushPlayTask         = new object();
        private string   _sLastQueryCloudUpgradeVersion   = string.Empty;
        /// <summary>
        /// Each timestamp starts at DateTime.MinValue, so the first comparison with DateTime.Now
        /// finds the interval already elapsed; for example, the first live-play push is never
        /// throttled.
        /// </summary>
        private DateTime _objActivateCloudInterval        = DateTime.MinValue;
        private DateTime _objCheckDevLoginInterval        = DateTime.MinValue;
        private DateTime _objCloudUpgradeDetectInterval   = DateTime.MinValue;
        private DateTime _objLeftButtonUpToCheckMoveGroupInterval = DateTime.MinValue;
        private DateTime _objNextPushPlayTaskInterval     = DateTime.MinValue;
        private DateTime _objRefreshDevFlagsInterval      = DateTime.MinValue;
        private DateTime _objRefreshDevInfosInterval      = DateTime.MinValue;
        private DateTime _objRefreshNVRChanListInterval   = DateTime.MinValue;
        #endregion

        #region 构造函数

        /// <summary>
        /// Standalone device constructor: the live window slot is the player channel, cast to int,
        /// and the parameters are built for channel 0.
        /// </summary>
        public DeviceInfoWnd(ref string sDevUniqueKey, uint nPlayerChan)
		{
			try
			{
				InitializeComponent();

				_objDevInfoInPlayer?.SetPlayKey(sDevUniqueKey);
				_objDevInfoInPlayer._nPlayerChan = (int)nPlayerChan;

				// The availability result is not used here; IniteView rebuilds the parameters
				// through UpdateDevBaseInfos and stops there if the device is unavailable.
				DevSetBusinessHelper.CreateSetupViewDevParams(0, sDevUniqueKey, ref _objDevParams);
				SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, true, false);

				// Needs the play key and parameters set above, because UpdateDevBaseInfos reads
				// the player keys.
				IniteView();
			}
			catch (Exception Excep)
			{
				// Errors are logged, not rethrown, so a failed construction still yields a control
				// holding whatever state was set before the failure.
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}
		/// <summary>
		/// NVR channel constructor: the channel is stored with the key through SetPlayKeyInfos and
		/// is also used to build the parameters.
		/// </summary>
		public DeviceInfoWnd(ref string sDevUniqueKey, int nNVRChannel)
		{
			try
			{
				InitializeComponent();

				_objDevInfoInPlayer?.SetPlayKeyInfos(nNVRChannel, sDevUniqueKey);

				DevSetBusinessHelper.CreateSetupViewDevParams(nNVRChannel, sDevUniqueKey, ref _objDevParams);
				SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, true, false);

				IniteView();
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}
        #endregion

        #region 析构与释放

        /// <summary>
        /// 析构函数
        /// </summary>
        ~DeviceInfoWnd()
        {
            try
            {
                // The finalizer passes false, which skips only clearing the channel dictionary;
                // the semaphore, NVR parent view and worker thread are still released.
                Dispose(false);
            }
            catch (Exception Excep)
            {
                ExceptionHelper.ExceptionParser(false, ref Excep);
            }
        }

        /// <summary>
        /// 释放所有占用的资源
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception Excep)
            {
                ExceptionHelper.ExceptionParser(false, ref Excep);
            }
        }

        /// <summary>
        /// 释放控制对象
        /// </summary>
        /// <param name="bIsDisposing">是否需要释放主动资源</param>
        protected virtual void Dispose(bool bIsDisposing)
        {
            try
            {
                // Makes repeated calls no-ops; if an exception is thrown before the flag is set
                // below, a later call tries the release again.
                if (_bIsDisposed)
                {
                    return;
                }

                if (bIsDisposing)
                {
                    //释放主动资源
                    _dicNVROnlineChanToName?.Clear();
                }

                //释放被动资源
                _objNVRChanNewInfoSemaphore?.Dispose();
                _objNVRChanLiveParent?.Dispose();
                // Stops the tile's worker queue thread; the queue is passed by ref so the helper
                // can act on the field itself.
                ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.StopThread, ref _objDevCommonTask);

                _bIsDisposed = true;

            }
            catch (Exception Excep)
            {
                ExceptionHelper.ExceptionParser(false, ref Excep);
            }
			finally
			{
                try
                {
					//GC回收
					SystemHelper.CallGCFunction();
				}
                catch (Exception Excep)
                {
                    ExceptionHelper.ExceptionParser(false, ref Excep);
                }
            }
        }
        #endregion

        #region 外部函数接口
        /// <summary>
        /// Returns the tile's own player info object, so callers share it with this control.
        /// </summary>
        public DevInfoInPlayer GetDevInfoInPlayer()
		{
			try
			{
				return _objDevInfoInPlayer;
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
			return null;
        }
		/// <summary>
		/// 获取设备是否连接状态
		/// </summary>
		/// <returns></returns>
		public bool GetConnectState()
		{
			try
			{
				// Reports the cached UI connection flag; it does not query the device.
				return _bDevUIIsConnectedFlag;
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
			return false;
		}

        #endregion

        /// <summary>
        /// Succeeds only when player info exists and its extracted keys are not empty, and then
        /// also gives UpdateIfUniqueKeyChanged a chance to refresh the player info by ref. Callers
        /// should use the out keys only after a true result.
        /// </summary>
        private bool CheckIfPlayerKeyInfoOK(out DevKeysInPlayer objDevKeysInPlayer)
		{
			bool bRet = false;
			objDevKeysInPlayer = null;
			try
			{
				if (_objDevInfoInPlayer == null)
				{
					return bRet;
				}

				#region 播放器设备信息
				objDevKeysInPlayer = _objDevInfoInPlayer.GetDevKeysInPlayer();
				if (DevKeysInPlayer.IsEmpty(ref objDevKeysInPlayer))
				{
					return bRet;
				}

				DeviceInfosModule.UpdateIfUniqueKeyChanged(objDevKeysInPlayer._sDevUniqueKey, ref _objDevInfoInPlayer);
				bRet = true;
				#endregion
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
			return bRet;
        }
		/// <summary>
		/// 初始化UI元素
		/// </summary>
		private void IniteView()
		{
			try
			{
				//用于在UI重用时，释放对顶层界面的资源引用
				if (DataContext is DeviceUIStatusModule)
				{
					// When DataContext is not a DeviceUIStatusModule at this point, the status
					// model field stays null.
					_objDevWndUIModule = DataContext as DeviceUIStatusModule;
					SetupDeviceBtn.ContextMenu.DataContext = _objDevWndUIModule;
				}

                #region 先打标签
                // Caches the logged-in user's privilege level in _objVMSAccessPrivilege; the
                // second output is discarded.
                UserAccessUniqueModule.GetAlreadyLoginedPrivilege(ref _objVMSAccessPrivilege, out _);
				#endregion

				#region  配置界面一些UI元素
				UpdateDevBaseInfos();
				#endregion
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
        }

		private void UpdateDevBaseInfos()
        {
			try
			{
                #region 获取任务协调要用的信息
                if (!CheckIfPlayerKeyInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
                    return;
                }

                // Rebuilt from the player's own channel and key, which can differ from the values
                // passed to the constructor after UpdateIfUniqueKeyChanged.
                DevSetBusinessHelper.CreateSetupViewDevParams(objDevKeysInPlayer._nDevChannel, objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams);
                if (!SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, false, false))
                {
                    return;
                }

                DevBaseInfos objDevBaseInfos = null;
                // The getter's return value only signals success, and the null-conditional makes a
                // missing parameter bundle count as failure.
                if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null)
                {
                    return;
                }

                // Refreshes the cached device infos without a device command; the check message is
                // ignored.
                objDevBaseInfos.RefreshDeviceInfos(false, out string sBeenCheckedMsg);
                #endregion

                #region 读取设备在数据库中的参数和状态(不能在外部先获取)
                DevInfoInDb objDevInfo = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                // Both the stored VMS flags and the database record are required, because the
                // fields below read from each of them.
                if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null
                    || _objDevParams?.GetDevInfoInDb(ref objDevInfo) == null)
                {
                    return;
                }
                #endregion

                #region 用库定义的设备信息更新
                _nSDKDefinedDevType = (SDKDefinedDevType)objDevInfo.DevType;
                _nVMSDevType = objDevFlagsFromVMS._nVMSDevType;
                _nDevBrandType = objDevFlagsFromVMS._nDevBrandType;
                _nDevKitType = objDevFlagsFromVMS._nDevKitType;
                //IPC设备
                _objDevWndUIModule._IsIPCDevice = _nVMSDevType == VMSDevType.VMS_DEV_IPC;
                //电池设备电量显示界面(检查是否有显示逻辑)
                _objDevWndUIModule._IsShowBatteryUI = objDevFlagsFromVMS.IsLowPowerDevice()
                    && objDevFlagsFromVMS._bHasGetBatteryValue;
                #endregion

                #region 用于失去控制权限时更替播放通道
                if (_nVMSDevType == VMSDevType.VMS_DEV_IPC
                        || objDevFlagsFromVMS.IsLowPowerDevice())
                {
                    // IPCs and low-power devices always play on channel 0, so the extracted keys
                    // are forced to channel 0.
                    objDevKeysInPlayer._nDevChannel = 0;
                }
                #endregion
            }
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}

        #region View's LoadedEvent

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears any pending-delete mark so that a tile loaded again behaves normally.
                _bDevIsAboutToBeDeleted = false;
                RefreshIPCNameByInfos();
                HandleRefreshDeviceUI();

                if (_nVMSDevType == VMSDevType.VMS_DEV_NVR
					|| _nVMSDevType == VMSDevType.Site)
                {
                    // ??= keeps the existing channel dictionary when the control is loaded again,
                    // so known online channels survive a reload.
                    _dicNVROnlineChanToName ??= new ConcurrentDictionary<int, string>();
                    // Starts at zero with a maximum of five: each Release signals one newly
                    // assembled channel set, and OverdueGenerateNVRChanUI consumes one signal per
                    // pass. Releasing beyond five pending signals throws SemaphoreFullException in
                    // the releaser.
                    _objNVRChanNewInfoSemaphore = new Semaphore(0, 5);
                }

				if (!_bIsUserControlLoaded)
                {
					RefreshDevStatusUI(DevConnectStatus.IsConnecting, true);
				}

				//事物Closed挂钩
				_objDeviceInfoWnd = Window.GetWindow(this);
				if (_objDeviceInfoWnd != null)
				{
					_objDeviceInfoWnd.Closed += OnClosed;
				}
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
			finally
			{
				try
				{
					// Set in finally so that the tile counts as loaded even if the body above
					// threw.
					_bIsUserControlLoaded = true;

					//检查是否可以启动守护任务
					if (CheckIfPlayerKeyInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
					{
						// Only IPCs or tiles with channel 0 or below (the NVR itself) start the
						// guardian task; NVR channel tiles with a positive channel do not start
						// their own.
						if (_nVMSDevType == VMSDevType.VMS_DEV_IPC
							|| objDevKeysInPlayer._nDevChannel <= 0)
						{
							StartDeviceDataAndUIGuardianTask(false);
						}
					}
				}
				catch (Exception Excep)
				{
					ExceptionHelper.ExceptionParser(false, ref Excep);
				}
			}
		}


		private void PushIPCPlayTaskInGuardian()
		{
            try
            {
                // Queues a play only for a connected IPC that is not the listed kit type, has not
                // yet played through this path, and whose 15-second throttle has passed.
                if (_nVMSDevType != VMSDevType.VMS_DEV_IPC
                    || _nDevKitType == DevKitType._720p_SD_EZVIZ
                    || !_bDevUIIsConnectedFlag
                    || _bAsyncPlayTaskHasCalled
                    || DateTime.Now.CompareTo(_objNextPushPlayTaskInterval) < 0)
                {
                    return;
                }


                // The next allowed time is set before the lock, so the 15-second throttle applies
                // even when the checks below return early. For example, a call at 10:00:00 blocks
                // further pushes until 10:00:15.
                _objNextPushPlayTaskInterval = DateTime.Now.AddSeconds(15);
                lock (_lockPushPlayTask)
                {
                    // Pushes nothing unless a live window exists for this tile's player slot.
                    if (LiveWndManager.GetLiveWnd(_objDevInfoInPlayer._nPlayerChan) is not LiveWnd objLiveWnd)
                    {
                        return;
                    }

                    if(!_bCanPushPlayTask)
                    {
                        return;
                    }
                    // Test-and-clear under the lock, so two guardian ticks cannot both push a
                    // task.
                    _bCanPushPlayTask = false;
                }

                // Hands the play to the delayed live-play queue, which later calls
                // HandleLivePlayInGuardianBusinessTask on its thread.
                ThreadQueueDispatcher.PushLivePlayDelayBusinessTask((int)VMSTaskType.PlayDirectlyAfterIPCConnSuccess, HandleLivePlayInGuardianBusinessTask);
            }
            catch (Exception Excep)
            {
                ExceptionHelper.ExceptionParser(false, ref Excep);
            }
        }
        private void HandleLivePlayInGuardianBusinessTask(out bool bIsNeedClearCurrentThreadTasks)
		{
			// Always reports false, so the queue keeps its other pending tasks.
			bIsNeedClearCurrentThreadTasks = false;
            try
            {
				if(_objDevInfoInPlayer == null)
				{
					return;
				}

                if (LiveWndManager.GetLiveWnd(_objDevInfoInPlayer._nPlayerChan) is not LiveWnd objLiveWnd)
                {
                    return;
                }

				lock (_lockPushPlayTask)
                {
					// Marked before playing, so any later PushIPCPlayTaskInGuardian call returns
					// at its first check whether or not the play below succeeds.
					_bAsyncPlayTaskHasCalled = true;
                }

				LiveWndManager.PlayLiveDirectly(ref _objDevInfoInPlayer, VMSTaskType.PlayDirectlyAfterIPCConnSuccess);
			}
            catch (Exception Excep)
            {
                ExceptionHelper.ExceptionParser(false, ref Excep);
            }
			finally
            {
				// Reopens the push gate on every path, including the early returns above.
				_bCanPushPlayTask = true;
			}
        }

		private void OnClosed(object sender, System.EventArgs e)
		{
			try
			{
				// Stops the tile's data work when its host window closes.
				StopAllWorks();
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}
		#endregion

		/// <summary>
		/// 设置设备马上要被删除的标志(通常是删除操作)
		/// </summary>
		public void SetAboutToDeleteFlag()
		{
			try
			{
				_bDevIsAboutToBeDeleted = true;
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}
		public void StopAllWorks()
        {
			try
			{
				_objDevInfoWndDatas?.StopAllWorks();
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}
		private void PopupExcuteResultNotice(PopupNoticeType nPopupNoticeType, int nResult)
		{
			try
			{
				// Called from worker threads, so the notice is posted at Background priority to
				// the UI dispatcher and this method returns at once.
				UIForDispatchItem.Dispatcher.BeginInvoke(new Action(()=> 
				{
                    string sSuccessInfo = string.Empty;
                    try
                    {
                        switch (nPopupNoticeType)
                        {
                            case PopupNoticeType.OpenSDCard:
							{
								// A result of 0 means success; any other value is passed as an SDK
								// error code to the translator.
								if (nResult == 0)
								{
									NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DevSDCardTask, $"{LanguageDefines._objSuccess}", 0);
								}
								else
								{
									NotificationViewModule.TranslateSDKErrorToNotify(10, nResult, 0);
								}
							}
							break;
                            case PopupNoticeType.ImportFile:
                                {
                                    if (nResult == 0)
                                    {
                                        sSuccessInfo += LanguageDefines._objIPCCfgImportOK.ToString();
                                    }
                                    else
                                    {
                                        sSuccessInfo += LanguageDefines._objIPCCfgImportFail.ToString();
                                    }
                                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sSuccessInfo, 0);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception Excep)
                    {
                        ExceptionHelper.ExceptionParser(false, ref Excep);
                    }
                }),DispatcherPriority.Background);
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}
		/// <summary>
		/// IPC 打开SD卡
		/// </summary>
		private void HandleDeviceDevSDCardTask(out bool bIsNeedClearCurrentThreadTasks)
		{
			// The worker callback always reports false, so the queue keeps its remaining tasks.
			bIsNeedClearCurrentThreadTasks = false;
			try
			{
				HandleDeviceThreadWork(VMSTaskType.DevSDCardTask);
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}
		/// <summary>
		///	IPC 抓拍
		/// </summary>
		private void HandleDeviceDevSnapShotTask(out bool bIsNeedClearCurrentThreadTasks)
		{
			bIsNeedClearCurrentThreadTasks = false;
			try
			{
				HandleDeviceThreadWork(VMSTaskType.SnapShotTask);
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}

		/// <summary>
		/// Returns 1 by default (the snapshot path always ends there unless it throws), the
		/// OpenSDCard result for SD card work, a fixed code when the player keys are invalid, and
		/// 65535 after an exception.
		/// </summary>
		private int HandleDeviceThreadWork(VMSTaskType nWorkType)
        {
			int nRet = 1;
			try
			{
				if (!CheckIfPlayerKeyInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
				{
					return 267386882;
				}
				if (nWorkType == VMSTaskType.SnapShotTask)
				{
					// Retries for about 5 seconds: each failed attempt sleeps 500 ms and then
					// checks the deadline. If attempts take no time, this gives 10 attempts, at 0,
					// 0.5 … 4.5 s, before the loop breaks at 5 s; the outcome is not reported.
					DateTime objTimeEnd = DateTime.Now.AddMilliseconds(5000);

					while (!LiveWndManager.DoSnapShot(ref _objDevInfoInPlayer, _nExcuteMaxDelayMillsecs))
					{
						Thread.Sleep(500);
						if (objTimeEnd.CompareTo(DateTime.Now) <= 0)
						{
							break;
						}
					}
				}
				else if (nWorkType == VMSTaskType.DevSDCardTask)
				{
                    // The SD card result is both returned and shown to the user through a notice.
                    nRet = DeviceCmdManager.OpenSDCard(ref _objDevParams);
					PopupExcuteResultNotice(PopupNoticeType.OpenSDCard, nRet);
				}
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
				nRet = 65535;
			}
			return nRet;
		}

        /// <summary>
        /// 公用UI按钮同一处理
        /// </summary>
        public void ResetDevCommonCmdTask()
		{
			try
			{
				// Empties the worker queue's task pool without stopping its thread.
				ThreadQueueCommonLazyInstance.ExecExternTask(ThreadExecType.ResetTaskPool, ref _objDevCommonTask);
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
        }
		public void PushDevCommonCmdTask(int nTaskType, ThreadCallBackFun1 funThreadCallBack1)
        {
			try
			{
				// StartTask creates the queue on first use through the ref field, then queues the
				// callback under the given task type.
				ThreadQueueCommonLazyInstance.StartTask(nTaskType, funThreadCallBack1, ref _objDevCommonTask);
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}

		/// <summary>
		/// 设置NVR刷新通道列表的标志
		/// </summary>
		public void SetNVRChildListRefreshFlag()
        {
			try
			{
				// Stamps the current time as the NVR channel-list refresh time.
				_objRefreshNVRChanListInterval = DateTime.Now;
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}

		/// <summary>
		/// 启动报警录像
		/// </summary>
		public void HandleAlarmRecord()
		{
			try
			{
				if (!CheckIfPlayerKeyInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
                {
					return;
                }
				DevBaseInfos objDevBaseInfos = null;
				DevFlagsFromVMS objDevFlagsFromVMS = null;
				if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null
					|| _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
				{
					return;
				}
				// The alarm record rule is updated before the stored flags are read below.
				DevBaseInfos.UpdateAlarmRecordRule(ref objDevBaseInfos);

				// A snapshot is taken only when alarm capture is enabled; the file name and path
				// it fills in are discarded.
				if (objDevFlagsFromVMS?._bIsEnableAlarmCapture == true)
				{
					string sPicFileName = string.Empty;
					string sPicFilePath = string.Empty;
					DeviceCmdManagerEx.SnapShot(true, objDevKeysInPlayer._sDevUniqueKey, ref sPicFileName, ref sPicFilePath, objDevKeysInPlayer._nDevChannel, out _, false);
				}

				// The alarm flag is set on the live window even when recording is skipped below.
				LiveWndManager.HandleSetAlarmFlag(ref _objDevInfoInPlayer,RecordType.AlarmRecord);
				// Recording starts only when alarm recording is enabled and the current time is
				// inside the record schedule.
				if (objDevFlagsFromVMS?._bIsEnableAlarmRecord == false
					|| objDevFlagsFromVMS?._bIsInRecordTaskTime == false)
                {
					return;
                }
				LiveWndManager.HandleRecord(ref _objDevInfoInPlayer, RecordType.AlarmRecord,false, false);
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
		}


		private bool GetIPCPlaybackWnd()
		{
			bool bRet = false;
			try
            {
				if (!CheckIfPlayerKeyInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
				{
					return bRet;
				}
				if (_objIPCPlaybackSimpleInfoView == null)
				{
					// The lookup is repeated on each call until a view is found, and is then
					// cached.
					_objIPCPlaybackSimpleInfoView = SdPbDevListView.GetIPCSimpleInfoView(objDevKeysInPlayer._sDevUniqueKey);
				}

				if (_objIPCPlaybackSimpleInfoView != null)
				{
					bRet = true;
				}
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
			return bRet;
		}
		/// <summary>
		/// 只能在NVR的主控制协程中调用
		/// </summary>
		/// <returns></returns>
		private bool GetNVRChanParents()
        {
			bool bRet = false;
            try
            {
				if (!CheckIfPlayerKeyInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
				{
					return bRet;
				}
                // Each parent is cached on its own, so one that was found is kept while the other
                // is looked up again on the next call.
                if (_objNVRChanLiveParent == null)
                {
					_objNVRChanLiveParent = LiveDevListModule.GetNVRDeviceInfoWnd(objDevKeysInPlayer._sDevUniqueKey);
                }
				if (_objNVRChanPlaybackParent == null)
				{
					_objNVRChanPlaybackParent = NVRPbDevListView.GetNVRDevicePlaybackWnd(objDevKeysInPlayer._sDevUniqueKey);
				}

				if (_objNVRChanLiveParent != null
					&& _objNVRChanPlaybackParent != null)
				{
					bRet = true;
				}
            }
            catch (Exception Excep)
            {
                ExceptionHelper.ExceptionParser(false, ref Excep);
            }
			return bRet;
        }
		/// <summary>
		/// 更新NVR每个通道的连接状态
		/// </summary>
		private void OverdueGenerateNVRChanUI()
		{
			// Stays false when the first phase throws before the keys are read, and the offline
			// loop below then stops at once.
			bool bIsLiveToPlay = false;
			string sChannelName = string.Empty;

			DevKeysInPlayer objDevKeysInPlayer = null;
			try
            {
				if (_nVMSDevType != VMSDevType.VMS_DEV_NVR
					&& _nVMSDevType != VMSDevType.Site)
				{
					return;
				}
				if (_dicNVROnlineChanToName == null)
				{
					return;
				}
				if (!GetNVRChanParents())
				{
					return;
				}
				// The assignment records whether the keys are valid, for the offline pass below.
				if (!(bIsLiveToPlay = CheckIfPlayerKeyInfoOK(out objDevKeysInPlayer)))
				{
					return;
				}
				//等待新组装通道的信号量
				if (_objNVRChanNewInfoSemaphore == null
					|| !_objNVRChanNewInfoSemaphore.WaitOne(100))
				{
					return;
				}

				//只被实时播放的NVR事件调用任务的时候，通道列表为0时，会播放第1个通道
				LiveWndManager.NVRUniquePlayLiveAtChanEvent(objDevKeysInPlayer._sDevUniqueKey, ref _dicNVROnlineChanToName);

				//有播放通道，先设置在线状态
				foreach (KeyValuePair<int, string> iter in _dicNVROnlineChanToName)
				{
					// A per-channel try keeps one failing channel from stopping the others being
					// marked online.
					try
					{
						sChannelName = iter.Value;
						_objNVRChanLiveParent.SetChannelConnectStatus(objDevKeysInPlayer._sDevUniqueKey, iter.Key, sChannelName, true);
					}
					catch (Exception Excep)
					{
						ExceptionHelper.ExceptionParser(false, ref Excep);
					}
				}
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}

			//然后处理离线通道
			try
			{
				// Reached after the online pass completes, or after it throws, since its catch
				// does not return.
				DevBaseInfos objDevBaseInfos = null;
				if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null)
				{
					return;
				}

				#region 已经在线通道，判断通道数量，同步到NVR部分
				bool bHasDevReportChanList = false;

				//检查设备是否会上报通道号列表
				BaseInfosFromDev objBaseInfosFromDev = null;
				_objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev);

				ConcurrentDictionary<int, NVRChannelInfo> dicCamChannelToUpdateTime = objBaseInfosFromDev?.GetNVRChanList();
				#endregion

				#region 处理NVR的离线通道(此时可能实时播放的NVR的通道列表还没有只被填充)

				//根据通道数量，更改离线通道在线状态
				int nLiveChanCount = 32;
				if (nLiveChanCount > objDevBaseInfos.GetDevChannels())
				{
					nLiveChanCount = objDevBaseInfos.GetDevChannels();
				}

				for (int k = 0; k < nLiveChanCount; k++)
				{
					//为了避免在此刻还没有刷新出通道列表的时候设置在线状态，故而设置状态判断
					if (!bIsLiveToPlay || objDevKeysInPlayer == null)
					{
						break;
					}

					// Only channels missing from the online dictionary are marked offline, under
					// their UI name.
					if (!_dicNVROnlineChanToName.ContainsKey(k))
					{
						sChannelName = GetNVRChanUIName(k);
						_objNVRChanLiveParent.SetChannelConnectStatus(objDevKeysInPlayer._sDevUniqueKey, k, sChannelName, false);
					}
                }


				// A non-empty channel list from the device means it reports channel numbers, which
				// is passed to the parent view.
				if (dicCamChannelToUpdateTime != null && dicCamChannelToUpdateTime.Count > 0)
				{
					bHasDevReportChanList = true;
				}
                // An empty online dictionary marks every channel of the NVR offline; otherwise the
                // parent is told that some channels are online.
                if (_dicNVROnlineChanToName.Count == 0)
                {
					_objNVRChanLiveParent.SetNVRAllChanOffline(true, bHasDevReportChanList, false);
                }
				else
                {
					_objNVRChanLiveParent.SetNVRAllChanOffline(false, bHasDevReportChanList, false);
				}
				#endregion
			}
			catch (Exception Excep)
			{
				ExceptionHelper.ExceptionParser(false, ref Excep);
			}
        }
    }
}

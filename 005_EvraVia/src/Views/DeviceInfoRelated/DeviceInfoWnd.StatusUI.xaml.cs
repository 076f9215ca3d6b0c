/*
 * Turns device query results, connection changes and user actions into what one device tile shows
 * and does: its connect state, password warnings, setup and SD controls, thumbnail and playback
 * state, plus the reconnect, delete and setup actions. RefreshDevStatusUI is the hub: it records
 * the new status, skips repeats, stores the status in _objDevParams, then refreshes upgrading,
 * connect, ability and NVR/playback state in that order. _objDevParams, _objDevConnectStatus,
 * _objDevWndUIModule and _objDevInfoWndDatas are shared by most methods, which read them at call
 * time. Work that touches controls is posted through a Dispatcher at Background priority so
 * callers on worker threads do not block. Every method catches its own exceptions and passes them
 * to ExceptionHelper.ExceptionParser.
 */
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.Views.DeviceSetup;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.DeviceInfoRelated
{
	/// <summary>
	/// DeviceInfoWnd.xaml 的交互逻辑
	/// </summary>
	public partial class DeviceInfoWnd : System.Windows.Controls.UserControl, System.IDisposable, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// 解析查询接口返回值
		/// </summary>
		/// <param name="bIsCallFromQueryDevInfo">是否查询接口调用</param>
		/// <param name="nLoginedPrivilege">设备当前登录用户权限</param>
		/// <param name="nResult">返回码</param>
		private void AnalysisDevQueryResult(bool bIsCallFromQueryDevInfo, PrivilegeIndexValue nLoginedPrivilege, int nResult)
		{
			try
			{
				// A non-admin login that gets result code 16 is ignored completely: neither the
				// password flag nor the failure counter changes.
				if (nLoginedPrivilege != PrivilegeIndexValue.Admin && 16 == nResult)
				{
					return;
				}
				// The account-error result and code 15 mark the device as needing a password
				// change rather than counting as a failure. Code 12 falls through both branches
				// and changes nothing.
				if ((int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR == nResult || 15 == nResult)
				{
					_objDevConnectStatus._bIsNeedChangePwd = true;
				}
				else if (12 != nResult)
				{
					// Any success clears the failure counter, so only consecutive failures count
					// toward a reconnect.
					if ((int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS == nResult)
					{
						_objDevConnectStatus._nDevInterfaceFailCount = 0;
					}
					else if (bIsCallFromQueryDevInfo)
					{
						SetDevNeedReconnectNPlayFlag();
					}
					else
					{
						_objDevConnectStatus._nDevInterfaceFailCount++;
						// Example: four failures in a row leave the counter at 4. The fifth
						// reaches 5 and sets the reconnect flag. The counter is not reset here, so
						// every later failure sets the flag again until a success clears it.
						if (_objDevConnectStatus._nDevInterfaceFailCount >= 5)
						{
							SetDevNeedReconnectNPlayFlag();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新权限变更UI
		/// </summary>
		public void RefreshPrivilegeChgUI()
		{
			try
			{
				// Privilege is recomputed first so that RefreshSharedDevAbilityUI, reached through
				// the status refresh, reads the new _objVMSAccessPrivilege.
				RefreshVMSAccessPrivilege(out _);
				// Passing the stored status makes the equality test in RefreshDevStatusUI true.
				// The repaint therefore happens only when
				// _objDevConnectStatus.IsNeedToRefreshConnectUI() asks for it.
				RefreshDevStatusUI(_nDevConnectStatus);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新通道错误U显示
		/// </summary>
		/// <param name="bIsErrorPwd">是否为密码错误</param>
		private void RefreshErrorPwdNotice(bool bIsErrorPwd)
		{
			try
			{
				bool isOk = CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer);
				// For a non-IPC device whose player key is channel 0, only the NVR channel parents
				// are fetched and the name colour is left alone. Every other case colours the
				// name.
				if (_nVMSDevType != VMSDevType.VMS_DEV_IPC && isOk && objDevKeysInPlayer._nDevChannel == 0)
				{
					GetNVRChanParents();
					return;
				}
				RefreshErrorPwdUI(bIsErrorPwd);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 唤醒低功耗设备
		/// </summary>
		/// <param name="bIsWakeupForLive"></param>
		private void WakeupLowPowerDevice(bool bIsWakeupForLive)
		{
			try
			{
				// Only the LowPower kit type is woken. Every other type returns without
				// doing anything.
				if (DevKitType.LowPower != _nDevKitType)
				{
					return;
				}
				DevBaseInfos objDevBaseInfos = null;
				// The wake-up call runs only when _objDevParams exists and yields base infos. Its
				// out result is discarded.
				if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) != null)
				{
					EvraVia.ViewsModule.WebModule.CloudBusiness.CloudDevBusiness.WakeupLowPowerDeviceBusiness(bIsWakeupForLive, ref objDevBaseInfos, out var _);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 获取通道对应名字
		/// </summary>
		/// <param name="nChannel">通道号</param>
		/// <returns>UI显示名字</returns>
		private string GetNVRChanUIName(int nChannel)
		{
			string sNVRChanName = string.Empty;
			try
			{
				// Channels are zero-based and labels are one-based: nChannel 0 gives "CH 1" and 3
				// gives "CH 4". An exception leaves the empty string.
				sNVRChanName = "CH " + (nChannel + 1);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return sNVRChanName;
		}

		/// <summary>
		/// 刷新通道错误U显示
		/// </summary>
		/// <param name="bIsErrorPwd">是否为密码错误</param>
		private void RefreshErrorPwdUI(bool bIsErrorPwd)
		{
			try
			{
				// The change is posted to the UI dispatcher so that worker threads can call this.
				// Exceptions inside the delegate need the inner try because the outer one has
				// already returned when it runs.
				UIForDispatchItem.Dispatcher.BeginInvoke((Action)delegate
				{
					try
					{
						// Password error shows red bold. Otherwise the default black normal style
						// is restored.
						CameraNameText.Foreground = (bIsErrorPwd ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black);
						CameraNameText.FontWeight = ((bIsErrorPwd ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal));
					}
					catch (Exception ex2)
					{
						ExceptionHelper.ExceptionParser(false, ref ex2, true);
					}
				}, System.Windows.Threading.DispatcherPriority.Background);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新nvr或playback状态
		/// </summary>
		/// <param name="bIsSetAsInit">是否初始化</param>
		/// <param name="bIsOnline">v是否在线</param>
		/// <param name="nDevConnectStatus">设备连接状态</param>
		private void RefreshNVROrPlaybackStatusUI(bool bIsSetAsInit, bool bIsOnline, DevConnectStatus nDevConnectStatus)
		{
			try
			{
				// There are three cases: a non-IPC device on channel 0 refreshes its live and
				// playback parent controls, an IPC handles its own playback view, and any other
				// channel does nothing.
				if (CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer) && _nVMSDevType != VMSDevType.VMS_DEV_IPC && objDevKeysInPlayer._nDevChannel == 0)
				{
					// GetNVRChanParents is evaluated before the init test, so it still runs during
					// init. Only the refresh is skipped.
					if (GetNVRChanParents() && !bIsSetAsInit)
					{
						_objNVRChanLiveParent.RefreshDeviceStatus(nDevConnectStatus, _objVMSAccessPrivilege);
						_objNVRChanPlaybackParent.RefreshDeviceStatus(nDevConnectStatus);
						// Going offline empties the map of online channel names so stale names are
						// not kept.
						if (!bIsOnline && _dicNVROnlineChanToName != null)
						{
							_dicNVROnlineChanToName.Clear();
						}
					}
				}
				else if (VMSDevType.VMS_DEV_IPC == _nVMSDevType)
				{
					if (GetIPCPlaybackWnd())
					{
						_objIPCPlaybackSimpleInfoView?.RefreshDeviceStatus(bIsOnline);
					}
					// This runs even when the playback window was not found. It returns by itself
					// while the device is online.
					EliminateIPCPlaybackAtOffline(nDevConnectStatus);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新设备连接U显示
		/// </summary>
		/// <param name="nDevConnectStatus">设备连接状态</param>
		/// <param name="objDevFlagsFromVMS">从vms获取的标志</param>
		private void RefreshDevConnectUIStatus(DevConnectStatus nDevConnectStatus, ref DevFlagsFromVMS objDevFlagsFromVMS)
		{
			try
			{
				if (VMSDevType.VMS_DEV_IPC == _nVMSDevType)
				{
					// An IPC defaults to CONNECTED when no VMS flags exist. Otherwise DeviceHelper
					// derives the state from the status and flags and may call
					// RefreshIPCNameByInfos back.
					ConnectUIStatus nConnUIStatus = ConnectUIStatus.CONNECTED;
					if (objDevFlagsFromVMS != null)
					{
						CyvaRia.Model.Device.DeviceHelper.RefreshDevConnectUIStatus(nDevConnectStatus, RefreshIPCNameByInfos, ref objDevFlagsFromVMS, out nConnUIStatus);
					}
					if (_objDevWndUIModule != null)
					{
						_objDevWndUIModule._ConnectUIStatus = nConnUIStatus;
					}
				}
				else if (_objDevWndUIModule != null)
				{
					// Non-IPC devices are always shown as CONNECT_FAILED here, whatever the
					// status.
					_objDevWndUIModule._ConnectUIStatus = ConnectUIStatus.CONNECT_FAILED;
				}
				string sDevUniqueKey = _objDevParams?._sDevUniqueKey;
				int? nOperateChannel = _objDevParams?._nOperateChannel;
				int iChannel = nOperateChannel.Value;
				// The live manager is keyed by _objDevInfoInPlayer and the playback manager by
				// unique key and operate channel, so both player sides learn the same status.
				CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.SetDevConnectStatus(nDevConnectStatus, ref _objDevInfoInPlayer);
				EvraVia.ViewsModule.PlayerWndManager.PlaybackWndManager.SetDevConnectStatus(sDevUniqueKey, iChannel, nDevConnectStatus);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新播放升级UI
		/// </summary>
		/// <param name="bIsCallFromSelf">自己调用</param>
		public void RefreshPlayerUpgradingUI(bool bIsCallFromSelf)
		{
			try
			{
				if (_objDevWndUIModule != null)
				{
					DevFlagsFromVMS objDevFlagsFromVMS = null;
					_objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
					// Missing VMS flags count as not upgrading.
					_objDevWndUIModule._DevListDeviceIsUpgrading = (objDevFlagsFromVMS?.IsIPCOrNVRChanUIUpgrading() ?? false);
				}
				// Calls from RefreshDevStatusUI skip the player icon refresh. External callers
				// also refresh the live player icon.
				if (!bIsCallFromSelf)
				{
					CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.RefreshPlayerUIIcon(ref _objDevInfoInPlayer);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 重置推送播放任务标志
		/// </summary>
		private void ResetPushPlayTaskFlagAtReconnect()
		{
			try
			{
				// Both fields change under _lockPushPlayTask so that code holding the same lock
				// sees them change together.
				lock (_lockPushPlayTask)
				{
					// A reset at time T holds off the next push-play task until T + 60 s.
					_objNextPushPlayTaskInterval = DateTime.Now.AddSeconds(60.0);
					_bAsyncPlayTaskHasCalled = false;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新设备状态(需要连接状态与其他标志位同步)
		/// </summary>
		/// <param name="nDevConnectStatus">设备连接状态</param>
		/// <param name="bIsSetAsInit">是否初始化</param>
		public void RefreshDevStatusUI(DevConnectStatus nDevConnectStatus, bool bIsSetAsInit = false)
		{
			try
			{
				// These two fields are written before the early return, so they follow every call
				// even when nothing is repainted.
				_nLatestDevConnectStatus = nDevConnectStatus;
				_bDevUIIsConnectedFlag = nDevConnectStatus == DevConnectStatus.IsOnline;
				// Only IsOnline counts as connected, so IsConnecting also resets the push-play
				// state, but only if a play task had already been called.
				if (!_bDevUIIsConnectedFlag && _bAsyncPlayTaskHasCalled)
				{
					ResetPushPlayTaskFlagAtReconnect();
				}
				// Repeated identical statuses are dropped unless the connect-status object asks
				// for a forced refresh.
				if (_nDevConnectStatus == nDevConnectStatus && !_objDevConnectStatus.IsNeedToRefreshConnectUI())
				{
					return;
				}
				// The status is stored before the refresh steps, so the next identical call is
				// recognised as a repeat.
				StoreConnectStatusFlag(nDevConnectStatus);
				DevFlagsFromVMS objDevFlagsFromVMS = null;
				_objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
				DevBaseInfos objDevBaseInfos = null;
				_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
				// Order: upgrading flag, connect state, base infos (online only), then abilities
				// and NVR/playback, which reuse the online flag.
				RefreshPlayerUpgradingUI(bIsCallFromSelf: true);
				RefreshDevConnectUIStatus(nDevConnectStatus, ref objDevFlagsFromVMS);
				if (_bDevUIIsConnectedFlag)
				{
					UpdateDevBaseInfos();
				}
				RefreshSharedDevAbilityUI(_bDevUIIsConnectedFlag, ref objDevBaseInfos);
				RefreshNVROrPlaybackStatusUI(bIsSetAsInit, _bDevUIIsConnectedFlag, nDevConnectStatus);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 保存设备状态至播放相关联标志
		/// </summary>
		/// <param name="nDevConnectStatus">设备连接状态</param>
		private void StoreConnectStatusFlag(DevConnectStatus nDevConnectStatus)
		{
			try
			{
				// The status is kept both in this control and in _objDevParams.
				_nDevConnectStatus = nDevConnectStatus;
				if (_objDevParams != null)
				{
					_objDevParams.StoreConnectStatusFlag(nDevConnectStatus);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新设备共享能力UI
		/// </summary>
		/// <param name="bIsOnline">是否在线</param>
		/// <param name="objDevBaseInfos">设备基本信息</param>
		private void RefreshSharedDevAbilityUI(bool bIsOnline, ref DevBaseInfos objDevBaseInfos)
		{
			try
			{
				DevFlagsFromVMS objDevFlagsFromVMS = null;
				DevFlagsFromCloud objDevFlagsFromCloud = null;
				// Being offline, missing VMS or cloud flags, or having no UI module hides the
				// setup entry and returns. The disk/SD flags keep their last values.
				if (!bIsOnline || _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null || _objDevParams?.GetDevFlagsFromCloud(ref objDevFlagsFromCloud) == null || _objDevWndUIModule == null)
				{
					if (_objDevWndUIModule != null)
					{
						_objDevWndUIModule._IsShowSetupUI = false;
					}
					return;
				}
				// SD support is judged only by SDK type DEV_SDK_TYPE_MNYDD. The NVR disk/SD area
				// is shown only when that type does not match.
				bool bIsDevSupportSD = objDevFlagsFromVMS?._nDevSDKType == DevSDKType.DEV_SDK_TYPE_MNYDD;
				bool bIsSharedDev = objDevFlagsFromCloud._bIsSharedDev;
				if (_objDevWndUIModule != null)
				{
					_objDevWndUIModule._IsShowNVRDiskOrSDUI = !bIsDevSupportSD;
				}
				// Only the Admin and Tourist VMS privileges compute the flags from device
				// abilities. Every other privilege disables both.
				switch (_objVMSAccessPrivilege)
				{
				case VMSLoginPrivilege.Privilege_Admin:
				case VMSLoginPrivilege.Privilege_Tourist:
				{
					DeviceAbilities objDeviceAbilities = null;
					if (_objDevParams?.GetDeviceAbilities(ref objDeviceAbilities) != null && _objDevWndUIModule != null)
					{
						// Example: with the SD ability, an SD card present and an unshared device,
						// the SD UI is enabled. Sharing the device alone disables it.
						_objDevWndUIModule._IsEnableNVRDiskOrSDUI = (objDeviceAbilities._bSDFlag && objDevFlagsFromVMS?._bIsSDExisited == true && !bIsSharedDev);
						// Setup needs all four: device privilege fetched, device login Admin,
						// online, and not shared.
						_objDevWndUIModule._IsShowSetupUI = (objDevFlagsFromVMS?._bHasGetPrivilege == true && objDevFlagsFromVMS?._nLoginedPrivilege == PrivilegeIndexValue.Admin && bIsOnline && !bIsSharedDev);
					}
					break;
				}
				default:
					if (_objDevWndUIModule != null)
					{
						_objDevWndUIModule._IsShowSetupUI = false;
						_objDevWndUIModule._IsEnableNVRDiskOrSDUI = false;
					}
					break;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// IPC轨迹播放设备离线消除选择通道
		/// </summary>
		/// <param name="nDevStatus">设备状态</param>
		private void EliminateIPCPlaybackAtOffline(DevConnectStatus nDevStatus)
		{
			try
			{
				if (nDevStatus == DevConnectStatus.IsOnline)
				{
					return;
				}
				DevUIRelatedStatus objDevUIRelatedStatus = null;
				// This acts only when status and player keys exist and the running playback comes
				// from the SD path.
				if (_objDevParams?.GetDevUIRelatedStatus(ref objDevUIRelatedStatus) == null || !EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule) || objPlaybackUICtrlModule._PlaybackPathTypeInPlaying != PlaybackPathType.SdPath || !CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer))
				{
					return;
				}
				bool bIgnorePlaying = false;
				// Playing is not ignored here, so either live channel playing or playback playing
				// triggers the stop.
				bool bIsChannelPlaying = objDevUIRelatedStatus.IsChannelPlaying(objDevKeysInPlayer._nDevChannel, bIgnorePlaying, out var bIsPlaybackPlaying, out var _);
				if (bIsChannelPlaying || bIsPlaybackPlaying)
				{
					// The file list is cleared before all playback is stopped.
					EvraVia.Views.MainWindowSplitDesign.VMSExpandBarView.ClearFileStylePlaybackList(true);
					EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler.PlaybackCtrlView.StopAllPlayback(true, true);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 确保快照配置相关
		/// </summary>
		/// <param name="bIsIPC">是否IPC</param>
		private void EnsureSnapshotConfigs(ref bool bIsIPC)
		{
			try
			{
				DevInfoInDb objDevInfoInDb = null;
				if (!CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer) || _objDevParams?.GetDevInfoInDb(ref objDevInfoInDb) == null)
				{
					return;
				}
				// Example: screenshot root "D:/shots/" and operate key "abc" give "D:/shots/abc/".
				_objDevInfoWndDatas._sCameraPath = LocalConfigHelper._ScreenShotPath + objDevInfoInDb.DevOperateUniqueKey + "/";
				string sThumbnailName = string.Empty;
				// bIsIPC is overwritten with the real device type. The caller's initial value
				// survives only when this method returns early.
				bIsIPC = (VMSDevType.VMS_DEV_IPC == _nVMSDevType);
				_objDevInfoWndDatas._sThumbnailFullName = CyvaRia.Model.FileRelated.VMSFileHelper.GetThumbnailFileFullPath(false, objDevInfoInDb.DevOperateUniqueKey, objDevInfoInDb.ProductName, objDevKeysInPlayer._nDevChannel, bIsIPC, out sThumbnailName);
				// The folder is created in advance so that later snapshots and thumbnails have
				// somewhere to be written.
				if (!System.IO.Directory.Exists(_objDevInfoWndDatas._sCameraPath))
				{
					System.IO.Directory.CreateDirectory(_objDevInfoWndDatas._sCameraPath);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 处理进入SD卡管理界面
		/// </summary>
		/// <param name="sender">控件对象</param>
		/// <param name="e">路由事件</param>
		private void HandleSDManager(object sender, RoutedEventArgs e)
		{
			try
			{
				// The SD card work is queued on the shared task queue through _objDevCommonTask
				// instead of running on the UI thread.
				ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.DevDefaultTask, HandleDeviceDevSDCardTask, ref _objDevCommonTask, ThreadCallBackType.CallBackFun1);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 以本地设备图片刷新设备UI
		/// </summary>
		/// <returns>是否成功</returns>
		private bool RefreshDevUIWithLocalPic()
		{
			bool bRet = false;
			try
			{
				// It returns false when there is no tile data, no camera folder or no thumbnail
				// file. True only means the image load was queued.
				if (DeviceInfoWndDatas.IsEmpty(ref _objDevInfoWndDatas) || !System.IO.Directory.Exists(_objDevInfoWndDatas._sCameraPath) || !System.IO.File.Exists(_objDevInfoWndDatas._sThumbnailFullName))
				{
					return bRet;
				}
				DevicePictureImgUI.Dispatcher.BeginInvoke((Action)delegate
				{
					// The thumbnail is decoded at the control's size. A null bitmap leaves the old
					// picture in place.
					BitmapImage bitmapImage = DialogHelper.GetBitmapImageByStream(_objDevInfoWndDatas._sThumbnailFullName, (int)DevicePictureImgUI.Width, (int)DevicePictureImgUI.Height);
					if (bitmapImage != null)
					{
						if (DevicePictureImgUI.Source != null)
						{
							DevicePictureImgUI.Source = null;
						}
						DevicePictureImgUI.Source = bitmapImage;
						DevicePictureImgUI.Opacity = 1.0;
						bitmapImage = null;
					}
				}, System.Windows.Threading.DispatcherPriority.Background);
				CynoNia.Model.WinApi.SystemHelper.CallGCFunction();
				bRet = true;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bRet;
		}

		/// <summary>
		/// 获取IPC背景图片UI
		/// </summary>
		/// <param name="bIsIPC">是否IPC</param>
		/// <param name="objDevKeysInPlayer">播放器中关键KEY</param>
		private void GetIPCBackgroundImgUI(bool bIsIPC, in DevKeysInPlayer objDevKeysInPlayer)
		{
			try
			{
				// Only an IPC with tile data, no new UI taken yet and an expired throttle time
				// goes on.
				if (!bIsIPC || DeviceInfoWndDatas.IsEmpty(ref _objDevInfoWndDatas) || _objDevInfoWndDatas._bHasGetNewDevUI || _objDevInfoWndDatas._objNextSnapBKImageTime.CompareTo(DateTime.Now) > 0)
				{
					return;
				}
				// The 5 s throttle is set before the availability check, so failed attempts are
				// throttled too: a call at T blocks all calls until T + 5 s.
				_objDevInfoWndDatas._objNextSnapBKImageTime = DateTime.Now.AddSeconds(5.0);
				DevUIRelatedStatus objDevUIRelatedStatus = null;
				if (!CyvaRia.Defines.SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, true, false) || _objDevParams._objDeviceInfo.GetDevUIRelatedStatus(ref objDevUIRelatedStatus) == null)
				{
					return;
				}
				EnsureSnapshotConfigs(ref bIsIPC);
				bool bIgnorePlaying = true;
				// Playing is ignored here. Only a change in the selected channel starts a new
				// picture.
				objDevUIRelatedStatus.IsChannelPlaying(_objDevParams._nOperateChannel, bIgnorePlaying, out var _, out var bIsChannelSelectedChg);
				if (bIsChannelSelectedChg)
				{
					// The flag is set before the snapshot, so this path does not retry after a
					// failure.
					_objDevInfoWndDatas._bHasGetNewDevUI = true;
					string sPictureName = string.Empty;
					string sThumbnailName = string.Empty;
					string sPicPath = string.Empty;
					// A nonzero snapshot result falls back to a queued live snapshot allowed up to
					// 60000 ms. Zero uses the local thumbnail.
					if (EvraVia.ViewsModule.DeviceManagerModule.DeviceCmdManagerEx.SnapShot(false, objDevKeysInPlayer._sDevUniqueKey, ref sPictureName, ref sThumbnailName, objDevKeysInPlayer._nDevChannel, out sPicPath, false) != 0)
					{
						SnapShotInLive(60000);
					}
					else
					{
						RefreshDevUIWithLocalPic();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 处理快照命令回调刷新设备UI
		/// </summary>
		public void HandleRefreshDeviceUI()
		{
			try
			{
				bool bIsIPC = true;
				// The IPC result is not used here. The call only refreshes the paths that
				// RefreshDevUIWithLocalPic checks.
				EnsureSnapshotConfigs(ref bIsIPC);
				RefreshDevUIWithLocalPic();
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 进入设备配置界面
		/// </summary>
		private void GotoDeviceSetupView()
		{
			try
			{
				if (CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer))
				{
					DevSetupWindow objDevSetupWindow = new DevSetupWindow(objDevKeysInPlayer._sDevUniqueKey);
					// ShowDialog is modal, so this call blocks until the setup window closes.
					objDevSetupWindow.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 设备配置入口
		/// </summary>
		/// <param name="sender">控件对象</param>
		/// <param name="e">路由事件参数</param>
		private void DealDeviceSetupBusiness(object sender, RoutedEventArgs e)
		{
			try
			{
				GotoDeviceSetupView();
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 获取NVR通道在线状态
		/// </summary>
		/// <returns>NVR通道在线状态</returns>
		public DevConnectStatus GetNVRChanConnectStatus()
		{
			try
			{
				return _nConnStatusForNVRChan;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			// Offline is returned only when reading the field throws.
			return DevConnectStatus.IsOffline;
		}

		/// <summary>
		/// 设置NVR通道在线状态
		/// </summary>
		/// <param name="bIsOnline">是否在线</param>
		public void SetNVRChanConnectStatus(bool bIsOnline)
		{
			try
			{
				_nConnStatusForNVRChan = (bIsOnline ? DevConnectStatus.IsOnline : DevConnectStatus.IsOffline);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 在播放界面快照
		/// </summary>
		/// <param name="nExcuteMaxDelayMillsecs">最大延迟时间</param>
		public void SnapShotInLive(int nExcuteMaxDelayMillsecs)
		{
			try
			{
				if (CheckIfPlayerKeyInfoOK(out var _))
				{
					bool bIsIPC = true;
					EnsureSnapshotConfigs(ref bIsIPC);
					// The delay is kept in a field because StartTask here takes only the callback.
					// A later call overwrites it.
					_nExcuteMaxDelayMillsecs = nExcuteMaxDelayMillsecs;
					ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.DevDefaultTask, HandleDeviceDevSnapShotTask, ref _objDevCommonTask, ThreadCallBackType.CallBackFun1);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 播放视频
		/// </summary>
		public void HandlePlayVideo(bool bIsPlayVideo)
		{
			try
			{
				if (CheckIfPlayerKeyInfoOK(out var _))
				{
					// True opens the video and false asks for the pre-close task, both through the
					// live window manager.
					VMSTaskType nVMSTaskType = VMSTaskType.OpenVideoTask;
					if (!bIsPlayVideo)
					{
						nVMSTaskType = VMSTaskType.PreCloseVideoTask;
					}
					CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.PlayLiveDirectly(ref _objDevInfoInPlayer, nVMSTaskType);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 图片双击播放
		/// </summary>
		/// <param name="sender">控件</param>
		/// <param name="e">路由事件</param>
		private void HandleDevicePictureDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Only a left double-click counts. Marking it handled stops further routing of the
				// click.
				if (MouseButton.Left == e.ChangedButton && e.ClickCount == 2)
				{
					e.Handled = true;
					EnsurePlayDeviceAndWakeupLowPowerDevice();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 弹出删除设备确认界面
		/// </summary>
		private void HandlePopupDeleteDeviceConfirmWnd()
		{
			try
			{
				DevInfoInDb objDevInfoInDb = null;
				if (_objDevParams?.GetDevInfoInDb(ref objDevInfoInDb) != null)
				{
					bool bIsOk = CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer);
					// The label prefers the database name, then the player unique key, and finally
					// the visible camera name.
					string sTarget = LanguageDefines._objDeviceDeleteConfirm + "\n\n" + LanguageDefines._objDevice;
					if (objDevInfoInDb != null)
					{
						sTarget = sTarget + "  :  [ " + objDevInfoInDb.Name + " ]";
					}
					else if (bIsOk)
					{
						sTarget = sTarget + "  :  [ " + objDevKeysInPlayer._sDevUniqueKey + " ]";
					}
					else
					{
						sTarget = sTarget + "  :  [ " + CameraNameText.Text + " ]";
					}
					// The delete task type goes to the confirm popup. This method only logs when
					// the popup returns true.
					if (DialogHelperEx.PopupOperateConfirmWnd(objDevKeysInPlayer._sDevUniqueKey, VMSTaskType.DevDeleteTask, sTarget, "", "", true))
					{
						CynoNia.Model.Log.LogHelper.WriteLog("Device " + objDevKeysInPlayer.GetDevOperateKey() + " about to be deleted");
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 删除设备
		/// </summary>
		/// <param name="sender">右键菜单</param>
		/// <param name="e">点击事件参数</param>
		private void HandleDeleteDevice(object sender, RoutedEventArgs e)
		{
			try
			{
				HandlePopupDeleteDeviceConfirmWnd();
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 刷新设备名名字
		/// </summary>
		/// <param name="sDeviceName">设备名</param>
		public void RefreshDeviceName(string sDeviceName)
		{
			try
			{
				// Empty names are ignored so the current label stays.
				if (!CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sDeviceName) && _objDevWndUIModule != null)
				{
					_objDevWndUIModule._DeviceName = sDeviceName;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 基于设备信息刷新IPC设备名
		/// </summary>
		public void RefreshIPCNameByInfos()
		{
			try
			{
				VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
				// Only an IPC takes its name from the database record here.
				if (_objDevParams?.GetDevInfoInDb(ref objDevInfoInDb) != null && _nVMSDevType == VMSDevType.VMS_DEV_IPC)
				{
					_objDevWndUIModule._DeviceName = objDevInfoInDb.Name;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 检查是否弹出提示，当单用户时弹出使用多个登录账户警告
		/// </summary>
		/// <param name="bIsCanReconnect">是否可重新连接</param>
		private void CheckSpecialLoginedUserNotice(out bool bIsCanReconnect)
		{
			// The default is true, so an early return or an exception still allows a reconnect.
			bIsCanReconnect = true;
			try
			{
				if (!CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer) || !CyvaRia.SDKHelper.DeviceInfosModule.GetDevBaseInfoItems(objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams._objDeviceInfo, out var objDevInfoInDb, out var _, out var objDevFlagsFromVMS, out var _, out var objDevFlagsFromCloud, false))
				{
					return;
				}
				string sNotice = string.Empty;
				string sHeadNotice = string.Empty;
				string sMapUniqueKey = string.Empty;
				if (objDevInfoInDb != null)
				{
					sHeadNotice = $"{objDevInfoInDb.Name}[{objDevInfoInDb.Mac}]:";
					sMapUniqueKey = objDevInfoInDb.DevMapUniqueKey;
				}
				// Reaching the account limit only adds a notice. Result 267386886 also blocks the
				// reconnect.
				switch (objDevFlagsFromVMS?._nLoginResult)
				{
				case (int)ALVOVIA_RESULT.IVY_RESULT_REACH_MAX:
					sNotice += LanguageDefines._objAccountMax;
					break;
				case 267386886:
					bIsCanReconnect = false;
					sNotice += LanguageDefines._objRUIDFConnectNotice;
					break;
				}
				// The notice appears only when both the text and the map key are non-empty, so a
				// blocked reconnect without a map key stays silent.
				if (sNotice != null && sNotice.Length > 0 && sMapUniqueKey != null && sMapUniqueKey.Length > 0)
				{
					_nIsFirstConfirmErrAccount++;
					UIForDispatchItem.Dispatcher.BeginInvoke((Action)delegate
					{
						EvraVia.ViewsModule.NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sHeadNotice + sNotice, 0);
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 确保设备播放并唤醒低功耗设备
		/// </summary>
		private void EnsurePlayDeviceAndWakeupLowPowerDevice()
		{
			try
			{
				// The left-button flag is cleared, a guardian task starts with live wake-up, and
				// then play is requested.
				_bIsLeftButtonDownFlag = false;
				bool bIsWakeupForLive = true;
				StartDeviceDataAndUIGuardianTask(bIsWakeupForLive);
				HandlePlayVideo(true);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 切换前的检查,并处理进入修改账户界面相关
		/// </summary>
		public void HandleReconnectOrAccountCheck(bool bIsAutoPopupMode)
		{
			try
			{
				DevBaseInfos objDevBaseInfos = null;
				// This proceeds only when player keys, device info and base infos are all
				// available.
				if (CheckIfPlayerKeyInfoOK(out var objDevKeysInPlayer) && CyvaRia.SDKHelper.DeviceInfosModule.IsDeviceInfoOK(objDevKeysInPlayer._sDevUniqueKey, ref _objDevParams) && _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) != null)
				{
					CheckSpecialLoginedUserNotice(out var bIsCanReconnect);
					if (bIsCanReconnect)
					{
						// Play and wake-up start before the password check, so they also run on
						// the password-change path.
						EnsurePlayDeviceAndWakeupLowPowerDevice();
						if (_objDevConnectStatus._bIsNeedChangePwd)
						{
							// A device needing a new password gets the account UI and is not
							// reconnected.
							HandleNeedModifyAccountUI(bIsAutoPopupMode);
							return;
						}
						SetDevNeedReconnectNPlayFlag();
						// The reconnect flag is set first, then the tile shows Connecting, which
						// counts as not connected, and the new-UID flag is reset.
						RefreshDevStatusUI(DevConnectStatus.IsConnecting);
						objDevBaseInfos.ResetNewUIDFlagAtClickReconnectDevice();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// 处理需要修改账户的UI
		/// </summary>
		/// <param name="bIsAutoPopupMode">是否自动弹出</param>
		private void HandleNeedModifyAccountUI(bool bIsAutoPopupMode)
		{
			try
			{
				// The prompt is shown only once the control is loaded and only to VMS admins.
				// Auto-popup mode also bumps the confirm counter.
				if (_bIsUserControlLoaded && VMSLoginPrivilege.Privilege_Admin == _objVMSAccessPrivilege)
				{
					if (bIsAutoPopupMode)
					{
						_nIsFirstConfirmErrAccount++;
					}
					UIForDispatchItem.Dispatcher.BeginInvoke((Action)delegate
					{
						try
						{
							RefreshErrorPwdNotice(true);
							EnsureModifyAccountWndUI();
						}
						catch (Exception ex2)
						{
							ExceptionHelper.ExceptionParser(false, ref ex2, true);
						}
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
	}
}

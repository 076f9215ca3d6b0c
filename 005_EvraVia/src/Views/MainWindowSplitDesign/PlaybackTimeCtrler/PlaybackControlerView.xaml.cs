/*
 * Drives the playback time bar: four stacked per-device record bars, a moving time picker, and
 * hour-block paging over one calendar day. The most recently constructed instance registers itself
 * in a static field, and the static entry points (search, start, pause, stop, seek, clear,
 * correct) forward to it and do nothing before it exists. A search fills an index-to-device map,
 * then queues a background task whose results are drawn into the bars on the UI thread. Starting
 * or seeking playback runs a DispatcherTimer that moves a shared foremost playing time by one
 * second per tick and converts it to a pixel offset. That time is guarded by one reader-writer
 * lock, and each seek or start-date set holds off automatic movement for three seconds so a tick
 * cannot overwrite it.
 */
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Defines;
using EvraVia.Model.Wins;
using EvraVia.Views.DIYViews;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar;
using EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler;
using EvraVia.Views.PlaybackDownload;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.ViewsModule.PlayerWndManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler
{
	/// <summary>
	/// PlaybackControlerView.xaml 的交互逻辑
	/// </summary>
	public partial class PlaybackControlerView : UserControl
	{
		/// <summary>播放设置对象</summary>
		public static Defines.PlaybackElements _objPlaybackElements = Defines.PlaybackElements.Instance;
		/// <summary>时间控件操作视图</summary>
		static PlaybackControlerView _objPlaybackControler = null;

		/// <summary>滑块时间刷新时间</summary>
		private static DateTime _objFormostPlayingTime = GlobalDefines._objNowZeroClockTime;
		/// <summary>滑块时间段刷新时间点</summary>
		private static DateTime _objRfTimeBlockInterval = GlobalDefines._objNowZeroClockTime;
		/// <summary>读写锁</summary>
		static ReaderWriterLockSlim _objPlayingTimeReaderWriterLock = new ReaderWriterLockSlim();
		/// <summary>当前允许自动移动时间滑块的时间点，暂停，设置，拖动和播放时要强制设置此值</summary>
		private static DateTime _objNextUpdateMovingTimerInterval = DateTime.MinValue;

		/// <summary>是否回放使用倒带</summary>
		private bool _bIsPlayAsRewind = false;
		/// <summary>是否已加载</summary>
		private bool _bIsLoaded = false;

		/// <summary>
		/// 播放下载录像窗口
		/// </summary>
		private PlaybackDownloaderView _objPlaybackDownloaderView = null;

		/// <summary>
		/// 搜索设备集合
		/// </summary>
		private ConcurrentDictionary<int, DeviceViewKeys> _dicDevViewKeysForSearch = null;

		/// <summary>
		/// Width of the bar grid, taken on Loaded and on each grid resize;
		/// RefreshTimerLinePickerPos hides the picker when its offset falls outside 0 to this
		/// width.
		/// </summary>
		private double _nTimeSliderListGridWidth = 0;
		/// <summary>
		/// Speed rate last applied to the timer interval; it starts at 1 to match the one-second
		/// interval the timer is created with, so nothing changes until the rate differs.
		/// </summary>
		private double _nPlaybackRadio;
		/// <summary>
		/// Current hour-block state (block number, hour mode, begin hour, begin seconds, width
		/// multiplier) shared by drawing, position math and click handling; GetTimeContainerRelated
		/// refills it by ref whenever a block is switched.
		/// </summary>
		private TimeContainerInfos _objTimeContainerInfos;

		/// <summary>
		/// 构造
		/// </summary>
		public PlaybackControlerView()
		{
			_nPlaybackRadio = 1;
			_objTimeContainerInfos = new TimeContainerInfos();

			// Failures during construction go to ExceptionParser instead of propagating out of the
			// constructor.
			try
			{
				InitializeComponent();

				// InitView registers this instance for the static entry points and builds the
				// bars; widths are not measured yet, so _bIsLoaded stays false until HandleLoaded
				// runs.
				InitView();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		private void InitView()
		{
			try
			{
				// The shared UI module becomes the binding source; if it cannot be obtained the
				// DataContext is left unset.
				if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					DataContext = objPlaybackUICtrlModule;
				}

				// From here on every static method acts on this instance; a later instance
				// replaces it.
				_objPlaybackControler = this;

				// 初始化时间记录
				_objFormostPlayingTime = GlobalDefines._objNowZeroClockTime;
				_objRfTimeBlockInterval = GlobalDefines._objNowZeroClockTime;

				// The bars must exist before any search, because GenerateRecordList addresses them
				// by index 0 to 3.
				GenerateTimeSliderList();
				// Shows or hides the cloud color notice for the path type currently shown in the
				// UI.
				SwitchCloudColorNoticeUI(objPlaybackUICtrlModule._PlaybackPathTypeForShow);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		#region 云录像切换接口

		/// <summary>
		/// 切换云录像域切换真实请求状态
		/// </summary>
		public static void SwitchCloudColorNotice(PlaybackPathType nRecordToViewerType)
		{
			try
			{
				// Before any view exists this call does nothing; the same null check guards every
				// static forwarder in this class.
				if (_objPlaybackControler == null)
				{
					return;
				}

				_objPlaybackControler.SwitchCloudColorNoticeUI(nRecordToViewerType);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 切换云录像域切换真实请求状态
		/// </summary>
		private void SwitchCloudColorNoticeUI(PlaybackPathType nRecordToViewerType)
		{
			try
			{
				// The cloud path gets a 20-pixel row for the color notice; any other path
				// collapses that row to 0 so the bars take the space.
				if (nRecordToViewerType == PlaybackPathType.CloudPath)
				{
					DialogHelper.RefreshUIVisibility(CloudRecordColorNoticeGrid, true);
					CloudColorNoticeRow.Height = new GridLength(20, GridUnitType.Pixel);
				}
				else
				{
					DialogHelper.RefreshUIVisibility(CloudRecordColorNoticeGrid, false);
					CloudColorNoticeRow.Height = new GridLength(0, GridUnitType.Pixel);
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}
		#endregion

		#region 视图加载

		/// <summary>
		/// 页面已加载
		/// </summary>
		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Re-reads the singleton so the cached static refers to the current
				// PlaybackElements instance.
				if (_objPlaybackElements != null && PlaybackElements.Instance != null)
				{
					_objPlaybackElements = PlaybackElements.Instance;
				}

				// These two values are the baseline for all offset math and for proportional
				// rescaling in HandleResizePlaybackControler.
				_objPlaybackElements._nTimeControlerWidth = TimeLinePickerOffset.ActualWidth;
				_objPlaybackElements._nTimeSliderLeftOffset = TimeLinePickerOffset.Margin.Left;

				// ActualWidth is 0 before layout has run, so the declared Width is the fallback.
				_nTimeSliderListGridWidth = 
					TimeSliderListGrid.ActualWidth > 0 ? TimeSliderListGrid.ActualWidth : TimeSliderListGrid.Width;
				
				// Handlers that need measured widths check this flag and return until it is set.
				_bIsLoaded = true;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}
		#endregion

		#region 播放列表记录

		/// <summary>
		/// 生成波段视图
		/// </summary>
		private void GenerateTimeSliderList()
		{
			try
			{
				// Without the shared dictionary or the grid there is nothing to build into.
				if (_objPlaybackElements == null || _objPlaybackElements._dicTimeSliderView == null || TimeSliderListGrid == null)
				{
					return;
				}

				// Both collections are emptied first so a repeated call does not stack extra bars
				// or keep stale keys.
				TimeSliderListGrid.Children.Clear();
				_objPlaybackElements._dicTimeSliderView.Clear();

				// Exactly four bars, one per grid row; the bar key equals its row, and
				// GenerateRecordList uses the same number as the device's index in
				// _dicDevViewKeysForSearch.
				for (int nCount = 0; nCount < 4; nCount++)
				{
					try
					{
						TimeSliderView objTimeSliderView = new TimeSliderView();
						TimeSliderListGrid.Children.Add(objTimeSliderView);
						Grid.SetRow(objTimeSliderView, nCount);
						Grid.SetColumn(objTimeSliderView, 0);
						// A failure on one bar is caught inside the loop so the remaining bars are
						// still built.
						_objPlaybackElements._dicTimeSliderView.TryAdd(nCount, objTimeSliderView);
					}
					catch (Exception objException)
					{
						ExceptionHelper.ExceptionParser(false, ref objException, true);
					}
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 清除播放列表
		/// </summary>
		/// <param name="bIsBlockLogic">手动清空需要阻塞逻辑</param>
		/// <param name="bIsClearAllRecordsFromUI">是否清空UI中的播放列表</param>
		public static void ClearPlaybackList(bool bIsBlockLogic, bool bIsClearAllRecordsFromUI = false)
		{
			try
			{
				if (_objPlaybackControler == null)
				{
					return;
				}

				_objPlaybackControler.HandleClearPlaybackList(bIsBlockLogic, bIsClearAllRecordsFromUI);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 清除播放列表
		/// </summary>
		/// <param name="bIsBlockLogic">手动清空需要阻塞逻辑</param>
		/// <param name="bIsClearAllRecordsFromUI">是否清空UI中的播放列表</param>
		private void HandleClearPlaybackList(bool bIsBlockLogic, bool bIsClearAllRecordsFromUI = false)
		{
			try
			{
				// Returns when a clear is already in progress or when no bars exist yet;
				// _bIsHandlingCleanPBList is the re-entry guard.
				if (_objPlaybackElements == null ||
					_objPlaybackElements._bIsHandlingCleanPBList ||
					_objPlaybackElements._dicTimeSliderView == null ||
					_objPlaybackElements._dicTimeSliderView.Count <= 0)
				{
					return;
				}

				// The guard is set before dispatching and cleared at the end of the dispatched
				// work; Dispatcher.Invoke waits for the UI thread, so the flag covers the whole
				// clear.
				_objPlaybackElements._bIsHandlingCleanPBList = true;

				Dispatcher.Invoke((() =>
				{
					// Within this file only the search task passes true; the correction and
					// single-record paths keep the record data at this point.
					if (bIsClearAllRecordsFromUI)
					{
						_objPlaybackElements._dicDevPlaybackFiles.Clear();
					}

					SortedList<DateTime, DevPlaybackInfos> listRecordInfosForSwitch = null;

					SortedList<DateTime, DateTime> listAlarmLogsForSwitch = null;

					// Each bar is redrawn against the current time with a new default key and null
					// record and alarm lists, which is how a bar is blanked here.
					foreach (KeyValuePair<int, TimeSliderView> objKVPForTimeSliderView in _objPlaybackElements._dicTimeSliderView)
					{
						TimeSliderView objTimeSliderView = objKVPForTimeSliderView.Value;
						DeviceViewKeys objDevViewKeys = new DeviceViewKeys();
						objTimeSliderView.GenerateTimeSpan(
							DateTime.Now, ref objDevViewKeys, ref listRecordInfosForSwitch, ref listAlarmLogsForSwitch);
					}

					_objPlaybackElements._bIsHandlingCleanPBList = false;
				}));

			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 检测NVR当前设备是否在播放
		/// </summary>
		public static bool CheckIfNVRAnyChanPlaying(string sDevUniqueKey, int nCurrentChan, ref DateTime objNextPlayTime, ref DateTime objNextEndTime, out bool bIsEndPlayback)
		{
			bool bResult = false;
			bIsEndPlayback = false;

			try
			{
				// The shared foremost playing time is the reference handed to the window manager,
				// which fills the ref times and bIsEndPlayback; on an exception the result stays
				// false.
				bResult = PlaybackWndManager.CheckIfNVRAnyChanPlaying(
					sDevUniqueKey, nCurrentChan, _objFormostPlayingTime, ref objNextPlayTime, ref objNextEndTime, out bIsEndPlayback);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return bResult;
		}
		#endregion

		#region 刷新播放列表

		/// <summary>
		/// 搜索播放结束之后需要进行的逻辑
		/// </summary>
		private void DoAfterSearchPlayback()
		{
			try
			{
				// Runs on the search task after DoSearchPlayback; the speed reset happens even
				// when the search yielded no devices.
				if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					// 修正搜索之后需要将4.0设置为1.0
					objPlaybackUICtrlModule.ResetPlaybackSpeedRate();
				}

				// No searched devices means there is nothing to draw.
				if (_dicDevViewKeysForSearch == null || _dicDevViewKeysForSearch.Count <= 0)
				{
					return;
				}

				// If the shown path type was switched while the search ran, the result belongs to
				// the old type and is dropped.
				if (_objPlaybackElements._objPlaybackPathType != objPlaybackUICtrlModule._PlaybackPathTypeForShow)
				{
					return;
				}

				DeviceViewKeys objDevViewKeys1st = null;
				// Only the first non-null key is used; for SD and cloud paths only that one
				// device's list is reshaped below.
				foreach (KeyValuePair<int, DeviceViewKeys> pair in _dicDevViewKeysForSearch)
				{
					if (pair.Value == null)
					{
						continue;
					}

					objDevViewKeys1st = pair.Value;
					break;
				}


				if (_objPlaybackElements._objPlaybackPathType == PlaybackPathType.SdPath ||
					_objPlaybackElements._objPlaybackPathType == PlaybackPathType.CloudPath)
				{
					//播放列表若为空， 则直接退出
					if (_objPlaybackElements._dicDevPlaybackFiles == null ||
					!_objPlaybackElements._dicDevPlaybackFiles.ContainsKey(objDevViewKeys1st))
					{
						return;
					}

					// A ref to the list field inside the stored entry, so a replacement list
					// written by the Generate calls lands back in the dictionary.
					ref SortedList<DateTime, DevPlaybackInfos> listRecord = ref _objPlaybackElements._dicDevPlaybackFiles[objDevViewKeys1st].listRecordInfos;
					// 如果是SD卡录像 则需要分割连续录像
					if (_objPlaybackElements._objPlaybackPathType == PlaybackPathType.SdPath)
					{
						// After the SD list is reshaped the whole file dictionary is cleared, and
						// GenerateRecordList is skipped below, so SD results are not drawn into
						// the bars here.
						VMSExpandBarView.GenerateSdFileStyleRecordList(_objPlaybackElements._objUIBeginTime, ref listRecord);
						_objPlaybackElements._dicDevPlaybackFiles.Clear();
					}
					// 如果是云录像
					else if (_objPlaybackElements._objPlaybackPathType == PlaybackPathType.CloudPath)
					{
						VMSExpandBarView.GenerateCloudFileStyleRecordList(_objPlaybackElements._objUIBeginTime, ref listRecord);

						if (objPlaybackUICtrlModule != null)
						{
							//时间控制器需要回归时间点
							objPlaybackUICtrlModule._CloudRecordIndex = 
								_objPlaybackElements._objUIBeginTime.Date == DateTime.Now.Date ? 0 : listRecord.Count - 1;
						}
					}
				}

				// Every path type except SD is drawn into the bars from the stored data.
				if (_objPlaybackElements._objPlaybackPathType != PlaybackPathType.SdPath)
				{
					GenerateRecordList();
				}

				// 如果是云录像， 则直接播放
				if (_objPlaybackElements._objPlaybackPathType == PlaybackPathType.CloudPath)
				{
					// Cloud playback starts straight after drawing, without a separate start call.
					CloudPlaybackExpandView.PlayImmediately();
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 修正录像时间
		/// </summary>
		public static void CorrectSdRecordTimeSpan(DeviceViewKeys objDevViewKey, int nRecordTimeMillionsecs)
		{
			try
			{
				if (_objPlaybackControler == null)
				{
					return;
				}

				_objPlaybackControler.HandleCorrectSdRecordTimeSpan(objDevViewKey, nRecordTimeMillionsecs);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 修正录像时间
		/// </summary>
		private void HandleCorrectSdRecordTimeSpan(DeviceViewKeys objDevViewKey, int nRecordTimeMillionsecs)
		{
			try
			{
				if (_objPlaybackElements == null ||
					_objPlaybackElements._dicTimeSliderView == null ||
					_objPlaybackElements._dicDevPlaybackFiles == null)
				{
					return;
				}

				// Bars are blanked first while record data is kept (second argument false);
				// everything is redrawn at the end.
				ClearPlaybackList(true, false);

				var viewkeys = new List<DeviceViewKeys> { objDevViewKey };

				if (_objPlaybackElements._dicTimeSliderView == null)
				{
					return;
				}

				// With a single key the loop runs once; the cap of 4 matches the number of bars.
				int nLoop1 = 4 < viewkeys.Count ? 4 : viewkeys.Count;
				for (int nChannelCount = 0; nChannelCount < nLoop1; nChannelCount++)
				{
					try
					{
						// Stops once the index passes the bars that exist.
						if (_objPlaybackElements._dicTimeSliderView.Count <= nChannelCount)
						{
							break;
						}

						// A device with no stored entry or an empty list is skipped.
						if (!_objPlaybackElements._dicDevPlaybackFiles.ContainsKey(viewkeys[nChannelCount]))//没有数据并直接退出
						{
							continue;
						}

						if (_objPlaybackElements._dicDevPlaybackFiles[viewkeys[nChannelCount]].listRecordInfos.Count <= 0)
						{
							continue;
						}

						// The stored list is copied before its values are walked.
						SortedList<DateTime, DevPlaybackInfos> listNewRecordInfos = 
							new SortedList<DateTime, DevPlaybackInfos>(_objPlaybackElements._dicDevPlaybackFiles[viewkeys[nChannelCount]].listRecordInfos);

						// Only the first entry in begin-time order is touched: its end becomes
						// begin plus nRecordTimeMillionsecs, e.g. 10:00:00 with 90000 gives
						// 10:01:30; the break stops after it.
						foreach (DevPlaybackInfos objPlaybackInfos in listNewRecordInfos.Values)
						{
							objPlaybackInfos._objEndTime = objPlaybackInfos._objBeginTime.AddMilliseconds(nRecordTimeMillionsecs);
							break;
						}
					}
					catch (Exception objException)
					{
						ExceptionHelper.ExceptionParser(false, ref objException, true);
					}


				}

				// Redraws every searched device from the stored data.
				GenerateRecordList();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 生成录像列表
		/// </summary>
		public static void GenerateOneRecordUI(DeviceViewKeys objDevViewKey, DateTime objBeginTime, DevPlaybackInfos objPlaybackInfo)
		{
			try
			{
				if (_objPlaybackControler == null)
				{
					return;
				}

				_objPlaybackControler.HandleGenerateOneRecord(objDevViewKey, objBeginTime, objPlaybackInfo);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 生成录像列表
		/// </summary>
		private void HandleGenerateOneRecord(DeviceViewKeys objDevViewKey, DateTime objBeginTime, DevPlaybackInfos objPlaybackInfo)
		{
			try
			{
				if (_objPlaybackElements == null ||
					_objPlaybackElements._dicTimeSliderView == null ||
					_objPlaybackElements._dicDevPlaybackFiles == null)
				{
					return;
				}

				// Moves the playing time to midnight of the record's date and holds off automatic
				// movement for three seconds.
				SetRecordPlayStartDate(objBeginTime);

				ClearPlaybackList(true, false);

				// All devices' data is dropped, so afterwards this one record is the only entry.
				_objPlaybackElements._dicDevPlaybackFiles.Clear();

				// 目前这里仅处理本地导入
				if (!_objPlaybackElements._dicDevPlaybackFiles.ContainsKey(objDevViewKey))
				{
					_objPlaybackElements._dicDevPlaybackFiles.TryAdd(objDevViewKey, new VMSRecordInfos());
				}

				ref SortedList<DateTime, DevPlaybackInfos> listPlaybackInfos = ref _objPlaybackElements._dicDevPlaybackFiles[objDevViewKey].listRecordInfos;

				// If a record with the same begin time already exists it is kept and the new one
				// ignored.
				if (!listPlaybackInfos.ContainsKey(objBeginTime))
				{
					listPlaybackInfos.Add(objBeginTime, objPlaybackInfo);
				}

				// GenerateRecordList draws only keys present in _dicDevViewKeysForSearch, so this
				// device appears only if it was part of the last search.
				GenerateRecordList();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 消除回放离线设备
		/// </summary>
		public static void EliminatePbOfflineChan(DeviceViewKeys objDevViewKeys)
		{
			try
			{
				if (_objPlaybackControler == null)
				{
					return;
				}

				_objPlaybackControler.HandleEliminatePbOfflineChan(objDevViewKeys);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 消除回放离线设备
		/// </summary>
		private void HandleEliminatePbOfflineChan(DeviceViewKeys objDevViewKeys)
		{
			// All work runs on the UI thread because it redraws bars; Invoke blocks the caller
			// until it finishes.
			Dispatcher.Invoke((() =>
			{
				try
				{
					if (_objPlaybackElements._dicTimeSliderView == null)
					{
						return;
					}

					int nChanPos = 0;
					var itorDicDevPlaybackFiles = _objPlaybackElements._dicDevPlaybackFiles.GetEnumerator();

					while (itorDicDevPlaybackFiles.MoveNext())
					{
						var entry = itorDicDevPlaybackFiles.Current;

						// Entries are matched by operate key. nChanPos is the device's search index,
						// which is the bar that shows it.
						if (entry.Key._sDevOperateKey == objDevViewKeys._sDevOperateKey)
						{
							// The device's records are emptied before its bar is redrawn, so the
							// bar shows none.
							entry.Value.listRecordInfos.Clear();
							//生成UI
							var sliderviewDevViewKeys = entry.Key;
							// Stays -1 when the key is not among the searched devices; TryGetValue
							// then fails and no bar is touched.
							nChanPos = -1;
							if (_dicDevViewKeysForSearch != null)
							{
								foreach (var pairSearch in _dicDevViewKeysForSearch)
								{
									if (Equals(pairSearch.Value, entry.Key))
									{
										nChanPos = pairSearch.Key;
										break;
									}
								}
							}
							if (_objPlaybackElements._dicTimeSliderView.TryGetValue(nChanPos, out TimeSliderView objTimeSliderView))
							{
								objTimeSliderView.GenerateTimeSpan(
									_objPlaybackElements._objUIBeginTime, ref sliderviewDevViewKeys,
									ref entry.Value.listRecordInfos, ref entry.Value.listAlarmLogs);
							}
						}
					}

					// Redraws the current hour block across all bars.
					HandleSwitchTimeSlideBlock(_objTimeContainerInfos.nTimeSlideBlock);

					// The window manager receives the updated file map after the bars are redrawn.
					PlaybackWndManager.EliminateOffline(ref _objPlaybackElements._dicDevPlaybackFiles);
				}
				catch (Exception objException)
				{
					ExceptionHelper.ExceptionParser(false, ref objException, true);
				}
			}));

		}

		/// <summary>
		/// 生成录像列表
		/// </summary>
		private void GenerateRecordList()
		{
			// UI-thread redraw of every searched device from _dicDevPlaybackFiles, followed by the
			// row layout and a reset to the first hour block.
			Dispatcher.Invoke((() =>
			{
				try
				{
					if (_objPlaybackElements == null || _objPlaybackElements._dicTimeSliderView == null)
					{
						return;
					}

					// Number of visible rows, capped at the four bars.
					int nLoop1 = 4 < _dicDevViewKeysForSearch.Count ? 4 : _dicDevViewKeysForSearch.Count;
					int nCount = -1;

					// The loop variable is unused; entries are looked up by the running index 0,
					// 1, 2..., which matches the contiguous indexes HandleStartSearchRecordList
					// assigns.
					foreach (var viewKeys in _dicDevViewKeysForSearch)
					{
						try
						{
							nCount++;

							// A gap in the indexes skips that position.
							if (!_dicDevViewKeysForSearch.ContainsKey(nCount))
							{
								continue;
							}

							var objDevViewKeys = _dicDevViewKeysForSearch[nCount];

							// A searched device with no results leaves its bar as the last clear
							// drew it.
							if (!_objPlaybackElements._dicDevPlaybackFiles.ContainsKey(objDevViewKeys))
							{
								continue;
							}

							ref var listRecordInfos = ref _objPlaybackElements._dicDevPlaybackFiles[objDevViewKeys].listRecordInfos;
							ref var listAlarmLog = ref _objPlaybackElements._dicDevPlaybackFiles[objDevViewKeys].listAlarmLogs;

							_objPlaybackElements._dicTimeSliderView[nCount].GenerateTimeSpan(
								_objPlaybackElements._objUIBeginTime, 
								ref objDevViewKeys, 
								ref listRecordInfos, 
								ref listAlarmLog);
						}
						catch (Exception objException)
						{
							ExceptionHelper.ExceptionParser(false, ref objException, true);
						}
					}

					// Example: two devices give rows 1 and 2 equal star height and rows 3 and 4
					// zero; zero devices fall to default and show all four rows.
					switch (nLoop1)
					{
						case 1:
							TimeSliderRow1.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow2.Height = new GridLength(0, GridUnitType.Pixel);
							TimeSliderRow3.Height = new GridLength(0, GridUnitType.Pixel);
							TimeSliderRow4.Height = new GridLength(0, GridUnitType.Pixel);
							break;
						case 2:
							TimeSliderRow1.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow2.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow3.Height = new GridLength(0, GridUnitType.Pixel);
							TimeSliderRow4.Height = new GridLength(0, GridUnitType.Pixel);
							break;
						case 3:
							TimeSliderRow1.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow2.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow3.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow4.Height = new GridLength(0, GridUnitType.Pixel);
							break;
						case 4:
						default:
							TimeSliderRow1.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow2.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow3.Height = new GridLength(1, GridUnitType.Star);
							TimeSliderRow4.Height = new GridLength(1, GridUnitType.Star);
							break;
					}


					// Each redraw returns the view to block 1 and re-lays the bars for it.
					_objTimeContainerInfos.nTimeSlideBlock = 1;
					HandleSwitchTimeSlideBlock(_objTimeContainerInfos.nTimeSlideBlock);
				}
				catch (Exception objException)
				{
					ExceptionHelper.ExceptionParser(false, ref objException, true);
				}
			}));
		}
		#endregion

		#region 播放

		/// <summary>
		/// 获取时间控制器中的开始时间
		/// </summary>
		public static DateTime GetPlayControlerBeginTime()
		{
			try
			{
				// Falls back to the current time when no playback elements object exists.
				return _objPlaybackElements == null ? DateTime.Now : _objPlaybackElements._objUIBeginTime;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return DateTime.Now;
		}

		public static int StartALLPlayback(DateTime objBeginTime)
		{
			// 1 means no view or an exception; otherwise the value comes from
			// HandleStartALLPlayback.
			int nResult = 1;
			try
			{
				if (_objPlaybackControler == null)
				{
					return nResult;
				}

				nResult = _objPlaybackControler.HandleStartALLPlayback(objBeginTime);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		public int HandleStartALLPlayback(DateTime objBeginTime)
		{
			int nResult = 1;
			try
			{
				// These three guards return the fixed code 267386882; an exception leaves 1, and
				// success gives 0.
				if (_objPlaybackElements == null || _objPlaybackElements._dicDevPlaybackFiles == null)
				{
					return 267386882;
				}

				if (_objPlaybackElements._dicDevPlaybackFiles.Count <= 0)
				{
					return 267386882;
				}

				if (PlaybackVideoList._objPlaybackVideoList == null)
				{
					return 267386882;
				}

				// 开始回放
				PlaybackWndManager.StartALL(objBeginTime, ref _objPlaybackElements._dicDevPlaybackFiles);

				// 刷新UI
				RefreshTimerRelatedUI(true);

				// The timer was started by RefreshTimerRelatedUI(true), which also redraws the
				// current block.
				nResult = 0;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 弹出下载录像窗口
		/// </summary>
		public static void PopupDownloadRecord()
		{
			try
			{
				if (_objPlaybackControler == null)
				{
					return;
				}

				_objPlaybackControler.HandlePopupDownloadRecord();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 弹出下载录像窗口
		/// </summary>
		private void HandlePopupDownloadRecord()
		{
			try
			{
				string strNotice = LanguageDefines._objPlaybackSwitchNotice.ToString();

				// Without the UI module no window is shown.
				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				if (objPlaybackUICtrlModule._PlaybackPathTypeInPlaying != PlaybackPathType.CloudPath)//Web云录像不生效
				{
					// For every path other than cloud the user must confirm first; declining ends
					// here.
					if (!DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.PlaybackDownloadTask, strNotice))
					{
						return;
					}
				}

				// Turning Topmost on and then off raises an open window to the front without
				// leaving it pinned.
				if (_objPlaybackDownloaderView != null)
				{
					_objPlaybackDownloaderView.Topmost = true;
					_objPlaybackDownloaderView.Topmost = false;
				}
				else
				{
					_objPlaybackDownloaderView = new PlaybackDownloaderView();
					_objPlaybackDownloaderView.InitByNVR(ref _objPlaybackElements._dicDevPlaybackFiles);
					// ShowDialog is modal, so execution waits here until the window closes; the
					// field is then cleared.
					_objPlaybackDownloaderView.ShowDialog();
					_objPlaybackDownloaderView = null;
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
			finally
			{
				try
				{
					// If an exception struck after the window was created, it is closed here and
					// the field cleared.
					if (_objPlaybackDownloaderView != null)
					{
						_objPlaybackDownloaderView.Close();
						_objPlaybackDownloaderView = null;
					}
				}
				catch (Exception objException)
				{
					ExceptionHelper.ExceptionParser(false, ref objException, true);
				}
			}
		}

		/// <summary>
		/// 刷新计时器相关
		/// </summary>
		private void RefreshTimerRelatedUI(bool bIsPlay)
		{
			try
			{
				// Dispatched because the timer and the bars belong to the UI thread.
				Dispatcher.Invoke((() =>
				{
					if (bIsPlay)
					{
						// Play redraws the current block, then creates the timer once or restarts
						// a stopped one.
						HandleSwitchTimeSlideBlock(_objTimeContainerInfos.nTimeSlideBlock);

						if (_objPlaybackElements._timerPlayback == null)
						{
							CreatePlaybackTimeTicker();
						}
						else
						{
							if (!_objPlaybackElements._timerPlayback.IsEnabled)
							{
								_objPlaybackElements._timerPlayback.Start();
							}
						}
					}
					else
					{
						// Stopping a timer that was never created does nothing.
						if (_objPlaybackElements._timerPlayback == null)
						{
							return;
						}

						if (_objPlaybackElements._timerPlayback.IsEnabled)
						{
							_objPlaybackElements._timerPlayback.Stop();
						}
					}
				}));
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 创建播放计时器
		/// </summary>
		private void CreatePlaybackTimeTicker()
		{
			try
			{
				if (_objPlaybackElements == null)
				{
					return;
				}

				// Only one timer is ever created, so TimerSetNewDateTime is attached once.
				if (_objPlaybackElements._timerPlayback != null)
				{
					return;
				}

				// Ticks every second at speed 1; TimerSetNewDateTime rescales the interval
				// whenever the rate changes.
				_objPlaybackElements._timerPlayback = new System.Windows.Threading.DispatcherTimer
				{
					Interval = TimeSpan.FromSeconds(1),
					IsEnabled = true
				};
				_objPlaybackElements._timerPlayback.Tick += new EventHandler(TimerSetNewDateTime);
				_objPlaybackElements._timerPlayback.Start();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 暂停或继续
		/// </summary>
		public static int PauseNotResumeAllPlayback(bool bIsPause)
		{
			int nResult = 1;
			try
			{
				if(_objPlaybackControler == null)
				{
					return nResult;
				}

				nResult = _objPlaybackControler.HandlePauseNotResumeAllPlayback(bIsPause);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 暂停或继续
		/// </summary>
		private int HandlePauseNotResumeAllPlayback(bool bIsPause)
		{
			int nResult = 1;
			try
			{
				// Player windows are paused only when a playback video list exists, but the timer
				// is toggled either way: pause stops it, resume starts it.
				if (PlaybackVideoList._objPlaybackVideoList != null)
				{
					PlaybackWndManager.PauseOrResumeALL(bIsPause);
				}

				RefreshTimerRelatedUI(!bIsPause);

				// Returns 0 unless an exception occurred.
				nResult = 0;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 停止播放
		/// </summary>
		public static int StopPlaybackTask(bool bIsResetTimeSlider = true)
		{
			int nResult = 1;
			try
			{
				if (_objPlaybackControler == null)
				{
					return nResult;
				}

				nResult = _objPlaybackControler.HandleStopPlaybackTask(bIsResetTimeSlider);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 停止播放
		/// </summary>
		private int HandleStopPlaybackTask(bool bIsResetTimeSlider = true)
		{
			int nResult = 1;
			try
			{
				// Without the UI module nothing is stopped and the result stays 1.
				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return nResult;
				}

				// All player windows and the cloud player are stopped before the timer.
				PlaybackWndManager.StopALL();

				CloudPlaybackExpandView.StopPlayback();

				// 如果由NVR进行播放停止的话，则不重置时间滑块
				if (bIsResetTimeSlider)
				{
					PlaybackUICtrlModule.ResetForemostPbDateTime(0);
				}

				// Stops the timer and moves the picker to the left edge.
				HandleStopTimer();

				// Clearing the playing path type marks that nothing is playing.
				objPlaybackUICtrlModule._PlaybackCurrentFrames = 0;
				objPlaybackUICtrlModule._PlaybackPathTypeInPlaying = PlaybackPathType.NonePath;

				nResult = 0;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 停止计时器
		/// </summary>
		private void HandleStopTimer()
		{
			try
			{
				RefreshTimerRelatedUI(false);
				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				// Offset 0 lies inside the grid width, so the picker stays visible at the start of
				// the bar.
				RefreshTimerLinePickerPos(0, objPlaybackUICtrlModule);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}


		/// <summary>
		/// 更新时间类回调
		/// </summary>
		private void TimerSetNewDateTime(object sender, EventArgs e)
		{
			// Tick handler: while a stream is flowing it advances the foremost time by one second
			// (backwards when rewinding) and moves the picker.
			DateTime objFormostPlayingTime;

			try
			{
				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				// While waiting for a stream nothing changes, not even the speed check.
				if (objPlaybackUICtrlModule._IsWaittingStreamUI)
				{
					return;
				}

				if (_objPlaybackElements == null)
				{
					return;
				}

				//更换倍速速率
				double nPbSpeed = PlaybackUICtrlModule.GetPlaybackSpeedRate(out _bIsPlayAsRewind, out bool bIsChangedRate);

				// 如果改变了播放速率，则需要改变速率
				if (_nPlaybackRadio != nPbSpeed)
				{
					_nPlaybackRadio = nPbSpeed;
					// The interval is 10,000,000 ticks (one second) divided by the rate: 2.0 gives
					// 0.5 s and 0.5 gives 2 s; each tick still adds one second, so the bar moves
					// at playback speed.
					_objPlaybackElements._timerPlayback.Interval = new TimeSpan((int)(1000000 * 10 / _nPlaybackRadio));
				}

				// Speed changes apply even without a stream, but the time only advances with one.
				if (!objPlaybackUICtrlModule._IsPlaybackHasStream)
				{
					return;
				}

				double nLeft = objPlaybackUICtrlModule._TimerSliderMargin.Left;
				long nPlayingTimerSeconds = 0;
				// bIsCanUpdateUI is false during the three-second hold after a seek or when the
				// lock was not entered; the picker then stays where it is.
				objFormostPlayingTime = CalcTimerMoveToNewTime(ref nLeft, ref nPlayingTimerSeconds, out bool bIsCanUpdateUI);


				if (bIsCanUpdateUI)
				{
					RefreshTimerLinePickerPos(nLeft, objPlaybackUICtrlModule);
				}

				//测试
				if (objPlaybackUICtrlModule != null && objPlaybackUICtrlModule._IsTestUI)
				{
					// Test mode writes the computed time into the hover label on the UI thread.
					Dispatcher.Invoke((() =>
					{
						try
						{
							TimeSplit2HoursText.Text = objFormostPlayingTime.ToString("HH:mm:ss");
						}
						catch (Exception objException)
						{
							ExceptionHelper.ExceptionParser(false, ref objException, true);
						}
					}));
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}
		#endregion

		#region 控件尺寸变化

		private void HandleResizePlaybackControler()
		{
			try
			{
				// Before Loaded there is no baseline width to scale from.
				if (!_bIsLoaded)
				{
					return;
				}

				if (_objPlaybackElements == null)
				{
					return;
				}

				// An unchanged width needs no rescaling.
				if (_objPlaybackElements._nTimeControlerWidth == TimeLinePickerOffset.ActualWidth)
				{
					return;
				}

				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				// The timer is stopped while offsets are rescaled so a tick cannot draw with a
				// half-updated width, then restarted below if it was running.
				bool bIsTimerRunning = _objPlaybackElements._timerPlayback != null && _objPlaybackElements._timerPlayback.IsEnabled;
				RefreshTimerRelatedUI(false);

				//计算换算率
				_objPlaybackElements._nTimeSliderLeftOffset =
					_objPlaybackElements._nTimeSliderLeftOffset * TimeLinePickerOffset.ActualWidth / _objPlaybackElements._nTimeControlerWidth;

				// The left offset and the picker margin both scale by new width over old width;
				// e.g. offset 20 with width 800 becoming 1000 gives 25.
				double nLeft = TimeLinePicker.Margin.Left * TimeLinePickerOffset.ActualWidth / _objPlaybackElements._nTimeControlerWidth;
				RefreshTimerLinePickerPos(nLeft, objPlaybackUICtrlModule);

				// The new width becomes the baseline only after both values have been scaled from
				// the old one.
				_objPlaybackElements._nTimeControlerWidth = TimeLinePickerOffset.ActualWidth;
				if (bIsTimerRunning)
				{
					RefreshTimerRelatedUI(true);
				}
				else
				{
					// Paused or not started: only the bars are rescaled to the new width.
					HandleSwitchTimeSlideBlock(_objTimeContainerInfos.nTimeSlideBlock);
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 展开尺寸发生变化
		/// </summary>
		private void HandlePlaybackControlSizeChg(object sender, SizeChangedEventArgs e)
		{
			try
			{
				HandleResizePlaybackControler();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		private void RefreshTimerLinePickerPos(double nLeft, PlaybackUICtrlModule objPlaybackUICtrlModule)
		{
			try
			{
				if (objPlaybackUICtrlModule == null)
				{
					return;
				}

				// Visible only for 0 <= nLeft <= grid width; e.g. with a 900-pixel grid an offset
				// of 950 hides the picker, though the margin is still stored.
				objPlaybackUICtrlModule._IsShowTimerSlider = !(nLeft < 0 || nLeft > _nTimeSliderListGridWidth);
				objPlaybackUICtrlModule._TimerSliderMargin = new Thickness(nLeft, 0, 0, 0);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		private void HandleNewDateTimeSet(object sender, TextChangedEventArgs e)
		{
			try
			{
				// Text changes before Loaded are ignored because positions need the measured
				// width.
				if (!_bIsLoaded || _objPlaybackElements == null)
				{
					return;
				}

				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				// The timer stops while the picker is moved so no tick runs in between.
				RefreshTimerRelatedUI(false);

				// The text holds whole seconds counted from DateTime tick zero (ticks /
				// TicksPerSecond); non-numeric text throws and is caught below.
				var nTicksSecs = Convert.ToInt64(ForemostDateTimeText.Text);

				// 计算这个坐标位置
				var nLeft = CalcTimeSecsToPointAt(nTicksSecs, true);
				//设置当前timerpicker偏移
				RefreshTimerLinePickerPos(nLeft, objPlaybackUICtrlModule);

				// 如果大于0，则开始执行
				if (nTicksSecs > 0)
				{
					// Zero leaves the timer stopped, so the picker simply sits at its computed
					// place.
					RefreshTimerRelatedUI(true);
				}

				// Switches to the hour block that contains the new time if it differs from the
				// current one.
				RefreshTimeSliderBlock();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}
		#endregion

		#region 时间三种状态


		/// <summary>
		/// 根据当前的时间轴刷新时间块内录像
		/// </summary>

		public static int StartSearchRecordList(
			PlaybackPathType nPlaybackPath,
			SearchUIRecordType nRecordType,
			DateTime objBeginTime,
			DateTime objEndTime,
			List<DeviceViewKeys> listDeviceViewKeys,
			ref bool bHasBeginThread)
		{
			int nResult = 1;

			try
			{
				if (_objPlaybackControler == null)
				{
					return nResult;
				}

				// The playing time jumps to midnight of the search date before the search is
				// queued.
				SetRecordPlayStartDate(objBeginTime);

				nResult = _objPlaybackControler.HandleStartSearchRecordList(nPlaybackPath, nRecordType, objBeginTime, objEndTime, listDeviceViewKeys, ref bHasBeginThread);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 根据当前的时间轴刷新时间块内录像
		/// </summary>
		private int HandleStartSearchRecordList(
			PlaybackPathType nPlaybackPath,
			SearchUIRecordType nRecordType,
			DateTime objBeginTime,
			DateTime objEndTime,
			List<DeviceViewKeys> listDeviceViewKeys,
			ref bool bHasBeginThread)
		{
			int nResult = 1;

			bool bIsChgToBusy = false;
			try
			{
				// Returns 0, not an error code, when there is no playback elements object; no mask
				// is shown in that case.
				if (_objPlaybackElements == null)
				{
					return 0;
				}

				if (_dicDevViewKeysForSearch == null)
				{
					_dicDevViewKeysForSearch = new ConcurrentDictionary<int, DeviceViewKeys>();
				}

				// The previous search's index map is cleared even when the new list is empty.
				_dicDevViewKeysForSearch.Clear();

				// UI 重置
				if (listDeviceViewKeys != null && listDeviceViewKeys.Count > 0)
				{
					int nPos = -1;
					foreach (var itor in listDeviceViewKeys)
					{
						// Devices get indexes 0, 1, 2... in list order; that index is the bar each
						// device is drawn in.
						_dicDevViewKeysForSearch.TryAdd(++nPos, itor);
					}

					_objPlaybackElements._objSearchBeginTime = objBeginTime;
					_objPlaybackElements._objSearchEndTime = objEndTime;

					// The UI window is always the whole calendar day of the begin time, 00:00:00
					// to 23:59:59, whatever the search times.
					_objPlaybackElements._objUIBeginTime = objBeginTime.Date;
					_objPlaybackElements._objUIEndTime = objBeginTime.Date.AddDays(1).AddSeconds(-1);

					_objPlaybackElements._objPlaybackPathType = nPlaybackPath;

					_objPlaybackElements._nRecordType = nRecordType;

					// 日期相关(本地和云，SD卡时间格式均按照00:00:00---23:59:59搜索)
					{
						_objPlaybackElements._objUIBeginSeconds = objBeginTime.Date.Ticks / TimeSpan.TicksPerSecond;
						_objPlaybackElements._objUIEndSeconds = _objPlaybackElements._objUIEndTime.Ticks / TimeSpan.TicksPerSecond;
						// Example: a full day gives 86399 total seconds and 86399 * TicksPerSecond
						// total ticks; the position math divides by these.
						_objPlaybackElements._objUITotalSeconds = _objPlaybackElements._objUIEndSeconds - _objPlaybackElements._objUIBeginSeconds;
						_objPlaybackElements._objUITotalTicks = _objPlaybackElements._objUIEndTime.Ticks - _objPlaybackElements._objUIBeginTime.Ticks;
					}
				}

				// The wait mask goes up before queuing; whichever side owns the search removes it.
				PlaybackExpandView.SetWaitAWhileMask();
				bHasBeginThread = true;

				// On a successful push the queued HandleSearchPlaybackSync removes the mask in its
				// finally block; otherwise the finally block below does.
				if (ThreadQueueDispatcher.PushPlaybackSearchTask(
					20, HandleSearchPlaybackSync))
				{
					bIsChgToBusy = true;
				}

				// 0 means the request was handled, whether or not the push succeeded.
				nResult = 0;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
			finally
			{
				try
				{
					if (bHasBeginThread && !bIsChgToBusy)
					{
						PlaybackExpandView.RemoveWaitAWhileMask(nResult);
					}
				}
				catch (Exception objException)
				{
					ExceptionHelper.ExceptionParser(false, ref objException, true);
				}
			}

			return nResult;
		}

		/// <summary>
		/// 搜索回放线程
		/// </summary>
		private void HandleSearchPlaybackSync(out bool bIsNeedClearCurrentThreadTasks)
		{
			// Always false: this task never asks the queue to drop its pending tasks.
			bIsNeedClearCurrentThreadTasks = false;
			int nResult = 1;
			try
			{
				LogHelper.WriteDebugLog(
					0,
					LogWriteFilter._nPlaybackDebugLog,
					"Search Playback Begin");

				if (_objPlaybackElements == null ||
					_objPlaybackElements._dicTimeSliderView == null ||
					_objPlaybackElements._dicDevPlaybackFiles == null)
				{
					// The same fixed code is what the mask removal receives in the finally block.
					nResult = 267386882;

					LogHelper.WriteDebugLog(
						1,
						LogWriteFilter._nPlaybackDebugLog,
						"Search Playback params error");
					return;
				}

				// 清除播放列表
				ClearPlaybackList(true, true);

				// An empty index map, e.g. a search started with no devices, ends here with
				// nResult still 1.
				if (_dicDevViewKeysForSearch == null || _dicDevViewKeysForSearch.Count <= 0)
				{
					LogHelper.WriteDebugLog(
						1,
						LogWriteFilter._nPlaybackDebugLog,
						"Search Playback params error 1");
					return;
				}

				// 预先进行参数处理
				_objPlaybackElements.DoSearchPlayback(ref nResult, ref _dicDevViewKeysForSearch, out bool bIsIVYNVRPlaybackSpeedFlag);

				//====非空回退播放速度
				if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					// The flag reported by the search is copied onto the UI module.
					objPlaybackUICtrlModule._bIsIVYNVRPlaybackSpeedFlag = bIsIVYNVRPlaybackSpeedFlag;
				}

				// 搜索结束，则进行相关刷新工作
				DoAfterSearchPlayback();

				LogHelper.WriteDebugLog(
					0,
					LogWriteFilter._nPlaybackDebugLog,
					"Search Playback End");
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
			finally
			{
				try
				{
					// Runs on every exit path, so the mask raised in HandleStartSearchRecordList
					// is taken down by this task.
					PlaybackExpandView.RemoveWaitAWhileMask(nResult);
				}
				catch (Exception objException)
				{
					ExceptionHelper.ExceptionParser(false, ref objException, true);
				}
			}
		}
		#endregion

		#region 操作计时器

		public static DateTime GetFormostPlayingTime()
		{
			try
			{
				// Read without taking the playing-time lock.
				return _objFormostPlayingTime;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return DateTime.Now;
		}

		private static bool IsCanUpdateMovingTimer()
		{
			// True once the hold set by SetNextMovingTimerUpdateInterval has passed; the initial
			// MinValue allows movement from the start.
			return _objNextUpdateMovingTimerInterval.CompareTo(DateTime.Now) < 0;
		}

		/// <summary>
		/// 设置移动时间点的定时器
		/// </summary>
		private static void SetNextMovingTimerUpdateInterval()
		{
			// Three seconds from now; CalcTimerMoveToNewTime does not advance the time before
			// then.
			_objNextUpdateMovingTimerInterval = DateTime.Now.AddSeconds(3);
		}

		/// <summary>
		/// 设置当前回放状态的播放状态时间点
		/// </summary>
		public static void SetRecordPlayStartDate(DateTime objPlaybackStartTime)
		{
			try
			{
				using (ReaderWriterLockSlimWriter objReaderWriterLockSlimWriter =
				new ReaderWriterLockSlimWriter(ref _objPlayingTimeReaderWriterLock, 40000))
				{
					// The hold is set before the lock check, so it applies even when the lock
					// could not be entered.
					SetNextMovingTimerUpdateInterval();

					if (!objReaderWriterLockSlimWriter._bHasEnterLock)
					{
						return;
					}

					// Only the date part is kept; e.g. 14:30 on a day becomes 00:00 of that day.
					SetFormostPlayingTime(objPlaybackStartTime.Date);

					LogHelper.WriteDebugLog(
						0,
						LogWriteFilter._nPlaybackDebugLog,
						string.Format("###### Set Record Play Start Date{0}", _objFormostPlayingTime));
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 设置前端播放时间
		/// </summary>
		private static void SetFormostPlayingTime(DateTime objFormostPlayingTime)
		{
			try
			{
				// Every caller in this class holds the playing-time lock, read or write, when it
				// gets here.
				_objFormostPlayingTime = objFormostPlayingTime;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 计算滑块任意一秒移动的坐标
		/// </summary>
		private DateTime CalcTimerMoveToNewTime(ref double nLeft, ref long nPlayingTimerSeconds, out bool bIsCanUpdateUI)
		{
			bIsCanUpdateUI = false;

			try
			{
				using (ReaderWriterLockSlimReader objReaderWriterLockSlimReader =
				new ReaderWriterLockSlimReader(ref _objPlayingTimeReaderWriterLock, 40000))
				{
					// Without the lock, or during the three-second hold, the time is returned
					// unchanged and bIsCanUpdateUI stays false.
					if (!objReaderWriterLockSlimReader._bHasEnterLock)
					{
						return _objFormostPlayingTime;
					}

					if (!IsCanUpdateMovingTimer())
					{
						return _objFormostPlayingTime;
					}

					// One second per tick, backwards when rewinding; with the interval scaled by
					// the rate this tracks playback speed.
					SetFormostPlayingTime(_objFormostPlayingTime.AddSeconds(_bIsPlayAsRewind ? -1 : 1));

					// Holds ticks at this point; they are divided back to seconds for the
					// position.
					nPlayingTimerSeconds = _objFormostPlayingTime.Ticks;

					nLeft = CalcTimeSecsToPointAtEx(nPlayingTimerSeconds / TimeSpan.TicksPerSecond, false);

					// At most once every 15 seconds the hour block is rechecked, so the view
					// follows playback into the next block.
					if (_objRfTimeBlockInterval.CompareTo(DateTime.Now) <= 0)
					{
						_objRfTimeBlockInterval = DateTime.Now.AddSeconds(15);
						RefreshTimeSliderBlock();
					}

					bIsCanUpdateUI = true;
				}

			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return _objFormostPlayingTime;
		}

		/// <summary>
		/// 计算指定时间对应的坐标
		/// </summary>
		private double CalcTimeSecsToPointAtEx(long nDateTimeSecs, bool bIsPlayingAtTime)
		{
			double nResult = 0;
			try
			{
				// Callers pass true to also make the given seconds the new playing time.
				if (bIsPlayingAtTime)
				{
					SetFormostPlayingTime(new DateTime(nDateTimeSecs * TimeSpan.TicksPerSecond));

					LogHelper.WriteDebugLog(
						0,
						LogWriteFilter._nPlaybackDebugLog,
						string.Format("###### Set formost playing time{0}, {1}", _objFormostPlayingTime, nDateTimeSecs));
				}

				// Offset = (seconds from block start) * multiplier * control width / total day
				// seconds + left offset; e.g. width 864, multiplier 1, offset 10, 43200 s in,
				// 86399 total: 43200*864/86399 ≈ 432.0, plus 10 ≈ 442.
				nResult = ((nDateTimeSecs - _objTimeContainerInfos.nBeginTimeSecs)
					* _objTimeContainerInfos.nMultipleWidth * _objPlaybackElements._nTimeControlerWidth) / _objPlaybackElements._objUITotalSeconds
					+ _objPlaybackElements._nTimeSliderLeftOffset;

				// Times before the block start clamp to the left edge; nothing is clamped on the
				// right, where RefreshTimerLinePickerPos hides the picker instead.
				if (nResult < 0)
				{
					nResult = 0;
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 计算指定时间对应的坐标
		/// </summary>
		private double CalcTimeSecsToPointAt(long nDateTimeSecs, bool bIsPlayingAtTime)
		{
			double nResult = 0;
			try
			{
				// Write-locked wrapper around CalcTimeSecsToPointAtEx that also starts the
				// three-second hold, even if the lock is not entered.
				using (ReaderWriterLockSlimWriter objReaderWriterLockSlimWriter =
				new ReaderWriterLockSlimWriter(ref _objPlayingTimeReaderWriterLock, 40000))
				{
					SetNextMovingTimerUpdateInterval();

					LogHelper.WriteDebugLog(
						0,
						LogWriteFilter._nPlaybackDebugLog,
						"###### Calc Time Secs To Point At CALL.");

					// Returns 0 without the lock.
					if (!objReaderWriterLockSlimWriter._bHasEnterLock)
					{
						return nResult;
					}

					nResult = CalcTimeSecsToPointAtEx(nDateTimeSecs, bIsPlayingAtTime);

				}

			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		/// <summary>
		/// 根据外部接口设置定时器的值
		/// </summary>
		private long CalcPointAtToTimerSecs(double nMarginLeft, bool bIsPlayingAtTime)
		{
			long nResult = 0;
			try
			{
				// Produces a tick count, not seconds: offset * total day ticks / multiplier /
				// width + UI begin ticks.
				using (ReaderWriterLockSlimWriter objReaderWriterLockSlimWriter =
				new ReaderWriterLockSlimWriter(ref _objPlayingTimeReaderWriterLock, 40000))
				{
					// Only a real seek starts the hold; hovering passes false.
					if (bIsPlayingAtTime)
					{
						SetNextMovingTimerUpdateInterval();
					}

					if (!objReaderWriterLockSlimWriter._bHasEnterLock)
					{
						return nResult;
					}

					// A zero multiplier or width would divide by zero, so 0 is returned instead.
					if (_objTimeContainerInfos.nMultipleWidth == 0 || _objPlaybackElements._nTimeControlerWidth == 0)
					{
						return nResult;
					}

					// E.g. offset 432 with width 864 and multiplier 1 is half the day's ticks,
					// about twelve hours after UI begin.
					nResult = 
						(long)((nMarginLeft * _objPlaybackElements._objUITotalTicks) / _objTimeContainerInfos.nMultipleWidth / _objPlaybackElements._nTimeControlerWidth) +
						_objPlaybackElements._objUIBeginTime.Ticks;

					if (bIsPlayingAtTime)
					{
						var objTime = new DateTime(nResult);
						// The current block's begin hour is added to the stored time, so the
						// offset is measured from the block's first hour.
						SetFormostPlayingTime(objTime.AddHours(_objTimeContainerInfos.nBeginHour));

						LogHelper.WriteDebugLog(
							0,
							LogWriteFilter._nPlaybackDebugLog,
							string.Format("###### Calc Point At To Timer Secs{0}", _objFormostPlayingTime));
					}
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}

			return nResult;
		}

		#region 鼠标悬浮在时间段上

		private void HandleMouseMoveAtTimeSpan(object sender, MouseEventArgs e)
		{
			try
			{
				if (!_bIsLoaded)
				{
					return;
				}

				if (_objPlaybackElements == null || _objPlaybackElements._objUITotalSeconds == 0 || _objPlaybackElements._nTimeControlerWidth == 0)
				{
					return;
				}

				var objSource = e.Source as IInputElement;
				if (objSource == null)
				{
					return;
				}

				// X is relative to the element under the mouse, so no left offset is subtracted.
				var objOffset = e.GetPosition(objSource);

				// false: hovering converts the position but changes neither the playing time nor
				// the hold.
				var nTicksSecs = CalcPointAtToTimerSecs(objOffset.X, false);

				// Negative results are ignored.
				if (nTicksSecs < 0)
				{
					return;
				}

				var objTime = new DateTime(nTicksSecs);
				// The begin hour is added here because the false path does not add it.
				objTime = objTime.AddHours(_objTimeContainerInfos.nBeginHour);

				TimeSplit2HoursText.Text = objTime.ToString("HH:mm:ss");
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}
		#endregion

		#region 点击时间段

		/// <summary>
		/// 根据当前时间跳转播放
		/// </summary>
		public static void JumpPlayToDateTime()
		{
			try
			{
				// Seeks all players to the current playing time, with bIsJumpPlayActionOnly false.
				JumpPlayToDateTime(false, _objFormostPlayingTime);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 根据当前时间跳转播放
		/// </summary>
		public static void JumpPlayToDateTime(bool bIsJumpPlayActionOnly, DateTime objRecordBeginTime)
		{
			try
			{
				if (_objPlaybackControler == null)
				{
					return;
				}

				_objPlaybackControler.HandleJumpPlayToDateTime(bIsJumpPlayActionOnly, objRecordBeginTime);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 根据当前时间跳转播放
		/// </summary>
		private void HandleJumpPlayToDateTime(bool bIsJumpPlayActionOnly, DateTime objRecordBeginTime)
		{
			try
			{
				// The foremost time is reset in seconds first, then the play UI is set, the
				// players seek, and finally the timer restarts.
				PlaybackUICtrlModule.ResetForemostPbDateTime(objRecordBeginTime.Ticks / TimeSpan.TicksPerSecond);
				PlaybackCtrlView.SetPlayActionUI(true, bIsJumpPlayActionOnly, false);

				PlaybackWndManager.PlaybackSeekToTime(objRecordBeginTime, ref _objPlaybackElements._dicDevPlaybackFiles);

				RefreshTimerRelatedUI(true);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 跳转到指定时间段
		/// </summary>
		private void HandleJumpToTimeSpan(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (!_bIsLoaded)
				{
					return;
				}

				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				if (_objPlaybackElements == null || _objPlaybackElements._objUITotalSeconds == 0 || _objPlaybackElements._nTimeControlerWidth == 0)
				{
					return;
				}

				var objSource = e.Source as IInputElement;
				if (objSource == null)
				{
					return;
				}

				var objOffset = e.GetPosition(objSource);
				// Sets the playing time from the click position and starts the hold; the returned
				// ticks are not needed here.
				CalcPointAtToTimerSecs(objOffset.X, true);
				// The picker uses coordinates that include the control's left offset, so that
				// offset is added back to the click X.
				RefreshTimerLinePickerPos((objOffset.X + _objPlaybackElements._nTimeSliderLeftOffset), objPlaybackUICtrlModule);

				// Seeks to the time just stored by CalcPointAtToTimerSecs, as a jump-only action.
				HandleJumpPlayToDateTime(true, _objFormostPlayingTime);

			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 切换时间段
		/// </summary>
		private void HandleSwitchTimeSlideBlock(int nBlock)
		{
			try
			{
				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				// The mode comes from the UI module, not from _objTimeContainerInfos.
				HourSelectionMode nHourSelectionMode = objPlaybackUICtrlModule._PlaybackTimeSlideMode;

				// UI
				foreach (var objKVPTimeSliderView in _objPlaybackElements._dicTimeSliderView)
				{
					// Each bar is re-laid out for the mode and the requested block.
					objKVPTimeSliderView.Value.TransformHourMode(
						_objPlaybackElements._objUIBeginTime, nHourSelectionMode, nBlock);
				}

				// Logic
				DialogHelperEx.GetTimeContainerRelated(
					_objPlaybackElements._objUIBeginTime, nHourSelectionMode, _objTimeContainerInfos.nTimeSlideBlock, ref _objTimeContainerInfos);

				// Block count per mode: 24, 12, 6, 4, 3, 2 or 1; an unknown mode returns before
				// the header update and the clamp.
				var nBlockSetting = 0;
				switch (nHourSelectionMode)
				{
					case HourSelectionMode.Hour24Mode:
						{
							nBlockSetting = 24;
						}
						break;
					case HourSelectionMode.Hour12Mode:
						{
							nBlockSetting = 12;
						}
						break;
					case HourSelectionMode.Hour6Mode:
						{
							nBlockSetting = 6;
						}
						break;
					case HourSelectionMode.Hour4Mode:
						{
							nBlockSetting = 4;
						}
						break;
					case HourSelectionMode.Hour3Mode:
						{
							nBlockSetting = 3;
						}
						break;
					case HourSelectionMode.Hour2Mode:
						{
							nBlockSetting = 2;
						}
						break;
					case HourSelectionMode.Hour1Mode:
						{
							nBlockSetting = 1;
						}
						break;
					default:
						return;
				}

				// Single-block mode leaves the hour header unchanged.
				if (nHourSelectionMode != HourSelectionMode.Hour1Mode)
				{
					PlaybackMHoursHeadView.ModifyTimeSpanInfos(
						nHourSelectionMode, _objTimeContainerInfos.nBeginHour, _objTimeContainerInfos.nEndHour);
				}

				// Block numbers above the mode's count are clamped, e.g. block 15 in 12-block mode
				// becomes 12; the clamp comes after drawing, so the next call uses it.
				if (_objTimeContainerInfos.nTimeSlideBlock > nBlockSetting)
				{
					_objTimeContainerInfos.nTimeSlideBlock = nBlockSetting;
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 上一个时间块
		/// </summary>
		private void HandleSwitchPreTimeBlock(object sender, RoutedEventArgs e)
		{
			try
			{
				// Block numbers start at 1, so stepping back from block 1 stays on 1.
				if (--_objTimeContainerInfos.nTimeSlideBlock <= 0)
				{
					_objTimeContainerInfos.nTimeSlideBlock = 1;
				}

				HandleSwitchTimeSlideBlock(_objTimeContainerInfos.nTimeSlideBlock);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 下一个时间块
		/// </summary>
		private void HandleSwitchNextTimeBlock(object sender, RoutedEventArgs e)
		{
			try
			{
				// No upper bound here; HandleSwitchTimeSlideBlock clamps to the mode's block
				// count.
				_objTimeContainerInfos.nTimeSlideBlock++;
				HandleSwitchTimeSlideBlock(_objTimeContainerInfos.nTimeSlideBlock);
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 根据当前滑块时间刷新时间块
		/// </summary>
		private void RefreshTimeSliderBlock()
		{
			try
			{
				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				// The old block and mode are kept to decide whether a redraw is needed.
				int nBlockOld = _objTimeContainerInfos.nTimeSlideBlock;
				HourSelectionMode nHourSelectionModeOld = _objTimeContainerInfos.nHourSelectionMode;
				HourSelectionMode nHourSelectionMode = objPlaybackUICtrlModule._PlaybackTimeSlideMode;

				if (_objTimeContainerInfos.nHourSelectionMode != nHourSelectionMode)
				{
					_objTimeContainerInfos.nHourSelectionMode = nHourSelectionMode;
				}
				
				// Block = playing hour / hours per block + 1; e.g. 13:xx in 12-block mode (2 hours
				// each) gives 13/2+1 = 7, and in 6-block mode (4 hours each) 13/4+1 = 4.
				switch (nHourSelectionMode)
				{
					case HourSelectionMode.Hour24Mode:
						{
							_objTimeContainerInfos.nTimeSlideBlock = _objFormostPlayingTime.Hour + 1;
						}
						break;
					case HourSelectionMode.Hour12Mode:
						{
							_objTimeContainerInfos.nTimeSlideBlock = _objFormostPlayingTime.Hour / 2 + 1;
						}
						break;
					case HourSelectionMode.Hour6Mode:
						{
							_objTimeContainerInfos.nTimeSlideBlock = _objFormostPlayingTime.Hour / 4 + 1;
						}
						break;
					case HourSelectionMode.Hour4Mode:
						{
							_objTimeContainerInfos.nTimeSlideBlock = _objFormostPlayingTime.Hour / 6 + 1;
						}
						break;
					case HourSelectionMode.Hour3Mode:
						{
							_objTimeContainerInfos.nTimeSlideBlock = _objFormostPlayingTime.Hour / 8 + 1;
						}
						break;
					case HourSelectionMode.Hour2Mode:
						{
							_objTimeContainerInfos.nTimeSlideBlock = _objFormostPlayingTime.Hour / 12 + 1;
						}
						break;
					case HourSelectionMode.Hour1Mode:
						{
							_objTimeContainerInfos.nTimeSlideBlock = 1;
						}
						break;
				}

				// 如果模式变了，或者时段变了
				if ((nHourSelectionModeOld == nHourSelectionMode && nBlockOld != _objTimeContainerInfos.nTimeSlideBlock) ||
					nHourSelectionModeOld != nHourSelectionMode)
				{
					// Redraws only on a mode change or a block change, so the 15-second recheck
					// does nothing while playback stays inside one block.
					HandleSwitchTimeSlideBlock(_objTimeContainerInfos.nTimeSlideBlock);
				}
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 根据UI刷新时间块显示模式
		/// </summary>
		private void HandleSwitchTimeStyle()
		{
			try
			{
				if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
				{
					return;
				}

				// The selected index is cast straight to HourSelectionMode, so the selector's
				// items must follow the enum order.
				int nIndex = TimeStyleSwitcher.SelectedIndex;

				if (nIndex < 0)/*初始化为-1*/
				{
					nIndex = (int)HourSelectionMode.Hour1Mode;
				}
				else if (nIndex < 0 || nIndex > (int)HourSelectionMode.Hour1Mode)
				{
					// Indexes past Hour1Mode also fall back to it.
					nIndex = (int)HourSelectionMode.Hour1Mode;
				}

				objPlaybackUICtrlModule._PlaybackTimeSlideMode = (HourSelectionMode)nIndex;
				// Rechecks the block for the new mode; a mode change always triggers a redraw.
				RefreshTimeSliderBlock();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		/// <summary>
		/// 根据UI刷新时间块显示模式
		/// </summary>
		private void HandleSwitchTimeStyle(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				HandleSwitchTimeStyle();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}
		#endregion

		#endregion

		#region 云盘图标

		private void ShowCloudRecordColorNotice(object sender, RoutedEventArgs e)
		{
			try
			{
				// Modal, so the handler returns only after the window closes.
				CloudRecordColorNoticeWnd objCloudRecordColorNoticeWnd = new CloudRecordColorNoticeWnd();
				objCloudRecordColorNoticeWnd.ShowDialog();
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}

		private void HandleTimeSliderListGridSizeChange(object sender, SizeChangedEventArgs e)
		{
			try
			{
				if (!_bIsLoaded)
				{
					return;
				}

				// Keeps the visibility bound used by RefreshTimerLinePickerPos in step with the
				// grid; before Loaded, HandleLoaded sets it instead.
				_nTimeSliderListGridWidth = TimeSliderListGrid.ActualWidth > 0 ? TimeSliderListGrid.ActualWidth : TimeSliderListGrid.Width;
			}
			catch (Exception objException)
			{
				ExceptionHelper.ExceptionParser(false, ref objException, true);
			}
		}
		#endregion
	}

}

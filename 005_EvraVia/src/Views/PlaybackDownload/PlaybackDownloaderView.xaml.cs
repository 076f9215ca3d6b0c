/*
 * Shows a window listing one device's recorded playback files, lets the user tick some of them,
 * and downloads the ticked files one at a time on a background worker. Rows come in through
 * InitByNVR, which groups records per device key behind a selector list, or through
 * InitRecordListByIPC, which fills the grid for the first device key only. HandleDownloadRecord
 * asks for a folder and starts the worker, HandleDownloadLogic starts each SDK download, and
 * WaitDownloadSignalOrData blocks until progress reaches 100, the download is cancelled, or
 * progress stalls for two minutes. Progress arrives through the static SetDownloadProgress, which
 * finds this view through a static field and releases the semaphore once a file is complete.
 * Closing the window during a download asks for confirmation, then sets _bIsUserCloseWnd and
 * cancels the worker so that both loops stop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using IVYAppSkin.Controls.WndStyle;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.Model.ViewDefines.Playback;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.Views.MainWindowSplitDesign.PlaybackActionCtrler;
using CynoNia.Model.TaskDispatcher;

namespace EvraVia.Views.PlaybackDownload
{
	/// <summary>
	/// PlaybackDownloaderView.xaml 的交互逻辑
	/// </summary>
	public partial class PlaybackDownloaderView : IVYSimpleWindow
	{
		#region Members

		/// <summary>
		/// The static progress callback reaches the view through this reference. It is set in the
		/// constructor and at each download start, and HandleCancelDownload clears it so later
		/// callbacks are dropped.
		/// </summary>
		private static PlaybackDownloaderView _objPlaybackDownloaderView;
		/// <summary>
		/// Destination folder. HandleDownloadRecord extends it with the device key, plus the
		/// channel in NVR mode, and each file name is appended to it.
		/// </summary>
		private string _sDownloadPath = string.Empty;
		/// <summary>
		/// Rows bound to the grid. In NVR mode it holds the same row objects stored in
		/// _dicNVRDownloadDetails for the selected key, so ticks and statuses show in both.
		/// </summary>
		private ObservableCollection<DownloadInfoDetails> _listDownloadDetails = new ObservableCollection<DownloadInfoDetails>();
		private ObservableCollection<NVRPlaybackKeyUI> _listNVRDownloadKeysUI = new ObservableCollection<NVRPlaybackKeyUI>();
		/// <summary>
		/// NVR mode only: rows per device key, built by InitByNVR and copied into the grid by
		/// HandleSelectNVRKey.
		/// </summary>
		private ConcurrentDictionary<NVRPlaybackKeyUI, List<DownloadInfoDetails>> _dicNVRDownloadDetails = new ConcurrentDictionary<NVRPlaybackKeyUI, List<DownloadInfoDetails>>();
		/// <summary>
		/// Set when the user confirms closing during a download. Both the per-file loop and the
		/// wait loop check it and stop.
		/// </summary>
		private bool _bIsUserCloseWnd;
		private bool _bIsSelectAll;
		/// <summary>
		/// Set to true by InitRecordListByIPC and to false by InitByNVR. It decides whether the
		/// device name label is shown and whether the channel is added to the folder path.
		/// </summary>
		private bool _bIsIPCDownloadUI;
		/// <summary>
		/// Set to true between SetWndDownloadingUI and SetWndAfterDownloadUI. HandleClosing only
		/// prompts, and HandleCancelDownload only rewrites row statuses, while it is true.
		/// </summary>
		private bool _bIsProcessingDownload;
		private int _nDownloadProgress;
		/// <summary>
		/// Created with an initial count of 0 and a maximum of 1. WaitOne therefore blocks until
		/// SetDownloadProgressUI reports 100, HandleCancelDownload releases it, or the 5 second
		/// wait runs out.
		/// </summary>
		private Semaphore _objOneDownloadTaskSema;
		/// <summary>
		/// Row being downloaded. The worker thread and the progress callback share it, and the
		/// callback writes its percent and PTS.
		/// </summary>
		private DownloadInfoDetails _objCurrentDownloadingItem;
		private PlaybackDownloadModule _objDataGridModule;
		private BackgroundWorker _objRecordDownloadWorker;
		private DeviceViewKeys _objSelectDevKeys;

		#endregion

		#region ctor

		public PlaybackDownloaderView()
		{
			try
			{
				InitializeComponent();
				// Registers this instance so the static SetDownloadProgress can reach it.
				_objPlaybackDownloaderView = this;
				DialogHelperEx.SetWndPopupStyle(this, false, false, true);
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //ctor

		#endregion

		#region Interface

		/// <summary>
		/// Rebuilds the NVR groups: each non-null device key gets a UI key and a list of rows. If
		/// the input is null or empty, it returns early and leaves earlier lists in place.
		/// </summary>
		public void InitByNVR(ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicPbDevToFiles)
		{
			try
			{
				// Set before the early return, so the view is in NVR mode even when no data is
				// given.
				_bIsIPCDownloadUI = false;

				if (dicPbDevToFiles == null || dicPbDevToFiles.Count <= 0)
				{
					return;
				}

				_listNVRDownloadKeysUI.Clear();
				_dicNVRDownloadDetails.Clear();

				//make the list of UI orderly
				var dicNVRDownloadKeysUI = new ConcurrentDictionary<int, NVRPlaybackKeyUI>();

				foreach (var info in dicPbDevToFiles)
				{
					try
					{
						if (info.Key == null)
						{
							continue;
						}

						var tmpPlaybackKey = info.Key;

						var objOnePlaybackKey = new NVRPlaybackKeyUI
							{
								_sPlaybackKeyName = tmpPlaybackKey._sDevShowName,
								_objDeviceViewKeys = tmpPlaybackKey
							};

						if (!_dicNVRDownloadDetails.ContainsKey(objOnePlaybackKey))
						{
							_dicNVRDownloadDetails.TryAdd(objOnePlaybackKey, new List<DownloadInfoDetails>());
						}

						// Keyed by _nIndexInSearch. Only the first UI key added for an index goes
						// into the selector list, while _dicNVRDownloadDetails still gets an entry
						// for every key.
						if (!dicNVRDownloadKeysUI.ContainsKey(tmpPlaybackKey._nIndexInSearch))
						{
							dicNVRDownloadKeysUI.TryAdd(tmpPlaybackKey._nIndexInSearch, objOnePlaybackKey);
						}

						// Numbering restarts for each device key, e.g. three files under one key
						// get 1, 2 and 3.
						var nSequence = 0;

						foreach (var objOneFileInfos in info.Value.listRecordInfos)
						{
							try
							{
								// These rows get no file name fields, only the time range, size
								// and record types. Those are the values the DevPlaybackInfos
								// branch of HandleDownloadLogic reads.
								var objDownloadInfoDetails = new DownloadInfoDetails
									{
										Sequence = ++nSequence,
										_nSDKRecordType = objOneFileInfos.Value._nSDKRecordType,
										_nFileSize = objOneFileInfos.Value._nFileSize,
										_objStartTimeDT = objOneFileInfos.Value._objBeginTime,
										_objEndTimeDT = objOneFileInfos.Value._objEndTime,

										RecordType = RennoRexConverter.TransformVMSRecordTypeToUIString(objOneFileInfos.Value._nVMSRecordType),
										StartTime = objOneFileInfos.Value._objBeginTime.ToString("yyyy-MM-dd HH:mm:ss")
									};
								// Each file is wrapped in its own try, so one bad record is logged
								// and the rest are still added.
								_dicNVRDownloadDetails[objOnePlaybackKey].Add(objDownloadInfoDetails);
							}
							catch (Exception e)
							{
								ExceptionHelper.ExceptionParser(false, ref e, true);
							}
						}
					}
					catch (Exception e)
					{
						ExceptionHelper.ExceptionParser(false, ref e, true);
					}
				}

				foreach (var nvrKey in dicNVRDownloadKeysUI)
				{
					_listNVRDownloadKeysUI.Add(nvrKey.Value);
				}

				// Setting the index to -1 before binding and then to 0 changes the selection when
				// keys exist. That raises SelectionChanged, so HandleSelectNVRKey fills the grid
				// with the first key's rows.
				NVRDownloadKeyList.SelectedIndex = -1;
				NVRDownloadKeyList.ItemsSource = _listNVRDownloadKeysUI;
				NVRDownloadKeyList.DisplayMemberPath = "_sPlaybackKeyName";
				NVRDownloadKeyList.SelectedValuePath = "_objDeviceViewKeys";
				NVRDownloadKeyList.SelectedIndex = 0;
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //InitByNVR

		/// <summary>
		/// Replaces the grid contents with the rows of the newly selected device key and remembers
		/// that key for downloading.
		/// </summary>
		private void HandleSelectNVRKey(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (NVRDownloadKeyList == null ||
				    NVRDownloadKeyList.SelectedIndex < 0)
				{
					return;
				}

				if (_dicNVRDownloadDetails == null ||
				    _dicNVRDownloadDetails.Count <= 0)
				{
					return;
				}

				if (!(NVRDownloadKeyList.SelectedItem is NVRPlaybackKeyUI))
				{
					return;
				}

				// When the header module exists, select-all is cleared here. The loop below then
				// unticks every row of the new key, so ticks never carry over between keys.
				if (_objDataGridModule != null)
				{
					_objDataGridModule._IsSelectedAll = false;
					_bIsSelectAll = false;
				}

				_listDownloadDetails.Clear();
				var objSelectNVRPbKeyUI = NVRDownloadKeyList.SelectedItem as NVRPlaybackKeyUI;
				// HandleDownloadRecord uses this key for the folder path, HandleDownloadLogic for
				// the SDK calls, and SetDownloadProgressUI to match progress callbacks to this
				// device.
				_objSelectDevKeys = objSelectNVRPbKeyUI._objDeviceViewKeys;

				foreach (var objOnePbDetail in _dicNVRDownloadDetails[objSelectNVRPbKeyUI])
				{
					try
					{
						objOnePbDetail.IsSelected = _bIsSelectAll;
						_listDownloadDetails.Add(objOnePbDetail);
					}
					catch (Exception ex)
					{
						ExceptionHelper.ExceptionParser(false, ref ex, true);
					}
				}

				// The no-record notice is shown only when the chosen key has no rows. The download
				// button is made visible in both cases.
				if (_listDownloadDetails == null ||
				    _listDownloadDetails.Count <= 0)
				{
					DialogHelper.RefreshUIVisibility(NoRecordNotice, true, false, 0.4);
				}
				else
				{
					DialogHelper.RefreshUIVisibility(NoRecordNotice, false, false, 0.4);
				}

				//set UI
				DialogHelper.RefreshUIVisibility(PbDownloadBtn, true, true, 0.4);
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleSelectNVRKey

		/// <summary>
		/// IPC mode: the first key in the list is the only device used. Each record becomes a row
		/// numbered from 1 that carries the file name and full name used by the Jalvirex download
		/// path.
		/// </summary>
		public void InitRecordListByIPC(ref List<DeviceViewKeys> listAboutToDownloadKeys, ref ObservableCollection<FileStyleRecordInfos> dicFileStyleRecordInfos)
		{
			try
			{
				_bIsIPCDownloadUI = true;

				if (listAboutToDownloadKeys == null ||
				    listAboutToDownloadKeys.Count <= 0)
				{
					return;
				}

				if (dicFileStyleRecordInfos == null ||
				    dicFileStyleRecordInfos.Count <= 0)
				{
					return;
				}

				// Any further keys in the list are ignored.
				_objSelectDevKeys = listAboutToDownloadKeys[0];
				// Invoked through the label's dispatcher so the text can be set even when this
				// method is called off the UI thread.
				IPCNameText.Dispatcher.Invoke(() => { IPCNameText.Text = _objSelectDevKeys._sDevShowName; });
				_listDownloadDetails.Clear();
				var nSequence = 0;

				foreach (var objOneFileInfo in dicFileStyleRecordInfos)
				{
					try
					{
						// _sDownloadDstPath here is whatever path was last chosen;
						// HandleDownloadLogic overwrites it for each file before downloading.
						// StartTime uses the default date format, while NVR rows use a fixed
						// format.
						var objOneDownloadInfoDetail = new DownloadInfoDetails
							{
								Sequence = ++nSequence,
								RecordType = RennoRexConverter.TransformVMSRecordTypeToUIString(objOneFileInfo.objPlaybackFileInfos._nVMSRecordType),
								_sRecordName = objOneFileInfo.objPlaybackFileInfos._sFileName,
								_sDownloadDstPath = _sDownloadPath,
								_nSDKRecordType = objOneFileInfo.objPlaybackFileInfos._nSDKRecordType,
								_sRecordFullName = objOneFileInfo.objPlaybackFileInfos._sFileFullName,
								_objStartTimeDT = objOneFileInfo.objBeginTime,
								_objEndTimeDT = objOneFileInfo.objEndTime,
								StartTime = objOneFileInfo.objBeginTime.ToString()
							};
						_listDownloadDetails.Add(objOneDownloadInfoDetail);
					}
					catch (Exception e)
					{
						ExceptionHelper.ExceptionParser(false, ref e, true);
					}
				}

				if (_listDownloadDetails == null ||
				    _listDownloadDetails.Count <= 0)
				{
					DialogHelper.RefreshUIVisibility(NoRecordNotice, true, false, 0.4);
				}
				else
				{
					DialogHelper.RefreshUIVisibility(NoRecordNotice, false, false, 0.4);
				}
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //InitRecordListByIPC

		#endregion

		#region Init

		/// <summary>
		/// Runs InitView first, so the grid and Closing handler are set up even if stopping
		/// playback throws afterwards.
		/// </summary>
		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				InitView();
				PlaybackCtrlView.StopAllPlayback(false, true); //stop all playbacks before playback-downloading
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleLoaded

		private void InitView()
		{
			try
			{
				// The semaphore is created only once, and later loads reuse it.
				if (_objOneDownloadTaskSema == null)
				{
					_objOneDownloadTaskSema = new Semaphore(0, 1);
				}

				if (_bIsIPCDownloadUI)
				{
					DialogHelper.RefreshUIVisibility(IPCNameText, true, false, 0.4);
				}
				else
				{
					DialogHelper.RefreshUIVisibility(IPCNameText, false, false, 0.4);
				}

				// The download button is hidden when there are no rows. In NVR mode,
				// HandleSelectNVRKey shows it again after filling the grid.
				if (_listDownloadDetails == null ||
				    _listDownloadDetails.Count <= 0)
				{
					DialogHelper.RefreshUIVisibility(PbDownloadBtn, false, true, 0.4);
				}
				else
				{
					DialogHelper.RefreshUIVisibility(PbDownloadBtn, true, true, 0.4);
				}

				DownloadDetails.ItemsSource = _listDownloadDetails;
				var wnd = GetWindow(this);
				// Hooks the hosting window's Closing event so HandleClosing can veto the close or
				// cancel a running download.
				wnd.Closing += HandleClosing;
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //InitView

		#endregion

		#region Downloading

		/// <summary>
		/// Returns true only if at least one row is ticked. An empty list shows a no-file notice
		/// and a list with nothing ticked shows a select-file notice; both return false.
		/// </summary>
		private bool CheckSelectedDstDownloadFile()
		{
			bool bResult = false;

			try
			{
				if (_listDownloadDetails == null ||
				    _listDownloadDetails.Count <= 0)
				{
					NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackDownloadTask,
					                                            LanguageDefines._objDownlPbNoFileNotice.ToString());
					return bResult;
				}

				bool bIsHaveSelected = false;

				foreach (var objDownloadInfoDetails in _listDownloadDetails)
				{
					if (!objDownloadInfoDetails.IsSelected)
					{
						continue;
					}

					bIsHaveSelected = true;

					break;
				}

				if (!bIsHaveSelected)
				{
					NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackDownloadTask,
					                                            LanguageDefines._objDownlPbSelectFileNotice.ToString());
					return bResult;
				}

				bResult = true;
			}
			catch (Exception e)
			{
				ExceptionHelper.ExceptionParser(false, ref e, true);
			}

			return bResult;
		} //CheckSelectedDstDownloadFile

		private void HandleDownloadRecord(object sender, RoutedEventArgs e)
		{
			try
			{
				// Registers the view again, because HandleCancelDownload may have cleared the
				// static reference.
				_objPlaybackDownloaderView = this;

				if (!CheckSelectedDstDownloadFile())
				{
					return;
				}

				bool bDialogOk = false;
				// The default record folder is created before it is handed by ref to the folder
				// picker, which can replace it with the user's choice.
				_sDownloadPath = VMSPathHelper._sRecordDownloadPath;

				if (!Directory.Exists(_sDownloadPath))
				{
					Directory.CreateDirectory(_sDownloadPath);
				}

				FilesManager.GetDirectoryPath(ref bDialogOk, ref _sDownloadPath);

				// A cancelled dialog or an empty path ends here without starting a worker.
				if (!bDialogOk ||
				    StringHelper.IsEmpty(ref _sDownloadPath))
				{
					return;
				}

				// Example: a chosen folder C:\Rec gives C:\Rec\<operate key>\ for IPC and, with
				// channel 2, C:\Rec\<operate key>\2\ for NVR.
				_sDownloadPath += "\\" + _objSelectDevKeys._sDevOperateKey + "\\";

				if (!_bIsIPCDownloadUI)
				{
					_sDownloadPath += _objSelectDevKeys._objDevKeysInPlayer._nDevChannel.ToString() + "\\";
				}

				if (!Directory.Exists(_sDownloadPath))
				{
					Directory.CreateDirectory(_sDownloadPath);
				}

				HandleDownloadRecords();
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleDownloadRecord

		/// <summary>
		/// Clears the grid's highlighted row, then starts a background worker with
		/// HandleDownloadRecordsSync as its work method. It returns without waiting.
		/// </summary>
		private void HandleDownloadRecords()
		{
			try
			{
				//reset style of selected
				DownloadDetails.SelectedIndex = -1;

				//1 initiate the background worker
				WorkerBaseDispatcher.InitBackgroundWorker(HandleDownloadRecordsSync, null, null, ref _objRecordDownloadWorker);
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleDownloadRecords

		/// <summary>
		/// Runs on the worker thread. Setting _bIsProcessingDownload makes a later close ask for
		/// confirmation.
		/// </summary>
		private void SetWndDownloadingUI()
		{
			try
			{
				ResetSelectedItemDownloadUI();
				_bIsProcessingDownload = true;
				DialogHelper.RefreshUIVisibility(PbDownloadBtn, false, false, 0.4);
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //SetWndDownloadingUI

		/// <summary>
		/// Runs on the worker thread. HandleDownloadLogic catches its own exceptions, so
		/// SetWndAfterDownloadUI still runs after an early stop or a failure.
		/// </summary>
		private void HandleDownloadRecordsSync(object sender, DoWorkEventArgs e)
		{
			try
			{
				//set UI
				SetWndDownloadingUI();

				//implement downloading
				HandleDownloadLogic();

				//set UI
				SetWndAfterDownloadUI();
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleDownloadRecordsSync

		/// <summary>
		/// Clears flags on every row and marks only ticked rows Waiting. This lets
		/// SetSelectedItemCancelUI tell rows not yet started from the row in progress.
		/// </summary>
		private void ResetSelectedItemDownloadUI()
		{
			try
			{
				if(_objDataGridModule !=null)
				{
					_objDataGridModule._IsDownloading = true;
				}

				foreach (var objDownloadDetail in _listDownloadDetails)
				{
					try
					{
						objDownloadDetail.ResetFlags();

						if (!objDownloadDetail.IsSelected)
						{
							continue;
						}

						objDownloadDetail.DownloadStatusUI = DownloadStatus.Waiting;
					}
					catch (Exception e)
					{
						ExceptionHelper.ExceptionParser(false, ref e, true);
					}
				}
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //ResetSelectedItemDownloadUI

		/// <summary>
		/// Downloads the ticked rows one after another in grid order, waiting for each file to
		/// finish before starting the next.
		/// </summary>
		private void HandleDownloadLogic()
		{
			try
			{
				//local variables
				MainWindowModule objMainWindowModule;
				if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
				{
					return;
				}

				//step1  check the dev infos
				if (!DeviceViewKeys.IsDevInfosNotNull(ref _objSelectDevKeys))
				{
					return;
				}

				//step2 fire the events
				bool bDialogOk = true;
				// Starts as nonzero; each SDK call then returns 0 when a download has started.
				int nResultFromSDK = 1;
				var sCurrentDownloadPath = string.Empty;
				var sSDKType = string.Empty;
				DownloadStatus enumDownloadStatus = DownloadStatus.None;
				DevFlagsFromVMS objDevFlagsFromVMS = null;

				foreach (var objDownloadDetail in _listDownloadDetails)
				{
					try
					{
						if (!objDownloadDetail.IsSelected)
						{
							continue;
						}

						//step3 1.User has closed wnd;  2.Worker is cancelled; 3.Quit VMS Exe while downloading
						if (_objRecordDownloadWorker.CancellationPending ||
						    objMainWindowModule._IsQuitVMS ||
						    _bIsUserCloseWnd)
						{
							break;
						}

						//disk is full, mark the rest the same way
						if (enumDownloadStatus == DownloadStatus.DiskFull)
						{
							// enumDownloadStatus only becomes DiskFull through the
							// DownloadPlayback out parameter. After that, every remaining ticked
							// row is marked DiskFull without an SDK call.
							objDownloadDetail.DownloadStatusUI = enumDownloadStatus;
							continue;
						}

						// Reset so that a failure status from the previous file is not carried
						// over.
						enumDownloadStatus = DownloadStatus.None; //reset the status before downloading
						_objCurrentDownloadingItem = objDownloadDetail;
						_nDownloadProgress = 0;
						sSDKType = objDownloadDetail._nSDKRecordType.ToString();
						objDownloadDetail._sDownloadDstPath = _sDownloadPath;

						// The name is the start time, the SDK record type number, "_Download", the
						// current time and ".mp4". Adding the current time keeps repeated
						// downloads of the same record apart.
						objDownloadDetail._sDownloadDstName = objDownloadDetail._objStartTimeDT.ToString("yyyyMMdd_HHmmss") + sSDKType + "_Download" +
						                                      DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".mp4";

						sCurrentDownloadPath = _sDownloadPath + objDownloadDetail._sDownloadDstName;

						// Jalvirex IPC devices download by file full name; other devices download
						// by time range. The Jalvirex call does not set enumDownloadStatus, so a
						// failure there records None.
						if (_objSelectDevKeys._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC)
						{
							nResultFromSDK = DevicePlaybackManager.DownloadJalvirexIPCPlayback(objDownloadDetail._sRecordFullName, sCurrentDownloadPath, ref bDialogOk,
							                                                              ref _objSelectDevKeys._objDevKeysInPlayer, out objDevFlagsFromVMS);
						}
						else
						{
							var objTmpPlaybackInfos = new DevPlaybackInfos
								{
									_nFileSize = objDownloadDetail._nFileSize,
									_objBeginTime = objDownloadDetail._objStartTimeDT,
									_objEndTime = objDownloadDetail._objEndTimeDT,
									_nPlaybackStreamType = objDownloadDetail._nPlaybackStreamType,
									_nSDKRecordType = objDownloadDetail._nSDKRecordType
								};
							nResultFromSDK = DevicePlaybackManager.DownloadPlayback(_objSelectDevKeys._nSDKDefinedDevType,
							                                                        _objSelectDevKeys._objDevKeysInPlayer._sDevUniqueKey,
							                                                        _objSelectDevKeys._objDevKeysInPlayer._nDevChannel, sCurrentDownloadPath,
							                                                        ref bDialogOk, ref objTmpPlaybackInfos, out enumDownloadStatus, out objDevFlagsFromVMS);
						}

						// A nonzero result means the start failed. The row gets the SDK status,
						// and the device's download is cancelled before the next row.
						if (nResultFromSDK != 0)
						{
							objDownloadDetail.DownloadStatusUI = enumDownloadStatus;

							//Cancel the failed one
							DevicePlaybackManager.CancelDownload(_objSelectDevKeys._objDevKeysInPlayer._sDevUniqueKey);
						}
						else
						{
							objDownloadDetail.DownloadStatusUI = DownloadStatus.Downloading;
							// Blocks this worker thread until the file completes, stalls, or the
							// download is cancelled.
							WaitDownloadSignalOrData(ref objMainWindowModule, ref objDevFlagsFromVMS);
						}

						// Waits one second between files.
						Thread.Sleep(1000);
					}
					catch (Exception e)
					{
						ExceptionHelper.ExceptionParser(false, ref e, true);
					}
				}
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
			finally
			{
				try
				{
					// When the user closed the window, the download still running on the device is
					// cancelled.
					if (_bIsUserCloseWnd &&
					    _objSelectDevKeys != null)
					{
						DevicePlaybackManager.CancelDownload(_objSelectDevKeys._objDevKeysInPlayer._sDevUniqueKey);
					}
				}
				catch (Exception e)
				{
					ExceptionHelper.ExceptionParser(false, ref e, true);
				}
			}
		} //HandleDownloadLogic

		/// <summary>
		/// Waits for the current file, using the semaphore for quick wake-ups and a two-minute
		/// window that restarts whenever progress moves.
		/// </summary>
		private void WaitDownloadSignalOrData(ref MainWindowModule objMainWindowModule, ref DevFlagsFromVMS objDevFlagsFromVMS)
		{
			try
			{
				// Snapshots percent and PTS so later changes can be detected. The deadline starts
				// two minutes from now.
				var lLastPTS = _objCurrentDownloadingItem.DownloadPTS;
				var dLastDownloadCount = _objCurrentDownloadingItem.DownloadPercent;
				var objWaitTimeout = DateTime.Now.AddMinutes(2);

				//wait until the downloading task finishes, is cancelled or stops responding
				while (true)
				{
					// When the device flags ask for dormancy, the row is marked DiskFull and the
					// method returns without cancelling the download.
					if (objDevFlagsFromVMS != null &&
					    objDevFlagsFromVMS.IsNeedToExcuteDormant())
					{
						if (_objCurrentDownloadingItem != null)
						{
							_objCurrentDownloadingItem.DownloadStatusUI = DownloadStatus.DiskFull;
						}

						return;
					}

					// Returns without setting a final status. HandleCancelDownload has already
					// turned Downloading rows into Fail through SetSelectedItemCancelUI.
					if (_objRecordDownloadWorker.CancellationPending ||
					    objMainWindowModule._IsQuitVMS ||
					    _bIsUserCloseWnd)
					{
						return;
					}

					// At 100 percent the row is marked Success and a notification with a link to
					// the folder is sent on the UI dispatcher, because this code runs on the
					// worker thread.
					if (_objCurrentDownloadingItem.DownloadPercent >= 100)
					{
						//we do not know when the thread downloading is waked up
						if (_objCurrentDownloadingItem != null)
						{
							_objCurrentDownloadingItem.DownloadStatusUI = DownloadStatus.Success;
						}

						Dispatcher.Invoke(() =>
							{
								var sDstPath = _objCurrentDownloadingItem._sDownloadDstPath;
								NotificationViewModule.TranslateLinkMsgToNotify(VMSTaskType.PlaybackDownloadTask,
								                                                LanguageDefines._objSuccess + ", " + LanguageDefines._objRecord + ": \n" +
								                                                _objCurrentDownloadingItem._sDownloadDstName, ref sDstPath);
							});

						return;
					}

					//wait for a signal or at most five seconds
					_objOneDownloadTaskSema.WaitOne(5000);

					//reset the timeout while the downloading still makes progress
					if (dLastDownloadCount != _objCurrentDownloadingItem.DownloadPercent ||
					    lLastPTS != _objCurrentDownloadingItem.DownloadPTS)
					{
						lLastPTS = _objCurrentDownloadingItem.DownloadPTS;
						dLastDownloadCount = _objCurrentDownloadingItem.DownloadPercent;
						objWaitTimeout = DateTime.Now.AddMinutes(2);
					}
					else if (objWaitTimeout.CompareTo(DateTime.Now) < 0)
					{
						break;
					}
				}

				// After a stall, 95 percent or more counts as Success (97 gives Success, 60 gives
				// Fail), and the device's download is cancelled.
				_objCurrentDownloadingItem.DownloadStatusUI = _objCurrentDownloadingItem.DownloadPercent >= 95 ? DownloadStatus.Success : DownloadStatus.Fail;
				DevicePlaybackManager.CancelDownload(_objSelectDevKeys._objDevKeysInPlayer._sDevUniqueKey);
			}
			catch (Exception e)
			{
				ExceptionHelper.ExceptionParser(false, ref e, true);
			}
		} //WaitDownloadSignalOrData

		/// <summary>
		/// Clears percent and the click flag on every row and unticks the ticked rows that
		/// succeeded, so a rerun only retries the others. Statuses stay visible.
		/// </summary>
		private void SetSelectedItemAfterDownloadUI()
		{
			try
			{
				if (_objDataGridModule != null)
				{
					_objDataGridModule._IsDownloading = false;
					_objDataGridModule._IsSelectedAll = false;
				}

				foreach (var objDownloadDetail in _listDownloadDetails)
				{
					try
					{
						objDownloadDetail.DownloadPercent = 0;
						objDownloadDetail._IsUserClickDownload = false;

						if (!objDownloadDetail.IsSelected)
						{
							continue;
						}

						if (objDownloadDetail.DownloadStatusUI == DownloadStatus.Success)
						{
							objDownloadDetail.IsSelected = false;
						}
					}
					catch (Exception e)
					{
						ExceptionHelper.ExceptionParser(false, ref e, true);
					}
				}
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //SetSelectedItemAfterDownloadUI

		private void SetWndAfterDownloadUI()
		{
			try
			{
				SetSelectedItemAfterDownloadUI();
				_bIsProcessingDownload = false;
				DialogHelper.RefreshUIVisibility(PbDownloadBtn, true, false, 0.4);
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //SetWndAfterDownloadUI

		/// <summary>
		/// Static entry point for SDK progress. Calls are ignored when no view is registered, which
		/// is the case after a cancel.
		/// </summary>
		public static void SetDownloadProgress(DevKeysInPlayer objDstPlayKey, int nDownloadProgress, long nPTS)
		{
			try
			{
				if (_objPlaybackDownloaderView == null)
				{
					return;
				}

				_objPlaybackDownloaderView.SetDownloadProgressUI(ref objDstPlayKey, nDownloadProgress, nPTS);
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //SetDownloadProgress

		/// <summary>
		/// Ignores progress for any device other than the selected one. It updates the current row
		/// and, at 100 percent, marks it Success and releases the semaphore so the wait loop wakes
		/// at once.
		/// </summary>
		private void SetDownloadProgressUI(ref DevKeysInPlayer objDstPlayKey, int nDownloadProgress, long nPTS)
		{
			try
			{
				if (objDstPlayKey == null)
				{
					return;
				}

				var sDstKey = objDstPlayKey._sDevUniqueKey;
				var sSrcKey = _objSelectDevKeys._objDevKeysInPlayer._sDevUniqueKey;

				if (sDstKey == null ||
				    sSrcKey == null ||
				    !StringHelper.Compare(sDstKey, sSrcKey, true))
				{
					return;
				}

				_nDownloadProgress = nDownloadProgress;

				if (_objCurrentDownloadingItem != null)
				{
					_objCurrentDownloadingItem.DownloadStatusUI = DownloadStatus.Downloading;
					_objCurrentDownloadingItem.DownloadPercent = nDownloadProgress;
					_objCurrentDownloadingItem.DownloadPTS = nPTS;
				}

				if (_nDownloadProgress >= 100)
				{
					if (_objCurrentDownloadingItem != null)
					{
						_objCurrentDownloadingItem.DownloadStatusUI = DownloadStatus.Success;
					}

					_objOneDownloadTaskSema.Release();
				}
			}
			catch (Exception e)
			{
				ExceptionHelper.ExceptionParser(false, ref e, true);
			}
		} //SetDownloadProgressUI

		/// <summary>
		/// Waiting rows go back to None and Downloading rows become Fail. Rows already marked
		/// Success, Fail or DiskFull keep their status.
		/// </summary>
		private void SetSelectedItemCancelUI()
		{
			try
			{
				foreach (var objDownloadDetail in _listDownloadDetails)
				{
					try
					{
						if (!objDownloadDetail.IsSelected)
						{
							continue;
						}

						if (objDownloadDetail.DownloadStatusUI == DownloadStatus.Waiting)
						{
							objDownloadDetail.DownloadStatusUI = DownloadStatus.None;
						}
						else if (objDownloadDetail.DownloadStatusUI == DownloadStatus.Downloading)
						{
							objDownloadDetail.DownloadStatusUI = DownloadStatus.Fail;
						}
					}
					catch (Exception e)
					{
						ExceptionHelper.ExceptionParser(false, ref e, true);
					}
				}
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //SetSelectedItemCancelUI

		/// <summary>
		/// Clears the static view so further progress is dropped, releases the semaphore to wake
		/// the waiting worker, and requests cancellation, which both loops check through
		/// CancellationPending.
		/// </summary>
		private void HandleCancelDownload()
		{
			try
			{
				_objPlaybackDownloaderView = null;

				if (_objOneDownloadTaskSema != null)
				{
					_objOneDownloadTaskSema.Release(); //relese the one lock
				}

				//cancel the threads
				if (_objRecordDownloadWorker != null)
				{
					_objRecordDownloadWorker.CancelAsync();
				}

				if (_bIsProcessingDownload)
				{
					SetSelectedItemCancelUI();
				}
			}
			catch (Exception e)
			{
				ExceptionHelper.ExceptionParser(false, ref e, true);
			}
		} //HandleCancelDownload

		/// <summary>
		/// The button only closes the window. Any confirmation and cancelling happen in
		/// HandleClosing.
		/// </summary>
		private void HandleCancelDownload(object sender, RoutedEventArgs e)
		{
			try
			{
				var wnd = GetWindow(this);

				if (wnd != null)
				{
					wnd.Close();
				}
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleCancelDownload

		/// <summary>
		/// With no download running, the window closes normally. Declining the prompt sets e.Cancel
		/// and leaves the download running; confirming sets the close flag and cancels.
		/// </summary>
		private void HandleClosing(object sender, CancelEventArgs e)
		{
			try
			{
				if (!_bIsProcessingDownload)
				{
					return;
				}

				if (!DialogHelperEx.PopupOperateConfirmWnd("", VMSTaskType.PlaybackDownloadStopTask, LanguageDefines._objCancelPbDlNotice.ToString()))
				{
					e.Cancel = true;
					_bIsUserCloseWnd = false;

					return;
				}

				_bIsUserCloseWnd = true;
				HandleCancelDownload();
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleClosing

		/// <summary>
		/// Reads the header checkbox state from the shared module and applies it to every row in
		/// the grid.
		/// </summary>
		private void HandleSelectAll()
		{
			try
			{
				if (_objDataGridModule == null)
				{
					return;
				}

				_bIsSelectAll = _objDataGridModule._IsSelectedAll;

				foreach (var downloads in _listDownloadDetails)
				{
					try
					{
						downloads.IsSelected = _bIsSelectAll;
					}
					catch (Exception e)
					{
						ExceptionHelper.ExceptionParser(false, ref e, true);
					}
				}
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleSelectAll

		#endregion

		#region DataGridView Controler

		private void HandleSelectAll(object sender, RoutedEventArgs e)
		{
			try
			{
				HandleSelectAll();
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleSelectAll

		/// <summary>
		/// When the header checkbox loads, the shared module becomes the DataContext of the view
		/// and the checkbox, with its downloading and select-all flags reset.
		/// </summary>
		private void HandleLoadedChkHeaderTemplate(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!(sender is CheckBox))
				{
					return;
				}

				if (PlaybackDownloadModuleSingleton.Instance == null ||
				    PlaybackDownloadModuleSingleton.Instance._objPlaybackDownloadModule == null)
				{
					return;
				}

				_objDataGridModule = PlaybackDownloadModuleSingleton.Instance._objPlaybackDownloadModule;
				_objDataGridModule._IsDownloading = false;
				_objDataGridModule._IsSelectedAll = false;
				PlaybackDLView.DataContext = _objDataGridModule;
				(sender as CheckBox).DataContext = _objDataGridModule;
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleLoadedChkHeaderTemplate

		/// <summary>
		/// Unticking a row clears select-all. Ticking one sets select-all only if every row is now
		/// ticked, e.g. ticking the third of three rows when two are already ticked.
		/// </summary>
		private void HandleSelectRecord(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!(sender is CheckBox))
				{
					return;
				}

				if (!(sender as CheckBox).IsChecked.GetValueOrDefault())
				{
					if (_objDataGridModule != null)
					{
						_objDataGridModule._IsSelectedAll = false;
					}

					return;
				}

				var bCheckForAllSelected = false;

				foreach (var objOneDownloadInfoDetails in _listDownloadDetails)
				{
					if (objOneDownloadInfoDetails.IsSelected)
					{
						continue;
					}

					bCheckForAllSelected = true;

					break;
				}

				// bCheckForAllSelected is true when an unticked row was found, so select-all is
				// its negation.
				_objDataGridModule._IsSelectedAll = !bCheckForAllSelected;
			}
			catch (Exception ett)
			{
				ExceptionHelper.ExceptionParser(false, ref ett, true);
			}
		} //HandleSelectRecord

		#endregion
	} //PlaybackDownloaderView
} //EvraVia.Views.PlaybackDownload

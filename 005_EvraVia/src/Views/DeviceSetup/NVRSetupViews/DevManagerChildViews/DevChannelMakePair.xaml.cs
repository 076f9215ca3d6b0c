/*
 * Lists one row per NVR channel and lets the user pair an IP camera to, or remove it from, the
 * selected channel. InitView must run first: it stores the device parameters and builds the rows
 * that every later step indexes into. The add and delete button handlers record the operation and
 * target channel, then ask the device manager to run the NVR camera task. HandleDevChannelSettings
 * later reads that state and either just refreshes the list or performs the change. After a change
 * it polls the device until the change shows, returning the outcome through the ref nResult and
 * sNotification pair.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using IVYAppSkin.Controls.Button;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceUIModule;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.DevManagerChildViews
{
	/// <summary>
	/// DevChannelMakePair.xaml 的交互逻辑
	/// </summary>
	public partial class DevChannelMakePair : UserControl
	{
		/// <summary>
		/// Looked up by device key in InitView; it can be null, so callers use ?. before marking
		/// its child list for refresh.
		/// </summary>
		private DeviceInfoRelated.NVRDeviceInfoWnd _objNVRDevInfoWnd;
		/// <summary>
		/// Set by the last add or delete click; read only when HandleDevChannelSettings runs with
		/// _bIsSaveConfigs set.
		/// </summary>
		private SubOperateType _nSubExcuteType;
		/// <summary>
		/// Request objects are created once and then reused; channel holds the zero-based row
		/// index, not the 1-based Channel shown in the row.
		/// </summary>
		private CynoNia.SDK.JsonChanIsEnable _objNVRChanInfoAboutToPair;
		private CynoNia.SDK.JsonChanIsEnable _objNVRChanInfoAboutToDelete;
		private SetupViewDevParams _objDevParams;
		private SetupViewCommonParams _objDevSetupParams;

		/// <summary>
		/// Rows bound to the channel pairing list
		/// </summary>
		private ObservableCollection<NVRChanPairStatus> _listNVRChanPairStatus;

		public DevChannelMakePair()
		{
			// Created before InitializeComponent so InitViewUI can always clear and refill the
			// same instance bound to the list.
			this._listNVRChanPairStatus = new ObservableCollection<NVRChanPairStatus>();
			try
			{
				this.InitializeComponent();
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
		{
			try
			{
				this._objDevParams = objDevParams;
				this._objDevSetupParams = objSetupViewCommonParams;
				this._objNVRDevInfoWnd = LiveDevListModule.GetNVRDeviceInfoWnd(this._objDevParams._sDevUniqueKey);
				this.InitViewUI();
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		private void InitViewUI()
		{
			try
			{
				this._listNVRChanPairStatus.Clear();
				// One row per channel, numbered from 1 for display: a 4-channel NVR gives rows at
				// indexes 0..3 showing Channel 1..4.
				int devChannels = this._objDevParams._objDeviceInfo._objBaseInfos.GetDevChannels();
				for (int i = 0; i < devChannels; i++)
				{
					this._listNVRChanPairStatus.Add(new NVRChanPairStatus
					{
						objChildNodeInfos = null,
						Channel = i + 1,
						IsAdded = false,
						Mac = string.Empty
					});
				}
				this.DevChannelPairList.ItemsSource = this._listNVRChanPairStatus;
				// Preselecting the first row gives the add and delete handlers a target, since
				// they do nothing when SelectedIndex is below 0.
				this.DevChannelPairList.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		public void HandleDevChannelSettings(ref int nResult, ref string sNotification)
		{
			try
			{
				// When not saving, both poll flags are false, so the device is queried once and
				// the grid redrawn.
				if (!this._objDevSetupParams._bIsSaveConfigs)
				{
					this.HandleGetIPCameraList(false, false, ref nResult, ref sNotification);
				}
				else
				{
					switch (this._nSubExcuteType)
					{
					case SubOperateType.AddDevToNVR:
						this.HandleAddIPCameraToNVR(ref nResult, ref sNotification);
						this._objNVRDevInfoWnd?.SetChildListRefreshFlag();
						break;
					case SubOperateType.DelDevFromNVR:
						this.HandleDelIPCameraFromNVR(ref nResult, ref sNotification);
						this._objNVRDevInfoWnd?.SetChildListRefreshFlag();
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// Clears every row so a channel the device no longer reports shows as free after the next
		/// refresh.
		/// </summary>
		private void ResetAddedStatus()
		{
			try
			{
				foreach (NVRChanPairStatus nvrChanPairStatus in this._listNVRChanPairStatus)
				{
					nvrChanPairStatus.IsAdded = false;
					nvrChanPairStatus.Mac = "";
					nvrChanPairStatus.objChildNodeInfos = null;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// Linear scan of the device's added-camera list; bIsAdded stays false for an empty list or
		/// if the scan throws.
		/// </summary>
		private void CheckIsAddedStatus(int nChan, ref DeviceDefines.NVRSearchedIPCList objSearchedAddedList, out bool bIsAdded)
		{
			bIsAdded = false;
			try
			{
				foreach (DeviceDefines.NorvenixNVRChildNode norvenixNVRChildNode in objSearchedAddedList.list)
				{
					if (norvenixNVRChildNode.channel == nChan)
					{
						bIsAdded = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// With both flags false it queries once and stops. Otherwise nResult is set to 1 and the
		/// query repeats every 5 seconds. It stops with 0 once the paired channel appears, or once
		/// the deleted channel is gone. It also stops, keeping 1, when the 30-second deadline
		/// passes. The last list fetched is always written to the grid.
		/// </summary>
		private int HandleGetIPCameraList(bool bIsCallAtPairing, bool bIsCallAtDeleting, ref int nResult, ref string sNotification)
		{
			DeviceDefines.NVRSearchedIPCList objSearchedAddedList;
			try

			{
				var _objSetSearchParams = new DeviceDefines.NVRSearchedIPCList();
				objSearchedAddedList = new DeviceDefines.NVRSearchedIPCList();

				var timeOut = DateTime.Now.AddSeconds(30);

				while (true)
				{
					int nSDKCmdResult = 267386882;
					DevSetBasicBusiness.HandleGetAddedIPCList(ref nResult, ref nSDKCmdResult, ref sNotification, ref this._objDevParams, ref _objSetSearchParams,
						ref objSearchedAddedList);

					if (!bIsCallAtPairing &&
					    !bIsCallAtDeleting)
						break;

					nResult = 1;
					// The deadline is checked after each query, so the final answer still reaches
					// the grid even when it came too late to count as success.
					if (timeOut.CompareTo(DateTime.Now) <= 0)
						break;

					if (bIsCallAtPairing)
					{
						// When pairing and no list is returned, it keeps waiting, because the
						// camera may not have registered yet.
						if (objSearchedAddedList == null || objSearchedAddedList.list == null)
						{
							System.Threading.Thread.Sleep(5000);
							continue;
						}

						bool bIsAdded;
						this.CheckIsAddedStatus(this._objNVRChanInfoAboutToPair.channel, ref objSearchedAddedList, out bIsAdded);
						if (bIsAdded)
						{
							nResult = 0;
							break;
						}

						System.Threading.Thread.Sleep(5000);
					}
					else
					{
						if (!bIsCallAtDeleting)
						{
							nResult = 0;
							break;
						}

						// When deleting, a missing list ends the poll with nResult still 1.
						if (objSearchedAddedList == null || objSearchedAddedList.list == null)
							break;

						bool bIsAdded;
						this.CheckIsAddedStatus(this._objNVRChanInfoAboutToDelete.channel, ref objSearchedAddedList, out bIsAdded);
						if (bIsAdded == false)
						{
							nResult = 0;
							break;
						}

						System.Threading.Thread.Sleep(5000);
					}
				}

				// Dispatcher.Invoke runs the grid update on the UI thread and waits for it. This
				// method blocks in Thread.Sleep, so it is likely not on that thread.
				this.Dispatcher.Invoke(() =>
				{
					int channel = -1;
					this.ResetAddedStatus();
					foreach (DeviceDefines.NorvenixNVRChildNode norvenixNVRChildNode in objSearchedAddedList.list)
					{
						channel = norvenixNVRChildNode.channel;
						try
						{
							// Rows are addressed by the device's zero-based channel. On a 4-row
							// grid, a node with channel 4 makes the lambda return, which also
							// skips every node after it.
							if (channel < 0 || channel >= this._listNVRChanPairStatus.Count)
								return;

							this._listNVRChanPairStatus[channel].IsAdded = norvenixNVRChildNode.channel >= 0;
							this._listNVRChanPairStatus[channel].Mac = norvenixNVRChildNode.mac;
							this._listNVRChanPairStatus[channel].objChildNodeInfos = norvenixNVRChildNode;
						}
						catch (Exception ex)
						{
							ExceptionHelper.ExceptionParser(false, ref ex, true);
						}
					}
				});
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return nResult;
		}

		/// <summary>
		/// Sends the pair request, then waits 5 seconds before polling, so the device has time to
		/// start registering the camera. The poll's nResult replaces the request's result.
		/// </summary>
		private int HandleAddIPCameraToNVR(ref int nResult, ref string sNotification)
		{
			try
			{
				DevSetBasicBusiness.HandleMakeIPCameraPairToNVR(this._objDevSetupParams._nSDKDefinedDevType, ref nResult, ref sNotification, ref this._objDevParams,
					ref this._objNVRChanInfoAboutToPair);
				System.Threading.Thread.Sleep(5000);
				this.HandleGetIPCameraList(true, false, ref nResult, ref sNotification);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return nResult;
		}

		/// <summary>
		/// Same sequence as pairing, but the poll waits for the channel to disappear from the
		/// device's list.
		/// </summary>
		private void HandleDelIPCameraFromNVR(ref int nResult, ref string sNotification)
		{
			try
			{
				DevSetBasicBusiness.HandleDeleteIPCFromNVR(ref nResult, ref sNotification, ref this._objDevParams,
					ref this._objNVRChanInfoAboutToDelete);
				System.Threading.Thread.Sleep(5000);
				this.HandleGetIPCameraList(false, true, ref nResult, ref sNotification);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// Passes false, unlike the true passed by the add and delete handlers, to request the
		/// device manager's NVR camera task.
		/// </summary>
		private void HandleManualGetDevList(object sender, RoutedEventArgs e)
		{
			try
			{
				DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRIPCamera, false);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		private void HandleDeleteChanFromNVR(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.DevChannelPairList.SelectedIndex < 0)
					return;

				// The deletion happens only after the user confirms; if the user declines, no
				// state changes.
				string sPromptInfo = LanguageDefines._objDelPairDevNotice1 + "\n" + LanguageDefines._objDelPairDevNotice2;
				if (!DialogHelperEx.PopupOperateConfirmWnd(string.Empty, VMSTaskType.SetupTask, sPromptInfo, string.Empty, string.Empty, false))
					return;

				this._nSubExcuteType = SubOperateType.DelDevFromNVR;

				// The selected row index is the zero-based channel sent to the device; isEnable 0
				// marks removal.
				int nChan = this.DevChannelPairList.SelectedIndex;
				if (this._objNVRChanInfoAboutToDelete == null)
					this._objNVRChanInfoAboutToDelete = new CynoNia.SDK.JsonChanIsEnable();
				this._objNVRChanInfoAboutToDelete.channel = nChan;
				this._objNVRChanInfoAboutToDelete.isEnable = 0;

				DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRIPCamera, true);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		private void HandleAddChanToNVR(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.DevChannelPairList.SelectedIndex < 0)
					return;

				// The pairing notice is shown first because pairing can take up to about 35
				// seconds before the grid updates.
				NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objPairDevNotice.ToString(), 0);

				this._nSubExcuteType = SubOperateType.AddDevToNVR;

				int nChan = this.DevChannelPairList.SelectedIndex;
				if (this._objNVRChanInfoAboutToPair == null)
					this._objNVRChanInfoAboutToPair = new CynoNia.SDK.JsonChanIsEnable();
				// The zero-based channel is taken from the selected row; isEnable 1 marks pairing.
				this._objNVRChanInfoAboutToPair.channel = nChan;
				this._objNVRChanInfoAboutToPair.isEnable = 1;

				DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRIPCamera, true);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
	}
}

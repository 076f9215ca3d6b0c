/*
 * Groups paired cloud storage message types, shows free-storage offer dialogs and sends cloud web
 * requests through one background queue. Callers give an IVYWebGotoParamEx to
 * HandleCloudWebBusiness. It adds the request to a shared static queue and starts a task on a
 * shared ThreadQueueCommonLazyInstance. The task's callback, HandleCloudBusiness, takes one item
 * off the queue and acts on its goto step: it schedules a service recheck, activates a free offer
 * or opens a web page. JudgeSmartFreeOfferNActivate only builds a request and queues it, so
 * activation happens later on the worker thread. Both static fields are created on first use and
 * shared by all callers.
 */
using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule.WebModule;
using CloudMsgTypeInVMS = CynoNia.Defines.CloudDefines.CloudMsgTypeInVMS;
using System;
using System.Windows;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.Defines;
using CynoNia.SDK;
using CyvaRia.SDKHelper;
using EvraVia.Views.DIYViews.CloudRelated;
using CyvaRia.ChildProc;
using CyvaRia.Protocol.Defines;
using System.Collections.Concurrent;
using EvraVia.ViewsModule.WebModule.CloudBusiness;

namespace EvraVia.Model.VMSHelper
{
	class VMSCloudHelper
	{
		#region Private - Values
		/// <summary>
		/// Task runner created on the first HandleCloudWebBusiness call and reused for every later
		/// request.
		/// </summary>
		private static ThreadQueueCommonLazyInstance _objCloudTask = null;

		/// <summary>
		/// Pending requests, first in first out; each run of HandleCloudBusiness takes one item.
		/// </summary>
		private static ConcurrentQueue<IVYWebGotoParamEx> _queueCloudParam;

		#region Operator CloudMsgTypeInVMS
		/// <summary>
		/// True when the key itself is present, or when its paid or free partner of the same
		/// storage length is present. For example, asking for ShowMsgAbout7DayStoreFree when only
		/// ShowMsgAbout7DayStore is stored gives true. Other types match only exactly, and an
		/// exception is logged and gives false.
		/// </summary>
		public static bool IsContainsSameCloudMsgType(CloudMsgTypeInVMS nSourceMsgType, ref ConcurrentDictionary<CloudMsgTypeInVMS, bool> dicCloudMsgTypeInVMS)
		{
			bool bContains = false;

			try
			{
				bContains = dicCloudMsgTypeInVMS.ContainsKey(nSourceMsgType);
				if (!bContains)
				{
					switch (nSourceMsgType)
					{
						case CloudMsgTypeInVMS.ShowMsgAbout7DayStore:
						// The direct key was already checked above, so the ternary looks up the
						// other member of the pair.
						case CloudMsgTypeInVMS.ShowMsgAbout7DayStoreFree: bContains = nSourceMsgType == CloudMsgTypeInVMS.ShowMsgAbout7DayStoreFree ? dicCloudMsgTypeInVMS.ContainsKey(CloudMsgTypeInVMS.ShowMsgAbout7DayStore) : dicCloudMsgTypeInVMS.ContainsKey(CloudMsgTypeInVMS.ShowMsgAbout7DayStoreFree); break;
						case CloudMsgTypeInVMS.ShowMsgAbout30DayStore:
						case CloudMsgTypeInVMS.ShowMsgAbout30DayStoreFree: bContains = nSourceMsgType == CloudMsgTypeInVMS.ShowMsgAbout30DayStoreFree ? dicCloudMsgTypeInVMS.ContainsKey(CloudMsgTypeInVMS.ShowMsgAbout30DayStore) : dicCloudMsgTypeInVMS.ContainsKey(CloudMsgTypeInVMS.ShowMsgAbout30DayStoreFree); break;
						default: break;
					}
				}
			}
			catch (Exception x)
			{
				ExceptionHelper.ExceptionParser(false, ref x, true);
			}
			return bContains;

		}

		/// <summary>
		/// Treats the 7-day pair and the 30-day pair as equal. Source 30DayStoreFree against
		/// 30DayStore gives true, and 7DayStore against 30DayStore gives false. Any other type is
		/// compared with ==.
		/// </summary>
		public static bool IsSameCloudMsgTypeInVMS(CloudMsgTypeInVMS nSourceMsgType, CloudMsgTypeInVMS nMsgTypeAboutToCompare)
		{
			bool bSame = false;

			try
			{
				switch (nMsgTypeAboutToCompare)
				{
					case CloudMsgTypeInVMS.ShowMsgAbout7DayStore:
					case CloudMsgTypeInVMS.ShowMsgAbout7DayStoreFree:
						{
							bSame = nSourceMsgType == CloudMsgTypeInVMS.ShowMsgAbout7DayStore
									|| nSourceMsgType == CloudMsgTypeInVMS.ShowMsgAbout7DayStoreFree;
						} break;
					case CloudMsgTypeInVMS.ShowMsgAbout30DayStore:
					case CloudMsgTypeInVMS.ShowMsgAbout30DayStoreFree:
						{
							bSame = nSourceMsgType == CloudMsgTypeInVMS.ShowMsgAbout30DayStore
									|| nSourceMsgType == CloudMsgTypeInVMS.ShowMsgAbout30DayStoreFree;
						} break;
					default:
						{
							bSame = nSourceMsgType == nMsgTypeAboutToCompare;
						} break;
				}
			}
			catch (Exception x)
			{
				ExceptionHelper.ExceptionParser(false, ref x, true);
			}

			return bSame;
		}
		#endregion Operator CloudMsgTypeInVMS

		#region PopupFreeTrialWnd
		/// <summary>
		/// 免费试用
		/// </summary>
		public static void PopupFreeTrialWnd(ref ConcurrentDictionary<string, IVYWebGotoParamEx> dicUniqueKeyToMac)
		{
			// For each device entry, shows a modal FreeStorageOfferWindow unless one is already
			// reported for that key. ShowDialog blocks, so the windows appear one after another,
			// and a failure on one entry is logged before the loop goes on.
			try
			{
				// Only the out flag is used here; it is handed to every window the loop creates.
				CloudHostUrlHelper.GetCloudBaseUrlHostForWebBrowser(out bool bUseUIWebNotice, false);

				foreach (var item in dicUniqueKeyToMac)
				{
					try
					{
						bool bexist = FreeStorageOfferWindow.HasPopupFreeOfferWnd(item.Key);
						if (bexist)
						{
							continue;
						}

						var objFreeWnd = new FreeStorageOfferWindow(bUseUIWebNotice, item.Key, item.Value._sDevMac, item.Value._sDevName);
						objFreeWnd.ShowDialog();
					}
					catch (Exception x)
					{
						ExceptionHelper.ExceptionParser(false, ref x, true);
					}
				}
			}
			catch (Exception x)
			{
				ExceptionHelper.ExceptionParser(false, ref x, true);
			}
		}

		/// <summary>
		/// Starts at error code 1 and keeps it for an empty key, an unknown device, or a device
		/// without the offer flag and a non-empty activation code. Otherwise the code comes from
		/// ActivateFreeService.
		/// </summary>
		private static int HandleActivateFreeStorageOffer(string sDevUniqueKey)
		{
			int iErrorCode = 1;
			try
			{
				if (StringHelper.IsEmpty(ref sDevUniqueKey))
				{
					return iErrorCode;
				}


				var objDevInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
				if (!DeviceInfo.CheckDevInfoNotNull(ref objDevInfo, false))
				{
					return iErrorCode;
				}
				// Activation needs both the offer flag and a non-null, non-empty activation code.
				if (objDevInfo._objBaseInfos._objDevFlagsFromCloud._bHasFreeStorageSrvOffer
					&& objDevInfo._objBaseInfos._objDevFlagsFromCloud._sFreeActivateCode != null
					&& (objDevInfo._objBaseInfos._objDevFlagsFromCloud._sFreeActivateCode.Length > 0))
				{
					CloudBusinessModule.ActivateFreeService(ref objDevInfo, out iErrorCode, out _);
				}
			}
			catch (Exception x)
			{
				ExceptionHelper.ExceptionParser(false, ref x, true);
			}
			return iErrorCode;
		}

		/// <summary>
		/// Chooses step 2 or step 3 from the web notice flag; HandleCloudBusiness sends both steps
		/// to the same activation branch. Returns true once the request is queued, not when
		/// activation succeeds.
		/// </summary>
		public static bool JudgeSmartFreeOfferNActivate(string sDevUniqueKey, string sDevMac, string sDevName)
		{
			bool bOK = false;
			try
			{
				CloudHostUrlHelper.GetCloudBaseUrlHostForWebBrowser(out bool bUseUIWebNotice, false);
				if (bUseUIWebNotice)
				{
					var objIVYWebGotoParamEx = new IVYWebGotoParamEx
					{
						_nGotoStep = IVYWebGotoStep.UPGRADE_TO_PAYPAL_OR_BALANCESTEP2,
						_sDevUniqueKey = sDevUniqueKey,
						_sDevMac = sDevMac,
						_sDevName = sDevName
					};

					VMSCloudHelper.HandleCloudWebBusiness(ref objIVYWebGotoParamEx);
				}
				else
				{
					var objIVYWebGotoParamEx = new IVYWebGotoParamEx
					{
						_nGotoStep = IVYWebGotoStep.UPGRADE_TO_PAYPAL_OR_BALANCESTEP3,
						_sDevUniqueKey = sDevUniqueKey,
						_sDevMac = sDevMac,
						_sDevName = sDevName
					};

					VMSCloudHelper.HandleCloudWebBusiness(ref objIVYWebGotoParamEx);
				}

				bOK = true;
			}
			catch (Exception x)
			{
				ExceptionHelper.ExceptionParser(false, ref x, true);
			}
			return bOK;
		}
		#endregion PopupFreeTrialWnd

		#region HandleCloudBusiness
		/// <summary>
		/// Enqueues before starting the task, so the callback finds the item waiting. Returns true
		/// after StartTask is called and false only if an exception is thrown.
		/// </summary>
		public static bool HandleCloudWebBusiness(ref IVYWebGotoParamEx objIVYWebGotoParamEx)
		{
			bool bOk = false;

			try
			{
				if (_queueCloudParam == null)
				{
					_queueCloudParam = new ConcurrentQueue<IVYWebGotoParamEx>();
				}
				if (_queueCloudParam == null)
				{
					return bOk;
				}
				_queueCloudParam.Enqueue(objIVYWebGotoParamEx);

				if (_objCloudTask == null) _objCloudTask = new ThreadQueueCommonLazyInstance(1, false, false, true, false);

				ThreadQueueCommonLazyInstance.StartTask(77, HandleCloudBusiness, ref _objCloudTask, ThreadCallBackType.CallBackFun1, null, false);

				bOk = true;
			}
			catch (Exception x)
			{
				ExceptionHelper.ExceptionParser(false, ref x, true);
			}
			return bOk;
		}

		/// <summary>
		/// Handles one queued request per call and always sets bIsNeedClearCurrentThreadTasks to
		/// false.
		/// </summary>
		private static void HandleCloudBusiness(out bool bIsNeedClearCurrentThreadTasks)
		{

			bIsNeedClearCurrentThreadTasks = false;
			try
			{
				IVYWebGotoParamEx objIVYWebGotoParamEx = null;

				if (_queueCloudParam == null)
				{
					return;
				}
				_queueCloudParam.TryDequeue(out objIVYWebGotoParamEx);

				switch (objIVYWebGotoParamEx._nGotoStep)
				{
					case IVYWebGotoStep.CHECK_DEVICE_INFO_STEP:
						{
							// The service info recheck is pushed as a delayed cloud task instead
							// of running on this thread.
							ThreadQueueDispatcher.PushCloudDelayBusinessTask((int)VMSTaskType.CloudRefSrvInfosTask, CloudBusinessModule.RecheckDevCloudSrvInfoUseUniqueThread);
						}
						break;
					case IVYWebGotoStep.UPGRADE_TO_PAYPAL_OR_BALANCESTEP2:
					case IVYWebGotoStep.UPGRADE_TO_PAYPAL_OR_BALANCESTEP3:
						{
							HandleActivateFreeStorageOffer(objIVYWebGotoParamEx._sDevUniqueKey);
						}
						break;
					case IVYWebGotoStep.IVY_CN_WEB_PAGE_STEP:
						{
							var reqParam = new IVYWebCommonReq()
							{
								nWebGotoStep = IVYWebGotoStep.IVY_CN_WEB_PAGE_STEP
							};
							CommProtocolCaller.IVYWeb_GoToUrl(false, ref reqParam, 460, 760);
						}
						break;
					default:
						{
							bool bShowWaitProcNoUpperLimit = false;
							// The web app child process is ensured before the URL is built and
							// sent.
							ChildProcessManager.EnsureCommonChildProcess(PrivChildProcType.WebApp, CommonChildProcType.WebWnd, bShowWaitProcNoUpperLimit, out _);

							var reqParam = new IVYWebCommonReq
							{
								szDevMacId = objIVYWebGotoParamEx._sDevMac,
								szDevName = objIVYWebGotoParamEx._sDevName
							};

							// If no URL can be produced for this step, the request is dropped and
							// nothing opens.
							if (!CloudWebBusiness.GetGotoCloudBusinessUrl(objIVYWebGotoParamEx._nGotoStep, ref reqParam))
							{
								return;
							}

							CommProtocolCaller.IVYWeb_GoToUrl(true, ref reqParam, 460, 760);

						}
						break;
				}

			}
			catch (Exception x)
			{
				ExceptionHelper.ExceptionParser(false, ref x, true);
			}
			return;
		}
		#endregion HandleCloudBusiness
		#endregion Private - Values
	}
}

/*
 * Keeps one device's connection, events, cached infos and cloud tasks current by running two
 * background loops per device window. StartDeviceDataAndUIGuardianTask resets the refresh timers,
 * wakes a low-power device and starts both workers. The event worker checks the connection, polls
 * device events, decides when a low-power device should go dormant and paces itself by connection
 * status. It logs the device out when it ends. The cloud worker runs about every 5 seconds: it
 * refreshes UI privileges, flags, infos, the NVR channel list and cloud business, each stage gated
 * by the one before. Both workers share _objDevInfoWndDatas' quit flag, _bDevIsAboutToBeDeleted,
 * the password-change flag on _objDevConnectStatus and the interval timestamps.
 */
#region Using Directives



using System;
using System.Collections.Generic;
using System.Text;

using System.Windows;

using IVYAppSkin;

using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using static CynoNia.Model.WinApi.StringHelper;

using CyvaRia.StreamPlayer.DevWndHelper;
using System.Windows.Threading;
using CynoNia.Model.Log;
using EvraVia.ViewsModule.WebModule;
using CynoNia.Defines;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule;
using static CyvaRia.Defines.SetupViewDevParams;
using CyvaRia.SDKHelper;
using CynoNia.SDK;
using System.ComponentModel;
using CynoNia.Model.WinApi;
using CyvaRia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.TaskDispatcher;
using Newtonsoft.Json.Linq;
using VMSDatabase.Model.Database;
using static CynoNia.Defines.IVYPublishDefines;

#endregion

namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// Interaction logic for DeviceInfoWnd.xaml
    /// </summary>
    public partial class DeviceInfoWnd : UserControl, IDisposable
    {
        #region Public Method For Semaphore

        /// <summary>
        /// Handles an NVR channel-list message. IPC devices, empty messages, missing params and
        /// devices that fail the availability check are ignored. Only a message that
        /// HandleAnalysisIPCListMsg parses successfully releases _objNVRChanNewInfoSemaphore and
        /// calls OverdueGenerateNVRChanUI; a parse failure leaves both untouched.
        /// </summary>
        private void EventIPCListChangeToNVR(ref string sMessage)
        {
            try
            {
                if (_nVMSDevType == VMSDevType.VMS_DEV_IPC || StringHelper.IsEmpty(ref sMessage) || _objDevParams == null || !SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, true, false))
                {
                    return;
                }
                LogHelper.WriteDebugLog(0, LogWriteFilter._nNVRStatusDebugLog, "NVR Channel List:", sMessage);
                string sMac = string.Empty;
                string sChannelName = string.Empty;
                bool bIsOnline;
                if (!HandleAnalysisIPCListMsg(ref sMessage, out sChannelName, out sMac, out bIsOnline))
                {
                    return;
                }
                _objNVRChanNewInfoSemaphore.Release();
                OverdueGenerateNVRChanUI();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Does nothing when the window data is empty. ResetTimeInterval runs before either worker
        /// starts, so the workers read fresh interval timestamps. The low-power wakeup is requested
        /// before the workers begin polling. Each worker is stored in its own field of
        /// _objDevInfoWndDatas.
        /// </summary>
        public void StartDeviceDataAndUIGuardianTask(bool bIsWakeupForLive)
        {
            try
            {
                if (DeviceInfoWndDatas.IsEmpty(ref _objDevInfoWndDatas))
                {
                    return;
                }
                ResetTimeInterval();
                WakeupLowPowerDevice(bIsWakeupForLive);
                WorkerBaseDispatcher.InitBackgroundWorker(HandleDevEventNUIGuardianTaskSync, null, null, ref _objDevInfoWndDatas._objDevEventWorker);
                WorkerBaseDispatcher.InitBackgroundWorker(EnsureCloudNDeviceInfosTaskSync, null, null, ref _objDevInfoWndDatas._objCloudNDeviceInfosWorker);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Event/UI guardian worker. It loops until the window data asks the workers to quit, the
        /// main module reports VMS quitting, the player keys become empty, the device is about to
        /// be deleted, or a low-power device reaches its dormant point. Whichever way the loop
        /// ends, the finally block logs the device out and shows the logged-out status.
        /// </summary>
        private void HandleDevEventNUIGuardianTaskSync(object sender, DoWorkEventArgs e)
        {
            DevKeysInPlayer objDevKeysInPlayer = null;
            try
            {
                if (DeviceInfoWndDatas.IsEmpty(ref _objDevInfoWndDatas))
                {
                    return;
                }

                if (!CheckIfPlayerKeyInfoOK(out objDevKeysInPlayer))
                {
                    return;
                }

                MainWindowModule objMainModule;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainModule))
                {
                    return;
                }

                bool isIPC = _nVMSDevType == VMSDevType.VMS_DEV_IPC;
                int nResult = 1;
                uint nSDKErrorCount = 0;

                // Clears the shared quit flag so that a flag left set by an earlier run does not
                // end this loop at once. IntervalGetDevEvent sets it again when a low-power device
                // must sleep, and that also ends the cloud worker.
                _objDevInfoWndDatas._bIsNeedWorkerThreadQuit = false;
                // Device infos are due immediately, while the NVR channel list is first due 10
                // seconds from now.
                _objRefreshDevInfosInterval = DateTime.Now;
                _objRefreshNVRChanListInterval = DateTime.Now.AddSeconds(10);
                // DateTime.MinValue means no first-load timeout applies. Only a low-power device
                // whose guardian was started at load gets a deadline: 5 minutes when
                // _bIsNoLogoutAfterCreateAccount is set, otherwise 15 seconds. For example,
                // starting at 10:00:00 without that flag gives 10:00:15.
                DateTime objLowPowerFirstLoadTimeout = DateTime.MinValue;
                if (_bIsDevGuardianTaskCallAtLoaded && _nDevKitType == DevKitType.LowPower)
                {
                    objLowPowerFirstLoadTimeout = _bIsNoLogoutAfterCreateAccount ? DateTime.Now.AddMinutes(5) : DateTime.Now.AddSeconds(15);
                }
                // A null main module makes the comparison null rather than false, so the loop also
                // stops when the module is gone.
                while (!DeviceInfoWndDatas.IsNeedQuitWorkerTask(ref _objDevInfoWndDatas) &&
                           objMainModule?._IsQuitVMS == false)
                {
                    try
                    {
                        if (DevKeysInPlayer.IsEmpty(ref objDevKeysInPlayer))
                        {
                            break;
                        }

                        if (_bDevIsAboutToBeDeleted)
                        {
                            break;
                        }
                        // The connection is handled first, so event polling and the dormant check
                        // see the latest connect status. The dormant check comes after polling
                        // because polling refreshes the device flags it reads.
                        HandleDevConnectLogic(isIPC, ref nSDKErrorCount);
                        EnsureDeviceEventLogics(isIPC, ref nResult, ref nSDKErrorCount);
                        if (IsLowPowerDeviceDormantTimeReached(isIPC, ref objLowPowerFirstLoadTimeout, ref nSDKErrorCount))
                        {
                            break;
                        }
                        PushIPCPlayTaskInGuardian();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    finally
                    {
                        // Sleeping in finally paces every pass, including one that threw, so a
                        // repeating exception cannot turn the loop into a busy spin.
                        try
                        {
                            HandleEventTaskSleepLogic(isIPC, nResult, objDevKeysInPlayer);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Clears the at-load flag so that a later guardian run does not apply the
                    // first-load dormant rules again.
                    _bIsDevGuardianTaskCallAtLoaded = false;
                    DeviceInfoManager.LogoutDevice(LoginMode.Final, objDevKeysInPlayer._sDevUniqueKey, false);
                    RefreshDevStatusUI(DevConnectStatus.IsLogouted);
                    if (objDevKeysInPlayer != null)
                    {
                        LogHelper.WriteLog(0, "== Exit Device Info Worker ==", objDevKeysInPlayer.GetDevOperateKeyForLog());
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Cloud and device-info worker. Each pass refreshes privileges, then flags and infos, then
        /// cloud business, and then loads the IPC background image. Every pass ends with a 5-second
        /// sleep. The worker stops on the shared quit flag, on VMS quitting, or when the device is
        /// about to be deleted.
        /// </summary>
        private void EnsureCloudNDeviceInfosTaskSync(object sender, DoWorkEventArgs e)
        {
            try
            {
                MainWindowModule objMainModule;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainModule))
                {
                    return;
                }
                DevKeysInPlayer objDevKeysInPlayer;
                if (!CheckIfPlayerKeyInfoOK(out objDevKeysInPlayer))
                {
                    return;
                }

                bool bHasSDCard = false;
                bool bIsIPC = _nVMSDevType == VMSDevType.VMS_DEV_IPC;
                bool bHasCloudDeviceInfoAbility = false;

                while (!DeviceInfoWndDatas.IsNeedQuitWorkerTask(ref _objDevInfoWndDatas) &&
                           objMainModule?._IsQuitVMS == false)
                {
                    try
                    {
                        // While a password change is pending, all refresh work is skipped and the
                        // worker retries every 5 seconds. The flag is set by
                        // IntervalRefreshDevFlagsNInfos and IntervalGetDevEvent.
                        if (_objDevConnectStatus?._bIsNeedChangePwd ?? false == true)
                        {
                            Thread.Sleep(5000);
                            continue;
                        }
                        if (_bDevIsAboutToBeDeleted)
                        {
                            break;
                        }
                        RefreshVMSAccessPrivilege(out bHasCloudDeviceInfoAbility);
                        IntervalRefreshDevFlagsNInfos(bHasCloudDeviceInfoAbility, ref bHasSDCard);
                        HandleDeviceCloudBusiness(bHasCloudDeviceInfoAbility);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    // This call sits outside the inner try, so an exception from it reaches the
                    // outer catch, which ends this worker.
                    if (bIsIPC)
                    {
                        GetIPCBackgroundImgUI(bIsIPC, objDevKeysInPlayer);
                    }
                    Thread.Sleep(5000);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Picks the event worker's pause from the latest connect status. With no player key or a
        /// Closed connection it waits 100 ms when the last event result was success and 200 ms
        /// otherwise. An offline device waits 500 ms, and any other status waits 1000 ms.
        /// </summary>
        private void HandleEventTaskSleepLogic(bool bIsIPC, int nResult,in DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                string sDevKeyForPlayer = objDevKeysInPlayer?._sDevUniqueKey;
                if (IsEmpty(ref sDevKeyForPlayer) || _nLatestDevConnectStatus == DevConnectStatus.Closed)
                {
                    Thread.Sleep(nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS ? 100 : 200);
                }
                else if (_nLatestDevConnectStatus == DevConnectStatus.IsOffline)
                {
                    Thread.Sleep(500);
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// While a password change is pending, no event poll happens and nResult keeps its previous
        /// value. The sleep logic then keeps using that older value.
        /// </summary>
        private void EnsureDeviceEventLogics(bool bIsIPC, ref int nResult,ref uint nSDKErrorCount)
        {
            try
            {
                if (_objDevConnectStatus?._bIsNeedChangePwd ?? false == true)
                {
                    return;
                }
                IntervalGetDevEvent(bIsIPC, ref nResult,ref nSDKErrorCount);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Returns true only for a low-power device that was woken at load, while its guardian task
        /// still runs under the at-load flag. With _bIsNoLogoutAfterCreateAccount set, the device
        /// flags decide whether it is dormant. Otherwise a received battery event or a passed
        /// first-load deadline decides. Missing flags or an exception give false.
        /// </summary>
        private bool IsLowPowerDeviceDormantTimeReached(bool bIsIPC,ref DateTime objLowPowerFirstLoadTimeout,ref uint nSDKErrorCount)
        {
            try
            {
                DevFlagsFromVMS objDevFlags = null;
                if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlags) == null)
                {
                    return false;
                }

                if (_nDevKitType == DevKitType.LowPower &&
                    _bIsDevGuardianTaskCallAtLoaded &&
                    objDevFlags._bIsLowPowerWakeupAtLoad)
                {
                    // For example, with the deadline at 10:00:15 and the time now 10:00:16,
                    // CompareTo returns a negative value, so the device switches to dormant even
                    // without a battery event.
                    bool bIsNeedToSwitchToDormant = _bIsNoLogoutAfterCreateAccount ?
                    ((bool)objDevFlags?.IsNeedToExcuteDormant()) : (_bHasRecvDevBatteryEvent ||
                    objLowPowerFirstLoadTimeout.CompareTo(DateTime.Now) < 0);

                    if (bIsNeedToSwitchToDormant)
                    {
                        // Runs the connect logic once more before returning true. The caller then
                        // breaks out of the loop, and its finally block logs the device out.
                        HandleDevConnectLogic(bIsIPC, ref nSDKErrorCount);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }

        /// <summary>
        /// Refreshes abilities, info and time. On the first call, and also while cloud access is
        /// allowed and the device is waiting to upgrade, it queries all three at once. That branch
        /// ignores the interval, so the full query repeats on every cloud pass until the upgrade
        /// state changes. Otherwise it runs one step every 3 minutes in rotation. Whenever a query
        /// ran, the finally block passes the result to AnalysisDevQueryResult.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
        private int IntervalRefreshDevInfosEx(bool bHasCloudDeviceInfoAbility)
        {
            bool bIsExecuteQueryDevTask = false;
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            PrivilegeIndexValue nLoginedPrivilege = 0;
            try
            {
                DevFlagsFromVMS objDevFlags = null;
                _objDevParams.GetDevFlagsFromVMS(ref objDevFlags);
                if (objDevFlags == null)
                {
                    return nResult;
                }
                nLoginedPrivilege = objDevFlags._nLoginedPrivilege;
                // The flag is set before the queries run, so a failed first query is not repeated
                // as a full query. Later passes fall back to the 3-minute rotation.
                if (!_bHasDoneQueryAllInfosAtTheBegining ||
                    (bHasCloudDeviceInfoAbility && (objDevFlags != null && objDevFlags._nDevUpgradeStatus == DevUpgradeStatus.DevWaitToUpgrade)))
                {
                    bIsExecuteQueryDevTask = true;
                    _bHasDoneQueryAllInfosAtTheBegining = true;
                    int nQueryResult = DeviceInfoManager.GetDeviceAbilities(_objDevParams?._sDevUniqueKey);
                    // Each failure overwrites nResult, so the last failing query wins. For
                    // example, if the ability query fails with A and the time query fails with B,
                    // B is returned.
                    if (nQueryResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        nResult = nQueryResult;
                    }
                    GetDeviceInfo(ref nQueryResult);
                    if (nQueryResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        nResult = nQueryResult;
                    }
                    GetDeviceTime(ref nQueryResult);
                    if (nQueryResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        nResult = nQueryResult;
                    }
                    _objRefreshDevInfosInterval = DateTime.Now.AddMinutes(3);
                    return nResult;
                }
                else if (DateTime.Now.CompareTo(_objRefreshDevInfosInterval) < 0)
                {
                    return nResult;
                }
                bIsExecuteQueryDevTask = true;
                _objRefreshDevInfosInterval = DateTime.Now.AddMinutes(3);
                // Advances the rotation before the switch. A step that reaches End or beyond wraps
                // back to DevAbility, so the cycle restarts.
                ++_nRefreshDeviceInfoStep;
                if (_nRefreshDeviceInfoStep >= RefreshDeviceInfoStep.End)
                {
                    _nRefreshDeviceInfoStep = RefreshDeviceInfoStep.DevAbility;
                }
                switch (_nRefreshDeviceInfoStep)
                {
                    case RefreshDeviceInfoStep.DevAbility:
                        // Non-IPC devices skip the ability query on their DevAbility turn, and
                        // that turn reports success.
                        if (_nVMSDevType == VMSDevType.VMS_DEV_IPC)
                        {
                            nResult = DeviceInfoManager.GetDeviceAbilities(_objDevParams?._sDevUniqueKey);
                        }
                        break;
                    case RefreshDeviceInfoStep.DevInfo:
                        GetDeviceInfo(ref nResult);
                        break;
                    case RefreshDeviceInfoStep.DevTime:
                    default:
                        GetDeviceTime(ref nResult);
                        break;
                }
                return nResult;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
                return nResult;
            }
            finally
            {
                try
                {
                    if (bIsExecuteQueryDevTask)
                    {
                        bool bIsCallFromQueryDevInfo = true;
                        AnalysisDevQueryResult(bIsCallFromQueryDevInfo, nLoginedPrivilege, nResult);
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Only NVR_SUPERVISION devices refresh their channel infos and rebuild the channel UI. Any
        /// other type returns immediately.
        /// </summary>
        private void IntervalRefreshNVRChanList()
        {
            try
            {
                if (_nSDKDefinedDevType != SDKDefinedDevType.NVR_SUPERVISION)
                {
                    return;
                }
                IntervalRefreshNVRChanInfos();
                OverdueGenerateNVRChanUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Throttles flag refreshes to one every 30 seconds. The timestamp moves forward before the
        /// data checks, so missing base infos or flags also wait a full 30 seconds.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
        private int IntervalRefreshDevFlags(ref bool bHasSDCard)
        {
            int nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            try
            {

                if (DateTime.Now.CompareTo(_objRefreshDevFlagsInterval) < 0)
                {
                    return nResult;
                }
                _objRefreshDevFlagsInterval = DateTime.Now.AddSeconds(30);
                DevBaseInfos objDevBaseInfos = null;
                if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null)
                {
                    return nResult;
                }
                DevFlagsFromVMS objDevFlags = null;
                _objDevParams.GetDevFlagsFromVMS(ref objDevFlags);

                if (objDevFlags == null)
                {
                    return nResult;
                }
                int nUpdateNetInfosResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                // Alternates the two refresh tasks on each due pass. Device status and network
                // infos are therefore each refreshed once per 60 seconds.
                _bSwitcherToRefreshDevFlags = !_bSwitcherToRefreshDevFlags;
                if (_bSwitcherToRefreshDevFlags)
                {
                    GetDeviceStatus(ref bHasSDCard, ref objDevBaseInfos, ref nResult);
                }
                else
                {
                    nUpdateNetInfosResult = DeviceInfoManager.UpdateDevNetInfos(ref objDevBaseInfos,false);
                    if (nUpdateNetInfosResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                    {
                        nResult = nUpdateNetInfosResult;
                    }
                }
                bool bIsCallFromQueryDevInfo = false;
                PrivilegeIndexValue nLoginedPrivilege = objDevFlags._nLoginedPrivilege;
                AnalysisDevQueryResult(bIsCallFromQueryDevInfo, nLoginedPrivilege, nResult);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nResult;
        }

        /// <summary>
        /// Chains the cloud worker's refreshes: login check, then flags, then infos, then the NVR
        /// channel list. Any non-success result stops the chain for this pass, and the next
        /// 5-second pass starts over from the top.
        /// </summary>
        private void IntervalRefreshDevFlagsNInfos(bool bHasCloudDeviceInfoAbility, ref bool bHasSDCard)
        {
            try
            {
                if (!DeviceInfoManager.CheckIsLoginedByIntervalRefresh(_objDevParams?._sDevUniqueKey, ref _objCheckDevLoginInterval,
                    ref _objDevParams._objDeviceInfo, LoginMode.Final, false))
                {
                    DevFlagsFromVMS objDevFlags = null;
                    _objDevParams?.GetDevFlagsFromVMS(ref objDevFlags);
                    // A user-account login error sets the password-change flag. That flag pauses
                    // both workers until it is cleared.
                    if (objDevFlags?._nLoginResult == (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR)
                    {
                        _objDevConnectStatus._bIsNeedChangePwd = true;
                    }
                    return;
                }
                if (IntervalRefreshDevFlags(ref bHasSDCard) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return;
                }

                if (IntervalRefreshDevInfosEx(bHasCloudDeviceInfoAbility) != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    return;
                }
                IntervalRefreshNVRChanList();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Polls one batch of device events through the SDK and sets nResult for the sleep logic.
        /// An API error schedules the DLL handler on the UI dispatcher at background priority and
        /// then continues. The two identity errors flag a password change. Missing device info
        /// forces nResult to 2, and a success decodes and analyses the events. After that it
        /// decides between dormancy and counting errors toward a reconnect.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
        private void IntervalGetDevEvent(bool bIsIPC, ref int nResult, ref uint nSDKErrorCount)
        {
            try
            {
                bool bSubscribeStatus = false;
                int nEvents = 0;
                byte[] bytEventInfo = null;
                nResult = DeviceCmdManager.GetEvent2(_objDevParams?._sDevUniqueKey, ref _objDevParams, ref nEvents, ref bytEventInfo, ref bSubscribeStatus);
                if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_API_ERR)
                {
                    string sDLL = "'AlvoViaSdkDll.dll'";
                    UIForDispatchItem.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            ExceptionHelper.DLLExceptionHandler(ref sDLL);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }), DispatcherPriority.Background);
                }
                else  if (nResult == (int)ALVOVIA_RESULT.IRET_PPPP_INVALID_ID || nResult == (int)ALVOVIA_RESULT.GetBindedList_post_post_fail)
                {
                    _objDevConnectStatus._bIsNeedChangePwd = true;
                    return;
                }
                else if (!DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo, false))
                {
                    nResult = 2;
                    return;
                }
                else if (nResult == (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                {
                    if (bytEventInfo != null && bytEventInfo.Length > 0)
                    {
                        // The buffer is decoded with the system default encoding and cut at the
                        // first NUL, which drops any padding after the text.
                        string sRetVal = Encoding.Default.GetString(bytEventInfo).Split('\0')[0];
                        AnalysisDeviceEvent(nEvents, ref sRetVal);
                    }
                    nSDKErrorCount = 0;
                }

                DevFlagsFromVMS objDevFlags = null;
                if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlags) == null)
                {
                    return;
                }
                // A low-power device that must sleep shows the Sleeping UI and sets the shared
                // quit flag. That ends both the event worker and the cloud worker.
                if (_nDevKitType == DevKitType.LowPower && objDevFlags.IsNeedToExcuteDormant())
                {
                    if (_objDevWndUIModule != null)
                    {
                        _objDevWndUIModule._ConnectUIStatus = ConnectUIStatus.Sleeping;
                      
                    }
                    _objDevInfoWndDatas._bIsNeedWorkerThreadQuit = true;
                    return;
                }
                else if (nResult != (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS && nResult != (int)ALVOVIA_RESULT.IVY_RESULT_TIMEOUT && !objDevFlags.IsUpgrading())
                {
                    if (++nSDKErrorCount > 300)
                    {
                        SetDevNeedReconnectNPlayFlag();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets bHasCloudDeviceInfoAbility, which starts out false, and updates which device
        /// actions the UI offers. Cloud device-info access is checked only for devices whose cloud
        /// flags are available and that are not shared. It returns with everything unchanged when
        /// the UI module or connect status is missing.
        /// </summary>
        private void RefreshVMSAccessPrivilege(out bool bHasCloudDeviceInfoAbility)
        {
            bHasCloudDeviceInfoAbility = false;
            try
            {
                if (_objDevWndUIModule == null || _objDevConnectStatus == null)
                {
                    return;
                }
                DevFlagsFromCloud objDevFlags = null;
                if (_objDevParams?.GetDevFlagsFromCloud(ref objDevFlags) != null && !objDevFlags._bIsSharedDev)
                {
                    bHasCloudDeviceInfoAbility = CloudBusinessModule.IsCanAccess(CloudUsageType.DeviceInfo);
                }
                // Reads the logged-in VMS privilege and records on the connect status whether that
                // privilege differs. The switch below relies on the privilege read here.
                UserAccessUniqueModule.GetAlreadyLoginedPrivilege(ref _objVMSAccessPrivilege, out _objDevConnectStatus._bIsDifferentVMSPrivilege);
                // Admin may reconnect, move and delete; Operator may reconnect and move; any
                // other level gets none of these.
                switch (_objVMSAccessPrivilege)
                {
                    case VMSLoginPrivilege.Privilege_Admin:
                        _objDevWndUIModule._IsShowReconnUI = true;
                        _objDevWndUIModule._IsShowMoveToUI = true;
                        _objDevWndUIModule._IsShowDeleteUI = true;
                        break;
                    case VMSLoginPrivilege.Privilege_Operator:
                        _objDevWndUIModule._IsShowReconnUI = true;
                        _objDevWndUIModule._IsShowMoveToUI = true;
                        _objDevWndUIModule._IsShowDeleteUI = false;
                        break;
                    default:
                        _objDevWndUIModule._IsShowReconnUI = false;
                        _objDevWndUIModule._IsShowMoveToUI = false;
                        _objDevWndUIModule._IsShowDeleteUI = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// CheckDevConnectStatus updates _nLatestDevConnectStatus, which both the status UI and the
        /// sleep logic read. When a reconnect is requested, the device is logged out and the new-UI
        /// flag is cleared so the device UI is rebuilt. The request flag is cleared before the
        /// wakeup, so one request produces one reconnect, and the device is woken with the live
        /// flag false.
        /// </summary>
        private void HandleDevConnectLogic(bool bIsIPC, ref uint nSDKErrorCount)
        {
            try
            {
                CheckDevConnectStatus(ref nSDKErrorCount, ref _nLatestDevConnectStatus);
                RefreshDevStatusUI(_nLatestDevConnectStatus);
                if (_objDevConnectStatus._bIsNeedReconnect)
                {
                    DeviceInfoManager.LogoutDevice(LoginMode.Final, _objDevParams?._sDevUniqueKey, true);
                    _objDevInfoWndDatas._bHasGetNewDevUI = false;
                    _objDevConnectStatus._bIsNeedReconnect = false;
                    bool bIsForLive = false;
                    WakeupLowPowerDevice(bIsForLive);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs cloud tasks only with cloud device-info access and for a device that passes the
        /// status and privilege checks. All four data objects must be available, and shared devices
        /// are skipped. The cloud service activation runs before the upgrade-version query.
        /// </summary>
        private void HandleDeviceCloudBusiness(bool bHasCloudDeviceInfoAbility)
        {
            try
            {
                bool bIsNeedCheckDevStatus = true;
                bool bIsNeedCheckVMSPrivilege = true;
                if (!bHasCloudDeviceInfoAbility || _objDevParams == null ||
                    !_objDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(bIsNeedCheckDevStatus, bIsNeedCheckVMSPrivilege, false))
                {
                    return;
                }
                DevBaseInfos objDevBaseInfos = null;
                DevFlagsFromVMS objDevFlags = null;
                DevInfoInDb objDevInfoInDb = null;
                DevFlagsFromCloud objDevFlagsFromCloud = null;
                if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null ||
                    _objDevParams?.GetDevInfoInDb(ref objDevInfoInDb) == null ||
                    _objDevParams?.GetDevFlagsFromVMS(ref objDevFlags) == null ||
                    _objDevParams?.GetDevFlagsFromCloud(ref objDevFlagsFromCloud) == null)
                {
                    return;
                }
                if (objDevFlagsFromCloud._bIsSharedDev)
                {
                    return;
                }
                DoInternalActiveCloudServiceTask(ref objDevBaseInfos);
                DoInteralCloudQueryUpgradeVersionTask(in objDevFlags, in objDevInfoInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
    }
}

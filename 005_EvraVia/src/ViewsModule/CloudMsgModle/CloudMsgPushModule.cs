/*
 * Starts the RennoRexHandler message-push client in the background once the user has push access
 * and a logged-in account, and stops it when the account is switched. A lazily created singleton
 * holds one CloudMsgPushModule. The static entry points fetch that module through GetWorkingModule
 * and forward to its instance methods. Start and stop share _objWorkMutexHelper and the
 * _bHasStartedSrv and _nPushWorkerState fields. Pushed messages arrive through CallbackDelegate
 * and go to the cloud message view.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;

using CynoNia.Model.Wins;
using CynoNia.Defines;
using CynoNia.SDK;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;

using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.Views.CloudMsg;
using EvraVia.ViewsModule.WebModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using EvraVia.Model.WebJobs;

namespace EvraVia.ViewsModule.CloudMsgModle
{
    public sealed class CloudMsgPushModuleSingleton
    {
        /// <summary>
        /// Returns null instead of throwing when the singleton cannot be created; the exception
        /// goes to ExceptionHelper.
        /// </summary>
        public static CloudMsgPushModuleSingleton Instance
        {
            get
            {
                try
                {
                    return lazyCloudMsgPushModuleSingleton == null || lazyCloudMsgPushModuleSingleton.Value == null ?
                        null : lazyCloudMsgPushModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }

                return null;
            }
        }

        /// <summary>
        /// Passing true makes the Lazy thread-safe, so only one instance is built even when several
        /// threads read Instance at the same moment.
        /// </summary>
        private static readonly Lazy<CloudMsgPushModuleSingleton> lazyCloudMsgPushModuleSingleton = new Lazy<CloudMsgPushModuleSingleton>(() =>
        {
            return new CloudMsgPushModuleSingleton();
        }, true);

        /// <summary>
        /// Public and writable, so GetWorkingModule checks it for null before use.
        /// </summary>
        public CloudMsgPushModule _objCloudMsgPushModule = new CloudMsgPushModule();
        private CloudMsgPushModuleSingleton()
        {
        }
    }

    public class CloudMsgPushModule
    {
        /// <summary>
        /// Returns null when the singleton or its module is null or reading them throws; each
        /// static entry point returns early in that case.
        /// </summary>
        private static CloudMsgPushModule GetWorkingModule()
        {
            CloudMsgPushModule objCloudMsgPushModule = null;
            try
            {
                if (CloudMsgPushModuleSingleton.Instance == null || CloudMsgPushModuleSingleton.Instance._objCloudMsgPushModule == null)
                {
                    return null;
                }

                objCloudMsgPushModule = CloudMsgPushModuleSingleton.Instance._objCloudMsgPushModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return objCloudMsgPushModule;
        }

        /// <summary>
        /// Only forces the singleton and its module to be created; nothing is started here.
        /// </summary>
        public static void Init()
        {
            try
            {
                GetWorkingModule();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public CloudMsgPushModule()
        {

        }
        /// <summary>
        /// The work mutex serializes starting and stopping the push client. The init mutex guards
        /// only the worker setup in InitServer.
        /// </summary>
        private System.Threading.Mutex _objWorkMutexHelper = new System.Threading.Mutex();
        private System.Threading.Mutex _objInitMutexHelper = new System.Threading.Mutex();

        /// <summary>
        /// Set to true by a successful InitPushServerSync and cleared by HandleStopSrv;
        /// _nPushWorkerState holds the last state read or set.
        /// </summary>
        private bool _bHasStartedSrv = false;
        private MSG_PUSH_STATE _nPushWorkerState;

        /// <summary>
        /// EnsurePushServerWorker reads CancellationPending on this field, so it must be assigned
        /// by the time the worker body runs.
        /// </summary>
        private BackgroundWorker _objDevEventWorker = null;
        public static void InitPushServer()
        {
            try
            {
                CloudMsgPushModule objCloudMsgPushModule = null;
                if ((objCloudMsgPushModule = GetWorkingModule()) == null)
                {
                    return;
                }

                objCloudMsgPushModule.InitServer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitServer()
        {
            try
            {
                if (_objInitMutexHelper != null)
                {
                    _objInitMutexHelper.WaitOne();
                }
                // The worker is passed by ref so the helper can store it in _objDevEventWorker.
                WorkerBaseDispatcher.InitBackgroundWorker(new DoWorkEventHandler(EnsurePushServerWorker), null, null, ref _objDevEventWorker);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Releasing in finally frees the mutex even after a failure; an error from the
                // release itself is logged, not rethrown.
                try
                {
                    if (_objInitMutexHelper != null)
                    {
                        _objInitMutexHelper.ReleaseMutex();
                    }
                }
                catch (Exception releaseEx)
                {
                    ExceptionHelper.ExceptionParser(false, ref releaseEx, true);
                }
            }
        }

        /// <summary>
        /// Runs until start succeeds, cancellation is requested or the main module can no longer
        /// proceed. After the break the worker ends, so the client is not watched after a start.
        /// </summary>
        private void EnsurePushServerWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                MainWindowModule objMainWindowModule = null;
                while (!_objDevEventWorker.CancellationPending && MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    try
                    {
                        // Example: when not yet started, the state is not queried and
                        // InitPushServerSync runs. When already started and the query gives START
                        // or STARTING, init is skipped and the loop breaks. If it gives STOP, the
                        // client is initialised again.
                        if (_bHasStartedSrv == true)
                        {
                            _nPushWorkerState = QueryPushState();
                        }
                        if (!((_nPushWorkerState == MSG_PUSH_STATE.STATE_START || _nPushWorkerState == MSG_PUSH_STATE.STATE_STARTING) && _bHasStartedSrv == true))
                        {
                            _bHasStartedSrv = InitPushServerSync();
                        }

                        if (_bHasStartedSrv == true)
                        {
                            break;
                        }

                        // Waits 5 seconds between failed attempts.
                        Thread.Sleep(5000);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 停止云推送线程，并设置退出云推送登陆信息
        /// </summary>
        public static void StopSrvAtSwitchAccount()
        {
            try
            {
                // Done before the module lookup, so the login info is reset even when no module
                // exists.
                CloudHostUrlHelper.ResetCloudUserInfoAtLogout();

                CloudMsgPushModule objCloudMsgPushModule = null;
                if ((objCloudMsgPushModule = GetWorkingModule()) == null)
                {
                    return;
                }

                objCloudMsgPushModule.HandleStopSrv();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理停止推送后台服务
        /// </summary>
        public void HandleStopSrv()
        {
            try
            {
                using (MutexHelper objMutexHelper = new MutexHelper(ref _objWorkMutexHelper))
                {
                    // If the work mutex is not acquired within 15 seconds, the stop is skipped
                    // without notice.
                    if (objMutexHelper.WaitOne(15000) == false)
                    {
                        return;
                    }

                    // Stops only when the flag or a fresh state says the client is running.
                    // QueryPushState reports START when push access is denied, so the stop call is
                    // still made in that case.
                    _nPushWorkerState = QueryPushState();
                    if (_bHasStartedSrv == false && !(_nPushWorkerState == MSG_PUSH_STATE.STATE_START || _nPushWorkerState == MSG_PUSH_STATE.STATE_STARTING))
                    {
                        return;
                    }

                    RennoRexHandler.MSGPUSH_Stop();
                    _bHasStartedSrv = false;
                    _nPushWorkerState = MSG_PUSH_STATE.STATE_STOP;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private MSG_PUSH_STATE QueryPushState()
        {
            // STOP is the default and is also returned when the state call throws.
            MSG_PUSH_STATE objPSState = MSG_PUSH_STATE.STATE_STOP;
            try
            {
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushMessage))
                {
                    // Reported as START without access, which makes a started loop in
                    // EnsurePushServerWorker skip re-initialising.
                    return MSG_PUSH_STATE.STATE_START;
                }

                objPSState = (MSG_PUSH_STATE)RennoRexHandler.MSGPUSH_GetCurrentState();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return objPSState;
        }

        /// <summary>
        /// Returns true once MSGPUSH_Start has been called, without checking whether the client
        /// then reports it started. Returns false on a mutex timeout, no push access, no logged-in
        /// account, a token still missing after fetching server info, or no working module.
        /// </summary>
        private bool InitPushServerSync()
        {
            bool bResult = false;
            try
            {
                using (MutexHelper objMutexHelper = new MutexHelper(ref _objWorkMutexHelper))
                {
                    if (objMutexHelper.WaitOne(15000) == false)
                    {
                        return bResult;
                    }

                    if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushMessage))
                    {
                        return bResult;
                    }

                    string strCurAppLoginAccount = string.Empty;
                    string strCurAppLoginOperateKey = string.Empty;
                    bool bHasAccountFromDb = false;
                    if (!UserAccessUniqueModule.GetAlreadyLoginedAccount(out strCurAppLoginAccount, out strCurAppLoginOperateKey, out bHasAccountFromDb))
                    {
                        return bResult;
                    }

                    int nErrorCode = 1;
                    string strPushServerHost = string.Empty;
                    string strPushToken = string.Empty;

                    // When a push token is still needed, push server info is fetched and the check
                    // runs again. The token used below comes from whichever check ran last.
                    if (CloudHostUrlHelper.IsNeedGetPushServerInfo(out strPushToken))
                    {
                        CloudCommBusiness.GetPushSrvInfo(out nErrorCode, out strPushServerHost);
                        if (CloudHostUrlHelper.IsNeedGetPushServerInfo(out strPushToken))
                        {
                            return bResult;
                        }
                    }

                    CloudMsgPushModule objCloudMsgPushModule = null;
                    if ((objCloudMsgPushModule = GetWorkingModule()) == null)
                    {
                        return bResult;
                    }

                    // The callback is kept in a static field, so it stays referenced for as long
                    // as the client may call it.
                    RennoRexHandler.ptrCloudPushMsgCallbackFun = new RennoRexHandler.CallbackDelegateB(objCloudMsgPushModule.CallbackDelegate);
                    string strCurAppLogFile = AppDomain.CurrentDomain.BaseDirectory + "Log\\MSGPUSH_Log.log";
                    byte[] btCurAppLogFile = Encoding.Default.GetBytes(strCurAppLogFile);
                    // Logging to Log\MSGPUSH_Log.log under the app folder is switched on only when
                    // the test URL flag is set.
                    if (GlobalDefines._bIsTestUrl == true)
                    {
                        RennoRexHandler.MSGPUSH_SetLog(btCurAppLogFile, 3);
                    }

                    RennoRexHandler.MSGPUSH_Init(RennoRexHandler.ptrCloudPushMsgCallbackFun);

                    string strServerAddr = CloudHostUrlHelper.GetCloudBaseUrlHost(true);
                    string[] arServerAddr = strServerAddr.Split('/');
                    strServerAddr = arServerAddr[arServerAddr.Length - 1];
                    byte[] btServerAddr = Encoding.Default.GetBytes(strServerAddr);

                    // The machine UUID is sent as the bytes of its Base64 text, not as its raw
                    // bytes.
                    string strPCUUIDInfo = WindowInfos.GetWinPCUuid();
                    byte[] btPCUUIDInfo = Encoding.Default.GetBytes(strPCUUIDInfo);
                    strPCUUIDInfo = StringHelper.ToBase64String(btPCUUIDInfo);
                    btPCUUIDInfo = Encoding.Default.GetBytes(strPCUUIDInfo);
                    byte[] btPushToken = Encoding.Default.GetBytes(strPushToken);
                    RennoRexHandler.MSGPUSH_Start(btServerAddr, CloudHostUrlHelper._nCloudUrlPort, btPCUUIDInfo, btPushToken);

                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }

        private int CallbackDelegate(IntPtr ptrBuffer)
        {
            try
            {
                // The buffer is read as UTF-8. Empty messages, or messages that arrive after push
                // access is lost, are dropped.
                string strPushMsgContent = StringHelper.IntPtrToStringUTF8(ptrBuffer);
                if (StringHelper.IsEmpty(ref strPushMsgContent))
                {
                    return 0;
                }
                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushMessage))
                {
                    return 0;
                }

                IVYCloudMsgView.PushCloudMsg(strPushMsgContent);
            }
            catch (Exception)
            {

            }

            // Always returns 0, and any exception is swallowed so none goes back into the push
            // client's call.
            return 0;
        }
    }
}

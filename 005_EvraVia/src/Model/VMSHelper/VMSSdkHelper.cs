/*
 * Connects the CyvaRia and CynoNia libraries to this application's views, database and cloud
 * modules. InitSDKDelegateFunctions stores a delegate to each static handler below in a static
 * callback field of those libraries, and that is the only place those fields are filled, so it has
 * to run before the libraries invoke any of them. Each handler forwards its call to a view,
 * window, database or cloud helper of this program, wrapped in a try/catch that hands any
 * exception to ExceptionHelper.ExceptionParser with false. Device deletion is split into three
 * step handlers. Several handlers read or write flags on the MainWindowModule instance that the UI
 * shares.
 */
using System;
using System.Threading;

namespace EvraVia.Model.VMSHelper
{
    /// <summary>
    /// Holds only static members and keeps no state of its own; everything the handlers change
    /// lives in the modules they call.
    /// </summary>
    internal class VMSSdkHelper
    {
        /// <summary>
        /// 设置CyvaRia用到的回调函数 
        /// </summary>
        public static void InitSDKDelegateFunctions()
        {
            // One try covers every assignment, so if one of them throws, the fields after it keep
            // whatever they held before and the exception goes to ExceptionParser.
            try
            {
                #region 设置CynoNia.MergeClientLib使用到的函数
                #region 定义与设备相关信息的回调函数
                // Device-list callbacks: the duplicate UID/MAC check, the empty-list UI flag, the
                // device edit and the three deletion steps, each bound to the handler of the
                // matching name.
                CyvaRia.SDKHelper.DeviceInfosModule.HandleCheckSameUidOrMacFun = new CyvaRia.SDKHelper.DeviceInfosModule.CheckSameUidOrMac(HandleCheckSameUidOrMac);
                CyvaRia.SDKHelper.DeviceInfosModule.HandleSetHasNoDeviceToShowUIFun = new CyvaRia.SDKHelper.DeviceInfosModule.SetHasNoDeviceToShowUI(HandleSetHasNoDeviceToShowUI);
                CyvaRia.SDKHelper.DeviceInfosModule.HandleModifyDeviceInfoFun = new CyvaRia.SDKHelper.DeviceInfosModule.HandleModifyDeviceInfo(HandleModifyDeviceInfo);
                CyvaRia.SDKHelper.DeviceInfosModule.HandleStepOneDeleteDeviceFun = new CyvaRia.SDKHelper.DeviceInfosModule.HandleStepOneDeleteDevice(HandleStepOneDeleteDevice);
                CyvaRia.SDKHelper.DeviceInfosModule.HandleStepTwoDeleteDeviceFun = new CyvaRia.SDKHelper.DeviceInfosModule.HandleStepTwoDeleteDevice(HandleStepTwoDeleteDevice);
                CyvaRia.SDKHelper.DeviceInfosModule.HandleStepThreeDeleteDeviceFun = new CyvaRia.SDKHelper.DeviceInfosModule.HandleStepThreeDeleteDevice(HandleStepThreeDeleteDevice);

                // DeviceInfoManager callbacks: the logout follow-up, the cloud UID refresh, the
                // gate checked before login, the database write, direct play and the cloud-mode
                // query.
                CyvaRia.SDKHelper.DeviceInfoManager.HandleLogoutExtendLogicFun = new CyvaRia.SDKHelper.DeviceInfoManager.HandleLogoutExtendLogic(HandleLogoutExtendLogic);
                CyvaRia.SDKHelper.DeviceInfoManager.HandleCheckNewUIDFromCloudFun = new CyvaRia.SDKHelper.DeviceInfoManager.HandleCheckNewUIDFromCloud(HandleCheckNewUIDFromCloud);
                CyvaRia.SDKHelper.DeviceInfoManager.HandleSpecialDeviceTaskBeforeLoginFun = new CyvaRia.SDKHelper.DeviceInfoManager.HandleSpecialDeviceTaskBeforeLogin(HandleSpecialDeviceTaskBeforeLogin);
                CyvaRia.SDKHelper.DeviceInfoManager.HandleUpdateDevInfoToDbFun = new CyvaRia.SDKHelper.DeviceInfoManager.HandleUpdateDevInfoToDb(HandleUpdateDevInfoToDb); ;
                CyvaRia.SDKHelper.DeviceInfoManager.HandlePlayDirectlyFun = new CyvaRia.SDKHelper.DeviceInfoManager.HandlePlayDirectly(HandlePlayDirectly); ;
                CyvaRia.SDKHelper.DeviceInfoManager.IsUsingCloudModeFun = new CyvaRia.SDKHelper.DeviceInfoManager.IsUsingCloudMode(IsUsingCloudMode); ;

                CyvaRia.SDKHelper.DeviceCmdManager.HandleAttachNewDebugInfoFun = new CyvaRia.SDKHelper.DeviceCmdManager.AttachNewDebugInfo(HandleAttachNewDebugInfo);

                // The playback callbacks: the has-stream flag and the dormant-timer hook, which is
                // stored in a field spelled HandleSetDevResetDormainTimerFun and points at
                // HandleSetDevResetDormantTimer.
                CyvaRia.SDKHelper.DevicePlaybackManager.HandleSetPlaybackHasStreamFun = new CyvaRia.SDKHelper.DevicePlaybackManager.SetPlaybackHasStream(HandleSetPlaybackHasStream);
                CyvaRia.SDKHelper.DevicePlaybackManager.HandleSetDevResetDormainTimerFun = new CyvaRia.SDKHelper.DevicePlaybackManager.SetDevResetDormantTimer(HandleSetDevResetDormantTimer);

                // Lets the CynoNia exception layer open its confirmation and missing-DLL dialogs
                // through this program's DialogHelperEx, and fetch the VC++ 10 install command
                // from DLLHelper.
                CynoNia.Model.Wins.ExceptionHelper.HandlePopupConfirmWndFun = new CynoNia.Model.Wins.ExceptionHelper.PopupConfirmWnd(HandlePopupConfirmWnd);
                CynoNia.Model.Wins.ExceptionHelper.HandlePopupInstallDllWndFun = new CynoNia.Model.Wins.ExceptionHelper.PopupInstallDllWnd(HandlePopupInstallDllWnd);
                CynoNia.Model.Wins.ExceptionHelper.HandleGetVCPlusPlus10EnvInstallCmdFun = new CynoNia.Model.Wins.ExceptionHelper.GetVCPlusPlus10EnvInstallCmd(HandleGetVCPlusPlus10EnvInstallCmd);

                // Recording callbacks: the disk-full flag for the UI, and building a record file
                // name through VMSFileHelper.
                CyvaRia.SDKHelper.DeviceRecordManager.HandleSetRecordDiskNoFreeSpaceFun = new CyvaRia.SDKHelper.DeviceRecordManager.SetRecordDiskNoFreeSpace(HandleSetRecordDiskNoFreeSpace);
                CyvaRia.SDKHelper.DeviceRecordManager.HandleGetRecordFileFullNameFun = new CyvaRia.SDKHelper.DeviceRecordManager.GetRecordFileFullName(HandleGetRecordFileFullName);

                // The device-setup system page reports to the live player list and to the SDK
                // debug log window through these two callbacks.
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleRefreshLivePlayerUIFun = new CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleRefreshLivePlayerUI(HandleRefreshLivePlayerUI);
                CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleAppendTestDebugLogFun = new CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetSystemBusiness.HandleAppendTestDebugLog(HandleAppendTestDebugLog);

                // Messages pushed by a child process are turned into a cloud web step for
                // VMSCloudHelper.
                CyvaRia.ChildProc.ProcMsgPushedManager.HandleAnalysisChildPushedMsgFun = new CyvaRia.ChildProc.ProcMsgPushedManager.HandleAnalysisChildPushedMsg(HandleAnalysisChildPushedMsg);

                // The HTTP/WebSocket helper gets the SSL material from VMSConfigDefines and
                // reports back whether SSL is available.
                CynoNia.Model.Http.HttpWebSockHelper.HandleSetSSLEncryptInfosFun = new CynoNia.Model.Http.HttpWebSockHelper.HandleSetSSLEncryptInfos(HandleSetSSLEncryptInfos);
                CynoNia.Model.Http.HttpWebSockHelper.HandleGetSSLEncryptInfosFun = new CynoNia.Model.Http.HttpWebSockHelper.HandleGetSSLEncryptInfos(HandleGetSSLEncryptInfos);
                #endregion
                #region 定义播放器相关的回调函数
                // Player callbacks from LivePlayerModule: icon refresh, stopping a recording when
                // there is no video, the talk-busy notice, the no-stream check, the decoded-stream
                // flag and the cruise check.
                CyvaRia.StreamPlayer.LivePlayerModule.HandleRefreshPlayerUIIconFun = new CyvaRia.StreamPlayer.LivePlayerModule.RefreshPlayerUIIcon(HandleRefreshPlayerUIIcon);
                CyvaRia.StreamPlayer.LivePlayerModule.HandleStopRecordAtNoVideoFun = new CyvaRia.StreamPlayer.LivePlayerModule.StopRecordAtNoVideo(HandleStopRecordAtNoVideo);
                CyvaRia.StreamPlayer.LivePlayerModule.HandlePushNotifyTalkBusyMessageFun = new CyvaRia.StreamPlayer.LivePlayerModule.PushNotifyTalkBusyMessage(HandlePushNotifyTalkBusyMessage);
                CyvaRia.StreamPlayer.LivePlayerModule.HandleCheckIfNoStreamModeFun = new CyvaRia.StreamPlayer.LivePlayerModule.CheckIfNoStreamModeFun(HandleCheckIfNoStreamMode);
                CyvaRia.StreamPlayer.LivePlayerModule.HandleSetStreamHasDecodedFun = new CyvaRia.StreamPlayer.LivePlayerModule.SetDecodedStream(HandleSetStreamHasDecoded);
                CyvaRia.StreamPlayer.LivePlayerModule.HandleCheckIfLiveCruiseAvailableFun = new CyvaRia.StreamPlayer.LivePlayerModule.CheckIfLiveCruiseAvailable(HandleCheckIfLiveCruiseAvailable);

                // C# chooses between the two HandleRefreshPlayerUIIcon overloads by the parameter
                // list of each delegate type; both overloads end in the same
                // LiveWndManager.RefreshPlayerUIIcon call.
                CyvaRia.StreamPlayer.LivePlayerManager.HandleRefreshPlayerUIIconFun = new CyvaRia.StreamPlayer.LivePlayerManager.RefreshPlayerUIIcon(HandleRefreshPlayerUIIcon);
                CyvaRia.StreamPlayer.RecorderModule.HandleRefreshPlayerUIIconFun = new CyvaRia.StreamPlayer.RecorderModule.RefreshPlayerUIIcon(HandleRefreshPlayerUIIcon);
                // After FFmpegConverters takes a snapshot, the result reaches the user either as a
                // pop-up message or as a snapshot notice on the player.
                CyvaRia.StreamPlayer.Video.FFmpegConverters.HandleNotifySnapShotFun = new CyvaRia.StreamPlayer.Video.FFmpegConverters.NotifySnapShot(HandleNotifySnapShot);

                // Live control panel callbacks: the AI detect mode, which panels show for the
                // device's abilities, the focused device and channel, and the page index.
                CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.HandleSwitchAIDetectModeFun = new CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.SwitchAIDetectModeFun(HandleSwitchAIDetectMode);
                CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.HandleSwitchLiveCtrlUIFun = new CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.SwitchLiveCtrlUIFun(HandleSwitchLiveCtrlUI);
                CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.HandleSetFocusChanAbilityUIFun = new CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.SetFocusChanAbilityUIFun(HandleSetFocusChanAbilityUI);
                CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.HandleSwitchLiveCtrlShowPageIndexFun = new CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.SwitchLiveCtrlShowPageIndexFun(HandleSwitchLiveCtrlShowPageIndex);

                // RegexValidationMsgNotify's validation messages are shown through the
                // notification view.
                CynoNia.Model.Others.RegexValidationMsgNotify.TranslateMsgToNotifyFun = new CynoNia.Model.Others.TranslateMsgToNotify(HandleTranslateMsgToNotify);
                #endregion
                #endregion
            }
            catch (Exception objException)
            {
                // false is passed for every exception in this file, in the registration as well as
                // in each handler.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        #region 实现CyvaRia用到的回调函数
        /// <summary>
        /// Resets a device's dormant timer. It requires both the VMS flags and the database record
        /// of the device, starts this program's guardian task for the device, asks DeviceCmdManager
        /// to reset the timer, and then blocks for 5 seconds if CheckDevInfoIfCanProceed reports
        /// that the device cannot go on. Nothing ever changes nCheckCode, so the caller gets the
        /// same value whether the work ran, was skipped or threw.
        /// </summary>
        public static int HandleSetDevResetDormantTimer(ref CynoNia.SDK.DevBaseInfos objDevBaseInfos)
        {
            int nCheckCode = 0x0FF00002;

            try
            {
                // A null device returns at once, with no guardian task and no timer reset.
                if (null == objDevBaseInfos) return nCheckCode;

                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                // If either getter returns null, the method stops before any task starts, so a
                // device that lacks its flags or its database record never has its timer reset
                // here. The record's DevMapUniqueKey is used just below.
                if ((null == objDevBaseInfos.GetDevFlagsFromVMS(ref objDevFlagsFromVMS))
                    || (null == objDevBaseInfos.GetDevInfoInDb(ref objDevInfoInDb))
                    )
                {
                    return nCheckCode;
                }

                // The guardian task is started with the device's map key before the reset command
                // is sent.
                EvraVia.ViewsModule.DeviceUIModule.LiveDevListModule.StartDeviceDataAndUIGuardianTask(objDevInfoInDb.DevMapUniqueKey);

                CyvaRia.SDKHelper.DeviceCmdManager.SetDevResetDormantTimer(ref objDevBaseInfos);
                int nContinueSeconds = 0;
                // The device is checked again only after the reset command, and only a false
                // result leads to the pause below.
                bool bCheckOK = CynoNia.SDK.DevBaseInfos.CheckDevInfoIfCanProceed(in objDevBaseInfos, out nContinueSeconds);
                if (false == bCheckOK)
                {
                    // Thread.Sleep blocks whichever thread invoked this callback for the full 5000
                    // ms, so nothing else runs on that thread until the pause ends.
                    Thread.Sleep(5000); //继续执行回调函数可能会造成设备复位异常，这时催他复位之后先暂停一会线程
                }
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return nCheckCode;
        }

        /// <summary>
        /// 扩展方法：处理非正常设备信息
        /// </summary>
        /// <param name="objDeviceInfo"></param>
        private static bool HandleSpecialDeviceTaskBeforeLogin(ref CynoNia.SDK.DevBaseInfos objDeviceInfo)
        {
            // Returns the login gate, where false means do not log in. It starts as false, so a
            // null device, a missing database record, missing flags or an exception all block the
            // login.
            bool bCanDoLogin = false;
            try
            {
                if (null == objDeviceInfo) return bCanDoLogin;

                VMSDatabase.Model.Database.DevInfoInDb objDevInfoInDb = null;
                if (null == objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb)) return bCanDoLogin;

                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                if (null == objDeviceInfo.GetDevFlagsFromVMS(ref objDevFlagsFromVMS)) return bCanDoLogin;

                // Only devices of the LowPower kit type get the ping handling below; any other kit
                // type is cleared to log in at once.
                if (CynoNia.SDK.DevKitType.LowPower != objDevFlagsFromVMS._nDevKitType)
                {
                    bCanDoLogin = true;
                    return bCanDoLogin;
                }

                //防止VX设备一直在复位的情况，这里做一下处理
                if (objDevFlagsFromVMS._nDormantWaitPingNums <= 1)
                {
                    // _nDormantWaitPingNums lives on the device's flags object, so it counts
                    // across calls. At 0 it becomes 1 and the device is pinged; at 1 it becomes 2
                    // and the device is pinged; at 2 it goes back to 0 with no ping. A low-power
                    // device is therefore pinged on two calls out of every three.
                    ++objDevFlagsFromVMS._nDormantWaitPingNums;
                    //尝试ping通设备看下
                    CynoNia.Model.Wins.NetworkInterfaceHelper.IsPingIP(objDevInfoInDb.IP, 1000);
                }
                else
                {
                    objDevFlagsFromVMS._nDormantWaitPingNums = 0;
                }

                // Whether or not a ping was sent, and whatever it returned, a low-power device
                // whose records were read is cleared to log in.
                bCanDoLogin = true;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return bCanDoLogin;
        }

        /// <summary>
        /// 把消息转为通知显示
        /// </summary>
        /// <param name="nVMSTaskType"></param>
        /// <param name="sNotification"></param>
        private static void HandleTranslateMsgToNotify(CynoNia.Defines.VMSTaskType nVMSTaskType, string sNotification)
        {
            try
            {
                // Passes the task type and the text to the notification view unchanged.
                EvraVia.ViewsModule.NotificationViewModule.TranslateMsgToNotify(nVMSTaskType, sNotification);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 在显示页面时
        /// </summary>
        /// <param name="nPageShowIndex">页面序号</param>
        /// <param name="objAboutToShowFlags">对产品功能的判断</param>
        private static void HandleSwitchLiveCtrlShowPageIndex(int nPageShowIndex, ref CynoNia.Defines.LiveCtrlShowFlags objAboutToShowFlags)
        {
            try
            {
                // The view takes the parameters in the other order: the flags by ref first, then
                // the page index.
                EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveControlerView.HandleSwitchShowCtrlPanel(ref objAboutToShowFlags, nPageShowIndex);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 设置操作的设备信息 供在LiveCtrlViewModule中直接调用
        /// </summary>
        /// <param name="nDevOperateChan"></param>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="objNextForceRefreshTime"></param>
        private static void HandleSetFocusChanAbilityUI
                (int nDevOperateChan,
                string sDevUniqueKey,
                ref DateTime objNextForceRefreshTime,
                ref CynoNia.Defines.VMSLoginPrivilege nVMSLoginPrivilege
                )
        {
            try
            {
                ViewsModule.MainWindowModule objMainWindowModule;
                // If the main window module is not ready, the handler returns with
                // objNextForceRefreshTime and nVMSLoginPrivilege still as the caller passed them.
                if (!ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule)) return;

                // A refresh is skipped only when the device key and the channel both match the
                // current ones and the caller's deadline is still ahead. For example, a focus set
                // at 10:00:00 gives a deadline of 10:00:05; a repeat call for the same device and
                // channel at 10:00:03 returns here, and one at 10:00:06 refreshes.
                if ((ViewsModule.MainWindowModule._sDevUniqueKey == sDevUniqueKey) 
                    && (ViewsModule.MainWindowModule._DevOperatingChan == nDevOperateChan)
                    && (objNextForceRefreshTime.CompareTo(DateTime.Now) > 0)
                    )
                {
                    return; //重复刷新没有意义，还会造成逻辑不稳定性
                }

                // The operating device and channel are stored on MainWindowModule first, and these
                // are the values the duplicate check above compares against on the next call.
                ViewsModule.MainWindowModule.SetOperatingDevInfos(nDevOperateChan, sDevUniqueKey);
                // Because the deadline goes back through ref, the caller has to keep the variable
                // and pass it in again for the duplicate check to work.
                objNextForceRefreshTime = DateTime.Now.AddSeconds(5); //为了防止其他模块调用这个方法时，组件目前的状态导致显示不合理，等待下次的更新
                // Starts from the main window's privilege and lets GetAlreadyLoginedPrivilege
                // adjust it through ref; the adjusted value goes back to the caller.
                nVMSLoginPrivilege = objMainWindowModule._VMSLoginPrivilege;
                bool bIsNotOperateUser;
                ViewsModule.DataBaseModule.UserAccessUniqueModule.GetAlreadyLoginedPrivilege(ref nVMSLoginPrivilege, out bIsNotOperateUser);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 处理能力之后 切换相应的UI
        /// </summary>
        /// <param name="bIsPTZAvailable"></param>
        /// <param name="bIsPTZGuardAvailable"></param>
        /// <param name="bIsVisionAvailable"></param>
        /// <param name="bIsWLightAvailable"></param>
        /// <param name="bCanSetAudioVolume"></param>
        private static bool HandleSwitchLiveCtrlUI(bool bIsPTZAvailable, bool bIsPTZGuardAvailable, bool bIsVisionAvailable, bool bIsWLightAvailable, bool bCanSetAudioVolume)
        {
            try
            {
                // Each true flag switches its own control panel (cruise, guard, vision, white
                // light, audio). A false flag leaves that panel as it is, and no panel is switched
                // off here.
                if (bIsPTZAvailable) EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveControlerView.HandleSwitchCruise();

                if (bIsPTZGuardAvailable) EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveControlerView.HandleSwitchGuard();

                if (bIsVisionAvailable) EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveControlerView.HandleSwitchVision();

                if (bIsWLightAvailable) EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveControlerView.HandleSwitchWhiteLight();

                if (bCanSetAudioVolume) EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveControlerView.HandleSwitchAudio();

                // true means every requested switch ran without an exception; an exception in any
                // of them makes the method return false, and the switches after it do not run.
                return true;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return false;
        }

        /// <summary>
        /// 处理人脸识别的开关
        /// </summary>
        /// <param name="nAIDetectMode"></param>
        private static void HandleSwitchAIDetectMode(CynoNia.Defines.AIDetectMode nAIDetectMode)
        {
            try
            {
                // OFF turns face recognition off and stops the detect workers in both the live and
                // the playback lists. Any other mode starts both workers, and turns face
                // recognition on only for AI_ARC_FACE.
                switch (nAIDetectMode)
                {
                    case CynoNia.Defines.AIDetectMode.OFF:
                        {
                            //关掉人脸识别的处理
                            Model.AIDetect.AIFaceRecognizeHelper.SwitchOnOrOffAIFace(false);
                            //关掉AIDetect显示模型
                            EvraVia.Views.VideoListFormat.LiveVideoFreeGenList.StopDetectWorker();
                            EvraVia.Views.PlaybackVideoList.StopDetectWorker();
                            break;
                        }
                    // The default branch covers every value other than OFF, so a new AIDetectMode
                    // value would start the detect workers too.
                    default:
                        {
                            //开人脸识别的处理
                            if (nAIDetectMode == CynoNia.Defines.AIDetectMode.AI_ARC_FACE) Model.AIDetect.AIFaceRecognizeHelper.SwitchOnOrOffAIFace(true);
                            //开AIDetect显示模型
                            EvraVia.Views.VideoListFormat.LiveVideoFreeGenList.StartDetectWorker();
                            EvraVia.Views.PlaybackVideoList.StartDetectWorker();
                            break;
                        }
                }
                //禁用所有已经开启的人脸检测
                EvraVia.Views.VideoListFormat.LiveVideoFreeGenList.DisableAllDetectedUI();
                // This step runs after either branch, so a change of mode in either direction
                // disables the detection UI already shown in the live and the playback lists.
                EvraVia.Views.PlaybackVideoList.DisableAllDetectedUI();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 判断是否支持中途取消定时轮巡
        /// </summary>
        /// <returns></returns>
        private static bool HandleCheckIfLiveCruiseAvailable()
        {
            try
            {
                // If the view module throws, the caller gets false, which reads as cruise not
                // available.
                return CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule.GetIsLiveCruiseAvailable();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return false;
        }

        /// <summary>
        /// 设置已经解码过的视频流
        /// </summary>
        private static void HandleSetStreamHasDecoded()
        {
            try
            {
                ViewsModule.MainWindowModule objMainWindowModule;
                if (!ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule)) return;
                // This handler only ever sets the flag to true; nothing here sets it back.
                objMainWindowModule._HasDecodedStream = true;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return;
        }

        /// <summary>
        /// 在显示界面下是否没有视频数据
        /// </summary>
        /// <returns></returns>
        private static bool HandleCheckIfNoStreamMode(bool bIsCheckNoVideoUI, CynoNia.SDK.SDKDefinedDevType nDeviceType)
        {
            // Starts as false, which means there is stream data to show.
            bool bIsNoStreamMode = false;
            try
            {
                ViewsModule.MainWindowModule objMainWindowModule;
                if (!ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    // If the main window module is not ready, the handler reports no-stream mode.
                    bIsNoStreamMode = true;
                    return bIsNoStreamMode;
                }
                // Any toolbar other than the live bar counts as no-stream mode. A hidden main
                // window counts only when bIsCheckNoVideoUI is true: with the live bar shown and
                // the window hidden, the result is false for bIsCheckNoVideoUI false and true for
                // bIsCheckNoVideoUI true.
                if (objMainWindowModule._ToolBarType != CynoNia.Defines.ToolBarType.LiveBar) bIsNoStreamMode = true;
                if (bIsCheckNoVideoUI && objMainWindowModule._IsHideMainWindow) bIsNoStreamMode = true;
            }
            catch (Exception objException)
            {
                // After an exception, the result is whatever was set before it was thrown.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return bIsNoStreamMode;
        }

        /// <summary>
        /// 推动TalkBusy的信息
        /// </summary>
        /// <param name="objDevInfoInPlayer"></param>
        private static void HandlePushNotifyTalkBusyMessage(CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                // Sends the localized "talk opened by others" text as a TalkTask message for the
                // player the library passed in.
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.PushNotifyMessage(CynoNia.Defines.VMSTaskType.TalkTask, ref objDevInfoInPlayer, CynoNia.Defines.LanguageDefines._objTalkOpendByOthers.ToString());
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static void HandleNotifySnapShot(CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer, ref CynoNia.Defines.PlayerExCmdParams objPlayerExCmdParams)
        {
            try
            {
                // With bIsPopupNotifyMsg set, the message joins the localized "success" and
                // "picture" words with a line break and the picture name, as in "Success,
                // Picture:" followed by the file name on the next line. Otherwise only the
                // player's snapshot notice is raised.
                if (objPlayerExCmdParams.bIsPopupNotifyMsg)
                {
                    CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.PushNotifyMessage(CynoNia.Defines.VMSTaskType.SnapShotTask, ref objDevInfoInPlayer,
                         CynoNia.Defines.LanguageDefines._objSuccess.ToString() + ", " + CynoNia.Defines.LanguageDefines._objPicture.ToString() + ": \n" + objPlayerExCmdParams.sPicName);
                }
                else
                {
                    CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.NotifySnapShot(ref objDevInfoInPlayer);
                }
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandleRefreshPlayerUIIcon(CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                // Passes the player info by ref so that LiveWndManager works on the handler's own
                // copy of the argument.
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.RefreshPlayerUIIcon(ref objDevInfoInPlayer);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// Overload for delegate types that pass a bool first; it makes the same refresh call as
        /// the overload above.
        /// </summary>
        private static void HandleRefreshPlayerUIIcon(bool bHasLiveStream, CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.RefreshPlayerUIIcon(ref objDevInfoInPlayer);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static void HandleStopRecordAtNoVideo(CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                // Sends the no-video event to LiveWndManager.HandleRecord for the ManualRecord
                // type, with the two flags false and true.
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.HandleRecord(ref objDevInfoInPlayer, CynoNia.SDK.RecordType.ManualRecord, false, true);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 调用SDK过程的UI改变
        /// </summary>
        /// <param name="sTestDebugLog"></param>
        private static void HandleAppendTestDebugLog(string sTestDebugLog)
        {
            try
            {
                // Passes each SDK call log line to the debug window of the device setup views.
                EvraVia.Views.DeviceSetup.DIYUserControls.DebugSdkCallInfoWnd.AttachNewDebugInfo(sTestDebugLog);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static void HandleRefreshLivePlayerUI(string sDevUniqueKey)
        {
            try
            {
                // Refreshes the live player list entry of the device with this key.
                EvraVia.ViewsModule.DeviceUIModule.LiveDevListModule.HandleRefreshPlayerUI(sDevUniqueKey);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 获取ssl加密相关的信息
        /// </summary>
        /// <param name="sSSLContent"></param>
        /// <param name="sSSLPwd"></param>
        /// <param name="sSSLKey"></param>
        private static void HandleGetSSLEncryptInfos(out string sSSLContent, out string sSSLPwd, out string sSSLKey)
        {
            // The three outs are set to empty first, so each one has a value even if a getter
            // throws. If GetSSLPwd throws, for example, the content is already filled, while the
            // password and the key stay empty.
            sSSLContent = string.Empty;
            sSSLPwd = string.Empty;
            sSSLKey = string.Empty;

            try
            {
                sSSLContent = EvraVia.Defines.VMSConfigDefines.GetSSLContent();
                sSSLPwd = EvraVia.Defines.VMSConfigDefines.GetSSLPwd();
                sSSLKey = EvraVia.Defines.VMSConfigDefines.GetSSLKey();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static void HandleSetSSLEncryptInfos(bool bHasSSLAbility)
        {
            try
            {
                // The flag is kept in a static field of CloudCertificateBusiness, so it holds for
                // the whole process, not for a single connection.
                ViewsModule.WebModule.CloudBusiness.CloudCertificateBusiness._bHasSSLAbility = bHasSSLAbility;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static void HandleAnalysisChildPushedMsg(CyvaRia.Protocol.Defines.IVYWebGotoStep nWebGotoStep)
        {
            try
            {
                // Only _nGotoStep is set; every other field of the parameter object keeps its
                // default when VMSCloudHelper receives it.
                IVYWebGotoParamEx objIVYWebGotoParamEx = new IVYWebGotoParamEx() { _nGotoStep = nWebGotoStep };
                VMSCloudHelper.HandleCloudWebBusiness(ref objIVYWebGotoParamEx);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 设置没有录像空间的标志，以便控制UI显示
        /// </summary>
        /// <param name="bIsRecordDiskNoFreeSpace"></param>
        private static void HandleSetRecordDiskNoFreeSpace(bool bIsRecordDiskNoFreeSpace)
        {
            try
            {
                ViewsModule.MainWindowModule objMainWindowModule;
                bool bCheckOK = ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule);
                if (!bCheckOK) return;

                // The field is assigned only when the value differs, so repeated reports of the
                // same disk state do not write it again.
                if (objMainWindowModule._IsRecordDiskNoFreeSpace != bIsRecordDiskNoFreeSpace)
                {
                    objMainWindowModule._IsRecordDiskNoFreeSpace = bIsRecordDiskNoFreeSpace;
                }
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static string HandleGetRecordFileFullName
            (string sDevOperateKey, 
            ref string sRecordPath, 
            ref DateTime objBeginTime, 
            CynoNia.SDK.RecordType nRecordType, 
            int nChannel, 
            bool bIsIPC
            )
        {
            string sRecordFile = string.Empty;

            try
            {
                // sRecordPath and objBeginTime go by ref, so any change VMSFileHelper makes to
                // them reaches the library caller.
                sRecordFile = CyvaRia.Model.FileRelated.VMSFileHelper.GetRecordFileFullName(
                    sDevOperateKey,
                    ref sRecordPath,
                    ref objBeginTime,
                    nRecordType,
                    nChannel,
                    bIsIPC);
            }
            catch (Exception objException)
            {
                // If building the name fails, the caller gets an empty string, and the ref
                // arguments keep whatever state they had when the exception was thrown.
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return sRecordFile;
        }

        /// <summary>
        /// 获取C++ 10 Env的path配置文件的内容
        /// </summary>
        /// <returns></returns>
        private static string HandleGetVCPlusPlus10EnvInstallCmd()
        {
            try
            {
                // An empty string comes back if DLLHelper throws.
                return Model.WinApi.DLLHelper.GetVCPlusPlus10EnvInstallCmd();
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return string.Empty;
        }
        #endregion

        #region 实现CynoNia.MergeClientLib用到的回调函数
        private static void HandlePopupConfirmWnd(string sNotice)
        {
            try
            {
                // A confirmation window under DefaultTask with only the notice text; the other
                // string arguments are empty and the last flag is false.
                Model.Wins.DialogHelperEx.PopupOperateConfirmWnd(string.Empty, CynoNia.Defines.VMSTaskType.DefaultTask, sNotice, string.Empty, string.Empty, false);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandlePopupInstallDllWnd(string sNotice, string sInstallDLLCmd)
        {
            try
            {
                // Same dialog call as above, but under VMSMissOtherDllTask, with the install
                // command passed as the fifth argument.
                Model.Wins.DialogHelperEx.PopupOperateConfirmWnd(string.Empty, CynoNia.Defines.VMSTaskType.VMSMissOtherDllTask, sNotice, string.Empty, sInstallDLLCmd, false);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandleSetPlaybackHasStream(bool bIsPlaybackHasStream)
        {
            try
            {
                ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule;
                // If the playback control module is not available, the flag is not stored.
                bool bCheckOK = ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule);
                if (!bCheckOK) return;
                objPlaybackUICtrlModule._IsPlaybackHasStream = bIsPlaybackHasStream;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        /// <summary>
        /// 添加调用SDK DEBUG
        /// </summary>
        /// <param name="sDebugInfos"></param>
        internal static void HandleAttachNewDebugInfo(string sDebugInfos)
        {
            try
            {
                return;  //不想用的时候就不载进来了
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static bool IsUsingCloudMode()
        {
            bool bIsCloudMode = false;

            try
            {
                // Cloud mode here means only that the PushServer cloud usage can be reached; an
                // exception yields false.
                bIsCloudMode = ViewsModule.WebModule.CloudBusinessModule.IsCanAccess(CynoNia.Defines.CloudUsageType.PushServer);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }

            return bIsCloudMode;
        }
        
        private static void HandlePlayDirectly(CynoNia.Defines.VMSTaskType nOperateType, string sDevUniqueKey)
        {
            try
            {
                // A new player info with only its play key set is enough to start live play for
                // the device key under the requested task type.
                CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer = new CynoNia.Defines.DevInfoInPlayer();
                objDevInfoInPlayer.SetPlayKey(sDevUniqueKey);
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.PlayLiveDirectly(ref objDevInfoInPlayer, nOperateType);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandleUpdateDevInfoToDb(bool bIsUpdateAtAddDevToPlayList, bool bIsCallAtGetDeviceInfo, ref CynoNia.SDK.DevBaseInfos objDevBaseInfo, string sDevOldUniqueKey)
        {
            try
            {
                // Both flags and the old key go through to DevDatabaseManager unchanged; the
                // device info is passed by ref, so changes made there reach the caller.
                Model.Database.DevDatabaseManager.InsertNUpdateDeviceRecords(bIsUpdateAtAddDevToPlayList, bIsCallAtGetDeviceInfo, ref objDevBaseInfo, sDevOldUniqueKey);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandleCheckNewUIDFromCloud(ref CynoNia.SDK.DevBaseInfos objDevBaseInfos)
        {
            try
            {
                // Starts from the stored cloud UID, which CheckNewUID may replace through ref. The
                // record is written back only when CheckNewUID reports a new UID, so a false
                // result leaves UidFromCloud as it was.
                string sNewUIDFromCloud = objDevBaseInfos._objInfoInDb.UidFromCloud;
                var bHasNewUid = SDK.VMSSdkConverter.CheckNewUID(objDevBaseInfos._objInfoInDb.Uid, ref objDevBaseInfos, ref sNewUIDFromCloud);
                if (bHasNewUid)
                {
                    objDevBaseInfos._objInfoInDb.UidFromCloud = sNewUIDFromCloud;
                } 
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandleLogoutExtendLogic(bool bIsNotifyLogoutUI, string sDevUniqueKey)
        {
            try
            {
                // The logout UI change is optional, but the device's recording is stopped on every
                // call that gets this far.
                if (bIsNotifyLogoutUI) ViewsModule.DeviceUIModule.LiveDevListModule.SetDeviceLogoutUI(sDevUniqueKey);
                ViewsModule.DeviceUIModule.LiveDevListModule.HandleStopRecord(sDevUniqueKey);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandleModifyDeviceInfo(bool bIsUpdateAtAddDevToPlayList, bool bIsCallAtGetDeviceInfo, bool bIsNeedChgToCloudDevInfo, ref CynoNia.SDK.DevBaseInfos objDevBaseInfo)
        {
            try
            {
                // No old key is passed. HandleUpdateDevInfoToDb catches its own exceptions and
                // returns nothing, so this method cannot tell whether the write worked before the
                // cloud account change runs.
                HandleUpdateDevInfoToDb(bIsUpdateAtAddDevToPlayList, bIsCallAtGetDeviceInfo, ref objDevBaseInfo, "");
                if (bIsNeedChgToCloudDevInfo)
                {
                    int nLastErrorCode;
                    string sLastErrorMsg;
                    ViewsModule.WebModule.CloudBusiness.CloudDevBusiness.ModifyDevAccount(ref objDevBaseInfo, out nLastErrorCode, out sLastErrorMsg);
                }
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static int HandleStepOneDeleteDevice(bool bIsRemoveFromDevListBarOnly, string sDevUniqueKey, ref CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer)
        {
            // The result starts as 1 and becomes 0 only when every step in the try finishes; any
            // exception before then leaves 1 for the library.
            int nDeleteStep = 1;
            try
            {
                CyvaRia.Defines.SetupViewDevParams objSetupViewDevParams;
                // An RTMP live push is stopped before the device is removed, but only when the
                // setup params could be created and the VMS flags say a push is running.
                if (CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBusinessHelper.CreateSetupViewDevParams(sDevUniqueKey, out objSetupViewDevParams)
                    && (null != objSetupViewDevParams))
                {
                    CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                    objSetupViewDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                    if ((null != objDevFlagsFromVMS) && objDevFlagsFromVMS._bIsRTMPLivePushing)
                    {
                        int nLastErrorCode = 0;
                        string sLastErrorMsg = string.Empty;
                        CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetVideoBusiness.HandleStopRTMPLiveBroadcast(ref nLastErrorCode, ref sLastErrorMsg, ref objSetupViewDevParams);
                    }
                }
                
                // Order: the device is removed from the live module (first argument true), live
                // play is driven with DevDeleteTask, then every player of the device is stopped.
                ViewsModule.DeviceUIModule.LiveDevListModule.DeleteDevInLiveModule(true, sDevUniqueKey);
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.PlayLiveDirectly(ref objDevInfoInPlayer, CynoNia.Defines.VMSTaskType.DevDeleteTask);
                CyvaRia.StreamPlayer.LivePlayerManager.StopLivePlayerRelated(CynoNia.Defines.PlayerOperateType.StopAll, ref objDevInfoInPlayer, false);
                nDeleteStep = 0;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
            finally
            {
                try
                {
                    // Runs even when the steps above failed, so the device always leaves the
                    // expand view and is marked as being deleted; step one passes false as the
                    // first argument, step two passes true.
                    EvraVia.Views.MainWindowSplitDesign.VMSExpandBarView.DeleteOneDevInExpandView(false, sDevUniqueKey, bIsRemoveFromDevListBarOnly);
                    CyvaRia.SDKHelper.DeviceInfoManager.SetDeviceBeingDeletedFlag(sDevUniqueKey);
                }
                catch (Exception objException)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
                }
            }
            return nDeleteStep;
        }

        private static void HandleStepTwoDeleteDevice(bool bIsRemoveFromDevListBarOnly, string sDevUniqueKey, ref CynoNia.Defines.DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                //logout 设备拿登录信息，做登出操作
                CyvaRia.SDKHelper.DeviceInfoManager.LogoutDevice(CynoNia.SDK.LoginMode.LoginForPlay, sDevUniqueKey, false, true);
                // Logs the device out of both the play login and the publish login, each with the
                // same false and true flags.
                CyvaRia.SDKHelper.DeviceInfoManager.LogoutDevice(CynoNia.SDK.LoginMode.LoginForPublish, sDevUniqueKey, false, true);

                // Repeats the DevDeleteTask play call and the live module removal from step one,
                // this time with false as the first argument.
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.PlayLiveDirectly(ref objDevInfoInPlayer, CynoNia.Defines.VMSTaskType.DevDeleteTask);
                ViewsModule.DeviceUIModule.LiveDevListModule.DeleteDevInLiveModule(false, sDevUniqueKey);

                //记录内容全部要在设备删除之后进行，否则会抛出异常
                // When the device is removed only from the list bar, its database record is kept.
                if(!bIsRemoveFromDevListBarOnly) ViewsModule.DeviceInfoModule.DeviceInfosModuleEx.DeleteDeviceInDb(sDevUniqueKey);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
            finally
            {
                try
                {
                    // Runs even if a logout or the database delete threw, so the expand view entry
                    // is removed and the RemoveDevice stop runs on every call.
                    EvraVia.Views.MainWindowSplitDesign.VMSExpandBarView.DeleteOneDevInExpandView(true, sDevUniqueKey, bIsRemoveFromDevListBarOnly);
                    CyvaRia.StreamPlayer.LivePlayerManager.StopLivePlayerRelated(CynoNia.Defines.PlayerOperateType.RemoveDevice, ref objDevInfoInPlayer, true);
                }
                catch (Exception objException)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
                }
            }
        }

        private static void HandleStepThreeDeleteDevice(string sDevUniqueKey)
        {
            try
            {
                // The last step clears the live window's last focus line and resets the free
                // storage pop-up flag for the deleted key.
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager.LoseLastFocusLine();
                EvraVia.Views.DIYViews.CloudRelated.FreeStorageOfferWindow.ResetPopupFreeOfferFlag(sDevUniqueKey);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        
        private static void HandleSetHasNoDeviceToShowUI(bool bHasNoDeviceToShowUI)
        {
            try
            {
                ViewsModule.MainWindowModule objMainWindowModule;
                bool bCheckOK = ViewsModule.MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule);
                if (!bCheckOK) return;

                // Unlike the disk-space flag, this flag is assigned on every call, whether or not
                // it changes.
                objMainWindowModule._HasNoDeviceToShowUI = bHasNoDeviceToShowUI;
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }

        private static void HandleCheckSameUidOrMac(string sDevUid, string sDevMac, string sTmpUid, string sTmpMac, ref bool bHasFindDevMacOrUid)
        {
            try
            {
                // The result comes back through ref bHasFindDevMacOrUid; if the database check
                // throws, the caller's value is left as it was when the exception was thrown.
                Model.Database.DevDatabaseManager.CheckSameUidOrMac(sDevUid, sDevMac, sTmpUid, sTmpMac, ref bHasFindDevMacOrUid);
            }
            catch (Exception objException)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
        #endregion
    }
}

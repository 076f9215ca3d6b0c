/*
 * Declares a callback for refreshing a rendered image, the members every live window must provide,
 * and the kinds of lock used when a video player is closed. The delegate receives a count, the
 * image bytes and the width and height, and returns an object. ILiveWnd bundles the playback,
 * recording, snapshot, audio, test and status members that a live window implements.
 * LiveModuleMutexType is internal, so only this assembly can name those lock kinds.
 */
using CyvaRia.Model.Tools;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyvaRia.StreamPlayer
{
    /// <summary>
    /// The return type is object, so each handler decides what, if anything, goes back to the
    /// caller.
    /// </summary>
    public delegate object DelegateRefreshImgUI(int nCount, byte[] byteBitImg ,Int32 nWidth, Int32 nHeight);
}

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    /// <summary>
    /// 必须自定义的成员
    /// </summary>
    public interface ILiveWnd
    {
        /// <summary>
        /// As an out parameter, every implementation must assign objDevInfoInPlayer before
        /// returning.
        /// </summary>
        void GetDevInfoInLivePlayer(out DevInfoInPlayer objDevInfoInPlayer);
        void SetFocusLine(bool bIsFocus,bool bIsMouseMoveAt,bool bIsAutoSwitchFocus);
        void SwitchPlayerWndStyle(PlayerWndStyle nPlayerWndStyle);
        void SetLiveInGrayMaskOverlayUIStatus(bool bIsHiddenBehindTheScenes);
        void SwitchShowPublisherNotifyBar();
        void UpdateLiveClosed();
        /// <summary>
        /// Every implementation must assign all three out flags before returning, on every path.
        /// </summary>
        void SetUserConfirmUI(bool bForceToConfirm,DevBatchExcuteCmdType nDevBatchExcuteCmdType,String sUserConfirmTitle, String sUserConfirmMsg, out bool bIsUserClickRetryTest, out bool bReturnResult, out bool bIsTerminate);
        void HandleSnapShot(Int32 nExcuteMaxDelayMillsecs,bool bIsSelfUICalling);
        void SetDevConnectStatus(DevConnectStatus nDevStatus);
        void RefreshAlarmUIStatus(bool bIsVisible);
        void ApendAlarmRecordDelaySecs(RecordType nRecordType);
        void StartAgeingLoopLogic();
        void OneKeyAutoTestNPublish();
        /// <summary>
        /// bIsNeedJoinTask defaults to false when a caller leaves it out.
        /// </summary>
        void StartTestToolTaskLogic(PublisherMainLogicType nPublisherMainLogicType, Int32 nPushDstExcuteCommonCmdId, bool bIsNeedJoinTask = false);
        void ExcutePublishLogic(bool bIsManualCalled, bool bIsNeedJoinTask = false);
        void StopAgeingLoopLogic();
        void HandleRecordInLive(RecordType nRecordType, bool bIsAutoRecordMode, bool bIsStopRecord);
        void RefreshPlayerStatusUI();
        void OpenOrCloseAudio(bool bIsAutoMode, bool bIsOpenOrCloseAtManualMode);
        void PushNotifyMessage(LiveBusinessParameters objLiveBusinessParameters);
        void NotifySnapShot();
        void EnlargeInputTextUI(bool bValue);
        /// <summary>
        /// The new key is passed read-only by reference; both optional flags default to false, so a
        /// plain call does a full play.
        /// </summary>
        bool HandleLivePlay(in DevKeysInPlayer objNewDevPlayKey, bool bIsRefreshLiveUIOnly=false, bool bIsCloseLiveShowOnly = false);    //用于播放并更新播放内核信息
        void ReconnectDevice(bool bValue);
        Int32 GetLiveWndChan();
        bool PlayPublishTestTalk(Int32 nPublishTestItemType);  //播放每台指定的发布测试声音
        DevKeysInPlayer GetDevKeysInPlayer();                 //获取设备当前的有效Player参数。
    }


    /// <summary>
    /// Values run LiveWndMutex 0, OpenSingleVideo 1, NVRUniqueOpenVideo 2.
    /// </summary>
    internal enum LiveModuleMutexType { LiveWndMutex, OpenSingleVideo, NVRUniqueOpenVideo }   //IVYPlayerMutexs 定义CloseVideoPlayer互斥锁内层锁的种类(多种锁组合)
}

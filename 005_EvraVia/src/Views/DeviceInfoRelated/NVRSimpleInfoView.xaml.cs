/*
 * Shows one recorder device in the playback device list as a name header with up to 32 channel
 * check boxes, and turns the boxes the user or the caller checks into per-channel playback keys.
 * The constructor copies the database record into _objDeviceViewKeys, then hides all 32 boxes and
 * shows and labels the first _nMaxChannel of them, storing each shown box in _dicNVRChildList by
 * its zero-based channel. Checked state in that dictionary is shared state: SetNVRChildSelected
 * writes it, GetSelectedNVRChilds reads it, trims it to a limit and sets _bIsSelectedToPlay, and
 * RefreshDeviceStatus uses that flag to clear selections when the device goes offline on the cloud
 * path. Most steps first fetch the PlaybackUICtrlModule instance, and every method hands its
 * exceptions to ExceptionHelper instead of rethrowing.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.Views.MainWindowSplitDesign;
using EvraVia.Views.PlaybackDevList;
using VMSDatabase.Model.Database;
using CheckBox = System.Windows.Controls.CheckBox;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    ///     NVRSimpleInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class NVRSimpleInfoView : UserControl
    {
        #region 全局变量

        /// <summary>
        /// Prefix for channel labels and per-channel show names: channel index 4 is labelled "CH5",
        /// and a selected channel gets a show name such as "CH3_" followed by the device's show
        /// name.
        /// </summary>
        private const string _sChanName = "CH";

        /// <summary>
        /// Sequence number passed to the constructor, stored as given.
        /// </summary>
        public int _nCurrentViewSequence;

        /// <summary>
        /// Keys of the device this view shows; GetSelectedNVRChilds and EliminatePbOfflineChan copy
        /// them into new per-channel keys, and RefreshDeviceInfos overwrites the unique and operate
        /// keys from the live device info.
        /// </summary>
        public DeviceViewKeys _objDeviceViewKeys;

        /// <summary>
        /// {NVR channel, its check box}
        /// </summary>
        private ConcurrentDictionary<int, CheckBox> _dicNVRChildList;

        /// <summary>
        /// Set by GetSelectedNVRChilds to whether at least one channel was returned;
        /// RefreshDeviceStatus reads it to decide whether offline selections must be cleared.
        /// </summary>
        private bool _bIsSelectedToPlay;

        /// <summary>
        /// Number of channel boxes to show; only indices 0 to 31 have a box, so a value above 32
        /// still shows 32 and a value of zero or less shows none.
        /// </summary>
        private readonly int _nMaxChannel;

        #endregion

        #region 初始化

        /// <summary>
        ///     构造函数
        /// </summary>
        public NVRSimpleInfoView(int nSequence, int nMaxChannel, SDKDefinedDevType nDevType,
            ref DevInfoInDb objDevInfoInDb)
        {
            // Both collections are created outside the try, so they exist even when
            // InitializeComponent or the device-info copy throws and the view is left half built.
            _objDeviceViewKeys = new DeviceViewKeys();
            _dicNVRChildList = new ConcurrentDictionary<int, CheckBox>();
            try {
                InitializeComponent();
                // _nMaxChannel must be set before InitNVRChilds runs, because that loop reads it
                // to decide how many boxes to show.
                _nMaxChannel = nMaxChannel;
                _nCurrentViewSequence = nSequence;
                _objDeviceViewKeys.InitDevInfos(ref objDevInfoInDb);
                InitNVRChilds();
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        ///     初始化NVR子通道信息
        /// </summary>
        private void InitNVRChilds()
        {
            try {
                // All 32 boxes are hidden first so that a device with fewer channels leaves no box
                // from the XAML layout visible; the second loop then shows only indices below
                // _nMaxChannel.
                for (var nIndex = 0; nIndex < 32; nIndex++) ResetNVRChild(nIndex);

                for (var nCurIndex = 0; nCurIndex < _nMaxChannel; nCurIndex++) InitNVRChild(nCurIndex);
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Hides the single check box for a zero-based channel index; indices outside 0 to 31 match
        /// no case and do nothing.
        /// </summary>
        private void ResetNVRChild(int nNVRChan)
        {
            try {
                switch (nNVRChan) {
                    case 0:
                        DialogHelper.RefreshUIVisibility(NVRChannel1, false, false);
                        break;
                    case 1:
                        DialogHelper.RefreshUIVisibility(NVRChannel2, false, false);
                        break;
                    case 2:
                        DialogHelper.RefreshUIVisibility(NVRChannel3, false, false);
                        break;
                    case 3:
                        DialogHelper.RefreshUIVisibility(NVRChannel4, false, false);
                        break;
                    case 4:
                        DialogHelper.RefreshUIVisibility(NVRChannel5, false, false);
                        break;
                    case 5:
                        DialogHelper.RefreshUIVisibility(NVRChannel6, false, false);
                        break;
                    case 6:
                        DialogHelper.RefreshUIVisibility(NVRChannel7, false, false);
                        break;
                    case 7:
                        DialogHelper.RefreshUIVisibility(NVRChannel8, false, false);
                        break;
                    case 8:
                        DialogHelper.RefreshUIVisibility(NVRChannel9, false, false);
                        break;
                    case 9:
                        DialogHelper.RefreshUIVisibility(NVRChannel10, false, false);
                        break;
                    case 10:
                        DialogHelper.RefreshUIVisibility(NVRChannel11, false, false);
                        break;
                    case 11:
                        DialogHelper.RefreshUIVisibility(NVRChannel12, false, false);
                        break;
                    case 12:
                        DialogHelper.RefreshUIVisibility(NVRChannel13, false, false);
                        break;
                    case 13:
                        DialogHelper.RefreshUIVisibility(NVRChannel14, false, false);
                        break;
                    case 14:
                        DialogHelper.RefreshUIVisibility(NVRChannel15, false, false);
                        break;
                    case 15:
                        DialogHelper.RefreshUIVisibility(NVRChannel16, false, false);
                        break;
                    case 16:
                        DialogHelper.RefreshUIVisibility(NVRChannel17, false, false);
                        break;
                    case 17:
                        DialogHelper.RefreshUIVisibility(NVRChannel18, false, false);
                        break;
                    case 18:
                        DialogHelper.RefreshUIVisibility(NVRChannel19, false, false);
                        break;
                    case 19:
                        DialogHelper.RefreshUIVisibility(NVRChannel20, false, false);
                        break;
                    case 20:
                        DialogHelper.RefreshUIVisibility(NVRChannel21, false, false);
                        break;
                    case 21:
                        DialogHelper.RefreshUIVisibility(NVRChannel22, false, false);
                        break;
                    case 22:
                        DialogHelper.RefreshUIVisibility(NVRChannel23, false, false);
                        break;
                    case 23:
                        DialogHelper.RefreshUIVisibility(NVRChannel24, false, false);
                        break;
                    case 24:
                        DialogHelper.RefreshUIVisibility(NVRChannel25, false, false);
                        break;
                    case 25:
                        DialogHelper.RefreshUIVisibility(NVRChannel26, false, false);
                        break;
                    case 26:
                        DialogHelper.RefreshUIVisibility(NVRChannel27, false, false);
                        break;
                    case 27:
                        DialogHelper.RefreshUIVisibility(NVRChannel28, false, false);
                        break;
                    case 28:
                        DialogHelper.RefreshUIVisibility(NVRChannel29, false, false);
                        break;
                    case 29:
                        DialogHelper.RefreshUIVisibility(NVRChannel30, false, false);
                        break;
                    case 30:
                        DialogHelper.RefreshUIVisibility(NVRChannel31, false, false);
                        break;
                    case 31:
                        DialogHelper.RefreshUIVisibility(NVRChannel32, false, false);
                        break;
                }
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        ///     初始化NVR的子通道
        /// </summary>
        private void InitNVRChild(int nNVRChan)
        {
            try {
                // Labels are one-based while the index is zero-based: channel 0 shows "CH1",
                // channel 31 shows "CH32".
                var sShowContent = _sChanName + (nNVRChan + 1);

                // Each case shows its box, sets its label and registers it under the zero-based
                // index; TryAdd keeps the first box if the same index is added twice, and an index
                // above 31 falls through, so it gets neither a box nor a dictionary entry.
                switch (nNVRChan) {
                    case 0:
                        DialogHelper.RefreshUIVisibility(NVRChannel1, true, false);
                        NVRChannel1.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel1);

                        break;
                    case 1:
                        DialogHelper.RefreshUIVisibility(NVRChannel2, true, false);
                        NVRChannel2.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel2);

                        break;
                    case 2:
                        DialogHelper.RefreshUIVisibility(NVRChannel3, true, false);
                        NVRChannel3.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel3);

                        break;
                    case 3:
                        DialogHelper.RefreshUIVisibility(NVRChannel4, true, false);
                        NVRChannel4.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel4);

                        break;
                    case 4:
                        DialogHelper.RefreshUIVisibility(NVRChannel5, true, false);
                        NVRChannel5.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel5);

                        break;
                    case 5:
                        DialogHelper.RefreshUIVisibility(NVRChannel6, true, false);
                        NVRChannel6.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel6);

                        break;
                    case 6:
                        DialogHelper.RefreshUIVisibility(NVRChannel7, true, false);
                        NVRChannel7.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel7);

                        break;
                    case 7:
                        DialogHelper.RefreshUIVisibility(NVRChannel8, true, false);
                        NVRChannel8.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel8);

                        break;
                    case 8:
                        DialogHelper.RefreshUIVisibility(NVRChannel9, true, false);
                        NVRChannel9.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel9);

                        break;
                    case 9:
                        DialogHelper.RefreshUIVisibility(NVRChannel10, true, false);
                        NVRChannel10.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel10);

                        break;
                    case 10:
                        DialogHelper.RefreshUIVisibility(NVRChannel11, true, false);
                        NVRChannel11.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel11);
                        break;
                    case 11:
                        DialogHelper.RefreshUIVisibility(NVRChannel12, true, false);
                        NVRChannel12.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel12);

                        break;
                    case 12:
                        DialogHelper.RefreshUIVisibility(NVRChannel13, true, false);
                        NVRChannel13.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel13);

                        break;
                    case 13:
                        DialogHelper.RefreshUIVisibility(NVRChannel14, true, false);
                        NVRChannel14.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel14);

                        break;
                    case 14:
                        DialogHelper.RefreshUIVisibility(NVRChannel15, true, false);
                        NVRChannel15.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel15);

                        break;
                    case 15:
                        DialogHelper.RefreshUIVisibility(NVRChannel16, true, false);
                        NVRChannel16.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel16);

                        break;
                    case 16:
                        DialogHelper.RefreshUIVisibility(NVRChannel17, true, false);
                        NVRChannel17.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel17);

                        break;
                    case 17:
                        DialogHelper.RefreshUIVisibility(NVRChannel18, true, false);
                        NVRChannel18.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel18);

                        break;
                    case 18:
                        DialogHelper.RefreshUIVisibility(NVRChannel19, true, false);
                        NVRChannel19.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel19);

                        break;
                    case 19:
                        DialogHelper.RefreshUIVisibility(NVRChannel20, true, false);
                        NVRChannel20.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel20);

                        break;
                    case 20:
                        DialogHelper.RefreshUIVisibility(NVRChannel21, true, false);
                        NVRChannel21.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel21);

                        break;
                    case 21:
                        DialogHelper.RefreshUIVisibility(NVRChannel22, true, false);
                        NVRChannel22.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel22);
                        break;
                    case 22:
                        DialogHelper.RefreshUIVisibility(NVRChannel23, true, false);
                        NVRChannel23.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel23);

                        break;
                    case 23:
                        DialogHelper.RefreshUIVisibility(NVRChannel24, true, false);
                        NVRChannel24.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel24);

                        break;
                    case 24:
                        DialogHelper.RefreshUIVisibility(NVRChannel25, true, false);
                        NVRChannel25.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel25);

                        break;
                    case 25:
                        DialogHelper.RefreshUIVisibility(NVRChannel26, true, false);
                        NVRChannel26.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel26);

                        break;
                    case 26:
                        DialogHelper.RefreshUIVisibility(NVRChannel27, true, false);
                        NVRChannel27.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel27);

                        break;
                    case 27:
                        DialogHelper.RefreshUIVisibility(NVRChannel28, true, false);
                        NVRChannel28.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel28);

                        break;
                    case 28:
                        DialogHelper.RefreshUIVisibility(NVRChannel29, true, false);
                        NVRChannel29.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel29);

                        break;
                    case 29:
                        DialogHelper.RefreshUIVisibility(NVRChannel30, true, false);
                        NVRChannel30.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel30);

                        break;
                    case 30:
                        DialogHelper.RefreshUIVisibility(NVRChannel31, true, false);
                        NVRChannel31.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel31);

                        break;
                    case 31:
                        DialogHelper.RefreshUIVisibility(NVRChannel32, true, false);
                        NVRChannel32.Content = sShowContent;
                        _dicNVRChildList.TryAdd(nNVRChan, NVRChannel32);

                        break;
                }
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }


        private void SetCheckedStatus(int nChan, bool bIsChecked)
        {
        }

        #endregion

        #region VMS状态改变导致设备状态变化，刷新回放设备列表（频道共用一个界面）

        /// <summary>
        ///     剔除已选中的离线回放通道
        /// </summary>
        private void EliminatePbOfflineChan()
        {
            try {
                // Works on a fresh keys object holding this device's type, operate key and unique
                // key, with the channel set to 0xFF, so anything VMSExpandBarView does through the
                // ref parameter lands on the copy, not on _objDeviceViewKeys.
                var objDeviceViewKeys = new DeviceViewKeys {
                    _nSDKDefinedDevType = _objDeviceViewKeys._nSDKDefinedDevType,
                    _sDevOperateKey = _objDeviceViewKeys._sDevOperateKey
                };
                objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey =
                    _objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey;
                objDeviceViewKeys._objDevKeysInPlayer._nDevChannel = 0xFF;

                VMSExpandBarView.EliminatePbOfflineChan(ref objDeviceViewKeys);

                // Every box is then unchecked, so the next GetSelectedNVRChilds call finds no
                // selected channel for this device.
                foreach (var keyValue in _dicNVRChildList)
                    keyValue.Value.IsChecked = false;
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        ///     刷新NVROrShare设备显示状态
        /// </summary>
        public void RefreshDeviceStatus(DevConnectStatus nDevConnectStatus)
        {
            try {
                // Without the playback UI module the method returns at once, so neither the
                // selection cleanup nor the visibility refresh runs.
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule) ||
                    objPlaybackUICtrlModule == null) return;

                // Only DevConnectStatus.IsOnline counts as connected; every other status is
                // treated as offline.
                var bIsConnectSucceed = nDevConnectStatus == DevConnectStatus.IsOnline;

                // Selections are cleared only when all three hold: the device is not online, the
                // last GetSelectedNVRChilds call returned at least one channel, and playback is
                // shown on the cloud path.
                if (!bIsConnectSucceed && _bIsSelectedToPlay &&
                    objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.CloudPath)
                    EliminatePbOfflineChan();

                // The device's info panel is shown while the device is online and hidden
                // otherwise.
                DialogHelper.RefreshUIVisibility(NVRDeviceSimpleInfo, bIsConnectSucceed, true);
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Copies the unique key and operate key from the device's database record into
        /// _objDeviceViewKeys; a null device or null base info leaves the keys unchanged.
        /// </summary>
        private void RefreshDeviceInfos(ref DeviceInfo objDeviceInfo)
        {
            try {
                if (objDeviceInfo == null || objDeviceInfo._objBaseInfos == null) return;

                _objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey =
                    objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey;
                _objDeviceViewKeys._sDevOperateKey = objDeviceInfo._objBaseInfos._objInfoInDb.DevOperateUniqueKey;
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        #endregion

        #region 设置、获取子项选中状态

        /// <summary>
        /// Checks channels in dictionary enumeration order while the shared counter lasts and
        /// unchecks the rest; the counter is passed by ref, so the caller gets back the decremented
        /// value, which can end below zero.
        /// </summary>
        public void SetNVRChildSelected(bool bIsSetAtInitView, bool bIsSelectCurrentView, ref int nSetSelectedCount)
        {
            try {
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule) ||
                    objPlaybackUICtrlModule == null) return;

                DeviceInfo objDeviceInfo = null;
                // The device must be found with both flag sets; if not, no box is changed. The
                // lookup also refreshes this view's keys from the live device info.
                if (!FindNRefreshDevInfos(ref objDeviceInfo, ref objPlaybackUICtrlModule, out _)) return;

                foreach (var keyValue in _dicNVRChildList)
                    try {
                        // Worked case: with nSetSelectedCount 3 and five channels, the first three
                        // entries are checked, the last two unchecked, and the counter returns as
                        // -2; the expander is opened as soon as any box is checked.
                        if (--nSetSelectedCount >= 0) {
                            keyValue.Value.IsChecked = true;
                            if (!NVRPbChanExpander.IsExpanded)
                                NVRPbChanExpander.IsExpanded = true;
                        }
                        else {
                            keyValue.Value.IsChecked = false;
                        }
                    }
                    catch (Exception objException) {
                        ExceptionHelper.ExceptionParser(false, ref objException, true);
                    }

                // The speed-mode update runs only when called with bIsSetAtInitView true;
                // otherwise only the check states change.
                if (!bIsSetAtInitView) return;

                UpdateSelectedDevSpeedMode(bIsSelectCurrentView, ref objPlaybackUICtrlModule);
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Looks up the live device by this view's unique key, refreshes the view's keys from it,
        /// and reports through the out value whether playback may use the device; it returns true
        /// only when the device and both of its flag sets are found.
        /// </summary>
        private bool FindNRefreshDevInfos(ref DeviceInfo objDeviceInfo,
            ref PlaybackUICtrlModule objPlaybackUICtrlModule, out bool bIsAdminPrivilegeLoginedDev)
        {
            bIsAdminPrivilegeLoginedDev = false;
            var bIsFoundDevInfo = false;

            try {
                // With no module or incomplete view keys it returns false with the out value still
                // false.
                if (objPlaybackUICtrlModule == null ||
                    !DeviceViewKeys.IsDevInfosNotNull(ref _objDeviceViewKeys)) return bIsFoundDevInfo;

                DevFlagsFromVMS objDevFlagsFromVMS = null;
                DevFlagsFromCloud objDevFlagsFromCloud = null;
                objDeviceInfo =
                    CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(
                        _objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey);
                objDeviceInfo?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
                objDeviceInfo?.GetDevFlagsFromCloud(ref objDevFlagsFromCloud);
                // The device info and both flag objects are all required; if any is missing the
                // method returns false and the keys are not refreshed.
                if (objDeviceInfo == null || objDevFlagsFromVMS == null || objDevFlagsFromCloud == null)
                    return bIsFoundDevInfo;

                RefreshDeviceInfos(ref objDeviceInfo);
                var nPlaybackPathType = objPlaybackUICtrlModule._PlaybackPathTypeForShow;
                // && binds tighter than ||, so off the cloud path the result is always true, while
                // on the cloud path it is true only for an admin-privilege login on a device that
                // is not shared; for example, a shared device logged in as admin on the cloud path
                // yields false.
                bIsAdminPrivilegeLoginedDev = nPlaybackPathType != PlaybackPathType.CloudPath ||
                                              objDevFlagsFromVMS._nLoginedPrivilege == PrivilegeIndexValue.Admin &&
                                              !objDevFlagsFromCloud._bIsSharedDev;

                bIsFoundDevInfo = true;
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return bIsFoundDevInfo;
        }

        /// <summary>
        /// Returns true only for the NVR_OR_SHARE device type; a null keys object or an exception
        /// gives false.
        /// </summary>
        public bool IsCanUseSpeedPlayback()
        {
            var bIsCanUseSpeedPlayback = false;

            try {
                if (_objDeviceViewKeys == null) return bIsCanUseSpeedPlayback;

                bIsCanUseSpeedPlayback = _objDeviceViewKeys._nSDKDefinedDevType == SDKDefinedDevType.NVR_OR_SHARE;
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

            return bIsCanUseSpeedPlayback;
        }

        /// <summary>
        /// Fills the caller's list with one keys object per checked channel, up to nMaxCount,
        /// unchecking any checked box beyond that limit, and adds to nHasHighCPUDevChans for each
        /// returned channel of the ALVOVIA_DEV_NVR type. On the cloud path without an admin login,
        /// or when the device check fails there, it returns no channels and may post a notification
        /// instead.
        /// </summary>
        public void GetSelectedNVRChilds(int nMaxCount, ref List<DeviceViewKeys> listOneNVRSelectedChilds,
            ref int nHasHighCPUDevChans)
        {
            try {
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule))
                    return;

                // A null list returns before anything is cleared or changed, including
                // _bIsSelectedToPlay.
                if (listOneNVRSelectedChilds == null) return;

                // The list is cleared so it holds only this call's result, whatever the caller
                // passed in.
                listOneNVRSelectedChilds.Clear();

                var bIsFindingDevInfosSucceed = false;
                var bIsDeviceConnectSucceed = false;
                // nMaxCount is consumed by the loop below, so its starting value is kept here for
                // the notification check after the loop.
                var nMaxItemCount = nMaxCount;
                var nCheckResult = 0;
                DeviceInfo objDeviceInfo = null;
                bool bIsAdminPrivilegeLoginedDev;
                // The boolean result is ignored; this call is made for the admin flag it sets and
                // for the device info it fills in, which CheckDevInfoIfCanProceed then checks.
                FindNRefreshDevInfos(ref objDeviceInfo, ref objPlaybackUICtrlModule, out bIsAdminPrivilegeLoginedDev);
                bIsFindingDevInfosSucceed = DeviceInfo.CheckDevInfoIfCanProceed(ref objDeviceInfo, out nCheckResult, false);
                // On the cloud path the flag becomes true when the device check fails or the login
                // lacks admin privilege, leaving it false only for a device that passes the check
                // with admin rights; off the cloud path it stays false.
                if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.CloudPath)
                {
                    if (!bIsFindingDevInfosSucceed)
                        bIsDeviceConnectSucceed = true;
                    else if (!bIsAdminPrivilegeLoginedDev)
                        bIsDeviceConnectSucceed = true;
                }

                // When the flag is set, the limit drops to zero, so every checked box is unchecked
                // in the loop and no channel is returned.
                if (bIsDeviceConnectSucceed) nMaxCount = 0;

                var nCurrentIndex = 0;
                var bIsItemSelected = false;
                var listChanIndex = new List<int>();

                foreach (var keyValue in _dicNVRChildList)
                    try {
                        // The counter advances for every entry, checked or not, so the number in a
                        // channel's show name is its position in enumeration.
                        nCurrentIndex++;
                        if (keyValue.Value.IsChecked == false) continue;

                        bIsItemSelected = true;

                        // Worked case: with nMaxCount 2 and three checked boxes, the first two are
                        // returned and the third is unchecked, since its decrement takes the limit
                        // to -1.
                        if (--nMaxCount < 0) {
                            keyValue.Value.IsChecked = false;
                            continue;
                        }

                        if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.CloudPath &&
                            !bIsAdminPrivilegeLoginedDev) continue;

                        // Only ALVOVIA_DEV_NVR channels raise nHasHighCPUDevChans; the counter is
                        // passed by ref and is not reset here, so it accumulates across the calls
                        // that share it.
                        if (_objDeviceViewKeys._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR) {
                            objPlaybackUICtrlModule._IsNVRRecordCanDownload = true;
                            // If either the schedule type or the alarm type is already selected,
                            // the other is set too, so both end up true; if neither is selected,
                            // both stay as they are.
                            if (objPlaybackUICtrlModule._IsSelectScheduleType)
                                objPlaybackUICtrlModule._IsSelectAlarmType = true;
                            else if (objPlaybackUICtrlModule._IsSelectAlarmType)
                                objPlaybackUICtrlModule._IsSelectScheduleType = true;
                            nHasHighCPUDevChans++;
                        }
                        else {
                            objPlaybackUICtrlModule._IsNVRRecordCanDownload = true;
                        }

                        // Each returned channel gets its own keys object: this device's type,
                        // operate key and unique key, a show name with the channel prefix, and the
                        // zero-based channel index.
                        var objDeviceViewKeys = new DeviceViewKeys {
                            _nSDKDefinedDevType = _objDeviceViewKeys._nSDKDefinedDevType,
                            _sDevOperateKey = _objDeviceViewKeys._sDevOperateKey,
                            _sDevShowName = _sChanName + nCurrentIndex + "_" + _objDeviceViewKeys._sDevShowName
                        };
                        objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey =
                            _objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey;
                        objDeviceViewKeys._objDevKeysInPlayer._nDevChannel = keyValue.Key;
                        listOneNVRSelectedChilds.Add(objDeviceViewKeys);
                        listChanIndex.Add(objDeviceViewKeys._objDevKeysInPlayer._nDevChannel);
                    }
                    catch (Exception objException) {
                        ExceptionHelper.ExceptionParser(false, ref objException, true);
                    }

                // Notifications are posted only when at least one box was checked, even if the
                // limit then unchecked it.
                if (bIsItemSelected)
                {
                    if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.CloudPath)
                    {
                        // This return comes before _bIsSelectedToPlay is updated, so the flag
                        // keeps its value from the previous call.
                        if (bIsFindingDevInfosSucceed && !bIsAdminPrivilegeLoginedDev)
                        {
                            var sMsgInfo = objDeviceInfo._objBaseInfos._objInfoInDb.Name +
                                           LanguageDefines._sSplitColon +
                                           LanguageDefines._objPbNeedsDevAdminPri;
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackTask, sMsgInfo);
                            return;
                        }
                    }

                    // The offline message is posted only when the caller's limit was positive and
                    // the device check forced the limit to zero; it also returns before
                    // _bIsSelectedToPlay is updated.
                    if (nMaxItemCount > 0)
                        if (bIsDeviceConnectSucceed)
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackTask,
                                LanguageDefines._objDeviceOffline.ToString());
                            return;
                        }
                }

                // True only when at least one channel passed the limit and was added to the
                // result.
                _bIsSelectedToPlay = listChanIndex.Count > 0;

                // Every returned keys object receives the full set of returned channels: with
                // channels 0 and 2 selected, both entries get {0, 2} mapped to
                // RecordChanAbility.Playback, and TryAdd skips any channel already present in an
                // entry's map.
                foreach (var objDevKeys in listOneNVRSelectedChilds)
                    foreach (var nChanIndex in listChanIndex)
                        objDevKeys._dicNVRUniqueOperateChans.TryAdd(nChanIndex, RecordChanAbility.Playback);
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        #endregion

        #region 刷新主控展示名称

        /// <summary>
        /// On Loaded the device name is written to the header text from the current view keys.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try {
                RefreshDevShowName();
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        private void RefreshDevShowName()
        {
            try {
                // Dispatcher.Invoke runs the assignment synchronously on the UI thread, so this
                // can be called from a background thread.
                Dispatcher.Invoke(() => { NVRNameText.Text = _objDeviceViewKeys._sDevShowName; });
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Stores the new name in the view keys first, so the refresh and later per-channel show
        /// names built in GetSelectedNVRChilds both use it.
        /// </summary>
        public void SetDevNewShowName(string sDevNewShowName)
        {
            try {
                _objDeviceViewKeys._sDevShowName = sDevNewShowName;
                RefreshDevShowName();
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        #endregion

        #region 处理设备倍速模式切换

        /// <summary>
        /// On the cloud path, calls NVRPbDevListView.UncheckOtherNVRChans with this device's unique
        /// key; off the cloud path it does nothing.
        /// </summary>
        private void UpdateSelectedDevSpeedMode(bool bIsSelectCurrentView,
            ref PlaybackUICtrlModule objPlaybackUICtrlModule)
        {
            try {
                // Without a non-empty unique key there is no device to pass on, so the method
                // returns before touching the device list.
                if (_objDeviceViewKeys == null || _objDeviceViewKeys._objDevKeysInPlayer == null ||
                    StringHelper.IsEmpty(ref _objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey)) return;

                if (objPlaybackUICtrlModule._PlaybackPathTypeForShow == PlaybackPathType.CloudPath)
                    NVRPbDevListView.UncheckOtherNVRChans(_objDeviceViewKeys
                        ._objDevKeysInPlayer._sDevUniqueKey);
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        private void HandleSelectNVRChan(object sender, RoutedEventArgs e)
        {
            try {
                // The handler goes on only when DialogHelperEx.IsUIChgEnableAbilityToTrue returns
                // true for the sender.
                if (!DialogHelperEx.IsUIChgEnableAbilityToTrue(sender)) return;

                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out var objPlaybackUICtrlModule) ||
                    objPlaybackUICtrlModule == null) return;

                // Reached only when the playback UI module exists; every channel box click then
                // goes through the same update as a selection made with bIsSetAtInitView true.
                UpdateSelectedDevSpeedMode(true, ref objPlaybackUICtrlModule);
            }
            catch (Exception objException) {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        #endregion
    }
}

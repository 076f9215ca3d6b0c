/*
 * Holds the bindable state of the live control panel: volumes, which control panels the focused
 * device supports, and the panel and grid page numbers. The static part keeps the live grid's page
 * list and the cruise loop length. Both are guarded by _objLivePagesLock and rebuilt from the grid
 * style's page count. Navigation methods read and write the current page through the singleton
 * instance. SetFocusChanAbility copies the focused device's abilities into the instance, then
 * hands the result to the client through static delegate fields. Every delegate is optional and
 * skipped while unset.
 */
using System;
using System.Collections.ObjectModel;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.MVVM;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    /// <summary>
    /// Bindable state of the live control panel (volumes, which control pages show, page index).
    /// The client registers the handlers that switch its panels.
    /// </summary>
    public class LiveCtrlViewModule : IVYBaseMvvmModule
    {
        #region Delegates
        /// <summary>
        /// The bool result of this handler is not read by the code here.
        /// </summary>
        public delegate bool SwitchLiveCtrlUIFun(bool bIsPTZAvailable, bool bIsPTZGuardAvailable, bool bIsVisionAvailable, bool bIsWLightAvailable, bool bCanSetAudioVolume);
        /// <summary>
        /// The next-refresh time and the privilege are passed by ref, so the handler can update
        /// them. The shared refresh time keeps the handler's change for later focus calls.
        /// </summary>
        public delegate void SetFocusChanAbilityUIFun(int nDevOperateChan, string sDevUniqueKey, ref DateTime objNextForceRefreshTime, ref VMSLoginPrivilege nVMSLoginPrivilege);
        public delegate void SwitchLiveCtrlShowPageIndexFun(int nPageShowIndex, ref LiveCtrlShowFlags objAboutToShowFlags);
        public delegate void SwitchAIDetectModeFun(AIDetectMode nAIDetectMode);

        /// <summary>
        /// These stay null until the client assigns them; every call site uses ?. and skips an
        /// unset handler.
        /// </summary>
        public static SwitchLiveCtrlUIFun HandleSwitchLiveCtrlUIFun;
        public static SetFocusChanAbilityUIFun HandleSetFocusChanAbilityUIFun;
        public static SwitchLiveCtrlShowPageIndexFun HandleSwitchLiveCtrlShowPageIndexFun;
        public static SwitchAIDetectModeFun HandleSwitchAIDetectModeFun;
        #endregion

        #region Live pages
        /// <summary>
        /// One entry per page of the live grid (page number and its shown name).
        /// </summary>
        public static ObservableCollection<LivePageIndexInfo> _dicLivePageIndexInfos = new ObservableCollection<LivePageIndexInfo>();

        /// <summary>
        /// Pages the live cruise steps through, from page 1.
        /// </summary>
        private static int _nLiveCruiseLoopPages = 1;
        /// <summary>
        /// Taken by every method that changes the page list or _nLiveCruiseLoopPages, so a resize
        /// and a cruise change cannot interleave.
        /// </summary>
        private static readonly object _objLivePagesLock = new object();

        /// <summary>
        /// Until when a new focus on the same device channel does not set the operating device again.
        /// </summary>
        private static DateTime _objNextForceRefreshTime = DateTime.MinValue;
        #endregion

        #region Properties
        private int _nAudioVolume;
        /// <summary>
        /// Like every property below, the setter returns early on an equal value, so
        /// OnPropertyChanged fires only on a real change.
        /// </summary>
        public int _AudioVolume
        {
            get { return _nAudioVolume; }
            set
            {
                if (_nAudioVolume == value)
                {
                    return;
                }

                _nAudioVolume = value;
                OnPropertyChanged();
            }
        }

        private int _nSpeakerVolume;
        public int _SpeakerVolume
        {
            get { return _nSpeakerVolume; }
            set
            {
                if (_nSpeakerVolume == value)
                {
                    return;
                }

                _nSpeakerVolume = value;
                OnPropertyChanged();
            }
        }

        private int _nLiveCtrlPanelPageIndex;
        /// <summary>
        /// Index of the control panel page now shown; the total page count below is bound alongside
        /// it.
        /// </summary>
        public int _LiveCtrlPanelPageIndex
        {
            get { return _nLiveCtrlPanelPageIndex; }
            set
            {
                if (_nLiveCtrlPanelPageIndex == value)
                {
                    return;
                }

                _nLiveCtrlPanelPageIndex = value;
                OnPropertyChanged();
            }
        }

        private int _nLiveCtrlTotalPages;
        public int _LiveCtrlTotalPages
        {
            get { return _nLiveCtrlTotalPages; }
            set
            {
                if (_nLiveCtrlTotalPages == value)
                {
                    return;
                }

                _nLiveCtrlTotalPages = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsWhiteLightOrSirenUI;
        /// <summary>
        /// Set from the focused device as white light or siren linkage, so either ability shows the
        /// panel.
        /// </summary>
        public bool _IsWhiteLightOrSirenUI
        {
            get { return _bIsWhiteLightOrSirenUI; }
            set
            {
                if (_bIsWhiteLightOrSirenUI == value)
                {
                    return;
                }

                _bIsWhiteLightOrSirenUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsVisionUI;
        /// <summary>
        /// Set from the night-vision ability; SwitchLiveCtrlShowPageIndex passes it on as the
        /// vision panel flag.
        /// </summary>
        public bool _IsVisionUI
        {
            get { return _bIsVisionUI; }
            set
            {
                if (_bIsVisionUI == value)
                {
                    return;
                }

                _bIsVisionUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsVisionCtrlUI;
        /// <summary>
        /// Derived in SetFocusChanAbility: true when any of WDR, HDR, mirror or flip is supported.
        /// </summary>
        public bool _IsVisionCtrlUI
        {
            get { return _bIsVisionCtrlUI; }
            set
            {
                if (_bIsVisionCtrlUI == value)
                {
                    return;
                }

                _bIsVisionCtrlUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsSpeakerVolumeAvailable;
        public bool _IsSpeakerVolumeAvailable
        {
            get { return _bIsSpeakerVolumeAvailable; }
            set
            {
                if (_bIsSpeakerVolumeAvailable == value)
                {
                    return;
                }

                _bIsSpeakerVolumeAvailable = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsPresetUI;
        /// <summary>
        /// Together with the cruise flag, this decides whether the PTZ common panel shows.
        /// </summary>
        public bool _IsPresetUI
        {
            get { return _bIsPresetUI; }
            set
            {
                if (_bIsPresetUI == value)
                {
                    return;
                }

                _bIsPresetUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsPTZGuardUI;
        /// <summary>
        /// Set from IsUsePTZGuardRelated on the focused device, not from an ability flag.
        /// </summary>
        public bool _IsPTZGuardUI
        {
            get { return _bIsPTZGuardUI; }
            set
            {
                if (_bIsPTZGuardUI == value)
                {
                    return;
                }

                _bIsPTZGuardUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsCruiseUI;
        /// <summary>
        /// Set from the preset-cruise ability; cruise or preset also turns on the PTZ common panel.
        /// </summary>
        public bool _IsCruiseUI
        {
            get { return _bIsCruiseUI; }
            set
            {
                if (_bIsCruiseUI == value)
                {
                    return;
                }

                _bIsCruiseUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bCanSetAudioVolumeUI;
        /// <summary>
        /// Set from the talk-volume ability and passed on as _bHasAudioVolume.
        /// </summary>
        public bool _CanSetAudioVolumeUI
        {
            get { return _bCanSetAudioVolumeUI; }
            set
            {
                if (_bCanSetAudioVolumeUI == value)
                {
                    return;
                }

                _bCanSetAudioVolumeUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bAIFaceNeedDetectAge;
        public bool _AIFaceNeedDetectAge
        {
            get { return _bAIFaceNeedDetectAge; }
            set
            {
                if (_bAIFaceNeedDetectAge == value)
                {
                    return;
                }

                _bAIFaceNeedDetectAge = value;
                OnPropertyChanged();
            }
        }
        private bool _bIsVideoListFullScreen;
        public bool _IsVideoListFullScreen
        {
            get { return _bIsVideoListFullScreen; }
            set
            {
                if (_bIsVideoListFullScreen == value)
                {
                    return;
                }

                _bIsVideoListFullScreen = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsShowVideoCtrlToolBar;
        public bool _IsShowVideoCtrlToolBar
        {
            get { return _bIsShowVideoCtrlToolBar; }
            set
            {
                if (_bIsShowVideoCtrlToolBar == value)
                {
                    return;
                }

                _bIsShowVideoCtrlToolBar = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsWdrUI;
        public bool _IsWdrUI
        {
            get { return _bIsWdrUI; }
            set
            {
                if (_bIsWdrUI == value)
                {
                    return;
                }

                _bIsWdrUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsHdrUI;
        public bool _IsHdrUI
        {
            get { return _bIsHdrUI; }
            set
            {
                if (_bIsHdrUI == value)
                {
                    return;
                }

                _bIsHdrUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsMirrorUI;
        public bool _IsMirrorUI
        {
            get { return _bIsMirrorUI; }
            set
            {
                if (_bIsMirrorUI == value)
                {
                    return;
                }

                _bIsMirrorUI = value;
                OnPropertyChanged();
            }
        }

        private bool _bIsFlipUI;
        public bool _IsFlipUI
        {
            get { return _bIsFlipUI; }
            set
            {
                if (_bIsFlipUI == value)
                {
                    return;
                }

                _bIsFlipUI = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts at 1, which is also the fallback GetLiveCurrentPageNo uses when there is no
        /// instance.
        /// </summary>
        private int _nLiveCurrentPageNo = 1;
        /// <summary>
        /// Page of the live grid now shown, from 1.
        /// </summary>
        public int _LiveCurrentPageNo
        {
            get { return _nLiveCurrentPageNo; }
            set
            {
                if (_nLiveCurrentPageNo == value)
                {
                    return;
                }

                _nLiveCurrentPageNo = value;
                OnPropertyChanged();
            }
        }

        private AIDetectMode _nAIDetectMode = AIDetectMode.OFF;
        /// <summary>
        /// AI detection on live video; a change is handed to the client's switch handler.
        /// </summary>
        public AIDetectMode _AIDetectMode
        {
            get { return _nAIDetectMode; }
            set
            {
                if (_nAIDetectMode == value)
                {
                    return;
                }

                _nAIDetectMode = value;
                OnPropertyChanged();
                // The client's handler runs after the change notification, and only on a real
                // change, so setting the same mode again does not switch detection.
                HandleSwitchAIDetectModeFun?.Invoke(value);
            }
        }

        private string _sEBikeAIDetectNotice = string.Empty;
        /// <summary>
        /// Notice shown when the AI detection engine could not start.
        /// </summary>
        public string _EBikeAIDetectNotice
        {
            get { return _sEBikeAIDetectNotice; }
            set
            {
                // Uses string value equality, so assigning an equal text raises no notification.
                if (_sEBikeAIDetectNotice == value)
                {
                    return;
                }

                _sEBikeAIDetectNotice = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// The page list is filled at first use from the saved grid style.
        /// </summary>
        static LiveCtrlViewModule()
        {
            try
            {
                // The value is discarded; only the getter runs, before the page list is built.
                _ = LocalConfigHelper._LiveVideoListStyle;
                // Fills the page list once, when the type is first used.
                RefreshLivePageIndexInfos();
            }
            catch (Exception ex)
            {
                // An exception that left a static constructor would make the type unusable, so it
                // is caught and logged here.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The shared module; false when the singleton is not there.
        /// </summary>
        public static bool GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objLiveCtrlViewModule)
        {
            objLiveCtrlViewModule = null;
            try
            {
                // Null when either the singleton or its module is missing, which makes the method
                // return false.
                objLiveCtrlViewModule = LiveCtrlViewModuleSingleton.Instance?._objLiveCtrlViewModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objLiveCtrlViewModule != null;
        }

        #region Live pages
        /// <summary>
        /// Number of pages of the live grid in its current style.
        /// </summary>
        private static int GetLiveTotalPages()
        {
            int nTotalPages = 1;
            try
            {
                // Gets the number of windows one page holds in the current grid style.
                GlobalDefines.CalcLiveShownPageInfos(IVYPublishDefines._nLiveVideoListStyle, out int nOnePageWndNums);
                if (nOnePageWndNums > 0)
                {
                    // Ceiling division: with 64 windows and 9 per page, (64 + 8) / 9 = 8 pages,
                    // and the last page is partly filled.
                    nTotalPages = (IVYPublishDefines._nMaxLiveWnds + nOnePageWndNums - 1) / nOnePageWndNums;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Never below 1, even when the style gives zero windows per page or an exception
            // occurs.
            return nTotalPages < 1 ? 1 : nTotalPages;
        }

        /// <summary>
        /// Makes the page list follow the page count of the grid style (called on the UI thread,
        /// since the list is bound). Returns the page count.
        /// </summary>
        public static int RefreshLivePageIndexInfos()
        {
            // The count is computed outside the lock; only the list and the cruise count change
            // under it.
            int nTotalPages = GetLiveTotalPages();
            try
            {
                lock (_objLivePagesLock)
                {
                    // Removes from the end, so the pages that stay keep their numbers.
                    while (_dicLivePageIndexInfos.Count > nTotalPages)
                    {
                        _dicLivePageIndexInfos.RemoveAt(_dicLivePageIndexInfos.Count - 1);
                    }

                    while (_dicLivePageIndexInfos.Count < nTotalPages)
                    {
                        // New pages are numbered Count + 1. Going from 3 to 5 pages adds pages 4
                        // and 5, each named by its number.
                        int nPageNo = _dicLivePageIndexInfos.Count + 1;
                        _dicLivePageIndexInfos.Add(new LivePageIndexInfo() { PageIndex = nPageNo, PageName = nPageNo.ToString() });
                    }

                    // A cruise loop longer than the new page count is cut back to it.
                    if (_nLiveCruiseLoopPages > nTotalPages)
                    {
                        _nLiveCruiseLoopPages = nTotalPages;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nTotalPages;
        }

        /// <summary>
        /// Shows page nPageNo (wrapped into 1..nLastPageNo) and returns it.
        /// </summary>
        private static int GotoPageNo(int nPageNo, int nLastPageNo)
        {
            try
            {
                // A last page below 1 is treated as 1, so the wrap always lands on a real page.
                if (nLastPageNo < 1)
                {
                    nLastPageNo = 1;
                }

                // The wrap is one step in either direction: with last page 4, page 5 becomes 1 and
                // page 0 becomes 4. Any page below 1, such as -3, also becomes 4.
                if (nPageNo > nLastPageNo)
                {
                    nPageNo = 1;
                }
                else if (nPageNo < 1)
                {
                    nPageNo = nLastPageNo;
                }

                // Without an instance the page is still computed and returned, but nothing is
                // shown.
                if (GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objLiveCtrlViewModule))
                {
                    objLiveCtrlViewModule._LiveCurrentPageNo = nPageNo;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nPageNo;
        }

        private static int GetLiveCurrentPageNo()
        {
            return GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objLiveCtrlViewModule) ? objLiveCtrlViewModule._LiveCurrentPageNo : 1;
        }

        /// <summary>
        /// Next page of the live grid (after the last comes the first).
        /// </summary>
        public static int GotoNextPageNo()
        {
            // The page list is refreshed first, so the wrap uses the current style's page count.
            return GotoPageNo(GetLiveCurrentPageNo() + 1, RefreshLivePageIndexInfos());
        }

        /// <summary>
        /// Previous page of the live grid (before the first comes the last).
        /// </summary>
        public static int GotoPrivPageNo()
        {
            return GotoPageNo(GetLiveCurrentPageNo() - 1, RefreshLivePageIndexInfos());
        }

        /// <summary>
        /// Next page of the cruise loop (pages 1..cruise pages).
        /// </summary>
        public static int LiveCruiseLoopGotoNo()
        {
            // The wrap limit is the smaller of the cruise length and the page count. With cruise 3
            // and page 3 shown, the next page is 1. A page past the loop, such as 5, also wraps to
            // 1.
            return GotoPageNo(GetLiveCurrentPageNo() + 1, Math.Min(_nLiveCruiseLoopPages, GetLiveTotalPages()));
        }

        /// <summary>
        /// One more page in the cruise loop, or all pages when bIsToMax.
        /// </summary>
        public static void AddLiveCruiseLoopPage(bool bIsToMax)
        {
            try
            {
                int nTotalPages = RefreshLivePageIndexInfos();
                lock (_objLivePagesLock)
                {
                    // Growing stops at the page count, and bIsToMax jumps straight to it.
                    _nLiveCruiseLoopPages = bIsToMax ? nTotalPages : Math.Min(_nLiveCruiseLoopPages + 1, nTotalPages);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// One page less in the cruise loop, or only the first page when bIsToMin.
        /// </summary>
        public static void MinusLiveCruiseLoopPage(bool bIsToMin)
        {
            try
            {
                lock (_objLivePagesLock)
                {
                    // Never below 1; bIsToMin sets it to 1 at once.
                    _nLiveCruiseLoopPages = bIsToMin ? 1 : Math.Max(_nLiveCruiseLoopPages - 1, 1);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The cruise runs while its loop holds more than one page.
        /// </summary>
        public static bool GetIsLiveCruiseAvailable()
        {
            try
            {
                // Uses the smaller of the two counts. With a cruise of 4 but only 2 pages the
                // cruise is available; with 1 page it is not.
                return Math.Min(_nLiveCruiseLoopPages, GetLiveTotalPages()) > 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }

        /// <summary>
        /// Hands the panels the live controls offer now to the client, for control page nPageShowIndex.
        /// </summary>
        public static void SwitchLiveCtrlShowPageIndex(int nPageShowIndex)
        {
            try
            {
                if (!GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objLiveCtrlViewModule))
                {
                    return;
                }

                // The flags are read from the instance, so SetFocusChanAbility must set them
                // before this runs.
                LiveCtrlShowFlags objAboutToShowFlags = new LiveCtrlShowFlags()
                {
                    _bIsShowCruisePanel = objLiveCtrlViewModule._IsCruiseUI,
                    _bIsShowGuardPanel = objLiveCtrlViewModule._IsPTZGuardUI,
                    _bIsShowPresetPanel = objLiveCtrlViewModule._IsPresetUI,
                    _bIsShowWLPanel = objLiveCtrlViewModule._IsWhiteLightOrSirenUI,
                    _bIsShowVisionPanel = objLiveCtrlViewModule._IsVisionUI,
                    _bHasAudioVolume = objLiveCtrlViewModule._CanSetAudioVolumeUI,
                };
                // The PTZ common panel shows when either the cruise panel or the preset panel
                // shows.
                objAboutToShowFlags._bIsShowPTZCommPanel = objAboutToShowFlags._bIsShowCruisePanel || objAboutToShowFlags._bIsShowPresetPanel;
                // The flags go by ref, so the handler may change them, but the changes are not
                // read back here.
                HandleSwitchLiveCtrlShowPageIndexFun?.Invoke(nPageShowIndex, ref objAboutToShowFlags);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// A live window got the focus: its device channel becomes the operating device, the
        /// control panels follow the device's abilities, and the shown panels refresh.
        /// </summary>
        public static void SetFocusChanAbility(int nDevOperateChan, string sDevUniqueKey)
        {
            try
            {
                // The privilege starts as visitor and is only given to the handler.
                VMSLoginPrivilege nVMSLoginPrivilege = VMSLoginPrivilege.Privilege_Visitor;
                // The handler runs before the device is looked up, so it runs even when the device
                // is not cached.
                HandleSetFocusChanAbilityUIFun?.Invoke(nDevOperateChan, sDevUniqueKey, ref _objNextForceRefreshTime, ref nVMSLoginPrivilege);

                CynoNia.SDK.DeviceInfo objDeviceInfo = SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey);
                // Without abilities or an instance, the panel flags keep the previous device's
                // values.
                if (objDeviceInfo?._objAbilities == null || !GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objModule))
                {
                    return;
                }

                CynoNia.SDK.DeviceAbilities objAbilities = objDeviceInfo._objAbilities;
                objModule._IsPresetUI = objAbilities._bPresetFlag;
                objModule._IsCruiseUI = objAbilities._bPresetCruiseFlag;
                objModule._IsPTZGuardUI = objDeviceInfo.IsUsePTZGuardRelated();
                objModule._IsWhiteLightOrSirenUI = objAbilities._bWhiteLightUIFlag || objAbilities._bSirenLinkageFlag;
                objModule._IsVisionUI = objAbilities._bNightVisionFlag;
                objModule._IsWdrUI = objAbilities._bWDRFlag;
                objModule._IsHdrUI = objAbilities._bHDRFlag;
                objModule._IsMirrorUI = objAbilities._bMirrorFlag;
                objModule._IsFlipUI = objAbilities._bFlipFlag;
                // Computed after the four flags above are set, so it uses the new device's values.
                objModule._IsVisionCtrlUI = objModule._IsWdrUI || objModule._IsHdrUI || objModule._IsMirrorUI || objModule._IsFlipUI;
                objModule._CanSetAudioVolumeUI = objAbilities._bTalkVolumeFlag;

                // The panel goes back to control page 1 with the updated flags.
                SwitchLiveCtrlShowPageIndex(1);
                // The client gets five grouped flags: PTZ means preset or cruise, and vision means
                // night vision or any image control.
                HandleSwitchLiveCtrlUIFun?.Invoke(objModule._IsPresetUI || objModule._IsCruiseUI, objModule._IsPTZGuardUI,
                    objModule._IsVisionUI || objModule._IsVisionCtrlUI, objModule._IsWhiteLightOrSirenUI, objModule._CanSetAudioVolumeUI);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

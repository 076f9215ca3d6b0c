using System;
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
        public delegate bool SwitchLiveCtrlUIFun(bool bIsPTZAvailable, bool bIsPTZGuardAvailable, bool bIsVisionAvailable, bool bIsWLightAvailable, bool bCanSetAudioVolume);
        public delegate void SetFocusChanAbilityUIFun(int nDevOperateChan, string sDevUniqueKey, ref DateTime objNextForceRefreshTime, ref VMSLoginPrivilege nVMSLoginPrivilege);
        public delegate void SwitchLiveCtrlShowPageIndexFun(int nPageShowIndex, ref LiveCtrlShowFlags objAboutToShowFlags);

        public static SwitchLiveCtrlUIFun HandleSwitchLiveCtrlUIFun;
        public static SetFocusChanAbilityUIFun HandleSetFocusChanAbilityUIFun;
        public static SwitchLiveCtrlShowPageIndexFun HandleSwitchLiveCtrlShowPageIndexFun;
        #endregion

        #region Properties
        private int _nAudioVolume;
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
        #endregion

        /// <summary>
        /// The shared module; false when the singleton is not there.
        /// </summary>
        public static bool GetLiveCtrlViewModuleInstance(out LiveCtrlViewModule objLiveCtrlViewModule)
        {
            objLiveCtrlViewModule = null;
            try
            {
                objLiveCtrlViewModule = LiveCtrlViewModuleSingleton.Instance?._objLiveCtrlViewModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objLiveCtrlViewModule != null;
        }
    }
}

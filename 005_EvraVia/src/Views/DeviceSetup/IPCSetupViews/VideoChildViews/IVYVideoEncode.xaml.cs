/*
 * Displays a device's video stream mode, resolution, bit rate and frame rate in four combo boxes
 * and writes the selected stream mode back. InitView stores the device and setup parameters once
 * and fills the combo box sources from the device's base information. HandleSetting either writes
 * the stream mode and rereads everything after one second, or only rereads. A read fetches the
 * stream mode and encode parameters and maps them to combo indexes on the UI thread. GetUICfgs
 * copies the chosen mode into _objVideoStreamModeInfos, the object the write sends, and choosing a
 * mode moves the resolution box to that mode's resolution.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Threading;

using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using CynoNia.Model.Wins;

using CyvaRia.Defines;

using CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    public partial class IVYVideoEncode : UserControl
    {
        /// <summary>
        /// _objVideoEncodeParams, _nMaxResolutionType, _objStreamEncodeParams,
        /// _objVideoStreamModeQueryInputs and _objVideoStreamModeInfos are created in the constructor.
        /// </summary>
        private bool _bIsInitedView;
        /// <summary>
        /// Device context passed by reference to the DevSetVideoBusiness calls, and its base
        /// information to EncodeParamConverter; set once by InitView.
        /// </summary>
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Shared setup options whose _bIsSaveConfigs chooses the save path in HandleSetting.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;
        /// <summary>
        /// 视频编码参数
        /// </summary>
        private VideoEncodeParams _objVideoEncodeParams = null;
        /// <summary>
        /// 设备支持的最大分辨率
        /// </summary>
        private ResolutionTypeInOrder _nMaxResolutionType;
        /// <summary>
        /// 码流编码界面选项列表
        /// </summary>
        private StreamEncodeParams _objStreamEncodeParams = null;
        /// <summary>
        /// 码流模式查询参数
        /// </summary>
        private VideoStreamModeQueryInputs _objVideoStreamModeQueryInputs = null;
        /// <summary>
        /// 码流模式信息
        /// </summary>
        private VideoStreamModeInfos _objVideoStreamModeInfos = null;

        /// <summary>
        /// Maps a stream mode index to its resolution. It is null until the encode-info read fills
        /// it, so HandleSwitchStreamMode does nothing before the first read.
        /// </summary>
        private Dictionary<int, ResolutionTypeInOrder> _dicResolutionsInOrder = null;

        public IVYVideoEncode()
        {
            _objVideoEncodeParams = new VideoEncodeParams();
            _nMaxResolutionType = ResolutionTypeInOrder.EMRT_6558x3024;
            _objStreamEncodeParams = new StreamEncodeParams();
            _objVideoStreamModeQueryInputs = new VideoStreamModeQueryInputs();
            _objVideoStreamModeInfos = new VideoStreamModeInfos();

            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void InitView(in SetupViewDevParams objDevParams,
                            ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                {
                    return;
                }
                _bIsInitedView = true;

                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                // InitViewUI reads _objDevParams, so it must run after the fields above are set.
                this.InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // On save, the caller receives the write's result, and the read-back one second
                // later uses throwaway variables so it refreshes the boxes without replacing that
                // result. Only what GetUICfgs last copied into _objVideoStreamModeInfos is
                // written, so GetUICfgs must run before this call to send the current selection.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    this.HandleSetVideoStreamInfos(ref nResult, ref sNotification);

                    int nTemp = 0;
                    string sTemp = string.Empty;
                    Thread.Sleep(1000);
                    this.HandleGetVideoStreamInfos(ref nTemp, ref sTemp);
                }
                else
                {
                    this.HandleGetVideoStreamInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                // Invoke runs on the UI thread and waits. bIsOK becomes true only if the lambda
                // finishes, since an exception inside it is rethrown here and caught below.
                this.Dispatcher.Invoke(() =>
                {
                    this._objVideoStreamModeInfos.streamMode = this.StreamModeSelection.SelectedIndex;
                    // No selection gives SelectedIndex -1, which is sent as mode 0.
                    if (this._objVideoStreamModeInfos.streamMode < 0)
                    {
                        this._objVideoStreamModeInfos.streamMode = 0;
                    }

                    bIsOK = true;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsOK;
        }

        private void InitViewUI()
        {
            try
            {
                // The dictionaries are filled before binding, so each box can open on its first
                // entry.
                this.ResetDictionaryBinding();

                BitRateSelection.ItemsSource = this._objStreamEncodeParams._dicBitRate;
                BitRateSelection.SelectedValuePath = "Key";
                BitRateSelection.DisplayMemberPath = "Value";
                BitRateSelection.SelectedIndex = 0;

                ResolutionSelection.ItemsSource = this._objStreamEncodeParams._dicResolution;
                ResolutionSelection.SelectedValuePath = "Key";
                ResolutionSelection.DisplayMemberPath = "Value";
                ResolutionSelection.SelectedIndex = 0;

                FrameRateSelection.ItemsSource = this._objStreamEncodeParams._dicFrameRate;
                FrameRateSelection.SelectedValuePath = "Key";
                FrameRateSelection.DisplayMemberPath = "Value";
                FrameRateSelection.SelectedIndex = 0;

                StreamModeSelection.ItemsSource = _objStreamEncodeParams._dicStreamType;
                StreamModeSelection.SelectedValuePath = "Key";
                StreamModeSelection.DisplayMemberPath = "Value";
                // The stream mode starts unselected until a read sets it from the device.
                StreamModeSelection.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void ResetDictionaryBinding()
        {
            try
            {
                if (_objStreamEncodeParams == null)
                {
                    return;
                }
                // If any dictionary is missing, nothing is filled and the boxes show whatever the
                // dictionaries already hold.
                if (_objStreamEncodeParams._dicBitRate == null ||
                    _objStreamEncodeParams._dicResolution == null ||
                    _objStreamEncodeParams._dicFrameRate == null ||
                    _objStreamEncodeParams._dicStreamType == null
                    )
                {
                    return;
                }

                // Dictionary.Add throws on a duplicate key, so the list is cleared first. After
                // clearing, the Count check below always passes, and keys 0 to 2 are the stream
                // mode indexes used by GetUICfgs and by reads.
                if (_objStreamEncodeParams._dicStreamType.Count > 0)
                {
                    _objStreamEncodeParams._dicStreamType.Clear();
                }
                if (_objStreamEncodeParams._dicStreamType.Count <= 0)
                {
                    _objStreamEncodeParams._dicStreamType.Add(0, LanguageDefines._objStreamQHD.ToString());
                    _objStreamEncodeParams._dicStreamType.Add(1, LanguageDefines._objStreamFHD.ToString());
                    _objStreamEncodeParams._dicStreamType.Add(2, LanguageDefines._objStreamHD.ToString());
                }

                // Fills the resolution and bit rate lists from the device's base information.
                EncodeParamConverter.InitMainResolutionNBitRate(
                        ref _objDevParams._objDeviceInfo._objBaseInfos,
                        ref _objStreamEncodeParams._dicResolution,
                        ref _objStreamEncodeParams._dicBitRate,
                        out ResolutionTypeInOrder nMaxResolutionType,
                        out bool bIsNeedSortDows
                        );

                // Frame rates use the default maximum of 30.
                this.ResetFrameRateBinding();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void ResetFrameRateBinding(int nMaxFrameRate = 30)
        {
            try
            {
                if (_objStreamEncodeParams == null || _objStreamEncodeParams._dicFrameRate == null)
                {
                    return;
                }

                // Clearing first avoids duplicate-key exceptions when the list is rebuilt.
                if (_objStreamEncodeParams._dicFrameRate.Count > 0)
                {
                    _objStreamEncodeParams._dicFrameRate.Clear();
                }
                // Key k holds the text k+1. With the default 30, key 0 shows "1" and key 29 shows
                // "30", so frame rate f sits at index f-1. A maximum of 0 or less leaves the list
                // empty.
                for(int k=0; k < nMaxFrameRate; k++)
                {
                    _objStreamEncodeParams._dicFrameRate.Add(k, ((k+1)).ToString());
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleGetVideoStreamInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objVideoStreamModeQueryInputs == null ||
                    _objVideoStreamModeInfos == null)
                {
                    return;
                }

                // Only channel 0 is queried.
                _objVideoStreamModeQueryInputs.channel = 0;

                DevSetVideoBusiness.HandleGetVideoStreamMode(ref nResult, ref sNotification,ref _objDevParams,ref _objVideoStreamModeQueryInputs,ref _objVideoStreamModeInfos);
                // A failed mode read stops here, leaving the encode parameters and the boxes
                // unchanged.
                if (nResult != 0)
                {
                    return;
                }

                // Also fills _nMaxResolutionType and replaces _dicResolutionsInOrder, which
                // HandleSwitchStreamMode reads.
                DevSetVideoBusiness.HandleGetVideoEncodeInfos(ref nResult, ref sNotification, ref _objDevParams,0, 
                                                              ref _objVideoEncodeParams, 
                                                              ref _nMaxResolutionType, out _dicResolutionsInOrder);

                int nFrameRate = 0;
                int nBitRate = 0;
                int nHeight = 0;
                
                // Values are copied into locals for the UI lambda. If no encode parameters are
                // present, zeros and this default resolution are used.
                ResolutionTypeInOrder nResolutionTypeInOrder = ResolutionTypeInOrder.EMRT_6558x3024;
                if (_objVideoEncodeParams != null)
                {
                    nFrameRate = _objVideoEncodeParams.curParam.frameRate;
                    nBitRate = _objVideoEncodeParams.curParam.bitRate;
                    int nWidth = _objVideoEncodeParams.curParam.w;
                    nHeight = _objVideoEncodeParams.curParam.h;
                    // Width and height become the ordered resolution type that
                    // EncodeParamConverter maps to a combo index.
                    VMSResolutionType.ConvertToResolutionTypeInOrder(nWidth, nHeight, out nResolutionTypeInOrder);
                }

                this.Dispatcher.Invoke(() =>
                {
                    this.StreamModeSelection.SelectedIndex = this._objVideoStreamModeInfos.streamMode;

                    EncodeParamConverter.SwitchStreamType(false, this._nMaxResolutionType, ref this._objStreamEncodeParams._dicStreamType);

                    EncodeParamConverter.GetResolutionIndex(nResolutionTypeInOrder, out JalvirexResolutionType jalvirexResolutionType);
                    DialogHelper.SelectComboBoxItemIndex(ref this.ResolutionSelection, (int)jalvirexResolutionType);

                    EncodeParamConverter.LocateNearestBitRate(nBitRate, ref this._objDevParams._objDeviceInfo._objBaseInfos, out int nBitRateIndex);
                    DialogHelper.SelectComboBoxItemIndex(ref this.BitRateSelection, nBitRateIndex);

                    // Frame rate f selects index f-1: 25 selects index 24, shown as "25", and a
                    // rate of 0 gives -1.
                    DialogHelper.SelectComboBoxItemIndex(ref this.FrameRateSelection, nFrameRate - 1);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSetVideoStreamInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                // Only the stream mode is written; the resolution, bit rate and frame rate boxes
                // are not sent from this class.
                if (_objVideoStreamModeInfos == null)
                {
                    return;
                }
                DevSetVideoBusiness.HandleSetVideoStreamMode(ref nResult, ref sNotification,ref _objDevParams,ref _objVideoStreamModeInfos);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSwitchStreamMode(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Does nothing until the first read fills the mode-to-resolution map.
                if (this._dicResolutionsInOrder == null || this._dicResolutionsInOrder.Count<=0)
                {
                    return;
                }


                int nStreamMode = this.StreamModeSelection.SelectedIndex;
                // A cleared selection (-1) or a mode missing from the map is ignored. Otherwise
                // only the resolution box moves, and _objVideoStreamModeInfos changes later, in
                // GetUICfgs.
                if (nStreamMode < 0 || !this._dicResolutionsInOrder.ContainsKey(nStreamMode))
                {
                    return;
                }

                EncodeParamConverter.GetResolutionIndex(this._dicResolutionsInOrder[nStreamMode],out JalvirexResolutionType jalvirexResolutionType);
                DialogHelper.SelectComboBoxItemIndex(ref this.ResolutionSelection, (int)jalvirexResolutionType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

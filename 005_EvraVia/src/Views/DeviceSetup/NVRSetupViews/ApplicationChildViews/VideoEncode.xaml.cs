/*
 * Backs a WPF settings panel that reads and writes the video encoding of one NVR channel stream:
 * resolution, bitrate, frame rate and main or sub stream. InitView stores the shared device and
 * setup parameters, then binds the combo boxes to the dictionaries held in _objStreamEncodeParams.
 * HandleVideoEncoderSetting does one of two things: it reads the device's current encoding and
 * stream capabilities through DevSetVideoBusiness and selects the matching combo entries, or it
 * saves _objCurrentVideoParam and reads back after a one-second pause. GetVideoEncodeUICfgs copies
 * the combo selections into _objCurrentVideoParam and converts the frame rate to the NVR SDK's
 * zero-based form. Once the control is loaded, a change in the channel list validates the channel
 * and passes the refresh to ApplicationSettingsView.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;



// ReSharper disable once CheckNamespace
namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    /// <summary>
    /// VideoEncode.xaml 的交互逻辑
    /// </summary>
    public partial class VideoEncode : UserControl
    {
        #region members

        //判断是否已加载完成界面
        private bool _bIsLoaded;

        //选中的码流类型
        private int _nSelectedStreamType;

        //清晰度设置集
        private Dictionary<int, ResolutionTypeInOrder> _dicResolutionsInOrder;

        //选择的 设备通道信息
        private NVRChannelInfo _objNVRChanInfo;

        //通道设置的 设备/IPC 参数
        private SetupViewDevParams _objDevParams;

        //设置界面公共参数
        private SetupViewCommonParams _objDevSetupParams;

        //当前视频参数
        private VideoEncodeCurrentParam _objCurrentVideoParam = new VideoEncodeCurrentParam();
        /// <summary>
        /// Holds the dictionaries that the resolution, bitrate, frame rate and stream combos are
        /// bound to. HandleGetVideoEncoderSetting clears and refills the resolution dictionary and
        /// may add bitrate and frame rate entries, so this object and the combos have to stay in
        /// step.
        /// </summary>
        private StreamEncodeParams _objStreamEncodeParams = new StreamEncodeParams();

        //码流类型
        private Dictionary<int, string> _dicStreamType = new Dictionary<int, string>();

        //NVR通道列表
        private ObservableCollection<NVRChannelInfos> _dicNVRChannels;

        #endregion


        #region constructor

        /// <summary>
        /// 初始化 音视频界面 实例化控件绑定 引用外部配置项
        /// </summary>
        public VideoEncode()
        {
            try
            {
            

                // Exceptions from building the XAML tree go to ExceptionHelper instead of being
                // thrown to the code that creates the control.
                InitializeComponent();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
        /// <summary>
        /// 中央设置界面初始化入口
        /// </summary>
        public void InitView(
            in SetupViewDevParams objDevParams,
            ref SetupViewCommonParams objSetupViewCommonParams,
            
            ref ObservableCollection<NVRChannelInfos> dicNVRChannels)
        {
            try
            {
                // These are stored for the get and save paths. Those paths read _objDevSetupParams
                // and _objDevParams without null checks, so InitView has to run before
                // HandleVideoEncoderSetting is called.
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _dicNVRChannels = dicNVRChannels;

                InitViewUI();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Binds every combo box on the UI thread and selects the first entry in each. The channel
        /// list displays ShowChannel and yields ChannelIndex; every other combo displays a
        /// dictionary Value and yields its Key.
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                //数据通道列表
                NVRChannelListUI.Dispatcher.Invoke(() =>
                {
                    NVRChannelListUI.ItemsSource = _dicNVRChannels;
                    NVRChannelListUI.SelectedValuePath = "ChannelIndex";
                    NVRChannelListUI.DisplayMemberPath = "ShowChannel";
                    // Index 0 makes the first channel the default, and that is the channel
                    // CheckNVRChanInfosBeforeGetConfigsUI validates until the user picks another.
                    NVRChannelListUI.SelectedIndex = 0;


                    //清晰度
                    ResollutionSelection.ItemsSource = _objStreamEncodeParams._dicResolution;
                    ResollutionSelection.SelectedValuePath = "Key";
                    ResollutionSelection.DisplayMemberPath = "Value";
                    ResollutionSelection.SelectedIndex = 0;


                    //码率模式
                    BitrateSelection.ItemsSource = _objStreamEncodeParams._dicBitRateMode;
                    BitrateSelection.SelectedValuePath = "Key";
                    BitrateSelection.DisplayMemberPath = "Value";
                    BitrateSelection.SelectedIndex = 0;

                    //帧率模式
                    FramerateSelection.ItemsSource = _objStreamEncodeParams._dicFrameRate;
                    FramerateSelection.SelectedValuePath = "Key";
                    FramerateSelection.DisplayMemberPath = "Value";
                    FramerateSelection.SelectedIndex = 0;

                    //码流类型
                    StreamSelection.ItemsSource = _objStreamEncodeParams._dicStreamType;
                    // StreamTypeInit, a few lines below, replaces this binding and points
                    // StreamSelection at the local _dicStreamType, which has keys 0 and 1.
                    StreamSelection.SelectedValuePath = "Key";
                    StreamSelection.DisplayMemberPath = "Value";
                    StreamSelection.SelectedIndex = 0;

                    //主子码流
                    StreamTypeInit();

                    //码率
                    BitrateInit();

                    //帧率
                    FrameRateInit();
                });

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }



        }

        /// <summary>
        /// 控制视频编码的设置与获取
        /// </summary>
        public void HandleVideoEncoderSetting(ref int nResult, ref string sNotification)
        {
            try
            {

                //获取 显示 视频编码 界面 信息
                if (_objDevSetupParams._bIsSaveConfigs == false)
                {
                    HandleGetVideoEncoderSetting(ref nResult, ref sNotification);
                }
                else
                {
                    //保存  视频编码 界面 信息
                    HandleSetVideoEncoderSetting(ref nResult, ref sNotification);

                    // The read-back uses its own result and notification variables, so the save's
                    // outcome is what reaches the caller.
                    int nResult2 = 0;
                    string sNotification2 = string.Empty;

                    //设置成功之后 刷新享界面
                    System.Threading.Thread.Sleep(1000);
                    // The read-back runs after a one-second blocking sleep on the calling thread,
                    // so the combos show what the device reports after the save rather than what
                    // was sent.
                    HandleGetVideoEncoderSetting(ref nResult2, ref sNotification2);
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        private void HandleSetVideoEncoderSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Sends _objCurrentVideoParam as it stands. It holds either the values built from
                // the device by the last read or the values GetVideoEncodeUICfgs took from the
                // combos, whichever ran later.
                DevSetVideoBusiness.HandleSetVideoEncodeInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objCurrentVideoParam);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 获取NVR通道视频编码设置
        /// </summary>
        /// <param name="nShowPage">界面</param>
        public bool CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu nShowPage, ref string sNotification)
        {

            var bIsLegalNVRChanInfos = false;

            try
            {
                // The stream index is captured here because HandleGetVideoEncoderSetting queries
                // the device using _nSelectedStreamType, not the combo. Index 0 is the main stream
                // and 1 the sub stream, following the keys StreamTypeInit adds.
                _nSelectedStreamType = StreamSelection.SelectedIndex;

                // GetSelectedNVRChan turns the list position into a channel for this page and
                // returns whether that channel is legal; _objNVRChanInfo receives its out value.
                bIsLegalNVRChanInfos =
                    ApplicationSettingsView.GetSelectedNVRChan(NVRChannelListUI.SelectedIndex, nShowPage, ref sNotification, out _objNVRChanInfo);

                // The check result goes to RefreshUIVisibility for the encoding detail grid on
                // both outcomes, so the grid's state follows the currently selected channel.
                DialogHelper.RefreshUIVisibility(EncodeDetailSettingsGrid, bIsLegalNVRChanInfos, false, 0.4);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Stays false if anything above threw, so callers treat an exception the same as an
            // illegal channel.
            return bIsLegalNVRChanInfos;
        }

        /// <summary>
        /// 获取 视频参数 UI 信息
        /// </summary>
        /// <returns></returns>
        public bool GetVideoEncodeUICfgs()
        {
            //码流类型
            var nStreamType = 0;

            //字符串解析成width height
            var w = 0;
            var h = 0;

            //码率
            var bitrate = 0;

            //帧率
            var frameRate = 0;

            // bIsReadOk is set at the end of the dispatcher delegate, and bIsLegal copies it only
            // after the parameters are written. An exception at any point therefore makes the
            // method return false.
            var bIsLegal = false;
            var bIsReadOk = false;

            try
            {
                // _nSelectedStreamType is updated here as well, so the read-back in
                // HandleVideoEncoderSetting after a save reads the stream that was just saved.
                _nSelectedStreamType = StreamSelection.SelectedIndex;

                //通道号
                var nChannel = _objDevParams._nOperateChannel;

                // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so the
                // locals it assigns are set before the lines after it copy them into
                // _objCurrentVideoParam.
                ResollutionSelection.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        nStreamType = StreamSelection.SelectedIndex;

                        // SelectedItem is unboxed to KeyValuePair<int, string>. With nothing
                        // selected it is null, the cast throws, and the inner catch leaves every
                        // value at 0.
                        var resolution = (KeyValuePair<int, string>)ResollutionSelection.SelectedItem;
                        var bitrateModel = (KeyValuePair<int, string>)BitrateSelection.SelectedItem;
                        var frameRateModel = (KeyValuePair<int, string>)FramerateSelection.SelectedItem;

                        // The resolution comes from the displayed text; for example "1280*720"
                        // gives w 1280 and h 720. The key is not used because in the capability
                        // path keys are ability indices, not sizes.
                        ParseResolution(resolution.Value, ref w, ref h);
                        // The bitrate is the dictionary key, which is the numeric rate; for
                        // example the "2M" entry gives 2*1024*1024 = 2097152.
                        bitrate = bitrateModel.Key;
                        // The frame rate comes from the text, not the key. FrameRateInit entries
                        // have key = shown rate - 1, while entries added for unlisted device rates
                        // use key = rate, so the text is the only form both kinds share.
                        frameRate = Convert.ToInt32(frameRateModel.Value);

                        // The NVR SDK counts frame rates from 0, so a shown rate of 25 is sent as
                        // 24. HandleGetVideoEncoderSetting adds the 1 back when it reads.
                        if (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR)
                        {
                            //对与NVR SDK 帧率是从0开始
                            frameRate--;
                        }

                        // If the resolution text does not parse, w or h stays 0 and the method
                        // returns false, but those zeroes are still written into
                        // _objCurrentVideoParam below.
                        bIsReadOk = w > 0 && h > 0;


                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });

                //获取参数
                _objCurrentVideoParam.stream = nStreamType;
                // The channel comes from _objDevParams._nOperateChannel, not from the position
                // selected in the channel list.
                _objCurrentVideoParam.channel = nChannel;
                _objCurrentVideoParam.frameRate = frameRate;
                _objCurrentVideoParam.bitRate = bitrate;
                _objCurrentVideoParam.w = w;
                _objCurrentVideoParam.h = h;
                // Set only when the inner read completed and gave a resolution.
                bIsLegal = bIsReadOk;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bIsLegal;
        }

        #region private Method

        /// <summary>
        /// 获取NVR通道视频编码设置
        /// </summary>
        /// <param name="nResult"> 返回函数执行结果</param>
        /// <param name="sNotification"> UI提示语言</param>
        private void HandleGetVideoEncoderSetting(ref int nResult, ref string sNotification)
        {
            int nSelectedIndex;

            try
            {
                var bFindFrameRate = false;
                var bFindBitrate = false;

                // -1 means no resolution position has been chosen yet; it falls back to 0 before
                // it is applied to the combo.
                nSelectedIndex = -1;

                var nStreamCapabilitiesRet = 0;
                NVRStreamAbilities objStreamAbilities = null;
                // Only the NVR device type asks for a stream capability set. For any other type
                // objStreamAbilities stays null and the resolution list comes from
                // objVideoEncodeParams.resolutions.
                if (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    //获取码流能力集
                    objStreamAbilities = new NVRStreamAbilities();
                    // The capability result goes into its own variable, so a failed capability
                    // query only switches to the fallback list and does not end the read.
                    // sNotification is shared with the next call, which may overwrite it.
                    DevSetVideoBusiness.HandleGetStreamCapability(ref nStreamCapabilitiesRet, ref sNotification, ref _objDevParams,
                        _nSelectedStreamType, _objDevParams._nOperateChannel, ref objStreamAbilities);
                }

                //获取码率 帧率等
                var resolutionType = ResolutionTypeInOrder.VIDEO_RESOLUTION_NULL;
                var objVideoEncodeParams = new VideoEncodeParams();
                // Reads the current encoding and the resolution list for the stream held in
                // _nSelectedStreamType. It also fills _dicResolutionsInOrder through its out
                // parameter.
                DevSetVideoBusiness.HandleGetVideoEncodeInfos(ref nResult, ref sNotification, ref _objDevParams,
                    _nSelectedStreamType, ref objVideoEncodeParams, ref resolutionType, out _dicResolutionsInOrder);

                // On a non-zero result every combo keeps its previous contents, and nResult
                // carries the failure back to the caller.
                if (nResult != 0 || objVideoEncodeParams == null)
                {
                    return;
                }

                // _objCurrentVideoParam is replaced by TranslateObject's result for curParam, so a
                // save with no GetVideoEncodeUICfgs call in between sends back what was read.
                _objCurrentVideoParam =
                    ObjPropertyHelper<VideoEncodeCurrentParam, VideoEncodeCurrentParam>
                        .TranslateObject(objVideoEncodeParams.curParam);


                // The dictionary is emptied before it is refilled, so entries from a previously
                // read channel or stream do not stay in the list.
                _objStreamEncodeParams._dicResolution.Clear();

                //低于谋值不需要提示
                var nMinRes = 200 * 1024;


                // Resolutions below 200*1024 = 204800 pixels are left out: 352*288 = 101376 is
                // skipped and 640*480 = 307200 is listed. The capability list is used when its
                // query succeeded with at least one entry; otherwise the resolutions from the
                // encode read are used.
                if (nStreamCapabilitiesRet == 0 && objStreamAbilities != null && objStreamAbilities.ability.Count > 0)
                {
                    //清晰度组合
                    for (var index = 0; index < objStreamAbilities.ability.Count; index++)
                    {
                        //分辨率解析
                        var w = 0;
                        var h = 0;
                        // Capability resolutions are strings such as "1920*1080". One that fails
                        // to parse keeps w and h at 0, and its product 0 falls below the limit, so
                        // the entry is skipped.
                        ParseVideoInfoFromString(objStreamAbilities.ability[index].resolution,
                            ref w, ref h);

                        //添加过滤规则
                        if (nMinRes > w * h)
                        {
                            // The combo position reached at the first filtered-out entry is kept
                            // as the selection, unless a listed resolution matching the current
                            // width and height replaces it later.
                            if (nSelectedIndex == -1)
                            {
                                // Count is the combo position the next listed entry would take;
                                // for example, after two sizes have been listed, a skipped one
                                // records 2.
                                nSelectedIndex = _objStreamEncodeParams._dicResolution.Count;
                            }

                            continue;
                        }

                        // Keys here are capability indices, so they have gaps wherever sizes were
                        // skipped. The text is stored exactly as the device sent it, and
                        // GetVideoEncodeUICfgs parses it again.
                        _objStreamEncodeParams._dicResolution.Add(
                            index,
                            objStreamAbilities.ability[index].resolution
                        );

                        //选中的清晰度
                        if (objVideoEncodeParams.curParam.w == w
                            && objVideoEncodeParams.curParam.h == h)
                        {
                            // Count - 1 is the combo position of the entry just added; once any
                            // size has been skipped, this differs from its key.
                            nSelectedIndex = _objStreamEncodeParams._dicResolution.Count - 1;
                        }
                    }
                }
                else
                {
                    //清晰度组合
                    var nIndex = 0;
                    var sResolution = string.Empty;
                    // In this branch nIndex counts only listed sizes, so keys run 0, 1, 2 with no
                    // gaps and each key equals its combo position. A skipped size records the
                    // current nIndex as the fallback position.
                    foreach (var item in objVideoEncodeParams.resolutions)
                    {

                        //添加过滤规则
                        if (nMinRes > item.w * item.h)
                        {
                            if (nSelectedIndex == -1)
                            {
                                nSelectedIndex = nIndex;
                            }

                            continue;
                        }

                        // The text uses the same w*h form as the capability strings, so
                        // ParseResolution can read entries from either branch.
                        sResolution = $"{item.w}*{item.h}";
                        _objStreamEncodeParams._dicResolution.Add(
                            nIndex,
                            sResolution
                        );

                        //选中的清晰度
                        if (objVideoEncodeParams.curParam.w == item.w
                            && objVideoEncodeParams.curParam.h == item.h)
                        {
                            nSelectedIndex = nIndex;
                        }

                        nIndex++;
                    }
                }


                //清晰度 默认选择的索引
                if (nSelectedIndex == -1)
                {
                    // Reached when no listed size matched the current one and no size was skipped;
                    // the first listed resolution is then selected.
                    nSelectedIndex = 0;
                }

                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        //清晰度
                        ResollutionSelection.ItemsSource = null;
                        // ItemsSource is set to null first because assigning the same dictionary
                        // reference again would not make the combo rebind to the refilled
                        // contents.
                        ResollutionSelection.ItemsSource = _objStreamEncodeParams._dicResolution;
                        ResollutionSelection.SelectedIndex = nSelectedIndex;

                        //码流类型
                        if (_nSelectedStreamType == 1)
                        {
                            // Only for the sub stream (index 1) is the bitrate list rebuilt with a
                            // cap. The cap is the first capability's bitRate string or, when there
                            // are no capabilities, the current bitrate, which BitrateReInit turns
                            // into a label. For the main stream the list keeps whatever it held
                            // before.
                            if (nStreamCapabilitiesRet == 0 && objStreamAbilities != null && objStreamAbilities.ability.Count > 0)
                            {
                                BitrateReInit(objStreamAbilities.ability[0].bitRate, 0);
                            }
                            else
                            {
                                // Passing null makes BitrateReInit map the integer; for example
                                // 1048576 becomes "1M". A value outside its table leaves the list
                                // unchanged.
                                BitrateReInit(null, objVideoEncodeParams.curParam.bitRate);
                            }

                            BitrateSelection.ItemsSource = null;
                            // Rebinding picks up the dictionary that BitrateReInit cleared and
                            // refilled.
                            BitrateSelection.ItemsSource = _objStreamEncodeParams._dicBitRateMode;
                        }

                        //解析出码率模式
                        var nBitrate = (ulong)objVideoEncodeParams.curParam.bitRate;

                        //码率模式
                        foreach (var item in BitrateSelection.Items)
                        {
                            //item must convert from  KeyValuePair<int, string>
                            if (((KeyValuePair<int, string>)item).Key == objVideoEncodeParams.curParam.bitRate)
                            {
                                // The match is by key against the device's bitrate value; for
                                // example 524288 selects "512K".
                                bFindBitrate = true;
                                BitrateSelection.SelectedItem = item;
                                break;
                            }
                        }

                        //SDK返回的码率在列表中 找不到 则新增 视频码率
                        if (!bFindBitrate)
                        {
                            // A device bitrate of 0 is shown as 4*1024*1024 = 4194304. Any other
                            // unlisted value, such as 3000000, is added under its own key with the
                            // label StringHelper builds for it.
                            if (nBitrate == 0)
                            {
                                //默认为4M
                                nBitrate = 4 * 1024 * 1024;
                            }

                            //解析为K码率
                            var sBitrate = StringHelper.ParseBitrateToString(nBitrate);
                            var model = new KeyValuePair<int, string>((int)nBitrate, sBitrate);
                            // The indexer adds or overwrites instead of throwing on an existing
                            // key. SelectedItem then receives a new pair with the same key and
                            // text as the stored entry.
                            _objStreamEncodeParams._dicBitRateMode[(int)nBitrate] = sBitrate;
                            BitrateSelection.SelectedItem = model;
                        }

                        var nFrameRate = objVideoEncodeParams.curParam.frameRate;
                        // Undoes the NVR SDK's zero-based count so the rate matches the displayed
                        // 1-30 text; for example, SDK value 24 selects "25".
                        if (_objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR)
                        {
                            //对与NVR SDK 帧率是从0开始
                            nFrameRate++;
                        }

                        //帧率模式
                        foreach (var item in FramerateSelection.Items)
                        {
                            // The comparison uses the text because FrameRateInit keys are one
                            // below the rate they display.
                            if (((KeyValuePair<int, string>)item).Value != nFrameRate.ToString()) continue;
                            bFindFrameRate = true;
                            FramerateSelection.SelectedItem = item;
                            break;
                        }

                        //SDK返回的帧率在 1-30 中 找不到 则新增 视频帧率
                        if (!bFindFrameRate)
                        {
                            // An unlisted rate such as 60 is added with key 60 and text "60".
                            // GetVideoEncodeUICfgs reads the text, so 60 goes back out, or 59
                            // after the NVR adjustment.
                            var nFrame = nFrameRate;
                            var model = new KeyValuePair<int, string>(nFrame, nFrame.ToString());
                            _objStreamEncodeParams._dicFrameRate[nFrame] = nFrame.ToString();
                            FramerateSelection.SelectedItem = model;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 字符串解析成width 与height
        /// </summary>
        /// <param name="str">str：640*480 为分辨率字符串</param>
        /// <param name="w">宽</param>
        /// <param name="h">高</param>
        private void ParseResolution(string str, ref int w, ref int h)
        {
            try
            {
                // Text without '*' has only one element, so reading the second one throws after w
                // has already been set, and the catch leaves h as the caller passed it. A null str
                // throws before either value is set.
                var vTmpArray = str.Split('*');
                if (vTmpArray == null)
                {
                    return;
                }

                w = Convert.ToInt32(vTmpArray[0]);
                h = Convert.ToInt32(vTmpArray[1]);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// 字符串解析成width 与height
        /// </summary>
        /// <param name="str">str：640*480 为分辨率字符串</param>
        /// <param name="w">宽</param>
        /// <param name="h">高</param>
        private void ParseVideoInfoFromString(string str, ref int w, ref int h)
        {
            try
            {
                // Parses the same w*h form as ParseResolution. Non-numeric parts throw, and the
                // catch leaves the out values unchanged or only w set.
                var tmp_array = str.Split('*');
                if (tmp_array.Length != 0)
                {
                    w = Convert.ToInt32(tmp_array[0]);
                    h = Convert.ToInt32(tmp_array[1]);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 主 子码流类型
        /// </summary>
        private void StreamTypeInit()
        {
            try
            {
                // Clearing first prevents a repeated InitView from throwing on the duplicate keys
                // 0 and 1.
                _dicStreamType.Clear();
                //主码流
                _dicStreamType.Add(0, LanguageDefines._objNVRMainStream.ToString());
                //辅码流
                _dicStreamType.Add(1, LanguageDefines._objNVRSubStream.ToString());
                // StreamSelection is re-pointed from _objStreamEncodeParams._dicStreamType to this
                // dictionary. Key 0 is the main stream and key 1 the sub stream, which is the one
                // HandleGetVideoEncoderSetting treats differently.
                StreamSelection.ItemsSource = _dicStreamType;
                StreamSelection.SelectedValuePath = "Key";
                StreamSelection.DisplayMemberPath = "Value";
                StreamSelection.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// 帧率初始化
        /// </summary>
        private void FrameRateInit()
        {
            try
            {
                _objStreamEncodeParams._dicFrameRate.Clear();
                //1-30帧 0-29 为1- 30帧
                for (var index = 0; index < 30; index++)
                {
                    // Keys 0-29 hold the texts "1" to "30", so key 24 displays "25".
                    _objStreamEncodeParams._dicFrameRate.Add(index, $"{index + 1}");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 视频码率初始化
        /// </summary>
        private void BitrateInit()
        {
            try
            {
                _objStreamEncodeParams._dicBitRateMode.Clear();
                // Default list from 4M down to 20K. Keys are the numeric rates; for example "512K"
                // is 512*1024 = 524288. BitrateReInit replaces this list when the sub stream is
                // read.
                _objStreamEncodeParams._dicBitRateMode.Add(4 * 1024 * 1024, "4M");
                _objStreamEncodeParams._dicBitRateMode.Add(2 * 1024 * 1024, "2M");
                _objStreamEncodeParams._dicBitRateMode.Add(1024 * 1024, "1M");
                _objStreamEncodeParams._dicBitRateMode.Add(512 * 1024, "512K");
                _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// 根据主码流的最大码率显示 码率列表
        /// </summary>
        /// <param name="sMaxBitRate"></param>
        private void BitrateReInit(string sMaxBitRate, int nMaxBitRate)
        {
            try
            {
                // A null label means the caller passed a number. Only the ten exact values below
                // get a label, for example 6*1024*1024 = 6291456 becomes "6M"; any other number
                // leaves the label null.
                if (sMaxBitRate == null)
                {
                    switch (nMaxBitRate)
                    {
                        case (8 * 1024 * 1024):
                            sMaxBitRate = "8M";
                            break;
                        case (6 * 1024 * 1024):
                            sMaxBitRate = "6M";
                            break;
                        case (4 * 1024 * 1024):
                            sMaxBitRate = "4M";
                            break;
                        case (2 * 1024 * 1024):
                            sMaxBitRate = "2M";
                            break;
                        case (1024 * 1024):
                            sMaxBitRate = "1M";
                            break;
                        case (512 * 1024):
                            sMaxBitRate = "512K";
                            break;
                        case (200 * 1024):
                            sMaxBitRate = "200K";
                            break;
                        case (100 * 1024):
                            sMaxBitRate = "100K";
                            break;
                        case (50 * 1024):
                            sMaxBitRate = "50K";
                            break;
                        case (20 * 1024):
                            sMaxBitRate = "20K";
                            break;
                    }
                }

                // Each known label rebuilds the list from that rate down to 20K, so the cap
                // becomes the first entry. A label matching none of them, null included, leaves
                // the dictionary as it was.
                if (sMaxBitRate == "8M")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(8 * 1024 * 1024, "8M");
                    _objStreamEncodeParams._dicBitRateMode.Add(6 * 1024 * 1024, "6M");
                    _objStreamEncodeParams._dicBitRateMode.Add(4 * 1024 * 1024, "4M");
                    _objStreamEncodeParams._dicBitRateMode.Add(2 * 1024 * 1024, "2M");
                    _objStreamEncodeParams._dicBitRateMode.Add(1024 * 1024, "1M");
                    _objStreamEncodeParams._dicBitRateMode.Add(512 * 1024, "512K");
                    _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "6M")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(6 * 1024 * 1024, "6M");
                    _objStreamEncodeParams._dicBitRateMode.Add(4 * 1024 * 1024, "4M");
                    _objStreamEncodeParams._dicBitRateMode.Add(2 * 1024 * 1024, "2M");
                    _objStreamEncodeParams._dicBitRateMode.Add(1024 * 1024, "1M");
                    _objStreamEncodeParams._dicBitRateMode.Add(512 * 1024, "512K");
                    _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "4M")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(4 * 1024 * 1024, "4M");
                    _objStreamEncodeParams._dicBitRateMode.Add(2 * 1024 * 1024, "2M");
                    _objStreamEncodeParams._dicBitRateMode.Add(1024 * 1024, "1M");
                    _objStreamEncodeParams._dicBitRateMode.Add(512 * 1024, "512K");
                    _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "2M")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(2 * 1024 * 1024, "2M");
                    _objStreamEncodeParams._dicBitRateMode.Add(1024 * 1024, "1M");
                    _objStreamEncodeParams._dicBitRateMode.Add(512 * 1024, "512K");
                    _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "1M")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(1024 * 1024, "1M");
                    _objStreamEncodeParams._dicBitRateMode.Add(512 * 1024, "512K");
                    _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "512K")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(512 * 1024, "512K");
                    _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "200K")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(200 * 1024, "200K");
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "100K")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(100 * 1024, "100K");
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "50K")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(50 * 1024, "50K");
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                    return;
                }

                if (sMaxBitRate == "20K")
                {
                    _objStreamEncodeParams._dicBitRateMode.Clear();
                    _objStreamEncodeParams._dicBitRateMode.Add(20 * 1024, "20K");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        #endregion

    

        #region UI events

        private void HandleRefreshNVRChanCfgs(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Events that arrive before HandleLoaded, or while the setup parameters report the
                // control as not loaded, are ignored. When _objDevSetupParams is null, the
                // null-conditional compares null with false, which is false, so only _bIsLoaded
                // guards that case.
                if (!_bIsLoaded || _objDevSetupParams?._bIsUserControlLoaded == false)
                {
                    return;
                }

                var sNotification = string.Empty;

                DeviceSetupMenu nDeviceSetupMenu = DeviceSetupMenu.NVRVideoEncode;

                // An illegal channel stops here, after CheckNVRChanInfosBeforeGetConfigsUI has
                // already updated the detail grid and _nSelectedStreamType.
                if (!CheckNVRChanInfosBeforeGetConfigsUI(nDeviceSetupMenu, ref sNotification))
                {
                    return;
                }

                // The refresh for the video encode page is passed to ApplicationSettingsView
                // instead of this method calling HandleVideoEncoderSetting itself.
                ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRVideoEncode, false);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }



      

        /// <summary>
        /// 首次加载完成 标识
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set once and never cleared in this class. From the first Loaded event on,
                // HandleRefreshNVRChanCfgs reacts to channel changes.
                _bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }


        #endregion
    }
}

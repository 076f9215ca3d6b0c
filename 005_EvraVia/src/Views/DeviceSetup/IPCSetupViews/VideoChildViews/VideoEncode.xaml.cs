/*
 * Builds a WPF panel for a device's main and sub video stream encoding settings and moves those
 * settings between the panel and the device. InitView runs once: it fills the shared option
 * dictionaries from the device model, then binds every ComboBox to them as Key/Value pairs.
 * HandleSetting either sends the cached encode parameters and reads them back after a one-second
 * pause, or only reads them. The read fetches through DevSetVideoBusiness and then, through the
 * Dispatcher, selects the matching entries in the controls. GetUICfgs must run before a save,
 * because it copies the current selections into the parameter objects that the set path sends.
 * Selection handlers cascade: a stream type fills in resolution, bitrate, frame rate and GOP, and
 * a resolution rebuilds the frame-rate range and reapplies the bitrate mode.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    public partial class VideoEncode : UserControl
    {
        /// <summary>
        /// 是否已初始化视图
        /// </summary>
        private bool _bIsInitedView = false;
        /// <summary>
        /// 设备信息
        /// </summary>
        private SetupViewDevParams _objDevParams = null;
        /// <summary>
        /// 视频编码子模块公共参数
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;
        /// <summary>
        /// 是否需要自动修复5M或者30W的分辨率UUID
        /// </summary>
        private bool _bIsNeedAutoFix5MPResolution = false;
        /// <summary>
        /// 是否需要自动修复5M或者30W的分辨率的操作标志
        /// </summary>
        private bool _bIsAutoFix5MPResolutionFlag = false;
        /// <summary>
        /// 是否支持禁用修改主码流详情
        /// </summary>
        private bool _bIsNotPermitChgDetails = false;
        /// <summary>
        /// 是否展示子码流信息
        /// </summary>
        private bool _bDisplaySubStreamInfo = false;
        /// <summary>
        /// 是否开启夜视增强
        /// </summary>
        private int _nIsEnableNightVision = 0;
        /// <summary>
        /// 是否支持夜视增强
        /// </summary>
        private bool _bSupportEnchaneNightVison = false;
        /// <summary>
        /// 设备支持的最大分辨率
        /// </summary>
        private ResolutionTypeInOrder _nMaxResolutionType;
        /// <summary>
        /// 主码流编码类型
        /// </summary>
        private VideoEncodeType _objVideoEncodeType = null;
        /// <summary>
        /// 子码流编码类型
        /// </summary>
        private VideoEncodeType _objVideoEncodeSubType = null;
        /// <summary>
        /// 主码流编码参数
        /// </summary>
        private VideoEncodeParam _objVideoEncodeParam = null;
        /// <summary>
        /// 子码流编码参数
        /// </summary>
        private VideoEncodeParam _objVideoEncodeSubParam = null;
        /// <summary>
        /// 码流编码界面选项列表
        /// </summary>
        private StreamEncodeParams _objStreamEncodeParams = null;

        /// 主码流控件
        internal ComboBox StreamModeSelection;
        /// <summary>
        /// The panels and controls below are created in InitializeComponent. They are fields, not
        /// properties, so they can be passed by ref to DialogHelper.SelectComboBoxItemIndex. Each
        /// *Grid panel wraps one ComboBox so RefreshUIVisibility can hide or show that setting on
        /// its own, as GOPCheck and the LBR mode handling do.
        /// </summary>
        internal StackPanel FramerateGrid;
        internal ComboBox FrameRateSelection;
        internal ComboBox ResolutionSelection;
        internal StackPanel FrameIntervalGrid;
        internal ComboBox KeyFrameIntervalSelection;
        internal StackPanel BitrateGrid;
        internal ComboBox BitRateSelection;
        /// <summary>
        /// BitrateControler's selected position is stored directly as isVBR. Positions 0 and 1
        /// always exist; position 2 exists only when ResetDictionaryBinding added the LBR entry for
        /// the device model.
        /// </summary>
        internal ComboBox BitrateControler;
        /// <summary>
        /// The slider is loaded from lbrRatio when a stream type is shown and is truncated to int
        /// when read back; RefreshBitrateMode never changes it.
        /// </summary>
        internal Slider LBRRatioSlider;
        /// 子码流控件
        internal StackPanel SubStreamInfoPanel;
        /// <summary>
        /// Every sub-stream control lives inside SubStreamInfoPanel, so one visibility change hides
        /// all of them when the device reports no sub-stream info. Their values are read back only
        /// while _bDisplaySubStreamInfo is true.
        /// </summary>
        internal ComboBox SubStreamModeSelection;
        internal StackPanel SubFramerateGrid;
        internal ComboBox SubFrameRateSelection;
        internal ComboBox SubResolutionSelection;
        internal StackPanel SubFrameIntervalGrid;
        internal ComboBox SubKeyFrameIntervalSelection;
        internal StackPanel SubBitrateGrid;
        internal ComboBox SubBitRateSelection;
        internal StackPanel SubBitrateCtrlGrid;
        internal ComboBox SubBitrateControler;
        internal Slider SubLBRRatioSlider;
        /// 夜视增强
        internal CheckBox EnhanceNightVision;

        /// <summary>
        /// 视频编码模块构造器
        /// </summary>
        public VideoEncode()
        {
            // Night vision starts as supported. Only EnhanceNightVisionCheck clears it, and only
            // when device base info is available, so a view without that info keeps the setting
            // enabled and exchanges it with the device.
            this._bSupportEnchaneNightVison = true;
            // This is only a starting value. ResetDictionaryBinding overwrites it through
            // InitMainResolutionNBitRate when it gets that far, and SwitchStreamTypeUI uses
            // whichever value is present after each read.
            this._nMaxResolutionType = ResolutionTypeInOrder.Res_5MP_NoSub; //默认分辨率为5MP
            // The four encode objects start empty so that code running before the first read has
            // objects to dereference. HandleGetVideoStreamInfos replaces all four with the objects
            // returned through out parameters by DevSetVideoBusiness.
            this._objVideoEncodeType = new VideoEncodeType();
            this._objVideoEncodeSubType = new VideoEncodeType();
            this._objVideoEncodeParam = new VideoEncodeParam();
            this._objVideoEncodeSubParam = new VideoEncodeParam();
            // The dictionaries inside this object are the ItemsSource of every ComboBox and are
            // rebuilt in place. The object must therefore exist before InitViewUI binds them,
            // which is why it is created before InitializeComponent.
            this._objStreamEncodeParams = new CynoNia.Defines.DeviceDefines.StreamEncodeParams();
            try
            {
                // InitializeComponent builds the controls in code and attaches the
                // SelectionChanged handlers. If it throws, the error is reported and construction
                // finishes with whatever controls were created up to that point.
                InitializeComponent();//加载控件
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }

        }
        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="objDevParams">设备视图独立参数块</param>
        /// <param name="objSetupViewCommonParams">设备视图公共参数块</param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                // Only the first call does anything. Later calls keep the first device's parameter
                // blocks and bindings, even when different ones are passed.
                if (_bIsInitedView)
                {
                    return;
                }

                _bIsInitedView = true;
                // Both blocks must be stored before InitViewUI runs. ResetDictionaryBinding and
                // the model checks read device info through _objDevParams and stop early while it
                // is null, and every selection handler returns early until _objDevSetupParams
                // reports the control as loaded.
                this._objDevParams = objDevParams;
                this._objDevSetupParams = objSetupViewCommonParams;
                this.InitViewUI();//初始化视图UI
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 处理视图->设置项
        /// </summary>
        /// <param name="nResult">返回值</param>
        /// <param name="sNotification">提示信息</param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // _bIsSaveConfigs chooses between two paths: write and then verify by reading
                // back, or a plain read.
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    // This sends whatever GetUICfgs last copied from the controls into the cached
                    // type and parameter objects. Calling it without a prior GetUICfgs resends the
                    // values from the last read.
                    this.HandleSetVideoStreamInfos(ref nResult, ref sNotification);
                    // The read-back uses its own result and message, so the status returned to the
                    // caller is the one from the set, not from the verification read.
                    int nTmpResult = 0;
                    string sTmpNotification = string.Empty;
                    // The calling thread blocks for one second before re-reading. Control updates
                    // inside the read are marshalled with Dispatcher.Invoke, so if this ran on the
                    // UI thread the view would freeze for that second.
                    Thread.Sleep(1000);
                    // Re-reading refreshes the controls with what the device returns after the
                    // write, rather than with the values that were sent.
                    this.HandleGetVideoStreamInfos(ref nTmpResult, ref sTmpNotification);
                }
                else
                {
                    // Without a save, the caller's result and message receive the read status
                    // directly.
                    this.HandleGetVideoStreamInfos(ref nResult, ref sNotification);
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 获取UI参数是否成功
        /// </summary>
        public bool GetUICfgs()
        {
            // bIsOK stays false when reading the controls throws. GetStreamInfoCommandsFromUI
            // rethrows after reporting, so the assignment inside the delegate is skipped and this
            // method's catch handles the exception.
            bool bIsOK = false;
            try
            {
                // Dispatcher.Invoke runs the read on the control's own thread and waits for it, so
                // bIsOK is set before the return below.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // IsChecked is a nullable bool. Only an explicit true maps to 1, so an
                    // indeterminate or null state counts as disabled.
                    this._nIsEnableNightVision = this.EnhanceNightVision.IsChecked == true ? 1 : 0;

                    GetStreamInfoCommandsFromUI();
                    bIsOK = true;
                }));
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
            return bIsOK;
        }
        /// <summary>
        /// 初始化视图UI
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // The dictionaries must be filled before the ComboBoxes below are bound to them.
                // The two visibility checks that follow only need device info, not the lists.
                this.ResetDictionaryBinding();
                this.GOPCheck();
                this.EnhanceNightVisionCheck();

                //码率选择==绑定Items
                this.BitRateSelection.ItemsSource = this._objStreamEncodeParams._dicBitRate;
                this.BitRateSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.BitRateSelection.DisplayMemberPath = "Value";
                this.BitRateSelection.SelectedIndex = 0;
                this.SubBitRateSelection.ItemsSource = this._objStreamEncodeParams._dicSubBitRate;
                this.SubBitRateSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.SubBitRateSelection.DisplayMemberPath = "Value";
                this.SubBitRateSelection.SelectedIndex = 0;
                this.BitrateControler.ItemsSource = this._objStreamEncodeParams._dicBitRateMode;
                this.BitrateControler.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.BitrateControler.DisplayMemberPath = "Value";
                // BitrateControler has a SelectionChanged handler, so this selection reaches
                // HandleBitrateModeChg. That handler returns early unless _bIsUserControlLoaded is
                // set on the common parameters.
                this.BitrateControler.SelectedIndex = 0;
                // The main and sub mode boxes share one dictionary, so the LBR entry added for one
                // model range appears in both.
                this.SubBitrateControler.ItemsSource = this._objStreamEncodeParams._dicBitRateMode;
                this.SubBitrateControler.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.SubBitrateControler.DisplayMemberPath = "Value";
                this.SubBitrateControler.SelectedIndex = 0;
                //分辨率选择==绑定Items
                this.ResolutionSelection.ItemsSource = this._objStreamEncodeParams._dicResolution;
                this.ResolutionSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.ResolutionSelection.DisplayMemberPath = "Value";
                // Resolution and stream type start with no selection (-1). They receive real
                // values only when a read selects what the device reports, which also keeps their
                // handlers from acting on a placeholder choice.
                this.ResolutionSelection.SelectedIndex = -1;
                this.SubResolutionSelection.ItemsSource = this._objStreamEncodeParams._dicSubResolution;
                this.SubResolutionSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.SubResolutionSelection.DisplayMemberPath = "Value";
                this.SubResolutionSelection.SelectedIndex = -1;
                //帧率选择==绑定Items
                this.FrameRateSelection.ItemsSource = this._objStreamEncodeParams._dicFrameRate;
                this.FrameRateSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.FrameRateSelection.DisplayMemberPath = "Value";
                // Frame-rate key 0 displays "1", so position 0 preselects 1 fps until device
                // values arrive.
                this.FrameRateSelection.SelectedIndex = 0;
                //码流类型选择==绑定Items
                this.StreamModeSelection.ItemsSource = this._objStreamEncodeParams._dicStreamType;
                this.StreamModeSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.StreamModeSelection.DisplayMemberPath = "Value";
                this.StreamModeSelection.SelectedIndex = -1;
                this.SubStreamModeSelection.ItemsSource = this._objStreamEncodeParams._dicSubStreamType;
                this.SubStreamModeSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.SubStreamModeSelection.DisplayMemberPath = "Value";
                this.SubStreamModeSelection.SelectedIndex = -1;
                //GOP帧间隔大小选择==绑定Items
                this.KeyFrameIntervalSelection.ItemsSource = this._objStreamEncodeParams._dicFrameInterval;
                this.KeyFrameIntervalSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.KeyFrameIntervalSelection.DisplayMemberPath = "Value";
                // Position 0 holds key 10, the smallest interval offered, because keys 0 to 9 are
                // skipped when the list is built.
                this.KeyFrameIntervalSelection.SelectedIndex = 0;
                this.SubFrameRateSelection.ItemsSource = this._objStreamEncodeParams._dicSubFrameRate;
                this.SubFrameRateSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.SubFrameRateSelection.DisplayMemberPath = "Value";
                this.SubFrameRateSelection.SelectedIndex = 0;
                // The sub GOP box shares the main GOP dictionary, so both offer the same intervals
                // from 10 to 100.
                this.SubKeyFrameIntervalSelection.ItemsSource = this._objStreamEncodeParams._dicFrameInterval;
                this.SubKeyFrameIntervalSelection.SelectedValuePath = "Key"; //绑定难点：要预先指明Value与Display的属性映射关系，否则就直接绑定ToString
                this.SubKeyFrameIntervalSelection.DisplayMemberPath = "Value";
                this.SubKeyFrameIntervalSelection.SelectedIndex = 0;
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 夜视增强检验UI
        /// </summary>
        private void EnhanceNightVisionCheck()
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                // The null-conditional call leaves objDevBaseInfos null when no device parameters
                // are set. The early return then keeps the constructor's default of "supported".
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return;
                }

                // Night vision is offered for every model outside these two ranges. The resulting
                // flag also decides whether the read and write paths exchange the setting with the
                // device at all.
                this._bSupportEnchaneNightVison = !objDevBaseInfos.IsModel5000To6000() &&
                                                  !objDevBaseInfos.IsModel7000To8000();
                DialogHelper.RefreshUIVisibility(this.EnhanceNightVision, this._bSupportEnchaneNightVison);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// GOP设置检查
        /// </summary>
        private void GOPCheck()
        {
            try
            {
                DevBaseInfos objDevBaseInfos = null;
                // Without device info, both GOP panels keep their current visibility.
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return;
                }

                /// 特殊机型特殊处理
                /// 1、根据机型移除主码流部分配置项
                bool bIsNeedShow = !objDevBaseInfos.IsModel6000To7000() &&
                                   !objDevBaseInfos.IsModel8000To9000();
                /// 6000-7000Z，8000-9000Z不允许减小GOP帧间隔
                DialogHelper.RefreshUIVisibility(this.FrameIntervalGrid, bIsNeedShow);
                /// 2、根据机型移除子码流部分配置项
                DialogHelper.RefreshUIVisibility(this.SubFrameIntervalGrid, bIsNeedShow);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// UUID->重新绑定视频编码参数
        /// </summary>
        private void ResetDictionaryBinding()
        {
            try
            {
                // Both the option container and the device parameters are required. Except for the
                // two lists passed by ref to EncodeParamConverter, the dictionaries below are
                // cleared and refilled in place, so ComboBoxes bound to them keep the same
                // instances.
                if (this._objStreamEncodeParams == null ||
                    this._objDevParams == null)
                {
                    return;
                }
                DevBaseInfos objDevBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return;
                }
                // A null dictionary in this group stops the whole rebuild, and every list,
                // including the frame-rate lists, stays as it was.
                if (this._objStreamEncodeParams._dicBitRate == null ||
                    this._objStreamEncodeParams._dicResolution == null ||
                    this._objStreamEncodeParams._dicFrameRate == null ||
                    this._objStreamEncodeParams._dicStreamType == null ||
                    this._objStreamEncodeParams._dicSubStreamType == null ||
                    this._objStreamEncodeParams._dicFrameInterval == null)
                {
                    return;
                }

                /// 码流相关===========================
                ///
                /// 1、初始化画质等级列表
                EncodeParamConverter.InitMainResolutionNBitRate(ref objDevBaseInfos, ref this._objStreamEncodeParams._dicResolution, ref this._objStreamEncodeParams._dicBitRate, out this._nMaxResolutionType, out this._bIsAutoFix5MPResolutionFlag);
                /// 2、初始化子码流类型列表
                if (this._objStreamEncodeParams._dicSubStreamType.Count > 0)
                {
                    // By this point the main resolution and bitrate lists, the maximum resolution
                    // type and the 5MP auto-fix flag have all come from
                    // InitMainResolutionNBitRate. The lists that follow are fixed entries, except
                    // for the model-dependent LBR mode.
                    this._objStreamEncodeParams._dicSubStreamType.Clear();
                }
                if (this._objStreamEncodeParams._dicSubStreamType.Count <= 0)
                {
                    // Keys 0 to 3 match the list positions. This matters because the handlers read
                    // SelectedIndex as the stream type and use it to index param, and
                    // HandleStreamModeChg treats position 3 as the user-defined type.
                    this._objStreamEncodeParams._dicSubStreamType.Add(0, LanguageDefines._objStreamHD.ToString());
                    this._objStreamEncodeParams._dicSubStreamType.Add(1, LanguageDefines._objStreamBalance.ToString());
                    this._objStreamEncodeParams._dicSubStreamType.Add(2, LanguageDefines._objStreamSmooth.ToString());
                    this._objStreamEncodeParams._dicSubStreamType.Add(3, LanguageDefines._objStreamUserDefine.ToString());
                }
                /// 3、初始化码流类型列表
                if (this._objStreamEncodeParams._dicStreamType.Count > 0)
                {
                    this._objStreamEncodeParams._dicStreamType.Clear();
                }
                if (this._objStreamEncodeParams._dicStreamType.Count <= 0)
                {
                    // The main list gets the same four entries. SwitchStreamTypeUI later lets
                    // EncodeParamConverter.SwitchStreamType adjust this list for the device's
                    // maximum resolution type.
                    this._objStreamEncodeParams._dicStreamType.Add(0, LanguageDefines._objStreamHD.ToString());
                    this._objStreamEncodeParams._dicStreamType.Add(1, LanguageDefines._objStreamBalance.ToString());
                    this._objStreamEncodeParams._dicStreamType.Add(2, LanguageDefines._objStreamSmooth.ToString());
                    this._objStreamEncodeParams._dicStreamType.Add(3, LanguageDefines._objStreamUserDefine.ToString());
                }
                /// 4、初始化码率模式列表
                if (this._objStreamEncodeParams._dicBitRateMode.Count > 0)
                {
                    this._objStreamEncodeParams._dicBitRateMode.Clear();
                }
                // Each key equals its position. With 0 and 1 always present,
                // BitrateControler.SelectedIndex can be stored as isVBR without conversion.
                this._objStreamEncodeParams._dicBitRateMode.Add(0, LanguageDefines._objCBR.ToString());
                this._objStreamEncodeParams._dicBitRateMode.Add(1, LanguageDefines._objVBR.ToString());
                // LBR is added as key 2 only when device info exists and the model passes
                // IsModelBetween(5000, 6000, false). On every other model the mode list has two
                // entries, so the LBR branch of RefreshBitrateMode is not reached through the
                // list.
                if (this._objDevParams._objDeviceInfo != null &&
                    objDevBaseInfos.IsModelBetween(5000, 6000, false))
                {
                    this._objStreamEncodeParams._dicBitRateMode.Add(2, LanguageDefines._objLBR.ToString());
                }
                /// 3、初始化分辨率列表
                if (this._objStreamEncodeParams._dicSubResolution.Count > 0)
                {
                    this._objStreamEncodeParams._dicSubResolution.Clear();
                }
                if (this._objStreamEncodeParams._dicSubResolution.Count <= 0)
                {
                    // Sub resolution keys are 0, 1 and 3, with no key 2. They are device values
                    // rather than positions, which is why readers take the Key of the selected
                    // pair instead of its index.
                    this._objStreamEncodeParams._dicSubResolution.Add(0, "720P");
                    this._objStreamEncodeParams._dicSubResolution.Add(1, "VGA(640*480)");
                    this._objStreamEncodeParams._dicSubResolution.Add(3, "VGA(640*360)");
                }
                /// 4、初始化子码流码率
                if (this._objStreamEncodeParams._dicSubBitRate.Count > 0)
                {
                    this._objStreamEncodeParams._dicSubBitRate.Clear();
                }
                if (this._objStreamEncodeParams._dicSubBitRate.Count <= 0)
                {
                    // Each key is 1024 times the number in its label, for example 524288 = 512 ×
                    // 1024 for "512K". PreInitStreamInfosWithModel removes entries from this list
                    // by these same key values.
                    this._objStreamEncodeParams._dicSubBitRate.Add(524288, "512K");
                    this._objStreamEncodeParams._dicSubBitRate.Add(262144, "256K");
                    this._objStreamEncodeParams._dicSubBitRate.Add(204800, "200K");
                    this._objStreamEncodeParams._dicSubBitRate.Add(131072, "128K");
                    this._objStreamEncodeParams._dicSubBitRate.Add(102400, "100K");
                    this._objStreamEncodeParams._dicSubBitRate.Add(51200, "50K");
                    this._objStreamEncodeParams._dicSubBitRate.Add(20480, "20K");
                }
                /// 5、初始化GOP帧间隔
                if (this._objStreamEncodeParams._dicFrameInterval.Count > 0)
                {
                    this._objStreamEncodeParams._dicFrameInterval.Clear();
                }
                // The loop runs from 0 to 100 but skips 0 through 9. That leaves 91 entries whose
                // key and label are both the interval, from 10 to 100, so no offset is needed when
                // reading GOP back.
                for (int i = 0; i <= 100; i++)
                {
                    if (i <= 9)//删除GOP编码的值[0,9]
                    {
                        continue;
                    }
                    this._objStreamEncodeParams._dicFrameInterval.Add(i, i.ToString());
                }

                /// 帧率相关===========================
                ///
                /// 1、初始化帧率
                this.ResetFrameRateBinding();
                // Both frame-rate lists are first built with the default maximum of 30. The
                // resolution handlers rebuild them with model-specific limits whenever a
                // resolution is chosen while the control is loaded.
                this.ResetSubFrameRateBinding();

            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 主码流帧率的绑定
        /// </summary>
        /// <param name="nMaxFrameRate">最大帧率</param>
        private void ResetFrameRateBinding(int nMaxFrameRate = 30)
        {
            try
            {
                // Returns without touching the list if the container or its frame-rate dictionary
                // is missing.
                if (this._objStreamEncodeParams == null ||
                    this._objStreamEncodeParams._dicFrameRate == null)
                {
                    return;
                }

                if (this._objStreamEncodeParams._dicFrameRate.Count > 0)
                {
                    this._objStreamEncodeParams._dicFrameRate.Clear();
                }
                /// 主码流帧率绑定[1,2,3,...,nMaxFrameRate]
                for (int i = 0; i < nMaxFrameRate; i++)
                {
                    // Key i shows i + 1. With the default 30, the keys are 0 to 29 and the labels
                    // "1" to "30". Readers add 1 to the key to get fps, and the resolution handler
                    // clamps keys to nMaxFrameRate - 1. A maximum of 0 or less leaves the list
                    // empty.
                    this._objStreamEncodeParams._dicFrameRate.Add(i, (i + 1).ToString());
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 子码流帧率的绑定
        /// </summary>
        /// <param name="nMaxFrameRate">最大帧率</param>
        private void ResetSubFrameRateBinding(int nMaxFrameRate = 30)
        {
            try
            {
                if (this._objStreamEncodeParams == null ||
                    this._objStreamEncodeParams._dicSubFrameRate == null)
                {
                    return;
                }

                if (this._objStreamEncodeParams._dicSubFrameRate.Count > 0)
                {
                    this._objStreamEncodeParams._dicSubFrameRate.Clear();
                }
                ///子码流帧率绑定[1,2,3,...,nMaxFrameRate]
                for (int i = 0; i < nMaxFrameRate; i++)
                {
                    // Uses the same zero-based scheme as the main list. For example, a maximum of
                    // 15 gives keys 0 to 14 labelled "1" to "15".
                    this._objStreamEncodeParams._dicSubFrameRate.Add(i, (i + 1).ToString());
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }

        /// <summary>
        /// Shows the stored settings of one stream type, for either the main stream or the sub
        /// stream. It reads entry nStreamType of objVideoEncodeParam.param and selects the
        /// resolution, bitrate, frame rate, GOP, LBR ratio and bitrate mode in the matching set of
        /// controls. Stream types outside 0 to 3 return without change, including the -1 that
        /// appears while a ComboBox selection is cleared. param must hold an entry at that index,
        /// otherwise the indexer throws and the catch reports it.
        /// </summary>
        private void HandleStreamTypeChg(bool bIsMainStreamType, int nStreamType, ref VideoEncodeParam objVideoEncodeParam)
        {
            try
            {
                /// 预置条件
                DevBaseInfos objDevBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return;
                }
                if (nStreamType < 0 || 
                    nStreamType > 3)
                {
                    return;
                }
                /// 参数关联项
                int nTmpVal = objVideoEncodeParam.param[nStreamType].resolution;
                // nTmpVal keeps the stored resolution value. nResolution is set from what
                // LocateNearestResolution returns for that value against the bound dictionary, so
                // the selection follows the list, not the raw value.
                int nResolution = 0;
                int nBitRate = objVideoEncodeParam.param[nStreamType].bitRate;
                int nFramerate = objVideoEncodeParam.param[nStreamType].frameRate;
                int nGOP = objVideoEncodeParam.param[nStreamType].gop;
                int nIsVBR = objVideoEncodeParam.param[nStreamType].isVBR;
                /// <summary>
                /// 主码流详情（分辨率/码率/帧率）
                /// <summary>
                if (bIsMainStreamType)
                {
                    /// 分辨率============
                    nResolution = EncodeParamConverter.LocateNearestResolution(ref this._objStreamEncodeParams._dicResolution, nTmpVal);
                    // Resolution is selected before frame rate on purpose. When handlers are
                    // active, a resolution change rebuilds the frame-rate list and re-selects a
                    // clamped rate. The frame-rate selection below then applies the stored value
                    // on top.
                    DialogHelper.SelectComboBoxItemIndex(ref this.ResolutionSelection, nResolution);
                    /// 码率==============
                    EncodeParamConverter.LocateNearestBitRate(nBitRate, ref objDevBaseInfos, out int nLocIdx);
                    // The main bitrate selection comes from LocateNearestBitRate, using the device
                    // info, rather than from a lookup in the bound dictionary here.
                    DialogHelper.SelectComboBoxItemIndex(ref this.BitRateSelection, nLocIdx);
                    /// 帧率处理===========
                    DialogHelper.SelectComboBoxItemIndex(ref this.FrameRateSelection, nFramerate - 1);
                    /// GOP处理============
                    DialogHelper.SelectComboBoxItemIndex(ref this.KeyFrameIntervalSelection, nGOP);
                    // The LBR ratio is copied for every mode, not only LBR, so switching to LBR
                    // later shows the stored ratio.
                    this.LBRRatioSlider.Value = objVideoEncodeParam.param[nStreamType].lbrRatio;
                    // On models offered the LBR entry, the stored isVBR becomes the position
                    // directly (0, 1 or 2). Elsewhere any non-zero value becomes 1; for example, a
                    // stored 2 shows as the second entry, because only two entries exist there.
                    this.BitrateControler.SelectedIndex = this._objDevParams._objDeviceInfo != null && objDevBaseInfos.IsModelBetween(5000, 6000, false) ? nIsVBR : nIsVBR == 0 ? 0 : 1;
                }
                /// <summary>
                /// 子码流详情（分辨率/码率/帧率）
                /// <summary>
                else
                {
                    /// 分辨率============
                    nResolution = EncodeParamConverter.LocateNearestResolution(ref this._objStreamEncodeParams._dicSubResolution, nTmpVal);
                    // The sub stream uses the sub resolution dictionary. Before model-specific
                    // removals its keys are 0, 1 and 3.
                    DialogHelper.SelectComboBoxItemIndex(ref this.SubResolutionSelection, nResolution);
                    /// 码率==============
                    EncodeParamConverter.LocateNearestSubBitrate(nBitRate, ref objDevBaseInfos, out int nLocIdx);
                    // Sub bitrates go through LocateNearestSubBitrate, the device-aware lookup for
                    // the sub list.
                    DialogHelper.SelectComboBoxItemIndex(ref this.SubBitRateSelection, nLocIdx);
                    /// 帧率处理===========
                    DialogHelper.SelectComboBoxItemIndex(ref this.SubFrameRateSelection, nFramerate - 1);
                    /// GOP处理============
                    DialogHelper.SelectComboBoxItemIndex(ref this.SubKeyFrameIntervalSelection, nGOP);
                    this.SubLBRRatioSlider.Value = objVideoEncodeParam.param[nStreamType].lbrRatio;
                    // Uses the same mode-index rule as the main stream: the value is passed
                    // through on LBR-capable models and collapsed to 0 or 1 elsewhere.
                    this.SubBitrateControler.SelectedIndex = this._objDevParams._objDeviceInfo != null && objDevBaseInfos.IsModelBetween(5000, 6000, false) ? nIsVBR : nIsVBR == 0 ? 0 : 1;
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 设置编码UI参数(UI刷新)
        /// </summary>
        /// <param name="nMainStreamType">主码流编码类型</param>
        /// <param name="nSubStreamType">子码流编码类型</param>
        private void SetStreamEncodeUIParams(int nMainStreamType, int nSubStreamType)
        {
            try
            {
                // Model-specific pruning happens before any selection, so stored values are
                // matched against the reduced lists.
                this.PreInitStreamInfosWithModel();

                /// 刷新主码流类型
                this.StreamModeSelection.SelectedIndex = nMainStreamType;
                // Changing an index raises SelectionChanged, and the stream-mode handlers already
                // call HandleStreamTypeChg. The explicit calls below cover an unchanged index,
                // which raises no event, and the period before _bIsUserControlLoaded is set.
                this.SubStreamModeSelection.SelectedIndex = nSubStreamType;
                /// 刷新详情
                this.HandleStreamTypeChg(true, nMainStreamType, ref this._objVideoEncodeParam);
                this.HandleStreamTypeChg(false, nSubStreamType, ref this._objVideoEncodeSubParam);
                // The sub panel is shown or hidden after its values are set, following the flag
                // the last read returned from the device.
                DialogHelper.RefreshUIVisibility(SubStreamInfoPanel, this._bDisplaySubStreamInfo);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 预处理UI流信息
        /// </summary>
        private void PreInitStreamInfosWithModel()
        {
            try
            {
                // Requires both the option container and the device parameters. Without device
                // info nothing is pruned and the bitrate boxes are not re-bound.
                if (this._objStreamEncodeParams == null ||
                    this._objDevParams == null)
                {
                    return;
                }
                DevBaseInfos devBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref devBaseInfos);
                if (devBaseInfos == null)
                {
                    return;
                }
                string sModelName = devBaseInfos._objInfoInDb.Model.ToString();
                /// 机型：1000-2000，移除720P与2M,1M
                if (devBaseInfos.IsModel1000To2000())
                {
                    // Each removal is guarded by ContainsKey, so repeated reads leave an
                    // already-pruned list unchanged. Removed entries come back only when
                    // ResetDictionaryBinding rebuilds the lists, and that runs once per InitView.
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(0))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(0);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(1048576))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(1048576);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(2097152))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(2097152);
                    }
                }
                /// 机型：2000-3000，移除720P与640*480与640*360，512K、256K、128K
                else if (devBaseInfos.IsModel2000To3000())
                {
                    // The else-if chain applies only the first model range that matches.
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(0))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(0);
                    }
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(1))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(1);
                    }
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(3))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(3);
                    }
                    // For this range the removals by key take 524288 ("512K"), 262144 ("256K") and
                    // 131072 ("128K") out of the seven sub bitrates built in
                    // ResetDictionaryBinding, leaving 200K, 100K, 50K and 20K.
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(524288))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(524288);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(262144))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(262144);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(131072))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(131072);
                    }
                }
                /// 机型：3000-4000，移除720P与128K、2M
                else if (devBaseInfos.IsModel3000To4000())
                {
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(0))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(0);
                    }
                    // This range keeps 512K, 256K, 200K, 100K, 50K and 20K, losing only the 131072
                    // ("128K") entry.
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(131072))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(131072);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(2097152))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(2097152);
                    }
                }
                /// 机型：6000-7000，移除720P与2M、1M
                else if (devBaseInfos.IsModel6000To7000())
                {
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(7))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(7);
                    }
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(0))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(0);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(1048576))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(1048576);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(2097152))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(2097152);
                    }
                }
                /// 机型：7000-8000，移除1M2M
                else if (devBaseInfos.IsModel7000To8000())
                {
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(1048576))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(1048576);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(2097152))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(2097152);
                    }
                }
                /// 机型：8000-9000，移除1M2M
                else if (devBaseInfos.IsModel8000To9000())
                {
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(4))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(4);
                    }
                    if (this._objStreamEncodeParams._dicSubResolution.ContainsKey(7))
                    {
                        this._objStreamEncodeParams._dicSubResolution.Remove(7);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(1048576))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(1048576);
                    }
                    if (this._objStreamEncodeParams._dicSubBitRate.ContainsKey(2097152))
                    {
                        this._objStreamEncodeParams._dicSubBitRate.Remove(2097152);
                    }
                }
                /// 绑定码率
                this.BitRateSelection.ItemsSource = null;
                // A Dictionary raises no change notifications, and assigning the same reference
                // again is ignored. Clearing ItemsSource first forces each bitrate box to rebuild
                // its items from the pruned dictionary. It also drops the current selection, which
                // SetStreamEncodeUIParams restores right after.
                this.BitRateSelection.ItemsSource = this._objStreamEncodeParams._dicBitRate;
                this.SubBitRateSelection.ItemsSource = null;
                this.SubBitRateSelection.ItemsSource = this._objStreamEncodeParams._dicSubBitRate;
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 切换码流类型UI
        /// </summary>
        /// <param name="nMaxResolutionType">分辨率类型</param>
        private void SwitchStreamTypeUI(ResolutionTypeInOrder nMaxResolutionType)
        {
            try
            {
                // EncodeParamConverter.SwitchStreamType adjusts the main stream-type dictionary
                // for the device's maximum resolution type.
                EncodeParamConverter.SwitchStreamType(true, nMaxResolutionType, ref this._objStreamEncodeParams._dicStreamType);
                if (this.StreamModeSelection != null)
                {
                    // Setting -1 and then the old index raises SelectionChanged twice even when
                    // the index does not change, so HandleStreamModeChg runs again for the current
                    // type. The -1 pass only resets the edit flag and returns from
                    // HandleStreamTypeChg as out of range.
                    var tmp = this.StreamModeSelection.SelectedIndex;
                    this.StreamModeSelection.SelectedIndex = -1;
                    this.StreamModeSelection.SelectedIndex = tmp;
                }
                if (this.SubStreamModeSelection != null)
                {
                    // The same re-selection trick re-runs HandleSubStreamModeChg for the current
                    // sub type.
                    var tmp = this.SubStreamModeSelection.SelectedIndex;
                    this.SubStreamModeSelection.SelectedIndex = -1;
                    this.SubStreamModeSelection.SelectedIndex = tmp;
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 从UI刷新编码参数
        /// </summary>
        private void GetStreamInfoCommandsFromUI()
        {
            try
            {
                /// 主码流类型
                this._objVideoEncodeType.streamType = this.StreamModeSelection.SelectedIndex;
                /// 主码流分辨率
                int nTmpVal = ((KeyValuePair<int, string>)this.ResolutionSelection.SelectedItem).Key;
                // The selected stream type is the index into param, so only that type's entry is
                // overwritten; the other entries keep what the device last reported. Casting
                // SelectedItem throws when nothing is selected, and the catch reports that and
                // rethrows.
                this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].resolution = nTmpVal;
                if (this._bIsAutoFix5MPResolutionFlag)
                {
                    if (nTmpVal == (int)ResolutionTypeInOrder.Res_5MP_SubVGA || nTmpVal == (int)ResolutionTypeInOrder.Res_5MP_SubHD)
                    {
                        this._bIsNeedAutoFix5MPResolution = true;
                    }
                }
                /// 主码流码率
                nTmpVal = ((KeyValuePair<int, string>)this.BitRateSelection.SelectedItem).Key;
                this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].bitRate = nTmpVal;
                /// 主码流帧率
                nTmpVal = ((KeyValuePair<int, string>)this.FrameRateSelection.SelectedItem).Key + 1;
                // Frame-rate keys are zero-based, so key 24 becomes 25 fps. This is the inverse of
                // the nFramerate - 1 used when displaying.
                this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].frameRate = nTmpVal;
                /// 主码流GOP
                nTmpVal = ((KeyValuePair<int, string>)this.KeyFrameIntervalSelection.SelectedItem).Key;
                // GOP keys are the intervals themselves, 10 to 100, so no offset is applied.
                this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].gop = nTmpVal;
                /// 码率模式
                int nIsVBr = this.BitrateControler.SelectedIndex;
                // The mode is stored by position, which matches the mode dictionary's keys 0, 1
                // and, where present, 2.
                this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].isVBR = nIsVBr;
                // The cast truncates toward zero, so a slider value of 37.8 is stored as 37.
                this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].lbrRatio = (int)this.LBRRatioSlider.Value;

                /// 子码流类型
                if (this._bDisplaySubStreamInfo)
                {
                    // Sub values are collected only when the device reported sub-stream info.
                    // Otherwise the sub parameter object keeps the values from the last read, and
                    // those are what a save sends.
                    this._objVideoEncodeSubType.streamType = this.SubStreamModeSelection.SelectedIndex;
                    /// 子码流分辨率
                    nTmpVal = ((KeyValuePair<int, string>)this.SubResolutionSelection.SelectedItem).Key;
                    this._objVideoEncodeSubParam.param[this._objVideoEncodeSubType.streamType].resolution = nTmpVal;
                    /// 子码流码率
                    nTmpVal = ((KeyValuePair<int, string>)this.SubBitRateSelection.SelectedItem).Key;
                    this._objVideoEncodeSubParam.param[this._objVideoEncodeSubType.streamType].bitRate = nTmpVal;
                    /// 子码流帧率
                    nTmpVal = ((KeyValuePair<int, string>)this.SubFrameRateSelection.SelectedItem).Key + 1;
                    this._objVideoEncodeSubParam.param[this._objVideoEncodeSubType.streamType].frameRate = nTmpVal;
                    /// 子码流GOP
                    nTmpVal = ((KeyValuePair<int, string>)this.SubKeyFrameIntervalSelection.SelectedItem).Key;
                    this._objVideoEncodeSubParam.param[this._objVideoEncodeSubType.streamType].gop = nTmpVal;
                    /// 码率模式
                    nIsVBr = this.SubBitrateControler.SelectedIndex;
                    this._objVideoEncodeSubParam.param[this._objVideoEncodeSubType.streamType].isVBR = nIsVBr;
                    this._objVideoEncodeSubParam.param[this._objVideoEncodeSubType.streamType].lbrRatio = (int)this.SubLBRRatioSlider.Value;
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
                // Rethrowing after reporting lets GetUICfgs skip its success assignment and return
                // false.
                throw;
            }
        }
        /// <summary>
        /// 处理主码流分辨率变更
        /// </summary>
        private void HandleResolutionChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selection events raised while the view is being filled, before
                // _bIsUserControlLoaded is set, are ignored so they do not rebuild lists or
                // overwrite selections.
                if (this._objDevSetupParams == null ||
                    !this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }
                DevBaseInfos objDevBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return;
                }

                // Both selections are needed: the current frame-rate key is carried across the
                // rebuild, and the resolution key chooses the limit on some models.
                if (this.FrameRateSelection.SelectedItem == null ||
                    this.ResolutionSelection.SelectedItem == null)
                {
                    return;
                }
                if (this._objStreamEncodeParams == null ||
                    this._objStreamEncodeParams._dicFrameRate == null ||
                    this._objStreamEncodeParams._dicFrameRate.Count <= 0 ||
                    this._objStreamEncodeParams._dicResolution == null ||
                    this._objStreamEncodeParams._dicResolution.Count <= 0)
                {
                    return;
                }
                int nLastFrameRate = 0;
                int nTmp = 0;
                if (this.FrameRateSelection != null &&
                    this.FrameRateSelection.SelectedItem != null)
                {
                    nLastFrameRate = ((KeyValuePair<int, string>)this.FrameRateSelection.SelectedItem).Key;
                }
                if (this.ResolutionSelection != null &&
                    this.ResolutionSelection.SelectedItem != null)
                {
                    nTmp = ((KeyValuePair<int, string>)this.ResolutionSelection.SelectedItem).Key;
                }
                // 30 is the starting limit, and the branches below replace it. The 7006 to 7009
                // branch changes it only for resolution key 9, setting 20, and keeps 30 otherwise.
                // A model that matches no branch gets 25 from the final else.
                int nMaxFrameRate = 30;
                /// 3000-4000:HD(1-23fps)、TF(1-19fps)
                if (objDevBaseInfos.IsModel3000To4000())
                {
                    nMaxFrameRate = 23;
                    // A VMS device type other than the enum default replaces the limit with 19,
                    // here and in the later branches that test it. For example, 3000-4000 drops
                    // from 23 to 19, while the 9000-10000 branch rises from 15 to 19.
                    if (objDevBaseInfos._objDevFlagsFromVMS._nVMSDevType != default(VMSDevType))
                    {
                        nMaxFrameRate = 19;
                    }
                }
                /// 5000-6000:HD(1-25)/VGA(1-30)，TF720P(1-15)
                else if (objDevBaseInfos.IsModel5000To6000())
                {
                    // Resolution key 9 gives 15, keys 7 and 8 give 25, and any other key gives 30.
                    // For example, key 8 rebuilds the list with keys 0 to 24.
                    nMaxFrameRate = nTmp == 9 ? 15 : (nTmp == 7 || nTmp == 8 ? 25 : 30);
                }
                /// 6000-7000:HD(1-30fps)、TF(1-19fps)
                else if (objDevBaseInfos.IsModel6000To7000())
                {
                    nMaxFrameRate = 30;
                    if (objDevBaseInfos._objDevFlagsFromVMS._nVMSDevType != default(VMSDevType))
                    {
                        nMaxFrameRate = 19;
                    }
                }
                /// 8000-9000系列，HD(1-25fps)、TF(1-19fps)
                else if (objDevBaseInfos.IsModel8000To9000())
                {
                    nMaxFrameRate = 25;
                    if (objDevBaseInfos._objDevFlagsFromVMS._nVMSDevType != default(VMSDevType))
                    {
                        nMaxFrameRate = 19;
                    }
                }
                /// 9000-10000系列，HD(1-15fps)、TF(1-19fps)
                else if (objDevBaseInfos.IsModel9000To10000())
                {
                    nMaxFrameRate = 15;
                    if (objDevBaseInfos._objDevFlagsFromVMS._nVMSDevType != default(VMSDevType))
                    {
                        nMaxFrameRate = 19;
                    }
                }
                else if (objDevBaseInfos.IsModelBetween(7006, 7009, true))
                {
                    // This branch is tested only after the earlier model ranges fail to match,
                    // because the chain stops at the first match.
                    if (nTmp == 9)
                    {
                        nMaxFrameRate = 20;
                    }
                }
                /// 默认25fps
                else
                {
                    nMaxFrameRate = 25;
                }
                // Rebuilding clears the list, which is why the previous frame-rate key was
                // captured above, before this call.
                this.ResetFrameRateBinding(nMaxFrameRate);
                // Frame rate keys are zero-based (key k shows k+1), so a key is clamped to
                // nMaxFrameRate - 1, the last entry. With a maximum of 25 the last
                // key is 24.
                if (nLastFrameRate > nMaxFrameRate - 1)
                {
                    nLastFrameRate = nMaxFrameRate - 1;
                }
                // After the frame rate is restored, the bitrate mode is reapplied so that an LBR
                // selection re-picks its resolution-based bitrate for the new resolution.
                DialogHelper.SelectComboBoxItemIndex(ref this.FrameRateSelection, nLastFrameRate);

                /// 帧率发生改变自动恢复自定义码率
                this.RefreshBitrateMode();
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 处理子码流分辨率变更
        /// </summary>
        private void HandleSubResolutionChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Uses the same loaded-state guard as the main handler, so sub lists are not
                // rebuilt while values are being filled in.
                if (this._objDevSetupParams == null ||
                    !this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }
                DevBaseInfos objDevBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return;
                }

                if (this.SubFrameRateSelection == null || this.SubResolutionSelection == null)
                {
                    return;
                }
                if (this._objStreamEncodeParams == null)
                {
                    return;
                }
                if (this._objStreamEncodeParams._dicSubFrameRate == null ||
                    this._objStreamEncodeParams._dicSubFrameRate.Count <= 0 ||
                    this._objStreamEncodeParams._dicSubResolution == null ||
                    this._objStreamEncodeParams._dicSubResolution.Count <= 0)
                {
                    return;
                }
                int nLastFrameRate = 0;
                int nTmp = 0;
                if (this.SubFrameRateSelection != null &&
                    this.SubFrameRateSelection.SelectedItem != null)
                {
                    nLastFrameRate = ((KeyValuePair<int, string>)this.SubFrameRateSelection.SelectedItem).Key;
                }
                if (this.SubResolutionSelection != null &&
                    this.SubResolutionSelection.SelectedItem != null)
                {
                    nTmp = ((KeyValuePair<int, string>)this.SubResolutionSelection.SelectedItem).Key;
                }
                // 15 is the starting sub limit. The branches replace it, and models that match
                // none also end at 15.
                int nMaxFrameRate = 15;
                /// 3000-4000:D1(1-15fps)、VGA(1-10fps)
                if (objDevBaseInfos.IsModel3000To4000())
                {
                    // Sub resolution key 0 caps this range at 10 fps; other keys cap it at 15.
                    nMaxFrameRate = nTmp == 0 ? 10 : 15;
                }
                /// 5000-6000系列:VGA(1-20fps),QVGA(1-11fps)
                else if (objDevBaseInfos.IsModel5000To6000())
                {
                    // Key 0 caps at 11 and other keys at 20. For example, with key 0 the list is
                    // rebuilt as keys 0 to 10, and a previous key 14 is clamped to 10, shown as
                    // "11".
                    nMaxFrameRate = nTmp == 0 ? 11 : 20;
                }
                /// 6000-7000:(1-15fps)
                else if (objDevBaseInfos.IsModel6000To7000())
                {
                    nMaxFrameRate = 15;
                }
                /// 8000-9000系列，VGA(1-15fps)
                else if (objDevBaseInfos.IsModel8000To9000())
                {
                    nMaxFrameRate = 15;
                }
                /// 其它机型，VGA(1-20fps)
                else if (objDevBaseInfos.IsModelBetween(1001, 1053, true) || objDevBaseInfos.IsModelBetween(1111, 1113, true))
                {
                    // These two IsModelBetween ranges share a 20 fps cap for every sub resolution.
                    nMaxFrameRate = 20;
                }
                /// 默认VGA(1-15fps)
                else
                {
                    nMaxFrameRate = 15;
                }
                // Follows the same sequence as the main handler: capture the key, rebuild, clamp
                // to the last entry, then restore.
                ResetSubFrameRateBinding(nMaxFrameRate);
                if (nLastFrameRate > nMaxFrameRate - 1)
                {
                    nLastFrameRate = nMaxFrameRate - 1;
                }
                // Reapplying the sub bitrate mode afterwards lets an LBR selection re-pick the sub
                // bitrate for the new resolution.
                DialogHelper.SelectComboBoxItemIndex(ref this.SubFrameRateSelection, nLastFrameRate);
                /// 帧率发生改变自动恢复自定义码率
                this.RefreshSubBitrateMode();
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 主码流类型改变
        /// </summary>
        private void HandleStreamModeChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DeviceSetupModule objVideoSetupModule = null;
                // DeviceSetupModule holds the _CanChgMainVideoEncodeInfo flag written below.
                // Without it the handler does nothing, not even the detail refresh.
                if ((objVideoSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return;
                }
                if (this._objDevSetupParams == null ||
                    !this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (this.StreamModeSelection == null || this.ResolutionSelection == null)
                {
                    return;
                }
                if (this._objStreamEncodeParams == null)
                {
                    return;
                }
                if (this._objStreamEncodeParams._dicResolution == null ||
                    this._objStreamEncodeParams._dicResolution.Count <= 0)
                {
                    return;
                }

                /// 类型改变详情参数
                int nStreamType = this.StreamModeSelection.SelectedIndex;
                // Position 3 is the user-defined entry in the list built by
                // ResetDictionaryBinding, and selecting it always sets the flag to true. Any other
                // position, including -1, sets the flag to _bIsNotPermitChgDetails. Each read sets
                // that field to true outside the 6000-7000 and 8000-9000 ranges and to false
                // inside them, so only those two ranges get false for preset types.
                if (nStreamType == 3)
                {
                    if (objVideoSetupModule._CanChgMainVideoEncodeInfo == false)
                    {
                        objVideoSetupModule._CanChgMainVideoEncodeInfo = true;
                    }
                }
                else
                {
                    if (objVideoSetupModule._CanChgMainVideoEncodeInfo != this._bIsNotPermitChgDetails)
                    {
                        objVideoSetupModule._CanChgMainVideoEncodeInfo = this._bIsNotPermitChgDetails;
                    }
                }
                /// 主码流详情
                this.HandleStreamTypeChg(true, nStreamType, ref this._objVideoEncodeParam);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 子码流类型改变
        /// </summary>
        private void HandleSubStreamModeChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DeviceSetupModule objVideoSetupModule = null;
                if ((objVideoSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return;
                }
                if (this._objDevSetupParams == null ||
                    !this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                if (this.SubStreamModeSelection == null || this.SubResolutionSelection == null)
                {
                    return;
                }
                if (this._objStreamEncodeParams == null)
                {
                    return;
                }
                if (this._objStreamEncodeParams._dicSubResolution == null ||
                    this._objStreamEncodeParams._dicSubResolution.Count <= 0)
                {
                    return;
                }

                /// 类型改变详情参数
                int nStreamType = this.SubStreamModeSelection.SelectedIndex;
                // Applies the same rule to _CanChgSubVideoEncodeInfo for the sub stream.
                if (nStreamType == 3)
                {
                    if (objVideoSetupModule._CanChgSubVideoEncodeInfo == false)
                    {
                        objVideoSetupModule._CanChgSubVideoEncodeInfo = true;
                    }
                }
                else
                {
                    if (objVideoSetupModule._CanChgSubVideoEncodeInfo != this._bIsNotPermitChgDetails)
                    {
                        objVideoSetupModule._CanChgSubVideoEncodeInfo = this._bIsNotPermitChgDetails;
                    }
                }
                /// 子码流详情
                this.HandleStreamTypeChg(false, nStreamType, ref this._objVideoEncodeSubParam);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 刷新码率模式UI
        /// </summary>
        private void RefreshBitrateMode()
        {
            try
            {
                /// 预置条件
                DeviceSetupModule objVideoSetupModule = null;
                if ((objVideoSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return;
                }
                DevBaseInfos objDevBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return;
                }

                if (!this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }
                // Position 2 is the LBR entry, present only on models that received it in
                // ResetDictionaryBinding. In LBR mode the bitrate, frame-rate and GOP panels are
                // hidden, the shared module is flagged, and a bitrate is chosen from the main
                // resolution key.
                if (this.BitrateControler.SelectedIndex == 2)
                {
                    DialogHelper.RefreshUIVisibility(this.BitrateGrid, false, true);
                    DialogHelper.RefreshUIVisibility(this.FramerateGrid, false, true);
                    DialogHelper.RefreshUIVisibility(this.FrameIntervalGrid, false, true);
                    objVideoSetupModule._IsLBRMode = true;
                    int nConfigVal = 0;
                    // Casting SelectedItem throws when no resolution is selected. The catch
                    // reports it, but by then the panels are already hidden and the LBR flag set.
                    switch (((KeyValuePair<int, string>)this.ResolutionSelection.SelectedItem).Key)
                    {
                        case 8:
                        case 9:
                            nConfigVal = 6291456;
                            break;
                        case 7:
                            nConfigVal = 4194304;
                            break;
                        case 1:
                        case 3:
                            nConfigVal = 1048576;
                            break;
                        case 2:
                        case 4:
                            nConfigVal = 524288;
                            break;
                        case 0:
                            nConfigVal = 2097152;
                            break;
                    }
                    // A resolution key outside the cases leaves 0 here. The method then returns
                    // with the panels hidden and the LBR flag set, without changing the bitrate.
                    if (nConfigVal <= 0)
                    {
                        return;
                    }
                    /// 特殊处理
                    if (this._objDevParams._objDeviceInfo != null && objDevBaseInfos.IsModel8000To9000())
                    {
                        // On 8000-9000 models with device info the mapped value is adjusted:
                        // 524288 becomes 1048576, 1048576 becomes 1572864, and anything from
                        // 2097152 up becomes 2097152. For example, resolution key 8 selects
                        // 2097152 instead of 6291456.
                        if (nConfigVal >= 2097152)
                        {
                            DialogHelper.SelectComboBoxItemIndex(ref this.BitRateSelection, 2097152);
                        }
                        else if (nConfigVal == 1048576)
                        {
                            DialogHelper.SelectComboBoxItemIndex(ref this.BitRateSelection, 1572864);
                        }
                        else if (nConfigVal == 524288)
                        {
                            DialogHelper.SelectComboBoxItemIndex(ref this.BitRateSelection, 1048576);
                        }
                        else
                        {
                            DialogHelper.SelectComboBoxItemIndex(ref this.BitRateSelection, nConfigVal);
                        }
                    }
                    else
                    {
                        DialogHelper.SelectComboBoxItemIndex(ref this.BitRateSelection, nConfigVal);
                    }
                }
                else
                {
                    // Leaving LBR shows the three panels again and clears the shared flag. The
                    // bitrate selected while in LBR stays selected.
                    DialogHelper.RefreshUIVisibility(this.BitrateGrid, true, true);
                    DialogHelper.RefreshUIVisibility(this.FramerateGrid, true, true);
                    DialogHelper.RefreshUIVisibility(this.FrameIntervalGrid, true, true);
                    objVideoSetupModule._IsLBRMode = false;
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 处理码率模式改变
        /// </summary>
        private void HandleBitrateModeChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this._objDevSetupParams == null ||
                    !this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                /// 刷新码率模式
                this.RefreshBitrateMode();
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 刷新子码流码率模式UI
        /// </summary>
        private void RefreshSubBitrateMode()
        {
            try
            {
                /// 预置条件
                DeviceSetupModule objVideoSetupModule = null;
                if ((objVideoSetupModule = DeviceSetupModule.GetDeviceSetupModule()) == null)
                {
                    return;
                }
                if (!this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                // The sub stream gets the same LBR handling, keyed on the sub resolution, without
                // the device-info check the main version makes.
                if (this.SubBitrateControler.SelectedIndex == 2)
                {
                    DialogHelper.RefreshUIVisibility(this.SubBitrateGrid, false, true);
                    DialogHelper.RefreshUIVisibility(this.SubFramerateGrid, false, true);
                    DialogHelper.RefreshUIVisibility(this.SubFrameIntervalGrid, false, true);
                    objVideoSetupModule._IsSubLBRMode = true;
                    // Sub resolution keys 0, 1 and 3 select the 1048576 bitrate key and key 2
                    // selects 524288. Any other key changes no bitrate while the panels stay
                    // hidden.
                    switch (((KeyValuePair<int, string>)this.SubResolutionSelection.SelectedItem).Key)
                    {
                        case 0:
                        case 1:
                        case 3:
                            DialogHelper.SelectComboBoxItemIndex(ref this.SubBitRateSelection, 1048576);
                            break;
                        case 2:
                            DialogHelper.SelectComboBoxItemIndex(ref this.SubBitRateSelection, 524288);
                            break;
                    }
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(this.SubBitrateGrid, true, true);
                    DialogHelper.RefreshUIVisibility(this.SubFramerateGrid, true, true);
                    DialogHelper.RefreshUIVisibility(this.SubFrameIntervalGrid, true, true);
                    objVideoSetupModule._IsSubLBRMode = false;
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 处理子码流码率模式改变
        /// </summary>
        private void HandleSubBitrateModeChg(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this._objDevSetupParams == null ||
                    !this._objDevSetupParams._bIsUserControlLoaded)
                {
                    return;
                }

                ///刷新码率设置UI
                this.RefreshSubBitrateMode();
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 处理->获取视频编码命令
        /// </summary>
        /// <param name="nResult">获取结果</param>
        /// <param name="sNotification">警告信息</param>
        private int HandleGetVideoStreamInfos(ref int nResult, ref string sNotification)
        {
            // Holds the main resolution of the previously cached parameters, captured before the
            // read replaces them, so AutoFix5MPResolution can tell whether the device value
            // changed.
            int nLastResolution = 0;
            try
            {
                /// 预置条件
                DevBaseInfos objDevBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return nResult;
                }
                /// 获取夜视增强
                if (this._bSupportEnchaneNightVison)
                {
                    // The night-vision value is read only for models where EnhanceNightVisionCheck
                    // kept support enabled.
                    DevSetVideoBusiness.HandleGetDeFrame(ref nResult, ref sNotification, ref this._objDevParams, ref this._nIsEnableNightVision);
                }

                // Recomputed on every read. HandleStreamModeChg copies this value into the shared
                // module whenever a type other than position 3 is selected.
                this._bIsNotPermitChgDetails = !objDevBaseInfos.IsModel6000To7000() && !objDevBaseInfos.IsModel8000To9000();

                // The types are read first because the new main streamType indexes the previous
                // parameter list just below.
                DevSetVideoBusiness.HandleGetVideoEncodeType(ref nResult, ref sNotification, ref this._objDevParams, out this._objVideoEncodeType, out this._objVideoEncodeSubType);
                // The check guards the previous list. When it is null or too short for the type,
                // nLastResolution stays 0.
                if (this._objVideoEncodeParam.param != null && this._objVideoEncodeParam.param.Count > this._objVideoEncodeType.streamType)
                {
                    nLastResolution = this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].resolution;
                }
                // This call also returns _bDisplaySubStreamInfo, which decides whether sub values
                // are shown, read from the controls and sent.
                DevSetVideoBusiness.HandleGetVideoEncodeInfos(ref nResult, ref sNotification, ref this._objDevParams, out this._objVideoEncodeParam, out this._objVideoEncodeSubParam, out this._bDisplaySubStreamInfo);
                // The fix runs at most once per flag, because AutoFix5MPResolution clears the flag
                // first. When it writes, it does so before the controls are refreshed, and it
                // changes the cached value the refresh then displays.
                if (this._bIsAutoFix5MPResolutionFlag)
                {
                    this.AutoFix5MPResolution(nLastResolution, true);
                }

                // All control updates are marshalled to the UI thread and run in order:
                // stream-type list adjustment, then model pruning and selection, then the
                // night-vision checkbox.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.SwitchStreamTypeUI(this._nMaxResolutionType);
                    // A null type object falls back to stream type 0 for both streams.
                    int nMainType = this._objVideoEncodeType == null ? 0 : this._objVideoEncodeType.streamType;
                    int nSubType = this._objVideoEncodeSubType == null ? 0 : this._objVideoEncodeSubType.streamType;
                    this.SetStreamEncodeUIParams(nMainType, nSubType);
                    // Any value of 1 or more checks the box, matching the 1/0 mapping GetUICfgs
                    // uses when reading it back.
                    this.EnhanceNightVision.IsChecked = this._nIsEnableNightVision >= 1;
                }));
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
            // Returns the value the business calls left in nResult. The early exit for missing
            // device info returns the caller's value unchanged.
            return nResult;
        }
        /// <summary>
        /// 自动修复5M或者30W的分辨率
        /// </summary>
        /// <param name="nLastResoltion">获取前的分辨率</param>
        /// <param name="bIsCallAfterGetResolutionFunction">是否在获取分辨率之后调用</param>
        private void AutoFix5MPResolution(int nLastResoltion, bool bIsCallAfterGetResolutionFunction = true)
        {
            try
            {
                // The flag is cleared before any check, so a fix that is skipped or fails is not
                // retried until InitMainResolutionNBitRate sets the flag again.
                if (!this._bIsAutoFix5MPResolutionFlag)
                {
                    return;
                }
                this._bIsAutoFix5MPResolutionFlag = false;
                Thread.Sleep(100);
                /// 其次判断分辨率是否需要自动修复
                int nCurrResolution = this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].resolution;
                /// 获取之后调用时，如果前后分辨率一致，则无需修复，返回即可
                if (bIsCallAfterGetResolutionFunction && nLastResoltion == nCurrResolution)
                {
                    // After a read, an unchanged resolution means there is nothing to fix. For
                    // example, previous SubHD and device SubHD returns here.
                    return;
                }
                // Only the two 5MP sub-stream variants are swapped with each other. For example, a
                // read of Res_5MP_SubVGA becomes Res_5MP_SubHD and is sent; any other resolution
                // returns without writing.
                switch (nCurrResolution)
                {
                    case (int)ResolutionTypeInOrder.Res_5MP_SubHD:
                        nCurrResolution = (int)ResolutionTypeInOrder.Res_5MP_SubVGA;
                        break;
                    case (int)ResolutionTypeInOrder.Res_5MP_SubVGA:
                        nCurrResolution = (int)ResolutionTypeInOrder.Res_5MP_SubHD;
                        break;
                    default:
                        return;
                }
                /// 设置->自动适配分辨率
                int nResult = 0;
                string sNotification = string.Empty;
                // The swapped value goes into the cached main parameters first, so both the send
                // below and the later UI refresh use it. The send's result and message stay local
                // and are not reported to the caller.
                this._objVideoEncodeParam.param[this._objVideoEncodeType.streamType].resolution = nCurrResolution;
                DevSetVideoBusiness.HandleSetVideoEncodeInfos(this._bDisplaySubStreamInfo, ref nResult, ref sNotification, ref this._objDevParams, ref this._objVideoEncodeType, ref this._objVideoEncodeSubType, ref this._objVideoEncodeParam, ref this._objVideoEncodeSubParam);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
        }
        /// <summary>
        /// 处理->设置视频编码命令
        /// </summary>
        /// <param name="nResult">设置结果</param>
        /// <param name="sNotification">警告信息</param>
        private int HandleSetVideoStreamInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                /// 预置条件
                DevBaseInfos objDevBaseInfos = null;
                _objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
                if (objDevBaseInfos == null)
                {
                    return nResult;
                }
                /// 设置夜视增强
                if (this._bSupportEnchaneNightVison)
                {
                    // Night vision is sent first, and only for models that support it, using the
                    // value GetUICfgs last read from the checkbox.
                    DevSetVideoBusiness.HandleSetDeFrame(ref nResult, ref sNotification, ref this._objDevParams, this._nIsEnableNightVision);
                }

                /// 设置实时视频编码标志
                objDevBaseInfos.SetLiveNewEncodeFlag(this._objDevParams._nOperateChannel);
                // The live-encode flag is set on the operate channel before anything else is sent,
                // and encode types go to the device before the detailed parameters. Both calls
                // receive _bDisplaySubStreamInfo from the last read.
                DevSetVideoBusiness.HandleSetVideoEncodeTypes(this._bDisplaySubStreamInfo, ref nResult, ref sNotification, ref this._objDevParams, ref this._objVideoEncodeType, ref this._objVideoEncodeSubType);
                /// 设置视频编码详细参数
                DevSetVideoBusiness.HandleSetVideoEncodeInfos(this._bDisplaySubStreamInfo, ref nResult, ref sNotification, ref this._objDevParams, ref this._objVideoEncodeType, ref this._objVideoEncodeSubType, ref this._objVideoEncodeParam, ref this._objVideoEncodeSubParam);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er, true);
            }
            // nResult carries the status left by the last business call. The early return for
            // missing device info leaves it as the caller passed it.
            return nResult;
        }
        /// <summary>
        /// 构建视图控件
        /// </summary>
        private void InitializeComponent()
        {
            StackPanel objRootPanel = new StackPanel();

            /// 主码流
            this.StreamModeSelection = new ComboBox();
            this.StreamModeSelection.SelectionChanged += this.HandleStreamModeChg;
            objRootPanel.Children.Add(this.StreamModeSelection);

            this.FramerateGrid = new StackPanel();
            this.FrameRateSelection = new ComboBox();
            this.FramerateGrid.Children.Add(this.FrameRateSelection);
            objRootPanel.Children.Add(this.FramerateGrid);

            this.ResolutionSelection = new ComboBox();
            this.ResolutionSelection.SelectionChanged += this.HandleResolutionChg;
            objRootPanel.Children.Add(this.ResolutionSelection);

            this.FrameIntervalGrid = new StackPanel();
            this.KeyFrameIntervalSelection = new ComboBox();
            this.FrameIntervalGrid.Children.Add(this.KeyFrameIntervalSelection);
            objRootPanel.Children.Add(this.FrameIntervalGrid);

            this.BitrateGrid = new StackPanel();
            this.BitRateSelection = new ComboBox();
            this.BitrateGrid.Children.Add(this.BitRateSelection);
            objRootPanel.Children.Add(this.BitrateGrid);

            this.BitrateControler = new ComboBox();
            this.BitrateControler.SelectionChanged += this.HandleBitrateModeChg;
            objRootPanel.Children.Add(this.BitrateControler);

            this.LBRRatioSlider = new Slider();
            objRootPanel.Children.Add(this.LBRRatioSlider);

            /// 子码流
            this.SubStreamInfoPanel = new StackPanel();

            this.SubStreamModeSelection = new ComboBox();
            this.SubStreamModeSelection.SelectionChanged += this.HandleSubStreamModeChg;
            this.SubStreamInfoPanel.Children.Add(this.SubStreamModeSelection);

            this.SubFramerateGrid = new StackPanel();
            this.SubFrameRateSelection = new ComboBox();
            this.SubFramerateGrid.Children.Add(this.SubFrameRateSelection);
            this.SubStreamInfoPanel.Children.Add(this.SubFramerateGrid);

            this.SubResolutionSelection = new ComboBox();
            this.SubResolutionSelection.SelectionChanged += this.HandleSubResolutionChg;
            this.SubStreamInfoPanel.Children.Add(this.SubResolutionSelection);

            this.SubFrameIntervalGrid = new StackPanel();
            this.SubKeyFrameIntervalSelection = new ComboBox();
            this.SubFrameIntervalGrid.Children.Add(this.SubKeyFrameIntervalSelection);
            this.SubStreamInfoPanel.Children.Add(this.SubFrameIntervalGrid);

            this.SubBitrateGrid = new StackPanel();
            this.SubBitRateSelection = new ComboBox();
            this.SubBitrateGrid.Children.Add(this.SubBitRateSelection);
            this.SubStreamInfoPanel.Children.Add(this.SubBitrateGrid);

            this.SubBitrateCtrlGrid = new StackPanel();
            this.SubBitrateControler = new ComboBox();
            this.SubBitrateControler.SelectionChanged += this.HandleSubBitrateModeChg;
            this.SubBitrateCtrlGrid.Children.Add(this.SubBitrateControler);
            this.SubStreamInfoPanel.Children.Add(this.SubBitrateCtrlGrid);

            this.SubLBRRatioSlider = new Slider();
            this.SubStreamInfoPanel.Children.Add(this.SubLBRRatioSlider);

            objRootPanel.Children.Add(this.SubStreamInfoPanel);

            /// 夜视增强
            this.EnhanceNightVision = new CheckBox();
            objRootPanel.Children.Add(this.EnhanceNightVision);

            this.Content = objRootPanel;
        }
    }
}

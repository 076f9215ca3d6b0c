using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.Model.VMSHelper;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using EvraVia.ViewsModule;
using CynoNia.SDK;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.ApplicationChildViews
{
    /// <summary>
    /// ScreenDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenDisplay : UserControl
    {
        /// <summary>
        /// JalvirexNVR设备类型值
        /// </summary>
        private const int c_nJalvirexNVRDevTypeValue = 1001;

        /// <summary>
        /// 数据是否已经加载
        /// </summary>
        private bool _bIsLoaded = false;

        /// <summary>
        /// 设备信息
        /// </summary>
        private NVRChannelInfo _objNVRChanInfo = null;

        /// <summary>
        /// OSD的配置参数
        /// </summary>
        public NVROSDInfos _objOsdParams = new NVROSDInfos();

        /// <summary>
        /// 隐私遮挡的配置参数
        /// </summary>
        public NVRVideoMask _objPrivacyZoneParams = new NVRVideoMask();

        /// <summary>
        /// 是否支持隐私遮挡字典
        /// key:channel  0~
        /// value:bool
        ///           true:支持
        ///           false:不支持
        /// </summary>
        public Dictionary<int, bool> _dictSupportPrivacyZone = new Dictionary<int, bool>();

        /// <summary>
        /// 保存设备相关信息
        /// </summary>
        private SetupViewDevParams _objDevParams = null;

        /// <summary>
        /// 保存数据构建设备参数列表时所需的相关信息
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams = null;

        /// <summary>
        /// 播放器iPlayer Wnd句柄
        /// </summary>
        private IntPtr _ptrPlayerWndHandle = IntPtr.Zero;

        /// <summary>
        /// 当前设备解码通道数据信息
        /// </summary>
        private DevInfoInPlayer _objLiveDevChanInfos = new DevInfoInPlayer();

        /// <summary>
        /// 通道列表数据
        /// </summary>
        private ObservableCollection<NVRChannelInfos> _dicNVRChannels;
        /// <summary>
        /// 当前显示的分区多形选中框
        /// </summary>
        private ZoneSelectStyle _objMultiSelectZoneStyle = new ZoneSelectStyle(0, 4u);

        /// <summary>
        /// Builds the XAML tree; a failure in InitializeComponent is logged and swallowed, so the
        /// control object still exists afterwards.
        /// </summary>
        public ScreenDisplay()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // Every method here catches all exceptions and passes them to
                // ExceptionHelper.ExceptionParser with the same arguments instead of rethrowing,
                // so callers see failure only through return values, nResult or state left
                // unchanged.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region public
        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, ref ObservableCollection<NVRChannelInfos> dicNVRChannels)
        {
            try
            {
                // Keeps the caller's collection reference, not a copy, so later changes to that
                // ObservableCollection show in the bound channel list.
                _dicNVRChannels = dicNVRChannels;
                this._objDevParams = objDevParams;
                this._objDevSetupParams = objSetupViewCommonParams;

                if (null != this._objLiveDevChanInfos && null != objDevParams)
                {
                    // The play key pairs the operated channel with the device's unique key;
                    // _objLiveDevChanInfos is later passed to RefreshVideoAsBackground to draw the
                    // preview for that channel.
                    this._objLiveDevChanInfos.SetPlayKeyInfos(objDevParams._nOperateChannel, objDevParams._sDevUniqueKey);
                }

                // Must come after the three assignments above, because InitViewUI reads
                // _objDevSetupParams, _objDevParams and _dicNVRChannels.
                this.InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// UI中初始化仅需根据设备信息构规则 绑定数据即可
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // Dispatcher.Invoke runs the binding on the control's UI thread and waits for it,
                // so InitView can be called from another thread.
                NVRChannelListUI.Dispatcher.Invoke(() =>
                {
                    NVRChannelListUI.ItemsSource = this._dicNVRChannels;
                    // Both paths name properties of NVRChannelInfos: the list shows ShowChannel,
                    // and its selected value is ChannelIndex.
                    NVRChannelListUI.SelectedValuePath = "ChannelIndex";
                    NVRChannelListUI.DisplayMemberPath = "ShowChannel";
                    NVRChannelListUI.SelectedIndex = 0;

                    if (null != this._objMultiSelectZoneStyle)
                    {
                        // The single zone selector created with the control is placed in
                        // PrivacyZoneSet; GetPrivacyZoneUICfgs reads its rectangles and
                        // HandleGetOSDSetting redraws them.
                        this.PrivacyZoneSet.Children.Add(this._objMultiSelectZoneStyle);
                    }

                    // Position pickers are only offered for the JalvirexNVR type. For it, they are
                    // hidden unless the kit type is the one-channel one.
                    if (this._objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                    {
                        //FOS暂时无此参数：此处写死，后续设备支持需要根据传参来确认时间/通道名称的位置信息
                        //需求为：时间<通道名称
                        if (this._objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nDevKitType != DevKitType.DevNVROneChannle)
                        {
                            this.TimePosComboBox.RefreshUIVisibility(false);
                            this.NamePosComboBox.RefreshUIVisibility(false);       
                        }

                        //JALVIREX NVR Grid
                        this.IVYNVRSetOsdGrid.RefreshUIVisibility(true);
                    }
                    else
                    {
                        //IVY NVR Grid
                        this.IVYNVRSetOsdGrid.RefreshUIVisibility(false);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 检测是否已经选中了一个通道(NVR设备 显示OSD信息使用)
        /// </summary>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private bool GetChannelForOsdUI(DeviceSetupMenu nShowPage,ref string sNotification)
        {
            // Stays false when an exception is caught, so a failure looks to callers the same as
            // having no valid channel.
            bool bRet = false;
            
            try
            {
                int iSelectedNvrChannelIndex = this.NVRChannelListUI.SelectedIndex;
                if (null != this._objOsdParams)
                {
                    // Records the list index as the OSD channel; GetOsdUICfgs later overwrites it
                    // with _nOperateChannel before a save.
                    this._objOsdParams.channel= iSelectedNvrChannelIndex;
                }

                // GetSelectedNVRChan validates the index for the given page, fills sNotification
                // on failure and returns the channel's info in _objNVRChanInfo. OsdAvailableCheck
                // and HandleGetOSDSetting then read that field.
                bRet = ApplicationSettingsView.GetSelectedNVRChan(iSelectedNvrChannelIndex, nShowPage, ref sNotification, out this._objNVRChanInfo);

                //索引非法时隐藏OSD配置界面
                this.OsdDetailSettingsGrid.RefreshUIVisibility(bRet);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 获取隐私遮挡UI中的配置
        /// </summary>
        private void GetPrivacyZoneUICfgs()
        {
            try
            {
                // A channel not marked as supporting masks returns here and leaves pos untouched.
                // This includes any channel that has not been read yet.
                if (false == this.GetIfSupportPrivacyZone(this._objDevParams._nOperateChannel))
                {
                    return;
                }
                // pos is rebuilt from scratch; with masks disabled it stays empty, so
                // HandleSetPrivacyEnable sends no rectangle.
                this._objPrivacyZoneParams.pos.Clear();
                if (this._objPrivacyZoneParams.enable != 0)
                {
                    PrivacyZoneArea objAllPrivateZones = this._objMultiSelectZoneStyle.GetAllPrivateZones();
                    // Always copies exactly four rectangles, with slot i of each of the four
                    // coordinate arrays forming one rectangle, which matches the four slots
                    // HandleGetOSDSetting fills.
                    for (int i = 0; i < 4; ++i)
                    {
                        RetangleCoordinate objPrivateZone = new RetangleCoordinate
                        {
                            x1 = objAllPrivateZones.szXpos1[i],
                            x2 = objAllPrivateZones.szXpos2[i],
                            y1 = objAllPrivateZones.szYpos1[i],
                            y2 = objAllPrivateZones.szYpos2[i],
                        };
                        this._objPrivacyZoneParams.pos.Add(objPrivateZone);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 从UI中获取OSD设置,用于提交服务器
        /// </summary>
        private void GetOsdUICfgs()
        {
            try
            {
                int iEnableName = 0;
                int iEnableTime = 0;

                // osdType is a bit set: bit 0 shows the time and bit 1 shows the name. With both
                // boxes checked it becomes 0x2 + 1 = 3; with only the name checked it is 2.
                int nOsdType = 0;

                //CBox item which index is 0 should be given parameter "1"
                if (true == this.IsDisplayName.IsChecked.Value)
                {
                    nOsdType += 0x2;
                    iEnableName = 1;
                }

                if (true == this.IsDisplayTime.IsChecked.Value)
                {
                    nOsdType++;
                    iEnableTime = 1;
                }

                // enableName and enableTime repeat the two bits as separate 0/1 flags;
                // HandleGetOSDSetting reads both forms back.
                this._objOsdParams.osdType = nOsdType;
                this._objOsdParams.enableName = iEnableName;
                this._objOsdParams.enableTime = iEnableTime;

                const int c_nMask = 0x3;
                // dispPos packs two 2-bit positions: bits 0-1 hold the time position and bits 2-3
                // the name position. For time index 1 and name index 2 this gives 1 + (2 << 2) =
                // 9. The mask limits each index to 0..3, so a SelectedIndex of -1 becomes 3
                // instead of spilling into the other field.
                this._objOsdParams.dispPos = this.TimePosComboBox.SelectedIndex & c_nMask;
                this._objOsdParams.dispPos += (this.NamePosComboBox.SelectedIndex & c_nMask) << 2;

                // The operated channel replaces the list index stored by GetChannelForOsdUI, so
                // the save targets the channel the device parameters describe.
                this._objOsdParams.channel = this._objDevParams._nOperateChannel;
                // Everything after this return applies only to the JalvirexNVR device type: the channel
                // name and the privacy masks.
                if ((int)this._objDevSetupParams._nSDKDefinedDevType != c_nJalvirexNVRDevTypeValue)
                {
                    return;
                }

                //JALVIREX Device Customizes it
                string sOsdName = string.Empty;
                sOsdName = DisplayChannelName.Text.ToString();

                // The name is sent as Base64 of the UTF-8 bytes.
                this._objOsdParams.name = StringHelper.ToBase64String(Encoding.UTF8.GetBytes(sOsdName));

                int iChannel = 0;
                int isPrivacyEnable = 0;

                //分区设置，JALVIREX Cloud设备+狗头NVR3才支持分区（实际从Nag2321升级和回退Nag2321才是支持的）
                iChannel = _objDevParams._nOperateChannel;
                // Masks count as enabled only when the box is checked and the channel is marked as
                // supporting them; otherwise enable 0 is sent.
                isPrivacyEnable = EnablePrivacy.IsChecked.Value && GetIfSupportPrivacyZone(iChannel) ? 1 : 0;

                this._objPrivacyZoneParams.channel = this._objDevParams._nOperateChannel;
                this._objPrivacyZoneParams.enable = isPrivacyEnable;

                // Must follow the enable assignment above, because GetPrivacyZoneUICfgs reads
                // enable to decide whether to fill pos.
                GetPrivacyZoneUICfgs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 获取OSD设置
        /// </summary>
        private void HandleGetOSDSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Reads _objNVRChanInfo.protocol below, so GetChannelForOsdUI must have set
                // _objNVRChanInfo first. If it is null, the exception is caught and nothing is
                // read or bound.
                bool bSupportPrivacy = false;

                #region 是否支持隐私遮挡判断
                // Privacy masks are only tried for the JalvirexNVR device type and only when the
                // channel protocol is neither of the two excluded ones. Every other case skips the
                // privacy request completely.
                if ((int)this._objDevSetupParams._nSDKDefinedDevType == c_nJalvirexNVRDevTypeValue &&
                    this._objNVRChanInfo.protocol != (int)NVRChanProtocol.Onvif &&
                    this._objNVRChanInfo.protocol != (int)CynoNia.SDK.APICGINVR.JALVIREX_VMS_NVR
                    )
                {
                    bSupportPrivacy = true;
                }
                #endregion

                #region 获取OSD设置
                // The OSD read runs for every device type and sets nResult and sNotification for
                // the caller.
                DevSetVideoBusiness.HandleGetNVRDisplayInfos(ref nResult, ref sNotification, ref this._objDevParams, ref this._objOsdParams);
                #endregion

                #region 获取隐私遮挡参数
                if (bSupportPrivacy)
                {
                    int retVal = 0;
                    // The privacy read reports into its own retVal, so any failure other than
                    // not-supported never reaches nResult.
                    DevSetNVRChannelBusiness.HandleGetPrivacyEnable(ref retVal, ref this._objDevParams, ref this._objPrivacyZoneParams);

                    // NVR存在混合添加了多种协议的设备，需要兼容部分设备不支持隐私遮挡功能
                    // 在严格模式下，NVR返回-9以外错误值都不会通知外部依赖，这会导致整个OSD设置功能不可用
                    // 宽惰模式下，遇到NVR返回-9时，UI上隐藏隐私遮蔽功能，但刷新其余OSD设置功能
                    if (retVal == (int)ALVOVIA_RESULT.IVY_RESULT_NOT_SUPPORT)
                    {
                        // This replaces whatever result the OSD read above left in nResult.
                        nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                        bSupportPrivacy = false;
                    }
                }
                #endregion

                // All control updates run on the UI thread through Dispatcher.Invoke, which waits
                // for them to finish. A return inside the lambda ends only the lambda.
                this.Dispatcher.Invoke(() =>
                {
                    #region 绑定OSD数据至UI
                    // Decodes the bit set GetOsdUICfgs builds: osdType 3 checks both boxes, 2
                    // checks only the name and 1 checks only the time.
                    this.IsDisplayTime.IsChecked = ((_objOsdParams.osdType & 0x1) == 0x1);
                    this.IsDisplayName.IsChecked = (((_objOsdParams.osdType >> 1) & 0x1) == 0x1);

                    //狗头NVR该配置互斥
                    if (this._objOsdParams.enableTime > 0)
                    {
                        // The enable flags can only turn a box on, never off, so they matter only
                        // when osdType lacks that box's bit; enableTime is tested before
                        // enableName.
                        this.IsDisplayTime.IsChecked = true;
                    }
                    else if (this._objOsdParams.enableName > 0)
                    {
                        this.IsDisplayName.IsChecked = true;
                    }

                    //调整时间及通道名称的位置
                    //仅FOS NVR支持
                    if (this._objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                    {
                        const int c_nMask = 0x3;
                        // Reverses the packing in GetOsdUICfgs: dispPos 9 gives time index 9 & 3 =
                        // 1 and name index (9 >> 2) & 3 = 2.
                        int nTimePos = this._objOsdParams.dispPos & c_nMask;
                        int nNamePos = (this._objOsdParams.dispPos >> 2) & c_nMask;

                        this.TimePosComboBox.SelectedIndex = nTimePos;
                        this.NamePosComboBox.SelectedIndex = nNamePos;
                    }

                    //JalvirexNVR通道名称
                    if (null != this._objOsdParams.name && this._objOsdParams.name.Length > 0)
                    {
                        // The name arrives as Base64 of UTF-8 bytes, the same form GetOsdUICfgs
                        // sends. A null or empty name leaves the text box unchanged.
                        byte[] bytName = StringHelper.FromBase64String(this._objOsdParams.name);
                        string sName = Encoding.UTF8.GetString(bytName);
                        this.DisplayChannelName.Text = sName;
                    }

                    // Other device types stop here and leave the privacy controls and
                    // _dictSupportPrivacyZone as they were.
                    if ((int)this._objDevSetupParams._nSDKDefinedDevType != c_nJalvirexNVRDevTypeValue)
                    {
                        return;
                    }
                    #endregion

                    #region 隐私遮蔽设置
                    //JalvirexNVR独占
                    this.InsertSupportPrivacyDict(this._objOsdParams.channel, bSupportPrivacy);
                    // The flag just stored under this channel is what GetOsdUICfgs and
                    // HandleSetOSDSetting check later before reading or sending masks.
                    if (false == bSupportPrivacy)
                    {
                        this.EnablePrivacy.IsChecked = false;
                        this.EnablePrivacyGrid.RefreshUIVisibility(false);
                        return;
                    }
                    else
                    {
                        //展示隐私遮挡UI
                        this.EnablePrivacyGrid.RefreshUIVisibility(true);

                        // enable 0 unchecks the box and leaves the zone selector as it was.
                        if (0 == this._objPrivacyZoneParams.enable)
                        {
                            this.EnablePrivacy.IsChecked = false;
                        }
                        else
                        {
                            this.EnablePrivacy.IsChecked = true;
                            PrivacyZoneArea objArea = new PrivacyZoneArea();
                            int temp = 0;
                            // At most four rectangles are copied, into slots 0 to 3, and any
                            // beyond that are ignored. With fewer, the remaining slots keep what a
                            // new PrivacyZoneArea holds.
                            foreach (RetangleCoordinate item in this._objPrivacyZoneParams.pos)
                            {
                                if (temp >= 4)
                                {
                                    break;
                                }
                                objArea.szXpos1[temp] = item.x1;
                                objArea.szXpos2[temp] = item.x2;
                                objArea.szYpos1[temp] = item.y1;
                                objArea.szYpos2[temp] = item.y2;
                                temp++;
                            }
                            // Draws the device's current masks on the shared selector, which is
                            // where GetPrivacyZoneUICfgs reads them from on the next save.
                            this._objMultiSelectZoneStyle.ManualGenerateZones(objArea);
                        }
                    }
                    #endregion
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 设置OSD叠加信息
        /// </summary>
        private void HandleSetOSDSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                #region 设置OSD显示参数
                // The OSD write runs for every device type and sets nResult and sNotification.
                DevSetVideoBusiness.HandleSetNVRDisplayInfos(ref nResult, ref sNotification, ref this._objDevParams, ref this._objOsdParams);
                #endregion

                #region 设置隐私遮挡参数 
                // The mask is only sent for the JalvirexNVR type and only on channels marked as
                // supporting it. Its result overwrites nResult from the OSD save.
                if ((int)this._objDevSetupParams._nSDKDefinedDevType == c_nJalvirexNVRDevTypeValue 
                    && GetIfSupportPrivacyZone(_objDevParams._nOperateChannel)) 
                {
                    // Sends the pos list built by GetPrivacyZoneUICfgs, which is empty when enable
                    // is 0.
                    DevSetNVRChannelBusiness.HandleSetPrivacyEnable(ref nResult, ref this._objDevParams, ref this._objPrivacyZoneParams);
                }
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// ComboBox 下拉框框隐藏时的事件绑定处理切换动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRefreshNVRChanCfgs(object sender, EventArgs e)
        {
            // _bIsLoaded is set only by HandleLoaded, so selection changes fired before the
            // control has loaded are ignored. When _objDevSetupParams is null, the lifted
            // comparison with false yields false, so only _bIsLoaded can stop the handler.
            try
            {
                /*类静态变量且异步加载机制需要做标志位判断*/
                if (false == this._bIsLoaded || false == this._objDevSetupParams?._bIsUserControlLoaded)
                {
                    return;
                }

                string sNotification = string.Empty;

                // An invalid channel returns without showing a message; GetChannelForOsdUI has
                // already hidden the detail grid.
                if (!GetChannelForOsdUI(DeviceSetupMenu.NVROSD, ref sNotification))
                {
                    return;
                }

                // A missing or offline channel has its OSD controls cleared by the check, and the
                // translated message is shown.
                if (!OsdAvailableCheck(ref sNotification))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sNotification);
                    return;
                }

                // Shows the latest local snapshot first, then refreshes the background preview for
                // the channel keyed in InitView.
                VMSDeviceUIHelper.GetLocalNewestSnapShotAsBkImg(this._objDevParams, this.FirstScreenVideoUIElement);
                VMSDeviceUIHelper.RefreshVideoAsBackground(false,
                                                            ref this._objLiveDevChanInfos,
                                                            ref this.FirstScreenVideoUIElement,
                                                            ref this.SecondScreenVideoUIElement);
                // After the preview is refreshed, the NVROSD page is handed to
                // ApplicationSettingsView.DoTaskManagePatcher.
                ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVROSD);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 插入隐私遮挡是否支持的字典项目
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="support"></param>
        private void InsertSupportPrivacyDict(int channel, bool support)
        {
            try
            {
                // Acts as an upsert: an existing channel's flag is replaced and a new channel is
                // added, so repeated reads of the same channel never hit a duplicate key.
                if (this._dictSupportPrivacyZone.ContainsKey(channel))
                {
                    this._dictSupportPrivacyZone[channel] = support;
                }
                else
                {
                    _dictSupportPrivacyZone.Add(channel, support);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 根据Channel获取是否支持隐私遮蔽，以此隔离新老协议下的操作
        /// </summary>
        /// <param name="channel">通道号[0~15]，不是索引</param>
        /// <returns></returns>
        private bool GetIfSupportPrivacyZone(int channel)
        {
            try
            {
                // A channel absent from the dictionary reports false, as does any exception, so
                // masks stay off until a read marks the channel.
                if (_dictSupportPrivacyZone.ContainsKey(channel))
                {
                    return _dictSupportPrivacyZone[channel];
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// 校验通道是否可以操作OSD
        ///    未选中通道、选中通道离线时无法设置，清空OSD界面
        /// </summary>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private bool OsdAvailableCheck(ref string sNotification)
        {
            try
            {
                // A channel is usable only when GetChannelForOsdUI found it and its online value
                // is nonzero.
                if (null != this._objNVRChanInfo && 0 != _objNVRChanInfo.online)
                {
                    this.EnablePrivacy.IsEnabled = true;
                    return true;
                }

                // A missing or offline channel has its OSD controls reset, so no values from a
                // previously shown channel remain.
                this.EnablePrivacy.IsEnabled = false;
                this.IsDisplayTime.IsChecked = false;
                this.IsDisplayName.IsChecked = false;
                this.DisplayChannelName.Text = string.Empty;

                /* 在进入设置界面/选择不同通道时执行该方法
                 * 若当前未选中通道/选中通道离线，不仅要在UI上置下隐私遮蔽不可用
                 * 同时从业务逻辑上也置为不支持隐私遮蔽
                 */
                this.InsertSupportPrivacyDict(this._objDevParams._nOperateChannel, false);
                
                //[提醒]NVR不支持功能,目前来说情况如下：
                //      1.非FosNVR类型设备
                //      2.Norvenix ID接入，部分版本可支持，需要绕开分区遮挡
                //      3.Onvif2.3/2.5 此两协议也已经屏蔽
                sNotification = LanguageDefines._objNVRUnsupportPrivacy.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Returns false both for an unusable channel and after a caught exception;
            // sNotification is set only in the first case.
            return false;
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <returns></returns>
        public bool GetOsdCfgsUI(ref string sNotification)
        {
            bool bRet = false;

            try
            {
                // The availability check runs before the controls are read, so an offline channel
                // is never prepared for saving and the user sees why.
                if (false == OsdAvailableCheck(ref sNotification))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sNotification);
                    return bRet;
                }

                // Fills _objOsdParams and _objPrivacyZoneParams for HandleSetOSDSetting. bRet
                // becomes true even if GetOsdUICfgs caught an exception internally.
                GetOsdUICfgs();

                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 获取配置时 判断NVR的通道信息
        /// </summary>
        /// <param name="nShowPage"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        public bool CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu nShowPage,ref string sNotification)
        {
            // Runs the same channel check, availability check and preview refresh as
            // HandleRefreshNVRChanCfgs, but without the load guards or the page task.
            bool bRet = false;

            try
            {
                //1.获取设备信息
                if (!GetChannelForOsdUI(nShowPage, ref sNotification))
                {
                    return bRet;
                }

                //2.检查获取配置前设备状态
                if (!OsdAvailableCheck(ref sNotification))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, sNotification);
                    return bRet;
                }

                //3.绑定获取配置后的资源信息
                VMSDeviceUIHelper.GetLocalNewestSnapShotAsBkImg(this._objDevParams, this.FirstScreenVideoUIElement); //刷新背景图

                VMSDeviceUIHelper.RefreshVideoAsBackground(false,
                                                            ref this._objLiveDevChanInfos,
                                                            ref this.FirstScreenVideoUIElement,
                                                            ref this.SecondScreenVideoUIElement);
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// BIZ逻辑处理
        /// </summary>
        /// <param name="sNotification"></param>
        public void HandleOSDSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Unless InitView has stored both parameter objects, nothing is read or written
                // and nResult stays as it was passed in.
                if (null == this._objDevSetupParams || null == this._objDevParams)
                {
                    return;
                }

                /* 业务逻辑处理+UI更新
                 * 查看NVR设备的状态
                 *      1.NVR存在通道按需接入的情况，要获取特定通道的配置，就必须保证该通道已经接入
                 *      2.各个接口的响应取决于接口设计、获取信息接口要求接入
                 *      3.设置信息接口会根据相应配置触发通道接入操作, 接入失败返回 无法获取分辨率 提示不支持OSD
                 */
                if (false == this._objDevSetupParams._bIsSaveConfigs)
                {
                    //1.Get Osd settings
                    HandleGetOSDSetting(ref nResult, ref sNotification);

                    //2.播放背景默认暂停图
                    VMSDeviceUIHelper.GetLocalNewestSnapShotAsBkImg(this._objDevParams, this.FirstScreenVideoUIElement); //刷新背景图

                    VMSDeviceUIHelper.RefreshVideoAsBackground(false,
                                                                ref this._objLiveDevChanInfos,
                                                                ref this.FirstScreenVideoUIElement,
                                                                ref this.SecondScreenVideoUIElement);

                }
                else
                {
                    /*Set Osd Settings*/
                    this.HandleSetOSDSetting(ref nResult, ref sNotification);
                    
                    // The read-back uses throwaway result variables, so the save's nResult and
                    // sNotification reach the caller unchanged.
                    int retVal = 0;
                    string msg = string.Empty;
                    // Blocks the calling thread for one second between the write and the read-back
                    // that rebinds the controls to what the device reports.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetOSDSetting(ref retVal, ref msg);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion public

        #region Private method 
        /// <summary>
        /// Load Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enables HandleRefreshNVRChanCfgs; no code in this class clears the flag again.
                this._bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

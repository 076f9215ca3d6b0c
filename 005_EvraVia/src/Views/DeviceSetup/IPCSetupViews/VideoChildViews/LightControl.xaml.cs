/*
 * A WPF user control for light settings on an IPC or on one NVR channel. It hosts three sub-views:
 * LED mode, full-colour mode and white light. InitViewUI reads the device abilities, shows exactly
 * one of the LED or full-colour views, and shows the white-light view only when the device has
 * white light. HandleSetting and GetUICfgs then go only to the sub-views that are shown, so
 * InitView must run before them. In the NVR variant a channel list is bound, and changing the
 * selected channel re-checks the channel and rebuilds the UI.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using CynoNia.Model.Wins;
using EvraVia.Views.DeviceSetup.NVRSetupViews;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
  /// <summary>
  ///     灯光设置View
  /// </summary>
  public partial class LightControl : UserControl
  {
    #region Private Members

    /// <summary>
    ///     状态标识：IsLoaded
    /// </summary>
    private bool _bIsLoaded;

    /// <summary>
    ///     标识：是否已初始化viewUI
    /// </summary>
    private bool _bIsInitedView;

    /// <summary>
    ///     标识：是否存在白光
    /// </summary>
    private bool _bIsWhiteLightFlag;

    /// <summary>
    ///     标识：是否支持全彩灯模式
    /// </summary>
    private bool _bIsSupportFullColorLEDMode;

    /// <summary>
    ///     标识：是否可以显示灯光控制View
    /// </summary>
    private bool _bIsCanShowLightCtrlView;

    /// <summary>
    ///     所有配置参数
    /// </summary>
    private SetupViewDevParams _objDevParams;

    /// <summary>
    ///     公共界面参数
    /// </summary>
    private SetupViewCommonParams _objSetupViewCommonParams;

    /// <summary>
    ///     NVR通道信息集
    /// </summary>
    private ObservableCollection<NVRChannelInfos> _dicNVRChannels;

    #endregion

    #region 构造 / 初始化函数

    /// <summary>
    ///     构造函数
    /// </summary>
    public LightControl()
    {
      try
      {
        // Exceptions thrown while loading the XAML go to ExceptionHelper.ExceptionParser and are
        // not thrown out of the constructor.
        this.InitializeComponent();
      }
      catch (Exception e)
      {
        ExceptionHelper.ExceptionParser(false, ref e);
      }
    }

    /// <summary>
    ///     初始化控件，包括：初始化设备参数信息，更新界面元素值
    /// </summary>
    /// <param name="objDevParams"></param>
    /// <param name="objSetupViewCommonParams"></param>
    public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
    {
      try
      {
        // Stored so that InitViewUI, the event handlers and the sub-views can use them later; the
        // sub-views receive the field by ref, not the caller's variable.
        _objDevParams = objDevParams;
        _objSetupViewCommonParams = objSetupViewCommonParams;

        // InitViewUI recomputes every flag on each call; HandleRefreshNVRChanCfgs calls it again
        // when the channel changes.
        this.InitViewUI();

        if(!_bIsInitedView)
        {
          _bIsInitedView = true;
        }
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    /// <summary>
    ///   是否可以显示灯光控制View
    /// </summary>
    /// <returns></returns>
    private bool IsCanShowLightCtrlView()
    {
      try
      {
        //IPC灯光控制权限设置判断
        var hasIPCAbilities = _objDevParams.IsNVRChanNorvenixIPCNHasAbilities();
        // The control is shown for LC_IVY_DEV devices or when the NVR channel's IPC reports
        // abilities; the result is cached in the field. If this line throws, the previous cached
        // value is returned, which is false on the first call.
        _bIsCanShowLightCtrlView = _objSetupViewCommonParams._nVMSDevType == VMSDevType.LC_IVY_DEV || hasIPCAbilities;
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
      return _bIsCanShowLightCtrlView;
    }

    /// <summary>
    ///   初始化界面UI
    /// </summary>
    private void InitViewUI()
    {
      try
      {
        var originalSupportThroeLight = this.IsCanShowLightCtrlView();

        DeviceAbilities onlyOneAbilities = null;
        // An IPC uses its root abilities and an NVR channel uses that channel's abilities; null
        // abilities mean no white light.
        if(_objDevParams._IsOperatingIPC)
          onlyOneAbilities = _objDevParams._objDeviceRootAbilities;
        else //NVR通道设备
          onlyOneAbilities = _objDevParams._objNVRChanAbilities;

        //------------------- 灯光控制类型判断 (白光灯是否存在) -------------------
        _bIsWhiteLightFlag = onlyOneAbilities != null && onlyOneAbilities._bWhiteLightUIFlag;

        //------------------- 灯光控制类型判断 (是否支持全彩灯模式) -------------------
        if(_objDevParams._IsOperatingIPC)
        {
          _bIsSupportFullColorLEDMode = _objDevParams._objDeviceInfo.IsSupportFullColorLEDMode();
        }
        else
        {
          // For an NVR channel, the full-colour check is given the channel's abilities instead of
          // relying on the device info alone.
          _bIsSupportFullColorLEDMode = _objDevParams._objDeviceInfo.IsSupportFullColorLEDMode(ref onlyOneAbilities);
        }

        //LED灯
        if(!_bIsSupportFullColorLEDMode)
        {
          DialogHelper.RefreshUIVisibility(LightCtrlFullColorSetView, false); //全彩灯模式隐藏
          DialogHelper.RefreshUIVisibility(LigthtCtrlLEDSetView, true); //LED灯模式显示
          LigthtCtrlLEDSetView.InitView(in _objDevParams, ref _objSetupViewCommonParams);
        } //全彩灯
        else
        {
          // Full colour overrides white light: a channel reporting both white light and full
          // colour ends with the white-light view hidden and skipped.
          _bIsWhiteLightFlag = false; //全彩灯模式下，屏蔽掉白光灯白光灯
          DialogHelper.RefreshUIVisibility(LigthtCtrlLEDSetView, false); //LED灯模式隐藏
          DialogHelper.RefreshUIVisibility(LightCtrlFullColorSetView, true); //全彩灯模式显示
          LightCtrlFullColorSetView.InitView(in _objDevParams, ref _objSetupViewCommonParams);
        }

        //------------------- 灯光控制类型判断 (白光灯) -------------------
        DialogHelper.RefreshUIVisibility(LightCtrlWLSetView, _bIsWhiteLightFlag);
        // The white-light sub-view is initialised only when it is shown.
        if(_bIsWhiteLightFlag)
        {
          LightCtrlWLSetView.InitView(in _objDevParams, ref _objSetupViewCommonParams);
        }

        //通道及灯光控制部分控件
        DialogHelper.RefreshUIVisibility(NVRChanGrid, !_objDevParams._IsOperatingIPC); //显示NVR通道选择
        DialogHelper.RefreshUIVisibility(LightControlGrid, originalSupportThroeLight, true);
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    /// <summary>
    ///     初始化NVR
    /// </summary>
    /// <param name="objDevParams"></param>
    /// <param name="objDevSetupParams"></param>
    /// <param name="dicNVRChannels"></param>
    internal void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objDevSetupParams,
      ref ObservableCollection<NVRChannelInfos> dicNVRChannels)
    {
      try
      {
        // Flags and sub-views are set up first, and the channel list is bound afterwards.
        this.InitView(in objDevParams, ref objDevSetupParams);

        _dicNVRChannels = dicNVRChannels;
        NVRChannelListUI.ItemsSource = _dicNVRChannels;
        // ChannelIndex and ShowChannel are property names on NVRChannelInfos, used for the
        // selected value and the displayed text.
        NVRChannelListUI.SelectedValuePath = @"ChannelIndex";
        NVRChannelListUI.DisplayMemberPath = @"ShowChannel";
        // Selecting the first channel may raise a selection change, but HandleRefreshNVRChanCfgs
        // ignores it until the Loaded event has set _bIsLoaded.
        NVRChannelListUI.SelectedIndex = 0;
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    #endregion

    #region 对外公开方法

    /// <summary>
    ///     处理：配置页确定按钮后设置相关操作
    /// </summary>
    /// <param name="nResult">结果码，-1失败，1成功</param>
    /// <param name="sNotification">通知信息</param>
    public void HandleSetting(ref int nResult, ref string sNotification)
    {
      try
      {
        //获取LED灯/全彩灯UI界面参数集
        if(!_bIsSupportFullColorLEDMode)
        {
          LigthtCtrlLEDSetView.HandleSetting(ref nResult, ref sNotification);
        }
        else
        {
          LightCtrlFullColorSetView.HandleSetting(ref nResult, ref sNotification);
        }

        //获取白光灯UI界面参数集
        if(_bIsWhiteLightFlag)
        {
          // This call writes to the same nResult and sNotification, so it can replace the result
          // left by the LED or full-colour view.
          LightCtrlWLSetView.HandleSetting(ref nResult, ref sNotification);
        }
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    /// <summary>
    ///     获取UI界面参数集
    /// </summary>
    public bool GetUICfgs()
    {
      bool bIsOK = false;
      try
      {
        // Invoke runs the lambda on the UI thread and waits for it, so callers on other threads
        // still get bIsOK after it finishes.
        this.Dispatcher.Invoke(() =>
        {
          // This stops at the first sub-view that fails. For example, if the LED view returns true
          // and the white-light view returns false, the method returns false.
          bIsOK = !_bIsSupportFullColorLEDMode ? LigthtCtrlLEDSetView.GetUICfgs() : LightCtrlFullColorSetView.GetUICfgs();
          //获取白光灯UI界面参数集
          if(!bIsOK)
            return;
          if(_bIsWhiteLightFlag)
          {
            bIsOK = LightCtrlWLSetView.GetUICfgs();
          }
          if(!bIsOK)
            return;

          bIsOK = true;
        });
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }

      return bIsOK;
    }

    /// <summary>
    ///     在获取当前配置界面配置参数集里的相关参数前检测NVR当前通道信息项。
    ///     因为IPC界面、NVR界面复用，为避免NVR界面里当前NVR选中通道信息项发生变化。
    ///     这个函数用来检测处理NVR当前通道信息项
    /// </summary>
    public bool CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu nShowPage, ref string sNotification)
    {
      bool bIsRefresh = false;
      try
      {
        // The result tells whether the selected NVR channel can be configured for this page; when
        // it is false, the light controls are hidden.
        bIsRefresh =
          ApplicationSettingsView.GetSelectedNVRChan(NVRChannelListUI.SelectedIndex, nShowPage, ref sNotification,
            out var currentChannelInfo);

        DialogHelper.RefreshUIVisibility(LightControlGrid, bIsRefresh);
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }

      return bIsRefresh;
    }

    #endregion

    #region 事件处理函数

    /// <summary>
    ///     处理：刷新NVR-通道界面配置参数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HandleRefreshNVRChanCfgs(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        // The handler skips changes made before Loaded, or while the common params mark the user
        // control as not loaded; if the common params are null the comparison is false, so it does
        // not return.
        if(!_bIsLoaded || _objSetupViewCommonParams?._bIsUserControlLoaded == false)
          return;

        string sNotification = string.Empty;
        // If the channel check fails, the UI is not rebuilt for the new channel.
        if(!this.CheckNVRChanInfosBeforeGetConfigsUI(DeviceSetupMenu.NVRIRLED, ref sNotification))
          return;

        // Abilities can differ per channel, so the LED, full-colour and white-light views are
        // chosen again.
        this.InitViewUI();

        ApplicationSettingsView.DoTaskManagePatcher(DeviceSetupMenu.NVRIRLED, false);
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    /// <summary>
    ///     处理：控件载入后
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HandleLoaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // From now on, channel selection changes are handled.
        _bIsLoaded = true;
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    #endregion
  }
}

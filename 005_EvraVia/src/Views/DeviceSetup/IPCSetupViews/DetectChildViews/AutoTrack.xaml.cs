/*
 * Coordinates a detection settings panel that combines radar detection and human tracking, which
 * share one arming schedule. InitView reads the device's capability flags and initializes the two
 * child grids, passing this control to each as their parent. The children report switch changes
 * back through SetRadarDetectEnable and SetHumanTrackEnable. These keep the two switches coupled
 * and show the schedule panel only when the device supports the schedule and either feature is on.
 * HandleSetting runs each supported part in turn (radar, then tracking, then schedule) and keeps
 * the first error code. The shared WeekDateSelect picker shows the schedule read from the device,
 * and SetWeekDateSelectedArea writes picked times back into the config that the save path sends.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Windows.Threading;
using IVYAppSkin.Controls.Button;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using EvraVia.Defines;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Model.Wins;
using EvraVia.Views.DIYViews.SetupRelated;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using CynoNia.SDK;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
    /// <summary>
    /// AutoTrack.xaml 的交互逻辑
    /// </summary>
    public partial class AutoTrack : UserControl
    {
        /// <summary>
        /// Capability flags copied from the device abilities in InitView. They stay false when no
        /// abilities are returned, and HandleSetting skips any part whose flag is false.
        /// </summary>
        private bool _bRadarDetectFlag = false;                 //是否用户配置雷达侦测报警
        private bool _bHumanTrackFlag = false;                  //是否用户配置智能追踪
        private bool _bRadarHumanTrackScheduleFlag = false;     //是否用户配置檐口雷达和智能追踪侦测布防时间
        /// <summary>
        /// Current enable states, set from device reads in HandleSetting and from switch changes in
        /// SetRadarDetectEnable and SetHumanTrackEnable. Together with the schedule flag, they
        /// decide whether the schedule panel is shown.
        /// </summary>
        private bool _bIsRadarDetectEnable = false;             //雷达侦测是否开启
        private bool _bIsHumanTrackEnable = false;              //智能追踪是否开启
        private UriView _UriView;                               //视图变更控件
        /// <summary>
        /// Held by reference from the caller, so the same picker instance is what
        /// InitWeekSelectGrid, ClearWeekSelectGrid and the enlarge view move between grids.
        /// </summary>
        private WeekDateSelect _objWeekDateSelect;              //全周选择器->用于设置详细布防时间, 雷达侦测和智能追踪共用一套布防时间
        /// <summary>
        /// Filled by the schedule read and null until one returns a config. SetWeekDateSelectedArea
        /// replaces its schedule list, and the save path sends it.
        /// </summary>
        private RadarHumanTrackScheduleConfig _objRadarHumanTrackScheduleConfig;        //雷达侦测和智能追踪布防时间配置实体
        
        //当前操作相关参数
        private SetupViewDevParams _objDevParams;
        private SetupViewCommonParams _objDevSetupParams;

        public AutoTrack()
        {
            try
            {
                InitializeComponent();
                // Binds to the setup module when one is available; otherwise the DataContext stays
                // unset.
                var objDeviceSetupModule = DeviceSetupModule.GetDeviceSetupModule();
                if(objDeviceSetupModule is not null)
                {
                    DataContext = objDeviceSetupModule;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 初始化视图: 记录设备参数与共用的布防时间选择器, 按设备能力确定可配置项, 再初始化雷达与追踪子视图
        /// </summary>
        /// <param name="objDevParams">设备视图独立参数块</param>
        /// <param name="objSetupViewCommonParams">设备视图公共参数块</param>
        /// <param name="objWeekDateSelect">共用的布防时间选择器</param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, ref WeekDateSelect objWeekDateSelect)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
                _objWeekDateSelect = objWeekDateSelect;
                DeviceAbilities objDevAbility = null;
                // The null-conditional call means no abilities are read when no device parameters
                // were given, so all three capability flags keep their previous values.
                _objDevParams?.GetDeviceAbilities(ref objDevAbility);
                if (objDevAbility != null)
                {
                    _bRadarDetectFlag = objDevAbility._bRadarDetectFlag;
                    _bHumanTrackFlag = objDevAbility._bHumanTrackFlag;
                    _bRadarHumanTrackScheduleFlag = objDevAbility._bRadarHumanTrackScheduleFlag;
                }
                // Both children receive this control so their switch events can reach the coupling
                // logic in SetRadarDetectEnable and SetHumanTrackEnable.
                RadarDetectGrid.InitView(objDevParams, ref objSetupViewCommonParams, this);
                HumanTrackGrid.InitView(objDevParams, ref objSetupViewCommonParams, this);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 获取UI上的配置
        /// </summary>
        /// <param name="bIsEnableDetect"></param>
        /// <returns></returns>
        internal bool GetUICfgs(out bool bIsEnableDetect)
        {
            bIsEnableDetect = false;
            try 
            {
                // bIsEnableDetect comes from the radar child, while the return value reflects only
                // the tracking child's read.
                RadarDetectGrid.GetUICfgs(out bIsEnableDetect);
                if(!HumanTrackGrid.GetUICfgs())
                {
                    return false;
                }
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return false;
        }

        /// <summary>
        /// 交叉互斥设置雷达侦测配置开关
        /// </summary>
        /// <param name="bIsEnable"></param>
        public void SetRadarDetectEnable(bool bIsEnable)
        {
            try
            {
                // Turning radar on while both are off also turns tracking on, setting the state
                // first and then the switch. Example: with both off, switching radar on turns
                // tracking on and shows the schedule if supported. If tracking was already on,
                // only the radar state changes.
                if (bIsEnable && !_bIsRadarDetectEnable && !_bIsHumanTrackEnable)
                {
                    _bIsHumanTrackEnable = bIsEnable;
                    HumanTrackGrid.TurnOnSwitch(bIsEnable);
                }
                _bIsRadarDetectEnable = bIsEnable;
                // The panel shows only when the device supports the shared schedule and at least
                // one of the two features is on.
                bool bIsNeedShowSchedule = _bIsRadarDetectEnable || _bIsHumanTrackEnable;
                DialogHelper.RefreshUIVisibility(WeekSelectStackpanel, _bRadarHumanTrackScheduleFlag && bIsNeedShowSchedule);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 交叉互斥设置人体追踪开关
        /// </summary>
        /// <param name="bIsEnable"></param>
        public void SetHumanTrackEnable(bool bIsEnable)
        {
            try
            {
                // Turning tracking off while both are on also turns radar off. Example: with both
                // on, switching tracking off turns both off and hides the panel. If radar was
                // already off, only the tracking state changes.
                if (!bIsEnable && _bIsRadarDetectEnable && _bIsHumanTrackEnable)
                {
                    _bIsRadarDetectEnable = bIsEnable;
                    RadarDetectGrid.TurnOnSwitch(bIsEnable);
                }
                _bIsHumanTrackEnable = bIsEnable;
                bool bIsNeedShowSchedule = _bIsRadarDetectEnable || _bIsHumanTrackEnable;
                DialogHelper.RefreshUIVisibility(WeekSelectStackpanel, _bRadarHumanTrackScheduleFlag && bIsNeedShowSchedule);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 设备操作总入口
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        internal void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                // Without device info nothing runs, and the result arguments stay as the caller
                // passed them.
                if (_objDevParams is null || !DeviceInfo.CheckDevInfoNotNull(ref _objDevParams._objDeviceInfo))
                {
                    return;
                }
                //处理云台自检
                if (_objDevSetupParams._nOperateType == SetupOperateType.PTZSelfTest)
                {
                    // A self-test pass goes only to the tracking child and skips radar and
                    // schedule handling. The child leaves its out flag false in this case, so the
                    // tracking enable state here becomes false.
                    HumanTrackGrid.HandleSetting(ref nResult, ref sNotification, out _bIsHumanTrackEnable);
                    return;
                }
                //处理雷达侦测
                if (_bRadarDetectFlag)
                {
                    // Each child writes into temporary values, so only the first error survives: a
                    // later code replaces nResult only while nResult is still zero. Example: radar
                    // fails with 5 and tracking with 7, so nResult ends as 5.
                    int nTempResult = 0;
                    string sTempNotification = string.Empty;
                    RadarDetectGrid.HandleSetting(ref nTempResult, ref sTempNotification, out _bIsRadarDetectEnable);
                    if(nResult == 0 && nTempResult != 0)
                    {
                        nResult = nTempResult;
                        sNotification = sTempNotification;
                    }
                }
                //处理智能追踪
                if (_bHumanTrackFlag)
                {
                    int nTempResult = 0;
                    string sTempNotification = string.Empty;
                    HumanTrackGrid.HandleSetting(ref nTempResult, ref sTempNotification, out _bIsHumanTrackEnable);
                    if (nResult == 0 && nTempResult != 0)
                    {
                        nResult = nTempResult;
                        sNotification = sTempNotification;
                    }
                }
                // Computed after both children have written the enable states read from the
                // device, so the schedule panel follows the values just read.
                bool bIsNeedShowSchedule = _bIsRadarDetectEnable || _bIsHumanTrackEnable;
                //处理布防时间
                if (_bRadarHumanTrackScheduleFlag)
                {
                    //如果点击的不是设置按钮则执行获取参数
                    if (!_objDevSetupParams._bIsSaveConfigs)
                    {
                        HandleGetRadarHumanTrackScheduleInfos(bIsNeedShowSchedule, ref nResult, ref sNotification);
                    }
                    //点击了设置按钮, 先设置再获取
                    else
                    {
                        // The save sends the schedule held in the config object, which
                        // SetWeekDateSelectedArea updates from the picker.
                        HandleSetRadarHumanTrackScheduleInfos(ref nResult, ref sNotification);
                        //设置过后回读一下
                        {
                            int nTempResult = 0;
                            string sTempNotification = string.Empty;
                            // The read-back waits one second after the save and uses its own
                            // result values, so a read-back error cannot replace the save result.
                            Thread.Sleep(1000);
                            HandleGetRadarHumanTrackScheduleInfos(bIsNeedShowSchedule, ref nTempResult, ref sTempNotification);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        private void HandleGetRadarHumanTrackScheduleInfos(bool bIsNeedShowSchedule, ref int nResult, ref string sNotification)
        {
            try
            {
                // The business call fills the config by reference. The UI update below runs
                // whenever a config exists, including one left from an earlier read.
                DevSetDetectionBusiness.HandleGetRadarHumanTrackScheduleInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRadarHumanTrackScheduleConfig);
                if (_objWeekDateSelect is null || _objRadarHumanTrackScheduleConfig is null)
                {
                    return;
                }
                // Dispatcher.Invoke runs the picker and panel updates on this control's UI thread,
                // whichever thread calls this method.
                Dispatcher.Invoke(() =>
                {
                    _objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.DEFAULT, _objRadarHumanTrackScheduleConfig.schedule.ToArray());
                    DialogHelper.RefreshUIVisibility(this.WeekSelectStackpanel, _bRadarHumanTrackScheduleFlag && bIsNeedShowSchedule);
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        private void HandleSetRadarHumanTrackScheduleInfos(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetDetectionBusiness.HandleSetRadarHumanTrackScheduleInfos(ref nResult, ref sNotification, ref _objDevParams, ref _objRadarHumanTrackScheduleConfig);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void ClearWeekSelectGrid()
        {
            try
            {
                // Runs on the UI thread through the dispatcher. Removing the picker here frees it
                // to be added to another panel, since a WPF element can have only one parent.
                this.WeekSelectGrid.Dispatcher.Invoke(() =>
                {
                    if (this.WeekSelectGrid.Children.Count > 0)
                    {
                        this.WeekSelectGrid.Children.Clear();
                    }
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void InitWeekSelectGrid()
        {
            try
            {
                this.WeekSelectGrid.Dispatcher.Invoke(() =>
                {
                    // Clearing first keeps the picker from being added to this grid twice. Adding
                    // it while it is still a child of another panel would throw, so it must be
                    // removed from there first.
                    if (this.WeekSelectGrid.Children.Count > 0)
                    {
                        this.WeekSelectGrid.Children.Clear();
                    }
                    this.WeekSelectGrid.Children.Add(_objWeekDateSelect);
                });
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// 放大当前布防时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnlargeWeekSelectView(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid, view and picker go by reference, so the helper can assign replacements
                // that this control then keeps.
                DialogHelperEx.HandleEnlargeWeekSelectView(this.WeekSelectGrid, ref _UriView, ref _objWeekDateSelect);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 设置当前选中的布防时间
        /// </summary>
        /// <param name="szDetectScheduleTimeUI"></param>
        internal void SetWeekDateSelectedArea(ref long[] szDetectScheduleTimeUI)
        {
            try
            {
                // Ignored until a schedule has been read (config null) or when the array is empty.
                // A null array throws, and the catch below reports it.
                if(_objRadarHumanTrackScheduleConfig is null || szDetectScheduleTimeUI.Count() <= 0)
                {
                    return;
                }
                // The schedule list becomes a copy of the array, so later changes to the caller's
                // array do not reach the config.
                _objRadarHumanTrackScheduleConfig.schedule = szDetectScheduleTimeUI.ToList<long>();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

/*
 * Lets the user pick a cruise route from a combo box and start it on the device by pressing
 * PlayCruise; releasing the mouse over StopCruise stops it. On Loaded, the panel sets the
 * live-control view model as DataContext, fills the list with default entries and attaches the
 * mouse handlers. The last constructed instance is kept in a static field. Static entry points use
 * that instance to refresh the list from a device query or to pop up the smart-track stop window.
 * Each of those entry points runs its UI work synchronously through the instance's Dispatcher.
 */
using EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.SDK;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Views.DIYViews.SetupRelated;
using EvraVia.ViewsModule;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PTZPointInfo = CynoNia.Defines.DeviceDefines.PTZPointInfo;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels
{
    /// <summary>
    /// CruiseCtrlPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class CruiseCtrlPanelView : UserControl
    {
        #region 字段、属性、构造函数

        /// <summary>
        /// Last constructed panel; the static entry points below do nothing while this is null.
        /// </summary>
        private static CruiseCtrlPanelView _objCruiseCtrlPanelView;

        /// <summary>
        /// SDK-side name of the cruise last chosen for playback, written only by HandlePlayCruise.
        /// </summary>
        private string _sGotoCruiseName = "";

        /// <summary>
        /// Items source of CruiseList, set once in InitViewUI; DeviceHelper calls receive it by ref
        /// to reset it to defaults or refill it from a device response.
        /// </summary>
        private ObservableCollection<PTZPointInfo> _dicCruiseList = new ObservableCollection<PTZPointInfo>();

        public CruiseCtrlPanelView()
        {
            try
            {
                InitializeComponent();
                // Assigned only after InitializeComponent succeeds, so a failed XAML load leaves
                // the static field at its previous value.
                _objCruiseCtrlPanelView = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region InitView - 初始化View

        private void InitView()
        {
            LiveCtrlViewModule objLiveCtrlViewModule;
            try
            {
                // When no view model instance is available, DataContext is left unchanged.
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule))
                    return;

                DataContext = objLiveCtrlViewModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region InitViewUI - 初始化UI

        private void InitViewUI()
        {
            try
            {
                //巡航半速摇杆Combox，初始化默认UI
                DeviceHelper.InitCruiseToDefault(ref _dicCruiseList);
                CruiseList.ItemsSource = _dicCruiseList;
                CruiseList.SelectedValuePath = "PTZPointIndex";//关键点索引ID
                CruiseList.DisplayMemberPath = "PTZPointName";//关键点Name
                CruiseList.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Event Handler - 事件定义处理
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Order matters: DataContext first, then default list entries, then the mouse
                // handlers that read the list.
                InitView();
                InitViewUI();
                AddEventHandler();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void AddEventHandler()
        {
            try
            {
                // Passing true for handledEventsToo makes these handlers run even when the button
                // has already marked the mouse event handled. Playback starts on press and stops
                // on release.
                PlayCruise.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePlayCruise), true);
                StopCruise.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(HandleStopCruise), true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePlayCruise(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (CruiseList == null || CruiseList.SelectedItem == null)
                    return;

                if (!(CruiseList.SelectedItem is PTZPointInfo))
                    return;

                PTZPointInfo objPtInfo = (PTZPointInfo)CruiseList.SelectedItem;
                // The SDK name, not the display name, is sent to the device; an empty SDK name
                // sends nothing.
                _sGotoCruiseName = objPtInfo.PTZPointNameInSDK;
                if (StringHelper.IsEmpty(ref _sGotoCruiseName))
                    return;

                #region 调用对应功能
                LiveDevSdkModule.HandleGoToTask(IVY_PTZ_CMD.IVY_START_CRUISE, true, _sGotoCruiseName);
                #endregion

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// IPC启动巡航点，鼠标左键按下启动，鼠标左键离开（停止），结束巡航
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleStopCruise(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stopping uses a general PTZ command and needs no cruise name.
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_BIOS_Stop);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region HandleCruiseFailAtSmartTrack - 巡航失败处理

        /// <summary>
        /// Static entry point for a cruise failure during smart tracking; it forwards to the
        /// instance only when a panel exists.
        /// </summary>
        public static void HandleCruiseFailAtSmartTrack()
        {
            try
            {
                if (_objCruiseCtrlPanelView == null)
                    return;

                _objCruiseCtrlPanelView.HandleCruiseFailAtSmartTrackUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleCruiseFailAtSmartTrackUI()
        {
            try
            {
                string sDevUniqueKey = string.Empty;
                // Without a current device key no window is shown.
                if (!MainWindowModule.GetDevUniqueKey(ref sDevUniqueKey))
                    return;

                // Dispatcher.Invoke blocks until the popup call has run on the UI thread, so this
                // can be called from a worker thread.
                Dispatcher.Invoke(
                () =>
                {
                    StopPTZSmartTrackWnd.PopupStopPTZSmartTrackWnd(sDevUniqueKey);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region HandleGetCruiseList - 处理巡航列表

        /// <summary>
        /// The out flag stays false when no panel exists or an exception occurs; otherwise it
        /// carries the SDK module's value.
        /// </summary>
        public static void HandleGetCruiseList(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_objCruiseCtrlPanelView == null)
                    return;

                #region 调用对应功能
                _objCruiseCtrlPanelView.RefreshCruiseListUI(out bIsNeedClearCurrentThreadTasks);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// nResult starts at 1, so an exception before the SDK call returns a nonzero, non-success
        /// code. HandleGetCruiseList ignores the returned value.
        /// </summary>
        private int RefreshCruiseListUI(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            int nResult = 1;
            JArray objRespArray = null;
            try
            {
                // The device query runs on the calling thread; only the list update is marshalled
                // to the UI thread.
                nResult = LiveDevSdkModule.HandleGetCruiseMapList(out bIsNeedClearCurrentThreadTasks, out objRespArray);
                Dispatcher.Invoke(
                () =>
                {
                    // A result of 0 parses the response into the list with duplicates removed. Any
                    // other value resets the list to defaults. Either way the first entry is then
                    // selected.
                    if (nResult == 0)
                    {
                        #region 调用公共方法，去重解析
                        DeviceHelper.InitPTZPointWhithJArray(false, "", ref objRespArray, ref _dicCruiseList,out _);
                        #endregion
                    }
                    else
                    {
                        DeviceHelper.InitCruiseToDefault(ref _dicCruiseList);
                    }
                    ///默认UI
                    CruiseList.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
        #endregion

    }
}

/*
 * Shows a list of PTZ preset (guard) points and moves the device to the selected one. On load it
 * takes the shared LiveCtrlViewModule as DataContext, fills _dicGuardList with default presets and
 * binds it to GuardList. It then hooks a PlayCruise click, which sends the go-to-preset command
 * using the selected point's SDK name. The static methods in the DeviceHelper region let outside
 * code, through the most recently constructed instance, reload the list from the device response
 * or add and remove single presets. Each list change is marshalled onto the control's Dispatcher,
 * and exceptions are caught per method and passed to ExceptionHelper.ExceptionParser.
 */
using EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;

using CyvaRia.StreamPlayer.LiveWndHelper;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.Defines;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels
{
    /// <summary>
    /// GuardCtrlPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class GuardCtrlPanelView : UserControl
    {
        //Common params
        string _sGotoGuardName;

        //Controls
        private ObservableCollection<PTZPointInfo> _dicGuardList;

        //The reference of GuardCtrlPanelView
        static GuardCtrlPanelView _objGuardCtrlPanelView = null;

        /// <summary>
        /// Guard ctrl panel view
        /// </summary>
        public GuardCtrlPanelView()
        {
            // Both fields are set before InitializeComponent, so they are non-null even if XAML
            // loading throws.
            _sGotoGuardName = "";
            _dicGuardList = new ObservableCollection<PTZPointInfo>();
            try
            {
                InitializeComponent();
                // The last constructed instance wins; the static handlers below do nothing until
                // this runs.
                _objGuardCtrlPanelView = this;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Init LiveCtrlView
        /// </summary>
        private void InitView()
        {
            try
            {
                LiveCtrlViewModule objLiveCtrlViewModule;
                // Without a shared view model instance the DataContext is left as it is, but
                // HandleLoaded still initialises the list.
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule))
                {
                    return;
                }
                this.DataContext = objLiveCtrlViewModule;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Init view UI
        /// </summary>
        private void InitViewUI()
        {
            try
            {
                // ItemsSource is assigned after this call, so it is bound to whatever collection
                // the field holds once the by-ref helper returns.
                DeviceHelper.InitPresetToDefault(ref _dicGuardList);
                GuardList.ItemsSource = _dicGuardList;
                //Init guard ctrl
                GuardList.SelectedValuePath = "PTZPointIndex";
                GuardList.DisplayMemberPath = "PTZPointName";
                GuardList.SelectedIndex = 0;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Local loaded event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Routed event arguments</param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // InitViewUI selects index 0, so after load a click on PlayCruise has a selection
                // to act on.
                InitView();
                InitViewUI();
                AddEventHandler();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Add event handler
        /// </summary>
        void AddEventHandler()
        {
            try
            {
                // Passing true as handledEventsToo makes the handler run even when PlayCruise or
                // one of its children marks MouseLeftButtonDown as handled.
                PlayCruise.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleGotoGuardPosition), true);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Goto guard position
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Mouse button event arguments</param>
        private void HandleGotoGuardPosition(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Each check below returns silently, so a click with no selection, a
                // non-PTZPointInfo item or an empty SDK name sends nothing.
                if (GuardList == null || GuardList.SelectedItem == null)
                {
                    return;
                }
                if (!(GuardList.SelectedItem is PTZPointInfo))
                {
                    return;
                }
                var objGuardInfo = (PTZPointInfo)GuardList.SelectedItem;
                _sGotoGuardName = objGuardInfo.PTZPointNameInSDK;
                if (StringHelper.IsEmpty(ref _sGotoGuardName))
                {
                    return;
                }

                //Goto guard
                LiveDevSdkModule.HandleGoToTask(IVY_PTZ_CMD.IVY_PTZ_SET_TO_PRESET, false, _sGotoGuardName);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        #region DeviceHelper UI event|按设备处理界面显示事件
        /// <summary>
        /// Handle get guard list
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks">Out is need clear current thread tasks</param>
        public static void HandleGetGuardList(out bool bIsNeedClearCurrentThreadTasks)
        {
            // Same pattern as the other static entry points: the flag is false and nothing happens
            // when no view exists.
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_objGuardCtrlPanelView == null)
                {
                    return;
                }
                _objGuardCtrlPanelView.RefreshGuardListUI(out bIsNeedClearCurrentThreadTasks);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Add new preset to list
        /// </summary>
        /// <param name="sNewPresetName">New preset name</param>
        public static void HandleAddNewPresetToList(string sNewPresetName)
        {
            try
            {
                if (_objGuardCtrlPanelView == null)
                {
                    return;
                }
                _objGuardCtrlPanelView.AddNewPresetToListUI(sNewPresetName);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Add new preset to list
        /// </summary>
        /// <param name="sNewPresetName">New preset name</param>
        private void AddNewPresetToListUI(string sNewPresetName)
        {
            try
            {
                // Invoke runs synchronously on the control's UI thread, which WPF requires for
                // changes to a collection bound as ItemsSource.
                Dispatcher.Invoke(() =>
                {
                    //Add New PresetPoint
                    var objAddGuard = new PTZPointInfo
                    {
                        PTZPointIndex = _dicGuardList.Count,
                        PTZPointName = sNewPresetName,
                        PTZPointNameInSDK = sNewPresetName
                    };
                    // The index is the count before adding: with three items the new point gets 3,
                    // so indices stay 0 to n-1 only if the existing ones already are.
                    _dicGuardList.Add(objAddGuard);
                });
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Del preset to list
        /// </summary>
        /// <param name="sDelPresetName">Del preset name</param>
        public static void HandleDelPresetFromList(string sDelPresetName)
        {
            try
            {
                if (_objGuardCtrlPanelView == null)
                {
                    return;
                }
                _objGuardCtrlPanelView.DelPresetToListUI(sDelPresetName);
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Del preset to list UI
        /// </summary>
        /// <param name="sDelPresetName">Del preset name</param>
        private void DelPresetToListUI(string sDelPresetName)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    //Del PresetPoint
                    foreach (var objPresetPointInfo in _dicGuardList)
                    {
                        // Only the first point with a matching SDK name is removed; the break is
                        // required because changing the collection while foreach enumerates it
                        // throws InvalidOperationException.
                        if (objPresetPointInfo.PTZPointNameInSDK.Equals(sDelPresetName))
                        {
                            _dicGuardList.Remove(objPresetPointInfo);
                            break;
                        }
                    }
                    // The selection returns to the first entry whether or not anything was
                    // removed.
                    GuardList.SelectedIndex = 0;
                });
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// Refresh guard list UI
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks">Out is need clear current thread tasks</param>
        /// <returns>status</returns>
        private int RefreshGuardListUI(out bool bIsNeedClearCurrentThreadTasks)
        {
            JArray objRespArray = null;
            ObservableCollection<PTZPointInfo> dicPresetPoints;
            bIsNeedClearCurrentThreadTasks = false;
            // Starts at 1, so a non-zero status is returned if an exception is thrown before the
            // device call assigns it.
            int nResult = 1;
            var sOutRequestCmdString = string.Empty;
            try
            {
                //Get guard list
                nResult = LiveDevSdkModule.HandleGetPTZGuardList(out bIsNeedClearCurrentThreadTasks, out sOutRequestCmdString);
                var sOutRespBuffer = string.Empty;
                dicPresetPoints = null;

                SetupViewDevParams objSetupViewDevParams;
                EvraVia.ViewsModule.MainWindowModule.GetSetupViewDevParams(out objSetupViewDevParams);
                // The request string and status feed the parser; nResult is passed by ref and may
                // change here, and the parsed entries come back as objRespArray.
                DevSetPTZBusiness.GetPresetPointListInfos(sOutRequestCmdString, ref nResult, ref sOutRespBuffer, ref objSetupViewDevParams, out objRespArray);

                this.Dispatcher.Invoke(() =>
                {
                    //Init PTZ point list with JArray
                    int nSelectedIndex;
                    // Builds the temporary point list and the index to select from the device
                    // response.
                    DeviceHelper.InitPTZPointWhithJArray(false, "", ref objRespArray, ref dicPresetPoints, out nSelectedIndex);
                    //Copy Temp list to total
                    DevSetPTZBusiness.CopyPresetPointListToPTZGuardSource(ref dicPresetPoints, ref _dicGuardList);

                    // The copy happens first, so on a non-zero status the defaults replace
                    // whatever was copied; with status 0 the parsed list stays.
                    if (nResult != 0)
                    {
                        DeviceHelper.InitPresetToDefault(ref _dicGuardList);
                    }
                    //Update selected guard
                    GuardList.SelectedIndex = nSelectedIndex;
                });
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            // Callers receive the device status; only 0 leaves the parsed list in place.
            return nResult;
        }
        #endregion DeviceHelper UI event

    }//end class GuardCtrlPanelView
}//end namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels

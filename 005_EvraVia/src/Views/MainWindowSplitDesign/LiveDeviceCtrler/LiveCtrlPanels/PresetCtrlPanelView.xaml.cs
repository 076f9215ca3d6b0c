/*
 * Manages preset points for the live device: go to the selected preset, add a new named preset, or
 * delete the selected one. Adding is two-step. HandleAddPreset hides the list to expose the name
 * input, and confirming sends the add command. The list is only changed when the static
 * HandleAddNewPresetToList is called, which appends the entry and shows the list again. Deletion
 * works the same way: HandleDelPresetToDevice sends the command, HandleDelPresetFromList removes
 * the entry, and PopupDeleteNotice turns result codes into messages. All static entry points reach
 * the last constructed instance and do their UI work through its Dispatcher.
 */
using EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler;
using CyvaRia.Defines;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.SDK;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.ViewsModule;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PTZPointInfo = CynoNia.Defines.DeviceDefines.PTZPointInfo;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels
{
    /// <summary>
    /// PresetCtrlPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class PresetCtrlPanelView : UserControl
    {
        #region 字段、属性、构造函数

        /// <summary>
        /// Last constructed panel; static entry points return without effect while it is null.
        /// </summary>
        private static PresetCtrlPanelView _objPresetCtrlPanelView;

        /// <summary>
        /// SDK name of the preset last sent in a go-to command.
        /// </summary>
        private string _sGotoPresetName = "";
        /// <summary>
        /// Name last sent in an add command. It is cleared at the start of each confirm and remains
        /// empty when the confirm exits early.
        /// </summary>
        private string _sNewPresetName = "";
        /// <summary>
        /// SDK name of the preset last sent in a delete command.
        /// </summary>
        private string _sDelPresetName = "";

        /// <summary>
        /// Items source of PresetList. Its Count is used both for the 16-entry limit and as the
        /// index of a newly added entry.
        /// </summary>
        private ObservableCollection<PTZPointInfo> _dicPresetList = new ObservableCollection<PTZPointInfo>();

        public PresetCtrlPanelView()
        {
            try
            {
                InitializeComponent();
                _objPresetCtrlPanelView = this;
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
                // Unlike the cruise panel, this panel does not assign a DataContext on load.
                InitViewUI();
                AddEventHandler();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region InitViewUI - 初始化UI

        private void InitViewUI()
        {
            try
            {
                //预置点Combox，初始化默认UI
                DeviceHelper.InitPresetToDefault(ref _dicPresetList);
                PresetList.ItemsSource = _dicPresetList;
                PresetList.SelectedValuePath = "PTZPointIndex";//关键点索引ID
                PresetList.DisplayMemberPath = "PTZPointName";//关键点Name
                PresetList.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region AddEventHandler - 添加事件
        private void AddEventHandler()
        {
            try
            {
                // handledEventsToo is true so the handler still fires after the button has handled
                // the mouse press.
                PlayPreset.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePlayPreset), true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region HandlePlayPreset - 播放预置点
        private void HandlePlayPreset(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (PresetList == null || PresetList.SelectedItem == null)
                    return;

                if (!(PresetList.SelectedItem is PTZPointInfo))
                    return;

                PTZPointInfo objPtInfo = (PTZPointInfo)PresetList.SelectedItem;
                _sGotoPresetName = objPtInfo.PTZPointNameInSDK;
                if (StringHelper.IsEmpty(ref _sGotoPresetName))
                    return;

                #region 调用对应功能
                // Same go-to task as cruise playback, but with the preset command and false as the
                // second argument.
                LiveDevSdkModule.HandleGoToTask(IVY_PTZ_CMD.IVY_GOTO_PRESET_POINT, false, _sGotoPresetName);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
        #endregion

        #region HandleGetPresetList - 处理预置点列表

        public static void HandleGetPresetList(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_objPresetCtrlPanelView == null)
                    return;

                #region 调用对应功能
                _objPresetCtrlPanelView.RefreshPresetListUI(out bIsNeedClearCurrentThreadTasks);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// nResult starts at 1 and is set through ref by GetPresetPointListInfos. sErrorCode is
        /// filled but not read here.
        /// </summary>
        private void RefreshPresetListUI(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            JArray objRespArray = default;
            ObservableCollection<PTZPointInfo> dicGuardPresetPoints;
            int nResult = 1;
            try
            {
                string sErrorCode = string.Empty;
                dicGuardPresetPoints = null;
                SetupViewDevParams objSetupViewDevParams;
                MainWindowModule.GetSetupViewDevParams(out objSetupViewDevParams);
                // Queries the device with the current setup parameters on the calling thread; only
                // the list work runs on the UI thread.
                DevSetPTZBusiness.GetPresetPointListInfos(string.Empty, ref nResult, ref sErrorCode, ref objSetupViewDevParams, out objRespArray);
                Dispatcher.Invoke(
                () =>
                {
                    #region 调用公共方法，去重解析
                    // The response is parsed and copied into the guard source before nResult is
                    // checked. On failure the list is reset to defaults afterwards, which
                    // overwrites whatever was parsed.
                    DeviceHelper.InitPTZPointWhithJArray(false, "", ref objRespArray, ref _dicPresetList,out _);
                    DevSetPTZBusiness.CopyPresetPointListToPTZGuardSource(ref _dicPresetList, ref dicGuardPresetPoints);
                    #endregion

                    if (nResult != 0)
                    {
                        DeviceHelper.InitPresetToDefault(ref _dicPresetList);
                    }
                    ///默认UI
                    PresetList.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region HandleAddPreset - 添加预置点、删除
        private void HandleAddPreset(object sender, RoutedEventArgs e)
        {
            try
            {
                //预置点个数最大支持16个
                if (_dicPresetList != null && _dicPresetList.Count >= 16)
                {
                    // With 16 or more entries, the user gets a notification and the input box is
                    // not shown. For example, 16 entries blocks adding and 15 allows it.
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objMaxPresetNum.ToString());
                    return;
                }
                // Hides PresetList to reveal the name input. HandleAddPresetToDevice proceeds only
                // while the list is not Visible, and the true calls below restore it.
                DialogHelper.RefreshUIVisibility(PresetList, false, false);
                NewPresetName.Text = "";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleAddPresetToDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                // Names that fail the validation helper, with its limit of 20, are rejected
                // silently.
                if (!UsernameValidationRule.CheckDeviceNameRegex(NewPresetName.Text, 20))
                    return;

                _sNewPresetName = string.Empty;
                // Confirming only counts while in add mode, that is, while the list is hidden.
                if (PresetList.Visibility == Visibility.Visible)
                    return;

                //判断预置点是否存在
                foreach (PTZPointInfo objPtInfo in _dicPresetList)
                {
                    // A duplicate needs both the display name and the SDK name to equal the typed
                    // text, compared case-sensitively. A partial match is sent to the device.
                    if (objPtInfo.PTZPointName.ToString().Equals(NewPresetName.Text) && objPtInfo.PTZPointNameInSDK.ToString().Equals(NewPresetName.Text))
                    {
                        this.Dispatcher.Invoke(
                        () =>
                        {
                            NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objAlreadyExists.ToString());
                        }, DispatcherPriority.ApplicationIdle);
                        return;
                    }
                }

                _sNewPresetName = NewPresetName.Text;
                // The four edge names are rejected silently in both localized and English form.
                if (_sNewPresetName.Equals(LanguageDefines._objTopMost.ToString()) || _sNewPresetName.Equals(LanguageDefines._objBottomMost.ToString()) ||
                    _sNewPresetName.Equals(LanguageDefines._objLeftMost.ToString()) || _sNewPresetName.Equals(LanguageDefines._objRightMost.ToString()) ||
                    _sNewPresetName.Equals("TopMost") || _sNewPresetName.Equals("BottomMost") ||
                    _sNewPresetName.Equals("LeftMost") || _sNewPresetName.Equals("RightMost"))
                {
                    return;
                }

                #region 调用对应功能
                // Only sends the command. The list gains the entry later, through
                // HandleAddNewPresetToList.
                LiveDevSdkModule.HandleNewOrDelPresetTask(IVY_PTZ_CMD.IVY_ADD_PRESET_POINT, true, _sNewPresetName);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static void HandleAddNewPresetToList(string sNewPresetName)
        {
            try
            {
                if (_objPresetCtrlPanelView == null)
                    return;

                _objPresetCtrlPanelView.AddNewPresetToListUI(sNewPresetName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Maps delete result codes 1 to 4 to messages; for example, 3 shows
        /// _objPresetDeleteError2. Any other code, including 0, leaves sError empty and shows
        /// nothing.
        /// </summary>
        public static void PopupDeleteNotice(int nResult)
        {
            try
            {
                if (_objPresetCtrlPanelView == null)
                    return;

                string sError = string.Empty;
                switch (nResult)
                {
                    case 1:
                    {
                        sError = LanguageDefines._objPresetDeleteError1.ToString();
                        break;
                    }
                    case 2:
                    {
                        sError = LanguageDefines._objParamsErr.ToString();
                        break;
                    }
                    case 3:
                    {
                        sError = LanguageDefines._objPresetDeleteError2.ToString();
                        break;
                    }
                    case 4:
                    {
                        sError = LanguageDefines._objPresetDeleteError3.ToString();
                        break;
                    }
                }
                if (StringHelper.IsEmpty(ref sError))
                    return;

                // Queued at ApplicationIdle priority; Invoke still waits until the notification
                // call has run.
                _objPresetCtrlPanelView.Dispatcher.Invoke(
                () =>
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, sError);
                }, DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void AddNewPresetToListUI(string sNewPresetName)
        {
            try
            {
                this.Dispatcher.Invoke(
                () =>
                {
                    // The index is the count before Add; with 5 entries the new preset gets index
                    // 5.
                    PTZPointInfo objPointInfo = new PTZPointInfo
                    {
                        PTZPointIndex = _dicPresetList.Count,
                        PTZPointName = sNewPresetName,
                        PTZPointNameInSDK = sNewPresetName
                    };
                    // After appending, the list is shown again, which ends add mode.
                    _dicPresetList.Add(objPointInfo);

                    // 操作跨线程UI代码
                    DialogHelper.RefreshUIVisibility(PresetList, true, false);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Leaves add mode without changing the list or sending anything.
        /// </summary>
        private void HandCancelAddPreset(object sender, RoutedEventArgs e)
        {
            try
            {
                //取消，显示预置点列表
                DialogHelper.RefreshUIVisibility(PresetList, true, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Static entry point for removing a preset entry by its SDK name.
        /// </summary>
        public static void HandleDelPresetFromList(string sDelPresetName)
        {
            try
            {
                if (_objPresetCtrlPanelView == null)
                    return;

                _objPresetCtrlPanelView.DelPresetToListUI(sDelPresetName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void DelPresetToListUI(string sDelPresetName)
        {
            try
            {
                this.Dispatcher.Invoke(
                () =>
                {
                    //删除
                    foreach (PTZPointInfo objPtInfo in _dicPresetList)
                    {
                        // Removes only the first entry whose SDK name matches exactly. The break
                        // is required because modifying the collection would make the next foreach
                        // step throw. When nothing matches, the selection is still reset to the
                        // first entry.
                        if (objPtInfo.PTZPointNameInSDK.Equals(sDelPresetName))
                        {
                            _dicPresetList.Remove(objPtInfo);
                            break;
                        }
                    }
                    PresetList.SelectedIndex = 0;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDelPresetToDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PresetList == null || PresetList.SelectedItem == null)
                    return;

                _sDelPresetName = "";
                if (!(PresetList.SelectedItem is PTZPointInfo))
                    return;

                PTZPointInfo objPtInfo = (PTZPointInfo)PresetList.SelectedItem;
                _sDelPresetName = objPtInfo.PTZPointNameInSDK;
                // The four edge presets cannot be deleted. Only their English SDK names are
                // checked here.
                if (_sDelPresetName.Equals("TopMost") || _sDelPresetName.Equals("BottomMost") ||
                    _sDelPresetName.Equals("LeftMost") || _sDelPresetName.Equals("RightMost"))
                {
                    this.Dispatcher.Invoke(
                    () =>
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.SetupTask, LanguageDefines._objPresetDelNotice.ToString());
                    }, DispatcherPriority.ApplicationIdle);
                    return;
                }

                #region 调用对应功能
                // Only sends the command. The entry is removed later, through
                // HandleDelPresetFromList.
                LiveDevSdkModule.HandleNewOrDelPresetTask(IVY_PTZ_CMD.IVY_DEL_PRESET_POINT, false, _sDelPresetName);
                #endregion

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

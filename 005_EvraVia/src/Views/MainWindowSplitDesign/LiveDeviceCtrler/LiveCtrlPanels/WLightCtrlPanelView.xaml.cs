/*
 * A panel for switching a device's white light and siren on or off, setting brightness and siren
 * volume, and refreshing its controls from the device's current state. The constructor stores the
 * instance in a static field so the static refresh entry point can reach it. The refresh methods
 * query LiveDevSdkModule, keep the results in the cached parameter objects, and move control
 * updates onto the UI thread through Dispatcher.Invoke. Each command changes one field of a cached
 * object and sends the whole object, so its other fields keep whatever the last refresh or command
 * left there. The Loaded handler must run first, because it sets the DataContext and the flag that
 * most handlers check.
 */
using EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CyvaRia.StreamPlayer.LiveWndHelper;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using WinDialog = System.Windows.Window;
using EvraVia.ViewsModule.MainWindowSplitDesign;
using static CyvaRia.StreamPlayer.LiveWndHelper.LiveCtrlViewModule;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels
{
    /// <summary>
    /// WLightCtrlPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class WLightCtrlPanelView : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed panel, and a later instance replaces it.
        /// HandleRefreshWLPanelUIASync does nothing while this is null.
        /// </summary>
        private static WLightCtrlPanelView _objWLightCtrlPanelView;

        public WLightCtrlPanelView()
        {
            try
            {
                InitializeComponent();
                _objWLightCtrlPanelView = this;
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        #region 成员变量
        /// <summary>
        /// Set only after InitView has run in HandleLoaded. Until then, the handlers that check it
        /// ignore clicks and slider input.
        /// </summary>
        bool _bIsLoaded;
        LiveCtrlViewModule _objLiveCtrlViewModule;
        /// <summary>
        /// A cached white light state that is changed field by field and then sent whole. After a
        /// refresh it holds the device's values, so a brightness change also sends the current
        /// on/off state.
        /// </summary>
        WhiteLightBrightness _objWhiteLightBrightness = new WhiteLightBrightness();
        SirenParams _objSirenParams = new SirenParams();
        #endregion
        #region Help functions

        void InitView()
        {
            try
            {
                // If the shared view model is not available, the DataContext stays unset and
                // _objLiveCtrlViewModule stays null.
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out _objLiveCtrlViewModule))
                {
                    return;
                }
                DataContext = _objLiveCtrlViewModule;
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }

        #endregion
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitView();
                _bIsLoaded = true;
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }

        private void HandleOpenWhiteLight(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_bIsLoaded)
                {
                    return;
                }
                if (_objWhiteLightBrightness == null)
                {
                    return;
                }
                // Only enable is changed here, and brightness keeps its last value, so switching
                // the light on restores the previous brightness setting.
                _objWhiteLightBrightness.enable = 1;
                _ = LiveDevSdkModule.HandleSetWhiteLightSync(ref _objWhiteLightBrightness);
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        private void HandleCloseWhiteLight(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_bIsLoaded)
                {
                    return;
                }
                if (_objWhiteLightBrightness == null)
                {
                    return;
                }
                _objWhiteLightBrightness.enable = 0;
                _ = LiveDevSdkModule.HandleSetWhiteLightSync(ref _objWhiteLightBrightness);
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        /// <summary>
        /// Reads the slider when it is called rather than taking a value as a parameter, so both
        /// event overloads below send the same thing. For example, a slider at 63.7 is cast to 63.
        /// </summary>
        private void HandleModifyWLBrigness()
        {
            try
            {
                if (!_bIsLoaded)
                {
                    return;
                }
                if (_objWhiteLightBrightness == null)
                {
                    return;
                }
                _objWhiteLightBrightness.brightness = (int)WhiteLightBrignessSlider.Value;
                _ = LiveDevSdkModule.HandleSetWhiteLightSync(ref _objWhiteLightBrightness);
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        /// <summary>
        /// The mouse-button and drag-completed overloads both lead into the parameterless method,
        /// so the brightness is sent only when one of those events fires.
        /// </summary>
        private void HandleModifyWLBrigness(object sender, MouseButtonEventArgs e)
        {
            try
            {
                HandleModifyWLBrigness();
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        private void HandleModifyWLBrigness(object sender, DragCompletedEventArgs e)
        {
            try
            {
                HandleModifyWLBrigness();
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }

        private void HandleOpenSiren(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objSirenParams == null)
                {
                    return;
                }
                // Sets only the enable flag, so the cached siren volume is sent along with it
                // through HandleSirenConfigTask.
                _objSirenParams.sirenEnable = 1;
                _ = LiveDevSdkModule.HandleSirenConfigTask(ref _objSirenParams);
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        private void HandleCloseSiren(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_bIsLoaded)
                {
                    return;
                }
                if (_objSirenParams == null)
                {
                    return;
                }
                _objSirenParams.sirenEnable = 0;
                _ = LiveDevSdkModule.HandleSirenConfigTask(ref _objSirenParams);
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        private void HandleModifySirenVolume()
        {
            try
            {
                if (!_bIsLoaded)
                {
                    return;
                }
                if (_objSirenParams == null)
                {
                    return;
                }
                // The volume comes from the view model's _AudioVolume, which the bound control
                // updates and which RefreshSirenCmdUIASync fills from the device. It is sent
                // through HandleSirenVoiceTask, not the enable/config call.
                _objSirenParams.sirenvolume = _objLiveCtrlViewModule._AudioVolume;
                _ = LiveDevSdkModule.HandleSirenVoiceTask(ref _objSirenParams);
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        /// <summary>
        /// Same pattern as the brightness overloads: both input events end in the parameterless
        /// volume method.
        /// </summary>
        private void HandleModifySirenVolume(object sender, MouseButtonEventArgs e)
        {
            try
            {
                HandleModifySirenVolume();
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }
        private void HandleModifySirenVolume(object sender, DragCompletedEventArgs e)
        {
            try
            {
                HandleModifySirenVolume();
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }

        /// <summary>
        /// A static entry point, so callers do not need a reference to the panel. Both refresh
        /// methods write the out flag, so the caller receives the value set by the siren refresh.
        /// </summary>
        public static void HandleRefreshWLPanelUIASync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_objWLightCtrlPanelView == null)
                {
                    return;
                }
                _objWLightCtrlPanelView.RefreshWhiteLightCmdUIASync(out bIsNeedClearCurrentThreadTasks);
                _objWLightCtrlPanelView.RefreshSirenCmdUIASync(out bIsNeedClearCurrentThreadTasks);
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
        }

        /// <summary>
        /// Returns 0 once the query and UI update have run, or 1 if an exception was caught. The
        /// device call runs on the calling thread, and only the control updates are sent to the
        /// dispatcher.
        /// </summary>
        private int RefreshWhiteLightCmdUIASync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bool bIsFloodLightModel;
            bIsNeedClearCurrentThreadTasks = false;
            int iRet = 1;
            try
            {
                _ = LiveDevSdkModule.HandleGetWhiteLightTask(out bIsNeedClearCurrentThreadTasks, out WhiteLightBrightness objWhiteLightBrightness, out bIsFloodLightModel);
                // When the SDK gives back no object, the previous cached state stays in place, so
                // later commands still have an object to modify and send.
                if (objWhiteLightBrightness != null)
                {
                    _objWhiteLightBrightness = objWhiteLightBrightness;
                }
                // Dispatcher.Invoke blocks until the UI thread has applied these values, so the
                // method returns only after the controls reflect the queried state.
                Dispatcher.Invoke(() =>
                {
                    DialogHelper.RefreshUIVisibility(FloodLightText, bIsFloodLightModel, false, 0.4);
                    // Any nonzero enable counts as on. For example, enable 1 checks the On button
                    // and unchecks Off, while enable 0 does the reverse.
                    IsWhiteLightOnBtn.IsChecked = _objWhiteLightBrightness?.enable != 0;
                    IsWhiteLightOffBtn.IsChecked = !IsWhiteLightOnBtn.IsChecked;
                    WhiteLightBrignessSlider.Value = (int)_objWhiteLightBrightness?.brightness;
                });
                iRet = 0;
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
            return iRet;
        }
        /// <summary>
        /// Like the white light refresh, this returns 0 on success or 1 after a caught exception.
        /// The out flag ends up with the value from the second SDK call.
        /// </summary>
        private int RefreshSirenCmdUIASync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bool bIsSirenEnable;
            bIsNeedClearCurrentThreadTasks = false;
            int iRet = 1;
            try
            {
                _ = LiveDevSdkModule.HandleGetSirenEnableFlag(out bIsSirenEnable, out bIsNeedClearCurrentThreadTasks);
                // Converts the device's boolean to the 1/0 form used when the object is sent back
                // with HandleSirenConfigTask.
                _objSirenParams.sirenEnable = bIsSirenEnable ? 1 : 0;
                // The siren volume is written directly into the cached object's field. The speaker
                // volume and its availability flag are returned separately.
                _ = LiveDevSdkModule.HandleGetSirenVolume(out bool bIsSpeakerVolumeAvailable, out _objSirenParams.sirenvolume, out int iSpeakerVolume, out bIsNeedClearCurrentThreadTasks);
                // Copies the device values into the view model so the bound volume controls show
                // them. Because of this, a later HandleModifySirenVolume sends the refreshed
                // volume unless the user has changed it.
                _objLiveCtrlViewModule._AudioVolume = _objSirenParams.sirenvolume;
                _objLiveCtrlViewModule._SpeakerVolume = iSpeakerVolume;
                _objLiveCtrlViewModule._IsSpeakerVolumeAvailable = bIsSpeakerVolumeAvailable;

                // Only the on/off toggle states need the dispatcher here. The volumes reach the UI
                // through the view model properties set above.
                Dispatcher.Invoke(() =>
                {
                    IsSirenOnBtn.IsChecked = bIsSirenEnable;
                    IsSirenOffBtn.IsChecked = !bIsSirenEnable;
                });
                iRet = 0;
            }
            catch (Exception objExp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExp, true);
            }
            return iRet;
        }
    }
}

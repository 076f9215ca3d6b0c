/*
 * A WPF user control that turns left-button presses and releases on its direction, reset, focus
 * and zoom buttons into pan-tilt-zoom commands passed to LiveDevSdkModule.HandleCommPTZTask. When
 * HandleLoaded runs, it points the DataContext at the shared LiveCtrlViewModule instance and then
 * attaches the mouse handlers. A press sends a motion command, and on every button except reset
 * the release sends a matching stop, so motion commands are bracketed by stops. Every method
 * catches its own exceptions and hands them to ExceptionHelper.ExceptionParser, so a failed
 * command does not escape into the WPF event pipeline.
 */
using CyvaRia.Defines;
using EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels
{
    /// <summary>
    /// Interaction logic for PTZCtrlPanelView.xaml
    /// </summary>
    public partial class PTZCtrlPanelView : UserControl
    {
        #region LifeCycle
        /// <summary>
        /// Only loads the XAML; the view model and mouse handlers are attached later in
        /// HandleLoaded. If InitializeComponent throws, the error is reported and construction
        /// still completes.
        /// </summary>
        public PTZCtrlPanelView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        // Initialize the entire view
        private void InitView()
        {
            // Binding is best effort: any exception here is reported and the control keeps its
            // previous DataContext.
            try
            {
                // Initialize the datacontext
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out var liveCtrlViewModule))
                {
                    // When no view-model instance is available, DataContext is left untouched and
                    // stays inherited from the visual parent, so bindings resolve against that
                    // instead.
                    return;
                }

                // Set the datacontext
                DataContext = liveCtrlViewModule;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        #endregion

        #region EventHandler

        // Page is loaded
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // InitView catches its own exceptions and returns normally, so AddEventHandler
                // runs even when no view model could be bound; the command handlers do not depend
                // on the DataContext.
                InitView();
                AddEventHandler();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        // Add event handler
        private void AddEventHandler()
        {
            try
            {
                // Passing true for handledEventsToo makes these handlers fire even if another
                // handler has already marked the preview event handled, so the press reaches the
                // SDK regardless of the button's own click handling.
                PTZUp.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZUp), true);
                // Each direction button pairs a press handler with HandlePTZStop on release, so
                // movement is bracketed by a start and a stop command.
                PTZUp.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                PTZDown.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZDown), true);
                PTZDown.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                PTZLeft.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZLeft), true);
                PTZLeft.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                PTZRight.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZRight), true);
                PTZRight.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                PTZLeftUp.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZLeftUp), true);
                PTZLeftUp.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                PTZRightUp.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZRightUp), true);
                PTZRightUp.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                PTZLeftDown.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZLeftDown), true);
                PTZLeftDown.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                PTZRightDown.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZRightDown), true);
                PTZRightDown.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                // Reset registers only a press handler, so releasing this button sends no stop
                // command.
                PTZResetBtn.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandlePTZReset), true);
                FocusIncrease.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleFocusIncrease), true);
                // Focus buttons stop with the dedicated focus-stop command rather than the general
                // PTZ stop used by the direction buttons.
                FocusIncrease.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandleFocusStop), true);
                FocusDecrease.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleFocusDecrease), true);
                FocusDecrease.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandleFocusStop), true);
                ZoomIncrease.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleZoomIncrease), true);
                // Zoom buttons have no zoom-specific stop here; their release sends the same
                // general PTZ stop as the direction buttons.
                ZoomIncrease.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
                ZoomDecrease.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleZoomDecrease), true);
                ZoomDecrease.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandlePTZStop), true);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Ignores sender and event args; each press sends exactly one up command, and the paired
        /// release handler sends the stop.
        /// </summary>
        private void HandlePTZUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_UP);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Shared release handler for all eight direction buttons and both zoom buttons, so those
        /// ten registrations end with the same stop command.
        /// </summary>
        private void HandlePTZStop(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_STOP);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Sends a single down command per press; the stop comes from the release handler on the
        /// same button.
        /// </summary>
        private void HandlePTZDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_DOWN);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Sends a single left command per press; the release on PTZLeft sends the stop.
        /// </summary>
        private void HandlePTZLeft(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_LEFT);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Diagonal movement is sent as one combined command rather than separate left and up
        /// commands.
        /// </summary>
        private void HandlePTZLeftUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_LEFTUP);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Like the other diagonals, one combined command per press, ended by HandlePTZStop on
        /// release.
        /// </summary>
        private void HandlePTZRightUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_RIGHTUP);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Sends a single right command per press; the release on PTZRight sends the stop.
        /// </summary>
        private void HandlePTZRight(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_RIGHT);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Combined left-and-down command, ended by HandlePTZStop when the button is released.
        /// </summary>
        private void HandlePTZLeftDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_LEFTDOWN);

            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Combined right-and-down command, ended by HandlePTZStop when the button is released.
        /// </summary>
        private void HandlePTZRightDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_RIGHTDOWN);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Sends IVY_PTZ_RESET once per press; with no release handler, nothing follows it.
        /// </summary>
        private void HandlePTZReset(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_RESET);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// FocusIncrease maps to the FocusFar command; the release sends FocusStop.
        /// </summary>
        private void HandleFocusIncrease(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_FocusFar);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Used only as the release handler for the two focus buttons.
        /// </summary>
        private void HandleFocusStop(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_FocusStop);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// FocusDecrease maps to the FocusNear command, the counterpart of HandleFocusIncrease.
        /// </summary>
        private void HandleFocusDecrease(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_FocusNear);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// ZoomIncrease maps to ZoomIn; releasing the button sends the general PTZ stop through
        /// HandlePTZStop.
        /// </summary>
        private void HandleZoomIncrease(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_ZoomIn);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// ZoomDecrease maps to ZoomOut; like zoom in, it is ended by the general PTZ stop on
        /// release.
        /// </summary>
        private void HandleZoomDecrease(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveDevSdkModule.HandleCommPTZTask(IVY_PTZ_CMD.IVY_PTZ_CMD_ZoomOut);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        #endregion
    }
}

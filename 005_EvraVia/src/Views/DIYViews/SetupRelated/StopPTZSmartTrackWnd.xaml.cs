using IVYAppSkin.Controls.WndStyle;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DIYViews.SetupRelated
{
    /// <summary>
    /// StopPTZSmartTrackWnd.xaml 的交互逻辑
    /// </summary>
    public partial class StopPTZSmartTrackWnd : IVYSimpleWindow
    {
        /// <summary>
        /// Holds the open dialog so that a second request for any device is ignored while one is
        /// showing.
        /// </summary>
        private static StopPTZSmartTrackWnd _objStopPTZSmartTrackWnd = null;
        private              string                 _sDevUniqueKey = string.Empty;

        /// <summary>
        /// Construct function of Stop PTZ Smart Track window.
        /// </summary>
        /// <param name="sDevUniqueKey">The device UniqueKey which is need to operate PTZ.</param>
        public StopPTZSmartTrackWnd(string sDevUniqueKey)
        {
            try
            {
                InitializeComponent();
                _sDevUniqueKey = sDevUniqueKey;
                Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        /// <summary>
        /// Popup an dialog to stop PTZ smart tracking before move to edit ROI or do others.
        /// </summary>
        /// <param name="sDevUniqueKey">The unique key of the device which starts PTZ smart tracking.</param>
        public static void PopupStopPTZSmartTrackWnd(string sDevUniqueKey)
        {
            try
            {
                // Only one dialog at a time: if one is already showing, this call returns without
                // showing anything.
                if (_objStopPTZSmartTrackWnd == null) _objStopPTZSmartTrackWnd = new StopPTZSmartTrackWnd(sDevUniqueKey);
                else return;

                _objStopPTZSmartTrackWnd.ShowDialog();
                // Cleared after ShowDialog returns so the next request can open a new dialog; if
                // ShowDialog throws, the field stays set and later requests are ignored.
                _objStopPTZSmartTrackWnd = null;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }

        private void HandleGoToStopSmartTrack(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no device key there is no settings window to open, so the button does
                // nothing and this dialog stays open.
                if (StringHelper.IsEmpty(ref _sDevUniqueKey)) return;

                // The target menu is set before the settings window is built so that it opens on
                // the smart-track page.
                DeviceSetupModule.SetJumpToIPCMenu(DeviceSetupMenu.DetectorSetting, DeviceSetupMenu.AutoTrack);
                DevSetupWindow objIPCDevSetupView = new DevSetupWindow(_sDevUniqueKey);
                objIPCDevSetupView.ShowDialog();
                // This dialog closes only after the modal settings window returns.
                this.Close();
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, ref objErr, true);
            }
        }
    }
}

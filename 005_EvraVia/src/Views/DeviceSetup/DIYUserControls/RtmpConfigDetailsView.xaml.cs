using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Views.DeviceSetup.IPCSetupViews;
using EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// One RTMP push target slot of the RTMP page: shows its name and address, selects the slot
    /// on click and edits it in RtmpConfigSetupWnd.
    /// </summary>
    public partial class RtmpConfigDetailsView : UserControl
    {
        /// <summary>
        /// 1-based slot of the RTMP page this view shows.
        /// </summary>
        private int _nViewSequence = -1;

        /// <summary>
        /// Target of the slot, held by reference; null for an empty slot.
        /// </summary>
        private DeviceRTMPConfigInfo _objRTMPConfig;

        private DevBaseInfos _objDevBaseInfos;

        public RtmpConfigDetailsView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Fills the slot nViewSequence with objRTMPConfig; null leaves it empty.
        /// </summary>
        public void SetRTMPConfigInfos(int nViewSequence, DeviceRTMPConfigInfo objRTMPConfig, in DevBaseInfos objDevBaseInfos)
        {
            try
            {
                _nViewSequence = nViewSequence;
                _objRTMPConfig = objRTMPConfig;
                _objDevBaseInfos = objDevBaseInfos;

                RtmpNameText.Text = objRTMPConfig?.name ?? "";
                RtmpUrlText.Text = objRTMPConfig?.url ?? "";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Highlights the slot when it is the one selected.
        /// </summary>
        public void SwitchSelectUIStyle(bool bIsSelected)
        {
            try
            {
                SelectBorder.BorderBrush = bIsSelected ? SystemColors.HighlightBrush : Brushes.Transparent;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectConfig(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }
                RTMPSet.SwitchSelectedRTMPConfigIndex(_nViewSequence);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Edits the slot's target; the page is saved to the device when the dialog confirms.
        /// </summary>
        private void HandleEditConfig(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                RtmpConfigSetupWnd objRtmpConfigSetupWnd = new RtmpConfigSetupWnd();
                objRtmpConfigSetupWnd.SetRTMPConfig(_nViewSequence, in _objRTMPConfig, in _objDevBaseInfos);
                objRtmpConfigSetupWnd.ShowDialog();

                if (objRtmpConfigSetupWnd._bIsNeedToSave)
                {
                    SetRTMPConfigInfos(_nViewSequence, _objRTMPConfig, in _objDevBaseInfos);
                    VideoSettingsView.HandleSaveConfigs();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

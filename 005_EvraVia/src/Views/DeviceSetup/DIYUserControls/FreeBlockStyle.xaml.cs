/*
 * A zone block control whose setup happens in two steps. InitView stores the zone index, size,
 * opacity, background brush and zone area, and attaches the context menu at once. HandleLoaded
 * later copies the stored values onto the control and its colour grid. InitView must therefore run
 * before the Loaded handler fires, or the block shows default size, index 1 and no colour.
 */
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// FreeBlockStyle.xaml 的交互逻辑
    /// </summary>
    public partial class FreeBlockStyle : UserControl
    {
        /// <summary>
        /// Zero-based zone index. The label shows it plus one, so index 0 displays "1".
        /// </summary>
        public int _nZoneIndex;
        private double _nWidth;
        private double _nHeight;
        private double _nOpacity;
        private Brush _objBackgroundColor;

        public ZoneArea _ZoneArea { get; set; } = new ZoneArea();

        public FreeBlockStyle()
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
        /// The ref parameters are only read and never reassigned. Opacity defaults to 0.8 when not
        /// given.
        /// </summary>
        public void InitView(int nZoneIndex, double nWidth, double nHeight, ref ContextMenu objMenuItem, ref Brush objBKC, ref ZoneArea objZoneArea, double nOpacity = 0.8)
        {
            try
            {
                _nZoneIndex = nZoneIndex;
                _nWidth = nWidth;
                _nHeight = nHeight;
                _nOpacity = nOpacity;
                _ZoneArea = objZoneArea;
                _objBackgroundColor = objBKC;

                this.ContextMenu = objMenuItem;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Size comes from the InitView values, so a block built without InitView gets
                // width and height 0.
                this.Width = _nWidth;
                this.Height = _nHeight;
                IndexText.Text = (_nZoneIndex + 1).ToString();

                ColorBorderGrid.Opacity = _nOpacity;
                ColorBorderGrid.Background = _objBackgroundColor;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

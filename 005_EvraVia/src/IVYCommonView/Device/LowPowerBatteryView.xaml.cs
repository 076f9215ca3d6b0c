/*
 * Code-behind for a low-power battery view that only loads its XAML, passing any exception from
 * InitializeComponent to ExceptionHelper.ExceptionParser.
 */
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IVYCommonView.Device
{
    /// <summary>
    /// LowPowerBatteryView.xaml 的交互逻辑
    /// </summary>
    public partial class LowPowerBatteryView : UserControl
    {
        public LowPowerBatteryView()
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
    }
}

/*
 * Shows the add-device window and keeps the shared module's LAN search flag on for as long as the
 * window is open. The most recently built window is kept in a static field so the static handlers
 * can reach it. On close, the handler resets the manual add mode to UIDMode, turns the search flag
 * off and clears the reference.
 */
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceInfoModule;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.AddDevice
{
    /// <summary>
    /// AddDeviceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddDeviceWindow
    {
        /// <summary>
        /// Most recently constructed window; set to null by Dialog_Closed.
        /// </summary>
        static AddDeviceWindow _objAddDeviceWindow;

        public AddDeviceWindow()
        {
            try
            {
                InitializeComponent();
                DialogHelperEx.SetWndPopupStyle(this);
                _objAddDeviceWindow = this;
                // Subscribed before the search starts, so closing the window reaches Dialog_Closed
                // and switches the search back off.
                Closed += Dialog_Closed;

                //开启自动的局域网设备搜索
                StartSearch();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        public static void Dialog_Closed(object sender, EventArgs e)
        {
            try
            {
                if (AddDeviceModuleSingleton.Instance != null)
                {
                    AddDeviceModuleSingleton.Instance._objAddDeviceModule._ManualAddDevMode = AddDeviceModule.ManualAddDevMode.UIDMode;
                }

                // Dispatcher.Invoke runs StopSearch and Close on the window's UI thread even when
                // this static handler is called from another thread.
                _objAddDeviceWindow?.Dispatcher.Invoke(() => 
                {
                    //让自动的局域网设备搜索在此窗口退出后停止
                    _objAddDeviceWindow.StopSearch(); 
                    _objAddDeviceWindow.Close();
                });
                // Cleared afterwards, so later HandleCloseWindow calls do nothing until a new
                // window is built.
                _objAddDeviceWindow = null;
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        public static void HandleCloseWindow()
        {
            try
            {
                // Closing raises Closed, so the cleanup itself happens in Dialog_Closed.
                _objAddDeviceWindow?.Close();
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }

        #region 动作
        /// <summary>
        /// 启动监听器
        /// </summary>
        public void StartSearch()
        {
            try
            {
                // Does nothing when the singleton has no instance; StopSearch has the same guard.
                if (AddDeviceModuleSingleton.Instance != null)
                { AddDeviceModuleSingleton.Instance._objAddDeviceModule._InSearchWork = true; }
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        /// <summary>
        /// 停止监听器
        /// </summary>
        public void StopSearch()
        {
            try
            {
                if (AddDeviceModuleSingleton.Instance != null)
                { AddDeviceModuleSingleton.Instance._objAddDeviceModule._InSearchWork = false; }
            }
            catch (Exception objExcp)
            {
                ExceptionHelper.ExceptionParser(false, ref objExcp);
            }
        }
        #endregion
    }
}

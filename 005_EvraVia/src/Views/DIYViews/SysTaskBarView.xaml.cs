/*
 * Builds the control from its XAML, then gives both the "SysTrayMenu" context menu resource and
 * the IVYVmsTaskbar element the task bar view model held by TaskBarViewModuleSingleton. Both steps
 * run inside the constructor, and any exception is passed to ExceptionHelper.ExceptionParser with
 * false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.TaskBarModule;

namespace EvraVia.Views.DIYViews
{
    /// <summary>
    /// SysTaskBarView.xaml 的交互逻辑
    /// </summary>
    public partial class SysTaskBarView : UserControl
    {
        #region private member
        private ContextMenu _objTaskbarMenu;
        #endregion
        public SysTaskBarView()
        {
            try
            {
                InitializeComponent();

                // Runs after InitializeComponent because it needs the XAML resources and the named
                // IVYVmsTaskbar element to exist.
                HandleLoaded();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLoaded()
        {
            try
            {
                _objTaskbarMenu = (ContextMenu)this.FindResource("SysTrayMenu");

                // If any of the three is null, neither the menu nor the icon gets a DataContext,
                // and nothing in this class tries again later.
                if ((TaskBarViewModuleSingleton.Instance != null) &&
                    (TaskBarViewModuleSingleton.Instance._objTaskBarViewModule != null) &&
                    (_objTaskbarMenu != null))
                {
                    _objTaskbarMenu.DataContext = TaskBarViewModuleSingleton.Instance._objTaskBarViewModule;
                    // The icon hands its own DataContext to the menu whenever that changes, and binds
                    // its double-click: it takes the same one.
                    IVYVmsTaskbar.DataContext = TaskBarViewModuleSingleton.Instance._objTaskBarViewModule;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

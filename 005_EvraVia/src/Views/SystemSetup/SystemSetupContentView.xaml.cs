/*
 * Code-behind for the system setup content area, which hosts several settings panels and a shared
 * save button. On load it sets the DataContext to the singleton's setup module and refreshes
 * whichever panel is visible. Later property-change notifications repeat that refresh until the
 * hosting window reports closing through SetWindowClose. Saving calls the visible panel's save
 * method and reports the result through the wait mask that InitView places in
 * OperateSyncStatusMask. Each refresh or save acts on just one of the basic, record or group
 * panels, checked in that order.
 */
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EvraVia.Views.DIYViews;

namespace EvraVia.Views.SystemSetup
{
    /// <summary>
    /// SystemSetupContentView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSetupContentView : UserControl
    {
        #region Private Fields
        /// <summary>
        /// Mask control created once per view and reused: InitView attaches it, and
        /// HandleSaveConfigs removes its wait state after each save.
        /// </summary>
        private OperateSyncMaskView _objOperateSyncMaskView = new OperateSyncMaskView();

        /// <summary>
        /// Set by HandleLoaded; together with _bIsClosing it limits HandleSystemInfos to refreshing
        /// between load and window close.
        /// </summary>
        private bool _bIsLoaded = false;
        /// <summary>
        /// Set by SetWindowClose and never cleared, so once the window is closing, change
        /// notifications no longer refresh the panels.
        /// </summary>
        private bool _bIsClosing = false;
        #endregion

        #region Constructor
        public SystemSetupContentView()
        {
            try
            {
                // InitializeComponent must run first so that OperateSyncStatusMask exists before
                // InitView adds the mask to it.
                InitializeComponent();
                InitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitView()
        {
            try
            {
                if (_objOperateSyncMaskView == null) { return; }

                OperateSyncStatusMask.Children.Add(_objOperateSyncMaskView);
                // Places the mask in row 0, column 0 of the OperateSyncStatusMask grid.
                Grid.SetRow(_objOperateSyncMaskView, 0);
                Grid.SetColumn(_objOperateSyncMaskView, 0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Callback functions

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Marked loaded before the first refresh so later change notifications are allowed
                // through.
                _bIsLoaded = true;

                // DataContext is assigned only when the singleton instance exists; otherwise the
                // refresh still runs with the existing context.
                if(ViewsModule.SystemSetupModule.SystemSetupModuleSingleton.Instance != null)
                {
                    this.DataContext = ViewsModule.SystemSetupModule.SystemSetupModuleSingleton.Instance._objSystemSetupModule;
                }

                HandleRefreshSystemInfos();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public void SetWindowClose()
        {
            try
            {
                _bIsClosing = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleRefreshSystemInfos()
        {
            try
            {
                // Returns without refreshing when the basic or record panel is missing.
                if (BasicSettings == null || RecordSettings == null) { return; }

                // Only the first visible panel in basic, record, group order is reloaded; for
                // example, if both basic and group are visible, only basic is refreshed.
                if (BasicSettings.Visibility == Visibility.Visible)
                {
                    BasicSettings.HandleGetBasicSettings();
                }
                else if (RecordSettings.Visibility == Visibility.Visible)
                {
                    RecordSettings.HandleGetRecordSchedules();
                }
                else if (GroupSettings.Visibility == Visibility.Visible)
                {
                    GroupSettings.HandleRefGroupShowIndex();
                }

                // The save button's visibility flag is false while the config panel is visible and
                // true otherwise, whichever data panel was refreshed.
                if (ConfigSettings.Visibility == Visibility.Visible)
                {
                    DialogHelper.RefreshUIVisibility(SetupSaveBtn, false, false);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(SetupSaveBtn, true, false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSystemInfos(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Continues only when the helper accepts this property change.
                if (!DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e)) { return; }

                // Changes that arrive before HandleLoaded or after SetWindowClose are ignored.
                if (!_bIsLoaded || _bIsClosing) { return; }

                HandleRefreshSystemInfos();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSaveConfigs(object sender, RoutedEventArgs e)
        {
            try
            {
                // The background task only schedules the work: the panel save calls and the mask
                // update run on the UI thread at Background priority, because they touch controls.
                Task.Factory.StartNew(
                   () =>
                   {
                       try
                       {
                           // Stays false when no panel is visible, so the mask then receives the
                           // failure code.
                           bool bIsSaved = false;

                           this.Dispatcher.BeginInvoke(
                             new Action(() =>
                             {                   
                                 if(BasicSettings.Visibility == Visibility.Visible)
                                 {
                                     bIsSaved = BasicSettings.SaveBasicSettings();
                                 }
                                 else if(RecordSettings.Visibility == Visibility.Visible)
                                 {
                                     bIsSaved = RecordSettings.SaveRecordSchedules();
                                 }
                                 else if(GroupSettings.Visibility == Visibility.Visible)
                                 {
                                     bIsSaved = GroupSettings.UpdateGroupZIndex();
                                 }

                                 if (_objOperateSyncMaskView == null) { return; }

                                 // Code 0 is passed after a successful save and 1 otherwise.
                                 if (bIsSaved)
                                     _objOperateSyncMaskView.RemoveWaitAWhileMask(true, 0);
                                 else
                                     _objOperateSyncMaskView.RemoveWaitAWhileMask(true, 1);
                             }),
                             System.Windows.Threading.DispatcherPriority.Background);
                       }
                       catch (Exception)
                       {

                       }

                       return;
                   });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClickCancleBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetWindow yields null when this control is not hosted in a window, and the click
                // then does nothing.
                Window nMainWnd = Window.GetWindow(this);
                if (nMainWnd == null) { return; }

                // Close is queued at ApplicationIdle priority, so pending input and rendering are
                // processed before the window closes; Invoke waits until the close has run.
                nMainWnd.Dispatcher.Invoke(
                    () =>
                    {
                        nMainWnd.Close();
                    },
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

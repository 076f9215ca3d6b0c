/*
 * Window for importing a batch configuration into every group's selected devices of one device
 * type. When the window loads, it binds to the shared DevConfigSetModule instance and has that
 * module build the group list in import mode. The static SetNotEqualTypeCannotSelect lets outside
 * code push the chosen product name to every group view. Import requires a type name in
 * DevConfigSetModule._FirstlySelectedDevTypeName, masks the UI, and calls HandleBatchImportCfg on
 * each group view on a background task. A confirmed cancel in HandleCloseBtn sets a flag that the
 * loop checks between groups, and HandleClosed resets the module's import selection.
 */
using IVYAppSkin.Controls.WndStyle;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.Views.DeviceInfoRelated;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.SystemSetup.BatchConfigSet
{
    /// <summary>
    /// BatchCfgImportView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchCfgImportView : IVYSimpleWindow
    {
        #region Singleton

        /// <summary>
        /// Set by each constructor to the newest window after InitializeComponent succeeds;
        /// SetNotEqualTypeCannotSelect does nothing while it is null.
        /// </summary>
        public static BatchCfgImportView _objBatchCfgImportView = null;

        #endregion

        /// <summary>
        /// Set only by HandleCancelProcess after the user confirms. The import loop checks it
        /// before each group, so a group already in progress finishes first; the loop clears it
        /// when it stops.
        /// </summary>
        private bool _bIsCancelClicked;

        /// <summary>
        /// Device group views by group id, filled by DevConfigSetModule.InitExportOrImportViewUI.
        /// </summary>
        private Dictionary<long, DevConfigSetGroupView> _dicDevGroups;

        /// <summary>
        /// Group UI elements by key, filled with the group views.
        /// </summary>
        private ConcurrentDictionary<string, UIElement> _dicUIElement;

        /// <summary>
        /// Grid rows of the group list by key.
        /// </summary>
        private ConcurrentDictionary<string, RowDefinition> _dicRowList;

        #region Constructor

        public BatchCfgImportView()
        {
            // Created outside the try block so InitViews never passes null by ref, even if
            // InitializeComponent throws.
            _dicUIElement = new ConcurrentDictionary<string, UIElement>();
            _dicRowList = new ConcurrentDictionary<string, RowDefinition>();
            _dicDevGroups = new Dictionary<long, DevConfigSetGroupView>();

            try
            {
                InitializeComponent();

                _objBatchCfgImportView = this;

                DialogHelperEx.SetWndPopupStyle(this,false, false, true, null);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region Private Method

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DevConfigSetModuleSingleton.Instance != null &&
                    DevConfigSetModuleSingleton.Instance._objDevConfigSetModule != null)
                {
                    DataContext = DevConfigSetModuleSingleton.Instance._objDevConfigSetModule;
                }

                InitViews();
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #region Init UI

        private void InitViews()
        {
            try
            {
                // false selects import mode; the module may fill or replace the list control and
                // the dictionaries.
                DevConfigSetModule.InitExportOrImportViewUI(false,
                    ref DevGroupListWiew,
                    ref _dicDevGroups,
                    ref _dicUIElement,
                    ref _dicRowList);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region External Event

        /// <summary>
        /// Unlike the export handler, this does not check for an empty name; the name is forwarded
        /// as given.
        /// </summary>
        public static void SetNotEqualTypeCannotSelect(string sDstSelectProductName)
        {
            try
            {
                if (_objBatchCfgImportView == null)
                {
                    return;
                }
                
                _objBatchCfgImportView.SetNotEqualTypeCannotSelectUI(sDstSelectProductName);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }
        
        private void SetNotEqualTypeCannotSelectUI(string sDstSelectProductName)
        {
            try
            {
                if (_dicDevGroups == null ||
                    _dicDevGroups.Count <= 0)
                {
                    return;
                }

                // Every group view receives the name and applies it to its own devices.
                foreach (KeyValuePair<long, DevConfigSetGroupView> oItem in _dicDevGroups)
                {
                    oItem.Value.SetNotEqualTypeCannotSelectUI(sDstSelectProductName);
                }
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region Import

        private void HandleImportCfg(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no groups, it returns without any notice to the user.
                if (_dicDevGroups == null ||
                    _dicDevGroups.Count <= 0)
                {
                    return;
                }

                // An empty type name means no device was chosen; the user gets the same "select
                // device first" notice as in export.
                string sSelectDevTypeName = DevConfigSetModule._FirstlySelectedDevTypeName;
                if (StringHelper.IsEmpty(ref sSelectDevTypeName))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objSelDevFirst.ToString(), 0);
                    return;
                }
                // The UI is masked before the task starts, so Import and Select All cannot start a
                // second run.
                SetImportingUI(true);
                
                Task.Factory.StartNew(() =>
                {
                    HandleBatchImportCfg();
                });
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }
        /// <summary>
        /// Beyond what export masks, this also masks the Select All button, so the selection cannot
        /// change while an import runs.
        /// </summary>
        private void SetImportingUI(bool bIsImporting)
        {
            try
            {
                DialogHelper.RefreshUIVisibility(ImportBtn,
                    !bIsImporting,
                    false,
                    ConstDefines._GUIMaskLayerOpacity40);
                DialogHelper.RefreshUIVisibility(SelectALLBtn,
                    !bIsImporting,
                    true,
                    ConstDefines._GUIMaskLayerOpacity100);
                DialogHelper.RefreshUIVisibility(DevGroupListWiew,
                    !bIsImporting,
                    true,
                    ConstDefines._GUIMaskLayerOpacity100);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// Returns 1 on an early exit or an exception and 0 after the loop, including a cancelled
        /// one. The UI is restored through Dispatcher.Invoke because this runs on a worker thread;
        /// the early returns skip that reset.
        /// </summary>
        private int HandleBatchImportCfg()
        {
            var iRet = 1;
            try
            {
                if (_dicDevGroups == null ||
                    _dicDevGroups.Count <= 0)
                {
                    return iRet;
                }
                
                string sSelectDevTypeName = DevConfigSetModule._FirstlySelectedDevTypeName;
                if (StringHelper.IsEmpty(ref sSelectDevTypeName))
                {
                    return iRet;
                }

                foreach (KeyValuePair<long, DevConfigSetGroupView> oItem in _dicDevGroups)
                {
                    if (_bIsCancelClicked)
                    {
                        _bIsCancelClicked = false;
                        break; //Impot Cancel Clicked
                    }

                    // Passes the live static field, not the local copy checked above, so a change
                    // to it during the loop reaches the later groups.
                    oItem.Value.HandleBatchImportCfg(DevConfigSetModule._FirstlySelectedDevTypeName);
                }

                Dispatcher.Invoke(() =>
                {
                    SetImportingUI(false);
                });
                iRet = 0;
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
            return iRet;
        }

        #endregion

        #region Select

        /// <summary>
        /// bIsSelectAll is the inverse of the button's current IsChecked, with null read as false.
        /// Example: IsChecked true gives false, and the stored type name is kept and passed on;
        /// IsChecked false or null gives true, the type name is cleared first, and every group
        /// receives an empty string.
        /// </summary>
        private void HandleSelectAllSameTypeDev(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_dicDevGroups == null)
                {
                    return;
                }

                var bIsSelectAll = !SelectALLBtn.IsChecked.GetValueOrDefault();
                if (bIsSelectAll)
                {
                    DevConfigSetModule._FirstlySelectedDevTypeName = string.Empty;
                }

                foreach (KeyValuePair<long, DevConfigSetGroupView> oItem in _dicDevGroups)
                {
                    oItem.Value.HandleSelectAllSameTypeDev(bIsSelectAll,
                        DevConfigSetModule._FirstlySelectedDevTypeName);
                }
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region Cancel

        /// <summary>
        /// Both the return value and bIsConfirmCancel are true only after the user confirms the
        /// dialog; on refusal or an exception both stay false. The flag is set even when no import
        /// is running.
        /// </summary>
        private bool HandleCancelProcess(out bool bIsConfirmCancel)
        {
            var bIsNeedCancel = false;
            bIsConfirmCancel = false;

            try
            {
                // A false result means the user did not confirm the cancel notice.
                if (!DialogHelperEx.PopupOperateConfirmWnd("", 
                        VMSTaskType.DevCfgImportCancelTask,
                        LanguageDefines._objCancelImportNotice.ToString()))
                {
                    return bIsNeedCancel;
                }

                _bIsCancelClicked = true;
                bIsNeedCancel = true;
                bIsConfirmCancel = true;
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
            return bIsNeedCancel;
        }

        /// <summary>
        /// Calls Close; any closing confirmation is left to the window's closing handlers.
        /// </summary>
        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region Close

        /// <summary>
        /// Sets e.Cancel, so the window stays open unless the user confirms. Once the user
        /// confirms, the close goes ahead and the cancel flag is left for a running import loop to
        /// pick up.
        /// </summary>
        private void HandleCloseBtn(object sender, CancelEventArgs e)
        {
            try
            {
                if (!HandleCancelProcess(out var bIsConfirmCancel) ||
                    !bIsConfirmCancel)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        private void HandleClosed(object sender, EventArgs e)
        {
            try
            {
                // Runs after the close has gone through, resetting the module's import selection
                // state, which is reached through the DevConfigSetModule type, not through this
                // window.
                DevConfigSetModule.ResetImportSelectedStatus();
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #endregion
    }
}

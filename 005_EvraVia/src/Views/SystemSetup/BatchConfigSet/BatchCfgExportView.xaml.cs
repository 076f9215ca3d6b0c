/*
 * Window for exporting the batch configuration of one chosen device. When the window loads, it
 * binds to the shared DevConfigSetModule instance and lets that module build the group list and
 * fill the three dictionaries in export mode. Outside code reports device selection changes
 * through the static HandleSelectedExportDev, which forwards them to every group view of the
 * newest window. The export button reads the selected device key and a save path, masks the UI,
 * then runs a background task that calls HandleExportCfg on each group view in turn and restores
 * the UI through the Dispatcher.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.Views.DeviceInfoRelated;
using IVYAppSkin.Controls.WndStyle;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.SystemSetup.BatchConfigSet
{
    /// <summary>
    /// BatchCfgExportView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchCfgExportView : IVYSimpleWindow
    {
        #region Singleton

        /// <summary>
        /// Set by each constructor to the newest window, and only after InitializeComponent
        /// succeeds. The static handlers do nothing while it is null.
        /// </summary>
        public static BatchCfgExportView _objBatchCfgExportView = null;

        #endregion

        /// <summary>
        /// Checked between group views in the export loop; whoever stops the loop also resets it to
        /// false, so the next export starts uncancelled.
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

        public BatchCfgExportView()
        {
            // Created outside the try block, so these collections exist even if
            // InitializeComponent throws; InitViews passes them by ref and must not receive null.
            _dicUIElement = new ConcurrentDictionary<string, UIElement>();
            _dicRowList = new ConcurrentDictionary<string, RowDefinition>();
            _dicDevGroups = new Dictionary<long, DevConfigSetGroupView>();
            
            try
            {
                InitializeComponent();

                // Registered after InitializeComponent, so if that throws, the static keeps its
                // previous value.
                _objBatchCfgExportView = this;

                DialogHelperEx.SetWndPopupStyle(this, false, false, true, null);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// The DataContext is set only when the singleton and its module both exist; InitViews runs
        /// either way.
        /// </summary>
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
                // true selects export mode. The ref arguments let the module fill or replace the
                // list control and all three dictionaries.
                DevConfigSetModule.InitExportOrImportViewUI(true,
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
        /// Does nothing for an empty key or before any window exists. Exceptions go to
        /// ExceptionParser and are not rethrown to the caller.
        /// </summary>
        public static void HandleSelectedExportDev(string sDevUniqueKey, bool bIsExportDevSelected)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }

                if (_objBatchCfgExportView == null)
                {
                    return;
                }

                _objBatchCfgExportView.SetExportDevSelectedUI(sDevUniqueKey, bIsExportDevSelected);
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        private void SetExportDevSelectedUI(string sDevUniqueKey, bool bIsExportDevSelected)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }
                
                // Every group view gets the key; this loop does not check which group holds the
                // device.
                foreach (KeyValuePair<long, DevConfigSetGroupView> oItem in _dicDevGroups)
                {
                    oItem.Value.SetExportDevSelectedUI(sDevUniqueKey, bIsExportDevSelected);
                }
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        #endregion

        #region Export

        private void HandleExportCfg(object sender, RoutedEventArgs e)
        {
            try
            {
                // A device must be selected first; without one the user sees the "select device
                // first" notice and nothing else happens.
                string sSelectDevKey = DevConfigSetModule._ExportSelectedDevKey;
                if (StringHelper.IsEmpty(ref sSelectDevKey))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objSelDevFirst.ToString(), 0);
                    return;
                }
                
                SetupViewDevParams objLocalDevOperateParams;
                // Returns silently when no parameters or no device info can be built for the key.
                DevSetBusinessHelper.CreateSetupViewDevParams(sSelectDevKey, out objLocalDevOperateParams);
                if (objLocalDevOperateParams == null ||
                    objLocalDevOperateParams._objDeviceInfo == null)
                {
                    return;
                }

                var bIsChooseOk = false;
                string sFilePath = "";

                DevInfoInDb objSelectedDevInDB = null;
                // The database record may stay null; the ?. then passes null to the save-path
                // dialog in place of the device's unique key.
                objLocalDevOperateParams.GetDevInfoInDb(ref objSelectedDevInDB);

                FilesManager.GetSaveFilePath(GlobalDefines._sChooseBinFile,
                    objSelectedDevInDB?.DevOperateUniqueKey,
                    ref bIsChooseOk,
                    ref sFilePath);

                // A cancelled dialog leaves all state unchanged.
                if (!bIsChooseOk)
                {
                    return;
                }
                
                // The chosen path reaches the export work only through this static module field,
                // not as an argument to HandleExportCfgAsync.
                DevConfigSetModule._AboutExportFileName = sFilePath;
                // The UI is masked before the task starts, so the export button cannot start a
                // second run while this one is in progress.
                SetImportingUI(true);

                // Runs the export off the UI thread; its int result is discarded.
                Task.Factory.StartNew(() =>
                {
                    HandleExportCfgAsync();
                });
            }
            catch (Exception oException)
            {
                ExceptionHelper.ExceptionParser(false, ref oException);
            }
        }

        /// <summary>
        /// Passes the inverse of bIsImporting as the visibility flag, with opacity 40 for the
        /// button and 100 for the group list.
        /// </summary>
        private void SetImportingUI(bool bIsImporting)
        {
            try
            {
                DialogHelper.RefreshUIVisibility(ExportBtn,
                    !bIsImporting,
                    false,
                    ConstDefines._GUIMaskLayerOpacity40);
                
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
        /// Returns 1 on an early exit or an exception, and 0 once the loop ends, including when the
        /// cancel flag broke it. It runs on a worker thread, so the UI reset goes through
        /// Dispatcher.Invoke; on the early returns the reset is not reached.
        /// </summary>
        private int HandleExportCfgAsync()
        {
            var iRet = 1;
            try
            {
                if (_dicDevGroups == null ||
                    _dicDevGroups.Count <= 0)
                {
                    return iRet;
                }

                // Re-reads the static key on the worker thread rather than taking it from the
                // click handler.
                string sSelectDevKey = DevConfigSetModule._ExportSelectedDevKey;
                if (StringHelper.IsEmpty(ref sSelectDevKey))
                {
                    return iRet;
                }

                foreach (KeyValuePair<long, DevConfigSetGroupView> oItem in _dicDevGroups)
                {
                    if (_bIsCancelClicked)
                    {
                        _bIsCancelClicked = false;
                        break;
                    }

                    oItem.Value.HandleExportCfg(sSelectDevKey);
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

        #region Cancel

        /// <summary>
        /// Closes the window without waiting for a running export task.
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

        #endregion
    }
}

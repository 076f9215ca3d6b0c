/*
 * Drives one device row in a configuration import/export dialog. The constructor stores the
 * device's identity and builds its SetupViewDevParams, and HandleLoaded takes a DevConfigSetModule
 * from the DataContext and sets up the view. The owning view then calls the batch methods on each
 * row. HandleBatchImportTask or HandleExportCfgTask runs the transfer only on the checked row
 * whose product name or unique key matches the target, and writes progress into the module's
 * _DevConfigSetUIStatus. Selection and visibility helpers filter rows the same way, comparing
 * strings after ToUpper so case is ignored.
 */
namespace EvraVia.Views.DeviceInfoRelated
{
    using CyvaRia.Defines;
    using CyvaRia.SDKHelper.DeviceSetupBusiness;
    using CynoNia.Model.WinApi;
    using CynoNia.Model.Wins;
    using CynoNia.SDK;
    using EvraVia.ViewsModule.DeviceUIModule;
    using System;
    using System.Threading;
    using System.Windows.Controls;

    /// <summary>
    /// DevConfigSetView.xaml 的互動邏輯
    /// </summary>
    public partial class DevConfigSetView : UserControl
    {
        /// <summary>
        /// Set by InitView from the availability check. The task and UI-adjusting methods return
        /// early while it is false.
        /// </summary>
        private bool _bIsDevAvailable;

        /// <summary>
        /// Filled in the constructor by CreateSetupViewDevParams from the unique key. It is passed
        /// by ref to the import and backup business calls, so those calls can update it.
        /// </summary>
        private SetupViewDevParams _objDevParams;

        /// <summary>
        /// Stays null until HandleLoaded finds a DevConfigSetModule DataContext. Every status read
        /// and write goes through it.
        /// </summary>
        private DevConfigSetModule _objDevConfigSetModule;

        private DevConfigInfos _objDevConfigInfos;

        /// <summary>
        /// Holds the constructor arguments. _bIsExportNotImportMode picks the export path (true) or
        /// the import path (false) for clicks and selection changes.
        /// </summary>
        public class DevConfigInfos
        {
            public bool _bIsExportNotImportMode;
            public string _sProductName;
            public string _sDevUniqueKey;
            public string _sDevOperateKey;
            public string _sDevShowName;
        }

        /// <summary>
        /// The ref arguments are only read here. Their values are copied into _objDevConfigInfos
        /// and _objDevParams.
        /// </summary>
        public DevConfigSetView(bool bIsExportNotImportMode, ref string sDevUniqueKey, ref string sDevOperateUniqueKey,
           ref string sDevShowName, ref string sDevProductName, ref DeviceInfo objDeviceInfo)
        {
            // Created outside the try block, so later handlers can dereference it even if the
            // setup below throws.
            _objDevConfigInfos = new DevConfigInfos();

            InitializeComponent();
            try
            {
                this._objDevConfigInfos._bIsExportNotImportMode = bIsExportNotImportMode;
                this._objDevConfigInfos._sDevUniqueKey = sDevUniqueKey;
                this._objDevConfigInfos._sDevOperateKey = sDevOperateUniqueKey;
                this._objDevConfigInfos._sDevShowName = sDevShowName;
                this._objDevConfigInfos._sProductName = sDevProductName;

                // The params object is supplied through the ref argument, so the device info can
                // only be attached after this call returns.
                DevSetBusinessHelper.CreateSetupViewDevParams(0, sDevUniqueKey, ref this._objDevParams);

                this._objDevParams._objDeviceInfo = objDeviceInfo;
                // The result is discarded here. InitView repeats the same check to set
                // _bIsDevAvailable.
                SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref this._objDevParams, true);
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        private void HandleLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Only a DevConfigSetModule DataContext is taken; with any other DataContext the
                // field keeps its current value.
                if (this.DataContext is DevConfigSetModule)
                {
                    this._objDevConfigSetModule = this.DataContext as DevConfigSetModule;
                }

                InitView();
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        private void InitView()
        {
            try
            {
                // When the params are missing or the check fails, the row is marked unavailable,
                // its grid is hidden and the module status is reset to InitStatus.
                if (this._objDevParams == null || !SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(
                    ref this._objDevParams, true))
                {
                    this._bIsDevAvailable = false;
                    DialogHelper.RefreshUIVisibility(this.DevConfigSetViewGrid, false);
                    this._objDevConfigSetModule._DevConfigSetUIStatus =
                        DevConfigSetUIStatus.InitStatus;
                }
                else
                {
                    this._bIsDevAvailable = true;
                }

                // Shows the radio button in export mode and hides it in import mode.
                if (this._objDevConfigInfos._bIsExportNotImportMode)
                {
                    DialogHelper.RefreshUIVisibility(this.DevSelectedRadioBtn, true, false);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(this.DevSelectedRadioBtn, false, false);
                }

                // For example, show name "Cam1" and product "X100" give the label "Cam1 (X100)".
                this.DevSelectedRadioBtn.Content = this._objDevConfigInfos._sDevShowName
                    + " (" + this._objDevConfigInfos._sProductName + ")";
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        /// <summary>
        /// DevSelectedChkBox的單擊事件
        /// </summary>
        private void HandleClickChkBox(object sender,
            System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A null IsChecked counts as unchecked. Import rows record the choice through
                // StoreImportSelectedDevs, and export rows through HandleSelectExportDev.
                bool bIsChecked = this.DevSelectedRadioBtn.IsChecked.GetValueOrDefault();
                if (!this._objDevConfigInfos._bIsExportNotImportMode)
                {
                    DevConfigSetModule.StoreImportSelectedDevs(
                        this._objDevConfigInfos._sDevUniqueKey, this._objDevConfigInfos._sProductName,
                        bIsChecked, false);
                }
                else
                {
                    DevConfigSetModule.HandleSelectExportDev(
                        this._objDevConfigInfos._sDevUniqueKey, bIsChecked);
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        /// <summary>
        /// Reads the module assigned in HandleLoaded, so it should only be called after the control
        /// has loaded.
        /// </summary>
        public DevConfigSetUIStatus GetImportStatus()
        {
            return this._objDevConfigSetModule._DevConfigSetUIStatus;
        }

        /// <summary>
        /// Returns false when no module has been bound yet.
        /// </summary>
        public bool IsDevChecked()
        {
            try
            {
                return this._objDevConfigSetModule != null &&
                        this._objDevConfigSetModule._IsDevChecked;
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }

            return false;
        }

        /// <summary>
        /// bIsChecked reports only whether the row is selected. It is true even when a later check
        /// stops the import. The import then runs only if the device is available and both product
        /// names are non-empty and equal after ToUpper. For example, "x100" and "X100" both become
        /// "X100" and match.
        /// </summary>
        public void HandleBatchImportTask(string sDstSelectProductName, out bool bIsChecked)
        {
            bIsChecked = false;
            try
            {
                if (this._objDevConfigSetModule == null ||
                    !this._objDevConfigSetModule._IsDevChecked)//没有选中则直接退出
                {
                    return;
                }

                bIsChecked = true;

                if (!this._bIsDevAvailable)
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref sDstSelectProductName))
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref this._objDevConfigInfos._sProductName))
                {
                    return;
                }

                if (!sDstSelectProductName.ToUpper().Equals(
                    this._objDevConfigInfos._sProductName.ToUpper()))
                {
                    return;
                }

                // SettingStatus marks the row as busy during the blocking import.
                // HandleBatchImportCfg then replaces it with OKStatus or FailStatus, and its
                // return value is not used here.
                this._objDevConfigSetModule._DevConfigSetUIStatus =
                    DevConfigSetUIStatus.SettingStatus;
                this.HandleBatchImportCfg();
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        private int HandleBatchImportCfg()
        {
            // Starts at 1, so an exception before the business call sets it leaves a non-zero
            // (failed) result. Zero means success.
            int iChecker = 1;
            try
            {
                string sMsg = string.Empty;

                // Registers this device's key before the import handler runs with
                // DevConfigSetModule._CfgFileAboutToImport.
                DevConfigSetModule.SetDevCfgAboutToImport(
                    this._objDevParams._sDevUniqueKey);

                DevSetSystemBusiness.HandleImportConfigsInfos(ref iChecker, ref sMsg, ref this._objDevParams,
                    DevConfigSetModule._CfgFileAboutToImport);

                bool bResult;
                // While bResult stays true the loop polls again. Each pass queries first, then
                // tests the one-minute deadline, then sleeps 5 seconds, so about a dozen queries
                // block this thread before a timeout breaks out. The last query's iChecker is
                // kept.
                iChecker = DevConfigSetModule.CheckIfImportOK(this._objDevParams._sDevUniqueKey, out bResult);
                var timeout = DateTime.Now.AddMinutes(1);
                while (bResult)
                {
                    iChecker = DevConfigSetModule.CheckIfImportOK(this._objDevParams._sDevUniqueKey, out bResult);

                    if (timeout.CompareTo(DateTime.Now) <= 0)
                    {
                        break;
                    }
                    Thread.Sleep(5 * 1000);
                }

                // The status comes from the final iChecker, including after a timeout: 0 gives
                // OKStatus and any other value gives FailStatus.
                this._objDevConfigSetModule._DevConfigSetUIStatus =
                    iChecker == 0 ? DevConfigSetUIStatus.OKStatus :
                    DevConfigSetUIStatus.FailStatus;
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }

            return iChecker;
        }

        /// <summary>
        /// 执行导出配置任务
        /// </summary>
        public void HandleExportCfgTask(string sDstDevUniqueKey, out bool bIsChecked)
        {
            // Uses the same gating as the batch import, but matches on the device unique key
            // instead of the product name. Only the row chosen as the export device runs the
            // backup.
            bIsChecked = false;
            try
            {
                if (this._objDevConfigSetModule == null ||
                    !this._objDevConfigSetModule._IsDevChecked)//没有选中则直接退出
                {
                    return;
                }

                bIsChecked = true;

                if (!this._bIsDevAvailable)
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref sDstDevUniqueKey))
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref this._objDevConfigInfos._sDevUniqueKey))
                {
                    return;
                }

                //過濾非選中存放裝置資料庫key相同之項目
                if (!sDstDevUniqueKey.ToUpper().Equals(
                    this._objDevConfigInfos._sDevUniqueKey.ToUpper()))
                {
                    return;
                }

                this._objDevConfigSetModule._DevConfigSetUIStatus =
                    DevConfigSetUIStatus.SettingStatus;
                this.HandleExportCfgAsync();
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        /// <summary>
        /// 执行导出配置任务
        /// </summary>
        private int HandleExportCfgAsync()
        {
            // Same convention as the import: 1 until the backup call reports otherwise, and 0
            // means success.
            int iChecker = 1;
            try
            {
                string sMsg = string.Empty;

                // Writes the backup to DevConfigSetModule._AboutExportFileName and passes iChecker
                // and _objDevParams by ref.
                DevSetSystemBusiness.HandleBackupConfigsInfos(ref iChecker, ref sMsg,
                    ref this._objDevParams, DevConfigSetModule._AboutExportFileName, false);

                this._objDevConfigSetModule._DevConfigSetUIStatus = iChecker == 0 ?
                    DevConfigSetUIStatus.OKStatus :
                    DevConfigSetUIStatus.FailStatus;
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }

            return iChecker;
        }

        /// <summary>
        /// 1.依據是否 被選為匯出裝置 來調整UI</br>
        /// 2.UI: 當 被選為匯出 裝置 時, "固件導入選中" 項目隱藏
        /// </summary>
        internal void SetExportDevSelectedUI(string sDevUniqueKey, bool bIsExportDevSelected)
        {
            // Called with the chosen export device's key. Every other available row hides both
            // buttons while an export device is selected and shows them again when it is cleared.
            try
            {
                if (!this._bIsDevAvailable)
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref this._objDevConfigInfos._sDevUniqueKey))
                {
                    return;
                }

                // The chosen export device itself keeps its buttons unchanged.
                if (sDevUniqueKey.ToUpper().Equals(
                    this._objDevConfigInfos._sDevUniqueKey.ToUpper()))
                {
                    return;
                }

                if (bIsExportDevSelected)
                {
                    DialogHelper.RefreshUIVisibility(this.DevSelectedRadioBtn, false, true);
                    DialogHelper.RefreshUIVisibility(this.DevSelectedCheckBtn, false, true);
                }
                else
                {
                    DialogHelper.RefreshUIVisibility(this.DevSelectedRadioBtn, true, true);
                    DialogHelper.RefreshUIVisibility(this.DevSelectedCheckBtn, true, true);
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        /// <summary>
        /// 相同產品型號下, Import/Export 裝置之間, 打開或關閉 "固件導入選中" 項目的狀態 ?
        /// </summary>
        public void HandleSetSelectedUI(bool bIsCancelSelect,
            string sDstSelectProductName)
        {
            // With an empty target product, every available row takes the check or uncheck.
            // Otherwise cancelling applies to any row with a product name, but selecting applies
            // only where the products match. For example, select with target "X100" on an "X200"
            // row returns without change.
            try
            {
                if (!this._bIsDevAvailable)
                {
                    return;
                }

                if (StringHelper.IsEmpty(ref sDstSelectProductName))
                {
                    this.DevSelectedRadioBtn.IsChecked = !bIsCancelSelect;
                }
                else
                {
                    if (StringHelper.IsEmpty(ref this._objDevConfigInfos._sProductName))
                    {
                        return;
                    }

                    if (!bIsCancelSelect)
                    {
                        if (!sDstSelectProductName.ToUpper().Equals(
                                this._objDevConfigInfos._sProductName.ToUpper()))
                        {
                            return;
                        }
                    }

                    this.DevSelectedRadioBtn.IsChecked = !bIsCancelSelect;
                }

                // Only import-mode rows record the change. Both flags are derived from
                // bIsCancelSelect, so a select stores (true, false) and a cancel stores (false,
                // true).
                if (!this._objDevConfigInfos._bIsExportNotImportMode)
                {
                    DevConfigSetModule.StoreImportSelectedDevs(
                        this._objDevConfigInfos._sDevUniqueKey, this._objDevConfigInfos._sProductName,
                        !bIsCancelSelect, bIsCancelSelect);
                }
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }

        /// <summary>
        /// Hides both buttons on rows whose product differs from the target and shows them on
        /// matching rows. An empty target shows them on every available row, and a row with no
        /// product name stays unchanged.
        /// </summary>
        public void SetNotEqualTypeCannotSelectUI(string sDstSelectProductName)
        {
            try
            {
                if (!this._bIsDevAvailable)
                {
                    return;
                }

                // The availability check runs on the calling thread. The visibility changes go
                // through Dispatcher.Invoke, which blocks until the lambda finishes on the UI
                // thread.
                this.DevSelectedRadioBtn.Dispatcher.Invoke(
                   new System.Action(() =>
                   {
                      // The lambda catches its own exceptions, so failures are logged inside it
                      // and do not come back through Invoke.
                      try
                      {
                          if (StringHelper.IsEmpty(ref sDstSelectProductName))
                          {
                              DialogHelper.RefreshUIVisibility(this.DevSelectedRadioBtn, true, true);
                              DialogHelper.RefreshUIVisibility(this.DevSelectedCheckBtn, true, true);
                              return;
                          }

                          if (StringHelper.IsEmpty(ref this._objDevConfigInfos._sProductName))
                          {
                              return;
                          }

                          if (!sDstSelectProductName.ToUpper().Equals(
                              this._objDevConfigInfos._sProductName.ToUpper()))
                          {
                              DialogHelper.RefreshUIVisibility(this.DevSelectedRadioBtn, false, true);
                              DialogHelper.RefreshUIVisibility(this.DevSelectedCheckBtn, false, true);
                          }
                          else
                          {
                              DialogHelper.RefreshUIVisibility(this.DevSelectedRadioBtn, true, true);
                              DialogHelper.RefreshUIVisibility(this.DevSelectedCheckBtn, true, true);
                          }
                      }
                      catch (Exception er)
                      {
                          ExceptionHelper.ExceptionParser(false, ref er);
                      }
                  }));
            }
            catch (Exception er)
            {
                ExceptionHelper.ExceptionParser(false, ref er);
            }
        }
    }
}

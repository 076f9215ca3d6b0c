#region Namespace. 命名空间.

// C# base lib.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

// User define.
using CyvaRia;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.DeviceUIModule;

#endregion
namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// Interaction logic for DevConfigSetGroupView.xaml
    /// </summary>
    public partial class DevConfigSetGroupView : UserControl
    {
        #region Private member.

        private readonly bool   _bIsExpanded;
        private readonly long   _nGroupID;
        private readonly string _sGroupName;

        private DevConfigSetModule _objDevConfigSetModule;

        private ConcurrentDictionary<string, UIElement>        _dicUIElement = new ConcurrentDictionary<string, UIElement>();
        private ConcurrentDictionary<string, RowDefinition>    _dicRowList   = new ConcurrentDictionary<string, RowDefinition>();
        private ConcurrentDictionary<string, DevConfigSetView> _dicDevList   = new ConcurrentDictionary<string, DevConfigSetView>();

        #endregion

        #region Construction.

        /// <summary>
        /// Runs InitializeComponent before the fields are stored; any exception from either step is
        /// handed to ExceptionHelper.ExceptionParser instead of escaping the constructor. The
        /// stored values stay unused until HandleLoaded copies them onto the named XAML elements.
        /// </summary>
        public DevConfigSetGroupView(long nGroupID, string sGroupName, bool bIsExpanded)
        {
            try
            {
                this.InitializeComponent();

                _bIsExpanded   = bIsExpanded;
                _nGroupID      = nGroupID;
                _sGroupName    = sGroupName;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Private event handle.
        /// <summary>
        /// Applies the constructor values to the header text and expander once the control is
        /// loaded. It also captures the DevConfigSetModule data context that HandleExportCfg,
        /// HandleBatchImportCfg and RefreshConfigSetOperateUI write status into. Those methods
        /// therefore rely on this handler having run with a DevConfigSetModule data context.
        /// </summary>
        private void HandleLoaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                // The type test keeps _objDevConfigSetModule unchanged when the data context is
                // null or of another type, rather than overwriting it with null.
                if (DataContext is DevConfigSetModule)
                {
                    _objDevConfigSetModule = DataContext as DevConfigSetModule;
                }

                DevGroupNameText.Text  = _sGroupName;
                DevGroupExpander.IsExpanded = _bIsExpanded;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region Public interface.

        /// <summary>
        /// 添加设备到列表UI上
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="sDevOperateKey"></param>
        /// <param name="sDevShowName"></param>
        /// <param name="sDevProductName"></param>
        public void HandleAddDevToListUI(bool bIsExportNotImportMode,
                                         string sDevUniqueKey,
                                         string sDevOperateKey,
                                         string sDevShowName, 
                                         string sDevProductName)
        {
            try
            {
                // An empty key is rejected up front. The key indexes all three dictionaries and is
                // also passed to DialogHelper as the row key.
                if ( StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }

                // The device lookup runs on the calling thread, before the dispatcher hop. Only
                // the WPF element work below is marshalled to the UI thread.
                DeviceInfo objDevBaseInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey);

                // Dispatcher.Invoke is synchronous. The child view exists and is registered by the
                // time this method returns, so a following broadcast call from the same caller
                // will already see it.
                this.Dispatcher.Invoke(() =>
                {

                    try
                    {
                        DevConfigSetView objDevConfigSetListView = new DevConfigSetView(bIsExportNotImportMode,
                                                                                        ref sDevUniqueKey,
                                                                                        ref sDevOperateKey,
                                                                                        ref sDevShowName,
                                                                                        ref sDevProductName,
                                                                                        ref objDevBaseInfo);

                        // Together these branches act as an upsert. Adding the same key twice
                        // leaves the later DevConfigSetView in _dicDevList, so broadcasts and
                        // export/import loops reach only that instance.
                        if (!_dicDevList.ContainsKey(sDevUniqueKey))
                        {
                            _dicDevList.TryAdd(sDevUniqueKey, objDevConfigSetListView);
                        }
                        else
                        {
                            _dicDevList[sDevUniqueKey] = objDevConfigSetListView;
                        }


                        // Passes the same key along with the shared element and row dictionaries
                        // by reference. DialogHelper can then place the view in DevGroupChildList
                        // and record its element and row under that key.
                        DialogHelper.AddItemToUIList(sDevUniqueKey,
                                                     objDevConfigSetListView,
                                                     DevGroupChildList,
                                                     ref _dicUIElement,
                                                     ref _dicRowList);
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    return;
                });
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 设置设备UI视图
        /// </summary>
        /// <param name="bIsExportDevSelected"></param>
        internal void SetExportDevSelectedUI(string sDevUniqueKey, bool bIsExportDevSelected)
        {
            try
            {

                // The key is checked here, but it is not used to look up a single entry. Instead
                // it is forwarded to every child view in the loop below.
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }

                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Null values are skipped. Each child receives the same key and flag and
                        // is left to decide whether the key concerns it.
                        foreach (KeyValuePair<string, DevConfigSetView> oDevConfigSetView in _dicDevList)
                        {
                            if (null != oDevConfigSetView.Value)
                            {
                                oDevConfigSetView.Value.SetExportDevSelectedUI(sDevUniqueKey, bIsExportDevSelected);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    return;
                });
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理全选所有设备
        /// </summary>
        /// <param name="bIsCancelSelectAll"></param>
        /// <param name="sDstSelectProductName"></param>
        public void HandleSelectAllSameTypeDev(bool   bIsCancelSelectAll,
                                               string sDstSelectProductName)
        {
            try
            {
                // This is marshalled to the UI thread like the other broadcast methods, because
                // each child updates its own selection controls.
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Forwards the cancel flag and the product name unchanged to every
                        // registered child, so select-all or clear-all covers the whole group in
                        // one pass.
                        foreach (KeyValuePair<string, DevConfigSetView> oDevConfigSetView in _dicDevList)
                        {
                            if (null != oDevConfigSetView.Value)
                            {
                                oDevConfigSetView.Value.HandleSetSelectedUI(bIsCancelSelectAll, sDstSelectProductName);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    return;
                });
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        public void SetNotEqualTypeCannotSelectUI( string sDstSelectProductName)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Every registered child gets the target product name. No filtering by
                        // type happens at the group level.
                        foreach (KeyValuePair<string, DevConfigSetView> oDevConfigSetView in _dicDevList)
                        {
                            if ( null != oDevConfigSetView.Value)
                            {
                                oDevConfigSetView.Value.SetNotEqualTypeCannotSelectUI(sDstSelectProductName);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                    return;
                });
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 判断组内是否有被选择用于导出、导入的设备
        /// </summary>
        /// <returns></returns>
        private bool IsGroupHasCheckedDevToExcuteCfg(out int nIsCheckedCount)
        {
            bool bResult = false;

            // The out value is set before the try block, so callers read 0 on the empty-dictionary
            // path. If an exception is thrown partway through the loop, callers read the partial
            // count together with a false result.
            nIsCheckedCount = 0;

            try
            {
                // An empty group returns false with a count of 0. The export and import methods
                // then stop before touching the module status.
                if (null == _dicDevList || _dicDevList.Count <= 0)
                {
                    return bResult;
                }


                foreach (KeyValuePair<string, DevConfigSetView> oDevConfigSetView in _dicDevList)
                {
                    if (oDevConfigSetView.Value.IsDevChecked())
                    {
                        nIsCheckedCount++;
                    }
                }

                if (nIsCheckedCount <= 0)
                {
                    return bResult;
                }
                
                bResult = true;

            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bResult;
        }

        /// <summary>
        /// 选择任务文件导出参数
        /// </summary>
        /// <param name="sDstDevUniqueKey"></param>
        public void HandleExportCfg(string sDstDevUniqueKey)
        {
            try
            {
                if ( StringHelper.IsEmpty(ref sDstDevUniqueKey) )
                {
                    return;
                }

                int  nIsCheckedCount = 0;

                // The pre-count serves as a guard and as the denominator. nIsCheckedCount is later
                // compared against the number of successes gathered in the loop.
                if ( !IsGroupHasCheckedDevToExcuteCfg(out nIsCheckedCount))
                {
                    return;
                }

                // Puts the module into SettingStatus while the per-device tasks run.
                // RefreshConfigSetOperateUI then replaces it with the final status.
                _objDevConfigSetModule._DevConfigSetUIStatus = DevConfigSetUIStatus.SettingStatus;

                bool bIsChecked     = false;

                int  nSuccessCount  = 0;

                foreach (KeyValuePair<string, DevConfigSetView> oDevConfigSetView in _dicDevList)
                {
                    // Each child reports through bIsChecked whether it took part. Unchecked
                    // devices are still visited but never add to nSuccessCount.
                    oDevConfigSetView.Value.HandleExportCfgTask(sDstDevUniqueKey, out bIsChecked);

                    // A device counts as a success only when it was checked and its
                    // GetImportStatus reads OKStatus after the task. This status getter is used
                    // for export as well as import.
                    if (   bIsChecked 
                        && oDevConfigSetView.Value.GetImportStatus() == DevConfigSetUIStatus.OKStatus)
                    {
                        nSuccessCount++;
                    }
                }

                // With two checked devices, two successes give OKStatus and one success gives
                // FailStatus.
                RefreshConfigSetOperateUI(ref nIsCheckedCount, ref nSuccessCount);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 批量导入设备参数
        /// </summary>
        public void HandleBatchImportCfg(string sDstDevTypeName)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDstDevTypeName))
                {
                    return;
                }

                int nIsCheckedCount = 0;

                if (!IsGroupHasCheckedDevToExcuteCfg(out nIsCheckedCount))
                {
                    return;
                }

                // Status moves to SettingStatus only after the guard has confirmed that at least
                // one checked device exists.
                _objDevConfigSetModule._DevConfigSetUIStatus = DevConfigSetUIStatus.SettingStatus;

                bool bIsChecked = false;

                int nSuccessCount = 0;

                foreach (KeyValuePair<string, DevConfigSetView> oDevConfigSetView in _dicDevList)
                {
                    // bIsChecked is overwritten on every iteration, so the success test only ever
                    // reflects the device currently being visited.
                    oDevConfigSetView.Value.HandleBatchImportTask(sDstDevTypeName, out bIsChecked);

                    if (bIsChecked
                        && oDevConfigSetView.Value.GetImportStatus() == DevConfigSetUIStatus.OKStatus)
                    {
                        nSuccessCount++;
                    }
                }

                RefreshConfigSetOperateUI(ref nIsCheckedCount, ref nSuccessCount);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 更新按钮状态
        /// </summary>
        /// <param name="nIsCheckedCount"></param>
        /// <param name="nSuccessCount"></param>
        private void RefreshConfigSetOperateUI(ref int nIsCheckedCount, ref int nSuccessCount)
        {
            try
            {
                // Both callers reach this point only after the guard has found at least one
                // checked device, so this branch only applies if the method is called some other
                // way.
                if ( 0 == nIsCheckedCount)
                {
                    _objDevConfigSetModule._DevConfigSetUIStatus = DevConfigSetUIStatus.InitStatus;
                }
                else if ( nSuccessCount == nIsCheckedCount)
                {
                    _objDevConfigSetModule._DevConfigSetUIStatus = DevConfigSetUIStatus.OKStatus;
                }
                else if ( nSuccessCount != nIsCheckedCount)
                {
                    _objDevConfigSetModule._DevConfigSetUIStatus = DevConfigSetUIStatus.FailStatus;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}

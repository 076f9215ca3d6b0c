/*
 * Keeps the shared state behind batch configuration export and import of IPC devices, and builds
 * the grouped device list those views show. InitExportOrImportViewUI fills a grid with one view
 * per group in UI order, then places each IPC device into its group's view and records the count.
 * Import selection is tracked per device key in a static map. Each change recounts the selected
 * devices, tells BatchCfgImportView which device type is allowed, and updates the select-all flags
 * on the singleton instance. Each import is tracked per device from SetDevCfgAboutToImport to
 * SetDevCfgImportResults, and CheckIfImportOK reads that record back with a five-minute freshness
 * limit.
 */
using CyvaRia.Model.Device;
using CyvaRia.StreamPlayer.DevWndHelper;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.Device;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using EvraVia.Model.Database;
using EvraVia.Views;
using EvraVia.Views.DeviceInfoRelated;
using EvraVia.Views.SystemSetup.BatchConfigSet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.DeviceUIModule
{
    /// <summary>
	/// DevConfigSetModule，初始化一些配置的Model
	/// </summary>
    public class DevConfigSetModule : IVYBaseMvvmModule
    {
        #region 配置模块的变量------------------------------------------------------------part0
        /// <summary>
        /// 全部的设备数，对于IPC设备
        /// </summary>
        public static uint                                          _nTotalDevNums                  = 0;
        /// <summary>
        /// Backing field for _DevConfigSetUIStatus; only the property raises change notification,
        /// so code bound to the UI should assign through the property.
        /// </summary>
        private DevConfigSetUIStatus                                _nDevConfigSetUIStatus;
        /// <summary>
        /// 记录导入配置哪些设备是被选择的
        /// </summary>
        private static ConcurrentDictionary<string, bool>           _dicImportSelectedDevs          = null;
        /// <summary>
        /// 保存的导入失败的设备
        /// </summary>
        private static ConcurrentDictionary<string, DevCfgImportResults> _dicImportRets         = null;
        /// <summary>
        /// 第一个被选中要导入配置的设备类型
        /// </summary>
        private static string                                       _sFirstlySelectedDevTypeName    = string.Empty;

        /// <summary>
        /// 记录导出配置的设备-DevUniqueKey
        /// </summary>
        private static string                                       _sExportSelectedDevKey          = string.Empty;

        /// <summary>
        /// 配置导出文件夹名, 用前端导入的文件名匹配并读取配置数据
        /// </summary>
        private static string                                       _sAboutExportFileName           = string.Empty;
        /// <summary>
        /// Backing store for _CfgFileAboutToImport; like the other static strings, it is only
        /// normalised when written through its property.
        /// </summary>
        private static string                                       _sCfgFileAboutToImport          = string.Empty;

        /// <summary>
        /// Backing fields for the bindable flags below; writing them directly skips
        /// OnPropertyChanged and leaves bound controls showing old values.
        /// </summary>
        private bool                                                _bIsDevChecked                  = false;
        private bool                                                _bIsEnableSelectAllBtn          = false;
        private bool                                                _bIsBtnSelectedAll              = false;
        #endregion

        #region 配置模块的属性-------------------------------------------------------part1
        /// <summary>
        /// Notifies under the literal name "_DevConfigSetUIStatus", so a binding path must use this
        /// exact property name.
        /// </summary>
        public DevConfigSetUIStatus                                 _DevConfigSetUIStatus
        { get { return _nDevConfigSetUIStatus; }
            set { _nDevConfigSetUIStatus = value;
                OnPropertyChanged("_DevConfigSetUIStatus"); } }
        public static string                                        _FirstlySelectedDevTypeName
        { get { return _sFirstlySelectedDevTypeName; }
          // The static string properties store string.Empty for any value StringHelper.IsEmpty
          // reports as empty, so readers can compare against string.Empty. They raise no change
          // notification because they are static.
          set { _sFirstlySelectedDevTypeName = StringHelper.IsEmpty(ref value) ? string.Empty : value; } }
        public static string                                        _ExportSelectedDevKey
        { get { return _sExportSelectedDevKey; }
            set { _sExportSelectedDevKey = StringHelper.IsEmpty(ref value) ? string.Empty : value; } }

        public static string                                        _AboutExportFileName
        { get { return _sAboutExportFileName; }
            set { _sAboutExportFileName = StringHelper.IsEmpty(ref value) ? string.Empty : value; } }

        public static string                                        _CfgFileAboutToImport
        { get { return _sCfgFileAboutToImport; }
            set { _sCfgFileAboutToImport = StringHelper.IsEmpty(ref value) ? string.Empty : value; } }

        public bool                                                 _IsDevChecked
        { get { return _bIsDevChecked; } set { _bIsDevChecked = value; OnPropertyChanged("_IsDevChecked"); } }
        public bool                                                 _IsEnableSelectAllBtn
        { get { return _bIsEnableSelectAllBtn; } set { _bIsEnableSelectAllBtn = value; OnPropertyChanged("_IsEnableSelectAllBtn"); } }
        public bool                                                 _IsBtnSelectedAll
            { get { return _bIsBtnSelectedAll; } set { _bIsBtnSelectedAll = value;  OnPropertyChanged("_IsBtnSelectedAll"); } }
        #endregion

        #region 配置模块的方法-------------------------------------------------------------part2
        /// <summary>
        /// 将要导入配置的初始化
        /// </summary>
        public static void SetDevCfgAboutToImport(string sDevUniqueKey)
        {
            try
            {
                // The map is created lazily here. SetDevCfgImportResults and CheckIfImportOK treat
                // a null map as having no records, so no result can be stored for a device until
                // this method has run for it.
                if(_dicImportRets == null)
                {
                    _dicImportRets = new ConcurrentDictionary<string, DevCfgImportResults>();
                }
                // A repeat import of the same device reuses its record and resets it to the
                // initial state with nResult 1 and a fresh timestamp, so an older result is not
                // read back while the new import runs.
                if (!_dicImportRets.ContainsKey(sDevUniqueKey))
                {
                    _dicImportRets.TryAdd(sDevUniqueKey, new DevCfgImportResults
                    {
                        nImportStatus = DevConfigSetProcessStatus.InitStatus,
                        nResult = 1,
                        objLatestImportTime = DateTime.Now
                    });
                }
                else
                {
                    _dicImportRets[sDevUniqueKey].nResult = 1;
                    _dicImportRets[sDevUniqueKey].nImportStatus = DevConfigSetProcessStatus.InitStatus;
                    _dicImportRets[sDevUniqueKey].objLatestImportTime = DateTime.Now;
                }
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// 设备导入出结果
        /// </summary>
        /// <param name="nImportResult"></param>
        public static void SetDevCfgImportResults(string sDevUniqueKey, int nImportResult)
        {
            try
            {
                // A result for a device that was never started through SetDevCfgAboutToImport is
                // dropped without any record being created.
                if (_dicImportRets == null)
                {
                    return;
                }
                if (!_dicImportRets.ContainsKey(sDevUniqueKey))
                {
                    return;
                }
                // Marking EndStatus and restamping the time stops CheckIfImportOK from reporting
                // the device as importing and starts its five-minute window.
                _dicImportRets[sDevUniqueKey].nResult                   = nImportResult;
                _dicImportRets[sDevUniqueKey].nImportStatus             = DevConfigSetProcessStatus.EndStatus;
                _dicImportRets[sDevUniqueKey].objLatestImportTime       = DateTime.Now;
            }
            catch(Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
        }

        /// <summary>
        /// 去检查设备是否导入成功了
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <returns></returns>
        public static int CheckIfImportOK(string sDevUniqueKey, out bool bIsImporting)
        {
            // 1 is the answer for every early exit: missing map, empty key, unknown device, status
            // still initial, stale record, or an exception.
            int result = 1;
            bIsImporting = false;
            try
            {
                if (_dicImportRets == null)
                {
                    return result;
                }
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return result;
                }
                if (!_dicImportRets.ContainsKey(sDevUniqueKey))
                {
                    return result;
                }
                // While the status is still InitStatus, the caller learns through bIsImporting
                // that the import is running, and the stored nResult is not consulted.
                if(_dicImportRets[sDevUniqueKey].nImportStatus == DevConfigSetProcessStatus.InitStatus)
                {
                    bIsImporting = true;
                    return result;
                }
                //Reboot情况下，很恢复会比较慢，要加时间差的判断
                DateTime objBeforeTime = _dicImportRets[sDevUniqueKey].objLatestImportTime;
                // Records older than five minutes fall back to 1. Example: a result stored at
                // 10:00 is returned at 10:04, but at 10:06 AddMinutes(5) gives 10:05, which is
                // earlier than now, so 1 is returned.
                if ((objBeforeTime.AddMinutes(5)).CompareTo(DateTime.Now) < 0)
                {
                    return result;
                }
                result = _dicImportRets[sDevUniqueKey].nResult;
            }

            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return result;
        }
        public static void HandleSelectExportDev(string sDevUniqueKey, bool bIsExportDevSelected)
        {
            try
            {
                // Only one export device is kept. Selecting stores its key, while deselecting or
                // passing a null or empty key clears it, even if the deselected key is not the
                // stored one. The view receives the raw arguments either way.
                _ExportSelectedDevKey = bIsExportDevSelected && sDevUniqueKey != null && sDevUniqueKey.Length > 0 ? sDevUniqueKey : string.Empty;
                BatchCfgExportView.HandleSelectedExportDev(sDevUniqueKey, bIsExportDevSelected);
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        public static void ResetImportSelectedStatus()
        {
            try
            {
                // Null-conditional because the map is only created by the first
                // StoreImportSelectedDevs call.
                _dicImportSelectedDevs?.Clear();
                _FirstlySelectedDevTypeName = string.Empty;
                // Goes through the singleton's instance to reset the bindable select-all flags,
                // since this method is static.
                DevConfigSetModule instance = DevConfigSetModuleSingleton.Instance._objDevConfigSetModule;
                instance._IsEnableSelectAllBtn = false;
                instance._IsBtnSelectedAll = false;
            }
            catch(Exception e) { ExceptionHelper.ExceptionParser(false, ref e); }
        }

        /// <summary>
        /// 记录选中要导入配置的设备
        /// </summary>
        /// <param name="sDevUniqueKey"></param>
        /// <param name="sDevTypeName"></param>
        /// <param name="bIsSelected"></param>
        public static void StoreImportSelectedDevs(string sDevUniqueKey, string sDevTypeName, bool bIsSelected, bool bIsCancelSelectAll)
        {
            try
            {
                if(_dicImportSelectedDevs == null)
                {
                    _dicImportSelectedDevs = new ConcurrentDictionary<string, bool>();
                }
                if (_dicImportSelectedDevs == null)
                {
                    return;
                }
                // Each device keeps one entry. A deselected device stays in the map with false
                // rather than being removed, so the count below counts only true values.
                if(!_dicImportSelectedDevs.ContainsKey(sDevUniqueKey))
                {
                    _dicImportSelectedDevs.TryAdd(sDevUniqueKey, bIsSelected);
                }
                else
                {
                    _dicImportSelectedDevs[sDevUniqueKey] = bIsSelected;
                }
                // The selection is recounted on every call instead of keeping a running total, so
                // selecting or deselecting the same key repeatedly cannot skew it.
                int nCurSelectedDevs = 0;
                var enumerator = _dicImportSelectedDevs.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, bool> kvp = enumerator.Current;
                    if (kvp.Value)
                    {
                        nCurSelectedDevs++;
                    }
                }
                // With nothing selected, or when select-all is being cancelled, the type
                // restriction is lifted by passing an empty name to the view.
                if(nCurSelectedDevs <= 0 || bIsCancelSelectAll)
                {
                    _FirstlySelectedDevTypeName = string.Empty;
                    BatchCfgImportView.SetNotEqualTypeCannotSelect(_FirstlySelectedDevTypeName);
                }
                else
                {
                    // Selecting sets the restriction to this device's type, while deselecting one
                    // of several selected devices leaves the current type in place. Example: A and
                    // B of type X are selected and A is deselected; the count is 1, bIsSelected is
                    // false, and the type stays X.
                    if(bIsSelected)
                    {
                        _FirstlySelectedDevTypeName = sDevTypeName;
                        BatchCfgImportView.SetNotEqualTypeCannotSelect(_FirstlySelectedDevTypeName);
                    }
                }
                if (DevConfigSetModuleSingleton.Instance == null)
                {
                    return;
                }
                DevConfigSetModule instance = DevConfigSetModuleSingleton.Instance._objDevConfigSetModule;

                // Select-all is enabled whenever at least one device is selected; its checked
                // state is forced off only when the count drops to zero.
                instance._IsEnableSelectAllBtn = nCurSelectedDevs <= 0 ? false : true;
                if(nCurSelectedDevs <= 0)
                {
                    instance._IsBtnSelectedAll = false;
                }
                
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Builds the grouped device list for either view; bIsExportNotImport is only passed on to
        /// each group view's HandleAddDevToListUI.
        /// </summary>
        public static void InitExportOrImportViewUI(bool bIsExportNotImport,
                                                    ref Grid objDevListGrid,
                                                    ref Dictionary<long, DevConfigSetGroupView> dicDevGroups,
                                                    ref ConcurrentDictionary<string, UIElement> dicUIElement,
                                                    ref ConcurrentDictionary<string, RowDefinition> dicRowList)
        {
            try
            {
                List<DevInfoInDb> listDevRecords = DevDatabaseManager.GetDeviceRecords(false);
                if (dicDevGroups == null)
                {
                    return;
                }
                uint nDevNums = 0;
                //先按界面顺序生成分组
                foreach (GroupInfosInDb group in DevGroupDatabaseManager.GetGroupRecordsOrderByUIIndex())
                {
                    try
                    {
                        // Groups already in dicDevGroups are not recreated, so calling again with
                        // the same map adds no duplicate group rows.
                        if (dicDevGroups.ContainsKey(group.CreateTimeTicks))
                        {
                            continue;
                        }
                        // Group id 0 is shown with the localized default name, whatever name is
                        // stored for it.
                        if (group.CreateTimeTicks == 0)
                        {
                            group.Name = LanguageDefines._sDefaultGroupName;
                        }
                        DevConfigSetGroupView objGroupView = new DevConfigSetGroupView(group.CreateTimeTicks, group.Name, true);
                        dicDevGroups.Add(group.CreateTimeTicks, objGroupView);
                        // The group id as text is the key for the entries DialogHelper puts into
                        // the element and row maps.
                        DialogHelper.AddItemToUIList(group.CreateTimeTicks.ToString(), objGroupView, objDevListGrid, ref dicUIElement, ref dicRowList);
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, ref e);
                    }
                }
                //再把IPC设备加到所属分组
                foreach (DevInfoInDb objDev in listDevRecords)
                {
                    try
                    {
                        // Only IPC devices are listed; a device whose group was not created above
                        // is skipped and not counted.
                        if (!DeviceHelper.IsDeviceIPC((int)objDev.DevType))
                        {
                            continue;
                        }
                        if (!dicDevGroups.ContainsKey(objDev.DevGroupID))
                        {
                            continue;
                        }
                        dicDevGroups[objDev.DevGroupID].HandleAddDevToListUI(bIsExportNotImport,
                                                                             objDev.DevMapUniqueKey,
                                                                             objDev.DevOperateUniqueKey,
                                                                             objDev.Name,
                                                                             objDev.ProductName);
                        // A device is counted only after HandleAddDevToListUI returns; one whose
                        // add throws is logged by the inner catch and left out of the total.
                        nDevNums++;
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, ref e);
                    }
                }
                // The total is written once after the loop, so it reflects only the latest build
                // and stays unchanged if the outer try fails before this point.
                _nTotalDevNums = nDevNums;
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        #endregion

        /// <summary>
        /// 设备导入配置的结果
        /// </summary>
        public class DevCfgImportResults
        {
            /// <summary>
            /// Status, result code and last-change time for one device. The time is stamped at
            /// start and at result, and it drives the five-minute limit in CheckIfImportOK.
            /// </summary>
            public DevConfigSetProcessStatus                        nImportStatus;
            public int                                              nResult;
            public DateTime                                         objLatestImportTime;
        }
    }
}

/*
 * Lists an NVR's storage disks, edits its overwrite and pre-record settings, and formats a chosen
 * disk. InitView stores the parameters and binds DiskList to an observable collection, and
 * HandleDeviceHardDiskSetting is the single entry point that formats, saves or reloads. Formatting
 * takes two steps. The button handler checks the selected row, asks for confirmation, sets a flag
 * and starts the NVRHardDisk setup task; the next HandleDeviceHardDiskSetting call sees the flag
 * and formats instead of saving. A reload rebuilds a plain list and the bound collection in the
 * same order, which the button handler relies on to map a row to a disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule; 
using System.Threading;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.DevManagerChildViews
{
    /// <summary>
    ///     DiskManager.xaml 的交互逻辑
    /// </summary>
    public partial class DiskManager : UserControl
    {
        #region Parameters

        /// <summary>
        /// Set by the format button after confirmation; HandleDeviceHardDiskSetting clears it after
        /// one format attempt, whether or not the attempt worked.
        /// </summary>
        private bool _bExecForamtDiskt;

        /// <summary>
        /// Disk chosen in the format button handler; HandleFormatDisk sends its nOperateIndex as
        /// the disk id.
        /// </summary>
        private StorageInfos _objSelectedDisk;


        private SetupViewDevParams _objDevParams;

        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Disks of the last query, same order as the rows of DiskList
        /// </summary>
        private List<StorageInfos> _listStorageInfos;

        /// <summary>
        /// Rows bound to DiskList
        /// </summary>
        private ObservableCollection<StorageInfos> _dicNVRDiskInfos;
        #endregion

        /// <summary>
        /// Both collections are created before InitializeComponent, so they exist even if loading
        /// the markup throws and the exception is only reported.
        /// </summary>
        public DiskManager()
        {
            this._listStorageInfos = new List<StorageInfos>();
            this._dicNVRDiskInfos = new ObservableCollection<StorageInfos>();
            try
            {
                this.InitializeComponent();
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Must run before any setting call, since the device type stored here decides preview
        /// visibility, the unit of disk sizes and the disk numbering.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                this._objDevParams = objDevParams;
                this._objDevSetupParams = objSetupViewCommonParams;
                this.InitViewUI( );
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Binding the observable collection once lets later reloads update DiskList through Clear
        /// and Add without rebinding.
        /// </summary>
        private void InitViewUI( )
        {
            try
            {
                this.DiskList.Dispatcher.Invoke(delegate
                {
                    this.DisableHardDiskPreviewTime( );
                    this.DiskList.ItemsSource = this._dicNVRDiskInfos;
                    this.DiskList.SelectedIndex = 0;
                });
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary> 禁用录播回滚时间设置 </summary>
        private void DisableHardDiskPreviewTime( )
        {
            try
            {
                // Label and timer are visible only for ENUM_NVRDVR devices and hidden for every
                // other type.
                var bResult = this._objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ENUM_NVRDVR;
                DialogHelper.RefreshUIVisibility(this.previewLable, bResult);
                DialogHelper.RefreshUIVisibility(this.previewTimer, bResult);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Priority order: a pending format wins over save or reload and returns without saving any
        /// settings.
        /// </summary>
        public void HandleDeviceHardDiskSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (this._bExecForamtDiskt)
                {
                    this.HandleFormatDisk(ref nResult, ref sNotification);
                    // Cleared right after the attempt, so a failed format is not retried by the
                    // next save or reload.
                    this._bExecForamtDiskt = false;
                    if (nResult == 0)
                    {
                        // The refresh uses its own result and message, so the caller still sees
                        // the format's outcome.
                        int nGetResult = 0;
                        string sGetNotification = "";
                        this.HandleGetDeviceHardDiskSetting(ref nGetResult, ref sGetNotification);
                    }
                    return;
                }

                if (!this._objDevSetupParams._bIsSaveConfigs)
                {
                    this.HandleGetDeviceHardDiskSetting(ref nResult, ref sNotification);
                }
                else
                {
                    this.HandleSetDeviceHardDiskSetting(ref nResult, ref sNotification);
                    // After a save the disks are reloaded to show the device's state, but the
                    // reload's result is discarded, so nResult still reports the save.
                    int nGetResult = 0;
                    string sGetNotification = "";
                    this.HandleGetDeviceHardDiskSetting(ref nGetResult, ref sGetNotification);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Queries the disk settings and rebuilds both collections on the UI thread; disks with
        /// totalSpace 0 are skipped and do not take up a row number.
        /// </summary>
        private void HandleGetDeviceHardDiskSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                NVRHardDiskInfos objHardDiskInfos = new NVRHardDiskInfos( );
                DevSetBasicBusiness.HandleGetHardDisk(ref nResult, ref sNotification, ref this._objDevParams,
                    ref objHardDiskInfos);

                this.Dispatcher.Invoke(delegate
                {
                    // diskRewrite 0 selects StopRecord and any other value selects CovertRecord;
                    // HandleSetDeviceHardDiskSetting writes the same mapping back.
                    if (objHardDiskInfos.diskRewrite == 0)
                    {
                        this.StopRecord.IsChecked = true;
                    }
                    else
                    {
                        this.CovertRecord.IsChecked = true;
                    }

                    this.PrerecordTime.Value = objHardDiskInfos.previewTime;

                    int nInfoIndex = 0;
                    // Both collections are cleared and filled together, so row i of DiskList and
                    // _listStorageInfos[i] always hold the same disk.
                    this._dicNVRDiskInfos.Clear();
                    this._listStorageInfos.Clear();

                    foreach (NVRHardDiskProperty objInfo in objHardDiskInfos.info)
                    {
                        if (objInfo.totalSpace > 0)
                        {
                            StorageInfos objStorageInfo = new StorageInfos();
                            objStorageInfo.bCanFormat = objInfo.canFormat > 0;
                            objStorageInfo.nFreeSpace = objInfo.freeSpace;
                            objStorageInfo.nTotalSpace = objInfo.totalSpace;
                            objStorageInfo.nType = objInfo.type;
                            var sFreeSpace = this.GenSpaceString(objInfo.freeSpace, this._objDevSetupParams._nSDKDefinedDevType);
                            var sTotalSpace = this.GenSpaceString(objInfo.totalSpace, this._objDevSetupParams._nSDKDefinedDevType);

                            // Example: the device reports disks with index 1 and 2, the first with
                            // totalSpace 0. Only the second is kept. On ENUM_NVRDVR its
                            // nOperateIndex is 0, its position among kept disks; on other types it
                            // is 2, the device's index. nSequence is 1 either way.
                            objStorageInfo.nOperateIndex = this._objDevSetupParams._nSDKDefinedDevType == SDKDefinedDevType.ENUM_NVRDVR
                                // NVRDVr 设备是从0开始，其他需要从1开始
                                ? nInfoIndex
                                : objInfo.index;

                            objStorageInfo.nSequence = nInfoIndex + 1;
                            objStorageInfo.sSpaceInfo = sFreeSpace + "/" + sTotalSpace;

                            // A type outside 0 to 2 leaves sType unset; status values outside 0 to
                            // 2 leave sStatus unset in the same way.
                            switch (objInfo.type)
                            {
                                case 0:
                                    {
                                        objStorageInfo.sType = LanguageDefines._objNVRDiskSATA.ToString();
                                        break;
                                    }
                                case 1:
                                    {
                                        objStorageInfo.sType = LanguageDefines._objNVRDiskESATA.ToString();
                                        break;
                                    }
                                case 2:
                                    {
                                        objStorageInfo.sType = LanguageDefines._objNVRDiskU.ToString();
                                        break;
                                    }
                            }

                            switch (objInfo.status)
                            {
                                case 0:
                                    {
                                        objStorageInfo.sStatus = LanguageDefines._objNVRStatusUnformatted.ToString();
                                        break;
                                    }
                                case 1:
                                    {
                                        objStorageInfo.sStatus = LanguageDefines._objNVRStatusRecordDisk.ToString();
                                        break;
                                    }
                                case 2:
                                    {
                                        objStorageInfo.sStatus = LanguageDefines._objNVRStatusBackupDisk.ToString();
                                        break;
                                    }
                            }

                            this._listStorageInfos.Add(objStorageInfo);
                            this._dicNVRDiskInfos.Add(objStorageInfo);
                            nInfoIndex++;
                        }
                    }

                    // Selects the first row again after every reload.
                    this.DiskList.SelectedIndex = 0;
                });
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Reads the controls on the UI thread, then sends the values to the device from the
        /// calling thread.
        /// </summary>
        private void HandleSetDeviceHardDiskSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                NVRHardDiskInfos objHardDiskInfos = new NVRHardDiskInfos( );
                this.Dispatcher.Invoke(delegate
                {
                    // Mirrors the reload: StopRecord checked becomes 0, anything else becomes 1;
                    // an unset check state counts as unchecked.
                    objHardDiskInfos.diskRewrite = this.StopRecord.IsChecked.GetValueOrDefault() ? 0 : 1;

                    objHardDiskInfos.previewTime = Convert.ToInt32(this.PrerecordTime.Value);
                });

                NVRHardDiskProperty objNewInfo = new NVRHardDiskProperty( ); //不需要赋值为从控件上获取到的硬盘信息
                objHardDiskInfos.info.Add(objNewInfo);

                DevSetBasicBusiness.HandleSetHardDisk(ref nResult, ref sNotification, ref this._objDevParams,
                    ref objHardDiskInfos);
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// ENUM_LIVECT devices report sizes in KB and every other type in MB; if the KB formatting
        /// throws, the value is formatted as MB instead.
        /// </summary>
        private string GenSpaceString(ulong space, SDKDefinedDevType devType)
        {
            try
            {
                if (devType == SDKDefinedDevType.ENUM_LIVECT)
                {
                    return StringHelper.GenSpaceStringFromKB(space);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }

            return StringHelper.GenSpaceStringFromMB(space);
        }

        /// <summary>
        /// Sends a format request for the selected disk's nOperateIndex with type 0. On P2P devices
        /// a successful request blocks the calling thread for 60 seconds, so
        /// HandleDeviceHardDiskSetting's follow-up reload only runs after that wait.
        /// </summary>
        private void HandleFormatDisk(ref int nResult, ref string sNotification)
        {
            try
            {
                NVRFormatDisk objFormatDisk = new NVRFormatDisk
                {
                    diskId = this._objSelectedDisk.nOperateIndex,
                    type = 0
                };

                DevSetBasicBusiness.HandleFormatDisk(ref nResult, ref sNotification, ref this._objDevParams,
                    ref objFormatDisk);

                if (nResult == 0 && this._objDevSetupParams._nDevSDKType == DevSDKType.P2P)
                {
                    //由于给NVR下的格式化磁盘命令是异步命令，成功返回时磁盘尚未格式化成功，查询实际的磁盘状态会是未格式化的（此时查出来的diskInfo.value.diskID等值都有问题，也是未格式化前的值） 
                    //需要等待（测试NVR视频磁盘为1TB时，需要30s以下，SD卡磁盘需要15s左右，故等待60s）
                    //NVR Basic  NVR Plus (vIsap) 不存在该问题 
                    Thread.Sleep(60000);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary> 磁盘格式化 </summary>
        private void HandleFormatDisk(object sender, RoutedEventArgs e)
        {
            try
            {
                // A SelectedIndex of -1, meaning no row, becomes 4294967295 as uint and fails the
                // count check below, so nothing happens.
                uint nSelectedIndex = (uint)this.DiskList.SelectedIndex;
                if (this._dicNVRDiskInfos == null)
                {
                    return;
                }

                if (this._dicNVRDiskInfos.Count <= nSelectedIndex)
                {
                    return;
                }

                // The bound collection is checked but the plain list is indexed; this works
                // because every reload gives both the same length and order.
                this._objSelectedDisk = this._listStorageInfos[(int)nSelectedIndex];
                if (this._objSelectedDisk == null)
                {
                    return;
                }

                // Disks whose canFormat was 0 only raise a notification and never reach the
                // confirmation dialog.
                if (!this._objSelectedDisk.bCanFormat)
                {
                    NotificationViewModule.TranslateMsgToNotify( VMSTaskType.SetupTask, LanguageDefines._objDiskNoFormat.ToString(), 0);
                    return;
                }

                if (!DialogHelperEx.PopupOperateConfirmWnd(this._objDevParams._sDevUniqueKey, VMSTaskType.SetupTask,
                    LanguageDefines._objDiskFormatNotice.ToString(), "", "", true))
                {
                    return;
                }

                // Declining the dialog above leaves this flag unset; the format itself runs later,
                // when HandleDeviceHardDiskSetting sees the flag.
                this._bExecForamtDiskt = true;

                // Starts the NVRHardDisk setup task with true as second argument, handing the
                // pending format over to that task.
                DeviceManagerView.DoTaskManagePatcher( DeviceSetupMenu.NVRHardDisk, true );
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }
    }
}

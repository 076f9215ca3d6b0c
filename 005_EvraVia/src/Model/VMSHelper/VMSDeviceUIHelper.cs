/*
 * Bridges the device setup screens and the device SDK. It chooses the upgrade menu to jump to,
 * converts grid rows and columns between screen and device order, starts live video behind a view,
 * takes a channel snapshot and waits for it, loads the newest local thumbnail into an Image, and
 * checks a record storage location before a schedule is saved. The largest pair converts
 * motion-detection settings in both directions between the shared UI parameter object and the
 * JALVIREX free-block, JALVIREX row/column or IVY SDK structures. Private helpers parse JSON area
 * strings and pad or mask the alarm lists. No state is kept between calls, and every method
 * catches its exceptions and passes them to ExceptionHelper.ExceptionParser.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.Model.FileRelated;
using CyvaRia.StreamPlayer;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DeviceManagerModule;
using EvraVia.ViewsModule.DeviceSetup;
using Newtonsoft.Json;
using VMSDatabase.Model.Database;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Model.VMSHelper
{
    /// <summary>
    /// VMS UI 辅助类
    /// </summary>
    internal class VMSDeviceUIHelper
    {
        #region    跳转设备升级菜单

        /// <summary>
        /// 设置跳转到设备升级菜单项
        /// </summary>
        /// <param name="objDevParams">参数</param>
        public static void SwitchUpgradeJumpToMenu(in SetupViewDevParams objDevParams)
        {
            try
            {
                CynoNia.SDK.DevFlagsFromVMS objDevFlags = null;
                // The null-conditional call yields null when objDevParams itself is null. A
                // missing parameter object and a failed flag lookup therefore both end the method
                // without choosing a menu.
                if (null == objDevParams?.GetDevFlagsFromVMS(ref objDevFlags))
                {
                    return;
                }

                // Only VMS_DEV_IPC gets the IPC menu pair. Every other VMS device type, including
                // any not listed here, is sent to the NVR system-set and upgrade menus.
                if (objDevFlags._nVMSDevType == CynoNia.SDK.VMSDevType.VMS_DEV_IPC)
                {
                    DeviceSetupModule.SetJumpToIPCMenu(DeviceSetupMenu.SystemSetting,
                        DeviceSetupMenu.SystemUpgrade); // 设置设备升级菜单项 
                }
                else
                {
                    DeviceSetupModule.SetJumpToNVRMenu(
                        DeviceSetupMenu.NVRSystemSet,
                        DeviceSetupMenu.NVRUpgrade); // 设置设备升级菜单项 
                }
            }
            catch (Exception ex)
            {
                // Nothing is returned, so a caller cannot tell from this method whether a jump
                // target was set before the exception.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region    安全帽区域设置，行列数据位置转化

        /// <summary>
        ///  行列数据位置转换，界面转数据
        /// </summary>
        /// <param name="nRowColumnBlockDataType">数据类型</param>
        /// <param name="nRow">行</param>
        /// <param name="nColumn">列</param>
        /// <param name="nRowForUI">行转换为界面标示</param>
        /// <param name="nRowCount">行数</param>
        /// <param name="nColumnCount">列数</param>
        /// <param name="nIndex">转换后的索引</param>
        public static void TranslateRowColumnUIToDate(RowColumnBlockDataType nRowColumnBlockDataType, int nRow,
            int nColumn, ref int nRowForUI, int nRowCount, int nColumnCount, out int nIndex)
        {
            // Assigned before the try so the out parameter is definitely set. If the catch runs,
            // the caller receives index 0.
            nIndex = 0;
            try
            {
                // For NVR data, input row 0 maps to nRowCount - 1 and every other input row r maps
                // to r - 1. IPC rows pass through unchanged.
                if (nRowColumnBlockDataType == RowColumnBlockDataType.ROW_COLUMN_BLOCK_DATA_TYPE_NVR)
                {
                    // nvr
                    if (nRow == 0)
                    {
                        // Example with nRowCount = 10: input row 0 becomes 9. With nRowCount = 0
                        // the result is -1, and the index formula below turns that into just
                        // nColumn.
                        nRowForUI = nRowCount - 1;
                    }
                    else
                    {
                        // Example: input row 4 becomes 3. This is the inverse of the shift in
                        // TranslateRowColumnDataToUI, which turns 3 back into 4.
                        nRowForUI = nRow - 1;
                    }
                }
                else
                {
                    //ipc
                    nRowForUI = nRow;
                }

                // For a non-negative row this equals row * nColumnCount + nColumn, since row 0
                // gives nColumn either way. Only a negative row falls back to nColumn alone.
                // Example: row 9, 22 columns, column 3 gives 9 * 22 + 3 = 201.
                nIndex = nRowForUI > 0 ? nRowForUI * nColumnCount + nColumn : nColumn;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        ///  行列数据位置转换，数据转界面
        /// </summary>
        /// <param name="nRowColumnBlockDataType">数据类型</param>
        /// <param name="nRow">行</param>
        /// <param name="nColumn">列</param>
        /// <param name="nRowForUI">行转换为界面标示</param>
        /// <param name="nRowCount">行数</param>
        /// <param name="nColumnCount">列数</param>
        /// <param name="nIndex">转换后的索引</param>
        public static void TranslateRowColumnDataToUI(RowColumnBlockDataType nRowColumnBlockDataType, int nRow,
            int nColumn, ref int nRowForUI, int nRowCount, int nColumnCount, out int nIndex)
        {
            // Set before the try so the out parameter has a value even when the catch runs. In
            // that case it stays 0.
            nIndex = 0;
            try
            {
                // For NVR, every row below the last moves up by one and the last row wraps to 0,
                // which undoes TranslateRowColumnUIToDate. For IPC the row passes through.
                if (nRowColumnBlockDataType == RowColumnBlockDataType.ROW_COLUMN_BLOCK_DATA_TYPE_NVR)
                {
                    // nvr
                    if (nRow < nRowCount - 1)
                    {
                        // Example with nRowCount = 10: row 3 becomes 4. This matches
                        // TranslateRowColumnUIToDate turning 4 into 3.
                        nRowForUI = nRow + 1;
                    }
                    else
                    {
                        // Every row at or above nRowCount - 1 lands here. With nRowCount = 10, row
                        // 9 becomes 0, the row that input 0 came from in
                        // TranslateRowColumnUIToDate.
                        nRowForUI = 0;
                    }
                }
                else
                {
                    //ipc
                    nRowForUI = nRow;
                }

                // Same layout formula as the other direction. Row 4, 22 columns, column 3 gives 4
                // * 22 + 3 = 91, and row 0 gives just the column.
                nIndex = nRowForUI > 0 ? nRowForUI * nColumnCount + nColumn : nColumn;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region    刷新视频作为背景操作

        /// <summary>
        /// 刷新视频作为背景操作
        /// </summary>
        /// <param name="bIsIPC">参数</param>
        /// <param name="objLiveDevChanInfos">在播放器中播放设备参数</param>
        /// <param name="FirstScreenVideoUIElement">第一层视频播放UI元素</param>
        /// <param name="SecondScreenVideoUIElement">第二层视频播放UI元素</param>
        public static void RefreshVideoAsBackground(bool bIsIPC, ref DevInfoInPlayer objLiveDevChanInfos,
            ref Image FirstScreenVideoUIElement,
            ref Image SecondScreenVideoUIElement)
        {
            try
            {
                // The channel info and both Image elements go by ref to LivePlayerManager with
                // PlayerOperateType.VideoPlay. Any reassignment the callee makes therefore reaches
                // the caller's variables.
                LivePlayerManager.StartLivePlayerRelated(PlayerOperateType.VideoPlay,
                    ref objLiveDevChanInfos, ref FirstScreenVideoUIElement, ref SecondScreenVideoUIElement, false); //启动开始播放
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region 快照部分

        /// <summary>
        /// 获取设备的快照
        /// </summary>
        /// <param name="nCurrentChannel">选中的通道值</param>
        /// <param name="objDevParams">设备参数类</param>
        public static void GetDeviceSnapShot(int nCurrentChannel, ref SetupViewDevParams objDevParams)
        {
            try
            {
                // A null parameter object or an empty device key ends the method before any device
                // or player call. Nothing tells the caller which case occurred.
                if (objDevParams == null || StringHelper.IsEmpty(ref objDevParams._sDevUniqueKey))
                {
                    return;
                }

                if (objDevParams._objDeviceInfo == null)
                {
                    return;
                }

                // The ref readonly locals alias the two fields of _objDeviceInfo instead of
                // copying them. Later reads, including the polling loop, see each field as it is
                // at that moment.
                ref readonly var objBaseInfo = ref objDevParams._objDeviceInfo._objBaseInfos;
                ref readonly var objDevUiStatus = ref objDevParams._objDeviceInfo._objDevUIStatus;

                var sTiming = string.Empty;
                var sLocalFilePath = string.Empty;
                var sPhotoName = string.Empty;

                //默认走视频截图流程
                var bNormalSnap = true;
                // IPCs and the JALVIREX NVR SDK type first try a snapshot taken by the device
                // itself. Every other device goes straight to a snapshot taken from the video
                // stream.
                if (objBaseInfo._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC ||
                    objBaseInfo._objDevFlagsFromVMS._nSDKDefinedDevType == SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                {
                    //先尝试设备截图
                    bNormalSnap = false;
                }

                //设备截图失败时改走视频截图
                if (!bNormalSnap && 0 != DeviceCmdManagerEx.SnapShot(false, objBaseInfo._objInfoInDb.DevMapUniqueKey,
                        ref sLocalFilePath, ref sPhotoName, nCurrentChannel, out sTiming))
                {
                    // Because of the short-circuit, SnapShot runs only when the device path was
                    // chosen. A non-zero result counts as failure and switches to the video
                    // snapshot for the same channel.
                    bNormalSnap = true;
                }

                // Reached when the device snapshot returned 0. The method ends here without the
                // wait loop below.
                if (!bNormalSnap)
                {
                    return;
                }

                //视频截图
                var objDevChanInfo = new DevInfoInPlayer();
                // The player key is built from the channel and the device's DevMapUniqueKey, the
                // same key the device snapshot used, so the video snapshot targets the same
                // channel.
                objDevChanInfo.SetPlayKeyInfos(nCurrentChannel, objBaseInfo._objInfoInDb.DevMapUniqueKey);
                // DoSnapShot receives the channel info by ref together with the value 15000.
                // Completion is checked afterwards by polling the UI status flag, not through a
                // return value.
                CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager
                    .DoSnapShot(ref objDevChanInfo, 15000); //去视频截图

                // This fixed 500 ms pause happens before the deadline is computed. The total wait
                // can therefore reach about 500 ms, plus the 5 s window, plus one more 500 ms
                // sleep.
                System.Threading.Thread.Sleep(500);

                var nTickValue = DateTime.Now.AddMilliseconds(5000);
                // Polls IsChannelSnapShot for the channel every 500 ms and stops when it reports
                // true or the deadline has passed. The calling thread is blocked the whole time,
                // and reaching the deadline ends the loop without an error.
                while (!objDevUiStatus.IsChannelSnapShot(nCurrentChannel))
                {
                    // CompareTo returns 0 or less once the current time has reached the deadline.
                    // Example: with a deadline 5 s after the start, a check at 5.2 s gives a
                    // negative value and breaks the loop.
                    if (nTickValue.CompareTo(DateTime.Now) <= 0)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        /// <summary>
        /// 获取本地最新的快照赋值到参数的背景
        /// </summary>
        /// <param name="objDevParams">设备参数</param>
        /// <param name="objImage">需要赋值的图片</param>
        public static void GetLocalNewestSnapShotAsBkImg(in SetupViewDevParams objDevParams, Image objImage)
        {
            try
            {
                // Without a target Image there is nothing to update, so no path lookup is done.
                if (objImage == null)
                {
                    return;
                }

                // CheckDevInfoNotNull receives the device info by ref with false. A failed check
                // leaves the image untouched.
                if (objDevParams == null ||
                    !CynoNia.SDK.DeviceInfo.CheckDevInfoNotNull(ref objDevParams._objDeviceInfo, false))
                {
                    return;
                }

                var sDevSnapFileDirFullPath = string.Empty;

                var sThumbnailName = string.Empty;
                DevInfoInDb objDevInfoInDb = null;

                // GetDevInfoInDb fills the local by ref. Its operate key and product name feed the
                // thumbnail path below.
                objDevParams._objDeviceInfo.GetDevInfoInDb(ref objDevInfoInDb);
                if (StringHelper.IsEmpty(ref sThumbnailName))
                {
                    // The thumbnail path is built from the device operate key, product name,
                    // operating channel and IPC flag. The snapshot directory comes back through
                    // the out parameter.
                    sThumbnailName =
                        VMSFileHelper.GetThumbnailFileFullPath(false, objDevInfoInDb.DevOperateUniqueKey, objDevInfoInDb.ProductName,
                            objDevParams._nOperateChannel,
                            objDevParams._IsOperatingIPC,
                            out sDevSnapFileDirFullPath);
                }

                // When no path can be built the method returns before touching the image, so any
                // picture it already shows stays in place.
                if (StringHelper.IsEmpty(ref sThumbnailName))
                {
                    return;
                }

                // Dispatcher.Invoke runs the delegate on the Image's own thread and waits for it.
                // At ApplicationIdle priority, a caller on another thread blocks until that
                // dispatcher has finished its higher-priority work.
                objImage.Dispatcher.Invoke((Action)(() =>
                {
                    if (StringHelper.IsEmpty(ref sThumbnailName))
                    {
                        objImage.Source = null;
                    }
                    else
                    {
                        // When the file does not exist, the Source is cleared rather than left
                        // showing a previous picture.
                        if (System.IO.File.Exists(sThumbnailName))
                        {
                            objImage.Source = DialogHelper.GetBitmapImageByUri(sThumbnailName);
                        }
                        else
                        {
                            objImage.Source = null;
                        }
                    }

                    // UpdateLayout forces a layout pass right after the Source change, while still
                    // on the dispatcher thread.
                    objImage.UpdateLayout();
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region 录像计划设置检测录像存储位置时弹出消息

        /// <summary>
        /// 录制存储位置为设定，为No Path,则提示
        /// 返回值 bool true,表示继续按设置的值进行操作
        /// false,表示不再按设置的值进行操作
        /// </summary>
        /// <param name="bIsFtpPathSet">参数</param>
        /// <param name="nDevRecordPath">录像存储位置</param>
        /// <param name="objDeviceInfo">设备信息</param>
        /// <param name="bIsAboutToSetRecordPath">
        /// ture,当前方法用于录像计划保存时，不提示未设置录像存储位置
        /// false,默认值
        /// </param>
        /// <returns>返回值 bool true,表示继续按设置的值进行操作
        /// false,表示不再按设置的值进行操作</returns>
        public static bool PopupRecordSetCheckPathNotice(bool bIsFtpPathSet, RECORD_STORE_LOCATION_PATH nDevRecordPath,
            ref DeviceInfo objDeviceInfo, bool bIsAboutToSetRecordPath = false)
        {
            // Starts as false and becomes true only after every check has passed. An early return
            // or an exception therefore reports false.
            var bIsCompare = false;
            try
            {
                CynoNia.SDK.DevFlagsFromVMS objDevFlags = null;
                // Without VMS flags the device cannot be classified, and the method reports false
                // without showing a notification.
                if (null == objDeviceInfo.GetDevFlagsFromVMS(ref objDevFlags))
                {
                    return bIsCompare;
                }

                // XP2P devices skip all storage checks and return true, even when the path is NONE
                // or no SD card is present.
                if (objDevFlags._nSDKDefinedDevType == SDKDefinedDevType.XP2P)
                {
                    //p2p和FOSP2P摄像机，直接返回true
                    return true;
                }

                // The NONE check is skipped when bIsAboutToSetRecordPath is true. NONE then
                // matches none of the later checks, so the method returns true. Example: NONE with
                // false shows the no-path notice and returns false, while NONE with true returns
                // true.
                if (!bIsAboutToSetRecordPath && nDevRecordPath == RECORD_STORE_LOCATION_PATH.NONE)
                {
                    var menuStr = LanguageDefines._objRecordSetWithNoPath;
                    // 当前未设置录像存储位置，现在的情况下，无法进行录像计划的设置!请先设置录像存储位置！
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RefreshUITask,
                        menuStr.ToString());
                    return bIsCompare;
                }

                if (nDevRecordPath == RECORD_STORE_LOCATION_PATH.SD ||
                    nDevRecordPath == RECORD_STORE_LOCATION_PATH.RECORD_LOCATION_ALL)
                {
                    // SD and RECORD_LOCATION_ALL both need the SD ability and an SD card reported
                    // as present. If either is missing, the SD notice is shown and the method
                    // returns false.
                    if (!objDeviceInfo._objAbilities._bSDFlag || !objDevFlags._bIsSDExisited)
                    {
                        var menuStr = LanguageDefines._objSDNotExits;
                        //当前未安装SD卡，不支持当前设置请更换设备再尝试！
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RefreshUITask,
                            menuStr.ToString());
                        return bIsCompare;
                    }
                }

                // FTP storage is accepted only when the caller reports an FTP path as set. Other
                // locations pass this check without reading bIsFtpPathSet.
                if (nDevRecordPath == RECORD_STORE_LOCATION_PATH.FTP && !bIsFtpPathSet)
                {
                    var menuStr = LanguageDefines._objFtpPathNotExits;
                    //当前未设存储位置仅能设置FTP功能，请先设置FTP路径，随后设置FTP上传计划。
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.RefreshUITask,
                        menuStr.ToString());
                    return bIsCompare;
                }

                bIsCompare = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Reached both after success and after a caught exception. In the second case the
            // value is still false.
            return bIsCompare;
        }

        #endregion

        #region (写入、读取)Camera侧的sdk数据转换到VMS用于转换后的显示数据

        /// <summary>
        /// 转换UI界面通用参数为 设备SDK调用时所需的参数
        /// </summary>
        /// <param name="bIsNeedToTranslateNVRScheduleToIPC">如果是NVR下连接的Foscam摄像头IPC，那么记录计划需要特殊转换</param>
        /// <param name="bNVRChanIsNorvenixIPCNHasAbilities">NVR下的通道，尝试连接上Foscam摄像头IPC获取到能力集</param>
        /// <param name="objNVRChanInfo">传入的设备NVR通道映射信息</param>
        /// <param name="objDevParams">参数信息</param>
        /// <param name="objDevDetectAreaStyle">设备区域信息</param>
        /// <param name="objVMSDetectUIParam">界面侧参数</param>
        /// <param name="objJalvirexFreeBlockMDInfos">自由区域类</param>
        /// <param name="objJalvirexRowColumnMDInfos">Fos行列区域类</param>
        /// <param name="objIvyRowColumnMDInfos">Ivy行列区域类</param>
        /// <param name="bIsSetScheduleFullTimeAtNull">计划数据为null时，是否设置为默认值</param>
        public static void TranslateVMSMDetectionUIToSDK(bool bIsNeedToTranslateNVRScheduleToIPC,
            bool bNVRChanIsNorvenixIPCNHasAbilities, ref NVRChannelInfo objNVRChanInfo,
            in SetupViewDevParams objDevParams, ref DeviceDefines.DevDetectAreaStyle objDevDetectAreaStyle,
            ref DeviceDefines.DetectionRelatedParam objVMSDetectUIParam,
            ref DeviceDefines.JalvirexFreeBlockMDetectInfos objJalvirexFreeBlockMDInfos,
            ref DeviceDefines.JalvirexRowColumnMDetectInfos objJalvirexRowColumnMDInfos,
            ref DeviceDefines.IVYNVRMDetectInfos objIvyRowColumnMDInfos,
            bool bIsSetScheduleFullTimeAtNull = false)
        {
            try
            {
                // Both the area style and the UI parameters are required. Without either one,
                // nothing in the SDK structures is changed.
                if (objDevDetectAreaStyle == null || objVMSDetectUIParam == null)
                {
                    return;
                }

                CynoNia.SDK.DeviceAbilities objDevAbility = null;
                // Abilities gate the siren and blue/red schedules later on. When the getter
                // returns null, the method stops before writing any SDK field.
                if (null == objDevParams.GetDeviceAbilities(ref objDevAbility))
                {
                    return;
                }

                //1. 设备记录计划移动侦测计划时间点数据

                long[] szScheduleTime = null;
                //如果UI有数据则优先显示UI数据
                if (objVMSDetectUIParam._szDetectScheduleTimeUI != null)
                {
                    // UI edits win over the values read from the device. Only the array reference
                    // is taken, so the loops below read the UI's own array.
                    szScheduleTime = objVMSDetectUIParam._szDetectScheduleTimeUI;
                }
                //如果底层数据有则显示
                else if (objVMSDetectUIParam._szDetectScheduleTime != null)
                {
                    // With neither array set and bIsSetScheduleFullTimeAtNull false,
                    // szScheduleTime stays null. The JALVIREX schedules are then left as they are,
                    // while the IVY schedule is still cleared and stays empty.
                    szScheduleTime = objVMSDetectUIParam._szDetectScheduleTime;
                }
                else if (bIsSetScheduleFullTimeAtNull)
                {
                    //否则都没有则设置为默认值
                    Views.DeviceSetup.DIYUserControls.WeekDateSelect.ResetToDefaultIfIsNull(ref szScheduleTime,
                        false, out _);
                }
                //2. 根据是新人型还是老的移动侦测设置数据

                var bIsUsingNewIVYHumanDetectMode =
                    objDevDetectAreaStyle._bIsNewIVYHumanDetectMode && objDevDetectAreaStyle._bIsHumanDetectEnable;
                // The chosen area string is written back into the style object and is the input
                // the area helpers parse below. Example: new IVY mode on but human detection off
                // selects _sMotionDetectArea.
                objDevDetectAreaStyle._sDetectionAreaUsedInUI =
                    bIsUsingNewIVYHumanDetectMode
                        ? objDevDetectAreaStyle._sIVYNewHumanDetectArea
                        : objDevDetectAreaStyle._sMotionDetectArea;
                //3. 根据设备类型区分sdk类型，然后转换数据

                var nDevSDKType = objDevParams._objDeviceInfo._objBaseInfos._objDevFlagsFromVMS._nDevSDKType;
                // Only FreeBlock and the two row/column types fill a structure here. For any other
                // detection type the switch does nothing, but the schedule and alarm copies after
                // it still run on any non-null JALVIREX structure.
                switch (objDevDetectAreaStyle._nDevDetectionType)
                {
                    // Free-block detection fills only the JALVIREX free-block structure. Its area list
                    // is parsed after the scalar fields.
                    case DeviceDefines.DevDetectionType.FreeBlock: //自由进区移动侦测

                        // A null free-block structure skips both the field copy and the area
                        // parsing.
                        if (null != objJalvirexFreeBlockMDInfos)
                        {
                            // 通道编号
                            objJalvirexFreeBlockMDInfos.channel = objDevParams._nOperateChannel;
                            // 设备SDK型号
                            objJalvirexFreeBlockMDInfos.model = objNVRChanInfo.model;
                            // 是否启用	0~1	是
                            objJalvirexFreeBlockMDInfos.enable = objVMSDetectUIParam._bIsEnableMotionDetect ? 1 : 0;
                            // 录像时间，范围[10,300]单位秒	0~180	是
                            objJalvirexFreeBlockMDInfos.recordTime = objVMSDetectUIParam._recordTime;
                            // 移动侦测触发间隔	10~80	是
                            objJalvirexFreeBlockMDInfos.triggerInterval = objVMSDetectUIParam._nTriggerInterval;
                            // 联动0：0：只录像。1：只上传告警图片。2：录像&上传告警图片。3：听到声音。	0~3	是
                            objJalvirexFreeBlockMDInfos.linkage = objVMSDetectUIParam._nDetectLinkage;
                            // 抓拍图片时间间隔 0~60	是
                            objJalvirexFreeBlockMDInfos.snapInterval = objVMSDetectUIParam._nSnapInterval;
                            // 当前报警设置中的报警音。 0-5	0~1	是
                            objJalvirexFreeBlockMDInfos.ipcAlarmSound = objVMSDetectUIParam._bIPCBuzzer ? 1 : 0;
                            // 车辆检测	0~1	否
                            objJalvirexFreeBlockMDInfos.carAlarmEnable = objVMSDetectUIParam._bIsCarDetectEnable ? 1 : 0;
                            // 人形检测	0~1	否
                            objJalvirexFreeBlockMDInfos.humanAlarmEnable =
                                objDevDetectAreaStyle._bIsHumanDetectEnable ? 1 : 0;
                            // pir报警	0~1	否
                            objJalvirexFreeBlockMDInfos.pirAlarmEnable = objVMSDetectUIParam._bIsPirAlarmEnable ? 1 : 0;
                            //宠物检测移动侦测开关 0~1
                            objJalvirexFreeBlockMDInfos.petAlarmEnable = objVMSDetectUIParam._bIsPetDetectEnable ? 1 : 0;

                            //========================可选项区域=======================

                            // 警示灯闪烁模式
                            objJalvirexFreeBlockMDInfos.flashMode = objVMSDetectUIParam._nBlueRedLightSenstivity;

                            // 红蓝灯报警开关
                            objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmEnable =
                                objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable ? 1 : 0;

                            // The helper pads the blue/red and siren schedules to the length of
                            // the schedule already in the structure, because the new schedule is
                            // written only after the switch. It also masks those lists with -9
                            // when the matching ability is off.
                            GetFreeBlockMDStyleArea(objDevDetectAreaStyle._sDetectionAreaUsedInUI,
                                objDevDetectAreaStyle._sBlueRedLightArea,
                                in objDevParams, ref objJalvirexFreeBlockMDInfos);
                        }

                        break;
                    // JALVIREX and IVY row/column types share one path. The SDK type and the
                    // NVR-channel flag decide which structure is filled.
                    case DeviceDefines.DevDetectionType.RowColumn: //行列侦测

                    // Both row/column labels share one body, so the two row/column detection types
                    // are converted the same way.
                    case DeviceDefines.DevDetectionType.RowColumnNewMDetect: //行列侦测

                        // The area helper returns at once when objJalvirexRowColumnMDInfos is null. In
                        // that case the IVY structure is not filled either.
                        GetRowColumnMDStyleArea(bNVRChanIsNorvenixIPCNHasAbilities, nDevSDKType,
                            objDevDetectAreaStyle._sDetectionAreaUsedInUI, objDevDetectAreaStyle._sBlueRedLightArea,
                            in objDevParams, ref objJalvirexRowColumnMDInfos, ref objIvyRowColumnMDInfos);

                        // An NVR channel that reaches a camera with its own abilities uses the JALVIREX
                        // layout, even when the device SDK type is not JALVIREX.
                        if (nDevSDKType == DevSDKType.JalvirexDev || bNVRChanIsNorvenixIPCNHasAbilities)
                        {
                            // Sensitivity is copied on this path. The area lists were already
                            // parsed by the helper call before these scalar fields are written.
                            if (null != objJalvirexRowColumnMDInfos)
                            {
                                // 通道编号
                                objJalvirexRowColumnMDInfos.channel = objDevParams._nOperateChannel;
                                // 设备SDK型号
                                objJalvirexRowColumnMDInfos.model = objNVRChanInfo.model;
                                // 是否启用	0~1	是
                                objJalvirexRowColumnMDInfos.enable = objVMSDetectUIParam._bIsEnableMotionDetect ? 1 : 0;
                                // 录像时间，范围[10,300]单位秒	0~180	是
                                objJalvirexRowColumnMDInfos.recordTime = objVMSDetectUIParam._recordTime;
                                // 灵敏度	0~99	是
                                objJalvirexRowColumnMDInfos.sensitivity = objVMSDetectUIParam._nSenstivity;
                                // 移动侦测触发间隔	10~80	是
                                objJalvirexRowColumnMDInfos.triggerInterval = objVMSDetectUIParam._nTriggerInterval;
                                // 联动0：0：只录像。1：只上传告警图片。2：录像&上传告警图片。3：听到声音。	0~3	是
                                objJalvirexRowColumnMDInfos.linkage = objVMSDetectUIParam._nDetectLinkage;
                                // 抓拍图片时间间隔 0~60	是
                                objJalvirexRowColumnMDInfos.snapInterval = objVMSDetectUIParam._nSnapInterval;
                                // 当前报警设置中的报警音。 0-5	0~1	是
                                objJalvirexRowColumnMDInfos.ipcAlarmSound = objVMSDetectUIParam._bIPCBuzzer ? 1 : 0;
                                // 车辆检测	0~1	否
                                objJalvirexRowColumnMDInfos.carAlarmEnable =
                                    objVMSDetectUIParam._bIsCarDetectEnable ? 1 : 0;
                                // 人形检测	0~1	否
                                objJalvirexRowColumnMDInfos.humanAlarmEnable =
                                    objDevDetectAreaStyle._bIsHumanDetectEnable ? 1 : 0;
                                // pir报警	0~1	否
                                objJalvirexRowColumnMDInfos.pirAlarmEnable =
                                    objVMSDetectUIParam._bIsPirAlarmEnable ? 1 : 0;
                                //宠物检测移动侦测开关 0~1
                                objJalvirexRowColumnMDInfos.petAlarmEnable =
                                    objVMSDetectUIParam._bIsPetDetectEnable ? 1 : 0;

                                //========================可选项区域=======================

                                // 警示灯闪烁模式
                                objJalvirexRowColumnMDInfos.flashMode = objVMSDetectUIParam._nBlueRedLightSenstivity;

                                // 红蓝灯报警开关
                                objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmEnable =
                                    objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable ? 1 : 0;
                            }
                        }

                        // The IVY structure gets its schedule copied here without the NVR day
                        // rotation. The JALVIREX structures receive their schedules in the shared loop
                        // after the switch.
                        if (nDevSDKType == DevSDKType.IVYDev)
                        {
                            // IVY fields are filled only for the IVY SDK type. An IVY device that
                            // is also flagged as an NVR channel with its own abilities therefore
                            // gets both the JALVIREX and the IVY structures filled.
                            if (null != objIvyRowColumnMDInfos)
                            {
                                // 通道编号
                                objIvyRowColumnMDInfos.channel = objDevParams._nOperateChannel;
                                // 设备SDK型号
                                objIvyRowColumnMDInfos.model = objNVRChanInfo.model;

                                // 灵敏度	0~99	是
                                objIvyRowColumnMDInfos.sensitivity = objVMSDetectUIParam._nSenstivity;
                                // 移动侦测触发间隔	10~80	是
                                objIvyRowColumnMDInfos.triggerInterval = objVMSDetectUIParam._nTriggerInterval;
                                // 联动0：0：只录像。1：只上传告警图片。2：录像&上传告警图片。3：听到声音。	0~3	是
                                objIvyRowColumnMDInfos.linkage = objVMSDetectUIParam._nDetectLinkage;
                                // 抓拍图片时间间隔 0~60	是
                                objIvyRowColumnMDInfos.snapInterval = objVMSDetectUIParam._nSnapInterval;
                                // 车辆检测	0~1	否
                                objIvyRowColumnMDInfos.carAlarmEnable =
                                    objVMSDetectUIParam._bIsCarDetectEnable ? 1 : 0;
                                // pir报警	0~1	否
                                objIvyRowColumnMDInfos.pirAlarmEnable =
                                    objVMSDetectUIParam._bIsPirAlarmEnable ? 1 : 0;
                                // 人形检测	0~1	否
                                objIvyRowColumnMDInfos.humanAlarmEnable =
                                    objDevDetectAreaStyle._bIsHumanDetectEnable ? 1 : 0;
                                //宠物检测移动侦测开关 0~1
                                objIvyRowColumnMDInfos.petAlarmEnable =
                                    objVMSDetectUIParam._bIsPetDetectEnable ? 1 : 0;

                                //========================可选项区域=======================
                                // 警示灯闪烁模式
                                objIvyRowColumnMDInfos.flashMode = objVMSDetectUIParam._nBlueRedLightSenstivity;
                                // 红蓝灯报警开关
                                objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmEnable =
                                    objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable ? 1 : 0;



                                // 是否检测行列的人形移动侦测
                                objIvyRowColumnMDInfos.alarmType = objDevDetectAreaStyle._bIsHumanDetectEnable ? 5 : 0;
                                // 是否启用	0~1
                                objIvyRowColumnMDInfos.enable = objVMSDetectUIParam._bIsEnableMotionDetect ? 1 : 0;

                                // 移动侦测计划
                                objIvyRowColumnMDInfos.schedule.Clear();
                                // A null schedule leaves the IVY list empty after the Clear above.
                                if (null != szScheduleTime)
                                {
                                    for (var i = 0; i < szScheduleTime.Length; i++)
                                    {
                                        var value = szScheduleTime[i];
                                        objIvyRowColumnMDInfos.schedule.Add(value);
                                    }
                                }
                            }
                        }

                        break;
                }

                // Only a non-empty schedule replaces the JALVIREX schedules. A null or empty array
                // leaves the existing entries in place.
                if (szScheduleTime != null && szScheduleTime.Length > 0)
                {
                    // Each JALVIREX list is cleared once before the loop, so the new values
                    // replace the old schedule rather than extend it.
                    if (objJalvirexFreeBlockMDInfos != null)
                    {
                        objJalvirexFreeBlockMDInfos.schedule.Clear();
                    }

                    if (objJalvirexRowColumnMDInfos != null)
                    {
                        objJalvirexRowColumnMDInfos.schedule.Clear();
                    }

                    for (var i = 0; i < szScheduleTime.Length; i++)
                    {
                        var value = szScheduleTime[i];
                        // The NVR-to-IPC shift moves every entry one place forward and wraps the
                        // first to the end. Example: [A,B,C,D,E,F,G] is stored as [B,C,D,E,F,G,A].
                        // TranslateSDKMDetectionToVMSUI undoes this when reading.
                        if (bIsNeedToTranslateNVRScheduleToIPC)
                        {
                            // 取后一项的值往前填，最后一项填第一项的值
                            if (i == szScheduleTime.Length - 1)
                            {
                                // The last slot takes entry 0, so the length is kept. A
                                // one-element array stays the same.
                                value = szScheduleTime[0];
                            }
                            else
                            {
                                value = szScheduleTime[i + 1];
                            }
                        }

                        // Both JALVIREX structures receive the same values, whichever detection type is
                        // active.
                        if (objJalvirexFreeBlockMDInfos != null)
                        {
                            objJalvirexFreeBlockMDInfos.schedule.Add(value);
                        }

                        if (objJalvirexRowColumnMDInfos != null)
                        {
                            objJalvirexRowColumnMDInfos.schedule.Add(value);
                        }
                    }
                }

                //4. 根据能力集设置报警计划

                //声音报警
                if (objDevAbility?._bSirenAlarmScheduleFlag == true && //有声音报警计划 
                    objVMSDetectUIParam._szCameraSoundScheduleTimeUI != null &&
                    objVMSDetectUIParam._szCameraSoundScheduleTimeUI.Length > 0)
                {
                    // Siren schedules are replaced only when the device has the siren schedule
                    // ability and the UI holds a non-empty array. Otherwise the zero-padded or -9
                    // values left by the area helper stay.
                    if (objJalvirexFreeBlockMDInfos != null)
                    {
                        objJalvirexFreeBlockMDInfos.sirenAlarmSchedule.Clear();
                    }

                    if (objJalvirexRowColumnMDInfos != null)
                    {
                        objJalvirexRowColumnMDInfos.sirenAlarmSchedule.Clear();
                    }

                    for (var i = 0; i < objVMSDetectUIParam._szCameraSoundScheduleTimeUI.Length; i++)
                    {
                        var value = objVMSDetectUIParam._szCameraSoundScheduleTimeUI[i];

                        if (objJalvirexFreeBlockMDInfos != null)
                        {
                            objJalvirexFreeBlockMDInfos.sirenAlarmSchedule.Add(value);
                        }

                        if (objJalvirexRowColumnMDInfos != null)
                        {
                            objJalvirexRowColumnMDInfos.sirenAlarmSchedule.Add(value);
                        }
                    }
                }

                //警示灯报警
                if (objDevAbility?._bBlueRedAlarmScheduleFlag == true && //有警示灯报警计划 
                    objVMSDetectUIParam._szBlueRedScheduleTimeUI != null &&
                    objVMSDetectUIParam._szBlueRedScheduleTimeUI.Length > 0)
                {
                    // The blue/red schedule follows the same rule as the siren schedule, using the
                    // blue/red ability flag and the UI blue/red array.
                    if (objJalvirexFreeBlockMDInfos != null)
                    {
                        objJalvirexFreeBlockMDInfos.redBlueSchedule.Clear();
                    }

                    if (objJalvirexRowColumnMDInfos != null)
                    {
                        objJalvirexRowColumnMDInfos.redBlueSchedule.Clear();
                    }

                    for (var i = 0; i < objVMSDetectUIParam._szBlueRedScheduleTimeUI.Length; i++)
                    {
                        var value = objVMSDetectUIParam._szBlueRedScheduleTimeUI[i];
                        if (objJalvirexFreeBlockMDInfos != null)
                        {
                            objJalvirexFreeBlockMDInfos.redBlueSchedule.Add(value);
                        }

                        if (objJalvirexRowColumnMDInfos != null)
                        {
                            objJalvirexRowColumnMDInfos.redBlueSchedule.Add(value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Fields written before an exception stay written, so the SDK structures can be
                // left partly converted.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 转换SDK 用于 VMS区域检测UI界面参数
        /// </summary>
        /// <param name="bNeedToTranslateNVRScheduleFromIPC">是否需要TranslateNVRScheduleFromIPC</param>
        /// <param name="bNVRChanIsNorvenixIPCNHasAbilities">NVR下的IPC，获得摄像机Abilities</param>
        /// <param name="objDeviceInfo">设备信息</param>
        /// <param name="objDevDetectAreaStyle">区域类型</param>
        /// <param name="objJalvirexFreeBlockMDInfos">自由区域侦测</param>
        /// <param name="objJalvirexRowColumnMDInfos">Fos行列侦测</param>
        /// <param name="objIvyRowColumnMDInfos">Ivy行列侦测</param>
        /// <param name="objVMSDetectUIParam">VMS UI侧使用的参数</param>
        public static void TranslateSDKMDetectionToVMSUI(bool bNeedToTranslateNVRScheduleFromIPC,
            bool bNVRChanIsNorvenixIPCNHasAbilities, ref DeviceInfo objDeviceInfo,
            ref DeviceDefines.DevDetectAreaStyle objDevDetectAreaStyle,
            ref DeviceDefines.JalvirexFreeBlockMDetectInfos objJalvirexFreeBlockMDInfos,
            ref DeviceDefines.JalvirexRowColumnMDetectInfos objJalvirexRowColumnMDInfos,
            ref DeviceDefines.IVYNVRMDetectInfos objIvyRowColumnMDInfos,
            ref DeviceDefines.DetectionRelatedParam objVMSDetectUIParam)
        {
            try
            {
                // Both objects must exist. The UI parameters are only written into here, never
                // created.
                if (objDevDetectAreaStyle == null || objVMSDetectUIParam == null)
                {
                    return;
                }

                CynoNia.SDK.DevFlagsFromVMS objDevFlags = null;
                CynoNia.SDK.DeviceAbilities objAbilities = null;
                // The flags decide between the IVY and JALVIREX row/column layouts, and the
                // abilities gate the alarm schedules. If either getter returns null, nothing is
                // read.
                if (null == objDeviceInfo.GetDevFlagsFromVMS(ref objDevFlags) ||
                    null == objDeviceInfo.GetDeviceAbilities(ref objAbilities))
                {
                    return;
                }

                switch (objDevDetectAreaStyle._nDevDetectionType)
                {
                    case DeviceDefines.DevDetectionType.FreeBlock: //自由进区移动侦测

                        // A null free-block structure leaves every UI field as it was. The area
                        // selection after the switch still runs.
                        if (null != objJalvirexFreeBlockMDInfos)
                        {
                            //针对设备下通用化显示
                            //通用开关处理区域
                            objVMSDetectUIParam._bIsEnableMotionDetect = objJalvirexFreeBlockMDInfos.enable > 0;
                            objVMSDetectUIParam._nTriggerInterval = objJalvirexFreeBlockMDInfos.triggerInterval;
                            objVMSDetectUIParam._nDetectLinkage = objJalvirexFreeBlockMDInfos.linkage;
                            // enable and ipcAlarmSound treat any positive value as on, while the
                            // other switches are on only when exactly 1. Example: a carAlarmEnable
                            // of 2 shows as off.
                            objVMSDetectUIParam._bIPCBuzzer = objJalvirexFreeBlockMDInfos.ipcAlarmSound > 0;
                            objVMSDetectUIParam._recordTime = objJalvirexFreeBlockMDInfos.recordTime;
                            objVMSDetectUIParam._nSnapInterval = objJalvirexFreeBlockMDInfos.snapInterval;
                            objVMSDetectUIParam._bIsCarDetectEnable = objJalvirexFreeBlockMDInfos.carAlarmEnable == 1;
                            objVMSDetectUIParam._bIsPirAlarmEnable = objJalvirexFreeBlockMDInfos.pirAlarmEnable == 1;
                            objVMSDetectUIParam._bIsPetDetectEnable = objJalvirexFreeBlockMDInfos.petAlarmEnable == 1;
                            objVMSDetectUIParam._nBlueRedLightSenstivity = objJalvirexFreeBlockMDInfos.flashMode;
                            objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable =
                                objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmEnable == 1;

                            // The human-detect flag lives on the area style, not on the UI
                            // parameters, and on this path it is overwritten from the device
                            // value.
                            objDevDetectAreaStyle._bIsHumanDetectEnable = objJalvirexFreeBlockMDInfos.humanAlarmEnable == 1;

                            // At most seven entries are copied, one per slot of
                            // _szDetectScheduleTime, which must already exist and be long enough.
                            // Otherwise the write throws, the catch ends the method, and the alarm
                            // schedules below are not read.
                            for (var i = 0; i < 7 && i < objJalvirexFreeBlockMDInfos.schedule.Count; i++)
                            {
                                var value = objJalvirexFreeBlockMDInfos.schedule[i];
                                if (bNeedToTranslateNVRScheduleFromIPC)
                                {
                                    if (i == 0)
                                    {
                                        // This is the inverse of the shift in
                                        // TranslateVMSMDetectionUIToSDK: slot 0 takes the last
                                        // stored entry and slot i takes entry i - 1. Example:
                                        // stored [B,C,D,E,F,G,A] reads back as [A,B,C,D,E,F,G].
                                        // With more than seven stored entries, slot 0 still reads
                                        // the last one.
                                        value = objJalvirexFreeBlockMDInfos.schedule[
                                            objJalvirexFreeBlockMDInfos.schedule.Count - 1];
                                    }
                                    else
                                    {
                                        value = objJalvirexFreeBlockMDInfos.schedule[i - 1];
                                    }
                                }

                                // Slots beyond the device list's length keep their previous UI
                                // values.
                                objVMSDetectUIParam._szDetectScheduleTime[i] = value;
                            }

                            //声音报警
                            if (objAbilities?._bSirenAlarmScheduleFlag == true &&
                                null != objJalvirexFreeBlockMDInfos.sirenAlarmSchedule &&
                                objJalvirexFreeBlockMDInfos.sirenAlarmSchedule.Count > 0)
                            {
                                // The UI siren array is replaced only for a device with the siren
                                // schedule ability and a non-empty list. Otherwise the UI keeps
                                // its previous array.
                                objVMSDetectUIParam._szCameraSoundScheduleTimeUI =
                                    objJalvirexFreeBlockMDInfos.sirenAlarmSchedule.ToArray();
                            }

                            //警示灯报警
                            if (objAbilities?._bBlueRedAlarmScheduleFlag == true &&
                                null != objJalvirexFreeBlockMDInfos.redBlueSchedule &&
                                objJalvirexFreeBlockMDInfos.redBlueSchedule.Count > 0)
                            {
                                // Same rule for blue/red: without the ability, or with an empty
                                // device list, the previous UI array is kept.
                                objVMSDetectUIParam._szBlueRedScheduleTimeUI =
                                    objJalvirexFreeBlockMDInfos.redBlueSchedule.ToArray();
                            }
                        }

                        break;
                    case DeviceDefines.DevDetectionType.RowColumn: //Fos行列侦测

                    // Both row/column labels share this body. The SDK type and the NVR-channel
                    // flag, not the label, pick the layout.
                    case DeviceDefines.DevDetectionType.RowColumnNewMDetect: //Ivy行列侦测

                        // The IVY layout is read only for pure IVY devices. NVR channels with
                        // their own camera abilities fall through to the JALVIREX layout.
                        if (objDevFlags._nDevSDKType == DevSDKType.IVYDev && !bNVRChanIsNorvenixIPCNHasAbilities &&
                            null != objIvyRowColumnMDInfos)
                        {
                            //通用开关处理区域
                            objVMSDetectUIParam._bIsEnableMotionDetect = objIvyRowColumnMDInfos.enable > 0;
                            // Only the fields below are read from the IVY structure. recordTime,
                            // the buzzer, and the siren and blue/red schedules in the UI keep
                            // their earlier values.
                            objVMSDetectUIParam._nSenstivity = objIvyRowColumnMDInfos.sensitivity;
                            objVMSDetectUIParam._nTriggerInterval = objIvyRowColumnMDInfos.triggerInterval;
                            objVMSDetectUIParam._nDetectLinkage = objIvyRowColumnMDInfos.linkage;
                            objVMSDetectUIParam._nSnapInterval = objIvyRowColumnMDInfos.snapInterval;
                            objVMSDetectUIParam._bIsCarDetectEnable = objIvyRowColumnMDInfos.carAlarmEnable == 1;
                            objVMSDetectUIParam._bIsPetDetectEnable = objIvyRowColumnMDInfos.petAlarmEnable == 1;
                            objVMSDetectUIParam._bIsPirAlarmEnable = objIvyRowColumnMDInfos.pirAlarmEnable == 1;
                            objVMSDetectUIParam._nBlueRedLightSenstivity = objIvyRowColumnMDInfos.flashMode;
                            objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable =
                                objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmEnable == 1;

                            //针对设备下通用化显示
                            for (var i = 0; i < 7 && i < objIvyRowColumnMDInfos.schedule.Count; i++)
                            {
                                var value = objIvyRowColumnMDInfos.schedule[i];
                                // Slots past the end of the IVY schedule keep their previous UI
                                // values.
                                objVMSDetectUIParam._szDetectScheduleTime[i] = value;
                            }

                            // Because the existing flag is part of the OR, this path can switch
                            // human detection on but never off. alarmType 5 or a humanAlarmEnable
                            // of 1 is each enough on its own.
                            objDevDetectAreaStyle._bIsHumanDetectEnable =
                                objIvyRowColumnMDInfos.alarmType == 5 /*行列数的人形模式 */ ||
                                objIvyRowColumnMDInfos.humanAlarmEnable == 1 ||
                                objDevDetectAreaStyle._bIsHumanDetectEnable;
                        }
                        else if (null != objJalvirexRowColumnMDInfos) //Fos设备形式
                        {
                            // The IVY path copies its schedule without rotation. Only the JALVIREX path
                            // applies the NVR rotation.
                            objVMSDetectUIParam._bIsEnableMotionDetect = objJalvirexRowColumnMDInfos.enable > 0;

                            // Also reached for an IVY device whose IVY structure is null, and for
                            // any NVR channel flagged as having its own abilities.
                            for (var i = 0; i < 7 && i < objJalvirexRowColumnMDInfos.schedule.Count; i++)
                            {
                                var value = objJalvirexRowColumnMDInfos.schedule[i];
                                if (bNeedToTranslateNVRScheduleFromIPC)
                                {
                                    if (i == 0)
                                    {
                                        value = objJalvirexRowColumnMDInfos.schedule[
                                            objJalvirexRowColumnMDInfos.schedule.Count - 1];
                                    }
                                    else
                                    {
                                        value = objJalvirexRowColumnMDInfos.schedule[i - 1];
                                    }
                                }

                                objVMSDetectUIParam._szDetectScheduleTime[i] = value;
                            }

                            //通用开关处理区域
                            objVMSDetectUIParam._nSenstivity = objJalvirexRowColumnMDInfos.sensitivity;
                            objVMSDetectUIParam._nTriggerInterval = objJalvirexRowColumnMDInfos.triggerInterval;
                            objVMSDetectUIParam._nDetectLinkage = objJalvirexRowColumnMDInfos.linkage;
                            // ipcAlarmSound counts any positive value as on. The other switches
                            // require exactly 1, as in the free-block path.
                            objVMSDetectUIParam._bIPCBuzzer = objJalvirexRowColumnMDInfos.ipcAlarmSound > 0;
                            objVMSDetectUIParam._recordTime = objJalvirexRowColumnMDInfos.recordTime;
                            objVMSDetectUIParam._nSnapInterval = objJalvirexRowColumnMDInfos.snapInterval;
                            objVMSDetectUIParam._bIsCarDetectEnable = objJalvirexRowColumnMDInfos.carAlarmEnable == 1;
                            objVMSDetectUIParam._bIsPirAlarmEnable = objJalvirexRowColumnMDInfos.pirAlarmEnable == 1;
                            objVMSDetectUIParam._bIsPetDetectEnable = objJalvirexRowColumnMDInfos.petAlarmEnable == 1;
                            objVMSDetectUIParam._nBlueRedLightSenstivity = objJalvirexRowColumnMDInfos.flashMode;
                            objVMSDetectUIParam._bRedBlueLightsFlashingAlarmEnable =
                                objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmEnable == 1;
                            // Unlike the IVY path, the JALVIREX path overwrites the human-detect flag
                            // directly from the device.
                            objDevDetectAreaStyle._bIsHumanDetectEnable =
                                objJalvirexRowColumnMDInfos.humanAlarmEnable == 1;
                            //声音报警
                            if (objAbilities?._bSirenAlarmScheduleFlag == true &&
                                null != objJalvirexRowColumnMDInfos.sirenAlarmSchedule &&
                                objJalvirexRowColumnMDInfos.sirenAlarmSchedule.Count > 0)
                            {
                                // A missing ability or an empty device list leaves the UI siren
                                // array unchanged.
                                objVMSDetectUIParam._szCameraSoundScheduleTimeUI =
                                    objJalvirexRowColumnMDInfos.sirenAlarmSchedule.ToArray();
                            }

                            //警示灯报警
                            if (objAbilities?._bBlueRedAlarmScheduleFlag == true &&
                                null != objJalvirexRowColumnMDInfos.redBlueSchedule &&
                                objJalvirexRowColumnMDInfos.redBlueSchedule.Count > 0)
                            {
                                objVMSDetectUIParam._szBlueRedScheduleTimeUI =
                                    objJalvirexRowColumnMDInfos.redBlueSchedule.ToArray();
                            }
                        }

                        break;
                }

                //侦测区域style保存
                if (null != objDevDetectAreaStyle)
                {
                    // Recomputed after reading because the device data may have changed the
                    // human-detect flag. Example: new IVY mode on and the device reporting human
                    // detection enabled selects _sIVYNewHumanDetectArea.
                    var bIsUsingNewIVYHumanDetectMode =
                        objDevDetectAreaStyle._bIsNewIVYHumanDetectMode && objDevDetectAreaStyle._bIsHumanDetectEnable;
                    objDevDetectAreaStyle._sDetectionAreaUsedInUI =
                        bIsUsingNewIVYHumanDetectMode
                            ? objDevDetectAreaStyle._sIVYNewHumanDetectArea
                            : objDevDetectAreaStyle._sMotionDetectArea;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region 内部方法

        /// <summary>
        /// 转换成自由区域格式
        /// </summary>
        /// <param name="sFreeBlockMDStyleArea">区域描述</param>
        /// <param name="sBlueRedLightRowColumnMDStyleArea">闪烁灯报警区域描述</param>
        /// <param name="objDevParams">参数</param>
        /// <param name="objJalvirexFreeBlockMDInfos">自由区域数据类</param>
        private static void GetFreeBlockMDStyleArea(string sFreeBlockMDStyleArea,
            string sBlueRedLightRowColumnMDStyleArea, in SetupViewDevParams objDevParams,
            ref DeviceDefines.JalvirexFreeBlockMDetectInfos objJalvirexFreeBlockMDInfos)
        {
            try
            {
                // Without the target structure there is nothing to fill.
                if (objJalvirexFreeBlockMDInfos == null)
                {
                    return;
                }

                CynoNia.SDK.DeviceAbilities objDevAbility = null;
                // The getter's return value is ignored. If objDevAbility stays null, the not-true
                // checks below treat both alarm abilities as absent.
                objDevParams?.GetDeviceAbilities(ref objDevAbility);
                if (!StringHelper.IsEmpty(ref sFreeBlockMDStyleArea))
                {
                    // An empty string keeps the current area list. Otherwise the JSON array
                    // replaces it with a new list of free-block area objects.
                    objJalvirexFreeBlockMDInfos.area =
                        JsonConvert
                            .DeserializeObject<
                                List<DeviceDefines.JalvirexFreeBlockMDetectArea>>(sFreeBlockMDStyleArea);
                }

                // The blue/red area is a JSON array of integers. An empty string keeps the
                // existing list, and a null list is replaced by an empty one just after.
                if (!StringHelper.IsEmpty(ref sBlueRedLightRowColumnMDStyleArea))
                {
                    objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmArea =
                        JsonConvert
                            .DeserializeObject<List<int>>(sBlueRedLightRowColumnMDStyleArea);
                }

                if (objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmArea == null)
                {
                    objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmArea = new List<int>();
                }

                // When the alarm area is empty, one 0 is added per detection area so the two lists
                // line up. Example: three areas give [0,0,0].
                if (objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmArea.Count <= 0 &&
                    objJalvirexFreeBlockMDInfos.area.Count > 0)
                {
                    foreach (var area in objJalvirexFreeBlockMDInfos.area)
                    {
                        objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmArea.Add(0);
                    }
                }

                // Empty blue/red and siren schedules are padded with one zero per current schedule
                // entry, and non-empty ones are left as they are. Example: a seven-entry schedule
                // gives seven zeros.
                if (objJalvirexFreeBlockMDInfos.redBlueSchedule.Count <= 0 &&
                    objJalvirexFreeBlockMDInfos.schedule.Count > 0)
                {
                    foreach (var value in objJalvirexFreeBlockMDInfos.schedule)
                    {
                        objJalvirexFreeBlockMDInfos.redBlueSchedule.Add(0);
                    }
                }

                if (objJalvirexFreeBlockMDInfos.sirenAlarmSchedule.Count <= 0 &&
                    objJalvirexFreeBlockMDInfos.schedule.Count > 0)
                {
                    foreach (var value in objJalvirexFreeBlockMDInfos.schedule)
                    {
                        objJalvirexFreeBlockMDInfos.sirenAlarmSchedule.Add(0);
                    }
                }

                //根据能力集区分是否需要将计划相关的数据进行处理
                if (objDevAbility?._bBlueRedAlarmScheduleFlag != true)
                {
                    // Without the blue/red schedule ability, every alarm-area and blue/red
                    // schedule entry is set to -9, including the zeros just added.
                    for (var i = 0; i < objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmArea.Count; i++)
                    {
                        objJalvirexFreeBlockMDInfos.redBlueLightsFlashingAlarmArea[i] = -9;
                    }

                    for (var i = 0; i < objJalvirexFreeBlockMDInfos.redBlueSchedule.Count; i++)
                    {
                        objJalvirexFreeBlockMDInfos.redBlueSchedule[i] = -9;
                    }
                }

                if (objDevAbility?._bSirenAlarmScheduleFlag != true)
                {
                    for (var i = 0; i < objJalvirexFreeBlockMDInfos.sirenAlarmSchedule.Count; i++)
                    {
                        // The siren schedule is masked the same way when its ability is absent.
                        // The alarm area is not touched by this branch.
                        objJalvirexFreeBlockMDInfos.sirenAlarmSchedule[i] = -9;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 转换成行列格式
        /// </summary>
        /// <param name="bNVRChanIsNorvenixIPCNHasAbilities">NVR下的通道，尝试连接上Foscam摄像头IPC获取到能力集</param>
        /// <param name="nDevSDKType">设备Sdk类型</param>
        /// <param name="sRowColumnMDStyleArea">行列格式</param>
        /// <param name="sBlueRedLightRowColumnMDStyleArea">闪烁灯报警区域描述</param>
        /// <param name="objDevParams">参数</param>
        /// <param name="objJalvirexRowColumnMDInfos">Fos行列数据类</param>
        /// <param name="objIvyRowColumnMDInfos">Ivy行列数据类</param>
        private static void GetRowColumnMDStyleArea(bool bNVRChanIsNorvenixIPCNHasAbilities, DevSDKType nDevSDKType,
            string sRowColumnMDStyleArea, string sBlueRedLightRowColumnMDStyleArea,
            in SetupViewDevParams objDevParams,
            ref DeviceDefines.JalvirexRowColumnMDetectInfos objJalvirexRowColumnMDInfos,
            ref DeviceDefines.IVYNVRMDetectInfos objIvyRowColumnMDInfos)
        {
            try
            {
                // The null check covers only the JALVIREX structure. When it is null the IVY structure
                // is skipped too.
                if (objJalvirexRowColumnMDInfos == null)
                {
                    return;
                }

                CynoNia.SDK.DeviceAbilities objDevAbility = null;
                // As in the free-block helper, a null ability object counts as having no alarm
                // abilities.
                objDevParams?.GetDeviceAbilities(ref objDevAbility);

                // Uses the same condition as the JALVIREX field fill in
                // TranslateVMSMDetectionUIToSDK, so the areas and the scalar fields go to the same
                // structure.
                if (nDevSDKType == DevSDKType.JalvirexDev || bNVRChanIsNorvenixIPCNHasAbilities)
                {
                    if (!StringHelper.IsEmpty(ref sRowColumnMDStyleArea))
                    {
                        // Row/column areas are a JSON array of integers, unlike the free-block
                        // area objects. An empty string keeps the current list.
                        objJalvirexRowColumnMDInfos.area = JsonConvert
                            .DeserializeObject<List<int>>(sRowColumnMDStyleArea);
                    }

                    if (!StringHelper.IsEmpty(ref sBlueRedLightRowColumnMDStyleArea))
                    {
                        objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmArea = JsonConvert
                            .DeserializeObject<List<int>>(sBlueRedLightRowColumnMDStyleArea);
                    }

                    if (objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmArea == null)
                    {
                        objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmArea = new List<int>();
                    }

                    // Unlike the free-block helper, an empty alarm area is seeded with a copy of
                    // the detection area values, not zeros. Example: area [0,1,1] gives alarm area
                    // [0,1,1], which becomes [-9,-9,-9] below when the blue/red ability is absent.
                    if (objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmArea.Count <= 0 &&
                        objJalvirexRowColumnMDInfos.area.Count > 0)
                    {
                        foreach (var area in objJalvirexRowColumnMDInfos.area)
                        {
                            objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmArea.Add(area);
                        }
                    }

                    // Schedule padding and masking match the free-block helper: one zero per
                    // schedule entry when empty, then -9 when the ability is absent.
                    if (objJalvirexRowColumnMDInfos.redBlueSchedule.Count <= 0 &&
                        objJalvirexRowColumnMDInfos.schedule.Count > 0)
                    {
                        foreach (var value in objJalvirexRowColumnMDInfos.schedule)
                        {
                            objJalvirexRowColumnMDInfos.redBlueSchedule.Add(0);
                        }
                    }

                    if (objJalvirexRowColumnMDInfos.sirenAlarmSchedule.Count <= 0 &&
                        objJalvirexRowColumnMDInfos.schedule.Count > 0)
                    {
                        foreach (var value in objJalvirexRowColumnMDInfos.schedule)
                        {
                            objJalvirexRowColumnMDInfos.sirenAlarmSchedule.Add(0);
                        }
                    }

                    if (objDevAbility?._bBlueRedAlarmScheduleFlag != true)
                    {
                        for (var i = 0; i < objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmArea.Count; i++)
                        {
                            objJalvirexRowColumnMDInfos.redBlueLightsFlashingAlarmArea[i] = -9;
                        }

                        for (var i = 0; i < objJalvirexRowColumnMDInfos.redBlueSchedule.Count; i++)
                        {
                            objJalvirexRowColumnMDInfos.redBlueSchedule[i] = -9;
                        }
                    }

                    if (objDevAbility?._bSirenAlarmScheduleFlag != true)
                    {
                        for (var i = 0; i < objJalvirexRowColumnMDInfos.sirenAlarmSchedule.Count; i++)
                        {
                            objJalvirexRowColumnMDInfos.sirenAlarmSchedule[i] = -9;
                        }
                    }
                }

                // This check is separate from the JALVIREX branch, so an IVY device flagged as an
                // NVR channel with its own abilities gets both structures filled.
                // objIvyRowColumnMDInfos is dereferenced directly here, and a null one raises an
                // exception that the catch below handles.
                if (nDevSDKType == DevSDKType.IVYDev)
                {
                    // The IVY area is parsed from the detection string and the alarm area from
                    // the separate blue/red area string. An empty string keeps the existing value.
                    if (!StringHelper.IsEmpty(ref sRowColumnMDStyleArea))
                    {
                        objIvyRowColumnMDInfos.area = JsonConvert
                            .DeserializeObject<List<int>>(sRowColumnMDStyleArea);
                    }

                    if (!StringHelper.IsEmpty(ref sBlueRedLightRowColumnMDStyleArea))
                    {
                        objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmArea = JsonConvert
                            .DeserializeObject<List<int>>(sBlueRedLightRowColumnMDStyleArea);
                    }

                    if (objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmArea == null)
                    {
                        objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmArea = new List<int>();
                    }

                    // The IVY alarm area is seeded from the detection area values, the same way as
                    // the JALVIREX row/column one.
                    if (objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmArea.Count <= 0 &&
                        objIvyRowColumnMDInfos.area.Count > 0)
                    {
                        foreach (var area in objIvyRowColumnMDInfos.area)
                        {
                            objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmArea.Add(area);
                        }
                    }

                    // Empty IVY blue/red and siren schedules get one zero per schedule entry
                    // before any masking.
                    if (objIvyRowColumnMDInfos.redBlueSchedule.Count <= 0 &&
                        objIvyRowColumnMDInfos.schedule.Count > 0)
                    {
                        foreach (var value in objIvyRowColumnMDInfos.schedule)
                        {
                            objIvyRowColumnMDInfos.redBlueSchedule.Add(0);
                        }
                    }

                    if (objIvyRowColumnMDInfos.sirenAlarmSchedule.Count <= 0 &&
                        objIvyRowColumnMDInfos.schedule.Count > 0)
                    {
                        foreach (var value in objIvyRowColumnMDInfos.schedule)
                        {
                            objIvyRowColumnMDInfos.sirenAlarmSchedule.Add(0);
                        }
                    }

                    // IVY lists are masked with -9 under the same ability rules as JALVIREX.
                    if (objDevAbility?._bBlueRedAlarmScheduleFlag != true)
                    {
                        for (var i = 0; i < objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmArea.Count; i++)
                        {
                            objIvyRowColumnMDInfos.redBlueLightsFlashingAlarmArea[i] = -9;
                        }

                        for (var i = 0; i < objIvyRowColumnMDInfos.redBlueSchedule.Count; i++)
                        {
                            objIvyRowColumnMDInfos.redBlueSchedule[i] = -9;
                        }
                    }

                    if (objDevAbility?._bSirenAlarmScheduleFlag != true)
                    {
                        for (var i = 0; i < objIvyRowColumnMDInfos.sirenAlarmSchedule.Count; i++)
                        {
                            objIvyRowColumnMDInfos.sirenAlarmSchedule[i] = -9;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part way through leaves the earlier list changes in place.
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}

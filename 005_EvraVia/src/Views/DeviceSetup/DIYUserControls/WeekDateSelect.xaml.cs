/*
 * Shows a seven-row week grid where each cell is one half-hour (48 columns) or one hour (24
 * columns), and turns the cells' states into one long per day and back. InitHourSelectBlock builds
 * the cells into HourSelectBlock and into _listDateOneGridStyle. Mouse and button events fill
 * _objBlockSelectParams and hand it, together with that list, to
 * BlockSelectionModule.HandleMouseUp. Drag positions, the schedule type and the DataContext all
 * come from the static BlockSelectionModule._objWeekDateSelectModule, so every instance shares
 * that state. GetClickedArea packs each day's cells into bits and SetClickedArea unpacks them into
 * cells, so both must use the same layout and UI mode.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Model.VMSHelper;
using EvraVia.ViewsModule.DeviceSetup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// WeekDateSelect.xaml 的交互逻辑
    /// </summary>
    public partial class WeekDateSelect : UserControl
    {
        #region 业务效果展示
        //以周为单位，以天为行，以小时为列
        #endregion

        #region 全局变量定义
        static bool _bIsClicked = false;

        /// <summary>
        /// Set only by SetRowColumnBlockSelectMode. The constructor builds the cells while this is
        /// still false, so it affects HandleLoaded and SetClickedArea, not the default colour of
        /// cells already built.
        /// </summary>
        bool _bIsSetFromNewScheduleRecord = false;

        /// <summary>
        /// Guards HandleInitUI so the cells are built once, even though both the constructor and
        /// the Loaded handler call it.
        /// </summary>
        bool _bHasInitedUI = false;

        /// <summary>
        /// Fixed in the constructor. It decides the column count (48 or 24) and the bit layout used
        /// by GetClickedArea and SetClickedArea.
        /// </summary>
        private readonly WeekDateUIMode _nWeekDateUIMode;

        /// <summary>
        /// Cells in creation order: row by row, then column by column, as InitHourSelectBlock adds
        /// them. GetClickedArea, SetClickedArea and BlockSelectionModule look cells up by position
        /// in this list.
        /// </summary>
        List<DateOneGridStyle> _listDateOneGridStyle
            = new List<DateOneGridStyle>();

        /// <summary>
        /// Pointer position relative to HourSelectBlock, taken at the most recent mouse-down on the
        /// zone.
        /// </summary>
        private System.Windows.Point _ZonePosition;

        /// <summary>
        /// Drag-selection overlay. InitOthers puts it into the MultiSelectStyle panel, and the
        /// mouse handlers forward down, move and up events to it.
        /// </summary>
        ZoneSelectStyle _objMultiSelectZoneStyle
            = new ZoneSelectStyle(1, uint.MaxValue);

        /// <summary>
        /// While true, HandleLoaded collapses the schedule-mode row whatever the other flags say.
        /// </summary>
        bool _bUnsupportSeperateRecordAndDetectDate = true;

        /// <summary>
        /// Columns per day. It is 0 until InitHourSelectBlock sets it to 48 or 24 from the UI mode.
        /// </summary>
        int _nColumnCount;

        /// <summary>
        /// Last drag start and end read from the shared module. If that module is null, the
        /// button-up handlers reuse the previous values.
        /// </summary>
        OneBlockPosition _objClickDownPos
            = new OneBlockPosition();

        OneBlockPosition _objClickUpPos
            = new OneBlockPosition();

        //7天
        int _nRowCount = 7;

        /// <summary>
        /// This flag and _nSDKType are the only inputs SetSelectActionMode uses to choose how
        /// unselected gaps are analysed.
        /// </summary>
        bool _bNVRChanIsNorvenixIPCNHasAbilities = false;

        DevSDKType _nSDKType;

        /// <summary>
        /// One parameter object reused by every call to BlockSelectionModule.HandleMouseUp. Each
        /// caller overwrites the positions, counts and analysis flag first, so no call sees values
        /// left over from another call.
        /// </summary>
        BlockSelectParams _objBlockSelectParams = new BlockSelectParams();

        /// <summary>
        /// Layout passed to VMSDeviceUIHelper.TranslateRowColumnDataToUI and BlockSelectionModule.
        /// It maps data rows and columns to grid rows and list indices, and together with
        /// _bIsSetFromNewScheduleRecord it decides whether the schedule-mode row is shown.
        /// </summary>
        private RowColumnBlockDataType _nRowColumnBlockSelectMode;
        #endregion


        #region 构造及析构函数
        /// <summary>
        /// The UI mode can only be set here. The other two settings can later be changed by
        /// SetRowColumnBlockSelectMode.
        /// </summary>
        public WeekDateSelect(bool bUnsupportSeperateRecordAndDetectDate, RowColumnBlockDataType nRowColumnBlockDataType, WeekDateUIMode nWeekDateUIMode = WeekDateUIMode.HalfAnHour)
        {
            try
            {
                // Initializing objects
                InitializeComponent();

                _bUnsupportSeperateRecordAndDetectDate = bUnsupportSeperateRecordAndDetectDate;

                _nRowColumnBlockSelectMode = nRowColumnBlockDataType;

                _nWeekDateUIMode = nWeekDateUIMode;

                // Puts the shared module into Schedule mode before the cells are built. If the
                // module is null this does nothing.
                SwitchScheduleSelectionMode(ScheduleSelectType.Schedule);

                // Builds the grid here, so the cells exist before Loaded. Callers can therefore
                // call SetClickedArea right after construction.
                HandleInitUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Changes only the stored flags. Cells already built keep their default colour; the new
        /// values are read by HandleLoaded, SetClickedArea and later mouse-up calls.
        /// </summary>
        public void SetRowColumnBlockSelectMode(bool bIsSetFromNewScheduleRecord,bool bUnsupportSeperateRecordAndDetectDate, RowColumnBlockDataType nRowColumnBlockDataType)
        {
            try
            {
                _bIsSetFromNewScheduleRecord = bIsSetFromNewScheduleRecord;

                _bUnsupportSeperateRecordAndDetectDate = bUnsupportSeperateRecordAndDetectDate;

                _nRowColumnBlockSelectMode = nRowColumnBlockDataType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Adds the drag overlay first, then the cells, and marks the grid as built so later calls
        /// skip both steps.
        /// </summary>
        void HandleInitUI()
        {
            try
            {
                if (!_bHasInitedUI)
                {
                    InitOthers();
                    InitHourSelectBlock(HourSelectBlock);
                    _bHasInitedUI = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The checks below show the schedule-mode row only when the layout is SeperateStorage,
        /// _bIsSetFromNewScheduleRecord is true and _bUnsupportSeperateRecordAndDetectDate is
        /// false. Every other combination sets its height to 0.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleInitUI();

                if (_nRowColumnBlockSelectMode == RowColumnBlockDataType.SeperateStorage)
                {
                    if (!_bIsSetFromNewScheduleRecord)
                    {
                        ScheduleSelectionModeRowDefines.Height = new GridLength(0);
                    }
                }
                else
                {
                    ScheduleSelectionModeRowDefines.Height = new GridLength(0);
                }

                if (_bUnsupportSeperateRecordAndDetectDate)
                {
                    ScheduleSelectionModeRowDefines.Height = new GridLength(0);
                }

                // Binds the view to the static shared module, so every instance of this control
                // binds to the same object.
                DataContext = BlockSelectionModule._objWeekDateSelectModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        /// <summary>
        /// The GWell path turns on analysis of unselected gaps with at most 6 per row. Every other
        /// case turns it off and allows a whole row's columns. The backup copy holds the mode's
        /// setting, because day clicks and clearing force the live flag to false for a single call.
        /// </summary>
        void SetSelectActionMode()
        {
            try
            {
                #region 存储计划表用 
                if (_nSDKType == DevSDKType.GWell && !_bNVRChanIsNorvenixIPCNHasAbilities)
                {
                    _objBlockSelectParams._bIsNeedAnalysisUnSelected = true;
                    _objBlockSelectParams._bIsNeedAnalysisUnSelectedBakup = true;
                    _objBlockSelectParams._nMaxUnSelectIntervalForRow = 6;
                    #endregion
                }
                else
                {
                    _objBlockSelectParams._bIsNeedAnalysisUnSelected = false;
                    _objBlockSelectParams._bIsNeedAnalysisUnSelectedBakup = false;
                    // Reads _nColumnCount, so this must run after InitHourSelectBlock has set it.
                    // Otherwise the limit would be 0.
                    _objBlockSelectParams._nMaxUnSelectIntervalForRow = _nColumnCount;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 以半个小时为粒度，7（天）*48（小时数、列数）
        /// 以小时为粒度，7（天）*24（小时数、列数）
        /// </summary>
        /// <param name="objGrid"></param>
        void InitHourSelectBlock(Grid objGrid)
        {
            try
            {
                // The column count must be fixed before SetSelectActionMode and InitColumns use
                // it.
                switch (_nWeekDateUIMode)
                {
                    case WeekDateUIMode.HalfAnHour:
                        _nColumnCount = 48;
                        break;
                    case WeekDateUIMode.AnHour:
                        _nColumnCount = 24;
                        break;
                }

                // Runs again here because _nColumnCount has only just been set.
                SetSelectActionMode();

                DialogHelper.InitRows(_nRowCount, ref objGrid);
                DialogHelper.InitColumns(_nColumnCount, ref objGrid);


                // Number of columns per shaded stripe: 2 for half-hours, so one hour shares one
                // shade, and 1 for hours.
                int nSingleSingleSelectedColumnNumber = 1;


                switch (_nWeekDateUIMode)
                {
                    case WeekDateUIMode.HalfAnHour:
                        nSingleSingleSelectedColumnNumber = 2;
                        break;
                    case WeekDateUIMode.AnHour:
                        nSingleSingleSelectedColumnNumber = 1;
                        break;
                }




                bool bIsSet = false;
                int nRowForUI = 0;
                int nColumnForUI = 0;
                var nDefaultSelectedType = DateOneGridSelectedType.SelectedAsRed;

                // Cells start as blue only in SeperateStorage mode for a new schedule record. In
                // every other case they start red.
                if (_nRowColumnBlockSelectMode == RowColumnBlockDataType.SeperateStorage && _bIsSetFromNewScheduleRecord)
                {
                    nDefaultSelectedType = DateOneGridSelectedType.SelectedAsBlue;
                }

                for (int row = 0; row < _nRowCount; row++)
                {
                    try
                    {
                        for (int nColumn = 0; nColumn < _nColumnCount; nColumn++)
                        {
                            try
                            {
                                // Gives the grid row for this data row. Cell placement below uses
                                // nColumn directly, not the returned column index.
                                VMSDeviceUIHelper.TranslateRowColumnDataToUI(_nRowColumnBlockSelectMode, row, nColumn, ref nRowForUI, _nRowCount, _nColumnCount, out nColumnForUI);

                                // Alternates the white and gray shading. Column 0 always starts a
                                // row white, and the flag flips at each column that divides evenly
                                // by the stripe width. In half-hour mode columns 0–1 are white,
                                // 2–3 gray, 4–5 white, and so on; in hour mode the shades
                                // alternate every column.
                                if (nColumn == 0
                                    ||
                                    !bIsSet && nColumn % nSingleSingleSelectedColumnNumber == 0)
                                {
                                    bIsSet = true;
                                }
                                else if (bIsSet && nColumn % nSingleSingleSelectedColumnNumber == 0)
                                {
                                    bIsSet = !bIsSet;
                                }

                                DateOneGridStyle objDateOneGridStyle = bIsSet ?
                                    new DateOneGridStyle(DateOneGridPurposeType.WeekDate,nRowForUI,nColumn, nDefaultSelectedType, VMSViewDefines._whitebrush) :
                                    new DateOneGridStyle(DateOneGridPurposeType.WeekDate, nRowForUI, nColumn, nDefaultSelectedType, VMSViewDefines._graybrush);

                                if (objDateOneGridStyle == null) continue;

                                // Adds the cell and places it through the control's dispatcher,
                                // because WPF children must be changed on the UI thread. Invoke
                                // waits until the cell is placed.
                                objGrid.Dispatcher.Invoke(new
                                    Action(
                                        () =>
                                        {
                                            objGrid.Children.Add(objDateOneGridStyle);

                                            Grid.SetColumn(objDateOneGridStyle, nColumn);
                                            Grid.SetRow(objDateOneGridStyle, nRowForUI);
                                        }
                                        )
                                        );

                                // Appended in loop order. This order is the index scheme that
                                // GetClickedArea and SetClickedArea rely on.
                                _listDateOneGridStyle.Add(objDateOneGridStyle);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.ExceptionParser(false, ref ex, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }
        /// <summary>
        /// Clears MultiSelectStyle and puts the single zone overlay into it. If the panel or the
        /// overlay is null, nothing is added.
        /// </summary>
        void InitOthers()
        {
            try
            {
                if (_objMultiSelectZoneStyle == null) return;

                if (MultiSelectStyle == null) return;
                MultiSelectStyle.Children.Clear();
                MultiSelectStyle.Children.Add(_objMultiSelectZoneStyle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }


        /// <summary>
        /// Stores the platform inputs and recomputes the gap-analysis settings at once, so it can
        /// be called before or after the grid is built.
        /// </summary>
        public void SetNVRChannelPlatType(bool bNVRChanIsNorvenixIPCNHasAbilities, DevSDKType nSDKType)
        {
            try
            {
                _bNVRChanIsNorvenixIPCNHasAbilities = bNVRChanIsNorvenixIPCNHasAbilities;
                _nSDKType = nSDKType;

                SetSelectActionMode();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the static click flag that IsClicked reports, then forwards the press to the
        /// overlay.
        /// </summary>
        private void Zone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                _bIsClicked = true;

                _ZonePosition = e.GetPosition(HourSelectBlock);

                if (_objMultiSelectZoneStyle == null) return;
                _objMultiSelectZoneStyle.SetLeftMouseUp(e);
                _objMultiSelectZoneStyle.SetLeftMouseDown(e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Returns seven longs, one per grid row. Half-hour mode uses one bit per column; hour mode
        /// uses two bits per column. Example (hour mode): hour 0 red and hour 1 green give 3 + 8 =
        /// 11. If no day has a positive value, the finally block replaces the result with all zeros
        /// (and sets the out flag) or with the full-selection default.
        /// </summary>
        public long[] GetClickedArea(bool bIsAllowToUseNullArea,out bool bIsReturnNullArea)
        {
            bIsReturnNullArea = false;

            // Fixed at seven entries. Rows come from TranslateRowColumnDataToUI, so each returned
            // index must be 0–6.
            long[] szRecordScheduleTime = new long[7];

            try
            {
                if (_listDateOneGridStyle == null) return szRecordScheduleTime;

                // Reads cell state on the UI thread and waits for the result, so callers on other
                // threads see the finished array.
                Dispatcher.Invoke(new
                    Action(
                        () =>
                        {
                            int nNorvenixUIIndex = 0;
                            int nUIFoundCount = 0;
                            int nRowForUI = 0;
                            DateOneGridSelectedType nOneBlockSelectedType = DateOneGridSelectedType.UnSelected;
                            
                            for (int row = 0; row < _nRowCount; row++)
                            {
                                try
                                {
                                    long nOneBlock = 0;
                                    int nIsSelected = 0;

                                    for (int nColumn = 0; nColumn < _nColumnCount; nColumn++)
                                    {
                                        try
                                        {
                                            VMSDeviceUIHelper.TranslateRowColumnDataToUI(_nRowColumnBlockSelectMode, row, nColumn, ref nRowForUI, _nRowCount, _nColumnCount, out nNorvenixUIIndex);

                                            // Skips indices past the list's end. An index equal to
                                            // Count makes ElementAt throw, which the per-column
                                            // catch handles.
                                            if (nNorvenixUIIndex > _listDateOneGridStyle.Count) continue;

                                            nUIFoundCount++;

                                            // A cell counts as selected when its _bIsNotClicked is
                                            // false. The colour is read only for hour mode.
                                            nIsSelected = _listDateOneGridStyle.ElementAt(nNorvenixUIIndex)._bIsNotClicked ? 0 : 1;
                                            nOneBlockSelectedType = _listDateOneGridStyle.ElementAt(nNorvenixUIIndex)._nSelectedType;

                                            switch (_nWeekDateUIMode)
                                            {
                                                case WeekDateUIMode.HalfAnHour:
                                                    // Casts to long before shifting. Shifting an int by
                                                    // 32–47 would wrap the shift count and set the wrong
                                                    // bit. Example: columns 0 and 1 selected give 1 + 2
                                                    // = 3.
                                                    nOneBlock = (long)nIsSelected << nColumn;//左移
                                                    break;
                                                case WeekDateUIMode.AnHour:
                                                    if (nIsSelected == 0)
                                                    {
                                                        nOneBlock = 0;
                                                    }
                                                    else
                                                    {
                                                        // Hour c uses bits 2c and 2c+1. Blue sets only the
                                                        // low bit, green only the high bit, and any other
                                                        // selected colour sets both. For column 3 that is
                                                        // 64, 128 or 192.
                                                        if (nOneBlockSelectedType == DateOneGridSelectedType.SelectedAsBlue)
                                                        {
                                                            nOneBlock = (1L << nColumn * 2) + (0L << nColumn * 2 + 1);
                                                        }
                                                        else if (nOneBlockSelectedType == DateOneGridSelectedType.SelectedAsGreen)
                                                        {
                                                            nOneBlock = (0L << nColumn * 2) + (1L << nColumn * 2 + 1);
                                                        }
                                                        else
                                                        {
                                                            nOneBlock = (1L << nColumn * 2) + (1L << nColumn * 2 + 1);
                                                        }
                                                    }
                                                    break;
                                            }
                                            // Each column writes its own bit positions, so adding
                                            // works like a bitwise OR, provided no data cell maps
                                            // twice onto the same row and column.
                                            szRecordScheduleTime[nRowForUI] += nOneBlock;
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                                }
                            }
                        }
                        )
                    );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // Runs in finally, so a partial or failed read still returns either the
                    // default or an all-zero array.
                    ResetToDefaultIfIsNull(ref szRecordScheduleTime, bIsAllowToUseNullArea, out bIsReturnNullArea);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

            return szRecordScheduleTime;
        }

        /// <summary>
        /// Returns null only if the call below throws past its own handlers; the out flag is
        /// discarded.
        /// </summary>
        public long[] GetClickedArea(bool bIsAllowToUseNullArea = false)
        {
            

            try
            {
                return GetClickedArea(bIsAllowToUseNullArea, out bool _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // Reached only after an exception, so callers must allow for a null result.
            return null;
        }
        /// <summary>
        /// Replaces a null array with seven zeros. An array counts as empty when no entry is
        /// greater than zero, so zero and negative entries both count as empty.
        /// </summary>
        public static void ResetToDefaultIfIsNull(ref long[] szRecordScheduleTime, bool bIsAllowToUseNullArea,out bool bIsReturnNullArea)
        {
            bIsReturnNullArea = false;

            try
            {
                if (szRecordScheduleTime == null)
                {
                    szRecordScheduleTime = new long[7];
                }

                bool bIsInit = true;

                // Stops at the first positive entry. A single set bit anywhere keeps the caller's
                // data unchanged.
                foreach (long nTimeData in szRecordScheduleTime)
                {
                    if (nTimeData > 0)
                    {
                        bIsInit = false;
                        break;
                    }
                }

                // Empty data becomes all zeros (with the out flag set) when null areas are
                // allowed, and otherwise the full default for every entry.
                if (bIsInit)
                {
                    //全天录像模式，默认是全部选中
                    for (int i = 0; i < szRecordScheduleTime.Length; i++)
                    {
                        if (bIsAllowToUseNullArea)
                        {
                            bIsReturnNullArea = true;
                            szRecordScheduleTime[i] = 0;
                        }
                        else
                        {
                            // This value is 2^48 − 1, the low 48 bits set. That means every
                            // half-hour selected, or in hour mode every hour pair set to 11, which
                            // SetClickedArea reads back as red.
                            szRecordScheduleTime[i] = 281474976710655;//获取初始时模式
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the colour each cell will take on its next selection. Cells that are already
        /// coloured are not repainted.
        /// </summary>
        public void SwitchDateOneGridSelectedType(DateOneGridSelectedType nDateOneGridSelectedType)
        {
            try
            {
                foreach (DateOneGridStyle objOneGridStyle in _listDateOneGridStyle)
                {
                    if (objOneGridStyle == null) continue;

                    objOneGridStyle.SetActivatedNextSelectType(nDateOneGridSelectedType);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// A null list is ignored. Otherwise the list is copied to an array and handled like
        /// SetClickedArea.
        /// </summary>
        public void SetClickedAreaEx(RowColumnBlockDataType nRowColumnBlockDataType,List<long> listRecordScheduleTime,bool bIsAllowToUseNullArea = false)
        {
            try
            {
                if (listRecordScheduleTime == null)
                {
                    return;
                }

                long[] szRecordScheduleTime = listRecordScheduleTime.ToArray();

                SetClickedArea(nRowColumnBlockDataType, szRecordScheduleTime, bIsAllowToUseNullArea);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Paints cells from data using the layout passed in, not the stored field. An all-zero
        /// array becomes the full default unless null areas are allowed. An array shorter than the
        /// row indices throws inside the per-column catch, which logs it, and that cell is skipped.
        /// </summary>
        public void SetClickedArea(RowColumnBlockDataType nRowColumnBlockDataType, long[] szRecordScheduleTime,bool bIsAllowToUseNullArea = false)
        {
            try
            {
                if (_listDateOneGridStyle == null || szRecordScheduleTime == null) return;

                // The out flag is discarded. Only the possibly replaced array matters here.
                ResetToDefaultIfIsNull(ref szRecordScheduleTime, bIsAllowToUseNullArea,out _);

                // Runs on the UI thread at ApplicationIdle priority, and Invoke waits for it to
                // finish.
                Dispatcher.Invoke(new
                    Action(
                        () =>
                        {
                            int nNorvenixUIIndex = 0;
                            int nUIFoundCount = 0;
                            long nValueBlockForRow = 0;
                            long nClicked = 0;
                            int nRowForUI = 0;
                            var nDateOneGridClickType = DateOneGridClickType.FromDataSourceLoad;

                            for (int nRow = 0; nRow < _nRowCount; nRow++)
                            {
                                try
                                {
                                    for (int nColumn = 0; nColumn < _nColumnCount; nColumn++)
                                    {
                                        try
                                        {
                                            // The same mapping as GetClickedArea, so a value read
                                            // out and set back lands on the same cells when the
                                            // layout and mode match.
                                            VMSDeviceUIHelper.TranslateRowColumnDataToUI(nRowColumnBlockDataType,nRow, nColumn, ref nRowForUI, _nRowCount, _nColumnCount, out nNorvenixUIIndex);

                                            if (nNorvenixUIIndex > _listDateOneGridStyle.Count) continue;
                                            nUIFoundCount++;

                                            DateOneGridSelectedType nDateOneGridSelectedType = DateOneGridSelectedType.UnSelected;


                                            switch (_nWeekDateUIMode)
                                            {
                                                case WeekDateUIMode.HalfAnHour:
                                                    // One bit per column. Example: 3 marks columns 0 and
                                                    // 1.
                                                    nClicked = (szRecordScheduleTime[nRowForUI] >> nColumn) & 1;
                                                    // The bit is cast straight to the enum value 1 or 0.
                                                    nDateOneGridSelectedType = (DateOneGridSelectedType)(nClicked == 1 ? 1 : 0);
                                                    break;
                                                case WeekDateUIMode.AnHour:

                                                    // Reads the low bit 2c and the high bit 2c+1 of hour
                                                    // c. Example: 11 decodes to hour 0 as 11 and hour 1
                                                    // as 10 (high bit only).
                                                    nClicked = (szRecordScheduleTime[nRowForUI] >> (nColumn * 2)) & 1;
                                                    long nIsNotClicked = (szRecordScheduleTime[nRowForUI] >> (nColumn * 2 + 1)) & 1;

                                                    // 00 means unselected and high-only means green.
                                                    // Low-only means red, or blue for a new schedule
                                                    // record. Both bits mean red. A blue cell saved by
                                                    // GetClickedArea is therefore read back as red
                                                    // unless _bIsSetFromNewScheduleRecord is true.
                                                    if (nClicked == 0 && nIsNotClicked == 0)
                                                    {
                                                        nDateOneGridSelectedType = DateOneGridSelectedType.UnSelected;
                                                    }
                                                    else  if (nClicked == 0 && nIsNotClicked == 1)
                                                    {
                                                        nDateOneGridSelectedType = DateOneGridSelectedType.SelectedAsGreen;
                                                    }
                                                    else if (nClicked == 1 && nIsNotClicked == 0)
                                                    {
                                                        if (!_bIsSetFromNewScheduleRecord)
                                                        {
                                                            nDateOneGridSelectedType = DateOneGridSelectedType.SelectedAsRed;
                                                        }
                                                        else
                                                        {
                                                            nDateOneGridSelectedType = DateOneGridSelectedType.SelectedAsBlue;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        nDateOneGridSelectedType = DateOneGridSelectedType.SelectedAsRed;
                                                    }
                                                    break;
                                            }

                                            // Marked as a data-source load so the cell knows the
                                            // change did not come from the mouse.
                                            _listDateOneGridStyle.ElementAt(nNorvenixUIIndex).ClickThisGrid(nDateOneGridClickType, nDateOneGridSelectedType, false);

                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                                }
                            }

                        }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Static, so it reports a press on any instance since the last button-up on any instance.
        /// </summary>
        public static bool IsClicked()
        {
            return _bIsClicked;
        }

        /// <summary>
        /// Forwards moves to the overlay so it can track the drag rectangle.
        /// </summary>
        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_objMultiSelectZoneStyle == null) return;

                _objMultiSelectZoneStyle.SetLeftMouseMove(e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        void SelectDay(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Selects or clears one hour across all seven days. An unmatched button name leaves the
        /// index at 0.
        /// </summary>
        void HandleHourClick(string sButtonName,bool bIsCancelSelClick)
        {
            try
            {
                OneBlockPosition objClickDownPos = new OneBlockPosition();
                OneBlockPosition objClickUpPos = new OneBlockPosition();
                objClickDownPos._nRow = 0;
                // Row 0 to _nRowCount spans every day.
                objClickUpPos._nRow = _nRowCount;

                int nHourIndex = 0;

                if (sButtonName.Equals(Hour0Click.Name))
                {
                    nHourIndex = 0;
                }
                else if (sButtonName.Equals(Hour1Click.Name))
                {
                    nHourIndex = 1;
                }
                else if (sButtonName.Equals(Hour2Click.Name))
                {
                    nHourIndex = 2;
                }
                else if (sButtonName.Equals(Hour3Click.Name))
                {
                    nHourIndex = 3;
                }
                else if (sButtonName.Equals(Hour4Click.Name))
                {
                    nHourIndex = 4;
                }
                else if (sButtonName.Equals(Hour5Click.Name))
                {
                    nHourIndex = 5;
                }
                else if (sButtonName.Equals(Hour6Click.Name))
                {
                    nHourIndex = 6;
                }
                else if (sButtonName.Equals(Hour7Click.Name))
                {
                    nHourIndex = 7;
                }
                else if (sButtonName.Equals(Hour8Click.Name))
                {
                    nHourIndex = 8;
                }
                else if (sButtonName.Equals(Hour9Click.Name))
                {
                    nHourIndex = 9;
                }
                else if (sButtonName.Equals(Hour10Click.Name))
                {
                    nHourIndex = 10;
                }
                else if (sButtonName.Equals(Hour11Click.Name))
                {
                    nHourIndex = 11;
                }
                else if (sButtonName.Equals(Hour12Click.Name))
                {
                    nHourIndex = 12;
                }
                else if (sButtonName.Equals(Hour13Click.Name))
                {
                    nHourIndex = 13;
                }
                else if (sButtonName.Equals(Hour14Click.Name))
                {
                    nHourIndex = 14;
                }
                else if (sButtonName.Equals(Hour15Click.Name))
                {
                    nHourIndex = 15;
                }
                else if (sButtonName.Equals(Hour16Click.Name))
                {
                    nHourIndex = 16;
                }
                else if (sButtonName.Equals(Hour17Click.Name))
                {
                    nHourIndex = 17;
                }
                else if (sButtonName.Equals(Hour18Click.Name))
                {
                    nHourIndex = 18;
                }
                else if (sButtonName.Equals(Hour19Click.Name))
                {
                    nHourIndex = 19;
                }
                else if (sButtonName.Equals(Hour20Click.Name))
                {
                    nHourIndex = 20;
                }
                else if (sButtonName.Equals(Hour21Click.Name))
                {
                    nHourIndex = 21;
                }
                else if (sButtonName.Equals(Hour22Click.Name))
                {
                    nHourIndex = 22;
                }
                else if (sButtonName.Equals(Hour23Click.Name))
                {
                    nHourIndex = 23;
                }

                // Half-hour mode covers both columns of the hour (for example hour 5 gives columns
                // 10–11). Hour mode covers just column 5.
                switch(_nWeekDateUIMode)
                {
                    case WeekDateUIMode.HalfAnHour:
                        objClickDownPos._nColumn = nHourIndex * 2;
                        objClickUpPos._nColumn = nHourIndex * 2 + 1;
                        break;
                    case WeekDateUIMode.AnHour:
                        objClickDownPos._nColumn = nHourIndex;
                        objClickUpPos._nColumn = nHourIndex;
                        break;
                }

                if (_listDateOneGridStyle == null) return;

                _objBlockSelectParams._nRowCount = _nRowCount;
                _objBlockSelectParams._nColumnCount = _nColumnCount;
                // Restores the mode's gap-analysis setting, because day clicks and clearing may
                // have set it to false.
                _objBlockSelectParams._bIsNeedAnalysisUnSelected = _objBlockSelectParams._bIsNeedAnalysisUnSelectedBakup;
                _objBlockSelectParams._objClickDownPos = objClickDownPos;
                _objBlockSelectParams._objClickUpPos = objClickUpPos;

                // bIsCancelSelClick selects whether the range is cleared or selected. The out
                // value is ignored.
                BlockSelectionModule.HandleMouseUp(_nRowColumnBlockSelectMode,bIsCancelSelClick, ref _objBlockSelectParams, ref _listDateOneGridStyle, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Selects or clears one whole day, or with SelectAll the whole week. An unmatched name
        /// leaves both positions at row 0 and column 0.
        /// </summary>
        void HandleDayClick(string sButtonName, bool bIsCancelSelClick)
        {
            try
            {
                OneBlockPosition objClickDownPos = new OneBlockPosition();
                OneBlockPosition objClickUpPos = new OneBlockPosition();

                if (sButtonName.Equals(SundayClick.Name))
                {
                    objClickDownPos._nRow = objClickUpPos._nRow = 0;
                    objClickUpPos._nColumn = _nColumnCount;
                }
                else if (sButtonName.Equals(MondayClick.Name))
                {
                    objClickDownPos._nRow = objClickUpPos._nRow = 1;
                    objClickUpPos._nColumn = _nColumnCount;
                }
                else if (sButtonName.Equals(TuesdayClick.Name))
                {
                    objClickDownPos._nRow = objClickUpPos._nRow = 2;
                    objClickUpPos._nColumn = _nColumnCount;
                }
                else if (sButtonName.Equals(WednesdayClick.Name))
                {
                    objClickDownPos._nRow = objClickUpPos._nRow = 3;
                    objClickUpPos._nColumn = _nColumnCount;
                }
                else if (sButtonName.Equals(ThursdayClick.Name))
                {
                    objClickDownPos._nRow = objClickUpPos._nRow = 4;
                    objClickUpPos._nColumn = _nColumnCount;
                }
                else if (sButtonName.Equals(FridayClick.Name))
                {
                    objClickDownPos._nRow = objClickUpPos._nRow = 5;
                    objClickUpPos._nColumn = _nColumnCount;
                }
                else if (sButtonName.Equals(SaturdayClick.Name))
                {
                    objClickDownPos._nRow = objClickUpPos._nRow = 6;
                    objClickUpPos._nColumn = _nColumnCount;
                }
                else if (sButtonName.Equals(SelectAll.Name))
                {
                    // SelectAll spans rows 0 to _nRowCount and columns 0 to _nColumnCount.
                    objClickDownPos._nRow = 0;
                    objClickUpPos._nRow = _nRowCount;
                    objClickUpPos._nColumn = _nColumnCount;
                }

                // Every day or week range starts at column 0.
                objClickDownPos._nColumn = 0;
                if (_listDateOneGridStyle == null) return;
                _objBlockSelectParams._nRowCount = _nRowCount;
                _objBlockSelectParams._nColumnCount = _nColumnCount;
                // Gap analysis is turned off for a whole-day or whole-week action. Later hour
                // clicks and drags restore it from the backup.
                _objBlockSelectParams._bIsNeedAnalysisUnSelected = false;
                _objBlockSelectParams._objClickDownPos = objClickDownPos;
                _objBlockSelectParams._objClickUpPos = objClickUpPos;
                BlockSelectionModule.HandleMouseUp(_nRowColumnBlockSelectMode,bIsCancelSelClick, ref _objBlockSelectParams, ref _listDateOneGridStyle, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Clears the whole grid through the same block handler, using a cancel flag of true over
        /// all rows and columns.
        /// </summary>
        public void ClearAllSelected()
        {

            try
            {
                if (_listDateOneGridStyle == null)
                {
                    return;
                }

                // Passed as the cancel argument, so true here clears the range.
                bool bIsSelect = true;



                OneBlockPosition objStartPos = new OneBlockPosition();
                OneBlockPosition objEndPos = new OneBlockPosition();

                objStartPos._nRow = 0;
                objStartPos._nColumn = 0;


                objEndPos._nRow = _nRowCount;
                objEndPos._nColumn = _nColumnCount;

                _objBlockSelectParams._nRowCount = _nRowCount;
                _objBlockSelectParams._nColumnCount = _nColumnCount;
                _objBlockSelectParams._bIsNeedAnalysisUnSelected = false;
                _objBlockSelectParams._objClickDownPos = objStartPos;
                _objBlockSelectParams._objClickUpPos = objEndPos;

                BlockSelectionModule.HandleMouseUp(_nRowColumnBlockSelectMode,bIsSelect, ref _objBlockSelectParams, ref _listDateOneGridStyle, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// Finishes a left-button drag as a selection over the range recorded by the shared module.
        /// </summary>
        private void HandleLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_listDateOneGridStyle == null)
                {
                    return;
                }

                if (_objMultiSelectZoneStyle == null) return;
                _objMultiSelectZoneStyle.SetLeftMouseUp(e);

                _bIsClicked = false;
                // If the module is null, the positions from the previous drag are used again.
                if (BlockSelectionModule._objWeekDateSelectModule != null)
                {
                    _objClickDownPos = BlockSelectionModule._objWeekDateSelectModule._ClickDownPosition;
                    _objClickUpPos = BlockSelectionModule._objWeekDateSelectModule._ClickUpPosition;
                }

                _objBlockSelectParams._objClickDownPos = _objClickDownPos;
                _objBlockSelectParams._objClickUpPos = _objClickUpPos;
                _objBlockSelectParams._nRowCount = _nRowCount;
                _objBlockSelectParams._nColumnCount = _nColumnCount;
                // Drags use the mode's gap-analysis setting from the backup.
                _objBlockSelectParams._bIsNeedAnalysisUnSelected = _objBlockSelectParams._bIsNeedAnalysisUnSelectedBakup;
                // false means select the dragged range.
                BlockSelectionModule.HandleMouseUp(_nRowColumnBlockSelectMode, false, ref _objBlockSelectParams, ref _listDateOneGridStyle, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Same as the left-button handler, but passes true so the dragged range is cleared. It
        /// also calls the overlay's SetLeftMouseUp.
        /// </summary>
        private void HandleRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_listDateOneGridStyle == null)
                {
                    return;
                }

                if (_objMultiSelectZoneStyle == null) return;
                _objMultiSelectZoneStyle.SetLeftMouseUp(e);

                _bIsClicked = false;

                if (BlockSelectionModule._objWeekDateSelectModule != null)
                {
                    _objClickDownPos = BlockSelectionModule._objWeekDateSelectModule._ClickDownPosition;
                    _objClickUpPos = BlockSelectionModule._objWeekDateSelectModule._ClickUpPosition;
                }
                _objBlockSelectParams._objClickDownPos = _objClickDownPos;
                _objBlockSelectParams._objClickUpPos = _objClickUpPos;

                _objBlockSelectParams._nRowCount = _nRowCount;
                _objBlockSelectParams._nColumnCount = _nColumnCount;
                _objBlockSelectParams._bIsNeedAnalysisUnSelected = _objBlockSelectParams._bIsNeedAnalysisUnSelectedBakup;
                BlockSelectionModule.HandleMouseUp(_nRowColumnBlockSelectMode,true, ref _objBlockSelectParams, ref _listDateOneGridStyle, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The sender must be a Button; its Name chooses the day.
        /// </summary>
        void DayClick(object sender, RoutedEventArgs e)
        {
          
            try
            {
                string sButtonName = (sender as Button).Name;
                HandleDayClick(sButtonName,false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Mouse-button version of the day buttons that clears the day or week instead of selecting
        /// it.
        /// </summary>
        void CancelDaySelect(object sender, MouseButtonEventArgs e)
        {
            try
            {

                string sButtonName = (sender as Button).Name;

                HandleDayClick(sButtonName, true);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        void HourClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string sButtonName = (sender as Button).Name;
                HandleHourClick(sButtonName,false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        void CancelHourSelect(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string sButtonName = (sender as Button).Name;
                HandleHourClick(sButtonName, true);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Writes the schedule type into the shared module. If the module is null this does
        /// nothing.
        /// </summary>
        void SwitchScheduleSelectionMode(ScheduleSelectType nScheduleSelectType)
        {
            try
            {
                if (BlockSelectionModule._objWeekDateSelectModule == null) return;

                BlockSelectionModule._objWeekDateSelectModule._ScheduleSelectType = nScheduleSelectType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the shared module to Schedule and makes later selections paint blue.
        /// </summary>
        void HandleClickScheduleMode(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SwitchScheduleSelectionMode(ScheduleSelectType.Schedule);
                SwitchDateOneGridSelectedType(DateOneGridSelectedType.SelectedAsBlue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets only the cells' next colour to blue and leaves the shared schedule type unchanged.
        /// </summary>
        void HandleClickScheduleMode(object sender, RoutedEventArgs e)
        {
            try
            {
                SwitchDateOneGridSelectedType(DateOneGridSelectedType.SelectedAsBlue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the shared module to Event and makes later selections paint green.
        /// </summary>
        void HandleClickEventMode(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SwitchScheduleSelectionMode(ScheduleSelectType.Event);
                SwitchDateOneGridSelectedType(DateOneGridSelectedType.SelectedAsGreen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        void HandleClickEventMode(object sender, RoutedEventArgs e)
        {
            try
            {
                SwitchDateOneGridSelectedType(DateOneGridSelectedType.SelectedAsGreen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets the shared module to None, and later selections mark cells unselected.
        /// </summary>
        void HandleClickNoneMode(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SwitchScheduleSelectionMode(ScheduleSelectType.None);
                SwitchDateOneGridSelectedType(DateOneGridSelectedType.UnSelected);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Sets only the cells' next type to unselected and leaves the shared schedule type
        /// unchanged.
        /// </summary>
        void HandleClickMoneMode(object sender, RoutedEventArgs e)
        {

            try
            {
                SwitchDateOneGridSelectedType(DateOneGridSelectedType.UnSelected);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Dims the grid to half opacity while the pointer is over it. HandleMouseLeave sets it
        /// back to full opacity.
        /// </summary>
        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                HourSelectBlock.Opacity = 0.5;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                HourSelectBlock.Opacity = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion


    }

}

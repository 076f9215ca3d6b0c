/*
 * Applies a rectangular mouse selection to a list of grid cells, for grids laid out in rows and
 * columns. HandleMouseUp works on a BlockSelectParams: it orders the press and release cells into
 * a rectangle, turns each row and column into a list index through VMSDeviceUIHelper, and calls
 * ClickThisGrid on each affected cell. In one mode it also limits how many separate runs of cells
 * in one row may end up with a true click value, and posts a notification when that limit is hit.
 * The module also exposes press and release positions as bindable properties backed by static
 * fields, so all instances share them.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using EvraVia.Model.VMSHelper;
using EvraVia.Views.DeviceSetup.DIYUserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EvraVia.ViewsModule.DeviceSetup
{
    /// <summary>
    /// A cell position in the grid, counted from zero at the top-left cell.
    /// </summary>
    public class OneBlockPosition
    {
        /// <summary>
        /// base zero index, start from left top
        /// </summary>
        public int _nRow;

        /// <summary>
        /// base zero index, start from left top
        /// </summary>
        public int _nColumn;
    }

    /// <summary>
    /// Input for HandleMouseUp: grid size, the press and release cells, and the selection mode with
    /// its per-row limit.
    /// </summary>
    public class BlockSelectParams
    {
        /// <summary>
        /// Is need analysis unselected when clicked?
        /// </summary>
        public bool _bIsNeedAnalysisUnSelected;

        /// <summary>
        /// Is need analysis unselected when clicked?
        /// </summary>
        public bool _bIsNeedAnalysisUnSelectedBakup;

        /// <summary>
        /// If either count is zero or negative, HandleMouseUp returns without touching any cell.
        /// </summary>
        public int _nRowCount;
        public int _nColumnCount;
        /// <summary>
        /// Max unselected grid interval for each row
        /// </summary>
        public int _nMaxUnSelectIntervalForRow;

        /// <summary>
        /// left top started
        /// </summary>
        public OneBlockPosition _objClickDownPos;

        /// <summary>
        /// left top started
        /// </summary>
        public OneBlockPosition _objClickUpPos;
    }

    /// <summary>
    /// Bindable module for block selection; the selection logic itself is the static HandleMouseUp,
    /// which reads only its arguments.
    /// </summary>
    class BlockSelectionModule : IVYBaseMvvmModule
    {
        /// <summary>
        /// Static, so every instance's _ClickDownPosition and _ClickUpPosition read and write the
        /// same two objects.
        /// </summary>
        private static OneBlockPosition _objClickDownPos = new OneBlockPosition();
        private static OneBlockPosition _objClickUpPos = new OneBlockPosition();
        /// <summary>
        /// Shared instance held in a static field.
        /// </summary>
        public static BlockSelectionModule _objWeekDateSelectModule = new BlockSelectionModule();

        private ScheduleSelectType _nScheduleSelectType;
        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged; exceptions go to ExceptionHelper.
        /// </summary>
        public ScheduleSelectType _ScheduleSelectType
        {
            get { return _nScheduleSelectType; }
            set
            {
                try
                {
                    _nScheduleSelectType = value;
                    OnPropertyChanged("_ScheduleSelectType");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// left top started
        /// </summary> 
        public OneBlockPosition _ClickDownPosition
        {
            get { return _objClickDownPos; }
            set
            {
                try
                {
                    _objClickDownPos = value;
                    OnPropertyChanged("_ClickDownPosition");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// left top started
        /// </summary> 
        public OneBlockPosition _ClickUpPosition
        {
            get { return _objClickUpPos; }
            set
            {
                try
                {
                    _objClickUpPos = value;
                    OnPropertyChanged("_ClickUpPosition");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// In the default mode only cells inside the rectangle are visited, and each gets
        /// bIsCancelClick as its click value. When _bIsNeedAnalysisUnSelected is set, every cell of
        /// every row is visited. Cells outside the rectangle get their current _bIsNotClicked,
        /// cells inside get bIsCancelClick, and the per-row run limit is applied.
        /// bIsReachedMaxUnSelectInterval reports whether that limit blocked a cell inside the
        /// rectangle. An empty or null list, or a zero-sized grid, returns at once.
        /// </summary>
        public static void HandleMouseUp(RowColumnBlockDataType nRowColumnBlockDataType, bool bIsCancelClick, ref BlockSelectParams objBlockSelectParams, ref List<DateOneGridStyle> listDateOneGridStyle, out bool bIsReachedMaxUnSelectInterval)
        {
            bIsReachedMaxUnSelectInterval = false;
            try
            {
                if (listDateOneGridStyle == null || listDateOneGridStyle.Count <= 0)
                {
                    return;
                }

                if (objBlockSelectParams._nRowCount <= 0 || objBlockSelectParams._nColumnCount <= 0)
                {
                    return;
                }

                int nGridIndex = 0;
                int nGridCountCurrentOperated = 0;

                // Press and release may be dragged in any direction, so each axis takes the
                // smaller index as start and the larger as end; e.g. press (3,5) and release (1,2)
                // give rows 1..3 and columns 2..5.
                int nStartRow =
                    objBlockSelectParams._objClickDownPos._nRow > objBlockSelectParams._objClickUpPos._nRow
                    ? objBlockSelectParams._objClickUpPos._nRow : objBlockSelectParams._objClickDownPos._nRow;

                int nStartColumn =
                    objBlockSelectParams._objClickDownPos._nColumn > objBlockSelectParams._objClickUpPos._nColumn
                    ? objBlockSelectParams._objClickUpPos._nColumn : objBlockSelectParams._objClickDownPos._nColumn;

                int nEndRow =
                    objBlockSelectParams._objClickDownPos._nRow > objBlockSelectParams._objClickUpPos._nRow
                    ? objBlockSelectParams._objClickDownPos._nRow : objBlockSelectParams._objClickUpPos._nRow;

                int nEndColumn =
                    objBlockSelectParams._objClickDownPos._nColumn > objBlockSelectParams._objClickUpPos._nColumn
                    ? objBlockSelectParams._objClickDownPos._nColumn : objBlockSelectParams._objClickUpPos._nColumn;

                bool bIsNeedAnalysisUnSelected = objBlockSelectParams._bIsNeedAnalysisUnSelected;
                bool bIsOutOfRowsRange = true;
                bool bIsOutOfColumnsRange = true;

                bool bHasMoreSelectedSerial = false; //prev gridbox has more selected serial
                bool bHasMoreSelectedInt = false;

                bool bInCurrentSerialSelect = bIsCancelClick;
                int nCurrentUnSelectedSerialCount = 0;
                int secondBase = 0;

                // Exceptions for one cell are caught inside the column loop, so a failing cell
                // does not stop the rest of the grid.
                for (int nRowIndex = 0; nRowIndex < objBlockSelectParams._nRowCount; nRowIndex++)
                {
                    // Default mode: rows before the rectangle are skipped, and the loop stops
                    // after its last row.
                    if (!bIsNeedAnalysisUnSelected)
                    {
                        if (nRowIndex < nStartRow) continue;
                        if (nRowIndex > nEndRow) break;
                    }
                    else
                    {
                        bIsOutOfRowsRange = !(nRowIndex >= nStartRow && nRowIndex <= nEndRow);
                    }

                    // Runs are counted per row, so the counter restarts at each row.
                    nCurrentUnSelectedSerialCount = 0;
                    for (int nColumnIndex = 0; nColumnIndex < objBlockSelectParams._nColumnCount; nColumnIndex++)
                    {
                        try
                        {
                            // The row and column are mapped to an index into listDateOneGridStyle;
                            // secondBase is passed by ref and may carry state between calls.
                            VMSDeviceUIHelper.TranslateRowColumnUIToDate(nRowColumnBlockDataType, nRowIndex, nColumnIndex, ref secondBase, objBlockSelectParams._nRowCount, objBlockSelectParams._nColumnCount, out nGridIndex);

                            // Indexes greater than the list's count are skipped for this cell.
                            if (nGridIndex > listDateOneGridStyle.Count)
                            {
                                continue;
                            }

                            nGridCountCurrentOperated++;

                            // The first column has no previous cell, so no run carries over from
                            // the row before.
                            if (nColumnIndex == 0)
                            {
                                bHasMoreSelectedSerial = false;
                            }

                            if (!bIsNeedAnalysisUnSelected)
                            {
                                if (nColumnIndex < nStartColumn) continue;
                                if (nColumnIndex > nEndColumn) break;
                                // In this mode every visited cell gets the same value, so no run
                                // tracking is done.
                                bInCurrentSerialSelect = bIsCancelClick;
                            }
                            else
                            {
                                bIsOutOfColumnsRange = !(nColumnIndex >= nStartColumn && nColumnIndex <= nEndColumn);

                                // Outside the rectangle a cell keeps its current state; inside, it
                                // takes the value requested by the click.
                                bInCurrentSerialSelect =
                                    bIsOutOfColumnsRange || bIsOutOfRowsRange
                                    ? listDateOneGridStyle.ElementAt(nGridIndex)._bIsNotClicked
                                    : bIsCancelClick;

                                // True for the last column, or when the next cell's current
                                // _bIsNotClicked is true. The last-column test comes first, so
                                // index + 1 is never read past the row's end.
                                bHasMoreSelectedInt =
                                    nColumnIndex >= objBlockSelectParams._nColumnCount - 1
                                    || listDateOneGridStyle.ElementAt(nGridIndex + 1)._bIsNotClicked;

                                // A true value after a false (or row-start) cell opens a new run.
                                // The runs opened so far are counted against
                                // _nMaxUnSelectIntervalForRow.
                                if (bInCurrentSerialSelect && !bHasMoreSelectedSerial)
                                {
                                    if (nCurrentUnSelectedSerialCount >= objBlockSelectParams._nMaxUnSelectIntervalForRow)
                                    {

                                        // Only cells inside the rectangle are forced to false at
                                        // the limit. Cells outside keep their current state even
                                        // if that exceeds the limit.
                                        if (!(bIsOutOfColumnsRange || bIsOutOfRowsRange))
                                        {
                                            //not out of selection range - reached max unselected intervals 
                                            bIsReachedMaxUnSelectInterval = true;
                                            bInCurrentSerialSelect = false;
                                        }
                                    }
                                    else
                                    {
                                        nCurrentUnSelectedSerialCount++;
                                    }
                                }
                                else if (nCurrentUnSelectedSerialCount >= objBlockSelectParams._nMaxUnSelectIntervalForRow)
                                {
                                    // At the limit, a false cell between a true previous cell and
                                    // a next cell whose _bIsNotClicked is true becomes true, so
                                    // the runs join instead of adding one. Example with max 2 and
                                    // planned values T F T F T: columns 0 and 2 open runs 1 and 2.
                                    // At column 3 the count is 2, the previous cell is true and
                                    // column 4 is not clicked, so column 3 becomes true and the
                                    // row stays at two runs.
                                    if (!bInCurrentSerialSelect)
                                    {
                                        if (bHasMoreSelectedSerial)
                                        {
                                            if (bHasMoreSelectedInt)
                                            {
                                                bInCurrentSerialSelect = true;
                                            }
                                        }
                                    }
                                }
                                // Stored as the previous cell's value for the next column.
                                bHasMoreSelectedSerial = bInCurrentSerialSelect;
                            }
                            DateOneGridClickType nDateOneGridClickType = DateOneGridClickType.FromUI;
                            // Each cell that gets here receives exactly one ClickThisGrid call, as
                            // coming from the UI.
                            listDateOneGridStyle.ElementAt(nGridIndex).ClickThisGrid(nDateOneGridClickType, bInCurrentSerialSelect);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                }

                // The notification is posted once per call, after all rows, and only in analysis
                // mode.
                if (bIsNeedAnalysisUnSelected)
                {
                    if (bIsReachedMaxUnSelectInterval)
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objTimeMaxUnSelectInterval.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

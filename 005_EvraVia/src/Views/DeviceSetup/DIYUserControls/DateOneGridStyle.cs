using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// One cell of the week schedule (WeekDateSelect) or of the image zone grid (ImageZoneSelect):
    /// selected cells take the colour of their selected type, the others the brush given at creation.
    /// A press on a cell and the cells the pointer then enters are the drag corners that
    /// BlockSelectionModule keeps for the grid's button-up.
    /// </summary>
    public class DateOneGridStyle : Border
    {
        #region Properties
        public DateOneGridPurposeType _nPurposeType;
        public int _nRow;
        public int _nColumn;
        /// <summary>
        /// True while the cell is not selected.
        /// </summary>
        public bool _bIsNotClicked = true;
        /// <summary>
        /// Selected type of the cell; UnSelected while _bIsNotClicked.
        /// </summary>
        public DateOneGridSelectedType _nSelectedType = DateOneGridSelectedType.UnSelected;
        /// <summary>
        /// Type a click from the UI selects the cell as.
        /// </summary>
        private DateOneGridSelectedType _nActivatedNextSelectType;
        private Brush _objUnSelectedBrush;
        /// <summary>
        /// True when the cell lies outside the area the device allows (image zone mask).
        /// </summary>
        private bool _bIsInvalidArea = false;
        #endregion

        public DateOneGridStyle(DateOneGridPurposeType nPurposeType, int nRow, int nColumn, DateOneGridSelectedType nActivatedNextSelectType, Brush objUnSelectedBrush)
        {
            try
            {
                _nPurposeType = nPurposeType;
                _nRow = nRow;
                _nColumn = nColumn;
                _nActivatedNextSelectType = nActivatedNextSelectType == DateOneGridSelectedType.UnSelected ? DateOneGridSelectedType.SelectedAsRed : nActivatedNextSelectType;
                _objUnSelectedBrush = objUnSelectedBrush;
                BorderThickness = new Thickness(0.5);
                BorderBrush = VMSViewDefines._grayborderbrush;
                RefreshGridUI();
                MouseDown += HandleCellMouseDown;
                MouseEnter += HandleCellMouseEnter;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region Methods
        /// <summary>
        /// Selects (bIsNotClicked false) or clears the cell; a selection takes the activated type.
        /// </summary>
        public void ClickThisGrid(DateOneGridClickType nClickType, bool bIsNotClicked)
        {
            ClickThisGrid(nClickType, bIsNotClicked ? DateOneGridSelectedType.UnSelected : _nActivatedNextSelectType, bIsNotClicked);
        }

        /// <summary>
        /// As above; bIsInvalidArea marks the cell as outside the area the device allows.
        /// </summary>
        public void ClickThisGrid(DateOneGridClickType nClickType, bool bIsNotClicked, bool bIsInvalidArea)
        {
            _bIsInvalidArea = bIsInvalidArea;
            ClickThisGrid(nClickType, bIsNotClicked);
        }

        /// <summary>
        /// Sets the cell to nSelectedType (cleared when bIsNotClicked or UnSelected).
        /// </summary>
        public void ClickThisGrid(DateOneGridClickType nClickType, DateOneGridSelectedType nSelectedType, bool bIsNotClicked)
        {
            try
            {
                _bIsNotClicked = bIsNotClicked || nSelectedType == DateOneGridSelectedType.UnSelected;
                _nSelectedType = _bIsNotClicked ? DateOneGridSelectedType.UnSelected : nSelectedType;
                RefreshGridUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Type the next click from the UI selects the cell as.
        /// </summary>
        public void SetActivatedNextSelectType(DateOneGridSelectedType nDateOneGridSelectedType)
        {
            if (nDateOneGridSelectedType != DateOneGridSelectedType.UnSelected)
            {
                _nActivatedNextSelectType = nDateOneGridSelectedType;
            }
        }

        /// <summary>
        /// A press starts a drag on this cell: both corners take it.
        /// </summary>
        private void HandleCellMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                BlockSelectionModule._objWeekDateSelectModule._ClickDownPosition = new OneBlockPosition() { _nRow = _nRow, _nColumn = _nColumn };
                BlockSelectionModule._objWeekDateSelectModule._ClickUpPosition = new OneBlockPosition() { _nRow = _nRow, _nColumn = _nColumn };
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// While a button is held, the cell the pointer enters is the drag's other corner.
        /// </summary>
        private void HandleCellMouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
                {
                    BlockSelectionModule._objWeekDateSelectModule._ClickUpPosition = new OneBlockPosition() { _nRow = _nRow, _nColumn = _nColumn };
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void RefreshGridUI()
        {
            try
            {
                switch (_nSelectedType)
                {
                    case DateOneGridSelectedType.SelectedAsRed:
                        Background = VMSViewDefines._redbrush;
                        break;
                    case DateOneGridSelectedType.SelectedAsGreen:
                        Background = VMSViewDefines._greenbrush;
                        break;
                    case DateOneGridSelectedType.SelectedAsBlue:
                        Background = VMSViewDefines._bluebrush;
                        break;
                    default:
                        Background = _bIsInvalidArea ? VMSViewDefines._grayInvalidBrush : _objUnSelectedBrush;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

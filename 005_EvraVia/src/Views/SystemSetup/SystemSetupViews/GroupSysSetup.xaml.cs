/*
 * A WPF user control that lets the user reorder device groups by dragging rows of a DataGrid and
 * then saves that order. HandleRefGroupShowIndex refills one ObservableCollection from the group
 * module and binds it to the grid. As each row loads, HandleLoadingRow dims and disables rows
 * whose CreateTimeTicks is zero and attaches a mouse-down handler and a drop handler. Mouse-down
 * records the source row index and starts a drag, and the drop handler moves that item within the
 * collection. UpdateGroupZIndex writes the resulting order to storage, and _objDragInterval blocks
 * new drags and drops for one second after each drop.
 */
using CynoNia.Model.Wins;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.LiveExpandBar;
using EvraVia.ViewsModule.DeviceUIModule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.SystemSetup.SystemSetupViews
{
    /// <summary>
    /// GroupSysSetup.xaml 的交互逻辑
    /// </summary>
    public partial class GroupSysSetup : UserControl
    {
        /// <summary>
        /// Returns a point relative to the element it is given; IsTheMouseOnTargetRow tests that
        /// point against the element's bounds.
        /// </summary>
        private delegate Point GetDragDropPosition(IInputElement theElement);

        /// <summary>
        /// Row index where the current drag started; -1 when no drag is running.
        /// </summary>
        private int _nPreRowIndex;

        /// <summary>
        /// Groups shown in the z-index list, in display order.
        /// </summary>
        private ObservableCollection<GroupInfosInDb> _dicGroupInfosInDb;

        /// <summary>
        /// Time before which a new drag or drop is ignored.
        /// </summary>
        private DateTime _objDragInterval;

        public GroupSysSetup()
        {
            // A value of -1 means no drag source has been recorded, and HandleDropGroupItem
            // ignores drops until one is.
            _nPreRowIndex = -1;
            _dicGroupInfosInDb = new ObservableCollection<GroupInfosInDb>();
            // Starting at the current time lets the first drag through, because the lockout checks
            // only reject times still in the future.
            _objDragInterval = DateTime.Now;

            try
            {
                InitializeComponent();
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }
        }

        #region Public UI imp

        public void HandleRefGroupShowIndex()
        {
            try
            {
                if (DevGroupUniqueModuleSingleton.Instance == null || DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule == null)
                    return;

                if (DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule.GetDevGroups() is not List<GroupInfosInDb> listGroups || listGroups.Count <= 0)
                    return;

                if (_dicGroupInfosInDb == null)
                    return;

                // The same collection instance is cleared and refilled, so the grid binding and
                // the drop handler's index-based moves keep working on one shared list.
                _dicGroupInfosInDb.Clear();
                foreach (GroupInfosInDb objApplySetInDb in listGroups)
                {
                    // A zero tick value marks the entry that takes the default group name; the
                    // same test disables its row and skips it when saving.
                    if (objApplySetInDb.CreateTimeTicks == 0)
                        objApplySetInDb.Name = CynoNia.Defines.LanguageDefines._sDefaultGroupName;

                    _dicGroupInfosInDb.Add(objApplySetInDb);
                }

                GroupUIShowZIndexList.ItemsSource = _dicGroupInfosInDb;
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }
        }

        #endregion

        #region Private Group Drag UI imp

        /// <summary>
        /// Returns true when the point from pos lies inside the target's descendant bounds, and
        /// returns false if any exception is caught.
        /// </summary>
        private bool IsTheMouseOnTargetRow(Visual theTarget, GetDragDropPosition pos)
        {
            try
            {
                Rect posBounds = VisualTreeHelper.GetDescendantBounds(theTarget);
                Point theMousePos = pos((IInputElement)theTarget);
                return posBounds.Contains(theMousePos);
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }

            return false;
        }

        private DataGridRow GetDataGridRowItem(int index)
        {
            try
            {
                // Containers can be looked up only after generation has finished; until then this
                // returns null.
                if (GroupUIShowZIndexList.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    return null;

                return GroupUIShowZIndexList.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }

            return null;
        }

        /// <summary>
        /// Scans the rows in order and returns the first one under the position, or -1 if none
        /// matches. For example, with five rows and the pointer over the third, it returns 2.
        /// </summary>
        private int GetDataGridItemCurrentRowIndex(GetDragDropPosition pos)
        {
            int nCurrRowIndex = -1;

            try
            {
                for (int i = 0; i < GroupUIShowZIndexList.Items.Count; i++)
                {
                    // A null row makes IsTheMouseOnTargetRow catch an exception and return false,
                    // so the scan moves on to the next row.
                    DataGridRow? itemRow = GetDataGridRowItem(i);
                    if (IsTheMouseOnTargetRow(itemRow, pos))
                    {
                        nCurrRowIndex = i;
                        break;
                    }
                }
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }

            return nCurrRowIndex;
        }
        #endregion

        #region Imp for sorting the device group list

        /// <summary>
        /// Commit the user configured Group UIShow order to storage.
        /// </summary>
        public bool UpdateGroupZIndex()
        {
            bool bUpdSuc = false;

            try
            {
                // Numbers start at 1 and are pre-incremented only for saved groups, so rows with
                // zero ticks take no number. For example, [Ungroup, A, B] gives A index 1 and B
                // index 2.
                int nCurUIShowIndex = 0;
                foreach (GroupInfosInDb objGroupInfosInDb in _dicGroupInfosInDb)
                {
                    // A failing update for one group is reported without stopping the updates for
                    // the rest.
                    try
                    {
                        if (objGroupInfosInDb.CreateTimeTicks == 0)
                            continue;

                        DevGroupUniqueModule.UpdateUIShowIndexByID(++nCurUIShowIndex, objGroupInfosInDb.CreateTimeTicks);
                    }
                    catch (Exception objExce)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objExce, true);
                    }
                }

                // The live view is refreshed once, after all indices are written, and is skipped
                // when no instance exists.
                LiveExpandView._objLiveExpandView?.UpdateDevGroupUIShowIndex();

                // This is true even when some single updates failed inside the inner catch.
                bUpdSuc = true;
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }

            return bUpdSuc;
        }

        #endregion

        #region Private Imp

        //  For drag & drop with set item color and stop an multi-times-drag... sigh.
        private void HandleLoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // Rows that are not bound to a GroupInfosInDb get neither styling nor drag
                // handlers.
                if (e.Row.Item is not GroupInfosInDb groupItem)
                    return;

                // if is "Ungroup", disable mouse left drag event
                if (groupItem.CreateTimeTicks == 0)
                {
                    e.Row.Opacity = 0.5;
                    // A disabled row receives no mouse input, so the zero-ticks group cannot
                    // become a drag source.
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Opacity = 1.0;
                    e.Row.IsEnabled = true;
                }

                e.Row.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(HandleDragGroupItem);
                e.Row.Drop += new DragEventHandler(HandleDropGroupItem);
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }
        }

        private void HandleDropGroupItem(object sender, DragEventArgs e)
        {
            try
            {
                // No valid source row has been recorded for the current drag.
                if (_nPreRowIndex < 0)
                    return;

                // A positive comparison means the lockout time is still in the future.
                if (_objDragInterval.CompareTo(DateTime.Now) > 0)
                    return;

                // The lockout is set before the target checks, so even a refused drop starts a
                // one-second pause.
                _objDragInterval = DateTime.Now.AddMilliseconds(1000);

                int nRowIndex = GroupUIShowZIndexList.ItemContainerGenerator.IndexFromContainer(sender as DataGridRow);
                if (nRowIndex < 0)
                    return;

                // The first and last rows are never accepted as drop targets.
                if (nRowIndex == 0)
                    return;

                if (nRowIndex == _nPreRowIndex)
                    return;

                if (nRowIndex == GroupUIShowZIndexList.Items.Count - 1)
                    return;

                // Remove-then-insert moves the item. For example, in [U, A, B, C, D], dragging A
                // from 1 onto 3 first gives [U, B, C, D] and then [U, B, C, A, D].
                GroupInfosInDb curItem = _dicGroupInfosInDb[_nPreRowIndex];
                _dicGroupInfosInDb.RemoveAt(_nPreRowIndex);
                _dicGroupInfosInDb.Insert(nRowIndex, curItem);
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }
        }

        private void DoDragDrop()
        {
            try
            {
                int nCnt = GroupUIShowZIndexList.Items.Count;
                // Index 0 is never a drag source. The index must also fall inside the current item
                // count.
                if (_nPreRowIndex <= 0 || nCnt <= 0 || nCnt <= _nPreRowIndex)
                    return;

                GroupInfosInDb? objGroupInfosInDb = GroupUIShowZIndexList.Items[_nPreRowIndex] as GroupInfosInDb;
                if (objGroupInfosInDb == null)
                    return;

                DragDropEffects eOp = DragDropEffects.Move;
                // DragDrop.DoDragDrop blocks until the drag ends, so any reordering by
                // HandleDropGroupItem has already happened when it returns. If the result is not
                // None, the moved item is selected at its new position.
                if (DragDrop.DoDragDrop(GroupUIShowZIndexList, objGroupInfosInDb, eOp) != DragDropEffects.None)
                    GroupUIShowZIndexList.SelectedItem = objGroupInfosInDb;
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }
        }

        private void HandleDragGroupItem(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // This uses the same one-second lockout as drops, so a click right after a drop
                // starts no drag.
                if (_objDragInterval.CompareTo(DateTime.Now) > 0)
                    return;

                DataGridRow? objDataGridRow = (DataGridRow)sender;
                // The index is stored before the checks below, so it is updated even when no drag
                // follows.
                _nPreRowIndex = GroupUIShowZIndexList.ItemContainerGenerator.IndexFromContainer(objDataGridRow);

                int nCnt = GroupUIShowZIndexList.Items.Count;
                if (_nPreRowIndex <= 0 || nCnt <= 0 || nCnt <= _nPreRowIndex)
                    return;

                // The source row is selected before the drag begins, giving visual feedback during
                // the move.
                GroupUIShowZIndexList.SelectedIndex = _nPreRowIndex;
                DoDragDrop();
            }
            catch (Exception objExce)
            {
                ExceptionHelper.ExceptionParser(false, ref objExce, true);
            }
        }
        #endregion
    }
}

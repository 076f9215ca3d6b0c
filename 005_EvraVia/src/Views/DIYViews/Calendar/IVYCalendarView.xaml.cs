/*
 * Shows a month as a grid of six weeks by seven days, built from 42 day cells declared in XAML,
 * and fills each cell with its date and display flags. On Loaded it takes the calendar module from
 * the DataContext, builds a map from "row x column" keys to the cells once, hooks the cells'
 * events, and then draws the month that holds the selected date. The previous-month, next-month
 * and today handlers redraw other months. SetDateToMsg supplies the dates that have items, and
 * they are read only on the next redraw. Exceptions are passed to ExceptionHelper.ExceptionParser
 * instead of being thrown on.
 */
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvraVia.Views.DIYViews.Calendar
{
    /// <summary>
    /// IVYCalendarView.xaml 的交互逻辑
    /// </summary>
    public partial class IVYCalendarView : UserControl
    {
        /// <summary>
        /// Set after the first Loaded builds the cell map, so later Loaded events only redraw the
        /// grid.
        /// </summary>
        private bool _bIsLoaded;
        /// <summary>
        /// Set to today's date by the constructor and changed only by HandleSaveClickedDate. Each
        /// Loaded redraws the month of this date, so browsing with the month buttons is lost on the
        /// next load.
        /// </summary>
        private DateTime _objSelectedDate;//default 当前日期
        /// <summary>
        /// Holds whatever date GenerateCalendarDateViewUI last received, which can be any day or
        /// even carry a time of day. The month buttons reduce it to the first of its month before
        /// they move.
        /// </summary>
        private DateTime _objShowingFirstDate;//first day of this month
        /// <summary>
        /// Taken from the DataContext on Loaded. GenerateCalendarDateViewUI writes the shown month
        /// and year into it, so it must be set before any redraw.
        /// </summary>
        private ViewsModule.DIYViewModule.IVYCalendarModule _objIVYCalendarModule;
        /// <summary>
        /// Filled once by LoadAllDayUIToContainer with 42 entries. A key like "2x5" means week row
        /// 2, weekday column 5, with column 0 for Sunday.
        /// </summary>
        private ConcurrentDictionary<string, Calendar.IVYDateView> _dicWhichDay;// 0x0 0x1 .... 5x6

        /// <summary>
        /// 该集合中的时间【日】是有数据的，然后这里提醒calendar绘制有数据的标识，有数据的标识也绑定当前Month中的数据绑定，不在Month中的数据不管
        /// </summary>
        private ConcurrentDictionary<DateTime, bool> _dicTheDateWhichHasItems;

        /// <summary>
        /// Raised by the day cells and not by this class. LoadAllDayUIToContainer copies this
        /// event's handlers into each cell when the grid is first built, so a handler must be
        /// attached before the first Loaded to hear cell clicks.
        /// </summary>
        public event NotifyCalendarClickedDayEvent HandleNotifyClickedDay;

        public IVYCalendarView()
        {
            try
            {
                this.InitializeComponent();
                // Only the date part is kept, so it matches the midnight dates that the grid
                // compares against.
                this._objSelectedDate = DateTime.Now.Date;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Replaces the set of dates that carry items. The new marks appear only when
        /// GenerateCalendarDateViewUI next runs, because this method does not redraw.
        /// </summary>
        public void SetDateToMsg(ConcurrentDictionary<DateTime, bool> dicWhichDateHasItems)
        {
            try
            {
                // Created lazily so that both the clear below and the lookups in SetOneDateUI have
                // a dictionary to work on.
                if (_dicTheDateWhichHasItems == null)
                {
                    _dicTheDateWhichHasItems = new ConcurrentDictionary<DateTime, bool>();
                }
                // A null or empty input clears all marks, so no day is flagged as having items on
                // the next draw.
                if (dicWhichDateHasItems == null || dicWhichDateHasItems.Count <= 0)
                {
                    _dicTheDateWhichHasItems?.Clear();
                    return;
                }
                // Earlier marks are dropped, so the result reflects only the latest input.
                _dicTheDateWhichHasItems.Clear();
                foreach (var oneKvOfTime in dicWhichDateHasItems)
                {
                    if (_dicTheDateWhichHasItems.ContainsKey(oneKvOfTime.Key))
                    {
                        continue;
                    }
                    // The value stored is always true and the input's bool is ignored. Keys are
                    // matched to cell dates at midnight, so a key that carries a time of day will
                    // never mark a cell.
                    _dicTheDateWhichHasItems.TryAdd(oneKvOfTime.Key, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Runs on every Loaded. The cell map is built only the first time, but the grid is redrawn
        /// each time around _objSelectedDate.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The module is captured only once. A DataContext of another type leaves it null,
                // and later redraws need it.
                if (_objIVYCalendarModule == null && this.DataContext is ViewsModule.DIYViewModule.IVYCalendarModule)
                {
                    _objIVYCalendarModule = this.DataContext as ViewsModule.DIYViewModule.IVYCalendarModule;
                }
                // The map must exist before GenerateCalendarDateViewUI, because SetOneDateUI
                // returns at once when the map is missing or lacks a key.
                if (!_bIsLoaded)
                {
                    LoadAllDayUIToContainer();
                    _bIsLoaded = true;
                }
                /*先执行绘制控件，然后由自己决定是否去执行具体的数据*/
                this.GenerateCalendarDateViewUI(_objSelectedDate);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Returns the date last stored by a cell click, or today's date as set by the constructor.
        /// Moving between months does not change it.
        /// </summary>
        public DateTime GetCalandarDate()
        {
            try
            {
                return _objSelectedDate;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return DateTime.Now;
        }
        /// <summary>
        /// Builds the key-to-cell map once, then connects every cell's events.
        /// </summary>
        private void LoadAllDayUIToContainer()
        {
            try
            {
                // Returns early if the map is already built, so the cells are not added again and
                // their events are not hooked twice.
                if (this._dicWhichDay != null)
                {
                    return;
                }
                _dicWhichDay = new ConcurrentDictionary<string, Calendar.IVYDateView>();
                string sKeyOfWhichDay = string.Empty;
                int nKey = 0;
                // Walks 6 rows of 7 columns. The running counter nKey gives each cell its flat
                // index, equal to row*7+column, so row 1 column 2 gets index 9 and key "1x2".
                for (int nIndex = 0; nIndex < 6; nIndex++)
                {
                    try
                    {
                        for (int nInIndex = 0; nInIndex < 7; nInIndex++)
                        {
                            try
                            {
                                sKeyOfWhichDay = this.GetKeyOfWhichDay(nIndex, nInIndex);
                                this.AddOneDayToContainer(nKey, sKeyOfWhichDay);
                            }
                            catch (Exception ex2)
                            {
                                ExceptionHelper.ExceptionParser(false, ref ex2, true);
                            }
                            finally
                            {
                                // The counter is advanced in finally, so a failure in one cell
                                // cannot shift later cells onto the wrong index.
                                nKey++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
                // Runs after all cells are added, so every cell is hooked.
                foreach (var oneRow in _dicWhichDay)
                {
                    try
                    {
                        // Because this is done inside the class, it adds this view's current
                        // handler list to the cell as it is at this moment. Handlers added to this
                        // view later never reach the cells. If there are none yet, nothing is
                        // attached.
                        oneRow.Value.HandleNotifyClickedDay += HandleNotifyClickedDay;
                        // Each cell reports its clicked date back here, and that date becomes
                        // _objSelectedDate.
                        oneRow.Value.HandleSaveClickedDate += HandleSaveClickedDate;
                    }
                    catch (Exception ex3)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex3, true);
                    }
                }
            }
            catch (Exception ex4)
            {
                ExceptionHelper.ExceptionParser(false, ref ex4, true);
            }
        }
        /// <summary>
        /// Only stores the date. The grid is not redrawn until the next Loaded or the next month
        /// change.
        /// </summary>
        public void HandleSaveClickedDate(DateTime objClickedTime)
        {
            try
            {
                _objSelectedDate = objClickedTime;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Builds the dictionary key from week row and weekday column. For example, (4, 0) gives
        /// "4x0". The same format is used to fill the map and to look up cells.
        /// </summary>
        private string GetKeyOfWhichDay(int nWeekInMon, int nDayInWeek)
        {
            string sKeyOfWhichDay = string.Empty;
            try
            {
                sKeyOfWhichDay = nWeekInMon.ToString() + "x" + nDayInWeek.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sKeyOfWhichDay;
        }
        /// <summary>
        /// Maps a flat index from 0 to 41 to the XAML cell with the matching name and stores it
        /// under the given key. An index outside that range matches no case and adds nothing.
        /// </summary>
        private void AddOneDayToContainer(int nContainerIndex, string sDayKeyToContainer)
        {
            try
            {
                // A null key stops here, before any cell gets a Tag or enters the map.
                if (sDayKeyToContainer == null)
                {
                    return;
                }
                // Each case sets the cell's Tag to its index as text. SetOneDateUI later passes
                // Tag.ToString() to the cell, so a cell with no Tag could not be drawn. TryAdd
                // leaves an existing key unchanged.
                switch (nContainerIndex)
                {
                    case 0:
                        Day0x0Ctrl.Tag = "0";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day0x0Ctrl);
                        break;

                    case 1:
                        Day0x1Ctrl.Tag = "1";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day0x1Ctrl);
                        break;

                    case 2:
                        Day0x2Ctrl.Tag = "2";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day0x2Ctrl);
                        break;

                    case 3:
                        Day0x3Ctrl.Tag = "3";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day0x3Ctrl);
                        break;

                    case 4:
                        Day0x4Ctrl.Tag = "4";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day0x4Ctrl);
                        break;

                    case 5:
                        Day0x5Ctrl.Tag = "5";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day0x5Ctrl);
                        break;

                    case 6:
                        Day0x6Ctrl.Tag = "6";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day0x6Ctrl);
                        break;

                    case 7:
                        Day1x0Ctrl.Tag = "7";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day1x0Ctrl);
                        break;

                    case 8:
                        Day1x1Ctrl.Tag = "8";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day1x1Ctrl);
                        break;

                    case 9:
                        Day1x2Ctrl.Tag = "9";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day1x2Ctrl);
                        break;

                    case 10:
                        Day1x3Ctrl.Tag = "10";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day1x3Ctrl);
                        break;

                    case 11:
                        Day1x4Ctrl.Tag = "11";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day1x4Ctrl);
                        break;

                    case 12:
                        Day1x5Ctrl.Tag = "12";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day1x5Ctrl);
                        break;

                    case 13:
                        Day1x6Ctrl.Tag = "13";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day1x6Ctrl);
                        break;

                    case 14:
                        Day2x0Ctrl.Tag = "14";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day2x0Ctrl);
                        break;

                    case 15:
                        Day2x1Ctrl.Tag = "15";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day2x1Ctrl);
                        break;

                    case 16:
                        Day2x2Ctrl.Tag = "16";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day2x2Ctrl);
                        break;

                    case 17:
                        Day2x3Ctrl.Tag = "17";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day2x3Ctrl);
                        break;

                    case 18:
                        Day2x4Ctrl.Tag = "18";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day2x4Ctrl);
                        break;

                    case 19:
                        Day2x5Ctrl.Tag = "19";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day2x5Ctrl);
                        break;

                    case 20:
                        Day2x6Ctrl.Tag = "20";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day2x6Ctrl);
                        break;

                    case 21:
                        Day3x0Ctrl.Tag = "21";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day3x0Ctrl);
                        break;

                    case 22:
                        Day3x1Ctrl.Tag = "22";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day3x1Ctrl);
                        break;

                    case 23:
                        Day3x2Ctrl.Tag = "23";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day3x2Ctrl);
                        break;

                    case 24:
                        Day3x3Ctrl.Tag = "24";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day3x3Ctrl);
                        break;

                    case 25:
                        Day3x4Ctrl.Tag = "25";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day3x4Ctrl);
                        break;

                    case 26:
                        Day3x5Ctrl.Tag = "26";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day3x5Ctrl);
                        break;

                    case 27:
                        Day3x6Ctrl.Tag = "27";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day3x6Ctrl);
                        break;

                    case 28:
                        Day4x0Ctrl.Tag = "28";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day4x0Ctrl);
                        break;

                    case 29:
                        Day4x1Ctrl.Tag = "29";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day4x1Ctrl);
                        break;

                    case 30:
                        Day4x2Ctrl.Tag = "30";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day4x2Ctrl);
                        break;

                    case 31:
                        Day4x3Ctrl.Tag = "31";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day4x3Ctrl);
                        break;

                    case 32:
                        Day4x4Ctrl.Tag = "32";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day4x4Ctrl);
                        break;

                    case 33:
                        Day4x5Ctrl.Tag = "33";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day4x5Ctrl);
                        break;

                    case 34:
                        Day4x6Ctrl.Tag = "34";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day4x6Ctrl);
                        break;

                    case 35:
                        Day5x0Ctrl.Tag = "35";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day5x0Ctrl);
                        break;

                    case 36:
                        Day5x1Ctrl.Tag = "36";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day5x1Ctrl);
                        break;

                    case 37:
                        Day5x2Ctrl.Tag = "37";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day5x2Ctrl);
                        break;

                    case 38:
                        Day5x3Ctrl.Tag = "38";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day5x3Ctrl);
                        break;

                    case 39:
                        Day5x4Ctrl.Tag = "39";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day5x4Ctrl);
                        break;

                    case 40:
                        Day5x5Ctrl.Tag = "40";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day5x5Ctrl);
                        break;

                    case 41:
                        Day5x6Ctrl.Tag = "41";
                        _dicWhichDay.TryAdd(sDayKeyToContainer, Day5x6Ctrl);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Draws 42 consecutive days that start on the Sunday on or before the first of the given
        /// date's month. Six rows always cover a month: the start is at most 6 days before the 1st,
        /// and 6 + 31 = 37 is within 42.
        /// </summary>
        private void GenerateCalendarDateViewUI(DateTime objShowByCalendarOneDate)
        {
            try
            {
                //只关心年月，不关心日，方便后续处理
                this._objShowingFirstDate = objShowByCalendarOneDate;
                // The module receives the month and year as text, so the header follows the shown
                // month.
                this._objIVYCalendarModule._CurrentMonth = objShowByCalendarOneDate.Month.ToString();
                this._objIVYCalendarModule._CurrentYear = objShowByCalendarOneDate.Year.ToString();
                int nCurrentDay = objShowByCalendarOneDate.Day;
                //YYYY-MM-01
                DateTime objFirstDayOfCurrentMonth = objShowByCalendarOneDate.AddDays(1 - nCurrentDay);
                // DayOfWeek counts Sunday as 0. This value is the number of days the grid reaches
                // back into the previous month.
                int nDayOfFirstDay = ((int)objFirstDayOfCurrentMonth.DayOfWeek);
                // For example, if the 1st falls on a Wednesday (3), the grid starts 3 days
                // earlier, on the Sunday before. If the 1st is a Sunday, it starts on the 1st
                // itself.
                DateTime objFirstDayOfCalendar = objFirstDayOfCurrentMonth.AddDays(-1 * nDayOfFirstDay);
                int nLoopIndex = 0;
                DateTime dateFromCalendar = objFirstDayOfCalendar;
                // The week row is the outer loop and nLoopIndex counts days from the grid start
                // across all rows.
                for (int nIndex = 0; nIndex < 6; nIndex++)
                {
                    try
                    {
                        for (int nInIndex = 0; nInIndex < 7; nInIndex++)
                        {
                            try
                            {
                                // .Date removes any time of day carried in from the input, such as
                                // DateTime.Now from the today handler. Without it, the comparisons
                                // with today and with the item dates would fail.
                                dateFromCalendar = objFirstDayOfCalendar.AddDays(nLoopIndex).Date;
                                // The weekday of the date is used as the column. It always equals
                                // the inner loop index, because the grid starts on a Sunday and
                                // moves forward one day per cell.
                                SetOneDateUI(nIndex, (int)(dateFromCalendar.DayOfWeek), ref dateFromCalendar, ref objShowByCalendarOneDate);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.ExceptionParser(false, ref ex, true);
                            }
                            finally
                            {
                                // The counter is advanced in finally, so one failed cell does not
                                // shift the dates of the cells after it.
                                nLoopIndex++;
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
        /// Finds the cell for the row and column and passes it three flags: the day is today, the
        /// day is in the shown month, and the day has items. The cell also receives the date, its
        /// Tag, its name and this view.
        /// </summary>
        private void SetOneDateUI(int nWeekInMon, int nDayInWeek, ref DateTime objDateForDstUI, ref DateTime objShowByCalendarOneDate)
        {
            try
            {
                // The key is built before the null check, but it is only used once the map is
                // known to exist.
                string sKeyOfWhichDay = this.GetKeyOfWhichDay(nWeekInMon, nDayInWeek);
                if (_dicWhichDay == null)
                {
                    return;
                }
                if (!_dicWhichDay.ContainsKey(sKeyOfWhichDay))
                {
                    return;
                }
                Calendar.IVYDateView objIVYDateView = _dicWhichDay[sKeyOfWhichDay];
                bool bDateHasItems = false;
                // The item flag needs an exact DateTime match, so only midnight keys from
                // SetDateToMsg can set it.
                if (_dicTheDateWhichHasItems != null && _dicTheDateWhichHasItems.Count > 0 && _dicTheDateWhichHasItems.ContainsKey(objDateForDstUI))
                {
                    bDateHasItems = true;
                }
                // Days from the neighbouring months that fill the first and last rows are passed
                // with the in-month flag set to false.
                objIVYDateView.SetDayInfos(((objDateForDstUI == DateTime.Now.Date) ? true : false),
                    ((objDateForDstUI.Month == objShowByCalendarOneDate.Month) ? true : false),
                    bDateHasItems,
                    objDateForDstUI,
                    objIVYDateView.Tag.ToString(), objIVYDateView.Name, this
                    );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 处理日历的显示,在显示的时候就进行绘制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleShowCalendar(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Returns early unless DialogHelperEx.IsUIChgEnableAbilityToTrue accepts this
                // property change. This handler only refreshes the today label and does not redraw
                // the grid.
                if (!DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e))
                {
                    return;
                }
                // ToShortDateString formats the date with the current culture.
                this.TodayText.Text = DateTime.Now.ToShortDateString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 前往上一个月
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleGoToPreMon(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reduces the shown date to the first of its month at midnight before moving. For
                // example, March 31 becomes March 1, so the new shown date is also the first of a
                // month. The calculation relies on an earlier draw having set
                // _objShowingFirstDate.
                DateTime objFirstDayOfCurrentMonth = _objShowingFirstDate.AddDays(1 - _objShowingFirstDate.Day).Date;
                // Moves one month back from the first of the month. The selected date is not
                // changed.
                objFirstDayOfCurrentMonth = objFirstDayOfCurrentMonth.AddMonths(-1);
                this.GenerateCalendarDateViewUI(objFirstDayOfCurrentMonth);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 前往下一个月
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleGoToNextMon(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same reduction to the first of the month as the previous-month handler, done
                // before moving forward one month.
                DateTime objFirstDayOfCurrentMonth = _objShowingFirstDate.AddDays(1 - _objShowingFirstDate.Day).Date;
                objFirstDayOfCurrentMonth = objFirstDayOfCurrentMonth.AddMonths(1);
                this.GenerateCalendarDateViewUI(objFirstDayOfCurrentMonth);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 回到当天
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClickToday(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Passes the current time unchanged. The grid loop strips the time, but
                // _objShowingFirstDate keeps it until the next month move reduces it.
                // _objSelectedDate is not reset to today.
                this.GenerateCalendarDateViewUI(DateTime.Now);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

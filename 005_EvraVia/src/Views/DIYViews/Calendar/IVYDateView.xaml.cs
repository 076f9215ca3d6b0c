/*
 * Renders one day cell of a calendar and reports clicks on it. The parent calendar passes in the
 * day's date, flags, tag and parent view through SetDayInfos, which stores them and then redraws
 * the cell through SetDayUI. On a click, the cell claims a selection slot shared through the
 * calendar module and unchecks the cell that held it before. It then raises the save event and the
 * notify event, in that order. Every method catches its exceptions and hands them to
 * ExceptionHelper instead of rethrowing them.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Controls;


namespace EvraVia.Views.DIYViews.Calendar
{
    /// <summary>
    /// IVYDateView.xaml 的交互逻辑
    /// </summary>
    public partial class IVYDateView : System.Windows.Controls.UserControl
    {
        public IVYDateView()
        {
            _sNameInCalendarView = string.Empty;
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        public void SetDayInfos(bool bIsNowDay,
                                bool bIsThisDateInSelectedMon,
                                bool bIsCurrentUIHasItem,
                                DateTime objDateForThisUI,
                                string sTagInCalendarView,
                                string sNameInCalendarView,
                                IVYCalendarView objParentView)
        {
            try
            {
                _bIsNowDay = bIsNowDay;
                _bIsThisDateInSelectedMon = bIsThisDateInSelectedMon;
                _bIsCurrentUIHasItem = bIsCurrentUIHasItem;
                _objDateForThisUI = objDateForThisUI;
                // If the tag is not numeric, Convert.ToInt32 throws here. The flags and date above
                // are already stored, but the name and parent keep their old values and the cell
                // is not redrawn.
                _nTagInCalendarView = Convert.ToInt32(sTagInCalendarView);
                _sNameInCalendarView = sNameInCalendarView;
                // The parent is set before SetDayUI, which reads it for the checked state.
                _objParentView = objParentView;
                SetDayUI();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        public void SetDayUI()
        {
            try
            {
                // Invoke runs the update synchronously on the button's UI thread, so callers on
                // other threads still update the control correctly.
                OneDateBtn.Dispatcher.Invoke(new Action(() =>
                {
                    OneDateBtn.Content = _objDateForThisUI.Day.ToString();
                    // Today is blue even when it falls outside the shown month. Other days in the
                    // selected month are black, and spill-over days from neighbouring months are
                    // gray.
                    OneDateBtn.Foreground = _bIsNowDay ? VMSViewDefines._bluetextbrush : _bIsThisDateInSelectedMon ? VMSViewDefines._blackbrush : VMSViewDefines._graytextbrush;
                    DialogHelper.RefreshUIVisibility(IsThisDateHasItem, _bIsCurrentUIHasItem, false, 0.4);
                    // Comparing .Date ignores the time of day, so 10:30 and 00:00 on the same day
                    // still check the button. Without a parent the button stays unchecked.
                    OneDateBtn.IsChecked = _objParentView != null && _objParentView.GetCalandarDate().Date == _objDateForThisUI.Date;
                }));
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void CancelSelectThisDayUI()
        {
            try
            {
                OneDateBtn.Dispatcher.Invoke(new Action(() =>
                {
                    OneDateBtn.IsChecked = false;
                }));
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void HandleSelectThisDay(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cells are matched by tag rather than by reference, so the old selection is
                // unchecked only when its tag differs from this cell's tag.
                if (ViewsModule.DIYViewModule.IVYCalendarModule._SelectedDateView != null && 
                    ViewsModule.DIYViewModule.IVYCalendarModule._SelectedDateView._nTagInCalendarView != _nTagInCalendarView)
                {
                    ViewsModule.DIYViewModule.IVYCalendarModule._SelectedDateView.CancelSelectThisDayUI();
                }
                ViewsModule.DIYViewModule.IVYCalendarModule._SelectedDateView = this;
                OneDateBtn.IsChecked = true;
                HandleSaveClickedDate(_objDateForThisUI);
                HandleNotifyClickedDay();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
    public partial class IVYDateView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        private bool _bIsNowDay;
        private bool _bIsThisDateInSelectedMon;
        private bool _bIsCurrentUIHasItem;
        /// <summary>
        /// Parsed from the tag string given to SetDayInfos. It identifies this cell when compared
        /// with the shared selected cell.
        /// </summary>
        private int _nTagInCalendarView;
        private string _sNameInCalendarView;
        private DateTime _objDateForThisUI;
        private IVYCalendarView _objParentView;
        public event NotifyCalendarClickedDayEvent HandleNotifyClickedDay;
        public event SaveUserClickedDateInCalendar HandleSaveClickedDate;
    }
}

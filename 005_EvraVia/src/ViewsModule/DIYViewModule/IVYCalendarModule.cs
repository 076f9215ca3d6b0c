using CynoNia.Model.Wins;
using CynoNia.MVVM;
using EvraVia.Views.DIYViews.Calendar;
using System;

namespace EvraVia.ViewsModule.DIYViewModule
{
    /// <summary>
    /// State of the month calendar (IVYCalendarView): the shown month and year texts, and the
    /// day cell selected last, which is shared by all calendars.
    /// </summary>
    public class IVYCalendarModule : IVYBaseMvvmModule
    {
        #region Property

        /// <summary>
        /// The day cell checked last; a new click unchecks it first.
        /// </summary>
        public static IVYDateView _SelectedDateView { get; set; }

        private string _sCurrentMonth = string.Empty;
        public string _CurrentMonth
        {
            get { return this._sCurrentMonth; }
            set
            {
                try
                {
                    if (_sCurrentMonth == value)
                    {
                        return;
                    }
                    this._sCurrentMonth = value;
                    OnPropertyChanged("_CurrentMonth");
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }

        private string _sCurrentYear = string.Empty;
        public string _CurrentYear
        {
            get { return this._sCurrentYear; }
            set
            {
                try
                {
                    if (_sCurrentYear == value)
                    {
                        return;
                    }
                    this._sCurrentYear = value;
                    OnPropertyChanged("_CurrentYear");
                }
                catch (Exception errExp)
                {
                    ExceptionHelper.ExceptionParser(false, ref errExp, true);
                }
            }
        }

        #endregion
    }
}

/*
 * Defines the data behind the record timeline and the video grid. It covers per-device record,
 * record-date and alarm lists keyed by time, the hour range and scale of the time container, and
 * one video cell's grid position. OneVideo calls OnPropertyChanged for each of its four position
 * properties, so bound UI follows SetOneVideoConfig.
 */
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using System;
using System.Collections.Generic;

namespace CynoNia.Defines
{
    public class VMSRecordInfos
    {
        /* all files by device uniquekey and month */
        public SortedList<DateTime, DevPlaybackInfos> listRecordInfos;

        /* all files by set record-icon-square-fixed-color */
        public SortedList<DateTime, DateTime> listRecordDateDetails;
        public SortedList<DateTime, DateTime> listAlarmLogs;

        /// <summary>
        /// All three lists are created empty here, so callers can add to them without null checks.
        /// SortedList keys are unique, so using Add for a second entry with the same DateTime
        /// throws ArgumentException.
        /// </summary>
        public VMSRecordInfos()
        {
            try
            { 
                listRecordInfos = new SortedList<DateTime, DevPlaybackInfos>();
                listRecordDateDetails = new SortedList<DateTime, DateTime>();
                listAlarmLogs = new SortedList<DateTime, DateTime>();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }

    public class TimeContainerInfos
    {
        public HourSelectionMode nHourSelectionMode = HourSelectionMode.Hour24Mode;

        public int nBeginHour = 0;
        /// <summary>
        /// The defaults cover the full day, hours 0 to 24, in 24-hour mode.
        /// </summary>
        public int nEndHour = 24;
        public int nTimeSlideBlock = 1;
        public int nMultipleWidth = 0;

        public long nBeginTimeSecs = 0;
        public long nTotalTimeSecs = 0;
    }

    public class OneVideo : IVYBaseMvvmModule
    {
        private int _nRow;
        private int _nRowSpan;
        private int _nColumn;
        private int _nColumnSpan;

        /// <summary>
        /// Each assignment goes through a property setter, so one call sends four separate
        /// notifications, in the order row, row span, column, column span.
        /// </summary>
        public void SetOneVideoConfig(int nRow, int nRowSpan, int nColumn, int nColumnSpan)
        {
            try
            {
                _VideoRow = nRow;
                _VideoRowSpan = nRowSpan;
                _VideoColumn = nColumn;
                _VideoColumnSpan = nColumnSpan;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public int _VideoRow
        {
            get => _nRow;
            set
            {
                _nRow = value;
                // The string passed to OnPropertyChanged is the property's own name, so it has to
                // change whenever the property is renamed.
                OnPropertyChanged("_VideoRow");
            }
        }

        public int _VideoRowSpan
        {
            get => _nRowSpan;
            set
            {
                _nRowSpan = value;
                OnPropertyChanged("_VideoRowSpan");
            }
        }

        public int _VideoColumn
        {
            get => _nColumn;
            set
            {
                _nColumn = value;
                OnPropertyChanged("_VideoColumn");
            }
        }

        public int _VideoColumnSpan
        {
            get => _nColumnSpan;
            set
            {
                _nColumnSpan = value;
                OnPropertyChanged("_VideoColumnSpan");
            }
        }
    }
}

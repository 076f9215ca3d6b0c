/*
 * Fills the nine hour-header labels above the playback timeline for a chosen zoom mode, a begin
 * hour and an end hour. The last constructed header view is kept in a static field, and the static
 * update writes to it, so nothing happens until one exists. Hours are zero-padded to two digits,
 * for example 7 becomes "07" and 10 stays "10". The first eight labels step evenly from the begin
 * hour by an interval set by the mode. The ninth is always one hour past nEndHour, on the hour.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Windows.Controls;

namespace EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler
{
    /// <summary>
    /// Interaction logic for PlaybackMHoursHeadView.xaml
    /// </summary>
    public partial class PlaybackMHoursHeadView : UserControl
    {
        #region private object

        /// <summary>
        /// Last constructed header view, used by the static ModifyTimeSpanInfos. It is null until a
        /// view is constructed.
        /// </summary>
        private static PlaybackMHoursHeadView _objPlaybackMHoursHeadView;

        #endregion

        #region public method

        public PlaybackMHoursHeadView()
        {
            // InitializeComponent sits outside the try block, so a XAML load failure here
            // propagates to the caller instead of going to ExceptionParser.
            InitializeComponent();

            try
            {
                _objPlaybackMHoursHeadView = this;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        /// <summary>
        /// Callers supply nEndHour; it is not derived from nBeginHour and the mode. Only the ninth
        /// label uses it, as nEndHour + 1. No wrap at 24 is applied, so a begin hour of 23 prints
        /// its next hour as "24".
        /// </summary>
        public static void ModifyTimeSpanInfos(HourSelectionMode nHourSelectionMode, int nBeginHour, int nEndHour)
        {
            try
            {
                if (_objPlaybackMHoursHeadView is null)
                    return;
                // The nine offsets are +0 through +7, then +9 and +10. Only the default case uses
                // the +9 and +10 values, for its 1.5-hour steps.
                string sBeginHour1 = (nBeginHour) >= 10 ? (nBeginHour).ToString() : "0"+(nBeginHour).ToString();
                string sBeginHour2 = (nBeginHour + 1) >= 10 ? (nBeginHour + 1).ToString() : "0" + (nBeginHour + 1).ToString();
                string sBeginHour3 = (nBeginHour + 2) >= 10 ? (nBeginHour + 2).ToString() : "0" + (nBeginHour + 2).ToString();
                string sBeginHour4 = (nBeginHour + 3) >= 10 ? (nBeginHour + 3).ToString() : "0" + (nBeginHour + 3).ToString();
                string sBeginHour5 = (nBeginHour + 4) >= 10 ? (nBeginHour + 4).ToString() : "0" + (nBeginHour + 4).ToString();
                string sBeginHour6 = (nBeginHour + 5) >= 10 ? (nBeginHour + 5).ToString() : "0" + (nBeginHour + 5).ToString();
                string sBeginHour7 = (nBeginHour + 6) >= 10 ? (nBeginHour + 6).ToString() : "0" + (nBeginHour + 6).ToString();
                string sBeginHour8 = (nBeginHour + 7) >= 10 ? (nBeginHour + 7).ToString() : "0" + (nBeginHour + 7).ToString();
                string sBeginHour9 = (nBeginHour + 9) >= 10 ? (nBeginHour + 9).ToString() : "0" + (nBeginHour + 9).ToString();
                string sBeginHour10 = (nBeginHour + 10) >= 10 ? (nBeginHour + 10).ToString() : "0" + (nBeginHour + 10).ToString();
                // For example, nEndHour 11 gives "12", so the last label reads "12:00".
                string sEndHour1 = (nEndHour + 1) >= 10 ? (nEndHour + 1).ToString() : "0" + (nEndHour + 1).ToString();



                switch (nHourSelectionMode)
                {
                    // Covers one hour in 15-minute ticks, with every other label left blank. For
                    // example, begin 14 and end 14 give 14:00, "", 14:15, "", 14:30, "", 14:45,
                    // "", 15:00.
                    case HourSelectionMode.Hour1Mode:
                        _objPlaybackMHoursHeadView.MHourIndex1Text.Text = sBeginHour1+":00";
                        _objPlaybackMHoursHeadView.MHourIndex2Text.Text = "";
                        _objPlaybackMHoursHeadView.MHourIndex3Text.Text = sBeginHour1 + ":15";
                        _objPlaybackMHoursHeadView.MHourIndex4Text.Text = "";
                        _objPlaybackMHoursHeadView.MHourIndex5Text.Text = sBeginHour1 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex6Text.Text = "";
                        _objPlaybackMHoursHeadView.MHourIndex7Text.Text = sBeginHour1 + ":45";
                        _objPlaybackMHoursHeadView.MHourIndex8Text.Text = "";
                        _objPlaybackMHoursHeadView.MHourIndex9Text.Text = sEndHour1 + ":00";
                        break;
                    // Covers two hours in 15-minute steps. For example, begin 9 and end 10 give
                    // 09:00 through 10:45, then 11:00.
                    case HourSelectionMode.Hour2Mode:
                        _objPlaybackMHoursHeadView.MHourIndex1Text.Text = sBeginHour1 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex2Text.Text = sBeginHour1 + ":15";
                        _objPlaybackMHoursHeadView.MHourIndex3Text.Text = sBeginHour1 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex4Text.Text = sBeginHour1 + ":45";
                        _objPlaybackMHoursHeadView.MHourIndex5Text.Text = sBeginHour2 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex6Text.Text = sBeginHour2 + ":15";
                        _objPlaybackMHoursHeadView.MHourIndex7Text.Text = sBeginHour2 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex8Text.Text = sBeginHour2 + ":45";
                        _objPlaybackMHoursHeadView.MHourIndex9Text.Text = sEndHour1 + ":00";
                        break;
                    // Covers four hours in 30-minute steps. For example, begin 8 and end 11 give
                    // 08:00, 08:30, 09:00, … 11:30, then 12:00.
                    case HourSelectionMode.Hour4Mode:
                        _objPlaybackMHoursHeadView.MHourIndex1Text.Text = sBeginHour1 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex2Text.Text = sBeginHour1 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex3Text.Text = sBeginHour2 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex4Text.Text = sBeginHour2 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex5Text.Text = sBeginHour3 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex6Text.Text = sBeginHour3 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex7Text.Text = sBeginHour4 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex8Text.Text = sBeginHour4 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex9Text.Text = sEndHour1 + ":00";
                        break;
                    // Covers six hours in 45-minute steps. For example, begin 0 and end 5 give
                    // 00:00, 00:45, 01:30, 02:15, 03:00, 03:45, 04:30, 05:15, then 06:00.
                    case HourSelectionMode.Hour6Mode:
                        _objPlaybackMHoursHeadView.MHourIndex1Text.Text = sBeginHour1 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex2Text.Text = sBeginHour1 + ":45";
                        _objPlaybackMHoursHeadView.MHourIndex3Text.Text = sBeginHour2 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex4Text.Text = sBeginHour3 + ":15";
                        _objPlaybackMHoursHeadView.MHourIndex5Text.Text = sBeginHour4 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex6Text.Text = sBeginHour4 + ":45";
                        _objPlaybackMHoursHeadView.MHourIndex7Text.Text = sBeginHour5 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex8Text.Text = sBeginHour6 + ":15";
                        _objPlaybackMHoursHeadView.MHourIndex9Text.Text = sEndHour1 + ":00";
                        break;
                    // Covers eight hours in 1-hour steps, each label on the hour from nBeginHour
                    // to nBeginHour + 7.
                    case HourSelectionMode.Hour8Mode:
                        _objPlaybackMHoursHeadView.MHourIndex1Text.Text = sBeginHour1 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex2Text.Text = sBeginHour2 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex3Text.Text = sBeginHour3 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex4Text.Text = sBeginHour4 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex5Text.Text = sBeginHour5 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex6Text.Text = sBeginHour6 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex7Text.Text = sBeginHour7 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex8Text.Text = sBeginHour8 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex9Text.Text = sEndHour1 + ":00";
                        break;
                    // Any other mode uses 1.5-hour steps over 12 hours. For example, begin 0 and
                    // end 11 give 00:00, 01:30, 03:00, 04:30, 06:00, 07:30, 09:00, 10:30, then
                    // 12:00.
                    default:
                        _objPlaybackMHoursHeadView.MHourIndex1Text.Text = sBeginHour1 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex2Text.Text = sBeginHour2 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex3Text.Text = sBeginHour4 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex4Text.Text = sBeginHour5 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex5Text.Text = sBeginHour7 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex6Text.Text = sBeginHour8 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex7Text.Text = sBeginHour9 + ":00";
                        _objPlaybackMHoursHeadView.MHourIndex8Text.Text = sBeginHour10 + ":30";
                        _objPlaybackMHoursHeadView.MHourIndex9Text.Text = sEndHour1 + ":00";
                        break;
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception, true);
            }
        }

        #endregion
    }
}

/*
 * Code-behind for a playback search panel that binds to the shared PlaybackUICtrlModule and turns
 * the user's choices into one record search. On each Loaded it takes the module as DataContext
 * and, on the first load only, prepares the channel list and sets the date picker to today. A
 * search click checks that at least one record type is ticked and collects the selected channels
 * from the device list view that matches the current playback path (NVR, local or SD). It then
 * packs the ticked types into a SearchUIRecordType value, turns the picked date into a whole-day
 * range and passes everything to PlaybackExpandView.HandleSearchRecord.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.Views.PlaybackDevList;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar
{
    public partial class NVROrLocalPlaybackExpandView : UserControl
    {
        #region Properties
        /// <summary>
        /// Holds the most recently constructed instance; each constructor call overwrites it.
        /// </summary>
        static NVROrLocalPlaybackExpandView _objNVROrLocalPlaybackExpandView = null;
        bool _bHasInitedView = false;
        /// <summary>
        /// Created on the first load and reused by every search, which clears it first, so a search
        /// relies on Loaded having run; it is passed by ref, so the list views may fill or replace
        /// it.
        /// </summary>
        List<DeviceViewKeys> _listDevKeysToSearchRecords;
        #endregion

        #region Ctor.

        public NVROrLocalPlaybackExpandView()
        {
            try
            {
                InitializeComponent();
                _objNVROrLocalPlaybackExpandView = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Can run more than once, since WPF raises Loaded each time the control re-enters the
        /// visual tree.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule = null;
                if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                {
                    this.DataContext = objPlaybackUICtrlModule;
                }

                // DataContext is assigned above this guard, so it is refreshed on every load while
                // the one-time setup below is not repeated.
                if (true == _bHasInitedView)
                {
                    return;
                }

                InitPlaybackUIRelated();
                _bHasInitedView = true;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return;
        }

        private void InitPlaybackUIRelated()
        {
            try
            {
                if (true == _bHasInitedView)
                {
                    return;
                }

                if (null == _listDevKeysToSearchRecords)
                {
                    _listDevKeysToSearchRecords = new List<DeviceViewKeys>();
                }

                // Sets the default search day to today.
                DatePickerTime.SelectedDate = DateTime.Now;

                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return;
        }

        /// <summary>
        /// Returns the whole day of the picked date: a pick of 14:30 on some day gives a begin time
        /// of that day's 00:00:00 and an end time of 23:59:59. A null SelectedDate makes the cast
        /// throw, which is caught, and the method returns false.
        /// </summary>
        private bool GetSearchTime(PlaybackPathType nPlaybackPathType, out DateTime objSearchBeginTime, out DateTime objSearchEndTime)
        {
            objSearchBeginTime = DateTime.MinValue;
            objSearchEndTime = DateTime.MinValue;

            try
            {
                DateTime objSelectTime = ((DateTime)(DatePickerTime.SelectedDate));

                objSelectTime = objSelectTime.Date;

                objSearchBeginTime = objSelectTime.Date;
                // Adding one day and then subtracting one second gives the last whole second of
                // the same day.
                objSearchEndTime = objSelectTime.Date.AddDays(1).AddSeconds(-1);

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        private void HandleSearchRecordList(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackUICtrlModule objPlaybackUICtrlModule = null;
                if (!PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule))
                {
                    return;
                }

                // With no record type ticked, the user is notified and nothing is searched.
                if (!objPlaybackUICtrlModule._IsSelectManualType && !objPlaybackUICtrlModule._IsSelectScheduleType && !objPlaybackUICtrlModule._IsSelectAlarmType)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackSearchTask, LanguageDefines._objNoRecordTypeSelected.ToString(), 0);
                    return;
                }

                int nNVRDevDefaultActivieChanId = 0;
                int nNVRDefaultChannelNums = 0;
                PlaybackPathType nPlaybackPathType = objPlaybackUICtrlModule._PlaybackPathTypeForShow;
                // The list is emptied before the list view adds channels, so results from an
                // earlier search do not carry over.
                _listDevKeysToSearchRecords.Clear();

                if (PlaybackPathType.NVRPath == nPlaybackPathType)
                {
                    bool bIsReWind = false;
                    NVRPbDevListView.GetSelectedDevChans(ref nNVRDevDefaultActivieChanId, ref _listDevKeysToSearchRecords, out bIsReWind, out nNVRDefaultChannelNums);

                    // The NVR branch returns without the notification below if no channel is
                    // selected.
                    if ((null == _listDevKeysToSearchRecords) || (_listDevKeysToSearchRecords.Count <= 0))
                    {
                        return;
                    }

                    // Speed-rate and rewind flags are set only for NVR playback, and only once
                    // channels have been found.
                    objPlaybackUICtrlModule._IsPlaybackUseSpeedRate = true;
                    objPlaybackUICtrlModule._IsPlaybackUseRewind = bIsReWind;
                }
                else if (PlaybackPathType.LocalPath == nPlaybackPathType)
                {
                    NormalPbDevListView.GetSelectedDevChans(ref nNVRDevDefaultActivieChanId, ref _listDevKeysToSearchRecords, out nNVRDefaultChannelNums);
                }
                else if (PlaybackPathType.SdPath == nPlaybackPathType)
                {
                    SdPbDevListView.GetSelectedDevChans(ref nNVRDevDefaultActivieChanId, ref _listDevKeysToSearchRecords);
                }

                // Reached for the local and SD paths, and for any other path type, whose list
                // stays empty after the clear.
                if ((null == _listDevKeysToSearchRecords) || (_listDevKeysToSearchRecords.Count <= 0))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.PlaybackSearchTask, LanguageDefines._objRecordNoDeviceSelected.ToString(), 0);
                    return;
                }

                objPlaybackUICtrlModule._IsPlaybackUseSpeedControl = true;
                SearchUIRecordType nSearchUIRecordType = SearchUIRecordType.AllRecord;

                // With all three types ticked, the search uses AllRecord instead of a bit mask.
                if (true == objPlaybackUICtrlModule._IsSelectManualType && true == objPlaybackUICtrlModule._IsSelectScheduleType && true == objPlaybackUICtrlModule._IsSelectAlarmType)
                {
                    nSearchUIRecordType = SearchUIRecordType.AllRecord;
                }
                else
                {
                    // Each ticked type adds a bit: manual 0x4, alarm 0x2, schedule 0x1; ticking
                    // manual and schedule gives 0x5, which is cast straight to SearchUIRecordType.
                    int blSelectRecordTypeBit = 0;

                    if (true == objPlaybackUICtrlModule._IsSelectManualType)
                    {
                        blSelectRecordTypeBit |= 0x4;
                    }

                    if (true == objPlaybackUICtrlModule._IsSelectAlarmType)
                    {
                        blSelectRecordTypeBit |= 0x2;
                    }

                    if (true == objPlaybackUICtrlModule._IsSelectScheduleType)
                    {
                        blSelectRecordTypeBit |= 0x1;
                    }

                    nSearchUIRecordType = (SearchUIRecordType)blSelectRecordTypeBit;
                }

                DateTime objSearchBeginTime;
                DateTime objSearchEndTime;
                // The search stops if no valid date could be read from the picker.
                if (!GetSearchTime(nPlaybackPathType, out objSearchBeginTime, out objSearchEndTime))
                {
                    return;
                }

                bool bEnableShowView = false;
                // Passes the record type, path, day range and channel list on to
                // PlaybackExpandView to perform the search.
                PlaybackExpandView.HandleSearchRecord(nSearchUIRecordType, nPlaybackPathType, objSearchBeginTime, objSearchEndTime, ref bEnableShowView, ref _listDevKeysToSearchRecords);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return;
        }

        /// <summary>
        /// Passes the property-change event args straight to
        /// DialogHelperEx.IsUIChgEnableAbilityToTrue; like the other handlers, it routes any
        /// exception to ExceptionHelper.ExceptionParser.
        /// </summary>
        private void HandleShowView(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                DialogHelperEx.IsUIChgEnableAbilityToTrue(e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return;
        }

        #endregion
    }
}

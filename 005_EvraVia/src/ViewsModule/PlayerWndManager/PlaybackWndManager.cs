/*
 * Four playback windows play in step, each held by player channel 1 to 4, and the time spans of
 * one device's records are answered from the same stored lists. StartALL first stops every window.
 * It then binds the searched devices to the windows in search order, stores their record lists in
 * _dicDevPlaybackFiles, and queues a seek and then a start on each window that has a record at or
 * after the begin time. The time seek reuses these bindings, or rebinds through StartALL when none
 * of the bound devices is in the new lists. Pause, stop, close and offline removal act only
 * through _dicWndDevKeys and the window objects. NotifyOnePlaybackEnded stops the timeline when
 * the last window ends by itself, and uses _bIsStoppingAll to ignore the ends that StopALL causes.
 */
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler;
using EvraVia.Views.PlayerWnd;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EvraVia.ViewsModule.PlayerWndManager
{
    /// <summary>
    /// Drives the four playback windows together: binds the searched devices to them, starts,
    /// seeks, pauses and stops them, keeps the focused window, and answers the time spans of an
    /// NVR whose channels play as one.
    /// </summary>
    public static class PlaybackWndManager
    {
        #region DataMembers
        /// <summary>
        /// Playback windows by player channel (1 to 4).
        /// </summary>
        private static readonly ConcurrentDictionary<int, PlaybackWnd> _dicPlaybackWnds = new ConcurrentDictionary<int, PlaybackWnd>();

        /// <summary>
        /// Device bound to each window by the last start.
        /// </summary>
        private static readonly ConcurrentDictionary<int, DeviceViewKeys> _dicWndDevKeys = new ConcurrentDictionary<int, DeviceViewKeys>();

        /// <summary>
        /// Record lists of the last start, by device.
        /// </summary>
        private static ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> _dicDevPlaybackFiles = null;

        /// <summary>
        /// Window with the focus, from 1.
        /// </summary>
        private static int _nCurrentFocusChan = 1;

        /// <summary>
        /// Set while all windows are stopped on purpose, so their end does not stop the timeline again.
        /// </summary>
        private static bool _bIsStoppingAll = false;

        /// <summary>
        /// Upper bound of the player channels: StartALL binds at most this many devices, and
        /// SetCurrentFocusChan ignores any channel outside 1 to this value.
        /// </summary>
        private const int _nMaxPlaybackWnds = 4;
        #endregion

        #region Windows
        /// <summary>
        /// Takes the four windows of the playback grid.
        /// </summary>
        public static void IniteModule(ref PlaybackWnd objPlaybackWnd1, ref PlaybackWnd objPlaybackWnd2, ref PlaybackWnd objPlaybackWnd3, ref PlaybackWnd objPlaybackWnd4)
        {
            try
            {
                // The windows are stored by channel and overwrite any earlier ones, so calling
                // this again swaps in a new grid.
                _dicPlaybackWnds[1] = objPlaybackWnd1;
                _dicPlaybackWnds[2] = objPlaybackWnd2;
                _dicPlaybackWnds[3] = objPlaybackWnd3;
                _dicPlaybackWnds[4] = objPlaybackWnd4;
                // New windows hold no device, so old bindings are cleared; the stored record lists
                // are kept for the span queries.
                _dicWndDevKeys.Clear();
                // Reapplies the current focus so the new windows draw their focus line; on the
                // first call the focus is the default 1.
                SetCurrentFocusChan(_nCurrentFocusChan);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns the focused channel, 1 to 4; it is 1 until SetCurrentFocusChan moves it.
        /// </summary>
        public static int GetCurrentFocusChan()
        {
            return _nCurrentFocusChan;
        }

        /// <summary>
        /// Moves the focus line to one window.
        /// </summary>
        public static void SetCurrentFocusChan(int nPlayerChan)
        {
            try
            {
                // A channel such as 0 or 5 leaves the focus and all the focus lines unchanged.
                if (nPlayerChan < 1 || nPlayerChan > _nMaxPlaybackWnds)
                {
                    return;
                }
                _nCurrentFocusChan = nPlayerChan;
                foreach (KeyValuePair<int, PlaybackWnd> pair in _dicPlaybackWnds)
                {
                    // Only the window whose key equals the channel shows the line and all the
                    // others clear theirs; null windows are skipped.
                    pair.Value?.SetFocusLine(pair.Key == nPlayerChan);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True while any window plays.
        /// </summary>
        public static bool IsPlaybackStarted()
        {
            try
            {
                // A null window counts as not playing, and with no windows stored the answer is
                // false.
                return _dicPlaybackWnds.Values.Any(objWnd => objWnd != null && objWnd.CheckIfPlaying());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // Reached only when the check above throws.
            return false;
        }

        /// <summary>
        /// Shows a device's new connect status in the windows playing it.
        /// </summary>
        public static void SetDevConnectStatus(string sDevUniqueKey, int nChannel, DevConnectStatus nDevConnectStatus)
        {
            try
            {
                // Windows are matched by device key and channel through CheckPlayerKeys, so every
                // window showing that channel is updated, not just the first.
                foreach (PlaybackWnd objWnd in _dicPlaybackWnds.Values)
                {
                    if (objWnd != null && objWnd.CheckPlayerKeys(sDevUniqueKey, nChannel))
                    {
                        objWnd.SetDevConnectStatus(nDevConnectStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Play control
        /// <summary>
        /// Binds the searched devices to the windows (in search order) and starts each at the time.
        /// </summary>
        public static void StartALL(DateTime objBeginTime, ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicDevPlaybackFiles)
        {
            try
            {
                // Every window stops before binding, so a window left without a device in this
                // search does not keep playing its old one; StopALL sets _bIsStoppingAll, so these
                // ends do not stop the timeline.
                StopALL();
                _dicWndDevKeys.Clear();
                // The lists are stored even when null, so the span queries then find no record.
                _dicDevPlaybackFiles = dicDevPlaybackFiles;
                if (dicDevPlaybackFiles == null)
                {
                    // With no lists, all windows stay stopped and unbound.
                    return;
                }

                // The worker path is read once from the playback bar and used for every window
                // started below.
                PlaybackPathType nPlaybackPath = GetWndPlaybackPath();
                int nPlayerChan = 1;
                // Devices are taken by _nIndexInSearch: five devices with indexes 0 to 4 fill
                // windows 1 to 4, and the fifth is dropped by the check below.
                foreach (KeyValuePair<DeviceViewKeys, VMSRecordInfos> pair in dicDevPlaybackFiles.OrderBy(objPair => objPair.Key._nIndexInSearch))
                {
                    if (nPlayerChan > _nMaxPlaybackWnds)
                    {
                        break;
                    }
                    // A missing window ends the loop, so no later device is bound.
                    if (!_dicPlaybackWnds.TryGetValue(nPlayerChan, out PlaybackWnd objWnd) || objWnd == null)
                    {
                        break;
                    }

                    // The binding is stored before the records are checked, so a device with no
                    // record at or after the time still holds its window but is not started.
                    _dicWndDevKeys[nPlayerChan] = pair.Key;
                    objWnd.SetPlayerKey(pair.Key);
                    objWnd.SetPlaybackFileList(pair.Value?.listRecordInfos);
                    objWnd.RefreshPlayWndUI();
                    if (FindRecordAtOrAfter(pair.Value?.listRecordInfos, objBeginTime, out DevPlaybackInfos objRecord))
                    {
                        // The seek time is clamped to the record begin: with begin 10:00 and a
                        // record of 10:30 to 11:00 it seeks to 10:30, and with begin 10:40 it
                        // seeks to 10:40.
                        DateTime objSeekTime = objBeginTime.CompareTo(objRecord._objBeginTime) < 0 ? objRecord._objBeginTime : objBeginTime;
                        // The seek is queued before the start, so the window starts at this time;
                        // the last flag is false here and true where a playing window is sought.
                        objWnd.PushSeekTask(objRecord._objBeginTime, objSeekTime, objRecord._objEndTime, false);
                        objWnd.PushStartTask(nPlaybackPath);
                        // Runs after each started window, so the shown source counts as playing
                        // once any window has started.
                        SetPathInPlaying();
                    }
                    // The channel advances for unstarted devices too, so window numbers always
                    // follow search order.
                    nPlayerChan++;
                }
                // The count is of bound windows, which can be more than the started ones.
                LogHelper.WriteLog("Playback started in " + _dicWndDevKeys.Count + " windows at " + objBeginTime);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Pauses or resumes only the bound windows; unbound windows get no task.
        /// </summary>
        public static void PauseOrResumeALL(bool bIsPause)
        {
            try
            {
                foreach (int nPlayerChan in _dicWndDevKeys.Keys)
                {
                    if (_dicPlaybackWnds.TryGetValue(nPlayerChan, out PlaybackWnd objWnd) && objWnd != null)
                    {
                        objWnd.PushPauseOrResumeTask(bIsPause);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static void StopALL()
        {
            try
            {
                // The flag is raised before any window stops, so end notices raised while stopping
                // return early; the finally block clears it even after an exception.
                _bIsStoppingAll = true;
                foreach (PlaybackWnd objWnd in _dicPlaybackWnds.Values)
                {
                    // The playing state it returns is not used, and bindings are kept; only
                    // StartALL and CloseOnePlayback change them.
                    objWnd?.StopPlaybackThreadWorker(out bool bIsPlaying);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                _bIsStoppingAll = false;
            }
        }

        /// <summary>
        /// Seeks every playing window to a share (0 to 1) of its record.
        /// </summary>
        public static void PlaybackSeekToTime(double nPlaySeekPercent)
        {
            try
            {
                // Only windows already playing get the seek; stopped ones keep their state.
                foreach (PlaybackWnd objWnd in _dicPlaybackWnds.Values)
                {
                    if (objWnd != null && objWnd.CheckIfPlaying())
                    {
                        // The same share goes to every playing window, so windows with records of
                        // different length can land at different clock times.
                        objWnd.PushSeekTask(nPlaySeekPercent);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Seeks every bound window to the time: within its record when it plays, else it starts
        /// anew at the record holding (or following) the time.
        /// </summary>
        public static void PlaybackSeekToTime(DateTime objSeekToTime, ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicDevPlaybackFiles)
        {
            try
            {
                // Null lists leave windows and bindings as they are, unlike StartALL, which clears
                // the bindings.
                if (dicDevPlaybackFiles == null)
                {
                    return;
                }
                // No window holds a device of these records (a new search): they are bound first.
                if (!_dicWndDevKeys.Values.Any(dicDevPlaybackFiles.ContainsKey))
                {
                    // Also taken when nothing is bound yet, since Any over an empty set is false;
                    // StartALL then stops all windows and binds from scratch.
                    StartALL(objSeekToTime, ref dicDevPlaybackFiles);
                    return;
                }
                // Stored so the span queries read the lists this seek used.
                _dicDevPlaybackFiles = dicDevPlaybackFiles;
                PlaybackPathType nPlaybackPath = GetWndPlaybackPath();
                foreach (KeyValuePair<int, DeviceViewKeys> pair in _dicWndDevKeys)
                {
                    // A window whose device is missing from these lists is skipped and keeps
                    // playing or stays stopped.
                    if (!_dicPlaybackWnds.TryGetValue(pair.Key, out PlaybackWnd objWnd) || objWnd == null ||
                        !dicDevPlaybackFiles.TryGetValue(pair.Value, out VMSRecordInfos objRecordInfos))
                    {
                        continue;
                    }
                    // With no record at or after the time, the window is left as it is.
                    if (!FindRecordAtOrAfter(objRecordInfos?.listRecordInfos, objSeekToTime, out DevPlaybackInfos objRecord))
                    {
                        continue;
                    }

                    DateTime objSeekTime = objSeekToTime.CompareTo(objRecord._objBeginTime) < 0 ? objRecord._objBeginTime : objSeekToTime;
                    // A playing window seeks within its playback with the flag true and no
                    // restart; a stopped one gets the list again, a seek and then a start.
                    if (objWnd.CheckIfPlaying())
                    {
                        objWnd.PushSeekTask(objRecord._objBeginTime, objSeekTime, objRecord._objEndTime, true);
                    }
                    else
                    {
                        // objRecordInfos is not null here, since FindRecordAtOrAfter found a
                        // record in its list.
                        objWnd.SetPlaybackFileList(objRecordInfos.listRecordInfos);
                        objWnd.PushSeekTask(objRecord._objBeginTime, objSeekTime, objRecord._objEndTime, false);
                        objWnd.PushStartTask(nPlaybackPath);
                        SetPathInPlaying();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Stops the windows whose device has no record left (it went offline).
        /// </summary>
        public static void EliminateOffline(ref ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicDevPlaybackFiles)
        {
            try
            {
                if (dicDevPlaybackFiles == null)
                {
                    return;
                }
                // A window stops only when its device is present with a null or empty list;
                // devices absent from the lists are left alone.
                foreach (KeyValuePair<int, DeviceViewKeys> pair in _dicWndDevKeys)
                {
                    if (dicDevPlaybackFiles.TryGetValue(pair.Value, out VMSRecordInfos objRecordInfos) &&
                        (objRecordInfos?.listRecordInfos == null || objRecordInfos.listRecordInfos.Count <= 0) &&
                        _dicPlaybackWnds.TryGetValue(pair.Key, out PlaybackWnd objWnd) && objWnd != null)
                    {
                        // The binding stays in _dicWndDevKeys, so a later time seek can restart
                        // this window once records return; _bIsStoppingAll is not set, so its end
                        // notice is judged by its own flags.
                        objWnd.StopPlaybackThreadWorker(out bool bIsPlaying);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Closes the window playing one device channel.
        /// </summary>
        public static void CloseOnePlayback(string sDevUniqueKey, int nChannel)
        {
            try
            {
                foreach (KeyValuePair<int, PlaybackWnd> pair in _dicPlaybackWnds)
                {
                    if (pair.Value != null && pair.Value.CheckPlayerKeys(sDevUniqueKey, nChannel))
                    {
                        // Stopping and then unbinding makes pause and seek skip this window
                        // afterwards; the stored record lists are kept.
                        pair.Value.StopPlaybackThreadWorker(out bool bIsPlaying);
                        _dicWndDevKeys.TryRemove(pair.Key, out DeviceViewKeys objDeviceViewKeys);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// A window has left its playback. When the last one has played all its records (not a
        /// user stop), the timeline stops too, keeping its time.
        /// </summary>
        public static void NotifyOnePlaybackEnded(int nPlayerChan, bool bIsManualSetQuit, PlaybackPathType nLastPlaybackPath)
        {
            try
            {
                // Every end is logged, including those ignored below.
                LogHelper.WriteLog("Playback window " + nPlayerChan + " ended, path " + nLastPlaybackPath + ", by user " + bIsManualSetQuit);
                // Returns on a user quit, during StopALL, or while another window still plays:
                // with windows 1 and 3 playing, window 1 ending by itself changes nothing.
                if (bIsManualSetQuit || _bIsStoppingAll || IsPlaybackStarted())
                {
                    return;
                }
                // The timeline stop is queued on the application dispatcher instead of running
                // inline; with no Application.Current nothing is queued.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PlaybackControlerView.StopPlaybackTask(false);
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Record spans
        /// <summary>
        /// Earliest begin and latest end of all records; false when there is none. The helper
        /// flag tells whether the time lies between them.
        /// </summary>
        public static bool CheckNextRecordToPlay(ref DateTime objPlayTime, out bool bIsInPlayScope, out DateTime objAvailableMinPlayTime, out DateTime objAvailableMaxPlayTime)
        {
            bIsInPlayScope = false;
            // Min starts at MaxValue and max at MinValue, so the first record replaces both; with
            // no record they stay as set and the method returns false.
            objAvailableMinPlayTime = DateTime.MaxValue;
            objAvailableMaxPlayTime = DateTime.MinValue;
            bool bHasRecord = false;
            try
            {
                // The field is read once into a local, so a StartALL that swaps the lists mid-loop
                // does not change the set being read.
                ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicDevPlaybackFiles = _dicDevPlaybackFiles;
                if (dicDevPlaybackFiles == null)
                {
                    return false;
                }
                foreach (VMSRecordInfos objRecordInfos in dicDevPlaybackFiles.Values)
                {
                    if (objRecordInfos?.listRecordInfos == null)
                    {
                        continue;
                    }
                    foreach (DevPlaybackInfos objRecord in objRecordInfos.listRecordInfos.Values)
                    {
                        // Set only inside the inner loop, so devices with empty lists do not count
                        // as having records.
                        bHasRecord = true;
                        if (objRecord._objBeginTime.CompareTo(objAvailableMinPlayTime) < 0)
                        {
                            objAvailableMinPlayTime = objRecord._objBeginTime;
                        }
                        if (objRecord._objEndTime.CompareTo(objAvailableMaxPlayTime) > 0)
                        {
                            objAvailableMaxPlayTime = objRecord._objEndTime;
                        }
                    }
                }
                // Both ends are inclusive over the overall range: records 09:00 to 10:00 and 11:00
                // to 12:00 give 09:00 to 12:00, and 10:30 counts as in scope though no record
                // holds it.
                bIsInPlayScope = bHasRecord && objPlayTime.CompareTo(objAvailableMinPlayTime) >= 0 && objPlayTime.CompareTo(objAvailableMaxPlayTime) <= 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // After an exception, returns whether any record had been seen by then.
            return bHasRecord;
        }

        /// <summary>
        /// First begin and final end of all records of one device (all its channels), and the end
        /// of the first unbroken span.
        /// </summary>
        public static bool GetUniquePlayTimeSpan(string sDevUniqueKey, out DateTime objFirstBeginTime, out DateTime objFinalEndTime, out DateTime objCurrentEndTime)
        {
            // All three are MinValue when the method returns false.
            objFirstBeginTime = DateTime.MinValue;
            objFinalEndTime = DateTime.MinValue;
            objCurrentEndTime = DateTime.MinValue;
            try
            {
                List<KeyValuePair<DateTime, DateTime>> listSpans = GetDevUniqueSpans(sDevUniqueKey);
                if (listSpans.Count <= 0)
                {
                    return false;
                }
                // The spans are sorted and do not overlap, so the last span holds the latest end:
                // spans 09:00 to 10:00 and 11:00 to 12:00 give first begin 09:00, current end
                // 10:00 and final end 12:00.
                objFirstBeginTime = listSpans[0].Key;
                objCurrentEndTime = listSpans[0].Value;
                objFinalEndTime = listSpans[listSpans.Count - 1].Value;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Unbroken span of the device holding the time; else the next one in the play direction.
        /// With none, both ends are the time itself.
        /// </summary>
        public static void UpdateNVRCurrentUniquePlayTime(bool bIsPlayAsRewind, string sDevUniqueKey, DateTime objPlayTime, out DateTime objCurrentBeginTime, out DateTime objCurrentEndTime)
        {
            // The outputs default to the time itself, which is what the caller gets when no span
            // matches.
            objCurrentBeginTime = objPlayTime;
            objCurrentEndTime = objPlayTime;
            try
            {
                List<KeyValuePair<DateTime, DateTime>> listSpans = GetDevUniqueSpans(sDevUniqueKey);
                KeyValuePair<DateTime, DateTime>? objFound = null;
                foreach (KeyValuePair<DateTime, DateTime> objSpan in listSpans)
                {
                    // A span holding the time, ends included, wins in either direction.
                    if (objPlayTime.CompareTo(objSpan.Key) >= 0 && objPlayTime.CompareTo(objSpan.Value) <= 0)
                    {
                        objFound = objSpan;
                        break;
                    }
                    // Forward play takes the first span starting after the time, which is the
                    // nearest since spans are sorted: with 09:00 to 10:00 and 11:00 to 12:00, a
                    // time of 10:30 gives 11:00 to 12:00.
                    if (!bIsPlayAsRewind && objSpan.Key.CompareTo(objPlayTime) > 0)
                    {
                        objFound = objSpan;
                        break;
                    }
                    if (bIsPlayAsRewind && objSpan.Value.CompareTo(objPlayTime) < 0)
                    {
                        // Rewind does not break here, so each later span that ends before the time
                        // overwrites this one, leaving the nearest earlier span: 10:30 gives 09:00
                        // to 10:00.
                        objFound = objSpan;
                    }
                }
                if (objFound.HasValue)
                {
                    objCurrentBeginTime = objFound.Value.Key;
                    objCurrentEndTime = objFound.Value.Value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True when a record of the device holds the timeline time. Else the next span after it
        /// is handed back, or the end flag when none is left.
        /// </summary>
        public static bool CheckIfNVRAnyChanPlaying(string sDevUniqueKey, int nCurrentChan, DateTime objFormostPlayingTime, ref DateTime objNextPlayTime, ref DateTime objNextEndTime, out bool bIsEndPlayback)
        {
            bIsEndPlayback = false;
            try
            {
                List<KeyValuePair<DateTime, DateTime>> listSpans = GetDevUniqueSpans(sDevUniqueKey);
                foreach (KeyValuePair<DateTime, DateTime> objSpan in listSpans)
                {
                    // The time lies inside a span, ends included; the next-span references are
                    // left untouched.
                    if (objFormostPlayingTime.CompareTo(objSpan.Key) >= 0 && objFormostPlayingTime.CompareTo(objSpan.Value) <= 0)
                    {
                        return true;
                    }
                    // The first span starting after the time is handed back: with 09:00 to 10:00
                    // and 11:00 to 12:00, a time of 10:30 gives next 11:00 and end 12:00, and the
                    // end flag stays false.
                    if (objSpan.Key.CompareTo(objFormostPlayingTime) > 0)
                    {
                        objNextPlayTime = objSpan.Key;
                        objNextEndTime = objSpan.Value;
                        return false;
                    }
                }
                // No span holds or follows the time, which includes a device with no records at
                // all.
                bIsEndPlayback = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            // Also returned after an exception, with the end flag still false.
            return false;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Worker path of the windows for the record source shown in the playback bar.
        /// </summary>
        private static PlaybackPathType GetWndPlaybackPath()
        {
            // This default holds when the playback bar module is not available or shows a source
            // other than the three mapped below.
            PlaybackPathType nPlaybackPath = PlaybackPathType.DevicePlaybackAudioVideo;
            if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
            {
                // Local maps to DevicePlaybackLocal, Cloud to VMSCloudCPURecord and NVR to
                // DevicePlaybackOnlyVideo.
                switch (objPlaybackUICtrlModule._PlaybackPathTypeForShow)
                {
                    case PlaybackPathType.LocalPath:
                        nPlaybackPath = PlaybackPathType.DevicePlaybackLocal;
                        break;
                    case PlaybackPathType.CloudPath:
                        nPlaybackPath = PlaybackPathType.VMSCloudCPURecord;
                        break;
                    case PlaybackPathType.NVRPath:
                        nPlaybackPath = PlaybackPathType.DevicePlaybackOnlyVideo;
                        break;
                }
            }
            return nPlaybackPath;
        }

        /// <summary>
        /// A window has started: the source shown in the playback bar is the one playing, which the
        /// leave and switch notices read.
        /// </summary>
        private static void SetPathInPlaying()
        {
            // Without the playback bar module, nothing is recorded.
            if (PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out PlaybackUICtrlModule objPlaybackUICtrlModule))
            {
                objPlaybackUICtrlModule._PlaybackPathTypeInPlaying = objPlaybackUICtrlModule._PlaybackPathTypeForShow;
            }
        }

        /// <summary>
        /// Record holding the time, else the first one after it.
        /// </summary>
        private static bool FindRecordAtOrAfter(SortedList<DateTime, DevPlaybackInfos> listRecordInfos, DateTime objTime, out DevPlaybackInfos objRecord)
        {
            objRecord = null;
            if (listRecordInfos == null)
            {
                return false;
            }
            // Values come in key order of the sorted list, and the first record whose end is not
            // before the time is chosen: with 09:00 to 10:00 and 11:00 to 12:00, 09:30 gives the
            // first, 10:30 the second and 12:30 none.
            foreach (DevPlaybackInfos objItem in listRecordInfos.Values)
            {
                // Null entries are skipped, and a record ending exactly at the time still counts.
                if (objItem == null || objItem._objEndTime.CompareTo(objTime) < 0)
                {
                    continue;
                }
                objRecord = objItem;
                break;
            }
            return objRecord != null;
        }

        /// <summary>
        /// Records of all channels of one device merged into sorted unbroken spans (begin, end).
        /// </summary>
        private static List<KeyValuePair<DateTime, DateTime>> GetDevUniqueSpans(string sDevUniqueKey)
        {
            List<KeyValuePair<DateTime, DateTime>> listSpans = new List<KeyValuePair<DateTime, DateTime>>();
            // The field is read once into a local, so a concurrent swap of the lists does not
            // change the set being merged.
            ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos> dicDevPlaybackFiles = _dicDevPlaybackFiles;
            if (dicDevPlaybackFiles == null)
            {
                return listSpans;
            }

            List<DevPlaybackInfos> listRecords = new List<DevPlaybackInfos>();
            foreach (KeyValuePair<DeviceViewKeys, VMSRecordInfos> pair in dicDevPlaybackFiles)
            {
                // Every DeviceViewKeys whose _objDevKeysInPlayer carries this unique key matches,
                // so all channels of one device are pooled; null keys and null lists are skipped.
                if (pair.Key?._objDevKeysInPlayer?._sDevUniqueKey != sDevUniqueKey || pair.Value?.listRecordInfos == null)
                {
                    continue;
                }
                listRecords.AddRange(pair.Value.listRecordInfos.Values.Where(objRecord => objRecord != null));
            }

            // Records are sorted by begin so that each one can only extend or follow the last
            // span.
            foreach (DevPlaybackInfos objRecord in listRecords.OrderBy(objRecord => objRecord._objBeginTime))
            {
                int nLast = listSpans.Count - 1;
                // A record starting at or before the last span's end joins that span: 09:00 to
                // 10:00 and then 09:30 to 10:15 give 09:00 to 10:15, then 10:15 to 11:00 joins too
                // because equal counts, and 11:05 to 12:00 opens a new span.
                if (nLast >= 0 && objRecord._objBeginTime.CompareTo(listSpans[nLast].Value) <= 0)
                {
                    // A record that ends inside the last span leaves it unchanged.
                    if (objRecord._objEndTime.CompareTo(listSpans[nLast].Value) > 0)
                    {
                        listSpans[nLast] = new KeyValuePair<DateTime, DateTime>(listSpans[nLast].Key, objRecord._objEndTime);
                    }
                    continue;
                }
                listSpans.Add(new KeyValuePair<DateTime, DateTime>(objRecord._objBeginTime, objRecord._objEndTime));
            }
            return listSpans;
        }
        #endregion
    }
}

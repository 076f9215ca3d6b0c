/*
 * Shows the recorders available for playback as rows of a grid, and lets other code reach that
 * list through static methods. The constructor stores the new instance in a static field, and each
 * static method forwards to that instance or does nothing when there is none. The instance keeps
 * three dictionaries (device key to row view, sequence number to device key, device key to grid
 * row) and passes them by reference to PlaybackDevListHelper to build, uncheck and delete rows.
 * The first time the control becomes visible, it selects recorder channels with a budget of four.
 * GetSelectedDevChans later gathers the checked channels into a numbered search list, passing each
 * recorder the rest of a budget of four.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;


using VMSDatabase.Model.Database;

using EvraVia.Model.Wins;
using EvraVia.Properties;
using EvraVia.Views.DeviceInfoRelated;
using System.Diagnostics.CodeAnalysis;

namespace EvraVia.Views.PlaybackDevList
{
    public partial class NVRPbDevListView : UserControl
    {
        #region variables

        /// <summary>
        /// Set to true once a constructor has finished InitializeComponent without an exception;
        /// nothing here sets it back to false.
        /// </summary>
        public static bool _bIsCreated = ( false );
        /// <summary>
        /// The most recently constructed instance, used by every static method. If
        /// InitializeComponent throws, this keeps its earlier value, which may be null, and the
        /// static methods then return without effect.
        /// </summary>
        private static NVRPbDevListView _objPlaybackDevList = null;

        /// <summary>
        /// Root grid made in InitializeComponent and set as Content; the helper is given it to
        /// place the device rows.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Grid PlaybackDevListView;

        /// <summary>
        /// Recorders in the list by device key, list order to device key, and the list row of
        /// each device.
        /// </summary>
        private ConcurrentDictionary<string, NVRSimpleInfoView> _dicTimeStyleNVRDevs = null;
        /// <summary>
        /// Sequence number to device key. The selection passes walk this dictionary to visit the
        /// devices and skip any key that has no row in _dicTimeStyleNVRDevs.
        /// </summary>
        private ConcurrentDictionary<int, string> _dicPlaybackSequences = null;
        private ConcurrentDictionary<string, RowDefinition> _dicDevInListToRowDef = null;
        /// <summary>
        /// True until the list is first shown.
        /// </summary>
        private bool _bIsFirstShowThisPbList = false;

        #endregion variables

        #region construction function
        /// <summary>
        /// The dictionaries are created before InitializeComponent, so they exist before the
        /// visibility handler it wires up can run. A failure in InitializeComponent goes to
        /// ExceptionHelper and leaves _bIsCreated and the static instance unchanged.
        /// </summary>
        public NVRPbDevListView()
        {
            _dicTimeStyleNVRDevs = new ConcurrentDictionary<string, NVRSimpleInfoView>();
            _dicPlaybackSequences = ( new ConcurrentDictionary<int, string>() );
            _dicDevInListToRowDef = ( new ConcurrentDictionary<string, RowDefinition>() );
            // Arms the one-time selection in HandleShowPlaybackList.
            _bIsFirstShowThisPbList = ( true );

            try
            {
                InitializeComponent();
                _objPlaybackDevList = this;
                _bIsCreated = ( true );
            }
            catch ( Exception ex )
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion  construction function

        #region layout
        /// <summary>
        /// Builds the layout in code: an empty grid as Content, plus the IsVisibleChanged
        /// subscription that drives the first-show selection.
        /// </summary>
        public void InitializeComponent()
        {
            PlaybackDevListView = new Grid();
            Content = PlaybackDevListView;
            IsVisibleChanged += HandleShowPlaybackList;
        }
        #endregion layout

        #region interface function, public

        #region Interface function : down, operate

        /// <summary>
        /// Adds one recorder with nMaxChannel channels to the current static instance; with no
        /// instance the call is dropped. Errors are logged through ExceptionHelper rather than
        /// thrown.
        /// </summary>
        public static void GeneratePlaybackDevList(int nMaxChannel, SDKDefinedDevType nDevType, ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                if (null == _objPlaybackDevList)
                {
                    return;
                }
                _objPlaybackDevList.GenerateDeviceToPlayUI(nMaxChannel, nDevType, ref objDevInfoInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Hands the grid and all three dictionaries by reference to PlaybackDevListHelper; this
        /// method does not update the dictionaries itself.
        /// </summary>
        private void GenerateDeviceToPlayUI(int nMaxChannel, SDKDefinedDevType nDevType, ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                #region Create device
                PlaybackDevListHelper.GenerateNVRToPlaybackList(nMaxChannel, nDevType, ref objDevInfoInDb,
                                                                    ref PlaybackDevListView,
                                                                    ref this._dicPlaybackSequences,
                                                                    ref this._dicTimeStyleNVRDevs,
                                                                    ref this._dicDevInListToRowDef);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns the row view of the recorder with this key. It returns null when no instance
        /// exists, when the key is unknown, or when the lookup throws.
        /// </summary>
        public static NVRSimpleInfoView GetNVRDevicePlaybackWnd(string sDevUniqueKey)
        {
            NVRSimpleInfoView objInfoView = null;

            try
            {
                if (null == _objPlaybackDevList)
                {
                    return null;
                }
                objInfoView = _objPlaybackDevList.HandleGetNVRDevicePlaybackWnd(sDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objInfoView;
        }

        private NVRSimpleInfoView HandleGetNVRDevicePlaybackWnd(string sDevUniqueKey)
        {
            NVRSimpleInfoView objInfoView = null;
            try
            {
                // A null key is rejected before ContainsKey, which throws on a null key.
                if ( (null == sDevUniqueKey) 
                    || (null == _dicTimeStyleNVRDevs) 
                    || (false == _dicTimeStyleNVRDevs.ContainsKey(sDevUniqueKey)) )
                {
                    return null;
                }
                objInfoView = _dicTimeStyleNVRDevs[sDevUniqueKey];
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objInfoView;
        }

        /// <summary>
        /// Passes to the current instance the key that the unchecking should leave alone; with no
        /// instance nothing happens.
        /// </summary>
        public static void UncheckOtherNVRChans(string sUncheckExceptThisDevUniqueKey)
        {
            try
            {
                if (null == _objPlaybackDevList)
                {
                    return;
                }
                _objPlaybackDevList.HandleUncheckOtherNVRChans(sUncheckExceptThisDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void HandleUncheckOtherNVRChans(string sUncheckExceptThisDevUniqueKey)
        {
            try
            {
                if (null == _dicTimeStyleNVRDevs)
                {
                    return;
                }
                // Nothing is done while DialogHelper reports the grid as not enabled.
                if (false == (DialogHelper.IsUIElementEnable(PlaybackDevListView)))
                {
                    return;
                }

                // Dispatcher.Invoke blocks the caller until the helper has run on the grid's
                // thread. It is queued at ApplicationIdle, which ranks below input and rendering
                // work.
                PlaybackDevListView.Dispatcher.Invoke((() =>
                {
                    PlaybackDevListHelper.UncheckOtherNVRChans(sUncheckExceptThisDevUniqueKey,
                                                                ref this.PlaybackDevListView,
                                                                ref this._dicTimeStyleNVRDevs);
                }), DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Renames a recorder row through the current instance; a null key, a null name or no
        /// instance makes it a no-op.
        /// </summary>
        public static void RefreshDevNewName(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                if ((null == sDeviceKey) || (null == sDevNewShowName))
                {
                    return;
                }
                if (null == _objPlaybackDevList)
                {
                    return;
                }

                _objPlaybackDevList.RefreshNameByInfos(sDeviceKey, sDevNewShowName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Null arguments and keys not in the list are ignored. The rename is sent through
        /// Dispatcher.Invoke so it runs on the control's thread whichever thread calls.
        /// </summary>
        public void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                if ((null == sDeviceKey) || (null == sDevNewShowName))
                {
                    return;
                }

                if ( (null == this._dicTimeStyleNVRDevs)
                    || (false == ( this._dicTimeStyleNVRDevs.ContainsKey(sDeviceKey) )) )
                {
                    return;
                }

                this.Dispatcher.Invoke((() =>
                {
                    _dicTimeStyleNVRDevs[sDeviceKey].SetDevNewShowName(sDevNewShowName);
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Removes a recorder from the list through the current instance; no instance means no
        /// effect.
        /// </summary>
        public static void DeleteDeviceInPlayback(string sDeviceKey)
        {
            try
            {
                if (null == _objPlaybackDevList)
                {
                    return;
                }

                _objPlaybackDevList.DeleteDeviceInPlaybackDevExpanderUI(sDeviceKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns -1 for a null key and 0 otherwise, even when the helper fails, because its
        /// errors are caught inside the dispatched delegate.
        /// </summary>
        private int DeleteDeviceInPlaybackDevExpanderUI(string sDeviceKey)
        {
            if (null == sDeviceKey)
            {
                return -1;
            }
            Dispatcher.Invoke((() =>
            {
                try
                {
                    // This view keeps no camera rows, so a null local is passed for the camera
                    // dictionary; anything the helper assigns to it is dropped when the delegate
                    // ends.
                    ConcurrentDictionary<string, DeviceSimpleInfoView> dicTimeStyleIPCDevs = ( null );
                    PlaybackDevListHelper.DeleteDeviceInPlaybackDevExpanderUI(sDeviceKey, 
                                                                                ref this.PlaybackDevListView,
                                                                                ref this._dicPlaybackSequences,
                                                                                ref dicTimeStyleIPCDevs,
                                                                                ref this._dicTimeStyleNVRDevs,
                                                                                ref this._dicDevInListToRowDef);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }));
            return 0;
        }

        /// <summary>
        /// Fills listNeedSearchDeviceList with checked recorder channels numbered from
        /// nIndexInSearch, and reports speed-playback use and the high-CPU channel value. Both
        /// outputs are reset to false and 0 first, so they keep those values when no instance
        /// exists.
        /// </summary>
        public static void GetSelectedDevChans(ref int nIndexInSearch,
                                                ref List<DeviceViewKeys> listNeedSearchDeviceList,
                                                out bool bCanUsePbSpeed, out int nHasHighCPUDevChans)
        {
            nHasHighCPUDevChans = 0;
            bCanUsePbSpeed = false;

            try
            {
                if (null == _objPlaybackDevList)
                {
                    return;
                }
                _objPlaybackDevList.HandleGetSelectedNVRChans(ref nIndexInSearch, ref listNeedSearchDeviceList,
                                                                out bCanUsePbSpeed,
                                                                out nHasHighCPUDevChans);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleGetSelectedNVRChans(ref int nIndexInSearch,
                                                ref List<DeviceViewKeys> listNeedSearchDeviceList,
                                                out bool bCanUsePbSpeed, out int nHasHighCPUDevChans)
        {
            nHasHighCPUDevChans = 0;
            bCanUsePbSpeed = false;
            try
            {
                #region list
                // The caller's list is reused: it is created when null and emptied otherwise, so
                // it holds only this call's channels.
                if (null == listNeedSearchDeviceList)
                {
                    listNeedSearchDeviceList = new List<DeviceViewKeys>();
                }
                else
                {
                    listNeedSearchDeviceList.Clear();
                }
                #endregion

                // nTotalCanUsedChans counts channels accepted so far toward the budget of four.
                // needSearchDevChans is one list shared by every recorder in the loop.
                int nTotalCanUsedChans = 0;
                int nCurChannelCount = 0;
                List<DeviceViewKeys> needSearchDevChans = new List<DeviceViewKeys>();
                foreach (KeyValuePair<int, string> objKeyValue in _dicPlaybackSequences)
                {
                    try
                    {
                        string sResult = objKeyValue.Value;
                        // Sequence entries whose key is empty, or has no recorder row, are
                        // skipped.
                        if ( (StringHelper.IsEmpty(ref sResult)) 
                            || (false == (this._dicTimeStyleNVRDevs.ContainsKey(objKeyValue.Value))))
                        {
                            continue;
                        }
                        // The remaining budget passed to the row. With 3 channels already taken,
                        // the next recorder is passed 1; with 4 taken, it is passed 0.
                        nCurChannelCount = 4 - nTotalCanUsedChans;
                        this._dicTimeStyleNVRDevs[objKeyValue.Value].GetSelectedNVRChilds(nCurChannelCount, 
                                                                                            ref needSearchDevChans,
                                                                                            ref nHasHighCPUDevChans);

                        #region judge
                        // A recorder that yields no channels neither enables speed playback nor
                        // uses any budget.
                        if (needSearchDevChans.Count <= 0)
                        {
                            continue;
                        }
                        #endregion

                        #region Speed playback
                        // Speed playback is allowed if any contributing recorder supports it; once
                        // set, it is not cleared within the call.
                        if (this._dicTimeStyleNVRDevs[objKeyValue.Value].IsCanUseSpeedPlayback())
                        {
                            bCanUsePbSpeed = ( true );
                        }
                        #endregion

                        #region copy to search list
                        // Each key gets the next search index and the caller's counter moves past
                        // it. Starting at nIndexInSearch = 5 with 3 keys gives indexes 5, 6 and 7,
                        // and leaves 8 for the next caller.
                        nTotalCanUsedChans += needSearchDevChans.Count;
                        foreach (DeviceViewKeys objKey in needSearchDevChans)
                        {
                            objKey._nIndexInSearch = nIndexInSearch;
                            listNeedSearchDeviceList.Add(objKey);
                            ++nIndexInSearch;
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // An error for one recorder is logged and the loop moves on to the next.
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion Interface function : down, operate
        #endregion interface function, public

        #region public event response function

        #region UI Response function

        /// <summary>
        /// Acts only on a change that DialogHelperEx.IsUIChgEnableAbilityToTrue accepts, and only
        /// the first time. It then marks recorder channels selected in the sequence dictionary's
        /// enumeration order, which ConcurrentDictionary does not tie to key order.
        /// </summary>
        private void HandleShowPlaybackList(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e))
                {
                }
                else
                {
                    return;
                }

                if (false == _bIsFirstShowThisPbList)
                {
                    return;
                }
                // The flag is cleared before the loop, so a failure inside the loop is not retried
                // on a later show.
                _bIsFirstShowThisPbList = false;
                // SetNVRChildSelected receives this budget by reference, and the loop stops as
                // soon as it is 0 or less.
                int nMaxTryTime = 4;
                List<DeviceViewKeys> listNeedSearchDeviceList = ( new List<DeviceViewKeys>() );
                foreach (KeyValuePair<int, string> objKeyValue in _dicPlaybackSequences)
                {
                    try
                    {
                        if (nMaxTryTime <= 0)
                        {
                            break;
                        }

                        if (false == ( this._dicTimeStyleNVRDevs.ContainsKey(objKeyValue.Value) ))
                        {
                            continue;
                        }

                        this._dicTimeStyleNVRDevs[objKeyValue.Value].SetNVRChildSelected(true, true, ref nMaxTryTime);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion UI Response function
        #endregion public event response function

    };
}

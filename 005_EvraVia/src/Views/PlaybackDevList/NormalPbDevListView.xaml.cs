/*
 * Shows cameras and recorders available for playback in one grid, and exposes it through static
 * methods that forward to the last constructed instance or do nothing when there is none. Cameras
 * are kept as DeviceSimpleInfoView rows and recorders as NVRSimpleInfoView rows, each under its
 * device key. These sit beside a sequence-to-key dictionary and a key-to-grid-row dictionary.
 * PlaybackDevListHelper receives these dictionaries by reference to add rows, delete rows and
 * collect selected channels. The first time the control becomes visible, it makes selections from
 * a budget of four, spending it on cameras before recorder channels.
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

using CyvaRia.SDKHelper;

using VMSDatabase.Model.Database;

using EvraVia.Model.Wins;
using EvraVia.Properties;
using EvraVia.Views.DeviceInfoRelated;
using System.Diagnostics.CodeAnalysis;

namespace EvraVia.Views.PlaybackDevList
{
    public partial class NormalPbDevListView : UserControl
    {
        #region variables

        /// <summary>
        /// Most recent instance, used by every static method here. It is a separate field from the
        /// one in NVRPbDevListView, so the two lists are addressed independently.
        /// </summary>
        private static NormalPbDevListView _objPlaybackDevList = null;

        /// <summary>
        /// Root grid made in InitializeComponent and set as Content; the helper is given it to
        /// place the device rows.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Grid PlaybackDevListView;

        /// <summary>
        /// Cameras and recorders in the list by device key, list order to device key, and the
        /// list row of each device.
        /// </summary>
        private ConcurrentDictionary<string, DeviceSimpleInfoView> _dicTimeStyleIPCDevs = null;
        private ConcurrentDictionary<string, NVRSimpleInfoView> _dicTimeStyleNVRDevs = null;
        /// <summary>
        /// Sequence number to device key for both kinds of device. The first-show passes walk it
        /// and look each key up in the camera or the recorder dictionary.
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
        /// Creates the four dictionaries and arms the first-show flag before InitializeComponent.
        /// InitializeComponent runs outside the try, so an exception from it leaves the constructor
        /// and the static instance is not replaced.
        /// </summary>
        public NormalPbDevListView()
        {
            _dicTimeStyleIPCDevs = ( new ConcurrentDictionary<string, DeviceSimpleInfoView>() );
            _dicTimeStyleNVRDevs = ( new ConcurrentDictionary<string, NVRSimpleInfoView>() );
            _dicPlaybackSequences = ( new ConcurrentDictionary<int, string>() );

            _dicDevInListToRowDef = ( new ConcurrentDictionary<string, RowDefinition>() );
            _bIsFirstShowThisPbList = ( true );

            InitializeComponent();
            try
            {
                _objPlaybackDevList = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion  construction function

        #region layout
        /// <summary>
        /// Code-built layout: an empty grid as Content, plus the IsVisibleChanged handler that
        /// makes the first-show selection.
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
        /// When bIsIPCNotNVR is true, the device is added as a camera from objDevInfoInDb alone,
        /// and nMaxChannel and nDevType are ignored. Otherwise it is added as a recorder with
        /// nMaxChannel channels. With no instance, nothing happens.
        /// </summary>
        public static void GeneratePlaybackDevList(bool bIsIPCNotNVR, int nMaxChannel,
                                                        SDKDefinedDevType nDevType, 
                                                        ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                if (null == _objPlaybackDevList)
                {
                    return;
                }

                if (bIsIPCNotNVR)
                {
                    _objPlaybackDevList.GenerateDeviceToPlayUI(ref objDevInfoInDb);
                }
                else
                {
                    _objPlaybackDevList.GenerateDeviceToPlayUI(nMaxChannel, nDevType,
                                                                ref objDevInfoInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Recorder overload: gives the helper the grid and the sequence, recorder and row
        /// dictionaries; the camera dictionary is not passed.
        /// </summary>
        private void GenerateDeviceToPlayUI(int nMaxChannel, 
                                                     SDKDefinedDevType nDevType,
                                                     ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                #region Create device
                PlaybackDevListHelper.GenerateNVRToPlaybackList(nMaxChannel, nDevType,
                                                                 ref objDevInfoInDb,
                                                                 ref PlaybackDevListView,
                                                                 ref _dicPlaybackSequences,
                                                                 ref _dicTimeStyleNVRDevs,
                                                                 ref _dicDevInListToRowDef);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Camera overload: passes the camera dictionary in place of the recorder one.
        /// </summary>
        private void GenerateDeviceToPlayUI(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                #region Create device
                PlaybackDevListHelper.GenerateIPCToPlaybackList(ref objDevInfoInDb,
                                                                 ref PlaybackDevListView,
                                                                 ref _dicPlaybackSequences,
                                                                 ref _dicTimeStyleIPCDevs,
                                                                 ref _dicDevInListToRowDef);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Runs the helper on the control's thread with the grid and all four dictionaries. It
        /// returns -1 for a null key and 0 otherwise, because helper errors are caught inside the
        /// dispatched delegate.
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
                    PlaybackDevListHelper.DeleteDeviceInPlaybackDevExpanderUI(sDeviceKey,
                                                                                ref PlaybackDevListView,
                                                                                ref _dicPlaybackSequences,
                                                                                ref _dicTimeStyleIPCDevs,
                                                                                ref _dicTimeStyleNVRDevs,
                                                                                ref _dicDevInListToRowDef);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }));

            return 0;
        }

        /// <summary>
        /// Renames a device row through the current instance; a null key, a null name or no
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
        /// Looks in the recorder dictionary first and only then in the camera one, so a key present
        /// in both renames only the recorder row. The rename runs on the caller's thread, with no
        /// Dispatcher.Invoke.
        /// </summary>
        public void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                if ((null == sDeviceKey) || (null == sDevNewShowName))
                {
                    return;
                }

                if ( (null != _dicTimeStyleNVRDevs) 
                    && _dicTimeStyleNVRDevs.ContainsKey(sDeviceKey) )
                {
                    _dicTimeStyleNVRDevs[sDeviceKey].SetDevNewShowName(sDevNewShowName);
                }
                else if ((null != _dicTimeStyleIPCDevs)
                         && _dicTimeStyleIPCDevs.ContainsKey(sDeviceKey))
                {
                    _dicTimeStyleIPCDevs[sDeviceKey].SetDevNewShowName(sDevNewShowName);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Removes a device from the list through the current instance; no instance means no
        /// effect.
        /// </summary>
        public static void DeleteDeviceInPlayback(string sDeviceKey)
        {
            try
            {
                if ( null == _objPlaybackDevList )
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
        /// Forwards to the current instance, which leaves filling listNeedSearchDeviceList and
        /// advancing nIndexInSearch to PlaybackDevListHelper. nHasHighCPUDevChans is set to 0
        /// first, so it has a value when no instance exists.
        /// </summary>
        public static void GetSelectedDevChans(ref int nIndexInSearch,
                                                ref List<DeviceViewKeys> listNeedSearchDeviceList,
                                                out int nHasHighCPUDevChans)
        {
            nHasHighCPUDevChans = 0;
            try
            {
                if (null == _objPlaybackDevList)
                {
                    return;
                }

                _objPlaybackDevList.HandleGetSelectedDevChans(ref nIndexInSearch, ref listNeedSearchDeviceList, out nHasHighCPUDevChans);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns the DevOperateUniqueKey from the database record of the device found by
        /// sDevUniqueKey. It falls back to the given sDevOperateKey when no device is found or the
        /// lookup throws.
        /// </summary>
        private string RefreshDeviceInfos(string sDevUniqueKey, string sDevOperateKey)
        {
            try
            {
                #region judge
                DeviceInfo objDeviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (null == objDeviceInfo)
                {
                    return sDevOperateKey;
                }
                return objDeviceInfo._objBaseInfos._objInfoInDb.DevOperateUniqueKey;
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return sDevOperateKey;
        }

        /// <summary>
        /// The selection logic lives in the helper; this view supplies its sequence and device
        /// dictionaries.
        /// </summary>
        private void HandleGetSelectedDevChans(ref int nIndexInSearch,
                                                ref List<DeviceViewKeys> listNeedSearchDeviceList,
                                                out int nHasHighCPUDevChans)
        {
            nHasHighCPUDevChans = 0;
            try
            {
                PlaybackDevListHelper.HandleGetSelectedDevChans(ref nIndexInSearch, ref listNeedSearchDeviceList,
                                                                 ref _dicPlaybackSequences,
                                                                 ref _dicTimeStyleIPCDevs, ref _dicTimeStyleNVRDevs,
                                                                 out nHasHighCPUDevChans);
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
        /// Runs once, on the first visibility change that DialogHelperEx.IsUIChgEnableAbilityToTrue
        /// accepts, and spends a single budget of four across both passes.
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
                // Cleared before the passes, so later shows never repeat the selection, even if a
                // pass throws.
                _bIsFirstShowThisPbList = false;
                int nMaxTryTime = 4;
                // First pass: checks camera checkboxes in the sequence dictionary's enumeration
                // order.
                foreach (KeyValuePair<int, string> objKeyValue in _dicPlaybackSequences)
                {
                    try
                    {
                        if (nMaxTryTime <= 0)
                        {
                            break;
                        }

                        if (false == ( _dicTimeStyleIPCDevs.ContainsKey(objKeyValue.Value) ))
                        {
                            continue;
                        }

                        _dicTimeStyleIPCDevs[objKeyValue.Value].DeviceNameCheckBox.IsChecked = true;
                        // Each checked camera costs one from the budget; keys that belong to
                        // recorders are skipped in this pass.
                        --nMaxTryTime;
                    }
                    catch (Exception ex)
                    {
                        // A failure on one camera is logged and the next is tried.
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

                List<DeviceViewKeys> listNeedSearchDeviceList = ( new List<DeviceViewKeys>() );
                // Second pass: recorders get the budget the cameras left, passed by reference to
                // SetNVRChildSelected. With 3 cameras checked first only 1 remains; with 4 or
                // more, this pass stops at once.
                foreach (KeyValuePair<int, string> objKeyValue in _dicPlaybackSequences)
                {
                    try
                    {
                        if (nMaxTryTime <= 0)
                        {
                            break;
                        }

                        if (false == ( _dicTimeStyleNVRDevs.ContainsKey(objKeyValue.Value) ))
                        {
                            continue;
                        }

                        _dicTimeStyleNVRDevs[objKeyValue.Value].SetNVRChildSelected(true, true, 
                                                                                       ref nMaxTryTime);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one recorder is logged and the loop continues with the
                        // next.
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

    }
}

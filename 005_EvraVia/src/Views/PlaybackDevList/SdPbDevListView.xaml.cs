/*
 * A WPF user control that keeps the device list for playback and exposes it through static
 * methods, which forward to the instance stored in a static field. The control runs in one of two
 * modes, fixed in the constructor. If the combo selector is visible once the XAML has loaded, it
 * uses a combo list of FileStyleRecordDevKey items. Otherwise it uses a time-format list built in
 * DevListCheckStyleSelector, backed by three dictionaries. Each static entry point returns early
 * when no instance exists, then picks the handler for the current mode, and that handler passes
 * its collections by ref to PlaybackDevListHelper. Exceptions are caught and handed to
 * ExceptionHelper.ExceptionParser instead of propagating.
 */
using CyvaRia.SDKHelper;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Views.DeviceInfoRelated;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.PlaybackDevList
{
    /// <summary>
    /// SdPbDevListView.xaml 的交互逻辑
    /// </summary>
    public partial class SdPbDevListView : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed instance, since each constructor run overwrites it.
        /// While it is null, every static method returns its default (null, false or nothing).
        /// </summary>
        static SdPbDevListView _objSdPbDevListView = null;
        /// <summary>
        /// True selects the time-format list and false selects the combo list. Because the field is
        /// readonly, only the constructor can change it, so the mode cannot switch after
        /// construction.
        /// </summary>
        readonly bool _bUseTimeFmtNotFileFmt = true;
        /// <summary>
        /// Holds the combo-mode device items. HandleLoaded binds them as the combo's ItemsSource,
        /// and the helper edits them through ref when devices are added, renamed or deleted.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        ObservableCollection<FileStyleRecordDevKey> _listComboStyleDevs = null;
        /// <summary>
        /// Holds the time-mode device views, keyed by device unique key. GetIPCSimpleInfoView reads
        /// it, RefreshNameByInfos renames through it, and the helper adds and removes its entries.
        /// </summary>
        ConcurrentDictionary<string, DeviceSimpleInfoView> _dicTimeStyleIPCDevs = null;
        /// <summary>
        /// Holds a time-mode map from int to string. It is passed with the other two time-mode
        /// dictionaries to the helper for building the list, deleting devices and collecting
        /// channels.
        /// </summary>
        ConcurrentDictionary<int, string> _dicPlaybackSequences = null;
        /// <summary>
        /// Maps a device key to a RowDefinition. The helper keeps it in step with the check-style
        /// list when devices are added or deleted.
        /// </summary>
        ConcurrentDictionary<string, RowDefinition> _dicDevInListToRowDef = null;
        public SdPbDevListView()
        {
            try
            {
                // The collections are created before InitializeComponent and before the static
                // field is set, so they already exist once static calls can reach this instance.
                _listComboStyleDevs = new ObservableCollection<FileStyleRecordDevKey>();
                _dicTimeStyleIPCDevs = new ConcurrentDictionary<string, DeviceSimpleInfoView>();
                _dicPlaybackSequences = new ConcurrentDictionary<int, string>();
                _dicDevInListToRowDef = new ConcurrentDictionary<string, RowDefinition>();

                InitializeComponent();

                // Publishing happens only after InitializeComponent succeeds. If that call throws,
                // the catch runs and static calls keep using the previous instance, or none.
                _objSdPbDevListView = this;

                // The mode comes from the combo's Visibility as declared in XAML at construction
                // time. Any later change to its visibility does not affect _bUseTimeFmtNotFileFmt.
                if (DevListComboStyleSelector.Visibility == System.Windows.Visibility.Visible)
                {
                    _bUseTimeFmtNotFileFmt = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns the time-mode view for a device key. The result is null when no instance exists,
        /// when in combo mode, when the key is null or when the key is not in the dictionary.
        /// </summary>
        public static DeviceSimpleInfoView GetIPCSimpleInfoView(string sDevUniqueKey)
        {
            DeviceSimpleInfoView objDeviceSimpleInfoView = null;
            try
            {
                if (null == _objSdPbDevListView)
                {
                    return null;
                }

                objDeviceSimpleInfoView = _objSdPbDevListView.HandleGetIPCSimpleInfoView(sDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objDeviceSimpleInfoView;
        }

        private DeviceSimpleInfoView HandleGetIPCSimpleInfoView(string sDevUniqueKey)
        {
            DeviceSimpleInfoView objDeviceSimpleInfoView = null;
            try
            {
                if (false == _bUseTimeFmtNotFileFmt)
                {
                    return null;
                }

                if ((null == sDevUniqueKey) || (null == _dicTimeStyleIPCDevs) || (false == _dicTimeStyleIPCDevs.ContainsKey(sDevUniqueKey)))
                {
                    return null;
                }

                objDeviceSimpleInfoView = _dicTimeStyleIPCDevs[sDevUniqueKey];
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objDeviceSimpleInfoView;
        }

        #region Initialization
        /// <summary>
        /// Binding happens only in combo mode. Items are shown by their sDevShowName, SelectedValue
        /// reads their nIndex, and the first item is preselected.
        /// </summary>
        private void HandleLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (_bUseTimeFmtNotFileFmt == false)
                {
                    DevListComboStyleSelector.ItemsSource = _listComboStyleDevs;
                    DevListComboStyleSelector.SelectedValuePath = "nIndex";
                    DevListComboStyleSelector.DisplayMemberPath = "sDevShowName";
                    DevListComboStyleSelector.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Adds one database device record to whichever list the current mode uses. A null record
        /// or a missing instance makes this a no-op.
        /// </summary>
        public static void GeneratePlaybackDevList(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                if ((null == _objSdPbDevListView) || (null == objDevInfoInDb))
                {
                    return;
                }

                if (_objSdPbDevListView._bUseTimeFmtNotFileFmt)
                {
                    _objSdPbDevListView.GenerateDevToTimeFmtPbList(ref objDevInfoInDb);
                }
                else
                {
                    _objSdPbDevListView.GenerateDevToComboList(ref objDevInfoInDb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Combo mode: the helper appends or updates the record's entry in _listComboStyleDevs,
        /// which the ComboBox shows through its binding.
        /// </summary>
        private void GenerateDevToComboList(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                PlaybackDevListHelper.GenerateDevToComboList(ref objDevInfoInDb, ref _listComboStyleDevs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Time mode: the helper gets the check-style selector control and all three time-mode
        /// dictionaries by ref, so the list's UI and lookup tables are built together.
        /// </summary>
        private void GenerateDevToTimeFmtPbList(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                PlaybackDevListHelper.GenerateIPCToPlaybackList(ref objDevInfoInDb, ref DevListCheckStyleSelector,
                        ref _dicPlaybackSequences, ref _dicTimeStyleIPCDevs, ref _dicDevInListToRowDef);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region View Device's Info on Option Device Item And Info Window
        /// <summary>
        /// Static rename entry. A null key, a null name or a missing instance makes it return
        /// without doing anything.
        /// </summary>
        public static void RefreshDevNewName(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                if ((null == sDeviceKey) || (null == sDevNewShowName) ||
                    (null == _objSdPbDevListView))
                {
                    return;
                }
                _objSdPbDevListView.RefreshNameByInfos(sDeviceKey, sDevNewShowName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                if ((null == sDeviceKey) || (null == sDevNewShowName))
                {
                    return;
                }

                // Dispatcher.Invoke runs the update synchronously on the control's UI thread, so
                // the caller waits for it. An exception thrown inside the lambda comes back
                // through Invoke and is caught below.
                Dispatcher.Invoke(new Action(() =>
                {
                    // Time mode renames the stored view directly and silently skips unknown keys.
                    // Combo mode lets the helper update the list item and the selector.
                    if (_bUseTimeFmtNotFileFmt)
                    {
                        if ((null == _dicTimeStyleIPCDevs) || (false == _dicTimeStyleIPCDevs.ContainsKey(sDeviceKey)))
                        {
                            return;
                        }
                        _dicTimeStyleIPCDevs[sDeviceKey].SetDevNewShowName(sDevNewShowName);
                    }
                    else
                    {
                        PlaybackDevListHelper.RefreshNameByInfos(sDeviceKey, sDevNewShowName, ref DevListComboStyleSelector, ref _listComboStyleDevs);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region Playback Device operation
        /// <summary>
        /// Removes a device from whichever list the current mode uses. The key is not null-checked
        /// here because both handlers check it themselves.
        /// </summary>
        public static void DeleteDeviceInPlayback(string sDeviceKey)
        {
            try
            {
                if (null == _objSdPbDevListView)
                {
                    return;
                }

                if (_objSdPbDevListView._bUseTimeFmtNotFileFmt)
                {
                    _objSdPbDevListView.HandleDeleteTimeFmtDev(sDeviceKey);
                }
                else
                {
                    _objSdPbDevListView.HandleDelDevFromCombo(sDeviceKey);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDeleteTimeFmtDev(string sDeviceKey)
        {
            if (null == sDeviceKey)
            {
                return;
            }

            // The helper expects a dictionary of NVR views as well. This control keeps none, so it
            // passes a local null.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    ConcurrentDictionary<string, NVRSimpleInfoView> dicNVRSimpleInfoView = null;
                    PlaybackDevListHelper.DeleteDeviceInPlaybackDevExpanderUI(sDeviceKey, ref DevListCheckStyleSelector,
                            ref _dicPlaybackSequences, ref _dicTimeStyleIPCDevs, ref dicNVRSimpleInfoView, ref _dicDevInListToRowDef);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }));
        }

        /// <summary>
        /// Returns -1 only for a null key and 0 otherwise, whether or not the helper found and
        /// removed the device.
        /// </summary>
        private int HandleDelDevFromCombo(string sDeviceKey)
        {
            try
            {
                if (null == sDeviceKey)
                {
                    return -1;
                }

                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        PlaybackDevListHelper.HandleDelDevFromCombo(sDeviceKey, ref _listComboStyleDevs);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return 0;
        }

        #endregion

        #region Playback Search for new playback
        /// <summary>
        /// After this method invoked success, no matter has device need play back, the caller need invoked instance's method 
        /// Finish the work to do when choose device from device list last time.
        /// </summary>
        /// <param name="bIsSharedDevNotSupportPb"></param>
        /// <param name="objDevViewKeys"></param>
        /// <returns></returns>
        public static bool GetComboSelectedDevInfo(out bool bIsSharedDevNotSupportPb, out DeviceViewKeys objDevViewKeys)
        {
            // Out parameters are set first so that they hold defined values on every early return
            // and after a caught exception.
            bIsSharedDevNotSupportPb = false;
            objDevViewKeys = null;
            bool bRet = false;
            try
            {
                if (null == _objSdPbDevListView)
                {
                    return bRet;
                }

                // Fills objDevViewKeys from the combo's current selection. GetDstDevInfo then
                // receives it by ref with true as its first argument.
                _objSdPbDevListView.HandleGetComboSelectedDevInfo(out objDevViewKeys);
                // The return value comes only from GetDstDevInfo; the selected keys may still be
                // set when it returns false, and the cloud storage outputs are discarded.
                bRet = PlaybackDevListHelper.GetDstDevInfo(true, ref objDevViewKeys, out _, out bIsSharedDevNotSupportPb,
                        out bool _, out bool _, out bool _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>
        /// The out parameter cannot be captured inside a lambda, so the UI-thread call writes to a
        /// local, objTempDeviceViewKeys, which is copied out afterwards. The device text passed to
        /// the helper is always empty here.
        /// </summary>
        private void HandleGetComboSelectedDevInfo(out DeviceViewKeys objDevViewKeys)
        {
            objDevViewKeys = null;
            try
            {
                string sWantedToSwitchToDevMac = string.Empty;
                DeviceViewKeys objTempDeviceViewKeys = null;

                // Invoke goes through the combo's own Dispatcher, so the selection is read on the
                // UI thread and is ready before the copy below runs.
                DevListComboStyleSelector.Dispatcher.Invoke(new Action(() =>
                {
                    PlaybackDevListHelper.HandleGetComboSelectedDevInfo(sWantedToSwitchToDevMac, ref DevListComboStyleSelector, 
                            ref _listComboStyleDevs, out objTempDeviceViewKeys);
                }));

                objDevViewKeys = objTempDeviceViewKeys;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Both arguments are passed by ref so that the helper can advance the search index and
        /// append the devices and channels it selects to the caller's list.
        /// </summary>
        public static void GetSelectedDevChans(ref int nIndexInSearch,
                ref List<DeviceViewKeys> listNeedSearchDeviceList)
        {
            try
            {
                if (null == _objSdPbDevListView)
                {
                    return;
                }

                _objSdPbDevListView.HandleGetSelectedDevChans(ref nIndexInSearch, ref listNeedSearchDeviceList);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Looks up the device by unique key and returns its current operate key from the database
        /// info. If the device is not found, the passed key comes back unchanged, so an unknown key
        /// simply echoes sDevOperateKey.
        /// </summary>
        private string RefreshDeviceInfos(string sDevUniqueKey, string sDevOperateKey)
        {
            try
            {
                // If any link in the chain below is null, the exception is logged and the key
                // passed in is returned instead.
                DeviceInfo objDevInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);
                if (null == objDevInfo)
                {
                    return sDevOperateKey;
                }
                //Update the newest Device Operate Token to device
                sDevOperateKey = objDevInfo._objBaseInfos._objInfoInDb.DevOperateUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return sDevOperateKey;
        }

        /// <summary>
        /// The helper walks the time-mode dictionaries to collect the selected channels. The NVR
        /// dictionary is passed as null, and the helper's final out value is discarded.
        /// </summary>
        private void HandleGetSelectedDevChans(ref int nIndexInSearch, ref List<DeviceViewKeys> listNeedSearchDeviceList)
        {
            try
            {
                ConcurrentDictionary<string, NVRSimpleInfoView> dicNVRSimpleInfoView = null;
                PlaybackDevListHelper.HandleGetSelectedDevChans(ref nIndexInSearch, ref listNeedSearchDeviceList,
                                                   ref _dicPlaybackSequences, ref _dicTimeStyleIPCDevs,
                                                   ref dicNVRSimpleInfoView, out _);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}

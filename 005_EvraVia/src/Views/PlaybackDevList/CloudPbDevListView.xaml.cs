/*
 * Keeps a combo box of playback devices bound to an observable collection, and exposes static
 * entry points that forward to the most recently constructed instance of the control. Each static
 * method checks that instance and then calls a private handler. The handlers pass list building,
 * renaming, deletion and lookup to PlaybackDevListHelper, and most of them marshal that work onto
 * the UI thread with Dispatcher.Invoke. The Loaded handler binds the collection and sets a flag;
 * selection changes are ignored until then, after which the chosen device's cloud storage status
 * is passed to the cloud playback expand view.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.PlaybackDevList
{
    /// <summary>
    /// Interaction logic for CloudPbDevListView.xaml
    /// </summary>
    public partial class CloudPbDevListView : UserControl
    {
        #region Fields

        /// <summary>
        /// Static link to the last instance whose InitializeComponent succeeded; every static entry
        /// point returns early while it is null, and if several views are constructed only the last
        /// one is reached.
        /// </summary>
        private static CloudPbDevListView _objPlaybackDevList;

        /// <summary>
        /// Set only at the end of HandleLoaded, so the SelectionChanged raised while binding and
        /// selecting index 0 is ignored by HandleChgDevice.
        /// </summary>
        private bool _bIsLoaded;

        /// <summary>
        /// Devices of the combo list.
        /// </summary>
        private ObservableCollection<FileStyleRecordDevKey> _listComboStyleDevs = null;

        #endregion

        public CloudPbDevListView()
        {
            // Created before InitializeComponent, so the field is never null even if loading the
            // XAML throws.
            _listComboStyleDevs = new ObservableCollection<FileStyleRecordDevKey>();

            try
            {
                InitializeComponent();

                // Assigned only after InitializeComponent returns; if it throws, the static link
                // keeps its previous value.
                _objPlaybackDevList = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DevListComboStyleSelector.ItemsSource = _listComboStyleDevs;
                // These strings name properties of FileStyleRecordDevKey and are resolved by
                // binding at runtime, so renaming those properties breaks the display and selected
                // value without a compile error.
                DevListComboStyleSelector.SelectedValuePath = "nIndex";
                DevListComboStyleSelector.DisplayMemberPath = "sDevShowName";
                DevListComboStyleSelector.SelectedIndex = 0;

                _bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Does nothing until a view exists; the device info is passed by ref straight through to
        /// the helper.
        /// </summary>
        public static void GeneratePlaybackDevList(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                if (_objPlaybackDevList == null) return;

                _objPlaybackDevList.GenerateDevToComboList(ref objDevInfoInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void GenerateDevToComboList(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                // Unlike rename and delete, this call is not wrapped in Dispatcher.Invoke, so it
                // runs on the caller's thread while changing the collection bound to the combo.
                PlaybackDevListHelper.GenerateDevToComboList(ref objDevInfoInDb, ref _listComboStyleDevs);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        internal static void RefreshDevNewName(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                // The public instance method repeats the null check because it can also be called
                // directly.
                if (sDeviceKey == null || sDevNewShowName == null) return;
                if (_objPlaybackDevList == null) return;

                _objPlaybackDevList.RefreshNameByInfos(sDeviceKey, sDevNewShowName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 刷新下拉列表的显示名称
        /// </summary>
        public void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName)
        {
            try
            {
                if (sDeviceKey == null || sDevNewShowName == null) return;

                // Invoke is synchronous, so the caller waits until the helper has updated the
                // combo and list on the UI thread; an exception inside the callback reaches the
                // outer catch.
                Dispatcher.Invoke(() =>
                {
                    PlaybackDevListHelper.RefreshNameByInfos(sDeviceKey, sDevNewShowName, ref DevListComboStyleSelector, ref _listComboStyleDevs);
                });

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public static void DeleteDeviceInPlayback(string sDeviceKey)
        {
            try
            {
                if (_objPlaybackDevList == null) return;

                _objPlaybackDevList.HandleDelDevFromCombo(sDeviceKey);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Returns -1 only for a null key and 0 otherwise, even when the helper fails, because the
        /// inner catch absorbs that failure; the static caller ignores the result.
        /// </summary>
        private int HandleDelDevFromCombo(string sDeviceKey)
        {
            try
            {
                if (sDeviceKey == null) return -1;

                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        PlaybackDevListHelper.HandleDelDevFromCombo(sDeviceKey, ref _listComboStyleDevs);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return 0;
        }

        /// <summary>
        /// Output parameters are set to defaults first (all flags false, index 0, keys null), so
        /// callers get these values when there is no instance or when the lookup throws; the return
        /// value is the helper's result or false.
        /// </summary>
        public static bool GetComboSelectedDevInfo(string sWantedToSwitchToDevMac, out bool bIsReqClourStorageErr, out bool bIsSharedDevNotSupportPb, out bool bIsSupportCloudStorage, out bool bHasStorageOrder, out bool bHasFreeStorageSrvOffer, out int nSelectedIndex, out DeviceViewKeys objDevViewKeys)
        {
            bIsReqClourStorageErr = false;
            bIsSharedDevNotSupportPb = false;
            bIsSupportCloudStorage = false;
            bHasStorageOrder = false;
            bHasFreeStorageSrvOffer = false;
            nSelectedIndex = 0;
            objDevViewKeys = null;
            bool bRet = false;

            try
            {
                if (_objPlaybackDevList == null) return bRet;

                //处理获取当前选中的设备信息
                _objPlaybackDevList.HandleGetComboSelectedDevInfo(sWantedToSwitchToDevMac, out nSelectedIndex, out objDevViewKeys);

                //检测选中具体设备是否存在云录像服务请求异常
                bRet = PlaybackDevListHelper.GetDstDevInfo(false, ref objDevViewKeys, out bIsReqClourStorageErr, out bIsSharedDevNotSupportPb, out bIsSupportCloudStorage, out bHasStorageOrder, out bHasFreeStorageSrvOffer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        private void HandleGetComboSelectedDevInfo(string sWantedToSwitchToDevMac, out int nSelectedIndex, out DeviceViewKeys objDevViewKeys)
        {
            // Locals are needed because out parameters cannot be captured inside the lambda passed
            // to Invoke.
            DeviceViewKeys objTempDeviceViewKeys;
            int nTempSelectedIndex;

            nSelectedIndex = 0;
            objDevViewKeys = null;

            try
            {
                nTempSelectedIndex = 0;
                objTempDeviceViewKeys = null;

                // SelectedIndex is read inside the same UI-thread callback, after the helper has
                // run, so it reflects any selection change the helper made to the combo passed by
                // ref.
                DevListComboStyleSelector.Dispatcher.Invoke(() =>
                {
                    PlaybackDevListHelper.HandleGetComboSelectedDevInfo(sWantedToSwitchToDevMac, ref DevListComboStyleSelector, ref _listComboStyleDevs, out objTempDeviceViewKeys);
                    nTempSelectedIndex = DevListComboStyleSelector.SelectedIndex;
                });

                // Copied only after Invoke returns; if it throws, the outputs keep 0 and null.
                nSelectedIndex = nTempSelectedIndex;
                objDevViewKeys = objTempDeviceViewKeys;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// With no instance, the outputs stay a null queue and index 0.
        /// </summary>
        public static void GetAllComboDevInfosUI(out int nSelectedDevIndex, out ConcurrentQueue<DeviceViewKeys> queueDevKeys)
        {
            queueDevKeys = null;
            nSelectedDevIndex = 0;

            try
            {
                if (_objPlaybackDevList == null) return;

                _objPlaybackDevList.HandleGetAllComboDevInfos(out nSelectedDevIndex, out queueDevKeys);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void HandleGetAllComboDevInfos(out int nSelectedDevIndex, out ConcurrentQueue<DeviceViewKeys> queueDevKeys)
        {
            queueDevKeys = null;
            nSelectedDevIndex = 0;

            try
            {
                // An empty or null list yields a null queue rather than an empty one, so callers
                // must test for null.
                if (_listComboStyleDevs == null || _listComboStyleDevs.Count <= 0) return;

                queueDevKeys = new ConcurrentQueue<DeviceViewKeys>();
                // The combo is read here without Dispatcher.Invoke, unlike the other handlers, so
                // this call has to come from the UI thread.
                nSelectedDevIndex = DevListComboStyleSelector.SelectedIndex;

                foreach (FileStyleRecordDevKey objFileStyleRecordDevKey in _listComboStyleDevs)
                {
                    // A failure on one device is logged and only that device is skipped; the queue
                    // otherwise follows combo order.
                    try
                    {
                        DeviceViewKeys objDeviceViewKeys = new DeviceViewKeys();
                        // Only the unique key is copied; GetDstDevInfo fills the remaining keys,
                        // and its status flags are discarded.
                        objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey = objFileStyleRecordDevKey.sDevUniqueKey;

                        //检测选中具体设备是否存在云录像服务请求异常
                        PlaybackDevListHelper.GetDstDevInfo(false, ref objDeviceViewKeys, out bool _, out bool _, out bool _, out bool _, out bool _);

                        queueDevKeys.Enqueue(objDeviceViewKeys);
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

        private void HandleChgDevice(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!_bIsLoaded) return;

                // If the lookup reports false, for example before any instance exists, the expand
                // view is not switched.
                if (!GetComboSelectedDevInfo(string.Empty, out bool bIsReqClourStorageErr, out bool bIsSharedDevNotSupportPb, out bool bIsSupportCloudStorage, out bool bHasStorageOrder, out bool bHasFreeStorageSrvOffer, out int nSelectedIndex, out DeviceViewKeys objDevViewKeys)) return;

                // The flags, index and keys from the lookup are forwarded unchanged so the cloud
                // playback view can jump to the newly selected device's latest record date.
                MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar.CloudPlaybackExpandView.SwitchToDevLatestRecordDate(bIsReqClourStorageErr, bIsSharedDevNotSupportPb, bIsSupportCloudStorage, bHasStorageOrder, bHasFreeStorageSrvOffer, nSelectedIndex, ref objDevViewKeys);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using DeviceDefines = CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.DevManagerChildViews
{
    /// <summary>
    /// Channel manager page of the NVR device manager: lists the cameras the recorder has added,
    /// one row per channel. Written from DeviceManagerView's calls (InitView, HandleDevChannelSettings).
    /// </summary>
    public partial class DevChannelManager : UserControl
    {
        #region Members

        /// <summary>
        /// Device Monitor params
        /// </summary>
        private SetupViewDevParams _objDevParams;

        /// <summary>
        /// Device Monitor Setup params
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// Rows bound to the channel list
        /// </summary>
        private readonly ObservableCollection<NVRChanPairStatus> _listNVRChanStatus = new ObservableCollection<NVRChanPairStatus>();

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public DevChannelManager()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Stores the shared params and shows one empty row per device channel.
        /// </summary>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;

                _listNVRChanStatus.Clear();
                int nDevChannels = _objDevParams._objDeviceInfo._objBaseInfos.GetDevChannels();
                for (int i = 0; i < nDevChannels; i++)
                {
                    _listNVRChanStatus.Add(new NVRChanPairStatus { Channel = i + 1, IsAdded = false, Mac = string.Empty });
                }
                DevChannelList.ItemsSource = _listNVRChanStatus;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Reads the recorder's added camera list and fills the rows; the page has nothing to save.
        /// </summary>
        public void HandleDevChannelSettings(ref int nResult, ref string sNotification)
        {
            try
            {
                int nSDKCmdResult = 0;
                DeviceDefines.NVRSearchedIPCList objSearchedOnlineList = new DeviceDefines.NVRSearchedIPCList();
                DeviceDefines.NVRSearchedIPCList objSearchedAddedList = new DeviceDefines.NVRSearchedIPCList();
                DevSetBasicBusiness.HandleGetAddedIPCList(ref nResult, ref nSDKCmdResult, ref sNotification, in _objDevParams,
                    ref objSearchedOnlineList, ref objSearchedAddedList);
                if (0 != nResult || null == objSearchedAddedList || null == objSearchedAddedList.list)
                {
                    return;
                }

                Dispatcher.Invoke(() =>
                {
                    foreach (NVRChanPairStatus objRow in _listNVRChanStatus)
                    {
                        objRow.IsAdded = false;
                        objRow.Mac = string.Empty;
                        objRow.objChildNodeInfos = null;
                    }
                    foreach (DeviceDefines.NorvenixNVRChildNode objNode in objSearchedAddedList.list)
                    {
                        // Node channels are zero-based; row i shows channel i + 1.
                        if (objNode.channel < 0 || objNode.channel >= _listNVRChanStatus.Count)
                        {
                            continue;
                        }
                        _listNVRChanStatus[objNode.channel].IsAdded = true;
                        _listNVRChanStatus[objNode.channel].Mac = objNode.mac;
                        _listNVRChanStatus[objNode.channel].objChildNodeInfos = objNode;
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Refresh button: queues a read of the channel list.
        /// </summary>
        private void HandleManualGetDevList(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceManagerView.DoTaskManagePatcher(DeviceSetupMenu.NVRIPCamera, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

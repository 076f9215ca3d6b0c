/*
 * Code-behind for one device group in the live device list. It keeps the group header (name and
 * device count) in step with a panel of device tiles and with two maps keyed by device unique key,
 * one to the tile and one to the device name. Tiles arrive either newly built by CreateDevTile or
 * handed over from another group by DeleteDeviceInLive. GenerateDevToGroupView inserts them at an
 * index, updates the maps and DevGroupModule's device-to-group map, and can write the group's
 * order to the database through RefreshGroupIndexToDatabase. Panel changes go through
 * Dispatcher.Invoke, so the public methods can be called from worker threads. Header mouse events
 * use MainWindow's shared drag state to reorder groups or to move a device into this group, and a
 * double click opens an inline rename that is checked before it is saved.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Defines;
using EvraVia.Model.Database;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.LiveExpandBar;
using EvraVia.ViewsModule.DeviceUIModule;
using VMSDatabase.Model.Database;

#endregion

namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// One device group of the live device list: header (expand, drag to reorder, drop a device on it)
    /// and the device tiles of the group, in their order in the group.
    /// </summary>
    public partial class DevGroupInfoView : UserControl
    {
        #region Fields

        /// <summary>
        /// Group name as kept in the database (id 0 shows the localized default name).
        /// </summary>
        public string _sGroupName = string.Empty;

        /// <summary>
        /// Group id in the database (create time ticks; 0 default group, 1 local-to-cloud group).
        /// </summary>
        public long _nGroupIDInDb = VMSViewDefines._nDefaultDevGroupID;

        /// <summary>
        /// The last known expanded state. HandleGroupExpandChanged compares against it, so only
        /// real changes reach the database.
        /// </summary>
        private bool _bIsExpanded = true;

        /// <summary>
        /// {devUniqueKey, tile} of the devices in this group.
        /// </summary>
        private ConcurrentDictionary<string, UIElement> _dicDevUIElement = new ConcurrentDictionary<string, UIElement>();

        /// <summary>
        /// {devUniqueKey, device name} handed out by GetDevList.
        /// </summary>
        private ConcurrentDictionary<string, string> _dicDevList = new ConcurrentDictionary<string, string>();

        #endregion

        #region Construction

        public DevGroupInfoView(string sGroupName, long nGroupIDInDb, bool bIsExpanded)
        {
            try
            {
                InitializeComponent();

                // A null name becomes empty, so the header and the rename comparison never see
                // null.
                _sGroupName   = sGroupName ?? string.Empty;
                _nGroupIDInDb = nGroupIDInDb;
                _bIsExpanded  = bIsExpanded;

                // If setting IsExpanded raises the Expanded or Collapsed handler, that handler
                // finds the state unchanged and writes nothing.
                DevGroupExpander.IsExpanded = _bIsExpanded;
                RefreshGroupUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Refreshes the header: group name and device count.
        /// </summary>
        public void RefreshGroupUI()
        {
            try
            {
                // Invoke runs synchronously on the UI thread, so the header is current when the
                // call returns, even when the caller is a worker thread.
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The default group always shows the localized default name, whatever
                        // _sGroupName holds.
                        DevGroupNameText.Text  = (_nGroupIDInDb == VMSViewDefines._nDefaultDevGroupID) ? LanguageDefines._sDefaultGroupName : _sGroupName;
                        // The count is the number of tiles in the panel; three tiles show (3).
                        DevGroupCountText.Text = "(" + DevGroupChildList.Children.Count + ")";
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
        }

        /// <summary>
        /// The devices of this group, keyed by device unique key.
        /// </summary>
        public ConcurrentDictionary<string, string> GetDevList()
        {
            // The live map is returned rather than a copy, so the caller sees later additions and
            // removals.
            return _dicDevList;
        }

        /// <summary>
        /// Removes every tile from the group (the tiles themselves are not disposed).
        /// </summary>
        public void ClearChildsInGroup()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The panel and both maps are cleared in the same UI-thread call so they
                        // stay in step; DevGroupModule's device-to-group map is not touched here.
                        DevGroupChildList.Children.Clear();
                        _dicDevUIElement.Clear();
                        _dicDevList.Clear();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
                // Runs after the clear, so the count reads (0).
                RefreshGroupUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Creates the tile of one device and places it at nGenerateToIndex of this group.
        /// </summary>
        public void GenerateOneDevToGroupView(bool   bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                              bool   bIsFromLocalToCloudGroup,
                                              int    nGenerateToIndex,
                                              string sDevUniqueKey)
        {
            try
            {
                DeviceInfoWnd    objDevInfo      = null;
                NVRDeviceInfoWnd objNVRDevInfo   = null;
                UIElement        objDevUIElement = null;
                bool bIsOperateAtRebuildGroupTree = true;

                // No tile is passed in, so a new one is built. The index is a local copy, and the
                // advanced value is not returned to this method's caller. No replace target is
                // given, so the tile goes at nGenerateToIndex.
                GenerateDevToGroupView(bIsLastOneDeviceToRefreshGroupIndexToDatabase, bIsFromLocalToCloudGroup,
                                       bIsOperateAtRebuildGroupTree, sDevUniqueKey, ref nGenerateToIndex,
                                       ref objDevInfo, ref objNVRDevInfo, ref objDevUIElement, string.Empty);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Places a device tile into this group: the tile taken out of another group (objDevUIElement),
        /// or a new one. It goes at the place of sOriginalDeviceNeedReplaceTo when that device is here,
        /// else at nGenerateToIndex, which then moves one on for the next device.
        /// The last device of a move writes the group's order to the database.
        /// </summary>
        public void GenerateDevToGroupView(bool                 bIsLastOneDeviceToRefreshGroupIndexToDatabase,
                                           bool                 bIsLocalToCloudDevice,
                                           bool                 bIsOperateAtRebuildGroupTree,
                                           string               sDevUniqueKey,
                                           ref int              nGenerateToIndex,
                                           ref DeviceInfoWnd    objDevInfo,
                                           ref NVRDeviceInfoWnd objNVRDevInfo,
                                           ref UIElement        objDevUIElement,
                                           string               sOriginalDeviceNeedReplaceTo)
        {
            try
            {
                // An empty key adds nothing and leaves all ref arguments as they were.
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }

                // The tile to place is the first non-null of objDevUIElement, objDevInfo and
                // objNVRDevInfo; when all three are null, a new tile is built on the UI thread.
                UIElement objTile = objDevUIElement ?? (UIElement)objDevInfo ?? objNVRDevInfo;
                int nIndex = nGenerateToIndex;
                // GetDevList hands the device names to the add-group dialog.
                DevInfoInDb objDevInfoInDb = null;
                // The name lookup runs before the UI call; a device that is not found, or has no
                // name, falls back to its key as its name.
                CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey)?.GetDevInfoInDb(ref objDevInfoInDb);
                string sDevName = (objDevInfoInDb == null || StringHelper.IsEmpty(objDevInfoInDb.Name)) ? sDevUniqueKey : objDevInfoInDb.Name;

                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The tile is built inside the UI call because WPF elements belong to the
                        // thread that creates them.
                        if (objTile == null)
                        {
                            objTile = CreateDevTile(bIsLocalToCloudDevice, sDevUniqueKey);
                        }
                        if (objTile == null)
                        {
                            // Returning here leaves nIndex unchanged, so the caller's index does
                            // not advance.
                            return;
                        }

                        // A device shows once per group: an older tile of the same key gives way.
                        if (_dicDevUIElement.TryRemove(sDevUniqueKey, out UIElement objOldTile)
                            && objOldTile != null && objOldTile != objTile)
                        {
                            DevGroupChildList.Children.Remove(objOldTile);
                        }
                        // Removing the tile first turns re-placing a tile that is already in this
                        // panel into a move, so it never sits in the panel twice.
                        DevGroupChildList.Children.Remove(objTile);

                        if (!StringHelper.IsEmpty(ref sOriginalDeviceNeedReplaceTo)
                            && _dicDevUIElement.TryGetValue(sOriginalDeviceNeedReplaceTo, out UIElement objReplaceTo)
                            && objReplaceTo != null)
                        {
                            // The target's index is read after the removals, so the tile lands
                            // just before that device and pushes it one place on.
                            nIndex = DevGroupChildList.Children.IndexOf(objReplaceTo);
                        }
                        // An index outside 0..Count appends at the end. This includes -1 from a
                        // target that is no longer in the panel; with 4 tiles, index 7 also
                        // becomes 4.
                        if (nIndex < 0 || nIndex > DevGroupChildList.Children.Count)
                        {
                            nIndex = DevGroupChildList.Children.Count;
                        }

                        DevGroupChildList.Children.Insert(nIndex, objTile);
                        _dicDevUIElement[sDevUniqueKey] = objTile;
                        _dicDevList[sDevUniqueKey]      = sDevName;
                        // In a batch the next device goes right after this one: a tile placed at 2
                        // hands back 3.
                        nIndex = nIndex + 1;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });

                // nIndex is written back only after Invoke returns, because the lambda sets it on
                // the UI thread.
                nGenerateToIndex = nIndex;
                objDevUIElement  = objTile;
                // The as casts hand the tile back through its typed ref as well, giving null for
                // the type it is not.
                objDevInfo       = objTile as DeviceInfoWnd;
                objNVRDevInfo    = objTile as NVRDeviceInfoWnd;

                // Records this group as the device's group in DevGroupModule's map, which is done
                // even when the device was already here.
                DevGroupModule.UpdateDevToGroupIDMap(sDevUniqueKey, _nGroupIDInDb);
                RefreshGroupUI();

                // Only the device marked last writes the order, so a batch of n devices writes
                // once instead of n times.
                if (bIsLastOneDeviceToRefreshGroupIndexToDatabase)
                {
                    RefreshGroupIndexToDatabase();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Takes the tile of sDeviceKey out of this group and hands it back (for a move to another group).
        /// </summary>
        public void DeleteDeviceInLive(bool                 bIsRefreshGroupIndexToDatabase,
                                       string               sDeviceKey,
                                       out DeviceInfoWnd    objDevInfo,
                                       out NVRDeviceInfoWnd objNVRDevInfo,
                                       out UIElement        objDevUIElement)
        {
            objDevInfo      = null;
            objNVRDevInfo   = null;
            objDevUIElement = null;

            try
            {
                // A key that is not in this group returns with all three outputs null, which the
                // caller can detect through objDevUIElement.
                if (StringHelper.IsEmpty(ref sDeviceKey)
                    || !_dicDevUIElement.TryRemove(sDeviceKey, out UIElement objTile))
                {
                    return;
                }
                // Both maps drop the key before the panel changes.
                _dicDevList.TryRemove(sDeviceKey, out _);

                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The tile is only taken out of the panel, not disposed, so the caller can
                        // place the same instance in another group.
                        DevGroupChildList.Children.Remove(objTile);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });

                objDevUIElement = objTile;
                objDevInfo      = objTile as DeviceInfoWnd;
                objNVRDevInfo   = objTile as NVRDeviceInfoWnd;

                RefreshGroupUI();

                // When asked, the remaining devices are renumbered 0..n-1 in panel order, closing
                // the gap left by the removed tile.
                if (bIsRefreshGroupIndexToDatabase)
                {
                    RefreshGroupIndexToDatabase();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// New tile for a device: NVRs get the NVR tile, the local-to-cloud group its own tiles.
        /// </summary>
        private UIElement CreateDevTile(bool bIsLocalToCloudDevice, string sDevUniqueKey)
        {
            UIElement objTile = null;
            try
            {
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                DeviceInfo objDeviceInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(sDevUniqueKey);
                // Through ?. the test is also true when the device is not found, so a missing
                // device and a null flags result are logged the same way and give a null tile.
                if (objDeviceInfo?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                {
                    LogHelper.WriteLog(1, new object[] { "DevGroupInfoView: device not found to Gen-UI ", sDevUniqueKey });
                    return objTile;
                }

                // Every device type other than NVR gets the plain device tile.
                bool bIsNVR = objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_NVR;
                if (bIsLocalToCloudDevice)
                {
                    // Local-to-cloud tiles are not registered in the live lists, unlike the two
                    // tile kinds below.
                    objTile = bIsNVR ? (UIElement)new LocalToCloudNVRWnd(ref sDevUniqueKey) : new LocalToCloudDevWnd(ref sDevUniqueKey);
                }
                else if (bIsNVR)
                {
                    // The NVR tile takes its status module from its DataContext when loaded.
                    NVRDeviceInfoWnd objNVRTile = new NVRDeviceInfoWnd(ref sDevUniqueKey)
                    {
                        DataContext = new CyvaRia.StreamPlayer.DevWndHelper.DeviceUIStatusModule()
                    };
                    // Registered so status, rename and delete reach it and its channels find it.
                    LiveDevListModule.AddOneDevToLiveNVRList(sDevUniqueKey, ref objNVRTile);
                    objTile = objNVRTile;
                }
                else
                {
                    DeviceInfoWnd objIPCTile = new DeviceInfoWnd(ref sDevUniqueKey, 0U);
                    // Plain device tiles are registered in the IPC list and NVR tiles in the NVR
                    // list.
                    LiveDevListModule.AddOneDevToLiveIPCList(sDevUniqueKey, ref objIPCTile);
                    objTile = objIPCTile;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return objTile;
        }

        /// <summary>
        /// Writes this group's id and each device's place in it to the device records.
        /// </summary>
        private void RefreshGroupIndexToDatabase()
        {
            try
            {
                List<string> listDevKeys = new List<string>();
                // Keys are gathered in panel order by finding, for each child, the map entry that
                // holds that same element. A panel of A, B, C gives indices A 0, B 1, C 2, and a
                // child with no entry is skipped.
                Dispatcher.Invoke(() =>
                {
                    foreach (UIElement objChild in DevGroupChildList.Children)
                    {
                        foreach (KeyValuePair<string, UIElement> objPair in _dicDevUIElement)
                        {
                            if (objPair.Value == objChild)
                            {
                                listDevKeys.Add(objPair.Key);
                                break;
                            }
                        }
                    }
                });

                List<DevInfoInDb> listDevInfos = new List<DevInfoInDb>();
                for (int i = 0; i < listDevKeys.Count; i++)
                {
                    DevInfoInDb objDevInfoInDb = null;
                    CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(listDevKeys[i])?.GetDevInfoInDb(ref objDevInfoInDb);
                    // A device with no database record is left out of the write, and the others
                    // keep their panel positions as indices.
                    if (objDevInfoInDb == null)
                    {
                        continue;
                    }
                    objDevInfoInDb.DevGroupID    = _nGroupIDInDb;
                    objDevInfoInDb.DevGroupIndex = i;
                    listDevInfos.Add(objDevInfoInDb);
                }

                // Nothing is written when no device had a record.
                if (listDevInfos.Count > 0)
                {
                    ViewsModule.DeviceInfoModule.DeviceInfosModuleEx.FindNModifyDevGroupRelated(ref listDevInfos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Event handlers

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The header is refreshed again on load, covering tiles added before the control was
            // shown.
            RefreshGroupUI();
        }

        private void HandleGroupExpanded(object sender, RoutedEventArgs e)
        {
            HandleGroupExpandChanged(true);
        }

        private void HandleGroupCollapsed(object sender, RoutedEventArgs e)
        {
            HandleGroupExpandChanged(false);
        }

        /// <summary>
        /// Keeps the group's expanded state in the database.
        /// </summary>
        private void HandleGroupExpandChanged(bool bIsExpanded)
        {
            try
            {
                // Equal states return early, which also absorbs any event raised when the
                // constructor sets IsExpanded.
                if (_bIsExpanded == bIsExpanded)
                {
                    return;
                }
                _bIsExpanded = bIsExpanded;
                DevGroupUniqueModule.UpdateIsExpandedByID(bIsExpanded, _nGroupIDInDb);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// A press on the header starts dragging this group.
        /// </summary>
        private void HandleGroupHeaderLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A double click on the header of a user group starts renaming it.
                if (e.ClickCount == 2 && _nGroupIDInDb != VMSViewDefines._nDefaultDevGroupID
                    && _nGroupIDInDb != VMSViewDefines._nLocalToCloudDevGroupID)
                {
                    DevGroupNameEdit.Text = _sGroupName;
                    DevGroupNameText.Visibility = Visibility.Collapsed;
                    DevGroupNameEdit.Visibility = Visibility.Visible;
                    DevGroupNameEdit.Focus();
                    DevGroupNameEdit.SelectAll();
                    // Marking the event handled stops it from going on to other handlers, and no
                    // drag is started.
                    e.Handled = true;
                    return;
                }
                // The group id is stored before the drag type; HandleGroupHeaderLeftButtonUp reads
                // both on release.
                MainWindow.HandleSetGroupIdInDragging(_nGroupIDInDb);
                MainWindow.HandleSetDragViewUI(DragSourceType.LiveGroupUI);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// A release on the header drops what is dragged: a group takes this group's place in the
        /// order; a device tile moves into this group.
        /// </summary>
        private void HandleGroupHeaderLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragSourceType nDragSourceType = MainWindow.GetDragViewType();
                if (nDragSourceType == DragSourceType.LiveGroupUI)
                {
                    long nGroupIdInDragging = MainWindow.GetGroupIdInDragging();
                    // A negative id means no group is being dragged, and dropping a group on its
                    // own header does nothing.
                    if (nGroupIdInDragging >= 0 && nGroupIdInDragging != _nGroupIDInDb)
                    {
                        // This group's id is the target; afterwards the expand view refreshes the
                        // group order shown.
                        DevGroupModule.MoveSelectedGroupToNewGroupIndex(_nGroupIDInDb);
                        LiveExpandView._objLiveExpandView?.UpdateDevGroupUIShowIndex();
                    }
                }
                else if (nDragSourceType == DragSourceType.LiveDeviceWnd)
                {
                    // The dragged device is handed to DevGroupModule together with this group's
                    // id.
                    DevGroupModule.HandleDragDeviceToGroupUI(0, _nGroupIDInDb, string.Empty);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // The drag state is reset in finally, so a failed drop still ends the drag; -1 is
                // the no-group value tested above.
                MainWindow.HandleSetGroupIdInDragging(-1);
                MainWindow.HandleSetDragViewUI(DragSourceType.None);
                MainWindow.HandleResetDragVideoUI();
            }
        }

        private void HandleGroupNameEditKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    HandleRenameGroup();
                }
                else if (e.Key == Key.Escape)
                {
                    // Escape restores the old name, so HandleRenameGroup sees no change and only
                    // hides the editor.
                    DevGroupNameEdit.Text = _sGroupName;
                    HandleRenameGroup();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleGroupNameEditLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus also ends an edit. After Enter or Escape the editor is already hidden,
            // so this second call returns at once.
            HandleRenameGroup();
        }

        /// <summary>
        /// Ends the rename: the same checks as a new group (name, length 20, no other group of that
        /// name), then the database, the group map and the header take the new name.
        /// </summary>
        private void HandleRenameGroup()
        {
            try
            {
                // The visibility check means the rename runs once per edit, whichever of Enter,
                // Escape or focus loss comes first.
                if (DevGroupNameEdit.Visibility != Visibility.Visible)
                {
                    return;
                }
                DevGroupNameEdit.Visibility = Visibility.Collapsed;
                DevGroupNameText.Visibility = Visibility.Visible;

                // Only trailing spaces are trimmed, and an empty or unchanged name just closes the
                // editor.
                string sNewGroupName = DevGroupNameEdit.Text.TrimEnd();
                if (StringHelper.IsEmpty(ref sNewGroupName) || sNewGroupName == _sGroupName)
                {
                    return;
                }
                // The name is checked against a limit of 20 with the group title text; a name that
                // fails keeps the old name, and the editor stays closed.
                if (!CynoNia.Model.Others.TextCommonValidationRule.CheckLengthOnlyRegex(true, sNewGroupName, LanguageDefines._objGroupTitle.ToString(), 20))
                {
                    return;
                }
                // A name already used by another group stops the rename and shows a notification
                // instead.
                if (DevGroupUniqueModule.CheckIfGroupExists(sNewGroupName, _nGroupIDInDb, out _))
                {
                    ViewsModule.NotificationViewModule.TranslateMsgToNotify(VMSTaskType.GenerateDevListTask, LanguageDefines._objGroupExists.ToString());
                    return;
                }
                // The old name goes along with the new one, and _sGroupName changes only after the
                // update call has returned.
                DevGroupModule.UpdateGroupNameByID(_sGroupName, sNewGroupName, _nGroupIDInDb);
                _sGroupName = sNewGroupName;
                RefreshGroupUI();
                // The header shows the new name first, and then the expand view refreshes the
                // group order shown.
                LiveExpandView._objLiveExpandView?.UpdateDevGroupUIShowIndex();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
    }
}

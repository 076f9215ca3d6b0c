/*
 * Static helpers that keep a playback device list in step across several collections the caller
 * owns. These are a WPF Grid holding one view per IPC or NVR device, dictionaries from device key
 * to view and to RowDefinition, and a sequence map from an increasing int to device key that sets
 * each device's turn in the search order. Devices are added or replaced through the
 * Generate...ToPlaybackList methods and unregistered and collapsed by
 * DeleteDeviceInPlaybackDevExpanderUI. HandleGetSelectedDevChans reads their checked state to
 * build a search list of at most four entries. A second path keeps an ObservableCollection bound
 * to a ComboBox, and GetDstDevInfo fills a DeviceViewKeys from the device store and reports its
 * cloud storage and online state. Each method wraps its body in a try block whose catch hands the
 * exception to ExceptionHelper.ExceptionParser.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CynoNia.Defines;
using CyvaRia.SDKHelper;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.Views.DeviceInfoRelated;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Model.WinApi;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.PlaybackDevList
{
    /// <summary>
    /// Holds no state of its own; every grid, dictionary and list it edits belongs to the caller
    /// and is passed in, so all methods act on the same collections the caller holds.
    /// </summary>
    class PlaybackDevListHelper
    {
        /// <summary>
        /// Appends an NVR view to the bottom of the grid when its DevMapUniqueKey is new, or swaps
        /// a freshly built view into the old one's grid slot when the key is already listed.
        /// </summary>
        public static void GenerateNVRToPlaybackList(int nMaxChannel,
            SDKDefinedDevType nDevType,
            ref DevInfoInDb objDevInfoInDb,
            ref Grid objDevListGrid, 
            ref ConcurrentDictionary<int, string> dicPlaybackSequence,
            ref ConcurrentDictionary<string, NVRSimpleInfoView> dicNVRPlaybackDevs,
            ref ConcurrentDictionary<string, RowDefinition> dicDevInListToRowDef)
        {
            try
            {
                if (dicNVRPlaybackDevs == null)
                {
                    return;
                }

                if (objDevInfoInDb == null)
                {
                    return;
                }

                // Read before the new row is added, so it equals the index that row will get: with
                // three rows (0 to 2) the new view lands in row 3. Deleted devices only have their
                // row height set to 0 and keep their RowDefinition, so this count never shrinks
                // and the row indices of earlier views stay valid.
                int nRowTheSameAsChildCount = objDevListGrid.RowDefinitions.Count;

                int nDevListNewSequence = 0;

                GenerateDevListNewSequence(in dicPlaybackSequence, out nDevListNewSequence);

                // The view is built before the key is checked, so both branches use it, either as
                // a new entry or as the replacement for the old view.
                NVRSimpleInfoView objNVRViewModel = new NVRSimpleInfoView(nDevListNewSequence, nMaxChannel, nDevType,
                    ref objDevInfoInDb);

                string sDevMapUniqueKey = objDevInfoInDb.DevMapUniqueKey;
                if (!dicNVRPlaybackDevs.ContainsKey(sDevMapUniqueKey))
                {
                    dicNVRPlaybackDevs.TryAdd(sDevMapUniqueKey, objNVRViewModel);
                    // Registering the new sequence makes later calls pick a higher number and lets
                    // HandleGetSelectedDevChans visit this device.
                    dicPlaybackSequence.TryAdd(nDevListNewSequence, sDevMapUniqueKey);
                    objDevListGrid.Children.Add(objNVRViewModel);

                    RowDefinition objRow = new RowDefinition()
                    {
                        Focusable = true,
                        Height = new GridLength(1, GridUnitType.Star)
                    };
                    objDevListGrid.RowDefinitions.Add(objRow);
                    // A key already in the row map means this device was listed before and then
                    // deleted. Its entry is pointed at the new row, and the old zero-height row
                    // stays in the grid.
                    if (dicDevInListToRowDef != null && dicDevInListToRowDef.ContainsKey(sDevMapUniqueKey))
                    {
                        dicDevInListToRowDef[sDevMapUniqueKey] = objRow;
                        //让本设备列表项一直占满剩余空间
                        dicDevInListToRowDef[sDevMapUniqueKey].Height = new GridLength(1, GridUnitType.Star);
                    }
                    else
                    {
                        dicDevInListToRowDef?.TryAdd(sDevMapUniqueKey, objRow);
                    }

                    Grid.SetRow(objNVRViewModel, nRowTheSameAsChildCount);
                    Grid.SetColumn(objNVRViewModel, 0);
                }
                else //dicNVRPlaybackDevs.ContainsKey(sDevMapUniqueKey)
                {
                    // The old view keeps its own sequence number; re-pointing that slot at the key
                    // keeps the sequence map naming this device.
                    int nSequenceOld = dicNVRPlaybackDevs[sDevMapUniqueKey]._nCurrentViewSequence;
                    if (dicPlaybackSequence.ContainsKey(nSequenceOld))
                    {
                        dicPlaybackSequence[nSequenceOld] = sDevMapUniqueKey;
                    }

                    NVRSimpleInfoView objOldNVRView = dicNVRPlaybackDevs[sDevMapUniqueKey];
                    // IndexOf returns -1 when the old view is no longer a grid child; then nothing
                    // is swapped in the grid and only the dictionary entry is replaced.
                    int nOldChildIndex = objDevListGrid.Children.IndexOf(objOldNVRView);
                    if (nOldChildIndex >= 0)
                    {
                        // The row is copied before the old child is removed, which keeps the
                        // replacement at the same visual position. Inserting at the same child
                        // index keeps the order of Children unchanged.
                        Grid.SetRow(objNVRViewModel, Grid.GetRow(objOldNVRView));
                        Grid.SetColumn(objNVRViewModel, 0);
                        objDevListGrid.Children.RemoveAt(nOldChildIndex);
                        objDevListGrid.Children.Insert(nOldChildIndex, objNVRViewModel);
                    }

                    dicNVRPlaybackDevs[sDevMapUniqueKey] = objNVRViewModel;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
 
        /// <summary>
        /// 把不在传入设备列表的设备列表中既有的设备同通道去掉，设备列上只能有不跨设备的通道复选。
        /// </summary>
        public static void UncheckOtherNVRChans(string sUncheckExceptThisDevUniqueKey,
            ref Grid objDevListGrid,
            ref ConcurrentDictionary<string, NVRSimpleInfoView> dicNVRPlaybackDevs)
        {
            try
            {
                if (dicNVRPlaybackDevs == null)
                {
                    return;
                }

                // Passed by reference because SetNVRChildSelected takes it that way; its value is
                // not read afterwards.
                int nTreatAsNotSelectedCount = 0;
                foreach (var item in dicNVRPlaybackDevs)
                {
                    // Only the view whose key equals the given key is passed over. Every other NVR
                    // view gets SetNVRChildSelected with false, so a null or unlisted key reaches
                    // all of them.
                    if (!(item.Key == sUncheckExceptThisDevUniqueKey))
                    {
                        item.Value.SetNVRChildSelected(false, false, ref nTreatAsNotSelectedCount);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Yields one more than the largest sequence key, counting from 0: an empty map gives 1 and
        /// keys {1, 2, 5} give 6. Gaps left by deletions are not reused, and negative keys never
        /// raise the result. If enumeration throws, the output stays 0.
        /// </summary>
        private static void GenerateDevListNewSequence(in ConcurrentDictionary<int, string> dicPlaybackSequence, out int nDevListNewSequence)
        {
            nDevListNewSequence = 0;
            try
            {
                int nMaxSequence = 0;
                foreach (var dev in dicPlaybackSequence)
                {
                    if (nMaxSequence < dev.Key)
                    {
                        nMaxSequence = dev.Key;
                    }
                }

                nDevListNewSequence = nMaxSequence + 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Same flow as GenerateNVRToPlaybackList for a DeviceSimpleInfoView, except that it also
        /// returns early when the sequence map is null.
        /// </summary>
        public static void GenerateIPCToPlaybackList(ref DevInfoInDb objDevInfoInDb,
            ref Grid objDevListGrid,
            ref ConcurrentDictionary<int, string> dicPlaybackSequence,
            ref ConcurrentDictionary<string, DeviceSimpleInfoView> dicIPCPlaybackDevs,
            ref ConcurrentDictionary<string, RowDefinition> dicDevInListToRowDef)
        {
            try
            {
                if (dicIPCPlaybackDevs == null || dicPlaybackSequence == null)
                {
                    return;
                }

                int nRowTheSameAsChildCount = objDevListGrid.RowDefinitions.Count;

                int nDevListNewSequence = 0;
                GenerateDevListNewSequence(in dicPlaybackSequence, out nDevListNewSequence);

                // Built with 0 as its second argument before the key check, so it serves either as
                // the new entry or as the replacement view.
                DeviceSimpleInfoView objIPCViewModel = new DeviceSimpleInfoView(nDevListNewSequence, 0, ref objDevInfoInDb);

                string sDevMapUniqueKey = objDevInfoInDb.DevMapUniqueKey;
                if (!dicIPCPlaybackDevs.ContainsKey(sDevMapUniqueKey))
                {
                    dicIPCPlaybackDevs.TryAdd(sDevMapUniqueKey, objIPCViewModel);
                    dicPlaybackSequence.TryAdd(nDevListNewSequence, sDevMapUniqueKey);
                    objDevListGrid.Children.Add(objIPCViewModel);

                    RowDefinition objRow = new RowDefinition()
                    {
                        Focusable = true,
                        Height = new GridLength(1, GridUnitType.Star)
                    };
                    objDevListGrid.RowDefinitions.Add(objRow);
                    if (dicDevInListToRowDef != null && dicDevInListToRowDef.ContainsKey(sDevMapUniqueKey))
                    {
                        dicDevInListToRowDef[sDevMapUniqueKey] = objRow;
                        //让本设备列表项一直占满剩余空间
                        dicDevInListToRowDef[sDevMapUniqueKey].Height = new GridLength(1, GridUnitType.Star);
                    }
                    else
                    {
                        dicDevInListToRowDef?.TryAdd(sDevMapUniqueKey, objRow);
                    }
                        
                    // The row index was read before this row was added, so the view sits in the
                    // row just created.
                    Grid.SetRow(objIPCViewModel, nRowTheSameAsChildCount);
                    Grid.SetColumn(objIPCViewModel, 0);
                }
                else //dicIPCPlaybackDevs.ContainsKey(sDevMapUniqueKey)
                {
                    int nSequenceOld = dicIPCPlaybackDevs[sDevMapUniqueKey]._nCurrentViewSequence;                    
                    if (dicPlaybackSequence.ContainsKey(nSequenceOld))
                    {
                        dicPlaybackSequence[nSequenceOld] = sDevMapUniqueKey;
                    }

                    DeviceSimpleInfoView objOldIPCView = dicIPCPlaybackDevs[sDevMapUniqueKey];
                    // When the old view is not a grid child, only the dictionary entry below
                    // changes.
                    int nOldChildIndex = objDevListGrid.Children.IndexOf(objOldIPCView);
                    if (nOldChildIndex >= 0)
                    {
                        Grid.SetRow(objIPCViewModel, Grid.GetRow(objOldIPCView));
                        Grid.SetColumn(objIPCViewModel, 0);
                        objDevListGrid.Children.RemoveAt(nOldChildIndex);
                        objDevListGrid.Children.Insert(nOldChildIndex, objIPCViewModel);
                    }

                    dicIPCPlaybackDevs[sDevMapUniqueKey] = objIPCViewModel;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Removes a device's view from the grid, its view dictionary and the sequence map. IPC
        /// views are checked first, and NVR views only when the key is not an IPC. Returns -1 only
        /// for an empty key; every other path returns 0, including an unknown key or a caught
        /// exception.
        /// </summary>
        public static int DeleteDeviceInPlaybackDevExpanderUI(string sDeviceKey, 
            ref Grid objDevListGrid,
            ref ConcurrentDictionary<int, string> dicPlaybackSequence,
            ref ConcurrentDictionary<string, DeviceSimpleInfoView> dicIPCPlaybackDevs,
            ref ConcurrentDictionary<string, NVRSimpleInfoView> dicNVRPlaybackDevs,
            ref ConcurrentDictionary<string, RowDefinition> dicDevInListToRowDef)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDeviceKey))
                {
                    return -1;
                }
                
                if (dicIPCPlaybackDevs != null && dicIPCPlaybackDevs.ContainsKey(sDeviceKey))
                {
                    if (objDevListGrid != null && objDevListGrid.Children.Count > 0)
                    {
                        if (objDevListGrid.Children.Contains(dicIPCPlaybackDevs[sDeviceKey]))
                        {
                            objDevListGrid.Children.Remove(dicIPCPlaybackDevs[sDeviceKey]);
                        }
                    }

                    // Read from the view before TryRemove, while the view is still reachable
                    // through the dictionary.
                    int nSequencee = dicIPCPlaybackDevs[sDeviceKey]._nCurrentViewSequence;
                    DeviceSimpleInfoView objIPCPlaybackDeviceInfoView;
                    dicIPCPlaybackDevs.TryRemove(sDeviceKey, out objIPCPlaybackDeviceInfoView);
                    if (dicPlaybackSequence.ContainsKey(nSequencee))
                    {
                        string sTmpUID;
                        dicPlaybackSequence.TryRemove(nSequencee, out sTmpUID);
                    }
                }
                //nvr
                else if (dicNVRPlaybackDevs != null && dicNVRPlaybackDevs.ContainsKey(sDeviceKey))
                {
                    if (objDevListGrid != null && objDevListGrid.Children.Count > 0)
                    {
                        if (objDevListGrid.Children.Contains(dicNVRPlaybackDevs[sDeviceKey]))
                        {
                            objDevListGrid.Children.Remove(dicNVRPlaybackDevs[sDeviceKey]);
                        }
                    }

                    int nSequencee = dicNVRPlaybackDevs[sDeviceKey]._nCurrentViewSequence;
                    NVRSimpleInfoView objNVRPlaybackDeviceInfoView;
                    dicNVRPlaybackDevs.TryRemove(sDeviceKey, out objNVRPlaybackDeviceInfoView);
                    if (dicPlaybackSequence.ContainsKey(nSequencee))
                    {
                        string sTmpUID;
                        dicPlaybackSequence.TryRemove(nSequencee, out sTmpUID);
                    }
                }

                // The row is collapsed to zero height rather than removed, and the row map keeps
                // its entry. A later add of the same key repoints that entry to a new row, and the
                // grid's row count keeps growing.
                if (dicDevInListToRowDef != null && dicDevInListToRowDef.ContainsKey(sDeviceKey))
                {
                    dicDevInListToRowDef[sDeviceKey].Height = new GridLength(0);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return 0;
        }

        /// <summary>
        /// Builds the list of channels to search from the checked devices, capped at four entries
        /// in total: checked IPCs fill first and NVRs share the slots left over. nIndexInSearch is
        /// a running counter that continues from the caller's value and ends one past the last
        /// index handed out. nHasHighCPUDevChans is zeroed here and is changed afterwards only
        /// through GetSelectedNVRChilds.
        /// </summary>
        public static void HandleGetSelectedDevChans(ref int nIndexInSearch,
            ref List<DeviceViewKeys> listNeedSearchDeviceList,
            ref ConcurrentDictionary<int, string> dicPlaybackSequence,
            ref ConcurrentDictionary<string, DeviceSimpleInfoView> dicIPCPlaybackDevs,
            ref ConcurrentDictionary<string, NVRSimpleInfoView> dicNVRPlaybackDevs,
            out int nHasHighCPUDevChans)
        {
            nHasHighCPUDevChans = 0;
            try
            {
                //全部清空
                if (listNeedSearchDeviceList == null)
                {
                    listNeedSearchDeviceList = new List<DeviceViewKeys>();
                }
                else
                {
                    // Clearing keeps the caller's list object, so other references to it see the
                    // new contents; a new list is created only when none was passed.
                    listNeedSearchDeviceList.Clear();
                }

                int nHasFilledDevCount = 0;
                if (dicPlaybackSequence != null && dicPlaybackSequence.Count > 0)
                {
                    // Both passes walk the sequence map, so only devices registered there are
                    // considered. ConcurrentDictionary does not promise enumeration in key order,
                    // so devices claim the four slots in whatever order it enumerates them.
                    foreach (KeyValuePair<int, string> item in dicPlaybackSequence)
                    {
                        try
                        {
                            string sTmpDevUniqueKey = item.Value;
                            // Sequence slots holding an empty key are skipped and take no search
                            // slot.
                            if (StringHelper.IsEmpty(ref sTmpDevUniqueKey))
                            {
                                continue;
                            }

                            if (!dicIPCPlaybackDevs.ContainsKey(item.Value)) //本设备不按图列中
                                continue;

                            // IsChecked is a nullable bool, so a null (indeterminate) checkbox is
                            // not skipped here and counts as selected.
                            if (dicIPCPlaybackDevs[item.Value].DeviceNameCheckBox.IsChecked == false)
                                continue; //继续遍历

                            nHasFilledDevCount++;
                            // With five checked IPCs, the first four get search indices and the
                            // fifth has its checkbox cleared, so the view matches what is
                            // searched.
                            if (nHasFilledDevCount <= 4)
                            {
                                dicIPCPlaybackDevs[item.Value]._objDeviceViewKeys._nIndexInSearch = nIndexInSearch;
                                listNeedSearchDeviceList.Add(dicIPCPlaybackDevs[item.Value]._objDeviceViewKeys);
                                nIndexInSearch++;
                            }
                            else
                            {
                                //已打满，自动取消本设备复选
                                dicIPCPlaybackDevs[item.Value].DeviceNameCheckBox.IsChecked = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                }

                //遍列nvr全部通道
                if (dicNVRPlaybackDevs != null && dicNVRPlaybackDevs.Count > 0)
                {
                    int nSlotLeftCount = 0;
                    List<DeviceViewKeys> listTmpDevViewKeys = new List<DeviceViewKeys>();
                    foreach (KeyValuePair<int, string> item in dicPlaybackSequence)
                    {
                        try
                        {
                            // Keys that belong to IPCs were handled in the first pass and are
                            // skipped here.
                            if (!dicNVRPlaybackDevs.ContainsKey(item.Value)) //本设备不按图列中
                                continue;

                            //有通道一起打满的NVR通道，其它就少取几个
                            nSlotLeftCount = 4 - nHasFilledDevCount;
                            // Recomputed before each NVR. With three IPCs already chosen, the next
                            // NVR is offered 1 slot, and the value reaches 0 once four entries are
                            // taken.
                            dicNVRPlaybackDevs[item.Value].GetSelectedNVRChilds(nSlotLeftCount,
                                ref listTmpDevViewKeys, ref nHasHighCPUDevChans);

                            if (listTmpDevViewKeys.Count <= 0)
                                continue;

                            // Whatever listTmpDevViewKeys holds after the call is counted toward
                            // the four and appended with fresh search indices.
                            nHasFilledDevCount += listTmpDevViewKeys.Count;
                            foreach (DeviceViewKeys item3 in listTmpDevViewKeys)
                            {
                                item3._nIndexInSearch = nIndexInSearch;
                                listNeedSearchDeviceList.Add(item3);
                                nIndexInSearch++;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Appends one combo entry for the device without a duplicate check, so adding the same
        /// device twice lists it twice.
        /// </summary>
        public static void GenerateDevToComboList(ref DevInfoInDb objDevInfoInDb, ref ObservableCollection<FileStyleRecordDevKey> dicComboStyleDevs)
        {
            try
            {
                if (dicComboStyleDevs == null)
                {
                    return;
                }

                // nIndex is the current time in whole seconds: DateTime.Ticks counts
                // 100-nanosecond units, and dividing by 10,000,000 drops the sub-second part
                // before the cast to int. Two devices added within the same second get the same
                // nIndex.
                FileStyleRecordDevKey objFileStyleRecordDevKey = new FileStyleRecordDevKey()
                {

                    nIndex = (int)(DateTime.Now.Ticks / 10000000L),
                    sDevUniqueKey = objDevInfoInDb.DevMapUniqueKey,
                    sDevMac = objDevInfoInDb.Mac,
                    sDevShowName = objDevInfoInDb.Name,
                    sDevOperateKey = objDevInfoInDb.DevOperateUniqueKey
                };

                dicComboStyleDevs.Add(objFileStyleRecordDevKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Renames the first combo entry whose key matches and rebinds the ComboBox. A key with no
        /// match changes nothing, not even the selection.
        /// </summary>
        public static void RefreshNameByInfos(string sDeviceKey, string sDevNewShowName,
            ref ComboBox DevListComboStyleSelector, ref ObservableCollection<FileStyleRecordDevKey> dicComboStyleDevs)
        {
            try
            {
                if (sDeviceKey == null || sDevNewShowName == null)
                {
                    return;
                }

                foreach (var dev in dicComboStyleDevs)
                {
                    string sTmpDevUniqueKey = dev.sDevUniqueKey;
                    if (!StringHelper.IsEmpty(ref sTmpDevUniqueKey)
                        && dev.sDevUniqueKey.Equals(sDeviceKey))
                    {
                        dev.sDevShowName = sDevNewShowName;

                        // Setting ItemsSource to null and back makes the ComboBox rebuild its
                        // items from the collection so the new name shows. The rebind clears the
                        // selection, so the first entry is selected again.
                        DevListComboStyleSelector.ItemsSource = null;
                        DevListComboStyleSelector.ItemsSource = dicComboStyleDevs;
                        if (dicComboStyleDevs.Count > 0)
                        {
                            DevListComboStyleSelector.SelectedIndex = 0;
                        }

                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Removes the first combo entry with a matching key. Returns -1 only for a null key,
        /// otherwise 0 whether or not an entry was removed.
        /// </summary>
        public static int HandleDelDevFromCombo(string sDeviceKey, ref ObservableCollection<FileStyleRecordDevKey> dicComboStyleDevs)
        {
            try
            {
                if (sDeviceKey == null)
                {
                    return -1;
                }

                foreach (FileStyleRecordDevKey dev in dicComboStyleDevs)
                {
                    // An entry whose key is null throws here, and the catch then ends the search
                    // before later entries are checked.
                    if (dev.sDevUniqueKey.Equals(sDeviceKey))
                    {
                        dicComboStyleDevs.Remove(dev);
                        // Breaking right after Remove is needed, because continuing a foreach over
                        // an ObservableCollection after it changes throws
                        // InvalidOperationException.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return 0;
        }
        /// <summary>
        /// Picks a combo entry and returns its keys. When a MAC is given and matches an entry, that
        /// entry is selected first; otherwise the ComboBox's current selection is used, with a
        /// fallback to the first entry when nothing is selected. objDevViewKeys stays null when the
        /// list is empty or the index is past its end.
        /// </summary>
        public static void HandleGetComboSelectedDevInfo(string sWantedToSwitchToDevMac,
            ref ComboBox DevListComboStyleSelector, ref ObservableCollection<FileStyleRecordDevKey> dicComboStyleDevs,
            out DeviceViewKeys objDevViewKeys)
        {
            bool bIsNeedToResetSelectedIndex = false;
            int nSelectIndex = 0;

            objDevViewKeys = null;
            try
            {
                if (dicComboStyleDevs == null || dicComboStyleDevs.Count <= 0)
                {
                    return;
                }

                if (sWantedToSwitchToDevMac != null && sWantedToSwitchToDevMac.Length > 0)
                {
                    // Both sides are upper-cased, so the MAC match ignores letter case.
                    sWantedToSwitchToDevMac = sWantedToSwitchToDevMac.ToUpper();
                    //看看在 图列中，有没有可以让其跳转的。
                    bool bHasFindInComboList = false;
                    int nIndex = 0;
                    foreach (FileStyleRecordDevKey dev in dicComboStyleDevs)
                    {
                        try
                        {
                            // Incremented before any skip, so null and non-matching entries still
                            // advance it, and nIndex - 1 is the zero-based position of the match:
                            // a match in the third entry leaves nIndex at 3 and selects index 2.
                            nIndex++;
                            if (dev == null)
                            {
                                continue;
                            }

                            string sTmpDevMac = dev.sDevMac;
                            if (StringHelper.IsEmpty(ref sTmpDevMac) || 
                                dev.sDevMac.ToUpper() != sWantedToSwitchToDevMac)
                            {
                                continue;
                            }

                            bHasFindInComboList = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }

                    //存在，则直接选中这个设备
                    if (bHasFindInComboList)
                    {
                        // When no entry matches, the current selection is kept.
                        DevListComboStyleSelector.SelectedIndex = nIndex - 1;
                    }
                }

                nSelectIndex = DevListComboStyleSelector.SelectedIndex;

                // SelectedIndex is -1 when nothing is selected. Entry 0 is then used, and the
                // finally block writes 0 back to the ComboBox after the keys are read.
                if (nSelectIndex < 0)
                {
                    bIsNeedToResetSelectedIndex = true;
                    nSelectIndex = 0;
                }

                if (dicComboStyleDevs.Count <= nSelectIndex)
                {
                    return;
                }

                // Only the unique key, operate key and show name are copied here. _sDevMac and
                // _nSDKDefinedDevType are not set; GetDstDevInfo is the method in this class that
                // sets them from the device store.
                objDevViewKeys = new DeviceViewKeys();
                objDevViewKeys._objDevKeysInPlayer._sDevUniqueKey = dicComboStyleDevs[nSelectIndex].sDevUniqueKey;
                objDevViewKeys._sDevOperateKey = dicComboStyleDevs[nSelectIndex].sDevOperateKey;
                objDevViewKeys._sDevShowName = dicComboStyleDevs[nSelectIndex].sDevShowName;
            }

            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // Runs on every exit from the try block, including early returns and caught
                    // exceptions, so a fallback to entry 0 also shows in the ComboBox.
                    if (bIsNeedToResetSelectedIndex)
                    {
                        DevListComboStyleSelector.SelectedIndex = nSelectIndex;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }

            return;
        }

        /// <summary>
        /// Looks up the device named by objDevViewKeys, fills in its MAC, operate key, device type
        /// and display name, and reports cloud storage state through the out flags. Returns true
        /// when the device exists, all three flag sources are present, it is not a shared device,
        /// and, when bIsNeedCheckDevOnline is set, it is online and passes CheckDevInfoIfCanProceed
        /// or its kit type is Playback202208.
        /// </summary>
        public static bool GetDstDevInfo(bool bIsNeedCheckDevOnline,
            ref DeviceViewKeys objDevViewKeys,
            out bool bIsReqClourStorageErr,
            out bool bIsSharedDevNotSupportPb,
            out bool bIsSupportCloudStorage,
            out bool bHasStorageOrder,
            out bool bHasFreeStorageSrvOffer)
        {
            bIsSupportCloudStorage = false;
            bIsSharedDevNotSupportPb = false;
            bHasFreeStorageSrvOffer = false;
            bHasStorageOrder = false;
            // Starts as true, so any early return before the cloud flags are read reports a cloud
            // request error.
            bIsReqClourStorageErr = true;
            bool bResult = false;
            int nCheckErrCode = 0;
            try
            {
                if (objDevViewKeys == null || objDevViewKeys._objDevKeysInPlayer == null)
                {
                    return bResult;
                }
                
                DeviceInfo objDev = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(objDevViewKeys._objDevKeysInPlayer._sDevUniqueKey);
                if (!DeviceInfo.CheckDevInfoNotNull(ref objDev, false))
                {
                    return bResult;
                }

                DevInfoInDb objDevInDb = null;
                DevFlagsFromVMS objDevFlagsFromVMS = null;
                DevFlagsFromCloud objDevFlagsFromCloud = null;

                // Each getter counts as failed when it returns null. All three must succeed before
                // any output is set, so an early return leaves every out flag at its default and
                // the result false.
                if (objDev.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
                {
                    return bResult;
                }

                if (objDev.GetDevFlagsFromCloud(ref objDevFlagsFromCloud) == null)
                {
                    return bResult;
                }

                if (objDev.GetDevInfoInDb(ref objDevInDb) == null)
                {
                    return bResult;
                }

                bIsReqClourStorageErr = objDevFlagsFromCloud._bIsCloudReqStorageErr;
                bIsSharedDevNotSupportPb = objDevFlagsFromCloud._bIsSharedDev;
                bIsSupportCloudStorage = objDevInDb.SupportStore;
                // The order and free-offer flags are reported only when the device supports cloud
                // storage and passes CheckDevInfoIfCanProceed; otherwise they stay false.
                if (bIsSupportCloudStorage && DeviceInfo.CheckDevInfoIfCanProceed(ref objDev, out nCheckErrCode, false))
                {
                    bHasStorageOrder = objDevFlagsFromCloud._bHasStorageOrder;
                    bHasFreeStorageSrvOffer = objDevFlagsFromCloud._bHasFreeStorageSrvOffer;
                }

                if (bIsSharedDevNotSupportPb)
                {
                    // Nulls the caller's variable through the ref parameter and returns false; the
                    // cloud error, shared and storage flags read above are still reported.
                    objDevViewKeys = null;
                    return bResult;
                }

                objDevViewKeys._sDevMac = objDevInDb.Mac;
                objDevViewKeys._sDevOperateKey = objDevInDb.DevOperateUniqueKey;
                objDevViewKeys._nSDKDefinedDevType = objDevFlagsFromVMS._nSDKDefinedDevType;
                objDevViewKeys._sDevShowName = objDevInDb.Name;
                // With the online check requested, a device that fails CheckDevInfoIfCanProceed or
                // is not IsOnline returns false, except that kit type Playback202208 returns true.
                // The keys filled above stay set in both cases.
                if (bIsNeedCheckDevOnline)
                {
                    if (!DeviceInfo.CheckDevInfoIfCanProceed(ref objDev, out nCheckErrCode, false)
                        || objDev._nConnectStatus != DevConnectStatus.IsOnline)
                    {
                        if (objDevFlagsFromVMS != null && objDevFlagsFromVMS._nDevKitType == DevKitType.Playback202208)
                        {
                            bResult = true;
                        }

                        return bResult;
                    }
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bResult;
        }
    }
}

/*
 * Lets the user name a new device group and move checked devices out of the default group into it.
 * The constructor copies the passed key-to-product-name dictionary into an observable collection.
 * The Loaded handler then binds that collection to the list or shows the empty notice. Saving
 * validates the name and the group limit, removes the checked rows, writes a group record, creates
 * the group in the live view's panel and moves the chosen devices there from the default group.
 * The window stays open after a save.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Defines;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.ViewsModule;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.LiveExpandBar;
using EvraVia.Views.DeviceInfoRelated;

namespace EvraVia.Views.DeviceRelatedSet
{
    /// <summary>
    /// Interaction logic for AddDevGroupView.xaml
    /// </summary>
    public partial class AddDevGroupView : IVYSimpleWindow
    {
        /// <summary>
        /// One row per device still in the default group. Rows leave it when they are moved into a
        /// saved group, and the list control is bound to this same instance.
        /// </summary>
        private ObservableCollection<DevKeysInGroup> _dicDevKeysInGroup;
        public AddDevGroupView(ref ConcurrentDictionary<string, string> dicDevsInDefaultGroup)
        {
            _dicDevKeysInGroup = new ObservableCollection<DevKeysInGroup>();
            try
            {
                InitializeComponent();
                DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
                if (_dicDevKeysInGroup == null)
                {
                    return;
                }
                _dicDevKeysInGroup.Clear();
                // Each entry becomes a row keyed by the device key, with the dictionary value
                // shown as the product name. The dictionary itself is only read.
                foreach (KeyValuePair<string, string> itemKeyValue in dicDevsInDefaultGroup)
                {
                    var devKeysInGroup = new DevKeysInGroup
                    {
                        DevMapUniqueKey = itemKeyValue.Key,
                        ProductName = itemKeyValue.Value
                    };
                    _dicDevKeysInGroup.Add(devKeysInGroup);
                }          
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitView()
        {
            try
            {
                // This runs on Loaded, not in the constructor. An empty collection shows the
                // no-device notice and leaves the list unbound.
                if (_dicDevKeysInGroup == null || _dicDevKeysInGroup.Count <= 0)
                {
                    DialogHelper.RefreshUIVisibility(NoDeviceNotice, true, false, 0.4);
                    return;
                }
                DialogHelper.RefreshUIVisibility(NoDeviceNotice, false, false, 0.4);
                DevListInDefault.ItemsSource = _dicDevKeysInGroup;
                DevListInDefault.SelectedIndex = 0;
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
                InitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Keys are collected in a first pass and removed in a second, because removing from the
        /// collection inside its own foreach would throw. The returned list holds the moved keys
        /// and is empty, not null, when nothing was checked.
        /// </summary>
        private void MoveoutSelectedFromDevList(out List<string> listSelectedDev)
        {
            listSelectedDev = null;
            try
            {
                listSelectedDev = new List<string>();  
                foreach (DevKeysInGroup itemDev in _dicDevKeysInGroup)
                {
                     if (itemDev.IsChecked)
                     {
                        listSelectedDev.Add(itemDev.DevMapUniqueKey);
                     }
                }
                foreach (string itemKey in listSelectedDev)
                {
                    // Walking backwards keeps the indices of rows not yet visited valid after a
                    // removal. It also removes every row sharing the key, not just the first.
                    for (int i = _dicDevKeysInGroup.Count -1; i >= 0; i-- )
                    {
                        if (_dicDevKeysInGroup[i].DevMapUniqueKey == itemKey)
                        {
                            _dicDevKeysInGroup.Remove(_dicDevKeysInGroup[i]);
                        }
                    }
                }               
                // Once the list is emptied, the select-all box is cleared and the notice shown,
                // matching the state InitView gives an empty list.
                if (_dicDevKeysInGroup.Count <= 0)
                {
                    SelectALLBtn.IsChecked = false;
                    DialogHelper.RefreshUIVisibility(NoDeviceNotice, true, false, 0.4);  
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        
        private void HandleSaveGroup(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LiveExpandView._objLiveExpandView == null)
                {
                    return;
                }
                if (DevGroupUniqueModuleSingleton.Instance == null || DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule == null)
                {
                    return;
                }             
                // Only trailing whitespace is trimmed, so leading spaces stay part of the name.
                var sGroupName = NewGroupText.Text.TrimEnd();
                if(StringHelper.IsEmpty(ref sGroupName))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.GenerateDevListTask, LanguageDefines._objInputGroupNameFirst.ToString());
                    return;
                }  
                // This caps the name at 20 characters, with the group title as the label. A failed
                // check returns without this method raising a notice of its own.
                if(!TextCommonValidationRule.CheckLengthOnlyRegex(true, sGroupName, LanguageDefines._objGroupTitle.ToString(), 20))
                {
                    return;
                }
                // nGroupCount comes back from the same call and is used for the limit check below.
                if (DevGroupUniqueModule.CheckIfGroupExists(sGroupName, -1, out int nGroupCount))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.GenerateDevListTask, LanguageDefines._objGroupExists.ToString());
                    return;
                }
                // At most 100 groups are allowed. With 99 existing, the new one is accepted and
                // becomes the 100th; with 100 existing, it is refused.
                if (nGroupCount >= 100)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.GenerateDevListTask, LanguageDefines._objGroupLimitSize.ToString());
                    return;
                }
                // Rows are moved out before the record is built, so TotalDevNums equals the number
                // of devices moved. Zero is accepted and gives an empty group.
                MoveoutSelectedFromDevList(out List<string> listSelectedDev);    
                var nUIShowIndex = DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule.GetUIShowIndexForNewGroup();
                var objGroupInfosInDb = new VMSDatabase.Model.Database.GroupInfosInDb
                {
                    CreateTimeTicks = DateTime.Now.Ticks,
                    Name = sGroupName,
                    TotalDevNums = (listSelectedDev == null ? 0 : listSelectedDev.Count),
                    OnlineDevNums = 0,
                    UIShowIndex = nUIShowIndex,
                    GroupLevel = 0,
                    IsExpand = true   
                };
                // A level-0 group records its own creation ticks as its parent. Those same ticks
                // are passed, with the name, to GenerateDevGroupToListUI.
                objGroupInfosInDb.GroupParent = objGroupInfosInDb.CreateTimeTicks;
                DevGroupUniqueModule.InsertNUpdateGroupRecords(true, ref objGroupInfosInDb);
                var objLiveExpandView = LiveExpandView._objLiveExpandView;
                var objDevGroupInfoView = objLiveExpandView.GenerateDevGroupToListUI(sGroupName, objGroupInfosInDb.CreateTimeTicks, true);
                var objLiveDefaultDevGroupInfoView = objLiveExpandView.GetDefaultDevGroupInfoView();
                bool bIsFromAll = false, bIsFromDevList = false;
                var nDevStatusType = 0;
                // With both flags false and status 0, the listed devices are moved from the
                // default group's view into the new group's view.
                DevGroupModule.HandleMoveDevBetweenGroupsUI(true, bIsFromAll, bIsFromDevList, nDevStatusType, ref listSelectedDev, ref objLiveDefaultDevGroupInfoView, ref objDevGroupInfoView);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSelectAllDev(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (DevKeysInGroup itemDev in _dicDevKeysInGroup)
                {
                    // A null select-all state counts as false, so every row is unchecked.
                    itemDev.IsChecked = SelectALLBtn.IsChecked.GetValueOrDefault();
                }
                // Resetting ItemsSource makes the list rebuild its rows from the collection, so
                // each row shows its new check state. The rebuild drops the selection, which is
                // why index 0 is set again.
                DevListInDefault.ItemsSource = null;
                DevListInDefault.ItemsSource = _dicDevKeysInGroup;
                DevListInDefault.SelectedIndex = 0; 
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}

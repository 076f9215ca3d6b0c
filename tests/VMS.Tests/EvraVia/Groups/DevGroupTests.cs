using System;
using System.Collections.Generic;
using System.Linq;
using CynoNia.Defines;
using EvraVia.Model;
using EvraVia.Model.Database;
using EvraVia.ViewsModule.DeviceUIModule;
using VMSDatabase.Model.Database;
using Xunit;

namespace VMS.Tests.EvraVia.Groups
{
    /// <summary>
    /// Device groups of the live list: added (AddDevGroupView), renamed (DevGroupInfoView), reordered
    /// (GroupSysSetup) and expanded or collapsed (DevGroupInfoView), through DevGroupUniqueModule and
    /// DevGroupDatabaseManager into a scratch local database.
    /// </summary>
    public class DevGroupTests : IDisposable
    {
        private readonly ScratchClientFolder _objScratch = new ScratchClientFolder("vms-groups");
        private readonly DevGroupUniqueModule _objModule = DevGroupUniqueModuleSingleton.Instance._objDevGroupUniqueModule;

        public DevGroupTests()
        {
            VMSDbManager._nDbLoginMode = DbLoginType.LOGIN_TYPE_LOCAL;
            VMSDbManager.CheckInit();
        }

        public void Dispose()
        {
            _objScratch.Dispose();
        }

        private static void AddGroup(string sName, long nGroupId, int nUIShowIndex)
        {
            GroupInfosInDb objGroup = new GroupInfosInDb
            {
                CreateTimeTicks = nGroupId,
                Name = sName,
                UIShowIndex = nUIShowIndex,
                IsExpand = true,
                GroupParent = nGroupId
            };
            Assert.True(DevGroupDatabaseManager.InsertNUpdateGroupRecords(new List<GroupInfosInDb> { objGroup }));
        }

        [Fact]
        public void AddedGroupsAreRenamedReorderedAndKeepTheirExpandState()
        {
            Assert.Empty(_objModule.GetDevGroups());
            AddGroup("Lobby", 1001, _objModule.GetUIShowIndexForNewGroup());
            Assert.Single(_objModule.GetDevGroups());
            AddGroup("Yard", 1002, _objModule.GetUIShowIndexForNewGroup());

            DevGroupUniqueModule.UpdateGroupNameByID("Hall", 1001);
            DevGroupDatabaseManager.UpdateIsExpandedByID(false, 1001);
            // GroupSysSetup saves the order it shows: Yard first.
            DevGroupDatabaseManager.UpdateUIShowIndexByID(1, 1002);
            DevGroupDatabaseManager.UpdateUIShowIndexByID(2, 1001);

            List<GroupInfosInDb> listGroups = _objModule.GetDevGroups();
            Assert.Equal(new[] { "Yard", "Hall" }, listGroups.Select(g => g.Name));
            Assert.Equal(new[] { true, false }, listGroups.Select(g => g.IsExpand));
        }

        /// <summary>
        /// Groups that share a place in the list are given places of their own when read, and the
        /// new places are saved.
        /// </summary>
        [Fact]
        public void GroupsSharingAPlaceGetTheirOwnAndKeepThem()
        {
            AddGroup("A", 2001, 1);
            AddGroup("B", 2002, 1);
            AddGroup("C", 2003, 3);

            _objModule.GetDevGroups();

            List<GroupInfosInDb> listStored = DevGroupDatabaseManager.GetGroupRecordsOrderByUIIndex();
            Assert.Equal(new[] { 1, 2, 3 }, listStored.Select(g => g.UIShowIndex));
            Assert.Equal(4, _objModule.GetUIShowIndexForNewGroup());
        }

        /// <summary>
        /// A group's device order (DevGroupInfoView -> DeviceInfosModuleEx.FindNModifyDevGroupRelated
        /// -> DevDatabaseManager) is saved in local mode also for a device that carries a cloud account id.
        /// </summary>
        [Fact]
        public void GroupOrderIsSavedInLocalModeForADeviceWithACloudId()
        {
            AddGroup("Lobby", 3001, 1);
            List<DevInfoInDb> listDevs = new List<DevInfoInDb>
            {
                new DevInfoInDb { DevMapUniqueKey = "KEY-31", Uid = "LOCALCAM000000000031", Mac = "AA:31", CloudUserID = "cloud-open-id", DevGroupID = 3001, DevGroupIndex = 2 }
            };

            DevDatabaseManager.InsertNUpdateDeviceRecords(ref listDevs);

            DevInfoInDb objStored = Assert.Single(DevDatabaseManager.GetDeviceRecords(), o => o.Uid == "LOCALCAM000000000031");
            Assert.Equal(3001L, objStored.DevGroupID);
            Assert.Equal(2, objStored.DevGroupIndex);
        }
    }
}

using CynoNia.Defines;
using EvraVia.ViewsModule.DeviceSetup;
using Xunit;

namespace VMS.Tests.EvraVia.DeviceSetup
{
    /// <summary>
    /// The setup window's shared module: a jump opens the given menu, a menu a list view hides is
    /// never the one shown, and closing the window (SetupWindowHelperEx) resets the menus.
    /// </summary>
    public class DeviceSetupModuleTests
    {
        [Fact]
        public void JumpedMenuShowsUntilDisabledAndWindowCloseResetsIt()
        {
            SetupWindowHelperEx.RefreshSetupParameters(false);
            DeviceSetupModule.ResetDisableMenus();
            DeviceSetupModule.SetJumpToIPCMenu(DeviceSetupMenu.SystemSetting, DeviceSetupMenu.SystemOnlineUpgrade);

            Assert.True(DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.SystemSetting, DeviceSetupMenu.SystemSetting_End, out DeviceSetupMenu nShowPage));
            Assert.Equal(DeviceSetupMenu.SystemOnlineUpgrade, nShowPage);
            // The page markers themselves are outside the range.
            Assert.False(DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.SystemOnlineUpgrade, DeviceSetupMenu.SystemSetting_End, out _));

            DeviceSetupModule.PushOneDisabledMenu(DeviceSetupMenu.SystemOnlineUpgrade);
            Assert.False(DeviceSetupModule.IsSelfSetupMenu(true, DeviceSetupMenu.SystemSetting, DeviceSetupMenu.SystemSetting_End, out nShowPage));
            Assert.Equal(DeviceSetupMenu.None, nShowPage);

            SetupWindowHelperEx.RefreshSetupParameters(true);
            Assert.True(SetupWindowHelperEx.CheckIfSetupQuited());
            Assert.Equal(DeviceSetupMenu.None, DeviceSetupModule._objDeviceSetupModule._SelectMenu);
            DeviceSetupModule.ResetDisableMenus();
        }
    }
}

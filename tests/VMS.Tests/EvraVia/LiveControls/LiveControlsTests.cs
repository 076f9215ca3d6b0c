using System.Collections.ObjectModel;
using System.Linq;
using CynoNia.Defines.DeviceDefines;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VMS.Tests.EvraVia.LiveControls
{
    /// <summary>
    /// Job 9, guard panel (GuardCtrlPanelView.RefreshGuardListUI) after the device's preset reply:
    /// the points become the list once each, in the device's order, and the guard list offers
    /// "None" (index -1) before them.
    /// </summary>
    public class LiveControlsTests
    {
        [Fact]
        public void PresetReplyBecomesTheGuardListWithNoneFirst()
        {
            JArray objRespArray = JArray.Parse("[\"Gate\", \"Yard\", \"Gate\", \"\"]");
            ObservableCollection<PTZPointInfo> dicPresetPoints = null;
            ObservableCollection<PTZPointInfo> dicGuardList = new ObservableCollection<PTZPointInfo> { new PTZPointInfo { PTZPointNameInSDK = "Old" } };

            DeviceHelper.InitPTZPointWhithJArray(false, "Yard", ref objRespArray, ref dicPresetPoints, out int nSelectedIndex);
            DevSetPTZBusiness.CopyPresetPointListToPTZGuardSource(in dicPresetPoints, ref dicGuardList);

            Assert.Equal(new[] { "Gate", "Yard" }, dicPresetPoints.Select(o => o.PTZPointNameInSDK));
            Assert.Equal(1, nSelectedIndex);
            Assert.Equal(new[] { "None", "Gate", "Yard" }, dicGuardList.Select(o => o.PTZPointNameInSDK));
            Assert.Equal(-1, dicGuardList[0].PTZPointIndex);
        }
    }
}

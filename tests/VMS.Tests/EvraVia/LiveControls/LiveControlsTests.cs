using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using CyvaRia.Model.Device;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.LiveControler;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VMS.Tests.EvraVia.LiveControls
{
    /// <summary>
    /// The live control panels.
    /// </summary>
    public class LiveControlsTests
    {
        /// <summary>
        /// Guard panel (GuardCtrlPanelView.RefreshGuardListUI) after the device's preset reply:
        /// the points become the list once each, in the device's order, and the guard list offers
        /// "None" (index -1) before them.
        /// </summary>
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

        /// <summary>
        /// White-light panel (WLightCtrlPanelView) of an IP camera the client holds, through the
        /// VMSClient child down to the camera stand-in: the read gives the camera's light, and a write
        /// from the panel is what the next read gives.
        /// </summary>
        [Fact]
        public void WhiteLightPanelReadsTheCamerasLightAndItsWrite()
        {
            string sSettingsFile = Path.Combine(Path.GetTempPath(), "vms-light-camera-" + Guid.NewGuid().ToString("N") + ".json");
            string sAppPath = Path.GetDirectoryName(typeof(LiveControlsTests).Assembly.Location) + Path.DirectorySeparatorChar;
            File.Copy(Path.Combine(sAppPath, "..", "..", "..", "..", "..", "stubs", "CameraSdk", "camera.json"), sSettingsFile);
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", sSettingsFile);
            try
            {
                GlobalDefines._sAppPath = sAppPath;
                string sKey = StandInCameraDevice.Add("LOCALCAM000000000011");
                // The first login starts the device's child, which may not answer at once.
                int nResult = 1;
                Assert.True(SpinWait.SpinUntil(() => DeviceInfoManager.GuardDeviceLogin(sKey, ref nResult, LoginMode.LoginForPlay) != null && nResult == 0, 20000));
                MainWindowModule.SetOperatingDevInfos(0, sKey);

                Assert.Equal(0, LiveDevSdkModule.HandleGetWhiteLightTask(out bool _, out WhiteLightBrightness objLight, out bool _));
                Assert.Equal(1, objLight.enable);
                Assert.Equal(50, objLight.brightness);

                objLight.brightness = 80;
                Assert.Equal(0, LiveDevSdkModule.HandleSetWhiteLightSync(ref objLight));
                Assert.Equal(0, LiveDevSdkModule.HandleGetWhiteLightTask(out bool _, out WhiteLightBrightness objReadBack, out bool _));
                Assert.Equal(80, objReadBack.brightness);
            }
            finally
            {
                MainWindowModule.SetOperatingDevInfos(0, string.Empty);
                DeviceInfosModule.ClearOwnedDevList();
                Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", null);
                File.Delete(sSettingsFile);
            }
        }
    }
}

/*
 * Runs the device setup menus' get and set calls against a camera that answers from a temporary
 * JSON settings file. RunWithCamera writes that file with an address, an account and a commands
 * object built from each test's fragment, and points CAMERA_SDK_SETTINGS at it. It then adds a
 * device by IP and hands the test a SetupViewDevParams keyed by that device's DevMapUniqueKey.
 * Afterwards it clears the owned devices, unsets the variable and deletes the file.
 * MotionDetectPage keeps the detection models between its Read and Save calls, as a page does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using Xunit;

namespace VMS.Tests.EvraVia.DeviceSetup
{
    /// <summary>
    /// The setup menus' gets and sets (DevSet*Business, as the setup views call them) through the
    /// VMSClient child down to the camera stand-in; each test holds its own device (own child).
    /// </summary>
    public class DeviceSetupMenusTests
    {
        /// <summary>
        /// The fragment is spliced between the braces of the settings file's commands object, so it
        /// must be bare comma-separated pairs with no outer braces.
        /// </summary>
        private const string _sMotionDetect = "\"24033\": { \"ret\": 0, \"enable\": 1, \"sensitivity\": 1, \"area\": [1023, 1023, 1023, 1023, 1023, 1023, 1023, 1023, 1023, 1023] }, \"24031\": \"24033\"";

        [Fact]
        public void CameraDetectionMenuShowsAndSavesTheCamerasMotionDetection()
        {
            // An IVY camera: the detection page (VMSDeviceUIHelper) shows and saves the IVY model.
            RunWithCamera("02:00:00:00:16:01", SDKDefinedDevType.ALVOVIA_DEV_IPC, _sMotionDetect, objParams =>
            {
                MotionDetectPage objPage = new MotionDetectPage();
                Assert.Equal(0, objPage.Read(objParams));
                // The 1 comes from the fragment's enable value.
                Assert.Equal(1, objPage._objIvy.enable);

                // Read builds new models each time, so the 3 asserted after the re-read comes from
                // the device, not from this object.
                objPage._objIvy.sensitivity = 3;
                Assert.Equal(0, objPage.Save(objParams));
                objPage.Read(objParams);
                Assert.Equal(3, objPage._objIvy.sensitivity);
            });
        }

        [Fact]
        public void JalvirexCameraSavesTheRowColumnMotionDetectionItRead()
        {
            // Same fragment as the IVY test, but this device type makes the read fill the
            // row-column model instead.
            RunWithCamera("02:00:00:00:16:02", SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC, _sMotionDetect, objParams =>
            {
                MotionDetectPage objPage = new MotionDetectPage();
                objPage.Read(objParams);
                objPage._objRow.sensitivity = 2;
                objPage.Save(objParams);

                // Enable was never set by the test, so reading back 1 shows the save kept the
                // fragment's value alongside the changed sensitivity.
                objPage.Read(objParams);
                Assert.Equal(1, objPage._objRow.enable);
                Assert.Equal(2, objPage._objRow.sensitivity);
            });
        }

        [Fact]
        public void RecordMenuSavesTheWeekGridThePageFilled()
        {
            string sSchedule = "\"28049\": { \"ret\": 0, \"isEnable\": 1, \"schedule\": [1, 1, 1, 1, 1, 1, 1] }, \"28051\": \"28049\"";
            RunWithCamera("02:00:00:00:16:03", SDKDefinedDevType.ALVOVIA_DEV_IPC, sSchedule, objParams =>
            {
                int nResult = 0;
                string sNotification = "";
                // As ScheduleRecord.GetUICfgs fills it from the week grid.
                RecordScheculeInfos objInfos = new RecordScheculeInfos { _bIsEnableRecordSchedule = true };
                // The set reads _szRecordScheduleTimeUI while the get fills _szRecordScheduleTime,
                // so the final assert checks the round trip between the two fields.
                objInfos._szRecordScheduleTimeUI = new long[] { 4095, 4095, 4095, 4095, 4095, 0, 0 };
                Assert.Equal(0, DevSetRecordBusiness.HandleSetRecordScheduleInfos(ref nResult, ref sNotification, ref objParams, ref objInfos));

                // A fresh object leaves nothing from the set, so every asserted value comes from
                // the get.
                objInfos = new RecordScheculeInfos();
                Assert.Equal(0, DevSetRecordBusiness.HandleGetRecordScheduleInfos(ref nResult, ref sNotification, ref objParams, ref objInfos));
                Assert.Equal(new long[] { 4095, 4095, 4095, 4095, 4095, 0, 0 }, objInfos._szRecordScheduleTime);
            });
        }

        [Fact]
        public void RecorderIsSetUpAsARecorderAndListsItsDisks()
        {
            // 1000204886016 is larger than uint.MaxValue (4294967295), which is why the assert
            // compares it as a ulong.
            string sDisks = "\"26031\": { \"ret\": 0, \"previewTime\": 30, \"diskRewrite\": 1, \"info\": [ { \"totalSpace\": 1000204886016, \"freeSpace\": 1000, \"canFormat\": 1, \"type\": 2, \"status\": 1 } ] }";
            RunWithCamera("02:00:00:00:16:04", SDKDefinedDevType.ALVOVIA_DEV_NVR, sDisks, objParams =>
            {
                // DevSetupWindow opens the NVR panel by this type.
                Assert.Equal(VMSDevType.VMS_DEV_NVR, DeviceInfosModule.FindDevice(objParams._sDevUniqueKey)._objBaseInfos._objDevFlagsFromVMS._nVMSDevType);
                int nResult = 0;
                string sNotification = "";
                NVRHardDiskInfos objDisks = new NVRHardDiskInfos();
                Assert.Equal(0, DevSetBasicBusiness.HandleGetHardDisk(ref nResult, ref sNotification, objParams, ref objDisks));
                // Assert.Single fails unless the reply produced exactly one disk entry.
                Assert.Equal(1000204886016UL, Assert.Single(objDisks.info).totalSpace);
            });
        }

        /// <summary>
        /// The motion-detection models a detection page holds, read and saved as MotionDetect does.
        /// </summary>
        private sealed class MotionDetectPage
        {
            /// <summary>
            /// Created once and passed by ref to every get and set, so the page's copy survives
            /// across calls.
            /// </summary>
            public DevDetectAreaStyle _objStyle = new DevDetectAreaStyle();
            public JalvirexFreeBlockMDetectInfos _objFree = new JalvirexFreeBlockMDetectInfos();
            /// <summary>
            /// Null until the first Read, so Save must follow a Read.
            /// </summary>
            public JalvirexRowColumnMDetectInfos _objRow;
            public IVYNVRMDetectInfos _objIvy;

            public int Read(SetupViewDevParams objParams)
            {
                int nResult = 0;
                string sNotification = "";
                _objRow = new JalvirexRowColumnMDetectInfos();
                _objIvy = new IVYNVRMDetectInfos();
                // The trailing out value is discarded; only the return code and the ref models are
                // checked.
                return DevSetDetectionBusiness.HandleGetMotionDetectInfos(false, 0, ref nResult, ref sNotification, objParams, ref _objStyle, ref _objFree, ref _objRow, ref _objIvy, out _);
            }

            public int Save(SetupViewDevParams objParams)
            {
                int nResult = 0;
                string sNotification = "";
                return DevSetDetectionBusiness.HandleSetMotionDetect(false, 0, ref nResult, ref sNotification, objParams, ref _objStyle, ref _objFree, ref _objRow, ref _objIvy);
            }
        }

        [Fact]
        public void WirelessMenuListsTheAccessPointsTheCameraReports()
        {
            // Each page is asked for with the access point list command; ssid "home" and "shop"
            // are in base64, as the camera sends them.
            string sApList = "\"30029\": { \"ret\": 0, \"totalCnt\": 2, \"curCnt\": 2, \"APInfo\": [ { \"ssid\": \"aG9tZQ==\", \"encryption\": 1, \"encryptType\": 3, \"quality\": 80 }, { \"ssid\": \"c2hvcA==\", \"encryption\": 0, \"encryptType\": 0, \"quality\": 10 } ] }";
            RunWithCamera("02:00:00:00:16:05", SDKDefinedDevType.ALVOVIA_DEV_IPC, sApList, objParams =>
            {
                int nResult = 0;
                string sNotification = "";
                Assert.Equal(0, DevSetNetworkBusiness.HandleGetWirelessInfos(ref nResult, ref sNotification, in objParams, out int nTotal, out List<WirelessInfos> listWiFiInfos));
                Assert.Equal(2, nTotal);
                Assert.Equal(new[] { "home", "shop" }, listWiFiInfos.ConvertAll(objInfo => objInfo.SSID));
                Assert.True(listWiFiInfos[0].IsEncryption);
                // The camera reports a quality of 80 and the list holds 4, so Quality is not the
                // raw reported number.
                Assert.Equal(4, listWiFiInfos[0].Quality);
            });
        }

        /// <summary>
        /// Holds a device (DeviceInfosModule.AddOneDevice, IP login to the stand-in) whose camera
        /// answers sCommands, and runs actSetup on its setup parameters.
        /// </summary>
        private static void RunWithCamera(string sMac, SDKDefinedDevType nDevType, string sCommands, Action<SetupViewDevParams> actSetup)
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call gets its own file
            // and tests do not share settings.
            string sSettingsFile = Path.Combine(Path.GetTempPath(), "vms-setup-camera-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(sSettingsFile, "{ \"address\": \"127.0.0.1\", \"port\": 18800, \"user\": \"admin\", \"password\": \"cam-pass-1\", \"commands\": { " + sCommands + " } }");
            // The variable has to be set before AddOneDevice so that the login reads this test's
            // file.
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", sSettingsFile);
            try
            {
                // The trailing separator matters because the path is used as a folder prefix.
                GlobalDefines._sAppPath = Path.GetDirectoryName(typeof(DeviceSetupMenusTests).Assembly.Location) + Path.DirectorySeparatorChar;
                DevBaseInfos objBaseInfos = new DevBaseInfos();
                objBaseInfos._objInfoInDb.DevType = (uint)nDevType;
                objBaseInfos._objInfoInDb.Mac = sMac;
                objBaseInfos._objInfoInDb.IP = "127.0.0.1";
                objBaseInfos._objInfoInDb.Port = 18800;
                objBaseInfos._objInfoInDb.User = "admin";
                objBaseInfos._objInfoInDb.Password = "cam-pass-1";
                // Passed as null by ref; the add may fill it in, and the test does not read it.
                DeviceAbilities objAbilities = null;
                bool bIsDSTSupported = false;
                DeviceInfo objDeviceInfo = DeviceInfosModule.AddOneDevice(false, true, ref objBaseInfos, ref objAbilities, ref bIsDSTSupported);
                // The setup calls locate the device by this key alone, so it must come from the
                // added device rather than be built by hand.
                actSetup(new SetupViewDevParams { _sDevUniqueKey = objDeviceInfo._objBaseInfos._objInfoInDb.DevMapUniqueKey });
            }
            finally
            {
                // This runs even when an assertion inside actSetup fails, so a failed test does
                // not leave its device or settings behind for the next one.
                DeviceInfosModule.ClearOwnedDevList();
                Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", null);
                // File.Delete does not throw when the file is already gone.
                File.Delete(sSettingsFile);
            }
        }
    }
}

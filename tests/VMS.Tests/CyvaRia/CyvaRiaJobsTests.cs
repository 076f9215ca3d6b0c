using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using VMS.Tests.EvraVia;
using Xunit;

namespace VMS.Tests.CyvaRiaJobs
{
    /// <summary>
    /// CyvaRia's jobs as the client and its child processes use them.
    /// </summary>
    public class CyvaRiaJobsTests
    {
        [Fact]
        public void SdkRequestCrossesThePipeAsBytesWithItsFields()
        {
            IVYPrivProtocolHead objHead = new IVYPrivProtocolHead
            {
                nCmd = PrivProtocolCmd.SDKCallEx,
                nSdkCmdEx = PrivProtocolSdkCmdEx.CreateEx1,
                nSequence = 77,
                nChildProcSequence = 3,
                nDevType = SDKDefinedDevType.ALVOVIA_DEV_IPC,
                nTimeout = 15000,
                nChannel = 2,
                szOperateKey = "2_DEVKEY1",
            };
            RennoRexReqCreateEx1 objReq = new RennoRexReqCreateEx1
            {
                nP2PMode = ALVOVIA_P2P_MODE.IO_MODE_LOCAL_REMOTE_RELAY,
                devType = (int)SDKDefinedDevType.ALVOVIA_DEV_IPC,
                streamType = 1,
                szUid = "LOCALCAM000000000001",
                szMac = "02:00:00:00:00:01",
                szUser = "admin",
                szPassword = "cam-pass-1",
            };

            byte[] byteReqEx = null;
            IVYTranslateProtocol.TransPrivProtocolToArray(in objHead, in objReq, ref byteReqEx, out byte[] byteSent, out int nSentLen);

            IVYPrivProtocolHead objReadHead = new IVYPrivProtocolHead();
            object objRead = IVYTranslateProtocol.TransReqArrayToProtocol(in byteSent, ref objReadHead, out byte[] _);

            Assert.Equal(byteSent.Length, nSentLen);
            Assert.Equal(PrivProtocolSdkCmdEx.CreateEx1, objReadHead.nSdkCmdEx);
            Assert.Equal(77UL, objReadHead.nSequence);
            Assert.Equal("2_DEVKEY1", objReadHead.szOperateKey);
            RennoRexReqCreateEx1 objReadReq = Assert.IsType<RennoRexReqCreateEx1>(objRead);
            Assert.Equal(objReq.szUid, objReadReq.szUid);
            Assert.Equal(objReq.szMac, objReadReq.szMac);
            Assert.Equal(objReq.szUser, objReadReq.szUser);
            Assert.Equal(objReq.szPassword, objReadReq.szPassword);
            Assert.Equal(objReq.nP2PMode, objReadReq.nP2PMode);
            Assert.Equal(1, objReadReq.streamType);
        }

        /// <summary>
        /// The NVR upgrade page ranks its channels' hardware and firmware versions component by
        /// component (DevSetNVRChannelBusiness, highest and lowest bounds seeded by the first channel).
        /// </summary>
        [Fact]
        public void NvrChannelVersionsAreRankedByTheirFirstDifferingComponent()
        {
            // Hardware 1.5 is below 2.0 although its second component is larger.
            string[] szBounds = RankChannel("2.0", "1.0", "1.0", "1.0", "1.5", "1.0");
            Assert.Equal(new[] { "2.0", "1.0", "1.0", "1.0" }, szBounds);

            // Firmware 2.1 has fewer components than the highest and lowest 2.1.5, and is lower.
            szBounds = RankChannel("1.0", "2.1.5", "1.0", "2.1.5", "1.0", "2.1");
            Assert.Equal(new[] { "1.0", "2.1.5", "1.0", "2.1" }, szBounds);
        }

        /// <summary>
        /// After a failed UID login the route bits ask for DDNS (LoginDetailLogic sets both); a
        /// device that also has a LAN IP stored is then reached by its DDNS address, not its IP.
        /// </summary>
        [Fact]
        public void RetryRouteBitsForDdnsLogInByTheDdnsAddressThoughAnIpIsStored()
        {
            global::VMSDatabase.Model.Database.DevInfoInDb objInfoInDb = new global::VMSDatabase.Model.Database.DevInfoInDb
            {
                Uid = "LOCALCAM000000000001",
                IP = "192.168.1.20",
                Port = 80,
                DdnsIP = "cam.example.net",
                DdnsPort = 8080,
                DevOtherAbility = (1u << (int)DevLoginMethodBit.PriorTryDdnsDomainOrIp) | (1u << (int)DevLoginMethodBit.DdnsRetryFlag),
            };
            object[] szArgs = { false, LoginUsageType.GuardLogin, objInfoInDb, new ALVOVIA_URL(), null, null, null, false };
            object objOK = typeof(DeviceInfoManager).GetMethod("GetLoginMethod", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, szArgs);

            Assert.True((bool)objOK);
            Assert.Equal(DevLoginMethod.DDNSLogin, (DevLoginMethod)szArgs[4]);
            Assert.Equal("cam.example.net", ((ALVOVIA_URL)szArgs[3]).szUrl);
            Assert.Equal((ushort)8080, ((ALVOVIA_URL)szArgs[3]).usPort);
        }

        /// <summary>
        /// The GBK device name goes to the camera as hex text of every GBK byte: "Cam中" is five
        /// bytes (43 61 6D D6 D0), the last of them unpaired.
        /// </summary>
        [Fact]
        public void GbkDeviceNameOfOddByteLengthReachesTheCameraWhole()
        {
            TcpListener objPortFinder = new TcpListener(IPAddress.Loopback, 0);
            objPortFinder.Start();
            int nPort = ((IPEndPoint)objPortFinder.LocalEndpoint).Port;
            objPortFinder.Stop();
            HttpListener objListener = new HttpListener();
            objListener.Prefixes.Add("http://127.0.0.1:" + nPort + "/cgi-bin/");
            objListener.Start();
            Task<string> objServer = Task.Run(() =>
            {
                HttpListenerContext objContext = objListener.GetContext();
                string sName = objContext.Request.QueryString["devNameGbk"];
                byte[] byteReply = System.Text.Encoding.UTF8.GetBytes("<CGI_Result><result>0</result></CGI_Result>");
                objContext.Response.OutputStream.Write(byteReply, 0, byteReply.Length);
                objContext.Response.Close();
                return sName;
            });
            try
            {
                string sDevUniqueKey = StandInCameraDevice.Add("LOCALCAM000000000031");
                DeviceInfosModule.FindDevice(sDevUniqueKey)._objBaseInfos._objInfoInDb.Port = nPort;

                Assert.True(DevHttpCGIManager.SetDeviceNameGBK(sDevUniqueKey, "Cam中", out int nResult, out _));
                Assert.True(objServer.Wait(15000));
                Assert.Equal("43616DD6D0", objServer.Result);
            }
            finally
            {
                DeviceInfosModule.ClearOwnedDevList();
                objListener.Stop();
            }
        }

        /// <summary>
        /// The IO alarm sensitivity saved on the detection page is the one read back from the camera.
        /// </summary>
        [Fact]
        public void IoDetectionSensitivityReadsBackAsSaved()
        {
            string sIoAlarm = "\"32025\": { \"ret\": 0, \"channel\": 0, \"enable\": 1, \"snapInterval\": 1, \"triggerInterval\": 1, \"sensitivity\": 0, \"linkage\": 1, \"schedule\": [0, 0, 0, 0, 0, 0, 0] }, \"32023\": \"32025\"";
            RunWithCamera("LOCALCAM000000000032", sIoAlarm, objParams =>
            {
                int nResult = 0;
                string sNotification = "";
                DetectionRelatedParam objDetection = new DetectionRelatedParam { _bIsEnableIODetect = true, _nSenstivity = 1, _nTriggerInterval = 6, _nDetectLinkage = 1 };
                PCAudioAlarmInfos objPCAudio = new PCAudioAlarmInfos();
                DevSetDetectionBusiness.HandleSetIODetectInfos(ref nResult, ref sNotification, in objParams, ref objDetection, ref objPCAudio);

                objDetection = new DetectionRelatedParam();
                Assert.Equal(0, DevSetDetectionBusiness.HandleGetIODetectInfos(ref nResult, ref sNotification, in objParams, ref objDetection, ref objPCAudio));
                Assert.Equal(1, objDetection._nSenstivity);
            });
        }

        /// <summary>
        /// A camera that refuses the new address keeps its old one, and so does the stored device.
        /// </summary>
        [Fact]
        public void RefusedNetworkSettingsLeaveTheStoredAddressAsItWas()
        {
            // The camera answers the network get but has no set (IVY_RESULT_NOT_SUPPORT).
            string sNetParams = "\"30021\": { \"ret\": 0, \"dhcp\": 0, \"ip\": \"127.0.0.1\", \"httpPort\": 18800 }";
            RunWithCamera("LOCALCAM000000000033", sNetParams, objParams =>
            {
                int nResult = 0;
                string sNotification = "";
                DevIPSetParams objIPSetting = new DevIPSetParams { ip = "127.0.0.2", mask = "255.0.0.0", httpPort = 18801 };
                Assert.NotEqual(0, DevSetNetworkBusiness.HandleSetDevNetParams(ref nResult, ref sNotification, in objParams, ref objIPSetting));

                global::VMSDatabase.Model.Database.DevInfoInDb objInfoInDb = DeviceInfosModule.FindDevice(objParams._sDevUniqueKey)._objBaseInfos._objInfoInDb;
                Assert.Equal("127.0.0.1", objInfoInDb.IP);
                Assert.Equal(18800, objInfoInDb.Port);
            });
        }

        /// <summary>
        /// Holds the stand-in camera (StandInCameraDevice) under sUid, answering sCommands, and runs
        /// actSetup on its setup parameters.
        /// </summary>
        private static void RunWithCamera(string sUid, string sCommands, Action<SetupViewDevParams> actSetup)
        {
            string sSettingsFile = Path.Combine(Path.GetTempPath(), "vms-cyvaria-camera-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(sSettingsFile, "{ \"address\": \"127.0.0.1\", \"port\": 18800, \"user\": \"admin\", \"password\": \"cam-pass-1\", \"commands\": { " + sCommands + " } }");
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", sSettingsFile);
            try
            {
                GlobalDefines._sAppPath = Path.GetDirectoryName(typeof(CyvaRiaJobsTests).Assembly.Location) + Path.DirectorySeparatorChar;
                actSetup(new SetupViewDevParams { _sDevUniqueKey = StandInCameraDevice.Add(sUid) });
            }
            finally
            {
                DeviceInfosModule.ClearOwnedDevList();
                Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", null);
                File.Delete(sSettingsFile);
            }
        }

        /// <summary>
        /// Returns the highest hardware and firmware, then the lowest, after ranking one channel.
        /// </summary>
        private static string[] RankChannel(string sHighestHw, string sHighestFw, string sLowestHw, string sLowestFw, string sHw, string sFw)
        {
            CynoNia.Defines.DeviceDefines.DevInfosFromRequest objChannel = new CynoNia.Defines.DeviceDefines.DevInfosFromRequest
            {
                hardwareVersion = sHw,
                firmwareVersion = sFw,
            };
            object[] szArgs = { sHighestHw, sLowestHw, objChannel, sHighestFw, sLowestFw, "", "", "", "" };
            typeof(DevSetNVRChannelBusiness).GetMethod("AnalysisLowestOrHighestVersionInfos", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, szArgs);
            return new[] { (string)szArgs[0], (string)szArgs[3], (string)szArgs[1], (string)szArgs[4] };
        }
    }
}

using System;
using System.Reflection;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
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

using System;
using CynoNia.SDK;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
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
            // byteSent is what crosses the pipe, and nSentLen must cover all of it.
            IVYTranslateProtocol.TransPrivProtocolToArray(in objHead, in objReq, ref byteReqEx, out byte[] byteSent, out int nSentLen);

            IVYPrivProtocolHead objReadHead = new IVYPrivProtocolHead();
            // Only the bytes are needed to read back; the body comes back as object, so its type
            // is checked with IsType.
            object objRead = IVYTranslateProtocol.TransReqArrayToProtocol(in byteSent, ref objReadHead, out byte[] _);

            Assert.Equal(byteSent.Length, nSentLen);
            Assert.Equal(PrivProtocolSdkCmdEx.CreateEx1, objReadHead.nSdkCmdEx);
            // The sequence reads back as an unsigned 64-bit value, hence 77UL.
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
    }
}

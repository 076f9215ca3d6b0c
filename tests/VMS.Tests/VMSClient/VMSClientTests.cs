using CyvaRia.ChildProc;
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using CynoNia.SDK;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Xunit;

namespace VMS.Tests.SdkClient
{
    /// <summary>
    /// VMSClient.exe, the SDK child process: started by CyvaRia's ChildProcessManager, it answers the
    /// parent's SDK calls in the layout the parent reads.
    /// </summary>
    public class VMSClientTests
    {
        /// <summary>
        /// One SDK call as it crosses the pipes: the parent packs it, the child (VMSCmdTask) reads it,
        /// RennoRexCaller.ExcuteCmd answers, and the parent reads the answer back.
        /// </summary>
        private static object AskChild<TReq>(PrivProtocolSdkCmdEx nSdkCmdEx, TReq objReq)
        {
            IVYPrivProtocolHead objParentHead = new IVYPrivProtocolHead
            {
                nCmd = PrivProtocolCmd.SDKCallEx,
                nSdkCmdEx = nSdkCmdEx,
                nSequence = 42,
                nChildProcSequence = 1,
                szOperateKey = "0_DEV1",
            };
            byte[] byteReqEx = null;
            IVYTranslateProtocol.TransPrivProtocolToArray(in objParentHead, in objReq, ref byteReqEx, out byte[] byteSent, out int _);

            IVYPrivProtocolHead objChildHead = new IVYPrivProtocolHead();
            object objChildReq = IVYTranslateProtocol.TransReqArrayToProtocol(in byteSent, ref objChildHead, out byte[] byteChildReqEx);
            MethodInfo objExcuteCmd = Type.GetType("VMSClient.SDK.RennoRexCaller, VMSClient", true)
                .GetMethod("ExcuteCmd", BindingFlags.Public | BindingFlags.Static);
            object[] szArgs = { objChildHead, objChildReq, byteChildReqEx, null, 0 };
            objExcuteCmd.Invoke(null, szArgs);
            byte[] byteAnswer = (byte[])szArgs[3];
            Assert.Equal(byteAnswer.Length, (int)szArgs[4]);

            object objAnswer = IVYTranslateProtocol.TransRespArrayToProtocol(in byteAnswer, out IVYPrivProtocolHead objAnswerHead);
            Assert.Equal(42UL, objAnswerHead.nSequence);
            Assert.Equal(nSdkCmdEx, objAnswerHead.nSdkCmdEx);
            return objAnswer;
        }

        [Fact]
        public void SdkCallsWithNoDeviceBehindThemAreAnsweredAsFailedInTheParentsMeaning()
        {
            // No camera here (the device SDK absent, or its stand-in without a camera): each answer
            // must still come back in the reply type the parent reads, and read as a failure.
            RennoRexRespResultCodeOnly objLogin = Assert.IsType<RennoRexRespResultCodeOnly>(
                AskChild(PrivProtocolSdkCmdEx.Login, new RennoRexReqByHandleNT { nLoginHandle = 3, nTimeout = 1000 }));
            Assert.NotEqual((int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS, objLogin.nResult);

            // CheckHandle's result is read as a handle state: a failure must not read as "valid" (1).
            RennoRexRespResultCodeOnly objCheck = Assert.IsType<RennoRexRespResultCodeOnly>(
                AskChild(PrivProtocolSdkCmdEx.CheckHandle, new RennoRexReqByHandle { nLoginHandle = 3 }));
            Assert.Equal((int)ALVOVIA_HANDLE_STATE.EN_HANDLE_STATE_INValID, objCheck.nResult);

            // Discovery answers the node count (0) and no nodes; no answer would leave the parent's count as it was.
            RennoRexRespRetNDatas objFound = Assert.IsType<RennoRexRespRetNDatas>(
                AskChild(PrivProtocolSdkCmdEx.Discovery, new RennoRexReqDiscovery { nSearchCount = 8 }));
            Assert.Equal(0, objFound.nResult);
            Assert.Null(objFound.byteResponseDatas);
        }

        [Fact]
        public void ChildStartedByTheParentLogsInToTheCameraOnlyWithItsPassword()
        {
            // The parent starts VMSClient.exe and seals its start values and the device account with
            // the run's pipe keys; the child reads them, connects its pipes and asks the camera stand-in.
            string sSettingsFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vms-child-camera-" + Guid.NewGuid().ToString("N") + ".json");
            System.IO.File.WriteAllText(sSettingsFile, "{ \"address\": \"127.0.0.1\", \"port\": 18800, \"user\": \"admin\", \"password\": \"cam-pass-1\" }");
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", sSettingsFile);
            try
            {
                UseTestFolderAsAppPath();
                Assert.Equal((int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR, LoginThroughChild("wrong-pass"));
                Assert.Equal((int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS, LoginThroughChild("cam-pass-1"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", null);
                System.IO.File.Delete(sSettingsFile);
            }
        }

        [Fact]
        public void ChildKeepsRunningWhenTheParentsWatchdogChecksIt()
        {
            // The watchdog (HandleEnsureProcRunning) kills a tracked child it finds not responding;
            // Mono reports Responding false for every process.
            UseTestFolderAsAppPath();
            Assert.NotNull(ChildProcessManagerSingleton.Instance);
            ChildProcessParams objParams = new ChildProcessParams { nChildProcType = PrivChildProcType.SDKProc };
            Assert.True(ChildProcessManager.CreateProcessInChildManager(objParams, "DEV2", SdkChildProcessManager.GetChildStartupID(),
                out int _, out Process objChild));

            typeof(ChildProcessManager).GetMethod("HandleEnsureProcRunning", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.False(objChild.WaitForExit(1000));
        }

        /// <summary>
        /// An IP login as DeviceInfoManager makes it: ensure the device's child (started at the first
        /// login, checked and kept at the next), create a handle in it, then log in.
        /// </summary>
        private static int LoginThroughChild(string sPassword)
        {
            ChildProcessManager.EnsureSDKChildProcess(SDKDefinedDevType.ALVOVIA_DEV_IPC, VMSDevType.VMS_DEV_IPC, false, "DEV1");
            ALVOVIA_URL objUrl = new ALVOVIA_URL { szUrl = "127.0.0.1", usPort = 18800 };
            uint nHandle = SdkProtocolCaller.ALVOVIA_CreateEx("DEV1", ref objUrl, new byte[0], new byte[0], Encoding.Default.GetBytes("admin"),
                Encoding.Default.GetBytes(sPassword), ALVOVIA_P2P_MODE.IO_MODE_LOCAL_REMOTE_RELAY, (int)SDKDefinedDevType.ALVOVIA_DEV_IPC, 0, PrivProtocolSdkCmdEx.CreateEx3);
            return SdkProtocolCaller.ALVOVIA_Login("DEV1", (uint)SDKDefinedDevType.ALVOVIA_DEV_IPC, nHandle, 15000);
        }

        /// <summary>
        /// ChildProcessManager starts GlobalDefines._sAppPath + "VMSClient.exe"; under the xunit runner the
        /// base directory comes without its trailing separator, so the setting is pointed at this folder.
        /// </summary>
        private static void UseTestFolderAsAppPath()
        {
            CynoNia.Defines.GlobalDefines._sAppPath = System.IO.Path.GetDirectoryName(typeof(VMSClientTests).Assembly.Location) + System.IO.Path.DirectorySeparatorChar;
        }
    }
}

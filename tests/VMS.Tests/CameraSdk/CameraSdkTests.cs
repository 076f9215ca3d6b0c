/*
 * Runs the camera SDK calls in the order the client makes them: it writes a camera description to
 * a temporary JSON file, points CAMERA_SDK_SETTINGS at it, then searches the LAN, logs in with a
 * wrong and then the right password, reads, changes and rereads motion detection, and logs out.
 * The helpers turn text into NUL-terminated SDK bytes and wrap handle creation and command sends.
 * The finally block removes the variable and the file, so later tests do not read this camera.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using CynoNia.Defines.DeviceDefines;
using CynoNia.SDK;
using Newtonsoft.Json;
using Xunit;

namespace VMS.Tests.CameraSdk
{
    /// <summary>
    /// RennoRexHandler's SDK imports, called as VMSClient calls them, reach the camera stand-in
    /// (stubs/CameraSdk, mapped for Mono by CynoNia.dll.config); the run's settings file describes the camera.
    /// </summary>
    public class CameraSdkTests
    {
        /// <summary>
        /// Each value here is asserted below: address and port in the search and login, uid in the
        /// search node, password in the login, and the ten area entries in the motion detection
        /// reply.
        /// </summary>
        private const string _sCameraSettings = "{ \"address\": \"127.0.0.1\", \"port\": 18800, \"uid\": \"LOCALCAM000000000001\", \"mac\": \"02:00:00:00:00:01\","
            + " \"name\": \"Stand-in camera\", \"user\": \"admin\", \"password\": \"cam-pass-1\","
            + " \"commands\": { \"24033\": { \"ret\": 0, \"enable\": 1, \"sensitivity\": 1, \"area\": [1023, 1023, 1023, 1023, 1023, 1023, 1023, 1023, 1023, 1023] },"
            + " \"24031\": \"24033\" } }";

        [Fact]
        public unsafe void CameraIsFoundLogsInOnlyWithItsAccountAndAnswersTheMotionDetectionGetAndSet()
        {
            // A fresh GUID in "N" form gives each run its own file name.
            string sSettingsFile = Path.Combine(Path.GetTempPath(), "vms-camera-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(sSettingsFile, _sCameraSettings);
            // The variable is process-wide, so it is set before any SDK call in this test.
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", sSettingsFile);
            try
            {
                RennoRexHandler.IniteSdk(false);

                // LAN search: the node is read as DeviceInfosModuleEx reads it.
                ALVOVIA_DEV_NODE* pNodes = stackalloc ALVOVIA_DEV_NODE[8];
                // On entry this is the capacity of the eight-node buffer; on return it is the
                // number of devices found.
                int nCount = 8;
                RennoRexHandler.ALVOVIA_Discovery(pNodes, ref nCount);
                Assert.Equal(1, nCount);
                Assert.Equal("127.0.0.1", new IPAddress(pNodes->uIP).ToString());
                Assert.Equal(18800, pNodes->usPort);
                // szUid is read as 64 bytes and cut at the first NUL.
                Assert.Equal("LOCALCAM000000000001", Encoding.Default.GetString(pNodes->szUid, 64).Split('\0')[0]);

                // IP login as GuardLoginHandlesEx creates it: a wrong password gives the SDK's account error.
                ALVOVIA_URL objUrl = new ALVOVIA_URL { szUrl = "127.0.0.1", usPort = 18800 };
                // Each account gets its own handle; both handles are destroyed at the end.
                uint nWrongHandle = (uint)CreateHandle(ref objUrl, "admin", "wrong");
                Assert.Equal((int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR, RennoRexHandler.ALVOVIA_Login(nWrongHandle, 1000));
                uint nHandle = (uint)CreateHandle(ref objUrl, "admin", "cam-pass-1");
                Assert.Equal((int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS, RennoRexHandler.ALVOVIA_Login(nHandle, 1000));

                // Motion detection as DevSetDetectionBusiness asks it: get 24033 with the channel JSON, set 24031 with the model.
                string sGet = JsonConvert.SerializeObject(new JsonChanModel { channel = 0, model = 0 });
                JalvirexRowColumnMDetectInfos objMDetect = JsonConvert.DeserializeObject<JalvirexRowColumnMDetectInfos>(SendCommand(nHandle, 24033u, sGet));
                Assert.Equal(1, objMDetect.enable);
                Assert.Equal(10, objMDetect.area.Count);

                // A set through 24031 must change what 24033 returns, as the reread below shows.
                objMDetect.enable = 0;
                Assert.Equal("{\"ret\":0}", SendCommand(nHandle, 24031u, JsonConvert.SerializeObject(objMDetect)));
                Assert.Equal(0, JsonConvert.DeserializeObject<JalvirexRowColumnMDetectInfos>(SendCommand(nHandle, 24033u, sGet)).enable);

                // Logout ends the session.
                RennoRexHandler.ALVOVIA_Logout(nHandle);
                // Logout leaves the handle existing but invalid, so it still needs Destroy, as
                // does the handle whose login failed.
                Assert.Equal(ALVOVIA_HANDLE_STATE.EN_HANDLE_STATE_INValID, RennoRexHandler.ALVOVIA_CheckHandle(nHandle));
                RennoRexHandler.ALVOVIA_Destroy(nHandle);
                RennoRexHandler.ALVOVIA_Destroy(nWrongHandle);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", null);
                File.Delete(sSettingsFile);
            }
        }

        private static int CreateHandle(ref ALVOVIA_URL objUrl, string sUser, string sPassword)
        {
            // Every text argument, the two empty ones included, goes through GetSdkBytes.
            return RennoRexHandler.ALVOVIA_CreateEx_3(ref objUrl, GetSdkBytes(""), GetSdkBytes(""), GetSdkBytes(sUser), GetSdkBytes(sPassword),
                ALVOVIA_P2P_MODE.IO_MODE_LOCAL_REMOTE_RELAY, ALVOVIA_P2P_MODE.IO_MODE_LOCAL_REMOTE_RELAY, 0, 0);
        }

        private static string SendCommand(uint nHandle, uint nCmd, string sCmd)
        {
            byte[] byteCmd = Encoding.Default.GetBytes(sCmd);
            // A 24 KiB reply buffer; its length goes in as the capacity and comes back as the
            // bytes written.
            byte[] byteResponse = new byte[24 * 1024];
            int nResponseLen = byteResponse.Length;
            // Any non-zero SDK result fails the test here, before the reply is decoded.
            Assert.Equal(0, RennoRexHandler.ALVOVIA_SendCommand(nHandle, nCmd, byteCmd, byteCmd.Length, byteResponse, ref nResponseLen, 1000));
            // Only the nResponseLen bytes written are decoded, not the whole buffer.
            return Encoding.Default.GetString(byteResponse, 0, nResponseLen);
        }

        private static byte[] GetSdkBytes(string sText)
        {
            // The SDK takes C-style strings, so a NUL ends each one; "" becomes the single byte 0.
            return Encoding.Default.GetBytes(sText + "\0");
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using CynoNia.Defines;
using CynoNia.SDK;
using CyvaRia.SDKHelper;
using Xunit;

namespace VMS.Tests.EvraVia.Playback
{
    /// <summary>
    /// SD card playback search (PlaybackExpandView -> VMSLiveViewDefines.DoSearchPlayback ->
    /// DevicePlaybackManager.GetPlaybackRecordList) of an IP camera the client holds, through the
    /// VMSClient child down to the camera stand-in.
    /// </summary>
    public class SdCardPlaybackTests
    {
        [Fact]
        public void SdCardSearchAsksTheCamera()
        {
            string sSettingsFile = Path.Combine(Path.GetTempPath(), "vms-sd-camera-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(sSettingsFile, "{ \"address\": \"127.0.0.1\", \"port\": 18800, \"user\": \"admin\", \"password\": \"cam-pass-1\" }");
            Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", sSettingsFile);
            try
            {
                GlobalDefines._sAppPath = Path.GetDirectoryName(typeof(SdCardPlaybackTests).Assembly.Location) + Path.DirectorySeparatorChar;
                string sKey = StandInCameraDevice.Add("LOCALCAM000000000010");

                DeviceViewKeys objKeys = new DeviceViewKeys { _nSDKDefinedDevType = SDKDefinedDevType.ALVOVIA_DEV_IPC };
                objKeys._objDevKeysInPlayer._sDevUniqueKey = sKey;
                var dicFiles = new ConcurrentDictionary<DeviceViewKeys, VMSRecordInfos>();
                dicFiles.TryAdd(objKeys, new VMSRecordInfos());
                DateTime objDay = DateTime.UtcNow.Date;

                // The search logs in (starting the device's child); the child answers on its playback
                // pipe a moment after it starts, and a search before that gets no answer (1).
                int nResult = 1;
                SpinWait.SpinUntil(() => 1 != (nResult = DevicePlaybackManager.GetPlaybackRecordList(SearchUIRecordType.AllRecord, objKeys,
                    objDay, objDay.AddDays(1), ref dicFiles, out bool _)), 20000);

                // The camera holds no recordings: its search answers IVY_RESULT_FAILED and lists nothing.
                // A search that never asks it returns the login's success.
                Assert.Equal((int)ALVOVIA_RESULT.IVY_RESULT_FAILED, nResult);
                Assert.Empty(dicFiles[objKeys].listRecordInfos);
            }
            finally
            {
                DeviceInfosModule.ClearOwnedDevList();
                Environment.SetEnvironmentVariable("CAMERA_SDK_SETTINGS", null);
                File.Delete(sSettingsFile);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using CynoNia.Defines;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CyvaRia.Model.FileRelated;
using CyvaRia.SDKHelper;
using Xunit;

namespace VMS.Tests.EvraVia.Playback
{
    /// <summary>
    /// Local-file playback lists what PC recording left: the stop renames the recorded file with its
    /// end time (DeviceRecordManager.StopRecord -> FilesManager), and the playback search of the day
    /// (VMSLiveViewDefines -> VMSFileHelper.GetPlaybackRecordList) finds it with its span and type.
    /// </summary>
    public class LocalRecordPlaybackTests
    {
        [Fact]
        public void StoppedRecordingIsListedForLocalPlayback()
        {
            string sOldRecordPath = VMSPathHelper._sRecordPath;
            string sDevKey = "PBTEST" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (ScratchClientFolder objScratch = new ScratchClientFolder("vms-rec"))
            {
                try
                {
                    string sRoot = objScratch._sRoot;
                    LocalConfigHelper._RecordPath = sRoot + "/";

                    DevBaseInfos objBaseInfos = new DevBaseInfos();
                    objBaseInfos._objInfoInDb.DevMapUniqueKey = sDevKey;
                    objBaseInfos._objDevFlagsFromVMS._nVMSDevType = VMSDevType.VMS_DEV_IPC;
                    DeviceAbilities objAbilities = null;
                    bool bIsDST = false;
                    Assert.NotNull(DeviceInfosModule.AddOneDevice(false, true, ref objBaseInfos, ref objAbilities, ref bIsDST));

                    // The file a recording starts (the name VMSFileHelper.GetRecordFileFullName gives;
                    // it reads a WPF language resource, so it can't run here); a tiny one is dropped at stop.
                    DateTime objBegin = DateTime.Now.Date.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute);
                    string sRecordDir = Path.Combine(sRoot, sDevKey, objBegin.ToString("yyyyMMdd")) + "/";
                    Directory.CreateDirectory(sRecordDir);
                    string sFile = sRecordDir + objBegin.ToString("yyyy-MM-dd__HH_mm_ss") + "#A.avi";
                    File.WriteAllBytes(sFile, new byte[6000]);
                    DateTime objEnd = objBegin.AddSeconds(30);

                    FilesManager.RenameOrDeleteRecordFiles(objBegin, objEnd, ALVOVIA_STREAM_FMT.ALVOVIA_STREAMFMT_MAINTREAM, sRecordDir, out string sNewName);
                    Assert.False(File.Exists(sFile));

                    DeviceViewKeys objKeys = new DeviceViewKeys { _sDevOperateKey = sDevKey };
                    objKeys._objDevKeysInPlayer._sDevUniqueKey = sDevKey;
                    SortedList<DateTime, DevPlaybackInfos> listFiles = new SortedList<DateTime, DevPlaybackInfos>();
                    VMSFileHelper.GetPlaybackRecordList(SearchUIRecordType.AlarmRecord, objKeys, objBegin.Date, objEnd, ref listFiles);

                    DevPlaybackInfos objFound = Assert.Single(listFiles.Values);
                    Assert.Equal(sNewName, objFound._sFileName);
                    Assert.Equal(objBegin, objFound._objBeginTime);
                    Assert.Equal(objEnd, objFound._objEndTime);
                    Assert.Equal(RecordType.AlarmRecord, objFound._nVMSRecordType);
                    Assert.Equal(PlaybackPathType.LocalPath, objFound._nPlaybackPathType);

                    // A motion-only search leaves the alarm recording out.
                    listFiles.Clear();
                    VMSFileHelper.GetPlaybackRecordList(SearchUIRecordType.SEARCH_TYPE_MOTION, objKeys, objBegin.Date, objEnd, ref listFiles);
                    Assert.Empty(listFiles);
                }
                finally
                {
                    VMSPathHelper._sRecordPath = sOldRecordPath;
                }
            }
        }
    }
}

/*
 * Builds and parses the on-disk names of local recordings, snapshots, thumbnails and per-device
 * temp and config files. The writers lay paths out as a base path, then the device operate key,
 * then a channel folder for non-IPC devices, and for records and snapshots a yyyyMMdd folder; they
 * call JudgeNCreateDirectory first and return null when it fails. GetPlaybackRecordList reads one
 * day folder back and passes each candidate name to CheckIfIsDstRecordFile, which decodes
 * "begin+end#type#stream" into a DevPlaybackInfos and filters it by record type and time. Every
 * method catches its own exceptions and hands them to ExceptionHelper, so callers see empty, null
 * or default results rather than throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using CynoNia.Model.Device;
using FFmpeg.AutoGen;
using CynoNia.SDK;
using CyvaRia.Model.Device;
using CynoNia.Model.Wins;
using CynoNia.Model.VMSHelper;
using CyvaRia.SDKHelper;
using System.Runtime.InteropServices;

namespace CyvaRia.Model.FileRelated
{
	public class VMSFileHelper
	{
		/// <summary>
		/// Sets objPlaybackFileInfos only when the name passes both the type filter and the time
		/// filter; otherwise it is left as passed in, which is why the caller resets it to null
		/// before each call and tests it afterwards. objFileBeginTime is written as soon as the
		/// begin time parses, even for a file the time checks then reject.
		/// </summary>
		private static void CheckIfIsDstRecordFile(SearchUIRecordType nRecordType, string sRecordFilePath,
            string sFileName, DateTime objSearchBeginTime, DateTime objSearchEndTime,
            ref DateTime objFileBeginTime, ref DevPlaybackInfos objPlaybackFileInfos)
        {
            try
            {
                // Both tags start as "#" and get the text after each '#' appended, so they compare
                // directly with literals such as "#S" and "#H".
                string sRecordFileType = '#'.ToString();
                string sSmartType = '#'.ToString();
                // For "2015-03-16__18_53_08+2015-03-16__19_00_00#A#H.mp4" the part before '.'
                // splits on '#' into the date range, "A" and "H", giving sRecordFileType "#A" and
                // sSmartType "#H".
                string sFileNameNoDateMask = sFileName.Split('.')[0];
                if (StringHelper.Contains(sFileNameNoDateMask, '#', StringComparison.OrdinalIgnoreCase))
                {
                    string[] sFileMask = sFileNameNoDateMask.Split('#');
                    sFileNameNoDateMask = sFileMask[0];
                    if (sFileMask.Length >= 2)
                        sRecordFileType += sFileMask[1];
                    if (sFileMask.Length >= 3)
                        sSmartType += sFileMask[2];
                }
                else//normal do not have # type, here recode it
                {
                    // A name with no '#' counts as "#M", so the filters below and the record type
                    // mapping treat it as a motion recording.
                    sRecordFileType += "M";
                }

                //filter in case, unlikely
                bool bIsPassThisFile = false;
                // Each search type lists the tags it accepts; ScheduleRecord accepts "#S", "#A"
                // and "#M", and any search type not listed accepts every tag, including a bare "#"
                // from a name such as "...#.mp4".
                switch (nRecordType)
                {
                    case SearchUIRecordType.SEARCH_TYPE_SMART:
                        if (!sRecordFileType.Equals("#S"))
                            bIsPassThisFile = true;
                        break;
                    case SearchUIRecordType.SEARCH_TYPE_MOTION:
                        if (!sRecordFileType.Equals("#M"))
                            bIsPassThisFile = true;
                        break;
                    case SearchUIRecordType.AlarmRecord:
                        if (!sRecordFileType.Equals("#A"))
                            bIsPassThisFile = true;
                        break;
                    case SearchUIRecordType.SEARCH_TYPE_SMARTNALARM:
                        if (!sRecordFileType.Equals("#S") &&
                            !sRecordFileType.Equals("#A"))
                            bIsPassThisFile = true;
                        break;
                    case SearchUIRecordType.SEARCH_TYPE_SMARTNMOTION:
                        if (!sRecordFileType.Equals("#S") &&
                            !sRecordFileType.Equals("#M"))
                            bIsPassThisFile = true;
                        break;
                    case SearchUIRecordType.SEARCH_TYPE_ALARMNMOTION:
                        if (!sRecordFileType.Equals("#A") &&
                            !sRecordFileType.Equals("#M"))
                            bIsPassThisFile = true;
                        break;
                    case SearchUIRecordType.ScheduleRecord:
                        if (!sRecordFileType.Equals("#S") &&
                            !sRecordFileType.Equals("#A") &&
                            !sRecordFileType.Equals("#M"))
                            bIsPassThisFile = true;
                        break;
                    default:
                        break;
                }
                if (bIsPassThisFile)
                    return;

                //2015-03-16__18_53_08+2015-04-16__18_53_08
                string sDateBegin = sFileNameNoDateMask.Split('+')[0];
                if (null == sFileNameNoDateMask || null == sDateBegin)
                    return;

                // The caller only passes names containing '+'; if the range had no '+', indexing
                // [1] would throw and the catch would leave no result.
                string sDateEnd = sFileNameNoDateMask.Split('+')[1];
                // Both ends must match this exact pattern in the local culture; any other text
                // throws, and the file is skipped through the catch.
                objFileBeginTime = DateTime.ParseExact(sDateBegin, "yyyy-MM-dd__HH_mm_ss", GlobalDefines._objLocalCultureInfo);
                DateTime objFileEndTime = DateTime.ParseExact(sDateEnd, "yyyy-MM-dd__HH_mm_ss", GlobalDefines._objLocalCultureInfo);


                // Only the day of the month is compared, because the caller has already picked the
                // folder from the search begin date's yyyyMMdd.
                if (objSearchBeginTime.Day != objFileBeginTime.Day)
                    return;
                // A file ending after the search end is dropped; a file's begin time is not
                // checked against objSearchBeginTime, so a recording that began earlier on the
                // same day is still kept.
                if (objSearchEndTime.CompareTo(objFileEndTime) < 0)
                    return;

                // sRecordFilePath already ends in "/", so Path.Combine just appends the file name.
                objPlaybackFileInfos = new DevPlaybackInfos()
                {
                    _sFileName = sFileName,
                    _sFileFullName = Path.Combine(sRecordFilePath, sFileName),
                    _objBeginTime = objFileBeginTime,
                    _objEndTime = objFileEndTime,
                    _nPlaybackPathType = PlaybackPathType.LocalPath,
                    _nPlaybackStreamType = ALVOVIA_STREAM_FMT.ALVOVIA_STREAMFMT_MAINTREAM
				}
                ;
                // Only a "#H" stream tag selects the major stream; an empty second tag or any
                // other tag keeps the main stream set above.
                if (sSmartType.Equals("#H"))
                    objPlaybackFileInfos._nPlaybackStreamType = ALVOVIA_STREAM_FMT.ALVOVIA_STREAMFMT_MAJORSTREAM;

                // The "#" prefix is always present, so the IsEmpty branch is never taken; "#S"
                // maps to ScheduleRecord, and any other tag, "#M" included, maps to MotionDetectionRecord.
                objPlaybackFileInfos._nVMSRecordType = StringHelper.IsEmpty(ref sRecordFileType)
                    ? RecordType.MotionDetectionRecord
                    : sRecordFileType.Equals("#S")
                        ? RecordType.ScheduleRecord
                        : sRecordFileType.Equals("#A")
                            ? RecordType.AlarmRecord
                            : RecordType.MotionDetectionRecord;
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
        //Searh and compare all recordfiles,notice if now function is in UI thread
        public static uint GetPlaybackRecordList(SearchUIRecordType nRecordType,DeviceViewKeys objDevViewKeys,
            DateTime objSearchBeginTime, DateTime objSearchEndTime, 
            ref SortedList<DateTime, DevPlaybackInfos> listPlaybackFiles)
        {
            // Success is returned for a null list, an unknown device and files that fail to parse;
            // only a missing day folder gives another code. The list is filled in place and never
            // cleared, so entries from earlier calls stay.
            uint nRes = (uint)(int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
            try
            {
                if (listPlaybackFiles == null)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "GetPlaybackRecordList null dic");
                    return nRes;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "GetPlaybackRecordList Begin");
                DeviceInfo objInfo = DeviceInfosModule.FindDevice(objDevViewKeys._objDevKeysInPlayer._sDevUniqueKey);
                if (objInfo == null)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "GetPlaybackRecordList null device");
                    return nRes;
                }


                // For an NVR with operate key "K" on channel 3, searched for 2015-03-16, this
                // becomes _RecordPath + "K/3/20150316/"; other device types have no channel
                // folder.
                string sSearchRecordDirPath = LocalConfigHelper._RecordPath + objDevViewKeys._sDevOperateKey + "/";
                if (objInfo._objBaseInfos._objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_NVR)
                {
                    sSearchRecordDirPath += objDevViewKeys._objDevKeysInPlayer._nDevChannel.ToString() + "/";
                }
                sSearchRecordDirPath += objSearchBeginTime.ToString("yyyyMMdd") + "/";
                LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "GetPlaybackRecordList path", sSearchRecordDirPath);

                if (!Directory.Exists(sSearchRecordDirPath))
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "GetPlaybackRecordList path not Exists", sSearchRecordDirPath);
                    // The same code is returned here and at the DirectoryInfo check below, so
                    // callers can tell a missing day folder from a successful search.
                    return 267386882u;
                }

                DirectoryInfo objDir = new DirectoryInfo(sSearchRecordDirPath);
                if (!objDir.Exists)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "GetPlaybackRecordList DirectoryInfo not Exists", sSearchRecordDirPath);
                    return 267386882u;
                }

                // Only a placeholder: CheckIfIsDstRecordFile overwrites it with the parsed begin
                // time before it is used as the key.
                DateTime objDstRecordBeginTime = DateTime.Now;
                DevPlaybackInfos objPlaybackInfos = null;

                foreach (var objFile in objDir.GetFileSystemInfos())
                {
                    try
                    {
                        FileInfo objRecordFileInfo = objFile as FileInfo;
                        if (objRecordFileInfo == null)
                            continue;
                        // A file name must contain '+', '.', and ".mp4" or ".avi" anywhere in it,
                        // ignoring case; subfolders and other files are skipped before any
                        // parsing.
                        if (!StringHelper.Contains(objRecordFileInfo.Name, '+', StringComparison.OrdinalIgnoreCase) ||
                            !StringHelper.Contains(objRecordFileInfo.Name, '.', StringComparison.OrdinalIgnoreCase) ||
                            !(StringHelper.Contains(objRecordFileInfo.Name, ".mp4", StringComparison.OrdinalIgnoreCase) ||
                              StringHelper.Contains(objRecordFileInfo.Name, ".avi", StringComparison.OrdinalIgnoreCase)))
                            continue;
                        //check if is dst record file we need
                        objPlaybackInfos = null;
                        CheckIfIsDstRecordFile(nRecordType, sSearchRecordDirPath, objRecordFileInfo.Name,
                            objSearchBeginTime, objSearchEndTime, ref objDstRecordBeginTime, ref objPlaybackInfos);
                        if (null == objPlaybackInfos)
                            continue;

                        //save dst item, duplicate in file begin time,will not happen
                        listPlaybackFiles.Add(objDstRecordBeginTime, objPlaybackInfos);
                    }
                    catch (Exception exs)
                    { ExceptionHelper.ExceptionParser(false, ref exs); }
                }




                LogHelper.WriteDebugLog(0, LogWriteFilter._nLocalRecordDebugLog, "GetPlaybackRecordList find objFile size", listPlaybackFiles.Count);
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }

            return nRes;
        }

        /// <summary>
        /// Both ref arguments are outputs: sRecordPath gets the day folder and objBeginTime the
        /// start time written into the name.
        /// </summary>
        public static string GetRecordFileFullName(string sDevOperateKey, ref string sRecordPath, ref DateTime objBeginTime, RecordType nRecordType, int nChannel, bool bIsIPC)
        {
            string sTempRecordFullName = string.Empty;
            try
            {
                // The current time is cut to whole seconds, so objBeginTime equals the
                // second-precision time in the file name.
                objBeginTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                                DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                sRecordPath = LocalConfigHelper._RecordPath;
                sRecordPath += sDevOperateKey + @"\";
                if (!bIsIPC)
                    sRecordPath += nChannel.ToString() + @"\";
                sRecordPath += objBeginTime.ToString("yyyyMMdd") + @"\";
                // Returns null when the folder cannot be made, unlike the empty string or partial
                // name returned after an exception.
                if (!JudgeNCreateDirectory(sRecordPath, LocalConfigHelper._RecordPath, VMSTaskType.RecordTask, false))
                    return null;
                // With key "K", channel 3, not IPC, motion, MP4, at 2015-03-16 18:53:08 the result
                // is _RecordPath + "K\3\20150316\2015-03-16__18_53_08#M.mp4".
                sTempRecordFullName = sRecordPath + objBeginTime.ToString("yyyy-MM-dd__HH_mm_ss");

                // Any other RecordType value gets no tag, and GetPlaybackRecordList reads an
                // untagged name as "#M".
                if (nRecordType == RecordType.MotionDetectionRecord)
                    sTempRecordFullName += "#M";
                else if (nRecordType == RecordType.ScheduleRecord)
                    sTempRecordFullName += "#S";
                else if (nRecordType == RecordType.AlarmRecord)
                    sTempRecordFullName += "#A";

                // The extension follows the global record container setting, which matches the two
                // extensions the playback search accepts.
                if (GlobalDefines._objRecordType == ALVOVIA_RECORD_TYPE.ALVOVIA_RECORD_AVI)
                    sTempRecordFullName += ".avi";
                else
                    sTempRecordFullName += ".mp4";
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }

            return sTempRecordFullName;
        }
        /// <summary>
        /// Returns true only when the directory exists after the call; an existing file at the path
        /// or any exception gives false.
        /// </summary>
        public static bool JudgeNCreateDirectory(string sPath, string sOperateName, VMSTaskType objDevTaskOperateType, bool bIsInUiThread)
        {
            bool bRet = false;
            string sErrInfo = string.Empty;
            try
            {
                // Forward slashes become backslashes first, so the '\\' checks below see every
                // separator.
                if (Enumerable.Contains<char>(sPath, '/'))
                    sPath = sPath.Replace('/', '\\');
                // This folds every "\\" pair into one, but a leading UNC prefix is kept as it
                // is.
                if (sPath.Contains(@"\\"))
                    sPath = sPath.StartsWith(@"\\") ? @"\\" + sPath.Substring(2).Replace(@"\\", @"\") : sPath.Replace(@"\\", @"\");
                // Any '.' anywhere in the path makes the text after the last backslash be dropped
                // as a file name: "D:/rec/a.mp4" becomes "D:\rec\a.mp4", then "D:\rec", then
                // "D:\rec\".
                if (Enumerable.Contains<char>(sPath, '.'))//file name ,so ignore it
                    sPath = sPath.Substring(0, sPath.LastIndexOf('\\'));
                // A trailing backslash is added when missing; an empty path is left as it is,
                // since -1 is not less than -1.
                if (sPath.LastIndexOf('\\') < sPath.Length - 1)
                    sPath += @"\";
                sErrInfo = string.Format("{0} : {1}", sOperateName, LanguageDefines._objOperatePathError);
                if (File.Exists(sPath))
                {
                    return bRet;
                }
                if (!Directory.Exists(sPath))
                {
                    // Directory.CreateDirectory makes every missing parent as well; the second
                    // Exists check confirms it worked.
                    Directory.CreateDirectory(sPath);
                }
                if (!Directory.Exists(sPath))
                {
                    return bRet;
                }
                bRet = true;
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }

            return bRet;
        }
        /// <summary>
        /// sPath gets the day folder; the return value is the full .bmp name, or null if the folder
        /// could not be made.
        /// </summary>
        public static string GetSnapFileFullName(bool bIsUserManualCapture, string sDevOperateKey, int nChannel, bool bIsIPC, out string sPath)
        {
            string sFileFullPath = string.Empty;
            sPath = string.Empty;
            try
            {
                // Manual captures go under the screenshot path; all other snaps go under the temp
                // path.
                sPath = bIsUserManualCapture ? LocalConfigHelper._ScreenShotPath : VMSPathHelper._sTempPath;
                if (sPath.LastIndexOf('\\') < sPath.Length - 1)
                    sPath += @"\";
                sPath += sDevOperateKey + @"\";
                if (!bIsIPC)
                    sPath += nChannel.ToString() + @"\";
                sPath += DateTime.Now.ToString("yyyyMMdd") + @"\";
                if (!JudgeNCreateDirectory(sPath, VMSPathHelper._sSnapPath, VMSTaskType.SnapShotTask, false))
                    return null;
                // Manual captures are named by the second, such as "2015-03-16__18_53_08.bmp",
                // while every other snap is "Temp.bmp" and replaces the previous one in that day
                // folder.
                sFileFullPath = sPath + (bIsUserManualCapture ? DateTime.Now.ToString("yyyy-MM-dd__HH_mm_ss") : "Temp") + ".bmp";
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }

            return sFileFullPath;
        }
        /// <summary>
        /// Same as GetDeviceConfigDirFullPath but rooted at the temp path; sFilleFullPath gets the
        /// folder and the return value the file inside it.
        /// </summary>
        public static string GetDeviceTempDirFullPath(string sDevOperateKey, string sProductName,
            int nChannel, bool bIsIPC, string sFileName, out string sFilleFullPath)
        {
            sFilleFullPath = string.Empty;
            string sTempAllPath = string.Empty;
            try
            {
                sTempAllPath = GetDeviceDirFullPath(VMSPathHelper._sTempPath, sDevOperateKey, sProductName, nChannel, bIsIPC, sFileName,out sFilleFullPath);
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }

            return sTempAllPath;
        }
        public static string GetDeviceConfigDirFullPath(string sDevOperateKey, string sProductName,
            int nChannel, bool bIsIPC, string sFileName, out string sFilleFullPath)
        {
            sFilleFullPath = string.Empty;
            string sTempAllPath = string.Empty;
            try
            {
                sTempAllPath = GetDeviceDirFullPath(VMSPathHelper._sConfigPath, sDevOperateKey, sProductName, nChannel, bIsIPC, sFileName, out sFilleFullPath);
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }

            return sTempAllPath;
        }
        /// <summary>
        /// Unlike records and snapshots, no date folder is added, so each device and channel has
        /// one fixed folder under sDstPathName.
        /// </summary>
        private static string GetDeviceDirFullPath(string sDstPathName,string sDevOperateKey, string sProductName,
            int nChannel, bool bIsIPC, string sFileName, out string sFilleFullPath)
        {
            sFilleFullPath = string.Empty;
            string sTempAllPath = string.Empty;
            try
            {
                sFilleFullPath = sDstPathName;
                if (sFilleFullPath.LastIndexOf('\\') < sFilleFullPath.Length - 1)
                    sFilleFullPath += @"\";
                sFilleFullPath += sDevOperateKey + @"\";
                if (!bIsIPC)
                    sFilleFullPath += nChannel.ToString() + @"\";
                // A null return here means the folder could not be made, while sFilleFullPath
                // still holds the folder name built so far.
                if (!JudgeNCreateDirectory(sFilleFullPath, sDstPathName, VMSTaskType.VMS_TASK_INIT, false))
                    return null;

                // sProductName is replaced by the value this call outputs before it becomes the
                // prefix of sFileName in the final name.
                IVYDevDefinesHelper.GetProductNameForVMSUsageBeyondCloud(sProductName, out sProductName);
                sTempAllPath = Path.Combine(sFilleFullPath, sProductName + sFileName);

            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }

            return sTempAllPath;
        }
        /// <summary>
        /// Builds the same folder as GetSnapFileFullName without the date level, and names the file
        /// after the mapped product name, so each device and channel keeps one thumbnail per
        /// product name that is overwritten in place.
        /// </summary>
        public static string GetThumbnailFileFullPath(bool bIsUserManualCapture, string sDevOperateKey,
            string sProductName, int nChannel, bool bIsIPC, out string sPicPath)
        {
            sPicPath = string.Empty;
            string sFileFullPath = string.Empty;
            try
            {
                sPicPath = bIsUserManualCapture ? LocalConfigHelper._ScreenShotPath : VMSPathHelper._sTempPath;
                if (sPicPath.LastIndexOf('\\') < sPicPath.Length - 1)
                    sPicPath += @"\";
                sPicPath += sDevOperateKey + @"\";
                if (!bIsIPC)
                    sPicPath += nChannel.ToString() + @"\";
                if (!JudgeNCreateDirectory(sPicPath, VMSPathHelper._sSnapPath, VMSTaskType.SnapShotTask, false))
                    return null;
                IVYDevDefinesHelper.GetProductNameForVMSUsageBeyondCloud(sProductName, out sProductName);
                sFileFullPath = sPicPath + sProductName + ".bmp";
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }
            return sFileFullPath;
        }
        /// <summary>
        /// Builds a "no free space" notice that names the drive when the path has a drive letter;
        /// an empty path or a path without ':' gets the plain notice.
        /// </summary>
        public static string GetPathNoFreeSpaceNotice(string sPath)
        {
            string sInfo = string.Empty;
            try
            {
                if (StringHelper.IsEmpty(ref sPath))
                    return LanguageDefines._objNoFreeSpace.ToString();
                if (!Enumerable.Contains<char>(sPath, ':'))
                    return LanguageDefines._objNoFreeSpace.ToString();

                // For "D:\rec" the split gives "D" and "\rec", so the result is "D " followed by
                // the notice text in lower case.
                string[] sInfos = sPath.Split(':');
                if (sInfos == null || sInfos.Length <= 1)
                    return LanguageDefines._objNoFreeSpace.ToString();

                sInfo = sInfos[0] + " ";
                sInfo += LanguageDefines._objNoFreeSpace.ToString().ToLower();
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }
            return sInfo;
        }
        public static unsafe void WriteYUVLiveToFile(ref long nFFMpegLocalWFrameCount,
           ref FileStream objFileStream, ref DateTime objFFMpegUniqueTime, ref AVFrame* pPicFrame)
        {
            try
            {
                if (!GlobalDefines._bFFMpegTestWriteYUV || true)
                    return;

                if (null == pPicFrame || 0 >= pPicFrame->width || 0 >= pPicFrame->height)
                    return;
                nFFMpegLocalWFrameCount++;
                string sFullName = GlobalDefines._sAppPath;
                sFullName += objFFMpegUniqueTime.ToString("yyyyMMdd_HHmmss_ffff") + "_" + pPicFrame->width + "_" + pPicFrame->height + ".yuv";
                int nSize = 0;
                byte[] arrayTemp = null;
                if (null == objFileStream)
                    objFileStream = new FileStream(sFullName, FileMode.Create);

                long nOldPos = objFileStream.Length;
                nSize = pPicFrame->linesize[0] * pPicFrame->height;
                arrayTemp = StructHelper.BytePtrToBytes(pPicFrame->data[0], nSize);
                objFileStream.Write(arrayTemp, 0, nSize);
                long nNewPos = nOldPos + nSize;
                nSize = pPicFrame->linesize[1] * pPicFrame->height / 2;
                arrayTemp = StructHelper.BytePtrToBytes(pPicFrame->data[1], nSize);
                objFileStream.Write(arrayTemp, 0, nSize);
                nSize = pPicFrame->linesize[2] * pPicFrame->height / 2;
                arrayTemp = StructHelper.BytePtrToBytes(pPicFrame->data[2], nSize);
                objFileStream.Write(arrayTemp, 0, nSize);
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ref ex); }
        }
	}
}

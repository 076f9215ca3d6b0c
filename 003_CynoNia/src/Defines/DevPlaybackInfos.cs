/*
 * Carries one playback request and its file: the path, stream and record types, the time range
 * both as ticks and as DateTime, the file names, and play statistics. The tick range and the
 * DateTime range are separate values and neither is derived from the other, so whoever fills the
 * object has to set both.
 */
using System;

using CynoNia.SDK;
using CynoNia.Model.Wins;

namespace CynoNia.Defines
{
    public class DevPlaybackInfos
    {
        /* Request command parameter */
        public PlaybackPathType _nPlaybackPathType
        {
            get;set;
        }
        public SDK.ALVOVIA_STREAM_FMT _nPlaybackStreamType
        {
            get; set;
        }
        public RecordType _nVMSRecordType
        {
            get; set;
        } /* VMS local record */
        public int _nSDKRecordType/* SD card */
        {
            get; set;
        }
        public ulong _nBeginTimeTicks
        {
            get; set;
        }
        public ulong _nEndTimeTicks
        {
            get; set;
        } /* max_playback_period */

        public DateTime _objBeginTime
        {
            get; set;
        }
        public DateTime _objEndTime
        {
            get; set;
        } /* max_playback_period */

        /* File Name Parameter */
        public string _sFileName
        {
            get; set;
        }
        public string _sFileFullName
        {
            get; set;
        }

        /* Statistics Info */
        public bool _bHasPlayed = false;
        public UInt32 _nFileSize = 0;
    }
}

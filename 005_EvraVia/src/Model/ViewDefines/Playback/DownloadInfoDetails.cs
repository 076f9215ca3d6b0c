/*
 * Holds one playback record that can be downloaded, for a bindable list. Plain auto-properties
 * carry the stream format, file size, record type, start and end times, destination path and name,
 * and the two record name strings, none of which raise change notifications. The UI-facing
 * properties (selection, display strings, status control, percent and PTS) call the inherited
 * OnPropertyChanged on every set. ResetFlags prepares the item for a new download by zeroing
 * progress and setting the user-click flag.
 */
using System;
using CynoNia.MVVM;
using CyvaRia.Defines;
using CynoNia.SDK;
using CyvaRia;
using CynoNia.Model;
using CynoNia.Model.Wins;

namespace EvraVia.Model.ViewDefines.Playback
{
    public class DownloadInfoDetails : IVYBaseMvvmModule
    {
        #region // download status flag
        /// <summary>
        /// Backing field for _IsUserClickDownload; only the property setter, which also raises the
        /// notification, changes it.
        /// </summary>
        private bool _bIsUserClickDownload = false;
        #endregion

        public int Sequence { get; set; } = 0;
        public ALVOVIA_STREAM_FMT _nPlaybackStreamType { set; get; }
        /// <summary>
        /// Unsigned, so a size can never go negative; it stays 0 until a caller assigns it.
        /// </summary>
        public uint _nFileSize { get; set; } = 0;
        // data that will be use as save file name.
        public int _nSDKRecordType { get; set; }
        public DateTime _objStartTimeDT { get; set; }
        public DateTime _objEndTimeDT { get; set; }
        public string _sDownloadDstPath { get; set; }
        public string _sDownloadDstName { get; set; }

        // data that will be save file full path and name.
        public string _sRecordFullName { get; set; } // file_name.
        public string _sRecordName { get; set; } // file_url.

        /// <summary>
        /// Goes through the properties rather than the backing fields, so each of the three changes
        /// raises its own notification. Progress is zeroed before the click flag goes true, so a
        /// binding that reacts to the flag already sees 0 for percent and PTS.
        /// </summary>
        public void ResetFlags()
        {
            try
            {
                DownloadPTS = 0;
                DownloadPercent = 0;
                _IsUserClickDownload = true;
          
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region // UI property.

        /// <summary>
        /// The string passed to OnPropertyChanged must match this property name exactly, underscore
        /// included, or bindings on it won't refresh.
        /// </summary>
        public bool _IsUserClickDownload
        {
            set
            {
                _bIsUserClickDownload = value;
                OnPropertyChanged("_IsUserClickDownload");
            }
            get { return _bIsUserClickDownload; }
        }

        private string _sRecordType = string.Empty;
        public string RecordType
        {
            get
            {
                return _sRecordType;
            }
            set
            {
                _sRecordType = value;
                OnPropertyChanged("RecordType");
            }
        }
        private string _sStartTime = string.Empty;
        public string StartTime
        {
            get
            {
                return _sStartTime;
            }
            set
            {
                _sStartTime = value;
                OnPropertyChanged("StartTime");
            }
        }

        private bool _bIsSelected = false;
        public bool IsSelected
        {
            get { return _bIsSelected; }
            set
            {
                _bIsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        //This is control UI.
        private DownloadStatus _objDownloadStatusUI;
        /// <summary>
        /// Each assignment raises "DownloadStatusUI", including a reassignment of the same value;
        /// nothing here checks for equality.
        /// </summary>
        public DownloadStatus DownloadStatusUI
        {
            get
            {
                return _objDownloadStatusUI;
            }
            set
            {
                _objDownloadStatusUI = value;
                OnPropertyChanged("DownloadStatusUI");
            }
        }

        /// <summary>
        /// No range is enforced, so any double the caller sets is stored and published as-is;
        /// ResetFlags sets it back to 0.
        /// </summary>
        private double _nDownloadPercent = 0;
        public double DownloadPercent
        {
            get
            {
                return _nDownloadPercent;
            }
            set
            {
                _nDownloadPercent = value;
                OnPropertyChanged("DownloadPercent");
            }
        }

        /// <summary>
        /// A 64-bit value that ResetFlags sets back to 0; like the other setters it publishes every
        /// assignment.
        /// </summary>
        private long _nDownloadPTS = 0;
        public long DownloadPTS
        {
            get
            {
                return _nDownloadPTS;
            }
            set
            {
                _nDownloadPTS = value;
                OnPropertyChanged("DownloadPTS");
            }
        }
        #endregion
    }
}

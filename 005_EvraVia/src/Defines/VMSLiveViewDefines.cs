/*
 * Holds the playback state shared by the UI. RecordAnalysisParams carries one playback command
 * with its pause, seek and time values. The PlaybackElements singleton keeps the search window,
 * the UI time range, the slider views and each device's record list. DoSearchPlayback fills
 * _dicDevPlaybackFiles for each requested device, taking the source from _objPlaybackPathType:
 * local files, device or NVR storage, or the cloud. On SD and NVR paths, ALVOVIA_DEV_JALVIREX_NVR
 * devices are gathered by operate key and searched once per group after the per-device loop, while
 * other devices are searched one by one. _nRecordType, the path type and the search times are read
 * from the singleton, so they must be set before the call.
 */
using System;
using System.Collections.Generic;

using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CyvaRia.Model.FileRelated;
using CyvaRia.SDKHelper;


using EvraVia.ViewsModule.WebModule;

using EvraVia.Model.Database;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using EvraVia.Views.DIYViews;
using System.Collections.Concurrent;

namespace EvraVia.Defines
{
    /// <summary>
    /// Params for record analysis
    /// </summary>
    public class RecordAnalysisParams
    {
        /// <summary>
        /// Task Code
        /// </summary>
        public RecordAnalysisCmd nCommand;
        /// <summary>
        /// Check if it is playing
        /// </summary>
        public bool bIsPausePlay;
        /// <summary>
        /// Check if it is locating
        /// </summary>
        public bool bIsLocateSeekPos = false;
        /// <summary>
        /// Expect to Locate
        /// </summary>
        public double nSeekToPercent = 0.0;
        /// <summary>
        /// Current playback Begin video
        /// </summary>
        public System.DateTime objPlayBeginTime;
        /// <summary>
        /// Expect to Locate
        /// </summary>
        public System.DateTime objSeekToTime;
        /// <summary>
        /// Playback end time; like the two times above it, it is copied only when the source value
        /// is later than the 1970 reference.
        /// </summary>
        public System.DateTime objPlaybackEndTime;
    
        /// <summary>
        /// Use for copy from other playback param
        /// </summary>
        /// <param name="objSrcParams">src Param</param>
        public void CopyPlaybackParams(ref RecordAnalysisParams objSrcParams)
        {
            try
            {
                //do Copy
                nCommand = objSrcParams.nCommand;
                // The command, pause, seek flag and seek percent are copied unconditionally.
                bIsPausePlay = objSrcParams.bIsPausePlay;
                bIsLocateSeekPos = objSrcParams.bIsLocateSeekPos;
                nSeekToPercent = objSrcParams.nSeekToPercent;
                // A time is copied only when it is later than GlobalDefines._obj1970Time. For
                // example, a source objSeekToTime left at default(DateTime) compares below it, so
                // this object keeps its own seek time.
                if(objSrcParams.objPlayBeginTime.CompareTo(GlobalDefines._obj1970Time)>0)
                {
                    objPlayBeginTime = objSrcParams.objPlayBeginTime;
                }
                if(objSrcParams.objSeekToTime.CompareTo(GlobalDefines._obj1970Time)>0)
                {
                    objSeekToTime = objSrcParams.objSeekToTime;
                }
                if(objSrcParams.objPlaybackEndTime.CompareTo(GlobalDefines._obj1970Time)>0)
                {
                    objPlaybackEndTime = objSrcParams.objPlaybackEndTime;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }

    /// <summary>
    /// PlaybackElements
    /// </summary>
    public class PlaybackElements
    {
        /// <summary>
        /// The private constructor means the only way to get an instance is through Instance.
        /// </summary>
        private PlaybackElements()
        {
        }

        /// <summary>
        /// Returns the lazily created singleton, or null after logging if reading the Lazy value
        /// throws.
        /// </summary>
        public static PlaybackElements Instance
        {
            get
            {
                try
                {
                    if((lazyPlaybackElementsSingleton!=null)&&(lazyPlaybackElementsSingleton.Value!=null))
                    {
                        return lazyPlaybackElementsSingleton.Value;
                    }
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false,ref ex);
                }
                return null;
            }
        }
        /// <summary>
        /// The default Lazy mode creates exactly one instance even under concurrent first access.
        /// </summary>
        private static readonly Lazy<PlaybackElements> lazyPlaybackElementsSingleton = new Lazy<PlaybackElements>(()=>new PlaybackElements());


        public bool _bIsHandlingCleanPBList = false;
        /// <summary>
        /// PlaybackPathType
        /// </summary>
        public PlaybackPathType _objPlaybackPathType = PlaybackPathType.LocalPath;
        /// <summary>
        /// Record Type
        /// </summary>
        public SearchUIRecordType _nRecordType;
        /// <summary>
        /// UI Begin seconds
        /// </summary>
        public long _objUIBeginSeconds = 0;
        /// <summary>
        /// UI End seconds
        /// </summary>
        public long _objUIEndSeconds = 0;
        /// <summary>
        /// UI total seconds
        /// </summary>
        public long _objUITotalSeconds = 0;
        /// <summary>
        /// Record Total Ticks
        /// </summary>
        public long _objUITotalTicks = 0;
        /// <summary>
        /// Top RecordListView Width
        /// </summary>
        public double _nTimeControlerWidth;
        /// <summary>
        /// TopMost offSet
        /// </summary>
        public double _nTimeSliderLeftOffset;
        /// <summary>
        /// UI Begin time
        /// </summary>
        public System.DateTime _objUIBeginTime;
        /// <summary>
        /// UI End time
        /// </summary>
        public System.DateTime _objUIEndTime;
        /// <summary>
        /// Search Begin time
        /// </summary>
        public System.DateTime _objSearchBeginTime;
        /// <summary>
        /// Search End time
        /// </summary>
        public System.DateTime _objSearchEndTime;
        /// <summary>
        /// DispatcherTimer for Simple Play UI 
        /// </summary>
        public System.Windows.Threading.DispatcherTimer _timerPlayback = null;
        /// <summary>
        /// Dic TimeSliderView
        /// </summary>
        public ConcurrentDictionary<int,TimeSliderView> _dicTimeSliderView = new ConcurrentDictionary<int,TimeSliderView>();
        /// <summary>
        /// Dic DevPlaybackInfos
        /// </summary>
        public ConcurrentDictionary<DeviceViewKeys,VMSRecordInfos> _dicDevPlaybackFiles = new ConcurrentDictionary<DeviceViewKeys,VMSRecordInfos>();

        /// <summary>
        /// Sub Function for Do Repeat SearchPlayback
        /// </summary>
        /// <param name="nResult">Error result</param>
        /// <param name="dicDevViewKeysForSearch">dicDevViewKeysForSearch</param>
        public void DoSearchPlayback(ref int nResult,ref ConcurrentDictionary<int,DeviceViewKeys> dicDevViewKeysForSearch,out bool bIsIVYNVRPlaybackSpeedFlag)
        {
            // The flag is cleared before the try, so it is defined even on an early return or an
            // exception.
            bIsIVYNVRPlaybackSpeedFlag = false;
            try
            {
                // A null or empty map returns at once and leaves nResult exactly as the caller
                // passed it.
                if((dicDevViewKeysForSearch==null)||(dicDevViewKeysForSearch.Count<=0))
                    return;
                bool bIsPlaybackSpeedFlag = false;
                //group by operate key
                Dictionary<string,List<DeviceViewKeys>> dicGroupDevs = new Dictionary<string,List<DeviceViewKeys>>();
                // nResult is overwritten by each device in turn, so after the loop it holds the
                // last device's outcome, not a combined one.
                foreach(KeyValuePair<int,DeviceViewKeys> kvp in dicDevViewKeysForSearch)
                {
                    try
                    {
                        // An empty VMSRecordInfos is added the first time a device is seen, so
                        // listRef below has a target; an entry that already exists is reused, not
                        // replaced.
                        if(!(_dicDevPlaybackFiles.ContainsKey(kvp.Value)))
                        {
                            _dicDevPlaybackFiles.TryAdd(kvp.Value,new VMSRecordInfos());
                        }
                        // Skips the device if the key is still absent after TryAdd.
                        if(!(_dicDevPlaybackFiles.ContainsKey(kvp.Value)))
                            continue;
                        // A ref to the list field inside the stored entry, so the local and cloud
                        // helpers write straight into the shared dictionary.
                        ref SortedList<System.DateTime, DevPlaybackInfos> listRef = ref _dicDevPlaybackFiles[kvp.Value].listRecordInfos;
                        switch(_objPlaybackPathType)
                        {
                            case PlaybackPathType.LocalPath:
                                {
                                    // On the local path nResult is set to success whatever the
                                    // file helper did.
                                    VMSFileHelper.GetPlaybackRecordList(_nRecordType,kvp.Value,_objSearchBeginTime,_objSearchEndTime,ref listRef);
                                    nResult = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
                                    break;
                                }
                            case PlaybackPathType.SdPath:
                            case PlaybackPathType.NVRPath:
                                {
                                    // Devices of this NVR type are not searched here; they are
                                    // collected for the grouped search after the loop.
                                    if(kvp.Value._nSDKDefinedDevType==SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR)
                                    {
                                        // Grouping example: three channels sharing operate key "A"
                                        // end up in one list, which leads to one
                                        // GetPlaybackRecordListEx call instead of three.
                                        if(!dicGroupDevs.ContainsKey(kvp.Value._sDevOperateKey))
                                        {
                                            dicGroupDevs.Add(kvp.Value._sDevOperateKey,new List<DeviceViewKeys>());
                                        }
                                        if(dicGroupDevs.ContainsKey(kvp.Value._sDevOperateKey))
                                        {
                                            dicGroupDevs[kvp.Value._sDevOperateKey].Add(kvp.Value);
                                        }
                                    }
                                    else
                                    {
                                        // Other devices are searched one at a time, and the call
                                        // gets the whole dictionary by ref. Any device that
                                        // reports the speed flag sets the out flag to true, and it
                                        // stays true.
                                        nResult = DevicePlaybackManager.GetPlaybackRecordList(_nRecordType,kvp.Value,_objSearchBeginTime,_objSearchEndTime,ref _dicDevPlaybackFiles,out bIsPlaybackSpeedFlag);
                                        if(bIsPlaybackSpeedFlag==true)
                                            bIsIVYNVRPlaybackSpeedFlag = true;
                                    }
                                    break;
                                }
                            case PlaybackPathType.CloudPath:
                                {
                                    string sLasTime = "";
                                    // The cloud search uses the device MAC, and it passes
                                    // _objSearchBeginTime by ref, so the call can move the shared
                                    // begin time seen by later devices; the end time is not
                                    // passed, and sLasTime is discarded.
                                    CloudRecordBusiness.GetRecordList(kvp.Value._sDevMac,ref _objSearchBeginTime,ref listRef,out nResult,out sLasTime);
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A per-device catch keeps one failing device from stopping the rest of
                        // the loop.
                        ExceptionHelper.ExceptionParser(false,ref ex);
                    }
                }
                // The grouped type T search runs on both device paths that group them above.
                if(_objPlaybackPathType==PlaybackPathType.SdPath||_objPlaybackPathType==PlaybackPathType.NVRPath)
                {
                    foreach(KeyValuePair<string,List<DeviceViewKeys>> kvp in dicGroupDevs)
                    {
                        try
                        {
                            int nResultToTemp = DevicePlaybackManager.GetPlaybackRecordListEx(_nRecordType,kvp.Value,_objSearchBeginTime,_objSearchEndTime,ref _dicDevPlaybackFiles);
                            // Only a failure overwrites nResult, so if any group fails the result
                            // is that failure code, and the last failing group wins.
                            if(nResultToTemp!=(int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS)
                            {
                                nResult = nResultToTemp;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false,ref ex);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}

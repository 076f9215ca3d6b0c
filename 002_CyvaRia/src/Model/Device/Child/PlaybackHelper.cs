/*
 * Static helpers for playback: they set the current playback path, decide whether a channel counts
 * as an operate channel, and reset timers, flags and state before and after playing. They also
 * choose the next record to play in loop mode. The helpers receive the caller's state objects by
 * ref and change them in place. The loop-mode search walks a time-sorted record list and returns
 * the chosen record, its key and its 1-based position.
 */
namespace CyvaRia.Model.Device.Child
{
    using System;
    using System.Collections.Generic;

    public class PlaybackHelper
    {
        /// <summary>
        /// The playing state follows from the path alone. NonePath, which is also the default
        /// argument, means stopped, and any other path means playing.
        /// </summary>
        public static void SetPlaybackPath(ref CynoNia.Defines.PlaybackState objPlaybackState, CynoNia.Defines.PlaybackPathType nPlaybackPath = CynoNia.Defines.PlaybackPathType.NonePath)
		{
			try
			{
				if (objPlaybackState == null)
                    return;
				objPlaybackState._bIsPlaying = (nPlaybackPath != CynoNia.Defines.PlaybackPathType.NonePath);
				objPlaybackState._nCurrentPbPath = nPlaybackPath;
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
			}
		}

		/// <summary>
		/// Every path other than PLAYBACK_BY_FILE counts as an operate channel, and so does any
		/// device that is not an NVR. For an NVR in file playback, the player's channel is looked
		/// up in the unique operate channel map and counts only when its ability is
		/// CHAN_ABILITY_IRRELEVANT. A channel that is absent from the map gives false.
		/// </summary>
		public static bool IsPlaybackOperateChan(CynoNia.SDK.SDKDefinedDevType nDevType, CynoNia.Defines.PlaybackPathType nPlaybackPathType, ref CynoNia.Defines.DeviceViewKeys objDeviceViewKeys, out bool bIsOperateChan)
		{
			bIsOperateChan = (false);
			
			try
			{
				if (nPlaybackPathType != CynoNia.Defines.PlaybackPathType.PLAYBACK_BY_FILE)
				{
					bIsOperateChan = true;
					return bIsOperateChan;
				}

				if(nDevType == CynoNia.SDK.SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
					foreach (KeyValuePair<int , CynoNia.Defines.RecordChanAbility> objPair in objDeviceViewKeys._dicNVRUniqueOperateChans)
					{
						if (objPair.Key == objDeviceViewKeys._objDevKeysInPlayer._nDevChannel)
						{
							if (objPair.Value == CynoNia.Defines.RecordChanAbility.CHAN_ABILITY_IRRELEVANT)
								bIsOperateChan = true;

							break;
						}
					}
				}
                else
                {
					bIsOperateChan = true;
				}
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
			}

			return bIsOperateChan;
		}

		public static void ResetFlagsBeforePlayback(bool bIsSeekPlay, ref CynoNia.Defines.PlayingControlerTimes objPlayingCtrlTimes, ref CynoNia.Defines.PlayingControlerFlags objPlayingCtrlFlags, ref CynoNia.Defines.PlaybackState objPlaybackState, ref CynoNia.Defines.LastPlaybackInfos objLastPlaybackInfos)
		{
			try
			{
				objPlayingCtrlTimes?.ResetTimesBeforePlay();
				// bIsSeekPlay is forwarded to both the flag reset and the state reset.
				objPlayingCtrlFlags?.ResetFlagsBeforePlay(bIsSeekPlay);
				objPlaybackState?.ResetBeforePlay(bIsSeekPlay);
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
			}
		}

		public static void ResetFlagsAtPlaybackExit(ref CynoNia.Defines.PlayingControlerTimes objPlayingCtrlTimes, ref CynoNia.Defines.PlayingControlerFlags objPlayingCtrlFlags, ref CynoNia.Defines.PlaybackState objPlaybackState, ref CynoNia.Defines.LastPlaybackInfos objLastPlaybackInfos)
		{
			try
			{
				objPlayingCtrlTimes?.ResetTimesAtExit();
				objPlayingCtrlFlags?.ResetFlagsAtExit();
				objPlaybackState?.ResetAtExit();

				// Unlike the reset before playing, the exit reset also clears the last playback
				// record: seconds go to zero, and both times are set to the shared 1970 time
				// value.
				if (objLastPlaybackInfos != null)
				{
					objLastPlaybackInfos._nLastPlaySecs = 0;
					objLastPlaybackInfos._objPlayingBeginTime = CynoNia.Defines.GlobalDefines._obj1970Time;
					objLastPlaybackInfos._objPlayingEndTime = CynoNia.Defines.GlobalDefines._obj1970Time;
				}
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
			}
		}


		// =====================================================
		// 循环播放模式下查找下一段录像。 2023-09-19
		public static int SearchNearestInFileLoopPlayMode(
			CynoNia.Defines.PlaybackPathType nCurrentPbPath
			, int nPlayChan
			, DateTime objPlayControlerUITime
			, DateTime objNextPlaybackEndTime
			, ref bool bHasFoundNewRecord
			, ref bool bHasUnPlayedRecord
			, ref CynoNia.Defines.LastPlaybackInfos objLastPlaybackInfos
			, ref CynoNia.SDK.DevUIRelatedStatus objDevUIStatus
			, ref SortedList<DateTime, CynoNia.Defines.DevPlaybackInfos> listPlaybackFileInfos
			, out int nAboutToPlayAtListIndex
			, out DateTime objAboutToPlayTime
			, out CynoNia.Defines.DevPlaybackInfos objAboutToPlayRecord
			, out CynoNia.Defines.DevPlaybackInfos objLastPlayedRecord
		)
		{
			// This nonzero value is returned unchanged when the UI status or the list is missing,
			// or when an outer exception is caught. 0 means the scan finished, and 10 means a
			// record's path type differed from nCurrentPbPath.
			int nRet = 267386882;
			int nPBFileIndex = 0;
			// The outputs are reset first, so when nothing is found the caller sees -1, the 1970
			// time and null records.
			nAboutToPlayAtListIndex = -1;
			objAboutToPlayTime = CynoNia.Defines.GlobalDefines._obj1970Time;
			objAboutToPlayRecord = null;
			objLastPlayedRecord = null;
			try
			{
				if (objDevUIStatus == null)
					return nRet;
				// 若列表为空直接退出
				if (listPlaybackFileInfos == null || listPlaybackFileInfos.Count <= 0)
					return nRet;
				bool bIsOpenOnly = false;
				bool bHasStream = false;
				bool bIsGetLiveNotPlayback = false;

				// Only the playing flag is used; the open-only and stream outputs are ignored.
				bool bPlayingFlag = objDevUIStatus.IsChannelPlaying(nPlayChan, bIsGetLiveNotPlayback, out bIsOpenOnly, out bHasStream);

				// A SortedList enumerates in ascending key order, so the first match is the
				// earliest candidate. nPBFileIndex is incremented before any check, which makes
				// the index 1-based and counts null entries as well.
				foreach (KeyValuePair<DateTime, CynoNia.Defines.DevPlaybackInfos> objPair in listPlaybackFileInfos)
				{
					try
					{
						nPBFileIndex++;
						if (objPair.Value == null)
							continue;
						// A single record with a different path type ends the whole scan with code
						// 10, and outputs already set stay as they are.
						if (nCurrentPbPath != objPair.Value._nPlaybackPathType)
							return 10;

						// The record whose begin time equals the last played begin time is
						// reported as last played, but only while the channel is playing.
						if (objPair.Value._objBeginTime.CompareTo(objLastPlaybackInfos._objPlayingBeginTime) == 0)
						{
							if (bPlayingFlag)
								objLastPlayedRecord = objPair.Value;
						}
						
						// 若为按事件回放，返回第一个没播过的记录。
						if (nCurrentPbPath == CynoNia.Defines.PlaybackPathType.PLAYBACK_BY_EVENT && false == objPair.Value._bHasPlayed)
						{
							// Event mode takes the first unplayed record regardless of its time
							// and stops the scan at once.
							bHasFoundNewRecord = true;
							nAboutToPlayAtListIndex = nPBFileIndex;
							objAboutToPlayRecord = objPair.Value;
							objAboutToPlayTime = objPair.Key;
							break;
						}

						// 若为按时间回放，返回没播过的记录中，开始时间在当前播放进度时间之后或时间包含当前播放进度时间的记录
						if (false == objPair.Value._bHasPlayed && !bHasFoundNewRecord)
						{
							// In time mode, the first unplayed record is chosen if it starts after
							// the UI time or covers it up to its GetPlaybackEndTime-adjusted end.
							// For example, with a UI time of 10:05, a record that starts at 10:00
							// and runs past 10:05 qualifies, and so does one that starts at 10:20.
							// bHasFoundNewRecord is a ref argument, so a true value passed in
							// skips this branch completely.
							bHasUnPlayedRecord = true;
							if (objPair.Value._objBeginTime.CompareTo(objPlayControlerUITime) > 0
								|| (objPair.Value._objBeginTime.CompareTo(objPlayControlerUITime) <= 0 
								&& (CynoNia.Model.WinApi.TimeHelper.GetPlaybackEndTime(objPair.Value._objEndTime).CompareTo(objPlayControlerUITime) >= 0)))
							{
								bHasFoundNewRecord = true;
								nAboutToPlayAtListIndex = nPBFileIndex;
								objAboutToPlayRecord = objPair.Value;
								objAboutToPlayTime = objPair.Key;
							}
						}
						
						// After a match, the scan continues until the last played record has also
						// been seen, so both outputs can be filled in one pass. Later records do
						// not replace the first match. If the playing record never appears, the
						// loop runs to the end.
						if (null != objLastPlayedRecord)
						{
							if (bHasFoundNewRecord)
								break;
						}
					}
					catch (Exception ex)
					{
						CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
					}
				}
				// Exceptions for single records are logged and skipped. 0 is returned even when
				// nothing matched, so callers check bHasFoundNewRecord.
				nRet = 0;
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
			}

			return nRet;
		}
    }
}

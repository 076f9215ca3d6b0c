/*
 * Keeps decoding state per login and per channel, and turns incoming stream frames into reply byte
 * arrays that leave room at the front for a protocol header. A static map keyed by login handle
 * holds one channel map per login. Each channel entry lazily gets frame buffers for live and
 * playback audio and video, plus one FFmpeg converter per mode; that converter is created on any
 * lookup in its mode but handed out only for video. CopyFrameToMemberBuffer copies raw frames into
 * a buffer obtained from the channel's frame data, while DecodeVideoInFFmpegOrCopyAudio either
 * copies audio as it came or decodes video into Y, U and V planes packed after the frame head.
 * State for a login is created on first use and stays until EraseStreamDataModule is called with
 * that handle.
 */
using CyvaRia.Protocol.Defines;
using CyvaRia.StreamPlayer.Video;

using CynoNia.Defines;
using CynoNia.SDK;

using System;
using System.Collections.Concurrent;

namespace VMSClient.SDK
{
	/// <summary>
	/// State for one channel, split by live or playback and by audio or video; every field starts
	/// null and is filled in by IVYStreamDataModuleMap.GetStreamDataModules.
	/// </summary>
	internal class IVYStreamDataModule
	{
		public CynoNia.Defines.StreamFrameDatas _objLiveAudioFrameDatas = null;

		public CynoNia.Defines.StreamFrameDatas _objLiveVideoFrameDatas = null;


		public CynoNia.Defines.StreamFrameDatas _objPlaybackAudioFrameDatas = null;

		public CynoNia.Defines.StreamFrameDatas _objPlaybackVideoFrameDatas = null;

		/// <summary>
		/// Created on any live lookup, audio included, but returned to callers only for live video.
		/// </summary>
		public FFmpegConverters _objLiveFFmpegConverters = null;

		public FFmpegConverters _objPlaybackFFmpegConverters = null;
	}

	internal class IVYStreamDataModuleMap
	{
		public ConcurrentDictionary<int, IVYStreamDataModule> _dicChannelToStreamDataModules = new ConcurrentDictionary<int, IVYStreamDataModule>();

		/// <summary>
		/// Disposes both converters of every channel, catching per channel so that one failure is
		/// logged and the other channels are still handled, then empties the map.
		/// </summary>
		public void EraseStreamDataModule()
		{
			try
			{
				if (null == _dicChannelToStreamDataModules)
				{
					return;
				}

				if (_dicChannelToStreamDataModules.Count <= 0)
				{
					return;
				}

				foreach (var item in _dicChannelToStreamDataModules)
				{
					try
					{
						if (null == item.Value)
						{
							continue;
						}

						if (null != item.Value._objLiveFFmpegConverters)
						{
							item.Value._objLiveFFmpegConverters.Dispose();
						}

						if (null != item.Value._objPlaybackFFmpegConverters)
						{
							item.Value._objPlaybackFFmpegConverters.Dispose();
						}
					}
					catch (Exception ex)
					{
						CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
					}
				}

				_dicChannelToStreamDataModules.Clear();
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		/// <summary>
		/// Finds or creates the channel's module and the objects the mode asks for, and hands them
		/// back through the out parameters. The bool it returns is false on every path, so only the
		/// out values tell what was found.
		/// </summary>
		public bool GetStreamDataModules(bool bTrueIsLiveFalseIsPlayback, bool bTrueIsVideoFalseIsAudio, int nChannel, out FFmpegConverters objFFmpegConverters, out StreamFrameDatas objStreamFrameDatas)
		{
			objFFmpegConverters = null;
			objStreamFrameDatas = null;

			try
			{
				if (null == _dicChannelToStreamDataModules)
				{
					_dicChannelToStreamDataModules = new ConcurrentDictionary<int, IVYStreamDataModule>();
				}

				if (null == _dicChannelToStreamDataModules)
				{
					return false;
				}

				// Check, add, check again: if another thread adds the channel first, TryAdd fails,
				// but the second check still finds that entry and the method goes on with it.
				if (!_dicChannelToStreamDataModules.ContainsKey(nChannel))
				{
					_dicChannelToStreamDataModules.TryAdd(nChannel, new IVYStreamDataModule());
				}

				if (!_dicChannelToStreamDataModules.ContainsKey(nChannel))
				{
					return false;
				}

				var objIVYStreamDataModule = _dicChannelToStreamDataModules[nChannel];
				// Example: live audio creates the live converter if it is absent, but
				// objFFmpegConverters stays null and only _objLiveAudioFrameDatas is returned.
				if (true == bTrueIsLiveFalseIsPlayback)
				{
					if (null == objIVYStreamDataModule?._objLiveFFmpegConverters)
					{
						objIVYStreamDataModule._objLiveFFmpegConverters = new FFmpegConverters();
					}

					if (true == bTrueIsVideoFalseIsAudio)
					{
						if (null == objIVYStreamDataModule?._objLiveVideoFrameDatas)
						{
							objIVYStreamDataModule._objLiveVideoFrameDatas = new StreamFrameDatas();
						}

						objStreamFrameDatas = objIVYStreamDataModule._objLiveVideoFrameDatas;
						objFFmpegConverters = objIVYStreamDataModule._objLiveFFmpegConverters;
					}
					else
					{
						if (null == objIVYStreamDataModule?._objLiveAudioFrameDatas)
						{
							objIVYStreamDataModule._objLiveAudioFrameDatas = new StreamFrameDatas();
						}

						objStreamFrameDatas = objIVYStreamDataModule._objLiveAudioFrameDatas;
					}
				}
				else
				{
					if (null == objIVYStreamDataModule?._objPlaybackFFmpegConverters)
					{
						objIVYStreamDataModule._objPlaybackFFmpegConverters = new FFmpegConverters();
					}

					if (true == bTrueIsVideoFalseIsAudio)
					{
						if (null == objIVYStreamDataModule?._objPlaybackVideoFrameDatas)
						{
							objIVYStreamDataModule._objPlaybackVideoFrameDatas = new StreamFrameDatas();
						}

						objStreamFrameDatas = objIVYStreamDataModule._objPlaybackVideoFrameDatas;
						objFFmpegConverters = objIVYStreamDataModule._objPlaybackFFmpegConverters;
					}
					else
					{
						if (null == objIVYStreamDataModule?._objPlaybackAudioFrameDatas)
						{
							objIVYStreamDataModule._objPlaybackAudioFrameDatas = new StreamFrameDatas();
						}

						objStreamFrameDatas = objIVYStreamDataModule._objPlaybackAudioFrameDatas;
					}
				}
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return false;
		}
	}

	internal class IVYStreamDecodeHelper
	{
#region "Member Fields"

		/// <summary>
		/// Maps a login handle to that login's channel map. It is created lazily by
		/// GetStreamDataModules, and its entries are removed only by EraseStreamDataModule.
		/// </summary>
		private static ConcurrentDictionary<int, IVYStreamDataModuleMap> _dicLoginHandleToStreamDataModuleMaps;
#endregion

#region "Public Methoeds"
		/// <summary>
		/// Disposes one login's converters and drops its channel map. An unknown handle, or a
		/// helper that was never used, returns without doing anything.
		/// </summary>
		public static void EraseStreamDataModule(int nLoginHandle)
		{
			try
			{
				if (null == _dicLoginHandleToStreamDataModuleMaps)
				{
					return;
				}

				if (!_dicLoginHandleToStreamDataModuleMaps.ContainsKey(nLoginHandle))
				{
					return;
				}

				var objIVYStreamDataModuleMap = _dicLoginHandleToStreamDataModuleMaps[nLoginHandle];

				objIVYStreamDataModuleMap?.EraseStreamDataModule();

				_dicLoginHandleToStreamDataModuleMaps.TryRemove(nLoginHandle, out objIVYStreamDataModuleMap);
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
#endregion

#region "Private Methoeds"
		/// <summary>
		/// The same find-or-create step one level up: first the login's channel map, then the
		/// channel's objects through that map. It returns true once the login map exists, whatever
		/// the inner lookup gave, so callers must test the out values for null.
		/// </summary>
		private static bool GetStreamDataModules(bool bTrueIsLiveFalseIsPlayback, bool bTrueIsVideoFalseIsAudio, int nLoginHandle, int nChannel, out FFmpegConverters objFFmpegConverters, out StreamFrameDatas objStreamFrameDatas)
		{
			objFFmpegConverters = null;
			objStreamFrameDatas = null;

			try
			{
				if (null == _dicLoginHandleToStreamDataModuleMaps)
				{
					_dicLoginHandleToStreamDataModuleMaps = new ConcurrentDictionary<int, IVYStreamDataModuleMap>();
				}

				if (null == _dicLoginHandleToStreamDataModuleMaps)
				{
					return false;
				}

				if (!_dicLoginHandleToStreamDataModuleMaps.ContainsKey(nLoginHandle))
				{
					_dicLoginHandleToStreamDataModuleMaps.TryAdd(nLoginHandle, new IVYStreamDataModuleMap());
				}

				if (!_dicLoginHandleToStreamDataModuleMaps.ContainsKey(nLoginHandle))
				{
					return false;
				}

				var objIVYStreamDataModuleMap = _dicLoginHandleToStreamDataModuleMaps[nLoginHandle];
				objIVYStreamDataModuleMap?.GetStreamDataModules(bTrueIsLiveFalseIsPlayback, bTrueIsVideoFalseIsAudio, nChannel, out objFFmpegConverters, out objStreamFrameDatas);

				return true;
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return false;
		}

		/// <summary>
		/// Copies a raw frame into the buffer returned by AllocBufferInClient and leaves the first
		/// nProtocolHeaderLen bytes for the caller's header. Example: with a 16-byte header and
		/// 1000 stream bytes, the data lands at offsets 16 to 1015 and nCmdResultLength is 1016.
		/// The uint handle and channel are cast to the int keys that EraseStreamDataModule also
		/// uses.
		/// </summary>
		public unsafe static bool CopyFrameToMemberBuffer(bool bTrueIsLiveFalseIsPlayback, bool bTrueIsVideoFalseIsAudio, uint nLoginHandle, uint nChannel, int nProtocolHeaderLen, in char* pStreamFrame, int nStreamLen, out byte[] byteResponseProtocol, out int nCmdResultLength)
		{
			nCmdResultLength = 0;
			byteResponseProtocol = null;

			try
			{
				if (nStreamLen <= 0 || null == pStreamFrame)
				{
					return false;
				}

				FFmpegConverters objFFmpegConverters;
				StreamFrameDatas objStreamFrameDatas;

				if (false == GetStreamDataModules(bTrueIsLiveFalseIsPlayback, bTrueIsVideoFalseIsAudio, (int)nLoginHandle, (int)nChannel, out objFFmpegConverters, out objStreamFrameDatas))
				{
					return false;
				}

				// If the frame data is null, byteResponseProtocol stays null and the check below
				// returns false.
				objStreamFrameDatas?.AllocBufferInClient(nProtocolHeaderLen, nStreamLen, out byteResponseProtocol);
				if (null == byteResponseProtocol || 0 == byteResponseProtocol.Length)
				{
					return false;
				}

				// Marshal.Copy throws if the buffer is shorter than header plus stream, and the
				// catch turns that into false.
				System.Runtime.InteropServices.Marshal.Copy((IntPtr)pStreamFrame, byteResponseProtocol, nProtocolHeaderLen, nStreamLen);

				nCmdResultLength = nProtocolHeaderLen + nStreamLen;
				return true;
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return false;
		}

		/// <summary>
		/// Audio is copied through unchanged. Video is decoded with the channel's converter for the
		/// chosen mode, and the reply is laid out as header space, then the frame head, then the Y,
		/// U and V planes. On success nResult is 0 and the plane sizes are reported.
		/// </summary>
		public unsafe static bool DecodeVideoInFFmpegOrCopyAudio(bool bTrueIsLiveFalseIsPlayback, bool bTrueIsVideoFalseIsAudio, uint nLoginHandle, int nChannel, bool bIsGetRawStream, int nProtocolHeaderLen, in char* pData, int nDataLen, out RennoRexRespResultNYUVSize objRennoRexRespResultNYUVSize, out byte[] byteResponseProtocol)
		{
			byteResponseProtocol = null;
			objRennoRexRespResultNYUVSize = new RennoRexRespResultNYUVSize();

			try
			{
				if (nDataLen <= 0 || null == pData)
				{
					return false;
				}

				// Audio is passed on as it came, after room for the protocol header.
				if (false == bTrueIsVideoFalseIsAudio)
				{
					// This is a fresh array on each call, not the channel buffer, and its header
					// bytes stay zero for the caller to fill.
					byteResponseProtocol = new byte[nProtocolHeaderLen + nDataLen];
					System.Runtime.InteropServices.Marshal.Copy((IntPtr)pData, byteResponseProtocol, nProtocolHeaderLen, nDataLen);
					objRennoRexRespResultNYUVSize.nResult = 0;
					return true;
				}

				// Video: the frame head, then its coded data, which the decoder turns into Y, U and V planes.
				int nFrameHeadLen = sizeof(ALVOVIA_FRAME);
				// A frame no longer than its head carries no coded data to decode.
				if (nDataLen <= nFrameHeadLen)
				{
					return false;
				}

				ALVOVIA_FRAME* pFrame = (ALVOVIA_FRAME*)pData;
				// The input head is recorded before decoding, so after a later failure the result
				// still carries it.
				objRennoRexRespResultNYUVSize.objALVOVIA_FRAME = *pFrame;

				FFmpegConverters objFFmpegConverters;
				StreamFrameDatas objStreamFrameDatas;
				// The video objects are always requested, since only the video lookup returns the
				// converter; a null in either out value counts as failure.
				if (false == GetStreamDataModules(bTrueIsLiveFalseIsPlayback, true, (int)nLoginHandle, nChannel, out objFFmpegConverters, out objStreamFrameDatas)
					|| null == objFFmpegConverters || null == objStreamFrameDatas)
				{
					return false;
				}

				objFFmpegConverters.SwitchVideoAVCodecFormat(bIsGetRawStream, in pFrame);
				// The decoder is set up here only while the converter reports that it is not
				// inited, using this frame's width and height for both the source and the output
				// size.
				if (!objFFmpegConverters.IsInited())
				{
					int nWidth = (int)pFrame->media.video.w;
					int nHeight = (int)pFrame->media.video.h;
					// No renderer in this process: decode only, at the frame's own size.
					if (!objFFmpegConverters.InitDecoderRelated(nWidth, nHeight, false, nWidth, nHeight, objFFmpegConverters._nSourceAVCodecId, null, out bool bIsNeedRecreateDecoder))
					{
						return false;
					}
				}

				char* pCodedData = (char*)((byte*)pData + nFrameHeadLen);
				// Caps the length at the bytes that actually follow the head. Example: if 4960
				// bytes follow and len says 6000, 4960 are decoded; if len is 4900, 4900 are
				// decoded; a negative len gives 0.
				uint nCodedLen = (uint)Math.Min(nDataLen - nFrameHeadLen, Math.Max(0, pFrame->len));
				byte[] byteFrameData = null;
				// Passes the address of the pointer. On failure the returned error line is written
				// to the FFmpeg debug log.
				if (!objFFmpegConverters.StreamToYUVUsingLock(0 != pFrame->iKey, false, &pCodedData, nCodedLen, ref byteFrameData, ref objStreamFrameDatas, out bool bIsHardwareDecodeMode, out string sErrorCodeLine))
				{
					CynoNia.Model.Log.LogHelper.WriteDebugLog(1, CynoNia.Model.Log.LogWriteFilter._nFFmpegAndD3DDebugLog, "Child decode failed", sErrorCodeLine);
					return false;
				}

				// YUV 4:2:0 planes: U and V have half the rows of Y.
				int nRows = objStreamFrameDatas._nStreamHeight;
				// Example: a Y width of 1920 and 1080 rows give 2073600 bytes, and a U width of
				// 960 gives 960 * 1080 / 2 = 518400. The multiply happens before the divide, so an
				// odd row count is not rounded down first.
				int nYSize = objStreamFrameDatas._ptrY0Buffer == IntPtr.Zero ? 0 : objStreamFrameDatas._nStreamY0Width * nRows;
				int nUSize = objStreamFrameDatas._ptrUBuffer == IntPtr.Zero ? 0 : objStreamFrameDatas._nStreamUWidth * nRows / 2;
				int nVSize = objStreamFrameDatas._ptrVBuffer == IntPtr.Zero ? 0 : objStreamFrameDatas._nStreamVWidth * nRows / 2;
				// Without a Y plane there is no picture to send, while a missing U or V plane
				// simply adds 0 bytes.
				if (nYSize <= 0)
				{
					return false;
				}

				// The frame head goes first, its len now telling the size of the planes after it.
				ALVOVIA_FRAME objYUVFrame = *pFrame;
				// Changes only the copy's len, leaving the input untouched. Example: 2073600 +
				// 518400 + 518400 = 3110400.
				objYUVFrame.len = nYSize + nUSize + nVSize;
				// The array holds, in order, header space, the frame head, then Y, U and V, with
				// nOffset moving past each part as it is copied.
				byteResponseProtocol = new byte[nProtocolHeaderLen + nFrameHeadLen + objYUVFrame.len];
				int nOffset = nProtocolHeaderLen;
				System.Runtime.InteropServices.Marshal.Copy((IntPtr)(&objYUVFrame), byteResponseProtocol, nOffset, nFrameHeadLen);
				nOffset += nFrameHeadLen;
				System.Runtime.InteropServices.Marshal.Copy(objStreamFrameDatas._ptrY0Buffer, byteResponseProtocol, nOffset, nYSize);
				nOffset += nYSize;
				if (nUSize > 0)
				{
					System.Runtime.InteropServices.Marshal.Copy(objStreamFrameDatas._ptrUBuffer, byteResponseProtocol, nOffset, nUSize);
					nOffset += nUSize;
				}
				if (nVSize > 0)
				{
					System.Runtime.InteropServices.Marshal.Copy(objStreamFrameDatas._ptrVBuffer, byteResponseProtocol, nOffset, nVSize);
				}

				// Reports the rewritten head, so the caller sees the plane total in len rather
				// than the coded length.
				objRennoRexRespResultNYUVSize.objALVOVIA_FRAME = objYUVFrame;
				objRennoRexRespResultNYUVSize.nResult = 0;
				objRennoRexRespResultNYUVSize.nYSize = nYSize;
				objRennoRexRespResultNYUVSize.nUSize = nUSize;
				objRennoRexRespResultNYUVSize.nVSize = nVSize;
				return true;
			}
			catch (Exception ex)
			{
				CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return false;
		}

#endregion
	}
}

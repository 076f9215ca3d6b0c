/*
 * Collects firmware-version data across an NVR's combined channels and reads or writes a channel's
 * privacy mask and Wi-Fi channel settings by sending JSON commands to the device.
 * HandleGetNVRCombineUpgradeInfos queries each listed channel and groups channels with identical
 * product, hardware and firmware into a dictionary of channel bitmasks. It also tracks the highest
 * and lowest version pair seen, then builds a bitmask of channels not on the highest pair. The
 * other four public handlers share one pattern: check the view module, send a command with the
 * standard timeout, parse the reply into nResult, and return nResult. Exceptions are logged and
 * swallowed, so callers judge success only by the returned code.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using CyvaRia.Defines;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DevInfosFromRequest = CynoNia.Defines.DeviceDefines.DevInfosFromRequest;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
	public class DevSetNVRChannelBusiness
	{
		/// <summary>
		/// Keys each channel by "productName_hardwareVersion_firmwareVersion" and sets bit (1
		/// &lt;&lt; channel) in that key's Channel mask. For example, channels 0 and 3 with the
		/// same key give 1 + 8 = 9. The first entry stores its own MAC, and later channels with the
		/// same key only add their bit.
		/// </summary>
		private static void GenerateDifferentVersionDeviceInfosToDictionary(in DevInfosFromRequest objDevInfosFromRequest, ref ConcurrentDictionary<string, DeviceUpgradeDetectInfos> dicDeviceDifferentVersionInfos)
		{
			try
			{
				// The dictionary arrives null on the first channel and is created here, which is
				// why it is passed by ref.
				dicDeviceDifferentVersionInfos ??= new();

				var sKey = objDevInfosFromRequest.productName + "_" + objDevInfosFromRequest.hardwareVersion + 
				           "_" + objDevInfosFromRequest.firmwareVersion;
				
				if (!dicDeviceDifferentVersionInfos.ContainsKey(sKey))
				{
					dicDeviceDifferentVersionInfos.TryAdd(sKey, new()
					{
						ProductName = objDevInfosFromRequest.productName,
						DevMac = objDevInfosFromRequest.mac,
						HardwareVersion = objDevInfosFromRequest.hardwareVersion,
						FirmwareVersion = objDevInfosFromRequest.firmwareVersion,
						Channel = 1 << objDevInfosFromRequest.channel
					});
				}
				else
				{
					// The bit is added, not OR-ed in, so each channel must reach this method at
					// most once per key.
					dicDeviceDifferentVersionInfos[sKey].Channel += 1 << objDevInfosFromRequest.channel;
				}

			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
		
		/// <summary>
		/// Compares the current device's (hardwareVersion, firmwareVersion) pair against the stored
		/// highest and lowest pairs, one dot-separated component at a time. At each index the
		/// hardware component is compared first and the firmware component of the same index breaks
		/// a tie. On a strictly higher or lower result, the matching pair, product name and MAC are
		/// replaced.
		/// </summary>
		private static void AnalysisLowestOrHighestVersionInfos(ref string sHighestSysFirmwareVer, ref string sLowSysFirmwareVer, in DevInfosFromRequest objDevInfosFromRequest,
			ref string sHighestAppFirmwareVer, ref string sLowAppFirmwareVer, ref string sHighestProductName,
			ref string sHighestDevMac, ref string sLowestProductName, ref string sLowestDevMac)
		{
			try
			{
				int intHighestSysFirmwareLength = 0, intHighestAppFirmwareLength = 0, intHardwareVerLength = 0;
				string[] arrHighestSysFirmwareVersion = sHighestSysFirmwareVer.Split('.');
				string[] arrLowestSysFirmwareVersion = sLowSysFirmwareVer.Split('.');
				string[] arrCurSysFirmwareVersion = objDevInfosFromRequest.hardwareVersion.Split('.');
				
				string[] arrHighestAppFirmwareVersion = sHighestAppFirmwareVer.Split('.');
				string[] arrLowestAppFirmwareVersion = sLowAppFirmwareVer.Split('.');
				string[] arrCurAppFirmwareVersion = objDevInfosFromRequest.firmwareVersion.Split('.');

				bool isHighestVersion = false, isLowestVersion = false, isHighestDecided = false, isLowestDecided = false;
				int intHighestSysFirmwareItem = 0, intLowestSysFirmwareItem = 0, intCurFirmwareItem = 0;
				int intHighestAppFirmwareItem = 0, intLowestAppFirmwareItem = 0, intCurAppFirmwareItem = 0;
				int intIndex = 0;
				
				intHighestSysFirmwareLength = arrHighestSysFirmwareVersion.Length;
				intHighestAppFirmwareLength = arrHighestAppFirmwareVersion.Length;
				// The loop length comes only from the highest pair's component counts. Extra
				// components in the lowest or current strings are never read.
				intHardwareVerLength = intHighestSysFirmwareLength > intHighestAppFirmwareLength ? intHighestSysFirmwareLength : intHighestAppFirmwareLength;
				for (intIndex = 0; intIndex < intHardwareVerLength; intIndex++)
				{
					try
					{
						isHighestVersion = false;
						isLowestVersion = false;
				
						if(intIndex >= intHighestSysFirmwareLength)
							intHighestSysFirmwareItem = intCurFirmwareItem = 0;
						else
						{
							// A lowest or current version with fewer components than the highest
							// counts as 0 past its own end.
							intHighestSysFirmwareItem = Convert.ToInt32(arrHighestSysFirmwareVersion[intIndex]);
							intLowestSysFirmwareItem = intIndex < arrLowestSysFirmwareVersion.Length ? Convert.ToInt32(arrLowestSysFirmwareVersion[intIndex]) : 0;
							intCurFirmwareItem = intIndex < arrCurSysFirmwareVersion.Length ? Convert.ToInt32(arrCurSysFirmwareVersion[intIndex]) : 0;
						}
						
						if(intIndex >= intHighestAppFirmwareLength)
							intHighestAppFirmwareItem = intCurAppFirmwareItem = 0;
						else
						{
							intHighestAppFirmwareItem = Convert.ToInt32(arrHighestAppFirmwareVersion[intIndex]);
							intLowestAppFirmwareItem = intIndex < arrLowestAppFirmwareVersion.Length ? Convert.ToInt32(arrLowestAppFirmwareVersion[intIndex]) : 0;
							intCurAppFirmwareItem = intIndex < arrCurAppFirmwareVersion.Length ? Convert.ToInt32(arrCurAppFirmwareVersion[intIndex]) : 0;
						}

						// Example: highest hardware "1.2" and firmware "5.0", current hardware
						// "1.3" and firmware "4.0". At index 0 the hardware parts tie and the
						// firmware parts differ (5 > 4), so the result is decided as not higher.
						// The larger hardware part at index 1 is then ignored.
						if (!isHighestDecided && intHighestSysFirmwareItem < intCurFirmwareItem)
							isHighestVersion = true;
						else if (!isHighestDecided && intHighestSysFirmwareItem == intCurFirmwareItem)
						{
							if (intHighestAppFirmwareItem < intCurAppFirmwareItem)
								isHighestVersion = true;
						}
						// Once any component at this index differs, later indices can no longer
						// change the highest outcome.
						if (intHighestSysFirmwareItem != intCurFirmwareItem || intHighestAppFirmwareItem != intCurAppFirmwareItem)
							isHighestDecided = true;
				
						// Mirrors the highest check: the current pair replaces the lowest when its
						// component is smaller, with the firmware component breaking a hardware
						// tie.
						if (!isLowestDecided && intCurFirmwareItem < intLowestSysFirmwareItem)
							isLowestVersion = true;
						else if (!isLowestDecided && intLowestSysFirmwareItem == intCurFirmwareItem)
						{
							if (intCurAppFirmwareItem < intLowestAppFirmwareItem)
								isLowestVersion = true;
						}
						if (intLowestSysFirmwareItem != intCurFirmwareItem || intLowestAppFirmwareItem != intCurAppFirmwareItem)
							isLowestDecided = true;

						if (isHighestVersion)
						{
							sHighestSysFirmwareVer = objDevInfosFromRequest.hardwareVersion;
							sHighestAppFirmwareVer = objDevInfosFromRequest.firmwareVersion;
							GetDevInfosFromRequestInfos(in objDevInfosFromRequest, ref sHighestProductName, ref sHighestDevMac);
						}

						if (isLowestVersion)
						{
							sLowSysFirmwareVer = objDevInfosFromRequest.hardwareVersion;
							sLowAppFirmwareVer = objDevInfosFromRequest.firmwareVersion;
							GetDevInfosFromRequestInfos(in objDevInfosFromRequest, ref sLowestProductName, ref sLowestDevMac);
						}

						// Stops at the first index that replaces either pair, so later components
						// are not examined.
						if (isHighestVersion || isLowestVersion)
							break;
					}
					catch (Exception ex)
					{
						// A non-numeric component makes Convert.ToInt32 throw. The exception is
						// caught per index, so the loop moves on to the next index.
						ExceptionHelper.ExceptionParser(false, ref ex, true);
					}
				}
			}
			catch (Exception e)
			{
				ExceptionHelper.ExceptionParser(false, ref e, true);
			}
		}

		/// <summary>
		/// Returns nResult. After the channel loop this holds the result of the last channel's
		/// query, not an aggregate of all channels.
		/// </summary>
		public static int HandleGetNVRCombineUpgradeInfos(ref int nResult, ref string sNotification, in
			SetupViewDevParams objDevParams, out int nDevType, out int nPlatType, out int nLowerFirmwareVerCombinedChan, out string sLowestProductName, out string sLowestDevMac,
			out string sHighestProductName, out string sHighestDevMac, out string sHighestSysFirmwareVer,
			out string sHighestAppFirmwareVer, out string sLowSysFirmwareVer, out string sLowAppFirmwareVer, out ConcurrentDictionary<string, DeviceUpgradeDetectInfos> dicDeviceDifferentVersionInfos)
		{
			// Every out value is set before any early return or caught exception, so callers
			// always get defined values.
			nDevType = 0;
			nPlatType = 0;
			nLowerFirmwareVerCombinedChan = 0;
			sLowestProductName = "";
			sLowestDevMac = "";
			sHighestProductName = "";
			sHighestDevMac = "";
			sHighestSysFirmwareVer = "";
			sHighestAppFirmwareVer = "";
			sLowSysFirmwareVer = "";
			sLowAppFirmwareVer = "";
			dicDeviceDifferentVersionInfos = null;

			try
			{
				if (!SetupWindowHelper.CheckViewModule(objDevParams))
				{
					nResult = 267386882;
					return nResult;
				}

				BaseInfosFromDev objBaseInfosFromDev = null;
				List<int> listChannels = null;
				objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev);
				// If no base info is available, 255 is used as the combined mask. A mask of 0
				// means no channels, which is reported with a notification.
				int nChannelCombined = objBaseInfosFromDev != null ? objBaseInfosFromDev.GetNVRChannelCombinedChan(out listChannels) : 255;
				if (nChannelCombined == 0)
				{
					sNotification = LanguageDefines._objNVRNoIPC.ToString();
					nResult = 267386882;
					return nResult;
				}

				var dicDevProductInfos = new Dictionary<int, DevInfosFromRequest>();
				foreach (var channel in listChannels)
				{
					try
					{
						var objDevInfosFromRequest = new DevInfosFromRequest();

						DevSetSystemBusiness.GetNVRChanInfos(ref nResult, ref sNotification, in objDevParams, channel, ref objDevInfosFromRequest);

						// A channel whose query fails is skipped, and it is excluded from both the
						// version tracking and the lower-version mask.
						if (nResult != 0)
							continue;

						// Dictionary.Add throws on a repeated channel. The per-channel catch then
						// skips that channel's version processing.
						dicDevProductInfos.Add(channel, objDevInfosFromRequest);

						GenerateDifferentVersionDeviceInfosToDictionary(in objDevInfosFromRequest, ref dicDeviceDifferentVersionInfos);


						// The first successful channel seeds both the highest and lowest pairs.
						// Device type and platform type are taken only from this channel.
						if (StringHelper.IsEmpty(ref sHighestSysFirmwareVer))
						{
							nDevType = objDevInfosFromRequest.devType;
							nPlatType = objDevInfosFromRequest.platType;
							GetDevInfosFromRequestInfos(in objDevInfosFromRequest, ref sLowestProductName, ref sLowestDevMac);
							GetDevInfosFromRequestInfos(in objDevInfosFromRequest, ref sHighestProductName, ref sHighestDevMac);
							sHighestSysFirmwareVer = objDevInfosFromRequest.hardwareVersion;
							sHighestAppFirmwareVer = objDevInfosFromRequest.firmwareVersion;
							sLowSysFirmwareVer = objDevInfosFromRequest.hardwareVersion;
							sLowAppFirmwareVer = objDevInfosFromRequest.firmwareVersion;
						}
						else
						{
							AnalysisLowestOrHighestVersionInfos(ref sHighestSysFirmwareVer, ref sLowSysFirmwareVer,
								in objDevInfosFromRequest, ref sHighestAppFirmwareVer, ref sLowAppFirmwareVer,
									ref sHighestProductName, ref sHighestDevMac, 
									ref sLowestProductName,ref sLowestDevMac);
						}
					}
					catch (Exception ex)
					{
						ExceptionHelper.ExceptionParser(false, ref ex, true);
					}
				}

				// Marks channels whose version strings differ from the highest pair by exact
				// string equality, so "1.02" and "1.2" count as different. For example, if
				// channels 1 and 2 differ, the mask is 2 + 4 = 6.
				nLowerFirmwareVerCombinedChan = 0;
				foreach (var t in dicDevProductInfos)
				{
					if (!t.Value.hardwareVersion.Equals(sHighestSysFirmwareVer))
					{
						nLowerFirmwareVerCombinedChan += 1 << t.Key;
					}
					else if (!t.Value.firmwareVersion.Equals(sHighestAppFirmwareVer))
					{
						nLowerFirmwareVerCombinedChan += 1 << t.Key;
					}
				}

				// When every channel matches the highest pair, the whole combined-channel mask is
				// returned instead of 0.
				if (nLowerFirmwareVerCombinedChan == 0)
					nLowerFirmwareVerCombinedChan = nChannelCombined;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return nResult;
		}
		
		/// <summary>
		/// Copies the product name and MAC into whichever pair of refs is passed. This helper is
		/// used for both the highest and the lowest device.
		/// </summary>
		private static void GetDevInfosFromRequestInfos(in DevInfosFromRequest objDevInfosFromRequest, ref string sLowestProductName, ref string sLowestDevMac)
		{
			try
			{
				sLowestProductName = objDevInfosFromRequest.productName;
				sLowestDevMac = objDevInfosFromRequest.mac;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
		
		/// <summary>
		/// Reads the privacy-mask enable flag and the rectangle list for the channel in
		/// _nOperateChannel, filling the caller's objVideoMask in place.
		/// </summary>
		public static int HandleGetPrivacyEnable(ref int nResult, in SetupViewDevParams objDevParams, ref NVRVideoMask objVideoMask)
		{
			JArray arrPos = null;
			try
			{
				if (!SetupWindowHelper.CheckViewModule(objDevParams))
				{
					nResult = 267386882;
					return nResult;
				}

				uint nCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_ENABLE_VIDEO_MASK;
				string sOutputJson = "";

				DevSetBusinessHelper.GetJsonChanModelCmd(objDevParams._nModel,(uint)objDevParams._nOperateChannel, out var outputBuff);

				nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdType, outputBuff, ref sOutputJson, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

				DeviceCmdManager.ParseCmdRespToResult(ref sOutputJson, ref nResult, out dynamic objResponseValue);
				if (nResult != 0)
					return nResult;

				// enable is written before pos is parsed, so it is updated even when the rectangle
				// list is left unchanged.
				objVideoMask.enable = Convert.ToInt32(objResponseValue.enable);

				// If pos cannot be read as a JSON array, the method returns with the caller's
				// existing rectangles untouched.
				if (StringHelper.ParseDynamicToJArray(objResponseValue.pos, out arrPos) == false)
					return nResult;

				// The list is cleared only after pos has parsed, so the device's rectangles
				// replace the old ones wholesale.
				objVideoMask.pos.Clear();

				for (int index = 0; index < arrPos.Count; index++)
				{
					var objRetangleCoordinate = new RetangleCoordinate();
					// A missing or non-numeric coordinate throws here. The outer catch then leaves
					// the list holding only the rectangles added so far.
					objRetangleCoordinate.x1 = (int)arrPos[index]["x1"];
					objRetangleCoordinate.y1 = (int)arrPos[index]["y1"];
					objRetangleCoordinate.x2 = (int)arrPos[index]["x2"];
					objRetangleCoordinate.y2 = (int)arrPos[index]["y2"];
					objVideoMask.pos.Add(objRetangleCoordinate);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return nResult;
		}

		/// <summary>
		/// Sends the whole mask object, both the enable flag and all rectangles, as one JSON
		/// payload.
		/// </summary>
		public static int HandleSetPrivacyEnable(ref int nResult, in SetupViewDevParams objDevParams, ref NVRVideoMask objVideoMask)
		{
			try
			{
				if (!SetupWindowHelper.CheckViewModule(objDevParams))
				{
					nResult = 267386882;
					return nResult;
				}

				string sOutputJson = "";
				string sCmdJson = JsonConvert.SerializeObject(objVideoMask);
				uint nCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_ENABLE_VIDEO_MASK;
				// The JSON is sent as bytes in the platform's default encoding.
				var inputBuff = Encoding.Default.GetBytes(sCmdJson);

				nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdType, inputBuff, ref sOutputJson, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

				DeviceCmdManager.ParseCmdRespToResult(ref sOutputJson, ref nResult, out object _);
				if (nResult != 0)
					return nResult;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return nResult;
		}

		/// <summary>
		/// Reads the Wi-Fi channel and enable flag. Each field is overwritten only when the reply
		/// contains it, so absent fields keep the caller's values.
		/// </summary>
		public static int HandleGetChannelSelection(ref int nResult, in SetupViewDevParams objDevParams, ref JsonChanEnable objJsonChanEnable)
		{
			try
			{
				if (!SetupWindowHelper.CheckViewModule(objDevParams))
				{
					nResult = 267386882;
					return nResult;
				}

				string sOutputJson = "";
				string pInputJson = "";
				uint nCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_WIFI_CHANNEL;
				// The request carries an empty payload.
				var inputBuff1 = Encoding.Default.GetBytes(pInputJson);
				
				nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdType, inputBuff1, ref sOutputJson, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);
				
				DeviceCmdManager.ParseCmdRespToResult(ref sOutputJson, ref nResult, out dynamic objResponseValue);
				if (nResult != 0)
					return nResult;
				
				if (objResponseValue.channel != null)
				{
					objJsonChanEnable.channel = Convert.ToInt32(objResponseValue.channel);
				}

				if (objResponseValue.enable != null)
				{
					objJsonChanEnable.enable = Convert.ToInt32(objResponseValue.enable);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return nResult;
		}
		
		/// <summary>
		/// Serializes the caller's channel and enable values and sends them in one command.
		/// </summary>
		public static int HandleSetChannelSelection(ref int nResult, in SetupViewDevParams objDevParams, ref JsonChanEnable objJsonChanEnable)
		{
			try
			{
				if (!SetupWindowHelper.CheckViewModule(objDevParams))
				{
					nResult = 267386882;
					return nResult;
				}

				string sOutputJson = "";
				string sCmdJson = JsonConvert.SerializeObject(objJsonChanEnable);
				uint nCmdType = (uint)ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_SET_WIFI_CHANNEL;
				var inputBuff1 = Encoding.Default.GetBytes(sCmdJson);

				nResult = DeviceCmdManager.SetDevCommand(objDevParams, nCmdType, inputBuff1, ref sOutputJson, (int)SetDevCommandTimeOut.COMMAND_TIMEOUT_MS);

				// The reply body is discarded, and only the result code parsed into nResult
				// matters.
				DeviceCmdManager.ParseCmdRespToResult(ref sOutputJson, ref nResult, out object _);
				if (nResult != 0)
					return nResult;
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

			return nResult;
		}
	}
}

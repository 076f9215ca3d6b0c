/*
 * Holds the state of one recorder channel and merges later reports into it. CopyDatas always
 * overwrites selection, channel number and protocol. It takes the other numbers only when positive
 * and the strings only when non-empty, so a partial report keeps earlier values. Its flag loosens
 * this rule for online status and device name.
 */
using System;

using CynoNia.Model.Wins;

namespace CynoNia.SDK
{
	public class NVRChannelInfo
	{
		public bool IsSelected { get; set; } = false;

		public int Channel { get; set; } = 0;
		public int model { get; set; } = 0;
		public int protocol { get; set; } = 0;
		public int online { get; set; } = 0;
		public int ability { get; set; } = 0;
		public int devType { get; set; } = 0;

		public string ChanName { get; set; }
		public string sDevName { get; set; }

		public string sAppVer { get; set; }
		public string sSystemVer { get; set; }
		public string sManufacturer { get; set; }

		public string xAddr { get; set; }


		public void CopyDatas(bool bIsCallFromIPCListChg, ref NVRChannelInfo objNVRChanInfo)
		{
			try
			{
				IsSelected = objNVRChanInfo.IsSelected;

				Channel = objNVRChanInfo.Channel;
				protocol = objNVRChanInfo.protocol;

				// A positive online value is always taken, zero only when the flag is set, and a
				// negative one never: a channel at 1 given 0 stays 1 unless the flag is true, in
				// which case it becomes 0.
				if (objNVRChanInfo.online > 0)
				{
					online = objNVRChanInfo.online;
				}
				else if (bIsCallFromIPCListChg && objNVRChanInfo.online >= 0)
				{
					online = objNVRChanInfo.online;
				}

				if (objNVRChanInfo.ability > 0)
				{
					ability = objNVRChanInfo.ability;
				}

				if (objNVRChanInfo.devType > 0)
				{
					devType = objNVRChanInfo.devType;
				}

				if (objNVRChanInfo.model > 0)
				{
					model = objNVRChanInfo.model;
				}

				// The device name changes only on calls with the flag set and a non-empty name.
				if (bIsCallFromIPCListChg && null != objNVRChanInfo.sDevName && objNVRChanInfo.sDevName.Length > 0)
				{
					sDevName = objNVRChanInfo.sDevName;
				}

				if (null != objNVRChanInfo.ChanName && objNVRChanInfo.ChanName.Length > 0)
				{
					ChanName = objNVRChanInfo.ChanName;
				}

				if (null != objNVRChanInfo.xAddr && objNVRChanInfo.xAddr.Length > 0)
				{
					xAddr = objNVRChanInfo.xAddr;
				}

				if (null != objNVRChanInfo.sSystemVer && objNVRChanInfo.sSystemVer.Length > 0)
				{
					sSystemVer= objNVRChanInfo.sSystemVer;
				}

				if (null != objNVRChanInfo.sAppVer && objNVRChanInfo.sAppVer.Length > 0)
				{
					sAppVer = objNVRChanInfo.sAppVer;
				}

				if (null != objNVRChanInfo.sManufacturer && objNVRChanInfo.sManufacturer.Length > 0)
				{
					sManufacturer = objNVRChanInfo.sManufacturer;
				}
			}
			catch (Exception ex)
			{
				// Fields assigned before a failure keep their new values. A null argument throws
				// at the first read and ends up here.
				ExceptionHelper.ExceptionParser(false, in ex, true);
			}
		}
	}
}

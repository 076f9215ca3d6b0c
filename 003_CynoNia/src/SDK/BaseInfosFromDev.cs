/*
 * Holds what is read from one device: basic network and identity values and, for a recorder,
 * per-channel state kept in two concurrent dictionaries keyed by channel number. Channel records
 * come in through UpdateNVRChanInfos, one at a time or in bulk through RedressNVRChanInfos. They
 * are read back by lookup, by an existence check or as an online bitmask. Channel abilities are
 * cached separately: SetNVRChanAbilityChangeFlag drops a channel's entry,
 * IsNVRChanHasRefreshedAbility then reports it missing, and RefreshNVRChanAbility stores the new
 * entry. Each method catches exceptions, passes them to ExceptionHelper.ExceptionParser and, where
 * it has a result, returns a false, null or zero fallback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VMSDatabase.Model.Database;
using CynoNia.Defines;
using static CynoNia.Defines.SDKDefines;
using CynoNia.Defines.DeviceDefines;
using System.Windows;
using static CynoNia.Defines.CommonLibMainDefines;


namespace CynoNia.SDK
{
    public class BaseInfosFromDev
    {
        public ushort DHCPEnable { get; set; }
        public uint Language { get; set;}
        public uint WiFiType { get; set; }
        public uint Version { get; set; }
        public uint Dns { get; set; }
        public uint Mask { get; set; }
        public uint SensorType { get; set; }
        public string SerialNo { get; set; }
        public string DevName { get; set; }
        //ddns info.
        public string DDNS { get; set; }
        public string DDNSUser { get; set; }
        public string DDNSPwd { get; set; }

        //For nvr child abilities.
        public object _objNVRChildAbilitiesLock = new object();
        /// <summary>
        /// Maps channel number to channel record. A new channel keeps the caller's own object, and
        /// a known channel is updated in place through CopyDatas.
        /// </summary>
        readonly ConcurrentDictionary<Int32, NVRChannelInfo> _dicNVRChildInfos = new ConcurrentDictionary<Int32, NVRChannelInfo>();
        /// <summary>
        /// Maps channel number to cached abilities. A missing key means the abilities were dropped
        /// as stale or were never stored.
        /// </summary>
        readonly ConcurrentDictionary<Int32, DeviceAbilities> _dicNVRChildAbilities = new ConcurrentDictionary<Int32, DeviceAbilities>();

        public BaseInfosFromDev()
        {
            // Only DevName gets a value here, so the other strings start as null and the numbers
            // as zero.
            try
            {
                DevName = string.Empty;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public bool NVRHasChanNoMatterOnlineOrNot()
        {
            try
            {
                // Counts every stored channel whether online or not; GetNVRChannelCombinedChan is
                // the method that filters on the online flag.
                if (_dicNVRChildInfos == null || _dicNVRChildInfos.Count <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }

        public ConcurrentDictionary<Int32, NVRChannelInfo> GetNVRChanList()
        {
            try
            {
                // Returns the live dictionary, not a copy, so any change a caller makes to it
                // changes this object's channel state.
                return _dicNVRChildInfos;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return null;
        }

        public NVRChannelInfo GetNVRChanInfos(Int32 nChan)
        {
            NVRChannelInfo objOutNVRChannelDevice = null;
            try
            {
                // An unknown channel gives null, and IsNVRChanHasRefreshedAbility relies on that
                // to tell whether the channel has a device.
                if (_dicNVRChildInfos == null || _dicNVRChildInfos.Count <= 0)
                {
                    return objOutNVRChannelDevice;
                }
                if (!_dicNVRChildInfos.ContainsKey(nChan))
                {
                    return objOutNVRChannelDevice;
                }
                _dicNVRChildInfos.TryGetValue(nChan, out objOutNVRChannelDevice);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return objOutNVRChannelDevice;
        }

        public Int32 GetNVRChannelCombinedChan(out List<Int32> listSplitNVRChans)
        {
            Int32 nCombinedFlagChan = 0;
            listSplitNVRChans = new List<Int32>();
            try
            {
                // Each online channel sets the bit at its own number and is added to the list. For
                // example, channels 0, 2 and 3 online give 1 + 4 + 8 = 13. The list follows the
                // dictionary's enumeration order, which is not sorted.
                foreach (KeyValuePair<Int32, NVRChannelInfo> kvp in _dicNVRChildInfos)
                {
                    if (kvp.Value.online != 0)
                    {
                        listSplitNVRChans.Add(kvp.Key);
                        nCombinedFlagChan += (1 << kvp.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return nCombinedFlagChan;
        }

        public void UpdateNVRChanInfos(bool bIsFromIPCListEvent, int nChannel, NVRChannelInfo objNVRChannelDevice)
        {
            try
            {
                // A new channel stores the given object itself. An existing channel keeps its
                // stored instance, which copies the new data in and receives bIsFromIPCListEvent.
                if (!_dicNVRChildInfos.ContainsKey(nChannel))
                {
                    _dicNVRChildInfos.TryAdd(nChannel, objNVRChannelDevice);
                    return;
                }
                _dicNVRChildInfos[nChannel].CopyDatas(bIsFromIPCListEvent, ref objNVRChannelDevice);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public void RedressNVRChanInfos(ref ConcurrentDictionary<Int32, NVRChannelInfo> dicNVRChanInfos)
        {
            try
            {
                if (dicNVRChanInfos == null)
                {
                    return;
                }
                Int32 nChan = 0;
                // Each incoming channel is merged with the IPC-list flag set to true. Channels
                // missing from a non-empty input keep their old records.
                foreach (KeyValuePair<Int32, NVRChannelInfo> kvp in dicNVRChanInfos)
                {
                    nChan = kvp.Key;
                    UpdateNVRChanInfos(true, nChan,kvp.Value);
                }
                // Only an empty input clears the stored channels, so a list with no entries resets
                // the channel state.
                if (dicNVRChanInfos == null || dicNVRChanInfos.Count <= 0)
                {
                    _dicNVRChildInfos.Clear();
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public void SetNVRChanAbilityChangeFlag(Int32 nChannel)
        {
            try
            {
                // Removing the cached abilities is the flag. IsNVRChanHasRefreshedAbility returns
                // false for this channel until RefreshNVRChanAbility stores new abilities, and an
                // unknown channel is left alone.
                if (!_dicNVRChildAbilities.ContainsKey(nChannel))
                {
                    return;
                }
                DeviceAbilities objOutDevAbilities;
                _dicNVRChildAbilities.TryRemove(nChannel, out objOutDevAbilities);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        //return true: has refreshed, false: not update.
        public bool IsNVRChanHasRefreshedAbility(int nChannel,out bool bIsNVRChanHasIPC, out DeviceAbilities objNVRChanAbilities)
        {
            objNVRChanAbilities = null;
            bIsNVRChanHasIPC = false;
            try
            {
               
                // Set from the channel records before the abilities check, so it holds a real
                // answer even when the method returns false.
                bIsNVRChanHasIPC =  GetNVRChanInfos(nChannel) != null;
                if (_dicNVRChildAbilities == null || _dicNVRChildAbilities.Count <= 0 || !_dicNVRChildAbilities.ContainsKey(nChannel))
                {
                    return false;
                }
                objNVRChanAbilities = _dicNVRChildAbilities[nChannel];
                return true;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }

        public void RefreshNVRChanAbility(int nChannel, in DeviceAbilities objNVRChanAbilities)
        {
            try
            {
                if (_dicNVRChildAbilities == null)
                {
                    return;
                }
                // Adds abilities for a new channel or replaces the cached ones, which marks the
                // channel as refreshed again.
                if (!_dicNVRChildAbilities.ContainsKey(nChannel))
                {
                    _dicNVRChildAbilities.TryAdd(nChannel,objNVRChanAbilities);
                    return;
                }
                _dicNVRChildAbilities[nChannel] = objNVRChanAbilities;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Disks (SD/HD) and disk record settings of the recorder, read when its channel list
        /// arrives (IVYStaticMotheds.ParseDisk / RecordingSetting).
        /// </summary>
        public NVRHardDiskInfos _objNVRHardDiskInfos { get; set; } = new NVRHardDiskInfos();

        /// <summary>
        /// Whether the recorder holds a disk: one in the disk list (with space, when asked) or a
        /// channel whose abilities report an SD card.
        /// </summary>
        public bool GetSDInfosViaNVRChanInfos(bool bIsNeedDiskSpace)
        {
            try
            {
                // A null disk holder or list makes this comparison false, so the check falls
                // through to the abilities. With bIsNeedDiskSpace false any listed disk counts;
                // with true only a disk whose totalSpace is above zero counts.
                if (_objNVRHardDiskInfos?.info?.Any(objDisk => !bIsNeedDiskSpace || objDisk.totalSpace > 0) == true)
                {
                    return true;
                }
                return _dicNVRChildAbilities != null && _dicNVRChildAbilities.Values.Any(objAbility => objAbility != null && objAbility._bSDFlag);
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }
    }
}

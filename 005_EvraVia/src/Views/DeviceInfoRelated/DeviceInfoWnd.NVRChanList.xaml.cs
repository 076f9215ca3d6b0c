/*
 * Turns an NVR channel-list message into per-channel records and keeps a shared map of online
 * channel numbers to display names in step with it. HandleAnalysisIPCListMsg parses the JSON rows
 * and stores each channel's details on the device's base info. It collects the online channels
 * into a reusable concurrent dictionary and hands that dictionary to
 * RefreshOnlineChanToDictionary. The merge fills or updates _dicNVROnlineChanToName and, for event
 * calls, can drop channels missing from the latest list. After a non-empty list, disk and
 * recording settings are reloaded from the device parameters, and errors go to ExceptionParser
 * instead of propagating.
 */
using IVYAppSkin;
using CynoNia.Defines;
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VMSDatabase;
using static CynoNia.Model.Wins.ExceptionHelper;

namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// DeviceInfoWnd.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoWnd : UserControl, IDisposable
    {
		#region 2022-09-09 由于团队沟通，将WPF中展示设备NVR通道列表的代码迁移到CynoNia库中

		/// <summary>
		/// 处理解析NVR通道列表的消息
		/// </summary>
		/// <param name="sMessage"></param>
		/// <param name="sChannelName"></param>
		/// <param name="sMac"></param>
		/// <param name="bIsOnline"></param>
		/// <returns></returns>
		private bool HandleAnalysisIPCListMsg(ref string sMessage, out string sChannelName, out string sMac, out bool bIsOnline)
        {
            bIsOnline = false;
            sMac = string.Empty;
            sChannelName = string.Empty;
            bool bResult = false;
            DevKeysInPlayer objDevKeysInPlayer = null;
            try
			{
                // An empty message or a missing name map ends the call with false before any
                // parsing or state change.
                if (StringHelper.IsEmpty(ref sMessage) || _dicNVROnlineChanToName == null)
                {
                    return bResult;
                }

                //是否有通道数
                if (!GetNVRChanParents())
				{
                    return bResult;
				}

                // Parsing to dynamic makes a missing field read as null, which is what the checks
                // below rely on.
                dynamic objRoot = JsonConvert.DeserializeObject<dynamic>(sMessage);

                if (objRoot == null)
                {
                    return bResult;
                }

                JArray jaryList = null;
                // Newer replies nest the rows under ipcListInfo. Older ones put rows at the root,
                // and a reply with neither gives false.
                if (objRoot.ipcListInfo != null)
                {
                    StringHelper.ParseDynamicToJArray(objRoot.ipcListInfo.rows,out jaryList);
                }

                //向下兼容对应老接口返回结果
                else if (objRoot.rows != null && StringHelper.ParseDynamicToJArray(objRoot.rows, out jaryList))
                {
                }
                else
                {
                    return bResult;
                }

                CheckIfPlayerKeyInfoOK(out objDevKeysInPlayer);

                //线程安全
                if (_dicTempOnlineChansByNVRChanListEvent == null)
				{
                    // The temporary dictionary is a field reused across calls. Clearing it leaves
                    // only this message's online channels, which the merge then treats as the
                    // current online set.
                    _dicTempOnlineChansByNVRChanListEvent = new ConcurrentDictionary<int, string>();
				}
                else
				{
                    _dicTempOnlineChansByNVRChanListEvent.Clear();
                }

                foreach (var item in jaryList)
                {
                    // Each row has its own try so that one malformed row is logged and skipped
                    // without losing the others.
                    try
                    {
                        if (item["channel"] == null)
                        {
                            continue;
                        }

                        int nIndexInNVR = Convert.ToInt32(item["channel"]);
                        // The out values are overwritten on every row, so after the loop they
                        // describe the last row handled.
                        sChannelName = GetNVRChanUIName(nIndexInNVR);

                        // macAddr is preferred, mac is the fallback, and an empty string is used
                        // when both are absent.
                        sMac = item["macAddr"] != null ? (item["macAddr"]).ToString() : item["mac"] != null ? (item["mac"]).ToString() : string.Empty;

                        /*
                         * isOnLine:    值类型：int 支持版本：V3.0.16 1023 值范围：1 或 0(在线) [0表示离线 1表示在线]
                         * isOnline:    值类型：int 支持版本：V2.5.28 值范围：0 或 1 [0表示离线 1表示在线]
                         */
                        if (item["isOnLine"] != null)
                        {
                            // Only the value 1 means online. For example, "isOnLine": 1 gives
                            // true, while 0 or any other number gives false.
                            bIsOnline = Convert.ToInt32(item["isOnLine"]) == 1 ? true : false;
                        }

                        else if (item["isOnline"] != null)
                        {
                            bIsOnline = Convert.ToInt32(item["isOnline"]) == 1 ? true : false;
                        }

                        else
						{
                            bIsOnline = false;
						}

                        // The parsed online flag is stored back as 1 or 0 alongside the channel
                        // number.
                        NVRChannelInfo objInfo = new NVRChannelInfo()
                        {
                            protocol = Convert.ToInt32(item["protocol"]),
                            online = bIsOnline == true ? 1 : 0,
                            Channel = nIndexInNVR
                        };

                        if (bIsOnline && item["devName"] != null)
                        {
                            objInfo.sDevName = item["devName"].ToString();
                            // For example, name "CH2" and devName "Cam" give "CH2(Cam)". An empty
                            // devName gives "CH2()", which the merge treats as a name that may be
                            // replaced.
                            sChannelName = string.Concat(sChannelName, "(", objInfo.sDevName, ")");
                        }

                        if (item["xAddr"] != null)
                        {
                            objInfo.xAddr = item["xAddr"].ToString();
                        }

                        if (item["sysVer"] != null)
                        {
                            objInfo.sSystemVer = item["sysVer"].ToString();
                        }

                        if (item["appVer"] != null)
                        {
                            objInfo.sAppVer = item["appVer"].ToString();
                        }

                        if (item["manufacturer"] != null)
                        {
                            objInfo.sManufacturer = item["manufacturer"].ToString();
                        }

						if (item["devType"] != null)
						{
                            objInfo.devType = Convert.ToInt32((item["devType"].ToString()));
						}

						BaseInfosFromDev objBaseInfosFromDev = null;
                        _objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev);

                        // The record is filed under its channel number on the device's base info.
                        objBaseInfosFromDev.UpdateNVRChanInfos(true, nIndexInNVR, objInfo);

                        //记录在线状态的通道
                        if (bIsOnline && _dicTempOnlineChansByNVRChanListEvent != null && !_dicTempOnlineChansByNVRChanListEvent.ContainsKey(nIndexInNVR))
                        {
                            _dicTempOnlineChansByNVRChanListEvent.TryAdd(nIndexInNVR, sChannelName);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionParser(false, ref ex);
                    }
                }

                //比较NVR在线通道集合
                RefreshOnlineChanToDictionary(true, ref _dicTempOnlineChansByNVRChanListEvent, out var listOfflineChans);

                //2022-09-09 最新逻辑 NVR通道事件回调里面，有解析设备有几个磁盘(sd)
                if (jaryList.Count > 0)
				{
                    //解析出磁盘
                    CynoNia.Model.Framework.IVYStaticMotheds.ParseDisk(ref _objDevParams);
                    //硬录-保存属性加载出来
                    CynoNia.Model.Framework.IVYStaticMotheds.RecordingSetting(ref _objDevParams);

                    BaseInfosFromDev objBaseInfosFromDev = null;
                    _objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev);
                    // SD details are derived from the channel infos that were just stored.
                    objBaseInfosFromDev.GetSDInfosViaNVRChanInfos(true);
				}

                // True means the list was read; rows that failed individually do not change it.
                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex);
            }
            return bResult;
        }

		/// <summary>
		/// 将各个NVR在线通道进行与整理的字典(内存中的)
		/// </summary>
		/// <param name="bIsCallFromNVRChanEvent">是否通过NVR 通道事件进来的</param>
		/// <param name="dicTempOnlineChan"></param>
		/// <param name="listOfflineChans"></param>
		private void RefreshOnlineChanToDictionary(bool bIsCallFromNVRChanEvent, ref ConcurrentDictionary<int, string> dicTempOnlineChan, out List<int> listOfflineChans)
		{
            // Stays null unless the offline comparison below actually runs.
            listOfflineChans = null;
			try
			{
                if (dicTempOnlineChan == null || _dicNVROnlineChanToName == null)
				{
                    return;
				}

				foreach (var item in dicTempOnlineChan)
				{
                    try
                    {
                        string sValue = item.Value;
                        // A blank name is never merged, but its key still counts as online during
                        // pruning, so that channel is not removed.
                        if (StringHelper.IsEmpty(ref sValue))
						{
                            continue;
						}

                        //值集合中还没有，就添加
                        if (!_dicNVROnlineChanToName.ContainsKey(item.Key))
                        {
                            _dicNVROnlineChanToName.TryAdd(item.Key, item.Value);
                        }
                        //更新
                        else
                        {
                            //通过NVR通道的onchanl事件更新的，以名字优先
                            if (bIsCallFromNVRChanEvent && !item.Value.Contains("()"))
                            {
                                // On event calls a complete name always wins, while a name ending
                                // in "()" falls through to the weaker rule below.
                                _dicNVROnlineChanToName[item.Key] = item.Value;
                            }
                            //字典里面没有这个值的名字，或字典里面的名字可以替换
                            else if (((sValue = _dicNVROnlineChanToName[item.Key]) == null || StringHelper.IsEmpty(ref sValue))
                                || _dicNVROnlineChanToName[item.Key].Contains("()"))
                            {
                                // Otherwise the stored name is replaced only if it is empty or
                                // itself contains "()". For example, stored "CH4()" with incoming
                                // "CH4(Cam)" is replaced, but stored "CH4(Cam)" with incoming
                                // "CH4()" is kept.
                                _dicNVROnlineChanToName[item.Key] = item.Value;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionParser(false, ref ex);
                    }
                }

                //获取NVR通道列表时一次性比较
                if (bIsCallFromNVRChanEvent)
				{
                    DevFlagsFromVMS objDevFlagsFromVMS = null;
                    // Returns without pruning when the call yields null, which includes the case
                    // where _objDevParams is null.
                    if (_objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
					{
                        return;
					}
                    /// 是否为首次加载通道集合
                    if (objDevFlagsFromVMS?._nDevSDKType == DevSDKType.SDK_VER_NVR)
                    {
                        if (!objDevFlagsFromVMS?._bIsFirstLoadNVRChanList == true)
                        {
                            return;
                        }
                        objDevFlagsFromVMS._bIsFirstLoadNVRChanList = false;
                    }

                    listOfflineChans = new List<int>();
                    //找到真正离线状态的通道
                    foreach (var item in _dicNVROnlineChanToName)
                    {
                        // For example, stored keys {1, 2, 5} against an online set {1, 2} give the
                        // offline list [5].
                        if (!dicTempOnlineChan.ContainsKey(item.Key))
                        {
                            listOfflineChans.Add(item.Key);
                        }
                    }

                    foreach (var item in listOfflineChans)
                    {
                        // Removal happens after the scan, and the same keys go back to the caller
                        // through listOfflineChans.
                        _dicNVROnlineChanToName.TryRemove(item, out var sValue);
                    }
                }
            }
            catch (Exception ex)
			{
                ExceptionParser(false, ref ex);
			}
		}

		#endregion
	}
}

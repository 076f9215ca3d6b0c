/*
 * Turns a JSON array of cloud messages into CloudMsgInfoInDb records and tracks the lowest and
 * highest message ids seen. Messages at or below a stored id are left out. Each message's device
 * MAC, type, time and parsed content are filled in, with the content handed to
 * AnalysisOneMsgToMember in the current UI language. A lazily built static table maps IoT model id
 * strings to CloudMsgType values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection.Emit;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using VMSDatabase.Model.Database;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    internal partial class CloudMsgBusiness
    {
        /// <summary>
        /// The three ref ids and the list are read and updated in place, so a caller can chain
        /// several pages through one set of variables. nCurrentQueryCount is the raw size of the
        /// page, including messages that are later skipped or fail to parse.
        /// </summary>
        private static void AnalysisCloudMsgToList(Int64 nStoredMaxMsgId, ref Int64 nMinMsgId,
            ref Int64 nMaxMsgId,
            ref JArray objMsgList, ref List<CloudMsgInfoInDb> listAccountRelatedLatestMsg, out int nCurrentQueryCount,
            out String sArbitraryIPCMacIdInUser)
        {
            nCurrentQueryCount = 0;
            sArbitraryIPCMacIdInUser = String.Empty;
            try
            {
                // For a null or empty page, both outputs keep their defaults of zero and empty,
                // and the ref values are left untouched.
                if (objMsgList == null || objMsgList.Count <= 0)
                {
                    return;
                }

                //update available reference
                nCurrentQueryCount = objMsgList.Count;
                // Passed by ref so that a list created here reaches the caller.
                if (listAccountRelatedLatestMsg == null)
                {
                    listAccountRelatedLatestMsg = new List<CloudMsgInfoInDb>();
                }

                LocalLanguage sCurLanType;
                // The language is resolved once per page, not once per message.
                LocalizationHelper.TranslateLanFileTypeToLanType(LocalConfigHelper._SavedLanguage, out sCurLanType);

                Int64 nCurMsgId = 0;
                foreach (JToken eachMsgRoot in objMsgList)
                {
                    try
                    {
                        CloudMsgInfoInDb objMsgInfo = new CloudMsgInfoInDb();
                        if (eachMsgRoot["msgId"] != null)
                        {
                            objMsgInfo.MsgId = eachMsgRoot["msgId"].ToString();
                            // A msgId that is not numeric throws here, and the catch at the end of
                            // the loop drops that whole message.
                            nCurMsgId = Convert.ToInt64(objMsgInfo.MsgId);
                            // Zero means "not set yet". Example: starting from 0/0 with ids 105,
                            // 103 and 110, min becomes 103 and max becomes 110.
                            if (nMinMsgId == 0 || nMinMsgId > nCurMsgId)
                            {
                                nMinMsgId = nCurMsgId;
                            }

                            if (nMaxMsgId == 0 || nMaxMsgId < nCurMsgId)
                            {
                                nMaxMsgId = nCurMsgId;
                            }

                            // The range is updated before this check, so min and max also cover
                            // skipped messages. A message with no msgId passes neither the range
                            // update nor this check and is always kept.
                            if (nStoredMaxMsgId >= nCurMsgId)
                            {
                                continue;
                            }
                        }

                        // An NVR MAC takes priority over an IPC MAC. Only the first IPC-only
                        // message's MAC is recorded, and it keeps its original case because the
                        // upper-casing comes later.
                        if (eachMsgRoot["nvrMac"] != null)
                        {
                            objMsgInfo.DevMac = eachMsgRoot["nvrMac"].ToString();
                        }
                        else if (eachMsgRoot["ipcMac"] != null)
                        {
                            objMsgInfo.DevMac = eachMsgRoot["ipcMac"].ToString();
                            if (StringHelper.IsEmpty(ref sArbitraryIPCMacIdInUser))
                            {
                                sArbitraryIPCMacIdInUser = objMsgInfo.DevMac;
                            }
                        }

                        if (objMsgInfo.DevMac != null && objMsgInfo.DevMac.Length > 0)
                        {
                            // MACs are stored in upper case so that later comparisons ignore case.
                            objMsgInfo.DevMac = objMsgInfo.DevMac.ToUpper();
                        }

                        if (eachMsgRoot["msgType"] != null)
                        {
                            // A msgType or contentType that is not numeric throws and drops the
                            // message, unlike a content failure.
                            objMsgInfo.MsgType = Convert.ToInt32(eachMsgRoot["msgType"].ToString());
                        }

                        if (eachMsgRoot["contentType"] != null)
                        {
                            objMsgInfo.ContentType = Convert.ToInt32(eachMsgRoot["contentType"].ToString());
                        }

                        if (eachMsgRoot["msgTime2"] != null)
                        {
                            objMsgInfo.TimeStamp = eachMsgRoot["msgTime2"].ToString();
                        }

                        // This has its own try, so a content payload that cannot be parsed is
                        // logged while the message is still added with its header fields.
                        try
                        {
                            if (eachMsgRoot["content"] != null)
                            {
                                var dynPayLoad = JsonConvert.DeserializeObject<dynamic>(eachMsgRoot["content"].ToString());
                                if (dynPayLoad != null)
                                {
                                    AnalysisOneMsgToMember(sCurLanType,
                                        dynPayLoad,
                                        ref objMsgInfo);
                                }
                            }
                        }
                        catch (Exception exCurMsg)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exCurMsg, true);
                        }

                        // Every newly parsed message starts out unread.
                        objMsgInfo.IsReaded = false;
                        listAccountRelatedLatestMsg.Add(objMsgInfo);
                    }
                    catch (Exception ex1)
                    {
                        // A failure here skips only this message, and the rest of the page is
                        // still processed.
                        ExceptionHelper.ExceptionParser(false, ref ex1, true);
                    }
                }
            }
            catch (Exception ex2)
            {
                ExceptionHelper.ExceptionParser(false, ref ex2, true);
            }
        }

        /// <summary>
        /// nMsgType is changed only when the model id is found, so the caller's value remains as
        /// the fallback for empty or unknown ids.
        /// </summary>
        private static void TranslateIotModelIdToMsgType(String sModelId, ref int nMsgType)
        {
            try
            {
                // The table is built on first use and then reused across calls.
                if (_dicModelIdToMsgType == null)
                {
                    _dicModelIdToMsgType = new ConcurrentDictionary<string, int>();
                    _dicModelIdToMsgType.TryAdd("motion_detec", (int)CloudMsgType.MotionAlarm);
                    _dicModelIdToMsgType.TryAdd("sound_detec", (int)CloudMsgType.SoundAlarm);
                    _dicModelIdToMsgType.TryAdd("temperature_detec", (int)CloudMsgType.TemperatureAlarm);
                    _dicModelIdToMsgType.TryAdd("humidity_detec", (int)CloudMsgType.HumidityAlarm);
                    _dicModelIdToMsgType.TryAdd("io_detec", (int)CloudMsgType.IOAlarm);
                    _dicModelIdToMsgType.TryAdd("human_detec", (int)CloudMsgType.HumanAlarm);
                    _dicModelIdToMsgType.TryAdd("low_battery_alarm", (int)CloudMsgType.BPIBatteryMsg);
                    _dicModelIdToMsgType.TryAdd("video_call", (int)CloudMsgType.DoorbellRingMsg);
                    _dicModelIdToMsgType.TryAdd("video_message", (int)CloudMsgType.DoorbellMsg);
                    _dicModelIdToMsgType.TryAdd("device_face_detec", (int)CloudMsgType.DevAIFaceAlarm);
                    _dicModelIdToMsgType.TryAdd("linkage_alarm", (int)CloudMsgType.LinkageAlarm);
                    _dicModelIdToMsgType.TryAdd("animal_detec", (int)CloudMsgType.SmartAIAnimalAlarm);
                    _dicModelIdToMsgType.TryAdd("vehicle_detec", (int)CloudMsgType.SmartAIVehicleAlarm);
                    _dicModelIdToMsgType.TryAdd("package_detec", (int)CloudMsgType.SmartAIPackageAlarm);
                    _dicModelIdToMsgType.TryAdd("device_vehicle_detec", (int)CloudMsgType.DevVehicleAlarm);
                }

                if (StringHelper.IsEmpty(ref sModelId))
                {
                    return;
                }

                // ContainsKey is checked first so that an unknown id returns instead of throwing
                // from the indexer.
                if (_dicModelIdToMsgType == null || _dicModelIdToMsgType.Count <= 0 ||
                    !_dicModelIdToMsgType.ContainsKey(sModelId))
                {
                    return;
                }
                nMsgType = _dicModelIdToMsgType[sModelId];
                return;
            }
            catch (Exception ex2)
            {
                ExceptionHelper.ExceptionParser(false, ref ex2, true);
            }
        }
    }
}

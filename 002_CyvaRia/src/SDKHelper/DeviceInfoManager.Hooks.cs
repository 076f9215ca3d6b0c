/*
 * Declares the extension points of DeviceInfoManager as public static delegate fields, each null
 * until other code assigns it, along with private static storage for repeated-UID and repeated-MAC
 * data. Because every field is static, one assignment applies to the whole process. A null field
 * means no handler is set, so the field must be checked before it is invoked.
 */
using FFmpeg.AutoGen;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CyvaRia.SDKHelper
{
  public partial class DeviceInfoManager
  {
    /// <summary>
    /// Each hook holds a single delegate. Plain assignment replaces any handler already stored,
    /// while += would chain handlers onto one invocation list.
    /// </summary>
    public static DeviceInfoManager.HandleLogoutExtendLogic HandleLogoutExtendLogicFun = null;
    public static DeviceInfoManager.HandleCheckNewUIDFromCloud HandleCheckNewUIDFromCloudFun = null;
    public static DeviceInfoManager.HandleSpecialDeviceTaskBeforeLogin HandleSpecialDeviceTaskBeforeLoginFun = null;
    public static DeviceInfoManager.HandleUpdateDevInfoToDb HandleUpdateDevInfoToDbFun = null;
    public static DeviceInfoManager.HandlePlayDirectly HandlePlayDirectlyFun = null;
    public static DeviceInfoManager.IsUsingCloudMode IsUsingCloudModeFun = null;
    /// <summary>
    /// Starts at zero, and the refresh time below starts at DateTime.MinValue, so both compare as
    /// earlier than any real value until they are set.
    /// </summary>
    private static ulong _nCurrentRepeatedUidDataTimeStamp = 0;
    private static DateTime _objLocalRepeatedUidRefreshInterval = DateTime.MinValue;
    private static CloudRepeatUidInfo _objDecodedCloudRepeatUidInfo = null;
    /// <summary>
    /// These three dictionaries start null and are not created here. Entries map from string keys
    /// to int index lists for MACs and to long lists for UIDs.
    /// </summary>
    private static ConcurrentDictionary<int, CloudRepeatMacOrUidRecords> _dicRepeatMacOrUidInfos = null;
    private static ConcurrentDictionary<string, List<int>> _dicRepeatedMacToIndexs = null;
    private static ConcurrentDictionary<string, List<long>> _dicRepeatedUidToIndexs = null;

    public delegate void HandleLogoutExtendLogic(bool bIsNotifyLogoutUI, string sDevUniqueKey);

    /// <summary>
    /// The ref parameter lets a handler replace the caller's DevBaseInfos reference, not just
    /// change its fields.
    /// </summary>
    public delegate void HandleCheckNewUIDFromCloud(ref DevBaseInfos objDevBaseInfos);

    public delegate bool HandleSpecialDeviceTaskBeforeLogin(ref DevBaseInfos objDevBaseInfos);

    public delegate void HandleUpdateDevInfoToDb(
      bool bIsUpdateAtAddDevToPlayList,
      bool bIsCallAtGetDeviceInfo,
      ref DevBaseInfos objDevBaseInfo,
      string sDevOldUniqueKey);

    public delegate void HandlePlayDirectly(VMSTaskType nOperateType, string sDevUniqueKey);

    public delegate bool IsUsingCloudMode();
  }
}

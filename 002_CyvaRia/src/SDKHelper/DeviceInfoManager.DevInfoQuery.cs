/*
 * Queries a device with the GET_DEVINFO command, parses the response into a dynamic object and
 * copies each field that is present onto the database view, the device-reported infos and the VMS
 * flags unpacked from the DevBaseInfos bundle. The query is skipped when info is already
 * initialized and no manual refresh was asked for, and also when the login is neither remote
 * config nor admin privilege. After the fields are copied it may read the max channel count, then
 * refreshes the device infos, persists them and marks the device initialized. A finally block runs
 * on every exit and, in remote config mode, fetches P2P infos and may replace the MAC from the
 * UID.
 */
using System;

namespace CyvaRia.SDKHelper
{
    public partial class DeviceInfoManager
    {
        /// <summary>
        /// Returns 0 on success or when skipped, the command, parse or proceed-check code on
        /// failure, a fixed code when the info items cannot be unpacked, and 1 when an exception
        /// occurs while nRet is 0.
        /// </summary>
        private static int GetDeviceInfos(bool bManualCallToRefresh, ref CynoNia.SDK.DevBaseInfos objDevBaseInfo, CynoNia.SDK.LoginUsageType nLoginUsageType = CynoNia.SDK.LoginUsageType.GuardLogin)
        {
            // nRet starts at 1 so that an exception thrown before any step sets it still yields a
            // failure code.
            int nRet = 1;
            // Declared outside the try so the finally block can test it; it stays null if the
            // unpacking call throws.
            CynoNia.SDK.DevFlagsFromVMS objRefDevFlagsFromVMS = null;
            try
            {
                VMSDatabase.Model.Database.DevInfoInDb objViewDevInfoInDb;
                CynoNia.SDK.DevInfoInAddView objViewDevInfoInAddView;
                CynoNia.SDK.BaseInfosFromDev objViewBaseInfosFromDev;
                CynoNia.SDK.DevFlagsFromCloud objRefDevFlagsFromCloud;
                if (CynoNia.SDK.DevBaseInfos.GetDevBaseInfoItems(ref objDevBaseInfo, out objViewDevInfoInDb, out objViewDevInfoInAddView, out objRefDevFlagsFromVMS, out objViewBaseInfosFromDev, out objRefDevFlagsFromCloud) == false)
                    return 267386882;
                // When the device is already initialized, this returns 0 without sending a
                // command; passing bManualCallToRefresh as true forces a new query.
                if (objRefDevFlagsFromVMS._bHasInitDeviceInfo && bManualCallToRefresh == false)
                    return 0;
                //only in remote config mode or when the login privilege is admin, we need to get the device infos
                if (nLoginUsageType != CynoNia.SDK.LoginUsageType.RemoteConfig && objRefDevFlagsFromVMS._nLoginedPrivilege != CynoNia.SDK.PrivilegeIndexValue.Admin)
                {
                    return 0;
                }
                // CheckDevInfoIfCanProceed gives both the decision and the code returned when it
                // refuses.
                if (CynoNia.SDK.DevBaseInfos.CheckDevInfoIfCanProceed(ref objDevBaseInfo, out nRet) == false)
                    return nRet;

                //GET_DEVINFO   --> Get device information
                string strParam = "";
                // The empty parameter string gives an empty byte array, so GET_DEVINFO is sent
                // with no payload.
                byte[] bytesParam = System.Text.Encoding.Default.GetBytes(strParam);
                string strRespParams = string.Empty;
                nRet = DeviceCmdManager.SetDevCommandInFinalEx(ref objDevBaseInfo, (uint)CynoNia.SDK.ALVOVIA_COMMAND_ID.IVY_CTRL_MSG_GET_DEVINFO, bytesParam,
                    ref strRespParams);
                // The log entry is written before nRet is checked, so it appears for failed sends
                // too.
                CynoNia.Model.Log.LogHelper.WriteDebugLog(0, CynoNia.Model.Log.LogWriteFilter._nDevInfoDebugLog | CynoNia.Model.Log.LogWriteFilter._nDevInfoDebugLog | CynoNia.Model.Log.LogWriteFilter._nDevInfoDebugLog, "SendCommand:", objViewDevInfoInDb.DevOperateUniqueKey, "|GET_DEVINFO");

                // nRet keeps the command's error code; if a later step throws, the catch block
                // returns nRet when it is nonzero and the initial failure value 1 otherwise.
                if (nRet != 0)
                    return nRet;
                object objDevInfoResult;
                // The parse step reports through nRet, and a nonzero value returns before any
                // field is touched.
                DeviceCmdManager.ParseCmdRespToResult(ref strRespParams, ref nRet, out objDevInfoResult);
                if (nRet != 0)
                    return nRet;
                // Members are resolved at run time, and each block below tests its member for null
                // so that a null field leaves the stored value unchanged.
                dynamic objDevInfo = objDevInfoResult;
                string strVal = "";
                if (objDevInfo.platType != null)
                {
                    objViewDevInfoInDb.PlatType = objDevInfo.platType;
                }
                //-------SensorType
                if (objDevInfo.sensorType != null)
                {
                    objViewBaseInfosFromDev.SensorType = objDevInfo.sensorType;
                }
                //------WiFiType
                if (objDevInfo.wifiType != null)
                {
                    objViewBaseInfosFromDev.WiFiType = objDevInfo.wifiType;
                }
                //-------KitFlags
                if (objDevInfo.kitFlg != null)
                {
                    objRefDevFlagsFromVMS._nDevKitType = objDevInfo.kitFlg;
                }
                //-------Language
                if (objDevInfo.language != null)
                {
                    objViewBaseInfosFromDev.Language = objDevInfo.language;
                }

                //-------ProductName
                if (objDevInfo.productName != null)
                {
                    strVal = objDevInfo.productName;
                    // UpdateDevInfoBySdk receives the stored value and the reported one, and its
                    // result replaces the stored value.
                    objViewDevInfoInDb.ProductName = UpdateDevInfoBySdk(objViewDevInfoInDb.ProductName, strVal);
                }
                //-------FirmwareVersion
                if (objDevInfo.firmwareVersion != null)
                {
                    var oldVersion = objViewDevInfoInDb.FirmwareVersion;
                    string newVersion = objDevInfo.firmwareVersion;
                    // Any difference that StringHelper.Compare reports between the stored and
                    // reported firmware sets _bIsNewDeviceVersionUpgraded; this method sets the
                    // flag but never clears it.
                    if (!CynoNia.Model.WinApi.StringHelper.Compare(oldVersion, newVersion, true))
                    {
                        objRefDevFlagsFromVMS._bIsNewDeviceVersionUpgraded = true;
                    }
                    objViewDevInfoInDb.FirmwareVersion = newVersion;
                }
                //-------HardwareVersion
                if (objDevInfo.hardwareVersion != null)
                {
                    // A hardware version change sets the same upgrade flag as a firmware change.
                    var oldVersion = objViewDevInfoInDb.HardwareVersion;
                    string newVersion = objDevInfo.hardwareVersion;
                    if (!CynoNia.Model.WinApi.StringHelper.Compare(oldVersion, newVersion, true))
                    {
                        objRefDevFlagsFromVMS._bIsNewDeviceVersionUpgraded = true;
                    }
                    objViewDevInfoInDb.HardwareVersion = newVersion;
                }
                //-------SerialNo
                if (objDevInfo.serialNo != null)
                {
                    objViewBaseInfosFromDev.SerialNo = objDevInfo.serialNo;
                }
                //-------Channels
                if (objDevInfo.channels != null)
                {
           
                    // A channel value that does not convert to int throws and ends in the catch
                    // block.
                    int newValue = Convert.ToInt32(objDevInfo.channels);
                    // For one product name, compared in upper case, a reported count of 9 is
                    // stored as 8; ProductName here is the value already updated above.
                    if (newValue == 9 && objViewDevInfoInDb.ProductName.ToUpper() == "FN7108HE")
                    {
                        newValue = 8;

                    }
                    // Only a real change in channel count sets _bIsNewUniqueKeySet; an equal count
                    // leaves the flag as it was.
                    if (objDevBaseInfo.GetDevChannels() != newValue)
                    {
                        objRefDevFlagsFromVMS._bIsNewUniqueKeySet = true;
                        objDevBaseInfo.SetDevChannels(newValue);
                    }
                }
                //-------MAC
                if (objDevInfo.mac != null)
                {
                    // nMacLength stays 0 when the reported MAC is empty, which keeps the length
                    // test below from passing.
                    int nMacLength = 0;
                    strVal = objDevInfo.mac;
                   if (!CynoNia.Model.WinApi.StringHelper.IsEmpty(ref strVal)) 
                    {
                        strVal = strVal.ToUpper();
                        nMacLength = strVal.Length;
                    }
                    objViewDevInfoInDb.Mac = UpdateDevInfoBySdk(objViewDevInfoInDb.Mac, strVal);
                    var strMacInSDKSearch = objRefDevFlagsFromVMS._sDevMacInSDKSearchProtocol;
                    // The search-protocol MAC is replaced when none is stored, or when the
                    // reported MAC is non-empty and at most 12 characters long; for example, a
                    // 17-character MAC written with separators never overwrites an existing one.
                    if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref strMacInSDKSearch) || (!CynoNia.Model.WinApi.StringHelper.IsEmpty(ref strVal) && nMacLength<=12))
                    {
                        objRefDevFlagsFromVMS._sDevMacInSDKSearchProtocol = UpdateDevInfoBySdk(objRefDevFlagsFromVMS._sDevMacInSDKSearchProtocol, strVal);
                    }
                }
                //-------UID
                if (objDevInfo.uid != null)
                {
                    strVal = objDevInfo.uid;
                    // UIDs shorter than 6 characters become empty; for example, "ab12" gives ""
                    // and "abc123xyz" gives "ABC123XYZ".
                    strVal = (strVal == null || strVal.Length < 6) ? "" : strVal.ToUpper();
                    objViewDevInfoInDb.Uid = UpdateDevInfoBySdk(objViewDevInfoInDb.Uid, strVal);
                }
                //-------DevType
                if (objDevInfo.devType != null)
                {
                    UInt32 nNewDevType = Convert.ToUInt32(objDevInfo.devType);
                    // A non-numeric devType throws on conversion; otherwise the parsed value goes
                    // to RefreshDeviceType.
                    objDevBaseInfo.RefreshDeviceType(nNewDevType);
                }
                //-------OemCode
                if (objDevInfo.oemCode != null)
                {
                    string strOemCode = (objDevInfo.oemCode).ToString();
                    // An empty oemCode is stored as 0, and any other value must parse as an int or
                    // the method ends in the catch block.
                    objViewDevInfoInDb.OemCode = strOemCode.Length == 0 ? 0 : Convert.ToInt32(strOemCode);
                }
                //-------DeviceName
                if (objDevInfo.devName != null)
                {
                    strVal = objDevInfo.devName;
                    // devName arrives Base64-encoded and is decoded as UTF-8 text.
                    byte[] buffer = CynoNia.Model.WinApi.StringHelper.FromBase64String(strVal);
                    strVal = System.Text.Encoding.UTF8.GetString(buffer);
                    if (strVal.Equals("-1"))
                    {
                        //-- default name
                        if (objViewDevInfoInDb.IP != null && objViewDevInfoInDb.IP.Length > 5)
                            strVal = "[" + objViewDevInfoInDb.IP + "]";
                        else if (objViewDevInfoInDb.Mac != null && objViewDevInfoInDb.Mac.Length > 5)
                            strVal = "[" + objViewDevInfoInDb.Mac + "]";
                    }
                    // When IsUsingCloudModeFun is null or returns true, the device name only fills
                    // an empty stored name; in every other case the reported name overwrites it.
                    if (IsUsingCloudModeFun == null || IsUsingCloudModeFun())
                    {
                        string strCurName = objViewDevInfoInDb.Name;
                        if (!CynoNia.Model.WinApi.StringHelper.IsEmpty(ref strCurName))
                        {
                            //----as not allow to update device name
                        }
                        else
                            objViewDevInfoInDb.Name = strVal;
                    }
                    else
                        objViewDevInfoInDb.Name = strVal;

                    // DevName copies the stored name, which can differ from the name the device
                    // reported.
                    objViewBaseInfosFromDev.DevName = objViewDevInfoInDb.Name;
                }
                
                // The max channel count from ALVOVIA_GetModel is applied only outside remote config
                // mode, and only when the call returns 0 with a positive count.
                if (nLoginUsageType != CynoNia.SDK.LoginUsageType.RemoteConfig)
                {
                    //Get max channel num
                    int iMaxCh = 0;
                    if (ChildProc.SdkProtocolCaller.ALVOVIA_GetModel(objViewDevInfoInDb.DevMapUniqueKey, objViewDevInfoInDb.DevType, objRefDevFlagsFromVMS.LoginHandle, ref iMaxCh, CynoNia.SDK.ALVOVIA_DEFINE.DEFAULT_CMD_TIMEOUT_MILLSECS) == 0 && iMaxCh > 0)
                    {
                        objViewDevInfoInDb.Model = iMaxCh;
                    }
                }

                bool bIsAddView = true;
                // The same true flag is passed to both RefreshDeviceInfos and
                // UpdateDevInfoToDatabase.
                objDevBaseInfo.RefreshDeviceInfos(bIsAddView, out string strNameToSetFromVMS);
                UpdateDevInfoToDatabase(bIsAddView, nLoginUsageType, ref objDevBaseInfo);
                // The flag is set only after the save, so an exception at any earlier step leaves
                // it false and the next call queries the device again.
                objRefDevFlagsFromVMS._bHasInitDeviceInfo = true;

                CynoNia.Model.Log.LogHelper.WriteDebugLog(0,
                    CynoNia.Model.Log.LogWriteFilter._nDevInfoDebugLog | CynoNia.Model.Log.LogWriteFilter._nDevInfoDebugLog | CynoNia.Model.Log.LogWriteFilter._nDevInfoDebugLog, "Get Device Infos OK", objViewDevInfoInDb.DevOperateUniqueKey);
            }
            catch (System.Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
                return nRet != 0 ? nRet : 1;
            }
            //Here we should try to get the real Mac from SessionId (if available),
            //as cloud mode here could not know the real device mac as general UID mode not support GET_MAC(0x22069) command.
            finally
            {
                // The nested try logs failures in this cleanup step so they do not escape the
                // finally block.
                try
                {
                    //only in the remote mode we'll retrieve P2P info by sdk command
                    int nAsyncStateCode = 0;
                    string sAsyncStateMessage = string.Empty;
                    // The null check covers an exception thrown before the flags object was
                    // unpacked.
                    if (objRefDevFlagsFromVMS != null && nLoginUsageType == CynoNia.SDK.LoginUsageType.RemoteConfig)
                    {
                        // P2P infos are requested only while _bHasGetP2PInfo is false; the async
                        // state code and message are not used afterward.
                        if (objRefDevFlagsFromVMS._bHasGetP2PInfo == false)
                        {
                            CyvaRia.Defines.SetupViewDevParams objViewSetupViewDevParams;
                            CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBusinessHelper.CreateSetupViewDevParamsEx(objDevBaseInfo._objInfoInDb.DevMapUniqueKey,
                                ref objDevBaseInfo, out objViewSetupViewDevParams);
                            CyvaRia.SDKHelper.DeviceSetupBusiness.DevSetBasicBusiness.HandleGetP2PInfos(ref nAsyncStateCode, ref sAsyncStateMessage, in objViewSetupViewDevParams);
                        }
                        string strUid = objDevBaseInfo._objInfoInDb.Uid;
                        // UID mode needs both cloud-server device-id support and a Uid that is not
                        // blank.
                        bool bUIdMode = objRefDevFlagsFromVMS._IsSupportCloudServerNewDevId && !CynoNia.Model.WinApi.StringHelper.IsEmptyOrSpace(ref strUid);
                        if (bUIdMode) {
                            //-------MAC For common retrieve usage
                            string strMacSet = objDevBaseInfo._objInfoInDb.GetMacOrNewCloudDevIdFromUid(bUIdMode, out bool bConvertUidToDevIdSuccess, out string strNewTypeDevIdByUidMapping);
                            // This overwrites the MAC stored earlier, and it runs even after an
                            // early return, because it sits in finally.
                            objDevBaseInfo._objInfoInDb.Mac = strMacSet;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
            // This line is reached only on the success path, where nRet holds the 0 left by the
            // parse step.
            return nRet;
        }
    }
}

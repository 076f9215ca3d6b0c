/*
 * Holds the state of one device in five sub-objects: the database record, a copy for the add view,
 * runtime flags kept by the VMS, information reported by the device, and cloud flags. Data enters
 * from a database shell (UpdateDevInfoFromDB) or from another instance (UpdateCommonInfosFromDev).
 * After that the channel count is clamped by FixChannelToLegal, the device type is derived by
 * RefreshDeviceType from DevType or from the Uid, and GenerateDeviceKey builds the map and operate
 * keys from Mac, Uid, ProductName and IP/port. Static helpers check whether an instance is usable
 * and translate passwords through RennoRexHandler, and a long run of predicates sorts devices by
 * their Model number. Most methods wrap their body in a try/catch that passes the exception to
 * ExceptionHelper.ExceptionParser and then fall through to a default return value.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using Newtonsoft.Json;

using CynoNia.Model.WinApi;

using CynoNia.Model.Wins;
using VMSDatabase.Model.Database;
using CynoNia.Model.Others;

using System.Reflection;
using CynoNia.Model.Device;
using CynoNia.Defines;

namespace CynoNia.SDK
{
    /// <summary>
    /// The five sub-objects are created with the instance. Most methods read or write them in
    /// place, but UpdateCommonInfosFromDev reassigns three of them. A reference handed out earlier
    /// by a getter can therefore stop being the object held here.
    /// </summary>
    public class DevBaseInfos
    {
        /// <summary>
        /// The persisted device record. Channels, Uid, Mac, IP, Port, Password, Model,
        /// FirmwareVersion, LocalAbilities and both unique keys are read from it.
        /// CheckDevInfoNotNull requires it to be non-null and its DevMapUniqueKey to be non-empty.
        /// </summary>
        public DevInfoInDb _objInfoInDb = new DevInfoInDb();

        /// <summary>
        /// Refreshed from a DevInfoInDb through CopyDatas in UpdateDevInfoFromDB,
        /// UpdateCommonInfosFromDev and SynchronousToAddViewDatas. Nothing else here writes to it.
        /// </summary>
        public DevInfoInAddView _objInfoInAddView = new DevInfoInAddView();

        /// <summary>
        /// Runtime flags: login and logout state, upgrade status, the derived device types,
        /// per-channel record infos, and the live new-encode flags. The live flags are indexed by
        /// channel, and the accessors here only touch channels below 32.
        /// </summary>
        public DevFlagsFromVMS _objDevFlagsFromVMS = new DevFlagsFromVMS();

        /// <summary>
        /// Reassigned by UpdateCommonInfosFromDev to the result of TranslateObject on the source
        /// instance's copy.
        /// </summary>
        public BaseInfosFromDev _objBaseInfosFromDev = new BaseInfosFromDev();

        /// <summary>
        /// Cloud flags. UpdateDevInfoFromDB fills the shared-device flag and the storage expiry
        /// from it, and GenerateNewConnectionInfos resets the storage and push flags.
        /// </summary>
        public DevFlagsFromCloud _objDevFlagsFromCloud = new DevFlagsFromCloud();

        /// <summary>
        /// Compared with _objInfoInDb.Model by IsNorvenixF41.
        /// </summary>
        public const int _nF41Model = 10003;

        /// <summary>
        /// A new instance starts with one channel. FixChannelToLegal may later raise that to 9 once
        /// the VMS device type is known.
        /// </summary>
        public DevBaseInfos()
        {
            try
            {
                _objInfoInDb.Channels = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Writes the held instance into the ref argument and also returns it. Caller and this
        /// object then share one DevInfoInDb, so edits made through either are seen by both.
        /// </summary>
        public DevInfoInDb GetDevInfoInDb(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                // A reference is assigned here, not a copy. The null return further down is
                // reached only when the try block throws.
                objDevInfoInDb = _objInfoInDb;
                return _objInfoInDb;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return null;
        }

        /// <summary>
        /// Same pattern as GetDevInfoInDb: the add-view object is both written to the ref argument
        /// and returned, shared with this instance.
        /// </summary>
        public DevInfoInAddView GetDevInfoInAddView(ref DevInfoInAddView objDevInfoInAddView)
        {
            try
            {
                objDevInfoInAddView = _objInfoInAddView;
                return _objInfoInAddView;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return null;
        }

        /// <summary>
        /// Hands out the live VMS flags object. After UpdateCommonInfosFromDev reassigns the field,
        /// an object obtained earlier may differ from the one held here.
        /// </summary>
        public DevFlagsFromVMS GetDevFlagsFromVMS(ref DevFlagsFromVMS objDevFlagsFromVMS)
        {
            try
            {
                objDevFlagsFromVMS = _objDevFlagsFromVMS;
                return _objDevFlagsFromVMS;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return null;
        }

        /// <summary>
        /// Hands out the current device-reported info object through both the ref argument and the
        /// return value. UpdateCommonInfosFromDev can replace the field later.
        /// </summary>
        public BaseInfosFromDev GetBaseInfosFromDev(ref BaseInfosFromDev objBaseInfosFromDev)
        {
            try
            {
                objBaseInfosFromDev = _objBaseInfosFromDev;
                return _objBaseInfosFromDev;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return null;
        }

        /// <summary>
        /// Hands out the current cloud flags object. Like the other two flag objects, it can be
        /// replaced by UpdateCommonInfosFromDev.
        /// </summary>
        public DevFlagsFromCloud GetDevFlagsFromCloud(ref DevFlagsFromCloud objDevFlagsFromCloud)
        {
            try
            {
                objDevFlagsFromCloud = _objDevFlagsFromCloud;
                return _objDevFlagsFromCloud;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return null;
        }

        /// <summary>
        /// Delegates to LocalConfigHelper.RefreshRecordLocalRules, passing the instance by ref. The
        /// out flag telling whether the helper acted is not passed back to the caller.
        /// </summary>
        public static void UpdateAlarmRecordRule(ref DevBaseInfos objDevBaseInfos)
        {
            try
            {
                bool bIsInvoked;
                LocalConfigHelper.RefreshRecordLocalRules(ref objDevBaseInfos, out bIsInvoked);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Unpacks all five sub-objects in one call. It returns true only when the instance passes
        /// CheckDevInfoNotNull. CheckDevInfoNotNull does not inspect _objInfoInAddView, so that out
        /// value is whatever the field holds, even on success.
        /// </summary>
        public static bool GetDevBaseInfoItems(ref DevBaseInfos objDevBaseInfos, out DevInfoInDb objDevInfoInDb, out DevInfoInAddView objInfoInAddView, 
            out DevFlagsFromVMS objDevFlagsFromVMS, out BaseInfosFromDev objBaseInfosFromDev, 
            out DevFlagsFromCloud objDevFlagsFromCloud)
        {
            bool bOperResult = false;
            // Every out value is set to null before any early return, so the out contract is met
            // on every path, including the exception path.
            objDevInfoInDb = null;
            objInfoInAddView = null;
            objDevFlagsFromVMS = null;
            objBaseInfosFromDev = null;
            objDevFlagsFromCloud = null;

            try
            {
                if (objDevBaseInfos == null)
                {
                    return bOperResult;
                }

                // A non-null instance still fails here if any of four sub-objects is null or the
                // map key is empty. In that case all the outs stay null.
                if(!CheckDevInfoNotNull(in objDevBaseInfos))
                {
                    return bOperResult;
                }

                // The outs receive the live references, not copies, so a caller editing them edits
                // this device.
                objDevInfoInDb = objDevBaseInfos._objInfoInDb;

                objInfoInAddView = objDevBaseInfos._objInfoInAddView;

                objDevFlagsFromVMS = objDevBaseInfos._objDevFlagsFromVMS;

                objBaseInfosFromDev = objDevBaseInfos._objBaseInfosFromDev;

                objDevFlagsFromCloud = objDevBaseInfos._objDevFlagsFromCloud;

                bOperResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bOperResult;
        }

        /// <summary>
        /// Gates an operation on the device state in a fixed order: usable instance, upgrade
        /// (unless ignored), logout, dormant. nResult is 0 only when true is returned. Example:
        /// with bIsIgnoreUpgrading true and a device that is upgrading and also logged out, the
        /// first upgrade test is skipped, but the logout branch tests IsUpgrading again and still
        /// reports 0x0FF00009. The ignore flag therefore lets an upgrading device through only when
        /// it is not logged out.
        /// </summary>
        public static bool CheckDevInfoIfCanProceed(in DevBaseInfos objDevBaseInfos, out int nResult, bool bIsIgnoreUpgrading = false)
        {
            bool bOperResult = false;

            // Preset so that a failed CheckDevInfoNotNull and a caught exception both report 14.
            nResult = 14;

            try
            {
                if(!CheckDevInfoNotNull(in objDevBaseInfos))
                {
                    return bOperResult;
                }

                // Reports the upgrade code before the logout check, so an upgrading device that is
                // also logged out is reported as upgrading.
                if(!bIsIgnoreUpgrading)
                {
                    if(objDevBaseInfos._objDevFlagsFromVMS.IsUpgrading())
                    {
                        nResult = 0x0FF00009;
                        return bOperResult;
                    }
                }

                // A logged-out device never proceeds. The code tells apart only "upgrading" from
                // the generic 14.
                if(objDevBaseInfos._objDevFlagsFromVMS._bIsLogout)
                {
                    if (objDevBaseInfos._objDevFlagsFromVMS.IsUpgrading())
                    {
                        nResult = 0x0FF00009;
                    }
                    else
                    {
                        nResult = 14; //Unknown Error
                    }

                    return bOperResult;
                }

                // The dormant check runs last, so the upgrade and logout codes take precedence
                // over 0x0FF00003.
                if(objDevBaseInfos._objDevFlagsFromVMS.IsNeedToExcuteDormant())
                {
                    nResult = 0x0FF00003;
                    return bOperResult;
                }

                // Reached only when every gate above passed.
                nResult = 0;
                bOperResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bOperResult;
        }

        /// <summary>
        /// Decides whether an instance is complete enough to work with. It needs the instance
        /// itself, four of the sub-objects, and a non-empty DevMapUniqueKey. An instance whose keys
        /// have not yet been generated by GenerateDeviceKey fails here even when every sub-object
        /// exists.
        /// </summary>
        public static bool CheckDevInfoNotNull(in DevBaseInfos objDevBaseInfos)
        {
            bool bIsSuccess = false;

            try
            {
                if(objDevBaseInfos == null)
                {
                    return bIsSuccess;
                }

                // _objInfoInAddView is not part of this test.
                if (objDevBaseInfos._objInfoInDb == null ||
                    objDevBaseInfos._objBaseInfosFromDev == null ||
                    objDevBaseInfos._objDevFlagsFromVMS == null || 
                    objDevBaseInfos._objDevFlagsFromCloud == null ||
                    StringHelper.IsEmpty(objDevBaseInfos._objInfoInDb.DevMapUniqueKey)) 
                {
                    return bIsSuccess;
                }

                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// Decodes a password in place. A non-empty value is turned into bytes with
        /// Encoding.Default and passed with a 128-byte output buffer to
        /// RennoRexHandler.JalvirexCrypt_DesDe_VMS. The value is replaced only when that call
        /// reports a positive length. A null password becomes "", an empty one stays empty, and a
        /// failed decode leaves the input unchanged.
        /// </summary>
        public static void DoJalvirexDecodePwd(ref string Password)
        {
            try
            {
                if (Password != null && Password.Length > 0)
                {
                    //--
                    byte[] Jalvirex_Dev_Password_Buf = new byte[128];
                    // Encoding.Default is the system ANSI code page, so non-ASCII passwords depend
                    // on the machine's locale. GetJalvirexEncodedPwd must use the same encoding.
                    byte[] bytePassword = System.Text.Encoding.Default.GetBytes(Password);

                    // nRetLen is taken as the number of output bytes written, and only that many
                    // bytes of the buffer are turned back into text.
                    int nRetLen = RennoRexHandler.JalvirexCrypt_DesDe_VMS(ref bytePassword, ref Jalvirex_Dev_Password_Buf);
                    // A zero or negative length leaves Password as it came in, so a caller cannot
                    // tell from the string alone whether decoding happened.
                    if (nRetLen > 0)
                    {
                        Password = System.Text.Encoding.Default.GetString(Jalvirex_Dev_Password_Buf, 0, nRetLen);
                    }
                    //--
                }
                else if (Password == null)
                {
                    // Normalizing null to "" lets callers use the result without a null check.
                    Password = "";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Clamps Channels against the VMS device type set by RefreshDeviceType. A type that casts
        /// to 0 is forced to one channel, and any other type with one channel or fewer is raised to
        /// 9. Examples: type 0 with 16 channels gives 1; a non-zero type with 1 gives 9; a non-zero
        /// type with 4 keeps 4. The result depends on _nVMSDevType, so RefreshDeviceType must have
        /// run first for a fresh record.
        /// </summary>
        void FixChannelToLegal()
        {
            try
            {
                if((int)_objDevFlagsFromVMS._nVMSDevType == 0)
                {
                    _objInfoInDb.Channels = 1;
                }
                else if(_objInfoInDb.Channels <= 1)
                {
                    // Zero and negative counts on a multi-channel type also land on 9, because the
                    // test is "<= 1".
                    _objInfoInDb.Channels = 9;
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Loads this device from a database shell. It returns -1 when the shell or its record is
        /// missing, and 0 otherwise, including when an exception was caught partway. The steps run
        /// in order: copy the record, derive the type, clamp channels, fill the add view, then
        /// reset the runtime and cloud fields.
        /// </summary>
        public int UpdateDevInfoFromDB(DbDevInfoShell objDbDevInfoShell)
        {
            try
            {
                // Nothing is changed on the -1 path.
                if (objDbDevInfoShell == null ||
                    objDbDevInfoShell._objDevInfoInDb == null)
                {
                    return -1;
                }

                // Copies data into the existing _objInfoInDb, so references handed out earlier by
                // GetDevInfoInDb stay valid.
                _objInfoInDb.CopyDatas(ref objDbDevInfoShell._objDevInfoInDb, true, false, false);

                // Must run before FixChannelToLegal, which reads the _nVMSDevType this call sets.
                RefreshDeviceType();

                FixChannelToLegal();

                // The add view is filled from the shell's record, not from _objInfoInDb, so
                // adjustments made above to _objInfoInDb do not reach it from this call.
                _objInfoInAddView.CopyDatas(ref objDbDevInfoShell._objDevInfoInDb);

                //--
                _objDevFlagsFromVMS._nLoginResult = 0;
                // Resets the login result (the line above) and the exception sequence, so state
                // from an earlier session is not carried into the reloaded device.
                _objDevFlagsFromVMS._nExceptionSequence = ExceptionSequence.Unparsed;
                // RecordSchedule is assigned explicitly from the shell, whatever the CopyDatas
                // call above carried over.
                _objInfoInDb.RecordSchedule = objDbDevInfoShell._objDevInfoInDb.RecordSchedule;
                // The left-days count and the expiry time are both set to 99 days, so the two
                // agree until cloud data overwrites them.
                _objDevFlagsFromCloud._nCloudStoreLeftDays = 99;
                _objDevFlagsFromCloud._objCloudStoreExpireTime = DateTime.Now.AddDays(99);
                // A device counts as shared only when SharedTypeInCloud equals 2; any other value
                // clears the flag.
                _objDevFlagsFromCloud._bIsSharedDev = _objInfoInDb.SharedTypeInCloud == 2;


                // With a cloud Uid present the flag is set. ResetNewUIDFlagAtClickReconnectDevice
                // clears it again only while UidFromCloud is empty.
                if (_objInfoInDb.UidFromCloud != null && _objInfoInDb.UidFromCloud.Length > 0)
                {
                    _objDevFlagsFromCloud._bHasTryGetNewUid = true;
                }
                //--

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            // Also returned after a caught exception, so 0 does not prove every step completed.
            return 0;
        }

        /// <summary>
        /// The reverse direction of DoJalvirexDecodePwd. It encodes _objInfoInDb.Password through
        /// RennoRexHandler.JalvirexCrypt_DesEn_VMS into a 128-byte buffer and returns the text of
        /// the first nRetLen bytes. It returns "" for an empty password, for a non-positive length,
        /// or on an exception. The stored password is not modified.
        /// </summary>
        public string GetJalvirexEncodedPwd()
        {
            string skEncodedPwd = "";
            byte[] Jalvirex_Dev_Password_Buf;
            byte[] bytePassword;
            int nRetLen;
            string skStoredPwd;

            try
            {
                skStoredPwd = _objInfoInDb.Password;

                // An empty stored password returns "" without calling the encoder.
                if (StringHelper.IsEmpty(in skStoredPwd))
                {
                    return skEncodedPwd;
                }
                //--
                Jalvirex_Dev_Password_Buf = new byte[128];
                bytePassword = System.Text.Encoding.Default.GetBytes(_objInfoInDb.Password);

                // Encoding.Default is used here as in DoJalvirexDecodePwd, so a value encoded here
                // and decoded there passes through the same code page.
                nRetLen = RennoRexHandler.JalvirexCrypt_DesEn_VMS(ref bytePassword, ref Jalvirex_Dev_Password_Buf);
                if (nRetLen > 0)
                {
                    skEncodedPwd = System.Text.Encoding.Default.GetString(Jalvirex_Dev_Password_Buf, 0, nRetLen);
                }
                //--
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return skEncodedPwd;
        }

        /// <summary>
        /// Sets the channel count and clamps it at once, so the stored value already follows
        /// FixChannelToLegal. Example: a caller passing 1 for a multi-channel type stores 9.
        /// </summary>
        public void SetDevChannels(int nChannels)
        {
            try
            {
                _objInfoInDb.Channels = nChannels;
                // The clamp must come before DeviceRecordInfos is sized below, or the record infos
                // could be built for an unclamped count.
                FixChannelToLegal();

                // Creates the record infos only if none exist. An existing object keeps its old
                // channel count here; GenerateMemorys rebuilds it when the counts differ.
                if(_objDevFlagsFromVMS._objDeviceRecordInfos == null)
                {
                    _objDevFlagsFromVMS._objDeviceRecordInfos = new DeviceRecordInfos(_objInfoInDb.Channels);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Clamps before reading, so a call can rewrite _objInfoInDb.Channels as a side effect. It
        /// returns 1 if an exception occurs before the read.
        /// </summary>
        public int GetDevChannels()
        {
            int nRealChNum = 1;

            try
            {
                // This lets callers such as GenerateMemorys get a legal count even if Channels was
                // changed directly.
                FixChannelToLegal();
                nRealChNum = _objInfoInDb.Channels;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return nRealChNum;
        }

        /// <summary>
        /// True only for a 24-character Uid whose byte at index 20 is the character '7'. This is
        /// the same position and value that makes SetDeviceUid mark the kit type as DoorBell.
        /// </summary>
        public static bool CheckIfDoorBellUid(string sUid)
        {
            bool bIsDoorBellUid = false;

            try
            {
                if (StringHelper.IsEmpty(in sUid))
                {
                    return bIsDoorBellUid;
                }

                // The check indexes the encoded bytes, which line up with characters when the Uid
                // is single-byte text.
                byte[] bcUidStr2Asc = System.Text.Encoding.Default.GetBytes(sUid);

                // Example: a 24-character Uid whose 21st character is '7' qualifies. A
                // 20-character Uid never does, whatever it contains.
                if (sUid.Length == 24 && '7' == bcUidStr2Asc[20])
                {
                    bIsDoorBellUid = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsDoorBellUid;
        }

        /// <summary>
        /// Any 20-character Uid qualifies. A 24-character Uid qualifies only when its byte at index
        /// 21 is 'Z' in either case. Other lengths are rejected.
        /// </summary>
        public static bool CheckIfTutkUid(string sUid)
        {
            bool bIsTutkUid = false;

            try
            {
                if (StringHelper.IsEmpty(in sUid))
                {
                    return bIsTutkUid;
                }

                byte[] bcUidStr2Asc = System.Text.Encoding.Default.GetBytes(sUid);

                // Length alone decides for 20 characters; no content is examined.
                if (sUid.Length == 20)
                {
                    bIsTutkUid = true;
                }
                else if(sUid.Length == 24)
                {
                    // Both cases are accepted here, unlike SetDeviceUid, which compares against
                    // upper-case 'Y' and 'Z' only.
                    if(bcUidStr2Asc[21] == 'Z' || bcUidStr2Asc[21] == 'z')
                    {
                        bIsTutkUid = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsTutkUid;
        }

        /// <summary>
        /// Clears the "tried to get a new Uid" flag only while no cloud Uid is stored. A device
        /// that already has UidFromCloud keeps the flag set by UpdateDevInfoFromDB.
        /// </summary>
        public void ResetNewUIDFlagAtClickReconnectDevice()
        {
            try
            {
                var sUidFromCloud = _objInfoInDb.UidFromCloud;
                // Copied into a local because StringHelper.IsEmpty takes its argument by in.
                if (StringHelper.IsEmpty(in sUidFromCloud))
                {
                    _objDevFlagsFromCloud._bHasTryGetNewUid = false;
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Prepares a newly added device. It switches on three local record abilities and replaces
        /// the record schedule with a fixed default.
        /// </summary>
        public void ResetAtAdding()
        {
            try
            {
                // Each call reads, changes and writes back LocalAbilities in turn, so the three
                // settings build on one another.
                SetLocalAbilities(LocalAbilityType.ScheduleRecordAbility, true);
                SetLocalAbilities(LocalAbilityType.AlarmRecordAbility, true);
                SetLocalAbilities(LocalAbilityType.AlarmSnapShotAbility, true);

                // Seven identical pipe-separated entries.
                _objInfoInDb.RecordSchedule = "281474976710655|281474976710655|281474976710655|281474976710655|281474976710655|281474976710655|281474976710655";
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Raises the live new-encode flag for a channel. Channels 32 and above are ignored.
        /// Together with IsLiveHasNewEncodeFlag and WaitLiveCanBeginNewEncode this forms a set,
        /// test and clear sequence per channel.
        /// </summary>
        public void SetLiveNewEncodeFlag(int nOperateChan)
        {
            try
            {
                // The upper bound of 32 is shared by all three flag methods.
                if (nOperateChan >= 32)
                {
                    return;
                }

                _objDevFlagsFromVMS._szIsLiveHasNewEncodeFlag[nOperateChan] = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Reads the flag set by SetLiveNewEncodeFlag. It returns false for channels 32 and above
        /// and when an exception is caught.
        /// </summary>
        public bool IsLiveHasNewEncodeFlag(int nOperateChan)
        {
            try
            {
                if (nOperateChan >= 32)
                {
                    return false;
                }

                return _objDevFlagsFromVMS._szIsLiveHasNewEncodeFlag[nOperateChan];
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Clears the channel's new-encode flag and returns true. It returns false without touching
        /// the flag for channels 32 and above.
        /// </summary>
        public bool WaitLiveCanBeginNewEncode(bool bIsKeyframe, int nOperateChan)
        {
            bool bIsSucceed = false;

            try
            {
                if(nOperateChan >= 32)
                {
                    return bIsSucceed;
                }

                // After this, IsLiveHasNewEncodeFlag reports false for the channel until
                // SetLiveNewEncodeFlag raises it again.
                _objDevFlagsFromVMS._szIsLiveHasNewEncodeFlag[nOperateChan] = false;

                bIsSucceed = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsSucceed;
        }

        /// <summary>
        /// Turns one local ability bit on or off in _objInfoInDb.LocalAbilities.
        /// </summary>
        public void SetLocalAbilities(LocalAbilityType objLocalAbilityType, bool bIsEnable)
        {
            try
            {
                // The bits are changed in a local copy by IVYDevDefinesHelper, so the change
                // reaches the record only through the write-back on the next line but one.
                uint uiLocalAbilities = _objInfoInDb.LocalAbilities;
                IVYDevDefinesHelper.SetDevLocalRecordAbilities(objLocalAbilityType, bIsEnable, ref uiLocalAbilities);
                _objInfoInDb.LocalAbilities = uiLocalAbilities;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public bool GetLocalAbility(LocalAbilityType objLocalAbilityType)
        {
            try
            {
                // False is returned both when the ability is off and when an exception is caught.
                return IVYDevDefinesHelper.GetLocalAbility(_objInfoInDb.LocalAbilities, objLocalAbilityType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Copies the shared data from another instance and regenerates the keys. It runs the same
        /// first two steps as GenerateNewConnectionInfos but leaves the login and cloud flags
        /// alone.
        /// </summary>
        public void RefreshDevCommDatas(ref DevBaseInfos objDevBaseInfo)
        {
            try
            {
                UpdateCommonInfosFromDev(ref objDevBaseInfo);
                // Key generation runs after the copy so that the Mac, Uid, IP and ProductName it
                // reads are the newly copied values.
                GenerateDeviceKey(bIsCallFromGetDevInfo: false, bIsGenDevKeyForSearchFun: false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Adds the cloud shared-device flag to the arguments and delegates to
        /// DevFlagsFromVMS.CheckIfCanBeginRecord, returning its answer. The outs tell which record
        /// type, if any, must be stopped first and since when it has been running.
        /// </summary>
        public bool CheckIfCanBeginRecord(bool bIsIPC, int nChannel, RecordType nAboutToRecordType, out bool bIsSelfTypeRecording, out RecordType nNeedStopRecordType, out DateTime objNeedStopRecordBeginTime)
        {
            bool bIsProceed = false;
            // The outs are preset so they hold defined values if the delegated call throws.
            bIsSelfTypeRecording = false;
            nNeedStopRecordType = RecordType.NoneType;
            objNeedStopRecordBeginTime = DateTime.Now;

            try
            {
                // _bIsSharedDev comes from the cloud flags, so its value here depends on
                // UpdateDevInfoFromDB or on the last update from another instance.
                bIsProceed = _objDevFlagsFromVMS.CheckIfCanBeginRecord(bIsIPC, nChannel, _objDevFlagsFromCloud._bIsSharedDev, nAboutToRecordType, out bIsSelfTypeRecording, 
                    out nNeedStopRecordType, out objNeedStopRecordBeginTime);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsProceed;
        }

        /// <summary>
        /// Takes the current state of another instance. The three flag objects are reassigned to
        /// TranslateObject results, while the database and add-view objects keep their identity and
        /// receive data through CopyDatas. A null source changes nothing.
        /// </summary>
        public void UpdateCommonInfosFromDev(ref DevBaseInfos objDevBaseInfo)
        {
            try
            {
                if (objDevBaseInfo == null)
                {
                    return;
                }

                // The flag objects are reassigned, not filled in, so a reference obtained earlier
                // from GetBaseInfosFromDev, GetDevFlagsFromVMS or GetDevFlagsFromCloud may no
                // longer be the object held here.
                _objBaseInfosFromDev = ObjPropertyHelper<BaseInfosFromDev, BaseInfosFromDev>.TranslateObject(objDevBaseInfo._objBaseInfosFromDev);
                _objDevFlagsFromVMS = ObjPropertyHelper<DevFlagsFromVMS, DevFlagsFromVMS>.TranslateObject(objDevBaseInfo._objDevFlagsFromVMS);
                _objDevFlagsFromCloud = ObjPropertyHelper<DevFlagsFromCloud, DevFlagsFromCloud>.TranslateObject(objDevBaseInfo._objDevFlagsFromCloud);

                // Uses the same CopyDatas arguments as UpdateDevInfoFromDB. The add view is then
                // filled from the source record, not from this one.
                _objInfoInDb.CopyDatas(ref objDevBaseInfo._objInfoInDb, true, false, false);
                _objInfoInAddView.CopyDatas(ref objDevBaseInfo._objInfoInDb);

                // The clamp relies on the _nVMSDevType that came with the source's flags, since
                // RefreshDeviceType is not called in this method.
                FixChannelToLegal();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Prepares for a fresh connection. It copies from the source instance, regenerates keys,
        /// clears the cloud storage and push state, and marks the device logged out. While
        /// _bIsLogout stays true, CheckDevInfoIfCanProceed refuses the device.
        /// </summary>
        public void GenerateNewConnectionInfos(ref DevBaseInfos objDevBaseInfo)
        {
            try
            {
                UpdateCommonInfosFromDev(ref objDevBaseInfo);
                GenerateDeviceKey(bIsCallFromGetDevInfo: false, bIsGenDevKeyForSearchFun: false);

                // The storage and push "has" flags are cleared, while the storage error flag on
                // the next line is set.
                _objDevFlagsFromCloud._bHasFreeStorageSrvOffer = false;
                _objDevFlagsFromCloud._bIsCloudReqStorageErr = true;
                _objDevFlagsFromCloud._bHasActivatePush = false;
                _objDevFlagsFromCloud._bHasActivateStorageInCloudNDev = false;
                _objDevFlagsFromCloud._bHasStorageOrder = false;

                // The logout flag, login-at-reset flag, upgrade status and handle are reset
                // together, so no state from the previous session remains.
                _objDevFlagsFromVMS._bIsLogout = true;
                _objDevFlagsFromVMS._bIsLoginAtReset = false;
                _objDevFlagsFromVMS._nDevUpgradeStatus = DevUpgradeStatus.None;
                // The handle is set to uint.MaxValue alongside the logout flag.
                _objDevFlagsFromVMS.LoginHandle = uint.MaxValue;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Joins IP and Port with an underscore. Example: IP "devhost" and Port 8000 give
        /// "devhost_8000". It returns an empty string on an exception. AnalysisDevSpecialKey
        /// upper-cases the result later.
        /// </summary>
        string GetDevIPAddressAndPortKey()
        {
            try
            {
                return _objInfoInDb.IP + "_" + _objInfoInDb.Port;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses a front and a last key from Mac, Uid, ProductName and IP:port. There are two
        /// priority orders: the unique (map) key when bIsFindAsUniqueKeyNotOperateKey is true, and
        /// the operate key otherwise. It returns whether a key was found. bContainsUidOrMac is true
        /// whenever Mac or Uid is non-blank, in either mode. A non-blank Uid also triggers
        /// AnalysisFactoryTypeByUid, which can change the brand, DevType and the derived types.
        /// </summary>
        bool AnalysisDevSpecialKey(bool bIsFindAsUniqueKeyNotOperateKey, out bool bContainsUidOrMac, out string sSpecialFrontKey, out string sSpecialLastKey)
        {
            bool bIsFoundDevSpecialKey = false;
            sSpecialFrontKey = "";
            sSpecialLastKey = "";
            // The outs start empty, so a key that a branch never sets is returned as "".
            bContainsUidOrMac = false;

            try
            {
                bool bIsIPEmpty = true;
                bool bIsUidEmpty = true;
                bool bIsMacEmpty = true;
                bool bIsProductNameEmpty = true;
                string sABUPName = string.Empty;

                bool bIsJalvirexSearchKey;

                // IsEmptyOrSpace treats whitespace-only values as missing, so " " neither counts
                // as a Mac nor sets bContainsUidOrMac.
                var skInfoInDb = _objInfoInDb.Mac;
                if (!StringHelper.IsEmptyOrSpace(in skInfoInDb))
                {
                    bContainsUidOrMac = true;
                    bIsMacEmpty = false;
                }

                skInfoInDb = _objInfoInDb.Uid;
                if (!StringHelper.IsEmptyOrSpace(in skInfoInDb))
                {
                    bContainsUidOrMac = true;
                    bIsUidEmpty = false;

                    // This side effect runs in both modes, which is how key generation also
                    // refreshes brand and device type.
                    AnalysisFactoryTypeByUid();
                }

                skInfoInDb = _objInfoInDb.ProductName;
                if (!StringHelper.IsEmptyOrSpace(in skInfoInDb))
                {
                    bIsProductNameEmpty = false;
                    // The key uses the name returned by GetProductNameForVMSUsageBeyondCloud, not
                    // the raw ProductName.
                    IVYDevDefinesHelper.GetProductNameForVMSUsageBeyondCloud(_objInfoInDb.ProductName, out sABUPName);
                }

                skInfoInDb = _objInfoInDb.IP;
                if (!StringHelper.IsEmptyOrSpace(in skInfoInDb))
                {
                    bIsIPEmpty = false;
                }

                
                // Set true by the branch that picks a key. A branch that needs a second value it
                // lacks sets it back to false, so the next branch gets a turn.
                bIsJalvirexSearchKey = false;

                // Unique-key priority: Mac first if the login usage is FactoryLoginNeeded, then
                // Uid, then Mac, then IP:port with the product name, then IP:port twice. With Mac
                // or Uid the last key stays "". Example: a device with only Uid "abc1" gives front
                // "ABC1", last "" and true.
                if (bIsFindAsUniqueKeyNotOperateKey)
                {
                    // This branch only moves Mac ahead of Uid. Without FactoryLoginNeeded, a
                    // device with both gets its Uid as the front key.
                    if (_objDevFlagsFromVMS._nLoginUsageType == LoginUsageType.FactoryLoginNeeded)
                    {
                        if (!bIsMacEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = _objInfoInDb.Mac;
                        }
                    }

                    if (!bIsJalvirexSearchKey)
                    {
                        if (!bIsUidEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = _objInfoInDb.Uid;
                        }
                    }

                    if (!bIsJalvirexSearchKey)
                    {
                        if (!bIsMacEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = _objInfoInDb.Mac;
                        }
                    }

                    // IP:port alone is not enough here; the product name must also be present.
                    if (!bIsJalvirexSearchKey)
                    {
                        if (!bIsIPEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = GetDevIPAddressAndPortKey();

                            if (!bIsProductNameEmpty)
                            {
                                sSpecialLastKey = sABUPName;
                            }
                            else
                            {
                                // The front key already holds IP:port at this point, and the next
                                // branch overwrites both keys anyway.
                                bIsJalvirexSearchKey = false;
                            }
                        }
                    }

                    // The last fallback uses IP:port as both front and last. Example: IP
                    // "devhost", Port 8000, no Mac, Uid or product name gives "DEVHOST_8000"
                    // twice.
                    if (!bIsJalvirexSearchKey)
                    {
                        if(!bIsIPEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = GetDevIPAddressAndPortKey();
                            sSpecialLastKey = GetDevIPAddressAndPortKey();
                        }
                    }
                }
                else
                {
                    // Operate-key priority: product name with Mac, Uid or IP:port; then Mac with
                    // Uid, IP:port or Mac; then IP:port with Mac or Uid; then Uid with IP:port;
                    // then IP:port twice. Example: a device with only a Uid fails every step and
                    // returns false, so GenerateDeviceKey falls back to a timestamp.
                    if (!bIsProductNameEmpty)
                    {
                        bIsJalvirexSearchKey = true;
                        sSpecialFrontKey = sABUPName;

                        if (!bIsMacEmpty)
                        {
                            sSpecialLastKey = _objInfoInDb.Mac;
                        }
                        else if (!bIsUidEmpty)
                        {
                            sSpecialLastKey = _objInfoInDb.Uid;
                        }
                        else if (!bIsIPEmpty)
                        {
                            sSpecialLastKey = GetDevIPAddressAndPortKey();
                        }
                        else
                        {
                            bIsJalvirexSearchKey = false;
                        }
                    }

                    // Mac always succeeds here because the last key falls back to Mac itself.
                    // Example: Mac alone gives the same text as front and last.
                    if (!bIsJalvirexSearchKey)
                    {
                        if (!bIsMacEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = _objInfoInDb.Mac;
                            // Uid is preferred over IP:port for the last key, and Mac itself is
                            // used only when both are blank.
                            sSpecialLastKey = !bIsUidEmpty ? _objInfoInDb.Uid : !bIsIPEmpty ? GetDevIPAddressAndPortKey() : _objInfoInDb.Mac;
                        }
                    }

                    // This step and the Uid step after it both require two different identifiers;
                    // a single one resets the found flag.
                    if (!bIsJalvirexSearchKey)
                    {
                        if(!bIsIPEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = GetDevIPAddressAndPortKey();

                            if (!bIsMacEmpty)
                            {
                                sSpecialLastKey = _objInfoInDb.Mac;
                            }
                            else if (!bIsUidEmpty)
                            {
                                sSpecialLastKey = _objInfoInDb.Uid;
                            }
                            else
                            {
                                // Reaching this else means Mac and Uid are both blank, so the
                                // IP-only fallback further down takes over.
                                bIsJalvirexSearchKey = false;
                            }
                        }
                    }

                    // Uid is paired only with IP:port here. A Uid without an IP cannot form an
                    // operate key.
                    if (!bIsJalvirexSearchKey)
                    {
                        if (!bIsUidEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = _objInfoInDb.Uid;

                            if (!bIsIPEmpty)
                            {
                                sSpecialLastKey = GetDevIPAddressAndPortKey();
                            }
                            else
                            {
                                bIsJalvirexSearchKey = false;
                            }
                        }
                    }

                    // The same double IP:port fallback as in the unique-key mode.
                    if (!bIsJalvirexSearchKey)
                    {
                        if (!bIsIPEmpty)
                        {
                            bIsJalvirexSearchKey = true;
                            sSpecialFrontKey = GetDevIPAddressAndPortKey();
                            sSpecialLastKey = GetDevIPAddressAndPortKey();
                        }
                    }
                }

                // The method reports only the found flag; the keys are in the outs even on some
                // false paths.
                bIsFoundDevSpecialKey = bIsJalvirexSearchKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            finally
            {
                // Upper-casing runs even after an exception or a failed search. This makes keys
                // built from "abc" and "ABC" equal, so the comparisons in GenerateDeviceKey do not
                // see a change in letter case alone as a new key.
                try
                {
                    if (!StringHelper.IsEmptyOrSpace(in sSpecialFrontKey))
                    {
                        sSpecialFrontKey = sSpecialFrontKey.ToUpper();
                    }

                    if (!StringHelper.IsEmptyOrSpace(in sSpecialLastKey))
                    {
                        sSpecialLastKey = sSpecialLastKey.ToUpper();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, in ex, true);
                }
            }

            return bIsFoundDevSpecialKey;
        }

        /// <summary>
        /// Rebuilds DevMapUniqueKey and DevOperateUniqueKey through AnalysisDevSpecialKey and
        /// raises _bIsNewUniqueKeySet when a key that was already non-empty changes. The map key is
        /// left alone when neither flag argument is set, a map key exists and there is no Mac or
        /// Uid. The operate key is always recomputed. Example: Uid "abc1" and no Mac give the map
        /// key "ABC1".
        /// </summary>
        void GenerateDeviceKey(bool bIsCallFromGetDevInfo, bool bIsGenDevKeyForSearchFun)
        {
            // The previous keys are captured before any change, outside the try block, so the
            // change test at the end compares against the values from before this call.
            string skMapKeyLast = _objInfoInDb.DevMapUniqueKey;
            string skDevOperateKeyLast = _objInfoInDb.DevOperateUniqueKey;

            try
            {
                string sSpecialFrontKey = string.Empty;
                string sSpecialLastKey = string.Empty;

                bool bHasMac, bIsFindAsUniqueKeyNotOperateKey = true;
                // bHasMac receives bContainsUidOrMac, so it is true for a Uid as well as for a
                // Mac.
                bool bIsFoundSpecialKey = AnalysisDevSpecialKey(bIsFindAsUniqueKeyNotOperateKey, out bHasMac, out sSpecialFrontKey, out sSpecialLastKey);

                var skMapKey = _objInfoInDb.DevMapUniqueKey;

                // Both flags false, an existing map key and no Mac or Uid means an IP-based key is
                // kept as it is rather than rebuilt.
                if (!bIsGenDevKeyForSearchFun && !bIsCallFromGetDevInfo && 
                    !StringHelper.IsEmpty(in skMapKey) && !bHasMac)
                {
                    //back from dev list only..
                }
                else
                {

                    // This test is reached whenever the skip condition fails, which includes every
                    // call from GenKeyForSearchDevFunOnly.
                    if (bIsFoundSpecialKey)
                    {
                        // With a Mac or Uid the front key alone is the map key, and the last key
                        // is ignored.
                        if (bHasMac)
                        {
                            if (_objInfoInDb.DevMapUniqueKey != sSpecialFrontKey)
                            {
                                _objInfoInDb.DevMapUniqueKey = sSpecialFrontKey;
                            }
                        }
                        else
                        {
                            // Without a Mac or Uid the key combines both parts. Example: IP
                            // "devhost", Port 8000 and product name "cam" give "DEVHOST_8000_CAM".
                            _objInfoInDb.DevMapUniqueKey = sSpecialFrontKey + "_" + sSpecialLastKey;
                        }
                    }
                    else
                    {
                        // When no key can be formed, an existing map key is kept. Only an empty
                        // one gets the "Unknow-Dev_" timestamp key.
                        skMapKey = _objInfoInDb.DevMapUniqueKey;
                        if (StringHelper.IsEmpty(in skMapKey))
                        {
                            _objInfoInDb.DevMapUniqueKey = DateTime.Now.ToString(@"Unknow-Dev_yyyyMMdd_HHmm");
                        }
                    }
                }

                // The second search uses the operate-key priority, and its outs overwrite the ones
                // from the first search.
                bIsFindAsUniqueKeyNotOperateKey = false;

                // A failed operate-key search always produces a fresh timestamp key, even if an
                // operate key already existed.
                _objInfoInDb.DevOperateUniqueKey = AnalysisDevSpecialKey(bIsFindAsUniqueKeyNotOperateKey, out bHasMac, out sSpecialFrontKey, out sSpecialLastKey) ? 
                    sSpecialFrontKey + "_" + sSpecialLastKey : DateTime.Now.ToString(@"Unknow-Dev_yyyyMMdd_HHmm");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }


            //-------

            try
            {
                // The flag is raised only when a previous key existed and differs. A key assigned
                // for the first time does not raise it, and this method never clears it.
                if (skMapKeyLast != null && skMapKeyLast.Length > 0 &&
                    !skMapKeyLast.Equals(_objInfoInDb.DevMapUniqueKey))
                {
                    _objDevFlagsFromVMS._bIsNewUniqueKeySet = true;
                }

                if (skDevOperateKeyLast != null && skDevOperateKeyLast.Length > 0 &&
                    !skDevOperateKeyLast.Equals(_objInfoInDb.DevOperateUniqueKey))
                {
                    _objDevFlagsFromVMS._bIsNewUniqueKeySet = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Forces a full key rebuild for device search. The search flag bypasses the condition that
        /// keeps an existing map key.
        /// </summary>
        public void GenKeyForSearchDevFunOnly()
        {
            try
            {
               bool bIsGenDevKeyForSearchFun = true;
               // bIsCallFromGetDevInfo is false, so the search flag alone decides that the map key
               // branch runs.
               GenerateDeviceKey(bIsCallFromGetDevInfo: false, bIsGenDevKeyForSearchFun);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Copies the current database record into the add view. It is the way to push direct edits
        /// of _objInfoInDb into _objInfoInAddView.
        /// </summary>
        public void SynchronousToAddViewDatas()
        {
            try
            {
                _objInfoInAddView.CopyDatas(ref _objInfoInDb);
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Refreshes memory, keys and type in that order, and reports the map key from before the
        /// refresh. The caller can compare it with DevMapUniqueKey to see whether the device was
        /// rekeyed.
        /// </summary>
        public void RefreshDeviceInfos(bool bIsCallFromGetDevInfo, out string sDevOldUniqueKey)
        {
            // Assigned before the try block so the out value is set even if a later step throws.
            sDevOldUniqueKey = _objInfoInDb.DevMapUniqueKey;
            try
            {
                // Sizing the record infos first uses the clamped channel count, because
                // GenerateMemorys reads it through GetDevChannels.
                GenerateMemorys();
                GenerateDeviceKey(bIsCallFromGetDevInfo, bIsGenDevKeyForSearchFun: false);
                RefreshDeviceType();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Stores the given SDK device type, then derives the type name and the VMS and SDK types
        /// from it.
        /// </summary>
        public void RefreshDeviceType(uint nDevType)
        {
            try
            {
                _objInfoInDb.DevType = nDevType;
                RefreshDeviceType();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        
        /// <summary>
        /// The assembly file version is read here but not used afterwards.
        /// </summary>
        public void RefreshDeviceType()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var fileversion = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute));
                var skAssemblyFileVersion = fileversion.Version;

                // A Uid matching the low-power regex overrides DevType with 0 and sets the kit
                // type to LowPower, so the derivation below works from type 0.
                if (TextCommonValidationRule.CheckSpecialDevTypeUIDRegex(RegexRuleType.LowPowerDeviceUid, _objInfoInDb.Uid, false))
                {
                    _objInfoInDb.DevType = 0;
                    _objDevFlagsFromVMS._nDevKitType = DevKitType.LowPower;

                    _objDevFlagsFromVMS.IsLowPowerDevice();
                }

                //refresh dev type..
                SDKDefinedDevType nDevType = (SDKDefinedDevType)_objInfoInDb.DevType;
                // Type name, VMS type and SDK type are all derived from the same DevType value.
                // _nVMSDevType is what FixChannelToLegal tests.
                _objInfoInDb.DevTypeName = RennoRexConverter.GetDevTypeName(nDevType);
                _objDevFlagsFromVMS._nSDKDefinedDevType = nDevType;
                // RennoRexConverter.RefreshDeviceType returns the VMS type and hands back the SDK
                // type through its out parameter. Both are stored.
                _objDevFlagsFromVMS._nVMSDevType = RennoRexConverter.RefreshDeviceType(nDevType, out DevSDKType objOutDevSDKType);
                _objDevFlagsFromVMS._nDevSDKType = objOutDevSDKType;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Makes sure _objDeviceRecordInfos matches the clamped channel count. It creates the
        /// object when missing and replaces it when _nChannels differs. A replacement is built from
        /// the channel count alone, so the old object's per-channel contents are not passed on.
        /// </summary>
        void GenerateMemorys()
        {
            try
            {
                // GetDevChannels clamps on every call, so both branches compare and size against a
                // legal count.
                if(_objDevFlagsFromVMS._objDeviceRecordInfos == null)
                {
                    _objDevFlagsFromVMS._objDeviceRecordInfos = new DeviceRecordInfos(GetDevChannels());
                }
                else if(_objDevFlagsFromVMS._objDeviceRecordInfos._nChannels != GetDevChannels())
                {
                    // Example: record infos built for 1 channel on a device now clamped to 9 are
                    // replaced with a 9-channel object.
                    _objDevFlagsFromVMS._objDeviceRecordInfos = new DeviceRecordInfos(GetDevChannels());
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        /// <summary>
        /// Sets _nDevBrandType from the upper-cased Uid. The later checks overwrite earlier ones,
        /// so the Jalteto regex wins over Torvevex, and Torvevex wins over the position checks. A
        /// Uid that matches none of the rules keeps its previous brand.
        /// </summary>
        void AnalysisFactoryTypeByUid()
        {
            string skDeviceUid;
            byte[] bcDeviceUidASCII;
            bool bIsJaltetoDevice;

            try
            {
                skDeviceUid = _objInfoInDb.Uid;
                if (StringHelper.IsEmpty(in skDeviceUid))
                {
                    // An empty Uid defaults the brand to Norvenix and skips SetDeviceUid, so
                    // DevType is left as it is.
                    _objDevFlagsFromVMS._nDevBrandType = DevBrandType.Norvenix;
                    return;
                }

                // The byte checks below use the upper-cased Uid, so lower-case letters at indexes
                // 22 and 23 also match. The length checks use the original Uid.
                skDeviceUid = _objInfoInDb.Uid.ToUpper();
                bcDeviceUidASCII = System.Text.Encoding.Default.GetBytes(skDeviceUid);
                
                // Example: a 24-character Uid ending in "428H" or "42AH", or "42AF" or "428F" in
                // the next branch, gives ObleRen. One ending in "422M" or "428M" gives EvriRel.
                if (_objInfoInDb.Uid.Length == 24 &&
                    '4' == bcDeviceUidASCII[20] && 
                    '2' == bcDeviceUidASCII[21] && 
                    ('8' == bcDeviceUidASCII[22] || 'A' == bcDeviceUidASCII[22]) && 
                    'H' == bcDeviceUidASCII[23]
                    )
                {
                    _objDevFlagsFromVMS._nDevBrandType = DevBrandType.ObleRen;
                }
                else if(_objInfoInDb.Uid.Length == 24 &&
                    '4' == bcDeviceUidASCII[20] &&
                    '2' == bcDeviceUidASCII[21] &&
                    ('A' == bcDeviceUidASCII[22] || '8' == bcDeviceUidASCII[22]) &&
                    'F' == bcDeviceUidASCII[23]
                    )
                {
                    _objDevFlagsFromVMS._nDevBrandType = DevBrandType.ObleRen;
                }
                else if (_objInfoInDb.Uid.Length == 24 &&
                    '4' == bcDeviceUidASCII[20] &&
                    '2' == bcDeviceUidASCII[21] &&
                    ('2' == bcDeviceUidASCII[22] || '8' == bcDeviceUidASCII[22]) &&
                    'M' == bcDeviceUidASCII[23]
                    )
                {
                    _objDevFlagsFromVMS._nDevBrandType = DevBrandType.EvriRel;
                }
                else if (_objInfoInDb.Uid.Length == 20 ||
                    (_objInfoInDb.Uid.Length == 24 && '4' == bcDeviceUidASCII[20]))
                {
                    // Any other 24-character Uid with '4' at index 20, and every 20-character Uid,
                    // gives Norvenix. Other lengths keep the previous brand unless a regex below
                    // matches.
                    _objDevFlagsFromVMS._nDevBrandType = DevBrandType.Norvenix;
                }

                // Both regexes are checked against the original Uid, not the upper-cased copy.
                bool bIsTorveVexDevCheck = TextCommonValidationRule.CheckSpecialDevTypeUIDRegex(RegexRuleType.TorvevexDeviceUid, _objInfoInDb.Uid, false);
                bIsJaltetoDevice = TextCommonValidationRule.CheckSpecialDevTypeUIDRegex(RegexRuleType.JaltetoDeviceUid, _objInfoInDb.Uid, false);

                if (bIsTorveVexDevCheck)
                {
                    _objDevFlagsFromVMS._nDevBrandType = DevBrandType.IVYTorveVex;
                }

                if(bIsJaltetoDevice)
                {
                    _objDevFlagsFromVMS._nDevBrandType = DevBrandType.IVYJalteto;
                }

                // Re-applies the same Uid, so DevType and the derived types are updated from it.
                // Key generation can reach this through AnalysisDevSpecialKey.
                SetDeviceUid(_objInfoInDb.Uid);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return;
        }

        /// <summary>
        /// Stores a Uid and derives DevType or the kit type from its bytes at indexes 20 and 21
        /// when it is 24 characters long. Comparisons here are case-sensitive. Example: a Uid with
        /// "4z" at indexes 20–21 misses the 'Y'/'Z' branch, and if DevType is neither of the two
        /// types it becomes NORVENIX_UID. RefreshDeviceType runs afterwards on every path.
        /// </summary>
        public bool SetDeviceUid(string sUid)
        {
            bool bIsUidSet = false;
            int uUidLen;

            try
            {
                // An empty or null Uid leaves any existing Uid in place; only a null one is
                // replaced by "".
                if (StringHelper.IsEmpty(in sUid))
                {
                    if (_objInfoInDb.Uid == null)
                        _objInfoInDb.Uid = "";
                    return bIsUidSet;
                }
                uUidLen = sUid.Length;

                _objInfoInDb.Uid = sUid;
                byte[] bcUidFirst = System.Text.Encoding.Default.GetBytes(sUid);
                // Uids of other lengths are stored without changing DevType or the kit type.
                if (uUidLen == 24)
                {
                    // "42" at indexes 20–21 always gives NORVENIX_UID, whatever DevType was
                    // before.
                    if (bcUidFirst[20] == '4' && bcUidFirst[21] == '2')
                    {
                        _objInfoInDb.DevType = (uint)SDKDefinedDevType.NORVENIX_UID;
                    }
                    else if (bcUidFirst[20] == '4' &&
                        (bcUidFirst[21] == 'Y' || bcUidFirst[21] == 'Z'))
                    {
                        _objInfoInDb.DevType = (uint)SDKDefinedDevType.IPCAM_DEV_VBOX;
                    }
                    else if(bcUidFirst[20] == '4' && (uint)SDKDefinedDevType.IPCAM_DEV_VBOX != _objInfoInDb.DevType && 
                        (uint)SDKDefinedDevType.NORVENIX_UID != _objInfoInDb.DevType)
                    {
                        // This branch keeps an existing VBOX type: a '4' Uid with another byte at
                        // index 21 turns only a type that is neither of the two into NORVENIX_UID.
                        _objInfoInDb.DevType = (uint)SDKDefinedDevType.NORVENIX_UID;
                    }
                    else if(bcUidFirst[20] == '7')
                    {
                        // Only the kit type changes here; DevType keeps its value. This matches
                        // the test in CheckIfDoorBellUid.
                        _objDevFlagsFromVMS._nDevKitType = DevKitType.DoorBell;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            finally
            {
                // The finally block also runs after the early return for an empty Uid, so
                // RefreshDeviceType runs even when the Uid was not changed.
                try
                {
                    this.RefreshDeviceType();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, in ex, true);
                }
            }

            return bIsUidSet;
        }

        /// <summary>
        /// Compares FirmwareVersion with a fixed threshold using StringHelper.CompareVersion split
        /// on '.'. It returns true when the result is zero or more, and false on an exception.
        /// </summary>
        public bool IsShowAlvoTraNVRMoreOtherMenu()
        {
            bool bIsOperSucceed = false;
            string firstHighLightVersion, currentVersion;
            try
            {
                //first version for high light the "Other Menu" on NVR..
                firstHighLightVersion = "6.1.35.140000";

                currentVersion = _objInfoInDb.FirmwareVersion;
                // No OemCode shortcut applies here, unlike the next two methods.
                bIsOperSucceed = StringHelper.CompareVersion(currentVersion, firstHighLightVersion, '.') >= 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsOperSucceed;
        }

        /// <summary>
        /// An OemCode of 6449 returns true without looking at the firmware. Otherwise the result
        /// depends on the version comparison with the threshold.
        /// </summary>
        public bool IsShowEvriRelNVRMoreOtherMenu()
        {
            bool bIsOperSucceed = false;
            string firstHighLightVersion, currentVersion;
            try
            {
                //first version for high light the "Other Menu" on NVR..
                firstHighLightVersion = "11.81.2.2";

                currentVersion = _objInfoInDb.FirmwareVersion;
                // Thanks to the conditional operator, FirmwareVersion is compared only for other
                // OEM codes.
                bIsOperSucceed = _objInfoInDb.OemCode == 6449 ? true : 
                    StringHelper.CompareVersion(currentVersion, firstHighLightVersion, '.') >= 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsOperSucceed;
        }

        /// <summary>
        /// Same structure as IsShowEvriRelNVRMoreOtherMenu, with its own threshold and the same
        /// OemCode shortcut.
        /// </summary>
        public bool IsShowIVYNVRLogNAutoReboot()
        {
            bool bIsOperSucceed = false;
            string firstHighLightVersion, currentVersion;
            try
            {
                firstHighLightVersion = "11.81.3.10";

                currentVersion = _objInfoInDb.FirmwareVersion;
                bIsOperSucceed = _objInfoInDb.OemCode == 6449 ? true :
                    StringHelper.CompareVersion(currentVersion, firstHighLightVersion, '.') >= 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsOperSucceed;
        }

        /// <summary>
        /// True when either of the two 33N 5MP predicates below holds.
        /// </summary>
        public bool IsSensortype33N500WSolutionModel()
        {
            try
            {
                return IsSensortype33N5MP2560x1920Model() || IsSensortype33N5MP3072x1728Model();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// The ranges are half-open, so 11700, 12200 and 12700 are excluded. The first range equals
        /// Is30KDModel. The 12100–12199 range is also part of IsSensortype29N500WSolutionModel, so
        /// a model there satisfies both.
        /// </summary>
        public bool IsSensortype33N5MP3072x1728Model()
        {
            try
            {
                return IsModelBetween(11000, 11700, false) ||
                    IsModelBetween(12100, 12200, false) ||
                    IsModelBetween(12600, 12700, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Closed range: models 10523 to 10526 inclusive.
        /// </summary>
        public bool IsSensortype33N5MP2560x1920Model()
        {
            try
            {
                return IsModelBetween(10523, 10526, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Closed ranges, so 11700 and 12900 are included. Models 11501–11699 also satisfy
        /// IsSensortype33N5MP3072x1728Model. Example: model 11600 is true for both.
        /// </summary>
        public bool IsSensortype34N800WSolutionModel()
        {
            try
            {
                return IsModelBetween(11501, 11700, true) ||
                    IsModelBetween(12800, 12900, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Seven listed models plus the closed range 10600–10649. Models 10521 and 10522 are also
        /// listed in IsSensortype29N500WSolutionModel.
        /// </summary>
        public bool IsSupport3MAndNo2KSolutionModel()
        {
            try
            {
                return _objInfoInDb.Model == 10508 ||

                       _objInfoInDb.Model == 10511 ||
                       _objInfoInDb.Model == 10518 ||
                       _objInfoInDb.Model == 10519 ||
                       _objInfoInDb.Model == 10520 ||
                       _objInfoInDb.Model == 10521 ||
                       _objInfoInDb.Model == 10522 ||


                       IsModelBetween(10600, 10649, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Exact matches only; no range applies.
        /// </summary>
        public bool IsNotSupport2KSolutionModel()
        {
            try
            {
                return _objInfoInDb.Model == 10501 ||
                       _objInfoInDb.Model == 10504 ||
                       _objInfoInDb.Model == 10505 ||
                       _objInfoInDb.Model == 10507 ||
                       _objInfoInDb.Model == 10510 ||
                       _objInfoInDb.Model == 10702 ||
                       _objInfoInDb.Model == 10703 ||
                       _objInfoInDb.Model == 11801;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Mixes exact models, the half-open 12100–12200 and the closed 10650–10699. Example: 12200
        /// is false while 10699 is true.
        /// </summary>
        public bool IsSensortype29N500WSolutionModel()
        {
            try
            {
                return _objInfoInDb.Model == 10512 ||
                       _objInfoInDb.Model == 10513 ||
                       _objInfoInDb.Model == 10521 ||
                       _objInfoInDb.Model == 10522 ||
                       IsModelBetween(12100, 12200, false) ||
                       
                       
                       IsModelBetween(10650, 10699, true)
                       ;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// The same half-open range as the first part of IsSensortype33N5MP3072x1728Model.
        /// </summary>
        public bool Is30KDModel()
        {
            try
            {
                return IsModelBetween(11000, 11700, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Closed ranges plus two single models. The two 7200-series ranges are the same ones
        /// IsModelNoSupportPTZAutoFocus uses.
        /// </summary>
        public bool IsModelCruiseLoopsInvalidFlag()
        {
            try
            {
                return IsModelBetween(10701, 10706, true) ||
                       IsModelBetween(7201, 7206, true) ||
                       IsModelBetween(7213, 7218, true) ||
                       _objInfoInDb.Model == 5111 ||
                       _objInfoInDb.Model == 5120
                       ;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Every model this returns true for also satisfies IsModelCruiseLoopsInvalidFlag.
        /// </summary>
        public bool IsModelNoSupportPTZAutoFocus()
        {
            try
            {
                return IsModelBetween(7201, 7206, true) ||
                       IsModelBetween(7213, 7218, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// The thousand bands are half-open, so a boundary model belongs to the higher band.
        /// Example: 2000 is in IsModel2000To3000, not here.
        /// </summary>
        public bool IsModel1000To2000()
        {
            try
            {
                return _objInfoInDb.Model >= 1000 && _objInfoInDb.Model < 2000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        public bool IsModel2000To3000()
        {
            try
            {
                return _objInfoInDb.Model >= 2000 && _objInfoInDb.Model < 3000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        public bool IsModel3000To4000()
        {
            try
            {
                return _objInfoInDb.Model >= 3000 && _objInfoInDb.Model < 4000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        public bool IsModel4000To5000()
        {
            try
            {
                return _objInfoInDb.Model >= 4000 && _objInfoInDb.Model < 5000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        public bool IsModel5000To6000()
        {
            try
            {
                return _objInfoInDb.Model >= 5000 && _objInfoInDb.Model < 6000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        public bool IsModel6000To7000()
        {
            try
            {
                return _objInfoInDb.Model >= 6000 && _objInfoInDb.Model < 7000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        public bool IsModel7000To8000()
        {
            try
            {
                return _objInfoInDb.Model >= 7000 && _objInfoInDb.Model < 8000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        public bool IsModel8000To9000()
        {
            try
            {
                return _objInfoInDb.Model >= 8000 && _objInfoInDb.Model < 9000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// 10000 is excluded, so five-digit models such as _nF41Model fall outside every band in
        /// this series.
        /// </summary>
        public bool IsModel9000To10000()
        {
            try
            {
                return _objInfoInDb.Model >= 9000 && _objInfoInDb.Model < 10000;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// nMin is always inclusive, and bIsIncludeEnd decides whether nMax is too. Example:
        /// (10523, 10526, true) accepts 10526, while (11000, 11700, false) rejects 11700. The
        /// bounds are not reordered, so nMin greater than nMax matches nothing.
        /// </summary>
        public bool IsModelBetween(int nMin, int nMax, bool bIsIncludeEnd, int nModel)
        {
            try
            {
                return bIsIncludeEnd ? (nModel >= nMin && nModel <= nMax) : (nModel >= nMin && nModel < nMax);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Applies the range test to the stored _objInfoInDb.Model.
        /// </summary>
        public bool IsModelBetween(int nMin, int nMax, bool bIsIncludeEnd)
        {
            try
            {
                return IsModelBetween(nMin, nMax, bIsIncludeEnd, _objInfoInDb.Model);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Tests the model passed in, not the stored one, so it can classify any model number.
        /// IsNorvenixC2M's 7201 and IsNorvenixX2's 8002 both belong to this set.
        /// </summary>
        public bool IsNorvenixFourDirectionPTZModel(int nModel)
        {
            try
            {
                return IsModelBetween(7201, 7206, true, nModel) || nModel == 7213 || nModel == 8002 || 
                    nModel == 8010 || nModel == 8011;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Single-model check against the stored Model.
        /// </summary>
        public bool IsNorvenixC2E()
        {
            try
            {
                return 6203 == _objInfoInDb.Model;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// Compares with the class constant instead of a literal, so other code can refer to the
        /// same value through _nF41Model.
        /// </summary>
        public bool IsNorvenixF41()
        {
            try
            {
                return _nF41Model == _objInfoInDb.Model;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// 7201 also falls inside the ranges of IsModelCruiseLoopsInvalidFlag and
        /// IsModelNoSupportPTZAutoFocus.
        /// </summary>
        public bool IsNorvenixC2M()
        {
            try
            {
                return 7201 == _objInfoInDb.Model;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }

        /// <summary>
        /// 8002 is one of the four-direction PTZ models listed in IsNorvenixFourDirectionPTZModel.
        /// </summary>
        public bool IsNorvenixX2()
        {
            try
            {
                return 8002 == _objInfoInDb.Model;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return false;
        }
    }
}

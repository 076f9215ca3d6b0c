/*
 * Holds everything kept about one device: a DevBaseInfos, abilities, dynamic values, UI status,
 * the connection state and the deleted and user-or-password-change flags. The getters return the
 * held part objects themselves, through both the ref argument and the return value, so edits made
 * by callers change this device. The static Check methods accept a possibly null DeviceInfo and
 * defer to private instance checks. Those checks test the local flags first and then DevBaseInfos'
 * own checks. Every method catches exceptions and passes them to ExceptionHelper.ExceptionParser,
 * falling back to false, null or no change.
 */
using System;
using System.Threading;
using VMSDatabase.Model.Database;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.Device;

namespace CynoNia.SDK
{
    /// <summary>
    /// 设备全部信息类
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// 设备信息类
        /// </summary>
        public DevBaseInfos _objBaseInfos = new DevBaseInfos();
        /// <summary>
        /// 设备支持能力集
        /// </summary>
        public DeviceAbilities _objAbilities = new DeviceAbilities();
        /// <summary>
        /// 设备动态数据集
        /// </summary>
        public DevDynamicDatas _objDynValues = new DevDynamicDatas();
        /// <summary>
        /// 设备界面显示相关状态
        /// </summary>
        public DevUIRelatedStatus _objDevUIStatus = new DevUIRelatedStatus();
        /// <summary>
        /// 设备的连接状态
        /// </summary>
        public DevConnectStatus _nConnectStatus = DevConnectStatus.IsConnecting;
        /// <summary>
        /// 是否已被删除
        /// </summary>
        public bool _bIsDeleted = false;
        /// <summary>
        /// 是否需要上传到云端标志
        /// </summary>
        public bool _bIsNeedUploadCloud = false;
        /// <summary>
        /// 是否需要修改用户密码标志
        /// </summary>
        public bool _bIsNeedChgUserOrPwd = false;
        /// <summary>
        /// 登录时互斥标志
        /// </summary>
        public Mutex _mutexLoginRelated = new Mutex();

        /// <summary>
        /// 设备信息类
        /// </summary>
        public DeviceInfo()
        {
            try
            {
                // A new instance starts with LoginHandle 0 and Dns 88, both set on the
                // DevBaseInfos created by the field initializer.
                _objBaseInfos._objDevFlagsFromVMS.LoginHandle = 0;
                _objBaseInfos._objBaseInfosFromDev.Dns = 88;
                // Password is replaced with an empty string when null, so after construction it is
                // non-null unless an earlier step threw.
                if (_objBaseInfos._objInfoInDb.Password == null)
                {
                    _objBaseInfos._objInfoInDb.Password = "";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 存储连接状态
        /// </summary>
        /// <param name="nDevConnectStatus"></param>
        public void StoreConnectStatusFlag(DevConnectStatus nDevConnectStatus)
        {
            try
            {
                // A plain field write; _mutexLoginRelated is not taken here, so callers on several
                // threads get whichever write lands last.
                _nConnectStatus = nDevConnectStatus;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 获取设备网络连接信息
        /// </summary>
        /// <param name="objDevBaseInfos"></param>
        /// <returns></returns>
        public DevBaseInfos GetDevBaseInfos(ref DevBaseInfos objDevBaseInfos)
        {
            try
            {
                // Both the ref argument and the return value point at the held DevBaseInfos, not
                // at a copy. There is no null check, so a null field is returned as is.
                objDevBaseInfos = _objBaseInfos;
                return _objBaseInfos;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 获取数据库参数资料
        /// </summary>
        /// <param name="objDevInfoInDb"></param>
        /// <returns></returns>
        public DevInfoInDb GetDevInfoInDb(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                // _objBaseInfos is a public field, so it can be null if a caller cleared it or if
                // the second constructor was given null. The result is then null, and the ref
                // argument keeps the value the caller passed in.
                if (_objBaseInfos == null)
                {
                    return null;
                }

                // Hands out the live part object, so setting its fields through the returned
                // reference changes this device.
                objDevInfoInDb = _objBaseInfos._objInfoInDb;
                return _objBaseInfos._objInfoInDb;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 获取UI数据库参数
        /// </summary>
        /// <param name="objDevInfoInAddView"></param>
        /// <returns></returns>
        public DevInfoInAddView GetDevInfoInAddView(ref DevInfoInAddView objDevInfoInAddView)
        {
            try
            {
                // Same null handling as GetDevInfoInDb: on a null _objBaseInfos the ref argument
                // is left untouched and null is returned.
                if (_objBaseInfos == null)
                {
                    return null;
                }

                objDevInfoInAddView = _objBaseInfos._objInfoInAddView;
                return _objBaseInfos._objInfoInAddView;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 获取软件内部进度标志资料
        /// </summary>
        /// <param name="objDevFlagsFromVMS"></param>
        /// <returns></returns>
        public DevFlagsFromVMS GetDevFlagsFromVMS(ref DevFlagsFromVMS objDevFlagsFromVMS)
        {
            try
            {
                // The flag object is shared, not copied, so a caller changing LoginHandle through
                // it changes this device's value.
                if (_objBaseInfos == null)
                {
                    return null;
                }

                objDevFlagsFromVMS = _objBaseInfos._objDevFlagsFromVMS;
                return _objBaseInfos._objDevFlagsFromVMS;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 获取设备自动资料
        /// </summary>
        /// <param name="objBaseInfosFromDev"></param>
        /// <returns></returns>
        public BaseInfosFromDev GetBaseInfosFromDev(ref BaseInfosFromDev objBaseInfosFromDev)
        {
            try
            {
                if (_objBaseInfos == null)
                {
                    return null;
                }

                objBaseInfosFromDev = _objBaseInfos._objBaseInfosFromDev;
                return _objBaseInfos._objBaseInfosFromDev;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 获取云端相关标志
        /// </summary>
        /// <param name="objDevFlagsFromCloud"></param>
        /// <returns></returns>
        public DevFlagsFromCloud GetDevFlagsFromCloud(ref DevFlagsFromCloud objDevFlagsFromCloud)
        {
            try
            {
                // Same pattern again; the cloud flag part is returned live and a null
                // _objBaseInfos gives null.
                if (_objBaseInfos == null)
                {
                    return null;
                }

                objDevFlagsFromCloud = _objBaseInfos._objDevFlagsFromCloud;
                return _objBaseInfos._objDevFlagsFromCloud;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 获取设备能力集
        /// </summary>
        /// <param name="objDeviceAbilities"></param>
        /// <returns></returns>
        public DeviceAbilities GetDeviceAbilities(ref DeviceAbilities objDeviceAbilities)
        {
            try
            {
                // No null check; whatever _objAbilities holds, including null, goes to the caller.
                objDeviceAbilities = _objAbilities;
                return _objAbilities;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 获取设备UI显示相关标志
        /// </summary>
        /// <param name="objDevUIRelatedStatus"></param>
        /// <returns></returns>
        public DevUIRelatedStatus GetDevUIRelatedStatus(ref DevUIRelatedStatus objDevUIRelatedStatus)
        {
            try
            {
                // Returns the live UI status object; there is no null check, as in
                // GetDeviceAbilities.
                objDevUIRelatedStatus = _objDevUIStatus;
                return _objDevUIStatus;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }

        /// <summary>
        /// 设备实例检查设备全部信息是否存在
        /// </summary>
        /// <param name="objDeviceInfo"></param>
        /// <returns></returns>
        public static bool CheckDevInfoNotNull(in DeviceInfo objDeviceInfo, bool bIsIgnoreDeleteToLogin = false)
        {
            // Starts false, so a null instance or a caught exception yields false.
            bool bResult = false;
            try
            {
                if (objDeviceInfo == null)
                {
                    return bResult;
                }
                // Calls the private instance overload with the same flag, which decides whether a
                // deleted device counts.
                bResult = objDeviceInfo.CheckDevInfoNotNull(bIsIgnoreDeleteToLogin);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bResult;
        }

        /// <summary>
        /// SDK检查设备实例当前可能存在不一致的问题
        /// </summary>
        /// <param name="objDeviceInfo">设备实例</param>
        /// <param name="nResult">返回ERRCODE定义错误码</param>
        /// <returns></returns>
        public static bool CheckDevInfoIfCanProceed(DeviceInfo objDeviceInfo, out int nResult)
        {
            bool bRet = false;
            // nResult keeps this preset value when objDeviceInfo is null; otherwise the instance
            // check overwrites it.
            nResult = 267386882; //DSD.ERRCODE.Unknown
            try
            {
                if (objDeviceInfo == null)
                {
                    return bRet;
                }

                // A two-argument call binds to this overload rather than the one below, because
                // that one needs a default argument filled in. Passing false makes both give the
                // same result.
                bRet = objDeviceInfo.CheckDevInfoIfCanProceed(out nResult, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bRet;
        }

        /// <summary>
        /// SDK检查设备实例当前可能存在不一致的问题
        /// </summary>
        /// <param name="objDeviceInfo">设备实例</param>
        /// <param name="nResult">返回ERRCODE定义错误码</param>
        /// <param name="bIsIgnoreUpgrading">是否忽略升级</param>
        /// <returns></returns>
        public static bool CheckDevInfoIfCanProceed(in DeviceInfo objDeviceInfo, out int nResult, bool bIsIgnoreUpgrading = false)
        {
            bool bRet = false;
            nResult = 267386882; //DSD.ERRCODE.Unknown
            try
            {
                if (objDeviceInfo == null)
                {
                    return bRet;
                }

                // Passes bIsIgnoreUpgrading on, so it reaches
                // DevBaseInfos.CheckDevInfoIfCanProceed through the instance check.
                bRet = objDeviceInfo.CheckDevInfoIfCanProceed(out nResult, bIsIgnoreUpgrading);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bRet;
        }

        /// <summary>
        /// SDK检查设备实例当前可能存在不一致的问题
        /// </summary>
        /// <param name="nResult">返回ERRCODE定义错误码</param>
        /// <param name="bIsIgnoreUpgrading">是否忽略升级</param>
        /// <returns></returns>
        private bool CheckDevInfoIfCanProceed(out int nResult, bool bIsIgnoreUpgrading = false)
        {
            // The checks run in a fixed order and the first failure decides nResult: missing base
            // info, then deleted, then a pending user or password change, then DevBaseInfos' own
            // check.
            bool bRet = false;
            nResult = 267386882; //DSD.ERRCODE.Unknown
            try
            {
                // Happens only when the public field was set to null or the second constructor
                // failed; the code labelled Unknown is returned.
                if (_objBaseInfos == null)
                {
                    nResult = 267386882; //DSD.ERRCODE.Unknown
                    return bRet;
                }

                // A deleted device and one needing a user or password change both give 6, labelled
                // NotFound, so nResult alone cannot tell them apart.
                if (_bIsDeleted)
                {
                    nResult = 6; //DSD.ERRCODE.NotFound;
                    return bRet;
                }

                if (_bIsNeedChgUserOrPwd)
                {
                    nResult = 6; //DSD.ERRCODE.NotFound;
                    //需要修改用户密码
                    return bRet;
                }

                // On failure nResult keeps whatever DevBaseInfos.CheckDevInfoIfCanProceed wrote;
                // on success it is overwritten with 0 below.
                if (!DevBaseInfos.CheckDevInfoIfCanProceed(in _objBaseInfos, out nResult, bIsIgnoreUpgrading))
                {
                    return bRet;
                }

                // Reached only when each check passed. For example, a device that is not deleted,
                // has no pending change and is accepted by DevBaseInfos gives true with 0.
                nResult = 0; //DSD.ERRCODE.Success;
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bRet;
        }

        /// <summary>
        /// 检查设备全部信息是否存在
        /// </summary>
        /// <returns></returns>
        private bool CheckDevInfoNotNull(bool bIsIgnoreDeleteToLogin = false)
        {
            // Unlike CheckDevInfoIfCanProceed, this check does not look at _bIsNeedChgUserOrPwd
            // and takes no upgrade flag.
            bool bResult = false;
            try
            {
                if (_objBaseInfos == null)
                {
                    return bResult;
                }
                // With bIsIgnoreDeleteToLogin true, a device marked deleted still passes on to the
                // DevBaseInfos check; with the default false it fails here.
                if (!bIsIgnoreDeleteToLogin && _bIsDeleted)
                {
                    return bResult;
                }
                if (!DevBaseInfos.CheckDevInfoNotNull(in _objBaseInfos))
                {
                    return bResult;
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return bResult;
        }

        /// <summary>
        /// 设备实例构造函数
        /// 外部定义参数可参考类中默认定义参数并设定部分参数，还有些子类为实例数组或实例列表，数组值需要设置长度后才使用
        /// </summary>
        /// <param name="objDevBaseInfo"></param>
        /// <param name="nLoginUsageType">实例使用类型</param>
        public DeviceInfo(ref DevBaseInfos objDevBaseInfo, LoginUsageType nLoginUsageType = LoginUsageType.GuardLogin)
        {
            try
            {
                _objBaseInfos._objDevFlagsFromVMS.LoginHandle = 0;
                _objBaseInfos._objBaseInfosFromDev.Dns = 66;
                // The caller's DevBaseInfos takes the place of the one built by the field
                // initializer and is shared with the caller, not copied.
                _objBaseInfos = objDevBaseInfo;
                // If objDevBaseInfo was null, this line throws and the exception is caught.
                // _objBaseInfos then stays null, so both Check methods return false for this
                // device.
                _objBaseInfos._objDevFlagsFromVMS._nLoginUsageType = nLoginUsageType;
                string sRefreshMsg;
                _objBaseInfos.RefreshDeviceInfos(false, out sRefreshMsg);
                // Password is normalised after the refresh, so it ends up non-null whatever
                // RefreshDeviceInfos left there.
                if (_objBaseInfos._objInfoInDb.Password == null)
                {
                    _objBaseInfos._objInfoInDb.Password = "";
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 判断是否使用报警守卫机制
        /// </summary>
        /// <returns></returns>
        public bool IsUsePTZGuardRelated()
        {
            try
            {
                // Delegates with this device's own abilities; a null _objAbilities throws inside
                // the overload, which catches it and returns false.
                return IsUsePTZGuardRelated(in _objAbilities);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }

        /// <summary>
        /// 判断是否使用报警守卫机制
        /// </summary>
        /// <param name="objAbilities"></param>
        /// <returns></returns>
        public bool IsUsePTZGuardRelated(in DeviceAbilities objAbilities)
        {
            try
            {
                // Returns the _bGuardPTZFlag field as is and reads nothing else, neither from the
                // argument nor from this device.
                return objAbilities._bGuardPTZFlag;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }

        /// <summary>
        /// 判断是否支持全彩模式
        /// </summary>
        /// <returns></returns>
        public bool IsSupportFullColorLEDMode()
        {
            try
            {
                return IsSupportFullColorLEDMode(in _objAbilities);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }

        /// <summary>
        /// 判断是否支持全彩模式
        /// </summary>
        /// <param name="objAbilities"></param>
        /// <returns></returns>
        public bool IsSupportFullColorLEDMode(in DeviceAbilities objAbilities)
        {
            try
            {
                // A null abilities object gives false even for a LowPower device, because this
                // test comes before the kit-type check.
                if (objAbilities == null)
                {
                    return false;
                }
                // True when the kit type is LowPower, whatever the flags are, or when either
                // full-colour flag is set. The kit type is read from this device even when
                // objAbilities came from elsewhere. For example, a LowPower device with both flags
                // false returns true.
                return (_objBaseInfos._objDevFlagsFromVMS._nDevKitType == DevKitType.LowPower) || objAbilities._bFullColorFlag || objAbilities._bNorvenixFullColorFlag;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }
    }
}

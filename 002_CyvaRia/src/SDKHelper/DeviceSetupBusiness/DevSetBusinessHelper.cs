/*
 * Builds SetupViewDevParams objects that tie a device key to its DeviceInfo, and turns small
 * per-channel settings into JSON command text and bytes. The key-based CreateSetupViewDevParams
 * overloads chain together: the channel overload reuses a params object that already has device
 * info. Otherwise it looks the device up in memory through DeviceInfosModule.FindDevice, wraps it
 * with the DeviceInfo overload of CreateSetupViewDevParamsEx, and then reapplies the
 * channel-to-key mapping. Exceptions go to ExceptionHelper.ExceptionParser and surface as false or
 * an empty string. The class keeps no state of its own.
 */
using System;
using System.Text;
using CyvaRia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CynoNia.Model.Wins;
using VMSDatabase.Model;
using CyvaRia.SDKHelper;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public class DevSetBusinessHelper
    {

        /// <summary>
        /// 根据已知设备Key，构造设备参数结构型；注：构造出来本结构型，SDK层，不负责销毁；
        /// </summary>
        /// <param name="sDevMapUniqueKey">设备Key</param>
        /// <param name="objDevBaseInfos">设备基础信息</param>
        /// <param name="objDevParams">设备SDK层配置参数基础类型；SetupViewDevParams</param>
        public static bool CreateSetupViewDevParamsEx(string sDevMapUniqueKey, ref DevBaseInfos objDevBaseInfos, out SetupViewDevParams objDevParams)
        {
            // The out parameter must be assigned before any exit, so callers get null when
            // construction never starts.
            objDevParams = null;

            try
            {
                objDevParams = new SetupViewDevParams();

                objDevParams._sDevUniqueKey = sDevMapUniqueKey;
                // A new DeviceInfo is made here and only its base infos are filled from the
                // caller's objDevBaseInfos. Other DeviceInfo fields keep their defaults.
                objDevParams._objDeviceInfo = new DeviceInfo();

                objDevParams._objDeviceInfo._objBaseInfos = objDevBaseInfos;

                if (objDevParams == null)
                    return false;

                return true;

            }
            catch (Exception ex)
            {
                // If the exception comes after the params object was created, objDevParams stays
                // partly filled while the method returns false. Callers should go by the return
                // value.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// 根据已知设备Key，构造设备参数结构型；注：构造出来本结构型，SDK层，不负责销毁；
        /// </summary>
        /// <param name="sDevMapUniqueKey">设备Key</param>
        /// <param name="objDeviceInfo">设备信息；传这个参数的意义不是很大，因为构造本函数返回的结构型；SDK层，不会保存；除非是测试连接用；</param>
        /// <param name="objDevParams">设备SDK层配置参数基础类型；SetupViewDevParams</param>
        public static bool CreateSetupViewDevParamsEx(string sDevMapUniqueKey, ref DeviceInfo objDeviceInfo, out SetupViewDevParams objDevParams)
        {
            objDevParams = null;

            try
            {
                objDevParams = new SetupViewDevParams();

                objDevParams._sDevUniqueKey = sDevMapUniqueKey;
                // DeviceInfo is a reference type, so the params keep the caller's instance itself.
                // Changes made through the params show up wherever that instance is held, such as
                // the in-memory device list.
                objDevParams._objDeviceInfo = objDeviceInfo;

                if (objDevParams == null)
                    return false;

                return true;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// 根据sDevUniqueKey，直接在内存中查找其设备数据结构；内部会调用函数 CreateSetupViewDevParamsEx(sDevUniqueKey, ref deviceInfo, out objDevParams)
        /// </summary>
        public static bool CreateSetupViewDevParams(string sDevUniqueKey, out SetupViewDevParams objDevParams)
        {
            objDevParams = null;
            try
            {
                // An empty key returns false before any lookup, leaving objDevParams null.
                if(StringHelper.IsEmpty(ref sDevUniqueKey))
                    return false;

                DeviceInfo deviceInfo = null;
                // The device must already be in the in-memory collection; nothing is loaded from
                // elsewhere here.
                deviceInfo = DeviceInfosModule.FindDevice(sDevUniqueKey);

                if (deviceInfo == null)
                    return false;

                // The return value is ignored, and success is judged by checking the out object
                // and its device info below.
                CreateSetupViewDevParamsEx(sDevUniqueKey, ref deviceInfo, out objDevParams);
                if (objDevParams == null || objDevParams._objDeviceInfo == null)
                    return false;

                return true;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// 根据sDevUniqueKey，重构 objDevParams 到的设备信息；如果输入的参数 objDevParams 为 null，则函数会调用函数CreateSetupViewDevParams 构造一个新的结构型；如果存在旧的，则"SKIP"；
        /// </summary>
        public static bool CreateSetupViewDevParams(int nDevChannel, string sDevUniqueKey, ref SetupViewDevParams objDevParams)
        {
            try
            {
                if(StringHelper.IsEmpty(ref sDevUniqueKey))
                    return false;

                // An existing params object with device info is reused as is. A missing object or
                // missing DeviceInfo triggers a rebuild from the in-memory lookup, which replaces
                // objDevParams and sets it to null if the key is not found.
                if (objDevParams == null || objDevParams._objDeviceInfo == null)
                    CreateSetupViewDevParams(sDevUniqueKey, out objDevParams);

                //重新应用通道UniqueKey关系
                if (objDevParams != null)
                {
                    // This runs for both reused and rebuilt params, so the channel and key mapping
                    // is reapplied on every call.
                    objDevParams?.SetDevKeyInfos(nDevChannel, sDevUniqueKey);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            // Reached for an empty key, a failed lookup or an exception.
            return false;
        }

        //摄像机的 Json 命令无需加密；
        public static string GetJsonChanModelCmd(int nModel, uint nChannel, out byte[] szCommand)
        {
            // Returns the JSON text and also gives it back in szCommand, encoded with
            // Encoding.Default. That is the system ANSI code page on .NET Framework and UTF-8 on
            // .NET Core.
            string szJsonCmd = string.Empty;
            szCommand = null;
            try
            {
                // The uint channel is cast to int without a checked context, so values above
                // int.MaxValue wrap, for example 4294967295 becomes -1.
                JsonChanModel chan = new JsonChanModel() { model = nModel, channel = (int)nChannel };
                szJsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(chan);
                szCommand = Encoding.Default.GetBytes(szJsonCmd);
            }
            catch (Exception ex)
            {
                // If serialization succeeded but encoding threw, the JSON text is still returned
                // while szCommand stays null, so callers should check both.
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            return szJsonCmd;
        }

        /// <summary>
        /// Same pattern as the model command, carrying an enable value and the channel cast from
        /// uint.
        /// </summary>
        public static string GetJsonChanEnableCmd(int nIsEnable, uint nChannel, out byte[] szCommand)
        {
            string szJsonCmd = string.Empty;
            szCommand = null;
            try
            {
                JsonChanEnable chan = new JsonChanEnable() { enable = nIsEnable, channel = (int)nChannel };
                szJsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(chan);
                szCommand = Encoding.Default.GetBytes(szJsonCmd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            return szJsonCmd;
        }
        public static string GetJsonChanIsEnableCmd(bool bIsEnable, int nChannel, out byte[] szCommand)
        {
            string szJsonCmd = string.Empty;
            szCommand = null;
            // Maps the flag to the integer the JSON field carries: true gives 1, false gives 0.
            // The channel is already an int, so no cast is needed.
            int nEnable = bIsEnable == true ? 1 : 0;
            try
            {
                JsonChanIsEnable chan = new JsonChanIsEnable() { isEnable = nEnable, channel = nChannel };
                szJsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(chan);
                szCommand = Encoding.Default.GetBytes(szJsonCmd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            return szJsonCmd;
        }

        /// <summary>
        /// Same pattern, carrying a state value; the uint channel wraps as above.
        /// </summary>
        public static string GetJsonChanStateCmd(int nState, uint nChannel, out byte[] szCommand)
        {
            string szJsonCmd = string.Empty;
            szCommand = null;
            try
            {
                JsonChanState chan = new JsonChanState() { state = nState, channel = (int)nChannel };
                szJsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(chan);
                szCommand = Encoding.Default.GetBytes(szJsonCmd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            return szJsonCmd;
        }

        /// <summary>
        /// Same pattern, carrying a command code; the uint channel wraps as above.
        /// </summary>
        public static string GetJsonChanCmdCmd(int nCmd, uint nChannel, out byte[] szCommand)
        {
            string szJsonCmd = string.Empty;
            szCommand = null;
            try
            {
                JsonChanCmd chan = new JsonChanCmd() { cmd = nCmd, channel = (int)nChannel };
                szJsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(chan);
                szCommand = Encoding.Default.GetBytes(szJsonCmd);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }

            return szJsonCmd;
        }
    }
}
